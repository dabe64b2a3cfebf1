using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Threading;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// Mutable key/text pair that GetStringList fills, one per resource entry.
    /// </summary>
    public class SystemStringValues
    {
        private String mKey;
        public String Key
        {
            get { return mKey; }
            set { mKey = value; }
        }
        private String mValue;
        public String Value
        {
            get { return mValue; }
            set { mValue = value; }
        }
    }
    /// <summary>
    /// Only GetReportString needs an instance; all other members are static and share the same
    /// resource manager and culture.
    /// </summary>
    public class SystemStringHandler
    {
        /// <summary>
        /// Culture passed to each GetString lookup; a null culture makes ResourceManager use the
        /// current UI culture.
        /// </summary>
        private static CultureInfo mCulture;
        private static ResourceManager mResourceManager;

        public SystemStringHandler()
        {
        }

        /// <summary>
        /// Works the same way as the static GetString. A missing key "Title" gives "[Title]". A
        /// null key makes ResourceManager throw; the catch then returns "[]", since null
        /// concatenates as empty.
        /// </summary>
        public String GetReportString(String stringKey)
        {
            String ret = String.Empty;
            try
            {
                ret = StruCadSystemStrings.ResourceManager.GetString(stringKey, mCulture);
                if (ret == null)
                {
                    return "[" + stringKey + "]";
                }
            }
            catch
            {
                return "[" + stringKey + "]";
            }
            return ret;
        }
        static SystemStringHandler()
        {
        }

        /// <summary>
        /// Returns one pair per entry in the current UI culture's set, with parent cultures tried.
        /// A resource whose key or value is not a string throws InvalidCastException, which is not
        /// caught.
        /// </summary>
        public static List<SystemStringValues> GetStringList()
        {
            // The local refers to the same manager the property returned, not a copy, so the
            // release below affects every later lookup through it.
            ResourceManager ssClone = StruCadSystemStrings.ResourceManager;
            List<SystemStringValues> ret = new List<SystemStringValues>();
            foreach (System.Collections.DictionaryEntry kvp in ssClone.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true))
            {
                SystemStringValues ent = new SystemStringValues();
                ent.Key = (string)kvp.Key;
                ent.Value = (string)kvp.Value;
                ret.Add(ent);
            }
            // Drops the manager's cached resource sets once the list is built; later GetString
            // calls reload them, and the returned list is unaffected.
            ssClone.ReleaseAllResources();
            return ret;
        }

        /// <summary>
        /// Bracketing a missing key, e.g. "[SaveCaption]", keeps the gap visible on screen instead
        /// of showing empty text.
        /// </summary>
        public static String GetString(String stringKey)
        {
            String ret = String.Empty;
            try
            {
                ret = StruCadSystemStrings.ResourceManager.GetString(stringKey, mCulture);
                if (ret == null)
                {
                    return "[" + stringKey + "]";
                }
            }
            catch
            {
                return "[" + stringKey + "]";
            }
            return ret;
        }

        /// <summary>
        /// For captions of model parameters, a missing string falls back to a readable form of the
        /// key itself.
        /// </summary>
        public static String GetModelParString(String stringKey)
        {
            String ret = String.Empty;
            try
            {
                ret = StruCadSystemStrings.ResourceManager.GetString(stringKey, mCulture);
                if (ret == null)
                {
                    // Replace removes every occurrence anywhere in the key: "WidthParamCaption"
                    // gives "Width" and "TypeParamValueCaption" gives "Type". A key with neither
                    // part is returned unchanged.
                    return stringKey.Replace("ParamValueCaption", String.Empty).Replace("ParamCaption", String.Empty);
                }
            }
            catch
            {
                return "[" + stringKey + "]";
            }
            return ret;
        }

        /// <summary>
        /// Help text is optional: a missing key gives an empty string so no help appears, while an
        /// exception still gives "[key]".
        /// </summary>
        public static String GetModelParHelpString(String stringKey)
        {
            String ret = String.Empty;
            try
            {
                ret = StruCadSystemStrings.ResourceManager.GetString(stringKey, mCulture);
                if (ret == null)
                {
                    return String.Empty;
                }
            }
            catch
            {
                return "[" + stringKey + "]";
            }
            return ret;
        }

        /// <summary>
        /// Each name is used verbatim as a resource key, with case kept, unlike the uppercased
        /// image keys.
        /// </summary>
        public enum Preset
        {
            RecentMenuModelUnavailableMessage,
            RecentMenuModelUnavailableCaption,
            DocumentTransmittalAutoNameNextCaption,
            DocumentTransmittalAutoNameMaskCaption,
            DocumentTransmittalOptionAutoNameCaption,
            DocumentTransmittalGroupCaption,
            OptionGroupDocManCaption,
            OptionGroupDocManDescription,
            StruCadInformationCaption,
            StruCadWarningCaption,
            StruCadErrorCaption,
            DefaultWorkFolderCaption,
            DefaultWorkCategoryCaption,
            DefaultAllCategoryCaption,
            DisconnectedDriveWarning,
            OptionGroupEnvironmentCategoryCaption,
            OptionGroupEnvironmentCategoryDescriptionCaption,
            TODOCaption,
            OptionGroupModelBrowserCategoryCaption,
            OptionGroupModelBrowserCategoryDescriptionCaption,
            OptionsGeneralHeaderCaption,
            ColourSchemeCaption,
            BlueThemeCaption,
            SilverThemeCaption,
            BlackThemeCaption,
            BlueThemeDescriptionCaption,
            SilverThemeDescriptionCaption,
            BlackThemeDescriptionCaption,
            MDIContainerCaption,
            SingleDocumentCaption,
            MultiDocumentCaption,
            SingleDocumentDescriptionCaption,
            MultiDocumentDescriptionCaption,
            OptionsColourHeaderCaption,
            BackgroundColourCaption,
            GradientTopColourCaption,
            GradientBottomColourCaption,
            BackgroundGradientCaption,
            StruCadColoursCaption,
            InvertedStruCadColoursCaption,
            SingleColourCaption,
            WireColourModeCaption,
            TechnicalMessageCaption,
            ReferentialIntegrityWarningCaption,
            ResetColourCaption,
            ShowNonModelFoldersCaption,
            ShowInvalidModelsAsFoldersCaption,
            EmailServerCaption,
            ModelWarningCaption,
            LocalCopyOnlyWarningCaption,
            DatabaseCopyOnlyWarningCaption,
            UnknownSyncWarningCaption,
            ModelBrowserCaption,
            SectionManagerCaption,
            DocumentManagerCaption,
            ModelBrowserDEVCaption,
            Cad3DCaption,
            Cad2DCaption,
            DrawingsCaption,
            ModelManagerCaption,
            ContactCaption,
            DocumentCaption,
            DocumentCategoryCaption,
            DocumentDistributionListCaption,
            DocumentPackageCaption,
            DocumentTransmittalCaption,
            DocumentTypeCaption,
            DocumentStatusCaption,
            DocumentRevisionCodeCaption,
            DocumentTransmittalReasonCaption,
            DocumentTransmittalWizardCaption,
            DocumentManagementOptionsCaption,
            DocumentManagementReportCaption,
            DocumentPendingTransmittalCaption,
            DocumentRFICaption,
            DocumentRFIWizardCaption,
            DocumentInterfaceCaption,
            DocumentImportWizardCaption,
            WorkFolderCaption,
            ModelCaption,
            WorkFolderPathExistsCaption,
            ShortColumnsCaption,
            NoneCaption,
            StatusReadyCaption,
            DongleExpiredCaption,
            StatusCreateNewModelCaption,
            ConnectionTypeLocalWindowsCaption,
            ConnectionTypeLocalSQLCaption,
            ConnectionTypeRemoteWebServiceCaption,
            RequiredCaption,
            BrowseForNetworkServersCaption,
            ShowQAToolbarBelowCaption,
            ShowQAToolbarAboveCaption,
            UnassignedCaption,
            AllCommandsCaption,
            DeleteRibbonTabCaption,
            DeleteRibbonGroupCaption,
            EnterRibbonGroupNameCaption,
            RibbonGroupExistsCaption,
            EnterRibbonTabNameCaption,
            RibbonTabExistsCaption,
            NormalCaption,
            HighCaption,
            LowCaption,
            RightsAdminRightsCaption,
            RightsCheckinOnlyCaption,
            RightsCheckoutModifyCaption,
            RightsMarkIssueCaption,
            RightsReadOnlyCaption,
            RightsCreateModelCaption,
            NewCustomerCaption,
            AddressCaption,
            ContractCaption,
            CustomerCaption,
            ModelCategoryCaption,
            ServerCaption,
            SystemLookupCaption,
            StatusFixModelCaption,
            StatusSuccessfulFixCaption,
            DeleteModelWarningCaption,
            StatusDeleteModelCaption,
            StatusModelDeleteSuccessfulCaption,
            UnknownReasonCaption,
            StatusFolderDeleteSuccessfulCaption,
            StatusMoveModelCaption,
            StatusSuccessfulModelMoveCaption,
            StatusCopyModelCaption,
            StatusSuccessfulModelCopyCaption,
            StatusWritableModelCaption,
            StatusModelWritableSuccessfulCaption,
            StruWalkerApplicationCaption,
            StruCad3DApplicationCaption,
            ModelPreviewApplicationCaption,
            DrawingViewerApplicationCaption,
            CamApplicationCaption,
            RecoveryWarningCaption,
            StatusRecoverModelCaption,
            StatusModelRecoverySuccessfulCaption,
            ZipTempTitleCaption,
            StatusZipModelCaption,
            StatusZipFinalCaption,
            CannotZipCaption,
            StatusZipSuccessfulCaption,
            StatusEmailZipSuccessfulCaption,
            StruCad2DApplicationCaption,
            NewCaption,
            ModelPreviewCaption,
            DrawingCategoriesCaption,
            GeneralArrangementsCaption,
            GeneralDrawingsCaption,
            MultiMemberAssembliesCaption,
            FabricationDetailsCaption,
            MemberShaftDrawingsCaption,
            FittingDetailsCaption,
            FullSizeTemplatesCaption,
            WrapAroundTemplatesCaption,
            StandardLibraryFittingsCaption,
            CAMCategoriesCaption,
            MemberDetailsCaption,
            NestedCategoriesCaption,
            CommandPromptTitleCaption,
            SelectUnzipDirectoryCaption,
            DirectoryNotEmptyCaption,
            UnzippingWaitCaption,
            UnZipSuccessfulCaption,
            LanguageCaption,
            RibbonMenuCaption,
            ClassicMenuCaption,
            MillimetresCaption,
            CentimetresCaption,
            InchesCaption,
            PointsCaption,
            CopyRightCaption,
            UserNameCaption,
            DatabaseInstanceNameCaption,
            ClientVersionCaption,
            ServicePackCaption,
            MasterSectionsCaption,
            DatabaseVersionsCaption,
            SystemDatabaseVersionCaption,
            ModelDatabaseVersionCaption,
            SystemAdministrationCaption,
            SharingCaption,
            SectionManagerFileFilterCaption,
            Cad3DDocumentStyleCaption,
            DrawingExplorerApplicationCaption,
            CurrentlySharedWithCaption,
            OtherAvailableUsersCaption,
            LoggedInAsCaption,
            RemoveUserFromSharingThisModelCaption,
            ShareModelWithThisUserCaption,
            EditShareDetailsCaption,
            UndoCheckoutsForUserCaption,
            CheckOutOnBehalfCaption,
            SendMessageToUserCaption,
            DeleteMessagesForUserCaption,
            DeleteMessageForSearchForm,
            DeleteTitleForSearchForm,
            DeleteColumnIDForSearchForm,
            SearchFormProgress,
            CheckinModeCaption,
            CheckoutModeCaption,
            GetLatestModeCaption,
            UndoCheckoutModeCaption,
            SwitchSelectionConfirm,
            OptionGroupShareCategoryCaption,
            OptionGroupShareDescriptionCaption,
            ShareAutoSelectionCheckinHeaderCaption,
            ShareAutoSelectionGetLatestHeaderCaption,
            ShareAutoSelectionUndoCheckoutsHeaderCaption,
            ShareAutoSelectionMiscHeaderCaption,
            ShareAutoSelectCheckedOutCaption,
            ShareAutoSelectNewItemsCaption,
            ShareAutoSelectNewOutputCaption,
            ShareAutoSelectServerOnlyCaption,
            ShareAutoSelectDifferentCaption,
            ShareAutoSelectDeletedOnServerCaption,
            ShareAutoSelectCheckoutItemsCaption,
            ShareAutoSelectOnModeChangeCaption,
            ShareAutoSelectEndTypesCaption,
            ShareSingleSelectionOnCaption,
            ShareMakeDummyWhenIssueCaption,
            StartupHeaderCaption,
            IssuingHeaderCaption,
            LegendDifferenceErrorCaption,
            LegendDifferentCaption,
            LegendIdenticalCaption,
            LegendOnlyLocalNewCaption,
            LegendOnlyServerCaption,
            LegendDeletedOnServerCaption,
            LegendDeletedLocallyCaption,
            LegendCheckedInCaption,
            SlaveMacroTypeCaption,
            OutputTypeCaption,
            MiscTypeCaption,
            EndTypeTypeCaption,
            SystemTypeCaption,
            UnknownTypeCaption,
            StatusReadServerSettingsCaption,
            ModelPreviewAndShareCaption,
            HotRolledCaption,
            ColdRolledCaption,
            ColdFormedCaption,
            DocManSentMethodEmail,
            DocManSentMethodLetter,
            DocManSentMethodFax,
            DocumentRFIGroupCaption,
            DocumentRFIOptionAutoNameCaption,
            DocumentRFIAutoNameMaskCaption,
            DocumentRFIAutoNameNextCaption,
            ServersCaption,
        }

        /// <summary>
        /// Preset.NoneCaption looks up "NoneCaption"; no "Caption" is appended here, since the
        /// names already carry it.
        /// </summary>
        public static String GetPresetString(Preset preset)
        {
            return GetString(preset.ToString());
        }

        /// <summary>
        /// Reverse of GetLocalisedEnumValue: every value of enumType is localised and compared
        /// ordinally to stringValue. A type that is not an enum makes Enum.GetValues throw.
        /// </summary>
        public static Object ParseLocalisedEnumValue(Type enumType, String stringValue)
        {
            // Values come in underlying-value order, so when two values share a caption the one
            // with the lower value wins.
            foreach (Object item in Enum.GetValues(enumType))
            {
                String strValue = GetLocalisedEnumValue(item);
                // A value with no caption localises to "[NameCaption]", so that bracketed text
                // also parses back to the value.
                if (stringValue == strValue)
                {
                    return item;
                }
            }
            // Null tells the caller no value's caption matched, including for a null stringValue.
            return null;
        }
        /// <summary>
        /// The value formats as its name, e.g. a value named Blue becomes the key "BlueCaption" and
        /// is looked up with GetString's "[key]" fallback.
        /// </summary>
        public static String GetLocalisedEnumValue(Object enumValue)
        {
            return SystemStringHandler.GetString(String.Format("{0}Caption", enumValue));
        }

        public static Boolean StringExists(String stringKey)
        {
            if (StruCadSystemStrings.ResourceManager.GetString(stringKey, mCulture) == null)
            {
                return false;
            }
            return true;
        }
    }
}

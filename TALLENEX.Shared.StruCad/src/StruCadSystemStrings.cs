namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class StruCadSystemStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal StruCadSystemStrings()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("TALLENEX.Shared.StruCad.StruCadSystemStrings", typeof(StruCadSystemStrings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string AssembliesCaption
        {
            get
            {
                return ResourceManager.GetString("AssembliesCaption", resourceCulture);
            }
        }

        public static string AssemblyDrawingCaption
        {
            get
            {
                return ResourceManager.GetString("AssemblyDrawingCaption", resourceCulture);
            }
        }

        public static string AttachingCamFilesCaption
        {
            get
            {
                return ResourceManager.GetString("AttachingCamFilesCaption", resourceCulture);
            }
        }

        public static string AttachingDrawingsCaption
        {
            get
            {
                return ResourceManager.GetString("AttachingDrawingsCaption", resourceCulture);
            }
        }

        public static string BatchEditWeldSizeRulesCaption
        {
            get
            {
                return ResourceManager.GetString("BatchEditWeldSizeRulesCaption", resourceCulture);
            }
        }

        public static string BIMConnectCaption
        {
            get
            {
                return ResourceManager.GetString("BIMConnectCaption", resourceCulture);
            }
        }

        public static string BIMConnectionDisplayNameCaption
        {
            get
            {
                return ResourceManager.GetString("BIMConnectionDisplayNameCaption", resourceCulture);
            }
        }

        public static string BIMConnectNameExists
        {
            get
            {
                return ResourceManager.GetString("BIMConnectNameExists", resourceCulture);
            }
        }

        public static string BIMConnectPromptDelete
        {
            get
            {
                return ResourceManager.GetString("BIMConnectPromptDelete", resourceCulture);
            }
        }

        public static string CamFileCaption
        {
            get
            {
                return ResourceManager.GetString("CamFileCaption", resourceCulture);
            }
        }

        public static string CategoryCaption
        {
            get
            {
                return ResourceManager.GetString("CategoryCaption", resourceCulture);
            }
        }

        public static string ClashCannotImportWarningCaption
        {
            get
            {
                return ResourceManager.GetString("ClashCannotImportWarningCaption", resourceCulture);
            }
        }

        public static string ClashCaption
        {
            get
            {
                return ResourceManager.GetString("ClashCaption", resourceCulture);
            }
        }

        public static string ClashJobCaption
        {
            get
            {
                return ResourceManager.GetString("ClashJobCaption", resourceCulture);
            }
        }

        public static string ClashSelectionSetCaption
        {
            get
            {
                return ResourceManager.GetString("ClashSelectionSetCaption", resourceCulture);
            }
        }

        public static string ClashWithErrorsCaption
        {
            get
            {
                return ResourceManager.GetString("ClashWithErrorsCaption", resourceCulture);
            }
        }

        public static string CompressingVideoCaption
        {
            get
            {
                return ResourceManager.GetString("CompressingVideoCaption", resourceCulture);
            }
        }

        public static string CompressVideoConvertCaption
        {
            get
            {
                return ResourceManager.GetString("CompressVideoConvertCaption", resourceCulture);
            }
        }

        public static string ContainsCaption
        {
            get
            {
                return ResourceManager.GetString("ContainsCaption", resourceCulture);
            }
        }

        public static string ContourCaption
        {
            get
            {
                return ResourceManager.GetString("ContourCaption", resourceCulture);
            }
        }

        public static string ConvertingFileCaption
        {
            get
            {
                return ResourceManager.GetString("ConvertingFileCaption", resourceCulture);
            }
        }

        public static string CountersunkHoleCaption
        {
            get
            {
                return ResourceManager.GetString("CountersunkHoleCaption", resourceCulture);
            }
        }

        public static string CriticalCaption
        {
            get
            {
                return ResourceManager.GetString("CriticalCaption", resourceCulture);
            }
        }

        public static string DefaultCaption
        {
            get
            {
                return ResourceManager.GetString("DefaultCaption", resourceCulture);
            }
        }

        public static string DeselectAllCaption
        {
            get
            {
                return ResourceManager.GetString("DeselectAllCaption", resourceCulture);
            }
        }

        public static string DeselectHighlightedCaption
        {
            get
            {
                return ResourceManager.GetString("DeselectHighlightedCaption", resourceCulture);
            }
        }

        public static string DiameterCaption
        {
            get
            {
                return ResourceManager.GetString("DiameterCaption", resourceCulture);
            }
        }

        public static string EffectiveThroatCaption
        {
            get
            {
                return ResourceManager.GetString("EffectiveThroatCaption", resourceCulture);
            }
        }

        public static string ElectrodeClassificationCaption
        {
            get
            {
                return ResourceManager.GetString("ElectrodeClassificationCaption", resourceCulture);
            }
        }

        public static string EllipsisCaption
        {
            get
            {
                return ResourceManager.GetString("EllipsisCaption", resourceCulture);
            }
        }

        public static string EndsWithCaption
        {
            get
            {
                return ResourceManager.GetString("EndsWithCaption", resourceCulture);
            }
        }

        public static string EnterTextCaption
        {
            get
            {
                return ResourceManager.GetString("EnterTextCaption", resourceCulture);
            }
        }

        public static string EntityCaption
        {
            get
            {
                return ResourceManager.GetString("EntityCaption", resourceCulture);
            }
        }

        public static string EqualToCaption
        {
            get
            {
                return ResourceManager.GetString("EqualToCaption", resourceCulture);
            }
        }

        public static string ErrorCaption
        {
            get
            {
                return ResourceManager.GetString("ErrorCaption", resourceCulture);
            }
        }

        public static string ExecutableNotFoundCaption
        {
            get
            {
                return ResourceManager.GetString("ExecutableNotFoundCaption", resourceCulture);
            }
        }

        public static string ExportingStruWalkerCaption
        {
            get
            {
                return ResourceManager.GetString("ExportingStruWalkerCaption", resourceCulture);
            }
        }

        public static string ExtractingGeometryCaption
        {
            get
            {
                return ResourceManager.GetString("ExtractingGeometryCaption", resourceCulture);
            }
        }

        public static string FabricationDrawingCaption
        {
            get
            {
                return ResourceManager.GetString("FabricationDrawingCaption", resourceCulture);
            }
        }

        public static string FalseCaption
        {
            get
            {
                return ResourceManager.GetString("FalseCaption", resourceCulture);
            }
        }

        public static string FeedbackFormCancelWarningCaption
        {
            get
            {
                return ResourceManager.GetString("FeedbackFormCancelWarningCaption", resourceCulture);
            }
        }

        public static string FinishCaption
        {
            get
            {
                return ResourceManager.GetString("FinishCaption", resourceCulture);
            }
        }

        public static string FittingDrawingCaption
        {
            get
            {
                return ResourceManager.GetString("FittingDrawingCaption", resourceCulture);
            }
        }

        public static string FittingsCaption
        {
            get
            {
                return ResourceManager.GetString("FittingsCaption", resourceCulture);
            }
        }

        public static string FlyingFittingSymbol
        {
            get
            {
                return ResourceManager.GetString("FlyingFittingSymbol", resourceCulture);
            }
        }

        public static string FrameBuffersCaption
        {
            get
            {
                return ResourceManager.GetString("FrameBuffersCaption", resourceCulture);
            }
        }

        public static string GreaterThanCaption
        {
            get
            {
                return ResourceManager.GetString("GreaterThanCaption", resourceCulture);
            }
        }

        public static string GridExportHeaderCaption
        {
            get
            {
                return ResourceManager.GetString("GridExportHeaderCaption", resourceCulture);
            }
        }

        public static string GridExportUnnamedCaption
        {
            get
            {
                return ResourceManager.GetString("GridExportUnnamedCaption", resourceCulture);
            }
        }

        public static string GrooveAngleCaption
        {
            get
            {
                return ResourceManager.GetString("GrooveAngleCaption", resourceCulture);
            }
        }

        public static string HardClashSymbol
        {
            get
            {
                return ResourceManager.GetString("HardClashSymbol", resourceCulture);
            }
        }

        public static string HideDetailsCaption
        {
            get
            {
                return ResourceManager.GetString("HideDetailsCaption", resourceCulture);
            }
        }

        public static string InformationCaption
        {
            get
            {
                return ResourceManager.GetString("InformationCaption", resourceCulture);
            }
        }

        public static string InvalidMBSXMLFileCaption
        {
            get
            {
                return ResourceManager.GetString("InvalidMBSXMLFileCaption", resourceCulture);
            }
        }

        public static string InvalidMBSXMLFileVersionCaption
        {
            get
            {
                return ResourceManager.GetString("InvalidMBSXMLFileVersionCaption", resourceCulture);
            }
        }

        public static string KeyFrameCaption
        {
            get
            {
                return ResourceManager.GetString("KeyFrameCaption", resourceCulture);
            }
        }

        public static string LayerCaption
        {
            get
            {
                return ResourceManager.GetString("LayerCaption", resourceCulture);
            }
        }

        public static string LessThanCaption
        {
            get
            {
                return ResourceManager.GetString("LessThanCaption", resourceCulture);
            }
        }

        public static string LoggedCaption
        {
            get
            {
                return ResourceManager.GetString("LoggedCaption", resourceCulture);
            }
        }

        public static string MarginDimensionsCaption
        {
            get
            {
                return ResourceManager.GetString("MarginDimensionsCaption", resourceCulture);
            }
        }

        public static string MarginModerateCaption
        {
            get
            {
                return ResourceManager.GetString("MarginModerateCaption", resourceCulture);
            }
        }

        public static string MarginNarrowCaption
        {
            get
            {
                return ResourceManager.GetString("MarginNarrowCaption", resourceCulture);
            }
        }

        public static string MarginNormalCaption
        {
            get
            {
                return ResourceManager.GetString("MarginNormalCaption", resourceCulture);
            }
        }

        public static string MarginWideCaption
        {
            get
            {
                return ResourceManager.GetString("MarginWideCaption", resourceCulture);
            }
        }

        public static string MarkCaption
        {
            get
            {
                return ResourceManager.GetString("MarkCaption", resourceCulture);
            }
        }

        public static string Measure_DragOutMeasurement
        {
            get
            {
                return ResourceManager.GetString("Measure_DragOutMeasurement", resourceCulture);
            }
        }

        public static string Measure_PickAdditionalPoint
        {
            get
            {
                return ResourceManager.GetString("Measure_PickAdditionalPoint", resourceCulture);
            }
        }

        public static string Measure_PickAdditionalPointOrRightClick
        {
            get
            {
                return ResourceManager.GetString("Measure_PickAdditionalPointOrRightClick", resourceCulture);
            }
        }

        public static string Measure_SelectAngleCentrePoint
        {
            get
            {
                return ResourceManager.GetString("Measure_SelectAngleCentrePoint", resourceCulture);
            }
        }

        public static string Measure_SelectExisting
        {
            get
            {
                return ResourceManager.GetString("Measure_SelectExisting", resourceCulture);
            }
        }

        public static string Measure_SelectFirstPoint
        {
            get
            {
                return ResourceManager.GetString("Measure_SelectFirstPoint", resourceCulture);
            }
        }

        public static string Measure_SelectFirstPointOrRightClick
        {
            get
            {
                return ResourceManager.GetString("Measure_SelectFirstPointOrRightClick", resourceCulture);
            }
        }

        public static string Measure_SelectLastPoint
        {
            get
            {
                return ResourceManager.GetString("Measure_SelectLastPoint", resourceCulture);
            }
        }

        public static string MemberCaption
        {
            get
            {
                return ResourceManager.GetString("MemberCaption", resourceCulture);
            }
        }

        public static string MemberClashSymbol
        {
            get
            {
                return ResourceManager.GetString("MemberClashSymbol", resourceCulture);
            }
        }

        public static string MembersCaption
        {
            get
            {
                return ResourceManager.GetString("MembersCaption", resourceCulture);
            }
        }

        public static string MinimumDistanceCaption
        {
            get
            {
                return ResourceManager.GetString("MinimumDistanceCaption", resourceCulture);
            }
        }

        public static string MinimumDistanceWithErrorsCaption
        {
            get
            {
                return ResourceManager.GetString("MinimumDistanceWithErrorsCaption", resourceCulture);
            }
        }

        public static string ModelCaption
        {
            get
            {
                return ResourceManager.GetString("ModelCaption", resourceCulture);
            }
        }

        public static string ModelNameCaption
        {
            get
            {
                return ResourceManager.GetString("ModelNameCaption", resourceCulture);
            }
        }

        public static string ModelNumberCaption
        {
            get
            {
                return ResourceManager.GetString("ModelNumberCaption", resourceCulture);
            }
        }

        public static string MultiTexturingCaption
        {
            get
            {
                return ResourceManager.GetString("MultiTexturingCaption", resourceCulture);
            }
        }

        public static string NDTInspectionCaption
        {
            get
            {
                return ResourceManager.GetString("NDTInspectionCaption", resourceCulture);
            }
        }

        public static string NoActionCaption
        {
            get
            {
                return ResourceManager.GetString("NoActionCaption", resourceCulture);
            }
        }

        public static string NoCaption
        {
            get
            {
                return ResourceManager.GetString("NoCaption", resourceCulture);
            }
        }

        public static string NotReviewedCaption
        {
            get
            {
                return ResourceManager.GetString("NotReviewedCaption", resourceCulture);
            }
        }

        public static string OcclusionQueryCaption
        {
            get
            {
                return ResourceManager.GetString("OcclusionQueryCaption", resourceCulture);
            }
        }

        public static string OpenCascadeDisclaimerCaption
        {
            get
            {
                return ResourceManager.GetString("OpenCascadeDisclaimerCaption", resourceCulture);
            }
        }

        public static string OpenGLExtensionsCaption
        {
            get
            {
                return ResourceManager.GetString("OpenGLExtensionsCaption", resourceCulture);
            }
        }

        public static string OpenGLRendererCaption
        {
            get
            {
                return ResourceManager.GetString("OpenGLRendererCaption", resourceCulture);
            }
        }

        public static string OpenGLVendorCaption
        {
            get
            {
                return ResourceManager.GetString("OpenGLVendorCaption", resourceCulture);
            }
        }

        public static string OpenGLVersionCaption
        {
            get
            {
                return ResourceManager.GetString("OpenGLVersionCaption", resourceCulture);
            }
        }

        public static string OverallLengthCaption
        {
            get
            {
                return ResourceManager.GetString("OverallLengthCaption", resourceCulture);
            }
        }

        public static string PBufferCaption
        {
            get
            {
                return ResourceManager.GetString("PBufferCaption", resourceCulture);
            }
        }

        public static string PickFlatSurfaceCaption
        {
            get
            {
                return ResourceManager.GetString("PickFlatSurfaceCaption", resourceCulture);
            }
        }

        public static string PickModelToMoveCaption
        {
            get
            {
                return ResourceManager.GetString("PickModelToMoveCaption", resourceCulture);
            }
        }

        public static string PickModelToSectionCaption
        {
            get
            {
                return ResourceManager.GetString("PickModelToSectionCaption", resourceCulture);
            }
        }

        public static string PickMoveDestinationPointCaption
        {
            get
            {
                return ResourceManager.GetString("PickMoveDestinationPointCaption", resourceCulture);
            }
        }

        public static string PickMoveOriginPointCaption
        {
            get
            {
                return ResourceManager.GetString("PickMoveOriginPointCaption", resourceCulture);
            }
        }

        public static string PixelFormatCaption
        {
            get
            {
                return ResourceManager.GetString("PixelFormatCaption", resourceCulture);
            }
        }

        public static string ProcessCaption
        {
            get
            {
                return ResourceManager.GetString("ProcessCaption", resourceCulture);
            }
        }

        public static string ProcessingAttributesCaption
        {
            get
            {
                return ResourceManager.GetString("ProcessingAttributesCaption", resourceCulture);
            }
        }

        public static string ReadingBswFileCaption
        {
            get
            {
                return ResourceManager.GetString("ReadingBswFileCaption", resourceCulture);
            }
        }

        public static string ReadingIModelFileCaption
        {
            get
            {
                return ResourceManager.GetString("ReadingIModelFileCaption", resourceCulture);
            }
        }

        public static string RecordingProgressCaption
        {
            get
            {
                return ResourceManager.GetString("RecordingProgressCaption", resourceCulture);
            }
        }

        public static string ReferenceTextCaption
        {
            get
            {
                return ResourceManager.GetString("ReferenceTextCaption", resourceCulture);
            }
        }

        public static string ReferentialIntegrityWarningCaption
        {
            get
            {
                return ResourceManager.GetString("ReferentialIntegrityWarningCaption", resourceCulture);
            }
        }

        public static string RegisterRequiresRestartCaption
        {
            get
            {
                return ResourceManager.GetString("RegisterRequiresRestartCaption", resourceCulture);
            }
        }

        public static string RegisterRequiresRestartTitleCaption
        {
            get
            {
                return ResourceManager.GetString("RegisterRequiresRestartTitleCaption", resourceCulture);
            }
        }

        public static string RemoveCamFilesAfterExtractionCaption
        {
            get
            {
                return ResourceManager.GetString("RemoveCamFilesAfterExtractionCaption", resourceCulture);
            }
        }

        public static string RemoveDrawingsAfterExtractionCaption
        {
            get
            {
                return ResourceManager.GetString("RemoveDrawingsAfterExtractionCaption", resourceCulture);
            }
        }

        public static string ResolvedCaption
        {
            get
            {
                return ResourceManager.GetString("ResolvedCaption", resourceCulture);
            }
        }

        public static string RestoreDatabaseCaption
        {
            get
            {
                return ResourceManager.GetString("RestoreDatabaseCaption", resourceCulture);
            }
        }

        public static string ReviewedCaption
        {
            get
            {
                return ResourceManager.GetString("ReviewedCaption", resourceCulture);
            }
        }

        public static string RootFaceCaption
        {
            get
            {
                return ResourceManager.GetString("RootFaceCaption", resourceCulture);
            }
        }

        public static string RootOpeningCaption
        {
            get
            {
                return ResourceManager.GetString("RootOpeningCaption", resourceCulture);
            }
        }

        public static string RoundHoleCaption
        {
            get
            {
                return ResourceManager.GetString("RoundHoleCaption", resourceCulture);
            }
        }

        public static string SaveCaption
        {
            get
            {
                return ResourceManager.GetString("SaveCaption", resourceCulture);
            }
        }

        public static string SaveChangesMessageBoxCaption
        {
            get
            {
                return ResourceManager.GetString("SaveChangesMessageBoxCaption", resourceCulture);
            }
        }

        public static string SaveChangesMessageBoxTitle
        {
            get
            {
                return ResourceManager.GetString("SaveChangesMessageBoxTitle", resourceCulture);
            }
        }

        public static string SaveDrawingsAndCamFilesMessageCaption
        {
            get
            {
                return ResourceManager.GetString("SaveDrawingsAndCamFilesMessageCaption", resourceCulture);
            }
        }

        public static string SaveDrawingsTitleCaption
        {
            get
            {
                return ResourceManager.GetString("SaveDrawingsTitleCaption", resourceCulture);
            }
        }

        public static string SavingCaption
        {
            get
            {
                return ResourceManager.GetString("SavingCaption", resourceCulture);
            }
        }

        public static string SavingStruWalkerCaption
        {
            get
            {
                return ResourceManager.GetString("SavingStruWalkerCaption", resourceCulture);
            }
        }

        public static string SelectAllCaption
        {
            get
            {
                return ResourceManager.GetString("SelectAllCaption", resourceCulture);
            }
        }

        public static string SelectHighlightedCaption
        {
            get
            {
                return ResourceManager.GetString("SelectHighlightedCaption", resourceCulture);
            }
        }

        public static string ShaderObjectsCaption
        {
            get
            {
                return ResourceManager.GetString("ShaderObjectsCaption", resourceCulture);
            }
        }

        public static string ShaftDrawingCaption
        {
            get
            {
                return ResourceManager.GetString("ShaftDrawingCaption", resourceCulture);
            }
        }

        public static string ShopWeldCaption
        {
            get
            {
                return ResourceManager.GetString("ShopWeldCaption", resourceCulture);
            }
        }

        public static string ShortColumnsCaption
        {
            get
            {
                return ResourceManager.GetString("ShortColumnsCaption", resourceCulture);
            }
        }

        public static string ShowDetailsCaption
        {
            get
            {
                return ResourceManager.GetString("ShowDetailsCaption", resourceCulture);
            }
        }

        public static string SlotHoleCaption
        {
            get
            {
                return ResourceManager.GetString("SlotHoleCaption", resourceCulture);
            }
        }

        public static string SoftClashSymbol
        {
            get
            {
                return ResourceManager.GetString("SoftClashSymbol", resourceCulture);
            }
        }

        public static string SquareHoleCaption
        {
            get
            {
                return ResourceManager.GetString("SquareHoleCaption", resourceCulture);
            }
        }

        public static string SquareSlotHoleCaption
        {
            get
            {
                return ResourceManager.GetString("SquareSlotHoleCaption", resourceCulture);
            }
        }

        public static string StandardCaption
        {
            get
            {
                return ResourceManager.GetString("StandardCaption", resourceCulture);
            }
        }

        public static string StartsWithCaption
        {
            get
            {
                return ResourceManager.GetString("StartsWithCaption", resourceCulture);
            }
        }

        public static string SteelVisConvertDisclaimerCaption
        {
            get
            {
                return ResourceManager.GetString("SteelVisConvertDisclaimerCaption", resourceCulture);
            }
        }

        public static string SteelVisProgressCaption
        {
            get
            {
                return ResourceManager.GetString("SteelVisProgressCaption", resourceCulture);
            }
        }

        public static string StitchLengthCaption
        {
            get
            {
                return ResourceManager.GetString("StitchLengthCaption", resourceCulture);
            }
        }

        public static string StitchOffsetCaption
        {
            get
            {
                return ResourceManager.GetString("StitchOffsetCaption", resourceCulture);
            }
        }

        public static string StitchPitchCaption
        {
            get
            {
                return ResourceManager.GetString("StitchPitchCaption", resourceCulture);
            }
        }

        public static string StringCaption
        {
            get
            {
                return ResourceManager.GetString("StringCaption", resourceCulture);
            }
        }

        public static string StruCadInformationCaption
        {
            get
            {
                return ResourceManager.GetString("StruCadInformationCaption", resourceCulture);
            }
        }

        public static string StruCadWarningCaption
        {
            get
            {
                return ResourceManager.GetString("StruCadWarningCaption", resourceCulture);
            }
        }

        public static string StruWalkerClashJobsRunningExitCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerClashJobsRunningExitCaption", resourceCulture);
            }
        }

        public static string StruWalkerEvolutionApplicationCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerEvolutionApplicationCaption", resourceCulture);
            }
        }

        public static string StruWalkerFileCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerFileCaption", resourceCulture);
            }
        }

        public static string StruWalkerFileVersionSaveCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerFileVersionSaveCaption", resourceCulture);
            }
        }

        public static string StruWalkerRemoveModelPromptCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerRemoveModelPromptCaption", resourceCulture);
            }
        }

        public static string StruWalkerRemoveModelTitleCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerRemoveModelTitleCaption", resourceCulture);
            }
        }

        public static string StruWalkerSaveStopClashCaption
        {
            get
            {
                return ResourceManager.GetString("StruWalkerSaveStopClashCaption", resourceCulture);
            }
        }

        public static string SupportedImagesCaption
        {
            get
            {
                return ResourceManager.GetString("SupportedImagesCaption", resourceCulture);
            }
        }

        public static string TechnicalMessageCaption
        {
            get
            {
                return ResourceManager.GetString("TechnicalMessageCaption", resourceCulture);
            }
        }

        public static string TrialRemainingCaption
        {
            get
            {
                return ResourceManager.GetString("TrialRemainingCaption", resourceCulture);
            }
        }

        public static string TrueCaption
        {
            get
            {
                return ResourceManager.GetString("TrueCaption", resourceCulture);
            }
        }

        public static string TypeCaption
        {
            get
            {
                return ResourceManager.GetString("TypeCaption", resourceCulture);
            }
        }

        public static string UIToolHierarchicalViewCaption
        {
            get
            {
                return ResourceManager.GetString("UIToolHierarchicalViewCaption", resourceCulture);
            }
        }

        public static string UnknownCaption
        {
            get
            {
                return ResourceManager.GetString("UnknownCaption", resourceCulture);
            }
        }

        public static string UnrecognisedFileExtensionCaption
        {
            get
            {
                return ResourceManager.GetString("UnrecognisedFileExtensionCaption", resourceCulture);
            }
        }

        public static string VertexBuffersCaption
        {
            get
            {
                return ResourceManager.GetString("VertexBuffersCaption", resourceCulture);
            }
        }

        public static string VideoCaptureEndedCaption
        {
            get
            {
                return ResourceManager.GetString("VideoCaptureEndedCaption", resourceCulture);
            }
        }

        public static string VideoCaptureEndedText
        {
            get
            {
                return ResourceManager.GetString("VideoCaptureEndedText", resourceCulture);
            }
        }

        public static string VideoRecordingCaption
        {
            get
            {
                return ResourceManager.GetString("VideoRecordingCaption", resourceCulture);
            }
        }

        public static string ViewPointCaption
        {
            get
            {
                return ResourceManager.GetString("ViewPointCaption", resourceCulture);
            }
        }

        public static string WarningCaption
        {
            get
            {
                return ResourceManager.GetString("WarningCaption", resourceCulture);
            }
        }

        public static string WeldAutoFixCaption
        {
            get
            {
                return ResourceManager.GetString("WeldAutoFixCaption", resourceCulture);
            }
        }

        public static string WeldPickEdgeCaption
        {
            get
            {
                return ResourceManager.GetString("WeldPickEdgeCaption", resourceCulture);
            }
        }

        public static string WeldPickMainPartCaption
        {
            get
            {
                return ResourceManager.GetString("WeldPickMainPartCaption", resourceCulture);
            }
        }

        public static string WeldPickSecondaryPartCaption
        {
            get
            {
                return ResourceManager.GetString("WeldPickSecondaryPartCaption", resourceCulture);
            }
        }

        public static string WeldSizeCaption
        {
            get
            {
                return ResourceManager.GetString("WeldSizeCaption", resourceCulture);
            }
        }

        public static string WeldSizeDefinitionCaption
        {
            get
            {
                return ResourceManager.GetString("WeldSizeDefinitionCaption", resourceCulture);
            }
        }

        public static string WidthCaption
        {
            get
            {
                return ResourceManager.GetString("WidthCaption", resourceCulture);
            }
        }
    }
}

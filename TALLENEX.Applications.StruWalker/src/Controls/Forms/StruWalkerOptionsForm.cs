/*
 * Builds the options dialog, whose tabs group user interface, model display, clash, weld marking,
 * layout marking, tolerance, tail information and CAM settings. The constructor runs a fixed
 * sequence: designer setup, then localising captions from their designer text, then filling the
 * enum combo lists, then choosing a units mode and initial values from either a shared XML
 * settings file or the application's default settings. UpdateFormUnits switches every masked
 * length editor and one grid column between imperial and metric entry, and clears those editors as
 * it does so. Two overloaded constructors reuse that sequence and then preselect a tab by index or
 * by key.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Graphics3D;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win;
using Infragistics.Win.UltraWinMaskedEdit;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinDataSource;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
    /// <summary>
    /// Options Form for StruWalker
    /// </summary>
    public partial class StruWalkerOptionsForm : TALLENEX.Shared.Controls.Forms.BaseFormLite
    {
        private bool mFormLoading;
        /// <summary>
        /// Settings file in the common application data folder; it is created in the constructor
        /// but read only when the file already exists on disk.
        /// </summary>
        private SettingsFile mSettings;

        /// <summary>
        /// Tab keys accepted by the string constructor, which looks them up in mTabControl.Tabs;
        /// LocaliseForm also builds each tab caption's resource key from the tab's Key.
        /// </summary>
        public const string UserInterfaceTabKey = "UserInterfaceGroup";
        public const string DefaultModelTabKey = "DefaultModelGroup";
        public const string ClashDefaultsTabKey = "ClashDefaultsGroup";
        public const string WeldMarkingTabKey = "WeldMarkingOptionsGroup";
        public const string LayoutMarkingTabKey = "LayoutMarkingOptionsGroup";
        public const string MarkingTolerancesTabKey = "MarkingTolerancesGroup";
        public const string TailInformationTabKey = "MarkingTailInformationGroup";
        public const string CamDefaultsTabKey = "CamDefaultsGroup";
        /// <summary>
        /// Ten, the same as the number of character positions before the inch mark in the imperial
        /// input mask used by UpdateFormUnits.
        /// </summary>
        private const int ImperialCharacterLength = 10;

        private System.ComponentModel.IContainer components;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private ACUltraTabControl mTabControl;
        private ACUltraButton mOkButton;
        private ACUltraButton mCancelButton;
        private UltraTabPageControl ultraTabPageControl1;
        private UltraTabPageControl ultraTabPageControl2;
        private UltraTabPageControl ultraTabPageControl3;
        private UltraTabPageControl ultraTabPageControl4;
        private UltraTabPageControl ultraTabPageControl5;
        private UltraTabPageControl ultraTabPageControl6;
        private ACUltraCheckBox mFilterModelCheckBox;
        private ACUltraCheckBox mAnimatedViewsCheckBox;
        private ACUltraCheckBox mLiteModeCheckBox;
        private ACUltraCheckBox mSafeModeCheckBox;
        private ACUltraCheckBox mMiniToolbarCheckBox;
        private ACUltraComboEditor mRenderAPIComboEditor;
        private ACUltraComboEditor mLanguageComboEditor;
        private ACUltraComboEditor mColourSchemeComboEditor;
        private ACUltraLabel mRestartPromptLabel;
        private ACUltraLabel mFilterModelLabel;
        private ACUltraLabel mAnimatedViewsLabel;
        private ACUltraLabel mLiteModeLabel;
        private ACUltraLabel mSafeModeLabel;
        private ACUltraLabel mRenderAPILabel;
        private ACUltraLabel mDisplayMiniToolbarLabel;
        private ACUltraLabel mLanguageLabel;
        private ACUltraLabel mColourSchemeLabel;
        private ACUltraLabel mTabOneDescriptionLabel;
        private ACUltraGroupBox mImperialSettingsGroupBox;
        private ACUltraGroupBox mDefaultBackgroundGroupBox;
        private ACUltraGroupBox mDefaultColoursGroupBox;
        private ACUltraGroupBox mDisplayGroupBox;
        private ACUltraLabel mTabTwoDescriptionLabel;
        private ACUltraLabel mBottomColourLabel;
        private ACUltraLabel mTopColourLabel;
        private ACUltraLabel mBackgroundGradientLabel;
        private ACUltraLabel mSolidBackgroundLabel;
        private ACUltraLabel mDisplayGroundPlaneLabel;
        private ACUltraLabel mDisplayPlanesLabel;
        private ACUltraLabel mDisplayGridLabel;
        private ACUltraLabel mDisplayAxesLabel;
        private ACUltraComboEditor mImperialPrecisionComboEditor;
        private ACUltraComboEditor mUnitsOfMassComboEditor;
        private ACUltraComboEditor mUnitsComboEditor;
        private ACUltraLabel mImperialPrecisionLabel;
        private ACUltraLabel mUnitsOfMassLabel;
        private ACUltraLabel mUnitsLabel;
        private ACUltraCheckBox mBackgroundGradientCheckBox;
        private ACUltraColorPicker mBottomColourColorPicker;
        private ACUltraColorPicker mTopColourColorPicker;
        private ACUltraColorPicker mSolidBackgroundColorPicker;
        private ACUltraColorPicker mGroundPlaneColourColorPicker;
        private ACUltraColorPicker mAxesColourColorPicker;
        private ACUltraColorPicker mGridColourColorPicker;
        private ACUltraColorPicker mEdgeColourColorPicker;
        private ACUltraColorPicker mHighlightColorColorPicker;
        private ACUltraLabel mGroundPlaneColourLabel;
        private ACUltraLabel mAxesColourLabel;
        private ACUltraLabel mGridColourLabel;
        private ACUltraLabel mEdgeColourLabel;
        private ACUltraLabel mHighlightColorLabel;
        private ACUltraCheckBox mDisplayTerrainCheckBox;
        private ACUltraCheckBox mDisplayReflectionsCheckBox;
        private ACUltraCheckBox mDisplayShadowsCheckBox;
        private ACUltraCheckBox mDisplayGroundPlaneCheckBox;
        private ACUltraCheckBox mDisplayPlanesCheckBox;
        private ACUltraCheckBox mDisplayGridCheckBox;
        private ACUltraCheckBox mDisplayAxesCheckBox;
        private ACUltraLabel mDisplayTerrainLabel;
        private ACUltraLabel mDisplayReflectionsLabel;
        private ACUltraLabel mDisplayShadowsLabel;
        private ACUltraGroupBox mClashColourSettingsGroupBox;
        private ACUltraLabel mClashCriticalColourLabel;
        private ACUltraLabel mClashResolvedColourLabel;
        private ACUltraLabel mClashLoggedColourLabel;
        private ACUltraLabel mClashNoActionColourLabel;
        private ACUltraLabel mClashReviewedColourLabel;
        private ACUltraLabel mClashNotReviewedColourLabel;
        private ACUltraGroupBox mClashSettingsGroupBox;
        private ACUltraLabel mClashResultsAlwaysOnTopLabel;
        private ACUltraLabel mDisplayClashResultLabelsLabel;
        private ACUltraLabel mDisplayClashesLabel;
        private ACUltraLabel mTabThreeDescriptionLabel;
        private ACUltraColorPicker mClashCriticalColourColorPicker;
        private ACUltraColorPicker mClashResolvedColourColorPicker;
        private ACUltraColorPicker mClashLoggedColourColorPicker;
        private ACUltraColorPicker mClashNoActionColourColorPicker;
        private ACUltraColorPicker mClashReviewedColourColorPicker;
        private ACUltraColorPicker mClashNotReviewedColourColorPicker;
        private ACUltraCheckBox mClashResultsAlwaysOnTopCheckBox;
        private ACUltraCheckBox mDisplayClashResultLabelsCheckBox;
        private ACUltraCheckBox mDisplayClashesCheckBox;
        private ACUltraLabel mTabFourDescriptionLabel;
        private ACUltraComboEditor mWeldScribeMarkBlockComboEditor;
        private ACUltraComboEditor mWeldTextMarkBlockComboEditor;
        private ACUltraLabel mWeldScribeMarkBlockLabel;
        private ACUltraLabel mWeldTextMarkBlockLabel;
        private ACUltraGroupBox mExcludedWeldsGroupBox;
        private ACUltraGrid mExcludedWeldsGrid;
        private UltraDataSource mExcludeWeldsDataSource;
        private ACUltraLabel mTabFiveDescriptionLabel;
        private UltraTabPageControl ultraTabPageControl7;
        private ACUltraLabel mTabSevenDescriptionLabel;
        private ACUltraLabel mTabSixDescriptionLabel;
        private ACUltraLabel mLayoutSIForTextLabel;
        private ACUltraLabel mLayoutScribeMarkBlockLabel;
        private ACUltraComboEditor mLayoutScribeMarkBlockComboEditor;
        private ACUltraGroupBox mIncludedProfilesGroupBox;
        private ACUltraCheckBox mExtendedScribingCheckBox;
        private ACUltraCheckBox mMarksBlindMiddleCheckBox;
        private ACUltraCheckBox mMarkUBacksideCheckBox;
        private ACUltraLabel mExtendedScribingLabel;
        private ACUltraLabel mMarksBlindMiddleLabel;
        private ACUltraLabel mMarksUBacksideLabel;
        private ACUltraLabel mScribinglineLinelengthLabel;
        private ACUltraLabel mScribinglineMinLengthLabel;
        private ACUltraLabel mCountermarkerLengthLabel;
        private ACUltraLabel mOthersCentrelineLengthLabel;
        private ACUltraLabel mPlateCentrelineLengthLabel;
        private ACUltraLabel mToolSafetyMarginLabel;
        private ACUltraLabel mToolDiamterLabel;
        private ACUltraLabel mPreferredTextHeightLabel;
        private ACUltraLabel mMinimumTextHeightLabel;
        private ACUltraLabel mMinimumHoleDistanceLabel;
        private ACUltraLabel mMinimumEdgeDistanceLabel;
        private ACUltraLabel mIndicateAdditionalSidesLabel;
        private ACUltraLabel mAddTailInformationLabel;
        private ACUltraCheckBox mUCheckBox;
        private ACUltraCheckBox mROCheckBox;
        private ACUltraCheckBox mBCheckBox;
        private ACUltraCheckBox mLCheckBox;
        private ACUltraCheckBox mICheckBox;
        private ACUltraCheckBox mMCheckBox;
        private ACUltraCheckBox mIndicateAdditionalSidesCheckBox;
        private ACUltraCheckBox mAddTailInformationCheckBox;
        private ACUltraGroupBox mTailInfoTemplateGroupBox;
        private ACUltraMaskedEdit mOtherCentrelineLengthMaskedEdit;
        private ACUltraMaskedEdit mPlateCentrelineLengthMaskedEdit;
        private ACUltraMaskedEdit mScribinglineSpacelengthMaskedEdit;
        private ACUltraMaskedEdit mScribinglineLinelengthMaskedEdit;
        private ACUltraMaskedEdit mScribinglineMinLengthMaskedEdit;
        private ACUltraMaskedEdit mCountermarkerLengthMaskedEdit;
        private ACUltraMaskedEdit mToolSafetyMarginMaskedEdit;
        private ACUltraMaskedEdit mToolDiameterMaskedEdit;
        private ACUltraMaskedEdit mPreferredTextHeightMaskedEdit;
        private ACUltraMaskedEdit mMinimumHoleDistanceMaskedEdit;
        private ACUltraMaskedEdit mMinimumEdgeDistanceMaskedEdit;
        private ACUltraLabel mScribinglineSpacelengthLabel;
        private ACUltraMaskedEdit mMinimumTextHeightMaskedEdit;
        private ACLengthControl mLengthEditor;
        private ACLengthEditControl mLengthEditEditor;
        private UltraControlContainerEditor mImperialControlContainerEditor;
        private ACUltraTextBox mTailInfoTemplateTextBox;
        private ACUltraTree mTailInformationTree;
        private ACUltraLabel mTailInformationInstructionLabel;
        private ACUltraComboEditor mLayoutTextMarkBlockComboEditor;
        private ACUltraLabel mLayoutTextMarkBlockLabel;
        private ACUltraCheckBox mLayoutSIForTextCheckBox;
        private ACUltraCheckBox mIncludeAllWeldSizesCheckBox;
        private ACUltraLabel mIncludeAllWeldSizesLabel;
        private ACUltraComboEditor mExcludeAllSiteOrShopWeldsComboEditor;
        private ACUltraLabel mExcludeAllSiteOrShopWeldsLabel;
        private ACUltraLabel mNumberOfDecimalPlacesInWeldMarkLabel;
        private ACUltraNumericEditor mNumberOfDecimalPlacesInWeldMarkNumericEditor;
        private UltraTabPageControl ultraTabPageControl8;
        private ACUltraGroupBox mCutsToScribesGroupBox;
        private ACUltraCheckBox mUseDashedScribeLinesCheckBox;
        private ACUltraLabel mDefaultNotchRoundingRadiusLabel;
        private ACUltraLabel mDrillHolesAtNotchRoundingRadiusLabel;
        private ACUltraLabel mUseDashedScribeLinesLabel;
        private ACUltraCheckBox mDrillHolesAtNotchRoundingRadiusCheckBox;
        private ACUltraMaskedEdit mDefaultNotchRoundingRadiusEdit;
        private ACUltraLabel mRootOpeningInWeldMarkLabel;
        private ACUltraCheckBox mRootOpeningInWeldMarkCheckBox;
        private ACUltraComboEditor mExcludeWeldFilterTypeComboEditor;
        private ACUltraLabel mExcludeWeldFilterTypeLabel;
        private ACUltraGroupBox acUltraGroupBox1;
        private ACUltraLabel mMachineMitreMinAngleLabel;
        private ACUltraNumericEditor mMachineMitreMinCutAngleEdit;
        private ACUltraLabel mMachineMitreMaxAngleLabel;
        private ACUltraNumericEditor mMachineMitreMaxCutAngleEdit;
        /// <summary>
        /// Created with the form but only attached to the tail information tree, with its two event
        /// handlers, at the end of the default constructor.
        /// </summary>
        private UltraTreeDropHightLightDrawFilter mTailInformationTreeDropHightLightDrawFilter = new UltraTreeDropHightLightDrawFilter();

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StruWalkerOptionsForm()
        {
            // This call is required by the Windows Form Designer.
            this.InitializeComponent();

            // Runs straight after InitializeComponent while each label and group box still holds
            // its designer text, because that text is used as the lookup key for the translated
            // caption.
            this.LocaliseForm();

            // The combo lists are filled here, before the option values are initialised below.
            this.PopulateEnumCombos();

            // Settings live under the machine-wide common application data folder rather than a
            // per-user folder, so every user of the machine shares one options file.
            string settingsDir = System.IO.Path.Combine(System.Environment.GetFolderPath(
                                            Environment.SpecialFolder.CommonApplicationData),
                                            @"BrivoRix Ltd\BIMReview\");
            string settingsFilePath = Path.Combine(settingsDir, @"BIMReviewOptions.xml");
            // Only builds the settings object for the path; nothing is loaded until Read is
            // called.
            mSettings = new SettingsFile(settingsFilePath);

            // With a settings file present, units and values come from it; otherwise both come
            // from StruWalkerSettings.Default.
            if (System.IO.File.Exists(settingsFilePath))
            {
                // Read has to happen before the indexer is used on the next line, or the "Units"
                // entry would not yet hold the stored value.
                mSettings.Read();
                // Units are applied before the values because UpdateFormUnits sets every masked
                // editor's Value to empty; in the reverse order any lengths just loaded would be
                // wiped.
                UpdateFormUnits((UnitsOfMeasurement)mSettings["Units"]);
                // Called only after units are set, so the masked editors already carry the
                // imperial or metric mask when values are put into them.
                InitialiseOptionValuesFromSettingsFile();
            }
            else
            {
                // Same order as the file branch, but the units come from the application's default
                // settings object.
                UpdateFormUnits(StruWalkerSettings.Default.Units);
                InitialiseOptionValuesFromStruWalkerSettings();
            }

            // The draw filter raises these two events; the form handles them to redraw the tree
            // and to decide which drop states a node may show.
            mTailInformationTreeDropHightLightDrawFilter.Invalidate += new EventHandler(TailInformationTree_DropHightLightDrawFilterInvalidate);
            mTailInformationTreeDropHightLightDrawFilter.QueryStateAllowedForNode += new UltraTreeDropHightLightDrawFilter.QueryStateAllowedForNodeEventHandler(TailInformationTree_DropHightLightDrawFilterQueryStateAllowedForNode);
            // Until this assignment the tree draws normally; from here on drop highlighting is
            // drawn through the filter.
            mTailInformationTree.DrawFilter = mTailInformationTreeDropHightLightDrawFilter;
        }

        /// <summary>
        /// Open the form with the tab at the given index selected.
        /// </summary>
        public StruWalkerOptionsForm(int tabIndex = 0):this()
        {
            // An index at or beyond the tab count is ignored, leaving the tab the designer
            // selected; for example with eight tabs, index 8 changes nothing.
            if (tabIndex < mTabControl.Tabs.Count)
            {
                mTabControl.SelectedTab = mTabControl.Tabs[tabIndex];
            }
        }

        public StruWalkerOptionsForm(string tabKey = UserInterfaceTabKey) : this()
        {
            // An unknown key is checked here and ignored, so the designer's default tab stays
            // selected.
            if (mTabControl.Tabs[tabKey] != null)
            {
                mTabControl.SelectedTab = mTabControl.Tabs[tabKey];
            }
        }

        #endregion

        #region Form Methods

        /// <summary>
        /// Use the configuration manager class to localise all the text in the form
        /// </summary>
        private void LocaliseForm()
        {
            // Tab Captions
            foreach (UltraTab tab in mTabControl.Tabs)
            {
                // The caption key is the tab key plus "Caption"; a tab keyed "UserInterfaceGroup"
                // is looked up as "UserInterfaceGroupCaption".
                tab.Text = SystemStringHandler.GetString(tab.Key + "Caption");

                // Check each control in the tab, looking for sub-controls we need to localise
                foreach (Control ctrl in tab.TabPage.Controls)
                {
                    // If a control is a label   
                    if (ctrl is ACUltraLabel)
                    {
                        // The label's current text is treated as a resource key, so this must run
                        // only once: a second pass would append "Caption" to text that is already
                        // translated.
                        ctrl.Text = SystemStringHandler.GetString(ctrl.Text + "Caption");
                    }
                    // If a control is a groupbox, check it for labels that might need localising
                    else if (ctrl is ACUltraGroupBox)
                    {
                        // A group box's own heading is localised the same way before its children
                        // are visited.
                        ctrl.Text = SystemStringHandler.GetString(ctrl.Text + "Caption");

                        // Only labels sitting directly inside a group box are reached; labels
                        // nested deeper, and check boxes, combos and editors, keep their text.
                        foreach (Control innerCtrl in ctrl.Controls)
                        {
                            if (innerCtrl is ACUltraLabel)
                            {
                                innerCtrl.Text = SystemStringHandler.GetString(innerCtrl.Text + "Caption");
                            }
                        }
                    }

                }

            }


        }

        /// <summary>
        /// The weld exclusion grid uses a metric length editor or the 
        /// imperial length editor control container to edit values. Based
        /// on the current workspace units of measurement, assign the 
        /// correct edit control to the appropriate column in the 
        /// grid.
        /// </summary>
        /// <param name="units">Units of measurement</param>
        private void UpdateFormUnits(UnitsOfMeasurement units)
        {
            // Tab Captions
            foreach (UltraTab tab in mTabControl.Tabs)
            {
                // Check each control in the tab, looking for sub-controls we need to localise
                foreach (Control ctrl in tab.TabPage.Controls)
                {
                    // Walks controls in the same shape as LocaliseForm: controls directly on each
                    // tab page, plus one level inside group boxes.
                    ACUltraGroupBox group = ctrl as ACUltraGroupBox;
                    if (group != null)
                    {
                        foreach (Control innerCtrl in group.Controls)
                        {
                            ACUltraMaskedEdit maskEdit = innerCtrl as ACUltraMaskedEdit;
                            if (maskEdit != null)
                            {
                                if (units == UnitsOfMeasurement.Imperial)
                                {
                                    // IncludeLiterals keeps the literal inch mark in the editor's
                                    // Value, so imperial values are read and written with that
                                    // mark included.
                                    maskEdit.DataMode = MaskMode.IncludeLiterals;

                                    // Ten character positions, the same as
                                    // ImperialCharacterLength, followed by a literal inch mark.
                                    maskEdit.InputMask = "&&&&&&&&&&\"";
                                }
                                else
                                {
                                    // Raw mode leaves the literal " mm" suffix out of Value, so
                                    // metric values hold only the digits that were entered.
                                    maskEdit.DataMode = MaskMode.Raw;

                                    // Seven digit positions followed by the literal text " mm".
                                    maskEdit.InputMask = "nnnnnnn mm";            		
                                }
                                // Every length editor is emptied after a mask change, so the
                                // caller must reapply option values afterwards, as the constructor
                                // does.
                                maskEdit.Value = string.Empty;
                            }
                            
                        }
                    }
                    else
                    {
                        // Masked editors placed directly on a tab page, outside any group box, get
                        // the same treatment as those inside group boxes.
                        ACUltraMaskedEdit maskEdit = ctrl as ACUltraMaskedEdit;
                        if (maskEdit != null)
                        {
                            if (units == UnitsOfMeasurement.Imperial)
                            {
                                maskEdit.DataMode = MaskMode.IncludeLiterals;
                                
                                maskEdit.InputMask = "&&&&&&&&&&\"";            		
                            }
                            else
                            {
                                maskEdit.DataMode = MaskMode.Raw;
                                maskEdit.InputMask = "nnnnnnn mm";
                            }
                            maskEdit.Value = string.Empty;
                        }
                    }
                }
            }

            // The grid keeps the chosen units, and the branch below reads them back from the grid.
            mExcludedWeldsGrid.Units = units;
            if (mExcludedWeldsGrid.Units == UnitsOfMeasurement.Imperial)
            {
                // Column index 1 of the first band is the length column; in imperial mode it is
                // drawn with the hosted control container editor in every cell, not only the one
                // being edited.
                this.mExcludedWeldsGrid.DisplayLayout.Bands[0].Columns[1].CellDisplayStyle = CellDisplayStyle.FullEditorDisplay;
                this.mExcludedWeldsGrid.DisplayLayout.Bands[0].Columns[1].EditorComponent = this.mImperialControlContainerEditor;
            }
            else
            {
                // In metric mode the column goes back to the default display and to the grid's own
                // metric length editor.
                this.mExcludedWeldsGrid.DisplayLayout.Bands[0].Columns[1].CellDisplayStyle = CellDisplayStyle.Default;
                this.mExcludedWeldsGrid.DisplayLayout.Bands[0].Columns[1].EditorComponent = this.mExcludedWeldsGrid.MetricLengthEditorControl;
            }


        }

        /// <summary>
        /// Populate the combo editor with the enum values of the given enum type.       
        /// </summary>
        /// <param name="comboEditor"></param>
        /// <param name="enumType"></param>
        private void PopulateIndividualEnumCombo(ACUltraComboEditor comboEditor, Type enumType)
        {
            //Create counter
            int counter = 0;

            // Enum.GetNames returns the names ordered by their underlying values, so counter is
            // each name's position in that order.
            string[] enumValues = Enum.GetNames(enumType);

            foreach (string enumValue in enumValues)
            {
                //Populate combo will proper value and description
                comboEditor.Items.Add(counter, SystemStringHandler.GetString(enumValue + "Caption"));
                // Items are appended to whatever is already in the combo, so filling the same
                // combo twice would list each name twice.
                counter++;
            }
        }

        /// <summary>
        /// Populate enum based combo edotors.
        /// </summary>
        private void PopulateEnumCombos()
        {
            // Each combo is filled once, from the constructor; each combo's item data follows the
            // position rule in PopulateIndividualEnumCombo.
            PopulateIndividualEnumCombo(mColourSchemeComboEditor, typeof(Office2007ColorScheme));

            PopulateIndividualEnumCombo(mLanguageComboEditor, typeof(BIMReviewSupportedLanguages));

            PopulateIndividualEnumCombo(mRenderAPIComboEditor, typeof(RenderAPI));

            PopulateIndividualEnumCombo(mUnitsComboEditor, typeof(UnitsOfMeasurement));

            PopulateIndividualEnumCombo(mUnitsOfMassComboEditor, typeof(UnitsOfMass));

            PopulateIndividualEnumCombo(mImperialPrecisionComboEditor, typeof(ImperialDenominators));

            // The weld scribe mark and weld text mark combos both list the scribe block names, so
            // their item data values are the same.
            PopulateIndividualEnumCombo(mWeldScribeMarkBlockComboEditor, typeof(DstvScribeBlockEnum));

            PopulateIndividualEnumCombo(mWeldTextMarkBlockComboEditor, typeof(DstvScribeBlockEnum));

            // Lists the ExcludeAll choices for excluding all site welds or all shop welds.
            PopulateIndividualEnumCombo(mExcludeAllSiteOrShopWeldsComboEditor, typeof(ExcludeAll));

            PopulateIndividualEnumCombo(mExcludeWeldFilterTypeComboEditor, typeof(ExcludeFilterType));
            
            // The layout scribe mark combo uses the same scribe block names as the weld combos.
            PopulateIndividualEnumCombo(mLayoutScribeMarkBlockComboEditor, typeof(DstvScribeBlockEnum));

            // The layout text mark combo is the only combo filled from DstvTextBlockEnum.
            PopulateIndividualEnumCombo(mLayoutTextMarkBlockComboEditor, typeof(DstvTextBlockEnum));
        }



        #endregion
    }
}

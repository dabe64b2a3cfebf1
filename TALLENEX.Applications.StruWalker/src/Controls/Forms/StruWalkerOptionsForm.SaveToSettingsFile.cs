/*
 * Copies the current state of every control on the options form into the shared settings object
 * under fixed string keys, then persists it with a single Write call at the end. Combo boxes are
 * stored as enum values derived from their selected index. The excluded-weld grid and the
 * tail-information tree are flattened into lists of underscore-joined strings. Length fields are
 * parsed one of two ways, depending on the "Units" value that this same method stores earlier. The
 * order of steps therefore matters.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Graphics3D;

using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinTree;

using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using System.Globalization;

#endregion


namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
	public partial class StruWalkerOptionsForm : BaseFormLite
	{
        #region Private Methods
        /// <summary>
        /// Runs top to bottom with no validation, so any parse or cast failure below throws out of
        /// the method before mSettings.Write is reached, and the settings file is not written in
        /// that call.
        /// </summary>
        private void SaveOptionValuesToSettingsFile()
        {
            // Session
            mSettings.AddOrUpdateSetting("ColorScheme", (Office2007ColorScheme)mColourSchemeComboEditor.SelectedIndex);
            // Unlike the other combo boxes, the language choice is kept as the raw integer index
            // rather than being cast to an enum.
            mSettings.AddOrUpdateSetting("Language", mLanguageComboEditor.SelectedIndex);
            mSettings.AddOrUpdateSetting("DisplayMiniToolbar", mMiniToolbarCheckBox.Checked);
            // As with the other direct enum casts here, the index is taken as the enum's
            // underlying value, so the combo's item order must line up with the enum's values
            // starting at zero.
            mSettings.AddOrUpdateSetting("RenderAPI", (TALLENEX.Shared.Graphics3D.RenderAPI)mRenderAPIComboEditor.SelectedIndex);
            mSettings.AddOrUpdateSetting("OpenGLSafeMode", mSafeModeCheckBox.Checked);
            mSettings.AddOrUpdateSetting("LiteMode", mLiteModeCheckBox.Checked);
            mSettings.AddOrUpdateSetting("CadViewAnimation", mAnimatedViewsCheckBox.Checked);
            mSettings.AddOrUpdateSetting("FilterModelOnLoad", mFilterModelCheckBox.Checked);
            // Unit
            mSettings.AddOrUpdateSetting("Units", (UnitsOfMeasurement)mUnitsComboEditor.SelectedIndex);
            mSettings.AddOrUpdateSetting("UnitsOfMass", (UnitsOfMass)mUnitsOfMassComboEditor.SelectedIndex);
            // Unlike the direct casts, this maps the index to a position in the array from
            // Enum.GetValues, which lists values in ascending order. Index 2 therefore picks the
            // third-smallest value, whatever its number, and an index outside the array throws.
            mSettings.AddOrUpdateSetting("ImperialPrecision", 
                (ImperialDenominators)Enum.GetValues(typeof(ImperialDenominators)).GetValue(mImperialPrecisionComboEditor.SelectedIndex));
            // Graphics
            mSettings.AddOrUpdateSetting("DisplayAxes", mDisplayAxesCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayGrid", mDisplayGridCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayPlanes", mDisplayPlanesCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayGroundPlane", mDisplayGroundPlaneCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayShadows", mDisplayShadowsCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayReflections", mDisplayReflectionsCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayTerrain", mDisplayTerrainCheckBox.Checked);
            // The colour pickers' Color values are stored as they are, with no conversion to text
            // or ARGB integers in this method.
            mSettings.AddOrUpdateSetting("HighlightColor", mHighlightColorColorPicker.Color);
            mSettings.AddOrUpdateSetting("EdgeColour", mEdgeColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("GridColour", mGridColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("AxesColour", mAxesColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("GroundPlaneColour", mGroundPlaneColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("BackgroundColour", mSolidBackgroundColorPicker.Color);
            mSettings.AddOrUpdateSetting("BackgroundGradient", mBackgroundGradientCheckBox.Checked);
            mSettings.AddOrUpdateSetting("TopColour", mTopColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("BottomColour", mBottomColourColorPicker.Color);
            // Clash
            mSettings.AddOrUpdateSetting("DisplayClashes", mDisplayClashesCheckBox.Checked);
            mSettings.AddOrUpdateSetting("DisplayClashResultLabels", mDisplayClashResultLabelsCheckBox.Checked);
            mSettings.AddOrUpdateSetting("ClashResultsAlwaysOnTop", mClashResultsAlwaysOnTopCheckBox.Checked);
            mSettings.AddOrUpdateSetting("ClashNotReviewedColour", mClashNotReviewedColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("ClashReviewedColour", mClashReviewedColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("ClashLoggedColour", mClashLoggedColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("ClashNoActionColour", mClashNoActionColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("ClashCriticalColour", mClashCriticalColourColorPicker.Color);
            mSettings.AddOrUpdateSetting("ClashResolvedColour", mClashResolvedColourColorPicker.Color);
            // -------------------
            // --- Weld Marking ---
            // ------------------
            // -----------------
            // -General-
            //------------------
            // Weld Mark
            mSettings.AddOrUpdateSetting("WeldScribeMarkBlock", (DstvScribeBlockEnum) mWeldScribeMarkBlockComboEditor.SelectedIndex);
            // The weld text mark block uses the same enum type as the scribe mark block above, so
            // both combos must list their items in that enum's order.
            mSettings.AddOrUpdateSetting("WeldTextMarkBlock", (DstvScribeBlockEnum)mWeldTextMarkBlockComboEditor.SelectedIndex);
            // General
            mSettings.AddOrUpdateSetting("ExcludeAllSiteOrShopWelds", (ExcludeAll)mExcludeAllSiteOrShopWeldsComboEditor.SelectedIndex);
            mSettings.AddOrUpdateSetting("ExcludeWeldFilterType", (ExcludeFilterType)mExcludeWeldFilterTypeComboEditor.SelectedIndex);
            mSettings.AddOrUpdateSetting("RootOpeningInWeldMark", mRootOpeningInWeldMarkCheckBox.Checked);
            mSettings.AddOrUpdateSetting("IncludeAllWeldSizes", mIncludeAllWeldSizesCheckBox.Checked);
            mSettings.AddOrUpdateSetting("NumberOfDecimalPlacesInWeldMark", 
                (int)mNumberOfDecimalPlacesInWeldMarkNumericEditor.Value);

            //Excluded weld sizelist
            List<string> theWeldSizeList = new List<string>();
            // Each grid row becomes "cell0_cell1_True" or "..._False". For example, cells A, B and
            // true give "A_B_True". Cell 2 is unboxed with a bool cast, so a null or non-bool
            // value there throws.
            foreach (UltraDataRow aRow in mExcludeWeldsDataSource.Rows)
            {
                theWeldSizeList.Add(string.Format("{0}_{1}_{2}", aRow.GetCellValue(0), aRow.GetCellValue(1),
                        (bool)aRow.GetCellValue(2) ? bool.TrueString : bool.FalseString));
            }
            // The whole list replaces the previous value under this key, so rows removed from the
            // grid disappear from the stored list.
            mSettings.AddOrUpdateSetting("ExcludedWeldSizeList", theWeldSizeList);


            // -------------------
            // ----- Layout (Scribe)-----
            // -------------------

            // General
            //------------------
            mSettings.AddOrUpdateSetting("LayoutSIForText", mLayoutSIForTextCheckBox.Checked);
            // The layout scribe and text blocks are cast to two different enum types, so each
            // combo's item order must match its own enum.
            mSettings.AddOrUpdateSetting("LayoutScribeMarkBlock", (DstvScribeBlockEnum)mLayoutScribeMarkBlockComboEditor.SelectedIndex);
            mSettings.AddOrUpdateSetting("LayoutTextMarkBlock", (DstvTextBlockEnum)mLayoutTextMarkBlockComboEditor.SelectedIndex);
            // elements        
            if ((UnitsOfMeasurement)mSettings["Units"] == UnitsOfMeasurement.Metric)
            {
                // "Units" is read back from mSettings, which was updated from the units combo near
                // the top of this method. The branch therefore follows the user's current choice
                // on this form, and that write must stay ahead of these checks. The metric path
                // parses with the invariant culture, so a period is the decimal separator whatever
                // the UI locale is.
                mSettings.AddOrUpdateSetting("PlateCentrelineLength",
                    double.Parse(mPlateCentrelineLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("OthersCentrelineLength",
                    double.Parse(mOtherCentrelineLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("CountermarkerLength",
                    double.Parse(mCountermarkerLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("ScribinglineMinLength",
                    double.Parse(mScribinglineMinLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("ScribinglineLength",
                    double.Parse(mScribinglineLinelengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("ScribinglineSpacelength",
                    double.Parse(mScribinglineSpacelengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
            }
            else
            {
                // In the non-metric branch the editor text is read by Length.Parse and converted
                // with .Millimeters, so the number stored under each key here is in millimetres.
                mSettings.AddOrUpdateSetting("PlateCentrelineLength",
                    Length.Parse(mPlateCentrelineLengthMaskedEdit.Value.ToString()).Millimeters);
                mSettings.AddOrUpdateSetting("OthersCentrelineLength",
                    Length.Parse(mOtherCentrelineLengthMaskedEdit.Value.ToString()).Millimeters);
                mSettings.AddOrUpdateSetting("CountermarkerLength",
                    Length.Parse(mCountermarkerLengthMaskedEdit.Value.ToString()).Millimeters);
                mSettings.AddOrUpdateSetting("ScribinglineMinLength",
                    Length.Parse(mScribinglineMinLengthMaskedEdit.Value.ToString()).Millimeters);
                mSettings.AddOrUpdateSetting("ScribinglineLength",
                    Length.Parse(mScribinglineLinelengthMaskedEdit.Value.ToString()).Millimeters);
                mSettings.AddOrUpdateSetting("ScribinglineSpacelength",
                    Length.Parse(mScribinglineSpacelengthMaskedEdit.Value.ToString()).Millimeters);
            }
            // These back-side, blind-middle and extended-scribing flags are written after the unit
            // branch, so they are saved whichever units are selected.
            mSettings.AddOrUpdateSetting("MarksUBackside", mMarkUBacksideCheckBox.Checked);
            mSettings.AddOrUpdateSetting("MarksBlindMiddle", mMarksBlindMiddleCheckBox.Checked);
            mSettings.AddOrUpdateSetting("ExtendedScribing", mExtendedScribingCheckBox.Checked);
            // Profile Settings
            mSettings.AddOrUpdateSetting("IncludeIProfiles", mICheckBox.Checked);
            mSettings.AddOrUpdateSetting("IncludeBProfiles", mBCheckBox.Checked);
            mSettings.AddOrUpdateSetting("IncludeUProfiles", mUCheckBox.Checked);
            mSettings.AddOrUpdateSetting("IncludeMProfiles", mMCheckBox.Checked);
            mSettings.AddOrUpdateSetting("IncludeLProfiles", mLCheckBox.Checked);
            mSettings.AddOrUpdateSetting("IncludeROProfiles", mROCheckBox.Checked);

            // This repeats the same metric/non-metric split as the centreline lengths, again
            // relying on the "Units" value written earlier in this method.
            if ((UnitsOfMeasurement)mSettings["Units"] == UnitsOfMeasurement.Metric)
            {
                mSettings.AddOrUpdateSetting("MinimumEdgeDistance",
                    double.Parse(mMinimumEdgeDistanceMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("MinimumHoleDistance",
                    double.Parse(mMinimumHoleDistanceMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("MinimumTextHeight",
                    double.Parse(mMinimumTextHeightMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("PreferredTextHeight",
                    double.Parse(mPreferredTextHeightMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("ToolDiameter",
                    double.Parse(mToolDiameterMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
                mSettings.AddOrUpdateSetting("ToolSafetyMargin",
                    double.Parse(mToolSafetyMarginMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture));
            }
            else
            {
                // As in the first non-metric block, each value is parsed as an imperial-formatted
                // Length and stored as its millimetre figure.
                mSettings.AddOrUpdateSetting("MinimumEdgeDistance",
                    Length.Parse(mMinimumEdgeDistanceMaskedEdit.Value.ToString()).Millimeters);

                mSettings.AddOrUpdateSetting("MinimumHoleDistance",
                    Length.Parse(mMinimumHoleDistanceMaskedEdit.Value.ToString()).Millimeters);

                mSettings.AddOrUpdateSetting("MinimumTextHeight",
                    Length.Parse(mMinimumTextHeightMaskedEdit.Value.ToString()).Millimeters);

                mSettings.AddOrUpdateSetting("PreferredTextHeight",
                    Length.Parse(mPreferredTextHeightMaskedEdit.Value.ToString()).Millimeters);

                mSettings.AddOrUpdateSetting("ToolDiameter",
                    Length.Parse(mToolDiameterMaskedEdit.Value.ToString()).Millimeters);

                mSettings.AddOrUpdateSetting("ToolSafetyMargin",
                    Length.Parse(mToolSafetyMarginMaskedEdit.Value.ToString()).Millimeters);
            }
            // -----------------
            // - Additional Tail information
            // ------------------
            mSettings.AddOrUpdateSetting("AddTailInformation", mAddTailInformationCheckBox.Checked);
            // The tail template is saved as the raw text box contents, with no parsing or checking
            // here.
            mSettings.AddOrUpdateSetting("IndicateAdditionalSides", mIndicateAdditionalSidesCheckBox.Checked);
            mSettings.AddOrUpdateSetting("WeldTailInformationTemplate", mTailInfoTemplateTextBox.Text);

            // Each entry is "<node key>_1" if the node is checked and "<node key>_0" otherwise.
            // For example, a checked node with key X gives "X_1". An indeterminate check state
            // also becomes 0.
            List<string> theNodeKeyAndselectedStateList = new List<string>();
            // The loop walks the tree's Nodes collection, which holds its root nodes, so child
            // nodes contribute no entries.
            foreach (UltraTreeNode aNode in mTailInformationTree.Nodes)
            {
                theNodeKeyAndselectedStateList.Add(String.Format("{0}_{1}", aNode.Key,
                    (aNode.CheckedState == CheckState.Checked) ? 1 : 0));
            }
            // The list is built in tree order and stored whole, replacing the previous list under
            // this key.
            mSettings.AddOrUpdateSetting("WeldTailInformationValues", theNodeKeyAndselectedStateList);

            // -------------------
            // --- Dimensional ---
            // -------------------
            mSettings.AddOrUpdateSetting("UseDashedScribeLines", mUseDashedScribeLinesCheckBox.Checked);

            // The drill-holes flag is saved before the notch radius, and the radius is saved
            // whether or not the flag is set.
            mSettings.AddOrUpdateSetting("DrillHolesAtNotchRoundingRadius", mDrillHolesAtNotchRoundingRadiusCheckBox.Checked);

            if ((UnitsOfMeasurement)mSettings["Units"] == UnitsOfMeasurement.Metric)
            {
                // The notch radius follows the same unit rule as the other lengths:
                // invariant-culture double for metric, Length.Parse converted to millimetres
                // otherwise.
                mSettings.AddOrUpdateSetting("DefaultNotchRoundingRadius",
                    double.Parse(mDefaultNotchRoundingRadiusEdit.Value.ToString(), CultureInfo.InvariantCulture));
            }
            else
            {
                mSettings.AddOrUpdateSetting("DefaultNotchRoundingRadius",
                   Length.Parse(mDefaultNotchRoundingRadiusEdit.Value.ToString()).Millimeters);
            }

            // The mitre cut angles are stored as the editor's Value object directly, with no
            // parsing or unit conversion, because they are not lengths.
            mSettings.AddOrUpdateSetting("MachineMitreMinCutAngle",
                mMachineMitreMinCutAngleEdit.Value);
            mSettings.AddOrUpdateSetting("MachineMitreMaxCutAngle",
                mMachineMitreMaxCutAngleEdit.Value);

            // Write runs only after every key has been updated, so the file is written in one pass
            // that reflects the whole form.
            mSettings.Write();
        } 
        #endregion
    }
}

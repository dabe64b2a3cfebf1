/*
 * Fills the options form's controls from one of two sources: mSettings, a store read by string key
 * whose values are cast from object, or the typed properties of StruWalkerSettings.Default. Both
 * methods set the same controls in the same order of sections. Each sets mFormLoading to true
 * before touching any control and clears it only after the unit-specific step has run. Both append
 * rows to the excluded-welds grid parsed from "_"-separated strings, and both rebuild the tail
 * information tree from the same kind of strings before calling PopulateTailInformationTemplate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTree;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Imports;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using System.Globalization;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
    public partial class StruWalkerOptionsForm : BaseFormLite
    {
        /// <summary>
        /// Each value read through the mSettings indexer is cast straight to the control's type, so
        /// a key holding a value of another type stops the fill at that line. Only the keys read
        /// through TryGetSetting are treated as optional.
        /// </summary>
        private void InitialiseOptionValuesFromSettingsFile()
        {
            // enable QuickLoad optimization
            mFormLoading = true;

            // General
            mColourSchemeComboEditor.SelectedIndex = (int)mSettings["ColorScheme"];
            // The stored language is used directly as the combo position, so the combo items must
            // be in the same order as the stored numbers.
            mLanguageComboEditor.SelectedIndex = (int)mSettings["Language"];
            mMiniToolbarCheckBox.Checked = (bool)mSettings["DisplayMiniToolbar"];

            // Rendering
            mRenderAPIComboEditor.SelectedIndex = (int)(RenderAPI)mSettings["RenderAPI"];
            mSafeModeCheckBox.Checked = (bool)mSettings["OpenGLSafeMode"];
            mLiteModeCheckBox.Checked = (bool)mSettings["LiteMode"];
            mAnimatedViewsCheckBox.Checked = (bool)mSettings["CadViewAnimation"];
            mFilterModelCheckBox.Checked = (bool)mSettings["FilterModelOnLoad"];

            // Units and Significant Figures
            mUnitsComboEditor.SelectedIndex = (int)mSettings["Units"];

            mUnitsOfMassComboEditor.SelectedIndex = (int)mSettings["UnitsOfMass"];
            // The precision is matched by name: the stored value's text is looked up among the
            // ImperialDenominators names, which Enum.GetNames returns sorted by underlying value,
            // so the combo items must follow that order. A name that is not found gives IndexOf
            // -1.
            mImperialPrecisionComboEditor.SelectedIndex = ((string[])Enum.GetNames(typeof(ImperialDenominators))).ToList().IndexOf(mSettings["ImperialPrecision"].ToString());

            // Display
            mDisplayAxesCheckBox.Checked = (bool)mSettings["DisplayAxes"];
            mDisplayGridCheckBox.Checked = (bool)mSettings["DisplayGrid"];
            mDisplayPlanesCheckBox.Checked = (bool)mSettings["DisplayPlanes"];
            mDisplayGroundPlaneCheckBox.Checked = (bool)mSettings["DisplayGroundPlane"];
            mDisplayShadowsCheckBox.Checked = (bool)mSettings["DisplayShadows"];
            mDisplayReflectionsCheckBox.Checked = (bool)mSettings["DisplayReflections"];
            mDisplayTerrainCheckBox.Checked = (bool)mSettings["DisplayTerrain"];
            mHighlightColorColorPicker.Color = (Color)mSettings["HighlightColor"];

            // Colours
            mEdgeColourColorPicker.Color = (Color)mSettings["EdgeColour"];
            mGridColourColorPicker.Color = (Color)mSettings["GridColour"];
            mAxesColourColorPicker.Color = (Color)mSettings["AxesColour"];
            mGroundPlaneColourColorPicker.Color = (Color)mSettings["GroundPlaneColour"];
            object backgroundColour;
            // A file saved before the background had its own entry has none; the picker then takes
            // the default.
            mSolidBackgroundColorPicker.Color = mSettings.TryGetSetting("BackgroundColour", out backgroundColour)
                ? (Color)backgroundColour : StruWalkerSettings.Default.BackgroundColour;
            // Gradient on or off is a separate flag, and the top and bottom colours that follow
            // are loaded whichever way it is set.
            mBackgroundGradientCheckBox.Checked = (bool)mSettings["BackgroundGradient"];
            mTopColourColorPicker.Color = (Color)mSettings["TopColour"];
            mBottomColourColorPicker.Color = (Color)mSettings["BottomColour"];
            mDisplayClashesCheckBox.Checked = (bool)mSettings["DisplayClashes"];
            mDisplayClashResultLabelsCheckBox.Checked = (bool)mSettings["DisplayClashResultLabels"];
            mClashResultsAlwaysOnTopCheckBox.Checked = (bool)mSettings["ClashResultsAlwaysOnTop"];
            mClashNotReviewedColourColorPicker.Color = (Color)mSettings["ClashNotReviewedColour"];
            mClashReviewedColourColorPicker.Color = (Color)mSettings["ClashReviewedColour"];
            mClashLoggedColourColorPicker.Color = (Color)mSettings["ClashLoggedColour"];
            mClashNoActionColourColorPicker.Color = (Color)mSettings["ClashNoActionColour"];
            mClashCriticalColourColorPicker.Color = (Color)mSettings["ClashCriticalColour"];
            mClashResolvedColourColorPicker.Color = (Color)mSettings["ClashResolvedColour"];

            // Marking
            mWeldScribeMarkBlockComboEditor.SelectedIndex = (int)mSettings["WeldScribeMarkBlock"];
            mWeldTextMarkBlockComboEditor.SelectedIndex = (int)mSettings["WeldTextMarkBlock"];

            // The site-or-shop choice is stored as a combo position, like the other mark block
            // settings above it.
            mExcludeAllSiteOrShopWeldsComboEditor.SelectedIndex = (int)mSettings["ExcludeAllSiteOrShopWelds"];
            object temp = null;
            // The filter type is optional. When it is absent, the combo falls back to position 0,
            // its first item.
            if (mSettings.TryGetSetting("ExcludeWeldFilterType", out temp))
            {
                mExcludeWeldFilterTypeComboEditor.SelectedIndex = (int)temp;
            }
            else
            {
                mExcludeWeldFilterTypeComboEditor.SelectedIndex = 0;
            }

            // Unlike the filter type, a missing root opening entry leaves the checkbox in whatever
            // state it already had, rather than setting a default.
            object rootOpening;
            if (mSettings.TryGetSetting("RootOpeningInWeldMark", out rootOpening))
            {
                mRootOpeningInWeldMarkCheckBox.Checked = (bool)rootOpening;
            }
            
            // The grid's column types are set before any rows are added, so each row's values land
            // in columns typed as a weld type and a Length. Column 0 is read-only, so only the
            // size and the third value can be edited in the grid.
            mExcludeWeldsDataSource.Band.Columns[0].DataType = typeof(Weld.WeldTypeEnum);
            mExcludeWeldsDataSource.Band.Columns[0].ReadOnly = DefaultableBoolean.True;
            mExcludeWeldsDataSource.Band.Columns[1].DataType = typeof(Length);
            // The checkbox and the decimal places are independent of the excluded list below,
            // which is loaded whatever this checkbox holds.
            mIncludeAllWeldSizesCheckBox.Checked = (bool)mSettings["IncludeAllWeldSizes"];
            mNumberOfDecimalPlacesInWeldMarkNumericEditor.Value = (int)mSettings["NumberOfDecimalPlacesInWeldMark"];

            // The grid reads the same Units key as the units combo, so the grid shows sizes in the
            // unit chosen for the form.
            mExcludedWeldsGrid.Units = (UnitsOfMeasurement)mSettings["Units"];
            // Here the precision is the enum's underlying value as an int, not the combo position
            // worked out by name above.
            mExcludedWeldsGrid.ImperialPrecision = (int)(ImperialDenominators)mSettings["ImperialPrecision"];

            // Each entry is "type_size" or "type_size_logged". For example, "<type>_6.5_True"
            // gives a size of 6.5 and logged true, while "<type>_6.5" gives logged false.
            foreach (string st in (List<string>)mSettings["ExcludedWeldSizeList"])
            {
                // A size with no "_" after the type leaves strSplit with one part, and reading
                // strSplit[1] then throws.
                string[] strSplit = st.Split(new char[] { '_' });

                // Enum.Parse throws on a name that is not a WeldTypeEnum member. A numeric string
                // is also accepted as the underlying value.
                Weld.WeldTypeEnum type = (Weld.WeldTypeEnum)Enum.Parse(typeof(Weld.WeldTypeEnum), strSplit[0]);
                // The invariant culture makes "." the decimal point whatever the machine's
                // regional settings, so "6.5" reads as 6.5 everywhere.
                double size = double.Parse(strSplit[1], CultureInfo.InvariantCulture);
                // Only the exact text "True" marks the row as logged. "true", any other text or a
                // missing third part gives false.
                bool logged = strSplit.Length > 2 && strSplit[2] == bool.TrueString;
                // The three values fill the columns in order: the type, the size converted to
                // Length to match column 1's type, and the logged flag.
                mExcludeWeldsDataSource.Rows.Add(new object[] { type, (Length)size, logged });
            }

            // Weld Schedule
            mLayoutSIForTextCheckBox.Checked = (bool)mSettings["LayoutSIForText"];
            mLayoutScribeMarkBlockComboEditor.SelectedIndex = (int)mSettings["LayoutScribeMarkBlock"];
            mLayoutTextMarkBlockComboEditor.SelectedIndex = (int)mSettings["LayoutTextMarkBlock"];
            mMarkUBacksideCheckBox.Checked = (bool)mSettings["MarksUBackside"];
            mMarksBlindMiddleCheckBox.Checked = (bool)mSettings["MarksBlindMiddle"];
            mExtendedScribingCheckBox.Checked = (bool)mSettings["ExtendedScribing"];            
            mICheckBox.Checked = (bool)mSettings["IncludeIProfiles"];
            mBCheckBox.Checked = (bool)mSettings["IncludeBProfiles"];
            mUCheckBox.Checked = (bool)mSettings["IncludeUProfiles"];
            mMCheckBox.Checked = (bool)mSettings["IncludeMProfiles"];
            mLCheckBox.Checked = (bool)mSettings["IncludeLProfiles"];
            mROCheckBox.Checked = (bool)mSettings["IncludeROProfiles"];
            mAddTailInformationCheckBox.Checked = (bool)mSettings["AddTailInformation"];
            mIndicateAdditionalSidesCheckBox.Checked = (bool)mSettings["IndicateAdditionalSides"];

            // The tree is emptied first, so its nodes and their order come only from this setting.
            mTailInformationTree.Nodes.Clear();
            foreach(string str in (List<string>)mSettings["WeldTailInformationValues"])
            {
                // Each entry is "key_state", for example "<key>_1". The key becomes the node key,
                // and the caption is the text SystemStringHandler returns for the key followed by
                // "Caption". An entry with no "_" makes strSplit[1] throw.
                string[] strSplit = str.Split(new char[] { '_' });
                UltraTreeNode node = mTailInformationTree.Nodes.Add(strSplit[0], SystemStringHandler.GetString(strSplit[0] + "Caption"));
                // Only "1" checks the node; "0" or any other text leaves it unchecked.
                node.CheckedState = strSplit[1] == "1" ? CheckState.Checked : CheckState.Unchecked;
            }
            // Runs only after the tree holds the loaded nodes and check states, so it works from
            // the values just read.
            PopulateTailInformationTemplate();
           
            // Schedule cutting
            object useDashedScribeLines;
            // Optional key: when it is absent, the checkbox keeps its current state.
            if (mSettings.TryGetSetting("UseDashedScribeLines", out useDashedScribeLines))
            {
                mUseDashedScribeLinesCheckBox.Checked = (bool)useDashedScribeLines;
            }

            // Miscellaneous
            if (mSettings.TryGetSetting("DrillHolesAtNotchRoundingRadius", out useDashedScribeLines))
            {
                // The out variable from the dashed-line lookup is reused for this second optional
                // key. Each TryGetSetting call overwrites it, so the two checks do not affect each
                // other.
                mDrillHolesAtNotchRoundingRadiusCheckBox.Checked = (bool)useDashedScribeLines;
            }
                       
            // exit the QuickLoad optimization - set our index to the imperial denominators setting
            InitialiseUnitOptionValuesFromSettingsFile((UnitsOfMeasurement)mSettings["Units"]);
            // Cleared only after the unit-specific initialisation, so that call also runs while
            // mFormLoading is true.
            mFormLoading = false;
        }

        /// <summary>
        /// Follows the same sequence, but reads the typed properties of StruWalkerSettings.Default.
        /// No value is cast from object, and no setting is optional, so the checkboxes the file
        /// path can leave unchanged are always set here.
        /// </summary>
        private void InitialiseOptionValuesFromStruWalkerSettings()
        {
            // enable QuickLoad optimization
            mFormLoading = true;

            // General
            mColourSchemeComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.ColorScheme;
            // Language is already an int here, so it needs no cast before becoming the combo
            // position.
            mLanguageComboEditor.SelectedIndex = StruWalkerSettings.Default.Language;
            mMiniToolbarCheckBox.Checked = StruWalkerSettings.Default.DisplayMiniToolbar;

            // Rendering
            mRenderAPIComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.RenderAPI;
            mSafeModeCheckBox.Checked = StruWalkerSettings.Default.OpenGLSafeMode;
            mLiteModeCheckBox.Checked = StruWalkerSettings.Default.LiteMode;
            mAnimatedViewsCheckBox.Checked = StruWalkerSettings.Default.CadViewAnimation;
            mFilterModelCheckBox.Checked = StruWalkerSettings.Default.FilterModelOnLoad;

            // Units and Significant Figures
            mUnitsComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.Units;

            mUnitsOfMassComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.UnitsOfMass;
            // Same lookup by name as the file path: the position of the precision's name among the
            // ImperialDenominators names, or -1 if it is not there.
            mImperialPrecisionComboEditor.SelectedIndex = ((string[])Enum.GetNames(typeof(ImperialDenominators))).ToList().IndexOf(StruWalkerSettings.Default.ImperialPrecision.ToString());

            // Display
            mDisplayAxesCheckBox.Checked = StruWalkerSettings.Default.DisplayAxes;
            mDisplayGridCheckBox.Checked = StruWalkerSettings.Default.DisplayGrid;
            mDisplayPlanesCheckBox.Checked = StruWalkerSettings.Default.DisplayPlanes;
            mDisplayGroundPlaneCheckBox.Checked = StruWalkerSettings.Default.DisplayGroundPlane;
            mDisplayShadowsCheckBox.Checked = StruWalkerSettings.Default.DisplayShadows;
            mDisplayReflectionsCheckBox.Checked = StruWalkerSettings.Default.DisplayReflections;
            mDisplayTerrainCheckBox.Checked = StruWalkerSettings.Default.DisplayTerrain;
            mHighlightColorColorPicker.Color = StruWalkerSettings.Default.HighlightColor;

            // Colours
            mEdgeColourColorPicker.Color = StruWalkerSettings.Default.EdgeColour;
            mGridColourColorPicker.Color = StruWalkerSettings.Default.GridColour;
            mAxesColourColorPicker.Color = StruWalkerSettings.Default.AxesColour;
            mGroundPlaneColourColorPicker.Color = StruWalkerSettings.Default.GroundPlaneColour;
            // Read directly here. The file path falls back to this same property when its own
            // background entry is missing.
            mSolidBackgroundColorPicker.Color = StruWalkerSettings.Default.BackgroundColour;
            mBackgroundGradientCheckBox.Checked = StruWalkerSettings.Default.BackgroundGradient;
            mTopColourColorPicker.Color = StruWalkerSettings.Default.TopColour;
            mBottomColourColorPicker.Color = StruWalkerSettings.Default.BottomColour;
            mDisplayClashesCheckBox.Checked = StruWalkerSettings.Default.DisplayClashes;
            mDisplayClashResultLabelsCheckBox.Checked = StruWalkerSettings.Default.DisplayClashResultLabels;
            mClashResultsAlwaysOnTopCheckBox.Checked = StruWalkerSettings.Default.ClashResultsAlwaysOnTop;
            mClashNotReviewedColourColorPicker.Color = StruWalkerSettings.Default.ClashNotReviewedColour;
            mClashReviewedColourColorPicker.Color = StruWalkerSettings.Default.ClashReviewedColour;
            mClashLoggedColourColorPicker.Color = StruWalkerSettings.Default.ClashLoggedColour;
            mClashNoActionColourColorPicker.Color = StruWalkerSettings.Default.ClashNoActionColour;
            mClashCriticalColourColorPicker.Color = StruWalkerSettings.Default.ClashCriticalColour;
            mClashResolvedColourColorPicker.Color = StruWalkerSettings.Default.ClashResolvedColour;

            // Marking
            mWeldScribeMarkBlockComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.WeldScribeMarkBlock;
            mWeldTextMarkBlockComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.WeldTextMarkBlock;

            mExcludeAllSiteOrShopWeldsComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.ExcludeAllSiteOrShopWelds;
            // Set without a fallback, unlike the file path, which uses position 0 when the key is
            // absent.
            mExcludeWeldFilterTypeComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.ExcludeWeldFilterType;
            // Always assigned here, whereas the file path skips it when the key is missing.
            mRootOpeningInWeldMarkCheckBox.Checked = StruWalkerSettings.Default.RootOpeningInWeldMark;

            // Column types and read-only state are set again before rows are added, in the same
            // way as the file path.
            mExcludeWeldsDataSource.Band.Columns[0].DataType = typeof(Weld.WeldTypeEnum);
            mExcludeWeldsDataSource.Band.Columns[0].ReadOnly = DefaultableBoolean.True;
            mExcludeWeldsDataSource.Band.Columns[1].DataType = typeof(Length);
            mIncludeAllWeldSizesCheckBox.Checked = StruWalkerSettings.Default.IncludeAllWeldSizes;
            mNumberOfDecimalPlacesInWeldMarkNumericEditor.Value = StruWalkerSettings.Default.NumberOfDecimalPlacesInWeldMark;

            mExcludedWeldsGrid.Units = StruWalkerSettings.Default.Units;
            // As in the file path, the grid gets the precision's underlying value, while the combo
            // gets a position found by name.
            mExcludedWeldsGrid.ImperialPrecision = (int)StruWalkerSettings.Default.ImperialPrecision;

            // The entries use the same "type_size[_logged]" format and are parsed in the same way:
            // invariant decimal point, and logged only for the exact text "True".
            foreach (string st in StruWalkerSettings.Default.ExcludedWeldSizeList)
            {
                string[] strSplit = st.Split(new char[] { '_' });

                Weld.WeldTypeEnum type = (Weld.WeldTypeEnum)Enum.Parse(typeof(Weld.WeldTypeEnum), strSplit[0]);
                double size = double.Parse(strSplit[1], CultureInfo.InvariantCulture);
                bool logged = strSplit.Length > 2 && strSplit[2] == bool.TrueString;
                mExcludeWeldsDataSource.Rows.Add(new object[] { type, (Length)size, logged });
            }

            // Weld Schedule
            mLayoutSIForTextCheckBox.Checked = StruWalkerSettings.Default.LayoutSIForText;
            mLayoutScribeMarkBlockComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.LayoutScribeMarkBlock;
            mLayoutTextMarkBlockComboEditor.SelectedIndex = (int)StruWalkerSettings.Default.LayoutTextMarkBlock;
            mMarkUBacksideCheckBox.Checked = StruWalkerSettings.Default.MarksUBackside;
            mMarksBlindMiddleCheckBox.Checked = StruWalkerSettings.Default.MarksBlindMiddle;
            mExtendedScribingCheckBox.Checked = StruWalkerSettings.Default.ExtendedScribing;            
            mICheckBox.Checked = StruWalkerSettings.Default.IncludeIProfiles;
            mBCheckBox.Checked = StruWalkerSettings.Default.IncludeBProfiles;
            mUCheckBox.Checked = StruWalkerSettings.Default.IncludeUProfiles;
            mMCheckBox.Checked = StruWalkerSettings.Default.IncludeMProfiles;
            mLCheckBox.Checked = StruWalkerSettings.Default.IncludeLProfiles;
            mROCheckBox.Checked = StruWalkerSettings.Default.IncludeROProfiles;
            mAddTailInformationCheckBox.Checked = StruWalkerSettings.Default.AddTailInformation;
            mIndicateAdditionalSidesCheckBox.Checked = StruWalkerSettings.Default.IndicateAdditionalSides;

            // The tree is cleared and rebuilt from "key_state" entries in list order. "1" checks a
            // node; any other state leaves it unchecked.
            mTailInformationTree.Nodes.Clear();
            foreach(string str in StruWalkerSettings.Default.WeldTailInformationValues)
            {
                string[] strSplit = str.Split(new char[] { '_' });
                UltraTreeNode node = mTailInformationTree.Nodes.Add(strSplit[0], SystemStringHandler.GetString(strSplit[0] + "Caption"));
                node.CheckedState = strSplit[1] == "1" ? CheckState.Checked : CheckState.Unchecked;
            }
            // Called after the tree is rebuilt, the same as in the file path.
            PopulateTailInformationTemplate();
           
            // Schedule cutting
            mUseDashedScribeLinesCheckBox.Checked = StruWalkerSettings.Default.UseDashedScribeLines;

            // Miscellaneous
            mDrillHolesAtNotchRoundingRadiusCheckBox.Checked = StruWalkerSettings.Default.DrillHolesAtNotchRoundingRadius;

            // exit the QuickLoad optimization - set our index to the imperial denominators setting
            InitialiseUnitOptionValuesFromStruWalkerSettings(StruWalkerSettings.Default.Units);
            // Cleared last, after the unit-specific step, keeping the same order as the file path.
            mFormLoading = false;
        }
    }
}

/*
 * Fills the form's unit-dependent edit controls with stored values, either from the mSettings
 * store or from StruWalkerSettings.Default. Both methods set the same controls in the same order
 * and choose one of two formats per value. For metric the value's own ToString text is shown. For
 * imperial the value becomes a Length formatted with UnitsOfMeasurement.Imperial and 64, then a
 * trailing double-quote is stripped and the text is left-padded with spaces to
 * ImperialCharacterLength. The mitre cut angles skip this conversion and are assigned as plain
 * doubles in either unit system.
 */
using System;

using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;

using TALLENEX.Shared;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Utility;

using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using System.Security.Permissions;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
    public partial class StruWalkerOptionsForm : BaseFormLite
    {
        /// <summary>
        /// Reads from mSettings. The six line lengths and six distance values are fetched by
        /// indexer, so each key must be present. The notch radius and mitre angles go through
        /// TryGetSetting, and a control whose key is absent keeps whatever value it already had.
        /// </summary>
        private void InitialiseUnitOptionValuesFromSettingsFile(UnitsOfMeasurement units)
        {
            // Metric/Imperial conversion
            if (units == UnitsOfMeasurement.Metric)
            {
                // Metric shows the stored object's ToString output unchanged. Its format depends
                // on the stored type and the current culture, and no padding is added, unlike the
                // imperial branch.
                mPlateCentrelineLengthMaskedEdit.Value = mSettings["PlateCentrelineLength"].ToString();
                mOtherCentrelineLengthMaskedEdit.Value = mSettings["OthersCentrelineLength"].ToString();
                mCountermarkerLengthMaskedEdit.Value = mSettings["CountermarkerLength"].ToString();
                mScribinglineMinLengthMaskedEdit.Value = mSettings["ScribinglineMinLength"].ToString();
                mScribinglineLinelengthMaskedEdit.Value = mSettings["ScribinglineLength"].ToString();
                mScribinglineSpacelengthMaskedEdit.Value = mSettings["ScribinglineSpacelength"].ToString();
            }
            else
            {
                // The (double) cast unboxes, so only a value stored as a boxed double passes. A
                // boxed int, float or string throws InvalidCastException before any control is set
                // in this branch.
                mPlateCentrelineLengthMaskedEdit.Value = ((Length)(double)mSettings["PlateCentrelineLength"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mOtherCentrelineLengthMaskedEdit.Value = ((Length)(double)mSettings["OthersCentrelineLength"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mCountermarkerLengthMaskedEdit.Value = ((Length)(double)mSettings["CountermarkerLength"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                // The three scribing-line values (minimum, line and space length) get the same
                // conversion as the centreline and countermarker values above.
                mScribinglineMinLengthMaskedEdit.Value = ((Length)(double)mSettings["ScribinglineMinLength"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mScribinglineLinelengthMaskedEdit.Value = ((Length)(double)mSettings["ScribinglineLength"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mScribinglineSpacelengthMaskedEdit.Value = ((Length)(double)mSettings["ScribinglineSpacelength"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
            }

            // Metric/Imperial conversion
            if (units == UnitsOfMeasurement.Metric)
            {
                // The second group covers edge and hole distances, text heights and tool
                // dimensions. It follows the same metric/imperial split as the first group, and
                // the same unboxing rule applies in the imperial branch.
                mMinimumEdgeDistanceMaskedEdit.Value = mSettings["MinimumEdgeDistance"].ToString();
                mMinimumHoleDistanceMaskedEdit.Value = mSettings["MinimumHoleDistance"].ToString();
                mMinimumTextHeightMaskedEdit.Value = mSettings["MinimumTextHeight"].ToString();
                mPreferredTextHeightMaskedEdit.Value = mSettings["PreferredTextHeight"].ToString();
                mToolDiameterMaskedEdit.Value = mSettings["ToolDiameter"].ToString();
                mToolSafetyMarginMaskedEdit.Value = mSettings["ToolSafetyMargin"].ToString();
            }
            else
            {
                // The imperial text is right-aligned by the space padding, so every padded value
                // has the same character width.
                mMinimumEdgeDistanceMaskedEdit.Value = ((Length)(double)mSettings["MinimumEdgeDistance"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mMinimumHoleDistanceMaskedEdit.Value = ((Length)(double)mSettings["MinimumHoleDistance"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mMinimumTextHeightMaskedEdit.Value = ((Length)(double)mSettings["MinimumTextHeight"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mPreferredTextHeightMaskedEdit.Value = ((Length)(double)mSettings["PreferredTextHeight"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mToolDiameterMaskedEdit.Value = ((Length)(double)mSettings["ToolDiameter"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mToolSafetyMarginMaskedEdit.Value = ((Length)(double)mSettings["ToolSafetyMargin"]).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
            }

            // The notch radius is optional in mSettings, so it is looked up with TryGetSetting in
            // both branches rather than with the indexer.
            if (units == UnitsOfMeasurement.Metric)
            {
                object metricValue;
                if (mSettings.TryGetSetting("DefaultNotchRoundingRadius", out metricValue))
                {
                    // A found value is shown through its ToString. If the key is missing, the
                    // control is left unchanged.
                    mDefaultNotchRoundingRadiusEdit.Value = metricValue.ToString();
                }
            }
            else
            {
                object impValue;
                if (mSettings.TryGetSetting("DefaultNotchRoundingRadius", out impValue))
                {
                    // The found object is unboxed as double and then formatted like the other
                    // imperial lengths. A value stored as another type throws here.
                    mDefaultNotchRoundingRadiusEdit.Value = ((Length)(double)impValue).ToString(UnitsOfMeasurement.Imperial, 64).TrimEnd('"')
                        .PadLeft(ImperialCharacterLength, ' ');
                }
            }

            // The mitre cut angles are unit-independent. They are written as numbers, not strings,
            // and with no Length conversion in either unit system.
            object savedMachineMitreMinCutAngleDegrees;
            if (mSettings.TryGetSetting("MachineMitreMinCutAngle", out savedMachineMitreMinCutAngleDegrees))
            {
                // Unboxing requires the stored object to be a double. If the key is missing, the
                // minimum angle control keeps its current value.
                mMachineMitreMinCutAngleEdit.Value = (double)savedMachineMitreMinCutAngleDegrees;
            }

            object savedMachineMitreMaxCutAngleDegrees;
            if (mSettings.TryGetSetting("MachineMitreMaxCutAngle", out savedMachineMitreMaxCutAngleDegrees))
            {
                // The maximum angle is looked up independently of the minimum, so either one can
                // be set while the other is left unchanged.
                mMachineMitreMaxCutAngleEdit.Value = (double)savedMachineMitreMaxCutAngleDegrees;
            }
        }
        /// <summary>
        /// Reads from StruWalkerSettings.Default, which is read through typed properties. Because
        /// of that, no unboxing or lookup can fail, and every control is always assigned, including
        /// the notch radius and both mitre angles.
        /// </summary>
        private void InitialiseUnitOptionValuesFromStruWalkerSettings(UnitsOfMeasurement units)
        {
            // Metric/Imperial conversion
            if (units == UnitsOfMeasurement.Metric)
            {
                // Metric uses each property's own ToString output, which has no padding.
                mPlateCentrelineLengthMaskedEdit.Value = StruWalkerSettings.Default.PlateCentrelineLength.ToString();
                mOtherCentrelineLengthMaskedEdit.Value = StruWalkerSettings.Default.OthersCentrelineLength.ToString();
                mCountermarkerLengthMaskedEdit.Value = StruWalkerSettings.Default.CountermarkerLength.ToString();
                mScribinglineMinLengthMaskedEdit.Value = StruWalkerSettings.Default.ScribinglineMinLength.ToString();
                mScribinglineLinelengthMaskedEdit.Value = StruWalkerSettings.Default.ScribinglineLength.ToString();
                mScribinglineSpacelengthMaskedEdit.Value = StruWalkerSettings.Default.ScribinglineSpacelength.ToString();
            }
            else
            {
                // Each property value goes through the Length cast and then the same imperial
                // formatting, quote trim and space padding used by the settings-file path.
                mPlateCentrelineLengthMaskedEdit.Value = ((Length)StruWalkerSettings.Default.PlateCentrelineLength).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mOtherCentrelineLengthMaskedEdit.Value = ((Length)StruWalkerSettings.Default.OthersCentrelineLength).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mCountermarkerLengthMaskedEdit.Value = ((Length)StruWalkerSettings.Default.CountermarkerLength).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mScribinglineMinLengthMaskedEdit.Value = ((Length)StruWalkerSettings.Default.ScribinglineMinLength).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mScribinglineLinelengthMaskedEdit.Value = ((Length)StruWalkerSettings.Default.ScribinglineLength).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mScribinglineSpacelengthMaskedEdit.Value = ((Length)StruWalkerSettings.Default.ScribinglineSpacelength).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
            }

            // Metric/Imperial conversion
            if (units == UnitsOfMeasurement.Metric)
            {
                // The distance, text-height and tool values use the same two-branch formatting as
                // the line-length group above.
                mMinimumEdgeDistanceMaskedEdit.Value = StruWalkerSettings.Default.MinimumEdgeDistance.ToString();
                mMinimumHoleDistanceMaskedEdit.Value = StruWalkerSettings.Default.MinimumHoleDistance.ToString();
                mMinimumTextHeightMaskedEdit.Value = StruWalkerSettings.Default.MinimumTextHeight.ToString();
                mPreferredTextHeightMaskedEdit.Value = StruWalkerSettings.Default.PreferredTextHeight.ToString();
                mToolDiameterMaskedEdit.Value = StruWalkerSettings.Default.ToolDiameter.ToString();
                mToolSafetyMarginMaskedEdit.Value = StruWalkerSettings.Default.ToolSafetyMargin.ToString();
            }
            else
            {
                // Each value is padded to ImperialCharacterLength so the imperial texts line up in
                // these edits as well.
                mMinimumEdgeDistanceMaskedEdit.Value = ((Length)StruWalkerSettings.Default.MinimumEdgeDistance).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mMinimumHoleDistanceMaskedEdit.Value = ((Length)StruWalkerSettings.Default.MinimumHoleDistance).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mMinimumTextHeightMaskedEdit.Value = ((Length)StruWalkerSettings.Default.MinimumTextHeight).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mPreferredTextHeightMaskedEdit.Value = ((Length)StruWalkerSettings.Default.PreferredTextHeight).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mToolDiameterMaskedEdit.Value = ((Length)StruWalkerSettings.Default.ToolDiameter).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
                mToolSafetyMarginMaskedEdit.Value = ((Length)StruWalkerSettings.Default.ToolSafetyMargin).ToString(UnitsOfMeasurement.Imperial, 64)
                    .TrimEnd('"').PadLeft(ImperialCharacterLength, ' ');
            }

            // Unlike the settings-file path, the notch radius is always assigned here, since the
            // property is always readable.
            if (units == UnitsOfMeasurement.Metric)
            {
                mDefaultNotchRoundingRadiusEdit.Value = StruWalkerSettings.Default.DefaultNotchRoundingRadius.ToString();
            }
            else
            {
                // The imperial branch uses the same formatting as the other lengths: the
                // Imperial/64 call, then the quote trim, then the left padding.
                mDefaultNotchRoundingRadiusEdit.Value = ((Length)StruWalkerSettings.Default.DefaultNotchRoundingRadius).ToString(UnitsOfMeasurement.Imperial, 64).TrimEnd('"')
                    .PadLeft(ImperialCharacterLength, ' ');
            }

            // The angles are copied straight from the properties with no unit handling, matching
            // the settings-file path.
            mMachineMitreMinCutAngleEdit.Value = StruWalkerSettings.Default.MachineMitreMinCutAngle;
            mMachineMitreMaxCutAngleEdit.Value = StruWalkerSettings.Default.MachineMitreMaxCutAngle;
        }
    }
}

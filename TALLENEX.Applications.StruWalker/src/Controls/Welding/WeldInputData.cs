using System;
using System.ComponentModel;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Encapsulates all the data from the Properties pane
    /// This class provides labels, tooltips, etc.
    /// </summary>
    [TypeConverter(typeof(WeldInputConverter))]
    public class WeldInputData: IUnitsProvider
    {
        /// <summary>
        /// Single is the first member, so an instance starts single-sided unless a constructor or
        /// the Sides setter changes it.
        /// </summary>
        public enum SidesEnum
        {
            Single,
            Double
        }

        private SidesEnum mSides;
        /// <summary>
        /// Either side may be null. A side exists only when the weld has that path or the chosen
        /// standard starts with it.
        /// </summary>
        private WeldParameters mAboveParams;
        private WeldParameters mBelowParams;
        private Weld mSelectedWeld; // Weld that was selected when Create Weld is called and at least modified elements.

        private bool mAround = true;

        private Weld.WeldStandard mWeldStandard = Weld.WeldStandard.ISO;


        #region Constructors and Destructors

        /// <summary>
        /// Exposes Weld data as PropertyGrid class.
        /// </summary>
        /// <param name="weld">The weld</param>
        public WeldInputData(Weld weld)
        {
            // Double only when both paths exist; otherwise Sides keeps its Single default.
            if (weld.AbovePath != null && weld.BelowPath != null)
                mSides = WeldInputData.SidesEnum.Double;

            // A side without a path keeps null parameters, which GetCommonType and the converter
            // treat as an unused side.
            if (weld.AbovePath != null)
                mAboveParams = weld.AbovePath.ExtractParameters();

            if (weld.BelowPath != null)
                mBelowParams = weld.BelowPath.ExtractParameters();

            // Assigns the field, not Around. The setter would force Sides to Single and drop one
            // side's parameters, even on a double-sided weld that is marked around.
            mAround = weld.Around;
            ReferenceText = weld.ReferenceText;
            // This is the free-text Standard. WeldStandard keeps its ISO initializer in this
            // constructor, and the Sides setter acts on that value.
            Standard = weld.Standard;
            ElectrodeClassification = weld.ElectrodeClassification;
            ElectrodeCoefficient = weld.ElectrodeCoefficient;
            ElectrodeStrength = weld.ElectrodeStrength;
            NDTInspection = weld.NDTInspection;
            ShopWeld = weld.ShopWeld;
            Finish = weld.Finish;
            RootFace = weld.RootFace;
            RootOpening = weld.RootOpening;

            // A non-null selected weld makes the converter show Around and Sides read-only.
            mSelectedWeld = weld;
        }

        /// <summary>
        /// Exposes DEFAULT Weld data as PropertyGrid class.
        /// </summary>
        public WeldInputData()
            : this(Weld.WeldStandard.ISO)
        {

        }


        /// <summary>
        /// ISO starts with only the above parameters, sized by throat, and AWS with only the below
        /// parameters, sized by leg. Any other standard leaves both sides null, so GetCommonType
        /// returns null.
        /// </summary>
        public WeldInputData(Weld.WeldStandard weldStandard)
        {
            mWeldStandard = weldStandard;

            if (mWeldStandard == Weld.WeldStandard.ISO)
            {
                mAboveParams = new WeldParameters();
                mAboveParams.SizeDefinition = Weld.WeldSizeDefinitionEnum.Throat;
            }
            else if (mWeldStandard == Weld.WeldStandard.AWS)
            {
                mBelowParams = new WeldParameters();
                mBelowParams.SizeDefinition = Weld.WeldSizeDefinitionEnum.Leg;
            }


            // Field assignment skips the Around setter; Sides is already Single here.
            mAround = true;
            ReferenceText = string.Empty;
            Standard = string.Empty;

            // ElectrodeCoefficient and ElectrodeStrength are left at 0.
            ElectrodeClassification = Weld.WeldElectrodeClassificationEnum.None;

            NDTInspection = Weld.WeldNDTInspectionEnum.None;
            ShopWeld = true;
            Finish = Weld.WeldFinishEnum.None;

            RootFace = 0;
            RootOpening = 0;
        }
        #endregion

        #region Settable management controls

        /// <summary>
        /// Gets or sets a value indicating whether [around].
        /// </summary>
        ///<value>
        /// <c>true</c> if [around]; otherwise, <c>false</c>.
        /// </value>
        [LocalizedDisplayName("AroundCaption")]
        [LocalizedDescription("WeldAroundDescriptionCaption")]
        [TypeConverter(typeof(YesNoLocalizedBooleanTypeConverter))]
        public bool Around
        {
            get { return mAround; }
            set
            {
                // Around implies a single side. Going through Sides drops the parameters of the
                // side the standard does not keep, and turning Around off does not bring them
                // back.
                mAround = value;
                // If weld is around, sides is single
                if (mAround)
                    Sides = WeldInputData.SidesEnum.Single;

            }
        }

        /// <summary>
        /// Gets or sets the sides.
        /// </summary>
        /// <value>
        /// The sides.
        /// </value>
        [LocalizedDisplayName("SidesCaption")]
        [LocalizedDescription("WeldSidesDescriptionCaption")]
        [TypeConverter(typeof(LocalizedEnumTypeConverter))]
        public WeldInputData.SidesEnum Sides
        {
            get { return mSides; }
            set
            {
                mSides = value;
                // Single keeps the side the standard starts with: ISO drops Below and AWS drops
                // Above. This runs on every assignment, even when Sides was already Single.
                if (mSides == WeldInputData.SidesEnum.Single)
                {
                    if (mWeldStandard == Weld.WeldStandard.ISO)
                    {
                        mBelowParams = null;
                    }
                    else if (mWeldStandard == Weld.WeldStandard.AWS)
                    {
                        mAboveParams = null;
                    }
                }
                else
                {
                    // Double fills the missing side with a copy of the other. Below is checked
                    // first, and when both sides exist nothing is copied.
                    if (mBelowParams == null)
                    {
                        mBelowParams = new WeldParameters(mAboveParams);
                    }
                    else if (mAboveParams == null)
                    {
                        mAboveParams = new WeldParameters(mBelowParams);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference text.
        /// </summary>
        /// <value>
        /// The reference text.
        /// </value>
        [LocalizedDisplayName("ReferenceTextCaption")]
        [LocalizedDescription("ReferenceTextDescriptionCaption")]
        public string ReferenceText { get; set; }

        /// <summary>
        /// Gets or sets the standard.
        /// </summary>
        /// <value>
        /// The standard.
        /// </value>
        [LocalizedDisplayName("StandardCaption")]
        [LocalizedDescription("StandardDescriptionCaption")]
        public string Standard { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [shop weld].
        /// </summary>
        ///<value>
        /// <c>true</c> if [shop weld]; otherwise, <c>false</c>.
        /// </value>
        [LocalizedDisplayName("ShopWeldCaption")]
        [LocalizedDescription("ShopWeldDescriptionCaption")]
        [TypeConverter(typeof(YesNoLocalizedBooleanTypeConverter))]
        public bool ShopWeld { get; set; }

        /// <summary>
        /// Gets or sets the electrode classification.
        /// </summary>
        /// <value>
        /// The electrode classification.
        /// </value>
        [LocalizedDisplayName("ElectrodeClassificationCaption")]
        [LocalizedDescription("ElectrodeClassificationDescriptionCaption")]
        [TypeConverter(typeof(LocalizedEnumTypeConverter))]
        public Weld.WeldElectrodeClassificationEnum ElectrodeClassification { get; set; }

        /// <summary>
        /// Gets or sets the electrode coefficient.
        /// </summary>
        /// <value>
        /// The electrode coefficient.
        /// </value>
        [LocalizedDisplayName("ElectrodeCoefficientCaption")]
        [LocalizedDescription("ElectrodeCoefficientDescriptionCaption")]
        [TypeConverter(typeof(DoubleConverter))]
        public double ElectrodeCoefficient { get; set; }

        /// <summary>
        /// Gets or sets the electrode strength.
        /// </summary>
        /// <value>
        /// The electrode strength.
        /// </value>
        [LocalizedDisplayName("ElectrodeStrengthCaption")]
        [LocalizedDescription("ElectrodeStrengthDescriptionCaption")]
        [TypeConverter(typeof(DoubleConverter))]
        public double ElectrodeStrength { get; set; }

        /// <summary>
        /// Gets or sets the finish.
        /// </summary>
        /// <value>
        /// The finish.
        /// </value>
        [LocalizedDisplayName("FinishCaption")]
        [LocalizedDescription("WeldFinishDescriptionCaption")]
        [TypeConverter(typeof(LocalizedEnumTypeConverter))]
        public Weld.WeldFinishEnum Finish { get; set; }

        /// <summary>
        /// Gets or sets the NDT inspection.
        /// </summary>
        /// <value>
        /// The NDT inspection.
        /// </value>
        [LocalizedDisplayName("NDTInspectionCaption")]
        [LocalizedDescription("NDTInspectionDescriptionCaption")]
        [TypeConverter(typeof(LocalizedEnumTypeConverter))]
        public Weld.WeldNDTInspectionEnum NDTInspection { get; set; }

        /// <summary>
        /// Gets or sets the root face.
        /// </summary>
        /// <value>
        /// The root face.
        /// </value>
        [LocalizedDisplayName("RootFaceCaption")]
        [LocalizedDescription("RootFaceDescriptionCaption")]
        public Length RootFace { get; set; }

        /// <summary>
        /// Gets or sets the root opening.
        /// </summary>
        /// <value>
        /// The root opening.
        /// </value>
        [LocalizedDisplayName("RootOpeningCaption")]
        [LocalizedDescription("RootOpeningDescriptionCaption")]
        public Length RootOpening { get; set; }
        #endregion

        /// <summary>
        /// Gets above weld parameters.
        /// </summary>
        /// <value> The above weld parameters. </value>
        [LocalizedDisplayName("AboveCaption")]
        [LocalizedDescription("WeldAboveDescriptionCaption")]
        public WeldParameters Above { get { return mAboveParams; } internal set { mAboveParams = value; } }

        /// <summary>
        /// Gets below weld parameters.
        /// </summary>
        /// <value> The below weld parameters. </value>
        [LocalizedDisplayName("BelowCaption")]
        [LocalizedDescription("WeldBelowDescriptionCaption")]
        public WeldParameters Below { get { return mBelowParams; } internal set { mBelowParams = value; } }


        /// <summary>
        /// Gets Weld selected when Create Weld was called or modified elements after.
        /// </summary>
        /// <value>
        /// The weld where this was created.
        /// </value>
        [Browsable(false)]
        public Weld SelectedWeld
        {
            get { return mSelectedWeld; }
        }

        [Browsable(false)]
        public Weld.WeldStandard WeldStandard
        {
            get { return mWeldStandard; }
        }



        /// <summary>
        /// Makes sure data in Above and Below matches what's in the Selected Weld.
        /// </summary>
        public void UpdateFromWeld()
        {
            // Only Size and EffectiveThroat are refreshed, and only for sides present both here
            // and on the weld. Without a selected weld nothing changes.
            if (mSelectedWeld != null)
            {
                if (mAboveParams != null && mSelectedWeld.AbovePath != null)
                {
                    mAboveParams.Size = mSelectedWeld.AbovePath.Size;
                    mAboveParams.EffectiveThroat = mSelectedWeld.AbovePath.EffectiveThroat;
                }

                if (mBelowParams != null && mSelectedWeld.BelowPath != null)
                {
                    mBelowParams.Size = mSelectedWeld.BelowPath.Size;
                    mBelowParams.EffectiveThroat = mSelectedWeld.BelowPath.EffectiveThroat;
                }

            }
        }

        /// <summary>
        /// Gets the weld type common to both sides.
        /// </summary>
        public Weld.WeldTypeEnum? GetCommonType()
        {
            // Null means there is no side or the two sides disagree; the converter then keeps both
            // root fields visible.
            if (mAboveParams == null && mBelowParams == null)
            {
                return null;
            }


            if (mAboveParams == null)
            {
                return mBelowParams.WeldType;
            }

            if (mBelowParams == null)
            {
                return mAboveParams.WeldType;
            }

            if (mAboveParams.WeldType == mBelowParams.WeldType)
            {
                return mAboveParams.WeldType;
            }

            return null;// Undefined.
        }


        /// <summary> Gets length units.
        /// </summary>
        /// <value> The units. </value>
        [Browsable(false)]
        public TALLENEX.Shared.Utility.UnitsOfMeasurement Units
        {
            // Read from the static _LengthUnits, so every instance reports the same length units.
            get { return _LengthUnits; }
        }



        /// <summary>
        /// Gets the mass units.
        /// </summary>
        /// <value>The units of mass.</value>
        [Browsable(false)]
        public UnitsOfMass UnitsOfMass
        {
            // Mass, area, volume, nth power and inch style are fixed and do not follow
            // _LengthUnits.
            get { return UnitsOfMass.Kilograms; }
        }


        [Browsable(false)]
        public int ImperialPrecision
        {
            get { return _ImperialPrecision; }
        }

        /// <summary>
        /// Gets the area units.
        /// </summary>
        /// <value>The units of area.</value>
        [Browsable(false)]
        public UnitsOfArea UnitsOfArea
        {
            get { return UnitsOfArea.MillimetersSquared; }
        }

        /// <summary>
        /// Gets the volume units.
        /// </summary>
        /// <value>The units of volume.</value>
        [Browsable(false)]
        public UnitsOfVolume UnitsOfVolume
        {
            get { return UnitsOfVolume.MetersCubed; }
        }


        /// <summary>
        /// Gets the nth power units.
        /// </summary>
        /// <value>The nth power units.</value>
        [Browsable(false)]
        public UnitsOfNthPower UnitsOfNthPower
        {
            get { return UnitsOfNthPower.MillimetersToPowerN;}
        }


        [Browsable(false)]
        public InchDisplayStyle InchesDisplayStyle
        {
            get { return InchDisplayStyle.Fraction; }
        }


        /// <summary>
        /// Static and public, so a change applies to all instances at once, including ones already
        /// shown in a grid.
        /// </summary>
        public static UnitsOfMeasurement _LengthUnits = UnitsOfMeasurement.Metric;


        /// <summary>
        /// Read through ImperialPrecision by every instance, so a change affects all of them.
        /// </summary>
        public static Int32 _ImperialPrecision = 64;

    }
}

/*
 * Holds one weld side's settings as plain properties, with no checks on their values. The
 * parameterless constructor starts a fillet weld sized by its throat. The copy constructor runs
 * CopyFrom, which takes every property over one at a time.
 */
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// The settings of one side of a weld: its type, size and finish, and for an intermittent
    /// weld the length, pitch and offset of its stitches.
    /// </summary>
    public class WeldParameters
    {
        /// <summary>
        /// GrooveAngle and the three stitch values are not set here, so they keep their type's
        /// default.
        /// </summary>
        public WeldParameters()
        {
            WeldType = Weld.WeldTypeEnum.Fillet;
            SizeDefinition = Weld.WeldSizeDefinitionEnum.Throat;
            Size = (Length)5.0;
            EffectiveThroat = Length.Zero;
            Contour = Weld.WeldContourEnum.None;
            WeldProcess = Weld.WeldProcessEnum.Undefined;
        }

        /// <summary>
        /// A null other throws as soon as CopyFrom reads from it.
        /// </summary>
        public WeldParameters(WeldParameters other)
        {
            CopyFrom(other);
        }

        public Weld.WeldTypeEnum WeldType { get; set; }
        public Weld.WeldSizeDefinitionEnum SizeDefinition { get; set; }
        public Length Size { get; set; }
        public Length EffectiveThroat { get; set; }
        public double GrooveAngle { get; set; }
        public Weld.WeldContourEnum Contour { get; set; }
        public Weld.WeldProcessEnum WeldProcess { get; set; }
        public Length StitchLength { get; set; }
        public Length StitchPitch { get; set; }
        public Length StitchOffset { get; set; }

        /// <summary>
        /// A property added to the class has to be copied here too, or WeldPath's Copy and
        /// ExtractParameters would drop it.
        /// </summary>
        internal void CopyFrom(WeldParameters other)
        {
            WeldType = other.WeldType;
            SizeDefinition = other.SizeDefinition;
            Size = other.Size;
            EffectiveThroat = other.EffectiveThroat;
            GrooveAngle = other.GrooveAngle;
            Contour = other.Contour;
            WeldProcess = other.WeldProcess;
            StitchLength = other.StitchLength;
            StitchPitch = other.StitchPitch;
            StitchOffset = other.StitchOffset;
        }
    }
}

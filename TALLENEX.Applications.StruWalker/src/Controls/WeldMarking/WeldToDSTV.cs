using TALLENEX.Shared.Geometry;
using TALLENEX.Applications.StruWalker.Controls;

namespace TALLENEX.Applications.StruWalker
{
    /// <summary>
    /// Takes positions and directions from a weld's own space into its main part's NC space.
    /// </summary>
    public class WeldToDSTV
    {
        private readonly Matrix4 mWeldToDstv;

        /// <summary>
        /// The weld into its main part's space, then shifted so the main part's NC origin, the
        /// corner of its section at its start, is at 0.
        /// </summary>
        public WeldToDSTV(Controls.Welding.Weld weld, Entity mainPart, Vector3 mainPartTranslationAdjustment)
        {
            Matrix4 mainInverse;
            mainPart.EntityTransform.GetInverseAffine(out mainInverse);
            mWeldToDstv = Matrix4.TranslationMatrix(mainPartTranslationAdjustment) * mainInverse * weld.EntityTransform;
        }

        public Vector3 TransformPos(Vector3 position)
        {
            return mWeldToDstv * position;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            return mWeldToDstv.Matrix3 * vector;
        }
    }

}

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>
    /// How weld diagrams are drawn: to which standard, in which units and at what size.
    /// </summary>
    public class WeldMarkingDisplayOptions
    {
        public Welding.Weld.WeldStandard WeldStandard { get; set; }
        public TALLENEX.Shared.Utility.UnitsOfMeasurement Units { get; set; }
        public int ImperialPrecision { get; set; } = TALLENEX.Shared.Utility.Length.DefaultImperialPrecision;

        /// <summary>
        /// The factor the diagram is drawn at; at 1 its text is 10 high.
        /// </summary>
        public double Scale { get; set; } = 1.0;
    }
}

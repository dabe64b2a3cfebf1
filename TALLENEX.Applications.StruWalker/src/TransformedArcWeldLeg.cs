/*
 * Wraps an arc weld leg so that positions and facet points are worked out along the curved source
 * arc and then mapped into DSTV coordinates, rather than along the straight chord used by the base
 * class.
 */
using TALLENEX.Shared.Geometry;
using welding = TALLENEX.Applications.StruWalker.Controls.Welding;

namespace TALLENEX.Applications.StruWalker
{
	public class TransformedArcWeldLeg:TransformedWeldLeg
	{
		protected welding.ArcWeldLeg mSourceLegAsArc;
		public TransformedArcWeldLeg(WeldComposite weldComposite, welding.ArcWeldLeg sourceLeg, WeldToDSTV weldToDstv, TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvFaceMap dstvFaceMap, bool isAbovePath)
			:base (weldComposite, sourceLeg, weldToDstv, dstvFaceMap, isAbovePath)
		{
			mSourceLegAsArc = sourceLeg;
		}
		public override bool IsArc {get {return true;}}
		
		public override Vector3 GetPositionOnLeg(double delta)
		{
			// delta is a fraction of the arc length. On an arc of length 200, a delta of 0.5
			// samples the point at distance 100 along the curve.
			var test = mSourceLegAsArc.GetPositionAtDistance(delta*mSourceLegAsArc.Length);
			return mWeldToDstv.TransformPos(test);
		}
		public System.Collections.Generic.IEnumerable<Vector3> GetFacets(int circleFacetCount = 32)
		{
			// The facet points are copied into a list so each one can be replaced in place by its
			// DSTV-transformed position.
			var pts = System.Linq.Enumerable.ToList(mSourceLegAsArc.GetFacets(circleFacetCount));
			for (int pt = 0; pt < pts.Count; pt++)
			{
				pts[pt] = mWeldToDstv.TransformPos(pts[pt]);
			}
			return pts;
		}
		
	}
}

/*
 * Builds a DSTV-space view of one side of a weld leg. The constructor picks the weld type and size
 * from the above or below path and transforms the start, end and midpoint. It then asks
 * DstvFaceMap for the mark face and for the flange and contour flags. From those results it
 * derives the diagram side vector, the diagram side and the opposite-to-approach flag, taking one
 * of four branches. All of these values are fixed after construction. Only the clash objects and
 * the cached contour-edge push vectors are set later by callers.
 */
using System;
using System.Collections.Generic;
using TALLENEX.Shared.Geometry;
using weld = TALLENEX.Applications.StruWalker.Controls.Welding.Weld;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using static TALLENEX.DSTV.DstvUtility;
using TALLENEX.StruCam;
using DiagramSide = TALLENEX.Applications.StruWalker.DiagramSide;

namespace TALLENEX.Applications.StruWalker
{
	public class TransformedWeldLeg
	{
		protected weld.WeldTypeEnum mWeldType;
		protected WeldComposite mWeldComposite;
		protected WeldToDSTV mWeldToDstv;
		protected WeldLeg mSourceLeg;
		protected bool mIsAbovePath;
		
		protected Vector3 mStart;
		protected Vector3 mEnd;
		protected Vector3 mMidPoint;
		protected Vector2 mDiagramSideVectorOnMarkFace;
		protected DiagramSide mDiagramSide;
		protected bool mDiagramSideIsOppositeToApproach;
		protected DstvFaceMap mDstvFaceMap;
		protected Face mMarkFace;
		protected Face mInsideFlangeFace;
		protected bool mOnEdgeFace;
		protected bool mOutsideAllFaces;
		protected bool mIsInsideFlangeLegToBeMarkedOnWeb;
		protected bool mRunsAlongExternalContourBounds;
		protected bool mRunsAlongInternalContourBounds;
		protected Vector2[] mExternalContourEdge;
		protected Vector2[] mInternalContourEdge;
		protected List<WeldMarkClashObject> mClashObjects;
		protected bool mHaveValidContourEdgePushVectors = false;
		/// <summary>
		/// Cache of push vectors keyed by orientation, leader placement and a flag. It starts empty
		/// and is filled by callers, who then set HaveValidContourEdgePushVectors.
		/// </summary>
		protected Dictionary<Tuple<WeldOrientation, LeaderPointPlacement, bool>, List<Vector2>> mContourEdgePushVectors = new Dictionary<Tuple<WeldOrientation, LeaderPointPlacement, bool>, List<Vector2>>();
		
		public TransformedWeldLeg(WeldComposite weldComposite, WeldLeg sourceLeg, WeldToDSTV weldToDstv, DstvFaceMap dstvFaceMap, bool isAbovePath)
		{
			mClashObjects = new List<WeldMarkClashObject>();
			mWeldComposite = weldComposite;
			mSourceLeg = sourceLeg;
			mWeldToDstv = weldToDstv;
			mDstvFaceMap = dstvFaceMap;
			mIsAbovePath = isAbovePath;
			// Stays Undefined when the chosen path is null.
			mWeldType = weld.WeldTypeEnum.Undefined;
			if(IsAbovePath && weldComposite.Weld.AbovePath != null)
			{
				mWeldType = weldComposite.Weld.AbovePath.WeldType;
			}
			else if(!IsAbovePath && weldComposite.Weld.BelowPath != null)
			{
				mWeldType = weldComposite.Weld.BelowPath.WeldType;
			}
			mStart = mWeldToDstv.TransformPos(mSourceLeg.StartVertex.Position);
			mEnd = mWeldToDstv.TransformPos(mSourceLeg.EndVertex.Position);
			List<Vector3> legPoints = new  List<Vector3>(){mStart, mEnd};
			mMidPoint = mWeldToDstv.TransformPos(mSourceLeg.MidPoint);
			double rootOpening = mWeldComposite.Weld.RootOpening;
			// The size falls back to 0 when the chosen path is missing, in the same way the weld
			// type stays Undefined.
			double size = isAbovePath
				? (mWeldComposite.Weld.AbovePath != null ? mWeldComposite.Weld.AbovePath.Size : 0)
				: (mWeldComposite.Weld.BelowPath != null ? mWeldComposite.Weld.BelowPath.Size : 0);
			
			// Fills every face and contour field through out parameters. The branches below depend
			// on these results, so this call must come before the diagram side is worked out.
			mDstvFaceMap.DstvFaceForWeld(
				legPoints, mSourceLeg.IsArc, rootOpening, size,
				out mMarkFace, out mInsideFlangeFace, out mOnEdgeFace, 
				out mRunsAlongExternalContourBounds, out mRunsAlongInternalContourBounds,
				out mOutsideAllFaces, out mIsInsideFlangeLegToBeMarkedOnWeb,
				out mExternalContourEdge, out mInternalContourEdge);
			// Each branch below except the last needs a non-zero approach vector. A zero vector
			// always falls through to the final branch.
			var approachVector = mWeldToDstv.TransformVector(mSourceLeg.ApproachVector);
			// By default not the opposite:
			mDiagramSideIsOppositeToApproach = false;
			// An inside-flange leg marked on the web: the approach is projected onto the flange
			// face, and the side is then expressed on the web mark face.
			if (this.mIsInsideFlangeLegToBeMarkedOnWeb && (approachVector.Length() != 0))
			{
				Vector2 approachVectorDstvWeb = DstvFaceMap.ProjectVector3OntoDstvFace(mInsideFlangeFace, approachVector);
				var approachDiagramSideWeb = DiagramSideFromDSTVApproachVector(approachVectorDstvWeb);

				if (approachDiagramSideWeb == DiagramSide.Left || approachDiagramSideWeb == DiagramSide.Right)
				{
					// A horizontal approach keeps only its X component, so the diagram side stays
					// Left or Right.
					mDiagramSideVectorOnMarkFace = new Vector2(approachVectorDstvWeb.X, 0);
				}
				else
				{
					// For a vertical approach, a unit vector pointing toward the flange is used:
					// down for the bottom flange, up for any other flange face.
					mDiagramSideVectorOnMarkFace = mInsideFlangeFace == Face.BottomFace
						? new Vector2(0, -1)
						: new Vector2(0, 1);
					
					// For example, with mark face FrontFace and approach Y of -0.8,
					// diagramSideOpposite is true and the stored flag is false. With approach Y of
					// 0.8 the stored flag is true.
					bool diagramSideOpposite = mMarkFace == Face.FrontFace ? approachVectorDstvWeb.Y < 0 : approachVectorDstvWeb.Y > 0;
					mDiagramSideIsOppositeToApproach = !diagramSideOpposite;
				}
				mDiagramSide = DiagramSideFromDSTVApproachVector(mDiagramSideVectorOnMarkFace);
			}
			else if ((RunsAlongExternalContourBounds || mRunsAlongInternalContourBounds) && (approachVector.Length() != 0))
			{
				// External contour bounds take precedence over internal ones. The chosen edge
				// array must hold at least two points.
				Vector2 fillerWeldBorder =  RunsAlongExternalContourBounds ? mExternalContourEdge[1] - mExternalContourEdge[0]
				: mInternalContourEdge[1] - mInternalContourEdge[0];
				// Rotates the edge direction by a quarter turn. An edge from (0,0) to (10,0) gives
				// a border of (10,0), which rotates to (0,10) and normalises to (0,1), so the side
				// is Above.
				Vector2 pushDirection =  new Vector2(-fillerWeldBorder.Y, fillerWeldBorder.X).GetNormalizedCopy();
				mDiagramSideVectorOnMarkFace = pushDirection;
				mDiagramSide = DiagramSideFromDSTVApproachVector(mDiagramSideVectorOnMarkFace);
				// Edge welds never flag the side as opposite to the approach.
				if (mWeldType == weld.WeldTypeEnum.Edge)
				{
					mDiagramSideIsOppositeToApproach = false;
				}
				else
				{
					Vector2 approachVectorDstvExt = DstvFaceMap.ProjectVector3OntoDstvFace(MarkFace, approachVector);
					// Both 2D vectors are lifted into 3D the same way, using X and Y on front and
					// back faces and moving the face Y into Z on other faces, so their product
					// compares like with like.
					Vector3 pushVectorVector3 = (MarkFace == Face.FrontFace || MarkFace == Face.BackFace)
						? new Vector3(approachVectorDstvExt.X, approachVectorDstvExt.Y, 0)
						: new Vector3(
							approachVectorDstvExt.X,
							0,
							approachVectorDstvExt.Y);

					Vector3 mDiagramSideVectorVector3 =  (MarkFace == Face.FrontFace || MarkFace == Face.BackFace)
						? new Vector3(mDiagramSideVectorOnMarkFace.X, mDiagramSideVectorOnMarkFace.Y, 0)
						: new Vector3(mDiagramSideVectorOnMarkFace.X, 0, mDiagramSideVectorOnMarkFace.Y);
					
					// A negative product means the approach points against the push direction, so
					// the diagram side is flagged as opposite.
					double dotProduct = pushVectorVector3 % mDiagramSideVectorVector3;
					mDiagramSideIsOppositeToApproach = dotProduct < 0;
				}
			}
			else if (this.OnEdgeFace && (approachVector.Length()!=0))
			{
				mDiagramSideVectorOnMarkFace = DstvFaceMap.ProjectVector3OntoDstvFace(MarkFace, approachVector); 
				mDiagramSide = DiagramSideFromDSTVApproachVector(mDiagramSideVectorOnMarkFace);
			}
			else
			{
				// Also reached when the approach vector is zero. The projection is then (0,0),
				// which DiagramSideFromDSTVApproachVector maps to Above.
				mDiagramSideVectorOnMarkFace = DstvFaceMap.ProjectVector3OntoDstvFace(MarkFace, approachVector);
				mDiagramSide = DiagramSideFromDSTVApproachVector(mDiagramSideVectorOnMarkFace);
			}
		}
		public WeldComposite WeldComposite {get {return mWeldComposite;}}
		public List<WeldMarkClashObject> ClashObjects
		{
			get{ return mClashObjects; }
			set { mClashObjects = value; }
		}
		public Face MarkFace {get {return mMarkFace;}}
		public Face InsideFlangeFace {get {return mInsideFlangeFace;}}
		public bool IsAbovePath { get {return mIsAbovePath;}}
		public bool RunsAlongAnyContourBounds { get {return mRunsAlongExternalContourBounds || mRunsAlongInternalContourBounds;}}
		public bool RunsAlongExternalContourBounds { get {return mRunsAlongExternalContourBounds;}}
		public bool RunsAlongInternalContourBounds { get {return mRunsAlongInternalContourBounds;}}
		public bool OutsideAllFaces { get {return mOutsideAllFaces;}}
		/// <summary>
		/// True for a leg on an edge face or on any inside flange face.
		/// </summary>
		public bool OnNonDstvFace {get {return mOnEdgeFace || mInsideFlangeFace != Face.None;}}
		public bool OnEdgeFace {get {return mOnEdgeFace;}}
		public bool OnInsideFlangeFace {get {return mInsideFlangeFace != Face.None;}}
		public bool IsInsideFlangeLegToBeMarkedOnWeb {get {return mIsInsideFlangeLegToBeMarkedOnWeb;}}
		public Vector3 Start { get {return mStart;}}
		public Vector3 End { get {return mEnd;}}
		/// <summary>
		/// Tests the untransformed source approach vector, the same vector the constructor
		/// transforms and checks for zero length.
		/// </summary>
		public bool ApproachVectorValid {get {return mSourceLeg.ApproachVector.Length() != 0.0;}}
		public WeldLeg SourceLeg { 
			get { return mSourceLeg;}
		}
		public Vector2 DiagramSideVectorOnMarkFace
		{
			get { return mDiagramSideVectorOnMarkFace; }
		}
		public DiagramSide DiagramSide
		{
			get { return mDiagramSide; }
		}
		public bool DiagramSideIsOppositeToApproach
		{
			get { return mDiagramSideIsOppositeToApproach; }
		}
		public double Length
		{
			get { return mSourceLeg.Length; }
		}
		public Vector3 MidPoint
		{ 
			get {return mMidPoint;}
		}
		
		public bool HaveValidContourEdgePushVectors
		{
			get{ return mHaveValidContourEdgePushVectors; }
			set{ mHaveValidContourEdgePushVectors = value; }
		}
		public Dictionary<Tuple<WeldOrientation, LeaderPointPlacement, bool>, List<Vector2>> ContourEdgePushVectors
		{
			get{ return mContourEdgePushVectors; }
		}
		public virtual bool IsArc { get {return false;}}
		
		/// <summary>
		/// X is scaled by 0.75, so it must clearly dominate Y for a horizontal side. (1, 0.7) gives
		/// Right, while (1, 0.8) gives Above. Ties and (0,0) count as vertical, and a zero Y gives
		/// Above.
		/// </summary>
		public DiagramSide DiagramSideFromDSTVApproachVector(Vector2 approachVectorDstv)
		{
			DiagramSide retval = DiagramSide.Unknown;
			if (Math.Abs(approachVectorDstv.X*0.75) > Math.Abs(approachVectorDstv.Y)) 
			{
				retval = (approachVectorDstv.X<0) ? DiagramSide.Left : DiagramSide.Right; 
			}
			else
			{ 
				retval = (approachVectorDstv.Y<0) ? DiagramSide.Below : DiagramSide.Above; 
			}
			return retval;
		}
		
		/// <summary>
		/// Linear interpolation along the chord: 0 gives the start, 1 gives the end and 0.5 gives
		/// the chord midpoint. The arc subclass overrides this to follow the curve.
		/// </summary>
		public virtual Vector3 GetPositionOnLeg(double delta)
		{
			return mStart + ((mEnd - mStart)*delta);
		}
	}
}

/*
 * Groups the legs of one weld by DSTV face and turns them into DSTV layout markings, clash objects
 * and precomputed weld diagram sizes for a part. The constructor only stores its inputs and reads
 * the weld's GUID. PrecalculateTransformedLegs must run first: it fills mLegsByFace and sets the
 * inside-flange summary values. AddLegsToClashObjects,
 * SetWeldLegClashObjectsAsLegOnWeldBeingMarked and AddLegMarksToDstv all walk that dictionary, so
 * they see nothing until it is filled. PreCalculateDiagramSizes fills a separate size table on its
 * own, and each precalculation is guarded by a flag so it runs at most once per instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BIMConnect;
using TALLENEX.Shared.Geometry;
using TALLENEX.StruCam;
using TALLENEX.Shared.Clash;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using System.Runtime.ConstrainedExecution;
using Infragistics.Win;
using Vector2 = TALLENEX.Shared.Geometry.Vector2;
using Vector3 = TALLENEX.Shared.Geometry.Vector3;
using Welding = TALLENEX.Applications.StruWalker.Controls.Welding;
using WeldMarking = TALLENEX.Applications.StruWalker.Controls.WeldMarking;

namespace TALLENEX.Applications.StruWalker
{
    /// <summary>
    /// This class represents the Weld and other markings on the opposite part. 
    /// That is, if we are marking the SPIROLs, this class represents WELD nad other markings on the 2_AHSS part.
    /// </summary>
    public class WeldComposite
    {
        /// <summary>
        /// Stores the shared exporter, transform and face map that every transformed leg and clash
        /// object built later will use.
        /// </summary>
        public WeldComposite(WeldMarkingDSTVExport exporter, Guid mainPartGuid, Guid secondaryPartGuid, Welding.Weld theWeld, WeldToDSTV theWeldTransform, DstvFaceMap dstvFaceValues, WeldMarkingDisplayOptions displayOptions)
        {
            mExporter = exporter;
            mWeld = theWeld;
            mWeldToDSTV = theWeldTransform;
            mDstvFaceValues = dstvFaceValues;
            mDisplayOptions = displayOptions;

            mMainPartGuid = mainPartGuid;
            mSecondaryPartGuid = secondaryPartGuid;

            // The weld's "GUID" attribute becomes mWeldGuid. With a null weld, or a missing or
            // empty attribute, the value is Guid.Empty. Any other string goes through the
            // Guid(string) constructor, which throws FormatException if the string is not a valid
            // GUID.
            string mWeldGuidString = null;
            if (mWeld != null)
                mWeld.GetAttribute<string>("GUID", out mWeldGuidString);
            
            mWeldGuid = mWeldGuidString != null && mWeldGuidString.Length > 0 ? new Guid(mWeldGuidString) : Guid.Empty;
        }

        /// <summary>
        /// Builds one TransformedWeldLeg per ISO leg of the above and below paths, buckets each by
        /// its MarkFace, then reduces all legs to one InsideFlangeFace and one
        /// IsInsideFlangeWeldToMarkOnWeb value. The dstvData argument is not read here.
        /// </summary>
        public void PrecalculateTransformedLegs(DSTV.DstvData dstvData)
        {
            // Guards against a second call appending every leg to mLegsByFace again.
            if (!mPrecalculatedTransformedLegs)
            {
                // NOTE: This was done to ensure that the welds above and below the path would use the exact same calculations, since the precision was an issue to determine the face type
                // Transform the ABOVE weld legs
                if (mWeld.AbovePath != null)
                {
                    foreach (Welding.WeldLeg weldLeg in mWeld.AbovePath.GetWeldLegs(Welding.Weld.WeldStandard.ISO))
                    {
                        // true tags these legs as above-path so each TransformedWeldLeg knows
                        // which side of the weld it came from.
                        TransformedWeldLeg newLeg = CreateTransformedWeldLeg(weldLeg, true);

                        // Just add the leg sorted by DSTV face since it will be used to build comment blocks and leader blocks on the DSTV pieces
                        if (!mLegsByFace.ContainsKey(newLeg.MarkFace))
                            mLegsByFace[newLeg.MarkFace] = new List<TransformedWeldLeg>();
                        
                        mLegsByFace[newLeg.MarkFace].Add(newLeg);
                    }
                }

                // Transform the BELOW weld legs
                if (mWeld.BelowPath != null)
                {
                    foreach (Welding.WeldLeg weldLeg in mWeld.BelowPath.GetWeldLegs(Welding.Weld.WeldStandard.ISO))
                    {
                        TransformedWeldLeg newLeg = CreateTransformedWeldLeg(weldLeg, false);

                        // Just add the leg because it will be used to build comment blocks and leader blocks on the DSTV pieces
                        if (!mLegsByFace.ContainsKey(newLeg.MarkFace))
                            mLegsByFace[newLeg.MarkFace] = new List<TransformedWeldLeg>();
                        mLegsByFace[newLeg.MarkFace].Add(newLeg);
                    }
                }

                // Determine the overall InsideFlangeFace and IsInsideFlangeWeldToMarkOnWeb values
                mInsideFlangeFace = Face.NoFace;
                // Both summaries start from their "unknown/false" state, so a weld with no legs at
                // all ends with NoFace and false.
                mIsInsideFlangeWeldToMarkOnWeb = false;

                // Once set, these flags latch. Example: faces O, O gives O, but O, NoFace, O gives
                // NoFace because the NoFace leg blocks later overwrites. The web flag works the
                // same way: it is true only if every leg reports true. Legs with different valid
                // faces leave the last one visited.
                bool InsideFlangeFaceInvalidated = false;
                bool IsInsideFlangeWeldToMarkOnWebInvalidated = false;
                foreach (var legList in mLegsByFace.Values)
                {
                    foreach (TransformedWeldLeg leg in legList)
                    {
                        // If we come across a No Face, then the InsideFlangeFace is invalid
                        if (leg.InsideFlangeFace == Face.NoFace)
                        {
                            mInsideFlangeFace = Face.NoFace;
                            InsideFlangeFaceInvalidated = true;
                        }
                        else if (!InsideFlangeFaceInvalidated)
                            mInsideFlangeFace = leg.InsideFlangeFace;

                        // If we come across a false IsInsideFlagenWeldToMarkOnWeb, the bool we', want to mark on Web is invalid
                        if (!leg.IsInsideFlangeLegToBeMarkedOnWeb)
                        {
                            mIsInsideFlangeWeldToMarkOnWeb = false;
                            IsInsideFlangeWeldToMarkOnWebInvalidated = true;
                        }
                        else if (!IsInsideFlangeWeldToMarkOnWebInvalidated)
                            mIsInsideFlangeWeldToMarkOnWeb = true;
                    }
                }
                // Setting the flag only after both paths and the summary pass are done makes this
                // work happen only once per instance.
                mPrecalculatedTransformedLegs = true;
            }
        }

        /// <summary>
        /// Picks the arc subclass when the leg reports IsArc, and records whether any leg is
        /// scribable. mHasLegsOnValidDSTVFace only ever turns true here and is never reset.
        /// </summary>
        private TransformedWeldLeg CreateTransformedWeldLeg(Welding.WeldLeg weldLeg, bool isAbovePath)
        {
            TransformedWeldLeg returnValue;
            if (weldLeg.IsArc)
            {
                Welding.ArcWeldLeg weldArc = weldLeg as Welding.ArcWeldLeg;
                returnValue = new TransformedArcWeldLeg(this, weldArc, mWeldToDSTV, mDstvFaceValues, isAbovePath);
            }
            else
            {
                returnValue = new TransformedWeldLeg(this, weldLeg, mWeldToDSTV, mDstvFaceValues, isAbovePath);
            }

            // Save whether any legs are located on valid DSTV faces
            if (returnValue.MarkFace != TALLENEX.StruCam.Face.NoFace && !returnValue.OnNonDstvFace)
                mHasLegsOnValidDSTVFace = true;

            return returnValue;
        }

        /// <summary>
        /// Computes a diagram size for every combination of the four keys: 2 mirror states × 2 path
        /// sides × 4 leader placements × 2 orientations = 32 entries in mDiagramSizes.
        /// </summary>
        public void PreCalculateDiagramSizes(DSTV.DstvData dstvData, string autoGeneratedTailText)
        {
            // Needed because PreCalculateDiagramSize uses Dictionary.Add, which throws on a key
            // that already exists if this ran twice.
            if (!mPrecalculatedDiagramSizes)
            {
                // Set of objects ordered in respect to how this information should be stored to prevent iteration through an equality list
                List<WeldOrientation> WELD_ORIENTATIONS = new List<WeldOrientation> { WeldOrientation.Horizontal, WeldOrientation.Vertical };
                List<LeaderPointPlacement> LEADER_PLACEMENTS = new List<LeaderPointPlacement> { LeaderPointPlacement.TopLeft, LeaderPointPlacement.TopRight, LeaderPointPlacement.BottomLeft, LeaderPointPlacement.BottomRight };
                List<bool> IS_ABOVE_PATH = new List<bool> { false, true };
                List<bool> IS_TEXT_MIRRORED = new List<bool> { false, true };
                foreach (bool textMirrored in IS_TEXT_MIRRORED)
                    foreach (bool isAbovePath in IS_ABOVE_PATH)
                        foreach (LeaderPointPlacement leaderPlacement in LEADER_PLACEMENTS)
                            foreach (WeldOrientation weldOrientation in WELD_ORIENTATIONS)
                                PreCalculateDiagramSize(mWeld, dstvData, weldOrientation, leaderPlacement, isAbovePath, textMirrored, autoGeneratedTailText);
                mPrecalculatedDiagramSizes = true;
            }
        }

        /// <summary>
        /// Draws the weld diagram at origin (0,0) with the given options and measures the
        /// axis-aligned bounding box of all resulting strokes. That width and height are stored
        /// under the four-part key.
        /// </summary>
        private void PreCalculateDiagramSize(Welding.Weld weld, DSTV.DstvData dstvData, WeldOrientation weldOrientation, LeaderPointPlacement leaderPointPlacement, bool isAbovePath, bool textMirrored, string autoGeneratedTailText)
        {
            // Creates the diagram; calling draw yeilds us the resulting list of strokes we can use to determine the diagram's size
            DrawWeldDiagram diagram = new DrawWeldDiagram(weld, weldOrientation, new WeldMarking.Marking.PointF(0f, 0f) /* zero out the diagram for our size calculation */, mDisplayOptions, leaderPointPlacement, autoGeneratedTailText, isAbovePath, textMirrored);
            List<WeldMarking.Marking.Stroke> strokes = diagram.Draw();

            // Iterate over all of the strokes in order to to determine the DSTV contour size
            double[] bounds = new double[] { float.MaxValue, float.MinValue, float.MaxValue, float.MinValue };
            // bounds holds [minX, maxX, minY, maxY] and starts at the widest sentinels. If Draw
            // returns no strokes, the sentinels remain, the computed size is far beyond 10000, and
            // the check below throws.
            foreach (var stroke in strokes)
            {
                // Determine the stroke's bounds
                double[] strokeBounds = stroke.MinMaxOfMark();
                // Incorporate the DSTV
                if (strokeBounds[0] < bounds[0]) bounds[0] = strokeBounds[0];
                if (strokeBounds[1] > bounds[1]) bounds[1] = strokeBounds[1];
                if (strokeBounds[2] < bounds[2]) bounds[2] = strokeBounds[2];
                if (strokeBounds[3] > bounds[3]) bounds[3] = strokeBounds[3];
            }
            // Example: strokes spanning X -2..8 and Y 1..4 give a size of (10, 3).
            Vector2 diagramSize = new Vector2(bounds[1] - bounds[0], bounds[3] - bounds[2]);
            // Sizes over 10000 in either direction are rejected with an exception instead of being
            // stored.
            if (Math.Abs(diagramSize.X) > 10000 || Math.Abs(diagramSize.Y) > 10000)
            {
                throw new System.Exception("Diagram bounds are too great");
            }

            // Store off this diagram size relative to our key
            var key = new Tuple<WeldOrientation, LeaderPointPlacement, bool, bool>(weldOrientation, leaderPointPlacement, isAbovePath, textMirrored);
            mDiagramSizes.Add(key, diagramSize);
        }

        /// <summary>
        /// Turns every leg already bucketed by PrecalculateTransformedLegs into clash objects, so
        /// it adds nothing if that method has not run.
        /// </summary>
        public void AddLegsToClashObjects(DSTV.DstvData dstvData)
        {
            foreach (var values in mLegsByFace)
            {
                foreach (var leg in values.Value)
                {
                    AddWeldLegAsClashObject(dstvData, leg);
                }
            }
        }

        /// <summary>
        /// Skips legs with no face, legs on a non-DSTV face, and legs running along any contour
        /// bound. Each remaining straight leg gives one clash segment; an arc leg gives one segment
        /// per pair of consecutive facet points.
        /// </summary>
        private void AddWeldLegAsClashObject(DSTV.DstvData dstvData, TransformedWeldLeg weldLeg)
        {
            // Add the weld leg as a clash object only if the weld is located on a valid face
            if (weldLeg.MarkFace != TALLENEX.StruCam.Face.NoFace && !weldLeg.OnNonDstvFace && !weldLeg.RunsAlongAnyContourBounds)
            {
                StruCam.Face dstvFace = weldLeg.MarkFace;
                // The clash object carries the piece-view face, while points are first projected
                // on the DSTV face and then mapped into piece-view coordinates.
                StruCam.Face pieceFace = DSTVToProfileView.DstvFaceToPieceViewFace(dstvData, dstvFace);
                Color clashObjectColor = Color.Black;
                // Crimson marks an invalid approach vector. LightBlue marks a leg whose diagram
                // goes on one of the four listed sides. Any other DiagramSide keeps Black.
                if (!weldLeg.ApproachVectorValid)
                    clashObjectColor = Color.Crimson;
                else
                {
                    switch (weldLeg.DiagramSide)
                    {
                        case DiagramSide.Top:
                        case DiagramSide.Bot:
                        case DiagramSide.Left:
                        case DiagramSide.Right:
                            clashObjectColor = Color.LightBlue;
                            break;
                    }
                }

                if (weldLeg.IsArc)
                {
                    // Consecutive facet points are paired, so N facet points yield N-1 straight
                    // segments.
                    List<Vector3> facets = (weldLeg as TransformedArcWeldLeg).GetFacets(32).ToList();
                    for (int i = 0; i < facets.Count - 1; i++)
                    {
                        Vector2 start = DstvFaceMap.ProjectVector3OntoDstvFace(dstvFace, facets[i]);
                        Vector2 end = DstvFaceMap.ProjectVector3OntoDstvFace(dstvFace, facets[i + 1]);

                        Vector2 startPV = DSTVToProfileView.TransformPos(dstvData, dstvFace, start);
                        Vector2 endPV = DSTVToProfileView.TransformPos(dstvData, dstvFace, end);

                        WeldMarkClashObject co = new WeldMarkClashObject(ClashFeatureType.WeldLeg, weldLeg, pieceFace, startPV, endPV, 0);
                        co.Color = clashObjectColor;
                        // Each segment is registered both with the exporter's shared clash set and
                        // on the leg itself. The leg's list is what
                        // SetWeldLegClashObjectsAsLegOnWeldBeingMarked toggles later.
                        mExporter.DstvClashObjects.AddClashObject(co);
                        weldLeg.ClashObjects.Add(co);
                    }
                }
                else
                {
                    Vector2 start = DstvFaceMap.ProjectVector3OntoDstvFace(dstvFace, weldLeg.Start);
                    Vector2 end = DstvFaceMap.ProjectVector3OntoDstvFace(dstvFace, weldLeg.End);

                    Vector2 startPV = DSTVToProfileView.TransformPos(dstvData, dstvFace, start);
                    Vector2 endPV = DSTVToProfileView.TransformPos(dstvData, dstvFace, end);

                    WeldMarkClashObject co = new WeldMarkClashObject(ClashFeatureType.WeldLeg, weldLeg, pieceFace, startPV, endPV, 0);
                    co.Color = clashObjectColor;
                    mExporter.DstvClashObjects.AddClashObject(co);
                    weldLeg.ClashObjects.Add(co);
                }
            }
        }

        /// <summary>
        /// Flags the clash objects of all legs as belonging to the weld being marked
        /// </summary>
        public void SetWeldLegClashObjectsAsLegOnWeldBeingMarked(bool enabled)
        {
            // Reaches only clash objects already attached by AddWeldLegAsClashObject; legs that
            // were filtered out there have none.
            foreach (var list in mLegsByFace.Values)
                foreach (var leg in list)
                    foreach (var clashObject in leg.ClashObjects)
                        clashObject.IsLegOnWeldBeingMarked = enabled;
        }

        /// <summary>
        /// Writes one layout-marking comment block per face bucket, tagged with the main and
        /// secondary part GUIDs. Each leg on a real face adds one scribe contour, which goes into
        /// dstvData's mark contours and also into that block's items.
        /// </summary>
        public void AddLegMarksToDstv(DSTV.DstvData dstvData)
        {
            foreach (var legByFace in mLegsByFace)
            {
                // A block is made per dictionary key, so the NoFace bucket still adds a block
                // whose legs are all skipped below, leaving it with no items.
                var comment = new TALLENEX.DSTV.DstvCommentBlock();
                comment.TypeOfBlock = DSTV.DstvCommentBlock.BlockType.LayoutMarking;
                TALLENEX.DSTV.DstvCommentLayoutMarkingData commentData = new TALLENEX.DSTV.DstvCommentLayoutMarkingData(mMainPartGuid, mSecondaryPartGuid);
                comment.BlockData = commentData;

                foreach (var leg in legByFace.Value)
                {
                    // Only NoFace legs are skipped here. Legs on non-DSTV faces or along contour
                    // bounds are still scribed, even though they got no clash objects.
                    if (leg.MarkFace != TALLENEX.StruCam.Face.NoFace)
                    {
                        // The scribe mark type comes from the exporter's marking properties, so
                        // all legs share one style.
                        var contour = new TALLENEX.DSTV.DstvScribeContour(mExporter.MarkingProperties.LayoutScribeMarkType);
                        contour.Face = leg.MarkFace;

                        if (leg.IsArc)
                        {
                            List<Vector3> facets = (leg as TransformedArcWeldLeg).GetFacets(32).ToList();
                            // Each facet segment adds its own start and end point, so an arc with
                            // N facet points becomes a contour of 2(N-1) points, with every inner
                            // point appearing twice.
                            for (int i = 0; i < facets.Count - 1; i++)
                            {
                                Vector2 start = DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, facets[i]);
                                Vector2 end = DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, facets[i + 1]);

                                // Points are given in face coordinates measured from the
                                // bottom-left reference, with zero radius, so each one is a sharp
                                // corner.
                                TALLENEX.DSTV.DstvScribePoint sp = new TALLENEX.DSTV.DstvScribePoint() { Face = leg.MarkFace, DimensionReference = StruCam.DimensionReference.BottomLeft, X = start.X, Y = start.Y, Radius = 0 };
                                TALLENEX.DSTV.DstvScribePoint ep = new TALLENEX.DSTV.DstvScribePoint() { Face = leg.MarkFace, DimensionReference = StruCam.DimensionReference.BottomLeft, X = end.X, Y = end.Y, Radius = 0 };

                                contour.MarkPoint.Add(sp);
                                contour.MarkPoint.Add(ep);
                            }
                        }
                        else
                        {
                            Vector2 start = DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, leg.Start);
                            Vector2 end = DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, leg.End);

                            TALLENEX.DSTV.DstvScribePoint sp = new TALLENEX.DSTV.DstvScribePoint() { Face = leg.MarkFace, DimensionReference = StruCam.DimensionReference.BottomLeft, X = start.X, Y = start.Y, Radius = 0 };
                            TALLENEX.DSTV.DstvScribePoint ep = new TALLENEX.DSTV.DstvScribePoint() { Face = leg.MarkFace, DimensionReference = StruCam.DimensionReference.BottomLeft, X = end.X, Y = end.Y, Radius = 0 };

                            contour.MarkPoint.Add(sp);
                            contour.MarkPoint.Add(ep);
                        }
                        dstvData.MarkContours.Add(contour);

                        // The same contour object is referenced from both MarkContours and the
                        // comment block, which ties the scribe line to its part GUIDs.
                        comment.ItemsInBlock.Add(contour);
                    }
                }
                dstvData.CommentBlocks.Add(comment);
            }
        }

        /// <summary>
        /// True once any leg has a MarkFace other than NoFace and is not on a non-DSTV face. It is
        /// meaningful only after PrecalculateTransformedLegs.
        /// </summary>
        public bool HasLegsOnValidDSTVFace
        {
            get { return mHasLegsOnValidDSTVFace; }
        }

        /// <summary>
        /// True only if at least one leg exists and every leg reports
        /// IsInsideFlangeLegToBeMarkedOnWeb.
        /// </summary>
        public bool IsInsideFlangeWeldToMarkOnWeb
        {
            get { return mIsInsideFlangeWeldToMarkOnWeb; }
        }

        /// <summary>
        /// NoFace if there are no legs or any leg has NoFace; otherwise the inside-flange face of
        /// the last leg visited.
        /// </summary>
        public TALLENEX.StruCam.Face InsideFlangeFace
        {
            get { return mInsideFlangeFace; }
        }

        public Guid WeldGuid { get { return mWeldGuid; } }

        public Guid MainPartGuid { get { return mMainPartGuid; } }

        public Guid SecondaryPartGuid { get { return mSecondaryPartGuid; } }

        /// <summary>
        /// The live dictionary is returned, not a copy, so callers share the same lists this class
        /// walks.
        /// </summary>
        public Dictionary<TALLENEX.StruCam.Face, List<TransformedWeldLeg>> LegsByFace { get { return mLegsByFace; } }

        /// <summary>
        /// Key order is (orientation, leader placement, isAbovePath, textMirrored). It is empty
        /// until PreCalculateDiagramSizes runs.
        /// </summary>
        public Dictionary<Tuple<WeldOrientation, LeaderPointPlacement, bool, bool>, Vector2> DiagramSizes { get { return mDiagramSizes; } }

        public Welding.Weld Weld { get { return mWeld; } }

        private WeldMarkingDSTVExport mExporter;

        private Welding.Weld mWeld;

        private Guid mWeldGuid;

        private Guid mMainPartGuid;

        private Guid mSecondaryPartGuid;

        private WeldToDSTV mWeldToDSTV;

        private DstvFaceMap mDstvFaceValues;

        private WeldMarkingDisplayOptions mDisplayOptions;

        // Set of TransformedWeldLeg keyed by the DSTV face
        private Dictionary<TALLENEX.StruCam.Face, List<TransformedWeldLeg>> mLegsByFace = new Dictionary<TALLENEX.StruCam.Face, List<TransformedWeldLeg>>();

        /// <summary>
        /// Set at the end of PrecalculateTransformedLegs and never cleared.
        /// </summary>
        private bool mPrecalculatedTransformedLegs;

        private bool mHasLegsOnValidDSTVFace;

        private TALLENEX.StruCam.Face mInsideFlangeFace;

        private bool mIsInsideFlangeWeldToMarkOnWeb;

        // Set of W/H diagram size keyed by whether the anchor is on the left or right, top or bottom, and whether its above/below the path
        private Dictionary<Tuple<WeldOrientation, LeaderPointPlacement, bool, bool>, Vector2> mDiagramSizes = new Dictionary<Tuple<WeldOrientation, LeaderPointPlacement, bool, bool>, Vector2>();
        /// <summary>
        /// Set after all 32 diagram sizes are stored and never cleared.
        /// </summary>
        private bool mPrecalculatedDiagramSizes;
    }
}

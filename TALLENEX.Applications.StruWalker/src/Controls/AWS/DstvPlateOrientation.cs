/*
 * Finds the rigid transform that places a plate's DSTV outline and holes onto a matching planar
 * face of the plate's solid model, then combines it with the secondary part's placement relative
 * to the main member. OrientatePlate collects candidate faces. For each face, GetTransfrom
 * flattens the face's outer loop and the DSTV web contour into 2D loops and merges collinear edges
 * and split arcs so the two loops can be compared edge by edge, then passes them to FindTransform.
 * FindTransform encodes each loop as a list of edge lengths, with arcs as negative winding codes,
 * and finds a cyclic alignment in either winding through CheckSequence. It then checks holes by
 * their distance from the anchor corner and derives a rotation and translation that must bring
 * every DSTV corner onto a face corner. A first pass uses the face as is and a second pass mirrors
 * it in X, using the main-member matrix and its inverse that the constructor sets once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.Cam.Geometry;
using TALLENEX.Applications.StruWalker.Controls.AwsExport;
using TALLENEX.DSTV;
using TALLENEX.Shared;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.StruCam;
using TALLENEX.StruCam.Profile;
using Face = TALLENEX.Shared.Geometry.SolidModel.Face;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
    /// <summary>
    /// Align the dstv plate holes to bim review ones
    /// </summary>
    public class DstvPlateOrientation
    {
        /// <summary>
        /// The secondary part supplies the solid body whose faces are searched and its
        /// EntityTransform; the main-member matrix and its inverse, filled once by the constructor,
        /// relate that part to the main member.
        /// </summary>
        private readonly DstvData mSecondaryDstvFiles;
        private readonly Entity mSecondaryPart;
        private Matrix4 mMainMemberInv;
        /// <summary>
        /// Added unchanged to the translation after it has been rotated into main-member axes, so
        /// it is read in those axes.
        /// </summary>
        private readonly Vector3 mAdjustment;
        private Matrix4 mMainMember;

        private readonly DstvHelper _dstvHelper;

        // distance is mm         
        const double EDGELENGTHTOL = 0.850;

        // distance is mm         
        const double TOL = 0.3;

        public DstvPlateOrientation(DstvData dstvData, Entity secondaryPart, Matrix4 mainMember, Vector3 adjustment)
        {
            this.mSecondaryDstvFiles = dstvData;
            this.mSecondaryPart = secondaryPart;
            this.mMainMember = mainMember;
            // The inverse is computed once here; CalculateSecondaryToMainPartTransformation uses
            // its rotation part to bring the secondary placement into main-member axes.
            mainMember.GetInverse(out mMainMemberInv);
            this.mAdjustment = adjustment;

            // The helper receives this instance and is created last, so every field is already
            // assigned when it is constructed.
            _dstvHelper = new DstvHelper(this);
        }

        public DstvHelper DstvHelper
        {
            get { return _dstvHelper; }
        }

        public DstvData SecondaryDstvFiles
        {
            get { return mSecondaryDstvFiles; }
        }


        /// <summary>
        /// Expresses the secondary part's placement relative to the main member: rotation is the
        /// inverse main rotation times the secondary rotation, and translation is the offset
        /// between the two origins rotated into main axes plus mAdjustment. Example: identity main
        /// rotation, main origin (100,0,0), secondary origin (150,20,0) and zero adjustment give
        /// translation (50,20,0).
        /// </summary>
        public void CalculateSecondaryToMainPartTransformation(out Matrix3 rotation, out Vector3 translation)
        {
            Matrix3 mainRot;
            Matrix3 mainRotInv;
            Matrix3 secondaryRot;
            Vector3 tran, mainTran, invTran;
            Vector3 secondTran;

            // The middle output of each decomposition goes into one scratch variable that each
            // call overwrites; only the first and third outputs are read.
            mMainMember.DecomposeMatrix(out mainRot, out tran, out mainTran);
            mMainMemberInv.DecomposeMatrix(out mainRotInv, out tran, out invTran);
            mSecondaryPart.EntityTransform.DecomposeMatrix(out secondaryRot, out tran, out secondTran);

            rotation = mainRotInv * secondaryRot;
            translation = (mainRotInv * (secondTran - mainTran)) + mAdjustment;
        }


        /// <summary>
        /// Packs the rotation and translation from the other overload into one homogeneous matrix.
        /// </summary>
        public void CalculateSecondaryToMainPartTransformation(out Matrix4 secondaryToMainPart)
        {
            Matrix3 rotationPart;
            Vector3 translationPart;

            CalculateSecondaryToMainPartTransformation(out rotationPart, out translationPart);

            secondaryToMainPart = new Matrix4
            {
                Matrix3 = rotationPart,
                Translation = translationPart
            };

            // M44 is set explicitly so the homogeneous term is 1 whatever the initializer left
            // there.
            secondaryToMainPart.M44 = 1;
        }

        /// <summary>
        /// Returns the corner points of the face's first loop, each paired with the radius of the
        /// arc that starts there, or 0 for any other curve. The end vertex of the last coedge is
        /// appended, so n usable coedges yield n+1 points and the closing coedge also has an end
        /// point. Coedges that are null or have no edge add no point.
        /// </summary>
        public static List<Tuple<Vector3, double>> GetBimReviewKeyPoints(Face face)
        {
            var bimReviewFacePoints = new List<Tuple<Vector3, double>>();

            // Fewer than two coedges give an empty list, which makes GetTransfrom skip the face.
            if (face.LoopList[0].CoedgeList.Count + 1 < 3)
            {
                return bimReviewFacePoints;
            }

            for (int k = 0; k < face.LoopList[0].CoedgeList.Count; k++)
            {
                Coedge coedge = face.LoopList[0].CoedgeList[k];

                if (coedge != null && coedge.Edge != null)
                {
                    if (coedge.Edge.Curve is Arc)
                    {
                        Arc arc = (Arc)coedge.Edge.Curve;
                        bimReviewFacePoints.Add(new Tuple<Vector3, double>(coedge.StartVertex.Position, arc.Radius));
                    }
                    else
                    {
                        bimReviewFacePoints.Add(new Tuple<Vector3, double>(coedge.StartVertex.Position, 0));
                    }

                    // The appended end point always carries radius 0, even when the last coedge is
                    // an arc.
                    if (k == face.LoopList[0].CoedgeList.Count - 1)
                    {
                        bimReviewFacePoints.Add(new Tuple<Vector3, double>(coedge.EndVertex.Position, 0));
                    }
                }
            }

            return bimReviewFacePoints;
        }

        /// <summary>
        /// Collects the faces of the plate that are not thickness faces and that enclose an area.
        /// </summary>
        private void GetPotentialFaces(BrepSolid brep, double depthOfPlate, List<Face> potentialFaces)
        {
            foreach (Face faceWithPossibleHoles in brep.FaceList)
            {
                Box boundingBox = faceWithPossibleHoles.GetBoundingBox();
                {
                    if (Math.Abs(boundingBox.Size.X - depthOfPlate) < 0.050 ||
                        Math.Abs(boundingBox.Size.Y - depthOfPlate) < 0.050)
                    {
                        break;
                    }

                    if (Math.Abs(boundingBox.Size.Z - depthOfPlate) < 0.050)
                    {
                        break;
                    }
                }
            }

            // most promising - if it exists.          
            foreach (Face faceWithPossibleHoles in brep.FaceList)
            {
                // A face whose bounding box is within 0.05 of the plate depth along any axis
                // counts as a thickness face and is skipped. Example: with depth 10, a side face
                // with a 10 x 300 x 0 box is dropped. The depth passed in is the header's
                // FlangeWidth.
                Box boundingBox = faceWithPossibleHoles.GetBoundingBox();
                {
                    if (Math.Abs(boundingBox.Size.X - depthOfPlate) < 0.050 ||
                        Math.Abs(boundingBox.Size.Y - depthOfPlate) < 0.050)
                    {
                        continue;
                    }

                    if (Math.Abs(boundingBox.Size.Z - depthOfPlate) < 0.050)
                    {
                        continue;
                    }
                }

                // The face is added once, as soon as any of its loops encloses positive area, so
                // faces whose loops all have zero area are left out.
                foreach (Loop face in faceWithPossibleHoles.LoopList)
                {
                    if (face.GetArea() > 0)
                    {
                        potentialFaces.Add(faceWithPossibleHoles);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether the DSTV length list lines up cyclically with the face list when DSTV edge
        /// 0 sits at face edge initialIndexList2, walking the face forwards and then backwards. It
        /// adds true for a forward fit and false for a backward fit, so the result holds zero, one
        /// or two entries. Example: face [10,20,10,20], DSTV [20,10,20,10], start 1: forward visits
        /// face 2,3,0 and backward 0,3,2, both reading 10,20,10, so the result is [true,false].
        /// </summary>
        private static List<bool> CheckSequence(List<double> faceLengths, List<double> dstvLengths, int initialIndexList2)
        {
            List<bool> matchesList = new List<bool>();

            bool succeeds = true;

            int index = initialIndexList2;
            // DSTV edge 0 is not compared because the caller chose the start index for matching
            // it; dstvLengths needs at least as many entries as faceLengths, which FindTransform's
            // equal-edge-count check provides.
            for (int i = 1; i < faceLengths.Count; i++)
            {
                // The face index wraps from the last edge to 0, so the loop is walked as a cycle.
                index++;
                if (index >= faceLengths.Count)
                {
                    index = 0;
                }

                if (Math.Abs(dstvLengths[i] - faceLengths[index]) > EDGELENGTHTOL)
                {
                    succeeds = false;
                    break;
                }
            }

            if (succeeds == true)
            {
                matchesList.Add(true);
            }

            succeeds = true;
            index = initialIndexList2;
            for (int i = 1; i < faceLengths.Count; i++)
            {
                // Walking backwards pairs DSTV edge i with the face edge i places before the
                // start, the order face edges are met when the loop is traversed in the opposite
                // winding.
                index--;
                if (index < 0)
                {
                    index = faceLengths.Count - 1;
                }

                if (Math.Abs(dstvLengths[i] - faceLengths[index]) > EDGELENGTHTOL)
                {
                    succeeds = false;
                    break;
                }
            }

            if (succeeds == true)
            {
                matchesList.Add(false);
            }

            return matchesList;
        }

        /// <summary>
        /// Align the DSTV plate with one with bimreview 
        /// </summary>
        public bool OrientatePlate(out Matrix4 mat)
        {
            // mat is only overwritten by a successful GetTransfrom, so it stays identity whenever
            // false is returned.
            mat = Matrix4.Identity;

            BrepSolid brep = mSecondaryPart.Body.ExtractBrepSolid();
            if (this.mSecondaryDstvFiles == null)
            {
                return false;
            }

            // The header's FlangeWidth is used as the thickness for filtering out edge faces,
            // while PlateDepthAdjustment reads FlangeThickness.
            double plateThickness = this.mSecondaryDstvFiles.Header.FlangeWidth;
            DstvContour webContour = this.DstvHelper.GetWebContour();

            //create a list of potential faces, that correspond to a face in dstv
            List<Face> potentialFaces = new List<Face>();
            GetPotentialFaces(brep, plateThickness, potentialFaces);

            // The unmirrored search runs over all candidate faces first; the mirrored search runs
            // only if no face fits.
            if (GetTransfrom(out mat, potentialFaces, webContour, false))
                return true;

            // A mirrored match is rare but might be needed for some plates
            if (GetTransfrom(out mat, potentialFaces, webContour, true))
                return true;

            return false;
        }

        /// <summary>
        /// Creates the BimReview angle and subtracts the dstvangle to set up the transformation matrix between plate faces and BimReview faces.
        /// </summary>
        private bool GetTransfrom(out Matrix4 connectionMatrix, List<Face> potentialFaces, DstvContour webContour, bool bFlipPlateInX)
        {
            // Faces are tried in the order GetPotentialFaces added them, and the first face that
            // yields a transform wins.
            connectionMatrix = Matrix4.Identity;

            //go through the list of faces and find the transformations to BimReviewFaces
            foreach (Face face in potentialFaces)
            {
                // Only planar faces with at least one loop can be flattened to a 2D outline; other
                // faces are skipped.
                Plane plane = face.Surface as Plane;

                if (plane == null || face.LoopList.Count <= 0)
                {
                    continue;
                }

                // A new list is built for every face, so whatever the internal-contour extraction
                // does to it stays within this face's attempt.
                List<DstvHole> secondaryDstvHoles = mSecondaryDstvFiles.Holes.ToList();
                List<DstvContour> dstvInternalContours = this.DstvHelper.GetWebInternalContours();
                if (dstvInternalContours.Count > 0)
                {
                    DstvHelper.ExtractFeaturesFromIKBlock(dstvInternalContours, secondaryDstvHoles);
                }

                DetectInternalFeatures dif = new DetectInternalFeatures();
                // Holes are read from the face on every attempt, so mirroring them in X below does
                // not reach the next face.
                List<Hole> bimReviewHoles = dif.FaceFeatures(face);

                var bimReviewFacePoints = GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();
                if (bimReviewFacePoints.Count == 0)
                {
                    continue;
                }
                // The first corner's Z is taken as the face depth; the 2D loops drop Z, and
                // FindTransform restores it in the target points and the translation.
                double bimReviewZShift = bimReviewFacePoints[0].Z;
                PlateHasConstantZ(bimReviewFacePoints, bimReviewZShift);

                //store the edge loops of the faces to match. one of them will stay in place and the other will be rotated so as to match
                Loop2D bimReviewLoop = CreateBimReviewLoop(bimReviewFacePoints);
                // Merging collinear edges lets an edge split into pieces on one side compare as
                // one edge, which the edge-count test and the length sequence depend on.
                RemoveRedundantEdges(bimReviewLoop);

                //same for the selected dstv face
                Loop2D dstvLoop = DstvHelper.DstvLoop(webContour, bimReviewLoop);
                // The DSTV loop gets the same arc fitting and collinear merge, and adjacent arcs
                // sharing centre and radius are also joined.
                dstvLoop.ConvertPieceWiseLinearCurvesIntoArcs();
                RemoveRedundantEdges(dstvLoop);
                RemoveRedundantArcs(dstvLoop);

                // Loops with different edge counts cannot be aligned edge for edge, so the face is
                // rejected before any length or hole check.
                if (bimReviewLoop.Edges.Count != dstvLoop.Edges.Count)
                {
                    continue;
                }

                Plane bimReviewPlane = face.Surface as Plane;

                //Baseplates are a special case since BimReview may have flipped one of the X coordinates
                if (bFlipPlateInX)
                {
                    // Mirroring comes after the edge-count test and rebuilds the loop from the
                    // mirrored points; holes are mirrored too, so CheckInternalFeatures compares
                    // like with like.
                    FlipPlateInX(bimReviewHoles, bimReviewFacePoints);
                    bimReviewLoop = CreateBimReviewLoop(bimReviewFacePoints);
                    RemoveRedundantEdges(bimReviewLoop);
                }

                Matrix3 rotationDstvFaceToBimReviewFace;
                Vector3 translation;

                var dstvHoles = DstvHelper.ConvertDstvHolesToHoles(secondaryDstvHoles);

                bool bFoundTransform = FindTransform(bimReviewLoop, dstvLoop,
                    bimReviewHoles, dstvHoles,
                    bimReviewZShift, bFlipPlateInX,
                    out rotationDstvFaceToBimReviewFace,
                    out translation
                    );

                Vector3 plateDepthAdjustment = PlateDepthAdjustment(bimReviewPlane);

                if (bFoundTransform)
                {
                    Matrix3 mainRotation;
                    Vector3 mainTranslation;
                    CalculateSecondaryToMainPartTransformation(out mainRotation, out mainTranslation);
                    // The face-level rotation and translation, the optional X mirror, the depth
                    // shift for upward-facing faces and the secondary-to-main placement are
                    // combined into one matrix.
                    connectionMatrix =
                        CalculateConnectionTransform(bFlipPlateInX, mainRotation, rotationDstvFaceToBimReviewFace,
                            translation, plateDepthAdjustment, mainTranslation);
                    return true;
                }

            }
            return false;
        }


        /// <summary>
        /// Walks from the last edge down, comparing each edge with the one before it (edge 0 wraps
        /// to the last edge), and replaces two adjacent arcs whose radius and centre agree within 1
        /// by one arc from the earlier start to the later end. Example: [line, arcA, arcB] sharing
        /// a centre becomes [line, arcAB]. Both edges must be exactly ArcEdge2D.
        /// </summary>
        public static void RemoveRedundantArcs(Loop2D dstvLoop)
        {
            // With fewer than two edges there is no pair, and edge 0 would be compared with
            // itself.
            if (dstvLoop.Edges.Count < 2)
            {
                return;
            }

            var bevel = new Bevel2D();

            var iEdgeToDelete = dstvLoop.Edges.Count - 1;
            while (iEdgeToDelete >= 0)
            {
                int iPreviousEdge;
                if (iEdgeToDelete == 0)
                {
                    iPreviousEdge = dstvLoop.Edges.Count - 1;
                }
                else
                {
                    iPreviousEdge = iEdgeToDelete - 1;
                }

                var thisEdge = dstvLoop.Edges[iEdgeToDelete];
                var previousEdge = dstvLoop.Edges[iPreviousEdge];
                if ((thisEdge.GetType() == typeof(ArcEdge2D)) && (previousEdge.GetType() == typeof(ArcEdge2D)))
                {
                    var arcEdge = (ArcEdge2D)thisEdge;
                    var previousArcEdge = (ArcEdge2D)previousEdge;
                    if ((Math.Abs(arcEdge.Radius - previousArcEdge.Radius) < 1) &&
                        (Math.Abs(arcEdge.Centre.X - previousArcEdge.Centre.X) < 1) &&
                        (Math.Abs(arcEdge.Centre.Y - previousArcEdge.Centre.Y) < 1))
                    {
                        Edge2D joinedArc = new ArcEdge2D(previousArcEdge.StartVertex, arcEdge.EndVertex, arcEdge.Centre, arcEdge.Direction, bevel,
                            bevel);
                        // After the removal the earlier arc's slot is index-1, or the new last
                        // index when edge 0 was removed; the joined arc overwrites it.
                        dstvLoop.RemoveEdge(iEdgeToDelete);
                        if (iEdgeToDelete != 0)
                        {
                            dstvLoop.Edges[iEdgeToDelete - 1] = joinedArc;
                        }
                        else
                        {
                            dstvLoop.Edges[dstvLoop.Edges.Count - 1] = joinedArc;
                        }
                        // The extra decrement skips the slot now holding the joined arc, so it is
                        // not compared again in this pass.
                        iEdgeToDelete--;
                    }
                }
                iEdgeToDelete--;
            }
        }

        /// <summary>
        /// Merges each pair of consecutive edges whose start-to-end vectors point the same way
        /// (angle below 0.01) into one straight edge that keeps the first edge's BevelA and the
        /// second's BevelB. Example: (0,0)-(50,0) then (50,0)-(100,0) becomes (0,0)-(100,0). Only
        /// vertex positions are compared, whatever the edge type, and the last and first edges are
        /// not compared with each other.
        /// </summary>
        private void RemoveRedundantEdges(Loop2D bimReviewLoop)
        {
            int iEdgeToDelete = bimReviewLoop.Edges.Count - 1;
            // The walk stops at index 1 because each edge is compared with the one before it.
            while (iEdgeToDelete > 0)
            {
                var thisEdge = bimReviewLoop.Edges[iEdgeToDelete];
                var thisDirection = new Vector2(thisEdge.EndVertex.Position.X - thisEdge.StartVertex.Position.X, thisEdge.EndVertex.Position.Y - thisEdge.StartVertex.Position.Y);

                var previousEdge = bimReviewLoop.Edges[iEdgeToDelete - 1];
                var previousEdgeVec =
                    new Vector2(previousEdge.EndVertex.Position.X - previousEdge.StartVertex.Position.X, previousEdge.EndVertex.Position.Y - previousEdge.StartVertex.Position.Y);
                if (Math.Abs(thisDirection.AngleWithVector(previousEdgeVec)) < 0.01)
                {
                    Edge2D joinedEdge = new Edge2D(previousEdge.StartVertex, thisEdge.EndVertex, previousEdge.BevelA, thisEdge.BevelB);
                    bimReviewLoop.RemoveEdge(iEdgeToDelete);
                    bimReviewLoop.Edges[iEdgeToDelete - 1] = joinedEdge;
                    // The merged edge is skipped for the rest of the pass, so three collinear
                    // edges in a row lose only their last joint.
                    iEdgeToDelete--;
                }
                iEdgeToDelete--;
            }
        }

        /// <summary>
        /// Builds the final placement: a DSTV point p maps to mainRotation * mirror *
        /// (rotationDstvFaceToBimReviewFace * p + translation + plateDepthAdjustment) +
        /// mainTranslation, where mirror negates X when bFlipPlate is set and is identity
        /// otherwise.
        /// </summary>
        private static Matrix4 CalculateConnectionTransform(bool bFlipPlate, Matrix3 mainRotation, Matrix3 rotationDstvFaceToBimReviewFace, Vector3 translation, Vector3 plateDepthAdjustment, Vector3 mainTranslation)
        {
            Matrix3 plateRelationToMainPart;
            plateRelationToMainPart = new Matrix3();

            // For the mirror only the diagonal of a new Matrix3 is assigned, giving -1, 1, 1.
            if (bFlipPlate)
            {
                //provided this is expected, could just be a reflection in the y axis, dstv may already account for this

                plateRelationToMainPart.M11 = -1;
                plateRelationToMainPart.M22 = 1;
                plateRelationToMainPart.M33 = 1;
            }
            else
            {
                plateRelationToMainPart = Matrix3.Identity;
            }

            var connectionMatrix = new Matrix4
            {
                Matrix3 = mainRotation * plateRelationToMainPart * rotationDstvFaceToBimReviewFace,
                Translation = mainRotation * plateRelationToMainPart * (translation + plateDepthAdjustment) + mainTranslation,
                M44 = 1
            };
            return connectionMatrix;
        }

        /// <summary>
        /// Reports whether every point lies within TOL of the given Z; lists with one or no points
        /// give true.
        /// </summary>
        private static bool PlateHasConstantZ(List<Vector3> bimReviewFacePoints, double bimReviewZShift)
        {
            bool bConstantZ = true;
            for (int i = 1; i < bimReviewFacePoints.Count; i++)
            {
                if (Math.Abs(bimReviewFacePoints[i].Z - bimReviewZShift) > TOL)
                {
                    bConstantZ = false;
                    break;
                }
            }

            return bConstantZ;
        }

        /// <summary>
        /// Negates X of every hole start, hole end and loop point in place, so the Hole objects and
        /// the caller's list are changed.
        /// </summary>
        private static void FlipPlateInX(List<Hole> bimReviewFaceHoles, List<Vector3> bimReviewFacePoints)
        {
            foreach (Hole hole in bimReviewFaceHoles)
            {
                Vector3 start = new Vector3(-hole.Start.X, hole.Start.Y, hole.Start.Z);
                hole.Start = start;
                Vector3 end = new Vector3(-hole.End.X, hole.End.Y, hole.End.Z);
                hole.End = end;
            }

            for (int i = 0; i < bimReviewFacePoints.Count; i++)
            {
                Vector3 flippedPoints = new Vector3(-bimReviewFacePoints[i].X, bimReviewFacePoints[i].Y, bimReviewFacePoints[i].Z);
                bimReviewFacePoints[i] = flippedPoints;
            }
        }

        /// <summary>
        /// Joins each key point to the next with a straight edge and zero bevels, dropping Z, so n
        /// points give n-1 edges; piece-wise linear runs are then converted into arcs.
        /// </summary>
        private static Loop2D CreateBimReviewLoop(List<Vector3> bimReviewFacePoints)
        {
            Loop2D bimReviewLoop = new Loop2D(ProfileType.Profile_Rectangular, ScribeType.Contour);
            var bevel = new Bevel2D(0, 0, false);
            for (int i = 0; i < bimReviewFacePoints.Count - 1; i++)
            {
                Vertex2D startPoint = new Vertex2D(new Vector2(bimReviewFacePoints[i].X, bimReviewFacePoints[i].Y));
                Vertex2D endPoint = new Vertex2D(new Vector2(bimReviewFacePoints[i + 1].X, bimReviewFacePoints[i + 1].Y));
                Edge2D edge = new Edge2D(startPoint, endPoint, bevel, bevel);
                bimReviewLoop.AddEdge(edge);
            }

            bimReviewLoop.ConvertPieceWiseLinearCurvesIntoArcs();
            return bimReviewLoop;
        }

        /// <summary>
        /// Returns minus the header's FlangeThickness along Z when the face normal's Z component is
        /// positive and above 0.001, otherwise a zero vector. Example: thickness 12 and normal
        /// (0,0,1) give (0,0,-12); normal (0,0,-1) gives zero.
        /// </summary>
        private Vector3 PlateDepthAdjustment(Plane plane)
        {
            Vector3 platePositionAdjustment = new Vector3();

            if (Math.Abs(plane.Normal.Z) > 0.001 &&
                plane.Normal.Z > 0)
            {
                double plateThickness = this.mSecondaryDstvFiles.Header.FlangeThickness;
                platePositionAdjustment.Z = -plateThickness;
            }

            return platePositionAdjustment;
        }



        private int GetRotationDirection(List<Vector3> facePoints)
        {
            double area = 0;
            int pointCount = facePoints.Count;
            double prevX = facePoints[pointCount - 1].X;
            double yPrevious = facePoints[pointCount - 1].Y;
            foreach (Vector3 p in facePoints)
            {
                double yCurrent;
                double xCurrent = p.X;
                yCurrent = p.Y;
                area += (prevX - xCurrent) * (yPrevious + yCurrent);
                prevX = xCurrent;
                yPrevious = yCurrent;
            }
            return area < 0 ? -1 : 1;
        }

        /// <summary>
        /// Searches for a rotation and translation that carry the DSTV loop onto the face loop.
        /// Every face edge whose length code matches DSTV edge 0 is tried as the anchor, in either
        /// winding that CheckSequence allows. Holes must then match, the rotation is taken from the
        /// anchor edges and the translation from the anchor corners, and every moved DSTV corner
        /// must land near a face corner. After a failed search the outputs may hold the last
        /// attempt rather than identity.
        /// </summary>
        public bool FindTransform(
                    Loop2D bimReviewLoop,
                    Loop2D dstvLoop,
                    List<Hole> faceHoles,
                    List<Hole> dstvHoles,
                    double bimReviewZShift,
                    bool bFlippedPlate,
                    out Matrix3 rotationDstvFaceAndBimReviewFace,
                    out Vector3 translation)
        {
            rotationDstvFaceAndBimReviewFace = Matrix3.Identity;
            translation = Vector3.Zero;

            if (bimReviewLoop.Edges.Count != dstvLoop.Edges.Count)
            {
                return false;
            }

            List<double> dstvMeasurementLengths = new List<double>();
            List<double> bimReviewLengths = new List<double>();

            // Both loops are encoded with the same flag, so their arc codes stay comparable.
            SetLengths(bimReviewLoop, bimReviewLengths, bFlippedPlate);

            SetLengths(dstvLoop, dstvMeasurementLengths, bFlippedPlate);

            double startLength = dstvMeasurementLengths[0];

            // A one-edge loop is handled as a circle: both edges are cast to ArcEdge2D, which
            // throws for a straight edge, and for two full circles the translation is the face
            // circle's centre minus the DSTV circle's centre, with Z set to bimReviewZShift and no
            // rotation. Otherwise the general search runs.
            if (bimReviewLoop.Edges.Count == 1 && dstvLoop.Edges.Count == 1) // push the circle transform and return
            {
                ArcEdge2D bimReviewArc = (ArcEdge2D)(bimReviewLoop.Edges[0]);
                ArcEdge2D dstvArc = (ArcEdge2D)(dstvLoop.Edges[0]);
                if (bimReviewArc.IsCircle && dstvArc.IsCircle)
                {
                    Vector2 dstvCentre = bimReviewArc.Centre;
                    Vector2 faceCentre = dstvArc.Centre;
                    rotationDstvFaceAndBimReviewFace = Matrix3.Identity;
                    Vector2 temp = dstvCentre - faceCentre;
                    translation = new Vector3(temp, bimReviewZShift);
                    return true;
                }
            }

            //get a list of the indexes corresponding to edges with identical length
            List<int> matchingIndexes = GetIndexesOfReferenceLength(bimReviewLengths, startLength); //bimReview

            // Without a candidate there is no anchor, and the do-while below would read
            // matchingIndexes[0] from an empty list.
            if (matchingIndexes.Count < 1)
                return false;

            //process each index, see if it corresponds to a valid transformation, in either direction
            int count = 0;
            bool matchNotFound = true;
            do
            {
                {
                    List<bool> matchDirectionList = CheckSequence(bimReviewLengths, dstvMeasurementLengths, matchingIndexes[count]);

                    foreach (bool bDirection in matchDirectionList)
                    {
                        // Once a match is found the remaining windings are skipped, so the outputs
                        // keep the matched values.
                        if (!matchNotFound)
                            continue;
                        //get a lit of 2D points for each face
                        var bimReviewPoints =
                            bimReviewLoop.Edges.Select(point => new Vector2(point.StartVertex.Position.X, point.StartVertex.Position.Y)).ToList();
                        var dstvPoints = dstvLoop.Edges.Select(point => new Vector2(point.StartVertex.Position.X, point.StartVertex.Position.Y)).ToList();

                        //add a depth dimension that matches the datum line of each face.  the one currently stationary will need to stay the current value
                        //so that it coincides with the correct face.
                        var bimReviewPoints3D = bimReviewPoints.Select(point => new Vector3(point, bimReviewZShift)).ToList();
                        var dstvPointsList = dstvPoints.Select(point => new Vector3(point, 0)).ToList();

                        // Holes are checked before any rotation is computed because their
                        // distances from the anchor corners do not depend on it.
                        if (!CheckInternalFeatures(dstvPointsList, bimReviewPoints3D, bDirection, matchingIndexes[count],
                            faceHoles, dstvHoles))
                        {
                            continue;
                        }

                        //find the rotation relating the two relevant faces, rotations in all 3 dimensions are considered.  The plane has only one 
                        //but if we perform a 3d calculation, there are multiple answers.

                        rotationDstvFaceAndBimReviewFace = GetRotationBetweenDstvAndFace_2D(bimReviewLoop, dstvLoop, matchingIndexes, bDirection, count);

                        //calculate the transformation

                        //determine the target point and the rotated dstvpoint that must coincide.
                        Vector3 targetPoint;
                        // Forwards, DSTV corner 0 lands on the start of the anchor face edge;
                        // backwards that edge is walked the other way, so it lands on the edge's
                        // end, the next face corner, wrapping to corner 0.
                        var matchIndex = matchingIndexes[count];
                        if (bDirection)
                        {
                            targetPoint = bimReviewPoints3D[matchIndex];
                        }
                        else
                        {
                            targetPoint = matchIndex + 1 == (bimReviewPoints3D).Count ? bimReviewPoints3D[0] : bimReviewPoints3D[matchIndex + 1];
                        }
 
                        //perform the rotation
                        Vector3 calculatedPoint = new Vector3(rotationDstvFaceAndBimReviewFace.M11 * dstvPointsList[0].X + rotationDstvFaceAndBimReviewFace.M12 * dstvPointsList[0].Y,
                                rotationDstvFaceAndBimReviewFace.M21 * dstvPointsList[0].X + rotationDstvFaceAndBimReviewFace.M22 * dstvPointsList[0].Y,
                                bimReviewZShift);

                        //Subtract the rotated point from where the respective corners should satisfy to get the translation
                        translation
                            = new Vector3(targetPoint.X - calculatedPoint.X, targetPoint.Y - calculatedPoint.Y, bimReviewZShift);

                        //examine all the points and see if they satusfy the transformation.  There should be exactly one one match for every point that has moved.
                        var transformedpointsList = new List<Vector3>();
                        // The translation is the gap from DSTV corner 0 rotated by the upper-left
                        // 2x2 of the rotation to the target corner. Example: corner 0 at (0,0) and
                        // target (300,50) give (300,50,bimReviewZShift). Each corner is then moved
                        // by the full rotation plus that translation.
                        for (int i = 0; i < bimReviewPoints3D.Count; i++)
                        {
                            Vector3 transformedPoint = rotationDstvFaceAndBimReviewFace * dstvPointsList[i] + translation;
                            transformedpointsList.Add(transformedPoint);
                        }

                        // Corners are compared as sets, so the order of the moved corners does not
                        // matter.
                        if (CheckTransformationIsOK(bimReviewPoints3D, transformedpointsList))
                        {
                            matchNotFound = false;
                        }

                    }

                }
                count++;
            }
            while ((count < matchingIndexes.Count) && matchNotFound);

            return !matchNotFound;
        }

        /// <summary>
        /// Appends one entry per edge in loop order: a straight edge's length, or -9999 for a
        /// clockwise arc and -9998 for any other arc, with the codes exchanged when bFlippedPlate
        /// is set. Arcs are thus compared by winding only, not radius or span. Example: a clockwise
        /// arc then a 150 line gives [-9999, 150] unflipped.
        /// </summary>
        private static void SetLengths(Loop2D bimReviewLoop, List<double> bimReviewLengths, bool bFlippedPlate)
        {
            foreach (Edge2D edge2 in bimReviewLoop.Edges)
            {
                ArcEdge2D arc = edge2 as ArcEdge2D;
                if (arc != null)
                {
                    if (!bFlippedPlate)
                    {
                        bimReviewLengths.Add(arc.Direction == CurveDirection.Clockwise ? -9999 : -9998);
                    }
                    else
                    {
                        bimReviewLengths.Add(arc.Direction == CurveDirection.Clockwise ? -9998 : -9999);
                    }
                }
                else
                {
                    bimReviewLengths.Add(edge2.DirectionVector.Length());
                }
            }
        }

        /// <summary>
        /// Returns true when every transformed point lies within EDGELENGTHTOL of at least one face
        /// point; pairing need not be one-to-one, and an empty list passes.
        /// </summary>
        private bool CheckTransformationIsOK(List<Vector3> facePoints, List<Vector3> transformedpointsList)
        {
            Vector3 transformedPoint;
            bool matchFound;
            foreach (Vector3 facePoint in transformedpointsList)
            {
                transformedPoint = facePoint;

                matchFound = false;
                foreach (Vector3 bimReviewPoint in facePoints)
                {
                    if (Math.Abs((bimReviewPoint - transformedPoint).Length()) < EDGELENGTHTOL)
                    {
                        matchFound = true;
                    }
                }

                if (!matchFound)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the rotation that turns DSTV edge 0's direction onto the anchor face edge's
        /// direction, reversed for a backward match; both vectors lie in the XY plane. Example:
        /// DSTV edge along +X and a forward anchor edge along +Y give a quarter turn.
        /// </summary>
        private static Matrix3 GetRotationBetweenDstvAndFace_2D(Loop2D bimReviewLoop, Loop2D dstvLoop, List<int> matchingIndexes, bool bDirection, int count)
        {
            int iPreference = matchingIndexes[count];

            Vector2 dstvVector = dstvLoop.Edges[0].DirectionVector;
            Vector3 dstvVector3 = new Vector3(dstvVector, 0);

            Vector2 faceDirection;
            if (bDirection)
            {
                faceDirection = bimReviewLoop.Edges[iPreference].DirectionVector;
            }
            else
            {
                faceDirection = new Vector2(-(bimReviewLoop.Edges[iPreference].DirectionVector));
            }

            double z = 0;
            Vector3 bimReviewDraftVector = new Vector3(faceDirection, z);
            return dstvVector3.GetRotationTo(bimReviewDraftVector).GetRotationMatrix();
        }

        /// <summary>
        /// Matches holes without a transform. For each DSTV hole, the distance from DSTV corner 0
        /// to its start is compared with each unused face hole's distance from the anchor face
        /// corner, chosen as in FindTransform. The first difference under 1 counts as a match, and
        /// each face hole is used at most once. Distances survive rotation and mirroring. Example:
        /// a DSTV hole 80 from its corner pairs with a face hole 80.6 from the anchor.
        /// </summary>
        private bool CheckInternalFeatures(List<Vector3> dstvFacePoints, List<Vector3> facePoints, bool bDirection, int matchIndex,
            List<Hole> faceHoles, List<Hole> dstvHoles)
        {
            int faceHoleCount = faceHoles.Count();
            int dstvHoleCount = dstvHoles.Count();

            // Unequal hole counts reject the alignment, and a plate with no holes passes at once.
            if (faceHoleCount != dstvHoleCount)
            {
                return false;
            }

            if (faceHoleCount == 0)
            {
                return true;
            }

            // Any DSTV hole that is neither Normal nor Slot rejects the alignment.
            if (dstvHoles.Count(x => x.TypeofHole != Hole.HoleType.Normal && x.TypeofHole != Hole.HoleType.Slot) > 0)
            {
                return false;
            }

            
            var bUsedHoles = new List<bool>(faceHoleCount);
            for (int i = 0; i < faceHoleCount; i++)
            {
                bUsedHoles.Add(false);
            }

            var faceHoleStartPoints = new List<Vector3>();
            for (int i = 0; i < faceHoleCount; i++)
            {
                // Face hole starts are moved to the depth of face corner 0, so only their in-plane
                // offset counts.
                Vector3 startPoint = new Vector3(faceHoles[i].Start.X, faceHoles[i].Start.Y, facePoints[0].Z);
                faceHoleStartPoints.Add(startPoint);
            }

            Vector3 facePoint;
            if (bDirection)
            {
                facePoint = facePoints[matchIndex];
            }
            else
            {
                facePoint = matchIndex + 1 == (facePoints).Count ? facePoints[0] : facePoints[matchIndex + 1];
            }
            Vector3 dstvPoint = dstvFacePoints[0];

            for (int j = 0; j < dstvHoleCount; j++)
            {
                bool bHoleMatched = false;
                // DSTV hole starts are set to Z 0 to match the DSTV corners.
                Vector3 dstvHolePoint = new Vector3(dstvHoles[j].Start.X, dstvHoles[j].Start.Y, 0);
               double deltaDstv = (dstvPoint - dstvHolePoint).Length();

                for (int i = 0; i < faceHoleCount; i++)
                {
                    if (!bUsedHoles[i])
                    {
                        double deltaFace = (facePoint - faceHoleStartPoints[i]).Length();
                        if (Math.Abs(deltaDstv - deltaFace) < 1)
                        {
                            bUsedHoles[i] = true;
                            bHoleMatched = true;
                            break;
                        }
                    }
                }

                if (!bHoleMatched)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns, in ascending order, every index whose value is within EDGELENGTHTOL of
        /// startLength; FindTransform passes the face lengths here.
        /// </summary>
        private static List<int> GetIndexesOfReferenceLength(List<double> dstvLengths, double startLength)
        {
            List<int> matchingIndexes = new List<int>();
            for (int i = 0; i < dstvLengths.Count; i++)
            {
                if (Math.Abs(dstvLengths[i] - startLength) < EDGELENGTHTOL)
                {
                    matchingIndexes.Add(i);
                }
            }

            return matchingIndexes;
        }
    }
}

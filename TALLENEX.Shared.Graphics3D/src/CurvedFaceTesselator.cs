/*
 * Builds triangle meshes for cone faces of a solid model. TriangulateConeFace stores the cone's
 * local frame in fields, with the base centre at the origin and the axis along +Z. It then picks
 * two circular coedges from the face's loops, and when both are found TriangulateSimpleConeFace
 * appends paired base/top vertices, unrolled texture coordinates, strip indices and per-vertex
 * normals to the caller's lists. InitialiseStripDividerAngles and ConstructFacetedEdgePoints work
 * on a fan of 24 half-planes through the axis: the first snaps divider angles to nearby face
 * vertices, and the second intersects an arc or ellipse edge with a run of those half-planes. Both
 * read the transform fields, so TriangulateConeFace must run first, and ConstructFacetedEdgePoints
 * also needs stripDividerAngles from InitialiseStripDividerAngles.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Per-face state lives in fields that each TriangulateConeFace call overwrites, so calls for
    /// different faces on one instance replace each other's state.
    /// </summary>
    class CurvedFaceTesselator
    {
        /// <summary>
        /// Number of divider slots around the cone axis, indexed 0..23, where slot i sits at (i −
        /// 12) × 15 degrees, so slot 0 is −180 and slot 12 is 0.
        /// </summary>
        private const int NoOfDividerAngles = 24;
        /// <summary>
        /// 360 / 24 gives 15 degrees between dividers. This value is in degrees and is converted
        /// to radians before being compared with or divided into radian values below.
        /// </summary>
        private const double DividerInterval = 360.0 / NoOfDividerAngles;
        /// <summary>
        /// Largest gap, in radians, between a vertex's angle about the axis and a divider for the
        /// vertex to be snapped to that divider.
        /// </summary>
        private const double VertexCloseToDividerTolerence = 0.15;

        private Dictionary<Edge, Pair<bool, List<Vector3>>> curvedEdgeFacetPoints;
        /// <summary>
        /// Maps each snapped face vertex to its divider slot 0..23 and is rebuilt by
        /// InitialiseStripDividerAngles.
        /// </summary>
        private Dictionary<Vertex, int> vertexOnDividers;
        /// <summary>
        /// Rotates the cone axis onto +Z and moves the base centre to the origin, so a transformed
        /// point's Z is its height above the base plane.
        /// </summary>
        private Matrix4 coneFaceGlobalToLocalPointTransform;
        private Matrix3 coneFaceGlobalToLocalVectorTransform;
        private Vector3 coneBaseCentre;
        private double coneBaseRadius;
        private double coneSlopeSine;
        /// <summary>
        /// Divider angles in radians, indexed like the slots and filled by
        /// InitialiseStripDividerAngles.
        /// </summary>
        private double[] stripDividerAngles;

        internal CurvedFaceTesselator()
        {
            curvedEdgeFacetPoints = new Dictionary<Edge, Pair<bool, List<Vector3>>>();
        }

        internal void TriangulateConeFace(Face curvedFace, List<Vector3> vertices, List<Vector3> normals, List<Vector2> textureCoords,
            List<int> triangleIndices)
        {
            Cone cone = (Cone)curvedFace.Surface;
            coneBaseCentre = cone.Centre;
            coneBaseRadius = cone.Radius;
            // Cone.Angle is in degrees; only its sine is kept, as the divisor that turns local
            // height into the texture V coordinate.
            coneSlopeSine = Math.Sin(cone.Angle * Math.PI / 180.0);
            coneFaceGlobalToLocalVectorTransform = cone.Axis.GetRotationTo(Vector3.ZAxis).GetRotationMatrix();
            coneFaceGlobalToLocalPointTransform = Matrix4.Identity;
            coneFaceGlobalToLocalPointTransform.Matrix3 = coneFaceGlobalToLocalVectorTransform;
            // The point transform rotates first and then subtracts the rotated centre, so R·p −
            // R·c maps the base centre to the origin.
            coneFaceGlobalToLocalPointTransform.Translation = -(coneFaceGlobalToLocalVectorTransform * coneBaseCentre);

            // Faces with more than two loops are rejected, while a face with no loops falls
            // through and adds nothing.
            if (curvedFace.LoopList.Count > 2)
            {
                throw new NotSupportedException($"Cone face has {curvedFace.LoopList.Count} loops");
            }

            bool isSimpleConeFace = false;
            Coedge topCircularCoedge = null;
            Coedge baseCircularCoedge = null;
            if (curvedFace.LoopList.Count == 2)
            {
                // With two loops, each must be a single arc; loop 0 is taken as the base and loop
                // 1 as the top, and because of && the second test runs only if the first succeeds.
                isSimpleConeFace = IsLoopCircle(curvedFace.LoopList[0], out baseCircularCoedge) && IsLoopCircle(curvedFace.LoopList[1], out topCircularCoedge);
            }
            else if (curvedFace.LoopList.Count == 1)
            {
                // With one loop, the first arc coedge becomes the base and the second becomes the
                // top; other curve types are skipped, and a loop with fewer than two arcs leaves
                // the face untriangulated.
                foreach (Coedge c in curvedFace.LoopList[0].CoedgeList)
                {
                    if (c.Edge.Curve is Arc)
                    {
                        if (baseCircularCoedge == null)
                        {
                            baseCircularCoedge = c;
                        }
                        else if (topCircularCoedge == null)
                        {
                            topCircularCoedge = c;
                            isSimpleConeFace = true;
                            break;
                        }
                    }
                }
            }

            // A face matching neither pattern returns without touching the output lists.
            if (isSimpleConeFace)
            {
                TriangulateSimpleConeFace(topCircularCoedge, baseCircularCoedge, vertices, normals, textureCoords, triangleIndices);
            }
        }

        /// <summary>
        /// Returns true only for a loop made of exactly one arc coedge; otherwise the out parameter
        /// is null.
        /// </summary>
        private static bool IsLoopCircle(Loop loop, out Coedge circularCoedge)
        {
            List<Coedge> coedges = loop.CoedgeList;
            if (coedges.Count == 1 && coedges[0].Edge.Curve is Arc)
            {
                circularCoedge = coedges[0];
                return true;
            }
            else
            {
                circularCoedge = null;
                return false;
            }
        }

        /// <summary>
        /// Vertex 2i is base point i and vertex 2i+1 is its paired top point, and each pair shares
        /// one texture U. Normals are added one per vertex, so the three per-vertex lists grow by
        /// the same 2 × base point count. Indices count from 0 rather than from the current length
        /// of vertices, so they address this face's vertices when the lists start empty.
        /// </summary>
        private void TriangulateSimpleConeFace(Coedge topCircularCoedge, Coedge baseCircularCoedge, List<Vector3> vertices, List<Vector3> normals,
            List<Vector2> textureCoords, List<int> triangleIndices)
        {
            List<Vector3> topPoints = topCircularCoedge.GetPiecewiseLinearCurve(DividerInterval).ToList();
            List<Vector3> basePoints = baseCircularCoedge.GetPiecewiseLinearCurve(DividerInterval).ToList();
            Vector3 normal = (baseCircularCoedge.Edge.Curve as Arc).Normal;

            // After this swap basePoints is the longer list, so every base point gets a partner
            // and some top points are reused; the coedge variables are not swapped.
            if (basePoints.Count < topPoints.Count)
            {
                MathHelper.Swap(ref basePoints, ref topPoints);
            }
            List<int> topTrianglePointIndices = new List<int>();
            double topPointIndex = 0;
            // This ratio is at most 1 and maps base index i to top index floor(i × ratio). For
            // example, 13 top and 25 base points give 0.52, so base points 0..24 pair with top
            // points 0, 0, 1, 1, 2, … 12.
            double dPointInterval = ((double)topPoints.Count) / basePoints.Count;
            for (int i = 0; i < basePoints.Count; i++)
            {
                topTrianglePointIndices.Add((int)topPointIndex);
                topPointIndex += dPointInterval;
            }

            Arc topArc = topCircularCoedge.Edge.Curve as Arc;
            Arc baseArc = baseCircularCoedge.Edge.Curve as Arc;
            bool sameRefAngleDirection = topArc.RefDirection == baseArc.RefDirection;
            bool sameCoedgeOrientation = topCircularCoedge.Orientation == baseCircularCoedge.Orientation;
            // When exactly one of the two tests holds, the mapping is reversed, so base point i
            // pairs with the top point chosen for base point n−1−i.
            if (sameRefAngleDirection != sameCoedgeOrientation)
            {
                topTrianglePointIndices.Reverse();
            }

            double previousTextureX = 0.0;
            for (int i = 0; i < basePoints.Count; ++i)
            {
                Vector3 basePointGlobal = basePoints[i];
                Vector3 topPointGlobal = topPoints[topTrianglePointIndices[i]];

                vertices.Add(basePointGlobal);
                vertices.Add(topPointGlobal);

                Vector3 basePointLocal = coneFaceGlobalToLocalPointTransform * basePointGlobal;
                Vector3 topPointLocal = coneFaceGlobalToLocalPointTransform * topPointGlobal;

                // Angle about the local axis, measured from +Y towards +X because of the Atan2(X,
                // Y) argument order.
                double textureX = Math.Atan2(basePointLocal.X, basePointLocal.Y);
                // Unwraps the angle so it differs from the previous one by at most π, which keeps
                // U continuous across the ±π seam. For example, previous 3.05 and new −3.10 differ
                // by −6.15, so 2π is added, giving about 3.18.
                while (textureX - previousTextureX < -Math.PI)
                {
                    textureX += 2 * Math.PI;
                }
                while (textureX - previousTextureX > Math.PI)
                {
                    textureX -= 2 * Math.PI;
                }
                // Multiplying by the base radius turns the angle into arc length along the base
                // circle, so U is in model units.
                double scaledTextureX = textureX * coneBaseRadius;
                // V is the point's height above the base divided by the slope sine; a cone Angle
                // of 0 makes it infinite or NaN.
                Vector2 baseTextureCoords = new Vector2(scaledTextureX, basePointLocal.Z / coneSlopeSine);
                Vector2 topTextureCoords = new Vector2(scaledTextureX, topPointLocal.Z / coneSlopeSine);

                textureCoords.Add(baseTextureCoords);
                textureCoords.Add(topTextureCoords);

                // Keeps the unwrapped value, so later points continue past ±π instead of jumping
                // back.
                previousTextureX = textureX;
            }

            int nPoints = basePoints.Count;
            // Builds nPoints − 1 quads joining pair i to pair i + 1, each made of the triangles
            // (base i, base i+1, top i) and (top i, base i+1, top i+1); the strip is open, and no
            // quad joins the last pair back to pair 0.
            for (int i = 0; i < nPoints - 1; ++i)
            {
                int iCurL = 2 * i;
                int iNextL = ((i + 1) % nPoints) * 2;
                
                triangleIndices.Add(iCurL);
                triangleIndices.Add(iNextL);
                triangleIndices.Add(iCurL + 1);

                triangleIndices.Add(iCurL + 1);
                triangleIndices.Add(iNextL);
                triangleIndices.Add(iNextL + 1);
            }

            Vector3 lastNormal = Vector3.Zero;
            // Each step of 6 indices is one quad, and the normal of its first triangle goes to
            // both vertices of pair i.
            for (int i = 0; i < triangleIndices.Count; i += 6)
            {
                lastNormal = CalcNormal(vertices[triangleIndices[i]], vertices[triangleIndices[i + 1]], vertices[triangleIndices[i + 2]]);
                normals.Add(lastNormal);
                normals.Add(lastNormal);
            }
            // The last pair has no quad of its own and reuses the final quad's normal; with a
            // single base point there are no quads, so both normals are zero.
            normals.Add(lastNormal);
            normals.Add(lastNormal);
        }

        /// <summary>
        /// Forms the two edge vectors leaving v1 and returns their product u * v, normalised.
        /// </summary>
        private Vector3 CalcNormal(Vector3 v1, Vector3 v2, Vector3 v3)
        {
            Vector3 u = v1 - v2;
            Vector3 v = v1 - v3;

            return (u * v).GetNormalizedCopy();
        }

        /// <summary>
        /// Uses an arc's Normal, or for an ellipse the product of its major and minor axis
        /// directions, and negates it when the coedge is not Forward. Any other curve type makes
        /// the ellipse cast null, and reading its members then throws.
        /// </summary>
        private static Vector3 GetCurvedCoedgeNormal(Coedge curvedCoedge)
        {
            Curve c = curvedCoedge.Edge.Curve;

            Vector3 normal;
            Arc arc = c as Arc;
            if (arc != null)
            {
                normal = arc.Normal;
            }
            else
            {
                Ellipse e = c as Ellipse;
                normal = e.MajorAxisDirection * e.MinorAxisDirection;
            }

            if (curvedCoedge.Orientation != Coedge.Direction.Forward)
            {
                return -normal;
            }

            return normal;
        }
        /// <summary>
        /// Each face vertex whose angle about the axis lies within VertexCloseToDividerTolerence of
        /// a divider is snapped to that divider. A divider with snapped vertices takes the midpoint
        /// of their smallest and largest angles; any other divider keeps its nominal angle in
        /// radians.
        /// </summary>
        private void InitialiseStripDividerAngles(Face coneFace)
        {
            stripDividerAngles = new double[NoOfDividerAngles];

            // These arrays have 25 entries to hold the intermediate index 24 (+π), which is folded
            // into slot 0 before any write, so the final loop reads only 0..23.
            bool[] stripDividerAngleInitialised = new bool[NoOfDividerAngles + 1];
            double?[] minDividerAngles = new double?[NoOfDividerAngles + 1];
            double?[] maxDividerAngles = new double?[NoOfDividerAngles + 1];

            for (int stripVertexIndex = 0; stripVertexIndex <= NoOfDividerAngles; ++stripVertexIndex)
            {
                stripDividerAngleInitialised[stripVertexIndex] = false;
                // Seed values are in degrees; the first vertex to reach a slot replaces them with
                // radians, and only initialised slots are read later.
                double angleDegrees = (stripVertexIndex - NoOfDividerAngles / 2) * DividerInterval;
                minDividerAngles[stripVertexIndex] = angleDegrees;
                maxDividerAngles[stripVertexIndex] = angleDegrees;
            }

            vertexOnDividers = new Dictionary<Vertex, int>();
            foreach (Vertex v in coneFace.VertexList)
            {
                Vector3 localCentre = coneFaceGlobalToLocalPointTransform * v.Position;

                // Unlike the texture code, this angle is measured from +X towards +Y and lies in
                // −π..π.
                double radians = Math.Atan2(localCentre.Y, localCentre.X);
                // DividerInterval is in degrees, so it is converted to radians for this rounding.
                int dividerIndex = (int)Math.Round(radians / (DividerInterval * Math.PI / 180.0));

                // Example: a vertex at 0.30 rad gives 0.30 / 0.2618 ≈ 1.15, which rounds to 1; the
                // gap of 0.038 is under tolerance, so the vertex joins slot 12 + 1 = 13.
                if (Math.Abs(radians - dividerIndex * (DividerInterval * Math.PI / 180.0)) < VertexCloseToDividerTolerence)
                {
                    int indexAsArrayIndex = NoOfDividerAngles / 2 + dividerIndex;

                    // Divider indices 12 (+π) and −12 (−π) are the same half-plane. +π is folded
                    // into slot 0 and its angle shifted by −2π so min and max stay on the −π side;
                    // for example, 3.10 becomes about −3.18.
                    if (indexAsArrayIndex == NoOfDividerAngles)
                    {
                        indexAsArrayIndex = 0;
                        radians -= 2 * Math.PI;
                    }

                    // The first vertex in a slot sets both bounds, and later vertices widen them.
                    if (stripDividerAngleInitialised[indexAsArrayIndex])
                    {
                        if (radians < minDividerAngles[indexAsArrayIndex])
                        {
                            minDividerAngles[indexAsArrayIndex] = radians;
                        }
                        if (radians > maxDividerAngles[indexAsArrayIndex])
                        {
                            maxDividerAngles[indexAsArrayIndex] = radians;
                        }
                    }
                    else
                    {
                        minDividerAngles[indexAsArrayIndex] = radians;
                        maxDividerAngles[indexAsArrayIndex] = radians;
                        stripDividerAngleInitialised[indexAsArrayIndex] = true;
                    }

                    vertexOnDividers[v] = indexAsArrayIndex;
                }
            }

            for (int i = 0; i < NoOfDividerAngles; ++i)
            {
                if (stripDividerAngleInitialised[i])
                {
                    // Example: vertices at 0.25 and 0.30 rad move slot 13 from 0.2618 to 0.275.
                    stripDividerAngles[i] = (minDividerAngles[i].Value + maxDividerAngles[i].Value) / 2;
                }
                else
                {
                    stripDividerAngles[i] = (i - NoOfDividerAngles / 2) * DividerInterval * Math.PI / 180.0;
                }
            }
        }

        /// <summary>
        /// Intersects one arc or ellipse edge with the divider half-planes from startDividerIndex
        /// to endDividerIndex inclusive, stepping by indexIncrement, and returns the hits in the
        /// cone's local frame. A divider whose plane misses the curve adds no point, so the list
        /// can be shorter than the run of dividers.
        /// </summary>
        private List<Vector3> ConstructFacetedEdgePoints(Curve edgeCurve, int startDividerIndex, int endDividerIndex, int indexIncrement)
        {
            Vector3 localMajorAxis;
            double majorAxisRadius;
            double minorAxisRadius;
            Vector3 ellipseCentreGlobal;
            Vector3 globalMajorAxis;
            Vector3 globalMinorAxis;

            // An arc is treated as an ellipse with equal radii, with its minor axis taken as
            // RefDirection * Normal.
            Arc arc = edgeCurve as Arc;
            if (arc != null)
            {
                ellipseCentreGlobal = arc.Centre;
                globalMajorAxis = arc.RefDirection;
                globalMinorAxis = globalMajorAxis * arc.Normal;
                majorAxisRadius = arc.Radius;
                minorAxisRadius = majorAxisRadius;
            }
            else
            {
                Ellipse ellipse = edgeCurve as Ellipse;
                ellipseCentreGlobal = ellipse.Centre;
                globalMajorAxis = ellipse.MajorAxisDirection;
                globalMinorAxis = ellipse.MinorAxisDirection;
                majorAxisRadius = ellipse.MajorAxisRadius;
                minorAxisRadius = ellipse.MinorAxisRadius;
            }

            double majorAxisRadius2 = majorAxisRadius * majorAxisRadius;
            double minorAxisRadius2 = minorAxisRadius * minorAxisRadius;


            // The curve is P = C + x·M + y·N with x²/Ra² + y²/Rb² = 1, where C, M and N are the
            // local centre and axes and Ra and Rb are the major and minor radii.
            Vector3 ellipseCentreLocal = coneFaceGlobalToLocalPointTransform * ellipseCentreGlobal;
            Vector3 localMinorAxis = coneFaceGlobalToLocalVectorTransform * globalMinorAxis;
            localMajorAxis = coneFaceGlobalToLocalVectorTransform * globalMajorAxis;

            List<Vector3> facetPoints = new List<Vector3>();
            int dividerIndex = startDividerIndex;
            bool doit = true;
            // doit is set before the body runs, so the end divider is processed and then the loop
            // stops; when start equals end, only one divider is processed.
            while (doit)
            {
                doit = dividerIndex != endDividerIndex;
                double dividerAngle = stripDividerAngles[dividerIndex];
                double dividerCosAngle = Math.Cos(dividerAngle);
                double dividerSinAngle = Math.Sin(dividerAngle);
                // localLine is perpendicular to the divider direction (cos θ, sin θ, 0) and to Z,
                // so with a, b and c as the % products below, the plane condition on P becomes a·x
                // + b·y + c = 0.
                Vector3 localLine = new Vector3(-dividerSinAngle, dividerCosAngle, 0);

                double a = localLine % localMajorAxis;
                double b = localLine % localMinorAxis;
                double c = localLine % ellipseCentreLocal;

                double quadraticX0 = 0.0;
                double quadraticX1 = 0.0;
                double quadraticY0 = 0.0;
                double quadraticY1 = 0.0;
                bool hasIntersection = true;
                // Solving for y and substituting into the ellipse equation gives (b²Rb² + a²Ra²)x²
                // + 2acRa²·x + Ra²(c² − b²Rb²) = 0. The code keeps half the linear coefficient, so
                // the roots are (−halfB ± √(halfB² − A·C)) / A, and a negative discriminant means
                // the plane misses the curve.
                if (Math.Abs(b) > 1e-6)
                {
                    double bb = b * b;
                    double bbMinorAxisRadius2 = bb * minorAxisRadius2;
                    double aaMajorAxisRadius2 = a * a * majorAxisRadius2;

                    double quadraticA = bbMinorAxisRadius2 + aaMajorAxisRadius2;
                    double halfQuadraticB = a * c * majorAxisRadius2;
                    double quadraticC = majorAxisRadius2 * (c * c - bbMinorAxisRadius2);

                    double halfQuadraticBSquared = halfQuadraticB * halfQuadraticB;
                    double quadraticAcSquared = quadraticA * quadraticC;
                    double discriminant = halfQuadraticBSquared - quadraticAcSquared;

                    if (Math.Abs(quadraticA) > 1e-6 && discriminant >= 0)
                    {
                        double d = Math.Sqrt(discriminant);
                        quadraticX0 = (-halfQuadraticB + d) / quadraticA;
                        quadraticX1 = (-halfQuadraticB - d) / quadraticA;
                        quadraticY0 = (-a * quadraticX0 - c) / b;
                        quadraticY1 = (-a * quadraticX1 - c) / b;
                    }
                    else
                    {
                        hasIntersection = false;
                    }
                }
                else
                {
                    // With b near zero the plane fixes x = −c / a, and the ellipse equation gives
                    // y = ±Rb·√(1 − x²/Ra²).
                    quadraticX0 = -c / a;
                    quadraticX1 = quadraticX0;
                    double quadraticYSquared = minorAxisRadius2 * (1.0 - quadraticX0 * quadraticX0 / majorAxisRadius2);

                    if (quadraticYSquared >= 0)
                    {
                        quadraticY0 = Math.Sqrt(quadraticYSquared);
                        quadraticY1 = -quadraticY0;
                    }
                    else
                    {
                        hasIntersection = false;
                    }
                }

                if (hasIntersection)
                {
                    Vector3 facetPoint0 = ellipseCentreLocal + quadraticX0 * localMajorAxis + quadraticY0 * localMinorAxis;
                    Vector3 facetPoint1 = ellipseCentreLocal + quadraticX1 * localMajorAxis + quadraticY1 * localMinorAxis;

                    // The plane through the axis holds both the divider half-plane and its
                    // opposite; the root whose % with (cos θ, sin θ, 0) is not negative lies on
                    // the divider's side, and otherwise the other root is used.
                    Vector3 localCandidate = new Vector3(dividerCosAngle, dividerSinAngle, 0);
                    if (localCandidate % facetPoint0 >= 0)
                    {
                        facetPoints.Add(facetPoint0);
                    }
                    else
                    {
                        facetPoints.Add(facetPoint1);
                    }
                }

                // Wrapping handles steps of +1 and −1; for example, start 22, end 1 and increment
                // +1 visit 22, 23, 0, 1.
                dividerIndex += indexIncrement;
                if (dividerIndex == NoOfDividerAngles)
                {
                    dividerIndex = 0;
                }
                else if (dividerIndex == -1)
                {
                    dividerIndex = NoOfDividerAngles - 1;
                }
            }

            return facetPoints;
        }
    }
}

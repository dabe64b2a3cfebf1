/*
 * Builds automatic dimension lines for selected solid faces. Faces are kept in a list together
 * with their owning entity: AddEntity and ToggleFace fill the list, and RemoveEntity and
 * ToggleFace take faces out. PerformMeasurements rebuilds the Measurement_Group from scratch. For
 * each face it measures the outer-loop edges, the distance from each circular hole centre to the
 * outline along two in-face axes, and the centre-to-centre gaps between holes that line up in the
 * face plane. Hole positions come from CalculateMeasurementHolesOnFace and are shared by the edge
 * and gap steps, and RemoveDuplicates thins repeated lines before they are added. Camera should be
 * set before PerformMeasurements, since every new measurement receives it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.Boolean2D;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using System.Drawing;
using TALLENEX.Shared.Graphics3D;
using Plane = TALLENEX.Shared.Geometry.Plane;
using SolidPlane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls.Measurements
{
    public class AutoMeasureTool
    {
        /// <summary>
        /// Output of PerformMeasurements; its list is cleared and refilled on each run, so the
        /// Measurements property always exposes the latest set.
        /// </summary>
        private Measurement_Group measurements;
        /// <summary>
        /// Planes recorded during one PerformMeasurements run. ContainsPlane consults it, so a
        /// later face whose plane key matches an earlier one skips its outline measurements. It is
        /// cleared at the start of every run.
        /// </summary>
        private List<Plane> measuredplanes;
        /// <summary>
        /// Handed to every measurement created; null until Camera is assigned.
        /// </summary>
        private CameraSetup camera;
        /// <summary>
        /// Selected faces in world coordinates, each paired with the entity it came from, whose
        /// InstanceID tags the measurements built from that face.
        /// </summary>
        private List<Pair<Face, Entity>> selectedfaces;

        /// <summary>
        /// Starts with an empty selection, an empty group and no recorded planes; the camera stays
        /// unset.
        /// </summary>
        public AutoMeasureTool()
        {
            selectedfaces = new List<Pair<Face, Entity>>();
            measurements = new Measurement_Group();
            measuredplanes = new List<Plane>();
        }

        /// <summary>
        /// Adds every face of the entity's body after transforming it into world space.
        /// </summary>
        public void AddEntity(Entity ent)
        {
            AddEntityFaces(ent);
        }

        /// <summary>
        /// Removal matches by geometry rather than by object: the body is extracted and transformed
        /// exactly as AddEntity does, and each face is looked up with FindFace. If the transform
        /// differed from the one used when adding, no stored face would match.
        /// </summary>
        public void RemoveEntity(Entity ent)
        {
            BrepSolid extracted = ent.Body.ExtractBrepSolid();
            extracted.Transform(ent.ParentModel.ModelTransform * ent.EntityTransform);

            foreach (Lump l in extracted.LumpList)
            {
                foreach (Face f in l.FaceList)
                {
                    Pair<Face, Entity> found;
                    bool result = FindFace(f, out found);
                    if (result)
                    {
                        selectedfaces.Remove(found);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the face when no geometrically equal face is held and returns true; otherwise it
        /// removes the held match and returns false. FindFace compares exact positions, so the face
        /// only matches stored faces given in the same coordinates.
        /// </summary>
        public bool ToggleFace(Face face, Entity ent)
        {
            Pair<Face, Entity> found;
            if (!FindFace(face, out found))
            {
                selectedfaces.Add(new Pair<Face, Entity>(face, ent));
                return true;
            }
            else
            {
                selectedfaces.Remove(found);
                return false;
            }
        }

        /// <summary>
        /// Scans stored faces newest first. A candidate needs the same loop count, the same vertex
        /// count and an exactly equal normal. Vertices are then compared index by index, and the
        /// first index whose X, Y and Z are exactly equal ends the search with that candidate. No
        /// tolerance is applied. When nothing matches, outface is a pair of nulls.
        /// </summary>
        private bool FindFace(Face face, out Pair<Face, Entity> outface)
        {
            int vertexlength = face.VertexList.Count();
            int looplength = face.LoopList.Count;
            Vector3 norm = face.CalculateNormal();

            for (int i = selectedfaces.Count - 1; i > -1; i--)
            {
                if (selectedfaces[i].First.LoopList.Count == looplength)
                {
                    if (selectedfaces[i].First.VertexList.Count() == vertexlength)
                    {
                        if (selectedfaces[i].First.CalculateNormal() == norm)
                        {
                            for (int j = 0; j < face.VertexList.Count(); j++)
                            {
                                Vertex selectedvertex = selectedfaces[i].First.VertexList.ElementAt(j);
                                Vertex sameface = face.VertexList.ElementAt(j);
                                if (selectedvertex.Position.X == sameface.Position.X && selectedvertex.Position.Y == sameface.Position.Y && selectedvertex.Position.Z == sameface.Position.Z)
                                {
                                    outface = selectedfaces[i];
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            outface = new Pair<Face, Entity>(null, null);
            return false;
        }

        /// <summary>
        /// Adds each world-space face unless that same Face object is already stored; this check is
        /// by reference, unlike FindFace.
        /// </summary>
        private void AddEntityFaces(Entity ent)
        {
            BrepSolid extracted = ent.Body.ExtractBrepSolid();
            extracted.Transform(ent.ParentModel.ModelTransform * ent.EntityTransform);

            foreach (Lump l in extracted.LumpList)
            {
                foreach (Face f in l.FaceList)
                {
                    if (selectedfaces.Where(x => x.First == f).FirstOrDefault().First == null)
                    {
                        selectedfaces.Add(new Pair<Face, Entity>(f, ent));
                    }
                }
            }
        }

        public Measurement_Group Measurements
        {
            get { return measurements; }
        }

        public CameraSetup Camera
        {
            set { camera = value; }
            get { return camera; }
        }

        /// <summary>
        /// Discards earlier results and recorded planes first, so repeated calls rebuild the set
        /// rather than accumulate it.
        /// </summary>
        public void PerformMeasurements()
        {
            measurements.Measurements.Clear();
            measuredplanes.Clear();

            foreach (Pair<Face, Entity> pair in selectedfaces)
            {
                List<Measurement_Base> newmeasurements = new List<Measurement_Base>();

                // Holes appear in the order of their inner loops, which lets sidecount below index
                // into this list.
                var holes = CalculateMeasurementHolesOnFace(pair.First);

                // Index of the current hole in holes; it is incremented before use, so the first
                // hole gets 0.
                int sidecount = -1;

                // Position in LoopList; 0 is the outer loop.
                int loopcount = 0;

                // Built from the face normal and the edge vector, so this direction lies in the
                // face, perpendicular to the first edge. CrossProduct(a, b)
                // is a × b.
                var direction1 = CrossProduct(pair.First.CalculateNormal(), pair.First.LoopList[0].CoedgeList[0].Edge.EndVertex.Position - pair.First.LoopList[0].CoedgeList[0].Edge.StartVertex.Position);

                // Unit direction of the first outer edge. Together with direction1 it gives two
                // perpendicular in-face axes for measuring hole centres to the outline. Example:
                // with normal (0,0,1) and a first edge along (1,0,0), direction2 is (1,0,0) and
                // direction1 is (0,0,1)×(1,0,0) = (0,1,0).
                Vector3 direction2 = pair.First.LoopList[0].CoedgeList[0].Edge.EndVertex.Position - pair.First.LoopList[0].CoedgeList[0].Edge.StartVertex.Position;

                direction2.Normalize();
                direction1.Normalize();

                Box box = pair.First.GetBoundingBox();

                foreach (Loop loop in pair.First.LoopList)
                {
                    // Per-loop normal; only the outline edge measurements use it.
                    Vector3 normal1 = pair.First.CalculateNormal(loopcount);

                    if (loopcount == 0)
                    {
                        // A single-coedge outer loop, such as one closed curve, produces no
                        // outline measurements.
                        if (loop.CoedgeList.Count != 1)
                        {
                            // The plane key is the face normal with the bounding-box diagonal
                            // length as its distance. Two faces therefore count as the same plane
                            // when their normals are parallel and their diagonals are exactly
                            // equal in length.
                            Vector3 normal = pair.First.CalculateNormal();
                            Vector3 dim = box.MaxPoint - box.MinPoint;
                            Plane measureplane = new Plane(normal, dim.Length());
                            // break leaves the loop over LoopList entirely, so this face also gets
                            // no hole-to-edge lines; MeasureHoleGaps still runs for it below.
                            if (ContainsPlane(measureplane))
                                break;
                            else
                            {
                                foreach (Coedge coedge in loop.CoedgeList)
                                {
                                    Measurement_Base newmeasure = new Measurement_Base(Measurement_Base.MeasurementType.MEASURE_LINE, normal1);
                                    newmeasure.AddPoint(coedge.StartVertex.Position);
                                    newmeasure.AddPoint(coedge.EndVertex.Position);
                                    newmeasure.CameraSettings = camera;
                                    newmeasure.Calculate();
                                    newmeasure.DisplayRange = 50;
                                    newmeasure.AddEntityIDToList(pair.Second.InstanceID);
                                    // An edge is skipped when a measurement of exactly the same
                                    // length is already in the group. The group holds only earlier
                                    // faces' results, because this face's lines are added after
                                    // the loop.
                                    if (measurements.Measurements.Where(x => x.Length == newmeasure.Length).FirstOrDefault() == null)
                                    {
                                        newmeasurements.Add(newmeasure);
                                    }
                                }

                                measuredplanes.Add(measureplane);
                            }
                        }
                    }
                    else if (loop.CoedgeList.Count == 1 && pair.First.LoopList[0].CoedgeList.Count != 1 && loop.CoedgeList[0].Edge.IsCurved == true)
                    {
                        // Reached only for an inner loop made of one curved edge on a face whose
                        // outer loop has more than one edge. This is the same kind of loop that
                        // CalculateMeasurementHolesOnFace records, which keeps sidecount aligned
                        // with holes.
                        Arc arc = loop.CoedgeList[0].Edge.Curve as Arc;

                        // Records the hole's plane as well, although ContainsPlane is only
                        // consulted for outer loops.
                        measuredplanes.Add(new Plane(arc.Centre, pair.First.CalculateNormal()));

                        Measurement_Base newmeasure;
                        sidecount++;

                        // opening close to inside corner
                        Vector3 endpos1 = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                        // opening close to outside corner
                        Vector3 endpos2 = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

                        // For each outer edge, finds where the line from the hole centre along
                        // direction1 (endpos1) or direction2 (endpos2) meets that edge. For each
                        // direction it keeps the hit closest to the centre that lies within the
                        // edge length and is not blocked by another hole.
                        foreach (Coedge coedge in pair.First.LoopList[0].CoedgeList)
                        {
                            Vector3 edgedirection = coedge.Edge.EndVertex.Position - coedge.Edge.StartVertex.Position;
                            edgedirection.Normalize();
                            Ray closedirection1 = new Ray(coedge.Edge.StartVertex.Position, edgedirection);

                            // Normal of the plane that contains the edge and stands perpendicular
                            // to the face, built from the two edge ends and a point lifted off the
                            // edge along the face normal.
                            Vector3 closedirectionnormal = Functions.CalculateNormal(new List<Vector3>() { coedge.Edge.StartVertex.Position, coedge.Edge.EndVertex.Position, coedge.Edge.EndVertex.Position + pair.First.CalculateNormal() });
                            closedirectionnormal.Normalize();
                            Plane closedirectionplane = new Plane(closedirectionnormal, closedirection1.Position);

                            Vector3 intersection;
                            double distance1, distance2;

                            Ray centretoheight = new Ray(arc.Centre, direction1);
                            Ray centretowidth = new Ray(arc.Centre, direction2);

                            bool works = closedirectionplane.GetIntersection(centretoheight, out intersection, out distance1);
                            bool works2 = closedirectionplane.GetIntersection(centretowidth, out intersection, out distance2);

                            // When both centre rays hit this edge's plane, only the nearer one is
                            // kept, so each edge feeds at most one of endpos1 and endpos2.
                            if (works && works2)
                            {
                                if (distance1 < distance2)
                                {
                                    works2 = false;
                                }
                                else
                                {
                                    works = false;
                                }
                            }

                            if (works)
                            {
                                Vector3 intersectionpoint;
                                // The point on the edge ray closest to the centre ray is taken as
                                // the crossing point.
                                bool works3 = closedirection1.GetClosestPointOnRay(centretoheight, out intersectionpoint);
                                if (works3)
                                {
                                    // Accepts the point only when it is closer to the edge start
                                    // than the edge is long.
                                    if ((coedge.Edge.StartVertex.Position - coedge.Edge.EndVertex.Position).Length() > (coedge.Edge.StartVertex.Position - intersectionpoint).Length())
                                    {
                                        // Keeps the hit nearest the hole centre; the MaxValue
                                        // starting point loses to any real hit.
                                        if ((intersectionpoint - arc.Centre).Length() < (endpos1 - arc.Centre).Length())
                                        {
                                            // check for inside corner collision
                                            if (!CollidesWithHole(holes, sidecount, intersectionpoint, new SolidPlane(pair.First.GetBoundingBox().Centre, pair.First.CalculateNormal())))
                                            {
                                                endpos1 = intersectionpoint;
                                            }
                                        }
                                    }
                                }
                            }

                            if (works2)
                            {
                                Vector3 intersectionpoint;
                                bool works3 = closedirection1.GetClosestPointOnRay(centretowidth, out intersectionpoint);
                                if (works3)
                                {
                                    // Same tests as for endpos1, using the direction2 ray.
                                    if ((coedge.Edge.StartVertex.Position - coedge.Edge.EndVertex.Position).Length() > (coedge.Edge.StartVertex.Position - intersectionpoint).Length())
                                    {
                                        if ((intersectionpoint - arc.Centre).Length() < (endpos2 - arc.Centre).Length())
                                        {
                                            // check for inside corner collision
                                            if (!CollidesWithHole(holes, sidecount, intersectionpoint, new SolidPlane(pair.First.GetBoundingBox().Centre, pair.First.CalculateNormal())))
                                            {
                                                endpos2 = intersectionpoint;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A component still at MaxValue means no edge qualified, so no line is
                        // made for that direction. Each line runs from the edge point to the hole
                        // centre with DisplayRange 0, unlike the 50 used for outline edges.
                        if (endpos1.X != float.MaxValue)
                        {
                            Vector3 direction = endpos1 - arc.Centre;
                            newmeasure = new Measurement_Base(Measurement_Base.MeasurementType.MEASURE_LINE, camera);
                            newmeasure.AddPoint(endpos1);
                            direction.Normalize();
                            newmeasure.AddPoint(arc.Centre);
                            newmeasure.Calculate();
                            newmeasure.DisplayRange = 0;
                            newmeasure.AddEntityIDToList(pair.Second.InstanceID);
                            newmeasurements.Add(newmeasure);
                        }

                        if (endpos2.X != float.MaxValue)
                        {
                            newmeasure = new Measurement_Base(Measurement_Base.MeasurementType.MEASURE_LINE, camera);
                            newmeasure.AddPoint(endpos2);
                            Vector3 direction = endpos2 - arc.Centre;
                            direction.Normalize();
                            newmeasure.AddPoint(arc.Centre);
                            newmeasure.Calculate();
                            newmeasure.DisplayRange = 0;
                            newmeasure.AddEntityIDToList(pair.Second.InstanceID);
                            newmeasurements.Add(newmeasure);
                        }
                    }

                    loopcount++;
                }

                // Face plane through the bounding-box centre. It flattens points into 2D
                // parameters for the duplicate and gap checks.
                SolidPlane plane = new SolidPlane(pair.First.GetBoundingBox().Centre, pair.First.CalculateNormal());

                // Duplicates are compared only within this face; lines from other faces are not
                // considered.
                newmeasurements = RemoveDuplicates(newmeasurements, plane, 0.01);

                foreach (Measurement_Base meas in newmeasurements)
                {
                    meas.Colour = Color.Red;
                    measurements.Measurements.Add(meas);
                }

                // Hole gaps use an alignment tolerance of 0.5 in plane parameters.
                MeasureHoleGaps
                (plane,
                holes, 0.5, pair.Second);
            }
        }

        /// <summary>
        /// Adds centre-to-centre lines between hole pairs that are aligned, within tolerance, along
        /// the X or Y parameter axis of the plane, unless a third hole's circle lies between them.
        /// Each pair is tried in both orders, so the same gap is produced twice and left for
        /// RemoveDuplicates to thin.
        /// </summary>
        private void MeasureHoleGaps(SolidPlane plane, List<Pair<Vector3, double>> holes, double tolerance, Entity ent)
        {
            Measurement_Base newmeasurement;
            List<Measurement_Base> horizpositive = new List<Measurement_Base>();
            List<Measurement_Base> verticalpositive = new List<Measurement_Base>();
            List<Vector2> norms = new List<Vector2>();

            foreach (Pair<Vector3, double> hole in holes)
            {
                // Projected 2D centres; norms[k] belongs to holes[k].
                norms.Add(plane.NearParameters(hole.First));
            }


            for (int i = 0; i < holes.Count; i++)
            {
                for (int j = 0; j < holes.Count; j++)
                {
                    if (j != i)
                    {
                        // direction points from j to i, and invdir is the unit vector from i
                        // toward j.
                        Vector2 direction = norms[i] - norms[j];
                        Vector2 invdir = norms[j] - norms[i];
                        invdir.Normalize();



                        // horizontal
                        if (direction.X != 0)
                        {
                            // Horizontal means the Y offset is under tolerance. Example with
                            // tolerance 0.5: centres (0,0) and (10,0.3) with i=1 and j=0 give
                            // direction (10,0.3). That passes here but fails the vertical test,
                            // since 10 is not under 0.5.
                            if (direction.Y < tolerance && direction.Y > -tolerance)
                            {
                                // need to check circles for collision
                                bool collides = false;
                                // A third hole blocks the pair when its circle meets the line from
                                // i toward j at a first intersection point closer to i than j is.
                                for (int k = 0; k < holes.Count; k++)
                                {
                                    if ((k != i) && (k != j))
                                    {
                                        Circle2 circle = new Circle2(norms[k], holes[k].Second);
                                        Line2 line = new Line2(norms[i], invdir);
                                        Vector2[] points = circle.IntersectionWith(line);

                                        if (points.Count() > 0)
                                        {
                                            Vector2 dist = points[0] - norms[i];
                                            if (dist.Length() < direction.Length())
                                            {
                                                collides = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!collides)
                                { 
                                    newmeasurement = new Measurement_Base(Measurement_Base.MeasurementType.MEASURE_LINE, camera);
                                    // The endpoints are the 3D hole centres, not the projected
                                    // ones.
                                    newmeasurement.AddPoint(holes[i].First);
                                    newmeasurement.AddPoint(holes[j].First);
                                    newmeasurement.Calculate();
                                    newmeasurement.DisplayRange = 0;
                                    newmeasurement.AddEntityIDToList(ent.InstanceID);
                                    horizpositive.Add(newmeasurement);
                                }
                            }
                        }
                        // vertical
                        if (direction.Y != 0)
                        {
                            // Mirror of the horizontal test with X and Y swapped; a pair offset by
                            // less than tolerance on both axes, but not zero on either, passes
                            // both tests.
                            if (direction.X < tolerance && direction.X > -tolerance)
                            {
                                // need to check circles for collision
                                bool collides = false;
                                for (int k = 0; k < holes.Count; k++)
                                {
                                    if ((k != i) && (k != j))
                                    {
                                        Circle2 circle = new Circle2(norms[k], holes[k].Second);
                                        Line2 line = new Line2(norms[i], invdir);
                                        Vector2[] points = circle.IntersectionWith(line);

                                        if (points.Count() > 0)
                                        {
                                            Vector2 dist = points[0] - norms[i];
                                            if (dist.Length() < direction.Length())
                                            {
                                                collides = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!collides)
                                {
                                    newmeasurement = new Measurement_Base(Measurement_Base.MeasurementType.MEASURE_LINE, camera);
                                    newmeasurement.AddPoint(holes[i].First);
                                    newmeasurement.AddPoint(holes[j].First);
                                    newmeasurement.Calculate();
                                    newmeasurement.DisplayRange = 0;
                                    newmeasurement.AddEntityIDToList(ent.InstanceID);
                                    verticalpositive.Add(newmeasurement);
                                }
                            }
                        }
                    }
                }
            }

            // The horizontal and vertical lists are de-duplicated separately, then added in red.
            horizpositive = RemoveDuplicates(horizpositive, plane, 0.01);

            foreach (Measurement_Base measure in horizpositive)
            {
                measure.Colour = Color.Red;
                measurements.Measurements.Add(measure);
            }

            verticalpositive = RemoveDuplicates(verticalpositive, plane, 0.01);

            foreach (Measurement_Base measure in verticalpositive)
            {
                measure.Colour = Color.Red;
                measurements.Measurements.Add(measure);
            }
        }

        /// <summary>
        /// Keeps a measurement only if no earlier input entry looks the same: a parallel direction
        /// in plane parameters, a length within tolerance, and either the earlier start or the
        /// earlier end sharing exactly an X or a Y parameter with this start. Earlier entries count
        /// whether or not they were kept. The parameter named measurements hides the field, so the
        /// group is not touched here.
        /// </summary>
        private List<Measurement_Base> RemoveDuplicates(List<Measurement_Base> measurements, SolidPlane plane, double tolerance = 0.01)
        {
            List<Measurement_Base> newmeasurements = new List<Measurement_Base>();

            for (int i = 0; i < measurements.Count(); i++)
            {
                bool matched = false;
                Vector2 dir = plane.NearParameters(measurements[i].Points[1]) - plane.NearParameters(measurements[i].Points[0]);
                for (int j = i - 1; j > -1; j--)
                {
                    if ((plane.NearParameters(measurements[j].Points[1]) - plane.NearParameters(measurements[j].Points[0])).IsParallel(dir))
                        if (measurements[j].Length - measurements[i].Length < tolerance && measurements[j].Length - measurements[i].Length > -tolerance)
                        {
                            // start point tolerance
                            Vector2 diff = plane.NearParameters(measurements[j].Points[0]) - plane.NearParameters(measurements[i].Points[0]);
                            // Uses exact zeros, not tolerance: an offset of (0, 3) matches while
                            // (0.001, 3) does not. Example: a gap A to B followed by B to A of
                            // equal length drops the second, because the earlier end B minus this
                            // start B is zero, provided IsParallel accepts the reversed direction.
                            if (diff.X == 0 || diff.Y == 0)
                                matched = true;
                            // end point tolerance
                            diff = plane.NearParameters(measurements[j].Points[1]) - plane.NearParameters(measurements[i].Points[0]);
                            if (diff.X == 0 || diff.Y == 0)
                                matched = true;
                        }
                }

                if (!matched)
                    newmeasurements.Add(measurements[i]);
            }

            return newmeasurements;
        }

        /// <summary>
        /// Tests whether the straight path in the face plane from hole usehole's centre to
        /// destination is crossed by another hole's circle. It returns true when any intersection
        /// of that line with another circle lies nearer to destination than the hole centre does.
        /// usehole must be a valid index into holes.
        /// </summary>
        private bool CollidesWithHole(List<Pair<Vector3, double>> holes, int usehole, Vector3 destination, SolidPlane plane)
        {
            List<Vector2> holepoints = new List<Vector2>();

            foreach (Pair<Vector3, double> hole in holes)
            {
                holepoints.Add(plane.NearParameters(hole.First));
            }

            Vector2 destinationpoint = plane.NearParameters(destination);

            Vector2 direction = destinationpoint - holepoints[usehole];
            direction.Normalize();

            for (int i = 0; i < holes.Count; i++)
            {
                if (i == usehole)
                    continue;

                Circle2 circle = new Circle2(holepoints[i], holes[i].Second);
                Line2 line = new Line2(holepoints[usehole], direction);
                Vector2[] points = circle.IntersectionWith(line);

                if (points.Count() > 0)
                {
                    for (int j = 0; j < points.Count(); j++)
                    {
                        if ((points[j] - destinationpoint).Length() < (holepoints[usehole] - destinationpoint).Length())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Example: (1,0,0) and (0,1,0) give (0,0,1).
        /// </summary>
        private Vector3 CrossProduct(Vector3 one, Vector3 two)
        {
            double xValue = ((one.Y) * (two.Z)) - ((two.Y) * (one.Z));
            double yValue = ((one.Z) * (two.X)) - ((two.Z) * (one.X));
            double zValue = ((one.X) * (two.Y)) - ((two.X) * (one.Y));

            return new Vector3(xValue, yValue, zValue);
        }

        /// <summary>
        /// Matches on parallel normals and an exactly equal Distance, with no tolerance on the
        /// distance.
        /// </summary>
        public bool ContainsPlane(Plane plane)
        {
            foreach (Plane p in measuredplanes)
            {
                if (plane.Normal.IsParallel(p.Normal) && plane.Distance == p.Distance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// returns the location and size of holes in a face, starting with first hole as index 0.
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>

        private List<Pair<Vector3, double>> CalculateMeasurementHolesOnFace(Face face)
        {
            // The outer loop (counter 0) is skipped. An inner loop counts as a hole only when it
            // has exactly one coedge and that edge is curved, and the arc centre and radius are
            // recorded for it.
            List<Pair<Vector3, double>> holes = new List<Pair<Vector3, double>>();

            int counter = 0;
            foreach (Loop loop in face.LoopList)
            {
                if (counter != 0)
                {
                    if (loop.CoedgeList.Count == 1 && face.LoopList[0].CoedgeList.Count != 0)
                    {
                        Arc arc = loop.CoedgeList[0].Edge.Curve as Arc;
                        if (loop.CoedgeList[0].Edge.IsCurved == true)
                            holes.Add(new Pair<Vector3, double>(arc.Centre, arc.Radius));
                    }
                }
                counter++;
            }

            return holes;
        }
    }
}

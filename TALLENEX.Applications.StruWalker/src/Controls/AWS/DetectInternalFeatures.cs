/*
 * Finds holes and slots in a B-rep solid by examining the inner loops of each face. BrepFeatures
 * passes every face to FaceFeatures. FaceFeatures skips loops with non-negative area. For each
 * remaining loop it looks across every coedge to the neighbouring face to spot countersink cones,
 * then hands the loop to IdentifySlots. IdentifySlots picks a slot kind from the loop's coedge
 * count and curve types and asks one of the Get...SlotValues helpers to measure it; those helpers
 * use the Validate... methods to confirm that opposite sides match within TOLD3. The class keeps
 * no state between calls apart from that constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using TALLENEX.Applications.StruWalker.Controls.AwsExport;


namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
    public class DetectInternalFeatures
    {
        /// <summary>
        /// Tolerance used when comparing lengths and radii in the slot checks, and when deciding
        /// that a four-line slot is square.
        /// </summary>
        private const double TOLD3 = 1e-3;

        public DetectInternalFeatures()
        {
        }

        /// <summary>
        /// Returns an empty list for a null solid; otherwise it returns the features of each face
        /// in FaceList order, with no de-duplication across faces.
        /// </summary>
        public List<Hole> BrepFeatures(BrepSolid brep)
        {
            var list = new List<Hole>();
            if (brep != null)
            {
                foreach (var face in brep.FaceList)
                {
                    list.AddRange(FaceFeatures(face));
                }
            }
            return list;
        }

        public List<Hole> FaceFeatures(Face face)
        {
            var listOfFeatures = new List<Hole>();

            if (face == null)
            {
                return listOfFeatures;
            }


            // Holds the partner loop of every coedge seen on any inner loop of this face and is
            // never cleared, so its Count grows across loops; Count is 1 only while the first such
            // coedge is handled.
            var frictionFrontCoedges = new List<Loop>();
            // Limits each qualifying cone face to one hole per call, even when several coedges of
            // one or more inner loops border it.
            var countersunkFaces = new HashSet<Face>();

            foreach (var loop in face.LoopList)
            {
                var loopAreaA = loop.GetArea();
               

                // Inner most loop
                if (loopAreaA >= 0) // don't want this for outside loops (loop is CCW unlike the cones which are CW)
                {
                    continue;
                }

                foreach (var coedge in loop.CoedgeList)
                {
                    // The partner coedge belongs to the face on the other side of the shared edge,
                    // which is where a countersink cone is looked for.
                    var partnerCoedge = coedge.PartnerCoedge;
                    var partnerLoop = partnerCoedge.ParentLoop;

                    

                    if (loopAreaA < 0)
                    {
                        frictionFrontCoedges.Add(partnerLoop);
                        var partnerFace = coedge.PartnerCoedge.ParentLoop.ParentFace;

                        if (frictionFrontCoedges.Count > 0)
                        {
                            // A countersink is a cone face whose Angle is within 1 of -90 and
                            // which has exactly two loops. Each such cone adds one hole, however
                            // many coedges border it.
                            if (partnerFace.Surface is Cone cone && MathHelper.ToleranceEqual(cone.Angle, -90.0, 1.0) &&
                                partnerFace.LoopList.Count == 2 && countersunkFaces.Add(partnerFace))
                            {
                                // Both branches build the same hole: a countersunk type at the
                                // cone centre, with a size of twice the cone Radius taken through
                                // Length and back to double. For a cone of Radius 6 that value is
                                // 12.
                                if (frictionFrontCoedges.Count == 1) // hole one side - with one face / one hole punch in AWP
                                {
                                    var innerRadiusMm1 = (Length)(2 * cone.Radius);
                                    var feature = new Hole(Hole.HoleType.Countersunk, cone.Centre,
                                        (double)innerRadiusMm1);
                                    listOfFeatures.Add(feature);
                                }
                                else // hole both sides - with two faces / two hole punches in AWP
                                {
                                    var innerRadiusMm2 = (Length)(2 * cone.Radius);
                                    var feature = new Hole(Hole.HoleType.Countersunk, cone.Centre,
                                        (double)innerRadiusMm2);
                                    listOfFeatures.Add(feature);
                                }
                            }
                        }
                    }
                }

                // Slot detection runs once per inner loop, after the countersink scan, so one loop
                // can add both a countersunk hole and a slot.
                if (IdentifySlots(loop, out var hole))
                {
                    listOfFeatures.Add(hole);
                }

               
            }

            return listOfFeatures;
        }

        /// <summary>
        /// Chooses a slot kind from the loop shape. Four coedges with exactly two arcs try a
        /// rounded slot, four lines try a square or rectangular slot, and eight coedges try a
        /// general slot. Any other loop returns false and leaves hole null.
        /// </summary>
        private bool IdentifySlots(Loop innerLoop, out Hole hole)
        {
            var innerLength = 0.0;
            var innerHeight = 0.0;
            var innerRadius = 0.0;
            var start = Vector3.Zero;
            var end = Vector3.Zero;

            var type = Hole.HoleType.Slot;
            hole = null;
            var result = false;
            if (innerLoop.CoedgeList.Count == 4)
            {
                if (innerLoop.CoedgeList.Count(x => x.Edge.Curve is Arc) == 2)
                {
                    result = GetRoundedSlotValues(innerLoop, out innerLength, out innerHeight, out innerRadius, out start, out end);
                    if (result)
                    {
                        type = Hole.HoleType.Slot;
                    }
                }
                else if (innerLoop.CoedgeList.Count(x => x.Edge.Curve is Line) == 4)
                {
                    result = GetSquareSlotValues(innerLoop, out innerLength, out innerHeight, out start, out end);
                    if (result)
                    {
                        // The slot is square when the measured length and height differ by less
                        // than TOLD3; for a 100 by 40 loop the difference is 60, which gives a
                        // rectangular slot.
                        type = Math.Abs(innerLength - innerHeight) < TOLD3 ? Hole.HoleType.SquareSlot: Hole.HoleType.RectangularSlot;
                    }
                }
            }
            else if (innerLoop.CoedgeList.Count == 8)
            {
                result = GetGeneralSlotValues(innerLoop, out innerLength, out innerHeight, out innerRadius, out start, out end);
                if (result)
                {
                    type = Hole.HoleType.GeneralSlot;
                }
            }

            if (result)
            {
                // The third value is the diameter reported by the helpers (twice an arc radius);
                // it stays 0 for square and rectangular slots.
                hole = new Hole(type, start, end, innerRadius, innerLength, innerHeight);
            }

            return result;
        }

        /// <summary>
        /// Sorts the eight coedges into arcs and non-arcs. diameter ends up as the last arc's
        /// value, and the slotLength set inside the loop is overwritten once validation passes. The
        /// straights are taken in loop order, so entries 0 and 2, and entries 1 and 3, are treated
        /// as opposite sides.
        /// </summary>
        private bool GetGeneralSlotValues(Loop innerLoop, out double slotLength, out double slotHeight,
            out double diameter, out Vector3 start, out Vector3 end)
        {
            slotHeight = 0.0;
            diameter = 0.0;
            slotLength = 0.0;
            start = Vector3.Zero;
            end = Vector3.Zero;

            var lines = new List<Coedge>();
            var arcs = new List<Arc>();

            foreach (var coedge in innerLoop.CoedgeList)
            {
                if (coedge.Edge.Curve is Arc geomArc)
                {
                    var arc = geomArc;
                    diameter = 2.0 * arc.Radius;
                    arcs.Add(arc);
                }
                else
                {
                    slotLength = (coedge.Edge.EndVertex.Position - coedge.Edge.StartVertex.Position).Length();
                    lines.Add(coedge);
                }
            }

            if (!ValidateGeneralSlot(arcs, lines))
            {
                return false;
            }
            
            var line1 = lines[0].Edge.EndVertex.Position -
                        lines[0].Edge.StartVertex.Position;
            var line2 = lines[1].Edge.EndVertex.Position -
                        lines[1].Edge.StartVertex.Position;
            var line3 = lines[2].Edge.EndVertex.Position -
                        lines[2].Edge.StartVertex.Position;
            var line4 = lines[3].Edge.EndVertex.Position -
                        lines[3].Edge.StartVertex.Position;

            var length1 = line1.Length();
            var length2 = line2.Length();

            // The longer of the first two straights becomes the length. With straights of 50 and
            // 20, slotLength is 50, slotHeight is 20, and start and end are the midpoints of
            // straights 1 and 3, each found as the start vertex plus half the edge vector. Equal
            // lengths take the else branch.
            if (length1 > length2)
            {
                slotLength = length1;
                slotHeight = length2;

                // start and end are the midpoints of the two short sides, the slot's ends.
                start = lines[1].Edge.StartVertex.Position + 0.5 * line2;
                end = lines[3].Edge.StartVertex.Position + 0.5 * line4;
            }
            else
            {
                slotLength = length2;
                slotHeight = length1;

                start = lines[0].Edge.StartVertex.Position + 0.5 * line1;
                end = lines[2].Edge.StartVertex.Position + 0.5 * line3;
            }

            return true;
        }

        /// <summary>
        /// Measures a four-line loop in coedge order. Sides 0 and 2, and sides 1 and 3, must each
        /// be parallel and equal in length within TOLD3, or the method returns false.
        /// </summary>
        private bool GetSquareSlotValues(Loop innerLoop, out double slotLength, out double slotHeight,
            out Vector3 start, out Vector3 end)
        {
            slotHeight = 0.0;
            slotLength = 0.0;
            start = Vector3.Zero;
            end = Vector3.Zero;

            if (innerLoop.CoedgeList.Count(x => x.Edge.Curve is Line) != 4)
            {
                return false;
            }

            var line = innerLoop.CoedgeList;
            var length1 = line[0].Edge.EndVertex.Position -
                          line[0].Edge.StartVertex.Position;
            var length2 = line[1].Edge.EndVertex.Position -
                          line[1].Edge.StartVertex.Position;
            var length3 = line[2].Edge.EndVertex.Position -
                          line[2].Edge.StartVertex.Position;
            var length4 = line[3].Edge.EndVertex.Position -
                          line[3].Edge.StartVertex.Position;

            if (!length1.IsParallel(length3))
            {
                return false;
            }
            if (!length2.IsParallel(length4))
            {
                return false;
            }

            if (Math.Abs(length1.Length() - length3.Length()) > TOLD3)
            {
                return false;
            }
            if (Math.Abs(length2.Length() - length4.Length()) > TOLD3)
            {
                return false;
            }

            var l1 = length1.Length();
            var l2 = length2.Length();
            // For a 100 by 40 rectangle whose side 0 is 100 long, slotLength is 100, slotHeight is
            // 40, and start and end lie at the midpoints of the two 40-long sides.
            if (l1 > l2)
            {
                slotLength = l1;
                slotHeight = l2;

                start = line[1].Edge.StartVertex.Position + 0.5 * length2;
                end = line[3].Edge.StartVertex.Position + 0.5 * length4;
            }
            else
            {
                slotLength = l2;
                slotHeight = l1;

                start = line[0].Edge.StartVertex.Position + 0.5 * length1;
                end = line[2].Edge.StartVertex.Position + 0.5 * length3;
            }

            return true;
        }

        /// <summary>
        /// For a rounded slot, slotLength is the length of the last straight seen, which validation
        /// has checked against the other within TOLD3. slotHeight stays 0, and start and end are
        /// the two arc centres in list order.
        /// </summary>
        private bool GetRoundedSlotValues(Loop innerLoop, out double slotLength, out double slotHeight,
            out double diameter, out Vector3 start, out Vector3 end)
        {
            slotHeight = 0.0;
            diameter = 0.0;
            slotLength = 0.0;
            start = Vector3.Zero;
            end = Vector3.Zero;

            var lines = new List<Coedge>();
            var arcs = new List<Arc>();

            foreach (var coedge in innerLoop.CoedgeList)
            {
                if (coedge.Edge.Curve is Arc geomArc)
                {
                    var arc = geomArc;
                    diameter = 2.0 * arc.Radius;
                    arcs.Add(arc);
                }
                else
                {
                    slotLength = (coedge.Edge.EndVertex.Position - coedge.Edge.StartVertex.Position).Length();
                    lines.Add(coedge);
                }
            }

            if (!ValidateRoundedSlot(arcs, lines))
            {
                return false;
            }

            start = arcs[0].Centre;
            end = arcs[1].Centre;

            return true;
        }

        /// <summary>
        /// Accepts exactly two arcs whose radii agree within TOLD3 and exactly two straights that
        /// are parallel and equal in length within TOLD3.
        /// </summary>
        private bool ValidateRoundedSlot(List<Arc> arcs, List<Coedge> straights)
        {
            if (arcs.Count != 2 || straights.Count != 2)
            {
                return false;
            }

            if (Math.Abs(arcs[0].Radius - arcs[1].Radius) > TOLD3)
            {
                return false;
            }

            var line1 = straights[0].Edge.EndVertex.Position -
                        straights[0].Edge.StartVertex.Position;
            var line2 = straights[1].Edge.EndVertex.Position -
                        straights[1].Edge.StartVertex.Position;

            if (Math.Abs(line1.Length() - line2.Length()) > TOLD3)
            {
                return false;
            }

            if (!line1.IsParallel(line2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires four arcs and four straights, but compares only the radii of the first two
        /// arcs. Straight 0 is paired with straight 2, and straight 1 with straight 3, and each
        /// pair must be equal in length and parallel.
        /// </summary>
        private bool ValidateGeneralSlot(List<Arc> arcs, List<Coedge> straights)
        {
            if (arcs.Count != 4 || straights.Count != 4)
            {
                return false;
            }

            if (Math.Abs(arcs[0].Radius - arcs[1].Radius) > TOLD3)
            {
                return false;
            }

            var pairOne1 = straights[0].Edge.EndVertex.Position -
                         straights[0].Edge.StartVertex.Position;
            var pairOne2 = straights[2].Edge.EndVertex.Position -
                         straights[2].Edge.StartVertex.Position;

            if (Math.Abs(pairOne1.Length() - pairOne2.Length()) > TOLD3)
            {
                return false;
            }

            if (!pairOne1.IsParallel(pairOne2))
            {
                return false;
            }

            var pairTwo1 = straights[1].Edge.EndVertex.Position -
                         straights[1].Edge.StartVertex.Position;
            var pairTwo2 = straights[3].Edge.EndVertex.Position -
                         straights[3].Edge.StartVertex.Position;

            if (Math.Abs(pairTwo1.Length() - pairTwo2.Length()) > TOLD3)
            {
                return false;
            }

            if (!pairTwo1.IsParallel(pairTwo2))
            {
                return false;
            }

            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Lays the paths of a weld between two parts. A leg runs along the line where a face of the
    /// main part meets a face of the secondary part; the weld sits in the corner between them, so
    /// its profile runs out along the main face (ProfileX, the secondary face's outward normal) and
    /// up the secondary face (ProfileY, the main face's outward normal).
    /// </summary>
    internal class WeldCalculator : WeldCalculatorBase
    {
        /// <summary>
        /// How far a picked line may be from a part's surface and still be on it.
        /// </summary>
        public static readonly double TolerenceDefault = 0.5;

        private readonly BrepSolid mMainSolid;
        private readonly BrepSolid mSecondarySolid;

        public WeldCalculator(Entity mainPart, Entity secondaryPart)
        {
            mMainSolid = WorldSolid(mainPart);
            mSecondarySolid = WorldSolid(secondaryPart);
        }

        private static BrepSolid WorldSolid(Entity part)
        {
            BrepSolid solid = part.Body.ExtractBrepSolid().Clone();
            solid.Transform(part.EntityTransform);
            return solid;
        }

        /// <summary>
        /// Lays the arrow side path along the line through the two points, or all round the
        /// secondary part's contact when around is set, and the other side path along the far
        /// side of the secondary part. Points are in model space; the paths are stored in the
        /// weld's space. Returns whether the parts touch along the line.
        /// </summary>
        internal override bool CalculatePathsForUserCreatedWeld(Weld weld, Vector3[] arrowPolygon, bool around, WeldParameters arrowParams, WeldParameters otherParams, CoordinateSystem weldCoords, bool isPredictingWeldPath = false)
        {
            mIsPredictingWeldPath = isPredictingWeldPath;
            mWeldStatus = Weld.WeldStatusEnum.StatusOk;
            Matrix4 toWeld;
            ((Matrix4)weldCoords).GetInverseAffine(out toWeld);

            List<Segment3> lines = new List<Segment3> { new Segment3(arrowPolygon[0], arrowPolygon[arrowPolygon.Length - 1]) };
            if (around)
            {
                List<Segment3> loop = ContactLoopThrough(lines[0]);
                if (loop.Count > 0)
                {
                    lines = loop;
                }
            }

            bool contact = true;
            if (arrowParams != null)
            {
                WeldPath arrowPath = new WeldPath(arrowParams);
                contact = AddLegs(arrowPath, lines, toWeld, false);
                weld.ArrowSidePath = arrowPath;
            }
            if (otherParams != null && !around)
            {
                WeldPath otherPath = new WeldPath(otherParams);
                contact = AddLegs(otherPath, lines, toWeld, arrowParams != null) && contact;
                weld.OtherSidePath = otherPath;
            }

            if (!contact)
            {
                mWeldStatus |= Weld.WeldStatusEnum.NoPartContact;
            }
            if ((arrowParams != null && arrowParams.WeldType == Weld.WeldTypeEnum.Undefined) ||
                (otherParams != null && otherParams.WeldType == Weld.WeldTypeEnum.Undefined))
            {
                mWeldStatus |= Weld.WeldStatusEnum.UndefinedType;
            }
            return contact;
        }

        /// <summary>
        /// The contact lines of the two parts chained into the run that holds the given line,
        /// in order; empty when the line is not one of them.
        /// </summary>
        private List<Segment3> ContactLoopThrough(Segment3 line)
        {
            List<Segment3> contacts = SolidHelper.CalculateContacts(mMainSolid, mSecondarySolid, DistanceTolerance)
                .Select(points => new Segment3(points[0], points[points.Length - 1])).ToList();
            Segment3? start = contacts.Cast<Segment3?>().FirstOrDefault(c => c.Value.IntersectionWith(line, TolerenceDefault, AngularTolerance * 10.0) != null);
            if (start == null)
            {
                return new List<Segment3>();
            }

            var chain = new List<Segment3> { start.Value };
            contacts.Remove(start.Value);
            bool extended = true;
            while (extended)
            {
                extended = false;
                Vector3 end = chain[chain.Count - 1].EndPoint;
                for (int i = 0; i < contacts.Count; i++)
                {
                    if ((contacts[i].StartPoint - end).Length() < TolerenceDefault)
                    {
                        chain.Add(contacts[i]);
                    }
                    else if ((contacts[i].EndPoint - end).Length() < TolerenceDefault)
                    {
                        chain.Add(new Segment3(contacts[i].EndPoint, contacts[i].StartPoint));
                    }
                    else
                    {
                        continue;
                    }
                    contacts.RemoveAt(i);
                    extended = true;
                    break;
                }
            }
            return chain;
        }

        /// <summary>
        /// Adds a leg along each line, sharing vertices where lines meet. The far side is the
        /// line moved across the secondary part to its opposite face. Returns whether every line
        /// lay where the parts meet.
        /// </summary>
        private bool AddLegs(WeldPath path, List<Segment3> lines, Matrix4 toWeld, bool farSide)
        {
            bool allInContact = true;
            WeldVertex previousEnd = null;
            foreach (Segment3 line in lines)
            {
                Vector3 profileX, profileY;
                Segment3 legLine = line;
                bool inContact = FindCorner(line, out profileX, out profileY);
                if (farSide && inContact)
                {
                    inContact = FarSide(line, profileX, out legLine);
                    profileX = -profileX;
                }
                allInContact = allInContact && inContact;

                WeldVertex start = previousEnd != null && (previousEnd.Position - toWeld * legLine.StartPoint).Length() < DistanceTolerance
                    ? previousEnd
                    : new WeldVertex(toWeld * legLine.StartPoint);
                var end = new WeldVertex(toWeld * legLine.EndPoint);
                var leg = new WeldLeg(start, end);
                if (inContact)
                {
                    Matrix3 rotation = toWeld.Matrix3;
                    leg.ProfileX = (rotation * profileX).GetNormalizedCopy();
                    leg.ProfileY = (rotation * profileY).GetNormalizedCopy();
                }
                leg.ApproachVector = (leg.ProfileX + leg.ProfileY).GetNormalizedCopy();
                path.WeldLegs.Add(leg);
                previousEnd = end;
            }
            return allInContact;
        }

        /// <summary>
        /// Finds a face of each part holding the line, the two not facing each other, and gives
        /// their outward normals: the secondary face's as profileX, the main face's as profileY.
        /// </summary>
        private bool FindCorner(Segment3 line, out Vector3 profileX, out Vector3 profileY)
        {
            profileX = profileY = Vector3.Zero;
            List<Face> mainFaces = FacesHolding(mMainSolid, line);
            List<Face> secondaryFaces = FacesHolding(mSecondarySolid, line);
            double best = double.MaxValue;
            foreach (Face mainFace in mainFaces)
            {
                Vector3 mainNormal = SolidHelper.OutwardNormal(mMainSolid, mainFace);
                foreach (Face secondaryFace in secondaryFaces)
                {
                    Vector3 secondaryNormal = SolidHelper.OutwardNormal(mSecondarySolid, secondaryFace);
                    double facing = mainNormal % secondaryNormal;
                    // Faces pressed against each other are the contact, not the corner.
                    if (facing < -0.9)
                    {
                        continue;
                    }
                    if (Math.Abs(facing) < best)
                    {
                        best = Math.Abs(facing);
                        profileX = secondaryNormal;
                        profileY = mainNormal;
                    }
                }
            }
            return best < double.MaxValue;
        }

        private static List<Face> FacesHolding(BrepSolid solid, Segment3 line)
        {
            List<Face> atStart = SolidHelper.FacesAt(solid, line.StartPoint, TolerenceDefault).ToList();
            List<Face> atMid = SolidHelper.FacesAt(solid, line.MidPoint, TolerenceDefault).ToList();
            List<Face> atEnd = SolidHelper.FacesAt(solid, line.EndPoint, TolerenceDefault).ToList();
            return atMid.Where(face => atStart.Contains(face) && atEnd.Contains(face)).ToList();
        }

        /// <summary>
        /// The line moved against profileX across the secondary part to the face opposite the one
        /// the corner was found on, if the main part is there too.
        /// </summary>
        private bool FarSide(Segment3 line, Vector3 profileX, out Segment3 farLine)
        {
            farLine = line;
            foreach (Face face in mSecondarySolid.FaceList)
            {
                var plane = face.Surface as TALLENEX.Shared.Geometry.SolidModel.Plane;
                if (plane == null || face.LoopList.Count == 0)
                {
                    continue;
                }
                Vector3 normal = SolidHelper.OutwardNormal(mSecondarySolid, face);
                if (normal % profileX > -0.99)
                {
                    continue;
                }
                double thickness = Math.Abs(plane.DistanceToPoint(line.MidPoint));
                if (thickness < DistanceTolerance)
                {
                    continue;
                }
                var moved = new Segment3(line.StartPoint - thickness * profileX, line.EndPoint - thickness * profileX);
                if (FacesHolding(mSecondarySolid, moved).Contains(face) && FacesHolding(mMainSolid, moved).Count > 0)
                {
                    farLine = moved;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits off the legs of a fillet path where the parts lie side by side, which need an
        /// edge weld: they become new edge welds in edgeWelds and leave the weld. Returns false
        /// when there is nothing to split off or nothing would be left.
        /// </summary>
        internal static bool IsolateEdgeWeldLegs(Weld weld, List<Weld> edgeWelds)
        {
            var edgeLegs = new Dictionary<WeldPath, List<WeldLeg>>();
            foreach (WeldPath path in new[] { weld.AbovePath, weld.BelowPath })
            {
                if (path == null || path.WeldType != Weld.WeldTypeEnum.Fillet)
                {
                    continue;
                }
                List<WeldLeg> legs = path.WeldLegs.Where(IsEdgeLeg).ToList();
                if (legs.Count > 0)
                {
                    edgeLegs.Add(path, legs);
                }
            }
            if (edgeLegs.Count == 0 || edgeLegs.All(pair => pair.Value.Count == pair.Key.WeldLegs.Count))
            {
                return false;
            }

            Weld edgeWeld = weld.Copy(weld.EntityTransform);
            foreach (WeldPath path in new[] { edgeWeld.AbovePath, edgeWeld.BelowPath })
            {
                if (path != null)
                {
                    path.WeldLegs.Clear();
                }
            }
            foreach (KeyValuePair<WeldPath, List<WeldLeg>> pair in edgeLegs)
            {
                WeldPath edgePath = pair.Key == weld.AbovePath ? edgeWeld.AbovePath : edgeWeld.BelowPath;
                edgePath.WeldType = Weld.WeldTypeEnum.Edge;
                foreach (WeldLeg leg in pair.Value)
                {
                    pair.Key.WeldLegs.Remove(leg);
                    edgePath.WeldLegs.Add(leg);
                }
            }
            if (edgeWeld.AbovePath != null && edgeWeld.AbovePath.WeldLegs.Count == 0)
            {
                edgeWeld.AbovePath = null;
            }
            if (edgeWeld.BelowPath != null && edgeWeld.BelowPath.WeldLegs.Count == 0)
            {
                edgeWeld.BelowPath = null;
            }
            edgeWeld.Status = Weld.WeldStatusEnum.StatusOk;
            edgeWeld.UpdateSolid();
            weld.ClearError(Weld.WeldStatusEnum.FilletWeldPathContainsEdgeWelds);
            weld.UpdateSolid();
            edgeWelds.Add(edgeWeld);
            return true;
        }

        /// <summary>
        /// A leg whose two faces lie side by side, within the minimum edge weld angle of each
        /// other, cannot take a fillet.
        /// </summary>
        internal static bool IsEdgeLeg(WeldLeg leg)
        {
            double angle = leg.ProfileX.AngleWithVector(leg.ProfileY);
            return angle < WeldLeg.MinimumEdgeWeldAngle || angle > 180.0 - WeldLeg.MinimumEdgeWeldAngle;
        }
    }
}

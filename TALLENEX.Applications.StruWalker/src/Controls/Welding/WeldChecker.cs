using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Profiles;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Checks welds against each other and against the parts of their assembly, and sets the
    /// status flags that the fixes work from.
    /// </summary>
    internal static class WeldChecker
    {
        /// <summary>
        /// Checks every weld of the assembly and sets its status: no contact, undefined type,
        /// overlaps with another weld, clashes with other parts, fillet legs that need an edge
        /// weld, and malformed parameters.
        /// </summary>
        internal static void CheckWelds(AssemblyWelding assemblyWelding, Assembly assembly)
        {
            List<Weld> welds = assemblyWelding.GetWeldList(assembly);
            List<Entity> parts = assemblyWelding.GetAssemblyParts(assembly);
            var solids = new Dictionary<Entity, BrepSolid>();

            foreach (Weld weld in welds)
            {
                Weld.WeldStatusEnum status = weld.Status & (Weld.WeldStatusEnum.NoPartContact | Weld.WeldStatusEnum.UndefinedType |
                                                            Weld.WeldStatusEnum.IncompleteWeld | Weld.WeldStatusEnum.MissingWeldBetweenSecondaries |
                                                            Weld.WeldStatusEnum.WebWeldLargerThanFlangeWeld);
                if (welds.Any(other => other != weld && WeldsOverlap(weld, other)))
                {
                    status |= Weld.WeldStatusEnum.HasOverlappingWeld;
                }
                foreach (Entity part in parts)
                {
                    if (part == weld.MainPart || part == weld.SecondaryPart || !part.WorldBoundingBox.Intersects(weld.WorldBoundingBox))
                    {
                        continue;
                    }
                    BrepSolid solid;
                    if (!solids.TryGetValue(part, out solid))
                    {
                        solid = part.Body.ExtractBrepSolid().Clone();
                        solid.Transform(part.EntityTransform);
                        solids.Add(part, solid);
                    }
                    if (CheckClash(weld, solid))
                    {
                        status |= Weld.WeldStatusEnum.ClashesWithPart;
                        break;
                    }
                }
                if (new[] { weld.AbovePath, weld.BelowPath }.Any(path => path != null && path.WeldType == Weld.WeldTypeEnum.Fillet && path.WeldLegs.Any(WeldCalculator.IsEdgeLeg)))
                {
                    status |= Weld.WeldStatusEnum.FilletWeldPathContainsEdgeWelds;
                }
                if (WeldHasMalformedParameters(weld))
                {
                    status |= Weld.WeldStatusEnum.MalformedWeldParameters;
                }
                weld.Status = status;
            }
        }

        private static List<Segment3> WorldLines(Weld weld, WeldPath path)
        {
            var lines = new List<Segment3>();
            if (path == null)
            {
                return lines;
            }
            foreach (WeldLeg leg in path.WeldLegs)
            {
                if (!leg.IsArc)
                {
                    lines.Add(weld.EntityTransform * leg.LineSegment);
                    continue;
                }
                List<Vector3> points = ((ArcWeldLeg)leg).GetFacets(WeldCalculatorBase.NumberCircleFacets).ToList();
                for (int i = 0; i < points.Count - 1; i++)
                {
                    lines.Add(new Segment3(weld.EntityTransform * points[i], weld.EntityTransform * points[i + 1]));
                }
            }
            return lines;
        }

        /// <summary>
        /// True when a path of one weld runs along a path of the other, on the same side of the
        /// same parts, for more than the distance tolerance.
        /// </summary>
        internal static bool WeldsOverlap(Weld weld, Weld other)
        {
            foreach (WeldPath path in new[] { weld.AbovePath, weld.BelowPath })
            {
                foreach (WeldPath otherPath in new[] { other.AbovePath, other.BelowPath })
                {
                    if (path == null || otherPath == null)
                    {
                        continue;
                    }
                    foreach (Segment3 line in WorldLines(weld, path))
                    {
                        foreach (Segment3 otherLine in WorldLines(other, otherPath))
                        {
                            Segment3? shared = line.IntersectionWith(otherLine, WeldCalculatorBase.DistanceTolerance, WeldCalculatorBase.AngularTolerance);
                            if (shared != null && shared.Value.Length > WeldCalculatorBase.DistanceTolerance)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the weld's bead runs into the solid for more than 1: its legs are tested two
        /// thirds of the weld size out along their approach.
        /// </summary>
        internal static bool CheckClash(Weld weld, BrepSolid solid)
        {
            foreach (WeldPath path in new[] { weld.AbovePath, weld.BelowPath })
            {
                if (path == null)
                {
                    continue;
                }
                double offset = path.Size.Millimeters * 0.666667;
                foreach (WeldLeg leg in path.WeldLegs)
                {
                    if (SolidHelper.IntersectSolid(leg, weld.EntityTransform, solid, offset).Any(curve => curve.Length > 1.0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A side is malformed when its size is not positive, its effective throat is more than
        /// its throat, or its stitches are longer than they are apart.
        /// </summary>
        internal static bool WeldHasMalformedParameters(Weld weld)
        {
            foreach (WeldPath path in new[] { weld.AbovePath, weld.BelowPath })
            {
                if (path == null)
                {
                    continue;
                }
                if ((double)path.Size <= 0.0 ||
                    (double)path.EffectiveThroat > (double)path.GetMaximumThroat() + WeldCalculatorBase.ComputationalTolerance ||
                    (double)path.EffectiveThroat < 0.0)
                {
                    return true;
                }
                if ((double)path.StitchPitch > 0.001 && (double)path.StitchLength <= 0.001)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The contact lines of the weld's two parts, chained into runs of touching lines. around
        /// is set when a run closes on itself round the secondary part.
        /// </summary>
        internal static List<List<Tuple<Vector3, Vector3>>> GetContactEdges(AssemblyWelding assemblyWelding, Weld weld, BrepSolid mainBrep, BrepSolid secondaryBrep, out bool around)
        {
            around = false;
            List<Tuple<Vector3, Vector3>> pieces = SolidHelper.CalculateContacts(mainBrep, secondaryBrep, WeldCalculatorBase.DistanceTolerance)
                .Select(points => Tuple.Create(points[0], points[points.Length - 1])).ToList();
            var runs = new List<List<Tuple<Vector3, Vector3>>>();
            while (pieces.Count > 0)
            {
                var run = new List<Tuple<Vector3, Vector3>> { pieces[0] };
                pieces.RemoveAt(0);
                bool extended = true;
                while (extended)
                {
                    extended = false;
                    Vector3 end = run[run.Count - 1].Item2;
                    for (int i = 0; i < pieces.Count; i++)
                    {
                        if ((pieces[i].Item1 - end).Length() < WeldCalculatorBase.DistanceTolerance)
                        {
                            run.Add(pieces[i]);
                        }
                        else if ((pieces[i].Item2 - end).Length() < WeldCalculatorBase.DistanceTolerance)
                        {
                            run.Add(Tuple.Create(pieces[i].Item2, pieces[i].Item1));
                        }
                        else
                        {
                            continue;
                        }
                        pieces.RemoveAt(i);
                        extended = true;
                        break;
                    }
                }
                if (run.Count > 2 && (run[0].Item1 - run[run.Count - 1].Item2).Length() < WeldCalculatorBase.DistanceTolerance)
                {
                    around = true;
                }
                runs.Add(run);
            }
            return runs;
        }

        /// <summary>
        /// Takes away from the contact lines the stretches the welds already cover, on either
        /// side. Runs left empty are dropped.
        /// </summary>
        internal static void GetContactEdgesWithNoWeld(List<Weld> welds, ref List<List<Tuple<Vector3, Vector3>>> contactLines)
        {
            var weldLines = new List<Segment3>();
            foreach (Weld weld in welds)
            {
                weldLines.AddRange(WorldLines(weld, weld.AbovePath));
                weldLines.AddRange(WorldLines(weld, weld.BelowPath));
            }

            var result = new List<List<Tuple<Vector3, Vector3>>>();
            foreach (List<Tuple<Vector3, Vector3>> run in contactLines)
            {
                var remaining = new List<Tuple<Vector3, Vector3>>();
                foreach (Tuple<Vector3, Vector3> piece in run)
                {
                    var left = new List<Segment3> { new Segment3(piece.Item1, piece.Item2) };
                    foreach (Segment3 weldLine in weldLines)
                    {
                        var next = new List<Segment3>();
                        foreach (Segment3 segment in left)
                        {
                            // A weld on the far side of a part lies a part's thickness off the
                            // contact line, so lines are compared by where they run, not exactly.
                            List<Segment3> cut = segment.Subtract(weldLine, WeldCalculator.TolerenceDefault + WeldCalculatorBase.CheckAndFixMaxContactGap, WeldCalculatorBase.AngularTolerance * 10.0);
                            next.AddRange(cut ?? new List<Segment3> { segment });
                        }
                        left = next;
                    }
                    remaining.AddRange(left.Where(s => s.Length > WeldCalculatorBase.DistanceTolerance).Select(s => Tuple.Create(s.StartPoint, s.EndPoint)));
                }
                if (remaining.Count > 0)
                {
                    result.Add(remaining);
                }
            }
            contactLines = result;
        }

        /// <summary>
        /// Sorts the welds of a connection into those on the main part's web and those on its
        /// flanges, by where their first leg lies on the profile. Without a profile both are
        /// empty.
        /// </summary>
        internal static void GetWeldsFromConnection(IEnumerable<Weld> welds, Profile profile, Matrix4 transformToPart, out List<Weld> webWelds, out List<Weld> flangeWelds)
        {
            webWelds = new List<Weld>();
            flangeWelds = new List<Weld>();
            if (profile == null)
            {
                return;
            }
            foreach (Weld weld in welds)
            {
                WeldLeg leg = weld.GetWeldLegs().FirstOrDefault();
                if (leg == null)
                {
                    continue;
                }
                Matrix4 weldToPart = transformToPart * weld.EntityTransform;
                bool onWeb = false, onFlange = false;
                var iProfile = profile as IProfile;
                var uProfile = profile as UProfile;
                var tProfile = profile as TProfile;
                if (iProfile != null)
                {
                    IProfile.Position position = WeldCalculatorBase.GetWeldLocationOnProfile(weld, leg, iProfile, weldToPart);
                    onWeb = position == IProfile.Position.LeftWeb || position == IProfile.Position.RightWeb;
                    onFlange = position == IProfile.Position.TopFlange || position == IProfile.Position.BottomFlange;
                }
                else if (uProfile != null)
                {
                    UProfile.Position position = WeldCalculatorBase.GetWeldLocationOnProfile(weld, leg, uProfile, weldToPart);
                    onWeb = position == UProfile.Position.InnerWeb || position == UProfile.Position.OuterWeb;
                    onFlange = position == UProfile.Position.TopFlange || position == UProfile.Position.BottomFlange;
                }
                else if (tProfile != null)
                {
                    TProfile.Position position = WeldCalculatorBase.GetWeldLocationOnProfile(weld, leg, tProfile, weldToPart);
                    onWeb = position == TProfile.Position.LeftWeb || position == TProfile.Position.RightWeb;
                    onFlange = position == TProfile.Position.TopFlange;
                }
                if (onWeb)
                {
                    webWelds.Add(weld);
                }
                else if (onFlange)
                {
                    flangeWelds.Add(weld);
                }
            }
        }
    }
}

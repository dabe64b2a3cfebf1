/*
 * Marks the welds of an assembly on its main part's DSTV NC data and writes the result to a
 * folder. Export reads the NC file of the main part, MarkWelds changes that data in place, and
 * DstvWriter writes it out. MarkWelds works in two passes: it first builds a WeldComposite for
 * each weld on the main part that the settings keep, and registers its legs in DstvClashObjects.
 * Only then does it draw the leg marks and diagrams. As a result, AddDiagram tests each diagram
 * placement against the legs of every weld and against the diagrams recorded before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking;
using TALLENEX.DSTV;
using TALLENEX.Shared.Clash;
using TALLENEX.Shared.Geometry;
using TALLENEX.StruCam;
using Weld = TALLENEX.Applications.StruWalker.Controls.Welding.Weld;

namespace TALLENEX.Applications.StruWalker
{
    /// <summary>
    /// Marks the welds of an assembly on its main part's NC data: a line along each weld leg and
    /// a weld diagram beside one leg of each weld, drawn with the stroke font as marking lines.
    /// </summary>
    public class WeldMarkingDSTVExport
    {
        /// <summary>
        /// Which welds of a type are left unmarked: a size, or any size when it is negative.
        /// </summary>
        internal class WeldSizeList : List<Tuple<Weld.WeldTypeEnum, double>>
        {
            /// <summary>
            /// Lets the list be filled with a weld type and a size; a negative size stands for
            /// every size of that type, as IsExcluded reads it.
            /// </summary>
            public void Add(Weld.WeldTypeEnum weldType, double size)
            {
                Add(Tuple.Create(weldType, size));
            }
        }

        /// <summary>
        /// The faces a kind of main part is marked on, the preferred first.
        /// </summary>
        internal Dictionary<DstvUtility.Shape, List<Face>> mMarkFacePreferences = new Dictionary<DstvUtility.Shape, List<Face>>();
        internal bool mReferenceTextEnabled;

        public WeldMarkingDSTVExport()
        {
            MarkingProperties = new MarkingProperties(this);
            DisplayOptions = new WeldMarkingDisplayOptions();
            DstvClashObjects = new WeldMarkClashObjects();
        }

        public MarkingProperties MarkingProperties { get; private set; }
        public WeldMarkingDisplayOptions DisplayOptions { get; set; }
        public WeldMarkClashObjects DstvClashObjects { get; private set; }

        internal WeldSizeList ExcludeWeldSizes { get; } = new WeldSizeList();
        internal bool ExcludeFiltersEnabled { get; set; }
        /// <summary>
        /// Excludes site or shop welds whatever ExcludeFiltersEnabled says.
        /// </summary>
        internal ExcludeAll ExcludeWeldTypes { get; set; }
        /// <summary>
        /// Exclude drops welds whose paths are all listed in ExcludeWeldSizes; any other value
        /// drops welds with no listed path.
        /// </summary>
        internal ExcludeFilterType ExcludeWeldFilterType { get; set; }
        internal bool TailInformationEnabled { get; set; }
        internal bool IndicateAdditionalSides { get; set; }

        /// <summary>
        /// Marks the assembly's welds on its main part's NC data and writes it into folder under
        /// its own file name. Returns the file written, or null when the main part has no NC data.
        /// </summary>
        public string Export(Assembly assembly, string folder)
        {
            // Without a main part there is nothing to mark, so no file is written.
            var marking = new AssemblyMarking(assembly);
            Entity mainPart = marking.MainPart;
            if (mainPart == null)
            {
                return null;
            }
            string camFile = mainPart.GetCamFileName();
            // GetDstvData gives null when the NC file cannot be read, and then nothing is written.
            DstvData data = DstvDataExtensions.GetDstvData(camFile);
            if (data == null)
            {
                return null;
            }
            MarkWelds(marking, mainPart, data);
            // The output keeps the NC file's own name; only the folder changes.
            string fileName = Path.Combine(folder, Path.GetFileName(camFile));
            DstvWriter.Write(data, fileName);
            return fileName;
        }

        /// <summary>
        /// Adds the marks of the welds on mainPart to its NC data.
        /// </summary>
        public void MarkWelds(AssemblyMarking marking, Entity mainPart, DstvData data)
        {
            DisplayOptions.WeldStandard = mainPart.ParentModel.WeldStandard;
            // The scale follows the preferred text height, e.g. a height of 5 gives a scale of
            // 0.5.
            DisplayOptions.Scale = MarkingProperties.PreferredTextHeight / 10.0;
            var faceMap = new DstvFaceMap(data);
            // One translation adjustment, taken from the main part and this data, is shared by
            // every weld's leg transform.
            var translation = new DstvTransformation(mainPart).GetMainMemberTranslationAdjustment(data);
            Guid mainGuid = GuidOf(mainPart);

            // First pass: every composite is built and its legs are added as clash objects before
            // any mark is drawn.
            var composites = new List<WeldComposite>();
            foreach (Weld weld in marking.Welds.OfType<Weld>())
            {
                // Welds belonging to another main part of the assembly are skipped by reference
                // comparison.
                if (weld.MainPart != mainPart || IsExcluded(weld))
                {
                    continue;
                }
                var composite = new WeldComposite(this, mainGuid, GuidOf(weld.SecondaryPart), weld,
                    new WeldToDSTV(weld, mainPart, translation), faceMap, DisplayOptions);
                // The legs are transformed onto the DSTV faces first, because registering them as
                // clash objects and drawing them both use those legs.
                composite.PrecalculateTransformedLegs(data);
                composite.AddLegsToClashObjects(data);
                composites.Add(composite);
            }

            foreach (WeldComposite composite in composites)
            {
                composite.AddLegMarksToDstv(data);
                // The tail text is the secondary part's Mark attribute, or empty when tail
                // information is off or the part has no mark. The same text is used both for
                // sizing and for drawing the diagram.
                string tailText = TailInformationEnabled ? MarkOf(composite.Weld.SecondaryPart) : string.Empty;
                composite.PreCalculateDiagramSizes(data, tailText);
                AddDiagram(composite, data, tailText);
            }
        }

        /// <summary>
        /// Gives Guid.Empty for a null entity, a missing GUID attribute, or text that does not
        /// parse as a Guid.
        /// </summary>
        private static Guid GuidOf(Entity entity)
        {
            string text;
            Guid guid;
            return entity != null && entity.GetAttribute("GUID", out text) && Guid.TryParse(text, out guid) ? guid : Guid.Empty;
        }

        private static string MarkOf(Entity entity)
        {
            string mark;
            return entity != null && entity.GetAttribute("Mark", out mark) ? mark : string.Empty;
        }

        /// <summary>
        /// Whether the settings leave the weld unmarked: as a site or shop weld, or by its types
        /// and sizes.
        /// </summary>
        private bool IsExcluded(Weld weld)
        {
            // The shop/site choice is tested before, and apart from, the type and size filters.
            if ((ExcludeWeldTypes == ExcludeAll.SiteWelds && !weld.ShopWeld) || (ExcludeWeldTypes == ExcludeAll.ShopWelds && weld.ShopWeld))
            {
                return true;
            }
            if (!ExcludeFiltersEnabled)
            {
                return false;
            }
            // Only the weld's present sides are checked. A weld with neither side is excluded
            // whenever the filters are on: All over no paths is true, and !Any over no paths is
            // also true.
            var paths = new[] { weld.AbovePath, weld.BelowPath }.Where(path => path != null).ToList();
            // A path is listed when an entry has its type and either a negative size or a size
            // within 0.01. An entry of 6 matches a path of size 6.005 but not one of 6.02.
            Func<Controls.Welding.WeldPath, bool> listed = path => ExcludeWeldSizes.Any(entry =>
                entry.Item1 == path.WeldType && (entry.Item2 < 0.0 || Math.Abs(entry.Item2 - (double)path.Size) < 0.01));
            // With one side listed and the other not, Exclude keeps the weld because not all paths
            // are listed. The other mode also keeps it because one path is listed.
            return ExcludeWeldFilterType == ExcludeFilterType.Exclude ? paths.All(listed) : !paths.Any(listed);
        }

        private List<Face> FacePreferences(DstvData data)
        {
            DstvUtility.Shape key;
            switch (data.Header.Shape)
            {
                case DstvUtility.Shape.UC:
                case DstvUtility.Shape.UB:
                    key = DstvUtility.Shape.I;
                    break;
                case DstvUtility.Shape.UA:
                    key = DstvUtility.Shape.L;
                    break;
                default:
                    key = data.Header.Shape;
                    break;
            }
            List<Face> faces;
            if (mMarkFacePreferences.TryGetValue(key, out faces) || mMarkFacePreferences.TryGetValue(DstvUtility.Shape.Primary, out faces))
            {
                return faces;
            }
            return new List<Face> { Face.FrontFace, Face.BackFace, Face.TopFace, Face.BottomFace, Face.None };
        }

        /// <summary>
        /// Draws the weld's diagram at the middle of its leg on the most preferred face, on the
        /// side of the leg its approach comes from. The first placement that stays on the face
        /// and clear of other marks is taken; failing that the first one tried.
        /// </summary>
        private void AddDiagram(WeldComposite composite, DstvData data, string tailText)
        {
            // Faces are tried in preference order, and the first leg on a face that has a DSTV
            // mark face is used. Without one, the weld gets no diagram.
            TransformedWeldLeg leg = null;
            foreach (Face face in FacePreferences(data))
            {
                List<TransformedWeldLeg> legs;
                if (composite.LegsByFace.TryGetValue(face, out legs))
                {
                    leg = legs.FirstOrDefault(l => !l.OnNonDstvFace && l.MarkFace != Face.None);
                    if (leg != null)
                    {
                        break;
                    }
                }
            }
            if (leg == null)
            {
                return;
            }

            Vector2 tip = DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, leg.MidPoint);
            Vector2 along = DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, leg.End) - DstvFaceMap.ProjectVector3OntoDstvFace(leg.MarkFace, leg.Start);
            // A leg running more along X than Y is horizontal, and a tie also counts as
            // horizontal. For example, a run of (30, 40) is vertical.
            WeldOrientation orientation = Math.Abs(along.X) >= Math.Abs(along.Y) ? WeldOrientation.Horizontal : WeldOrientation.Vertical;
            bool mirrored = leg.MarkFace == Face.BackFace || leg.MarkFace == Face.BottomFace;
            var faceMap = new DstvFaceMap(data);
            // The allowed extent is the face length along X, and along Y either the map's width
            // (top and bottom faces) or its height (other faces).
            double faceWidth = leg.MarkFace == Face.TopFace || leg.MarkFace == Face.BottomFace ? faceMap.Width : faceMap.Height;

            // This weld's own legs are flagged only while its placements are tested, and the flag
            // is cleared before the diagram is recorded.
            composite.SetWeldLegClashObjectsAsLegOnWeldBeingMarked(true);
            List<Stroke> chosen = null;
            foreach (LeaderPointPlacement placement in Placements(leg.DiagramSide))
            {
                var diagram = new DrawWeldDiagram(composite.Weld, orientation, new PointF(tip.X, tip.Y), DisplayOptions, placement, tailText, leg.IsAbovePath, mirrored);
                List<Stroke> strokes = diagram.Draw();
                double[] box = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);
                // The first drawing is kept so that a diagram is still drawn when no placement
                // fits.
                if (chosen == null)
                {
                    chosen = strokes;
                }
                // The box is read as min X, max X, min Y, max Y. It must lie within 0 and the face
                // length and width, and must not clash on the mark face.
                bool onFace = box[0] >= 0.0 && box[1] <= faceMap.Length && box[2] >= 0.0 && box[3] <= faceWidth;
                if (onFace && !DstvClashObjects.Clashes(leg.MarkFace, box[0], box[1], box[2], box[3]))
                {
                    chosen = strokes;
                    break;
                }
            }
            composite.SetWeldLegClashObjectsAsLegOnWeldBeingMarked(false);

            double[] chosenBox = WeldDiagramUtilities.MaxMinPointsOfStrokes(chosen);
            // The chosen diagram's box becomes a clash object, so later diagrams are placed clear
            // of it.
            DstvClashObjects.AddClashObject(new WeldMarkClashObject(ClashFeatureType.WeldDiagram, leg, leg.MarkFace,
                new Vector2(chosenBox[0], chosenBox[2]), new Vector2(chosenBox[1], chosenBox[3]), 0.0));
            foreach (Stroke stroke in chosen)
            {
                // Each stroke becomes one scribe contour on the mark face, keeping each point's
                // radius.
                var contour = new DstvScribeContour(MarkingProperties.WeldScribeMarkType) { Face = leg.MarkFace };
                foreach (StrokePoint point in stroke.StrokePoints)
                {
                    contour.MarkPoint.Add(new DstvScribePoint { Face = leg.MarkFace, X = point.X, Y = point.Y, Radius = point.Radius });
                }
                data.MarkContours.Add(contour);
            }
        }

        /// <summary>
        /// The placements to try: first those that put the diagram on the side of the leg given,
        /// then the others.
        /// </summary>
        private static IEnumerable<LeaderPointPlacement> Placements(DiagramSide side)
        {
            // Two placements are preferred per side: Below gives TopLeft and TopRight, Left gives
            // BottomRight and TopRight, Right gives BottomLeft and TopLeft, and any other side
            // gives BottomLeft and BottomRight.
            var preferred = new List<LeaderPointPlacement>();
            switch (side)
            {
                case DiagramSide.Below:
                    preferred.Add(LeaderPointPlacement.TopLeft);
                    preferred.Add(LeaderPointPlacement.TopRight);
                    break;
                case DiagramSide.Left:
                    preferred.Add(LeaderPointPlacement.BottomRight);
                    preferred.Add(LeaderPointPlacement.TopRight);
                    break;
                case DiagramSide.Right:
                    preferred.Add(LeaderPointPlacement.BottomLeft);
                    preferred.Add(LeaderPointPlacement.TopLeft);
                    break;
                default:
                    preferred.Add(LeaderPointPlacement.BottomLeft);
                    preferred.Add(LeaderPointPlacement.BottomRight);
                    break;
            }
            // The remaining placements follow in the order Enum.GetValues returns them, with the
            // preferred two removed so that none is tried twice.
            return preferred.Concat(((LeaderPointPlacement[])Enum.GetValues(typeof(LeaderPointPlacement))).Except(preferred));
        }
    }
}

/*
 * For each secondary part of an assembly other than the main part, finds the plane face of it that
 * lies on one of the main part's NC faces, projects that face's outline onto that NC face, and
 * writes the marks chosen for the part's shape into the main part's NC data. Each part gets its
 * marks as mark contours plus one comment block that carries the same marks under the main and
 * secondary GUIDs. Parts the DstvTransformation calls reject are recorded in Failures and dropped.
 * Parts with no NC data or no resting face are skipped without a record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.AWS;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Applications.StruWalker.Core.LayoutMarking;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Face = TALLENEX.StruCam.Face;

namespace TALLENEX.Applications.StruWalker.Controls.LayoutMarking
{
    /// <summary>
    /// Marks where the secondary parts of an assembly go on its main part: for each part, the
    /// outline of its face that rests on the main part is laid onto the main part's NC data, and
    /// reduced to the marks that the settings ask for the part's kind of section.
    /// </summary>
    internal class AssemblyLayoutMarking
    {
        private readonly LayoutMarkingSettings mSettings;

        public AssemblyLayoutMarking(LayoutMarkingSettings settings)
        {
            mSettings = settings;
        }

        /// <summary>
        /// Why parts could not be marked, by their GUID.
        /// </summary>
        public Dictionary<Guid, WeldLayoutPlacementResult> Failures { get; } = new Dictionary<Guid, WeldLayoutPlacementResult>();

        public void MarkAssembly(Assembly assembly, Entity mainPart, DstvData mainData)
        {
            var marking = new WeldMarking.AssemblyMarking(assembly);
            // The main part is removed so it is never marked onto itself.
            List<Entity> secondaryParts = marking.SecondaryParts.Where(part => part != mainPart).ToList();
            var transformation = new DstvTransformation(mainPart);
            transformation.FilterOutSecondaryPartsWithUnSupportedDstv(secondaryParts, Failures);
            // Parts without a parseable GUID all map to Guid.Empty here, so a failure stored under
            // Guid.Empty drops every such part.
            secondaryParts.RemoveAll(part => Failures.ContainsKey(GuidOf(part)));

            Vector3 adjustment = transformation.GetMainMemberTranslationAdjustment(mainData);
            var placed = new Dictionary<Entity, SeconardaryPartTransformations>();
            transformation.CreateDstvTransformationsForSecondaryParts(Failures, adjustment, placed, secondaryParts);

            var faceMap = new DstvFaceMap(mainData);
            // Worked out once, before any marks are added, so marks written during the loop cannot
            // change which level is used; holes that are punch marks do not count.
            bool mainHasHoles = mainData.Holes.Any(hole => !hole.IsAPopMark()) || mainData.InternalContours.Count > 0;
            foreach (KeyValuePair<Entity, SeconardaryPartTransformations> pair in placed)
            {
                DstvData secondaryData = pair.Key.GetDstvDataForEntity();
                Matrix3 rotation = pair.Value.SecondaryToMainPart.Matrix3;
                Vector3 translation = pair.Value.SecondaryToMainPart.Translation;

                TALLENEX.Shared.Geometry.SolidModel.Face restingFace;
                Face markFace;
                // The short-circuit means no resting face is searched for when the part has no NC
                // data.
                if (secondaryData == null || !FindRestingFace(pair.Key, faceMap, rotation, translation, out restingFace, out markFace))
                {
                    continue;
                }

                // Key points are in the secondary part's space; rotation and translation below
                // take them into the main part's space before they are projected onto markFace.
                List<Vector3> points = DstvPlateOrientation.GetBimReviewKeyPoints(restingFace).Select(point => point.Item1).ToList();
                var outline = new DstvScribeContour(mSettings.ScribingMarkType) { Face = markFace };
                foreach (Vector3 point in points)
                {
                    LayoutMarkingHelper.SetScribePoint(markFace, outline, rotation * point + translation);
                }

                var marks = new List<DstvScribeContour>();
                // The outline holds every side; Mark reduces it to the marks the settings ask for
                // and puts them in marks.
                Mark(secondaryData, mainHasHoles, rotation, translation, marks, mainData, points, restingFace, markFace, outline);

                var block = new DstvCommentBlock
                {
                    TypeOfBlock = DstvCommentBlock.BlockType.LayoutMarking,
                    BlockData = new DstvCommentLayoutMarkingData(GuidOf(mainPart), GuidOf(pair.Key))
                };
                // Each mark is added both to the main data's contours and to the block that ties
                // it to this part.
                foreach (DstvScribeContour mark in marks)
                {
                    mainData.MarkContours.Add(mark);
                    block.ItemsInBlock.Add(mark);
                }
                mainData.CommentBlocks.Add(block);
            }
        }

        private void Mark(DstvData secondaryData, bool mainHasHoles, Matrix3 rotation, Vector3 translation, List<DstvScribeContour> marks, DstvData mainData,
            List<Vector3> points, TALLENEX.Shared.Geometry.SolidModel.Face restingFace, Face markFace, DstvScribeContour outline)
        {
            DstvUtility.Shape shape = secondaryData.Header.Shape;
            PROFILEMARKINGWITHOUTHOLES withoutHoles;
            // A shape with no setting falls back to the fullest level, Highest.
            if (!mSettings.ProfilesWithoutHoles.TryGetValue(shape, out withoutHoles))
            {
                withoutHoles = PROFILEMARKINGWITHOUTHOLES.Highest;
            }
            PROFILEMARKINGWITHHOLES withHoles;
            if (!mSettings.ProfilesWithHoles.TryGetValue(shape, out withHoles))
            {
                withHoles = PROFILEMARKINGWITHHOLES.Highest;
            }

            switch (shape)
            {
                case DstvUtility.Shape.Plate:
                    new MarkBShape().MarkBShapeDraw(marks, mainData, withoutHoles, outline, mSettings.PlateCentreLineLength);
                    break;
                case DstvUtility.Shape.I:
                case DstvUtility.Shape.UC:
                case DstvUtility.Shape.UB:
                    // A main part with holes uses the with-holes level; otherwise the
                    // without-holes level applies.
                    if (mainHasHoles)
                    {
                        new MarkIShape().MarkIShapeDraw_WithHoles(withHoles, rotation, translation, null, marks, mainData, secondaryData, points, restingFace, markFace, mSettings.ScribingMarkType, outline);
                    }
                    else
                    {
                        new MarkIShape().MarkIShapeNoHolesDraw(withoutHoles, rotation, translation, null, marks, mainData, secondaryData, points, restingFace, markFace, mSettings.ScribingMarkType, outline);
                    }
                    break;
                case DstvUtility.Shape.L:
                case DstvUtility.Shape.UA:
                    new MarkLShape().MarkLShapeDraw(withoutHoles, rotation, translation, null, marks, mainData, secondaryData, outline, points, restingFace, markFace, mSettings.ScribingMarkType);
                    break;
                // Any other shape gets the whole outline as its one mark, with no reduction.
                default:
                    marks.Add(outline);
                    break;
            }
        }

        /// <summary>
        /// The plane face of the part whose corners all land on one marking face of the main part.
        /// </summary>
        private static bool FindRestingFace(Entity part, DstvFaceMap faceMap, Matrix3 rotation, Vector3 translation,
            out TALLENEX.Shared.Geometry.SolidModel.Face restingFace, out Face markFace)
        {
            restingFace = null;
            markFace = Face.None;
            BrepSolid solid = part.Body.ExtractBrepSolid();
            foreach (TALLENEX.Shared.Geometry.SolidModel.Face face in solid.FaceList)
            {
                // Only plane faces with at least one loop can rest flat on the main part.
                if (!(face.Surface is TALLENEX.Shared.Geometry.SolidModel.Plane) || face.LoopList.Count == 0)
                {
                    continue;
                }
                // Corners are taken into the main part's space so they can be compared with its NC
                // faces.
                List<Vector3> corners = face.VertexList.Select(vertex => rotation * vertex.Position + translation).ToList();
                Face found, insideFlange;
                bool onEdge, alongExternal, alongInternal, outside, onWeb;
                Vector2[] externalEdge, internalEdge;
                faceMap.DstvFaceForWeld(corners, false, 0.0, 0.0, out found, out insideFlange, out onEdge, out alongExternal, out alongInternal,
                    out outside, out onWeb, out externalEdge, out internalEdge);
                // The first face in FaceList order that passes wins; it must map to a face, not be
                // outside or on an edge, and not be inside a flange.
                if (!outside && !onEdge && insideFlange == Face.None && found != Face.None)
                {
                    restingFace = face;
                    markFace = found;
                    return true;
                }
            }
            return false;
        }

        private static Guid GuidOf(Entity entity)
        {
            string text;
            Guid guid;
            // Guid.Empty when the GUID attribute is missing or does not parse.
            return entity.GetAttribute("GUID", out text) && Guid.TryParse(text, out guid) ? guid : Guid.Empty;
        }
    }
}

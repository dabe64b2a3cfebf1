using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;
using Face = TALLENEX.StruCam.Face;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>
    /// The faces of a piece in its NC space: x runs along the piece from its start, y up its
    /// height from the bottom face and z across its width from the front. For an I section the
    /// front and back faces are the two sides of the web; for a plate they are its two sides,
    /// with the thickness along z; any other section is taken by its bounding faces.
    /// </summary>
    public class DstvFaceMap
    {
        private const double Tolerance = 1.0;

        private readonly DstvData mData;

        private class FacePlane
        {
            public Face Face;
            public int Axis;          // 1 for y, 2 for z
            public double Position;
            public double From;       // extent of the other cross axis
            public double To;
            public bool IsDstvFace;
            public Face InsideFlange = Face.None;
        }

        private readonly List<FacePlane> mPlanes = new List<FacePlane>();

        public DstvFaceMap(DstvData dstvData)
        {
            mData = dstvData;
            DstvHeader header = dstvData.Header;
            Length = header.Length;
            Height = header.ProfileHeight;
            Width = header.FlangeWidth;
            double tw = header.WebThickness;
            double tf = header.FlangeThickness;

            switch (header.Shape)
            {
                case DstvUtility.Shape.I:
                case DstvUtility.Shape.UC:
                case DstvUtility.Shape.UB:
                    Add(Face.BottomFace, 1, 0.0, 0.0, Width, true);
                    Add(Face.TopFace, 1, Height, 0.0, Width, true);
                    Add(Face.FrontFace, 2, 0.5 * (Width - tw), tf, Height - tf, true);
                    Add(Face.BackFace, 2, 0.5 * (Width + tw), tf, Height - tf, true);
                    mPlanes.Add(new FacePlane { Face = Face.None, Axis = 1, Position = tf, From = 0.0, To = Width, InsideFlange = Face.BottomFace });
                    mPlanes.Add(new FacePlane { Face = Face.None, Axis = 1, Position = Height - tf, From = 0.0, To = Width, InsideFlange = Face.TopFace });
                    Add(Face.FrontFace, 2, 0.0, 0.0, Height, false);
                    Add(Face.BackFace, 2, Width, 0.0, Height, false);
                    break;
                case DstvUtility.Shape.Plate:
                    Add(Face.FrontFace, 2, 0.0, 0.0, Height, true);
                    Add(Face.BackFace, 2, Width, 0.0, Height, true);
                    Add(Face.FrontFace, 1, 0.0, 0.0, Width, false);
                    Add(Face.FrontFace, 1, Height, 0.0, Width, false);
                    break;
                default:
                    Add(Face.BottomFace, 1, 0.0, 0.0, Width, true);
                    Add(Face.TopFace, 1, Height, 0.0, Width, true);
                    Add(Face.FrontFace, 2, 0.0, 0.0, Height, true);
                    Add(Face.BackFace, 2, Width, 0.0, Height, true);
                    break;
            }
        }

        public double Length { get; private set; }
        public double Height { get; private set; }
        public double Width { get; private set; }

        private void Add(Face face, int axis, double position, double from, double to, bool isDstvFace)
        {
            mPlanes.Add(new FacePlane { Face = face, Axis = axis, Position = position, From = from, To = to, IsDstvFace = isDstvFace });
        }

        /// <summary>
        /// A point of NC space as it lies on a face: x along the piece and y across the face.
        /// </summary>
        public static Vector2 ProjectVector3OntoDstvFace(Face face, Vector3 point)
        {
            return face == Face.TopFace || face == Face.BottomFace
                ? new Vector2(point.X, point.Z)
                : new Vector2(point.X, point.Y);
        }

        private static bool OnPlane(FacePlane plane, Vector3 point, double tolerance)
        {
            double across = plane.Axis == 1 ? point.Z : point.Y;
            double normal = plane.Axis == 1 ? point.Y : point.Z;
            return Math.Abs(normal - plane.Position) <= tolerance &&
                   across >= plane.From - tolerance && across <= plane.To + tolerance;
        }

        /// <summary>
        /// Works out the face a weld leg (points in NC space) is marked on. A leg on a side face
        /// of the piece is on an edge face and is marked on the face beside it; a leg on the inside
        /// of an I section's flange is marked on the web side it is nearest to, and on the web
        /// itself when it is close enough to it. A leg along an outline of the mark face also gives
        /// that outline's edge.
        /// </summary>
        public void DstvFaceForWeld(List<Vector3> legPoints, bool isArc, double rootOpening, double size,
            out Face markFace, out Face insideFlangeFace, out bool onEdgeFace,
            out bool runsAlongExternalContourBounds, out bool runsAlongInternalContourBounds,
            out bool outsideAllFaces, out bool isInsideFlangeLegToBeMarkedOnWeb,
            out Vector2[] externalContourEdge, out Vector2[] internalContourEdge)
        {
            markFace = Face.None;
            insideFlangeFace = Face.None;
            onEdgeFace = false;
            runsAlongExternalContourBounds = false;
            runsAlongInternalContourBounds = false;
            outsideAllFaces = false;
            isInsideFlangeLegToBeMarkedOnWeb = false;
            externalContourEdge = null;
            internalContourEdge = null;

            double tolerance = Tolerance + Math.Abs(rootOpening);
            FacePlane found = mPlanes.FirstOrDefault(plane => plane.IsDstvFace && legPoints.All(point => OnPlane(plane, point, tolerance)))
                              ?? mPlanes.FirstOrDefault(plane => legPoints.All(point => OnPlane(plane, point, tolerance)));
            if (found == null)
            {
                outsideAllFaces = true;
                return;
            }

            if (found.InsideFlange != Face.None)
            {
                insideFlangeFace = found.InsideFlange;
                double webCentre = 0.5 * Width;
                double meanZ = legPoints.Average(point => point.Z);
                markFace = meanZ < webCentre ? Face.FrontFace : Face.BackFace;
                double webFace = meanZ < webCentre ? 0.5 * (Width - mData.Header.WebThickness) : 0.5 * (Width + mData.Header.WebThickness);
                isInsideFlangeLegToBeMarkedOnWeb = legPoints.All(point => Math.Abs(point.Z - webFace) <= size + tolerance + mData.Header.Radius);
                return;
            }

            Face face = found.Face;
            markFace = face;
            onEdgeFace = !found.IsDstvFace;
            if (onEdgeFace)
            {
                return;
            }

            List<Vector2> onFace = legPoints.Select(point => ProjectVector3OntoDstvFace(face, point)).ToList();
            externalContourEdge = FindContourEdge(mData.ExternalContours, markFace, onFace, tolerance);
            runsAlongExternalContourBounds = externalContourEdge != null;
            internalContourEdge = FindContourEdge(mData.InternalContours, markFace, onFace, tolerance);
            runsAlongInternalContourBounds = internalContourEdge != null;
        }

        /// <summary>
        /// The edge of a contour on the face that every point lies along; null when none.
        /// </summary>
        private static Vector2[] FindContourEdge(List<DstvContour> contours, Face face, List<Vector2> points, double tolerance)
        {
            foreach (DstvContour contour in contours.Where(c => c.Face == face))
            {
                for (int i = 0; i < contour.ContourPoints.Count - 1; i++)
                {
                    var a = new Vector2(contour.ContourPoints[i].X, contour.ContourPoints[i].Y);
                    var b = new Vector2(contour.ContourPoints[i + 1].X, contour.ContourPoints[i + 1].Y);
                    double length = (b - a).Length();
                    if (length < tolerance)
                    {
                        continue;
                    }
                    Vector2 direction = (b - a) / length;
                    bool along = points.All(point =>
                    {
                        double t = (point - a) % direction;
                        return t >= -tolerance && t <= length + tolerance && Math.Abs((point - a) * direction) <= tolerance;
                    });
                    if (along)
                    {
                        return new[] { a, b };
                    }
                }
            }
            return null;
        }
    }
}

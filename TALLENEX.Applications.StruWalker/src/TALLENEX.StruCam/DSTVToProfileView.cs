using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.StruCam
{
    /// <summary>
    /// Maps positions on a face of the NC data onto the piece drawing, where the piece is seen
    /// from the front with its start on the left. NC positions run along the piece from its start
    /// and across each face from the edge nearest the viewer, except the bottom face, which the
    /// drawing shows as seen from below.
    /// </summary>
    public static class DSTVToProfileView
    {
        /// <summary>
        /// Whether the drawing runs the length the other way from the NC data. Both start at the
        /// piece's start, so it never does.
        /// </summary>
        public static bool XFlip(DstvData dstvData)
        {
            return false;
        }

        /// <summary>
        /// Whether the drawing measures across the face from the other edge.
        /// </summary>
        public static bool YFlip(DstvData dstvData, Face dstvFace)
        {
            return dstvFace == Face.BottomFace;
        }

        /// <summary>
        /// The face of the drawing that shows the given face of the NC data.
        /// </summary>
        public static Face DstvFaceToPieceViewFace(DstvData dstvData, Face dstvFace)
        {
            return dstvFace;
        }

        public static Vector2 TransformPos(DstvData dstvData, Face dstvFace, Vector2 dstvPos)
        {
            Vector2 position = dstvPos;

            // The front and back faces span the profile height; the top and bottom faces span the
            // flange width.
            double faceWidth = (dstvFace == Face.Dorsal) || (dstvFace == Face.Ventral)
                ? dstvData.Header.ProfileHeight
                : dstvData.Header.FlangeWidth;

            if (YFlip(dstvData, dstvFace))
            {
                position.Y = faceWidth - position.Y;
            }
            if (XFlip(dstvData))
            {
                position.X = dstvData.Header.Length - position.X;
            }
            return position;
        }
    }
}

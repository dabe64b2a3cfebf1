/*
 * Mirrors positions and direction vectors on a DSTV face, using the X and Y flip decisions from
 * DSTVToProfileView. Each mirror is its own inverse, so applying it twice returns the input.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.DSTV;
using TALLENEX.StruCam;

namespace TALLENEX.Applications.StruWalker
{
    public class ProfileViewToDSTV
    {
        public static Vector2 TransformPos(DstvData dstvData, Face dstvFace, Vector2 dstvPos)
        {
            Vector2 position = dstvPos;

            // Dorsal and Ventral faces span the profile height, and any other face spans the
            // flange width, so that is the range Y is mirrored over.
            double profileHeight = ((dstvFace == Face.Dorsal) || (dstvFace == Face.Ventral)
                                        ? dstvData.Header.ProfileHeight
                                        : dstvData.Header.FlangeWidth);

            float length = (float)dstvData.Header.Length;

            bool xFlip = DSTVToProfileView.XFlip(dstvData);
            if (DSTVToProfileView.YFlip(dstvData, dstvFace))
            {
                position.Y = profileHeight - position.Y;
            }
            if (xFlip)
            {
                // With a length of 1000, X 200 becomes 800.
                position.X = length - position.X;
            }

            return position;
        }

        public static Vector2 TransformVector(DstvData dstvData, Face dstvFace, Vector2 dstvVector)
        {
            Vector2 vector = dstvVector;

            bool xFlip = DSTVToProfileView.XFlip(dstvData);
            if (DSTVToProfileView.YFlip(dstvData, dstvFace))
            {
                // A vector has no origin, so a flip only negates the component instead of
                // subtracting it from the face extent.
                vector.Y = -vector.Y;
            }
            if (xFlip)
            {
                vector.X = -vector.X;
            }

            return vector;
        }
    }
}

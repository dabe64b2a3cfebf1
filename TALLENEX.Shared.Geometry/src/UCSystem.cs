using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A user coordinate system set by three points: the origin at the first, X toward the second,
    /// and the XY plane through the third, with Y on the third point's side. The default one is
    /// the world system.
    /// </summary>
    [Serializable()]
    public class UCSystem
    {
        public enum ErrorCode
        {
            NoError = 0,
            /// <summary>
            /// The three points lie on one line (or two coincide), so they set no plane.
            /// </summary>
            Colinear = 1,
        }

        private Vector3 mOrigin = Vector3.Zero;
        private Vector3 mAxisX = Vector3.XAxis;
        private Vector3 mAxisY = Vector3.YAxis;
        private Vector3 mAxisZ = Vector3.ZAxis;

        public UCSystem()
        {
        }

        /// <summary>
        /// On collinear points error is set to Colinear and the system stays the world system.
        /// </summary>
        public UCSystem(Vector3 origin, Vector3 pointOnX, Vector3 pointInPlane, ref ErrorCode error)
        {
            Vector3 axisX = pointOnX - origin;
            Vector3 axisZ = axisX * (pointInPlane - origin);
            if (!axisX.Normalize() || axisZ.Length() <= 1e-9 * axisX.Length() * (pointInPlane - origin).Length() || !axisZ.Normalize())
            {
                error = ErrorCode.Colinear;
                return;
            }
            mOrigin = origin;
            mAxisX = axisX;
            mAxisZ = axisZ;
            mAxisY = axisZ * axisX;
            error = ErrorCode.NoError;
        }

        public Vector3 WorldToUCS(Vector3 position)
        {
            Vector3 offset = position - mOrigin;
            return new Vector3(offset % mAxisX, offset % mAxisY, offset % mAxisZ);
        }

        public Vector3 UCSToWorld(Vector3 position)
        {
            return mOrigin + position.X * mAxisX + position.Y * mAxisY + position.Z * mAxisZ;
        }
    }
}

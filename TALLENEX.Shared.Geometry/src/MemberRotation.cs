using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// The rotation of a member about its own axis.
    /// </summary>
    public static class MemberRotation
    {
        /// <summary>
        /// The angle in degrees, about the member axis from start to end, that turns the member's
        /// unrotated Y axis toward the third point. Unrotated, Y is the part of the world Z axis
        /// square to the member, or the world X axis for a vertical member. iret is 1, with rot
        /// unchanged, when the member has no length or the third point lies on its axis.
        /// </summary>
        public static void CalRot(Vector3 start, Vector3 end, Vector3 thirdPoint, ref double rot, ref int iret)
        {
            Vector3 axis = end - start;
            if (!axis.Normalize())
            {
                iret = 1;
                return;
            }

            Vector3 toPoint = thirdPoint - start;
            Vector3 actualY = toPoint - (toPoint % axis) * axis;
            if (actualY.Length() <= 1e-9 * Math.Max(1d, toPoint.Length()))
            {
                iret = 1;
                return;
            }

            Vector3 reference = Math.Abs(axis % Vector3.ZAxis) > 1d - 1e-9 ? Vector3.XAxis : Vector3.ZAxis;
            Vector3 defaultY = reference - (reference % axis) * axis;

            rot = defaultY.AngleWithVector(actualY, axis);
            iret = 0;
        }
    }
}

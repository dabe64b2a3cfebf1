using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// A clipping plane through Origin, turned by Rotation from the XY plane: its normal is the
    /// rotated Z axis and the side the normal points to is kept. Active marks the plane being
    /// edited; Enabled whether it clips.
    /// </summary>
    [Serializable]
    public class ClipPlane
    {
        public ClipPlane()
            : this(Quaternion.Identity, Vector3.Zero, false, false)
        {
        }

        public ClipPlane(Quaternion rotation, Vector3 origin, bool enabled, bool active)
        {
            Rotation = rotation;
            Origin = origin;
            Enabled = enabled;
            Active = active;
        }

        public Quaternion Rotation { get; set; }
        public Vector3 Origin { get; set; }
        public bool Enabled { get; set; }
        public bool Active { get; set; }

        public Vector3 Normal
        {
            get { return Rotation * Vector3.ZAxis; }
        }

        /// <summary>
        /// The plane as an equation. Setting it moves Origin to the point of the plane nearest the
        /// world origin and turns the Z axis onto its normal by the shortest rotation.
        /// </summary>
        public Plane Plane
        {
            get { return new Plane(Normal, Origin); }
            set
            {
                Vector3 normal = value.Normal;
                double length = normal.Length();
                normal = normal / length;
                Origin = (-value.D / length) * normal;

                Vector3 axis = Vector3.ZAxis * normal;
                double cosine = Math.Max(-1.0, Math.Min(1.0, Vector3.ZAxis % normal));
                if (axis.Length() < 1e-12)
                {
                    // Parallel to Z: no turn, or half a turn about X.
                    Rotation = cosine > 0 ? Quaternion.Identity : Quaternion.AxisAngleRotation(Vector3.XAxis, Math.PI);
                }
                else
                {
                    axis.Normalize();
                    Rotation = Quaternion.AxisAngleRotation(axis, Math.Acos(cosine));
                }
            }
        }
    }
}

using System;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    [Serializable]
    public abstract class Surface
    {
        // Transforms the surface from the global into the local coordinate system
        // N.B. input transformation matrix contains transformation to be applied if local->global
        internal abstract void TransformGlobalToLocal(CoordinateSystem local);
        // Transforms the surface from local into global coordinate system
        // N.B. input transformation matrix contains transformation to be applied if local->global
        internal abstract void TransformLocalToGlobal(CoordinateSystem local);
        internal abstract void Transform(Matrix4 transform);
        internal abstract Surface Clone();
        public abstract Vector3 EvaluatePosition(Vector2 uv);
        public abstract Vector3 EvaluateNormal(Vector2 uv);
        /// <summary>
        /// Return the nearest surface parameters (u,v) to a given position (x,y,z)
        /// </summary>
        public abstract Vector2 NearParameters(Vector3 pos);
        public abstract void Reverse();
        /// <summary>
        /// Finds the normal by projecting to the nearest parameters first, so the result is only as
        /// accurate as NearParameters for points that lie off the surface.
        /// </summary>
        public Vector3 NormalAtPosition(Vector3 position)
        {
            Vector2 param = NearParameters(position);
            return EvaluateNormal(param);
        }
    }
}

/*
 * Uniform is the abstract handle for one shader uniform. Backend subclasses implement the typed
 * setters, and the base Initialize records only the name that Program uses as the registry key.
 */
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public abstract class Uniform
    {
        protected string mName;

        public abstract void SetValue(float value);
        public abstract void SetValue(int value);
        public abstract void SetValue(Vec4 value);
        public abstract void SetValue(TALLENEX.Shared.Geometry.Matrix4 value);
        public abstract void SetValueMatrix(float[] value);

        protected Uniform()
        {
        }

        public string Name
        {
            get { return mName; }
        }

        public virtual bool Initialize(string name, Program program)
        {
            mName = name;
            return true;
        }
    }
}

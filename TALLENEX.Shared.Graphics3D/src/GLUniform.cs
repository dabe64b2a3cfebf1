/*
 * Links one named uniform of a linked GL program by resolving its location once. Its setters then
 * upload float, int, vector and matrix values while that program is in use.
 */
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Summary description for GLUniform.
	/// </summary>
	public class GLUniform : Uniform
	{
		private int mLocation;

		public GLUniform() : base()
		{
		}

		public void Uniform()
		{
		}

		public override bool Initialize(string name, Program program)
		{		
			base.Initialize(name, program);
			
			GLProgram glProgram = program as GLProgram;
			if (glProgram != null)
				mLocation = OpenGLExtensions.GetUniformLocationARB(glProgram.ProgramHandle, name);
			
			// GL returns -1 for a name that is absent or optimised out, and with that location
			// every setter does nothing.
			return mLocation != -1;
		}


		public override void SetValue(float value)
		{
			if (mLocation != -1)
				OpenGLExtensions.Uniform1fARB(mLocation, value);
		}

		public override void SetValue(int value)
		{
			if (mLocation != -1)
				OpenGLExtensions.Uniform1iARB(mLocation, value);
		}

        public override void SetValue(Geometry.Vec4 value)
        {
			if (mLocation != -1)
				OpenGLExtensions.Uniform4fvARB(mLocation, 1, (float[])value);
		}

        public override void SetValue(Geometry.Matrix4 value)
        {
            if (mLocation != -1)
				OpenGLExtensions.UniformMatrix4fvARB(mLocation, 1, false, value.ToFloatArray());
		}

        public override void SetValueMatrix(float[] value)
        {
            if (mLocation != -1)
				OpenGLExtensions.UniformMatrix4fvARB(mLocation, 1, false, value);
        }
    }
}

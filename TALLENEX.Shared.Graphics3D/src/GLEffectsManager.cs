/*
 * Chooses between two GLSL shader generations from the driver's reported shading-language version.
 * The renderer sees that choice as a shader filename suffix and a uniform-block switch.
 * ResolveShaderLanguageVersion must run while a GL context is current and before the other
 * queries, because they read the static version it sets.
 */
using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Computer Graphics Render Library in C#
	/// These Classes are OpenGL specific.
	/// </summary>
	public class GLEffectsManager : EffectsManager
	{
		private enum Version
		{
			V11,
			V33
		}

		/// <summary>
		/// The field is static, so every instance shares one detected version. Until it is resolved
		/// it holds V11, the enum's zero value.
		/// </summary>
		private static Version mGLSLVersion;

		public GLEffectsManager()
			: base()
		{

		}

		public override void PostInitialiseValidate()
		{

		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			base.Dispose(disposing);
		}

        public override bool Disabled()
        {
            return Render.SafeRenderingMode;
        }

		public override void OnActiveProgramChanged()
		{
		}

		public override void RegisterProgram(Program program)
		{			
		}

		public override void ResolveShaderLanguageVersion()
		{
            int[] version = new int[2];

			try			
			{
				string[] versionString = OpenGL.glGetString(OpenGL.GL_SHADING_LANGUAGE_VERSION).Split(new char[] { '.', ' ' });
				string[] versionGLString = OpenGL.glGetString(OpenGL.GL_VERSION).Split(new char[] { '.' });



				// For example, "4.60 build" splits into 4, 60 and build, and only the first digit
				// of the minor part is kept, giving {4, 6} and so V33. "3.20" gives {3, 2} and
				// stays V11, and unparsable text leaves {0, 0}.
				version = new int[] { Convert.ToInt32(versionString[0]), Convert.ToInt32(versionString[1].Substring(0, 1)) };
											   
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{				
			}
			
			if (version[0] > 3 || (version[0] == 3 && version[1] == 3))
			{
				mGLSLVersion = Version.V33;
			}
			else
			{				
				mGLSLVersion = Version.V11;
			}
		}

		public override bool ShadersUseUniformBlocks()
		{
			return Render.Impl.IsUniformBufferObjectSupported() && mGLSLVersion > Version.V11;
		}

		public override string GetShaderFilenamePostfix()
		{
			string postfix = "";
			
			if (mGLSLVersion == Version.V33)
				postfix = "3_3";
			else
				postfix = "1_1";

			return postfix;
		}

		public override float[] ToShaderMatrix(TALLENEX.Shared.Geometry.Matrix4 m)
		{
			return m.ToFloatArray();
		}

		/// <summary>
		/// The view and projection matrices are not used; the plane's components are returned after
		/// passing through float.
		/// </summary>
		public override TALLENEX.Shared.Geometry.Vector4 ToShaderClipPlane(Vector4 planeEquation, Matrix4 matView, Matrix4 matProj)
		{
			return new Vector4((float)planeEquation.X, (float)planeEquation.Y, (float)planeEquation.Z, (float)planeEquation.W);
		}
	}
}

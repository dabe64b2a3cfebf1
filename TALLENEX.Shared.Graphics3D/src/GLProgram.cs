/*
 * Wraps an OpenGL program object built from one vertex shader and one fragment shader. Link
 * creates the object, attaches the shaders and binds five fixed vertex attribute names to fixed
 * locations. It then links, stores the status in mLinked and writes the info log to a file and the
 * console. Use and Stop track mActive so the program is switched only when that state changes. The
 * location getters report the locations bound during Link.
 */
using System;
using System.Linq;
using System.Text;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Summary description for OpenGLProgram.
	/// </summary>
	public class GLProgram : Program
	{
		/// <summary>
		/// GL enum values for the per-stage uniform limits, which DEBUGOutputActiveUniforms
		/// queries.
		/// </summary>
		private const uint GL_MAX_VERTEX_UNIFORM_COMPONENTS = 0x8B4A;
		private const uint GL_MAX_FRAGMENT_UNIFORM_COMPONENTS = 0x8B49;

		private uint mProgramHandle;
		private uint mLocationPos;
		private uint mLocationNormal;
		private uint mLocationColor;
		private uint mLocationUV0;
		private uint mLocationUV1;

		public uint ProgramHandle { get { return mProgramHandle; } }
		
		public GLProgram() : base()
		{
        }

		public override void OnRegisteredUniform(Uniform uniform)
		{
		}

		public override void OnRegisteredUniformBlock(UniformBlock uniformBlock, int shaderTypeBindingBitMask)
		{
		}

        public override string WriteLinkLog()
        {
            int[] length = new int[1];
            int[] numChars = new int[1];
            StringBuilder sb = new StringBuilder();            

            // The reported length includes the terminating null, so a builder of that size holds
            // the whole log.
            OpenGLExtensions.GetProgramiv(mProgramHandle, OpenGL.GL_INFO_LOG_LENGTH, length);

            // length may be 0 if there is no info log

            if (length[0] > 0)
            {
                sb = new StringBuilder(length[0]);
                OpenGLExtensions.GetInfoLogARB(mProgramHandle, length[0], numChars, sb);
            }

			try
			{
				// The entry is appended, not overwritten, to ShaderLog.txt under a fixed subfolder
				// of the machine-wide application data folder.
				string directoryPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Northwind Group\\BIMReview");
				string filePath = System.IO.Path.Combine(directoryPath,"ShaderLog.txt");
			
				
				if (!System.IO.Directory.Exists(directoryPath))
				    System.IO.Directory.CreateDirectory(directoryPath);

				using (System.IO.StreamWriter logWriter = new System.IO.StreamWriter(filePath, true)) 
				{
					if (mLinked)
						logWriter.WriteLine(mName + " Link OK: " + sb);
					else
						logWriter.WriteLine(mName + " Link Failed: " + sb);
				}
			}
			catch(UnauthorizedAccessException)
			{
                // If the machine-wide folder can't be written, the same entry goes under the
                // per-user local application data folder instead. Any other I/O error propagates
                // to Link.
                string directoryPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Contoso_Group\\BIMReview");
				string filePath = System.IO.Path.Combine(directoryPath,"ShaderLog.txt");
			
				
				if (!System.IO.Directory.Exists(directoryPath))
					System.IO.Directory.CreateDirectory(directoryPath);

				using (System.IO.StreamWriter logWriter = new System.IO.StreamWriter(filePath, true)) 
				{
					if (mLinked)
						logWriter.WriteLine(mName + " Link OK: " + sb);
					else
						logWriter.WriteLine(mName + " Link Failed: " + sb);
				}
			}

            // Returns the log text, or an empty string when the driver reports no log.
            return sb.ToString();
        }

		public override bool Link()
		{
			// If either shader is missing, nothing is created and the earlier link result is
			// returned unchanged.
			if (mVertexShader == null || mFragmentShader == null)
				return mLinked;

			// Each pass past the check creates a new program object, and its handle replaces the
			// stored one.
			mProgramHandle = OpenGLExtensions.CreateProgramObjectARB();

			// A shader of another type casts to null and is not attached.
			GLShader vertex = mVertexShader as GLShader;
			GLShader fragment = mFragmentShader as GLShader;
			
			if (vertex != null)
				OpenGLExtensions.AttachObjectARB(mProgramHandle, vertex.ShaderHandle);
			if (fragment != null)
				OpenGLExtensions.AttachObjectARB(mProgramHandle, fragment.ShaderHandle);

			mLocationPos =DefaultVertexLocation;
			mLocationNormal = DefaultNormalLocation;
			mLocationColor = DefaultColorLocation;
			mLocationUV0 = DefaultTex0Location;
			mLocationUV1 = DefaultTex1Location;		

			// The attribute names reach the binding as bytes in the system default code page.
			byte[] VPOS = System.Text.Encoding.Default.GetBytes("vPos".ToArray());
			byte[] VNORM = System.Text.Encoding.Default.GetBytes("vNorm".ToArray());
			byte[] VCOLOR = System.Text.Encoding.Default.GetBytes("vColor".ToArray());
			byte[] VUV0 = System.Text.Encoding.Default.GetBytes("vUV0".ToArray());
			byte[] VUV1 = System.Text.Encoding.Default.GetBytes("vUV1".ToArray());

			// Locations must be bound before LinkProgramARB, because bindings made after a link
			// take effect only at the next link.
			OpenGLExtensions.BindAttribLocationARB(mProgramHandle, mLocationPos, VPOS);
			OpenGLExtensions.BindAttribLocationARB(mProgramHandle, mLocationNormal, VNORM);
			OpenGLExtensions.BindAttribLocationARB(mProgramHandle, mLocationColor, VCOLOR);
			OpenGLExtensions.BindAttribLocationARB(mProgramHandle, mLocationUV0, VUV0);
            OpenGLExtensions.BindAttribLocationARB(mProgramHandle, mLocationUV1, VUV1);

			OpenGLExtensions.LinkProgramARB(mProgramHandle);

			int[] online = new int[1];
			OpenGLExtensions.GetProgramiv(mProgramHandle, OpenGL.GL_LINK_STATUS, online);
			mLinked = online[0] == 1;

			// WriteLinkLog never returns null, so the log is echoed to the console on every link.
			string log = WriteLinkLog();
			if (log != null)
				System.Console.WriteLine("Program '" + mName + "' link log: " + log);

			return mLinked;
		}		

		public override bool Use()
		{
			// Returns false if the program is not linked. Repeat calls while it is active skip the
			// GL call.
			if (mLinked && !mActive)
			{
				OpenGLExtensions.UseProgramObjectARB(mProgramHandle);	
				mActive = true;
			}
			return mActive; 
		}

		public override bool Stop()
		{
			if (mActive)
			{
				// Binding program 0 leaves no program in use, whichever program was active.
				OpenGLExtensions.UseProgramObjectARB(0);		
				mActive = false;
			}
			return !mActive;
		}
        
		public override uint GetLocationPos(){ return mLocationPos; }
		public override uint GetLocationNormal() { return mLocationNormal; }
		public override uint GetLocationColor() { return mLocationColor; }
		public override uint GetLocationUV0() { return mLocationUV0; }
        public override uint GetLocationUV1() { return mLocationUV1; }

		public override bool SetVertexLayout(RenderConst.CommonVertexType vertexType)
		{ 
			return false; 
		}


		public override void DEBUGOutputActiveUniforms()
		{
			int[] maxUniformLength = new int[1];
			OpenGL.glGetIntegerv(GL_MAX_VERTEX_UNIFORM_COMPONENTS, maxUniformLength);

			int[] maxLength = new int[1];
			OpenGL.glGetIntegerv(GL_MAX_FRAGMENT_UNIFORM_COMPONENTS, maxLength);

			int[] uniformCount = new int[1];
			OpenGLExtensions.GetProgramiv(mProgramHandle, OpenGL.GL_ACTIVE_UNIFORMS, uniformCount);
			
			// For each active uniform, reads its name (up to 256 characters) and looks up its
			// location.
			for (uint i = 0; i < uniformCount[0]; ++i)
			{
				int[] size = new int[1];
				uint[] type = new uint[1];
				int[] maxUniformLen = new int[] {256};
				int[] actualLen = new int[1];
				StringBuilder name = new StringBuilder(maxUniformLen[0]);
				
				OpenGLExtensions.GetActiveUniformARB(mProgramHandle, i, maxUniformLen[0], actualLen, size, type, name);
				
				int idxloc = OpenGLExtensions.GetUniformLocationARB(mProgramHandle, name.ToString());
			}

		}

        /// <summary>
        /// These attribute indices are bound in Link. Until Link has run, every location getter
        /// returns 0.
        /// </summary>
        public static readonly uint DefaultVertexLocation = 0;
        public static readonly uint DefaultNormalLocation = 2;
        public static readonly uint DefaultColorLocation = 3;
        public static readonly uint DefaultTex0Location = 8;
        public static readonly uint DefaultTex1Location = 9;
	}
}

/*
 * Wraps one GLSL shader object. LoadSource reads the shader file, with include handling, from the
 * application's Render3D\_OpenGL\Effect\Shaders folder, creates a vertex or fragment shader object
 * and hands it the source. Compile then compiles that object, sets mCompiled from the compile
 * status and appends the info log to ShaderLog.txt. Compile does nothing unless LoadSource
 * succeeded first. The extension methods return the file-name suffixes for GLSL sources.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// A GLSL shader used in a <see cref="GLEffect"/>.
	/// </summary>
	public class GLShader : Shader
	{
		/// <summary>
		/// Zero until LoadSource creates the shader object.
		/// </summary>
		private uint mShaderHandle;

		public GLShader()
		{
		}

		public uint ShaderHandle
		{
			get { return mShaderHandle; }
		}

		/// <summary>
		/// Reads the info log length first and, if it is positive, fetches the log into a builder
		/// of that capacity. With no log, the returned text is empty.
		/// </summary>
		private string WriteCompileLog()
		{
			int[] LogSize = new int[1];
			int[] CharsWritten = new int[1];

			StringBuilder TheLog = new StringBuilder();

			OpenGLExtensions.GetShaderiv.Invoke(mShaderHandle, RenderConst.OpenGLConst.GL_INFO_LOG_LENGTH_ARB, LogSize);

			if (LogSize[0] > 0)
			{
				TheLog = new StringBuilder(LogSize[0]);
				OpenGLExtensions.GetInfoLogARB.Invoke(mShaderHandle, LogSize[0], CharsWritten, TheLog);
			}

            try
            {
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind\\BIMReview");
                string filePath = Path.Combine(folderPath, "ShaderLog.txt");

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // Append mode, so entries from every compile and every run pile up in one file.
                using (StreamWriter OutputFile = new StreamWriter(filePath, true))
                {
                    // mCompiled is read here, so Compile must set it before calling this method.
                    if (mCompiled)
                        OutputFile.WriteLine(mSourceFilename + " Compile OK: " + TheLog);
                    else
                        OutputFile.WriteLine(mSourceFilename + " Compile Failed: " + TheLog);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Only an access-denied error switches to the per-user local application-data
                // folder. Any other exception, or a failure in this fallback, leaves the method.
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Contoso\\BIMReview");
                string filePath = Path.Combine(folderPath, "ShaderLog.txt");

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                using (StreamWriter OutputFile = new StreamWriter(filePath, true))
                {
                    if (mCompiled)
                        OutputFile.WriteLine(mSourceFilename + " Compile OK: " + TheLog);
                    else
                        OutputFile.WriteLine(mSourceFilename + " Compile Failed: " + TheLog);
                }
            }

			return TheLog.ToString();
		}

        public override bool LoadSource()
        {
            string effectDirectory = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Render3D\\_OpenGL\\Effect\\Shaders");

            // ShaderSourceARB takes an array of strings, hence the one-element array. An empty
            // file counts as a failed load.
            string[] mLoadedSourceHandle = new string[] { LoadFileWithIncludeDirective(effectDirectory, mSourceFilename) };
            mLoadedSource = (mLoadedSourceHandle[0].Length != 0);

            if(mLoadedSource)
            {
                // A geometry shader throws. An unlisted type leaves the handle unchanged but still
                // passes it the source.
                switch (mShaderType)
                {
                    case RenderConst.ShaderType.VERTEX:
                        mShaderHandle = OpenGLExtensions.CreateShaderObjectARB.Invoke(RenderConst.OpenGLConst.GL_VERTEX_SHADER);
                        break;
                    case RenderConst.ShaderType.FRAGMENT:
                        mShaderHandle = OpenGLExtensions.CreateShaderObjectARB.Invoke(RenderConst.OpenGLConst.GL_FRAGMENT_SHADER);
                        break;
                    case RenderConst.ShaderType.GEOMETRY:
                        throw new Exception("Geometry shaders not implemented in OpenGL!");
                }

                // A null lengths argument means each source string is read up to its terminating
                // null.
                OpenGLExtensions.ShaderSourceARB.Invoke(mShaderHandle, 1, mLoadedSourceHandle, null);
            }
            return mLoadedSource;
		}

		public override bool Compile(List<Type> vertexTypes)
		{
			if (mLoadedSource)
			{
				OpenGLExtensions.CompileShaderARB.Invoke(mShaderHandle);

				int[] iParam = new int[1];
				OpenGLExtensions.GetShaderiv.Invoke(mShaderHandle, RenderConst.OpenGLConst.GL_COMPILE_STATUS, iParam);

                // This only ever sets mCompiled to true; a failed compile leaves it as it was.
                if (iParam[0] == (int)RenderConst.OpenGLConst.GL_TRUE)
					mCompiled = true;

				string log = WriteCompileLog();

				if (log != null)
					Console.WriteLine("Shader '" + mSourceFilename + "' compilation log: " + log);
			}

			return mCompiled;
		}

        public override string GetFilenameExtension()
		{
			// look for .glsl file extension first, then fall-back to category defaults
			return ".glsl";
		}

		/// <summary>
		/// Per-stage suffixes: .v for vertex, .f for fragment and .g for geometry sources.
		/// </summary>
		public override string GetVertexShaderFilenameExtension()
		{
			return ".v";
		}

		public override string GetFragmentShaderFilenameExtension()
		{
			return ".f";
		}

		public override string GetGeometryShaderFilenameExtension()
		{
			return ".g";
		}

		public override Type GetDefaultVertexType()
		{
			return typeof(VertexV3fN3fT2f);
		}
	}
}

/*
 * Looks up OpenGL functions that opengl32.dll does not export, stores each as a delegate in a
 * public static field, and decides for each feature group whether it can be used. Initialise reads
 * the extension list and GL_VERSION, then loads each group through Load, which tries a list of
 * alternative names. In most groups the flag is set only when the driver reports the feature, by
 * extension name or by version, and every delegate of the group was found. Some flags build on
 * others, so their order in Initialise matters: pbuffers need pixel formats, multisampling needs
 * framebuffer objects and uniform buffers need vertex buffer objects. All of this state is static
 * and shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Entry points beyond OpenGL 1.1, loaded through wglGetProcAddress by <see cref="Initialise"/>
	/// while a context is current. Each *Supported flag is set only when the driver reports the
	/// feature and every entry point it needs was found.
	/// </summary>
	public static class OpenGLExtensions
	{
		/// <summary>
		/// Passed to glGetString for the space-separated list of extension names.
		/// </summary>
		private const uint GL_EXTENSIONS = 0x1F03;

		/// <summary>
		/// Set true as the last step of Initialise, after every group has been loaded; nothing here
		/// sets it back.
		/// </summary>
		public static bool IsInitalised;

		/// <summary>
		/// Each flag is false until Initialise runs, and only Initialise changes it; callers check
		/// it before using the delegates of its group.
		/// </summary>
		public static bool MultiTexturingSupported { get; private set; }
		public static bool MultiSamplingSupported { get; private set; }
		public static bool PixelFormatSupported { get; private set; }
		public static bool PBufferSupported { get; private set; }
		public static bool OcclusionQuerySupported { get; private set; }
		public static bool VertexBufferObjectSupported { get; private set; }
		public static bool ShaderObjectsSupported { get; private set; }
		public static bool FrameBufferObjectSupported { get; private set; }
		public static bool UniformBufferObjectSupported { get; private set; }

		// GL_ARB_multitexture
		public static PFNGLACTIVETEXTUREARBPROC ActiveTexture;
		/// <summary>
		/// Delegate fields stay null when the driver knows none of their names.
		/// </summary>
		public static PFNGLMULTITEXCOORD2DARBPROC MultiTextureCoord2d;

		// WGL_ARB_pixel_format and WGL_ARB_pbuffer
		public static PFNWGLCHOOSEPIXELFORMATARBPROC ChoosePixelFormat;
		/// <summary>
		/// The flags for these six have no extension-string check and depend only on the delegates
		/// being found.
		/// </summary>
		public static PFNWGLGETPIXELFORMATATTRIBIVARBPROC GetPixelFormatAttributei;
		public static PFNWGLCREATEPBUFFERARBPROC CreatePbuffer;
		public static PFNWGLGETPBUFFERDCARBPROC GetPbufferDeviceContext;
		public static PFNWGLRELEASEPBUFFERDCARBPROC ReleasePbufferDeviceContext;
		public static PFNWGLDESTROYPBUFFERARBPROC DestroyPbuffer;

		// GL_ARB_occlusion_query
		public static PFNGLGENQUERIESARBPROC GenQueriesARB;
		public static PFNGLBEGINQUERYARBPROC BeginQueryARB;
		public static PFNGLENDQUERYARBPROC EndQueryARB;
		public static PFNGLGETQUERYOBJECTUIVARBPROC GetQueryObjectuivARB;

		// GL_ARB_vertex_buffer_object
		public static PFNGLGENBUFFERSARBPROC GenBuffersARB;
		public static PFNGLBINDBUFFERARBPROC BindBufferARB;
		public static PFNGLBUFFERDATAARB BufferDataARB;
		public static PFNGLBUFFERSUBDATAARBPROC BufferSubDataARB;
		public static PFNGLDELETEBUFFERSARBPROC DeleteBuffersARB;

		// GL_ARB_shader_objects and GL_ARB_vertex_shader
		public static PFNGLCREATESHADEROBJECTARBPROC CreateShaderObjectARB;
		public static PFNGLSHADERSOURCEARBPROC ShaderSourceARB;
		public static PFNGLCOMPILESHADERARBPROC CompileShaderARB;
		/// <summary>
		/// Loaded only under its core name, so a driver with only the ARB names leaves it null and
		/// ShaderObjectsSupported false.
		/// </summary>
		public static PFNGLGETSHADERIVPROC GetShaderiv;
		/// <summary>
		/// Loaded only under its ARB name; it counts against ShaderObjectsSupported in the same way
		/// as GetShaderiv.
		/// </summary>
		public static PFNGLGETINFOLOGARBPROC GetInfoLogARB;
		public static PFNGLCREATEPROGRAMOBJECTARBPROC CreateProgramObjectARB;
		public static PFNGLATTACHOBJECTARBPROC AttachObjectARB;
		public static PFNGLBINDATTRIBLOCATIONARBPROC BindAttribLocationARB;
		public static PFNGLLINKPROGRAMARBPROC LinkProgramARB;
		/// <summary>
		/// Core name only, as with GetShaderiv.
		/// </summary>
		public static PFNGLGETPROGRAMIVPROC GetProgramiv;
		public static PFNGLUSEPROGRAMOBJECTARBPROC UseProgramObjectARB;
		public static PFNGLGETACTIVEUNIFORMARBPROC GetActiveUniformARB;
		public static PFNGLGETUNIFORMLOCATIONARBPROC GetUniformLocationARB;
		public static PFNGLUNIFORM1FARBPROC Uniform1fARB;
		public static PFNGLUNIFORM1IARBPROC Uniform1iARB;
		public static PFNGLUNIFORM4FVARBPROC Uniform4fvARB;
		public static PFNGLUNIFORMMATRIX4FVARBPROC UniformMatrix4fvARB;
		public static PFNGLVERTEXATTRIBPOINTERARBPROC VertexAttribPointerARB;
		public static PFNGLENABLEVERTEXATTRIBARRAYARBPROC EnableVertexAttribArrayARB;
		public static PFNGLDISABLEVERTEXATTRIBARRAYARBPROC DisableVertexAttribArrayARB;

		// GL_ARB_framebuffer_object (GL_EXT_framebuffer_object names as fallback)
		public static PFNGLGENFRAMEBUFFERSPROC GenFramebuffers;
		public static PFNGLBINDFRAMEBUFFERPROC BindFramebuffer;
		public static PFNGLDELETEFRAMEBUFFERSPROC DeleteFramebuffers;
		public static PFNGLCHECKFRAMEBUFFERSTATUSPROC CheckFramebufferStatus;
		public static PFNGLGENRENDERBUFFERSPROC GenRenderbuffers;
		public static PFNGLBINDRENDERBUFFERPROC BindRenderbuffer;
		public static PFNGLDELETERENDERBUFFERSPROC DeleteRenderbuffers;
		public static PFNGLRENDERBUFFERSTORAGEPROC RenderbufferStorage;
		public static PFNGLFRAMEBUFFERRENDERBUFFERPROC FramebufferRenderbuffer;
		public static PFNGLDRAWBUFFERSARBPROC DrawBuffersARB;
		/// <summary>
		/// Not part of FrameBufferObjectSupported; these two count toward MultiSamplingSupported.
		/// </summary>
		public static PFNGLRENDERBUFFERSTORAGEMULTISAMPLEPROC RenderbufferStorageMultisample;
		public static PFNGLBLITFRAMEBUFFERPROC BlitFramebuffer;

		// GL_ARB_uniform_buffer_object
		public static PFNGLGETUNIFORMBLOCKINDEXPROC GetUniformBlockIndex;
		public static PFNGLUNIFORMBLOCKBINDINGPROC UniformBlockBinding;
		public static PFNGLGETACTIVEUNIFORMBLOCKIVPROC GetActiveUniformBlockiv;
		public static PFNGLBINDBUFFERBASEPROC BindBufferBase;

		/// <summary>
		/// Needs a current context: the extension list and the entry points belong to it.
		/// </summary>
		public static void Initialise()
		{
			// Without a current context both strings are null; the extension set is then empty and
			// the version 0, so every flag that needs a report is false.
			string extensionText = OpenGL.glGetString(GL_EXTENSIONS) ?? string.Empty;
			// A set of whole names, so a test matches only an exact extension name and not a
			// longer name that contains it; RemoveEmptyEntries drops the blanks a trailing or
			// doubled space would leave.
			HashSet<string> extensions = new HashSet<string>(extensionText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			double version = ReadVersion(OpenGL.glGetString(OpenGL.GL_VERSION));

			// Each Load here tries the ARB name first and the core name after; the framebuffer
			// group below tries the core name first.
			ActiveTexture = Load<PFNGLACTIVETEXTUREARBPROC>("glActiveTextureARB", "glActiveTexture");
			MultiTextureCoord2d = Load<PFNGLMULTITEXCOORD2DARBPROC>("glMultiTexCoord2dARB", "glMultiTexCoord2d");
			// For example a version of 1.3 with no GL_ARB_multitexture in the list still passes,
			// provided both delegates were found.
			MultiTexturingSupported = (extensions.Contains("GL_ARB_multitexture") || version >= 1.3)
				&& ActiveTexture != null && MultiTextureCoord2d != null;

			ChoosePixelFormat = Load<PFNWGLCHOOSEPIXELFORMATARBPROC>("wglChoosePixelFormatARB");
			GetPixelFormatAttributei = Load<PFNWGLGETPIXELFORMATATTRIBIVARBPROC>("wglGetPixelFormatAttribivARB");
			// Only the two delegates count here; the GL extension list is not consulted.
			PixelFormatSupported = ChoosePixelFormat != null && GetPixelFormatAttributei != null;

			CreatePbuffer = Load<PFNWGLCREATEPBUFFERARBPROC>("wglCreatePbufferARB");
			GetPbufferDeviceContext = Load<PFNWGLGETPBUFFERDCARBPROC>("wglGetPbufferDCARB");
			ReleasePbufferDeviceContext = Load<PFNWGLRELEASEPBUFFERDCARBPROC>("wglReleasePbufferDCARB");
			DestroyPbuffer = Load<PFNWGLDESTROYPBUFFERARBPROC>("wglDestroyPbufferARB");
			// Pbuffers also need pixel-format support, so PixelFormatSupported must be set before
			// this line.
			PBufferSupported = PixelFormatSupported && CreatePbuffer != null && GetPbufferDeviceContext != null
				&& ReleasePbufferDeviceContext != null && DestroyPbuffer != null;

			GenQueriesARB = Load<PFNGLGENQUERIESARBPROC>("glGenQueriesARB", "glGenQueries");
			BeginQueryARB = Load<PFNGLBEGINQUERYARBPROC>("glBeginQueryARB", "glBeginQuery");
			EndQueryARB = Load<PFNGLENDQUERYARBPROC>("glEndQueryARB", "glEndQuery");
			GetQueryObjectuivARB = Load<PFNGLGETQUERYOBJECTUIVARBPROC>("glGetQueryObjectuivARB", "glGetQueryObjectuiv");
			OcclusionQuerySupported = (extensions.Contains("GL_ARB_occlusion_query") || version >= 1.5)
				&& GenQueriesARB != null && BeginQueryARB != null && EndQueryARB != null && GetQueryObjectuivARB != null;

			GenBuffersARB = Load<PFNGLGENBUFFERSARBPROC>("glGenBuffersARB", "glGenBuffers");
			BindBufferARB = Load<PFNGLBINDBUFFERARBPROC>("glBindBufferARB", "glBindBuffer");
			BufferDataARB = Load<PFNGLBUFFERDATAARB>("glBufferDataARB", "glBufferData");
			BufferSubDataARB = Load<PFNGLBUFFERSUBDATAARBPROC>("glBufferSubDataARB", "glBufferSubData");
			DeleteBuffersARB = Load<PFNGLDELETEBUFFERSARBPROC>("glDeleteBuffersARB", "glDeleteBuffers");
			// UniformBufferObjectSupported further down builds on this flag, so it must be
			// computed first.
			VertexBufferObjectSupported = (extensions.Contains("GL_ARB_vertex_buffer_object") || version >= 1.5)
				&& GenBuffersARB != null && BindBufferARB != null && BufferDataARB != null
				&& BufferSubDataARB != null && DeleteBuffersARB != null;

			// The ARB shader-object functions and their core replacements are loaded into the same
			// fields, so each field holds whichever name the driver knows first.
			CreateShaderObjectARB = Load<PFNGLCREATESHADEROBJECTARBPROC>("glCreateShaderObjectARB", "glCreateShader");
			ShaderSourceARB = Load<PFNGLSHADERSOURCEARBPROC>("glShaderSourceARB", "glShaderSource");
			CompileShaderARB = Load<PFNGLCOMPILESHADERARBPROC>("glCompileShaderARB", "glCompileShader");
			GetShaderiv = Load<PFNGLGETSHADERIVPROC>("glGetShaderiv");
			GetInfoLogARB = Load<PFNGLGETINFOLOGARBPROC>("glGetInfoLogARB");
			CreateProgramObjectARB = Load<PFNGLCREATEPROGRAMOBJECTARBPROC>("glCreateProgramObjectARB", "glCreateProgram");
			AttachObjectARB = Load<PFNGLATTACHOBJECTARBPROC>("glAttachObjectARB", "glAttachShader");
			BindAttribLocationARB = Load<PFNGLBINDATTRIBLOCATIONARBPROC>("glBindAttribLocationARB", "glBindAttribLocation");
			LinkProgramARB = Load<PFNGLLINKPROGRAMARBPROC>("glLinkProgramARB", "glLinkProgram");
			GetProgramiv = Load<PFNGLGETPROGRAMIVPROC>("glGetProgramiv");
			UseProgramObjectARB = Load<PFNGLUSEPROGRAMOBJECTARBPROC>("glUseProgramObjectARB", "glUseProgram");
			GetActiveUniformARB = Load<PFNGLGETACTIVEUNIFORMARBPROC>("glGetActiveUniformARB", "glGetActiveUniform");
			GetUniformLocationARB = Load<PFNGLGETUNIFORMLOCATIONARBPROC>("glGetUniformLocationARB", "glGetUniformLocation");
			Uniform1fARB = Load<PFNGLUNIFORM1FARBPROC>("glUniform1fARB", "glUniform1f");
			Uniform1iARB = Load<PFNGLUNIFORM1IARBPROC>("glUniform1iARB", "glUniform1i");
			Uniform4fvARB = Load<PFNGLUNIFORM4FVARBPROC>("glUniform4fvARB", "glUniform4fv");
			UniformMatrix4fvARB = Load<PFNGLUNIFORMMATRIX4FVARBPROC>("glUniformMatrix4fvARB", "glUniformMatrix4fv");
			VertexAttribPointerARB = Load<PFNGLVERTEXATTRIBPOINTERARBPROC>("glVertexAttribPointerARB", "glVertexAttribPointer");
			EnableVertexAttribArrayARB = Load<PFNGLENABLEVERTEXATTRIBARRAYARBPROC>("glEnableVertexAttribArrayARB", "glEnableVertexAttribArray");
			DisableVertexAttribArrayARB = Load<PFNGLDISABLEVERTEXATTRIBARRAYARBPROC>("glDisableVertexAttribArrayARB", "glDisableVertexAttribArray");
			// Both ARB extensions must be listed together, or the version must be at least 2.0;
			// either one alone is not enough.
			ShaderObjectsSupported = ((extensions.Contains("GL_ARB_shader_objects") && extensions.Contains("GL_ARB_vertex_shader")) || version >= 2.0)
				&& CreateShaderObjectARB != null && ShaderSourceARB != null && CompileShaderARB != null
				&& GetShaderiv != null && GetInfoLogARB != null && CreateProgramObjectARB != null
				&& AttachObjectARB != null && BindAttribLocationARB != null && LinkProgramARB != null
				&& GetProgramiv != null && UseProgramObjectARB != null && GetActiveUniformARB != null
				&& GetUniformLocationARB != null && Uniform1fARB != null && Uniform1iARB != null
				&& Uniform4fvARB != null && UniformMatrix4fvARB != null && VertexAttribPointerARB != null
				&& EnableVertexAttribArrayARB != null && DisableVertexAttribArrayARB != null;

			// Core names are tried before the EXT ones here, the reverse of the other groups.
			GenFramebuffers = Load<PFNGLGENFRAMEBUFFERSPROC>("glGenFramebuffers", "glGenFramebuffersEXT");
			BindFramebuffer = Load<PFNGLBINDFRAMEBUFFERPROC>("glBindFramebuffer", "glBindFramebufferEXT");
			DeleteFramebuffers = Load<PFNGLDELETEFRAMEBUFFERSPROC>("glDeleteFramebuffers", "glDeleteFramebuffersEXT");
			CheckFramebufferStatus = Load<PFNGLCHECKFRAMEBUFFERSTATUSPROC>("glCheckFramebufferStatus", "glCheckFramebufferStatusEXT");
			GenRenderbuffers = Load<PFNGLGENRENDERBUFFERSPROC>("glGenRenderbuffers", "glGenRenderbuffersEXT");
			BindRenderbuffer = Load<PFNGLBINDRENDERBUFFERPROC>("glBindRenderbuffer", "glBindRenderbufferEXT");
			DeleteRenderbuffers = Load<PFNGLDELETERENDERBUFFERSPROC>("glDeleteRenderbuffers", "glDeleteRenderbuffersEXT");
			RenderbufferStorage = Load<PFNGLRENDERBUFFERSTORAGEPROC>("glRenderbufferStorage", "glRenderbufferStorageEXT");
			FramebufferRenderbuffer = Load<PFNGLFRAMEBUFFERRENDERBUFFERPROC>("glFramebufferRenderbuffer", "glFramebufferRenderbufferEXT");
			// DrawBuffersARB has no EXT name and falls back to the core name instead; it still
			// gates FrameBufferObjectSupported.
			DrawBuffersARB = Load<PFNGLDRAWBUFFERSARBPROC>("glDrawBuffersARB", "glDrawBuffers");
			// Either of the two extension names or version 3.0 is enough.
			FrameBufferObjectSupported = (extensions.Contains("GL_ARB_framebuffer_object") || extensions.Contains("GL_EXT_framebuffer_object") || version >= 3.0)
				&& GenFramebuffers != null && BindFramebuffer != null && DeleteFramebuffers != null
				&& CheckFramebufferStatus != null && GenRenderbuffers != null && BindRenderbuffer != null
				&& DeleteRenderbuffers != null && RenderbufferStorage != null && FramebufferRenderbuffer != null
				&& DrawBuffersARB != null;

			RenderbufferStorageMultisample = Load<PFNGLRENDERBUFFERSTORAGEMULTISAMPLEPROC>("glRenderbufferStorageMultisample", "glRenderbufferStorageMultisampleEXT");
			BlitFramebuffer = Load<PFNGLBLITFRAMEBUFFERPROC>("glBlitFramebuffer", "glBlitFramebufferEXT");
			// Needs FrameBufferObjectSupported, so this must follow its computation.
			MultiSamplingSupported = (extensions.Contains("GL_ARB_multisample") || version >= 1.3)
				&& FrameBufferObjectSupported && RenderbufferStorageMultisample != null && BlitFramebuffer != null;

			GetUniformBlockIndex = Load<PFNGLGETUNIFORMBLOCKINDEXPROC>("glGetUniformBlockIndex");
			UniformBlockBinding = Load<PFNGLUNIFORMBLOCKBINDINGPROC>("glUniformBlockBinding");
			GetActiveUniformBlockiv = Load<PFNGLGETACTIVEUNIFORMBLOCKIVPROC>("glGetActiveUniformBlockiv");
			BindBufferBase = Load<PFNGLBINDBUFFERBASEPROC>("glBindBufferBase");
			// Also needs VertexBufferObjectSupported.
			UniformBufferObjectSupported = (extensions.Contains("GL_ARB_uniform_buffer_object") || version >= 3.1)
				&& VertexBufferObjectSupported && GetUniformBlockIndex != null && UniformBlockBinding != null
				&& GetActiveUniformBlockiv != null && BindBufferBase != null;

			IsInitalised = true;
		}

		/// <summary>
		/// The major and minor number at the start of a GL_VERSION text, or 0 when there is none.
		/// </summary>
		private static double ReadVersion(string text)
		{
			// A null or empty text gives 0, which fails every version test in Initialise.
			if (string.IsNullOrEmpty(text))
				return 0.0;
			// Only the first space-separated word is read; for example "2.1.2 extra" gives
			// "2.1.2", split into 2, 1 and 2.
			string[] parts = text.Split(' ')[0].Split('.');
			int major, minor;
			// A text with no dot, such as "3", or with non-numeric parts gives 0.
			if (parts.Length < 2 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major)
				|| !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minor))
				return 0.0;
			// Major plus minor tenths: major 2 and minor 1 give 2.1.
			return major + minor / 10.0;
		}

		/// <summary>
		/// The first of the names the driver gives an address for, as a delegate; null when it knows
		/// none of them.
		/// </summary>
		private static T Load<T>(params string[] names) where T : class
		{
			// Names are tried in the order given, so the earlier name wins when the driver knows
			// both.
			foreach (string name in names)
			{
				// Needs a current context; without one no name is found.
				IntPtr address = OpenGL.wglGetProcAddress(name);
				// Zero means the driver does not know this name, and the next one is tried.
				if (address != IntPtr.Zero)
					return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
			}
			// Null when every name failed; Initialise treats that as the feature being absent.
			return null;
		}
	}
}

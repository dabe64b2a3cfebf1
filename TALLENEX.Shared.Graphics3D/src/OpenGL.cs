/*
 * Binds the OpenGL 1.1 and GLU libraries of Windows through P/Invoke, exposing their functions and
 * the enum values passed to them. A few wrappers turn managed types such as Color, Matrix4 and
 * Vector3 into the raw arguments. The gl* and glu* calls act on whatever context wglMakeCurrent
 * has made current on the calling thread, so they need one to exist first. Strings the driver
 * returns are copied into managed strings. Arrays are pinned only for the length of a call, while
 * for IntPtr arguments the caller keeps the memory valid as long as OpenGL needs it.
 * OpenGLExtensions uses wglGetProcAddress from here to reach later functions.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// The gl*, glu* and wgl* entry points of opengl32.dll and glu32.dll that the renderer calls, with
	/// the constants it passes them. Functions from later GL versions are loaded through
	/// <see cref="OpenGLExtensions"/>.
	/// </summary>
	public static class OpenGL
	{
		/// <summary>
		/// Both libraries are bound by name and loaded when the first entry point from them is
		/// called.
		/// </summary>
		private const string OpenGL32 = "opengl32.dll";
		private const string Glu32 = "glu32.dll";

		#region Constants
		/// <summary>
		/// Values for the enums the gl* calls take; each must equal the value the driver defines
		/// for that name, since it is passed through without any check.
		/// </summary>
		public const uint GL_NONE = 0x0000;
		public const uint GL_LINES = 0x0001;
		public const uint GL_TRIANGLES = 0x0004;
		public const uint GL_TRIANGLE_STRIP = 0x0005;
		public const uint GL_TRIANGLE_FAN = 0x0006;
		/// <summary>
		/// The two buffer bits are ORed together for one glClear call, for example
		/// GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT.
		/// </summary>
		public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;
		public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
		public const uint GL_GEQUAL = 0x0206;
		public const uint GL_INVALID_VALUE = 0x0501;
		public const uint GL_LIGHT_MODEL_TWO_SIDE = 0x0B52;
		/// <summary>
		/// The three stack depths are read through glGetInteger, each being a single value.
		/// </summary>
		public const uint GL_MODELVIEW_STACK_DEPTH = 0x0BA3;
		public const uint GL_PROJECTION_STACK_DEPTH = 0x0BA4;
		public const uint GL_TEXTURE_STACK_DEPTH = 0x0BA5;
		public const uint GL_ALPHA_TEST = 0x0BC0;
		public const uint GL_TEXTURE_1D = 0x0DE0;
		public const uint GL_TEXTURE_2D = 0x0DE1;
		public const uint GL_AMBIENT = 0x1200;
		public const uint GL_DIFFUSE = 0x1201;
		public const uint GL_SPECULAR = 0x1202;
		public const uint GL_POSITION = 0x1203;
		public const uint GL_SPOT_DIRECTION = 0x1204;
		public const uint GL_SPOT_EXPONENT = 0x1205;
		public const uint GL_SPOT_CUTOFF = 0x1206;
		public const uint GL_CONSTANT_ATTENUATION = 0x1207;
		public const uint GL_LINEAR_ATTENUATION = 0x1208;
		public const uint GL_QUADRATIC_ATTENUATION = 0x1209;
		public const uint GL_UNSIGNED_BYTE = 0x1401;
		public const uint GL_UNSIGNED_SHORT = 0x1403;
		public const uint GL_UNSIGNED_INT = 0x1405;
		public const uint GL_FLOAT = 0x1406;
		public const uint GL_DEPTH_COMPONENT = 0x1902;
		public const uint GL_RGBA = 0x1908;
		public const uint GL_RENDER = 0x1C00;
		public const uint GL_SELECT = 0x1C02;
		public const uint GL_VERSION = 0x1F02;
		/// <summary>
		/// These three are int rather than uint because they go in the int param of
		/// glTexParameteri.
		/// </summary>
		public const int GL_NEAREST = 0x2600;
		public const int GL_LINEAR = 0x2601;
		public const int GL_LINEAR_MIPMAP_LINEAR = 0x2703;
		public const uint GL_TEXTURE_MAG_FILTER = 0x2800;
		public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
		/// <summary>
		/// Lights are numbered up from this one: light n is GL_LIGHT0 + n, as the GL light classes
		/// compute it.
		/// </summary>
		public const uint GL_LIGHT0 = 0x4000;
		public const uint GL_RGBA8 = 0x8058;
		public const uint GL_RGBA16 = 0x805B;
		public const uint GL_VERTEX_ARRAY = 0x8074;
		public const uint GL_NORMAL_ARRAY = 0x8075;
		public const uint GL_COLOR_ARRAY = 0x8076;
		public const uint GL_TEXTURE_COORD_ARRAY = 0x8078;
		public const uint GL_BGR = 0x80E0;
		public const uint GL_BGRA_EXT = 0x80E1;
		/// <summary>
		/// Texture unit n is GL_TEXTURE0 + n.
		/// </summary>
		public const uint GL_TEXTURE0 = 0x84C0;
		/// <summary>
		/// Buffer targets and usage hints for the buffer-object delegates in OpenGLExtensions; no
		/// function in this class takes them.
		/// </summary>
		public const uint GL_ARRAY_BUFFER_ARB = 0x8892;
		public const uint GL_ELEMENT_ARRAY_BUFFER_ARB = 0x8893;
		public const uint GL_STATIC_DRAW_ARB = 0x88E4;
		public const uint GL_DYNAMIC_DRAW = 0x88E8;
		public const uint GL_DEPTH24_STENCIL8 = 0x88F0;
		public const uint GL_UNIFORM_BUFFER = 0x8A11;
		public const uint GL_UNIFORM_BLOCK_DATA_SIZE = 0x8A40;
		public const uint GL_LINK_STATUS = 0x8B82;
		public const uint GL_INFO_LOG_LENGTH = 0x8B84;
		public const uint GL_ACTIVE_UNIFORMS = 0x8B86;
		public const uint GL_SHADING_LANGUAGE_VERSION = 0x8B8C;
		public const uint GL_READ_FRAMEBUFFER = 0x8CA8;
		public const uint GL_DRAW_FRAMEBUFFER = 0x8CA9;
		public const uint GL_FRAMEBUFFER_COMPLETE_EXT = 0x8CD5;
		public const uint GL_COLOR_ATTACHMENT0_EXT = 0x8CE0;
		public const uint GL_COLOR_ATTACHMENT1_EXT = 0x8CE1;
		public const uint GL_DEPTH_ATTACHMENT_EXT = 0x8D00;
		public const uint GL_STENCIL_ATTACHMENT_EXT = 0x8D20;
		public const uint GL_FRAMEBUFFER_EXT = 0x8D40;
		public const uint GL_RENDERBUFFER_EXT = 0x8D41;
		public const uint GL_MAX_SAMPLES = 0x8D57;

		/// <summary>
		/// GLU tessellator callback kinds, passed as the which argument of gluTessCallback.
		/// </summary>
		public const uint GLU_TESS_BEGIN = 100100;
		public const uint GLU_TESS_VERTEX = 100101;
		public const uint GLU_TESS_END = 100102;
		public const uint GLU_TESS_ERROR = 100103;
		public const uint GLU_TESS_COMBINE = 100105;

		/// <summary>
		/// WGL pixel-format attribute keys; they are int because wglChoosePixelFormatARB and
		/// wglGetPixelFormatAttribivARB take int attribute lists.
		/// </summary>
		public const int WGL_DRAW_TO_WINDOW_ARB = 0x2001;
		public const int WGL_SUPPORT_OPENGL_ARB = 0x2010;
		public const int WGL_DOUBLE_BUFFER_ARB = 0x2011;
		public const int WGL_COLOR_BITS_ARB = 0x2014;
		public const int WGL_DRAW_TO_PBUFFER_ARB = 0x202D;
		public const int WGL_MAX_PBUFFER_WIDTH_ARB = 0x202F;
		public const int WGL_MAX_PBUFFER_HEIGHT_ARB = 0x2030;
		#endregion

		/// <summary>
		/// The metrics wglUseFontOutlines writes for each glyph.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct GLYPHMETRICSFLOAT
		{
			/// <summary>
			/// Sequential layout and this field order match the Win32 struct the driver fills, with
			/// one float each for the black box width and height.
			/// </summary>
			public float gmBlackBoxX;
			public float gmBlackBoxY;
			/// <summary>
			/// PointF is two floats, the glyph origin's X and Y, laid out as the native pair.
			/// </summary>
			public PointF gmptGlyphOrigin;
			/// <summary>
			/// Advance from this glyph's origin to the next glyph's origin.
			/// </summary>
			public float gmCellIncX;
			public float gmCellIncY;
		}

		#region Helpers
		/// <summary>
		/// Colour as the four floats from 0 to 1 that the gl*fv calls take, in RGBA order.
		/// </summary>
		public static float[] ToArray(Color color)
		{
			// Each byte channel is scaled to 0..1; for example R 128 becomes 128 / 255 ≈ 0.502,
			// and an opaque alpha of 255 becomes 1.
			return new float[] { color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f };
		}

		/// <summary>
		/// Always throws; the message is the text GLU gives for the code, copied out of GLU's own
		/// memory.
		/// </summary>
		public static void ThrowOpenGLException(uint errorNumber)
		{
			throw new OpenGLException(Marshal.PtrToStringAnsi(gluErrorString(errorNumber)));
		}

		/// <summary>
		/// The driver owns the returned text, so it is copied here and never freed.
		/// </summary>
		public static string glGetString(uint name)
		{
			// A null pointer from the driver, as happens without a current context, comes back as
			// null, which OpenGLExtensions.Initialise replaces with an empty string.
			return Marshal.PtrToStringAnsi(glGetStringPtr(name));
		}

		public static int glGetInteger(uint pname)
		{
			// Holds one value only, so this suits just the pnames that return a single integer;
			// pnames with several values need glGetIntegerv with a longer array.
			int[] value = new int[1];
			glGetIntegerv(pname, value);
			return value[0];
		}

		/// <summary>
		/// Takes the bytes as they are, so no scaling to 0..1 is needed as in ToArray.
		/// </summary>
		public static void glColor(Color c) { glColor4ub(c.R, c.G, c.B, c.A); }

		/// <summary>
		/// Multiplies the matrix of the mode set by glMatrixMode by m, sent as sixteen floats.
		/// </summary>
		public static void glMultMatrix(Matrix4 m) { glMultMatrixf(m.ToFloatArray()); }

		public static void glRasterPos(Vector3 v) { glRasterPos3d(v.X, v.Y, v.Z); }
		#endregion

		#region opengl32.dll
		/// <summary>
		/// Bound under another managed name so that the public glGetString wrapper can use the
		/// native name and return a string.
		/// </summary>
		[DllImport(OpenGL32, EntryPoint = "glGetString")]
		private static extern IntPtr glGetStringPtr(uint name);
		[DllImport(OpenGL32)] public static extern void glAlphaFunc(uint func, float reference);
		[DllImport(OpenGL32)] public static extern void glBegin(uint mode);
		[DllImport(OpenGL32)] public static extern void glBindTexture(uint target, uint texture);
		[DllImport(OpenGL32)] public static extern void glBitmap(int width, int height, float xorig, float yorig, float xmove, float ymove, byte[] bitmap);
		[DllImport(OpenGL32)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
		[DllImport(OpenGL32)] public static extern void glCallList(uint list);
		[DllImport(OpenGL32)] public static extern void glClear(uint mask);
		[DllImport(OpenGL32)] public static extern void glClearColor(float red, float green, float blue, float alpha);
		[DllImport(OpenGL32)] public static extern void glClearDepth(double depth);
		[DllImport(OpenGL32)] public static extern void glClearStencil(int s);
		/// <summary>
		/// equation holds a, b, c, d; points with a·x + b·y + c·z + d ≥ 0 in eye coordinates are
		/// kept, the equation being transformed by the modelview matrix current at this call.
		/// </summary>
		[DllImport(OpenGL32)] public static extern void glClipPlane(uint plane, double[] equation);
		[DllImport(OpenGL32)] public static extern void glColor3d(double red, double green, double blue);
		[DllImport(OpenGL32)] public static extern void glColor3f(float red, float green, float blue);
		[DllImport(OpenGL32)] public static extern void glColor4d(double red, double green, double blue, double alpha);
		[DllImport(OpenGL32)] public static extern void glColor4f(float red, float green, float blue, float alpha);
		[DllImport(OpenGL32)] public static extern void glColor4ub(byte red, byte green, byte blue, byte alpha);
		/// <summary>
		/// Marshalled as one byte each because GLboolean is one byte, while .NET marshals bool as a
		/// four-byte BOOL by default.
		/// </summary>
		[DllImport(OpenGL32)] public static extern void glColorMask([MarshalAs(UnmanagedType.U1)] bool red, [MarshalAs(UnmanagedType.U1)] bool green, [MarshalAs(UnmanagedType.U1)] bool blue, [MarshalAs(UnmanagedType.U1)] bool alpha);
		/// <summary>
		/// The pointer is read again at draw time, so the memory must stay valid and unmoved until
		/// glDrawArrays or glDrawElements has used it; with an array buffer bound it is an offset
		/// into that buffer instead.
		/// </summary>
		[DllImport(OpenGL32)] public static extern void glColorPointer(int size, uint type, int stride, IntPtr pointer);
		[DllImport(OpenGL32)] public static extern void glCullFace(uint mode);
		[DllImport(OpenGL32)] public static extern void glDeleteLists(uint list, int range);
		[DllImport(OpenGL32)] public static extern void glDeleteTextures(int n, uint[] textures);
		[DllImport(OpenGL32)] public static extern void glDepthFunc(uint func);
		[DllImport(OpenGL32)] public static extern void glDepthMask([MarshalAs(UnmanagedType.U1)] bool flag);
		[DllImport(OpenGL32)] public static extern void glDisable(uint cap);
		[DllImport(OpenGL32)] public static extern void glDisableClientState(uint array);
		[DllImport(OpenGL32)] public static extern void glDrawArrays(uint mode, int first, int count);
		[DllImport(OpenGL32)] public static extern void glDrawBuffer(uint mode);
		[DllImport(OpenGL32)] public static extern void glDrawElements(uint mode, int count, uint type, IntPtr indices);
		[DllImport(OpenGL32)] public static extern void glDrawPixels(int width, int height, uint format, uint type, IntPtr pixels);
		[DllImport(OpenGL32)] public static extern void glEnable(uint cap);
		[DllImport(OpenGL32)] public static extern void glEnableClientState(uint array);
		[DllImport(OpenGL32)] public static extern void glEnd();
		[DllImport(OpenGL32)] public static extern void glFinish();
		[DllImport(OpenGL32)] public static extern void glFrontFace(uint mode);
		/// <summary>
		/// Returns the first of range new consecutive list names, or 0 when they could not be
		/// given.
		/// </summary>
		[DllImport(OpenGL32)] public static extern uint glGenLists(int range);
		[DllImport(OpenGL32)] public static extern void glGenTextures(int n, uint[] textures);
		[DllImport(OpenGL32)] public static extern void glGetDoublev(uint pname, double[] parameters);
		[DllImport(OpenGL32)] public static extern void glGetIntegerv(uint pname, int[] parameters);
		[DllImport(OpenGL32)] public static extern void glHint(uint target, uint mode);
		[DllImport(OpenGL32)] public static extern void glLightModelf(uint pname, float param);
		[DllImport(OpenGL32)] public static extern void glLightModelfv(uint pname, float[] parameters);
		[DllImport(OpenGL32)] public static extern void glLightModeli(uint pname, int param);
		[DllImport(OpenGL32)] public static extern void glLightf(uint light, uint pname, float param);
		[DllImport(OpenGL32)] public static extern void glLightfv(uint light, uint pname, float[] parameters);
		[DllImport(OpenGL32)] public static extern void glLighti(uint light, uint pname, int param);
		[DllImport(OpenGL32)] public static extern void glLineStipple(int factor, ushort pattern);
		[DllImport(OpenGL32)] public static extern void glLineWidth(float width);
		[DllImport(OpenGL32)] public static extern void glLoadMatrixf(float[] m);
		[DllImport(OpenGL32)] public static extern void glMaterialf(uint face, uint pname, float param);
		[DllImport(OpenGL32)] public static extern void glMaterialfv(uint face, uint pname, float[] parameters);
		[DllImport(OpenGL32)] public static extern void glMateriali(uint face, uint pname, int param);
		[DllImport(OpenGL32)] public static extern void glMatrixMode(uint mode);
		[DllImport(OpenGL32)] public static extern void glMultMatrixf(float[] m);
		[DllImport(OpenGL32)] public static extern void glNormal3d(double nx, double ny, double nz);
		[DllImport(OpenGL32)] public static extern void glNormal3f(float nx, float ny, float nz);
		[DllImport(OpenGL32)] public static extern void glNormalPointer(uint type, int stride, IntPtr pointer);
		[DllImport(OpenGL32)] public static extern void glPolygonOffset(float factor, float units);
		[DllImport(OpenGL32)] public static extern void glPopMatrix();
		[DllImport(OpenGL32)] public static extern void glPopName();
		[DllImport(OpenGL32)] public static extern void glPushMatrix();
		[DllImport(OpenGL32)] public static extern void glPushName(uint name);
		[DllImport(OpenGL32)] public static extern void glRasterPos2d(double x, double y);
		[DllImport(OpenGL32)] public static extern void glRasterPos3d(double x, double y, double z);
		[DllImport(OpenGL32)] public static extern void glReadBuffer(uint mode);
		[DllImport(OpenGL32)] public static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, IntPtr pixels);
		/// <summary>
		/// On leaving GL_SELECT mode the return is the number of hit records written to the select
		/// buffer.
		/// </summary>
		[DllImport(OpenGL32)] public static extern int glRenderMode(uint mode);
		/// <summary>
		/// OpenGL keeps buffer and writes hits into it until glRenderMode leaves GL_SELECT, so the
		/// memory must stay pinned that long.
		/// </summary>
		[DllImport(OpenGL32)] public static extern void glSelectBuffer(int size, IntPtr buffer);
		[DllImport(OpenGL32)] public static extern void glShadeModel(uint mode);
		[DllImport(OpenGL32)] public static extern void glStencilFunc(uint func, int reference, uint mask);
		[DllImport(OpenGL32)] public static extern void glStencilOp(uint fail, uint zfail, uint zpass);
		[DllImport(OpenGL32)] public static extern void glTexCoord2d(double s, double t);
		[DllImport(OpenGL32)] public static extern void glTexCoord2f(float s, float t);
		[DllImport(OpenGL32)] public static extern void glTexCoordPointer(int size, uint type, int stride, IntPtr pointer);
		[DllImport(OpenGL32)] public static extern void glTexEnvf(uint target, uint pname, float param);
		[DllImport(OpenGL32)] public static extern void glTexImage1D(uint target, int level, uint internalformat, int width, int border, uint format, uint type, IntPtr pixels);
		[DllImport(OpenGL32)] public static extern void glTexImage2D(uint target, int level, uint internalformat, int width, int height, int border, uint format, uint type, IntPtr pixels);
		[DllImport(OpenGL32)] public static extern void glTexParameteri(uint target, uint pname, int param);
		[DllImport(OpenGL32)] public static extern void glVertex2d(double x, double y);
		[DllImport(OpenGL32)] public static extern void glVertex2f(float x, float y);
		[DllImport(OpenGL32)] public static extern void glVertex2fv(float[] v);
		[DllImport(OpenGL32)] public static extern void glVertex3d(double x, double y, double z);
		[DllImport(OpenGL32)] public static extern void glVertex3f(float x, float y, float z);
		[DllImport(OpenGL32)] public static extern void glVertex3fv(float[] v);
		[DllImport(OpenGL32)] public static extern void glVertexPointer(int size, uint type, int stride, IntPtr pointer);
		[DllImport(OpenGL32)] public static extern void glViewport(int x, int y, int width, int height);

		/// <summary>
		/// SetLastError lets callers read the Windows error through Marshal.GetLastWin32Error when
		/// these calls fail.
		/// </summary>
		[DllImport(OpenGL32, SetLastError = true)] public static extern IntPtr wglCreateContext(IntPtr hdc);
		[DllImport(OpenGL32, SetLastError = true)] public static extern int wglDeleteContext(IntPtr hglrc);
		[DllImport(OpenGL32)] public static extern IntPtr wglGetCurrentContext();
		[DllImport(OpenGL32)] public static extern IntPtr wglGetCurrentDC();
		/// <summary>
		/// name is passed as ANSI text; the address returned depends on the context current at the
		/// call, and zero means the name is unknown.
		/// </summary>
		[DllImport(OpenGL32)] public static extern IntPtr wglGetProcAddress(string name);
		[DllImport(OpenGL32, SetLastError = true)] public static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);
		/// <summary>
		/// Shares display lists and textures between two contexts; the second should not hold any
		/// objects of its own yet.
		/// </summary>
		[DllImport(OpenGL32, SetLastError = true)] public static extern bool wglShareLists(IntPtr hglrc1, IntPtr hglrc2);
		/// <summary>
		/// Builds count display lists from listBase up, one per character code from first, for the
		/// font selected into hdc.
		/// </summary>
		[DllImport(OpenGL32, SetLastError = true)] public static extern bool wglUseFontBitmaps(IntPtr hdc, uint first, uint count, uint listBase);
		/// <summary>
		/// lpgmf receives one entry per glyph, so it needs at least count elements, or it can be
		/// null.
		/// </summary>
		[DllImport(OpenGL32, SetLastError = true)] public static extern bool wglUseFontOutlines(IntPtr hdc, uint first, uint count, uint listBase, float deviation, float extrusion, int format, [Out] GLYPHMETRICSFLOAT[] lpgmf);
		#endregion

		#region glu32.dll
		/// <summary>
		/// Private, so it is reached only through ThrowOpenGLException.
		/// </summary>
		[DllImport(Glu32)] private static extern IntPtr gluErrorString(uint errorCode);
		/// <summary>
		/// Returns 0 on success, else a GLU error code that ThrowOpenGLException can report.
		/// </summary>
		[DllImport(Glu32)] public static extern int gluBuild1DMipmaps(uint target, int components, int width, uint format, uint type, IntPtr data);
		[DllImport(Glu32)] public static extern int gluBuild2DMipmaps(uint target, int components, int width, int height, uint format, uint type, IntPtr data);
		/// <summary>
		/// Each tessellator returned here must be released with gluDeleteTess.
		/// </summary>
		[DllImport(Glu32)] public static extern IntPtr gluNewTess();
		[DllImport(Glu32)] public static extern void gluDeleteTess(IntPtr tess);
		/// <summary>
		/// A polygon is fed as gluTessBeginPolygon, then per contour gluTessBeginContour,
		/// gluTessVertex for each vertex and gluTessEndContour, and finally gluTessEndPolygon,
		/// which runs the callbacks.
		/// </summary>
		[DllImport(Glu32)] public static extern void gluTessBeginPolygon(IntPtr tess, IntPtr polygonData);
		[DllImport(Glu32)] public static extern void gluTessBeginContour(IntPtr tess);
		/// <summary>
		/// coords points to three doubles that must stay valid until gluTessEndPolygon returns.
		/// </summary>
		[DllImport(Glu32)] public static extern void gluTessVertex(IntPtr tess, IntPtr coords, IntPtr data);
		[DllImport(Glu32)] public static extern void gluTessEndContour(IntPtr tess);
		[DllImport(Glu32)] public static extern void gluTessEndPolygon(IntPtr tess);
		/// <summary>
		/// callback is a native function pointer; a delegate marshalled for it must be kept
		/// referenced until tessellation ends, or the collector may free it.
		/// </summary>
		[DllImport(Glu32)] public static extern void gluTessCallback(IntPtr tess, uint which, IntPtr callback);
		#endregion
	}
}

/*
 * Declares managed delegate types that mirror native OpenGL, WGL and GLU NURBS function
 * signatures, so entry-point addresses obtained at run time can be called as delegates and managed
 * methods can be handed to the NURBS tessellator as callbacks. None carries an
 * UnmanagedFunctionPointer attribute, so each uses the marshaller's default platform calling
 * convention, which on Windows is stdcall, the convention of the GL and WGL entry points. Arrays
 * of primitive types are passed as pointers to their first element, strings are marshalled as
 * ANSI, and StringBuilder parameters act as caller-sized output buffers. The types hold no state,
 * but the GL rule still applies: a rendering context must be current on the calling thread
 * whenever one of these functions is invoked.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The NURBS callback delegates below are handed to native code, so the caller must keep each
    /// delegate instance alive while it is registered.
    /// </summary>
    public delegate void NurbsBeginCallback(uint which);

    /// <summary>
    /// The marshaller copies a fixed four floats in; reading beyond that length would not be backed
    /// by native data.
    /// </summary>
    public delegate void NurbsColourCallback([MarshalAs(UnmanagedType.LPArray, SizeConst=4), In] float[] colour);

    /// <summary>
    /// Pairs with NurbsBeginCallback: the tessellator calls it once after the vertices of each
    /// primitive that begin opened.
    /// </summary>
    public delegate void NurbsEndCallback();

    /// <summary>
    /// The code is a GLU NURBS error number, which gluErrorString can turn into readable text.
    /// </summary>
    public delegate void NurbsErrorCallback(uint code);

    /// <summary>
    /// Normal and vertex callbacks receive exactly three floats.
    /// </summary>
    public delegate void NurbsNormalCallback([MarshalAs(UnmanagedType.LPArray, SizeConst=3), In] float[] normal);

    /// <summary>
    /// As with colour, four floats are always copied in, whatever dimension the texture coordinates
    /// have, so unused components should not be relied on.
    /// </summary>
    public delegate void NurbsTextureCoordCallback([MarshalAs(UnmanagedType.LPArray, SizeConst=4), In] float[] coords);

    /// <summary>
    /// Vertex positions arrive as three floats per call, once for each vertex of the primitive
    /// announced by the begin callback.
    /// </summary>
    public delegate void NurbsVertexCallback([MarshalAs(UnmanagedType.LPArray, SizeConst=3), In] float[] vertex);

    /// <summary>
    /// The PFN delegates below match OpenGL and WGL extension entry points loaded at run time;
    /// their parameter types must match the native signatures exactly or the call stack is
    /// corrupted.
    /// </summary>
    public delegate void PFNGLACTIVETEXTUREARBPROC(uint texture);

    /// <summary>
    /// Attaching the same shader object to several program objects is allowed; the attachment takes
    /// effect at the next link.
    /// </summary>
    public delegate void PFNGLATTACHOBJECTARBPROC(uint containerObj, uint obj);

    /// <summary>
    /// Must be matched by an end call on the same target before another query on that target
    /// begins, or GL reports an error.
    /// </summary>
    public delegate void PFNGLBEGINQUERYARBPROC(uint target, uint id);

    /// <summary>
    /// The name is passed as a byte array, so the caller supplies the encoded characters and any
    /// terminator.
    /// </summary>
    public delegate void PFNGLBINDATTRIBLOCATIONARBPROC(uint programObj, uint index, byte[] name);

    /// <summary>
    /// Binding buffer name zero unbinds the target, so later pointer arguments on that target are
    /// read as client memory addresses again.
    /// </summary>
    public delegate void PFNGLBINDBUFFERARBPROC(uint target, uint buffer);

    /// <summary>
    /// Binds the whole buffer to an indexed binding point, the point a uniform block is attached to
    /// through PFNGLUNIFORMBLOCKBINDINGPROC.
    /// </summary>
    public delegate void PFNGLBINDBUFFERBASEPROC(uint target, uint index, uint buffer);

    /// <summary>
    /// Offset and size are IntPtr so they widen to pointer size on 64-bit processes.
    /// </summary>
    public delegate void PFNGLBINDBUFFERRANGEPROC(uint target, uint index, uint buffer, IntPtr offset, IntPtr size);

    /// <summary>
    /// Takes effect only at the next program link, so it must be called before linking.
    /// </summary>
    public delegate void PFNGLBINDFRAGDATALOCATIONPROC(uint program, uint colorNumber, string name);

    /// <summary>
    /// Binding framebuffer zero returns rendering to the window's default framebuffer.
    /// </summary>
    public delegate void PFNGLBINDFRAMEBUFFERPROC(uint target, uint framebuffer);

    public delegate void PFNGLBINDPROGRAMARBPROC(uint target, uint program);

    public delegate void PFNGLBINDRENDERBUFFERPROC(uint target, uint renderbuffer);

    public delegate void PFNGLBINDVERTEXARRAYPROC(uint array);

    /// <summary>
    /// Each rectangle runs from its x0,y0 corner to its x1,y1 corner, and a size change scales the
    /// image: copying source 0,0 to 640,480 into destination 0,0 to 320,240 halves both dimensions,
    /// with filter choosing how pixels are sampled.
    /// </summary>
    public delegate void PFNGLBLITFRAMEBUFFERPROC(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, uint mask, uint filter);

    /// <summary>
    /// Here size is uint rather than pointer-sized, so buffers larger than a uint can hold cannot
    /// be described.
    /// </summary>
    public delegate void PFNGLBUFFERDATAARB(uint target, uint size, IntPtr data, uint usage);

    /// <summary>
    /// The range offset to offset plus size must lie inside the storage already created by
    /// PFNGLBUFFERDATAARB; this call never grows the buffer.
    /// </summary>
    public delegate void PFNGLBUFFERSUBDATAARBPROC(uint target, IntPtr offset, uint size, IntPtr data);

    /// <summary>
    /// Returns a status enum; only GL_FRAMEBUFFER_COMPLETE means the framebuffer can be drawn to or
    /// read from.
    /// </summary>
    public delegate uint PFNGLCHECKFRAMEBUFFERSTATUSPROC(uint target);

    public delegate void PFNGLCLIENTACTIVETEXTUREARBPROC(uint texture);

    public delegate void PFNGLCOMPILESHADERARBPROC(uint shaderObj);

    /// <summary>
    /// Returns zero when creation fails, so a zero handle should not be passed on to attach or
    /// link.
    /// </summary>
    public delegate uint PFNGLCREATEPROGRAMOBJECTARBPROC();

    /// <summary>
    /// shaderType selects the pipeline stage the source will be compiled for, for example vertex or
    /// fragment.
    /// </summary>
    public delegate uint PFNGLCREATESHADEROBJECTARBPROC(uint shaderType);

    /// <summary>
    /// Delete and generate calls take a count n and an array that must hold at least n entries.
    /// </summary>
    public delegate void PFNGLDELETEBUFFERSARBPROC(int n, uint[] buffers);

    /// <summary>
    /// Per GL, zero and unused names in the array are silently ignored, so an array with spare
    /// slots is acceptable.
    /// </summary>
    public delegate void PFNGLDELETEFRAMEBUFFERSPROC(int n, uint[] framebuffers);

    public delegate void PFNGLDELETEOBJECTARBPROC(uint obj);

    public delegate void PFNGLDELETEPROGRAMSARBPROC(int n, uint[] programs);

    public delegate void PFNGLDELETEQUERIESARBPROC(int n, uint[] ids);

    public delegate void PFNGLDELETERENDERBUFFERSPROC(int n, uint[] renderbuffers);

    public delegate void PFNGLDELETEVERTEXARRAYSPROC(int n, uint[] arrays);

    public delegate void PFNGLDETACHOBJECTARBPROC(uint containerObj, uint attachedObj);

    public delegate void PFNGLDISABLEVERTEXATTRIBARRAYARBPROC(uint index);

    /// <summary>
    /// Each entry in bufs names the colour attachment fragment output n writes to, so bufs must
    /// hold n entries.
    /// </summary>
    public delegate void PFNGLDRAWBUFFERSARBPROC(int n, uint[] bufs);

    public delegate void PFNGLENABLEVERTEXATTRIBARRAYARBPROC(uint index);

    public delegate void PFNGLENDQUERYARBPROC(uint target);

    public delegate void PFNGLFRAMEBUFFERRENDERBUFFERPROC(uint target, uint attachment, uint renderbuffertarget, uint renderbuffer);

    public delegate void PFNGLFRAMEBUFFERTEXTURE1DPROC(uint target, uint attachment, uint textarget, uint texture, int level);

    public delegate void PFNGLFRAMEBUFFERTEXTURE2DPROC(uint target, uint attachment, uint textarget, uint texture, int level);

    /// <summary>
    /// zoffset picks which depth slice of the 3D texture becomes the attachment.
    /// </summary>
    public delegate void PFNGLFRAMEBUFFERTEXTURE3DPROC(uint target, uint attachment, uint textarget, uint texture, int level, int zoffset);

    /// <summary>
    /// layer picks one slice of an array or 3D texture, so a single attachment call covers what the
    /// 1D, 2D and 3D forms would need separately.
    /// </summary>
    public delegate void PFNGLFRAMEBUFFERTEXTURELAYERPROC(uint target, uint attachment, uint texture, int level, int layer);

    /// <summary>
    /// Fills the first n entries of buffers with new names; the names have no storage until first
    /// bound.
    /// </summary>
    public delegate void PFNGLGENBUFFERSARBPROC(int n, uint[] buffers);

    public delegate void PFNGLGENERATEMIPMAPPROC(uint target);

    public delegate void PFNGLGENFRAMEBUFFERSPROC(int n, uint[] framebuffers);

    public delegate void PFNGLGENPROGRAMSARBPROC(int n, uint[] programs);

    public delegate void PFNGLGENQUERIESARBPROC(int n, uint[] ids);

    public delegate void PFNGLGENRENDERBUFFERSPROC(int n, uint[] renderbuffers);

    public delegate void PFNGLGENVERTEXARRAYSPROC(int n, uint[] arrays);

    /// <summary>
    /// length receives the count of bytes written excluding the terminator, so a name of "pos"
    /// gives 3 while name needs room for at least 4 bytes.
    /// </summary>
    public delegate void PFNGLGETACTIVEATTRIBARBPROC(uint programObj, uint index, int maxLength, int[] length, int[] size, uint[] type, byte[] name);

    /// <summary>
    /// bufsize bounds the characters written including the terminator, so it must not exceed the
    /// StringBuilder capacity.
    /// </summary>
    public delegate void PFNGLGETACTIVESUBROUTINENAMEPROC(uint program, uint shadertype, uint index, int bufsize, int[] length, [Out] StringBuilder name);

    public delegate void PFNGLGETACTIVESUBROUTINEUNIFORMIVPROC(uint program, uint shadertype, uint index, uint pname, int[] values);

    public delegate void PFNGLGETACTIVESUBROUTINEUNIFORMNAMEPROC(uint program, uint shadertype, uint index, int bufsize, int[] length, [Out] StringBuilder name);

    /// <summary>
    /// The StringBuilder must be created with enough capacity for maxLength characters, since
    /// native code writes into it.
    /// </summary>
    public delegate void PFNGLGETACTIVEUNIFORMARBPROC(uint programObj, uint index, int maxLength, int[] length, int[] size, uint[] type, [Out] StringBuilder name);

    public delegate void PFNGLGETACTIVEUNIFORMBLOCKIVPROC(uint program, uint uniformBlockIndex, uint pname, int[] _params);

    public delegate void PFNGLGETACTIVEUNIFORMBLOCKNAMEPROC(uint program, uint uniformBlockIndex, int bufSize, int[] length, [Out] StringBuilder uniformBlockName);

    public delegate void PFNGLGETACTIVEUNIFORMNAMEPROC(uint program, uint uniformIndex, int bufSize, int[] length, [Out] StringBuilder uniformName);

    /// <summary>
    /// params receives one value per entry of uniformIndices, so both arrays need uniformCount
    /// entries.
    /// </summary>
    public delegate void PFNGLGETACTIVEUNIFORMSIVPROC(uint program, int uniformCount, uint[] uniformIndices, uint pname, int[] _params);

    /// <summary>
    /// count receives how many object handles were written, never more than maxCount, and obj needs
    /// room for maxCount entries.
    /// </summary>
    public delegate void PFNGLGETATTACHEDOBJECTSARBPROC(uint containerObj, int maxCount, int[] count, uint[] obj);

    /// <summary>
    /// Returns -1 when the name is not an active attribute of the linked program, for example when
    /// the compiler removed an unused input.
    /// </summary>
    public delegate int PFNGLGETATTRIBLOCATIONARBPROC(uint programObj, string name);

    public delegate void PFNGLGETBUFFERPARAMETERIVARBPROC(uint target, uint parameterName, uint[] parameters);

    /// <summary>
    /// Copies from buffer memory into data, which must point to at least size writable bytes.
    /// </summary>
    public delegate void PFNGLGETBUFFERSUBDATAARBPROC(uint target, IntPtr offset, uint size, IntPtr data);

    public delegate void PFNGLGETFRAMEBUFFERATTACHMENTPARAMETERIVPROC(uint target, uint attachment, uint pname, int[] params_);

    public delegate uint PFNGLGETHANDLEARBPROC(uint pname);

    /// <summary>
    /// Same capacity rule for the info log: capacity at least maxLength.
    /// </summary>
    public delegate void PFNGLGETINFOLOGARBPROC(uint obj, int maxLength, int[] length, [Out] StringBuilder infoLog);

    public delegate void PFNGLGETOBJECTPARAMETERFVARBPROC(uint obj, uint pname, float[] params_);

    public delegate void PFNGLGETOBJECTPARAMETERIVARBPROC(uint obj, uint pname, int[] params_);

    public delegate void PFNGLGETPROGRAMENVPARAMETERDVARBPROC(uint target, uint index, double[] params_);

    public delegate void PFNGLGETPROGRAMENVPARAMETERFVARBPROC(uint target, uint index, float[] params_);

    public delegate void PFNGLGETPROGRAMIVPROC(uint target, uint pname, int[] params_);

    public delegate void PFNGLGETPROGRAMLOCALPARAMETERDVARBPROC(uint target, uint index, double[] params_);

    public delegate void PFNGLGETPROGRAMLOCALPARAMETERFVARBPROC(uint target, uint index, float[] params_);

    public delegate void PFNGLGETPROGRAMSTAGEIVPROC(uint program, uint shadertype, uint pname, int[] values);

    /// <summary>
    /// string_ must point to a buffer already sized from the program length query, since the driver
    /// writes the whole program text into it.
    /// </summary>
    public delegate void PFNGLGETPROGRAMSTRINGARBPROC(uint target, uint pname, IntPtr string_);

    public delegate void PFNGLGETQUERYIVARBPROC(uint target, uint pname, int[] params_);

    public delegate void PFNGLGETQUERYOBJECTIVARBPROC(uint id, uint pname, int[] params_);

    public delegate void PFNGLGETQUERYOBJECTUIVARBPROC(uint id, uint pname, uint[] params_);

    public delegate void PFNGLGETRENDERBUFFERPARAMETERIVPROC(uint target, uint pname, int[] params_);

    /// <summary>
    /// bufferSize caps what is written, terminator included, so it should not exceed the length of
    /// infoLog.
    /// </summary>
    public delegate void PFNGLGETSHADERINFOLOGPROC(uint target, int bufferSize, int[] length, [Out] char[] infoLog);

    public delegate void PFNGLGETSHADERIVPROC(uint target, uint pname, int[] params_);

    public delegate void PFNGLGETSHADERSOURCEARBPROC(uint obj, int maxLength, int[] length, byte[] source);

    /// <summary>
    /// Returns GL_INVALID_INDEX, the all-ones uint, when no subroutine of that name exists for the
    /// stage.
    /// </summary>
    public delegate uint PFNGLGETSUBROUTINEINDEXPROC(uint program, uint shadertype, string name);

    public delegate int PFNGLGETSUBROUTINEUNIFORMLOCATIONPROC(uint program, uint shadertype, string name);

    /// <summary>
    /// Returns GL_INVALID_INDEX when the program has no active block with that name, so the result
    /// should be checked before binding.
    /// </summary>
    public delegate uint PFNGLGETUNIFORMBLOCKINDEXPROC(uint program, string uniformBlockName);

    public delegate void PFNGLGETUNIFORMFVARBPROC(uint programObj, int location, float[] params_);

    /// <summary>
    /// Names not found produce GL_INVALID_INDEX in the matching slot of uniformIndices rather than
    /// an error.
    /// </summary>
    public delegate void PFNGLGETUNIFORMINDICESPROC(uint program, int uniformCount, string[] uniformNames, uint[] uniformIndices);

    public delegate void PFNGLGETUNIFORMIVARBPROC(uint programObj, int location, int[] params_);

    /// <summary>
    /// Returns -1 for a name that is not an active uniform; the uniform setters silently ignore
    /// location -1, so a misspelt name fails without an error.
    /// </summary>
    public delegate int PFNGLGETUNIFORMLOCATIONARBPROC(uint programObj, string name);

    public delegate void PFNGLGETUNIFORMSUBROUTINEUIVPROC(uint shadertype, int location, uint[] params_);

    public delegate void PFNGLGETVERTEXATTRIBDVARBPROC(uint index, uint pname, double[] params_);

    public delegate void PFNGLGETVERTEXATTRIBFVARBPROC(uint index, uint pname, float[] params_);

    public delegate void PFNGLGETVERTEXATTRIBIVARBPROC(uint index, uint pname, int[] params_);

    /// <summary>
    /// pointer must address a pointer-sized slot that receives the attribute's current array
    /// pointer or buffer offset.
    /// </summary>
    public delegate void PFNGLGETVERTEXATTRIBPOINTERVARBPROC(uint index, uint pname, IntPtr pointer);

    public delegate bool PFNGLISBUFFERARBPROC(uint buffer);

    public delegate bool PFNGLISFRAMEBUFFERPROC(uint framebuffer);

    public delegate bool PFNGLISPROGRAMARBPROC(uint program);

    public delegate bool PFNGLISQUERYARBPROC(uint id);

    public delegate bool PFNGLISRENDERBUFFERPROC(uint renderbuffer);

    public delegate bool PFNGLISVERTEXARRAYPROC(uint array);

    public delegate void PFNGLLINKPROGRAMARBPROC(uint programObj);

    /// <summary>
    /// Returns a pointer into driver memory that stays valid only until the buffer is unmapped.
    /// </summary>
    public delegate IntPtr PFNGLMAPBUFFERARBPROC(uint target, uint access);

    public delegate void PFNGLMULTITEXCOORD2DARBPROC(uint target, double s, double t);

    public delegate void PFNGLMULTITEXCOORD3DARBPROC(uint target, double s, double t, double r);

    public delegate void PFNGLPROGRAMENVPARAMETER4DARBPROC(uint target, uint index, double x, double y, double z, double w);

    public delegate void PFNGLPROGRAMENVPARAMETER4DVARBPROC(uint target, uint index, double[] params_);

    public delegate void PFNGLPROGRAMENVPARAMETER4FARBPROC(uint target, uint index, float x, float y, float z, float w);

    public delegate void PFNGLPROGRAMENVPARAMETER4FVARBPROC(uint target, uint index, float[] params_);

    public delegate void PFNGLPROGRAMLOCALPARAMETER4DARBPROC(uint target, uint index, double x, double y, double z, double w);

    public delegate void PFNGLPROGRAMLOCALPARAMETER4DVARBPROC(uint target, uint index, double[] params_);

    public delegate void PFNGLPROGRAMLOCALPARAMETER4FARBPROC(uint target, uint index, float x, float y, float z, float w);

    public delegate void PFNGLPROGRAMLOCALPARAMETER4FVARBPROC(uint target, uint index, float[] params_);

    /// <summary>
    /// len is a byte count, so the program text need not be terminated.
    /// </summary>
    public delegate void PFNGLPROGRAMSTRINGARBPROC(uint target, uint format, int len, IntPtr string_);

    /// <summary>
    /// A samples value of zero requests ordinary, non-multisampled storage; the driver may allocate
    /// more samples than asked.
    /// </summary>
    public delegate void PFNGLRENDERBUFFERSTORAGEMULTISAMPLEPROC(uint target, int samples, uint internalformat, int width, int height);

    public delegate void PFNGLRENDERBUFFERSTORAGEPROC(uint target, uint internalformat, int width, int height);

    /// <summary>
    /// value is clamped to the range zero to one before use.
    /// </summary>
    public delegate void PFNGLSAMPLECOVERAGEARBPROC(float value, bool invert);

    /// <summary>
    /// Per GL, a null length array means every string is treated as terminated; otherwise each
    /// entry gives its string's length.
    /// </summary>
    public delegate void PFNGLSHADERSOURCEARBPROC(uint shaderObj, int count, string[] string_, int[] length);

    public delegate void PFNGLUNIFORM1FARBPROC(int location, float v0);

    /// <summary>
    /// count is the number of array elements set, so value must hold count floats for 1f, twice
    /// that for 2f, and so on.
    /// </summary>
    public delegate void PFNGLUNIFORM1FVARBPROC(int location, int count, float[] value);

    public delegate void PFNGLUNIFORM1IARBPROC(int location, int v0);

    public delegate void PFNGLUNIFORM1IVARBPROC(int location, int count, int[] value);

    public delegate void PFNGLUNIFORM2FARBPROC(int location, float v0, float v1);

    public delegate void PFNGLUNIFORM2FVARBPROC(int location, int count, float[] value);

    public delegate void PFNGLUNIFORM2IARBPROC(int location, int v0, int v1);

    public delegate void PFNGLUNIFORM2IVARBPROC(int location, int count, int[] value);

    public delegate void PFNGLUNIFORM3FARBPROC(int location, float v0, float v1, float v2);

    /// <summary>
    /// For the three-component form, count 2 reads six floats: x, y, z of element 0, then of
    /// element 1.
    /// </summary>
    public delegate void PFNGLUNIFORM3FVARBPROC(int location, int count, float[] value);

    public delegate void PFNGLUNIFORM3IARBPROC(int location, int v0, int v1, int v2);

    public delegate void PFNGLUNIFORM3IVARBPROC(int location, int count, int[] value);

    public delegate void PFNGLUNIFORM4FARBPROC(int location, float v0, float v1, float v2, float v3);

    public delegate void PFNGLUNIFORM4FVARBPROC(int location, int count, float[] value);

    public delegate void PFNGLUNIFORM4IARBPROC(int location, int v0, int v1, int v2, int v3);

    public delegate void PFNGLUNIFORM4IVARBPROC(int location, int count, int[] value);

    /// <summary>
    /// Links the program's uniform block to a binding point, where a buffer attached by the base or
    /// range bind calls supplies its data.
    /// </summary>
    public delegate void PFNGLUNIFORMBLOCKBINDINGPROC(uint program, uint uniformBlockIndex, uint uniformBlockBinding);

    public delegate void PFNGLUNIFORMMATRIX2FVARBPROC(int location, int count, bool transpose, float[] value);

    public delegate void PFNGLUNIFORMMATRIX3FVARBPROC(int location, int count, bool transpose, float[] value);

    /// <summary>
    /// Each 4x4 matrix takes sixteen floats, so count 2 reads 32; transpose false means the array
    /// is in column-major order.
    /// </summary>
    public delegate void PFNGLUNIFORMMATRIX4FVARBPROC(int location, int count, bool transpose, float[] value);

    /// <summary>
    /// count must equal the number of active subroutine uniform locations for the stage, and the
    /// selection is lost whenever the current program changes.
    /// </summary>
    public delegate void PFNGLUNIFORMSUBROUTINESUIVPROC(uint shadertype, int count, uint[] indices);

    /// <summary>
    /// A false return means the mapped contents were lost and must be uploaded again.
    /// </summary>
    public delegate bool PFNGLUNMAPBUFFERARBPROC(uint target);

    public delegate void PFNGLUSEPROGRAMOBJECTARBPROC(uint programObj);

    /// <summary>
    /// Validation results land in the program's info log and its validate-status parameter rather
    /// than in a return value.
    /// </summary>
    public delegate void PFNGLVALIDATEPROGRAMARBPROC(uint programObj);

    public delegate void PFNGLVERTEXATTRIB1DARBPROC(uint index, double x);

    public delegate void PFNGLVERTEXATTRIB1DVARBPROC(uint index, double[] v);

    public delegate void PFNGLVERTEXATTRIB1FARBPROC(uint index, float x);

    public delegate void PFNGLVERTEXATTRIB1FVARBPROC(uint index, float[] v);

    public delegate void PFNGLVERTEXATTRIB1SARBPROC(uint index, short x);

    public delegate void PFNGLVERTEXATTRIB1SVARBPROC(uint index, short[] v);

    public delegate void PFNGLVERTEXATTRIB2DARBPROC(uint index, double x, double y);

    public delegate void PFNGLVERTEXATTRIB2DVARBPROC(uint index, double[] v);

    public delegate void PFNGLVERTEXATTRIB2FARBPROC(uint index, float x, float y);

    public delegate void PFNGLVERTEXATTRIB2FVARBPROC(uint index, float[] v);

    public delegate void PFNGLVERTEXATTRIB2SARBPROC(uint index, short x, short y);

    public delegate void PFNGLVERTEXATTRIB2SVARBPROC(uint index, short[] v);

    public delegate void PFNGLVERTEXATTRIB3DARBPROC(uint index, double x, double y, double z);

    public delegate void PFNGLVERTEXATTRIB3DVARBPROC(uint index, double[] v);

    public delegate void PFNGLVERTEXATTRIB3FARBPROC(uint index, float x, float y, float z);

    public delegate void PFNGLVERTEXATTRIB3FVARBPROC(uint index, float[] v);

    public delegate void PFNGLVERTEXATTRIB3SARBPROC(uint index, short x, short y, short z);

    public delegate void PFNGLVERTEXATTRIB3SVARBPROC(uint index, short[] v);

    /// <summary>
    /// The unnormalized 4b form converts each signed byte to a float unchanged, so 100 arrives as
    /// 100.0.
    /// </summary>
    public delegate void PFNGLVERTEXATTRIB4BVARBPROC(uint index, sbyte[] v);

    public delegate void PFNGLVERTEXATTRIB4DARBPROC(uint index, double x, double y, double z, double w);

    public delegate void PFNGLVERTEXATTRIB4DVARBPROC(uint index, double[] v);

    public delegate void PFNGLVERTEXATTRIB4FARBPROC(uint index, float x, float y, float z, float w);

    public delegate void PFNGLVERTEXATTRIB4FVARBPROC(uint index, float[] v);

    public delegate void PFNGLVERTEXATTRIB4IVARBPROC(uint index, int[] v);

    /// <summary>
    /// The N forms normalize: signed values map to the range -1 to 1 and unsigned ones to 0 to 1,
    /// so byte 255 becomes 1.0 and byte 128 about 0.502.
    /// </summary>
    public delegate void PFNGLVERTEXATTRIB4NBVARBPROC(uint index, sbyte[] v);

    public delegate void PFNGLVERTEXATTRIB4NIVARBPROC(uint index, int[] v);

    public delegate void PFNGLVERTEXATTRIB4NSVARBPROC(uint index, short[] v);

    public delegate void PFNGLVERTEXATTRIB4NUBARBPROC(uint index, byte x, byte y, byte z, byte w);

    public delegate void PFNGLVERTEXATTRIB4NUBVARBPROC(uint index, byte[] v);

    public delegate void PFNGLVERTEXATTRIB4NUIVARBPROC(uint index, uint[] v);

    public delegate void PFNGLVERTEXATTRIB4NUSVARBPROC(uint index, ushort[] v);

    public delegate void PFNGLVERTEXATTRIB4SARBPROC(uint index, short x, short y, short z, short w);

    public delegate void PFNGLVERTEXATTRIB4SVARBPROC(uint index, short[] v);

    public delegate void PFNGLVERTEXATTRIB4UBVARBPROC(uint index, byte[] v);

    public delegate void PFNGLVERTEXATTRIB4UIVARBPROC(uint index, uint[] v);

    public delegate void PFNGLVERTEXATTRIB4USVARBPROC(uint index, ushort[] v);

    /// <summary>
    /// size is the component count from 1 to 4, a stride of 0 means tightly packed, and while a
    /// buffer is bound to the array target pointer is read as a byte offset into it.
    /// </summary>
    public delegate void PFNGLVERTEXATTRIBPOINTERARBPROC(uint index, int size, uint type, bool normalized, int stride, IntPtr pointer);

    /// <summary>
    /// formats and numberOfFormats are filled by the driver; formats needs room for maxFormats
    /// entries.
    /// </summary>
    public delegate bool PFNWGLCHOOSEPIXELFORMATARBPROC(IntPtr deviceContext, int[] intAttributeList, float[] floatAttributeList, uint maxFormats, [Out] int[] formats, [Out] uint[] numberOfFormats);

    /// <summary>
    /// attribList is a name-value list ended by a zero entry as WGL requires.
    /// </summary>
    public delegate IntPtr PFNWGLCREATECONTEXTATTRIBSARBPROC(IntPtr hDC, IntPtr hShareContext, int[] attribList);

    /// <summary>
    /// attributeList is a pointer to a zero-terminated integer attribute list, and may be
    /// IntPtr.Zero for defaults.
    /// </summary>
    public delegate IntPtr PFNWGLCREATEPBUFFERARBPROC(IntPtr deviceContext, int pixelFormat, int width, int height, IntPtr attributeList);

    /// <summary>
    /// Any device context obtained for the pbuffer should be released through
    /// PFNWGLRELEASEPBUFFERDCARBPROC before it is destroyed.
    /// </summary>
    public delegate bool PFNWGLDESTROYPBUFFERARBPROC(IntPtr pbuffer);

    /// <summary>
    /// The driver owns the returned native string, so it is read with Marshal.PtrToStringAnsi
    /// and never freed.
    /// </summary>
    public delegate IntPtr PFNWGLGETEXTENSIONSSTRINGARBPROC(IntPtr deviceContext);

    /// <summary>
    /// The returned device context is used to make a context current on the pbuffer, letting
    /// rendering go off screen.
    /// </summary>
    public delegate IntPtr PFNWGLGETPBUFFERDCARBPROC(IntPtr pbuffer);

    /// <summary>
    /// attributes and values run in parallel, both holding numberOfAttributes entries, with the
    /// value for attributes[i] written into values[i].
    /// </summary>
    public delegate bool PFNWGLGETPIXELFORMATATTRIBFVARBPROC(IntPtr deviceContext, int pixelFormat, int layerPlane, uint numberOfAttributes, int[] attributes, float[] values);

    public delegate bool PFNWGLGETPIXELFORMATATTRIBIVARBPROC(IntPtr deviceContext, int pixelFormat, int layerPlane, uint numberOfAttributes, int[] attributes, int[] values);

    /// <summary>
    /// value must point to an int that receives the queried attribute, such as the pbuffer's width
    /// or height.
    /// </summary>
    public delegate bool PFNWGLQUERYPBUFFERARBPROC(IntPtr pbuffer, int attribute, IntPtr value);

    /// <summary>
    /// Returns nonzero on success; the device context must have come from PFNWGLGETPBUFFERDCARBPROC
    /// for the same pbuffer.
    /// </summary>
    public delegate int PFNWGLRELEASEPBUFFERDCARBPROC(IntPtr pbuffer, IntPtr deviceContext);
}

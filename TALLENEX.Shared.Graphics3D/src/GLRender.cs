/*
 * Implements the OpenGL (WGL) back end of the abstract Render class, and most overrides pass the
 * engine's state changes and immediate-mode drawing calls straight to OpenGL. Static lookup tables
 * turn engine enum values into GL enumerants. InitializeAbstraction fills them after Initialize
 * has parsed the driver version, because the wrap modes depend on that version. Every window's
 * Context shares the render context created for the first one. A context must be made current with
 * SetContext before any drawing call, because GL calls act on the calling thread's current
 * context. Many setters skip the GL call when the cached state in the base class already matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using TALLENEX.Shared.Imports;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Graphics3D
{
    public class GLRender : Render
    {
        /// <summary>
        /// Holds the version parsed from GL_VERSION in Initialize and stays at 1.1 until then;
        /// InitializeAbstraction and InitializeRenderStates pick pre-1.2 fallbacks when it is not
        /// above 1.1.
        /// </summary>
        static double OpenGLVersion = 1.1;

        /// <summary>
        /// Indexed by the integer value of an engine enum and filled by InitializeAbstraction;
        /// until that runs, every slot holds zero.
        /// </summary>
        private static uint[] mPrimitiveTypeLookup = new uint[8];
        /// <summary>
        /// Indexed by TextureType; its _Invalid slot holds RenderConst.INVALID_VALUE so callers can
        /// check the result of a failed mapping.
        /// </summary>
        private static uint[] mTextureTypeLookup = new uint[3];
        /// <summary>
        /// Comparison functions shared by the depth and stencil setters.
        /// </summary>
        private static uint[] mFunctionLookup = new uint[9];
        /// <summary>
        /// Stencil operations used by SetStencilOp; all three of its arguments are mapped through
        /// this table.
        /// </summary>
        private static uint[] mStencilOpLookup = new uint[5];
        /// <summary>
        /// Wrap modes whose contents depend on OpenGLVersion at the time InitializeAbstraction
        /// runs.
        /// </summary>
        private static uint[] mTextureWrapLookup = new uint[4];
 
        /// <summary>
        /// Every registered context, in registration order; element 0 owns the render context
        /// handle that CreateAdditionalContext shares with the others.
        /// </summary>
        private List<GLContext> mAllContexts = new List<GLContext>();
        /// <summary>
        /// Buffer object IDs queued by RegisterBufferObjectForDelete, possibly from other threads,
        /// and deleted later on a thread that has a current context.
        /// </summary>
        private List<uint> mDeferredBufferObjectDeleteList = new List<uint>();
        /// <summary>
        /// Guards mDeferredBufferObjectDeleteList, both when IDs are added and when they are
        /// drained.
        /// </summary>
        private Object mThreadLock = new Object();

        private IntPtr mSpareContext = IntPtr.Zero;

        /// <summary>
        /// Snapshot of the front buffer taken by the first StartSceneOverlayX after a present;
        /// later overlay passes restore the clean scene from it, and PresentBufferAndSwap disposes
        /// it.
        /// </summary>
        private Bitmap mSceneBufferForOverlayRendering;

        // OpenGL enumerants
        private const uint GL_POINTS = 0x0000;
        /// <summary>
        /// GL enumerants are grouped by value; some share a number but belong to different
        /// parameter domains (GL_LINES and GL_ONE are both 1), so each is only valid for the call
        /// it is passed to.
        /// </summary>
        private const uint GL_LINES = 0x0001;
        private const uint GL_LINE_LOOP = 0x0002;
        private const uint GL_LINE_STRIP = 0x0003;
        private const uint GL_TRIANGLES = 0x0004;
        private const uint GL_TRIANGLE_STRIP = 0x0005;
        private const uint GL_TRIANGLE_FAN = 0x0006;
        private const uint GL_ONE = 0x0001;
        private const uint GL_NEVER = 0x0200;
        private const uint GL_LESS = 0x0201;
        private const uint GL_EQUAL = 0x0202;
        private const uint GL_LEQUAL = 0x0203;
        private const uint GL_GREATER = 0x0204;
        private const uint GL_NOTEQUAL = 0x0205;
        private const uint GL_GEQUAL = 0x0206;
        private const uint GL_ALWAYS = 0x0207;
        private const uint GL_SRC_ALPHA = 0x0302;
        private const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        private const uint GL_FRONT = 0x0404;
        private const uint GL_BACK = 0x0405;
        private const uint GL_FRONT_AND_BACK = 0x0408;
        private const uint GL_CW = 0x0900;
        private const uint GL_CCW = 0x0901;
        private const uint GL_POINT_SMOOTH = 0x0B10;
        private const uint GL_LINE_SMOOTH = 0x0B20;
        private const uint GL_LINE_STIPPLE = 0x0B24;
        private const uint GL_CULL_FACE = 0x0B44;
        private const uint GL_LIGHTING = 0x0B50;
        private const uint GL_LIGHT_MODEL_LOCAL_VIEWER = 0x0B51;
        private const uint GL_LIGHT_MODEL_AMBIENT = 0x0B53;
        private const uint GL_COLOR_MATERIAL = 0x0B57;
        private const uint GL_DEPTH_TEST = 0x0B71;
        private const uint GL_STENCIL_TEST = 0x0B90;
        private const uint GL_NORMALIZE = 0x0BA1;
        private const uint GL_VIEWPORT = 0x0BA2;
        private const uint GL_MODELVIEW_STACK_DEPTH = 0x0BA3;
        private const uint GL_PROJECTION_STACK_DEPTH = 0x0BA4;
        private const uint GL_TEXTURE_STACK_DEPTH = 0x0BA5;
        private const uint GL_MODELVIEW_MATRIX = 0x0BA6;
        private const uint GL_PROJECTION_MATRIX = 0x0BA7;
        private const uint GL_TEXTURE_MATRIX = 0x0BA8;
        private const uint GL_ALPHA_TEST = 0x0BC0;
        private const uint GL_BLEND = 0x0BE2;
        private const uint GL_SCISSOR_TEST = 0x0C11;
        private const uint GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50;
        private const uint GL_LINE_SMOOTH_HINT = 0x0C52;
        private const uint GL_MAX_LIGHTS = 0x0D31;
        private const uint GL_MAX_CLIP_PLANES = 0x0D32;
        private const uint GL_MAX_TEXTURE_SIZE = 0x0D33;
        private const uint GL_MAX_VIEWPORT_DIMS = 0x0D3A;
        private const uint GL_AUTO_NORMAL = 0x0D80;
        private const uint GL_TEXTURE_1D = 0x0DE0;
        private const uint GL_TEXTURE_2D = 0x0DE1;
        private const uint GL_NICEST = 0x1102;
        private const uint GL_SPECULAR = 0x1202;
        private const uint GL_UNSIGNED_BYTE = 0x1401;
        private const uint GL_FLOAT = 0x1406;
        private const uint GL_SHININESS = 0x1601;
        private const uint GL_MODELVIEW = 0x1700;
        private const uint GL_PROJECTION = 0x1701;
        private const uint GL_TEXTURE = 0x1702;
        private const uint GL_DEPTH_COMPONENT = 0x1902;
        private const uint GL_SMOOTH = 0x1D01;
        private const uint GL_KEEP = 0x1E00;
        private const uint GL_REPLACE = 0x1E01;
        private const uint GL_INCR = 0x1E02;
        private const uint GL_DECR = 0x1E03;
        private const uint GL_VENDOR = 0x1F00;
        private const uint GL_RENDERER = 0x1F01;
        private const uint GL_VERSION = 0x1F02;
        private const uint GL_EXTENSIONS = 0x1F03;
        private const uint GL_MODULATE = 0x2100;
        private const uint GL_TEXTURE_ENV_MODE = 0x2200;
        private const uint GL_TEXTURE_ENV = 0x2300;
        private const uint GL_TEXTURE_WRAP_S = 0x2802;
        private const uint GL_TEXTURE_WRAP_T = 0x2803;
        private const uint GL_CLAMP = 0x2900;
        private const uint GL_REPEAT = 0x2901;
        private const uint GL_CLIP_PLANE0 = 0x3000;
        private const uint GL_LIGHT0 = 0x4000;
        private const uint GL_POLYGON_OFFSET_FILL = 0x8037;
        private const uint GL_RESCALE_NORMAL = 0x803A;
        private const uint GL_MULTISAMPLE = 0x809D;
        private const uint GL_BGR = 0x80E0;
        private const uint GL_CLAMP_TO_BORDER = 0x812D;
        private const uint GL_CLAMP_TO_EDGE = 0x812F;
        private const uint GL_TEXTURE0 = 0x84C0;
        private const uint GL_TEXTURE1 = 0x84C1;
        private const uint GL_MAX_RENDERBUFFER_SIZE = 0x84E8;

        /// <summary>
        /// Supplies the GL class factory to the base Render, which then creates the GL-specific
        /// resource objects.
        /// </summary>
        public GLRender() : base(new GLClassFactory())
        { 
            
        }

        /// <summary>
        /// Reports 1.1 until Initialize has read the driver string.
        /// </summary>
        public static double GLVersion { get { return OpenGLVersion; } }

        /// <summary>
        /// Per-window context that adds the WGL render context handle to the device context kept by
        /// the base Context.
        /// </summary>
        public class GLContext : Context
        {
            /// <summary>
            /// The same handle is copied into every additional context, so it identifies one shared
            /// GL context and not a per-window one.
            /// </summary>
            public IntPtr mRenderContext;

            public GLContext()
            { 
            
            }
        }

        /// <summary>
        /// Creates a temporary render context only so that extension entry points can be loaded;
        /// WGL extension queries need a current context. The temporary context is released and
        /// deleted before returning. If creation fails, nothing happens and the extensions stay
        /// uninitialised.
        /// </summary>
        public static void PreInitialize(Context context)
        {
            IntPtr preInitContext = GLRenderContext.CreateGLRenderContext(context.mDeviceContext);
            if (preInitContext != IntPtr.Zero)
            {
                OpenGL.wglMakeCurrent(context.mDeviceContext, preInitContext);                

                // In lite mode the extensions are left uninitialised, so every Is*Supported check
                // below returns false.
                if (!GLRender.LiteMode)
                {
                    // Software rendering marks the extensions as initialised without querying the
                    // driver, so the capability checks then read whatever the support flags
                    // already hold.
                    if (ForceSoftwareRender)
                    {
                        OpenGLExtensions.IsInitalised = true;
                    }
                    else
                    {
                        OpenGLExtensions.Initialise();
                    }
                }

                // Releases the context before deleting it, so the current thread is not left
                // pointing at a deleted context.
                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                OpenGL.wglDeleteContext(preInitContext);
            }
        }

        /// <summary>
        /// Fills the static tables that turn engine enums into GL enumerants. Must run after
        /// OpenGLVersion is set, because the wrap table depends on it. Each call overwrites the
        /// same slots, so calling it once per Initialize is harmless.
        /// </summary>
        public static void InitializeAbstraction()
        {
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.LineList] = GL_LINES;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.LineStrip] = GL_LINE_STRIP;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.LineLoop] = GL_LINE_LOOP;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.PointList] = GL_POINTS;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.TriangleFan_SLOWINDIRECTX] = GL_TRIANGLE_FAN;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.TriangleList] = GL_TRIANGLES;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType.TriangleStrip] = GL_TRIANGLE_STRIP;
            GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType._Invalid] = (uint)RenderConst.INVALID_VALUE;

            GLRender.mTextureTypeLookup[(int)RenderConst.TextureType.Texture1D] = GL_TEXTURE_1D;
            GLRender.mTextureTypeLookup[(int)RenderConst.TextureType.Texture2D] = GL_TEXTURE_2D;
            GLRender.mTextureTypeLookup[(int)RenderConst.TextureType._Invalid] = (uint)RenderConst.INVALID_VALUE;
			
			// On 1.2 or later edge and border clamping get their own enumerants; on 1.1 both
			// collapse to GL_CLAMP. For example, a driver reporting "1.1.0" gives 1.1, which is
			// not above 1.1, so ClampEdge maps to GL_CLAMP.
			if (GLVersion > 1.1)
            {
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap.ClampEdge] = GL_CLAMP_TO_EDGE;
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap.ClampBorder] = GL_CLAMP_TO_BORDER;
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap.Repeat] = GL_REPEAT;
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap._Invalid] = (uint)RenderConst.INVALID_VALUE;
            }
            else
            {
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap.ClampEdge] = GL_CLAMP;
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap.ClampBorder] = GL_CLAMP;
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap.Repeat] = GL_REPEAT;
                GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap._Invalid] = (uint)RenderConst.INVALID_VALUE;
            }
			
            GLRender.mFunctionLookup[(int)RenderConst.Function.Never] = GL_NEVER;
            GLRender.mFunctionLookup[(int)RenderConst.Function.Less] = GL_LESS;
            GLRender.mFunctionLookup[(int)RenderConst.Function.Equal] = GL_EQUAL;
            GLRender.mFunctionLookup[(int)RenderConst.Function.LessEqual] = GL_LEQUAL;
            GLRender.mFunctionLookup[(int)RenderConst.Function.Greater] = GL_GREATER;
            GLRender.mFunctionLookup[(int)RenderConst.Function.NotEqual] = GL_NOTEQUAL;
            GLRender.mFunctionLookup[(int)RenderConst.Function.GreaterEqual] = GL_GEQUAL;
            GLRender.mFunctionLookup[(int)RenderConst.Function.Always] = GL_ALWAYS;
            GLRender.mFunctionLookup[(int)RenderConst.Function._Invalid] = (uint)RenderConst.INVALID_VALUE;

            GLRender.mStencilOpLookup[(int)RenderConst.StencilOp.Keep] = GL_KEEP;
            GLRender.mStencilOpLookup[(int)RenderConst.StencilOp.Replace] = GL_REPLACE;
            GLRender.mStencilOpLookup[(int)RenderConst.StencilOp.Increment] = GL_INCR;
            GLRender.mStencilOpLookup[(int)RenderConst.StencilOp.Decrement] = GL_DECR;
            GLRender.mStencilOpLookup[(int)RenderConst.StencilOp._Invalid] = (uint)RenderConst.INVALID_VALUE;
        }

        /// <summary>
        /// Maps a primitive type by direct index. A value at or beyond the table length returns the
        /// _Invalid slot, which holds INVALID_VALUE, so callers compare against that and skip the
        /// GL call.
        /// </summary>
        public static uint UnAbstract(RenderConst.PrimitiveType abstractedType)
        {
            if ((int)abstractedType < GLRender.mPrimitiveTypeLookup.Length)
            {
                return GLRender.mPrimitiveTypeLookup[(int)abstractedType];
            }
            else
            {
                return GLRender.mPrimitiveTypeLookup[(int)RenderConst.PrimitiveType._Invalid];
            }
        }

        /// <summary>
        /// Same bounds rule as the primitive overload: an index outside the three-slot table falls
        /// back to the _Invalid entry.
        /// </summary>
        public static uint UnAbstract(RenderConst.TextureType abstractedType)
        {
            if ((int)abstractedType < GLRender.mTextureTypeLookup.Length)
            {
                return GLRender.mTextureTypeLookup[(int)abstractedType];
            }
            else
            {
                return GLRender.mTextureTypeLookup[(int)RenderConst.TextureType._Invalid];
            }
        }

        /// <summary>
        /// Returns GL_CLAMP for both clamp modes on 1.1 drivers, as filled by
        /// InitializeAbstraction.
        /// </summary>
        public static uint UnAbstract(RenderConst.TextureWrap abstractedType)
        {
            if ((int)abstractedType < GLRender.mTextureWrapLookup.Length)
            {
                return GLRender.mTextureWrapLookup[(int)abstractedType];
            }
            else
            {
                return GLRender.mTextureWrapLookup[(int)RenderConst.TextureWrap._Invalid];
            }
        }

        /// <summary>
        /// Shared by SetDepthFunction and SetStencilFunction; an out-of-range value yields
        /// INVALID_VALUE, and both callers then skip their GL call.
        /// </summary>
        public static uint UnAbstract(RenderConst.Function abstractedType)
        {
            if ((int)abstractedType < GLRender.mFunctionLookup.Length)
            {
                return GLRender.mFunctionLookup[(int)abstractedType];
            }
            else
            {
                return GLRender.mFunctionLookup[(int)RenderConst.Function._Invalid];
            }
        }

        /// <summary>
        /// Each of the three stencil operations in SetStencilOp goes through here separately.
        /// </summary>
        public static uint UnAbstract(RenderConst.StencilOp abstractedType)
        {
            if ((int)abstractedType < GLRender.mStencilOpLookup.Length)
            {
                return GLRender.mStencilOpLookup[(int)abstractedType];
            }
            else
            {
                return GLRender.mStencilOpLookup[(int)RenderConst.StencilOp._Invalid];
            }
        }
		
		/// <summary>
		/// Writes a bitmap back into the front or back buffer. It only acts when the bitmap exactly
		/// matches the current viewport size; any other size leaves the buffer untouched. It is the
		/// counterpart of TransferFrameBufferToBitmap and reads the same 24-bit BGR layout in the
		/// same row order, so a read followed by a write restores the image.
		/// </summary>
		private bool TransferBitmapToFrameBuffer(RenderConst.FrameBuffer buffer, Bitmap bitmap)
		{
            bool success = false;
			
			int[] viewPort = new int[4];
			// Elements 2 and 3 of the viewport are its width and height in pixels.
			OpenGL.glGetIntegerv(GL_VIEWPORT, viewPort);
			if (viewPort[2] == bitmap.Width && viewPort[3] == bitmap.Height)
			{
				// Locked as 24bpp so the bytes are in B,G,R order with rows padded to four bytes,
				// which matches GL_BGR with GL's default four-byte row alignment.
				System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new Rectangle(viewPort[0], viewPort[1], viewPort[2], viewPort[3]), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            	
            	if (buffer == RenderConst.FrameBuffer.Front || buffer == RenderConst.FrameBuffer.Back)
            	{
                	if (buffer == RenderConst.FrameBuffer.Front)
                	{
                    	OpenGL.glDrawBuffer(GL_FRONT);
                	}
                	else if (buffer == RenderConst.FrameBuffer.Back)
                	{
                    	OpenGL.glDrawBuffer(GL_BACK);
                	}
					
					// Screen space is pushed so that raster position (-1,-1) lands on the
					// lower-left corner of the viewport, where glDrawPixels starts filling.
					PushScreenSpace(false);
                    OpenGL.glRasterPos2d(-1.0, -1.0);
					OpenGL.glDrawPixels(viewPort[2], viewPort[3], GL_BGR, GL_UNSIGNED_BYTE, bitmapData.Scan0);
					// The bits are unlocked only after glDrawPixels has copied from Scan0;
					// unlocking earlier would hand GL memory that GDI+ may already have released.
					bitmap.UnlockBits(bitmapData);
					PopScreenSpace();
                
                }
			}
			
			return success;
		}

        /// <summary>
        /// Returns early on a second call so the base class dispose runs only once; this class
        /// holds nothing of its own to free here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (base.disposed)
            {
                return;
            }

            // do nothing

            base.Dispose(disposing);
        }

        public override RenderAPI GetAPI()
        {
            return RenderAPI.OpenGL;
        }

        /// <summary>
        /// Creates the first render context for the window, makes it current, and sets up the
        /// version, lookup tables, hardware limits and default states. It registers the context and
        /// then releases it, so callers must SetContext before drawing. Returns false when the
        /// context is not a GLContext.
        /// </summary>
        public override bool Initialize(Context context)
        {
            bool success = false;

            GLContext glContext = context as GLContext;
            if (glContext != null)
            {
                // Releases whatever context is current on this thread so the new context cannot be
                // confused with an earlier one.
                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);                
                glContext.mRenderContext = GLRenderContext.CreateGLRenderContext(glContext.mDeviceContext, LiteMode);
                OpenGL.wglMakeCurrent(glContext.mDeviceContext, glContext.mRenderContext);                

                string glVersion = OpenGL.glGetString(GL_VERSION);
                if (!string.IsNullOrEmpty(glVersion))
                {
                    // Takes the first three characters of the version string; for example "2.1.2
                    // build" parses as 2.1. InvariantCulture makes the '.' parse as a decimal
                    // point under every locale.
                    GLRender.OpenGLVersion = double.Parse(glVersion.Substring(0, 3), System.Globalization.CultureInfo.InvariantCulture);
                }

                GLRender.InitializeAbstraction();
				
				// The clip plane and light limits bound the loops and index checks in the clip
				// plane and light methods further down.
				mMaxClipPlanes = OpenGL.glGetInteger(GL_MAX_CLIP_PLANES);
                mMaxLights = OpenGL.glGetInteger(GL_MAX_LIGHTS);

                // The back buffer is the default draw target; the overlay methods switch to the
                // front buffer temporarily and restore this.
                OpenGL.glDrawBuffer(GL_BACK);

                InitializeRenderStates();

                ResetRenderStates();

                mAllContexts.Add(glContext);

                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                
                success = true;
            }

            return success;
        }

        public override bool IsSoftwareRender()
        {
            return GLRenderContext.IsSoftwareRender();
        }

        /// <summary>
        /// Deletes through a copied array because DeleteContext removes entries from mAllContexts,
        /// which would shift indices in a loop over the live list. With three contexts, the first
        /// two removals leave the shared handle alone and the third deletes it.
        /// </summary>
        public override void OnShutdown()
        {
            GLContext[] deleteArray = this.mAllContexts.ToArray();

            for (int indexer = 0; indexer < deleteArray.Length; indexer++)
            {
                this.DeleteContext(deleteArray[indexer]);
            }

            mAllContexts.Clear();            

            base.OnShutdown();
        }

        /// <summary>
        /// Only queues the ID; the GL delete happens in PerformDeferredBufferObjectDelete, which
        /// must run on a thread with a current context.
        /// </summary>
        public override void RegisterBufferObjectForDelete(uint objectID)
        {
            lock (mThreadLock)
            {
                mDeferredBufferObjectDeleteList.Add(objectID);
            }
        }

        /// <summary>
        /// Deletes all queued buffer objects in one batch call and empties the queue while still
        /// holding the lock, so an ID registered by another thread meanwhile is neither lost nor
        /// deleted twice.
        /// </summary>
        public override void PerformDeferredBufferObjectDelete()
        {
            lock (mThreadLock)
            {
                if (mDeferredBufferObjectDeleteList.Count != 0)
                {
                    uint[] deleteArray = mDeferredBufferObjectDeleteList.ToArray();
                    OpenGLExtensions.DeleteBuffersARB(deleteArray.Length, deleteArray);
                }

                mDeferredBufferObjectDeleteList.Clear();
            }
        }

        public override int GetNumContexts()
        {
            return mAllContexts.Count;
        }

        /// <summary>
        /// Deletes the WGL context only when the last registered context is removed, because every
        /// additional context shares that handle. Returns true only when the handle was actually
        /// deleted, so removing a non-final context returns false. It also flags
        /// mPreviousContextWasDeleted until the next SetContext clears it.
        /// </summary>
        public override bool DeleteContext(Context context)
        {
            bool success = false;

            GLContext glContext = context as GLContext;
            if (glContext != null && mAllContexts.Contains(glContext))
            {
                if (mAllContexts.Count == 1)
                {
                    success = OpenGL.wglDeleteContext(glContext.mRenderContext) != 0;
                }

                this.mAllContexts.Remove(glContext);

                mPreviousContextWasDeleted = true;
            }

            return success;
        }

        public override bool HasExistingContext()
        {
            return mAllContexts.Count > 0;
        }

        /// <summary>
        /// Attaches another window to the existing shared render context instead of creating a new
        /// one. Requires Initialize to have registered a first context; with an empty list the
        /// index into mAllContexts throws.
        /// </summary>
        public override void CreateAdditionalContext(Context context)
        {
            GLContext glContext = context as GLContext;
            if (glContext != null)
            {
                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                // The new window's DC gets the same pixel format the shared context was created
                // with, since wglMakeCurrent fails when the DC's format does not match the
                // context.
                GLRenderContext.ApplySelectedPixelFormat(glContext.mDeviceContext);
                glContext.mRenderContext = mAllContexts[0].mRenderContext;
                OpenGL.wglMakeCurrent(glContext.mDeviceContext, glContext.mRenderContext);                

                OpenGL.glDrawBuffer(GL_BACK);
                
                // The context's states are initialised again here with this window's DC current.
                InitializeRenderStates();

                ResetRenderStates();

                mAllContexts.Add(glContext);

                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);                                                                
            }
        }

        /// <summary>
        /// Makes the context current on the calling thread and records it in mCurrentContext, which
        /// the viewport, depth buffer and z-offset methods read. On failure mCurrentContext becomes
        /// null, so those methods must not be called until a later SetContext succeeds.
        /// </summary>
        public override bool SetContext(Context context)
        {
            bool success = false;

            GLContext glContext = context as GLContext;
            if (glContext != null)
            {
                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                success = OpenGL.wglMakeCurrent(glContext.mDeviceContext, glContext.mRenderContext);                
                if (success)
                {
                    // Because the render context is shared, the viewport still holds whatever the
                    // last window set; it is restored from this window's stored size.
                    OpenGL.glViewport(0, 0, glContext.mViewSize.Width, glContext.mViewSize.Height);
                    mCurrentContext = context as GLContext;
                }
                else
                {
                    Trace.WriteLine("GLRender - Failed to set context");
                    mCurrentContext = null;
                }
                
                mPreviousContextWasDeleted = false;
            }

            return success;
        }

        public override void ReleaseContext()
        {
            OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Both the render context and its DC must be current; either one alone counts as not set.
        /// </summary>
        public override bool IsContextSet()
        {
            return OpenGL.wglGetCurrentContext() != IntPtr.Zero && OpenGL.wglGetCurrentDC() != IntPtr.Zero;
        }

        public override void WaitFinishAll()
        {
            OpenGL.glFinish();
        }

        /// <summary>
        /// Prepares to draw overlay graphics directly onto the front buffer. The first call after a
        /// present snapshots the finished scene; later calls redraw that snapshot first, which
        /// erases earlier overlay graphics. It then resets render states and leaves the front
        /// buffer as the draw target.
        /// </summary>
        public override bool StartSceneOverlayX()
        {
            base.StartSceneOverlayX();

            if (mSceneBufferForOverlayRendering == null)
            {
                mSceneBufferForOverlayRendering = TransferFrameBufferToBitmap(RenderConst.FrameBuffer.Front);
            }
            else
            {
                TransferBitmapToFrameBuffer(RenderConst.FrameBuffer.Front, mSceneBufferForOverlayRendering);
            }

            ResetRenderStates();

            OpenGL.glDrawBuffer(GL_FRONT);

            return true;
        }

        /// <summary>
        /// Finishes front-buffer overlay drawing. glFinish makes sure every overlay command has
        /// reached the visible buffer before the context is released. The draw target goes back to
        /// the back buffer, and the context is released, so the caller must SetContext again.
        /// redraw is always set to false after the base call.
        /// </summary>
        public override bool EndSceneOverlayX(out bool redraw)
        {
            base.EndSceneOverlayX(out redraw);
            redraw = false;

            OpenGL.glFinish();
            
			OpenGL.glDrawBuffer(GL_BACK);
			
            OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            
            return true;
        }

        /// <summary>
        /// Swaps the current window's buffers and discards the overlay snapshot, so the next
        /// overlay pass captures the newly presented frame. Requires mCurrentContext to be set.
        /// </summary>
        public override void PresentBufferAndSwap()
        {
            Gdi32_DLL.SwapBuffers(mCurrentContext.mDeviceContext);
            if (mSceneBufferForOverlayRendering != null)
            {
                mSceneBufferForOverlayRendering.Dispose();
            }
            mSceneBufferForOverlayRendering = null;
            
        }

        /// <summary>
        /// All capability checks return false until the extensions have been initialised by
        /// PreInitialize.
        /// </summary>
        public override bool IsMultiTexturingSupported()
        {
            return OpenGLExtensions.IsInitalised && OpenGLExtensions.MultiTexturingSupported;
        }

        public override bool IsMultiSamplingSupported()
        {
            return OpenGLExtensions.IsInitalised && OpenGLExtensions.MultiSamplingSupported;
        }

        public override bool IsPixelBufferSupported()
        {
            return OpenGLExtensions.IsInitalised && OpenGLExtensions.PBufferSupported;
        }

        public override bool IsFrameBufferObjectSupported()
        {
            return OpenGLExtensions.IsInitalised && OpenGLExtensions.FrameBufferObjectSupported;
        }

        public override bool IsShaderObjectSupported()
        {
            return OpenGLExtensions.IsInitalised && OpenGLExtensions.ShaderObjectsSupported;
        }

        public override bool IsUniformBufferObjectSupported()
        {
            return OpenGLExtensions.IsInitalised && OpenGLExtensions.UniformBufferObjectSupported;
        }

        /// <summary>
        /// The GL path does not encode pick names in vertex W, so enabling reports false and the
        /// setter below does nothing.
        /// </summary>
        public override bool EnablePickNameInDynamicPrimitiveVertexW()
        {            
            return false;
        }

        public override bool DisablePickNameInDynamicPrimitiveVertexW()
        {            
            return false;
        }

        public override bool PickNameInDynamicPrimitiveVertexWEnabled()
        {
            return false;
        }

        public override void SetMirroredPickNameInDynamicPrimitiveVertexW(int pickName)
        {            
        }

        /// <summary>
        /// Selects the back buffer before resizing, since a resize is followed by a full redraw
        /// into it.
        /// </summary>
        public override void OnViewSizeChanged(int width, int height)
        {
            OpenGL.glDrawBuffer(GL_BACK);
            SetViewPortSize(width, height);
        }

        /// <summary>
        /// Updates the camera, the GL viewport and the stored view size together; SetContext later
        /// restores the viewport from this stored size. Requires a current context.
        /// </summary>
        public override void SetViewPortSize(int width, int height)
        {
            mCurrentContext.mCamera.SizeChanged(width, height);
            OpenGL.glViewport(0, 0, width, height);
            mCurrentContext.mViewSize.Width = width;
            mCurrentContext.mViewSize.Height = height;
        }

        /// <summary>
        /// Returns Size.Empty when no context has been set.
        /// </summary>
        public override Size GetViewPortSize()
        {
            if (mCurrentContext != null)
            {
                return new Size(mCurrentContext.mViewSize.Width, mCurrentContext.mViewSize.Height);
            }
            else
            {
                return Size.Empty;
            }
        }

        /// <summary>
        /// Returns eleven caption/value pairs: the four GL identification strings, followed by
        /// seven extension flags shown as true/false captions. The GL strings need a current
        /// context to be readable.
        /// </summary>
        public override List<Pair<string, string>> GetGraphicsCardDetails()
        {
            List<Pair<string, string>> details = new List<Pair<string, string>>();

            string vendorDetail = OpenGL.glGetString(GL_VENDOR);
            string rendererDetail = OpenGL.glGetString(GL_RENDERER);
            string versionDetail = OpenGL.glGetString(GL_VERSION);
            string extensionsDetail = OpenGL.glGetString(GL_EXTENSIONS);

            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.OpenGLVendorCaption, vendorDetail));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.OpenGLRendererCaption, rendererDetail));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.OpenGLVersionCaption, versionDetail));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.OpenGLExtensionsCaption, extensionsDetail));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.PBufferCaption, OpenGLExtensions.PBufferSupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.PixelFormatCaption, OpenGLExtensions.PixelFormatSupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.OcclusionQueryCaption, OpenGLExtensions.OcclusionQuerySupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.MultiTexturingCaption, OpenGLExtensions.MultiTexturingSupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.VertexBuffersCaption, OpenGLExtensions.VertexBufferObjectSupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.ShaderObjectsCaption, OpenGLExtensions.ShaderObjectsSupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            details.Add(new Pair<string, string>(StruCad.StruCadSystemStrings.FrameBuffersCaption, OpenGLExtensions.FrameBufferObjectSupported ? StruCad.StruCadSystemStrings.TrueCaption : StruCad.StruCadSystemStrings.FalseCaption));
            
            return details;
        }

        /// <summary>
        /// Computes the largest usable frame buffer object size once and caches it; later calls
        /// return the cached value without touching GL. Each side is the smallest of the max
        /// texture size, the max viewport size for that axis, the max renderbuffer size and 2048.
        /// For example, a texture limit of 8192, viewport limits of 16384 and a renderbuffer limit
        /// of 8192 give 2048x2048. It returns an empty size when FBOs are unsupported or the
        /// context cannot be made current.
        /// </summary>
        public override Size CalculateMaxFrameBufferObjectSize(Context context)
        {
            if (IsFrameBufferObjectSupported() && mMaxFBOSize.IsEmpty)
            {
                GLContext glContext = context as GLContext;                
                // Makes the given context current for the queries and leaves it current
                // afterwards.
                if (glContext != null && OpenGL.wglMakeCurrent(glContext.mDeviceContext, glContext.mRenderContext))
                {                    
					int[] maxTextureSize = new int[1];
                    OpenGL.glGetIntegerv(GL_MAX_TEXTURE_SIZE, maxTextureSize);
                    mMaxFBOSize.Height = maxTextureSize[0];
                    mMaxFBOSize.Width = maxTextureSize[0];
					
					int[] maxViewportDims = new int[2];
					OpenGL.glGetIntegerv(GL_MAX_VIEWPORT_DIMS, maxViewportDims);
					if (maxViewportDims[0] < mMaxFBOSize.Width)
						mMaxFBOSize.Width = maxViewportDims[0];
					if (maxViewportDims[1] < mMaxFBOSize.Height)
						mMaxFBOSize.Height = maxViewportDims[1];

					int[] maxRenderbufferSize = new int[1];
					OpenGL.glGetIntegerv(GL_MAX_RENDERBUFFER_SIZE, maxRenderbufferSize);
					if (maxRenderbufferSize[0] < mMaxFBOSize.Width)
						mMaxFBOSize.Width = maxRenderbufferSize[0];
					
					if (maxRenderbufferSize[0] < mMaxFBOSize.Height)
						mMaxFBOSize.Height = maxRenderbufferSize[0];
					
					// A fixed cap keeps render targets at most 2048 pixels on a side, however
					// large the hardware limits are.
					int maxSize = 2048;
					if (maxSize < mMaxFBOSize.Width)
						mMaxFBOSize.Width = maxSize;
					if (maxSize < mMaxFBOSize.Height)
						mMaxFBOSize.Height = maxSize;
                }
            }

            return mMaxFBOSize;
        }

        /// <summary>
        /// Asks a throwaway 2x2 pixel buffer for its maximum size and caches the result; the using
        /// block disposes the buffer straight after the query.
        /// </summary>
        public override Size CalculateMaxPixelBufferObjectSize(Context context)
        {
            if (IsPixelBufferSupported() && mMaxPBOSize.IsEmpty)
            {
                GLContext glContext = context as GLContext;
                if (glContext != null && OpenGL.wglMakeCurrent(glContext.mDeviceContext, glContext.mRenderContext))
                {
                    using (GLPixelBuffer glPixelBuffer = new GLPixelBuffer(2, 2))
                    {
                        mMaxPBOSize = glPixelBuffer.GetMaxWidthHeight();
                    }
                }                
            }

            return mMaxPBOSize;
        }

        /// <summary>
        /// The base class always records the plane, but the GL plane is set only when index is
        /// below the hardware limit read in Initialize. Index 2, for example, sets GL_CLIP_PLANE0 +
        /// 2.
        /// </summary>
        public override bool SetClipPlane(int index, Geometry.Plane plane)
        {
            bool success = base.SetClipPlane(index, plane);
            if (index < mMaxClipPlanes)
            {
                success &= true;
                OpenGL.glClipPlane((uint)(GL_CLIP_PLANE0 + index), plane.Equation);
            }

            return success;
        }

        /// <summary>
        /// As with SetClipPlane, indices at or past the hardware limit change only the base state.
        /// </summary>
        public override bool EnableClipPlane(int index)
        {
            bool success = base.EnableClipPlane(index);
            if (index < mMaxClipPlanes)
            {
                success &= true;
                OpenGL.glEnable((uint)(GL_CLIP_PLANE0 + index));
            }

            return success;
        }

        /// <summary>
        /// Disables every hardware plane, not only the ones enabled through this class.
        /// </summary>
        public override void DisableAllClipPlanes()
        {
            base.DisableAllClipPlanes();

            for (uint indexer = 0; indexer < mMaxClipPlanes; indexer++)
            {
                OpenGL.glDisable(GL_CLIP_PLANE0 + indexer);
            }
        }

        /// <summary>
        /// Reads the front or back buffer into a new bitmap the size of the viewport. Returns null
        /// when the viewport has zero or negative size. The rows come out in the same order that
        /// TransferBitmapToFrameBuffer writes back.
        /// </summary>
        public override Bitmap TransferFrameBufferToBitmap(RenderConst.FrameBuffer buffer)
        {
            Bitmap bitmap = null;

            int[] viewPort = new int[4];
            OpenGL.glGetIntegerv(GL_VIEWPORT, viewPort);
            if (viewPort[2] <= 0 || viewPort[3] <= 0)
            {
                return bitmap;
            }

            // The bitmap is created in its default format and locked as 24bpp; GDI+ converts the
            // written BGR bytes into the bitmap's own format on unlock.
            bitmap = new Bitmap(viewPort[2], viewPort[3]);            
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new Rectangle(viewPort[0], viewPort[1], viewPort[2], viewPort[3]), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            if (buffer == RenderConst.FrameBuffer.Front || buffer == RenderConst.FrameBuffer.Back)
            {
                if (buffer == RenderConst.FrameBuffer.Front)
                {
                    OpenGL.glReadBuffer(GL_FRONT);
                }
                else if (buffer == RenderConst.FrameBuffer.Back)
                {
                    OpenGL.glReadBuffer(GL_BACK);
                }

                OpenGL.glReadPixels(viewPort[0], viewPort[1], viewPort[2], viewPort[3], GL_BGR, GL_UNSIGNED_BYTE, bitmapData.Scan0);                
                bitmap.UnlockBits(bitmapData);
            }

            return bitmap;
        }

        /// <summary>
        /// Reads the back buffer between two swaps, so the second swap puts the buffers back in the
        /// order they had before the screenshot. Returns null when the context is not a GLContext.
        /// </summary>
        public override System.Drawing.Bitmap GetScreenShot(Context context)
        {
            Bitmap bitmap = null;
            GLContext openGLContext = context as GLContext;
            if (openGLContext != null)
            {
                Gdi32_DLL.SwapBuffers(openGLContext.mDeviceContext);
                bitmap = TransferFrameBufferToBitmap(RenderConst.FrameBuffer.Back);
                Gdi32_DLL.SwapBuffers(openGLContext.mDeviceContext);
            }

            return bitmap;
        }

        /// <summary>
        /// Sets fixed-function state that ResetRenderStates does not touch; it runs once per
        /// context in Initialize and CreateAdditionalContext.
        /// </summary>
        public override void InitializeRenderStates()
        {
            OpenGL.glMaterialf(GL_FRONT, GL_SHININESS, (float)128);
            OpenGL.glMaterialfv(GL_FRONT, GL_SPECULAR, OpenGL.ToArray(Color.White));
            // With colour material enabled, the colours set by SetColor* also drive the material,
            // so a single colour call colours lit geometry.
            OpenGL.glEnable(GL_COLOR_MATERIAL);
            OpenGL.glHint(GL_LINE_SMOOTH_HINT, GL_NICEST);
            // GL_RESCALE_NORMAL exists only from 1.2 on, so 1.1 drivers use GL_NORMALIZE instead;
            // either way normals stay unit length under uniform model scaling.
            if (GLRender.OpenGLVersion > 1.1)
            {
                OpenGL.glEnable(GL_RESCALE_NORMAL);
            }
            else
            {
                OpenGL.glEnable(GL_NORMALIZE);
            }

            // A local viewer computes specular highlights from the actual eye position instead of
            // an infinitely distant one.
            OpenGL.glLightModelf(GL_LIGHT_MODEL_LOCAL_VIEWER, 1f);
        }

        // put it in a state where we should not have to change anything further
        public override void ResetRenderStates()
        {
            // Set the default colour to something most likely to be storable in a VertexArray, (White).
            SetColor4f(1.0f, 1.0f, 1.0f, 1.0f);

            // Colour writes are set unconditionally, since this setter keeps no cached state.
            SetColorWriteState(RenderConst.ColorWriteState.EnableAll);

            SetClearDepth(1.0);

            // Depth testing and depth writes go through the cached setters, which issue GL calls
            // only when the cached flags differ.
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);

            SetDepthFunction(RenderConst.Function.Less);

            // Counter-clockwise front faces with back-face culling are the baseline the drawing
            // code expects.
            SetFrontFace(RenderConst.FrontFace.CCW);
            SetCullFace(RenderConst.CullFace.Back);

            // Set the SetMatrixStack to the Texture matrix stack (i.e default).
            SetMatrixStack(RenderConst.MatrixStack.Texture);

            // Load the Identity Matrix just incase some program tries to use the texture maxtrix stack.
            LoadMatrix(Geometry.Matrix4.Identity);

            // Set the SetMatrixStack to the MV matrix stack.
            SetMatrixStack(RenderConst.MatrixStack.ModelView);

            // Line width and the line flags are reset so that leftover thick, smooth or stippled
            // lines do not carry into the next draw.
            SetLineWidth(1.0f);

            DisableLineDrawState(RenderConst.LineDrawState.LineSmooth);
            DisableLineDrawState(RenderConst.LineDrawState.LineStipple);
            
            // Turn lighting off
            SetLightingEnabled(false);

            // By default turn blending off
            SetBlendMode(RenderConst.BlendMode.None);
            
            // The world centre is irrelevant for None, which only disables polygon offset, so a
            // zero vector is passed.
            SetZOffset(RenderConst.ZOffset.None, Geometry.Vector3.Zero);

            // Set the default texture scale to 1.0
            SetTextureScale(1.0);

            // Texturing is switched off on both targets; materials turn it on again when they bind
            // a texture.
            OpenGL.glDisable(GL_TEXTURE_1D);
            OpenGL.glDisable(GL_TEXTURE_2D);

			// Selects unit 0 so later texture binds and enables act on the first unit, matching
			// what UnApplyMaterial leaves behind.
			if (IsMultiTexturingSupported())
			{
                OpenGLExtensions.ActiveTexture(GL_TEXTURE0);
			}

            if (IsMultiSamplingSupported())
            {
                OpenGL.glEnable(GL_MULTISAMPLE);
            }
            
            OpenGL.glDisable(GL_ALPHA_TEST);

            // Modulate multiplies the texture colour by the vertex colour, which is why the
            // default colour above is white.
            OpenGL.glTexEnvf(GL_TEXTURE_ENV, GL_TEXTURE_ENV_MODE, (float)GL_MODULATE);
            
            OpenGL.glShadeModel(GL_SMOOTH);
            OpenGL.glDisable(GL_SCISSOR_TEST);

            OpenGL.glDisable(GL_AUTO_NORMAL);
            OpenGL.glDisable(GL_POINT_SMOOTH);

            // Least Leniant Hints
            OpenGL.glHint(GL_PERSPECTIVE_CORRECTION_HINT, GL_NICEST);
        }

        /// <summary>
        /// Acts only when not every requested bit is already set; the base class updates
        /// mCurrentLineDrawState, and the switch maps the state to its GL capability.
        /// </summary>
        public override void EnableLineDrawState(RenderConst.LineDrawState state)
        {
            if ((mCurrentLineDrawState & state) != state)
            {
                base.EnableLineDrawState(state);
                switch (state)
                {
                    case RenderConst.LineDrawState.LineSmooth:
                        OpenGL.glEnable(GL_LINE_SMOOTH);
                        break;
                    case RenderConst.LineDrawState.LineStipple:
                        OpenGL.glEnable(GL_LINE_STIPPLE);
                        break;
                }
            }
        }

        /// <summary>
        /// Acts when any requested bit is set, so a partly set value still reaches the base class.
        /// </summary>
        public override void DisableLineDrawState(RenderConst.LineDrawState state)
        {
            if ((mCurrentLineDrawState & state) != 0)
            {
                base.DisableLineDrawState(state);
                switch (state)
                {
                    case RenderConst.LineDrawState.LineSmooth:
                        OpenGL.glDisable(GL_LINE_SMOOTH);
                        break;
                    case RenderConst.LineDrawState.LineStipple:
                        OpenGL.glDisable(GL_LINE_STIPPLE);
                        break;
                }
            }
        }

        /// <summary>
        /// The GL call is skipped when the cached flag already matches, so the cache and GL must
        /// stay in step; calling glEnable(GL_LIGHTING) directly elsewhere would bypass it.
        /// </summary>
        public override void SetLightingEnabled(bool enabled)
        {
            if (enabled != mLightingEnabled)
            {
                base.SetLightingEnabled(enabled);
                if (enabled)
                {
                    OpenGL.glEnable(GL_LIGHTING);
                }
                else
                {
                    OpenGL.glDisable(GL_LIGHTING);
                }
            }
        }

        /// <summary>
        /// DepthWriteMask is a depth mask and not a capability, so it uses glDepthMask instead of
        /// glEnable.
        /// </summary>
        public override void EnableDepthStencilState(RenderConst.DepthStencilState state)
        {
            if ((mCurrentDepthStencilState & state) != state)
            {
                base.EnableDepthStencilState(state);

                switch (state)
                {
                    case RenderConst.DepthStencilState.DepthTest:
                        OpenGL.glEnable(GL_DEPTH_TEST);
                        break;
                    case RenderConst.DepthStencilState.StencilTest:
                        OpenGL.glEnable(GL_STENCIL_TEST);
                        break;
                    case RenderConst.DepthStencilState.DepthWriteMask:
                        OpenGL.glDepthMask(true);
                        break;
                }
            }
        }

        public override void DisableDepthStencilState(RenderConst.DepthStencilState state)
        {
            if ((mCurrentDepthStencilState & state) != 0)
            {
                base.DisableDepthStencilState(state);

                switch (state)
                {
                    case RenderConst.DepthStencilState.DepthTest:
                        OpenGL.glDisable(GL_DEPTH_TEST);
                        break;
                    case RenderConst.DepthStencilState.StencilTest:
                        OpenGL.glDisable(GL_STENCIL_TEST);
                        break;
                    case RenderConst.DepthStencilState.DepthWriteMask:
                        OpenGL.glDepthMask(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Additive adds source times alpha onto the destination; Translucent performs standard
        /// alpha blending. The cached mode suppresses repeated GL calls.
        /// </summary>
        public override void SetBlendMode(RenderConst.BlendMode mode)
        {
            if (mCurrentBlendMode != mode)
            {
                base.SetBlendMode(mode);
                switch (mode)
                {
                    case RenderConst.BlendMode.None:
                        OpenGL.glDisable(GL_BLEND);
                        break;
                    case RenderConst.BlendMode.Additive:

                        OpenGL.glEnable(GL_BLEND);
						OpenGL.glBlendFunc(GL_SRC_ALPHA, GL_ONE);
                        break;
                    case RenderConst.BlendMode.Translucent:

                        OpenGL.glEnable(GL_BLEND);
						OpenGL.glBlendFunc(GL_SRC_ALPHA, GL_ONE_MINUS_SRC_ALPHA);
						
                        break;
                }
            }
        }

        /// <summary>
        /// Pushes filled polygons back in depth so lines drawn over them win the depth test. The
        /// units term scales with the camera's GetScalePerPixel at worldCentre and is divided by
        /// 50, 500 or 5000 for Middle, Back and Shadow. For example, a scale of 0.1 gives units of
        /// -0.002, -0.0002 and -0.00002 respectively. No value is cached, so every call issues GL
        /// commands, and every offset except None needs mCurrentContext.
        /// </summary>
        public override void SetZOffset(RenderConst.ZOffset offset, Geometry.Vector3 worldCentre)
        {
            switch (offset)
            {
                case RenderConst.ZOffset.None:
                    OpenGL.glDisable(GL_POLYGON_OFFSET_FILL);
                    break;
                case RenderConst.ZOffset.Middle:
                    double scale = mCurrentContext.mCamera.GetScalePerPixel(worldCentre);
                    OpenGL.glPolygonOffset(0.5f, (float)(-scale) / 50.0f);
                    OpenGL.glEnable(GL_POLYGON_OFFSET_FILL);
                    break;
                case RenderConst.ZOffset.Back:
                    double scale2 = mCurrentContext.mCamera.GetScalePerPixel(worldCentre);
                    OpenGL.glPolygonOffset(0.75f, (float)(-scale2) / 500.0f);
                    OpenGL.glEnable(GL_POLYGON_OFFSET_FILL);
                    break;
                case RenderConst.ZOffset.Shadow:
                    double scale3 = mCurrentContext.mCamera.GetScalePerPixel(worldCentre);
                    OpenGL.glPolygonOffset(1.0f, (float)(-scale3) / 5000.0f);
                    OpenGL.glEnable(GL_POLYGON_OFFSET_FILL);
                    break;
            }
        }

        /// <summary>
        /// The base class records the function even when it maps to INVALID_VALUE, in which case GL
        /// keeps its previous function.
        /// </summary>
        public override void SetDepthFunction(RenderConst.Function func)
        {
            if (mCurrentDepthFunction != func)
            {
                base.SetDepthFunction(func);

                uint glFunc = GLRender.UnAbstract(func);
                if (glFunc != (uint)RenderConst.INVALID_VALUE)
                {
                    OpenGL.glDepthFunc(glFunc);
                }
            }
        }

        /// <summary>
        /// Reads depth values from the active frame buffer object when one is bound; otherwise it
        /// reads the window's front depth buffer at the stored view size. An 800x600 view, for
        /// example, returns 480000 floats, starting from the bottom row.
        /// </summary>
        public override float[] ReadFromDepthBuffer(out int width, out int height, int arraySlice)
        {
            float[] data = null;
            if (FrameBufferObject.CurrentActiveFBO != null)
            {
                data = FrameBufferObject.CurrentActiveFBO.ReadFromDepthBuffer(out width, out height, arraySlice);
            }
			else
			{
				width = mCurrentContext.mViewSize.Width;
				height = mCurrentContext.mViewSize.Height;
				data = new float[mCurrentContext.mViewSize.Width * mCurrentContext.mViewSize.Height];
  				
  				// The array is pinned so the garbage collector cannot move it while glReadPixels
  				// writes through the raw address; the handle is freed straight after.
  				GCHandle arrayHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
				OpenGL.glReadBuffer(GL_FRONT);
  				OpenGL.glReadPixels(0, 0, mCurrentContext.mViewSize.Width, mCurrentContext.mViewSize.Height, GL_DEPTH_COMPONENT, GL_FLOAT, arrayHandle.AddrOfPinnedObject());
  				arrayHandle.Free();
			}

            return data;
        }

        /// <summary>
        /// Writes a full-view float array into the depth buffer and returns false without drawing
        /// when the size differs from the stored view size. Colour writes are masked off so that
        /// only depth changes. Depth testing must be enabled, because GL does not update depth from
        /// glDrawPixels otherwise. Afterwards colour writes are set to EnableAll whatever they were
        /// before, and both depth states are left enabled.
        /// </summary>
        public override bool WriteToDepthBuffer(float[] array, int width, int height, int arraySlice)
        {
            bool success = false;
			
			if (width == mCurrentContext.mViewSize.Width && height == mCurrentContext.mViewSize.Height)
			{
				PushScreenSpace(false);
				OpenGL.glRasterPos2d(-1.0, -1.0);
				SetColorWriteState(RenderConst.ColorWriteState.DisableAll);
				EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
				EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
				
  				GCHandle arrayHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
  				OpenGL.glDrawPixels(mCurrentContext.mViewSize.Width, mCurrentContext.mViewSize.Height, GL_DEPTH_COMPONENT, GL_FLOAT, arrayHandle.AddrOfPinnedObject());
  				arrayHandle.Free();

                SetColorWriteState(RenderConst.ColorWriteState.EnableAll);
                PopScreenSpace();

                success = true;

			}
			
            return success;
        }

        /// <summary>
        /// Not cached; each call issues glStencilFunc, unless the function maps to INVALID_VALUE,
        /// in which case nothing is sent.
        /// </summary>
        public override void SetStencilFunction(RenderConst.Function func, int val, uint mask)
        {
            uint glFunc = GLRender.UnAbstract(func);
            if (glFunc != (uint)RenderConst.INVALID_VALUE)
            {
                OpenGL.glStencilFunc(glFunc, val, mask);
            }

        }

        /// <summary>
        /// The GL call is made only when all three operations map to valid enumerants; one invalid
        /// value leaves all three stencil operations unchanged.
        /// </summary>
        public override void SetStencilOp(RenderConst.StencilOp stencilFail, RenderConst.StencilOp stencilPassDepthFail, RenderConst.StencilOp stencilPass)
        {
            uint glStencilFail = GLRender.UnAbstract(stencilFail);
            uint glStencilPassDepthFail = GLRender.UnAbstract(stencilPassDepthFail);
            uint glStencilPass = GLRender.UnAbstract(stencilPass);

            if ((glStencilFail != (uint)RenderConst.INVALID_VALUE) && (glStencilPassDepthFail != (uint)RenderConst.INVALID_VALUE) && (glStencilPass != (uint)RenderConst.INVALID_VALUE))
            {
                OpenGL.glStencilOp(glStencilFail, glStencilPassDepthFail, glStencilPass);
            }
        }

        public override void SetFrontFace(RenderConst.FrontFace frontFace)
        {
            if (frontFace != mCurrentFrontFace)
            {
                base.SetFrontFace(frontFace);
                if (frontFace == RenderConst.FrontFace.CCW)
                {
                    OpenGL.glFrontFace(GL_CCW);
                }
                else
                {
                    OpenGL.glFrontFace(GL_CW);
                }
            }
        }

        /// <summary>
        /// None disables culling; any other value enables it and selects which face is discarded.
        /// </summary>
        public override void SetCullFace(RenderConst.CullFace cullFace)
        {
            if (cullFace != mCurrentCullFace)
            {
                base.SetCullFace(cullFace);

                if (cullFace == RenderConst.CullFace.None)
                {
                    OpenGL.glDisable(GL_CULL_FACE);
                }
                else
                {
                    OpenGL.glEnable(GL_CULL_FACE);

                    if (cullFace == RenderConst.CullFace.Front)
                    {
                        OpenGL.glCullFace(GL_FRONT);
                    }
                    else
                    {
                        OpenGL.glCullFace(GL_BACK);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same mode to both S and T of the texture currently bound to the given
        /// target, so it must be called after binding.
        /// </summary>
        public override void SetTextureWrapMode(RenderConst.TextureType textureType, RenderConst.TextureWrap wrapMode)
        {
            uint glTextureType = GLRender.UnAbstract(textureType);

            uint glWrapModeS = GLRender.UnAbstract(wrapMode);
            uint glWrapModeT = GLRender.UnAbstract(wrapMode);

            if (glWrapModeS != (uint)RenderConst.INVALID_VALUE && glWrapModeT != (uint)RenderConst.INVALID_VALUE)
            {
                OpenGL.glTexParameteri(glTextureType, GL_TEXTURE_WRAP_S, (int)glWrapModeS);
                OpenGL.glTexParameteri(glTextureType, GL_TEXTURE_WRAP_T, (int)glWrapModeT);
            }
        }

        /// <summary>
        /// Sets the scale both for shaders, through the effects manager, and for fixed-function
        /// drawing, through the texture matrix. The matrix holds the inverse scale; a scale of 2
        /// multiplies texture coordinates by 0.5, so the texture appears twice as large. The matrix
        /// mode ends on ModelView, which the rest of the renderer assumes is active.
        /// </summary>
        public override void SetTextureScale(Double scale)
        {
            Render.EffectsManager.SetTextureScale((float)scale, false);
                        
            // We have to use the texture matrix too, because the dynamic primitives can not use a shader.
            // We must do this last so we do not confuse the systems depending on which is using what.
            SetMatrixStack(RenderConst.MatrixStack.Texture);
            Geometry.Matrix4 textureMatrix = Geometry.Matrix4.ScaleMatrix(Geometry.Vector3.One / scale);
            LoadMatrix(textureMatrix);
            SetMatrixStack(RenderConst.MatrixStack.ModelView);
        }

        public override void SetLineWidth(float width)
        {
            OpenGL.glLineWidth(width);
        }

        /// <summary>
        /// Only visible while LineStipple is enabled through EnableLineDrawState.
        /// </summary>
        public override void SetLineStipplePattern(byte factor, ushort pattern)
        {
            OpenGL.glLineStipple(factor, pattern);
        }

        /// <summary>
        /// Updates both the base state and GL's global ambient light term.
        /// </summary>
        public override void SetAmbientLight(Color color)
        {
            base.SetAmbientLight(color);

            OpenGL.glLightModelfv(GL_LIGHT_MODEL_AMBIENT, OpenGL.ToArray(color));
        }

        /// <summary>
        /// Switches off shader lights through the effects manager and every fixed-function light up
        /// to the hardware limit read in Initialize.
        /// </summary>
        public override void TurnOffAllLights()
        {
            Render.EffectsManager.DisableAllLights(false);

            for (uint indexer = 0; indexer < mMaxLights; indexer++)
            {
                OpenGL.glDisable(GL_LIGHT0 + indexer);
            }
        }

        /// <summary>
        /// Converts the 0–255 components to 0–1 floats; for example, R=128 becomes about 0.502.
        /// </summary>
        public override void SetClearColor(Color color)
        {
			mClearColor = color;
            OpenGL.glClearColor(Convert.ToSingle(color.R) / 255.0f, Convert.ToSingle(color.G) / 255.0f, Convert.ToSingle(color.B) / 255.0f, Convert.ToSingle(color.A) / 255.0f);
        }
		
		/// <summary>
		/// The stored Color truncates each component times 255, so 0.5 becomes 127. Components must
		/// lie within 0–1, because FromArgb rejects values outside 0–255.
		/// </summary>
		public override void SetClearColor(float r, float g, float b, float a)
		{
			mClearColor = Color.FromArgb((int)(a * 255.0f), (int)(r * 255.0f), (int)(g * 255.0f), (int)(b * 255.0f));
			OpenGL.glClearColor(r, g, b, a);
		}

        public override void SetClearDepth(double value)
        {
            OpenGL.glClearDepth(value);
        }

        public override void SetClearStencil(int value)
        {
            OpenGL.glClearStencil(value);
        }

        /// <summary>
        /// Each channel flag maps to its own mask bit, so any combination of channels can be
        /// written.
        /// </summary>
        public override void SetColorWriteState(RenderConst.ColorWriteState colorWriteState)
        {
            bool redMask = (colorWriteState & RenderConst.ColorWriteState.EnableRed) != 0;
            bool greenMask = (colorWriteState & RenderConst.ColorWriteState.EnableGreen) != 0;
            bool blueMask = (colorWriteState & RenderConst.ColorWriteState.EnableBlue) != 0;
            bool alphaMask = (colorWriteState & RenderConst.ColorWriteState.EnableAlpha) != 0;

            OpenGL.glColorMask(redMask, greenMask, blueMask, alphaMask);
        }

        /// <summary>
        /// Builds a single glClear mask from the requested flags; an empty flag set calls glClear
        /// with zero, which clears nothing.
        /// </summary>
        public override void ClearBuffer(RenderConst.DrawBufferBit bufferBits)
        {
            uint clearBits = 0;
            if ((bufferBits & RenderConst.DrawBufferBit.Color) != 0)
            {
				clearBits |= OpenGL.GL_COLOR_BUFFER_BIT;
            }

            if ((bufferBits & RenderConst.DrawBufferBit.Depth) != 0)
            {
				clearBits |= OpenGL.GL_DEPTH_BUFFER_BIT;
            }

            if ((bufferBits & RenderConst.DrawBufferBit.Stencil) != 0)
            {
				clearBits |= 0x00000400;
            }

            OpenGL.glClear(clearBits);
        }        

        /// <summary>
        /// Unbinds the 2D texture on unit 1 before unit 0, so unit 0 ends up as the active unit,
        /// matching ResetRenderStates.
        /// </summary>
        public override void UnApplyMaterial()
        {
            base.UnApplyMaterial();
			
			if (IsMultiTexturingSupported())
			{
				OpenGLExtensions.ActiveTexture(GL_TEXTURE1);
				OpenGL.glBindTexture(GL_TEXTURE_2D, 0);
				OpenGLExtensions.ActiveTexture(GL_TEXTURE0);
			}

            OpenGL.glBindTexture(GL_TEXTURE_2D, 0);
        }

        /// <summary>
        /// Applies to both faces, while InitializeRenderStates set only the front-face defaults.
        /// </summary>
        public override void SetSpecular(Color color, int shininess)
        {
            base.SetSpecular(color, shininess);

            OpenGL.glMaterialfv(GL_FRONT_AND_BACK, GL_SPECULAR, OpenGL.ToArray(color));
            OpenGL.glMateriali(GL_FRONT_AND_BACK, GL_SHININESS, shininess);
        }

        public override void CheckMatrixStackEmpty()
        {
            int projection = OpenGL.glGetInteger(GL_PROJECTION_STACK_DEPTH);
            int modelView = OpenGL.glGetInteger(GL_MODELVIEW_STACK_DEPTH);
            int texture = OpenGL.glGetInteger(GL_TEXTURE_STACK_DEPTH);
        }

        /// <summary>
        /// Selects the stack that PushMatrix, PopMatrix, MultMatrix and LoadMatrix act on next; a
        /// value outside the three cases leaves the mode unchanged.
        /// </summary>
        public override void SetMatrixStack(RenderConst.MatrixStack stack)
        {
            switch (stack)
            {
                case RenderConst.MatrixStack.ModelView:
                    OpenGL.glMatrixMode(GL_MODELVIEW);
                    break;
                case RenderConst.MatrixStack.Projection:
                    OpenGL.glMatrixMode(GL_PROJECTION);
                    break;
                case RenderConst.MatrixStack.Texture:
                    OpenGL.glMatrixMode(GL_TEXTURE);
                    break;
            }
        }

        public override void PushMatrix()
        {
            OpenGL.glPushMatrix();
        }

        public override void PopMatrix()
        {
            OpenGL.glPopMatrix();
        }

        public override void MultMatrix(Geometry.Matrix4 m)
        {
            OpenGL.glMultMatrix(m);
        }

        public override void LoadMatrix(Geometry.Matrix4 m)
        {
            OpenGL.glLoadMatrixf(m.ToFloatArray());
        }

        /// <summary>
        /// Reads the requested matrix whatever the current matrix mode is. A stack value outside
        /// the three cases leaves the array zero, giving an all-zero matrix.
        /// </summary>
        public override Geometry.Matrix4 GetMatrixFromStack(RenderConst.MatrixStack stack)
        {
            double[] data = new double[16];

            switch (stack)
            {
                case RenderConst.MatrixStack.ModelView:
					OpenGL.glGetDoublev(GL_MODELVIEW_MATRIX, data);
					break;
                case RenderConst.MatrixStack.Projection:
					OpenGL.glGetDoublev(GL_PROJECTION_MATRIX, data);
					break;
                case RenderConst.MatrixStack.Texture:
					OpenGL.glGetDoublev(GL_TEXTURE_MATRIX, data);
					break;
            }

            return new Geometry.Matrix4(data);
        }

        /// <summary>
        /// With colour material enabled, these colour calls also set the material colour for lit
        /// geometry.
        /// </summary>
        public override void SetColor(Color c)
        {
            OpenGL.glColor(c);
        }

        public override void SetColor3f(float r, float g, float b)
        {
            OpenGL.glColor3f(r, g, b);
        }

        public override void SetColor4f(float r, float g, float b, float a)
        {
            OpenGL.glColor4f(r, g, b, a);
        }

        public override void SetColor3d(double r, double g, double b)
        {
            OpenGL.glColor3d(r, g, b);
        }

        public override void SetColor4d(double r, double g, double b, double a)
        {
            OpenGL.glColor4d(r, g, b, a);
        }

        /// <summary>
        /// An unmapped type skips glBegin, so the vertices that follow are not drawn as part of a
        /// primitive.
        /// </summary>
        public override void BeginPrimitive(RenderConst.PrimitiveType type)
        {
            uint glType = GLRender.UnAbstract(type);
            if (glType != RenderConst.INVALID_VALUE)
            {
                OpenGL.glBegin(glType);
            }
        }

        public override void EndPrimitive()
        {
            OpenGL.glEnd();
        }

        /// <summary>
        /// The vertex, texture coordinate and normal calls are only meaningful between
        /// BeginPrimitive and EndPrimitive; normals and texture coordinates apply to the vertices
        /// sent after them.
        /// </summary>
        public override void Vertex3(Geometry.Vector3 v)
        {
            OpenGL.glVertex3d(v.X, v.Y, v.Z);
        }

        public override void Vertex3(float x, float y, float z)
        {
            OpenGL.glVertex3f(x, y, z);
        }

        public override void Vertex3(double x, double y, double z)
        {
            OpenGL.glVertex3d(x, y, z);
        }

        public override void Vertex3v(float[] v)
        {
            OpenGL.glVertex3fv(v);
        }

        public override void Vertex2(Geometry.Vector2 v)
        {
            OpenGL.glVertex2d(v.X, v.Y);
        }

        public override void Vertex2(float x, float y)
        {
            OpenGL.glVertex2f(x, y);
        }

        public override void Vertex2(double x, double y)
        {
            OpenGL.glVertex2d(x, y);
        }

        public override void Vertex2v(float[] v)
        {
            OpenGL.glVertex2fv(v);
        }

        public override void TexCoord2(Geometry.Vector2 v)
        {
            OpenGL.glTexCoord2d(v.X, v.Y);
        }

        public override void TexCoord2(float s, float t)
        {
            OpenGL.glTexCoord2f(s, t);
        }

        public override void TexCoord2(double s, double t)
        {
            OpenGL.glTexCoord2d(s, t);
        }

        /// <summary>
        /// Texture stages count from GL_TEXTURE0, so stage 1 addresses GL_TEXTURE1; this needs the
        /// multitexture extension to be loaded.
        /// </summary>
        public override void MultiTexCoord2(uint textureStage, double s, double t)
        {
            OpenGLExtensions.MultiTextureCoord2d(GL_TEXTURE0 + textureStage, s, t);
        }

        public override void MultiTexCoord2(uint textureStage, Geometry.Vector2 v)
        {            
            uint texture = GL_TEXTURE0 + textureStage;
            OpenGLExtensions.MultiTextureCoord2d(texture, v.X, v.Y);
        }

        public override void Normal3(Geometry.Vector3 v)
        {
            OpenGL.glNormal3d(v.X, v.Y, v.Z);
        }

        public override void Normal3(float x, float y, float z)
        {
            OpenGL.glNormal3f(x, y, z);
        }

        public override void Normal3(double x, double y, double z)
        {
            OpenGL.glNormal3d(x, y, z);
        }

        /// <summary>
        /// Pushes onto GL's selection name stack, which identifies the primitives drawn until the
        /// matching PopName.
        /// </summary>
        public override void PushName(uint n)
        {
            OpenGL.glPushName(n);
        }

        public override void PopName()
        {
            OpenGL.glPopName();
        }
    }
}

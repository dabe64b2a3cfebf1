/*
 * Wraps a Windows WGL pbuffer: an off-screen drawable with its own device context and render
 * context. It is created from the current DC, and its context shares objects with the current
 * render context. Initialise must run while a GL context is current. MakeCurrentContext then
 * switches GL to the pbuffer, and Dispose deletes the context, releases the DC and destroys the
 * pbuffer.
 */
using System;
using System.Drawing;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Imports;

namespace TALLENEX.Shared.Graphics3D
{
	public class GLPixelBuffer : PixelBuffer
	{
        private nint mPBufferDeviceContext = System.IntPtr.Zero;
		private nint mPBufferRenderContext = System.IntPtr.Zero;
		private nint mPBuffer = System.IntPtr.Zero;

		/// <summary>
		/// Extension entry points are captured at construction so Dispose can call them.
		/// </summary>
		private PFNWGLRELEASEPBUFFERDCARBPROC wglReleasePbufferDCARB;
		private PFNWGLDESTROYPBUFFERARBPROC wglDestroyPbufferARB;

		public GLPixelBuffer()
		{
            wglReleasePbufferDCARB  = OpenGLExtensions.ReleasePbufferDeviceContext;
			wglDestroyPbufferARB = OpenGLExtensions.DestroyPbuffer;
		}

		public GLPixelBuffer(int width, int height)
			: base (width, height)
		{
            wglReleasePbufferDCARB  = OpenGLExtensions.ReleasePbufferDeviceContext;
			wglDestroyPbufferARB = OpenGLExtensions.DestroyPbuffer;
		}

		public nint DeviceContext 
		{
			get
			{
                return mPBufferDeviceContext;
			}
		}

		public nint RenderContext 
		{
			get
			{
                return mPBufferRenderContext;
			}
		}

		public override bool Initialise(int width, int height)
		{
            mWidth = width;
            mHeight = height;

            // Zero-terminated key/value list: OpenGL support, drawing to a pbuffer,
            // single-buffered, no window drawing, and 24 colour bits.
            int[] pixelAttribs = 
			{
                OpenGL.WGL_SUPPORT_OPENGL_ARB, 1,
                OpenGL.WGL_DRAW_TO_PBUFFER_ARB, 1,
                OpenGL.WGL_DOUBLE_BUFFER_ARB, 0,
                OpenGL.WGL_DRAW_TO_WINDOW_ARB, 0,
                OpenGL.WGL_COLOR_BITS_ARB, 24,
				0
			};

			// Only zeros, meaning no floating-point attributes are required.
			float[] floatAttribs = {0.0f, 0.0f};
			uint[] numFormats = new uint[1];
			int[] pixelFormat = new int[1];
			
			nint dc = OpenGL.wglGetCurrentDC();
			
			// Find pBuffer capable pixel format
            if (!OpenGLExtensions.ChoosePixelFormat(dc, pixelAttribs, floatAttribs, 1, pixelFormat, numFormats))
			{
				return false;
			}

			if (numFormats[0] == 0)
			{
				// failed
				return false;
			}

            // Kept for GetMaxWidthHeight, which queries limits for this format.
            mPixelFormat = pixelFormat[0];
			
			// Create pBuffer
			mPBuffer = OpenGLExtensions.CreatePbuffer(dc, pixelFormat[0], mWidth, mHeight, System.IntPtr.Zero);
            mPBufferDeviceContext = OpenGLExtensions.GetPbufferDeviceContext(mPBuffer);

			// Create a render context for this pBuffer
			mPBufferRenderContext = OpenGL.wglCreateContext(mPBufferDeviceContext);

			if (System.IntPtr.Zero == mPBuffer)
			{
				// failed
				return false;
			}
			
			// Link the pBuffer render context with the current one
			if(!OpenGL.wglShareLists(OpenGL.wglGetCurrentContext(), mPBufferRenderContext))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Queries the largest pbuffer allowed for the chosen format; a width of -1 falls back to
		/// 1024x1024.
		/// </summary>
		public override Size GetMaxWidthHeight()
		{
            Size result = new Size();
            int[] atts =
                {
                    OpenGL.WGL_MAX_PBUFFER_WIDTH_ARB, 
                    OpenGL.WGL_MAX_PBUFFER_HEIGHT_ARB
                };

            int [] vals = new int[atts.Length];

            // Uses the pbuffer DC and format from Initialise with layer 0, so it needs a prior
            // successful Initialise.
            OpenGLExtensions.GetPixelFormatAttributei(mPBufferDeviceContext, mPixelFormat, 0, (uint)atts.Length, atts, vals);

            result.Width    = vals[0];
            result.Height   = vals[1];

            if (result.Width == -1)
            {
                result.Width = 1024;
                result.Height = 1024;
            }

			return result;
		}

		public override bool MakeCurrentContext()
		{
            return OpenGL.wglMakeCurrent(DeviceContext, RenderContext);
		}

		/// <summary>
		/// Teardown order is delete the render context, release the DC back to the pbuffer, then
		/// destroy the pbuffer. Zeroing the DC after release means the DeleteDC branch below only
		/// runs for a DC that was not released that way.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if	(!disposed)
			{
				// Release unmanaged resources.

				if	(mPBufferRenderContext != System.IntPtr.Zero)
				{
					OpenGL.wglDeleteContext(mPBufferRenderContext);
                    wglReleasePbufferDCARB(mPBuffer, mPBufferDeviceContext);
                    mPBufferDeviceContext = System.IntPtr.Zero;
					wglDestroyPbufferARB(mPBuffer);

                    mPBufferRenderContext = System.IntPtr.Zero;
				}

				if	(mPBufferDeviceContext != System.IntPtr.Zero)
				{
					Gdi32_DLL.DeleteDC(mPBufferDeviceContext);

					mPBufferDeviceContext = System.IntPtr.Zero;
				}
			}

			base.Dispose(disposing);
		}
	}
}

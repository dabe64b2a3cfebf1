using System;
using System.Runtime.InteropServices;
using TALLENEX.Shared.Imports;
using System.Windows.Forms;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Holds the pixel format chosen by the last CreateGLRenderContext call so later device
	/// contexts can be given the same format through ApplySelectedPixelFormat.
	/// </summary>
	public static class GLRenderContext
	{
		private static IntPtr mOpenGl32Dll;
		private static IntPtr mGlu32Dll;
		private static IntPtr mGdi32Dll;
		private static IntPtr mKernel32Dll;

		/// <summary>
		/// Creates an OpenGL rendering context and pixel format to match the given device context.
		/// </summary>
		/// <param name="deviceContext">
		/// Handle to a device context to create an equivalent rendering context for.
		/// </param>
		/// <returns>
		/// Returns a handle to the OpenGL rendering context that was created, or
		/// <see cref="System.IntPtr.Zero"/> if no context could be created.
		/// </returns>
		public static IntPtr CreateGLRenderContext(IntPtr deviceContext)
		{
			// The flag is set before loading, so a failed LoadLibrary is never retried on a later
			// call.
			if (!mLoadedDlls)
			{
				// load DLLs if they haven't already been loaded
				mLoadedDlls = true;

				mOpenGl32Dll = Kernel32_DLL.LoadLibrary("opengl32.dll");
				mGlu32Dll = Kernel32_DLL.LoadLibrary("glu32.dll");
				mGdi32Dll = Kernel32_DLL.LoadLibrary("gdi32.dll");
				mKernel32Dll = Kernel32_DLL.LoadLibrary("kernel32.dll");
			}

			// choose pixel format
			Gdi32_DLL.PIXELFORMATDESCRIPTOR pixFmt = new Gdi32_DLL.PIXELFORMATDESCRIPTOR();
			// GDI checks nSize and nVersion, so the size must be the marshalled size of the struct
			// and the version must be 1.
			pixFmt.nSize = (UInt16)Marshal.SizeOf(pixFmt);
			pixFmt.nVersion = 1;
			pixFmt.dwFlags = Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DRAW_TO_WINDOW |
							 Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_SUPPORT_OPENGL |
							 Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DOUBLEBUFFER |
							 Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_SUPPORT_COMPOSITION;
			pixFmt.iLayerType = 0;
			pixFmt.iPixelType = 0;
			pixFmt.cColorBits = 24;
			pixFmt.cDepthBits = 32;
            pixFmt.cStencilBits = 8;
			pixFmt.cAccumBits = 0;
            
			int pixelFormat = -1;
            pixelFormat = Gdi32_DLL.ChoosePixelFormat(deviceContext, ref pixFmt);

            // ChoosePixelFormat returns zero on failure, so zero means no context can be made.
            if (pixelFormat != 0)
			{
				// successfully chose a pixel format
				_selectedPixelFormat = pixelFormat;
				// The requested descriptor is stored until SetPixelFormat has run; it is then
				// replaced with the one DescribePixelFormat gives for the chosen format.
				_selectedPixelFormatDescription = pixFmt;

				// apply choice of pixel format
				if (ApplySelectedPixelFormat(deviceContext))
				{
					// get the pixel format
					if (Gdi32_DLL.DescribePixelFormat(deviceContext, pixelFormat, pixFmt.nSize, ref pixFmt) > 0)
					{
						_selectedPixelFormatDescription = pixFmt;
						// create an OpenGL rendering context
						return OpenGL.wglCreateContext(deviceContext);
					}
				}
			}

			// return null as OpenGL rendering context couldn't be created
			return IntPtr.Zero;
		}

		/// <summary>
		/// Tries a multisampled format first, at 4 samples and then 2, unless liteMode or software
		/// rendering is set, and falls back to plain ChoosePixelFormat when none is found.
		/// </summary>
		public static IntPtr CreateGLRenderContext(IntPtr deviceContext, bool liteMode)
		{
            // Minus one means no format has been picked yet; zero later means every attempt
            // failed.
            int logicalPixelID = -1;
            
            if (!mLoadedDlls)
			{
				// load DLLs if they haven't already been loaded
				mLoadedDlls = true;

				mOpenGl32Dll = Kernel32_DLL.LoadLibrary("opengl32.dll");
				mGlu32Dll = Kernel32_DLL.LoadLibrary("glu32.dll");
				mGdi32Dll = Kernel32_DLL.LoadLibrary("gdi32.dll");
				mKernel32Dll = Kernel32_DLL.LoadLibrary("kernel32.dll");
			}

			// choose pixel format
			Gdi32_DLL.PIXELFORMATDESCRIPTOR pixFmt = new Gdi32_DLL.PIXELFORMATDESCRIPTOR();
			pixFmt.nSize = (UInt16)Marshal.SizeOf(pixFmt);
			pixFmt.nVersion = 1;
			pixFmt.dwFlags = Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DRAW_TO_WINDOW |
							 Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_SUPPORT_OPENGL |
							 Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DOUBLEBUFFER |
							 Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_SUPPORT_COMPOSITION;
			pixFmt.iLayerType = 0;
			pixFmt.iPixelType = 0;
			pixFmt.cColorBits = 24;
			pixFmt.cDepthBits = 32;
            pixFmt.cStencilBits = 8;
			pixFmt.cAccumBits = 0;
            
            bool mChosePixelFormat = false;
			int pixelFormat = 0;

            // In forced software mode the scorer is run on a temporary control's device context
            // and asks for 32 depth bits, 24 colour bits, double buffering and no acceleration.
            if (Render.ForceSoftwareRender)
            {
                // pick the best matching software pixel format
                View3DControl SoftwareControl = new View3DControl(View3DControl.DummyConstruction.Enabled, RenderAPI.OpenGL);
                System.Drawing.Graphics SoftwareGraphics = SoftwareControl.CreateGraphics();
                IntPtr SoftwareHDC = SoftwareGraphics.GetHdc();

                logicalPixelID = ChoosePixelFormatLorviVia(SoftwareHDC, ref pixFmt, 32, 24, 1, 0);
                SoftwareGraphics.ReleaseHdc(SoftwareHDC); // Mono's finalizer throws on a Graphics whose HDC is still out
            }

            // wglChoosePixelFormatARB needs an extension entry point, so the query runs on a
            // temporary control's DC after the current context has been released.
            if (!liteMode && !Render.ForceSoftwareRender)
			{
                OpenGL.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);

                View3DControl TempControl = new View3DControl(View3DControl.DummyConstruction.Enabled, RenderAPI.OpenGL);
                System.Drawing.Graphics TempGraphics = TempControl.CreateGraphics();
                IntPtr TempHDC = TempGraphics.GetHdc();
                                
                if (OpenGLExtensions.IsInitalised)
                {
                    if (OpenGLExtensions.PixelFormatSupported)
                    {
                        int[] iPixelFormat = new int[1];
                        float[] fPixelFormat = new float[2];
                        uint[] nNumFormats = new uint[1];

                        // Tried in order, so 4x wins over 2x whenever the driver offers both.
                        int[] Multisamples = new int[] { 4, 2 };

                        // The loop stops at the first sample count that returns at least one
                        // format.
                        for (int i = 0; !mChosePixelFormat && i < Multisamples.Length; i++)
                        {
                            int[] iPixelAttributes = new int[] {
                                            0x2001, 1,      // WGL_DRAW_TO_WINDOW_ARB
                                            0x2010, 1,      // WGL_SUPPORT_OPENGL_ARB
                                            0x2011, 1,      // WGL_DOUBLE_BUFFER_ARB
                                            0x2013, 0x202B, // WGL_PIXEL_TYPE_ARB, WGL_TYPE_RGBA_ARB
                                            0x2014, 24,     // WGL_COLOR_BITS_ARB
                                            0x2022, 24,     // WGL_DEPTH_BITS_ARB
                                            0x2023, 8,      // WGL_STENCIL_BITS_ARB
                                            0x2041, 1,      // WGL_SAMPLE_BUFFERS_ARB
                                            0x2042, Multisamples[i], // WGL_SAMPLES_ARB
                                            0 };

                            if (OpenGLExtensions.ChoosePixelFormat.Invoke(TempHDC, iPixelAttributes, fPixelFormat, 1, iPixelFormat, nNumFormats))
                            {
                                // The call can succeed and still match nothing, so the count is
                                // checked as well as the return value.
                                if (nNumFormats[0] >= 1)
                                {
                                    mChosePixelFormat = true;
                                    pixelFormat = iPixelFormat[0];
                                }
                            }
                        }
                    }
                }
                TempGraphics.ReleaseHdc(TempHDC);
			}

			// A format from the software path is kept as is; the multisample result is only used
			// when no software format was chosen.
			if (logicalPixelID == -1)
			{
				if (mChosePixelFormat)
				{
					logicalPixelID = pixelFormat;
				}
				else
				{
					logicalPixelID = Gdi32_DLL.ChoosePixelFormat(deviceContext, ref pixFmt); // shell default
				}
			}

            // Once SetPixelFormat has run, DescribePixelFormat overwrites pixFmt with the real
            // format, and the stored description is then replaced with it.
            if (logicalPixelID != 0)
			{
				// successfully chose a pixel format
				_selectedPixelFormat = logicalPixelID;
				_selectedPixelFormatDescription = pixFmt;

				// apply choice of pixel format
				if (ApplySelectedPixelFormat(deviceContext))
				{
					// get the pixel format
					if (Gdi32_DLL.DescribePixelFormat(deviceContext, logicalPixelID, pixFmt.nSize, ref pixFmt) > 0)
					{
						_selectedPixelFormatDescription = pixFmt;
						// create an OpenGL rendering context
						return OpenGL.wglCreateContext(deviceContext);
					}
				}
			}

			// return null as OpenGL rendering context couldn't be created
			return IntPtr.Zero;
		}

        /// <summary>
        /// A window's pixel format can only be set once, so every DC that will share the context
        /// must be given this same format.
        /// </summary>
        public static bool ApplySelectedPixelFormat(IntPtr hdc)
        {
            return Gdi32_DLL.SetPixelFormat(hdc, _selectedPixelFormat, ref _selectedPixelFormatDescription);
        }

         /// <summary>
         /// A generic format without the accelerated flag is the built-in software renderer;
         /// generic formats with the flag are counted as hardware.
         /// </summary>
         public static bool IsSoftwareRender()
        {
            if ((_selectedPixelFormatDescription.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_GENERIC_FORMAT) != 0
                && (_selectedPixelFormatDescription.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_GENERIC_ACCELERATED) == 0)
            {
                // generic software pixel format
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scores every pixel format of the device context against the requested settings and returns the best one.
        /// A value of -1 for a requested setting means "don't care".
        /// </summary>
        public static int ChoosePixelFormatLorviVia(IntPtr hdc, ref Gdi32_DLL.PIXELFORMATDESCRIPTOR pfd, int reqColorBits, int reqDepth, int reqDoubleBuffer, int reqAcceleration)
        {
            // describing the first format returns the number of available formats
            int formatCount = Gdi32_DLL.DescribePixelFormat(hdc, 1, (uint)Marshal.SizeOf(pfd), ref pfd);
            // Zero is returned here, the same failure value ChoosePixelFormat uses.
            if (formatCount == 0)
            {
                return 0;
            }

            // Because weight must be strictly greater, the lowest format index wins a tie, and a
            // format scoring zero is never chosen.
            uint bestWeight = 0;
            int bestFormat = 0;
            int bestColorBits = 0;
            int bestDepthBits = 0;
            int bestDoubleBuffer = 0;
            int bestSoftware = 0;

            // Pixel format indices are 1-based, so the loop runs from 1 to formatCount inclusive.
            for (int formatIndex = 1; formatIndex <= formatCount; formatIndex++)
            {
                Gdi32_DLL.DescribePixelFormat(hdc, formatIndex, (uint)Marshal.SizeOf(pfd), ref pfd);

                int colorBits = pfd.cColorBits;
                int depthBits = pfd.cDepthBits;
                bool supportsOpenGL = (pfd.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_SUPPORT_OPENGL) != 0;
                bool drawsToWindow = (pfd.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DRAW_TO_WINDOW) != 0;
                bool isGeneric = (pfd.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_GENERIC_FORMAT) != 0;
                bool isGenericHardware = (pfd.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_GENERIC_ACCELERATED) != 0;
                bool isSoftware = isGeneric && !isGenericHardware;
                // Generic plus accelerated is treated as MCD, and neither flag as ICD.
                bool isMcd = isGeneric && isGenericHardware;
                bool isIcd = !isGeneric && !isGenericHardware;
                bool drawsToBitmap = (pfd.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DRAW_TO_BITMAP) != 0;
                bool isDoubleBuffered = (pfd.dwFlags & Gdi32_DLL.PIXELFORMATDESCRIPTOR_FLAGS.PFD_DOUBLEBUFFER) != 0;
                bool isColorIndex = pfd.iPixelType == 1;

                uint weight = 0;

                // The bits are given in falling priority, so any higher check outweighs every
                // lower check combined; for example 0x8000 is more than 0x4000+0x2000+...+0x0001.
                if (supportsOpenGL && drawsToWindow)
                {
                    weight += 0x8000;
                }
                // For reqDepth 24 and a format with 16 depth bits this gives 0x4000 for having
                // some depth, but not 0x0400 for an exact match.
                if (reqDepth == -1 || (reqDepth > 0 && depthBits > 0))
                {
                    weight += 0x4000;
                }
                if (reqDoubleBuffer == -1 || (reqDoubleBuffer == 0 && !isDoubleBuffered) || (reqDoubleBuffer == 1 && isDoubleBuffered))
                {
                    weight += 0x2000;
                }
                if (reqAcceleration == -1 || (reqAcceleration == 0 && isSoftware) || (reqAcceleration == 1 && (isMcd || isIcd)))
                {
                    weight += 0x1000;
                }
                if (reqColorBits == -1 || reqColorBits == colorBits)
                {
                    weight += 0x0800;
                }
                if (reqDepth == -1 || reqDepth == depthBits)
                {
                    weight += 0x0400;
                }
                if (!isColorIndex)
                {
                    weight += 0x0080;
                }
                if (isMcd || isIcd)
                {
                    weight += 0x0040;
                }
                // 0x0002 only breaks ties in favour of ICD over MCD once everything above is
                // equal.
                if (isIcd)
                {
                    weight += 0x0002;
                }
                if (colorBits >= 16)
                {
                    weight += 0x0020;
                }
                if (depthBits >= 16)
                {
                    weight += 0x0010;
                }
                if (drawsToBitmap)
                {
                    weight += 0x0001;
                }

                if (weight > bestWeight)
                {
                    bestWeight = weight;
                    bestFormat = formatIndex;
                    bestColorBits = colorBits;
                    bestDepthBits = depthBits;
                    bestDoubleBuffer = isDoubleBuffered ? 1 : 0;
                    bestSoftware = isSoftware ? 1 : 0;
                }
            }

            Console.WriteLine("ChoosePixelFormatLorviVia - Bpp:" + bestColorBits + " | Depth:" + bestDepthBits + " | DblBuffer:" + bestDoubleBuffer + " | Software:" + bestSoftware);
            return bestFormat;
        }

        private static int _selectedPixelFormat = -1;
        private static Gdi32_DLL.PIXELFORMATDESCRIPTOR _selectedPixelFormatDescription = new Gdi32_DLL.PIXELFORMATDESCRIPTOR();
        private static bool mLoadedDlls = false;
}
}

using System;
using System.Runtime.InteropServices;

namespace TALLENEX.Shared.Imports
{
    /// <summary>
    /// Calls into gdi32.dll used by the parts: raster operations and rectangles, objects, glyph
    /// metrics, pixel formats and SwapBuffers.
    /// </summary>
    public static class Gdi32_DLL
    {
        #region Types

        /// <summary>
        /// The mix mode of SetROP2.
        /// </summary>
        public enum BinaryRasterOperation
        {
            R2_XORPEN = 7
        }

        [Flags]
        public enum PIXELFORMATDESCRIPTOR_FLAGS : uint
        {
            PFD_DOUBLEBUFFER = 0x00000001,
            PFD_DRAW_TO_WINDOW = 0x00000004,
            PFD_DRAW_TO_BITMAP = 0x00000008,
            PFD_SUPPORT_OPENGL = 0x00000020,
            PFD_GENERIC_FORMAT = 0x00000040,
            PFD_GENERIC_ACCELERATED = 0x00001000,
            PFD_SUPPORT_COMPOSITION = 0x00008000
        }

        /// <summary>
        /// Laid out as the native structure (40 bytes); nSize must be set to its size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            public UInt16 nSize;
            public UInt16 nVersion;
            public PIXELFORMATDESCRIPTOR_FLAGS dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;
            public byte cGreenBits;
            public byte cGreenShift;
            public byte cBlueBits;
            public byte cBlueShift;
            public byte cAlphaBits;
            public byte cAlphaShift;
            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public UInt32 dwLayerMask;
            public UInt32 dwVisibleMask;
            public UInt32 dwDamageMask;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GLYPHMETRICS
        {
            public uint gmBlackBoxX;
            public uint gmBlackBoxY;
            public POINT gmptGlyphOrigin;
            public short gmCellIncX;
            public short gmCellIncY;
        }

        /// <summary>
        /// A 16.16 fixed point number.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FIXED
        {
            public ushort fract;
            public short value;
        }

        /// <summary>
        /// A 2x2 transform of fixed point numbers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MAT2
        {
            public FIXED eM11;
            public FIXED eM12;
            public FIXED eM21;
            public FIXED eM22;
        }

        #endregion

        /// <summary>
        /// Returns the previous mix mode.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern BinaryRasterOperation SetROP2(IntPtr hdc, BinaryRasterOperation drawMode);

        [DllImport("gdi32.dll")]
        public static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr gdiObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// With a zero buffer size only the metrics are filled in.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern uint GetGlyphOutline(IntPtr hdc, uint character, uint format, out GLYPHMETRICS metrics,
            uint bufferSize, IntPtr buffer, ref MAT2 transform);

        /// <summary>
        /// Returns the 1-based index of the closest format, or zero on failure.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR pfd);

        /// <summary>
        /// Fills pfd for the given format and returns the highest format index, or zero on
        /// failure.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern int DescribePixelFormat(IntPtr hdc, int pixelFormat, uint bytes, ref PIXELFORMATDESCRIPTOR pfd);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool SetPixelFormat(IntPtr hdc, int pixelFormat, ref PIXELFORMATDESCRIPTOR pfd);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool SwapBuffers(IntPtr hdc);
    }
}

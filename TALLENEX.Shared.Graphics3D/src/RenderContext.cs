/*
 * Callback signatures for the GLU polygon tessellator, with fixed-size native arrays copied in by
 * the marshaller.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TALLENEX.Shared.Graphics3D
{
    public delegate void TessBeginCallback(uint which);

    /// <summary>
    /// coords holds the new vertex's x, y and z; dataIn holds up to four neighbouring vertex
    /// pointers with matching weights, and the handler writes its new vertex pointer through
    /// dataOut.
    /// </summary>
    public delegate void TessCombineCallback([MarshalAs(UnmanagedType.LPArray, SizeConst = 3), In] double[] coords, [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), In] IntPtr[] dataIn, [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), In] float[] weight, IntPtr dataOut);

    public delegate void TessEndCallback();

    public delegate void TessErrorCallback(uint errorNumber);

    public delegate void TessVertexCallback(IntPtr data);
}

/*
 * Declares the vertex layouts with sequential layout, so each struct's fields lie in memory in the
 * order written with no reordering. Each type reports through two static methods which fields it
 * carries and which common vertex type, if any, it matches.
 */
using System.Runtime.InteropServices;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Vertex layouts, named by their fields: V position, N normal, C colour, T texture coordinate,
    /// then the count and f (float) or d (double). The renderer finds the fields by name (X, NX, R,
    /// U0, U1) and asks each type which fields it has through GetVertexFieldMask.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3d
    {
        /// <summary>
        /// Three doubles make 24 bytes per vertex, twice the size of the float layout that follows.
        /// </summary>
        public double X, Y, Z;
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION; }
        /// <summary>
        /// A double position matches no common vertex type, so this reports _Invalid even though
        /// its field mask equals VertexV3f's.
        /// </summary>
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType._Invalid; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3f
    {
        public float X, Y, Z;
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION; }
        /// <summary>
        /// Same mask as VertexV3d; only the common vertex type tells the float and double layouts
        /// apart.
        /// </summary>
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV3f; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3fC4f
    {
        public float X, Y, Z;
        public float R, G, B, A;
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION | VertexField.COLOR; }
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV3fC4f; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3fN3fT2f
    {
        public float X, Y, Z;
        public float NX, NY, NZ;
        public float U0, V0;
        /// <summary>
        /// The mask leaves out COLOR because this layout has no R, G, B, A fields.
        /// </summary>
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION | VertexField.NORMAL | VertexField.UV0; }
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV3fN3fT2f; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3fN3fT2fT2f
    {
        public float X, Y, Z;
        public float NX, NY, NZ;
        /// <summary>
        /// With no colour, U0 sits after six floats, at byte 24, and the stride is 8 floats, or 32
        /// bytes.
        /// </summary>
        public float U0, V0;
        public float U1, V1;
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION | VertexField.NORMAL | VertexField.UV0 | VertexField.UV1; }
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV3fN3fT2fT2f; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3fN3fC4fT2f
    {
        public float X, Y, Z;
        public float NX, NY, NZ;
        public float R, G, B, A;
        /// <summary>
        /// Colour comes before the texture coordinates, so U0 sits after ten floats, at byte 40.
        /// </summary>
        public float U0, V0;
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION | VertexField.NORMAL | VertexField.COLOR | VertexField.UV0; }
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV3fN3fC4fT2f; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV3fN3fC4fT2fT2f
    {
        public float X, Y, Z;
        public float NX, NY, NZ;
        public float R, G, B, A;
        public float U0, V0;
        public float U1, V1;
        /// <summary>
        /// Fourteen floats make a stride of 56 bytes.
        /// </summary>
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION | VertexField.NORMAL | VertexField.COLOR | VertexField.UV0 | VertexField.UV1; }
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV3fN3fC4fT2fT2f; }
    }

    /// <summary>
    /// W carries the pick name when picking and shadow passes ask for it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexV4fN3fC4fT2fT2f
    {
        /// <summary>
        /// The extra W moves every later field four bytes along, so NX is at byte 16 and the stride
        /// is 60 bytes.
        /// </summary>
        public float X, Y, Z, W;
        public float NX, NY, NZ;
        public float R, G, B, A;
        public float U0, V0;
        public float U1, V1;
        /// <summary>
        /// The mask is the same as VertexV3fN3fC4fT2fT2f's because W has no field flag; only the
        /// common vertex type separates the two layouts.
        /// </summary>
        public static VertexField GetVertexFieldMask() { return VertexField.POSITION | VertexField.NORMAL | VertexField.COLOR | VertexField.UV0 | VertexField.UV1; }
        public static RenderConst.CommonVertexType GetCommonVertexType() { return RenderConst.CommonVertexType.VertexV4fN3fC4fT2fT2f; }
    }
}

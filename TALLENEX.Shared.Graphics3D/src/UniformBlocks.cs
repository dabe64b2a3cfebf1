using System.Runtime.InteropServices;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Data of the uniform blocks the shaders read. Each struct is copied as it stands into its
    /// block's buffer, so the fields follow the std140 layout of the GLSL block of the same name:
    /// matrices and vectors first, then scalars, padded to whole vec4s.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MatriceUniformBlock
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] ViewWorldMat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] ProjectionViewWorldMat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] WorldMat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] NormalMat;
        public Vec4 NearPlane;

        public void Init()
        {
            ViewWorldMat = Matrix4.Identity.ToFloatArray();
            ProjectionViewWorldMat = Matrix4.Identity.ToFloatArray();
            WorldMat = Matrix4.Identity.ToFloatArray();
            NormalMat = Matrix4.Identity.ToFloatArray();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GlobalUniformBlock
    {
        /// <summary>
        /// The enabled clip planes in clip space, unused ones zero.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Vec4[] ClipVert;
        public float TexScale;
        public float ViewPortWidth;
        public float ViewPortHeight;
        private float mPad;

        public void Init()
        {
            ClipVert = new Vec4[6];
            TexScale = 1.0f;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MaterialUniformBlock
    {
        public Vec4 FrontLightModelProductColor;
        public Vec4 Ambient;
        public Vec4 Diffuse;
        public Vec4 Specular;
        public float Shininess;
        public int Numtextures;
        private float mPad0;
        private float mPad1;

        public void Init()
        {
            Ambient = Diffuse = FrontLightModelProductColor = new Vec4(0.2f, 0.2f, 0.2f, 1.0f);
        }
    }

    /// <summary>
    /// One light as the shaders see it, in view space.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LightUniformBlock
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] mModelView;
        public Vec4 mPosition;
        public Vec4 mAmbient;
        public Vec4 mDiffuse;
        public Vec4 mSpecular;
        public Vec4 mSpotDirection;
        public float mSpotCosCutoff;
        public float mSpotExponent;
        public float mConstantAttenuation;
        public float mLinearAttenuation;
        public float mQuadraticAttenuation;
        private float mPad0;
        private float mPad1;
        private float mPad2;

        /// <summary>
        /// An unattenuated light with no cone (a cut-off of 180 degrees).
        /// </summary>
        public void Init()
        {
            mModelView = Matrix4.Identity.ToFloatArray();
            mSpotCosCutoff = 180;
            mConstantAttenuation = 1.0f;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct AllLightsUniformBlock
    {
        public const int MaxLights = 8;

        public int mEnabled;
        public int mNumLights;
        private int mPad0;
        private int mPad1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxLights)]
        public LightUniformBlock[] lightArray;

        public void Init()
        {
            lightArray = new LightUniformBlock[MaxLights];
            for (int i = 0; i < MaxLights; i++)
                lightArray[i].Init();
        }
    }

    /// <summary>
    /// Which of colour and the two texture coordinates the current vertices carry (1 or 0).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexFormatUniformBlock
    {
        public int VertexFormatColor;
        public int VertexFormatUV0;
        public int VertexFormatUV1;
        private int mPad;

        public void Init()
        {
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PickUniformBlock
    {
        [System.Flags]
        public enum FLAGS : uint
        {
            /// <summary>
            /// The pick name comes from the w of each vertex rather than from PickName.
            /// </summary>
            NAMEINVERTEXW = 0x0001
        }

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] ProjectionViewMat;
        public uint PickName;
        public uint Flags;
        public uint PickNameOffset;
        public uint FBOSize;

        public void Init()
        {
            ProjectionViewMat = Matrix4.Identity.ToFloatArray();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LineUniformBlock
    {
        public float LineWidth;
        public int LineStippleEnabled;
        public float LineStippleTextureWidth;
        private float mPad;

        public void Init()
        {
            LineWidth = 1.0f;
        }
    }
}

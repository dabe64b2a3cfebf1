using System.Drawing;

using Microsoft.Win32;

using TALLENEX.Shared;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Value sets for rendering state, kept free of any one graphics API; the trailing _Invalid
    /// members mark one past the last usable value.
    /// </summary>
    public class RenderConst
    {
        /// <summary>
        /// What a lookup gives for a value the graphics API has no match for (GL_INVALID_VALUE).
        /// </summary>
        public const int INVALID_VALUE = 0x0501;

        /// <summary>
        /// OpenGL values the shader and query code passes to the extension entry points.
        /// </summary>
        public class OpenGLConst
        {
            public const uint GL_TRUE = 1;
            public const uint GL_QUERY_RESULT_ARB = 0x8866;
            public const uint GL_SAMPLES_PASSED_ARB = 0x8914;
            public const uint GL_FRAGMENT_SHADER = 0x8B30;
            public const uint GL_VERTEX_SHADER = 0x8B31;
            public const uint GL_COMPILE_STATUS = 0x8B81;
            public const uint GL_INFO_LOG_LENGTH_ARB = 0x8B84;
        }

        public enum BlendMode
        {
            None = 0,
            Additive,
            Translucent,
            _Invalid
        }

        /// <summary>
        /// Bit flags that may be combined; alpha uses 0x0010, not 0x0008, so _Invalid at 0x0020
        /// stays above every combination of the four channels.
        /// </summary>
        public enum ColorWriteState
        {
            EnableRed = 0x0001,
            EnableGreen = 0x0002,
            EnableBlue = 0x0004,
            EnableAlpha = 0x0010,
            /// <summary>
            /// Union of the four channel bits, 0x0017, equal to EnableRed | EnableGreen |
            /// EnableBlue | EnableAlpha.
            /// </summary>
            EnableAll = 0x0001 | 0x0002 | 0x0004 | 0x0010,
            DisableAll = 0x0000,
            _Invalid = 0x0020
        }

        public enum CommonVertexType
        {
            VertexV3f = 0,
            VertexV3fN3fT2f,         //only support V3,N3,and T2
            VertexV3fN3fT2fT2f,  // only support V3,N3, T2 and T2 (Used for tri-planar texturing)
            VertexV3fN3fC4fT2f,
            VertexV3fN3fC4fT2fT2f, // only support V3,N3,C4,T2, and T2 (Used for tri-planar texturing)
            /// <summary>
            /// Four-component position, unlike the other layouts, which start with three.
            /// </summary>
            VertexV4fN3fC4fT2fT2f, // only support V4,N3,C4,T2, and T2 (Used for picking and shadows)
            VertexV3fC4f,
            _Invalid
        }

        public enum CullFace
        {
            Front = 0,	//GL_FRONT
            Back = 1,	//GL_BACK
            None = 2,	//GL_NONE
            _Invalid
        }

        /// <summary>
        /// Bit flags, so depth test, stencil test and depth writes can be combined; _Invalid is the
        /// next free bit.
        /// </summary>
        public enum DepthStencilState
        {
            DepthTest = 0x0001,
            StencilTest = 0x0002,
            DepthWriteMask = 0x0004,
            _Invalid = 0x0008
        }

        public enum DrawBufferBit
        {
            Color = 0x0001,
            Depth = 0x0002,
            Stencil = 0x0004,
            All = Color | Depth | Stencil,
            _Invalid = 0x0008
        }

        public enum FrameBuffer
        {
            Front = 0,
            Back = 1,
            _Invalid
        }

        public enum FrontFace
        {
            CCW = 0,	//GL_CCW
            CW = 1,	//GL_CW
            _Invalid
        }

        public enum Function
        {
            Never = 0,    //GL_NEVER
            Less = 1,	//GL_LESS
            Equal = 2,	//GL_EQUAL
            LessEqual = 3,	//GL_LEQUAL
            Greater = 4,	//GL_GREATER
            NotEqual = 5,	//GL_NOTEQUAL
            GreaterEqual = 6,	//GL_GEQUAL
            Always = 7,	//GL_ALWAYS
            _Invalid
        }

        /// <summary>
        /// Bit flags; smoothing and stippling can be set together.
        /// </summary>
        public enum LineDrawState
        {
            LineSmooth = 0x0001,
            LineStipple = 0x0002,
            _Invalid = 0x0004
        }

        public enum MatrixStack
        {
            ModelView = 0,	//GL_MODELVIEW_MATRIX
            Projection = 1,	//GL_PROJECTION_MATRIX
            Texture = 2,	//GL_TEXTURE_MATRIX
            _Invalid
        }

        public enum PrimitiveType
        {
            LineList = 0,		//GL_LINES
            LineStrip,		//GL_LINE_STRIP
            LineLoop,		//GL_LINE_LOOP
            PointList,		//GL_POINTS
            /// <summary>
            /// Works everywhere, but prefer TriangleList or TriangleStrip where DirectX may be the
            /// backend.
            /// </summary>
            TriangleFan_SLOWINDIRECTX,	//GL_TRIANGLE_FAN, VERY SLOW ON DIRECTX
            TriangleList,	//GL_TRIANGLES
            TriangleStrip,	//GL_TRIANGLE_STRIP
            _Invalid
        }

        /// <summary>
        /// Bit flags, so one value can name several shader stages.
        /// </summary>
        public enum ShaderType
        {
            VERTEX = 0x0001,
            FRAGMENT = 0x0002,
            GEOMETRY = 0x0004,
            _Invalid = 0x0008
        }

        public enum StencilOp
        {
            Keep = 0,	//GL_KEEP
            Replace = 1, //GL_REPLACE
            Increment = 2, //GL_INCR
            Decrement = 3, //GL_DECR
            _Invalid
        }

        public enum TextureType
        {
            Texture1D = 0,
            Texture2D = 1,
            _Invalid
        }

        public enum TextureWrap
        {
            ClampEdge = 0,	//GL_CLAMP_TO_EDGE
            ClampBorder = 1,//GL_CLAMP_TO_BORDER
            Repeat = 2,	//GL_REPEAT
            _Invalid
        }

        /// <summary>
        /// Ordered depth offset levels; higher values push geometry further back, with Shadow the
        /// furthest.
        /// </summary>
        public enum ZOffset
        {
            None = 0,
            Middle = 1,
            Back = 2,
            Shadow = 3
        }

    }
}

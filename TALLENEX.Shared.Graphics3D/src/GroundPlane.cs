/*
 * Holds a ground quad defined by four corner points and draws it through Render.Impl as a
 * two-triangle strip, either textured or in a flat colour. Draw first sets the blend mode and
 * texture bindings, then takes the multi-texture path when the renderer supports it, and finally
 * resets render states.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace TALLENEX.Shared.Graphics3D
{
	[Serializable()]
	public class GroundPlane
	{
        private bool mDisplayTexture;
        private Texture mMainTexture;
        private Texture mSubTexture;

        private Geometry.Vector3 mBottomLeft;
        private Geometry.Vector3 mTopLeft;
        private Geometry.Vector3 mTopRight;
        private Geometry.Vector3 mBottomRight;

		public GroundPlane()
		{
			
		}

        public Texture GroundTexture
        {
            get
            {
                return mMainTexture;
            }
            set
            {
                mMainTexture = value;
            }
        }

        public Geometry.Vector3 BottomLeft
        {
            get
            {
                return mBottomLeft;
            }
            set
            {
                mBottomLeft = value;
            }
        }

        public Geometry.Vector3 TopLeft
        {
            get
            {
                return mTopLeft;
            }
            set
            {
                mTopLeft = value;
            }
        }

        public Geometry.Vector3 TopRight
        {
            get
            {
                return mTopRight;
            }
            set
            {
                mTopRight = value;
            }
        }

        public Geometry.Vector3 BottomRight
        {
            get
            {
                return mBottomRight;
            }
            set
            {
                mBottomRight = value;
            }
        }

        /// <summary>
        /// Reads as the mean corner height, so Z values 0, 0, 2 and 2 give 1.0; setting it puts all
        /// four corners at that height, which flattens a tilted quad.
        /// </summary>
        public double Elevation
        {
            get
            {
                return 0.25 * (mBottomLeft.Z + mTopLeft.Z + mTopRight.Z + mBottomRight.Z);
            }
            set
            {
                mBottomLeft.Z = value;
                mTopLeft.Z = value;
                mTopRight.Z = value;
                mBottomRight.Z = value;
            }
        }

        public bool EnableTexture
        {
            get
            {
                return mDisplayTexture;
            }
            set
            {
                mDisplayTexture = value;
            }
        }

		/// <summary>
		/// The texture is used only when one is set and EnableTexture is on; otherwise color is
		/// applied, and an alpha below 255 turns on translucent blending. ResetRenderStates runs at
		/// the end on every path.
		/// </summary>
		public void Draw(View3DControl view3DControl, Color color)
        {
            if (mMainTexture != null && mDisplayTexture)
            {
                // Without multi-texturing support or a sub texture, only the main texture is
                // bound, to unit 0 with translucent blending; otherwise both are bound with repeat
                // wrapping, main on unit 0 and sub on unit 1.
                if (!Render.Impl.IsMultiTexturingSupported() || mSubTexture == null)
                {
                    Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
                    mMainTexture.Bind(0u);
                }
                else
                {
                    mMainTexture.Bind(0, RenderConst.TextureWrap.Repeat);
                    mSubTexture.Bind(1, RenderConst.TextureWrap.Repeat);
                }
            }
            else
            {
                Render.Impl.SetColor(color);
                if (color.A < 255)
                {
                    Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
                }
            }

            // The drawing path depends only on renderer support, not on which textures were bound
            // above.
            if (Render.Impl.IsMultiTexturingSupported())
            {
                DrawMultiTexturePlane(view3DControl);
            }
            else
            {
                DrawPlane(view3DControl);
            }
            Render.Impl.ResetRenderStates();
        }

        /// <summary>
        /// Strip order bottom-right, top-right, bottom-left, top-left gives the triangles (BR, TR,
        /// BL) and (TR, BL, TL). The texture coordinates stretch one copy of the texture over the
        /// quad, with U = 1 on the right and V = 1 at the top.
        /// </summary>
        private void DrawPlane(View3DControl view3DControl)
        {
            Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Render.Impl.TexCoord2(1.0f, 0.0f);
            Render.Impl.Vertex3(mBottomRight);
            Render.Impl.TexCoord2(1.0f, 1.0f);
            Render.Impl.Vertex3(mTopRight);
            Render.Impl.TexCoord2(0.0f, 0.0f);
            Render.Impl.Vertex3(mBottomLeft);
            Render.Impl.TexCoord2(0.0f, 1.0f);
            Render.Impl.Vertex3(mTopLeft);
            Render.Impl.EndPrimitive();
        }

        /// <summary>
        /// Texture coordinates are each corner's world X and Y times a fixed factor, so with the
        /// repeat wrapping set in Draw the textures tile in world space instead of stretching with
        /// the quad. The sub factor is the larger of the two, so the sub texture repeats over a
        /// shorter distance.
        /// </summary>
        private void DrawMultiTexturePlane(View3DControl view3DControl)
        {
            double mainTextureScaling = 6.7405430181455415e-06;
            double subTextureScaling = 0.0006393861892583121;

            Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Render.Impl.MultiTexCoord2(0, mBottomRight.X * mainTextureScaling, mBottomRight.Y * mainTextureScaling);
            Render.Impl.MultiTexCoord2(1, mBottomRight.X * subTextureScaling, mBottomRight.Y * subTextureScaling);
            Render.Impl.Vertex3(mBottomRight);
            Render.Impl.MultiTexCoord2(0, mTopRight.X * mainTextureScaling, mTopRight.Y * mainTextureScaling);
            Render.Impl.MultiTexCoord2(1, mTopRight.X * subTextureScaling, mTopRight.Y * subTextureScaling);
            Render.Impl.Vertex3(mTopRight);
            Render.Impl.MultiTexCoord2(0, mBottomLeft.X * mainTextureScaling, mBottomLeft.Y * mainTextureScaling);
            Render.Impl.MultiTexCoord2(1, mBottomLeft.X * subTextureScaling, mBottomLeft.Y * subTextureScaling);
            Render.Impl.Vertex3(mBottomLeft);
            Render.Impl.MultiTexCoord2(0, mTopLeft.X * mainTextureScaling, mTopLeft.Y * mainTextureScaling);
            Render.Impl.MultiTexCoord2(1, mTopLeft.X * subTextureScaling, mTopLeft.Y * subTextureScaling);
            Render.Impl.Vertex3(mTopLeft);
            Render.Impl.EndPrimitive();
        }
	}
}

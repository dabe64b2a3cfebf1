/*
 * Supplies the OpenGL form of the camera: an orthographic projection in OpenGL's layout, a change
 * to the live projection stack for screen-space overlays, and clip-space bounds of -1 to 1 on
 * every axis.
 */
using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Summary description for GLCamera.
	/// </summary>
	[Serializable]
	public class GLCamera: Camera
	{
        public GLCamera() : base(){}
        public GLCamera(Camera other): base(other){}

		/// <summary>
		/// The shorter viewport side spans 2*Scale units. For example, Scale 10 and AspectRatio 2
		/// give x -20..20 and y -10..10, and a 500-pixel-high viewport gives scalePerPixel 20/500 =
		/// 0.04. AspectRatio 0.5 stretches y to -20..20 and divides by ViewportSize.X instead.
		/// </summary>
		public override Matrix4 BuildProjectionMatrixOrtho(double znear, double zfar, out double scalePerPixel)
		{
			Matrix4 matrix = new Matrix4();
			double left   = 0;
			double right  = 0;
			double bottom = 0;
			double top    = 0;

			if (AspectRatio < 1)
			{
				left   = -Scale;
				right  =  Scale;
				bottom = -Scale / AspectRatio;
				top    =  Scale / AspectRatio;

				scalePerPixel = (2 * Scale) / (ViewportSize.X);
			}
			else
			{
				left   = -Scale * AspectRatio;
				right  =  Scale * AspectRatio;
				bottom = -Scale;
				top    =  Scale;

				scalePerPixel = (2 * Scale) / (ViewportSize.Y);
			}

			matrix.M11 = 2 / (right - left);
			matrix.M12 = 0;
			matrix.M13 = 0;
			matrix.M14 = 0;

			matrix.M21 = 0;
			matrix.M22 = 2 / (top - bottom);
			matrix.M23 = 0;
			matrix.M24 = 0;

			matrix.M31 = 0;
			matrix.M32 = 0;
			matrix.M33 = 2 / (znear - zfar);
			matrix.M34 = 0;

			matrix.M41 = -(right + left) / (right - left);
			matrix.M42 = -(top + bottom) / (top - bottom);
			matrix.M43 = -(zfar + znear) / (zfar - znear);
			matrix.M44 = 1;

			// The translation terms are written into the fourth row, and transposing moves them
			// into the fourth column.
			matrix.Transpose();

			return matrix;
		}

		public override void AdjustProjectionMatrixForScreenSpaceOverlay()
		{
			Render.Impl.SetMatrixStack(RenderConst.MatrixStack.Projection);

			// current gl proj matrix seems to be perspective, temp hack to modify scale and reposition to overlay on screen
			Vector3 scale  = new Vector3(1.0, 1.0, 0.001);
			Vector3 origin = new Vector3(0, 0, 0.9);
			Matrix4 createProjectionMatrix = Matrix4.ComposeMatrix(Matrix3.Identity, scale, origin);
			
			// Multiplies onto whatever projection is current, squashing depth to a thousandth and
			// shifting it by 0.9. The stack is then switched back to ModelView so that later model
			// transforms land there.
			Render.Impl.MultMatrix(createProjectionMatrix);

			Render.Impl.SetMatrixStack(RenderConst.MatrixStack.ModelView);
		}

		public override Vector3 GetClipSpaceMin()
		{
			return new Vector3(-1, -1, -1);
		}

		public override Vector3 GetClipSpaceMax()
		{
			return new Vector3(1, 1, 1);
		}
	}
}

using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// The parts of the camera that depend on the graphics API's clip space conventions.
	/// </summary>
	public abstract partial class Camera
	{
		public abstract Matrix4 BuildProjectionMatrixOrtho(double znear, double zfar, out double scalePerPixel);

		/// <summary>
		/// Squashes the current projection so that what is drawn next lies in front of the scene.
		/// </summary>
		public abstract void AdjustProjectionMatrixForScreenSpaceOverlay();

		/// <summary>
		/// Corners of the API's clip space (normalized device coordinates).
		/// </summary>
		public abstract Vector3 GetClipSpaceMin();
		public abstract Vector3 GetClipSpaceMax();
	}
}

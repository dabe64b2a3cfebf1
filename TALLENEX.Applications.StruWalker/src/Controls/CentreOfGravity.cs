using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A centre of gravity marker shown on a model, at a point in model coordinates.
	/// </summary>
	public class CentreOfGravity
	{
		public CentreOfGravity(Vector3 position)
		{
			Position = position;
		}

		public Vector3 Position { get; }
	}

	/// <summary>
	/// A weight in kilograms at a point, from which a weighted centre is worked out.
	/// </summary>
	public struct COG
	{
		public COG(double weight, Vector3 centre)
		{
			Weight = weight;
			Centre = centre;
		}

		public double Weight { get; }

		public Vector3 Centre { get; }
	}
}

using System;

using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Geometry.SolidModel
{
	/// <summary>
	/// Mathematical description of a 3-dimensional angular curve.
	/// </summary>
	[Serializable]
	public abstract class Curve
	{
		/// <summary>
		/// Implementations rewrite this curve's own data in place, so call Clone first when the
		/// original must stay unchanged.
		/// </summary>
		internal abstract void TransformGlobalToLocal(CoordinateSystem local);

		internal abstract void TransformLocalToGlobal(CoordinateSystem local);

		internal abstract void Transform(Matrix4 transform);

		/// <summary>
		/// Derived types return a copy, so in-place transforms on the result leave this curve as it
		/// was.
		/// </summary>
		internal abstract Curve Clone();

		/// <summary>
		/// Computes position vector of curve at specified parameter value.
		/// </summary>
		/// <param name="t">Parameter value where position is evaluated.</param>
		/// <returns>Position vector of curve</returns>
		public abstract Vector3 EvaluatePosition(double t);

		/// <summary>
		/// Computes normalized tangent vector of curve at specifed parameter value.
		/// </summary>
		/// <param name="t">Parameter value where tangent is evaluated.</param>
		/// <returns>Normalized tangent vector of curve.</returns>
		public abstract Vector3 EvaluateTangent(double t);

		/// <summary>
		/// Computes the curve parameter of a position nearest to a given point.
		/// </summary>
		/// <param name="pos">Point external to the curve.</param>
		/// <returns>Parameter on curve nearest to given point</returns>
		public abstract double NearParameter(Vector3 pos);

		/// <summary>
		/// Derived types supply all evaluation and projection; this base holds no state of its own.
		/// </summary>
		public Curve()
		{
		}
	}
}

using TALLENEX.Shared.Geometry.SolidModel;
using System;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  /// <summary>
  /// A line in three dimensional space, with an origin and a direction.
  /// </summary>
  [Serializable]
  public class Line : Curve
  {
    private Vector3 mPosition;
    private Vector3 mDirection;

    /// <summary>
    /// Initializes a new instance of the <see cref="Line"/> class from a position and direction.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="direction">The direction.</param>
    public Line(Vector3 position, Vector3 direction)
    {
      mPosition = position;
      mDirection = direction;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Line"/> class by copying the specified infinite line.
    /// </summary>
    /// <param name="right">The infinite line to copy.</param>
    public Line(Line right)
    {
      mPosition = right.mPosition;
      mDirection = right.mDirection;
    }

    /// <summary>
    /// Gets the origin of the line.
    /// </summary>
    /// <value>The origin of the line.</value>
    public Vector3 Position
    {
      get { return mPosition; }
    }

    /// <summary>
    /// Gets or sets the direction of the infinite line.
    /// </summary>
    /// <value>The direction.</value>
    public Vector3 Direction
    {
      get { return mDirection; }
      set { mDirection = value; }
    }

    internal override Curve Clone()
    {
      return new Line(this);
    }

    /// <summary>
    /// Transforms the origin and direction of the line to the given local coordinate system.
    /// </summary>
    /// <param name="local">The local.</param>
    internal override void TransformGlobalToLocal(CoordinateSystem local)
    {
      mPosition = local.PositionGlobalToLocal(mPosition);
      mDirection = local.VectorGlobalToLocal(mDirection);
    }

    /// <summary>
    /// Transforms the origin and direction of the line from the given local coordinate system to the global system.
    /// </summary>
    /// <param name="local">The local.</param>
    internal override void TransformLocalToGlobal(CoordinateSystem local)
    {
      mPosition = local.PositionLocalToGlobal(mPosition);
      mDirection = local.VectorLocalToGlobal(mDirection);
    }

    internal override void Transform(Matrix4 transform)
    {
      // The direction is moved as a point 1000 units out so that the matrix translation cancels
      // out and a scaled direction can be normalised again.
      Vector3 p1 = mPosition + 1e3 * mDirection;
      p1 = transform * p1;
      mPosition = transform * mPosition;
      mDirection = (p1 - mPosition).GetNormalizedCopy();
    }

    /// <summary>
    /// Evaluate the position of the line.
    /// </summary>
    /// <param name="t">The parameter.</param>
    public override Vector3 EvaluatePosition(double t)
    {
      return mPosition + t * mDirection;
    }

    /// <summary>
    /// Evaluate the tangent to this line.
    /// </summary>
    /// <param name="t">The parameter.</param>
    public override Vector3 EvaluateTangent(double t)
    {
      return mDirection;
    }

    /// <summary>
    /// Get the parameter of the nearest point on this line to the point.
    /// </summary>
    /// <param name="pos">The position.</param>
    public override double NearParameter(Vector3 pos)
    {
      // The result is a true distance along the line only when Direction has unit length.
      return (pos - mPosition) % mDirection;
    }
  }
}

using System;

namespace TALLENEX.Shared.Geometry.SolidModel {
  /// <summary>
  /// An Ellipse is a curve at the intersection of a cylinder and a plane not normal to the axis of the cylinder
  /// </summary>
  [Serializable]
  public class Ellipse : Curve {
    /// <summary>
    /// The step is pi/32, so a full turn takes 64 chords in GetLength.
    /// </summary>
    public const double LENGTH_FACET_ANGLE_RADIAN = 0.09817477042468103; // 5.625 degree

    private Vector3 mCentre;  // the centre point
    private Vector3 mMajorAxisDirection; // the direction of the major axis (unit vector)
    private Vector3 mMinorAxisDirection; // the direction of the minor axis (unit vector)
    private double mMajorRadius; // the radius along the major axis
    private double mMinorRadius; // the radius along the minor axis

    /// <summary>
    /// Creates a new Ellipse from a centre point, axis directions and radii
    /// </summary>
    public Ellipse(Vector3 centrePoint, Vector3 majorAxisDirection, double majorRadius,
                   Vector3 minorAxisDirection, double minorRadius) {
      mCentre = new Vector3(centrePoint);
      mMajorAxisDirection = majorAxisDirection;
      mMajorRadius = majorRadius;
      mMinorAxisDirection = minorAxisDirection;
      mMinorRadius = minorRadius;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    public Ellipse(Ellipse right) {
      mCentre = right.mCentre;
      mMajorAxisDirection = right.mMajorAxisDirection;
      mMajorRadius = right.mMajorRadius;
      mMinorAxisDirection = right.mMinorAxisDirection;
      mMinorRadius = right.mMinorRadius;
    }

    /// <summary>
    /// The ellipses centre point
    /// </summary>
    public Vector3 Centre {
      get { return mCentre; }
      set { mCentre = value; }
    }
    /// <summary>
    /// The ellipses normal
    /// </summary>
    public Vector3 Normal {
      // The operator * on two Vector3 values is used here as a cross product, so the normal
      // follows the right-hand rule from major to minor axis.
      get { return (mMajorAxisDirection * mMinorAxisDirection).GetNormalizedCopy(); }
    }

    /// <summary>
    /// The radius of the ellipse at 0 degrees
    /// </summary>
    public double MajorAxisRadius {
      get { return mMajorRadius; }
    }

    /// <summary>
    /// The radius of the ellipse at 90 degrees
    /// </summary>
    public double MinorAxisRadius {
      get { return mMinorRadius; }
    }

    /// <summary>
    /// The major axis of the ellipse
    /// </summary>
    public Vector3 MajorAxisDirection {
      get { return mMajorAxisDirection; }
    }

    /// <summary>
    /// The minor axis of the ellipse
    /// </summary>
    public Vector3 MinorAxisDirection {
      get { return mMinorAxisDirection; }
    }

    /// <summary>
    /// Makes a copy of this Ellipse object
    /// </summary>
    /// <returns>The copy</returns>
    internal override Curve Clone() {
      return new Ellipse(this);
    }

    /// <summary>
    /// Transforms the Ellipse from global to local coordinates.
    /// </summary>
    internal override void TransformGlobalToLocal(CoordinateSystem local) {
      mCentre = local.PositionGlobalToLocal(mCentre);
      mMajorAxisDirection = local.VectorGlobalToLocal(mMajorAxisDirection);
      mMinorAxisDirection = local.VectorGlobalToLocal(mMinorAxisDirection);
    }

    /// <summary>
    /// Transforms the Ellipse from local to global coordinates.
    /// </summary>
    internal override void TransformLocalToGlobal(CoordinateSystem local) {
      mCentre = local.PositionLocalToGlobal(mCentre);
      mMajorAxisDirection = local.VectorLocalToGlobal(mMajorAxisDirection);
      mMinorAxisDirection = local.VectorLocalToGlobal(mMinorAxisDirection);
    }

    /// <summary>
    /// Transforms the canonical figure using a transformation matrix.
    /// </summary>
    internal override void Transform(Matrix4 transform) {
      mCentre = transform * mCentre;
      Matrix3 rotation = transform.Matrix3;
      mMajorAxisDirection = rotation * mMajorAxisDirection;
      mMinorAxisDirection = rotation * mMinorAxisDirection;
    }

    /// <summary>
    /// Uses the parametric equations of the ellipse to evaluate a 3d positional point
    /// based on the parameter, in radians, provided.
    /// </summary>
    /// <param name="t">parameter</param>
    public override Vector3 EvaluatePosition(double t) {
      // Parameter t is in radians; t = 0 gives the end of the major axis and t = pi/2 the end of
      // the minor axis.
      return mCentre +
        mMajorRadius * Math.Cos(t) * mMajorAxisDirection +
        mMinorRadius * Math.Sin(t) * mMinorAxisDirection;
    }

    /// <summary>
    /// Uses the parametric equations of the ellipse to evaluate tangent
    /// based on the parameter, in radians, provided.
    /// </summary>
    /// <param name="t">parameter</param>
    public override Vector3 EvaluateTangent(double t) {
      // This is the derivative of EvaluatePosition. Magnitude is zero only when both radii are
      // zero, which would divide by zero.
      double xPart = -mMajorRadius * Math.Sin(t);
      double yPart = mMinorRadius * Math.Cos(t);
      double magnitude = Math.Sqrt(xPart * xPart + yPart * yPart);
      return (xPart / magnitude) * mMajorAxisDirection + (yPart / magnitude) * mMinorAxisDirection;
    }

    /// <summary>
    /// Gets the parameter and the value of the curve closest to an off-curve point.
    /// </summary>
    /// <param name="point">Off-curve point.</param>
    /// <returns>parameter in radians</returns>
    public override double NearParameter(Vector3 point) {
      // The operator % is used as a dot product here, projecting centre and point onto each axis.
      double p0 = mCentre % mMajorAxisDirection;
      double p1 = mCentre % mMinorAxisDirection;
      double r0 = point % mMajorAxisDirection;
      double r1 = point % mMinorAxisDirection;
      // The offsets are scaled by the opposite radius, so Atan2 receives sin and cos in proportion
      // to the parametric angle rather than the raw polar angle.
      double x = (r1 - p1) * MajorAxisRadius;
      double y = (r0 - p0) * MinorAxisRadius;
      double parameter = Math.Atan2(x, y);
      // Atan2 returns -pi..pi, and this shifts the result into 0..2pi.
      if (parameter < 0)  // really want 0..2PI
        parameter += 2 * Math.PI;

      // The value is returned in radians, as EvaluatePosition takes it.
      return parameter;
    }

    /// <summary>
    /// Sums chord lengths over steps of LENGTH_FACET_ANGLE_RADIAN. Parameters are in radians and
    /// the walk always runs forward from startParameter.
    /// </summary>
    public double GetLength(double startParameter, double endParameter) {
      double totalAngleDifference = Math.Abs(startParameter - endParameter);

      double calculatedLength = 0.0;
      double processedAngle = 0.0;

      // The chords in the loop stay within the span.
      while (processedAngle + LENGTH_FACET_ANGLE_RADIAN <= totalAngleDifference) {
        Vector3 start = EvaluatePosition(startParameter + processedAngle);
        Vector3 end = EvaluatePosition(startParameter + processedAngle + LENGTH_FACET_ANGLE_RADIAN);
        calculatedLength += (end - start).Length();
        processedAngle += LENGTH_FACET_ANGLE_RADIAN;
      }

      // When the span is an exact multiple of the step, no closing chord is added.
      if (processedAngle < totalAngleDifference) {
        Vector3 start = EvaluatePosition(startParameter + processedAngle);
        Vector3 end = EvaluatePosition(endParameter);
        calculatedLength += (end - start).Length();
      }
      return calculatedLength;
    }
  }
}

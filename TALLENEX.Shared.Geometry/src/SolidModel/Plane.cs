/*
 * Stores a plane as a normal and a signed distance: points p on it satisfy Normal % p + Distance =
 * 0, as DistanceToPoint computes. With a unit normal, -Distance * Normal is the point nearest the
 * origin. The transforms and the parameter mapping start from that point and derive Distance again
 * afterwards.
 */
using System;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  [Serializable]
  public class Plane : Surface
  {
    private Vector3 mNormal;
    private double mDistance;

    public Plane(double[] normal, double distance)
    {
      this.mNormal = new Vector3(normal);
      this.mDistance = distance;
    }

    public Plane(Vector3 normal, double distance)
    {
      this.mNormal = normal;
      this.mDistance = distance;
    }

    public Plane(Vector3 position, Vector3 normal)
    {
      this.mNormal = normal;
      // For example, a position of (0,0,5) with normal (0,0,1) gives distance -5.
      this.mDistance = -position % normal;
    }

    public Plane(Plane right)
    {
      this.mNormal = right.mNormal;
      this.mDistance = right.mDistance;
    }

    public Vector3 Normal
    {
      get { return this.mNormal; }
    }

    public double Distance
    {
      get { return this.mDistance; }
      set { this.mDistance = value; }
    }

    public Vector3 RefDirection
    {
      get
      {
        // Switches to the Y axis when X is nearly parallel to the normal (absolute dot above 0.9),
        // so that the normalized product does not collapse toward zero.
        Vector3 refDirection = Vector3.XAxis;
        if (Math.Abs(refDirection % this.mNormal) > 0.9)
        {
          refDirection = Vector3.YAxis;
        }
        return (this.mNormal * refDirection).GetNormalizedCopy();
      }
    }

    internal override Surface Clone()
    {
      return new Plane(this);
    }

    internal override void TransformGlobalToLocal(CoordinateSystem local)
    {
      // The point on the plane is moved into the new frame with the normal. Distance is then
      // recomputed from them.
      Vector3 linePointGlobal = -this.mDistance * this.mNormal;
      Vector3 linePointLocal = local.PositionGlobalToLocal(linePointGlobal);

      this.mNormal = local.VectorGlobalToLocal(this.mNormal);
      this.mDistance = -(linePointLocal % this.mNormal);
    }

    internal override void TransformLocalToGlobal(CoordinateSystem local)
    {
      Vector3 linePointLocal = -this.mDistance * this.mNormal;
      Vector3 linePointGlobal = local.PositionLocalToGlobal(linePointLocal);

      this.mNormal = local.VectorLocalToGlobal(this.mNormal);
      this.mDistance = -(linePointGlobal % this.mNormal);
    }

    internal override void Transform(Matrix4 transform)
    {
      Vector3 linePosition = -this.mDistance * this.mNormal;
      // Two points, 1000 units apart along the normal, are transformed. The normal is taken from
      // their normalized difference.
      Vector3 linePoint = linePosition + 1000 * this.mNormal;
      linePoint = transform * linePoint;
      linePosition = transform * linePosition;

      this.mNormal = (linePoint - linePosition).GetNormalizedCopy();
      this.mDistance = -linePosition % this.mNormal;
    }

    public override Vector3 EvaluatePosition(Vector2 uv)
    {
      Vector3 linePosition = -this.mDistance * this.mNormal;
      Vector3 refDirection = this.RefDirection;
      Vector3 tangent = (this.mNormal * refDirection).GetNormalizedCopy();

      // u runs along RefDirection and v along the second in-plane direction, starting from the
      // point nearest the origin.
      return linePosition + uv.X * refDirection + uv.Y * tangent;
    }

    public override Vector3 EvaluateNormal(Vector2 uv)
    {
      return this.mNormal;
    }

    public override Vector2 NearParameters(Vector3 pos)
    {
      Vector3 linePosition = -this.mDistance * this.mNormal;
      Vector3 refDirection = this.RefDirection;
      Vector3 tangent = (this.mNormal * refDirection).GetNormalizedCopy();

      Vector3 linePointToPos = pos - linePosition;
      // Inverts EvaluatePosition by projecting the offset from that point onto the two in-plane
      // directions.
      double x = linePointToPos % refDirection;
      double y = linePointToPos % tangent;

      return new Vector2(x, y);
    }

    public override void Reverse()
    {
      this.mNormal = -this.mNormal;
      // Negating both values keeps the same point set but flips the side that the normal faces.
      this.mDistance = -this.mDistance;
    }

    public bool GetIntersection(Ray ray, out Vector3 position, out double distance)
    {
      double planeNormalDotRayDir = this.mNormal % ray.Direction;

      // Only a zero, or extremely small, dot product between the normal and the ray direction is
      // treated as parallel and rejected.
      if (Math.Abs(planeNormalDotRayDir) * double.MaxValue > 1.0)
      {
        double distRayPointToPlane = this.DistanceToPoint(ray.Position);
        // For example, the plane z = 5 (normal (0,0,1), distance -5) and a ray from the origin
        // along +Z give a point distance of -5, a dot of 1, and a distance of 5.
        distance = -distRayPointToPlane / planeNormalDotRayDir;
        position = ray.GetPosition(distance);
        return true;
      }
      else
      {
        position = Vector3.Zero;
        distance = 0;
        return false;
      }
		}
		
    public double DistanceToPoint(Vector3 point)
    {
      // The distance is signed: positive on the side the normal faces, and zero on the plane.
      return Normal % point + Distance;
    }
	}
}

using TALLENEX.Shared.Geometry.SolidModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  /// <summary>
  /// Contains methods for finding intersections between lines, planes, vertices, and surfaces.
  /// </summary>
  public static class Intersect
  {
    /// <summary>
    /// The angular tolerance in radians.
    /// </summary>
    public static readonly double AngularTolerance = 1e-6;

    /// <summary>
    /// The distance tolerance used when calculating intersections.
    /// </summary>
    public static readonly double DistanceTolerance = 1e-3;

    /// <summary>
    /// A value approaching the accuracy of a double.
    /// </summary>
    public static readonly double TinyTolerance = 1e-20;

    /// <summary>
    /// Finds the intersection between a line and a plane.
    /// </summary>
    /// <param name="line">The line.</param>
    /// <param name="pln">The plane.</param>
    /// <returns>The intersection point or null if there is no intersection.</returns>
    public static Vector3? LinePlane(Line line, Plane pln)
    {
      // The plane is stored as Normal % x + Distance = 0, so t solves Normal % (Position + t
      // Direction) + Distance = 0.
      double nt = pln.Normal % line.Direction;
      // A direction nearly perpendicular to the normal lies parallel to the plane; dividing by nt
      // would blow up, so no point is returned.
      if (Math.Abs(nt) > AngularTolerance)
      {
        // Example: normal (0,0,1), distance -5, position (0,0,1), direction (0,0,1) gives nt 1 and
        // t 4, so the point is (0,0,5).
        double t = -(pln.Distance + pln.Normal % line.Position) / nt;
        return line.Position + t * line.Direction;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Find the intersection curve(s) between two surfaces.
    /// </summary>
    /// <param name="srf1">The first surface.</param>
    /// <param name="srf2">The second surface.</param>
    /// <returns>An array of intersection curves.</returns>
    internal static Curve[] SurfaceSurface(Surface srf1, Surface srf2)
    {
      // Only plane and cone pairings are handled; any other surface type throws
      // NotImplementedException.
      if (srf1 is Plane)
      {
        Plane p1 = srf1 as Plane;
        if (srf2 is Plane)
        {
          Plane p2 = srf2 as Plane;
          Line li = PlanePlane(p1, p2);
          // Parallel or coincident planes yield an empty array rather than null.
          if (li == null) return new Curve[] { };
          else return new Curve[] { li };
        }
        else if (srf2 is Cone)
        {
          Cone c1 = srf2 as Cone;
          return PlaneCone(p1, c1);
        }
        else throw new NotImplementedException();
      }
      else if (srf1 is Cone)
      {
        Cone c1 = srf1 as Cone;
        if (srf2 is Plane)
        {
          return PlaneCone(srf2 as Plane, c1);
        }
        else if (srf2 is Cone)
        {
          Cone c2 = srf2 as Cone;
          return ConeCone(c1, c2);
        }
        else throw new NotImplementedException();
      }
      else throw new NotImplementedException();
    }

    /// <summary>
    /// Find the line of intersection between two planes.
    /// </summary>
    /// <param name="pln1">The first plane.</param>
    /// <param name="pln2">The second plane.</param>
    /// <returns>The line of intersection.</returns>
    public static Line PlanePlane(Plane pln1, Plane pln2)
    {
      Line ln = null;
      // Here * is the cross product, which gives the direction shared by both planes.
      Vector3 v = pln1.Normal * pln2.Normal;
      // A squared length under 1e-10 means the normals are parallel, and the method returns null.
      if (v.LengthSquared() > 1e-10)
      {
        v = v.GetNormalizedCopy();

        // Pivoting on the largest component of the line direction keeps the 2x2 determinant away
        // from zero; that coordinate of the point is left at zero.
        int statePivot = 0;
        // select greatest vector component 
        if (System.Math.Abs(v[1]) > System.Math.Abs(v[statePivot])) statePivot = 1;
        if (System.Math.Abs(v[2]) > System.Math.Abs(v[statePivot])) statePivot = 2;
        Vector3 pos = Vector3.Zero;
        switch (statePivot)
        {
          case 0:
            double det = pln1.Normal[1] * pln2.Normal[2] - pln2.Normal[1] * pln1.Normal[2];
            // Cramer's rule solves the two plane equations in the other two coordinates with the
            // pivot coordinate fixed at zero.
            pos[1] = (pln2.Distance * pln1.Normal[2] - pln1.Distance * pln2.Normal[2]) / det;
            pos[2] = (pln1.Distance * pln2.Normal[1] - pln2.Distance * pln1.Normal[1]) / det;
            break;
          case 1:
            double det2 = pln1.Normal[2] * pln2.Normal[0] - pln2.Normal[2] * pln1.Normal[0];
            pos[0] = (pln1.Distance * pln2.Normal[2] - pln2.Distance * pln1.Normal[2]) / det2;
            pos[2] = (pln2.Distance * pln1.Normal[0] - pln1.Distance * pln2.Normal[0]) / det2;
            break;
          case 2:
            double det3 = pln1.Normal[0] * pln2.Normal[1] - pln2.Normal[0] * pln1.Normal[1];
            pos[0] = (pln2.Distance * pln1.Normal[1] - pln1.Distance * pln2.Normal[1]) / det3;
            pos[1] = (pln1.Distance * pln2.Normal[0] - pln2.Distance * pln1.Normal[0]) / det3;
            break;
        }
        ln = new Line(pos, v);
      }
      return ln;
    }


    /// <summary>
    /// Find the intersection curve(s) between a plane and a cone.
    /// </summary>
    /// <param name="pln">The plane.</param>
    /// <param name="cone">The cone.</param>
    /// <returns>An array of intersection curves.</returns>
    internal static Curve[] PlaneCone(Plane pln, Cone cone)
    {
      // all positive angle zero axis intersects should be circles or lines
      double t = pln.Normal % cone.Axis;

      // With the axis nearly parallel to the plane normal, the section is a circle centred where
      // the axis meets the plane.
      if (Math.Abs(t) > 1.0 - AngularTolerance)
      {
        Vector3? op = LinePlane(new Line(cone.Centre, cone.Axis), pln);
        if (op != null)
        {
          // The axial offset is divided by SinAngle and then scaled by CosAngle, so the radius
          // grows linearly along the axis from cone.Radius at Centre.
          double h = (op.Value - cone.Centre) % cone.Axis / cone.SinAngle;
          double r = cone.Radius + h * cone.CosAngle;
          // A radius at or below the distance tolerance means the plane passes near the apex, and
          // no curve is returned.
          if (r > DistanceTolerance)
          {
            Arc ac = new Arc(op.Value, pln.Normal, r);
            return new Curve[] { ac };
          }
          else
          {
            return new Curve[] { };
          }
        }
      }
      else if (Math.Abs(t) < AngularTolerance && cone.CosAngle < AngularTolerance)
      {
        // This branch covers a cylinder (CosAngle near zero) whose axis lies in the plane; only a
        // tangent touch is handled.
        Vector3 u = cone.RefDirection;
        Vector3 v = (cone.Axis * u).GetNormalizedCopy();
        double pd = cone.Centre % pln.Normal + pln.Distance;
        double ju = cone.Radius * u % pln.Normal;
        double jv = cone.Radius * v % pln.Normal;
        // det compares the cylinder's reach toward the plane with the plane's distance from the
        // axis; near zero means tangency along one ruling.
        double det = ju * ju + jv * jv - pd * pd;
        if (Math.Abs(det) < 1e-2)
        {
          double cv = -pd * jv / (ju * ju + jv * jv);
          // Dividing by ju assumes RefDirection is not perpendicular to the plane normal.
          double cu = -(jv * cv + pd) / ju;
          double pAngle = Math.Atan2(cv, cu);
          Line ln = new Line(cone.Centre + cone.Radius * (Math.Cos(pAngle) * u + Math.Sin(pAngle) * v), cone.Axis);
          return new Curve[] { ln };
        }
        else if (!(det > AngularTolerance))
        {
          return new Curve[] { };
        }
      }
      // Oblique planes, and cylinders cut along two rulings, fall through to this exception.
      throw new NotImplementedException("Plane Cone intersection not fully implemented");
    }

    /// <summary>
    /// Finds the intersection curve(s) with two cone surfaces.
    /// </summary>
    /// <param name="cone1">The first cone.</param>
    /// <param name="cone2">The second cone.</param>
    /// <returns>An array of intersection curves.</returns>
    internal static Curve[] ConeCone(Cone cone1, Cone cone2)
    {
      // Only coaxial cones are handled: the axes must be parallel and each centre must lie on the
      // other's axis.
      double t = cone1.Axis % cone2.Axis;
      // Select only the easy cases, axial cones with similar axes
      if (Math.Abs(t) > (1.0 - AngularTolerance) && PointOnLine(cone1.Centre, new Line(cone2.Centre, cone2.Axis)) && PointOnLine(cone2.Centre, new Line(cone1.Centre, cone1.Axis)))
      {
        // det compares the two radius slopes along the shared axis; equal slopes give parallel or
        // coincident surfaces and an empty result.
        double det = t * cone1.CosAngle * cone2.SinAngle - cone1.SinAngle * cone2.CosAngle;
        if (Math.Abs(det) > AngularTolerance)
        {
          // it is the parameter along cone1 where both radii are equal, giving a single circle.
          double it = ((cone1.Centre - cone2.Centre) % cone1.Axis * cone2.CosAngle + t * (cone2.Radius - cone1.Radius) * cone2.SinAngle) / det;
          Vector3 aCentre = cone1.Centre + it * cone1.SinAngle * cone1.Axis;
          double radius = cone1.Radius + it * cone1.CosAngle;
          Arc ac = new Arc(aCentre, cone1.Axis, radius);
          return new Curve[] { ac };
        }
        else return new Curve[] { };
      }
      throw new NotImplementedException("Cone Cone intersection not fully implemented");
    }

    /// <summary>
    /// Finds out if a point lies on a line.
    /// </summary>
    /// <param name="pnt">The point.</param>
    /// <param name="line">The line.</param>
    /// <returns>True if the point is on the line, false otherwise.</returns>
    internal static bool PointOnLine(Vector3 pnt, Line line)
    {
      // This projects onto the line and assumes Direction has unit length; otherwise lineParam is
      // scaled.
      double lineParam = (pnt - line.Position) % line.Direction;
      Vector3 ptDif = line.Position + lineParam * line.Direction - pnt;
      // Squared distances are compared so no square root is needed.
      return (ptDif % ptDif) < DistanceTolerance * DistanceTolerance;
    }

    /// <summary>
    /// Find the intersection of three planes, if one exists.
    /// </summary>
    /// <param name="pln1">The first plane.</param>
    /// <param name="pln2">The second plane.</param>
    /// <param name="pln3">The third plane.</param>
    /// <returns>A point if the three planes intersect.</returns>
    internal static Vector3? PlanePlanePlane(Plane pln1, Plane pln2, Plane pln3)
    {
      // The triple product is zero when any two normals are parallel, or all three share a
      // direction, and then null is returned.
      double det = pln1.Normal % (pln2.Normal * pln3.Normal);
      if (Math.Abs(det) > 1e-10)
      {
        // This is the standard closed form; * between vectors is the cross product.
        Vector3 inc = -(pln1.Distance * pln2.Normal * pln3.Normal + pln2.Distance * pln3.Normal * pln1.Normal + pln3.Distance * pln1.Normal * pln2.Normal) / det;
        return inc;
      }
      else return null;
    }

    /// <summary>
    /// Find the intersection of two lines.
    /// </summary>
    /// <param name="line1">The first line.</param>
    /// <param name="line2">The second line.</param>
    /// <returns>The intersection point or null if there is no intersection.</returns>
    public static Vector3? LineLine(Line line1, Line line2)
    {
      double t = line1.Direction % line2.Direction;
      // Nearly parallel lines give no point, even when they coincide.
      if (Math.Abs(t) < 1 - AngularTolerance)
      {
        Vector3 diff = line1.Position - line2.Position;
        double v1 = line1.Direction % diff;
        double v2 = line2.Direction % diff;
        // This formula for the closest points on each line assumes unit directions.
        double det = 1 - t * t;
        double p1 = (-v1 + v2 * t) / det;
        double p2 = (v2 - v1 * t) / det;
        Vector3 pnt1 = line1.Position + p1 * line1.Direction;
        Vector3 pnt2 = line2.Position + p2 * line2.Direction;
        Vector3 difPnt = pnt2 - pnt1;
        // Skew lines whose closest points are farther apart than DistanceTolerance return null.
        if ((difPnt % difPnt) < DistanceTolerance * DistanceTolerance)
        {
          // The midpoint of the two closest points is returned as the shared point.
          return 0.5 * (pnt1 + pnt2);
        }
        else return null;
      }
      else return null;
    }

    /// <summary>
    /// Find the intersection of a line and a cone.
    /// </summary>
    /// <param name="line">The line.</param>
    /// <param name="cone">The cone.</param>
    /// <returns>An array of from zero to two intersection points.</returns>
    public static Vector3[] LineCone(Line line, Cone cone)
    {
      // A near-zero CosAngle marks a cylinder, which is solved as a quadratic in the perpendicular
      // distance from the axis.
      if (Math.Abs(cone.CosAngle) < AngularTolerance)
      {
        // A line parallel to the cylinder axis gives a zero leading coefficient and falls through
        // to null.
        if (Math.Abs(line.Direction % cone.Axis) < 1 - AngularTolerance)
        {
          Vector3 v = line.Position - cone.Centre;
          double t = cone.Axis % line.Direction;
          double x = v % cone.Axis;
          double det = 1 - t * t;
          double b = 2 * (v % line.Direction - t * x);
          double c = v % v - cone.Radius * cone.Radius - x * x;
          double det2 = b * b - 4 * det * c;
          // A discriminant inside the squared tolerance is treated as tangency and gives one
          // point.
          if (Math.Abs(det2) < DistanceTolerance * DistanceTolerance)
          {
            Vector3[] points = new Vector3[] { line.Position + (-b / (2 * det)) * line.Direction };
            return points;
          }
          else if (det2 > 0)
          {
            Vector3[] points = new Vector3[2];
            double sqrt = Math.Sqrt(det2);
            double u = (-b + sqrt) / (2 * det);
            points[0] = line.Position + u * line.Direction;
            u = (-b - sqrt) / (2 * det);
            points[1] = line.Position + u * line.Direction;
            return points;
          }
        }
      }
      else
      {
        // This moves Centre back along the axis to the apex, where the radius is zero.
        Vector3 centre = cone.Centre - (cone.Radius * cone.SinAngle / cone.CosAngle) * cone.Axis;
        Vector3 vecStart = line.Position - centre;
        double axialComp = cone.Axis % line.Direction;
        double axialVecStatePivot = vecStart % cone.Axis;
        // The variable holds SinAngle and is squared in place on the next line.
        double sinAngleSq = cone.SinAngle;
        sinAngleSq *= sinAngleSq;
        double det = sinAngleSq - axialComp * axialComp;
        double b = 2 * (sinAngleSq * vecStart % line.Direction - axialComp * axialVecStatePivot);
        double c = sinAngleSq * vecStart % vecStart - axialVecStatePivot * axialVecStatePivot;
        double det2 = b * b - 4 * det * c;
        if (Math.Abs(det2) < DistanceTolerance * DistanceTolerance)
        {
          Vector3[] points = new Vector3[] { line.Position + (-b / (2 * det)) * line.Direction };
          return points;
        }
        else if (det2 > 0)
        {
          Vector3[] points = new Vector3[2];
          double sqrt = Math.Sqrt(det2);
          double u = (-b + sqrt) / (2 * det);
          points[0] = line.Position + u * line.Direction;
          u = (-b - sqrt) / (2 * det);
          points[1] = line.Position + u * line.Direction;
          return points;
        }
      }
      // A miss returns null, not an empty array.
      return null;
    }

    /// <summary>
    /// Find the intersection of an arc and a cone.
    /// </summary>
    /// <param name="arc">The arc.</param>
    /// <param name="cone">The cone.</param>
    /// <returns>An array of intersection points.</returns>
    public static Vector3[] ArcCone(Arc arc, Cone cone)
    {
      // Twelve 30 degree samples; two crossings inside one segment of the same sign are missed.
      const int nSegments = 12;
      if (Math.Abs(cone.CosAngle) < AngularTolerance)
      {
        Vector3 dif = arc.Centre - cone.Centre;
        double pdif = dif % cone.Axis;
        double tst = dif.LengthSquared() - pdif * pdif;
        Vector3 arcNormal = ((arc.EvaluatePosition(0) - arc.Centre) * (arc.EvaluatePosition(Math.PI / 2) - arc.Centre)).GetNormalizedCopy();
        bool arcSquareToAxis = Math.Abs(arcNormal % cone.Axis) > 1.0 - AngularTolerance;
        // circle too far from the cylinder
        if (tst > Math.Pow(cone.Radius + arc.Radius, 2)) return null;
        // circle too big and encompasses cone, or cone too big
        else if (cone.Radius > arc.Radius + System.Math.Sqrt(tst) || (arcSquareToAxis && arc.Radius > cone.Radius + System.Math.Sqrt(tst))) return null;
      }
      List<double> angles = new List<double>();
      List<double> distances = new List<double>();
      double dmin = double.MaxValue;
      double dmax = double.MinValue;
      // Both 0 and 2 pi are sampled, so the final sample repeats the first point.
      for (int i = 0; i <= nSegments; i++)
      {
        double ang = 2 * Math.PI * i / (double)nSegments;
        double d = Distance.PointToSurface(arc.EvaluatePosition(ang), cone);
        angles.Add(ang);
        distances.Add(d);
        dmin = System.Math.Min(d, dmin);
        dmax = System.Math.Max(d, dmax);
      }
      // When all distances lie on one side of the surface then no intersection
      if (dmin > DistanceTolerance || dmax < -DistanceTolerance) 
      {
        return null;
      }
      List<Vector3> points = new List<Vector3>();
      for (int i = 0; i < nSegments; i++)
      {
        if (Math.Abs(distances[i]) < DistanceTolerance)
        {
          Vector3 pnt = arc.EvaluatePosition(angles[i]);
          points.Add(pnt);
          continue;
        }
        int j = (i + 1) % (nSegments + 1);
        if (Math.Abs(distances[j]) > DistanceTolerance && distances[i] * distances[j] < 0)
        {
          double u1 = angles[i];
          double u2 = angles[j];
          double d1 = distances[i];
          double d2 = distances[i + 1];
          int count = 0;
          double uMax = 20;
          Vector3 pnt;
          double d = double.MaxValue;
          do
          {
            // Regula falsi: the next angle is where the line through the two bracketing samples
            // crosses zero.
            double u = (d2 * u1 - d1 * u2) / (d2 - d1);
            pnt = arc.EvaluatePosition(u);
            d = Distance.PointToSurface(pnt, cone);
            if (Math.Sign(d) == Math.Sign(d1))
            {
              d1 = d;
              u1 = u;
            }
            else
            {
              d2 = d;
              u2 = u;
            }
            count++;
          } while (Math.Abs(d) > DistanceTolerance && count < uMax);
          if (count < uMax)
          {
            points.Add(pnt);
          }
        }
      }
      // No crossings gives null rather than an empty array.
      if (points.Count > 0) return points.ToArray();
      return null;
    }
  }
}

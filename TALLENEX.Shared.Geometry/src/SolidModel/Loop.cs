using TALLENEX.Shared.Geometry.SolidModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  /// <summary>
  /// Defines a loop (any closed shape, typically a circle) within a parent face.
  /// </summary>
  [Serializable]
  public class Loop
  {
    /// <summary>
    /// The face the loop is a boundary of.
    /// </summary>
    private Face mParentFace;

    /// <summary>
    /// The list of coedges used by this loop.
    /// </summary>
    private List<Coedge> mCoedgeList = new List<Coedge>();

    /// <summary>
    /// Initializes a new instance of the <see cref="Loop"/> class.
    /// </summary>
    public Loop()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Loop"/> class with the specified coedges
    /// </summary>
    /// <param name="coedgeArray">The coedge array.</param>
    public Loop(params Coedge[] coedgeArray)
    {
      mCoedgeList.AddRange(coedgeArray);
      // Each passed coedge is reparented to this loop.
      mCoedgeList.ForEach(delegate (Coedge coedge) { coedge.ParentLoop = this; });
    }

    #region Properties

    /// <summary>
    /// The face the loop is a boundary of.
    /// </summary>
    public Face ParentFace
    {
      get { return mParentFace; }
      internal set { mParentFace = value; }
    }

    /// <summary>
    /// Gets the edges of this loop.
    /// </summary>
    /// <value>The coedge list.</value>
    public List<Coedge> CoedgeList
    {
      get { return mCoedgeList; }
      set { mCoedgeList = value; }
    }
    #endregion

    /// <summary>
    /// Adds a coedge to the loop.
    /// </summary>
    /// <param name="edge">The edge.</param>
    /// <param name="direction">The direction.</param>
    /// <returns>The new coedge.</returns>
    public Coedge AddCoedge(Edge edge, Coedge.Direction direction)
    {
      Coedge coedge = new Coedge(this, edge, direction);
      mCoedgeList.Add(coedge);
      return coedge;
    }

    /// <summary>
    /// Unlike the overload above, this does not set the coedge's ParentLoop.
    /// </summary>
    public void AddCoedge(Coedge coedge)
    {
      mCoedgeList.Add(coedge);
    }

    /// <summary>
    /// Inserts a coedge in front of the index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="edge">The edge.</param>
    /// <param name="direction">The direction.</param>
    /// <returns>The new coedge.</returns>
    public Coedge InsertCoedge(int index, Edge edge, Coedge.Direction direction)
    {
      Coedge coedge = new Coedge(this, edge, direction);
      mCoedgeList.Insert(index, coedge);
      return coedge;
    }

    /// <summary>
    /// Compacts the memory usage of the underlying collections.
    /// </summary>
    public void CompactMemoryUsage()
    {
      mCoedgeList.TrimExcess();
      mCoedgeList.ForEach(delegate (Coedge x) { x.StartVertex.CompactMemoryUsage(); });
      mCoedgeList.ForEach(delegate (Coedge x) { x.EndVertex.CompactMemoryUsage(); });
    }

    /// <summary>
    /// Reverses the orientation of the loop.
    /// </summary>
    public void Reverse()
    {
      // Reversing the list order and flipping every coedge keeps the loop's start-to-end chaining.
      mCoedgeList.Reverse();

      foreach (Coedge ce in mCoedgeList)
      {
        if (ce.Orientation == Coedge.Direction.Forward)
        {
          ce.Orientation = Coedge.Direction.Reversed;
          // The edge's forward and reversed coedge slots are swapped so they stay in step with the
          // new orientation.
          if (ce.Edge.ForwardCoedge == ce)
          {
            ce.Edge.ForwardCoedge = ce.Edge.ReversedCoedge;
            ce.Edge.ReversedCoedge = ce;
          }
        }
        else
        {
          ce.Orientation = Coedge.Direction.Forward;
          if (ce.Edge.ReversedCoedge == ce)
          {
            ce.Edge.ReversedCoedge = ce.Edge.ForwardCoedge;
            ce.Edge.ForwardCoedge = ce;
          }
        }
      }
    }

    /// <summary>
    /// Gets the surface area of the loop.
    /// </summary>
    /// <returns>The surface area of the loop.</returns>
    public double GetArea()
    {
      // Only calculate for loops that are flat
      if (mParentFace != null && mParentFace.Surface is Plane)
      {
        double area = 0;
        Plane pln = (Plane)mParentFace.Surface;
        // Rotating the plane normal onto Z lets the shoelace formula work on X and Y alone.
        Quaternion quat = pln.Normal.GetRotationTo(Vector3.ZAxis);
        foreach (Coedge ce in mCoedgeList)
        {
          Vector3 v1 = ce.StartVertex.Position;
          Vector3 v2 = ce.EndVertex.Position;
          v1 = quat * v1;
          v2 = quat * v2;
          // Shoelace term: for (0,0)-(2,0)-(2,1)-(0,1) the terms sum to 2, the rectangle area.
          area += (v1.X * v2.Y - v2.X * v1.Y) / 2;
          //Not calculating correct area for curves case
          //Ideally need to find ineresection of edge surface and xy plane
          //To form linear and curved areas to sum
          //Approximate area value provided here 
          if (ce.Edge != null && ce.Edge.Curve is Arc)
          {
            // pos picks the sweep sense from the arc normal against the plane normal, and flips
            // again for reversed coedges.
            bool pos = true;           
            Arc arc = ((Arc)ce.Edge.Curve);
            Vector3 arcC = quat * arc.Centre;
            Vector3 a1 = (v1 - arcC);
            Vector3 a2 = (v2 - arcC);
            double b1 = Math.Atan2(a1.Y, a1.X);
            double a12 = Math.Atan2(a2.Y, a2.X) - b1;
            //By convention, we define the angular direction — positive or negative — 
            //relative to the normal vector of the arc. In fact, the arc — like all three-dimensional curves — 
            //does not have a true normal vector. Instead, any plane curve’s normal vector is really the normal 
            //of the underlying plane.
            if (pln.Normal % arc.Normal < 0) { pos = !pos; }
            //Also note that a single arc alone is unable to disambiguate between the positive and complementary negative 
            //angular displacements of 90° and 270°, called quadrants.
            if (ce.Orientation == Coedge.Direction.Reversed) { pos = !pos; }
            // A zero sweep is taken as a full turn in the chosen sense.
            if (pos && a12 < 1e-6) a12 += 2 * Math.PI;
            else if (!pos && a12 > -1e-6) a12 -= 2 * Math.PI;
            //Arc area definition http://www.mathopenref.com/arcsegment.html
            double arcArea = Math.PI * arc.Radius * arc.Radius * a12/(Math.PI*2); //pie slice
            //Reduce by triangle area created by x10,y10 - x20,y20, where x10 is mid angle between
            // the two intersections with the closing straight line provided by the polygon already being summed
            double angleAdjust = a12 / 2;
            double trix = arc.Radius * Math.Cos(angleAdjust);
            // This gives r^2 sin(a/2) cos(a/2), the triangle between the chord and the centre; a
            // semicircle yields pi r^2/2 with no triangle.
            double tria = arc.Radius * Math.Sin(angleAdjust) * trix;
            double arcSegArea = arcArea - tria; //arc segment smaller than pie slice
            area += arcSegArea;
          }
        }

        return area;
      }
      else
      {
        // Non-planar faces, or loops with no parent face, report zero area.
        return 0;
      }
    }

    /// <summary>
    /// Intersect a ray with the loop and determine whether the ray is on the loop boundary, on the loop face, or not on the face.
    /// </summary>
    /// <param name="point">The point to test.</param>
    /// <param name="tolerance">The distance tolerance from the plane of the loop.</param>
    /// <returns>A flag specifying where the point is with respect to the loop's surface.</returns>
    public Face.PointOnFaceState IsInLoop(Vector3 point, double tolerance)
    {
      Face.PointOnFaceState state = Face.PointOnFaceState.NotOnFace;
      if (this.mParentFace.Surface is Plane)
      {
        Plane plane = this.mParentFace.Surface as Plane;
        // This is the signed distance from the plane; the point is then dropped onto the plane.
        double dist = point % plane.Normal + plane.Distance;
        if (System.Math.Abs(dist) < tolerance)
        {
          point -= dist * plane.Normal;
          double ang = 0;
          var facets = this.GetLoopFacets();

          for (int i = 0; i < facets.Count; i++)
          {
            // Each facet vertex pairs with the one before it, wrapping from the first back to the
            // last.
            int iPrev = (i - 1) >= 0 ? (i - 1) : facets.Count - 1;
            Vector3 v1 = facets[iPrev];
            Vector3 v2 = facets[i];
            var ang2 = (v1 - point).AngleWithVector(v2 - point, plane.Normal);
            ang += ang2;
            // A 180 degree angle puts the point on the segment between the two vertices.
            if (Math.Abs(ang2 - 180) < 1e-3)
            {
              state = Face.PointOnFaceState.OnBoundary;
              break;
            }
          }
          // The angles are summed in degrees; a total near zero means outside, and near 360 means
          // the loop winds round the point.
          if (state != Face.PointOnFaceState.OnBoundary && Math.Abs(ang) > 1e-3)
          {
            state = Face.PointOnFaceState.OnFace;
          }
        }
      }
      return state;
    }

    /// <summary>
    /// Gets the surface loop.
    /// </summary>
    /// <returns>The loop in the parameter space of the surface.</returns>
    public List<Vector2> GetSurfaceLoop()
    {
      List<Vector2> loop = new List<Vector2>();
      if (mParentFace.Surface is Cone)
      {
        Cone cone = mParentFace.Surface as Cone;

        foreach (Coedge coedge in mCoedgeList)
        {
          Vector2 v1 = cone.NearParameters(coedge.StartVertex.Position);
          Vector2 v2 = cone.NearParameters(coedge.EndVertex.Position);
          if (coedge.Edge.Curve is Arc)
          {
            if (((coedge.Edge.Curve as Arc).Normal % cone.Axis > 0) == (coedge.Orientation == Coedge.Direction.Forward))
            {
              // Angles are unwrapped so the sweep of each arc follows its orientation about the
              // axis.
              if (v2.X <= v1.X) v2.X += 2 * Math.PI;
            }
            else
            {
              if (v2.X >= v1.X) v2.X -= 2 * Math.PI;
            }
          }
          // Each point is shifted to continue from the previous end, so the parameter loop stays
          // continuous across the seam.
          if (loop.Count > 0 && v1.X != loop.Last().X)
          {
            v2 = v2 + loop.Last() - v1;
          }
          loop.Add(v2);
        }
      }
      return loop;
    }

    /// <summary>
    /// Gets a list of vectors which describe the edge of the loop.
    /// </summary>
    /// <returns>The points along the edge of the loop.</returns>
    public List<Vector3> GetLoopFacets()
    {
      bool linearLoop = true;
      foreach (Coedge coedge in mCoedgeList)
      {
        // Any curve other than a line switches to sampled facets.
        if (!(coedge.Edge.Curve is Line)) linearLoop = false;
      }
      if (linearLoop)
      {
        Vector3[] v1 = new Vector3[mCoedgeList.Count];
        for (int i = 0; i < mCoedgeList.Count; i++)
        {
          v1[i] = mCoedgeList[i].StartVertex.Position;
        }
        return new List<Vector3>(v1);
      }
      else
      {
        List<Vector3> v1 = new List<Vector3>();
        foreach (Coedge coedge in mCoedgeList)
        {
          v1.AddRange(coedge.GetPiecewiseLinearCurve(15));
          // The last sample of each coedge is removed because it repeats the start of the next
          // one.
          v1.RemoveAt(v1.Count - 1);
        }
        return v1;
      }
    }
  }
}

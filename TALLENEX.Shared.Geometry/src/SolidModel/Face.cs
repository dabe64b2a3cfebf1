/*
 * Holds a surface and its bounding loops, with the loop at index 0 taken as the outer loop.
 * Point-in-face tests delegate to Loop.IsInLoop for plane faces and, for cone faces, map the point
 * into the cone's parameter space and run a winding-angle test there. Clone, Transform and
 * TransformLocalToGlobal collect the face's vertices and edges through Distinct, so shared
 * topology is copied or moved once. Loops added through the constructor or AddLoop get their
 * ParentFace set to this face.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel {
  /// <summary>
  /// A face is a 2 dimensional entity (surface). It consists
  /// of a single surface with a possible set of bounding loops.
  /// </summary>
  [Serializable]
  public class Face {
    #region Private Data

    private Shell mParentShell;

    private Surface mSurface;
    private List<Loop> mLoopList = new List<Loop>();
    #endregion
    #region Constructors
    public Face(Surface surface) {
      mSurface = surface;
    }

    public Face(Surface surface, params Loop[] loopArray) {
      mSurface = surface;
      mLoopList.AddRange(loopArray);
      // Links each loop back to this face, the same link AddLoop makes.
      mLoopList.ForEach(delegate(Loop loop) { loop.ParentFace = this; });
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the parent shell.
    /// </summary>
    public Shell ParentShell {
      get { return mParentShell; }
      set { mParentShell = value; }
    }

    /// <summary>
    /// Gets the parent body.
    /// </summary>
    public BrepSolid ParentSolid {
      get {
        // Needs ParentShell and its ParentLump to be set; a detached face, such as one made by
        // Clone, has no parent shell here.
        return mParentShell.ParentLump.ParentSolid;
      }
    }

    /// <summary>
    /// Gets the loop list.
    /// </summary>
    public List<Loop> LoopList {
      get { return mLoopList; }
    }

    /// <summary>
    /// return the Surface that this face lies on.
    /// </summary>
    /// <value>The Surface</value>
    public Surface Surface {
      get { return mSurface; }
      set { mSurface = value; }
    }

    /// <summary>
    /// Returns true if surface is not plane.
    /// </summary>
    public bool HasCurvedSurface {
      get {
        return !(mSurface is Plane);
      }
    }


    /// <summary>
    /// Gets the edge list for the face.
    /// </summary>
    public IEnumerable<Edge> EdgeList {
      get {
        // An edge appears once per coedge that uses it, so it can repeat; callers that must touch
        // each edge once apply Distinct.
        return from loop in mLoopList
               from coedge in loop.CoedgeList
               select coedge.Edge;
      }
    }

    /// <summary>
    /// Gets the vertex list for the face.
    /// </summary>
    public IEnumerable<Vertex> VertexList {
      get {
        return (from loop in LoopList
                from coedge in loop.CoedgeList
                from vertex in new Vertex[] { coedge.StartVertex, coedge.EndVertex }
                select vertex).Distinct();
      }
    }

    #endregion
    #region Public Methods
    public enum PointOnFaceState { NotOnFace, OnFace, OnBoundary };

    public bool PointWithinOuterLoop(Vector3 point) {
      return PointWithinOuterLoop(point, 0.001);
    }

    public bool PointWithinOuterLoop(Vector3 point, double tolerance) {
      // Plane faces test only the outer loop, so a point inside a hole still counts; plane faces
      // with no loops and surfaces other than Plane or Cone give false.
      if (mSurface is Plane) {
        if (mLoopList.Count > 0)
          return (mLoopList[0].IsInLoop(point, tolerance) != PointOnFaceState.NotOnFace);
      } else if (mSurface is Cone) {
        return (PointInConeFaceOuterLoops(point, tolerance) != PointOnFaceState.NotOnFace);
      }
      return false;
    }

    public PointOnFaceState PointInPlaneFaceCheckInnerLoops(Vector3 point) {
      PointOnFaceState ret = PointOnFaceState.NotOnFace;
      if (mLoopList.Count > 0)
        ret = mLoopList[0].IsInLoop(point, 0.001);
      // Inner loops are only checked for plane faces; a point inside or on the boundary of any
      // inner loop is in a hole and so is not on the face.
      if (ret != PointOnFaceState.NotOnFace && mSurface is Plane && mLoopList.Count > 1) {
        // do this if the surface is plane and there is more than one loop(i.e. has inner loops too)
        for (int i = 1; i < mLoopList.Count; i++) {
          if (mLoopList[i].IsInLoop(point, 0.001) != PointOnFaceState.NotOnFace) {
            ret = PointOnFaceState.NotOnFace;
            break;
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// The normal of the outer loop.
    /// </summary>
    public Vector3 CalculateNormal() {
      return CalculateNormal(0);
    }

    public Vector3 CalculateNormal(int loopIndex) {
      // An index past the last loop gives Vector3.Zero instead of throwing.
      if (mLoopList != null && mLoopList.Count > loopIndex) {
        return CalculateNormal(mLoopList[loopIndex]);
      }
      return Vector3.Zero;
    }

    /// <summary>
    /// Calculates the normal of the face.
    /// </summary>
    /// <param name="loop">The loop to use to derive normal.</param>
    /// <returns>The normal</returns>
    public Vector3 CalculateNormal(Loop loop) {
      double[] normalvector;
      normalvector = new double[3];
      List<Vertex> vertexlist;

      if (loop != null) {
        // Takes the loop's distinct vertices, in the order they are enumerated, as a polygon for
        // Newell's method; the loop needs at least one coedge, as the closing term indexes the
        // last vertex.
        vertexlist = ((from coedge in loop.CoedgeList
                       from vertex in new Vertex[] { coedge.StartVertex, coedge.EndVertex }
                       select vertex).Distinct()).ToList();
        for (int i = 0; i < vertexlist.Count - 1; i++) {
          normalvector[0] = normalvector[0] + ((vertexlist[i].Position.Y - vertexlist[i + 1].Position.Y)
            * (vertexlist[i].Position.Z + vertexlist[i + 1].Position.Z));
          normalvector[1] = normalvector[1] + ((vertexlist[i].Position.Z - vertexlist[i + 1].Position.Z)
            * (vertexlist[i].Position.X + vertexlist[i + 1].Position.X));
          normalvector[2] = normalvector[2] + ((vertexlist[i].Position.X - vertexlist[i + 1].Position.X)
            * (vertexlist[i].Position.Y + vertexlist[i + 1].Position.Y));
        }
        // Closing term from the last vertex back to the first. For the unit square
        // (0,0,0),(1,0,0),(1,1,0),(0,1,0) the Z sums are 0, 0, 2 and then 0 here, giving (0,0,2),
        // normalized to (0,0,1): anticlockwise order points the normal along +Z.
        normalvector[0] = normalvector[0] + ((vertexlist[vertexlist.Count - 1].Position.Y - vertexlist[0].Position.Y)
         * (vertexlist[vertexlist.Count - 1].Position.Z + vertexlist[0].Position.Z));
        normalvector[1] = normalvector[1] + ((vertexlist[vertexlist.Count - 1].Position.Z - vertexlist[0].Position.Z)
         * (vertexlist[vertexlist.Count - 1].Position.X + vertexlist[0].Position.X));
        normalvector[2] = normalvector[2] + ((vertexlist[vertexlist.Count - 1].Position.X - vertexlist[0].Position.X)
         * (vertexlist[vertexlist.Count - 1].Position.Y + vertexlist[0].Position.Y));
        Vector3 vec = new Vector3(normalvector);
        vec.Normalize();
        return vec;
      } else {
        return Vector3.Zero;
      }
    }

    public void AddLoop(Loop loop) {
      loop.ParentFace = this;
      mLoopList.Add(loop);
    }

    public Loop AddLoop() {
      Loop loop = new Loop();
      AddLoop(loop);
      return loop;
    }

    /// <summary>
    /// Makes a copy of this face.
    /// </summary>
    /// <returns>The copy.</returns>
    public Face Clone() {
      Dictionary<Edge, Edge> edgeMap = new Dictionary<Edge, Edge>();
      Dictionary<Vertex, Vertex> vertexMap = new Dictionary<Vertex, Vertex>();

      // clone vertices locally
      foreach (Vertex v in VertexList) {
        // The new Edge constructor below registers each copied edge with these copied vertices.
        Vertex newV = new Vertex(v.Position, v.EdgeList.Count);
        vertexMap.Add(v, newV);
      }

      // clone the edges locally
      foreach (Edge e in EdgeList.Distinct()) {
        Edge newE = new Edge(vertexMap[e.StartVertex], vertexMap[e.EndVertex], e.Curve.Clone());
        edgeMap.Add(e, newE);
      }


      // clone the face.
      Face face = new Face(mSurface.Clone());
      foreach (Loop loop in this.LoopList) {
        Loop newLoop = face.AddLoop();
        foreach (Coedge c in loop.CoedgeList) {
          // Orientation is carried over, so each new coedge runs along its copied edge in the same
          // direction as the original.
          newLoop.AddCoedge(edgeMap[c.Edge], c.Orientation);
        }
      }


      return face;
    }

    public void RemoveLoops(int index, int count) {
      mLoopList.RemoveRange(index, count);
    }

    public void RemoveLoops(Predicate<Loop> match) {
      mLoopList.RemoveAll(match);
    }

    /// <summary>
    /// Reverses the surface and every loop together.
    /// </summary>
    internal void Reverse() {
      this.mSurface.Reverse();
      foreach (Loop loop in mLoopList) {
        loop.Reverse();
      }
    }

    public void CompactMemoryUsage() {
      // Trims the list's spare capacity, then asks each loop to do the same.
      mLoopList.TrimExcess();
      mLoopList.ForEach(delegate(Loop x) {
        x.CompactMemoryUsage();
      });
    }

    public PointOnFaceState PointInConeFaceOuterLoops(Vector3 point, double tolerance) {
      PointOnFaceState state = PointOnFaceState.NotOnFace;
      if (mSurface is Cone) {
        Cone cone = (mSurface as Cone);
        // pt is the point's cone parameters with Z set to 0, so the winding test below works in
        // the flat parameter plane.
        Vector3 pt = new Vector3(cone.NearParameters(point), 0.0);
        List<List<Vector2>> surfaceLoops = new List<List<Vector2>>();
        // Two loops of one coedge each: the coedges' start vertices give the two end heights, and
        // the face becomes the rectangle from u = 0 to 2π between them. For start heights 1 and 3
        // the loop is (0,3),(0,1),(2π,1),(2π,3).
        if (mLoopList.Count == 2 && mLoopList[0].CoedgeList.Count == 1 && mLoopList[1].CoedgeList.Count == 1) {
          // an empty cone with top closed with a disc and bottom closed with a disc
          double start = cone.NearParameters(mLoopList[0].CoedgeList[0].StartVertex.Position).Y;
          double end = cone.NearParameters(mLoopList[1].CoedgeList[0].StartVertex.Position).Y;
          double sminy = Math.Min(start, end);
          double smaxy = Math.Max(start, end);
          List<Vector2> loop = new List<Vector2>();
          surfaceLoops.Add(loop);
          loop.Add(new Vector2(0, smaxy));
          loop.Add(new Vector2(0, sminy));
          loop.Add(new Vector2(2 * Math.PI, sminy));
          loop.Add(new Vector2(2 * Math.PI, smaxy));
        } else {
          foreach (Loop l in mLoopList) {
            surfaceLoops.Add(l.GetSurfaceLoop());
          }
        }
        // Only a single parameter loop is tested; with two or more the state stays NotOnFace.
        if (surfaceLoops.Count == 1) {
          // does check for outer loops only and assumes there is only one
          List<Vector2> loop = surfaceLoops[0];
          double totalAngle = 0.0;
          for (int i = 0; i < loop.Count; ++i) {
            int prev = i - 1 >= 0 ? i - 1 : loop.Count - 1;
            Vector3 val = new Vector3(loop[i], 0.0);
            // Signed angle, in degrees, swept from the previous corner to this one as seen from
            // pt.
            double angle = (new Vector3(loop[prev], 0.0) - pt).AngleWithVector(val - pt, Vector3.ZAxis);
            totalAngle += angle;
            // An angle of 180 means pt lies between the two corners, on that side of the loop.
            if (Math.Abs(angle - 180.0) < 1.0e-3) {
              state = PointOnFaceState.OnBoundary;
              break;
            }
          }
          // A point inside sums to about ±360, one outside to about 0. For pt at the centre of a
          // rectangle each of the four corners adds 90, giving 360 and OnFace.
          if (state == PointOnFaceState.NotOnFace && Math.Abs(totalAngle) > 1.0e-3) {
            // "totalAngle" should be either -360 or +360 when the point is inside the loop
            state = PointOnFaceState.OnFace;
          }
        }
      }
      return state;
    }

    public void TransformLocalToGlobal(CoordinateSystem local) {
      // Distinct moves a vertex shared by several coedges once instead of once per use.
      foreach (Vertex v in (from loop in LoopList
                            from coedge in loop.CoedgeList
                            from vertex in new Vertex[] { coedge.StartVertex, coedge.EndVertex }
                            select vertex).Distinct()) {
        v.TransformLocalToGlobal(local);
      }
      foreach (Edge e in EdgeList.Distinct()) {
        e.Curve.TransformLocalToGlobal(local);
      }
      this.Surface.TransformLocalToGlobal(local);
    }

    public void Transform(Matrix4 transform) {
      Matrix3 rotation;
      Vector3 translation, scale;
      transform.DecomposeMatrix(out rotation, out scale, out translation);
      // A matrix that decomposes to unit scale goes through the rotation-and-translation
      // CoordinateSystem path; any scaling applies the full matrix to vertices, curves and
      // surface.
      if (scale == Vector3.One) {
        CoordinateSystem cs = new CoordinateSystem(rotation, translation);
        TransformLocalToGlobal(cs);
      } else {
        foreach (Vertex v in (from loop in LoopList
                              from coedge in loop.CoedgeList
                              from vertex in new Vertex[] { coedge.StartVertex, coedge.EndVertex }
                              select vertex).Distinct()) {
          v.Transform(transform);
        }
        foreach (Edge e in EdgeList.Distinct()) {
          e.Curve.Transform(transform);
        }
        this.Surface.Transform(transform);
      }
    }

    public double GetArea() {
      // The area is the plain sum of each loop's GetArea.
      return mLoopList.Sum(x => x.GetArea());
    }

    public Box GetBoundingBox() {
      Box bbox = new Box();
      foreach (Loop l in mLoopList) {
        // For plane faces only the outer loop is read, since inner loops lie inside it; faces on
        // other surfaces use every loop.
        if (mSurface is Plane && mLoopList.IndexOf(l) > 0) break; // plane faces are the only ones that can have inner loops
        foreach (Coedge c in l.CoedgeList) {
          // Each edge box covers its end vertices plus any extremes of an arc or ellipse between
          // them.
          Box ebbox = c.Edge.GetBoundingBox();
          bbox.Expand(ebbox);
        }
      }
      return bbox;
    }
    #endregion
  }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  /// <summary>
  /// A boundary-represented solid: a list of lumps, each made of shells of faces.
  /// </summary>
  public class BrepSolid : ISolid
  {
    /// <summary>
    /// What has been done to the solid after it was built.
    /// </summary>
    [Flags]
    public enum ConditioningState
    {
      None = 0,
      /// <summary>
      /// Every edge has been joined to the coedges on both of its sides.
      /// </summary>
      Stitched = 1,
    }

    private List<Lump> mLumpList = new List<Lump>();

    public BrepSolid()
    {
    }

    public BrepSolid(Lump lump)
    {
      this.AddLump(lump);
    }

    public ConditioningState Conditioning { get; set; }

    public ReadOnlyCollection<Lump> LumpList
    {
      get { return mLumpList.AsReadOnly(); }
    }

    public IEnumerable<Face> FaceList
    {
      get { return mLumpList.SelectMany(x => x.FaceList); }
    }

    public IEnumerable<Edge> EdgeList
    {
      get { return mLumpList.SelectMany(x => x.EdgeList); }
    }

    public IEnumerable<Vertex> VertexList
    {
      get { return mLumpList.SelectMany(x => x.VertexList); }
    }

    /// <summary>
    /// True when every edge is used by one coedge in each direction, so the faces enclose a
    /// volume with no gap.
    /// </summary>
    public bool IsClosed
    {
      get { return EdgeList.All(x => x.ForwardCoedge != null && x.ReversedCoedge != null); }
    }

    public void AddLump(Lump lump)
    {
      lump.ParentSolid = this;
      mLumpList.Add(lump);
    }

    /// <summary>
    /// Adds the face to the first lump, creating a lump if there is none.
    /// </summary>
    public void AddFace(Face face)
    {
      Lump lump = mLumpList.FirstOrDefault();
      if (lump == null)
      {
        lump = new Lump();
        this.AddLump(lump);
      }
      lump.AddFace(face);
    }

    /// <summary>
    /// Moves all lumps of the other solid into this one, leaving the other solid empty.
    /// </summary>
    public void MoveLumps(BrepSolid other)
    {
      foreach (Lump lump in other.mLumpList)
      {
        this.AddLump(lump);
      }
      other.mLumpList.Clear();
    }

    public BrepSolid Clone()
    {
      BrepSolid solid = new BrepSolid();
      foreach (Lump lump in mLumpList)
      {
        solid.AddLump(lump.Clone());
      }
      solid.Conditioning = this.Conditioning;
      return solid;
    }

    public void CompactMemoryUsage()
    {
      mLumpList.TrimExcess();
      mLumpList.ForEach(x => x.CompactMemoryUsage());
    }

    public void Transform(Matrix4 transform)
    {
      mLumpList.ForEach(x => x.Transform(transform));
    }

    public void TransformGlobalToLocal(CoordinateSystem local)
    {
      mLumpList.ForEach(x => x.TransformGlobalToLocal(local));
    }

    public void TransformLocalToGlobal(CoordinateSystem local)
    {
      mLumpList.ForEach(x => x.TransformLocalToGlobal(local));
    }

    public Box GetBoundingBox()
    {
      return GetBoundingBox(Matrix4.Identity);
    }

    public Box GetBoundingBox(Matrix4 transform)
    {
      Box box = new Box();
      foreach (Lump lump in mLumpList)
      {
        box.Expand(lump.GetBoundingBox(transform));
      }
      return box;
    }

    /// <summary>
    /// The first face that the point lies on, within 0.001.
    /// </summary>
    public Face FindFace(Vector3 point)
    {
      return FindFace(point, 0.001);
    }

    /// <summary>
    /// The first face whose surface passes within the tolerance of the point and whose outer loop
    /// holds it.
    /// </summary>
    public Face FindFace(Vector3 point, double tolerance)
    {
      return FaceList.FirstOrDefault(x => IsOnFace(x, point, tolerance));
    }

    /// <summary>
    /// Of the faces the point lies on within the tolerance, the one whose outward normal there
    /// points most along the direction; null when none faces that way at all.
    /// </summary>
    public Face FindFace(Vector3 point, Vector3 direction, double tolerance)
    {
      Face found = null;
      double best = 0;
      foreach (Face face in FaceList)
      {
        if (IsOnFace(face, point, tolerance))
        {
          double alignment = face.Surface.NormalAtPosition(point) % direction;
          if (alignment > best)
          {
            best = alignment;
            found = face;
          }
        }
      }
      return found;
    }

    /// <summary>
    /// The nearest planar face that the ray meets ahead of its start, or null.
    /// </summary>
    public Face FindFace(Ray ray)
    {
      Face found = null;
      double nearest = double.PositiveInfinity;
      foreach (Face face in FaceList)
      {
        Plane plane = face.Surface as Plane;
        Vector3 position;
        double distance;
        if (plane != null && plane.GetIntersection(ray, out position, out distance) && distance >= 0 && distance < nearest
          && face.PointInPlaneFaceCheckInnerLoops(position) != Face.PointOnFaceState.NotOnFace)
        {
          nearest = distance;
          found = face;
        }
      }
      return found;
    }

    private static bool IsOnFace(Face face, Vector3 point, double tolerance)
    {
      Surface surface = face.Surface;
      return surface != null && surface.EvaluatePosition(surface.NearParameters(point)).DistanceToPoint(point) <= tolerance
        && face.PointWithinOuterLoop(point, tolerance);
    }

    /// <summary>
    /// Fills the holes: the inner loops of the plane faces are removed, and with removeHoleFaces
    /// so are the faces that line the holes (those reached across the edges of an inner loop).
    /// </summary>
    public void RemoveHoles(bool removeHoleFaces)
    {
      List<Loop> innerLoops = FaceList.Where(x => x.Surface is Plane).SelectMany(x => x.LoopList.Skip(1)).ToList();
      HashSet<Edge> boundary = new HashSet<Edge>(innerLoops.SelectMany(x => x.CoedgeList).Select(x => x.Edge));

      HashSet<Face> holeFaces = new HashSet<Face>();
      if (removeHoleFaces)
      {
        HashSet<Face> owners = new HashSet<Face>(innerLoops.Select(x => x.ParentFace));
        Stack<Face> pending = new Stack<Face>();
        foreach (Loop loop in innerLoops)
        {
          foreach (Coedge coedge in loop.CoedgeList)
          {
            pending.Push(PartnerFace(coedge));
          }
        }
        while (pending.Count > 0)
        {
          Face face = pending.Pop();
          if (face == null || owners.Contains(face) || !holeFaces.Add(face))
            continue;
          foreach (Coedge coedge in face.LoopList.SelectMany(x => x.CoedgeList))
          {
            if (!boundary.Contains(coedge.Edge))
              pending.Push(PartnerFace(coedge));
          }
        }
      }

      foreach (Loop loop in innerLoops)
      {
        loop.ParentFace.LoopList.Remove(loop);
      }
      foreach (Face face in holeFaces)
      {
        face.ParentShell.RemoveFace(face);
      }
    }

    private static Face PartnerFace(Coedge coedge)
    {
      Coedge partner = (coedge.Edge.ForwardCoedge == coedge) ? coedge.Edge.ReversedCoedge : coedge.Edge.ForwardCoedge;
      return (partner == null || partner.ParentLoop == null) ? null : partner.ParentLoop.ParentFace;
    }
  }
}

using TALLENEX.Shared.Geometry.SolidModel;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  /// <summary>
  /// A collection of shells that defines part of the solid.
  /// </summary>
  public class Lump
  {
    /// <summary>
    /// The solid this lump is a part of.
    /// </summary>
    private BrepSolid mParentSolid;
    /// <summary>
    /// The list of shells that make up a solid.
    /// </summary>
    protected List<Shell> mShellList = new List<Shell>();

    /// <summary>
    /// Initializes a new instance of the <see cref="Lump"/> class.
    /// </summary>
    public Lump()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Lump"/> class.
    /// </summary>
    /// <param name="shellArray">The shell array.</param>
    public Lump(params Shell[] shellArray)
    {
      mShellList.AddRange(shellArray);
      // Each passed shell is reparented to this lump.
      mShellList.ForEach(delegate (Shell shell) { shell.ParentLump = this; });
    }

    /// <summary>
    /// Gets the parent.
    /// </summary>
    /// <value>The solid this lump makes up.</value>
    public BrepSolid ParentSolid
    {
      get { return mParentSolid; }
      internal set { mParentSolid = value; }
    }

    /// <summary>
    /// Gets the list of all shells in the lump.
    /// </summary>
    /// <returns>The list of shells.</returns>
    public System.Collections.ObjectModel.ReadOnlyCollection<Shell> ShellList
    {
      get { return mShellList.AsReadOnly(); }
    }

    /// <summary>
    /// Gets a list of all faces in the lump.
    /// </summary>
    /// <returns>The list of faces.</returns>
    public IEnumerable<Face> FaceList
    {
      // The face list is materialised; the edge and vertex lists are deferred queries.
      get { return this.ShellList.SelectMany(x => x.FaceList).ToList(); }
    }

    /// <summary>
    /// Gets a list of all unique edges of the shell.
    /// </summary>
    /// <returns>The list of edges.</returns>
    public IEnumerable<Edge> EdgeList
    {
      // Shells are not deduplicated, so an edge shared between shells can appear more than once.
      get { return this.ShellList.SelectMany(x => x.EdgeList); }
    }

    /// <summary>
    /// Gets a list of all unique vertices of the shell.
    /// </summary>
    /// <returns>The list of vertices.</returns>
    public IEnumerable<Vertex> VertexList
    {
      get { return this.ShellList.SelectMany(x => x.VertexList); }
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>A new copy of this instance.</returns>
    public Lump Clone()
    {
      Lump lump = new Lump();
      foreach (Shell shell in this.mShellList)
      {
        lump.AddShell(shell.Clone());
      }
      return lump;
    }

    /// <summary>
    /// Adds a shell to the lump.
    /// </summary>
    /// <param name="shell">The shell to add to the lump.</param>
    public void AddShell(Shell shell)
    {
      shell.ParentLump = this;
      this.mShellList.Add(shell);
    }

    /// <summary>
    /// Adds a default shell to the lump.
    /// </summary>
    /// <returns>The newly added shell.</returns>
    public Shell AddShell()
    {
      Shell shell = new Shell(new Face[] { });
      this.AddShell(shell);
      return shell;
    }

    /// <summary>
    /// Adds the face to the first shell of the lump, creating a default shell if there is no shell.
    /// </summary>
    /// <param name="face">The face.</param>
    public void AddFace(Face face)
    {
      Shell shell = mShellList.FirstOrDefault();
      if (shell == null)
      {
        shell = this.AddShell();
      }
      shell.AddFace(face);
    }

    /// <summary>
    /// Adds a face to the lump.
    /// </summary>
    /// <param name="surface">The surface to add to the lump.</param>
    /// <returns>The new face.</returns>
    public Face AddFace(Surface surface)
    {
      Shell shell = mShellList.FirstOrDefault();
      if (shell == null)
      {
        shell = this.AddShell();
      }
      return shell.AddFace(surface);
    }

    /// <summary>
    /// Transforms the global geometry to the local coordinate system.
    /// </summary>
    /// <param name="local">The local.</param>
    public void TransformGlobalToLocal(CoordinateSystem local)
    {
      // Vertices, then edge curves, then face surfaces; each piece of geometry is transformed once
      // per listed entry.
      foreach (Vertex vtx in this.VertexList)
      {
        vtx.TransformGlobalToLocal(local);
      }
      foreach (Edge edg in this.EdgeList)
      {
        edg.Curve.TransformGlobalToLocal(local);
      }
      foreach (Face face in this.FaceList)
      {
        face.Surface.TransformGlobalToLocal(local);
      }
    }

    /// <summary>
    /// Transforms the local geometry to the global coordinate system.
    /// </summary>
    /// <param name="local">The target coordinate system.</param>
    public void TransformLocalToGlobal(CoordinateSystem local)
    {
      foreach (Vertex vtx in this.VertexList)
      {
        vtx.TransformLocalToGlobal(local);
      }
      foreach (Edge edg in this.EdgeList)
      {
        edg.Curve.TransformLocalToGlobal(local);
      }
      foreach (Face face in this.FaceList)
      {
        face.Surface.TransformLocalToGlobal(local);
      }
    }

    /// <summary>
    /// Applies the transformation to the geometry of the lump.
    /// </summary>
    /// <param name="transform">The transformation matrix to apply.</param>
    public void Transform(Matrix4 transform)
    {
      Matrix3 rtn;
      Vector3 scl, bias;
      transform.DecomposeMatrix(out rtn, out scl, out bias);
      // A transform without scale is a pure rigid move, applied exactly through a coordinate
      // system.
      if (scl == Vector3.One)
      {
        CoordinateSystem cs = new CoordinateSystem(rtn, bias);
        this.TransformLocalToGlobal(cs);
        return;
      }

      foreach (Vertex vtx in this.VertexList)
      {
        vtx.Transform(transform);
      }
      foreach (Edge edg in this.EdgeList)
      {
        edg.Curve.Transform(transform);
      }
      foreach (Face face in this.FaceList)
      {
        face.Surface.Transform(transform);
      }
    }

    /// <summary>
    /// Creates a new lump by copying an approximation of the geometry of a bounding box.
    /// </summary>
    /// <param name="box">The bounding box to copy.</param>
    /// <returns>A new lump to represent the bounding box.</returns>
    public static Lump CreateFromBox(Box box)
    {
      // The eight vertices are indexed in the order returned by GetBoundaryVertices; the edge and
      // loop tables depend on that order.
      Lump lump = new Lump();

      List<Vertex> vtxLst = new List<Vertex>(8);
      foreach (Vector3 v in box.GetBoundaryVertices())
      {
        vtxLst.Add(new Vertex(v));
      }
      List<Edge> edgLst = new List<Edge>(12);
      // The edges have no curve, so they carry topology only.
      edgLst.Add(new Edge(vtxLst[0], vtxLst[1], null));
      edgLst.Add(new Edge(vtxLst[2], vtxLst[3], null));
      edgLst.Add(new Edge(vtxLst[0], vtxLst[2], null));
      edgLst.Add(new Edge(vtxLst[1], vtxLst[3], null));
      edgLst.Add(new Edge(vtxLst[0], vtxLst[4], null));
      edgLst.Add(new Edge(vtxLst[1], vtxLst[5], null));
      edgLst.Add(new Edge(vtxLst[2], vtxLst[6], null));
      edgLst.Add(new Edge(vtxLst[3], vtxLst[7], null));
      edgLst.Add(new Edge(vtxLst[4], vtxLst[5], null));
      edgLst.Add(new Edge(vtxLst[6], vtxLst[7], null));
      edgLst.Add(new Edge(vtxLst[4], vtxLst[6], null));
      edgLst.Add(new Edge(vtxLst[5], vtxLst[7], null));

      Loop loop;
      // Each face's four coedges chain end to start in order, with the reversed ones running their
      // edge backwards.
      loop = lump.AddFace(new Plane(box.MinPoint, -Vector3.XAxis)).AddLoop();
      loop.AddCoedge(edgLst[2], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[6], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[10], Coedge.Direction.Reversed);
      loop.AddCoedge(edgLst[4], Coedge.Direction.Reversed);

      loop = lump.AddFace(new Plane(box.MinPoint, -Vector3.YAxis)).AddLoop();
      loop.AddCoedge(edgLst[0], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[3], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[1], Coedge.Direction.Reversed);
      loop.AddCoedge(edgLst[2], Coedge.Direction.Reversed);

      loop = lump.AddFace(new Plane(box.MinPoint, -Vector3.ZAxis)).AddLoop();
      loop.AddCoedge(edgLst[4], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[8], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[5], Coedge.Direction.Reversed);
      loop.AddCoedge(edgLst[0], Coedge.Direction.Reversed);

      loop = lump.AddFace(new Plane(box.MaxPoint, Vector3.XAxis)).AddLoop();
      loop.AddCoedge(edgLst[5], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[11], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[7], Coedge.Direction.Reversed);
      loop.AddCoedge(edgLst[3], Coedge.Direction.Reversed);

      loop = lump.AddFace(new Plane(box.MaxPoint, Vector3.YAxis)).AddLoop();
      loop.AddCoedge(edgLst[10], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[9], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[11], Coedge.Direction.Reversed);
      loop.AddCoedge(edgLst[8], Coedge.Direction.Reversed);

      loop = lump.AddFace(new Plane(box.MaxPoint, Vector3.ZAxis)).AddLoop();
      loop.AddCoedge(edgLst[1], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[7], Coedge.Direction.Forward);
      loop.AddCoedge(edgLst[9], Coedge.Direction.Reversed);
      loop.AddCoedge(edgLst[6], Coedge.Direction.Reversed);

      return lump;
    }

    /// <summary>
    /// Compacts the memory usage of the underlying collections.
    /// </summary>
    public void CompactMemoryUsage()
    {
      mShellList.TrimExcess();
      mShellList.ForEach(delegate (Shell x) { x.CompactMemoryUsage(); });
    }

    /// <summary>
    /// Gets a box that surrounds the geometry of this shell.
    /// </summary>
    /// <param name="transform">The transformation to apply before calculating the box,</param>
    /// <returns>The bounding box.</returns>
    public Box GetBoundingBox(Matrix4 transform)
    {
      Box bx = new Box();
      foreach (Vertex vtx in this.VertexList)
      {
        Vector3 p = transform * vtx.Position;
        bx.Expand(p);
      }
      // Vertices alone miss arc bulges, so arcs are sampled as well.
      foreach (Edge edg in this.EdgeList)
      {
        // Include possibility of interior extrema of arcs
        if (edg.Curve is Arc)
        {
          var pnts = edg.GetPiecewiseLinearCurve();
          foreach (Vector3 p in pnts)
          {
            bx.Expand(transform * p);
          }
        }
      }
      return bx;
    }
  }
}

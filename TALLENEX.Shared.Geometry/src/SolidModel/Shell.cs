/*
 * Holds a list of faces, setting each face's ParentShell, and derives its edges and vertices from
 * those faces on each call. Clone copies in stages so that shared topology stays shared. It clones
 * vertices first, then edges mapped onto the cloned vertices, then each vertex's edge list, and
 * finally faces whose coedges point at the cloned edges with the same orientation.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  public class Shell
  {
    private Lump mParentLump;
    protected List<Face> mFaceList = new List<Face>();

    public Shell(params Face[] faceArray)
    {
      this.mFaceList.AddRange(faceArray);
      this.mFaceList.ForEach(face => face.ParentShell = this);
    }

    public Lump ParentLump
    {
      get { return this.mParentLump; }
      internal set { this.mParentLump = value; }
    }

    public ReadOnlyCollection<Face> FaceList
    {
      get { return this.mFaceList.AsReadOnly(); }
    }

    public IEnumerable<Edge> EdgeList
    {
      // Distinct keeps each edge at its first occurrence. The query is re-evaluated on every
      // enumeration.
      get { return this.mFaceList.SelectMany(x => x.EdgeList).Distinct(); }
    }

    public IEnumerable<Vertex> VertexList
    {
      get
      {
        // Only vertices reached as coedge end points are listed.
        return
          (from face in this.mFaceList
          from loop in face.LoopList
          from coedge in loop.CoedgeList
          from vertex in new[] { coedge.StartVertex, coedge.EndVertex }
          select vertex).Distinct();
      }
    }

    public Shell Clone()
    {
      // The clone's ParentLump is left unset.
      Shell cloneShell = new Shell();

      Dictionary<Edge, Edge> edgeDict = new Dictionary<Edge, Edge>();
      Dictionary<Vertex, Vertex> vertexDict = new Dictionary<Vertex, Vertex>();

      foreach (Vertex vertex in this.VertexList.ToList())
      {
        Vertex cloneVertex = new Vertex(vertex.Position, vertex.EdgeList.Count);

        vertexDict.Add(vertex, cloneVertex);
      }

      foreach (Edge edge in this.EdgeList.ToList())
      {
        Edge cloneEdge = new Edge(edge.Curve.Clone(), vertexDict[edge.StartVertex], vertexDict[edge.EndVertex]);
        edgeDict.Add(edge, cloneEdge);
      }

      foreach (Vertex vertex in this.VertexList.ToList())
      {
        Vertex cloneVertex = vertexDict[vertex];

        foreach (Edge coEdge in vertex.EdgeList)
        {
          Edge cloneEdge = edgeDict[coEdge];

          // Edges are added in the original vertex's order, so edge lists keep their ordering.
          cloneVertex.AddEdge(cloneEdge);
        }
      }

      foreach (Face face in this.FaceList)
      {
        Face cloneFace = new Face(face.Surface.Clone());

        foreach (Loop loop in face.LoopList)
        {
          Loop cloneLoop = cloneFace.AddLoop();

          foreach (Coedge coedge in loop.CoedgeList)
          {
            cloneLoop.AddCoedge(edgeDict[coedge.Edge], coedge.Orientation);
          }
        }

        cloneShell.AddFace(cloneFace);
      }

      return cloneShell;
    }

    public void AddFace(Face face)
    {
      face.ParentShell = this;
      this.mFaceList.Add(face);
    }

    public Face AddFace(Surface surface)
    {
      Face face = new Face(surface);

      this.AddFace(face);

      return face;
    }

    public void RemoveFaces(int index, int count)
    {
      this.mFaceList.RemoveRange(index, count);
    }

    public void RemoveFaces(System.Predicate<Face> match)
    {
      this.mFaceList.RemoveAll(match);
    }

    public void RemoveFace(Face face)
    {
      // The removed face's ParentShell is not changed here.
      this.mFaceList.Remove(face);
    }

    public void CompactMemoryUsage()
    {
      this.mFaceList.TrimExcess();
      this.mFaceList.ForEach(x => x.CompactMemoryUsage());
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Topological vertex: a position plus the edges incident on it, used for adjacency queries.
    /// </summary>
    [Serializable()]
    public class Vertex
    {
        /// <summary>
        /// Position of this vertex in 3-D.
        /// </summary>
        private Vector3 mPosition;

        /// <summary>
        /// Edges incident on this vertex.
        /// </summary>
        private List<Edge> mEdgeList = new List<Edge>();

        /// <summary>
        /// Creates an instance of Vertex using the three coordinate array provided.
        /// Also pre-allocates a minimum capacity for the internal edge list (does not impact the count).
        /// </summary>
        /// <param name="coordinates">Array of 3 Cartesian coordinates.</param>
        /// <param name="numEdges">Number of edges to plan for.</param>
        public Vertex(double[] coordinates, int numEdges)
        {
            mPosition = new Vector3(coordinates);
            mEdgeList.Capacity = numEdges;
        }

        /// <summary>
        /// Creates an instance of Vertex using the three Cartesian coordinate values provided.
        /// Also pre-allocates a minimum capacity for the internal edge list (does not impact the count).
        /// </summary>
        /// <param name="position">3-D position of the vertex</param>
        /// <param name="numEdges">Number of edges to plan for.</param>
        public Vertex(Vector3 position, int numEdges)
        {
            // The position is copied, so later changes to the caller's vector do not move the
            // vertex.
            mPosition = new Vector3(position);
            mEdgeList.Capacity = numEdges;
        }

        /// <summary>
        /// Creates an instance of Vertex using the Vector3 in 3-D space provided.
        /// </summary>
        /// <param name="position">3-D position of the vertex</param>
        public Vertex(Vector3 position)
        {
            mPosition = new Vector3(position);
        }

        /// <summary>
        /// Adds an edge to the internal list of edges
        /// </summary>
        public void AddEdge(Edge edge)
        {
            mEdgeList.Add(edge);
        }

        #region Accessor Functions
        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }
        #endregion

        #region Query Functions
        /// <summary>
        /// Follows only the first incident edge's forward coedge. It returns null when there are no
        /// edges or any link on that chain is missing.
        /// </summary>
        public BrepSolid ParentSolid
        {
            get
            {
                BrepSolid parent = null;
                if(mEdgeList.Count > 0)
                {
                    Edge firstEdge = mEdgeList[0];
                    if(firstEdge != null)
                    {
                        Coedge forwardEdge = firstEdge.ForwardCoedge;
                        if(forwardEdge != null)
                        {
                            Loop parentLoop = forwardEdge.ParentLoop;
                            if (parentLoop != null)
                            {
                                Face parentFace = parentLoop.ParentFace;
                                if(parentFace != null)
                                {
                                    parent = parentFace.ParentSolid;
                                }
                            }
                        }
                    }
                }

                return parent;
            }
        }

        /// <summary>
        /// Same chain as ParentSolid. A vertex shared by several faces returns only the face
        /// reached through the first edge.
        /// </summary>
        public Face ParentFace
        {
            get
            {
                if(mEdgeList.Count > 0)
                {
                    Edge firstEdge = mEdgeList[0];
                    if(firstEdge != null)
                    {
                        Coedge forwardEdge = firstEdge.ForwardCoedge;
                        if(forwardEdge != null)
                        {
                            Loop parentLoop = forwardEdge.ParentLoop;
                            if (parentLoop != null)
                            {
                                Face parentFace = parentLoop.ParentFace;
                                if(parentFace != null)
                                {
                                    return parentFace;
                                }
                            }
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the live list. Callers adding to it bypass AddEdge.
        /// </summary>
        public List<Edge> EdgeList
        {
            get { return mEdgeList; }
        }
        #endregion

        #region Transformation Functions
        /// <summary>
        /// Transform a geometric object expressed w.r.t the global coordinate system
        /// into one expressed w.r.t a local coordinate system.
        /// </summary>
        /// <param name="local">Local coordinate system.</param>
        internal void TransformGlobalToLocal(CoordinateSystem local)
        {
            mPosition = local.PositionGlobalToLocal(mPosition);
        }

        /// <summary>
        /// Transform a local geometric object into a global one.
        /// </summary>
        /// <param name="local">Local coordinate system.</param>
        internal void TransformLocalToGlobal(CoordinateSystem local)
        {
            mPosition = local.PositionLocalToGlobal(mPosition);
        }

        /// <summary>
        /// Transform a geometric object using the transform matrix.
        /// </summary>
        /// <param name="transform">Transformation matrix.</param>
        internal void Transform(Matrix4 transform)
        {
            mPosition = transform * mPosition;
        }
        #endregion

        #region Edge Methods
        /// <summary>
        /// Delete edges at this vertex using the supplied EdgeGarbageFilter 
        /// predicate to determine whether the edge is deleted.
        /// </summary>
        /// <param name="match">A predicate to determine whether an edge is deleted.</param>
        public void RemoveEdges(Predicate<Edge> match)
        {
            mEdgeList.RemoveAll(match);
        }
        #endregion

        #region Memory Methods
        /// <summary>
        /// For memory management only. Trims the capacity of the internal edge list.
        /// </summary>
        public void CompactMemoryUsage()
        {
            mEdgeList.TrimExcess();
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0} ({1})", GetType().Name, mPosition);
        }

        /// <summary>
        /// Equality within 1e-3 per axis, a box rather than a distance. Throws when vertex is null.
        /// </summary>
        public bool Compare(Vertex vertex)
        {
            if ((MathHelper.ToleranceEqual(this.mPosition.X, vertex.Position.X, 1e-3)) &&
                (MathHelper.ToleranceEqual(this.mPosition.Y, vertex.Position.Y, 1e-3)) &&
                (MathHelper.ToleranceEqual(this.mPosition.Z, vertex.Position.Z, 1e-3)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An edge is bordered by up to two faces, so duplicates are expected. Distinct removes
        /// them by reference equality unless Face overrides Equals.
        /// </summary>
        public List<Face> GetFaces()
        {
            List<Face> faceList = new List<Face>();
            foreach (Edge edge in mEdgeList)
            {
                if (edge.ForwardCoedge != null)
                {
                    // Assumes any coedge present has a parent loop. Throws if it does not.
                    faceList.Add(edge.ForwardCoedge.ParentLoop.ParentFace);
                }

                if (edge.ReversedCoedge != null)
                {
                    faceList.Add(edge.ReversedCoedge.ParentLoop.ParentFace);
                }
            }

            return faceList.Distinct().ToList();
        }

        public List<Face> GetFacesAndCoEdges(out List<Coedge> coedges)
        {
            List<Face> faceList = new List<Face>();
            coedges = new List<Coedge>();

            // Collect a Face for all of the Edges at the Vertex.
            foreach (Edge edge in mEdgeList)
            {
                Coedge coEdge = null;
                // Whether to get a forward or reverse Coedge depends on which
                // end _this_ vertex is at in the Edge relative to the Coedge.
                if (edge.ForwardCoedge.StartVertex.Position == mPosition)
                {
                    coEdge = edge.ForwardCoedge;
                }
                else
                {
                    coEdge = edge.ReversedCoedge;
                }
                coedges.Add(coEdge);
                Face face = coEdge.ParentLoop.ParentFace;
                if (face != null)
                {
                    faceList.Add(face);
                }
                else
                {
                    // An all-or-nothing result: if any coedge lacks a face, an empty face list is
                    // returned. The coedge list still keeps the entries added so far.
                    faceList.Clear();
                    break;
                }
            }

            return faceList;
        }
    }
}

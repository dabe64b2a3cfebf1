using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// A coedge is an oriented use of an edge by a loop. Every coedge must have a mate
    /// edge used by some other loop (or possibly the same loop) in the same face. As the
    /// face is traversed in the direction of the coedge, the face will lie on the left
    /// of the edge. This left-hand rule determines the natural normal direction of the
    /// face, and the sense in which loops must be traversed: counter-clockwise when
    /// viewed from the side into which the face normal protrudes. The order of the
    /// coedges around each loop must be such that the minimum topological requirement
    /// that the end vertex of each coedge is confirmed with the start vertex of the next
    /// is met. Coedges are what hold the information that define the B-Rep topography
    /// [ISO 10303-42] [Kunwoo Lee]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class Coedge
    {
        private Loop mParentLoop;
        private Edge mEdge;
        private Direction mOrientation;

        /// <summary>
        /// The constructor registers itself in the edge's Forward or Reversed slot, replacing any
        /// coedge already there. Direction.None throws.
        /// </summary>
        public Coedge(Loop loop, Edge edge, Direction direction)
        {
            mParentLoop = loop;
            mEdge = edge;
            mOrientation = direction;

            if (direction == Direction.Forward)
            {
                edge.ForwardCoedge = this;
            }
            else if (direction == Direction.Reversed)
            {
                edge.ReversedCoedge = this;
            }
            else
            {
                throw (new Exception("Invalid direction specified"));
            }
        }

        internal string DebuggerDisplay
        {
            get { return String.Format("S: {0} E: {1}", StartVertex.Position.ToString(), EndVertex.Position.ToString()); }
        }

        public enum Direction
        {
            None = 0,
            Forward = 1,
            Reversed = -1
        }

        public Loop ParentLoop
        {
            get { return mParentLoop; }
            set { mParentLoop = value; }
        }

        public Edge Edge
        {
            get { return mEdge; }
            set { mEdge = value; }
        }

        public Coedge.Direction Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; }
        }

        /// <summary>
        /// The other oriented use of the same edge. It is null when the edge is missing, the
        /// orientation is None, or the other slot is empty.
        /// </summary>
        public Coedge PartnerCoedge
        {
            get
            {
                if (mEdge != null)
                {
                    if (mOrientation == Direction.Forward)
                    {
                        return mEdge.ReversedCoedge;
                    }
                    else if (mOrientation == Direction.Reversed)
                    {
                        return mEdge.ForwardCoedge;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Wraps cyclically within the parent loop. It is null if this coedge is not listed in its
        /// ParentLoop.
        /// </summary>
        public Coedge PreviousCoedge
        {
            get
            {
                int loopIndex = mParentLoop.CoedgeList.IndexOf(this);
                if (loopIndex >= 0)
                {
                    if (loopIndex == 0)
                    {
                        loopIndex = mParentLoop.CoedgeList.Count;
                    }

                    loopIndex--;

                    return mParentLoop.CoedgeList[loopIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// Wraps from the last coedge to the first, so the loop is treated as closed.
        /// </summary>
        public Coedge NextCoedge
        {
            get
            {
                int loopIndex = mParentLoop.CoedgeList.IndexOf(this);
                if (loopIndex >= 0)
                {
                    if (loopIndex == (mParentLoop.CoedgeList.Count - 1))
                    {
                        loopIndex = -1;
                    }

                    loopIndex++;

                    return mParentLoop.CoedgeList[loopIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// Anything not Forward, including None, reads the edge backwards.
        /// </summary>
        public Vertex StartVertex
        {
            get
            {
                if (mOrientation != Direction.Forward)
                {
                    return mEdge.EndVertex;
                }

                return mEdge.StartVertex; 
            }
        }

        public Vertex EndVertex
        {
            get
            {
                if (mOrientation != Direction.Forward)
                {
                    return mEdge.StartVertex;
                }

                return mEdge.EndVertex;
            }
        }

        public IEnumerable<Vector3> GetPiecewiseLinearCurve(double maxFacetAngle = 15.0)
        {
            if (mOrientation == Direction.Forward)
            {
                return mEdge.GetPiecewiseLinearCurve(maxFacetAngle);
            }
            else if (mOrientation == Direction.Reversed)
            {
                // A reversed coedge yields the edge's points in reverse so traversal follows the
                // loop direction.
                return mEdge.GetPiecewiseLinearCurve(maxFacetAngle).Reverse();
            }
            else
            {
                throw new Exception("Orientation is not defined");
            }
        }
    }
}

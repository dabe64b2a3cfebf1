using System.Diagnostics;
using System.Collections.Generic;
using System;

namespace TALLENEX.Shared.Geometry.SolidModel {
  /// <summary>
  /// An edge is a one dimensional entity (curve) which as a starting and end vertex.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{DebuggerDisplay,nq}")]
  public class Edge {
    #region Private Data
    private Vertex mStartVertex;
    private Vertex mEndVertex;
    private Curve mCurve;

    private Coedge mForwardCoedge;
    private Coedge mReversedCoedge;

    public const double MaximumFacetAngle = 15.0;

    /// <summary>
    /// This is only a flag for tessellation and plays no part in the geometry here.
    /// </summary>
    private bool mNoWireEdgeWhenTesselated = false;
    #endregion
    #region Constructors

    /// <summary>
    /// A null curve becomes a Line through the start vertex. If both vertices coincide, the
    /// direction being normalized is zero length.
    /// </summary>
    public Edge(Vertex startVertex, Vertex endVertex, Curve curve) {
      mStartVertex = startVertex;
      mEndVertex = endVertex;
      if (curve == null) {
        Vector3 direction = mEndVertex.Position - mStartVertex.Position;
        direction.Normalize();
        curve = new Line(mStartVertex.Position, direction);
      }
      mCurve = curve;
      // Registers this edge with both vertices, so Vertex.EdgeList grows with each edge that is
      // constructed.
      mStartVertex.AddEdge(this);
      mEndVertex.AddEdge(this);
    }

    public Edge(Vertex startVertex, Vertex endVertex) :
      this(startVertex, endVertex, null) {
    }

    /// <summary>
    /// internal constructor used by reader but without adding edge to vertices lists.
    /// </summary>
    internal Edge(Curve curve, Vertex startVertex, Vertex endVertex) {
      mStartVertex = startVertex;
      mEndVertex = endVertex;
      if (curve == null) {
        Vector3 direction = mEndVertex.Position - mStartVertex.Position;
        direction.Normalize();
        curve = new Line(mStartVertex.Position, direction);
      }
      mCurve = curve;
    }
    #endregion
    #region Debugger Display Property
    internal string DebuggerDisplay {
      get {
        return string.Format("S: {0} E: {1}", mStartVertex.Position.ToString(), mEndVertex.Position.ToString());
      }
    }
    #endregion
    #region Properties

    /// <summary>
    /// This is the 'parent solid' that the Edge is referenced from.
    /// </summary>
    /// <value>reference back to the parent 'BrepSolid'</value>
    public BrepSolid ParentSolid {
      // Returns null if any link in the forward coedge, loop, face chain is missing; the reversed
      // coedge is never consulted.
      get {
        BrepSolid parentSolid = null;
        if (mForwardCoedge != null) {
          Loop parentLoop = mForwardCoedge.ParentLoop;
          if (parentLoop != null) {
            Face parentFace = parentLoop.ParentFace;
            if (parentFace != null) {
              parentSolid = parentFace.ParentSolid;
            }
          }
        }
        return parentSolid;
      }
    }

    /// <summary>
    /// When set to true this flag will mean that geometry not to create any
    /// wire for this edge when it is tesselated
    /// </summary>
    public bool NoWireEdgeWhenTesselated {
      get { return mNoWireEdgeWhenTesselated; }
      set { mNoWireEdgeWhenTesselated = value; }
    }

    /// <summary>
    /// Return the start Vertex.
    /// </summary>
    /// <value>The start Vertex</value>
    public Vertex StartVertex {
      get { return mStartVertex; }
      set { mStartVertex = value; }
    }

    /// <summary>
    /// Return the end Vertex.
    /// </summary>
    /// <value>The end Vertex</value>
    public Vertex EndVertex {
      get { return mEndVertex; }
      set { mEndVertex = value; }
    }

    /// <summary>
    /// return the Curve that this Edge lies on.
    /// </summary>
    /// <value>The Curve lying on</value>
    public Curve Curve {
      get { return mCurve; }
      set { mCurve = value; }
    }

    /// <summary>
    /// Gets or sets the forward coedge.
    /// </summary>
    /// <value>The forward coedge.</value>
    public Coedge ForwardCoedge {
      get { return mForwardCoedge; }
      set { mForwardCoedge = value; }
    }

    /// <summary>
    /// Gets or sets the reversed coedge.
    /// </summary>
    /// <value>The revsered coedge.</value>
    public Coedge ReversedCoedge {
      get { return mReversedCoedge; }
      set { mReversedCoedge = value; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Edge"/> is curved.
    /// </summary>
    /// <value><c>true</c> if curved; otherwise, <c>false</c>.</value>
    public bool IsCurved {
      get { return mCurve is Arc || mCurve is Ellipse; }
    }
    #endregion
    #region Public Methods

    /// <summary>
    /// Returns vertices of piecewise linear curve.
    /// </summary>
    public IEnumerable<Vector3> GetPiecewiseLinearCurve(double maxFacetAngle) {
      // For a line, or for no curve at all, the two vertex positions are enough.
      if (mCurve == null || mCurve is Line) {
        yield return mStartVertex.Position;
        yield return mEndVertex.Position;
      } else if (mCurve is Arc) {
        Arc arc = mCurve as Arc;
        // The arc is rebuilt from the vertices, measured in a frame starting at the start vertex,
        // so the arc's own parameterisation is not used.
        Vector3 refDirection = mStartVertex.Position - arc.Centre;
        Vector3 endDirection = mEndVertex.Position - arc.Centre;
        refDirection.Normalize();
        endDirection.Normalize();
        Vector3 binormal = (arc.Normal * refDirection);
        binormal.Normalize();
        double endCosine = endDirection % refDirection;
        double endSine = endDirection % binormal;
        double endAngle = Math.Atan2(endSine, endCosine);
        // An end angle of about zero or below is taken as sweeping counterclockwise, so a closed
        // arc whose vertices coincide gives a full 2pi circle.
        if (endAngle < 1.0e-6) endAngle += 2.0 * Math.PI;

        // The segment count is the sweep in degrees divided by maxFacetAngle, with a floor of 8.
        // For example, 90 degrees at 15 gives 6, which is then raised to 8.
        int segments = (int)(Math.Abs(endAngle) * 180.0 / Math.PI / maxFacetAngle);
        if (segments < 8) segments = 8;

        // The loop yields segments + 1 points, so both endpoints are included.
        for (int i = 0; i <= segments; ++i) {
          double angle = endAngle * i / segments;
          yield return arc.Centre + arc.Radius * (Math.Cos(angle) * refDirection +
            Math.Sin(angle) * binormal);
        }
      } else if (mCurve is Ellipse) {
        Ellipse ellipse = mCurve as Ellipse;
        // NearParameter returns radians, as the increment correction below and EvaluatePosition
        // expect.
        double startParameter = ellipse.NearParameter(mStartVertex.Position);
        double endParameter = ellipse.NearParameter(mEndVertex.Position);
        double parameterIncrement = endParameter - startParameter;
        if (parameterIncrement < 1.0e-6) parameterIncrement += 2.0 * Math.PI;

        int segments = (int)(Math.Abs(parameterIncrement) * 180.0 / Math.PI / maxFacetAngle);
        if (segments < 8) segments = 8;

        for (int i = 0; i <= segments; ++i) {
          double parameter = startParameter + parameterIncrement * i / segments;
          yield return ellipse.EvaluatePosition(parameter);
        }
      } else {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Returns vertices of piecewise linear curve.
    /// </summary>
    public IEnumerable<Vector3> GetPiecewiseLinearCurve() {
      return GetPiecewiseLinearCurve(MaximumFacetAngle);
    }

    public override string ToString() {
      return string.Format("{0} ({1} -> {2})", this.GetType().Name, mStartVertex.Position, mEndVertex.Position);
    }

    /// <summary>
    /// Recalculate direction of Line curve. Useful if vertex positions are updated
    /// </summary>
    public void RecalculateLine() {
      Line line = mCurve as Line;
      if (line != null) {
        Vector3 direction = mEndVertex.Position - mStartVertex.Position;
        direction.Normalize();
        line.Direction = direction;
      }
    }
    #endregion
    #region Private Helpers
    /// <summary>
    /// returns the start and end parameters for this edge.
    /// </summary>
    /// <param name="startParam">start parameter</param>
    /// <param name="endParam">end parameter (the arc/ellipse will go in an anticlockwise direction)</param>
    private void GetExtents(out double startParam, out double endParam) {
      startParam = mCurve.NearParameter(mStartVertex.Position);
      endParam = mCurve.NearParameter(mEndVertex.Position);
      // The end is pushed past the start by a full turn, so the parameter range always runs
      // forward over the arc.
      if (IsCurved && endParam < startParam + Intersect.AngularTolerance)
        // just to be sure endparam comes after startparam since
        // angles will be between 0..2PI
        endParam += 2 * Math.PI;
    }
    #endregion
    #region Public Extended Methods
    public bool IsOnEdge(Vector3 point) {
      double start, end;
      double parameter = mCurve.NearParameter(point);
      // The point must lie within DistanceTolerance of the curve before its parameter range is
      // checked.
      if ((mCurve.EvaluatePosition(parameter) - point).LengthSquared() <
        Intersect.DistanceTolerance * Intersect.DistanceTolerance) {
        // there is a point that we can use on this curve
        GetExtents(out start, out end);
        // The test parameter is unwrapped in the same way as the end, so that spans crossing zero
        // still match.
        if (IsCurved && parameter < start)
          parameter += 2 * Math.PI;
        if (start <= parameter && parameter <= end)
          return true;
      }
      return false;
    }

    public Box GetBoundingBox() {
      Vector3 min = new Vector3(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
      Vector3 max = new Vector3(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
      // The start is the box of the two endpoints; curved edges are widened below only at the axis
      // extremes inside the swept range.
      for (int i = 0; i < 3; i++) {
        min[i] = Math.Min(min[i], mStartVertex.Position[i]);
        min[i] = Math.Min(min[i], mEndVertex.Position[i]);
        max[i] = Math.Max(max[i], mStartVertex.Position[i]);
        max[i] = Math.Max(max[i], mEndVertex.Position[i]);
      }
      Box bbox = new Box(min, max);
      if (IsCurved) {
        // Calculate extents
        double angleStart, angleEnd;
        this.GetExtents(out angleStart, out angleEnd);
        Vector3 vecMajorAxis, vecMinorAxis;
        if (mCurve is Arc) {
          Arc curve = mCurve as Arc;
          vecMajorAxis = curve.RefDirection;
          // For an arc, both axis vectors are unit length, so the scaling by radius must come from
          // Arc.EvaluatePosition.
          vecMinorAxis = (curve.Normal * vecMajorAxis).GetNormalizedCopy();
        } else {
          Ellipse ellipse = mCurve as Ellipse;
          vecMajorAxis = ellipse.MajorAxisRadius * ellipse.MajorAxisDirection;
          vecMinorAxis = ellipse.MinorAxisRadius * ellipse.MinorAxisDirection;
        }
        for (int i = 0; i < 3; i++) {
          // solution of tan(angle A)==(majorAxis[i]/minorAxis[i]);
          double angle0 = Math.Atan2(vecMinorAxis[i], vecMajorAxis[i]);
          if (angle0 < 0) angle0 += Math.PI;
          // The angle is raised by up to two half turns until it is not below angleStart. It is
          // then compared against the forward range from GetExtents.
          if (angle0 < angleStart) angle0 += Math.PI;
          if (angle0 < angleStart) angle0 += Math.PI;
          double angle1 = angle0 + Math.PI;
          foreach (double angle in new double[] { angle0, angle1 })
            if (angleStart < angle && angle < angleEnd) {
              Vector3 pos = mCurve.EvaluatePosition(angle);
              bbox.Expand(pos);
            }
        }
      }
      return bbox;
    }
    #endregion
  }
}

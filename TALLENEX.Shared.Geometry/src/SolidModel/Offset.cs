/*
 * Offsets a solid in place by a signed distance, in passes that must run in order. Each plane or
 * cone face surface is replaced by a shifted copy. Each line or arc edge curve is then rebuilt
 * from the new surfaces of its faces, and each vertex is moved using the distinct planes or edge
 * lines around it. Vertices whose planes do not meet in one point are split into two vertices
 * joined by a new edge, or cut off with a fan of triangular faces. Edges between same-facing
 * parallel faces are finally re-aimed between their end vertices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  public static class Offset
  {
    /// <summary>
    /// Offset a solid by moving its plane and cone faces, then recalculating the line and arc edges
    /// and the vertex positions from the offset surfaces.
    /// Vertices shared by more faces than a single point can satisfy are split or cut with new faces.
    /// </summary>
    /// <param name="solid">The solid to offset in place.</param>
    /// <param name="offset">The offset distance.</param>
    /// <returns>True if the offset succeeded.</returns>
    public static bool Expand(BrepSolid solid, double offset)
    {
      // Each failure path traces a message and returns false. The catch also turns exceptions,
      // such as reading Value from a null point or using a failed cast, into false. Changes
      // already made to the solid are not undone.
      try
      {
        // Surfaces must be offset first, because the edge pass intersects the new surfaces and the
        // vertex pass reads the new planes.
        foreach (var face in solid.FaceList)
        {
          // Offset the plane distance for planes
          if (face.Surface is Plane)
          {
            Plane plane = face.Surface as Plane;
            // Points p on a plane satisfy Normal % p + Distance = 0, so subtracting offset moves
            // the plane offset units along its normal. For example, normal (0,0,1) with distance
            // -5 is z = 5, and an offset of 2 gives distance -7, which is z = 7.
            face.Surface = new Plane(plane.Normal, plane.Distance - offset);
          }
          // Offset the radius for cones
          else if (face.Surface is Cone)
          {
            Cone cone = face.Surface as Cone;
            // The radius grows by offset divided by SinAngle. For example, a SinAngle of 0.5 and
            // an offset of 1 add 2 to the radius.
            double newRadius = cone.Radius + offset / cone.SinAngle;
            face.Surface = new Cone(cone.Centre, cone.Axis, newRadius, cone.Angle);
          }
          else
          {
            Trace.WriteLine("Offset.Expand failed with: Surface type not supported");
            return false;
          }

        }
        // Offset the edges
        var mod = new List<Edge>();
        foreach (var edge in solid.EdgeList)
        {
          // Reevaluate the line positions
          if (edge.Curve is Line)
          {
            Line line = edge.Curve as Line;

            // pick a surface from the coedge
            if (edge.ForwardCoedge != null && edge.ReversedCoedge != null)
            {
              var surface1 = edge.ForwardCoedge.ParentLoop.ParentFace.Surface;
              var surface2 = edge.ReversedCoedge.ParentLoop.ParentFace.Surface;

              // An edge with both coedges lies where its two faces meet, so its new curve is the
              // intersection of the two offset surfaces.
              Curve[] intersections = Intersect.SurfaceSurface(surface1, surface2);
              if (intersections.Length == 1)
              {
                Line newLine = intersections[0] as Line;
                // The % operator is the dot product here. The intersection direction is flipped
                // when needed so the new line points the same way as the old one.
                if (newLine.Direction % line.Direction > 0)
                {
                  edge.Curve = new Line(newLine.Position, newLine.Direction);
                }
                else
                {
                  edge.Curve = new Line(newLine.Position, -newLine.Direction);
                }
              }
              else if (intersections.Length == 0 && surface1 is Plane && surface2 is Plane)
              {
                Plane plane1 = surface1 as Plane;
                Plane plane2 = surface2 as Plane;
                if (plane1.Normal % plane2.Normal > 1.0 - Intersect.AngularTolerance)
                {
                  var allPlanar = true;
                  var startFaceList = edge.StartVertex.GetFaces();
                  var startPlanes = GetDistinctFacePlanes(startFaceList, out allPlanar);
                  var endFaceList = edge.EndVertex.GetFaces();
                  var endPlanes = GetDistinctFacePlanes(endFaceList, out allPlanar);

                  Vector3? startIntPoint = null, endIntPoint = null;
                  // Each end needs at least three distinct planes around it before a three-plane
                  // intersection is attempted. Otherwise, or if that intersection is null, the end
                  // vertex is pushed along plane1's normal.
                  if (startPlanes.Count > 2 && endPlanes.Count > 2)
                  {
                    startIntPoint = Intersect.PlanePlanePlane(startPlanes[0], startPlanes[1], startPlanes[2]);
                    endIntPoint = Intersect.PlanePlanePlane(endPlanes[0], endPlanes[1], endPlanes[2]);
                  }
                  if (startIntPoint == null) startIntPoint = edge.StartVertex.Position + offset * plane1.Normal;
                  if (endIntPoint == null) endIntPoint = edge.EndVertex.Position + offset * plane1.Normal;
                  edge.Curve = new Line(startIntPoint.Value, (endIntPoint - startIntPoint).Value.GetNormalizedCopy());
                  // Queued so that the line can be rebuilt again at the end, from the final vertex
                  // positions.
                  mod.Add(edge);
                }
                else
                {
                  Trace.WriteLine("Offset.Expand failed with: Line edge between two faces with opposite normals");
                  return false;
                }
              }
              else
              {
                Trace.WriteLine("Offset.Expand failed with: Unexpected number of intersections");
                return false;
              }
            }
            else
            {
              // Otherwise use the imediate surface
              Surface surface = null;
              // A boundary edge with one face. If the forward coedge is null, the reversed one is
              // used; an edge with neither throws, and Expand returns false.
              if (edge.ForwardCoedge != null)
              {
                surface = edge.ForwardCoedge.ParentLoop.ParentFace.Surface;
              }
              else
              {
                surface = edge.ReversedCoedge.ParentLoop.ParentFace.Surface;
              }
              if (surface is Plane)
              {
                Plane plane = surface as Plane;
                edge.Curve = new Line(line.Position + offset * plane.Normal, line.Direction);
              }
              else if (surface is Cone)
              {
                Cone cone = surface as Cone;
                // The point on the offset cone nearest the old line position is found via its
                // parameters, and the line keeps its direction.
                Vector3 position = cone.EvaluatePosition(cone.NearParameters(line.Position));
                edge.Curve = new Line(position, line.Direction);
              }
            }
          }
                // Reevaluate the arc positions and radii
          else if (edge.Curve is Arc)
          {
            Arc arc = edge.Curve as Arc;

            // pick a surface from the coedge
            if (edge.ForwardCoedge != null && edge.ReversedCoedge != null)
            {
              var surface1 = edge.ForwardCoedge.ParentLoop.ParentFace.Surface;
              var surface2 = edge.ReversedCoedge.ParentLoop.ParentFace.Surface;

              Curve[] intersections = Intersect.SurfaceSurface(surface1, surface2);
              if (intersections != null && intersections.Length == 1)
              {
                Arc newArc = intersections[0] as Arc;
                // Keeps the old arc's normal and takes the centre and radius from the
                // intersection. If the intersection is not an Arc, the cast yields null and the
                // exception makes Expand return false.
                edge.Curve = new Arc(newArc.Centre, arc.Normal, newArc.Radius);
              }
              else
              {
                Trace.WriteLine("Offset.Expand failed with: Unexpected number of intersections");
                return false;
              }
            }
            else
            {
              // Otherwise use the imediate surface
              Surface surface = null;
              if (edge.ForwardCoedge != null)
              {
                surface = edge.ForwardCoedge.ParentLoop.ParentFace.Surface;
              }
              else
              {
                surface = edge.ReversedCoedge.ParentLoop.ParentFace.Surface;
              }
              if (surface is Plane)
              {
                Plane plane = surface as Plane;
                // A boundary arc on a plane moves with the plane along its normal, with the same
                // radius.
                edge.Curve = new Arc(arc.Centre + offset * plane.Normal, arc.Normal, arc.Radius);
              }
              else if (surface is Cone)
              {
                Cone cone = surface as Cone;
                // On a cone face, the arc centre shifts by offset * cos(angle) against the axis and
                // the radius by offset * sin(angle), following the cone normal.
                Vector3 centre = arc.Centre - offset * cone.CosAngle * cone.Axis;
                double radius = arc.Radius + offset * cone.SinAngle;
                edge.Curve = new Arc(centre, arc.Normal, radius);
              }
            }
          }
          else
          {
            Trace.WriteLine("Offset.Expand failed with: Curve type is not supported");
            return false;
          }
        }
        // Offset the vertices
        var multiFaceVertices = new List<Vertex>();
        // Vertices are placed last, because most cases read the edge curves rebuilt above.
        foreach (var vertex in solid.VertexList)
        {
          // Test this vertices faces are planes
          var faceList = vertex.GetFaces();
          bool allPlanar = true;
          // Faces lying on the same plane count once, so a vertex in the middle of a flat region
          // sees one plane.
          var planeList = GetDistinctFacePlanes(faceList, out allPlanar);
          
          if (allPlanar)
          {
            // Deal with the different number of faces differently
            switch (planeList.Count)
            {
              case 1:
                // A single distinct plane means the vertex only needs the same shift along the
                // normal as its plane.
                vertex.Position = vertex.Position + offset * planeList[0].Normal;
                break;

              case 2:
                // With two planes, two edge lines of different directions are intersected. Failing
                // that, the vertex is projected onto the first edge's new curve.
                var nonColinearLineList = GetNonColinearLines(vertex.EdgeList);
                Vector3? nonColinearPoint = null;
                if (nonColinearLineList.Count > 1)
                {
                  nonColinearPoint = Intersect.LineLine(nonColinearLineList[0], nonColinearLineList[1]);
                }
                if (nonColinearPoint != null)
                {
                  vertex.Position = nonColinearPoint.Value;
                }
                else
                {
                  var line = vertex.EdgeList[0].Curve;
                  vertex.Position = line.EvaluatePosition(line.NearParameter(vertex.Position));
                }
                break;

              case 3:
                // Three planes meet in one point. If that point is null, two distinct edge lines
                // are tried; with fewer than two such lines, the position is left unchanged.
                Vector3? intPoint = Intersect.PlanePlanePlane(planeList[0], planeList[1], planeList[2]);
                if (intPoint != null)
                {
                  vertex.Position = intPoint.Value;
                }
                else
                {
                  var nonColinearLines = GetNonColinearLines(vertex.EdgeList);
                  if (nonColinearLines.Count > 1)
                  {
                    intPoint = Intersect.LineLine(nonColinearLines[0], nonColinearLines[1]);
                    if (intPoint.HasValue)
                      vertex.Position = intPoint.Value;
                    else
                    {
                      Trace.WriteLine("Offset.Expand failed with: cannot find intersection point");
                      return false;
                    }
                  }
                }
                break;

              default:
                List<Vector3> intPoints = new List<Vector3>();
                // Intersects cyclic triples of planes. Four planes give (0,1,2), (1,2,3), (2,3,0)
                // and (3,0,1).
                for (int i = 0; i < planeList.Count; i++)
                {
                  Vector3? point = Intersect.PlanePlanePlane(planeList[i], planeList[(i + 1) % planeList.Count], planeList[(i + 2) % planeList.Count]);
                  if (point.HasValue)
                  {
                    intPoints.Add(point.Value);
                  }
                }
                // A match needs every point to equal the first under the Vector3 != operator. With
                // no points there is no match.
                bool match = false;
                if (intPoints.Count > 0)
                {
                  match = true;
                  for (int i = 1; i < intPoints.Count; i++)
                  {
                    if (intPoints[0] != intPoints[i])
                    {
                      match = false;
                    }
                  }
                }

                if (match)
                {
                  vertex.Position = intPoints[0];                  
                }
                else
                {
                  bool matched = false;
                  foreach(var candidatePoint in intPoints)
                  {
                    var maxDist = 0.0;
                    foreach (var plane in planeList)
                    {
                      // For each candidate point, the largest residual |Normal % p + Distance|
                      // over all planes is found. The first candidate within DistanceTolerance of
                      // every plane is accepted.
                      var dist = System.Math.Abs(plane.Normal % candidatePoint + plane.Distance);
                      if (dist > maxDist)
                      {
                        maxDist = dist;
                      }
                    }

                    if (maxDist < Intersect.DistanceTolerance)
                    {
                      vertex.Position = candidatePoint;
                      matched = true;
                      break;
                    }                    
                  }
                  if (matched)
                  {
                    continue;
                  }

                  // These vertices are fixed after every other vertex has moved, because the fixes
                  // read the positions of neighbouring vertices.
                  multiFaceVertices.Add(vertex);
                }
                break;
            }
          }
          else  // not all planar
          {
            // A vertex on a single closed arc has that edge listed twice. It is projected onto the
            // new arc.
            if (vertex.EdgeList.Count == 2 && vertex.EdgeList[0] == vertex.EdgeList[1] && vertex.EdgeList[0].Curve is Arc)
            {
              Arc arc = vertex.EdgeList[0].Curve as Arc;
              vertex.Position = arc.EvaluatePosition(arc.NearParameter(vertex.Position));     
            }
            else
            {
              // Otherwise two edge lines of different directions are intersected. With fewer than
              // two such lines, the position stays as it was.
              var nonColinearLines = GetNonColinearLines(vertex.EdgeList);
              if (nonColinearLines.Count > 1)
              {
                var intPoint = Intersect.LineLine(nonColinearLines[0], nonColinearLines[1]);
                if (intPoint.HasValue)
                  vertex.Position = intPoint.Value;
                else
                {
                  Trace.WriteLine("Offset.Expand failed with: LineLine gave null intersection");
                  return false;
                }
              }
            }
          }
        }
        foreach (var vertex in multiFaceVertices)
        {
          // Both coedges are needed, because the fixes walk across partner coedges from face to
          // face.
          bool allEdgesAttached = true;
          foreach(var edge in vertex.EdgeList)
          {
            if (edge.ForwardCoedge == null)
            {
              allEdgesAttached = false;
              break;
            }
            if (edge.ReversedCoedge == null)
            {
              allEdgesAttached = false;
              break;
            }
          }
          if (allEdgesAttached)
          {
            bool resolved;
            // Four edges are handled by splitting the vertex in two. Any other count is handled by
            // cutting the corner with a triangle fan.
            if (vertex.EdgeList.Count == 4)
            {
              resolved = FourFaceAtVertex(vertex);
            }
            else
            {
              resolved = MultiFaceAtVertex(vertex, offset);
            }
            if (!resolved)
            {
              Trace.WriteLine("Offset.Expand failed with: Cannot fix a multi-face vertex");
              return false;
            }
          }
          else
          {
            Trace.WriteLine("Offset.Expand failed with: Cannot fix a multi-face vertex where the edges are not stitched");
            return false;
          }
        }

        // These lines were built from estimated end points. They are rebuilt from the final vertex
        // positions, after the multi-face fixes have run.
        foreach(var edge in mod)
        {
          var dir = (edge.EndVertex.Position - edge.StartVertex.Position);
          Vector3 lineDir = dir.GetNormalizedCopy();
          Line line = new Line(edge.StartVertex.Position, lineDir);
          edge.Curve = line;
        }

      }
      catch (Exception ex)
      {
        Trace.WriteLine($"Offset.Expand failed with: {ex.Message}");
        return false;
      }

      return true;
    }    
    
    /// <summary>
    /// Handle the multi-face vertex by cutting it off with a fan of triangular faces.
    /// </summary>
    /// <param name="vertex">The vertex to replace.</param>
    /// <param name="offset">The offset distance, used to limit the size of the cut.</param>
    /// <returns>True if the vertex was replaced.</returns>
    private static bool MultiFaceAtVertex(Vertex vertex, double offset)
    {
      // Proceeds only when each face around the vertex contributes exactly one edge pair, so the
      // faces form a single ring.
      if (vertex.GetFaces().Count == vertex.EdgeList.Count)
      {
        var coedge = vertex.EdgeList[0].ForwardCoedge;
        // Chooses the coedge of edge 0 that ends at the vertex.
        if (coedge.StartVertex == vertex) 
        {
          coedge = coedge.PartnerCoedge;
        }
        var initialCoedge = coedge;
        var coedgeList = new List<Coedge>();
        for (int i = 0; i < vertex.EdgeList.Count; i++)
        {
          coedgeList.Add(coedge);
          // The next coedge in the same loop leaves the vertex, and its partner in the
          // neighbouring face arrives at it again. This steps once around the vertex.
          coedge = coedge.NextCoedge.PartnerCoedge;
        }
        // Arriving back at the first coedge after exactly one step per edge confirms that the ring
        // is closed.
        if (coedge == initialCoedge)
        {
          // The cut size is the smaller of 10% of |offset| and a running 5% of each edge length
          // seen so far. For example, an offset of 2 gives 0.2, and a 3-long edge then lowers it
          // to 0.15.
          double distTest = 0.1*System.Math.Abs(offset);
          var posToModMap = new Dictionary<Coedge, Vector3>();
          foreach (var checkCoedge in coedgeList)
          {
            var edgeLen = (checkCoedge.StartVertex.Position - checkCoedge.EndVertex.Position).Length();

            //max distance of vertex modification is limited to 5% of face edge lengths around this vertex
            if (edgeLen*0.05 < distTest)
            {
              distTest = edgeLen*0.05;
            }
            var direction = (checkCoedge.StartVertex.Position - checkCoedge.EndVertex.Position).GetNormalizedCopy();
            // Moves from the vertex toward the edge's far end, then projects onto the edge line.
            // The edge curve must be a Line, or the null cast throws.
            var pos = checkCoedge.EndVertex.Position + distTest * direction;
            Line edgeCurve = checkCoedge.Edge.Curve as Line;
            pos = edgeCurve.EvaluatePosition(edgeCurve.NearParameter(pos));
            posToModMap.Add(checkCoedge, pos);
          }
          var newEdgeList = new Edge[coedgeList.Count];
          CreateTriangleFan(vertex.ParentSolid, posToModMap.Values.ToArray(), newEdgeList);
          for (var i = 0; i < coedgeList.Count; i++)
          {
            var currCoedge = coedgeList[i];
            var currEdge = currCoedge.Edge;
            // newEdgeList[i].StartVertex is the fan vertex made from coedge i's point.
            var newV = newEdgeList[i].StartVertex;

            if (currEdge.StartVertex == vertex)
            {
              currEdge.StartVertex = newV;
            }
            else
            {
              currEdge.EndVertex = newV;
            }
            newV.EdgeList.Add(currEdge);
            // The old edge moves from the removed corner to the new fan vertex.
            vertex.EdgeList.Remove(currEdge);

            var nextCoedge = currCoedge.NextCoedge;
            var indexOfNextCoedge = nextCoedge.ParentLoop.CoedgeList.IndexOf(nextCoedge);
            // The fan's outer edge i is inserted into the face just before the coedge that left
            // the old vertex. This closes the face around its cut corner.
            var newCoedge = new Coedge(nextCoedge.ParentLoop, newEdgeList[i], Coedge.Direction.Forward);
            nextCoedge.ParentLoop.CoedgeList.Insert(indexOfNextCoedge, newCoedge);
          }
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Builds n new vertices from the points, n outer edges joining each point to the next
    /// (wrapping), and n-3 diagonals from point 0. These bound n-2 triangles. For example, 5 points
    /// give diagonals 0-2 and 0-3 and three triangles. Fewer than 3 points make a negative array
    /// size and throw.
    /// </summary>
    private static void CreateTriangleFan(BrepSolid brep, Vector3[] positionArray, Edge[] outerEdgeArray)
    {
      var vertArray = new Vertex[positionArray.Length];
      for (int i = 0; i < positionArray.Length; i++)
      {
        vertArray[i] = new Vertex(positionArray[i]);
      }

      for (int i = 0; i < vertArray.Length; i++)
      {
        outerEdgeArray[i] = new Edge(vertArray[i], vertArray[(i + 1)%vertArray.Length]);
      }

      var edgeArray = new Edge[vertArray.Length-3];
      for (int i = 0; i < vertArray.Length-3; i++)
      {
        
        edgeArray[i] = new Edge(vertArray[0],vertArray[i + 2]);
      }

      //Triangles, subtract 2 points.
      var faceCount = vertArray.Length - 2;      
      // With three points, one triangle uses the negated normal and the outer edges in reverse
      // order, 2, 1, 0.
      if (faceCount == 1)
      {
        var normal = -Functions.CalculateNormal(positionArray.ToList());
        var plane = new Plane(positionArray[0], normal);
        var faceX = new Face(plane);
        var loop = faceX.AddLoop();
        loop.AddCoedge(outerEdgeArray[2], Coedge.Direction.Reversed);
        loop.AddCoedge(outerEdgeArray[1], Coedge.Direction.Reversed);
        loop.AddCoedge(outerEdgeArray[0], Coedge.Direction.Reversed);
        brep.AddFace(faceX);
      }
      else
      {
        for (int i = 0; i < faceCount; i++)
        {
          // Each triangle takes points 0, i+2 and i+1, in that order.
          var triangPoints = new List<Vector3>()
          {
            positionArray[0],
            positionArray[i + 2],
            positionArray[i + 1]
          };
          var normal = Functions.CalculateNormal(triangPoints);
          var plane = new Plane(triangPoints[0], normal);
          var faceX = new Face(plane);
          var loop = faceX.AddLoop();
          // The last triangle closes with outer edge n-1, which runs from the last point back to
          // point 0. The others close with diagonal i, used forward.
          if (i == faceCount - 1)
          { //last edge
                      loop.AddCoedge(outerEdgeArray[i + 2], Coedge.Direction.Reversed);
          }
          else
          {
            loop.AddCoedge(edgeArray[i], Coedge.Direction.Forward);
          }

          loop.AddCoedge(outerEdgeArray[i + 1], Coedge.Direction.Reversed);
          // The first triangle uses outer edge 0. Later triangles reuse the previous diagonal
          // reversed, so that each diagonal is traversed once in each direction.
          if (i == 0)
          {//first edge
          loop.AddCoedge(outerEdgeArray[0], Coedge.Direction.Reversed);
          }
          else
          {
            loop.AddCoedge(edgeArray[i - 1], Coedge.Direction.Reversed);
          }
          brep.AddFace(faceX);
        }
      }
      
    }

    /// <summary>
    /// For this case the vertex gets split into two new vertices.
    /// based on the intersection extension of the angle planes,
    /// to compare the two intersections distance to the input vertex.
    /// the correct intersection is selected.
    /// </summary>
    /// <param name="vertex">The vertex to split.</param>
    /// <returns>True when the vertex was split.</returns>
    private static bool FourFaceAtVertex(Vertex vertex)
    {
      // The method returns true unless an exception occurs, which Expand's catch reports as
      // failure.
      bool success = true;
      var loopList = new List<Loop>();
      Coedge currCoedge = null;
      // Starts in the loop of edge 0's reversed coedge and keeps the last coedge in that loop that
      // leaves the vertex.
      loopList.Add(vertex.EdgeList[0].ReversedCoedge.ParentLoop);
      foreach (var coedge in loopList[0].CoedgeList)
      {
        if (coedge.StartVertex == vertex)
        {
          currCoedge = coedge;
        }
      }

      //get a list of the four faces on either side of the vertex
      //0 to 3 order of linking by previous
      var nextCoedge = currCoedge.PartnerCoedge;
      // Each partner step crosses to the neighbouring face, and each next step moves on to the
      // coedge leaving the vertex there. This collects the four loops in order around the vertex.
      var nextNextCoedge = nextCoedge.NextCoedge;
      loopList.Add(nextCoedge.ParentLoop);
      var nextnextCoedge = nextNextCoedge.PartnerCoedge;
      var nextnextnextCoedge = nextnextCoedge.NextCoedge;
      loopList.Add(nextnextCoedge.ParentLoop);
      var nextnextnextnextCoedge = nextnextnextCoedge.PartnerCoedge;
      var nextnextnextnextnextCoedge = nextnextnextnextCoedge.NextCoedge;
      loopList.Add(nextnextnextnextCoedge.ParentLoop);

      var planeList = new List<Plane>();
      foreach (var loop in loopList)
      {
        planeList.Add(loop.ParentFace.Surface as Plane);
      }
      
      // Edges 0 and 2 and edges 1 and 3 are alternating pairs around the vertex. One pair is moved
      // to the new vertex.
      var edge0 = nextnextCoedge.Edge;
      var edge1 = nextnextnextnextCoedge.Edge;
      var edge2 = nextnextnextCoedge.Edge;
      var edge3 = nextnextnextnextnextCoedge.Edge;

      // Intersects each cyclic triple of the four face planes. Each plane must be a Plane, or a
      // null reaches the intersection.
      var intPt0 = Intersect.PlanePlanePlane(planeList[0], planeList[1], planeList[2]);
      var intPt1 = Intersect.PlanePlanePlane(planeList[1], planeList[2], planeList[3]);
      var intPt2 = Intersect.PlanePlanePlane(planeList[2], planeList[3], planeList[0]);
      var intPt3 = Intersect.PlanePlanePlane(planeList[3], planeList[0], planeList[1]);
      //Distance test
      bool test02 = false;
      // The pair whose points are all non-null is chosen. When all four exist, the squared
      // distances of intPt0 and intPt3 to currCoedge's other end decide the pair.
      if (intPt1 == null || intPt3 == null)
      {
        test02 = true;
      }
      else if (intPt0 == null || intPt2 == null)
      {
        test02 = false;
      }
      else
      {
        var dist0 = (intPt0.Value - currCoedge.EndVertex.Position).LengthSquared();
        var dist2 = (intPt3.Value - currCoedge.EndVertex.Position).LengthSquared();
        test02 = dist0 < dist2;
      }
      if (test02)
      {
        //info0,2
        vertex.Position = intPt0.Value;
        Vertex nextVertex = new Vertex(intPt2.Value);
        if (edge1.StartVertex == vertex)
        {
          edge1.StartVertex = nextVertex;
        }
        else if (edge1.EndVertex == vertex)
        {
          edge1.EndVertex = nextVertex;
        }
        nextVertex.EdgeList.Add(edge1);

        if (edge3.StartVertex == vertex)
        {
          edge3.StartVertex = nextVertex;
        }
        else if (edge3.EndVertex == vertex)
        {
          edge3.EndVertex = nextVertex;
        }
        nextVertex.EdgeList.Add(edge3);

        vertex.EdgeList.Remove(edge1);
        vertex.EdgeList.Remove(edge3);

        //Add the new edge
        Edge newEdge = new Edge(vertex, nextVertex);
        Coedge newCoedge = new Coedge(loopList[0], newEdge, Coedge.Direction.Reversed);
        var indexOfChangedEdge = loopList[0].CoedgeList.IndexOf(currCoedge);
        loopList[0].CoedgeList.Insert(indexOfChangedEdge, newCoedge);// reverse because on this face it is edge

        Coedge newNextCoedge = new Coedge(loopList[2], newEdge, Coedge.Direction.Forward);
        var indexOfNextChangedEdge = loopList[2].CoedgeList.IndexOf(nextnextnextCoedge);
        loopList[2].CoedgeList.Insert(indexOfNextChangedEdge, newNextCoedge); //forward because on this face it is not
      }
      else
      {
        //info1,3
        vertex.Position = intPt3.Value;
        Vertex nextVertex = new Vertex(intPt1.Value);
        if (edge0.StartVertex == vertex)
        {
          edge0.StartVertex = nextVertex;
        }
        else if (edge0.EndVertex == vertex)
        {
          edge0.EndVertex = nextVertex;
        }
        nextVertex.EdgeList.Add(edge0);

        if (edge2.StartVertex == vertex)
        {
          edge2.StartVertex = nextVertex;
        }
        else if (edge2.EndVertex == vertex)
        {
          edge2.EndVertex = nextVertex;
        }
        nextVertex.EdgeList.Add(edge2);

        vertex.EdgeList.Remove(edge0);
        vertex.EdgeList.Remove(edge2);

        //Add the new edge
        Edge newEdge = new Edge(vertex, nextVertex);
        Coedge newCoedge = new Coedge(loopList[1], newEdge, Coedge.Direction.Forward); // forward because on this face it is not
        var indexOfChangedEdge = loopList[1].CoedgeList.IndexOf(nextNextCoedge);
        loopList[1].CoedgeList.Insert(indexOfChangedEdge, newCoedge);

        Coedge newNextCoedge = new Coedge(loopList[3], newEdge, Coedge.Direction.Reversed);  //reverse because on this face it is edge
        var indexOfNextChangedEdge = loopList[3].CoedgeList.IndexOf(nextnextnextnextnextCoedge);
        loopList[3].CoedgeList.Insert(indexOfNextChangedEdge, newNextCoedge);

      }
      return success;
    }

    /// <summary>
    /// Keeps the first line edge of each direction, treating parallel and antiparallel lines within
    /// AngularTolerance as the same. Arc edges are skipped.
    /// </summary>
    private static List<Line> GetNonColinearLines(List<Edge> edgeList)
    {
      var lineList = new List<Line>();
      foreach(var edge in edgeList)
      {
        if (edge.Curve is Line)
        {
          var line = edge.Curve as Line;
          var compInList = false;
          foreach (var entry in lineList)
          {
            if (System.Math.Abs(entry.Direction % line.Direction) > 1.0 - Intersect.AngularTolerance)
            {
              compInList = true;
            }
          }

          if (!compInList)
          {
            lineList.Add(line);
          }
        }
      }
    return lineList;
    }

    /// <summary>
    /// Drops a plane that faces the same way within AngularTolerance and lies within
    /// DistanceTolerance of one already kept. Opposite-facing planes stay separate. allPlanar turns
    /// false on any face that is not a plane.
    /// </summary>
    private static List<Plane> GetDistinctFacePlanes(List<Face> faceList, out bool allPlanar)
    {
      var planeList = new List<Plane>();
      allPlanar = true;
      foreach (var face in faceList)
      {
        if (face.Surface is Plane)
        {
          var plane = face.Surface as Plane;
          var compInList = false;
          foreach (var entry in planeList)
          {
            if (entry.Normal % plane.Normal > 1.0 - Intersect.AngularTolerance &&
              System.Math.Abs(entry.Distance - plane.Distance) < Intersect.DistanceTolerance)
            {
              compInList = true;
              break;
            }
          }

          if (!compInList)
          {
            planeList.Add(plane);
          }
        }
        else
        {
          allPlanar = false;
        }
      }
      return planeList;
    }
  }
}

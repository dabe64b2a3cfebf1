/*
 * Creates loops and planar faces for profile shapes in the XY plane. These are a full-circle hole
 * loop, a face bounded by one arc edge, a regular polygon sampled on a circle, and a face through
 * arbitrary points. Each method writes any exception message to the trace and returns false. The
 * faces are assigned last, so they stay null on failure. Every face here lies on a Plane surface.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BIMConnect.Tools
{
    internal static class FaceGenerator
    {
        /// <summary>
        /// The loop is one edge that starts and ends at the same vertex, (radius, 0, 0), on a full
        /// circle about the Z axis, with its coedge reversed. Because loop is assigned before
        /// AddCoedge, a false return can still leave loop set.
        /// </summary>
        internal static bool GenerateHoleLoopCircle(double radius, out TALLENEX.Shared.Geometry.SolidModel.Loop loop)
        {
            loop = null;
            try
            {
                TALLENEX.Shared.Geometry.SolidModel.Vertex vertex = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(radius, 0, 0));
                TALLENEX.Shared.Geometry.SolidModel.Arc arc = new TALLENEX.Shared.Geometry.SolidModel.Arc(TALLENEX.Shared.Geometry.Vector3.Zero, TALLENEX.Shared.Geometry.Vector3.ZAxis, radius);
                TALLENEX.Shared.Geometry.SolidModel.Edge edge = new TALLENEX.Shared.Geometry.SolidModel.Edge(vertex, vertex, arc);
                loop = new TALLENEX.Shared.Geometry.SolidModel.Loop();
                loop.AddCoedge(edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Places both end vertices on the circle of the given radius at angles sa and ea and joins
        /// them with one edge on that circle. That single coedge forms the only loop of a face
        /// whose plane is built from the Z axis and 0.
        /// </summary>
        internal static bool MakeArcFace(double radius, double sa, double ea, out TALLENEX.Shared.Geometry.SolidModel.Face face)
        {
            bool succeeded = true;
            face = null;
            try
            {
                // Angles are in Radials
                TALLENEX.Shared.Geometry.SolidModel.Vertex v0 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(radius * Math.Cos(sa), radius * Math.Sin(sa), 0));
                TALLENEX.Shared.Geometry.SolidModel.Vertex v1 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(radius * Math.Cos(ea), radius * Math.Sin(ea), 0));
                TALLENEX.Shared.Geometry.SolidModel.Arc arc = new TALLENEX.Shared.Geometry.SolidModel.Arc(TALLENEX.Shared.Geometry.Vector3.Zero, TALLENEX.Shared.Geometry.Vector3.ZAxis, radius);
                TALLENEX.Shared.Geometry.SolidModel.Edge e = new TALLENEX.Shared.Geometry.SolidModel.Edge(v0, v1, arc);
                TALLENEX.Shared.Geometry.SolidModel.Loop loop = new TALLENEX.Shared.Geometry.SolidModel.Loop();
                loop.AddCoedge(e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                TALLENEX.Shared.Geometry.SolidModel.Surface surface = new TALLENEX.Shared.Geometry.SolidModel.Plane(TALLENEX.Shared.Geometry.Vector3.ZAxis, 0);
                face = new TALLENEX.Shared.Geometry.SolidModel.Face(surface, new TALLENEX.Shared.Geometry.SolidModel.Loop[] { loop });
            }
            catch (Exception ex)
            {
                succeeded = false;
                Trace.WriteLine(ex.Message);
            }
            return succeeded;
        }

        /// <summary>
        /// Unlike MakeArcFace, sa and ea are in degrees here, and each point uses sine for X and
        /// cosine for Y, so angle 0 lies at (0, radius). Exactly slices vertices are made, starting
        /// at sa and stepping by (ea - sa) / slices, so ea itself is never reached; for 0 to 360
        /// this spaces the points evenly around the circle.
        /// </summary>
        internal static bool MakeArcPolygonSlicedFace(double radius, double sa, double ea, int slices, out TALLENEX.Shared.Geometry.SolidModel.Face face)
        {
            bool succeeded = true;
            face = null;
            try
            {
                double increment = (ea - sa) / slices;
                double deg2rad = Math.PI / 180.0;
                int numpoints = slices;
                TALLENEX.Shared.Geometry.SolidModel.Vertex[] vertices = new TALLENEX.Shared.Geometry.SolidModel.Vertex[numpoints];

                for (int i = 0; i < numpoints; i++)
                {
                    vertices[i] = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(radius * Math.Sin((sa + i * increment) * deg2rad), radius * Math.Cos((sa + i * increment) * deg2rad), 0));
                }

                // The plane normal is computed from the generated points rather than fixed to an
                // axis.
                TALLENEX.Shared.Geometry.Vector3 norm = TALLENEX.Shared.Geometry.Functions.CalculateNormal(vertices.Select(x => x.Position).ToList());

                TALLENEX.Shared.Geometry.SolidModel.Loop loop = new TALLENEX.Shared.Geometry.SolidModel.Loop();
                for (int i = 0; i < numpoints; i++)
                {
                    // The modulo makes the last edge run from the final vertex back to vertex 0,
                    // which closes the loop. Each edge is also recorded in its start vertex's
                    // EdgeList.
                    TALLENEX.Shared.Geometry.SolidModel.Edge e = new TALLENEX.Shared.Geometry.SolidModel.Edge(vertices[i], vertices[(i + 1) % numpoints]);
                    vertices[i].EdgeList.Add(e);
                    loop.AddCoedge(e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                }
                TALLENEX.Shared.Geometry.SolidModel.Surface surface = new TALLENEX.Shared.Geometry.SolidModel.Plane(norm, 0);
                face = new TALLENEX.Shared.Geometry.SolidModel.Face(surface, new TALLENEX.Shared.Geometry.SolidModel.Loop[] { loop });
            }
            catch (Exception ex)
            {
                succeeded = false;
                Trace.WriteLine(ex.Message);
            }
            return succeeded;
        }

        /// <summary>
        /// Six slices over 0 to 360 degrees step by 60, giving vertices at 0, 60, ..., 300 degrees.
        /// Vertex 1, for example, is (0.866 r, 0.5 r, 0), because X uses sine and Y uses cosine.
        /// </summary>
        internal static bool MakeHexagonFace(double radius, out TALLENEX.Shared.Geometry.SolidModel.Face face)
        {
            return MakeArcPolygonSlicedFace(radius, 0, 360, 6, out face);
        }

        /// <summary>
        /// Leaves loop building to MakePolygonLoop and returns false if that fails. The plane
        /// normal is calculated from all the given points.
        /// </summary>
        internal static bool MakePolygonFace(TALLENEX.Shared.Geometry.Vector3[] pointArray, out TALLENEX.Shared.Geometry.SolidModel.Face face)
        {
            bool succeeded = true;
            face = null;
            try
            {
                TALLENEX.Shared.Geometry.SolidModel.Loop loop;
                if (!TALLENEX.Shared.Geometry.SolidModel.Construct.MakePolygonLoop(pointArray, out loop))
                    return false;

                TALLENEX.Shared.Geometry.SolidModel.Surface surface = new TALLENEX.Shared.Geometry.SolidModel.Plane(TALLENEX.Shared.Geometry.Functions.CalculateNormal(new List<TALLENEX.Shared.Geometry.Vector3>(pointArray)), 0);
                face = new TALLENEX.Shared.Geometry.SolidModel.Face(surface, new TALLENEX.Shared.Geometry.SolidModel.Loop[] { loop });
            }
            catch (Exception ex)
            {
                succeeded = false;
                Trace.WriteLine(ex.Message);
            }
            return succeeded;
        }
    }
}

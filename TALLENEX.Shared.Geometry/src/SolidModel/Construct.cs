/*
 * Builds boundary-representation geometry by hand. It makes flat profile faces (circles, rings,
 * rectangles, tubes, channels, I, T, L and U sections, circular segments), closed edge loops from
 * point lists, and two solids: a truncated cone and a countersunk bolt. Every builder follows one
 * path: create Vertex objects, join them with straight Edges or Arc-carrying Edges, wrap each Edge
 * in a Coedge whose Direction sets the traversal sense, gather the coedges into a Loop, and pair
 * loops with a Plane or Cone surface in a Face. Hollow faces list the outer loop first and the
 * inner one second. The solids share each circular Edge between two faces and wrap the faces in
 * Shell, Lump and BrepSolid. The class holds no state, and each method returns a bool with its
 * result in an out parameter, catching every exception rather than letting it propagate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Contains functions for 'manually' constructing BRepSolid's
    /// </summary>
    public static class Construct
    {
        /// <summary>
        /// e.g. for constructing a circular brep from a circle on XY plane
        /// 
        ///    _----_       
        ///  .'      '.     
        /// |          |    
        /// |          |    
        /// |      R-->X    
        /// |          |    
        ///  '.      .'     
        ///    '----'       
        /// </summary>
        public static bool MakeCircleFace(double radius, out Face face)
        {
            // The whole circle is one closed Edge whose start and end are the same Vertex at
            // (radius, 0, 0), and the Arc centred on the origin with +Z as its axis supplies the
            // curve. A radius of 1 puts that seam point at (1, 0, 0).
            try
            {
            // typical loop - counter clockwise on XY plane
            Vertex v0 = new Vertex(new Vector3(radius, 0, 0));
            Arc arc = new Arc(Vector3.Zero, Vector3.ZAxis, radius);
            Edge e0 = new Edge(v0, v0, arc);
            // Forward here, while the inner circle of the hollow variants uses Reversed, so the
            // two loops of a hollow circular face differ only in radius and this flag.
            Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);

            Loop loop = new Loop(new Coedge[] { ce0 });
            Surface surf = new Plane(Vector3.ZAxis, 0);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception ex)
            {
                // On any exception the face is null and only the exception message is written to
                // the trace listeners; the caller just sees false.
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Same single-edge circular face in an arbitrary plane given by a centre and two in-plane
        /// axes. The normal is the normalised x * y, and the seam vertex sits radius along x from
        /// the centre, so x should be unit length for that vertex to lie on the arc: with x = (2,
        /// 0, 0) and radius 5 it lands 10 from the centre while the arc has radius 5.
        /// </summary>
        public static bool MakeCircleFace(double radius, Vector3 centre, Vector3 x, Vector3 y, out Face face)
        {
            try
            {
            // typical loop
            Vector3 normal = (x * y).GetNormalizedCopy();
            Vertex v0 = new Vertex(centre + radius * x);
            Arc arc = new Arc(centre, normal, radius);
            Edge e0 = new Edge(v0, v0, arc);
            Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);

            Loop loop = new Loop(new Coedge[] { ce0 });
            Surface surf = new Plane(normal, centre % normal);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Variant taking only a normal: x is just an alias of normal and serves as both arc axis
        /// and plane normal. The seam vertex is placed radius along whatever direction
        /// GetAnyPerpendicular returns, so that method, not the caller, decides where on the circle
        /// the seam sits.
        /// </summary>
        public static bool MakeCircleFace(double radius, Vector3 centre, Vector3 normal, out Face face)
        {
            try
            {
            // typical loop
            Vector3 x = normal;
            Vertex v0 = new Vertex(centre + radius * normal.GetAnyPerpendicular());
            Arc arc = new Arc(centre, x, radius);
            Edge e0 = new Edge(v0, v0, arc);
            Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);

            Loop loop = new Loop(new Coedge[] { ce0 });
            Surface surf = new Plane(x, centre % x);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// e.g. for constructing a circular brep from a circle on XY plane
        /// 
        ///    _----_       
        ///  .'.____.'.     
        /// | / .--. \ | 
        /// |/ / .--. \|
        /// | | |  | | R-->X    
        /// |\ \'--'/ /|
        /// | '.____.' |    
        ///  '.      .'     
        ///    '----'       
        /// </summary>
        public static bool MakeCircleHollowFace(double outerRadius, double thickness, out Face face)
        {
            // The outer circle is built exactly as in MakeCircleFace. The inner circle then reuses
            // the local variables v0, arc, e0 and ce0 for new objects, which leaves the objects
            // already held by outerLoop unchanged.
            try
            {
                // typical loop
                Vertex v0 = new Vertex(new Vector3(outerRadius, 0, 0));
                Arc arc = new Arc(Vector3.Zero, Vector3.ZAxis, outerRadius);
                Edge e0 = new Edge(v0, v0, arc);
                Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);

                Loop outerLoop = new Loop(new Coedge[] { ce0 });

                // inner loop reversed
                v0 = new Vertex(new Vector3(outerRadius - thickness, 0, 0));
                // Inner radius is outerRadius - thickness: outer 50 with thickness 5 gives an
                // inner circle of radius 45 with its seam at (45, 0, 0). A thickness of
                // outerRadius or more gives a zero or negative radius, passed straight on to Arc.
                arc = new Arc(Vector3.Zero, Vector3.ZAxis, outerRadius - thickness);
                e0 = new Edge(v0, v0, arc);
                // Both circles share centre and +Z arc axis, so the Reversed flag is what gives
                // the inner boundary its opposite sense.
                ce0 = new Coedge(null, e0, Coedge.Direction.Reversed);

                Loop innerLoop = new Loop(new Coedge[] { ce0 });

                Surface surf = new Plane(Vector3.ZAxis, 0);
                // The outer loop is listed first and the inner second, the order used by every
                // hollow builder in this class.
                face = new Face(surf, new Loop[] { outerLoop, innerLoop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Arbitrary-plane ring that takes the inner radius directly instead of a thickness, builds
        /// both circles about the normalised x * y normal with their seams along x, and again marks
        /// the inner loop Reversed. The caller keeps innerRadius below outerRadius; outer 20 with
        /// inner 15 gives a ring 5 wide.
        /// </summary>
        public static bool MakeCircleHollowFace(double outerRadius, double innerRadius, Vector3 centre, Vector3 x, Vector3 y, out Face face)
        {
            try
            {
            // typical loop
            Vector3 normal = (x * y).GetNormalizedCopy();
            Vertex v0 = new Vertex(centre + outerRadius * x);
            Arc arc = new Arc(centre, normal, outerRadius);
            Edge e0 = new Edge(v0, v0, arc);
            Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);

            Loop outerLoop = new Loop(new Coedge[] { ce0 });

            // inner loop reversed
            v0 = new Vertex(centre + innerRadius * x);
            arc = new Arc(centre, normal, innerRadius);
            e0 = new Edge(v0, v0, arc);
            ce0 = new Coedge(null, e0, Coedge.Direction.Reversed);

            Loop innerLoop = new Loop(new Coedge[] { ce0 });

            Surface surf = new Plane(normal, normal % centre);
            face = new Face(surf, new Loop[] { outerLoop, innerLoop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// creates a rectangular surface on the XY plane about the origin
        /// 
        /// </summary>
        public static bool MakeRectangleFace(double dimX, double dimY, out Face face)
        {
            try
            {
            // Corners are listed counter clockwise as seen from +Z, starting bottom-left: dimX 4
            // and dimY 2 give (-2,-1), (2,-1), (2,1), (-2,1), centred on the origin.
            Vertex[] verts = new Vertex[4];
            verts[0] = new Vertex(new Vector3(-dimX / 2, -dimY / 2, 0));
            verts[1] = new Vertex(new Vector3(dimX / 2, -dimY / 2, 0));
            verts[2] = new Vertex(new Vector3(dimX / 2, dimY / 2, 0));
            verts[3] = new Vertex(new Vector3(-dimX / 2, dimY / 2, 0));

            Edge[] edges = new Edge[4];
            // Edge i runs from corner i to corner (i + 1) mod 4, so edges[3] closes the rectangle
            // back to verts[0].
            edges[0] = new Edge(verts[0], verts[1]);
            edges[1] = new Edge(verts[1], verts[2]);
            edges[2] = new Edge(verts[2], verts[3]);
            edges[3] = new Edge(verts[3], verts[0]);

            // Each vertex is given the edge that starts at it; the edge ending there is not added
            // by this code.
            verts[0].AddEdge(edges[0]);
            verts[1].AddEdge(edges[1]);
            verts[2].AddEdge(edges[2]);
            verts[3].AddEdge(edges[3]);

            // All four coedges are Forward, so the loop follows the corner order above.
            Loop loop = new Loop(new Coedge[] { 
                        new Coedge(null, edges[0], Coedge.Direction.Forward),
                        new Coedge(null, edges[1], Coedge.Direction.Forward),
                        new Coedge(null, edges[2], Coedge.Direction.Forward),
                        new Coedge(null, edges[3], Coedge.Direction.Forward)});
            // This overload uses the two-vector Plane constructor (origin, then +Z), while the
            // centred overload below uses the normal-and-scalar form.
            Plane surf = new Plane(Vector3.Zero, Vector3.ZAxis);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception )
            {
                // This failure path writes no trace output, unlike the circular builders; it only
                // returns null and false.
                face = null;
                return false;
            }
        }
        /// <summary>
        /// Same rectangle translated so its middle sits at centre. It stays parallel to XY because
        /// the normal is fixed to +Z and centre only shifts the corners: centre (10, 5, 0) with
        /// dimX 4 and dimY 2 puts the first corner at (8, 4, 0).
        /// </summary>
        public static bool MakeRectangleFace(Vector3 centre, double dimX, double dimY, out Face face)
        {
            try
            {
            Vector3 normal = Vector3.ZAxis;
            Vertex[] verts = new Vertex[4];
            verts[0] = new Vertex(centre + new Vector3(-dimX / 2, -dimY / 2, 0));
            verts[1] = new Vertex(centre + new Vector3(dimX / 2, -dimY / 2, 0));
            verts[2] = new Vertex(centre + new Vector3(dimX / 2, dimY / 2, 0));
            verts[3] = new Vertex(centre + new Vector3(-dimX / 2, dimY / 2, 0));

            Edge[] edges = new Edge[4];
            edges[0] = new Edge(verts[0], verts[1]);
            edges[1] = new Edge(verts[1], verts[2]);
            edges[2] = new Edge(verts[2], verts[3]);
            edges[3] = new Edge(verts[3], verts[0]);

            verts[0].AddEdge(edges[0]);
            verts[1].AddEdge(edges[1]);
            verts[2].AddEdge(edges[2]);
            verts[3].AddEdge(edges[3]);

            Loop loop = new Loop(new Coedge[] { 
                        new Coedge(null, edges[0], Coedge.Direction.Forward),
                        new Coedge(null, edges[1], Coedge.Direction.Forward),
                        new Coedge(null, edges[2], Coedge.Direction.Forward),
                        new Coedge(null, edges[3], Coedge.Direction.Forward)});

            Surface surf = new Plane(normal, centre % normal);

            face = new Face(surf, new Loop[] { loop });

                return true;

            }
            catch (Exception )
            {
                face = null;
                return false;
            }
        }
        /// <summary>
        /// Rectangular tube section: an outer rectangle of dimX by dimY and an inner one shrunk by
        /// thickness on every side, both centred on centre and parallel to XY. The eight vertices
        /// and edges each share one array, outer in slots 0 to 3 and inner in slots 4 to 7.
        /// </summary>
        public static bool MakeRectangleHollowFace(Vector3 centre, double dimX, double dimY, double thickness, out Face face)
        {
            try
            {
            Vector3 normal = Vector3.ZAxis;
            // create outer loop
            Vertex[] verts = new Vertex[8];
            verts[0] = new Vertex(centre + new Vector3(-dimX / 2, -dimY / 2, 0));
            verts[1] = new Vertex(centre + new Vector3(dimX / 2, -dimY / 2, 0));
            verts[2] = new Vertex(centre + new Vector3(dimX / 2, dimY / 2, 0));
            verts[3] = new Vertex(centre + new Vector3(-dimX / 2, dimY / 2, 0));

            Edge[] edges = new Edge[8];
            edges[0] = new Edge(verts[0], verts[1]);
            edges[1] = new Edge(verts[1], verts[2]);
            edges[2] = new Edge(verts[2], verts[3]);
            edges[3] = new Edge(verts[3], verts[0]);

            verts[0].AddEdge(edges[0]);
            verts[1].AddEdge(edges[1]);
            verts[2].AddEdge(edges[2]);
            verts[3].AddEdge(edges[3]);

            Loop outerLoop = new Loop(new Coedge[] { 
                        new Coedge(null, edges[0], Coedge.Direction.Forward),
                        new Coedge(null, edges[1], Coedge.Direction.Forward),
                        new Coedge(null, edges[2], Coedge.Direction.Forward),
                        new Coedge(null, edges[3], Coedge.Direction.Forward)});

            // create inner loop
            double dimXInner = dimX - 2.0 * thickness;
            // Thickness comes off both sides, so each inner dimension loses 2 * thickness: dimX
            // 10, dimY 6 and thickness 1 give an 8 by 4 inner rectangle. A thickness of half the
            // smaller dimension or more collapses or inverts the inner rectangle.
            double dimYInner = dimY - 2.0 * thickness;
            // Inner corners use the same bottom-left-first counter clockwise order as the outer
            // ones.
            verts[4] = new Vertex(centre + new Vector3(-dimXInner / 2, -dimYInner / 2, 0));
            verts[5] = new Vertex(centre + new Vector3(dimXInner / 2, -dimYInner / 2, 0));
            verts[6] = new Vertex(centre + new Vector3(dimXInner / 2, dimYInner / 2, 0));
            verts[7] = new Vertex(centre + new Vector3(-dimXInner / 2, dimYInner / 2, 0));

            edges[4] = new Edge(verts[4], verts[5]);
            edges[5] = new Edge(verts[5], verts[6]);
            edges[6] = new Edge(verts[6], verts[7]);
            edges[7] = new Edge(verts[7], verts[4]);

            verts[4].AddEdge(edges[4]);
            verts[5].AddEdge(edges[5]);
            verts[6].AddEdge(edges[6]);
            verts[7].AddEdge(edges[7]);

            // The inner loop keeps the counter clockwise vertex order and gets its opposite sense
            // from Reversed coedges. The rounded MakeRectangleHollowFace overload instead lists
            // its inner vertices clockwise and keeps them Forward.
            Loop innerLoop = new Loop(new Coedge[] { 
                        new Coedge(null, edges[4], Coedge.Direction.Reversed),
                        new Coedge(null, edges[5], Coedge.Direction.Reversed),
                        new Coedge(null, edges[6], Coedge.Direction.Reversed),
                        new Coedge(null, edges[7], Coedge.Direction.Reversed)});
            Surface surf = new Plane(normal, centre % normal);

            // create single face with an inner and outer loop
            face = new Face(surf, new Loop[] { outerLoop, innerLoop });

                return true;
            }
            catch (Exception)
            {
                face = null;
                return false;
            }
        }
        /// <summary>
        /// Turns a list of points into a closed polygonal loop, and every coedge takes the given
        /// direction. The closing edge always runs from the last point back to the first. Unlike
        /// MakePolygonLoop, a list that repeats its first point at the end keeps that point, which
        /// gives a zero-length edge. No surface or face is created.
        /// </summary>
        public static bool MakeLineLoop(List<Vector3> verts, Coedge.Direction coedgeDirection, out Loop loop)
        {
            // loop is set before the try so the out parameter is assigned even when verts is null
            // and verts.Count throws.
            loop = null;
            try
            {
                Vertex[] vertArray = new Vertex[verts.Count];
                Edge[] edgeArray = new Edge[verts.Count];
                for (int i = 0; i < verts.Count; i++)
                {
                    vertArray[i] = new Vertex(verts[i]);
                }

                // loop is assigned before any coedge is added, so an exception in the next loop
                // returns false with loop still holding the partly filled Loop.
                loop = new Loop();
                for (int i = 0; i < verts.Count; i++)
                {
                    // Every edge but the last goes to the next point, and the last wraps to
                    // vertArray[0]: three points give edges 0-1, 1-2 and 2-0. An empty list makes
                    // no edges and returns true with an empty Loop, and a single point gives one
                    // edge from that vertex to itself.
                    if (i != verts.Count - 1)
                    {
                        edgeArray[i] = new Edge(vertArray[i], vertArray[i + 1]);
                    }
                    else
                    {
                        edgeArray[i] = new Edge(vertArray[i], vertArray[0]);
                    }
                    vertArray[i].AddEdge(edgeArray[i]);

                    // Coedges are appended in creation order, so the loop order matches the point
                    // order.
                    loop.AddCoedge(new Coedge(null, edgeArray[i], coedgeDirection));
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Builds a lipped channel as one 12-vertex polygon centred on the origin. The back lies at
        /// x = -width/2 and the open side faces +X, with lips of length girth running from the
        /// flange tips toward the centre line. innerRadius plays no part in the vertex positions.
        /// </summary>
        public static bool MakeCShapeFace(double depth, double width, double thickness, double girth, double innerRadius, out Face face)
        {
            try
            {
            // define vertices
            double halfWidth = 0.5 * width;
            double halfDepth = 0.5 * depth;
            Vertex[] verts = new Vertex[12];

            // The walk starts at the lower end of the top lip and goes up and left along the
            // outside, down the back, right along the bottom and up the bottom lip, then back
            // round the inside. With depth 100, width 50, thickness 5 and girth 15 it gives
            // verts[0] = (25, 35), verts[5] = (25, -35), verts[6] = (20, -35), verts[8] = (-20,
            // -45) and verts[11] = (20, 35).
            verts[0] = new Vertex(new Vector3(halfWidth, halfDepth - girth, 0));
            verts[1] = new Vertex(new Vector3(halfWidth, halfDepth, 0));
            verts[2] = new Vertex(new Vector3(-halfWidth, halfDepth, 0));
            verts[3] = new Vertex(new Vector3(-halfWidth, -halfDepth, 0));
            verts[4] = new Vertex(new Vector3(halfWidth, -halfDepth, 0));
            verts[5] = new Vertex(new Vector3(halfWidth, -halfDepth + girth, 0));
            verts[6] = new Vertex(new Vector3(halfWidth - thickness, -halfDepth + girth, 0));
            verts[7] = new Vertex(new Vector3(halfWidth - thickness, -halfDepth + thickness, 0));
            verts[8] = new Vertex(new Vector3(-halfWidth + thickness, -halfDepth + thickness, 0));
            verts[9] = new Vertex(new Vector3(-halfWidth + thickness, halfDepth - thickness, 0));
            verts[10] = new Vertex(new Vector3(halfWidth - thickness, halfDepth - thickness, 0));
            verts[11] = new Vertex(new Vector3(halfWidth - thickness, halfDepth - girth, 0));
            // construct edges
            List<Coedge> coedges = new List<Coedge>();
            for (int i = 0; i < 12; i++)
            {
                // Edge i joins vertex i to vertex (i + 1) mod 12, so edge 11 closes the shape
                // across the top lip's thickness, from (20, 35) to (25, 35) in the example.
                Edge e = new Edge(verts[i], verts[(i + 1) % 12]);
                coedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
            }

            Loop loop = new Loop(coedges.ToArray());
            // Two-vector Plane form through the origin with +Z, as in the first MakeRectangleFace.
            Plane surf = new Plane(Vector3.Zero, Vector3.ZAxis);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception)
            {
                face = null;
                return false;
            }
        }
        /// <summary>
        /// build a face
        /// </summary>
        public static bool MakeRectangleHollowFace(double width, double height, double thickness, double innerRadius, double outerRadius, out Face face)
        {
            // Builds a rectangular hollow section centred on the origin on the XY plane. An
            // outerRadius above 0 selects rounded corners on both boundaries; anything else gives
            // sharp corners. Both branches only fill outerEdges and innerEdges, and the loops and
            // face are assembled once after the branch.
            List<Edge> outerEdges = new List<Edge>();
            List<Edge> innerEdges = new List<Edge>();

            try
            {
                if (outerRadius > 0)
                {
                    double halfWidth = 0.5 * width;
                    double halfHeight = 0.5 * height;


                    // tOuterX and tOuterY locate the outer corner arc centres, inset by
                    // outerRadius from each side. Width 100, height 60 and outerRadius 10 give
                    // centres at (±40, ±20) and tangent points such as v[0] = (50, 20) and v[1] =
                    // (40, 30).
                    double tOuterX = halfWidth - outerRadius;
                    double tOuterY = halfHeight - outerRadius;
                    Vertex[] v = new Vertex[8];

                    v[0] = new Vertex(new Vector3(halfWidth, tOuterY, 0));
                    v[1] = new Vertex(new Vector3(tOuterX, halfHeight, 0));

                    v[2] = new Vertex(new Vector3(-tOuterX, halfHeight, 0));
                    v[3] = new Vertex(new Vector3(-halfWidth, tOuterY, 0));

                    v[4] = new Vertex(new Vector3(-halfWidth, -tOuterY, 0));
                    v[5] = new Vertex(new Vector3(-tOuterX, -halfHeight, 0));

                    v[6] = new Vertex(new Vector3(tOuterX, -halfHeight, 0));
                    v[7] = new Vertex(new Vector3(halfWidth, -tOuterY, 0));

                    Vector3[] ac = new Vector3[4];
                    ac[0] = new Vector3(tOuterX, tOuterY, 0);
                    ac[1] = new Vector3(-tOuterX, tOuterY, 0);
                    ac[2] = new Vector3(-tOuterX, -tOuterY, 0);
                    ac[3] = new Vector3(tOuterX, -tOuterY, 0);

                    for (int i = 0; i < 4; i++)
                    {
                        // Each pass adds a corner arc from v[2i] to v[2i+1] about ac[i] with +Z as
                        // its axis, then a straight edge to the next arc's start, with mod 8
                        // wrapping back to v[0]. Starting on the right side of the top-right
                        // corner, this walks the outside counter clockwise as seen from +Z.
                        outerEdges.Add(new Edge(v[2 * i], v[2 * i + 1], new Arc(ac[i], Vector3.ZAxis, outerRadius)));
                        outerEdges.Add(new Edge(v[2 * i + 1], v[(2 * i + 2) % 8]));
                    }

                    // The inner boundary is the outer one inset by thickness, with its own corner
                    // radius. Continuing the example, thickness 5 and innerRadius 5 give half
                    // sizes 45 and 25 and inner corner centres at (±40, ±20).
                    halfWidth -= thickness;
                    halfHeight -= thickness;
                    double innerX = halfWidth - innerRadius;
                    double innerY = halfHeight - innerRadius;

                    // Inner vertices run the other way, starting at the top of the top-right
                    // corner and heading clockwise. With an innerRadius of 0, each pair v[2i],
                    // v[2i+1] is the same point, so each inner arc has zero length. Replacing the
                    // array slots leaves the outer Vertex objects already passed to edges
                    // untouched.
                    v[0] = new Vertex(new Vector3(innerX, halfHeight, 0));
                    v[1] = new Vertex(new Vector3(halfWidth, innerY, 0));

                    v[2] = new Vertex(new Vector3(halfWidth, -innerY, 0));
                    v[3] = new Vertex(new Vector3(innerX, -halfHeight, 0));

                    v[4] = new Vertex(new Vector3(-innerX, -halfHeight, 0));
                    v[5] = new Vertex(new Vector3(-halfWidth, -innerY, 0));

                    v[6] = new Vertex(new Vector3(-halfWidth, innerY, 0));
                    v[7] = new Vertex(new Vector3(-innerX, halfHeight, 0));

                    ac[0] = new Vector3(innerX, innerY, 0);
                    ac[1] = new Vector3(innerX, -innerY, 0);
                    ac[2] = new Vector3(-innerX, -innerY, 0);
                    ac[3] = new Vector3(-innerX, innerY, 0);

                    for (int i = 0; i < 4; i++)
                    {
                        // Inner arcs use -Z as their axis to match the clockwise walk, so the
                        // opposite sense of this boundary comes from vertex order and arc axis
                        // rather than from the coedge flag.
                        innerEdges.Add(new Edge(v[2 * i], v[2 * i + 1], new Arc(ac[i], -Vector3.ZAxis, innerRadius)));
                        innerEdges.Add(new Edge(v[2 * i + 1], v[(2 * i + 2) % 8]));
                    }
                }
                else
                {
                    double halfWidth = 0.5 * width;
                    double halfHeight = 0.5 * height;

                    // Sharp-cornered version: four outer corners counter clockwise from top-right,
                    // then four inner corners inset by thickness and listed clockwise from
                    // top-right.
                    Vertex[] v = new Vertex[4];

                    v[0] = new Vertex(new Vector3(halfWidth, halfHeight, 0));
                    v[1] = new Vertex(new Vector3(-halfWidth, halfHeight, 0));

                    v[2] = new Vertex(new Vector3(-halfWidth, -halfHeight, 0));
                    v[3] = new Vertex(new Vector3(halfWidth, -halfHeight, 0));

                    for (int i = 0; i < 4; i++)
                    {
                        // Edge i joins v[i] to v[(i + 1) mod 4].
                        outerEdges.Add(new Edge(v[i], v[(i + 1) % 4]));
                    }

                    // inner
                    halfWidth -= thickness;
                    halfHeight -= thickness;

                    v[0] = new Vertex(new Vector3(halfWidth, halfHeight, 0));
                    v[1] = new Vertex(new Vector3(halfWidth, -halfHeight, 0));

                    v[2] = new Vertex(new Vector3(-halfWidth, -halfHeight, 0));
                    v[3] = new Vertex(new Vector3(-halfWidth, halfHeight, 0));

                    for (int i = 0; i < 4; i++)
                    {
                        innerEdges.Add(new Edge(v[i], v[(i + 1) % 4]));
                    }
                }

                // Every coedge in both loops is Forward; the inner boundary's opposite sense comes
                // entirely from how its vertices and arcs were laid out above.
                List<Coedge> outerCoedges = new List<Coedge>();
                foreach (var e in outerEdges)
                {
                    outerCoedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
                }
                Loop outerLoop = new Loop(outerCoedges.ToArray());

                List<Coedge> innerCoedges = new List<Coedge>();
                foreach (var e in innerEdges)
                {
                    innerCoedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
                }
                Loop innerLoop = new Loop(innerCoedges.ToArray());

                // create single face with an inner and outer loop
                Surface surf = new Plane(Vector3.ZAxis, 0);
                face = new Face(surf, new Loop[] { outerLoop, innerLoop });

                return true;
            }
            catch (Exception)
            {
                face = null;
                return false;
            }

        }
        /// <summary>
        /// Builds a closed straight-edged loop on the XY plane from 2D points, lifting each to Z =
        /// 0. A final point equal to the first, by Vector2's == operator, is dropped so it does not
        /// become a zero-length edge: five points ending where they began give four vertices and
        /// four edges, the last running from verts[3] to verts[0].
        /// </summary>
        public static bool MakePolygonLoop(Vector2[] pointArray, out Loop loop)
        {
            try
            {
            // An empty array throws on pointArray[0] and the method returns false. A single point
            // counts as closed, so N becomes 0 and the Loop is built from an empty coedge array.
            int N = pointArray.Length;
            // cut off redundant final point if point array is closed
            if (pointArray[0] == pointArray[N - 1])
            {
                N--;
            }
            Vertex[] verts = new Vertex[N];
            for (int i = 0; i < N; i++)
            {
                Vector3 v = new Vector3(pointArray[i].X, pointArray[i].Y, 0);
                verts[i] = new Vertex(v);
            }

            Coedge[] ces = new Coedge[N];
            for (int i = 0; i < N; i++)
            {
                // The mod N wraps the last edge back to the first vertex, and each vertex records
                // the edge that leaves it.
                Edge e = new Edge(verts[i], verts[(i + 1) % N]);
                verts[i].AddEdge(e);
                ces[i] = new Coedge(null, e, Coedge.Direction.Forward);
            }

            loop = new Loop(ces);

                return true;
            }
            catch (Exception)
            {
                loop = null;
                return false;
            }


        }
        /// <summary>
        /// Outlines an open polyline of width thickness as one closed polygon. Every point is
        /// offset half the thickness to each side, with PA on the right of travel and PB on the
        /// left. Interior corners are mitred by intersecting neighbouring offset lines, and the
        /// outline runs out along PA and back along PB.
        /// </summary>
        public static bool MakeThickPolylineLoop(Vector2[] pointArray, double thickness, out Loop loop)
        {
            try
            {

            int N = pointArray.Length;
            double offset = 0.5 * thickness;
            Vector2[] PA = new Vector2[N];
            Vector2[] PB = new Vector2[N];
            // create offset points for each side of the line
            // first and last points are easy
            for (int i = 0; i < N - 1; i++)
            {
                Vector2 V = pointArray[i + 1] - pointArray[i];
                V.Normalize();
                // U is the segment direction turned a quarter turn counter clockwise, so
                // subtracting offset * U gives the right-hand side and adding it gives the left.
                // For points (0,0) to (10,0), V = (1,0) and U = (0,1).
                Vector2 U = new Vector2(-V.Y, V.X);
                // The start point has no incoming segment, so it takes the plain perpendicular
                // offset of the first segment.
                if (i == 0)
                {
                    PA[i] = pointArray[i] - offset * U;
                    PB[i] = pointArray[i] + offset * U;
                }
                else
                {
                    // V1 and U1 describe the incoming segment. Since i is at least 1 here, (i + N
                    // - 1) % N is simply i - 1.
                    Vector2 V1 = pointArray[i] - pointArray[(i + N - 1) % N];
                    V1.Normalize();
                    Vector2 U1 = new Vector2(-V1.Y, V1.X);
                    // When |V1 % U| is under 0.01, the point takes the plain offset of the
                    // outgoing segment instead of an intersection of the two offset lines.
                    if (Math.Abs(V1 % U) < 0.01)
                    {
                        PA[i] = pointArray[i] - offset * U;
                        PB[i] = pointArray[i] + offset * U;
                    }
                    else
                    {

                        double tA, tB2;
                        // Intersects the right-hand offset line of the incoming segment with that
                        // of the outgoing one. The code uses tA as a fraction along the first
                        // line: that line is parallel to the incoming segment and as long as it,
                        // so stepping tA of the segment vector from its offset start lands on the
                        // mitre point.
                        Functions.LineLineIntersectionFractions2D(pointArray[(i + N - 1) % N] - offset * U1, pointArray[i] - offset * U1, pointArray[i] - offset * U, pointArray[(i + 1) % N] - offset * U, out tA, out tB2, 0.000001);
                        PA[i] = pointArray[(i + N - 1) % N] - offset * U1 + tA * (pointArray[i] - pointArray[(i + N - 1) % N]);

                        double tC, tD2;
                        // The same construction on the left-hand offset lines gives PB[i] from tC.
                        Functions.LineLineIntersectionFractions2D(pointArray[(i + N - 1) % N] + offset * U1, pointArray[i] + offset * U1, pointArray[i] + offset * U, pointArray[(i + 1) % N] + offset * U, out tC, out tD2, 0.000001);
                        PB[i] = pointArray[(i + N - 1) % N] + offset * U1 + tC * (pointArray[i] - pointArray[(i + N - 1) % N]);
                    }
                }
                // While handling the last segment, the end point also gets the plain perpendicular
                // offset of that segment; this is the only place PA[N - 1] and PB[N - 1] are set.
                if (i == N - 2)
                {
                    PA[N - 1] = pointArray[N - 1] - offset * U;
                    PB[N - 1] = pointArray[N - 1] + offset * U;
                }
            }

            int NN = 2 * N;
            Vertex[] verts = new Vertex[2 * N];
            for (int i = 0; i < N; i++)
            {
                Vector3 v = new Vector3(PA[i].X, PA[i].Y, 0);
                verts[i] = new Vertex(v);
                v = new Vector3(PB[i].X, PB[i].Y, 0);
                // PB is stored in reverse at the top of the same array, so the outline runs out
                // along the right side and back along the left. With (0,0), (10,0) and thickness 2
                // this gives (0,-1), (10,-1), (10,1), (0,1), a counter clockwise rectangle.
                verts[NN - i - 1] = new Vertex(v);
            }

            Coedge[] ces = new Coedge[NN];
            for (int i = 0; i < NN; i++)
            {
                // The mod NN wrap closes the end caps. Edge N - 1 crosses the far end from PA[N -
                // 1] to PB[N - 1], and the last edge crosses the start from PB[0] back to PA[0].
                Edge e = new Edge(verts[i], verts[(i + 1) % NN]);
                verts[i].AddEdge(e);
                ces[i] = new Coedge(null, e, Coedge.Direction.Forward);
            }

            loop = new Loop(ces);

                return true;
            }
            catch (Exception)
            {
                loop = null;
                return false;
            }
        }
        /// <summary>
        /// Same as the Vector2 overload, but each point keeps its own Z, so the loop can lie in any
        /// plane; a duplicate closing point is dropped the same way.
        /// </summary>
        public static bool MakePolygonLoop(Vector3[] pointArray, out Loop loop)
        {
            try
            {
            int N = pointArray.Length;
            // cut off redundant final point if point array is closed
            if (pointArray[0] == pointArray[N - 1])
            {
                N--;
            }
            Vertex[] verts = new Vertex[N];
            for (int i = 0; i < N; i++)
            {
                verts[i] = new Vertex(pointArray[i]);
            }

            Coedge[] ces = new Coedge[N];
            for (int i = 0; i < N; i++)
            {
                Edge e = new Edge(verts[i], verts[(i + 1) % N]);
                verts[i].AddEdge(e);
                ces[i] = new Coedge(null, e, Coedge.Direction.Forward);
            }

            loop = new Loop(ces);
                return true;

            }
            catch (Exception)
            {
                loop = null;
                return false;
            }
        }
        public static bool MakePolygonFace(Vector3[] pointArray, out Face face)
        {
            // Wraps MakePolygonLoop in a face whose plane passes through the first point with a
            // normal from Functions.CalculateNormal. face is nulled first so it is assigned on
            // every path, including when MakePolygonLoop returns false.
            face = null;
            try
            {
            Loop loop = null;
            if (Construct.MakePolygonLoop(pointArray, out loop))
            {
                // The normal is computed from the full input array, including any repeated closing
                // point that MakePolygonLoop dropped.
                Vector3 normal = Functions.CalculateNormal(new List<Vector3>(pointArray));
                Plane surf = new Plane(pointArray[0], normal);
                face = new Face(surf, new Loop[] { loop });
            }
            else
            {
                return false;
            }

            }
            catch (Exception )
            {
                return false;
            }
            // Reached only when the loop was built and the face was constructed without throwing.
            return true;
        }
        /// <summary>
        /// create a flat-faced I-shape with 'fillet edges' on surface
        /// 
        /// .=============.
        /// '.._          |
        ///    `'--._     |
        ///          `'---|
        ///          ,---'|
        ///       _,'    _|
        /// ,===========''
        /// 
        /// </summary>
        /// <returns>true if sucessful</returns>
        public static bool MakeIShapeFace(double depth, double width, double flangeThickness, double webThickness, double filletRadius, double edgeRadius, double flangeSlope, out Face face)
        {
            // Builds a symmetric I-section centred on the origin as one loop: flanges of width
            // width at top and bottom, a web of webThickness, fillets between web and flanges,
            // optional rounded flange tips of edgeRadius, and flange undersides sloping by
            // flangeSlope. Each optional arc is added only for a positive radius; otherwise the
            // next straight edge starts from wherever the previous edge ended.
            try
            {
            double halfDepth = 0.5 * depth;
            double halfWidth = 0.5 * width;
            // ys is how far the flange tip's lower corner sits below the top, and mirrored above
            // the bottom. At flangeSlope 0 it reduces to flangeThickness - edgeRadius:
            // flangeThickness 10 and edgeRadius 2 give 8.
            double ys = flangeThickness - 0.25 * width * flangeSlope - edgeRadius * Math.Sqrt(1 + flangeSlope * flangeSlope) + edgeRadius * flangeSlope;
            // r is the vertical distance between the upper and lower fillet centres, and halfR is
            // each centre's distance from the X axis. At slope 0, depth 200, flangeThickness 10
            // and filletRadius 12 give r = 200 - 20 - 24 = 156 and halfR = 78, so the fillet meets
            // the flange underside at y = 90.
            double r = depth - 2.0 * flangeThickness - flangeSlope * (0.5 * width - webThickness) - 2 * filletRadius * Math.Sqrt(1 + flangeSlope * flangeSlope) + 2 * filletRadius * flangeSlope;
            double halfR = 0.5 * r;
            double rot = Math.Atan(flangeSlope);
            // Here sr holds cos(rot) and cr holds sin(rot), the reverse of the names in
            // MakeTShapeFace and MakeUShapeFace. Offsets below such as (cr, sr, 0) are therefore
            // (sin, cos, 0), which is the unit Y vector at slope 0.
            double sr = Math.Cos(rot);
            double cr = Math.Sin(rot);
            double halfWebThickness = 0.5 * webThickness;

            Vertex[] verts = new Vertex[20];
            List<Edge> edges = new List<Edge>();
            // loop starts at 0 and proceeds counter clockwise

            verts[0] = new Vertex(new Vector3(-halfWidth, halfDepth, 0));
            verts[1] = new Vertex(new Vector3(-halfWidth, halfDepth - ys, 0));
            edges.Add(new Edge(verts[0], verts[1]));

            Vector3 pp = new Vector3(-halfWidth + edgeRadius, halfDepth - ys, 0);
            // Tip arcs use +Z as their axis because they turn the same way as the outer walk;
            // fillets below use -Z because they turn the other way, into the web.
            if (edgeRadius > 0.0)
            {
                verts[2] = new Vertex(pp - edgeRadius * new Vector3(cr, sr, 0));
                edges.Add(new Edge(verts[1], verts[2], new Arc(pp, Vector3.ZAxis, edgeRadius)));
            }

            // The upper-left fillet centre sits filletRadius outside the web face at height halfR.
            // verts[3] is its tangent point on the underside, and verts[4], directly right of the
            // centre, lies on the web face x = -webThickness/2. In the example with webThickness
            // 6, verts[3] = (-15, 90) and verts[4] = (-3, 78).
            Vector3 cen = new Vector3(-halfWebThickness - filletRadius, halfR, 0);
            verts[3] = new Vertex(cen + filletRadius * new Vector3(cr, sr, 0));
            // edges.Last().EndVertex is verts[2] when the tip arc exists and verts[1] when it does
            // not, so a zero edgeRadius gives a straight line from the tip corner to the fillet.
            edges.Add(new Edge(edges.Last().EndVertex, verts[3]));
            if (filletRadius > 0.0)
            {
                verts[4] = new Vertex(cen + filletRadius * new Vector3(1, 0, 0));
                edges.Add(new Edge(verts[3], verts[4], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }


           // The lower-left fillet mirrors the upper one below the X axis; the straight edge
           // leading to it is the left face of the web.
           cen = new Vector3(-halfWebThickness - filletRadius, -halfR, 0);
            verts[5] = new Vertex(cen + filletRadius * new Vector3(1, 0, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[5]));
            if (filletRadius > 0.0)
            {
                verts[6] = new Vertex(cen + filletRadius * new Vector3(cr, -sr, 0));
                edges.Add(new Edge(verts[5], verts[6], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }

            pp = new Vector3(-halfWidth + edgeRadius, -halfDepth + ys, 0);
            verts[7] = new Vertex(pp + edgeRadius * new Vector3(-cr, sr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[7]));
            if (edgeRadius > 0.0)
            {
                verts[8] = new Vertex(new Vector3(-halfWidth, -halfDepth + ys, 0));
                edges.Add(new Edge(verts[7], verts[8], new Arc(pp, Vector3.ZAxis, edgeRadius)));
            }

            // The bottom flange's outer face runs from verts[9] to verts[10]. The right side then
            // mirrors the left, with fillet centres at webThickness/2 + filletRadius.
            verts[9] = new Vertex(new Vector3(-halfWidth, -halfDepth, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[9]));

            verts[10] = new Vertex(new Vector3(halfWidth, -halfDepth, 0));
            edges.Add(new Edge(verts[9], verts[10]));

            verts[11] = new Vertex(new Vector3(halfWidth, -halfDepth+ys, 0));
            edges.Add(new Edge(verts[10], verts[11]));

            if (edgeRadius > 0.0)
            {
                pp = new Vector3(halfWidth - edgeRadius, -halfDepth + ys, 0);
                verts[12] = new Vertex(pp + edgeRadius * new Vector3(cr, sr, 0));
                edges.Add(new Edge(verts[11], verts[12], new Arc(pp, Vector3.ZAxis, edgeRadius)));
            }

            cen = new Vector3(halfWebThickness + filletRadius, -halfR, 0);
            verts[13] = new Vertex(cen - filletRadius * new Vector3(cr, sr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[13]));
            if (filletRadius > 0.0)
            {
                verts[14] = new Vertex(cen - filletRadius * new Vector3(1, 0, 0));
                edges.Add(new Edge(verts[13], verts[14], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }


            cen = new Vector3(halfWebThickness + filletRadius, halfR, 0);
            verts[15] = new Vertex(cen - filletRadius * new Vector3(1, 0, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[15]));
            if (filletRadius > 0.0)
            {
                verts[16] = new Vertex(cen + filletRadius * new Vector3(-cr, sr, 0));
                edges.Add(new Edge(verts[15], verts[16], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }

            pp = new Vector3(halfWidth - edgeRadius, halfDepth - ys, 0);
            verts[17] = new Vertex(pp + edgeRadius * new Vector3(cr, -sr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[17]));
            if (edgeRadius > 0.0)
            {
                verts[18] = new Vertex(new Vector3(halfWidth, halfDepth - ys, 0));
                edges.Add(new Edge(verts[17], verts[18], new Arc(pp, Vector3.ZAxis, edgeRadius)));
            }

            verts[19] = new Vertex(new Vector3(halfWidth, halfDepth, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[19]));

            // The final edge runs along the top of the upper flange from the top-right corner back
            // to verts[0].
            edges.Add(new Edge(verts[19], verts[0]));

            // All edges become Forward coedges in list order, so the order they were added above
            // is the loop order.
            List<Coedge> coedges = new List<Coedge>();
            foreach (Edge e in edges)
            {
                coedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
            }
            Loop loop = new Loop(coedges.ToArray());
            Surface surf = new Plane(Vector3.ZAxis, 0);
            face = new Face(surf, new Loop[] { loop });

                return true;
                }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// create a flat-faced T-shape with 'fillet edges' on surface
        /// 
        /// .=============.
        /// '.._          |
        ///    `'--._     |
        ///          `'---|
        ///          ,---'|
        ///       _,'    _|
        /// ,===========''
        /// 
        /// </summary>
        /// <returns>true if sucessful</returns>
        public static bool MakeTShapeFace(double depth, double flangeWidth, double webThickness, double flangeThickness, double filletRadius, double flangeEdgeRadius, double webEdgeRadius, double webSlope, double flangeSlope, out Face face)
        {
            // Builds a T-section with its flange at the top: a flange of flangeWidth and
            // flangeThickness, a web of webThickness running straight down to y = -depth/2, root
            // fillets and optional rounded flange tips. As in the I-shape, arcs appear only for
            // positive radii, and each straight edge starts from edges.Last().EndVertex.
            try
            {

            double halfFlangeWidth = 0.5 * flangeWidth;
            double halfDepth = 0.5 * depth;
            double halfWebThickness = 0.5 * webThickness;
            // set-out constants for rotation - to keep flange slope aligned with radial direction through root

            double rot = Math.Atan(flangeSlope);
            // Here cr is the cosine and sr the sine of the slope angle, so (sr, cr, 0) is the unit
            // Y vector at slope 0.
            double cr = Math.Cos(rot);
            double sr = Math.Sin(rot);

            // Y distance between aligned ends of flange
            double ysf = flangeThickness - 0.25 * flangeWidth * flangeSlope - flangeEdgeRadius * Math.Sqrt(1 + flangeSlope * flangeSlope) + flangeEdgeRadius * flangeSlope;
            // Y extent of web-flange fillet
            double ysw = halfDepth - flangeThickness - flangeSlope * ( 0.25 * flangeWidth - 0.5 * webThickness) - filletRadius * Math.Sqrt(1 + flangeSlope * flangeSlope) + filletRadius * flangeSlope;


            // At slope 0, ysf is flangeThickness - flangeEdgeRadius and ysw is depth/2 -
            // flangeThickness - filletRadius, the height of the fillet centres. Depth 100,
            // flangeThickness 10, filletRadius 6 and webThickness 8 give ysw = 34, so verts[3] =
            // (-10, 40) on the flange underside and verts[4] = (-4, 34) on the web face.
            Vertex[] verts = new Vertex[20];
            List<Edge> edges = new List<Edge>();

            verts[0] = new Vertex(new Vector3(-halfFlangeWidth, halfDepth, 0));
            verts[1] = new Vertex(new Vector3(-halfFlangeWidth, halfDepth - ysf, 0));
            edges.Add(new Edge(verts[0], verts[1]));

            Vector3 pp;
            if (flangeEdgeRadius > 0.0)
            {
                pp = new Vector3(-halfFlangeWidth + flangeEdgeRadius, halfDepth - ysf, 0);
                // verts[2] is the left tip arc's tangent point on the flange underside, one radius
                // below pp at zero slope.
                verts[2] = new Vertex(pp - flangeEdgeRadius * new Vector3(sr, cr, 0));
                edges.Add(new Edge(verts[1], verts[2], new Arc(pp, Vector3.ZAxis, flangeEdgeRadius)));
            }

            Vector3 cen = new Vector3(-halfWebThickness - filletRadius, ysw, 0);
            verts[3] = new Vertex(cen + filletRadius * new Vector3(sr, cr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[3]));
            if (filletRadius > 0.0)
            {
                verts[4] = new Vertex(cen + filletRadius * new Vector3(1, 0, 0));
                edges.Add(new Edge(verts[3], verts[4], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }


            // The web has no fillets or rounding at its foot: it drops straight to verts[5], and
            // the bottom edge crosses to verts[6] at y = -depth/2.
            verts[5] = new Vertex(new Vector3(-halfWebThickness, -halfDepth, 0));
            verts[6] = new Vertex(new Vector3(halfWebThickness, -halfDepth, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[5]));
            edges.Add(new Edge(verts[5], verts[6]));

            cen = new Vector3(halfWebThickness + filletRadius, ysw, 0);
            verts[7] = new Vertex(cen - filletRadius * Vector3.XAxis);
            edges.Add(new Edge(verts[6], verts[7]));
            if (filletRadius > 0.0)
            {
                verts[8] = new Vertex(cen + filletRadius * new Vector3(-sr, cr, 0));
                edges.Add(new Edge(verts[7], verts[8], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }

            // pp is recomputed for the right tip even when flangeEdgeRadius is 0, in which case
            // verts[9] is the square corner (halfFlangeWidth, halfDepth - ysf).
            pp = new Vector3(halfFlangeWidth - flangeEdgeRadius, halfDepth - ysf, 0);
            verts[9] = new Vertex(pp + flangeEdgeRadius * new Vector3(sr, -cr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[9]));
            if (flangeEdgeRadius > 0.0)
            {
                verts[10] = new Vertex(new Vector3(halfFlangeWidth, halfDepth - ysf, 0));
                edges.Add(new Edge(verts[9], verts[10], new Arc(pp, Vector3.ZAxis, flangeEdgeRadius)));
            }
            verts[11] = new Vertex(new Vector3(halfFlangeWidth, halfDepth, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[11]));
            // The loop closes across the top of the flange back to verts[0].
            edges.Add(new Edge(verts[11], verts[0]));

            List<Coedge> coedges = new List<Coedge>();
            foreach (Edge e in edges)
            {
                coedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
            }
            Loop loop = new Loop(coedges.ToArray());
            Surface surf = new Plane(Vector3.ZAxis, 0);
            face = new Face(surf, new Loop[] { loop });

                return true;
           }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// create a flat-faced L-shape with 'fillet edges' on surface
        /// </summary>
        /// <returns>true if sucessful</returns>
        public static bool MakeLShapeFace(double depth,double width, double thickness, double filletRadius, double edgeRadius, double legSlope, out Face face)
        {
            // Builds an angle section with its corner at bottom-left: the vertical leg's outer
            // face lies at x = -width/2 and the horizontal leg's at y = -depth/2. Both legs are
            // thickness thick, with a root fillet at the inside corner and optional rounded tips
            // on both legs.
            try
            {
            double halfWidth = 0.5 * width;
            double halfDepth = 0.5 * depth;

            Vertex[] verts = new Vertex[9];
            List<Edge> edges = new List<Edge>();
            // define loop vertices

            verts[0] = new Vertex(new Vector3(-halfWidth, halfDepth, 0));
            verts[1] = new Vertex(new Vector3(-halfWidth, -halfDepth, 0));
            verts[2] = new Vertex(new Vector3(halfWidth, -halfDepth, 0));
            // verts[3] stops edgeRadius short of the horizontal leg's top so the tip arc can round
            // it off; with edgeRadius 0 it is the square corner (width/2, -depth/2 + thickness).
            verts[3] = new Vertex(new Vector3(halfWidth, -halfDepth + thickness - edgeRadius, 0));
            edges.Add(new Edge(verts[0], verts[1]));
            edges.Add(new Edge(verts[1], verts[2]));
            edges.Add(new Edge(verts[2], verts[3]));
            if (edgeRadius > 0.0)
            {
                // Example: depth 100, width 80, thickness 8 and edgeRadius 2 put the arc centre at
                // (38, -44), running from verts[3] = (40, -44) to verts[4] = (38, -42).
                Vector3 c = new Vector3(halfWidth - edgeRadius, -halfDepth + thickness - edgeRadius, 0);
                verts[4] = new Vertex(new Vector3(halfWidth - edgeRadius, -halfDepth + thickness, 0));
                edges.Add(new Edge(verts[3], verts[4], new Arc(c, Vector3.ZAxis, edgeRadius)));
            }
            // verts[5] is where the top of the horizontal leg meets the root fillet. With
            // filletRadius 6 in the example it is (-26, -42), and the fillet, centred at (-26,
            // -36) with a -Z axis, ends on the vertical leg's inner face at verts[6] = (-32, -36).
            verts[5] = new Vertex(new Vector3(-halfWidth + thickness + filletRadius, -halfDepth + thickness, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[5]));
            if (filletRadius > 0.0)
            {
                Vector3 p = new Vector3(-halfWidth + thickness + filletRadius, -halfDepth + thickness + filletRadius, 0);
                verts[6] = new Vertex(new Vector3(-halfWidth + thickness, -halfDepth + thickness + filletRadius, 0));
                edges.Add(new Edge(verts[5], verts[6], new Arc(p, -Vector3.ZAxis, filletRadius)));
            }

            // The vertical leg's inner face rises to edgeRadius below the top, (-32, 48) in the
            // example, and the tip arc about (-34, 48) ends on the top edge at (-34, 50).
            verts[7] = new Vertex(new Vector3(-halfWidth + thickness, halfDepth - edgeRadius, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[7]));
            if (edgeRadius > 0.0)
            {
                Vector3 c = new Vector3(-halfWidth + thickness - edgeRadius, halfDepth - edgeRadius, 0);
                verts[8] = new Vertex(new Vector3(-halfWidth + thickness - edgeRadius, halfDepth, 0));
                edges.Add(new Edge(verts[7], verts[8], new Arc(c, Vector3.ZAxis, edgeRadius)));
            }
            // The closing edge runs along the top of the vertical leg to the outer corner
            // verts[0].
            edges.Add(new Edge(edges.Last().EndVertex, verts[0]));

            List<Coedge> coedges = new List<Coedge>();
            foreach (Edge e in edges)
            {
                coedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
            }
            Loop loop = new Loop(coedges.ToArray());
            Surface surf = new Plane(Vector3.ZAxis, 0);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Builds a channel with its web on the left: the outer back lies at x = -flangeWidth/2 and
        /// the flanges run right to tips at x = +flangeWidth/2. Root fillets sit inside the web
        /// corners, the flange tips are optionally rounded, and the flange inner faces slope by
        /// flangeSlope.
        /// </summary>
        public static bool MakeUShapeFace(double depth, double flangeWidth, double webThickness, double flangeThickness, double filletRadius, double edgeRadius, double flangeSlope, out Face face)
        {
            try
            {
            double halfDepth = 0.5 * depth;
            double halfWidth = 0.5 * flangeWidth;

            // rootFlangeWidth is the distance of the two fillet centres from the X axis. At slope
            // 0 it is depth/2 - flangeThickness - filletRadius: depth 100, flangeThickness 8 and
            // filletRadius 5 give 37.
            double rootFlangeWidth = 0.5 * depth - flangeThickness - 0.5 * flangeSlope * (flangeWidth - 2 * webThickness) - filletRadius * Math.Sqrt(1 + flangeSlope * flangeSlope) + filletRadius * flangeSlope;

            double rot = Math.Atan(flangeSlope);
            double cr = Math.Cos(rot);
            // cr is the cosine and sr the sine of the slope angle, so (sr, cr, 0) is +Y at slope
            // 0.
            double sr = Math.Sin(rot);

            // Y distance for slope to reduce to zero

            double ys = flangeThickness - 0.5 * flangeWidth * flangeSlope - edgeRadius * Math.Sqrt(1 + flangeSlope * flangeSlope) + edgeRadius * flangeSlope;

            // At slope 0, ys is flangeThickness - edgeRadius: the height of the flange tip's inner
            // corner above the bottom, and mirrored below the top.
            List<Edge> edges = new List<Edge>();
            Vertex[] verts = new Vertex[20];

            // The walk goes down the outer back, right along the bottom and up the bottom flange
            // tip. It then comes back along the flange's inner face to the lower fillet, up the
            // web's inner face, round the upper fillet, out to the top tip and left along the top.
            verts[0] = new Vertex(new Vector3(-halfWidth, halfDepth, 0));
            verts[1] = new Vertex(new Vector3(-halfWidth, -halfDepth, 0));
            verts[2] = new Vertex(new Vector3(halfWidth, -halfDepth, 0));
            verts[3] = new Vertex(new Vector3(halfWidth, -halfDepth + ys, 0));
            edges.Add(new Edge(verts[0], verts[1]));
            edges.Add(new Edge(verts[1], verts[2]));
            edges.Add(new Edge(verts[2], verts[3]));

            Vector3 cen;
            if (edgeRadius > 0.0)
            {
                cen = new Vector3(halfWidth - edgeRadius, -halfDepth + ys, 0);
                verts[4] = new Vertex(cen + edgeRadius * new Vector3(sr, cr, 0));
                edges.Add(new Edge(verts[3], verts[4], new Arc(cen, Vector3.ZAxis, edgeRadius)));
            }


            // The lower fillet centre is at (-flangeWidth/2 + webThickness + filletRadius,
            // -rootFlangeWidth). With flangeWidth 50, webThickness 6 and the example above it is
            // (-14, -37), giving verts[5] = (-14, -42) on the flange and verts[6] = (-19, -37) on
            // the web face.
            cen = new Vector3(-halfWidth + webThickness + filletRadius, -rootFlangeWidth, 0);
            verts[5] = new Vertex(cen - filletRadius * new Vector3(sr, cr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[5]));
            if (filletRadius > 0.0)
            {
                verts[6] = new Vertex(cen - filletRadius * new Vector3(1, 0, 0));
                edges.Add(new Edge(verts[5], verts[6], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }

            // The upper fillet mirrors the lower one at +rootFlangeWidth; verts[7] is its tangent
            // point on the web face, which the preceding straight edge climbs to.
            cen = new Vector3(-halfWidth + webThickness + filletRadius,  rootFlangeWidth, 0);
            verts[7] = new Vertex(cen - filletRadius * new Vector3(1, 0, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[7]));

            cen = new Vector3(-halfWidth + webThickness + filletRadius,  rootFlangeWidth, 0);
            if (filletRadius > 0.0)
            {
                verts[8] = new Vertex(cen + filletRadius * new Vector3(-sr, cr, 0));
                edges.Add(new Edge(verts[7], verts[8], new Arc(cen, -Vector3.ZAxis, filletRadius)));
            }

            // cen now holds the top tip arc centre; with edgeRadius 0, verts[9] is the corner
            // (flangeWidth/2, depth/2 - ys).
            cen = new Vector3(halfWidth - edgeRadius, halfDepth - ys, 0);
            verts[9] = new Vertex(cen + edgeRadius * new Vector3(sr, -cr, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[9]));
            if (edgeRadius > 0.0)
            {
                verts[10] = new Vertex(new Vector3(halfWidth, halfDepth - ys, 0));
                edges.Add(new Edge(verts[9], verts[10], new Arc(cen, Vector3.ZAxis, edgeRadius)));
            }
            verts[11] = new Vertex(new Vector3(halfWidth, halfDepth, 0));
            edges.Add(new Edge(edges.Last().EndVertex, verts[11]));

            edges.Add(new Edge(verts[11], verts[0]));

            List<Coedge> coedges = new List<Coedge>();
            foreach (Edge e in edges)
            {
                coedges.Add(new Coedge(null, e, Coedge.Direction.Forward));
            }
            Loop loop = new Loop(coedges.ToArray());
            Surface surf = new Plane(Vector3.ZAxis, 0);
            face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Builds a circular segment: an arc bulging up from a horizontal chord of chordLength
        /// centred on the origin, closed by the straight chord. The radius follows from chord c and
        /// bulge b as (c²/4 + b²) / 2b, and the arc centre lies radius - bulge below the chord.
        /// </summary>
        public static bool MakeChordFace(double chordLength, double bulge, out Face face)
        {
            try
            {
                // Example: chordLength 4 and bulge 1 give radius (4 + 1) / 2 = 2.5 and ys = 1.5,
                // so the centre is (0, -1.5) and the arc's top is at y = 1. A bulge of 0 makes
                // this a floating-point division by zero, which yields infinity rather than
                // throwing here.
                double radius = (chordLength * chordLength / 4 + bulge * bulge) / 2 / bulge;
                double ys = radius - bulge;

                Arc arc = new Arc(new Vector3(0, -ys, 0), Vector3.ZAxis, radius);
                Vertex v0 = new Vertex(new Vector3(0.5 * chordLength, 0.0, 0));
                Vertex v1 = new Vertex(new Vector3(-0.5 * chordLength, 0.0, 0));
                // The arc runs from the right end v0 to the left end v1, and the chord, given a
                // null curve, returns from v1 to v0; both coedges are Forward.
                Coedge c0 = new Coedge(null, new Edge(v0, v1, arc), Coedge.Direction.Forward);
                Coedge c1 = new Coedge(null, new Edge(v1, v0, null), Coedge.Direction.Forward);

                Loop loop = new Loop(new Coedge[] { c0, c1 });
                Surface surf = new Plane(Vector3.ZAxis, 0);
                face = new Face(surf, new Loop[] { loop });

                return true;
            }
            catch (Exception ex)
            {
                face = null;
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// create a cone about its local z axis about a defined local origin
        /// </summary>
        public static bool MakeConeSolid(Vector3 centre, Vector3 x, Vector3 y, double baseRadius, double topRadius, double height, out BrepSolid brepSolid)
        {
            // Builds a closed truncated cone from three faces: a base disc at centre facing -vn, a
            // top disc height along the normal facing +vn, and a conical side. Each circular Edge
            // is created once and used twice, Forward in its disc face and Reversed in the side
            // face.
            try
            {
            List<Face> faceArray = new List<Face>();
            // vn, the normalised x * y, is the cone axis. Radii are measured along x, which should
            // be unit length for the seam vertices to lie on their arcs.
            Vector3 vn = (x * y).GetNormalizedCopy();
            // make 'base' face
            Vertex v0 = new Vertex(centre + baseRadius * x);
            // The base arc and plane both use -vn so the base disc faces away from the solid,
            // while the top uses +vn.
            Arc arc = new Arc(centre, -vn, baseRadius);
            Edge e0 = new Edge(v0, v0, arc);
            Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);
            faceArray.Add(new Face(new Plane(centre, -vn), new Loop[] { new Loop(new Coedge[] { ce0 }) }));

            // make 'top' face
            Vector3 top = centre + height * vn;
            Vertex v1 = new Vertex(top + topRadius * x);
            arc = new Arc(top, vn, topRadius);
            Edge e1 = new Edge(v1, v1, arc);
            Coedge ce1 = new Coedge(null, e1, Coedge.Direction.Forward);
            faceArray.Add(new Face(new Plane(top, vn), new Loop[] { new Loop(new Coedge[] { ce1 }) }));

                Loop l0 = new Loop(new Coedge[] { new Coedge(null, e0, Coedge.Direction.Reversed) });
                Loop l1 = new Loop(new Coedge[] { new Coedge(null, e1, Coedge.Direction.Reversed) });
                // angle is the side's slope from the base, converted to degrees for Cone. Base 10,
                // top 5 and height 10 give atan2(10, -5) ≈ 116.57°, and equal radii give exactly
                // 90°.
                double angle = Math.Atan2(height, topRadius - baseRadius);
                Cone c1 = new Cone(centre, vn, baseRadius, angle * 180 / Math.PI);

                faceArray.Add(new Face(c1, new Loop[] { l0, l1 }));

            // make shell
            Shell shell = new Shell(faceArray.ToArray());

            // make lump
            Lump lump = new Lump(new Shell[] { shell });

            // make brepsolid
                brepSolid = new BrepSolid(lump);

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                brepSolid = null;
                return false;
            }
        }
        /// <summary>
        /// create a bolt solid about its local z-axis with origin defining centre of head
        /// </summary>
        public static bool MakeCSKBoltSolid(Vector3 origin, Vector3 x, Vector3 y, double boltDiameter, double headDiameter, double length, out BrepSolid brepSolid)
        {
            // Builds a countersunk bolt as four faces stacked along -vn from origin: the flat head
            // top, a conical countersink, the shank side and the flat end. Each of the three
            // circular edges appears Forward in one face and Reversed in the next, which is how
            // adjacent faces share a boundary.
            try
            {
            List<Face> faceArray = new List<Face>();
            Vector3 vn = (x * y).GetNormalizedCopy();
            double rs = 0.5 * headDiameter;
            double ri = 0.5 * boltDiameter;
            // h, the countersink depth, equals the radial step rs - ri, matching the 45° cone
            // below. headDiameter 20 and boltDiameter 10 give rs 10, ri 5 and h 5, so the shank
            // starts 5 below origin; equal diameters make h 0 and put z1 at origin.
            double h = rs - ri;

            // make 'top' circle face
            Vertex v0 = new Vertex(origin + rs * x);
            Arc a0 = new Arc(origin, vn, rs);
            Edge e0 = new Edge(v0, v0, a0);

            // make 'base' circle face
            Vector3 z1 = origin - h * vn;
            Vertex v1 = new Vertex(z1 + ri * x);
            Arc a1 = new Arc(z1, vn, ri);
            Edge e1 = new Edge(v1, v1, a1);

            // make 'shoulder' circle face
            Vector3 z2 = origin - length * vn;
            // z2 is length below origin, so length is measured from the head top and includes the
            // countersink.
            Vertex v2 = new Vertex(z2 + ri * x);
            Arc a2 = new Arc(z2, vn, ri);
            Edge e2 = new Edge(v2, v2, a2);

            Coedge ce0 = new Coedge(null, e0, Coedge.Direction.Forward);
            faceArray.Add(new Face(new Plane(origin, vn), new Loop[] { new Loop(new Coedge[] { ce0 }) }));

            Coedge ce0rev = new Coedge(null, e0, Coedge.Direction.Reversed);
            Coedge ce1inner = new Coedge(null, e1, Coedge.Direction.Forward);
            // Both side faces take z1 as their Cone origin with radius ri and differ only in
            // angle: 45 for the countersink and 90 for the shank. 90 is the angle MakeConeSolid
            // gives a cone with equal end radii.
            Cone surf1 = new Cone(z1, vn, ri, 45);
            faceArray.Add(new Face(surf1, new Loop[] { new Loop(new Coedge[] { ce0rev }), new Loop(new Coedge[] { ce1inner }) }));

            Coedge ce1rev = new Coedge(null, e1, Coedge.Direction.Reversed);
            Coedge ce2inner = new Coedge(null, e2, Coedge.Direction.Forward);
            Cone surf2 = new Cone(z1, vn, ri, 90);
            faceArray.Add(new Face(surf2, new Loop[] { new Loop(new Coedge[] { ce1rev }), new Loop(new Coedge[] { ce2inner }) }));

            Coedge ce2rev = new Coedge(null, e2, Coedge.Direction.Reversed);
            // The end face uses -vn, facing away from the head, as the base does in MakeConeSolid.
            faceArray.Add(new Face(new Plane(z2, -vn), new Loop[] { new Loop(new Coedge[] { ce2rev }) }));

            // make shell
            Shell shell = new Shell(faceArray.ToArray());

            // make lump
            Lump lump = new Lump(new Shell[] { shell });

            // make brepsolid
                brepSolid = new BrepSolid(lump);

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                brepSolid = null;
                return false;
            }
        }

    }
}

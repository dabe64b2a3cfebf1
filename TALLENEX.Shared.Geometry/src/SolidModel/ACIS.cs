/*
 * Writes one or more B-rep solids to a text file of ACIS records, and can also dump a single
 * solid's topology for inspection. Export first gives every object it will write a record number
 * in mIndexer, walking each solid depth first through lumps, shells, faces, loops, coedges, edges
 * and vertices. It then walks the same keys again and writes one record per entry. Cross
 * references are written as $ followed by another object's number, or $-1 where there is none. The
 * Next, Prev, Partner and FirstLoop helpers turn neighbouring topology into those numbers, so they
 * only give valid results once numbering is complete. Both dictionaries are cleared at the start
 * of each Export, so one instance can export repeatedly.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    public class AcisExport
    {
        /// <summary>
        /// Maps each exported object to its record number. A record's number must equal its
        /// position among the written records, so the write loop depends on Keys coming back in the
        /// order they were added. Some numbers are reserved without a key (the attribute after a
        /// face, the point after a vertex), which is why k sometimes advances by 2.
        /// </summary>
        Dictionary<Object, int> mIndexer = new Dictionary<Object, int>();
        /// <summary>
        /// Links each solid to the SolidDef that owns its colour attribute record, so body and lump
        /// records can find that record's number.
        /// </summary>
        Dictionary<BrepSolid, SolidDef> mSolidDefIndexer = new Dictionary<BrepSolid, SolidDef>();

        /// <summary>
        /// Gives the number of the lump that follows this one in its solid, or -1 for the last
        /// lump, which ends the chain. The Next overloads for shells, faces and loops do the same
        /// within their parent lists, searching the list linearly on each call.
        /// </summary>
        int Next(Lump lump)
        {
            int ans = -1;

            List<Lump> list = lump.ParentSolid.LumpList.ToList();
            int pos = list.IndexOf(lump);
            if (0 <= pos && pos < list.Count - 1)
            {
                ans = mIndexer[list[pos + 1]];
            }

            return ans;
        }

        int Next(Shell shell)
        {
            int ans = -1;

            var list = shell.ParentLump.ShellList.ToList();
            int pos = list.IndexOf(shell);
            if (0 <= pos && pos < list.Count - 1)
            {
                ans = mIndexer[list[pos + 1]];
            }

            return ans;
        }

        int Next(Face face)
        {
            int ans = -1;

            List<Face> list = face.ParentShell.FaceList.ToList();
            int pos = list.IndexOf(face);
            if (0 <= pos && pos < list.Count - 1)
            {
                ans = mIndexer[list[pos + 1]];
            }

            return ans;
        }

        int Next(Loop loop)
        {
            int ans = -1;

            List<Loop> list = loop.ParentFace.LoopList;
            int pos = list.IndexOf(loop);
            if (0 <= pos && pos < list.Count - 1)
            {
                ans = mIndexer[list[pos + 1]];
            }

            return ans;
        }

        /// <summary>
        /// Coedges in a loop form a ring, so the previous of the first coedge is the last one. With
        /// coedges numbered 40, 41, 42 in list order, Prev of 40 gives 42. A coedge not found in
        /// its parent loop gives -1.
        /// </summary>
        int Prev(Coedge coedge)
        {
            int ans = -1;

            List<Coedge> list = coedge.ParentLoop.CoedgeList;
            int pos = list.IndexOf(coedge);
            if (pos > -1)
            {
                if (pos > 0) pos--; else pos = list.Count - 1;
                ans = mIndexer[list[pos]];
            }

            return ans;
        }

        /// <summary>
        /// Wraps the other way: Next of the last coedge is the first, so a loop with a single
        /// coedge points to itself in both directions.
        /// </summary>
        int Next(Coedge coedge)
        {
            int ans = -1;

            List<Coedge> list = coedge.ParentLoop.CoedgeList;
            int pos = list.IndexOf(coedge);
            if (pos > -1)
            {
                if (pos == list.Count - 1) pos = 0;
                else pos++;
                ans = mIndexer[list[pos]];
            }

            return ans;
        }

        /// <summary>
        /// The partner is the coedge using the same edge in the opposite sense; an edge used by
        /// only one coedge has no partner and gives -1.
        /// </summary>
        int Partner(Coedge coedge)
        {
            Coedge partner = null;
            if (coedge.Orientation == Coedge.Direction.Forward)
            {
                partner = coedge.Edge.ReversedCoedge;
            }
            else
            {
                partner = coedge.Edge.ForwardCoedge;
            }
            if (partner == null)
                return -1;
            return mIndexer[partner];
        }

        /// <summary>
        /// A face with no loops gets -1 for its loop pointer.
        /// </summary>
        int FirstLoop(Face face)
        {
            int ans = -1;

            if (face.LoopList.Count > 0)
            {
                ans = mIndexer[face.LoopList[0]];
            }

            return ans;
        }

        public void Export(BrepSolid solid, string fileName)
        {
            Export(new List<BrepSolid> { solid }, fileName);
        }


        /// <summary>
        /// Records are written in two passes because a record can point forward to objects written
        /// later: the first pass assigns all numbers, and the second writes lines using them.
        /// </summary>
        public void Export(List<BrepSolid> solidList, string fileName)
        {
            mIndexer.Clear();
            mSolidDefIndexer.Clear();
            StreamWriter writer = new InvariantStreamWriter(fileName);

            int nSolids = solidList.Count;
            int k = 0;
            // All body records come first, taking numbers 0 to nSolids-1, before any solid's own
            // entities are numbered.
            foreach (BrepSolid solid in solidList)
            {
                mIndexer.Add(solid, k++);
            }

            foreach (BrepSolid solid in solidList)
            {
                // The SolidDef is numbered directly before the solid's first lump, so the body
                // record can give its lump as solidDefIndex + 1.
                SolidDef solidDef = new SolidDef(solid);
                mSolidDefIndexer.Add(solid, solidDef);
                mIndexer.Add(solidDef, k++);

                foreach (Lump lump in solid.LumpList)
                {
                    mIndexer.Add(lump, k++);
                    foreach (Shell shell in lump.ShellList)
                    {
                        mIndexer.Add(shell, k++);
                        foreach (Face face in shell.FaceList)
                        {
                            // The number after a face is kept for the colour attribute record
                            // written straight after the face line, so the surface takes the
                            // number after that. A face at 10 gives attribute 11 and surface 12.
                            mIndexer.Add(face, k);
                            k += 2;     // face, surface

                            mIndexer.Add(face.Surface, k++);
                            foreach (Loop loop in face.LoopList)
                            {
                                mIndexer.Add(loop, k++);
                                foreach (Coedge coedge in loop.CoedgeList)
                                {
                                    mIndexer.Add(coedge, k++);      // coedges
                                    Edge edge = coedge.Edge;

                                    // An edge is reached once from each coedge that uses it; only
                                    // the first visit numbers the edge and its curve, placing the
                                    // curve directly after the edge.
                                    if (!mIndexer.ContainsKey(edge))
                                    {
                                        mIndexer.Add(edge, k++);
                                        mIndexer.Add(edge.Curve, k++);
                                    }
                                }
                            }

                        }
                    }
                }

                // Vertices are numbered after all of the solid's faces. Each one reserves a second
                // number for its point record, which the vertex line refers to as its own number
                // plus one.
                foreach (Vertex vertex in solid.VertexList)
                {
                    mIndexer.Add(vertex, k);
                    k += 2;     // vertex, point
                }

            }

            DateTime dateTime = DateTime.Now;
            string date = dateTime.ToLongDateString() + " " + dateTime.ToLongTimeString();

            // The header carries the solid count. In the second line each text item is preceded by
            // its length, so the date string's length is written before it.
            writer.WriteLine("300 0 {0} 0", nSolids);
            writer.WriteLine("7 Unknown 11 ACIS 3.0 NT {0} {1}", date.Length, date);
            writer.WriteLine("1 1e-006 1e-010");
            // Each branch writes the record or records for one kind of key; a key that matches no
            // branch writes nothing.
            foreach (var x in mIndexer.Keys)
            {
                if (x is BrepSolid)
                {
                    BrepSolid solid = x as BrepSolid;
                    SolidDef solidDef = mSolidDefIndexer[solid];
                    int solidDefIndex = mIndexer[solidDef];

                    // The first pointer is the body's colour attribute (its SolidDef) and the
                    // second is its first lump, which was numbered just after the SolidDef.
                    writer.WriteLine("body ${0} ${1} $-1 $-1 #", solidDefIndex, solidDefIndex + 1);
                }
                else if (x is SolidDef)
                {
                    SolidDef solidDef = x as SolidDef;

                    int index = mIndexer[solidDef];
                    int bodyIndex = mIndexer[solidDef.Body];

                    // The attribute's owner pointer refers back to the body.
                    writer.WriteLine("rgb_color-st-attrib $-1 $-1 $-1 ${0} 0 1 1 #", bodyIndex);
                }
                else if (x is Lump)
                {
                    Lump lump = x as Lump;
                    SolidDef solidDef = mSolidDefIndexer[lump.ParentSolid];

                    // Points to the next lump, the lump's first shell and the owning body;
                    // ShellList[0] expects at least one shell.
                    writer.WriteLine("lump $-1 ${0} ${1} ${2} #", Next(lump), mIndexer[lump.ShellList[0]], mIndexer[solidDef.Body]);
                }
                else if (x is Shell)
                {
                    Shell shell = x as Shell;
                    // Points to the next shell, the first face and the owning lump.
                    writer.WriteLine("shell $-1 ${0} $-1 ${1} $-1 ${2} #", Next(shell), mIndexer[shell.FaceList[0]], mIndexer[shell.ParentLump]);
                }
                else if (x is Face)
                {
                    Face face = x as Face;
                    int index = mIndexer[x];

                    // The first pointer is the attribute record at index + 1, which is written on
                    // the next line with this face as its owner. It is followed by the next face,
                    // first loop, owning shell and surface.
                    writer.WriteLine("face ${0} ${1} ${2} ${3} $-1 ${4} forward single #", index + 1, Next(face), FirstLoop(face), mIndexer[face.ParentShell], mIndexer[face.Surface]);
                    writer.WriteLine("color-adesk-attrib $-1 $-1 $-1 ${0} 4 #", index);
                }
                else if (x is Plane)
                {
                    Plane plane = x as Plane;

                    // The reference direction in the plane comes from the normal times the X axis.
                    // If that is shorter than 0.001 after normalising, as when the normal lies
                    // along X, the Y axis is used instead.
                    Vector3 normX = plane.Normal * Vector3.XAxis;
                    normX.Normalize();
                    if (normX.Length() < 0.001)
                    {
                        normX = plane.Normal * Vector3.YAxis;
                        normX.Normalize();
                    }

                    // The plane record's origin is the point at -Distance along the normal: normal
                    // (0, 0, 1) with Distance 5 gives (0, 0, -5).
                    Vector3 position = -plane.Distance * plane.Normal;    // Position of the local coordinate system

                    writer.WriteLine("plane-surface $-1 {0} {1} {2} {3} {4} {5} {6} {7} {8} forward_v I I I I #",
                                    position.X, position.Y, position.Z, plane.Normal.X, plane.Normal.Y, plane.Normal.Z,
                                    normX.X, normX.Y, normX.Z);
                }
                else if (x is Cone)
                {
                    Cone cone = x as Cone;

                    Vector3 normX = cone.Axis * Vector3.XAxis;
                    normX.Normalize();
                    if (normX.Length() < 0.001)
                    {
                        normX = cone.Axis * Vector3.YAxis;
                        normX.Normalize();
                    }
                    // The reference direction is scaled to the cone's radius, so it becomes the
                    // major axis vector of its circular section.
                    normX = cone.Radius * normX;

                    double ratio = 1;       // Always a right (circular) cone

                    // Angle is held in degrees and written as its cosine and sine: 30 degrees
                    // gives about 0.866 and 0.5.
                    writer.WriteLine("cone-surface $-1 {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} I I {10} {11} forward I I I I #",
                                    cone.Centre[0], cone.Centre[1], cone.Centre[2],
                                    cone.Axis[0], cone.Axis[1], cone.Axis[2],
                                    normX[0], normX[1], normX[2], ratio,
                                    Math.Cos(cone.Angle * Math.PI / 180), Math.Sin(cone.Angle * Math.PI / 180));
                }
                else if (x is Loop)
                {
                    Loop loop = x as Loop;
                    // Points to the next loop of the face, the loop's first coedge and the owning
                    // face.
                    writer.WriteLine("loop $-1 ${0} ${1} ${2} #", Next(loop), mIndexer[loop.CoedgeList[0]], mIndexer[loop.ParentFace]);
                }
                else if (x is Coedge)
                {
                    Coedge coedge = x as Coedge;
                    string orientation = "";
                    if (coedge.Orientation == Coedge.Direction.Forward)
                        orientation = "forward";
                    else
                        orientation = "reversed";
                    // Writes the next, previous and partner coedges, then the edge, the sense and
                    // the owning loop.
                    writer.WriteLine("coedge $-1 ${0} ${1} ${2} ${3} {4} ${5} $-1 #",
                                    Next(coedge), Prev(coedge), Partner(coedge), mIndexer[coedge.Edge], orientation, mIndexer[coedge.ParentLoop]);
                }
                else if (x is Edge)
                {
                    Edge edge = x as Edge;
                    int nCoedge = -1;

                    // The edge points to one of its coedges, preferring the forward one; with
                    // neither present it writes -1.
                    if (edge.ForwardCoedge != null)
                    {
                        nCoedge = mIndexer[edge.ForwardCoedge];
                    }
                    else if (edge.ReversedCoedge != null)
                    {
                        nCoedge = mIndexer[edge.ReversedCoedge];
                    }

                    writer.WriteLine("edge $-1 ${0} ${1} ${2} ${3} forward #",
                                    mIndexer[edge.StartVertex], mIndexer[edge.EndVertex], nCoedge, mIndexer[edge.Curve]);
                }
                else if (x is Line)
                {
                    Line line = x as Line;

                    writer.WriteLine("straight-curve $-1 {0} {1} {2} {3} {4} {5} I I #",
                                    line.Position.X, line.Position.Y, line.Position.Z, line.Direction.X, line.Direction.Y, line.Direction.Z);
                }
                else if (x is Arc)
                {
                    Arc arc = x as Arc;

                    // The arc is written as an ellipse-curve with ratio 1. Its major axis is
                    // rebuilt from the normal in the same way as the plane's reference direction
                    // and scaled by the radius, rather than taken from the arc's RefDirection.
                    Vector3 normX = arc.Normal * Vector3.XAxis;
                    normX.Normalize();
                    if (normX.Length() < 0.001)
                    {
                        normX = arc.Normal * Vector3.YAxis;
                        normX.Normalize();
                    }
                    normX = arc.Radius * normX;

                    double ratio = 1.0;       // Always circular

                    writer.WriteLine("ellipse-curve $-1 {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} I I #",
                                    arc.Centre[0], arc.Centre[1], arc.Centre[2],
                                    arc.Normal[0], arc.Normal[1], arc.Normal[2],
                                    normX[0], normX[1], normX[2], ratio);
                }

                else if (x is Ellipse)
                {
                    Ellipse ellipse = x as Ellipse;

                    // The ratio is the minor radius over the major radius, so radii 2 and 4 give
                    // 0.5. The written major axis vector has the major radius as its length.
                    double ratio = ellipse.MinorAxisRadius / ellipse.MajorAxisRadius;
                    var majorAxis = ellipse.MajorAxisRadius * ellipse.MajorAxisDirection;

                    writer.WriteLine("ellipse-curve $-1 {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} I I #",
                                    ellipse.Centre[0], ellipse.Centre[1], ellipse.Centre[2],
                                    ellipse.Normal[0], ellipse.Normal[1], ellipse.Normal[2],
                                    majorAxis[0], majorAxis[1], majorAxis[2], ratio);
                }
                else if (x is Vertex)
                {
                    Vertex vertex = x as Vertex;
                    int e = -1;

                    // Only edges reached through a coedge are numbered, so a first edge outside
                    // every loop is written as -1. EdgeList needs at least one entry.
                    if (mIndexer.ContainsKey(vertex.EdgeList[0]))
                    {
                        e = mIndexer[vertex.EdgeList[0]];
                    }

                    // The point record follows on the next line, at the number reserved for it.
                    writer.WriteLine("vertex $-1 ${0} ${1} #", e, mIndexer[vertex] + 1);
                    writer.WriteLine("point $-1 {0} {1} {2} #", vertex.Position.X, vertex.Position.Y, vertex.Position.Z);
                }
            }


            writer.WriteLine("End-of-ACIS-data");

            writer.Close();

        }

        /// <summary>
        /// Writes a plain-text listing of one solid that is separate from Export and does not use
        /// its numbering. Faces, edges and vertices are identified by their position in the solid's
        /// lists, and surfaces, loops and coedges by hash code. This writer uses the current
        /// culture, so decimals follow the machine's separator.
        /// </summary>
        public void Dump(BrepSolid solid, string fileName)
        {
            StreamWriter writer = new StreamWriter(fileName);

            writer.WriteLine("Solid {0}", solid.GetHashCode());
            writer.WriteLine();

            var vertexList = solid.VertexList.ToList();
            var edgeList = solid.EdgeList.ToList();
            var faceList = solid.FaceList.ToList();

            foreach (Face face in faceList)
            {
                int index = faceList.IndexOf(face);
                string loops = string.Empty;
                foreach (Loop loop in face.LoopList)
                {
                    loops += loop.GetHashCode() + " ";
                }

                writer.WriteLine("Face {0}: Solid = {1} Surface = {2} Loops = {3}", index, face.ParentSolid.GetHashCode(), face.Surface.GetHashCode(), loops);
            }

            writer.WriteLine();

            foreach (Face face in faceList)
            {
                Surface surface = face.Surface;

                if (surface is Plane)
                {
                    Plane p = surface as Plane;

                    // Only planar surfaces are listed in this section; faces on other surface
                    // types are skipped.
                    writer.WriteLine("Plane = {0} Normal = {1} {2} {3} Distance = {4}", p.GetHashCode(), p.Normal[0], p.Normal[1], p.Normal[2], p.Distance);
                }
            }

            writer.WriteLine();

            foreach (Edge edge in edgeList)
            {
                int index = edgeList.IndexOf(edge);
                // IndexOf gives -1 for a vertex that is not in the solid's vertex list.
                int start = vertexList.IndexOf(edge.StartVertex);
                int end = vertexList.IndexOf(edge.EndVertex);
                int forwardCoedge = -1;
                if (edge.ForwardCoedge != null) forwardCoedge = edge.ForwardCoedge.GetHashCode();

                int reverseCoedge = -1;
                if (edge.ReversedCoedge != null) reverseCoedge = edge.ReversedCoedge.GetHashCode();

                writer.WriteLine("Edge = {0} Start = {1} End = {2} Forward = {3} Reversed = {4}", index, start, end, forwardCoedge, reverseCoedge);
            }

            writer.WriteLine();

            foreach (Vertex vertex in vertexList)
            {
                int pos = vertexList.IndexOf(vertex);
                int[] edgeIndex = new int[] { -1, -1, -1 };
                // Reads exactly three entries from each vertex's EdgeList, so every vertex must
                // have at least three.
                for (int k = 0; k < 3; k++)
                {
                    edgeIndex[k] = edgeList.IndexOf(vertex.EdgeList[k]);
                }

                Vector3 v = vertex.Position;

                writer.WriteLine("Vertex = {0} Position = {1} {2} {3} Edges = {4} {5} {6}", pos, v[0], v[1], v[2], edgeIndex[0], edgeIndex[1], edgeIndex[2]);
            }

            writer.WriteLine();

            foreach (Face face in faceList)
            {
                foreach (Loop loop in face.LoopList)
                {
                    int index = faceList.IndexOf(loop.ParentFace);
                    writer.WriteLine("Loop = {0} Face = {1}", loop.GetHashCode(), index);

                    foreach (Coedge coedge in loop.CoedgeList)
                    {
                        // Any orientation other than Forward or Reversed is shown as '-'.
                        char orientation = '-';
                        if (coedge.Orientation == Coedge.Direction.Forward)
                        {
                            orientation = 'F';
                        }
                        else if (coedge.Orientation == Coedge.Direction.Reversed)
                        {
                            orientation = 'R';
                        }

                        writer.WriteLine("\tCoedge = {0} Edge = {1} Orientation = {2}", coedge.GetHashCode(), edgeList.IndexOf(coedge.Edge), orientation);
                    }

                    writer.WriteLine();
                }
            }

            writer.Close();

        }

        /// <summary>
        /// Every formatted write goes through this provider, so Export always writes doubles in
        /// invariant form with a dot decimal separator, whatever the machine's culture.
        /// </summary>
        private class InvariantStreamWriter : StreamWriter
        {
            public InvariantStreamWriter(string path) : base(path) { }

            public override IFormatProvider FormatProvider
            {
                get { return CultureInfo.InvariantCulture; }
            }
        }

    }

    /// <summary>
    /// Gives the body's colour attribute its own key in the numbering, separate from the solid, so
    /// the attribute gets its own record number.
    /// </summary>
    class SolidDef
    {
        /// <summary>
        /// Definiton of a solid in an Acis file
        /// </summary>
        internal BrepSolid Body;

        public SolidDef(BrepSolid body)
        {
            Body = body;
        }
    }
}

/*
 * Writes a readable text report of a solid's topology. The report gives counts of each entity
 * kind, then which shells make up each lump, which faces each shell, which loops each face and
 * which edges each loop uses. It follows with the vertices of each edge and each vertex's
 * position. The constructor gathers the entities into flat lists once and records their counts.
 * The Dump methods then refer to each entity by its 1-based position in those lists, found by
 * linear search, so the numbers in the report are consistent only with the solid as it was when
 * the dumper was built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Generates details of a tooling (BREP solids) surface in a text file.
    /// A surface can have a number of lumps, shells, faces, loops, edges, coedges and vertices.
    /// </summary>
    public class BRepDumper
    {
        /// <summary>
        /// Kept as the solid's own collection rather than a copy, unlike the lists below, which are
        /// filled once in the constructor.
        /// </summary>
        private readonly ReadOnlyCollection<Lump> lumps;
        private readonly List<Shell> shells;
        private readonly List<Face> faces;
        private readonly List<Loop> loops;
        private readonly List<Edge> edges;
        private readonly List<Vertex> vertices;

        /// <summary>
        /// These counts are fixed at construction and bound every loop in Dump and every index
        /// search.
        /// </summary>
        private readonly int noOfLumps;
        private readonly int noOfShells;
        private readonly int noOfFaces;
        private readonly int noOfLoops;
        private readonly int noOfEdges;
        private readonly int noOfVertices;


        /// <summary>
        /// Shells are gathered by walking each lump, but faces and loops come from the solid's face
        /// list, so face numbers follow that list's order rather than the order faces appear within
        /// shells.
        /// </summary>
        public BRepDumper(BrepSolid solid)
            // Ensure lumps is a 'live' read-only collection
        {
            lumps = solid.LumpList;

            // Create lists of shells, faces, loops edges and vertices
            shells = new List<Shell>();
            foreach (Lump lump in lumps)
            {
                foreach (Shell shell in lump.ShellList)
                {
                    shells.Add(shell);
                }
            }

            faces = new List<Face>();
            loops = new List<Loop>();
            edges = new List<Edge>();
            vertices = new List<Vertex>();
            foreach (Face face in solid.FaceList)
            {
                faces.Add(face);

                foreach (Loop loop in face.LoopList)
                {
                    loops.Add(loop);
                }
            }

            // Edges and vertices are copied in the order the solid lists them, and that order sets
            // their printed numbers.
            foreach (Edge edge in solid.EdgeList)
            {
                edges.Add(edge);
            }

            foreach (Vertex vertex in solid.VertexList)
            {
                vertices.Add(vertex);
            }

            noOfLumps = lumps.Count;
            noOfShells = shells.Count;
            noOfFaces = faces.Count;
            noOfLoops = loops.Count;
            noOfEdges = edges.Count;
            noOfVertices = vertices.Count;
        }

        // ---------------------------------------- Public Methods ---------------------------------

        /// <summary>
        /// Dumps all the lumps, shells, faces, loops edges, coedges and vertices 
        /// to the text file with filename dumpFileName
        /// </summary>
        /// <param name="dumpFileName">File to write surface data to.</param>
        /// <param name="topCaption">Message put at top of file.</param>
        /// <param name="includeEdgeCoordinates">Include positions of edge vertices in file.</param>
        /// <param name="includeLoopCoordinates">Include positions of loop edge vertices in file.</param>
        public void Dump(string dumpFileName, string topCaption,
                         bool includeEdgeCoordinates, bool includeLoopCoordinates)
        {
            // The using block closes the file even if writing throws.
            using (StreamWriter sw = new StreamWriter(dumpFileName))
            {
                Dump(sw, topCaption, includeEdgeCoordinates, includeLoopCoordinates);
            }
        }


        /// <summary>
        /// Dumps all the lumps, shells, faces, loops edges, coedges and vertices to given file.
        /// </summary>
        /// <param name="sw">Stream to write surface data to.</param>
        /// <param name="topCaption">Message put at top of file.</param>
        /// <param name="includeEdgeCoordinates">Include positions of edge vertices in file.</param>
        /// <param name="includeLoopCoordinates">Include positions of loop edge vertices in file.</param>
        public void Dump(StreamWriter sw, string topCaption,
                         bool includeEdgeCoordinates, bool includeLoopCoordinates)
        {
            // The caller owns this writer: the overload writes to it but never closes it.
            sw.WriteLine(topCaption);
            sw.WriteLine(" ");
            sw.WriteLine(" ");
            sw.WriteLine("No of Vertices:  {0}", noOfVertices);
            sw.WriteLine("No of Edges:     {0}", noOfEdges);
            sw.WriteLine("No of Loops:     {0}", noOfLoops);
            sw.WriteLine("No of Faces:     {0}", noOfFaces);
            sw.WriteLine("No of Shells:    {0}", noOfShells);
            sw.WriteLine("No of Lumps:     {0}", noOfLumps);
            sw.WriteLine(" ");
            sw.WriteLine(" ");
            sw.WriteLine(" ");

            // Dump lumps
            sw.WriteLine("Number of lumps: {0}", noOfLumps);
            sw.WriteLine(" ");

            // Each lump line lists its shells by their number in the shell list, comma separated,
            // and ends after the last one, for example "1: shells 1, 2".
            for (int i = 0; i < noOfLumps; i++)
            {
                sw.Write("{0}: shells ", i + 1);
                Lump lump = lumps[i];

                for (int j = 0; j < lump.ShellList.Count; j++)
                {
                    // ShellIndex gives 0 for a shell not found among the collected shells; the
                    // face, loop, edge and vertex lookups do the same.
                    sw.Write("{0}", ShellIndex(lump.ShellList[j]));

                    if (j + 1 < lump.ShellList.Count)
                    {
                        sw.Write(", ");
                    }
                    else
                    {
                        sw.WriteLine();
                    }
                }
            }

            sw.WriteLine(" ");
            sw.WriteLine(" ");

            // Dump shells
            sw.WriteLine("Number of shells: {0}", noOfShells);
            sw.WriteLine(" ");

            for (int i = 0; i < noOfShells; i++)
            {
                sw.Write("{0}: faces ", i + 1);
                Shell shell = shells[i];

                for (int j = 0; j < shell.FaceList.Count; j++)
                {
                    sw.Write("{0}", FaceIndex(shell.FaceList[j]));

                    if (j + 1 < shell.FaceList.Count)
                    {
                        sw.Write(", ");
                    }
                    else
                    {
                        sw.WriteLine();
                    }
                }
            }

            sw.WriteLine(" ");

            // Dump faces
            sw.WriteLine("Number of faces: {0}", noOfFaces);
            sw.WriteLine(" ");

            for (int i = 0; i < noOfFaces; i++)
            {
                sw.WriteLine(" ");
                sw.WriteLine("Face {0}:", i + 1);
                Face face = faces[i];
                Surface surface = face.Surface;

                // Only planes get a geometry line; faces on other surfaces show just their loops.
                if (surface is Plane)
                {
                    Plane plane = surface as Plane;
                    sw.WriteLine("Plane normal {0}, distance {1:0.000}",
                                  VectorString(plane.Normal), plane.Distance);
                }

                sw.Write("loops ");
                for (int j = 0; j < face.LoopList.Count; j++)
                {
                    sw.Write("{0}", LoopIndex(face.LoopList[j]));

                    if (j + 1 < face.LoopList.Count)
                    {
                        sw.Write(", ");
                    }
                    else
                    {
                        sw.WriteLine();
                    }
                }
            }

            sw.WriteLine(" ");
            sw.WriteLine(" ");

            // Dump loops
            sw.WriteLine("Number of loops: {0}", noOfLoops);
            sw.WriteLine(" ");

            for (int i = 0; i < noOfLoops; i++)
            {
                sw.WriteLine(" ");
                sw.WriteLine("Loop {0}:", i + 1);

                // Edges are shown by their number in the solid's edge list, so an edge shared by
                // two loops shows the same number in both.
                int noOfCoedgeListItems = loops[i].CoedgeList.Count;
                for (int j = 0; j < noOfCoedgeListItems; j++)
                {
                    Coedge coedge = loops[i].CoedgeList[j];
                    Edge edge = coedge.Edge;
                    sw.WriteLine("Loop coedge {0}: solid edge: {1}",
                                 j + 1, EdgeIndex(edge));

                    // Loop coordinates follow the coedge's direction, so a reversed coedge lists
                    // the edge's end vertex first.
                    if (includeLoopCoordinates)
                    {
                        DumpEdgeCoordinates(sw, edge, true,
                                            coedge.Orientation == Coedge.Direction.Reversed);
                    }
                }

            }

            sw.WriteLine(" ");
            sw.WriteLine(" ");

            // Dump edges
            sw.WriteLine("Number of edges: {0}", noOfEdges);
            sw.WriteLine(" ");

            for (int i = 0; i < noOfEdges; i++)
            {
                Edge edge = edges[i];

                sw.WriteLine(" ");
                sw.WriteLine("Edge {0}: from vertex {1} to vertex {2}",
                             i + 1, VertexIndex(edge.StartVertex),
                             VertexIndex(edge.EndVertex));

                // Edge coordinates always run from the edge's own start vertex to its end vertex.
                if (includeEdgeCoordinates)
                {
                    DumpEdgeCoordinates(sw, edge, false, false);
                }
            }


            sw.WriteLine(" ");
            sw.WriteLine(" ");

            // Dump vertices
            sw.WriteLine("Number of vertices: {0}", noOfVertices);
            sw.WriteLine(" ");

            // These vertex numbers match the ones printed in the edge lines above.
            for (int i = 0; i < noOfVertices; i++)
            {
                sw.WriteLine("{0}: {1}", i + 1, VectorString(vertices[i].Position));
            }


        }

        #region Private Methods

        /// <summary>
        /// Writes the coordinates of the two vertices of an edge.
        /// </summary>
        /// <param name="sw">File to write coordinates to.</param>
        /// <param name="edge">Edge to write.</param>
        /// <param name="fromTo">Indicates to write start and end vertices or "from" and "to".</param>
        /// <param name="reversed">Indicates edge has reverse direction of loop coedge.</param>
        private void DumpEdgeCoordinates(StreamWriter sw, Edge edge,
                                         bool fromTo, bool reversed)
        {
            // Swapping happens only for loop listings. With fromTo false the reversed flag has no
            // effect and the labels are Start and End.
            bool reverseOrientation = fromTo & reversed;

            DumpVertex(sw, fromTo ? "From" : "Start", reverseOrientation ? edge.EndVertex : edge.StartVertex);
            DumpVertex(sw, fromTo ? "To  " : "End  ", reverseOrientation ? edge.StartVertex : edge.EndVertex);

        }

        /// <summary>
        /// Returns the 1-based position of the lump, or 0 when it is not in the list; the other
        /// index methods work the same way on their own lists.
        /// </summary>
        private int LumpIndex(Lump lump)
        {
            for (int i = 0; i < noOfLumps; i++)
            {
                if (lumps[i] == lump)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private int ShellIndex(Shell shell)
        {
            for (int i = 0; i < noOfShells; i++)
            {
                if (shells[i] == shell)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private int FaceIndex(Face face)
        {
            for (int i = 0; i < noOfFaces; i++)
            {
                if (faces[i] == face)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private int LoopIndex(Loop loop)
        {
            for (int i = 0; i < noOfLoops; i++)
            {
                if (loops[i] == loop)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private int EdgeIndex(Edge edge)
        {
            for (int i = 0; i < noOfEdges; i++)
            {
                if (edges[i] == edge)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private int VertexIndex(Vertex vertex)
        {
            for (int i = 0; i < noOfVertices; i++)
            {
                if (vertices[i] == vertex)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private void DumpVertex(StreamWriter sw, string des, Vertex vertex)
        {
            sw.WriteLine("{0}: {1}", des, VectorString(vertex.Position));
        }


        /// <summary>
        /// Writes three decimals per component, so (1.5, 0, -2) becomes "(1.500, 0.000, -2.000)"
        /// where the current culture uses a dot separator.
        /// </summary>
        private string VectorString(Vector3 vector)
        {
            return string.Format("({0:0.000}, {1:0.000}, {2:0.000})",
                        vector.X, vector.Y, vector.Z);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// A solid comprising faces, with each face defined using an n-sided polygon. Multiple polygons can be used for each "face".
    /// </summary>
    /// <remarks>
    /// Serialisation must match the C++ implementation's serialisation, used in e3dFileAdapter.
    /// </remarks>
    public class FacetedSolid : ISolid
    {
        /// <summary>
        /// A structure representing a single face within the solid, comprising a vertex index list, and a normal.
        /// </summary>
        public struct Facet
        {
            /// <summary>
            /// List of vertex indices, in counter-clockwise order with respect to the solid normal.
            /// </summary>
            public List<int> Indices;
            /// <summary>
            /// Face normal.
            /// </summary>
            public Vector3 Normal;
        }

        /// <summary>
        /// List of vertex positions.
        /// </summary>
        private List<Vector3> mVertices;
        /// <summary>
        /// List of facets.
        /// </summary>
        private List<Facet> mFaces;
        private Dictionary<int, List<int>> mOuterFaceDictionary;
        private Dictionary<int, Dictionary<int, List<int>>> mOuterInnerFacesDictionary;

        /// <summary>
        /// Equality magnitude for geometric comparisons.
        /// </summary>
        const double mEquality = 0.001;

        /// <summary>
        /// Enumerates the integrity state of the faceted solid.
        /// </summary>
        private enum Integrity
        {
            /// <summary>
            /// The solid is a closed manifold with valid orientation on all facets.
            /// </summary>
            ValidClosed = 0,
            /// <summary>
            /// The solid is an open manifold with valid orientation on all facets.
            /// </summary>
            ValidOpen = 1,
            /// <summary>
            /// Invalid edge topology, > 2 connected facets on an edge.
            /// </summary>
            NonManifold = 2,
            /// <summary>
            /// The solid surface is invalid - can't be made solid with disconnected facets.
            /// </summary>
            Invalid = 3,
        }

        /// <summary>
        /// Enumerates the algorithm to use for edge stitching.
        /// </summary>
        enum StitchAlgorithm
        {
            VertexDictionary = 0,
            AllEdges = 1,
        }

        /// <summary>
        /// Enumerates the possible actions to take when stitching a faceted solid (i.e. whether to stitch to make a surface/solid, or to leave as faceted).
        /// </summary>
        public enum StitchAction
        {
            NoStitch = 0,
            PerformStitching = 1
        }

        /// <summary>
        /// Constructor with initial lists of vertices and face indices. Neighbouring faces will be automatically computed.
        /// </summary>
        /// <param name="vertices">List of vertex positions.</param>
        /// <param name="faces">List of lists of integers of position index in the vertex list defining each face.</param>
        public FacetedSolid(List<Vector3> vertices, List<List<int>> faces)
        {
            // The vertex list is stored by reference, so later changes by the caller are seen by
            // this solid.
            this.mVertices = vertices;
            this.mFaces = new List<Facet>();

            if (faces != null)
            {
                foreach (List<int> t in faces)
                {
                    this.mFaces.Add(new Facet() { Indices = t, Normal = Vector3.Zero });
                }
            }

            // This must run after all facets exist, because it reads each facet's indices against
            // mVertices.
            CalculateFaceNormals();
        }

        /// <summary>
        /// Constructor with initial list of vertices and face and edge indices. 
        /// Neighbouring faces will be automatically computed. Adjoining edges are defined.
        /// </summary>
        /// <param name="vertices">List of vertex positions.</param>
        /// <param name="faces">List of lists of integers of position index in the vertex list defining each face.</param>
        /// <param name="edges">List of integers of position index in the vertex list defining edges.</param>
        public FacetedSolid(List<Vector3> vertices, List<List<int>> faces, List<List<int>> edges)
        {
            this.mVertices = vertices;
            this.mFaces = new List<Facet>();
            if (faces != null)
            {
                foreach (List<int> t in faces)
                {
                    this.mFaces.Add(new Facet() { Indices = t, Normal = Vector3.Zero });
                }
            }

            this.mEdgeSections = new List<List<int>>();
            if (edges != null)
            {
                foreach (var section in edges)
                {
                    var newSection = new List<int>();

                    // Each section is copied, so later in-place changes to the caller's edge lists
                    // do not reach this solid.
                    newSection.AddRange(section);

                    mEdgeSections.Add(newSection);

                }
            }

            CalculateFaceNormals();
        }

        /// <summary>
        /// Optimisation for solids with inner loops
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="outerFaceDictionary"></param>
        /// <param name="outerInnerFacesDictionary"></param>
        public FacetedSolid(List<Vector3> vertices, Dictionary<int, List<int>> outerFaceDictionary, Dictionary<int, Dictionary<int, List<int>>> outerInnerFacesDictionary)
        {
            // This constructor leaves mFaces null, so members that use Faces, such as
            // ConvertToBrepSolid and Serialize, fail on an instance built this way. Only
            // ConvertToBrepSolidWithVoids uses these dictionaries.
            this.mOuterFaceDictionary = outerFaceDictionary;
            this.mOuterInnerFacesDictionary = outerInnerFacesDictionary;

            //create the vertices array
            this.mVertices = vertices;
        }

        /// <summary>
        /// Default constructor creates an empty solid.
        /// </summary>
        public FacetedSolid()
        {
            mVertices = new List<Vector3>();
            mFaces = new List<Facet>();
        }

        /// <summary>
        /// List of vertex positions defining then locations of the solid corners.
        /// </summary>
        public List<Vector3> Vertices
        {
            get { return mVertices; }
        }

        /// <summary>
        /// List of Facets (including normals), defining the vertex indexers and normals of each face).
        /// </summary>
        public List<Facet> Faces
        {
            get { return mFaces; }
        }

        /// <summary>
        /// The list of vertex indices for each face loop - the current solid model only supports this format for tesselations.
        /// </summary>
        public List<List<int>> FaceLoops
        {
            get
            {
                return mFaces.Select(facet => facet.Indices).ToList();
            }
        }


        /// <summary>
        /// The list of vertex indices for each edge section.
        /// </summary>
        private List<List<int>> mEdgeSections;
        /// <summary>
        /// Defined edges between two or more faces. Used for physical properties or e3dFaceViews.
        /// </summary>
        public List<List<int>> EdgeSections
        {
            get
            {
                return mEdgeSections;
            }
        }


        /// <summary>
        /// Adds additional vertices and faces to the Solid. This is mainly used for processing plant models that are made-up of many primitives.
        /// </summary>
        /// <param name="vertices">Vertices</param>
        /// <param name="faces">Facets</param>
        public void Add(List<Vector3> vertices, List<List<int>> faces)
        {
            // Calcualte the offset for connecting to the new vertices/faces.
            int vertexOffset = mVertices.Count;
            // New faces are appended, so only the normals from this index onward need calculating.
            int faceOffset = mFaces.Count;

            // Increment the index references to make sure they refer to same vertices
            if (faces != null)
            {
                foreach (List<int> face in faces)
                {
                    // The caller's face lists are shifted in place by the current vertex count.
                    // The passed lists are modified and then stored directly, not copied.
                    for (int i = 0; i < face.Count; i++)
                        face[i] += vertexOffset;
                }
            }

            // Add two sets together
            mVertices.AddRange(vertices);

            if (faces != null)
            {
                foreach (List<int> t in faces)
                {
                    mFaces.Add(new Facet() { Indices = t, Normal = Vector3.Zero });
                }
            }

            CalculateFaceNormals(faceOffset);
        }

        /// <summary>
        /// Adds additional vertices and faces to the Solid. This is mainly used for processing plant models that are made-up of many primitives.
        /// </summary>
        /// <param name="vertices">Vertices</param>
        /// <param name="faces">Facets</param>
        /// <param name="edges">Edges</param>
        public void Add(List<Vector3> vertices, List<List<int>> faces, List<List<int>> edges)
        {
            // Calcualte the offset for connecting to the new vertices/faces.
            int vertexOffset = mVertices.Count;
            int faceOffset = mFaces.Count;

            // Increment the index references to make sure they refer to same vertices
            if (faces != null)
            {
                foreach (List<int> face in faces)
                {
                    for (int i = 0; i < face.Count; i++)
                        face[i] += vertexOffset;
                }
            }

            // Increment the index references to make sure they refer to same vertices
            if (edges != null)
            {
                foreach (List<int> face in edges)
                {
                    // Edge sections are shifted in place like the faces, so their indices refer to
                    // the appended vertices.
                    for (int i = 0; i < face.Count; i++)
                        face[i] += vertexOffset;
                }
            }

            // Add two sets together
            mVertices.AddRange(vertices);

            if (faces != null)
            {
                foreach (List<int> t in faces)
                {
                    mFaces.Add(new Facet() { Indices = t, Normal = Vector3.Zero });
                }
            }

            // This constructor path may leave mEdgeSections null, so it is created on first use.
            if (mEdgeSections == null)
                mEdgeSections = new List<List<int>>();

            if (edges != null)
            {
                foreach (var section in edges)
                {
                    var newSection = new List<int>();

                    newSection.AddRange(section);

                    mEdgeSections.Add(newSection);

                }
            }

            CalculateFaceNormals(faceOffset);
        }

        /// <summary>
        /// Check the orientation of each facet relative to it's neighbours.
        /// </summary>
        /// <param name="facetsDone">If neighbouring facets can't be swapped to match the edge connections.</param>
        /// <param name="edgeList">List of edges that is building up. If this isn't empty at the end, the orientation doesn't match.</param>
        /// <param name="starting">True if there's starting points. False part way through when a new run will be created.</param>
        /// <returns>True if the orientation is consistent on all neighbours.</returns>
        private bool CheckFacetOrientation(bool[] facetsDone, List<string> edgeList, bool starting)
        {
            bool valid = true;

            int originalCount = facetsDone.Count(x => x);

            for (int nFacet = 0; nFacet < mFaces.Count; nFacet++)
            {
                if (!facetsDone[nFacet])
                {
                    Facet facet = mFaces[nFacet];

                    int nVerts = facet.Indices.Count;

                    bool inReverse = false;
                    bool inForward = false;

                    for (int nIndex = 0; nIndex < nVerts; nIndex++)
                    {
                        // This index, and the next index
                        int first = facet.Indices[nIndex];
                        // The modulo closes the polygon, so the last vertex pairs with the first.
                        int second = facet.Indices[(nIndex + 1) % nVerts];

                        // Edges are held as "a - b" strings, so the direction matters: "3 - 7" and
                        // "7 - 3" are different entries.
                        string forwardEdge = string.Format("{0} - {1}", first, second);
                        string invertEdge = string.Format("{0} - {1}", second, first);

                        // If a neighbour already holds this edge in the opposite direction, the
                        // two facets agree. If it holds the same direction, this facet is reversed
                        // relative to it.
                        if (edgeList.Contains(invertEdge))
                            inReverse = true;
                        else if (edgeList.Contains(forwardEdge))
                            inForward = true;
                    }

                    // This facet only shares edges in the same direction as already-processed
                    // facets, so its vertex order is reversed and its normal negated to match
                    // them.
                    if (inForward && !inReverse)
                    {
                        // Need to reorder this facet to fit in with the others.
                        List<int> newIndices = new List<int>();

                        for (int nIndex = 0; nIndex < nVerts; nIndex++)
                        {
                            int reverse = facet.Indices[nVerts - nIndex - 1];
                            newIndices.Add(reverse);
                        }

                        facet.Indices = newIndices;
                        facet.Normal = -facet.Normal;
                        mFaces[nFacet] = facet;
                    }
                    else if (inReverse && inForward)
                    {
                        // Inverted surface neighbour - this surface is duplicated.
                        valid = false;
                    }

                    // A facet is taken into the set once it touches it in exactly one consistent
                    // way. On a starting pass the first unprocessed facet is taken
                    // unconditionally, which seeds a new connected component.
                    if (inReverse != inForward || starting)
                    {
                        // Add this facet to the processed list
                        for (int nIndex = 0; nIndex < nVerts; nIndex++)
                        {
                            int first = facet.Indices[nIndex];
                            int second = facet.Indices[(nIndex + 1) % nVerts];

                            string forwardEdge = string.Format("{0} - {1}", first, second);
                            string invertEdge = string.Format("{0} - {1}", second, first);

                            // A shared edge cancels out of the list. What remains is the running
                            // open boundary of the processed region.
                            if (edgeList.Contains(invertEdge))
                            {
                                // Remove it from the list
                                edgeList.Remove(invertEdge);
                            }
                            else if (edgeList.Contains(forwardEdge))
                            {
                                // Remove it from the list
                                edgeList.Remove(forwardEdge);
                            }
                            else
                            {
                                // Add it to the list
                                edgeList.Add(forwardEdge);
                            }
                        }

                        facetsDone[nFacet] = true;

                        starting = false;
                    }
                }
            }

            // The method recurses until every facet is done. starting is true only when the last
            // pass added nothing, so a disconnected component gets a new seed instead of looping
            // forever.
            if (facetsDone.Contains(false))
            {
                // We didn't complete a closed loop, so look again...
                int newCount = facetsDone.Count(x => x);

                if (valid)
                    valid = CheckFacetOrientation(facetsDone, edgeList, originalCount == newCount);
            }

            return valid;
        }

        /// <summary>
        /// Check solid integrity. Checks the edge topology of the facets, and re-orientates facets so that neighbours are consistent.
        /// </summary>
        /// <returns>An Integrity enumeration indicating the state of the surface.</returns>
        private Integrity CheckIntegrity()
        {
            // This routine checks the shape boundary for correct topology.
            // When we export to AutoCAD, all faces need to be oriented correctly
            // or they can cause AutoCAD's Boolean operations to fail.

            // 1. Each edge (defined by vertices) should connect to exactly two facets, or one facet.
            Dictionary<long, int> positiveEdges = new Dictionary<long, int>();
            Dictionary<long, int> orientation = new Dictionary<long, int>();

            long numVertices = mVertices.Count;

            foreach (Facet facet in mFaces)
            {
                // Process each pair of vertices in turn.
                int pointArraySize = facet.Indices.Count;

                for (int j = 0; j < pointArraySize; j++)
                {
                    int thisPoint = facet.Indices[j];
                    int nextPoint = facet.Indices[(j + 1) % pointArraySize];

                    // Convert the two integers to a single long, to use for indexing.
                    int maximum = Math.Max(thisPoint, nextPoint);
                    int minimum = Math.Min(thisPoint, nextPoint);

                    // Edge key packs the unordered vertex pair into one long, e.g. with 10
                    // vertices the edge 3-7 and the edge 7-3 both map to 10*7+3 = 73, so each
                    // physical edge is counted once regardless of direction.
                    long positiveEdgeIndex = numVertices * maximum + minimum;
                    // Directed key keeps the order, so 3->7 gives 37 and 7->3 gives 73. Two facets
                    // that are consistently oriented traverse a shared edge in opposite
                    // directions, so any directed key counted twice marks a facet that needs
                    // flipping.
                    long orientationIndex = numVertices * thisPoint + nextPoint;

                    // Keep a count of each edge.
                    if (positiveEdges.ContainsKey(positiveEdgeIndex))
                    {
                        int num = positiveEdges[positiveEdgeIndex];
                        positiveEdges[positiveEdgeIndex] = num + 1;
                    }
                    else
                    {
                        positiveEdges.Add(positiveEdgeIndex, 1);
                    }

                    if (orientation.ContainsKey(orientationIndex))
                    {
                        int num = orientation[orientationIndex];
                        // This increment writes to positiveEdgeIndex rather than orientationIndex,
                        // so the count under the directed key only changes when both keys
                        // coincide, which is when thisPoint is the larger index.
                        orientation[positiveEdgeIndex] = num + 1;
                    }
                    else
                    {
                        orientation.Add(orientationIndex, 1);
                    }
                }
            }

            // Check each edge.
            Integrity integrityState = Integrity.ValidClosed;
            foreach (long pointSet in positiveEdges.Keys)
            {
                // More than two facets on one edge cannot be oriented consistently. The loop stops
                // at the first such edge, so NonManifold takes priority over ValidOpen.
                if (positiveEdges[pointSet] > 2)
                {
                    // Non-manifold configuration
                    integrityState = Integrity.NonManifold;
                    break;
                }
                else if (integrityState == Integrity.ValidClosed && positiveEdges[pointSet] == 1)
                {
                    // This could be a valid open surface...
                    integrityState = Integrity.ValidOpen;
                }
            }

            // Check edge orientation. The orientation of connected facets is checked. Each link should
            // have the same start and end points, but in opposite directions.
            bool toInvert = false;
            foreach (var pointSet in orientation.Keys)
            {
                if (orientation[pointSet] > 1)
                {
                    toInvert = true;
                }
            }

            // The orientation walk only runs on manifold input, and only when some directed edge
            // was seen more than once.
            if ((integrityState == Integrity.ValidOpen || integrityState == Integrity.ValidClosed) && toInvert)
            {
                // We need to check something
                var facetsDone = new bool[mFaces.Count];

                var edgeList = new List<string>();

                if (!CheckFacetOrientation(facetsDone, edgeList, true))
                {
                    // One or more facets can't be turned right-way-round
                    integrityState = Integrity.Invalid;
                }
            }

            return integrityState;
        }


        /// <summary>
        /// Calculate the face normal for every facet.
        /// </summary>
        /// <param name="startFaceIndex">The index to start calculating the normals from.</param>
        public void CalculateFaceNormals(int startFaceIndex = 0)
        {
            // Process faces after the start (to allow incremental adding).
            for (int nFace = startFaceIndex; nFace < mFaces.Count; nFace++)
            {
                var facet = mFaces[nFace];

                // Every index in the facet must be a valid position in mVertices, otherwise this
                // throws.
                var points = facet.Indices.Select(index => mVertices[index]).ToList();

                // Calculate the normal. This should always be correct, since we enforced the right direction by calculating off neighbours.
                facet.Normal = points.CalculateNormal();

                // A degenerate facet (collinear or coincident points) yields a zero normal. It
                // gets an arbitrary X axis normal so later plane construction still has a
                // direction.
                if (facet.Normal == Vector3.Zero)
                {
                    // Orientation: Arbitrary
                    facet.Normal = Vector3.XAxis;
                }
                else
                {
                    // Ensure that the normal is pointing in the right direction, even if there's a concave area
                    // First rotate to the Z axis:
                    double sum = 0.0f;

                    // The polygon is rotated so that its normal lies along Z. Its signed area in
                    // the XY plane then tells the winding relative to that normal.
                    Quaternion toVertical = facet.Normal.GetRotationTo(Vector3.ZAxis);

                    for (int i = 0; i < points.Count; i++)
                    {
                        // Loop through all the points for the toal sum. This gives us the orientation relative to the normal.
                        var vertex = points[i];
                        var nextVertex = points[(i + 1) % points.Count];

                        vertex = toVertical * vertex;
                        nextVertex = toVertical * nextVertex;

                        // Shoelace term. For the unit square (0,0),(1,0),(1,1),(0,1) the terms add
                        // up to +1, which is counter-clockwise, so the normal is kept. The reverse
                        // order gives -1 and the normal is flipped.
                        sum += (vertex.X * nextVertex.Y - nextVertex.X * vertex.Y) / 2.0;
                    }

                    // A negative area means the vertices wind clockwise about the computed normal.
                    // Negating the normal keeps it consistent with the counter-clockwise index
                    // order, which matters for concave polygons.
                    if (sum < 0.0f)
                    {
                        // We need to invert the normal to match the surface orientation
                        facet.Normal = -facet.Normal;
                    }
                }

                // Facet is a struct, so the modified copy must be written back into the list,
                // otherwise the new normal is lost.
                mFaces[nFace] = facet;
            }
        }


        /// <summary>
        /// Calculates a normal for a given face
        /// </summary>
        /// <param name="face"></param>
        public void CalculateFaceNormals(ref Facet face)
        {
            var points = face.Indices.Select(index => mVertices[index]).ToList();

            // Calculate the normal. This should always be correct, since we enforced the right direction by calculating off neighbours.
            face.Normal = points.CalculateNormal();

            if (face.Normal == Vector3.Zero)
            {
                // Orientation: Arbitrary
                face.Normal = Vector3.XAxis;
            }
            else
            {
                // Ensure that the normal is pointing in the right direction, even if there's a concave area
                // First rotate to the Z axis:
                double sum = 0.0f;

                // This uses the same winding test as the list-based overload, applied here to a
                // facet passed by reference.
                Quaternion toVertical = face.Normal.GetRotationTo(Vector3.ZAxis);

                for (int i = 0; i < points.Count; i++)
                {
                    // Loop through all the points for the toal sum. This gives us the orientation relative to the normal.
                    var vertex = points[i];
                    var nextVertex = points[(i + 1) % points.Count];

                    vertex = toVertical * vertex;
                    nextVertex = toVertical * nextVertex;

                    sum += (vertex.X * nextVertex.Y - nextVertex.X * vertex.Y) / 2.0;
                }

                if (sum < 0.0f)
                {
                    // We need to invert the normal to match the surface orientation
                    face.Normal = -face.Normal;
                }
            }
        }

        /// <summary>
        /// Convert faceted shape to a B-Rep solid shape.
        /// </summary>
        /// <param name="state">If the sewing algorithm should be used to stitch everything together into a surface.</param>
        /// <returns></returns>
        public BrepSolid ConvertToBrepSolid(StitchAction state)
        {
            BrepSolid solid = new BrepSolid();

            // CheckIntegrity may reverse facets in mFaces, so it must run before the facets are
            // converted.
            var integrity = CheckIntegrity();

            if (integrity == Integrity.ValidOpen || integrity == Integrity.ValidClosed)
            {
                // Valid integrity
                List<Vertex> vertices = mVertices.Select(x => new Vertex(x)).ToList();

                // Pairs each first use of an undirected edge with its second use, so neighbouring
                // faces share one Edge object.
                Dictionary<long, Edge> unstitchedEdges = new Dictionary<long, Edge>();

                foreach (var facet in mFaces)
                {
                    AddFaceToBrepSolid(solid, vertices, facet.Indices, facet.Normal, unstitchedEdges);
                }

                if (state == StitchAction.PerformStitching)
                {
                    StitchSolid(solid);
                }

                // Coplanar neighbouring faces are merged with the geometric tolerance mEquality,
                // using 1e-06 as the second tolerance.
                Clean.MergeCoplanarFaces(solid, mEquality, 1e-06);
            }
            else
            {
                // Add each facet as a separate face
                foreach (var face in mFaces)
                {
                    // When topology is invalid, each face gets its own private vertices and edges,
                    // so nothing is shared and no stitching is attempted.
                    AddFaceToBrepSolid(solid, face.Indices, face.Normal);
                }
            }

            return solid;
        }

        /// <summary>
        /// Used to create a brep with inner facets. Called by the acad plug-in
        /// </summary>
        /// <returns></returns>
        public BrepSolid ConvertToBrepSolidWithVoids(StitchAction state)
        {
            Dictionary<int, Facet> outerFaces = new Dictionary<int, Facet>();
            Dictionary<int, List<Facet>> innerFacesDictionary = new Dictionary<int, List<Facet>>();

            // Throws if the instance was not built with the dictionary constructor, because both
            // dictionaries are then null.
            foreach (var kvp in this.mOuterFaceDictionary)
            {
                var facet = new Facet() { Indices = kvp.Value, Normal = Vector3.Zero };

                this.CalculateFaceNormals(ref facet);

                outerFaces.Add(kvp.Key, facet);
            }

            foreach (var kvp in this.mOuterInnerFacesDictionary)
            {
                var innerFaces = new List<Facet>();

                foreach (var innerFaceKVP in kvp.Value)
                {
                    var facet = new Facet() { Indices = innerFaceKVP.Value, Normal = Vector3.Zero };

                    this.CalculateFaceNormals(ref facet);

                    innerFaces.Add(facet);
                }

                innerFacesDictionary.Add(kvp.Key, innerFaces);
            }

            BrepSolid solid = new BrepSolid();

            //create the vertices lists
            List<Vertex> vertices = mVertices.Select(x => new Vertex(x)).ToList();

            Dictionary<long, Edge> unstitchedEdges = new Dictionary<long, Edge>();

            foreach (var kvp in outerFaces)
            {
                //get the outer facet
                var outerFacet = kvp.Value;

                //create the outerface
                Face face = new Face(new Plane(vertices[outerFacet.Indices[0]].Position, outerFacet.Normal));

                Loop loop = null;

                // The loop argument is ignored by the callee, which creates a new loop for each
                // call. The outer loop is added first, which makes it LoopList[0].
                AddFaceToBrepSolid(solid, vertices, outerFacet.Indices, outerFacet.Normal, unstitchedEdges, loop, face);

                //now check whether there are inner facets
                if (innerFacesDictionary.ContainsKey(kvp.Key))
                {
                    var innerFacets = innerFacesDictionary[kvp.Key];

                    foreach (var iFacet in innerFacets)
                    {
                        AddFaceToBrepSolid(solid, vertices, iFacet.Indices, iFacet.Normal, unstitchedEdges, loop, face);
                    }
                }

                // The face is added only after all its loops are attached.
                solid.AddFace(face);
            }

            if (state == StitchAction.PerformStitching)
            {
                StitchSolid(solid);
            }

            Clean.MergeCoplanarFaces(solid, mEquality, 1e-06);
            return solid;
        }


        /// <summary>
        /// Stitches the edges of a B-Rep solid together.
        /// </summary>
        /// <param name="solid"></param>
        public static void StitchSolid(BrepSolid solid)
        {
            // Face orientation on planar faces (needed for sewing to properly close). Only need to check first coedge.
            foreach (var face in solid.FaceList)
            {
                // Only the outer loop is used to recompute the plane normal.
                Loop outerLoop = face.LoopList[0];
                List<Vector3> pointList = new List<Vector3>();
                foreach (Coedge coedge in outerLoop.CoedgeList)
                {
                    pointList.Add(coedge.StartVertex.Position);
                }

                Vector3 normal = pointList.CalculateNormal();
                if (face.Surface is Plane)
                {
                    // The plane is rebuilt from the actual coedge winding, so the surface normal
                    // agrees with the loop direction before sewing.
                    face.Surface = new Plane(pointList[0], normal);
                }
            }

            List<Edge> unstitchedEdges = null;

            // The first pass matches edges only through shared positions. Any leftovers are split
            // at T-junctions and then matched by brute force over all of the leftover edges.
            if (StitchEdges(solid.EdgeList.ToList(), out unstitchedEdges, solid, StitchAlgorithm.VertexDictionary))
            {
                // Found this many edges which don't have two coedges
                if (unstitchedEdges.Count > 0)
                {
                    // Some edges are open - create links.
                    if (CreateStitchEdges(unstitchedEdges))
                    {
                        // Run another set of edge linkages
                        if (StitchEdges(unstitchedEdges, out unstitchedEdges, solid, StitchAlgorithm.AllEdges))
                        {
                            // If the unlinked count is zero, this worked
                            if (unstitchedEdges.Count == 0)
                            {
                                solid.Conditioning |= BrepSolid.ConditioningState.Stitched;
                            }
                        }
                    }
                }
                else
                {
                    // No edges to not match up! - it's complete
                    solid.Conditioning |= BrepSolid.ConditioningState.Stitched;
                }
            }
        }

        /// <summary>
        /// Do the edge stitching. If there's a reversed coedge, its edge should be reversed to match. Any edges with no links are left as-is.
        /// </summary>
        /// <param name="edgesList">List of all edges to stitch together.</param>
        /// <param name="unstitchedEdges">List of edges which don't have a start and end coedge after stitching.</param>
        /// <param name="solid">Overall solid.</param>
        /// <param name="algorithm">The algorithm for selecting edges to stitch together - vertex dictionary or all edges.</param>
        /// <returns>False if there's an error (this means the solid is non-manifold).</returns>
        private static bool StitchEdges(List<Edge> edgesList, out List<Edge> unstitchedEdges, BrepSolid solid, StitchAlgorithm algorithm)
        {
            Edge[] edges = edgesList.ToArray();

            // Vertices are grouped by exact Vector3 position with no tolerance, so only identical
            // coordinates count as matches.
            Dictionary<Vector3, List<Vertex>> vertexDictionary = new Dictionary<Vector3, List<Vertex>>();

            if (algorithm == StitchAlgorithm.VertexDictionary)
            {
                edgesList.ForEach(edge =>
                {
                    AddToPositionDictionary(vertexDictionary, edge.StartVertex, edge.EndVertex);
                });
            }

            unstitchedEdges = new List<Edge>();

            try
            {
                int nEdges = edges.Count();

                foreach (Edge currentEdge in edges)
                {
                    if (currentEdge == null)
                        continue;

                    if (currentEdge.ForwardCoedge == null || currentEdge.ReversedCoedge == null)
                    {
                        // Edge has one link still.
                        // Check to see which edge shares the same start:
                        List<Edge> edgesToProcess = new List<Edge>();

                        int count = 0;

                        if (algorithm == StitchAlgorithm.VertexDictionary)
                        {
                            // Candidates are every edge touching a vertex at either end position.
                            // An edge can appear twice in this list, which is harmless.
                            edgesToProcess.AddRange(vertexDictionary[currentEdge.StartVertex.Position].SelectMany(vertex => vertex.EdgeList)); // Edges that start at the same position
                            edgesToProcess.AddRange(vertexDictionary[currentEdge.EndVertex.Position].SelectMany(vertex => vertex.EdgeList));   // Edges that finish at the same position

                            count = edgesToProcess.Count();
                        }
                        else
                        {
                            count = nEdges;
                        }

                        for (int i = 0; i < count; i++)
                        {
                            Edge other = null;

                            if (algorithm == StitchAlgorithm.VertexDictionary)
                            {
                                other = edgesToProcess[i];
                            }
                            else
                            {
                                other = edges[i];
                            }

                            if (other != null && other != currentEdge)
                            {
                                if (other.ForwardCoedge == null || other.ReversedCoedge == null)
                                {
                                    // Matching identical start-end combination, or start/end combination.
                                    bool endCombination = other.StartVertex.Position == currentEdge.EndVertex.Position && other.EndVertex.Position == currentEdge.StartVertex.Position;
                                    if ((other.StartVertex.Position == currentEdge.StartVertex.Position &&
                                        other.EndVertex.Position == currentEdge.EndVertex.Position) || endCombination)
                                    {
                                        // Determine it's direction as well (in case we have an end-end on a forward coedge)
                                        Coedge.Direction? currentDirection = currentEdge.ForwardCoedge == null ? (Coedge.Direction?)Coedge.Direction.Forward : Coedge.Direction.Reversed;
                                        // The single coedge that still hangs off the other edge.
                                        // It moves onto the current edge.
                                        Coedge ignoreCoedge = other.ForwardCoedge;
                                        if (other.ForwardCoedge == null)
                                        {
                                            ignoreCoedge = other.ReversedCoedge;
                                        }

                                        Coedge currentUsed = null;
                                        if (currentEdge.ForwardCoedge == null)
                                        {
                                            currentEdge.ForwardCoedge = ignoreCoedge;
                                            currentUsed = currentEdge.ForwardCoedge;
                                        }
                                        else
                                        {
                                            currentEdge.ReversedCoedge = ignoreCoedge;
                                            currentUsed = currentEdge.ReversedCoedge;
                                        }

                                        ignoreCoedge.Edge = currentEdge;

                                        Coedge previous = ignoreCoedge.PreviousCoedge;
                                        Coedge next = ignoreCoedge.NextCoedge;

                                        // Check all edges here are no longer using this edge as well - just updating
                                        // the start and end vertices rather than the previous/nextcoedges. These have no
                                        // associated coedges...
                                        bool joinedEdge = false;
                                        // The moved coedge needs both loop neighbours so its
                                        // endpoint vertices can be redirected. Without them the
                                        // join is treated as non-manifold.
                                        if (previous != null && next != null)
                                        {
                                            var previousEnd = previous.Orientation == Coedge.Direction.Forward ?
                                                previous.Edge.EndVertex : previous.Edge.StartVertex;

                                            Vertex oppositeVertex = null;

                                            if (other.StartVertex == previousEnd)
                                            {
                                                oppositeVertex = endCombination ? currentEdge.EndVertex : currentEdge.StartVertex;
                                            }
                                            else
                                            {
                                                oppositeVertex = endCombination ? currentEdge.EndVertex : currentEdge.StartVertex;
                                            }

                                            if (oppositeVertex.EdgeList.Contains(other))
                                            {
                                                //remove this as the other edge will be joining
                                                oppositeVertex.EdgeList.Remove(other);
                                            }

                                            // Go through all edges, replace all instances of the vertex.
                                            foreach (Edge previousVertexEdge in previousEnd.EdgeList)
                                            {
                                                if (previousVertexEdge != other)
                                                {
                                                    // If this is the other edge, and we match the start vertex, we need a split 
                                                    Vertex newVertex = null;

                                                    if (previousVertexEdge.StartVertex == previousEnd)
                                                    {
                                                        previousVertexEdge.StartVertex = endCombination ? currentEdge.EndVertex : currentEdge.StartVertex;
                                                        newVertex = previousVertexEdge.StartVertex;
                                                    }
                                                    else
                                                    {
                                                        previousVertexEdge.EndVertex = endCombination ? currentEdge.EndVertex : currentEdge.StartVertex;
                                                        newVertex = previousVertexEdge.EndVertex;
                                                    }

                                                    if (!newVertex.EdgeList.Contains(previousVertexEdge))
                                                    {
                                                        newVertex.EdgeList.Add(previousVertexEdge);
                                                    }
                                                }
                                            }

                                            var nextEnd = next.Orientation == Coedge.Direction.Forward ?
                                                next.Edge.StartVertex : next.Edge.EndVertex;

                                            if (other.StartVertex == nextEnd)
                                            {
                                                oppositeVertex = endCombination ? currentEdge.StartVertex : currentEdge.EndVertex;
                                            }
                                            else
                                            {
                                                oppositeVertex = endCombination ? currentEdge.StartVertex : currentEdge.EndVertex;
                                            }

                                            if (oppositeVertex.EdgeList.Contains(other))
                                            {
                                                oppositeVertex.EdgeList.Remove(other);
                                            }

                                            foreach (Edge nextVertexEdge in nextEnd.EdgeList)
                                            {
                                                if (nextVertexEdge != other)
                                                {
                                                    // If this is the other edge, and we match the start vertex, we need a split 
                                                    Vertex newVertex = null;

                                                    if (nextVertexEdge.StartVertex == nextEnd)
                                                    {
                                                        nextVertexEdge.StartVertex = endCombination ? currentEdge.StartVertex : currentEdge.EndVertex;
                                                        newVertex = nextVertexEdge.StartVertex;
                                                    }
                                                    else
                                                    {
                                                        nextVertexEdge.EndVertex = endCombination ? currentEdge.StartVertex : currentEdge.EndVertex;
                                                        newVertex = nextVertexEdge.EndVertex;
                                                    }

                                                    if (!newVertex.EdgeList.Contains(nextVertexEdge))
                                                    {
                                                        newVertex.EdgeList.Add(nextVertexEdge);
                                                    }
                                                }
                                            }

                                            joinedEdge = true;
                                        }

                                        if (!joinedEdge)
                                        {
                                            // This is a non-manifold configuration - quit immediately as we can't deal with this.
                                            return false;
                                        }

                                        // Set the ignore directions - link from previous to next coedge
                                        currentUsed.Orientation = currentDirection.Value;

                                        // No more coedges are linked to the 'other' edge. Remove it.
                                        other.ForwardCoedge = null;
                                        other.ReversedCoedge = null;

                                        if (algorithm == StitchAlgorithm.VertexDictionary)
                                        {
                                            // One match per current edge. In the all-edges pass
                                            // the matched slot is also nulled, so it is not
                                            // reused.
                                            break;
                                        }
                                        else
                                        {
                                            edges[i] = null;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The result is collected from the whole solid, not just the input list.
                foreach (Edge edge in solid.EdgeList)
                {
                    if (edge == null)
                        continue;

                    if (edge.ForwardCoedge == null || edge.ReversedCoedge == null)
                    {
                        unstitchedEdges.Add(edge);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds or creates to a position dictionary (so we can quickly check to see what edges match at a set position).
        /// </summary>
        /// <param name="vertexDictionary">Dictionary to add to.</param>
        /// <param name="startVertex">Start vertex for an edge.</param>
        /// <param name="endVertex">End vertex for an edge.</param>
        private static void AddToPositionDictionary(Dictionary<Vector3, List<Vertex>> vertexDictionary, Vertex startVertex, Vertex endVertex)
        {
            // Add two vertices to two different lists
            if (vertexDictionary.ContainsKey(startVertex.Position))
            {
                var positionList = vertexDictionary[startVertex.Position];
                if (!positionList.Contains(startVertex))
                {
                    positionList.Add(startVertex);
                }
            }
            else
            {
                var list = new List<Vertex>();
                list.Add(startVertex);
                vertexDictionary.Add(startVertex.Position, list);
            }

            if (vertexDictionary.ContainsKey(endVertex.Position))
            {
                var positionList = vertexDictionary[endVertex.Position];
                if (!positionList.Contains(endVertex))
                {
                    positionList.Add(endVertex);
                }
            }
            else
            {
                var list = new List<Vertex>();
                list.Add(endVertex);
                vertexDictionary.Add(endVertex.Position, list);
            }
        }

        /// <summary>
        /// Create extra edges when one intersection isn't in the same place as another edge's start/end (e.g. a T-junction) - ensures that a surface is entirely stitched.
        /// </summary>
        /// <param name="unstitchedEdges">List of edges that can't find a match.</param>
        /// <returns>True if successful.</returns>
        private static bool CreateStitchEdges(List<Edge> unstitchedEdges)
        {
            // Create edges to match up T-Junctions if needed

            // 1. Find vertex positions that aren't on a edge's position - add these vertices to these edges
            // 2. Split coedges in half
            bool success = true;
            try
            {
                // The candidate split points are every distinct endpoint position of the
                // unstitched edges.
                List<Vector3> positions = unstitchedEdges.Select(edge => edge.StartVertex.Position).Union(unstitchedEdges.Select(edge => edge.EndVertex.Position)).Distinct().ToList();

                // For each unmatched edge, find out if it needs to be split
                for (int i = 0; i < unstitchedEdges.Count(); i++)
                {
                    Edge edge = unstitchedEdges[i];

                    if (edge == null)
                        continue;

                    if (edge.ReversedCoedge != null &&
                        edge.ForwardCoedge == null ||
                        edge.ReversedCoedge == null &&
                        edge.ForwardCoedge != null)
                    {
                        // Unstitched edge with one coedge
                        int posCount = positions.Count();
                        for (int j = 0; j < posCount; j++)
                        {
                            Vector3 pos = positions[j];

                            double r = 0.0;
                            if (Functions.PointOnLine(pos, edge.StartVertex.Position, edge.EndVertex.Position, 0.001, out r))
                            {
                                // Points within 0.001 of either end (in parameter r) are not
                                // split, which avoids creating zero-length edges.
                                if (Math.Abs(1.0 - r) >= 0.001 && Math.Abs(r) >= 0.001)
                                {
                                    // Create a new edge from the v split point, to the endPoint
                                    Vertex newVertex = new Vertex(pos);
                                    Vertex endVertex = edge.EndVertex;
                                    Coedge coedge = edge.ForwardCoedge;
                                    if (edge.ForwardCoedge == null)
                                    {
                                        coedge = edge.ReversedCoedge;
                                    }

                                    int coedgeIndex = coedge.ParentLoop.CoedgeList.IndexOf(coedge);

                                    // And re-set the endPoint of this edge to v, and recalculate the line.
                                    edge.EndVertex = newVertex;
                                    edge.RecalculateLine();

                                    Edge secondEdge = new Edge(newVertex, endVertex);

                                    newVertex.EdgeList.Insert(0, edge);
                                    endVertex.EdgeList.Remove(edge);

                                    //update new coEdge
                                    Coedge newCoedge = new Coedge(coedge.ParentLoop, secondEdge, coedge.Orientation);

                                    // The new coedge goes after the existing one for a forward
                                    // coedge and directly before it for a reversed one, so the
                                    // loop order follows the traversal direction.
                                    if (coedge.Orientation == Coedge.Direction.Forward)
                                    {
                                        coedge.ParentLoop.CoedgeList.Insert(coedgeIndex + 1, newCoedge);
                                    }
                                    else
                                    {
                                        coedge.ParentLoop.CoedgeList.Insert(coedgeIndex, newCoedge);
                                    }

                                    unstitchedEdges.Add(secondEdge);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Add all of the faces to the B-Rep solid.
        /// </summary>
        /// <param name="solid">The solid to add it to.</param>
        /// <param name="faceIndices">List of vertex indices.</param>
        /// <param name="normal">The normal of the face.</param>
        private void AddFaceToBrepSolid(BrepSolid solid, List<int> faceIndices, Vector3 normal)
        {
            // Add each face to the B-Rep Solid
            Face face = new Face(new Plane(mVertices[faceIndices[0]], normal)); // Uses first loop

            Loop outerLoop = face.AddLoop();

            //create the vertices
            var verts = new Vertex[faceIndices.Count];

            for (int nIndex = 0; nIndex < faceIndices.Count; nIndex++)
            {
                verts[nIndex] = new Vertex(mVertices[faceIndices[nIndex]]);
            }

            //now add the edges to the loop
            for (int nIndex = 0; nIndex < faceIndices.Count; nIndex++)
            {
                Vertex startVertex = verts[nIndex];
                Vertex endVertex = verts[(nIndex + 1) % faceIndices.Count];

                var line = new Edge(startVertex, endVertex);

                outerLoop.AddCoedge(line, Coedge.Direction.Forward);
            }

            solid.AddFace(face);
        }

        /// <summary>
        /// Add all of the faces to the B-Rep solid.
        /// </summary>
        /// <param name="solid">The solid to add it to.</param>
        /// <param name="faceIndices">List of vertex indices.</param>
        /// <param name="normal">The normal of the face.</param>
        /// <param name="unstitchedEdges">Dictionary to find and index to stitched edges.</param>
        private void AddFaceToBrepSolid(BrepSolid solid, List<Vertex> vertices, List<int> faceIndices, Vector3 normal, Dictionary<long, Edge> unstitchedEdges)
        {
            // Add each face to the B-Rep Solid
            Face face = new Face(new Plane(vertices[faceIndices[0]].Position, normal)); // Uses first loop
            Loop outerLoop = face.AddLoop();

            for (int nIndex = 0; nIndex < faceIndices.Count; nIndex++)
            {
                // This index, and the next index
                int first = faceIndices[nIndex];
                int second = faceIndices[(nIndex + 1) % faceIndices.Count];

                Vertex startVertex = vertices[first];
                Vertex endVertex = vertices[second];
                // This uses the same unordered-pair key as CheckIntegrity. The first facet to use
                // an edge creates it as forward, and the second reuses it reversed and removes it,
                // so a third use would create a fresh edge.
                long index = (long)vertices.Count * (long)Math.Max(first, second) + Math.Min(first, second);
                Edge line = null;

                Coedge.Direction direction;
                if (unstitchedEdges.ContainsKey(index))
                {
                    line = unstitchedEdges[index];
                    direction = Coedge.Direction.Reversed;
                    unstitchedEdges.Remove(index);
                }
                else
                {
                    line = new Edge(startVertex, endVertex);
                    direction = Coedge.Direction.Forward;
                    unstitchedEdges.Add(index, line);
                }

                // Vertices are created with reference to the start vertex only.
                outerLoop.AddCoedge(line, direction);
            }

            solid.AddFace(face);
        }


        /// <summary>
        /// Add all of the faces to the B-Rep solid.
        /// </summary>
        /// <param name="solid">The solid to add it to.</param>
        /// <param name="faceIndices">List of vertex indices.</param>
        /// <param name="normal">The normal of the face.</param>
        /// <param name="unstitchedEdges">Dictionary to find and index to stitched edges.</param>
        private void AddFaceToBrepSolid(BrepSolid solid, List<Vertex> vertices, List<int> faceIndices, Vector3 normal, Dictionary<long, Edge> unstitchedEdges, Loop loop, Face face)
        {
            //create the additional loop needed
            loop = face.AddLoop();

            for (int nIndex = 0; nIndex < faceIndices.Count; nIndex++)
            {
                // This index, and the next index
                int first = faceIndices[nIndex];
                int second = faceIndices[(nIndex + 1) % faceIndices.Count];

                Vertex startVertex = vertices[first];
                Vertex endVertex = vertices[second];
                // The same keying as the outer-loop overload, so inner and outer loops of
                // different faces can share edges.
                long index = vertices.LongCount() * Math.Max(first, second) + Math.Min(first, second);
                Edge line = null;

                Coedge.Direction direction;
                if (unstitchedEdges.ContainsKey(index))
                {
                    line = unstitchedEdges[index];
                    direction = Coedge.Direction.Reversed;
                    unstitchedEdges.Remove(index);
                }
                else
                {
                    line = new Edge(startVertex, endVertex);
                    direction = Coedge.Direction.Forward;
                    unstitchedEdges.Add(index, line);
                }

                // Vertices are created with reference to the start vertex only.
                loop.AddCoedge(line, direction);
            }
        }

        #region Persistence

        /// <summary>
        /// Called to serialise this object.
        /// </summary>
        /// <param name="writer"> writer.</param>
        /// <param name="version"> version header.</param>
        /// <remarks>
        /// Version number greater than 12 use fixed length 32bit Integers
        /// </remarks>
        public void Serialize(BinaryWriter writer, short version)
        {
            // store vertices
            if (version > 10)
            {
                writer.Write(mVertices.Count);
            }
            else
            {
                writer.Write((ushort)mVertices.Count);
            }

            foreach (Vector3 pos in mVertices)
            {
                Vector3SerialisationHelper.WriteSingle(writer, pos);
            }

            // store facets
            if (version > 10)
            {
                writer.Write(mFaces.Count);
            }
            else
            {
                writer.Write((ushort)mFaces.Count);
            }

            foreach (Facet facet in mFaces)
            {
                // Per-facet index counts and indices are 16-bit up to version 12, and 32-bit after
                // that.
                if (version > 12)
                {
                    writer.Write(facet.Indices.Count);
                }
                else
                {
                    writer.Write((ushort)facet.Indices.Count);
                }

                foreach (int pIndex in facet.Indices)
                {
                    if (version > 12)
                    {
                        writer.Write(pIndex);
                    }
                    else
                    {
                        writer.Write((ushort)pIndex);
                    }
                }

                // The normal is written as single precision, so a round trip loses double
                // precision.
                Vector3SerialisationHelper.WriteSingle(writer, facet.Normal);
            }

            //write the edge sections
            if (version > 13)
            {
                if (mEdgeSections == null)
                {
                    //write zero to indicate there are no edge sections
                    writer.Write(0);
                }
                else
                {
                    //write the number of sections
                    writer.Write(this.mEdgeSections.Count);

                    foreach (var section in this.mEdgeSections)
                    {
                        // Write the edge count
                        writer.Write(section.Count);

                        // Write the indices
                        foreach (var index in section)
                        {
                            writer.Write(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called to deserialise this object.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version number.</param>
        public void Deserialize(BinaryReader reader, short version)
        {
            // The existing lists are cleared rather than replaced, so this needs an instance whose
            // lists were created, for example by the default constructor.
            mVertices.Clear();
            mFaces.Clear();

            // vertices
            int vertexCount = 0;
            if (version > 10)
            {
                vertexCount = reader.ReadInt32();
            }
            else
            {
                vertexCount = reader.ReadUInt16();
            }

            for (int index = 0; index < vertexCount; index++)
            {
                mVertices.Add(Vector3SerialisationHelper.ReadVector3Single(reader));
            }

            // facets
            int faceCount = 0;
            if (version > 10)
            {
                faceCount = reader.ReadInt32();
            }
            else
            {
                faceCount = reader.ReadUInt16();
            }

            for (int index = 0; index < faceCount; index++)
            {
                Facet facet = new Facet();
                facet.Indices = new List<int>();

                int indexCount = 0;
                if (version > 12)
                {
                    indexCount = reader.ReadInt32();
                }
                else
                {
                    indexCount = reader.ReadUInt16();
                }

                for (int pindex = 0; pindex < indexCount; pindex++)
                {
                    if (version > 12)
                    {
                        facet.Indices.Add(reader.ReadInt32());
                    }
                    else
                    {
                        facet.Indices.Add(reader.ReadUInt16());
                    }
                }

                // Normals are read back as stored rather than recalculated.
                facet.Normal = Vector3SerialisationHelper.ReadVector3Single(reader);

                mFaces.Add(facet);
            }

            //Now read the edge sections
            if (version > 13)
            {
                //now read the number of edge sections
                int count = reader.ReadInt32();

                // A zero count restores null, so an empty list written earlier comes back as null.
                if (count == 0)
                {
                    mEdgeSections = null;
                }
                else
                {
                    mEdgeSections = new List<List<int>>();

                    for (int i = 0; i < count; i++)
                    {
                        var newSection = new List<int>();

                        var edgesCount = reader.ReadInt32();

                        for (int j = 0; j < edgesCount; j++)
                        {
                            newSection.Add(reader.ReadInt32());
                        }

                        mEdgeSections.Add(newSection);
                    }
                }
            }
        }
        #endregion

        #region ISolid Members

        /// <summary>
        /// Transform shape with regard to the coordinate system provided.
        /// </summary>
        /// <param name="transform">Matrix containing transform.</param>
        public void Transform(Matrix4 transform)
        {
            // Transform points.
            for (int n = 0; n < mVertices.Count; n++)
            {
                // Only the vertices move here. Facet normals are recalculated afterwards.
                mVertices[n] = transform * mVertices[n];
            }

            if (mFaces != null)
                CalculateFaceNormals();
        }

        /// <summary>
        /// Convert points to local coordinate system.
        /// </summary>
        /// <param name="local">The local coordinate system.</param>
        public void TransformGlobalToLocal(CoordinateSystem local)
        {
            for (int n = 0; n < mVertices.Count; n++)
            {
                mVertices[n] = local.PositionGlobalToLocal(mVertices[n]);
            }

            if (mFaces != null)
                CalculateFaceNormals();
        }

        /// <summary>
        /// Transform to global system from local coordinate system.
        /// </summary>
        /// <param name="local">The local coordinate system.</param>
        public void TransformLocalToGlobal(CoordinateSystem local)
        {
            for (int n = 0; n < mVertices.Count; n++)
            {
                mVertices[n] = local.PositionLocalToGlobal(mVertices[n]);
            }

            if (mFaces != null)
                CalculateFaceNormals();
        }

        /// <summary>
        /// Returns a bounding box validated against a specified transform
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public Box GetBoundingBox(Matrix4 transform)
        {
            Box box = new Box();
            foreach (var vertex in mVertices)
            {
                // Each vertex is transformed before it expands the box. An empty solid returns the
                // default Box.
                box.Expand(transform * vertex);
            }

            return box;
        }

        #endregion
    }
}

/*
 * Bridges the solid-model Lump representation to an external boolean engine supplied through the
 * IBRepBooleanOperations interface. Each Lump operation flattens both inputs into an
 * EnumeratedBRepSolid, whose index-based accessors describe vertices, arcs, edges, loops, planes,
 * cones, faces and shells, passes them to the engine, and rebuilds a Lump from the indexed result
 * in GenerateLumpFromOCCBRep. Before any engine call, CheckInterfaceExists asks
 * BRepOperationsLoader for an initialiser method, found by reflection in BRepOperations.dll beside
 * this assembly, and invokes it. Loader failures are remembered, so later calls fail at once with
 * the stored message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using TALLENEX.Shared.Geometry.SolidModel.BRepBooleanInterfaces;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Geometry.SolidModel.BooleanableBReps
{
    public static class BRepBooleanOperations
    {
        /// <summary>
        /// Shared engine instance used by every operation; it stays null until
        /// SetBooleanOperationsInterfaceInstance runs.
        /// </summary>
        private static IBRepBooleanOperations booleanOperations = null;
        /// <summary>
        /// Becomes true only in CheckInterfaceExists once booleanOperations is non-null; while it
        /// is false, each operation invokes the loader's initialiser again.
        /// </summary>
        private static bool interfaceSet = false;

        /// <summary>
        /// Rejects null with a plain Exception. This does not set interfaceSet, so the first
        /// operation afterwards still loads and invokes the initialiser, and a loader failure then
        /// throws even though an instance is already held.
        /// </summary>
        public static void SetBooleanOperationsInterfaceInstance(IBRepBooleanOperations obj)
        {
            if (obj == null)
                throw new Exception("IBRepBooleanOperations object is null");

            booleanOperations = obj;
        }

        /// <summary>
        /// The lump is flattened before the interface check, so a face whose surface is neither a
        /// Cone nor a Plane throws from the EnumeratedBRepSolid constructor before any assembly
        /// loading.
        /// </summary>
        public static IBooleanableBRepSolid GenerateBooleanableBRepSolid(Lump lump)
        {
            EnumeratedBRepSolid solid = new EnumeratedBRepSolid(lump);
            CheckInterfaceExists();
            return booleanOperations.GenerateBooleanableSolid(solid);
        }

        /// <summary>
        /// Direct passthroughs to the engine; arguments and results are not checked here beyond the
        /// interface check.
        /// </summary>
        public static IBooleanableBRepSolid Union(IBooleanableBRepSolid bSolid1, IBooleanableBRepSolid bSolid2)
        {
            CheckInterfaceExists();
            return booleanOperations.Union(bSolid1, bSolid2);
        }

        public static IBooleanableBRepSolid Intersection(IBooleanableBRepSolid bSolid1, IBooleanableBRepSolid bSolid2)
        {
            CheckInterfaceExists();
            return booleanOperations.Intersection(bSolid1, bSolid2);
        }

        public static IBooleanableBRepSolid Difference(IBooleanableBRepSolid bSolid1, IBooleanableBRepSolid bSolid2)
        {
            CheckInterfaceExists();
            return booleanOperations.Difference(bSolid1, bSolid2);
        }

        /// <summary>
        /// The interface check here is repeated inside each call below, which costs nothing once
        /// interfaceSet is true. The engine result is rebuilt into a Lump, so this returns null
        /// whenever that rebuild throws.
        /// </summary>
        public static Lump Union(Lump solid1, Lump solid2)
        {
            CheckInterfaceExists();
            IBooleanableBRepSolid bSolid1 = GenerateBooleanableBRepSolid(solid1);
            IBooleanableBRepSolid bSolid2 = GenerateBooleanableBRepSolid(solid2);
            return GenerateLumpFromOCCBRep(Union(bSolid1, bSolid2));
        }

        public static Lump Intersection(Lump solid1, Lump solid2)
        {
            CheckInterfaceExists();
            IBooleanableBRepSolid bSolid1 = GenerateBooleanableBRepSolid(solid1);
            IBooleanableBRepSolid bSolid2 = GenerateBooleanableBRepSolid(solid2);
            return GenerateLumpFromOCCBRep(Intersection(bSolid1, bSolid2));
        }

        public static Lump Difference(Lump solid1, Lump solid2)
        {
            CheckInterfaceExists();
            IBooleanableBRepSolid bSolid1 = GenerateBooleanableBRepSolid(solid1);
            IBooleanableBRepSolid bSolid2 = GenerateBooleanableBRepSolid(solid2);
            return GenerateLumpFromOCCBRep(Difference(bSolid1, bSolid2));
        }

        /// <summary>
        /// Rebuilds in dependency order: vertices and arcs first, then edges that refer to them,
        /// loops that refer to edges, planes and cones, faces that refer to a surface and loops,
        /// and shells that refer to faces. Objects are shared by index, so two edges naming the
        /// same vertex index share one Vertex instance. Any exception, including one from an index
        /// of -1 reported for a missing item, is swallowed and the method returns null rather than
        /// a partial lump.
        /// </summary>
        public static Lump GenerateLumpFromOCCBRep(IEnumeratedBRepSolid occBRep)
        {
            Lump lumpResult = null;
            try
            {
                int noOfVertices = occBRep.NoOfVertices;
                int noOfArcs = occBRep.NoOfArcs;
                int noOfEdges = occBRep.NoOfEdges;
                int noOfLoops = occBRep.NoOfLoops;
                int noOfPlanes = occBRep.NoOfPlanes;
                int noOfCones = occBRep.NoOfCones;
                int noOfFaces = occBRep.NoOfFaces;
                int noOfShells = occBRep.NoOfShells;
                Vertex[] vertices = new Vertex[noOfVertices];
                for (int index = 0; index < noOfVertices; index++)
                {
                    double vertexXOrdinate, vertexYOrdinate, vertexZOrdinate;
                    occBRep.GetVertexLocationCoordinates(index, out vertexXOrdinate, out vertexYOrdinate, out vertexZOrdinate);
                    vertices[index] = new Vertex(new Vector3(vertexXOrdinate, vertexYOrdinate, vertexZOrdinate));
                }

                Arc[] arcs = new Arc[noOfArcs];
                for (int index = 0; index < noOfArcs; index++)
                {
                    double centreX, centreY, centreZ, perpPointX, perpPointY, perpPointZ, radius;
                    occBRep.GetArcGeometry(index, out centreX, out centreY, out centreZ, out perpPointX, out perpPointY, out perpPointZ, out radius);
                    Vector3 centre = new Vector3(centreX, centreY, centreZ);
                    // The arc's second vector is passed to Arc as its normal, matching
                    // GetArcGeometry, which exports arc.Normal in these slots.
                    Vector3 normal = new Vector3(perpPointX, perpPointY, perpPointZ);
                    arcs[index] = new Arc(centre, normal, radius);
                }

                Edge[] edges = new Edge[noOfEdges];
                for (int index = 0; index < noOfEdges; index++)
                {
                    int startVertexIndex, endVertexIndex, arcIndex;
                    bool straight;
                    occBRep.GetEdgeDetails(index, out startVertexIndex, out endVertexIndex, out straight, out arcIndex);
                    Vertex startVertex = vertices[startVertexIndex];
                    Vertex endVertex = vertices[endVertexIndex];
                    // Straight edges ignore arcIndex; curved ones index arcs with it, so a
                    // non-straight edge carrying arcIndex -1 throws and the whole result becomes
                    // null.
                    if (straight)
                    {
                        edges[index] = new Edge(startVertex, endVertex);
                    }
                    else
                    {
                        edges[index] = new Edge(startVertex, endVertex, arcs[arcIndex]);
                    }
                }

                Loop[] loops = new Loop[noOfLoops];
                for (int i = 0; i < noOfLoops;i++)
                {
                    int noOfEdgesInLoop = occBRep.NoOfEdgesInLoop(i);
                    Coedge[] coedges = new Coedge[noOfEdgesInLoop];
                    for (int edgeCount = 0; edgeCount < noOfEdgesInLoop; edgeCount++)
                    {
                        int edgeIndex;
                        bool forward;
                        occBRep.GetEdgeInLoop(i, edgeCount, out edgeIndex, out forward);
                        // Orientation comes only from the forward flag, and each loop gets new
                        // Coedge objects even when loops share an edge.
                        Coedge.Direction direction = forward ? Coedge.Direction.Forward : Coedge.Direction.Reversed;
                        coedges[edgeCount] = new Coedge(null, edges[edgeIndex], direction);
                    }
                    loops[i] = new Loop(coedges);
                }

                Plane[] planes = new Plane[noOfPlanes];
                for (int index = 0; index < noOfPlanes; index++)
                {
                    double paramA, paramB, paramC, paramD;
                    occBRep.GetPlaneEquationCeofficients(index, out paramA, out paramB, out paramC, out paramD);
                    Vector3 normal = new Vector3(paramA, paramB, paramC);
                    // The exported D is the negated plane distance, so negating it again restores
                    // the distance; for example, distance 5 travels as D = -5 and comes back as 5.
                    planes[index] = new Plane(normal, -paramD);
                }

                Cone[] cones = new Cone[noOfCones];
                for (int index = 0; index < noOfCones; index++)
                {
                    double centreX, centreY, centreZ, perpPointX, perpPointY, perpPointZ, radius, angle;
                    occBRep.GetConeSurfaceGeometry(index, out centreX, out centreY, out centreZ, out perpPointX, out perpPointY, out perpPointZ, out radius, out angle);
                    Vector3 centre = new Vector3(centreX, centreY, centreZ);
                    Vector3 axis = new Vector3(perpPointX, perpPointY, perpPointZ);
                    // The engine side uses radians while Cone takes degrees, so 0.5236 rad comes
                    // back as about 30.
                    cones[index] = new Cone(centre, axis, radius, angle * 180 / Math.PI);
                }

                Face[] faces = new Face[noOfFaces];
                Surface surface = null;
                for (int index = 0; index < noOfFaces; index++)
                {
                    bool surfaceIsPlane;
                    int surfaceIndex, noOfLoopsInFace;
                    occBRep.GetFaceDetails(index, out surfaceIsPlane, out surfaceIndex, out noOfLoopsInFace);
                    // Any face not flagged as a plane is read from the cones array.
                    if (surfaceIsPlane)
                        surface = planes[surfaceIndex];
                    else
                        surface = cones[surfaceIndex];
                    Loop[] loopsInFace = new Loop[noOfLoopsInFace];
                    for (int loopCount = 0; loopCount < noOfLoopsInFace; loopCount++)
                    {
                        int loopIndex = occBRep.LoopIndexInFace(index, loopCount);
                        loopsInFace[loopCount] = loops[loopIndex];
                    }
                    faces[index] = new Face(surface, loopsInFace);
                }

                Shell[] shells = new Shell[noOfShells];
                for (int index = 0; index < noOfShells; index++)
                {
                    int noOfFacesInShell = occBRep.NoOfFacesInShell(index);
                    Face[] facesInShell = new Face[noOfFacesInShell];
                    for (int faceCount = 0; faceCount < noOfFacesInShell; faceCount++)
                    {
                        int faceIndex = occBRep.FaceIndexInShell(index, faceCount);
                        facesInShell[faceCount] = faces[faceIndex];
                    }
                    shells[index] = new Shell(facesInShell);
                }

                lumpResult = new Lump(shells);

            }
            catch (System.Exception)
            {
            }
            // Null here means the conversion threw; the Lump operations return it to their callers
            // unchanged.
            return lumpResult;
        }

        /// <summary>
        /// Invokes the loader's initialiser with a null target and no arguments, so that method
        /// must be static and parameterless. interfaceSet becomes true only if booleanOperations is
        /// non-null afterwards; otherwise the initialiser is invoked again on the next call. Loader
        /// failures reach the caller from here as exceptions.
        /// </summary>
        private static void CheckInterfaceExists()
        {
            if (!interfaceSet)
            {
                BRepOperationsLoader.BRepOperationsInitialiser.Invoke(null, null);
                interfaceSet = booleanOperations != null;
            }
        }
    }

    /// <summary>
    /// Snapshot of a Lump as flat arrays that an engine can walk by integer index. The constructor
    /// fixes the order: faces and their surfaces follow lump.FaceList, loops are appended face by
    /// face, edges follow lump.EdgeList and vertices follow lump.VertexList. Accessors map object
    /// references back to indices by linear ReferenceEquals scans and return -1 when an object
    /// reached through a shell, face, loop or edge is absent from the matching flat array.
    /// </summary>
    public class EnumeratedBRepSolid : IEnumeratedBRepSolid
    {
        private readonly Shell[] shells;
        private readonly Face[] faces;
        private readonly Plane[] planes;
        private readonly Cone[] cones;
        private readonly Loop[] loops;
        private readonly Edge[] edges;
        private readonly Arc[] arcs;
        /// <summary>
        /// Runs parallel to edges: for each edge, the position of its Arc in arcs, or -1 when its
        /// curve is not an Arc.
        /// </summary>
        private readonly int[] edgeArcIndices;
        private readonly Vertex[] vertices;

        private readonly int noOfShells;
        private readonly int noOfFaces;
        private readonly int noOfPlanes;
        private readonly int noOfCones;
        private readonly int noOfLoops;
        private readonly int noOfEdges;
        private readonly int noOfArcs;
        private readonly int noOfVertices;

        /// <summary>
        /// Throws if a face's surface is neither a Cone nor a Plane, which includes a null surface.
        /// Each face adds its own surface entry, so a surface object shared by two faces is listed
        /// twice and GetFaceDetails reports the first match for both faces.
        /// </summary>
        internal EnumeratedBRepSolid(Lump lump)
        {
            ReadOnlyCollection<Shell> shellList = lump.ShellList;
            shells = shellList.ToArray<Shell>();
            noOfShells = shellList.Count;
            // list all the surfaces and loops
            List<Face> facesList = new List<Face>();
            List<Plane> planesList = new List<Plane>();
            List<Cone> conesList = new List<Cone>();
            List<int> planeIndicesInFace = new List<int>();
            List<int> coneIndicesInFace = new List<int>();
            List<Loop> loopsList = new List<Loop>();
            foreach (Face face in lump.FaceList)
            {
                facesList.Add(face);
                Surface surface = face.Surface;
                Cone cone = surface as Cone;
                if (cone == null)
                {
                    Plane plane = surface as Plane;
                    if (plane != null)
                    {
                        planeIndicesInFace.Add(planesList.Count);
                        planesList.Add(plane);
                    }
                    else
                    {
                        throw new Exception("Face has no defined surface");
                    }
                }
                else
                {
                    coneIndicesInFace.Add(conesList.Count);
                    conesList.Add(cone);
                }
                // Loops are appended in face order, so a loop shared by two faces would be listed
                // twice and LoopIndexInFace returns its first position.
                loopsList.AddRange(face.LoopList);
            }
            faces = facesList.ToArray();
            noOfFaces = facesList.Count;
            planes = planesList.ToArray();
            noOfPlanes = planesList.Count;
            cones = conesList.ToArray();
            noOfCones = conesList.Count;
            loops = loopsList.ToArray();
            noOfLoops = loopsList.Count;

            //list all the edges
            List<Edge> edgesList = new List<Edge>();
            List<Arc> arcsList = new List<Arc>();
            List<int> edgeArcIndicesList = new List<int>();
            int arcIndex;
            foreach (Edge edge in lump.EdgeList)
            {
                // Arc indices are handed out in edge order; for example, edges [line, arc, arc]
                // give edgeArcIndices [-1, 0, 1].
                Arc arc = edge.Curve as Arc;
                if (arc == null)
                {
                    arcIndex = -1;
                }
                else
                {
                    arcIndex = arcsList.Count;
                    arcsList.Add(arc);
                }

                edgesList.Add(edge);
                edgeArcIndicesList.Add(arcIndex);
            }
            edges = edgesList.ToArray();
            edgeArcIndices = edgeArcIndicesList.ToArray();
            noOfEdges = edgesList.Count;
            arcs = arcsList.ToArray();
            noOfArcs = arcsList.Count;

            // list all the vertices
            List<Vertex> verticesList = new List<Vertex>();
            foreach (Vertex vertex in lump.VertexList)
            {
                verticesList.Add(vertex);
            }
            vertices = verticesList.ToArray();
            noOfVertices = verticesList.Count;
        }

        public int NoOfShells
        {
            get
            {
                return noOfShells;
            }
        }

        public int NoOfFaces
        {
            get
            {
                return noOfFaces;
            }
        }
      
        public int NoOfPlanes
        {
            get
            {
                return noOfPlanes;
            }
        }
      
        public int NoOfCones
        {
            get
            {
                return noOfCones;
            }
        }
      
        public int NoOfLoops
        {
            get
            {
                return noOfLoops;
            }
        }
      
        public int NoOfEdges
        {
            get
            {
                return noOfEdges;
            }
        }
       
        public int NoOfArcs
        {
            get
            {
                return noOfArcs;
            }
        }
       
        public int NoOfVertices
        {
            get
            {
                return noOfVertices;
            }
        }

        public int NoOfFacesInShell(int shellIndex)
        {
            return shells[shellIndex].FaceList.Count;
        }
        
        /// <summary>
        /// A, B and C are the normal's components and D is the negated Distance;
        /// GenerateLumpFromOCCBRep negates D again when it rebuilds the plane.
        /// </summary>
        public void GetPlaneEquationCeofficients(int planeIndex, out double paramA, out double paramB, out double paramC, out double paramD)
        {
            Plane surface = planes[planeIndex];
            Vector3 normal = surface.Normal;
            paramA = normal.X;
            paramB = normal.Y;
            paramC = normal.Z;
            paramD = -surface.Distance;
        }
        
        public void GetConeSurfaceGeometry(int coneIndex, out double centreX, out double centreY, out double centreZ, out double axisX, out double axisY, out double axisZ, out double radius, out double angle)
        {
            Cone surface = cones[coneIndex];
            Vector3 centre = surface.Centre;
            Vector3 axis = surface.Axis;
            centreX = centre.X;
            centreY = centre.Y;
            centreZ = centre.Z;
            axisX = axis.X;
            axisY = axis.Y;
            axisZ = axis.Z;
            radius = surface.Radius;
            // Cone.Angle is held in degrees and exported in radians; for example, 45 becomes about
            // 0.7854.
            angle = surface.Angle*Math.PI / 180d;
        }

        /// <summary>
        /// Each call scans all faces by reference identity; -1 means the shell's face is not in the
        /// lump's FaceList.
        /// </summary>
        public int FaceIndexInShell(int shellIndex, int faceCountInShell)
        {
            Face face = shells[shellIndex].FaceList[faceCountInShell];

            //find face index
            for (int i = 0; i < noOfFaces; i++)
            {
                Face faceCheck = faces[i];
                if (ReferenceEquals(face, faceCheck))
                {
                    return i;
                }
            }

            // couldn't find the face
            return -1;
        }
        
        /// <summary>
        /// A surface that is not a Plane is treated as a Cone; surfaceIndex stays -1 if the object
        /// is not found in the matching array.
        /// </summary>
        public void GetFaceDetails(int faceIndex, out bool surfaceIsPlane, out int surfaceIndex, out int noOfLoopsInFace)
        {
            Face face = faces[faceIndex];
            Surface surface = face.Surface;
            Plane plane = surface as Plane;
            surfaceIsPlane = plane != null;
            surfaceIndex = -1;
            if (surfaceIsPlane)
            {
                for (int i = 0; i < noOfPlanes; i++)
                {
                    Plane planeCheck = planes[i];
                    if (ReferenceEquals(plane, planeCheck))
                    {
                        surfaceIndex = i;
                        break;
                    }
                }
            }
            else
            {
                Cone cone = surface as Cone;
                for (int i = 0; i < noOfCones; i++)
                {
                    Cone coneCheck = cones[i];
                    if (ReferenceEquals(cone, coneCheck))
                    {
                        surfaceIndex = i;
                        break;
                    }
                }

            }

            noOfLoopsInFace = face.LoopList.Count;
        }
        
        /// <summary>
        /// Matches by reference against the flat loop list built in the constructor and returns -1
        /// if there is no match.
        /// </summary>
        public int LoopIndexInFace(int faceIndex, int loopCountInFace)
        {
            Loop loop = faces[faceIndex].LoopList[loopCountInFace];
            for (int i = 0; i < noOfLoops; i++)
            {
                Loop loopCheck = loops[i];
                if (ReferenceEquals(loop, loopCheck))
                {
                    return i;
                }
            }
            // loop not found..
            return -1;
        }
       
        public int NoOfEdgesInLoop(int loopIndex)
        {
            return loops[loopIndex].CoedgeList.Count;
        }

        /// <summary>
        /// The perpendicular outputs carry arc.Normal, which GenerateLumpFromOCCBRep passes back to
        /// Arc as its normal.
        /// </summary>
        public void GetArcGeometry(int arcIndex, out double centreX, out double centreY, out double centreZ, out double perpendicularX, out double perpendicularY, out double perpendicularZ, out double radius)
        {
            Arc arc = arcs[arcIndex];
            Vector3 centre = arc.Centre;
            Vector3 normal = arc.Normal;
            centreX = centre.X;
            centreY = centre.Y;
            centreZ = centre.Z;
            perpendicularX = normal.X;
            perpendicularY = normal.Y;
            perpendicularZ = normal.Z;
            radius = arc.Radius;
        }
        
        /// <summary>
        /// Reports the edge's flat index, or -1 if it is not found, and whether the coedge runs in
        /// the edge's own direction.
        /// </summary>
        public void GetEdgeInLoop(int loopIndex, int edgeCountInLoop, out int edgeIndex, out bool forward)
        {
            Coedge coedge = loops[loopIndex].CoedgeList[edgeCountInLoop];
            Edge edge = coedge.Edge;
            edgeIndex = -1;
            for (int i = 0; i < noOfEdges; i++)
            {
                Edge edgeCheck = edges[i];
                if (ReferenceEquals(edge, edgeCheck))
                {
                    edgeIndex = i;
                    break;
                }
            }

            forward = coedge.Orientation == Coedge.Direction.Forward;
        }

        /// <summary>
        /// Straight means the curve is a Line; arcIndex comes from the precomputed table, so an
        /// edge that is neither a Line nor an Arc reports straight as false with arcIndex -1.
        /// </summary>
        public void GetEdgeDetails(int edgeIndex, out int startVertexIndex, out int endVertexIndex, out bool straight, out int arcIndex)
        {
            Edge edge = edges[edgeIndex];
            startVertexIndex = VertexIndex(edge.StartVertex);
            endVertexIndex = VertexIndex(edge.EndVertex);
            Line line = edge.Curve as Line;
            straight = (line != null);
            arcIndex = edgeArcIndices[edgeIndex];
        }
        
        public void GetVertexLocationCoordinates(int vertexIndex, out double vertexXOrdinate, out double vertexYOrdinate, out double vertexZOrdinate)
        {
            Vertex vertex = vertices[vertexIndex];
            Vector3 location = vertex.Position;
            vertexXOrdinate = location.X;
            vertexYOrdinate = location.Y;
            vertexZOrdinate = location.Z;
        }

        /// <summary>
        /// Reference-identity search that returns -1 when the vertex is absent from
        /// lump.VertexList.
        /// </summary>
        private int VertexIndex(Vertex vertex)
        {
            for (int i = 0; i < noOfVertices; i++)
            {
                Vertex vertexCheck = vertices[i];
                if (ReferenceEquals(vertex, vertexCheck))
                {
                    return i;
                }
            }

            // If we reach here, something has gone wrong...
            return -1;

        }
    }
    /// <summary>
    /// Finds the public InitialisationFunctions.InitialiseBRepBooleanOperations method in the
    /// BRepOperations namespace of BRepOperations.dll, which must sit in the same directory as the
    /// executing assembly. A successful lookup is cached. Any failure sets setInterfaceFailed and
    /// throws, and every later access throws again with the last stored message without retrying.
    /// </summary>
    internal static class BRepOperationsLoader
    {
        private const string BRepOperationsAssemblyName = "BRepOperations.dll";
        private const string BRepOperationsNamespaceName = "BRepOperations";
        private const string InitialisationClassName = "InitialisationFunctions";
        private const string FullInitialisationClassName = BRepOperationsNamespaceName + "."+InitialisationClassName;
        private const string InitialisationMethodName = "InitialiseBRepBooleanOperations";

        private const string AssemblyNotFoundExceptionMessage = "The BRep operations assembly " + BRepOperationsAssemblyName + " cannot be found";
        private const string ClassNotFoundExceptionMessage = "The class " + InitialisationClassName + " cannot be found in assembly "+BRepOperationsAssemblyName;
        private const string MethodNotFoundExceptionMessage = "The method " + InitialisationMethodName + " of the class"+ InitialisationClassName + " cannot be found in assembly " + BRepOperationsAssemblyName;


        private static MethodInfo bRepOperationsInitialiser = null;
        /// <summary>
        /// Sticky failure flag: once it is true, no further load attempt is made for the life of
        /// the process.
        /// </summary>
        private static bool setInterfaceFailed = false;
        private static bool initialiserMethodSet = false;
        /// <summary>
        /// Default message, used when LoadFile returns null; the other failure paths replace it
        /// with a more specific one.
        /// </summary>
        private static string loadExceptionMessage = "There is a problem loading the BRep operations assembly "+BRepOperationsAssemblyName;


        internal static MethodInfo BRepOperationsInitialiser
        {
            get
            {
                if (setInterfaceFailed)
                {
                    ThrowLoadException();
                }
                if (initialiserMethodSet)
                {
                    return bRepOperationsInitialiser;
                }

                //Load the assembly that contains the wrapper classes
                Assembly assembly = null;
                bool loadFailed = false;
                try
                {
                    // The directory of the executing assembly, meaning this library, is where the
                    // DLL is looked for; the current working directory is not used.
                    var location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    assembly = System.Reflection.Assembly.LoadFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(location), BRepOperationsAssemblyName));
                    loadFailed = (assembly == null);
                }
                catch (System.IO.FileNotFoundException)
                {
                    loadExceptionMessage = AssemblyNotFoundExceptionMessage;
                    loadFailed = true;
                }
                catch (System.Exception exception)
                {
                    loadExceptionMessage = exception.Message;
                    loadFailed = true;
                }
               if(loadFailed)
                {
                    ThrowLoadException();
                }
                // Get the type of the Initialisation class
                Type type = null;
                try
                {
                    // A type lookup that returns null and one that throws both end in the
                    // class-not-found message, and any exception text is discarded.
                    type = assembly.GetType(FullInitialisationClassName);
                    loadFailed = (type == null);
                }
                catch (System.Exception)
                {
                    loadFailed = true;
                }

                if(loadFailed)
                {
                    loadExceptionMessage = ClassNotFoundExceptionMessage;
                    ThrowLoadException();
                }
                try
                {
                    // GetMethod with only a name finds public methods; an exception from it, such
                    // as an ambiguous overload, is swallowed and reported as method-not-found.
                    bRepOperationsInitialiser = type.GetMethod(InitialisationMethodName);
                    initialiserMethodSet = (bRepOperationsInitialiser != null);
                }
                catch(System.Exception)
                {
                }
                if(!initialiserMethodSet)
                {
                    loadExceptionMessage = MethodNotFoundExceptionMessage;
                    ThrowLoadException();
                }
                return bRepOperationsInitialiser;
            }
        }
       
        /// <summary>
        /// Records the failure before throwing, so the flag is set even though the caller never
        /// returns normally.
        /// </summary>
        private static void ThrowLoadException()
        {
            setInterfaceFailed = true;
            throw new Exception(loadExceptionMessage);
        }
    }
}

/*
 * Reads an ACIS SAT text file into per-type tables of parsed records keyed by record id, then
 * converts the records reachable from body "0" into a BrepSolid. LoadFile clears the tables,
 * parses every line, then calls GenerateBREPModel. That method follows record ids from body to
 * lump, shell, face chain, loop chain and coedge ring, building Face, Loop, Coedge and Edge
 * objects as it goes. The Find methods are the lookups used during conversion and return null for
 * an unknown id. SolidModel, IsValidModel and ModelColour expose the result and only mean
 * something after LoadFile has run.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Applications.StruWalker.Controls.Importers.ACIS;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
namespace TALLENEX.Applications.StruWalker.Controls.Importers
{
    /// <summary>
    /// Imports a model from an ACIS SAT file.
    /// </summary>
    public class ACISModelImporter
    {
        #region Classes
        /// <summary>
        /// Parsed SAT records, one table per record type, keyed by the record id string: either the
        /// index token with its dashes removed or a generated sequential number. The conversion
        /// methods link records to each other only through these ids.
        /// </summary>
        Dictionary<string, ACISBody> bodies;

        Dictionary<string, ACISLump> lumps;
        Dictionary<string, ACISShell> shells;
        Dictionary<string, ACISFace> faces;
        Dictionary<string, ACISLoop> loops;
        Dictionary<string, ACISEdge> edges;
        Dictionary<string, ACISCoEdge> coedges;
        Dictionary<string, ACISVertice> vertices;
        Dictionary<string, ACISPoint> points;
        Dictionary<string, ACISSurface> surfaces;
        Dictionary<string, ACISColour> colours;
        Dictionary<string, ACISStraightCurve> straightcurves;
        Dictionary<string, ACISConeSurface> conesurfaces;

        // converted
        private BrepSolid brepmodel;
        /// <summary>
        /// Colour picked from the colour attributes once a valid model is built; it keeps its
        /// previous or default value otherwise.
        /// </summary>
        private Color brepmodelcolour;
        /// <summary>
        /// Set true only when the converted solid is closed and has at least one lump.
        /// </summary>
        private bool validmodel;
        #endregion
        #region " Constructors "
        /// <summary>
        /// Object constructor.
        /// </summary>
        public ACISModelImporter()
        {
            // The tables are created here so the Find methods return null rather than throwing
            // when called before any file has been loaded.
            bodies = new Dictionary<string, ACISBody>();
            lumps = new Dictionary<string, ACISLump>();
            shells = new Dictionary<string, ACISShell>();
            faces = new Dictionary<string, ACISFace>();
            loops = new Dictionary<string, ACISLoop>();
            edges = new Dictionary<string, ACISEdge>();
            coedges = new Dictionary<string, ACISCoEdge>();
            vertices = new Dictionary<string, ACISVertice>();
            points = new Dictionary<string, ACISPoint>();

            surfaces = new Dictionary<string, ACISSurface>();

            straightcurves = new Dictionary<string, ACISStraightCurve>();
            conesurfaces = new Dictionary<string, ACISConeSurface>();

            colours = new Dictionary<string, ACISColour>();
        }
        #endregion
        #region " Properties "
        /// <summary>
        /// Solid from the last LoadFile call. It can be non-null while IsValidModel is false,
        /// because it is assigned before the closed-shell check.
        /// </summary>
        public BrepSolid SolidModel
        {
            get { return brepmodel; }
        }
        public bool IsValidModel
        {
            get { return validmodel; }
        }
        /// <summary>
        /// Holds the default (empty) Color until a valid model is built, and white when no colour
        /// attribute differs from white.
        /// </summary>
        public Color ModelColour
        {
            get
            {
                return brepmodelcolour;
            }
        }
        #endregion
        #region " Load Functions "

        /// <summary>
        /// Imports an ACIS model and builds a solid model from it.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool LoadFile(string filename)
        {
            // Results are reset first so a failed or partial load never reports the previous
            // file's model.
            validmodel = false;
            brepmodel = null;
            //Load SAT model
            bodies = new Dictionary<string, ACISBody>();
            lumps = new Dictionary<string, ACISLump>();
            shells = new Dictionary<string, ACISShell>();
            faces = new Dictionary<string, ACISFace>();
            loops = new Dictionary<string, ACISLoop>();
            edges = new Dictionary<string, ACISEdge>();
            coedges = new Dictionary<string, ACISCoEdge>();
            vertices = new Dictionary<string, ACISVertice>();
            points = new Dictionary<string, ACISPoint>();
            surfaces = new Dictionary<string, ACISSurface>();
            straightcurves = new Dictionary<string, ACISStraightCurve>();
            conesurfaces = new Dictionary<string, ACISConeSurface>();
            colours = new Dictionary<string, ACISColour>();
            // A missing or unopenable file returns false. Every other outcome returns true, even
            // an invalid model, so callers must check IsValidModel.
            if (!File.Exists(filename)) return false;
            FileStream fs;
            try
            {
                fs = File.OpenRead(filename);
            }
            catch
            {
                return false;
            }
            StreamReader sr = new StreamReader(fs);
            string line = string.Empty;
            // Next generated id for untagged records. Records tagged with their own index do not
            // advance it.
            int linenum = 0;
            // Each line is one record. Records whose type is not listed below are skipped but
            // still take their id.
            while (sr.EndOfStream == false)
            {
                line = sr.ReadLine();
                string[] words = line.Split(' ');
                // A first token starting with "-" is an explicit index such as "-5", so the record
                // type is the second token; otherwise the type is the first token. Type matching
                // ignores case. Split uses single spaces, so doubled spaces produce empty tokens
                // that count toward the length checks below.
                switch (words[0].StartsWith("-") ? words[1].ToLower().Trim() : words[0].ToLower().Trim())
                {
                    case "body":
                        // Records without an index token get a sequential id prepended, so the
                        // first untagged record gets "0", the next "1", and so on. Every case
                        // below follows the same pattern.
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words,linenum); linenum++; }
                        // The length checks count the prepended id. A record too short to parse is
                        // dropped but has still used up its id. A repeated id throws
                        // ArgumentException out of LoadFile. For a line "-5 body ..." the key is
                        // "5".
                        if (words.Length > 3) bodies.Add(words[0].Replace("-", "").Trim(), new ACISBody(words)); break;
                    case "lump":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 4) lumps.Add(words[0].Replace("-", "").Trim(), new ACISLump(words)); break;
                    case "shell":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 5) shells.Add(words[0].Replace("-", "").Trim(), new ACISShell(words)); break;
                    case "face":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 7) faces.Add(words[0].Replace("-", "").Trim(), new ACISFace(words)); break;
                    case "loop":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 4) loops.Add(words[0].Replace("-", "").Trim(), new ACISLoop(words)); break;
                    case "edge":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 8) edges.Add(words[0].Replace("-", "").Trim(), new ACISEdge(words)); break;
                    case "coedge":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 8) coedges.Add(words[0].Replace("-", "").Trim(), new ACISCoEdge(words)); break;
                    case "vertex":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 4) vertices.Add(words[0].Replace("-", "").Trim(), new ACISVertice(words)); break;
                    case "point":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 5) points.Add(words[0].Replace("-", "").Trim(), new ACISPoint(words)); break;
                    case "plane-surface":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        // Only plane surfaces go into the surfaces table. CreateShell treats any
                        // face surface not found here as a cone.
                        if (words.Length > 12) surfaces.Add(words[0].Replace("-", "").Trim(), new ACISSurface(words)); break;
                    case "straight-curve":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 8) straightcurves.Add(words[0].Replace("-", "").Trim(), new ACISStraightCurve(words)); break;
                    case "cone-surface":
                        if (words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 14) conesurfaces.Add(words[0].Replace("-", "").Trim(), new ACISConeSurface(words)); break;
                    case "color-adesk-attrib":
                        if(words[0].StartsWith("-") == false) { words = PrependLineNumber(words, linenum); linenum++; }
                        if (words.Length > 6) colours.Add(words[0].Replace("-","").Trim(),new ACISColour(words)); break;
                    default:
                        // Every record ends in "#"; the header lines and the end marker do not.
                        if (words[0].StartsWith("-") == false && line.TrimEnd().EndsWith("#")) linenum++;
                        break;
                }
            }
            // The streams are closed before conversion starts, so an exception from
            // GenerateBREPModel is not raised while the file is open.
            sr.Close();
            fs.Close();
            sr = null;
            fs = null;
            // Conversion exceptions, such as a missing body "0" or an id that names no record,
            // propagate to the caller.
            GenerateBREPModel();
            return true;
        }
        /// <summary>
        /// Returns a new array one longer than input, with lineNumber's text in slot 0. For
        /// example, ["body","$1"] with 3 becomes ["3","body","$1"], which gives untagged records
        /// the same layout as tagged ones.
        /// </summary>
        private string[] PrependLineNumber(string[] input,int lineNumber)
        {
            string[] output = new string[input.Length + 1];
            Array.Copy(input, 0, output,1, input.Length);
            output[0] = lineNumber.ToString();
            return output;
        }
        /// <summary>
        /// Each Find method returns the record stored under id, or null when no record of that type
        /// has that id.
        /// </summary>
        public ACISBody FindBody(string id)
        {
            if (bodies.ContainsKey(id)) { return bodies[id]; }
            return null;
        }
        public ACISCoEdge FindCoEdge(string id)
        {
            if (coedges.ContainsKey(id)) { return coedges[id]; }
            return null;
        }
        public ACISEdge FindEdge(string id)
        {
            if (edges.ContainsKey(id)) { return edges[id]; }
            return null;
        }
        public ACISFace FindFace(string id)
        {
            if (faces.ContainsKey(id)) { return faces[id]; }
            return null;
        }
        public ACISLoop FindLoop(string id)
        {
            if (loops.ContainsKey(id)) { return loops[id]; }
            return null;
        }
        public ACISLump FindLump(string id)
        {
            if (lumps.ContainsKey(id)) { return lumps[id]; }
            return null;
        }
        public ACISPoint FindPoint(string id)
        {
            if (points.ContainsKey(id)) { return points[id]; }
            return null;
        }
        public ACISShell FindShell(string id)
        {
            if (shells.ContainsKey(id)) { return shells[id]; }
            return null;
        }
        public ACISVertice FindVertice(string id)
        {
            if (vertices.ContainsKey(id)) { return vertices[id]; }
            return null;
        }
        public ACISSurface FindSurface(string id)
        {
            if (surfaces.ContainsKey(id)) { return surfaces[id]; }
            return null;
        }
        public ACISConeSurface FindConeSurface(string id)
        {
            if (conesurfaces.ContainsKey(id)) { return conesurfaces[id]; }
            return null;
        }
        public ACISStraightCurve FindStraightCurve(string id)
        {
            if (straightcurves.ContainsKey(id)) { return straightcurves[id]; }
            return null;
        }
        public ACISColour FindColour(string id)
        {
            if (colours.ContainsKey(id)) { return colours[id]; }
            return null;
        }

        #endregion
#region " New Import Functions "
        private void GenerateBREPModel()
        {
            // The non-short-circuit | evaluates all six counts. If any required table is empty,
            // the model is marked invalid and nothing is built.
            if (lumps.Count < 1 | bodies.Count < 1 | coedges.Count < 1 | edges.Count < 1 | loops.Count < 1 | faces.Count < 1) { validmodel = false; brepmodel = null; return; }
            // Only the lump referenced by the body stored under "0" is converted. A file with no
            // such body throws KeyNotFoundException.
            ACISLump basel = FindLump(bodies["0"].FirstLumpID);
            brepmodel = new BrepSolid(CreateLump(basel));
            // An open solid leaves brepmodel set but validmodel false and the colour unchanged.
            if (brepmodel.IsClosed == false) { validmodel = false; return; }
            if(brepmodel.LumpList.Count() > 0)
            {
                validmodel = true;
                // White is the fallback, and each non-white attribute overwrites the choice, so
                // the last non-white colour in the table's enumeration order wins. For example,
                // white, red, blue gives blue; all white gives white.
                if (colours.Count > 0)
                {
                    brepmodelcolour = Color.White;
                    for (int i = 0; i < colours.Count(); i++)
                    {
                        KeyValuePair<string, ACISColour> kp = colours.ElementAt(i);
                        if (kp.Value.Colour != Color.White) brepmodelcolour = colours.ElementAt(i).Value.Colour;
                    }
                }
                else
                {
                    brepmodelcolour = Color.White;
                }
            }
            else
            {
                validmodel = false;
            }
        }
        /// <summary>
        /// Only the lump's first shell is converted into the Lump.
        /// </summary>
        private Lump CreateLump(ACISLump lump)
        {
            ACISShell shell = FindShell(lump.FirstShellID);
            return new Lump(new Shell[] { CreateShell(shell) });
        }
        private Shell CreateShell(ACISShell shell)
        {
            List<Face> newfaces = new List<Face>();
            ACISFace face = FindFace(shell.FirstFaceID);
            // One edge table is shared by every face of the shell. When coedges of two faces name
            // the same SAT edge, both get the same Edge object.
            Dictionary<string, Edge> edgelist = new Dictionary<string, Edge>();
            do
            {
                // A face whose surface id is not a plane surface is looked up as a cone. If it is
                // in neither table, conesurf is null and a NullReferenceException follows.
                ACISSurface surf = FindSurface(face.SurfaceID);
                if(surf == null)
                {
                    ACISConeSurface conesurf = FindConeSurface(face.SurfaceID);
                    Surface newsurf = new Cone(conesurf.Center, conesurf.Axis, conesurf.RadiusRatio, conesurf.SINAngle);
                    newfaces.Add(new Face(newsurf, CreateLoops(face,ref edgelist)));
                }
                else
                {
                    Plane p = surf.SurfacePlane;
                    newfaces.Add(new Face(p, CreateLoops(face, ref edgelist)));
                }
                // The face chain ends only at "-1"; faces are added in chain order.
                if (face.NextFaceInSequence == "-1") break;
                face = FindFace(face.NextFaceInSequence);
            }
            while (true);
            return new Shell(newfaces.ToArray());
        }
        private Loop[] CreateLoops(ACISFace face,ref Dictionary<string,Edge> edgelist)
        {
            // A face's loops form a chain ended by "-1". Each becomes one Loop built from its
            // coedge ring, and any new edges are added to the shared edgelist.
            ACISLoop loop = FindLoop(face.FirstLoopID);
            List<Loop> loops = new List<Loop>();
            do
            {
                loops.Add(new Loop(CreateNewCoedges(loop,ref edgelist)));
                if (loop.NextLoopID == "-1") break;
                loop = FindLoop(loop.NextLoopID);
            }
            while (true);
            return loops.ToArray();
        }
        /// <summary>
        /// Builds the coedges of one loop with an edge table local to this call. It also creates
        /// each coedge's partner, so every Edge gets both a forward and a reversed coedge. Any
        /// exception, such as a missing partner record, makes it return null.
        /// </summary>
        private Coedge[] CreateCoEdges(ACISLoop loop)
        {
            Dictionary<string, Coedge> coedges = new Dictionary<string, Coedge>();
            ACISCoEdge coedge = FindCoEdge(loop.CoEdgeID);
            var startid = coedge.ID;
            Dictionary<string, Edge> edges = new Dictionary<string, Edge>();
            try
            {
                do
                {
                    ACISCoEdge partner = FindCoEdge(coedge.PartnerID);

                    if (edges.ContainsKey(coedge.EdgeID) == false)
                    {
                        edges.Add(coedge.EdgeID, CreateEdge(coedge));
                    }
                    if (coedges.ContainsKey(coedge.ID) == false)
                    {
                        coedges.Add(coedge.ID, new Coedge(null, edges[coedge.EdgeID], coedge.Direction));
                    }
                    if (coedge.Direction == Coedge.Direction.Forward)
                    {
                        edges[coedge.EdgeID].ForwardCoedge = coedges[coedge.ID];
                    }
                    else
                    {
                        edges[coedge.EdgeID].ReversedCoedge = coedges[coedge.ID];
                    }

                    // If the partner's direction differs from this coedge's, the partner keeps it.
                    // If the two are the same, the partner gets the opposite direction: both
                    // reversed makes the partner forward, and both forward makes it reversed.
                    // Either way, the partner fills the edge slot that this coedge did not.
                    if (partner.Direction != coedge.Direction)
                    {
                        if (coedges.ContainsKey(partner.ID) == false)
                        {
                            coedges.Add(partner.ID, new Coedge(null, edges[coedge.EdgeID], partner.Direction));
                        }
                        if (partner.Direction == Coedge.Direction.Forward)
                        {
                            edges[coedge.EdgeID].ForwardCoedge = coedges[partner.ID];
                        }
                        else
                        {
                            edges[coedge.EdgeID].ReversedCoedge = coedges[partner.ID];
                        }
                    }
                    else if (partner.Direction != Coedge.Direction.Forward)
                    {
                        if (coedges.ContainsKey(partner.ID) == false)
                        {
                            coedges.Add(partner.ID, new Coedge(null, edges[coedge.EdgeID], Coedge.Direction.Forward));
                        }
                        edges[coedge.EdgeID].ForwardCoedge = coedges[partner.ID];
                    }
                    else
                    {
                        if (coedges.ContainsKey(partner.ID) == false)
                        {
                            coedges.Add(partner.ID, new Coedge(null, edges[coedge.EdgeID], Coedge.Direction.Reversed));
                        }
                        edges[coedge.EdgeID].ReversedCoedge = coedges[partner.ID];
                    }
                    // The walk stops when the next coedge is the starting one or is "-1".
                    if (startid != coedge.NextCoEdgeID && coedge.NextCoEdgeID != "-1")
                    {
                        coedge = FindCoEdge(coedge.NextCoEdgeID);
                    }
                    else
                    {
                        break;
                    }
                }
                while (true);
                return coedges.Values.ToArray();
            }
            catch { return null; }
        }
        /// <summary>
        /// Walks the loop's coedge ring from loop.CoEdgeID, creating a Coedge for each SAT coedge
        /// and an Edge for each SAT edge not yet in edgelist. The ring ends when NextCoEdgeID is
        /// "-1" or the walk returns to the first coedge. A coedge reached twice is added only once.
        /// </summary>
        private Coedge[] CreateNewCoedges(ACISLoop loop,ref Dictionary<string,Edge> edgelist)
        {
            Dictionary<string, Coedge> coedges = new Dictionary<string, Coedge>();
            ACISCoEdge coedge = FindCoEdge(loop.CoEdgeID); // fetch the first coedge
            var startid = coedge.ID;
            do
            {
                if (edgelist.ContainsKey(coedge.EdgeID) == false)
                {
                    ACISEdge edge = FindEdge(coedge.EdgeID);
                    ACISVertice point1 = FindVertice(edge.StartPointID);
                    ACISVertice point2 = FindVertice(edge.EndPointID);
                    Vertex startpoint, endpoint;
                    // An edge whose sense is exactly "forward" (case-sensitive) runs from its
                    // start vertex to its end vertex; any other sense swaps them. For example, a
                    // start vertex at (0,0,0), an end vertex at (1,0,0) and sense "reversed" give
                    // an Edge from (1,0,0) to (0,0,0).
                    if (edge.Direction == "forward")
                    {
                        startpoint = new Vertex(FindPoint(point1.PointID).PointPos);
                        endpoint = new Vertex(FindPoint(point2.PointID).PointPos);
                    }
                    else
                    {
                        endpoint = new Vertex(FindPoint(point1.PointID).PointPos);
                        startpoint = new Vertex(FindPoint(point2.PointID).PointPos);
                    }
                    // CurveID "-1" means no curve. A curve id not found among the straight curves
                    // also yields an edge with no curve instead of failing.
                    if (edge.CurveID == "-1")
                        edgelist.Add(edge.ID, new Edge(startpoint, endpoint));
                    else
                    {
                        ACISStraightCurve curve = FindStraightCurve(edge.CurveID);
                        if (curve != null) edgelist.Add(edge.ID, new Edge(startpoint, endpoint, curve.LineCurve));
                        else edgelist.Add(edge.ID, new Edge(startpoint,endpoint));
                    }
                }
                // The owning loop is passed as null, and the Coedge keeps the SAT coedge's
                // direction relative to the shared edge.
                if (!coedges.ContainsKey(coedge.ID)) coedges.Add(coedge.ID, new Coedge(null, edgelist[coedge.EdgeID], coedge.Direction));
                if (coedge.NextCoEdgeID == "-1") break;
                coedge = FindCoEdge(coedge.NextCoEdgeID); // get the next coedge
            } while (startid != coedge.ID); // continue until we are back at the first coedge
            return coedges.Values.ToArray();
        }
        /// <summary>
        /// Resolves the start and end positions of this coedge and of its next coedge in coedge
        /// direction. Returns true when this coedge's end differs from the next one's start,
        /// meaning the ring is not continuous at that joint.
        /// </summary>
        private bool CheckAndRepairCoEdge(ACISCoEdge coedge)
        {
            ACISCoEdge prev = FindCoEdge(coedge.PreviousCoEdgeID);
            ACISCoEdge next = FindCoEdge(coedge.NextCoEdgeID);
            Vector3 thisend, thisstart, nextend, nextstart, prevend, prevstart;
            if (coedge.Direction == Coedge.Direction.Forward) FindEdgePositions(coedge, out thisstart, out thisend);
            else FindEdgePositions(coedge, out thisend, out thisstart);
            if (next.Direction == Coedge.Direction.Forward) FindEdgePositions(next, out nextstart, out nextend);
            else FindEdgePositions(next, out nextend, out nextstart);
            if (prev.Direction == Coedge.Direction.Forward) FindEdgePositions(prev, out prevstart, out prevend);
            else FindEdgePositions(prev, out prevstart, out prevend);
            if (thisend != nextstart)
            {
                return true;
            }
            return false;
        }
        private void CreateCoEdges(string startid, Coedge.Direction direction)
        {

        }
        /// <summary>
        /// Looks up the edge's two vertices and their points. A sense of "forward", ignoring case
        /// and surrounding spaces, gives start = start vertex and end = end vertex; any other sense
        /// swaps the two.
        /// </summary>
        private void FindEdgePositions(ACISCoEdge coedge, out Vector3 start, out Vector3 end)
        {
            ACISEdge edge = FindEdge(coedge.EdgeID);
            ACISVertice v1 = FindVertice(edge.StartPointID);
            ACISVertice v2 = FindVertice(edge.EndPointID);
            if (edge.Direction.ToLower().Trim() == "forward")
            {
                start = FindPoint(v1.PointID).PointPos;
                end = FindPoint(v2.PointID).PointPos;
            }
            else
            {
                start = FindPoint(v2.PointID).PointPos;
                end = FindPoint(v1.PointID).PointPos;
            }
        }
        /// <summary>
        /// Builds an Edge for the coedge's SAT edge, with its straight line when CurveID is not
        /// "-1". A curve id missing from the straight-curve table causes a NullReferenceException
        /// here.
        /// </summary>
        private Edge CreateEdge(ACISCoEdge coedge)
        {
            ACISEdge edge = FindEdge(coedge.EdgeID);
            ACISVertice v1 = FindVertice(edge.StartPointID);
            ACISVertice v2 = FindVertice(edge.EndPointID);
            if (edge.CurveID != "-1")
            {
                Line p = FindStraightCurve(edge.CurveID).LineCurve;
                ACISPoint start = FindPoint(v1.PointID);
                ACISPoint end = FindPoint(v2.PointID);
                if (edge.Direction != "forward")
                {
                    return new Edge(new Vertex(start.PointPos), new Vertex(end.PointPos), p);
                }
                else
                {
                    return new Edge(new Vertex(end.PointPos), new Vertex(start.PointPos), p);
                }
            }
            else
            {
                if (edge.Direction != "forward")
                {
                    return new Edge(new Vertex(FindPoint(v1.PointID).PointPos), new Vertex(FindPoint(v2.PointID).PointPos));
                }
                else
                {
                    return new Edge(new Vertex(FindPoint(v2.PointID).PointPos), new Vertex(FindPoint(v1.PointID).PointPos));
                }
            }
        }
        /// <summary>
        /// Applies two swaps. Direction Reversed first exchanges the start and end vertex points,
        /// and then an edge sense of exactly "forward" exchanges them again when the Edge is built.
        /// Example: v1 at A and v2 at B, with direction Forward and sense "forward", give an Edge
        /// from B to A; direction Reversed with the same sense gives A to B.
        /// </summary>
        private Edge CreateEdge(ACISCoEdge coedge,Coedge.Direction direction)
        {
            ACISEdge edge = FindEdge(coedge.EdgeID);
            ACISVertice v1 = FindVertice(edge.StartPointID);
            ACISVertice v2 = FindVertice(edge.EndPointID);
            ACISPoint start, end;
            if (direction == Coedge.Direction.Reversed)
            {
                end = FindPoint(v1.PointID);
                start = FindPoint(v2.PointID);
            }
            else
            {
                start = FindPoint(v1.PointID);
                end = FindPoint(v2.PointID);
            }
            if (edge.CurveID != "-1")
            {
                Line p = FindStraightCurve(edge.CurveID).LineCurve;
                if (edge.Direction != "forward")
                {
                    return new Edge(new Vertex(start.PointPos), new Vertex(end.PointPos), p);
                }
                else 
                {
                    return new Edge(new Vertex(end.PointPos), new Vertex(start.PointPos), p);
                }
            }
            else
            {
                if (edge.Direction != "forward")
                {
                    return new Edge(new Vertex(start.PointPos), new Vertex(end.PointPos));
                }
                else
                {
                    return new Edge(new Vertex(end.PointPos), new Vertex(start.PointPos));
                }
            }
        }
        // Creates opposite coedges for each edge specified and adds them to the list - obtaining a full list of edges.
        private bool CreateReturnCoEdges(ref Dictionary<string,Coedge> edges)
        {
            // Count is read again on each pass, so entries added in this loop are visited too; by
            // then their edge has both coedges set, so nothing more is added for them. Entries are
            // reached by position through ElementAt. New keys are the position plus "forward" or
            // "reversed", for example "0forward". The method always returns true.
            for(int i = 0; i < edges.Count() ; i++)
            {
                if(edges.ElementAt(i).Value.Edge.ForwardCoedge == null)
                {
                    edges.Add(i.ToString() + "forward", new Coedge(null,edges.ElementAt(i).Value.Edge, Coedge.Direction.Forward));
                    edges.ElementAt(i).Value.Edge.ForwardCoedge = edges[i.ToString() + "forward"];
                }
                if (edges.ElementAt(i).Value.Edge.ReversedCoedge == null)
                {
                    edges.Add(i.ToString() + "reversed", new Coedge(null, edges.ElementAt(i).Value.Edge, Coedge.Direction.Reversed));
                    edges.ElementAt(i).Value.Edge.ReversedCoedge = edges[i.ToString() + "reversed"];
                }
            }
            return true;
        }
        #endregion
    }
}

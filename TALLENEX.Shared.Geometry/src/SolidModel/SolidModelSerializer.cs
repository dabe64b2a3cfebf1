/*
 * Converts a boundary-representation solid to and from a versioned binary stream. Writing descends
 * from solid to lumps to shells, and flattens each shell into a vertex table, then an edge table
 * whose entries point into the vertex table by index, then faces whose loops hold coedges that
 * point into the edge table by index. Reading rebuilds the same hierarchy in the same order. The
 * version byte is never written into the stream, so the reader must be given the value the writer
 * used. The writer and reader sit in instance fields for the length of one public call, so one
 * instance must not run two calls at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.SpeedTools;
using System.IO;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Each public method sets mWriter or mReader, runs the private overloads that read or write
    /// through that field, then closes it and clears it to null. The private overloads therefore
    /// work only inside a public call.
    /// </summary>
    public class SolidModelSerializer
    {
        enum CurveType : byte { Line, Arc, Ellipse }

        enum SurfaceType : byte { Plane, Cone }

        /// <summary>
        /// Only one of these is non-null at a time, and only during SerializeBrepSolid or
        /// DeserializeBrepSolid.
        /// </summary>
        System.IO.BinaryWriter mWriter;
        System.IO.BinaryReader mReader;

        /// <summary>
        /// The result is a new stream positioned at 0 that holds the whole encoding. It has no
        /// header or version byte, so the caller must keep track of versionNumber separately.
        /// </summary>
        public System.IO.MemoryStream SerializeBrepSolid(BrepSolid solid, byte versionNumber)
        {
            MemoryStream ms = new MemoryStream();
            mWriter = new BinaryWriter(ms);
            Serialize(solid, versionNumber);
            // The bytes are copied out before the writer is closed, because closing a BinaryWriter
            // also closes ms. The returned stream is a separate, still-open copy.
            MemoryStream output = new MemoryStream();
            ms.Position = 0;
            ms.CopyTo(output);
            output.Position = 0;
            // Closing the writer disposes ms, which is why output was filled first.
            mWriter.Close();
            mWriter = null;
            return output;
        }

        /// <summary>
        /// The lumps are appended to the caller's solid through AddLump, so anything already in it
        /// stays. Closing the reader afterwards also closes the caller's data stream.
        /// </summary>
        public void DeserializeBrepSolid(MemoryStream data, BrepSolid solid, byte versionNumber)
        {
            mReader = new BinaryReader(data);
            Deserialize(solid, versionNumber);
            // BinaryReader.Close closes the underlying stream, so data cannot be reused after this
            // call.
            mReader.Close();
            mReader = null;
        }

        /// <summary>
        /// The lump count is always a UInt16, whatever the version. Only counts and indices inside
        /// a shell widen at version 13.
        /// </summary>
        private void Serialize(BrepSolid solid, byte versionNumber)
        {
            // number of lumps
            mWriter.Write((UInt16)solid.LumpList.Count);
            foreach (Lump l in solid.LumpList)
            {
                Serialize(l, versionNumber);
            }
        }

        private void Deserialize(BrepSolid solid, byte versionNumber)
        {
            // The count is read as UInt16 to match the writer, so this loop runs at most 65535
            // times.
            int numLumps = mReader.ReadUInt16();
            for (int i = 0; i < numLumps; i++)
            {
                solid.AddLump(DeserializeLump(versionNumber));
            }
        }

        /// <summary>
        /// Shells are written in ShellList order, and DeserializeLump adds them back in that order.
        /// </summary>
        private void Serialize(Lump lump,byte versionNumber)
        {
            // write number of shells
            mWriter.Write((UInt16)lump.ShellList.Count);
            foreach (Shell s in lump.ShellList)
            {
                Serialize(s,versionNumber);
            }
        }

        /// <summary>
        /// No CheckCount is applied to the shell count; each shell read fails on its own if the
        /// stream runs short.
        /// </summary>
        private Lump DeserializeLump(byte versionNumber)
        {
            Lump l = new Lump();
            int numShells = mReader.ReadUInt16();
            for (int i = 0; i < numShells; i++)
            {
                l.AddShell(DeserializeShell(versionNumber));
            }
            return l;
        }

        /// <summary>
        /// Versions 13 and up write every count and index inside a shell as Int32, and earlier
        /// versions write them as UInt16. Versions above 2 write positions and geometry as doubles,
        /// and earlier versions write them as singles. DeserializeShell must branch on exactly the
        /// same thresholds or it will misread the stream.
        /// </summary>
        private void Serialize(Shell shell,byte versionNumber)
        {
            // first write the deduplicated vertices
            var vertices = shell.VertexList.ToList();
            if (versionNumber < 13)
            {
                mWriter.Write((UInt16)vertices.Count);
            }
            else
            {
                mWriter.Write((Int32)vertices.Count);
            }
            foreach (Vertex v in vertices)
            {
                if (versionNumber > 2)
                {
                    Vector3SerialisationHelper.WriteDouble(mWriter, v.Position);
                }
                else
                {
                    Vector3SerialisationHelper.WriteSingle(mWriter, v.Position);
                }
            }
            // then write the deduplicated edges
            var edges = shell.EdgeList.ToList();
            if (versionNumber < 13)
            {
                mWriter.Write((UInt16)edges.Count);
            }
            else
            {
                mWriter.Write((Int32)edges.Count);
            }
            // Edges and coedges refer to vertices and edges by their index in these lists, so the
            // two lists must be in the same order as the tables just written.
            var vertexSpeedSearcher = new SpeedVertexSearcher(vertices);
            var edgeSpeedSearcher = new SpeedEdgeSearcher(edges);
            // Each edge record is a start index, an end index, then the curve. DeserializeShell
            // resolves the indices against its vertex list in written order.
            foreach (Edge e in shell.EdgeList)
            {
                int startIndex = vertexSpeedSearcher.FindIndex(e.StartVertex);
                int endIndex = vertexSpeedSearcher.FindIndex(e.EndVertex);
                if (versionNumber < 13)
                {
                    mWriter.Write((UInt16)(startIndex));
                    mWriter.Write((UInt16)(endIndex));
                }
                else
                {
                    mWriter.Write((Int32)(startIndex));
                    mWriter.Write((Int32)(endIndex));
                }
                // The curve follows the indices with no length prefix, so the reader has to parse
                // the curve fully before it can reach the next edge.
                Serialize(e.Curve,versionNumber);
            }
            // write how many faces in the shell
            if (versionNumber < 13)
            {
                mWriter.Write((UInt16)(shell.FaceList.Count));
            }
            else
            {
                mWriter.Write((Int32)(shell.FaceList.Count));
            }
            // write each face
            foreach (Face f in shell.FaceList)
            {
                // write its surface
                Serialize(f.Surface,versionNumber);
                // write how many loops it has
                if (versionNumber < 13)
                {
                    mWriter.Write((UInt16)(f.LoopList.Count));
                }
                else
                {
                    mWriter.Write((Int32)(f.LoopList.Count));
                }
                foreach (Loop l in f.LoopList)
                {
                    // write how many coedges in the loop
                    if (versionNumber < 13)
                    {
                        mWriter.Write((UInt16)(l.CoedgeList.Count));
                    }
                    else
                    {
                        mWriter.Write((Int32)(l.CoedgeList.Count));
                    }
                    foreach (Coedge ce in l.CoedgeList)
                    {
                        // Coedges store an index into the edge table, not the edge data. Several
                        // coedges that share one edge therefore rebuild onto the same Edge object
                        // when read.
                        var edgeIndex = edgeSpeedSearcher.FindIndex(ce.Edge);
                        // write index into shell's edge list
                        if (versionNumber < 13)
                        {
                            mWriter.Write((UInt16)(edgeIndex)); // edge index
                        }
                        else
                        {
                            mWriter.Write((Int32)(edgeIndex)); // edge index
                        }
                        // The orientation is written as one signed byte and cast back to
                        // Coedge.Direction on read.
                        mWriter.Write((SByte)ce.Orientation);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same layout as the version-below-13 branch of Serialize: UInt16 counts and
        /// indices regardless of version, with indices found by a linear List.IndexOf search.
        /// </summary>
        private void OldSerialize(Shell shell,byte versionNumber)
        {
            // first write the deduplicated vertices
            var vertices = shell.VertexList.ToList();
            mWriter.Write((UInt16)vertices.Count);
            foreach (Vertex v in vertices)
            {
                if (versionNumber > 2)
                {
                    Vector3SerialisationHelper.WriteDouble(mWriter, v.Position);
                }
                else
                {
                    Vector3SerialisationHelper.WriteSingle(mWriter, v.Position);
                }
            }
            // then write the deduplicated edges
            var edges = shell.EdgeList.ToList();
            mWriter.Write((UInt16)edges.Count);
            foreach (Edge e in shell.EdgeList)
            {
                mWriter.Write((UInt16)(vertices.IndexOf(e.StartVertex)));
                mWriter.Write((UInt16)(vertices.IndexOf(e.EndVertex)));
                Serialize(e.Curve,versionNumber);
            }
            // write how many faces in the shell
            mWriter.Write((UInt16)(shell.FaceList.Count()));
            // write each face
            foreach (Face f in shell.FaceList)
            {
                // write its surface
                Serialize(f.Surface,versionNumber);
                // write how many loops it has
                mWriter.Write((UInt16)(f.LoopList.Count));
                foreach (Loop l in f.LoopList)
                {
                    // write how many coedges in the loop
                    mWriter.Write((UInt16)(l.CoedgeList.Count));
                    foreach (Coedge ce in l.CoedgeList)
                    {
                        // write index into shell's edge list
                        mWriter.Write((UInt16)(edges.IndexOf(ce.Edge))); // edge index
                        mWriter.Write((SByte)ce.Orientation);
                    }
                }
            }
        }

        /// <summary>
        /// The shell starts with no faces, and faces, loops and coedges are attached one by one
        /// through AddFace, AddLoop and AddCoedge. The vertex and edge lists are only index tables
        /// used for lookups.
        /// </summary>
        private Shell DeserializeShell(byte versionNumber)
        {
            Shell s = new Shell(new Face[0]);
            // read vertices and create deserialised shell geometry
            int numVertices = 0;
            if (versionNumber < 13)
            {
                numVertices = mReader.ReadUInt16();
            }
            else
            {
                numVertices = mReader.ReadInt32();
            }
            // Each count is checked against the bytes still in the stream before it sizes a List.
            // A corrupt Int32 count therefore fails fast instead of allocating a huge capacity.
            CheckCount(numVertices);
            List<Vertex> newVertices = new List<Vertex>(numVertices);
            for (int i = 0; i < numVertices; i++)
            {
                Vector3 p;
                if (versionNumber > 2)
                {
                    p = Vector3SerialisationHelper.ReadVector3Double(mReader);
                }
                else
                {
                    p = Vector3SerialisationHelper.ReadVector3Single(mReader);
                }
                // A new Vertex is made for every stored position, and edges then share these
                // objects by index.
                Vertex v = new Vertex(p);
                newVertices.Add(v);
            }
            // read edges and create deserialised shell edges

            int numEdges = 0;
            if (versionNumber < 13)
            {
                numEdges = mReader.ReadUInt16();
            }
            else
            {
                numEdges = mReader.ReadInt32();
            }
            CheckCount(numEdges);
            List<Edge> newEdges = new List<Edge>(numEdges);
            for (int i = 0; i < numEdges; i++)
            {
                int startVertexIndex;
                int endVertexIndex;
                if (versionNumber < 13)
                {
                    startVertexIndex = mReader.ReadUInt16();
                    endVertexIndex = mReader.ReadUInt16();
                }
                else
                {
                    startVertexIndex = mReader.ReadInt32();
                    endVertexIndex = mReader.ReadInt32();
                }

                // The curve must be read before the Edge is built, because it follows the two
                // indices in the stream.
                Curve edgeCurve = DeserializeCurve(versionNumber);
                // ItemAt rejects an index outside the vertex list with InvalidDataException
                // instead of an ArgumentOutOfRangeException.
                Edge e = new Edge(ItemAt(newVertices, startVertexIndex), ItemAt(newVertices, endVertexIndex), edgeCurve);
                newEdges.Add(e);
            }
            // read the number of faces in the shell
            int numFaces = 0;
            if (versionNumber < 13)
            {
                numFaces = mReader.ReadUInt16();
            }
            else
            {
                numFaces = mReader.ReadInt32();
            }
            CheckCount(numFaces);
            for (int i = 0; i < numFaces; i++)
            {
                Surface surface = DeserializeSurface(versionNumber);
                // AddFace returns the new face, so its loops can be attached while the stream is
                // read in order.
                Face f = s.AddFace(surface);
                int numLoops = 0;
                if (versionNumber < 13)
                {
                    numLoops = mReader.ReadUInt16();
                }
                else
                {
                    numLoops = mReader.ReadInt32();
                }
                CheckCount(numLoops);
                for (int j = 0; j < numLoops; j++)
                {
                    Loop l = f.AddLoop();
                    int numCoedges = 0;
                    if (versionNumber < 13)
                    {
                        numCoedges = mReader.ReadUInt16();
                    }
                    else
                    {
                        numCoedges = mReader.ReadInt32();
                    }
                    CheckCount(numCoedges);
                    for (int k = 0; k < numCoedges; k++)
                    {
                        // edge index
                        int edgeIndex;
                        if (versionNumber < 13)
                        {
                            edgeIndex = mReader.ReadUInt16();
                        }
                        else
                        {
                            edgeIndex = mReader.ReadInt32();
                        }
                        // The signed byte written from ce.Orientation is cast back unchecked, so
                        // any value from -128 to 127 is accepted.
                        Coedge.Direction dir = (Coedge.Direction)mReader.ReadSByte();
                        // For example, edgeIndex 3 with 3 edges read throws InvalidDataException;
                        // only 0 to 2 are accepted.
                        l.AddCoedge(ItemAt(newEdges, edgeIndex), dir);
                    }
                }
            }
            return s;
        }

        // every serialized element occupies at least one byte of the remaining stream
        private void CheckCount(int count)
        {
            // Example: Length 100 and Position 90 leave 10 bytes, so a count of 10 passes and 11
            // throws, as does any negative count from an Int32 read.
            Stream stream = mReader.BaseStream;
            if (count < 0 || count > stream.Length - stream.Position)
            {
                throw new InvalidDataException(string.Format("Invalid element count {0} in serialized solid", count));
            }
        }

        /// <summary>
        /// Shared by vertex and edge lookups, so a bad index in the stream throws
        /// InvalidDataException.
        /// </summary>
        private static T ItemAt<T>(List<T> list, int index)
        {
            if (index < 0 || index >= list.Count)
            {
                throw new InvalidDataException(string.Format("Invalid element index {0} in serialized solid", index));
            }
            return list[index];
        }

        /// <summary>
        /// Each curve is a one-byte type tag followed by its fields; Line writes the tag alone.
        /// </summary>
        private void Serialize(Curve curve,byte versionNumber)
        {
            if (curve is Line)
            {
                mWriter.Write((byte)CurveType.Line);
            }
            else if (curve is Arc)
            {
                mWriter.Write((byte)CurveType.Arc);
                Arc arc = (Arc)curve;
                // Versions 2 and below store centre, normal and radius as singles, so reading them
                // back loses precision.
                if (versionNumber > 2)
                {
                    Vector3SerialisationHelper.WriteDouble(mWriter, arc.Centre);
                    Vector3SerialisationHelper.WriteDouble(mWriter, arc.Normal);
                    mWriter.Write(arc.Radius);
                }
                else
                {
                    Vector3SerialisationHelper.WriteSingle(mWriter, arc.Centre);
                    Vector3SerialisationHelper.WriteSingle(mWriter, arc.Normal);
                    mWriter.Write((float)arc.Radius);
                }
            }
            else if (curve is Ellipse)
            {
                // This thrown exception leaves a partial encoding in the stream being built by
                // SerializeBrepSolid.
                if (versionNumber < 7)
                {
                    throw new Exception("Cannot save elliptical edge to old format.");
                }
                mWriter.Write((byte)CurveType.Ellipse);
                Ellipse ellipse = (Ellipse)curve;
                Vector3SerialisationHelper.WriteDouble(mWriter, ellipse.Centre);
                Vector3SerialisationHelper.WriteDouble(mWriter, ellipse.MajorAxisDirection);
                mWriter.Write(ellipse.MajorAxisRadius);
                Vector3SerialisationHelper.WriteDouble(mWriter, ellipse.MinorAxisDirection);
                mWriter.Write(ellipse.MinorAxisRadius);
            }
            else
            {
                throw new NotImplementedException(string.Format("Serialization of curve type {0} not implemented yet", curve.GetType()));
            }
        }

        /// <summary>
        /// The tag decides how many bytes follow, so an unknown tag ends the read with
        /// NotImplementedException.
        /// </summary>
        private Curve DeserializeCurve(byte versionNumber)
        {
            CurveType t = (CurveType)(mReader.ReadByte());
            switch (t)
            {
                case CurveType.Line:
                    // A Line carries no data, so the Edge constructor receives null as its curve.
                    return null;
                case CurveType.Arc:
                    Vector3 arcOrigin,arcNormal;
                    double arcRadius;
                    if (versionNumber > 2)
                    {
                        arcOrigin = Vector3SerialisationHelper.ReadVector3Double(mReader);
                        arcNormal = Vector3SerialisationHelper.ReadVector3Double(mReader);
                        arcRadius = mReader.ReadDouble();
                    }
                    else
                    {
                        arcOrigin = Vector3SerialisationHelper.ReadVector3Single(mReader);
                        arcNormal = Vector3SerialisationHelper.ReadVector3Single(mReader);
                        arcRadius = mReader.ReadSingle();
                    }
                    return new Arc(arcOrigin,
                        arcNormal,
                        arcRadius);
                case CurveType.Ellipse:
                    // Ellipse fields are always read as doubles, matching the writer, which only
                    // accepts ellipses from version 7.
                    Vector3 ellipseOrigin = Vector3SerialisationHelper.ReadVector3Double(mReader);
                    Vector3 ellipseMajorAxis = Vector3SerialisationHelper.ReadVector3Double(mReader);
                    double ellipseMajorRadius = mReader.ReadDouble();
                    Vector3 ellipseMinorAxis = Vector3SerialisationHelper.ReadVector3Double(mReader);
                    double ellipseMinorRadius = mReader.ReadDouble();
                    return new Ellipse(ellipseOrigin, ellipseMajorAxis, ellipseMajorRadius, 
                        ellipseMinorAxis, ellipseMinorRadius);
                default:
                    throw new NotImplementedException(string.Format("Deserialization of curve type {0} not implemented yet", t));
            }
        }

        /// <summary>
        /// The surface is written before the face's loop count, so DeserializeShell reads it first
        /// when building each face.
        /// </summary>
        private void Serialize(Surface surface, byte versionNumber)
        {
            if (surface is Plane)
            {
                mWriter.Write((byte)SurfaceType.Plane);
                Plane plane = (Plane)surface;
                if (versionNumber > 2)
                {
                    Vector3SerialisationHelper.WriteDouble(mWriter, plane.Normal);
                    mWriter.Write(plane.Distance);
                }
                else
                {
                    Vector3SerialisationHelper.WriteSingle(mWriter, plane.Normal);
                    mWriter.Write((float)plane.Distance);
                }

            }
            else if (surface is Cone)
            {
                mWriter.Write((byte)SurfaceType.Cone);
                Cone cone = (Cone)surface;
                if (versionNumber > 2)
                {
                    Vector3SerialisationHelper.WriteDouble(mWriter, cone.Centre);
                    Vector3SerialisationHelper.WriteDouble(mWriter, cone.Axis);
                    mWriter.Write(cone.Radius);
                    mWriter.Write(cone.Angle);
                }
                else
                {
                    Vector3SerialisationHelper.WriteSingle(mWriter, cone.Centre);
                    Vector3SerialisationHelper.WriteSingle(mWriter, cone.Axis);
                    mWriter.Write((float)cone.Radius);
                    mWriter.Write((float)cone.Angle);
                }

            }
            else
            {
                throw new NotImplementedException(string.Format("Serialization of surface type {0} not implemented yet", surface.GetType()));
            }
        }

        private Surface DeserializeSurface(byte versionNumber)
        {
            // Plane is tag 0 and Cone is tag 1, per SurfaceType. Each case reads fields in the
            // order the writer wrote them.
            SurfaceType t = (SurfaceType)(mReader.ReadByte());
            switch (t)
            {
                case SurfaceType.Plane:
                    Vector3 planeNormal;
                    double planeD;
                    if (versionNumber > 2)
                    {
                        planeNormal = Vector3SerialisationHelper.ReadVector3Double(mReader);
                        planeD = mReader.ReadDouble();
                    }
                    else
                    {
                        planeNormal = Vector3SerialisationHelper.ReadVector3Single(mReader);
                        planeD = mReader.ReadSingle();
                    }
                    return new Plane(planeNormal, planeD);
                case SurfaceType.Cone:
                    Vector3 coneCentre;
                    Vector3 coneAxis;
                    double coneRadius;
                    double coneAngle;
                    if (versionNumber > 2)
                    {
                        coneCentre = Vector3SerialisationHelper.ReadVector3Double(mReader);
                        coneAxis = Vector3SerialisationHelper.ReadVector3Double(mReader);
                        coneRadius = mReader.ReadDouble();
                        coneAngle = mReader.ReadDouble();
                    }
                    else
                    {
                        coneCentre = Vector3SerialisationHelper.ReadVector3Single(mReader);
                        coneAxis = Vector3SerialisationHelper.ReadVector3Single(mReader);
                        coneRadius = mReader.ReadSingle();
                        coneAngle = mReader.ReadSingle();
                    }
                    return new Cone(coneCentre, coneAxis,
                        coneRadius, coneAngle);
                default:
                    throw new NotImplementedException(string.Format("Deserialization of surface type {0} not implemented yet", t));
            }
        }
    }
}

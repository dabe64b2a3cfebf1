// Part of the stand-in for the DWG library (Teigha): reads an ASCII DXF file into an OdDbDatabase.
// It reads the BLOCKS and ENTITIES sections; of the entities it keeps LINE, LWPOLYLINE, polyface
// meshes (POLYLINE with the polyface flag, its VERTEX records and SEQEND) and INSERT, and passes
// over every other kind. A file that breaks the group-code structure is refused with an OdError.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Teigha.Core;

namespace Teigha.TD
{
    internal sealed class DxfReader
    {
        private const int PaperSpaceFlag = 67;
        private const int PolyfaceMeshFlag = 64;
        private const int VertexIsMeshVertex = 64;
        private const int VertexIsFaceRecord = 128;

        private readonly TextReader mReader;
        private int mLineNumber;

        private int mCode;
        private string mValue;
        private bool mHavePair;

        private readonly List<KeyValuePair<OdDbBlockReference, string>> mReferences = new List<KeyValuePair<OdDbBlockReference, string>>();

        public DxfReader(TextReader reader)
        {
            mReader = reader;
        }

        public OdDbDatabase Read()
        {
            OdDbDatabase database = new OdDbDatabase();
            bool sawSection = false;

            while (Next())
            {
                if (mCode == 0 && mValue == "EOF")
                {
                    break;
                }
                if (mCode == 999)
                {
                    continue;
                }
                if (mCode != 0 || mValue != "SECTION")
                {
                    throw Error("SECTION expected");
                }
                sawSection = true;
                if (!Next() || mCode != 2)
                {
                    throw Error("Section name expected");
                }

                switch (mValue)
                {
                    case "ENTITIES":
                        Next();
                        ReadEntities(database, null);
                        break;
                    case "BLOCKS":
                        ReadBlocks(database);
                        break;
                    default:
                        // Sections other than ENTITIES and BLOCKS, such as HEADER, TABLES and
                        // OBJECTS, are skipped whole here, so no header variables, layer table,
                        // styles or dictionaries reach the database, whereas the DWG library loads
                        // every section of a DXF file into its database.
                        SkipSection();
                        break;
                }
            }

            if (!sawSection)
            {
                throw new OdError("The file is not a drawing file");
            }

            foreach (KeyValuePair<OdDbBlockReference, string> reference in mReferences)
            {
                OdDbBlockTableRecord block;
                if (!database.mBlocks.TryGetValue(reference.Value, out block))
                {
                    throw new OdError("Block \"" + reference.Value + "\" is referenced but not defined");
                }
                reference.Key.mBlock = block;
                reference.Key.mTransform = OdGeMatrix3d.Multiply(reference.Key.mTransform, OdGeMatrix3d.Translation(-block.mOrigin[0], -block.mOrigin[1], -block.mOrigin[2]));
            }

            return database;
        }

        /// <summary>Reads one group code and its value; false at the end of the file.</summary>
        private bool Next()
        {
            string codeLine = mReader.ReadLine();
            if (codeLine == null)
            {
                mHavePair = false;
                return false;
            }
            mLineNumber++;
            string valueLine = mReader.ReadLine();
            if (valueLine == null)
            {
                throw Error("Group value missing");
            }
            mLineNumber++;

            int code;
            if (!int.TryParse(codeLine.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
            {
                throw Error("Group code expected");
            }
            mCode = code;
            mValue = valueLine.Trim();
            mHavePair = true;
            return true;
        }

        private OdError Error(string message)
        {
            return new OdError(string.Format(CultureInfo.InvariantCulture, "DXF read error at line {0}: {1}", mLineNumber, message));
        }

        private void SkipSection()
        {
            while (Next())
            {
                if (mCode == 0 && mValue == "ENDSEC")
                {
                    return;
                }
            }
            throw Error("ENDSEC expected before the end of the file");
        }

        private void ReadBlocks(OdDbDatabase database)
        {
            Next();
            while (true)
            {
                if (!mHavePair)
                {
                    throw Error("ENDSEC expected before the end of the file");
                }
                if (mCode == 0 && mValue == "ENDSEC")
                {
                    return;
                }
                if (mCode != 0 || mValue != "BLOCK")
                {
                    throw Error("BLOCK expected");
                }

                List<KeyValuePair<int, string>> header = ReadRecord();
                string name = Text(header, 2, null);
                if (string.IsNullOrEmpty(name))
                {
                    throw Error("Block without a name");
                }

                OdDbBlockTableRecord block;
                if (string.Equals(name, "*Model_Space", StringComparison.OrdinalIgnoreCase))
                {
                    block = database.mModelSpace;
                }
                else if (name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase))
                {
                    block = database.mPaperSpace;
                }
                else
                {
                    block = new OdDbBlockTableRecord(name);
                    database.mBlocks[name] = block;
                }
                block.mOrigin = Point(header, 10);

                ReadEntities(database, block);
                // ReadEntities stops at ENDBLK; its record is passed over.
                ReadRecord();
            }
        }

        /// <summary>
        /// Reads entities up to ENDSEC or ENDBLK, into the block when one is given, else into model
        /// or paper space as each entity's paper space flag says.
        /// </summary>
        private void ReadEntities(OdDbDatabase database, OdDbBlockTableRecord block)
        {
            while (true)
            {
                if (!mHavePair)
                {
                    throw Error("End of section expected before the end of the file");
                }
                if (mCode != 0)
                {
                    throw Error("Entity expected");
                }
                if (mValue == "ENDSEC" || mValue == "ENDBLK")
                {
                    if (mValue == "ENDSEC" && block != null)
                    {
                        throw Error("ENDBLK expected");
                    }
                    return;
                }

                string type = mValue;
                List<KeyValuePair<int, string>> record = ReadRecord();
                OdDbEntity entity = null;

                // Only LINE, LWPOLYLINE, POLYLINE and INSERT can become entities. Any other type,
                // such as CIRCLE, ARC, TEXT or HATCH, is read and dropped, whereas the DWG library
                // creates a database object for every entity in the file.
                switch (type)
                {
                    case "LINE":
                        entity = CreateLine(record);
                        break;
                    case "LWPOLYLINE":
                        entity = CreateLightweightPolyline(record);
                        break;
                    case "POLYLINE":
                        entity = ReadPolyline(record);
                        break;
                    case "INSERT":
                        entity = CreateReference(record);
                        break;
                }

                if (entity != null)
                {
                    entity.mDxfName = type;
                    // Of the common entity properties only the layer is kept; colour, linetype,
                    // lineweight and the like are not read here, unlike in the DWG library.
                    entity.mLayer = Text(record, 8, "0");

                    if (block != null)
                    {
                        block.mEntities.Add(entity);
                    }
                    else if (Integer(record, PaperSpaceFlag, 0) == 1)
                    {
                        database.mPaperSpace.mEntities.Add(entity);
                    }
                    else
                    {
                        database.mModelSpace.mEntities.Add(entity);
                    }
                }
            }
        }

        /// <summary>Collects the groups after the current code 0 up to the next code 0.</summary>
        private List<KeyValuePair<int, string>> ReadRecord()
        {
            List<KeyValuePair<int, string>> record = new List<KeyValuePair<int, string>>();
            while (Next() && mCode != 0)
            {
                record.Add(new KeyValuePair<int, string>(mCode, mValue));
            }
            return record;
        }

        private OdDbLine CreateLine(List<KeyValuePair<int, string>> record)
        {
            OdDbLine line = new OdDbLine();
            line.mStart = Point(record, 10);
            line.mEnd = Point(record, 11);
            return line;
        }

        /// <summary>
        /// The vertices are given in the polyline's own coordinate system at its elevation; they are
        /// kept in world coordinates.
        /// </summary>
        private OdDbPolyline CreateLightweightPolyline(List<KeyValuePair<int, string>> record)
        {
            OdDbPolyline polyline = new OdDbPolyline();
            // Only groups 10 and 20 of each vertex are read, so bulges, widths and thickness are
            // lost and arc segments come out straight, whereas the DWG library keeps them on the
            // polyline.
            polyline.mClosed = (Integer(record, 70, 0) & 1) != 0;
            double elevation = Number(record, 38, 0.0);
            OdGeMatrix3d ocs = OdGeMatrix3d.ObjectCoordinateSystem(Normal(record));

            double[] current = null;
            foreach (KeyValuePair<int, string> group in record)
            {
                if (group.Key == 10)
                {
                    current = new double[] { Parse(group.Value), 0.0, elevation };
                    polyline.mPoints.Add(current);
                }
                else if (group.Key == 20 && current != null)
                {
                    current[1] = Parse(group.Value);
                }
            }
            for (int i = 0; i < polyline.mPoints.Count; i++)
            {
                polyline.mPoints[i] = ocs.TransformPoint(polyline.mPoints[i]);
            }
            return polyline;
        }

        /// <summary>
        /// Reads the VERTEX records and the SEQEND that follow a POLYLINE. Only a polyface mesh is
        /// kept; other polylines of this form are passed over.
        /// </summary>
        private OdDbEntity ReadPolyline(List<KeyValuePair<int, string>> record)
        {
            bool isMesh = (Integer(record, 70, 0) & PolyfaceMeshFlag) != 0;
            OdDbPolyFaceMesh mesh = new OdDbPolyFaceMesh();

            while (mHavePair && mCode == 0 && mValue == "VERTEX")
            {
                List<KeyValuePair<int, string>> vertexRecord = ReadRecord();
                int flags = Integer(vertexRecord, 70, 0);

                if ((flags & VertexIsFaceRecord) != 0 && (flags & VertexIsMeshVertex) != 0)
                {
                    OdDbPolyFaceMeshVertex vertex = new OdDbPolyFaceMeshVertex();
                    vertex.mDxfName = "VERTEX";
                    vertex.mPosition = Point(vertexRecord, 10);
                    mesh.mVertices.Add(vertex);
                }
                else if ((flags & VertexIsFaceRecord) != 0)
                {
                    OdDbFaceRecord face = new OdDbFaceRecord();
                    face.mDxfName = "VERTEX";
                    for (int i = 0; i < 4; i++)
                    {
                        face.mIndices[i] = (short)Integer(vertexRecord, 71 + i, 0);
                    }
                    mesh.mVertices.Add(face);
                }
            }

            if (!mHavePair || mCode != 0 || mValue != "SEQEND")
            {
                throw Error("SEQEND expected after the polyline's vertices");
            }
            ReadRecord();

            // A POLYLINE without the polyface flag, such as a 2D or 3D polyline or a polygon mesh,
            // gives null here and is dropped; the DWG library returns such a polyline as its own
            // entity kind. Vertices without the face-record flag are discarded even in a mesh.
            return isMesh ? mesh : null;
        }

        private OdDbBlockReference CreateReference(List<KeyValuePair<int, string>> record)
        {
            string name = Text(record, 2, null);
            if (string.IsNullOrEmpty(name))
            {
                throw Error("Block reference without a block name");
            }

            double[] insertion = Point(record, 10);
            double rotation = Number(record, 50, 0.0) * Math.PI / 180.0;

            OdDbBlockReference reference = new OdDbBlockReference();
            reference.mTransform = OdGeMatrix3d.Multiply(
                OdGeMatrix3d.ObjectCoordinateSystem(Normal(record)),
                OdGeMatrix3d.Multiply(
                    OdGeMatrix3d.Translation(insertion[0], insertion[1], insertion[2]),
                    OdGeMatrix3d.Multiply(
                        OdGeMatrix3d.RotationZ(rotation),
                        OdGeMatrix3d.Scaling(Number(record, 41, 1.0), Number(record, 42, 1.0), Number(record, 43, 1.0)))));

            // The block's base point is applied once all blocks are known.
            mReferences.Add(new KeyValuePair<OdDbBlockReference, string>(reference, name));
            return reference;
        }

        private double[] Normal(List<KeyValuePair<int, string>> record)
        {
            return new double[] { Number(record, 210, 0.0), Number(record, 220, 0.0), Number(record, 230, 1.0) };
        }

        private double[] Point(List<KeyValuePair<int, string>> record, int xCode)
        {
            return new double[] { Number(record, xCode, 0.0), Number(record, xCode + 10, 0.0), Number(record, xCode + 20, 0.0) };
        }

        private double Number(List<KeyValuePair<int, string>> record, int code, double defaultValue)
        {
            foreach (KeyValuePair<int, string> group in record)
            {
                if (group.Key == code)
                {
                    return Parse(group.Value);
                }
            }
            return defaultValue;
        }

        private int Integer(List<KeyValuePair<int, string>> record, int code, int defaultValue)
        {
            foreach (KeyValuePair<int, string> group in record)
            {
                if (group.Key == code)
                {
                    int value;
                    if (!int.TryParse(group.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        throw Error("Integer expected in group " + code);
                    }
                    return value;
                }
            }
            return defaultValue;
        }

        private static string Text(List<KeyValuePair<int, string>> record, int code, string defaultValue)
        {
            foreach (KeyValuePair<int, string> group in record)
            {
                if (group.Key == code)
                {
                    return group.Value;
                }
            }
            return defaultValue;
        }

        private double Parse(string value)
        {
            double result;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                throw Error("Number expected, found \"" + value + "\"");
            }
            return result;
        }
    }
}

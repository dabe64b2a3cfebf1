// Stand-in for the DWG library's entity classes (Teigha.TD) that OpenDWGImport tests for and calls.
// Lines, lightweight polylines, polyface meshes (with their vertices and face records) and block
// references carry the data read from DXF. The other kinds the importer names (splines, arcs,
// ellipses, text, images, hatches, dimensions, leaders, proxies, viewports) are never produced by
// this stand-in's DXF reader; their members say so when called.
using System;
using System.Collections.Generic;
using Teigha.Core;

namespace Teigha.TD
{
    public enum TextHorzMode
    {
        kTextLeft = 0,
        kTextCenter = 1,
        kTextRight = 2,
        kTextAlign = 3,
        kTextMid = 4,
        kTextFit = 5
    }

    public enum TextVertMode
    {
        kTextBase = 0,
        kTextBottom = 1,
        kTextVertMid = 2,
        kTextTop = 3
    }

    public class OdDbEntity : OdDbObject
    {
        internal string mLayer = "0";

        public string layer()
        {
            return mLayer;
        }

        /// <summary>Fields are not read from DXF, so no entity has any.</summary>
        public bool hasFields()
        {
            return false;
        }

        public OdDbObjectId getFieldDictionary()
        {
            return new OdDbObjectId(null);
        }

        /// <summary>
        /// Only compound objects have a transform of their own; none of the kinds read here is one,
        /// so the matrix is left as it is and eNotApplicable is returned.
        /// </summary>
        public virtual OdResult getCompoundObjectTransform(OdGeMatrix3d transform)
        {
            return OdResult.eNotApplicable;
        }

        /// <summary>Explodes the entity into simpler ones; no kind read here can be exploded.</summary>
        public virtual OdResult explode(OdRxObjectPtrArray entitySet)
        {
            return OdResult.eNotApplicable;
        }

        internal static OdError NotRead(string kind)
        {
            return new OdError(kind + " entities are not read by this drawing library stand-in");
        }
    }

    /// <summary>Base of the curve kinds; the parametric members belong to kinds not read here.</summary>
    public class OdDbCurve : OdDbEntity
    {
        public virtual bool isClosed()
        {
            return false;
        }

        public virtual OdResult getStartParam(out double param)
        {
            throw NotRead(mDxfName);
        }

        public virtual OdResult getEndParam(out double param)
        {
            throw NotRead(mDxfName);
        }

        public virtual OdResult getPointAtParam(double param, OdGePoint3d point)
        {
            throw NotRead(mDxfName);
        }

        public virtual OdResult getStartPoint(OdGePoint3d point)
        {
            throw NotRead(mDxfName);
        }

        public virtual OdResult getEndPoint(OdGePoint3d point)
        {
            throw NotRead(mDxfName);
        }
    }

    public class OdDbLine : OdDbCurve
    {
        internal double[] mStart = new double[3];
        internal double[] mEnd = new double[3];

        public OdGePoint3d startPoint()
        {
            return new OdGePoint3d(mStart[0], mStart[1], mStart[2]);
        }

        public OdGePoint3d endPoint()
        {
            return new OdGePoint3d(mEnd[0], mEnd[1], mEnd[2]);
        }
    }

    /// <summary>A lightweight polyline; its points are kept in world coordinates.</summary>
    public class OdDbPolyline : OdDbCurve
    {
        internal readonly List<double[]> mPoints = new List<double[]>();
        internal bool mClosed;

        public uint numVerts()
        {
            return (uint)mPoints.Count;
        }

        public void getPointAt(uint index, OdGePoint3d point)
        {
            if (index >= mPoints.Count)
            {
                throw new OdError("Vertex index out of range");
            }
            point.Set(mPoints[(int)index]);
        }

        public override bool isClosed()
        {
            return mClosed;
        }
    }

    public class OdDbSpline : OdDbCurve
    {
    }

    public class OdDbArc : OdDbCurve
    {
    }

    public class OdDbEllipse : OdDbCurve
    {
    }

    /// <summary>
    /// A polyface mesh: its vertex iterator gives first the mesh vertices, then the face records,
    /// as they follow the POLYLINE in the file.
    /// </summary>
    public class OdDbPolyFaceMesh : OdDbEntity
    {
        internal readonly List<OdDbEntity> mVertices = new List<OdDbEntity>();

        public OdDbObjectIterator vertexIterator()
        {
            return new OdDbObjectIterator(mVertices);
        }
    }

    public class OdDbPolyFaceMeshVertex : OdDbEntity
    {
        internal double[] mPosition = new double[3];

        public OdGePoint3d position()
        {
            return new OdGePoint3d(mPosition[0], mPosition[1], mPosition[2]);
        }
    }

    /// <summary>
    /// A face of a polyface mesh: four 1-based vertex indices, 0 for an unused slot and negative
    /// for an invisible edge.
    /// </summary>
    public class OdDbFaceRecord : OdDbEntity
    {
        internal readonly short[] mIndices = new short[4];

        public short getVertexAt(int faceIndex)
        {
            if (faceIndex < 0 || faceIndex > 3)
            {
                throw new OdError("Face vertex index out of range");
            }
            return mIndices[faceIndex];
        }
    }

    public class OdDbBlockReference : OdDbEntity
    {
        internal OdDbBlockTableRecord mBlock;
        internal OdGeMatrix3d mTransform = new OdGeMatrix3d();

        /// <summary>
        /// Maps block coordinates to the reference's space: the block's base point to the origin,
        /// then scale, rotation about the reference's normal, and the insertion point.
        /// </summary>
        public OdGeMatrix3d blockTransform()
        {
            return mTransform;
        }

        public OdDbObjectId blockTableRecord()
        {
            return new OdDbObjectId(mBlock);
        }
    }

    public class OdDbProxyEntity : OdDbEntity
    {
        public OdResult getGeomExtents(OdGeExtents3d extents)
        {
            throw NotRead("ACAD_PROXY_ENTITY");
        }
    }

    public class OdDbMText : OdDbEntity
    {
        public string contents()
        {
            throw NotRead("MTEXT");
        }

        public double actualWidth()
        {
            throw NotRead("MTEXT");
        }

        public double actualHeight()
        {
            throw NotRead("MTEXT");
        }

        public TextHorzMode horizontalMode()
        {
            throw NotRead("MTEXT");
        }

        public TextVertMode verticalMode()
        {
            throw NotRead("MTEXT");
        }

        public OdGePoint3d location()
        {
            throw NotRead("MTEXT");
        }

        public double rotation()
        {
            throw NotRead("MTEXT");
        }
    }

    public class OdDbText : OdDbEntity
    {
        public string textString()
        {
            throw NotRead("TEXT");
        }

        public double height()
        {
            throw NotRead("TEXT");
        }
    }

    public class OdDbImage : OdDbEntity
    {
    }

    public class OdDbRasterImage : OdDbImage
    {
        public void getVertices(OdGePoint3dArray vertices)
        {
            throw NotRead("IMAGE");
        }
    }

    public class OdDbHatch : OdDbEntity
    {
        [Flags]
        public enum HatchLoopType
        {
            kDefault = 0,
            kExternal = 1,
            kPolyline = 2,
            kDerived = 4,
            kTextbox = 8,
            kOutermost = 0x10
        }

        public int numLoops()
        {
            throw NotRead("HATCH");
        }

        public int loopTypeAt(int loopIndex)
        {
            throw NotRead("HATCH");
        }

        public void getLoopAt(int loopIndex, OdGePoint2dArray vertices, OdGeDoubleArray bulges)
        {
            throw NotRead("HATCH");
        }

        public void getLoopAt(int loopIndex, EdgeArray edges)
        {
            throw NotRead("HATCH");
        }
    }

    public class OdDbDimension : OdDbEntity
    {
        public OdDbObjectId dimBlockId()
        {
            throw NotRead("DIMENSION");
        }
    }

    public class OdDbMLeader : OdDbEntity
    {
    }

    public class OdDbViewport : OdDbEntity
    {
    }
}

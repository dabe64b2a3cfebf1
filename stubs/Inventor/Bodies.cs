// Stand-in for the Inventor API's solid bodies: a body's cached facets (a flat x, y, z coordinate
// array, normals and 1-based triangle indices, kept per facet tolerance) and the boundary
// representation types 008 reads (vertices, edges and their curves, face shells, faces and their
// surfaces, edge loops). Only what 008 calls; each holds what the host puts into it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Inventor
{
    public enum CurveTypeEnum
    {
        kLineCurve,
        kLineSegmentCurve,
        kCircleCurve,
        kCircularArcCurve,
        kEllipseFullCurve,
        kEllipticalArcCurve
    }

    public enum SurfaceTypeEnum
    {
        kPlaneSurface,
        kCylinderSurface
    }

    public class SurfaceBody
    {
        private readonly double mTolerance;
        private readonly double[] mCoordinates;
        private readonly double[] mNormals;
        private readonly int[] mIndices;
        private readonly int mErrorCode;

        /// <summary>A body whose facets the host has cached at the given tolerance.</summary>
        public SurfaceBody(double tolerance, double[] vertexCoordinates, double[] normals, int[] oneBasedIndices)
        {
            mTolerance = tolerance;
            mCoordinates = vertexCoordinates;
            mNormals = normals;
            mIndices = oneBasedIndices;
        }

        /// <summary>A body the host fails to read: each read of its facets fails with this HRESULT, as a failed COM call does.</summary>
        public SurfaceBody(int errorCode)
        {
            mErrorCode = errorCode;
        }

        public List<Vertex> Vertices { get; } = new List<Vertex>();

        public List<Edge> Edges { get; } = new List<Edge>();

        public List<FaceShell> FaceShells { get; } = new List<FaceShell>();

        public void GetExistingFacetTolerances(out int toleranceCount, out double[] tolerances)
        {
            CheckReadable();
            tolerances = mCoordinates == null ? new double[0] : new[] { mTolerance };
            toleranceCount = tolerances.Length;
        }

        public void GetExistingFacets(double tolerance, out int vertexCount, out int facetCount, out double[] vertexCoordinates, out double[] normalVectors, out int[] vertexIndices)
        {
            CheckReadable();
            if (mCoordinates == null || tolerance != mTolerance)
            {
                throw new COMException("No facets are cached at this tolerance", unchecked((int)0x80004005));
            }
            vertexCount = mCoordinates.Length / 3;
            facetCount = mIndices.Length / 3;
            vertexCoordinates = (double[])mCoordinates.Clone();
            normalVectors = (double[])mNormals.Clone();
            vertexIndices = (int[])mIndices.Clone();
        }

        /// <summary>A copy of the body's facets moved by a placement, as an occurrence shows it in its assembly.</summary>
        internal SurfaceBody Transformed(Matrix matrix)
        {
            if (mCoordinates == null || matrix == null)
            {
                return this;
            }
            var coordinates = (double[])mCoordinates.Clone();
            var normals = (double[])mNormals.Clone();
            for (int i = 0; i + 2 < coordinates.Length; i += 3)
            {
                matrix.Transform(coordinates, i, true);
            }
            for (int i = 0; i + 2 < normals.Length; i += 3)
            {
                matrix.Transform(normals, i, false);
            }
            return new SurfaceBody(mTolerance, coordinates, normals, mIndices);
        }

        private void CheckReadable()
        {
            if (mErrorCode != 0)
            {
                throw new COMException("The body can't be read", mErrorCode);
            }
        }
    }

    public class Point
    {
        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    public class Vector : Point
    {
        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    public class Vertex
    {
        public Point Point { get; set; }
    }

    public class Edge
    {
        public CurveTypeEnum GeometryType { get; set; }

        /// <summary>The curve: a Circle, Arc3d, EllipseFull or EllipticalArc; null for a line.</summary>
        public object Geometry { get; set; }

        public Vertex StartVertex { get; set; }

        public Vertex StopVertex { get; set; }
    }

    public class Circle
    {
        public Point Center { get; set; }

        public Vector Normal { get; set; }

        public double Radius { get; set; }
    }

    public class Arc3d : Circle
    {
    }

    public class EllipseFull
    {
        public Point Center { get; set; }

        public Vector MajorAxisVector { get; set; }

        public Vector Normal { get; set; }

        public double MinorMajorRatio { get; set; }
    }

    public class EllipticalArc
    {
        public Point Center { get; set; }

        public Vector MajorAxis { get; set; }

        public Vector MinorAxis { get; set; }

        public double MajorRadius { get; set; }

        public double MinorRadius { get; set; }
    }

    public class FaceShell
    {
        public List<Face> Faces { get; } = new List<Face>();
    }

    public class Face
    {
        public SurfaceTypeEnum SurfaceType { get; set; }

        /// <summary>The surface: a Plane or a Cylinder.</summary>
        public object Geometry { get; set; }

        public bool IsParamReversed { get; set; }

        public List<EdgeLoop> EdgeLoops { get; } = new List<EdgeLoop>();
    }

    public class EdgeLoop
    {
        public bool IsOuterEdgeLoop { get; set; }

        public List<EdgeUse> EdgeUses { get; } = new List<EdgeUse>();
    }

    public class EdgeUse
    {
        public Edge Edge { get; set; }

        public bool IsOpposedToEdge { get; set; }
    }

    public class Plane
    {
        public Point RootPoint { get; set; }

        public Vector Normal { get; set; }
    }

    public class Cylinder
    {
        public Point BasePoint { get; set; }

        public Vector AxisVector { get; set; }

        public double Radius { get; set; }
    }
}

// Stand-in for the DWG library's core namespace (Teigha.Core): memory transactions, the module
// linker, result codes and the geometry value types (points, vectors, matrices, 2D curves) that
// OpenDWGImport calls. Only those members are here.
using System;
using System.Collections.Generic;

namespace Teigha.Core
{
    /// <summary>
    /// Imitates the DWG library's core types: result codes, an error type, a module linker that
    /// only records module names, a memory manager, and the geometry value types. The memory
    /// manager is one shared instance whose transactions form a stack, so they must be stopped in
    /// reverse order of starting or an OdError is thrown, and StopAll empties the stack. Matrices
    /// are 4x4 arrays that start as the identity. Internal helpers compose them, translate, scale,
    /// rotate about Z, and build an object coordinate system from an extrusion normal.
    /// </summary>
    public enum OdResult
    {
        eOk = 0,
        eNotApplicable = 1,
        eInvalidInput = 2,
        eDegenerateGeometry = 3
    }

    /// <summary>The error the library throws when it cannot do what it was asked.</summary>
    public class OdError : Exception
    {
        public OdError(string message) : base(message)
        {
        }
    }

    public class OdRxObject
    {
    }

    /// <summary>Run-time class description; its text is the DXF class name.</summary>
    public class OdRxClass
    {
        private readonly string mName;

        public OdRxClass(string name)
        {
            mName = name;
        }

        public override string ToString()
        {
            return mName;
        }
    }

    public class OdRxObjectPtrArray : List<OdRxObject>
    {
    }

    public class OdRxDynamicLinker
    {
        private readonly HashSet<string> mModules = new HashSet<string>();

        /// <summary>No modules ship with this stand-in; the name is only recorded.</summary>
        public OdRxObject loadModule(string moduleName)
        {
            mModules.Add(moduleName);
            return null;
        }
    }

    public static class Globals
    {
        private static readonly OdRxDynamicLinker sLinker = new OdRxDynamicLinker();

        public static OdRxDynamicLinker odrxDynamicLinker()
        {
            return sLinker;
        }
    }

    public static class Helpers
    {
        /// <summary>
        /// The body is empty in this stub, whereas the library's odUninit shuts the library down
        /// after use.
        /// </summary>
        public static void odUninit()
        {
        }
    }

    public class MemoryTransaction
    {
    }

    /// <summary>
    /// Keeps the open transactions in a stack; objects are garbage collected, so a transaction only
    /// marks a scope.
    /// </summary>
    public class MemoryManager
    {
        private static readonly MemoryManager sInstance = new MemoryManager();
        private readonly Stack<MemoryTransaction> mTransactions = new Stack<MemoryTransaction>();

        public static MemoryManager GetMemoryManager()
        {
            return sInstance;
        }

        public MemoryTransaction StartTransaction()
        {
            MemoryTransaction transaction = new MemoryTransaction();
            lock (mTransactions)
            {
                mTransactions.Push(transaction);
            }
            return transaction;
        }

        public void StopTransaction(MemoryTransaction transaction)
        {
            lock (mTransactions)
            {
                if (mTransactions.Count == 0 || mTransactions.Peek() != transaction)
                {
                    throw new OdError("Transactions must be stopped in reverse order of starting");
                }
                mTransactions.Pop();
            }
        }

        public void StopAll()
        {
            lock (mTransactions)
            {
                mTransactions.Clear();
            }
        }
    }

    public static class OdGe
    {
        public enum EntityId
        {
            kEntity2d,
            kLineSeg2d,
            kCircArc2d,
            kEllipArc2d,
            kNurbCurve2d
        }
    }

    public class OdGePoint2d
    {
        public double x;
        public double y;

        public OdGePoint2d()
        {
        }

        public OdGePoint2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class OdGePoint3d
    {
        public double x;
        public double y;
        public double z;

        public OdGePoint3d()
        {
        }

        public OdGePoint3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal void Set(double[] xyz)
        {
            x = xyz[0];
            y = xyz[1];
            z = xyz[2];
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0},{1},{2})", x, y, z);
        }
    }

    public class OdGeVector3d
    {
        public double x;
        public double y;
        public double z;

        public OdGeVector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class OdGePoint2dArray : List<OdGePoint2d>
    {
    }

    public class OdGePoint3dArray : List<OdGePoint3d>
    {
    }

    public class OdGeDoubleArray : List<double>
    {
    }

    public class OdGeExtents3d
    {
        internal OdGePoint3d mMin = new OdGePoint3d();
        internal OdGePoint3d mMax = new OdGePoint3d();

        public OdGePoint3d minPoint()
        {
            return mMin;
        }

        public OdGePoint3d maxPoint()
        {
            return mMax;
        }
    }

    public class OdGeInterval
    {
        internal double mLower;
        internal double mUpper;

        public void getBounds(out double lower, out double upper)
        {
            lower = mLower;
            upper = mUpper;
        }
    }

    /// <summary>A 2D curve of a hatch boundary.</summary>
    public abstract class OdGeCurve2d
    {
        public abstract OdGe.EntityId type();

        public abstract void getInterval(OdGeInterval interval);

        public abstract OdGePoint2d evalPoint(double param);
    }

    public class EdgeArray : List<OdGeCurve2d>
    {
    }

    /// <summary>
    /// A 4x4 transform acting on column vectors: the first three columns are the X, Y and Z axes of
    /// the coordinate system it maps to, the fourth its origin.
    /// </summary>
    public class OdGeMatrix3d
    {
        public static readonly OdGeMatrix3d kIdentity = new OdGeMatrix3d();

        internal readonly double[,] m = new double[4, 4];

        public OdGeMatrix3d()
        {
            for (int i = 0; i < 4; i++)
            {
                m[i, i] = 1.0;
            }
        }

        public bool isEqualTo(OdGeMatrix3d other)
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (Math.Abs(m[i, j] - other.m[i, j]) > 1.0e-10)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public OdGeVector3d getCsXAxis()
        {
            return new OdGeVector3d(m[0, 0], m[1, 0], m[2, 0]);
        }

        public OdGeVector3d getCsYAxis()
        {
            return new OdGeVector3d(m[0, 1], m[1, 1], m[2, 1]);
        }

        public OdGeVector3d getCsZAxis()
        {
            return new OdGeVector3d(m[0, 2], m[1, 2], m[2, 2]);
        }

        public OdGePoint3d getCsOrigin()
        {
            return new OdGePoint3d(m[0, 3], m[1, 3], m[2, 3]);
        }

        internal static OdGeMatrix3d Multiply(OdGeMatrix3d a, OdGeMatrix3d b)
        {
            OdGeMatrix3d result = new OdGeMatrix3d();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a.m[i, k] * b.m[k, j];
                    }
                    result.m[i, j] = sum;
                }
            }
            return result;
        }

        internal static OdGeMatrix3d Translation(double x, double y, double z)
        {
            OdGeMatrix3d result = new OdGeMatrix3d();
            result.m[0, 3] = x;
            result.m[1, 3] = y;
            result.m[2, 3] = z;
            return result;
        }

        internal static OdGeMatrix3d Scaling(double x, double y, double z)
        {
            OdGeMatrix3d result = new OdGeMatrix3d();
            result.m[0, 0] = x;
            result.m[1, 1] = y;
            result.m[2, 2] = z;
            return result;
        }

        internal static OdGeMatrix3d RotationZ(double angle)
        {
            OdGeMatrix3d result = new OdGeMatrix3d();
            result.m[0, 0] = Math.Cos(angle);
            result.m[0, 1] = -Math.Sin(angle);
            result.m[1, 0] = Math.Sin(angle);
            result.m[1, 1] = Math.Cos(angle);
            return result;
        }

        /// <summary>
        /// The object coordinate system of an extrusion direction, by the drawing format's arbitrary
        /// axis rule: X is (0,1,0) x N when N lies within 1/64 of the Z axis, else (0,0,1) x N.
        /// </summary>
        internal static OdGeMatrix3d ObjectCoordinateSystem(double[] normal)
        {
            double length = Math.Sqrt(normal[0] * normal[0] + normal[1] * normal[1] + normal[2] * normal[2]);
            if (length == 0.0)
            {
                return new OdGeMatrix3d();
            }
            double[] n = { normal[0] / length, normal[1] / length, normal[2] / length };
            double[] ax = Math.Abs(n[0]) < 1.0 / 64.0 && Math.Abs(n[1]) < 1.0 / 64.0
                ? Cross(new double[] { 0, 1, 0 }, n)
                : Cross(new double[] { 0, 0, 1 }, n);
            Normalize(ax);
            double[] ay = Cross(n, ax);
            Normalize(ay);

            OdGeMatrix3d result = new OdGeMatrix3d();
            for (int i = 0; i < 3; i++)
            {
                result.m[i, 0] = ax[i];
                result.m[i, 1] = ay[i];
                result.m[i, 2] = n[i];
            }
            return result;
        }

        internal double[] TransformPoint(double[] p)
        {
            double[] result = new double[3];
            for (int i = 0; i < 3; i++)
            {
                result[i] = m[i, 0] * p[0] + m[i, 1] * p[1] + m[i, 2] * p[2] + m[i, 3];
            }
            return result;
        }

        private static double[] Cross(double[] a, double[] b)
        {
            return new double[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }

        private static void Normalize(double[] v)
        {
            double length = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
            for (int i = 0; i < 3; i++)
            {
                v[i] /= length;
            }
        }
    }
}

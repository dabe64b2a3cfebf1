// Stand-in for Bentley's geometry library (Bentley.GeometryNET and Bentley.GeometryNET.Common): the
// value types, geometry interfaces and primitive classes that IModelImport tests for and reads. Only
// the i-model library hands out geometry, and it can't open files here, so the primitives are
// declarations with no implementation of their own.
using System.Collections.Generic;
using Bentley.GeometryNET.Common;

namespace Bentley.GeometryNET.Common
{
    public interface IGeometry
    {
    }

    public interface IAggregate : IGeometry
    {
    }

    public interface IGroup : IAggregate
    {
        IEnumerable<IGeometry> Members();
    }

    public interface ICurve : IGeometry
    {
        bool IsClosed();
    }

    public interface IPrimitiveCurve : ICurve
    {
    }

    public interface ICurveChain : ICurve
    {
        IEnumerable<IPrimitiveCurve> Curves();
    }

    public interface ICurveGroup : IAggregate
    {
        IEnumerable<ICurve> Curves();
    }

    public interface IPoint : IGeometry
    {
    }

    public interface IPointGroup : IAggregate
    {
        IEnumerable<IPoint> Members();
    }

    public interface ISolid : IGeometry
    {
    }

    public interface ISolidGroup : IAggregate
    {
        IEnumerable<ISolid> Solids();
    }

    public interface ISurface : IGeometry
    {
    }

    public interface ISurfaceGroup : IAggregate
    {
        IEnumerable<ISurface> Surfaces();
    }

    /// <summary>A local frame: origin and axes of a primitive.</summary>
    public interface IPlacement
    {
        void GetNormalizedFrame(out DTransform3d frame);
    }
}

namespace Bentley.GeometryNET
{
    public struct DPoint3d
    {
        public double X;
        public double Y;
        public double Z;
    }

    public struct DVector3d
    {
        public double X;
        public double Y;
        public double Z;
    }

    public struct DTransform3d
    {
        public DVector3d ColumnX;
        public DVector3d ColumnY;
        public DVector3d ColumnZ;
        public DPoint3d Translation;
    }

    public struct Angle
    {
        public double Radians;

        public double Degrees
        {
            get { return Radians * 180.0 / System.Math.PI; }
        }
    }

    public abstract class IndexedMesh : IGeometry
    {
        public abstract IEnumerable<DVector3d> Colors();

        public abstract IEnumerable<DPoint3d> Coords();

        public abstract IEnumerable<int> CoordIndexs();
    }

    public abstract class SurfacePatch : ISurface
    {
        public abstract ICurveChain GetExteriorLoop();

        public abstract IEnumerable<ICurveChain> HoleLoops();
    }

    public abstract class SurfaceBySweptCurve : ISurface
    {
        public abstract ICurve GetBaseGeometry();

        public abstract ICurve GetRailCurve();
    }

    public abstract class BsplineSurface : ISurface
    {
        public abstract IEnumerable<DPoint3d> ControlPoints();

        public abstract int GetWeightCount();

        public abstract IEnumerable<double> Weights();

        public abstract int GetNumUControlPoint();

        public abstract int GetNumVControlPoint();

        public abstract bool GetClosedU();

        public abstract bool GetClosedV();

        public abstract int GetOrderU();

        public abstract int GetOrderV();

        public abstract IEnumerable<double> KnotUs();

        public abstract IEnumerable<double> KnotVs();
    }

    public abstract class Block : ISolid
    {
        public abstract void GetBlock(out IPlacement placement, out DPoint3d cornerA, out DPoint3d cornerB, out bool capped);
    }

    public abstract class CircularCylinder : ISolid
    {
        public abstract void GetCircularCylinder(out IPlacement placement, out double height, out double radius, out bool capped);
    }

    public abstract class CircularCone : ISolid
    {
        public abstract void GetCircularCone(out IPlacement placement, out double height, out double radiusA, out double radiusB, out bool capped);
    }

    public abstract class SkewedCone : ISolid
    {
        public abstract void GetSkewedCone(out IPlacement placement, out DPoint3d centerB, out double radiusA, out double radiusB, out bool capped);
    }

    public abstract class Sphere : ISolid
    {
        public abstract void GetSphere(out IPlacement placement, out double radius);
    }

    public abstract class TorusPipe : ISolid
    {
        public abstract void GetTorusPipe(out IPlacement placement, out double radiusA, out double radiusB, out Angle startAngle, out Angle sweepAngle, out bool capped);
    }

    public abstract class ShelledSolid : ISolid
    {
    }

    public abstract class SolidByRuledSweep : ISolid
    {
    }

    public abstract class SolidBySweptSurface : ISolid
    {
    }

    public abstract class CurveChain : ICurveChain
    {
        public abstract IEnumerable<IPrimitiveCurve> Curves();

        public abstract bool IsClosed();
    }

    public abstract class LineSegment : IPrimitiveCurve
    {
        public abstract void GetLineSegment(out DPoint3d pointA, out DPoint3d pointB);

        public abstract bool IsClosed();
    }

    public abstract class LineString : IPrimitiveCurve
    {
        public abstract IEnumerable<DPoint3d> Points();

        public abstract int GetPointCount();

        public abstract bool TryGetPoint(int index, out DPoint3d point);

        public abstract bool IsClosed();
    }

    public abstract class CircularArc : IPrimitiveCurve
    {
        public abstract void GetCircularArc(out IPlacement placement, out double radius, out Angle startAngle, out Angle sweepAngle);

        public abstract bool IsClosed();
    }

    public abstract class EllipticArc : IPrimitiveCurve
    {
        public abstract void GetEllipticArc(out IPlacement placement, out double radiusA, out double radiusB, out Angle startAngle, out Angle sweepAngle);

        public abstract bool IsClosed();
    }

    public abstract class BsplineCurve : IPrimitiveCurve
    {
        public abstract bool GetClosed();

        public abstract int GetOrder();

        public abstract IEnumerable<DPoint3d> ControlPoints();

        public abstract IEnumerable<double> Knots();

        public abstract IEnumerable<double> Weights();

        public abstract bool IsClosed();
    }
}

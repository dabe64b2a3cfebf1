/*
 * Builds the read-only mesh pieces used for geometry: vertices that carry a position and a normal,
 * triangles of three such vertices, and a growable collection of triangles. The static Geometry
 * factory is the only way to make them, since the concrete classes are private. Callers make
 * vertices, join them into triangles with GetTriangle, and Add those to a collection from
 * GetTriangleCollection. Values are stored as given, with no normalising or checking.
 */
using System.Collections;
using System.Collections.Generic;

namespace StrumxGeometry.Interfaces
{
    /// <summary>A point with its normal.</summary>
    public interface IReadOnlyCoordinate3D
    {
        float X { get; }
        float Y { get; }
        float Z { get; }
        float NormalX { get; }
        float NormalY { get; }
        float NormalZ { get; }
    }

    public interface ITriangle<out T> where T : IReadOnlyCoordinate3D
    {
        T P1 { get; }
        T P2 { get; }
        T P3 { get; }
    }
}

namespace StrumxGeometry.Collections.Interfaces
{
    using StrumxGeometry.Interfaces;

    /// <summary>
    /// T is covariant, so a collection of a more specific vertex type can be read as a collection
    /// of IReadOnlyCoordinate3D.
    /// </summary>
    public interface IReadOnlyTriangleCollection<out T> : IReadOnlyCollection<ITriangle<T>> where T : IReadOnlyCoordinate3D
    {
    }

    public interface ITriangleCollection<T> : IReadOnlyTriangleCollection<T> where T : IReadOnlyCoordinate3D
    {
        void Add(ITriangle<T> triangle);
    }
}

namespace StrumxGeometry.Factories
{
    using StrumxGeometry.Collections.Interfaces;
    using StrumxGeometry.Interfaces;

    /// <summary>
    /// Makes the geometry objects: vertices, triangles and triangle collections.
    /// </summary>
    public static class Geometry
    {
        public static ITriangleCollection<T> GetTriangleCollection<T>() where T : IReadOnlyCoordinate3D
        {
            return new TriangleCollection<T>();
        }

        public static IReadOnlyCoordinate3D GetReadOnlyVertex3D(float x, float y, float z, float normalX, float normalY, float normalZ)
        {
            return new Vertex3D(x, y, z, normalX, normalY, normalZ);
        }

        /// <summary>
        /// The three points are kept in the order given; nothing checks that they are distinct or
        /// not in line.
        /// </summary>
        public static ITriangle<T> GetTriangle<T>(T p1, T p2, T p3) where T : IReadOnlyCoordinate3D
        {
            return new Triangle<T>(p1, p2, p3);
        }

        private sealed class Vertex3D : IReadOnlyCoordinate3D
        {
            public Vertex3D(float x, float y, float z, float normalX, float normalY, float normalZ)
            {
                X = x;
                Y = y;
                Z = z;
                NormalX = normalX;
                NormalY = normalY;
                NormalZ = normalZ;
            }

            public float X { get; }
            public float Y { get; }
            public float Z { get; }
            public float NormalX { get; }
            public float NormalY { get; }
            public float NormalZ { get; }
        }

        private sealed class Triangle<T> : ITriangle<T> where T : IReadOnlyCoordinate3D
        {
            public Triangle(T p1, T p2, T p3)
            {
                P1 = p1;
                P2 = p2;
                P3 = p3;
            }

            public T P1 { get; }
            public T P2 { get; }
            public T P3 { get; }
        }

        private sealed class TriangleCollection<T> : ITriangleCollection<T> where T : IReadOnlyCoordinate3D
        {
            /// <summary>
            /// Count and enumeration give the triangles in the order they were added, duplicates
            /// included; adding while enumerating makes the List enumerator throw.
            /// </summary>
            private readonly List<ITriangle<T>> mTriangles = new List<ITriangle<T>>();

            public int Count => mTriangles.Count;

            /// <summary>
            /// A null triangle is stored like any other, since List accepts null.
            /// </summary>
            public void Add(ITriangle<T> triangle) => mTriangles.Add(triangle);

            public IEnumerator<ITriangle<T>> GetEnumerator() => mTriangles.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}

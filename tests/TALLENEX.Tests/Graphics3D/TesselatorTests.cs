using System;
using System.Collections.Generic;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    public class TesselatorTests
    {
        private static double TriangleArea(Vector3 a, Vector3 b, Vector3 c)
        {
            return ((b - a) * (c - a)).Length() / 2;
        }

        [Fact]
        public void SquareWithAHoleIsCoveredByTriangles()
        {
            List<Vector3> vertices = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 4, 0), new Vector3(0, 4, 0),
                new Vector3(1, 1, 0), new Vector3(1, 3, 0), new Vector3(3, 3, 0), new Vector3(3, 1, 0),
            };
            List<List<int>> contours = new List<List<int>> { new List<int> { 0, 1, 2, 3 }, new List<int> { 4, 5, 6, 7 } };
            List<int> triangles = new List<int>();

            using (GLTesselator tesselator = new GLTesselator())
            {
                tesselator.TriangulateFace(vertices, contours, triangles);
            }

            Assert.Equal(0, triangles.Count % 3);
            double area = 0;
            for (int i = 0; i < triangles.Count; i += 3)
                area += TriangleArea(vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]]);
            Assert.Equal(16 - 4, area, 6);
        }
    }
}

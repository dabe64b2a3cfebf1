using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    public class OctreeTests
    {
        private class Item : IOctreeItem
        {
            public Item(string name, Vector3 min, Vector3 max)
            {
                Name = name;
                BoundingBox = new Box(min, max);
            }

            public string Name { get; }
            public Box BoundingBox { get; }
            public int OctreeCounter { get; set; }
        }

        [Fact]
        public void VisibleItemsAreThoseInsideTheViewOnceEach()
        {
            // Two items per node at most, so the tree splits; "middle" straddles the centre and so
            // sits in several children.
            Octree<Item> octree = new Octree<Item>(Vector3.Zero, 100, 4, 2);
            List<Item> items = new List<Item>
            {
                new Item("middle", new Vector3(-1, -1, -1), new Vector3(1, 1, 1)),
                new Item("near", new Vector3(2, 2, -1), new Vector3(3, 3, 1)),
                new Item("edge", new Vector3(9, 9, -1), new Vector3(12, 12, 1)),
                new Item("far", new Vector3(30, 30, -1), new Vector3(31, 31, 1)),
                new Item("below", new Vector3(-40, -40, -1), new Vector3(-39, -39, 1)),
            };
            foreach (Item item in items)
                octree.Add(item);

            // An orthographic view of x and y from -10 to 10, z from -1 to 1.
            Camera camera = new GLCamera();
            Frustum frustum = new Frustum(camera.BuildProjectionMatrixOrtho2D(-10, 10, -10, 10));

            List<string> visible = octree.GetVisibleItems(frustum).Select(item => item.Name).OrderBy(name => name).ToList();
            Assert.Equal(new[] { "edge", "middle", "near" }, visible);

            // A second query finds the same items again.
            Assert.Equal(3, octree.GetVisibleItems(frustum).Count);
        }
    }
}

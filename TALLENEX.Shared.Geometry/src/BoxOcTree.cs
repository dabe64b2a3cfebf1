/*
 * Sorts items tagged with bounding boxes into an octree whose nodes halve their box at its centre
 * along each axis. A node is a leaf while mChildren is null. Add stores an item in a leaf, or
 * hands it to every octant its box reaches, creating octant nodes only when needed.
 * RecursiveSubdivide does nothing on a node without children, so the root is subdivided first. It
 * then splits crowded children until too many items straddle octant borders or the depth limit is
 * hit, and it empties each node it splits. The two leaf finders gather the leaves' item lists; an
 * item spanning several octants appears in each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.Geometry
{
    public class BoxOcTree<T> where T : class
    {
        /// <summary>
        /// Null in a leaf. Subdivide sets a 2×2×2 array whose slots stay null until an item reaches
        /// that octant.
        /// </summary>
        BoxOcTree<T>[, ,] mChildren;
        Box mBox;
        List<KeyValuePair<T, Box>> mItems = new List<KeyValuePair<T, Box>>();

        public BoxOcTree(Box box)
        {
            this.mBox = box;
        }

        public Box Box
        {
            get { return this.mBox; }
        }

        public List<KeyValuePair<T, Box>> Items
        {
            get { return mItems; }
        }

        public BoxOcTree<T>[, ,] Children
        {
            get { return this.mChildren; }
        }

        public void Add(KeyValuePair<T, Box> item)
        {
            if (mChildren == null)
            {
                mItems.Add(item);
            }
            else AddToChildren(item);
        }

        private Int32 AddToChildren(KeyValuePair<T, Box> item)
        {
            Int32 numChildrenAdded = 0;
            for (Int32 z = 0; z < mChildren.GetLength(2); ++z)
            {
                for (Int32 y = 0; y < mChildren.GetLength(1); ++y)
                {
                    for (Int32 x = 0; x < mChildren.GetLength(0); ++x)
                    {
                        // On each axis, index 0 picks the lower half (min to centre) and 1 the
                        // upper half (centre to max); for X from 0 to 10, x = 1 gives 5 to 10.
                        double minX = x == 0 ? mBox.MinPoint.X : mBox.Centre.X;
                        double minY = y == 0 ? mBox.MinPoint.Y : mBox.Centre.Y;
                        double minZ = z == 0 ? mBox.MinPoint.Z : mBox.Centre.Z;
                        double maxX = x == 0 ? mBox.Centre.X : mBox.MaxPoint.X;
                        double maxY = y == 0 ? mBox.Centre.Y : mBox.MaxPoint.Y;
                        double maxZ = z == 0 ? mBox.Centre.Z : mBox.MaxPoint.Z;
                        Box box = new Box(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
                        // An item goes to an octant when inside it (inclusive) or overlapping it
                        // (strict). One that only touches an octant's face from outside is not
                        // added there, and one outside the node's box reaches no child.
                        bool contains = box.Contains(item.Value);
                        if (contains || box.Intersects(item.Value))
                        {
                            if (mChildren[x, y, z] == null)
                            {
                                mChildren[x, y, z] = new BoxOcTree<T>(new Box(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ)));
                            }
                            mChildren[x, y, z].Add(item);
                            // Only octants that take the item without wholly holding it are
                            // counted, so an item inside one octant returns 0 and one straddling
                            // three returns 3.
                            if (!contains) ++numChildrenAdded;
                        }
                    }
                }
            }
            return numChildrenAdded;
        }

        public int Subdivide()
        {
            int c = 0;
            // Replaces any earlier children. Items are copied down but stay in mItems until
            // RecursiveSubdivide clears them; the result counts the items that straddle at least
            // one octant border.
            mChildren = new BoxOcTree<T>[2, 2, 2];
            foreach (KeyValuePair<T, Box> items in mItems)
            {
                if (AddToChildren(items) > 0)
                {
                    ++c;
                }
            }
            return c;
        }

        /// <summary>
        /// Works on the tree argument rather than on this instance.
        /// </summary>
        public void RecursiveSubdivide(int maxOverlapPercentage, BoxOcTree<T> tree, int minItems, int currentDepth, int maxDepth)
        {
            if (tree.Children != null)
            {
                if (currentDepth < maxDepth)
                {
                    // Starting at 0 with maxDepth 2, the root's children and grandchildren can be
                    // split, and the call made on a grandchild stops here.
                    ++currentDepth;
                    BoxOcTree<T>[,,] array = tree.Children;
                    int mArrayLength0 = array.GetUpperBound(0);
                    int mArrayLength1 = array.GetUpperBound(1);
                    int mArrayLength2 = array.GetUpperBound(2);

                    for (int i = array.GetLowerBound(0); i <= mArrayLength0; ++i)
                    {
                        for (int j = array.GetLowerBound(1); j <= mArrayLength1; ++j)
                        {
                            for (int k = array.GetLowerBound(2); k <= mArrayLength2; ++k)
                            {
                                BoxOcTree<T> currentChild = array[i, j, k];
                                if (currentChild != null && currentChild.Items.Count > minItems)
                                {
                                    int numChildrenAdded = currentChild.Subdivide();
                                    // Taken before the Clear below, while Items still holds every
                                    // item; 5 straddlers among 20 items give 25%.
                                    double percentageOverlap = (double)numChildrenAdded / (double)currentChild.Items.Count * 100.0;
                                    // A split with too much overlap is kept but not refined; its
                                    // new children stay leaves.
                                    if (!(percentageOverlap > maxOverlapPercentage))
                                    {
                                        // recursively subdivide
                                        RecursiveSubdivide(maxOverlapPercentage, currentChild, minItems, currentDepth, maxDepth);
                                    }
                                    // Runs whether or not recursion happened, because after
                                    // Subdivide the items already sit in the children, and the
                                    // leaf finders skip any node that has children.
                                    currentChild.Items.Clear();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each leaf's own Items list, not a copy, with x outermost in the walk. The starting
        /// node is never added even when it is a leaf, and null octant slots are skipped.
        /// </summary>
        public void RecursiveLeafNodeFind(List<List<KeyValuePair<T, Box>>> list, BoxOcTree<T> tree)
        {
            if (tree.Children != null)
            {
                BoxOcTree<T>[,,] array = tree.Children;
                int mArrayLength0 = array.GetUpperBound(0);
                int mArrayLength1 = array.GetUpperBound(1);
                int mArrayLength2 = array.GetUpperBound(2);
                for (int i = array.GetLowerBound(0); i <= mArrayLength0; ++i)
                {
                    for (int j = array.GetLowerBound(1); j <= mArrayLength1; ++j)
                    {
                        for (int k = array.GetLowerBound(2); k <= mArrayLength2; ++k)
                        {
                            BoxOcTree<T> currentChild = array[i, j, k];
                            if (currentChild != null)
                            {
                                if (currentChild.Children == null)
                                {
                                    // leaf node (last node in the tree which has no children)
                                    list.Add(currentChild.Items);
                                }
                                else
                                {
                                    // recursively find leaf node
                                    RecursiveLeafNodeFind(list, currentChild);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same walk, but keeps only leaves holding two or more items.
        /// </summary>
        public void RecursiveLeafMultiNodeFind(List<List<KeyValuePair<T, Box>>> list, BoxOcTree<T> tree)
        {
            if (tree.Children != null)
            {
                BoxOcTree<T>[,,] array = tree.Children;
                int mArrayLength0 = array.GetUpperBound(0);
                int mArrayLength1 = array.GetUpperBound(1);
                int mArrayLength2 = array.GetUpperBound(2);
                for (int i = array.GetLowerBound(0); i <= mArrayLength0; ++i)
                {
                    for (int j = array.GetLowerBound(1); j <= mArrayLength1; ++j)
                    {
                        for (int k = array.GetLowerBound(2); k <= mArrayLength2; ++k)
                        {
                            BoxOcTree<T> currentChild = array[i, j, k];
                            if (currentChild != null)
                            {
                                if (currentChild.Children == null)
                                {
                                    // leaf node (last node in the tree which has no children)
                                    if (currentChild.Items.Count > 1)
                                    {
                                        list.Add(currentChild.Items);
                                    }
                                }
                                else
                                {
                                    // recursively find leaf node
                                    RecursiveLeafMultiNodeFind(list, currentChild);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

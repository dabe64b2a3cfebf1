/*
 * Orders vectors by the value the Vector3 % operator gives with a fixed sort axis, smallest first,
 * so collections of Vector3 can be sorted by that value.
 */
using TALLENEX.Shared.Geometry;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
    class DepthSorter : IComparer<Vector3>
    {
        Vector3 mSortAxis;

        public DepthSorter(Vector3 sortAxis)
        {
            mSortAxis = sortAxis;
        }

        public int Compare(Vector3 x, Vector3 y)
        {
            double distanceX = x % mSortAxis;
            double distanceY = y % mSortAxis;
            return distanceX.CompareTo(distanceY);
        }
    }
}

/*
 * Speeds up finding an edge's position in a list by bucketing the edges on the X of their start
 * vertex in steps of 10. The constructor records each edge with its list index, and FindIndex
 * scans only the query edge's bucket, matching by reference. The bucket is recomputed from the
 * edge's current start vertex, so the lookup relies on that X still giving the bucket used at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.SpeedTools
{
    public class EdgeSpeedStore
    {
        private int index;
        private Edge edge;

        public EdgeSpeedStore(Edge edge, int index)
        {
            this.index = index;
            this.edge = edge;
        }

        ~EdgeSpeedStore()
        {
            edge = null;
        }

        public int Index
        {
            get { return index; }
        }

        public Edge Edge
        {
            get { return edge; }
        }
    }

    public sealed class SpeedEdgeSearcher
    {
        Dictionary<int, List<EdgeSpeedStore>> list;

        public SpeedEdgeSearcher(List<Edge> fromlist)
        {
            this.list = new Dictionary<int, List<EdgeSpeedStore>>();
            int c = fromlist.Count();
            for (int i = 0; i < c; i++)
            {
                // The cast binds before the division: X = 25.7 becomes 25, then bucket 2.
                // Truncation toward zero puts X from just above -10 to just below 10 in bucket 0.
                int xBucket = (int)fromlist[i].StartVertex.Position.X / 10;
                if (this.list.ContainsKey(xBucket))
                {
                    this.list[xBucket].Add(new EdgeSpeedStore(fromlist[i], i));
                }
                else
                {
                    this.list.Add(xBucket, new List<EdgeSpeedStore>());
                    this.list[xBucket].Add(new EdgeSpeedStore(fromlist[i], i));
                }
            }
        }

        ~SpeedEdgeSearcher()
        {
            list.Clear();
        }

        public int FindIndex(Edge edge)
        {
            try
            {
                int xBucket = (int)edge.StartVertex.Position.X / 10;
                List<EdgeSpeedStore> ba = this.list[xBucket];
                int count = ba.Count();
                for (int i = 0; i < count; i++)
                {
                    // The object casts force reference identity, so an equal but distinct edge is
                    // not found; an edge listed twice returns its earlier index, since each bucket
                    // keeps list order.
                    if ((object)ba[i].Edge == (object)edge)
                        return ba[i].Index;
                 }
            }
            catch
            {
            }

            // A missing bucket or no identical edge gives -1, which is not the index of any
            // stored edge.
            return -1;
        }
    }


}

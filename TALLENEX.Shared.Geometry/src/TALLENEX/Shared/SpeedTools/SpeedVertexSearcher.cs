/*
 * Maps a vertex to its index in a list by grouping vertices into buckets of X width 10 and
 * scanning only the query's bucket. Matching is by position, so a different vertex object at a
 * stored position is still found.
 */
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.SpeedTools
{
    public sealed class SpeedVertexSearcher
    {
        /// <summary>
        /// Pairs a vertex with its index in the source list.
        /// </summary>
        private class VertexInfo
        { 
            private int index;
            private Vertex vert;

            public VertexInfo(int index, Vertex vertex)
            {
                this.index = index;
                this.vert = vertex;
            }

            ~VertexInfo()
            {
                this.vert = null;
            }

            public int Index
            {
                get { return index; }
            }

            public Vertex Vertex
            {
                get { return vert; }
            }
        }

        Dictionary<int, List<VertexInfo>> list;

        public SpeedVertexSearcher(List<Vertex> fromlist)
        {
            this.list = new Dictionary<int, List<VertexInfo>>();
            int c = fromlist.Count();
            for (int i = 0; i < c; i++)
            {
                // X = 25 gives bucket 2 and X = -5 gives bucket 0, since the cast truncates toward
                // zero; FindIndex must compute the key the same way.
                int xBucket = (int)(fromlist[i].Position.X / 10);
                if (this.list.ContainsKey(xBucket))
                {
                    this.list[xBucket].Add(new VertexInfo(i, fromlist[i]));
                }
                else
                {
                    this.list.Add(xBucket, new List<VertexInfo>());
                    this.list[xBucket].Add(new VertexInfo(i,fromlist[i]));
                }
            }
        }

        public int FindIndex(Vertex find)
        {
            try
            {
                // A bucket that was never filled throws here. The exception is swallowed and the
                // method returns -1, which is never a valid index.
                List<VertexInfo> ba = this.list[(int)(find.Position.X / 10)];
                int count = ba.Count();
                for (int i = 0; i < count; i++)
                {
                    // When several stored vertices share a position, the one earliest in the list
                    // is returned.
                    if (find.Position == ba[i].Vertex.Position)
                        return ba[i].Index;
                }
            }
            catch
            {
            }

            return -1;
        }
    }
}

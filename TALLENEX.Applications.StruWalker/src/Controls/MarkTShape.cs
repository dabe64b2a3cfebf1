using System;
using System.Collections.Generic;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Names the sides of a secondary part's cross-section, as laid on a main part.
    /// </summary>
    public class MarkTShape
    {
        private const double Tolerance = 0.5;

        /// <summary>
        /// Tags each edge of a closed section outline, given in the part's NC section space (y
        /// from 0 to the profile height, z from 0 to the flange width), by the side of the
        /// section it lies on: T1 at z = 0, T2 at y = 0, T3 at z = width and T4 at y = height.
        /// Edge i runs from point i to point i + 1; edges inside the section, and the last point,
        /// are tagged None.
        /// </summary>
        public static List<StruCam.Face> TagFacesToLines(List<Vector3> sectionPoints, DstvFaceMap map)
        {
            var tags = new List<StruCam.Face>();
            for (int i = 0; i < sectionPoints.Count; i++)
            {
                StruCam.Face tag = StruCam.Face.None;
                if (i < sectionPoints.Count - 1)
                {
                    Vector3 a = sectionPoints[i];
                    Vector3 b = sectionPoints[i + 1];
                    if (Math.Abs(a.Z) < Tolerance && Math.Abs(b.Z) < Tolerance)
                    {
                        tag = StruCam.Face.T1;
                    }
                    else if (Math.Abs(a.Y) < Tolerance && Math.Abs(b.Y) < Tolerance)
                    {
                        tag = StruCam.Face.T2;
                    }
                    else if (Math.Abs(a.Z - map.Width) < Tolerance && Math.Abs(b.Z - map.Width) < Tolerance)
                    {
                        tag = StruCam.Face.T3;
                    }
                    else if (Math.Abs(a.Y - map.Height) < Tolerance && Math.Abs(b.Y - map.Height) < Tolerance)
                    {
                        tag = StruCam.Face.T4;
                    }
                }
                tags.Add(tag);
            }
            return tags;
        }
    }
}

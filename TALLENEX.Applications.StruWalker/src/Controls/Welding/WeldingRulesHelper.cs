using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Measures the parts of an assembly for the welding rules.
    /// </summary>
    public class WeldingRulesHelper
    {
        private readonly Assembly mAssembly;

        public WeldingRulesHelper(Assembly assembly)
        {
            mAssembly = assembly;
        }

        /// <summary>
        /// The total length, in millimetres, of the assembly's parts whose GUID attribute is one
        /// of partGuids; a part's length is its longest extent.
        /// </summary>
        public double AssemblyLength(List<string> partGuids)
        {
            double length = 0.0;
            foreach (Entity part in mAssembly.Entities.Where(entity => !(entity is Weld)))
            {
                string guid;
                if (!part.GetAttribute("GUID", out guid) || !partGuids.Contains(guid))
                {
                    continue;
                }
                Box box = part.Body.GetBoundingBox(Matrix4.Identity);
                double longest = System.Math.Max(box.Size.X, System.Math.Max(box.Size.Y, box.Size.Z));
                length += longest / part.ParentModel.ModelScale.X;
            }
            return length;
        }
    }
}

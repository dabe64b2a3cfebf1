using System.Collections.Generic;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Geometry.SolidModel.BooleanableBReps;

namespace TALLENEX.Applications.Cam._3DTools
{
    /// <summary>
    /// Cuts solids out of a solid with the B-rep boolean engine that the program registers with
    /// BRepBooleanOperations; without an engine the subtraction throws.
    /// </summary>
    public static class BREP_Boolean_Subtract
    {
        /// <summary>
        /// Returns a new solid: each lump of the solid less every lump of the cutters.
        /// </summary>
        public static BrepSolid PerformBREPSubtraction(BrepSolid solid, List<BrepSolid> cutters)
        {
            BrepSolid result = new BrepSolid();

            foreach (Lump lump in solid.LumpList)
            {
                Lump remainder = lump;
                foreach (BrepSolid cutter in cutters)
                {
                    foreach (Lump cutterLump in cutter.LumpList)
                    {
                        remainder = BRepBooleanOperations.Difference(remainder, cutterLump);
                    }
                }
                result.AddLump(remainder);
            }

            return result;
        }
    }
}

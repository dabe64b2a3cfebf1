/*
 * Boolean operations on solids: GenerateBooleanableSolid converts an enumerated solid, and union,
 * intersection and difference take and return booleanable solids, so results can be chained;
 * implementations are disposable.
 */
using System;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.Geometry.SolidModel.BRepBooleanInterfaces
{
    public interface IBRepBooleanOperations : IDisposable
    {
        IBooleanableBRepSolid GenerateBooleanableSolid(IEnumeratedBRepSolid solid);
        IBooleanableBRepSolid Union(IBooleanableBRepSolid bSolid1, IBooleanableBRepSolid bSolid2);
        IBooleanableBRepSolid Intersection(IBooleanableBRepSolid bSolid1, IBooleanableBRepSolid bSolid2);
        IBooleanableBRepSolid Difference(IBooleanableBRepSolid bSolid1, IBooleanableBRepSolid bSolid2);
    }
}

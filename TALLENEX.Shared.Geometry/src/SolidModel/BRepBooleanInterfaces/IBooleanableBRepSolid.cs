/*
 * Declares an interface that extends IEnumeratedBRepSolid and adds no members of its own.
 */
namespace TALLENEX.Shared.Geometry.SolidModel.BRepBooleanInterfaces
{
    public interface IBooleanableBRepSolid : IEnumeratedBRepSolid
    {
    }
}

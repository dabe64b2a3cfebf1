/*
 * Implementers produce text from the unit settings an IUnitsProvider supplies.
 */
namespace TALLENEX.Shared.Utility
{
    public interface IUnit
    {
        string ToString(IUnitsProvider unitsProvider);
    }
}

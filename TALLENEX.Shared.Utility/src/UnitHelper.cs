/*
 * Wraps a raw double in the unit struct whose type is passed in, using that struct's conversion
 * from double.
 */
using System;

namespace TALLENEX.Shared.Utility
{
    public static class UnitHelper
    {
        public static IUnit ConvertToUnit(double value, Type unitType)
        {
            // Only the simple type name is matched and the namespace is not checked; for Area the
            // double is taken as square millimeters.
            switch (unitType.Name)
            {
                case "Length":
                    return (Length)value;
                case "Area":
                    return (Area)value;
                case "Volume":
                    return (Volume)value;
                case "Mass":
                    return (Mass)value;
                default:
                    // Any other type name throws ArgumentException naming the type.
                    throw new ArgumentException(string.Format("Unrecognised unit type {0}", unitType));
            }
        }
    }
}

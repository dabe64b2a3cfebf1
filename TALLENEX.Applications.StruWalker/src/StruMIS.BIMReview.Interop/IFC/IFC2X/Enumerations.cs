// IFC2X entities, defined types, selects and enumerations read by the IFC2X converter.
namespace StruMIS.BIMReview.Interop.IFC.IFC2X
{
    /// <summary>
    /// The IfcSIPrefix enumeration.
    /// </summary>
    public enum IfcSIPrefix
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so EXA is 0 and is also what
        /// default(IfcSIPrefix) yields; reordering or inserting members renumbers every later one.
        /// </summary>
        EXA,
        PETA,
        TERA,
        GIGA,
        MEGA,
        KILO,
        HECTO,
        DECA,
        DECI,
        CENTI,
        /// <summary>
        /// Prefixes run from largest to smallest magnitude, so MILLI is 10 and a larger numeric
        /// value means a smaller prefix.
        /// </summary>
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        ATTO
    }

    /// <summary>
    /// The IfcSIUnitName enumeration.
    /// </summary>
    public enum IfcSIUnitName
    {
        /// <summary>
        /// AMPERE is 0, so an unset IfcSIUnitName reads as AMPERE rather than as no unit.
        /// </summary>
        AMPERE,
        BECQUEREL,
        CANDELA,
        COULOMB,
        CUBIC_METRE,
        DEGREE_CELSIUS,
        FARAD,
        GRAM,
        GRAY,
        HENRY,
        HERTZ,
        JOULE,
        KELVIN,
        LUMEN,
        LUX,
        METRE,
        MOLE,
        NEWTON,
        OHM,
        PASCAL,
        RADIAN,
        SECOND,
        SIEMENS,
        SIEVERT,
        SQUARE_METRE,
        STERADIAN,
        TESLA,
        VOLT,
        WATT,
        WEBER
    }

    /// <summary>
    /// The IfcTrimmingPreference enumeration.
    /// </summary>
    public enum IfcTrimmingPreference
    {
        /// <summary>
        /// CARTESIAN is 0 and therefore the default; UNSPECIFIED is 2.
        /// </summary>
        CARTESIAN,
        PARAMETER,
        UNSPECIFIED
    }

    /// <summary>
    /// The IfcUnitEnum enumeration.
    /// </summary>
    public enum IfcUnitEnum
    {
        ABSORBEDDOSEUNIT,
        AMOUNTOFSUBSTANCEUNIT,
        AREAUNIT,
        DOSEEQUIVALENTUNIT,
        ELECTRICCAPACITANCEUNIT,
        ELECTRICCHARGEUNIT,
        ELECTRICCONDUCTANCEUNIT,
        ELECTRICCURRENTUNIT,
        ELECTRICRESISTANCEUNIT,
        ELECTRICVOLTAGEUNIT,
        ENERGYUNIT,
        FORCEUNIT,
        FREQUENCYUNIT,
        ILLUMINANCEUNIT,
        INDUCTANCEUNIT,
        LENGTHUNIT,
        LUMINOUSFLUXUNIT,
        LUMINOUSINTENSITYUNIT,
        MAGNETICFLUXDENSITYUNIT,
        MAGNETICFLUXUNIT,
        MASSUNIT,
        PLANEANGLEUNIT,
        POWERUNIT,
        PRESSUREUNIT,
        RADIOACTIVITYUNIT,
        SOLIDANGLEUNIT,
        THERMODYNAMICTEMPERATUREUNIT,
        TIMEUNIT,
        VOLUMEUNIT,
        /// <summary>
        /// USERDEFINED sits last with value 29, after the alphabetically ordered unit kinds.
        /// </summary>
        USERDEFINED
    }

    /// <summary>
    /// The Logical enumeration.
    /// </summary>
    public enum Logical
    {
        /// <summary>
        /// FALSE is 0, so a default IfcLogical, whose Value is never set, reports FALSE rather than
        /// UNKNOWN.
        /// </summary>
        FALSE,
        TRUE,
        UNKNOWN
    }
}

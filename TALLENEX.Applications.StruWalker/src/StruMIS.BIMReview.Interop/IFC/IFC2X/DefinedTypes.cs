// IFC2X entities, defined types, selects and enumerations read by the IFC2X converter.
namespace StruMIS.BIMReview.Interop.IFC.IFC2X
{
    /// <summary>
    /// The IfcAbsorbedDoseMeasure defined type.
    /// </summary>
    public struct IfcAbsorbedDoseMeasure : IfcDerivedMeasureValue
    {
        public IfcAbsorbedDoseMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcAccelerationMeasure defined type.
    /// </summary>
    public struct IfcAccelerationMeasure : IfcDerivedMeasureValue
    {
        public IfcAccelerationMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcAmountOfSubstanceMeasure defined type.
    /// </summary>
    public struct IfcAmountOfSubstanceMeasure : IfcMeasureValue
    {
        public IfcAmountOfSubstanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcAngularVelocityMeasure defined type.
    /// </summary>
    public struct IfcAngularVelocityMeasure : IfcDerivedMeasureValue
    {
        public IfcAngularVelocityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcAreaMeasure defined type.
    /// </summary>
    public struct IfcAreaMeasure : IfcMeasureValue
    {
        public IfcAreaMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcBoolean defined type.
    /// </summary>
    public struct IfcBoolean : IfcSimpleValue
    {
        public IfcBoolean(bool value) : this() { Value = value; }
        public bool Value { get; set; }
    }

    /// <summary>
    /// The IfcCompoundPlaneAngleMeasure defined type.
    /// </summary>
    public struct IfcCompoundPlaneAngleMeasure : IfcDerivedMeasureValue
    {
        public IfcCompoundPlaneAngleMeasure(int[] value) : this() { Value = value; }
        public int[] Value { get; set; }
    }

    /// <summary>
    /// The IfcContextDependentMeasure defined type.
    /// </summary>
    public struct IfcContextDependentMeasure : IfcMeasureValue
    {
        public IfcContextDependentMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcCountMeasure defined type.
    /// </summary>
    public struct IfcCountMeasure : IfcMeasureValue
    {
        public IfcCountMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcDescriptiveMeasure defined type.
    /// </summary>
    public struct IfcDescriptiveMeasure : IfcMeasureValue
    {
        public IfcDescriptiveMeasure(string value) : this() { Value = value; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The IfcDoseEquivalentMeasure defined type.
    /// </summary>
    public struct IfcDoseEquivalentMeasure : IfcDerivedMeasureValue
    {
        public IfcDoseEquivalentMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcDynamicViscosityMeasure defined type.
    /// </summary>
    public struct IfcDynamicViscosityMeasure : IfcDerivedMeasureValue
    {
        public IfcDynamicViscosityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcElectricCapacitanceMeasure defined type.
    /// </summary>
    public struct IfcElectricCapacitanceMeasure : IfcDerivedMeasureValue
    {
        public IfcElectricCapacitanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcElectricChargeMeasure defined type.
    /// </summary>
    public struct IfcElectricChargeMeasure : IfcDerivedMeasureValue
    {
        public IfcElectricChargeMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcElectricConductanceMeasure defined type.
    /// </summary>
    public struct IfcElectricConductanceMeasure : IfcDerivedMeasureValue
    {
        public IfcElectricConductanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcElectricCurrentMeasure defined type.
    /// </summary>
    public struct IfcElectricCurrentMeasure : IfcMeasureValue
    {
        public IfcElectricCurrentMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcElectricResistanceMeasure defined type.
    /// </summary>
    public struct IfcElectricResistanceMeasure : IfcDerivedMeasureValue
    {
        public IfcElectricResistanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcElectricVoltageMeasure defined type.
    /// </summary>
    public struct IfcElectricVoltageMeasure : IfcDerivedMeasureValue
    {
        public IfcElectricVoltageMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcEnergyMeasure defined type.
    /// </summary>
    public struct IfcEnergyMeasure : IfcDerivedMeasureValue
    {
        public IfcEnergyMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcForceMeasure defined type.
    /// </summary>
    public struct IfcForceMeasure : IfcDerivedMeasureValue
    {
        public IfcForceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcFrequencyMeasure defined type.
    /// </summary>
    public struct IfcFrequencyMeasure : IfcDerivedMeasureValue
    {
        public IfcFrequencyMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcGloballyUniqueId defined type.
    /// </summary>
    public struct IfcGloballyUniqueId
    {
        public IfcGloballyUniqueId(string value) : this() { Value = value; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The IfcHeatFluxDensityMeasure defined type.
    /// </summary>
    public struct IfcHeatFluxDensityMeasure : IfcDerivedMeasureValue
    {
        public IfcHeatFluxDensityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcIdentifier defined type.
    /// </summary>
    public struct IfcIdentifier : IfcSimpleValue
    {
        public IfcIdentifier(string value) : this() { Value = value; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The IfcIlluminanceMeasure defined type.
    /// </summary>
    public struct IfcIlluminanceMeasure : IfcDerivedMeasureValue
    {
        public IfcIlluminanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcInductanceMeasure defined type.
    /// </summary>
    public struct IfcInductanceMeasure : IfcDerivedMeasureValue
    {
        public IfcInductanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcInteger defined type.
    /// </summary>
    public struct IfcInteger : IfcSimpleValue
    {
        public IfcInteger(int value) : this() { Value = value; }
        public int Value { get; set; }
    }

    /// <summary>
    /// The IfcIntegerCountRateMeasure defined type.
    /// </summary>
    public struct IfcIntegerCountRateMeasure : IfcDerivedMeasureValue
    {
        public IfcIntegerCountRateMeasure(int value) : this() { Value = value; }
        public int Value { get; set; }
    }

    /// <summary>
    /// The IfcIsothermalMoistureCapacityMeasure defined type.
    /// </summary>
    public struct IfcIsothermalMoistureCapacityMeasure : IfcDerivedMeasureValue
    {
        public IfcIsothermalMoistureCapacityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcKinematicViscosityMeasure defined type.
    /// </summary>
    public struct IfcKinematicViscosityMeasure : IfcDerivedMeasureValue
    {
        public IfcKinematicViscosityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLabel defined type.
    /// </summary>
    public struct IfcLabel : IfcSimpleValue
    {
        public IfcLabel(string value) : this() { Value = value; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The IfcLengthMeasure defined type.
    /// </summary>
    public struct IfcLengthMeasure : IfcMeasureValue
    {
        public IfcLengthMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLinearForceMeasure defined type.
    /// </summary>
    public struct IfcLinearForceMeasure : IfcDerivedMeasureValue
    {
        public IfcLinearForceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLinearMomentMeasure defined type.
    /// </summary>
    public struct IfcLinearMomentMeasure : IfcDerivedMeasureValue
    {
        public IfcLinearMomentMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLinearStiffnessMeasure defined type.
    /// </summary>
    public struct IfcLinearStiffnessMeasure : IfcDerivedMeasureValue
    {
        public IfcLinearStiffnessMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLinearVelocityMeasure defined type.
    /// </summary>
    public struct IfcLinearVelocityMeasure : IfcDerivedMeasureValue
    {
        public IfcLinearVelocityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLogical defined type.
    /// </summary>
    public struct IfcLogical : IfcSimpleValue
    {
        public IfcLogical(Logical value) : this() { Value = value; }
        public Logical Value { get; set; }
    }

    /// <summary>
    /// The IfcLuminousFluxMeasure defined type.
    /// </summary>
    public struct IfcLuminousFluxMeasure : IfcDerivedMeasureValue
    {
        public IfcLuminousFluxMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcLuminousIntensityMeasure defined type.
    /// </summary>
    public struct IfcLuminousIntensityMeasure : IfcMeasureValue
    {
        public IfcLuminousIntensityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMagneticFluxDensityMeasure defined type.
    /// </summary>
    public struct IfcMagneticFluxDensityMeasure : IfcDerivedMeasureValue
    {
        public IfcMagneticFluxDensityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMagneticFluxMeasure defined type.
    /// </summary>
    public struct IfcMagneticFluxMeasure : IfcDerivedMeasureValue
    {
        public IfcMagneticFluxMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMassDensityMeasure defined type.
    /// </summary>
    public struct IfcMassDensityMeasure : IfcDerivedMeasureValue
    {
        public IfcMassDensityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMassFlowRateMeasure defined type.
    /// </summary>
    public struct IfcMassFlowRateMeasure : IfcDerivedMeasureValue
    {
        public IfcMassFlowRateMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMassMeasure defined type.
    /// </summary>
    public struct IfcMassMeasure : IfcMeasureValue
    {
        public IfcMassMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcModulusOfElasticityMeasure defined type.
    /// </summary>
    public struct IfcModulusOfElasticityMeasure : IfcDerivedMeasureValue
    {
        public IfcModulusOfElasticityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcModulusOfSubgradeReactionMeasure defined type.
    /// </summary>
    public struct IfcModulusOfSubgradeReactionMeasure : IfcDerivedMeasureValue
    {
        public IfcModulusOfSubgradeReactionMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMoistureDiffusivityMeasure defined type.
    /// </summary>
    public struct IfcMoistureDiffusivityMeasure : IfcDerivedMeasureValue
    {
        public IfcMoistureDiffusivityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMolecularWeightMeasure defined type.
    /// </summary>
    public struct IfcMolecularWeightMeasure : IfcDerivedMeasureValue
    {
        public IfcMolecularWeightMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMomentOfInertiaMeasure defined type.
    /// </summary>
    public struct IfcMomentOfInertiaMeasure : IfcDerivedMeasureValue
    {
        public IfcMomentOfInertiaMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcMonetaryMeasure defined type.
    /// </summary>
    public struct IfcMonetaryMeasure : IfcDerivedMeasureValue
    {
        public IfcMonetaryMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcNormalisedRatioMeasure defined type.
    /// </summary>
    public struct IfcNormalisedRatioMeasure : IfcMeasureValue
    {
        public IfcNormalisedRatioMeasure(IfcRatioMeasure value) : this() { Value = value; }
        public IfcRatioMeasure Value { get; set; }
    }

    /// <summary>
    /// The IfcNumericMeasure defined type.
    /// </summary>
    public struct IfcNumericMeasure : IfcMeasureValue
    {
        public IfcNumericMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcParameterValue defined type.
    /// </summary>
    public struct IfcParameterValue : IfcMeasureValue, IfcTrimmingSelect
    {
        public IfcParameterValue(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcPlanarForceMeasure defined type.
    /// </summary>
    public struct IfcPlanarForceMeasure : IfcDerivedMeasureValue
    {
        public IfcPlanarForceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcPlaneAngleMeasure defined type.
    /// </summary>
    public struct IfcPlaneAngleMeasure : IfcMeasureValue
    {
        public IfcPlaneAngleMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcPositiveLengthMeasure defined type.
    /// </summary>
    public struct IfcPositiveLengthMeasure : IfcMeasureValue
    {
        public IfcPositiveLengthMeasure(IfcLengthMeasure value) : this() { Value = value; }
        public IfcLengthMeasure Value { get; set; }
    }

    /// <summary>
    /// The IfcPositivePlaneAngleMeasure defined type.
    /// </summary>
    public struct IfcPositivePlaneAngleMeasure : IfcMeasureValue
    {
        public IfcPositivePlaneAngleMeasure(IfcPlaneAngleMeasure value) : this() { Value = value; }
        public IfcPlaneAngleMeasure Value { get; set; }
    }

    /// <summary>
    /// The IfcPositiveRatioMeasure defined type.
    /// </summary>
    public struct IfcPositiveRatioMeasure : IfcMeasureValue
    {
        public IfcPositiveRatioMeasure(IfcRatioMeasure value) : this() { Value = value; }
        public IfcRatioMeasure Value { get; set; }
    }

    /// <summary>
    /// The IfcPowerMeasure defined type.
    /// </summary>
    public struct IfcPowerMeasure : IfcDerivedMeasureValue
    {
        public IfcPowerMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcPressureMeasure defined type.
    /// </summary>
    public struct IfcPressureMeasure : IfcDerivedMeasureValue
    {
        public IfcPressureMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcRadioActivityMeasure defined type.
    /// </summary>
    public struct IfcRadioActivityMeasure : IfcDerivedMeasureValue
    {
        public IfcRadioActivityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcRatioMeasure defined type.
    /// </summary>
    public struct IfcRatioMeasure : IfcMeasureValue
    {
        public IfcRatioMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcReal defined type.
    /// </summary>
    public struct IfcReal : IfcSimpleValue
    {
        public IfcReal(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcRotationalFrequencyMeasure defined type.
    /// </summary>
    public struct IfcRotationalFrequencyMeasure : IfcDerivedMeasureValue
    {
        public IfcRotationalFrequencyMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcRotationalStiffnessMeasure defined type.
    /// </summary>
    public struct IfcRotationalStiffnessMeasure : IfcDerivedMeasureValue
    {
        public IfcRotationalStiffnessMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcShearModulusMeasure defined type.
    /// </summary>
    public struct IfcShearModulusMeasure : IfcDerivedMeasureValue
    {
        public IfcShearModulusMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcSolidAngleMeasure defined type.
    /// </summary>
    public struct IfcSolidAngleMeasure : IfcMeasureValue
    {
        public IfcSolidAngleMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcSpecificHeatCapacityMeasure defined type.
    /// </summary>
    public struct IfcSpecificHeatCapacityMeasure : IfcDerivedMeasureValue
    {
        public IfcSpecificHeatCapacityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcText defined type.
    /// </summary>
    public struct IfcText : IfcSimpleValue
    {
        public IfcText(string value) : this() { Value = value; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The IfcThermalAdmittanceMeasure defined type.
    /// </summary>
    public struct IfcThermalAdmittanceMeasure : IfcDerivedMeasureValue
    {
        public IfcThermalAdmittanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcThermalConductivityMeasure defined type.
    /// </summary>
    public struct IfcThermalConductivityMeasure : IfcDerivedMeasureValue
    {
        public IfcThermalConductivityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcThermalResistanceMeasure defined type.
    /// </summary>
    public struct IfcThermalResistanceMeasure : IfcDerivedMeasureValue
    {
        public IfcThermalResistanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcThermalTransmittanceMeasure defined type.
    /// </summary>
    public struct IfcThermalTransmittanceMeasure : IfcDerivedMeasureValue
    {
        public IfcThermalTransmittanceMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcThermodynamicTemperatureMeasure defined type.
    /// </summary>
    public struct IfcThermodynamicTemperatureMeasure : IfcMeasureValue
    {
        public IfcThermodynamicTemperatureMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcTimeMeasure defined type.
    /// </summary>
    public struct IfcTimeMeasure : IfcMeasureValue
    {
        public IfcTimeMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcTimeStamp defined type.
    /// </summary>
    public struct IfcTimeStamp : IfcDerivedMeasureValue
    {
        public IfcTimeStamp(int value) : this() { Value = value; }
        public int Value { get; set; }
    }

    /// <summary>
    /// The IfcTorqueMeasure defined type.
    /// </summary>
    public struct IfcTorqueMeasure : IfcDerivedMeasureValue
    {
        public IfcTorqueMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcVaporPermeabilityMeasure defined type.
    /// </summary>
    public struct IfcVaporPermeabilityMeasure : IfcDerivedMeasureValue
    {
        public IfcVaporPermeabilityMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcVolumeMeasure defined type.
    /// </summary>
    public struct IfcVolumeMeasure : IfcMeasureValue
    {
        public IfcVolumeMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The IfcVolumetricFlowRateMeasure defined type.
    /// </summary>
    public struct IfcVolumetricFlowRateMeasure : IfcDerivedMeasureValue
    {
        public IfcVolumetricFlowRateMeasure(double value) : this() { Value = value; }
        public double Value { get; set; }
    }
}

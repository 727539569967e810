/*
 * Configuration is the data root for one battery configuration. It ties together cell variants, a
 * cell range, element, packaging, part list, stand model and service module, plus stand layouts,
 * part-list detail rows, footprints and cost figures. Three subclasses add photovoltaic, starting
 * and IEEE inputs and results, each repeating fields of the matching SystemData subclass but with
 * some types changed. No member here has logic: every reference starts null and every non-nullable
 * number starts at zero, so only the nullable properties can show a value as unset.
 */
using System.Collections.Generic;
using Arcade.ObjectModel;

namespace Basics.Entities
{
    public class Configuration
    {
        /// <summary>
        /// CellVariant objects are held by reference, and PartList has properties of the same type.
        /// Use CellVariant.Copy when a configuration must not share a variant.
        /// </summary>
        public CellVariant CellContainerMaterial { get; set; }
        public CellVariant ElectrolyteVariant { get; set; }
        public CellVariant VentType { get; set; }
        public CellRange CellRange { get; set; }
        public Element Element { get; set; }
        public Packaging Packaging { get; set; }
        public PartList PartList { get; set; }
        public StandModel StandModel { get; set; }
        public ServiceModule ServiceModule { get; set; }
        /// <summary>
        /// Same type as its holder, so configurations can chain. Nothing prevents a cycle, so a
        /// recursive walk over TcoConfigBis must stop at null and guard against a link back to an
        /// earlier configuration.
        /// </summary>
        public Configuration TcoConfigBis { get; set; }
        /// <summary>
        /// EntityCollection is a List&lt;T&gt;, so list methods apply. Its StandConfiguration items
        /// copy their stand lengths only through Clone(true).
        /// </summary>
        public EntityCollection<StandConfiguration> LayoutConfigurations { get; set; }
        /// <summary>
        /// A list of row lists; neither level is created here, so both the outer list and each
        /// inner list can be null.
        /// </summary>
        public List<List<PartListRow>> ListDetails { get; set; }
        public List<EnvironmentalFootprint> EnvironmentalFootprint { get; set; }
        public List<TcoBlock> TcoBlocks { get; set; }
        /// <summary>
        /// A non-nullable enum, so an unset value reads as SystemLines, its only member. LayoutType
        /// below is nullable and stays null until set.
        /// </summary>
        public BatteryDistributionType BatteryDistributionType { get; set; }
        public LayoutType? LayoutType { get; set; }
        public int ConfigurationId { get; set; }
        public int IdxConfig { get; set; }
        public int BatteryNumber { get; set; }
        public int CellsNumber { get; set; }
        public int IdenticalSystemsNumber { get; set; }
        public int TCOCoefficient { get; set; }
        public bool OnFloor { get; set; }
        public bool TCOBDesignationActive { get; set; }
        public string BatteryDesignation { get; set; }
        public string BatteryFullDesignation { get; set; }
        public string BatteryFullDesignationWithStandLength { get; set; }
        public string SummaryUnit { get; set; }
        /// <summary>
        /// These nullable layout figures also appear on StandConfiguration with the same names and
        /// types. StandModel holds them as plain ints, so copying from StandModel always yields
        /// values, while copying back needs a null check.
        /// </summary>
        public double? DistanceBetweenRows { get; set; }
        public double? DistanceBetweenTiers { get; set; }
        public double? StepHeight { get; set; }
        public int? NbRows { get; set; }
        public int? NbSteps { get; set; }
        public int? NbTiers { get; set; }
        /// <summary>
        /// Nullable decimals keep a value that was never set apart from a real zero;
        /// TCORatedCapacity below is a plain decimal and reads 0 when unset.
        /// </summary>
        public decimal? FootprintNominalTemperature { get; set; }
        public decimal? ExpectedLife { get; set; }
        public decimal? TCOExpectedLife { get; set; }
        public decimal? TCOCalculatedLife { get; set; }
        public decimal? TCONominaltemperature { get; set; }
        public decimal? TCOBatteryVoltage { get; set; }
        public decimal? TCOBatteryPower { get; set; }
        public decimal? TCOToppingInterval { get; set; }
        public decimal? SummaryCumulativeCost { get; set; }
        public decimal? SummaryAverageCost { get; set; }
        public decimal? MaintenanceCumulativeCost { get; set; }
        public decimal? OperatingCumulativeCost { get; set; }
        public decimal TCORatedCapacity { get; set; }
    }

    /// <summary>
    /// Adds photovoltaic inputs and results as plain doubles. SystemPhoto keeps several of the same
    /// names as decimal? or double?, and TemperatureValue as a Temperature object, so moving values
    /// across needs conversion and a rule for nulls.
    /// </summary>
    public class ConfigurationPhotovoltaic : Configuration
    {
        /// <summary>
        /// Spelled without the final e, unlike SystemPhoto.PhotovoltaicNominalVoltageValue, so
        /// name-based copying between the two does not pair these properties.
        /// </summary>
        public double PhotovoltaicNominalVoltageValu { get; set; }
        public double TemperatureValue { get; set; }
        public double Tem_TemperatureValue { get; set; }
        public double LoadExtensionInFuture { get; set; }
        public double PhotovoltaicAgingFactor { get; set; }
        public double PhotovoltaicDesignFactor { get; set; }
        public double DailyEnergyNeeded { get; set; }
        public double MinimumLoadVoltage { get; set; }
        public double MaximumLoadVoltage { get; set; }
        public double CriticalMonthTimeChargingFully { get; set; }
        public double TypicalMonthTimeChargingFullyD { get; set; }
        public double CriticalMonthDailyDuration { get; set; }
        public double TypicalMonthDailyDuration { get; set; }
        public double CriticalMonthBatteryRechargeEfficiency { get; set; }
        public double TypicalMonthBatteryRechargeEfficiency { get; set; }
        public string BackUpTimeReference { get; set; }
        public string CellChargeVoltInfo { get; set; }
        public string PhotoVoltaicReference { get; set; }
        public double PhotovoltaicRatedCapacity { get; set; }
        public double IneffiencyParameter { get; set; }
        public double TypicalBatteryDischargeDay { get; set; }
        public double CriticalBatteryDischargeDay { get; set; }
        public double TypicalDailyRecharge { get; set; }
        public double TypicalDailyCapacityNeededSolarPanel { get; set; }
        public double TypicalDailyEnergyNeededSolarPanel { get; set; }
        public double CriticalDailyRecharge { get; set; }
        public double CriticalDailyCapacityNeededSolarPanel { get; set; }
        public double CriticalDailyEnergyNeededSolarPanel { get; set; }
        public double UchargFinal { get; set; }
    }

    /// <summary>
    /// Adds engine-starting inputs. Compared with SystemStarting, BaseCrackingCurrent and
    /// CellNumber are not nullable here, and the charge method and oil temperature appear as
    /// StartingBatteryChargeMethod and StartingOilTemperature.
    /// </summary>
    public class ConfigurationStarting : Configuration
    {
        public SizingStandard SizingStandard { get; set; }
        public int RowNumber { get; set; }
        public int CellNumber { get; set; }
        public int StartingBatteryChargeMethod { get; set; }
        public string MotorTypeReference { get; set; }
        /// <summary>
        /// Spelled Referenc, as is EngineDisplacementUnitReferencWith; reflection lookups by name
        /// must use this exact spelling.
        /// </summary>
        public string EngineDisplacementUnitReferenc { get; set; }
        public string OilTypeReference { get; set; }
        public string SizingStandardReferenceWith { get; set; }
        public string StartingModelReferenceWith { get; set; }
        public string StartingManufacturerReferenceWith { get; set; }
        public string MotorTypeReferenceWith { get; set; }
        public string NumberWith { get; set; }
        public string OilTypeReferenceWith { get; set; }
        public string EngineDisplacementUnitReferencWith { get; set; }
        public string StartingReference { get; set; }
        public bool WithSpecificCable { get; set; }
        public bool WithTwoMetersCable { get; set; }
        public double TotalCranckingTime { get; set; }
        public double ContinuousLoadBeforeStarting { get; set; }
        public double BaseCrackingCurrent { get; set; }
        public double EngineDisplacement { get; set; }
        public double StartingBatteryTemperature { get; set; }
        public double StarterMotorEfficiency { get; set; }
        public double BatteryStateOfCharge { get; set; }
        public double MinimumCellVoltage { get; set; }
        public double StarterMotorVoltageValue { get; set; }
        public double StartingOilTemperature { get; set; }
        public double CableLength { get; set; }
        public double CableArea { get; set; }
    }

    /// <summary>
    /// Repeats most SystemIEEE inputs with the same names and types, keeping the discharge type
    /// only as the DischargeTypeReference string. It adds ids, Sections, a competitor end voltage,
    /// a final cell voltage and a floating flag.
    /// </summary>
    public class ConfigurationIEEE : Configuration
    {
        /// <summary>
        /// Same key name as LoadProfile.IEEEUPSID and Period.IEEEUPSID.
        /// </summary>
        public int IEEEUPSID { get; set; }
        public int SystemID { get; set; }
        public string IEEEUPSReference { get; set; }
        public string IEEEUPSDesignation { get; set; }
        public string DischargeTypeReference { get; set; }
        public string ChargeMethodReference { get; set; }
        public double? MinimumSystemVoltage { get; set; }
        public double? MaximumSystemVoltage { get; set; }
        public double? StateOfChargeRate { get; set; }
        public int? CellsNumberForCellVoltage { get; set; }
        public decimal? DesignMargin { get; set; }
        public decimal? AgingFactor { get; set; }
        public bool InputByCellVoltage { get; set; }
        public bool Automatic { get; set; }
        public bool TemperatureCompensation { get; set; }
        public bool DischargeRandom { get; set; }
        public double NominalSystemVoltage { get; set; }
        public double MinimumSystemVoltagePc { get; set; }
        public double MaximumSystemVoltagePc { get; set; }
        public double EndVoltagePerCell { get; set; }
        public double NominalTemperature { get; set; }
        public double MinimalTemperature { get; set; }
        public double MaximalTemperature { get; set; }
        public double DodDearatingFactor { get; set; }
        public double InverterEfficiency { get; set; }
        public double DCDCConverterEfficiency { get; set; }
        /// <summary>
        /// Each Section holds Periods that repeat its SectionNumber; no code here keeps the two
        /// copies in step.
        /// </summary>
        public IEnumerable<Section> Sections { get; set; }
        public double EndVoltageCompetitor { get; set; }
        public double FinalVoltageCell { get; set; }
        public bool Floating { get; set; }
    }
}

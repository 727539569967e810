/*
 * SystemData is the base for one system: an id and its collection of configurations. SystemPhoto,
 * SystemStarting and SystemIEEE add the inputs for each kind, and each has a reference method that
 * returns the id as text. The Configuration subclasses repeat many of these inputs under the same
 * or similar names, sometimes with different nullability or types. LoadProfile, Section and Period
 * carry IEEEUPSID and SectionNumber keys that repeat values held elsewhere.
 */
using System.Collections.Generic;
using Arcade.ObjectModel;

namespace Basics.Entities
{
    public class SystemData
    {
        public int SystemId { get; set; }
        /// <summary>
        /// Can hold any Configuration subclass; callers must type-test items to reach photovoltaic,
        /// starting or IEEE fields.
        /// </summary>
        public EntityCollection<Configuration> Configurations { get; set; }
    }

    public class SystemPartlist
    {
    }

    /// <summary>
    /// SystemPhoto's temperature properties read as unset through a null Temperature reference;
    /// ConfigurationPhotovoltaic uses plain doubles for the same names.
    /// </summary>
    public class Temperature
    {
        public double TemperatureValue { get; set; }
    }

    public class SystemPhoto : SystemData
    {
        public double PhotovoltaicNominalVoltageValue { get; set; }
        public string BackUpTimeReference { get; set; }
        public SystemType SystemType { get; set; }
        /// <summary>
        /// Typed as Temperature, while ConfigurationPhotovoltaic.TemperatureValue is a double, so
        /// copying needs .TemperatureValue and a null check.
        /// </summary>
        public Temperature TemperatureValue { get; set; }
        public Temperature Tem_TemperatureValue { get; set; }
        /// <summary>
        /// These nullable decimals are plain doubles on ConfigurationPhotovoltaic, so copying needs
        /// a conversion and a choice for null.
        /// </summary>
        public decimal? LoadExtensionInFuture { get; set; }
        public decimal? PhotovoltaicAgingFactor { get; set; }
        public decimal? PhotovoltaicDesignFactor { get; set; }
        public decimal? DailyEnergyNeeded { get; set; }
        public decimal? MinimumLoadVoltage { get; set; }
        public decimal? MaximumLoadVoltage { get; set; }
        public decimal? AgingFactor { get; set; }
        public decimal? DesignMargin { get; set; }
        public double? CriticalMonthTimeChargingFully { get; set; }
        public double? TypicalMonthTimeChargingFullyD { get; set; }
        public double? StateOfChargeRate { get; set; }
        public double? CriticalMonthDailyDuration { get; set; }
        public double? TypicalMonthDailyDuration { get; set; }
        public double CriticalMonthBatteryRechargeEfficiency { get; set; }
        public double TypicalMonthBatteryRechargeEfficiency { get; set; }

        /// <summary>
        /// Returns SystemId formatted with the current culture; for example, 42 gives "42".
        /// StartingRef and IEEEUpsRef give the same text for equal ids.
        /// </summary>
        public string PhotoRef()
        {
            return SystemId.ToString();
        }
    }

    public class SystemStarting : SystemData
    {
        public MotorType MotorType { get; set; }
        public EngineDisplacementUnit DisplacementUnit { get; set; }
        public SizingStandard SizingStandard { get; set; }
        public StartingModel MotorModel { get; set; }
        public StartingManufacturer Manufacturer { get; set; }
        public StarterMotorsNumber StarterMotorsNumber { get; set; }
        public OilType OilType { get; set; }
        /// <summary>
        /// Non-nullable with NoData as its only member, so it reads NoData until set.
        /// </summary>
        public DropinCable DropinCable { get; set; }
        public int StartingChargeMethod { get; set; }
        public string OilTypeReference { get; set; }
        public bool WithSpecificCable { get; set; }
        public bool WithTwoMetersCable { get; set; }
        /// <summary>
        /// Nullable here but a plain double on ConfigurationStarting.
        /// </summary>
        public double? BaseCrackingCurrent { get; set; }
        public double? DisplacementStartingPower { get; set; }
        public int? CellNumber { get; set; }
        public double TotalCranckingTime { get; set; }
        public double ContinuousLoadBeforeStarting { get; set; }
        public double StartingBatteryTemperature { get; set; }
        public double StarterMotorEfficiency { get; set; }
        public double BatteryStateOfCharge { get; set; }
        public double MinimumCellVoltage { get; set; }
        public double StarterMotorVoltageValue { get; set; }
        public double OilTemperature { get; set; }
        public double CableLength { get; set; }
        public double CableArea { get; set; }

        public string StartingRef()
        {
            return SystemId.ToString();
        }
    }

    public class SystemIEEE : SystemData
    {
        public string DischargeTypeReference { get; set; }
        public string ChargeMethodReference { get; set; }
        /// <summary>
        /// A nullable enum stored alongside the string DischargeTypeReference. Nothing here keeps
        /// the two consistent, and ConfigurationIEEE keeps only the string.
        /// </summary>
        public DischargeType? DischargeType { get; set; }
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
        public IEnumerable<LoadProfile> LoadProfiles { get; set; }
        /// <summary>
        /// A separate List from LoadProfiles; filling one does not fill the other.
        /// </summary>
        public List<LoadProfile> ChartLoadProfiles { get; set; }
        /// <summary>
        /// Typed as the base Configuration, so items may be ConfigurationIEEE or any other
        /// subclass.
        /// </summary>
        public IEnumerable<Configuration> ConfigurationsForCompetitor { get; set; }

        public string IEEEUpsRef()
        {
            return SystemId.ToString();
        }
    }

    public class LoadProfile
    {
        /// <summary>
        /// HasData is stored apart from the nullable power and current; nothing here ties it to
        /// whether they are set.
        /// </summary>
        public bool HasData { get; set; }
        public double? LoadProfilePower { get; set; }
        public double? LoadProfileCurrent { get; set; }
        public int IEEEUPSID { get; set; }
    }

    public class Section
    {
        public int SectionNumber { get; set; }
        /// <summary>
        /// Each Period also stores a SectionNumber; nothing here checks that it matches the owning
        /// Section.
        /// </summary>
        public IEnumerable<Period> Periods { get; set; }
    }

    public class Period
    {
        public int IEEEUPSID { get; set; }
        public int SectionNumber { get; set; }
        public string IEEEUPSCalcSection { get; set; }
    }
}

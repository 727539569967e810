/*
 * Turns the application's entities (preferences, projects, systems, configurations, part lists,
 * cell datasheets, TCO and footprint data) into rows of typed DataSet tables. Most methods create
 * a fresh table, fill or overwrite display fields on the entities passed in, and then hand those
 * entities to MappingEntityToDataSetTools.ConvertOneToDataTable or ConvertManyToDataTable; the
 * entities are often changed along the way. Other methods build their rows one by one. Translated
 * labels come from the optional reference data context and from the preference given to the
 * constructor, and French cultures read the L2 designations. Some methods compute series rather
 * than copy values: Kt-factor performance curves, temperature life curves, cumulative TCO costs
 * with a break-even year, and a photovoltaic charge simulation, while the system-level part list
 * detail mapping combines the other order part list methods into one sorted table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Basics.Entities;
using BasicsDataAccess.DsSecurity;
using Basics.DataMapper.Common;
using BasicsDataAccess.DsProject;
using Arcade.ObjectModel;
using Basics.Customer.Business;
using BasicsDataAccess.DsStands;
using System.Globalization;
using Arcade.Tools;
using System.Data;
using Arcade.DataEntities;
using BasicsDataAccess.DsPartList;
using BasicsDataAccess.DSFootPrint;

namespace Basics.DataMapper.EntitiesToDataSet
{
    /// <summary>
    /// Holds only the two values given to the constructor and builds every table on demand. Many
    /// methods write onto the entities they receive before converting them, so callers see those
    /// changes on their own objects after the call.
    /// </summary>
    public class MapperConfiguration
    {
        /// <summary>
        /// Supplies LanguageDbCode for the multilingual lookups in the starting-system
        /// MapConfiguration overload and in both MapPackaging overloads that set state charge text.
        /// Those methods dereference it, so a preference is needed whenever they are called.
        /// </summary>
        private Preference _objPref;
        /// <summary>
        /// Optional reference data: translations, charge states, packed types, languages, container
        /// materials, electrolyte types, competitor cell ranges, parameters and TCO standard
        /// operations. Several methods test it for null and fall back to empty labels, and
        /// GetMulilangueLibelle falls back to the key through its catch. MapPerformanceModule,
        /// MapTcoMaintenanceStandardValue and MapTcoConfig (when a standard operation reference is
        /// set) read it without a check and need a context.
        /// </summary>
        protected readonly RefDataContext _refDataContext;

        /// <summary>
        /// The context parameter defaults to null, so callers that only map plain entities can
        /// leave it out.
        /// </summary>
        public MapperConfiguration(Preference objPref, RefDataContext refDataContext = null)
        {
            _objPref = objPref;
            _refDataContext = refDataContext;
        }
        /// <summary>
        /// Converts one Preference into a one-row table, then overwrites the temperature unit
        /// column with ObjectFactory.GetDescription of the enum. The column therefore holds that
        /// description text instead of whatever the generic conversion wrote for the enum value.
        /// </summary>
        public PreferencesDataTable MapPreferences(Preference obj)
        {
            PreferencesDataTable dtPref = new PreferencesDataTable();
            // The table is passed by ref, so the helper may replace it; the code reads the local
            // variable afterwards rather than a saved reference.
            MappingEntityToDataSetTools.ConvertOneToDataTable(obj, ref dtPref);

            // Rows[0] relies on the conversion having added the row for the single entity.
            PreferencesRow prRow = (PreferencesRow)dtPref.Rows[0];
            prRow.PrefTemperatureUnit = ObjectFactory.GetDescription(obj.PrefTemperatureUnit);

            return dtPref;
        }
        /// <summary>
        /// Finds the translation whose TranslationReference equals key. Cultures whose two-letter
        /// code is "fr" read TranslationValueL2, every other culture reads TranslationValueL1. When
        /// no translation matches, or the culture, context or list is null, the dereference throws
        /// and the catch returns the key unchanged. The key therefore works as its own fallback
        /// label: "Length" with no translation comes back as "Length".
        /// </summary>
        private string GetMulilangueLibelle(string key, CultureInfo ci)
        {
            try
            {
                string labelVal = "";
                // Lower-casing makes the "fr" comparison independent of the case returned by the
                // culture.
                String language = ci.TwoLetterISOLanguageName.ToLower();
                if (language == "fr")
                {
                    labelVal = _refDataContext.LstTranslations.FirstOrDefault(t=>t.TranslationReference == key).TranslationValueL2;
                }
                else
                {
                    labelVal = _refDataContext.LstTranslations.FirstOrDefault(t => t.TranslationReference == key).TranslationValueL1;
                }
                return labelVal;
            }
            catch
            {
                return key;
            }
        }
        /// <summary>
        /// Converts the project into one row and then overwrites its three unit columns with fixed
        /// values: the description of Celsius, and the enum names of METER and KILOGRAM. The row
        /// ignores any unit stored on the project.
        /// </summary>
        public ProjectDataTable MapProject(Project obj)
        {
            ProjectDataTable dtProject = new ProjectDataTable();
            MappingEntityToDataSetTools.ConvertOneToDataTable(obj, ref dtProject);

            ProjectRow prRow = (ProjectRow)dtProject.Rows[0];
            prRow.TemperatureUnit = ObjectFactory.GetDescription(UnitTemperature.Celcius);
            prRow.MesurementUnit = UnitLength.METER.ToString();
            prRow.WeightUnit = UnitMass.KILOGRAM.ToString();

            // A typed row throws when a null column is read, so CustomerName is tested with
            // IsCustomerNameNull first. When the name is null, ProjectCustomerName keeps the value
            // the conversion gave it.
            if (!prRow.IsCustomerNameNull())
            {
                prRow.ProjectCustomerName = prRow.CustomerName;
            }

            return dtProject;
        }
        /// <summary>
        /// Plain one-row conversion of a SystemData, with no adjustments.
        /// </summary>
        public SystemDataTable MapSystem(SystemData obj)
        {
            SystemDataTable dtSystem = new SystemDataTable();
            MappingEntityToDataSetTools.ConvertOneToDataTable(obj, ref dtSystem);
            return dtSystem;
        }

        /// <summary>
        /// The type arguments are written out so the generic conversion runs with SystemData as its
        /// entity type instead of the inferred SystemIEEE. Both overloads then fill the same
        /// SystemDataTable schema.
        /// </summary>
        public SystemDataTable MapSystem(SystemIEEE obj)
        {
            SystemDataTable dtSystem = new SystemDataTable();
            MappingEntityToDataSetTools.ConvertOneToDataTable<SystemDataTable, SystemData>(obj, ref dtSystem);
            return dtSystem;
        }

        /// <summary>
        /// Resolves display designations on the configuration's variants and then converts the
        /// configuration into a one-row stand configuration table. Each variant is first replaced
        /// on the configuration by the object its Copy() returns, and the designation is written on
        /// that object. The Designation the conversion reads is therefore the resolved one.
        /// </summary>
        public StandConfigurationDataTable MapConfiguration(CultureInfo ci, Configuration obj)
        {
            if (obj.CellContainerMaterial!=null)
            {
                obj.CellContainerMaterial = obj.CellContainerMaterial.Copy();
                // The container material designation comes from the reference list when a material
                // type equals the variant id. Otherwise the variant keeps its own designation (see
                // GetContainerMaterialReference).
                obj.CellContainerMaterial.Designation = GetContainerMaterialReference(_refDataContext?.LstContainerMaterials, obj.CellContainerMaterial);
            }
            if (obj.ElectrolyteVariant != null)
            {
                obj.ElectrolyteVariant = obj.ElectrolyteVariant.Copy();
                // The electrolyte designation depends on the variant id. "Cold" and "Warm" pick
                // the matching column of the range's electrolyte type, any other id picks the type
                // reference, and with no context or no match the range's own electrolyte reference
                // is kept.
                obj.ElectrolyteVariant.Designation = GetElectrolyteReference(_refDataContext?.LstElectrolyteTypes,obj.CellRange, obj.ElectrolyteVariant);
            }
            if (obj.VentType != null)
            {
                // The vent type is also replaced by its Copy(), but no designation is computed for
                // it.
                obj.VentType = obj.VentType.Copy();
            }
            // The table is created only after the variants are settled, because the conversion
            // reads them as they stand at that moment.
            StandConfigurationDataTable dtConfiguration = new StandConfigurationDataTable();
            MappingEntityToDataSetTools.ConvertOneToDataTable(obj, ref dtConfiguration);
            return dtConfiguration;
        }

        /// <summary>
        /// Copies the sizing inputs of a photovoltaic system onto the configuration and converts
        /// the configuration into one saved photovoltaic row. The configuration passed in keeps
        /// these values after the call.
        /// </summary>
        public BasicsDataAccess.DsProject.SavedPhotovoltaicConfigurationDataTable MapConfiguration(SystemPhoto system, ConfigurationPhotovoltaic config)
        {
            // The configuration property is spelled PhotovoltaicNominalVoltageValu and receives
            // the system's PhotovoltaicNominalVoltageValue.
            config.PhotovoltaicNominalVoltageValu = system.PhotovoltaicNominalVoltageValue;
            config.BackUpTimeReference = system.BackUpTimeReference;
            // This value and the other system inputs below are read through .Value, so they must
            // be set on the system before this method runs.
            config.LoadExtensionInFuture = (double)system.LoadExtensionInFuture.Value;

            // Solar panel systems supply their own photovoltaic aging and design factors, the
            // daily energy needed and the load voltage bounds. Other system types put the generic
            // AgingFactor and DesignMargin into the same two factor columns and leave the energy
            // and voltage fields as they were.
            if (system.SystemType == SystemType.SolarPanels)
            {
                config.PhotovoltaicAgingFactor = (double)system.PhotovoltaicAgingFactor.Value;
                config.PhotovoltaicDesignFactor = (double)system.PhotovoltaicDesignFactor.Value;
                config.DailyEnergyNeeded = (double)system.DailyEnergyNeeded.Value;

                config.MinimumLoadVoltage = (double)system.MinimumLoadVoltage.Value;
                config.MaximumLoadVoltage = (double)system.MaximumLoadVoltage.Value;
            }
            else
            {
                config.PhotovoltaicAgingFactor = (double)system.AgingFactor.Value;
                config.PhotovoltaicDesignFactor = (double)system.DesignMargin.Value;
            }

            // Daily durations, full-charge times and recharge efficiencies are copied for both the
            // critical and the typical month. MapPhotovoltaicCurve later reads the same values
            // from the system.
            config.CriticalMonthDailyDuration = system.CriticalMonthDailyDuration.Value;
            config.TypicalMonthDailyDuration = system.TypicalMonthDailyDuration.Value;
            config.CriticalMonthTimeChargingFully = system.CriticalMonthTimeChargingFully.Value;
            config.TypicalMonthTimeChargingFullyD = system.TypicalMonthTimeChargingFullyD.Value;
            config.CriticalMonthBatteryRechargeEfficiency = system.CriticalMonthBatteryRechargeEfficiency;
            config.TypicalMonthBatteryRechargeEfficiency = system.TypicalMonthBatteryRechargeEfficiency;
            // Only the numeric TemperatureValue of each temperature object is stored.
            config.TemperatureValue = system.TemperatureValue.TemperatureValue;
            config.Tem_TemperatureValue = system.Tem_TemperatureValue.TemperatureValue;

            // The reference column is whatever the system's PhotoRef() returns.
            config.PhotoVoltaicReference = system.PhotoRef();

            SavedPhotovoltaicConfigurationDataTable dtSavedPhotovoltaicConfiguration = new SavedPhotovoltaicConfigurationDataTable();
            MappingEntityToDataSetTools.ConvertOneToDataTable(config, ref dtSavedPhotovoltaicConfiguration);

            return dtSavedPhotovoltaicConfiguration;
        }

        /// <summary>
        /// Builds one row for every configuration of the starting system whose cell range code
        /// equals the given configuration's, not only for config itself. Each match is cast to
        /// ConfigurationStarting and overwritten with system-level inputs, then the list is sorted
        /// by RowNumber and converted.
        /// </summary>
        public SavedStartingConfigurationDataTable MapConfiguration(SystemStarting system, ConfigurationStarting config)
        {
            // Only RangeCode is compared, so every configuration of the same range ends up in the
            // table. The cast inside the loop needs each of them to be a ConfigurationStarting.
            var lst = system.Configurations.Where(c => c.CellRange.RangeCode == config.CellRange.RangeCode).ToList();
            List<ConfigurationStarting> tmp = new List<ConfigurationStarting>();
            foreach (var item in lst)
            {
                ConfigurationStarting tmpConf = (ConfigurationStarting)item;

                // When the sizing standard has an equivalent reference, crank time and continuous
                // load come from the standard. Otherwise the values typed on the system are used.
                if (tmpConf.SizingStandard.SizingStandardReferenceEquivalent != null)
                {
                    tmpConf.TotalCranckingTime = tmpConf.SizingStandard.CrankTime;
                    tmpConf.ContinuousLoadBeforeStarting = tmpConf.SizingStandard.ContinousLoadBeforeStarting;
                }
                else
                {
                    tmpConf.TotalCranckingTime = system.TotalCranckingTime;
                    tmpConf.ContinuousLoadBeforeStarting = system.ContinuousLoadBeforeStarting;
                }

                // The assignments below write system-wide settings into every matching
                // configuration, so all rows share these values and differ only in their own
                // sizing results.
                tmpConf.MotorTypeReference = system.MotorType.MotorTypeReference;
                tmpConf.EngineDisplacementUnitReferenc = system.DisplacementUnit.EngineDisplacementUnitReference;
                tmpConf.OilTypeReference = system.OilTypeReference;
                tmpConf.BaseCrackingCurrent = system.BaseCrackingCurrent.Value;
                tmpConf.EngineDisplacement = system.DisplacementStartingPower.Value;
                tmpConf.StartingBatteryTemperature = system.StartingBatteryTemperature;
                tmpConf.StarterMotorEfficiency = system.StarterMotorEfficiency;
                tmpConf.CellNumber = system.CellNumber.Value;
                tmpConf.BatteryStateOfCharge = system.BatteryStateOfCharge;
                tmpConf.MinimumCellVoltage = system.MinimumCellVoltage;
                tmpConf.StartingBatteryChargeMethod = system.StartingChargeMethod;
                tmpConf.StarterMotorVoltageValue = system.StarterMotorVoltageValue;
                // The columns ending in With hold display designations of the sizing standard,
                // motor model, manufacturer, oil type and displacement unit.
                tmpConf.SizingStandardReferenceWith = system.SizingStandard.SizingStandardDesignation;
                tmpConf.StartingModelReferenceWith = system.MotorModel.StartingModelDesignation;
                tmpConf.StartingManufacturerReferenceWith = system.Manufacturer.StartingManufacturerDesignation;
                // Motor type and starter motor count designations are read in the language given
                // by the preference's LanguageDbCode, through
                // ObjectData.GetMultilanguePropertyValue with the property name as text.
                tmpConf.MotorTypeReferenceWith = ObjectData.GetMultilanguePropertyValue<MotorType>(_objPref.LanguageDbCode, system.MotorType, "MotorTypeDesignation");
                tmpConf.NumberWith = ObjectData.GetMultilanguePropertyValue<StarterMotorsNumber>(_objPref.LanguageDbCode, system.StarterMotorsNumber, "StarterMotorsNumberDesignation");
                tmpConf.OilTypeReferenceWith = system.OilType.OilTypeDesignation;
                tmpConf.EngineDisplacementUnitReferencWith = system.DisplacementUnit.EngineDisplacementUnitDesignation;
                tmpConf.StartingOilTemperature = system.OilTemperature;
                tmpConf.CableLength = system.CableLength;
                tmpConf.CableArea = system.CableArea;
                // The cable flags are kept only when a drop-in cable value exists. With
                // DropinCable.NoData both become false, whatever the system flags say.
                tmpConf.WithSpecificCable = system.DropinCable != DropinCable.NoData && system.WithSpecificCable;
                tmpConf.WithTwoMetersCable = system.DropinCable != DropinCable.NoData && system.WithTwoMetersCable;
                // The reference column is whatever the system's StartingRef() returns.
                tmpConf.StartingReference = system.StartingRef();

                tmp.Add(tmpConf);
            }
            // Rows follow each configuration's RowNumber rather than their order in the system
            // collection.
            tmp = tmp.OrderBy(c => c.RowNumber).ToList();
            SavedStartingConfigurationDataTable dtConfiguration = new SavedStartingConfigurationDataTable();
            MappingEntityToDataSetTools.ConvertManyToDataTable(tmp, ref dtConfiguration);
            return dtConfiguration;
        }

        /// <summary>
        /// Stamps identifiers and the system's electrical, temperature and factor settings onto an
        /// IEEE configuration, then converts the configuration into one row. The configuration
        /// passed in keeps these values.
        /// </summary>
        public SavedIEEEUPSConfigurationDataTable MapConfiguration(SystemIEEE sys, ConfigurationIEEE config)
        {
            // The configuration id becomes IEEEUPSID. MapIEEEUPSCalculation and MapLoadProfiles
            // read config.IEEEUPSID to stamp periods and load profiles, so their rows carry the id
            // assigned here when they run after this method.
            config.IEEEUPSID = config.ConfigurationId;
            config.SystemID = sys.SystemId;
            config.DischargeTypeReference = sys.DischargeTypeReference;
            config.ChargeMethodReference = sys.ChargeMethodReference;
            // The reference comes from the system's IEEEUpsRef(), and the designation from the
            // configuration's equipped element.
            config.IEEEUPSReference = sys.IEEEUpsRef();
            config.IEEEUPSDesignation = config.Element.EquippedElementDesignation;
            config.NominalSystemVoltage = sys.NominalSystemVoltage;
            config.MinimumSystemVoltagePc = sys.MinimumSystemVoltagePc;
            config.MaximumSystemVoltagePc = sys.MaximumSystemVoltagePc;
            config.StateOfChargeRate = sys.StateOfChargeRate;

            // Absolute minimum and maximum voltages are copied only when the system has them. When
            // the system's value is empty, a value already on the configuration survives.
            if (sys.MinimumSystemVoltage.HasValue)
            {
                config.MinimumSystemVoltage = sys.MinimumSystemVoltage;
            }
            if (sys.MaximumSystemVoltage.HasValue)
            {
                config.MaximumSystemVoltage = sys.MaximumSystemVoltage;
            }

            // The cell-voltage input mode, end voltage, temperatures, design and aging factors,
            // efficiencies and compensation settings are copied as they are, without conversion.
            config.InputByCellVoltage = sys.InputByCellVoltage;
            config.CellsNumberForCellVoltage = sys.CellsNumberForCellVoltage;
            config.EndVoltagePerCell = sys.EndVoltagePerCell;
            config.NominalTemperature = sys.NominalTemperature;
            config.MinimalTemperature = sys.MinimalTemperature;
            config.MaximalTemperature = sys.MaximalTemperature;
            config.DesignMargin = sys.DesignMargin;
            config.AgingFactor = sys.AgingFactor;
            config.Automatic = sys.Automatic;
            config.DodDearatingFactor = sys.DodDearatingFactor;
            config.InverterEfficiency = sys.InverterEfficiency;
            config.DCDCConverterEfficiency = sys.DCDCConverterEfficiency;
            config.TemperatureCompensation = sys.TemperatureCompensation;
            config.DischargeRandom = sys.DischargeRandom;

            SavedIEEEUPSConfigurationDataTable dtSavedIEEEUPSConfiguration = new SavedIEEEUPSConfigurationDataTable();
            MappingEntityToDataSetTools.ConvertOneToDataTable(config, ref dtSavedIEEEUPSConfiguration);

            return dtSavedIEEEUPSConfiguration;
        }

        /// <summary>
        /// Flattens the periods of every section into one calculation table. Each period is stamped
        /// with the configuration's IEEEUPSID and with its section number, once as a number and
        /// once as text. The same table variable is handed to the conversion for every section.
        /// </summary>
        public BasicsDataAccess.DsProject.IEEEUPSCalculationDataTable MapIEEEUPSCalculation(ConfigurationIEEE obj)
        {
            BasicsDataAccess.DsProject.IEEEUPSCalculationDataTable dtIEEEUPSCalc = new BasicsDataAccess.DsProject.IEEEUPSCalculationDataTable();

            foreach (var sec in obj.Sections)
            {
                var lstPeriods = sec.Periods.ToList();
                // The stamping writes onto the period objects held by the section, so the sections
                // keep these values after the call.
                lstPeriods.ForEach(p => p.IEEEUPSID = obj.IEEEUPSID);
                lstPeriods.ForEach(p => p.SectionNumber = sec.SectionNumber);
                lstPeriods.ForEach(p => p.IEEEUPSCalcSection = sec.SectionNumber.ToString());
                MappingEntityToDataSetTools.ConvertManyToDataTable(lstPeriods, ref dtIEEEUPSCalc);
            }

            return dtIEEEUPSCalc;
        }

        /// <summary>
        /// Keeps only load profiles whose HasData is true, clears the column that does not apply to
        /// the discharge type, stamps the configuration's IEEEUPSID and converts the profiles.
        /// </summary>
        public BasicsDataAccess.DsProject.SavedLoadProfileDataTable MapLoadProfiles(SystemIEEE sys, ConfigurationIEEE config)
        {
            var lstLc = sys.LoadProfiles.Where(c => c.HasData).ToList();
            // When the system has no discharge type, both power and current are kept.
            if (sys.DischargeType.HasValue)
            {
                switch (sys.DischargeType.Value)
                {
                    // Cil and Vpc discharges keep currents and drop powers. CC, CP, CIC, Cui and
                    // any other value keep powers and drop currents. These are the system's own
                    // profile objects, so the cleared values are also gone from the system.
                    case DischargeType.Cil:
                    case DischargeType.Vpc:
                        lstLc.ForEach(p => p.LoadProfilePower = null); // delete unused data for CIL and VPC
                        break;
                    case DischargeType.CC:
                    case DischargeType.CP:
                    case DischargeType.CIC:
                    case DischargeType.Cui:
                    default:
                        lstLc.ForEach(p => p.LoadProfileCurrent = null); // delete unused data for the other discharge types
                        break;
                }
            }
            // IEEEUPSID is read from the configuration, so it holds whatever MapConfiguration for
            // IEEE set, or its earlier value.
            lstLc.ForEach(p => p.IEEEUPSID = config.IEEEUPSID);

            BasicsDataAccess.DsProject.SavedLoadProfileDataTable dtLoadProfilesCalc = new BasicsDataAccess.DsProject.SavedLoadProfileDataTable();
            MappingEntityToDataSetTools.ConvertManyToDataTable(lstLc, ref dtLoadProfilesCalc);
            return dtLoadProfilesCalc;
        }

        /// <summary>
        /// Converts the system's chart load profiles unchanged, without the HasData filter used by
        /// MapLoadProfiles.
        /// </summary>
        public BasicsDataAccess.DsProject.ChartLoadProfileDataTable MapChartLoadProfiles(SystemIEEE obj)
        {
            BasicsDataAccess.DsProject.ChartLoadProfileDataTable dtLoadProfilesCalc = new BasicsDataAccess.DsProject.ChartLoadProfileDataTable();
            MappingEntityToDataSetTools.ConvertManyToDataTable(obj.ChartLoadProfiles, ref dtLoadProfilesCalc);
            return dtLoadProfilesCalc;
        }

        /// <summary>
        /// Gives every stand configuration a charge state label and a list of stand numbers, then
        /// converts the list. The charge state lookup depends only on config, so every item
        /// receives the same label.
        /// </summary>
        public HasSTandLengthDataTable MapStandConfiguration(List<StandConfiguration> obj, Configuration config, CultureInfo ci)
        {
            String labelVal = "";
            foreach (var item in obj)
            {
                // The reference is converted to an integer and back to text before being compared
                // with the reference list's string references. With no context, st is null and the
                // label stays empty.
                ChargeState st =  _refDataContext == null ? null : _refDataContext.LstChargeStates.FirstOrDefault(p => p.ChargeStateReference == Convert.ToInt32(config.Packaging.ChargeState.ChargeStateReference).ToString());

                if (st != null)
                {
                    // "en" and any unlisted language use ChargeStateDesignation, and "fr" uses
                    // ChargeStateDesignationL2. An empty designation leaves the label as it was.
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        case "en":
                            if (!String.IsNullOrEmpty(st.ChargeStateDesignation))
                                labelVal = st.ChargeStateDesignation;
                            break;
                        case "fr":
                            if (!String.IsNullOrEmpty(st.ChargeStateDesignationL2))
                                labelVal = st.ChargeStateDesignationL2;
                            break;
                        default:
                            if (!String.IsNullOrEmpty(st.ChargeStateDesignation))
                                labelVal = st.ChargeStateDesignation;
                            break;
                    }
                }

                item.ChargeStateReferenceWith = labelVal;

                if (config.BatteryDistributionType != BatteryDistributionType.SystemLines)
                {
                    String stLstNb="";
                    for (int i=item.StandConfigurationLineNumber;i<=config.LayoutConfigurations.Count*config.BatteryNumber;i += config.LayoutConfigurations.Count)
                    {
                       stLstNb += i.ToString()+",";
                    }
                    // TrimEnd removes the comma left after the last number. If the start number
                    // already exceeds the limit, the loop never runs and the list is empty.
                    item.StandsListNumbers = stLstNb.TrimEnd(',');
                }
                else
                {
                    // With SystemLines each stand keeps only its own line number.
                    item.StandsListNumbers = item.StandConfigurationLineNumber.ToString();
                }
            }
            // Converted after the loop, so the labels and number lists just written are part of
            // each row.
            HasSTandLengthDataTable dtConfiguration = new HasSTandLengthDataTable();
            MappingEntityToDataSetTools.ConvertManyToDataTable(obj, ref dtConfiguration);
            return dtConfiguration;
        }

        /// <summary>
        /// Builds detail rows directly instead of through the conversion helper. StandIndex is a
        /// running 1-based counter over every row produced. The stand model's row, step and tier
        /// counts, the layout type and the part number are repeated on each row, so
        /// config.StandModel must be set.
        /// </summary>
        public StandDetailsDataTable MapStandDetails(List<StandConfiguration> obj, Configuration config, CultureInfo ci)
        {
            StandDetailsDataTable dtConfiguration = new StandDetailsDataTable();
            
            int idx = 0;
            // SystemLines produces one row per stand configuration, with its string numbers joined
            // by commas and page number 2.
            if (config.BatteryDistributionType == BatteryDistributionType.SystemLines)
            {
                foreach(var item in obj)
                {
                    idx++;
                    StandDetailsRow r1 = dtConfiguration.NewStandDetailsRow();
                    // BeginEdit and EndEdit bracket the assignments, so the row is in a finished
                    // state when it is added.
                    r1.BeginEdit();
                    r1.StandDescription = "";
                    r1.StandIndex = idx.ToString();
                    r1.StandConfigurationLineNumber = item.StandConfigurationLineNumber.ToString();
                    r1.StringNumber = String.Join(",", item.StandMatrix.StringsNumber);
                    r1.PageNumber = 2;
                    r1.NumberOfElement = item.CellsNumber.ToString();
                    r1.NbRows = config.StandModel.NbRows.ToString();
                    r1.NbSteps = config.StandModel.NbSteps.ToString();
                    r1.NbTiers = config.StandModel.NbTiers.ToString();
                    r1.StandBatteryLength = item.StandBatteryLength.ToString();
                    r1.LayoutType = config.LayoutType.ToString();
                    r1.StandModelPartNumber = config.StandModel.StandModelPartNumber;
                    r1.EndEdit();
                    dtConfiguration.AddStandDetailsRow(r1);
                }
            }
            else
            {
                // Otherwise each stand configuration is repeated once per battery, with the
                // battery number as StringNumber and page number 0. Example: 2 batteries and 3
                // stands give 6 rows, StandIndex 1 to 6, StringNumber 1,1,1,2,2,2.
                for (int j = 1; j <= config.BatteryNumber; j++)
                {
                    foreach (var item in obj)
                    {
                        idx++;
                        StandDetailsRow r1 = dtConfiguration.NewStandDetailsRow();
                        r1.BeginEdit();
                        r1.StandDescription = "";
                        r1.StandIndex = idx.ToString();
                        r1.StandConfigurationLineNumber = item.StandConfigurationLineNumber.ToString();
                        r1.StringNumber = j.ToString();
                        r1.PageNumber = 0;
                        r1.NumberOfElement = item.CellsNumber.ToString();
                        r1.NbRows = config.StandModel.NbRows.ToString();
                        r1.NbSteps = config.StandModel.NbSteps.ToString();
                        r1.NbTiers = config.StandModel.NbTiers.ToString();
                        r1.StandBatteryLength = item.StandBatteryLength.ToString();
                        r1.LayoutType = config.LayoutType.ToString();
                        r1.StandModelPartNumber = config.StandModel.StandModelPartNumber;
                        r1.EndEdit();
                        dtConfiguration.AddStandDetailsRow(r1);
                    }
                }
            } 
            return dtConfiguration;
        }

        /// <summary>
        /// A null collection gives an empty table instead of an error.
        /// </summary>
        public SubstandPictureDataTable MapSubStandPicture(EntityCollection<StandConfiguration> obj)
        {
            SubstandPictureDataTable dtSubStandConfiguration = new SubstandPictureDataTable();
            if (obj != null)
                MappingEntityToDataSetTools.ConvertManyToDataTable(obj.ToList(), ref dtSubStandConfiguration);
            return dtSubStandConfiguration;
        }

        /// <summary>
        /// The first row is the configuration's own packaging, followed by one row per stand
        /// configuration in list order. Every packaging gets its state charge text in the
        /// preference's language before conversion.
        /// </summary>
        public PackagingDataTable MapPackaging(Configuration config, List<StandConfiguration> obj)
        {
            PackagingDataTable dtPackaging = new PackagingDataTable();
            List<Packaging> lst = new List<Packaging>();
            lst.Add(config.Packaging);
            obj.ForEach(o => lst.Add(o.Packaging));
            lst.ForEach(p => p.StateChargeWith = p.SetStateCharge(_objPref.LanguageDbCode));
            MappingEntityToDataSetTools.ConvertManyToDataTable(lst, ref dtPackaging);
            return dtPackaging;
        }

        /// <summary>
        /// Produces one packaging row per configuration, each with a translated packed type label
        /// and a designation that lists stand lengths. State charge text uses the constructor
        /// preference's language code, and the length unit comes from the pref argument.
        /// </summary>
        public PackagingDataTable MapPackaging(EntityCollection<Configuration> obj, CultureInfo ci, Preference pref)
        {
            PackagingDataTable dtPackaging = new PackagingDataTable();
            List<Packaging> lst = new List<Packaging>();
            foreach (var item in obj)
            {
                lst.Add(item.Packaging);
                // Each pass runs SetStateCharge again over every packaging collected so far,
                // including the one just added.
                lst.ForEach(p => p.StateChargeWith = p.SetStateCharge(_objPref.LanguageDbCode));
                String labelVal = "";
                // The packed type label follows the charge state rule: "fr" reads
                // PackedTypeDesignationL2, and every other language reads PackedTypeDesignation.
                // No match or no context leaves the label empty.
                PackedType pt = _refDataContext==null?null: _refDataContext.LstPackedTypes.FirstOrDefault(p => p.PackedTypeReference == item.Packaging.PackedTypeReference);

                if (pt != null)
                {
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        case "en":
                            if (!String.IsNullOrEmpty(pt.PackedTypeDesignation))
                                labelVal = pt.PackedTypeDesignation;
                            break;
                        case "fr":
                            if (!String.IsNullOrEmpty(pt.PackedTypeDesignationL2))
                                labelVal = pt.PackedTypeDesignationL2;
                            break;
                        default:
                            if (!String.IsNullOrEmpty(pt.PackedTypeDesignation))
                                labelVal = pt.PackedTypeDesignation;
                            break;
                    }
                }

                item.Packaging.PackedTypeReferenceWith = labelVal;

                // Fills item.BatteryFullDesignationWithStandLength, which the next statement
                // copies onto the packaging, so these two lines must stay in this order.
                getBatteryFullDesignationWithStandLength(item, pref.PrefDimensionUnit);

                item.Packaging.ConfigurationDesignation = item.BatteryFullDesignationWithStandLength;
            }

            // The list holds the configurations' packaging objects themselves, so the labels
            // written above also stay on the configurations.
            MappingEntityToDataSetTools.ConvertManyToDataTable(lst, ref dtPackaging);
            return dtPackaging;
        }

        /// <summary>
        /// Adds to the battery designation one " + count x part L=length unit" segment for each run
        /// of consecutive layout configurations with the same installation length. The count is the
        /// run length times BatteryNumber. Without a stand model part number, without layout
        /// configurations, or without a display length on the first one, the designation is stored
        /// unchanged.
        /// </summary>
        public static void getBatteryFullDesignationWithStandLength(Configuration config, UnitLength unit)
        {
            var result = config.BatteryDesignation;
            double lastLength = 0;
            int nbLength = 0;
            if (config.StandModel != null && config.StandModel.StandModelPartNumber != null)
            {
                if (config.LayoutConfigurations != null && config.LayoutConfigurations.Count > 0)
                {
                    if (config.LayoutConfigurations[0].StandLengthDisplay != null)
                    {
                        // lastLength starts at the first configuration's length, so the first loop
                        // pass matches it and the first run begins with that configuration.
                        lastLength = config.LayoutConfigurations[0].StandLengthDisplay.CellInstallationLenght;
                        // Example: lengths 2, 2, 3 metres, BatteryNumber 2, unit METER. At i=0 the
                        // length equals lastLength, so nbLength becomes 1, and i=1 makes it 2. At
                        // i=2 the length differs: " + 4 x P L=2 meter" is appended and a new run
                        // of 1 starts. The append after the loop adds " + 2 x P L=3 meter".
                        for (int i = 0; i < config.LayoutConfigurations.Count; i++)
                        {
                            // Configurations without a display length are skipped; they neither
                            // end nor extend a run.
                            if (config.LayoutConfigurations[i].StandLengthDisplay != null)
                            {
                                if (config.LayoutConfigurations[i].StandLengthDisplay.CellInstallationLenght != lastLength)
                                {
                                    // Lengths are stored in metres and converted to the target
                                    // unit, then rounded to a whole number. The unit text is the
                                    // enum name in lower case.
                                    result += string.Format(" + {0} x {1} L={2} {3}",config.BatteryNumber* nbLength, config.StandModel.StandModelPartNumber, Math.Round(MetricConvertHelper.Instance.ConvertLength(lastLength, UnitLength.METER, unit),0), (unit.ToString()).ToLower());
                                    nbLength = 1;
                                    lastLength = config.LayoutConfigurations[i].StandLengthDisplay.CellInstallationLenght;
                                }
                                else
                                {
                                    nbLength ++;
                                }
                            }
                        }
                        // The last run has no later change of length to trigger its segment, so it
                        // is appended after the loop.
                        result += string.Format(" + {0} x {1} L={2} {3}",config.BatteryNumber* nbLength, config.StandModel.StandModelPartNumber, Math.Round(MetricConvertHelper.Instance.ConvertLength(lastLength, UnitLength.METER, unit), 0), (unit.ToString()).ToLower());
                    }
                }
            }
            // The result is written onto the configuration rather than returned, which is why
            // callers read BatteryFullDesignationWithStandLength afterwards.
            config.BatteryFullDesignationWithStandLength = result;
        }

        /// <summary>
        /// Merges the packaging results of all configurations. Results with the same packing box
        /// and packaging type become one entry whose volume, weight and quantity are summed, and
        /// whose UN numbers are the distinct non-empty values joined by commas. Example: quantities
        /// 2 and 3 for the same box and type give one entry with quantity 5.
        /// </summary>
        public PackagingDetailDataTable MapPackaging(EntityCollection<Configuration> obj, CultureInfo ci)
        {
            PackagingDetailDataTable dtPackaging = new PackagingDetailDataTable();
            List<PackagingConfig> lst = new List<PackagingConfig>();
            foreach (var item in obj)
            {
                lst.AddRange(item.Packaging.PackagingConfigResults);
            }
            // The grouping key is an anonymous type, so two results fall into the same group when
            // the Equals of PackingBoxe and of PackagingType both match. The merged list is
            // ordered by packaging type, then by box volume from largest to smallest.
            lst = lst.GroupBy(p => new { p.PackingBoxe, p.PackagingType }).Select(pc => new PackagingConfig()
            {
                PackagingType = pc.First().PackagingType,
                Volume = pc.Sum(c => c.Volume),
                Weight = pc.Sum(c => c.Weight),
                Quantity = pc.Sum(c => c.Quantity),
                PackingBoxe = pc.First().PackingBoxe,
                UNNumber = string.Join(",", pc.Where(u => !String.IsNullOrEmpty(u.UNNumber)).Select(z => z.UNNumber).Distinct())
            }).OrderBy(c => c.PackagingType).ThenByDescending(d => d.PackingBoxe.Volume).ToList();

            MappingEntityToDataSetTools.ConvertManyToDataTable(lst, ref dtPackaging);
            return dtPackaging;
        }

        /// <summary>
        /// Converts a single packaging's results as they are, without merging or sorting.
        /// </summary>
        public PackagingDetailDataTable MapPackaging(Packaging obj)
        {
            PackagingDetailDataTable dtPackaging = new PackagingDetailDataTable();
            List<PackagingConfig> lst = obj.PackagingConfigResults.ToList();
            MappingEntityToDataSetTools.ConvertManyToDataTable(lst, ref dtPackaging);
            return dtPackaging;
        }

        /// <summary>
        /// One-row conversion of the cell datasheet's main data.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.CellDataDataTable MapCellDataSheet(CellDataSheet obj)
        {
            BasicsDataAccess.DsReportCellDataSheet.CellDataDataTable dtCellDataSheet = new BasicsDataAccess.DsReportCellDataSheet.CellDataDataTable();

            MappingEntityToDataSetTools.ConvertOneToDataTable(obj, ref dtCellDataSheet);
            return dtCellDataSheet;
        }

        /// <summary>
        /// Splits a datasheet's standard blocks between two columns. The left column takes
        /// positions 0, 2, 4 of the filtered list and the right column positions 1, 3, 5. Example:
        /// 5 blocks give 3 left rows and 2 right rows.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.CellBlockDataTable MapBlocks(Element element, bool isLeft, bool hideNonStd, CultureInfo ci)
        {
            BasicsDataAccess.DsReportCellDataSheet.CellBlockDataTable dtBlock = new BasicsDataAccess.DsReportCellDataSheet.CellBlockDataTable();
            int nbRows = 0;
            // Only standard cells with a non-zero block length that pass Block.HideNonStdBlock are
            // kept. Distinct removes repeated entries before the positions are assigned.
            var blocks = element.Blocks.Where(c => c.StdCell && c.BlockLength != 0 && Block.HideNonStdBlock(c, hideNonStd)).Distinct().ToList();
            if (!isLeft)
            {
                nbRows = 1;
                // A single block belongs to the left column only, so the right column returns an
                // empty table.
                if (blocks.Count == 1)
                    return dtBlock;
            }

            for (int i = nbRows; i < blocks.Count; i += 2)
            {
                BasicsDataAccess.DsReportCellDataSheet.CellBlockRow row = dtBlock.NewCellBlockRow();
                string designation;
                // BlockIndex 1 is labelled "Length" and others "Block length - N cells". Both
                // strings are translation keys for GetMulilangueLibelle, which returns the key
                // itself when no translation exists.
                if (blocks[i].BlockIndex == 1)
                    designation = "Length";
                else
                    designation = string.Format("Block length - {0} cells", blocks[i].BlockIndex);

                row.Designation = GetMulilangueLibelle(designation, ci);
                // The block length is cast to decimal to fit the column type.
                row.Length = (decimal)blocks[i].Length;
                dtBlock.AddCellBlockRow(row);
            }
            return dtBlock;
        }

        /// <summary>
        /// One row per MultiPaging entry, with a 1-based ID in enumeration order, the entry key as
        /// Cell and its value as Page.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.DatasheetPagingDataTable MapCellDataSheetPaging(CellDataSheet obj)
        {
            BasicsDataAccess.DsReportCellDataSheet.DatasheetPagingDataTable dtDataSheetPaging = new BasicsDataAccess.DsReportCellDataSheet.DatasheetPagingDataTable();
            int id = 0;
            foreach (var item in obj.MultiPaging)
            {
                id++;
                BasicsDataAccess.DsReportCellDataSheet.DatasheetPagingRow row = dtDataSheetPaging.NewDatasheetPagingRow();
                row.ID = id;
                row.Cell = item.Key;
                row.Page = item.Value;
                dtDataSheetPaging.AddDatasheetPagingRow(row);
            }

            return dtDataSheetPaging;
        }
        
        /// <summary>
        /// Converts the datasheet's performance list directly.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.PerformanceDataDataTable MapCellDataSheetPerformences(CellDataSheet obj)
        {
            BasicsDataAccess.DsReportCellDataSheet.PerformanceDataDataTable dtPerformances = new BasicsDataAccess.DsReportCellDataSheet.PerformanceDataDataTable();

            MappingEntityToDataSetTools.ConvertManyToDataTable(obj.Performances, ref dtPerformances);
            return dtPerformances;
        }

        /// <summary>
        /// Converts the constant-power performance list directly.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.PerformanceCPDataDataTable MapCellDataSheetPerformencesCP(CellDataSheet obj)
        {
            BasicsDataAccess.DsReportCellDataSheet.PerformanceCPDataDataTable dtPerformances = new BasicsDataAccess.DsReportCellDataSheet.PerformanceCPDataDataTable();

            MappingEntityToDataSetTools.ConvertManyToDataTable(obj.PerformancesCP, ref dtPerformances);
            return dtPerformances;
        }

        /// <summary>
        /// Converts the Kt factor list directly.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.KtFactorDataDataTable MapCellDataSheetKtFactorData(CellDataSheet obj)
        {
            BasicsDataAccess.DsReportCellDataSheet.KtFactorDataDataTable dtKtFactorData = new BasicsDataAccess.DsReportCellDataSheet.KtFactorDataDataTable();
            MappingEntityToDataSetTools.ConvertManyToDataTable(obj.KtFactor, ref dtKtFactorData);
            return dtKtFactorData;
        }

        /// <summary>
        /// Converts the constant-power Kt factor list directly.
        /// </summary>
        public BasicsDataAccess.DsReportCellDataSheet.KtFactorCPDataDataTable MapCellDataSheetKtFactorCPData(CellDataSheet obj)
        {
            BasicsDataAccess.DsReportCellDataSheet.KtFactorCPDataDataTable dtKtFactorCPData = new BasicsDataAccess.DsReportCellDataSheet.KtFactorCPDataDataTable();
            MappingEntityToDataSetTools.ConvertManyToDataTable(obj.KtFactorCP, ref dtKtFactorCPData);
            return dtKtFactorCPData;
        }

        /// <summary>
        /// For each competitor configuration of the original system, adds performance rows for its
        /// Kt factors and then for the concurrent configuration's Kt factors, all with the same
        /// RangeOrder. The concurrent configuration's rows are therefore added again for every
        /// original configuration, each time with the current RangeOrder.
        /// </summary>
        public BasicsDataAccess.DsCurve.PerformanceDataTable MapPerformanceCurveOld(User user, SystemIEEE originalSystemIEEEUPS, ConfigurationIEEE concurrentConfigIEEEUPS)
        {
            double finalVoltage;
            BasicsDataAccess.DsCurve.PerformanceDataTable dtPerformance = new BasicsDataAccess.DsCurve.PerformanceDataTable();
            int rowOrder = 1;
            // Kt factors are filtered by type: "CP" when the system's discharge type is
            // DischargeType.CP, otherwise "CC".
            string type = "CC";
            if (originalSystemIEEEUPS.DischargeType == DischargeType.CP)
            {
                type = "CP";
            }
            foreach (var item in originalSystemIEEEUPS.ConfigurationsForCompetitor)
            {
                // The cast needs every entry of ConfigurationsForCompetitor to be a
                // ConfigurationIEEE.
                ConfigurationIEEE originalConfig = (ConfigurationIEEE)item;
                finalVoltage = originalConfig.EndVoltageCompetitor;
                // The end voltage is snapped to one of four tabulated values: up to 1.025 gives
                // 1.0, up to 1.075 gives 1.05, up to 1.12 gives 1.1, and anything higher gives
                // 1.14. Example: 1.09 becomes 1.1. A factor matches only when its
                // KtFactorEndVoltage equals the snapped value exactly.
                if (finalVoltage <= 1.025)
                    finalVoltage = 1.0;
                else if (finalVoltage <= 1.075)
                    finalVoltage = 1.05;
                else if (finalVoltage <= 1.12)
                    finalVoltage = 1.1;
                else
                    finalVoltage = 1.14;

                // Keeps Kt factors with the snapped end voltage, the element's module type and the
                // discharge type, with times up to 36000 and excluding times 10 and 2700. The
                // original's list is ordered with the longest time first.
                var lstKtOriginal = originalConfig.CellRange.KtCharging.KtFactors.Where(kt => kt.KtFactorEndVoltage == finalVoltage && kt.TypeModuleReference == originalConfig.Element.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 10 && kt.KtFactorTime != 2700 && kt.Type == type).OrderByDescending(x => x.KtFactorTime).ToList();

                foreach (var kt in lstKtOriginal)
                {
                    // IsFloating is set on the element from the configuration before each test,
                    // because the test and GetPerformanceRow both read it to choose between Kt and
                    // KtWithoutFloating.
                    originalConfig.Element.IsFloating = originalConfig.Floating;
                    // A factor whose applicable Kt value is zero is skipped, since
                    // GetPerformanceRow divides by that value.
                    if ((originalConfig.Element.IsFloating && kt.Kt == 0) || (!originalConfig.Element.IsFloating && kt.KtWithoutFloating == 0))
                        continue;

                    BasicsDataAccess.DsCurve.PerformanceRow detail = GetPerformanceRow(dtPerformance, user, originalConfig.Element, kt, finalVoltage);
                    detail.RangeOrder = rowOrder;
                    dtPerformance.AddPerformanceRow(detail);
                }

                // The concurrent configuration's end voltage is snapped with the same thresholds.
                finalVoltage = concurrentConfigIEEEUPS.FinalVoltageCell;
                if (finalVoltage <= 1.025)
                    finalVoltage = 1.0;
                else if (finalVoltage <= 1.075)
                    finalVoltage = 1.05;
                else if (finalVoltage <= 1.12)
                    finalVoltage = 1.1;
                else
                    finalVoltage = 1.14;
                // The concurrent list uses the same filters but is not sorted.
                var lstKtConcurrent = concurrentConfigIEEEUPS.CellRange.KtCharging.KtFactors.Where(kt => kt.KtFactorEndVoltage == finalVoltage && kt.TypeModuleReference == concurrentConfigIEEEUPS.Element.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 10 && kt.KtFactorTime != 2700 && kt.Type == type).ToList();

                foreach (var kt in lstKtConcurrent)
                {
                    concurrentConfigIEEEUPS.Element.IsFloating = concurrentConfigIEEEUPS.Floating;
                    if ((concurrentConfigIEEEUPS.Element.IsFloating && kt.Kt == 0) || (!concurrentConfigIEEEUPS.Element.IsFloating && kt.KtWithoutFloating == 0))
                        continue;

                    BasicsDataAccess.DsCurve.PerformanceRow detail = GetPerformanceRow(dtPerformance, user, concurrentConfigIEEEUPS.Element, kt, finalVoltage);
                    detail.RangeOrder = rowOrder;
                    dtPerformance.AddPerformanceRow(detail);
                }
                // RangeOrder goes up once per original configuration, grouping its rows with the
                // concurrent rows added in the same pass.
                rowOrder++;
            }

            return dtPerformance;
        }

        /// <summary>
        /// Works in two passes. The first counts, for each Kt factor time, how many filtered lists
        /// contain it; there are two lists per original configuration, its own and the concurrent
        /// one. The second pass emits rows only for times present in every list, so all curves
        /// share the same time points. Unlike MapPerformanceCurveOld, time 10 is kept and every
        /// list is sorted by ascending time.
        /// </summary>
        public BasicsDataAccess.DsCurve.PerformanceDataTable MapPerformanceCurve(User user, SystemIEEE originalSystemIEEEUPS, ConfigurationIEEE concurrentConfigIEEEUPS)
        {
            double finalVoltage;
            BasicsDataAccess.DsCurve.PerformanceDataTable dtPerformance = new BasicsDataAccess.DsCurve.PerformanceDataTable();
            int rowOrder = 1;
            // The Hashtable maps KtFactorTime to a boxed int count. nbList counts the lists and
            // goes up even when a list is empty.
            System.Collections.Hashtable hshList = new System.Collections.Hashtable();
            int nbList = 0;
            string type = "CC";
            if (originalSystemIEEEUPS.DischargeType == DischargeType.CP)
            {
                type = "CP";
            }
            foreach (var item in originalSystemIEEEUPS.ConfigurationsForCompetitor)
            {
                ConfigurationIEEE originalConfig = (ConfigurationIEEE)item;
                finalVoltage = originalConfig.EndVoltageCompetitor;
                if (finalVoltage <= 1.025)
                    finalVoltage = 1.0;
                else if (finalVoltage <= 1.075)
                    finalVoltage = 1.05;
                else if (finalVoltage <= 1.12)
                    finalVoltage = 1.1;
                else
                    finalVoltage = 1.14;
                var lstKtOriginal = originalConfig.CellRange.KtCharging.KtFactors.Where(kt => kt.KtFactorEndVoltage == finalVoltage && kt.TypeModuleReference == originalConfig.Element.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 2700 && kt.Type == type).OrderBy(x => x.KtFactorTime).ToList();

                foreach (var kt in lstKtOriginal)
                {
                    originalConfig.Element.IsFloating = originalConfig.Floating;
                    if ((originalConfig.Element.IsFloating && kt.Kt == 0) || (!originalConfig.Element.IsFloating && kt.KtWithoutFloating == 0))
                        continue;

                    // Example: one original configuration gives nbList 2. A time found in both
                    // lists reaches count 2 and is emitted, while a time found in only one list
                    // stays at 1 and is dropped.
                    if (hshList.ContainsKey(kt.KtFactorTime))
                        hshList[kt.KtFactorTime] = (int)hshList[kt.KtFactorTime] + 1;
                    else
                        hshList.Add(kt.KtFactorTime, 1);
                }
                // The list counter goes up after each list, whether or not the list added any
                // times.
                nbList++;
                finalVoltage = concurrentConfigIEEEUPS.FinalVoltageCell;
                if (finalVoltage <= 1.025)
                    finalVoltage = 1.0;
                else if (finalVoltage <= 1.075)
                    finalVoltage = 1.05;
                else if (finalVoltage <= 1.12)
                    finalVoltage = 1.1;
                else
                    finalVoltage = 1.14;
                // Same filters as the original list, applied to the concurrent configuration's
                // cell range and element.
                var lstKtConcurrent = concurrentConfigIEEEUPS.CellRange.KtCharging.KtFactors.Where(kt => kt.KtFactorEndVoltage == finalVoltage && kt.TypeModuleReference == concurrentConfigIEEEUPS.Element.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 2700 && kt.Type == type).OrderBy(x => x.KtFactorTime).ToList();

                foreach (var kt in lstKtConcurrent)
                {
                    concurrentConfigIEEEUPS.Element.IsFloating = concurrentConfigIEEEUPS.Floating;
                    if ((concurrentConfigIEEEUPS.Element.IsFloating && kt.Kt == 0) || (!concurrentConfigIEEEUPS.Element.IsFloating && kt.KtWithoutFloating == 0))
                        continue;

                    if (hshList.ContainsKey(kt.KtFactorTime))
                        hshList[kt.KtFactorTime] = (int)hshList[kt.KtFactorTime] + 1;
                    else
                        hshList.Add(kt.KtFactorTime, 1);
                }
                nbList++;
            }

            // The second pass repeats the filtering of the first so that it sees the same lists. A
            // change to the filters must be made in both passes, or the counts and the emitted
            // rows stop matching.
            foreach (var item in originalSystemIEEEUPS.ConfigurationsForCompetitor)
            {
                ConfigurationIEEE originalConfig = (ConfigurationIEEE)item;
                finalVoltage = originalConfig.EndVoltageCompetitor;
                if (finalVoltage <= 1.025)
                    finalVoltage = 1.0;
                else if (finalVoltage <= 1.075)
                    finalVoltage = 1.05;
                else if (finalVoltage <= 1.12)
                    finalVoltage = 1.1;
                else
                    finalVoltage = 1.14;
                var lstKtOriginal = originalConfig.CellRange.KtCharging.KtFactors.Where(kt => kt.KtFactorEndVoltage == finalVoltage && kt.TypeModuleReference == originalConfig.Element.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 2700 && kt.Type == type).OrderBy(x => x.KtFactorTime).ToList();

                foreach (var kt in lstKtOriginal)
                {
                    originalConfig.Element.IsFloating = originalConfig.Floating;
                    if ((originalConfig.Element.IsFloating && kt.Kt == 0) || (!originalConfig.Element.IsFloating && kt.KtWithoutFloating == 0))
                        continue;

                    // A time is emitted only when its count equals nbList. The row gets
                    // RangeOrder, which goes up once per original configuration.
                    if (hshList.ContainsKey(kt.KtFactorTime) && (int)hshList[kt.KtFactorTime] == nbList)
                    {
                        BasicsDataAccess.DsCurve.PerformanceRow detail = GetPerformanceRow(dtPerformance, user, originalConfig.Element, kt, finalVoltage);
                        detail.RangeOrder = rowOrder;
                        dtPerformance.AddPerformanceRow(detail);
                    }
                }

                finalVoltage = concurrentConfigIEEEUPS.FinalVoltageCell;
                if (finalVoltage <= 1.025)
                    finalVoltage = 1.0;
                else if (finalVoltage <= 1.075)
                    finalVoltage = 1.05;
                else if (finalVoltage <= 1.12)
                    finalVoltage = 1.1;
                else
                    finalVoltage = 1.14;
                var lstKtConcurrent = concurrentConfigIEEEUPS.CellRange.KtCharging.KtFactors.Where(kt => kt.KtFactorEndVoltage == finalVoltage && kt.TypeModuleReference == concurrentConfigIEEEUPS.Element.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 2700 && kt.Type == type).OrderBy(x => x.KtFactorTime).ToList();

                foreach (var kt in lstKtConcurrent)
                {
                    concurrentConfigIEEEUPS.Element.IsFloating = concurrentConfigIEEEUPS.Floating;
                    if ((concurrentConfigIEEEUPS.Element.IsFloating && kt.Kt == 0) || (!concurrentConfigIEEEUPS.Element.IsFloating && kt.KtWithoutFloating == 0))
                        continue;

                    // The concurrent configuration's matching rows are added again on every pass
                    // of the outer loop, with the current RangeOrder.
                    if (hshList.ContainsKey(kt.KtFactorTime) && (int)hshList[kt.KtFactorTime] == nbList)
                    {
                        BasicsDataAccess.DsCurve.PerformanceRow detail = GetPerformanceRow(dtPerformance, user, concurrentConfigIEEEUPS.Element, kt, finalVoltage);
                        detail.RangeOrder = rowOrder;
                        dtPerformance.AddPerformanceRow(detail);
                    }
                }
                rowOrder++;
            }

            return dtPerformance;
        }

        /// <summary>
        /// Performance curve from module
        /// </summary>
        /// <param name="user"></param>
        /// <param name="elements"></param>
        /// <param name="finalVoltage"></param>
        /// <returns></returns>
        public BasicsDataAccess.DsCurve.PerformanceDataTable MapPerformanceModule(User user, List<Element> elements, double finalVoltage)
        {
            // For each element, reads the competitor range with the same part number from the
            // reference context and selects its "CC" Kt factors near finalVoltage. Only times
            // shared by every element that has at least one factor produce rows. Elements whose
            // range is not found are ignored in both passes.
            BasicsDataAccess.DsCurve.PerformanceDataTable dtPerformance = new BasicsDataAccess.DsCurve.PerformanceDataTable();
            System.Collections.Hashtable hshList = new System.Collections.Hashtable();
            int nbList = 0;
            double finalVoltageMin = finalVoltage;
            double finalVoltageMax = finalVoltage;
            string type = "CC";
            // A requested 1.14 widens the accepted end-voltage band to 1.14 to 1.15; any other
            // value must match exactly.
            if (finalVoltageMin == 1.14)
            {
                finalVoltageMax = 1.15;
            }
            foreach (var elem in elements)
            {
                var cellRange = _refDataContext.LstCellRangeCompetitors.FirstOrDefault(c => c.RangePartNumber == elem.RangePartNumber);
                if (cellRange != null)
                {
                    var lstKts = cellRange.KtCharging.KtFactors.Where(kt => (finalVoltageMin <= kt.KtFactorEndVoltage && kt.KtFactorEndVoltage <= finalVoltageMax) && kt.TypeModuleReference == elem.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 2700 && kt.Type == type).OrderBy(x => x.KtFactorTime).ToList();
                    // nbList counts only elements whose filtered list is not empty.
                    // MapPerformanceCurve, in contrast, counts empty lists too.
                    if (lstKts.Count >= 1)
                    {
                        nbList++;
                    }
                    foreach (var kt in lstKts)
                    {
                        // Zero Kt values are skipped before counting, so a time with only zero
                        // values for an element does not count for that element.
                        if (elem.IsFloating && kt.Kt == 0)
                            continue;
                        if (!elem.IsFloating && kt.KtWithoutFloating == 0)
                            continue;

                        if (hshList.ContainsKey(kt.KtFactorTime))
                            hshList[kt.KtFactorTime] = (int)hshList[kt.KtFactorTime] + 1;
                        else
                            hshList.Add(kt.KtFactorTime, 1);
                    }
                }
            }
            // The second pass repeats the same lookup and filters so that it sees the same lists
            // as the counting pass.
            foreach (var elem in elements)
            {
                var cellRange = _refDataContext.LstCellRangeCompetitors.FirstOrDefault(c => c.RangePartNumber == elem.RangePartNumber);
                if (cellRange != null)
                {
                    var lstKts = cellRange.KtCharging.KtFactors.Where(kt => (finalVoltageMin <= kt.KtFactorEndVoltage && kt.KtFactorEndVoltage <= finalVoltageMax) && kt.TypeModuleReference == elem.TypeModule && kt.KtFactorTime <= 36000 && kt.KtFactorTime != 2700 && kt.Type == type).OrderBy(x => x.KtFactorTime).ToList();

                    foreach (var kt in lstKts)
                    {
                        if (elem.IsFloating && kt.Kt == 0)
                            continue;
                        if (!elem.IsFloating && kt.KtWithoutFloating == 0)
                            continue;

                        // Example: three elements with non-empty lists give nbList 3, and a time
                        // with count 3 gets one row per element. Rows are labelled with
                        // finalVoltageMin and get no RangeOrder.
                        if (hshList.ContainsKey(kt.KtFactorTime) && (int)hshList[kt.KtFactorTime] == nbList)
                        {
                            BasicsDataAccess.DsCurve.PerformanceRow detail = GetPerformanceRow(dtPerformance, user, elem, kt, finalVoltageMin);
                            dtPerformance.AddPerformanceRow(detail);
                        }
                    }
                }
            }
            return dtPerformance;
        }

        /// <summary>
        /// Creates, but does not add, a performance row for one element and Kt factor. Callers set
        /// RangeOrder when they need it and add the row themselves.
        /// </summary>
        private BasicsDataAccess.DsCurve.PerformanceRow GetPerformanceRow(BasicsDataAccess.DsCurve.PerformanceDataTable dt, User user, Element element, KtFactor ktFactor, double finalVoltage)
        {
            BasicsDataAccess.DsCurve.PerformanceRow detail = dt.NewPerformanceRow();
            // The label suffix depends on IsFloating, which callers set just before calling.
            if (element.IsFloating)
                detail.CellRange = element.EquippedElementDesignation + " (Float)";
            else
                detail.CellRange = element.EquippedElementDesignation + " (Constant current)";
            detail.KtFactorTime = ktFactor.KtFactorTime;
            detail.KtFactorEndVoltage = ktFactor.KtFactorEndVoltage;
            detail.RatedCapacity = element.RatedCapacity;
            // The chosen Kt value is read through .Value. Callers skip zero values before reaching
            // this point.
            detail.Kt = element.IsFloating ? (double)ktFactor.Kt.Value : (double)ktFactor.KtWithoutFloating.Value;

            // Time display: under 60 in seconds, under 3600 in whole minutes, otherwise in whole
            // hours. The division is integer division, so 5400 shows as "1 h" and 90 as "1 m".
            if (ktFactor.KtFactorTime < 60)
            {
                detail.TimeUnit = 's';
                detail.Time = ktFactor.KtFactorTime;
            }
            else if (ktFactor.KtFactorTime >= 60 && ktFactor.KtFactorTime < 3600)
            {
                detail.TimeUnit = 'm';
                detail.Time = ktFactor.KtFactorTime / 60;
            }
            else if (ktFactor.KtFactorTime >= 3600)
            {
                detail.TimeUnit = 'h';
                detail.Time = ktFactor.KtFactorTime / 3600;
            }
            detail.TimeWithUnit = detail.Time.ToString() + " " + detail.TimeUnit.ToString();

            // The rated capacity cancels out, leaving KtFactorTime / 3600 / Kt * 100. Example: Kt
            // 2 and time 7200 give 7200 / 3600 / 2 * 100 = 100.
            detail.Performance = element.RatedCapacity / detail.Kt * (ktFactor.KtFactorTime) / 3600 / element.RatedCapacity * 100;
            detail.UserID = user.UserID;
            // KtFactorFormatdate is tomorrow's date at midnight plus KtFactorTime seconds, so the
            // time of day of this DateTime carries the duration.
            DateTime date = DateTime.Now.AddDays(1).Date + new TimeSpan(0, 0, detail.KtFactorTime);
            detail.KtFactorFormatdate =  date ;
            return detail;
        }
        
        /// <summary>
        /// Mapping des partlist par configuration
        /// </summary>
        /// <param name="ci"></param>
        /// <param name="_user"></param>
        /// <param name="_project"></param>
        /// <param name="systemPartList"></param>
        /// <param name="currentConfig"></param>
        /// <returns></returns>
        public OrderPartListDataTable MapOrderPartList(CultureInfo ci, User _user, Project _project, SystemData systemPartList, Configuration currentConfig)
        {
            // Fills display fields of the configuration's part list (title, stand summary,
            // translated packed type, charge state and language) and converts it into one order
            // part list row. The part list object owned by currentConfig is modified.
            OrderPartListDataTable dt = new OrderPartListDataTable();
            var _orderPartList = currentConfig.PartList;

            int nbBlocsPart = 0;
            // The variant designations are resolved as in MapConfiguration: each variant is first
            // replaced by the object its Copy() returns.
            if (_orderPartList.ElectrolyteVariant != null)
            {
                _orderPartList.ElectrolyteVariant = _orderPartList.ElectrolyteVariant.Copy();
                _orderPartList.ElectrolyteVariant.Designation = GetElectrolyteReference(_refDataContext?.LstElectrolyteTypes, currentConfig.CellRange,_orderPartList.ElectrolyteVariant);
            }
            if (_orderPartList.CellContainerMaterial != null)
            {
                _orderPartList.CellContainerMaterial = _orderPartList.CellContainerMaterial.Copy();
                _orderPartList.CellContainerMaterial.Designation = GetContainerMaterialReference(_refDataContext?.LstContainerMaterials, _orderPartList.CellContainerMaterial);
            }

            // The salesman id comes from the user's preference, and the name and reference columns
            // are set to the literal "??". Customer name and reference come from the project.
            _orderPartList.SalesmanID = _user.Preference.SalesmanID;
            _orderPartList.SalesmanNameWith = "??";
            _orderPartList.SalesmanReferenceWith = "??";
            _orderPartList.CustomerName = _project.CustomerName;
            _orderPartList.CustomerSiebelReference = _project.ProjectCustomerReference;
            string label = "";
            String addKitParts = "";
            String twoTiersStands = "";
            // Lines flagged ForFactory are left out of both the title count and the stand summary.
            var lstLines = _orderPartList.Details.Where(d => d.ForFactory == false).ToList();

            // The title is built only when the part list has an equipped element part number;
            // otherwise it stays empty.
            if (!String.IsNullOrEmpty(_orderPartList.EquippedElementPartNumber))
            {
                addKitParts = _orderPartList.EquippedElementDesignation;
                int cellsNumber = 0;
                // The cell count adds up the quantities of cell block lines that have a
                // description, weighting each by the BlockIndex of the element block with the same
                // part number. Example: 3 of a block with BlockIndex 4 plus 2 of a part not found
                // among the blocks give 3 * 4 + 2 = 14.
                foreach (var partListDetail in lstLines)
                {
                    if (partListDetail.Type >= PartListRowType.CellBlock1 && partListDetail.Type <= PartListRowType.CellBlock10 && !String.IsNullOrEmpty(partListDetail.Description))
                    {
                        var block = currentConfig.Element.Blocks.FirstOrDefault(c => c.PartNumber == partListDetail.PartNumber);
                        if (block != null)
                            cellsNumber += partListDetail.Quantity * block.BlockIndex;
                        else
                            cellsNumber += partListDetail.Quantity;
                    }
                }

                label = addKitParts;

                if (currentConfig.BatteryNumber > 1)
                {
                    // With several batteries the title shows cells per battery, rounded by
                    // Decimal.Round, whose default rounds midpoints to even. 14 cells over 4
                    // batteries is 3.5, which becomes 4 and gives "4 x 4 x designation"; 10 over 4
                    // is 2.5, which becomes 2.
                    nbBlocsPart = (int)Decimal.Round((decimal)cellsNumber / currentConfig.BatteryNumber, 0);

                    label = currentConfig.BatteryNumber.ToString() + " x " + nbBlocsPart.ToString() + " x " + label;
                }
                else
                {
                    // With one battery the whole count leads the label, e.g. "14 x designation".
                    label = cellsNumber.ToString() + " x " + label;
                }

                // Layout text is added only when the part list is output on stand details or on
                // stand configuration.
                if(_orderPartList.OutputTypeReference == OutputType.OnStandDetails || _orderPartList.OutputTypeReference == OutputType.OnStandConfiguration)
                {
                    if (currentConfig.LayoutType.HasValue)
                    {
                        if (currentConfig.LayoutType == LayoutType.RowsTiers)
                        {
                            // The translated format strings receive counts and plural suffixes in
                            // this order: RowsTiers gets rows, tiers, tier plural, row plural;
                            // StepTiers gets steps, tiers, tier plural, step plural. A count above
                            // 1 supplies "s".
                            label += " (" + String.Format(GetMulilangueLibelle("RowsTiersEdition", ci), currentConfig.StandModel.NbRows, currentConfig.StandModel.NbTiers, currentConfig.StandModel.NbTiers > 1 ? "s" : "", currentConfig.StandModel.NbRows > 1 ? "s" : "") + ")";
                        }
                        else
                        {
                            label += " (" + String.Format(GetMulilangueLibelle("StepTiersEdition", ci), currentConfig.StandModel.NbSteps, currentConfig.StandModel.NbTiers, currentConfig.StandModel.NbTiers > 1 ? "s" : "", currentConfig.StandModel.NbSteps > 1 ? "s" : "") + ")";
                        }
                    }
                    else
                    {
                        // Without a layout type the suffix combines the translated OnFloor and
                        // Rows labels with the part list's row number.
                        label += " (" + GetMulilangueLibelle("OnFloor", ci) + ", " + _orderPartList.RowNumber + " " + GetMulilangueLibelle("Rows", ci) + ")";
                    }
                }
            }
            _orderPartList.Titre = label;

            nbBlocsPart = 0;
            // Builds the stand summary. nbBlocsPart is reused as a per-line counter, so a line
            // break follows every second stand part. Example: parts A (1), B (2), C (1) give "A +
            // 2 x B\r\n + C", and quantities of 1 get no prefix.
            foreach (var partListDetail in lstLines)
            {
                // Only StandPart1 to StandPart8 rows that have a description are included.
                if (partListDetail.Type >= PartListRowType.StandPart1 && partListDetail.Type <= PartListRowType.StandPart8 && !string.IsNullOrEmpty(partListDetail.Description))
                {
                    if (!String.IsNullOrEmpty(twoTiersStands) && twoTiersStands != " + ")
                    {
                        twoTiersStands += " + ";
                    }
                    if (partListDetail.Quantity > 1 )
                    {
                        twoTiersStands += partListDetail.Quantity + " x ";
                    }
                    twoTiersStands += partListDetail.Description;
                    nbBlocsPart++;
                    if (nbBlocsPart > 1)
                    {
                        twoTiersStands += "\r\n";
                        nbBlocsPart = 0;
                    }
                }
            }

            if (_orderPartList.WithoutStand == true)
            {
                // WithoutStand adds the translated "Without stand" label in parentheses on a new
                // line.
                twoTiersStands += "\r\n" + "(" + GetMulilangueLibelle("Without stand",ci) + ")";
            }

            // When a designation exists it replaces the part number in the display column.
            if (!String.IsNullOrEmpty(_orderPartList.EquippedElementDesignation))
            {
                _orderPartList.EquippedElementPartNumberWith = _orderPartList.EquippedElementDesignation;
            }
        
            _orderPartList.TitreChantier = twoTiersStands;

            string labelVal = "";
            // The packed type label is resolved only when a packed type reference is set;
            // otherwise PackedTypeReferenceWith keeps its current value.
            if (!String.IsNullOrEmpty(_orderPartList.PackedTypeReference))
            {
                PackedType pt = _refDataContext==null?null: _refDataContext.LstPackedTypes.FirstOrDefault(p => p.PackedTypeReference == _orderPartList.PackedTypeReference);

                if (pt != null)
                {
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        case "en":
                            if (!String.IsNullOrEmpty(pt.PackedTypeDesignation))
                                labelVal = pt.PackedTypeDesignation;
                            break;
                        case "fr":
                            if (!String.IsNullOrEmpty(pt.PackedTypeDesignationL2))
                                labelVal = pt.PackedTypeDesignationL2;
                            break;
                        default:
                            if (!String.IsNullOrEmpty(pt.PackedTypeDesignation))
                                labelVal = pt.PackedTypeDesignation;
                            break;
                    }
                }

                _orderPartList.PackedTypeReferenceWith = labelVal;
            }

            labelVal = "";
            // The charge state reference goes through an integer, as in MapStandConfiguration. The
            // label is empty when nothing matches or there is no context.
            ChargeState st =  _refDataContext==null?null: _refDataContext.LstChargeStates.FirstOrDefault(p => p.ChargeStateReference == Convert.ToInt32(_orderPartList.ChargeStateReference).ToString());

            if (st != null)
            {
                switch (ci.TwoLetterISOLanguageName)
                {
                    case "en":
                        if (!String.IsNullOrEmpty(st.ChargeStateDesignation))
                            labelVal = st.ChargeStateDesignation;
                        break;
                    case "fr":
                        if (!String.IsNullOrEmpty(st.ChargeStateDesignationL2))
                            labelVal = st.ChargeStateDesignationL2;
                        break;
                    default:
                        if (!String.IsNullOrEmpty(st.ChargeStateDesignation))
                            labelVal = st.ChargeStateDesignation;
                        break;
                }
            }

            _orderPartList.ChargeStateReferenceWith = labelVal;

            // The language label follows the same rule: "fr" reads the L2 designation, and every
            // other language reads the primary one.
            Language lg = _refDataContext==null ?null: _refDataContext.LstLanguages.FirstOrDefault(p => p.LanguageReference == _orderPartList.LanguageReference);
            labelVal = "";
            if (lg != null)
            {
                switch (ci.TwoLetterISOLanguageName)
                {
                    case "en":
                        if (!String.IsNullOrEmpty(lg.LanguageDesignation))
                            labelVal = lg.LanguageDesignation;
                        break;
                    case "fr":
                        if (!String.IsNullOrEmpty(lg.LanguageDesignationL2))
                            labelVal = lg.LanguageDesignationL2;
                        break;
                    default:
                        if (!String.IsNullOrEmpty(lg.LanguageDesignation))
                            labelVal = lg.LanguageDesignation;
                        break;
                }
            }
            _orderPartList.LanguageReferenceWith = labelVal;

            // All labels are set before this call, because the conversion copies the part list as
            // it stands.
            MappingEntityToDataSetTools.ConvertOneToDataTable(_orderPartList, ref dt);

            return dt;
        }

        /// <summary>
        /// Produces one order row per configuration that has a part list, in PartListNumber order.
        /// Each row is made by calling the single-configuration overload and importing its first
        /// row.
        /// </summary>
        public OrderPartListDataTable MapOrderPartList(CultureInfo ci, User _user, Project _project, SystemData systemPartList)
        {
            OrderPartListDataTable  dt = new OrderPartListDataTable();

            // The system's Configurations are replaced by the filtered, sorted collection, so
            // after this call the SystemData passed in keeps only configurations that have a part
            // list.
            systemPartList.Configurations = new EntityCollection<Configuration>(systemPartList.Configurations.Where(c => c.PartList != null).OrderBy(o => o.PartList.PartListNumber).ToList());

            foreach (var currentConfig in systemPartList.Configurations)
            {
                OrderPartListDataTable dt2 = MapOrderPartList(ci, _user, _project, systemPartList, currentConfig);
                // Skipped when the per-configuration table comes back without rows.
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    OrderPartListRow row = (OrderPartListRow)dt2.Rows[0];

                    // The reference column is set to the battery number and full designation, e.g.
                    // "2 x " followed by the designation.
                    row.OrderPartListReference = currentConfig.BatteryNumber.ToString() + " x " + currentConfig.BatteryFullDesignation;
                    // ImportRow copies the row, because a row belongs to one table and dt2 is a
                    // separate table.
                    dt.ImportRow(row);
                }
            }

            return dt;
        }

        /// <summary>
        /// Builds one flat detail list across configurations: a principal line per configuration
        /// (TechnicalOrder 0), its part lines and accessories (TechnicalOrder 1), and its checked
        /// tests (TechnicalOrder 3), then sorts everything. Each configuration's PartList is
        /// dereferenced without a check, so every configuration must have one.
        /// </summary>
        public System.Data.DataTable MapOrderPartListDetails(CultureInfo ci, User _user, Project _project, SystemData systemPartList)
        {
            OrderPartListDetailsDataTable dt = new OrderPartListDetailsDataTable();
            foreach (var currentConfig in systemPartList.Configurations)
            {
                OrderPartListDetailsRow row = dt.NewOrderPartListDetailsRow();
                // The principal line describes the whole battery system with the part list's label
                // and quantity. Its LineNumber is left unset.
                row.PartListNumber = (int)currentConfig.PartList.PartListNumber;
                row.PartNumber = currentConfig.PartList.BattSysLabel;
                row.Quantity = currentConfig.PartList.BattSysQuantity;
                row.Description = currentConfig.BatteryNumber +" x "+ currentConfig.BatteryFullDesignation;
                row.OrderID = currentConfig.PartList.OrderID;
                row.IsPrincipalLine = true;
                row.TechnicalOrder = 0;

                dt.AddOrderPartListDetailsRow(row);

                OrderPartListDetailsDataTable dt2 = MapOrderPartListDetails(ci, _user, _project, currentConfig);
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    foreach (OrderPartListDetailsRow r2 in dt2.Rows)
                    {
                        // The imported part lines are created with TechnicalOrder 0 by the
                        // per-configuration overload; here they are set to 1 so they sort after
                        // the principal line.
                        r2.TechnicalOrder = 1;
                        dt.ImportRow(r2);
                    }
                }

                // Accessory rows are rewritten as detail rows and keep their line numbers, so they
                // interleave with the part lines by number.
                OrderPartListAccessoryDataTable dt3 = MapOrderPartListAccessory(ci, _user, _project, currentConfig,currentConfig.PartList.PartListAccessories.ToList());
                if (dt3 != null && dt3.Rows.Count > 0)
                {
                    foreach (OrderPartListAccessoryRow r3 in dt3.Rows)
                    {
                        OrderPartListDetailsRow r4 = dt.NewOrderPartListDetailsRow();
                        r4.PartListNumber = r3.PartListNumber;
                        r4.PartNumber = r3.AccesssoryPartnumber;
                        r4.Quantity = r3.AccessoryQuantity;
                        r4.Description = r3.AccesssoryIDWith;
                        r4.OrderID = r3.OrderID;
                        r4.LineNumber = (int)r3.LineNumber;
                        r4.TechnicalOrder = 1;
                        dt.AddOrderPartListDetailsRow(r4);
                    }
                }

                // Null is passed for the part list argument; the tests are read from the
                // configuration.
                OrderPartListTestDataTable dt4 = MapOrderPartListTest(ci, _user, _project, null, currentConfig);
                if (dt4 != null && dt4.Rows.Count > 0)
                {
                    foreach (OrderPartListTestRow r4 in dt4.Rows)
                    {
                        OrderPartListDetailsRow r5 = dt.NewOrderPartListDetailsRow();
                        r5.PartListNumber = r4.PartListNumber;
                        r5.PartNumber = r4.TestPartNumber;
                        r5.Quantity = r4.Quantity;
                        r5.Description = r4.TestPartNumberWith;
                        r5.OrderID = r4.OrderID;
                        r5.TechnicalOrder = 3;
                        dt.AddOrderPartListDetailsRow(r5);
                    }
                }
            }  

            DataTable dt1 = dt.AsEnumerable().
                OrderBy(row => row.Field<int?>("PartListNumber")).
                ThenBy(row => row.Field<int?>("TechnicalOrder")).
                ThenBy(row => row.Field<int?>("LineNumber") == null ? 100 : row.Field<int?>("LineNumber")).
                ThenBy(row => row.Field<int?>("LineNumber")).
                CopyToDataTable();

            return dt1;
        }
        /// <summary>
        /// Converts the tests checked on the configuration's part list. Each test gets its
        /// translated designation ("fr" reads TestDesignationL2, any other language reads
        /// TestDesignation) and the part list's order ids.
        /// </summary>
        public OrderPartListTestDataTable MapOrderPartListTest(CultureInfo ci, User _user, Project _project, SystemPartlist systemPartList, Configuration concurrentConfig)
        {
            OrderPartListTestDataTable dt = new OrderPartListTestDataTable();
            string str = "";

            var partList = concurrentConfig.PartList;

            // Only tests with IsTestchecked set are mapped.
            List<PartlistTest> lstPartListTest = partList.PartlistTest.Where(t => t.IsTestchecked).ToList();
            foreach (var item in lstPartListTest)
            {
                var t = item.Test;
                if (t != null)
                {
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        case "en":
                            if (!String.IsNullOrEmpty(t.TestDesignation))
                                str = t.TestDesignation;
                            break;
                        case "fr":
                            if (!String.IsNullOrEmpty(t.TestDesignationL2))
                                str = t.TestDesignationL2;
                            break;
                        default:
                            if (!String.IsNullOrEmpty(t.TestDesignation))
                                str = t.TestDesignation;
                            break;
                    }
                }

                item.TestPartNumberWith = str;
                item.OrderPartListID = partList.OrderPartListID;
                item.OrderID = partList.OrderID;
            }
            MappingEntityToDataSetTools.ConvertManyToDataTable(lstPartListTest, ref dt);

            return dt;
        }
        /// <summary>
        /// Labels, numbers and stamps the accessories passed in, then converts them. Null or empty
        /// input gives an empty table.
        /// </summary>
        public OrderPartListAccessoryDataTable MapOrderPartListAccessory(CultureInfo ci, User _user, Project _project,Configuration concurrentConfig,List<Accessory> lstAccessories)
        {
            OrderPartListAccessoryDataTable dt = new OrderPartListAccessoryDataTable();
            var partList = concurrentConfig.PartList;

            if (lstAccessories == null || lstAccessories.Count == 0)
                return dt;
            foreach (var item in lstAccessories)
            {
                if(item.LineNumber==null || item.LineNumber==0)
                {
                    // A missing or zero line number becomes ten times the 1-based position in the
                    // list, so the third accessory gets 30. Line numbers that are already set are
                    // kept.
                    item.LineNumber = (lstAccessories.IndexOf(item) + 1) * 10;
                }
                string labelAccess = "";
                if (item != null)
                {
                    // "fr" reads AccesssoryDesignationL2, and every other language reads
                    // AccesssoryDesignation.
                    switch (ci.TwoLetterISOLanguageName)
                    {
                        case "en":
                            if (!String.IsNullOrEmpty(item.AccesssoryDesignation))
                                labelAccess = item.AccesssoryDesignation;
                            break;
                        case "fr":
                            if (!String.IsNullOrEmpty(item.AccesssoryDesignationL2))
                                labelAccess = item.AccesssoryDesignationL2;
                            break;
                        default:
                            if (!String.IsNullOrEmpty(item.AccesssoryDesignation))
                                labelAccess = item.AccesssoryDesignation;
                            break;
                    }
                }
                // The order ids come from the configuration's part list, not from the accessories.
                item.AccesssoryIDWith = labelAccess;
                item.OrderPartListID = partList.OrderPartListID;
                item.OrderID = partList.OrderID;
            }
            MappingEntityToDataSetTools.ConvertManyToDataTable(lstAccessories, ref dt);

            return dt;
        }

        /// <summary>
        /// Groups the configuration's layout configurations by stand part number and cells number,
        /// counts each group, and converts one row per group. A null layout list gives an empty
        /// table.
        /// </summary>
        public OrderPartListStandLengthDataTable MapOrderPartListStandLength(CultureInfo ci, User _user, Project _project, SystemPartlist systemPartList, Configuration currentConfig)
        {
            OrderPartListStandLengthDataTable dt = new OrderPartListStandLengthDataTable();

            var partList = currentConfig.PartList;

            List<PartListRow> lstLines = partList.Details.Where(d => d.HasPartNumber && d.ForFactory == false).ToList();

            List<StandConfiguration> lstSubstands = new List<StandConfiguration>();
            StandConfiguration existLength = null;
            if(currentConfig.LayoutConfigurations!=null)
            {
                foreach (var stdConf in currentConfig.LayoutConfigurations)
                {
                    // The first configuration of a group is cloned with Clone(false) and gets
                    // quantity 1. Later members only raise the clone's quantity, so every other
                    // field comes from the first member.
                    if (lstSubstands.Any(s => s.StandPartNumber == stdConf.StandPartNumber && s.CellsNumber == stdConf.CellsNumber))
                    {
                        existLength = lstSubstands.FirstOrDefault(s => s.StandPartNumber == stdConf.StandPartNumber && s.CellsNumber == stdConf.CellsNumber);
                        existLength.Quantity += 1;
                    }
                    else
                    {
                        existLength = stdConf.Clone(false);
                        existLength.Quantity = 1;
                        // The stand length is the object returned by Copy() on the display length.
                        // It is tagged with the order ids, the stand part number and the first
                        // member's StandConfigurationId, and StandWidth takes its Length.
                        existLength.StandLength = existLength.StandLengthDisplay.Copy();
                        existLength.OrderPartListID = currentConfig.PartList.OrderPartListID;
                        existLength.OrderID = currentConfig.PartList.OrderID;
                        // StandConfigurationSubStands holds the total number of layout
                        // configurations, not the size of the group.
                        existLength.StandConfigurationSubStands = currentConfig.LayoutConfigurations.Count();
                        existLength.StandLength.OrderPartListID = currentConfig.PartList.OrderPartListID;
                        existLength.StandLength.OrderID = currentConfig.PartList.OrderID;
                        existLength.StandLength.OrderPartListStandLengthID = stdConf.StandConfigurationId;
                        existLength.StandLength.StandPartNumber = stdConf.StandPartNumber;
                        existLength.StandWidth = existLength.StandLength.Length;
                        // Row, tier and step data is copied only for on-floor configurations that
                        // have a layout type.
                        if (currentConfig.OnFloor)
                        {
                            if (currentConfig.LayoutType != null && currentConfig.LayoutType.HasValue)
                            {
                                existLength.DistanceBetweenRows = currentConfig.DistanceBetweenRows;
                                existLength.DistanceBetweenTiers = currentConfig.DistanceBetweenTiers;
                                existLength.StepHeight = currentConfig.StepHeight;
                                existLength.LayoutType = currentConfig.LayoutType;
                                existLength.NbRows = currentConfig.NbRows;
                                existLength.NbSteps = currentConfig.NbSteps;
                                existLength.NbTiers = currentConfig.NbTiers;
                            }
                        }
                        lstSubstands.Add(existLength);
                    }
                }

                foreach (var substandLength in lstSubstands)
                {
                    // Quantities are then multiplied by BatteryNumber, except for SystemLines.
                    // Example: layouts P/10, P/10, Q/8 with 3 batteries give P/10 quantity 6 and
                    // Q/8 quantity 3.
                    substandLength.Quantity = substandLength.Quantity * (currentConfig.BatteryDistributionType == BatteryDistributionType.SystemLines ? 1 : currentConfig.BatteryNumber);
                }
            }
            
            MappingEntityToDataSetTools.ConvertManyToDataTable(lstSubstands, ref dt);
            return dt;
        }


        /// <summary>
        /// Converts the configuration's non-factory part lines that have a part number and a
        /// positive quantity into detail rows. Comma-separated part numbers are split into one row
        /// each. Rows get TechnicalOrder 0 and IsPrincipalLine false.
        /// </summary>
        public OrderPartListDetailsDataTable MapOrderPartListDetails(CultureInfo ci, User _user, Project _project, Configuration concurrentConfig)
        {
            OrderPartListDetailsDataTable dt = new OrderPartListDetailsDataTable();

            var partList = concurrentConfig.PartList;

            List<PartListRow> lstLines = partList.Details.Where(d => d.HasPartNumber && (Math.Max(d.Quantity, d.QuantitySaisie) > 0) && d.ForFactory==false).ToList();
            
            // The type label starts as "Cell"; Connector, Stand, OilAndElectrolyte and Doc lines
            // set their own label.
            string type = "Cell";
            string[] lstpartnumbers = null;
            foreach (var partListDetail in lstLines)
            {
                switch (partListDetail.Type)
                {
                    case PartListRowType.Connector:
                        type = "Connector";
                        break;
                    case PartListRowType.Stand:
                        type = "Stand";
                        break;
                    case PartListRowType.OilAndElectrolyte:
                        type = "OilAndElectrolyte";
                        break;
                    case PartListRowType.Doc:
                        type = "Doc";
                        break;
                }

                if (Math.Max(partListDetail.Quantity, partListDetail.QuantitySaisie) != 0 || partListDetail.Type == PartListRowType.ElementNoKit)
                {
                    if (!String.IsNullOrEmpty(partListDetail.PartNumber))
                    {
                        // Each comma-separated part number gets its own row. Split without options
                        // keeps empty entries, so "A,,B" yields three rows.
                        lstpartnumbers = partListDetail.PartNumber.Split(',');
                        if (lstpartnumbers.GetUpperBound(0)<0)
                        {
                            lstpartnumbers[0] = "";
                        }
                        for (int i=0;i<= lstpartnumbers.GetUpperBound(0);i++)
                        {
                            OrderPartListDetailsRow row = dt.NewOrderPartListDetailsRow();
                            row.Description = partListDetail.Description;
                            row.PartNumber = lstpartnumbers[i];
                            row.Type = type;
                            row.OrderID = partListDetail.OrderID;
                            // PartListNumber and LineNumber are copied only when the part line has
                            // them, leaving the row columns unset otherwise.
                            if (partListDetail.PartListNumber.HasValue)
                            {
                                row.PartListNumber = partListDetail.PartListNumber.Value;
                            }
                            if (partListDetail.LineNumber.HasValue)
                            {
                                row.LineNumber = (int)partListDetail.LineNumber.Value;
                            }
                            row.IsPrincipalLine = false;
                            row.TechnicalOrder = 0;
                        
                            // The larger of Quantity and QuantitySaisie is shared across the part
                            // numbers and rounded up. Example: "A,B,C" with quantity 7 gives 3 per
                            // row, 9 in total.
                            if (partListDetail.QuantitySaisie > partListDetail.Quantity)
                            {
                                row.Quantity = (int)Math.Ceiling((decimal)partListDetail.QuantitySaisie / (lstpartnumbers.GetUpperBound(0) + 1));
                            }
                            else
                            {
                                row.Quantity =(int)Math.Ceiling((decimal)partListDetail.Quantity / (lstpartnumbers.GetUpperBound(0) + 1));
                            }
                            
                            dt.AddOrderPartListDetailsRow(row);
                        }
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// With index -1 every environmental footprint is converted; otherwise only the footprint
        /// at that index, and an index past the end gives an empty table. The culture sets the
        /// table's Locale.
        /// </summary>
        public FootPrintDataTable MapFootPrint(SystemData sys,Configuration config,int index = -1,CultureInfo ci = null)
        {
            FootPrintDataTable dt = new FootPrintDataTable();
            dt.Locale = ci;
            if(index == -1)
            {
                MappingEntityToDataSetTools.ConvertManyToDataTable(config.EnvironmentalFootprint.ToList(), ref dt);
            }
            else
            {
                if(config.EnvironmentalFootprint.Count>index)
                    MappingEntityToDataSetTools.ConvertOneToDataTable(config.EnvironmentalFootprint[index], ref dt);
            }

            // Only the first row gets the nominal temperature and the expected life.
            // FootprintNominalTemperature is read through .Value, and the expected life keeps its
            // converted value when the configuration has none.
            if (dt.Rows.Count > 0)
            {
                FootPrintRow row = (FootPrintRow)dt.Rows[0];
                row.NominalTemperature = (double)config.FootprintNominalTemperature.Value;

                if (config.ExpectedLife.HasValue)
                {
                    row.ExpectedLife = (double)config.ExpectedLife.Value;
                }
            }

            return dt;
        }

        /// <summary>
        /// Fills the table with the footprints, then adds a life curve from 25 to 55 in steps of
        /// 0.25 (121 rows), each value a percentage of the life at 25. Life at temperature T is L0
        /// * 0.5^((T - T0) / T1), halving every T1 degrees above T0.
        /// </summary>
        public FootPrintCurveDataTable MapFootPrintCurve(SystemData sys, Configuration config,Configuration configTco, bool isTco, int index = -1, CultureInfo ci = null)
        {
            FootPrintCurveDataTable dt = new FootPrintCurveDataTable();

            double gallaviaOp = 0;
            double vrlaOp = 0;
            double gallavia0 = 0;
            double vrla0 = 0;

            // Example: L0 20, T0 25, T1 10 give a life of 20 at 25 and 10 at 35, so the 35 row
            // shows 50.
            gallavia0 = (double)config.CellRange.L0.Value * Math.Pow(0.5, (25 - (double)config.CellRange.T0.Value) / (double)config.CellRange.T1.Value);

            // The comparison curve comes from the second footprint outside TCO mode, or from
            // configTco's cell range in TCO mode. With one footprint outside TCO mode, both
            // comparison values stay 0 and that column is 0.
            if (!isTco)
            {
                if (config.EnvironmentalFootprint.Count > 1)
                {
                    vrla0 = (double)config.EnvironmentalFootprint[1].L0.Value * Math.Pow(0.5, (25 - (double)config.EnvironmentalFootprint[1].T0.Value) / (double)config.EnvironmentalFootprint[1].T1.Value);
                }
            }
            else
            {
                vrla0 = (double)configTco.CellRange.L0.Value * Math.Pow(0.5, (25 - (double)configTco.CellRange.T0.Value) / (double)configTco.CellRange.T1.Value);
            }

            // Footprint rows and curve rows go into the same table, footprints first.
            MappingEntityToDataSetTools.ConvertManyToDataTable(config.EnvironmentalFootprint.ToList(), ref dt);

            // 0.25 is exact in binary floating point, so the loop reaches 55 exactly and includes
            // it.
            for (double i = 25; i <= 55; i+=0.25)
            {
                gallaviaOp = (double)config.CellRange.L0.Value * Math.Pow(0.5, (i - (double)config.CellRange.T0.Value) / (double)config.CellRange.T1.Value);

                if (!isTco)
                {
                    if (config.EnvironmentalFootprint.Count > 1)
                    {
                        vrlaOp = (double)config.EnvironmentalFootprint[1].L0.Value * Math.Pow(0.5, (i - (double)config.EnvironmentalFootprint[1].T0.Value) / (double)config.EnvironmentalFootprint[1].T1.Value);
                    }
                }
                else
                {
                    vrlaOp = (double)configTco.CellRange.L0.Value * Math.Pow(0.5, (i - (double)configTco.CellRange.T0.Value) / (double)configTco.CellRange.T1.Value);
                }

                gallaviaOp = gallaviaOp / gallavia0 * 100;
                // The comparison value is normalised only when its reference life is non-zero.
                if (vrla0 != 0)
                    vrlaOp = vrlaOp / vrla0 * 100;

                FootPrintCurveRow row = dt.NewFootPrintCurveRow();
                row.GallaviaLest = gallaviaOp;
                row.Temperature = i;
                row.VRLALest = vrlaOp;
                dt.AddFootPrintCurveRow(row);
            }
            return dt;
        }

        /// <summary>
        /// Converts the part list rows of every group in ListDetails whose type lies between
        /// CellBlock1 and StandPart8 in enum order. A null ListDetails gives an empty table, and
        /// every group is written into the same table.
        /// </summary>
        public BlockDetailDataTable MapBlocksToDataset(Configuration obj)
        {
            BlockDetailDataTable dtBlocks = new BlockDetailDataTable();
            if (obj.ListDetails != null)
            {
                foreach (var lstpart in obj.ListDetails)
                {
                    MappingEntityToDataSetTools.ConvertManyToDataTable(lstpart.Where(c => c.Type >= PartListRowType.CellBlock1 && c.Type <= PartListRowType.StandPart8).ToList(), ref dtBlocks);
                }
            }
            return dtBlocks;
        }

        /// <summary>
        /// Returns the range's electrolyte reference unless the list holds that electrolyte type
        /// and a variant is given. In that case "Cold" picks the type's Cold value, "Warm" its Warm
        /// value, and any other id the type reference. A null list keeps the range's reference.
        /// </summary>
        public string GetElectrolyteReference(List<ElectrolyteType> lstElectrolytes,CellRange CellRange, CellVariant variant)
        {
            ElectrolyteType elect = null;
            string res = CellRange.ElectrolyteTypeReference;
            elect = lstElectrolytes?.FirstOrDefault(c => c.ElectrolyteTypeReference == CellRange.ElectrolyteTypeReference);
            if (elect != null && variant != null)
            {
                switch (variant.CellVariantId)
                {
                    case "Cold":
                        res = elect.Cold;
                        break;
                    case "Warm":
                        res = elect.Warm;
                        break;
                    default:
                        res = elect.ElectrolyteTypeReference;
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// Writes the matching material's designation onto the variant passed in and returns the
        /// variant's designation. With no match or no context the existing designation is returned,
        /// and a null variant gives an empty string.
        /// </summary>
        public string GetContainerMaterialReference(List<ContainerMaterial> LstContainerMaterials, CellVariant CellContainerMaterial)
        {
            if (CellContainerMaterial != null)
            {
                ContainerMaterial cm = _refDataContext==null?null:LstContainerMaterials.FirstOrDefault(p => p.ContainerMaterialType == CellContainerMaterial.CellVariantId);
                if (cm != null)
                {
                    CellContainerMaterial.Designation = cm.ContainerMaterialDesignation;
                }
                return CellContainerMaterial.Designation;
            }
            return "";
        }

        /// <summary>
        /// Adds, for each of the two configurations, one row per TCO block other than
        /// FinancialConsideration, labelled with a designation. The FinancialConsideration block's
        /// Operations are read directly, so config must contain that block.
        /// </summary>
        public TcoCumulativeCurveDataTable MapTcoBreakDownCurve(SystemData sys, Configuration config, Configuration configTco, CultureInfo ci = null)
        {
            TcoCumulativeCurveDataTable dt = new TcoCumulativeCurveDataTable();
            double R2 = 0;
            Tco operation = config.TcoBlocks.FirstOrDefault(c => c.TcoOperationType.TcoOperationTypeReference == "FinancialConsideration").Operations.FirstOrDefault(o => o.OperationReference == "F1");
            if(operation != null && operation.Columns[0].Value != null && operation.Columns[0].Value.ToString()!="")
            {
                R2 = double.Parse(operation.Columns[0].Value.ToString())/100;
            }
            double TauxInflation = 0;
            operation = config.TcoBlocks.FirstOrDefault(c => c.TcoOperationType.TcoOperationTypeReference == "FinancialConsideration").Operations.FirstOrDefault(o => o.OperationReference == "F7");

            if (operation != null && operation.Columns[0].Value != null && operation.Columns[0].Value.ToString()!="")
            {
                TauxInflation = double.Parse(operation.Columns[0].Value.ToString()) / 100;
            }
            // The first configuration is labelled with its range code, plus " BMS" when
            // TCOBDesignationActive, only when both configurations share a range code; otherwise
            // it is labelled "NiCd". The second always uses its range code followed by " BMS" or a
            // single space.
            FillBreakDownCurveData(dt, config, ((config.CellRange.RangeCode == configTco.CellRange.RangeCode ? config.CellRange.RangeCode + (config.TCOBDesignationActive ? " BMS" : "") : "NiCd")));
            FillBreakDownCurveData(dt, configTco, (configTco.CellRange.RangeCode + (configTco.TCOBDesignationActive ? " BMS": " ")));
            return dt;
        }
        /// <summary>
        /// Maintenance and operation blocks use the configuration's cumulative costs, and every
        /// other block uses its summary amount. Only GallaviaCost is filled, with the currency
        /// taken from the block's unit.
        /// </summary>
        private void FillBreakDownCurveData(TcoCumulativeCurveDataTable dt, Configuration config,string type)
        {
            for (int i = 0; i < config.TcoBlocks.Count; i++)
            {
                if (config.TcoBlocks[i].TcoOperationType.TcoOperationTypeReference == "FinancialConsideration")
                {
                    continue;
                }

                TcoCumulativeCurveRow row = dt.NewTcoCumulativeCurveRow();
                row.TcoKey = config.TcoBlocks[i].TcoOperationType.TcoOperationTypeReference;
                row.Designation = type;
                if (config.TcoBlocks[i].TcoOperationType.TcoOperationTypeReference == "MaintenanceCost")
                {
                    row.GallaviaCost = (double)config.MaintenanceCumulativeCost;
                }
                else if (config.TcoBlocks[i].TcoOperationType.TcoOperationTypeReference == "OperationCost")
                {
                    row.GallaviaCost = (double)config.OperatingCumulativeCost;
                }
                else
                {
                    row.GallaviaCost = config.TcoBlocks[i].BlockSummaryAmount;
                }

                row.Currency = config.TcoBlocks[i].BlockSummaryUnit;
                dt.AddTcoCumulativeCurveRow(row);
            }
        }
        /// <summary>
        /// Row 0 holds both installation costs for the current year. Each later row, up to
        /// TCOExpectedLife, adds that year's maintenance and operation costs and, in replacement
        /// years, the reinstallation cost. breakEvenYear receives the fractional year at which the
        /// configuration that started cheaper catches up with the other, or null if it never does.
        /// </summary>
        public TcoCumulativeCurveDataTable MapTcoCumulativeCurve(SystemData sys, Configuration config, Configuration configTco,out double? breakEvenYear, CultureInfo ci = null)
        {
            TcoCumulativeCurveDataTable dt = new TcoCumulativeCurveDataTable();
            TcoCumulativeCurveRow row = dt.NewTcoCumulativeCurveRow();
            double R2 = 0;
            // F1 and F7 in the FinancialConsideration block are percentages divided by 100;
            // missing or empty values count as 0. double.Parse reads them with the current
            // culture.
            Tco operation = config.TcoBlocks.FirstOrDefault(c => c.TcoOperationType.TcoOperationTypeReference == "FinancialConsideration").Operations.FirstOrDefault(o => o.OperationReference == "F1");
            if (operation != null && operation.Columns[0].Value != null && operation.Columns[0].Value.ToString().Trim() != "")
            {
                R2 = double.Parse(operation.Columns[0].Value.ToString()) / 100;
            }
            double TauxInflation = 0;
            operation = config.TcoBlocks.FirstOrDefault(c => c.TcoOperationType.TcoOperationTypeReference == "FinancialConsideration").Operations.FirstOrDefault(o => o.OperationReference == "F7");

            if (operation != null && operation.Columns[0].Value != null && operation.Columns[0].Value.ToString() != "")
            {
                TauxInflation = double.Parse(operation.Columns[0].Value.ToString()) / 100;
            }
            row.TcoKey = "0";
            row.Designation = DateTime.Now.Year.ToString();
            // Both starting costs are rounded to 2 decimals, and every yearly addition is rounded
            // the same way.
            double TcoPurchaseGallaviaCost = Math.Round(config.TcoBlocks.FirstOrDefault(c => c.TcoOperationType.TcoOperationTypeReference == "InstallationCost").BlockSummaryAmount,2);
            double TcoPurchaseVRLACost = Math.Round(configTco.TcoBlocks.FirstOrDefault(c => c.TcoOperationType.TcoOperationTypeReference == "InstallationCost").BlockSummaryAmount,2);
            double? previosBreakEvenYear = null;
            double lastGallaviaOperation = TcoPurchaseGallaviaCost;
            double lastVRLAOperation = TcoPurchaseVRLACost;
            // sens1 is true when the first configuration starts cheaper and sens2 when the second
            // does. Equal costs set neither, so no break-even is reported.
            bool sens1 = TcoPurchaseGallaviaCost < TcoPurchaseVRLACost;
            bool sens2 = TcoPurchaseVRLACost < TcoPurchaseGallaviaCost;

            row.GallaviaCost = TcoPurchaseGallaviaCost;
            row.VRLACost = TcoPurchaseVRLACost;
            // The currency is the unit of the first block of config.
            row.Currency = config.TcoBlocks.FirstOrDefault().BlockSummaryUnit;

            dt.AddTcoCumulativeCurveRow(row);

            double TcoCurrentGallaviaMaintenancev = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "MaintenanceCost").BlockSummaryAmount;
            double TcoCurrentGallaviaOperationv = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "OperationCost").BlockSummaryAmount;
            double TcoCurrentGallaviaReReInstallv = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "ReReInstallCost").BlockSummary;
            double TcoCurrentVRLAMaintenancev = configTco.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "MaintenanceCost").BlockSummaryAmount;
            double TcoCurrentVRLAOperationv = configTco.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "OperationCost").BlockSummaryAmount;
            double TcoCurrentVRLAReReInstallv = configTco.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "ReReInstallCost").BlockSummary;
            
            int i = 0;
            int j = 0;
            // With a null TCOExpectedLife the lifted comparison is false, and only row 0 is
            // produced.
            for (int t = 1; t <= config.TCOExpectedLife ; t++)
            {
                row = dt.NewTcoCumulativeCurveRow();
                row.TcoKey = t.ToString();
                row.Designation = (DateTime.Now.Year + t).ToString();
                
                // Each running cost grows by R2 and is then deflated by inflation: v = v * (1 +
                // R2) / (1 + inflation). Example: 100 with R2 0.03 and inflation 0.02 becomes 103
                // / 1.02, about 100.98, in year 1.
                TcoCurrentGallaviaMaintenancev += TcoCurrentGallaviaMaintenancev * R2;
                TcoCurrentGallaviaMaintenancev /= 1 + TauxInflation;
                TcoCurrentGallaviaOperationv += TcoCurrentGallaviaOperationv * R2;
                TcoCurrentGallaviaOperationv /= 1 + TauxInflation;
                TcoCurrentVRLAMaintenancev += TcoCurrentVRLAMaintenancev * R2;
                TcoCurrentVRLAMaintenancev /= 1 + TauxInflation;
                TcoCurrentVRLAOperationv += TcoCurrentVRLAOperationv * R2;
                TcoCurrentVRLAOperationv /= 1 + TauxInflation;
                // Reinstallation costs start growing only after TCOCalculatedLife years.
                if (t > (double)config.TCOCalculatedLife)
                {
                    TcoCurrentGallaviaReReInstallv += TcoCurrentGallaviaReReInstallv * R2;
                    TcoCurrentGallaviaReReInstallv /= 1 + TauxInflation;
                    TcoCurrentVRLAReReInstallv += TcoCurrentVRLAReReInstallv * R2;
                    TcoCurrentVRLAReReInstallv /= 1 + TauxInflation;
                }

                TcoPurchaseGallaviaCost += Math.Round((TcoCurrentGallaviaMaintenancev + TcoCurrentGallaviaOperationv), 2);
                TcoPurchaseVRLACost += Math.Round((TcoCurrentVRLAMaintenancev + TcoCurrentVRLAOperationv), 2);

                // Reinstallation is charged in years that are multiples of the calculated life
                // rounded up, at most TCOCoefficient times. Example: a life of 7.5 rounds to 8, so
                // with coefficient 2 it is charged in years 8 and 16 but not 24. Each
                // configuration uses its own life and coefficient.
                if ((t % (int)Math.Ceiling((double)config.TCOCalculatedLife) == 0) && i < config.TCOCoefficient)
                {
                    i++;
                    TcoPurchaseGallaviaCost += Math.Round(TcoCurrentGallaviaReReInstallv, 2);
                }
                if ((t % (int)Math.Ceiling((double)configTco.TCOCalculatedLife) == 0) && j < configTco.TCOCoefficient)
                {
                    j++;
                    TcoPurchaseVRLACost += Math.Round(TcoCurrentVRLAReReInstallv, 2);
                }

                row.GallaviaCost = TcoPurchaseGallaviaCost;
                row.VRLACost = TcoPurchaseVRLACost;
                row.Currency = config.TcoBlocks.FirstOrDefault().BlockSummaryUnit;

                dt.AddTcoCumulativeCurveRow(row);

                // A crossing is found when the cheaper side was below the other last year and is
                // now at or above it. The year is interpolated as t - 1 + (other cost now -
                // cheaper cost last year) / (cheaper cost now - cheaper cost last year). Example:
                // the cheaper side goes from 100 to 130 while the other is now 120, giving t - 1 +
                // 20/30, about t - 0.33. A later crossing overwrites an earlier one.
                if (sens1 && lastGallaviaOperation < lastVRLAOperation && TcoPurchaseGallaviaCost >= TcoPurchaseVRLACost)
                {
                    previosBreakEvenYear = t - 1 + ((TcoPurchaseVRLACost - lastGallaviaOperation) / (TcoPurchaseGallaviaCost - lastGallaviaOperation));
                }
                if (sens2 && lastVRLAOperation < lastGallaviaOperation && TcoPurchaseVRLACost >= TcoPurchaseGallaviaCost)
                {
                    previosBreakEvenYear = t - 1 + ((TcoPurchaseGallaviaCost - lastVRLAOperation) / (TcoPurchaseVRLACost - lastVRLAOperation));
                }
                // The last-year values are updated after the test, so each test compares this year
                // with the previous one.
                lastGallaviaOperation = TcoPurchaseGallaviaCost;
                lastVRLAOperation = TcoPurchaseVRLACost;
            }
            breakEvenYear = previosBreakEvenYear;
            return dt;
        }
        /// <summary>
        /// Builds one summary row for a configuration: identifiers, rated capacity, designations,
        /// the life constants L0, T0 and T1, the CO2 and cells constants (0 when missing), battery
        /// voltage and power, lives, topping interval, block costs and visibility flags, and the
        /// linked standard reference.
        /// </summary>
        public TcoConfigDataDataTable MapTcoConfig(SystemData sys, Configuration config, CultureInfo ci = null)
        {
            TcoConfigDataDataTable dt = new TcoConfigDataDataTable();
            dt.Locale = ci;
            TcoConfigDataRow row = dt.NewTcoConfigDataRow();

            if (config.TCONominaltemperature != null)
                row.NominalTemperature = (double)config.TCONominaltemperature.Value;
            if (config.TCOExpectedLife != null)
                row.ExpectedLife = (double)config.TCOExpectedLife.Value;
            row.TcoId = config.IdxConfig;
            row.NbCells = config.CellsNumber;
            // Photovoltaic ranges use the element's RatedCapacitySun and others its RatedCapacity.
            // TCORatedCapacity is used when there is no element.
            if (config.Element != null)
                row.RatedCapacity = config.CellRange.IsPhotovoltaic == true ? (double)config.Element.RatedCapacitySun.Value : config.Element.RatedCapacity;
            else
                row.RatedCapacity = (double)config.TCORatedCapacity;
            // Example: 24 cells of range code R rated 100 give "24 x R 100", with " BMS" appended
            // when TCOBDesignationActive.
            row.Designation = config.CellsNumber.ToString() + " x " + config.CellRange.RangeCode + " " + row.RatedCapacity.ToString() + (config.TCOBDesignationActive ? " BMS" : "");
            // The header reuses the designation when the range's brand reference is "All".
            // Otherwise it names the equipped element, so that branch needs an element.
            if (config.CellRange.BrandReference == "All")
            {
                row.DesignationHeader = row.Designation;
            }
            else
            {
                row.DesignationHeader = config.CellsNumber.ToString() + " x " + config.Element.EquippedElementDesignation + (config.TCOBDesignationActive ? " BMS" : "");
            }
            row.CellRangeName = config.CellRange.CellRangeName;
            if (config.CellRange.L0 != null)
                row.L0 = (double)config.CellRange.L0.Value;
            if (config.CellRange.T0 != null)
                row.T0 = (double)config.CellRange.T0.Value;
            if (config.CellRange.T1 != null)
                row.T1 = (double)config.CellRange.T1.Value;
            row.EnvironCO2Constant = config.CellRange.EnvironCO2Constant == null ? 0 : (double)config.CellRange.EnvironCO2Constant.Value;
            row.EnvironCO2Usephase = config.CellRange.EnvironCO2Usephase == null ? 0 : (double)config.CellRange.EnvironCO2Usephase.Value;
            row.CellsNumberConstant = config.CellRange.CellsNumberConstant == null ? 0 : (double)config.CellRange.CellsNumberConstant.Value;
            row.RangeCode = config.CellRange.RangeCode + (config.TCOBDesignationActive ? " BMS" : "");
            if (config.TCONominaltemperature != null)
                row.NominalTemperature = (double)config.TCONominaltemperature.Value;
            row.NbString = config.BatteryNumber.ToString();
            // Voltage, power, calculated life, topping interval and the summary costs are read
            // through .Value and must be set.
            row.TCOBatteryVoltage = (double)config.TCOBatteryVoltage.Value;
            row.TCOBatteryPower = (double)config.TCOBatteryPower.Value;
            if (config.TCONominaltemperature != null)
                row.TCONominaltemperature = (double)config.TCONominaltemperature.Value;
            if (config.TCOExpectedLife != null)
                row.TCOExpectedLife = (double)config.TCOExpectedLife.Value;
            row.TCOCalculatedLife = (double)config.TCOCalculatedLife.Value;
            row.TCOToppingInterval = (double)config.TCOToppingInterval.Value;
            // Each block cost is looked up by its operation type reference, so config must contain
            // the InstallationCost, MaintenanceCost, OperationCost, ReReInstallCost and
            // UnPlanDownCost blocks.
            row.InstallationCost = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "InstallationCost").BlockSummaryAmount;
            row.MaintenanceCost = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "MaintenanceCost").BlockSummaryAmount;
            row.OperationCost = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "OperationCost").BlockSummaryAmount;
            row.ReReInstallCost = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "ReReInstallCost").BlockSummaryAmount;
            row.UnPlanDownCost = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "UnPlanDownCost").BlockSummaryAmount;
            row.SummaryCumulative = (double)config.SummaryCumulativeCost.Value;
            row.SummaryAverage = (double)config.SummaryAverageCost.Value;
            // The year unit is translated through GetMulilangueLibelle, which returns "Year" when
            // no translation exists.
            row.YearUnit = GetMulilangueLibelle("Year", ci);
            row.CurrencyUnit = config.SummaryUnit;
            row.ReReInstallCostVisible = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "ReReInstallCost").IsBlockVisible;
            row.UnPlanDownCostVisible = config.TcoBlocks.FirstOrDefault(b => b.TcoOperationType.TcoOperationTypeReference == "UnPlanDownCost").IsBlockVisible;
            if (!string.IsNullOrEmpty(config.CellRange.TcoStandardOperationReference))
            {
                // The standard reference is filled only when the range names a standard operation
                // and the context holds a matching detail.
                TcoStandardOperationDetail osd = _refDataContext.LstTcoStandardOperationDetails.FirstOrDefault(c => c.TcoStandardOperationReference == config.CellRange.TcoStandardOperationReference);
                if (osd != null)
                {
                    row.StandardReference = osd.StandardReference;
                }
            }
            dt.AddTcoConfigDataRow(row);

            return dt;
        }
        /// <summary>
        /// Produces one row per operation of each block, showing up to three column values with
        /// their units for config and, for the operation with the same reference, for configTco.
        /// Blocks are paired by position i, so configTco needs at least as many blocks in the same
        /// order, and each operation needs at least three columns.
        /// </summary>
        public TcoInputValueDataTable MapTcoInputValue(SystemData sys, Configuration config, Configuration configTco, CultureInfo ci = null)
        {
            TcoInputValueDataTable dt = new TcoInputValueDataTable();
            dt.Locale = ci;
            for (int i = 0; i < config.TcoBlocks.Count; i++)
            {
                foreach (var op in config.TcoBlocks[i].Operations)
                {
                    TcoInputValueRow row = dt.NewTcoInputValueRow();
                    row.Variable = op.OperationReference;
                    row.Descritpion = op.Label;

                    // A null value leaves the cell unset; otherwise the value text and the unit
                    // are joined by a space.
                    if (op.Columns[0].Value != null)
                        row.GallaviaC1 = op.Columns[0].Value?.ToString() + " " + op.Columns[0].Unit;
                    if (op.Columns[1].Value != null)
                        row.GallaviaC2 = op.Columns[1].Value?.ToString() + " " + op.Columns[1].Unit;
                    if (op.Columns[2].Value != null)
                        row.GallaviaC3 = op.Columns[2].Value?.ToString() + " " + op.Columns[2].Unit;

                    // An operation missing from configTco leaves the comparison columns empty.
                    Tco operation = configTco.TcoBlocks[i].Operations.FirstOrDefault(c => c.OperationReference == op.OperationReference);
                    if (operation != null)
                    {
                        if (operation.Columns[0].Value != null)
                            row.VRLAC1 = operation.Columns[0].Value?.ToString() + " " + operation.Columns[0].Unit;
                        if (operation.Columns[1].Value != null)
                            row.VRLAC2 = operation.Columns[1].Value?.ToString() + " " + operation.Columns[1].Unit;
                        if (operation.Columns[2].Value != null)
                            row.VRLAC3 = operation.Columns[2].Value?.ToString() + " " + operation.Columns[2].Unit;
                    }
                    row.BlockType = config.TcoBlocks[i].TcoOperationType.TcoOperationTypeReference;
                    row.BlockDesignation = config.TcoBlocks[i].TcoOperationType.TcoOperationTypeReference;
                    dt.AddTcoInputValueRow(row);
                }
            }
            return dt;
        }
        public TcoMaintenaceValueDataTable MapTcoMaintenanceStandardValue(SystemData sys, Configuration config, CultureInfo ci = null)
        {
            TcoMaintenaceValueDataTable dt = new TcoMaintenaceValueDataTable();
            dt.Locale = ci;
            // Lists the maintenance operations of two standards side by side. Operations with zero
            // frequency are left out, and both lists are ordered by operation order.
            var lstStandard1188 = _refDataContext.LstTcoStandardOperationDetails.Where(c => c.StandardReference == "IEEE 1188" && c.Frequency != 0).OrderBy(o => o.TcoOperation.TcoOperationORDER).ToList();
            var lstStandard1106 = _refDataContext.LstTcoStandardOperationDetails.Where(c => c.StandardReference == "IEEE 1106" && c.Frequency != 0).OrderBy(o => o.TcoOperation.TcoOperationORDER).ToList();

            // When the configuration and its TcoConfigBis share a range code, the first column is
            // fed from the IEEE 1106 list as well, so both columns show IEEE 1106 values.
            if(config.TcoConfigBis!=null && config.CellRange!=null && config.TcoConfigBis.CellRange!=null && config.CellRange.RangeCode == config.TcoConfigBis.CellRange.RangeCode)
            {
                lstStandard1188 = lstStandard1106;
            }

            foreach (var osd in lstStandard1188)
            {
                TcoMaintenaceValueRow row = dt.NewTcoMaintenaceValueRow();
                row.TcoOperationID = osd.TcoOperationID;
                // A null culture makes the switch value null, which falls to the default English
                // description; "fr" reads the L2 description.
                switch (ci?.TwoLetterISOLanguageName.ToLower())
                {
                    case "fr":
                        row.Descritpion = osd.TcoOperation.TcoOperationDescriptionL2;
                        break;
                    default:
                        row.Descritpion = osd.TcoOperation.TcoOperationDescription;
                        break;
                }
                row.IEEE1188Frequency = osd.Frequency;
                // The time is the sum of the four components: per cell, per element, per occasion
                // and per string.
                row.IEEE1188Time = (decimal)(osd.TimePerCell + osd.TimePerElement + osd.TimePerOccasion + osd.TimePerString);
                row.SetIEEE1106FrequencyNull();
                row.SetIEEE1106TimeNull();
                dt.AddTcoMaintenaceValueRow(row);
            }

            // The second list fills the IEEE 1106 columns of the row with the same operation id,
            // or adds a new row with the IEEE 1188 columns set to null. Example: an operation
            // found only in IEEE 1106 gets a new row, and one found in both gets both pairs of
            // values on one row.
            foreach (var osd in lstStandard1106)
            {
                TcoMaintenaceValueRow row = null;
                row = dt.FirstOrDefault(c => c.TcoOperationID == osd.TcoOperationID);
                if (row == null)
                {
                    row = dt.NewTcoMaintenaceValueRow();
                    switch (ci?.TwoLetterISOLanguageName.ToLower())
                    {
                        case "fr":
                            row.Descritpion = osd.TcoOperation.TcoOperationDescriptionL2;
                            break;
                        default:
                            row.Descritpion = osd.TcoOperation.TcoOperationDescription;
                            break;
                    }
                    row.TcoOperationID = osd.TcoOperationID;
                    row.SetIEEE1188FrequencyNull();
                    row.SetIEEE1188TimeNull();
                    dt.AddTcoMaintenaceValueRow(row);
                }
                row.IEEE1106Frequency = osd.Frequency;
                row.IEEE1106Time = (decimal)(osd.TimePerCell + osd.TimePerElement + osd.TimePerOccasion + osd.TimePerString);
            }
            return dt;
        }

        /// <summary>
        /// Simulates the daily charge and discharge of a photovoltaic battery in half-hour steps
        /// and returns the curve of the last run. Each run raises the charge per charging step by
        /// 0.01 until the simulated state of charge reaches the system's target rate. The daily
        /// recharge, solar capacity and energy needs for the typical or critical month are written
        /// onto config.
        /// </summary>
        public BasicsDataAccess.DsCurve.ChargeCurveDataTable MapPhotovoltaicCurve(SystemPhoto system, ConfigurationPhotovoltaic config, bool typicalMonth)
        {
            BasicsDataAccess.DsCurve.ChargeCurveDataTable dt = null;
            BasicsDataAccess.DsCurve.ChargeCurveRow row = null;
            decimal stateOfChargeNnew = 0;
            decimal charging = 0;
            decimal stateOfChargeN = 0;
            decimal chargeDifference = 0;
            decimal maxStateOfCharge = 0;
            var ratedCapacity = (decimal)config.PhotovoltaicRatedCapacity;
            // totalCapacity is the rated capacity limited to the target state of charge: rated 200
            // at a rate of 90 gives 180.
            var totalCapacity = ratedCapacity * (decimal)system.StateOfChargeRate.Value / 100.0M;
            Parameter par = null;
            if(_refDataContext!=null)
            {
                par = _refDataContext.LstParameters.FirstOrDefault(p => p.ParCode == "PhotoIneffiencyLimit");
            }
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            // The inefficiency limit comes from the PhotoIneffiencyLimit parameter, parsed with
            // "." as the decimal separator whatever the culture. It defaults to "0.8" when there
            // is no context or no parameter, and is also stored on config as a percentage, e.g.
            // 80.
            var ineffiencyRate = decimal.Parse(par == null ? "0.8" : par.ParValue, provider);
            config.IneffiencyParameter = (double)ineffiencyRate * 100;
            var stateOfCharge = (decimal)system.StateOfChargeRate.Value / 100;
            decimal cond = 0.0M;
            decimal batteryRechargeEfficiency;
            decimal day;
            decimal charge;
            // Typical and critical months differ only in charge time, recharge efficiency and
            // daily discharge. day is the discharge made negative.
            if(typicalMonth)
            {
                charge = (decimal)system.TypicalMonthTimeChargingFullyD.Value;
                batteryRechargeEfficiency = (decimal)system.TypicalMonthBatteryRechargeEfficiency / 100.0M;
                day = decimal.MinusOne * ((decimal)config.TypicalBatteryDischargeDay);
            }
            else 
            {
                charge = (decimal)system.CriticalMonthTimeChargingFully.Value;
                batteryRechargeEfficiency = (decimal)system.CriticalMonthBatteryRechargeEfficiency / 100.0M;
                day = decimal.MinusOne * ((decimal)config.CriticalBatteryDischargeDay);
            }

            // Example: totalCapacity 100, efficiency 0.9, limit 0.8, charge 10 give 100 * 0.1 /
            // (10 * 0.9) + 100 * (0.8 / 10) = 1.11 + 8 = 9.11.
            var estimatedCharge = (totalCapacity * (batteryRechargeEfficiency - ineffiencyRate) / (charge * batteryRechargeEfficiency)) + (totalCapacity * (ineffiencyRate / charge));
            // cummulative is the capacity left after one day's discharge, and margin is the
            // inefficiency limit expressed as capacity. r1 is how far that remaining capacity
            // falls below the margin, or 0.
            var cummulative = totalCapacity + day;
            var margin = ineffiencyRate * ratedCapacity;
            var r1 = margin - cummulative <= 0 ? 0 : margin - cummulative;
            // When r1 is positive, the discharge minus r1 is divided by the efficiency and r1 is
            // added back. Example: rated 100, total 100, day -30, margin 80: 70 remains, r1 is 10,
            // 30 - 10 = 20, 20 / 0.9 = 22.22, and chargingLimit is 32.22.
            var chargingLimitEntry = r1 > 0 ? (decimal.MinusOne * day) - (margin - cummulative) : (decimal.MinusOne * day);
            var chargHineEntry = chargingLimitEntry / batteryRechargeEfficiency;
            var chargingLimit = r1 + chargHineEntry;

            // Runs until maxStateOfCharge reaches the target fraction, and each run rebuilds the
            // table from scratch.
            while (maxStateOfCharge < stateOfCharge)
            {
                dt = new BasicsDataAccess.DsCurve.ChargeCurveDataTable();
                // The per-step charge is the larger of estimatedCharge plus the daily discharge
                // and chargingLimit, plus this run's increment cond.
                var estimatedChargeEst = (estimatedCharge + decimal.MinusOne * day > chargingLimit ? estimatedCharge + decimal.MinusOne * day : chargingLimit) + cond;
                if (typicalMonth)
                {
                    // The stored daily recharge is the step charge minus the daily discharge. The
                    // energy needed is the capacity times UchargFinal times CellsNumber, each part
                    // rounded to 2 decimals.
                    config.TypicalDailyRecharge = Math.Round((double)estimatedChargeEst + (double)(day), 2);
                    config.TypicalDailyCapacityNeededSolarPanel = Math.Round((double)estimatedChargeEst, 2);
                    config.TypicalDailyEnergyNeededSolarPanel = Math.Round(config.TypicalDailyCapacityNeededSolarPanel * Math.Round(config.UchargFinal * config.CellsNumber, 2), 2);
                }
                else
                {
                    config.CriticalDailyRecharge = Math.Round((double)estimatedChargeEst + (double)(day), 2);
                    config.CriticalDailyCapacityNeededSolarPanel = Math.Round((double)estimatedChargeEst, 2);
                    config.CriticalDailyEnergyNeededSolarPanel = Math.Round(config.CriticalDailyCapacityNeededSolarPanel * Math.Round(config.UchargFinal * config.CellsNumber, 2), 2);
                }

                decimal value = 0;
                // Steps run from 0 to charge + 0.5 in steps of 0.5, which gives 22 rows for a
                // charge of 10. Half-hour times are charging steps and whole hours are discharge
                // steps of size day.
                for (decimal time = 0; time <= charge + 0.5M; time += 0.5M)
                {
                    if (time == 0)
                    {
                        row = dt.NewChargeCurveRow();
                        row.Charge = 0;
                        row.ChargePercentage = 0;
                        row.ChargeDifference = 0;
                        row.Time = time;
                    }
                    else
                    {
                        if (time % decimal.One != 0)
                        {
                            // Below the inefficiency limit the full step charge is added. Above
                            // it, the part that still fits under the margin is added in full and
                            // the rest is scaled by the efficiency. Example: margin 80, value 75,
                            // step 10 give (75 + 10 - 80) * 0.9 + 5 = 9.5.
                            charging = (value + estimatedChargeEst) / ratedCapacity > ineffiencyRate ? batteryRechargeEfficiency : 1;
                            stateOfChargeN = (value + estimatedChargeEst) / ratedCapacity;
                            if (stateOfChargeN > ineffiencyRate)
                            {
                                if (value + estimatedChargeEst - margin > estimatedChargeEst)
                                {
                                    chargeDifference = estimatedChargeEst * batteryRechargeEfficiency;
                                }
                                else
                                {
                                    chargeDifference = (value + estimatedChargeEst - margin) * batteryRechargeEfficiency;
                                    if (margin > value)
                                    {
                                        chargeDifference = chargeDifference + margin - value;
                                    }
                                }
                            }
                            else
                            {
                                chargeDifference = estimatedChargeEst;
                            }
                        }
                        else
                        {
                            // Discharge steps subtract the daily discharge.
                            charging = (value + day) / ratedCapacity > ineffiencyRate ? batteryRechargeEfficiency : 1;
                            chargeDifference = day;
                        }

                        // The new value is capped at totalCapacity when the efficiency-weighted
                        // step would reach it; otherwise the unweighted difference is added. The
                        // percentage is also capped at the target fraction.
                        stateOfChargeNnew = value + chargeDifference * charging >= totalCapacity ? totalCapacity : value + chargeDifference;
                        stateOfChargeN = stateOfChargeNnew / ratedCapacity;
                        if (stateOfChargeN > stateOfCharge)
                        {
                            stateOfChargeN = stateOfCharge;
                        }
                        row = dt.NewChargeCurveRow();
                        row.Charge = stateOfChargeN * 100;
                        row.ChargePercentage = stateOfChargeN;
                        row.ChargeDifference = chargeDifference;
                        row.Time = time;
                        value = stateOfChargeNnew;
                        // maxStateOfCharge keeps the highest fraction reached in this run, and the
                        // outer loop stops once it reaches the target.
                        maxStateOfCharge = Math.Max(maxStateOfCharge, stateOfChargeN);
                    }
                    dt.AddChargeCurveRow(row);
                }
                // The next run starts with a per-step charge 0.01 higher.
                cond = cond + 0.01M;
            }

            return dt;
        }
        /// <summary>
        /// Always adds hardware and service package rows. Assessment, installation, on-site support
        /// and training rows are added only when their price is positive. Totals are the discounted
        /// price times IdenticalSystemsNumber, except for training, whose Quantity is not set and
        /// whose total is its discounted price alone.
        /// </summary>
        public ServiceModuleDataTable MapServiceModule(Configuration config, CultureInfo ci = null)
        {
            ServiceModuleDataTable dt = new ServiceModuleDataTable();
            dt.Locale = ci;
            ServiceModuleRow row = dt.NewServiceModuleRow();
            row.Unit = config.ServiceModule.SMCurrencyUnit;
            row.UnitPrice = config.ServiceModule.HardwarePrice;
            row.Discount = config.ServiceModule.HardwareDiscount;
            row.DiscountedPrice = config.ServiceModule.HardwareDiscountedPrice;
            row.Quantity = config.IdenticalSystemsNumber;
            row.Type = "HARDWARE";
            row.TotalPrice = config.ServiceModule.HardwareDiscountedPrice * config.IdenticalSystemsNumber;
            row.LabelNormal = config.ServiceModule.BMD.Label;
            // Only the hardware row sets DisplayPriceDetails.
            row.DisplayPriceDetails = config.ServiceModule.DisplayPriceDetails;
            dt.AddServiceModuleRow(row);
            row = dt.NewServiceModuleRow();
            row.Unit = config.ServiceModule.SMCurrencyUnit;
            row.UnitPrice = config.ServiceModule.ServicePackagePrice;
            row.Discount = config.ServiceModule.ServicePackageDiscount;
            row.DiscountedPrice = config.ServiceModule.ServicePackageDiscountedPrice;
            row.Quantity = config.IdenticalSystemsNumber;
            row.Type = "SERVICE";
            row.TotalPrice = config.ServiceModule.ServicePackageDiscountedPrice * config.IdenticalSystemsNumber;
            row.LabelNormal = config.ServiceModule.LicenseServicePackage.Label;
            dt.AddServiceModuleRow(row);

            if (config.ServiceModule.AssessmentPrice > 0)
            {
                row = dt.NewServiceModuleRow();
                row.Unit = config.ServiceModule.SMCurrencyUnit;
                row.UnitPrice = config.ServiceModule.AssessmentPrice;
                row.Discount = config.ServiceModule.AssessmentDiscount;
                row.DiscountedPrice = config.ServiceModule.AssessmentDiscountedPrice;
                row.Quantity = config.IdenticalSystemsNumber;
                row.Type = "SERVICE";
                row.TotalPrice = config.ServiceModule.AssessmentDiscountedPrice * config.IdenticalSystemsNumber;
                row.LabelNormal = config.ServiceModule.Assessment.Label;
                dt.AddServiceModuleRow(row);
            }

            if (config.ServiceModule.InstallationPrice > 0)
            {
                row = dt.NewServiceModuleRow();
                row.Unit = config.ServiceModule.SMCurrencyUnit;
                // Installation, on-site support and training prices are cast to decimal to fit the
                // row columns.
                row.UnitPrice = (decimal)config.ServiceModule.InstallationPrice;
                row.Discount = (decimal)config.ServiceModule.InstallationDiscount;
                row.DiscountedPrice = (decimal)config.ServiceModule.InstallationDiscountedPrice;
                row.Quantity = config.IdenticalSystemsNumber;
                row.Type = "ONSITE";
                row.TotalPrice = (decimal)config.ServiceModule.InstallationDiscountedPrice * config.IdenticalSystemsNumber;
                row.LabelNormal = config.ServiceModule.InstallationService.Label;
                dt.AddServiceModuleRow(row);
            }
            if (config.ServiceModule.OnsiteSupportPrice > 0)
            {
                row = dt.NewServiceModuleRow();
                row.Unit = config.ServiceModule.SMCurrencyUnit;
                row.UnitPrice = (decimal)config.ServiceModule.OnsiteSupportPrice;
                row.Discount = (decimal)config.ServiceModule.OnsiteSupportDiscount;
                row.DiscountedPrice = (decimal)config.ServiceModule.OnsiteSupportDiscountedPrice;
                row.Quantity = config.IdenticalSystemsNumber;
                row.Type = "ONSITE";
                row.TotalPrice = (decimal)config.ServiceModule.OnsiteSupportDiscountedPrice * config.IdenticalSystemsNumber;
                row.LabelNormal = config.ServiceModule.OnSiteSupportService.Label;
                dt.AddServiceModuleRow(row);
            }
            if (config.ServiceModule.TrainingPrice > 0)
            {
                row = dt.NewServiceModuleRow();
                row.Unit = config.ServiceModule.SMCurrencyUnit;
                row.UnitPrice = (decimal)config.ServiceModule.TrainingPrice;
                row.Discount = (decimal)config.ServiceModule.TrainingDiscount;
                row.DiscountedPrice = (decimal)config.ServiceModule.TrainingDiscountedPrice;
                row.Type = "ONSITE";
                row.TotalPrice = (decimal)config.ServiceModule.TrainingDiscountedPrice;
                row.LabelNormal = config.ServiceModule.TrainingService.Label;
                dt.AddServiceModuleRow(row);
            }
            return dt;
        }
    }
}

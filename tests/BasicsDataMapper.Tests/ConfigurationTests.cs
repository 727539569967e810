/*
 * Exercises MapperConfiguration's configuration mappers by building entity graphs in memory,
 * running one Map call and asserting either on the rows of the typed DataTable it returns or on
 * values written back into the configuration. Reference data comes from Builders.RefData, with
 * only the rows a case depends on added, and passing null checks the results without lookups.
 * Theories vary one input at a time, such as variant id, discharge type, language code or month
 * type. Expected values are derived inside each test from the same inputs, so changing a fixture
 * number means changing the matching expectation.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Arcade.DataEntities;
using Arcade.ObjectModel;
using Basics.Customer.Business;
using Basics.DataMapper.EntitiesToDataSet;
using Basics.Entities;
using BasicsDataAccess.DsCurve;
using BasicsDataAccess.DsProject;
using Xunit;

namespace BasicsDataMapper.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Variant ids Cold and Warm pick the matching column of the ElectrolyteType whose
        /// reference equals the range's, so KOH gives "KOH cold" or "KOH warm"; Std, or a range
        /// reference such as H2SO4 with no ElectrolyteType row, leaves the range reference itself.
        /// </summary>
        [Theory]
        [InlineData("Cold", "KOH", "KOH cold")]
        [InlineData("Warm", "KOH", "KOH warm")]
        [InlineData("Std", "KOH", "KOH")]
        [InlineData("Cold", "H2SO4", "H2SO4")]
        public void MapConfiguration_VariantsTakeReferencesOnCopies(string variantId, string rangeElectrolyte, string expectedElectrolyte)
        {
            RefDataContext refData = Builders.RefData();
            refData.LstElectrolyteTypes.Add(new ElectrolyteType { ElectrolyteTypeReference = "KOH", Cold = "KOH cold", Warm = "KOH warm" });
            refData.LstContainerMaterials.Add(new ContainerMaterial { ContainerMaterialType = "PP", ContainerMaterialDesignation = "Polypropylene" });
            CellVariant electrolyte = new CellVariant { CellVariantId = variantId, Designation = "E" };
            CellVariant container = new CellVariant { CellVariantId = "PP", Designation = "PP box" };
            CellVariant vent = new CellVariant { CellVariantId = "V", Designation = "Flip-top" };
            Configuration config = new Configuration { ElectrolyteVariant = electrolyte, CellContainerMaterial = container, VentType = vent, CellRange = new CellRange { ElectrolyteTypeReference = rangeElectrolyte } };

            StandConfigurationDataTable table = Builders.Mapper(refData).MapConfiguration(Builders.En, config);

            // The row carries the looked-up texts, while the variant objects the test created keep
            // their own designations and config.VentType no longer refers to the original vent, so
            // the results are written into copies placed on the configuration.
            DataRow row = Assert.Single(table);
            Assert.Equal(expectedElectrolyte, row["ElectrolyteVariant"]);
            Assert.Equal("Polypropylene", row["CellContainerMaterial"]);
            Assert.Equal("Flip-top", row["VentType"]);
            Assert.Equal("E", electrolyte.Designation);
            Assert.Equal("PP box", container.Designation);
            Assert.NotSame(vent, config.VentType);
            // Mapping the now-updated configuration again without reference data is expected to
            // keep Polypropylene for the container, while the electrolyte column falls back to the
            // range's own reference.
            DataRow bare = Assert.Single(Builders.Mapper(null).MapConfiguration(Builders.En, config));
            Assert.Equal(new object[] { rangeElectrolyte, "Polypropylene" }, new[] { bare["ElectrolyteVariant"], bare["CellContainerMaterial"] });
        }

        /// <summary>
        /// System fixture with a distinct value in each field, so every asserted column shows which
        /// field fed it; only the system type varies between callers.
        /// </summary>
        private static SystemPhoto PhotoSystem(SystemType type)
        {
            return new SystemPhoto
            {
                SystemId = 12, SystemType = type, PhotovoltaicNominalVoltageValue = 48, BackUpTimeReference = "3D", LoadExtensionInFuture = 1.1m,
                PhotovoltaicAgingFactor = 1.2m, PhotovoltaicDesignFactor = 1.3m, DailyEnergyNeeded = 500m, MinimumLoadVoltage = 42m, MaximumLoadVoltage = 56m,
                AgingFactor = 1.25m, DesignMargin = 1.15m, CriticalMonthDailyDuration = 3, TypicalMonthDailyDuration = 6, CriticalMonthTimeChargingFully = 8,
                TypicalMonthTimeChargingFullyD = 4, CriticalMonthBatteryRechargeEfficiency = 85, TypicalMonthBatteryRechargeEfficiency = 90,
                StateOfChargeRate = 80, TemperatureValue = new Temperature { TemperatureValue = 20 }, Tem_TemperatureValue = new Temperature { TemperatureValue = -5 }
            };
        }

        [Fact]
        public void MapConfiguration_Photovoltaic_CopiesSystemValues()
        {
            SystemPhoto system = PhotoSystem(SystemType.SolarPanels);

            SavedPhotovoltaicConfigurationDataTable table = Builders.Mapper(null).MapConfiguration(system, new ConfigurationPhotovoltaic());

            DataRow row = Assert.Single(table);
            // SystemId 12 becomes the string reference "12", and decimal or integer inputs come
            // out as doubles, so 48 is compared as 48.0.
            Assert.Equal("12", row["PhotoVoltaicReference"]);
            Assert.Equal(48.0, row["PhotovoltaicNominalVoltageValu"]);
            Assert.Equal(1.2, row["PhotovoltaicAgingFactor"]);
            Assert.Equal(1.3, row["PhotovoltaicDesignFactor"]);
            Assert.Equal(500.0, row["DailyEnergyNeeded"]);
            Assert.Equal(56.0, row["MaximumLoadVoltage"]);
            Assert.Equal(-5.0, row["Tem_TemperatureValue"]);
        }

        /// <summary>
        /// For a system type other than SolarPanels, the configuration is expected to receive the
        /// general AgingFactor 1.25 and DesignMargin 1.15 rather than the photovoltaic factors 1.2
        /// and 1.3. DailyEnergyNeeded stays at 0 instead of taking 500.
        /// </summary>
        [Fact]
        public void MapConfiguration_PhotovoltaicOtherSystemType_TakesAgingFactorAndDesignMargin()
        {
            ConfigurationPhotovoltaic config = new ConfigurationPhotovoltaic();

            Builders.Mapper(null).MapConfiguration(PhotoSystem((SystemType)1), config);

            Assert.Equal(1.25, config.PhotovoltaicAgingFactor);
            Assert.Equal(1.15, config.PhotovoltaicDesignFactor);
            Assert.Equal(0.0, config.DailyEnergyNeeded);
        }

        /// <summary>
        /// Its sizing standard carries crank time 30 and continuous load 4, unlike the system's 10
        /// and 2, so each row shows which source filled it.
        /// </summary>
        private static ConfigurationStarting Starting(string range, int rowNumber, string equivalent)
        {
            return new ConfigurationStarting { CellRange = new CellRange { RangeCode = range }, RowNumber = rowNumber, SizingStandard = new SizingStandard { SizingStandardReferenceEquivalent = equivalent, CrankTime = 30, ContinousLoadBeforeStarting = 4 } };
        }

        /// <summary>
        /// Language code L2 switches the motor type and starter count to their L2 designations;
        /// DropinCable.NoData yields false cable flags even though the system sets both to true.
        /// </summary>
        [Theory]
        [InlineData(DropinCable.NoData, false, "L1", "Diesel engine", "Two")]
        [InlineData((DropinCable)1, true, "L2", "Moteur diesel", "Deux")]
        public void MapConfiguration_Starting_OneRowPerConfigurationOfTheRange(DropinCable cable, bool cableFlags, string language, string motorType, string number)
        {
            ConfigurationStarting second = Starting("SBH", 2, "IEC");
            ConfigurationStarting first = Starting("SBH", 1, null);
            // The configuration list is out of row order and includes one from range SBM, which
            // should not produce a row.
            SystemStarting system = new SystemStarting
            {
                SystemId = 5, Configurations = new EntityCollection<Configuration> { second, Starting("SBM", 0, null), first },
                MotorType = new MotorType { MotorTypeReference = "DIESEL", MotorTypeDesignation = "Diesel engine", MotorTypeDesignationL2 = "Moteur diesel" }, DisplacementUnit = new EngineDisplacementUnit(),
                SizingStandard = new SizingStandard { SizingStandardDesignation = "IEC 60623" }, MotorModel = new StartingModel(), Manufacturer = new StartingManufacturer(),
                StarterMotorsNumber = new StarterMotorsNumber { StarterMotorsNumberDesignation = "Two", StarterMotorsNumberDesignationL2 = "Deux" }, OilType = new OilType(), BaseCrackingCurrent = 900,
                DisplacementStartingPower = 12, CellNumber = 18, TotalCranckingTime = 10, ContinuousLoadBeforeStarting = 2, DropinCable = cable, WithSpecificCable = true, WithTwoMetersCable = true
            };

            SavedStartingConfigurationDataTable table = Builders.Mapper(null, language).MapConfiguration(system, first);

            // There is one row per SBH configuration. The first takes the system's crank time 10
            // and load 2, the second the 30 and 4 from a configuration's sizing standard, and both
            // carry system-level texts and the system id as reference.
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(10.0, table.Rows[0]["TotalCranckingTime"]);
            Assert.Equal(2.0, table.Rows[0]["ContinuousLoadBeforeStarting"]);
            Assert.Equal(30.0, table.Rows[1]["TotalCranckingTime"]);
            Assert.Equal(4.0, table.Rows[1]["ContinuousLoadBeforeStarting"]);
            Assert.Equal(motorType, table.Rows[0]["MotorTypeReferenceWith"]);
            Assert.Equal(number, table.Rows[1]["NumberWith"]);
            Assert.Equal("IEC 60623", table.Rows[0]["SizingStandardReferenceWith"]);
            Assert.Equal("5", table.Rows[1]["StartingReference"]);
            Assert.Equal(cableFlags, table.Rows[0]["WithSpecificCable"]);
            Assert.Equal(cableFlags, table.Rows[1]["WithTwoMetersCable"]);
        }

        /// <summary>
        /// A null system minimum lets the configuration's 44 through; a system value of 40 takes
        /// precedence.
        /// </summary>
        [Theory]
        [InlineData(null, 44.0)]
        [InlineData(40.0, 40.0)]
        public void MapConfiguration_IEEE_TakesSystemValues(double? systemMinimum, double expectedMinimum)
        {
            SystemIEEE system = new SystemIEEE { SystemId = 3, MinimumSystemVoltage = systemMinimum, MaximumSystemVoltage = 56, NominalSystemVoltage = 48, DischargeTypeReference = "CC", AgingFactor = 1.25m };
            ConfigurationIEEE config = new ConfigurationIEEE { ConfigurationId = 21, MinimumSystemVoltage = 44, Element = new Element { EquippedElementDesignation = "SBM 161" } };

            SavedIEEEUPSConfigurationDataTable table = Builders.Mapper(null).MapConfiguration(system, config);

            DataRow row = Assert.Single(table);
            // The id comes from the configuration, the reference is the system id as a string, and
            // the aging factor stays decimal while the voltages are doubles.
            Assert.Equal(21, row["IEEEUPSID"]);
            Assert.Equal(3, row["SystemID"]);
            Assert.Equal("3", row["IEEEUPSReference"]);
            Assert.Equal("SBM 161", row["IEEEUPSDesignation"]);
            Assert.Equal(48.0, row["NominalSystemVoltage"]);
            Assert.Equal(1.25m, row["AgingFactor"]);
            Assert.Equal(expectedMinimum, row["MinimumSystemVoltage"]);
            Assert.Equal(56.0, row["MaximumSystemVoltage"]);
        }

        /// <summary>
        /// Sections holding one and two periods give three rows. Each row is tagged with its
        /// section number, as both string and int, and with the configuration's IEEEUPSID.
        /// </summary>
        [Fact]
        public void MapIEEEUPSCalculation_OneRowPerPeriodWithItsSection()
        {
            ConfigurationIEEE config = new ConfigurationIEEE
            {
                IEEEUPSID = 8,
                Sections = new List<Section>
                {
                    new Section { SectionNumber = 1, Periods = new List<Period> { new Period() } },
                    new Section { SectionNumber = 2, Periods = new List<Period> { new Period(), new Period() } }
                }
            };

            IEEEUPSCalculationDataTable table = Builders.Mapper(null).MapIEEEUPSCalculation(config);

            Assert.Equal(new[] { "1", "2", "2" }, table.Rows.Cast<DataRow>().Select(r => (string)r["IEEEUPSCalcSection"]));
            Assert.Equal(new[] { 1, 2, 2 }, table.Rows.Cast<DataRow>().Select(r => (int)r["SectionNumber"]));
            Assert.All(table.Rows.Cast<DataRow>(), r => Assert.Equal(8, r["IEEEUPSID"]));
        }

        /// <summary>
        /// Only profiles with HasData are kept, so the second profile is dropped despite its power
        /// of 50. Cil and Vpc null the power, CP nulls the current, and a null type keeps both.
        /// </summary>
        [Theory]
        [InlineData(DischargeType.Cil, true, false)]
        [InlineData(DischargeType.Vpc, true, false)]
        [InlineData(DischargeType.CP, false, true)]
        [InlineData(null, false, false)]
        public void MapLoadProfiles_KeepsProfilesWithData_ClearsUnusedValue(DischargeType? type, bool powerCleared, bool currentCleared)
        {
            SystemIEEE system = new SystemIEEE
            {
                DischargeType = type,
                LoadProfiles = new List<LoadProfile> { new LoadProfile { HasData = true, LoadProfilePower = 100, LoadProfileCurrent = 2 }, new LoadProfile { LoadProfilePower = 50 } }
            };

            SavedLoadProfileDataTable table = Builders.Mapper(null).MapLoadProfiles(system, new ConfigurationIEEE { IEEEUPSID = 6 });

            DataRow row = Assert.Single(table);
            Assert.Equal(6, row["IEEEUPSID"]);
            Assert.Equal(powerCleared, row.IsNull("LoadProfilePower"));
            Assert.Equal(currentCleared, row.IsNull("LoadProfileCurrent"));
        }

        /// <summary>
        /// Unlike MapLoadProfiles, every chart point is kept, in order, whether or not HasData is
        /// set.
        /// </summary>
        [Fact]
        public void MapChartLoadProfiles_OneRowPerPoint()
        {
            SystemIEEE system = new SystemIEEE { ChartLoadProfiles = new List<LoadProfile> { new LoadProfile { LoadProfilePower = 10 }, new LoadProfile { LoadProfilePower = 20 } } };

            ChartLoadProfileDataTable table = Builders.Mapper(null).MapChartLoadProfiles(system);

            Assert.Equal(new[] { 10.0, 20.0 }, table.Rows.Cast<DataRow>().Select(r => (double)r["LoadProfilePower"]));
        }

        /// <summary>
        /// Checks the charge curve and the recharge figures written back into the configuration for
        /// the typical month (4 h to full charge, 90% efficiency) and the critical month (8 h,
        /// 85%).
        /// </summary>
        [Theory]
        [InlineData(true, null)]
        [InlineData(false, "0.7")]
        public void MapPhotovoltaicCurve_ChargesUpToStateOfChargeRate(bool typicalMonth, string ineffiencyLimit)
        {
            RefDataContext refData = Builders.RefData();
            if (ineffiencyLimit != null)
            {
                refData.LstParameters.Add(new Parameter { ParCode = "PhotoIneffiencyLimit", ParValue = ineffiencyLimit });
            }
            SystemPhoto system = PhotoSystem(SystemType.SolarPanels);
            ConfigurationPhotovoltaic config = new ConfigurationPhotovoltaic { PhotovoltaicRatedCapacity = 100, TypicalBatteryDischargeDay = 20, CriticalBatteryDischargeDay = 20, UchargFinal = 1.4, CellsNumber = 10 };
            // Without a PhotoIneffiencyLimit parameter the limit defaults to 0.8; the parameter
            // row here sets 0.7.
            double limit = ineffiencyLimit == null ? 0.8 : 0.7;
            double hours = typicalMonth ? 4 : 8;
            double efficiency = typicalMonth ? 0.9 : 0.85;
            // Typical month: 80 × 0.1 / 3.6 + 80 × 0.8 / 4 ≈ 18.22. Critical month with limit 0.7:
            // 80 × 0.15 / 6.8 + 80 × 0.7 / 8 ≈ 8.76, where 80 is the state-of-charge rate.
            double estimatedCharge = 80 * (efficiency - limit) / (hours * efficiency) + 80 * limit / hours;

            ChargeCurveDataTable table = Builders.Mapper(refData).MapPhotovoltaicCurve(system, config, typicalMonth);

            List<decimal> charges = table.Select(r => r.Charge).ToList();
            // Times run from 0 in half-hour steps to half an hour past the charging time, giving
            // 10 points for 4 h and 18 for 8 h. The charge tops out at the state-of-charge rate of
            // 80.
            Assert.Equal(Enumerable.Range(0, (int)(hours * 2) + 2).Select(i => i * 0.5m), table.Select(r => r.Time));
            Assert.Equal(80m, charges.Max());
            Assert.Equal(limit * 100, config.IneffiencyParameter, 6);
            Assert.Equal(System.Math.Round(estimatedCharge, 2), typicalMonth ? config.TypicalDailyRecharge : config.CriticalDailyRecharge, 2);
            // The daily energy adds the discharge day of 20 to the rounded recharge and multiplies
            // by 14, which matches UchargFinal 1.4 times 10 cells: (18.22 + 20) × 14 = 535.08 for
            // the typical month.
            Assert.Equal(System.Math.Round(System.Math.Round(estimatedCharge + 20, 2) * 14, 2), typicalMonth ? config.TypicalDailyEnergyNeededSolarPanel : config.CriticalDailyEnergyNeededSolarPanel, 2);
        }
    }
}

/*
 * Checks the report mappers on MapperConfiguration that turn stand layouts, packaging, cell data
 * sheets, blocks and discharge performance data into typed report tables. Local helpers build a
 * Configuration with one StandConfiguration per requested length, Kt factors for module "M", and
 * IEEE configurations whose element matches those factors. Labels for charge states, packed types
 * and block designations come from the reference data given to Builders.Mapper, and tests that
 * need none use a mapper built with null. Theories vary the distribution type, the culture and the
 * preference language to show which inputs change row counts, numbering and labels.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Arcade.ObjectModel;
using Arcade.Tools;
using Basics.Customer.Business;
using Basics.DataMapper.EntitiesToDataSet;
using Basics.Entities;
using BasicsDataAccess.DsCurve;
using BasicsDataAccess.DsReportCellDataSheet;
using BasicsDataAccess.DsStands;
using Xunit;

namespace BasicsDataMapper.Tests
{
    public class StandsPackagingCellTests
    {
        /// <summary>
        /// Static and read-only, so every test in the class shares this one mapper built with null
        /// reference data.
        /// </summary>
        private static readonly MapperConfiguration NoRefData = Builders.Mapper(null);

        /// <summary>
        /// Every stand gets 5 cells, strings 1 and 2, and the configuration's own ChargeState
        /// object. The stand model has 3 tiers and BatteryNumber is 2, which the stand-detail and
        /// designation tests rely on.
        /// </summary>
        private static Configuration Stands(BatteryDistributionType distribution, params double[] lengths)
        {
            Configuration config = new Configuration
            {
                BatteryDistributionType = distribution, BatteryNumber = 2, BatteryDesignation = "10 x SBM", LayoutConfigurations = new EntityCollection<StandConfiguration>(),
                StandModel = new StandModel { NbRows = 1, NbSteps = 2, NbTiers = 3, StandModelPartNumber = "ST-1" },
                Packaging = new Packaging { ChargeState = new ChargeState { ChargeStateReference = "02", ChargeStateDesignation = "Charged", ChargeStateDesignationL2 = "Chargé" }, PackedTypeReference = "P" }
            };
            // Line numbers start at 1, and each length becomes the stand's CellInstallationLenght;
            // the designation test shows 1.2 written as L=1200 mm.
            for (int i = 0; i < lengths.Length; i++)
            {
                config.LayoutConfigurations.Add(new StandConfiguration { StandConfigurationLineNumber = i + 1, CellsNumber = 5, StandMatrix = new StandMatrix { StringsNumber = new[] { 1, 2 } }, StandLengthDisplay = new StandLength { CellInstallationLenght = lengths[i] }, Packaging = new Packaging { ChargeState = config.Packaging.ChargeState } });
            }
            return config;
        }

        [Theory]
        [InlineData("en", (BatteryDistributionType)1, "Charged", "1,3", "2,4")]
        [InlineData("fr", BatteryDistributionType.SystemLines, "Chargé", "1", "2")]
        public void MapStandConfiguration_ChargeStateAndStandNumbers(string culture, BatteryDistributionType distribution, string label, string line1, string line2)
        {
            RefDataContext refData = Builders.RefData();
            // The configuration carries reference "02" while this entry has "2", and the label is
            // still found, so the lookup treats the two as the same state.
            refData.LstChargeStates.Add(new ChargeState { ChargeStateReference = "2", ChargeStateDesignation = "Charged", ChargeStateDesignationL2 = "Chargé" });
            Configuration config = Stands(distribution, 1, 1);

            HasSTandLengthDataTable table = Builders.Mapper(refData).MapStandConfiguration(config.LayoutConfigurations, config, new CultureInfo(culture));

            Assert.Equal(new[] { line1, line2 }, table.Rows.Cast<DataRow>().Select(r => (string)r["StandsListNumbers"]));
            Assert.All(table.Rows.Cast<DataRow>(), r => Assert.Equal(label, r["ChargeStateReferenceWith"]));
        }

        [Theory]
        [InlineData(BatteryDistributionType.SystemLines, 2, "1,2,1,2", 2)]
        [InlineData((BatteryDistributionType)1, 4, "1,1,2,2", 0)]
        public void MapStandDetails_RowsPerStandAndBattery(BatteryDistributionType distribution, int rows, string strings, int page)
        {
            Configuration config = Stands(distribution, 1, 1);

            StandDetailsDataTable table = NoRefData.MapStandDetails(config.LayoutConfigurations, config, Builders.En);

            // Under SystemLines each of the 2 stands gives one row whose StringNumber lists both
            // strings, so the join reads 1,2,1,2 and the page is 2. Under distribution 1 there are
            // 4 rows with one string each (1,1,2,2) on page 0.
            Assert.Equal(rows, table.Rows.Count);
            Assert.Equal(strings, string.Join(",", table.Select(r => r.StringNumber)));
            Assert.All(table, r => Assert.Equal(page, r.PageNumber));
            // StandIndex runs 1 to the row count in table order, as strings.
            Assert.Equal(Enumerable.Range(1, rows).Select(i => i.ToString()), table.Select(r => r.StandIndex));
            Assert.Equal("3", table.First().NbTiers);
        }

        [Fact]
        public void MapSubStandPicture_OneRowPerStand_NullGivesEmpty()
        {
            // One picture row per stand; a null collection gives an empty table rather than
            // throwing.
            Assert.Equal(2, NoRefData.MapSubStandPicture(Stands(0, 1, 1).LayoutConfigurations).Rows.Count);
            Assert.Empty(NoRefData.MapSubStandPicture(null).Rows);
        }

        [Theory]
        [InlineData("L2", "Chargé")]
        [InlineData("", "Charged")]
        public void MapPackaging_ConfigurationAndStands_StateChargeInPreferenceLanguage(string language, string expected)
        {
            Configuration config = Stands(0, 1, 1);

            PackagingDataTable table = Builders.Mapper(Builders.RefData(), language).MapPackaging(config, config.LayoutConfigurations);

            // Three rows: one for the configuration and one for each of its two stands. Each row
            // uses the same charge state, labelled from the L2 designation when the language is
            // "L2" and from the plain designation when it is empty.
            Assert.Equal(3, table.Rows.Count);
            Assert.All(table.Rows.Cast<DataRow>(), r => Assert.Equal(expected, r["StateChargeWith"]));
        }

        [Theory]
        [InlineData(true, UnitLength.MM, "10 x SBM + 4 x ST-1 L=1200 mm + 2 x ST-1 L=800 mm")]
        [InlineData(false, UnitLength.MM, "10 x SBM")]
        public void MapPackaging_Configurations_DesignationWithStandLengths(bool withStandModel, UnitLength unit, string expected)
        {
            RefDataContext refData = Builders.RefData();
            refData.LstPackedTypes.Add(new PackedType { PackedTypeReference = "P", PackedTypeDesignation = "Pallet", PackedTypeDesignationL2 = "Palette" });
            // Two stands of 1.2 and one of 0.8: equal lengths are merged, and each stand counts
            // twice in this data, giving "4 x ST-1 L=1200 mm + 2 x ST-1 L=800 mm". Without a
            // StandModel only the battery designation is left.
            Configuration config = Stands(0, 1.2, 1.2, 0.8);
            config.StandModel = withStandModel ? config.StandModel : null;

            PackagingDataTable table = Builders.Mapper(refData).MapPackaging(new EntityCollection<Configuration> { config }, Builders.Fr, new Preference { PrefDimensionUnit = unit });

            DataRow row = Assert.Single(table);
            Assert.Equal(expected, row["ConfigurationDesignation"]);
            // The packed type follows the French culture passed in (Palette), while the
            // charge-state label stays Charged.
            Assert.Equal("Palette", row["PackedTypeReferenceWith"]);
            Assert.Equal("Charged", row["StateChargeWith"]);
        }

        [Fact]
        public void MapPackaging_Lines_GroupedByBoxAndType()
        {
            PackingBox small = new PackingBox { Volume = 1 };
            PackingBox large = new PackingBox { Volume = 3 };
            Packaging first = new Packaging { PackagingConfigResults = new List<PackagingConfig> { new PackagingConfig { PackingBoxe = small, PackagingType = "Cells", Volume = 1, Weight = 10, Quantity = 2, UNNumber = "UN1" }, new PackagingConfig { PackingBoxe = large, PackagingType = "Cells", Volume = 3, Weight = 5, Quantity = 1 } } };
            Packaging second = new Packaging { PackagingConfigResults = new List<PackagingConfig> { new PackagingConfig { PackingBoxe = small, PackagingType = "Cells", Volume = 1, Weight = 10, Quantity = 1, UNNumber = "UN2" } } };
            EntityCollection<Configuration> configs = new EntityCollection<Configuration> { new Configuration { Packaging = first }, new Configuration { Packaging = second } };

            PackagingDetailDataTable grouped = NoRefData.MapPackaging(configs, Builders.En);

            // The two small-box "Cells" lines from different configurations merge into one row:
            // volume 1+1=2.0, weight 10+10=20.0, quantity 2+1=3, UN numbers joined as "UN1,UN2".
            // The large-box line stays alone with volume 3.0, weight 5.0, quantity 1 and an empty
            // UN number, and it comes first here.
            Assert.Equal(new[] { 3.0, 2.0 }, grouped.Rows.Cast<DataRow>().Select(r => (double)r["Volume"]));
            Assert.Equal(new object[] { 5.0, 1, "", 20.0, 3, "UN1,UN2" }, new[] { grouped.Rows[0]["Weight"], grouped.Rows[0]["Quantity"], grouped.Rows[0]["UNNumber"], grouped.Rows[1]["Weight"], grouped.Rows[1]["Quantity"], grouped.Rows[1]["UNNumber"] });
            // The single-Packaging overload gives one row per PackagingConfig, 2 here.
            Assert.Equal(2, NoRefData.MapPackaging(first).Rows.Count);
        }

        [Fact]
        public void MapCellDataSheet_TablesCarryTheSheet()
        {
            List<KtFactor> kts = new List<KtFactor> { new KtFactor { KtFactorTime = 600, Kt = 1.5m }, new KtFactor { KtFactorTime = 3600, Kt = 0.4m } };
            // The two factors feed several lists: PerformancesCP keeps only the first and
            // KtFactorCP is empty, so the matching tables have 1 and 0 rows.
            CellDataSheet sheet = new CellDataSheet { EquippedElementDesignation = "SBM 161", RatedCapacity = 161, MultiPaging = new Dictionary<string, int> { { "SBM 161", 1 }, { "SBM 184", 3 } }, Performances = kts, PerformancesCP = kts.Take(1).ToList(), KtFactor = kts, KtFactorCP = new List<KtFactor>() };

            Assert.Equal(161.0, Assert.Single(NoRefData.MapCellDataSheet(sheet))["RatedCapacity"]);
            // Each MultiPaging entry becomes a row holding cell and page, with IDs 1 and 2 in the
            // order the entries are read.
            Assert.Equal(new[] { "1 SBM 161 1", "2 SBM 184 3" }, NoRefData.MapCellDataSheetPaging(sheet).Select(r => r.ID + " " + r.Cell + " " + r.Page));
            Assert.Equal(new[] { 600, 3600 }, NoRefData.MapCellDataSheetPerformences(sheet).Select(r => (int)r["KtFactorTime"]));
            Assert.Single(NoRefData.MapCellDataSheetPerformencesCP(sheet));
            Assert.Equal(new[] { 1.5m, 0.4m }, NoRefData.MapCellDataSheetKtFactorData(sheet).Select(r => (decimal)r["Kt"]));
            Assert.Empty(NoRefData.MapCellDataSheetKtFactorCPData(sheet));
        }

        [Theory]
        [InlineData(true, "en", 3, "Length EN:100|Block length - 3 cells:300")]
        [InlineData(false, "fr", 3, "2 éléments:200")]
        [InlineData(false, "en", 1, "")]
        public void MapBlocks_AlternateColumnsTranslated(bool isLeft, string culture, int blockCount, string expected)
        {
            RefDataContext refData = Builders.RefData();
            refData.LstTranslations.Add(Builders.Translation("Length", "Length EN", "Longueur"));
            refData.LstTranslations.Add(Builders.Translation("Block length - 2 cells", "2 cells", "2 éléments"));
            List<Block> blocks = Enumerable.Range(1, blockCount).Select(i => new Block { StdCell = true, BlockIndex = i, BlockLength = i, Length = i * 100 }).ToList();
            blocks.Add(new Block { StdCell = false, BlockIndex = 9, BlockLength = 9, Length = 900 });
            // Besides the standard blocks (BlockLength i, Length i*100), a non-standard block and
            // a standard block of BlockLength 0 are added; neither shows up in any case.
            blocks.Add(new Block { StdCell = true, BlockIndex = 8, BlockLength = 0, Length = 800 });

            CellBlockDataTable table = Builders.Mapper(refData).MapBlocks(new Element { Blocks = blocks }, isLeft, true, new CultureInfo(culture));

            // Left takes blocks 1 and 3 and right takes block 2. Block 1 is translated from
            // "Length", block 3 shows its "Block length - 3 cells" text untranslated, and block 2
            // in French reads "2 éléments". With one block the right column is empty.
            Assert.Equal(expected, string.Join("|", table.Select(r => r.Designation + ":" + r.Length)));
        }

        private static KtFactor Kt(double endVoltage, int time, decimal kt, decimal ktWithoutFloating)
        {
            // Module "M" matches the element built by Ieee; Kt is the floating value and
            // KtWithoutFloating the other.
            return new KtFactor { KtFactorEndVoltage = endVoltage, KtFactorTime = time, TypeModuleReference = "M", Type = "CC", Kt = kt, KtWithoutFloating = ktWithoutFloating };
        }

        private static ConfigurationIEEE Ieee(double endVoltage, bool floating, params KtFactor[] kts)
        {
            // Floating picks designation A, otherwise B, and both end-voltage fields get the same
            // value.
            return new ConfigurationIEEE { EndVoltageCompetitor = endVoltage, FinalVoltageCell = endVoltage, Floating = floating, Element = new Element { TypeModule = "M", RatedCapacity = 100, EquippedElementDesignation = floating ? "A" : "B" }, CellRange = new CellRange { KtCharging = new KtCharging { KtFactors = kts } } };
        }

        [Fact]
        public void MapPerformanceCurveOld_RowsOfBothConfigurations()
        {
            ConfigurationIEEE original = Ieee(1.06, true, Kt(1.05, 30, 2m, 0m), Kt(1.05, 600, 1.5m, 0m), Kt(1.05, 7200, 0.2m, 0m), Kt(1.1, 600, 1m, 1m));
            ConfigurationIEEE concurrent = Ieee(1.2, false, Kt(1.14, 600, 0m, 1.6m), Kt(1.14, 60, 1m, 0m));
            SystemIEEE system = new SystemIEEE { ConfigurationsForCompetitor = new List<Configuration> { original } };

            PerformanceDataTable table = NoRefData.MapPerformanceCurveOld(new User { UserID = 4 }, system, concurrent);

            // The original floating configuration gives its three 1.05 V factors, longest time
            // first, with Kt values 0.2, 1.5 and 2.0. The non-floating one gives only its 600 s
            // factor, read as KtWithoutFloating 1.6; its 60 s factor and the 1.1 V factor give no
            // row.
            Assert.Equal(new[] { "2 h", "10 m", "30 s", "10 m" }, table.Select(r => r.TimeWithUnit));
            Assert.Equal(new[] { 0.2, 1.5, 2.0, 1.6 }, table.Select(r => r.Kt));
            // Performance of the first row: 7200 s is 2 h, divided by Kt 0.2 and times 100, giving
            // 1000.
            Assert.Equal(7200 / 3600.0 / 0.2 * 100, table.First().Performance, 6);
            // Each row's CellRange is the element designation followed by its mode in brackets.
            Assert.Equal(new[] { "A (Float)", "B (Constant current)" }, table.Select(r => r.CellRange).Distinct());
            Assert.All(table, r => Assert.Equal(4, r.UserID));
        }

        [Theory]
        [InlineData(1.02, 1.0)]
        [InlineData(1.07, 1.05)]
        [InlineData(1.11, 1.1)]
        [InlineData(1.13, 1.14)]
        public void MapPerformanceCurveOld_SnapsEndVoltage(double endVoltage, double snapped)
        {
            // The one factor sits at the expected snapped voltage, and the same configuration
            // serves as both original and concurrent, so two rows come back.
            ConfigurationIEEE config = Ieee(endVoltage, true, Kt(snapped, 600, 1m, 1m));

            PerformanceDataTable table = NoRefData.MapPerformanceCurveOld(new User(), new SystemIEEE { ConfigurationsForCompetitor = new List<Configuration> { config } }, config);

            // The end voltage moves onto a listed value: 1.13 goes up to 1.14, while 1.07 goes
            // down to 1.05.
            Assert.Equal(new[] { snapped, snapped }, table.Select(r => r.KtFactorEndVoltage));
        }

        [Fact]
        public void MapPerformanceCurve_KeepsTimesOfEveryList()
        {
            ConfigurationIEEE original = Ieee(1.05, true, Kt(1.05, 30, 2m, 0m), Kt(1.05, 600, 1.5m, 0m));
            ConfigurationIEEE concurrent = Ieee(1.14, false, Kt(1.14, 600, 0m, 1.6m), Kt(1.14, 3600, 0m, 0.5m));

            PerformanceDataTable table = NoRefData.MapPerformanceCurve(new User(), new SystemIEEE { ConfigurationsForCompetitor = new List<Configuration> { original } }, concurrent);

            // The original lists 30 s and 600 s and the concurrent lists 600 s and 3600 s, so only
            // 600 s is in both, giving Kt 1.5 and KtWithoutFloating 1.6.
            Assert.Equal(new[] { 1.5, 1.6 }, table.Select(r => r.Kt));
            Assert.All(table, r => Assert.Equal(1, r.RangeOrder));
        }

        [Fact]
        public void MapPerformanceModule_ReadsCompetitorRanges_KeepsCommonTimes()
        {
            RefDataContext refData = Builders.RefData();
            refData.LstCellRangeCompetitors.Add(new CellRange { RangePartNumber = "R1", KtCharging = new KtCharging { KtFactors = new[] { Kt(1.14, 600, 1m, 0m), Kt(1.15, 3600, 0.3m, 0m) } } });
            refData.LstCellRangeCompetitors.Add(new CellRange { RangePartNumber = "R2", KtCharging = new KtCharging { KtFactors = new[] { Kt(1.14, 600, 1.2m, 0m), Kt(1.05, 3600, 0.3m, 0m) } } });
            List<Element> elements = new List<Element> { new Element { RangePartNumber = "R1", TypeModule = "M", IsFloating = true }, new Element { RangePartNumber = "R2", TypeModule = "M", IsFloating = true }, new Element { RangePartNumber = "R3" } };

            // Competitor ranges are found by RangePartNumber, and R3 has none. Only the 600 s
            // factors, at 1.14 V in both ranges, give rows (Kt 1.0 and 1.2); the 3600 s factors
            // sit at other voltages and do not appear.
            PerformanceDataTable table = Builders.Mapper(refData).MapPerformanceModule(new User(), elements, 1.14);

            Assert.Equal(new[] { 1.0, 1.2 }, table.Select(r => r.Kt));
        }
    }
}

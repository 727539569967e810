/*
 * Covers the part-list mappers: order header titles and labels, detail lines split per part
 * number, checked tests, accessories, stand-length groups and the block and stand-part filter.
 * Config builds a configuration around one PartList with a stand model of 2 rows, 3 steps and 1
 * tier and an element holding block B at index 2. Line makes detail rows that each report a part
 * number. The same seller (salesman 7) and site (customer Acme, reference S-1) go to every call,
 * and the tests recompute expected titles and quantities from the same inputs.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Arcade.DataEntities;
using Arcade.ObjectModel;
using Basics.Customer.Business;
using Basics.Entities;
using BasicsDataAccess.DsPartList;
using Xunit;
using Kind = Basics.Entities.PartListRowType;

namespace BasicsDataMapper.Tests
{
    public class PartListTests
    {
        private static readonly User Seller = new User { Preference = new Preference { SalesmanID = 7 } };
        private static readonly Project Site = new Project { CustomerName = "Acme", ProjectCustomerReference = "S-1" };

        /// <summary>
        /// Detail row whose description repeats the part number and which always sets
        /// HasPartNumber.
        /// </summary>
        private static PartListRow Line(Kind type, string part = "P", int quantity = 1, int saisie = 0, bool factory = false)
        {
            return new PartListRow { Type = type, PartNumber = part, Description = part, Quantity = quantity, QuantitySaisie = saisie, ForFactory = factory, HasPartNumber = true };
        }

        /// <summary>
        /// The battery count goes to BatteryNumber, and the part list is numbered 2, with RowNumber
        /// 5, charge state 02 and the given lines.
        /// </summary>
        private static Configuration Config(int batteries, params PartListRow[] lines)
        {
            return new Configuration
            {
                BatteryNumber = batteries, BatteryFullDesignation = "SBM", StandModel = new StandModel { NbRows = 2, NbSteps = 3, NbTiers = 1 },
                Element = new Element { Blocks = new List<Block> { new Block { PartNumber = "B", BlockIndex = 2 } } },
                PartList = new PartList { PartListNumber = 2, OrderPartListID = 4, OrderID = 9, RowNumber = 5, EquippedElementPartNumber = "E1", EquippedElementDesignation = "SBM", ChargeStateReference = "02", Details = lines }
            };
        }

        /// <summary>
        /// RowsTiers fills the English template as "2 rows/1 tier", and layout value 1 in French
        /// fills the step template as "3 marches/1 niveau". No layout with OnStandDetails gives "on
        /// floor, 5 rows" from RowNumber 5, and output type 2 gives no label.
        /// </summary>
        [Theory]
        [InlineData(false, 2, (OutputType)2, null, "")]
        [InlineData(false, 1, OutputType.OnStandDetails, LayoutType.RowsTiers, " (2 rows/1 tier)")]
        [InlineData(true, 1, OutputType.OnStandConfiguration, (LayoutType)1, " (3 marches/1 niveau)")]
        [InlineData(false, 1, OutputType.OnStandDetails, null, " (on floor, 5 rows)")]
        public void MapOrderPartList_TitlesAndLabels(bool fr, int batteries, OutputType output, LayoutType? layout, string layoutLabel)
        {
            RefDataContext refData = Builders.RefData();
            refData.LstTranslations.AddRange(new[] { Builders.Translation("RowsTiersEdition", "{0} row{3}/{1} tier{2}", ""), Builders.Translation("StepTiersEdition", "", "{0} marche{3}/{1} niveau{2}") });
            refData.LstTranslations.AddRange(new[] { Builders.Translation("OnFloor", "on floor", ""), Builders.Translation("Rows", "rows", ""), Builders.Translation("Without stand", "", "Sans support") });
            refData.LstChargeStates.Add(new ChargeState { ChargeStateReference = "2", ChargeStateDesignation = "Charged", ChargeStateDesignationL2 = "Chargé" });
            refData.LstLanguages.Add(new Language { LanguageReference = "FR", LanguageDesignation = "French", LanguageDesignationL2 = "Français" });
            refData.LstElectrolyteTypes.Add(new ElectrolyteType { ElectrolyteTypeReference = "KOH", Cold = "KOH cold" });
            Configuration config = Config(batteries, Line(Kind.CellBlock1, "B", 3), Line(Kind.CellBlock2, "B", 6), Line(Kind.CellBlock3, "X", 4), Line(Kind.StandPart1, "S1"), Line(Kind.StandPart2, "S2", 2));
            config.LayoutType = layout;
            config.CellRange = new CellRange { ElectrolyteTypeReference = "KOH" };
            PartList list = config.PartList;
            list.ElectrolyteVariant = new CellVariant { CellVariantId = "Cold" };
            list.OutputTypeReference = output;
            list.WithoutStand = fr;
            list.LanguageReference = "FR";

            DataRow row = Assert.Single(Builders.Mapper(refData).MapOrderPartList(fr ? Builders.Fr : Builders.En, Seller, Site, null, config));

            string[] labels = fr ? new[] { "Chargé", "Français" } : new[] { "Charged", "French" };
            string[] columns = { "SalesmanID", "SalesmanNameWith", "CustomerName", "CustomerSiebelReference", "ElectrolyteVariant", "ChargeStateReferenceWith", "LanguageReferenceWith" };
            // The part list's charge state "02" is expected to find the ChargeState "2"; under the
            // French culture the labels switch to the L2 designations.
            Assert.Equal(new object[] { 7, "??", "Acme", "S-1", "KOH cold" }.Concat(labels), columns.Select(c => row[c]));
            // The title counts the B lines twice and X once, (3 + 6) × 2 + 4 = 22, divided by the
            // battery count, so 2 batteries give "2 x 11 x SBM".
            Assert.Equal((batteries > 1 ? batteries + " x " : "") + ((3 + 6) * 2 + 4) / batteries + " x SBM" + layoutLabel, row["Titre"]);
            // The site title lists stand parts with their quantities, then a line break. A part
            // list without stand adds a blank line and "(Sans support)", the only text given for
            // that key.
            Assert.Equal("S1 + 2 x S2\r\n" + (fr ? "\r\n(Sans support)" : ""), row["TitreChantier"]);
        }

        [Fact]
        public void MapOrderPartList_System_RowPerPartListInOrder()
        {
            // The bare configuration has no part list and gets no row, and renumbering the third
            // part list to 1 puts it ahead of the first, numbered 2.
            SystemData system = new SystemData { Configurations = new EntityCollection<Configuration> { Config(2), new Configuration(), Config(3) } };
            system.Configurations[2].PartList.PartListNumber = 1;

            OrderPartListDataTable table = Builders.Mapper(null).MapOrderPartList(Builders.En, Seller, Site, system);

            Assert.Equal(new[] { "3 x SBM", "2 x SBM" }, table.Select(r => r.OrderPartListReference));
        }

        /// <summary>
        /// A comma-separated part number splits into one row per part; factory lines and zero
        /// quantities give no rows.
        /// </summary>
        [Theory]
        [InlineData("C1,C2", 3, 0, false, true)]
        [InlineData("C1", 1, 4, false, true)]
        [InlineData("C1", 5, 0, true, false)]
        [InlineData("C1", 0, 0, false, false)]
        public void MapOrderPartListDetails_RowPerPartNumber(string part, int quantity, int saisie, bool factory, bool kept)
        {
            PartListRow line = Line(Kind.Connector, part, quantity, saisie, factory);
            string[] parts = kept ? part.Split(',') : new string[0];

            OrderPartListDetailsDataTable table = Builders.Mapper(null).MapOrderPartListDetails(Builders.En, Seller, Site, Config(1, line));

            Assert.Equal(parts, table.Select(r => r.PartNumber));
            // Each part receives the larger of Quantity and QuantitySaisie divided by the part
            // count, rounded up, and keeps the unsplit description. So 3 over C1 and C2 gives 2
            // each, and a saisie of 4 beats a quantity of 1.
            int each = kept ? (System.Math.Max(quantity, saisie) + parts.Length - 1) / parts.Length : 0;
            Assert.All(table, r => Assert.Equal((each, part), (r.Quantity, r.Description)));
        }

        [Fact]
        public void MapOrderPartListDetails_System_SortsEachPartList()
        {
            EntityCollection<Configuration> configs = new EntityCollection<Configuration>();
            // Part lists are added in number order 2 then 1, each with a label, an accessory, a
            // connector line and a checked test tagged with its number.
            foreach (int n in new[] { 2, 1 })
            {
                PartListRow line = Line(Kind.Connector, "L" + n);
                line.PartListNumber = n;
                Configuration config = Config(n, line);
                PartList list = config.PartList;
                list.PartListNumber = n;
                list.BattSysLabel = "P" + n;
                list.PartListAccessories = new List<Accessory> { new Accessory { AccesssoryPartnumber = "A" + n, PartListNumber = n, LineNumber = 10 } };
                list.PartlistTest = new List<PartlistTest> { new PartlistTest { IsTestchecked = true, TestPartNumber = "T" + n, PartListNumber = n } };
                configs.Add(config);
            }

            DataTable table = Builders.Mapper(null).MapOrderPartListDetails(Builders.En, Seller, Site, new SystemData { Configurations = configs });

            // Each part list, in ascending number, contributes its BattSysLabel line, its
            // accessory, its detail line and then its test.
            Assert.Equal(new[] { "P1", "A1", "L1", "T1", "P2", "A2", "L2", "T2" }, table.AsEnumerable().Select(r => r.Field<string>("PartNumber")));
            // Row 4 opens the second part list and is flagged as its principal line.
            Assert.True(table.Rows[4].Field<bool>("IsPrincipalLine"));
        }

        [Theory]
        [InlineData(false, "Capacity")]
        [InlineData(true, "Capacité")]
        public void MapOrderPartListTest_CheckedTestsWithLabel(bool fr, string label)
        {
            Configuration config = Config(1);
            config.PartList.PartlistTest = new List<PartlistTest> { new PartlistTest { TestPartNumber = "T0" }, new PartlistTest { IsTestchecked = true, TestPartNumber = "T1", Test = new Test { TestDesignation = "Capacity", TestDesignationL2 = "Capacité" } } };

            OrderPartListTestRow row = Assert.Single(Builders.Mapper(null).MapOrderPartListTest(fr ? Builders.Fr : Builders.En, Seller, Site, null, config));

            // Only the checked test is mapped, with its designation in the culture's language.
            Assert.Equal(("T1", label), (row.TestPartNumber, row.TestPartNumberWith));
        }

        [Theory]
        [InlineData(false, "Rack")]
        [InlineData(true, "Support")]
        public void MapOrderPartListAccessory_NumbersLinesAndLabels(bool fr, string label)
        {
            Configuration config = Config(1);
            List<Accessory> accessories = new List<Accessory> { new Accessory { LineNumber = 5 }, new Accessory { AccesssoryDesignation = "Rack", AccesssoryDesignationL2 = "Support" } };

            OrderPartListAccessoryDataTable table = Builders.Mapper(null).MapOrderPartListAccessory(fr ? Builders.Fr : Builders.En, Seller, Site, config, accessories);

            // An accessory keeps its line number of 5, while the one without a line number is
            // expected to get 20; an empty accessory list gives an empty table.
            Assert.Equal(new[] { 5m, 20m }, table.Select(r => r.LineNumber));
            Assert.Equal(label, table.Last().AccesssoryIDWith);
            Assert.Empty(Builders.Mapper(null).MapOrderPartListAccessory(Builders.En, Seller, Site, config, new List<Accessory>()));
        }

        [Theory]
        [InlineData(true, true, LayoutType.RowsTiers)]
        [InlineData(false, true, null)]
        [InlineData(false, false, LayoutType.RowsTiers)]
        public void MapOrderPartListStandLength_GroupsStands(bool systemLines, bool onFloor, LayoutType? layout)
        {
            Configuration config = Config(3);
            config.BatteryDistributionType = systemLines ? BatteryDistributionType.SystemLines : (BatteryDistributionType)1;
            config.OnFloor = onFloor;
            config.LayoutType = layout;
            config.NbRows = 4;
            // Stands are grouped by part number and cell count in order of first appearance: S1
            // with 12 cells twice, S2 once, and S1 with 6 cells once.
            config.LayoutConfigurations = new EntityCollection<StandConfiguration>(new[] { ("S1", 12), ("S2", 12), ("S1", 6), ("S1", 12) }.Select(s => new StandConfiguration { StandPartNumber = s.Item1, CellsNumber = s.Item2, StandLengthDisplay = new StandLength() }));
            // Quantities are multiplied by the 3 batteries, except with SystemLines distribution,
            // where they stay at a single system's count.
            int n = systemLines ? 1 : 3;
            // NbRows 4 is reported only for an on-floor configuration that has a layout; otherwise
            // the column is null.
            int? rows = onFloor && layout.HasValue ? 4 : null;

            OrderPartListStandLengthDataTable table = Builders.Mapper(null).MapOrderPartListStandLength(Builders.En, Seller, Site, null, config);

            Assert.Equal(new[] { ("S1", 2 * n), ("S2", n), ("S1", n) }, table.Select(r => (r.Field<string>("StandPartNumber"), r.Field<int>("Quantity"))));
            Assert.All(table, r => Assert.Equal(rows, r.Field<int?>("NbRows")));
        }

        /// <summary>
        /// Across all nested detail lists only CellBlock and StandPart lines are kept, in their
        /// original order; the Doc line is dropped.
        /// </summary>
        [Fact]
        public void MapBlocksToDataset_KeepsBlockAndStandPartLines()
        {
            Configuration config = new Configuration { ListDetails = new List<List<PartListRow>> { new List<PartListRow> { Line(Kind.CellBlock1), Line(Kind.StandPart8) }, new List<PartListRow> { Line(Kind.Doc), Line(Kind.CellBlock10) } } };

            Assert.Equal(new[] { "CellBlock1", "StandPart8", "CellBlock10" }, Builders.Mapper(null).MapBlocksToDataset(config).Select(r => r.Field<string>("Type")));
        }
    }
}

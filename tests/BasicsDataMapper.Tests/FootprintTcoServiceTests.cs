/*
 * Checks the footprint and total-cost-of-ownership mappers: footprint tables and curves, TCO
 * breakdown and cumulative curves with their break-even year, the TCO header, input values, the
 * merged maintenance standards and the service-module price rows. TcoConfig builds a configuration
 * from an installation cost and a yearly cost, with six blocks in a fixed order whose amounts
 * derive from those two numbers, so the expected values can be recomputed from the same inputs.
 * Every call passes null as the first mapper argument, and reference data is added only where a
 * lookup is tested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Basics.Customer.Business;
using Basics.Entities;
using BasicsDataAccess.DSFootPrint;
using Xunit;

namespace BasicsDataMapper.Tests
{
    public class FootprintTcoServiceTests
    {
        /// <summary>
        /// Operation whose first of three columns holds the value with unit %, while the other two
        /// stay empty.
        /// </summary>
        private static Tco Op(string reference, object value)
        {
            return new Tco { OperationReference = reference, Columns = new List<TcoColumn> { new TcoColumn { Value = value, Unit = "%" }, new TcoColumn(), new TcoColumn() } };
        }

        /// <summary>
        /// BlockSummaryAmount and BlockSummary both get the amount, so either field gives the same
        /// number.
        /// </summary>
        private static TcoBlock Block(string type, double amount, params Tco[] operations)
        {
            return new TcoBlock { TcoOperationType = new TcoOperationType { TcoOperationTypeReference = type }, BlockSummaryAmount = amount, BlockSummary = amount, Operations = operations.ToList() };
        }

        /// <summary>
        /// Blocks come in an order that tests index into: 0 installation, 1 maintenance, 2
        /// operation, 3 reinstall at a quarter of the installation cost, 4 unplanned downtime at a
        /// tenth, and 5 financial with F1 set to 10 and F7 empty. Cumulative maintenance and
        /// operating costs are the yearly cost times 7 and 9.
        /// </summary>
        private static Configuration TcoConfig(double install, double yearly, int life = 3, int coefficient = 2)
        {
            return new Configuration
            {
                CellRange = new CellRange { RangeCode = "SBM", TcoStandardOperationReference = "S1" }, CellsNumber = 24, Element = new Element { RatedCapacity = 100, EquippedElementDesignation = "E100" },
                TCOExpectedLife = 9, TCOCalculatedLife = life, TCOCoefficient = coefficient, TCONominaltemperature = 1, TCOBatteryVoltage = 1, TCOBatteryPower = 1, TCOToppingInterval = 1,
                SummaryCumulativeCost = 1, SummaryAverageCost = 1, MaintenanceCumulativeCost = (decimal)yearly * 7, OperatingCumulativeCost = (decimal)yearly * 9,
                TcoBlocks = new List<TcoBlock>
                {
                    Block("InstallationCost", install, Op("I1", install)), Block("MaintenanceCost", yearly / 2), Block("OperationCost", yearly / 2),
                    Block("ReReInstallCost", install / 4), Block("UnPlanDownCost", install / 10), Block("FinancialConsideration", 0, Op("F1", "10"), Op("F7", ""))
                }
            };
        }

        private static Configuration Footprints()
        {
            return new Configuration { CellRange = new CellRange { L0 = 20, T0 = 25, T1 = 10 }, FootprintNominalTemperature = 25, EnvironmentalFootprint = new List<EnvironmentalFootprint> { new EnvironmentalFootprint { L0 = 10 }, new EnvironmentalFootprint { L0 = 30, T0 = 20, T1 = 6 } } };
        }

        /// <summary>
        /// Index -1 maps every environmental footprint and any other index maps only that one; an
        /// index past the end, such as 2 here, gives an empty table.
        /// </summary>
        [Theory]
        [InlineData(-1, 20)]
        [InlineData(1, null)]
        [InlineData(2, 20)]
        public void MapFootPrint_AllOrIndexed(int index, int? life)
        {
            Configuration config = Footprints();
            config.ExpectedLife = life;
            IEnumerable<decimal?> l0 = config.EnvironmentalFootprint.Select(f => f.L0);

            FootPrintDataTable table = Builders.Mapper(null).MapFootPrint(null, config, index);

            Assert.Equal(index == -1 ? l0 : l0.Skip(index).Take(1), table.Select(r => r.Field<decimal?>("L0")));
            // The first row, when present, carries the nominal temperature 25 and the expected
            // life, null included.
            Assert.All(table.Take(1), r => Assert.Equal(new double?[] { 25, life }, new[] { r.Field<double?>("NominalTemperature"), r.Field<double?>("ExpectedLife") }));
        }

        /// <summary>
        /// Points run from 25 °C to 55 °C in 0.25 steps (121 points), and each lifetime halves
        /// every T1 degrees from 100. The config's T1 of 10 gives 50 at 35 °C; VRLA uses T1 8 from
        /// the tco range when isTco, otherwise the 6 of the second environmental footprint.
        /// </summary>
        [Theory]
        [InlineData(false, 6)]
        [InlineData(true, 8)]
        public void MapFootPrintCurve_PointsFrom100(bool isTco, double vrlaT1)
        {
            Configuration tco = new Configuration { CellRange = new CellRange { L0 = 12, T0 = 20, T1 = 8 } };

            FootPrintCurveDataTable table = Builders.Mapper(null).MapFootPrintCurve(null, Footprints(), tco, isTco);

            // Rows without a temperature are filtered out, so only curve points are compared.
            List<FootPrintCurveRow> points = table.Where(r => !r.IsNull("Temperature")).ToList();
            Assert.Equal(Enumerable.Range(0, 121).Select(k => 25 + k * 0.25), points.Select(p => p.Temperature));
            Assert.All(points, p => Assert.Equal(100 * Math.Pow(0.5, (p.Temperature - 25) / 10), p.GallaviaLest, 9));
            Assert.All(points, p => Assert.Equal(100 * Math.Pow(0.5, (p.Temperature - 25) / vrlaT1), p.VRLALest, 9));
        }

        [Fact]
        public void MapTcoBreakDownCurve_BlocksButFinancial()
        {
            Configuration config = TcoConfig(1000, 80);
            Configuration tco = TcoConfig(600, 120);
            // Blanking the config's F1 value is not expected to change any breakdown row.
            config.TcoBlocks[5].Operations[0].Columns[0].Value = "";

            TcoCumulativeCurveDataTable table = Builders.Mapper(null).MapTcoBreakDownCurve(null, config, tco);

            // Each configuration gives five rows, config first then tco: installation amount,
            // cumulative maintenance and operating costs, reinstall amount and unplanned-downtime
            // amount. The financial block has no row, so the last key is UnPlanDownCost.
            Assert.Equal(new[] { config, tco }.SelectMany(c => new[] { c.TcoBlocks[0].BlockSummaryAmount, (double)c.MaintenanceCumulativeCost, (double)c.OperatingCumulativeCost, c.TcoBlocks[3].BlockSummaryAmount, c.TcoBlocks[4].BlockSummaryAmount }), table.Select(r => r.GallaviaCost));
            Assert.Equal("UnPlanDownCost", table.Last().TcoKey);
        }

        [Theory]
        [InlineData(600, 300)]
        [InlineData(600, 120)]
        [InlineData(1500, 20)]
        public void MapTcoCumulativeCurve_YearlyCosts_BreakEven(double install, double yearly)
        {
            Configuration config = TcoConfig(1000, 80);
            // Config keeps installation 1000, yearly 80 and a calculated life of 3; tco varies its
            // costs, with a life of 2 and a coefficient of 1.
            Configuration tco = TcoConfig(install, yearly, 2, 1);
            double? breakEven;

            List<TcoCumulativeCurveRow> rows = Builders.Mapper(null).MapTcoCumulativeCurve(null, config, tco, out breakEven).ToList();

            double g = 1000, v = install;
            Assert.Equal(10, rows.Count);
            for (int t = 0; t <= 9; t++)
            {
                // From year 1, each yearly cost grows by 1.1 to the power of the year, which
                // matches the F1 value of 10. For install 600 and yearly 300, year 1 gives 1000 +
                // 88 = 1088 and 600 + 330 = 930.
                double rise = t == 0 ? 0 : Math.Pow(1.1, t);
                // Config adds its reinstall cost of 250 at years 3 and 6, grown by 1.1 per year
                // after year 3 (332.75 at year 6); tco adds install / 4 once at year 2, ungrown.
                g += Math.Round(80 * rise, 2) + (t == 3 || t == 6 ? Math.Round(config.TcoBlocks[3].BlockSummary * Math.Pow(1.1, t - 3), 2) : 0);
                v += Math.Round(yearly * rise, 2) + (t == 2 ? tco.TcoBlocks[3].BlockSummary : 0);
                Assert.Equal(g, rows[t].GallaviaCost, 6);
                Assert.Equal(v, rows[t].VRLACost, 6);
            }
            // Cross is the first year in which the cheaper curve differs from year 0, and the
            // break-even is expected between that year and the one before. When the curves never
            // cross, as for 600 and 120, cross is -1 and only a null break-even, read as -1,
            // passes.
            int cross = rows.FindIndex(r => r.GallaviaCost < r.VRLACost != 1000 < install);
            Assert.InRange(breakEven ?? -1, cross - 1, cross);
        }

        /// <summary>
        /// Designation is the cell count x range code and rated capacity, "24 x SBM 100". The
        /// header repeats it when the brand is All and otherwise uses the element designation.
        /// </summary>
        [Theory]
        [InlineData("All")]
        [InlineData("Brand")]
        public void MapTcoConfig_HeaderPerBrand_Standard(string brand)
        {
            RefDataContext refData = Builders.RefData();
            // Only detail S1 matches the range's TcoStandardOperationReference, so the expected
            // standard is IEEE 1188 and not the S0 entry's IEEE 1106.
            refData.LstTcoStandardOperationDetails.AddRange(new[] { Detail("IEEE 1106", 0, 1), Detail("IEEE 1188", 1, 1) });
            Configuration config = TcoConfig(1000, 80);
            config.CellRange.BrandReference = brand;
            if (brand == "All")
                config.TCONominaltemperature = config.TCOExpectedLife = null;

            TcoConfigDataRow row = Assert.Single(Builders.Mapper(refData).MapTcoConfig(null, config, Builders.En));

            Assert.Equal("24 x SBM 100", row.Designation);
            Assert.Equal(brand == "All" ? row.Designation : "24 x E100", row.DesignationHeader);
            Assert.Equal("IEEE 1188", row.StandardReference);
            Assert.Equal(brand == "All", row.IsNull("TCOExpectedLife"));
            Assert.Equal(config.TcoBlocks.Take(5).Select(b => b.BlockSummaryAmount), new[] { row.InstallationCost, row.MaintenanceCost, row.OperationCost, row.ReReInstallCost, row.UnPlanDownCost });
        }

        [Fact]
        public void MapTcoInputValue_OneRowPerOperation()
        {
            Configuration tco = TcoConfig(600, 120);
            tco.TcoBlocks[5].Operations.RemoveAt(1);

            List<TcoInputValueRow> rows = Builders.Mapper(null).MapTcoInputValue(null, TcoConfig(1000, 80), tco).ToList();

            Assert.Equal(new[] { "I1", "F1", "F7" }, rows.Select(r => r.Variable));
            // Rows follow the operations of config, and each cell joins value and unit as "1000
            // %". An empty column yields null, and so does an operation missing from tco, here F7,
            // on the VRLA side.
            Assert.Equal(new[] { "1000 %", null, "600 %", null, "10 %", null }, new[] { rows[0].GallaviaC1, rows[0].GallaviaC2, rows[0].VRLAC1, rows[0].VRLAC3, rows[1].VRLAC1, rows[2].VRLAC1 });
        }

        /// <summary>
        /// The detail's reference is S plus the id, TimePerCell equals the frequency, TimePerString
        /// is 1, the operation order is minus the id, and the descriptions are d or f plus the id.
        /// </summary>
        private static TcoStandardOperationDetail Detail(string standard, int id, int frequency)
        {
            return new TcoStandardOperationDetail { TcoStandardOperationReference = "S" + id, StandardReference = standard, TcoOperationID = id, Frequency = frequency, TimePerCell = frequency, TimePerString = 1, TcoOperation = new TcoOperation { TcoOperationORDER = -id, TcoOperationDescription = "d" + id, TcoOperationDescriptionL2 = "f" + id } };
        }

        [Theory]
        [InlineData(true, "B")]
        [InlineData(false, "SBM")]
        public void MapTcoMaintenanceStandardValue_Merged(bool fr, string bisRange)
        {
            RefDataContext refData = Builders.RefData();
            refData.LstTcoStandardOperationDetails.AddRange(new[] { Detail("IEEE 1188", 2, 3), Detail("IEEE 1106", 3, 4), Detail("IEEE 1188", 1, 6), Detail("IEEE 1106", 1, 12), Detail("IEEE 1106", 4, 0) });
            Configuration config = TcoConfig(0, 0);
            config.TcoConfigBis = new Configuration { CellRange = new CellRange { RangeCode = bisRange } };
            // Expected row text is the operation id, the description in French (f) or English (d)
            // by culture, the two frequencies, then each plus one; null frequencies leave empty
            // slots.
            Func<int, int?, int?, string> line = (id, a, b) => string.Join(" ", id, (fr ? "f" : "d") + id, a, b, a + 1, b + 1);

            TcoMaintenaceValueDataTable table = Builders.Mapper(refData).MapTcoMaintenanceStandardValue(null, config, fr ? Builders.Fr : null);

            // With a shared range code, only the IEEE 1106 operations appear, in both columns (3
            // then 1). Otherwise IEEE 1188 frequencies fill the left and IEEE 1106 the right,
            // merged by operation id, and the zero-frequency operation 4 never appears.
            Assert.Equal(bisRange == "SBM" ? new[] { line(3, 4, 4), line(1, 12, 12) } : new[] { line(2, 3, null), line(1, 6, 12), line(3, null, 4) }, table.Select(r => string.Join(" ", r.ItemArray)));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(50)]
        public void MapServiceModule_PricedRows_Totals(decimal p)
        {
            Func<string, ServiceModuleItem> item = s => new ServiceModuleItem { Label = s };
            ServiceModule sm = new ServiceModule
            {
                HardwareDiscountedPrice = 90, ServicePackageDiscountedPrice = 40, AssessmentPrice = p, AssessmentDiscountedPrice = p * 4, InstallationPrice = p, InstallationDiscount = 1,
                InstallationDiscountedPrice = p * 3, OnsiteSupportPrice = p, OnsiteSupportDiscount = 1, OnsiteSupportDiscountedPrice = p * 2, TrainingPrice = p, TrainingDiscount = 1, TrainingDiscountedPrice = p,
                BMD = item("hw"), LicenseServicePackage = item("sp"), Assessment = item("as"), InstallationService = item("in"), OnSiteSupportService = item("os"), TrainingService = item("tr")
            };
            // With prices of 0 only the hardware and service-package rows are expected; with 50
            // all six appear, typed HARDWARE, SERVICE or ONSITE.
            int count = p > 0 ? 6 : 2;

            ServiceModuleDataTable rows = Builders.Mapper(null).MapServiceModule(new Configuration { ServiceModule = sm, IdenticalSystemsNumber = 3 });

            Assert.Equal(new[] { "HARDWARE hw", "SERVICE sp", "SERVICE as", "ONSITE in", "ONSITE os", "ONSITE tr" }.Take(count), rows.Select(r => r.Type + " " + r.LabelNormal));
            // Total price is the discounted price times IdenticalSystemsNumber 3, for example 90 ×
            // 3 = 270 for hardware; only the first five rows are compared.
            Assert.Equal(new[] { 90, 40, p * 4, p * 3, p * 2 }.Take(count).Select(d => d * 3), rows.Take(5).Select(r => r.TotalPrice));
        }
    }
}

/*
 * Checks that MapperConfiguration turns Project, Preference and system entities into typed
 * data-table rows. It also checks that the two tool classes copy values between entities and
 * tables by member and column name. In the entity-to-table direction, the tests check DBNull for
 * unset values and column types taken from nullable members. In the table-to-entity direction,
 * they check column matching whatever the case, skipped unknown columns, defaults for DBNull in
 * value types, int-to-enum conversion, and that null or row-less input hands back the caller's
 * object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Arcade.Tools;
using Basics.DataMapper.Common;
using Basics.DataMapper.EntitiesToDataSet;
using Basics.Entities;
using BasicsDataAccess.DsProject;
using BasicsDataAccess.DsSecurity;
using Xunit;

namespace BasicsDataMapper.Tests
{
    public class ProjectAndToolsTests
    {
        /// <summary>
        /// Built from a default Preference; xUnit creates a new instance of this class for each
        /// test, so no mapper state carries from one test to another.
        /// </summary>
        private readonly MapperConfiguration _mapper = new MapperConfiguration(new Preference());

        [Fact]
        public void MapProject_GivesUnitsAndCustomerName()
        {
            ProjectDataTable table = _mapper.MapProject(new Project { CustomerName = "Acme" });

            // Only the customer name is set on the Project, yet MapProject still yields one row
            // with the unit columns filled as °C, METER and KILOGRAM.
            Assert.Single(table.Rows);
            ProjectRow row = (ProjectRow)table.Rows[0];
            Assert.Equal("°C", row.TemperatureUnit);
            Assert.Equal("METER", row.MesurementUnit);
            Assert.Equal("KILOGRAM", row.WeightUnit);
            Assert.Equal("Acme", row.ProjectCustomerName);
        }

        [Fact]
        public void MapProject_WithoutCustomerName_LeavesProjectCustomerNameNull()
        {
            // Only the reference is set here, so the typed name property reads null, while the
            // reference is read through the untyped indexer by column name.
            ProjectRow row = (ProjectRow)_mapper.MapProject(new Project { ProjectCustomerReference = "R1" }).Rows[0];

            Assert.Null(row.ProjectCustomerName);
            Assert.Equal("R1", row["ProjectCustomerReference"]);
        }

        [Fact]
        public void MapPreferences_GivesTemperatureUnitDescription()
        {
            PreferencesDataTable table = _mapper.MapPreferences(new Preference { PrefTemperatureUnit = UnitTemperature.Celcius });

            // UnitTemperature.Celcius comes out as the same "°C" text that MapProject writes for
            // its temperature unit.
            Assert.Equal("°C", ((PreferencesRow)table.Rows[0]).PrefTemperatureUnit);
        }

        [Fact]
        public void MapSystem_BothOverloads_CarrySystemId()
        {
            // The SystemData and SystemIEEE overloads are separate methods; both give a one-row
            // table carrying the entity's id, here 7 and 9.
            SystemDataTable plain = _mapper.MapSystem(new SystemData { SystemId = 7 });
            SystemDataTable ieee = _mapper.MapSystem(new SystemIEEE { SystemId = 9 });

            // Assert.Single returns the lone row, so Field<int> can read the id typed.
            Assert.Equal(7, Assert.Single(plain).Field<int>("SystemId"));
            Assert.Equal(9, Assert.Single(ieee).Field<int>("SystemId"));
        }

        [Fact]
        public void EntityToTable_FillsSameNamedColumns_NullGivesDBNull()
        {
            ProjectDataTable table = new ProjectDataTable();

            // The same table is filled three ways in turn: two rows appended from a list (A, B), a
            // third from an empty Project, then that third row overwritten in place from a Project
            // named C, giving A, B, C.
            MappingEntityToDataSetTools.ConvertManyToDataTable(new List<Project> { new Project { CustomerName = "A" }, new Project { CustomerName = "B" } }, ref table);
            MappingEntityToDataSetTools.ConvertOneToDataTable(new Project(), ref table);
            MappingEntityToDataSetTools.ConvertObjectToOneDataRow(table.Rows[2], new Project { CustomerName = "C" });

            Assert.Equal(new object[] { "A", "B", "C" }, new[] { table.Rows[0]["CustomerName"], table.Rows[1]["CustomerName"], table.Rows[2]["CustomerName"] });
            // A null string member lands as DBNull.Value, not null, and the TemperatureUnit
            // column, which none of these calls fill, also holds DBNull.Value.
            Assert.Equal(DBNull.Value, table.Rows[0]["ProjectCustomerReference"]);
            Assert.Equal(DBNull.Value, table.Rows[0]["TemperatureUnit"]);
        }

        [Fact]
        public void ConvertToDataTable_NullableMember_TakesUnderlyingType()
        {
            // The first item is null and the last a default LoadProfile; both still produce rows,
            // giving three in all.
            List<object> items = new List<object> { null, new LoadProfile { HasData = true, LoadProfilePower = 2.5, IEEEUPSID = 4 }, new LoadProfile() };

            DataTable table = MappingEntityToDataSetTools.ConvertToDataTable(items);

            // LoadProfilePower is a nullable member, but the column takes the underlying double,
            // because a DataColumn cannot use Nullable<T> as its type.
            Assert.Equal(typeof(double), table.Columns["LoadProfilePower"].DataType);
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(DBNull.Value, table.Rows[0]["IEEEUPSID"]);
            Assert.Equal(2.5, table.Rows[1]["LoadProfilePower"]);
            Assert.Equal(DBNull.Value, table.Rows[2]["LoadProfilePower"]);
        }

        [Fact]
        public void TableToEntity_MatchesColumnsWhateverTheirCase()
        {
            DataTable table = new DataTable();
            table.Columns.Add("customername", typeof(string));
            table.Columns.Add("ProjectCustomerReference", typeof(string));
            // NoSuchProperty has no matching member on Project; the conversion must skip it
            // without throwing.
            table.Columns.Add("NoSuchProperty", typeof(int));
            table.Rows.Add("A", "R1", 1);
            // DBNull in the reference column of row two must come back as a null string.
            table.Rows.Add("B", DBNull.Value, 2);

            List<Project> many = MappingDataSetToEntitiyTools.ConvertDataTableToMany<DataTable, Project>(table);
            // ConvertDataTableToOne reads the first row, so one.CustomerName is "A".
            Project one = MappingDataSetToEntitiyTools.ConvertDataTableToOne<DataTable, Project>(table);

            Assert.Equal(new[] { "A", "B" }, new[] { many[0].CustomerName, many[1].CustomerName });
            Assert.Equal("R1", many[0].ProjectCustomerReference);
            Assert.Null(many[1].ProjectCustomerReference);
            Assert.Equal("A", one.CustomerName);
        }

        [Fact]
        public void TableToEntity_EmptyOrNullInput_LeavesObjects()
        {
            DataTable empty = new DataTable();
            empty.Columns.Add("CustomerName", typeof(string));
            Project existing = new Project { CustomerName = "Kept" };

            // A null table and a table with columns but no rows both give an empty list.
            Assert.Empty(MappingDataSetToEntitiyTools.ConvertDataTableToMany<DataTable, Project>(null));
            Assert.Empty(MappingDataSetToEntitiyTools.ConvertDataTableToMany<DataTable, Project>(empty));
            // With no row to read, the very object passed in comes back, its CustomerName still
            // "Kept"; the null-row overload behaves the same below.
            Assert.Same(existing, MappingDataSetToEntitiyTools.ConvertDataTableToOne(empty, existing));
            Assert.Equal("Kept", existing.CustomerName);
            Assert.Same(existing, MappingDataSetToEntitiyTools.ConvertDataRowToOne<DataRow, Project>(null, existing));
            Assert.Equal("Kept", existing.CustomerName);
        }

        [Fact]
        public void TableToEntity_DBNullValueType_GivesDefault_IntGivesEnum()
        {
            DataTable table = new DataTable();
            table.Columns.Add("SystemId", typeof(int));
            table.Columns.Add("Type", typeof(int));
            table.Columns.Add("PrefDimensionUnit", typeof(int));
            // Rows.Add with a single value fills only SystemId; the other two columns of row 0
            // take DBNull.
            table.Rows.Add(DBNull.Value);
            table.Rows.Add(5, 2, 1);

            // Row 1 overwrites the preset SystemId of 1 with 5.
            SystemData filled = MappingDataSetToEntitiyTools.ConvertDataRowToOne(table.Rows[1], new SystemData { SystemId = 1 });

            // A DBNull SystemId maps to the int default, 0.
            Assert.Equal(0, MappingDataSetToEntitiyTools.ConvertDataTableToMany<DataTable, SystemData>(table)[0].SystemId);
            Assert.Equal(5, filled.SystemId);
            // The int columns land in enum members: 2 gives PartListRowType.CellBlock3 and 1 gives
            // UnitLength.MM.
            Assert.Equal(PartListRowType.CellBlock3, MappingDataSetToEntitiyTools.ConvertDataRowToOne(table.Rows[1], new PartListRow()).Type);
            Assert.Equal(UnitLength.MM, MappingDataSetToEntitiyTools.ConvertDataRowToOne(table.Rows[1], new Preference()).PrefDimensionUnit);
        }
    }
}

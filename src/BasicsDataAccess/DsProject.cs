/*
 * Declares typed ADO.NET tables that hold project units and customer names, a system id, stand
 * configuration choices, and saved photovoltaic, starting and IEEE UPS configurations with their
 * calculation sections and load profiles. Each table class sets its name and adds its columns in
 * its constructor. Its two overrides make DataTable.NewRow build the matching row subclass, so any
 * row taken from that table can be cast to its row type. Only ProjectRow offers typed properties;
 * rows of every other table here are read and written by column name through the DataRow indexer.
 * No keys, constraints or relations are declared, so rows that share an IEEEUPSID are linked only
 * by equal values.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DsProject
{
    public class ProjectDataTable : TypedTableBase<ProjectRow>
    {
        /// <summary>
        /// Columns get ordinals in the order they are added, so code that reads them by index
        /// depends on this sequence. Each column keeps DataColumn's defaults: nulls allowed and a
        /// DBNull default, so a new row starts with all six values unset.
        /// </summary>
        public ProjectDataTable()
        {
            // DataSet lookups by name and XML read, write and merge match tables on this name, so
            // it has to agree with stored data and with any DataSet that holds the table.
            TableName = "Project";
            Columns.Add("TemperatureUnit", typeof(string));
            // The column name is matched as an exact string by the ProjectRow property and by any
            // stored data, so it stays spelled as written. Changing it in only one place makes the
            // lookup throw ArgumentException at run time.
            Columns.Add("MesurementUnit", typeof(string));
            Columns.Add("WeightUnit", typeof(string));
            Columns.Add("CustomerName", typeof(string));
            Columns.Add("ProjectCustomerName", typeof(string));
            Columns.Add("ProjectCustomerReference", typeof(string));
        }

        /// <summary>
        /// The table uses this type when it creates arrays of its own rows, so it has to name the
        /// same class that NewRowFromBuilder returns.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(ProjectRow);
        }

        /// <summary>
        /// DataTable.NewRow calls this, which is why NewRow on this table yields a ProjectRow. The
        /// builder ties the row to this table and its record storage.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ProjectRow(builder);
        }
    }

    public class ProjectRow : DataRow
    {
        /// <summary>
        /// The constructor is internal, so code outside this assembly gets rows only through the
        /// table's NewRow, which attaches them to the right column set.
        /// </summary>
        internal ProjectRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string TemperatureUnit
        {
            // Field<string> turns DBNull into null, so an unset unit reads as null instead of
            // throwing. The setter stores through the indexer under the same column name, and a
            // name that does not match a column throws ArgumentException.
            get { return this.Field<string>("TemperatureUnit"); }
            set { this["TemperatureUnit"] = value; }
        }

        public string MesurementUnit
        {
            get { return this.Field<string>("MesurementUnit"); }
            set { this["MesurementUnit"] = value; }
        }

        public string WeightUnit
        {
            get { return this.Field<string>("WeightUnit"); }
            set { this["WeightUnit"] = value; }
        }

        /// <summary>
        /// Reads null when the column holds DBNull; IsCustomerNameNull below tests the stored state
        /// directly.
        /// </summary>
        public string CustomerName
        {
            get { return this.Field<string>("CustomerName"); }
            set { this["CustomerName"] = value; }
        }

        public string ProjectCustomerName
        {
            get { return this.Field<string>("ProjectCustomerName"); }
            set { this["ProjectCustomerName"] = value; }
        }

        /// <summary>
        /// Returns true while the column holds DBNull, which includes a new row whose CustomerName
        /// was never assigned.
        /// </summary>
        public bool IsCustomerNameNull()
        {
            return IsNull("CustomerName");
        }
    }

    /// <summary>
    /// Holds one int column. With no typed property, callers use row["SystemId"]. Reading it with
    /// Field&lt;int&gt; before a value is set throws InvalidCastException, while Field&lt;int?&gt;
    /// returns null.
    /// </summary>
    public class SystemDataTable : TypedTableBase<SystemRow>
    {
        public SystemDataTable()
        {
            TableName = "System";
            Columns.Add("SystemId", typeof(int));
        }

        protected override Type GetRowType()
        {
            return typeof(SystemRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SystemRow(builder);
        }
    }

    public class SystemRow : DataRow
    {
        internal SystemRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Three string columns are read by name. Unset values come back as DBNull from the indexer, or
    /// as null through Field&lt;string&gt;.
    /// </summary>
    public class StandConfigurationDataTable : TypedTableBase<StandConfigurationRow>
    {
        public StandConfigurationDataTable()
        {
            TableName = "StandConfiguration";
            Columns.Add("CellContainerMaterial", typeof(string));
            Columns.Add("ElectrolyteVariant", typeof(string));
            Columns.Add("VentType", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(StandConfigurationRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new StandConfigurationRow(builder);
        }
    }

    public class StandConfigurationRow : DataRow
    {
        internal StandConfigurationRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Eighteen columns: fifteen doubles and three strings. The double columns start as DBNull, so
    /// a read with Field&lt;double&gt; on a row that was not filled throws, while
    /// Field&lt;double?&gt; yields null.
    /// </summary>
    public class SavedPhotovoltaicConfigurationDataTable : TypedTableBase<SavedPhotovoltaicConfigurationRow>
    {
        public SavedPhotovoltaicConfigurationDataTable()
        {
            TableName = "SavedPhotovoltaicConfiguration";
            // This name and the other shortened names below, such as
            // TypicalMonthTimeChargingFullyD, are matched exactly by any code or stored data that
            // reads them, so they stay as written.
            Columns.Add("PhotovoltaicNominalVoltageValu", typeof(double));
            Columns.Add("BackUpTimeReference", typeof(string));
            Columns.Add("LoadExtensionInFuture", typeof(double));
            Columns.Add("PhotovoltaicAgingFactor", typeof(double));
            Columns.Add("PhotovoltaicDesignFactor", typeof(double));
            Columns.Add("DailyEnergyNeeded", typeof(double));
            Columns.Add("MinimumLoadVoltage", typeof(double));
            Columns.Add("MaximumLoadVoltage", typeof(double));
            Columns.Add("CriticalMonthDailyDuration", typeof(double));
            Columns.Add("TypicalMonthDailyDuration", typeof(double));
            Columns.Add("CriticalMonthTimeChargingFully", typeof(double));
            Columns.Add("TypicalMonthTimeChargingFullyD", typeof(double));
            Columns.Add("CriticalMonthBatteryRechargeEfficiency", typeof(double));
            Columns.Add("TypicalMonthBatteryRechargeEfficiency", typeof(double));
            Columns.Add("TemperatureValue", typeof(double));
            // This name is distinct from TemperatureValue above, so each is read and written
            // separately.
            Columns.Add("Tem_TemperatureValue", typeof(double));
            Columns.Add("CellChargeVoltInfo", typeof(string));
            Columns.Add("PhotoVoltaicReference", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(SavedPhotovoltaicConfigurationRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SavedPhotovoltaicConfigurationRow(builder);
        }
    }

    public class SavedPhotovoltaicConfigurationRow : DataRow
    {
        internal SavedPhotovoltaicConfigurationRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Twenty-eight columns of int, string, bool and double. Every value is reached by name, and
    /// each read has to use the column's own CLR type.
    /// </summary>
    public class SavedStartingConfigurationDataTable : TypedTableBase<SavedStartingConfigurationRow>
    {
        public SavedStartingConfigurationDataTable()
        {
            TableName = "SavedStartingConfiguration";
            Columns.Add("RowNumber", typeof(int));
            Columns.Add("CellNumber", typeof(int));
            Columns.Add("StartingBatteryChargeMethod", typeof(int));
            Columns.Add("MotorTypeReference", typeof(string));
            // Spelled as written, like EngineDisplacementUnitReferencWith further down; a lookup
            // under any other spelling throws ArgumentException.
            Columns.Add("EngineDisplacementUnitReferenc", typeof(string));
            Columns.Add("OilTypeReference", typeof(string));
            Columns.Add("SizingStandardReferenceWith", typeof(string));
            Columns.Add("StartingModelReferenceWith", typeof(string));
            Columns.Add("StartingManufacturerReferenceWith", typeof(string));
            Columns.Add("MotorTypeReferenceWith", typeof(string));
            Columns.Add("NumberWith", typeof(string));
            Columns.Add("OilTypeReferenceWith", typeof(string));
            Columns.Add("EngineDisplacementUnitReferencWith", typeof(string));
            Columns.Add("StartingReference", typeof(string));
            // Bool columns start as DBNull, not false, so Field<bool> throws on an unset row. Use
            // Field<bool?> when the value may be missing.
            Columns.Add("WithSpecificCable", typeof(bool));
            Columns.Add("WithTwoMetersCable", typeof(bool));
            Columns.Add("TotalCranckingTime", typeof(double));
            Columns.Add("ContinuousLoadBeforeStarting", typeof(double));
            Columns.Add("BaseCrackingCurrent", typeof(double));
            Columns.Add("EngineDisplacement", typeof(double));
            Columns.Add("StartingBatteryTemperature", typeof(double));
            Columns.Add("StarterMotorEfficiency", typeof(double));
            Columns.Add("BatteryStateOfCharge", typeof(double));
            Columns.Add("MinimumCellVoltage", typeof(double));
            Columns.Add("StarterMotorVoltageValue", typeof(double));
            Columns.Add("StartingOilTemperature", typeof(double));
            Columns.Add("CableLength", typeof(double));
            Columns.Add("CableArea", typeof(double));
        }

        protected override Type GetRowType()
        {
            return typeof(SavedStartingConfigurationRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SavedStartingConfigurationRow(builder);
        }
    }

    public class SavedStartingConfigurationRow : DataRow
    {
        internal SavedStartingConfigurationRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Twenty-six columns. IEEEUPSID is the value that IEEEUPSCalculation, SavedLoadProfile and
    /// ChartLoadProfile rows repeat, but no primary key is set, so duplicate ids are accepted.
    /// </summary>
    public class SavedIEEEUPSConfigurationDataTable : TypedTableBase<SavedIEEEUPSConfigurationRow>
    {
        public SavedIEEEUPSConfigurationDataTable()
        {
            TableName = "SavedIEEEUPSConfiguration";
            Columns.Add("IEEEUPSID", typeof(int));
            Columns.Add("SystemID", typeof(int));
            Columns.Add("IEEEUPSReference", typeof(string));
            Columns.Add("IEEEUPSDesignation", typeof(string));
            Columns.Add("DischargeTypeReference", typeof(string));
            Columns.Add("ChargeMethodReference", typeof(string));
            Columns.Add("NominalSystemVoltage", typeof(double));
            Columns.Add("MinimumSystemVoltagePc", typeof(double));
            Columns.Add("MaximumSystemVoltagePc", typeof(double));
            Columns.Add("StateOfChargeRate", typeof(double));
            Columns.Add("MinimumSystemVoltage", typeof(double));
            Columns.Add("MaximumSystemVoltage", typeof(double));
            Columns.Add("InputByCellVoltage", typeof(bool));
            Columns.Add("CellsNumberForCellVoltage", typeof(int));
            Columns.Add("EndVoltagePerCell", typeof(double));
            Columns.Add("NominalTemperature", typeof(double));
            Columns.Add("MinimalTemperature", typeof(double));
            Columns.Add("MaximalTemperature", typeof(double));
            // DesignMargin and AgingFactor are decimal while the other numeric columns are double.
            // Field<T> unboxes directly, so Field<double>("AgingFactor") throws
            // InvalidCastException and a read needs Field<decimal>.
            Columns.Add("DesignMargin", typeof(decimal));
            Columns.Add("AgingFactor", typeof(decimal));
            Columns.Add("Automatic", typeof(bool));
            Columns.Add("DodDearatingFactor", typeof(double));
            Columns.Add("InverterEfficiency", typeof(double));
            Columns.Add("DCDCConverterEfficiency", typeof(double));
            Columns.Add("TemperatureCompensation", typeof(bool));
            Columns.Add("DischargeRandom", typeof(bool));
        }

        protected override Type GetRowType()
        {
            return typeof(SavedIEEEUPSConfigurationRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SavedIEEEUPSConfigurationRow(builder);
        }
    }

    public class SavedIEEEUPSConfigurationRow : DataRow
    {
        internal SavedIEEEUPSConfigurationRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Each row stores one text section for an IEEEUPSID under a SectionNumber. Rows keep insertion
    /// order, so reading sections in number order takes an explicit sort, for example Select with a
    /// "SectionNumber" sort string.
    /// </summary>
    public class IEEEUPSCalculationDataTable : TypedTableBase<IEEEUPSCalculationRow>
    {
        public IEEEUPSCalculationDataTable()
        {
            TableName = "IEEEUPSCalculation";
            Columns.Add("IEEEUPSID", typeof(int));
            Columns.Add("SectionNumber", typeof(int));
            Columns.Add("IEEEUPSCalcSection", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(IEEEUPSCalculationRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new IEEEUPSCalculationRow(builder);
        }
    }

    public class IEEEUPSCalculationRow : DataRow
    {
        internal IEEEUPSCalculationRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Same four columns as ChartLoadProfileDataTable, but a separate row type. A row from one
    /// cannot be added to the other's Rows, since that throws ArgumentException, so copying goes
    /// through ImportRow or column by column.
    /// </summary>
    public class SavedLoadProfileDataTable : TypedTableBase<SavedLoadProfileRow>
    {
        public SavedLoadProfileDataTable()
        {
            TableName = "SavedLoadProfile";
            Columns.Add("HasData", typeof(bool));
            Columns.Add("LoadProfilePower", typeof(double));
            Columns.Add("LoadProfileCurrent", typeof(double));
            Columns.Add("IEEEUPSID", typeof(int));
        }

        protected override Type GetRowType()
        {
            return typeof(SavedLoadProfileRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SavedLoadProfileRow(builder);
        }
    }

    public class SavedLoadProfileRow : DataRow
    {
        internal SavedLoadProfileRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Schema matches SavedLoadProfileDataTable column for column. A column change made in one of
    /// them is not carried to the other.
    /// </summary>
    public class ChartLoadProfileDataTable : TypedTableBase<ChartLoadProfileRow>
    {
        public ChartLoadProfileDataTable()
        {
            TableName = "ChartLoadProfile";
            Columns.Add("HasData", typeof(bool));
            Columns.Add("LoadProfilePower", typeof(double));
            Columns.Add("LoadProfileCurrent", typeof(double));
            Columns.Add("IEEEUPSID", typeof(int));
        }

        protected override Type GetRowType()
        {
            return typeof(ChartLoadProfileRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ChartLoadProfileRow(builder);
        }
    }

    public class ChartLoadProfileRow : DataRow
    {
        internal ChartLoadProfileRow(DataRowBuilder builder) : base(builder)
        {
        }
    }
}

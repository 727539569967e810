/*
 * Declares typed tables for a cell data-sheet report: cell descriptions, cell blocks with lengths,
 * a cell-to-page index, and four Kt factor tables that share one six-column schema. Tables create
 * their typed rows through the NewRowFromBuilder override. CellBlock and DatasheetPaging also
 * offer typed create and add helpers and typed row properties, so report code can build those rows
 * in two steps: create a detached row, fill it, then add it. The other tables are filled and read
 * by column name.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DsReportCellDataSheet
{
    /// <summary>
    /// RatedCapacity is double while RatedCapacitySun is decimal, so reads must use
    /// Field&lt;double&gt; and Field&lt;decimal&gt; to match. The wrong one throws
    /// InvalidCastException.
    /// </summary>
    public class CellDataDataTable : TypedTableBase<CellDataRow>
    {
        public CellDataDataTable()
        {
            TableName = "CellData";
            Columns.Add("EquippedElementDesignation", typeof(string));
            Columns.Add("TypeModule", typeof(string));
            Columns.Add("RangePartNumber", typeof(string));
            Columns.Add("IsFloating", typeof(bool));
            Columns.Add("RatedCapacity", typeof(double));
            Columns.Add("RatedCapacitySun", typeof(decimal));
        }

        protected override Type GetRowType()
        {
            return typeof(CellDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new CellDataRow(builder);
        }
    }

    public class CellDataRow : DataRow
    {
        internal CellDataRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    public class CellBlockDataTable : TypedTableBase<CellBlockRow>
    {
        public CellBlockDataTable()
        {
            TableName = "CellBlock";
            Columns.Add("Designation", typeof(string));
            Columns.Add("Length", typeof(decimal));
        }

        /// <summary>
        /// NewRow goes through NewRowFromBuilder, so the cast always succeeds. The returned row has
        /// this table's columns but stays detached until AddCellBlockRow, which means it is not yet
        /// in Rows.
        /// </summary>
        public CellBlockRow NewCellBlockRow()
        {
            return (CellBlockRow)NewRow();
        }

        public void AddCellBlockRow(CellBlockRow row)
        {
            // Rows.Add throws ArgumentException when the row already belongs to this or another
            // table, so each created row can be added only once.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(CellBlockRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new CellBlockRow(builder);
        }
    }

    public class CellBlockRow : DataRow
    {
        internal CellBlockRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string Designation
        {
            get { return this.Field<string>("Designation"); }
            set { this["Designation"] = value; }
        }

        public decimal Length
        {
            // Field<decimal> throws InvalidCastException while Length is DBNull, so a row has to
            // have Length set before it is read.
            get { return this.Field<decimal>("Length"); }
            set { this["Length"] = value; }
        }
    }

    public class DatasheetPagingDataTable : TypedTableBase<DatasheetPagingRow>
    {
        public DatasheetPagingDataTable()
        {
            TableName = "DatasheetPaging";
            Columns.Add("ID", typeof(int));
            Columns.Add("Cell", typeof(string));
            Columns.Add("Page", typeof(int));
        }

        /// <summary>
        /// Gives a detached DatasheetPagingRow. Set ID and Page before reading them, because their
        /// int getters throw on DBNull.
        /// </summary>
        public DatasheetPagingRow NewDatasheetPagingRow()
        {
            return (DatasheetPagingRow)NewRow();
        }

        public void AddDatasheetPagingRow(DatasheetPagingRow row)
        {
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(DatasheetPagingRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new DatasheetPagingRow(builder);
        }
    }

    public class DatasheetPagingRow : DataRow
    {
        internal DatasheetPagingRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int ID
        {
            // Field<int> cannot represent DBNull, so reading ID or Page on a row where they were
            // never set throws InvalidCastException. Cell returns null instead.
            get { return this.Field<int>("ID"); }
            set { this["ID"] = value; }
        }

        public string Cell
        {
            get { return this.Field<string>("Cell"); }
            set { this["Cell"] = value; }
        }

        public int Page
        {
            get { return this.Field<int>("Page"); }
            set { this["Page"] = value; }
        }
    }

    /// <summary>
    /// PerformanceData, PerformanceCPData, KtFactorData and KtFactorCPData declare the same six
    /// columns in the same order. Kt and KtWithoutFloating are decimal, KtFactorEndVoltage is
    /// double and KtFactorTime is int, and each read has to use that type.
    /// </summary>
    public class PerformanceDataDataTable : TypedTableBase<PerformanceDataRow>
    {
        public PerformanceDataDataTable()
        {
            TableName = "PerformanceData";
            Columns.Add("KtFactorEndVoltage", typeof(double));
            Columns.Add("KtFactorTime", typeof(int));
            Columns.Add("TypeModuleReference", typeof(string));
            Columns.Add("Type", typeof(string));
            Columns.Add("Kt", typeof(decimal));
            Columns.Add("KtWithoutFloating", typeof(decimal));
        }

        protected override Type GetRowType()
        {
            return typeof(PerformanceDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new PerformanceDataRow(builder);
        }
    }

    public class PerformanceDataRow : DataRow
    {
        internal PerformanceDataRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    public class PerformanceCPDataDataTable : TypedTableBase<PerformanceCPDataRow>
    {
        public PerformanceCPDataDataTable()
        {
            TableName = "PerformanceCPData";
            Columns.Add("KtFactorEndVoltage", typeof(double));
            Columns.Add("KtFactorTime", typeof(int));
            Columns.Add("TypeModuleReference", typeof(string));
            Columns.Add("Type", typeof(string));
            Columns.Add("Kt", typeof(decimal));
            Columns.Add("KtWithoutFloating", typeof(decimal));
        }

        protected override Type GetRowType()
        {
            return typeof(PerformanceCPDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new PerformanceCPDataRow(builder);
        }
    }

    public class PerformanceCPDataRow : DataRow
    {
        internal PerformanceCPDataRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Same schema as PerformanceDataDataTable but its own row class, so rows move between these
    /// tables only through ImportRow or a column-by-column copy.
    /// </summary>
    public class KtFactorDataDataTable : TypedTableBase<KtFactorDataRow>
    {
        public KtFactorDataDataTable()
        {
            TableName = "KtFactorData";
            Columns.Add("KtFactorEndVoltage", typeof(double));
            Columns.Add("KtFactorTime", typeof(int));
            Columns.Add("TypeModuleReference", typeof(string));
            Columns.Add("Type", typeof(string));
            Columns.Add("Kt", typeof(decimal));
            Columns.Add("KtWithoutFloating", typeof(decimal));
        }

        protected override Type GetRowType()
        {
            return typeof(KtFactorDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new KtFactorDataRow(builder);
        }
    }

    public class KtFactorDataRow : DataRow
    {
        internal KtFactorDataRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    public class KtFactorCPDataDataTable : TypedTableBase<KtFactorCPDataRow>
    {
        public KtFactorCPDataDataTable()
        {
            TableName = "KtFactorCPData";
            Columns.Add("KtFactorEndVoltage", typeof(double));
            Columns.Add("KtFactorTime", typeof(int));
            Columns.Add("TypeModuleReference", typeof(string));
            Columns.Add("Type", typeof(string));
            Columns.Add("Kt", typeof(decimal));
            Columns.Add("KtWithoutFloating", typeof(decimal));
        }

        protected override Type GetRowType()
        {
            return typeof(KtFactorCPDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new KtFactorCPDataRow(builder);
        }
    }

    public class KtFactorCPDataRow : DataRow
    {
        internal KtFactorCPDataRow(DataRowBuilder builder) : base(builder)
        {
        }
    }
}

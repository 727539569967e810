/*
 * Typed ADO.NET tables for performance and charge-curve data, built the same way throughout. Each
 * constructor adds named, typed columns, and the overrides make the table create its own row
 * subclass, so that NewRow can be cast. Properties read through Field<T> and write by column name.
 * Unset value-type columns throw InvalidCastException when read.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DsCurve
{
    public class PerformanceDataTable : TypedTableBase<PerformanceRow>
    {
        public PerformanceDataTable()
        {
            TableName = "Performance";
            Columns.Add("RangeOrder", typeof(int));
            Columns.Add("KtFactorTime", typeof(int));
            Columns.Add("UserID", typeof(int));
            Columns.Add("Time", typeof(int));
            Columns.Add("CellRange", typeof(string));
            Columns.Add("TimeWithUnit", typeof(string));
            Columns.Add("KtFactorEndVoltage", typeof(double));
            Columns.Add("RatedCapacity", typeof(double));
            Columns.Add("Kt", typeof(double));
            Columns.Add("Performance", typeof(double));
            // The char column holds a single character. Assigning a longer string through the
            // indexer fails conversion.
            Columns.Add("TimeUnit", typeof(char));
            // DateTime column. Its getter throws when unset, the same as the numeric columns.
            Columns.Add("KtFactorFormatdate", typeof(DateTime));
        }

        public PerformanceRow NewPerformanceRow()
        {
            // The row is detached until AddPerformanceRow appends it.
            return (PerformanceRow)NewRow();
        }

        public void AddPerformanceRow(PerformanceRow row)
        {
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(PerformanceRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new PerformanceRow(builder);
        }
    }

    public class PerformanceRow : DataRow
    {
        internal PerformanceRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int RangeOrder
        {
            // Throws InvalidCastException on DBNull. Int columns have no implicit default of 0.
            get { return this.Field<int>("RangeOrder"); }
            set { this["RangeOrder"] = value; }
        }

        public int KtFactorTime
        {
            get { return this.Field<int>("KtFactorTime"); }
            set { this["KtFactorTime"] = value; }
        }

        public int UserID
        {
            get { return this.Field<int>("UserID"); }
            set { this["UserID"] = value; }
        }

        public int Time
        {
            get { return this.Field<int>("Time"); }
            set { this["Time"] = value; }
        }

        public string CellRange
        {
            get { return this.Field<string>("CellRange"); }
            set { this["CellRange"] = value; }
        }

        public string TimeWithUnit
        {
            // Text value, returned as null when unset.
            get { return this.Field<string>("TimeWithUnit"); }
            set { this["TimeWithUnit"] = value; }
        }

        public double KtFactorEndVoltage
        {
            get { return this.Field<double>("KtFactorEndVoltage"); }
            set { this["KtFactorEndVoltage"] = value; }
        }

        public double RatedCapacity
        {
            get { return this.Field<double>("RatedCapacity"); }
            set { this["RatedCapacity"] = value; }
        }

        public double Kt
        {
            get { return this.Field<double>("Kt"); }
            set { this["Kt"] = value; }
        }

        public double Performance
        {
            get { return this.Field<double>("Performance"); }
            set { this["Performance"] = value; }
        }

        public char TimeUnit
        {
            // Field<char> unboxes the stored char and throws if the column is DBNull.
            get { return this.Field<char>("TimeUnit"); }
            set { this["TimeUnit"] = value; }
        }

        public DateTime KtFactorFormatdate
        {
            get { return this.Field<DateTime>("KtFactorFormatdate"); }
            set { this["KtFactorFormatdate"] = value; }
        }
    }

    /// <summary>
    /// Four decimal columns, each exposed as a decimal property on ChargeCurveRow.
    /// </summary>
    public class ChargeCurveDataTable : TypedTableBase<ChargeCurveRow>
    {
        public ChargeCurveDataTable()
        {
            TableName = "ChargeCurve";
            Columns.Add("Charge", typeof(decimal));
            Columns.Add("ChargePercentage", typeof(decimal));
            Columns.Add("ChargeDifference", typeof(decimal));
            Columns.Add("Time", typeof(decimal));
        }

        public ChargeCurveRow NewChargeCurveRow()
        {
            // The cast relies on NewRowFromBuilder returning a ChargeCurveRow.
            return (ChargeCurveRow)NewRow();
        }

        public void AddChargeCurveRow(ChargeCurveRow row)
        {
            // Throws if the row is already in a table.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(ChargeCurveRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ChargeCurveRow(builder);
        }
    }

    public class ChargeCurveRow : DataRow
    {
        internal ChargeCurveRow(DataRowBuilder builder) : base(builder)
        {
        }

        public decimal Charge
        {
            // Throws when unset. Read it as decimal, because Field<double> on this column would
            // throw.
            get { return this.Field<decimal>("Charge"); }
            set { this["Charge"] = value; }
        }

        public decimal ChargePercentage
        {
            get { return this.Field<decimal>("ChargePercentage"); }
            set { this["ChargePercentage"] = value; }
        }

        public decimal ChargeDifference
        {
            get { return this.Field<decimal>("ChargeDifference"); }
            set { this["ChargeDifference"] = value; }
        }

        public decimal Time
        {
            get { return this.Field<decimal>("Time"); }
            set { this["Time"] = value; }
        }
    }
}

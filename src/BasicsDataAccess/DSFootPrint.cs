/*
 * Strongly typed ADO.NET tables, each made of a TypedTableBase subclass paired with a DataRow
 * subclass. Each table constructor builds its schema by adding named, typed columns. The
 * GetRowType and NewRowFromBuilder overrides make the table produce its own row class, which is
 * what lets NewRow be cast to that class. Row properties read through Field<T> and write through
 * the string indexer, so their column names must match the constructor exactly. A fresh row holds
 * DBNull in every column until it is set: value-type getters then throw InvalidCastException, and
 * string getters return null.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DSFootPrint
{
    /// <summary>
    /// There are no typed new or add helpers here. Create rows with the inherited NewRow, which
    /// yields a FootPrintRow because of the override below, and append them with Rows.Add.
    /// </summary>
    public class FootPrintDataTable : TypedTableBase<FootPrintRow>
    {
        /// <summary>
        /// The order of these Add calls fixes the column order, and with it the order of ItemArray:
        /// L0, T0, T1, NominalTemperature, ExpectedLife. L0, T0 and T1 are decimal and have no
        /// property on FootPrintRow, so they are reached only as row["L0"] and so on.
        /// </summary>
        public FootPrintDataTable()
        {
            TableName = "FootPrint";
            Columns.Add("L0", typeof(decimal));
            Columns.Add("T0", typeof(decimal));
            Columns.Add("T1", typeof(decimal));
            Columns.Add("NominalTemperature", typeof(double));
            Columns.Add("ExpectedLife", typeof(double));
        }

        /// <summary>
        /// The DataTable uses this type when it creates row arrays, so arrays returned for this
        /// table have FootPrintRow elements instead of plain DataRow.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(FootPrintRow);
        }

        /// <summary>
        /// This factory runs for every row the table creates, whether through NewRow or while
        /// loading data, so every row in the table is a FootPrintRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new FootPrintRow(builder);
        }
    }

    public class FootPrintRow : DataRow
    {
        /// <summary>
        /// The constructor is internal, so code outside this assembly can get a row only through
        /// the table's NewRow.
        /// </summary>
        internal FootPrintRow(DataRowBuilder builder) : base(builder)
        {
        }

        public double NominalTemperature
        {
            // Field<double> unboxes the stored value. On DBNull it throws InvalidCastException, so
            // set the value before reading it, or check IsNull("NominalTemperature").
            get { return this.Field<double>("NominalTemperature"); }
            set { this["NominalTemperature"] = value; }
        }

        public double ExpectedLife
        {
            // Same read rule as NominalTemperature: it throws on an unset value and never returns
            // a default.
            get { return this.Field<double>("ExpectedLife"); }
            set { this["ExpectedLife"] = value; }
        }
    }

    /// <summary>
    /// Table of three double columns. Each row holds a Temperature together with GallaviaLest and
    /// VRLALest values.
    /// </summary>
    public class FootPrintCurveDataTable : TypedTableBase<FootPrintCurveRow>
    {
        public FootPrintCurveDataTable()
        {
            TableName = "FootPrintCurve";
            Columns.Add("GallaviaLest", typeof(double));
            Columns.Add("Temperature", typeof(double));
            Columns.Add("VRLALest", typeof(double));
        }

        /// <summary>
        /// Returns a detached row that has this schema but is not yet in Rows. The cast succeeds
        /// only because NewRowFromBuilder builds a FootPrintCurveRow.
        /// </summary>
        public FootPrintCurveRow NewFootPrintCurveRow()
        {
            return (FootPrintCurveRow)NewRow();
        }

        /// <summary>
        /// Rows.Add throws ArgumentException if the row already belongs to this or another table.
        /// After a successful add the row's RowState is Added.
        /// </summary>
        public void AddFootPrintCurveRow(FootPrintCurveRow row)
        {
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(FootPrintCurveRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // Ensures that rows loaded or created here are FootPrintCurveRow, so the cast in
            // NewFootPrintCurveRow and enumeration as FootPrintCurveRow both hold.
            return new FootPrintCurveRow(builder);
        }
    }

    public class FootPrintCurveRow : DataRow
    {
        internal FootPrintCurveRow(DataRowBuilder builder) : base(builder)
        {
        }

        public double GallaviaLest
        {
            // Throws InvalidCastException if the column still holds DBNull.
            get { return this.Field<double>("GallaviaLest"); }
            set { this["GallaviaLest"] = value; }
        }

        public double Temperature
        {
            // The setter stores a double in a double column, so no conversion is involved.
            get { return this.Field<double>("Temperature"); }
            set { this["Temperature"] = value; }
        }

        public double VRLALest
        {
            get { return this.Field<double>("VRLALest"); }
            set { this["VRLALest"] = value; }
        }
    }

    /// <summary>
    /// Rows carry three text columns and two double cost columns. String columns read back as null
    /// when unset, while the cost columns throw.
    /// </summary>
    public class TcoCumulativeCurveDataTable : TypedTableBase<TcoCumulativeCurveRow>
    {
        public TcoCumulativeCurveDataTable()
        {
            // The table name is what DataSet serialization and relations use to identify this
            // table.
            TableName = "TcoCumulativeCurve";
            Columns.Add("TcoKey", typeof(string));
            Columns.Add("Designation", typeof(string));
            Columns.Add("Currency", typeof(string));
            Columns.Add("GallaviaCost", typeof(double));
            Columns.Add("VRLACost", typeof(double));
        }

        /// <summary>
        /// Detached until passed to AddTcoCumulativeCurveRow. Its columns start as DBNull.
        /// </summary>
        public TcoCumulativeCurveRow NewTcoCumulativeCurveRow()
        {
            return (TcoCumulativeCurveRow)NewRow();
        }

        /// <summary>
        /// Appending marks the row Added. Adding the same row twice throws.
        /// </summary>
        public void AddTcoCumulativeCurveRow(TcoCumulativeCurveRow row)
        {
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(TcoCumulativeCurveRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TcoCumulativeCurveRow(builder);
        }
    }

    public class TcoCumulativeCurveRow : DataRow
    {
        internal TcoCumulativeCurveRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string TcoKey
        {
            // String is a reference type, so Field<string> returns null on DBNull instead of
            // throwing.
            get { return this.Field<string>("TcoKey"); }
            set { this["TcoKey"] = value; }
        }

        public string Designation
        {
            get { return this.Field<string>("Designation"); }
            set { this["Designation"] = value; }
        }

        public string Currency
        {
            get { return this.Field<string>("Currency"); }
            set { this["Currency"] = value; }
        }

        public double GallaviaCost
        {
            // Unlike the string properties, this throws InvalidCastException when the value is
            // unset.
            get { return this.Field<double>("GallaviaCost"); }
            set { this["GallaviaCost"] = value; }
        }

        public double VRLACost
        {
            get { return this.Field<double>("VRLACost"); }
            set { this["VRLACost"] = value; }
        }
    }

    /// <summary>
    /// A wide table of 34 columns: 2 int, 2 bool, 8 string and 22 double, each with a matching
    /// typed property on TcoConfigDataRow.
    /// </summary>
    public class TcoConfigDataDataTable : TypedTableBase<TcoConfigDataRow>
    {
        /// <summary>
        /// Column order follows this sequence, so ItemArray positions are int, then bool, then
        /// string, then double values in the order written here.
        /// </summary>
        public TcoConfigDataDataTable()
        {
            TableName = "TcoConfigData";
            Columns.Add("TcoId", typeof(int));
            Columns.Add("NbCells", typeof(int));
            // These bool columns are stored independently of ReReInstallCost and UnPlanDownCost;
            // nothing in this table links a flag to its cost.
            Columns.Add("ReReInstallCostVisible", typeof(bool));
            Columns.Add("UnPlanDownCostVisible", typeof(bool));
            Columns.Add("Designation", typeof(string));
            Columns.Add("DesignationHeader", typeof(string));
            Columns.Add("CellRangeName", typeof(string));
            Columns.Add("RangeCode", typeof(string));
            // Stored as a string, so any numeric use needs parsing by the caller.
            Columns.Add("NbString", typeof(string));
            Columns.Add("YearUnit", typeof(string));
            Columns.Add("CurrencyUnit", typeof(string));
            Columns.Add("StandardReference", typeof(string));
            Columns.Add("NominalTemperature", typeof(double));
            Columns.Add("ExpectedLife", typeof(double));
            Columns.Add("RatedCapacity", typeof(double));
            // These are double here, while FootPrintDataTable defines columns with the same names
            // as decimal. A value moved between the two tables must be converted, because unboxing
            // a decimal as double throws.
            Columns.Add("L0", typeof(double));
            Columns.Add("T0", typeof(double));
            Columns.Add("T1", typeof(double));
            Columns.Add("EnvironCO2Constant", typeof(double));
            Columns.Add("EnvironCO2Usephase", typeof(double));
            Columns.Add("CellsNumberConstant", typeof(double));
            Columns.Add("TCOBatteryVoltage", typeof(double));
            Columns.Add("TCOBatteryPower", typeof(double));
            Columns.Add("TCONominaltemperature", typeof(double));
            Columns.Add("TCOExpectedLife", typeof(double));
            Columns.Add("TCOCalculatedLife", typeof(double));
            Columns.Add("TCOToppingInterval", typeof(double));
            Columns.Add("InstallationCost", typeof(double));
            Columns.Add("MaintenanceCost", typeof(double));
            Columns.Add("OperationCost", typeof(double));
            Columns.Add("ReReInstallCost", typeof(double));
            Columns.Add("UnPlanDownCost", typeof(double));
            // These are plain stored columns with no Expression. They change only when assigned
            // and are not recomputed from the cost columns.
            Columns.Add("SummaryCumulative", typeof(double));
            Columns.Add("SummaryAverage", typeof(double));
        }

        public TcoConfigDataRow NewTcoConfigDataRow()
        {
            // The cast relies on NewRowFromBuilder. The row is outside Rows until
            // AddTcoConfigDataRow is called.
            return (TcoConfigDataRow)NewRow();
        }

        public void AddTcoConfigDataRow(TcoConfigDataRow row)
        {
            // Throws if the row is already attached to a table.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(TcoConfigDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TcoConfigDataRow(builder);
        }
    }

    public class TcoConfigDataRow : DataRow
    {
        internal TcoConfigDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int TcoId
        {
            // Both int columns throw InvalidCastException on DBNull, so a row must have TcoId set
            // before it is read.
            get { return this.Field<int>("TcoId"); }
            set { this["TcoId"] = value; }
        }

        public int NbCells
        {
            get { return this.Field<int>("NbCells"); }
            set { this["NbCells"] = value; }
        }

        public bool ReReInstallCostVisible
        {
            // Field<bool> also throws on DBNull. An unset flag does not read as false.
            get { return this.Field<bool>("ReReInstallCostVisible"); }
            set { this["ReReInstallCostVisible"] = value; }
        }

        public bool UnPlanDownCostVisible
        {
            get { return this.Field<bool>("UnPlanDownCostVisible"); }
            set { this["UnPlanDownCostVisible"] = value; }
        }

        public string Designation
        {
            get { return this.Field<string>("Designation"); }
            set { this["Designation"] = value; }
        }

        public string DesignationHeader
        {
            get { return this.Field<string>("DesignationHeader"); }
            set { this["DesignationHeader"] = value; }
        }

        public string CellRangeName
        {
            get { return this.Field<string>("CellRangeName"); }
            set { this["CellRangeName"] = value; }
        }

        public string RangeCode
        {
            get { return this.Field<string>("RangeCode"); }
            set { this["RangeCode"] = value; }
        }

        public string NbString
        {
            // Returns the raw string, or null when unset.
            get { return this.Field<string>("NbString"); }
            set { this["NbString"] = value; }
        }

        public string YearUnit
        {
            get { return this.Field<string>("YearUnit"); }
            set { this["YearUnit"] = value; }
        }

        public string CurrencyUnit
        {
            get { return this.Field<string>("CurrencyUnit"); }
            set { this["CurrencyUnit"] = value; }
        }

        public string StandardReference
        {
            get { return this.Field<string>("StandardReference"); }
            set { this["StandardReference"] = value; }
        }

        public double NominalTemperature
        {
            get { return this.Field<double>("NominalTemperature"); }
            set { this["NominalTemperature"] = value; }
        }

        public double ExpectedLife
        {
            get { return this.Field<double>("ExpectedLife"); }
            set { this["ExpectedLife"] = value; }
        }

        public double RatedCapacity
        {
            get { return this.Field<double>("RatedCapacity"); }
            set { this["RatedCapacity"] = value; }
        }

        public double L0
        {
            // Reads a double. Reading the same name from a FootPrintDataTable row needs
            // Field<decimal> instead.
            get { return this.Field<double>("L0"); }
            set { this["L0"] = value; }
        }

        public double T0
        {
            get { return this.Field<double>("T0"); }
            set { this["T0"] = value; }
        }

        public double T1
        {
            get { return this.Field<double>("T1"); }
            set { this["T1"] = value; }
        }

        public double EnvironCO2Constant
        {
            get { return this.Field<double>("EnvironCO2Constant"); }
            set { this["EnvironCO2Constant"] = value; }
        }

        public double EnvironCO2Usephase
        {
            get { return this.Field<double>("EnvironCO2Usephase"); }
            set { this["EnvironCO2Usephase"] = value; }
        }

        public double CellsNumberConstant
        {
            get { return this.Field<double>("CellsNumberConstant"); }
            set { this["CellsNumberConstant"] = value; }
        }

        public double TCOBatteryVoltage
        {
            get { return this.Field<double>("TCOBatteryVoltage"); }
            set { this["TCOBatteryVoltage"] = value; }
        }

        public double TCOBatteryPower
        {
            get { return this.Field<double>("TCOBatteryPower"); }
            set { this["TCOBatteryPower"] = value; }
        }

        public double TCONominaltemperature
        {
            get { return this.Field<double>("TCONominaltemperature"); }
            set { this["TCONominaltemperature"] = value; }
        }

        public double TCOExpectedLife
        {
            get { return this.Field<double>("TCOExpectedLife"); }
            set { this["TCOExpectedLife"] = value; }
        }

        public double TCOCalculatedLife
        {
            get { return this.Field<double>("TCOCalculatedLife"); }
            set { this["TCOCalculatedLife"] = value; }
        }

        public double TCOToppingInterval
        {
            get { return this.Field<double>("TCOToppingInterval"); }
            set { this["TCOToppingInterval"] = value; }
        }

        public double InstallationCost
        {
            get { return this.Field<double>("InstallationCost"); }
            set { this["InstallationCost"] = value; }
        }

        public double MaintenanceCost
        {
            get { return this.Field<double>("MaintenanceCost"); }
            set { this["MaintenanceCost"] = value; }
        }

        public double OperationCost
        {
            get { return this.Field<double>("OperationCost"); }
            set { this["OperationCost"] = value; }
        }

        public double ReReInstallCost
        {
            get { return this.Field<double>("ReReInstallCost"); }
            set { this["ReReInstallCost"] = value; }
        }

        public double UnPlanDownCost
        {
            get { return this.Field<double>("UnPlanDownCost"); }
            set { this["UnPlanDownCost"] = value; }
        }

        public double SummaryCumulative
        {
            // Returns whatever was last stored. No summing happens in this class.
            get { return this.Field<double>("SummaryCumulative"); }
            set { this["SummaryCumulative"] = value; }
        }

        public double SummaryAverage
        {
            get { return this.Field<double>("SummaryAverage"); }
            set { this["SummaryAverage"] = value; }
        }
    }

    /// <summary>
    /// All ten columns are strings, so every value, including the Gallavia and VRLA figures, is
    /// held and returned as text.
    /// </summary>
    public class TcoInputValueDataTable : TypedTableBase<TcoInputValueRow>
    {
        public TcoInputValueDataTable()
        {
            TableName = "TcoInputValue";
            Columns.Add("Variable", typeof(string));
            // The column is named Descritpion, and the property accessors use that exact spelling.
            // Renaming it in one place only makes the lookup throw ArgumentException.
            Columns.Add("Descritpion", typeof(string));
            Columns.Add("GallaviaC1", typeof(string));
            Columns.Add("GallaviaC2", typeof(string));
            Columns.Add("GallaviaC3", typeof(string));
            Columns.Add("VRLAC1", typeof(string));
            Columns.Add("VRLAC2", typeof(string));
            Columns.Add("VRLAC3", typeof(string));
            Columns.Add("BlockType", typeof(string));
            Columns.Add("BlockDesignation", typeof(string));
        }

        /// <summary>
        /// Returns a detached row whose columns are all DBNull, which read back as null through
        /// these string properties.
        /// </summary>
        public TcoInputValueRow NewTcoInputValueRow()
        {
            return (TcoInputValueRow)NewRow();
        }

        /// <summary>
        /// Once appended, the row is enumerable through this table as a TcoInputValueRow.
        /// </summary>
        public void AddTcoInputValueRow(TcoInputValueRow row)
        {
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(TcoInputValueRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TcoInputValueRow(builder);
        }
    }

    public class TcoInputValueRow : DataRow
    {
        internal TcoInputValueRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string Variable
        {
            // Never throws on an unset value. It yields null, since every column here is a string.
            get { return this.Field<string>("Variable"); }
            set { this["Variable"] = value; }
        }

        public string Descritpion
        {
            get { return this.Field<string>("Descritpion"); }
            set { this["Descritpion"] = value; }
        }

        public string GallaviaC1
        {
            get { return this.Field<string>("GallaviaC1"); }
            set { this["GallaviaC1"] = value; }
        }

        public string GallaviaC2
        {
            get { return this.Field<string>("GallaviaC2"); }
            set { this["GallaviaC2"] = value; }
        }

        public string GallaviaC3
        {
            get { return this.Field<string>("GallaviaC3"); }
            set { this["GallaviaC3"] = value; }
        }

        public string VRLAC1
        {
            get { return this.Field<string>("VRLAC1"); }
            set { this["VRLAC1"] = value; }
        }

        public string VRLAC2
        {
            get { return this.Field<string>("VRLAC2"); }
            set { this["VRLAC2"] = value; }
        }

        public string VRLAC3
        {
            get { return this.Field<string>("VRLAC3"); }
            set { this["VRLAC3"] = value; }
        }

        public string BlockType
        {
            // Set per row along with BlockDesignation. Nothing in this table enforces a value for
            // either.
            get { return this.Field<string>("BlockType"); }
            set { this["BlockType"] = value; }
        }

        public string BlockDesignation
        {
            get { return this.Field<string>("BlockDesignation"); }
            set { this["BlockDesignation"] = value; }
        }
    }

    /// <summary>
    /// Each row has two parallel pairs of columns, an int frequency and a decimal time, one pair
    /// for 1188 and one for 1106 in their names. The row class adds setters that clear each of
    /// these four columns to DBNull.
    /// </summary>
    public class TcoMaintenaceValueDataTable : TypedTableBase<TcoMaintenaceValueRow>
    {
        public TcoMaintenaceValueDataTable()
        {
            TableName = "TcoMaintenaceValue";
            // TcoOperationID is an int column with no key or uniqueness constraint, so duplicate
            // IDs are accepted.
            Columns.Add("TcoOperationID", typeof(int));
            Columns.Add("Descritpion", typeof(string));
            Columns.Add("IEEE1188Frequency", typeof(int));
            Columns.Add("IEEE1106Frequency", typeof(int));
            // Decimal columns keep exact values. Field<double> on them would throw, so read them
            // as decimal.
            Columns.Add("IEEE1188Time", typeof(decimal));
            Columns.Add("IEEE1106Time", typeof(decimal));
        }

        public TcoMaintenaceValueRow NewTcoMaintenaceValueRow()
        {
            // A new row starts with all four frequency and time columns already DBNull. The
            // Set...Null methods are needed only to clear a value that was set earlier.
            return (TcoMaintenaceValueRow)NewRow();
        }

        public void AddTcoMaintenaceValueRow(TcoMaintenaceValueRow row)
        {
            // Rows.Add rejects a row that already belongs to a table.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(TcoMaintenaceValueRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TcoMaintenaceValueRow(builder);
        }
    }

    public class TcoMaintenaceValueRow : DataRow
    {
        internal TcoMaintenaceValueRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int TcoOperationID
        {
            get { return this.Field<int>("TcoOperationID"); }
            set { this["TcoOperationID"] = value; }
        }

        public string Descritpion
        {
            get { return this.Field<string>("Descritpion"); }
            set { this["Descritpion"] = value; }
        }

        public int IEEE1188Frequency
        {
            // After SetIEEE1188FrequencyNull this getter throws InvalidCastException, so call
            // IsNull("IEEE1188Frequency") before reading.
            get { return this.Field<int>("IEEE1188Frequency"); }
            set { this["IEEE1188Frequency"] = value; }
        }

        public int IEEE1106Frequency
        {
            get { return this.Field<int>("IEEE1106Frequency"); }
            set { this["IEEE1106Frequency"] = value; }
        }

        public decimal IEEE1188Time
        {
            // Returns the stored decimal unchanged. It throws when the column is DBNull.
            get { return this.Field<decimal>("IEEE1188Time"); }
            set { this["IEEE1188Time"] = value; }
        }

        public decimal IEEE1106Time
        {
            get { return this.Field<decimal>("IEEE1106Time"); }
            set { this["IEEE1106Time"] = value; }
        }

        /// <summary>
        /// Writes DBNull instead of 0, so a cleared value stays distinguishable from a real zero
        /// frequency.
        /// </summary>
        public void SetIEEE1188FrequencyNull()
        {
            this["IEEE1188Frequency"] = DBNull.Value;
        }

        /// <summary>
        /// Same as above for the 1106 frequency. Its getter throws until a new value is set.
        /// </summary>
        public void SetIEEE1106FrequencyNull()
        {
            this["IEEE1106Frequency"] = DBNull.Value;
        }

        public void SetIEEE1188TimeNull()
        {
            // After this call, reading IEEE1188Time throws until a value is assigned again.
            this["IEEE1188Time"] = DBNull.Value;
        }

        public void SetIEEE1106TimeNull()
        {
            // Clears the 1106 time. Check IsNull("IEEE1106Time") before reading.
            this["IEEE1106Time"] = DBNull.Value;
        }
    }

    /// <summary>
    /// Holds priced lines: money columns are decimal, Quantity is int and DisplayPriceDetails is
    /// bool.
    /// </summary>
    public class ServiceModuleDataTable : TypedTableBase<ServiceModuleRow>
    {
        public ServiceModuleDataTable()
        {
            TableName = "ServiceModule";
            Columns.Add("Unit", typeof(string));
            Columns.Add("Type", typeof(string));
            Columns.Add("LabelNormal", typeof(string));
            // UnitPrice, Discount, DiscountedPrice and TotalPrice are all stored columns with no
            // Expression. The table never derives DiscountedPrice or TotalPrice from the others,
            // so callers must compute and set them.
            Columns.Add("UnitPrice", typeof(decimal));
            Columns.Add("Discount", typeof(decimal));
            Columns.Add("DiscountedPrice", typeof(decimal));
            Columns.Add("TotalPrice", typeof(decimal));
            Columns.Add("Quantity", typeof(int));
            Columns.Add("DisplayPriceDetails", typeof(bool));
        }

        public ServiceModuleRow NewServiceModuleRow()
        {
            // The cast holds because NewRowFromBuilder returns a ServiceModuleRow.
            return (ServiceModuleRow)NewRow();
        }

        public void AddServiceModuleRow(ServiceModuleRow row)
        {
            // The row joins the table in the Added state.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(ServiceModuleRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ServiceModuleRow(builder);
        }
    }

    public class ServiceModuleRow : DataRow
    {
        internal ServiceModuleRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string Unit
        {
            get { return this.Field<string>("Unit"); }
            set { this["Unit"] = value; }
        }

        /// <summary>
        /// A property named Type on the row class hides nothing from DataRow, but inside the class
        /// the name shadows System.Type.
        /// </summary>
        public string Type
        {
            get { return this.Field<string>("Type"); }
            set { this["Type"] = value; }
        }

        public string LabelNormal
        {
            get { return this.Field<string>("LabelNormal"); }
            set { this["LabelNormal"] = value; }
        }

        public decimal UnitPrice
        {
            // Throws when unset. A decimal read keeps prices exact, with no binary rounding.
            get { return this.Field<decimal>("UnitPrice"); }
            set { this["UnitPrice"] = value; }
        }

        public decimal Discount
        {
            get { return this.Field<decimal>("Discount"); }
            set { this["Discount"] = value; }
        }

        public decimal DiscountedPrice
        {
            get { return this.Field<decimal>("DiscountedPrice"); }
            set { this["DiscountedPrice"] = value; }
        }

        public decimal TotalPrice
        {
            get { return this.Field<decimal>("TotalPrice"); }
            set { this["TotalPrice"] = value; }
        }

        public int Quantity
        {
            // Throws InvalidCastException when unset, so an empty Quantity does not read as 0.
            get { return this.Field<int>("Quantity"); }
            set { this["Quantity"] = value; }
        }

        public bool DisplayPriceDetails
        {
            // Throws on DBNull like the other value-type properties, so the flag must be set
            // before it is read.
            get { return this.Field<bool>("DisplayPriceDetails"); }
            set { this["DisplayPriceDetails"] = value; }
        }
    }
}

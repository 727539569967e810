/*
 * Typed ADO.NET tables for part lists. Each table adds named columns in its constructor and
 * overrides the row factory so that rows come back as its own row class. Only
 * OrderPartListDetailsDataTable has typed new and add helpers. The other tables get rows from
 * NewRow with a cast and append them with Rows.Add. Several row classes expose only some of their
 * table's columns, and the rest are reached by name through the indexer.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DsPartList
{
    /// <summary>
    /// A 22-column table whose row class exposes only OrderPartListReference as a property. The
    /// other 21 columns are read and written as row["ColumnName"], with casts to their column
    /// types.
    /// </summary>
    public class OrderPartListDataTable : TypedTableBase<OrderPartListRow>
    {
        public OrderPartListDataTable()
        {
            TableName = "OrderPartList";
            Columns.Add("OrderPartListReference", typeof(string));
            Columns.Add("ElectrolyteVariant", typeof(string));
            Columns.Add("CellContainerMaterial", typeof(string));
            Columns.Add("SalesmanID", typeof(int));
            Columns.Add("SalesmanNameWith", typeof(string));
            Columns.Add("SalesmanReferenceWith", typeof(string));
            Columns.Add("CustomerName", typeof(string));
            Columns.Add("CustomerSiebelReference", typeof(string));
            Columns.Add("Titre", typeof(string));
            Columns.Add("TitreChantier", typeof(string));
            Columns.Add("EquippedElementPartNumberWith", typeof(string));
            Columns.Add("PackedTypeReferenceWith", typeof(string));
            Columns.Add("ChargeStateReferenceWith", typeof(string));
            Columns.Add("LanguageReferenceWith", typeof(string));
            Columns.Add("EquippedElementPartNumber", typeof(string));
            Columns.Add("EquippedElementDesignation", typeof(string));
            Columns.Add("OutputTypeReference", typeof(string));
            // RowNumber is an int column. Reading it needs Field<int>, and it throws while unset.
            Columns.Add("RowNumber", typeof(int));
            // A bool column, so Field<bool> throws on DBNull instead of returning false.
            Columns.Add("WithoutStand", typeof(bool));
            Columns.Add("PackedTypeReference", typeof(string));
            Columns.Add("ChargeStateReference", typeof(string));
            Columns.Add("LanguageReference", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(OrderPartListRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // The override that makes a NewRow() result castable to OrderPartListRow.
            return new OrderPartListRow(builder);
        }
    }

    public class OrderPartListRow : DataRow
    {
        /// <summary>
        /// Internal, so rows can be created only through the table.
        /// </summary>
        internal OrderPartListRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string OrderPartListReference
        {
            // Returns null when unset, because the column is a string.
            get { return this.Field<string>("OrderPartListReference"); }
            set { this["OrderPartListReference"] = value; }
        }
    }

    /// <summary>
    /// Nine columns, each with a typed property on OrderPartListDetailsRow.
    /// </summary>
    public class OrderPartListDetailsDataTable : TypedTableBase<OrderPartListDetailsRow>
    {
        public OrderPartListDetailsDataTable()
        {
            TableName = "OrderPartListDetails";
            Columns.Add("PartListNumber", typeof(int));
            Columns.Add("Quantity", typeof(int));
            Columns.Add("OrderID", typeof(int));
            Columns.Add("TechnicalOrder", typeof(int));
            // LineNumber is int here, but decimal in OrderPartListAccessoryDataTable, so the two
            // must not share one read type.
            Columns.Add("LineNumber", typeof(int));
            Columns.Add("PartNumber", typeof(string));
            Columns.Add("Description", typeof(string));
            Columns.Add("Type", typeof(string));
            Columns.Add("IsPrincipalLine", typeof(bool));
        }

        public OrderPartListDetailsRow NewOrderPartListDetailsRow()
        {
            // Returns a detached row that is all DBNull until its fields are set.
            return (OrderPartListDetailsRow)NewRow();
        }

        public void AddOrderPartListDetailsRow(OrderPartListDetailsRow row)
        {
            // Rows.Add throws if the row already belongs to a table.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(OrderPartListDetailsRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new OrderPartListDetailsRow(builder);
        }
    }

    public class OrderPartListDetailsRow : DataRow
    {
        internal OrderPartListDetailsRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int PartListNumber
        {
            // Throws InvalidCastException when unset, like every int column here.
            get { return this.Field<int>("PartListNumber"); }
            set { this["PartListNumber"] = value; }
        }

        public int Quantity
        {
            get { return this.Field<int>("Quantity"); }
            set { this["Quantity"] = value; }
        }

        public int OrderID
        {
            get { return this.Field<int>("OrderID"); }
            set { this["OrderID"] = value; }
        }

        public int TechnicalOrder
        {
            get { return this.Field<int>("TechnicalOrder"); }
            set { this["TechnicalOrder"] = value; }
        }

        public int LineNumber
        {
            get { return this.Field<int>("LineNumber"); }
            set { this["LineNumber"] = value; }
        }

        public string PartNumber
        {
            get { return this.Field<string>("PartNumber"); }
            set { this["PartNumber"] = value; }
        }

        public string Description
        {
            get { return this.Field<string>("Description"); }
            set { this["Description"] = value; }
        }

        public string Type
        {
            get { return this.Field<string>("Type"); }
            set { this["Type"] = value; }
        }

        public bool IsPrincipalLine
        {
            // Throws on DBNull. Set it explicitly, even for rows that are not principal lines.
            get { return this.Field<bool>("IsPrincipalLine"); }
            set { this["IsPrincipalLine"] = value; }
        }
    }

    /// <summary>
    /// Seven columns, but the row class exposes only five. OrderPartListID and IsTestchecked are
    /// reached by name.
    /// </summary>
    public class OrderPartListTestDataTable : TypedTableBase<OrderPartListTestRow>
    {
        public OrderPartListTestDataTable()
        {
            TableName = "OrderPartListTest";
            Columns.Add("PartListNumber", typeof(int));
            Columns.Add("Quantity", typeof(int));
            Columns.Add("OrderID", typeof(int));
            Columns.Add("TestPartNumber", typeof(string));
            Columns.Add("TestPartNumberWith", typeof(string));
            Columns.Add("OrderPartListID", typeof(int));
            Columns.Add("IsTestchecked", typeof(bool));
        }

        protected override Type GetRowType()
        {
            return typeof(OrderPartListTestRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // Makes NewRow() return an OrderPartListTestRow, so callers cast its result and then
            // pass it to Rows.Add.
            return new OrderPartListTestRow(builder);
        }
    }

    public class OrderPartListTestRow : DataRow
    {
        internal OrderPartListTestRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int PartListNumber
        {
            get { return this.Field<int>("PartListNumber"); }
            set { this["PartListNumber"] = value; }
        }

        public int Quantity
        {
            get { return this.Field<int>("Quantity"); }
            set { this["Quantity"] = value; }
        }

        public int OrderID
        {
            get { return this.Field<int>("OrderID"); }
            set { this["OrderID"] = value; }
        }

        public string TestPartNumber
        {
            // A string column, so an unset value reads as null.
            get { return this.Field<string>("TestPartNumber"); }
            set { this["TestPartNumber"] = value; }
        }

        public string TestPartNumberWith
        {
            get { return this.Field<string>("TestPartNumberWith"); }
            set { this["TestPartNumberWith"] = value; }
        }
    }

    /// <summary>
    /// Nine columns, of which the row class exposes six. OrderPartListID, AccesssoryDesignation and
    /// AccesssoryDesignationL2 are reached by name.
    /// </summary>
    public class OrderPartListAccessoryDataTable : TypedTableBase<OrderPartListAccessoryRow>
    {
        public OrderPartListAccessoryDataTable()
        {
            TableName = "OrderPartListAccessory";
            Columns.Add("PartListNumber", typeof(int));
            Columns.Add("AccessoryQuantity", typeof(int));
            Columns.Add("OrderID", typeof(int));
            // The column names use the spelling Accesssory, and the row accessors repeat it
            // exactly. Any lookup that uses a different spelling throws ArgumentException.
            Columns.Add("AccesssoryPartnumber", typeof(string));
            Columns.Add("AccesssoryIDWith", typeof(string));
            // LineNumber is decimal here, while it is int in OrderPartListDetailsDataTable.
            Columns.Add("LineNumber", typeof(decimal));
            Columns.Add("OrderPartListID", typeof(int));
            Columns.Add("AccesssoryDesignation", typeof(string));
            Columns.Add("AccesssoryDesignationL2", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(OrderPartListAccessoryRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new OrderPartListAccessoryRow(builder);
        }
    }

    public class OrderPartListAccessoryRow : DataRow
    {
        internal OrderPartListAccessoryRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int PartListNumber
        {
            get { return this.Field<int>("PartListNumber"); }
            set { this["PartListNumber"] = value; }
        }

        public int AccessoryQuantity
        {
            // Throws InvalidCastException if the quantity was never set.
            get { return this.Field<int>("AccessoryQuantity"); }
            set { this["AccessoryQuantity"] = value; }
        }

        public int OrderID
        {
            get { return this.Field<int>("OrderID"); }
            set { this["OrderID"] = value; }
        }

        public string AccesssoryPartnumber
        {
            get { return this.Field<string>("AccesssoryPartnumber"); }
            set { this["AccesssoryPartnumber"] = value; }
        }

        public string AccesssoryIDWith
        {
            get { return this.Field<string>("AccesssoryIDWith"); }
            set { this["AccesssoryIDWith"] = value; }
        }

        public decimal LineNumber
        {
            // Read as decimal. Field<int> on this column would throw.
            get { return this.Field<decimal>("LineNumber"); }
            set { this["LineNumber"] = value; }
        }
    }

    /// <summary>
    /// Fifteen columns of int, double and string types, covering counts, dimensions and identifiers
    /// for a stand layout.
    /// </summary>
    public class OrderPartListStandLengthDataTable : TypedTableBase<OrderPartListStandLengthRow>
    {
        public OrderPartListStandLengthDataTable()
        {
            TableName = "OrderPartListStandLength";
            Columns.Add("Quantity", typeof(int));
            Columns.Add("OrderPartListID", typeof(int));
            Columns.Add("OrderID", typeof(int));
            Columns.Add("StandConfigurationSubStands", typeof(int));
            Columns.Add("StandWidth", typeof(double));
            Columns.Add("DistanceBetweenRows", typeof(double));
            Columns.Add("DistanceBetweenTiers", typeof(double));
            Columns.Add("StepHeight", typeof(double));
            Columns.Add("LayoutType", typeof(string));
            Columns.Add("NbRows", typeof(int));
            Columns.Add("NbSteps", typeof(int));
            Columns.Add("NbTiers", typeof(int));
            Columns.Add("StandPartNumber", typeof(string));
            Columns.Add("CellsNumber", typeof(int));
            Columns.Add("StandConfigurationId", typeof(int));
        }

        protected override Type GetRowType()
        {
            return typeof(OrderPartListStandLengthRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // Every row is an OrderPartListStandLengthRow, but that class declares no properties.
            return new OrderPartListStandLengthRow(builder);
        }
    }

    /// <summary>
    /// All fifteen columns are read and written through the indexer by name, for example
    /// (int)row["NbRows"]. A direct cast like that throws when the value is DBNull.
    /// </summary>
    public class OrderPartListStandLengthRow : DataRow
    {
        internal OrderPartListStandLengthRow(DataRowBuilder builder) : base(builder)
        {
        }
    }
}

/*
 * Declares typed tables that describe battery stands for reports: stand summaries, per-page stand
 * details, substand picture dimensions, packaging and its details, and block types. StandDetails
 * has typed create, add and property members and is built as a detached row that is then added.
 * The other tables are filled and read by column name through the indexer. Several column names
 * repeat across tables with different types, so values copied between tables need conversion.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DsStands
{
    public class HasSTandLengthDataTable : TypedTableBase<HasSTandLengthRow>
    {
        public HasSTandLengthDataTable()
        {
            TableName = "HasSTandLength";
            Columns.Add("ChargeStateReferenceWith", typeof(string));
            Columns.Add("StandsListNumbers", typeof(string));
            // StandConfigurationLineNumber is int here and in SubstandPicture, but string in
            // StandDetails.
            Columns.Add("StandConfigurationLineNumber", typeof(int));
        }

        protected override Type GetRowType()
        {
            return typeof(HasSTandLengthRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new HasSTandLengthRow(builder);
        }
    }

    public class HasSTandLengthRow : DataRow
    {
        internal HasSTandLengthRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    public class StandDetailsDataTable : TypedTableBase<StandDetailsRow>
    {
        /// <summary>
        /// Every column except PageNumber is a string, including counts such as NbRows, NbSteps and
        /// NbTiers that SubstandPicture stores as int. Moving a value from there into here
        /// therefore means turning the number into text, and moving it back means parsing.
        /// </summary>
        public StandDetailsDataTable()
        {
            TableName = "StandDetails";
            Columns.Add("PageNumber", typeof(int));
            Columns.Add("StandDescription", typeof(string));
            Columns.Add("StandIndex", typeof(string));
            Columns.Add("StandConfigurationLineNumber", typeof(string));
            Columns.Add("StringNumber", typeof(string));
            Columns.Add("NumberOfElement", typeof(string));
            Columns.Add("NbRows", typeof(string));
            Columns.Add("NbSteps", typeof(string));
            Columns.Add("NbTiers", typeof(string));
            Columns.Add("StandBatteryLength", typeof(string));
            Columns.Add("LayoutType", typeof(string));
            Columns.Add("StandModelPartNumber", typeof(string));
        }

        /// <summary>
        /// The cast holds because NewRow builds rows through NewRowFromBuilder. The row is detached
        /// until AddStandDetailsRow puts it in Rows.
        /// </summary>
        public StandDetailsRow NewStandDetailsRow()
        {
            return (StandDetailsRow)NewRow();
        }

        public void AddStandDetailsRow(StandDetailsRow row)
        {
            // Rows.Add throws ArgumentException if the row is already in a table, so each row from
            // NewStandDetailsRow can be added only once.
            Rows.Add(row);
        }

        protected override Type GetRowType()
        {
            return typeof(StandDetailsRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new StandDetailsRow(builder);
        }
    }

    public class StandDetailsRow : DataRow
    {
        internal StandDetailsRow(DataRowBuilder builder) : base(builder)
        {
        }

        public int PageNumber
        {
            // The only non-string property on this row. Field<int> throws InvalidCastException
            // while PageNumber is DBNull, so it has to be set before it is read.
            get { return this.Field<int>("PageNumber"); }
            set { this["PageNumber"] = value; }
        }

        public string StandDescription
        {
            get { return this.Field<string>("StandDescription"); }
            set { this["StandDescription"] = value; }
        }

        public string StandIndex
        {
            get { return this.Field<string>("StandIndex"); }
            set { this["StandIndex"] = value; }
        }

        /// <summary>
        /// Stored as a string in this table, although HasSTandLength and SubstandPicture use int
        /// for the same name. Comparing across tables needs a conversion.
        /// </summary>
        public string StandConfigurationLineNumber
        {
            get { return this.Field<string>("StandConfigurationLineNumber"); }
            set { this["StandConfigurationLineNumber"] = value; }
        }

        public string StringNumber
        {
            get { return this.Field<string>("StringNumber"); }
            set { this["StringNumber"] = value; }
        }

        public string NumberOfElement
        {
            get { return this.Field<string>("NumberOfElement"); }
            set { this["NumberOfElement"] = value; }
        }

        public string NbRows
        {
            get { return this.Field<string>("NbRows"); }
            set { this["NbRows"] = value; }
        }

        public string NbSteps
        {
            get { return this.Field<string>("NbSteps"); }
            set { this["NbSteps"] = value; }
        }

        public string NbTiers
        {
            get { return this.Field<string>("NbTiers"); }
            set { this["NbTiers"] = value; }
        }

        public string StandBatteryLength
        {
            get { return this.Field<string>("StandBatteryLength"); }
            set { this["StandBatteryLength"] = value; }
        }

        public string LayoutType
        {
            get { return this.Field<string>("LayoutType"); }
            set { this["LayoutType"] = value; }
        }

        public string StandModelPartNumber
        {
            get { return this.Field<string>("StandModelPartNumber"); }
            set { this["StandModelPartNumber"] = value; }
        }
    }

    public class SubstandPictureDataTable : TypedTableBase<SubstandPictureRow>
    {
        /// <summary>
        /// Nineteen columns: ids and counts as int, lengths, widths, distances and step height as
        /// double, and references and layout as string. Each read must use the column's CLR type,
        /// and Field&lt;int&gt; or Field&lt;double&gt; on an unset value throws.
        /// </summary>
        public SubstandPictureDataTable()
        {
            TableName = "SubstandPicture";
            Columns.Add("StandConfigurationId", typeof(int));
            Columns.Add("StandConfigurationLineNumber", typeof(int));
            Columns.Add("CellsNumber", typeof(int));
            Columns.Add("Quantity", typeof(int));
            Columns.Add("OrderPartListID", typeof(int));
            Columns.Add("OrderID", typeof(int));
            Columns.Add("StandConfigurationSubStands", typeof(int));
            Columns.Add("ChargeStateReferenceWith", typeof(string));
            Columns.Add("StandsListNumbers", typeof(string));
            Columns.Add("StandPartNumber", typeof(string));
            Columns.Add("StandBatteryLength", typeof(double));
            Columns.Add("StandWidth", typeof(double));
            Columns.Add("DistanceBetweenRows", typeof(double));
            Columns.Add("DistanceBetweenTiers", typeof(double));
            Columns.Add("StepHeight", typeof(double));
            Columns.Add("LayoutType", typeof(string));
            Columns.Add("NbRows", typeof(int));
            Columns.Add("NbSteps", typeof(int));
            Columns.Add("NbTiers", typeof(int));
        }

        protected override Type GetRowType()
        {
            return typeof(SubstandPictureRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SubstandPictureRow(builder);
        }
    }

    public class SubstandPictureRow : DataRow
    {
        internal SubstandPictureRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// Four string columns. Unset values read as null through Field&lt;string&gt; or as DBNull
    /// through the indexer.
    /// </summary>
    public class PackagingDataTable : TypedTableBase<PackagingRow>
    {
        public PackagingDataTable()
        {
            TableName = "Packaging";
            Columns.Add("StateChargeWith", typeof(string));
            Columns.Add("PackedTypeReferenceWith", typeof(string));
            Columns.Add("ConfigurationDesignation", typeof(string));
            Columns.Add("PackedTypeReference", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(PackagingRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new PackagingRow(builder);
        }
    }

    public class PackagingRow : DataRow
    {
        internal PackagingRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    public class PackagingDetailDataTable : TypedTableBase<PackagingDetailRow>
    {
        /// <summary>
        /// Volume and Weight are double and Quantity is int. Use nullable Field types where a value
        /// may be unset.
        /// </summary>
        public PackagingDetailDataTable()
        {
            TableName = "PackagingDetail";
            Columns.Add("PackagingType", typeof(string));
            Columns.Add("Volume", typeof(double));
            Columns.Add("Weight", typeof(double));
            Columns.Add("Quantity", typeof(int));
            Columns.Add("UNNumber", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(PackagingDetailRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new PackagingDetailRow(builder);
        }
    }

    public class PackagingDetailRow : DataRow
    {
        internal PackagingDetailRow(DataRowBuilder builder) : base(builder)
        {
        }
    }

    /// <summary>
    /// A single string column, Type, read by name.
    /// </summary>
    public class BlockDetailDataTable : TypedTableBase<BlockDetailRow>
    {
        public BlockDetailDataTable()
        {
            TableName = "BlockDetail";
            Columns.Add("Type", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(BlockDetailRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new BlockDetailRow(builder);
        }
    }

    public class BlockDetailRow : DataRow
    {
        internal BlockDetailRow(DataRowBuilder builder) : base(builder)
        {
        }
    }
}

/*
 * Declares a one-column Preferences table whose typed row reads and writes the preferred
 * temperature unit as a string.
 */
using System;
using System.Data;

namespace BasicsDataAccess.DsSecurity
{
    public class PreferencesDataTable : TypedTableBase<PreferencesRow>
    {
        public PreferencesDataTable()
        {
            TableName = "Preferences";
            Columns.Add("PrefTemperatureUnit", typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(PreferencesRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new PreferencesRow(builder);
        }
    }

    public class PreferencesRow : DataRow
    {
        internal PreferencesRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string PrefTemperatureUnit
        {
            // Returns null while the column is DBNull, so callers must handle an unset preference.
            get { return this.Field<string>("PrefTemperatureUnit"); }
            set { this["PrefTemperatureUnit"] = value; }
        }
    }
}

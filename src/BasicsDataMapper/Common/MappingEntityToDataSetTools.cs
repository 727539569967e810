/*
 * Copies object properties into DataTable rows or into an existing DataRow by reflection. Public
 * methods take the property list from the object type, or from the first non-null item for untyped
 * lists. They hand each object to one of two FillData overloads: one appends a new row to a table,
 * the other overwrites cells of a given row. Only properties whose name is also a column are
 * copied, and null values are written as DBNull.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Basics.DataMapper.Common
{
    public class MappingEntityToDataSetTools
    {
        public static void ConvertOneToDataTable<T, O>(O obj, ref T dt) where T : DataTable {

            PropertyInfo[] properties = typeof(O).GetProperties();
            FillData(properties, dt, obj);
        }

        /// <summary>
        /// Appends one row per element, in list order, after any rows already in dt.
        /// </summary>
        public static void ConvertManyToDataTable<T, O>(List<O> listOfObject, ref T dt) where T : DataTable
        {
            PropertyInfo[] properties = typeof(O).GetProperties();

            if (listOfObject.Count != 0)
            {
                foreach (O t in listOfObject)
                {
                    FillData(properties, dt, t);
                }
            }
        }

        /// <summary>
        /// Columns come from the runtime type of the first non-null item; if the list is empty or
        /// all null the table has no columns, and each null item still adds a row.
        /// </summary>
        public static DataTable ConvertToDataTable(List<object> listOfObject)
        {

            object firstItem = listOfObject.FirstOrDefault(item => item != null);
            PropertyInfo[] properties = firstItem == null ? new PropertyInfo[0] : firstItem.GetType().GetProperties();
            var dt = CreateDataTable(properties);

            if (listOfObject.Count != 0)
            {
                foreach (var o in listOfObject)
                {
                    FillData(properties, dt, o);
                }
            }
            return dt;
        }

        public static O ConvertObjectToOneDataRow<T, O>(T dr, O obj) where T : DataRow where O : new()
        {
            if (obj == null)
            {
                obj = new O();
            }

            PropertyInfo[] properties = typeof(O).GetProperties();

            if (dr != null)
            {
                FillData(properties, dr, obj);
            }

            return obj;
        }

        private static DataTable CreateDataTable(PropertyInfo[] properties)
        {

            var dt = new DataTable();
            DataColumn column;

            foreach (var prop in properties)
            {
                column = new DataColumn();
                column.ColumnName = prop.Name;
                // Nullable properties get a column of the underlying type, so an int? property
                // makes an Int32 column and its nulls are stored as DBNull.
                column.DataType = System.Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                dt.Columns.Add(column);
            }

            return dt;
        }

        private static void FillData(PropertyInfo[] properties, DataTable dt, object o)
        {
            DataRow dr = dt.NewRow();
            dr.BeginEdit();

            foreach (var p in properties)
            {
                string columnName = p.Name;

                if (dt.Columns.Contains(columnName))
                {
                    // A null object leaves every matched cell DBNull.
                    object val = o == null ? null : p.GetValue(o, null);

                    if (val == null)
                    {
                        val = System.DBNull.Value;
                    }

                    dr[columnName] = val;
                }
            }

            dt.Rows.Add(dr);
            // AcceptChanges leaves the appended row in the Unchanged state rather than Added.
            dr.AcceptChanges();
            dr.EndEdit();
        }

        private static void FillData(PropertyInfo[] properties, DataRow dr, object o)
        {
            //Fill the DataRow with values from the Entity
            dr.BeginEdit();
            
            foreach (var p in properties)
            {
                string columnName = p.Name;
                if (dr.Table.Columns.Contains(columnName))
                {
                    object val = p.GetValue(o, null);

                    if (val == null)
                    {
                        val = System.DBNull.Value;
                    }

                    dr[columnName] = val;
                }
            }

            // After this the overwritten row reads as Unchanged, with the new values as its
            // current ones.
            dr.AcceptChanges();
            dr.EndEdit();
        }
    }
}

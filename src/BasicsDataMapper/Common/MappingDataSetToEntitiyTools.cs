/*
 * Copies DataTable or DataRow contents into objects by reflection. Each public method reads the
 * target type's public properties once and hands each row to FillData, which matches columns to
 * properties and converts every cell through GetDataSetValue. The table-to-one variants read only
 * the first row, so an empty table yields an object at its constructor defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Basics.DataMapper.Common
{
    public class MappingDataSetToEntitiyTools
    {
        /// <summary>
        /// Returns an empty list, not null, when the table is null or has no rows; otherwise one
        /// new O per row, in row order.
        /// </summary>
        public static List<O> ConvertDataTableToMany<T, O>(T dt) where T : DataTable where O : new()
        {
            List<O> listeOfObjectTemp = new List<O>();
            PropertyInfo[] properties = typeof(O).GetProperties();

            if (dt != null && dt.Rows.Count != 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    O obj = new O();
                    FillData(properties, dr, ref obj);
                    listeOfObjectTemp.Add(obj);
                }
            }

            return listeOfObjectTemp;
        }

        /// <summary>
        /// A null obj is replaced by a new O, and a null row returns it unfilled; properties with
        /// no matching column keep their existing values.
        /// </summary>
        public static O ConvertDataRowToOne<T, O>(T dr, O obj) where T : DataRow where O : new()
        {
            if (obj == null)
            {
                obj = new O();
            }

            PropertyInfo[] properties = typeof(O).GetProperties();

            if (dr != null)
            {
                FillData(properties, dr, ref obj);
            }

            return obj;
        }

        public static O ConvertDataTableToOne<T, O>(T dt) where T : DataTable where O : new()
        {
            O obj = new O();
            PropertyInfo[] properties = typeof(O).GetProperties();

            if (dt.Rows.Count != 0)
            {
                DataRow dr = dt.Rows[0];
                FillData(properties, dr, ref obj);
            }

            return obj;
        }

        public static O ConvertDataTableToOne<T, O>(T dt, O obj) where T : DataTable where O : new()
        {
            if (obj == null)
            {
                obj = new O();
            }

            PropertyInfo[] properties = typeof(O).GetProperties();

            if (dt.Rows.Count != 0)
            {
                DataRow dr = dt.Rows[0];
                FillData(properties, dr, ref obj);
            }

            return obj;
        }

        private static void FillData<O>(PropertyInfo[] properties, DataRow dr, ref O obj) where O : new()
        {
            // One boxed copy is filled so that, when O is a struct, SetValue changes that copy and
            // the assignment at the end carries the changes back into obj.
            object boxed = obj;
            foreach (DataColumn column in dr.Table.Columns)
            {
                string columnName = column.ColumnName;

                // Matching ignores case, so a column USERID fills a property UserId; columns with
                // no property and read-only properties are skipped.
                if (properties.Any(p => p.Name.ToUpperInvariant() == columnName.ToUpperInvariant()))
                {
                    PropertyInfo property = properties.FirstOrDefault(p => p.Name.ToUpperInvariant() == columnName.ToUpperInvariant());
                    Type entityFieldType = property.PropertyType;
                    object val = GetDataSetValue(dr[columnName], entityFieldType);

                    if (property.GetSetMethod() != null)
                    {
                        property.SetValue(boxed, val, null);
                    }
                }
            }
            obj = (O)boxed;
        }

        private static object GetDataSetValue(object valeur, Type targetType)
        {
            object result = 0;

            // Null and DBNull become the type's default: 0 for int, null for int? or a reference
            // type.
            if (valeur == null || valeur == DBNull.Value)
            {
                result = targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            }
            else
            {
                Type underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;

                // Non-enum types from the Basics.Entities namespace are set to null rather than
                // converted from the cell.
                if (targetType.Namespace == "Basics.Entities" && !targetType.IsEnum)
                {
                    return null;
                }

                // An enum is built from the stored number, so a cell holding 2 gives the member
                // whose value is 2; other values go through Convert.ChangeType on the non-nullable
                // type, so a long 5 fills an int? property with 5.
                result = underlyingType.IsEnum ? Enum.ToObject(underlyingType, valeur) : Convert.ChangeType(valeur, underlyingType);
            }

            return result;
        }

    }
}

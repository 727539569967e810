/*
 * Builds a sample Preference and Project, passes them to a MapperConfiguration, and prints every
 * cell of the two tables it returns. It then converts the project table back into a Project. The
 * mapper is built with the same preference object it later maps, and the read-back step takes the
 * very table that MapProject produced.
 */
using System;
using System.Data;
using Arcade.Tools;
using Basics.DataMapper.Common;
using Basics.DataMapper.EntitiesToDataSet;
using Basics.Entities;

namespace MapperExample
{
    public class Program
    {
        public static void Main()
        {
            Preference preference = new Preference { LanguageDbCode = "L1", PrefTemperatureUnit = UnitTemperature.Celcius, PrefDimensionUnit = UnitLength.MM };
            Project project = new Project { CustomerName = "Northwind Power", ProjectCustomerReference = "NW-042" };
            MapperConfiguration mapper = new MapperConfiguration(preference);

            Print(mapper.MapPreferences(preference));
            DataTable projectTable = mapper.MapProject(project);
            Print(projectTable);

            Project readBack = MappingDataSetToEntitiyTools.ConvertDataTableToOne<DataTable, Project>(projectTable);
            Console.WriteLine("Read back: CustomerName = " + readBack.CustomerName);
        }

        /// <summary>
        /// Writes one line per cell, row by row, so an empty table prints nothing; a DBNull cell
        /// prints as empty text after the equals sign.
        /// </summary>
        private static void Print(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    Console.WriteLine(table.TableName + "." + column.ColumnName + " = " + row[column]);
                }
            }
        }
    }
}

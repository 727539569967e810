/*
 * User, its Preference and Project are plain holders. Preference's unit enums default to their
 * first members (Celcius, METER), and SalesmanID stays null until set.
 */
using Arcade.Tools;

namespace Basics.Entities
{
    public class User
    {
        public int UserID { get; set; }
        public Preference Preference { get; set; }
    }

    public class Preference
    {
        public string LanguageDbCode { get; set; }
        public UnitTemperature PrefTemperatureUnit { get; set; }
        public UnitLength PrefDimensionUnit { get; set; }
        public int? SalesmanID { get; set; }
    }

    public class Project
    {
        public string CustomerName { get; set; }
        public string ProjectCustomerReference { get; set; }
    }
}

/*
 * Unit enums; member order fixes the underlying numbers (METER is 0), so an unset UnitLength
 * property reads as METER.
 */
using System.ComponentModel;

namespace Arcade.Tools
{
    public enum UnitLength
    {
        METER,
        MM,
        INCH
    }

    public enum UnitMass
    {
        KILOGRAM
    }

    public enum UnitTemperature
    {
        [Description("°C")]
        Celcius
    }
}

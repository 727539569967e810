/*
 * Converts lengths through a shared table of units per meter; the table is static, so every
 * instance, including Instance, uses the same one.
 */
using System.Collections.Generic;

namespace Arcade.Tools
{
    public class MetricConvertHelper
    {
        private static readonly Dictionary<UnitLength, double> _unitsPerMeter = new Dictionary<UnitLength, double>
        {
            { UnitLength.METER, 1 },
            { UnitLength.MM, 1000 },
            { UnitLength.INCH, 39.3701 }
        };

        public static MetricConvertHelper Instance { get; } = new MetricConvertHelper();

        public double ConvertLength(double value, UnitLength from, UnitLength to)
        {
            // Converts to meters first, then to the target unit: 25.4 MM gives 25.4 / 1000 *
            // 39.3701 ≈ 1.0 INCH. A unit missing from the table throws KeyNotFoundException.
            return value / _unitsPerMeter[from] * _unitsPerMeter[to];
        }
    }
}

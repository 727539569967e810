/*
 * Turns an enum value into display text: the DescriptionAttribute on its field when present,
 * otherwise its name. For example, UnitTemperature.Celcius gives °C and UnitLength.MM gives MM.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Arcade.ObjectModel
{
    public static class ObjectFactory
    {
        public static string GetDescription(Enum value)
        {
            // Values with no single named field, such as undefined numbers, find no field and fall
            // back to ToString.
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}

/*
 * Reads a property chosen by a language code and returns its value as text, or null when the value
 * is null.
 */
using System;
using System.Reflection;

namespace Arcade.ObjectModel
{
    public static class ObjectData
    {
        public static string GetMultilanguePropertyValue<T>(string languageDbCode, T obj, string propertyName)
        {
            // The suffixed name is tried first: for a ChargeState with base name
            // ChargeStateDesignation, code L2 reads ChargeStateDesignationL2, while code L1 finds
            // no ChargeStateDesignationL1 and reads the base. The lookup uses the static type T,
            // not obj's runtime type. If neither name exists, property is null and GetValue
            // throws.
            PropertyInfo property = typeof(T).GetProperty(propertyName + languageDbCode) ?? typeof(T).GetProperty(propertyName);
            object value = property.GetValue(obj, null);
            return value == null ? null : value.ToString();
        }
    }
}

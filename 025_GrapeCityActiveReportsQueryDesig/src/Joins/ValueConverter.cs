using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// Converts a value read from a request (route value or parsed JSON: string, number, bool or
    /// null) to the type a model property or method parameter declares. Written from its callers.
    /// </summary>
    internal static class ValueConverter
    {
        public static object ConvertTo(object value, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return target.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return value is string name
                    ? Enum.Parse(target, name, true)
                    : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Marks a property with the converter type and arguments to apply when it is serialized or
 * deserialized; it is allowed once per property and is not inherited.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Attribute used to convert class property during serialization and deserialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class JsonConverterAttribute : Attribute
    {
        public JsonConverterAttribute(Type converterType, params object[] converterArguments)
        {
            ConverterType = converterType;
            // A null argument array becomes an empty one, so ConverterArguments is never null.
            ConverterArguments = converterArguments ?? new object[0];
        }
        public Type ConverterType { get; private set; }
        public object[] ConverterArguments { get; private set; }
    }
}

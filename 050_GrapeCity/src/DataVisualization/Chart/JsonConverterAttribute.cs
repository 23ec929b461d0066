/*
 * Declares a property attribute, allowed once per property and not inherited, that records a
 * converter type and optional arguments for that converter; both are set only in the constructor
 * through private setters.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class JsonConverterAttribute : Attribute
    {
        private Type _converterType = default!;
        private object[] _converterArguments = default!;

        public JsonConverterAttribute(Type converterType, params object[] converterArguments)
        {
            this.ConverterType = converterType;
            // An explicit null argument array is replaced with an empty array, so readers never
            // get null.
            this.ConverterArguments = converterArguments ?? Array.Empty<object>();
        }

        public Type ConverterType
        {
            get => this._converterType;
            private set => this._converterType = value;
        }

        public object[] ConverterArguments
        {
            get => this._converterArguments;
            private set => this._converterArguments = value;
        }
    }
}

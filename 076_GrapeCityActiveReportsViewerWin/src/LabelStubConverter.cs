using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// This type converter serves to disable any properties of an object from being displayed in the property grid.
    /// </summary>
    internal sealed class LabelStubConverter<T> : ExpandableObjectConverter
    {
        /// <summary>
        /// A SearchPanel value gives "(SearchPanel)".
        /// </summary>
        private const string DecorationFormat = "({0})";

        public override bool CanConvertTo(ITypeDescriptorContext desc, [NotNullWhen(true)] Type? sourceType)
        {
            // String is always reported as convertible, even for values that aren't T.
            return sourceType == typeof(string) || base.CanConvertTo(desc, sourceType);
        }

        /// <summary>
        /// Converts the given object to another type.  The most common types to convert are to and from a string object.
        /// The default implementation will make a call to ToString on the object if the object is valid and if the destination
        /// type is string.  If this cannot convert to the destination type, this will throw a NotSupportedException.
        /// </summary>
        /// <returns>
        /// Returns "(<typeparamref name="T"/>)", if the specified <paramref name="value"/> is of type <typeparamref name="T"/>.
        /// </returns>
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destType)
        {
            // Any other destination type, or a value not of type T, goes to the base converter.
            if (!(destType == typeof(string)) || !(value is T))
                return base.ConvertTo(context, culture, value, destType);

            return string.Format(DecorationFormat, typeof(T).Name);
        }
    }
}

/*
 * Converts axis scroll settings for the designer. The property grid shows them as a blank,
 * expandable row whose sub-property edits notify the host, and generated code builds them with
 * AxisScroll's parameterless constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class AxisScrollConverter : TxExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Both destinations are claimed regardless of context, so the property grid and the
            // code serializer never consult the base converter for them.
            if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // An empty string keeps the grid row blank instead of showing the type name.
            if (destinationType == typeof(string))
            {
                return string.Empty;
            }

            object result;
            if (destinationType == typeof(InstanceDescriptor))
            {
                // Marked incomplete so the serializer also writes the scroll settings' property
                // values.
                result = new InstanceDescriptor(typeof(AxisScroll).GetConstructor(new Type[0]), null, false);
            }
            else
            {
                // Other destinations use the inherited rules, which throw NotSupportedException
                // for types they cannot produce.
                result = base.ConvertTo(context, culture, value, destinationType);
            }

            return result;
        }
    }
}

using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq.Expressions;
using System.Reflection;
using MivoVia;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Converts XML data sources for the designer: generated code always calls the parameterless
    /// constructor, and display text lists the file and recordset pattern.
    /// </summary>
    internal sealed class XmlDataSourceConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }

            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                var ctor = typeof(XMLDataSource).GetConstructor(Type.EmptyTypes);
                // The descriptor is marked incomplete, so the serializer still has to write the
                // property values after construction.
                return new InstanceDescriptor(ctor, null, false);
            }

            if (destinationType == typeof(string) && value is XMLDataSource xmlSource)
            {
                return $"FileURL: {xmlSource.FileURL} RecordsetPattern: {xmlSource.RecordsetPattern}";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

/*
 * Type converter that shows a fixed layout as an expandable group with no text form: it reports no
 * conversion from or to other types, and ConvertTo yields an empty string. Only the DataSetName
 * and Grouping child properties are listed. CreateInstance rebuilds a DesignFixedLayout from
 * values stored under those same two keys.
 */
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converter for the Fixedlayout - RunTime Root Element.
    /// </summary>
    internal sealed class FixedLayoutRootConverter : BaseExpandableConverter
    {
        private const string DataSetName = "DataSetName";
        private const string Grouping = "Grouping";

        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return false;
        }

        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return false;
        }

        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            return string.Empty;
        }

        /// <inheritdoc />
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            return GetProperties(context, value, attributes, new[] { DataSetName, Grouping });
        }

        /// <inheritdoc />
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Both keys match the names passed to GetProperties; a stored value of another type
            // fails the cast.
            var dataSetName = (string)propertyValues[DataSetName];
            var grouping = (GrapeCity.ActiveReports.PageReportModel.Grouping)propertyValues[Grouping];
            // A context instance that isn't an IComponent passes null as the owner.
            return new DesignFixedLayout(context.Instance as IComponent, dataSetName, grouping);
        }
    }
}

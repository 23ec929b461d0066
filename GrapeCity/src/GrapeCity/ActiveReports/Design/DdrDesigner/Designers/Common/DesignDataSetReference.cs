/*
 * Wraps a report model data-set reference for the designer, exposing its data set name and value
 * field through property descriptors that carry type converters. The value-field converter reads
 * the data set name held by the same wrapper.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignDataSetReference : ItemDesignerBase<DataSetReference>
    {
        private readonly PropertyDescriptor _nameProperty;

        private readonly PropertyDescriptor _fieldProperty;

        public DesignDataSetReference(DataSetReference value)
            : base(value)
        {
            // Both descriptors are built once here and reused by the accessors below, each with
            // its own converter attribute.
            _fieldProperty = ComponentProperty(x => x.ValueField, new TypeConverterAttribute(typeof(FieldNameTypeConverter)));
            _nameProperty = ComponentProperty(x => x.DataSetName, new TypeConverterAttribute(typeof(DataSetNameConverter)));
        }

        private sealed class FieldNameTypeConverter : DataSetFieldTypeConverterBase
        {
            protected override string? GetDataSetName(ITypeDescriptorContext context)
            {
                // Any other instance, or a null one, gives the base converter a null data set
                // name.
                var dataSetReference = context.Instance as DesignDataSetReference;
                return dataSetReference == null ? null : dataSetReference.DataSetName;
            }
        }

        public string DataSetName
        {
            // Reads and writes go through the stored descriptor rather than the component's
            // property directly.
            get => (string) _nameProperty.GetValue(Component);
            set => _nameProperty.SetValue(Component, value);
        }

        public string ValueField
        {
            get => (string)_fieldProperty.GetValue(Component);
            set => _fieldProperty.SetValue(Component, value);
        }
    }
}

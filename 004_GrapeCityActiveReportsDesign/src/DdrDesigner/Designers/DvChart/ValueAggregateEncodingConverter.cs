/*
 * Property-grid converter that shows only the properties relevant to a
 * ValueAggregateEncodingDesigner's field type: simple fields hide Subfields and complex fields
 * hide Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    public class ValueAggregateEncodingConverter : ExpandableObjectConverter
    {
        private PropertyDescriptorCollection ExcludeProperties(PropertyDescriptorCollection p, IEnumerable<string> propertiesToExclude)
        {
            return new PropertyDescriptorCollection(p.Cast<PropertyDescriptor>()
                .Where(c => !propertiesToExclude.Contains(c.Name)).ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext? context, object value, Attribute[]? attributes)
        {
            PropertyDescriptorCollection? ret = null;
            var properties = base.GetProperties(context, value, attributes);
            properties = ExcludeProperties(properties, new string[0]);
            // A value that is not that designer, or a type matching neither case, leaves ret null
            // so that all properties stay shown.
            switch ((value as ValueAggregateEncodingDesigner)?.Type)
            {
                case PageReportModel.DV.EncodingField.FieldType.Simple:
                    ret = ExcludeProperties(properties, new string[] { "Subfields" });
                    break;
                case PageReportModel.DV.EncodingField.FieldType.Complex:
                    ret = ExcludeProperties(properties, new string[] { "Value" });
                    break;
            }
            if (ret == null)
            {
                ret = properties;
            }
            // Sort places Type, Value and Subfields first in that order, followed by the
            // collection's default sort for any remaining properties.
            return ret.Sort(new string[] { "Type", "Value", "Subfields" });
        }
    }
}

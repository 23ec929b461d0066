/*
 * Supplies the expandable property list for a CrossSectionBox, hiding its CloseBorder property
 * when the box sits in a ReportHeader or PageHeader and otherwise passing the base list through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class CrossSectionBoxConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns a new collection without the named properties and leaves the source collection
        /// as it is.
        /// </summary>
        private PropertyDescriptorCollection ExcludeProperties(
            PropertyDescriptorCollection allProperties,
            IEnumerable<string> propertiesToExclude)
        {
            return
                new PropertyDescriptorCollection(allProperties.Cast<PropertyDescriptor>().Where(
                                              pd => !propertiesToExclude.Contains(pd.Name)).ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var properties = base.GetProperties(context, value, attributes);
            PropertyDescriptorCollection corriectedProperties = null;

            var box = value as CrossSectionBox;
            var parent = box?.Parent;

            // A value that is not a CrossSectionBox, or that has no parent, keeps every property.
            if (parent is ReportHeader || parent is PageHeader)
            {
                corriectedProperties = ExcludeProperties(properties, new[] { "CloseBorder" });
            }

            return corriectedProperties ?? properties;
        }
    }
}

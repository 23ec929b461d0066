/*
 * Shows a cross-section box's sub-properties as an expandable property grid entry and hides
 * CloseBorder when the box's parent section is a report header or page header. For any other
 * parent, or when the value is not a CrossSectionBox, the base converter's full list is returned.
 */
using System;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CrossSectionBoxConverter : ExpandableObjectConverter
	{
		private PropertyDescriptorCollection ExcludeProperties(
			PropertyDescriptorCollection allProperties,
			System.Collections.Generic.IEnumerable<string> propertiesToExclude
			)
		{
			// Filters by name; excluded names that are not present have no effect.
			return new PropertyDescriptorCollection(allProperties.Cast<PropertyDescriptor>()
				.Where(pd => !propertiesToExclude.Contains(pd.Name))
				.ToArray());
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			var allProperties = base.GetProperties(context, value, attributes);
			PropertyDescriptorCollection props = null;
			var containingSection = (value as CrossSectionBox)?.Parent;
			if (containingSection is ReportHeader || containingSection is PageHeader)
			{
				props = ExcludeProperties(allProperties, new[] { nameof(CrossSectionBox.CloseBorder) });
			}
			return props ?? allProperties;
		}
	}
}

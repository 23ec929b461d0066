/*
 * Type converter that shows a tablix row or column descriptor as an expandable property group,
 * hiding its Hidden property when that row or column has a body cell. Any other value keeps the
 * base converter's full property list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TablixHeaderHiddenConverter : ExpandableObjectConverter
	{
		private static readonly List<string> UnsupportedProperties = new List<string> { "Hidden" };
		private PropertyDescriptorCollection ExcludeProperties(PropertyDescriptorCollection allProperties, IEnumerable<string> propertiesToExclude)
		{
			return new PropertyDescriptorCollection(
				allProperties.Cast<PropertyDescriptor>().Where(pd => !propertiesToExclude.Contains(pd.Name)).ToArray());
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = ExcludeProperties(
				base.GetProperties(context, value, attributes),
				Array.Empty<string>());
			return (value is TablixRowDescriptor rowDescriptor && rowDescriptor.HasBodyCell())
				|| (value is TablixColumnDescriptor colDescriptor && colDescriptor.HasBodyCell())
					? ExcludeProperties(properties, UnsupportedProperties)
					: properties;
		}
	}
}

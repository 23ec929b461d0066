/*
 * A property-grid converter that hides the background properties that do not apply to the shape's
 * current BackgroundStyle, then lists the background properties first.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Converter class used internally to select the properties that are visible to the user in the Properties panel.
	/// </summary>
	[Browsable(false)]
	public class ShapeConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Keeps every descriptor whose name is not in the exclusion list and returns a new
		/// collection.
		/// </summary>
		private PropertyDescriptorCollection ExcludeProperties(PropertyDescriptorCollection allProperties, System.Collections.Generic.IEnumerable<string> propertiesToExclude) =>
			new PropertyDescriptorCollection(allProperties.Cast<PropertyDescriptor>().Where(pd => !propertiesToExclude.Contains(pd.Name)).ToArray());
		
		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = null;
			// With an empty exclusion list, this copies the base properties into a new collection.
			var baseProperties = ExcludeProperties(base.GetProperties(context, value, attributes), new string[] { });
			// Reads BackgroundStyle from the object through its descriptor and converts it to the
			// enum's underlying integer type before casting, so the switch works on the enum
			// value.
			switch ((BackgroundStyle)System.Convert.ChangeType(baseProperties["BackgroundStyle"].GetValue(value), System.Enum.GetUnderlyingType(typeof(BackgroundStyle))))
			{
				case BackgroundStyle.Solid:
					properties = ExcludeProperties(baseProperties, new[] { "BackgroundPattern", "GradientStyle", "BackColor2" });
					break;
				case BackgroundStyle.Gradient:
					properties = ExcludeProperties(baseProperties, new[] { "BackgroundPattern" });
					break;
				case BackgroundStyle.Pattern:
					properties = ExcludeProperties(baseProperties, new[] { "GradientStyle" });
					break;
			}
			// Any other BackgroundStyle value leaves every property visible.
			if (properties == null)
				properties = baseProperties;
			// Sort with a name array puts these names first in the given order, followed by the
			// remaining properties in default order.
			return properties.Sort(new[] { "BackgroundStyle", "BackgroundPattern", "GradientStyle", "BackColor", "BackColor2" });
		}
	}
}

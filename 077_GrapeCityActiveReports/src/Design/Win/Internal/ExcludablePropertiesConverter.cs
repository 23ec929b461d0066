/*
 * Base for expandable converters that hide sub-properties: ExcludeProperties returns a new
 * collection of the source descriptors whose Name is not excluded, in their original order.
 */
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ExcludablePropertiesConverter : ExpandableObjectConverter
	{
		protected PropertyDescriptorCollection ExcludeProperties(PropertyDescriptorCollection source, IEnumerable<string> exclude)
		{
			var propertiesToExclude = exclude;
			return new PropertyDescriptorCollection(
				(
					from PropertyDescriptor item in source
					where !propertiesToExclude.Contains(item.Name)
					select item
				)
				.ToArray());
		}
	}
}

/*
 * Shows an object's properties as expandable child rows, sorted by their OrderIndexAttribute
 * values through one shared comparer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class OrderedExpandableObjectConverter : ExpandableObjectConverter
	{
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(
			ITypeDescriptorContext context,
			object value,
			Attribute[] filter)
		{
			// The filter is applied first, and Sort then returns a new collection ordered by the
			// comparer.
			return TypeDescriptor.GetProperties(value, filter)
				.Sort(PropertyOrderComparer.Instance);
		}

		private class PropertyOrderComparer : IComparer
		{
			public static readonly PropertyOrderComparer Instance = new PropertyOrderComparer();

			public int Compare(object x, object y)
			{
				var left = x as PropertyDescriptor;

				if (left == null)
					return 0;

				var right = y as PropertyDescriptor;

				if (right == null)
					return 0;

				// If a property has several order attributes, the last one wins. A property with
				// none counts as index 0, so it sorts before any property with a positive index.
				var xOrderIndex = left.Attributes.OfType<OrderIndexAttribute>().LastOrDefault();
				var xIndex = xOrderIndex == null ? 0 : xOrderIndex.Index;

				var yOrderIndex = right.Attributes.OfType<OrderIndexAttribute>().LastOrDefault();
				var yIndex = yOrderIndex == null ? 0 : yOrderIndex.Index;

				// For example, indexes 2 and 5 give -3, which places x first.
				return xIndex - yIndex;
			}
		}
	}
}

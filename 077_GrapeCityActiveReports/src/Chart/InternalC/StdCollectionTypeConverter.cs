/*
 * Shows a collection as an expandable entry whose text gives its item count.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.InternalC
{
	[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class StdCollectionTypeConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string))
			{
				// For example, a value holding 3 items is shown as "(3 item(s) in collection)".
				return string.Format("({0} item(s) in collection)", (value as ICollection).Count);
			}
			// Any other target type is handled by ExpandableObjectConverter.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

using System;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	///    Converts the border to a string.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BorderConverter : ExpandableObjectConverter
	{
		/// <summary>
		///    Indicates whether the converter can convert an object to the given destination type using the context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="destinationType">The destination type.</param>
		/// <returns>
		///    <b>True</b> if the converter can perform the conversion; otherwise, <b>false</b>.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
		{
			// Only string is added here; every other destination type falls through to the
			// expandable converter, so the grid can still expand the border's sub-properties.
			if (destinationType == typeof(string))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		///    Converts the specified value object to the specified type using the specified context and culture information.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="culture">The culture.</param>
		/// <param name="value">The value object to convert.</param>
		/// <param name="destinationType">The data type to convert the value to. </param>
		/// <returns>
		///    An object that represents the converted value.
		/// </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// The string form shows only the border's color. A value that is not a Border
				// makes the cast yield null and this line throws.
				return (value as Border).Color.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

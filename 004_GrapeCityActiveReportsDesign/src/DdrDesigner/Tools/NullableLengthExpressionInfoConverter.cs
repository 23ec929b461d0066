using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// A length converter that also accepts an empty expression instead of demanding a default
	/// value.
	/// </summary>
	internal sealed class NullableLengthExpressionInfoConverter : LengthExpressionInfoConverter
	{
		/// <summary>
		/// Overridden. Converts the specified object to the converter's native type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The current culture.</param>
		/// <param name="value">The object to convert. </param>
		/// <returns>The converted object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// True marks the property as nullable, so an empty expression is returned as is.
			return base.ConvertFrom(context, culture, value, true);
		}
	}
}

using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Accepts an empty expression as a nullable length and rejects any valid constant length that
	/// is zero or negative.
	/// </summary>
	internal sealed class PositiveNullableLengthExpressionInfoConverter : LengthExpressionInfoConverter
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
			// Passing true lets an empty expression through unchanged, so the positivity check
			// below only sees lengths that parse.
			object result = base.ConvertFrom(context, culture, value, true);
			string str = Convert.ToString(result);
			Length length = new Length(str);
			// An invalid Length, such as an expression text, is not rejected here; only a parsed
			// zero or negative value is.
			if (length.IsValid && length <= Length.Zero)
				throw new ArgumentException(CommonResources.NonPositiveExpressionLength);

			return result;
		}
	}
}

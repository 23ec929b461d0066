/*
 * Format strings are converted exactly as StringExpressionInfoConverter converts them; the
 * ConvertFrom override only passes its arguments to the base.
 */
using System.ComponentModel;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FormatExpressionInfoConverter : StringExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			return base.ConvertFrom(context, culture, value);
		}
	}
}

/*
 * Converts a border color between its text form and a BorderColorDesigner for the property grid.
 * Parsing goes through the wrapped converter, and when that yields an ExpressionInfo the result is
 * wrapped in a designer that is given a site. For display, the external style's color is used when
 * the designer's own value is inherited.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderColorConverter<TConverter> : WrappedExpressionConverter<TConverter> where TConverter : TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var result = base.ConvertFrom(context, culture, value);
			// Results that are not ExpressionInfo, including null, are returned unchanged.
			return CreateBorderColorDesigner(context, result as ExpressionInfo) ?? result;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			=> new BorderColorDesigner((ExpressionInfo)propertyValues["Default"]);

		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			var width = value as BorderColorDesigner;
			if (width == null)
			{
				return string.Empty;
			}

			// A non-inherited Default is shown as it is; only inherited values look up the
			// external style.
			if (!ValueIsInherit(width.Default))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, width.Default, typeof(string));
			}

			var style = (PageReportModel.BorderColor)StyleValueExtensions.GetExternalStyleValue(this, context, instance);
			// Without an external style the inherited Default itself is formatted.
			var defStyle = style == null ? width.Default : style.Default;
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, defStyle, typeof(string));
		}

		public override object ConvertFromString(ITypeDescriptorContext context, string text)
		{
			var result = base.ConvertFromString(context, text);
			return CreateBorderColorDesigner(context, result as ExpressionInfo) ?? result;
		}

		private static BorderColorDesigner CreateBorderColorDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
		{
			// Null input gives null so callers can fall back to the raw result with ??.
			if (defaultStyle == null)
			{
				return null;
			}
			var value = new BorderColorDesigner(defaultStyle);
			StyleConverterProxy<TConverter>.SetSiteToInstance(context, value);
			return value;
		}
	}
}

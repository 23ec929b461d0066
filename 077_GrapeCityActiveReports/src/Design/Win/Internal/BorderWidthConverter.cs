/*
 * Converts a border width between text and a BorderWidthDesigner, following the same pattern as
 * the color and style converters but creating each designer inside LocalizeException. An exception
 * from the designer's constructor is therefore rethrown with a message from the context's
 * IErrorMessageProvider when one is available, and otherwise propagates unchanged.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderWidthConverter<TConverter> : WrappedExpressionConverter<TConverter> where TConverter : TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var result = base.ConvertFrom(context, culture, value);
			// ExpressionInfo results are wrapped and sited; anything else is returned as the base
			// conversion produced it.
			return CreateBorderWidthDesigner(context, result as ExpressionInfo) ?? result;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			=> LocalizeException(() => new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"]), context);

		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			var width = value as BorderWidthDesigner;
			if (width == null)
			{
				return string.Empty;
			}

			if (!ValueIsInherit(width.Default))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, width.Default, typeof(string));
			}

			var style = (PageReportModel.BorderWidth)StyleValueExtensions.GetExternalStyleValue(this, context, instance);
			// Inherited widths are shown through the external style's Default; without an external
			// style the designer's own Default is formatted.
			var defStyle = style == null ? width.Default : style.Default;
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, defStyle, typeof(string));
		}

		public override object ConvertFromString(ITypeDescriptorContext context, string text)
		{
			var result = base.ConvertFromString(context, text);
			return CreateBorderWidthDesigner(context, result as ExpressionInfo) ?? result;
		}

		private static BorderWidthDesigner CreateBorderWidthDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
		{
			if (defaultStyle == null)
			{
				return null;
			}
			// Wrapped so that a constructor failure surfaces with the localized message before the
			// site is set.
			var value = LocalizeException(() => new BorderWidthDesigner(defaultStyle), context);
			StyleConverterProxy<TConverter>.SetSiteToInstance(context, value);
			return value;
		}
	}
}

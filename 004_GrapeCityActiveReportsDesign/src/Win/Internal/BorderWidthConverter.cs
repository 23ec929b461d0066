/*
 * Converts border width values between text and BorderWidthDesigner objects. Parsing goes through
 * the ExpressionValueConverter base, and each ExpressionInfo result is wrapped in a designer that
 * takes its site from the property's current designer. Designers are built inside
 * LocalizeException, so if the constructor throws, the error can reach the user with a message
 * from an IErrorMessageProvider. Display text resolves an inherited Default against the external
 * style's Default.
 */
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderWidthConverter<TConverter> : ExpressionValueConverter<TConverter> where TConverter : System.ComponentModel.TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object baseObject = base.ConvertFrom(context, culture, value);
			return CreateBorderWidthDesigner(context, baseObject as ExpressionInfo) ?? baseObject;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Default comes from the expanded sub-properties. If the constructor throws, the
			// exception is rethrown with a localized message when the context supplies one, and
			// rethrown unchanged otherwise.
			return ExpressionValueConverter<TConverter>.LocalizeException(() => new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"]), context);
		}

		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			BorderWidthDesigner borderWidthDesigner = value as BorderWidthDesigner;
			if (borderWidthDesigner == null)
			{
				return string.Empty;
			}
			// A width that is not inherited is formatted directly.
			if (!ValueIsInherit(borderWidthDesigner.Default))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, borderWidthDesigner.Default, typeof(string));
			}
			BorderWidth externalStyle = (BorderWidth)ExternalStyleResolver.GetExternalStyleValue(this, context, instance);
			// With no external style, the inherited expression itself is shown instead of a
			// resolved width.
			ExpressionInfo convertValue = ((externalStyle == null) ? borderWidthDesigner.Default : externalStyle.Default);
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, convertValue, typeof(string));
		}

		public override object ConvertFromString(ITypeDescriptorContext context, string value)
		{
			object baseObject = base.ConvertFromString(context, value);
			return CreateBorderWidthDesigner(context, baseObject as ExpressionInfo) ?? baseObject;
		}

		private static BorderWidthDesigner CreateBorderWidthDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
		{
			if (defaultStyle == null)
			{
				return null;
			}
			// The context is passed on so that a constructor failure here also gets a localized
			// message.
			BorderWidthDesigner borderWidthDesigner = ExpressionValueConverter<TConverter>.LocalizeException(() => new BorderWidthDesigner(defaultStyle), context);
			ConverterProxy<TConverter>.SetSiteToInstance(context, borderWidthDesigner);
			return borderWidthDesigner;
		}
	}
}

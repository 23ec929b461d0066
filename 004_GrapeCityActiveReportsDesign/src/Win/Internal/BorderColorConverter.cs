/*
 * Converts border color values between text and BorderColorDesigner objects. Parsing goes through
 * the ExpressionValueConverter base. Any ExpressionInfo that parsing yields is wrapped in a
 * designer that takes the site of the designer the property currently holds; any other result is
 * returned unchanged. Display text is the Default expression, or the external style's Default when
 * the own Default is inherited.
 */
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderColorConverter<TConverter> : ExpressionValueConverter<TConverter> where TConverter : System.ComponentModel.TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object baseObject = base.ConvertFrom(context, culture, value);
			// If the base result is not an ExpressionInfo, the helper returns null and the base
			// result is passed through unchanged.
			return CreateBorderColorDesigner(context, baseObject as ExpressionInfo) ?? baseObject;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new BorderColorDesigner((ExpressionInfo)propertyValues["Default"]);
		}

		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			BorderColorDesigner borderColorDesigner = value as BorderColorDesigner;
			if (borderColorDesigner == null)
			{
				return string.Empty;
			}
			// A value that is not inherited is formatted directly, and the external style is never
			// looked up.
			if (!ValueIsInherit(borderColorDesigner.Default))
			{
				return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, borderColorDesigner.Default, typeof(string));
			}
			BorderColor externalStyle = (BorderColor)ExternalStyleResolver.GetExternalStyleValue(this, context, instance);
			// Without an external style, the inherited expression itself is formatted, so the text
			// shows the inherit marker rather than a resolved color.
			ExpressionInfo convertValue = ((externalStyle == null) ? borderColorDesigner.Default : externalStyle.Default);
			return (string)ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, convertValue, typeof(string));
		}

		public override object ConvertFromString(ITypeDescriptorContext context, string value)
		{
			object baseObject = base.ConvertFromString(context, value);
			return CreateBorderColorDesigner(context, baseObject as ExpressionInfo) ?? baseObject;
		}

		/// <summary>
		/// Returns null for a null expression, which lets callers fall back to their unwrapped
		/// result with ??.
		/// </summary>
		private static BorderColorDesigner CreateBorderColorDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
		{
			if (defaultStyle == null)
			{
				return null;
			}
			BorderColorDesigner borderColorDesigner = new BorderColorDesigner(defaultStyle);
			// Copying the site connects the new designer to the same design-time services as the
			// one it replaces.
			ConverterProxy<TConverter>.SetSiteToInstance(context, borderColorDesigner);
			return borderColorDesigner;
		}
	}
}

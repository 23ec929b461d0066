/*
 * Turns a background image style value into display text, and rebuilds it from its edited
 * sub-properties. ConvertToString shows the external style's image expression when the item's own
 * expression is inherited. CreateInstance either passes an existing designer through or builds a
 * new BackgroundImageDesigner, putting the Inherit expression in place of any empty
 * sub-expression. All other conversions come from the expandable base, which routes them through a
 * ConverterProxy.
 */
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BackgroundImageConverter<TConverter> : ExpandableExpressionConverter<TConverter> where TConverter : System.ComponentModel.TypeConverter
	{
		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			IBackgroundImage backgroundImage = value as IBackgroundImage;
			if (backgroundImage == null)
			{
				return string.Empty;
			}
			ExpressionInfo expressionInfo = backgroundImage.Value;
			Style externalStyle = ExternalStyleResolver.GetExternalStyle(this, context, instance);
			// The own expression is replaced only when it is inherited and an external style
			// exists. If there is no external style, the inherited expression itself is formatted.
			if (externalStyle != null && expressionInfo.IsInheritedValue())
			{
				expressionInfo = externalStyle.BackgroundImage.Value;
			}
			return (string)new BackgroundImageValueExpressionInfoConverter().ConvertTo(context, culture, expressionInfo, typeof(string));
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// When the Value entry already holds a whole designer, that designer is returned as it
			// is instead of being rebuilt from parts.
			if (propertyValues["Value"] is BackgroundImageDesigner)
			{
				return propertyValues["Value"];
			}
			// Value, MIMEType and BackgroundRepeat each fall back to this expression when empty,
			// so a blank MIMEType becomes Inherit. Source gets no such fallback.
			ExpressionInfo inheritedStyle = ExpressionInfo.FromString("Inherit");
			ImageSource source = (ImageSource)propertyValues["Source"];
			ExpressionInfo expressionInfo = (ExpressionInfo)propertyValues["Value"];
			if (ReportHelper.IsEmptyExpression(expressionInfo))
			{
				expressionInfo = inheritedStyle;
			}
			ExpressionInfo expressionInfo2 = (ExpressionInfo)propertyValues["MIMEType"];
			if (ReportHelper.IsEmptyExpression(expressionInfo2))
			{
				expressionInfo2 = inheritedStyle;
			}
			ExpressionInfo expressionInfo3 = (ExpressionInfo)propertyValues["BackgroundRepeat"];
			if (ReportHelper.IsEmptyExpression(expressionInfo3))
			{
				expressionInfo3 = inheritedStyle;
			}
			return new BackgroundImageDesigner(source, expressionInfo, expressionInfo2, expressionInfo3);
		}
	}
}

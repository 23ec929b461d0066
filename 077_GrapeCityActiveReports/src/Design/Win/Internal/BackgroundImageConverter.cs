/*
 * Shows a report item's background image as text in the property grid and rebuilds it from edited
 * sub-properties. ConvertToString swaps an inherited image value for the one from the external
 * style that StyleValueExtensions finds, then formats it, and CreateInstance assembles a
 * BackgroundImageDesigner from the grid's property dictionary.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BackgroundImageConverter<TConverter> : WrappedExpandableConverter<TConverter> where TConverter : TypeConverter
	{
		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			var designer = value as IBackgroundImage;
			if (designer == null)
			{
				return string.Empty;
			}

			var result = designer.Value;
			var style = StyleValueExtensions.GetExternalStyle(this, context, instance);
			// Only the image value is swapped; without an external style the inherited value
			// itself is formatted.
			if (style != null && result.IsInheritedValue())
			{
				result = style.BackgroundImage.Value;
			}

			return (string)new BackgroundImageValueExpressionInfoConverter().ConvertTo(context, culture, result, typeof(string));
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// When the dictionary already holds a whole designer under Value, it is returned as is
			// rather than rebuilt.
			if (propertyValues["Value"] is BackgroundImageDesigner)
			{
				return propertyValues["Value"];
			}

			// Empty Value, MIMEType and BackgroundRepeat expressions become this Inherit
			// expression; Source is cast as given with no default.
			var inherit = ExpressionInfo.FromString("Inherit");
			var source = (PageReportModel.ImageSource)propertyValues["Source"];
			var value = (ExpressionInfo)propertyValues["Value"];
			if (DesignerHelpers.IsEmptyExpression(value))
			{
				value = inherit;
			}

			var mimeType = (ExpressionInfo)propertyValues["MIMEType"];
			if (DesignerHelpers.IsEmptyExpression(mimeType))
			{
				mimeType = inherit;
			}
			
			var backRepeat = (ExpressionInfo)propertyValues["BackgroundRepeat"];
			if (DesignerHelpers.IsEmptyExpression(backRepeat))
			{
				backRepeat = inherit;
			}
			return new BackgroundImageDesigner(source, value, mimeType, backRepeat);
		}
	}
}

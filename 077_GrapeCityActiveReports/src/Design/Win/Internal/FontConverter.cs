/*
 * Turns a report item's font into one line of text for the property grid and builds a FontDesigner
 * back from edited parts. ConvertToString resolves each part (style, family, size and weight)
 * separately against the external style, so a font can mix its own and inherited parts.
 * CreateInstance replaces empty parts with the Inherit expression.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class FontConverter<TConverter> : WrappedExpandableConverter<TConverter> where TConverter : TypeConverter
	{
		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			var font = value as IFont;
			if (font == null)
			{
				return string.Empty;
			}

			// A null culture falls back to CurrentUICulture, which here only supplies the list
			// separator.
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}

			var style = font.FontStyle;
			var family = font.FontFamily;
			var size = font.FontSize;
			var weight = font.FontWeight;
			var externalStyle = StyleValueExtensions.GetExternalStyle(this, context, instance);
			// Without an external style, inherited parts are printed as they are.
			if (externalStyle != null)
			{
				if (style.IsInheritedValue())
				{
					style = externalStyle.FontStyle;
				}

				if (family.IsInheritedValue())
				{
					family = externalStyle.FontFamily;
				}

				if (size.IsInheritedValue())
				{
					size = externalStyle.FontSize;
				}

				if (weight.IsInheritedValue())
				{
					weight = externalStyle.FontWeight;
				}
			}

			// result in list form (therefore explicitly use InvariantCulture)
			return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}", style, family, size, weight, culture.TextInfo.ListSeparator);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// One Inherit expression is built from the text "Inherit" and shared by every empty
			// part.
			var inherit = ExpressionInfo.FromString("Inherit");
			var style = (ExpressionInfo)propertyValues["FontStyle"];
			if (DesignerHelpers.IsEmptyExpression(style))
			{
				style = inherit;
			}

			var family = (ExpressionInfo)propertyValues["FontFamily"];
			if (DesignerHelpers.IsEmptyExpression(family))
			{
				family = inherit;
			}

			var size = (ExpressionInfo)propertyValues["FontSize"];
			if (DesignerHelpers.IsEmptyExpression(size))
			{
				size = inherit;
			}

			var weight = (ExpressionInfo)propertyValues["FontWeight"];
			if (DesignerHelpers.IsEmptyExpression(weight))
			{
				weight = inherit;
			}

			// Constructor exceptions are rethrown with a localized message when the context offers
			// an IErrorMessageProvider.
			return LocalizeException(() => new FontDesigner(style, family, size, weight), context);
		}
	}
}

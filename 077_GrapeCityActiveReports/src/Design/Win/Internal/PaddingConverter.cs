/*
 * Displays padding as four lengths on one line and builds a PaddingDesigner from edited sides.
 * Each inherited side is replaced by the matching padding of the external style when there is one,
 * and then every side is formatted by LengthExpressionInfoConverter. CreateInstance turns empty
 * sides into the Inherit expression before constructing the designer.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PaddingConverter<TConverter> : WrappedExpandableConverter<TConverter> where TConverter : TypeConverter
	{
		public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
		{
			var padding = value as IPadding;
			if (padding == null)
			{
				return string.Empty;
			}

			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}

			var left = padding.Left;
			var right = padding.Right;
			var top = padding.Top;
			var bottom = padding.Bottom;
			var style = StyleValueExtensions.GetExternalStyle(this, context, instance);
			// Sides are resolved one by one, so only the inherited sides take the external style's
			// value.
			if (style != null)
			{
				if (left.IsInheritedValue())
				{
					left = style.PaddingLeft;
				}

				if (right.IsInheritedValue())
				{
					right = style.PaddingRight;
				}

				if (top.IsInheritedValue())
				{
					top = style.PaddingTop;
				}

				if (bottom.IsInheritedValue())
				{
					bottom = style.PaddingBottom;
				}
			}

			// The separator is the culture's list separator plus a space, so with "," sides
			// formatting as A, B, C and D give "A, B, C, D" in left, right, top, bottom order.
			var separator = culture.TextInfo.ListSeparator + " ";
			// 30 is only an initial capacity; the builder grows for longer text.
			var sb = new StringBuilder(30);
			var lengthConverter = new LengthExpressionInfoConverter();
			sb.Append(lengthConverter.ConvertTo(context, culture, left, typeof(string)));
			sb.Append(separator);
			sb.Append(lengthConverter.ConvertTo(context, culture, right, typeof(string)));
			sb.Append(separator);
			sb.Append(lengthConverter.ConvertTo(context, culture, top, typeof(string)));
			sb.Append(separator);
			sb.Append(lengthConverter.ConvertTo(context, culture, bottom, typeof(string)));
			return sb.ToString();
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			var inherit = ExpressionInfo.FromString("Inherit");
			var top = (ExpressionInfo)propertyValues["Top"];
			if (DesignerHelpers.IsEmptyExpression(top))
			{
				top = inherit;
			}

			var bottom = (ExpressionInfo)propertyValues["Bottom"];
			if (DesignerHelpers.IsEmptyExpression(bottom))
			{
				bottom = inherit;
			}

			var left = (ExpressionInfo)propertyValues["Left"];
			if (DesignerHelpers.IsEmptyExpression(left))
			{
				left = inherit;
			}

			var right = (ExpressionInfo)propertyValues["Right"];
			if (DesignerHelpers.IsEmptyExpression(right))
			{
				right = inherit;
			}

			// The dictionary is read top, bottom, left, right, but the designer takes left, right,
			// top, bottom.
			return LocalizeException(() => new PaddingDesigner(left, right, top, bottom), context);
		}
	}
}

/*
 * Adapts the color drop-down editor to border colors, which hold a default color plus one for each
 * of the four sides. The base editor reads and writes only the default color and builds a
 * BorderColorDesigner from the expression that was picked. The value is treated as inherited only
 * when all five colors are inherited.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderColorTypeEditor : ColorTypeEditor
	{
		protected override ExpressionInfo GetExpressionInfo(ITypeDescriptorContext context, object value)
		{
			if (!(value is IBorderColor))
			{
				return null;
			}

			if (context == null || context.PropertyDescriptor == null || context.PropertyDescriptor.Converter == null)
			{
				return null;
			}

			string expressionInfoText = context.PropertyDescriptor.Converter.ConvertToString(context, value);
			// Converting the value to its string form and back yields a BorderColorDesigner. If
			// the converter returns a different non-null type, this cast throws.
			BorderColorDesigner borderColorDesigner = (BorderColorDesigner)context.PropertyDescriptor.Converter.ConvertFromString(context, expressionInfoText);
			if (borderColorDesigner != null)
			{
				return borderColorDesigner.Default;
			}

			return null;
		}

		protected override object CreateInstance(ITypeDescriptorContext context, ExpressionInfo expressionInfo)
		{
			return new BorderColorDesigner(expressionInfo);
		}

		protected override bool IsInheritedValue(object value)
		{
			var borderColor = value as IBorderColor;
			if (borderColor != null)
			{
				if (borderColor.Default.IsInheritedValue())
				{
					// A single explicit side color, even with an inherited default, makes the
					// value count as not inherited.
					if (borderColor.Left.IsInheritedValue() && borderColor.Right.IsInheritedValue() && borderColor.Top.IsInheritedValue() && borderColor.Bottom.IsInheritedValue())
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}

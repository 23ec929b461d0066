using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// class BorderColorTypeEditor.
	/// </summary>
	/// <seealso cref="System.Drawing.Design.UITypeEditor" />
	internal sealed class BorderColorTypeEditor : ColorTypeEditor2
	{
		/// <summary>
		/// Transforms the value in the editor.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="value">The value.</param>
		/// <returns>ExpressionInfo.</returns>
		protected override ExpressionInfo GetExpressionInfo(ITypeDescriptorContext context, object value)
		{
			// The value is round-tripped through the converter to get a BorderColorDesigner, and
			// its Default color is what the picker edits.
			IBorderColor circularDesigner = value as IBorderColor;
			if (circularDesigner == null)
			{
				return null;
			}

			if (context == null || context.PropertyDescriptor == null || context.PropertyDescriptor.Converter == null)
			{
				return null;
			}

			string exprString = context.PropertyDescriptor.Converter.ConvertToString(context, value);
			BorderColorDesigner converted = (BorderColorDesigner)context.PropertyDescriptor.Converter.ConvertFromString(context, exprString);
			if (converted != null)
			{
				return converted.Default;
			}

			return null;
		}

		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="exprInfo">The expression information.</param>
		/// <returns>Обертку для выражения.</returns>
		protected override object CreateInstance(ITypeDescriptorContext context, ExpressionInfo exprInfo)
		{
			// Wraps the chosen expression so the border color property gets its designer type
			// back, not a bare expression.
			return new BorderColorDesigner(exprInfo);
		}

		/// <summary>
		/// проверяет, является ли это значение унаследованным.
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>true, если унаследованное</returns>
		protected override bool IsInheritedValue(object value)
		{
			// A border color counts as inherited only when Default and all four sides, left,
			// right, top and bottom, are inherited.
			IBorderColor circularDefaultRadius = value as IBorderColor;
			if (circularDefaultRadius != null)
			{
				if (circularDefaultRadius.Default.IsInheritedValue())
				{
					if (circularDefaultRadius.Left.IsInheritedValue() && circularDefaultRadius.Right.IsInheritedValue() && circularDefaultRadius.Top.IsInheritedValue())
					{
						return circularDefaultRadius.Bottom.IsInheritedValue();
					}
				}
			}

			return false;
		}
	}
}

/*
 * Drop-down property editor for colors held either as a Color or as an ExpressionInfo. EditValue
 * evaluates a constant string expression into a starting color, shows ColorDropDown, and turns the
 * user's choice into the new property value. The choice can be no change, a color, a free
 * expression, a data visualizer expression or a theme color key, and text goes back and forth
 * through the property's own converter. PaintValue uses the same evaluation to draw a swatch in
 * the property grid. GetExpressionInfo, CreateInstance and IsInheritedValue are virtual hooks that
 * let a subclass read, wrap and test values of another type.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ColorPickerTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Passes false to the bool constructor, where TransparentColorPickerTypeEditor passes
		/// true.
		/// </summary>
		public ColorPickerTypeEditor() : this(false)
		{
		}

		/// <inheritdoc />
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <inheritdoc />
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			_winFormsEditorService = provider.GetService<IWindowsFormsEditorService>();

			// Without an editor service no drop-down can be shown, so the base editor hands the
			// value back unchanged.
			if (_winFormsEditorService == null)
			{
				return base.EditValue(context, provider, value);
			}

			bool allowExpression = true;
			ExpressionInfo expressionInfo = GetExpressionInfo(context, value);
			Color colorValue = Color.Empty;
			// Only a constant string expression is turned into a preset color; any other value
			// opens the drop-down with Color.Empty.
			if (expressionInfo != null && expressionInfo.IsConstant && expressionInfo.ResultType == ExpressionResultType.String)
			{
				var expressionEvaluator = ContextServiceLocator.GetService<IExpressionEvaluatorService>(context);
				if (expressionEvaluator != null && !DesignerHelper.IsEmptyExpression(expressionInfo))
				{
					var colorStr = Convert.ToString(expressionEvaluator.Evaluate(expressionInfo));
					if (!string.IsNullOrEmpty(colorStr))
					{
						try
						{
							// FromHtml throws on text it cannot parse, and the catch then leaves
							// Color.Empty as the preset.
							colorValue = ColorTranslator.FromHtml(colorStr);
							colorValue = DesignerHelper.CheckKnownColors(colorValue);
						}
						catch
						{
							colorValue = Color.Empty;
						}
					}
				}
			}

			var allowColor = NeedColorDataVisualizer(context, provider);
			var themeService = ContextServiceLocator.GetService<ITheme>(context);
			string themeColorsKey = null;
			// The drop-down may change colorValue and themeColorsKey through ref, and the cases
			// below read those updated values.
			var choice = ColorDropDown.DropDown(_winFormsEditorService, themeService, ref colorValue, _supportsTransparent, ref themeColorsKey, provider, allowExpression, allowColor);

			switch (choice)
			{
				case ColorDropDown.Choice.None:
					// For None, a null value stays null, an inherited value is rebuilt as the
					// Inherit expression, and anything else is recreated from its current
					// expression through CreateInstance.
					if (value == null)
					{
						return null;
					}

					if (IsInheritedValue(value))
					{
						expressionInfo = ExpressionInfo.FromString("Inherit");
					}

					if (!allowExpression)
					{
						return value;
					}

					return CreateInstance(context, expressionInfo);

				case ColorDropDown.Choice.Color:
					colorValue = DesignerHelper.CheckKnownColors(colorValue);

					if (!allowExpression)
					{
						return (object)colorValue;
					}

					// ToHtml returns LightGrey for LightGray, so that name is mapped back. Colors
					// without a name come out as hex and are lowercased, so #AB12CD becomes
					// #ab12cd.
					var colorExpr = ColorTranslator.ToHtml(colorValue);
					if (colorExpr == "LightGrey")
						colorExpr = "LightGray";
					if (!colorValue.IsKnownColor)
						colorExpr = colorExpr.ToLower(System.Globalization.CultureInfo.InvariantCulture);

					// The previous text is compared with the pick, with Transparent blanked first,
					// so re-picking the same color on an inherited value keeps Inherit instead of
					// an explicit color.
					var prevColor = expressionInfo == null ? null : expressionInfo.ToString();
					if (Color.Transparent.Name.Equals(prevColor, StringComparison.OrdinalIgnoreCase))
						prevColor = string.Empty;

					if (colorExpr.Equals(prevColor, StringComparison.OrdinalIgnoreCase) && IsInheritedValue(value))
					{
						colorExpr = (string)ExpressionInfo.FromString("Inherit");
					}

					return CreateInstance(context, ExpressionInfo.FromString(colorExpr));

				case ColorDropDown.Choice.Expression:
					// The current value goes into the dialog as converter text, and the edited
					// text is converted back. Cancel returns the value untouched.
					var prevExpression = value == null ? String.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value);
					var exprForm = new ExpressionForm(context, provider) { Expression = prevExpression };
					if (ContextServiceLocator.GetService<IUIService>(context).ShowDialog(exprForm) == DialogResult.Cancel)
						return value;

					string newExpr = exprForm.Expression;
					// Unchanged text on an inherited value returns the original object, so
					// inheritance is not replaced by an equal explicit expression.
					if (newExpr.Equals(prevExpression) && IsInheritedValue(value))
					{
						return value;
					}

					return context.PropertyDescriptor.Converter.ConvertFromString(context, newExpr);

				case ColorDropDown.Choice.DataVisualizer:
					{
						DataVisualizerForm dataVisualizerForm = new DataVisualizerForm(ContextServiceLocator.GetService<IDesignerHost>(context), DataVisualizerReturnType.Color)
						{
							Expression = value == null ? String.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value)
						};
						if (ContextServiceLocator.GetService<IUIService>(context).ShowDialog(dataVisualizerForm) != DialogResult.Cancel)
						{
							return context.PropertyDescriptor.Converter.ConvertFromString(context, dataVisualizerForm.Expression);
						}
						return value;
					}

				case ColorDropDown.Choice.Theme:
					return context.PropertyDescriptor.Converter.ConvertFromString(context, themeColorsKey);

				default:
					// Any other choice re-reads the property from the edited instance.
					return context.PropertyDescriptor.GetValue(context.Instance);
			}
		}

		/// <inheritdoc />
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			Type type = context.PropertyDescriptor.PropertyType;
			// A swatch is offered only for properties typed as ExpressionInfo or Color.
			return type == typeof(ExpressionInfo) || type == typeof(Color);
		}

		/// <inheritdoc />
		public override void PaintValue(PaintValueEventArgs e)
		{
			// Nothing is drawn for an empty expression, a missing evaluator or an empty result. An
			// unparsable string paints Color.Empty, whose alpha is zero.
			Color? colorPaint = null;
			if (e.Value is Color)
			{
				colorPaint = (Color)e.Value;
			}
			else if (e.Value is ExpressionInfo)
			{
				var exprInfo = GetExpressionInfo(e.Context, e.Value);
				if (DesignerHelper.IsEmptyExpression(exprInfo))
					return;

				var expressionEvaluator = e.Context == null ? null : ContextServiceLocator.GetService<IExpressionEvaluatorService>(e.Context);
				if (expressionEvaluator == null)
					return;
				var value = (string)expressionEvaluator.Evaluate(exprInfo);
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						colorPaint = ColorTranslator.FromHtml(value);
					}
					catch
					{
						colorPaint = Color.Empty;
					}
				}
			}

			if (!colorPaint.HasValue)
				return;

			Brush brush = new SolidBrush(colorPaint.Value);
			try
			{
				e.Graphics.FillRectangle(brush, e.Bounds);
			}
			finally
			{
				if (brush != null)
					(brush).Dispose();
			}
		}

		/// <summary>
		/// Обеспечить возможность расширения значения выражения на основе типа designer-а.
		/// </summary>
		/// <param name="context">контекст.</param>
		/// <param name="value">значение.</param>
		/// <returns>выражение.</returns>
		protected virtual ExpressionInfo GetExpressionInfo(ITypeDescriptorContext context, object value)
		{
			if (value as ExpressionInfo == null)
			{
				return null;
			}

			if (context == null || context.PropertyDescriptor == null || context.PropertyDescriptor.Converter == null)
			{
				return null;
			}

			// A value that is not an ExpressionInfo, or a context without a converter, gives null.
			// Otherwise a new expression is parsed from the converter's text.
			return ExpressionInfo.FromString(context.PropertyDescriptor.Converter.ConvertToString(context, value));
		}

		#region Expression designer-depend methods

		/// <summary>
		/// создать значение свойства из выражения.
		/// </summary>
		/// <param name="context">контекст.</param>
		/// <param name="exprInfo">выражение.</param>
		/// <returns>выражение.</returns>
		protected virtual object CreateInstance(ITypeDescriptorContext context, ExpressionInfo exprInfo)
		{
			// Returns the expression itself; an override can wrap it in another value type.
			return exprInfo;
		}

		#endregion

		/// <summary>
		/// проверяет, является ли это унаследованным значением.
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>true, если унаследованное</returns>
		protected virtual bool IsInheritedValue(object value)
		{
			return (value as ExpressionInfo).IsInheritedValue();
		}

		/// <summary>
		/// Проверяет, разрешен ли визуализатор данных цвета для типа редактируемого объекта.
		/// </summary>
		/// <param name="context">Контекст</param>
		/// <param name="provider">Провайдер сервиса</param>
		/// <returns>Разрешен ли визуализатор</returns>
		private static bool NeedColorDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
		{
			// Without ColorVisualizerAttribute there is no visualizer, and null AllowTypes allows
			// every type. Otherwise the editable item's type, or the instance's type when there is
			// no item, must exactly equal a listed type.
			var attribute =
				context.PropertyDescriptor.Attributes[typeof(ColorVisualizerAttribute)]
					as ColorVisualizerAttribute;
			if (attribute == null)
			{
				return false;
			}

			if (attribute.AllowTypes == null)
			{
				return true;
			}

			var item = ContextServiceHelper.GetEditableItem(context, provider);
			var itemType = (item ?? context.Instance).GetType();
			return attribute.AllowTypes.Any(c => itemType == c);
		}
	}

	internal sealed class TransparentColorPickerTypeEditor : ColorPickerTypeEditor
	{
		/// <summary>
		/// ctor.
		/// </summary>
		public TransparentColorPickerTypeEditor() : base(true)
		{
		}
	}
}

/*
 * Implements a property-grid drop-down for color properties whose value is an ExpressionInfo or a
 * Color. EditValue gets the current expression through the overridable GetExpressionInfo and
 * evaluates a constant string expression into a starting Color. It then shows the shared color
 * drop-down and turns the chosen option (none, color, expression dialog, data visualizer or theme)
 * back into a property value, through CreateInstance or the property's converter. PaintValue
 * reuses GetExpressionInfo to paint a swatch. Subclasses override GetExpressionInfo,
 * CreateInstance and IsInheritedValue to handle compound values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorDropDown;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ColorTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Set again on every EditValue call. When the provider gives no editor service, editing
		/// falls back to the base UITypeEditor.
		/// </summary>
		private IWindowsFormsEditorService _winFormsEditorService;
		/// <summary>
		/// Tells the drop-down whether to offer a transparent choice. It is set only through the
		/// internal constructor.
		/// </summary>
		private readonly bool _supportsTransparent;

		public ColorTypeEditor()
			: this(false)
		{
		}

		internal ColorTypeEditor(bool supportsTransparent)
		{
			_supportsTransparent = supportsTransparent;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			_winFormsEditorService = provider.GetService<IWindowsFormsEditorService>();
			if (_winFormsEditorService == null)
			{
				return base.EditValue(context, provider, value);
			}

			bool supportsInheritedValueChoice = true;
			ExpressionInfo expressionInfo = GetExpressionInfo(context, value);
			Color origColor = Color.Empty;
			// Only a constant string expression can seed the drop-down. Any other expression, or a
			// string that FromHtml cannot parse, leaves origColor as Color.Empty.
			if (expressionInfo != null && expressionInfo.IsConstant && expressionInfo.ResultType == ExpressionResultType.String)
			{
				var evaluatorService = context.GetService<IExpressionEvaluatorService>();
				if (evaluatorService != null && !expressionInfo.IsEmptyExpression())
				{
					var colorStr = Convert.ToString(evaluatorService.Evaluate(expressionInfo));
					if (!string.IsNullOrEmpty(colorStr))
					{
						try
						{
							origColor = ColorTranslator.FromHtml(colorStr);
						}
						catch
						{
							origColor = Color.Empty;
						}

						//All known colors have own names so we should use name instead of RGB value.
						origColor = origColor.CheckKnownColors();
					}
				}
			}

			bool needDataVisualizer = NeedColorDataVisualizer(context, provider);
			ITheme theme = context.GetService<ITheme>();
			string value2 = null;
			// origColor and value2 are passed by ref so the drop-down can hand back the picked
			// color and the string that the Theme case converts.
			Choice choice = DropDown(_winFormsEditorService, theme, ref origColor, _supportsTransparent, ref value2, provider, supportsInheritedValueChoice, needDataVisualizer);

			switch (choice)
			{
				// With no pick, a null value stays null. Otherwise the current expression is
				// rebuilt through CreateInstance, and it is swapped for the literal Inherit
				// expression when IsInheritedValue reports the value as inherited.
				case Choice.None:
					if (value == null)
					{
						return null;
					}

					if (IsInheritedValue(value))
					{
						expressionInfo = ExpressionInfo.FromString("Inherit");
					}

					if (!supportsInheritedValueChoice)
					{
						return value;
					}

					return CreateInstance(context, expressionInfo);
				case Choice.Color:
					//All known colors have own names so we should use name instead of RGB value.
					origColor = origColor.CheckKnownColors();
					if (!supportsInheritedValueChoice)
					{
						return origColor;
					}

					string result = ColorTranslator.ToHtml(origColor);

					//Specific case for LightGray/LightGrey, we should use LightGray when we input this value in Drib-down editor
					if (result == "LightGrey")
					{
						result = "LightGray";
					}

					//If color is not known (e.g. user hex value), the name should be lowercase
					if (!origColor.IsKnownColor)
					{
						// For example, RGB 171,205,239 comes back from ToHtml as "#ABCDEF" and is
						// stored as "#abcdef".
						result = result.ToLower(CultureInfo.InvariantCulture);
					}

					string expressionInfoStr = (expressionInfo == null) ? null : expressionInfo.ToString();
					// A current expression of Transparent is blanked, so the comparison below
					// cannot match it and the result stays a literal color.
					if (Color.Transparent.Name.Equals(expressionInfoStr, System.StringComparison.OrdinalIgnoreCase))
					{
						expressionInfoStr = string.Empty;
					}

					// If the picked color's text matches the current expression, ignoring case,
					// and the value is inherited, Inherit is kept instead of storing the literal
					// color.
					if (result.Equals(expressionInfoStr, System.StringComparison.OrdinalIgnoreCase) && IsInheritedValue(value))
					{
						result = ExpressionInfo.FromString("Inherit");
					}

					return CreateInstance(context, ExpressionInfo.FromString(result));
				case Choice.Expression:
					{
						// The dialog starts from the converter's string form of the current value.
						// Cancel, or unchanged text on an inherited value, returns the original
						// object untouched.
						string oldValue = (value == null) ? string.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value);
						ExpressionForm ed = new ExpressionForm(context, provider) { Expression = oldValue };
						var uiService = context.GetService<IUIService>();
						if (uiService.ShowDialog(ed) == System.Windows.Forms.DialogResult.Cancel)
						{
							return value;
						}

						string newExpr = ed.Expression;
						if (newExpr.Equals(oldValue) && IsInheritedValue(value))
						{
							return value;
						}

						// Otherwise the edited text is parsed back through the property's
						// converter.
						return context.PropertyDescriptor.Converter.ConvertFromString(context, newExpr);
					}
				case Choice.DataVisualizer:
					{
						// Works like the expression case, but uses the data visualizer form set to
						// return a color. Cancel keeps the original value.
						DataVisualizerForm ed = new DataVisualizerForm(context.GetService<System.ComponentModel.Design.IDesignerHost>(), DataVisualizerReturnType.Color)
						{ Expression = (value == null) ? string.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value) };
						var uiService = context.GetService<IUIService>();
						if (uiService.ShowDialog(ed) != System.Windows.Forms.DialogResult.Cancel)
						{
							return context.PropertyDescriptor.Converter.ConvertFromString(context, ed.Expression);
						}

						return value;
					}
				case Choice.Theme:
					// For a theme pick, the converter parses value2 into the new value.
					return context.PropertyDescriptor.Converter.ConvertFromString(context, value2);
				default:
					// Any other choice re-reads the property's current value from the instance,
					// leaving it as it was.
					return context.PropertyDescriptor.GetValue(context.Instance);
			}
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			System.Type t = context.PropertyDescriptor.PropertyType;
			// A swatch is offered only for ExpressionInfo or Color properties.
			return t == typeof(ExpressionInfo) || t == typeof(Color);
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			 // A Color paints directly. An expression is evaluated to a string and parsed as an
			 // HTML color. Nothing is painted if the expression is empty, no evaluator exists or
			 // the result is an empty string.
			 Color? c = null;
			if (e.Value is Color)
			{
				c = (Color)e.Value;
			}
			else if (e.Value is ExpressionInfo)
			{
				ExpressionInfo expressionInfo = GetExpressionInfo(e.Context, e.Value);
				if (expressionInfo.IsEmptyExpression())
				{
					return;
				}

				var evaluatorService = e.Context == null ? null : e.Context.GetService<IExpressionEvaluatorService>();
				if (evaluatorService == null)
				{
					return;
				}

				var value = (string)evaluatorService.Evaluate(expressionInfo);
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						c = ColorTranslator.FromHtml(value);
					}
					catch
					{
						// An unparsable string still produces a value, Color.Empty, whose alpha is
						// zero.
						c = Color.Empty;
					}
				}
			}

			if (!c.HasValue)
			{
				return;
			}

			using (Brush b = new SolidBrush(c.Value))
			{
				e.Graphics.FillRectangle(b, e.Bounds);
			}
		}

		#region Overridable methods

		/// <summary>
		/// Accepts only ExpressionInfo values and normalizes them by converting to the converter's
		/// string form and parsing it again. A null context, descriptor or converter gives null.
		/// </summary>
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

			return ExpressionInfo.FromString(context.PropertyDescriptor.Converter.ConvertToString(context, value));
		}

		/// <summary>
		/// The base editor stores the expression itself, while subclasses wrap it in their own
		/// value type.
		/// </summary>
		protected virtual object CreateInstance(ITypeDescriptorContext context, ExpressionInfo expressionInfo)
		{
			return expressionInfo;
		}

		/// <summary>
		/// A value that is not an ExpressionInfo reaches the extension method as null, and that
		/// method decides the result.
		/// </summary>
		protected virtual bool IsInheritedValue(object value)
		{
			return (value as ExpressionInfo).IsInheritedValue();
		}

		/// <summary>
		/// The data visualizer option is offered only for properties marked with
		/// ColorVisualizerAttribute. When AllowTypes is set, the exact type of the edited item (or
		/// of the context instance when no item is found) must appear in it, and a subclass does
		/// not match.
		/// </summary>
		private static bool NeedColorDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
		{
			var visualizerAttribute = context.PropertyDescriptor.Attributes[typeof(ColorVisualizerAttribute)] as ColorVisualizerAttribute;
			if (visualizerAttribute == null)
			{
				return false;
			}

			if (visualizerAttribute.AllowTypes == null)
			{
				return true;
			}

			object item = DesignerServiceHelper.GetEditableItem(context, provider);
			System.Type itemType = (item ?? context.Instance).GetType();
			return visualizerAttribute.AllowTypes.Any(type => itemType == type);
		}

		#endregion
	}
}

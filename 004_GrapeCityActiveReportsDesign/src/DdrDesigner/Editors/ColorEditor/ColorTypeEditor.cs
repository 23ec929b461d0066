/*
 * Provides a drop-down editor for report color properties whose values can be plain Color values,
 * ExpressionInfo expressions or BorderColorDesigner wrappers. EditValue turns the current value
 * into a starting Color and decides whether expressions are allowed. It then opens ColorDropDown
 * and maps the user's choice back into the property's own type. That choice can be a picked color,
 * an expression dialog, a data visualizer dialog or a theme color name. PaintValue draws the
 * swatch shown beside the property by evaluating or unboxing the value.
 */
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rdl.Themes;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor
{
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class ColorTypeEditor : UITypeEditor
	{
        /// <summary>
        /// Set again on every EditValue call from that call's provider, so it refers to the service
        /// of the most recent edit session.
        /// </summary>
        private IWindowsFormsEditorService _winFormsEditorService;
		/// <summary>
		/// Passed to ColorDropDown on each edit; the public parameterless constructor leaves it
		/// false.
		/// </summary>
		private readonly bool _supportsTransparent;

		public ColorTypeEditor() : this(false) { }

		internal ColorTypeEditor(bool supportsTransparent)
		{
			this._supportsTransparent = supportsTransparent;
		}

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
			return UITypeEditorEditStyle.DropDown;
		}

        /// <summary>
        /// Returns the unchanged value whenever the user cancels or nothing is chosen, so the
        /// property is only rewritten on an explicit selection.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || provider == null)
                return base.EditValue(context, provider, value);

            _winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (_winFormsEditorService == null)
                return base.EditValue(context, provider, value);

            // allowExpression decides the result type: when false, a picked color comes back as a
            // Color rather than an expression string.
            var allowExpression = true;
            var isBorderColor = false;
            ExpressionInfo _EInfo = null;
            // Border color properties are wrapped in BorderColorDesigner, so every result on that
            // path is rewrapped before it is returned.
            if (context.PropertyDescriptor.PropertyType == typeof(BorderColorDesigner))
            {
                isBorderColor = true;
            }
            if (value is ExpressionInfo)
            {
                _EInfo = (value as ExpressionInfo);
            }
            else if (value is BorderColorDesigner)
            {
                // Only the Default expression of the border wrapper is edited; a new wrapper is
                // built from the result.
                _EInfo = (value as BorderColorDesigner)?.Default;
            }
            else if (value == null)
            {
                // A multi-selection arrives as an enumerable of instances; a single instance is
                // wrapped in an array so one check covers both cases.
                var instances = context.Instance as IEnumerable<object> ?? new[] { context.Instance };
                allowExpression= typeof(ExpressionInfo) == context.PropertyDescriptor.PropertyType ||
                    instances.FirstOrDefault(c => c is ReportItem || (c is TableColumn) || (c is TableRow) ||
                    (c is MatrixColumn) || (c is MatrixRow))!=null;
            }
            else if (value is Color)
            {
                allowExpression = false;
            }
			else
			{
				// Any other value type is not editable here, so the current property value is
				// returned untouched.
				return context.PropertyDescriptor.GetValue(context.Instance);
			}

			Color color = Color.Empty;
			// Only constant string expressions give a preview color; for a computed expression the
			// drop-down starts from Color.Empty.
			if (_EInfo != null && _EInfo.IsConstant && _EInfo.ResultType == ExpressionResultType.String)
			{
                if (ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService service &&
				    !_EInfo.IsEmptyExpression())
				{
					var colorStr = Convert.ToString(service.Evaluate(_EInfo));
					if (!string.IsNullOrEmpty(colorStr))
					{
						try
						{
							color = ColorTranslator.FromHtml(colorStr);
						}
						catch
						{
							// A string that is not a valid HTML color or name falls back to
							// Color.Empty instead of aborting the edit.
							color = Color.Empty;
						}
						color = color.CheckKnownColors();
					}
				}
			}
			else if(allowExpression==false)
			{
				// A null value that does not allow expressions starts from Color.Empty, because
				// unboxing null would throw.
				color = value != null ? (Color)value : Color.Empty;
			}

            var isTextItem = false;
            // The text-item lookup runs only for properties marked with ColorVisualizerAttribute;
            // otherwise isTextItem stays false.
            var colorVisualizerAttribute = context.PropertyDescriptor.Attributes[typeof(ColorVisualizerAttribute)] as ColorVisualizerAttribute;
            if (colorVisualizerAttribute != null)
                isTextItem = IsTextItem(context);

            var theme = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme;
            string chooseColor = null;
            // color and chooseColor are passed by ref: color returns the picked color and
            // chooseColor returns the theme color name for the Theme choice.
            var choice = ColorDropDown.DropDown(_winFormsEditorService, theme, ref color, this._supportsTransparent, ref chooseColor, provider, allowExpression, isTextItem);
            if (choice == ColorDropDown.Choice.None)
			{
                if (allowExpression)
                {
                    if (isBorderColor)
                    {
                        return new BorderColorDesigner(_EInfo);
                    }
                    return _EInfo;
                }
                return value;
			}
			else if (choice == ColorDropDown.Choice.Color)
			{
				string s = null;
				// Expression results are written as HTML color strings, so the color is first
				// normalized to a known color where one matches.
				color = color.CheckKnownColors();
                if (!allowExpression)
					return color;
				s = ColorTranslator.ToHtml(color);
                // Replaces the "LightGrey" spelling from the translator with "LightGray" so the
                // stored name matches the known color.
                if (s == "LightGrey")
                {
                    s = "LightGray";
                }
                // Transparent is stored as an empty string, giving an empty expression rather than
                // a named color.
                if (color == Color.Transparent)
				{
					s = "";
				}
                // Only hex values are lowercased and known names keep their case; for example,
                // ARGB (255,171,205,239) becomes "#ABCDEF" and is stored as "#abcdef".
                if (!color.IsKnownColor)
                {
                    s = s.ToLower( System.Globalization.CultureInfo.InvariantCulture);
                }

                if (!isBorderColor)
                {
                    return ExpressionInfo.FromString(s);
                }
                else
                {
                    return new BorderColorDesigner(ExpressionInfo.FromString(s));
                }
			}
			else if (choice == ColorDropDown.Choice.Expression)
			{
				// The dialog is seeded with the current value as text, and its result goes back
				// through the property's converter so the returned object has the property's type.
				var form = new ExpressionForm(context, provider);
                if (value == null)
				    form.Expression = string.Empty;
				else
				    form.Expression = context.PropertyDescriptor.Converter.ConvertToString(context, value);

                var uiService = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService;
                var dr = uiService.ShowDialog(form);
				if (dr == DialogResult.Cancel)
				{
					return value;
				}
				return context.PropertyDescriptor.Converter.ConvertFromString(context, form.Expression);
			}
            else if(choice == ColorDropDown.Choice.DataVisualizer)
            {
                // Uses the same flow as the expression dialog, but the form is built from the
                // designer host and asked for a color result.
                var form = new DataVisualizerForm(ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost, DataVisualizerReturnType.Color);
                if (value == null)
                    form.Expression = string.Empty;
                else
                    form.Expression = context.PropertyDescriptor.Converter.ConvertToString(context, value);

                var uiService = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService;
                var dr = uiService.ShowDialog(form);
                if (dr == DialogResult.Cancel)
                {
                    return value;
                }
                return context.PropertyDescriptor.Converter.ConvertFromString(context, form.Expression);
            }
			else
                if (choice == ColorDropDown.Choice.Theme)
                {
                    // The theme color name from the drop-down is turned into the property type by
                    // the same converter used for expressions.
                    return context.PropertyDescriptor.Converter.ConvertFromString(context, chooseColor);
                }
			// Reached for any choice not handled above, and leaves the property as it is.
			return context.PropertyDescriptor.GetValue(context.Instance);
		}

		/// <summary>
		/// No swatch is painted for other property types, including BorderColorDesigner.
		/// </summary>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			Type propertyType = context.PropertyDescriptor.PropertyType;
			if (propertyType == typeof(ExpressionInfo) || propertyType == typeof(Color)) return true;
			return false;
		}

        /// <summary>
        /// An expression is evaluated and its text parsed as an HTML color; an empty or unevaluable
        /// expression paints nothing, and a string that fails to parse paints with Color.Empty.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
			Color c;
            if (e.Value is ExpressionInfo)
            {
                var expr = e.Value as ExpressionInfo;
                if (ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), e.Context) is IExpressionEvaluatorService service &&
                    !expr.IsEmptyExpression())
                {
                    var colorStr = (string)service.Evaluate(expr);
                    if (!string.IsNullOrEmpty(colorStr))
                    {
                        try
                        {
                            c = ColorTranslator.FromHtml(colorStr);
                        }
                        catch (Exception)
                        {
                            c = Color.Empty;
                        }
                        using (Brush brush = new SolidBrush(c))
                        {
                            e.Graphics.FillRectangle(brush, e.Bounds);
                        }
                    }
                }
            }
            else if (e.Value is Color)
			{
                c = (Color)e.Value;
                using (Brush brush = new SolidBrush(c))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
			}
		}

        /// <summary>
        /// Resolves the edited report item first from the context instance, taking the parent of a
        /// child object. Failing that, it uses the designer's primary selection. It returns true
        /// only when the resolved item is a TextItem.
        /// </summary>
        private static bool IsTextItem(ITypeDescriptorContext context)
        {
            var reportItem = default(ReportItem);
            if (context.Instance != null)
            {
                reportItem = context.Instance as ReportItem;
                if (reportItem == null)
                {
                    var reportItemChild = context.Instance as IReportItemChild;
                    if (reportItemChild != null)
                        reportItem = reportItemChild.Parent;
                }
            }

            // Used when the context instance is neither a report item nor a child of one.
            if (reportItem == null)
            {
                var designer = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
                if (designer != null)
                {
                    var selSvc = designer.GetService(typeof(ISelectionService)) as ISelectionService;
                    if (selSvc == null)
                    {
	                    // Without a selection service the item cannot be found, so the property is
	                    // treated as not belonging to a text item.
	                    return false;
                    }
                    reportItem = selSvc.PrimarySelection as ReportItem;
                    if (reportItem == null)
                    {
                        var reportItemChild = selSvc.PrimarySelection as IReportItemChild;
                        if (reportItemChild != null)
                            reportItem = reportItemChild.Parent;
                    }
                }
            }

            return reportItem != null && reportItem is TextItem;
        }
    }
}

/*
 * Drop-down color editor for report properties held as a Color or an ExpressionInfo. EditValue
 * reads the current value as an expression and evaluates a constant text expression to seed the
 * drop-down's color. It then maps the user's choice (plain color, expression dialog, data
 * visualizer, theme color or none) to a new value. The virtual GetExpressionInfo, CreateInstance
 * and IsInheritedValue hooks let subclasses convert between their own value type and a single
 * expression. PaintValue draws the grid swatch by the same evaluate-and-parse path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorDropDown;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A drop-down color editor that also offers expressions, themes and data visualizers.
    /// </summary>
    internal class ColorTypeEditor2 : UITypeEditor
    {
        /// <summary>
        /// Set again at the start of each EditValue call and passed on to the drop-down.
        /// </summary>
        private IWindowsFormsEditorService _winFormsEditorService;
        /// <summary>
        /// Passed to the drop-down to decide whether a transparent choice is offered; the public
        /// constructor sets it to false.
        /// </summary>
        private readonly bool _supportsTransparent;

        /// <summary>
        /// Constructs an instance of the ColorTypeEditor2 class.
        /// </summary>
        public ColorTypeEditor2()
            : this(false)
        {
        }

        /// <summary>
        /// Used by subclasses that need the transparent choice.
        /// </summary>
        internal ColorTypeEditor2(bool supportsTransparent)
        {
            _supportsTransparent = supportsTransparent;
        }

        /// <inheritdoc />
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Makes the property grid show an arrow button that calls EditValue.
            return UITypeEditorEditStyle.DropDown;
        }

        /// <inheritdoc />
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without an editor service no drop-down can be shown, and the base UITypeEditor
            // returns the value unchanged.
            _winFormsEditorService = provider.FindService<IWindowsFormsEditorService>();
            if (_winFormsEditorService == null)
            {
                return base.EditValue(context, provider, value);
            }

            bool hasExpressionMenu = true;
            var expInfo = GetExpressionInfo(context, value);

            var currentColor = Color.Empty;
            // Only a constant text expression is evaluated to a starting color; any other value
            // opens the drop-down with Color.Empty.
            if (expInfo != null && expInfo.IsConstant && expInfo.ResultType == ExpressionResultType.Text)
            {
                // it is possible this editor does not have access to an IExpressionEvaluatorService
                var expressionEvaluator = StyleConverterExtensions.GetService<IExpressionEvaluatorService>(context);
                if (expressionEvaluator != null && !ReportDesignHelpers.IsEmptyExpression(expInfo))
                {
                    string html = Convert.ToString(expressionEvaluator.Evaluate(expInfo));
                    if (!string.IsNullOrEmpty(html))
                    {
                        try
                        {
                            // FromHtml accepts names such as "Red" or hex such as "#ff8000" and
                            // throws on other text; any failure falls back to Color.Empty.
                            currentColor = ColorTranslator.FromHtml(html);
                        }
                        catch
                        {
                            currentColor = Color.Empty;
                        }
                        currentColor = ReportDesignHelpers.CheckKnownColors(currentColor);
                    }
                }
            }

            var supportsColor = NeedColorDataVisualizer(context, provider);

            var themeService = StyleConverterExtensions.GetService<ITheme>(context);
            string themeColor = null;
            // Returns which kind of choice was made and fills currentColor or themeColor through
            // the ref arguments.
            var choice = ColorDropDown.DropDown(_winFormsEditorService, themeService, ref currentColor, _supportsTransparent, ref themeColor, provider, hasExpressionMenu, supportsColor);
            switch (choice)
            {
                // Dismissed without a choice: a null value stays null, an inherited value is
                // rebuilt from the "Inherit" expression, and anything else is rebuilt from the
                // expression read at the start.
                case Choice.None:
                    if (value == null)
                    {
                        return null;
                    }

                    if (IsInheritedValue(value))
                    {
                        expInfo = ExpressionInfo.FromString("Inherit");
                    }

                    if (!hasExpressionMenu)
                    {
                        return value;
                    }

                    return CreateInstance(context, expInfo);
                case Choice.Color:
                    {
                        currentColor = ReportDesignHelpers.CheckKnownColors(currentColor);
                        if (!hasExpressionMenu)
                        {
                            return currentColor;
                        }

                        // ToHtml gives the color's name for known colors and "#rrggbb" otherwise.
                        string htmlColor = ColorTranslator.ToHtml(currentColor);
                        // ColorTranslator.ToHtml spells the known LightGray color as "LightGrey";
                        // this maps it back to the "LightGray" name.
                        if (htmlColor == "LightGrey")
                        {
                            htmlColor = "LightGray";
                        }

                        // Custom colors are lower-cased, e.g. "#FF8000" becomes "#ff8000"; named
                        // colors keep their casing.
                        if (!currentColor.IsKnownColor)
                        {
                            htmlColor = htmlColor.ToLower(CultureInfo.InvariantCulture);
                        }

                        var curColor = expInfo?.ToString();
                        // A current value of "Transparent" is blanked so it never matches the
                        // chosen color in the check below.
                        if (Color.Transparent.Name.Equals(curColor, StringComparison.OrdinalIgnoreCase))
                        {
                            curColor = string.Empty;
                        }

                        // Picking the color already shown on an inherited value keeps "Inherit"
                        // instead of turning it into an explicit color.
                        if (htmlColor.Equals(curColor, StringComparison.OrdinalIgnoreCase) && IsInheritedValue(value))
                        {
                            htmlColor = (string)ExpressionInfo.FromString("Inherit");
                        }

                        return CreateInstance(context, ExpressionInfo.FromString(htmlColor));
                    }
                case Choice.Expression:
                    {
                        // The current value is turned into text by the property's converter, so
                        // the dialog edits the same text the grid shows.
                        string val = value == null ? string.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value);
                        var dlg = new ExpressionForm(context, provider) { Expression = val };
                        var uiService = StyleConverterExtensions.GetService<IUIService>(context);
                        // Cancel keeps the original object.
                        if (uiService.ShowDialog(dlg) == DialogResult.Cancel)
                        {
                            return value;
                        }

                        string newVal = dlg.Expression;

                        //// Do not convert it when the value is not changed.
                        if (newVal.Equals(val) && IsInheritedValue(value))
                        {
                            return value;
                        }

                        // The edited text becomes the new value through the property's converter.
                        return context.PropertyDescriptor.Converter.ConvertFromString(context, newVal);
                    }
                case Choice.DataVisualizer:
                    {
                        // Works like the expression branch but uses the data visualizer dialog,
                        // asked for a color result; Cancel keeps the original value.
                        var dlg = new DataVisualizerForm(StyleConverterExtensions.GetService<System.ComponentModel.Design.IDesignerHost>(context), DataVisualizerReturnType.Color)
                        {
                            Expression = value == null ? string.Empty : context.PropertyDescriptor.Converter.ConvertToString(context, value)
                        };

                        var uiService = StyleConverterExtensions.GetService<IUIService>(context);
                        return uiService.ShowDialog(dlg) == DialogResult.Cancel ? value : context.PropertyDescriptor.Converter.ConvertFromString(context, dlg.Expression);
                    }
                case Choice.Theme:
                    // themeColor holds the text the drop-down set for the chosen theme color,
                    // converted like typed text.
                    return context.PropertyDescriptor.Converter.ConvertFromString(context, themeColor);
                default:
                    // Any other choice re-reads the property's current value from the edited
                    // instance.
                    return context.PropertyDescriptor.GetValue(context.Instance);
            }
        }

        /// <inheritdoc />
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Swatches are drawn only for properties typed as ExpressionInfo or Color.
            var type = context.PropertyDescriptor.PropertyType;
            return type == typeof(ExpressionInfo) || type == typeof(Color);
        }

        /// <inheritdoc />
        public override void PaintValue(PaintValueEventArgs e)
        {
            System.Drawing.Color? color = null;
            if (e.Value is System.Drawing.Color)
            {
                color = (System.Drawing.Color)e.Value;
            }
            else if (e.Value is ExpressionInfo)
            {
                // Goes through the overridable GetExpressionInfo so subclasses control which
                // expression is painted.
                var expInfo = GetExpressionInfo(e.Context, e.Value);
                if (ReportDesignHelpers.IsEmptyExpression(expInfo))
                {
                    return;
                }

                // it is possible this editor does not have access to an IExpressionEvaluatorService
                var expressionEvaluator = e.Context == null ? null : StyleConverterExtensions.GetService<IExpressionEvaluatorService>(e.Context);
                // Without an evaluator the swatch is left blank rather than guessed.
                if (expressionEvaluator == null)
                {
                    return;
                }

                string html = (string)expressionEvaluator.Evaluate(expInfo);
                if (!string.IsNullOrEmpty(html))
                {
                    try
                    {
                        color = ColorTranslator.FromHtml(html);
                    }
                    catch
                    {
                        // Unparsable text paints Color.Empty, whose alpha is 0, so the fill shows
                        // nothing.
                        color = System.Drawing.Color.Empty;
                    }
                }
            }

            // Neither a Color nor a parsed expression: nothing is drawn.
            if (!color.HasValue)
            {
                return;
            }

            using (Brush brush = new SolidBrush(color.Value))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        }

        /// <summary>
        /// Gets <see cref="ExpressionInfo"/> from the specified value.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>The expression info.</returns>
        protected virtual ExpressionInfo GetExpressionInfo(ITypeDescriptorContext context, object value)
        {
            // Returns null for non-expression values or a missing converter; otherwise a fresh
            // ExpressionInfo parsed from the converter's text of the value.
            if ((value as ExpressionInfo) == null)
            {
                return null;
            }

            if (context == null || context.PropertyDescriptor == null || context.PropertyDescriptor.Converter == null)
            {
                return null;
            }

            string str = context.PropertyDescriptor.Converter.ConvertToString(context, value);
            return ExpressionInfo.FromString(str);
        }

        /// <summary>
        /// Creates a new instance for editing by IComponent system.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="expInfo">The expression info</param>
        /// <returns>A new instance.</returns>
        protected virtual object CreateInstance(ITypeDescriptorContext context, ExpressionInfo expInfo)
        {
            // The base editor stores the expression itself; subclasses wrap it in their own value
            // type.
            return expInfo;
        }

        /// <summary>
        /// Determines whether the specified object is inherited.
        /// </summary>
        /// <param name="value">An instance for check.</param>
        /// <returns>True if the instance is inherited, otherwise false.</returns>
        protected virtual bool IsInheritedValue(object value)
        {
            return (value as ExpressionInfo).IsInheritedValue();
        }

        private static bool NeedColorDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
        {
            // No ColorVisualizerAttribute on the property means the data visualizer choice is not
            // offered.
            var colorVisualizerAtt = context.PropertyDescriptor.Attributes[typeof(ColorVisualizerAttribute)] as ColorVisualizerAttribute;
            if (colorVisualizerAtt == null)
            {
                return false;
            }

            // The stroke style is StrokeStyle, it is inefficient to get instance for property attributes.
            if (colorVisualizerAtt.AllowTypes == null)
            {
                // A null AllowTypes enables the choice for every item without looking up the
                // edited instance.
                return true;
            }

            var item = DesignerServiceHelper.GetEditableItem(context, provider);
            // Uses the editable item when one is found, otherwise the context instance. The type
            // must equal an allowed type exactly; a subclass of an allowed type does not match.
            var itemType = (item ?? context.Instance).GetType();
            return colorVisualizerAtt.AllowTypes.Any(by => itemType == by);
        }
    }
}

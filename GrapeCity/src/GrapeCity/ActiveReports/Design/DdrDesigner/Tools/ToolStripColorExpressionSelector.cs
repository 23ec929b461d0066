/*
 * Toolbar button that lets the user choose a color and yields it as an ExpressionInfo. SelectValue
 * opens ColorDropDown and turns the chosen color, expression or theme entry into an expression. It
 * returns null when nothing is chosen. Value holds the current expression, which starts as White
 * and prefills the expression dialog. Services are looked up first in the supplied provider, then
 * through the base item.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Linq;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class ToolStripColorExpressionSelector : ToolStripDropDownButtonEx
    {
        private ExpressionInfo _value;
        private readonly System.IServiceProvider _serviceProvider;

        private const System.Drawing.KnownColor InitialValue = System.Drawing.KnownColor.White;

        public ToolStripColorExpressionSelector(System.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _value = ExpressionInfo.FromString(InitialValue.ToString());
            ShowDropDownArrow = false;
        }

        protected override System.Drawing.Size DefaultSize => new System.Drawing.Size(20, 22);

        protected override object? SelectValue()
        {
            IWindowsFormsEditorService editorService = GetService<IWindowsFormsEditorService>() ?? throw new System.InvalidOperationException("Failed to get WinForms editor service");
            ITheme theme = GetService<ITheme>();
            System.Drawing.Color colorValue = System.Drawing.Color.Empty;
            string? colorName = null;
            // For Color, the name is made from ColorTranslator.ToHtml and normalized: LightGrey
            // becomes LightGray, Transparent becomes the empty string, and custom colors are
            // lower-cased, so RGB 171,205,239 gives "#ABCDEF", then "#abcdef".
            switch (ColorDropDown.DropDown(editorService, theme, ref colorValue, true, ref colorName, this, true, false))
            {
                case ColorDropDown.Choice.None:
                    return null;
                case ColorDropDown.Choice.Color:
                    colorValue = ReportDesignHelpers.CheckKnownColors(colorValue);
                    // Convert java color names to .NET color names
                    colorName = System.Drawing.ColorTranslator.ToHtml(colorValue);
                    if (colorName == "LightGrey")
                        colorName = "LightGray";
                    // In DD classes transparent color is an empty string.
                    if (colorValue == System.Drawing.Color.Transparent)
                        colorName = "";
                    // Custom colors always should be converted to lower case.
                    if (!colorValue.IsKnownColor)
                        colorName = colorName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    return ExpressionInfo.FromString(colorName);
                // The expression dialog opens with the current value as text and the standard
                // colors as suggestions; any result other than Cancel is parsed by the
                // transparent-aware converter.
                case ColorDropDown.Choice.Expression:
                    IDesignerHost designerService = GetService<IDesignerHost>() ?? throw new System.InvalidOperationException("Failed to get IDesignerHost");
                    ExpressionForm ef = new ExpressionForm(designerService, StandardColors)
                    {
                        Expression = _value == null ? string.Empty : Converter.ConvertToString(_value)
                    };
                    IUIService service = GetService<IUIService>() ?? throw new System.InvalidOperationException("Failed to get UI service");
                    if (service.ShowDialog(ef) != System.Windows.Forms.DialogResult.Cancel)
                        return Converter.ConvertFromString(ef.Expression);
                    return null;
                case ColorDropDown.Choice.Theme:
                    return Converter.ConvertFromString(colorName);
                default:
                    // Any other choice keeps the current value unchanged.
                    return _value;
            }
        }

        internal override object? Value
        {
            get { return _value; }
            // The setter accepts null or an ExpressionInfo; any other type throws
            // InvalidCastException.
            set { _value = (ExpressionInfo) value; }
        }

        private static System.Collections.ICollection StandardColors => ColorListBox.GetColors(true)
            .Select(color => ExpressionInfo.FromString(color.Name)).ToArray();

        private ColorTransparentExpressionInfoConverter Converter =>
            new ColorTransparentExpressionInfoConverter();

        /// <summary>
        /// The constructor's service provider takes priority; the base lookup is used only when it
        /// returns nothing of type T.
        /// </summary>
        private T? GetService<T>() where T : class
        {
            T? service = _serviceProvider.GetService(typeof(T)) as T;
            if (service == null)
                service = base.GetService(typeof(T)) as T;
            return service;
        }
    }
}

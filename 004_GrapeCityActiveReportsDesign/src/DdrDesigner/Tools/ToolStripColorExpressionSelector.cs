/*
 * A tool-strip drop-down button that lets the user pick a color as an ExpressionInfo value, which
 * starts as White. SelectValue opens a color drop-down and turns the choice into a new value: a
 * plain color becomes its HTML-style name, an expression comes from a dialog seeded with the
 * current value, and a theme color is parsed by the transparency-aware converter. Cancelled
 * choices return null. Services are looked up in the provider given at construction first and then
 * through the component's own GetService.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class ToolStripColorExpressionSelector : Design.Controls.ToolStripDropDownButtonEx
    {
        private const KnownColor InitialValue = KnownColor.White;

        private ExpressionInfo _value;
        private readonly IServiceProvider _serviceProvider;

        public ToolStripColorExpressionSelector(IServiceProvider serviceProvider)
        {
            this._serviceProvider = serviceProvider;
            this._value = ExpressionInfo.FromString(InitialValue.ToString());
            ShowDropDownArrow = false;
        }

        protected override Size DefaultSize
        {
            get
            {
                return new Size(20, 22);
            }
        }

        protected override object SelectValue()
        {
            var editorService = GetService<IWindowsFormsEditorService>();
            if (editorService == null)
            {
                throw new InvalidOperationException("Failed to get WinForms editor service");
            }
            var theme = GetService<ITheme>();
            var selectedColor = Color.Empty;
            string themeClr = null;
            // Each call starts with an empty color and no theme name; the drop-down fills in
            // whichever one matches the choice made.
            switch (ColorDropDown.DropDown(editorService, theme, ref selectedColor, true, ref themeClr, this, true, false))
            {
                case ColorDropDown.Choice.None:
                    return null;
                case ColorDropDown.Choice.Color:
                    selectedColor = DesignerUtilities.CheckKnownColors(selectedColor);

                    // After CheckKnownColors, ToHtml gives a name such as "Red" for a known color
                    // and a hex string otherwise. Hex text is lowercased, e.g. #FF8000 becomes
                    // #ff8000, and Transparent maps to empty text.
                    themeClr = ColorTranslator.ToHtml(selectedColor);
                    // ToHtml spells this color LightGrey; it is stored with the LightGray spelling
                    // instead.
                    if(themeClr == "LightGrey")
                    {
                        themeClr = "LightGray";
                    }
                    if (selectedColor == Color.Transparent)
                    {
                        themeClr = string.Empty;
                    }
                    if (!selectedColor.IsKnownColor)
                    {
                        themeClr = themeClr.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return ExpressionInfo.FromString(themeClr);
                case ColorDropDown.Choice.Expression:
                    var designer = GetService<System.ComponentModel.Design.IDesignerHost>();
                    if (designer == null)
                    {
                        throw new InvalidOperationException("Failed to get IDesignerHost");
                    }
                    // The dialog is seeded with the current value as text and offered the standard
                    // color names. Cancel returns null; otherwise the edited text is parsed by the
                    // converter.
                    var expressionForm = new Design.DdrDesigner.Dialogs.ExpressionForm(designer, StandardColors)
                    {
                        Expression = _value == null ? string.Empty : Converter.ConvertToString(_value)
                    };
                    var uiService = GetService<IUIService>();
                    if (uiService == null)
                    {
                        throw new InvalidOperationException("Failed to get UI service");
                    }
                    if (uiService.ShowDialog(expressionForm) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return null;
                    }
                    return Converter.ConvertFromString(expressionForm.Expression);
                case ColorDropDown.Choice.Theme:
                    return Converter.ConvertFromString(themeClr);
                // Any other choice keeps the current value.
                default:
                    return _value;
            }
        }

        internal override object Value
        {
            get { return _value; }
            // The setter casts, so assigning anything other than an ExpressionInfo or null throws.
            set { _value = (ExpressionInfo)value; }
        }

        private static ICollection StandardColors
        {
            // The list of standard color expressions is rebuilt on every read.
            get { return Design.DdrDesigner.Dialogs.ColorListBox.GetColors(true).Select(c => ExpressionInfo.FromString(c.Name)).ToArray(); }
        }

        private ColorTransparentExpressionInfoConverter Converter
        {
            // A new converter instance is created on every access.
            get { return new ColorTransparentExpressionInfoConverter(); }
        }

        private T GetService<T>()
            where T : class
        {
            // The constructor's provider wins; the component's own GetService is the fallback, and
            // null is returned when neither one has the service.
            var service = _serviceProvider.GetService(typeof(T)) as T;
            if (service == null)
            {
                service = this.GetService(typeof(T)) as T;
            }
            return service;
        }

    }
}

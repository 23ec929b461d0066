/*
 * Builds a grid editor for a report item's text style, with cells for font family, style, size and
 * color. Size, style and color use bound property editors. The font family uses an owner-drawn
 * combo box whose first item is reserved for an expression, and the remaining items are the
 * converter's standard font expressions. Picking the first item opens an expression dialog through
 * the designer host's IUIService. The chosen item is written back to the family property, and
 * _fontFamilyExpression keeps the current value between selections.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.Resources.Dashboard;

    internal sealed partial class TextStyleEditor : DdrDesigner.Services.UI.DesignerActionUI.Controls.TableLayoutContainer
    {
        private ControlRendering ControlRendering
        {
            get
            {
                // Every access creates a new ControlRendering, so the draw handler builds a new
                // one each time it reads colors.
                return new ControlRendering(_serviceProvider, null);
            }
        }

        public TextStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor textStyleProperty) : base(serviceProvider, reportItem, false, 2, 2)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
            // An IDesignerHost is required because the expression dialog and the IUIService that
            // shows it are both reached through it.
            _host = ((IServiceProvider)serviceProvider).GetService(typeof(IDesignerHost)) as IDesignerHost ?? throw new ArgumentException("IDesignerHost is not available.", "serviceProvider");
            _reportItem = reportItem ?? throw new ArgumentNullException("reportItem");
            _textStyleProperty = textStyleProperty ?? throw new ArgumentNullException("textStyleProperty");
            ((Control)this).Dock = DockStyle.Fill;
            InitializeComponent();
        }

        /// <summary>
        /// The sub-property descriptors come from the text-style value's converter. Only the family
        /// descriptor is kept in a field, because the combo handlers need it later to write the
        /// selection back.
        /// </summary>
        protected override void CreateControls(object parentObj)
        {
            object value = _textStyleProperty.GetValue(_reportItem);
            PropertyDescriptorCollection properties = _textStyleProperty.Converter.GetProperties(value);
            _familyProp = properties[TextStyleProperties.FontFamilyPropertyName];
            PropertyDescriptor propertyDescriptor = properties[TextStyleProperties.FontSizePropertyName];
            PropertyDescriptor propertyDescriptor2 = properties[TextStyleProperties.FontStylePropertyName];
            PropertyDescriptor propertyDescriptor3 = properties[TextStyleProperties.FontColorPropertyName];
            StackPanel stackPanel = new StackPanel
            {
                Margin = Padding.Empty
            };
            LabelText = Resources.TextStyleCaption;
            _fontFamilyConverter = new FontFamilyExpressionInfoConverter();
            LabelEx labelEx = new LabelEx(_serviceProvider, null)
            {
                Dock = DockStyle.Top,
                Text = Resources.TextStyleFamilyLabel,
                TextAlign = ContentAlignment.BottomLeft,
                Margin = Padding.Empty
            };
            // The family uses a combo box instead of a PropertyEditor because its first entry
            // opens an expression dialog and its items are drawn by hand.
            ComboBoxEx fontFamily = new ComboBoxEx(_serviceProvider, null)
            {
                Dock = DockStyle.Top,
                Margin = Padding.Empty
            };

            _fontFamily = fontFamily;
            _fontFamily.SelectionChangeCommitted += OnFontFamilySelectionChangeCommitted;
            _fontFamily.DrawItem += OnFontFamilyDrawItem;

            stackPanel.Controls.Add(labelEx);
            stackPanel.Controls.Add(_fontFamily);
            // PopulateFontFamily needs _fontFamilyConverter and _fontFamily to exist, so this call
            // has to come after both are created.
            PopulateFontFamily((ExpressionInfo)_familyProp.GetValue(_reportItem));

            PropertyEditor propertyEditor = new PropertyEditor(_serviceProvider, Resources.TextStyleSizeLabel, BindingFactory.Create(propertyDescriptor, _reportItem));
            PropertyEditor propertyEditor2 = new PropertyEditor(_serviceProvider, Resources.TextStyleStyleLabel, BindingFactory.Create(propertyDescriptor2, _reportItem));
            PropertyEditor propertyEditor3 = new PropertyEditor(_serviceProvider, Resources.TextStyleColorLabel, BindingFactory.Create(propertyDescriptor3, _reportItem));
            // The first index is the grid row. The family stack and style go on the top row, and
            // size and color go on the bottom row.
            Editors[0, 0] = stackPanel;
            Editors[0, 1] = propertyEditor2;
            Editors[1, 0] = propertyEditor;
            Editors[1, 1] = propertyEditor3;
        }

        /// <summary>
        /// Each item is drawn in two columns: a 30-pixel sample of the font at the left, then the
        /// item text starting at x = 30. A selected item gets a filled background, a border and a
        /// divider line at x = 29.
        /// </summary>
        private void OnFontFamilyDrawItem(object sender, DrawItemEventArgs e)
        {
            if ((e.State & DrawItemState.Selected) != 0)
            {
                Rectangle bounds = e.Bounds;
                using (Brush brush = new SolidBrush(ControlRendering.Colors.Selected))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
                // DrawRectangle covers width + 1 and height + 1 pixels, so shrinking by one keeps
                // the border inside the item bounds.
                bounds.Height--;
                bounds.Width--;
                using (Pen pen = new Pen(ControlRendering.Colors.SelectedText))
                {
                    e.Graphics.DrawRectangle(pen, bounds);
                    e.Graphics.DrawLine(pen, 29, bounds.Location.Y, 29, bounds.Location.Y + bounds.Height);
                }
            }
            else
            {
                e.DrawBackground();
            }
            // The index is range-checked because WinForms can raise DrawItem with an index of −1.
            // Items that are not ExpressionInfo get only a background and a focus rectangle.
            if (e.Index >= 0 && e.Index < _fontFamily.Items.Count && _fontFamily.Items[e.Index] is ExpressionInfo expressionInfo)
            {
                string text;
                // Item 0 is the expression entry. It shows _expressionString and draws no font
                // sample.
                if (e.Index != 0)
                {
                    text = _fontFamilyConverter.ConvertToString(expressionInfo);
                    using (Brush brush2 = new SolidBrush(ControlRendering.Colors.SelectedText))
                    {
                        e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
                        RectangleF layoutRectangle = new RectangleF(e.Bounds.X, e.Bounds.Y, 30f, e.Bounds.Height);
                        DrawSampleText(text, e, _sampleText, brush2, layoutRectangle);
                    }
                }
                else
                {
                    text = _expressionString;
                }
                using (Brush brush = new SolidBrush(ControlRendering.Colors.WindowText))
                {
                    // The text column starts at x = 30, past the sample column, and is narrowed by
                    // _abWidth.
                    RectangleF layoutRectangle2 = new RectangleF(30f, e.Bounds.Y, e.Bounds.Width - _abWidth, e.Bounds.Height);
                    e.Graphics.DrawString(text, e.Font, brush, layoutRectangle2);
                }
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Draws the sample text centered and without wrapping in the given rectangle,
        /// right-to-left when the control is RTL. Names not found in FontFamilies.NameList are not
        /// drawn, so expressions and unknown fonts leave the sample blank. The style starts as
        /// Regular and goes through FontFamilies.ValidateStyle, and the font size is fixed at 10.
        /// </summary>
        private void DrawSampleText(string fontFamilyName, DrawItemEventArgs e, string sampleText, Brush brushText, RectangleF layoutRectangle)
        {
            using (StringFormat stringFormat = new StringFormat())
            {
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
                if (((Control)this).RightToLeft == RightToLeft.Yes)
                {
                    stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                if (!((IList)FontFamilies.NameList).Contains(fontFamilyName))
                {
                    return;
                }
                FontStyle style = FontFamilies.ValidateStyle(fontFamilyName, FontStyle.Regular);
                using (Font font = new Font(fontFamilyName, 10f, style))
                {
                    e.Graphics.DrawString(sampleText, font, brushText, layoutRectangle, stringFormat);
                }
            }
        }

        private void OnFontFamilySelectionChangeCommitted(object sender, EventArgs e)
        {
            // Choosing item 0 opens the expression dialog, pre-filled with the text of the current
            // family expression.
            if (((ListControl)_fontFamily).SelectedIndex == 0)
            {
                ExpressionForm expressionForm = new ExpressionForm(_host);
                string text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
                expressionForm.Expression = ((Control)_fontFamily).Text == null ? string.Empty : text;
                string expression;
                if ((_host.GetService(typeof(IUIService)) as IUIService).ShowDialog(expressionForm) == DialogResult.OK)
                {
                    expression = expressionForm.Expression;
                    // When the dialog returns OK, the parsed expression replaces item 0. When it
                    // is cancelled, item 0 is left as it was and the combo text goes back to the
                    // previous expression.
                    _fontFamily.Items[0] = _fontFamilyConverter.ConvertFrom(expression) as ExpressionInfo;
                }
                else
                {
                    expression = text;
                }
                ((Control)_fontFamily).Text = expression;
            }
            // Whichever item is selected after this branch becomes the current expression and is
            // written to the family property of _reportItem.
            _fontFamilyExpression = _fontFamily.Items[((ListControl)_fontFamily).SelectedIndex] as ExpressionInfo;
            ((Control)_fontFamily).Focus();
            _familyProp.SetValue(_reportItem, _fontFamilyExpression);
        }

        /// <summary>
        /// Fills the combo once. It returns if the combo is not created yet or already has items,
        /// but it records current in either case. Slot 0 starts as an empty expression, followed by
        /// every standard value. If no standard value matches current by ==, current is put into
        /// slot 0, so a custom value shows as the expression entry.
        /// </summary>
        private void PopulateFontFamily(ExpressionInfo current)
        {
            _fontFamilyExpression = current;
            if (_fontFamily == null)
            {
                return;
            }
            if (_fontFamily.Items.Count > 0)
            {
                return;
            }
            _fontFamily.Items.Add(ExpressionInfo.Parse(string.Empty, default(ExpressionResultType)));
            TypeConverter.StandardValuesCollection standardValues = _fontFamilyConverter.GetStandardValues(null);
            bool flag = false;
            foreach (ExpressionInfo item in standardValues)
            {
                _fontFamily.Items.Add(item);
                if (item == _fontFamilyExpression)
                {
                    flag = true;
                }
            }
            if (!flag)
            {
                _fontFamily.Items[0] = _fontFamilyExpression;
            }
            ((Control)_fontFamily).Text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
        }
    }
}

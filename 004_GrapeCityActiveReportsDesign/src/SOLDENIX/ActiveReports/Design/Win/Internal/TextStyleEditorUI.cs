/*
 * Builds a two-by-two table editor for a report item's text style. CreateControls gets the family,
 * size, style and color sub-property descriptors from the converter of the current text style
 * value. It places a font family combo box at [0,0], style at [0,1], size at [1,0] and color at
 * [1,1]. Size, style and color use bound PropertyEditors. The family combo box is owner-drawn:
 * slot 0 holds an expression entry and the other slots hold the converter's standard font
 * families. _fontFamilyExpression tracks the current family value, and a committed selection
 * writes it back through the stored family descriptor.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class TextStyleEditor : GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TableLayoutContainer
    {
        public TextStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor textStyleProperty)
            : base(serviceProvider, reportItem, false, 2, 2)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            // The designer host is mandatory because the family combo box uses it both to
            // construct the ExpressionForm and to look up the IUIService that shows it.
            this._host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost ?? throw new System.ArgumentException("IDesignerHost is not available.", nameof(serviceProvider));
            this._reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
            this._textStyleProperty = textStyleProperty ?? throw new ArgumentNullException(nameof(textStyleProperty));

            this.Dock = System.Windows.Forms.DockStyle.Fill;

            InitializeComponent();
        }

        /// <summary>
        /// Only the family descriptor is kept in a field, because the combo box's commit handler
        /// writes through it later; the other three are handed straight to bound PropertyEditors.
        /// </summary>
        protected override void CreateControls(object obj)
        {
            object textStyleObj = this._textStyleProperty.GetValue(this._reportItem);
            PropertyDescriptorCollection textStyleProps = this._textStyleProperty.Converter.GetProperties(textStyleObj);
            this._familyProp = textStyleProps[TextStylePropertyNames.FontFamilyPropertyName];
            PropertyDescriptor sizeProp = textStyleProps[TextStylePropertyNames.FontSizePropertyName];
            PropertyDescriptor styleProp = textStyleProps[TextStylePropertyNames.FontStylePropertyName];
            PropertyDescriptor colorProp = textStyleProps[TextStylePropertyNames.FontColorPropertyName];

            DesignerPanelBase familyContainer = new DesignerPanelBase { Margin = Padding.Empty };
            this.LabelText = Resources.TextStyleCaption;

            this._fontFamilyConverter = new FontFamilyExpressionInfoConverter();

            LabelEx labelUI = new LabelEx(this._serviceProvider, null) { Dock = DockStyle.Top, Text = Resources.TextStyleFamilyLabel, TextAlign = ContentAlignment.BottomLeft, Margin = Padding.Empty };
            this._fontFamily = new ComboBoxEx(this._serviceProvider, null) { Dock = DockStyle.Top, Margin = Padding.Empty };
            this._fontFamily.SelectionChangeCommitted += OnFontFamilySelectionChangeCommitted;
            this._fontFamily.DrawItem += OnFontFamilyDrawItem;
            familyContainer.Controls.Add(labelUI);
            familyContainer.Controls.Add(this._fontFamily);

            // This runs after _fontFamily is created because PopulateFontFamily adds no items
            // while the combo box is null. The family value is read directly from the report item
            // through the family descriptor.
            this.PopulateFontFamily((GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)this._familyProp.GetValue(this._reportItem));

            PropertyEditor sizeEditor = new PropertyEditor(this._serviceProvider, Resources.TextStyleSizeLabel, BindingFactory.Create(sizeProp, this._reportItem));
            PropertyEditor fontStyleEditor = new PropertyEditor(this._serviceProvider, Resources.TextStyleStyleLabel, BindingFactory.Create(styleProp, this._reportItem));
            PropertyEditor fontColorEditor = new PropertyEditor(this._serviceProvider, Resources.TextStyleColorLabel, BindingFactory.Create(colorProp, this._reportItem));

            // Row col edit controls by column
            this.Editors[0, 0] = familyContainer;
            this.Editors[0, 1] = fontStyleEditor;
            this.Editors[1, 0] = sizeEditor;
            this.Editors[1, 1] = fontColorEditor;
        }

        /// <summary>
        /// A new rendering helper is created on every access, so each color lookup in the draw
        /// handler builds one.
        /// </summary>
        private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering ControlRendering => new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering(this._serviceProvider, null);

        private void OnFontFamilyDrawItem(object sender, DrawItemEventArgs e)
        {
            // A selected item is filled with the selection color and outlined, and a divider
            // separates the sample column from the name. Any other item gets the default
            // background.
            if ((e.State & DrawItemState.Selected) != 0)
            {
                var rc = e.Bounds;

                // Draw the background of the ListItem
                using (Brush selectedTextBrush = new SolidBrush(this.ControlRendering.Colors.Selected))
                    e.Graphics.FillRectangle(selectedTextBrush, rc);

                // Draw the border of the ListItem
                rc.Height--;
                // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
                // outline inside the item bounds.
                rc.Width--;
                using (Pen selectedPen = new Pen(this.ControlRendering.Colors.SelectedText))
                {
                    e.Graphics.DrawRectangle(selectedPen, rc);
                    // The divider at x = 29 is the last pixel of the 30-pixel sample column; the
                    // name text starts at x = 30.
                    e.Graphics.DrawLine(selectedPen, 29, rc.Location.Y, 29, rc.Location.Y + rc.Height);
                }
            }
            else
                e.DrawBackground();

            // Draw the text of list item
            if (e.Index >= 0 && e.Index < _fontFamily.Items.Count)
            {
                GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expInfo = _fontFamily.Items[e.Index] as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
                if (expInfo != null)
                {
                    string text;
                    // Index 0 is the expression slot: it shows _expressionString instead of a
                    // converted family name and draws no font sample.
                    if (e.Index != 0)
                    {
                        text = _fontFamilyConverter.ConvertToString(expInfo);

                        using (Brush textBrush = new SolidBrush(this.ControlRendering.Colors.SelectedText))
                        {
                            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                            // The sample column is 30 pixels wide, starting at the item's left
                            // edge and spanning its full height.
                            RectangleF rcSampleText = new RectangleF(e.Bounds.X, e.Bounds.Y, 30f, e.Bounds.Height);
                            DrawSampleText(text, e, _sampleText, textBrush, rcSampleText);
                        }
                    }
                    else
                        text = _expressionString;

                    using (Brush textBrush = new SolidBrush(this.ControlRendering.Colors.WindowText))
                    {
                        // The name is drawn from x = 30, to the right of the sample column.
                        RectangleF rcText = new RectangleF(30f, e.Bounds.Y, e.Bounds.Width - _abWidth, e.Bounds.Height);
                        e.Graphics.DrawString(text, e.Font, textBrush, rcText);
                    }
                }
            }

            // Draw the focus rectangle if appropriate
            e.DrawFocusRectangle();
        }

        private void DrawSampleText(string text, DrawItemEventArgs e, string sampleText, Brush textBrush, RectangleF rcText)
        {
            using (StringFormat format = new StringFormat())
            {
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
                // NoFontFallback stops GDI+ from substituting another font for missing glyphs, so
                // the sample shows only what the family itself renders.
                format.FormatFlags |= StringFormatFlags.NoFontFallback;
                // Adjust for bidi content
                if (RightToLeft == RightToLeft.Yes)
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

                // Families whose names are not in FontHelper.NameList get no sample, which leaves
                // the 30-pixel column empty instead of building a Font for that name.
                if (!((System.Collections.IList)FontHelper.NameList).Contains(text))
                    return;

                // The style comes from FontHelper.ValidateStyle for this family, starting from
                // Regular. The sample is always 10 points, whatever the item font size is.
                FontStyle fStyle = FontHelper.ValidateStyle(text, FontStyle.Regular);
                using (Font fnt = new Font(text, 10f, fStyle))
                {
                    e.Graphics.DrawString(sampleText, fnt, textBrush, rcText, format);
                }
            }
        }

        private void OnFontFamilySelectionChangeCommitted(object sender, EventArgs e)
        {
            // Choosing slot 0 opens the expression dialog, prefilled with the current family
            // expression. On OK, the edited expression goes into slot 0 and falls through to the
            // save below. On Cancel, the previous text is restored and the method returns without
            // touching the property.
            if (this._fontFamily.SelectedIndex == 0)
            {
                ExpressionForm expForm = new ExpressionForm(this._host);
                string exp = this._fontFamilyConverter.ConvertToString(this._fontFamilyExpression);
                expForm.Expression = this._fontFamily.Text == null ? string.Empty : exp;

                IUIService ui = this._host.GetService(typeof(IUIService)) as IUIService;

                if (ui.ShowDialog(expForm) == DialogResult.OK)
                {
                    string newExp = expForm.Expression;
                    // Slot 0 now holds the edited expression, which the shared save step below
                    // reads back by SelectedIndex.
                    this._fontFamily.Items[0] = this._fontFamilyConverter.ConvertFrom(newExp) as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
                    this._fontFamily.Text = newExp;
                }
                else
                {
                    this._fontFamily.Text = exp;
                    this._fontFamily.Focus();
                    return;
                }
            }

            // Runs for every commit except a cancelled dialog, so the property is rewritten
            // with the entry at the selected index.
            this._fontFamilyExpression = this._fontFamily.Items[this._fontFamily.SelectedIndex] as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
            this._fontFamily.Focus();
            this._familyProp.SetValue(this._reportItem, this._fontFamilyExpression);
        }

        /// <summary>
        /// Records expInfo as the current family value, but fills the list only on the first call;
        /// later calls return once items exist. Slot 0 starts as a constant placeholder, and the
        /// converter's standard values follow it. If none of them matches the current value, slot 0
        /// is replaced by that value. For example, a family computed by an expression ends up in
        /// slot 0, while a standard family leaves the placeholder in place.
        /// </summary>
        private void PopulateFontFamily(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expInfo)
        {
            this._fontFamilyExpression = expInfo;
            if (this._fontFamily == null)
                return;
            if (this._fontFamily.Items.Count > 0)
                return;
            this._fontFamily.Items.Add(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(string.Empty, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant));

            // The standard values are requested with a null context.
            TypeConverter.StandardValuesCollection vals = this._fontFamilyConverter.GetStandardValues(null);

            bool exactMatch = false;
            foreach (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo item in vals)
            {
                _fontFamily.Items.Add(item);
                // The match uses ==; any standard value comparing equal means slot 0 keeps its
                // placeholder.
                if (item == this._fontFamilyExpression)
                    exactMatch = true;
            }

            if (!exactMatch)
                _fontFamily.Items[0] = this._fontFamilyExpression;

            // The box's text shows the converted current value in both cases, whether or not it
            // matched a standard entry.
            _fontFamily.Text = this._fontFamilyConverter.ConvertToString(this._fontFamilyExpression);
        }
    }
}

/*
 * Builds a two-by-two panel that edits a report item's text style: font family, size, style and
 * color. CreateControls reads the current text-style value and asks the text-style property's
 * converter for its sub-properties. It builds an owner-drawn family combo box and a PropertyEditor
 * for each of the other three. Item 0 of the combo is an expression slot and the rest are the
 * family converter's standard values, each drawn with an "ab" sample in its own typeface.
 * Committing a choice either opens an expression dialog (item 0) or takes the chosen entry, then
 * writes the result to the family property. _fontFamilyExpression carries the current family
 * between population, drawing and commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Strings = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class TextStyleEditor : TableLayoutContainer
    {
        /// <summary>
        /// Sample string drawn in each family's own typeface in the left column of a list row.
        /// </summary>
        private const string _sampleText = @"ab";

        /// <summary>
        /// Pixel width of the sample column; the family name is drawn to its right.
        /// </summary>
        private const int _abWidth = 30;

        /// <summary>
        /// Caption shown for item 0, the custom-expression slot.
        /// </summary>
        private const string _expressionString = @"<Expression...>";

        private readonly IServiceProvider _serviceProvider;
        private readonly IDesignerHost _host;

        private readonly ReportItem _reportItem;
        private readonly PropertyDescriptor _textStyleProperty;

        private ComboBoxEx _fontFamily;
        private FontFamilyExpressionInfoConverter _fontFamilyConverter;
        /// <summary>
        /// Family expression currently in effect; it seeds the expression dialog and is replaced on
        /// each commit.
        /// </summary>
        private ExpressionInfo _fontFamilyExpression;
        /// <summary>
        /// Family sub-property descriptor, set in CreateControls and written by the commit handler.
        /// </summary>
        private PropertyDescriptor _familyProp;

        public TextStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor textStyleProperty)
            : base(serviceProvider, reportItem, false, 2, 2)
        {
            _serviceProvider = serviceProvider
                ?? throw new ArgumentNullException(@"serviceProvider");

            // The host is required because the commit handler builds the expression form with it
            // and fetches IUIService from it.
            _host = serviceProvider.GetService(typeof(IDesignerHost))
                as IDesignerHost
                ?? throw new ArgumentException(@"IDesignerHost is not available.", @"serviceProvider");

            _reportItem = reportItem ?? throw new ArgumentNullException(@"reportItem");
            _textStyleProperty = textStyleProperty ?? throw new ArgumentNullException(@"textStyleProperty");

            Dock = DockStyle.Fill;

            InitializeComponent();
        }

        protected override void CreateControls(object content)
        {
            var textStyle = _textStyleProperty.GetValue(_reportItem);
            // Sub-properties are looked up by FontProperties names on whatever the converter
            // returns for the current value.
            var properties = _textStyleProperty.Converter.GetProperties(textStyle);

            _familyProp = properties[FontProperties.FontFamilyPropertyName];
            var sizeProp = properties[FontProperties.FontSizePropertyName];
            var styleProp = properties[FontProperties.FontStylePropertyName];
            var colorProp = properties[FontProperties.FontColorPropertyName];

            var fontFamilyContainer = new VerticalStackPanel { Margin = Padding.Empty };

            LabelText = Strings.TextStyleCaption;

            // Created before PopulateFontFamily, which needs it for standard values and display
            // text.
            _fontFamilyConverter = new FontFamilyExpressionInfoConverter();
            var fontFamilyLabel = new LabelEx(_serviceProvider, null)
            {
                Dock = DockStyle.Top,
                Text = Strings.TextStyleFamilyLabel,
                TextAlign = ContentAlignment.BottomLeft,
                Margin = Padding.Empty
            };

            _fontFamily = new ComboBoxEx(_serviceProvider, null)
            {
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
            };
            _fontFamily.SelectionChangeCommitted += OnFontFamilySelectionChangeCommitted;
            _fontFamily.DrawItem += OnFontFamilyDrawItem;

            fontFamilyContainer.Controls.Add(fontFamilyLabel);
            fontFamilyContainer.Controls.Add(_fontFamily);

            // Called only after the combo and converter exist; PopulateFontFamily returns early
            // when the combo is null.
            PopulateFontFamily((ExpressionInfo)_familyProp.GetValue(_reportItem));

            // Size, style and color each get a generic editor whose context binds the sub-property
            // descriptor to the report item.
            var sizeEditor = new PropertyEditor(_serviceProvider,
                Strings.TextStyleSizeLabel, PropertyEditorContext.Create(sizeProp, _reportItem));

            var styleEditor = new PropertyEditor(_serviceProvider,
                Strings.TextStyleStyleLabel, PropertyEditorContext.Create(styleProp, _reportItem));

            var colorEditor = new PropertyEditor(_serviceProvider,
                Strings.TextStyleColorLabel, PropertyEditorContext.Create(colorProp, _reportItem));

            Editors[0, 0] = fontFamilyContainer;
            Editors[0, 1] = styleEditor;
            Editors[1, 0] = sizeEditor;
            Editors[1, 1] = colorEditor;
        }

        /// <summary>
        /// Returns a new ControlRendering on every access, so each color read below builds one.
        /// </summary>
        private ControlRendering ControlRendering
        {
            get { return new ControlRendering(_serviceProvider, null); }
        }

        private void OnFontFamilyDrawItem(object sender, DrawItemEventArgs e)
        {
            // Selected rows get a filled background, a border and a divider at x = 29 that
            // separates the sample column from the name.
            if (e.State.HasFlag(DrawItemState.Selected))
            {
                var bounds = e.Bounds;

                using (var brush = new SolidBrush(ControlRendering.Colors.Selected))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
                // GDI+ draws a rectangle one pixel wider and taller than its size, so shrinking by
                // one keeps the border inside the row.
                bounds.Height--;
                bounds.Width--;
                using (var pen = new Pen(ControlRendering.Colors.SelectedText))
                {
                    e.Graphics.DrawRectangle(pen, bounds);
                    e.Graphics.DrawLine(pen, _abWidth - 1, bounds.Location.Y, _abWidth - 1, bounds.Location.Y + bounds.Height);
                }
            }
            else
            {
                e.DrawBackground();
            }

            // Index is -1 when no item is being drawn; the range check also guards against a stale
            // index.
            if (e.Index >= 0 && e.Index < _fontFamily.Items.Count)
            {
                var info = _fontFamily.Items[e.Index] as ExpressionInfo;
                if (info != null)
                {
                    string text;
                    // Item 0 shows only the expression caption; every other item shows the
                    // converter's name plus a sample.
                    if (e.Index != 0)
                    {
                        text = _fontFamilyConverter.ConvertToString(info);

                        using (var brush = new SolidBrush(ControlRendering.Colors.SelectedText))
                        {
                            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                            var sampleRect = new RectangleF(e.Bounds.X, e.Bounds.Y, _abWidth, e.Bounds.Height);

                            DrawSampleText(text, e, _sampleText, brush, sampleRect);
                        }
                    }
                    else
                    {
                        text = _expressionString;
                    }

                    using (var brush = new SolidBrush(ControlRendering.Colors.WindowText))
                    {
                        // The text area starts at absolute x = 30; for a 200-pixel-wide row it
                        // spans 170 pixels.
                        var textRect = new RectangleF(
                            _abWidth,
                            e.Bounds.Y,
                            e.Bounds.Width - _abWidth,
                            e.Bounds.Height);

                        e.Graphics.DrawString(text, e.Font, brush, textRect);
                    }
                }
            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Parameter name is the family to render with and text is the string drawn. Families
        /// missing from FontCatalog.NameList get no sample and no Font is created for them.
        /// </summary>
        private void DrawSampleText(string name, DrawItemEventArgs e, string text, Brush brush, RectangleF layoutRectangle)
        {
            using (var format = new StringFormat())
            {
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
                format.FormatFlags = StringFormatFlags.NoWrap;
                // Mirrors the centered sample for right-to-left layouts.
                if (RightToLeft == RightToLeft.Yes)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }

                if (!((IList)FontCatalog.NameList).Contains(name))
                {
                    return;
                }

                // Starts from Regular and lets FontCatalog choose a style the family supports; the
                // size is 10 points.
                var style = FontCatalog.ValidateStyle(name, FontStyle.Regular);

                using (var font = new Font(name, 10.0f, style))
                {
                    e.Graphics.DrawString(text, font, brush, layoutRectangle, format);
                }
            }
        }

        /// <summary>
        /// Choosing item 0 opens the expression dialog. On OK the parsed expression replaces item
        /// 0; on cancel the old text is restored. Either way the entry at SelectedIndex is then
        /// committed.
        /// </summary>
        private void OnFontFamilySelectionChangeCommitted(object sender, EventArgs e)
        {
            if (_fontFamily.SelectedIndex == 0)
            {
                var form = new ExpressionForm(_host);
                var oldExpression = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
                // The dialog opens on the current expression text, or empty when the combo text is
                // null.
                form.Expression = _fontFamily.Text == null ? string.Empty : oldExpression;

                string expression;
                if ((_host.GetService(typeof(IUIService)) as IUIService).ShowDialog(form) == DialogResult.OK)
                {
                    expression = form.Expression;
                    _fontFamily.Items[0] = _fontFamilyConverter.ConvertFrom(expression) as ExpressionInfo;
                }
                else
                {
                    expression = oldExpression;
                }

                _fontFamily.Text = expression;
            }

            // Runs on every commit, including a cancelled dialog, so the family property is
            // written each time.
            _fontFamilyExpression = _fontFamily.Items[_fontFamily.SelectedIndex] as ExpressionInfo;
            _fontFamily.Focus();

            _familyProp.SetValue(_reportItem, _fontFamilyExpression);
        }

        /// <summary>
        /// Always records the initial family. Items are added only once: a null or already filled
        /// combo returns right after that.
        /// </summary>
        private void PopulateFontFamily(ExpressionInfo initialFamily)
        {
            _fontFamilyExpression = initialFamily;
            if (_fontFamily == null)
            {
                return;
            }

            if (_fontFamily.Items.Count > 0)
            {
                return;
            }

            // Item 0 begins as an empty string expression and serves as the custom-expression
            // slot.
            var expressionInfo = ExpressionInfo.Parse(string.Empty, ExpressionResultType.String);
            _fontFamily.Items.Add(expressionInfo);

            var standardValues = _fontFamilyConverter.GetStandardValues();

            var found = false;
            foreach (ExpressionInfo info in standardValues)
            {
                _fontFamily.Items.Add(info);

                if (info == _fontFamilyExpression)
                {
                    found = true;
                }
            }

            // A family that is not one of the standard values goes into slot 0, so it still
            // appears in the list.
            if (!found)
            {
                _fontFamily.Items[0] = _fontFamilyExpression;
            }

            // Shows the initial family as text whether or not it matched a standard value.
            _fontFamily.Text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
        }
    }
}

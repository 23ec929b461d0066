/*
 * Builds a smart-panel editor that changes a report control's font: name, size, italic, bold,
 * underline, strikeout, GDI charset and vertical flag, plus the owner's fore color when requested.
 * The constructor records the starting font, then InitializeComponent creates the child editors.
 * Every font child's Validated event runs FontValidated, which reads all of them, rebuilds one
 * complete Font and writes it back through a single ComponentProperty. Parse and construction
 * errors go to the optional IUserMessageProvider. DoLayout places the children in two columns and
 * caches the resulting height, which GetDesiredSize returns and OnLayout invalidates.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document.Drawing;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    internal sealed class FontEditor : DesignerActionContainer
    {
        /// <summary>
        /// Item texts for the style and weight combos. FontValidated only looks at SelectedIndex,
        /// so index 0 must stay Normal and index 1 must stay the Italic or Bold choice.
        /// </summary>
        private const String FONT_STYLE_NORMAL = "Normal";
        private const String FONT_STYLE_ITALIC = "Italic";
        private const String FONT_STYLE_BOLD = "Bold";
        private readonly IServiceProvider _serviceProvider;
        private readonly IDesignerHost _host;
        /// <summary>
        /// Stays false while InitializeComponent builds the children, so DoLayout does no layout
        /// until every field it uses exists.
        /// </summary>
        private bool _isInitialized;
        private TypedValueEditor _fontName;
        private LabelEx _fontSizeLabel;
        private ComboBoxEx _fontSize;
        private AssociatedControlGroup _fontSizeControlGroup;
        private TypedValueEditor _fontColor;
        private LabelEx _fontDecorationLabel;
        private TypedValueEditor _fontUnderline;
        private TypedValueEditor _fontStrikeout;
        private TypedValueEditor _fontGdicharset;
        private TypedValueEditor _fontGdivertical;
        private LabelEx _labelfontStyle;
        private ComboBoxEx _fontStyle;
        private AssociatedControlGroup _fontStyleControlGroup;
        private LabelEx _labelfontWeight;
        private ComboBoxEx _fontWeight;
        private AssociatedControlGroup _fontWeightControlGroup;
        private readonly bool _isCodeDOM;
        private readonly IComponent _owner;
        private readonly bool _showColor;
        private readonly Font _font;
        private ComponentProperty _componentPropertyFont;

        /// <summary>
        /// Preset choices for the size combo. The user may still type any text, and FontValidated
        /// parses it.
        /// </summary>
        private static readonly object[] FONT_SIZE = new object[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 30, 36, 48 };
        private readonly IUserMessageProvider _userMessageProvider;
        /// <summary>
        /// Styles used to parse the typed size. Surrounding whitespace, a sign, parentheses, a
        /// decimal point, an exponent and a currency symbol are accepted, but group separators are
        /// not, so " 10.5 " gives 10.5 and "1.2e1" gives 12.
        /// </summary>
        private const System.Globalization.NumberStyles NumberStyle = System.Globalization.NumberStyles.AllowLeadingWhite |
                                                           System.Globalization.NumberStyles.AllowTrailingWhite |
                                                           System.Globalization.NumberStyles.AllowLeadingSign |
                                                           System.Globalization.NumberStyles.AllowTrailingSign |
                                                           System.Globalization.NumberStyles.AllowParentheses |
                                                           System.Globalization.NumberStyles.AllowDecimalPoint |
                                                           System.Globalization.NumberStyles.AllowExponent |
                                                           System.Globalization.NumberStyles.AllowCurrencySymbol;
        /// <summary>
        /// Height measured by the last DoLayout run; Size.Empty means it must be measured again.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;

        public FontEditor(IServiceProvider serviceProvider, IComponent owner, Font font, bool isCodeDOM, bool showColor)
            : base(serviceProvider, createLayoutManager: false)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException(nameof(serviceProvider));
            _host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (_host == null)
                throw new ArgumentException(@"IDesignerHost is not available.", nameof(serviceProvider));
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            _serviceProvider = serviceProvider;
            // The message provider is optional; when it is absent, SetErrorMessage does nothing.
            _userMessageProvider = _serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            _owner = owner;
            _componentPropertyFont = ComponentProperty.Create(owner, isCodeDOM ? "Font" : "Font");
            // The starting font backs the child editors and supplies the Unit kept by every font
            // that FontValidated writes.
            _font = font;
            _isCodeDOM = isCodeDOM;
            _showColor = showColor;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _isInitialized = false;
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                _fontName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, _font, "Name");
                _fontName.Validated += FontValidated;

                _fontSizeLabel = new LabelEx(ServiceProvider);
                _fontSizeLabel.Text = CommonSmartPanel.FontSize;
                _fontSizeLabel.TextAlign = ContentAlignment.BottomLeft;
                _fontSize = new ComboBoxEx(ServiceProvider);
                _fontSize.Items.AddRange(FONT_SIZE);
                _fontSize.Validated += FontValidated;
                _fontSize.Text = _font.Size.ToString();
                _fontSizeControlGroup = new AssociatedControlGroup(_fontSizeLabel, _fontSize, ServiceProvider);

                if (_showColor)
                {
                    _fontColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontColor, _owner, "ForeColor");
                }

                _fontDecorationLabel = new LabelEx(ServiceProvider);
                _fontDecorationLabel.Text = CommonSmartPanel.FontDecoration;
                _fontDecorationLabel.TextAlign = ContentAlignment.BottomLeft;

                _fontUnderline = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.FontUnderline, _font, "Underline");
                _fontUnderline.Validated += FontValidated;
                
                _fontStrikeout = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.Strikeout, _font, "Strikeout");
                _fontStrikeout.Validated += FontValidated;
                
                _fontGdicharset = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.GdiCharset, _font, "GdiCharSet");
                _fontGdicharset.Validated += FontValidated;
                
                _fontGdivertical = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.GdiVertical, _font, "GdiVerticalFont");
                _fontGdivertical.Validated += FontValidated;

                _labelfontStyle = new LabelEx(ServiceProvider);
                _labelfontStyle.Text = CommonSmartPanel.FontStyle;
                _labelfontStyle.TextAlign = ContentAlignment.BottomLeft;
                _fontStyle = new ComboBoxEx(ServiceProvider);
                _fontStyle.Items.Add(FONT_STYLE_NORMAL);
                _fontStyle.Items.Add(FONT_STYLE_ITALIC);
                _fontStyle.SelectedIndex = (_font.Italic == true) ? 1 : 0;
                _fontStyle.Validated += FontValidated;
                _fontStyleControlGroup = new AssociatedControlGroup(_labelfontStyle, _fontStyle, ServiceProvider);

                _labelfontWeight = new LabelEx(ServiceProvider);
                _labelfontWeight.Text = CommonSmartPanel.FontWeight;
                _labelfontWeight.TextAlign = ContentAlignment.BottomLeft;
                _fontWeight = new ComboBoxEx(ServiceProvider);
                _fontWeight.Items.Add(FONT_STYLE_NORMAL);
                _fontWeight.Items.Add(FONT_STYLE_BOLD);
                _fontWeight.SelectedIndex = (_font.Bold == true) ? 1 : 0;
                _fontWeight.Validated += FontValidated;
                _fontWeightControlGroup = new AssociatedControlGroup(_labelfontWeight, _fontWeight, ServiceProvider);

                Controls.Add(_fontName);
                Controls.Add(_fontSizeControlGroup);
                Controls.Add(_fontStyleControlGroup);
                Controls.Add(_fontWeightControlGroup);
                if (_showColor)
                {
                    Controls.Add(_fontColor);
                }
                Controls.Add(_fontDecorationLabel);
                Controls.Add(_fontUnderline);
                Controls.Add(_fontStrikeout);
                Controls.Add(_fontGdicharset);
                Controls.Add(_fontGdivertical);
                _isInitialized = true;
            }
        }

        /// <summary>
        /// An empty text clears the message for the control (kind None); any other text shows it as
        /// an error.
        /// </summary>
        private void SetErrorMessage(Control control, String text)
        {
            if (_userMessageProvider == null)
                return;
            MessageKind messageKind = MessageKind.None;
            if (text.Length > 0)
                messageKind = MessageKind.Error;
            UserMessage errorMessage = new UserMessage(messageKind, text, control);
            _userMessageProvider.SetMessage(errorMessage);
        }

        /// <summary>
        /// Runs after any font child validates and rebuilds the whole font from the current state
        /// of every child, so editing one field never drops the others.
        /// </summary>
        internal void FontValidated(object sender, EventArgs e)
        {
            // Flags combine with OR: italic style, bold weight and underline checked give Italic |
            // Bold | Underline.
            FontStyle fontStyle = FontStyle.Regular;
            if (_fontStyle.SelectedIndex == 1)
            {
                fontStyle = fontStyle | FontStyle.Italic;
            }
            if (_fontWeight.SelectedIndex == 1)
            {
                fontStyle = fontStyle | FontStyle.Bold;
            }
            if ((Boolean) _fontUnderline.Value)
            {
                fontStyle = fontStyle | FontStyle.Underline;
            }
            if ((Boolean)_fontStrikeout.Value)
            {
                fontStyle = fontStyle | FontStyle.Strikeout;
            }
            float size;
            byte gdiCharSet;
            // A throwaway Font is built only to check that the name and the parsed size are
            // accepted. Any failure is reported on the size combo, and nothing is written.
            try
            {
                size = float.Parse(_fontSize.Text, NumberStyle);
                new Font(_fontName.ControlText, size, fontStyle);
            }
            catch (Exception exception)
            {
                this.SetErrorMessage(_fontSize, exception.Message);
                return;
            }
            // Clears an earlier size error before the charset step runs.
            this.SetErrorMessage(_fontSize, string.Empty);

            try
            {
                // Convert.ToByte throws for values outside 0 to 255, which lands in the catch
                // below and flags the charset editor.
                gdiCharSet = Convert.ToByte(_fontGdicharset.Value);
                // CodeDOM owners take the Font directly; others take it wrapped in a FontWrapper.
                // Both keep the starting font's Unit.
                if (_isCodeDOM)
                {
                    Font newValue = new Font(_fontName.ControlText, size, fontStyle, _font.Unit, gdiCharSet, (Boolean)_fontGdivertical.Value);
                    _componentPropertyFont.SetValue(newValue);
                }
                else
                {
                    Designers.ReportControlDesignerWithFont.FontWrapper newValue =
                        new Designers.ReportControlDesignerWithFont.FontWrapper(new Font(_fontName.ControlText, size, fontStyle, _font.Unit, gdiCharSet, (Boolean)_fontGdivertical.Value));
                    _componentPropertyFont.SetValue(newValue);
                }
            }
            catch (Exception exception)
            {
                this.SetErrorMessage(_fontGdicharset, exception.Message);
                return;
            }
            this.SetErrorMessage(_fontGdicharset, string.Empty);
        }

        /// <summary>
        /// Drops the cached size so that DoLayout measures again at the current client width.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Lays out two-column rows: name with size, style with weight, and color with the
        /// decoration label. Underline and strikeout are stacked under the label, then charset sits
        /// beside the vertical flag. Returns the cached size when it is still valid or before
        /// initialization.
        /// </summary>
        private Size DoLayout()
        {
            if(!_isInitialized || !_cachedLayoutSize.IsEmpty)
            {
                return _cachedLayoutSize;
            }
            using (new SuspendLayoutTransaction(this, true))
            {
                Size fontNameIdealSize = _fontName.GetDesiredSize(Size);
                int labelIndention = LayoutUtils.GetIndention(ControlRendering, _fontName);
                int gutter = LayoutUtils.GetGutter(ControlRendering, _fontName, _fontSizeControlGroup);
                int gap = LayoutUtils.GetGap(ControlRendering, _fontName, _fontStyle);
                // Each column takes half the width left after the indent, minus half a gutter. A
                // client width of 300, an indent of 10 and a gutter of 8 give 141, so the right
                // column starts at 10 + 141 + 8 = 159 and ends at 300.
                int width = (ClientSize.Width - labelIndention) / 2 - gutter / 2;
                int yPosition = 0;
                _fontName.SetBounds(labelIndention, yPosition, width, fontNameIdealSize.Height);
                // The height of 0 is ignored because BoundsSpecified leaves out Height, so each
                // group keeps its own height.
                _fontSizeControlGroup.SetBounds(_fontName.Right + gutter, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                yPosition = _fontName.Bottom + LayoutUtils.GetGap(ControlRendering, _fontName, _fontStyleControlGroup);
                gutter = LayoutUtils.GetGutter(ControlRendering, _fontStyleControlGroup, _fontWeightControlGroup);
                width = (ClientSize.Width - labelIndention) / 2 - gutter / 2;
                _fontStyleControlGroup.SetBounds(labelIndention, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                _fontWeightControlGroup.SetBounds(_fontStyleControlGroup.Right + gutter, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                yPosition = _fontWeightControlGroup.Bottom + LayoutUtils.GetGap(ControlRendering, _fontWeightControlGroup, _fontDecorationLabel);
                // Without the color editor, the gutter from the style and weight row is reused.
                if (_showColor)
                {
                    gutter = LayoutUtils.GetGutter(ControlRendering, _fontColor, _fontUnderline);
                }
                width = (ClientSize.Width - labelIndention) / 2 - gutter / 2;
                if (_showColor)
                {
                    _fontColor.SetBounds(labelIndention, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    _fontDecorationLabel.SetBounds(_fontColor.Right + gutter, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                }
                else
                {
                    _fontDecorationLabel.SetBounds(labelIndention, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                }
                yPosition = _fontDecorationLabel.Bottom;
                // Underline and strikeout align with the decoration label. They sit in the right
                // column when color is shown and in the left column when it is not.
                _fontUnderline.SetBounds(_fontDecorationLabel.Left, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                yPosition = _fontUnderline.Bottom;
                _fontStrikeout.SetBounds(_fontDecorationLabel.Left, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                yPosition = _fontStrikeout.Bottom +
                            LayoutUtils.GetGap(ControlRendering, _fontStrikeout, _fontGdicharset);
                gutter = LayoutUtils.GetGutter(ControlRendering, _fontGdicharset, _fontGdivertical);
                width = (ClientSize.Width - labelIndention) / 2 - gutter / 2;
                _fontGdicharset.SetBounds(labelIndention, yPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                // The vertical flag starts halfway between the charset editor's top and bottom,
                // level with the lower half of that editor.
                _fontGdivertical.SetBounds(_fontGdicharset.Right + gutter, (yPosition + _fontGdicharset.Bottom) / 2, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                yPosition = Math.Max(_fontGdicharset.Bottom, _fontGdivertical.Bottom);
                // The cached height is the lower of the last row's two bottoms; the width is the
                // control's current width.
                _cachedLayoutSize = new Size(Width, yPosition);
            }
            return _cachedLayoutSize;
        }

        /// <summary>
        /// Ignores the proposed size and reports the cached layout, measuring it first if needed.
        /// </summary>
        public override Size GetDesiredSize(Size ProposedSize)
        {
            return DoLayout();
        }

        private ControlRendering ControlRendering
        {
            get
            {
                // A new ControlRendering is created on every access.
                return new ControlRendering(ServiceProvider);
            }
        }
        
        private IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }
    }
}

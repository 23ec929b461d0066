/*
 * Implements a report text control that turns a bound value into display text, measures it, and
 * draws it onto a canvas. The Value setter formats incoming data with OutputFormat and the
 * resolved culture, and stores the result in Text. FlexSize, CalcCut and CanCut measure that text
 * to decide the control's height and where it may be split. Render lays it out and draws it. Most
 * appearance settings live in a CSS style object rather than in fields. Two caches, the horizontal
 * condense factor _scaleX and the line height, are reset to 0 whenever a setting that affects
 * fitting changes. QuickSave/QuickLoad and WriteXml/ReadXml persist the state, and each pair must
 * read fields in the same order the other writes them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;
using System.IO;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Tools;
using MivoVia;
using GrapeCity.ActiveReports.Internal;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.SectionReportModel
{
    /// <summary>
    /// The TextField displays simple texts on a report.
    /// </summary>
    [DefaultSize(1, 0.2f)]
    [DefaultProperty(nameof(Text))]
    [ToolboxItem(false)]
    [ToolboxBitmap(typeof(Resources), "Resources.TextBox.bmp")]
    [LocalizedDescription("Desc_TextBox")]
    [Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.TextEditDesignerWithStyle, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
    [LocalizedDisplayName("TextBoxDisplayName")]
    public sealed class TextBox : ARControl, IRenderableItem, ISupportInitialize
    {
        /// <summary>
        /// True between ISupportInitialize.BeginInit and EndInit. While it is set, CharacterSpacing
        /// values are parked in _initCharacterSpacing instead of being range-checked against
        /// Bounds, which may not hold its final size yet.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Holds the CSS-backed appearance. ShrinkToFit, ForeColor, BackColor, Font, VerticalText,
        /// WrapMode, the alignments, Kinsoku and the class name all read and write through it. The
        /// Style text and these properties are therefore two views of the same state.
        /// </summary>
        private readonly CssStyle _style;
        /// <summary>
        /// A rate of 100 means no condensing. FlexSize, CalcCut, Render and GetTextRectWithSkipCode
        /// all treat the default rate as the condition for vertical text, shrink-to-fit and the
        /// format-based horizontal offset.
        /// </summary>
        private const int MinCondenseRateDefault = 100;
        private const bool MultiLineDefault = true;
        private const bool RightToLeftDefault = false;
        private const bool CanGrowDefault = true;
        private const bool CanShrinkDefault = false;
        private const bool ShrinkToFitDefault = false;
        /// <summary>
        /// Assigned to _className when ClassName is set to null. Both QuickSave and WriteXml omit
        /// the class name when it equals this value.
        /// </summary>
        private const string DefaultClassName = "Normal";

        #region Constructors
        /// <summary>
        /// Creates a new instance of the TextBox control.
        /// </summary>
        public TextBox()
        {
            // Every new instance starts bound to the report-wide global stylesheet, and
            // SetStyleSheet may later swap in another one. The initial 1 x 0.2 size matches the
            // DefaultSize attribute on the class.
            _style = new CssStyle();
            _style.SetStyleSheet(SectionReport.GlobalStyleSheet);
            m_size = new SizeF(1f, 0.2f);
        }
        #endregion

        #region Attributes

        // attributes specific (own) to this instance.

        private System.Globalization.CultureInfo _cultureInfo = DEFAULT_CULTURE;
        /// <summary>
        /// Character and line spacing are kept at 72 per unit of Bounds and m_size. Every layout
        /// call divides them by 72 before use, so a stored value of 72 equals one full unit.
        /// </summary>
        private float _characterSpacing;
        private float _lineSpacing;
        /// <summary>
        /// Padding uses the same 72-per-unit scale and is divided by 72 wherever it is subtracted
        /// from or added to sizes.
        /// </summary>
        private PaddingEx _padding = PaddingEx.Empty;
        private string _className = DefaultClassName;
        private int _minCondenseRate = MinCondenseRateDefault;

        /// <summary>
        /// When null or empty, Value is shown through ToString. Otherwise Value goes through
        /// VbFunctions.Format with the current culture.
        /// </summary>
        private string _outputFormat;
        private bool _isMultiLine = MultiLineDefault;
        private bool _isRightToLeft = RightToLeftDefault;
        private bool _canGrow = CanGrowDefault;
        private bool _canShrink = CanShrinkDefault;
        private bool _doCountNullValues;
        private SummaryType _summaryType;
        private SummaryFunc _summaryFunc;
        private SummaryRunning _summaryRunning;
        private string _summaryGroupName;
        private string _distinctFieldName;
        private string _hyperLink = "";
        /// <summary>
        /// DEFAULT_CULTURE has no initializer and is never assigned in this class, so it holds
        /// null. As a result the culture fields start unset, and QuickLoad falls back to null when
        /// no currency culture was saved.
        /// </summary>
        private static readonly System.Globalization.CultureInfo DEFAULT_CULTURE;
        private System.Globalization.CultureInfo _currencyCulture = DEFAULT_CULTURE;
        /// <summary>
        /// Memoizes GetCurrentCulture. It is cleared in the Culture setter, in QuickLoad and in
        /// ReadXml, so the next lookup resolves the culture again.
        /// </summary>
        private System.Globalization.CultureInfo _cultureInfoCache;
        /// <summary>
        /// Calendar name that GetCurrentCulture passes to CultureInfoExt.SetCalendar. It is also
        /// written to and read from the XML "calendar" attribute.
        /// </summary>
        private string _calendar;

        #endregion

        #region Properties

        /// <summary>
        /// Specifies the spacing, in twips, between two consecutive characters. 
        /// </summary>
        [Category("Appearance"), DefaultValue(0.0f), LocalizedDescription("Desc_TextBox_CharacterSpacing")]
        public float CharacterSpacing
        {
            get { return _characterSpacing; }
            set
            {
                // During initialization the value is only stored, and EndInit replays it through
                // this setter once Bounds is final.
                if (_initializing)
                    _initCharacterSpacing = value;
                else
                {
                    // The upper bound is the control width on the 72-per-unit scale. A 1-unit-wide
                    // box keeps any value from 0 to 72. Negative or larger values are ignored, and
                    // the previous spacing stays.
                    float maxWidth = Bounds.Width * 72;
                    if (value >= 0 && (value <= maxWidth))
                    {
                        _characterSpacing = value;
                    }
                }
                // Any assignment, even a rejected or parked one, marks the cached condense factor
                // as stale. Render and FlexSize recompute it while it is 0.
                _scaleX = 0;
            }
        }

        /// <summary>
        /// -1 marks "never set". When EndInit replays it, the &gt;= 0 check rejects it, so the
        /// spacing stays 0.
        /// </summary>
        private float _initCharacterSpacing = -1;

        /// <summary>
        /// Specifies the Minimum condense rate.
        /// </summary>
        [DefaultValue(MinCondenseRateDefault),
            LocalizedDescription("Desc_MinCondenseRate"),
            Category("Behavior")]
        public int MinCondenseRate
        {
            get { return _minCondenseRate; }
            set
            {
                // Accepts 10 to 100 inclusive. Out-of-range values throw and leave the previous
                // rate. QuickLoad and ReadXml write the field directly and skip this check.
                if (value < 10 || value > 100)
                    throw new Exception(Resources.MinCondenseRate_ValidationError);
                _minCondenseRate = value;
            }
        }

        /// <summary>
        /// Specifies the spacing, in twips, between two consecutive lines of text.
        /// </summary>
        [Category("Appearance"), DefaultValue(0.0f), LocalizedDescription("Desc_Label_LineSpacing")]
        public float LineSpacing
        {
            get { return _lineSpacing; }
            set
            {
                // Same rule as CharacterSpacing, but checked against the height: a 0.2-high box
                // accepts 0 to 14.4. There is no deferral during initialization here.
                float maxHeight = Bounds.Height * 72;
                if (value >= 0 && (value <= maxHeight))
                {
                    _lineSpacing = value;
                }
                _scaleX = 0;
                // Line spacing feeds CalcLineHeight, so the cached line height must be dropped
                // along with the scale factor.
                _cachedLineHeight = 0;
            }
        }

        /// <summary>
        /// Specifies the Padding of client area in twips.
        /// </summary>
        [LocalizedDescription("Desc_TextBox_Padding")]
        [Category("Layout")]
        [DefaultValue(typeof(PaddingEx), "0, 0, 0, 0")]
        [TypeConverter(typeof(PaddingEx.PaddingExConverter))]
        public PaddingEx Padding
        {
            get { return _padding; }
            set
            {
                // Negative sides are clamped to zero after the inequality check, so the stored
                // padding can differ from the assigned one.
                if (_padding != value)
                {
                    _padding = PaddingHelpers.ClampNegativePaddingToZero(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that is displayed by the control.
        /// </summary>
        [DefaultValue(""), LocalizedDescription("Desc_TextBox_Text")]
        [Category("Data")]
        [Localizable(true)]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string Text
        {
            get { return _text; }
            set
            {
                // The scale factor is only invalidated when the text really changes. Reassigning
                // the same string keeps the cached _scaleX.
                if (_text != value)
                {
                    _scaleX = 0;
                }
                _text = value;
            }
        }


        /// <summary>
        /// Gets or sets the hyperlink assigned to the control.
        /// </summary>
        [DefaultValue(""), LocalizedDescription("Desc_TextBox_HyperLink")]
        [Category("Data")]
        [Localizable(true)]
        public string HyperLink
        {
            get { return _hyperLink; }
            set { _hyperLink = value; }
        }

        /// <summary>
        /// Gets a value indicating whether null values are counted in summary functions.
        /// </summary>
        [DefaultValue(false), LocalizedDescription("Desc_TextBox_CountNullValues")]
        [Category("Data")]
        public bool CountNullValues
        {
            get { return _doCountNullValues; }
            set { _doCountNullValues = value; }
        }

        /// <summary>
        /// Specifies the output format of the value displayed by the TextBox control.
        /// </summary>
        [Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.OutputFormatTypeEditor, "
                + "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, "
                + "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DefaultValue(null), LocalizedDescription("Desc_TextBox_OutputFormat")]
        [Category("Appearance")]
        [Localizable(true)]
        public string OutputFormat
        {
            get { return _outputFormat; }
            set { _outputFormat = value; }
        }

        /// <summary>
        /// Specifies whether the TextBox control can expand to multiple lines if there is not enough space to display text.
        /// </summary>
        [DefaultValue(MultiLineDefault), LocalizedDescription("Desc_TextBox_MultiLine")]
        [Category("Behavior")]
        public bool MultiLine
        {
            get { return _isMultiLine; }
            set
            {
                _isMultiLine = value;
                _scaleX = 0;
            }
        }

        /// <summary>
        /// Specifies whether the TextBox control draws the text from right to left.
        /// </summary>
        [DefaultValue(RightToLeftDefault), LocalizedDescription("Desc_Label_RightToLeft")]
        [Category("Behavior")]
        public bool RightToLeft
        {
            get { return _isRightToLeft; }
            set { _isRightToLeft = value; }
        }

        /// <summary>
        /// Specifies if the TextBox control can grow vertically.
        /// </summary>
        [DefaultValue(CanGrowDefault), LocalizedDescription("Desc_TextBox_CanGrow")]
        [Category("Behavior")]
        public bool CanGrow
        {
            get { return _canGrow; }
            set { _canGrow = value; }
        }

        /// <summary>
        /// Specifies if the TextBox control can shrink vertically.
        /// </summary>
        [DefaultValue(CanShrinkDefault), LocalizedDescription("Desc_TextBox_CanShrink")]
        [Category("Behavior")]
        public bool CanShrink
        {
            get { return _canShrink; }
            set { _canShrink = value; }
        }

        /// <summary>
        /// Indicates whether the TextBox control scales the text to fit its bounds.
        /// </summary>
        [DefaultValue(false), LocalizedDescription("Desc_TextBox_ShrinkToFit")]
        [Category("Behavior")]
        public bool ShrinkToFit
        {
            // Only the CSS value True counts as on. Clearing writes None rather than an explicit
            // false value.
            get { return _style.ShrinkToFit == ddShrinkToFitTypes.True; }
            set { _style.ShrinkToFit = value ? ddShrinkToFitTypes.True : ddShrinkToFitTypes.None; }
        }

        /// <summary>
        /// Gets or sets an associated summary type for the control.
        /// </summary>
        [DefaultValue(SummaryType.None), LocalizedDescription("Desc_TextBox_SummaryType")]
        [LocalizedCategory("Category_Summary")]
        public SummaryType SummaryType
        {
            get { return _summaryType; }
            set { _summaryType = value; }
        }

        /// <summary>
        /// Gets or sets an associated summary function for the control.
        /// </summary>
        [DefaultValue(SummaryFunc.Sum), LocalizedDescription("Desc_TextBox_SummaryFunc")]
        [LocalizedCategory("Category_Summary")]
        public SummaryFunc SummaryFunc
        {
            get { return _summaryFunc; }
            set { _summaryFunc = value; }
        }

        /// <summary>
        /// Gets or sets an associated summary running for the control.
        /// </summary>
        [DefaultValue(SummaryRunning.None), LocalizedDescription("Desc_TextBox_SummaryRunning")]
        [LocalizedCategory("Category_Summary")]
        public SummaryRunning SummaryRunning
        {
            get { return _summaryRunning; }
            set { _summaryRunning = value; }
        }

        /// <summary>
        /// Gets or sets an associated summary group for the control.
        /// </summary>
        [DefaultValue(null), LocalizedDescription("Desc_TextBox_SummaryGroup")]
        [TypeConverter(typeof(GroupNameConverter))]
        [LocalizedCategory("Category_Summary")]
        [Localizable(true)]
        public string SummaryGroup
        {
            get { return _summaryGroupName; }
            set { _summaryGroupName = value; }
        }

        /// <summary>
        /// Gets or sets an associated summary distinct field for the control.         
        /// </summary>
        [TypeConverter(typeof(DataFieldConverter))]
        [LocalizedDescription("Desc_TextBox_DistinctField")]
        [LocalizedCategory("Category_Summary")]
        [Localizable(true)]
        [DefaultValue(null)]
        public string DistinctField
        {
            get { return _distinctFieldName; }
            set { _distinctFieldName = value; }
        }

        /// <summary>
        /// Represents a style sheet string.
        /// </summary>
        [LocalizedDescription("Desc_TextBox_Style"), Category("Appearance"),
         RefreshProperties(RefreshProperties.All),
         Localizable(true),
         DefaultValue(""),
         NotifyParentProperty(true)]
        public string Style
        {
            get { return _style.CSSText; }
            set
            {
                if (_style.CSSText != value)
                {
                    _style.CSSText = value;
                    // Many public properties are views over the CSS, so the type descriptor is
                    // refreshed to make property grids re-read them. Unchanged text skips both the
                    // assignment and the refresh.
                    TypeDescriptor.Refresh((object)this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the selected control.
        /// </summary>
        [TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
        [Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, "
                + "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, "
                + "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Color), "Black"), LocalizedDescription("Desc_TextBox_ForeColor")]
        [Category("Appearance")]
        public Color ForeColor
        {
            // Hidden from designer serialization. The color is kept in _style rather than in a
            // field of this class.
            get { return _style.ForeColor; }
            set { _style.ForeColor = value; }
        }

        /// <summary>
        /// Gets or sets the background color of the selected control.
        /// </summary>
        [TypeConverter(typeof(TransparentColorConverter))]
        [Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, "
                + "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, "
                + "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Color), "Transparent"), LocalizedDescription("Desc_TextBox_BackColor")]
        [Category("Appearance")]
        public Color BackColor
        {
            // Like ForeColor, the background color is stored in _style. Render fills the
            // background only when it is neither Transparent nor Empty.
            get { return _style.BackColor; }
            set { _style.BackColor = value; }
        }

        /// <summary>
        /// Gets or sets the font of the text displayed by the control.
        /// </summary>
        [Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, "
                + "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, "
                + "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [LocalizedDescription("Desc_TextBox_Font")]
        [Category("Appearance"), NotifyParentProperty(true), Browsable(true)]
        public Font Font
        {
            // The font changes both how many characters fit and how tall a line is, so both layout
            // caches are reset.
            get { return _style.Font; }
            set
            {
                _style.Font = value;
                _scaleX = 0;
                _cachedLineHeight = 0;
            }
        }

        /// <summary>
        /// Rotate text 90-degree to the right.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [LocalizedDescription("Desc_TextBox_VerticalText")]
        [Category("Appearance"), DefaultValue(false)]
        public bool VerticalText
        {
            // Stored as the CSS vertical-font setting. Render, FlexSize and CalcCut only apply it
            // when MinCondenseRate is 100.
            get { return _style.DdVerticalFont == ddVerticalFontStyles.True; }
            set { _style.DdVerticalFont = value ? ddVerticalFontStyles.True : ddVerticalFontStyles.False; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control's text wraps to fit the Size of the control.
        /// </summary>
        /// <remarks>
        /// Use <see cref="WrapMode"/> instead.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true)]
        [Obsolete("Do not use this property, use WrapMode instead")]
        public bool WordWrap
        {
            // Legacy view of WrapMode. It reads true only for WordWrap, so CharWrap reads as
            // false, and assigning false selects NoWrap.
            get { return WrapMode == WrapMode.WordWrap; }
            set { WrapMode = value ? WrapMode.WordWrap : WrapMode.NoWrap; }
        }

        /// <summary>
        /// Specifies how the control's text wraps.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(WrapMode.WordWrap)]
        [LocalizedDescription("Desc_TextBox_WrapMode")]
        [Category("Appearance")]
        public WrapMode WrapMode
        {
            get
            {
                if (_style != null)
                {
                    // The CSS wrap mode decides first. Inherit defers to white-space: Inherit with
                    // WhiteSpace NoWrap reads as NoWrap, and Inherit with any other white-space
                    // reads as WordWrap. Any CSS value not listed falls to WordWrap.
                    switch (_style.WrapMode)
                    {
                        case ddWrapModeTypes.NoWrap: return WrapMode.NoWrap;
                        case ddWrapModeTypes.CharWrap: return WrapMode.CharWrap;
                        case ddWrapModeTypes.Inherit:
                            {
                                if (_style.WhiteSpace != ddWhiteSpaceTypes.NoWrap)
                                    return WrapMode.WordWrap;
                                return WrapMode.NoWrap;
                            }
                        default: return WrapMode.WordWrap;
                    }
                }
                return WrapMode.WordWrap;
            }
            set
            {
                if (_style != null)
                {
                    // Both CSS properties are written so the getter reads back the same mode.
                    // NoWrap sets both to NoWrap, WordWrap sets both to Inherit, and CharWrap
                    // keeps white-space Inherit while setting the wrap mode to CharWrap.
                    switch (value)
                    {
                        case WrapMode.NoWrap:
                            {
                                _style.WhiteSpace = ddWhiteSpaceTypes.NoWrap;
                                _style.WrapMode = ddWrapModeTypes.NoWrap;
                                break;
                            }
                        case WrapMode.WordWrap:
                            {
                                _style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
                                _style.WrapMode = ddWrapModeTypes.Inherit;
                                break;
                            }
                        case WrapMode.CharWrap:
                            {
                                _style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
                                _style.WrapMode = ddWrapModeTypes.CharWrap;
                                break;
                            }
                        default://same as WordWrap
                            {
                                _style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
                                _style.WrapMode = ddWrapModeTypes.Inherit;
                                break;
                            }
                    }
                }

                // Wrapping changes how much text fits per line, so the cached condense factor is
                // dropped even if the mode is unchanged.
                _scaleX = 0;
            }
        }
        /// <summary>
        /// Gets or sets the vertical alignment.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(VerticalTextAlignment.Top)]
        [LocalizedDescription("Desc_TextBox_VerticalAlignment")]
        [Category("Appearance")]
        public VerticalTextAlignment VerticalAlignment
        {
            // Translated between the CSS vertical-align value and the canvas enum by
            // VAlignCSSToCanvas and VAlignCanvasToCSS.
            get { return VAlignCSSToCanvas(_style.VerticalAlign); }
            set { _style.VerticalAlign = VAlignCanvasToCSS(value); }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
        /// <value>The alignment.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(TextAlignment.Left)]
        [LocalizedDescription("Desc_TextBox_Alignment")]
        [Category("Appearance")]
        public TextAlignment Alignment
        {
            // Translated by AlignCSSToCanvas and AlignCanvasToCSS. The justify setting below is
            // only consulted when this is Justify.
            get { return AlignCSSToCanvas(_style.TextAlign); }
            set { _style.TextAlign = AlignCanvasToCSS(value); }
        }

        /// <summary>
        /// Gets or sets the justify type when text is aligned to <see cref="TextAlignment.Justify"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(TextJustify.Auto)]
        [LocalizedDescription("Desc_TextBox_Justify")]
        [Category("Appearance")]
        public TextJustify TextJustify
        {
            get { return JustifyCSSToCanvas(_style.TextJustify); }
            set { _style.TextJustify = JustifyCanvasToCSS(value); }
        }

        /// <summary>
        /// Reports to the renderer that FlexSize is implemented for this item.
        /// </summary>
        bool IRenderableItem.SupportsFlexSize()
        {
            return true;
        }

        /// <summary>
        /// Set by FlexSize when the measured text is shorter than the control and CanShrink is on.
        /// While it is true, Render and ResetTextRenderHint skip the shrink-to-fit font path.
        /// </summary>
        internal bool CanShrinkApplied
        {
            get { return _canShrinkApplied; }
        }

        /// <summary>
        /// Measures the text at the proposed width. If growing or shrinking is allowed, it writes
        /// the measured height into newSize.Height and returns true; the width is never changed.
        /// With ShrinkToFit and no condensing, the font is reduced during Render instead, so the
        /// height stays fixed and false is returned.
        /// </summary>
        bool IRenderableItem.FlexSize(ref SizeF newSize)
        {
            if (ShrinkToFit && MinCondenseRate == MinCondenseRateDefault)
                return false;

            if (!_canGrow && !_canShrink)
                return false;

            SizeF size = SizeF.Empty;

            // Empty text measures as zero height, so a CanShrink box collapses to height 0 and a
            // CanGrow-only box is left unchanged.
            if (string.IsNullOrEmpty(Text))
            {
                size = new SizeF(0, 0);
            }
            else
            {
                var parameters = new TextLayoutParams
                {
                    HorizontalAlignment = Alignment,
                    TextJustify = TextJustify,
                    MultiLine = MultiLine,
                    WrapMode = WrapMode,
                    EnableKinsoku = Kinsoku,
                    IsRtl = RightToLeft,
                    VerticalAlignment = VerticalAlignment,
                    CharacterSpacing = CharacterSpacing / 72f,
                    LineSpacing = LineSpacing / 72f
                };
                // Vertical layout is only requested when no condensing is in effect, which matches
                // the condition used in Render.
                if (MinCondenseRate == MinCondenseRateDefault)
                    parameters.IsVertical = VerticalText;

                var text = NormalizeLineFeeds(_text);
                // Available text width is the proposed width minus the horizontal padding and
                // twice xMultiplier, each divided by 72. Example: width 2, Padding.Horizontal 72
                // and xMultiplier 0 give 1.
                var width = newSize.Width - Padding.Horizontal / 72f - xMultiplier / 72f * 2;
                // CalcScaleX returns the horizontal condense factor, and layout then runs at width
                // / scaleX so the condensed text fills the real width. With scaleX 0.8 and width
                // 1, the text wraps as if the box were 1.25 wide.
                var scaleX = LayoutHelper2.CalcScaleX(TextLayout, text, Font, width, parameters, MinCondenseRate);
                size = TextLayout.Layout(text, Font, width / scaleX, parameters).Size;
                // Adds back the padding and the xMultiplier/yMultiplier borders removed before
                // layout, so the size can be compared with m_size.
                size.Width += (2 * xMultiplier + Padding.Horizontal) / 72f;
                size.Height += (2 * yMultiplier + Padding.Vertical) / 72f;

                // Caches the factor measured here so Render can reuse it instead of recomputing.
                if (!string.IsNullOrEmpty(Text))
                    _scaleX = scaleX;
            }

            // Shrinking applies only when the measured height is smaller, and growing only when it
            // is larger. Example with m_size.Height 0.2: a measured 0.5 with CanGrow sets
            // newSize.Height to 0.5 and returns true. A measured 0.1 with CanShrink sets 0.1,
            // returns true and sets _canShrinkApplied.
            _canShrinkApplied = size.Height < m_size.Height && _canShrink;
            
            bool needUpdate = (size.Height > m_size.Height && _canGrow) || _canShrinkApplied;
            if (needUpdate)
                newSize.Height = size.Height;
            return needUpdate;
        }

        /// <summary>
        /// Gets or sets class name in the collection of class styles in the report.
        /// </summary>
        /// <value>The name of the class defined in one of the <see cref="StyleSheet"/> style block
        /// or "Normal" if the class is not specified. Class names defined in the <see cref="SectionReport.LocalStyleSheet"/>
        /// override class names defined in the <see cref="SectionReport.GlobalStyleSheet"/>.</value>
        [DefaultValue(DefaultClassName)]
        [TypeConverter(typeof(ReportClassNameConverter))]
        [LocalizedDescription("Desc_TextBox_ClassName")]
        [Category("Appearance")]
        [Localizable(true)]
        [NotifyParentProperty(true)]
        public string ClassName
        {
            get
            {
                // While the style is bound to the global sheet, the local field is authoritative.
                // After SetStyleSheet switches to another sheet, the style's own ClassName is
                // reported.
                if (ReferenceEquals(_style.ParentStyleSheet, SectionReport.GlobalStyleSheet))
                    return _className;
                return _style.ClassName;
            }
            set
            {
                if (ClassName != value)
                {
                    // A null name is stored as Normal in the field but passed to the style as
                    // null.
                    _className = value ?? DefaultClassName;
                    _style.ClassName = value;
                }
            }
        }

        /// <summary/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void RefreshStyles()
        {
            // The setter ignores an unchanged name, so the name is cleared and then restored to
            // force the style to re-apply its class rules. When the name is already empty, both
            // assignments are no-ops.
            var name = ClassName;
            ClassName = string.Empty;
            ClassName = name;
        }

        /// <summary>
        /// Display string drawn by Render. It is either assigned directly or derived from Value
        /// through the output format.
        /// </summary>
        private string _text;

        /// <summary>
        /// Last value assigned to Value. TextInfoItem.Create and GetTextRectWithSkipCode read it,
        /// and QuickSave persists it when its type code is supported.
        /// </summary>
        private object _value;

        /// <summary>
        /// Gets the current value of the bound bound using the <see cref="OutputFormat"/> property, if it is set.
        /// </summary>
        [Browsable(false)]
        [LocalizedDescription("Desc_TextBox_Value")]
        [Category("Data"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get { return _value; }

            set
            {
                // Stores the raw value and derives Text from it. Each branch returns, so exactly
                // one formatting rule applies, and strings are tested before DateTime and DBNull.
                _value = value;

                if (_value == null)
                {
                    // Null without a format clears Text. With a format, null itself (null as
                    // DBNull is still null) is handed to the formatter.
                    if (string.IsNullOrEmpty(_outputFormat))
                    {
                        Text = null;
                        return;
                    }

                    _value = value as DBNull;
                    Text = VbFunctions.Format(_value, _outputFormat, GetCurrentCulture());
                    return;
                }

                if (string.IsNullOrEmpty(_outputFormat))
                {
                    // With no format, Text is the plain ToString of the value.
                    Text = value.ToString();
                    return;
                }

                if (_value is string)
                {
                    string s = _value as string;
                    try
                    {
                        // A string that parses as a floating-point number in the current culture
                        // is formatted as a double, so numeric text still honors OutputFormat. Any
                        // other string, or any exception while formatting, leaves the string as
                        // the Text.
                        if (double.TryParse(s, NumberStyles.Float, GetCurrentCulture(), out double doubleValue))
                        {
                            Text = VbFunctions.Format(doubleValue, _outputFormat, GetCurrentCulture());
                        }
                        else
                            Text = s;
                    }
                    catch (Exception)
                    {
                        Text = s;
                    }
                    return;
                }

                // Matches a boxed DateTime, which is formatted directly.
                if (_value as DateTime? != null)
                {
                    Text = VbFunctions.Format(_value, _outputFormat, GetCurrentCulture());
                    return;
                }

                if (value is DBNull)
                {
                    if (string.IsNullOrEmpty(_outputFormat))
                    {
                        Text = null;
                        return;
                    }
                    _value = value;
                    Text = VbFunctions.Format(_value, _outputFormat, GetCurrentCulture());
                    return;
                }

                // All remaining types, for example integers, decimals or booleans, go straight to
                // the formatter.
                Text = VbFunctions.Format(_value, _outputFormat, GetCurrentCulture());
                return;
            }
        }

        /// <summary>
        /// Bound values pass through the Value setter, so they are formatted exactly as a direct
        /// assignment would be.
        /// </summary>
        void IRenderableItem.SetDefaultBoundValue(object value)
        {
            Value = value;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Decides whether QuickSave can write _value. Null returns false with TypeCode.Empty. The
        /// type codes listed return true. Values with any other type code, such as Object, are not
        /// saved and load back as null.
        /// </summary>
        private static bool IsTypeCodeSupported(object o, out TypeCode tc)
        {
            tc = TypeCode.Empty;
            if (o == null)
                return false;

            tc = Type.GetTypeCode(o.GetType());
            switch (tc)
            {
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.Char:
                case TypeCode.DateTime:
                case TypeCode.DBNull:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.String:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
            }

            return false;
        }

        private static void WriteVariantValue(BinaryWriter binWriter, object o, TypeCode tc)
        {
            // The type code goes first as a 16-bit value so ReadVariantValue knows which payload
            // follows. DBNull writes only this code.
            binWriter.Write((short)tc);

            switch (tc)
            {
                case TypeCode.Boolean:
                    binWriter.Write((bool)o);
                    return;
                case TypeCode.Byte:
                    binWriter.Write((byte)o);
                    return;
                case TypeCode.Char:
                    binWriter.Write((char)o);
                    return;
                case TypeCode.DateTime:
                    // A DateTime is written as seven Int32 parts, year through millisecond, for 28
                    // bytes. ReadVariantValue rebuilds the value from exactly these parts.
                    DateTime d = (DateTime)o;
                    binWriter.Write(d.Year);
                    binWriter.Write(d.Month);
                    binWriter.Write(d.Day);
                    binWriter.Write(d.Hour);
                    binWriter.Write(d.Minute);
                    binWriter.Write(d.Second);
                    binWriter.Write(d.Millisecond);
                    return;
                case TypeCode.Decimal:
                    binWriter.Write((decimal)o);
                    return;
                case TypeCode.Double:
                    binWriter.Write((double)o);
                    return;
                case TypeCode.Int16:
                    binWriter.Write((Int16)o);
                    return;
                case TypeCode.Int32:
                    binWriter.Write((Int32)o);
                    return;
                case TypeCode.Int64:
                    binWriter.Write((Int64)o);
                    return;
                case TypeCode.SByte:
                    binWriter.Write((sbyte)o);
                    return;
                case TypeCode.Single:
                    binWriter.Write((Single)o);
                    return;
                case TypeCode.String:
                    binWriter.Write((string)o);
                    return;
                case TypeCode.UInt16:
                    binWriter.Write((UInt16)o);
                    return;
                case TypeCode.UInt32:
                    binWriter.Write((UInt32)o);
                    return;
                case TypeCode.UInt64:
                    binWriter.Write((UInt64)o);
                    return;
            }
        }

        /// <summary>
        /// Mirror of WriteVariantValue. An unknown type code returns null without reading a
        /// payload, leaving the reader just past the code.
        /// </summary>
        private static object ReadVariantValue(BinaryReader binReader)
        {
            TypeCode tc = (TypeCode)binReader.ReadInt16();
            switch (tc)
            {
                case TypeCode.Boolean:
                    return binReader.ReadBoolean();
                case TypeCode.Byte:
                    return binReader.ReadByte();
                case TypeCode.Char:
                    return binReader.ReadChar();
                case TypeCode.DateTime:
                    Int32 year = binReader.ReadInt32();
                    Int32 month = binReader.ReadInt32();
                    Int32 day = binReader.ReadInt32();
                    Int32 hour = binReader.ReadInt32();
                    Int32 minute = binReader.ReadInt32();
                    Int32 second = binReader.ReadInt32();
                    Int32 millisecond = binReader.ReadInt32();
                    return new DateTime(year, month, day, hour, minute, second, millisecond);
                case TypeCode.DBNull:
                    return DBNull.Value;
                case TypeCode.Decimal:
                    return binReader.ReadDecimal();
                case TypeCode.Double:
                    return binReader.ReadDouble();
                case TypeCode.Int16:
                    return binReader.ReadInt16();
                case TypeCode.Int32:
                    return binReader.ReadInt32();
                case TypeCode.Int64:
                    return binReader.ReadInt64();
                case TypeCode.SByte:
                    return binReader.ReadSByte();
                case TypeCode.Single:
                    return binReader.ReadSingle();
                case TypeCode.String:
                    return binReader.ReadString();
                case TypeCode.UInt16:
                    return binReader.ReadUInt16();
                case TypeCode.UInt32:
                    return binReader.ReadUInt32();
                case TypeCode.UInt64:
                    return binReader.ReadUInt64();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each bit tells QuickLoad that an optional field follows in the stream; a missing bit
        /// means the default value. The bit value 8 is not assigned.
        /// </summary>
        [Flags]
        enum QuickSaveFlags : uint
        {
            TEXT = 1,
            STYLE = 2,
            COUNTNULLVALS = 4,
            CLASSNAME = 16,
            DISTINCTFIELD = 32,
            HYPERLINK = 64,
            MULTILINE = 128,
            OUTPUTFORMAT = 256,
            SUMMARYFUNC = 512,
            SUMMARYGROUP = 1024,
            SUMMARYRUNNING = 2048,
            SUMMARYTYPE = 4096,
            VALUE = 8192,
            CHARACTERSPACING = 16384,
            LINESPACING = 32768,
            PADDING = 65536,
            CURRENCYCULTURE = 131072,
            MINCONDENSERATE = 262144,
            SCALEX = 524288,
            RTL = 1048576,
            LINEHEIGHT = 2097152,
        }

        /// <summary/>
        protected override void QuickSave(BinaryWriter binWriter)
        {
            // Writes base state first, then a uint of presence flags, then the flagged payloads in
            // a fixed order. QuickLoad reads them in exactly this sequence, so reordering either
            // side would shift every later field.
            base.QuickSave(binWriter);
            var flags = 0u;

            if (_doCountNullValues)
                flags |= (uint)QuickSaveFlags.COUNTNULLVALS;
            if (!string.IsNullOrEmpty(_text))
                flags |= (uint)QuickSaveFlags.TEXT;

            TypeCode typeCode = TypeCode.Empty;
            if ((_value != null) && (IsTypeCodeSupported(_value, out typeCode)))
                flags |= (uint)QuickSaveFlags.VALUE;

            var style = _style.CSSText;
            if (style.Length != 0)
                flags |= (uint)QuickSaveFlags.STYLE;
            var name = ClassName;
            // The class name is only written when it differs from Normal and is non-empty, so both
            // Normal and an empty name load back as Normal.
            if (name != null && name != DefaultClassName && name.Length != 0)
                flags |= (uint)QuickSaveFlags.CLASSNAME;
            if (!string.IsNullOrEmpty(_distinctFieldName))
                flags |= (uint)QuickSaveFlags.DISTINCTFIELD;
            if (!string.IsNullOrEmpty(_hyperLink))
                flags |= (uint)QuickSaveFlags.HYPERLINK;
            // MultiLine defaults to true, so its flag marks the false case.
            if (!_isMultiLine)
                flags |= (uint)QuickSaveFlags.MULTILINE;
            if (!string.IsNullOrEmpty(_outputFormat))
                flags |= (uint)QuickSaveFlags.OUTPUTFORMAT;
            if (_summaryFunc != default)
                flags |= (uint)QuickSaveFlags.SUMMARYFUNC;
            if (!string.IsNullOrEmpty(_summaryGroupName))
                flags |= (uint)QuickSaveFlags.SUMMARYGROUP;
            if (_summaryRunning != default)
                flags |= (uint)QuickSaveFlags.SUMMARYRUNNING;
            if (_summaryType != default)
                flags |= (uint)QuickSaveFlags.SUMMARYTYPE;
            if (_characterSpacing != 0f)
                flags |= (uint)QuickSaveFlags.CHARACTERSPACING;
            if (MinCondenseRate != MinCondenseRateDefault)
                flags |= (uint)QuickSaveFlags.MINCONDENSERATE;
            if (_lineSpacing != 0f)
                flags |= (uint)QuickSaveFlags.LINESPACING;
            if (_padding != PaddingEx.Empty)
                flags |= (uint)QuickSaveFlags.PADDING;
            if (_isRightToLeft != false)
                flags |= (uint)QuickSaveFlags.RTL;
            // Set whenever a currency culture exists. The culture is then written as its LCID
            // followed by its name.
            if (_currencyCulture != null)
                flags |= (uint)QuickSaveFlags.CURRENCYCULTURE;
            // The cached condense factor and line height are persisted as well. After loading,
            // Render and CalcLineHeight reuse them while they stay nonzero.
            if (_scaleX != 0)
                flags |= (uint)QuickSaveFlags.SCALEX;
            if (_cachedLineHeight != 0)
                flags |= (uint)QuickSaveFlags.LINEHEIGHT;

            binWriter.Write(flags);
            if ((flags & (uint)QuickSaveFlags.TEXT) != 0)
                binWriter.Write(_text);
            if ((flags & (uint)QuickSaveFlags.STYLE) != 0)
                binWriter.Write(style);
            if ((flags & (uint)QuickSaveFlags.CLASSNAME) != 0)
                binWriter.Write(name);
            if ((flags & (uint)QuickSaveFlags.DISTINCTFIELD) != 0)
                binWriter.Write(_distinctFieldName);
            if ((flags & (uint)QuickSaveFlags.HYPERLINK) != 0)
                binWriter.Write(_hyperLink);
            if ((flags & (uint)QuickSaveFlags.MULTILINE) != 0)
                binWriter.Write(_isMultiLine);
            if ((flags & (uint)QuickSaveFlags.OUTPUTFORMAT) != 0)
                binWriter.Write(_outputFormat);
            if ((flags & (uint)QuickSaveFlags.RTL) != 0)
                binWriter.Write(_isRightToLeft);
            // The four summary fields share one guard. Inside it they are written in the order
            // func, type, running, group, which is not the order of their flags.
            if ((flags & ((uint)QuickSaveFlags.SUMMARYFUNC | (uint)QuickSaveFlags.SUMMARYGROUP | (uint)QuickSaveFlags.SUMMARYRUNNING | (uint)QuickSaveFlags.SUMMARYTYPE)) != 0)
            {
                if ((flags & (uint)QuickSaveFlags.SUMMARYFUNC) != 0)
                    binWriter.Write((byte)_summaryFunc);
                if ((flags & (uint)QuickSaveFlags.SUMMARYTYPE) != 0)
                    binWriter.Write((byte)_summaryType);
                if ((flags & (uint)QuickSaveFlags.SUMMARYRUNNING) != 0)
                    binWriter.Write((byte)_summaryRunning);
                if ((flags & (uint)QuickSaveFlags.SUMMARYGROUP) != 0)
                    binWriter.Write(_summaryGroupName);
            }
            if ((flags & (uint)QuickSaveFlags.VALUE) != 0)
                WriteVariantValue(binWriter, _value, typeCode);
            if ((flags & (uint)QuickSaveFlags.CHARACTERSPACING) != 0)
                binWriter.Write(_characterSpacing);
            if ((flags & (uint)QuickSaveFlags.MINCONDENSERATE) != 0)
                binWriter.Write(_minCondenseRate);
            if ((flags & (uint)QuickSaveFlags.LINESPACING) != 0)
                binWriter.Write(_lineSpacing);
            if ((flags & (uint)QuickSaveFlags.PADDING) != 0)
                LayoutHelper2.WritePaddingBinary(binWriter, _padding);
            if ((flags & (uint)QuickSaveFlags.CURRENCYCULTURE) != 0)
            {
                binWriter.Write(_currencyCulture.LCID);
                binWriter.Write(_currencyCulture.Name);
            }
            if ((flags & (uint)QuickSaveFlags.SCALEX) != 0)
                binWriter.Write(_scaleX);

            // The culture LCID is always written, with -1 for no culture. It sits between the
            // scale factor and the line height whatever the flags say.
            binWriter.Write(_cultureInfo != null ? _cultureInfo.LCID : -1);
            if ((flags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
                binWriter.Write(_cachedLineHeight);
        }

        /// <summary/>
        protected override void QuickLoad(BinaryReader binReader)
        {
            // Reads in the same order QuickSave wrote. When a flag is absent, the field is usually
            // assigned its default; for example, a missing MULTILINE bit restores true.
            base.QuickLoad(binReader);
            var flags = (QuickSaveFlags)binReader.ReadUInt32();

            _doCountNullValues = (flags & QuickSaveFlags.COUNTNULLVALS) != 0;
            if ((flags & QuickSaveFlags.TEXT) != 0)
                _text = binReader.ReadString();
            else
                _text = null;
            // Style and ClassName go through their setters, so the CSS is re-parsed and the class
            // re-applied. The remaining fields are set directly and skip setter checks such as the
            // MinCondenseRate range.
            if ((flags & QuickSaveFlags.STYLE) != 0)
                Style = binReader.ReadString();
            else
                Style = "";
            if ((flags & QuickSaveFlags.CLASSNAME) != 0)
                ClassName = binReader.ReadString();
            else
                ClassName = DefaultClassName;
            if ((flags & QuickSaveFlags.DISTINCTFIELD) != 0)
                _distinctFieldName = binReader.ReadString();
            else
                _distinctFieldName = null;
            if ((flags & QuickSaveFlags.HYPERLINK) != 0)
                _hyperLink = binReader.ReadString();
            else
                _hyperLink = null;
            if ((flags & QuickSaveFlags.MULTILINE) != 0)
                _isMultiLine = binReader.ReadBoolean();
            else
                _isMultiLine = MultiLineDefault;
            if ((flags & QuickSaveFlags.OUTPUTFORMAT) != 0)
                _outputFormat = binReader.ReadString();
            else
                _outputFormat = null;
            if ((flags & QuickSaveFlags.RTL) != 0)
                _isRightToLeft = binReader.ReadBoolean();
            else
                _isRightToLeft = false;
            if ((flags & (QuickSaveFlags.SUMMARYFUNC | QuickSaveFlags.SUMMARYGROUP | QuickSaveFlags.SUMMARYRUNNING | QuickSaveFlags.SUMMARYTYPE)) != 0)
            {
                // Missing summary fields inside the guarded block are set to the same defaults as
                // the else branch.
                if ((flags & QuickSaveFlags.SUMMARYFUNC) != 0)
                    _summaryFunc = (SummaryFunc)binReader.ReadByte();
                else
                    _summaryFunc = SummaryFunc.Sum;
                if ((flags & QuickSaveFlags.SUMMARYTYPE) != 0)
                    _summaryType = (SummaryType)binReader.ReadByte();
                else
                    _summaryType = SummaryType.None;
                if ((flags & QuickSaveFlags.SUMMARYRUNNING) != 0)
                    _summaryRunning = (SummaryRunning)binReader.ReadByte();
                else
                    _summaryRunning = SummaryRunning.None;
                if ((flags & QuickSaveFlags.SUMMARYGROUP) != 0)
                    _summaryGroupName = binReader.ReadString();
            }
            else
            {
                _summaryType = SummaryType.None;
                _summaryFunc = SummaryFunc.Sum;
                _summaryRunning = SummaryRunning.None;
                _summaryGroupName = null;
            }
            if ((flags & QuickSaveFlags.VALUE) != 0)
                _value = ReadVariantValue(binReader);
            else
                _value = null;
            if ((flags & QuickSaveFlags.CHARACTERSPACING) != 0)
                _characterSpacing = binReader.ReadSingle();
            else
                _characterSpacing = 0f;
            if ((flags & QuickSaveFlags.MINCONDENSERATE) != 0)
                _minCondenseRate = binReader.ReadInt32();
            else
                _minCondenseRate = MinCondenseRateDefault;
            if ((flags & QuickSaveFlags.LINESPACING) != 0)
                _lineSpacing = binReader.ReadSingle();
            else
                _lineSpacing = 0f;
            Padding = (flags & QuickSaveFlags.PADDING) != 0 ? LayoutHelper2.ReadPadding(binReader) : PaddingEx.Empty;
            // Reads the LCID and then the name, the order QuickSave wrote them in.
            CurrencyCulture = (flags & QuickSaveFlags.CURRENCYCULTURE) != 0 ? GetCurrencyCulture(binReader.ReadInt32(), binReader.ReadString()) : DEFAULT_CULTURE;
            if ((flags & QuickSaveFlags.SCALEX) != 0)
                _scaleX = binReader.ReadSingle();
            else
                _scaleX = 0;
            var lcid = binReader.ReadInt32();
            // -1 maps back to no culture. The resolved-culture cache is dropped so the next
            // GetCurrentCulture uses the loaded setting.
            _cultureInfo = lcid == -1 ? null : new System.Globalization.CultureInfo(lcid);
            _cultureInfoCache = null;
            if ((flags & QuickSaveFlags.LINEHEIGHT) != 0)
                _cachedLineHeight = binReader.ReadSingle();
            else
                _cachedLineHeight = 0.0f;
        }

        /// <summary>
        /// When the stored LCID is 4096, the culture is built from its name first. If that throws,
        /// or for any other LCID, it is built from the LCID.
        /// </summary>
        private static System.Globalization.CultureInfo GetCurrencyCulture(int _lcid, string _name)
        {
            if (_lcid == 4096)
            {
                try { return new System.Globalization.CultureInfo(_name); } catch { }
            }
            return new System.Globalization.CultureInfo(_lcid);
        }
        #endregion

        /// <summary>
        /// After switching sheets, the stored _className is re-applied to the style. Both layout
        /// caches are reset, since fonts and spacing may now resolve differently.
        /// </summary>
        void IRenderableItem.SetStyleSheet(MivoVia.StyleSheet styleSheet)
        {
            _style.SetStyleSheet(styleSheet);
            _style.ClassName = _className;
            _scaleX = 0;
            _cachedLineHeight = 0;
        }

        /// <summary>
        /// Shrinks the rectangle by xMultiplier / 72 on the left and right, and by yMultiplier / 72
        /// on the top and bottom. For example, xMultiplier 7.2 on a 1-wide rectangle leaves 0.8 of
        /// width.
        /// </summary>
        private RectangleF GetTextRect(RectangleF rc)
        {
            // rectangle should not contain padding, otherwise significant part of the text might be outside the rectangle of field
            rc.Inflate(-(xMultiplier / 72f), -(yMultiplier / 72f));
            return rc;
        }

        bool IRenderableItem.CalcCut(ref float docHeight)
        {   // calculates available document height, taking lines of text into account
            // margin is the space above the first line. For middle alignment, diff is the offset
            // of the centered text block: (inner height - text height) / 2, where inner height
            // excludes padding and both yMultiplier borders.
            float margin = (yMultiplier + Padding.Top) / 72f;
            float diff = 0;
            if (VerticalAlignment == VerticalTextAlignment.Middle)
            {
                var parameters = new TextLayoutParams
                {
                    Padding = Padding,
                    HorizontalAlignment = Alignment,
                    TextJustify = TextJustify,
                    MultiLine = MultiLine,
                    WrapMode = WrapMode,
                    EnableKinsoku = Kinsoku,
                    IsRtl = RightToLeft,
                    VerticalAlignment = VerticalAlignment,
                    CharacterSpacing = CharacterSpacing / 72f,
                    LineSpacing = LineSpacing / 72f
                };
                if (MinCondenseRate == MinCondenseRateDefault)
                    parameters.IsVertical = VerticalText;
                var text = NormalizeLineFeeds(_text);
                var textHeight
                    = TextLayout.Layout(text, Font,
                       (m_size.Width - (xMultiplier * 2f) / 72f),
                       parameters).Size.Height;
                diff = (m_size.Height - ((yMultiplier * 2f + Padding.Vertical) / 72f) - textHeight) / 2;
            }
            float h = CalcLineHeight(Font, LineSpacing);
            // The truncating cast keeps only whole lines. Example: h 0.2, margin 0.05, diff 0 and
            // docHeight 0.5 give cnt 2, so docHeight becomes 0.45 and true is returned. When not
            // even one line fits, docHeight becomes 0 and false is returned.
            int cnt = (int)((docHeight - diff - margin) / h);
            if (cnt <= 0)
            {
                docHeight = 0;
                return false;
            }
            docHeight = diff + cnt * h + margin;
            return true;
        }

        bool IRenderableItem.CanCut(float docHeight)
        { // return whether it is possible to split control at specified point without possible data damage (e.g. breaking character base by applying RTL character type from another base)
            // A cut beyond the control's height does not pass through its text.
            if (docHeight > Height)
            {
                return true;
            }
            // In cross-platform mode, vertical text accepts a cut at any position.
            if (CompatibilityMode == CompatibilityModes.CrossPlatform && VerticalText)
            {
                return true;
            }
            float h = CalcLineHeight(Font, LineSpacing);
            float margin = (yMultiplier + Padding.Top) / 72f;
            // Otherwise the cut must fall on a line boundary, using the same formula as CalcCut
            // but without the middle-alignment offset. With h 0.2 and margin 0.05, 0.45 passes,
            // while 0.5 fails because it recomputes to 0.45. When cnt is 0, only cuts near 0 pass.
            int cnt = (int)((docHeight - margin) / h);
            float calcHeight;
            if (cnt == 0)
                calcHeight = 0;
            else
                calcHeight = cnt * h + margin;
            if (Math.Abs(calcHeight - docHeight) < 0.00001) // due to rounding errors
            {
                return true;
            }
            return false;
        }

        private bool _canShrinkApplied;

        private float _cachedLineHeight;

        /// <summary>
        /// 0 means nothing is cached. Font, LineSpacing and SetStyleSheet reset it. Once a value is
        /// cached, the font and spacing arguments are not consulted.
        /// </summary>
        private float CalcLineHeight(Font font, float lineSpacing)
        {
            if (_cachedLineHeight != 0.0f)
                return _cachedLineHeight;
            return _cachedLineHeight = base.CalcLineHeight(font, lineSpacing);
        }

        /// <summary/>
        protected override ControlType ControlType => ControlType.Textbox;

        /// <summary/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
        {
            // Covers only the vertical slice from startPos to endPos. For example, startPos 0.5
            // and endPos 1.2 give a 0.7-high rectangle starting 0.5 below the control's top.
            RectangleF cord = RectangleF.Empty;
            cord.X = m_location.X + pageOffset.X;
            cord.Y = m_location.Y + pageOffset.Y + startPos;
            cord.Width = m_size.Width;
            cord.Height = endPos - startPos;
            return cord;
        }

        /// <summary>
        /// Fills the background for the current slice and lays out the text. It then pushes the
        /// control's spacing, scale and padding onto the canvas, draws, and restores the canvas
        /// values it changed.
        /// </summary>
        void IRenderableItem.Render(DrawCanvas canvas, PointF offset, float startPos, float endPos)
        {
            RectangleF cord = RectangleF.Empty;
            cord.X = m_location.X + offset.X;
            cord.Y = m_location.Y + offset.Y + startPos;
            cord.Width = m_size.Width;
            cord.Height = endPos - startPos;


            canvas.BackColor = BackColor;
            if (BackColor != Color.Transparent && BackColor != Color.Empty && m_size.Height != 0)
            {
                canvas.FillRect(cord);
            }


            // A null text is replaced by an empty string and stored back into the field, so later
            // saves see empty rather than null.
            _text = _text ?? string.Empty;

            canvas.TextAngle = 0;
            canvas.ForeColor = ForeColor;

            // Passes the raw value with its format and cultures to the canvas. It is only written
            // when Create returns an item.
            var textInfoItem = TextInfoItem.Create(_outputFormat, _value, GetCurrentCulture(), _currencyCulture);

            if (textInfoItem != null)
            {
                canvas.WriteTextInfo(textInfoItem);
            }

            // The text rectangle uses the full control size whatever startPos and endPos are.
            // Those two values only shape the background rectangle.
            var rc = new RectangleF(offset.X + m_location.X, offset.Y + m_location.Y, m_size.Width, m_size.Height);

            rc = GetTextRect(rc);

            var parameters = new TextLayoutParams
            {
                HorizontalAlignment = Alignment,
                TextJustify = TextJustify,
                MultiLine = MultiLine,
                WrapMode = WrapMode,
                EnableKinsoku = Kinsoku,
                IsRtl = RightToLeft,
                VerticalAlignment = VerticalAlignment,
                CharacterSpacing = CharacterSpacing / 72f,
                LineSpacing = LineSpacing / 72f,
            };

            // Vertical text is only enabled on the canvas and in the layout when no condensing is
            // in effect.
            if (MinCondenseRate == MinCondenseRateDefault)
            {
                canvas.VerticalText = VerticalText;
                parameters.IsVertical = VerticalText;
            }

            var text = NormalizeLineFeeds(_text);
            // _scaleX is 0 whenever a setting that affects fitting has changed. It is then
            // recomputed from the text rectangle width minus the horizontal padding.
            if (_scaleX == 0)
            {
                _scaleX = LayoutHelper2.CalcScaleX(TextLayout, text, Font, rc.Width - Padding.Horizontal / 72f, parameters, MinCondenseRate);
            }

            var font = Font;
            var oldTextRenderHint = canvas.TextRenderHint;
            TextLayoutResult result;
            // Shrink-to-fit applies only without vertical text, without a CanShrink result from
            // FlexSize, and without condensing. ResetTextRenderHint tests the same condition to
            // decide whether to restore the render hint, so the two must stay identical.
            if (ShrinkToFit && !VerticalText && !_canShrinkApplied && MinCondenseRate == MinCondenseRateDefault)
            {
                parameters.Padding = Padding;
                canvas.TextRenderHint |= TextRenderHint.Autoshrink;
                float shortenedSize;
                result = TextLayout.LayoutShrinkToFit(text, Font, rc.Width, rc.Height, parameters, out shortenedSize);
                // A new font is only built when the layout picked a different size. It keeps the
                // original name, style, unit and GDI settings.
                if (shortenedSize != font.Size)
                {
                    font = new Font(font.Name, shortenedSize, font.Style, font.Unit, font.GdiCharSet,
                        font.GdiVerticalFont);
                }
            }
            else
            {
                // The layout width is divided by _scaleX, so the left and right padding are
                // divided too and keep their proportion once the canvas applies the scale. For
                // example, scaleX 0.5 turns a left padding of 10 into 20 and a width of 1 into 2.
                parameters.Padding = new PaddingEx((int)(Padding.Left / _scaleX), Padding.Top, (int)(Padding.Right / _scaleX), Padding.Bottom);
                result = TextLayout.Layout(text, Font, rc.Width / _scaleX, parameters);
            }

            var lines = result.Strings;

            canvas.Font = font;
            if (lines == null)
                lines = new string[0];

            // A lone justified line is drawn left-aligned instead of stretched, unless
            // DistributeAllLines asks for every line to be distributed.
            if (lines.Length == 1
                && Alignment == TextAlignment.Justify
                && TextJustify != TextJustify.DistributeAllLines)
            {
                canvas.TextAlignment = TextAlignment.Left;
            }
            else
            {
                canvas.TextAlignment = Alignment;
                if (Alignment == TextAlignment.Justify)
                    canvas.TextJustify = TextJustify;
            }

            string[] fallbackLines = null;
            // For justify, the logical strings are drawn with the visual lines as fallback. When
            // LogicalStrings is null, the visual lines serve as both.
            if (canvas.TextAlignment == TextAlignment.Justify)
            {
                fallbackLines = lines;
                lines = result.LogicalStrings ?? result.Strings;
            }

            canvas.VerticalTextAlignment = VerticalAlignment;
            canvas.RightToLeft = _isRightToLeft;
            canvas.WrapMode = WrapMode;
            // The current canvas values are saved so they can be restored after drawing. The new
            // spacing values are divided by 72 like the layout parameters.
            var characterSpacing = canvas.CharacterSpacing;
            var lineSpacing = canvas.LineSpacing;
            var scaleX = canvas.ScaleX;
            var newCharacterSpacing = CharacterSpacing / 72;
            var newLineSpacing = LineSpacing / 72;
            var padding = canvas.Padding;
            if (characterSpacing != newCharacterSpacing)
                canvas.CharacterSpacing = newCharacterSpacing;

            if (lineSpacing != newLineSpacing)
                canvas.LineSpacing = newLineSpacing;

            if (scaleX != _scaleX)
                canvas.ScaleX = _scaleX;

            if (padding != Padding)
                canvas.Padding = Padding;

            // May shift the rectangle horizontally for a formatted single-line value; otherwise it
            // returns the rectangle unchanged.
            rc = GetTextRectWithSkipCode(lines, fallbackLines, result.Size.Width, rc);

            if (!string.IsNullOrEmpty(_hyperLink))
            {
                canvas.DrawTextFallback(lines, rc.Left, rc.Top, rc.Width, rc.Height, _hyperLink, fallbackLines);
            }
            else
            {
                canvas.DrawTextFallback(lines, rc.Left, rc.Top, rc.Width, rc.Height, fallbackLines);
            }

            // Each saved value is written back only if the canvas now holds something different.
            if (characterSpacing != canvas.CharacterSpacing)
                canvas.CharacterSpacing = characterSpacing;

            if (lineSpacing != canvas.LineSpacing)
                canvas.LineSpacing = lineSpacing;

            // The canvas scale was only changed when the saved scale differed from _scaleX, so the
            // same test decides whether to restore it.
            if (scaleX != _scaleX)
                canvas.ScaleX = scaleX;

            if (padding != Padding)
                canvas.Padding = padding;

            // Vertical text is switched off on the canvas even if it was on before Render was
            // called.
            canvas.VerticalText = false;

            ResetTextRenderHint(canvas, oldTextRenderHint);
        }

        /// <summary>
        /// Undoes the Autoshrink hint that Render added, using the same condition Render used to
        /// add it.
        /// </summary>
        private void ResetTextRenderHint(DrawCanvas canvas, TextRenderHint oldTextRenderHint)
        {
            if (ShrinkToFit && !VerticalText && !_canShrinkApplied && MinCondenseRate == MinCondenseRateDefault)
            {
                canvas.TextRenderHint = oldTextRenderHint;
            }
        }

        /// <summary/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RectangleF GetTextRectWithSkipCode(string[] lines, string[] fallbackLines, float textWidth, RectangleF rectF)
        {
            // Shifting applies only to a single, non-vertical, left-to-right line produced from a
            // non-null Value with an OutputFormat. It is skipped when condensing or shrink-to-fit
            // is in effect, and for distributed justify.
            if (ShrinkToFit || MinCondenseRate != MinCondenseRateDefault)
                return rectF;

            if (_value == null
                || (lines == null || lines.Length != 1)
                || VerticalText
                || _isRightToLeft
                || (Alignment == TextAlignment.Justify && TextJustify == TextJustify.DistributeAllLines))
                return rectF;

            var formatString = OutputFormat;
            if (string.IsNullOrEmpty(formatString))
                return rectF;

            var formattedText = lines[0];
            if (string.IsNullOrEmpty(formattedText))
                return rectF;

            // When the text already fills the width, there is no room to shift it.
            if (textWidth >= rectF.Width)
                return rectF;

            // A justified line whose logical form differs from its visual form is left where it
            // is.
            if (Alignment == TextAlignment.Justify
                && fallbackLines != null && fallbackLines.Length >= 1 && formattedText != fallbackLines[0])
            {
                return rectF;
            }

            var culture = GetCurrentCulture();
            // Formats again only to obtain logicalTexts, keyed by character position; the
            // formatted string returned here is discarded. Only the entries at position 0 and at
            // the end of the line are used.
            VbFunctions.Format(_value, formatString, culture, out IDictionary<int, string> logicalTexts);
            if (logicalTexts == null || logicalTexts.Count == 0)
                return rectF;
            rectF.X += GetXOffsetForSkipCode(logicalTexts, formattedText, textWidth, rectF.Width);
            return rectF;
        }

        /// <summary>
        /// Measures the texts found at position 0 (start) and at the line's length (end). It then
        /// returns an x shift that accounts for these widths, depending on the alignment. Returns 0
        /// when both widths are 0.
        /// </summary>
        private float GetXOffsetForSkipCode(IDictionary<int, string> logicalTexts, string formattedText, float textWidth, float textBoxWidth)
        {
            var font = Font;

            var startWidth = 0f;
            if (logicalTexts.ContainsKey(0))
            {
                var startText = logicalTexts[0];
                if (!string.IsNullOrEmpty(startText))
                {
                    // Measured with fixed left/top alignment, word wrap and the control's
                    // character spacing, independent of the control's own alignment.
                    var startResult = TextLayout.Layout(startText, font, textBoxWidth, new TextLayoutParams(TextAlignment.Left, VerticalTextAlignment.Top, TextJustify.Auto, WrapMode.WordWrap, true, CharacterSpacing / 72f, 0f, false, 0f, false, true));
                    startWidth = startResult.Size.Width;
                }
            }

            var endWidth = 0f;
            if (logicalTexts.ContainsKey(formattedText.Length))
            {
                var endText = logicalTexts[formattedText.Length];
                if (!string.IsNullOrEmpty(endText))
                {
                    var endResult = TextLayout.Layout(endText, font, textBoxWidth, new TextLayoutParams(TextAlignment.Left, VerticalTextAlignment.Top, TextJustify.Auto, WrapMode.WordWrap, true, CharacterSpacing / 72f, 0f, false, 0f, false, true));
                    endWidth = endResult.Size.Width;
                }
            }

            if (startWidth == 0 && endWidth == 0)
                return 0f;

            var offsetX = 0f;
            switch (Alignment)
            {
                // Example with box 2 and text 1: start 0.3 gives offset 0.3. Start 1.2 would
                // overflow, so the offset is limited to 1, which puts the text at the right edge.
                case TextAlignment.Left:
                case TextAlignment.Justify:
                    if (startWidth + textWidth <= textBoxWidth)
                        offsetX = startWidth;
                    else
                        offsetX = textBoxWidth - textWidth;
                    break;
                // Shifts left by the end width: end 0.3 gives -0.3. If that would not fit, the
                // offset is textWidth - textBoxWidth, for example -1 for text 1 in box 2.
                case TextAlignment.Right:
                    if (endWidth + textWidth <= textBoxWidth)
                        offsetX = -endWidth;
                    else
                        offsetX = textWidth - textBoxWidth;
                    break;
                // If both widths fit, the offset is half their difference: start 0.3, end 0.1,
                // text 1 and box 2 give 0.1. If only the start fits, the offset is the start width
                // minus half the free space. Otherwise it is half the free space.
                case TextAlignment.Center:
                    if (startWidth + textWidth + endWidth <= textBoxWidth)
                        offsetX = (startWidth - endWidth) / 2;
                    else if (startWidth + textWidth <= textBoxWidth)
                        offsetX = startWidth - (textBoxWidth - textWidth) / 2;
                    else
                        offsetX = (textBoxWidth - textWidth) / 2;
                    break;
                default: break;
            }

            return offsetX;
        }

        /// <summary>
        /// Cached horizontal condense factor, where 0 means stale. FlexSize and Render set it,
        /// QuickSave persists it, and each property that changes text fitting resets it.
        /// </summary>
        private float _scaleX;


        /// <summary/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool WriteXml(XmlElement controlNode)
        {
            // The type attribute is written before the base call. The attributes below are only
            // emitted when they differ from the defaults ReadXml restores, so a missing attribute
            // means the default.
            ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.Field");
            if (!base.WriteXml(controlNode))
                return false;
            if (_text != null)
                ReportUtilities.WriteStringAttr(controlNode, "Text", _text);
            if (!string.IsNullOrEmpty(_hyperLink))
                ReportUtilities.WriteStringAttr(controlNode, "HyperLink", _hyperLink);
            if (_outputFormat != null)
                ReportUtilities.WriteStringAttr(controlNode, "OutputFormat", _outputFormat);
            if (_currencyCulture != null)
                ReportUtilities.WriteStringAttr(controlNode, "CurrencyCulture", _currencyCulture.Name);
            if (_calendar != null)
                ReportUtilities.WriteStringAttr(controlNode, "calendar", _calendar);
            if (!_isMultiLine)
                ReportUtilities.WriteBoolAttr(controlNode, "Multiline", _isMultiLine);
            if (!_canGrow)
                ReportUtilities.WriteBoolAttr(controlNode, "CanGrow", _canGrow);
            if (_canShrink)
                ReportUtilities.WriteBoolAttr(controlNode, "CanShrink", _canShrink);
            if (_isRightToLeft)
                ReportUtilities.WriteBoolAttr(controlNode, "RightToLeft", _isRightToLeft);
            if (ClassName != DefaultClassName)
                ReportUtilities.WriteStringAttr(controlNode, "ClassName", ClassName);
            var style = _style.CSSText;
            if (!string.IsNullOrEmpty(style))
                ReportUtilities.WriteStringAttr(controlNode, "Style", style);
            if (_summaryType != default)
                ReportUtilities.WriteI4Attr(controlNode, "SummaryType", (int)_summaryType);
            if (_summaryFunc != default)
                ReportUtilities.WriteI4Attr(controlNode, "SummaryFunc", (int)_summaryFunc);
            if (_summaryRunning != default)
                ReportUtilities.WriteI4Attr(controlNode, "SummaryRunning", (int)_summaryRunning);
            if (_summaryGroupName != null)
                ReportUtilities.WriteStringAttr(controlNode, "SummaryGroup", _summaryGroupName);
            if (_distinctFieldName != null)
                ReportUtilities.WriteStringAttr(controlNode, "SummaryDistinct", _distinctFieldName);
            if (_doCountNullValues)
                ReportUtilities.WriteBoolAttr(controlNode, "CountNullValues", _doCountNullValues);
            if (_characterSpacing != 0f)
                ReportUtilities.WriteSingleAttr(controlNode, "CharacterSpacing", _characterSpacing);
            // The integer rate is written through the single-precision attribute writer.
            if (_minCondenseRate != MinCondenseRateDefault)
                ReportUtilities.WriteSingleAttr(controlNode, "MinCondenseRate", _minCondenseRate);
            if (_lineSpacing != 0f)
                ReportUtilities.WriteSingleAttr(controlNode, "LineSpacing", _lineSpacing);
            // Padding is always handed to the helper, which decides what to write.
            LayoutHelper2.WritePaddingXml(controlNode, Padding);

            if (_cultureInfo != null)
                ReportUtilities.WriteStringAttr(controlNode, "culture", _cultureInfo.Name);

            return true;
        }

        /// <summary/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ReadXml(XmlNode controlNode)
        {
            // Listeners are told the component changed even when the base read fails.
            if (!base.ReadXml(controlNode))
            {
                RaiseOnComponentChanged();
                return false;
            }

            // Most fields are reset to their default before reading, so a missing attribute
            // restores the default instead of keeping the old value.
            _text = null;
            PropertyNames2.ReadString(controlNode, "Text", ref _text);
            _hyperLink = "";
            PropertyNames2.ReadString(controlNode, "HyperLink", ref _hyperLink);
            _outputFormat = null;
            PropertyNames2.ReadString(controlNode, "OutputFormat", ref _outputFormat);
            string currencyCulture = "";
            // A missing or empty name yields null, meaning no currency override.
            _currencyCulture = PropertyNames2.ReadString(controlNode, "CurrencyCulture", ref currencyCulture) && !string.IsNullOrEmpty(currencyCulture) ? new System.Globalization.CultureInfo(currencyCulture) : null;
            PropertyNames2.ReadString(controlNode, "calendar", ref _calendar);
            _isMultiLine = MultiLineDefault;
            PropertyNames2.ReadBool(controlNode, "Multiline", ref _isMultiLine);
            _canGrow = CanGrowDefault;
            PropertyNames2.ReadBool(controlNode, "CanGrow", ref _canGrow);
            _canShrink = CanShrinkDefault;
            PropertyNames2.ReadBool(controlNode, "CanShrink", ref _canShrink);
            _isRightToLeft = RightToLeftDefault;
            PropertyNames2.ReadBool(controlNode, "RightToLeft", ref _isRightToLeft);

            var i = 0;
            _summaryType = SummaryType.None;
            if (PropertyNames2.ReadInt32(controlNode, "SummaryType", ref i))
                _summaryType = (SummaryType)i;
            _summaryFunc = SummaryFunc.Sum;
            if (PropertyNames2.ReadInt32(controlNode, "SummaryFunc", ref i))
                _summaryFunc = (SummaryFunc)i;
            _summaryRunning = SummaryRunning.None;
            if (PropertyNames2.ReadInt32(controlNode, "SummaryRunning", ref i))
                _summaryRunning = (SummaryRunning)i;
            _summaryGroupName = null;
            PropertyNames2.ReadString(controlNode, "SummaryGroup", ref _summaryGroupName);
            _distinctFieldName = null;
            PropertyNames2.ReadString(controlNode, "SummaryDistinct", ref _distinctFieldName);

            string className = null,
            style = null;
            PropertyNames2.ReadString(controlNode, "ClassName", ref className);
            PropertyNames2.ReadString(controlNode, "Style", ref style);

            // background color
            var disableBackColor = false;
            // BackStyle 1 means an opaque background: white, unless BackColor supplies an RGB
            // integer. Any other BackStyle, or none at all, gives transparent.
            if (PropertyNames2.ReadInt32(controlNode, "BackStyle", ref i))
            {
                if (i == 1)
                {
                    BackColor = Color.White;
                    if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref i))
                        BackColor = ReportUtilities.RGBIntToColor(i);
                }
                else
                {
                    BackColor = Color.Transparent;
                    disableBackColor = true;
                }
            }
            else
            {
                BackColor = Color.Transparent;
            }

            // ClassName and Style are applied after the BackStyle background, so the CSS can
            // change it. disableBackColor then forces transparent again when BackStyle asked for
            // it, overriding any CSS background.
            ClassName = className;
            if (style != null)
                _style.CSSText = style;

            if (disableBackColor)
                BackColor = Color.Transparent;

            _doCountNullValues = false;
            PropertyNames2.ReadBool(controlNode, "CountNullValues", ref _doCountNullValues);

            // These are read directly into the fields and skip the setters' range checks. A
            // missing attribute keeps the field's current value.
            PropertyNames2.ReadSingle(controlNode, "CharacterSpacing", ref _characterSpacing);
            PropertyNames2.ReadInt32(controlNode, "MinCondenseRate", ref _minCondenseRate);
            PropertyNames2.ReadSingle(controlNode, "LineSpacing", ref _lineSpacing);
            // Goes through the Padding setter, so negative sides are clamped to zero.
            Padding = LayoutHelper2.ReadPadding(controlNode);

            string culture = null;
            _cultureInfo = null;
            _cultureInfoCache = null;
            // A missing culture attribute leaves the control without its own culture, so
            // GetCurrentCulture falls back to the report's.
            if (PropertyNames2.ReadString(controlNode, "culture", ref culture))
                _cultureInfo = new System.Globalization.CultureInfo(culture);

            RaiseOnComponentChanged();
            return true;
        }

        /// <summary>
        /// Gets or sets culture used in formatting of date/numbers.
        /// This property overrides <see cref="SectionReport.Culture"/> property.
        /// By default it is not set.
        /// </summary>
        [DefaultValue(null)]
        [TypeConverter(typeof(CultureConverter))]
        [LocalizedDescription("CulturePropertyDescription"), Category("Data")]
        [Localizable(true)]
        public System.Globalization.CultureInfo Culture
        {
            get { return _cultureInfo; }
            set
            {
                // Clears the resolved-culture cache, assigns the culture, and re-runs the Value
                // setter so Text is reformatted in the new culture. Going from unset to set, or
                // from set to unset, takes the first branch, which rejects neutral cultures.
                // Between two set cultures, the second branch applies only when the LCID differs.
                _cultureInfoCache = null;
                if (_cultureInfo == null || value == null)
                {
                    if (value != null && value.IsNeutralCulture)
                        throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);

                    _cultureInfo = value;
                    Value = _value;
                }
                if (value != null && value.LCID != _cultureInfo.LCID)
                {
                    _cultureInfo = value;
                    Value = _value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the report's calendar
        /// </summary>
        [DefaultValue(null)]
        [TypeConverter(typeof(CalendarConverter))]
        [LocalizedDescription("CalendarPropertyDescription"), Category("Data")]
        [Localizable(true)]
        public string Calendar
        {
            get { return _calendar; }
            set { _calendar = value; }
        }

        /// <summary>
        /// Gets or sets culture used in formatting of Currency.
        /// This property overrides the values from <see cref="Culture"/> and <see cref="SectionReport.Culture"/> properties.
        /// If this property is set, its value should typically correspond to the region where the report locates.
        /// </summary>
        /// <remarks>
        /// By default it is null, which means that the currency format should follow the <see cref="Culture"/> or <see cref="SectionReport.Culture"/>.
        /// Note: This property's <see cref="DefaultValueAttribute"/>() is NULL, because when it contains default culture value (invariant culture)
        ///       it should still be serialized - invariant culture uses US currency, which is not desirable.
        /// </remarks>
        [DefaultValue(null)]
        [TypeConverter(typeof(CultureConverter))]
        [Category("Data"),
        Localizable(true),
        Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public System.Globalization.CultureInfo CurrencyCulture
        {
            get { return _currencyCulture; }
            set
            {
                // A plain assignment guarded by reference equality. Unlike Culture, it neither
                // clears the cache nor reformats Text.
                if (!ReferenceEquals(value, _currencyCulture))
                    _currencyCulture = value;
            }
        }

        /// <summary>
        /// Resolution order is the control's Culture, then the owning SectionReport's culture, then
        /// a clone of the thread's current culture. The calendar is applied, and the result stays
        /// cached until Culture changes or the control is reloaded.
        /// </summary>
        private System.Globalization.CultureInfo GetCurrentCulture()
        {
            if (_cultureInfoCache != null)
                return _cultureInfoCache;

            var c = _cultureInfo;
            if (c == null)
            {
                if (m_theReport is SectionReport sr)
                {
                    c = sr.GetCurrentCulture();
                }
            }
            return _cultureInfoCache = CultureInfoExt.SetCalendar(c ?? (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone(), _calendar);
        }

        /// <summary/>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Kinsoku => _style.Kinsoku != ddKinsokuTypes.Auto ? _style.Kinsoku == ddKinsokuTypes.True : WrapMode != WrapMode.CharWrap;

        /// <summary>
        /// Starts deferring CharacterSpacing until EndInit.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            _initializing = true;
        }

        /// <summary>
        /// Only acts after BeginInit. It applies the stored class name to the style and replays
        /// CharacterSpacing now that Bounds is final; the -1 default is rejected.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            if (!_initializing)
                return;
            _initializing = false;
            _style.ClassName = _className;
            CharacterSpacing = _initCharacterSpacing;
            // Color.FromArgb with three arguments builds opaque black, whatever the variable name
            // says. A ForeColor equal to it is replaced with Color.Empty.
            var colorWithZeroOpacity = Color.FromArgb(0, 0, 0);
            if (ForeColor == colorWithZeroOpacity)
                ForeColor = Color.Empty;
        }
    }
}

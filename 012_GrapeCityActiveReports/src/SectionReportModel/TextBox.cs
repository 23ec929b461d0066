/*
 * Implements the report text box control: it holds literal text and a bound value, turns the value
 * into text through an output format and a culture, and lays that text out to measure growth,
 * choose page cuts and draw. Appearance settings such as colors, font, alignment, wrapping and
 * shrink-to-fit are stored in a ControlStyle tied to a style sheet, while spacing, padding,
 * culture and summary settings are plain fields. Two layout results are cached, _scaleX and
 * _cachedLineHeight; setters that change layout reset them to 0 so FlexSize, Render or
 * CalcLineHeight recompute them. When FlexSize runs before Render it records _canShrinkApplied and
 * a horizontal scale that Render then reuses. State persists both as a flag-driven binary stream
 * (QuickSave/QuickLoad) and as XML attributes (WriteXml/ReadXml).
 */
namespace GrapeCity.ActiveReports.SectionReportModel
{
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.Drawing;
	using System.Collections.Generic;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using GrapeCity.ActiveReports.AR.TypeConverters;
	using GrapeCity.ActiveReports.Controls.Design;
	using GrapeCity.ActiveReports.Import;
	using GrapeCity.ActiveReports.Internal;
	using GrapeCity.ActiveReports.IO;
	using MivoVia;
	using System.IO;
	using System.Xml;
	using System.Security.Permissions;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.ActiveReports.Core.Data;
	using Tools;
	using Core.Document;
	using Core.Data.DataEngine;
	

    /// <summary>Represents a text box control.</summary>
	[DesignerAttribute("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportTextBoxDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	[System.Drawing.ToolboxBitmap(typeof(TextBox), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_TextBox.bmp")]
	[DefaultProperty("Text"), DefaultSize(1F,0.2F), ToolboxItem(false), DescriptionKey("Desc_TextBox"), DisplayNameKey("TextBoxDisplayName")]
	public sealed class TextBox : ARControl, IRenderableControl, ISupportInitialize
	{
        #region Fields

		/// <summary>
		/// True between ISupportInitialize.BeginInit and EndInit; while set, CharacterSpacing is
		/// only remembered in _initCharacterSpacing and applied at EndInit.
		/// </summary>
		private bool _initializing;

		/// <summary>
		/// Backing store for every style-driven property (colors, font, wrapping, alignment,
		/// vertical text, shrink-to-fit, kinsoku, CSS text and class name); created once in the
		/// constructor and never replaced.
		/// </summary>
		private readonly ControlStyle _style;
		/// <summary>
		/// Held in the same units as the Bounds-based limit in the setter; layout code divides it
		/// by 72 before use.
		/// </summary>
		private float _characterSpacing;
		private float _lineSpacing;
		/// <summary>
		/// .NET format string applied by the Value setter, by Render's TextInfoItem and by
		/// GetTextRectWithSkipCode; null or empty means Value is shown with ToString.
		/// </summary>
		private string _outputFormat;
		private bool _isRightToLeft;
		private bool _canShrink;
		/// <summary>
		/// 100 means no condensing; several layout paths (vertical text, ShrinkToFit, skip-code
		/// offsets) are only taken when MinCondenseRate equals this value.
		/// </summary>
		private const int MinCondenseRateDefault = 100;
		private bool _doCountNullValues;
		private SummaryType _summaryType;
		private SummaryFunc _summaryFunc;
		private SummaryRunning _summaryRunning;
		private string _summaryGroupName;
		private string _distinctFieldName;
		
		private static readonly System.Globalization.CultureInfo DEFAULT_CULTURE;

		/// <summary>
		/// Result of GetCurrentCulture; cleared whenever the culture source changes (Culture
		/// setter, QuickLoad, ReadXml) so the next call rebuilds it.
		/// </summary>
		private System.Globalization.CultureInfo _cultureInfoCache;

		/// <summary>
		/// Calendar name applied to the resolved culture in GetCurrentCulture and written to XML as
		/// "calendar".
		/// </summary>
		private string _calendar;

		private string _text;
		private object _value;
		/// <summary>
		/// Horizontal scale factor from LayoutUtils.CalcScaleX; 0 means not yet computed, and
		/// Render computes and keeps it on demand.
		/// </summary>
		private float _scaleX;
		private const bool MultiLineDefault = true;
		private const bool RightToLeftDefault = false;
		private const bool CanGrowDefault = true;
		private const bool CanShrinkDefault = false;
		private const bool ShrinkToFitDefault = false;

	    private const string DefaultClassName = "Normal";
		/// <summary>
		/// Set by FlexSize when the measured text is shorter than the control and CanShrink is on;
		/// it disables the ShrinkToFit drawing path in Render and ResetTextRenderHint.
		/// </summary>
		private bool _canShrinkApplied;
		/// <summary>
		/// Line height cached by CalcLineHeight; 0 means it must be recomputed, and it is also
		/// carried through QuickSave/QuickLoad.
		/// </summary>
		private float _cachedLineHeight;
		#endregion

		#region Constructors

        /// <summary>
        /// Creates a new <see cref="TextBox" /> object.
        /// </summary>
		public TextBox()
		{
			// The style starts attached to the global style sheet, which is what makes the
			// ClassName getter return the _className field until another sheet is set.
			this._style = new ControlStyle();
			this._style.SetStyleSheet(SectionReport.GlobalStyleSheet);

			// Matches the DefaultSize attribute so a new control and the designer default agree on
			// 1 by 0.2.
			m_size = new SizeF(1F,0.2F);
		}

		#endregion

		#region Properties

		//Appearance category
        /// <summary>
        /// Gets or sets the space between characters on a line of text.
        /// </summary>
		[Category("Appearance")]
		[DefaultValue(0f)]
		[DescriptionKey("Desc_TextBox_CharacterSpacing")]
		public float CharacterSpacing
		{
			// Returns the stored spacing even while initializing, so a value set during
			// initialization is not visible here until EndInit applies it.
			get { return _characterSpacing; }
			set
			{
				// During initialization Bounds may not be final, so the value is deferred and
				// validated in EndInit.
				if (_initializing)
					_initCharacterSpacing = value;
				else
				{
					// Upper limit is the control width times 72; for example a width of 2 allows
					// up to 144, and 200 would be ignored silently.
					float max = Bounds.Width * 72; 
					// Out-of-range values, including negatives, leave the current spacing
					// unchanged instead of throwing.
					if (value >= 0 && value <= max)  
					{
						_characterSpacing = value;
					}
				}

				// Spacing changes the measured text width, so the cached scale is dropped in every
				// case.
				_scaleX = 0;
			}
		}


		//Behavior category

        /// <summary>
        /// Gets or sets the minimal percent of the original font size allowed when condensing the text.
        /// </summary>
		[DefaultValue(MinCondenseRateDefault)]
		[DescriptionKey("Desc_MinCondenseRate")]
		[Category("Behavior")]
		public int MinCondenseRate
		{
			get
			{
				return _minCondenseRate;
			}
			set
			{
				// Accepts 10 through 100 inclusive; anything else throws, so 9 or 101 are rejected
				// and the old value stays.
				if(value < 10 || value > MinCondenseRateDefault)
					throw new Exception(Resources.MinCondenseRate_ValidationError);
				_minCondenseRate = value;
			}
		}

        /// <summary>
        /// Gets or sets the vertical line spacing within the control.
        /// </summary>
		[Category("Appearance")]
		[DefaultValue(0f)]
		[DescriptionKey("Desc_Label_LineSpacing")]
		public float LineSpacing
		{
			get{return _lineSpacing;}
			set
			{
				// Limit is the control height times 72; a value above it, or a negative one, is
				// ignored.
				float max = Bounds.Height * 72; 

				if(value >= 0)
				{
					if(value <= max)
						_lineSpacing = value;
				}

				// Line spacing affects both the scale and the line height used for page cuts, so
				// both caches are cleared.
				_scaleX = 0;
				_cachedLineHeight = 0;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating the padding of the <see cref="TextBox"/>.
		/// </summary>
		[DescriptionKey("Desc_TextBox_Padding")]
		[Category("Layout")]
		[TypeConverter(typeof(PaddingEx.PaddingExConverter))]
		[DefaultValue(typeof(PaddingEx), "0, 0, 0, 0")]
		public PaddingEx Padding
		{
			get { return _padding; }
			set
			{
				// Only a changed value is stored, after passing through
				// PaddingHelper.ClampNegativePaddingToZero.
				if (_padding != value)
				{
					_padding = GrapeCity.ActiveReports.Internal.PaddingHelper.ClampNegativePaddingToZero(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the text content of the <see cref="TextBox"/>.
		/// </summary>
		[DefaultValue("")]
		[Category("Data")]
		[Localizable(true)]
		[DescriptionKey("Desc_TextBox_Text")]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string Text
		{
			get { return _text; }
			set 
			{ 
				// The scale cache is dropped only when the text really changes, so reassigning the
				// same string keeps the computed scale.
				if (_text != value) 
				{
					_scaleX = 0;
				}
				_text = value; 
			}
		}
		
		/// <summary>
		/// Specifies the URL to which to jump when the specified on TextBox area is clicked. 
		/// </summary>
		[DefaultValue("")]
		[Category("Data")]
		[Localizable(true)]
		[DescriptionKey("Desc_TextBox_HyperLink")]
		public string HyperLink
		{
			get{return _hyperLink;}
			set{_hyperLink = value;}
		}


		/// <summary>
		/// Gets or sets whether summary functions will count NULL values.
		/// </summary>
		[DefaultValue(false)]
		[Category("Data")]
		[DescriptionKey("Desc_TextBox_CountNullValues")]
		public bool CountNullValues
		{
			// Read by summary calculation elsewhere; here it is only stored and persisted as the
			// COUNTNULLVALS flag or CountNullValues attribute.
			get { return _doCountNullValues; }
			set { _doCountNullValues = value; }
		}
		/// <summary>
		/// Gets or sets the .NET Framework format string with the output format of <see cref="TextBox.Value"/>.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(null)]
		[Localizable(true)]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.OutputFormatTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionKey("Desc_TextBox_OutputFormat")]
		public string OutputFormat
		{
			get { return _outputFormat; }
			set { _outputFormat = value; }
		}

		//Behavior category
        /// <summary>
        /// Gets or sets whether the control expands to display all of the text.
        /// </summary>
		[Category("Behavior")]
		[DefaultValue(MultiLineDefault)]
		[DescriptionKey("Desc_TextBox_MultiLine")]
		public bool MultiLine
		{
			get{return _isMultiLine;}
			set
			{
				// Single-line versus multi-line changes how text breaks, so the cached scale is
				// reset.
				_isMultiLine = value;
				_scaleX = 0;
			}
		}

		/// <summary>
		/// Gets or sets the flag whether output of the text starts right-to-left or not.
		/// </summary>
		[DescriptionKey("Desc_Label_RightToLeft")]
		[Category("Behavior")]
		[DefaultValue(RightToLeftDefault)]
		public bool RightToLeft
		{
			get { return _isRightToLeft; }
			set 
			{
				_isRightToLeft = value;
			}
		}

		//Behavior category
        /// <summary>
        /// Gets or sets whether the control vertically increases the size of the control to show all of its contents.
        /// </summary>
		[DescriptionKey("Desc_TextBox_CanGrow")]
		[Category("Behavior")]
		[DefaultValue(CanGrowDefault)]
		public bool CanGrow
		{
			get{return _canGrow;}
			set{_canGrow = value;}
		}

		//Behavior category
        /// <summary>
        /// Gets or sets whether the control vertically decreases the size of the control to
        /// show only what can fit in the control.
        /// </summary>
        [DescriptionKey("Desc_TextBox_CanShrink")]
        [Category("Behavior")]
		[DefaultValue(CanShrinkDefault)]
		public bool CanShrink
		{
			get{return _canShrink;}
			set{_canShrink = value;}
		}

		//Behavior category
        /// <summary>
        /// Gets or sets the value that indicates whether V1 CanShrink and ShrinkToFit could be applied together.
        /// </summary>
		[DescriptionKey("Desc_TextBox_ShrinkToFit")]
		[Category("Behavior")]
		[DefaultValue(ShrinkToFitDefault)]
		public bool ShrinkToFit
		{
			// Stored in the style rather than a field, so a CSS text or class change can also
			// switch it.
			get {return _style.ShrinkToFit == ddShrinkToFitTypes.True;}
			set {_style.ShrinkToFit = value ? ddShrinkToFitTypes.True : ddShrinkToFitTypes.False;}
		}

		//Summary category
        /// <summary>
        /// Gets or sets the type of summary calculations, for running or overall grouped or report
        /// summaries.
        /// <note>
        /// The order in which grouping levels are listed in the report
        /// designer is significant. The first grouping level specified lists the group with the highest 
        /// group levels, and each subsequent grouping level specified is a lower group level than the one
        /// above.
        /// </note>
        /// </summary>
		[DefaultValue(SummaryType.None)]
		[LocalizedCategory("Category_Summary")]
		[DescriptionKey("Desc_TextBox_SummaryType")]
		public SummaryType SummaryType
		{
			get { return _summaryType; }
			set
			{
				_summaryType = value;
			}
		}

        /// <summary>
        /// Indicates the aggregate function that the control uses when calculating a summary value.
        /// </summary>
		[DefaultValue( SummaryFunc.Sum)]
		[LocalizedCategory("Category_Summary")]
		[DescriptionKey("Desc_TextBox_SummaryFunc")]
		public SummaryFunc SummaryFunc
		{
			get { return _summaryFunc; }
			set
			{
				_summaryFunc = value;
			}
		}

        /// <summary>
        /// Indicates what kind of summary the control displays.
        /// </summary>
		[DefaultValue(SummaryRunning.None)]
		[LocalizedCategory("Category_Summary")]
		[DescriptionKey("Desc_TextBox_SummaryRunning")]
		public SummaryRunning SummaryRunning
		{
			get { return _summaryRunning; }
			set
			{
				_summaryRunning = value;
			}
		}
		
        /// <summary>
        /// Specifies the name of the group for which SummaryType will calculated. When the value is null or empty string
        /// SummaryType will be calculate for whole report.
        /// <note>
        /// The order in which grouping levels are listed in the report
        /// designer is significant. The first grouping level specified lists the group with the highest 
        /// group levels, and each subsequent grouping level specified is a lower group level than the one
        /// above.
        /// </note>
        /// </summary>
		[DefaultValue(null)]
		[LocalizedCategory("Category_Summary")]
		[DescriptionKey("Desc_TextBox_SummaryGroup")]
		[Localizable(true)]
		[TypeConverter(typeof(SummaryGroupConverter))]
		public string SummaryGroup
		{
			get { return _summaryGroupName; }
			set
			{
				_summaryGroupName = value;
			}
		}

		/// <summary>
		/// Returns the expression to filter the dataset for a <see cref="SummaryFunc.DCount"/>,
		/// <see cref="SummaryFunc.DSum"/>, and <see cref="SummaryFunc.DAvg"/> 
		/// </summary>
		[TypeConverter(typeof(ReportFieldNameConverter))]
		[DescriptionKey("Desc_TextBox_DistinctField")]
		[LocalizedCategory("Category_Summary")]
		[DefaultValue(null)]
		[Localizable(true)]
		public string DistinctField
		{
			get
			{
				return _distinctFieldName;
			}
			set
			{
				_distinctFieldName = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the uniform CSS style applied to the content
		/// in a <see cref="TextBox"/>.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Localizable(true), NotifyParentProperty(true)]
		[DescriptionKey("Desc_TextBox_Style")]
		public string Style
		{
			get { return _style.CSSText; }
			set
			{
				// Refresh is called only on an actual change so designers re-read the properties
				// that read through _style, such as ForeColor and Font.
				if (_style.CSSText != value)
				{
					_style.CSSText = value;
					TypeDescriptor.Refresh(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of the <see cref="TextBox"/>.
		/// </summary>
		[TypeConverter(typeof(ColorTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue(typeof(Color), "Black")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_TextBox_ForeColor")]
		[Category("Appearance")]
		public Color ForeColor
		{
			get { return _style.ForeColor; }
			set { _style.ForeColor = value; }
		}

		/// <summary>
		/// Gets or sets the background color of the <see cref="TextBox"/>.
		/// </summary>
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[DefaultValue(typeof(Color), "Transparent")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_TextBox_BackColor")]
		[Category("Appearance")]
		public Color BackColor
		{
			get { return _style.BackColor; }
			set { _style.BackColor = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="GrapeCity.ActiveReports.Document.Drawing.Font"/> used to
		/// display text in the <see cref="TextBox"/>.
		/// </summary>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_TextBox_Font")]
		[Category("Appearance")]
		[Browsable(true), NotifyParentProperty(true)]
		public GrapeCity.ActiveReports.Document.Drawing.Font Font
		{
			get { return _style.Font; }
			set
			{
				// Font size drives both the scale and the line height, so both caches are cleared.
				_style.Font = value;
				_scaleX = 0;
				_cachedLineHeight = 0;
			}
		}

		/// <summary>
		/// Gets or sets whether the <see cref="TextBox" /> contents are vertically aligned.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_TextBox_VerticalText")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool VerticalText
		{
			get { return _style.DdVerticalFont == ddVerticalFontStyles.True;}
			set {_style.DdVerticalFont = value ? ddVerticalFontStyles.True : ddVerticalFontStyles.False;}
		}

		/// <summary>
		/// Gets or sets a value indicating if the text should be wrapped in the <see cref="TextBox"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use this property, use WrapMode instead")]
		public bool WordWrap
		{
			// Legacy view over WrapMode: true only for WordWrap, and false maps to NoWrap, so
			// CharWrap reads as false.
			get { return WrapMode == Document.Section.WrapMode.WordWrap; }
			set { WrapMode = value ? Document.Section.WrapMode.WordWrap : Document.Section.WrapMode.NoWrap; }
		}

		/// <summary>
		/// Specifies how text in an <see cref="TextBox"/> control is wrapped
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap)]
		[DescriptionKey("Desc_TextBox_WrapMode")]
		[Category("Appearance")]
		public GrapeCity.ActiveReports.Document.Section.WrapMode WrapMode
		{
			get
			{
				// Style mode to public mode: NoWrap and CharWrap map directly, Inherit defers to
				// the WhiteSpace setting, and anything else reads as WordWrap.
				if (_style != null)
					switch (_style.WrapMode)
					{
						case ddWrapModeTypes.NoWrap:
							return Document.Section.WrapMode.NoWrap;
						case ddWrapModeTypes.CharWrap:
							return Document.Section.WrapMode.CharWrap;
						case ddWrapModeTypes.Inherit:
							// With WrapMode Inherit, only WhiteSpace NoWrap turns wrapping off;
							// any other WhiteSpace value means word wrap.
							if (_style.WhiteSpace != ddWhiteSpaceTypes.NoWrap)
								return Document.Section.WrapMode.WordWrap;
							else
								return Document.Section.WrapMode.NoWrap;
						default:
							return Document.Section.WrapMode.WordWrap;
					}
				else
					return Document.Section.WrapMode.WordWrap;
			}
			set
			{
				if (_style != null)
				{
					// Each mode writes both WhiteSpace and WrapMode so the getter reads it back
					// unchanged; WordWrap is stored as Inherit/Inherit, which the getter maps back
					// to WordWrap.
					switch (value)
					{
						case Document.Section.WrapMode.NoWrap:
							_style.WhiteSpace = ddWhiteSpaceTypes.NoWrap;
							_style.WrapMode = ddWrapModeTypes.NoWrap;
							break;
						case Document.Section.WrapMode.CharWrap:
							_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
							_style.WrapMode = ddWrapModeTypes.CharWrap;
							break;
						case Document.Section.WrapMode.WordWrap:
							_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
							_style.WrapMode = ddWrapModeTypes.Inherit;
							break;
						default:
							_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
							_style.WrapMode = ddWrapModeTypes.Inherit;
							break;
					}
				}
				// Wrapping changes line breaks and therefore the scale, so the cache is cleared
				// even when _style is null.
				_scaleX = 0;
			}
		}

		/// <summary>
		/// Specifies vertical text alignment of <see cref="TextBox"/>
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top)]
		[DescriptionKey("Desc_TextBox_VerticalAlignment")]
		[Category("Appearance")]
		public GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment VerticalAlignment
		{
			// Conversion between the CSS vertical-align value and the canvas enum is done by
			// helpers inherited from the base control.
			get { return VAlignCSSToCanvas(_style.VerticalAlign); }
			set { _style.VerticalAlign = VAlignCanvasToCSS(value); }
		}

		/// <summary>
		/// Specifies horizontal text alignment  of <see cref="TextBox"/> and for dynamic objects header alignment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(GrapeCity.ActiveReports.Document.Section.TextAlignment.Left)]
		[DescriptionKey("Desc_TextBox_Alignment")]
		[Category("Appearance")]
		public GrapeCity.ActiveReports.Document.Section.TextAlignment Alignment
		{
			get { return AlignCSSToCanvas(_style.TextAlign); }
			set { _style.TextAlign = AlignCanvasToCSS(value); }
		}
		/// <summary>
		/// Specifies horizontal text justify of <see cref="TextBox"/>
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(GrapeCity.ActiveReports.Document.Section.TextJustify.Auto)]
		[DescriptionKey("Desc_TextBox_Justify")]
		[Category("Appearance")]
		public GrapeCity.ActiveReports.Document.Section.TextJustify TextJustify
		{
			get { return JustifyCSSToCanvas(_style.TextJustify); }
			set { _style.TextJustify = JustifyCanvasToCSS(value); }
		}

		/// <summary>
		/// Tells the renderer that FlexSize may change this control's height.
		/// </summary>
		bool IRenderableControl.SupportsFlexSize() { return true; }

		/// <summary>
		/// Exposes the FlexSize outcome so other layout code can tell the control was shrunk rather
		/// than grown.
		/// </summary>
		internal bool CanShrinkApplied
		{
			get { return _canShrinkApplied; }
		}

		#endregion

	    /// <summary>
	    /// Measures the text at the given width and, when growing or shrinking applies, writes the
	    /// needed height into size.Height and returns true; otherwise size is left alone and false
	    /// is returned.
	    /// </summary>
	    bool IRenderableControl.FlexSize(ref SizeF size)
		{
			// ShrinkToFit without condensing keeps the box size and shrinks the font in Render
			// instead, so no flexing is done here.
			if (ShrinkToFit && MinCondenseRate == MinCondenseRateDefault)
				return false;
			// With both CanGrow and CanShrink off, the height is fixed.
			if (!_canGrow && !_canShrink)
				return false;

			SizeF textSize = SizeF.Empty;

			// Empty text measures as zero, so with CanShrink on the control shrinks to height 0.
			if (string.IsNullOrEmpty(Text))
			{
				textSize = new SizeF(0f, 0f);
			}
			else
			{
				TextLayoutParams textLayout = new TextLayoutParams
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
				// Vertical text layout is used only when condensing is off, matching Render.
				if (MinCondenseRate == MinCondenseRateDefault)
				{
					textLayout.IsVertical = VerticalText;
				}
				string val = ARControl.NormalizeLineFeeds(_text);

				// Width available for text: the offered width minus horizontal padding and the
				// inset on both sides, each divided by 72; for width 3, padding 36 and xMultiplier
				// 4 this gives 3 - 0.5 - 0.111 = 2.389.
				float maxTextWidth = size.Width - Padding.Horizontal / 72f - this.xMultiplier / 72f * 2;
				// The scale shrinks text horizontally down to MinCondenseRate percent so it fits;
				// layout then runs at the widened width maxTextWidth / scaleX so lines break as
				// they will when drawn scaled.
				float scaleX = LayoutUtils.CalcScaleX(TextLayout, val, Font, maxTextWidth, textLayout, MinCondenseRate);

				textSize = TextLayout.Layout(val, Font, maxTextWidth / scaleX, textLayout).Size;
				// Padding and insets are added back so the result is comparable with the control's
				// own size.
				textSize.Width = textSize.Width + (this.xMultiplier * 2 + Padding.Horizontal) / 72f;
				textSize.Height = textSize.Height + (this.yMultiplier * 2 + Padding.Vertical) / 72f;
				if (!string.IsNullOrEmpty(Text))
				{
					// The computed scale is kept so Render can reuse it instead of recomputing.
					_scaleX = scaleX;
				}
			}

			// Shrink applies only when the text is shorter than the control and CanShrink is on;
			// for a 0.5 high box holding 0.3 of text this is true.
			_canShrinkApplied = textSize.Height < m_size.Height && _canShrink;

			// Height changes when text is taller than the box with CanGrow on, or when shrink
			// applies; equal heights change nothing.
			bool canGrow = textSize.Height > m_size.Height && _canGrow ||
			               _canShrinkApplied;

			if (canGrow)
				size.Height = textSize.Height;
			return canGrow;
		}

        /// <summary>
        /// Gets or sets the class name of the CSS class set for this object.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(DefaultClassName)]
        [Localizable(true)]
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(ReportClassNameConverter))]
        [DescriptionKey("Desc_TextBox_ClassName")]
        public string ClassName
        {
            get
            {
                // While the style uses the global sheet the field is the source of truth; once a
                // report sheet is set, the style's own class name is returned.
                if(_style.ParentStyleSheet == SectionReport.GlobalStyleSheet)
                {
                    return _className;
                }
                return _style.ClassName;
            }
            set
            {
                // Compares against the getter, so setting the current name is a no-op;
                // RefreshStyles relies on this.
                if (ClassName == value)
                {
                    return;
                }
                // Null is kept in the field as "Normal", while the style itself receives the value
                // as given.
                _className = value ?? DefaultClassName;
                _style.ClassName = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void RefreshStyles()
        {
            // Setting the name to empty and then back forces the setter past its equality check so
            // the style re-applies the class from its sheet.
            string currentClassName = ClassName;
            ClassName = string.Empty;
            ClassName = currentClassName;
        }

		/// <summary>
		/// Gets or sets the value displayed in the <see cref="TextBox"/> object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("Data"), DescriptionKey("Desc_TextBox_Value")]
		public object Value
		{
			get { return _value; }
			set
			{
				// The raw value is stored first, then Text is rebuilt from it using OutputFormat
				// and GetCurrentCulture.
				this._value = value;
				// A null value clears Text when there is no format; with a format, null is passed
				// to the formatter and its result becomes Text.
				if(_value==null)
				{
					if(string.IsNullOrEmpty(_outputFormat))
						Text=null;
					else
					{
						_value = value as System.DBNull;
						this.Text=ValueFormatter.Format(_value, _outputFormat, GetCurrentCulture());
					}
				}
				else 
				{
					// Without a format the value's ToString becomes Text.
					if(String.IsNullOrEmpty(_outputFormat))
					{
						Text=value.ToString();
					}
					else
					{
						// String values are parsed as floating-point numbers in the current
						// culture; for example "12.5" with format "0.00" becomes "12.50", while
						// unparsable text such as "abc" is shown unchanged.
						if(_value is string)
						{
							string strVal = _value as string;
							try
							{
								double dblVal;
								if(double.TryParse(strVal,System.Globalization.NumberStyles.Float, GetCurrentCulture(), out dblVal))
									Text = ValueFormatter.Format((object)dblVal, this._outputFormat, GetCurrentCulture());
								else
									Text = strVal;
							}
							catch(Exception)
							{
								Text = strVal;
							}
						}
						else
						{
							// DateTime values are formatted directly without any parsing step.
							if(_value is DateTime)
								Text = ValueFormatter.Format(_value, this._outputFormat, GetCurrentCulture());
							else if(value is System.DBNull)
							{
								if(string.IsNullOrEmpty(_outputFormat))
									Text=null;
								else
								{
									_value = value;
									this.Text=ValueFormatter.Format(_value, _outputFormat, GetCurrentCulture());
								}

							}
							else
								Text = ValueFormatter.Format(_value, this._outputFormat, GetCurrentCulture());
						}
					}
				}
			}
		}

		/// <summary>
		/// The renderer's default binding goes through the Value setter so the bound value is
		/// formatted into Text.
		/// </summary>
		void IRenderableControl.SetDefaultBoundValue(object val)
		{
			Value = val;
			return;
		}

		#region QuickLoad\QuickSave

		/// <summary>
		/// Reports whether a value can be stored by WriteVariantValue and returns its TypeCode;
		/// null and non-primitive types such as objects return false, so QuickSave omits the value.
		/// </summary>
		private static bool IsTypeCodeSupported(object Value, out TypeCode typeCode)
		{
			typeCode = TypeCode.Empty;
			if (Value == null)
				return false;
			typeCode = Type.GetTypeCode(Value.GetType());
			switch (typeCode)
			{
				case TypeCode.DBNull:
				case TypeCode.Boolean:
				case TypeCode.Byte:
				case TypeCode.Char:
				case TypeCode.DateTime:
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

		/// <summary>
		/// Writes the TypeCode as Int16 followed by the payload, which ReadVariantValue reads back
		/// in the same order.
		/// </summary>
		private static void WriteVariantValue(BinaryWriter writer, object val, TypeCode typeCode)
		{
			writer.Write((Int16)typeCode);
			switch (typeCode)
			{
				// DBNull and any unlisted code write only the type code, with no payload.
				default:
				case TypeCode.DBNull:
					return;
				case TypeCode.Boolean:
					writer.Write((bool)val);
					return;
				case TypeCode.Byte:
					writer.Write((Byte)val);
					return;
				case TypeCode.Char:
					writer.Write((Char)val);
					return;
				case TypeCode.DateTime:
					// DateTime is stored as seven Int32 parts from year to millisecond, so finer
					// ticks and the Kind are not kept.
					DateTime tmp = (DateTime)val;
					{
						writer.Write(tmp.Year);
						writer.Write(tmp.Month);
						writer.Write(tmp.Day);
						writer.Write(tmp.Hour);
						writer.Write(tmp.Minute);
						writer.Write(tmp.Second);
						writer.Write(tmp.Millisecond);
					}
					;
					return;
				case TypeCode.Decimal:
					writer.Write((Decimal)val);
					break;
				case TypeCode.Double:
					writer.Write((Double)val);
					break;
				case TypeCode.Int16:
					writer.Write((Int16)val);
					break;
				case TypeCode.Int32:
					writer.Write((Int32)val);
					break;
				case TypeCode.Int64:
					writer.Write((Int64)val);
					break;
				case TypeCode.SByte:
					writer.Write((SByte)val);
					break;
				case TypeCode.Single:
					writer.Write((Single)val);
					break;
				case TypeCode.String:
					writer.Write((String)val);
					break;
				case TypeCode.UInt16:
					writer.Write((UInt16)val);
					break;
				case TypeCode.UInt32:
					writer.Write((UInt32)val);
					break;
				case TypeCode.UInt64:
					writer.Write((UInt64)val);
					break;
			}
		}

		/// <summary>
		/// Inverse of WriteVariantValue: reads the Int16 type code and then the matching payload.
		/// </summary>
		private static object ReadVariantValue(BinaryReader reader)
		{
			TypeCode tc = (TypeCode)reader.ReadInt16();
			switch (tc)
			{
					
				case TypeCode.Boolean:
					return reader.ReadBoolean();
				case TypeCode.Byte:
					return reader.ReadByte();
				case TypeCode.Char:
					return reader.ReadChar();
				case TypeCode.DateTime:
					// The seven parts are read in the order they were written; an invalid
					// combination would make the DateTime constructor throw.
					int y = reader.ReadInt32();
					int m = reader.ReadInt32();
					int d = reader.ReadInt32();
					int h = reader.ReadInt32();
					int mi = reader.ReadInt32();
					int s = reader.ReadInt32();
					int ms = reader.ReadInt32();
					return new DateTime(y, m, d, h, mi, s, ms);
				case TypeCode.DBNull:
					return DBNull.Value;
				case TypeCode.Decimal:
					return reader.ReadDecimal();
				case TypeCode.Double:
					return reader.ReadDouble();
				case TypeCode.Int16:
					return reader.ReadInt16();
				case TypeCode.Int32:
					return reader.ReadInt32();
				case TypeCode.Int64:
					return reader.ReadInt64();
				case TypeCode.SByte:
					return reader.ReadSByte();
				case TypeCode.Single:
					return reader.ReadSingle();
				case TypeCode.String:
					return reader.ReadString();
				case TypeCode.UInt16:
					return reader.ReadUInt16();
				case TypeCode.UInt32:
					return reader.ReadUInt32();
				case TypeCode.UInt64:
					return reader.ReadUInt64();
				// Empty or any unknown code yields null with no payload read.
				default:
				case TypeCode.Empty:
					return null;
			}
		}
		/// <summary>
		/// Bit mask written first by QuickSave; each set bit means the matching value follows in
		/// the stream, and QuickSave and QuickLoad must agree on these values.
		/// </summary>
		[Flags]
		private enum QuickSaveFlags : uint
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
			LINEHEIGHT = 2097152
		};

		/// <summary>
		/// Writes the base control state, then a flag word, then only the values that differ from
		/// their defaults, in an order QuickLoad reads back exactly.
		/// </summary>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);

			QuickSaveFlags flags = 0;

			// update flags
			if (_doCountNullValues)
				flags |= QuickSaveFlags.COUNTNULLVALS;
			// Flags mark non-default values only; defaults are restored by QuickLoad when the bit
			// is clear.
			if (!string.IsNullOrEmpty(_text))
				flags |= QuickSaveFlags.TEXT;
			TypeCode valueType = TypeCode.Empty;
			// Values whose type IsTypeCodeSupported rejects are left out entirely.
			if (_value != null && IsTypeCodeSupported(_value, out valueType))
				flags |= QuickSaveFlags.VALUE;
			string cssText = this._style.CSSText;
			if (cssText.Length != 0)
				flags |= QuickSaveFlags.STYLE;
			string cn = this.ClassName;
			// The class name is stored only when it is neither null, empty nor "Normal", since
			// QuickLoad restores "Normal" otherwise.
			if (cn != null && cn != DefaultClassName && cn.Length != 0)
				flags |= QuickSaveFlags.CLASSNAME;

			if (!string.IsNullOrEmpty(_distinctFieldName))
				flags |= QuickSaveFlags.DISTINCTFIELD;
			if (!string.IsNullOrEmpty(_hyperLink))
				flags |= QuickSaveFlags.HYPERLINK;
			// The bit is set only for false, which is then also written explicitly as a bool.
			if (_isMultiLine != true)
				flags |= QuickSaveFlags.MULTILINE;
			if (!string.IsNullOrEmpty(_outputFormat))
				flags |= QuickSaveFlags.OUTPUTFORMAT;
			if (_summaryFunc != SummaryFunc.Sum)
				flags |= QuickSaveFlags.SUMMARYFUNC;
			if (!string.IsNullOrEmpty(_summaryGroupName))
				flags |= QuickSaveFlags.SUMMARYGROUP;
			if (_summaryRunning != SummaryRunning.None)
				flags |= QuickSaveFlags.SUMMARYRUNNING;
			if (_summaryType != SummaryType.None)
				flags |= QuickSaveFlags.SUMMARYTYPE;

			if(_characterSpacing != 0f)
				flags |= QuickSaveFlags.CHARACTERSPACING;
			if(MinCondenseRate != MinCondenseRateDefault)
				flags |= QuickSaveFlags.MINCONDENSERATE;
			if(_lineSpacing != 0f)
				flags |= QuickSaveFlags.LINESPACING;
			if (!(_padding == PaddingEx.Empty))
				flags |= QuickSaveFlags.PADDING;
			if (_isRightToLeft)
				flags |= QuickSaveFlags.RTL;
			if(_currencyCulture!=null)
				flags |= QuickSaveFlags.CURRENCYCULTURE;
			if(_scaleX != 0f)
				flags |= QuickSaveFlags.SCALEX;
			if(_cachedLineHeight != 0)
				flags |= QuickSaveFlags.LINEHEIGHT;


			// write flags
			binWriter.Write((UInt32)flags);

			// write strings
			if ((flags & QuickSaveFlags.TEXT) != 0)
				binWriter.Write(_text);
			if ((flags & QuickSaveFlags.STYLE) != 0)
				binWriter.Write(cssText);
			if ((flags & QuickSaveFlags.CLASSNAME) != 0)
				binWriter.Write(cn);
			if ((flags & QuickSaveFlags.DISTINCTFIELD) != 0)
				binWriter.Write(_distinctFieldName);
			if ((flags & QuickSaveFlags.HYPERLINK) != 0)
				binWriter.Write(_hyperLink);
			if ((flags & QuickSaveFlags.MULTILINE) != 0)
				binWriter.Write(_isMultiLine);
			if ((flags & QuickSaveFlags.OUTPUTFORMAT) != 0)
				binWriter.Write(_outputFormat);
			if ((flags & QuickSaveFlags.RTL) != 0)
				binWriter.Write(_isRightToLeft);
			// All summary settings sit in one block so QuickLoad can reset them together when none
			// is present.
			if ((flags & (QuickSaveFlags.SUMMARYFUNC | 
				QuickSaveFlags.SUMMARYGROUP |
				QuickSaveFlags.SUMMARYRUNNING |
				QuickSaveFlags.SUMMARYTYPE)) != 0)
			{
				if ((flags & QuickSaveFlags.SUMMARYFUNC) != 0)
					binWriter.Write((byte)_summaryFunc);
				if ((flags & QuickSaveFlags.SUMMARYTYPE) != 0)
					binWriter.Write((byte)_summaryType);
				if ((flags & QuickSaveFlags.SUMMARYRUNNING) != 0)
					binWriter.Write((byte)_summaryRunning);
				if ((flags & QuickSaveFlags.SUMMARYGROUP) != 0)
					binWriter.Write(_summaryGroupName);
			}
			if ((flags & QuickSaveFlags.VALUE) != 0)
				WriteVariantValue(binWriter, _value, valueType);
			if ((flags & QuickSaveFlags.CHARACTERSPACING) != 0)
				binWriter.Write(_characterSpacing);
			// Tests the property rather than the flag, which is equivalent because the flag was
			// set by the same condition.
			if(MinCondenseRate != MinCondenseRateDefault)
				binWriter.Write(_minCondenseRate);
			if ((flags & QuickSaveFlags.LINESPACING) != 0)
				binWriter.Write(_lineSpacing);
			if ((flags & QuickSaveFlags.PADDING) != 0)
				LayoutUtils.WritePaddingBinary(binWriter, _padding);
			if ((flags & QuickSaveFlags.CURRENCYCULTURE) != 0)
			{
				// Both LCID and name are written so GetCurrencyCulture can rebuild cultures by
				// name when needed.
				binWriter.Write(_currencyCulture.LCID);
				binWriter.Write(_currencyCulture.Name);
			}
			if ((flags & QuickSaveFlags.SCALEX) != 0)
				binWriter.Write(_scaleX);

			// The display culture is always written as an LCID, with -1 standing for no culture,
			// so this Int32 is present even when no flags are set.
			binWriter.Write(_cultureInfo != null ? _cultureInfo.LCID : -1);
			if ((flags & QuickSaveFlags.LINEHEIGHT) != 0)
				binWriter.Write(_cachedLineHeight);
		}

		/// <summary>
		/// Mirror of QuickSave: reads the base state and flag word, then each flagged value in the
		/// same order, assigning defaults for cleared bits.
		/// </summary>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			QuickSaveFlags flags = (QuickSaveFlags)binReader.ReadUInt32();
			_doCountNullValues = (flags & QuickSaveFlags.COUNTNULLVALS) != 0;

			if ((flags & QuickSaveFlags.TEXT) != 0)
				_text = binReader.ReadString();
			else
				_text = null;
			// Style and ClassName go through their setters so the ControlStyle is updated, not
			// only the fields.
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
				_isRightToLeft= RightToLeftDefault;
			if ((flags & (QuickSaveFlags.SUMMARYFUNC | 
				QuickSaveFlags.SUMMARYGROUP |
				QuickSaveFlags.SUMMARYRUNNING |
				QuickSaveFlags.SUMMARYTYPE)) != 0)
			{
				// Within the summary block every item is read or reset; when the group name bit is
				// clear the group name keeps its previous value.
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

			// The value is assigned to the field directly, so Text is not reformatted on load.
			if ((flags & QuickSaveFlags.VALUE) != 0)
				_value = ReadVariantValue(binReader);
			else
				_value = null;

			if((flags & QuickSaveFlags.CHARACTERSPACING) != 0)
				_characterSpacing = binReader.ReadSingle();
			else
				_characterSpacing = 0;
			if((flags & QuickSaveFlags.MINCONDENSERATE) != 0)
				_minCondenseRate = binReader.ReadInt32();
			else
				_minCondenseRate = MinCondenseRateDefault;
			if((flags & QuickSaveFlags.LINESPACING) != 0)
				_lineSpacing = binReader.ReadSingle();
			else
				_lineSpacing = 0;
			// Goes through the Padding setter, so the loaded value passes through the same helper
			// as user input.
			Padding = (flags & QuickSaveFlags.PADDING) != 0 ? LayoutUtils.ReadPadding(binReader) : PaddingEx.Empty;

			// Absent currency culture falls back to DEFAULT_CULTURE, the same default the field
			// starts with.
			CurrencyCulture = (flags & QuickSaveFlags.CURRENCYCULTURE) != 0 ? GetCurrencyCulture(binReader.ReadInt32(), binReader.ReadString()) : DEFAULT_CULTURE;

			if ((flags & QuickSaveFlags.SCALEX) != 0)
				_scaleX = binReader.ReadSingle();
			else
				_scaleX = 0;

			// -1 restores a null culture; any other LCID builds a new CultureInfo, and the cache
			// is cleared so it is rebuilt.
			int lcid = binReader.ReadInt32();
			_cultureInfo = lcid == -1 ? null : new System.Globalization.CultureInfo(lcid);
			_cultureInfoCache = null;
			if ((flags & QuickSaveFlags.LINEHEIGHT) != 0)
				_cachedLineHeight = binReader.ReadSingle();
			else
				_cachedLineHeight = 0;
		}

		/// <summary>
		/// Rebuilds a currency culture from saved data; for LCID 0x1000 the name is tried first,
		/// and if that throws the LCID constructor is used.
		/// </summary>
		private static System.Globalization.CultureInfo GetCurrencyCulture(int lcid, string name)
		{
			if (lcid == 0x1000)
			{
				try
				{
					return new System.Globalization.CultureInfo(name);
				}
				catch
				{
				}
			}
			return new System.Globalization.CultureInfo(lcid);
		}
		#endregion

		/// <summary>
		/// Use style sheet from section report
		/// </summary>
		void IRenderableControl.SetStyleSheet(MivoVia.StyleSheet sheet)
		{			
			// After switching sheets the saved class name is re-applied, and both layout caches
			// are cleared because the font and spacing may now differ.
			this._style.SetStyleSheet(sheet);
			_style.ClassName = _className;
			_scaleX = 0;
			_cachedLineHeight = 0;
		}

		/// <summary>
		/// Insets the rectangle by xMultiplier/72 on left and right and yMultiplier/72 on top and
		/// bottom; with xMultiplier 7.2 each side moves in by 0.1.
		/// </summary>
		private RectangleF GetTextRect(RectangleF outRect)
		{
			outRect.Inflate(-(this.xMultiplier / 72f), -(this.yMultiplier / 72f));
			return outRect;
		}
		#region Cutter

		/// <summary>
		/// Moves pos up to the nearest whole-line boundary at or below it so a page break does not
		/// split a line; returns false with pos 0 when not even one line fits.
		/// </summary>
		bool IRenderableControl.CalcCut(ref float pos)
		{
			// Top indent is the inset plus top padding in points, divided by 72.
			float indentTop = (this.yMultiplier + this.Padding.Top) / 72f;
			float gap = 0;
			// With middle alignment the text block is centered, so half the unused height is added
			// before the first line.
			if (VerticalAlignment == Document.Section.VerticalTextAlignment.Middle)
			{
				TextLayoutParams textLayout = new TextLayoutParams
				{
					Padding = this.Padding,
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
				{
					textLayout.IsVertical = VerticalText;
				}
				SizeF sz = TextLayout.Layout(ARControl.NormalizeLineFeeds(_text), Font, this.m_size.Width - this.xMultiplier * 2 / 72f, textLayout).Size;
				// Gap is half of (box height minus insets and vertical padding minus text height);
				// it is negative if the text is taller than the box.
				gap = (this.m_size.Height - (this.yMultiplier * 2 + Padding.Vertical) / 72f - sz.Height ) / 2;
			}

			float lineHeight = CalcLineHeight(Font, LineSpacing);
			// Whole lines that fit above pos; for pos 1.0, gap 0, indentTop 0.125 and line height
			// 0.2 this is (int)(0.875 / 0.2) = 4.
			int count = (int)((pos - gap - indentTop) / lineHeight);
			if (count <= 0)
			{
				pos = 0;
				return false;
			}
			// The cut lands just after the last whole line: 0 + 4 * 0.2 + 0.125 = 0.925 in the
			// example above.
			pos = gap + count*lineHeight + indentTop;
			return true;
		}

		/// <summary>
		/// True when pos is past the control, when vertical text is drawn in CrossPlatform mode, or
		/// when pos falls on a line boundary within a tolerance of 0.00001.
		/// </summary>
		bool IRenderableControl.CanCut(float pos)
		{
			if (pos > this.Height)
			{
				return true;
			}
			if (CompatibilityMode == Document.CompatibilityModes.CrossPlatform && VerticalText)
			{
				return true;
			}
			float lineHeight = CalcLineHeight(Font,LineSpacing);
			float gap = (this.yMultiplier + this.Padding.Top) / 72f;
		
			// With gap 0 and line height 0.25, pos 0.75 gives count 3 and boundary 0.75, so the
			// cut is allowed, while pos 0.8 gives 0.75 as well and is refused.
			int count = (int)((pos - gap) / lineHeight);
			float con;
			// Before the first full line the boundary is 0, so only a position at 0 is accepted
			// there.
			if (count==0)
				con = 0;
			else
				con = count*lineHeight + gap;
			
			if(Math.Abs(con - pos) < 0.00001)
				return true;
			else 
				return false;
		}
		
		/// <summary>
		/// Once a height is cached the arguments are not consulted again; Font, LineSpacing and
		/// SetStyleSheet clear the cache so a changed font or spacing is picked up.
		/// </summary>
		private float CalcLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font, float lineSpacing)
		{
			if (_cachedLineHeight != 0)
				return _cachedLineHeight;
			return _cachedLineHeight = base.CalcLineHeight(font,lineSpacing);
		}

		#endregion

		#region Render
		protected override Document.Section.ControlType ControlType
		{
			get { return GrapeCity.ActiveReports.Document.Section.ControlType.TextBox; }
		}
		/// <summary>
		/// The rectangle covers only the slice between startPos and endPos, so a control split
		/// across pages reports each part separately.
		/// </summary>
		protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			RectangleF recf = RectangleF.Empty;
			recf.X = m_location.X + pageOffset.X;
			recf.Y = m_location.Y + pageOffset.Y + startPos;
			recf.Width = m_size.Width;
			recf.Height = endPos - startPos;
			return recf;
		}

		#region Interface overrides

		/// <summary>
		/// Draws the background for the current slice, then lays out and draws the text in the full
		/// control rectangle, temporarily changing canvas settings and restoring them afterwards.
		/// </summary>
		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			RectangleF recf = RectangleF.Empty;
			recf.X = m_location.X + pageOffset.X;
			recf.Y = m_location.Y + pageOffset.Y + startPos ;
			recf.Width = m_size.Width;
			recf.Height = endPos - startPos;

			page.BackColor = this.BackColor;
			// The background is filled only for a visible color and a non-zero height, and only
			// over the slice being rendered.
			if (this.BackColor != Color.Transparent && this.BackColor != Color.Empty && this.m_size.Height != 0)
				page.FillRect(recf);
			// Null text is normalized to empty so layout and drawing always get a string.
			_text = _text ?? string.Empty;
			page.TextAngle = 0;
			page.ForeColor = this.ForeColor;

			// Metadata about the formatted value is passed to the canvas when TextInfoItem.Create
			// returns one.
			var textInfo = TextInfoItem.Create(_outputFormat, _value, GetCurrentCulture(), _currencyCulture);
			if (textInfo != null)
				page.WriteTextInfo(textInfo);
			// Text is laid out in the full control rectangle rather than the slice, so each page
			// part draws the same layout offset by startPos.
			RectangleF adjRect = new RectangleF(pageOffset.X + m_location.X, pageOffset.Y + m_location.Y,
				m_size.Width, m_size.Height);
			adjRect = GetTextRect(adjRect);

			TextLayoutParams textLayout = new TextLayoutParams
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
			if (MinCondenseRate == MinCondenseRateDefault)
			{
				page.VerticalText = VerticalText;
				textLayout.IsVertical = VerticalText;
			}

			string val = ARControl.NormalizeLineFeeds(_text);
			// Scale is computed only when no cached value exists; FlexSize or QuickLoad may
			// already have supplied one.
			if (_scaleX == 0f)
			{
				_scaleX = LayoutUtils.CalcScaleX(TextLayout, val, this.Font, adjRect.Width - Padding.Horizontal / 72f, textLayout, MinCondenseRate);
			}
			GrapeCity.ActiveReports.Document.Drawing.Font Font = this.Font;
			var oldTextRenderHint = page.TextRenderHint;

			string[] lines;

			TextLayoutResult layoutResult;

			// The shrink-to-fit path runs only when text is horizontal, FlexSize did not shrink
			// the box and condensing is off; ResetTextRenderHint checks the same condition to undo
			// the render hint.
			if (ShrinkToFit && !VerticalText && !_canShrinkApplied && MinCondenseRate == MinCondenseRateDefault)
			{
				textLayout.Padding = this.Padding;
				page.TextRenderHint |= TextRenderHint.ShrinkToFit;
				float fittedFontSize;
				layoutResult = TextLayout.LayoutShrinkToFit(val, Font, adjRect.Width, adjRect.Height, textLayout,
					out fittedFontSize);
				// A smaller fitted size produces a new font with the same name, style, unit and
				// character set; only the size changes.
				if (fittedFontSize != this.Font.Size)
				{
					Font = new GrapeCity.ActiveReports.Document.Drawing.Font(this.Font.Name, fittedFontSize,
						this.Font.Style, this.Font.Unit, this.Font.GdiCharSet, this.Font.GdiVerticalFont);
				}
			}
			else
			{
				// Layout runs in unscaled space: left and right padding and the width are divided
				// by the scale, and the canvas ScaleX compresses the result; with scale 0.8 a
				// width of 2 is laid out as 2.5.
				textLayout.Padding = new PaddingEx((int) (Padding.Left/_scaleX), Padding.Top, (int) (Padding.Right/_scaleX), Padding.Bottom);
				layoutResult = TextLayout.Layout(val, Font, adjRect.Width / _scaleX, textLayout);
			}
			lines = layoutResult.Strings;

			page.Font = Font;

			// A null layout result is replaced by an empty array so later length checks are safe.
			if (lines == null)
			{
				lines = new string[0];
			}

			if (lines.Length == 1 && Alignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify &&
			    TextJustify != GrapeCity.ActiveReports.Document.Section.TextJustify.All)
			{
				// left alignment if justify single line
				page.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
			}
			else
			{
				page.TextAlignment = Alignment;
				if (Alignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify)
				{
					page.TextJustify = TextJustify;
				}
			}

			string[] fallbackLines = null;
			// For justified text the logical lines are drawn and the wrapped lines are passed as
			// fallbackLines; if no logical lines exist the wrapped lines are used for both.
			if (page.TextAlignment == Document.Section.TextAlignment.Justify)
			{
				// we need alignment for justified rendering and logical
				// lines for optimal justified rendering
				fallbackLines = lines;
				lines = layoutResult.LogicalStrings ?? layoutResult.Strings;
			}
			page.VerticalTextAlignment = VerticalAlignment;
			page.RightToLeft = _isRightToLeft;
			page.WrapMode = WrapMode;

			// save current canvas properties in case we need to change them temporarily
			float oldCharacterSpacing = page.CharacterSpacing;
			float oldLineSpacing = page.LineSpacing;
			float oldScaleX = page.ScaleX;

			// Canvas spacing values are compared and set after dividing by 72, the same conversion
			// used in layout.
			float characterSpacing = CharacterSpacing / 72f;
			float lineSpacing = LineSpacing / 72f;
			PaddingEx oldPadding = page.Padding;

			if (oldCharacterSpacing != characterSpacing)
			{
				page.CharacterSpacing = characterSpacing;
			}
			if (oldLineSpacing != lineSpacing)
			{
				page.LineSpacing = lineSpacing;
			}
			if (oldScaleX != _scaleX)
			{
				page.ScaleX = _scaleX;
			}
			if (oldPadding != Padding)
			{
				page.Padding = Padding;
			}
			// The text rectangle may shift sideways to account for characters the formatter
			// skipped; see GetTextRectWithSkipCode.
			adjRect = GetTextRectWithSkipCode(lines, fallbackLines, layoutResult.Size.Width, adjRect);

			// A non-empty hyperlink selects the overload that attaches the link to the drawn text.
			if (!string.IsNullOrEmpty(this._hyperLink))
			{
				page.DrawTextFallback(lines, adjRect.Left,
					adjRect.Top, adjRect.Width, adjRect.Height, this._hyperLink, fallbackLines);
			}
			else
			{
				page.DrawTextFallback(lines, adjRect.Left,
					adjRect.Top, adjRect.Width, adjRect.Height, fallbackLines);
			}

			// Each changed canvas setting is restored so the next control on the page starts from
			// the prior state.
			if (oldCharacterSpacing != page.CharacterSpacing)
			{
				page.CharacterSpacing = oldCharacterSpacing;
			}
			if (oldLineSpacing != page.LineSpacing)
			{
				page.LineSpacing = oldLineSpacing;
			}
			if (oldScaleX != _scaleX)
			{
				page.ScaleX = oldScaleX;
			}
			if (oldPadding != Padding)
			{
				page.Padding = oldPadding;
			}
			// Vertical text is always reset to false because it was set only for this control.
			page.VerticalText = false;

			ResetTextRenderHint(page, oldTextRenderHint);
		}

		/// <summary>
		/// Restores the render hint only in the same case where Render added the ShrinkToFit flag.
		/// </summary>
		private void ResetTextRenderHint(Document.Section.DrawCanvas page,
			Document.Section.TextRenderHint oldTextRenderHint)
		{
			if (ShrinkToFit && !VerticalText && !_canShrinkApplied && MinCondenseRate == MinCondenseRateDefault)
			{
				page.TextRenderHint = oldTextRenderHint;
			}
		}

		/// <summary>
		///  This method just calculates new rectangle based on count of skipped code
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RectangleF GetTextRectWithSkipCode(string[] lines, string[] fallbackLines, float textWidth, RectangleF rectF)
		{
			// No offset is applied when the text may be shrunk or condensed, since the measured
			// width would not match the drawn width.
			if (ShrinkToFit || MinCondenseRate != MinCondenseRateDefault)
				return rectF;
			// Offsets apply only to a single horizontal left-to-right line from a non-null value,
			// and not to fully justified text.
			if (Value == null || lines == null || lines.Length != 1 || VerticalText || this._isRightToLeft ||
			    (Alignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify &&
			     TextJustify == GrapeCity.ActiveReports.Document.Section.TextJustify.All))
				return rectF;

			string strFormat = OutputFormat;
			if (string.IsNullOrEmpty(strFormat))
				return rectF;

			string layoutText = lines[0];

			if (string.IsNullOrEmpty(layoutText))
				return rectF;

			// Text that already fills the rectangle gets no offset.
			if (textWidth >= rectF.Width)
				return rectF;

			// For justified text the offset is skipped when the logical line differs from the
			// first wrapped line, because the widths would not correspond.
			if (Alignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify && fallbackLines != null && fallbackLines.Length >= 1 && layoutText != fallbackLines[0])
				return rectF;

			System.Globalization.CultureInfo culture = GetCurrentCulture();
			IDictionary<int, string> skipCodes;
			// Formatting is repeated only to obtain skipCodes; the formatted string itself is
			// discarded.
			ValueFormatter.Format(Value, strFormat, culture, out skipCodes);
			if (skipCodes == null || skipCodes.Count == 0)
				return rectF;

			rectF.X += GetXOffsetForSkipCode(skipCodes, layoutText, textWidth, rectF.Width);

			return rectF;
		}
		/// <summary>
		/// Measures skipped text at position 0 and at the end of the line, then picks a shift by
		/// alignment so visible text lines up as if the skipped characters were present without
		/// running outside the rectangle.
		/// </summary>
		private float GetXOffsetForSkipCode(IDictionary<int, string> skipCodes, string text, float textWidth, float rectWidth)
		{
			var font = this.Font;
			float textBefore = 0;
			if (skipCodes.ContainsKey(0))
			{
				string skipped = skipCodes[0];
				if (!string.IsNullOrEmpty(skipped))
				{
					// Skipped text is measured with fixed left, top, word-wrap settings and only
					// this control's character spacing, at the full rectangle width.
					textBefore = TextLayout.Layout(skipped, font, rectWidth,
						new TextLayoutParams(Document.Section.TextAlignment.Left, Document.Section.VerticalTextAlignment.Top, Document.Section.TextJustify.Auto, Document.Section.WrapMode.WordWrap, true, (float) CharacterSpacing / 72f, 0, false, 0f, false, true)).Size.Width;
				}
			}

			float textAfter = 0;
			if (skipCodes.ContainsKey(text.Length))
			{
				string skipped = skipCodes[text.Length];
				if (!string.IsNullOrEmpty(skipped))
				{
					textAfter = TextLayout.Layout(skipped, font, rectWidth,
						new TextLayoutParams(Document.Section.TextAlignment.Left, Document.Section.VerticalTextAlignment.Top, Document.Section.TextJustify.Auto, Document.Section.WrapMode.WordWrap, true, (float) CharacterSpacing / 72f, 0, false, 0f, false, true)).Size.Width;
				}
			}

			if (textBefore == 0 && textAfter == 0)
				return 0;

			float offsetX = 0f;
			switch (this.Alignment)
			{
				case Document.Section.TextAlignment.Left:
				case Document.Section.TextAlignment.Justify:
					// Left or justified text moves right by the leading skip, capped at the
					// remaining room; for before 0.1, width 1 and rect 2 the offset is 0.1, and
					// for width 1.95 it is 0.05.
					if (textBefore + textWidth <= rectWidth)
						offsetX = textBefore;
					else
						offsetX = rectWidth - textWidth;
					break;
				case Document.Section.TextAlignment.Right:
					// Right-aligned text moves left by the trailing skip; if it would not fit, the
					// offset is textWidth - rectWidth instead.
					if (textAfter + textWidth <= rectWidth)
						offsetX = -textAfter;
					else
						offsetX = textWidth - rectWidth;
					break;
				case Document.Section.TextAlignment.Center:
					// Centered text shifts by half the difference of the two skips when both fit;
					// for before 0.1, after 0.3, width 1 and rect 2 the offset is -0.1.
					if (textBefore + textWidth + textAfter <= rectWidth)
						offsetX = (textBefore - textAfter) / 2;
					else if (textBefore + textWidth <= rectWidth)
						offsetX = textBefore - (rectWidth - textWidth) / 2;
					else
						offsetX = (rectWidth - textWidth) / 2;
					break;
			}
			return offsetX;
		}
		#endregion
		#endregion

		#region xml

		/// <summary>
		/// Writes the type name before base attributes, then each setting only when it differs from
		/// its default; returns false without further attributes when the base write fails.
		/// </summary>
		protected override bool WriteXml(XmlElement controlNode)
		{
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.Field");
			if (!base.WriteXml(controlNode))
				return false;

			// Empty text is written, since only null is omitted, while an empty hyperlink is
			// skipped.
			if (_text != null)
				PlatformInfo.WriteStringAttr(controlNode, "Text", _text);
			if (!string.IsNullOrEmpty(_hyperLink))
				PlatformInfo.WriteStringAttr(controlNode, "HyperLink", _hyperLink);
			if (_outputFormat != null)
				PlatformInfo.WriteStringAttr(controlNode, "OutputFormat", _outputFormat);
			if (_currencyCulture != null)
				PlatformInfo.WriteStringAttr(controlNode, "CurrencyCulture", _currencyCulture.Name);
			if (_calendar != null)
				PlatformInfo.WriteStringAttr(controlNode, "calendar", _calendar);
			if (_isMultiLine != MultiLineDefault)
				PlatformInfo.WriteBoolAttr(controlNode, "Multiline", _isMultiLine);
			if (_canGrow != CanGrowDefault)
				PlatformInfo.WriteBoolAttr(controlNode, "CanGrow", _canGrow);
			if (_canShrink != CanShrinkDefault)
				PlatformInfo.WriteBoolAttr(controlNode, "CanShrink", _canShrink);
			
			if (_isRightToLeft != RightToLeftDefault)
				PlatformInfo.WriteBoolAttr(controlNode, "RightToLeft", _isRightToLeft);

			// ClassName is read through the getter, so the class actually in effect for the
			// current sheet is saved.
			if (ClassName != DefaultClassName)
				PlatformInfo.WriteStringAttr(controlNode, "ClassName", ClassName);
			string value = this._style.CSSText;
			if (!string.IsNullOrEmpty(value))
				PlatformInfo.WriteStringAttr(controlNode, "Style", value);

			if (_summaryType != SummaryType.None)
				PlatformInfo.WriteI4Attr(controlNode, "SummaryType", (int)_summaryType);
			if (_summaryFunc != SummaryFunc.Sum)
				PlatformInfo.WriteI4Attr(controlNode, "SummaryFunc", (int)_summaryFunc);
			if (_summaryRunning != SummaryRunning.None)
				PlatformInfo.WriteI4Attr(controlNode, "SummaryRunning", (int)_summaryRunning);
			if (_summaryGroupName != null)
				PlatformInfo.WriteStringAttr(controlNode, "SummaryGroup", _summaryGroupName);
			if (_distinctFieldName != null)
				PlatformInfo.WriteStringAttr(controlNode, "SummaryDistinct", _distinctFieldName);
			if (_doCountNullValues)
				PlatformInfo.WriteBoolAttr(controlNode, "CountNullValues", _doCountNullValues);

			if (this._characterSpacing != 0f)
				PlatformInfo.WriteSingleAttr(controlNode, "CharacterSpacing", _characterSpacing);
			if (this._minCondenseRate != MinCondenseRateDefault)
				PlatformInfo.WriteSingleAttr(controlNode, "MinCondenseRate", _minCondenseRate);
			if (this._lineSpacing != 0f)
				PlatformInfo.WriteSingleAttr(controlNode, "LineSpacing", _lineSpacing);
			// Padding is always passed to the helper, which decides what to write.
			LayoutUtils.WritePaddingXml(controlNode, this.Padding);
			// The display culture is saved by name, while QuickSave uses the LCID.
			if(_cultureInfo!=null)
				PlatformInfo.WriteStringAttr(controlNode,"culture",_cultureInfo.Name);

			return true;
		}

		/// <summary>
		/// Reads base attributes first and then this control's attributes, giving most fields their
		/// default before the read; the component-changed notification fires on both success and
		/// failure.
		/// </summary>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (base.ReadXml(controlNode)==false)
			{
				this.RaiseOnComponentChanged();
				return false;
			}

			_text = null;
			XmlAttributeReader.ReadString(controlNode, "Text", ref _text);
			_hyperLink = "";
			XmlAttributeReader.ReadString(controlNode, "HyperLink", ref _hyperLink);
			_outputFormat = null;
			XmlAttributeReader.ReadString(controlNode, "OutputFormat", ref _outputFormat);
			string val = "";
			// A present but empty CurrencyCulture yields null, as does an absent one; any other
			// name builds a CultureInfo and throws if unknown.
			_currencyCulture = XmlAttributeReader.ReadString(controlNode, "CurrencyCulture", ref val) ? (string.IsNullOrEmpty(val) ? null : new System.Globalization.CultureInfo(val)) : null;
			XmlAttributeReader.ReadString(controlNode, "calendar", ref _calendar);
			_isMultiLine = MultiLineDefault;
			XmlAttributeReader.ReadBool(controlNode, "Multiline", ref _isMultiLine);
			_canGrow = CanGrowDefault;
			XmlAttributeReader.ReadBool(controlNode, "CanGrow", ref _canGrow);
			_canShrink = CanShrinkDefault;
			XmlAttributeReader.ReadBool(controlNode, "CanShrink", ref _canShrink);
			_isRightToLeft = RightToLeftDefault;
			XmlAttributeReader.ReadBool(controlNode, "RightToLeft", ref _isRightToLeft);

			// tempInt is shared by the integer reads; each enum is assigned only when its
			// attribute is read successfully.
			int tempInt = 0;
			_summaryType = SummaryType.None;
			if (XmlAttributeReader.ReadInt32(controlNode, "SummaryType", ref tempInt))
				_summaryType = (SummaryType)tempInt;
			_summaryFunc = SummaryFunc.Sum;
			if (XmlAttributeReader.ReadInt32(controlNode, "SummaryFunc", ref tempInt))
				_summaryFunc = (SummaryFunc)tempInt;
			_summaryRunning = SummaryRunning.None;
			if (XmlAttributeReader.ReadInt32(controlNode, "SummaryRunning", ref tempInt))
				_summaryRunning = (SummaryRunning)tempInt;
			_summaryGroupName = null;
			XmlAttributeReader.ReadString(controlNode, "SummaryGroup", ref _summaryGroupName);
			_distinctFieldName = null;
			XmlAttributeReader.ReadString(controlNode, "SummaryDistinct", ref _distinctFieldName);

			string className = null;
			XmlAttributeReader.ReadString(controlNode, "ClassName", ref className);

			string cssText = null;
			XmlAttributeReader.ReadString(controlNode, "Style", ref cssText);

			bool needChangeBack = false;
			// BackStyle 1 means opaque, starting from white and then any stored BackColor; other
			// values mean transparent.
			if(XmlAttributeReader.ReadInt32(controlNode,"BackStyle",ref tempInt))
			{
				if (tempInt == 1)
				{
					BackColor = Color.White;
					if(XmlAttributeReader.ReadInt32(controlNode,"BackColor",ref tempInt))
						BackColor = PlatformInfo.RGBIntToColor(tempInt);
				}
				else
				{
					BackColor = Color.Transparent;
					needChangeBack = true;
				}
			}
			else
			{
				BackColor = Color.Transparent;
			}

			// Class name and CSS text are applied after the back color, and the class is set
			// before CSS text so the CSS text is the last to set the style.
			ClassName = className;
            if (cssText != null)
                this._style.CSSText = cssText;

            // A transparent BackStyle is applied again after CSS text so a background coming from
            // CSS does not replace it.
            if (needChangeBack)
                BackColor = Color.Transparent;
        
			_doCountNullValues = false;
			XmlAttributeReader.ReadBool(controlNode, "CountNullValues", ref _doCountNullValues);

			XmlAttributeReader.ReadSingle(controlNode, "CharacterSpacing", ref _characterSpacing);
			XmlAttributeReader.ReadInt32(controlNode, "MinCondenseRate", ref _minCondenseRate);
			XmlAttributeReader.ReadSingle(controlNode, "LineSpacing", ref _lineSpacing);
			// Padding goes through the setter, matching QuickLoad.
			Padding = LayoutUtils.ReadPadding(controlNode);
			_cultureInfo = null;
			_cultureInfoCache = null;
			string cicCulture = null;
			// The culture is rebuilt by name when present; the cache was cleared above so
			// GetCurrentCulture resolves again.
			if(XmlAttributeReader.ReadString(controlNode,"culture",ref cicCulture))
			  _cultureInfo = new System.Globalization.CultureInfo(cicCulture);

			this.RaiseOnComponentChanged();
			return true;
		}

		#endregion

		#region Culture

		/// <summary>
		/// Gets or sets the culture information used in the display format.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(CultureStringConverter))]
		[DescriptionKey("CulturePropertyDescription")]
		[Category("Data")]
		[Localizable(true)]
		public System.Globalization.CultureInfo Culture
		{
			get { return _cultureInfo; }
			set
			{
				// The cached culture is cleared even when nothing else changes.
				_cultureInfoCache = null;
				// When either the old or the new culture is null, the value is stored directly,
				// but a neutral culture throws; Value is then reassigned so Text is reformatted.
				if (_cultureInfo == null || value == null)
				{
					if (value != null && value.IsNeutralCulture)
						throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
					_cultureInfo = value;
					Value = this._value;
				}

				// A different LCID replaces the culture and reformats Text; the same LCID leaves
				// the current object in place.
				if (value != null && value.LCID != _cultureInfo.LCID)
				{
					_cultureInfo = value;
					Value = this._value;
				}
			}
		}

		/// <summary>
		/// Specifies the calendar type of control.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(CalendarConverter))]
		[DescriptionKey("CalendarPropertyDescription")]
		[Category("Data")]
		[Localizable(true)]
		public string Calendar
		{
			get { return _calendar; }
			set
			{
				_calendar = value;
			}
		}

		/// <summary>
		/// Gets or sets the culture information used in the display format of currency values.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(CultureStringConverter))]
		[Category("Data")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Localizable(true)]
		public System.Globalization.CultureInfo CurrencyCulture
		{
			get { return _currencyCulture; }
			set
			{
				// Only the reference is compared, so an equal but distinct culture object still
				// replaces the current one.
				if (!ReferenceEquals(value, _currencyCulture))
				{
					_currencyCulture = value;
				}
			}
		}

		/// <summary>
		/// Resolves the formatting culture from the control's own culture, then the owning
		/// SectionReport's culture, then a clone of the thread's current culture, applies
		/// _calendar, and caches the result.
		/// </summary>
		private System.Globalization.CultureInfo GetCurrentCulture()
		{
			if (_cultureInfoCache != null)
			{
				return _cultureInfoCache;
			}
			var cultureInfo = _cultureInfo;
			if (cultureInfo == null)
			{
				if (this.m_theReport is SectionReport)
				{
					cultureInfo = ((SectionReport) this.m_theReport).GetCurrentCulture();
				}
			}
			return _cultureInfoCache =
				(cultureInfo ?? (System.Globalization.CultureInfo) System.Globalization.CultureInfo.CurrentCulture.Clone()).SetCalendar(this._calendar);
		}
		#endregion

		#region Internal properties

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Kinsoku
		{
			get
			{
				// An explicit style setting wins; with Auto, kinsoku is on for every wrap mode
				// except CharWrap.
				return this._style.Kinsoku != ddKinsokuTypes.Auto ? this._style.Kinsoku == ddKinsokuTypes.True : WrapMode != GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap;
			}
		}

	    #endregion

		#region ISupportInitialize members

		void ISupportInitialize.BeginInit()
		{
			this._initializing = true;
		}

		/// <summary>
		/// Leaving initialization re-applies the class name and the deferred character spacing now
		/// that Bounds is final.
		/// </summary>
		void ISupportInitialize.EndInit()
		{
			if (_initializing)
			{
				_initializing = false;
				this._style.ClassName = _className;
				// If no spacing was set while initializing, the value stays at -1, which the
				// setter rejects, so the current spacing remains.
				CharacterSpacing = _initCharacterSpacing;

				// A fore color exactly equal to Color.FromArgb(0,0,0) is replaced with
				// Color.Empty.
				Color c = Color.FromArgb(0,0,0);
				if (this.ForeColor == c)
					this.ForeColor = Color.Empty;

			}
		}


		#endregion

		/// <summary>
		/// Starts at "Normal" and never holds null, because the ClassName setter maps null to this
		/// default.
		/// </summary>
		private string _className = DefaultClassName;
		private int _minCondenseRate = MinCondenseRateDefault;
		/// <summary>
		/// -1 marks that no spacing was set during initialization; the setter rejects negatives.
		/// </summary>
		private float _initCharacterSpacing = -1;
		private PaddingEx _padding = PaddingEx.Empty;
		private bool _isMultiLine = MultiLineDefault;
		private bool _canGrow = CanGrowDefault;
		private string _hyperLink = "";
		/// <summary>
		/// Both cultures start from the shared DEFAULT_CULTURE, which QuickLoad also restores when
		/// no currency culture was saved.
		/// </summary>
		private System.Globalization.CultureInfo _cultureInfo = DEFAULT_CULTURE;
		private System.Globalization.CultureInfo _currencyCulture = DEFAULT_CULTURE;
	}
}

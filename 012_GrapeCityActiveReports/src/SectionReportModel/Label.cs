/*
 * Implements a report label control that keeps text and style settings, draws them onto a drawing
 * canvas, and saves itself both as a flag-prefixed binary record and as XML attributes. Most
 * appearance properties (font, colors, alignment, wrapping, vertical text, shrink-to-fit) read and
 * write one ControlStyle object tied to a style sheet, while text, angle, spacing, padding and
 * condense rate live in fields. Render turns these into layout parameters and lays the text out,
 * either by shrinking the font or by condensing it horizontally. It then sets spacing, scale and
 * padding on the canvas, draws, and puts those canvas values back. CanCut and CalcCut move
 * page-break positions onto line boundaries using a cached line height, which the font, style,
 * line spacing and style sheet setters reset. Character spacing set before the bounds are large
 * enough is held back until ISupportInitialize.EndInit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Xml;
using MivoVia;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Document.Drawing;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Label control.
	/// </summary>
	[System.Drawing.ToolboxBitmap(typeof(Label), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Label.bmp")]
    [DescriptionKey("Desc_Label")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportLabelDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[DefaultSize(1, 0.2f)]
	[DefaultProperty(nameof(Text))]
	[ToolboxItem(false)]
	[DisplayNameKey("LabelDisplayName")]
	public sealed class Label : ARControl, IRenderableControl, ISupportInitialize
	{
		/// <summary>
		/// Cleared by BeginInit and set by the first EndInit after it, so the one-time adjustments
		/// in EndInit run once per initialization cycle.
		/// </summary>
		private bool initialized = false;
		private const bool ShrinkToFitDefault = false;

		/// <summary>
		/// A rate of 100 means no horizontal condensing; Render applies rotation, vertical text and
		/// shrink-to-fit only when MinCondenseRate equals this value, and it is also the setter's
		/// upper bound.
		/// </summary>
		private const int MinCondenseRateDefault = 100;

		/// <summary>
		/// Bit mask that QuickSave writes first and QuickLoad reads back; each set bit means the
		/// matching value follows in the stream. The stream layout follows the write order in
		/// QuickSave (text, angle, class name, style, hyperlink, ...), not the bit order, so both
		/// methods must keep the same sequence.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			TEXT = 0x01,
			ANGLE = 0x02,
			CLASSNAME = 0x04,
			HYPERLINK = 0x08,
			MULTILINE = 0x010,
			STYLE = 0x020,
			CHARACTERSPACING = 0x040,
			LINESPACING = 0x080,
			PADDING = 0x0100,
			MINCONDENSERATE = 0x0200,
            LINEHEIGHT = 0x0400
		}

		/// <summary>
		/// Initializes a new instance of the Label class.
		/// </summary>
		public Label()
		{
			// The style is created and attached to the global sheet before anything else, because
			// several getters such as ShrinkToFit and VerticalText dereference m_style without a
			// null check.
			m_style = new ControlStyle();
			m_style.SetStyleSheet(SectionReport.GlobalStyleSheet);
			m_size = new SizeF(1, 0.2f);
		}

		protected override ControlType ControlType => ControlType.Label;

	    /// <summary>
	    /// Returns the horizontal strip of the control between startPos and endPos; e.g. location Y
	    /// 1, page offset Y 0.5, startPos 0.2 and endPos 0.7 give Y 1.7 and height 0.5.
	    /// </summary>
	    protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			var controlBounds = RectangleF.Empty;
			controlBounds.X = m_location.X + pageOffset.X;
			controlBounds.Y = m_location.Y + pageOffset.Y + startPos;
			controlBounds.Width = m_size.Width;
			controlBounds.Height = endPos - startPos;
			return controlBounds;
		}

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// The background is filled only for a color that is neither transparent nor empty on a
			// control with height, and only over the same startPos..endPos slice.
			if (BackColor != Color.Transparent && BackColor != Color.Empty && m_size.Height != 0)
			{
				page.BackColor = BackColor;
				page.FillRect(m_location.X + pageOffset.X, m_location.Y + pageOffset.Y + startPos, m_size.Width,
					endPos - startPos);
			}
			// Null text becomes an empty string, so Text is never null during the layout calls
			// below.
			if (m_text == null)
				m_text = string.Empty;
			page.ForeColor = ForeColor;

			// Spacing values are stored in points and divided by 72 here, the same scale the
			// setters use when they compare against Bounds.Width * 72.
			var ctfParams = new Core.Document.TextLayoutParams
			{
				HorizontalAlignment = Alignment,
				TextJustify = TextJustify,
				MultiLine = MultiLine,
				WrapMode = WrapMode,
			    EnableKinsoku = Kinsoku,
				IsRtl = rightToLeft,
				VerticalAlignment = VerticalAlignment,
				CharacterSpacing = characterSpacing / 72.0f,
				LineSpacing = lineSpacing / 72.0f,
			};
			// Normalizes the angle into 0..3599 even for negative input: -900 % 3600 is -900, plus
			// 3600 is 2700, and 2700 % 3600 stays 2700; 4500 becomes 900.
			var angle = ((m_angle % 3600) + 3600) % 3600;
			// Rotation and vertical mode are passed to the canvas and the layout only when
			// condensing is off. The canvas gets the negated value, while the layout gets the
			// value divided by 10 with integer division, so 2705 becomes 270.
			if(MinCondenseRate == MinCondenseRateDefault)
			{
				page.TextAngle = -angle;
				ctfParams.TextAngle = angle / 10;
				page.VerticalText = VerticalText;
				ctfParams.IsVertical = VerticalText;
			}

			// The drawing rectangle covers the whole control at its location, not just the slice,
			// and is shrunk on each side by the inherited xMultiplier and yMultiplier point
			// values.
			var drawRect = new RectangleF(pageOffset.X + m_location.X, pageOffset.Y + m_location.Y, m_size.Width, m_size.Height);
			drawRect.Inflate(-(xMultiplier / 72f), -(yMultiplier / 72f));

			var currScale = 1f;
			var font = Font;

			// Saved so the SizeToFit flag added in the shrink path can be taken off again at both
			// exits of this method.
			var oldTextRenderHint = page.TextRenderHint;
			var normalizedText = NormalizeLineFeeds(Text);
			Core.Document.TextLayoutResult ctf;
			string[] strings;
			// Shrink-to-fit runs only for upright horizontal text with no condensing. The layout
			// reports the font size that fits, and a new Font is built only when that size differs
			// from the current one.
			if (ShrinkToFit && !VerticalText && angle == 0 && MinCondenseRate == MinCondenseRateDefault)
			{
				ctfParams.Padding = Padding;
				page.TextRenderHint |= TextRenderHint.SizeToFit;
				var newFontSize = 0f;
				ctf = TextLayout.LayoutShrinkToFit(normalizedText, Font, drawRect.Width, drawRect.Height, ctfParams, out newFontSize);
				if (newFontSize != font.Size)
					font = new Font(font.Name, newFontSize, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
			}
			else
			{
				// CalcScaleX yields the horizontal scale for the width inside the horizontal
				// padding. With scale 0.8 and width 2, text is laid out in 2.5 units and then
				// compressed by ScaleX on the canvas, and a left padding of 8 becomes 10 so it
				// returns to 8 after compression.
				currScale = LayoutUtils.CalcScaleX(TextLayout, normalizedText, Font, drawRect.Width - Padding.Horizontal / 72f, ctfParams, MinCondenseRate);
				var newWidthPt = drawRect.Width;
				// At 90 and 270 degrees (900 and 2700 in these units) the text runs along the
				// height, so no scale correction is applied.
				if (angle != 900 && angle != 2700)
				{
					ctfParams.Padding = new PaddingEx((int)(Padding.Left / currScale), (int)Padding.Top, (int)(Padding.Right / currScale), (int)Padding.Bottom);
					newWidthPt = newWidthPt / currScale;
				}
				else
				{
					ctfParams.Padding = Padding;
					// swap width with height to calculate layout for vertical text
					newWidthPt = drawRect.Height;
				}
				ctf = TextLayout.Layout(normalizedText, Font, newWidthPt, ctfParams);
			}
			page.Font = font;
			strings = ctf.Strings;
			// Nothing was laid out, so the method returns early, undoing only the render hint
			// changed by the shrink path.
			if (strings == null)
			{
				if (ShrinkToFit && !VerticalText && angle == 0 && MinCondenseRate == MinCondenseRateDefault)
					page.TextRenderHint = oldTextRenderHint;
				return;
			}
			// A single justified line is drawn left-aligned, except in Distribute mode, which also
			// spreads a lone line across the width.
			if (strings.Length == 1 && Alignment == TextAlignment.Justify && TextJustify != TextJustify.Distribute)
			{
				page.TextAlignment = TextAlignment.Left;
			}
			else
			{
				page.TextAlignment = Alignment;
				if (Alignment == TextAlignment.Justify)
				{
					page.TextJustify = TextJustify;
				}
			}
			// For justified text the wrapped lines are kept in logical and passed as the last
			// drawing argument, while strings switches to ctf.LogicalStrings when the layout
			// supplied them.
			string[] logical = null;
			if (page.TextAlignment == TextAlignment.Justify)
			{
				logical = strings;
				strings = ctf.LogicalStrings ?? ctf.Strings;
			}
			page.VerticalTextAlignment = VerticalAlignment;
			page.RightToLeft = rightToLeft;
			page.WrapMode = WrapMode;

			// The canvas is shared across controls, so its current spacing, scale and padding are
			// saved, changed only where they differ, and restored after drawing.
			var oldCharacterSpacing = page.CharacterSpacing;
			var oldLineSpacing = page.LineSpacing;
			var oldScale = page.ScaleX;
			var newCharacterSpacing = CharacterSpacing / 72.0f;
			var newLineSpacing = LineSpacing / 72.0f;
			var oldPadding = page.Padding;

			if (oldCharacterSpacing != newCharacterSpacing)
				page.CharacterSpacing = newCharacterSpacing;
			if (oldLineSpacing != newLineSpacing)
				page.LineSpacing = newLineSpacing;
			if (oldScale != currScale)
				page.ScaleX = currScale;
			if (oldPadding != Padding)
				page.Padding = Padding;

			// With a hyperlink, the overload that also takes the link target is used; otherwise
			// the plain overload draws the same lines.
			if (!string.IsNullOrEmpty(m_hyperLink))
			{
				page.DrawTextFallback(strings, drawRect.Left, drawRect.Top, drawRect.Width,
					drawRect.Height, m_hyperLink, logical);
			}
			else
			{
				page.DrawTextFallback(strings, drawRect.Left, drawRect.Top, drawRect.Width,
					drawRect.Height, logical);
			}

			if (oldCharacterSpacing != page.CharacterSpacing)
				page.CharacterSpacing = oldCharacterSpacing;
			if (oldScale != currScale)
				page.ScaleX = oldScale;
			if (oldLineSpacing != page.LineSpacing)
				page.LineSpacing = oldLineSpacing;
			if (oldPadding != Padding)
				page.Padding = oldPadding;

			// Vertical mode and angle go back to fixed defaults (false and 0), not to the values
			// the canvas had before this call.
			page.VerticalText = false;
			page.TextAngle = 0;
			if (ShrinkToFit && !VerticalText && angle == 0 && MinCondenseRate == MinCondenseRateDefault)
				page.TextRenderHint = oldTextRenderHint;
		}

		bool IRenderableControl.CanCut(float pos)
		{
			if (pos > Height)
				return true;

			var lineHeight = CalcLineHeight(Font, LineSpacing);
			var controlTop = (yMultiplier + Padding.Top) / 72f;
			var lineNumber = (int)((pos - controlTop) / lineHeight);
			float cutPos;
			if (lineNumber == 0)
				cutPos = 0;
			else
				cutPos = lineNumber * lineHeight + controlTop;
			if (Math.Abs(cutPos - pos) < 0.00001)
				return true;
			return false;

		}

		/// <summary>
		/// Moves pos down to the last full line boundary and always reports success. With line
		/// height 0.2 and top offset 0.1, pos 0.45 becomes 0.3, and positions within the first line
		/// become 0.
		/// </summary>
		bool IRenderableControl.CalcCut(ref float pos)
		{
			var lineHeight = CalcLineHeight(Font, LineSpacing);
			var controlTop = (yMultiplier + Padding.Top) / 72f;
			var lineNumber = (int)((pos - controlTop) / lineHeight);
			if (lineNumber == 0)
				pos = 0;
			else
				pos = lineNumber * lineHeight + controlTop;
			return true;
		}

        /// <summary>
        /// Zero means not yet computed. Once nonzero it is returned whatever arguments are passed,
        /// so every setter that affects line height resets it to zero. Its value is also stored and
        /// restored by QuickSave and QuickLoad.
        /// </summary>
        float _cachedLineHeight;
        private float CalcLineHeight(Font font, float lineSpacing)
        {
            if (_cachedLineHeight != 0) return _cachedLineHeight;
            
            return _cachedLineHeight = base.CalcLineHeight(font, lineSpacing);
        }

        /// <summary>
        /// Gets or sets the field's CharacterSpacing.
        /// </summary>
        [Internal.DescriptionKey("Desc_Label_CharacterSpacing")]
		[Category("Appearance")]
		[DefaultValue(0f)]
		public float CharacterSpacing
		{
			get { return characterSpacing; }
			set
			{
				// Accepts 0 up to the width in points, e.g. 72 for a width of 1. A larger
				// non-negative value is parked in tempCharacterSpacing for EndInit to apply once
				// the bounds are known, and negative values are dropped.
				var maxCharSpacing = Bounds.Width * 72;
				if (value >= 0 && value <= maxCharSpacing)
				{
					characterSpacing = value;
				}
				else if (value >= 0)
				{	// control bounds may be unknown at this time						
					tempCharacterSpacing = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the field's LineSpacing.
		/// </summary>
		[Internal.DescriptionKey("Desc_Label_LineSpacing")]
		[Category("Appearance")]
		[DefaultValue(0f)]
		public float LineSpacing
		{
			get { return lineSpacing; }
			set
			{
				// Values outside 0 to the height in points are ignored without error; a height of
				// 0.2 allows up to 14.4.
				var maxLineSpacing = Bounds.Height * 72;
				if (value >= 0 && value <= maxLineSpacing)
				{
					lineSpacing = value;
					_cachedLineHeight = 0; // необходимо обновлять после каждого изменения lineSpacing
				}
			}
		}

		/// <summary>
		/// Gets or sets the data expression bound to this control field.
		/// </summary>
        /// <remarks>
		/// Notes: Data binding is not supported for this control.
		/// You can display data in Label using <see cref="Text" /> property during report generation.
		/// </remarks>
		[Internal.DescriptionKey("Desc_Label_Value")]
        [Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object Value
		{
			// Stores the raw object and mirrors its ToString result into Text; null clears the
			// text.
			get { return m_value; }
			set
			{
				m_value = value;
				if (value == null)
				{
					Text = null;
				}
				else
				{
					Text = value.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that turns on or off the vertical rendering of the <see cref="Label"/>.
		/// </summary>
		[DescriptionKey("Desc_Label_VerticalText")]
		[Category("Appearance")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool VerticalText
		{
			// Kept in the style as a tri-state value, where only True reads back as vertical.
			get { return m_style.DdVerticalFont == ddVerticalFontStyles.True; }
			set { m_style.DdVerticalFont = value ? ddVerticalFontStyles.True : ddVerticalFontStyles.False; }
		}

		/// <summary>
		/// DBNull is handled like null: both the text and the stored value are cleared; any other
		/// value is kept and its string form becomes the text.
		/// </summary>
		void IRenderableControl.SetDefaultBoundValue(object val)
		{
			m_value = val;
			if (val == null || val is DBNull)
			{
				Text = null;
				m_value = null;
			}
			else
			{
				Text = val.ToString();
			}
		}

        /// <summary>
        /// Writes the base record first, then the flag word, then only the flagged values. Text is
        /// flagged only when non-empty, and the class name only when it is neither empty nor
        /// "Normal".
        /// </summary>
        protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			uint flags = 0;
			if (m_text != null)
			{
				if (m_text.Length != 0)
					flags |= (uint)QuickSaveFlags.TEXT;
			}
			if (m_angle != 0) flags |= (uint)QuickSaveFlags.ANGLE;
			if (m_hyperLink != null && m_hyperLink.Length != 0) flags |= (uint)QuickSaveFlags.HYPERLINK;

			string cn = ClassName;
			string style = m_style.CSSText;
            if (cn != null && cn != "Normal" && cn.Length != 0) flags |= (uint)QuickSaveFlags.CLASSNAME;
            if (style.Length != 0) flags |= (uint)QuickSaveFlags.STYLE;
            if (CharacterSpacing != 0) flags |= (uint)QuickSaveFlags.CHARACTERSPACING;
            if (MinCondenseRate != MinCondenseRateDefault)
            {
                flags |= (uint)QuickSaveFlags.MINCONDENSERATE;
            }
			if (LineSpacing != 0) flags |= (uint)QuickSaveFlags.LINESPACING;
		    if (Padding != PaddingEx.Empty)
		        flags |= (uint)QuickSaveFlags.PADDING;
		    if (_cachedLineHeight != 0)
		        flags |= (uint)QuickSaveFlags.LINEHEIGHT;

            binWriter.Write(flags);
			if ((flags & (uint)QuickSaveFlags.TEXT) != 0)
				binWriter.Write(m_text);
			if ((flags & (uint)QuickSaveFlags.ANGLE) != 0)
				binWriter.Write(m_angle);
			if ((flags & (uint)QuickSaveFlags.CLASSNAME) != 0)
				binWriter.Write(cn);
			if ((flags & (uint)QuickSaveFlags.STYLE) != 0)
				binWriter.Write(style);
			if ((flags & (uint)QuickSaveFlags.HYPERLINK) != 0)
				binWriter.Write(m_hyperLink);
			if ((flags & (uint)QuickSaveFlags.CHARACTERSPACING) != 0)
				binWriter.Write(characterSpacing);
			if ((flags & (uint)QuickSaveFlags.MINCONDENSERATE) != 0)
            {
                binWriter.Write(minCondenseRate);
            }
			if ((flags & (uint)QuickSaveFlags.LINESPACING) != 0)
				binWriter.Write(lineSpacing);
			if ((flags & (uint)QuickSaveFlags.PADDING) != 0)
				LayoutUtils.WritePaddingBinary(binWriter, Padding);
		    if ((flags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
		        binWriter.Write(_cachedLineHeight);
        }

		/// <summary>
		/// Must read in exactly the order QuickSave wrote. Every value that is not flagged is reset
		/// to its default, so a loaded control never keeps stale settings from before.
		/// </summary>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			uint flags = binReader.ReadUInt32();
			// A record flagged with text alone takes a short path: it reads the text, clears
			// angle, style and hyperlink, and returns without touching the other fields.
			if (flags == (uint)QuickSaveFlags.TEXT)
			{
				m_text = binReader.ReadString();
				m_angle = 0;
				Style = "";
                m_hyperLink = null;
				return;
			}
			if ((flags & (uint)QuickSaveFlags.TEXT) != 0)
				m_text = binReader.ReadString();
			else
				m_text = null;
			if ((flags & (uint)QuickSaveFlags.ANGLE) != 0)
				m_angle = binReader.ReadInt32();
			else
				m_angle = 0;
			if ((flags & (uint)QuickSaveFlags.CLASSNAME) != 0)
				ClassName = binReader.ReadString();
			else
				ClassName = "Normal";
			if ((flags & (uint)QuickSaveFlags.STYLE) != 0)
			{
				string tempStyle = binReader.ReadString();
				// The CSS text is assigned only when it differs from the current text.
				if (m_style.CSSText != tempStyle)
					m_style.CSSText = tempStyle;
			}
			else
			{
				Style = "";
			}
            if ((flags & (uint)QuickSaveFlags.HYPERLINK) != 0)
				m_hyperLink = binReader.ReadString();
			else
                m_hyperLink = null;
			if ((flags & (uint)QuickSaveFlags.CHARACTERSPACING) != 0)
				characterSpacing = binReader.ReadSingle();
			else
				characterSpacing = 0;
			if ((flags & (uint)QuickSaveFlags.MINCONDENSERATE) != 0)
            {
                minCondenseRate = binReader.ReadInt32();
            }
            else
            {
                minCondenseRate = MinCondenseRateDefault;
            }
			if ((flags & (uint)QuickSaveFlags.LINESPACING) != 0)
				lineSpacing = binReader.ReadSingle();
			else
				lineSpacing = 0;
			// Padding goes through its setter, so the loaded value is passed through the same
			// clamping as any other assignment.
			Padding = (flags & (uint)QuickSaveFlags.PADDING) != 0 ? LayoutUtils.ReadPadding(binReader) : PaddingEx.Empty;
		    if ((flags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
		        _cachedLineHeight = binReader.ReadSingle();
            else
                _cachedLineHeight = 0;
		}

		/// <summary>
		/// Gets or sets a value that determines the padding in the <see cref="Label"/>.
		/// </summary>
		[DescriptionKey("Desc_Label_Padding")]
		[Category("Layout")]
		[DefaultValue(typeof(PaddingEx), "0, 0, 0, 0")]
		[TypeConverter(typeof(PaddingEx.PaddingExConverter))]
		public PaddingEx Padding
		{
			get { return _padding; }
			set
			{
				// Equal values are skipped; any other value is passed through
				// PaddingHelper.ClampNegativePaddingToZero before it is stored.
				if (_padding != value)
				{
					_padding = PaddingHelper.ClampNegativePaddingToZero(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Label"/> text.
		/// </summary>
		[DescriptionKey("Desc_Label_Text")]
		[Category("Data")]
		[Localizable(true)]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

        /// <summary>
        /// Gets or sets a hyperlink for a label.
        /// </summary>
        [DescriptionKey("Desc_Label_HyperLink")]
        [Category("Data")]
        [Localizable(true)]
        public string HyperLink
        {
            get { return m_hyperLink; }
            set { m_hyperLink = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether a label can display as multiline text.
		/// </summary>
		[DescriptionKey("Desc_Label_MultiLine")]
		[Category("Behavior")]
        [DefaultValue(true)]
        public bool MultiLine
		{
			get { return m_multiLine; }
			set { m_multiLine = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating the text angle in degrees from  0 to 360.
		/// </summary>
		[DescriptionKey("Desc_Label_Angle")]
		[Category("Behavior")]
		[DefaultValue(0)]
		public int Angle
		{
			get { return m_angle; }
			set { m_angle = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="Label"/> class name from a style sheet.
		/// </summary>
		[Internal.DescriptionKey("Desc_Label_ClassName")]
		[Category("Appearance")]
		[DefaultValue("Normal")]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		public string ClassName
		{
			get
			{
				// While attached to the global style sheet the locally kept name is returned;
				// under any other sheet the style's own class name is reported.
				if (m_style.ParentStyleSheet == SectionReport.GlobalStyleSheet)
					return _className;
				return m_style.ClassName;
			}
			set
			{
				// Null is stored as "Normal", and the name is also pushed into the style when one
				// exists.
				_className = value ?? "Normal";
				if (m_style != null) m_style.ClassName = _className;
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void RefreshStyles()
        {
            // Assigning an empty name and then the original one makes the style receive a changed
            // class name, so it applies the class again.
            var className = ClassName;
            ClassName = string.Empty;
            ClassName = className;
        }

		/// <summary>
		/// Gets or sets the css text property of the <see cref="Label"/> .
		/// </summary>
		[Internal.DescriptionKey("Desc_Label_Style")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[Localizable(true)]
		[DefaultValue("")]
		public string Style
		{
			get
			{
				if (m_style != null)
					return m_style.CSSText;
				return string.Empty;
			}
			set
			{
				if (m_style != null)
				{
					// Changing CSS can change the font, so the line-height cache is reset;
					// TypeDescriptor.Refresh makes property views reload the values that come from
					// the style.
					m_style.CSSText = value;
					_cachedLineHeight = 0;
					TypeDescriptor.Refresh(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Label"/> foreground color.
		/// </summary>
		[DescriptionKey("Desc_Label_ForeColor")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get
			{
				// Falls back to black when no style exists, matching the declared default.
				return m_style?.ForeColor ?? Color.Black;
			}
			set
			{
				if (m_style == null)
					return;

				m_style.ForeColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Label"/> background color.
		/// </summary>
		[DescriptionKey("Desc_Label_BackColor")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Color), "Transparent")]
		public Color BackColor
		{
			get
			{
				return m_style?.BackColor ?? Color.Transparent;
			}
			set
			{
				if (m_style == null)
					return;

				m_style.BackColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the font of the <see cref="Label"/> .
		/// </summary>
		[DescriptionKey("Desc_Label_Font")]
		[Category("Appearance")]
		[Browsable(true)]
		[NotifyParentProperty(true)]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font Font
		{
			get
			{
				return m_style?.Font;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.Font = value;
				// A new font changes the line height, so the cache used by CanCut and CalcCut is
				// cleared.
				_cachedLineHeight = 0;
			}
		}

		/// <summary>
		/// Obsolete. Do not use this property, use WrapMode instead
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Obsolete("Do not use this property, use WrapMode instead")]
		public bool WordWrap
		{
			// Maps to WrapMode: true means WordWrap and false means NoWrap, so CharWrap reads back
			// as false.
			get { return WrapMode == WrapMode.WordWrap; }
			set { WrapMode = value ? WrapMode.WordWrap : WrapMode.NoWrap; }
		}

		/// <summary>
		/// Gets or sets a value indicating how text wrapping occurs.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(WrapMode.WordWrap)]
		[DescriptionKey("Desc_Label_WrapMode")]
		[Category("Appearance")]
		public WrapMode WrapMode
		{
			get
			{
				if (m_style != null)
				{
					// NoWrap and CharWrap map directly; any value outside the listed cases counts
					// as word wrap.
					switch (m_style.WrapMode)
					{
						case ddWrapModeTypes.NoWrap:
							return WrapMode.NoWrap;
						case ddWrapModeTypes.CharWrap:
							return WrapMode.CharWrap;
						case ddWrapModeTypes.Inherit:
							// Since WordWrap property is replaced by WrapMode, we need to check WhiteSpace
							// in case if Report is loaded from xml with WordWrap property
							if (m_style.WhiteSpace != ddWhiteSpaceTypes.NoWrap)
								return WrapMode.WordWrap;
							return WrapMode.NoWrap;
						default:
							return WrapMode.WordWrap;
					}
				}
				return WrapMode.WordWrap;
			}
			set
			{
				if (m_style != null)
				{
					// Both WhiteSpace and WrapMode are written so the getter reads the choice
					// back; e.g. NoWrap sets both to NoWrap, while WordWrap stores Inherit for
					// both.
					switch (value)
					{
						case WrapMode.NoWrap:
							m_style.WhiteSpace = ddWhiteSpaceTypes.NoWrap;
							m_style.WrapMode = ddWrapModeTypes.NoWrap;
							break;
						case WrapMode.CharWrap:
							m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
							m_style.WrapMode = ddWrapModeTypes.CharWrap;
							break;
						case WrapMode.WordWrap:
							m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
							m_style.WrapMode = ddWrapModeTypes.Inherit;
							break;
						default:
							m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
							m_style.WrapMode = ddWrapModeTypes.Inherit;
							break;
					}
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(VerticalTextAlignment.Top)]
		[DescriptionKey("Desc_Label_VerticalAlignment")]
		[Category("Appearance")]
		public VerticalTextAlignment VerticalAlignment
		{
			get
			{
				// The CSS vertical-align value is converted to the canvas enum, with Top used when
				// there is no style.
				if (m_style != null)
					return VAlignCSSToCanvas(m_style.VerticalAlign);
				return VerticalTextAlignment.Top;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.VerticalAlign = VAlignCanvasToCSS(value);
			}
		}

		/// <summary>
		/// Gets or sets the alignment of label text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(TextAlignment.Left)]
		[DescriptionKey("Desc_Label_Alignment")]
		[Category("Appearance")]
		public TextAlignment Alignment
		{
			get
			{
				// The CSS text-align value is converted to the canvas alignment, with Left used
				// when there is no style.
				if (m_style != null)
					return AlignCSSToCanvas(m_style.TextAlign);
				return TextAlignment.Left;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.TextAlign = AlignCanvasToCSS(value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(TextJustify.Auto)]
		[DescriptionKey("Desc_Label_Justify")]
		[Category("Appearance")]
		public TextJustify TextJustify
		{
			get
			{
				// The CSS justify setting is converted to the canvas value, with Auto used when
				// there is no style.
				if (m_style != null)
					return JustifyCSSToCanvas(m_style.TextJustify);
				return TextJustify.Auto;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.TextJustify = JustifyCanvasToCSS(value);
			}
		}

		[DescriptionKey("Desc_Label_RightToLeft")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool RightToLeft
		{
			get { return rightToLeft; }
			set { rightToLeft = value; }
		}

		/// <summary>
		/// Gets or sets a value determining whether to resize a trimmed label to fit it's content. 
		/// </summary>
		[DescriptionKey("Desc_Label_ShrinkToFit")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool ShrinkToFit
		{
			// Stored in the style as a tri-state value, where only True counts as enabled.
			get { return m_style.ShrinkToFit == ddShrinkToFitTypes.True; }
			set { m_style.ShrinkToFit = value ? ddShrinkToFitTypes.True : ddShrinkToFitTypes.False; }
		}

		/// <summary>
		/// Lowest allowed condense percentage; the setter throws for values below 10 or above 100.
		/// </summary>
		const int minAllowedScale = 10;
		private int minCondenseRate = MinCondenseRateDefault;

		/// <summary>
		/// Gets or sets the minimum horizontal compression ratio (10 to 100) to render the text.
		/// </summary>
		[DescriptionKey("Desc_MinCondenseRate")]
		[Category("Behavior")]
		[DefaultValue(MinCondenseRateDefault)]
		public int MinCondenseRate
		{
			get
			{
				return minCondenseRate;
			}
			set
			{
				if (value < minAllowedScale || value > MinCondenseRateDefault)
				{
					throw new Exception(Resources.MinCondenseRate_ValidationError);
				}
				minCondenseRate = value;
			}
		}
		
		/// <summary>
		/// After switching sheets the stored class name is applied again, so it resolves against
		/// the new sheet, and the cached line height is dropped.
		/// </summary>
		void IRenderableControl.SetStyleSheet(StyleSheet sheet)
		{
			m_style.SetStyleSheet(sheet);
			ClassName = _className;
            _cachedLineHeight = 0;
        }

		/// <summary>
		/// The type attribute is written before the base attributes, and false from the base stops
		/// the write. After that only non-default values are written, while padding is always
		/// handed to LayoutUtils.WritePaddingXml.
		/// </summary>
		protected override bool WriteXml(XmlElement controlNode)
		{
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.Label");
			if (!base.WriteXml(controlNode))
				return false;
			if (m_text != null)
				PlatformInfo.WriteStringAttr(controlNode, "Caption", m_text);
			if (m_hyperLink != null)
				PlatformInfo.WriteStringAttr(controlNode, "HyperLink", m_hyperLink);
			if (ClassName != "Normal")
				PlatformInfo.WriteStringAttr(controlNode, "ClassName", ClassName);
			string tempStyle = m_style.CSSText;
			if (tempStyle != null && tempStyle.Length > 0)
				PlatformInfo.WriteStringAttr(controlNode, "Style", tempStyle);
			if (!m_multiLine)
				PlatformInfo.WriteBoolAttr(controlNode, "Multiline", m_multiLine);
			if (m_angle != 0)
				PlatformInfo.WriteI4Attr(controlNode, "Angle", m_angle);
			if (rightToLeft)
				PlatformInfo.WriteBoolAttr(controlNode, "RightToLeft", rightToLeft);
			if (characterSpacing != 0)
				PlatformInfo.WriteSingleAttr(controlNode, "CharacterSpacing", characterSpacing);
            if (minCondenseRate != MinCondenseRateDefault)
            {
                PlatformInfo.WriteI4Attr(controlNode, "MinCondenseRate", minCondenseRate);
            }
            if (lineSpacing != 0)
				PlatformInfo.WriteSingleAttr(controlNode, "LineSpacing", lineSpacing);
			LayoutUtils.WritePaddingXml(controlNode, Padding);
			return true;
		}

		/// <summary>
		/// The change notification is raised even when the base read fails.
		/// </summary>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}
			// Text, hyperlink, multiline, angle and right-to-left are reset to their defaults
			// before their attributes are read.
			m_text = null;
			XmlAttributeReader.ReadString(controlNode, "Caption", ref m_text);
			m_hyperLink = null;
			XmlAttributeReader.ReadString(controlNode, "HyperLink", ref m_hyperLink);
			string tempClassName = null, tempStyle = null;
			XmlAttributeReader.ReadString(controlNode, "ClassName", ref tempClassName);
			XmlAttributeReader.ReadString(controlNode, "Style", ref tempStyle);
			ClassName = tempClassName;
			int tempBackStyle = 0;
			// The background stays transparent unless BackStyle is 1. In that case it is white, or
			// the RGB integer from BackColor when that attribute is present.
			BackColor = Color.Transparent;
			if (XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref tempBackStyle) && tempBackStyle == 1)
			{
				BackColor = Color.White;
				if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref tempBackStyle))
				{
					BackColor = PlatformInfo.RGBIntToColor(tempBackStyle);
				}
			}
			m_multiLine = true;
			XmlAttributeReader.ReadBool(controlNode, "Multiline", ref m_multiLine);
			m_angle = 0;
			XmlAttributeReader.ReadInt32(controlNode, "Angle", ref m_angle);
			rightToLeft = false;
			XmlAttributeReader.ReadBool(controlNode, "RightToLeft", ref rightToLeft);
			// CSS text is applied after the class name and the BackStyle-derived color.
			if (tempStyle != null)
				m_style.CSSText = tempStyle;
			// Character spacing, condense rate and line spacing are read straight into their
			// fields, without the range checks their property setters apply.
			XmlAttributeReader.ReadSingle(controlNode, "CharacterSpacing", ref characterSpacing);
			XmlAttributeReader.ReadInt32(controlNode, "MinCondenseRate", ref minCondenseRate);
            XmlAttributeReader.ReadSingle(controlNode, "LineSpacing", ref lineSpacing);
			Padding = LayoutUtils.ReadPadding(controlNode);
			RaiseOnComponentChanged();
			return true;
		}

		void ISupportInitialize.BeginInit()
		{
			initialized = false;
		}

		void ISupportInitialize.EndInit()
		{
			// The class name is pushed into the style on every EndInit, before the one-time steps.
			m_style.ClassName = _className;			
			if (!initialized)
			{
				initialized = true;

				// A foreground color equal to Color.FromArgb(0, 0, 0) is replaced with Color.Empty
				// once per initialization cycle.
				var startAroundColor = Color.FromArgb(0, 0, 0);
				if (ForeColor == startAroundColor)
				{
					ForeColor = Color.Empty;
				}

				// -1 means no deferred value. A pending one goes through the CharacterSpacing
				// setter again, now that the bounds are known, and the sentinel is then restored.
				if (tempCharacterSpacing != -1.0F)
				{
					CharacterSpacing = tempCharacterSpacing;
					tempCharacterSpacing = -1.0F;
				}
			}
		}
		/// <summary>
		/// Line-breaking rules apply when the style says True, or when it says Auto and wrapping is
		/// not CharWrap.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Kinsoku => m_style.Kinsoku == ddKinsokuTypes.True || m_style.Kinsoku == ddKinsokuTypes.Auto && WrapMode != WrapMode.CharWrap;

        private bool m_multiLine = true;
        private PaddingEx _padding = PaddingEx.Empty;
        /// <summary>
        /// -1 is the sentinel for "no deferred character spacing", which EndInit checks.
        /// </summary>
        private float tempCharacterSpacing = -1;
        private string _className = "Normal";
        private float characterSpacing;
        private float lineSpacing;
        private object m_value;
        private string m_text;
        private string m_hyperLink;
        /// <summary>
        /// Render divides by 10 and normalizes modulo 3600, so the stored angle is in tenths of a
        /// degree.
        /// </summary>
        private int m_angle = 0;
        private readonly ControlStyle m_style;
        private bool rightToLeft;

	}
}

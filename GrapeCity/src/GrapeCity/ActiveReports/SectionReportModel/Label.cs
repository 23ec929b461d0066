using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Internal;
using DocumentMath = System.Math;
using ColorConverter = GrapeCity.ActiveReports.Internal.ColorConverter;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Label placed in a <see cref="GrapeCity.ActiveReports.SectionReport">report's</see> Page, PageHeader, PageFooter,
	/// ReportHeader, GroupHeader, Detail, GroupFooter, or ReportFooter section.
	/// </summary>
	[DefaultSize(1, 0.2f)]
	[DefaultProperty("Text")]
	[ToolboxBitmap(typeof(Resources), "Resources.Label.bmp")]
	[ToolboxItem(false)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.TextEditDesignerWithStyle, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[LocalizedDescription("Desc_Label")]
	[LocalizedDisplayName("LabelDisplayName")]
	public sealed class Label : ARControl, IRenderableItem, ISupportInitialize
	{
		#region "constructor"
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Label()
		{
			m_style = new CssStyle();
			m_style.SetStyleSheet(SectionReport.GlobalStyleSheet);
			m_size = new SizeF(1, 0.2f);
		}
		#endregion

		#region "override"
		/// <summary>
		/// Indicates the control type.
		/// </summary>
		protected override ControlType ControlType
		{
			get { return ControlType.Label; }
		}

		/// <summary>
		/// Gets the control's bounds.
		/// </summary>
		/// <param name="pageOffset"></param>
		/// <param name="startPos"></param>
		/// <param name="endPos"></param>
		protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			var _rect = RectangleF.Empty;

			_rect.X = m_location.X + pageOffset.X;
			_rect.Y = m_location.Y + pageOffset.Y + startPos;
			_rect.Width = m_size.Width;
			_rect.Height = endPos - startPos;
			return _rect;
		}
		#endregion

		#region "private"
		/// <summary>
		/// Renders the control on the canvas.
		/// </summary>
		/// <param name="g">DrawCanvas object to draw the control upon.</param>
		/// <param name="pageOffset">The offset of the page that contains the control.</param>
		/// <param name="ctrlStartOffset">Specifies the bottom limit for the control.</param>
		/// <param name="ctrlEndOffset">Specifies the top limit for the control.</param>
		void IRenderableItem.Render(DrawCanvas g, PointF pageOffset, float ctrlStartOffset, float ctrlEndOffset)
		{
			// paint back color
			if (BackColor != Color.Transparent && BackColor != Color.Empty && m_size.Height != 0.0f)
			{
				g.BackColor = BackColor;
				g.FillRect(m_location.X + pageOffset.X, m_location.Y + pageOffset.Y + ctrlStartOffset,
					m_size.Width, ctrlEndOffset - ctrlStartOffset);
			}

			if (m_text == null)
				m_text = string.Empty;
			g.ForeColor = ForeColor;
			var tlParams = new TextLayoutParams
			{
				HorizontalAlignment = Alignment,
				TextJustify = TextJustify,
				MultiLine = MultiLine,
				WrapMode = WrapMode,
				EnableKinsoku = Kinsoku,
				IsRtl = rightToLeft,
				VerticalAlignment = VerticalAlignment,
				CharacterSpacing = characterSpacing / 72.0f,
				LineSpacing = this.lineSpacing / 72.0f
			};

			// Normalizes the angle, given in tenths of a degree, into 0..3599 so negative or
			// over-full turns work. For example, -900 becomes 2700 and 3900 becomes 300.
			int angle = (m_angle % 3600 + 3600) % 3600;
			// Rotation and vertical text are applied only when no horizontal condensing is
			// requested. A condensed label always draws unrotated and horizontal.
			if (MinCondenseRate == MinCondenseRateDefault)
			{
				// The canvas angle is negated while the layout angle is not, so the two use
				// opposite sign conventions for the same rotation.
				g.TextAngle = -angle;
				// Layout takes whole degrees. For example, 2700 tenths becomes 270 and 455 becomes
				// 45, because integer division drops the remainder.
				tlParams.TextAngle = angle / 10;
				g.VerticalText = VerticalText;
				tlParams.IsVertical = VerticalText;
			}

			var drawRect = new RectangleF(pageOffset.X + m_location.X, pageOffset.Y + m_location.Y, m_size.Width, m_size.Height);
			// The inset fields are in points and the rectangle is in inches, hence the division by
			// 72. For example, 9 points shrinks each side by 0.125 inch.
			drawRect.Inflate(-(xMultiplier / 72.0f), -(yMultiplier / 72.0f));

			float scaleX = 1.0f;
			var editorFont = Font;
			var orig = g.TextRenderHint;
			var text = NormalizeLineFeeds(Text);

			TextLayoutResult result;
			// Shrink-to-fit runs only for plain horizontal, unrotated, uncondensed text. Every
			// other case falls through to the condense path below.
			if (ShrinkToFit && !VerticalText && angle == 0 && MinCondenseRate == MinCondenseRateDefault)
			{
				tlParams.Padding = Padding;
				// Autoshrink is OR-ed into the hint, so the original hint must be restored on
				// every exit path where this branch ran.
				g.TextRenderHint |= TextRenderHint.Autoshrink;
				float delta;
				result = TextLayout.LayoutShrinkToFit(text, Font, drawRect.Width, drawRect.Height, tlParams, out delta);
				// A new font is built only when layout chose a different size, so an unshrunk
				// label keeps its own font instance.
				if (delta != editorFont.Size)
					editorFont = new Font(editorFont.Name, delta, editorFont.Style, editorFont.Unit, editorFont.GdiCharSet, editorFont.GdiVerticalFont);
			}
			else
			{
				// Padding is in points, so it is converted to inches before it is removed from the
				// width that condensing must fit.
				scaleX = LayoutHelper2.CalcScaleX(TextLayout, text,
					Font, drawRect.Width - Padding.Horizontal / 72f, tlParams, MinCondenseRate);
				float layoutWidth = drawRect.Width;
				// At 90 or 270 degrees the text runs along the control's height, so the height
				// becomes the layout width and the padding is left unscaled.
				if (angle != 900 && angle != 2700)
				{
					// Horizontal padding is divided by the scale so that it returns to its set
					// size after the canvas compresses horizontally. For example, at scaleX 0.8 a
					// left padding of 8 is laid out as 10. The cast truncates the result.
					tlParams.Padding = new PaddingEx((int) (Padding.Left / scaleX), Padding.Top, (int) (Padding.Right / scaleX), Padding.Bottom);
					// The text is laid out in a wider, unscaled space and is then squeezed by
					// scaleX when drawn. For example, 2 inches at 0.8 gives a layout width of 2.5.
					layoutWidth /= scaleX;
				}
				else
				{
					tlParams.Padding = Padding;
					layoutWidth = drawRect.Height;
				}

				result = TextLayout.Layout(text, Font, layoutWidth, tlParams);
			}

			g.Font = editorFont;
			var strs = result.Strings;
			// With no laid-out strings nothing is drawn, but the angle, vertical text and render
			// hint changed above must still be put back before returning.
			if (strs == null)
			{
				g.VerticalText = false;
				g.TextAngle = 0;
				if (ShrinkToFit && !VerticalText && angle == 0 && MinCondenseRate == MinCondenseRateDefault)
					g.TextRenderHint = orig;
				return;
			}
			// A single justified line is drawn left-aligned, because stretching it would only
			// spread one line. DistributeAllLines keeps justification even for a single line.
			if (strs.Length == 1 && Alignment == TextAlignment.Justify && TextJustify != TextJustify.DistributeAllLines)
				g.TextAlignment = TextAlignment.Left;
			else
			{
				g.TextAlignment = Alignment;
				if (Alignment == TextAlignment.Justify)
					g.TextJustify = TextJustify;
			}

			string[] logicalLines = null;
			// Justified drawing takes the logical strings as the text and the wrapped layout lines
			// separately. It falls back to the wrapped lines when no logical strings were
			// produced.
			if (g.TextAlignment == TextAlignment.Justify)
			{
				logicalLines = strs;
				strs = result.LogicalStrings ?? result.Strings;
			}

			g.VerticalTextAlignment = VerticalAlignment;
			g.RightToLeft = rightToLeft;
			g.WrapMode = WrapMode;

			// The canvas is shared between controls. Its spacing, scale and padding are captured
			// here, set only where they differ, and restored after drawing in the same way.
			float charSpacing = g.CharacterSpacing;
			float lineSpacing = g.LineSpacing;
			float scaleXPrev = g.ScaleX;
			float charSpCs = CharacterSpacing / 72.0f;
			float lineSpCs = LineSpacing / 72.0f;
			PaddingEx paddingPrev = g.Padding;
			if (charSpacing != charSpCs)
				g.CharacterSpacing = charSpCs;
			if (lineSpacing != lineSpCs)
				g.LineSpacing = lineSpCs;
			if (scaleXPrev != scaleX)
				g.ScaleX = scaleX;
			if (paddingPrev != Padding)
				g.Padding = Padding;

			if (!string.IsNullOrEmpty(m_hyperLink))
				g.DrawTextFallback(strs, drawRect.Left, drawRect.Top, drawRect.Width, drawRect.Height, m_hyperLink, logicalLines);
			else
				g.DrawTextFallback(strs, drawRect.Left, drawRect.Top, drawRect.Width, drawRect.Height, logicalLines);
			// Each setting is restored only if it was changed above, so the canvas leaves this
			// method as it entered.
			if (charSpacing != g.CharacterSpacing)
				g.CharacterSpacing = charSpacing;
			if (scaleXPrev != scaleX)
				g.ScaleX = scaleXPrev;
			if (lineSpacing != g.LineSpacing)
				g.LineSpacing = lineSpacing;
			if (paddingPrev != Padding)
				g.Padding = paddingPrev;
			// Vertical text and angle are always reset, because later controls would otherwise
			// inherit this label's rotation.
			g.VerticalText = false;
			g.TextAngle = 0;
			if (ShrinkToFit && !VerticalText && angle == 0 && MinCondenseRate == MinCondenseRateDefault)
				g.TextRenderHint = orig;
		}

		/// <summary>
		/// Specifies if the point at which the control is to be broken into the top and the bottom halves
		/// does not break any text line.
		/// </summary>
		bool IRenderableItem.CanCut(float cutPoint)
		{
			// A cut below the control's height never splits a line of this label.
			if (cutPoint > Height)
				return true;

			float lineHeight = this.CalcLineHeight(Font, LineSpacing);

			// The first line starts below the top inset and the top padding, both in points and
			// converted here to inches.
			float top = (yMultiplier + Padding.Top) / 72.0f;

			// Counts the whole lines above the cut. For example, with top 0.1, line height 0.2 and
			// a cut at 0.5, the count is 2 and the boundary is 0.5, so the cut is allowed. A cut
			// at 0.45 is refused.
			int lastLineCount = (int)((cutPoint - top) / lineHeight);
			float prevCutPoint;
			// Inside the first line the only allowed boundary is 0, so any positive cut there is
			// refused.
			if (lastLineCount == 0)
				prevCutPoint = 0;
			else
				prevCutPoint = lastLineCount * lineHeight + top;

			// The tolerance absorbs float error from the multiplication, so that exact line
			// boundaries still compare equal.
			if (DocumentMath.Abs(prevCutPoint - cutPoint) < 0.00001)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Moves the cut up to the last whole-line boundary at or above it. A cut within the first
		/// line moves to 0, so that line goes entirely to the next part. It always reports success.
		/// </summary>
		bool IRenderableItem.CalcCut(ref float cutPoint)
		{
			float lineHeight = this.CalcLineHeight(Font, LineSpacing);

			float top = (yMultiplier + Padding.Top) / 72.0f;

			int lastLineCount = (int)((cutPoint - top) / lineHeight);
			if (lastLineCount == 0)
				cutPoint = 0;
			else
				cutPoint = lastLineCount * lineHeight + top;

			return true;
		}

		/// <summary>
		/// Zero means not yet computed. Any change to font, line spacing or style sheet must reset
		/// this cache to zero.
		/// </summary>
		private float _cachedLineHeight;

		/// <summary>
		/// Returns the cached height and ignores the arguments once a value is cached, so callers
		/// rely on the resets done by the setters.
		/// </summary>
		private float CalcLineHeight(Font a, float b)
		{
			if (_cachedLineHeight != 0)
				return _cachedLineHeight;
			return _cachedLineHeight = base.CalcLineHeight(a, b);
		}

		#endregion

		#region "props"
		/// <summary>
		/// Gets or sets the space between the text characters in points.
		/// </summary>
		/// <value>A float value that specifies the space between the characters.</value>
		[DefaultValue(0.0f)]
		[LocalizedDescription("Desc_Label_CharacterSpacing")]
		[Category("Appearance")]
		public float CharacterSpacing
		{
			get { return characterSpacing; }
			set
			{
				// Spacing above the control width in points is held in tempCharacterSpacing and
				// applied again in EndInit, when the bounds may allow it. Negative values are
				// dropped silently.
				float boundsWidth = Bounds.Width * 72f;
				if (value >= 0f && value <= boundsWidth)
					characterSpacing = value;
				else if (value >= 0)
					tempCharacterSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the space between the lines in points.
		/// </summary>
		/// <value>A float value that specifies the space between the lines.</value>
		[DefaultValue(0.0f)]
		[LocalizedDescription("Desc_Label_LineSpacing")]
		[Category("Appearance")]
		public float LineSpacing
		{
			get { return lineSpacing; }
			set
			{
				// Values outside 0..height in points are ignored silently, and the previous
				// spacing stays in effect.
				var maxLineSpacing = Bounds.Height * 72f;
				if (value >= 0f && value <= maxLineSpacing)
				{
					lineSpacing = value;
					// Line spacing feeds the line height, so the cache is cleared.
					_cachedLineHeight = 0;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text associated with the <see cref="T:GrapeCity.ActiveReports.SectionReportModel.Label" />.
		/// </summary>
		/// <value>A string value that indicates the associated text.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_Label_Value")]
		[Category("Data")]
		public object Value
		{
			get { return m_value; }
			set
			{
				m_value = value;

				// Text follows Value through ToString. A null Value clears the text.
				if (value == null)
					Text = null;
				else
					Text = value.ToString();
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating if vertical text layout should be used.
		/// </summary>
		/// <value>A <see cref="bool" /> indicating if vertical text layout should be used.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_Label_VerticalText")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool VerticalText
		{
			get { return m_style.DdVerticalFont == MivoVia.ddVerticalFontStyles.True; }
			set { m_style.DdVerticalFont = value ? MivoVia.ddVerticalFontStyles.True : MivoVia.ddVerticalFontStyles.False; }
		}

		/// <summary>
		/// Sets the default bound data value.
		/// </summary>
		/// <param name="value">The default bound value.</param>
		void IRenderableItem.SetDefaultBoundValue(object value)
		{
			m_value = value;

			// DBNull is treated like null, and the stored value is cleared as well.
			if (value == null || value is DBNull)
			{
				Text = null;
				m_value = null;
			}
			else
				Text = value.ToString();
		}

		/// <summary>
		/// Performs an optimized save to disk
		/// </summary>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);

			// Each flag is a distinct bit, so the additions act as a bitwise OR. Optional fields
			// follow the flags in a fixed order that QuickLoad must read in exactly the same
			// sequence.
			uint flags = 0;

			//Setup flags
			if (m_text != null)
			{
				// Null and empty text are both omitted, so either one loads back as null.
				if(m_text.Length != 0)
					flags += (uint)QuickSaveFlags.TEXT;
			}
			if (m_angle != 0)
				flags += (uint)QuickSaveFlags.ANGLE;
			if (m_hyperLink != null && m_hyperLink.Length != 0)
				flags += (uint)QuickSaveFlags.HYPERLINK;

			string className = ClassName;
			string css = m_style.CSSText;

			// The default class name "Normal" is not written. QuickLoad restores it when the flag
			// is absent.
			if (className != null && className != "Normal" && className.Length != 0)
				flags += (uint)QuickSaveFlags.CLASSNAME;
			if (css.Length != 0)
				flags += (uint)QuickSaveFlags.STYLE;
			if (CharacterSpacing != 0f)
				flags += (uint)QuickSaveFlags.CHARACTERSPACING;
			if (MinCondenseRate != MinCondenseRateDefault)
				flags += (uint)QuickSaveFlags.MINCONDENSERATE;
			if (LineSpacing != 0f)
				flags += (uint)QuickSaveFlags.LINESPACING;
			if (Padding != PaddingEx.Empty)
				flags += (uint)QuickSaveFlags.PADDING;
			// The computed line height is saved too, so a loaded label can skip recomputing it
			// until a setter clears it.
			if (_cachedLineHeight != 0)
				flags += (uint)QuickSaveFlags.LINEHEIGHT;

			binWriter.Write(flags);

			if ((flags & (uint)QuickSaveFlags.TEXT) != 0)
				binWriter.Write(m_text);
			if ((flags & (uint)QuickSaveFlags.ANGLE) != 0)
				binWriter.Write(m_angle);
			if ((flags & (uint)QuickSaveFlags.CLASSNAME) != 0)
				binWriter.Write(className);
			if ((flags & (uint)QuickSaveFlags.STYLE) != 0)
				binWriter.Write(css);
			if ((flags & (uint)QuickSaveFlags.HYPERLINK) != 0)
				binWriter.Write(m_hyperLink);
			if ((flags & (uint)QuickSaveFlags.CHARACTERSPACING) != 0)
				binWriter.Write(characterSpacing);
			if ((flags & (uint)QuickSaveFlags.MINCONDENSERATE) != 0)
				binWriter.Write(minCondenseRate);
			if ((flags & (uint)QuickSaveFlags.LINESPACING) != 0)
				binWriter.Write(lineSpacing);
			if ((flags & (uint)QuickSaveFlags.PADDING) != 0)
				LayoutHelper2.WritePaddingBinary(binWriter, Padding);
			if ((flags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
				binWriter.Write(_cachedLineHeight);
		}

		/// <summary>
		/// Performs an optimized read from disk
		/// </summary>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);

			//Read flags
			var flags = binReader.ReadUInt32();

			//Special case last field added of the previous version
			if (flags == (uint)QuickSaveFlags.TEXT)
			{
				m_text = binReader.ReadString();
				m_angle = 0;
				Style = "";
				m_hyperLink = null;
			}
			else
			{
				// Each absent flag resets its field to the default, so a reused instance keeps
				// nothing from an earlier load.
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
					var css = binReader.ReadString();
					// The style text is assigned only when it differs from the current value, so
					// an unchanged style is not reparsed.
					if (m_style.CSSText != css)
						m_style.CSSText = css;
				}
				else
				{
					Style = "";
				}

				if ((flags & (uint)QuickSaveFlags.HYPERLINK) != 0)
					m_hyperLink = binReader.ReadString();
				else
					m_hyperLink = null;

				if ((flags & (uint) QuickSaveFlags.CHARACTERSPACING) != 0)
					characterSpacing = binReader.ReadSingle();
				else
					characterSpacing = 0;

				// The stored rate is assigned to the field directly and skips the 10..100 check in
				// the property setter.
				if ((flags & (uint)QuickSaveFlags.MINCONDENSERATE) != 0)
					minCondenseRate = binReader.ReadInt32();
				else
					minCondenseRate = MinCondenseRateDefault;
				
				if ((flags & (uint)QuickSaveFlags.LINESPACING) != 0)
					lineSpacing = binReader.ReadSingle();
				else
					lineSpacing = 0;

				Padding = (flags & (uint)QuickSaveFlags.PADDING) != 0 ? LayoutHelper2.ReadPadding(binReader) : PaddingEx.Empty;

				if ((flags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
					_cachedLineHeight = binReader.ReadSingle();
				else
					_cachedLineHeight = 0;
			}
		}

		/// <summary>
		/// When set to <see langword="true"/>, the <see cref="Text"/> value attribute wraps to multiple lines.
		/// </summary>
		[LocalizedDescription("Desc_Label_MultiLine")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool MultiLine
		{
			get { return m_multiLine; }
			set
			{
				m_multiLine = value;
			}
		}

		/// <summary>
		/// Indentation amount for first line and wrapped lines.
		/// </summary>
		[LocalizedDescription("Desc_Label_Padding")]
		[Category("Layout")]
		[DefaultValue(typeof(PaddingEx), "0, 0, 0, 0")]
		[TypeConverter(typeof(PaddingEx.PaddingExConverter))]
		public PaddingEx Padding
		{
			get { return _padding; }
			set
			{
				if (_padding != value)
				{
					_padding = PaddingHelpers.ClampNegativePaddingToZero(value);
				}
			}
		}

		/// <summary>
		/// The text to be displayed by the label.
		/// </summary>
		[LocalizedDescription("Desc_Label_Text")]
		[Category("Data")]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
				"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Localizable(true)]
		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>
		/// The URI hyperlink to jump to. <see cref="Text"/> property is still used as caption. Can be empty.
		/// </summary>
		[LocalizedDescription("Desc_Label_HyperLink")]
		[Category("Data")]
		[Localizable(true)]
		public string HyperLink
		{
			get { return m_hyperLink; }
			set { m_hyperLink = value; }
		}

		/// <summary>
		/// Gets or sets the text angle in tenths of a degree.
		/// </summary>
		[LocalizedDescription("Desc_Label_Angle")]
		[Category("Behavior")]
		[DefaultValue(0)]
		public int Angle
		{
			get { return m_angle; }
			set { m_angle = value; }
		}

		/// <summary>
		/// Specifies the report's style class name.
		/// </summary>
		[Category("Appearance")]
		[LocalizedDescription("Desc_Label_ClassName")]
		[DefaultValue("Normal")]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[Localizable(true)]
		public string ClassName
		{
			get
			{
				return m_style.ClassName;
			}
			set
			{
				// The class name is also kept in its own field, so that SetStyleSheet and EndInit
				// can apply it again after the style is rebuilt. Null becomes "Normal".
				_className = value ?? "Normal";
				if (m_style != null)
				{
					m_style.ClassName = _className;
				}
			}
		}
		
		/// <inheritdoc />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RefreshStyles()
		{
			// Refresh styles by setting ClassName to String.Empty and back to previous value
			// because style refreshing is bound to style name change.
			var name = ClassName;
			ClassName = string.Empty;
			ClassName = name;
		}

		/// <summary>
		/// Specifies the report's style.
		/// </summary>
		[Category("Appearance")]
		[LocalizedDescription("Desc_Label_Style")]
		[RefreshProperties(RefreshProperties.All)]
		[NotifyParentProperty(true)]
		[Localizable(true)]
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
					m_style.CSSText = value;
					_cachedLineHeight = 0;
					// Style text can change many derived properties, so the property grid is told
					// to reread them all.
					TypeDescriptor.Refresh(this);
				}
			}
		}

		/// <summary>
		/// Label foreground color.
		/// </summary>
		[LocalizedDescription("Desc_Label_ForeColor")]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
				"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverter(typeof(ColorConverter))]
		public Color ForeColor
		{
			get
			{
				if (m_style != null)
					return m_style.ForeColor;
				return Color.Black;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.ForeColor = value;
			}
		}

		/// <summary>
		/// Label background color.
		/// </summary>
		[LocalizedDescription("Desc_Label_BackColor")]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Transparent")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
				"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverter(typeof(TransparentColorConverter))]
		public Color BackColor
		{
			get
			{
				if (m_style != null)
					return m_style.BackColor;
				return Color.Transparent;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.BackColor = value;
			}
		}

		/// <summary>
		/// The font type of the text in the <see cref="GrapeCity.ActiveReports.SectionReportModel.Label" />.
		/// </summary>
		[LocalizedDescription("Desc_Label_Font")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
				"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[NotifyParentProperty(true)]
		[Browsable(true)]
		public Font Font
		{
			get
			{
				if (m_style != null)
					return m_style.Font;
				return null;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.Font = value;
				_cachedLineHeight = 0;
			}
		}

		/// <summary>
		/// Indicates whether the labels text wraps within its boundaries.
		/// </summary>
		[Obsolete("Do not use this property, use WrapMode instead")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool WordWrap
		{
			get { return WrapMode == WrapMode.WordWrap; }
			set { WrapMode = value ? WrapMode.WordWrap : WrapMode.NoWrap; }
		}

		/// <summary>
		/// Specifies the wrap mode for characters and words in the label.
		/// </summary>
		[LocalizedDescription("Desc_Label_WrapMode")]
		[Category("Appearance")]
		[DefaultValue(WrapMode.WordWrap)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WrapMode WrapMode
		{
			get
			{
				if (m_style != null)
				{
					switch (m_style.WrapMode)
					{
						case MivoVia.ddWrapModeTypes.NoWrap:
							return WrapMode.NoWrap;
						case MivoVia.ddWrapModeTypes.CharWrap:
							return WrapMode.CharWrap;
						case MivoVia.ddWrapModeTypes.Inherit:
							// Inherit mode falls back to the white-space setting, and NoWrap there
							// means no wrapping.
							if (m_style.WhiteSpace != MivoVia.ddWhiteSpaceTypes.NoWrap)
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
					// Each mode sets both the white-space and wrap fields, so that the getter
					// above maps it back to the same mode.
					switch (value)
					{
						case WrapMode.NoWrap:
							m_style.WhiteSpace = MivoVia.ddWhiteSpaceTypes.NoWrap;
							m_style.WrapMode = MivoVia.ddWrapModeTypes.NoWrap;
							break;
						case WrapMode.CharWrap:
							m_style.WhiteSpace = MivoVia.ddWhiteSpaceTypes.Inherit;
							m_style.WrapMode = MivoVia.ddWrapModeTypes.CharWrap;
							break;
						case WrapMode.WordWrap:
							m_style.WhiteSpace = MivoVia.ddWhiteSpaceTypes.Inherit;
							m_style.WrapMode = MivoVia.ddWrapModeTypes.Inherit;
							break;
						default:
							m_style.WhiteSpace = MivoVia.ddWhiteSpaceTypes.Inherit;
							m_style.WrapMode = MivoVia.ddWrapModeTypes.Inherit;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Specifies the vertical text alignment of the <see cref="Label" />.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_Label_VerticalAlignment")]
		[Category("Appearance")]
		[DefaultValue(VerticalTextAlignment.Top)]
		public VerticalTextAlignment VerticalAlignment
		{
			get
			{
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
		/// Specifies the horizontal text alignment of the <see cref="Label" />.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_Label_Alignment")]
		[Category("Appearance")]
		[DefaultValue(TextAlignment.Left)]
		public TextAlignment Alignment
		{
			get
			{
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

		/// <summary>
		/// Specifies the text justification mode.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_Label_Justify")]
		[Category("Appearance")]
		[DefaultValue(TextJustify.Auto)]
		public TextJustify TextJustify
		{
			get
			{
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

		/// <summary>
		/// Gets or sets a value indicating whether the control is displayed from right to left.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_Label_RightToLeft")]
		[Category("Behavior")]
		public bool RightToLeft
		{
			get { return rightToLeft; }
			set { rightToLeft = value; }
		}

		/// <summary>
		/// Gets or sets a value that determines whether the text of the <see cref="Label"/> should shrink to fit size of the control.
		/// </summary>
		/// <value>Set this property to <see langword="true"/> to shrink the text of the <see cref="Label"/>.
		/// This property value is set to <see langword="false"/> by default.</value>
		[LocalizedDescription("Desc_Label_ShrinkToFit")]
		[Category("Behavior")]
		[DefaultValue(ShrinkToFitDefault)]
		public bool ShrinkToFit
		{
			get { return m_style.ShrinkToFit == MivoVia.ddShrinkToFitTypes.True; }
			set { m_style.ShrinkToFit = value ? MivoVia.ddShrinkToFitTypes.True : MivoVia.ddShrinkToFitTypes.None; }
		}

		/// <summary>
		/// Gets or sets the minimum percentage that the font will be changed horizontally
		/// (i.e. the width of the font). Default value is 100 (which means no condencing).
		/// </summary>
		[LocalizedDescription("Desc_MinCondenseRate")]
		[Category("Behavior")]
		[DefaultValue(MinCondenseRateDefault)]
		public int MinCondenseRate
		{
			get { return minCondenseRate; }
			set
			{
				// Accepts 10..100 percent. 100 means no condensing, and anything else throws.
				if (value < 10 || value > MinCondenseRateDefault)
					throw new Exception(Resources.MinCondenseRate_ValidationError);
				minCondenseRate = value;
			}
		}

		/// <summary>
		/// Sets the <see cref="MivoVia.StyleSheet"/> to the <see cref="IRenderableItem"/> object.
		/// </summary>
		/// <param name="styleSheet">The <see cref="MivoVia.StyleSheet"/> object.</param>
		void IRenderableItem.SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
			m_style.SetStyleSheet(styleSheet);
			// Reapplying the class name after the sheet changes lets class-based styles resolve
			// against the new sheet.
			ClassName = _className;
			// A new sheet can change the font, so the cached line height is dropped.
			_cachedLineHeight = 0;
		}
		#endregion

		#region "xml"
		/// <summary>
		/// Writes the XML element.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement" /> object into which the element is written.</param>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before the base data, so it is present even when the
			// base write fails.
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.Label");

			if (!base.WriteXml(controlNode))
				return false;

			if (m_text != null)
				ReportUtilities.WriteStringAttr(controlNode, "Caption", m_text);

			if (m_hyperLink != null)
				ReportUtilities.WriteStringAttr(controlNode, "HyperLink", m_hyperLink);
			if (ClassName != "Normal")
				ReportUtilities.WriteStringAttr(controlNode, "ClassName", ClassName);

			var css = m_style.CSSText;
			if (css != null && css.Length != 0)
				ReportUtilities.WriteStringAttr(controlNode, "Style", css);

			// Only the non-default values are written. The reader supplies the defaults for
			// anything missing.
			if (!m_multiLine)
				ReportUtilities.WriteBoolAttr(controlNode, "Multiline", m_multiLine);

			if (m_angle != 0)
				ReportUtilities.WriteI4Attr(controlNode, "Angle", m_angle);

			if (rightToLeft)
				ReportUtilities.WriteBoolAttr(controlNode, "RightToLeft", rightToLeft);

			if (characterSpacing != 0f)
				ReportUtilities.WriteSingleAttr(controlNode, "CharacterSpacing", characterSpacing);

			if (minCondenseRate != MinCondenseRateDefault)
				ReportUtilities.WriteI4Attr(controlNode, "MinCondenseRate", minCondenseRate);

			if (lineSpacing != 0f)
				ReportUtilities.WriteSingleAttr(controlNode, "LineSpacing", lineSpacing);

			LayoutHelper2.WritePaddingXml(controlNode, Padding);
			return true;
		}

		/// <summary>
		/// Reads the XML element.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlNode" /> object from which the element is read.</param>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			m_text = null;
			PropertyNames2.ReadString(controlNode, "Caption", ref m_text);
			m_hyperLink = null;
			PropertyNames2.ReadString(controlNode, "HyperLink", ref m_hyperLink);
			string className = null;
			PropertyNames2.ReadString(controlNode, "ClassName", ref className);
			string css = null;
			PropertyNames2.ReadString(controlNode, "Style", ref css);
			// The class name is set before the style text is applied below, so explicit style
			// values override the class.
			ClassName = className;
			int nValue = 0;
			// BackColor stays transparent unless BackStyle is 1. In that case it is white unless a
			// BackColor attribute is also present.
			BackColor = Color.Transparent;
			if (PropertyNames2.ReadInt32(controlNode, "BackStyle", ref nValue))
			{
				if (nValue == 1)
				{
					BackColor = Color.White;
					if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref nValue))
					{
						BackColor = ReportUtilities.RGBIntToColor(nValue);
					}
				}
			}
			m_multiLine = true;
			PropertyNames2.ReadBool(controlNode, "Multiline", ref m_multiLine);
			m_angle = 0;
			PropertyNames2.ReadInt32(controlNode, "Angle", ref m_angle);
			rightToLeft = false;
			PropertyNames2.ReadBool(controlNode, "RightToLeft", ref rightToLeft);
			if (css != null)
			{
				m_style.CSSText = css;
			}
			// These reads leave the current value in place when the attribute is missing, unlike
			// the fields reset above. The condense rate read here is also not range-checked.
			PropertyNames2.ReadSingle(controlNode, "CharacterSpacing", ref characterSpacing);
			PropertyNames2.ReadInt32(controlNode, "MinCondenseRate", ref minCondenseRate);
			PropertyNames2.ReadSingle(controlNode, "LineSpacing", ref lineSpacing);
			// Padding goes through its setter, so negative sides are clamped to zero.
			Padding = LayoutHelper2.ReadPadding(controlNode);

			RaiseOnComponentChanged();
			return true;
		}

		#endregion

		#region "ISupportInitialize"
		void ISupportInitialize.BeginInit()
		{
			initialized = false;
		}

		void ISupportInitialize.EndInit()
		{
			// The class name is reapplied on every EndInit, while the remaining steps run only
			// once per BeginInit.
			m_style.ClassName = _className;

			if (initialized)
				return;
			initialized = true;
			var defaultForeColor = Color.FromArgb(0, 0, 0);
			if (ForeColor == defaultForeColor)
			{
				// Dual behavior: as a Color property a default value is black; but black foreColor is changed to
				// the full black color both by the user and the report writer, so whe should treat black as empty
				ForeColor = Color.Empty;
			}
			// -1 marks no pending value. Spacing rejected earlier as too wide is retried now
			// through the setter, and is dropped silently if it is still too wide.
			if (tempCharacterSpacing != -1)
			{
				CharacterSpacing = tempCharacterSpacing;
				tempCharacterSpacing = -1;
			}

		}
		#endregion

		#region "internal properties"
		/// <summary>
		/// Gets the value indicating if auto Kinsoku should be used
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Kinsoku
		{
			get
			{
				if (m_style.Kinsoku != MivoVia.ddKinsokuTypes.Auto)
					return m_style.Kinsoku == MivoVia.ddKinsokuTypes.True;
				// In Auto mode, Kinsoku line-breaking rules are used for every wrap mode except
				// character wrap.
				return WrapMode != WrapMode.CharWrap;
			}
		}
		#endregion

        private bool initialized = false;
		private const bool ShrinkToFitDefault = false;
		private const int MinCondenseRateDefault = 100;
		private string _className = "Normal";
		private float tempCharacterSpacing = -1;
		private float characterSpacing;
		private float lineSpacing;
		private object m_value;
		private string m_text;
		private string m_hyperLink;
		private PaddingEx _padding = PaddingEx.Empty;
		private bool m_multiLine = true;
		private int m_angle;
		private int minCondenseRate = MinCondenseRateDefault;
		private readonly CssStyle m_style;
		private bool rightToLeft;

		/// <summary>
		/// The bit values are part of the saved binary format and must not be renumbered. MULTILINE
		/// is never written by QuickSave.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			TEXT = 0x1,
			ANGLE = 0x2,
			CLASSNAME = 0x4,
			HYPERLINK = 0x8,
			MULTILINE = 0x10,
			STYLE = 0x20,
			CHARACTERSPACING = 0x40,
			LINESPACING = 0x80,
			PADDING = 0x100,
			MINCONDENSERATE = 0x200,
			LINEHEIGHT = 0x400,
		}
	}
}

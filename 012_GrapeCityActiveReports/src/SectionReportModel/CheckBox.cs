/*
 * A report check box control that keeps its caption, checked state, alignment and padding in
 * fields, while colors, font, wrap mode and class name live in a ControlStyle. That style starts
 * on the global style sheet and is moved to a report sheet through SetStyleSheet. Render fills the
 * background slice for the current page and places a fixed-size box and a caption area through
 * CalcContentAlignment. It then draws a two-stroke check mark when checked, and lays out and draws
 * the caption. WriteXml/ReadXml and QuickSave/QuickLoad persist the state, writing only
 * non-default values and restoring defaults for absent ones.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using MivoVia;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	[DefaultSize(1f, 0.2f)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportCheckBoxDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[ToolboxBitmap(typeof(CheckBox), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CheckBox.bmp")]
	[DefaultProperty("Text")]
	[ToolboxItem(false)]
	[DisplayNameKey("CheckBoxDisplayName")]
	[DescriptionKey("Desc_CheckBox")]
	public sealed class CheckBox : ARControl, IRenderableControl, ISupportInitialize
	{
		/// <summary>
		/// Cleared by BeginInit and set by the first EndInit after it, so the fore color adjustment
		/// in EndInit runs once per BeginInit/EndInit pair.
		/// </summary>
		private bool initialized;

		private ContentAlignment m_checkAlign;

		private string m_text;

		private bool m_bChecked;

		private readonly ControlStyle m_style;

		/// <summary>
		/// Side of the square box, in the same units as m_size (a new control is 1 by 0.2); Render
		/// draws neither box nor caption when the control is smaller than this in either dimension.
		/// </summary>
		private const float CHECKBOX_SIZE = 0.125f;

		/// <summary>
		/// Locally kept class name: ClassName returns it while the style is still on the global
		/// sheet, and it is pushed to m_style again after SetStyleSheet and in EndInit.
		/// </summary>
		private string _className = "Normal";

		private PaddingEx _padding = PaddingEx.Empty;

		/// <summary>
		/// Gets or sets the padding.
		/// </summary>
		/// <value>The <see cref="T:GrapeCity.ActiveReports.PaddingEx" /> quadruple that sets the padding property.</value>
		[Category("Layout")]
		[DefaultValue(typeof(PaddingEx), "0, 0, 0, 0")]
		[DescriptionKey("Desc_CheckBox_Padding")]
		[TypeConverter(typeof(PaddingEx.PaddingExConverter))]
		public PaddingEx Padding
		{
			get
			{
				return _padding;
			}
			set
			{
				// The comparison uses the unclamped value; negative sides are clamped to zero
				// before storing, so a left padding of -2 is stored as 0.
				if (_padding != value)
				{
					_padding = PaddingHelper.ClampNegativePaddingToZero(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the item's caption.
		/// </summary>
		/// <value>The text to display on a CheckBox.</value>
		[Category("Data")]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionKey("Desc_CheckBox_Text")]
		[Localizable(true)]
		public string Text
		{
			get
			{
				return m_text;
			}
			set
			{
				m_text = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the check box is checked.
		/// </summary>
		/// <value>A Boolean value. The default is false.</value>
		[DefaultValue(false)]
		[Category("Behavior")]
		[DescriptionKey("Desc_CheckBox_Checked")]
		public bool Checked
		{
			get
			{
				return m_bChecked;
			}
			set
			{
				m_bChecked = value;
			}
		}

		/// <summary>
		/// Bound values that are not bool go through Convert.ToBoolean, so "True", "false" and
		/// nonzero numbers all work. Values that cannot be converted clear Checked.
		/// </summary>
		void IRenderableControl.SetDefaultBoundValue(object val)
		{
			if (val is bool)
			{
				Checked = (bool)val;
				return;
			}
			try
			{
				// Convert.ToBoolean returns false for null, and throws for strings other than
				// true/false, which the catch turns into false.
				Checked = Convert.ToBoolean(val);
			}
			catch (System.Exception)
			{
				Checked = false;
			}
		}

		/// <summary>
		/// Gets or sets the class name for this checkbox.
		/// </summary>
		/// <value>The string that specifies the style name. The default value is "Normal".</value>
		[Category("Appearance")]
		[DefaultValue("Normal")]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[DescriptionKey("Desc_CheckBox_ClassName")]
		public string ClassName
		{
			get
			{
				// While the style is on the global sheet the local field is the answer; once a
				// report sheet is attached, the style's own class name is returned.
				if (m_style.ParentStyleSheet == SectionReport.GlobalStyleSheet)
				{
					return _className;
				}
				return m_style.ClassName;
			}
			set
			{
				// A null class becomes "Normal", the value WriteXml omits, so a missing ClassName
				// attribute read by ReadXml ends up as "Normal".
				_className = value ?? "Normal";
				if (m_style != null)
				{
					m_style.ClassName = _className;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RefreshStyles()
		{
			// Assigning an empty class and then the old one makes two separate assignments to
			// m_style.ClassName, so the class is set anew even when its name has not changed.
			string className = ClassName;
			ClassName = string.Empty;
			ClassName = className;
		}

		/// <summary>
		/// Allows setting several style properties at once using CSS2-style syntax.
		/// </summary>
		/// <value>A String.</value>
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		[DescriptionKey("Desc_CheckBox_Style")]
		[DefaultValue("")]
		public string Style
		{
			get
			{
				if (m_style != null)
				{
					return m_style.CSSText;
				}
				return string.Empty;
			}
			set
			{
				if (m_style != null)
				{
					m_style.CSSText = value;
					// ForeColor, BackColor, Font and WrapMode all read from m_style, whose CSS
					// text was just replaced, so the property descriptors are refreshed.
					TypeDescriptor.Refresh(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color shown on the foreground of the report item (checkbox text color).
		/// </summary>
		/// <value>A <see cref="T:System.Drawing.Color" /> structure representing the report item's foreground color. The default is Black.</value>
		[Category("Appearance")]
		[DefaultValue(typeof(global::System.Drawing.Color), "Black")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionKey("Desc_CheckBox_ForeColor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof(ColorTypeConverter))]
		public System.Drawing.Color ForeColor
		{
			get
			{
				if (m_style != null)
				{
					return m_style.ForeColor;
				}
				return System.Drawing.Color.Black;
			}
			set
			{
				if (m_style != null)
				{
					m_style.ForeColor = value;
				}
			}
		}

		/// <summary>
		/// Allows setting the background color of the CheckBox.
		/// </summary>
		/// <value>A color property.</value>
		[DefaultValue(typeof(global::System.Drawing.Color), "Transparent")]
		[DescriptionKey("Desc_CheckBox_BackColor")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Color BackColor
		{
			get
			{
				if (m_style != null)
				{
					return m_style.BackColor;
				}
				return System.Drawing.Color.Transparent;
			}
			set
			{
				if (m_style != null)
				{
					m_style.BackColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Font for the text to be rendered.
		/// </summary>
		/// <value>The font to use. The default is report's <see cref="P:GrapeCity.ActiveReports.SectionReport.DefaultFont" /> property value.</value>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionKey("Desc_CheckBox_Font")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Appearance")]
		[NotifyParentProperty(true)]
		[Browsable(true)]
		public GrapeCity.ActiveReports.Document.Drawing.Font Font
		{
			get
			{
				if (m_style != null)
				{
					return m_style.Font;
				}
				return null;
			}
			set
			{
				if (m_style != null)
				{
					m_style.Font = value;
				}
			}
		}

		/// <summary>
		/// Obsolete. Use WrapMode instead.
		/// </summary>
		[Obsolete("Do not use this property, use WrapMode instead")]
		[DefaultValue(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool WordWrap
		{
			get
			{
				// CharWrap reads as false, and setting false selects NoWrap, so a CharWrap value
				// does not survive a round trip through this property.
				return WrapMode == WrapMode.WordWrap;
			}
			set
			{
				WrapMode = (value ? WrapMode.WordWrap : WrapMode.NoWrap);
			}
		}

		/// <summary>
		/// Gets or sets whether word wrap should be enabled for this control. 
		/// The default value is <see cref="F:GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap" />.
		/// </summary>
		[DefaultValue(WrapMode.WordWrap)]
		[DescriptionKey("Desc_CheckBox_WrapMode")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WrapMode WrapMode
		{
			get
			{
				if (m_style != null)
				{
					// An Inherit wrap mode defers to WhiteSpace, so Inherit/Inherit, which the
					// setter writes for WordWrap, reads back as WordWrap; unlisted values also
					// read as WordWrap.
					switch (m_style.WrapMode)
					{
					case ddWrapModeTypes.NoWrap:
						return WrapMode.NoWrap;
					case ddWrapModeTypes.CharWrap:
						return WrapMode.CharWrap;
					case ddWrapModeTypes.Inherit:
						if (m_style.WhiteSpace != ddWhiteSpaceTypes.NoWrap)
						{
							return WrapMode.WordWrap;
						}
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
					// Each case writes both WhiteSpace and WrapMode so the getter reads back the
					// chosen mode; unknown values are stored the same way as WordWrap.
					switch (value)
					{
					case WrapMode.NoWrap:
						m_style.WhiteSpace = ddWhiteSpaceTypes.NoWrap;
						m_style.WrapMode = ddWrapModeTypes.NoWrap;
						break;
					case WrapMode.WordWrap:
						m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
						m_style.WrapMode = ddWrapModeTypes.Inherit;
						break;
					case WrapMode.CharWrap:
						m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
						m_style.WrapMode = ddWrapModeTypes.CharWrap;
						break;
					default:
						m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
						m_style.WrapMode = ddWrapModeTypes.Inherit;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the check box and its caption.
		/// </summary>
		/// <value>One of the <see cref="T:System.Drawing.ContentAlignment" />, values. The default is MiddleLeft.</value>
		[DefaultValue(typeof(ContentAlignment), "MiddleLeft")]
		[DescriptionKey("Desc_CheckBox_CheckAlignment")]
		[Category("Behavior")]
		public ContentAlignment CheckAlignment
		{
			get
			{
				return m_checkAlign;
			}
			set
			{
				m_checkAlign = value;
			}
		}

		void IRenderableControl.SetStyleSheet(StyleSheet sheet)
		{
			m_style.SetStyleSheet(sheet);
			// Reapplying the local class name sets it on the style under the newly attached sheet,
			// and ClassName reads it from the style from then on.
			ClassName = _className;
		}

		protected override ControlType ControlType
		{
			get
			{
				return ControlType.CheckBox;
			}
		}

		public CheckBox()
		{
			// Starting on the global sheet is what makes ClassName return the local field until
			// SetStyleSheet attaches another sheet.
			m_style = new ControlStyle();
			m_style.SetStyleSheet(SectionReport.GlobalStyleSheet);
			m_size = new SizeF(1f, 0.2f);
			m_checkAlign = ContentAlignment.MiddleLeft;
		}

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// outRect spans the whole control, but the background fill covers only the band from
			// startPos to endPos; for example, startPos 0.1 and endPos 0.3 fill a 0.2-high band
			// starting 0.1 below the control's top.
			RectangleF outRect = new RectangleF(m_location.X + pageOffset.X, m_location.Y + pageOffset.Y, m_size.Width, Height);
			if (BackColor != System.Drawing.Color.Transparent && BackColor != System.Drawing.Color.Empty)
			{
				page.BackColor = BackColor;
				page.FillRect(m_location.X + pageOffset.X, m_location.Y + pageOffset.Y + startPos, m_size.Width, endPos - startPos);
			}
			TextAlignment textAlign = TextAlignment.Left;
			VerticalTextAlignment vTextAlign = VerticalTextAlignment.Top;
			// With no caption both alignments stay Left/Top; otherwise the horizontal value comes
			// from the alignment's column and the vertical from its row, with top-row cases
			// keeping Top.
			if (m_text != null)
			{
				switch (m_checkAlign)
				{
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					textAlign = TextAlignment.Left;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					textAlign = TextAlignment.Right;
					break;
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					textAlign = TextAlignment.Center;
					break;
				}
				switch (m_checkAlign)
				{
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					vTextAlign = VerticalTextAlignment.Bottom;
					break;
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					vTextAlign = VerticalTextAlignment.Center;
					break;
				}
			}
			RectangleF contentRect = default(RectangleF);
			RectangleF textRect = default(RectangleF);
			// For MiddleLeft on a 1 by 0.2 control at X 0, the box Y is (0.2 - 0.125) / 2 = 0.0375
			// and its X moves right by xMultiplier/72. The caption area starts at 0.125 + 0.025 =
			// 0.15 and is 0.85 wide.
			CalcContentAlignment(outRect, m_checkAlign, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE), 0.025f, ref contentRect, ref textRect);
			// The caption rectangle shrinks on each side by the same xMultiplier/72 and
			// yMultiplier/72 amounts used to nudge the box in from the edges.
			textRect.Inflate(-(xMultiplier / 72f), -(yMultiplier / 72f));
			// A control narrower or shorter than the box gets only its background.
			if (!(outRect.Width < CHECKBOX_SIZE) && !(outRect.Height < CHECKBOX_SIZE))
			{
				page.PenStyle = PenStyles.Solid;
				page.ForeColor = ForeColor;
				page.PenWidth = 1;
				page.BackColor = System.Drawing.Color.Transparent;
				page.DrawRect(contentRect.Left, contentRect.Top, contentRect.Width, contentRect.Height);
				if (m_bChecked)
				{
					page.PenStyle = PenStyles.Solid;
					page.PenWidth = 2;
					// The mark is two strokes with a 2-wide pen, scaled to box width w: from (left
					// + w/5, bottom - w/2) to (left + w/3, bottom - w/5), then up to (right - w/5,
					// top + w/5). For w = 0.125 the offsets are 0.025, 0.0625 and about 0.0417.
					float main = contentRect.Width / 2f;
					float third = contentRect.Width / 3f;
					float fifth = contentRect.Width / 5f;
					PointF ptFrom = new PointF(contentRect.Left + fifth, contentRect.Bottom - main);
					PointF ptTo = new PointF(contentRect.Left + third, contentRect.Bottom - fifth);
					PointF ptFrom2 = ptTo;
					PointF ptTo2 = new PointF(contentRect.Right - fifth, contentRect.Top + fifth);
					page.DrawLine(ptFrom.X, ptFrom.Y, ptTo.X, ptTo.Y);
					page.DrawLine(ptFrom2.X, ptFrom2.Y, ptTo2.X, ptTo2.Y);
				}
				// Layout uses the caption width and the same padding, alignment, wrap and kinsoku
				// settings that are then set on the canvas; nothing is drawn when it returns no
				// lines.
				var normalizeTextResult = TextLayout.Layout(NormalizeLineFeeds(m_text), Font, textRect.Width, new TextLayoutParams
				{
					Padding = Padding,
					HorizontalAlignment = textAlign,
					VerticalAlignment = vTextAlign,
					WrapMode = WrapMode,
					EnableKinsoku = Kinsoku,
					MultiLine = true
				});
				string[] array = normalizeTextResult.Strings;
				if (array != null && array.Length != 0)
				{
					page.TextAlignment = textAlign;
					page.VerticalTextAlignment = vTextAlign;
					page.WrapMode = WrapMode;
					page.Font = Font;
					// The canvas padding is swapped for the control's only around DrawText and
					// restored afterwards, so whatever is drawn next on the canvas keeps the
					// earlier padding.
					PaddingEx padding = page.Padding;
					if (padding != Padding)
					{
						page.Padding = Padding;
					}
					page.DrawText(array, textRect.Left, textRect.Top, textRect.Width, textRect.Height);
					if (padding != Padding)
					{
						page.Padding = padding;
					}
				}
			}
		}

		/// <summary>
		/// Splits outRect into the box rectangle (contentRect) and the caption area (blankRect),
		/// with spacing between them on the side facing the box. Center columns and middle rows
		/// leave blankRect its full width or height. The box is nudged inward from the edge it
		/// touches by xMultiplier/72 or yMultiplier/72.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CalcContentAlignment(RectangleF outRect, ContentAlignment align, SizeF contentSize, float spacing, ref RectangleF contentRect, ref RectangleF blankRect)
		{
			contentRect.Width = contentSize.Width;
			contentRect.Height = contentSize.Height;
			blankRect = outRect;
			switch (align)
			{
			case ContentAlignment.TopLeft:
			case ContentAlignment.TopCenter:
			case ContentAlignment.TopRight:
				blankRect.Y = outRect.Y + contentSize.Height + spacing;
				blankRect.Height = outRect.Height - contentSize.Height - spacing;
				contentRect.Y = outRect.Y;
				contentRect.Offset(0f, yMultiplier / 72f);
				break;
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.MiddleRight:
				contentRect.Y = outRect.Y + (outRect.Height - contentSize.Height) / 2f;
				break;
			case ContentAlignment.BottomLeft:
			case ContentAlignment.BottomCenter:
			case ContentAlignment.BottomRight:
				blankRect.Height = outRect.Height - contentSize.Height - spacing;
				// Bottom rows keep blankRect.Y at outRect.Y; the box lands at blankRect.Bottom +
				// spacing, which equals outRect.Bottom minus the box height.
				contentRect.Y = blankRect.Bottom + spacing;
				contentRect.Offset(0f, 0f - yMultiplier / 72f);
				break;
			}
			switch (align)
			{
			case ContentAlignment.TopLeft:
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.BottomLeft:
				contentRect.X = outRect.X;
				contentRect.Offset(xMultiplier / 72f, 0f);
				blankRect.X = outRect.X + contentSize.Width + spacing;
				blankRect.Width = outRect.Width - contentSize.Width - spacing;
				break;
			case ContentAlignment.TopCenter:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.BottomCenter:
				contentRect.X = outRect.X + (outRect.Width - contentSize.Width) / 2f;
				break;
			case ContentAlignment.TopRight:
			case ContentAlignment.MiddleRight:
			case ContentAlignment.BottomRight:
				// Right columns keep blankRect.X at outRect.X and only cut the box width plus
				// spacing, leaving the caption on the left.
				contentRect.X = outRect.Right - contentSize.Width;
				blankRect.Width = outRect.Width - contentSize.Width - spacing;
				contentRect.Offset(0f - xMultiplier / 72f, 0f);
				break;
			}
		}

		protected override bool WriteXml(System.Xml.XmlElement controlNode)
		{
			// Type is written before the base attributes. The rest appear only when they differ
			// from the defaults (null caption, unchecked, "Normal" class, empty CSS, transparent
			// back color, MiddleLeft), which ReadXml restores when they are missing.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.CheckBox");
			if (!base.WriteXml(controlNode))
			{
				return false;
			}
			if (m_text != null)
			{
				PlatformInfo.WriteStringAttr(controlNode, "Caption", m_text);
			}
			if (m_bChecked)
			{
				PlatformInfo.WriteBoolAttr(controlNode, "Value", true);
			}
			if (ClassName != "Normal")
			{
				PlatformInfo.WriteStringAttr(controlNode, "ClassName", ClassName);
			}
			string cSSText = m_style.CSSText;
			if (cSSText != null && cSSText.Length != 0)
			{
				PlatformInfo.WriteStringAttr(controlNode, "Style", cSSText);
			}
			if (BackColor != System.Drawing.Color.Transparent && BackColor != System.Drawing.Color.Empty)
			{
				// BackStyle 1 marks only that the back color is not transparent; ReadXml sets
				// BackColor to Transparent when the attribute is absent or holds any other value.
				PlatformInfo.WriteI4Attr(controlNode, "BackStyle", 1);
			}
			if (m_checkAlign != ContentAlignment.MiddleLeft)
			{
				// Written as the enum's integer value and cast straight back on read.
				PlatformInfo.WriteI4Attr(controlNode, "ContentAlign", (int)m_checkAlign);
			}
			LayoutUtils.WritePaddingXml(controlNode, Padding);
			return true;
		}

		protected override bool ReadXml(System.Xml.XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				// Component-changed is raised even when the base read fails.
				RaiseOnComponentChanged();
				return false;
			}
			// Each field is reset to its default before its attribute is read, so a missing
			// attribute yields the default rather than the previous value.
			m_text = null;
			XmlAttributeReader.ReadString(controlNode, "Caption", ref m_text);
			m_bChecked = false;
			XmlAttributeReader.ReadBool(controlNode, "Value", ref m_bChecked);
			string value = null;
			XmlAttributeReader.ReadString(controlNode, "ClassName", ref value);
			string cssText = null;
			XmlAttributeReader.ReadString(controlNode, "Style", ref cssText);
			// ClassName is assigned before the CSS text, and a missing class (null) becomes
			// "Normal" through the setter.
			ClassName = value;
			m_style.CSSText = cssText;
			int intValue = default(int);
			if (!XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref intValue) || intValue != 1)
			{
				BackColor = System.Drawing.Color.Transparent;
			}
			m_checkAlign = ContentAlignment.MiddleLeft;
			if (XmlAttributeReader.ReadInt32(controlNode, "ContentAlign", ref intValue))
			{
				m_checkAlign = (ContentAlignment)intValue;
			}
			Padding = LayoutUtils.ReadPadding(controlNode);
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// Bit values for the QuickSave flag word; QuickSave and QuickLoad test the same values as
		/// raw literals.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			FORECOLOR = 0x10,
			BACKCOLOR = 0x80,
			PADDING = 0x100,
			CHECKED = 0x200
		}

		protected override void QuickSave(System.IO.BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// After the base data the stream holds a uint of flags, then back color ARGB, fore
			// color ARGB and padding, each present only when its flag is set, and QuickLoad reads
			// them in this order. For example, a checked box with a non-black fore color writes
			// flags 0x210 followed by one Int32.
			uint flags = 0u;
			if (m_bChecked)
			{
				flags |= 0x200;
			}
			System.Drawing.Color backColor = BackColor;
			if (backColor != System.Drawing.Color.Transparent && BackColor != System.Drawing.Color.Empty)
			{
				flags |= 0x80;
			}
			System.Drawing.Color foreColor = ForeColor;
			if (foreColor != System.Drawing.Color.Black)
			{
				flags |= 0x10;
			}
			if (Padding != PaddingEx.Empty)
			{
				flags |= 0x100;
			}
			binWriter.Write(flags);
			if ((flags & 0x80) != 0)
			{
				binWriter.Write(backColor.ToArgb());
			}
			if ((flags & 0x10) != 0)
			{
				binWriter.Write(foreColor.ToArgb());
			}
			if ((flags & 0x100) != 0)
			{
				LayoutUtils.WritePaddingBinary(binWriter, Padding);
			}
		}

		protected override void QuickLoad(System.IO.BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			uint flags = binReader.ReadUInt32();
			// Every property is assigned on load; cleared flags restore unchecked, Transparent,
			// Black and empty padding.
			if ((flags & 0x200) != 0)
			{
				Checked = true;
			}
			else
			{
				Checked = false;
			}
			if ((flags & 0x80) != 0)
			{
				BackColor = ReadColor(binReader);
			}
			else
			{
				BackColor = System.Drawing.Color.Transparent;
			}
			if ((flags & 0x10) != 0)
			{
				ForeColor = ReadColor(binReader);
			}
			else
			{
				ForeColor = System.Drawing.Color.Black;
			}
			Padding = (((flags & 0x100) == 0) ? PaddingEx.Empty : LayoutUtils.ReadPadding(binReader));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Kinsoku
		{
			get
			{
				// An explicit True or False setting wins; Auto enables kinsoku for every wrap mode
				// except CharWrap.
				if (m_style.Kinsoku != ddKinsokuTypes.Auto)
				{
					return m_style.Kinsoku == ddKinsokuTypes.True;
				}
				return WrapMode != WrapMode.CharWrap;
			}
		}

		void ISupportInitialize.BeginInit()
		{
			initialized = false;
		}

		void ISupportInitialize.EndInit()
		{
			// The local class name is pushed to the style on every EndInit, not only the first.
			m_style.ClassName = _className;
			if (!initialized)
			{
				initialized = true;
				// A fore color equal to an ARGB-built black is replaced with Empty.
				// System.Drawing.Color equality also compares named-color state, so the named
				// Color.Black does not match this check.
				System.Drawing.Color color = System.Drawing.Color.FromArgb(0, 0, 0);
				if (ForeColor == color)
				{
					ForeColor = System.Drawing.Color.Empty;
				}
			}
		}
	}
}

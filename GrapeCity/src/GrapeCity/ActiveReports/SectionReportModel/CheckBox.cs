/*
 * Implements a section-report check box control. It keeps its appearance in a CSS style object and
 * its state in plain fields: color, font, wrap and class name read and write through m_style,
 * while Text, Checked and CheckAlignment are stored directly. Render fills the background and uses
 * CalcContentAlignment to split the border rectangle into a fixed-size box area and a text area.
 * It then draws the box outline, an optional tick and the laid-out text. WriteXml/ReadXml persist
 * through named attributes, while QuickSave/QuickLoad write a flag word followed by only the
 * flagged values, which must be read back in the same order they are written.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Referencing an expression returns a Boolean value based on a condition.
	/// </summary>
	[global::GrapeCity.ActiveReports.Controls.Design.DefaultSize(1, 0.2f)]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox))]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Resources), "Resources.CheckBox.bmp")]
	[DefaultProperty("Text")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.TextEditDesignerWithStyle, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
	[global::GrapeCity.ActiveReports.Internal.LocalizedDisplayNameAttribute(nameof(global::GrapeCity.ActiveReports.Messages.CheckBoxDisplayName))]
	public sealed class
		CheckBox : ARControl, global::GrapeCity.ActiveReports.Internal.IRenderableItem, ISupportInitialize
	{
		/// <summary>
		/// Bit flags for the QuickSave header word. A set bit means that property is non-default;
		/// for the color and padding bits, its value follows in the stream.
		/// </summary>
		private enum QuickSaveFlags
		{
			FORECOLOR = 0x10,
			BACKCOLOR = 0x80,
			PADDING = 0x100,
			CHECKED = 0x200
		}

		/// <summary>
		/// BeginInit clears this flag and the first EndInit after it sets it, so the
		/// foreground-color adjustment in EndInit runs once per initialization cycle.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// Holds color, font, wrap, kinsoku and class name. It is readonly and assigned in the
		/// constructor, and most appearance properties read and write through it.
		/// </summary>
		private readonly global::GrapeCity.ActiveReports.Internal.CssStyle m_style;

		/// <summary>Create a new instance of the CheckBox class</summary>
		public CheckBox()
		{
			m_style = new global::GrapeCity.ActiveReports.Internal.CssStyle();
			// Starts the style on the global style sheet; SetStyleSheet can later switch it to
			// another sheet.
			m_style.SetStyleSheet(SectionReport.GlobalStyleSheet);
			// The default size matches the DefaultSize attribute on the class, 1 by 0.2.
			m_size = new SizeF(1f, 0.2f);
			m_checkAlign = ContentAlignment.MiddleLeft;
		}
		/// <summary>
		/// Kept apart from m_style.ClassName so that EndInit and SetStyleSheet can re-apply the
		/// requested class after the style has changed.
		/// </summary>
		private string _className = "Normal";
		private PaddingEx _padding = PaddingEx.Empty;
		/// <inheritdoc/>
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_Padding))]
		[Category("Layout")]
		[DefaultValue(typeof(PaddingEx), "0, 0, 0, 0")]
		[TypeConverter(typeof(PaddingEx.PaddingExConverter))]
		public PaddingEx Padding
		{
			get { return _padding; }
			set
			{
				// The comparison uses the incoming value and the store uses the clamped one, so
				// any negative side is saved as zero.
				if (_padding != value)
				{
					_padding = global::GrapeCity.ActiveReports.Internal.PaddingHelpers.ClampNegativePaddingToZero(value);
				}
			}
		}

		private ContentAlignment m_checkAlign;
		private string m_text;
		private bool m_bChecked;
		/// <summary>
		/// The text associated with the control.
		/// </summary>
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_Text))]
		[Category("Data")]
		[Localizable(true)]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the on-off state of the check box.
		/// </summary>
		[DefaultValue(false)]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_Checked))]
		[Category("Behavior")]
		public bool Checked
		{
			get { return m_bChecked; }
			set { m_bChecked = value; }
		}

		/// <summary>
		/// Non-bool values go through Convert.ToBoolean. A null value gives false. A value that
		/// cannot be converted throws, and that exception is swallowed; Checked is cleared.
		/// </summary>
		void global::GrapeCity.ActiveReports.Internal.IRenderableItem.SetDefaultBoundValue(object value)
		{
			// A bool is taken as is; anything else goes through Convert.ToBoolean. For example,
			// the string "True" sets Checked, while "yes" throws a FormatException and so clears
			// Checked.
			if (value is bool)
			{
				Checked = (bool)value;
				return;
			}
			try
			{
				Checked = System.Convert.ToBoolean(value);
			}
			catch (Exception)
			{
				Checked = false;
			}
		}

		/// <summary>
		/// Specify the ClassName for style element of layout definition
		/// </summary>
		[DefaultValue("Normal")]
		[TypeConverter(typeof(global::GrapeCity.ActiveReports.AR.TypeConverters.ReportClassNameConverter))]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_ClassName))]
		[Category("Appearance")]
		[Localizable(true)]
		public string ClassName
		{
			set
			{
				// Only null falls back to "Normal"; an empty string is kept as is, which
				// RefreshStyles relies on.
				this._className = value ?? "Normal";
				if (m_style != null)
				{
					m_style.ClassName = _className;
				}
			}
			// The getter reads back from the style, not from _className.
			get { return m_style.ClassName; }
		}
		/// <inheritdoc/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RefreshStyles()
		{
			// Assigns the class twice, first the empty string and then the current class, so the
			// style is given the current class again.
			var cn = ClassName;
			ClassName = String.Empty;
			ClassName = cn;
		}
		/// <summary>
		/// Gets or sets the content of the STYLE element in textual form.
		/// </summary>
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_Style))]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		public string Style
		{
			get
			{
				if (m_style != null)
					return m_style.CSSText;
				else
					return String.Empty;
			}
			set
			{
				if (m_style != null)
				{
					m_style.CSSText = value;
					// Refreshes property descriptors because new CSS text changes the values that
					// ForeColor, BackColor, Font and WrapMode read from the style.
					TypeDescriptor.Refresh(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of the check box.
		/// </summary>
		[TypeConverter(typeof(global::GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color), "Black")]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_ForeColor))]
		[Category("Appearance")]
		public Color ForeColor
		{
			get
			{
				if (m_style != null)
					return m_style.ForeColor;
				else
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
		/// Gets or sets the background color of the check box.
		/// </summary>
		[TypeConverter(typeof(global::GrapeCity.ActiveReports.Internal.TransparentColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color), "Transparent")]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_BackColor))]
		[Category("Appearance")]
		public Color BackColor
		{
			get
			{
				if (m_style != null)
					return m_style.BackColor;
				else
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
		/// Gets or sets the font of the text for the control.
		/// </summary>
		/// <value>A font to apply to the text for the control.</value>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_Font))]
		[Category("Appearance")]
		[NotifyParentProperty(true)]
		[Browsable(true)]
		public global::GrapeCity.ActiveReports.Document.Drawing.Font Font
		{
			get
			{
				if (m_style != null)
					return m_style.Font;
				else
					return null;
			}
			set
			{
				if (m_style == null)
					return;
				m_style.Font = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Obsolete("Do not use this property, use WrapMode instead")]
		public bool WordWrap
		{
			// Maps onto WrapMode: true means WordWrap and false means NoWrap, so a CharWrap
			// setting reads back as false.
			get { return (WrapMode == WrapMode.WordWrap); }
			set { WrapMode = value ? WrapMode.WordWrap : WrapMode.NoWrap; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(WrapMode.WordWrap)]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_WrapMode))]
		[Category("Appearance")]
		public WrapMode WrapMode
		{
			get
			{
				if (m_style != null)
				{
					// NoWrap and CharWrap map directly. Inherit falls back to the white-space
					// setting, so Inherit with white-space NoWrap still reports NoWrap. Any other
					// value reports WordWrap.
					switch (m_style.WrapMode)
					{
						case MivoVia.ddWrapModeTypes.NoWrap:
							return global::GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap;
						case MivoVia.ddWrapModeTypes.CharWrap:
							return global::GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap;
						case MivoVia.ddWrapModeTypes.Inherit:
							if (m_style.WhiteSpace != MivoVia.ddWhiteSpaceTypes.NoWrap)
								return global::GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;
							else
								return global::GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap;
						default:
							return global::GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;
					}
				}
				else
					return global::GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;
			}
			set
			{
				if (m_style != null)
				{
					// Each mode sets both style fields so that the getter reads it back. For
					// example, WordWrap writes Inherit/Inherit, which the getter turns into
					// WordWrap because white-space is not NoWrap.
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
		/// Gets or sets the alignment of the flag and the select box.
		/// </summary>
		[DefaultValue(typeof(ContentAlignment), "MiddleLeft")]
		[global::GrapeCity.ActiveReports.Internal.LocalizedDescriptionAttribute(nameof(global::GrapeCity.ActiveReports.Messages.Desc_CheckBox_CheckAlignment))]
		[Category("Behavior")]
		public ContentAlignment CheckAlignment
		{
			get { return m_checkAlign; }
			set { m_checkAlign = value; }
		}
		void global::GrapeCity.ActiveReports.Internal.IRenderableItem.SetStyleSheet(global::MivoVia.StyleSheet styleSheet)
		{
			m_style.SetStyleSheet(styleSheet);
			// Re-assigns the stored class after the sheet switch so that the style takes the class
			// again under the new sheet.
			ClassName = _className;
		}
		// Description of the type of the control.
		/// <inheritdoc/>
		protected override global::GrapeCity.ActiveReports.Document.Section.ControlType ControlType
		{
			get { return global::GrapeCity.ActiveReports.Document.Section.ControlType.Checkbox; }
		}
		#region IRenderable メンバ
		/// <summary>
		/// Side length of the drawn box. Render also uses it as the minimum border width and height
		/// below which the box, tick and text are not drawn.
		/// </summary>
		private const float CHECKBOX_SIZE = 0.125f;

		void global::GrapeCity.ActiveReports.Internal.IRenderableItem.Render(global::GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas, PointF parentLocation, float yClipBegin, float yClipEnd)
		{
			// Absolute border rectangle: the control location offset by the parent's location,
			// with the control's full width and height.
			RectangleF borderRect = new RectangleF(m_location.X + parentLocation.X, m_location.Y + parentLocation.Y, m_size.Width, Height);
			// 背景色の描画
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				canvas.BackColor = this.BackColor;
				// The fill covers the control width but only the vertical span from yClipBegin to
				// yClipEnd, measured from the control top.
				canvas.FillRect(m_location.X + parentLocation.X, m_location.Y + parentLocation.Y + yClipBegin,
					m_size.Width, yClipEnd - yClipBegin);
			}

			// テキストのそろえ方を決定
			TextAlignment textAlign = global::GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
			VerticalTextAlignment vtextAlign = global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top;
			// With null text, alignment stays Left/Top. Otherwise the text takes the same
			// horizontal and vertical side as the box, so a BottomRight box gives Right/Bottom
			// text.
			if (m_text != null)
			{
				switch (m_checkAlign)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						textAlign = global::GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
						break;

					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						textAlign = global::GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
						break;

					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						textAlign = global::GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
						break;

				}
				switch (m_checkAlign)
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						vtextAlign = global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Bottom;
						break;

					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						vtextAlign = global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle;
						break;

					default:
						vtextAlign = global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top;
						break;
				}
			}

			// CheckBoxとテキストの外接矩形を求める
			RectangleF checkBoxRect = new RectangleF();
			RectangleF textRect = new RectangleF();
			// Splits borderRect into a 0.125-square box rectangle and the remaining text
			// rectangle, with 0.025 of spacing between them.
			CalcContentAlignment(borderRect, m_checkAlign, new SizeF(CHECKBOX_SIZE, CHECKBOX_SIZE),
				0.025f, ref checkBoxRect, ref textRect);
			// Shrinks the text area on each side by xMultiplier/72 horizontally and yMultiplier/72
			// vertically.
			textRect.Inflate(-this.xMultiplier / 72f, -this.yMultiplier / 72f);

			// チェックボックスの描画領域が小さすぎたら敢えてチェックボックスを描かない
			if ((borderRect.Width < CHECKBOX_SIZE) || (borderRect.Height < CHECKBOX_SIZE))
				return;

			// チェックボックス描画
			canvas.PenStyle = global::GrapeCity.ActiveReports.Document.Section.PenStyles.Solid;
			canvas.ForeColor = this.ForeColor;
			canvas.PenWidth = 1;
			// A transparent back color here means DrawRect draws only the outline of the box.
			canvas.BackColor = Color.Transparent;
			canvas.DrawRect(checkBoxRect.Left, checkBoxRect.Top, checkBoxRect.Width, checkBoxRect.Height);

			// チェックマーク描画
			if (m_bChecked)
			{
				canvas.PenStyle = global::GrapeCity.ActiveReports.Document.Section.PenStyles.Solid;
				canvas.PenWidth = 2;
				// Tick geometry for a 0.125 box: cxQuarter is 0.0625, cxEightyth about 0.0417 and
				// cxFortyth 0.025. That gives p1 (L+0.025, B-0.0625), p2 (L+0.0417, B-0.025) and
				// p3 (R-0.025, T+0.025); lines p1-p2 and p2-p3 form the tick.
				float cxQuarter = checkBoxRect.Width / 2f;
				float cxEightyth = checkBoxRect.Width / 3f;
				float cxFortyth = checkBoxRect.Width / 5f;
				PointF p1 = new PointF(checkBoxRect.Left + cxFortyth, checkBoxRect.Bottom - cxQuarter);
				PointF p2 = new PointF(checkBoxRect.Left + cxEightyth, checkBoxRect.Bottom - cxFortyth);
				PointF p3 = new PointF(checkBoxRect.Right - cxFortyth, checkBoxRect.Top + cxFortyth);
				canvas.DrawLine(p1.X, p1.Y, p2.X, p2.Y);
				canvas.DrawLine(p2.X, p2.Y, p3.X, p3.Y);
			}

			// テキスト描画
			string[] strs = TextLayout.Layout(NormalizeLineFeeds(m_text), this.Font, textRect.Width,
				new global::GrapeCity.ActiveReports.Core.Document.TextLayoutParams
				{
					Padding = Padding,
					HorizontalAlignment = textAlign,
					VerticalAlignment = vtextAlign,
					WrapMode = WrapMode,
					EnableKinsoku = Kinsoku,
					MultiLine = true
				}).Strings;
			if (strs != null && strs.Length != 0)
			{
				canvas.TextAlignment = textAlign;
				canvas.VerticalTextAlignment = vtextAlign;
				canvas.WrapMode = this.WrapMode;
				canvas.Font = this.Font;
				// The canvas padding is saved, replaced only when it differs, and restored after
				// drawing, so later items on the same canvas keep their padding.
				var pando = canvas.Padding;
				if (pando != Padding)
				{
					canvas.Padding = Padding;
				}
				canvas.DrawText(strs, textRect.Left, textRect.Top, textRect.Width, textRect.Height);
				if (pando != Padding)
				{
					canvas.Padding = pando;
				}
			}
		}
		#endregion
		/// <inheritdoc/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CalcContentAlignment(RectangleF outRect,
			ContentAlignment align, SizeF contentSize, float spacing, ref RectangleF contentRect, ref RectangleF blankRect)
		{
			// Places contentRect and blankRect inside outRect. The content keeps contentSize; the
			// first switch sets its vertical place and the second its horizontal place. Example:
			// outRect (0,0,1,0.2), MiddleLeft, size 0.125, spacing 0.025 gives content Y 0.0375
			// and X xMultiplier/72. The blank area is then X 0.15, width 0.85, Y 0, height 0.2.
			contentRect.Width = contentSize.Width;
			contentRect.Height = contentSize.Height;
			blankRect = outRect;
			switch (align)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					// Middle rows center the content vertically and leave the blank area at full
					// height; only the horizontal switch moves the blank area.
					contentRect.Y = outRect.Y + (outRect.Height - contentSize.Height) / 2f;
					break;

				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					// Bottom rows shrink the blank area by the content height plus spacing and
					// place the content below it, raised by yMultiplier/72.
					blankRect.Height = outRect.Height - contentSize.Height - spacing;
					contentRect.Y = blankRect.Bottom + spacing;
					contentRect.Offset(0, -(this.yMultiplier / 72f));
					break;

				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					// Top rows put the content at the top, lowered by yMultiplier/72, and start
					// the blank area below the content plus spacing.
					blankRect.Y = outRect.Y + contentSize.Height + spacing;
					blankRect.Height = outRect.Height - contentSize.Height - spacing;
					contentRect.Y = outRect.Y;
					contentRect.Offset(0, this.yMultiplier / 72f);
					break;
			}
			switch (align)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					// Left columns put the content at the left edge, moved right by
					// xMultiplier/72; the blank area starts after the content width plus spacing.
					contentRect.X = outRect.X;
					contentRect.Offset(this.xMultiplier / 72f, 0);
					blankRect.X = outRect.X + contentSize.Width + spacing;
					blankRect.Width = outRect.Width - contentSize.Width - spacing;
					break;

				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					// Center columns center the content and leave the blank area at full width, so
					// for MiddleCenter the text area equals outRect.
					contentRect.X = outRect.X + (outRect.Width - contentSize.Width) / 2f;
					break;

				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					// Right columns put the content at the right edge, moved left by
					// xMultiplier/72. The blank area keeps outRect's X and loses the content width
					// plus spacing.
					contentRect.X = outRect.Right - contentSize.Width;
					blankRect.Width = outRect.Width - contentSize.Width - spacing;
					contentRect.Offset(-(this.xMultiplier / 72f), 0);
					break;
			}
		}
		/// <inheritdoc/>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written first. If the base write fails, nothing else is added
			// and false is returned.
			global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.CheckBox");
			if (!base.WriteXml(controlNode))
				return false;

			// Only non-default values are written: Caption when non-null, Value only when checked,
			// ClassName when not "Normal", and ContentAlign when not MiddleLeft. ReadXml restores
			// defaults for absent ones.
			if (m_text != null)
				global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr(controlNode, "Caption", m_text);
			if (m_bChecked)
				global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteBoolAttr(controlNode, "Value", true);
			if (ClassName != "Normal")
				global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr(controlNode, "ClassName", this.ClassName);
			string style = m_style.CSSText;
			if (style != null && style.Length != 0)
				global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteStringAttr(controlNode, "Style", style);

			// BackStyle 1 marks a visible background; ReadXml forces Transparent when the
			// attribute is absent or has any other value.
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr(controlNode, "BackStyle", 1);
			}

			if (m_checkAlign != ContentAlignment.MiddleLeft)
			{
				global::GrapeCity.ActiveReports.Internal.ReportUtilities.WriteI4Attr(controlNode, "ContentAlign", (int)m_checkAlign);
			}

			global::GrapeCity.ActiveReports.Internal.LayoutHelper2.WritePaddingXml(controlNode, Padding);

			return true;
		}
		/// <inheritdoc/>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				// Component-changed is raised even when the base read fails, before returning
				// false.
				this.RaiseOnComponentChanged();
				return false;
			}

			// Each field is reset to its default before its read, so an attribute that is not read
			// leaves the default.
			m_text = null;
			global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadString(controlNode, "Caption", ref m_text);
			m_bChecked = false;
			global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadBool(controlNode, "Value", ref m_bChecked);
			string className = null;
			global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadString(controlNode, "ClassName", ref className);
			string style = null;
			global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadString(controlNode, "Style", ref style);
			// A missing ClassName is null here, and the setter turns it into "Normal". The class
			// is assigned before the CSS text.
			ClassName = className;
			m_style.CSSText = style;

			int i32 = 0;
			// The back color is forced to Transparent only when BackStyle is missing or not 1;
			// otherwise it stays as set by the style.
			if (!global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadInt32(controlNode, "BackStyle", ref i32) || i32 != 1)
			{
				this.BackColor = Color.Transparent;
			}

			m_checkAlign = ContentAlignment.MiddleLeft;
			// i32 is reused. A found ContentAlign value is cast directly to ContentAlignment;
			// without one, the alignment stays MiddleLeft.
			if (global::GrapeCity.ActiveReports.Internal.PropertyNames2.ReadInt32(controlNode, "ContentAlign", ref i32))
			{
				m_checkAlign = (ContentAlignment)i32;
			}

			// Goes through the Padding setter, so any negative side is clamped to zero.
			Padding = global::GrapeCity.ActiveReports.Internal.LayoutHelper2.ReadPadding(controlNode);

			RaiseOnComponentChanged();
			return true;
		}
		/// <inheritdoc/>
		protected override void QuickSave(System.IO.BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// Example flag word: a checked box with a red back color and default fore color and
			// padding gives 0x200|0x80 = 0x280, followed by one ARGB int.
			uint nFlag = 0;
			if (m_bChecked)
			{
				nFlag |= (uint)QuickSaveFlags.CHECKED;
			}
			Color bc = this.BackColor;
			if (bc != Color.Transparent && this.BackColor != Color.Empty)
			{
				nFlag |= (uint)QuickSaveFlags.BACKCOLOR;
			}
			Color fc = this.ForeColor;
			if (fc != Color.Black)
			{
				nFlag |= (uint)QuickSaveFlags.FORECOLOR;
			}
			if (Padding != PaddingEx.Empty)
			{
				nFlag |= (uint)QuickSaveFlags.PADDING;
			}

			binWriter.Write(nFlag);
			// Values follow in the fixed order back color, fore color, padding, and QuickLoad
			// reads them in that same order.
			if ((nFlag & (uint)QuickSaveFlags.BACKCOLOR) != 0)
			{
				binWriter.Write(bc.ToArgb());
			}
			if ((nFlag & (uint)QuickSaveFlags.FORECOLOR) != 0)
			{
				binWriter.Write(fc.ToArgb());
			}
			if ((nFlag & (uint)QuickSaveFlags.PADDING) != 0)
			{
				global::GrapeCity.ActiveReports.Internal.LayoutHelper2.WritePaddingBinary(binWriter, Padding);
			}
		}
		/// <inheritdoc/>
		protected override void QuickLoad(System.IO.BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			uint nFlag = binReader.ReadUInt32();
			// Both branches assign every property, so a cleared bit resets that property to its
			// default instead of keeping an earlier value.
			if ((nFlag & (uint)QuickSaveFlags.CHECKED) != 0)
			{
				Checked = true;
			}
			else
			{
				Checked = false;
			}
			if ((nFlag & (uint)QuickSaveFlags.BACKCOLOR) != 0)
			{
				BackColor = ReadColor(binReader);
			}
			else
			{
				BackColor = Color.Transparent;
			}
			if ((nFlag & (uint)QuickSaveFlags.FORECOLOR) != 0)
			{
				ForeColor = ReadColor(binReader);
			}
			else
			{
				ForeColor = Color.Black;
			}
			Padding = (nFlag & (uint)QuickSaveFlags.PADDING) != 0 ?
				global::GrapeCity.ActiveReports.Internal.LayoutHelper2.ReadPadding(binReader) : PaddingEx.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Kinsoku
		{
			get
			{
				// An explicit style kinsoku setting wins; Auto turns kinsoku on unless the wrap
				// mode is CharWrap.
				if (this.m_style.Kinsoku != MivoVia.ddKinsokuTypes.Auto)
				{
					return this.m_style.Kinsoku == MivoVia.ddKinsokuTypes.True;
				}
				return (WrapMode != global::GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap);
			}
		}

		void ISupportInitialize.BeginInit()
		{
			// Clearing the flag lets the next EndInit run its one-time color adjustment again.
			this.initialized = false;
		}

		void ISupportInitialize.EndInit()
		{
			// Re-applies the stored class to the style at the end of initialization.
			m_style.ClassName = _className;
			if (!initialized)
			{
				initialized = true;
				// An unnamed opaque black. System.Drawing.Color equality also compares names, so
				// only a fore color stored this way matches (not the named Black), and it is
				// replaced with Empty.
				System.Drawing.Color color = System.Drawing.Color.FromArgb(0, 0, 0);
				if (ForeColor == color)
				{
					ForeColor = System.Drawing.Color.Empty;
				}
			}
		}
	}
}

/*
 * Defines a report text-entry form field control that keeps its text, font, alignment and field
 * options and draws them as a text input field on a drawing canvas. A bound value is turned into
 * Text through FormatValue, which applies OutputFormat with the report's culture. Render reads the
 * same fields that the persistence methods write. The compact binary form (QuickSave/QuickLoad)
 * and the XML form (WriteXml/ReadXml) must each read back exactly what they write and in the same
 * order. Font and OutputFormat are written only to XML.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;


namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// InputFieldの制御を表すコントロール
	/// </summary>
	[DefaultSize(1.0f, 0.2f)]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Resources), "Resources.InputFieldText.bmp")]
	[LocalizedDescriptionAttribute("Desc_InputField")]
	[LocalizedDisplayNameAttribute("InputFieldTextDisplayName")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.TextEditDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	public sealed class InputFieldText : InputField, IRenderableItem, IAvailabilityInfo
	{
		/// <inheritdoc />
		protected override ControlType ControlType => ControlType.InputFieldText;
		/// <summary>
		/// Caches the culture taken from the owning SectionReport after the first lookup that finds
		/// one; until then GetCurrentCulture does not cache anything.
		/// </summary>
		private CultureInfo _cultureInfo;
		/// <summary>
		/// Each instance has its own default font. WriteXml compares against this exact reference,
		/// so the font is omitted from XML only while _font is still this object.
		/// </summary>
		private readonly Font DefaultFont = new Font("Arial", 10);
		private Font _font;
		private int _maxLength;
		private bool _multiline;
		private bool _password;
		private bool _spellCheck;
		private string _text;
		private string _outputFormat;
		private CultureInfo _currencyCulture;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public InputFieldText()
		{
			// Starting with the DefaultFont reference keeps the font out of XML until the Font
			// setter assigns another object.
			this._font = this.DefaultFont;
		}

		/// <summary>
		/// Checks if control property value should be available in UI.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="value">Value to check.</param>
		/// <returns>True if the item is available and can be selected, False otherwise.</returns>
		public bool IsPropertyValueAvailable(string propertyName, object value)
		{
			// A FontStyle value is judged by itself whatever the property name: every style except
			// Underline is offered.
			if (value is FontStyle)
			{
				var fontStyle = (FontStyle)value;
				return fontStyle != FontStyle.Underline;
			}

			// The value is compared by its string form, so the Justify member of any enum passed
			// for "Alignment" is rejected.
			if ($"{propertyName}.{value}" == "Alignment.Justify")
				return false;

			// A name with no matching property descriptor on this control counts as unavailable.
			var descr = TypeDescriptor.GetProperties(this)[propertyName];
			if (descr == null)
				return false;

			// Properties marked Browsable(false), such as CurrencyCulture, are hidden. A property
			// with no BrowsableAttribute is treated as available.
			BrowsableAttribute attribute = (BrowsableAttribute)descr.Attributes[typeof(BrowsableAttribute)];
			if (attribute != null && !attribute.Browsable)
				return false;

			return true;
		}

		#region IRenderableItem
		void IRenderableItem.SetDefaultBoundValue(object value)
		{
			// With no OutputFormat, a null or DBNull bound value sets Text to null, which Render
			// later treats as empty.
			this.Text = this.FormatValue(value);
		}
		#endregion



		/// <summary>
		/// スクリーンへの表示、印刷時の描画を行います
		/// </summary>
		/// <param name="canvas">描画先</param>
		/// <param name="location">表示位置</param>
		/// <param name="dpiX">X方向のdpi</param>
		/// <param name="dpiY">Y方向のdpi</param>
		void IRenderableItem.Render(DrawCanvas canvas, PointF location, float dpiX, float dpiY)
		{
			// The control's own location and size, shifted by the caller's location, give the page
			// rectangle the field is drawn into.
			RectangleF rect = new RectangleF(this.m_location, this.m_size);
			rect.Offset(location);

			canvas.BackColor = BackColor;

			// This writes the empty string back into the field. After the first render, WriteXml
			// emits an empty Text attribute instead of omitting it.
			if (this._text == null)
				this._text = string.Empty;

			canvas.ForeColor = ForeColor;
			canvas.WrapMode = MultiLine ? WrapMode.CharWrap : WrapMode.NoWrap;
			canvas.Font = Font;
			// Maps InputTextAlign to TextAlignment by member name, ignoring case. Enum.Parse
			// throws ArgumentException if a name has no counterpart.
			var textAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), Alignment.ToString(), true);
			canvas.TextAlignment = textAlignment;
			canvas.VerticalTextAlignment = VerticalTextAlignment.Middle;

			var textLayoutParams = new GrapeCity.ActiveReports.Core.Document.TextLayoutParams
			{
				HorizontalAlignment = textAlignment,
				VerticalAlignment = VerticalTextAlignment.Middle,
				MultiLine = this.MultiLine,
			};

			// Line feeds are normalized before layout so that line breaking in TextLayout sees one
			// line-break form.
			var normalizedContent = ARControl.NormalizeLineFeeds(this.Text);
			var layoutResult = TextLayout.Layout(normalizedContent, this.Font, rect.Width, textLayoutParams);
			var texts = layoutResult.Strings;
			// If layout yields no strings, nothing is drawn. Only the canvas colours and font have
			// been set at that point.
			if (texts == null)
				return;

			canvas.DrawTextInputField(
				rect,
				this.FieldName,
				this.ReadOnly,
				this.Required,
				this.BorderStyle,
				this.BorderWidth,
				this.BorderColor,
				this.MaxLength,
				this.MultiLine,
				this.Password,
				this.SpellCheck,
				this.Alignment,
				texts,
				this.TabIndex
				);
		}
		/// <summary>
		/// Without OutputFormat, values are passed through ToString. With a format, strings that
		/// parse as numbers are reformatted, other strings are returned as they are, and
		/// non-strings go straight to VbFunctions.Format.
		/// </summary>
		private string FormatValue(object value)
		{
			if (value == null || value is DBNull)
			{
				if (!string.IsNullOrEmpty(this._outputFormat))
				{
					// The argument is null for a null value and DBNull for DBNull, so the
					// formatter receives the missing value in its original form.
					return VbFunctions.Format((object)(value as DBNull), this._outputFormat, this.GetCurrentCulture());
				}
				return null;
			}
			else
			{
				if (string.IsNullOrEmpty(this._outputFormat))
				{
					return value.ToString();
				}
				var originValue = value as string;
				if (originValue != null)
				{
					try
					{
						double tmpResult;
						// Numeric text is parsed in the report culture with NumberStyles.Float,
						// which allows a sign, decimal point and exponent but no thousands
						// separators. For example, "12.5" becomes the double 12.5 and is then
						// formatted, while "abc" fails to parse and is returned unchanged.
						if (double.TryParse(originValue, System.Globalization.NumberStyles.Float, this.GetCurrentCulture(), out tmpResult))
						{
							var outputValue = VbFunctions.Format((object)tmpResult, this._outputFormat, this.GetCurrentCulture());
							return outputValue;
						}

						return originValue;
					}
					catch (Exception)
					{
						// If the formatter throws, the raw string is shown instead of failing the
						// bind.
						return originValue;
					}

				}

				return VbFunctions.Format(value, this._outputFormat, this.GetCurrentCulture());
			}
		}
		private CultureInfo GetCurrentCulture()
		{
			if (this._cultureInfo == null)
			{
				// Only a SectionReport owner supplies a culture. Any other owner, or none, falls
				// through to the thread culture.
				var tmpReport = m_theReport as SectionReport;
				if (tmpReport != null)
				{
					this._cultureInfo = tmpReport.GetCurrentCulture();
				}
			}

			// The fallback clones the thread's current culture on every call and is not cached, so
			// a later report culture can still be picked up.
			return this._cultureInfo ?? (CultureInfo)CultureInfo.CurrentCulture.Clone();
		}
		/// <summary>
		/// テキストの配置を取得または設定します
		/// </summary>
		[DefaultValue(InputTextAlign.Left)]
		[LocalizedDescriptionAttribute("Desc_TextBox_Alignment")]
		[Category("Appearance")]
		public InputTextAlign Alignment { get; set; }

		/// <summary>
		/// 文字列を描画するフォントを設定します
		/// </summary>
		[TypeConverter(typeof(FontTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.InputFieldTextFontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[LocalizedDescriptionAttribute("Desc_Label_Font")]
		[Category("Appearance")]
		[Browsable(true)]
		public Font Font
		{
			get { return this._font; }
			set
			{
				if (value == null)
				{
					// A null font is rejected, so Render and WriteXml can rely on _font never
					// being null after the constructor.
					throw new NotSupportedException(Resources.Exception_InputField_Invalid_Font);
				}
				// The changing and changed notifications bracket the assignment so designers can
				// record the old and new font.
				this.RaiseOnComponentChanging();
				this._font = value;
				this.RaiseOnComponentChanged();
			}
		}

		/// <summary>
		/// The maximum number of characters that can be entered into the text field.
		/// </summary>
		[DefaultValue(0)]
		[TypeConverter(typeof(IntegerTypeConverter))]
		[LocalizedDescriptionAttribute("Desc_InputField_MaxLength")]
		[Category("PDF")]
		public int MaxLength
		{
			get { return this._maxLength; }
			// Unlike Font, this and the other plain setters below raise no component-change
			// notifications.
			set { this._maxLength = value; }
		}

		/// <summary>
		/// If true, the field can contain multiple lines of text; if false, the field’s text is restricted to a single line
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescriptionAttribute("Desc_InputField_Multiline")]
		[Category("PDF")]
		public bool MultiLine
		{
			get { return this._multiline; }
			set { this._multiline = value; }
		}

		/// <summary>
		/// Passwordフィールドを示す値を取得または設定します
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescriptionAttribute("Desc_InputField_Password")]
		[Category("PDF")]
		public bool Password
		{
			get { return this._password; }
			set { this._password = value; }
		}

		/// <summary>
		/// If true, spell-checking is enabled for this text field
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescriptionAttribute("Desc_InputField_SpellCheck")]
		[Category("PDF")]
		public bool SpellCheck
		{
			get { return this._spellCheck; }
			set { this._spellCheck = value; }
		}

		/// <summary>
		/// 文字列を取得または設定します
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescriptionAttribute("Desc_InputField_Text")]
		[Category("Data")]
		public string Text
		{
			get { return this._text; }
			// Null is allowed here. Render replaces it with an empty string, and XML omits the
			// attribute while it stays null.
			set { this._text = value; }
		}

		/// <summary>
		/// The value of this property is converted using formatting specifications defined in the OutputFormat 
		/// property to return a formatted string
		/// </summary>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.InputFieldTextOutputFormatTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue((string)null)]
		[LocalizedDescriptionAttribute("Desc_TextBox_OutputFormat")]
		[Category("Appearance")]
		[Localizable(true)]
		public string OutputFormat
		{
			get { return this._outputFormat; }
			set { this._outputFormat = value; }
		}

		/// <summary>
		///  Defines the culture whose numeric formatting should be used over the current language culture.
		/// </summary>
		[DefaultValue((string)null)]
		[TypeConverter(typeof(CultureConverter))]
		[Category("Data")]
		[Localizable(true)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CultureInfo CurrencyCulture
		{
			get { return this._currencyCulture; }
			set
			{
				// CultureInfo has no equality operator overload, so this compares references.
				if (value != this._currencyCulture)
				{
					this._currencyCulture = value;
				}
			}
		}


		/// <summary>
		/// CompactレイアウトでLayOutを保存する
		/// </summary>
		/// <param name="binWriter">保存先ストリーム</param>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// Bits 6 to 11 mark which values follow. For example, MultiLine true and Text "ab"
			// give 128 | 2048 = 2176, followed by one bool and one length-prefixed string.
			var flags = 0u;
			// A MaxLength of zero is the default and is left out. Any other value, including a
			// negative one, is written.
			if (this.MaxLength != 0) flags |= (1 << 6);
			if (this.MultiLine) flags |= (1 << 7);
			if (this.Password) flags |= (1 << 8);
			if (this.SpellCheck) flags |= (1 << 9);
			if (this.Alignment != InputTextAlign.Left) flags |= (1 << 10);
			if (!string.IsNullOrEmpty(this.Text)) flags |= (1 << 11);
			binWriter.Write(flags);
			// Values are written in ascending bit order. QuickLoad must read them in this same
			// order.
			if ((flags & (1 << 6)) != 0) binWriter.Write(this.MaxLength);
			if ((flags & (1 << 7)) != 0) binWriter.Write(this.MultiLine);
			if ((flags & (1 << 8)) != 0) binWriter.Write(this.Password);
			if ((flags & (1 << 9)) != 0) binWriter.Write(this.SpellCheck);
			if ((flags & (1 << 10)) != 0) binWriter.Write((int)this.Alignment);
			if ((flags & (1 << 11)) != 0) binWriter.Write(this.Text);
		}

		/// <summary>
		/// CompactレイアウトからLayOutを読み込む
		/// </summary>
		/// <param name="binReader">読み込みストリーム</param>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			// Properties whose bit is clear keep their current values instead of being reset,
			// unlike ReadXml.
			var flags = binReader.ReadUInt32();
			if ((flags & (1 << 6)) != 0) this.MaxLength = binReader.ReadInt32();
			if ((flags & (1 << 7)) != 0) this.MultiLine = binReader.ReadBoolean();
			if ((flags & (1 << 8)) != 0) this.Password = binReader.ReadBoolean();
			if ((flags & (1 << 9)) != 0) this.SpellCheck = binReader.ReadBoolean();
			// The alignment is read back as the int written by QuickSave and cast without a range
			// check.
			if ((flags & (1 << 10)) != 0) this.Alignment = (InputTextAlign)binReader.ReadInt32();
			if ((flags & (1 << 11)) != 0) this.Text = binReader.ReadString();
		}

		/// <summary>
		/// Xmlに保存する
		/// </summary>
		/// <param name="controlNode">保存先ノード</param>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before the base data, so it remains on the node even
			// when the base write fails.
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.InputFieldText");
			if (!base.WriteXml(controlNode)) return false;
			// Each attribute is written only when it differs from the default. ReadXml resets
			// every field first, so an absent attribute reads back as the default.
			if (this._outputFormat != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "OutputFormat", this._outputFormat);
			}
			if (this._currencyCulture != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "CurrencyCulture", this._currencyCulture.Name);
			}
			if (this._maxLength != 0)
			{
				ReportUtilities.WriteI4Attr(controlNode, "MaxLength", this._maxLength);
			}
			if (this._multiline)
			{
				ReportUtilities.WriteBoolAttr(controlNode, "MultiLine", this._multiline);
			}
			if (this._password)
			{
				ReportUtilities.WriteBoolAttr(controlNode, "Password", this._password);
			}
			if (this._spellCheck)
			{
				ReportUtilities.WriteBoolAttr(controlNode, "SpellCheck", this._spellCheck);
			}
			// An empty string is still written, because only null is omitted.
			if (this._text != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "Text", this._text);
			}
			if (!System.Object.ReferenceEquals(this._font, this.DefaultFont))
			{
				ReportUtilities.WriteFontAttr(controlNode, this._font);
			}
			if (this.Alignment != InputTextAlign.Left)
			{
				ReportUtilities.WriteI4Attr(controlNode, "Alignment", (int)this.Alignment);
			}

			return true;
		}

		/// <summary>
		/// Xmlから読み込む
		/// </summary>
		/// <param name="controlNode">読み込みノード</param>
		protected override bool ReadXml(XmlNode controlNode)
		{
			// When the base read fails, listeners are still notified and this control's fields are
			// left unchanged.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}
			this._outputFormat = null;
			PropertyNames2.ReadString(controlNode, "OutputFormat", ref this._outputFormat);
			var tmpCultureName = "";
			// A missing or empty culture name gives null. An unknown name makes the CultureInfo
			// constructor throw CultureNotFoundException.
			this._currencyCulture = PropertyNames2.ReadString(controlNode, "CurrencyCulture", ref tmpCultureName)
									&& !string.IsNullOrEmpty(tmpCultureName)
									? new CultureInfo(tmpCultureName)
									: null;
			this._maxLength = 0;
			PropertyNames2.ReadInt32(controlNode, "MaxLength", ref this._maxLength);
			this._multiline = false;
			PropertyNames2.ReadBool(controlNode, "MultiLine", ref this._multiline);
			this._password = false;
			PropertyNames2.ReadBool(controlNode, "Password", ref this._password);
			this._spellCheck = false;
			PropertyNames2.ReadBool(controlNode, "SpellCheck", ref this._spellCheck);
			// Text is set to null before reading, so a node without a Text attribute clears any
			// earlier text.
			this._text = null;
			PropertyNames2.ReadString(controlNode, "Text", ref this._text);

			// Font属性
			if (!ReportUtilities.ReadFont(controlNode, ref this._font))
			{
				// If the font cannot be read, the shared DefaultFont reference is restored, so the
				// next WriteXml again omits the font.
				this._font = this.DefaultFont;
			}

			// Alignment属性
			int tmpInputAlignment = 0;
			// Left is set first, so a missing Alignment attribute resets to the default. A present
			// value is cast from int without a range check.
			this.Alignment = InputTextAlign.Left;
			if (PropertyNames2.ReadInt32(controlNode, "Alignment", ref tmpInputAlignment))
			{
				this.Alignment = (InputTextAlign) tmpInputAlignment;
			}
			// One change notification covers all the fields read above.
			RaiseOnComponentChanged();
			return true;
		}
	}
}

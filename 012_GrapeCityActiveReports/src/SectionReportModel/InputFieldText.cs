/*
 * A form text-input control for section reports, of the kind filled in inside a PDF: it holds the
 * field's options (maximum length, multiline, password, spell check, alignment, font, default text
 * and output format). A bound value enters through SetDefaultBoundValue, passes through
 * FormatValue and GetCurrentCulture, and becomes Text. Render then lays out Text with Font and
 * MultiLine and hands the resulting lines to the canvas. The options persist two ways: QuickSave
 * and QuickLoad use a compact binary form that must be read in the same order it was written, and
 * WriteXml and ReadXml store them as XML attributes.
 */
namespace GrapeCity.ActiveReports.SectionReportModel
{
	using GrapeCity.ActiveReports.Document.Drawing;

	using GrapeCity.ActiveReports.Document.Section;

	using System.Drawing;

	using System;

	using System.ComponentModel;

	using GrapeCity.ActiveReports.Internal;

	using GrapeCity.ActiveReports.Controls.Design;

	using System.ComponentModel.Design;

	using GrapeCity.ActiveReports.AR.TypeConverters;

	using System.Drawing.Design;


	using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

	using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

	using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

	/// <summary>
	/// A class for the Input field text.
	/// </summary>
	[DefaultSize(1f, (float)0.2f)]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(InputFieldText), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldText.bmp")]
	[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_InputField")]
	[global::GrapeCity.ActiveReports.Internal.DisplayNameKey("InputFieldTextDisplayName")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportInputFieldTextDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	public sealed class InputFieldText : InputField, IRenderableControl, IAvailabilityInfo
	{
		/// <summary>
		/// _cultureInfo is a cache filled by GetCurrentCulture and never cleared here. _text may be
		/// null until Render or a binding sets it.
		/// </summary>
		System.Globalization.CultureInfo _cultureInfo; GrapeCity.ActiveReports.Document.Drawing.Font _font; int _maxLength; bool _multiline; bool _password; bool _spellCheck; string _text; string _outputFormat; System.Globalization.CultureInfo _currencyCulture;
		/// <summary>
		/// This default is a separate object per instance, and WriteXml compares fonts by reference
		/// against it. A font with equal values but a different object is therefore still written.
		/// </summary>
		private readonly Font DefaultFont = new Font("Arial", (float)10);
		/// <summary>
		/// Gets control type
		/// </summary>
		protected override ControlType ControlType
		{
			get
			{
				return ControlType.InputFieldText;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public InputFieldText()
		{
			// Starting from the default instance lets WriteXml omit the font attribute until
			// another Font object is assigned.
			_font = DefaultFont;
		}

		/// <summary>
		/// Alignment of the text.
		/// </summary>
		[System.ComponentModel.DefaultValue(InputTextAlign.Default)]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_TextBox_Alignment")]
		[System.ComponentModel.Category("Appearance")]
		public InputTextAlign Alignment { get; set; }

		/// <summary>
		/// Font of the text in input field.
		/// </summary>
		[TypeConverter(typeof(InputFieldTextFontConverter))]
		[EditorAttribute("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.InputFieldTextFontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Label_Font")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[NotifyParentProperty(true)]
		public Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				if ((object)value == null)
					throw new NotSupportedException(Resources.Exception_InputField_Invalid_Font);
				// Only units other than these three pass; for example, a font measured in points
				// is accepted.
				if (value.Unit == GraphicsUnit.Millimeter || value.Unit == GraphicsUnit.Inch || value.Unit == GraphicsUnit.Pixel)
				{
					throw new NotSupportedException(string.Format(Resources.CSSException_InvalidFontUnits, value.Unit));
				}
				// Validation throws before Changing is raised, so a rejected font triggers no
				// change notifications.
				RaiseOnComponentChanging();
				_font = value;
				RaiseOnComponentChanged();
			}
		}

		/// <summary>
		/// Maximum length of the text.
		/// </summary>
		[System.ComponentModel.DefaultValue((int)0)]
		[TypeConverter(typeof(MaxLengthConverter))]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_InputField_MaxLength")]
		[System.ComponentModel.Category("PDF")]
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				// No range check is done here; 0 counts as the default, and neither save format
				// writes it.
				_maxLength = value;
			}
		}

		/// <summary>
		/// Indicates whether multiline input field.
		/// </summary>
		[System.ComponentModel.DefaultValue((bool)false)]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_InputField_Multiline")]
		[System.ComponentModel.Category("PDF")]
		public bool MultiLine
		{
			get
			{
				return _multiline;
			}
			set
			{
				_multiline = value;
			}
		}

		/// <summary>
		/// Indicate whether the text is password.
		/// </summary>
		[System.ComponentModel.DefaultValue((bool)false)]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_InputField_Password")]
		[System.ComponentModel.Category("PDF")]
		public bool Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}

		/// <summary>
		/// Indicates whether enabling spell check.
		/// </summary>
		[System.ComponentModel.DefaultValue((bool)false)]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_InputField_SpellCheck")]
		[System.ComponentModel.Category("PDF")]
		public bool SpellCheck
		{
			get
			{
				return _spellCheck;
			}
			set
			{
				_spellCheck = value;
			}
		}

		/// <summary>
		/// Gets or sets the Text representing default field value in the dialog.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_InputField_Text")]
		[System.ComponentModel.Category("Data")]
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		/// <summary>
		/// Gets or sets the OutputFormat of the <see cref="T:GrapeCity.ActiveReports.SectionReportModel.InputFieldText"/>. This property is used when binding to field 
		/// and specifies number/currency/date/time format string.
		/// </summary>
		[System.ComponentModel.Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.InputFieldTextOutputFormatTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[System.ComponentModel.DefaultValue((string)null)]
		[global::GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_TextBox_OutputFormat")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Localizable(true)]
		public string OutputFormat
		{
			get
			{
				return _outputFormat;
			}
			set
			{
				_outputFormat = value;
			}
		}

		/// <summary>
		/// Gets or sets an assembly-level culture setting.
		/// </summary>
		[System.ComponentModel.DefaultValue((string)null)]
		[System.ComponentModel.TypeConverter(typeof(CultureStringConverter))]
		[System.ComponentModel.Category("Data")]
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public System.Globalization.CultureInfo CurrencyCulture
		{
			get
			{
				// Returns null when no culture has been set or loaded. FormatValue does not read
				// this value; it uses GetCurrentCulture instead.
				if ((System.Object)_currencyCulture == null)
				{
					return null;
				}
				return _currencyCulture;
			}
			set
			{
				// The field is replaced only for a different reference, and unlike Font no change
				// notifications are raised.
				if ((System.Object)value != (System.Object)_currencyCulture)
				{
					_currencyCulture = value;
				}
			}
		}

		/// <summary>
		/// Returns whether to enable the property.
		/// </summary>
		/// <param name="propertyName">The name of the property to be checked.</param>
		/// <param name="value">The value to be checked.</param>
		/// <returns>Whether to enable the property</returns>
		public bool IsPropertyValueAvailable(string propertyName, object value)
		{
			// Font styles are checked before the property name is, so every style except exactly
			// Underline is allowed. A combined value such as Bold|Underline is not equal to
			// Underline and returns true.
			if (value is FontStyle)
			{
				var style = (FontStyle)value;
				return (style != FontStyle.Underline);
			}
			else if (propertyName == "Alignment")
			{
				// Justify is refused by comparing the value's string form, so value must be
				// non-null here. Any other property name or value is allowed.
				if (value.ToString() == "Justify")
					return false;
			}
			return true;
		}

		/// <summary>
		/// Accepts default binding value
		/// </summary>
		void IRenderableControl.SetDefaultBoundValue(object val)
		{
			// The result can be null when val is null or DBNull and no OutputFormat is set.
			Text = FormatValue(val);
		}


		/// <summary>
		/// Renders a control.
		/// </summary>
		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// Builds the control's rectangle and shifts it by pageOffset into page coordinates;
			// startPos and endPos are not used.
			RectangleF contentBounds = new RectangleF(this.m_location, this.m_size);
			contentBounds.Offset(pageOffset);
			page.BackColor = this.BackColor;
			// Turning null into an empty string also changes saved state: WriteXml then writes
			// Text="" instead of omitting the attribute.
			if (_text == null)
				_text = string.Empty;
			page.ForeColor = this.ForeColor;
			// Multiline fields wrap by character; single-line fields never wrap.
			page.WrapMode = MultiLine ? WrapMode.CharWrap : WrapMode.NoWrap;
			page.Font = this.Font;
			// Maps InputTextAlign to TextAlignment by name, ignoring case. A name that
			// TextAlignment lacks makes Enum.Parse throw ArgumentException.
			TextAlignment alignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), Alignment.ToString(), true);
			page.TextAlignment = alignment;
			page.VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle;
			var p = new Core.Document.TextLayoutParams()
			{
				HorizontalAlignment = alignment,
				VerticalAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle,
				MultiLine = MultiLine,
			};
			// Line feeds are normalized first, and the layout width is the content width, so the
			// lines given to the canvas are already broken to fit.
			var text = ARControl.NormalizeLineFeeds(Text);
			var layoutResult = TextLayout.Layout(text, Font, contentBounds.Width, p);
			var lines = layoutResult.Strings;
			// Without laid-out lines nothing is drawn, not even the field's border.
			if (lines == null)
				return;
			page.DrawTextInputField(contentBounds, FieldName, ReadOnly, Required, BorderStyle, BorderWidth, BorderColor, MaxLength, MultiLine, Password, SpellCheck, Alignment, lines, TabIndex);
		}

		/// <summary>
		/// Without OutputFormat, non-null values become ToString() and null or DBNull becomes null.
		/// With a format, strings are first parsed as doubles: for example, "1234.5" is formatted
		/// as the number 1234.5, while "abc" fails to parse and is returned unchanged. Non-string
		/// values go straight to ValueFormatter.
		/// </summary>
		private string FormatValue(object value)
		{
			if (value == null || value is System.DBNull)
			{
				if (!string.IsNullOrEmpty(_outputFormat))
				{
					// The "as" cast passes DBNull through and leaves null as null, so the
					// formatter sees the original empty value.
					return GrapeCity.ActiveReports.Internal.ValueFormatter.Format((object)(value as System.DBNull), _outputFormat, GetCurrentCulture());
				}
				return null;
			}

			if (string.IsNullOrEmpty(_outputFormat))
				return value.ToString();

			var vstr = value as string;
			if (vstr != null)
			{
				// If parsing or formatting throws, the raw string is kept instead of the exception
				// escaping the binding.
				try
				{
					double val;
					if (double.TryParse(vstr, System.Globalization.NumberStyles.Float, GetCurrentCulture(), out val))
					{
						return GrapeCity.ActiveReports.Internal.ValueFormatter.Format((object)val, _outputFormat, GetCurrentCulture());
					}
					else
					{
						return vstr;
					}
				}
				catch (Exception)
				{
					return vstr;
				}
			}
			else
			{
				return GrapeCity.ActiveReports.Internal.ValueFormatter.Format((object)value, _outputFormat, GetCurrentCulture());
			}
		}

		/// <summary>
		/// The culture is cached only once a SectionReport supplies it. If the control has no such
		/// report, each call returns a fresh copy of the thread culture, so a report attached later
		/// is still consulted.
		/// </summary>
		private System.Globalization.CultureInfo GetCurrentCulture()
		{
			if (_cultureInfo == null)
			{
				SectionReport report = this.m_theReport as SectionReport;
				if (report != null)
				{
					_cultureInfo = report.GetCurrentCulture();
				}
			}
			// Clone returns a writable copy, so changes to it leave the thread's own culture
			// untouched.
			return _cultureInfo ?? (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
		}

		/// <summary>
		/// Saves control-specific information in a compact binary format.
		/// </summary>
		/// <param name="binWriter">BinaryWriter where the control information is saved.</param>
		protected override void QuickSave(System.IO.BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// Each set bit marks one non-default value that follows the flag word. For example,
			// MultiLine true with Text "abc" gives 0x80|0x800 = 0x880, followed by the bool and
			// then the string. OutputFormat, CurrencyCulture and Font are not part of this form.
			uint flags = 0;
			if (MaxLength != 0)
				flags |= 0x40;
			if (MultiLine)
				flags |= 0x80;
			if (Password)
				flags |= 0x100;
			if (SpellCheck)
				flags |= 0x200;
			if (Alignment != InputTextAlign.Default)
				flags |= 0x400;
			if (!string.IsNullOrEmpty(Text))
				flags |= 0x800;
			// The flags go out as a 4-byte uint, which QuickLoad reads back with ReadUInt32 after
			// the base data.
			binWriter.Write(flags);
			if ((flags & 0x40) != 0)
				binWriter.Write(MaxLength);
			if ((flags & 0x80) != 0)
				binWriter.Write(MultiLine);
			if ((flags & 0x100) != 0)
				binWriter.Write(Password);
			if ((flags & 0x200) != 0)
				binWriter.Write(SpellCheck);
			if ((flags & 0x400) != 0)
				binWriter.Write((int)Alignment);
			if ((flags & 0x800) != 0)
				binWriter.Write(Text);
		}

		/// <summary>
		/// Loads control-specific information in a compact binary format.
		/// </summary>
		/// <param name="binReader">BinaryReader where the control information is saved.</param>
		protected override void QuickLoad(System.IO.BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			// The values must be read in the same bit order QuickSave wrote them. Properties whose
			// bit is clear keep their current values, unlike ReadXml, which resets them.
			uint flags = binReader.ReadUInt32();
			if ((flags & 0x40) != 0)
				MaxLength = binReader.ReadInt32();
			if ((flags & 0x80) != 0)
				MultiLine = binReader.ReadBoolean();
			if ((flags & 0x100) != 0)
				Password = binReader.ReadBoolean();
			if ((flags & 0x200) != 0)
				SpellCheck = binReader.ReadBoolean();
			if ((flags & 0x400) != 0)
				Alignment = (InputTextAlign)binReader.ReadInt32();
			if ((flags & 0x800) != 0)
				Text = binReader.ReadString();
		}

		/// <summary>
		/// Saves control object's properties in xml
		/// </summary>
		/// <param name="controlNode">Parent XML node.</param>
		/// <returns>True in case of success.</returns>
		protected override bool WriteXml(System.Xml.XmlElement controlNode)
		{
			// The Type attribute is written before the base properties, so it stays on the node
			// even if base.WriteXml fails.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.InputFieldText");

			if (!base.WriteXml(controlNode)) // write base properties
				return false;

			// write properties
			if (_outputFormat != null)
			{
				PlatformInfo.WriteStringAttr(controlNode, "OutputFormat", _outputFormat);
			}
			// Only the culture name is stored, and ReadXml rebuilds the CultureInfo from it.
			if (_currencyCulture != null)
			{
				PlatformInfo.WriteStringAttr(controlNode, "CurrencyCulture", _currencyCulture.Name);
			}
			if (_maxLength != 0)
			{
				PlatformInfo.WriteI4Attr(controlNode, "MaxLength", _maxLength);
			}
			if (_multiline)
			{
				PlatformInfo.WriteBoolAttr(controlNode, "MultiLine", _multiline);
			}
			if (_password)
			{
				PlatformInfo.WriteBoolAttr(controlNode, "Password", _password);
			}
			if (_spellCheck)
			{
				PlatformInfo.WriteBoolAttr(controlNode, "SpellCheck", _spellCheck);
			}
			// Null text is omitted, but an empty string is written.
			if (_text != null)
			{
				PlatformInfo.WriteStringAttr(controlNode, "Text", _text);
			}
			if ((object)_font != (object)DefaultFont)
			{
				PlatformInfo.WriteFontAttr(controlNode, _font);
			}
			if (Alignment != InputTextAlign.Default)
			{
				PlatformInfo.WriteI4Attr(controlNode, "Alignment", (int)Alignment);
			}

			return true;
		}

		/// <summary>
		/// Loads control object's properties from XML
		/// </summary>
		/// <param name="controlNode">XML node holding the control's properties.</param>
		/// <returns>True in case of success.</returns>
		protected override bool ReadXml(System.Xml.XmlNode controlNode)
		{
			// Change notification is still raised when base reading fails, but this class's fields
			// are left as they were.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			// Each field is reset to its default before its attribute is read, so an attribute
			// missing from the node clears any earlier value.
			_outputFormat = null;
			XmlAttributeReader.ReadString(controlNode, "OutputFormat", ref _outputFormat);
			string currencyCulture = "";
			// A missing or empty name gives null. A name the runtime does not recognize makes the
			// CultureInfo constructor throw CultureNotFoundException.
			_currencyCulture = XmlAttributeReader.ReadString(controlNode, "CurrencyCulture", ref currencyCulture) && !string.IsNullOrEmpty(currencyCulture) ? new System.Globalization.CultureInfo(currencyCulture) : null;
			_maxLength = 0;
			XmlAttributeReader.ReadInt32(controlNode, "MaxLength", ref _maxLength);
			_multiline = false;
			XmlAttributeReader.ReadBool(controlNode, "MultiLine", ref _multiline);
			_password = false;
			XmlAttributeReader.ReadBool(controlNode, "Password", ref _password);
			_spellCheck = false;
			XmlAttributeReader.ReadBool(controlNode, "SpellCheck", ref _spellCheck);
			_text = null;
			XmlAttributeReader.ReadString(controlNode, "Text", ref _text);
			// The font is read straight into the field, bypassing the unit checks in the Font
			// setter. If no font is found, the shared default instance is restored so WriteXml
			// keeps omitting the font.
			if (!PlatformInfo.ReadFont(controlNode, ref _font))
				_font = DefaultFont;
			int alignment = 0;
			Alignment = InputTextAlign.Default;
			if (XmlAttributeReader.ReadInt32(controlNode, "Alignment", ref alignment))
			{
				Alignment = (InputTextAlign)alignment;
			}

			// Only Changed is raised here, with no matching Changing, because the fields were
			// assigned directly.
			RaiseOnComponentChanged();
			return true;
		}
	}
}

using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System.IO;
using System.Xml;
using System.ComponentModel.Design;
using System;
using System.Globalization;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	///Represents a control that accepts user input.
	/// </summary>
	[DefaultSize(1f,0.2f)]
	[ToolboxItem(false)]
    [ToolboxBitmap(typeof(Resources), "Resources.InputFieldText.bmp")]
	[DescriptionResource("Desc_InputField")]
	[DisplayNameResource("InputFieldTextDisplayName")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.TextEditDesigner, SOLDENIX.ActiveReports.Design.Win, Version="+GrapeCity.ActiveReports.Core.VersionConstants.VersionNoSuffix+", Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	public sealed class InputFieldText : InputField, IRenderable, IAvailabilityInfo
	{
		private CultureInfo _cultureInfo;
        private Font _font;
		private int _maxLength;
		private bool _multiline;
		private bool _password;
		private bool _spellCheck;
		private string _text;
		private string _outputFormat;
        private readonly Font DefaultFont = new Font("Arial", 10);

		/// <summary>
		/// Defines horizontal alignment of content of the control.
		/// </summary>
		/// <value>
		/// Constant defining horizontal alignment of the control's content.
		/// </value>
		/// <remarks>
		/// The value of this property will be ignored if the <see cref="MultiLine"/> property is set to true.
		/// </remarks>
		[DefaultValue(InputTextAlign.Left)]
		[DescriptionResource("Desc_TextBox_Alignment")]
		[Category("Appearance")]
		public InputTextAlign Alignment { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="InputFieldText"/> class.
		/// </summary>
		public InputFieldText(): base()
		{
            // The shared default instance is kept by reference here. WriteXml uses that reference
            // to decide whether to omit the font.
            _font = DefaultFont;
		}

		/// <summary>
		/// Gets a value indicating whether the given property value is available in the designer.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="value">Property value.</param>
		/// <returns>True if the property value is available, false if it is not available.</returns>
		public bool IsPropertyValueAvailable(string propertyName, object value)
		{
			// Any FontStyle value other than plain Underline is offered. Underline alone is hidden
			// in the designer.
			if (value is FontStyle)
			{
				var style = (FontStyle)value;
				return style != FontStyle.Underline;
			}

			// This matches only the Justify value of the Alignment property. The same value on
			// other properties falls through to the checks below.
			if (String.Format("{0}.{1}", propertyName, value) == "Alignment.Justify")
			{
				return false;
			}

			// Properties unknown to the type descriptor, or marked non-browsable, are reported as
			// unavailable.
			var descriptor = TypeDescriptor.GetProperties(this)[propertyName];
			if (descriptor == null)
			{
				return false;
			}

			var browsable = (BrowsableAttribute)descriptor.Attributes[typeof(BrowsableAttribute)];
			if (browsable != null && !browsable.Browsable)
			{
				return false;
			}

			return true;
		}

		void IRenderable.SetDefaultBoundValue(Object v)
		{
			Text = FormatValue(v);
		}

		void IRenderable.Render(DrawCanvas pc, PointF pointOffset, float fParentWidth, float fHeight)
		{
			var rc = new RectangleF(m_location, m_size);
			rc.Offset(pointOffset);

			pc.BackColor = BackColor;
			// A null text is replaced with an empty string in the field itself. After the first
			// render, Text returns "" instead of null.
			if (this._text == null)
				this._text = String.Empty;
			pc.ForeColor = this.ForeColor;
            pc.WrapMode = MultiLine ? WrapMode.WordWrap : WrapMode.NoWrap;
			pc.Font = this.Font;

			// The enum is converted by name, not by number, so every InputTextAlign name must also
			// exist in TextAlignment (case is ignored). A name with no match makes Enum.Parse
			// throw an ArgumentException while rendering.
			var alignment = (TextAlignment)Enum.Parse(typeof (TextAlignment), Alignment.ToString(), true);
			pc.TextAlignment = alignment;
			pc.VerticalTextAlignment = VerticalTextAlignment.Middle;
			var param = new Core.Document.TextLayoutParams{
				HorizontalAlignment = alignment,
				VerticalAlignment = VerticalTextAlignment.Middle,
				MultiLine = MultiLine
			};
			// Line feeds are normalized before layout, so mixed line-ending styles in bound data
			// split into lines the same way.
			var value = NormalizeLineFeeds(Text);
			Core.Document.TextLayoutResult result = TextLayout.Layout(value, Font, rc.Width, param);
			var textLines = result.Strings;
			// If layout produces no lines, nothing is drawn for the field, even though the colors
			// were already set on the canvas.
			if (textLines == null)
				return;

			pc.DrawTextInputField(
				rc,
				FieldName,
				ReadOnly, Required, BorderStyle,
				BorderWidth, BorderColor, MaxLength, MultiLine, Password, SpellCheck,
				Alignment,
				textLines, TabIndex);
		}


		private String FormatValue(Object v)
		{
			if (v == null || v is System.DBNull)
			{
				// A null or DBNull value with a format set is still passed to the formatter.
				// Without a format, it yields a null Text.
				if (!String.IsNullOrEmpty(this._outputFormat))
				{
					return TextFormatter.Format(v as System.DBNull, this._outputFormat, GetCurrentCulture());
				}
				return null;
			}

			if (String.IsNullOrEmpty(this._outputFormat))
				return v.ToString();

			var s = v as string;

			if (s != null)
			{
				try
				{
					double d;
					// A string that parses as a number in the report culture is formatted as a
					// double. Any other string is returned unchanged, as it is if parsing or
					// formatting throws.
					if (Double.TryParse(s, NumberStyles.Float, GetCurrentCulture(), out d))
						return TextFormatter.Format(d, this._outputFormat, GetCurrentCulture());
					return s;
				}
				catch (Exception)
				{
					return s;
				}
			}
			return TextFormatter.Format(v, this._outputFormat, GetCurrentCulture());
		}

		private CultureInfo GetCurrentCulture()
		{
			// The culture is cached only once it has been found on a SectionReport. Until then
			// each call falls back again, so a report attached later is still picked up.
			if (_cultureInfo == null)
			{
				var section = m_theReport as SectionReport;
				if (section != null)
				{
					_cultureInfo = section.GetCurrentCulture();
				}
			}

			// The fallback is a clone, so formatting never works on the shared current-culture
			// object.
			return _cultureInfo ?? (CultureInfo) CultureInfo.CurrentCulture.Clone();
		}

        /// <summary>
        /// Gets or sets the <see cref="Font"/> for the text of the control.
        /// </summary>
        /// <exception cref="NotSupportedException">The value is null or uses unsupported units.</exception>
        /// <value>
        /// value of type <see cref="Font"/>
        /// </value>
		[TypeConverter(typeof (FontTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.InputFieldTextFontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version="+GrapeCity.ActiveReports.Core.VersionConstants.VersionNoSuffix+", Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionResource("Desc_Label_Font")]
		[Category("Appearance")]
		[Browsable(true)]
        public Font Font
        {
            get { return _font; }
            set
            {
                if (value == null)
                {
                    throw new NotSupportedException(Resources.Exception_InputField_Invalid_Font);
                }
                // Document, Display and World units are rejected. Only absolute units such as
                // points or pixels are accepted for the field font.
                if ((value.Unit == Document.Drawing.GraphicsUnit.Document) || (value.Unit == Document.Drawing.GraphicsUnit.Display) || (value.Unit == Document.Drawing.GraphicsUnit.World))
                {
                    throw new NotSupportedException(string.Format(Resources.CSSException_InvalidFontUnits, value.Unit));
                }
                // Changing and changed are raised around the assignment so that designer undo and
                // serialization record the font change.
                RaiseOnComponentChanging();
                _font = value;
                RaiseOnComponentChanged();
            }
        }

		/// <summary>
		/// Limits the number of characters typed in the control.
		/// </summary>
		/// <remarks>
		/// If this property is set to 0, there is no limit on the number of characters in the control.
		/// </remarks>
		[DefaultValue(0)]
		[TypeConverter(typeof(MaxLengthTypeConverter))]
		[DescriptionResource("Desc_InputField_MaxLength")]
		[Category("PDF")]
		public int MaxLength
		{
			get { return _maxLength; }
			set { _maxLength = value; }
		}

		/// <summary>
		/// Gets or sets the value defining whether the control can span multiple lines of text.
		/// </summary>
		/// <remarks>
		/// To produce a valid PDF with more than one line of text in the control, set the height of the control greater than the height of one line of text.
		/// </remarks>
		[DefaultValue(false)]
		[DescriptionResource("Desc_InputField_Multiline")]
		[Category("PDF")]
		public bool MultiLine
		{
			get { return _multiline; }
			set { _multiline = value; }
		}

		/// <summary>
		/// Gets or sets the value defining whether the control displays asterisks when a user types in the control.
		/// </summary>
		[DefaultValue(false)]
		[DescriptionResource("Desc_InputField_Password")]
		[Category("PDF")]
		public bool Password
		{
			get { return _password; }
			set { _password = value; }
		}

		/// <summary>
		/// Gets or sets the value defining whether spell-checking is performed when a user types in the control.
		/// </summary>
		[DefaultValue(false)]
		[DescriptionResource("Desc_InputField_SpellCheck")]
		[Category("PDF")]
		public bool SpellCheck
		{
			get { return _spellCheck; }
			set { _spellCheck = value; }
		}

		/// <summary>
		/// Gets or sets the text for the control.
		/// </summary>
		/// <value>
		/// value of type <see cref="string"/>.
		/// </value>
		[DefaultValue("")]
		[DescriptionResource("Desc_InputField_Text")]
		[Category("Data")]
		public string Text
		{
			get { return this._text; }
			set
			{
				this._text = value;
			}
		}

		/// <summary>
		/// Gets or sets the text format used to format the value of the bound control in rendering.
		/// </summary>
		/// <value>
		/// The text format  used to format the value of the bound control in rendering.
		/// </value>
		/// <remarks>
		/// Some formatting codes are culture specific, such as numeric and date/time formatting codes.
		/// </remarks>
		[DefaultValue(null)]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.InputFieldTextOutputFormatTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version="+GrapeCity.ActiveReports.Core.VersionConstants.VersionNoSuffix+", Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionResource("Desc_TextBox_OutputFormat")]
		[Category("Appearance")]
		[Localizable(true)]
		public string OutputFormat
		{
			get { return this._outputFormat; }
			set
			{
				this._outputFormat = value;
			}
		}

		/// <summary>
		///  Gets or sets the culture-specific currency formatting information for the field.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(CultureTypeConverter))]
		[Category("Data")]
		[Localizable(true)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CultureInfo CurrencyCulture
		{
			get { return _currencyCulture; }
			set
			{
				// This compares references, so assigning a different but equal CultureInfo object
				// still replaces the stored one.
				if (!ReferenceEquals(value, _currencyCulture))
				{
					_currencyCulture = value;
				}
			}
		}

		/// <summary>
		/// Gets the control type.
		/// </summary>
		/// <value>ControlType enum.</value>
		protected override ControlType ControlType
		{
			get { return ControlType.InputFieldText; }
		}

		/// <summary>
		/// Serializes the object's data to a BinaryWriter.
		/// </summary>
		/// <param name="binWriter">Writer to be used.</param>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);

			UInt32 dwFlags = 0;

			// MaxLength 0 means no limit and is the default, so it is not stored.
			if (MaxLength != 0)
				dwFlags |= 0x00000040;
			if (MultiLine != false)
				dwFlags |= 0x00000080;
			if (Password != false)
				dwFlags |= 0x00000100;
			if (SpellCheck != false)
				dwFlags |= 0x00000200;
			if (Alignment != InputTextAlign.Left)
				dwFlags |= 0x00000400;
			if (!string.IsNullOrEmpty(Text))
				dwFlags |= 0x00000800;

			// The flag word is written before any value, and QuickLoad reads the values in the
			// same bit order. Only values that differ from their defaults are written. For
			// example, MaxLength 5 with Password on gives 0x140, followed by Int32 5 and then
			// Boolean true. Any new bit has to be added at the same position in both methods.
			binWriter.Write(dwFlags);

			if ((dwFlags & 0x00000040) != 0)
				binWriter.Write(MaxLength);
			if ((dwFlags & 0x00000080) != 0)
				binWriter.Write(MultiLine);
			if ((dwFlags & 0x00000100) != 0)
				binWriter.Write(Password);
			if ((dwFlags & 0x00000200) != 0)
				binWriter.Write(SpellCheck);
			if ((dwFlags & 0x00000400) != 0)
				binWriter.Write((Int32)Alignment);
			if ((dwFlags & 0x00000800) != 0)
				binWriter.Write(Text);
		}

		/// <summary>
		/// Deserializes from the BinaryReader to this instance of object.
		/// </summary>
		/// <param name="binReader">Reader containing serialized data.</param>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);

			// A cleared bit leaves the current property value in place rather than resetting it.
			// The flags must match QuickSave exactly, or every read after the mismatch is shifted.
			UInt32 dwFlags = binReader.ReadUInt32();

			if ((dwFlags & 0x00000040) != 0)
				MaxLength = binReader.ReadInt32();
			if ((dwFlags & 0x00000080) != 0)
				MultiLine = binReader.ReadBoolean();
			if ((dwFlags & 0x00000100) != 0)
				Password = binReader.ReadBoolean();
			if ((dwFlags & 0x00000200) != 0)
				SpellCheck = binReader.ReadBoolean();
			if ((dwFlags & 0x00000400) != 0)
				Alignment = (InputTextAlign)binReader.ReadInt32();
			if ((dwFlags & 0x00000800) != 0)
				Text = binReader.ReadString();
		}

		/// <summary>
		/// Serializes this instance of object to the XML.
		/// </summary>
		/// <param name="controlNode">Xml element.</param>
		/// <returns>True if object is succesfully serialized.</returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before the base data, so the element is tagged even if
			// the base write fails.
			ReportHelpers.WriteStringAttr(controlNode, "Type", "AR.InputFieldText");

			if(! base.WriteXml(controlNode))
				return false;
			// Attributes are written only for non-default values. ReadXml relies on a missing
			// attribute meaning the default.
			if (_outputFormat != null)
			{
				ReportHelpers.WriteStringAttr(controlNode, "OutputFormat", this._outputFormat);
			}
			if (_currencyCulture != null)
			{
				ReportHelpers.WriteStringAttr(controlNode, "CurrencyCulture", this._currencyCulture.Name);
			}
			if (MaxLength != 0)
			{
				ReportHelpers.WriteI4Attr(controlNode, "MaxLength", this.MaxLength);
			}
			if (MultiLine != false)
			{
				ReportHelpers.WriteBoolAttr(controlNode, "MultiLine", this.MultiLine);
			}
			if (Password != false)
			{
				ReportHelpers.WriteBoolAttr(controlNode, "Password", this.Password);
			}
			if (SpellCheck != false)
			{
				ReportHelpers.WriteBoolAttr(controlNode, "SpellCheck", this.SpellCheck);
			}
			// An empty Text is still written, unlike in QuickSave, which skips empty strings. Only
			// null is omitted here.
			if (_text != null)
			{
				ReportHelpers.WriteStringAttr(controlNode, "Text", this._text);
			}
            // This is a reference comparison with this instance's own DefaultFont. Only the
            // untouched default skips the font attribute. An assigned font that is equal in value
            // but a different object is still written.
            if (!ReferenceEquals(_font, DefaultFont))
            {
                ReportHelpers.WriteFontAttr(controlNode, _font);
            }
			if (Alignment != InputTextAlign.Left)
			{
				ReportHelpers.WriteI4Attr(controlNode, "Alignment", (Int32)this.Alignment);
			}

			return true;
		}

		/// <summary>
		/// Deserializes from the XML to this instance of object.
		/// </summary>
		/// <param name="controlNode">Xml element.</param>
		/// <returns>True if object is succesfully deserialized.</returns>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if(! base.ReadXml(controlNode))
			{
				// Change listeners are notified even when the base read fails, so the designer
				// still sees whatever state was partly loaded.
				this.RaiseOnComponentChanged();
				return false;
			}

			string s;

            // Each field is reset to its default before its attribute is read. A missing attribute
            // therefore gives the default rather than keeping a value from an earlier load.
            this._outputFormat = null;
			XmlAttributeReader.ReadString(controlNode, "OutputFormat", ref this._outputFormat);
			s = "";
			// A missing or empty name gives a null culture. A name the runtime does not know makes
			// the CultureInfo constructor throw.
			this._currencyCulture = XmlAttributeReader.ReadString(controlNode, "CurrencyCulture", ref s) &&
                       !string.IsNullOrEmpty(s)
				? new CultureInfo(s)
				: null;

			this._maxLength = 0;
			XmlAttributeReader.ReadInt32(controlNode, "MaxLength", ref this._maxLength);
			this._multiline = false;
			XmlAttributeReader.ReadBool(controlNode, "MultiLine", ref this._multiline);
			this._password = false;
			XmlAttributeReader.ReadBool(controlNode, "Password", ref this._password);
			this._spellCheck = false;
			XmlAttributeReader.ReadBool(controlNode, "SpellCheck", ref this._spellCheck);
			this._text = null;
			XmlAttributeReader.ReadString(controlNode, "Text", ref this._text);

            // If no font attribute is present, the shared DefaultFont instance is restored. This
            // keeps the reference check in WriteXml able to skip it on the next save.
            if (!ReportHelpers.ReadFont(controlNode, ref this._font))
            {
                this._font = DefaultFont;
            }

			var tmp = 0;
			// Alignment is reset to Left first, so an element without the attribute loads as Left.
			Alignment = InputTextAlign.Left;
			if(XmlAttributeReader.ReadInt32(controlNode, "Alignment", ref tmp))
				Alignment = (InputTextAlign) tmp;

			this.RaiseOnComponentChanged();

			return true;
		}

		private CultureInfo _currencyCulture;
	}
}

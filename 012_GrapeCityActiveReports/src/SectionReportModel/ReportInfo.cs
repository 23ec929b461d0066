/*
 * Displays a text template whose {PageNumber}, {PageCount} and {RunDateTime...} tokens are filled
 * in during report processing, then measures, splits and draws the result. The template is kept in
 * formatString and the working text in m_text. FormatString, Reset, ReadXml and
 * SetDefaultBoundValue copy the template back into m_text. SetPageNValue, SetPageMValue and
 * SetDateField replace tokens inside m_text in place, so a replaced token stays replaced until the
 * next copy. Appearance properties read and write a ControlStyle bound to a style sheet, and the
 * line height is cached until the font or sheet changes. FlexSize, CalcCut, CanCut and Render work
 * with page layout to resize and split the control; QuickSave/QuickLoad and WriteXml/ReadXml
 * persist the settings, writing only non-default values.
 */
using System;
using System.Drawing;
using MivoVia;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.AR.TypeConverters;

namespace GrapeCity.ActiveReports.SectionReportModel {
	/// <summary>
	/// The ReportInfo control represents a ReportInfo object.
	/// </summary>
	[DefaultSize(1f, 0.2f)]
	[DefaultProperty("Text")]
	[System.Drawing.ToolboxBitmap(typeof(ReportInfo), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ReportInfo.bmp")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportInfoDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[System.ComponentModel.ToolboxItem(false), DescriptionKey("Desc_ReportInfo")]
	[DisplayNameKey("ReportInfoDisplayName")]
	public sealed class ReportInfo : ARControl, IRenderableControl, ISupportInitialize {

		#region field
		/// <summary>
		/// Reset by BeginInit and set by the first EndInit after it, so the ForeColor check in
		/// EndInit runs once per BeginInit/EndInit pair.
		/// </summary>
		bool initialized;

		private bool m_multiLine = true;
		/// <summary>
		/// Working text returned by Text: a copy of formatString whose tokens are replaced in place
		/// as page numbers, page counts and run dates become available.
		/// </summary>
		private string m_text;
		/// <summary>
		/// Template text with tokens; it is never an empty string, because the FormatString setter
		/// stores empty input as null.
		/// </summary>
		private string formatString;
		private bool rightToLeft = false;
		private bool m_bCanGrow = true;
		private bool m_bCanShrink = false;
		private readonly ControlStyle m_style;
		/// <summary>
		/// Starts as PageCount rather than None, so QuickSave sets the SUMMARYTYPE flag unless this
		/// is changed.
		/// </summary>
		private SummaryType m_smType = SummaryType.PageCount;
		private SummaryFunc m_smFunc;
		private string m_smGroup;
		private SummaryRunning m_smRunning;
		/// <summary>
		/// Class name used while the style is attached to the global sheet; SetStyleSheet and
		/// EndInit copy it into m_style again.
		/// </summary>
		private string _className = "Normal";
		private const string DATE		= "{Date";
		private const string PAGE_N		= "{PageNumber}";
		private const string PAGE_M		= "{PageCount}";
		/// <summary>
		/// Has no closing brace, so it matches both {RunDateTime} and {RunDateTime:pattern}; the
		/// pattern runs up to the next closing brace.
		/// </summary>
		private const string RUNDATETIME = "{RunDateTime";
		internal bool IsDateNullAtDesignTime = false;
		/// <summary>
		/// Zero means not yet measured; the Font setter and SetStyleSheet set it back to zero, and
		/// QuickSave persists it when non-zero.
		/// </summary>
		float _cachedLineHeight;
		private DateTime dateTime;
		private string _calendar;
		/// <summary>
		/// Culture applied when formatting the run date; GetCurrentCulture falls back to the
		/// report's culture and then the thread culture when this is null.
		/// </summary>
		private CultureInfo _cultureInfo;
		#endregion

		/// <summary>
		/// The style starts on the global sheet, which makes ClassName return _className until
		/// SetStyleSheet attaches another sheet; the size matches the DefaultSize attribute.
		/// </summary>
		public ReportInfo() {
			m_style = new ControlStyle();
			m_style.SetStyleSheet(SectionReport.GlobalStyleSheet);
			m_size = new SizeF(1f, 0.2f);
		}

		#region properties

		//----------------------------------------------
		/// <summary>
		/// Gets a string value representing the text to be displayed.
		/// </summary>
		[DefaultValue("ReportInfo")]
		[Category("Data"), DescriptionKey("Desc_ReportInfo_Text")]
		[Browsable(false)]
		public string Text {
			get {
				// Returns the working text, which may already hold substituted values rather than
				// the raw template.
				return m_text;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Gets a string value representing the format pattern for the ReportInfo.
		/// </summary>
		[DefaultValue("")]
		[TypeConverter(typeof(ReportFormatStringConverter))]
		[Category("Appearance"), DescriptionKey("Desc_ReportInfo_FormatString")]
		public string FormatString {
			get {
				return formatString;
			}
			set {
				// Empty and null are stored the same way, so HasPageNString, HasPageMString,
				// QuickSave and WriteXml treat both as having no template.
				if (string.IsNullOrEmpty(value)) {
					value = null;
				}
				formatString = value;
				// Overwriting m_text discards any substitutions made from the previous template.
				m_text = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Gets or sets a value indicating whether the text in the ReportInfo extends
		/// over multiple lines.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior"), DescriptionKey("Desc_ReportInfo_MultiLine")]
		public bool MultiLine {
			get {
				return m_multiLine;
			}
			set {
				m_multiLine = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Gets or sets a value indicating whether Right to Left English is used in the ReportInfo.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior"), DescriptionKey("Desc_ReportInfo_RightToLeft")]
		public bool RightToLeft {
			get {
				return rightToLeft;
			}
			set {
				rightToLeft = value;
			}
		}


		//----------------------------------------------
		/// <summary>
		/// Allows the ReportInfo control to grow larger than the size specified in the Size field.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior"), DescriptionKey("Desc_ReportInfo_CanGrow")]
		public bool CanGrow {
			get {
				return m_bCanGrow;
			}
			set {
				m_bCanGrow = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Causes the ReportInfo control to shrink to the smallest height possible,
		/// based on the height of the text it contains.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior"), DescriptionKey("Desc_ReportInfo_CanShrink")]
		public bool CanShrink {
			get {
				return m_bCanShrink;
			}
			set {
				m_bCanShrink = value;
			}
		}
		//----------------------------------------------
		internal SummaryType SummaryType {
			get {
				return m_smType;
			}
			set {
				m_smType = value;
			}
		}

		//----------------------------------------------
		internal SummaryFunc SummaryFunc {
			get {
				return m_smFunc;
			}
			set {
				m_smFunc = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Indicates the different ways to perform a running summary calculation
		/// based upon values of another field.
		/// </summary>
		[DefaultValue(SummaryRunning.None)]
		[LocalizedCategory("Category_Summary"), DescriptionKey("Desc_ReportInfo_SummaryRunning")]
		public SummaryRunning SummaryRunning {
			get {
				return m_smRunning;
			}
			set {
				m_smRunning = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Indicates the page header or footer on which a running summary is calculated.
		/// </summary>
		[DefaultValue(null)]
		[LocalizedCategory("Category_Summary")]
		[TypeConverter(typeof(SummaryGroupConverter))]
		[DescriptionKey("Desc_ReportInfo_SummaryGroup")]
		public string SummaryGroup {
			get {
				return m_smGroup;
			}
			set {
				m_smGroup = value;
			}
		}

		//----------------------------------------------
		bool IRenderableControl.SupportsFlexSize() {
			return true;
		}

		/// <summary>
		/// Turns a regex match such as "{RunDateTime:yyyy}" into text: the outer braces are
		/// stripped to "RunDateTime:yyyy", then the first 11 characters are skipped to leave
		/// ":yyyy".
		/// </summary>
		private string SimRunDateTime(Match m) {
			SectionReport T = m_theReport as SectionReport;
			string mStr = m.ToString();
			mStr = mStr.Substring(1, mStr.Length - 2);//raw "{RunDateTime:YYYY-mm-dd}"
			mStr = mStr.Substring(ReportInfo.RUNDATETIME.Length - 1);//":YYYY-mm-dd"
			// With ":yyyy" the colon is dropped and "yyyy" is passed to ToString, which uses the
			// thread's current culture; a bare "{RunDateTime}" leaves an empty remainder and uses
			// the default format.
			if (mStr.Length > 0) {
				return T.RunDateTime.ToString(mStr.Substring(1));
			} else {
				return T.RunDateTime.ToString();
			}
		}

		/// <summary>
		/// Measures the text with sample values and changes only size.Height, returning true when
		/// the control should grow or shrink to that height.
		/// </summary>
		bool IRenderableControl.FlexSize(ref System.Drawing.SizeF size) {
			// With both CanGrow and CanShrink off, the size is left untouched and false is
			// returned.
			if (!(m_bCanGrow || m_bCanShrink)) {
				return false;
			}
			SizeF reqSize;
			if (string.IsNullOrEmpty(Text)) {
				reqSize = SizeF.Empty;
			} else {
				string text = Text;
				// Inside a report header the {PageNumber} token is measured as written; elsewhere
				// the report's current page number is used.
				if (!(Parent is ReportHeader)) {
					int page = ((SectionReport)m_theReport).PageNumber;
					text = text.Replace(PAGE_N, page.ToString());
				}
				// {PageCount} is measured as the text 999, giving room for three digits.
				text = text.Replace(PAGE_M, "999");
				// The match spans from the token to the last closing brace on the same line,
				// because .* is greedy and does not cross line breaks.
				text = Regex.Replace(text, "{RunDateTime.*}", new MatchEvaluator(SimRunDateTime));

				var layoutParams = new TextLayoutParams {
					HorizontalAlignment = Alignment,
					MultiLine = MultiLine,
					WrapMode = WrapMode,
					EnableKinsoku = Kinsoku,
					IsRtl = RightToLeft,
					VerticalAlignment = VerticalAlignment };
				// Padding is removed from both sides of the available width for layout, and added
				// back to both dimensions afterwards.
				reqSize =
					TextLayout.Layout(NormalizeLineFeeds(text),
						Font,
						size.Width - PADDING * xMultiplier * 2f,
						layoutParams).Size;

				reqSize.Width += PADDING * xMultiplier * 2f;
				reqSize.Height += PADDING * yMultiplier * 2f;
			}
			// Example: with m_size.Height 0.2 and a measured height of 0.35, growth applies when
			// CanGrow is on; a measured 0.15 applies only when CanShrink is on.
			bool ret = (reqSize.Height > m_size.Height && m_bCanGrow)
						 || (reqSize.Height <= m_size.Height && m_bCanShrink);
			if (ret) {
				// should not change width
				size.Height = reqSize.Height;
			}
			return ret;
		}

		//----------------------------------------------
		[DefaultValue("Normal")]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[Category("Appearance")]
		[Localizable(true)]
		[NotifyParentProperty(true), DescriptionKey("Desc_ReportInfo_ClassName")]
		public string ClassName {
			get {
				// Reference comparison against the global sheet: while attached to it the local
				// _className is reported, otherwise the class stored in the style.
				return (object)m_style.ParentStyleSheet == (object)SectionReport.GlobalStyleSheet ? _className : m_style.ClassName;
			}
			set {
				// Null falls back to "Normal"; the style update is skipped when m_style is not yet
				// created.
				_className = value ?? "Normal";
				if (m_style != null)
					m_style.ClassName = _className;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RefreshStyles() {
			// The current name is read first, then cleared and set again so the style sees a class
			// change and reapplies the class.
			string value = ClassName;
			ClassName = string.Empty;
			ClassName = value;
		}
		//----------------------------------------------
		void IRenderableControl.SetDefaultBoundValue(object val) {
			// Rebuilds the working text from the template, fills run dates, then puts val in place
			// of {PageNumber}; nothing happens when val or the template is null.
			if (val == null)
				return;

			if (formatString == null)
				return;

			m_text = formatString;
			SetDateField();
			m_text = m_text.Replace(PAGE_N, val.ToString());

		}

		//----------------------------------------------
		private bool IsTypeCodeSupported(object Value, out TypeCode typeCode) {
			// Reports whether a value's type code is one WriteVariantValue can store; null gives
			// false with TypeCode.Empty.
			typeCode = TypeCode.Empty;
			if (Value == null)
				return false;

			typeCode = Type.GetTypeCode(Value.GetType());
			switch (typeCode) {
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
				default:
					return false;
			}
		}

		//----------------------------------------------
		private void WriteVariantValue(BinaryWriter writer, object val, TypeCode typeCode) {
			// Writes the type code as a short before the payload, so ReadVariantValue knows which
			// reader call to use; DBNull writes only the code.
			writer.Write((short)typeCode);

			switch (typeCode) {
				case TypeCode.Boolean:
					writer.Write((bool)val);
					break;
				case TypeCode.Byte:
					writer.Write((byte)val);
					break;
				case TypeCode.Char:
					writer.Write((char)val);
					break;
				case TypeCode.DateTime:
					// Stored as seven Int32 parts from year to millisecond, so a round trip keeps
					// millisecond precision and rebuilds the value with unspecified kind.
					DateTime dtVal = (DateTime)val;
					writer.Write(dtVal.Year);
					writer.Write(dtVal.Month);
					writer.Write(dtVal.Day);
					writer.Write(dtVal.Hour);
					writer.Write(dtVal.Minute);
					writer.Write(dtVal.Second);
					writer.Write(dtVal.Millisecond);
					break;
				case TypeCode.Decimal:
					writer.Write((decimal)val);
					break;
				case TypeCode.Double:
					writer.Write((double)val);
					break;
				case TypeCode.Int16:
					writer.Write((short)val);
					break;
				case TypeCode.Int32:
					writer.Write((int)val);
					break;
				case TypeCode.Int64:
					writer.Write((long)val);
					break;
				case TypeCode.SByte:
					writer.Write((sbyte)val);
					break;
				case TypeCode.Single:
					writer.Write((float)val);
					break;
				case TypeCode.String:
					writer.Write((string)val);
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

		//----------------------------------------------
		private object ReadVariantValue(BinaryReader reader) {
			// Reads the layout written by WriteVariantValue; an unrecognised type code returns
			// null after consuming only the code.
			TypeCode typeCode = (TypeCode)reader.ReadInt16();
			switch (typeCode) {
				case TypeCode.Boolean:
					return (object)reader.ReadBoolean();
				case TypeCode.Byte:
					return (object)reader.ReadByte();
				case TypeCode.Char:
					return (object)reader.ReadChar();
				case TypeCode.DateTime:
					int year = reader.ReadInt32();
					int month = reader.ReadInt32();
					int day = reader.ReadInt32();
					int hour = reader.ReadInt32();
					int minute = reader.ReadInt32();
					int second = reader.ReadInt32();
					int millisecond = reader.ReadInt32();
					return new System.DateTime(year, month, day, hour, minute, second, millisecond);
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
			}
			return null;
		}

		//----------------------------------------------
		private enum QuickSaveFlags : uint {
			TEXT = 0x1u,
			STYLE = 0x2u,
			CLASSNAME = 0x10u,
			MULTILINE = 0x80u,
			FORMATSTRING = 0x100u,
			SUMMARYFUNC = 0x200u,
			SUMMARYGROUP = 0x400u,
			SUMMARYRUNNING = 0x800u,
			SUMMARYTYPE = 0x1000u,
			VALUE = 0x2000u,
			LINEHEIGHT = 0x4000u
		}

		//----------------------------------------------
		protected override void QuickSave(BinaryWriter binWriter) {
			// The base control's data comes first, then a flags word, then only the flagged fields
			// in a fixed order that QuickLoad reads back identically.
			base.QuickSave(binWriter);
			uint nFlags = 0;
			// Empty working text is not written, so it loads back as null.
			if (m_text != null) {
				if (m_text.Length > 0) nFlags |= (uint)QuickSaveFlags.TEXT;
			}
			string sInlineStyle = m_style.CSSText;
			if (sInlineStyle.Length > 0) nFlags |= (uint)QuickSaveFlags.STYLE;
			string sClassName = ClassName;
			// The default class "Normal" is omitted and restored by QuickLoad when the flag is
			// absent.
			if (sClassName != null && sClassName != "Normal" && sClassName.Length > 0) 
				nFlags |=  (uint)QuickSaveFlags.CLASSNAME;
 
			// MultiLine is written only when false, since true is the default.
			if (!MultiLine) nFlags |= (uint)QuickSaveFlags.MULTILINE;
			if (formatString != null && formatString.Length > 0) nFlags |= (uint)QuickSaveFlags.FORMATSTRING;
			if (m_smFunc != SummaryFunc.Sum) nFlags |= (uint)QuickSaveFlags.SUMMARYFUNC;
			if (m_smGroup != null && m_smGroup.Length > 0) nFlags |= (uint)QuickSaveFlags.SUMMARYGROUP;
			if (m_smRunning != SummaryRunning.None) nFlags |= (uint)QuickSaveFlags.SUMMARYRUNNING;
			if (m_smType != SummaryType.None) nFlags |= (uint)QuickSaveFlags.SUMMARYTYPE;
			if(_cachedLineHeight != 0)
				nFlags |= (uint)QuickSaveFlags.LINEHEIGHT;

			// Example: non-empty text with MultiLine off sets at least 0x1 and 0x80, and the
			// stream then holds the text before the boolean.
			binWriter.Write(nFlags);
			if ((nFlags & (uint)QuickSaveFlags.TEXT) > 0) binWriter.Write(m_text);
			if ((nFlags & (uint)QuickSaveFlags.STYLE) > 0) binWriter.Write(sInlineStyle);
			if ((nFlags & (uint)QuickSaveFlags.CLASSNAME) > 0) binWriter.Write(sClassName);
			if ((nFlags & (uint)QuickSaveFlags.MULTILINE) > 0) binWriter.Write(m_multiLine);
			if ((nFlags & (uint)QuickSaveFlags.FORMATSTRING) > 0) binWriter.Write(formatString);
			// The summary values are written as single bytes, so their enum values must fit in 0
			// to 255.
			if ((nFlags & (uint)(QuickSaveFlags.SUMMARYFUNC |
				QuickSaveFlags.SUMMARYTYPE |
				QuickSaveFlags.SUMMARYRUNNING |
				QuickSaveFlags.SUMMARYGROUP)) > 0) {
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYFUNC) > 0) binWriter.Write((byte)m_smFunc);
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYTYPE) > 0) binWriter.Write((byte)m_smType);
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYRUNNING) > 0) binWriter.Write((byte)m_smRunning);
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYGROUP) > 0) binWriter.Write(m_smGroup);
			}
			if((nFlags & (uint)QuickSaveFlags.LINEHEIGHT) > 0)
				binWriter.Write(_cachedLineHeight);
		}

		//----------------------------------------------
		protected override void QuickLoad(BinaryReader binReader) {
			// Every field is assigned on both branches so an absent flag yields the default
			// instead of keeping the previous state.
			base.QuickLoad(binReader);

			uint nFlags = binReader.ReadUInt32();
			if ((nFlags & (uint)QuickSaveFlags.TEXT) > 0) m_text = binReader.ReadString();
			else m_text = null;
			// Goes through the Style property, which refreshes the property grid only when the CSS
			// text actually changes.
			if ((nFlags & (uint)QuickSaveFlags.STYLE) > 0) Style = binReader.ReadString();
			else Style = "";
			if ((nFlags & (uint)QuickSaveFlags.CLASSNAME) > 0) ClassName = binReader.ReadString();
			else ClassName = "Normal";
			if ((nFlags & (uint)QuickSaveFlags.MULTILINE) > 0) m_multiLine = binReader.ReadBoolean();
			else m_multiLine = true;
			if ((nFlags & (uint)QuickSaveFlags.FORMATSTRING) > 0) formatString = binReader.ReadString();
			else formatString = null;
			if ((nFlags & (uint)(QuickSaveFlags.SUMMARYFUNC | QuickSaveFlags.SUMMARYTYPE |
				QuickSaveFlags.SUMMARYRUNNING | QuickSaveFlags.SUMMARYGROUP)) > 0) {
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYFUNC) > 0) m_smFunc = (SummaryFunc)binReader.ReadByte();
				else m_smFunc = SummaryFunc.Sum;
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYTYPE) > 0) m_smType = (SummaryType)binReader.ReadByte();
				else m_smType = SummaryType.None;
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYRUNNING) > 0) m_smRunning = (SummaryRunning)binReader.ReadByte();
				else m_smRunning = SummaryRunning.None;
				if ((nFlags & (uint)QuickSaveFlags.SUMMARYGROUP) > 0) m_smGroup = binReader.ReadString();
			} else {
				m_smType = SummaryType.None;
				m_smFunc = SummaryFunc.Sum;
				m_smRunning = SummaryRunning.None;
				m_smGroup = null;
			}

			if((nFlags & (uint)QuickSaveFlags.LINEHEIGHT) > 0)
				_cachedLineHeight = binReader.ReadSingle();
			else
				_cachedLineHeight = 0;
		}

		//----------------------------------------------
		/// <summary>
		/// Gets or sets the inline style settings for the ReportInfo.
		/// </summary>
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[Localizable(true)]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		[DescriptionKey("Desc_ReportInfo_Style")]
		public string Style {
			get {
				if ( m_style != null )
					return m_style.CSSText;
				return string.Empty;
			}
			set {
				if ( m_style != null ) {
					// Skipping an unchanged value avoids a needless TypeDescriptor refresh.
					if ( m_style.CSSText != value ) {
						m_style.CSSText = value;
						TypeDescriptor.Refresh(this);
					}
				}
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Gets or sets the foreground color of the ReportInfo.
		/// </summary>
		[TypeConverter(typeof(ColorTypeConverter))]
		[Category("Appearance")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color), "Black")]
		[DescriptionKey("Desc_ReportInfo_ForeColor")]
		public Color ForeColor {
			get {
				if ( m_style != null )
					return m_style.ForeColor;
				return Color.Black;
			}
			set {
				if ( m_style == null )
					return;
				m_style.ForeColor = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Gets or sets the background color of the ReportInfo.
		/// </summary>
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Category("Appearance")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_ReportInfo_BackColor")]
		[DefaultValue(typeof(Color), "Transparent")]
		public Color BackColor {
			get {
				if ( m_style != null )
					return m_style.BackColor;
				return Color.Transparent;
			}
			set {
				if ( m_style == null )
					return;
				m_style.BackColor = value;
			}
		}

		//----------------------------------------------
		/// <summary>
		/// Gets or sets the font of the ReportInfo.
		/// </summary>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Appearance"), DescriptionKey("Desc_ReportInfo_Font")]
		[Browsable(true)]
		public GrapeCity.ActiveReports.Document.Drawing.Font Font {
			get {
				if ( m_style != null )
					return m_style.Font;
				return null;
			}
			set {
				if ( m_style == null )
					return;
				// The cached line height depends on the font, so it is cleared to force a new
				// measurement.
				m_style.Font = value;
				_cachedLineHeight = 0;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Obsolete("Do not use this property, use WrapMode instead")]
		public bool WordWrap {
			get {
				// Only Word reads as true, so WordChar also reads as false; setting false selects
				// Clip.
				return WrapMode == WrapMode.Word;
			}
			set {
				WrapMode = value ? WrapMode.Word : WrapMode.Clip;
			}
		}

		/// <summary>
		/// Gets or sets the wrap mode of the control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(WrapMode.Word)]
		[Category("Appearance"), DescriptionKey("Desc_ReportInfo_WrapMode")]
		public WrapMode WrapMode {
			get {
				if (m_style == null)
					return WrapMode.Word;
				// Clip is reported for an explicit NoWrap wrap mode, or for an inherited wrap mode
				// with NoWrap white space; other combinations read as Word.
				switch (m_style.WrapMode) {
					case ddWrapModeTypes.NoWrap:
						return WrapMode.Clip;

					case ddWrapModeTypes.CharWrap:
						return WrapMode.WordChar;

					case ddWrapModeTypes.Inherit:
						if (m_style.WhiteSpace == ddWhiteSpaceTypes.NoWrap)
							return WrapMode.Clip;
						return WrapMode.Word;
					
					default:
						return WrapMode.Word;
				}
			}
			set {
				if (m_style == null)
					return;
				// Each case sets both WhiteSpace and WrapMode so the getter maps the pair back to
				// the same value.
				switch (value) {
					case WrapMode.Clip:
						m_style.WhiteSpace = ddWhiteSpaceTypes.NoWrap;
						m_style.WrapMode = ddWrapModeTypes.NoWrap;
						return;
					case WrapMode.WordChar:
						m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
						m_style.WrapMode = ddWrapModeTypes.CharWrap;
						return;
					case WrapMode.Word:
						m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
						m_style.WrapMode = ddWrapModeTypes.Inherit;
						return;
					default:
						m_style.WhiteSpace = ddWhiteSpaceTypes.Inherit;
						m_style.WrapMode = ddWrapModeTypes.Inherit;
						return;
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(VerticalTextAlignment.Top)]
		[Category("Appearance"), DescriptionKey("Desc_ReportInfo_VerticalAlignment")]
		public VerticalTextAlignment VerticalAlignment {
			get {
				if ( m_style != null ) 
					return VAlignCSSToCanvas(m_style.VerticalAlign);
				return VerticalTextAlignment.Top;
			}
			set {
				if ( m_style == null )
					return;
				m_style.VerticalAlign = VAlignCanvasToCSS(value);
			}
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(TextAlignment.Left)]
		[Category("Appearance"), DescriptionKey("Desc_ReportInfo_Alignment")]
		public TextAlignment Alignment {
			get {
				if ( m_style != null ) 
					return AlignCSSToCanvas(m_style.TextAlign);
				return TextAlignment.Left;
			}
			set {
				if ( m_style == null )
					return;
				m_style.TextAlign = AlignCanvasToCSS(value);
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// Binds the style to the report's sheet, reapplies the stored class name and clears the
		/// cached line height, since the sheet can change the font.
		/// </summary>
		void IRenderableControl.SetStyleSheet(StyleSheet sheet) {
			m_style.SetStyleSheet(sheet);
			m_style.ClassName = _className;
			_cachedLineHeight = 0;
		}

		//----------------------------------------------
		bool IRenderableControl.CalcCut(ref float pos) {
			// Moves a proposed page-break position onto a line boundary and returns false when not
			// even one whole line fits above it.
			float yOffset = yMultiplier / 72.0f;
			float offset = 0f;
			if( VerticalAlignment == VerticalTextAlignment.Middle ) {
				var layoutParams = new TextLayoutParams {
					HorizontalAlignment = Alignment,
					MultiLine = MultiLine,
					WrapMode = WrapMode,
					EnableKinsoku = Kinsoku,
					IsRtl = RightToLeft,
					VerticalAlignment = VerticalAlignment
				};
				SizeF textSize =
					TextLayout.Layout(NormalizeLineFeeds(Text),
						Font,
						m_size.Width - (xMultiplier / 72.0f * 2f),
						layoutParams).Size;

				// For middle alignment the text block starts halfway through the free vertical
				// space, so line boundaries are measured from that offset.
				offset = (m_size.Height - yOffset * 2f - textSize.Height) / 2;
			}
			float height = CalcLineHeight(Font,  0);
			// Example: yOffset 0.02, line height 0.15 and pos 0.50 give count 3, so pos becomes
			// 0.47; a count of zero or less sets pos to 0.
			int count = (int)((pos - offset - yOffset) / height);
			if( count <= 0 ) {
				pos = 0.0f;
				return false;
			} else {
				pos = offset + count * height + yOffset;
				return true;
			}
		}

		//----------------------------------------------
		bool IRenderableControl.CanCut(float pos) {
			// A position below the control's height needs no snapping; otherwise the cut is
			// allowed only on an exact line boundary.
			if (pos > Height)
				return true;

			float h = CalcLineHeight(Font, 0);
			// Example: line height 0.15 and pos equal to 0.30 plus the top padding gives cnt 2 and
			// nP equal to pos, so the cut is allowed.
			int cnt = (int)((pos - PADDING * yMultiplier) / h);
			float nP;
			if (cnt == 0) nP = 0;
			else nP = cnt * h + PADDING * yMultiplier;
			if (Math.Abs(nP - pos) < 0.00001)
				return true;
			else return false;
		}

		/// <summary>
		/// Returns the cached value whatever font is passed, relying on the Font setter and
		/// SetStyleSheet to clear the cache.
		/// </summary>
		private float CalcLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font, float lineSpacing) {
			if (_cachedLineHeight != 0f)
				return _cachedLineHeight;
			return _cachedLineHeight = base.CalcLineHeight(font, lineSpacing);
		}

		//----------------------------------------------
		protected override ControlType ControlType {
			get {
				return ControlType.lblReportInfo;
			}
		}

		//----------------------------------------------
		protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos) {
			// Covers only the slice being drawn: for example startPos 0.3 and endPos 0.8 give a
			// rectangle 0.5 high, starting 0.3 below the control's top.
			RectangleF controlBounds = RectangleF.Empty;
			controlBounds.X = m_location.X + pageOffset.X;
			controlBounds.Y = m_location.Y + pageOffset.Y + startPos;
			controlBounds.Width = m_size.Width;
			controlBounds.Height = endPos - startPos;
			return controlBounds;
		}

		//----------------------------------------------
		void IRenderableControl.Render(GrapeCity.ActiveReports.Document.Section.DrawCanvas page, PointF pageOffset, float startPos, float endPos) {
			// Background is filled only for a visible color and a non-zero height, over the same
			// slice as GetControlBounds.
			if ( BackColor != Color.Transparent && BackColor != Color.Empty && m_size.Height!=0) {
				page.BackColor = BackColor;
				page.FillRect(m_location.X + pageOffset.X,
					m_location.Y + pageOffset.Y + startPos,
					m_size.Width,
					endPos - startPos);
			}

			// Run-date tokens are resolved into m_text before drawing, and empty text becomes a
			// single space so layout always has input.
			SetDateField();
			if( string.IsNullOrEmpty(m_text)) {
				m_text = " ";
			}
			page.TextAngle = 0;

			page.ForeColor = ForeColor;
			page.Font = Font;
			var layoutParams = new TextLayoutParams {
				HorizontalAlignment = Alignment,
				MultiLine = MultiLine,
				WrapMode = WrapMode,
				EnableKinsoku = Kinsoku,
				IsRtl = rightToLeft,
				VerticalAlignment = VerticalAlignment
			};
			var textBounds = new RectangleF(
				pageOffset.X + m_location.X,
				pageOffset.Y + m_location.Y,
				m_size.Width,
				m_size.Height);

			// The drawing area is inset by the padding on all four sides.
			textBounds.Inflate(-(PADDING * xMultiplier), -(PADDING * yMultiplier));

			string[] lines = TextLayout.Layout(NormalizeLineFeeds(m_text),
				Font,
				m_size.Width - PADDING * xMultiplier * 2f,
				layoutParams).Strings;

			// On a continuation slice, the lines already drawn above startPos are skipped:
			// startPos 0.45 with line height 0.15 skips 3 lines.
			if(startPos > 0) {
				float lineHeight = CalcLineHeight(Font, 0);
				int firstLine = (int)(startPos / lineHeight);
				// Nothing is drawn when every line fell before this slice.
				if(firstLine >= lines.Length)
					return;
				int linesLeft = lines.Length - firstLine;
				if (linesLeft > 0) {
					string[] newLines = new String[linesLeft];
					Array.Copy(lines, firstLine, newLines, 0, linesLeft);
					textBounds.Offset(0, firstLine * lineHeight);
					lines = newLines;
				}
				// The remaining height is reduced by the part of the control already used.
				textBounds.Height -= startPos - PADDING * yMultiplier;
			}

			// A single justified line is drawn left aligned.
			if(lines.Length == 1 && Alignment == TextAlignment.Justified)
				page.TextAlignment = TextAlignment.Left;
			else
				page.TextAlignment = Alignment;
				
			page.VerticalTextAlignment = VerticalAlignment;
			page.RightToLeft = rightToLeft;
			page.WrapMode = WrapMode;

			page.DrawText(lines,
				textBounds.Left,
				textBounds.Top,
				textBounds.Width,
				textBounds.Height);
		}

		//----------------------------------------------
		protected override bool WriteXml( System.Xml.XmlElement controlNode ) {
			// The Type attribute is written before the base attributes; values equal to their
			// defaults are omitted.
			PlatformInfo.WriteStringAttr( controlNode, "Type", "AR.ReportInfo" );
			if ( !base.WriteXml( controlNode ) ) return false;
			if (formatString != null) PlatformInfo.WriteStringAttr(controlNode, "FormatString", formatString);
			if (!m_multiLine) PlatformInfo.WriteBoolAttr(controlNode, "Multiline", m_multiLine);
			if (!m_bCanGrow) PlatformInfo.WriteBoolAttr(controlNode, "CanGrow", m_bCanGrow);
			if (m_bCanShrink) PlatformInfo.WriteBoolAttr(controlNode, "CanShrink", m_bCanShrink);
			if (rightToLeft) PlatformInfo.WriteBoolAttr(controlNode, "RightToLeft", rightToLeft);
			if (ClassName != "Normal") PlatformInfo.WriteStringAttr(controlNode, "ClassName", ClassName);
			string sInlineStyle = m_style.CSSText;
			if (sInlineStyle != null) {
				if (sInlineStyle.Length > 0) PlatformInfo.WriteStringAttr(controlNode, "Style", sInlineStyle);
			}
			if (((int)m_smRunning) != 0) PlatformInfo.WriteI4Attr(controlNode, "SummaryRunning", (int)m_smRunning);
			if (m_smGroup != null) PlatformInfo.WriteStringAttr(controlNode, "SummaryGroup", m_smGroup);
			if (_calendar != null) PlatformInfo.WriteStringAttr(controlNode, "calendar", _calendar);
			if (_cultureInfo != null) PlatformInfo.WriteStringAttr(controlNode, "culture", _cultureInfo.Name);
			return true;
		}

		//----------------------------------------------
		protected override bool ReadXml( System.Xml.XmlNode controlNode ) {
			// A base failure still raises the change notification before returning false.
			if ( !base.ReadXml( controlNode ) ) {
				RaiseOnComponentChanged();
				return false;
			}

			// Fields are set to their defaults before each read, so absent attributes give
			// defaults that match what WriteXml omits.
			m_text = null;
			formatString = null;
			XmlAttributeReader.ReadString(controlNode, "FormatString", ref formatString);
			m_multiLine = true;
			XmlAttributeReader.ReadBool(controlNode, "Multiline", ref m_multiLine);
			m_bCanGrow = true;
			XmlAttributeReader.ReadBool(controlNode, "CanGrow", ref m_bCanGrow);
			m_bCanShrink = false;
			XmlAttributeReader.ReadBool(controlNode, "CanShrink", ref m_bCanShrink);
			rightToLeft = false;
			XmlAttributeReader.ReadBool(controlNode, "RightToLeft", ref rightToLeft);
			int tmp = 0;
			m_smRunning = SummaryRunning.None;
			if (XmlAttributeReader.ReadInt32(controlNode, "SummaryRunning", ref tmp)) {
				m_smRunning = (SummaryRunning)tmp;
			}
			m_smGroup = null;
			XmlAttributeReader.ReadString(controlNode, "SummaryGroup", ref m_smGroup);
			// _calendar is not set to a default first, so a missing attribute leaves its current
			// value.
			XmlAttributeReader.ReadString(controlNode, "calendar", ref _calendar);
			String sCulture = null;
			_cultureInfo = null;
			// The culture name is passed to the CultureInfo constructor, which throws for a name
			// it does not recognise.
			if (XmlAttributeReader.ReadString(controlNode, "culture", ref sCulture)) {
				_cultureInfo = new System.Globalization.CultureInfo(sCulture);
			}
			string sClassName = null, sInlineStyle = null;
			XmlAttributeReader.ReadString(controlNode, "ClassName", ref sClassName);
			XmlAttributeReader.ReadString(controlNode, "Style", ref sInlineStyle);
			bool backTransparent = false;
			// BackStyle 1 means an opaque background, white unless a BackColor attribute gives the
			// RGB value; any other BackStyle means transparent.
			if (XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref tmp)) {
				if (tmp == 1) {
					BackColor = Color.White;
					if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref tmp)) {
						BackColor = PlatformInfo.RGBIntToColor(tmp);
					}
				} else {
					BackColor = Color.Transparent;
					backTransparent = true;
				}
			} else {
				BackColor = Color.Transparent;   //default to transparent
			}
			// The class is applied before the inline style, so inline CSS can override class
			// settings.
			ClassName = sClassName;
			if (sInlineStyle != null) {
				m_style.CSSText = sInlineStyle;
			}
			// Transparency from BackStyle is applied again after the class and inline style so it
			// is kept over them.
			if (backTransparent)
				BackColor = Color.Transparent;
			// The working text starts as the loaded template.
			if (formatString != null) {
				m_text = formatString;
			}
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// Resolves run dates and puts the total page count in place of {PageCount} in the current
		/// working text; a null value changes nothing.
		/// </summary>
		internal void SetPageMValue(object value) {
			if (value == null) {
				return;
			}
			SetDateField();
			if (m_text != null) m_text = m_text.Replace(PAGE_M, value.ToString());
		}

		/// <summary>
		/// Replaces {PageNumber} in the current working text, not the template, so it works only
		/// once per Reset or SetDefaultBoundValue.
		/// </summary>
		internal void SetPageNValue(object value) {
			if (value == null) return;
			if (formatString == null) return;
			if (m_text == null) return;

			SetDateField();
			m_text = m_text.Replace(PAGE_N, value.ToString());
		}

		/// <summary>
		/// Gets a Date that designates the date to be displayed of the ReportInfo.
		/// </summary>
		[DefaultValue(typeof(System.DateTime))]
		[Category("Data"), DescriptionKey("Desc_ReportInfo_Date")]
		internal DateTime Date {
			get {
				return dateTime;
			}
			set {
				dateTime = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of calendar used to format the date in the control.
		/// </summary>
		[DefaultValue(null)]
		[Category("Data")]
		[Localizable(true)]
		[TypeConverter(typeof(CalendarConverter))]
		[DescriptionKey("CalendarPropertyDescription")]
		public string Calendar {
			get {
				return _calendar;
			}
			set {
				_calendar = value;
			}
		}

		/// <summary>
		/// Gets or sets the culture info used to format the date in the control.
		/// </summary>
		[DefaultValue(null)]
		[Category("Data")]
		[Localizable(true)]
		[TypeConverter(typeof(CultureStringConverter))]
		[DescriptionKey("CulturePropertyDescription")]
		public System.Globalization.CultureInfo Culture {
			get {
				return _cultureInfo;
			}
			set {
				// Null is accepted; a neutral culture raises ArgumentException, and assigning the
				// current value does nothing.
				if (value != _cultureInfo) {
					if (value != null) {
						if (value.IsNeutralCulture)
							throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
					}
					_cultureInfo = value;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string DataField {
			get {
				return base.DataField;
			}
			set {
				base.DataField = value;
			}
		}

		/// <summary>
		/// Checks the template rather than the working text, so the answer does not change after
		/// substitution.
		/// </summary>
		internal bool HasPageNString() {
			if (formatString == null)
				return false;
			if (formatString.IndexOf(PAGE_N) != -1)
				return true;
			else
				return false;
		}

		internal bool HasPageMString() {
			if (formatString == null)
				return false;
			if (formatString.IndexOf(PAGE_M) != -1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Replaces each {RunDateTime...} token in m_text with the report's RunDateTime formatted
		/// by the token's pattern, looping until none remain. Example: "Printed {RunDateTime:d}"
		/// gives dateString "{RunDateTime:d}" and pattern "d". It returns false, leaving the token,
		/// when m_text is null, no token or closing brace exists, the report is not a
		/// SectionReport, or an exception occurs.
		/// </summary>
		bool SetDateField() {
			//Get Date String
			string dateString = null, datePattern = null;
			do {
				try {
					if (m_text == null)
						return false;
					string originalString = m_text;
					int datePos = originalString.IndexOf(RUNDATETIME);
					if (datePos == -1)
						return false;

					int rBracketPos = -1;
					String findString;

					findString = originalString.Substring(datePos);

					if (datePos == -1)
						return false;

					// The token ends at the first closing brace after its start.
					rBracketPos = originalString.IndexOf("}", datePos);
					if (datePos == -1 || rBracketPos == -1)
						return false;

					findString = originalString.Substring(datePos, rBracketPos - datePos + 1);
					if (findString == null)
						return false;
					dateString = findString;
					// After the prefix is removed, the closing brace, surrounding spaces and a
					// leading colon are stripped to leave the pattern.
					findString = findString.Substring(RUNDATETIME.Length); 
					findString = findString.Replace("}", "").Trim();
					if (findString.StartsWith(":"))
						findString = findString.Substring(1);
					datePattern = findString;


				} catch (System.Exception ) {
					return false;
				}

				try {
					if (!(m_theReport is SectionReport))
						return false;
					string dateResult = null;
					if (m_text.IndexOf(RUNDATETIME) != -1) {
						if (m_theReport != null) {
							SectionReport r = (m_theReport as SectionReport);
							if (r != null) {
								// Formats with the culture from GetCurrentCulture and replaces
								// every occurrence of this exact token at once.
								dateResult = ValueFormatter.Format(r.RunDateTime, datePattern, GetCurrentCulture());
								m_text = m_text.Replace(dateString, dateResult);
							}
						}
					}
				} catch (System.Exception ) {
					return false;
				}
			} while (m_text.IndexOf(RUNDATETIME) != -1);
			return true;
		}
		/// <summary>
		/// Chooses the control's culture, then the report's, then the thread's current culture, and
		/// applies the Calendar setting to it.
		/// </summary>
		private CultureInfo GetCurrentCulture() {

			CultureInfo baseCulture = _cultureInfo;
			if (baseCulture == null && m_theReport is SectionReport) {
				baseCulture = ((SectionReport)m_theReport).GetCurrentCulture();
			}
			return CultureInfoExt.SetCalendar(baseCulture ?? CultureInfo.CurrentCulture, _calendar);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Kinsoku {
			get {
				// With Auto, line-break rules are on unless the wrap mode is WordChar; otherwise
				// only an explicit True turns them on.
				if (m_style.Kinsoku == ddKinsokuTypes.Auto)
					return WrapMode != WrapMode.WordChar;
				return m_style.Kinsoku == ddKinsokuTypes.True;
			}
		}

		internal void Reset() {
            // Restores the working text from the template so page and date tokens can be filled
            // again.
            m_text = formatString;
		}

		#region ISupportInitialize implementation
		void ISupportInitialize.BeginInit() {
			initialized = false;
		}

		void ISupportInitialize.EndInit() {
			// The stored class name is reapplied whether or not this is the first EndInit.
			m_style.ClassName = _className;
			if (!initialized) {
				initialized = true;
				Color black = Color.FromArgb(0, 0, 0);
				// Color equality also compares whether a color is named, so only a ForeColor equal
				// to the unnamed opaque black from FromArgb is cleared to Color.Empty.
				if (ForeColor == black)
					ForeColor = Color.Empty;
			}
		}
		#endregion
		#endregion
	}
}

using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;

using ddWrapModeTypes = MivoVia.ddWrapModeTypes;
using ddWhiteSpaceTypes = MivoVia.ddWhiteSpaceTypes;
using ddKinsokuTypes = MivoVia.ddKinsokuTypes;
using System.Globalization;
using System.Numerics;
using Resources = GrapeCity.ActiveReports.Resources;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Shows the page and other report information.
	/// </summary>
	/// <example>
	/// This example demonstrates how to create a new <see cref="ReportInfo"/> control and place it on the specified section.
	/// <code lang="vbnet">
	/// Dim rptInfo1 As New ReportInfo
	/// Me.PageFooter.Controls.Add(rptInfo1)
	/// rptInfo1.FormatString = "{PageNumber}"
	/// rptInfo1.Name = "rptInfo1"
	/// rptInfo1.Width = 0.75!
	/// </code>
	/// <code lang="csharp">
	/// ReportInfo rptInfo1 = new ReportInfo();
	/// this.PageFooter.Controls.Add(rptInfo1);
	/// rptInfo1.FormatString = "{PageNumber}";
	/// rptInfo1.Name = "rptInfo1";
	/// rptInfo1.Width = 0.75f;
	/// </code>
	/// </example>
	[ToolboxItem(false)]
	[DefaultSize(1, 0.2f)]
	[DefaultProperty("Text")]
	[ToolboxBitmap(typeof(Resources), "Resources.ReportInfo.bmp")]
	[LocalizedDescription("Desc_ReportInfo")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportInfoDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	[LocalizedDisplayName("ReportInfoDisplayName")]
	public sealed class ReportInfo : ARControl, IRenderableItem, ISupportInitialize
	{
		private bool initialized;
		private string _className = "Normal";
		private string m_text;
		private bool m_multiLine = true;
		private bool m_bCanGrow = true;
		private string formatString;
		private bool rightToLeft;
		private bool m_bCanShrink;
		private readonly CssStyle m_style;
		SummaryFunc m_smFunc;
		string m_smGroup;
		SummaryRunning m_smRunning;
		SummaryType m_smType = SummaryType.PageCount;
		const string DATE = "{Date";
		const string PAGE_N = "{PageNumber}";
		const string PAGE_M = "{PageCount}";
		const string RUNDATETIME = "{RunDateTime";
		internal bool IsDateNullAtDesignTime = false;
		float _cachedLineHeight;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportInfo"></see> class.
		/// </summary>
		public ReportInfo()
			: base()
		{
			m_style = new CssStyle();
			m_style.SetStyleSheet(SectionReport.GlobalStyleSheet);
			m_size = new SizeF(1, 0.2f);
		}

		/// <summary>
		/// Gets the text in the control to be displayed.
		/// </summary>
		/// <value>The text containing the value to display. The default value is an empty string ("").</value>
		/// <remarks>
		/// Text can't be set by user, because it is not browsable. It's set by the system and only collected here.
		/// </remarks>
		[DefaultValue("ReportInfo")]
		[LocalizedDescription("Desc_ReportInfo_Text")]
		[Category("Data")]
		[Browsable(false)]
		public string Text
		{
			get { return m_text; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ReportInfo"/> formating string.
		/// </summary>
		/// <value>The string value representing the report info that ReportInfo control displays.
		/// The default is an empty string ("").</value>
		/// <example>"{PageNumber} of {PageCount}" <br/>
		/// "{RunDateTime:yyyy/MM/dd}" - set in VisualBasic and CSharp properties and XML as “yyyy/MM/ddThh:mm:ss” <br/></example>
		[DefaultValue("")]
		[TypeConverter(typeof(ReportInfoFormatStringTypeConverter))]
		[LocalizedDescription("Desc_ReportInfo_FormatString")]
		[Category("Appearance")]
		public string FormatString
		{
			get { return formatString; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = null;
				}
				formatString = value;
				m_text = value;
			}
		}

		/// <summary>
		/// Gets or sets a bool value determines whether text spans to multiple lines or forced to a single line.
		/// </summary>
		/// <value>
		/// 	<see langword="true" /> if the text spans to multiple lines; otherwise <see langword="false" />.
		/// The default is <see langword="true" />.
		/// </value>
		[DefaultValue(true)]
		[LocalizedDescription("Desc_ReportInfo_MultiLine")]
		[Category("Behavior")]
		public bool MultiLine
		{
			get
			{
				return m_multiLine;
			}
			set
			{
				m_multiLine = value;
			}
		}

		/// <summary>
		/// Gets or sets a bool value determines whether the current text will be written from right to left.
		/// </summary>
		/// <value><see langword="true" /> if the text will have right-to-left reading order; otherwise <see langword="false" />.
		/// The default is <see langword="false" />.
		/// </value>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_ReportInfo_RightToLeft")]
		[Category("Behavior")]
		public bool RightToLeft
		{
			get { return rightToLeft; }
			set { rightToLeft = value; }
		}

		/// <summary>
		/// Gets or sets a bool value determines whether the ReportInfo control will grow.
		/// </summary>
		/// <remarks>
		/// Grow of the control causes the grow of the visible control on the section. When cause the grow of <see cref="ReportInfo"/> control equal to <see langword="true" />, the <see cref="CanShrink"/> property is ignored.
		/// </remarks>
		/// <value>
		/// <see langword="true" /> if the ReportInfo grows; otherwise, <see langword="false" />.
		/// The default is <see langword="true" />.
		/// </value>
		[DefaultValue(true)]
		[LocalizedDescription("Desc_ReportInfo_CanGrow")]
		[Category("Behavior")]
		public bool CanGrow
		{
			get { return m_bCanGrow; }
			set { m_bCanGrow = value; }
		}

		/// <summary>
		/// Gets or sets a bool value determines whether the ReportInfo control will shrink.
		/// </summary>
		/// <remarks>
		/// The <see cref="CanShrink"/> property is ignored if <see cref="CanGrow"/> set to  <see langword="true" />.
		/// Shrink of the control causes the shrink of the visible control on the section.
		/// </remarks>
		/// <value><see langword="true" /> if the ReportInfo shrinks; otherwise, <see langword="false" />.
		/// The default is <see langword="false" />.</value>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_ReportInfo_CanShrink")]
		[Category("Behavior")]
		public bool CanShrink
		{
			get { return m_bCanShrink; }
			set { m_bCanShrink = value; }
		}

		internal SummaryType SummaryType
		{
			get { return m_smType; }
			set { m_smType = value; }
		}

		internal SummaryFunc SummaryFunc
		{
			get { return m_smFunc; }
			set { m_smFunc = value; }
		}

		/// <summary>
		/// Gets or sets the summary running scope within the report.
		/// </summary>
		/// <remarks>
		/// A Summary running scope is the reset interval for the summary.A ReportInfo object with a None summary running property is not reset.
		/// </remarks>
		/// <value>The value determines the summary running scope.
		/// The default is <see cref="SummaryRunning.None"/>.
		/// </value>
		[DefaultValue(SummaryRunning.None)]
		[LocalizedDescription("Desc_ReportInfo_SummaryRunning")]
		[LocalizedCategory("Category_Summary")]
		public SummaryRunning SummaryRunning
		{
			get { return m_smRunning; }
			set { m_smRunning = value; }
		}

		/// <summary>
		/// Gets or sets the name of the group on which a summary object performs its calculations.
		/// </summary>
		/// <remarks>
		///  A Summary group describes the grouping level for the summary. The function is reset to 0 for each new group within the specified grouping level(or any level above).
		///  When you print a Summary object with no specified group but a sectionn specified, the value for that section is displayed.
		/// A Summary group is the grouping level for the subtotal, where grouping level “1” is the group on GroupHeader1 and GroupFooter1.
		/// When you print a total with no group name but a group level, the total is calculated for that group.
		/// </remarks>
		/// <value>The group name on which a summary must be generated.
		/// The default is ''.
		/// </value>
		[DefaultValue(null)]
		[LocalizedDescription("Desc_ReportInfo_SummaryGroup")]
		[TypeConverter(typeof(GroupNameConverter))]
		[LocalizedCategory("Category_Summary")]
		public string SummaryGroup
		{
			get { return m_smGroup; }
			set { m_smGroup = value; }
		}

		bool IRenderableItem.SupportsFlexSize()
		{
		    return true;
		}

		string SimRunDateTime(Match match)
		{
			SectionReport r = m_theReport as SectionReport;
			string datestr = match.ToString();
			// Takes a regex match such as "{RunDateTime:yyyy/MM/dd}" and returns the report's run
			// date formatted for layout measuring.
			datestr = datestr.Substring(1, datestr.Length - 2); //break curly brackets
			// RUNDATETIME still counts the opening brace, which is already stripped, so this drops
			// only the word: "RunDateTime:yyyy/MM/dd" becomes ":yyyy/MM/dd".
			datestr = datestr.Substring(RUNDATETIME.Length - 1);
			if (datestr.Length > 0)
			{
				// Substring(1) drops the colon, so ":yyyy/MM/dd" is passed to ToString as
				// "yyyy/MM/dd".
				return r.RunDateTime.ToString(datestr.Substring(1));
			}
			else
			{
				// With no format after the word, the empty format gives DateTime's default string.
				return r.RunDateTime.ToString("");
			}
		}

		bool IRenderableItem.FlexSize(ref SizeF size)
		{
			// Height is never changed unless growing or shrinking is allowed; false tells the
			// caller to keep the given size.
			if (!m_bCanGrow && !m_bCanShrink)
				return false;

			SizeF newSize;
			if (string.IsNullOrEmpty(Text))
				newSize = SizeF.Empty;
			else
			{
				string fragment = Text;
				// The page number is filled in for measuring everywhere except in a ReportHeader.
				if (!(Parent is ReportHeader))
				{
					int pn = ((SectionReport)m_theReport).PageNumber;
					fragment = fragment.Replace(PAGE_N, pn.ToString());
				}
				// The page count is not known while measuring, so "999" stands in for it to
				// reserve room for a three-digit count.
				fragment = fragment.Replace(PAGE_M, "999");
				fragment = Regex.Replace(fragment, "{RunDateTime.*}", new MatchEvaluator(SimRunDateTime));
				// Text is measured inside the padding on both sides, and the padding is added back
				// afterwards so the result covers the whole control.
				newSize = TextLayout.Layout(
					NormalizeLineFeeds(fragment),
					Font,
					size.Width - PADDING * xMultiplier * 2,
                    new GrapeCity.ActiveReports.Core.Document.TextLayoutParams()
					{
						HorizontalAlignment = Alignment,
						MultiLine = MultiLine,
						WrapMode = WrapMode,
						EnableKinsoku = Kinsoku,
						IsRtl = RightToLeft,
						VerticalAlignment = VerticalAlignment
					}
				).Size;
				newSize.Width += PADDING * xMultiplier * 2;
				newSize.Height += PADDING * yMultiplier * 2;
			}
			// The control grows only when the text is taller than the designed height and CanGrow
			// is set. It shrinks only when the text fits and CanShrink is set. For example, a 0.2
			// control with text needing 0.35 becomes 0.35 only if CanGrow is true.
			bool resize = ((newSize.Height > m_size.Height) && m_bCanGrow || (newSize.Height <= m_size.Height) && m_bCanShrink);
			if (resize) size.Height = newSize.Height;
			return resize;
		}

		/// <summary>
		/// The name of the class to use for style-sheet classes. The default value is Normal.
		/// </summary>
		[DefaultValue("Normal")]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[LocalizedDescription("Desc_ReportInfo_ClassName")]
		[Category("Appearance")]
		public string ClassName
		{
			get
			{
				// if the ClassName was changed we have to refresh the styles.
				if ((m_style != null) && (m_style.ClassName != _className))
				{
					m_style.ClassName = _className;
				}
				return m_style.ClassName;
			}
			set
			{
				_className = (value == null ? "Normal" : value);
				if (m_style != null)
				{
                    m_style.ClassName = _className;
                }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <internalonly/>
		public override void RefreshStyles()
		{
			// Setting a different class name and then the old one again makes the style reload its
			// class rules.
			var t = ClassName;
			ClassName = string.Empty;
			ClassName = t;
		}

		/// <summary>
		/// If there is no data binded, the ReportInfo adjust itself to the actual report info data.
		/// </summary>
		void IRenderableItem.SetDefaultBoundValue(object obj)
		{
			if (obj == null)
			{
				return;
			}

			//Binding with no formatstring produce no report info
			if (formatString == null)
			{
				return;
			}

			// Each call starts again from the format string, so tokens already replaced by an
			// earlier page's values do not stay in the text.
			m_text = formatString;
			// Run date tokens are expanded before the page number is put in.
			SetDateField();
			m_text = m_text.Replace(PAGE_N, obj.ToString());
		}

		bool IsTypeCodeSupported(object value, out TypeCode typeCode)
		{
			typeCode = TypeCode.Empty;
			if (value == null) return false;

			typeCode = Type.GetTypeCode(value.GetType());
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

		void WriteVariantValue(BinaryWriter writer, object value, TypeCode typeCode)
		{
			// The type code always comes first, as a short, so ReadVariantValue can pick the
			// matching reader. For DBNull only the code is written.
			writer.Write((short)typeCode);

			switch (typeCode)
			{
				case TypeCode.Boolean:
					writer.Write((bool)value);
					break;
				case TypeCode.Byte:
					writer.Write((byte)value);
					break;
				case TypeCode.Char:
					writer.Write((char)value);
					break;
				case TypeCode.DateTime:
					// A DateTime is stored as seven Int32 parts, from year down to millisecond.
					// Finer ticks and the DateTime kind are not stored, and reading it back builds
					// a value from these parts alone.
					DateTime dt = (DateTime)value;
					writer.Write(dt.Year);
					writer.Write(dt.Month);
					writer.Write(dt.Day);
					writer.Write(dt.Hour);
					writer.Write(dt.Minute);
					writer.Write(dt.Second);
					writer.Write(dt.Millisecond);
					break;
				case TypeCode.Decimal:
					writer.Write((decimal)value);
					break;
				case TypeCode.Double:
					writer.Write((double)value);
					break;
				case TypeCode.Int16:
					writer.Write((Int16)value);
					break;
				case TypeCode.Int32:
					writer.Write((int)value);
					break;
				case TypeCode.Int64:
					writer.Write((Int64)value);
					break;
				case TypeCode.SByte:
					writer.Write((sbyte)value);
					break;
				case TypeCode.Single:
					writer.Write((Single)value);
					break;
				case TypeCode.String:
					writer.Write((string)value);
					break;
				case TypeCode.UInt16:
					writer.Write((UInt16)value);
					break;
				case TypeCode.UInt32:
					writer.Write((UInt32)value);
					break;
				case TypeCode.UInt64:
					writer.Write((UInt64)value);
					break;
			}
		}

		/// <summary>
		/// Reads a value in the layout written by WriteVariantValue. An unknown type code returns
		/// null without reading any more bytes.
		/// </summary>
		object ReadVariantValue(BinaryReader reader)
		{
			TypeCode typeCode = (TypeCode)reader.ReadInt16();
			switch (typeCode)
			{
				case TypeCode.Boolean:
					return reader.ReadBoolean();
				case TypeCode.Byte:
					return reader.ReadByte();
				case TypeCode.Char:
					return reader.ReadChar();
				case TypeCode.DateTime:
					int year = reader.ReadInt32();
					int month = reader.ReadInt32();
					int day = reader.ReadInt32();
					int hour = reader.ReadInt32();
					int minute = reader.ReadInt32();
					int second = reader.ReadInt32();
					int millisecond = reader.ReadInt32();
					return new DateTime(year, month, day, hour, minute, second, millisecond);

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

		/// <summary>
		/// The bit values fix the binary layout. QuickSave and QuickLoad must test the flags in the
		/// same order, so a new field needs a new bit and must be written and read at the same
		/// place in both.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			TEXT = 0x00000001,
			STYLE = 0x00000002,
			CLASSNAME = 0x00000010,
			MULTILINE = 0x00000080,
			FORMATSTRING = 0x00000100,
			SUMMARYFUNC = 0x00000200,
			SUMMARYGROUP = 0x00000400,
			SUMMARYRUNNING = 0x00000800,
			SUMMARYTYPE = 0x00001000,
			VALUE = 0x00002000,
			LINEHEIGHT = 0x00004000
		}

		/// <internalonly/>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			// this sequence is important order must be consistent with the 
			// value of the the QuickSaveFlags
			base.QuickSave(binWriter);

			uint dwFlags = 0;
			// A property is written only when it differs from its default. Its flag bit tells
			// QuickLoad whether to read it or use that default.
			if ((m_text != null) && (m_text.Length != 0))
				dwFlags |= (uint)QuickSaveFlags.TEXT;
			string strStyle = m_style.CSSText;
			if (strStyle.Length != 0)
				dwFlags |= (uint)QuickSaveFlags.STYLE;

			string strClassName = ClassName;
			if ((strClassName != null) && (strClassName != "Normal") && (strClassName.Length != 0))
				dwFlags |= (uint)QuickSaveFlags.CLASSNAME;

			if (m_multiLine == false)
				dwFlags |= (uint)QuickSaveFlags.MULTILINE;
			if ((formatString != null) && (formatString.Length != 0))
				dwFlags |= (uint)QuickSaveFlags.FORMATSTRING;
			// Sum is the default summary function, so Sum takes no bytes.
			if (m_smFunc != SummaryFunc.Sum)
				dwFlags |= (uint)QuickSaveFlags.SUMMARYFUNC;
			if ((m_smGroup != null) && (m_smGroup.Length != 0))
				dwFlags |= (uint)QuickSaveFlags.SUMMARYGROUP;
			if (m_smRunning != SummaryRunning.None)
				dwFlags |= (uint)QuickSaveFlags.SUMMARYRUNNING;
			if (m_smType != SummaryType.None)
				dwFlags |= (uint)QuickSaveFlags.SUMMARYTYPE;

			// A zero line height means nothing is cached, so it is not stored.
			if (_cachedLineHeight != 0)
			{
				dwFlags |= (uint)QuickSaveFlags.LINEHEIGHT;
			}

			binWriter.Write(dwFlags);
			if ((dwFlags & (uint)QuickSaveFlags.TEXT) != 0)
				binWriter.Write(m_text);
			if ((dwFlags & (uint)QuickSaveFlags.STYLE) != 0)
				binWriter.Write(strStyle);
			if ((dwFlags & (uint)QuickSaveFlags.CLASSNAME) != 0)
				binWriter.Write(strClassName);
			if ((dwFlags & (uint)QuickSaveFlags.MULTILINE) != 0)
				binWriter.Write(m_multiLine);
			if ((dwFlags & (uint)QuickSaveFlags.FORMATSTRING) != 0)
				binWriter.Write(formatString);
			// The four summary fields are written in the order function, type, running, group,
			// which is not the order of their bits.
			if ((dwFlags & (uint)(QuickSaveFlags.SUMMARYFUNC | QuickSaveFlags.SUMMARYTYPE | QuickSaveFlags.SUMMARYRUNNING | QuickSaveFlags.SUMMARYGROUP)) != 0)
			{
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYFUNC) != 0)
					binWriter.Write((byte)m_smFunc);
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYTYPE) != 0)
					binWriter.Write((byte)m_smType);
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYRUNNING) != 0)
					binWriter.Write((byte)m_smRunning);
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYGROUP) != 0)
					binWriter.Write(m_smGroup);
			}

			if ((dwFlags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
			{
				binWriter.Write(_cachedLineHeight);
			}
		}

		/// <internalonly/>
		protected override void QuickLoad(BinaryReader binReader)
		{
			// this sequence is important order must be consistent with the 
			// value of the the QuickSaveFlags
			base.QuickLoad(binReader);

			// Each missing flag sets its field back to its default, so values left over from
			// earlier use of this instance do not survive a load.
			uint dwFlags = binReader.ReadUInt32();
			if ((dwFlags & (uint)QuickSaveFlags.TEXT) != 0)
				m_text = binReader.ReadString();
			else
				m_text = null;
			if ((dwFlags & (uint)QuickSaveFlags.STYLE) != 0)
				this.Style = binReader.ReadString();
			else
				this.Style = "";
			if ((dwFlags & (uint)QuickSaveFlags.CLASSNAME) != 0)
				ClassName = binReader.ReadString();
			else
				ClassName = "Normal";
			if ((dwFlags & (uint)QuickSaveFlags.MULTILINE) != 0)
				m_multiLine = binReader.ReadBoolean();
			else
				m_multiLine = true;
			if ((dwFlags & (uint)QuickSaveFlags.FORMATSTRING) != 0)
				formatString = binReader.ReadString();
			else
				formatString = null;
			// This order must stay the same as the order of the summary block in QuickSave.
			if ((dwFlags & (uint)(QuickSaveFlags.SUMMARYFUNC | QuickSaveFlags.SUMMARYTYPE | QuickSaveFlags.SUMMARYRUNNING | QuickSaveFlags.SUMMARYGROUP)) != 0)
			{
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYFUNC) != 0)
					m_smFunc = (SummaryFunc)binReader.ReadByte();
				else
					m_smFunc = SummaryFunc.Sum;
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYTYPE) != 0)
					m_smType = (SummaryType)binReader.ReadByte();
				else
					m_smType = SummaryType.None;
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYRUNNING) != 0)
					m_smRunning = (SummaryRunning)binReader.ReadByte();
				else
					m_smRunning = SummaryRunning.None;
				// When other summary flags are set but this one is not, m_smGroup keeps its
				// current value.
				if ((dwFlags & (uint)QuickSaveFlags.SUMMARYGROUP) != 0)
					m_smGroup = binReader.ReadString();
			}
			else
			{
				m_smType = SummaryType.None;
				m_smFunc = SummaryFunc.Sum;
				m_smRunning = SummaryRunning.None;
				m_smGroup = null;
			}

			if ((dwFlags & (uint)QuickSaveFlags.LINEHEIGHT) != 0)
			{
				_cachedLineHeight = binReader.ReadSingle();
			}
			else
			{
				_cachedLineHeight = 0;
			}
		}

		/// <summary>
		/// Gets or sets a style description.
		/// </summary>
		/// <value>The string representing CSS style.</value>
		/// <example> "font-weight: bold; text-align: left;" </example>
		[LocalizedDescription("Desc_ReportInfo_Style")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[Localizable(true)]
		public string Style
		{
			get
			{
				if (m_style != null)
				{
					return m_style.CSSText;
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				if (m_style != null)
				{
					if (m_style.CSSText != value)
					{
                        m_style.CSSText = value;
                        // Refreshes the property grid, because style text can change several
                        // properties shown there.
                        TypeDescriptor.Refresh(this);
					}
				}
			}
		}

		/// <summary>
		/// The <see cref="ReportInfo"/> control foreground color with its own backgroung to write text.
		/// The default is black.
		/// </summary>
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_ReportInfo_ForeColor")]
		[Category("Appearance")]
		public Color ForeColor
		{
			get
			{
				if (m_style != null)
				{
					return m_style.ForeColor;
				}
				else
				{
					return Color.Black;
				}
			}
			set
			{
				if (m_style == null)
				{
					return;
				}

				m_style.ForeColor = value;
			}
		}

		/// <summary>
		/// Gets or sets background color of the <see cref="ReportInfo"/> control.
		/// </summary>
		/// <value>The background color of the control. Default value <see cref="Color.Transparent"/>.
		/// </value>
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color), "Transparent")]
		[LocalizedDescription("Desc_ReportInfo_BackColor")]
		[Category("Appearance")]
		public Color BackColor
		{
			get
			{
				if (m_style != null)
				{
					return m_style.BackColor;
				}
				else
				{
					return Color.Transparent;
				}
			}
			set
			{
				if (m_style == null)
				{
					return;
				}
				m_style.BackColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Font"/> object, based on <see cref="ReportInfo"/> class name.
		/// </summary>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_ReportInfo_Font")]
		[Category("Appearance")]
		[Browsable(true)]
		public GrapeCity.ActiveReports.Document.Drawing.Font Font
		{
			get
			{
				if (m_style != null)
				{
					return m_style.Font;
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (m_style == null)
				{
					return;
				}
				m_style.Font = value;
				// A new font changes the line height, so the cached value is cleared and worked
				// out again on next use.
				_cachedLineHeight = 0;
			}
		}

		/// <summary>
		/// Gets or sets a bool value indicating whether the output of the <see cref="ReportInfo"/> control will wrap words.
		/// </summary>
		/// <value>
		/// 	<see langword="true" /> if the output of the <see cref="ReportInfo"/> control will wrap words; otherwise <see langword="false" />.
		/// The default is <see langword="true" />.
		/// </value>
		/// <remarks>
		/// This property is obsolete. Use the <see cref="WrapMode"/> property instead.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Obsolete("Do not use this property, use WrapMode instead")]
		public bool WordWrap
		{
			get
			{
				return this.WrapMode == WrapMode.WordWrap;
			}
			set
			{
				this.WrapMode = value ? WrapMode.WordWrap : WrapMode.NoWrap;
			}
		}

		/// <summary>
		/// Gets or sets a value representing the wrap mode of the <see cref="ReportInfo"/> control.
		/// </summary>
		/// <value>One of the <see cref="WrapMode"/> values.
		/// The default is <see cref="WrapMode.WordWrap"/>.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(WrapMode.WordWrap)]
		[LocalizedDescription("Desc_ReportInfo_WrapMode")]
		[Category("Appearance")]
		public WrapMode WrapMode
		{
			get
			{
				if (m_style != null)
				{
					switch (m_style.WrapMode)
					{
						case ddWrapModeTypes.NoWrap:
							return WrapMode.NoWrap;

						case ddWrapModeTypes.CharWrap:
							return WrapMode.CharWrap;

						case ddWrapModeTypes.Inherit:
							// when word-wrap is inherited from white-space
							return m_style.WhiteSpace == ddWhiteSpaceTypes.NoWrap
									? WrapMode.NoWrap
									: WrapMode.WordWrap;
					}
				}
				return WrapMode.WordWrap;
			}
			set
			{
				if (m_style != null)
				{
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

		/// <summary>
		/// Gets or sets a value representing the vertical alignment of the ReportInfo text control.
		/// </summary>
		/// <value>One of the <see cref="VerticalTextAlignment"/> values.
		/// The default is <see cref="VerticalTextAlignment.Top"/>.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(VerticalTextAlignment.Top)]
		[LocalizedDescription("Desc_ReportInfo_VerticalAlignment")]
		[Category("Appearance")]
		public VerticalTextAlignment VerticalAlignment
		{
			get
			{
				if (m_style != null)
				{
					return VAlignCSSToCanvas(m_style.VerticalAlign);
				}

				return VerticalTextAlignment.Top;
			}
			set
			{
				if (m_style == null)
				{
					return;
				}

				m_style.VerticalAlign = VAlignCanvasToCSS(value);
			}
		}

		/// <summary>
		/// Gets or sets a value representing the text alignment of the ReportInfo text control.
		/// </summary>
		/// <value>One of the <see cref="TextAlignment"/> values.
		/// The default is <see cref="TextAlignment.Left"/>.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(TextAlignment.Left)]
		[LocalizedDescription("Desc_ReportInfo_Alignment")]
		[Category("Appearance")]
		public TextAlignment Alignment
		{
			get
			{
				if (m_style != null)
				{
					return AlignCSSToCanvas(m_style.TextAlign);
				}

				return TextAlignment.Left;
			}
			set
			{
				if (m_style == null)
				{
					return;
				}

				m_style.TextAlign = AlignCanvasToCSS(value);
			}
		}

		void IRenderableItem.SetStyleSheet(MivoVia.StyleSheet style)
		{
			m_style.SetStyleSheet(style);
			// A new style sheet can change the font, so the cached line height is cleared.
			_cachedLineHeight = 0;
		}

		/// <summary>
		/// Cuts the height down to a whole number of text lines so a page break never splits a
		/// line.
		/// </summary>
		bool IRenderableItem.CalcCut(ref float height)
		{
			// Do some sort of calculus:
			float yDpi = yMultiplier / 72;
			float topSpace = 0;
			float actualTextHeight = 0;

			// when the text is centered vertically, the space above it is kept.
			if (this.VerticalAlignment == VerticalTextAlignment.Middle)
			{
                GrapeCity.ActiveReports.Core.Document.TextLayoutParams textLayoutParams = new GrapeCity.ActiveReports.Core.Document.TextLayoutParams()
				{
					HorizontalAlignment = Alignment,
					MultiLine = MultiLine,
					WrapMode = WrapMode,
					EnableKinsoku = Kinsoku,
					IsRtl = RightToLeft,
					VerticalAlignment = VerticalAlignment
				};

				SizeF newSize = TextLayout.Layout(NormalizeLineFeeds(Text), Font, m_size.Width - (xMultiplier/72)*2, textLayoutParams).Size;
				actualTextHeight = newSize.Height;

				// With middle alignment the empty space above the text is half the room left over.
				// For example, with a height of 1, a margin of 0.01 and text 0.4 tall, topSpace =
				// (1 - 0.02 - 0.4) / 2 = 0.29.
				topSpace = (m_size.Height - yDpi * 2 - actualTextHeight) / 2;
			}

			float oneLineHeight = CalcLineHeight(Font, 0);
			// Example: height 0.5, topSpace 0, margin 0.01 and lines 0.15 tall give (0.49 / 0.15)
			// = 3 lines, so the height becomes 0.46.
			int lineCount = (int)((height - topSpace - yDpi) / oneLineHeight);
			if (lineCount <= 0)
			{
				// If not even one line fits, the whole control goes to the next page.
				height = 0;
				return false;
			}

			height = topSpace + lineCount * oneLineHeight + 1 * yDpi;
			return true;
		}

		bool IRenderableItem.CanCut(float height)
		{
			// A cut below the control's own bottom does not split any text.
			if (height > Height)
				return true;
			float oneLineHeight = CalcLineHeight(Font, 0);
			// A cut is accepted only where it falls exactly on a line boundary after the top
			// padding, within 1e-5. For example, with padding p and line height h, a height of p +
			// 2h is accepted and p + 1.5h is not.
			int lineCount = (int)((height - PADDING * yMultiplier) / oneLineHeight);
			float acceptedHeight;
			if (lineCount == 0)
				acceptedHeight = 0;
			else
				acceptedHeight = lineCount * oneLineHeight + PADDING * yMultiplier;
			if (Math.Abs(acceptedHeight - height) < 1e-5)
				return true;
			return false;
		}

		private float CalcLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font, float height)
		{
			if (_cachedLineHeight != 0)
			{
				return _cachedLineHeight;
			}

			// The line height is cached for later calls. Font and style sheet changes clear it.
			return _cachedLineHeight = base.CalcLineHeight(font, height);
		}

		/// <internalonly/>
		protected override ControlType ControlType
		{
			get { return ControlType.ReportInfo; }
		}

		/// <internalonly/>
		protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			RectangleF newRect = RectangleF.Empty;
			newRect.X = m_location.X + pageOffset.X;
			newRect.Y = m_location.Y + pageOffset.Y + startPos;
			newRect.Width = m_size.Width;
			newRect.Height = endPos - startPos;
			return newRect;
		}

		/// <internalonly/>
		void IRenderableItem.Render(DrawCanvas c, PointF loc, float lastHeight, float height)
		{
			// draw the background color first.
			if (BackColor != Color.Transparent && BackColor != Color.Empty && m_size.Height != 0)
			{
				c.BackColor = BackColor;
				c.FillRect(
					m_location.X + loc.X,
					m_location.Y + loc.Y + lastHeight,
					m_size.Width,
					height - lastHeight
					);
			}

			SetDateField();
			// Empty text is drawn as one space, so the layout still returns a line and the code
			// below always has at least one string.
			if (string.IsNullOrEmpty(m_text)) m_text = " ";
			c.TextAngle = 0;
			c.ForeColor = ForeColor;
			c.Font = Font;

            GrapeCity.ActiveReports.Core.Document.TextLayoutParams textLayoutParams = new GrapeCity.ActiveReports.Core.Document.TextLayoutParams()
			{
				HorizontalAlignment = Alignment,
				MultiLine = MultiLine,
				WrapMode = WrapMode,
				EnableKinsoku = Kinsoku,
				IsRtl = rightToLeft,
				VerticalAlignment = VerticalAlignment
			};

			RectangleF rc = new RectangleF(
				loc.X + m_location.X,
				loc.Y + m_location.Y, 
				m_size.Width,
				m_size.Height
				);

			rc.Inflate(-(PADDING * xMultiplier), -(PADDING * yMultiplier));

			var strArray = TextLayout.Layout(NormalizeLineFeeds(m_text), Font, m_size.Width - PADDING * xMultiplier * 2, textLayoutParams).Strings;
			// On a page after a break, lastHeight is the height already drawn. Lines that fit in
			// it are skipped. For example, with lastHeight 0.3 and lines 0.15 tall, drawing starts
			// at line 2.
			if (lastHeight > 0)
			{
				float height2 = CalcLineHeight(Font, 0);
				int startIndex = (int)(lastHeight / height2);
				// Every line was drawn on an earlier page, so only the background is drawn here.
				if (startIndex >= strArray.Length)
					return;
				
				int length = strArray.Length - startIndex;
				if (length > 0)
				{
					string[] strArray2 = new string[length];
					Array.Copy(strArray, startIndex, strArray2, 0, length);
					// The rectangle is moved down by the height of the skipped lines, so the lines
					// left keep their place relative to the control.
					rc.Offset(0, startIndex * height2);
					strArray = strArray2;
				}

				rc.Height -= lastHeight - PADDING * yMultiplier;
			}

			// A single line is drawn left-aligned instead of justified.
			if (strArray.Length == 1 &&
                Alignment == TextAlignment.Justify)
			{
				c.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
			}
			else
			{
				c.TextAlignment = this.Alignment;
			}

            c.VerticalTextAlignment = VerticalAlignment;
            c.RightToLeft = rightToLeft;
			c.WrapMode = WrapMode;
			c.DrawText(strArray, rc.Left, rc.Top, rc.Width, rc.Height);
		}

		/// <internalonly/>
		protected override bool WriteXml(XmlElement controlNode)
		{
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.ReportInfo");

			if (!base.WriteXml(controlNode))
				return false;

			if (formatString != null)
				ReportUtilities.WriteStringAttr(controlNode, "FormatString", formatString);

			if (m_multiLine != true)
				ReportUtilities.WriteBoolAttr(controlNode, "Multiline", m_multiLine);

			if (m_bCanGrow != true)
				ReportUtilities.WriteBoolAttr(controlNode, "CanGrow", m_bCanGrow);

			if (m_bCanShrink)
				ReportUtilities.WriteBoolAttr(controlNode, "CanShrink", m_bCanShrink);

			if (rightToLeft)
				ReportUtilities.WriteBoolAttr(controlNode, "RightToLeft", rightToLeft);

			if (ClassName != "Normal")
				ReportUtilities.WriteStringAttr(controlNode, "ClassName", ClassName);

			var _style = m_style.CSSText;
			if (_style != null && _style.Length != 0)
				ReportUtilities.WriteStringAttr(controlNode, "Style", _style);

			if (m_smRunning != SummaryRunning.None)
				ReportUtilities.WriteI4Attr(controlNode, "SummaryRunning", (int)m_smRunning);
			if (m_smGroup != null)
				ReportUtilities.WriteStringAttr(controlNode, "SummaryGroup", m_smGroup);

			if (_calendar != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "calendar", _calendar);
			}

			if (_cultureInfo != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "culture", _cultureInfo.Name);
			}

			return true;
		}

		/// <internalonly/>
		protected override bool ReadXml(XmlNode controlNode)
		{
			// Even on failure, listeners are told the component changed.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}
			// Each field is set to its default before it is read, so an attribute missing from the
			// XML leaves the default and not an earlier value.
			m_text = null;
            formatString = null;
			PropertyNames2.ReadString(controlNode, "FormatString", ref formatString);

			m_multiLine = true;
			PropertyNames2.ReadBool(controlNode, "Multiline", ref m_multiLine);

			m_bCanGrow = true;
			PropertyNames2.ReadBool(controlNode, "CanGrow", ref m_bCanGrow);

			m_bCanShrink = false;
			PropertyNames2.ReadBool(controlNode, "CanShrink", ref m_bCanShrink);

			rightToLeft = false;
			PropertyNames2.ReadBool(controlNode, "RightToLeft", ref rightToLeft);

			int i4value = 0;
			m_smRunning = SummaryRunning.None;
			if(PropertyNames2.ReadInt32(controlNode, "SummaryRunning", ref i4value))
				m_smRunning = (SummaryRunning)i4value;
			m_smGroup = null;
			PropertyNames2.ReadString(controlNode, "SummaryGroup", ref m_smGroup);

			PropertyNames2.ReadString(controlNode, "calendar", ref _calendar);

			string c = null;
			_cultureInfo = null;
			if(PropertyNames2.ReadString(controlNode, "culture", ref c))
			{
				// An unknown culture name makes the CultureInfo constructor throw.
				_cultureInfo = new CultureInfo(c);
			}

			string _className = null;
			PropertyNames2.ReadString(controlNode, "ClassName", ref _className);

			string _style = null;
			PropertyNames2.ReadString(controlNode, "Style", ref _style);

			bool inherit = false;
			// BackStyle 1 means an opaque background: white unless a BackColor attribute is given.
			// Any other value means a transparent background.
			if (PropertyNames2.ReadInt32(controlNode, "BackStyle", ref i4value))
			{
				if (i4value == 1)
				{
					BackColor = Color.White;
					if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref i4value))
					{
						BackColor = ReportUtilities.RGBIntToColor(i4value);
					}
				}
				else
				{
					BackColor = Color.Transparent;
					inherit = true;
				}
			}
			else
			{
				BackColor = Color.Transparent;
			}

			// The class name is applied before the style text, so the control's own style
			// overrides the class rules.
			ClassName = _className;
			if (_style != null)
				m_style.CSSText = _style;
			// A transparent BackStyle is applied again after the style text so the style cannot
			// make the background opaque.
			if (inherit)
				BackColor = Color.Transparent;

			if (formatString != null)
				m_text = formatString;
			RaiseOnComponentChanged();
			return true;
		}

		internal void SetPageMValue(System.Object pageCount)
		{
			if (pageCount == null)
			{
				return;
			}

			// Run date tokens are expanded before the page count is put in.
			SetDateField();
			if (m_text != null)
			{
				m_text = m_text.Replace(PAGE_M, pageCount.ToString());
			}
		}

		internal void SetPageNValue(System.Object pageNumber)
		{
			if (pageNumber == null)
			{
				return;
			}

			// With no format string there is nothing to fill in, and m_text keeps its value.
			if (formatString == null)
			{
				return;
			}

			if (m_text == null)
			{
				return;
			}

			SetDateField();
			m_text = m_text.Replace(PAGE_N, pageNumber.ToString());
		}

		private DateTime dateTime;

        /// <summary>
        /// Gets or sets the date for display.
        /// </summary>
        /// <value>
        /// The value is the date, the control must display.
        /// </value>
		/// <internalonly/>
		[DefaultValue(typeof(DateTime))]
		[LocalizedDescription("Desc_ReportInfo_Date")]
		[Category("Data")]
		internal DateTime Date
		{
			get
			{
				return dateTime;
			}
			set
			{
				dateTime = value;
			}
		}

		string _calendar;

		/// <summary>
		/// Gets or sets the Calendar for the LayoutEngine.
		/// </summary>
		/// <remarks>
		/// Gives the opportunity to use calendars, other that 
		/// <see cref="GregorianCalendar"/>.
		/// </remarks>
		/// <value>The value indicates the name of the calendar, to be used in the LayoutEngine.</value>
		[DefaultValue(null)]
		[TypeConverter(typeof(CalendarConverter))]
		[LocalizedDescription("CalendarPropertyDescription")]
		[Category("Data")]
		[Localizable(true)]
		public string Calendar
		{
			get
			{
				return _calendar;
			}
			set
			{
				_calendar = value;
			}
		}

		CultureInfo _cultureInfo;
        /// <summary>
        /// Gets or sets the Culture property.
        /// </summary>
        /// <value>The value indicates the CultureInfo, to be used in the LayoutEngine. 
        /// The default value – null indicates the current culture.</value>
		[DefaultValue(null)]
		[TypeConverter(typeof(CultureConverter))]
		[LocalizedDescription("CulturePropertyDescription")]
		[Category("Data")]
		[Localizable(true)]
		public CultureInfo Culture
		{
			get
			{
				return _cultureInfo;
			}
			set
			{
				// Setting the same instance again skips the check. A neutral culture such as "en"
				// throws, because it has no date or number formats of its own.
				if (!object.ReferenceEquals(value, _cultureInfo))
				{
					if (value != null)
					{
						if (value.IsNeutralCulture)
						{
							throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
						}
					}
					_cultureInfo = value;
				}
			}
		}

		/// <summary>
		/// Hides the data field property.
		/// </summary>
		/// <value>See <see cref="ARControl"/>.</value>
		/// <internalonly/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string DataField
		{
			get
			{
				return base.DataField;
			}
			set
			{
				base.DataField = value;
			}
		}

		internal bool HasPageNString()
		{
			if (formatString == null)
			{
				return false;
			}

			if (formatString.IndexOf(PAGE_N) != -1)
			{
				return true;
			}

			return false;
		}

		internal bool HasPageMString()
		{
			if (formatString == null)
			{
				return false;
			}

			if (formatString.IndexOf(PAGE_M) != -1)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Replaces every "{RunDateTime...}" token in m_text with the run date in the current
		/// culture. For example, "{RunDateTime: yyyy}" uses the format "yyyy" after the braces, the
		/// whitespace and the colon are removed. Returns false when there is no report, no text or
		/// no token, or when parsing or formatting fails.
		/// </summary>
		bool SetDateField()
		{
			string str = null;
			string str3 = null;
			if (!(m_theReport is SectionReport))
			{
				return false;
			}
			do
			{
				try
				{
					if (m_text == null)
					{
						return false;
					}

					string theString = m_text;
					int startIndex = theString.IndexOf(RUNDATETIME);
					if (startIndex == -1)
					{
						return false;
					}
					int index = -1;
					string format = null;
					index = theString.IndexOf("}", startIndex);
					if (startIndex == -1 || index == -1)
					{
						return false;
					}
					// The token runs to the first closing brace after its start, so each pass of
					// the loop handles one token.
					format = theString.Substring(startIndex, (index - startIndex) + 1);
					if (format == null)
					{
						return false;
					}
					str = format;
					format = format.Substring(RUNDATETIME.Length);

					//'remove whitespaces
					format = format.Replace("}", "").Trim();

					//'remove colon
					if (format.StartsWith(":"))
					{
						format = format.Substring(1);
					}
					str3 = format;
				}
				catch (Exception)
				{
					return false;
				}

				try
				{
					string str6 = null;
					if (m_text.IndexOf(RUNDATETIME) != -1)
					{
						if (m_theReport != null)
						{
							SectionReport report = m_theReport as SectionReport;
							if (report != null)
							{
								str6 = VbFunctions.Format(report.RunDateTime, str3, GetCurrentCulture());
								m_text = m_text.Replace(str, str6);
							}
						}
					}
				}
				catch (Exception)
				{
					return false;
				}
			} while (m_text.IndexOf(RUNDATETIME) != -1);

			return true;
		}

		CultureInfo GetCurrentCulture()
		{
			CultureInfo info = _cultureInfo;
			if (info == null && m_theReport is SectionReport)
			{
				info = ((SectionReport)m_theReport).GetCurrentCulture();
			}
			// A culture set on the control comes first, then the report's culture, then the
			// current thread's culture. The calendar named by _calendar is applied to the one
			// chosen.
			return ((info ?? CultureInfo.CurrentCulture).SetCalendar(_calendar));
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <internalonly/>
		public bool Kinsoku
		{
			get
			{
				// In Auto mode kinsoku is on unless the text wraps by character.
				if (m_style.Kinsoku == ddKinsokuTypes.Auto)
				{
					return (WrapMode != WrapMode.CharWrap);
				}
				else
				{
					return (m_style.Kinsoku == ddKinsokuTypes.True);
				}
			}
		}

		internal void Reset()
		{
			// Puts back the raw format string so the next page's values can be filled in again.
			m_text = formatString;
		}

		///<internalonly/>
		void ISupportInitialize.BeginInit()
        {
            initialized = false;
		}

		///<internalonly/>
		void ISupportInitialize.EndInit()
		{
		    m_style.ClassName = _className;
            if (!initialized)
            {
                initialized = true;
                // After initialization a plain black foreground is changed to Color.Empty, so
                // black is treated as no color of its own. This happens only once per BeginInit
                // and EndInit pair.
                Color defaultColor = Color.FromArgb(0, 0, 0);
                var dc = ForeColor;
                if (dc == defaultColor)
                { 
                    ForeColor = Color.Empty;
                }
            }
        }
	}
}

/*
 * Turns HTML into rich text by driving an IRichTextTarget. The HTML is first wrapped in an
 * htmlRoot element and loaded as an XmlDocument. The target is told to merge fonts and colors,
 * sync character and paragraph formats, insert text, pictures and hyperlinks, end paragraphs, and
 * open and close table rows and cells. ParseHtmlNode handles each element in three phases: it
 * applies the element's effect on open, recurses into the children with the same format objects,
 * then undoes the effect on close, using instance stacks and lists to remember what each open tag
 * changed. Construct with markup or a stream, then call Decode; most problems are logged to the
 * error list instead of thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Core.Utility;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// One instance decodes one document. Init loads the XML, Initialize creates the empty stacks
	/// and caches, and Decode consumes them. The fields below carry state across the whole
	/// recursive walk, and nothing resets them between Decode calls. Dispose only drops references.
	/// </summary>
	internal class HtmlDecoder : IDisposable
	{
		/// <summary>
		/// Style property kinds. GetStyleAtrribute maps a lower-cased property name to one of
		/// these, and None marks a name for which SetStyleAttributes has no case.
		/// </summary>
		private enum CssEnum
		{
			None,
			TextAlign,
			LineHeight,
			TextIndent,
			FontFamily,
			FontSize,
			FontStyle,
			MarginTop,
			MarginBottom,
			MarginLeft,
			MarginRight,
			Margin,
			WordSpacing,
			LetterSpacing,
			VerticalAlign,
			PaddingTop,
			PaddingRight,
			PaddingBottom,
			PaddingLeft,
			Padding,
			BorderTopWidth,
			BorderRightWidth,
			BorderBottomWidth,
			BorderLeftWidth,
			BorderWidth,
			BorderColor,
			BorderStyle,
			BorderTop,
			BorderRight,
			BorderBottom,
			BorderLeft,
			Border,
			BorderSpacing,
			Width,
			TableLayout,
			Height,
			Color,
			TextDecoration
		}

		/// <summary>
		/// Counters saved when a table opens inside an already open table or cell. ParseHtmlNode
		/// pushes one onto _cellStack and resets the row and column counters to -1.
		/// </summary>
		private struct CellStackEntry
		{
			internal int ColI;

			internal int RowI;

			internal int TableI;
		}

		private const int BASE_FONT_SIZE = 3;

		private const string DEFAULT_HTML_FONT = "Times New Roman";

		private const float DEFAULT_IMAGE_LENGTH = 3000f;

		private const string DEFAULT_PRE_TAG_FONT = "Courier New";

		private const int DEFAULT_PRE_TAG_FONTSIZE = 2;

		private const float DEFAULT_TAB_STOP = 0.5f;

		private const string DOT = ".";

		private const int HTML_FONTSIZE_TO_RTF_FONTSIZE_FACTOR = 2;

		/// <summary>
		/// Hanging distance in twips for list items. ApplyListParaBounds writes the same 359 as an
		/// offset on the left indent and its negative as the first-line indent.
		/// </summary>
		private const int ListBulletMargin = 359;

		/// <summary>
		/// Default space before and after a paragraph in twips, about 0.08 inch. The p, pre and
		/// list handling write this value 114 directly.
		/// </summary>
		private const int PARAGRAPH_SPACING = 114;

		/// <summary>
		/// Twips per point. Lengths in pt and em are multiplied by the same 20, and img falls back
		/// to 20 twips per image pixel.
		/// </summary>
		private const int POINT_TO_TWIPS = 20;

		private const float TWIPS_PER_INCH = 1440f;

		private const char SINGLE_QUOTE = '\'';

		/// <summary>
		/// Matches any run of whitespace so ProcessInputText can fold it into one space. For
		/// example, an "a", then a newline, a tab and a space, then "b" becomes "a b".
		/// </summary>
		private static readonly Regex __regexForStrippingWhiteSpaces = new Regex("(\\s)+", RegexOptions.Compiled);

		/// <summary>
		/// Row and cell indexes within the outermost table; -1 means none is open yet. Each tr or
		/// td raises its counter on open and lowers it on close, and a nested table parks both in a
		/// CellStackEntry.
		/// </summary>
		private int _cellCounter = -1;

		/// <summary>
		/// Text color indexes saved by body, font and p before their attributes can change the
		/// color. Each is popped after that element's children, so colors nest like the tags.
		/// </summary>
		private Stack<short> _colorIndexStack;

		private string _filePath;

		/// <summary>
		/// Last text run written into the current paragraph, or null right after EndParagraph.
		/// ProcessInputText treats null like a trailing space, so a leading space at the start of a
		/// paragraph is dropped.
		/// </summary>
		private string _lastParaString;

		/// <summary>
		/// Bold flags pushed by b, strong and h1 to h7. Each text node copies the top flag into the
		/// character format, and the matching closing tag removes its entry.
		/// </summary>
		private ArrayList _boldTagForHTagsList;

		/// <summary>
		/// Maps an ol nesting level to its list type as a character code: 49 for '1', 73 and 105
		/// for upper and lower roman, and 65 and 97 for upper and lower letters.
		/// </summary>
		private Hashtable _bulletMapPerLevel;

		private TableCell2 _cell;

		/// <summary>
		/// Holds one CellStackEntry for each table opened inside another table. While it is
		/// non-empty, tr, td and th create no rows or cells, so nested content flows into the
		/// enclosing cell.
		/// </summary>
		private Stack _cellStack;

		private bool _disposed;

		private ErrorCollection _errors;

		/// <summary>
		/// Caches each face name's font table index so each face is merged into the target once.
		/// The default face, font-tag faces, font-family faces and bullet faces all share it.
		/// </summary>
		private Hashtable _fontNameToIndexMap;

		/// <summary>
		/// Set by cellpadding and cellspacing while a table tag's attributes are read. A style
		/// attribute read later in the same loop then keeps those values instead of its defaults;
		/// both flags are cleared after the loop.
		/// </summary>
		private bool _hasPaddingChanged;

		private bool _hasSpacingChanged;

		private string _htmlText;

		private IRichTextTarget _iRichText;

		private bool _isLiTag;

		private bool _isPreTag;

		private bool _isTitleTag;

		/// <summary>
		/// Each list gets one entry per margin written from a style. The p handling checks whether
		/// the top and bottom trackers are empty to choose the default 114-twip spacing, and
		/// closing p removes one entry from each.
		/// </summary>
		private ArrayList _marginBottomTracker;

		private ArrayList _marginLeftTracker;

		private ArrayList _marginRightTracker;

		private ArrayList _marginTopTracker;

		private int _olLevel;

		/// <summary>
		/// Item numbers for ordered lists, either as character codes or as plain integers. The top
		/// entry is the last number shown in the innermost list.
		/// </summary>
		private Stack _olStack;

		private StringBuilder _output;

		/// <summary>
		/// How many entries the innermost ol owns on _olStack, leaving li value attributes aside.
		/// ol sets it to 0, the first li raises it to 1 without pushing, and each later item pushes
		/// one number and raises it. Closing ol pops that many entries and resets it to 1.
		/// </summary>
		private int _olNumericCounter = 1;

		private TableRow2 _row;

		private int _rowCounter = -1;

		private ReportTable _table;

		/// <summary>
		/// Table nesting depth: -1 outside tables, 0 inside the outermost table, 1 or more inside
		/// nested ones.
		/// </summary>
		private int _tableCounter = -1;

		private Stack _tableStack;

		/// <summary>
		/// Last list tab stop in twips. It is 0 outside lists, 1080 after the first ul or ol, then
		/// 720 more per nested list, and it is reset to 0 when the last list closes.
		/// </summary>
		private int _tabStopCounter;

		/// <summary>
		/// text-indent values from p styles. Closing p pops one and restores the previous one as
		/// the first-line indent, or 0 when none is left.
		/// </summary>
		private ArrayList _textIndentList;

		/// <summary>
		/// Left indents recorded by font tags that carry a style. While the list is non-empty,
		/// text-indent declarations are ignored. Closing font removes entries only while more than
		/// one remains, so the first entry stays for the rest of the decode.
		/// </summary>
		private ArrayList _textIndentListInFontTag;

		/// <summary>
		/// Alignment from the current tr, copied into each new cell. Closing tr resets it to Near
		/// and the justification code to 0.
		/// </summary>
		private CellAlignmentTypes _trAlign;

		private CellAlignmentTypes _rtVAlign = CellAlignmentTypes.Center;

		private byte _trjc;

		private int _ulLevel;

		/// <summary>
		/// Target width in inches, given to Decode. Multiplied by 1440 it becomes the base for
		/// percentage lengths.
		/// </summary>
		private float _width;

		private XmlDocument _xmlDocument;

		/// <summary>
		/// Snapshots of the character format, taken by PushCharFormatState on opening tags and
		/// written back in place by PopCharFormatState on closing tags.
		/// </summary>
		private Stack<CharacterProperties> _charFormatStack;

		/// <summary>
		/// Test entry point. TestInit prepares empty state with a fresh RichTextDocument target and
		/// an optional preloaded document, so the private steps can run without Init.
		/// </summary>
		public void TestInit()
		{
			TestInit(null);
		}

		public void TestInit(XmlDocument document)
		{
			Initialize();
			_iRichText = new RichTextDocument();
			_xmlDocument = document;
		}

		public void TestParseHtmlNode(XmlNode node, CharacterProperties charFormat, ParagraphProperties paraFormat, bool charFormatChanged, bool paraFormatChanged, bool underline)
		{
			ParseHtmlNode(node, charFormat, paraFormat, charFormatChanged, paraFormatChanged, underline);
		}

		public string TestProcessInputText(string input)
		{
			return ProcessInputText(input);
		}

		public void TestParseHtml()
		{
			ParseHtml();
		}

		public RichTextDocument RichText_ForTestsOnly => _iRichText as RichTextDocument;

		/// <summary>
		/// Direct cast used wherever single characters or strings are inserted. A target that is
		/// not a RichTextDocument makes those calls throw InvalidCastException.
		/// </summary>
		private RichTextDocument RichText => (RichTextDocument)_iRichText;

		/// <summary>
		/// Leaves every collection null; only TestInit prepares an instance built this way.
		/// </summary>
		public HtmlDecoder()
		{
		}

		/// <summary>
		/// Init runs before Initialize, and Initialize does not touch _xmlDocument or _htmlText.
		/// The loaded document therefore survives while the stacks and the error list start empty.
		/// </summary>
		public HtmlDecoder(string html)
		{
			if (!Init(html))
			{
				throw new ApplicationException("Couldnt initialize the HtmlDecoder");
			}
			Initialize();
		}

		/// <summary>
		/// A null encoding means UTF-8.
		/// </summary>
		public HtmlDecoder(Stream stream, Encoding encoding)
		{
			if (encoding == null)
			{
				encoding = Encoding.UTF8;
			}
			if (!Init(stream, encoding))
			{
				throw new ApplicationException("Couldnt initialize the HtmlDecoder");
			}
			Initialize();
		}

		/// <summary>
		/// The loaded XML re-serialized, including the htmlRoot wrapper. Returns an empty string
		/// when nothing was loaded.
		/// </summary>
		internal string HtmlText
		{
			get
			{
				if (_htmlText == null)
				{
					_htmlText = "";
				}
				return _htmlText;
			}
		}

		internal StringBuilder Output => _output;

		public string FilePath
		{
			get
			{
				return _filePath;
			}
			set
			{
				_filePath = value;
			}
		}

		/// <summary>
		/// Optional source for images; it is tried first when a picture path cannot be loaded
		/// directly.
		/// </summary>
		internal ResourceLocator ResourceLocator { get; set; }

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Does nothing when loading already logged errors. Otherwise it stores the target and the
		/// width in inches, which every later conversion uses, then walks the document. Counters
		/// and stacks are not reset, so one instance suits one call.
		/// </summary>
		public void Decode(IRichTextTarget target, float width)
		{
			if (_errors.Count > 0)
			{
				return;
			}
			if (target == null)
			{
				throw new ArgumentNullException("target", "target is null");
			}
			_iRichText = target;
			_width = width;
			ParseHtml();
		}

		private bool Init(string html)
		{
			return Init(html, null, null);
		}

		/// <summary>
		/// Reads stream.Length bytes from the current position in one Read call and surrounds them
		/// with the UTF-8 bytes of the htmlRoot tags. The loader then sees a single root element
		/// even when the fragment has several top-level tags.
		/// </summary>
		private bool Init(Stream stream, Encoding encoding)
		{
			byte[] openTag = Encoding.UTF8.GetBytes("<htmlRoot>");
			byte[] closeTag = Encoding.UTF8.GetBytes("</htmlRoot>");
			if (encoding == null)
			{
				encoding = Encoding.UTF8;
			}
			MemoryStream memoryStream = new MemoryStream();
			byte[] content = new byte[(int)stream.Length];
			stream.Read(content, 0, content.Length);
			byte[] buffer = new byte[openTag.Length + content.Length + closeTag.Length];
			Array.Copy(openTag, 0, buffer, 0, openTag.Length);
			int offset = openTag.Length;
			Array.Copy(content, 0, buffer, offset, content.Length);
			offset += content.Length;
			Array.Copy(closeTag, 0, buffer, offset, closeTag.Length);
			memoryStream.Write(buffer, 0, buffer.Length);
			memoryStream.Position = 0L;
			return Init(null, memoryStream, encoding);
		}

		/// <summary>
		/// Loads from either the string or the stream. Returns false when loading gives null or
		/// throws XmlException. For string input _htmlText is taken from the parsed XML; for stream
		/// input VerifyInput sets it.
		/// </summary>
		private bool Init(string html, Stream stream, Encoding encoding)
		{
			bool result = false;
			try
			{
				_xmlDocument = GetXmlDocument(html, stream, encoding);
				if (_xmlDocument == null)
				{
					return false;
				}
				if (html != null)
				{
					_htmlText = _xmlDocument.OuterXml;
				}
				result = true;
			}
			catch (XmlException ex)
			{
				_errors.Add("XMLException: Error while reading and loading the doc: Init(): " + ex.StackTrace);
				StringBuilder stringBuilder = new StringBuilder();
				string value = "The document failed to load. The possible reasons could be: ";
				stringBuilder.Append(value);
				value = "<, > & should be encoded as html entity; ";
				stringBuilder.Append(value);
				value = "The tags should be enclosed within matching < and >.; ";
				stringBuilder.Append(value);
				value = "Html tags has to be closed with the end tag </tag> ;";
				stringBuilder.Append(value);
				value = "Tags are case sensitive. the start and end tag should match in case sensitivity;";
				stringBuilder.Append(value);
				value = "The error occurred @lineNumber: " + ex.LineNumber + " @position: " + ex.LinePosition;
				stringBuilder.Append(value);
				result = false;
			}
			return result;
		}

		private XmlDocument GetXmlDocument(string html, Stream stream, Encoding encoding)
		{
			XmlDocument result = null;
			if (html != null)
			{
				result = VerifyInput(html);
			}
			else if (stream != null)
			{
				result = ((encoding != null) ? VerifyInput(stream, encoding) : VerifyInput(stream, null));
			}
			return result;
		}

		/// <summary>
		/// Wraps the fragment in htmlRoot so markup with several top-level elements still forms one
		/// document. A load failure logs the stack trace and returns null.
		/// </summary>
		private XmlDocument VerifyInput(string html)
		{
			string text = "<htmlRoot>" + html + "</htmlRoot>";
			try
			{
				HtmlDocumentLoader loader = new HtmlDocumentLoader(text);
				return loader.Document;
			}
			catch (XmlException ex)
			{
				_errors.Add("Verification Failed: " + ex.StackTrace);
			}
			return null;
		}

		private XmlDocument VerifyInput(Stream stream, Encoding encoding)
		{
			try
			{
				HtmlDocumentLoader loader = new HtmlDocumentLoader(stream, encoding);
				_htmlText = loader.Document.OuterXml;
				return loader.Document;
			}
			catch (XmlException ex)
			{
				_htmlText = "";
				_errors.Add("Verification Failed: " + ex.StackTrace);
			}
			return null;
		}

		/// <summary>
		/// Seeds the root formats: black text, the default face recorded in the font map, HTML size
		/// 3 (24), no paragraph spacing, and one tab stop at 360 twips. The same two objects are
		/// then handed to every top-level node and changed in place. Only XmlException is caught
		/// here.
		/// </summary>
		private void ParseHtml()
		{
			try
			{
				CharacterProperties pFInitialState = new CharacterProperties();
				ParagraphProperties pgfInitialState = new ParagraphProperties();
				_iRichText.ExternalMergeColor(Color.Black, out var colorIndex);
				pFInitialState.textColor = (short)colorIndex;
				FontInfo2 font = new FontInfo2();
				font.m_faceName = "Times New Roman";
				_iRichText.ExternalMergeFont(font, out var fontIndex);
				_fontNameToIndexMap[font.m_faceName] = fontIndex;
				pFInitialState.iFontIndex = (short)fontIndex;
				pFInitialState.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(3);
				pgfInitialState.dyaBefore = 0;
				pgfInitialState.dyaAfter = 0;
				pgfInitialState.dxTab = new List<int>();
				pgfInitialState.tabDesc = new List<byte>();
				pgfInitialState.dxTab.Add(360);
				pgfInitialState.tabDesc.Add(0);
				foreach (XmlNode childNode in _xmlDocument.DocumentElement.ChildNodes)
				{
					ParseHtmlNode(childNode, pFInitialState, pgfInitialState, false, false, false);
				}
			}
			catch (XmlException ex)
			{
				_errors.Add("Error in ParseHtml(): " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Handles one node in three phases. The opening switch changes the shared formats and
		/// emits starts. Children are then parsed recursively with the same format objects, the
		/// change flags, and an underline flag that is true if any ancestor set underline. Finally
		/// the closing chain undoes what this tag changed. The formats are the caller's objects, so
		/// anything not undone on close carries over to later siblings.
		/// </summary>
		private void ParseHtmlNode(XmlNode node, CharacterProperties charFormat, ParagraphProperties paraFormat, bool charFormatChanged, bool paraFormatChanged, bool underline)
		{
			Image image = null;
			PictureInfo.PictureType pictureType;
			PictureInfo pictureInfo = null;
			int number = 0;
			string attributeName = null;
			if (node == null)
			{
				return;
			}
			// Names are lower-cased, so tag matching ignores case; text and comment nodes arrive
			// as #text and #comment.
			string tagName = node.Name.ToLower(CultureInfo.InvariantCulture).Trim();
			bool restoreColor = false;
			bool underlineSet = false;
			if (tagName != null)
			{
				switch (tagName)
				{
				case "title":
					_isTitleTag = true;
					break;
				case "small":
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(2);
					charFormatChanged = true;
					break;
				case "table":
					_tableCounter++;
					// A table opened while a cell is open, or at depth 1 or more, counts as
					// nested. Its counters are saved and its own rows and cells are skipped.
					if (_cell != null || _tableCounter >= 1)
					{
						CellStackEntry item = default(CellStackEntry);
						item.RowI = _rowCounter;
						item.ColI = _cellCounter;
						item.TableI = _tableCounter;
						_cellStack.Push(item);
						_rowCounter = -1;
						_cellCounter = -1;
						break;
					}
					EndParagraph();
					PushCharFormatState(charFormat);
					_table = new ReportTable(true);
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						if (attributeName == null)
						{
							continue;
						}
						switch (attributeName)
						{
						case "align":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							_table.Justification = (byte)GetParaAlignment(value);
							break;
						}
						case "width":
						{
							// Width in inches. width="300" is 300 × 15 = 4500 twips, 3.125 in;
							// "50%" with a 6-inch target is 8640 × 0.5 = 4320 twips, 3 in.
							float width = ConvertHtmlUnitsToTwips(attribute.Value) / 1440f;
							_table.Attributes.Width.Value = width;
							_table.Attributes.Width.Type = UnitType.Inches;
							_table.RealWidth.Value = width;
							_table.RealWidth.Type = UnitType.Inches;
							break;
						}
						case "style":
							SetStyleAttributes(attribute, 3, paraFormat, charFormat, null, out charFormatChanged, out paraFormatChanged, out underlineSet, "table");
							break;
						case "cellspacing":
						{
							_hasSpacingChanged = true;
							// Percentages here are taken of 3 twips rather than of the page width.
							float spacing = ConvertHtmlUnitsToTwips(attribute.Value, 3f) / 1440f;
							_table.Attributes.CellSpacing.Value = spacing;
							break;
						}
						case "cellpadding":
						{
							_table.m_bUpdateCellPadding = true;
							_hasPaddingChanged = true;
							// The padding is doubled: cellpadding="2" is 30 twips, doubled to 60,
							// which is about 0.042 in.
							float padding = 2f * ConvertHtmlUnitsToTwips(attribute.Value, 3f) / 1440f;
							_table.Attributes.CellPadding.Value = padding;
							break;
						}
						case "border":
							_table.updateBorderForCells = true;
							SetTableBorder(attribute.Value.ToLower(CultureInfo.InvariantCulture), bCell: false);
							break;
						case "height":
						{
							float height = ConvertHtmlUnitsToTwips(attribute.Value);
							// A percentage height becomes 0, which marks the height as Auto; any
							// other value is converted to inches.
							if (attribute.Value == null || !attribute.Value.TrimEnd().EndsWith("%"))
							{
								height /= 1440f;
							}
							else
							{
								height = 0f;
							}
							_table.Attributes.Height.Value = height;
							if (height == 0f)
							{
								_table.Attributes.Height.Type = UnitType.Auto;
							}
							else
							{
								_table.Attributes.Height.Type = UnitType.Inches;
							}
							break;
						}
						}
					}
					// Cleared so that this table's cellpadding or cellspacing cannot feed a style
					// attribute on another table.
					_hasPaddingChanged = false;
					_hasSpacingChanged = false;
					_iRichText.ExternalTableStart(_table);
					if (_tableStack != null)
					{
						_tableStack.Push(_table);
					}
					break;
				case "meta":
					break;
				case "head":
					break;
				// body pushes the current color so its text attribute applies only inside body.
				// leftmargin goes straight to the target in twips.
				case "body":
					restoreColor = true;
					_colorIndexStack.Push(charFormat.textColor);
					pictureInfo = new PictureInfo();
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						switch (attributeName)
						{
						case "bgcolor":
							GetColorValues(attribute.Value);
							break;
						case "background":
							image = GetImageInfoFromImgTag(attribute, out pictureType);
							pictureInfo.pictType = pictureType;
							break;
						case "text":
						{
							Color textColor = GetColorValues(attribute.Value);
							if (textColor != Color.Empty)
							{
								_iRichText.ExternalMergeColor(textColor, out number);
								charFormat.textColor = (short)number;
							}
							charFormatChanged = true;
							break;
						}
						case "topmargin":
							number = (int)ConvertHtmlUnitsToTwips(attribute.Value);
							break;
						case "leftmargin":
							number = (int)ConvertHtmlUnitsToTwips(attribute.Value);
							_iRichText.SetLeftMargin(number);
							break;
						}
					}
					break;
				// font saves both the color and the full character format, so face, size and style
				// changes are undone by the pop on close. Face names are looked up in the font map
				// before a new face is merged.
				case "font":
				{
					FontInfo2 font = new FontInfo2();
					_colorIndexStack.Push(charFormat.textColor);
					restoreColor = true;
					PushCharFormatState(charFormat);
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						switch (attributeName)
						{
						case "face":
							font.m_faceName = attribute.Value;
							if (_fontNameToIndexMap.Contains(font.m_faceName))
							{
								number = (int)_fontNameToIndexMap[font.m_faceName];
								charFormat.iFontIndex = (short)number;
								charFormatChanged = true;
								break;
							}
							number = 0;
							_iRichText.ExternalMergeFont(font, out number);
							_fontNameToIndexMap[font.m_faceName] = number;
							charFormat.iFontIndex = (short)number;
							charFormatChanged = true;
							break;
						case "size":
							// size uses the HTML 1-to-7 scale through the font-tag conversion, so
							// "5" gives 36.
							charFormat.fontSizeH = (short)ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(attribute.Value, 3, charFormat);
							break;
						case "color":
							HandleMiscellaneous(CssEnum.Color, attribute.Value, ref charFormat, ref charFormatChanged, ref paraFormat, ref paraFormatChanged);
							break;
						case "style":
							SetStyleAttributes(attribute, 3, paraFormat, charFormat, font, out charFormatChanged, out paraFormatChanged, out underlineSet, "font");
							// Recording the left indent after the style switches off text-indent
							// for later style attributes.
							_textIndentListInFontTag.Add(paraFormat.dxaLeft);
							paraFormatChanged = true;
							break;
						}
					}
					charFormatChanged = true;
					break;
				}
				case "span":
					// span changes the format only through its style, but it always takes a
					// snapshot so that closing span can restore it.
					PushCharFormatState(charFormat);
					if (node.Attributes["style"] != null)
					{
						XmlAttribute styleAttribute = node.Attributes["style"];
						SetStyleAttributes(styleAttribute, 3, paraFormat, charFormat, null, out charFormatChanged, out paraFormatChanged, out underlineSet, "span");
						charFormatChanged = true;
					}
					break;
				case "#comment":
					break;
				case "basefont":
					break;
				case "br":
					// The carriage return goes in at once; the paragraph end with zero space after
					// it happens in the closing phase.
					paraFormatChanged = true;
					RichText.ExternalInsertChar('\r');
					break;
				case "tr":
					// Rows are built only for the outermost table.
					if (_cellStack.Count <= 0 && _tableCounter < 1)
					{
						_row = new TableRow2();
						_rowCounter++;
						foreach (XmlAttribute attribute in node.Attributes)
						{
							attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (attributeName)
							{
							case "align":
							{
								string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
								// Maps left, right and center to Near, Far and Center with
								// justification codes 0, 2 and 1. Other values keep the previous
								// row setting.
								if (value == "left")
								{
									_trAlign = CellAlignmentTypes.Near;
									_trjc = 0;
								}
								else if (value == "right")
								{
									_trAlign = CellAlignmentTypes.Far;
									_trjc = 2;
								}
								else if (value == "center")
								{
									_trAlign = CellAlignmentTypes.Center;
									_trjc = 1;
								}
								break;
							}
							}
						}
						_iRichText.ExternalInsertTableRow(_row);
					}
					break;
				case "em":
					charFormat.bItalic = true;
					charFormatChanged = true;
					break;
				case "tt":
					break;
				case "div":
					break;
				// Each heading flushes the pending formats, ends the running paragraph and takes a
				// snapshot, then sets bold and an HTML size: h1 is 6 (48), h2 is 5 (36), h3 is 4
				// (27), h4 is 3 (24), h5 is 2 (20), and h6 and h7 are 1 (15).
				case "h1":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(6);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "h2":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(5);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "h3":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(4);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "h4":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(3);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "h5":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(2);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "h6":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(1);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "h7":
				{
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(1);
					charFormat.bBold = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					charFormatChanged = true;
					break;
				}
				case "p":
					// p saves the color and, outside pre, the character format, then resets the
					// spacing to 114 twips.
					restoreColor = true;
					_colorIndexStack.Push(charFormat.textColor);
					if (!_isPreTag)
					{
						PushCharFormatState(charFormat);
					}
					ResetParaformatAfterBefore(ref paraFormat, -1);
					// Sibling names are compared exactly with "p". A p followed by another p ends
					// the running paragraph only when the node before it is not a p. A p after a
					// sibling that is neither p nor a list ends it. A p with no previous sibling
					// ends it only outside lists and tables.
					if (node.NextSibling != null && node.NextSibling.Name == "p")
					{
						if (node.PreviousSibling != null && node.PreviousSibling.Name != "p")
						{
							_iRichText.SyncParaFormat(paraFormat);
							_iRichText.SyncCharFormat(charFormat);
							EndParagraph();
							if (_isLiTag)
							{
								paraFormat.dxaFirst = 0;
							}
						}
					}
					else if (node.PreviousSibling != null)
					{
						if (node.PreviousSibling.Name != "p" && !HasSiblingListTag(node, false))
						{
							_iRichText.SyncParaFormat(paraFormat);
							_iRichText.SyncCharFormat(charFormat);
							EndParagraph();
							if (_isLiTag)
							{
								paraFormat.dxaFirst = 0;
							}
						}
					}
					else if (!_isLiTag && _table == null)
					{
						_iRichText.SyncParaFormat(paraFormat);
						_iRichText.SyncCharFormat(charFormat);
						EndParagraph();
					}
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						switch (attributeName)
						{
						case "align":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							paraFormat.jc = (byte)GetParaAlignment(value);
							break;
						}
						case "style":
							SetStyleAttributes(attribute, 3, paraFormat, charFormat, null, out charFormatChanged, out paraFormatChanged, out underlineSet, "p");
							charFormatChanged = true;
							break;
						}
					}
					// Default spacing applies only when no style margin has been tracked; inside
					// pre the spacing is always zero.
					if (_marginTopTracker.Count < 1)
					{
						paraFormat.dyaBefore = 114;
					}
					if (_marginBottomTracker.Count < 1)
					{
						paraFormat.dyaAfter = 114;
					}
					if (_isPreTag)
					{
						paraFormat.dyaBefore = 0;
						paraFormat.dyaAfter = 0;
					}
					paraFormatChanged = true;
					charFormatChanged = true;
					break;
				case "img":
				{
					// Width and height start at -1, meaning unset. Attribute sizes use 15 twips
					// per pixel, but unset sizes take the image's pixel size at 20 twips each. A
					// 200-pixel image without a width is therefore 4000 twips wide, while
					// width="200" gives 3000.
					pictureInfo = new PictureInfo();
					pictureInfo.goalHeight = -1L;
					pictureInfo.goalWidth = -1L;
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						switch (attributeName)
						{
						case "src":
							image = GetImageInfoFromImgTag(attribute, out pictureType);
							pictureInfo.pictType = pictureType;
							break;
						case "align":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							paraFormat.jc = (byte)GetParaAlignment(value);
							paraFormatChanged = true;
							break;
						}
						case "height":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							number = ConvertImgUnitsToTwips(value, 3);
							pictureInfo.goalHeight = number;
							break;
						}
						case "width":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							number = ConvertImgUnitsToTwips(value, 3);
							pictureInfo.goalWidth = number;
							break;
						}
						case "hspace":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							number = ConvertImgUnitsToTwips(value, 3);
							break;
						}
						case "vspace":
						{
							string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
							number = ConvertImgUnitsToTwips(value, 3);
							break;
						}
						}
					}
					// A missing image is logged and nothing is inserted; the closing phase still
					// resets fSpec and alignment.
					if (image == null)
					{
						_errors.Add("img == null");
					}
					if (image == null)
					{
						break;
					}
					if (pictureInfo.goalWidth == -1)
					{
						pictureInfo.goalWidth = image.Width * 20;
					}
					if (pictureInfo.goalHeight == -1)
					{
						pictureInfo.goalHeight = image.Height * 20;
					}
					charFormat.fSpec = 1;
					_iRichText.SyncCharFormat(charFormat);
					_iRichText.SyncParaFormat(paraFormat);
					_iRichText.InsertPicture(image, pictureInfo);
					break;
				}
				case "li":
				{
					// li ends the previous paragraph, applies the hanging indent for the current
					// depth, and writes a marker followed by a tab. The marker is a bullet from a
					// symbol face under ul or any other parent, or a formatted number under ol.
					// The font index is switched for the bullet and restored afterwards.
					_isLiTag = true;
					ResetParaformatAfterBefore(ref paraFormat, 0);
					EndParagraph();
					ApplyListParaBounds(paraFormat);
					int currentFontIndex = charFormat.iFontIndex;
					int bulletType = -1;
					int startValue = -1;
					char bulletChar;
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						switch (attributeName)
						{
						case "type":
							bulletType = GetBulletTypeForLITag(attribute.Value);
							break;
						case "value":
							startValue = ValidateOLStartTypeAttribute(attribute.Value);
							break;
						}
					}
					// value="5" pushes 4, so the increment in the ol branch shows 5.
					if (-1 != startValue)
					{
						_olStack.Push(startValue - 1);
					}
					// Without a type attribute the bullet follows ul depth: level 1 gives type 0,
					// level 2 gives 1, and level 3 and deeper give the square style.
					if (bulletType == -1)
					{
						bulletType = _ulLevel - 1;
					}
					if (node.ParentNode != null)
					{
						if (node.ParentNode.Name == "ul")
						{
							number = GetCurrentFontIndex(bulletType, out bulletChar);
							charFormat.iFontIndex = (short)number;
							_iRichText.SyncCharFormat(charFormat);
							RichText.ExternalInsertChar(bulletChar);
							RichText.ExternalInsertChar('\t');
						}
						else if (node.ParentNode.Name == "ol")
						{
							int itemNumber = 0;
							// The first item of a list, while the counter is 0, shows the top of
							// _olStack as it is; each later item shows top + 1 and pushes it. For
							// example, type 1 pushes 49, so the items are 49, 50 and 51, printed
							// as '1', '2' and '3'.
							if (_olNumericCounter == 0)
							{
								if (_olStack.Count > 0)
								{
									itemNumber = (int)_olStack.Peek();
								}
							}
							else if (_olStack.Count > 0)
							{
								itemNumber = (int)_olStack.Peek();
								itemNumber++;
								_olStack.Push(itemNumber);
							}
							// The type code recorded for this level by its ol tag, or 49 ('1')
							// when none was recorded.
							int listType = 49;
							if (_bulletMapPerLevel.Count > 0 && _bulletMapPerLevel.ContainsKey(_olLevel))
							{
								listType = (int)_bulletMapPerLevel[_olLevel];
							}
							if (charFormatChanged)
							{
								_iRichText.SyncCharFormat(charFormat);
								charFormatChanged = false;
							}
							if (listType == 73 || listType == 105)
							{
								string romanText = GetInputStringForRomanNumbering(itemNumber, listType);
								RichText.ExternalInsertString(romanText);
							}
							else if (listType == 49)
							{
								// Codes 48 to 57 are digit characters, so items 1 to 9 of a
								// default list print as one character. Code 58 prints 58 − 49 + 1
								// = "10". Numbers at or below the type code, as from start="3",
								// print as they are.
								char digit = (char)itemNumber;
								if (char.IsDigit(digit))
								{
									RichText.ExternalInsertChar(digit);
								}
								else
								{
									string numberText = null;
									if (itemNumber - listType <= 0)
									{
										numberText = Convert.ToString(itemNumber);
									}
									else
									{
										numberText = Convert.ToString(itemNumber - listType + 1);
									}
									RichText.ExternalInsertString(numberText);
								}
							}
							else
							{
								// Letter lists print the code as a character while it is a letter.
								// Past 'z' or 'Z', GetCurrentBulletFromChar builds repeated
								// letters such as "aa".
								char letter = (char)itemNumber;
								if (char.IsLetter(letter))
								{
									RichText.ExternalInsertChar(letter);
								}
								else
								{
									string bulletText = GetCurrentBulletFromChar(itemNumber, listType);
									RichText.ExternalInsertString(bulletText);
								}
							}
							// A period and a tab follow every number.
							RichText.ExternalInsertString(".");
							RichText.ExternalInsertChar('\t');
							_olNumericCounter++;
						}
						else
						{
							number = GetCurrentFontIndex(bulletType, out bulletChar);
							charFormat.iFontIndex = (short)number;
							_iRichText.SyncCharFormat(charFormat);
							RichText.ExternalInsertChar(bulletChar);
							RichText.ExternalInsertChar('\t');
						}
					}
					charFormat.iFontIndex = (short)currentFontIndex;
					paraFormatChanged = true;
					charFormatChanged = true;
					break;
				}
				case "ul":
				{
					// ul raises the depth and adds a tab stop for the marker unless one already
					// sits at that position. It also sets the hanging indent; its children see
					// zero paragraph spacing.
					ResetParaformatAfterBefore(ref paraFormat, 0);
					_ulLevel++;
					_tabStopCounter = SetTabstopForListItems(0.5f, _tabStopCounter);
					if (!paraFormat.dxTab.Contains((short)_tabStopCounter))
					{
						paraFormat.dxTab.Add((short)_tabStopCounter);
						paraFormat.tabDesc.Add(0);
					}
					ApplyListParaBounds(paraFormat);
					charFormatChanged = true;
					paraFormatChanged = true;
					break;
				}
				case "ol":
				{
					// ol records its type for this level and folds the parent's numbers into one
					// entry. It then pushes the start value or the type code, and resets the item
					// counter to 0 for the first-item rule in li.
					char listType = '1';
					int startValue = -1;
					ResetParaformatAfterBefore(ref paraFormat, 0);
					_olLevel++;
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						switch (attributeName)
						{
						case "type":
							listType = ValidateOLTagTypeAttribute(attribute.Value);
							break;
						case "start":
							startValue = ValidateOLStartTypeAttribute(attribute.Value);
							break;
						}
					}
					// A level that is used again gets its type replaced, so sibling lists at the
					// same depth each use their own type.
					if (!_bulletMapPerLevel.ContainsKey(_olLevel))
					{
						_bulletMapPerLevel.Add(_olLevel, (int)listType);
					}
					else
					{
						_bulletMapPerLevel[_olLevel] = (int)listType;
					}
					// Folds the enclosing list's entries into its last number. A parent with three
					// items leaves 49, 50, 51 and a counter of 3; these are popped and 51 is
					// pushed back. After the nested list closes, the parent's next item peeks 51
					// and shows 52, printed as '4'.
					if (_olNumericCounter > 0)
					{
						int lastNumber = 0;
						if (_olStack.Count > 0)
						{
							lastNumber = (int)_olStack.Peek();
						}
						for (int i = 0; i < _olNumericCounter; i++)
						{
							if (_olStack.Count > 0)
							{
								_olStack.Pop();
							}
						}
						_olStack.Push(lastNumber);
					}
					// start="3" pushes 3, so the first item shows 3 and the next 4. Without start
					// the type code is pushed, which li prints as '1', 'a', 'A', 'i' or 'I'.
					if (startValue != -1)
					{
						_olStack.Push(startValue);
					}
					else
					{
						_olStack.Push((int)listType);
					}
					_olNumericCounter = 0;
					_tabStopCounter = SetTabstopForListItems(0.5f, _tabStopCounter);
					if (!paraFormat.dxTab.Contains((short)_tabStopCounter))
					{
						paraFormat.dxTab.Add((short)_tabStopCounter);
						paraFormat.tabDesc.Add(0);
					}
					ApplyListParaBounds(paraFormat);
					charFormatChanged = true;
					paraFormatChanged = true;
					break;
				}
				case "td":
				case "th":
					// Cells are built only for the outermost table. Each starts with the row
					// alignment and takes a character-format snapshot for the closing phase.
					if (_cellStack.Count <= 0 && _tableCounter < 1)
					{
						_cellCounter++;
						_cell = new TableCell2(true);
						_cell.Attributes.Align = _trAlign;
						_cell.TableCellInfo.jc = _trjc;
						PushCharFormatState(charFormat);
						foreach (XmlAttribute attribute in node.Attributes)
						{
							attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							if (attributeName == null)
							{
								continue;
							}
							switch (attributeName)
							{
							case "align":
							{
								string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
								if (value == "left")
								{
									_cell.Attributes.Align = CellAlignmentTypes.Near;
									_cell.TableCellInfo.jc = 0;
								}
								else if (value == "right")
								{
									_cell.Attributes.Align = CellAlignmentTypes.Far;
									_cell.TableCellInfo.jc = 2;
								}
								else if (value == "center")
								{
									_cell.Attributes.Align = CellAlignmentTypes.Center;
									_cell.TableCellInfo.jc = 1;
								}
								break;
							}
							case "style":
								SetStyleAttributes(attribute, 3, paraFormat, charFormat, null, out charFormatChanged, out paraFormatChanged, out underlineSet, "td");
								break;
							case "width":
							{
								string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
								_cell.Attributes.Width.Type = UnitType.Inches;
								_cell.Attributes.Width.Value = ConvertHtmlUnitsToTwips(value) / 1440f;
								break;
							}
							case "valign":
							{
								// valign accepts only left, right and center, mapped to Near, Far
								// and Center; other values keep what the cell had.
								string value = attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim();
								if (value == "left")
								{
									_cell.Attributes.VAlign = CellAlignmentTypes.Near;
								}
								else if (value == "right")
								{
									_cell.Attributes.VAlign = CellAlignmentTypes.Far;
								}
								else if (value == "center")
								{
									_cell.Attributes.VAlign = CellAlignmentTypes.Center;
								}
								break;
							}
							case "border":
								break;
							// A span of 0, or a value that does not parse as an integer, becomes
							// 1.
							case "rowspan":
								try
								{
									_cell.Attributes.RowSpan = int.Parse(attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
									if (_cell.Attributes.RowSpan == 0)
									{
										_cell.Attributes.RowSpan = 1;
									}
								}
								catch (ArgumentNullException)
								{
									_cell.Attributes.RowSpan = 1;
								}
								catch (FormatException)
								{
									_cell.Attributes.RowSpan = 1;
								}
								catch (OverflowException)
								{
									_cell.Attributes.RowSpan = 1;
								}
								break;
							case "colspan":
								try
								{
									_cell.Attributes.ColSpan = int.Parse(attribute.Value.ToLower(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
									if (_cell.Attributes.ColSpan == 0)
									{
										_cell.Attributes.ColSpan = 1;
									}
								}
								catch (ArgumentNullException)
								{
									_cell.Attributes.ColSpan = 1;
								}
								catch (FormatException)
								{
									_cell.Attributes.ColSpan = 1;
								}
								catch (OverflowException)
								{
									_cell.Attributes.ColSpan = 1;
								}
								break;
							}
						}
						// Header cells are centered whatever their align attribute says.
						if (tagName == "th")
						{
							_cell.Attributes.Align = CellAlignmentTypes.Center;
							_cell.TableCellInfo.jc = 1;
						}
						_iRichText.ExternalInsertTableCell(_cell);
					}
					break;
				case "strong":
					// Pushing true onto the bold list keeps text below bold even if another tag
					// clears the flag in the format.
					charFormat.bBold = true;
					charFormatChanged = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					break;
				case "center":
					// center ends the paragraph with zero spacing and centers text. Its closing
					// tag ends the paragraph again and sets left alignment.
					paraFormat.dyaBefore = 0;
					paraFormat.dyaAfter = 0;
					EndParagraph();
					paraFormat.jc = 1;
					paraFormatChanged = true;
					charFormatChanged = true;
					break;
				case "strike":
					charFormat.bStrike = true;
					charFormatChanged = true;
					break;
				case "big":
					// big takes a snapshot and steps to the next HTML size, for example 24 to 27.
					// By contrast, small sets size 2 (20), and its closing sets size 3 (24)
					// instead of restoring.
					PushCharFormatState(charFormat);
					charFormat.fontSizeH = (short)GetNextFontSizeforHTags(charFormat.fontSizeH);
					charFormatChanged = true;
					break;
				case "sup":
					charFormat.supersubscript = 1;
					charFormatChanged = true;
					break;
				case "sub":
					charFormat.supersubscript = 2;
					charFormatChanged = true;
					break;
				case "pre":
				{
					// pre flushes the character format, ends the paragraph, takes a snapshot and
					// switches to a fixed face. The flag makes p and text handling keep line
					// breaks and zero spacing until pre closes.
					_isPreTag = true;
					_iRichText.SyncCharFormat(charFormat);
					EndParagraph();
					PushCharFormatState(charFormat);
					FontInfo2 preFont = new FontInfo2();
					preFont.m_faceName = "Courier New";
					int preFontIndex = 0;
					_iRichText.ExternalMergeFont(preFont, out preFontIndex);
					charFormat.iFontIndex = (short)preFontIndex;
					// Passing "2" through the font-tag conversion gives HTML size 2, which is 20.
					charFormat.fontSizeH = (short)ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(2.ToString(CultureInfo.InvariantCulture), 2, charFormat);
					charFormatChanged = true;
					paraFormatChanged = true;
					break;
				}
				case "#text":
				{
					// Title text is skipped. Other text gets the top bold flag and synced formats,
					// then is either whitespace-folded or, inside pre, written piece by piece.
					if (_isTitleTag)
					{
						break;
					}
					string text = node.InnerText.ToString();
					if (_boldTagForHTagsList.Count >= 1)
					{
						charFormat.bBold = (bool)_boldTagForHTagsList[_boldTagForHTagsList.Count - 1];
						charFormatChanged = true;
					}
					// Loose text directly inside a list, outside an li, is indented a further 360
					// twips (.25in) and starts a new paragraph. The closing phase of this node
					// subtracts the 360 again.
					if (_ulLevel + _olLevel > 0 && !_isLiTag)
					{
						number = (int)ConvertHtmlUnitsToTwips(".25in");
						paraFormat.dxaLeft += number;
						EndParagraph();
					}
					// With no pending change both formats are still synced, so every text run
					// carries the current formats.
					if (!charFormatChanged && !paraFormatChanged)
					{
						_iRichText.SyncCharFormat(charFormat);
						_iRichText.SyncParaFormat(paraFormat);
					}
					if (charFormatChanged)
					{
						_iRichText.SyncCharFormat(charFormat);
						charFormatChanged = false;
					}
					if (paraFormatChanged)
					{
						_iRichText.SyncParaFormat(paraFormat);
						paraFormatChanged = false;
					}
					// Outside pre, whitespace is collapsed, a leading space after one already
					// written is dropped, and literal "&#160" text becomes a space. Runs that end
					// up empty are skipped.
					if (!_isPreTag)
					{
						text = ProcessInputText(text);
						text = ConvertWhiteSpaces(text);
						if (text.Length == 0)
						{
							break;
						}
						RichText.ExternalInsertString(text);
						break;
					}
					// Inside pre a leading CRLF is dropped and the rest is split at each carriage
					// return, so pieces after the first still begin with the line feed. Those
					// later pieces get zero spacing.
					string lineBreak = char.ToString('\r') + char.ToString('\n');
					text = ConvertWhiteSpaces(text);
					if (text.StartsWith(lineBreak))
					{
						text = text.Remove(0, 2);
					}
					string[] lines = text.Split('\r');
					for (int i = 0; i < lines.Length; i++)
					{
						string line = lines[i];
						if (line == null)
						{
							continue;
						}
						if (i == 0)
						{
							if (line.Length != 0)
							{
								RichText.ExternalInsertString(line);
								_iRichText.SyncParaFormat(paraFormat);
							}
						}
						else if (line.Length != 0)
						{
							paraFormat.dyaAfter = 0;
							paraFormat.dyaBefore = 0;
							_iRichText.SyncParaFormat(paraFormat);
							RichText.ExternalInsertString(line);
						}
						else
						{
							paraFormat.dyaAfter = 0;
							paraFormat.dyaBefore = 0;
							RichText.ExternalInsertString(line);
							_iRichText.SyncParaFormat(paraFormat);
						}
					}
					break;
				}
				case "a":
					// href registers the link with the target and stores its index in the format;
					// closing a resets it to -1.
					foreach (XmlAttribute attribute in node.Attributes)
					{
						attributeName = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
						if (attributeName == "href")
						{
							string href = attribute.Value.Trim();
							charFormat.hrefIndex = _iRichText.AddHyperlink(href);
						}
					}
					break;
				case "b":
					charFormat.bBold = true;
					charFormatChanged = true;
					_boldTagForHTagsList.Add(charFormat.bBold);
					break;
				case "i":
					charFormat.bItalic = true;
					charFormatChanged = true;
					break;
				case "u":
					charFormat.underlineStyle = 1;
					charFormatChanged = true;
					// underlineSet tells this node's closing phase that it turned underline on;
					// children inherit it through the underline argument.
					underlineSet = true;
					break;
				}
			}
			// Children share this node's format objects. The flags are passed by value, so a
			// child's changes to them do not come back.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				// A br with any child logs an error and throws HtmlParseException at the first
				// child, leaving the recursion.
				if (tagName.ToLower(CultureInfo.InvariantCulture).Trim() == "br" && node.ChildNodes.Count >= 1)
				{
					_errors.Add("<br> tag should not enclose any text. ");
					throw new HtmlParseException("<br> tag should not enclose any text");
				}
				ParseHtmlNode(childNode, charFormat, paraFormat, charFormatChanged, paraFormatChanged, underline | underlineSet);
			}
			// Restored after the children so their color changes end with this element.
			if (restoreColor)
			{
				charFormat.textColor = _colorIndexStack.Pop();
			}
			// title returns early, which turns text output back on.
			if (tagName == "title")
			{
				_isTitleTag = false;
				return;
			}
			// Closing b removes its bold entry. Bold stays on only when more than one entry
			// remains, taking the new top flag; otherwise it is off. The return skips the closing
			// chain below.
			if (tagName == "b")
			{
				bool bold = false;
				if (_boldTagForHTagsList.Count >= 1)
				{
					_boldTagForHTagsList.RemoveAt(_boldTagForHTagsList.Count - 1);
					if (_boldTagForHTagsList.Count > 1)
					{
						bold = (bool)_boldTagForHTagsList[_boldTagForHTagsList.Count - 1];
					}
					else
					{
						bold = false;
					}
				}
				else
				{
					bold = false;
				}
				charFormat.bBold = bold;
				return;
			}
			// i sets italic off rather than restoring it, so italic from an outer tag also ends
			// here.
			if (tagName == "i")
			{
				charFormat.bItalic = false;
				return;
			}
			if (tagName == "center")
			{
				EndParagraph();
				paraFormat.jc = 0;
				_iRichText.SyncParaFormat(paraFormat);
				return;
			}
			// Closing p undoes this node's underline, syncs, and restores the snapshot when
			// outside pre.
			if (tagName == "p")
			{
				if (!underline & underlineSet)
				{
					charFormat.underlineStyle = 0;
				}
				_iRichText.SyncCharFormat(charFormat);
				if (!_isPreTag)
				{
					PopCharFormatState(charFormat);
				}
				// Inside li the paragraph ends only when a sibling follows that is not ul or ol,
				// and the rest of the p cleanup is skipped.
				if (_isLiTag)
				{
					if (node.NextSibling != null && !HasSiblingListTag(node, true))
					{
						EndParagraph();
						paraFormat.dxaFirst = 0;
					}
					return;
				}
				// Restores the enclosing text-indent. With 360 and 720 recorded, closing pops 720
				// and sets the first-line indent to 360.
				if (_textIndentList.Count > 0)
				{
					_textIndentList.RemoveAt(_textIndentList.Count - 1);
					if (_textIndentList.Count > 0)
					{
						paraFormat.dxaFirst = (int)_textIndentList[_textIndentList.Count - 1];
					}
					else
					{
						paraFormat.dxaFirst = 0;
					}
				}
				paraFormat.jc = 0;
				EndParagraph();
				// A tracked margin is consumed and its spacing becomes 0; otherwise it is 114. The
				// table check below forces both to 0 outside tables, so 114 survives only inside a
				// table.
				if (_marginTopTracker.Count >= 1)
				{
					_marginTopTracker.RemoveAt(_marginTopTracker.Count - 1);
					paraFormat.dyaBefore = 0;
				}
				else
				{
					paraFormat.dyaBefore = 114;
				}
				if (_marginBottomTracker.Count >= 1)
				{
					_marginBottomTracker.RemoveAt(_marginBottomTracker.Count - 1);
					paraFormat.dyaAfter = 0;
				}
				else
				{
					paraFormat.dyaAfter = 114;
				}
				paraFormat.lineSpacing.SetAtLeast(0);
				paraFormat.dxaLeft = 0;
				paraFormat.dxaRight = 0;
				if (_isPreTag)
				{
					paraFormat.dyaAfter = 0;
					paraFormat.dyaBefore = 0;
				}
				if (_table == null)
				{
					paraFormat.dyaAfter = 0;
					paraFormat.dyaBefore = 0;
				}
				_iRichText.SyncParaFormat(paraFormat);
			}
			else if (tagName == "br")
			{
				// br ends the paragraph with zero space after it. It then restores space after and
				// zeroes space before, so lines split by br sit tight.
				int dyaAfter = paraFormat.dyaAfter;
				paraFormat.dyaAfter = 0;
				_iRichText.SyncParaFormat(paraFormat);
				EndParagraph();
				paraFormat.dyaBefore = 0;
				paraFormat.dyaAfter = dyaAfter;
			}
			else if (tagName == "u")
			{
				if (!underline & underlineSet)
				{
					charFormat.underlineStyle = 0;
				}
			}
			else if (tagName == "hr")
			{
				charFormat.underlineStyle = 0;
			}
			else if (tagName == "h1" || tagName == "h2" || tagName == "h3" || tagName == "h4" || tagName == "h5" || tagName == "h6" || tagName == "h7")
			{
				// A heading drops its bold entry and restores its snapshot. It then ends the
				// paragraph unless the next sibling is another heading, whose opening ends it
				// anyway.
				if (_boldTagForHTagsList.Count >= 1)
				{
					bool bBold = false;
					_boldTagForHTagsList.RemoveAt(_boldTagForHTagsList.Count - 1);
					if (_boldTagForHTagsList.Count > 1)
					{
						bBold = (bool)_boldTagForHTagsList[_boldTagForHTagsList.Count - 1];
					}
					charFormat.bBold = bBold;
				}
				else
				{
					charFormat.bBold = false;
				}
				PopCharFormatState(charFormat);
				_iRichText.SyncCharFormat(charFormat);
				if (node.NextSibling != null)
				{
					switch (node.NextSibling.Name.Trim())
					{
					case "h1":
					case "h2":
					case "h3":
					case "h4":
					case "h5":
					case "h6":
					case "h7":
						break;
					default:
						EndParagraph();
						break;
					}
				}
				else
				{
					EndParagraph();
				}
			}
			else if (tagName == "font")
			{
				if (!underline & underlineSet)
				{
					charFormat.underlineStyle = 0;
				}
				PopCharFormatState(charFormat);
				if (_textIndentListInFontTag.Count > 1)
				{
					_textIndentListInFontTag.RemoveAt(_textIndentListInFontTag.Count - 1);
				}
			}
			else if (tagName == "big")
			{
				PopCharFormatState(charFormat);
			}
			else if (tagName == "small")
			{
				charFormat.fontSizeH = (short)ConvertHTagsFontSizeToRtfFontSizeInPoints(3);
			}
			else if (tagName != "body")
			{
				// Closing img clears fSpec and, when an alignment was set, returns the paragraph
				// to left alignment.
				if (tagName == "img")
				{
					charFormat.fSpec = 0;
					if (paraFormat.jc != 0)
					{
						paraFormat.jc = (byte)GetParaAlignment("left");
						_iRichText.SyncParaFormat(paraFormat);
					}
				}
				else if (tagName == "strong")
				{
					if (_boldTagForHTagsList.Count >= 1)
					{
						bool bBold2 = false;
						_boldTagForHTagsList.RemoveAt(_boldTagForHTagsList.Count - 1);
						if (_boldTagForHTagsList.Count > 1)
						{
							bBold2 = (bool)_boldTagForHTagsList[_boldTagForHTagsList.Count - 1];
						}
						charFormat.bBold = bBold2;
					}
					else
					{
						charFormat.bBold = false;
					}
				}
				else if (tagName == "span")
				{
					if (!underline & underlineSet)
					{
						charFormat.underlineStyle = 0;
					}
					PopCharFormatState(charFormat);
				}
				else if (tagName == "em")
				{
					charFormat.bItalic = false;
				}
				else if (tagName == "sub")
				{
					charFormat.supersubscript = 0;
				}
				else if (tagName == "sup")
				{
					charFormat.supersubscript = 0;
				}
				else if (tagName == "pre")
				{
					_isPreTag = false;
					EndParagraph();
					paraFormat.dyaAfter = 114;
					paraFormat.dyaBefore = 114;
					_iRichText.SyncParaFormat(paraFormat);
					PopCharFormatState(charFormat);
					_iRichText.SyncCharFormat(charFormat);
				}
				else if (tagName == "strike")
				{
					charFormat.bStrike = false;
				}
				else if (tagName == "li")
				{
					_isLiTag = false;
					// If text follows the li directly, a carriage return is inserted and _isLiTag
					// stays true until that text node closes, so the text is not treated as loose
					// list text.
					if (node.NextSibling != null && node.NextSibling.Name == "#text")
					{
						_iRichText.ExternalInsertChar('\r');
						_isLiTag = true;
					}
				}
				else if (tagName == "ul")
				{
					// With lists still open, the indent is re-applied for the remaining depth.
					// Leaving the last list restores 114 spacing, ends the paragraph, and clears
					// the indent and the tab counter.
					_ulLevel--;
					if (_ulLevel + _olLevel > 0)
					{
						ApplyListParaBounds(paraFormat);
					}
					if (_ulLevel + _olLevel <= 0)
					{
						ResetParaformatAfterBefore(ref paraFormat, -1);
						EndParagraph();
						ResetListParaBounds(paraFormat);
						_iRichText.SyncParaFormat(paraFormat);
						_tabStopCounter = 0;
					}
				}
				else if (tagName == "ol")
				{
					// Pops the numbers this list pushed and resets the counter to 1, so the
					// parent's next item increments from the number it held before.
					for (int i = 0; i < _olNumericCounter; i++)
					{
						if (_olStack.Count >= 1)
						{
							_olStack.Pop();
						}
					}
					_olNumericCounter = 1;
					_olLevel--;
					if (_ulLevel + _olLevel > 0)
					{
						ApplyListParaBounds(paraFormat);
					}
					if (_ulLevel + _olLevel <= 0)
					{
						ResetParaformatAfterBefore(ref paraFormat, -1);
						ResetListParaBounds(paraFormat);
						EndParagraph();
						_tabStopCounter = 0;
					}
				}
				else if (tagName == "table")
				{
					if (!underline & underlineSet)
					{
						charFormat.underlineStyle = 0;
					}
					// A nested table only discards its saved entry, while the outermost one is
					// closed on the target. The character snapshot is restored only at the
					// outermost depth, matching where it was taken.
					if (_cellStack.Count > 0)
					{
						_cellStack.Pop();
					}
					else
					{
						_iRichText.ExternalTableEnd();
					}
					if (_tableCounter <= 0)
					{
						PopCharFormatState(charFormat);
						_iRichText.SyncCharFormat(charFormat);
					}
					_tableCounter--;
				}
				else if (tagName == "tr")
				{
					// The row end applies only outside nested tables, but the row alignment always
					// resets.
					if (_cellStack.Count <= 0)
					{
						_rowCounter--;
						_iRichText.ExternalTableRowEnd();
						_row = new TableRow2();
					}
					_trAlign = CellAlignmentTypes.Near;
					_trjc = 0;
					_rtVAlign = CellAlignmentTypes.Center;
				}
				else if (tagName == "td" || tagName == "th")
				{
					if (!underline & underlineSet)
					{
						charFormat.underlineStyle = 0;
					}
					// The cell end and snapshot restore mirror the opening checks. _cell becomes
					// null, so a later table here is judged nested by depth alone.
					if (_cellStack.Count <= 0)
					{
						_cellCounter--;
						_iRichText.ExternalTableCellEnd();
						_cell = null;
					}
					if (_tableCounter <= 0)
					{
						PopCharFormatState(charFormat);
						_iRichText.SyncCharFormat(charFormat);
					}
				}
				else if (tagName == "#text")
				{
					if (_isTitleTag)
					{
						return;
					}
					// Removes the extra 360-twip indent that loose list text received on open.
					if (_ulLevel + _olLevel > 0 && !_isLiTag)
					{
						number = (int)ConvertHtmlUnitsToTwips(".25in");
						paraFormat.dxaLeft -= number;
					}
					if (node.PreviousSibling != null && node.PreviousSibling.Name == "li" && _isLiTag)
					{
						_isLiTag = false;
					}
				}
				else if (tagName == "a")
				{
					charFormat.hrefIndex = -1;
				}
			}
		}

		/// <summary>
		/// Stores a copy, so later changes to the live format leave the snapshot alone.
		/// </summary>
		internal void PushCharFormatState(CharacterProperties charFormat)
		{
			CharacterProperties copy = new CharacterProperties();
			charFormat.CopyTo(copy);
			_charFormatStack.Push(copy);
		}

		/// <summary>
		/// Copies the latest snapshot back into the given object, so every holder of that object
		/// sees the restored state. Each pop must match an earlier push, or Stack.Pop throws
		/// InvalidOperationException.
		/// </summary>
		internal void PopCharFormatState(CharacterProperties charFormat)
		{
			_charFormatStack.Pop().CopyTo(charFormat);
		}

		internal Stack<CharacterProperties> GetCharFormatStack()
		{
			return _charFormatStack;
		}

		private void ResetListParaBounds(ParagraphProperties paraFormat)
		{
			paraFormat.dxaLeft = 0;
			paraFormat.dxaFirst = 0;
		}

		/// <summary>
		/// True when the next sibling (bNext) or the previous one is ul or ol, compared without
		/// case.
		/// </summary>
		private bool HasSiblingListTag(XmlNode node, bool bNext)
		{
			XmlNode xmlNode = (bNext ? node.NextSibling : node.PreviousSibling);
			if (xmlNode == null)
			{
				return false;
			}
			switch (xmlNode.Name.ToLower(CultureInfo.InvariantCulture).Trim())
			{
			case "ul":
			case "ol":
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Parses a style attribute. Text, font and margin properties change the passed formats at
		/// once. Padding, border, spacing, width and height collect in locals and are copied at the
		/// end only to the open cell (tagName "td") or to the table (tagName "table"). The out
		/// flags report which format changed and whether underline was set.
		/// </summary>
		private void SetStyleAttributes(XmlAttribute styleTag, int fontSize, ParagraphProperties pgfmt, CharacterProperties pFInit, FontInfo2 curFont, out bool bCharFormatForAttrChanged, out bool bParaFormatForAttrChanged, out bool bUnderline, string tagName)
		{
			bCharFormatForAttrChanged = false;
			bParaFormatForAttrChanged = false;
			bUnderline = false;
			if (styleTag.Value == null)
			{
				return;
			}
			if (styleTag.Value.Length == 0)
			{
				return;
			}
			SideMargins borderWidths = new SideMargins();
			Border border = new Border();
			border.TopColor = Color.Empty;
			border.RightColor = Color.Empty;
			border.BottomColor = Color.Empty;
			border.LeftColor = Color.Empty;
			BorderLineStyle borderLineStyle = BorderLineStyle.None;
			Padding padding = new Padding();
			Spacing spacing = new Spacing();
			// Defaults in inches that reach the cell or table when the style has no padding or
			// border-spacing declaration.
			padding.Value = 0.002f;
			spacing.Value = 0.002f;
			// -1 means no width was declared; the value is still written to the cell or table at
			// the end.
			float width = -1f;
			float height = 0f;
			char[] separator = new char[1]
			{
				';'
			};
			char[] separator2 = new char[1]
			{
				':'
			};
			string[] declarations = styleTag.Value.Split(separator);
			int count = declarations.Length;
			for (int i = 0; i < count; i++)
			{
				string[] pair = declarations[i].Split(separator2);
				// Declarations split on ';', each into a name and a value at ':', both lower-cased
				// and trimmed. A declaration without ':', or with an empty name or value, is
				// skipped, and a value keeps only the text before any further ':'.
				if (pair == null || pair.Length <= 1)
				{
					continue;
				}
				string name = pair[0].ToLower(CultureInfo.InvariantCulture).Trim();
				if (name == null || name.Length == 0)
				{
					continue;
				}
				string styleValue = pair[1].ToLower(CultureInfo.InvariantCulture).Trim();
				if (styleValue == null || styleValue.Length == 0)
				{
					continue;
				}
				CssEnum styleAtrribute = GetStyleAtrribute(name);
				switch (styleAtrribute)
				{
				case CssEnum.TextAlign:
					pgfmt.jc = (byte)GetParaAlignment(styleValue);
					bParaFormatForAttrChanged = true;
					break;
				case CssEnum.LineHeight:
				{
					// line-height sets the line spacing and splits it equally before and after:
					// 12pt is 240 twips, giving 120 before and 120 after. Both halves are tracked
					// as margins.
					int lineHeightInTwips = GetLineHeightInTwips(styleValue, fontSize, pFInit);
					pgfmt.lineSpacing.dyaLine = lineHeightInTwips;
					pgfmt.dyaBefore = lineHeightInTwips / 2;
					_marginTopTracker.Add(pgfmt.dyaBefore);
					pgfmt.dyaAfter = lineHeightInTwips / 2;
					_marginBottomTracker.Add(pgfmt.dyaAfter);
					bParaFormatForAttrChanged = true;
					break;
				}
				case CssEnum.TextIndent:
				{
					int indent = (int)ConvertHtmlUnitsToTwips(styleValue);
					// Ignored while any font tag has recorded a style indent.
					if (_textIndentListInFontTag.Count < 1)
					{
						pgfmt.dxaFirst = indent;
						_textIndentList.Add(pgfmt.dxaFirst);
						bParaFormatForAttrChanged = true;
					}
					break;
				}
				case CssEnum.FontFamily:
				{
					// Only the first family before a comma is used, with surrounding single quotes
					// removed. The value is already lower-cased, so 'My Face' reaches the font
					// table as my face.
					int commaIndex = styleValue.IndexOf(',');
					string family = null;
					if (commaIndex == -1)
					{
						family = styleValue;
					}
					else
					{
						family = styleValue.Substring(0, commaIndex);
					}
					family = RemoveSingleQuotes(family);
					if (family.Length == 0)
					{
						break;
					}
					if (curFont == null)
					{
						curFont = new FontInfo2();
					}
					curFont.m_faceName = family;
					int pnFIndex = 0;
					if (_fontNameToIndexMap.Contains(curFont.m_faceName))
					{
						pnFIndex = (int)_fontNameToIndexMap[curFont.m_faceName];
						pFInit.iFontIndex = (short)pnFIndex;
						bCharFormatForAttrChanged = true;
						break;
					}
					pnFIndex = 0;
					_iRichText.ExternalMergeFont(curFont, out pnFIndex);
					_fontNameToIndexMap[curFont.m_faceName] = pnFIndex;
					pFInit.iFontIndex = (short)pnFIndex;
					bCharFormatForAttrChanged = true;
					break;
				}
				case CssEnum.FontSize:
				{
					// The result is twips divided by 10: 12pt is 240 twips, giving 24, the same as
					// HTML size 3. Percentages use ten times the current size as their base, so
					// 150% of 24 is 360 twips, giving 36.
					float size = ConvertHtmlUnitsToTwips(styleValue, pFInit.fontSizeH * 10);
					size *= 0.75f;
					size /= 7.5f;
					pFInit.fontSizeH = (short)size;
					bCharFormatForAttrChanged = true;
					break;
				}
				case CssEnum.FontStyle:
					switch (styleValue)
					{
					case "italic":
						pFInit.bItalic = true;
						bCharFormatForAttrChanged = true;
						break;
					case "normal":
						pFInit.bItalic = false;
						bCharFormatForAttrChanged = true;
						break;
					}
					break;
				case CssEnum.MarginTop:
				case CssEnum.MarginBottom:
				case CssEnum.MarginLeft:
				case CssEnum.MarginRight:
				case CssEnum.Margin:
					HandleMargins(styleAtrribute, styleValue, ref pgfmt, ref bParaFormatForAttrChanged);
					break;
				case CssEnum.PaddingTop:
				case CssEnum.PaddingRight:
				case CssEnum.PaddingBottom:
				case CssEnum.PaddingLeft:
				case CssEnum.Padding:
					// Marks the open cell as having its own padding.
					if (_table != null && _cell != null)
					{
						_cell.HasOwnPadding = true;
					}
					HandlePadding(styleAtrribute, styleValue, ref padding);
					break;
				case CssEnum.BorderTopWidth:
				case CssEnum.BorderRightWidth:
				case CssEnum.BorderBottomWidth:
				case CssEnum.BorderLeftWidth:
				case CssEnum.BorderWidth:
				case CssEnum.BorderColor:
				case CssEnum.BorderStyle:
				case CssEnum.BorderTop:
				case CssEnum.BorderRight:
				case CssEnum.BorderBottom:
				case CssEnum.BorderLeft:
				case CssEnum.Border:
					if (_cell != null)
					{
						_cell.ShouldUpdateBorder = false;
					}
					HandleBorder(styleAtrribute, styleValue, border, borderWidths, ref borderLineStyle);
					break;
				case CssEnum.BorderSpacing:
					HandleSpacing(styleAtrribute, styleValue, ref spacing);
					break;
				case CssEnum.Width:
					// Width stays in twips for percentages and becomes inches otherwise; height
					// becomes inches, or 0 for percentages.
					width = ConvertHtmlUnitsToTwips(styleValue);
					if (styleValue == null || !styleValue.TrimEnd().EndsWith("%"))
					{
						width /= 1440f;
					}
					break;
				case CssEnum.Height:
					height = ConvertHtmlUnitsToTwips(styleValue);
					if (styleValue == null || !styleValue.TrimEnd().EndsWith("%"))
					{
						height /= 1440f;
						break;
					}
					height = 0f;
					break;
				case CssEnum.TableLayout:
					if (_table != null)
					{
						switch (styleValue)
						{
						case "fixed":
							_table.TableLayout = TableLayoutType.FixedLayout;
							break;
						case "auto":
							_table.TableLayout = TableLayoutType.AutoLayout;
							break;
						}
					}
					break;
				case CssEnum.Color:
					HandleMiscellaneous(styleAtrribute, styleValue, ref pFInit, ref bCharFormatForAttrChanged, ref pgfmt, ref bParaFormatForAttrChanged);
					break;
				case CssEnum.TextDecoration:
					if (styleValue == "underline")
					{
						pFInit.underlineStyle = 1;
						bUnderline = true;
						bCharFormatForAttrChanged = true;
					}
					break;
				}
			}
			// Copies the collected values to the cell. Width is always copied; border widths only
			// when positive, colors only when not Empty, styles only when non-zero; padding on all
			// four sides.
			if ("td" == tagName && _table != null && _cell != null)
			{
				_cell.Attributes.Width.Value = width;
				_cell.Attributes.Width.Type = UnitType.Inches;
				if (borderWidths.Top > 0f)
				{
					_cell.BorderWidth.Top = borderWidths.Top;
				}
				if (borderWidths.Left > 0f)
				{
					_cell.BorderWidth.Left = borderWidths.Left;
				}
				if (borderWidths.Bottom > 0f)
				{
					_cell.BorderWidth.Bottom = borderWidths.Bottom;
				}
				if (borderWidths.Right > 0f)
				{
					_cell.BorderWidth.Right = borderWidths.Right;
				}
				if (border.TopColor != Color.Empty)
				{
					_cell.Attributes.Border.TopColor = border.TopColor;
				}
				if (border.RightColor != Color.Empty)
				{
					_cell.Attributes.Border.RightColor = border.RightColor;
				}
				if (border.BottomColor != Color.Empty)
				{
					_cell.Attributes.Border.BottomColor = border.BottomColor;
				}
				if (border.LeftColor != Color.Empty)
				{
					_cell.Attributes.Border.LeftColor = border.LeftColor;
				}
				if (border.TopStyle != 0)
				{
					_cell.Attributes.Border.TopStyle = border.TopStyle;
				}
				if (border.LeftStyle != 0)
				{
					_cell.Attributes.Border.LeftStyle = border.LeftStyle;
				}
				if (border.BottomStyle != 0)
				{
					_cell.Attributes.Border.BottomStyle = border.BottomStyle;
				}
				if (border.RightStyle != 0)
				{
					_cell.Attributes.Border.RightStyle = border.RightStyle;
				}
				_cell.Attributes.Padding.Top.Value = padding.Top.Value;
				_cell.Attributes.Padding.Right.Value = padding.Right.Value;
				_cell.Attributes.Padding.Bottom.Value = padding.Bottom.Value;
				_cell.Attributes.Padding.Left.Value = padding.Left.Value;
			}
			else
			{
				// Otherwise only a table tag, with a table open and no cell open, receives the
				// values. RealWidth is taken from the decode width, not from the style width.
				if (!("table" == tagName) || _table == null || _cell != null)
				{
					return;
				}
				_table.Attributes.Width.Value = width;
				_table.Attributes.Width.Type = UnitType.Inches;
				_table.RealWidth.Value = _width;
				_table.RealWidth.Type = UnitType.Inches;
				_table.Attributes.Height.Value = height;
				_table.Attributes.Height.Type = UnitType.Inches;
				if (borderWidths.Top > 0f)
				{
					_table.BorderWidth.Top = borderWidths.Top;
				}
				if (borderWidths.Left > 0f)
				{
					_table.BorderWidth.Left = borderWidths.Left;
				}
				if (borderWidths.Bottom > 0f)
				{
					_table.BorderWidth.Bottom = borderWidths.Bottom;
				}
				if (borderWidths.Right > 0f)
				{
					_table.BorderWidth.Right = borderWidths.Right;
				}
				if (border.TopColor != Color.Empty)
				{
					_table.Border.TopColor = border.TopColor;
				}
				if (border.RightColor != Color.Empty)
				{
					_table.Border.RightColor = border.RightColor;
				}
				if (border.BottomColor != Color.Empty)
				{
					_table.Border.BottomColor = border.BottomColor;
				}
				if (border.LeftColor != Color.Empty)
				{
					_table.Border.LeftColor = border.LeftColor;
				}
				if (border.TopStyle != 0)
				{
					_table.Border.TopStyle = border.TopStyle;
				}
				if (border.LeftStyle != 0)
				{
					_table.Border.LeftStyle = border.LeftStyle;
				}
				if (border.BottomStyle != 0)
				{
					_table.Border.BottomStyle = border.BottomStyle;
				}
				if (border.RightStyle != 0)
				{
					_table.Border.RightStyle = border.RightStyle;
				}
				// A cellpadding or cellspacing attribute read earlier on the same tag replaces the
				// style default.
				if (_hasPaddingChanged)
				{
					padding.Value = _table.Attributes.CellPadding.Value;
				}
				_table.Attributes.CellPadding.Top.Value = padding.Top.Value;
				_table.Attributes.CellPadding.Right.Value = padding.Right.Value;
				_table.Attributes.CellPadding.Bottom.Value = padding.Bottom.Value;
				_table.Attributes.CellPadding.Left.Value = padding.Left.Value;
				if (_hasSpacingChanged)
				{
					spacing.Value = _table.Attributes.CellSpacing.Value;
				}
				_table.Attributes.CellSpacing.Top.Value = spacing.Top.Value;
				_table.Attributes.CellSpacing.Right.Value = spacing.Right.Value;
				_table.Attributes.CellSpacing.Bottom.Value = spacing.Bottom.Value;
				_table.Attributes.CellSpacing.Left.Value = spacing.Left.Value;
			}
		}

		/// <summary>
		/// The left edge is depth × 720 + 359 twips, with the first line hung back by 359. At depth
		/// 1 text starts at 1079 twips and the marker at 720.
		/// </summary>
		private void ApplyListParaBounds(ParagraphProperties paraFormat)
		{
			int indent = (int)ConvertHtmlUnitsToTwips(0.5f.ToString(CultureInfo.InvariantCulture) + "in");
			paraFormat.dxaLeft = (_ulLevel + _olLevel) * indent + 359;
			paraFormat.dxaFirst = -359;
		}

		/// <summary>
		/// Every paragraph end clears _lastParaString, so the next paragraph's leading space is
		/// dropped.
		/// </summary>
		private void EndParagraph()
		{
			_iRichText.ExternalEndParagraph();
			_lastParaString = null;
		}

		/// <summary>
		/// Sends border properties to the four sides. For width and color lists, the first value
		/// sets all sides, the second right and left, the third bottom and the fourth left.
		/// </summary>
		private void HandleBorder(CssEnum tag, string styleValue, Border border, SideMargins borderWidths, ref BorderLineStyle eBorderStyle)
		{
			float borderWidthUnits = GetBorderWidthUnits(styleValue, ref eBorderStyle);
			StringCollection stringCollection = null;
			switch (tag)
			{
			case CssEnum.BorderWidth:
				stringCollection = GetValuesFromParameter(styleValue);
				for (int j = 0; j < stringCollection.Count; j++)
				{
					borderWidthUnits = GetBorderWidthUnits(stringCollection[j], ref eBorderStyle);
					switch (j + 1)
					{
					case 4:
						if (borderWidthUnits == -1f)
						{
							border.LeftStyle = eBorderStyle;
						}
						else
						{
							borderWidths.Left = borderWidthUnits;
						}
						break;
					case 3:
						if (borderWidthUnits == -1f)
						{
							border.BottomStyle = eBorderStyle;
						}
						else
						{
							borderWidths.Bottom = borderWidthUnits;
						}
						break;
					case 2:
						if (borderWidthUnits == -1f)
						{
							border.RightStyle = eBorderStyle;
							border.LeftStyle = eBorderStyle;
						}
						else
						{
							borderWidths.Right = borderWidthUnits;
							borderWidths.Left = borderWidthUnits;
						}
						break;
					case 1:
						if (borderWidthUnits == -1f)
						{
							border.TopStyle = eBorderStyle;
							border.RightStyle = eBorderStyle;
							border.BottomStyle = eBorderStyle;
							border.LeftStyle = eBorderStyle;
							break;
						}
						borderWidths.Top = borderWidthUnits / 1440f;
						borderWidths.Right = borderWidthUnits / 1440f;
						borderWidths.Bottom = borderWidthUnits / 1440f;
						borderWidths.Left = borderWidthUnits / 1440f;
						break;
					}
				}
				break;
			case CssEnum.BorderTopWidth:
				if (borderWidthUnits == -1f)
				{
					border.TopStyle = eBorderStyle;
				}
				else
				{
					borderWidths.Top = borderWidthUnits / 1440f;
				}
				break;
			case CssEnum.BorderRightWidth:
				borderWidthUnits = GetBorderWidthUnits(styleValue, ref eBorderStyle);
				if (borderWidthUnits == -1f)
				{
					border.RightStyle = eBorderStyle;
				}
				else
				{
					borderWidths.Right = borderWidthUnits / 1440f;
				}
				break;
			case CssEnum.BorderBottomWidth:
				if (borderWidthUnits == -1f)
				{
					border.BottomStyle = eBorderStyle;
				}
				else
				{
					borderWidths.Bottom = borderWidthUnits / 1440f;
				}
				break;
			case CssEnum.BorderLeftWidth:
				if (borderWidthUnits == -1f)
				{
					border.LeftStyle = eBorderStyle;
				}
				else
				{
					borderWidths.Left = borderWidthUnits / 1440f;
				}
				break;
			case CssEnum.BorderColor:
				stringCollection = GetValuesFromParameter(styleValue);
				for (int i = 0; i < stringCollection.Count; i++)
				{
					Color colorValues = GetColorValues(stringCollection[i]);
					switch (i + 1)
					{
					case 4:
						border.LeftColor = colorValues;
						break;
					case 3:
						border.BottomColor = colorValues;
						break;
					case 2:
						border.RightColor = colorValues;
						border.LeftColor = colorValues;
						break;
					case 1:
						border.TopColor = colorValues;
						border.RightColor = colorValues;
						border.BottomColor = colorValues;
						border.LeftColor = colorValues;
						break;
					}
				}
				break;
			case CssEnum.BorderStyle:
				GetBorderLineStyle(-1f, styleValue, ref eBorderStyle);
				break;
			case CssEnum.BorderTop:
			case CssEnum.BorderRight:
			case CssEnum.BorderBottom:
			case CssEnum.BorderLeft:
			case CssEnum.Border:
				SetBorderProperties(tag, styleValue, border, borderWidths, ref eBorderStyle);
				break;
			}
		}

		private void HandleMargins(CssEnum tag, string styleValue, ref ParagraphProperties pgfmt, ref bool bParaFormatForAttrChanged)
		{
			// Margins are in twips. Inside any table, margin-left shifts the table's location by
			// the margin in inches instead of indenting the paragraph. Each margin written is also
			// pushed onto its tracker for p.
			int margin = (int)ConvertHtmlUnitsToTwips(styleValue);
			switch (tag)
			{
			case CssEnum.MarginTop:
				pgfmt.dyaBefore = margin;
				_marginTopTracker.Add(pgfmt.dyaBefore);
				bParaFormatForAttrChanged = true;
				break;
			case CssEnum.MarginBottom:
				pgfmt.dyaAfter = margin;
				_marginBottomTracker.Add(pgfmt.dyaAfter);
				bParaFormatForAttrChanged = true;
				break;
			case CssEnum.MarginLeft:
				if (_tableCounter >= 0)
				{
					if (_table != null)
					{
						_table.Location = new PointF(_table.Location.X + (float)margin / 1440f, _table.Location.Y);
					}
				}
				else
				{
					pgfmt.dxaLeft = margin;
					_marginLeftTracker.Add(pgfmt.dxaLeft);
					bParaFormatForAttrChanged = true;
				}
				break;
			case CssEnum.MarginRight:
				pgfmt.dxaRight = margin;
				_marginRightTracker.Add(pgfmt.dxaRight);
				bParaFormatForAttrChanged = true;
				break;
			case CssEnum.Margin:
			{
				// The shorthand uses the same order as borders: one value for all four sides, then
				// right and left, then bottom, then left.
				StringCollection stringCollection = GetValuesFromParameter(styleValue);
				for (int i = 0; i < stringCollection.Count; i++)
				{
					margin = (int)ConvertHtmlUnitsToTwips(stringCollection[i]);
					switch (i + 1)
					{
					case 4:
						pgfmt.dxaLeft = margin;
						_marginLeftTracker.Add(pgfmt.dxaLeft);
						break;
					case 3:
						pgfmt.dyaAfter = margin;
						_marginBottomTracker.Add(pgfmt.dyaAfter);
						break;
					case 2:
						pgfmt.dxaRight = margin;
						_marginRightTracker.Add(pgfmt.dxaRight);
						pgfmt.dxaLeft = margin;
						_marginLeftTracker.Add(pgfmt.dxaLeft);
						break;
					case 1:
						pgfmt.dyaBefore = margin;
						_marginTopTracker.Add(pgfmt.dyaBefore);
						pgfmt.dxaRight = margin;
						_marginRightTracker.Add(pgfmt.dxaRight);
						pgfmt.dyaAfter = margin;
						_marginBottomTracker.Add(pgfmt.dyaAfter);
						pgfmt.dxaLeft = margin;
						_marginLeftTracker.Add(pgfmt.dxaLeft);
						break;
					}
				}
				_marginTopTracker.Add(pgfmt.dyaBefore);
				bParaFormatForAttrChanged = true;
				break;
			}
			}
		}

		private void HandlePadding(CssEnum tag, string styleValue, ref Padding padding)
		{
			// Padding is stored in inches per side, and the shorthand uses the same one-to-four
			// value order.
			float value = ConvertHtmlUnitsToTwips(styleValue);
			switch (tag)
			{
			case CssEnum.PaddingTop:
				padding.Top.Value = value / 1440f;
				break;
			case CssEnum.PaddingRight:
				padding.Right.Value = value / 1440f;
				break;
			case CssEnum.PaddingBottom:
				padding.Bottom.Value = value / 1440f;
				break;
			case CssEnum.PaddingLeft:
				padding.Left.Value = value / 1440f;
				break;
			case CssEnum.Padding:
			{
				StringCollection stringCollection = GetValuesFromParameter(styleValue);
				for (int i = 0; i < stringCollection.Count; i++)
				{
					value = ConvertHtmlUnitsToTwips(stringCollection[i]);
					switch (i + 1)
					{
					case 4:
						padding.Left.Value = value / 1440f;
						break;
					case 3:
						padding.Bottom.Value = value / 1440f;
						break;
					case 2:
						padding.Right.Value = value / 1440f;
						padding.Left.Value = value / 1440f;
						break;
					case 1:
						padding.Top.Value = value / 1440f;
						padding.Right.Value = value / 1440f;
						padding.Bottom.Value = value / 1440f;
						padding.Left.Value = value / 1440f;
						break;
					}
				}
				break;
			}
			}
		}

		private void HandleSpacing(CssEnum tag, string styleValue, ref Spacing spacing)
		{
			if (tag != CssEnum.BorderSpacing)
			{
				return;
			}
			// border-spacing is halved per side and stored in inches: 10px is 150 twips, so 75 per
			// side, about 0.052 in. One value sets all sides and a second sets top and bottom;
			// more than two values fall back to 0.02 in.
			StringCollection stringCollection = GetValuesFromParameter(styleValue);
			if (stringCollection.Count > 2)
			{
				spacing.Value = 0.02f;
				return;
			}
			for (int i = 0; i < stringCollection.Count; i++)
			{
				float value = ConvertHtmlUnitsToTwips(stringCollection[i]) / 2f;
				switch (i + 1)
				{
				case 2:
					spacing.Top.Value = value / 1440f;
					spacing.Bottom.Value = value / 1440f;
					break;
				case 1:
					spacing.Left.Value = value / 1440f;
					spacing.Top.Value = value / 1440f;
					spacing.Right.Value = value / 1440f;
					spacing.Bottom.Value = value / 1440f;
					break;
				}
			}
		}

		private void HandleMiscellaneous(CssEnum tag, string styleValue, ref CharacterProperties pFInit, ref bool bCharFormatForAttrChanged, ref ParagraphProperties pgfmt, ref bool bParaFormatForAttrChanged)
		{
			// Only color is handled. An unparsable color leaves the index unchanged but still
			// marks the format as changed.
			if (tag == CssEnum.Color)
			{
				Color colorValues = GetColorValues(styleValue);
				if (colorValues != Color.Empty)
				{
					_iRichText.ExternalMergeColor(colorValues, out var colorIndex);
					pFInit.textColor = (short)colorIndex;
				}
				bCharFormatForAttrChanged = true;
			}
		}

		/// <summary>
		/// Reads any number, ignoring its unit, as an HTML size from 1 to 7. Values above 7 clamp
		/// to 7 (72) and fractions truncate, so "4.9" gives 27. Unparsable input logs an error and
		/// returns the size for fontSize, and sizes below 1 map to 24.
		/// </summary>
		private int ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(string styleValue, int fontSize, CharacterProperties cfInitial)
		{
			int result = ConvertHTagsFontSizeToRtfFontSizeInPoints(fontSize);
			if (string.IsNullOrEmpty(styleValue))
			{
				return result;
			}
			styleValue = styleValue.Trim().ToLower(CultureInfo.InvariantCulture);
			try
			{
				float size = (styleValue.EndsWith("em") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("em")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("%") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("%")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("pt") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("pt")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("pc") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("pc")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("in") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("in")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("cm") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("cm")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("px") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("px")), CultureInfo.InvariantCulture) : (styleValue.EndsWith("mm") ? float.Parse(styleValue.Substring(0, styleValue.IndexOf("mm")), CultureInfo.InvariantCulture) : float.Parse(styleValue, CultureInfo.InvariantCulture)))))))));
				if (size > 7f)
				{
					return ConvertHTagsFontSizeToRtfFontSizeInPoints(7);
				}
				return ConvertHTagsFontSizeToRtfFontSizeInPoints((int)size);
			}
			catch (FormatException ex)
			{
				_errors.Add("Error ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(): " + ex.Message);
				return result;
			}
			catch (HtmlParseException ex2)
			{
				_errors.Add("Error ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(): " + ex2.Message);
				return result;
			}
		}

		/// <summary>
		/// Uses the page width in twips as the base for percentages.
		/// </summary>
		private float ConvertHtmlUnitsToTwips(string value)
		{
			return ConvertHtmlUnitsToTwips(value, _width * 1440f);
		}

		/// <summary>
		/// Converts a CSS length to twips: pt and em ×20, pc ×240, in ×1440, cm ×567, mm ×56.7, px
		/// and bare numbers ×15, % of percentBase, plus fixed twips for size keywords. Null input
		/// returns 1440; an unparsable number also returns 1440 and logs an error. Callers such as
		/// GetBorderWidthUnits watch the error count to tell lengths from other tokens.
		/// </summary>
		private float ConvertHtmlUnitsToTwips(string value, float percentBase)
		{
			if (value == null)
			{
				return 1440f;
			}
			value = value.Trim().ToLower(CultureInfo.InvariantCulture);
			try
			{
				if (value.EndsWith("em"))
				{
					return 20f * float.Parse(value.Substring(0, value.IndexOf("em")), CultureInfo.InvariantCulture);
				}
				if (value.EndsWith("%"))
				{
					float percent = float.Parse(value.Substring(0, value.IndexOf("%")), CultureInfo.InvariantCulture);
					return percentBase * percent / 100f;
				}
				if (value.EndsWith("pt"))
				{
					return 20f * float.Parse(value.Substring(0, value.IndexOf("pt")), CultureInfo.InvariantCulture);
				}
				if (value.EndsWith("pc"))
				{
					return 240f * float.Parse(value.Substring(0, value.IndexOf("pc")), CultureInfo.InvariantCulture);
				}
				if (value.EndsWith("in"))
				{
					return 1440f * float.Parse(value.Substring(0, value.IndexOf("in")), CultureInfo.InvariantCulture);
				}
				if (value.EndsWith("cm"))
				{
					return 567f * float.Parse(value.Substring(0, value.IndexOf("cm")), CultureInfo.InvariantCulture);
				}
				if (value.EndsWith("px"))
				{
					return 15f * float.Parse(value.Substring(0, value.IndexOf("px")), CultureInfo.InvariantCulture);
				}
				if (value.EndsWith("mm"))
				{
					return 567f * float.Parse(value.Substring(0, value.IndexOf("mm")), CultureInfo.InvariantCulture) / 10f;
				}
				if (value.EndsWith("large"))
				{
					return 270f;
				}
				if (value.EndsWith("larger"))
				{
					return 180f;
				}
				if (value.EndsWith("x-large"))
				{
					return 360f;
				}
				if (value.EndsWith("xx-large"))
				{
					return 540f;
				}
				if (value.EndsWith("medium"))
				{
					return 202.5f;
				}
				if (value.EndsWith("small"))
				{
					return 180f;
				}
				if (value.EndsWith("smaller"))
				{
					return 127.5f;
				}
				if (value.EndsWith("x-small"))
				{
					return 150f;
				}
				if (value.EndsWith("xx-small"))
				{
					return 112.5f;
				}
				float pixels = float.Parse(value, CultureInfo.InvariantCulture);
				return pixels * 15f;
			}
			catch (FormatException ex)
			{
				_errors.Add("Error ConvertHtmlUnitsToTwips(): " + ex.Message);
				return 1440f;
			}
			catch (HtmlParseException ex2)
			{
				_errors.Add("Error ConvertHtmlUnitsToTwips(): " + ex2.Message);
				return 1440f;
			}
		}

		/// <summary>
		/// Image sizes accept only px or bare numbers, at 15 twips per pixel. Null returns 3000,
		/// and any other unit fails to parse and gives 3000 with an error logged.
		/// </summary>
		private int ConvertImgUnitsToTwips(string value, int fontSize)
		{
			float length = 3000f;
			if (value == null)
			{
				return (int)length;
			}
			value = value.Trim().ToLower(CultureInfo.InvariantCulture);
			try
			{
				if (value.EndsWith("px"))
				{
					return (int)(15f * float.Parse(value.Substring(0, value.IndexOf("px")), CultureInfo.InvariantCulture));
				}
				length = float.Parse(value, CultureInfo.InvariantCulture);
				return (int)(length * 15f);
			}
			catch (FormatException ex)
			{
				_errors.Add("Error ConvertImgUnitsToTwips(): the width and height in img tag are specified as numbers only" + ex.Message);
				return 3000;
			}
			catch (HtmlParseException ex2)
			{
				_errors.Add("Error ConvertImgUnitsToTwips(): the width and height in img tag are specified as numbers only" + ex2.Message);
				return 3000;
			}
		}

		/// <summary>
		/// Maps HTML sizes 1 to 7 to 15, 20, 24, 27, 36, 48 and 72; anything else gives 24, the
		/// size-3 value.
		/// </summary>
		private static int ConvertHTagsFontSizeToRtfFontSizeInPoints(int size)
		{
			switch (size)
			{
			case 1:
				return 15;
			case 2:
				return 20;
			case 3:
				return 24;
			case 4:
				return 27;
			case 5:
				return 36;
			case 6:
				return 48;
			case 7:
				return 72;
			default:
				return 24;
			}
		}

		/// <summary>
		/// Steps to the next size in that table, so values up to 48 move up one step; anything
		/// larger falls back to 24.
		/// </summary>
		private static int GetNextFontSizeforHTags(int fontSize)
		{
			if (fontSize <= 15)
			{
				return 20;
			}

			if (fontSize <= 20)
			{
				return 24;
			}

			if (fontSize <= 24)
			{
				return 27;
			}

			if (fontSize <= 27)
			{
				return 36;
			}

			if (fontSize <= 36)
			{
				return 48;
			}

			if (fontSize <= 48)
			{
				return 72;
			}

			return 24;
		}

		/// <summary>
		/// Line height in twips: em and pt ×20, pc ×240, in ×1440, cm ×567, mm ×56.7, px ×15. A
		/// unitless number is read as inches, so 1.5 gives 2160; an unparsable one gives 0.
		/// Percentages are taken of the width in inches, so 50% with a 6-inch width gives 3.
		/// </summary>
		private int GetLineHeightInTwips(string styleValue, int fontSize, CharacterProperties cfInitial)
		{
			styleValue = styleValue.ToLower(CultureInfo.InvariantCulture).Trim();
			if (styleValue == null)
			{
				return 0;
			}
			float lineHeight = 0f;
			if (styleValue.EndsWith("em"))
			{
				lineHeight = 20f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("em")), CultureInfo.InvariantCulture);
			}
			else
			{
				if (styleValue.EndsWith("%"))
				{
					lineHeight = float.Parse(styleValue.Substring(0, styleValue.IndexOf("%")), CultureInfo.InvariantCulture);
					return (int)(_width * lineHeight / 100f);
				}
				if (styleValue.EndsWith("pt"))
				{
					lineHeight = 20f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("pt")), CultureInfo.InvariantCulture);
				}
				else if (styleValue.EndsWith("pc"))
				{
					lineHeight = 240f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("pc")), CultureInfo.InvariantCulture);
				}
				else if (styleValue.EndsWith("in"))
				{
					lineHeight = 1440f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("in")), CultureInfo.InvariantCulture);
				}
				else if (styleValue.EndsWith("cm"))
				{
					lineHeight = 567f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("cm")), CultureInfo.InvariantCulture);
				}
				else if (styleValue.EndsWith("px"))
				{
					lineHeight = 15f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("px")), CultureInfo.InvariantCulture);
				}
				else if (styleValue.EndsWith("mm"))
				{
					lineHeight = 567f * float.Parse(styleValue.Substring(0, styleValue.IndexOf("mm")), CultureInfo.InvariantCulture) / 10f;
				}
				else
				{
					try
					{
						lineHeight = float.Parse(styleValue, CultureInfo.InvariantCulture);
						return (int)(lineHeight * 1440f);
					}
					catch (FormatException)
					{
						return (int)lineHeight;
					}
					catch (HtmlParseException)
					{
						return (int)lineHeight;
					}
				}
			}
			return (int)lineHeight;
		}

		/// <summary>
		/// rgb(...) goes to ParseRGBValues; other text, such as #ff0000 or a color name, goes
		/// through ColorTranslator.FromHtml. A failure logs an error and returns Color.Empty, and
		/// that new error is how SetBorderProperties knows a token is not a color.
		/// </summary>
		private Color GetColorValues(string value)
		{
			if (value.Length == 0)
			{
				return Color.Empty;
			}
			string text = value.Trim().ToLower(CultureInfo.InvariantCulture);
			if (text.StartsWith("rgb"))
			{
				return ParseRGBValues(text);
			}
			try
			{
				return ColorTranslator.FromHtml(text);
			}
			catch (Exception)
			{
				_errors.Add("Unknown color in GetColorValues(): " + text);
			}
			return Color.Empty;
		}

		/// <summary>
		/// Loads the picture named by src or background. An absolute file URI loses its scheme
		/// prefix and has '|' turned into ':' before loading; other absolute URIs are fetched with
		/// WebRequest. A relative path or a missing file falls back to GetImageAfterException,
		/// while web and other failures give null. Any loaded image is tagged EMF.
		/// </summary>
		private Image GetImageInfoFromImgTag(XmlAttribute attribute, out PictureInfo.PictureType pictureType)
		{
			Image image = null;
			pictureType = PictureInfo.PictureType.None;
			string text = attribute.Value.Trim();
			Uri uri = null;
			try
			{
				uri = new Uri(text);
				if (uri.IsFile)
				{
					if (text.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
					{
						text = text.Substring(8);
					}
					else if (text.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						text = text.Substring(7);
					}
					text = text.Replace("|", ":");
					image = Image.FromFile(text);
				}
				else
				{
					WebResponse response = WebRequest.Create(uri).GetResponse();
					Stream responseStream = response.GetResponseStream();
					image = Image.FromStream(responseStream);
					responseStream.Close();
					response.Close();
				}
			}
			catch (UriFormatException)
			{
				image = GetImageAfterException(text);
			}
			catch (WebException)
			{
				image = null;
			}
			catch (FileNotFoundException)
			{
				image = GetImageAfterException(text);
			}
			catch (Exception)
			{
				image = null;
			}
			if (image != null)
			{
				pictureType = PictureInfo.PictureType.EMF;
			}
			return image;
		}

		/// <summary>
		/// Fallback lookup: the ResourceLocator first, then a path relative to the folder of
		/// FilePath. With FilePath reports\page.html and source logo.png, the file loaded is
		/// reports, separator, logo.png. A source that contains a backslash is appended to the
		/// folder as it is. Any failure returns null.
		/// </summary>
		private Image GetImageAfterException(string source)
		{
			Image result;
			try
			{
				if (ResourceLocator != null)
				{
					Resource resource = ResourceLocator.GetResource(new ResourceInfo(source, ResourceType.Image));
					if (resource.Value != null)
					{
						return Image.FromStream(resource.Value);
					}
				}
				string directory = _filePath;
				if (directory != null)
				{
					int lastSeparator = directory.LastIndexOf("\\");
					if (lastSeparator != -1)
					{
						try
						{
							directory = directory.Substring(0, lastSeparator);
						}
						catch (Exception)
						{
						}
					}
				}
				if (directory != null)
				{
					int separatorIndex = source.IndexOf("\\");
					if (separatorIndex == -1)
					{
						source = directory + Path.DirectorySeparatorChar + source;
					}
					else if (separatorIndex != -1)
					{
						source = directory + source;
					}
				}
				result = Image.FromFile(source);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// 0 clears the space before and after; any other value sets both to 114 twips.
		/// </summary>
		private static void ResetParaformatAfterBefore(ref ParagraphProperties paraFormat, int spacing)
		{
			if (spacing == 0)
			{
				paraFormat.dyaBefore = 0;
				paraFormat.dyaAfter = 0;
				return;
			}
			paraFormat.dyaBefore = 114;
			paraFormat.dyaAfter = 114;
		}

		/// <summary>
		/// Chooses the bullet face and character for a bullet type: 0 and negatives give the
		/// symbol-face dot, 1 the letter o in a fixed face, and 2 and above the square. The face
		/// index is cached in the font map.
		/// </summary>
		private int GetCurrentFontIndex(int bulletType, out char bChar)
		{
			FontInfo2 font = new FontInfo2();
			switch (bulletType)
			{
			case 0:
				font.m_faceName = "Symbol";
				font.charSet = 2;
				bChar = '·';
				break;
			case 1:
				font.m_faceName = "Courier New";
				bChar = 'o';
				break;
			case 2:
				font.m_faceName = "Wingdings";
				font.charSet = 2;
				bChar = '§';
				break;
			default:
				if (bulletType > 2)
				{
					font.m_faceName = "Wingdings";
					bChar = '§';
				}
				else
				{
					font.m_faceName = "Symbol";
					bChar = '·';
				}
				font.charSet = 2;
				break;
			}
			int pnFIndex;
			if (_fontNameToIndexMap.Contains(font.m_faceName))
			{
				pnFIndex = (int)_fontNameToIndexMap[font.m_faceName];
			}
			else
			{
				_iRichText.ExternalMergeFont(font, out pnFIndex);
				_fontNameToIndexMap[font.m_faceName] = pnFIndex;
			}
			return pnFIndex;
		}

		/// <summary>
		/// Tab positions in twips. With 0.5, which both callers here pass, the first list gets 1080
		/// and each deeper one 720 more: 1800, 2520.
		/// </summary>
		private static int SetTabstopForListItems(float tabStopSize, int presentTabStop)
		{
			if (presentTabStop >= int.MaxValue)
			{
				return presentTabStop;
			}
			if (tabStopSize == 0.25f)
			{
				presentTabStop += 360;
				if (presentTabStop == 720)
				{
					presentTabStop = 1080;
				}
				return presentTabStop;
			}
			if (tabStopSize == 0.5f)
			{
				if (presentTabStop < 1080)
				{
					presentTabStop = 1080;
				}
				else
				{
					presentTabStop += 720;
				}
				return presentTabStop;
			}
			presentTabStop += 360;
			return presentTabStop;
		}

		/// <summary>
		/// Keeps the first character when it is I, 1, i, A or a. Empty input gives '1' and anything
		/// else gives 'a'.
		/// </summary>
		private static char ValidateOLTagTypeAttribute(string attributeValue)
		{
			if (attributeValue == null || attributeValue.Length < 1)
			{
				return '1';
			}
			char c = attributeValue[0];
			if (c == 'I' || c == '1' || c == 'i' || c == 'A' || c == 'a')
			{
				return c;
			}
			return 'a';
		}

		/// <summary>
		/// A number parses directly. Otherwise the code of the first letter or digit is returned,
		/// so start="c" gives 99, which a lower-letter list prints as 'c'. Empty or other input
		/// gives -1, meaning unset.
		/// </summary>
		private static int ValidateOLStartTypeAttribute(string attributeValue)
		{
			if (attributeValue == null || attributeValue.Length < 1)
			{
				return -1;
			}
			try
			{
				return int.Parse(attributeValue, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				char c = attributeValue[0];
				if (char.IsLetterOrDigit(c) || char.IsNumber(c))
				{
					return c;
				}
			}
			return -1;
		}

		/// <summary>
		/// disc, circle and square map to 0, 1 and 2, matched exactly after trimming; anything else
		/// gives -1, which lets li choose by depth.
		/// </summary>
		private static int GetBulletTypeForLITag(string attributeValue)
		{
			if (attributeValue == null)
			{
				return -1;
			}
			attributeValue = attributeValue.Trim();
			switch (attributeValue)
			{
			case "disc":
				return 0;
			case "circle":
				return 1;
			case "square":
				return 2;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Roman numerals from item codes. The value is n − printType + 1, so with i (105) the code
		/// 105 gives 1 and 114 gives 10; values at or below 0 get printType added back. Tens repeat
		/// the ten symbol, then 9 and 4 use subtractive pairs, so 14 gives xiv. For I, five and ten
		/// are shifted down 32 to V and X.
		/// </summary>
		private static string GetInputStringForRomanNumbering(int n, int printType)
		{
			string text = null;
			int value = n - printType + 1;
			if (value <= 0)
			{
				value = printType + value;
			}
			char one = (char)printType;
			char five = 'v';
			char ten = 'x';
			if (printType == 73)
			{
				five = (char)(five - 32);
				ten = (char)(ten - 32);
			}
			text += new string(ten, value / 10);
			if (value % 10 == 9)
			{
				text += one;
				text += ten;
			}
			else if (value % 10 == 4)
			{
				text += one;
				text += five;
			}
			else
			{
				if (value % 10 >= 5)
				{
					text += five;
				}
				text += new string(one, value % 10 % 5);
			}
			return text;
		}

		/// <summary>
		/// Letter items past the alphabet. The code's distance from the start letter gives whole
		/// alphabets and a remainder, so 123 with start 97 gives one repeat and offset 0, printed
		/// "aa". Without a full alphabet the number itself is printed.
		/// </summary>
		private static string GetCurrentBulletFromChar(int n, int startChar)
		{
			string text = null;
			int repeat = (n - startChar) / 26;
			int offset = (n - startChar) % 26;
			if (repeat == 0)
			{
				text = Convert.ToString(n);
			}
			else
			{
				for (int i = 0; i < repeat; i++)
				{
					text += char.ToString((char)startChar);
				}
				text += char.ToString((char)(startChar + offset));
			}
			return text;
		}

		/// <summary>
		/// The border attribute. An integer is read as pixels, so 2 gives 30 twips, about 0.021 in
		/// per side, and 0 means no line. A non-integer gives 0.1 in and a solid line. Table
		/// borders take the dark control color on top and the control color on the other sides.
		/// </summary>
		private void SetTableBorder(string borderAttr, bool bCell)
		{
			borderAttr = (borderAttr ?? "").Trim();
			int borderValue;
			SideMargins widths = new SideMargins();
			try
			{
				borderValue = int.Parse(borderAttr, CultureInfo.InvariantCulture);
				borderAttr += "px";
				float value = ConvertHtmlUnitsToTwips(borderAttr) / 1440f;
				widths.SetAll(value);
			}
			catch (FormatException)
			{
				borderValue = 1;
				widths.SetAll(0.1f);
			}
			catch (OverflowException)
			{
				borderValue = 1;
				widths.SetAll(0.1f);
			}
			BorderLineStyle borderLineStyle = ((borderValue != 0) ? BorderLineStyle.Solid : BorderLineStyle.None);
			if (bCell)
			{
				if (_cell != null)
				{
					_cell.BorderWidth = widths;
					_cell.Attributes.Border.TopStyle = borderLineStyle;
					_cell.Attributes.Border.LeftStyle = borderLineStyle;
					_cell.Attributes.Border.BottomStyle = borderLineStyle;
					_cell.Attributes.Border.RightStyle = borderLineStyle;
				}
			}
			else if (_table != null)
			{
				_table.BorderWidth = widths;
				_table.Border.TopStyle = borderLineStyle;
				_table.Border.LeftStyle = borderLineStyle;
				_table.Border.BottomStyle = borderLineStyle;
				_table.Border.RightStyle = borderLineStyle;
				_table.Border.TopColor = SystemColors.ControlDark;
				_table.Border.LeftColor = SystemColors.Control;
				_table.Border.BottomColor = SystemColors.Control;
				_table.Border.RightColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// Calls are omitted unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void DebugPrint(string str)
		{
			Output.AppendLine(str);
		}

		/// <summary>
		/// Names must arrive lower-cased and trimmed, and shorthands and longhands map to separate
		/// members.
		/// </summary>
		private static CssEnum GetStyleAtrribute(string name)
		{
			switch (name)
			{
			case "text-align":
				return CssEnum.TextAlign;
			case "font-style":
				return CssEnum.FontStyle;
			case "margin-top":
				return CssEnum.MarginTop;
			case "border-top":
				return CssEnum.BorderTop;
			case "line-height":
				return CssEnum.LineHeight;
			case "text-indent":
				return CssEnum.TextIndent;
			case "font-family":
				return CssEnum.FontFamily;
			case "margin-left":
				return CssEnum.MarginLeft;
			case "padding-top":
				return CssEnum.PaddingTop;
			case "border-left":
				return CssEnum.BorderLeft;
			case "margin-bottom":
				return CssEnum.MarginBottom;
			case "padding-right":
				return CssEnum.PaddingRight;
			case "border-bottom":
				return CssEnum.BorderBottom;
			case "margin-right":
				return CssEnum.MarginRight;
			case "border-right":
				return CssEnum.BorderRight;
			case "word-spacing":
				return CssEnum.WordSpacing;
			case "padding-left":
				return CssEnum.PaddingLeft;
			case "border-width":
				return CssEnum.BorderWidth;
			case "border-color":
				return CssEnum.BorderColor;
			case "border-style":
				return CssEnum.BorderStyle;
			case "table-layout":
				return CssEnum.TableLayout;
			case "letter-spacing":
				return CssEnum.LetterSpacing;
			case "vertical-align":
				return CssEnum.VerticalAlign;
			case "padding-bottom":
				return CssEnum.PaddingBottom;
			case "border-spacing":
				return CssEnum.BorderSpacing;
			case "border":
				return CssEnum.Border;
			case "height":
				return CssEnum.Height;
			case "width":
				return CssEnum.Width;
			case "color":
				return CssEnum.Color;
			case "font-size":
				return CssEnum.FontSize;
			case "padding":
				return CssEnum.Padding;
			case "border-top-width":
				return CssEnum.BorderTopWidth;
			case "border-right-width":
				return CssEnum.BorderRightWidth;
			case "border-bottom-width":
				return CssEnum.BorderBottomWidth;
			case "border-left-width":
				return CssEnum.BorderLeftWidth;
			case "text-decoration":
				return CssEnum.TextDecoration;
			default:
				return CssEnum.None;
			}
		}

		/// <summary>
		/// Splits at single spaces and drops empty pieces, so "1px", two spaces, "solid red" yields
		/// three values. Null or empty input gives an empty collection.
		/// </summary>
		private static StringCollection GetValuesFromParameter(string value)
		{
			StringCollection stringCollection = new StringCollection();
			if (value == null)
			{
				return stringCollection;
			}
			if (value.Length == 0)
			{
				return stringCollection;
			}
			char[] separator = new char[1]
			{
				' '
			};
			string[] parts = value.Split(separator);
			if (parts.Length < 1)
			{
				return stringCollection;
			}
			foreach (string part in parts)
			{
				if (part != null && part.Length != 0)
				{
					stringCollection.Add(part.Trim());
				}
			}
			return stringCollection;
		}

		/// <summary>
		/// Returns a border width in inches and sets an implied style. thin, medium and thick are
		/// 1, 3 and 5 px with Solid, ThickSolid and ExtraThickSolid. Other lengths are graded in
		/// twips: up to 15 is Solid, up to 30 ThickSolid, above that ExtraThickSolid, and zero or
		/// less None. A token that fails to convert logs an error and returns 0, which callers
		/// detect through the error count.
		/// </summary>
		private float GetBorderWidthUnits(string value, ref BorderLineStyle eBorderStyle)
		{
			float units = 0f;
			int errorCount = _errors.Count;
			switch (value)
			{
			case "thin":
				eBorderStyle = BorderLineStyle.Solid;
				units = ConvertHtmlUnitsToTwips("1px");
				return units / 1440f;
			case "medium":
				eBorderStyle = BorderLineStyle.ThickSolid;
				units = ConvertHtmlUnitsToTwips("3px");
				return units / 1440f;
			case "thick":
				eBorderStyle = BorderLineStyle.ExtraThickSolid;
				units = ConvertHtmlUnitsToTwips("5px");
				return units / 1440f;
			}
			eBorderStyle = BorderLineStyle.None;
			units = ConvertHtmlUnitsToTwips(value);
			if (_errors.Count <= errorCount)
			{
				if (units <= 0f)
				{
					eBorderStyle = BorderLineStyle.None;
					units = 0f;
				}
				else if (units > 0f && units <= 15f)
				{
					eBorderStyle = BorderLineStyle.Solid;
					units /= 1440f;
				}
				else if (units > 15f && units <= 30f)
				{
					eBorderStyle = BorderLineStyle.ThickSolid;
					units /= 1440f;
				}
				else if (units > 30f && units <= 45f)
				{
					eBorderStyle = BorderLineStyle.ExtraThickSolid;
					units /= 1440f;
				}
				else
				{
					eBorderStyle = BorderLineStyle.ExtraThickSolid;
					units /= 1440f;
				}
			}
			else
			{
				units = 0f;
			}
			return units;
		}

		/// <summary>
		/// Maps style keywords; groove, ridge, inset and outset all become Solid. Unknown words set
		/// None and return false, so callers leave the border untouched.
		/// </summary>
		private static bool GetBorderLineStyle(float units, string value, ref BorderLineStyle eBorderStyle)
		{
			bool result = true;
			switch (value)
			{
			case "groove":
			case "outset":
			case "solid":
			case "ridge":
			case "inset":
				eBorderStyle = BorderLineStyle.Solid;
				break;
			case "dotted":
				eBorderStyle = BorderLineStyle.Dot;
				break;
			case "dashed":
				eBorderStyle = BorderLineStyle.Dash;
				break;
			case "double":
				eBorderStyle = BorderLineStyle.Double;
				break;
			case "none":
				eBorderStyle = BorderLineStyle.None;
				break;
			default:
				result = false;
				eBorderStyle = BorderLineStyle.None;
				break;
			}
			return result;
		}

		/// <summary>
		/// Applies the color to the side named by the shorthand, or to all four sides for border.
		/// </summary>
		private static void SetBorderColor(Color c, CssEnum tag, Border border)
		{
			switch (tag)
			{
			case CssEnum.BorderTop:
				border.TopColor = c;
				break;
			case CssEnum.BorderRight:
				border.RightColor = c;
				break;
			case CssEnum.BorderBottom:
				border.BottomColor = c;
				break;
			case CssEnum.BorderLeft:
				border.LeftColor = c;
				break;
			case CssEnum.Border:
				border.TopColor = c;
				border.RightColor = c;
				border.BottomColor = c;
				border.LeftColor = c;
				break;
			}
		}

		/// <summary>
		/// Applies the line style to the side named by the shorthand, or to all four sides for
		/// border.
		/// </summary>
		private static void SetBorderLineStyle(BorderLineStyle b, CssEnum tag, Border border)
		{
			switch (tag)
			{
			case CssEnum.BorderTop:
				border.TopStyle = b;
				break;
			case CssEnum.BorderRight:
				border.RightStyle = b;
				break;
			case CssEnum.BorderBottom:
				border.BottomStyle = b;
				break;
			case CssEnum.BorderLeft:
				border.LeftStyle = b;
				break;
			case CssEnum.Border:
				border.TopStyle = b;
				border.RightStyle = b;
				border.BottomStyle = b;
				border.LeftStyle = b;
				break;
			}
		}

		/// <summary>
		/// Classifies each token of a border shorthand by trial: a length sets the width, else a
		/// color is merged and set, else a style keyword is set. For 1px solid red: 1px sets every
		/// width to 15/1440 in; solid fails as a length and as a color, so Solid is set; red fails
		/// as a length and becomes the color. A change in the error count marks each failed
		/// attempt.
		/// </summary>
		private void SetBorderProperties(CssEnum tag, string styleValue, Border border, SideMargins borderWidths, ref BorderLineStyle eBorderStyle)
		{
			StringCollection valuesFromParameter = GetValuesFromParameter(styleValue);
			int count = _errors.Count;
			for (int i = 0; i < valuesFromParameter.Count; i++)
			{
				float borderWidthUnits = GetBorderWidthUnits(valuesFromParameter[i], ref eBorderStyle);
				if (_errors.Count != count)
				{
					count = _errors.Count;
					Color colorValues = GetColorValues(valuesFromParameter[i]);
					if (_errors.Count != count)
					{
						count = _errors.Count;
						if (GetBorderLineStyle(borderWidthUnits, valuesFromParameter[i], ref eBorderStyle))
						{
							SetBorderLineStyle(eBorderStyle, tag, border);
						}
					}
					else
					{
						if (colorValues != Color.Empty)
						{
							_iRichText.ExternalMergeColor(colorValues, out var _);
						}
						SetBorderColor(colorValues, tag, border);
					}
				}
				else if (borderWidthUnits == -1f)
				{
					border.TopStyle = eBorderStyle;
					border.RightStyle = eBorderStyle;
					border.BottomStyle = eBorderStyle;
					border.LeftStyle = eBorderStyle;
				}
				else
				{
					switch (tag)
					{
					case CssEnum.BorderTop:
						borderWidths.Top = borderWidthUnits;
						break;
					case CssEnum.BorderRight:
						borderWidths.Right = borderWidthUnits;
						break;
					case CssEnum.BorderBottom:
						borderWidths.Bottom = borderWidthUnits;
						break;
					case CssEnum.BorderLeft:
						borderWidths.Left = borderWidthUnits;
						break;
					case CssEnum.Border:
						borderWidths.SetAll(borderWidthUnits);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Creates every stack, list and cache, and clears the table references and the target. It
		/// leaves the loaded document in place.
		/// </summary>
		private void Initialize()
		{
			_output = new StringBuilder();
			_errors = new ErrorCollection();
			_iRichText = null;
			_colorIndexStack = new Stack<short>();
			_fontNameToIndexMap = new Hashtable();
			_boldTagForHTagsList = new ArrayList();
			_textIndentList = new ArrayList();
			_textIndentListInFontTag = new ArrayList();
			_olStack = new Stack();
			_marginTopTracker = new ArrayList();
			_marginBottomTracker = new ArrayList();
			_marginLeftTracker = new ArrayList();
			_marginRightTracker = new ArrayList();
			_bulletMapPerLevel = new Hashtable();
			_table = null;
			_row = null;
			_cell = null;
			_tableStack = new Stack();
			_cellStack = new Stack();
			_charFormatStack = new Stack<CharacterProperties>();
		}

		/// <summary>
		/// Folds whitespace runs into one space and drops a leading space when the previous run
		/// ended with one or the paragraph has just begun. After "a ", the run " b" is written as
		/// "b". The result becomes the new previous run.
		/// </summary>
		private string ProcessInputText(string input)
		{
			string text = __regexForStrippingWhiteSpaces.Replace(input, " ");
			bool previousEndsWithSpace = _lastParaString == null || _lastParaString.EndsWith(" ");
			bool startsWithSpace = text.StartsWith(" ");
			if (previousEndsWithSpace && startsWithSpace)
			{
				text = text.TrimStart();
			}
			_lastParaString = text;
			return text;
		}

		/// <summary>
		/// left is 0, center 1, right 2 and justify 3; unknown values default to left.
		/// </summary>
		private static int GetParaAlignment(string value)
		{
			switch (value)
			{
			case "left":
				return 0;
			case "center":
				return 1;
			case "right":
				return 2;
			case "justify":
				return 3;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Parses rgb(r, g, b) after stripping parentheses and spaces; anything other than three
		/// integers returns Color.Empty.
		/// </summary>
		private static Color ParseRGBValues(string value)
		{
			if (value.Length > 3)
			{
				StringBuilder stringBuilder = new StringBuilder(value.Substring(3).Trim());
				stringBuilder.Replace("(", string.Empty);
				stringBuilder.Replace(")", string.Empty);
				stringBuilder.Replace(" ", string.Empty);
				string[] components = stringBuilder.ToString().Split(',');
				if (components.Length == 3)
				{
					try
					{
						int red = int.Parse(components[0], CultureInfo.InvariantCulture);
						int green = int.Parse(components[1], CultureInfo.InvariantCulture);
						int blue = int.Parse(components[2], CultureInfo.InvariantCulture);
						return Color.FromArgb(red, green, blue);
					}
					catch (FormatException)
					{
					}
				}
			}
			return Color.Empty;
		}

		/// <summary>
		/// Turns literal "&amp;#160" text into a space; null becomes an empty string.
		/// </summary>
		private static string ConvertWhiteSpaces(string input)
		{
			if (input != null)
			{
				return input.Replace("&#160", " ");
			}
			return string.Empty;
		}

		/// <summary>
		/// Strips one pair of surrounding single quotes, so 'My Face' becomes My Face; other input
		/// is returned unchanged.
		/// </summary>
		private static string RemoveSingleQuotes(string family)
		{
			if (!string.IsNullOrEmpty(family))
			{
				string text = family.Trim();
				if (text.Length > 1)
				{
					char first = text[0];
					char last = text[text.Length - 1];
					if (first == '\'' && last == '\'')
					{
						return text.Substring(1, text.Length - 2);
					}
				}
			}
			return family;
		}

		/// <summary>
		/// Only drops references; with disposing false, only the flag is set.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed && disposing)
			{
				if (_xmlDocument != null)
				{
					_xmlDocument = null;
				}
				_output = null;
				_errors = null;
				_iRichText = null;
				_fontNameToIndexMap = null;
				_boldTagForHTagsList = null;
				_textIndentList = null;
				_textIndentListInFontTag = null;
				_olStack = null;
				_marginTopTracker = null;
				_marginBottomTracker = null;
				_marginLeftTracker = null;
				_marginRightTracker = null;
				_bulletMapPerLevel = null;
				_table = null;
				_row = null;
				_cell = null;
				_tableStack = null;
				_cellStack = null;
				_charFormatStack = null;
			}
			_disposed = true;
		}
	}
}

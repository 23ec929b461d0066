/*
 * Converts a subset of HTML, held as an XML document, into formatting and content calls on an
 * IRtfBuilder. The constructors wrap the input in an htmlRoot element and load it. Decode then
 * sets the target and width and walks the tree through ParseHtmlNode, which changes one
 * CharacterProperties and one ParagraphProperties as each tag opens and undoes the change when the
 * tag closes. Instance stacks and lists remember what must be restored: saved character formats,
 * text colors, bold flags, margins, indents and ordered-list counters. Inline style attributes are
 * split by SetStyleAttributes and converted by the unit helpers, while table, tr and td/th open
 * and close table objects on the builder. Most bad input is recorded in an error list rather than
 * thrown, and Initialize must run first because it creates every collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using Border = GrapeCity.ActiveReports.Border;
using BorderLineStyle = GrapeCity.ActiveReports.BorderLineStyle;
using Padding = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Padding;
using Spacing = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Spacing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Class for processing a Html-Subset string, loaded into an XML Document and parsing it according to RTF Rules.
	/// </summary>
	internal class HtmlDecoder : IDisposable
	{
		#region Fields

		// ---------------------------------------------------------------------------
		// [] Constants
		// ---------------------------------------------------------------------------
		private const int BASE_FONT_SIZE = 3;
		/// <summary>
		/// Face merged into the builder's font table by ParseHtml before any node is read, and
		/// cached in _fontNameToIndexMap, so it is the font of all text outside any font tag or
		/// font-family style.
		/// </summary>
		private const string DEFAULT_HTML_FONT = "Times New Roman";
		/// <summary>
		/// Twips returned by ConvertImgUnitsToTwips when an img height or width is null or does not
		/// parse.
		/// </summary>
		private const float DEFAULT_IMAGE_LENGTH = 3000F;
		/// <summary>
		/// Face used for text inside pre, and for the list type 1 bullet chosen in
		/// GetCurrentFontIndex.
		/// </summary>
		private const string DEFAULT_PRE_TAG_FONT = "Courier New";
		/// <summary>
		/// HTML size index for pre text; ConvertHTagsFontSizeToRtfFontSizeInPoints maps 2 to 20.
		/// </summary>
		private const int DEFAULT_PRE_TAG_FONTSIZE = 2;
		/// <summary>
		/// Half an inch. ApplyListParaBounds turns it into 720 twips of left indent per open list,
		/// and ul/ol pass it to SetTabstopForListItems, which takes the half-inch branch for it.
		/// </summary>
		private const float DEFAULT_TAB_STOP = 0.5F;
		/// <summary>
		/// Written after each ordered-list number and before the tab.
		/// </summary>
		private const string DOT = ".";
		private const int HTML_FONTSIZE_TO_RTF_FONTSIZE_FACTOR = 2;
		/// <summary>
		/// Twips added to a list paragraph's left indent and used negated as its first-line indent,
		/// so the marker hangs to the left of the item text.
		/// </summary>
		private const int ListBulletMargin = 359;
		/// <summary>
		/// Default space in twips before and after a paragraph when no style margin or line-height
		/// has supplied one.
		/// </summary>
		private const int PARAGRAPH_SPACING = 114;
		/// <summary>
		/// Twips per point; an img without width or height uses the image's pixel size times this
		/// value, and the font size table reuses the number 20.
		/// </summary>
		private const int POINT_TO_TWIPS = 20;
		/// <summary>
		/// Divisor that turns twips into the inches used by table, cell, padding, spacing and
		/// border values.
		/// </summary>
		private const float TWIPS_PER_INCH = 1440F;
		/// <summary>
		/// Quote character stripped from a font-family name by RemoveSingleQuotes.
		/// </summary>
		private const char SINGLE_QUOTE = '\'';

		// ---------------------------------------------------------------------------
		// [] Fields
		// ---------------------------------------------------------------------------
		private static readonly Regex __regexForStrippingWhiteSpaces = new Regex(@"(\s)+", RegexOptions.Compiled);
		/// <summary>
		/// Text color saved on entry to body, font and p and popped after their children, so a
		/// color change inside them ends at their end tag.
		/// </summary>
		private Stack<short> _colorIndexStack;
		/// <summary>
		/// Set only through FilePath; GetImageAfterException uses the text before its last
		/// backslash as the folder for relative image names.
		/// </summary>
		private string _filePath;
		/// <summary>
		/// Last text run returned by ProcessInputText; EndParagraph sets it to null, and null makes
		/// the next run lose its leading space as at a paragraph start.
		/// </summary>
		private string _lastParaString;
		/// <summary>
		/// One bool per open b, strong or h1 to h7; every text node re-reads the last entry as its
		/// bold flag, and the end-tag branches remove entries.
		/// </summary>
		private ArrayList _boldTagForHTagsList;
		/// <summary>
		/// Ordered-list nesting level mapped to the character code of that list's type ('1', 'a',
		/// 'A', 'i' or 'I').
		/// </summary>
		private Hashtable _bulletMapPerLevel;
		/// <summary>
		/// Cell open in the outer table; null outside td/th, and SetStyleAttributes uses that to
		/// decide between cell and table targets.
		/// </summary>
		private TableCell2 _cell;
		/// <summary>
		/// Holds one CellPosition per table started while a cell is open or another table is open;
		/// while it is non-empty, tr, td and th make no builder calls.
		/// </summary>
		private Stack _cellStack = null;
		/// <summary>
		/// Index of the open cell in its row, -1 before the first; _rowCounter and _tableCounter
		/// use the same -1 convention, with _tableCounter 0 inside the outer table and higher
		/// inside nested ones.
		/// </summary>
		private int _cellCounter = -1;
		private bool _disposed;
		/// <summary>
		/// Messages for load and conversion problems. Decode does nothing while it holds any entry,
		/// and several helpers compare its Count before and after a call to learn whether a token
		/// parsed.
		/// </summary>
		private StringLineCollection _errors = null;
		/// <summary>
		/// Target builder; null until Decode or TestInit assigns it.
		/// </summary>
		private IRtfBuilder _iRichText = null;
		/// <summary>
		/// Face name to the index ExternalMergeFont returned, so a face reached through this map is
		/// merged once; the pre face is merged each time without being cached here.
		/// </summary>
		private Hashtable _fontNameToIndexMap;
		/// <summary>
		/// Set while the table tag's cellpadding or cellspacing is read, so a style attribute read
		/// after it on the same tag takes the table's value instead of the style defaults; both
		/// flags are cleared once that table's attributes are done.
		/// </summary>
		private bool _hasPaddingChanged;
		private bool _hasSpacingChanged;
		private string _htmlText;
		/// <summary>
		/// True between the start and end of li, and kept true after an li whose next sibling is a
		/// text node, so that text gets no extra list indent.
		/// </summary>
		private bool _isLiTag;
		/// <summary>
		/// True inside pre: text keeps its line breaks, and p neither saves the character format
		/// nor keeps its paragraph spacing.
		/// </summary>
		private bool _isPreTag;
		/// <summary>
		/// While true, text nodes are dropped, so title content never reaches the builder.
		/// </summary>
		private bool _isTitleTag;
		/// <summary>
		/// One entry per top margin recorded from a style (margin-top, line-height or the margin
		/// shorthand); a non-empty list stops p from applying PARAGRAPH_SPACING before it, and p's
		/// end tag removes one entry. _marginBottomTracker does the same for the space after.
		/// </summary>
		private ArrayList _marginBottomTracker;
		private ArrayList _marginLeftTracker;
		private ArrayList _marginRightTracker;
		private ArrayList _marginTopTracker;
		/// <summary>
		/// Depth of open ol tags; added to _ulLevel it sets list indentation, and it keys
		/// _bulletMapPerLevel.
		/// </summary>
		private int _olLevel;
		/// <summary>
		/// Items handled so far in the current ol: 0 right after ol opens, 1 outside any ol. The ol
		/// end tag pops this many entries from _olStack, and a nested ol collapses that many into
		/// one.
		/// </summary>
		private int _olNumericCounter = 1;
		/// <summary>
		/// Top entry is the current ordered-list number, held as a character code for letter, Roman
		/// and default lists, or as a plain number when start or value gave an integer.
		/// </summary>
		private Stack _olStack;
		/// <summary>
		/// Receives DebugPrint text.
		/// </summary>
		private StringBuilder _output;
		private ReportTableRow _row;
		private int _rowCounter = -1;
		private ReportTable _table;
		/// <summary>
		/// Entries are clones made by PushCharFormatState; each pop copies back into the live
		/// format, so every push in an opening branch needs a matching pop in the end-tag branch.
		/// </summary>
		private Stack<CharacterProperties> _charFormatStack; // stack of text formatting attibutes
		private int _tableCounter = -1;
		private Stack _tableStack;
		/// <summary>
		/// Twips position of the list tab stop, raised by SetTabstopForListItems for each ul or ol
		/// and reset to 0 when the outermost list closes.
		/// </summary>
		private int _tabStopCounter;
		/// <summary>
		/// First-line indents from text-indent styles; p's end tag removes the last and falls back
		/// to the one before it, or to 0.
		/// </summary>
		private ArrayList _textIndentList;
		/// <summary>
		/// Left indents recorded when a font tag carries a style; while any entry exists,
		/// text-indent is ignored. The font end tag removes an entry only while more than one
		/// remain.
		/// </summary>
		private ArrayList _textIndentListInFontTag;
		/// <summary>
		/// Row alignment from the tr align attribute, copied into each new cell together with _trjc
		/// (0 left, 1 center, 2 right); both are reset to Near and 0 at the tr end tag.
		/// </summary>
		private GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes _trAlign;
		private GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes _rtVAlign =
			GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center;

		private byte _trjc;
		private int _ulLevel;
		/// <summary>
		/// Width in inches from Decode; ConvertHtmlUnitsToTwips resolves percentages against it
		/// times 1440, and a table style width copies it as the table's real width.
		/// </summary>
		private float _width;

		/// <summary>
		/// Document whose root is the htmlRoot wrapper; ParseHtml walks the wrapper's children.
		/// </summary>
		private XmlDocument _xmlDocument;
		/// <summary>
		/// CSS properties recognized in style attributes; GetStyleAtrribute returns None for any
		/// other name, and SetStyleAttributes then ignores that declaration.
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
		/// Test hook that prepares an instance made with the parameterless constructor, using a new
		/// RichTextDocument as target and no document.
		/// </summary>
		public void TestInit()
		{
			TestInit(null);
		}

		/// <summary>
		/// Initialize creates the collections, then a fresh RichTextDocument becomes the target and
		/// doc is used as given, without the htmlRoot wrapper the constructors add. _width stays 0,
		/// so percentage lengths convert to 0.
		/// </summary>
		public void TestInit(XmlDocument doc)
		{
			Initialize();
			_iRichText = new RichTextDocument();
			_xmlDocument = doc;
		}

		/// <summary>
		/// Runs ParseHtmlNode directly; the flag arguments mean the same as there.
		/// </summary>
		public void TestParseHtmlNode(XmlNode n, CharacterProperties format, ParagraphProperties buf, bool propDirty, bool parProp, bool cr)
		{
			ParseHtmlNode(n, format, buf, propDirty, parProp, cr);
		}

		public string TestProcessInputText(string str)
		{
			return ProcessInputText(str);
		}

		/// <summary>
		/// Parses _xmlDocument into the current target without Decode's error check.
		/// </summary>
		public void TestParseHtml()
		{
			ParseHtml();
		}

		/// <summary>
		/// Null when the target is any other IRtfBuilder, because of the as cast.
		/// </summary>
		public RichTextDocument RichText_ForTestsOnly =>
			_iRichText as RichTextDocument;

		#endregion Fields 

		#region Constructors (3) 

		/// <summary>
		/// Skips Initialize, so every collection stays null until TestInit runs; Decode on such an
		/// instance fails when it reads _errors.
		/// </summary>
		public HtmlDecoder()
		{ }

		/// <summary>
		/// The string goes to VerifyInput(string), which wraps that string itself in htmlRoot tags
		/// and parses it as markup; _filePath is not set here. Any load failure throws
		/// ApplicationException.
		/// </summary>
		public HtmlDecoder(string filePath)
		{
			Initialize();
			if (!Init (filePath))
			{
				throw(new ApplicationException("Couldnt initialize the HtmlDecoder"));
			}
		}

		/// <summary>
		/// A null encoding means UTF-8; the stream is read whole and wrapped before loading, and a
		/// failed load throws ApplicationException.
		/// </summary>
		public HtmlDecoder(Stream stream, Encoding encoding)
		{
			if(encoding == null)
				encoding = Encoding.UTF8;
			Initialize();
			if (!Init (stream, encoding))
			{
				throw(new ApplicationException("Couldnt initialize the HtmlDecoder"));
			}
		}

		#endregion Constructors 

		#region Properties (3) 

		/// <summary>
		/// Never returns null: a missing text is replaced by an empty string, which is kept.
		/// </summary>
		internal string HtmlText
		{
			get
			{
				if(_htmlText == null)
				{
					_htmlText = "";
				}
				return _htmlText;
			}
		}

		internal StringBuilder Output => _output;

		/// <summary>
		/// Base for relative image names in GetImageAfterException.
		/// </summary>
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
		/// First source GetImageAfterException asks for an image whose src is relative or missing
		/// on disk.
		/// </summary>
		internal ResourceLocator ResourceLocator
		{ get; set; }

		#endregion Properties 

		#region Methods

		// Public Methods

		/// <summary>
		/// Disposes the RichText Object
		/// </summary>
		public void Dispose()
		{
			// Releases the decoder's references through Dispose(bool).
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns without touching target while _errors holds any entry, whether from loading or
		/// from an earlier Decode. width is in inches and is the 100% base for lengths; ParseHtml
		/// then writes the whole document into target.
		/// </summary>
		public void Decode(IRtfBuilder target, float width)
		{
			if(_errors.Count > 0)
			{
				return;
			}
			if(target == null)
				throw new ArgumentNullException("target","target is null");
			_iRichText = target;
			_width = width;
			ParseHtml();
		}
		// Private Methods

		private bool Init(string filePath)
		{
			// With only the string argument set, GetXmlDocument treats the string as markup.
			return Init(filePath, null, null);
		}

		private bool Init(Stream stream, Encoding encoding)
		{
			// The wrapper tags are taken as UTF-8 bytes and spliced around the raw content before
			// the loader decodes anything.
			byte[] htmlRootStart = Encoding.UTF8.GetBytes("<htmlRoot>");
			byte[] htmlRootEnd = Encoding.UTF8.GetBytes("</htmlRoot>");

			if(encoding == null)
			{
				encoding = Encoding.UTF8;
			}
				
			MemoryStream ms = new MemoryStream();
			// The content array is sized from stream.Length, so the stream must report its length.
			// For 40 content bytes the buffer is 61 bytes: 10 for the opening tag, 40 content, 11
			// for the closing tag.
			byte[] contentText = new byte [(int) stream.Length];
			stream.Read(contentText, 0, contentText.Length);
			byte [] res = new byte[htmlRootStart.Length+contentText.Length + htmlRootEnd.Length];
			Array.Copy (htmlRootStart, 0, res, 0, htmlRootStart.Length);
			int prevSz = htmlRootStart.Length;
			Array.Copy (contentText, 0, res, prevSz, contentText.Length);
			prevSz += contentText.Length;
			Array.Copy (htmlRootEnd, 0, res, prevSz, htmlRootEnd.Length);
			ms.Write (res, 0, res.Length);
			// Rewound so the loader starts at the first wrapper byte.
			ms.Position =0;
			return Init(null, ms, encoding);
		}

		/// <summary>
		/// Returns true only when a document was built; a null document or an XmlException gives
		/// false, which the constructors turn into ApplicationException. For string input _htmlText
		/// is taken from the document's OuterXml here; stream input sets it in VerifyInput.
		/// </summary>
		private bool Init(string filePath, Stream stream, Encoding encoding)
		{
			bool ret = false;
			try
			{
				_xmlDocument = GetXmlDocument(filePath, stream, encoding);

				if(_xmlDocument == null)
				{
					ret = false;
					return ret;
				}

				if(filePath != null)
				{
					_htmlText = _xmlDocument.OuterXml;
				}
				ret = true;
			}
			catch(XmlException e)
			{
				_errors.Add("XMLException: Error while reading and loading the doc: Init(): " + e.StackTrace);
				StringBuilder err = new StringBuilder();
				string errmsg = "The document failed to load. The possible reasons could be: ";
				err.Append(errmsg);
				errmsg = "<, > & should be encoded as html entity; ";
				err.Append(errmsg);
				errmsg = "The tags should be enclosed within matching < and >.; ";
				err.Append(errmsg);
				errmsg = "Html tags has to be closed with the end tag </tag> ;";
				err.Append(errmsg);
				errmsg = "Tags are case sensitive. the start and end tag should match in case sensitivity;";
				err.Append(errmsg);
				errmsg = "The error occured @lineNumber: " + e.LineNumber + " @position: " + e.LinePosition;
				err.Append(errmsg);
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// A string wins over a stream; with neither, null is returned and Init reports failure.
		/// </summary>
		private XmlDocument GetXmlDocument(string filePath, Stream stream, Encoding encoding)
		{
			XmlDocument doc = null;
			if(filePath != null)
			{
				doc = VerifyInput(filePath);
			}
			else if(stream != null)
			{
				if(encoding != null)
				{
					doc = VerifyInput (stream, encoding);
				}
				else
				{
					doc = VerifyInput(stream, null);
				}
			}
			return doc;
		}

		/// <summary>
		/// The wrapper gives fragments with several top-level elements or bare text one root; an
		/// XmlException is logged and null returned.
		/// </summary>
		private XmlDocument VerifyInput(string text)
		{
			string textToSend = "<htmlRoot>" + text + "</htmlRoot>";
			try
			{
				var reader = new HtmlDocumentLoader(textToSend);
				return reader.Document;
			}
			catch(XmlException e)
			{
				_errors.Add("Verification Failed: " + e.StackTrace);
			}
			return null;
		}

		/// <summary>
		/// The stream is already wrapped; on success the loaded XML is kept as _htmlText, on
		/// failure _htmlText becomes empty and null is returned.
		/// </summary>
		private XmlDocument VerifyInput(Stream stream, Encoding encoding)
		{
			try
			{
				var reader = new HtmlDocumentLoader(stream, encoding);
				_htmlText = reader.Document.OuterXml;
				return reader.Document;
			}
			catch(XmlException e)
			{
				_htmlText = "";
				_errors.Add("Verification Failed: " + e.StackTrace);
			}
			return null;
		}

		/// <summary>
		/// Seeds the starting formats: black is merged into the color table, the default face is
		/// merged and cached, and the size is index 3, which maps to 24. Paragraph spacing starts
		/// at 0 with one tab stop at 360 twips. Every top-level child is parsed with these same
		/// format and paragraph objects.
		/// </summary>
		private void ParseHtml()
		{
			try
			{
				CharacterProperties format = new CharacterProperties();
				ParagraphProperties buf = new ParagraphProperties();
				int val;
				{
					_iRichText.ExternalMergeColor(Color.Black, out val);
					format.textColor = (short) val;
					FontInfo2 font = new FontInfo2();
					font.m_faceName = DEFAULT_HTML_FONT;
					_iRichText.ExternalMergeFont(font, out val);
					_fontNameToIndexMap[font.m_faceName] = val;
					format.iFontIndex = (short) val;
					format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(BASE_FONT_SIZE);
				}

				buf.dyaBefore=0;
				buf.dyaAfter =0;
				buf.dxTab = new List<int>();
				buf.tabDesc = new List<byte>();
				buf.dxTab.Add(360); // default value
				buf.tabDesc.Add(0);

				// Only XmlException is caught; other exceptions, such as the
				// ActiveReportsException for a br with content, reach Decode's caller.
				foreach(XmlNode node in _xmlDocument.DocumentElement.ChildNodes)
				{
					ParseHtmlNode(node, format, buf, false, false, false);
				}
			}
			catch(XmlException e)
			{
				_errors.Add("Error in ParseHtml(): " + e.StackTrace);
			}
		}

		/// <summary>
		/// Works in three phases: the switch applies a tag's opening effect, the loop recurses into
		/// children, and the trailing if-chain undoes what the opening did. propDirty and parProp
		/// mean the character or paragraph format changed and must be synced before the next text;
		/// cr is true when an ancestor set underline, so inner end tags leave it on. The three
		/// flags are passed by value, so a child's change to them is not seen by its parent.
		/// </summary>
		private void ParseHtmlNode(XmlNode node, CharacterProperties format, ParagraphProperties buf, bool propDirty, bool parProp, bool cr)
		{
			Image img = null;
			PictureHeader.PictureType imageType;
			int ret;
			string alignLevel, tagLevelNameLwr = null;
			int twipsToLoad, sizeToUse;
			if(node == null)
			{
				return;
			}
			// Lower-cased and trimmed, so tags match in any case; text and comment nodes arrive as
			// "#text" and "#comment". A tag listed nowhere falls through both the switch and the
			// end-tag chain, but its children are still parsed.
			string tagLevelName = node.Name.ToLower(CultureInfo.InvariantCulture).Trim();
			// Set when this node pushed the text color, so the color is popped after its children.
			bool colorIndexPushed = false;
			// Set by u or by a text-decoration underline style; passed to the children through cr
			// and checked at this node's end tag.
			bool pushUnderlineState = false;
			if(tagLevelName != null)
			{
				switch (tagLevelName)
				{
					// Cleared at the end tag; the #text branch drops text while it is set.
					case "title":
					{
						_isTitleTag = true;
						break;
					}
					// Size index 2 gives 20; the end tag sets the base size 24 instead of
					// restoring the previous size.
					case "small":
					{
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(2);
						propDirty = true;
						break;
					}
					case "table":
					{
						// Do not support nested.
						_tableCounter++;
						// After the increment the outer table has counter 0, so a table inside a
						// cell or inside another table saves the row, cell and table counters on
						// _cellStack and resets row and cell to -1. No table object is made for
						// it, its rows and cells are skipped, and its text flows into the
						// enclosing cell.
						if(_cell != null || _tableCounter >= 1) 
						{
							CellPosition tableCoordinates = 
								new CellPosition();
							tableCoordinates.RowI = _rowCounter;
							tableCoordinates.ColI = _cellCounter;
							tableCoordinates.TableI = _tableCounter;
							_cellStack.Push(tableCoordinates);
							_rowCounter = -1;
							_cellCounter = -1;
							break;
						}
						// The table begins after the current paragraph, and the character format
						// is saved for the table's end tag.
						EndParagraph();

						PushCharFormatState(format);
						_table = new ReportTable(true);
						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribLevelName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							if(attribLevelName != null)
							{
								switch (attribLevelName)
								{
									case "align":
									{
										alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
										// left 0, center 1, right 2, justify 3, anything else 0.
										_table.Justification = (byte) GetParaAlignment(alignLevel);
										break;
									}
									case "style":
									{
										// With _cell null, this style's widths, borders, padding
										// and spacing are applied to _table.
										SetStyleAttributes(attrib, 3, buf, format, null, out propDirty, out parProp, out pushUnderlineState, "table");
										break;
									}
									case "width":
									{
										// Attribute can be specified as pixels or percentage.
										float widthVal = ConvertHtmlUnitsToTwips(attrib.Value)/TWIPS_PER_INCH;
										// Percentages use _width: with _width 6, "50%" gives 4320
										// twips, 3 inches, and a bare "300" counts as pixels, 4500
										// twips, 3.125 inches. Declared and real width both get
										// the value.
										_table.Attributes.Width.Value = widthVal;
										_table.Attributes.Width.Type = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
										_table.RealWidth.Value = widthVal;
										_table.RealWidth.Type =GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
										break;
									}
									case "cellspacing":
									{
										_hasSpacingChanged = true;
										// The base of 3 twips only matters for percentages; "2"
										// means 2 pixels, 30 twips, about 0.0208 inch.
										float space = ConvertHtmlUnitsToTwips(attrib.Value, 3)/TWIPS_PER_INCH;
										_table.Attributes.CellSpacing.Value= space;
										break;
									}
									case "cellpadding":
									{
										_table.m_bUpdateCellPadding = true;
										_hasPaddingChanged = true;
										// The converted value is doubled: "4" is 60 twips, 0.0417
										// inch, stored as 0.0833.
										_table.Attributes.CellPadding.Value = 2 * (ConvertHtmlUnitsToTwips(attrib.Value, 3)/TWIPS_PER_INCH);
										break;
									}
									case "border":
									{
										// Flags the border for use by the cells; SetTableBorder
										// sets width, line style and colors on _table.
										_table.updateBorderForCells = true;
										SetTableBorder(attrib.Value.ToLower(CultureInfo.InvariantCulture), false);
										break;
									}
									case "height":
									{
										// A percentage height becomes 0, and 0 selects Auto; other
										// values become inches, e.g. "150" is 2250 twips, 1.5625
										// inches.
										float heightVal= ConvertHtmlUnitsToTwips(attrib.Value);
										if( attrib.Value != null && attrib.Value.TrimEnd().EndsWith("%"))
											heightVal = 0;
										else
											heightVal/=TWIPS_PER_INCH;
										_table.Attributes.Height.Value= heightVal;
										if(heightVal == 0)
											_table.Attributes.Height.Type = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Auto;
										else
											_table.Attributes.Height.Type = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;

										break;
									}
								}
							}
						}
						// Computed values set here
						_hasPaddingChanged = false;
						_hasSpacingChanged = false;
						// The table reaches the builder only after its attributes are set, and the
						// outer table is also pushed on _tableStack.
						_iRichText.ExternalTableStart(_table);
						if(_tableStack != null)
						{
							_tableStack.Push(_table);
						}
						break;
					}
					case "meta":
						break;
					case "head":
						break;
					// Saves the text color for restoration after the body. The text attribute
					// changes the text color, and leftmargin goes to SetLeftMargin in twips.
					case "body":
					{
						colorIndexPushed = true;
						_colorIndexStack.Push(format.textColor);

						PictureHeader pictInfo = new PictureHeader();
						foreach(XmlAttribute attribute in node.Attributes)
						{
							string bodyAttributes = attribute.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (bodyAttributes)
							{
								case "bgcolor":
									GetColorValues(attribute.Value);
									break;
								case "background":
								{
									img = GetImageInfoFromImgTag(attribute, out imageType);
									pictInfo.pictType = imageType;
									break;
								}
								case "text":
								{
									// Only a color that parsed is merged and used; propDirty is
									// set either way.
									var textColor = GetColorValues(attribute.Value);
									if(textColor != Color.Empty)
									{
										_iRichText.ExternalMergeColor(textColor, out ret);
										format.textColor = (short) ret;
									}
									propDirty = true;
									break;
								}
								case "topmargin":
								{
									twipsToLoad = (int) ConvertHtmlUnitsToTwips(attribute.Value);
									break;
								}
								case "leftmargin":
								{
									twipsToLoad = (int) ConvertHtmlUnitsToTwips(attribute.Value);
									_iRichText.SetLeftMargin(twipsToLoad);
									break;
								}
							}
						}
						break;
					}
					// Saves both the text color and the whole character format, restored at the
					// end tag, so face, size and color set here apply only inside the tag.
					case "font":
					{
						FontInfo2 faceName;
						faceName = new FontInfo2();
						
						// Send the font that has to be changed.
						_colorIndexStack.Push(format.textColor);
						colorIndexPushed = true;
						PushCharFormatState(format);
						foreach(XmlAttribute attrib in node.Attributes)
						{
							tagLevelNameLwr = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (tagLevelNameLwr)
							{
								case "face":
								{
									faceName.m_faceName = attrib.Value;
									// A cached face reuses its index; an unseen face is merged
									// into the builder's font table and cached.
									if(_fontNameToIndexMap.Contains(faceName.m_faceName))
									{
										// Tells the decoder to use the font from the table whose index is the value of font.
										ret = (int)_fontNameToIndexMap[faceName.m_faceName];
										format.iFontIndex = (short) ret;
										propDirty = true;
										break;
									}
									ret = 0;
									_iRichText.ExternalMergeFont(faceName, out ret);
									_fontNameToIndexMap[faceName.m_faceName] = ret;
									format.iFontIndex = (short) ret;
									propDirty = true;
									break;
								}
								case "size":
								{
									// convert the html font size to rtf font size
									sizeToUse= ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(attrib.Value, BASE_FONT_SIZE, format);
									// The size goes through the HTML size table: "5" gives 36,
									// "+1" is index 4 and gives 27, "-1" is index 2 and gives 20,
									// and anything above 7 gives 72.
									format.fontSizeH = (short) sizeToUse;
									break;
								}
								case "color":
								{
									HandleMiscellaneous(CssEnum.Color, attrib.Value, ref format, ref propDirty, ref buf, ref parProp);
									break;
								}
								case "style":
								{
									// faceName is passed in so a font-family in the style renames
									// it; the left indent is then recorded in
									// _textIndentListInFontTag, which makes text-indent be ignored
									// while entries remain.
									SetStyleAttributes(attrib, 3, buf, format, faceName, out propDirty, out parProp, out pushUnderlineState, "font");
									var tempList = (int) buf.dxaLeft;
									_textIndentListInFontTag.Add(tempList);
									parProp = true;
									break;
								}
							}
						}
						propDirty = true;
						break;
					}
					case "span":
					{
						// The format is saved before the style check, so the unconditional pop at
						// the span end always has an entry.
						PushCharFormatState(format);
						XmlAttribute attrib = node.Attributes["style"];
						if(attrib == null)
						{
							break;
						}
						// SetStyleAttributes resets the out flags to false, so propDirty is forced
						// on again next.
						SetStyleAttributes(attrib, 3, buf, format, null, out propDirty, out parProp, out pushUnderlineState, "span");
						propDirty = true;
						break;
					}
					case "#comment":
						break;
					case "basefont":
						break;
					// Only a carriage return is inserted here; the end-tag branch ends the
					// paragraph. The casts to RichTextDocument in this method need that concrete
					// builder; any other IRtfBuilder throws InvalidCastException at them.
					case "br":
					{
						parProp = true;
						((RichTextDocument)_iRichText).ExternalInsertChar('\r');
						break;
					}
					// Skipped inside a nested table. Row alignment is kept in fields and copied to
					// each cell; the row reaches the builder after its attributes.
					case "tr":
					{
						if(_cellStack.Count > 0 || _tableCounter >= 1)
						{
							break;
						}
						_row = new ReportTableRow();
						_rowCounter++; 
						foreach(XmlAttribute attrib in node.Attributes)
						{
							tagLevelNameLwr = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (tagLevelNameLwr)
							{
								case "align":
								{
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									// Only left, right and center are recognized; other values
									// leave the alignment reset at the previous tr end.
									if(alignLevel == "left")
									{
										_trAlign = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near;
										_trjc = 0;
									}
									else if(alignLevel == "right")
									{
										_trAlign = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Far;
										_trjc = 2;
									}
									else if(alignLevel == "center")
									{
										_trAlign = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center;
										_trjc = 1;

									}
									break;
								}
								case "valign":
								{
									break;
								}
							}
						}
						_iRichText.ExternalInsertTableRow(_row);
						break;
					}
					// The end tag turns italic off rather than restoring an outer value.
					case "em":
					{
						format.bItalic = true;
						propDirty = true;
						break;
					}
					case "tt":
						break;
					// The current formats are synced and the paragraph ended so the heading starts
					// its own paragraph; the format is saved for the end tag, size index 6 gives
					// 48, and a bold entry is pushed. h2 to h7 differ only in the index: 5, 4, 3,
					// 2, 1 and 1.
					case "h1":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(6);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					case "h2":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(5);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					case "h3":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(4);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					case "h4":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(3);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					case "h5":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(2);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					case "h6":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(1);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					case "h7":
					{
						_iRichText.SyncParaFormat(buf);
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(1);
						format.bBold = true;
						_boldTagForHTagsList.Add(format.bBold);
						propDirty = true;
						break;
					}
					// An item ends the previous paragraph with zero spacing and gets a hanging
					// indent from ApplyListParaBounds before its marker is written. The font index
					// is saved so the marker's face does not carry into the item text.
					case "li":
					{
						_isLiTag = true;
						ResetParaformatAfterBefore(ref buf, 0);

						EndParagraph();
						ApplyListParaBounds(buf);
						int fontIndexTemp = format.iFontIndex;

						int listType = -1;
						int seqType = -1;
						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (attribName)
							{
								case "type":
									// disc, circle and square give 0, 1 and 2; any other value
									// keeps -1.
									listType = GetBulletTypeForLITag(attrib.Value);
									break;
								case "value":
									seqType = ValidateOLStartTypeAttribute(attrib.Value);
									break;
							}
						}

						// value pushes one less than its number onto _olStack.
						if(seqType != -1)
							_olStack.Push(seqType - 1);

						// Without a type, depth picks the marker: the first ul level gives 0, the
						// second 1, the third and deeper the same face as 2; outside any ul this
						// is -1, which uses the type 0 marker.
						if(-1 == listType)
						{
							listType = _ulLevel-1;
						}

						if(node.ParentNode != null)
						{
							// The parent name is compared exactly, without lower-casing. The
							// marker's face is synced before the marker and a tab are inserted,
							// and the tab carries the text to the list tab stop.
							if(node.ParentNode.Name == "ul")
							{
								char theChr;
								ret = GetCurrentFontIndex(listType, out theChr);
								format.iFontIndex = (short)ret;
								_iRichText.SyncCharFormat(format); // font selection

								((RichTextDocument)_iRichText).ExternalInsertChar(theChr);
								((RichTextDocument)_iRichText).ExternalInsertChar('\t');
							}
							else if(node.ParentNode.Name == "ol")
							{
								int currCount = 0;
									
								// The first item reads the value ol pushed; each later item pushes
								// the previous number plus one, so a default list runs 49, 50, 51,
								// the codes of '1', '2', '3'.
								if(_olNumericCounter == 0)
								{
									if(_olStack.Count > 0)
									{
										currCount = (int) _olStack.Peek();
									}
								}
								else
								{
									if(_olStack.Count > 0)
									{
										currCount = (int) _olStack.Peek();
										currCount++;
										_olStack.Push(currCount);
									} 
								}
									

								// 49 is the code of '1', used when no type is recorded for this
								// level.
								int bulletType = 49;
								if(_bulletMapPerLevel.Count > 0 && _bulletMapPerLevel.ContainsKey(_olLevel))
								{
									bulletType = (int) _bulletMapPerLevel[_olLevel];
								}

								// select font before insertion
								if(propDirty)
								{
									_iRichText.SyncCharFormat(format);
									propDirty = false;
								}
									

								// Roman lists: the fifth item of an 'i' list has currCount 109,
								// and GetInputStringForRomanNumbering turns its offset 5 into "v".
								if(bulletType == 'I' || bulletType == 'i')
								{
									string temp = GetInputStringForRomanNumbering(currCount, bulletType);
									((RichTextDocument)_iRichText).ExternalInsertString(temp);
								}
								else if(bulletType == '1')
								{
									// While the number is the code of a digit it is inserted as
									// that character; the tenth item has 58, which is not a digit,
									// so 58 - 49 + 1 prints "10". Numbers from start, such as 3,
									// are below 49 and are printed as they are.
									char temp = (char) currCount;
									if(Char.IsDigit(temp))
									{
										((RichTextDocument)_iRichText).ExternalInsertChar(temp);
									}
									else
									{
										string now = null;
										if(currCount - bulletType <= 0)
										{
											now = Convert.ToString (currCount);
										}
										else
										{
											now = Convert.ToString (currCount - bulletType + 1);
										}
										((RichTextDocument)_iRichText).ExternalInsertString(now);
									}
								}
								else
								{
									// Letter lists insert the code as a letter while it is one;
									// past 'z' (123 in an 'a' list) GetCurrentBulletFromChar
									// builds "aa".
									char temp = (char) currCount;
									if(Char.IsLetter(temp))
									{
										((RichTextDocument)_iRichText).ExternalInsertChar(temp);
									}
									else
									{
										string now = GetCurrentBulletFromChar(currCount, bulletType);
										((RichTextDocument)_iRichText).ExternalInsertString(now);
									}
								}
								((RichTextDocument)_iRichText).ExternalInsertString(DOT);
								((RichTextDocument)_iRichText).ExternalInsertChar('\t');
								// Counts the item, so the next one increments and the ol end tag
								// knows how many entries to pop.
								_olNumericCounter++;
							}
							else
							{
								char theChr;
								ret = GetCurrentFontIndex(listType, out theChr);
								format.iFontIndex = (short)ret;
								_iRichText.SyncCharFormat(format); // font selection
								((RichTextDocument)_iRichText).ExternalInsertChar(theChr);
								((RichTextDocument)_iRichText).ExternalInsertChar('\t');
							}
						}
						
						// Restores the font index saved above; both flags are set so the next text
						// syncs both formats.
						format.iFontIndex = (short)fontIndexTemp;
						parProp = true;
						propDirty = true;
						break;
					}
					// Spacing is zeroed and depth raised. The first list puts its tab stop at 1080
					// twips, and each further ul or ol opened before the outermost list closes
					// moves it 720 further; each new position is added once to the tab list, then
					// the indent is recomputed.
					case "ul":
					{
						ResetParaformatAfterBefore(ref buf, 0);
						_ulLevel++;
						_tabStopCounter = SetTabstopForListItems(DEFAULT_TAB_STOP, _tabStopCounter);
						if(!buf.dxTab.Contains((short) _tabStopCounter))
						{
							buf.dxTab.Add((short) _tabStopCounter);
							buf.tabDesc.Add(0);
						}
						ApplyListParaBounds(buf);
						parProp = true;
						propDirty = true;
						break;
					}
					case "ol":
					{
						ResetParaformatAfterBefore(ref buf, 0);

						_olLevel++;

						char olTagType = '1';
						int startVal = -1;

						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (attribName)
							{
								case "type":
									// ValidateOLTagTypeAttribute keeps I, i, A, a and 1 and turns
									// any other first character into 'a'.
									olTagType = ValidateOLTagTypeAttribute(attrib.Value);
									break;
								case "start":
									startVal = ValidateOLStartTypeAttribute(attrib.Value);
									break;
							}
						}
						{
							if(!_bulletMapPerLevel.ContainsKey(_olLevel))
							{
								_bulletMapPerLevel.Add(_olLevel, (int)olTagType);
							}
							else
							{
								_bulletMapPerLevel[_olLevel] = (int)olTagType;
							}
							// Before a nested list starts, the outer list's entries are popped and
							// its latest number pushed back alone, so after the nested list pops
							// its own entries the outer list continues. Example: after outer items
							// 1 and 2 the stack ends 49, 50; these become one 50, the nested list
							// pushes 49, and the outer third item reads 50 + 1.
							if(_olNumericCounter > 0)
							{
								int currCount = 0;
								if(_olStack.Count > 0)
								{
									currCount = (int) _olStack.Peek();
								}
								for(int cnt = 0; cnt < _olNumericCounter; cnt++)
								{
									if(_olStack.Count > 0)
									{
										_olStack.Pop();
									}
								}
								_olStack.Push(currCount);
							}
							// The start value, or the type's own code, becomes the first item's
							// number; the counter goes to 0 so the first li reads it without
							// incrementing.
							if(startVal != -1)
								_olStack.Push(startVal);
							else
								_olStack.Push((int) olTagType);
							_olNumericCounter = 0;
						}
						_tabStopCounter = SetTabstopForListItems(DEFAULT_TAB_STOP, _tabStopCounter);
						if(!buf.dxTab.Contains((short) _tabStopCounter))
						{
							buf.dxTab.Add((short) _tabStopCounter);
							buf.tabDesc.Add(0);
						}
						ApplyListParaBounds(buf);
						parProp = true;
						propDirty = true;
						break;
					}
					// Ignored inside nested tables. The cell starts with the row's alignment,
					// saves the character format for its end tag, then applies its own attributes.
					case "td":
					case "th":
					{
						if(_cellStack.Count > 0 || _tableCounter >= 1)
						{
							break;
						}
						_cellCounter++;
						_cell = new TableCell2(true);
						_cell.Attributes.Align = _trAlign;
						_cell.TableCellInfo.justification = _trjc;
						PushCharFormatState(format);
						// Do not support nested Tables.
						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							if(attribName != null)
							{
								switch (attribName)
								{
									case "align":
									{
										alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();

										if(alignLevel == "left")
										{
											_cell.Attributes.Align =  GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near;
											_cell.TableCellInfo.justification = 0;
										}
										else if(alignLevel == "right")
										{
											_cell.Attributes.Align = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Far;
											_cell.TableCellInfo.justification = 2;
										}
										else if(alignLevel == "center")
										{
											_cell.Attributes.Align = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center;
											_cell.TableCellInfo.justification = 1;

										}
										break;
									}
									case "style":
									{
										SetStyleAttributes(attrib, 3, buf, format, null, out propDirty, out parProp, out pushUnderlineState, "td");
										break;
									}
									case "width":
									{
										alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
										_cell.Attributes.Width.Type=GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
										// Converted like table widths: with _width 6, "25%" gives
										// 2160 twips, 1.5 inches.
										_cell.Attributes.Width.Value = ConvertHtmlUnitsToTwips(alignLevel)/TWIPS_PER_INCH;
										try
										{
											int.Parse(alignLevel, CultureInfo.InvariantCulture); // fix wrong usage of tags td and table widths
										}
										catch(Exception)
										{
										} 
										break;
									}
									case "valign":
									{
										alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();

										// Only left, right and center are mapped; other values
										// keep the cell's default vertical alignment.
										if(alignLevel == "left")
										{
											_cell.Attributes.VAlign = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near;
										}
										else if(alignLevel == "right")
										{
											_cell.Attributes.VAlign = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Far;
										}
										else if(alignLevel == "center")
										{
											_cell.Attributes.VAlign = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center;
										}
										break;
									}
									case "border":
									{
										break;
									}
									case "rowspan":
									{
										// A span of 0, or text that is not an integer or
										// overflows, becomes 1.
										try
										{
											_cell.Attributes.RowSpan = int.Parse(attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim(),CultureInfo.InvariantCulture);
											if(_cell.Attributes.RowSpan == 0)
											{
												_cell.Attributes.RowSpan = 1;
											}
										}
										catch(ArgumentNullException)
										{
											_cell.Attributes.RowSpan = 1;
										}
										catch(FormatException )
										{
											_cell.Attributes.RowSpan = 1;
										}
										catch(OverflowException )
										{
											_cell.Attributes.RowSpan = 1;
										}
										break;
									}
									case "colspan":
									{
										try
										{
											_cell.Attributes.ColSpan=  int.Parse(attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim(),CultureInfo.InvariantCulture);
											if(_cell.Attributes.ColSpan == 0)
											{
												_cell.Attributes.ColSpan = 1;
											}
										}
										catch(ArgumentNullException)
										{
											_cell.Attributes.ColSpan = 1;
										}
										catch(FormatException )
										{
											_cell.Attributes.ColSpan = 1;
										}
										catch(OverflowException )
										{
											_cell.Attributes.ColSpan = 1;
										}
										break;
									}
								}
							}
						}
						// th is always centered, overriding its align attribute because this runs
						// after the attribute loop.
						if(tagLevelName == "th")// for <th> tags
						{
							_cell.Attributes.Align = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center;
							_cell.TableCellInfo.justification = 1;
						}
						// The cell reaches the builder after all attributes and styles are
						// applied.
						_iRichText.ExternalInsertTableCell(_cell);
						break;
					}
					// Same as b: bold plus a bold entry that text re-reads.
					case "strong":
					{
						format.bBold = true;
						propDirty = true;
						_boldTagForHTagsList.Add(format.bBold);
						break;
					}
					// Ends the current paragraph with zero spacing and centers what follows; the
					// end tag ends that paragraph and returns to left.
					case "center":
					{
						buf.dyaBefore = 0;
						buf.dyaAfter = 0;
						EndParagraph();
						buf.Justification = 1;
						parProp = true;
						propDirty = true;
						break;
					}
					case "strike":
					{
						format.bStrike = true;
						propDirty = true;
						break;
					}
					// The format is saved, and the size moves one step up the ladder in
					// GetNextFontSizeforHTags, e.g. 24 to 27.
					case "big":
					{
						PushCharFormatState(format);
						format.fontSizeH = (short) GetNextFontSizeforHTags(format.fontSizeH);
						propDirty = true;
						break;
					}
					case "img":
					{
						// -1 marks a size not given, so the image's own size is used below.
						PictureHeader pictInfo = new PictureHeader();
						pictInfo.goalHeight = -1;
						pictInfo.goalWidth = -1;
						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (attribName)
							{
								case "src":
									// GetImageInfoFromImgTag loads from a file, a URL or the
									// resource locator.
									img = GetImageInfoFromImgTag(attrib, out imageType);
									pictInfo.pictType = imageType;
									break;
								case "align":
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									// The alignment goes to the paragraph; the end tag puts it
									// back to left.
									buf.Justification = (byte) GetParaAlignment(alignLevel);
									parProp = true;
									break;
								case "height":
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									// Only pixels or bare numbers convert: "120" is 1800 twips;
									// anything else gives 3000.
									twipsToLoad = ConvertImgUnitsToTwips(alignLevel, 3);
									pictInfo.goalHeight = twipsToLoad;
									break;
								case "width":
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									twipsToLoad = ConvertImgUnitsToTwips(alignLevel, 3);
									pictInfo.goalWidth = twipsToLoad;
									break;
								case "hspace":
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									twipsToLoad = ConvertImgUnitsToTwips(alignLevel, 3);
									break;
								case "vspace":
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									twipsToLoad = ConvertImgUnitsToTwips(alignLevel, 3);
									break;
							}
						}
						// A missing image is logged and nothing is inserted; the end tag still
						// clears format.fSpec.
						if(img == null)
						{
							_errors.Add("img == null");
							break;
						}
						if(pictInfo.goalWidth == -1)
						{
							// Unset sizes use the image's pixel size times 20: a 100 by 50 image
							// becomes 2000 by 1000 twips.
							pictInfo.goalWidth = img.Width * POINT_TO_TWIPS;
						}
						if(pictInfo.goalHeight == -1)
						{
							pictInfo.goalHeight = img.Height * POINT_TO_TWIPS;
						}
						// The special flag is on while the picture goes in, with both formats
						// synced first.
						format.fSpec = 1;
						_iRichText.SyncCharFormat(format);
						_iRichText.SyncParaFormat(buf);
						_iRichText.InsertPicture(img, pictInfo);
						break;
					}
					case "sup":
					{
						// 1 is superscript and 2 subscript; both end tags reset it to 0.
						format.supersubscript = 1;
						propDirty = true;
						break;
					}
					case "sub":
					{
						format.supersubscript = 2;
						propDirty = true;
						break;
					}
					case "pre":
					{
						// The paragraph is ended, the format saved, and the pre face merged at
						// size index 2, which gives 20.
						_isPreTag = true;
						_iRichText.SyncCharFormat(format);
						EndParagraph();
						PushCharFormatState(format);
						FontInfo2 preFont = new FontInfo2();
						preFont.m_faceName = DEFAULT_PRE_TAG_FONT;
						ret = 0;
						_iRichText.ExternalMergeFont(preFont, out ret);
						format.iFontIndex = (short) ret;
						format.fontSizeH = (short) ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(DEFAULT_PRE_TAG_FONTSIZE.ToString(CultureInfo.InvariantCulture), DEFAULT_PRE_TAG_FONTSIZE, format);
						propDirty = true;
						parProp = true;
						break;
					}
					case "b":
					{
						// Each b pushes a bold entry; text re-reads the last entry.
						format.bBold = true;
						propDirty = true;
						_boldTagForHTagsList.Add(format.bBold);
						break;
					}
					case "i":
					{
						format.bItalic = true;
						propDirty = true;
						break;
					}
					// Makes this node the underline owner: its children get cr true, so their end
					// tags keep underline, and this tag's end clears it only when no ancestor set
					// it.
					case "u":
					{
						format.underlineStyle = 1;
						propDirty = true;
						pushUnderlineState = true;
						break;
					}
					// The text color and, outside pre, the character format are saved for the end
					// tag; spacing starts at 114 twips.
					case "p":
					{
						colorIndexPushed = true;
						_colorIndexStack.Push(format.textColor);
						if(!_isPreTag)
						{
							PushCharFormatState(format);
						}
						ResetParaformatAfterBefore(ref buf, -1);
						// Breaks depend on siblings. The first p of a run of p siblings ends the
						// previous paragraph only when a non-p sibling precedes it; a p with no p
						// after it ends it when preceded by anything but p or a list; a p with no
						// previous sibling ends it only outside li and outside a table. Inside li
						// the first-line indent is cleared after the break.
						if(node.NextSibling != null && node.NextSibling.Name == "p")
						{
							if(node.PreviousSibling != null && node.PreviousSibling.Name != "p")
							{
								_iRichText.SyncParaFormat(buf);
								_iRichText.SyncCharFormat(format);
								EndParagraph();
								if(_isLiTag)
								{
									buf.dxaFirst = 0;
								}
							}
						}
						else if(node.PreviousSibling != null)
						{
							if(node.PreviousSibling.Name != "p" && !HasSiblingListTag(node, false))
							{
								_iRichText.SyncParaFormat(buf);
								_iRichText.SyncCharFormat(format);
								EndParagraph();
								if(_isLiTag)
								{
									buf.dxaFirst = 0;
								}
							}
						}
						else if(!_isLiTag && _table == null)
						{
							_iRichText.SyncParaFormat(buf);
							_iRichText.SyncCharFormat(format);
							EndParagraph();
						}
						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (attribName)
							{
								case "align":
									alignLevel = attrib.Value.ToLower(CultureInfo.InvariantCulture).Trim();
									buf.Justification = (byte) GetParaAlignment(alignLevel);
									break;
								case "style":
									SetStyleAttributes(attrib, 3, buf, format, null, out propDirty, out parProp, out pushUnderlineState, "p");
									propDirty = true;
									break;
							}
						}
						// PARAGRAPH_SPACING applies only while no style has recorded a top or
						// bottom margin; inside pre both are 0.
						if(_marginTopTracker.Count < 1)
						{
							buf.dyaBefore = PARAGRAPH_SPACING;
						}
						if(_marginBottomTracker.Count < 1)
						{
							buf.dyaAfter = PARAGRAPH_SPACING;
						}
						if(_isPreTag)
						{
							buf.dyaBefore = 0;
							buf.dyaAfter = 0;
						}
						parProp = true;
						propDirty = true;
						break;
					}
					// Registers the link and stores its index in the character format; the end tag
					// sets it back to -1.
					case "a":
					{
						foreach(XmlAttribute attrib in node.Attributes)
						{
							string attribName = attrib.Name.ToLower(CultureInfo.InvariantCulture).Trim();
							switch (attribName)
							{
								case "href":
									string link = attrib.Value.Trim();

									format.hrefIndex = _iRichText.AddHyperlink(link);
									break;
							}
						}
						break;
					}
					// Title text is dropped. Bold comes from the last bold entry, so text still
					// inside b, strong or a heading stays bold even after an inner end tag cleared
					// format.bBold.
					case "#text":
					{
						if(_isTitleTag)
						{
							break;
						}
						string strText = node.InnerText.ToString();
						if(_boldTagForHTagsList .Count >= 1)
						{
							format.bBold = (bool) _boldTagForHTagsList[_boldTagForHTagsList .Count -1];
							propDirty = true;
						}
						// Text inside a list but outside li starts a new paragraph indented a
						// further 360 twips (".25in"); the #text end branch takes the 360 off
						// again.
						if(_ulLevel + _olLevel > 0 && !_isLiTag)
						{
							twipsToLoad = (int) ConvertHtmlUnitsToTwips(".25in");
							buf.dxaLeft += twipsToLoad;
							EndParagraph();  
						}
						// Formats are synced before every insertion: both when no flag is set,
						// otherwise each flagged one, clearing its flag.
						if(!propDirty && !parProp)
						{
							_iRichText.SyncCharFormat(format);
							_iRichText.SyncParaFormat(buf);
						}
						if(propDirty)
						{
							_iRichText.SyncCharFormat(format);
							propDirty = false;
						}
						if(parProp)
						{
							_iRichText.SyncParaFormat(buf);
							parProp = false;
						}
						// Outside pre, whitespace runs collapse to one space, a leading space is
						// dropped at a paragraph start or after a space, the literal "&#160"
						// becomes a space, and an empty result inserts nothing.
						if(_isPreTag == false)
						{
							strText = ProcessInputText(strText);
							strText = ConvertWhiteSpaces(strText);
							if(strText.Length != 0)
							{
								((RichTextDocument)_iRichText).ExternalInsertString(strText);
							}
							break;
						}
						// In pre a leading CR LF is removed and the text split on CR; each later
						// line is written with zero spacing before and after.
						string newLine = Char.ToString('\r') + Char.ToString('\n');
						strText = ConvertWhiteSpaces(strText);
						if(strText.StartsWith(newLine))
						{
							strText = strText.Remove(0, 2);
						}
						string[] stSplit = strText.Split(new char[]{'\r'});
						for(int loop = 0; loop < stSplit.Length; loop++)
						{
							newLine = stSplit[loop];
							if(newLine != null)
							{
								if(loop == 0)
								{
									if(newLine.Length != 0)
									{
										((RichTextDocument)_iRichText).ExternalInsertString(newLine);
										_iRichText.SyncParaFormat(buf);
									}
								}
								else
								{
									if(newLine.Length != 0)
									{
										buf.dyaAfter = 0;
										buf.dyaBefore = 0;
										_iRichText.SyncParaFormat(buf);
										((RichTextDocument)_iRichText).ExternalInsertString(newLine);
									}
									else
									{
										buf.dyaAfter = 0;
										buf.dyaBefore = 0;
										((RichTextDocument)_iRichText).ExternalInsertString(newLine);
										_iRichText.SyncParaFormat(buf);
									}
								}
							}
						}
						break;
					}
				}
				
			}
			
			// iterate through the child nodes
			{
				// Children share the same format and paragraph objects; underline ownership passes
				// down by OR-ing this node's flag into cr.
				foreach(XmlNode childNode in node.ChildNodes)
				{
					// A br with any children is logged and stops parsing with
					// ActiveReportsException.
					if(tagLevelName.ToLower(CultureInfo.InvariantCulture).Trim() == "br")
					{
						if(node.ChildNodes.Count >= 1)
						{
							_errors.Add("<br> tag should not enclose any text. ");
							throw new ActiveReportsException("<br> tag should not enclose any text");
						}
					}
					ParseHtmlNode(childNode, format, buf, propDirty, parProp, (cr | pushUnderlineState));
				}
			}

			// pop the state
			if (colorIndexPushed)
				format.textColor = _colorIndexStack.Pop();

			// End-tag phase: the text color was restored just above; each branch undoes its tag's
			// opening effect.
			if (tagLevelName == "title")
			{
					_isTitleTag = false;
			}
			else if(tagLevelName == "b")
			{
				// Removes this tag's bold entry; bold then comes from the new last entry only when
				// more than one remain, otherwise it is false.
				bool myBold = false;
				if(_boldTagForHTagsList .Count >= 1)
				{
					_boldTagForHTagsList.RemoveAt(_boldTagForHTagsList.Count - 1);
					if(_boldTagForHTagsList .Count > 1)
					{
						myBold = (bool)_boldTagForHTagsList[_boldTagForHTagsList .Count - 1];
					}
					else
					{
						myBold = false;
					}
				}
				else
				{
					myBold = false;
				}
				format.bBold = myBold;
			}
			else if(tagLevelName == "i")
			{
				// Italic is turned off, not restored to an outer state.
				format.bItalic = false;
			}
			else if(tagLevelName == "center")
			{
				// Ends the centered paragraph and syncs left alignment for what follows.
				EndParagraph();
				buf.Justification = 0;
				_iRichText.SyncParaFormat(buf); 
			}
			else if(tagLevelName == "p")
			{
					// Underline is cleared only when this p set it and no ancestor did. After the
					// format is synced and restored, an item paragraph ends only when a following
					// sibling exists that is not a list; elsewhere the text-indent list is popped,
					// alignment reset, the paragraph ended, one tracker entry per side removed,
					// and indents and line spacing cleared.
					if(!cr && pushUnderlineState)
					{
						format.underlineStyle = 0;
					}
					
					_iRichText.SyncCharFormat(format); 
					if(_isPreTag == false)
					{
						PopCharFormatState(format); 
					}
					
					if(_isLiTag)
					{
						if(node.NextSibling != null)
						{
							if(HasSiblingListTag(node, true)==false)
							{
								EndParagraph();
								buf.dxaFirst = 0;
							}
						}
					}
					else
					{
						if(_textIndentList.Count > 0)
						{
							_textIndentList.RemoveAt(_textIndentList.Count - 1);
							if(_textIndentList.Count > 0)
							{
								buf.dxaFirst = (int) _textIndentList[_textIndentList.Count -1];
							}
							else
							{
								buf.dxaFirst = 0;
							}
						}
						buf.Justification=0 ;
						EndParagraph();
						// A tracked margin means a style supplied it, so the next paragraph starts
						// at 0; otherwise at 114.
						if(_marginTopTracker.Count >= 1)
						{
							_marginTopTracker.RemoveAt(_marginTopTracker.Count - 1);
							buf.dyaBefore=0;
						}
						else
						{
							buf.dyaBefore=PARAGRAPH_SPACING;
						}
						if(_marginBottomTracker.Count >= 1)
						{
							_marginBottomTracker.RemoveAt(_marginBottomTracker.Count - 1);
							buf.dyaAfter=0;
						}
						else
						{
							buf.dyaAfter=PARAGRAPH_SPACING ;
						}
						buf.lineSpacing.SetAtLeast(0);
						buf.dxaLeft=0;
						buf.dxaRight=0;
						if(_isPreTag)
						{
							buf.dyaAfter = 0; 
							buf.dyaBefore = 0;
						}
						// Outside tables both spacings end at 0, whatever the trackers held.
						if(_table == null)
						{
							buf.dyaAfter = 0; 
							buf.dyaBefore = 0;
						}
						_iRichText.SyncParaFormat(buf);
					}
			}
			else if(tagLevelName == "br")
			{
				// The paragraph is closed with no space after and the next starts with no space
				// before; the saved after-spacing is put back for later paragraphs.
				int dyaAfter = buf.dyaAfter; // the 2 lines j added to reper
				buf.dyaAfter = 0;    // the html formatting for <br><br>
				_iRichText.SyncParaFormat(buf);
				EndParagraph();
				buf.dyaBefore = 0;
				buf.dyaAfter = dyaAfter;
			}
			else if(tagLevelName == "u")
			{
				// Only the underline owner clears it, and only when no ancestor also set it.
				if(!cr && pushUnderlineState)
				{
					format.underlineStyle = 0;
				}
			}
			else if(tagLevelName == "hr")
			{
				// The hr end tag clears underline.
				format.underlineStyle = 0;
			}
			else if(tagLevelName == "h1" || tagLevelName == "h2" || tagLevelName == "h3" || 
				tagLevelName == "h4" || tagLevelName == "h5" || tagLevelName == "h6" ||
				tagLevelName == "h7")
			{
				// Removed the heading tag signifiers and leftovers from the current state.
				if(_boldTagForHTagsList.Count >= 1)
				{
					// Removes this heading's bold entry and takes bold from the new last entry
					// only when more than one remain.
					bool tempBold = false;
					_boldTagForHTagsList.RemoveAt(_boldTagForHTagsList.Count - 1);
					if(_boldTagForHTagsList .Count > 1)
					{
						tempBold = (bool)_boldTagForHTagsList[_boldTagForHTagsList .Count - 1];
					}
					format.bBold = tempBold;
				}
				else
				{
					format.bBold = false;
				}
				// Restores and syncs the format saved at the heading start; the paragraph ends
				// unless the next sibling is another heading, whose own start ends it instead.
				PopCharFormatState(format);
				_iRichText.SyncCharFormat(format);
				if(node.NextSibling != null)
				{
					string next= node.NextSibling.Name.Trim();
					switch (next)
					{
						case "h1":
							break;
						case "h2":
							break;
						case "h3":
							break;
						case "h4":
							break;
						case "h5":
							break;
						case "h6":
							break;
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
			else if (tagLevelName == "font")
			{
				// Restores the face, size and color saved at the font start; the indent recorded
				// for a style is removed only while more than one entry remain.
				if(!cr && pushUnderlineState)
				{
					format.underlineStyle = 0;
				}
				// remove the text indentation parameter that was put to give a margin
				 PopCharFormatState(format);  
				if(_textIndentListInFontTag.Count > 1)
				{
					_textIndentListInFontTag.RemoveAt(_textIndentListInFontTag.Count -1);
				}
			}
			else if (tagLevelName == "big")
			{
				// Restores the size saved before the step up.
				PopCharFormatState(format);   
			}
			else if(tagLevelName == "small")
			{
				// Always back to the base size, 24.
				format.fontSizeH = (short) ConvertHTagsFontSizeToRtfFontSizeInPoints(BASE_FONT_SIZE);
			}
			else if(tagLevelName == "body")
			{
			}
			else if(tagLevelName == "img")
			{
				// Leaves special mode and puts a non-left alignment from the img align attribute
				// back to left.
				format.fSpec = 0;

				// reset the alignment for the next text
				if(buf.Justification != 0)
				{
					// Left alignment.
					buf.Justification = (byte) GetParaAlignment("left");
					_iRichText.SyncParaFormat(buf); 
				}
			}
			else if(tagLevelName == "strong")
			{
				// Same bold bookkeeping as b.
				if(_boldTagForHTagsList .Count >= 1)
				{
					bool tempBold = false;
					_boldTagForHTagsList.RemoveAt(_boldTagForHTagsList.Count - 1);
					if(_boldTagForHTagsList .Count > 1)
					{
						tempBold = (bool)_boldTagForHTagsList[_boldTagForHTagsList .Count - 1];
					}
					format.bBold = tempBold;
				}
				else
				{
					format.bBold = false;
				}
			}
			else if(tagLevelName == "span")
			{
				// Underline is cleared only by its owner; the format saved at the span start is
				// restored.
				if(!cr && pushUnderlineState)
				{
					format.underlineStyle =0;
				}
				PopCharFormatState(format);   
			}
			else if(tagLevelName == "em")
			{
				format.bItalic = false;
			}
			else if(tagLevelName == "sub")
			{
				format.supersubscript = 0;
			}
			else if(tagLevelName == "sup")
			{
				format.supersubscript =0;
			}
			else if(tagLevelName == "pre")
			{
				// Ends the pre paragraph, gives the following paragraph 114 twips before and
				// after, and restores the format saved at the pre start.
				_isPreTag = false;
				// new line end
				EndParagraph();
				buf.dyaAfter = PARAGRAPH_SPACING;
				buf.dyaBefore = PARAGRAPH_SPACING;
				_iRichText.SyncParaFormat(buf);
				PopCharFormatState(format);
				_iRichText.SyncCharFormat(format);
			}
			else if(tagLevelName == "strike")
			{
				format.bStrike = false;
			}
			else if(tagLevelName == "li")
			{
				// When text follows the item directly, a carriage return is inserted and the item
				// flag stays on, so that text counts as item content without the extra list
				// indent.
				_isLiTag = false;
				if(node.NextSibling != null)
				{
					if(node.NextSibling.Name == "#text")
					{
						_iRichText.ExternalInsertChar('\r');
						_isLiTag = true;
					}
				}
			}
			else if(tagLevelName == "ul")
			{
				// Inside an outer list the indent is recomputed for the remaining depth; when the
				// last list closes, spacing returns to 114, the paragraph ends, indents go to 0,
				// and the tab counter resets.
				_ulLevel--;
				if(_ulLevel + _olLevel > 0)
				{
					ApplyListParaBounds(buf);
				}
				if(_ulLevel + _olLevel <= 0)
				{
					ResetParaformatAfterBefore(ref buf, -1);
					EndParagraph();
					ResetListParaBounds(buf);
					_iRichText.SyncParaFormat(buf); 
					_tabStopCounter = 0;
				}
			}
			else if(tagLevelName == "ol")
			{
				// Pops this list's entries, one per item, and sets the counter to 1 so the
				// enclosing list increments from its number; depth is then handled as for ul,
				// without syncing the paragraph format.
				for(int cnt = 0; cnt < _olNumericCounter; cnt++)
				{
					if(_olStack.Count >= 1)
					{
						_olStack.Pop(); 
					}
				}
				_olNumericCounter = 1;
				_olLevel--;
				if(_ulLevel + _olLevel > 0)
				{
					ApplyListParaBounds(buf);
				}
				if(_ulLevel + _olLevel <= 0)
				{
					ResetParaformatAfterBefore(ref buf, -1);
					ResetListParaBounds(buf);
					EndParagraph();
					_tabStopCounter = 0;
				}
			}
			else if(tagLevelName == "table")
			{
				// A nested table only pops its saved coordinates; the outer table ends on the
				// builder and restores the format saved at its start.
				if(!cr && pushUnderlineState)
				{
					format.underlineStyle = 0;
				}
				if(_cellStack.Count > 0)
				{
					_cellStack.Pop();
				}
				else
				{
					_iRichText.ExternalTableEnd();
				}
				{
					if(_tableCounter <= 0)
					{
						PopCharFormatState(format);   
						_iRichText.SyncCharFormat(format);
					}
				}
				_tableCounter--;
			}
			else if(tagLevelName == "tr")
			{
				// Outside nested tables the row is closed on the builder; the row alignment
				// defaults are reset in every case.
				if(_cellStack.Count <= 0)
				{
					_rowCounter--;
					_iRichText.ExternalTableRowEnd();
					_row = new ReportTableRow();
				}
				_trAlign = CellAlignmentTypes.Near;
				_trjc = 0;
				_rtVAlign = CellAlignmentTypes.Center;
			}
			else if(tagLevelName == "td" || tagLevelName == "th")
			{
				// Outside nested tables the cell is closed and _cell cleared, and the format saved
				// at the cell start is restored.
				if(!cr && pushUnderlineState)
				{
					format.underlineStyle = 0;
				}
				if(_cellStack.Count <= 0)
				{
					_cellCounter--;
					

					_iRichText.ExternalTableCellEnd();
					_cell = null;
				}
				if(_tableCounter <= 0)
				{
					PopCharFormatState(format);   
					_iRichText.SyncCharFormat(format);
				}
			}
			else if(tagLevelName == "#text")
			{
				// Removes the 360-twip list-text indent added at the start, and clears the item
				// flag that an li end tag left on for this text.
				if(_isTitleTag)
				{
					return;
				}
				if(_ulLevel + _olLevel > 0 && !_isLiTag)
				{
					// remove the parameter that was added for left margin
					twipsToLoad = (int) ConvertHtmlUnitsToTwips(".25in", 3f);
					buf.dxaLeft -= twipsToLoad;
				}
				if(node.PreviousSibling != null && node.PreviousSibling.Name == "li" && _isLiTag)
				{
					_isLiTag = false;
				}
			}
			else if(tagLevelName == "a")
			{
				// Text after the link is no longer linked.
				format.hrefIndex = -1;
			}
		}

		/// <summary>
		/// Pushes a copy, so later edits to format leave the saved state intact.
		/// </summary>
		internal void PushCharFormatState(CharacterProperties format)
		{
			CharacterProperties clone = new CharacterProperties();
			format.CopyTo(clone);
			_charFormatStack.Push(clone);
		}

		/// <summary>
		/// Copies the saved state into the caller's instance instead of replacing it, so every
		/// holder of that object sees the restored values; an empty stack makes Pop throw
		/// InvalidOperationException.
		/// </summary>
		internal void PopCharFormatState(CharacterProperties format)
		{
			_charFormatStack.Pop().CopyTo(format);
		}

		/// <summary>
		/// Returns the live stack, not a copy.
		/// </summary>
		internal Stack<CharacterProperties> GetCharFormatStack()
		{
			return _charFormatStack;
		}

		/// <summary>
		/// Clears list indentation once the last list closes.
		/// </summary>
		private void ResetListParaBounds(ParagraphProperties paraFormat)
		{
			paraFormat.dxaLeft = 0;
			paraFormat.dxaFirst = 0;
		}

		/// <summary>
		/// True when the chosen sibling is a ul or ol, compared case-insensitively.
		/// </summary>
		private bool HasSiblingListTag(XmlNode node, bool nextSibling)
		{
			XmlNode siblingNode;
			if(nextSibling)
			{
				siblingNode = node.NextSibling;
			}
			else
			{
				siblingNode = node.PreviousSibling;
			}

			if(siblingNode == null)
			{
				return false;
			}
			string tagLevelName = siblingNode.Name.ToLower(CultureInfo.InvariantCulture).Trim();
			switch (tagLevelName)
			{
				case "ul":
					return true;
				case "ol":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Parses an inline style such as "color: red; margin-top: 6pt" into character and
		/// paragraph changes plus table values. Declarations are split on ';' then ':',
		/// lower-cased, and skipped when name or value is empty; only the text between the first
		/// and second colon is kept as the value. The out flags start false and report what
		/// changed. Border, padding, width and height collect in locals and are copied to the cell
		/// for "td" or to the table for "table"; other tags get only character and paragraph
		/// effects.
		/// </summary>
		private void SetStyleAttributes(XmlAttribute attrib, int defaultImageLength, ParagraphProperties buf, CharacterProperties format, FontInfo2 fontObject, out bool propDirty, out bool parProp, out bool underline, string tagLevelName)
		{

		    propDirty = false;
		    parProp = false;
		    underline = false;
			if(attrib.Value == null)
			{
				return;
			}
			if(attrib.Value.Length == 0)
			{
				return;
			}
		    // Per-side border widths and colors; a width of 0 or Color.Empty means the side was
		    // not given.
		    Margins2 border = new Margins2();
			// Default values
			Border cellBorder = new Border();
			cellBorder.TopColor=Color.Empty;
			cellBorder.RightColor=Color.Empty;
			cellBorder.BottomColor=Color.Empty;
			cellBorder.LeftColor=Color.Empty;
			
			BorderLineStyle bordlinestyle= BorderLineStyle.None;

			Padding tmpPadding = new Padding();
			Spacing tmpSpacing = new Spacing();
			// Padding and spacing default to 0.002 inch; -1 marks width and height as not given.
			tmpPadding.Value = 0.002f;
			tmpSpacing.Value = 0.002f;
			float tWidth = -1;
			float tHeight =-1f;

			char charSeparator = ';';
			char paramSeparator = ':';
			string[] attribValue = attrib.Value.Split(charSeparator);
			int attrCnt = attribValue.Length;
			for(int cnt = 0; cnt < attrCnt; cnt++)
			{
				string[] paramValue = attribValue[cnt].Split(paramSeparator);
				if(paramValue != null && paramValue.Length <= 1)
				{
					continue;
				}
				string styleParameter = paramValue[0].ToLower(CultureInfo.InvariantCulture).Trim();
				if(styleParameter == null || styleParameter.Length == 0)
				{
					continue;
				}
				string stylevalue = paramValue[1].ToLower(CultureInfo.InvariantCulture).Trim();
				if(stylevalue == null || stylevalue.Length == 0)
				{
					continue;
				}
				CssEnum cssAttr = GetStyleAtrribute(styleParameter);
				switch (cssAttr)
				{
					case CssEnum.TextAlign:
						buf.Justification = (byte) GetParaAlignment(stylevalue);
						parProp = true;
                        break;
					case CssEnum.LineHeight:
						// The line height is also split into equal space before and after,
						// recorded in both trackers: "18pt" is 360 twips, 180 before and 180
						// after.
						int tempTwipsHeight = GetLineHeightInTwips(stylevalue, defaultImageLength, format); 
						buf.lineSpacing.dyaLine = tempTwipsHeight;
						buf.dyaBefore = tempTwipsHeight / 2;
						_marginTopTracker.Add(buf.dyaBefore);
						buf.dyaAfter = tempTwipsHeight / 2;
						_marginBottomTracker.Add(buf.dyaAfter);
						parProp = true;
						break;
					case CssEnum.TextIndent:
						// Ignored while a font style has recorded an indent; otherwise becomes the
						// first-line indent and is pushed for p's end tag to undo.
						int leftMargin = (int) ConvertHtmlUnitsToTwips(stylevalue);
						if(_textIndentListInFontTag.Count >= 1)
							break;
						buf.dxaFirst = leftMargin;
						_textIndentList.Add(buf.dxaFirst);
						parProp = true;
						break;
					case CssEnum.FontFamily:
						// style attribute "font-family" can contain multiple values
						// Currently using only the first font name
						int index = stylevalue.IndexOf(',');
						// Only the first family of a list is used, with surrounding single quotes
						// removed; the value is already lower-cased, so "'My Font', serif" becomes
						// "my font".
						string fontName = null;
						{
							if(index == -1)
							{
								fontName = stylevalue;
							}
							else
							{
								fontName = stylevalue.Substring(0, index);
							}
						}
						fontName = RemoveSingleQuotes(fontName);
						if(fontName.Length == 0)
						{
							break;
						}
						// fontObject may be the font tag's own FontInfo2, which then carries the
						// new name.
						if(fontObject == null)
						{
							fontObject = new FontInfo2();
						}
						fontObject.m_faceName = fontName;
						int textIndex= 0;
						if(_fontNameToIndexMap.Contains(fontObject.m_faceName))
						{
							// Tells the decoder to use the font from the table whose index is the value of font.
							textIndex = (int) _fontNameToIndexMap[fontObject.m_faceName];
							format.iFontIndex = (short) textIndex;
							propDirty = true;
							break;
						}
						textIndex = 0;
						_iRichText.ExternalMergeFont(fontObject, out textIndex);
						_fontNameToIndexMap[fontObject.m_faceName] = textIndex;
						format.iFontIndex = (short) textIndex;
						propDirty = true;
						break;
					case CssEnum.FontSize:
						// Percentages use the current size times 10 as base, and the twips result
						// is multiplied by 0.75 and divided by 7.5, that is divided by 10: "12pt"
						// is 240 twips and size 24, "16px" also 24, and "150%" of size 24 gives
						// 36.
						float twipTemp = ConvertHtmlUnitsToTwips(stylevalue, (float) (format.fontSizeH * 10));
						twipTemp *= 0.75f;
						twipTemp /= 7.5f; // need to divide further by 7.5to set a font size similar to IE.Else it is more than IE.
						format.fontSizeH = (short) twipTemp;
						propDirty = true;
						break;
					case CssEnum.FontStyle:
						switch (stylevalue)
						{
							case "italic":
								format.bItalic = true;
								propDirty = true;
								break;
							case "normal":
								format.bItalic = false;
								propDirty = true;
								break;
						}
						break;
					case CssEnum.MarginTop:
					case CssEnum.MarginBottom:
					case CssEnum.MarginLeft:
					case CssEnum.MarginRight:
					case CssEnum.Margin:
						// Margins go to the paragraph, except margin-left inside a table, which
						// shifts the table.
						HandleMargins(cssAttr, stylevalue, ref buf, ref parProp);
						break;
					case CssEnum.WordSpacing:
						break;
					case CssEnum.LetterSpacing:
						break;
					case CssEnum.VerticalAlign:
						break;
					case CssEnum.PaddingTop:
					case CssEnum.PaddingRight:
					case CssEnum.PaddingBottom:
					case CssEnum.PaddingLeft:
					case CssEnum.Padding:
						// Marks the open cell as having its own padding; the values collect in
						// tmpPadding.
						if(_table != null)
						{
							if(_cell != null)
							{
								_cell.HasOwnPadding = true;
							}
						}
						HandlePadding(cssAttr, stylevalue, ref tmpPadding);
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
						// Tells the open cell not to take the table's border; the values collect
						// in cellBorder and border.
						if(_cell != null)
						{
							_cell.ShouldUpdateBorder = false;
						}
						HandleBorder(cssAttr, stylevalue, cellBorder, border, ref bordlinestyle);
						break;
					case CssEnum.BorderSpacing:
						HandleSpacing(cssAttr, stylevalue, ref tmpSpacing);
						break;
					case CssEnum.Width:
						// Inches; percentages use _width.
						tWidth = ConvertHtmlUnitsToTwips(stylevalue);
						tWidth/=TWIPS_PER_INCH;
						break;
					case CssEnum.Height:
						tHeight = ConvertHtmlUnitsToTwips(stylevalue);
						// A percentage height becomes 0; other values become inches.
						if( stylevalue != null && stylevalue.TrimEnd().EndsWith("%"))
							tHeight=0;
						else
							tHeight/=TWIPS_PER_INCH;
						break;
					// Applied only while a table is open; only "fixed" and "auto" are recognized.
					case CssEnum.TableLayout:
						if(_table == null)
							break;
						switch (stylevalue)
						{
							case "fixed":
								_table.TableLayout = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.TableLayoutType.FixedLayout;
								break;
							case "auto":
								_table.TableLayout = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.TableLayoutType.AutoLayout;
								break;
						}
						break;
					case CssEnum.Color:
						HandleMiscellaneous(cssAttr, stylevalue, ref format, ref propDirty, ref buf, ref parProp);
						break;
					// Only "underline" is recognized; it reports through the out flag so the tag's
					// end can clear it.
					case CssEnum.TextDecoration:
						if(stylevalue == "underline")
						{
							format.underlineStyle = 1;
							underline = true;
							propDirty = true;
						}
						break;
				}
			}
			if("td" == tagLevelName)
			{
				// Only sides with a positive width, a color other than Empty or a style other than
				// None replace the cell's values; padding is copied in every case, so a side no
				// style set becomes 0.002 inch.
				if(_table != null && _cell != null)
				{
					_cell.Attributes.Width.Value= tWidth;
					_cell.Attributes.Width.Type=GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
					// sets the individual side border light/dark color
					if(border.Top > 0)
						_cell.BorderWidth.Top = border.Top;
					if(border.Left > 0)
						_cell.BorderWidth.Left = border.Left;
					if(border.Bottom > 0)
						_cell.BorderWidth.Bottom = border.Bottom;
					if(border.Right > 0)
						_cell.BorderWidth.Right = border.Right;
					if(cellBorder.TopColor != Color.Empty)
						_cell.Attributes.Border.TopColor = cellBorder.TopColor;
					if(cellBorder.RightColor != Color.Empty)
						_cell.Attributes.Border.RightColor = cellBorder.RightColor;
					if(cellBorder.BottomColor != Color.Empty)
						_cell.Attributes.Border.BottomColor = cellBorder.BottomColor;
					if(cellBorder.LeftColor != Color.Empty)
						_cell.Attributes.Border.LeftColor = cellBorder.LeftColor;
					if(cellBorder.TopStyle != BorderLineStyle.None)
						_cell.Attributes.Border.TopStyle = cellBorder.TopStyle;
					if(cellBorder.LeftStyle != BorderLineStyle.None)
						_cell.Attributes.Border.LeftStyle = cellBorder.LeftStyle;
					if(cellBorder.BottomStyle != BorderLineStyle.None)
						_cell.Attributes.Border.BottomStyle = cellBorder.BottomStyle;
					if(cellBorder.RightStyle != BorderLineStyle.None)
						_cell.Attributes.Border.RightStyle = cellBorder.RightStyle;
					_cell.Attributes.Padding.Top.Value = tmpPadding.Top.Value;
					_cell.Attributes.Padding.Right.Value = tmpPadding.Right.Value;
					_cell.Attributes.Padding.Bottom.Value = tmpPadding.Bottom.Value;
					_cell.Attributes.Padding.Left.Value = tmpPadding.Left.Value;
				}
			}
			else if("table" == tagLevelName)
			{
				// Only for the outer table itself, not while a cell is open; a style width also
				// sets the real width to the whole decode width.
				if(_table != null && _cell == null)
				{
					if(tWidth != -1)
					{
						_table.Attributes.Width.Value= tWidth;
						_table.Attributes.Width.Type=GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
						_table.RealWidth.Value=(float)_width;
						_table.RealWidth.Type=GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
					}
					if(tHeight != -1)
					{
						_table.Attributes.Height.Value=tHeight;
						_table.Attributes.Height.Type=GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType.Inches;
					}

					// sets the individual side border light/dark color
					if(border.Top > 0)
						_table.BorderWidth.Top = border.Top;
					if(border.Left > 0)
						_table.BorderWidth.Left = border.Left;
					if(border.Bottom > 0)
						_table.BorderWidth.Bottom = border.Bottom;
					if(border.Right > 0)
						_table.BorderWidth.Right = border.Right;
					if(cellBorder.TopColor != Color.Empty)
						_table.Border.TopColor = cellBorder.TopColor;
					if(cellBorder.RightColor != Color.Empty)
						_table.Border.RightColor= cellBorder.RightColor;
					if(cellBorder.BottomColor != Color.Empty)
						_table.Border.BottomColor = cellBorder.BottomColor;
					if(cellBorder.LeftColor != Color.Empty)
						_table.Border.LeftColor = cellBorder.LeftColor;
					if(cellBorder.TopStyle != BorderLineStyle.None)
						_table.Border.TopStyle = cellBorder.TopStyle;
					if(cellBorder.LeftStyle != BorderLineStyle.None)
						_table.Border.LeftStyle = cellBorder.LeftStyle;
					if(cellBorder.BottomStyle != BorderLineStyle.None)
						_table.Border.BottomStyle = cellBorder.BottomStyle;
					if(cellBorder.RightStyle != BorderLineStyle.None)
						_table.Border.RightStyle = cellBorder.RightStyle;
					// When cellpadding or cellspacing came before this style on the same tag,
					// their values replace the style values.
					if(_hasPaddingChanged)
					{
						tmpPadding.Value = _table.Attributes.CellPadding.Value;
					}
					_table.Attributes.CellPadding.Top.Value = tmpPadding.Top.Value;
					_table.Attributes.CellPadding.Right.Value = tmpPadding.Right.Value;
					_table.Attributes.CellPadding.Bottom.Value = tmpPadding.Bottom.Value;
					_table.Attributes.CellPadding.Left.Value = tmpPadding.Left.Value;
					if(_hasSpacingChanged)
					{
						tmpSpacing.Value = _table.Attributes.CellSpacing.Value;
					}
					_table.Attributes.CellSpacing.Top.Value = tmpSpacing.Top.Value;
					_table.Attributes.CellSpacing.Right.Value = tmpSpacing.Right.Value;
					_table.Attributes.CellSpacing.Bottom.Value = tmpSpacing.Bottom.Value;
					_table.Attributes.CellSpacing.Left.Value = tmpSpacing.Left.Value;
				}
			}
		}

		/// <summary>
		/// The indent grows 720 twips per open list plus 359: one level gives 1079 left and -359
		/// first line, two levels 1799 and -359, so the marker sits 359 twips left of the text.
		/// </summary>
		private void ApplyListParaBounds(ParagraphProperties buf)
		{
			int emuxLength = (int) ConvertHtmlUnitsToTwips(DEFAULT_TAB_STOP.ToString(CultureInfo.InvariantCulture) + "in");
			buf.dxaLeft = (_ulLevel + _olLevel) * emuxLength + ListBulletMargin;
			buf.dxaFirst = ListBulletMargin * -1;
		}

		/// <summary>
		/// Clearing _lastParaString makes ProcessInputText drop a leading space at the start of the
		/// new paragraph.
		/// </summary>
		private void EndParagraph()
		{
			_iRichText.ExternalEndParagraph();
			_lastParaString = null;
		}

		/// <summary>
		/// Routes one border property: width keywords and lengths go to borderInfo in inches,
		/// colors to cellBorder, and the border shorthands to SetBorderProperties. Multi-value
		/// forms are positional: the first value sets all four sides, the second right and left,
		/// the third bottom, the fourth left.
		/// </summary>
		private void HandleBorder(CssEnum style, string param, Border cellBorder, Margins2 borderInfo, ref BorderLineStyle bordLineStyle)
		{
			float width = GetBorderWidthUnits(param, ref bordLineStyle);
			StringCollection stringParameters = null;
			switch (style)
			{
				case CssEnum.BorderWidth:
					stringParameters = GetValuesFromParameter(param);
					for(int pos = 0; pos < stringParameters.Count; pos++)
					{
						// Example "1px 3px": 15 twips, 0.0104 inch, on every side, then 45 twips,
						// 0.03125 inch, on right and left.
						width = GetBorderWidthUnits(stringParameters[pos], ref bordLineStyle);
						switch (pos + 1)
						{
							case 4:
								if(width == -1)
								{
									cellBorder.LeftStyle = bordLineStyle;
								}
								else
								{
									borderInfo.Left = width;
								}
								break;
							case 3:
								if(width == -1)
								{
									cellBorder.BottomStyle = bordLineStyle;
								}
								else
								{
									borderInfo.Bottom = width;
								}
								break;
							case 2:
								if(width == -1)
								{
									cellBorder.RightStyle = bordLineStyle;
									cellBorder.LeftStyle = bordLineStyle;
								}
								else
								{
									borderInfo.Right = width;
									borderInfo.Left = width;
								}
								break;
							case 1:
								if(width == -1)
								{
									cellBorder.TopStyle = bordLineStyle;
									cellBorder.RightStyle = bordLineStyle;
									cellBorder.BottomStyle = bordLineStyle;
									cellBorder.LeftStyle = bordLineStyle;
								}
								else
								{
									borderInfo.Top = width;
									borderInfo.Right = width;
									borderInfo.Bottom = width;
									borderInfo.Left = width;
								}
								break;
						}
					}
					break;
				case CssEnum.BorderTopWidth:
					if(width == -1)
					{
						cellBorder.TopStyle = bordLineStyle;
					}
					else
					{
						borderInfo.Top = width;
					}
					break;
				case CssEnum.BorderRightWidth:
					width = GetBorderWidthUnits(param, ref bordLineStyle);
					if(width == -1)
					{
						cellBorder.RightStyle = bordLineStyle;
					}
					else
					{
						borderInfo.Right = width;
					}
					break;
				case CssEnum.BorderBottomWidth:
					if(width == -1)
					{
						cellBorder.BottomStyle = bordLineStyle;
					}
					else
					{
						borderInfo.Bottom = width;
					}
					break;
				case CssEnum.BorderLeftWidth:
					if(width == -1)
					{
						cellBorder.LeftStyle = bordLineStyle;
					}
					else
					{
						borderInfo.Left = width;
					}
					break;
				case CssEnum.BorderColor:
					// Example "red blue": every side red, then right and left blue.
					stringParameters = GetValuesFromParameter(param);
					int now = 0;
					while(now < stringParameters.Count)
					{
						Color colorUsing = GetColorValues(stringParameters[now]);
						switch (now + 1)
						{
							case 4:
								cellBorder.LeftColor = colorUsing;
								break;
							case 3:
								cellBorder.BottomColor = colorUsing;
								break;
							case 2:
								cellBorder.RightColor = colorUsing;
								cellBorder.LeftColor = colorUsing;
								break;
							case 1:
								cellBorder.TopColor = colorUsing;
								cellBorder.RightColor = colorUsing;
								cellBorder.BottomColor = colorUsing;
								cellBorder.LeftColor = colorUsing;
								break;
						}
						now++;
					}
					break;
				case CssEnum.BorderStyle:
					GetBorderLineStyle(-1, param, ref bordLineStyle);
					break;			
				case CssEnum.BorderTop:
				case CssEnum.BorderRight:
				case CssEnum.BorderBottom:
				case CssEnum.BorderLeft:
				case CssEnum.Border:
					SetBorderProperties(style, param, cellBorder, borderInfo, ref bordLineStyle);
					break;
			}
		}

		/// <summary>
		/// Converts one margin value to twips and stores it on the paragraph and in the tracker for
		/// that side.
		/// </summary>
		private void HandleMargins(CssEnum style, string param, ref ParagraphProperties buf, ref bool parProp)
		{
			int twipsToLoad = (int) ConvertHtmlUnitsToTwips(param);
			switch (style)
			{
				case CssEnum.MarginTop:
					buf.dyaBefore = twipsToLoad;
					_marginTopTracker.Add(buf.dyaBefore);
					parProp = true;
					break;
				case CssEnum.MarginBottom:
					buf.dyaAfter = twipsToLoad;
					_marginBottomTracker.Add(buf.dyaAfter);
					parProp = true;
					break;
				case CssEnum.MarginLeft:
					// With a table open (counter 0 or more) margin-left moves the table right:
					// "0.5in" adds 0.5 to its X location.
					if(_tableCounter >= 0)
					{
						if(_table != null)
						{
							_table.Location = new PointF(
								_table.Location.X + twipsToLoad / TWIPS_PER_INCH,		// H-position
								_table.Location.Y);
						}
					}
					else
					{
						buf.dxaLeft = twipsToLoad;
						_marginLeftTracker.Add(buf.dxaLeft);
						parProp = true;
					}
					break;
				case CssEnum.MarginRight:
					buf.dxaRight = twipsToLoad;
					_marginRightTracker.Add(buf.dxaRight);
					parProp = true;
					break;
				case CssEnum.Margin:
				{
					// Positional: "6pt 12pt" sets every side to 120 twips, then right and left to
					// 240.
					StringCollection parameters = GetValuesFromParameter(param);
					for(int paramCnt = 0; paramCnt < parameters.Count; paramCnt++)
					{
						twipsToLoad = (int) ConvertHtmlUnitsToTwips(parameters[paramCnt]);
						switch (paramCnt + 1)
						{
							case 4:
								buf.dxaLeft = twipsToLoad;
								_marginLeftTracker.Add(buf.dxaLeft);
								break;
							case 3:
								buf.dyaAfter = twipsToLoad;
								_marginBottomTracker.Add(buf.dyaAfter);
								break;
							case 2:
								buf.dxaRight = twipsToLoad;
								_marginRightTracker.Add(buf.dxaRight);
								buf.dxaLeft = twipsToLoad;
								_marginLeftTracker.Add(buf.dxaLeft);
								break;
							case 1:
								buf.dyaBefore = twipsToLoad;
								_marginTopTracker.Add(buf.dyaBefore);
								buf.dxaRight = twipsToLoad;
								_marginRightTracker.Add(buf.dxaRight);
								buf.dyaAfter = twipsToLoad;
								_marginBottomTracker.Add(buf.dyaAfter); 
								buf.dxaLeft = twipsToLoad;
								_marginLeftTracker.Add(buf.dxaLeft);
								break;
						}
					}
					break;
				}
			}

		}

		/// <summary>
		/// Each value is converted to twips and stored in inches, e.g. "3px" as 45/1440, 0.03125;
		/// the shorthand follows the same positional rule as margins.
		/// </summary>
		private void HandlePadding(CssEnum style, string param, ref Padding tmpPadding)
		{
			float twipsToLoad = ConvertHtmlUnitsToTwips(param);
			switch (style)
			{
				case CssEnum.PaddingTop:
					tmpPadding.Top.Value = twipsToLoad/TWIPS_PER_INCH;
					break;
				case CssEnum.PaddingRight:
					tmpPadding.Right.Value = twipsToLoad/TWIPS_PER_INCH;
					break;
				case CssEnum.PaddingBottom:
					tmpPadding.Bottom.Value = twipsToLoad/TWIPS_PER_INCH;
					break;
				case CssEnum.PaddingLeft:
					tmpPadding.Left.Value = twipsToLoad/TWIPS_PER_INCH;
					break;
				case CssEnum.Padding:
				{
					StringCollection parameters;
					parameters = GetValuesFromParameter(param);
					int paramCnt = 0;
					while(paramCnt < parameters.Count)
					{
						twipsToLoad = ConvertHtmlUnitsToTwips(parameters[paramCnt]);
						switch (paramCnt + 1)
						{
							case 4:
								tmpPadding.Left.Value = twipsToLoad/TWIPS_PER_INCH;
								break;
							case 3:
								tmpPadding.Bottom.Value = twipsToLoad/TWIPS_PER_INCH;
								break;
							case 2:
								tmpPadding.Right.Value = twipsToLoad/TWIPS_PER_INCH;
								tmpPadding.Left.Value = twipsToLoad/TWIPS_PER_INCH;
								break;
							case 1:
								tmpPadding.Top.Value = twipsToLoad/TWIPS_PER_INCH;
								tmpPadding.Right.Value = twipsToLoad/TWIPS_PER_INCH;
								tmpPadding.Bottom.Value = twipsToLoad/TWIPS_PER_INCH;
								tmpPadding.Left.Value = twipsToLoad/TWIPS_PER_INCH;
								break;
						}
						paramCnt++;
					}
					break;
				}
			}
		}

		/// <summary>
		/// border-spacing takes one or two values, each halved: "4px 2px" gives 30 twips, 0.0208
		/// inch, on every side, then 15 twips on top and bottom. More than two values set the
		/// spacing's Value to 0.02 instead.
		/// </summary>
		private void HandleSpacing(CssEnum style, string stylevalue, ref Spacing tmpSpacing)
		{
			if(style == CssEnum.BorderSpacing)
			{
				StringCollection spacing = GetValuesFromParameter(stylevalue);
				if(spacing.Count > 2) // value of spacing has to be 1 or 2
				{
					tmpSpacing.Value =0.02f;
					return;
				}
				int vPos = 0;
				while(vPos < spacing.Count)
				{
					var vSpacing = ConvertHtmlUnitsToTwips(spacing[vPos]) / 2;
					switch (vPos + 1)
					{
						case 2:
							tmpSpacing.Top.Value =vSpacing/TWIPS_PER_INCH;
							tmpSpacing.Bottom.Value = vSpacing/TWIPS_PER_INCH;
							break;
						case 1:
							tmpSpacing.Left.Value = vSpacing/TWIPS_PER_INCH;
							tmpSpacing.Top.Value = vSpacing/TWIPS_PER_INCH;
							tmpSpacing.Right.Value = vSpacing/TWIPS_PER_INCH;
							tmpSpacing.Bottom.Value = vSpacing/TWIPS_PER_INCH;
							break;
					}
					vPos++;
				}
			}
		}

		/// <summary>
		/// Only color is handled; the text color index changes only when the color parsed, but
		/// propDirty is set either way.
		/// </summary>
		private void HandleMiscellaneous(CssEnum style, string stylevalue, ref CharacterProperties format, ref bool propDirty, ref ParagraphProperties buf, ref bool parProp)
		{
			if(style == CssEnum.Color)
			{
				var clMiscellaneous = GetColorValues(stylevalue);
				if(clMiscellaneous != Color.Empty)
				{
					int temp;
					_iRichText.ExternalMergeColor(clMiscellaneous, out temp);
					format.textColor = (short) temp;
				}
				propDirty = true;
			}
		}

		/// <summary>
		/// Maps a font tag size through the HTML size table. A unit suffix is stripped and the
		/// number still read as a size index, so "2em" gives 20; a signed value is relative to
		/// iHTagSize, so "+2" with base 3 is index 5 and gives 36. Values above 7 give 72, below 1
		/// give 24. Empty input, or a number that does not parse, returns the mapping of iHTagSize,
		/// and parse failures are logged.
		/// </summary>
		private int ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(string strConvert, int iHTagSize, CharacterProperties format)
		{
			int intRet = ConvertHTagsFontSizeToRtfFontSizeInPoints(iHTagSize);
			if(string.IsNullOrEmpty(strConvert))
			{
				return intRet;
			}
			strConvert = strConvert.Trim().ToLower(CultureInfo.InvariantCulture);
			try
			{
				float val = 0f;
				if(strConvert.EndsWith("em"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("em")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("%"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("%")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("pt"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("pt")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("pc"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("pc")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("in"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("in")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("cm"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("cm")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("px"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("px")), CultureInfo.InvariantCulture);
				}
				else if(strConvert.EndsWith("mm"))
				{
					val = float.Parse(strConvert.Substring(0, strConvert.IndexOf("mm")), CultureInfo.InvariantCulture);
				}
				else
				{
					val = float.Parse(strConvert, CultureInfo.InvariantCulture);
					if(strConvert.StartsWith("+") || strConvert.StartsWith("-"))
						val += iHTagSize;
				}

				int temp = 0;
				if(val > 7)
				{
					temp = ConvertHTagsFontSizeToRtfFontSizeInPoints(7);
				}
				else
				{
					temp = ConvertHTagsFontSizeToRtfFontSizeInPoints((int) val);
				}
				return temp;
			}
			catch(FormatException fe)
			{
				_errors.Add("Error ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(): " + fe.Message.ToString());
				return intRet;
			}
			catch(ActiveReportsException temp2)
			{
				_errors.Add("Error ConvertHtmlUnitsToRtfUnitsInPointsForFontTag(): " + temp2.Message.ToString());
				return intRet;
			}
		}

		private float ConvertHtmlUnitsToTwips(string strConvert)
		{
			// Percentages are relative to _width in twips: with _width 6.5, "10%" is 936.
			return ConvertHtmlUnitsToTwips(strConvert, _width * TWIPS_PER_INCH);
		}

		/// <summary>
		/// Converts a CSS length to twips: pt and em are 20 per unit, pc 240, in 1440, cm 567, mm
		/// 56.7, px and bare numbers 15, percentages a share of fBaseLength, and the size keywords
		/// fixed values from 112.5 to 540. Null gives 1440; a number that does not parse gives 1440
		/// plus an _errors entry, which GetBorderWidthUnits uses to spot non-lengths. "2.5cm" is
		/// 1417.5.
		/// </summary>
		private float ConvertHtmlUnitsToTwips(string strConvert, float fBaseLength)
		{
			if(strConvert == null)
			{
				return TWIPS_PER_INCH;
			}
			strConvert = strConvert.Trim().ToLower(CultureInfo.InvariantCulture);
			try
			{
				if(strConvert.EndsWith("em"))
				{
					return (20 * float.Parse(strConvert.Substring(0, strConvert.IndexOf("em")), CultureInfo.InvariantCulture));
				}
				else if(strConvert.EndsWith("%"))
				{
					float fPercent = float.Parse(strConvert.Substring(0, strConvert.IndexOf("%")), CultureInfo.InvariantCulture);
					return (fBaseLength * fPercent / 100);
				}
				else if(strConvert.EndsWith("pt"))
				{
					return (20 * float.Parse(strConvert.Substring(0, strConvert.IndexOf("pt")), CultureInfo.InvariantCulture));
				}
				else if(strConvert.EndsWith("pc"))
				{
					return (240 * float.Parse(strConvert.Substring(0, strConvert.IndexOf("pc")), CultureInfo.InvariantCulture));
				}
				else if(strConvert.EndsWith("in"))
				{
					return (TWIPS_PER_INCH * float.Parse(strConvert.Substring(0, strConvert.IndexOf("in")), CultureInfo.InvariantCulture));
				}
				else if(strConvert.EndsWith("cm"))
				{
					return (567 * float.Parse(strConvert.Substring(0, strConvert.IndexOf("cm")), CultureInfo.InvariantCulture));
				}
				else if(strConvert.EndsWith("px"))
				{
					return (15 * float.Parse(strConvert.Substring(0, strConvert.IndexOf("px")), CultureInfo.InvariantCulture));
				}
				else if(strConvert.EndsWith("mm"))
				{
					return (567 * float.Parse(strConvert.Substring(0, strConvert.IndexOf("mm")), CultureInfo.InvariantCulture) / 10);
				}
				else if(strConvert == "large")
				{
					return (270);
				}
				else if(strConvert == "larger")
				{
					return (180);
				}
				else if(strConvert == "x-large")
				{
					return (360);
				}
				else if(strConvert == "xx-large")
				{
					return (540);
				}
				else if(strConvert == "medium")
				{
					return (202.5f);
				}
				else if(strConvert == "small")
				{
					return (180);
				}
				else if(strConvert == "smaller")
				{
					return (127.5f);
				}
				else if(strConvert == "x-small")
				{
					return (150);
				}
				else if(strConvert == "xx-small")
				{
					return (112.5f);
				}
				else
				{
					float fPixel = float.Parse(strConvert, CultureInfo.InvariantCulture);
					return (fPixel * 15);
				}
			}
			catch(FormatException fe)
			{
				_errors.Add("Error ConvertHtmlUnitsToTwips(): " + fe.Message.ToString());
				return TWIPS_PER_INCH;
			}
			catch(ActiveReportsException temp)
			{
				_errors.Add("Error ConvertHtmlUnitsToTwips(): " + temp.Message.ToString());
				return TWIPS_PER_INCH;
			}
		}

		/// <summary>
		/// Only px or bare numbers are accepted: "120" or "120px" is 1800 twips; "50%" does not
		/// parse, is logged, and gives 3000.
		/// </summary>
		private int ConvertImgUnitsToTwips(string stringTobeConverted, int fBaseLength)
		{
			float val = DEFAULT_IMAGE_LENGTH;
			if(stringTobeConverted == null)
			{
				return (int) val;
			}
			stringTobeConverted = stringTobeConverted.Trim().ToLower(CultureInfo.InvariantCulture);
			try
			{
				if(stringTobeConverted.EndsWith("px"))
				{
					return (int) ((15 * float.Parse(stringTobeConverted.Substring(0, stringTobeConverted.IndexOf("px")), CultureInfo.InvariantCulture)));
				}
				else
				{
					val = float.Parse(stringTobeConverted, CultureInfo.InvariantCulture);
					return (int) (val * 15);
				}
			}
			catch(FormatException fe)
			{
				_errors.Add("Error ConvertImgUnitsToTwips(): the width and height in img tag are specified as numbers only" + fe.Message.ToString());
				return (int) DEFAULT_IMAGE_LENGTH;
			}
			catch(ActiveReportsException temp)
			{
				_errors.Add("Error ConvertImgUnitsToTwips(): the width and height in img tag are specified as numbers only" + temp.Message.ToString());
				return (int) DEFAULT_IMAGE_LENGTH;
			}
		}

		/// <summary>
		/// HTML size index to builder size: 1 gives 15, 2 gives 20, 3 gives 24, 4 gives 27, 5 gives
		/// 36, 6 gives 48, 7 gives 72, and any other index 24.
		/// </summary>
		private static int ConvertHTagsFontSizeToRtfFontSizeInPoints(int hTagfontSize)
		{
			switch (hTagfontSize)
			{
				case 1:
					return 15;
				case 2:
					return POINT_TO_TWIPS;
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
			}
			return 24;
		}

		/// <summary>
		/// Next step up the same ladder: up to 15 gives 20, up to 20 gives 24, then 27, 36, 48 and
		/// 72; sizes above 48 give 24.
		/// </summary>
		private static int GetNextFontSizeforHTags(int tempSize)
		{
			if (tempSize <= 15)
			{
				return POINT_TO_TWIPS;
			}
			else
			{
				if (tempSize <= POINT_TO_TWIPS)
				{
					return 24;
				}
				else
				{
					if (tempSize <= 24)
					{
						return 27;
					}
					else if (tempSize <= 27)
					{
						return 36;
					}
					else if (tempSize <= 36)
					{
						return 48;
					}
					else if (tempSize <= 48)
					{
						return 72;
					}
				}
			}
			return 24;
		}

		/// <summary>
		/// Line height in twips with the unit factors of ConvertHtmlUnitsToTwips, except that a
		/// percentage multiplies _width as it is, and a bare number counts as inches: "1.5" is
		/// 2160. A bare value that does not parse gives 0, while a bad number before a unit or %
		/// throws FormatException out of this method.
		/// </summary>
		private int GetLineHeightInTwips(string strTo_Convert, int defaultImageLength, CharacterProperties format)
		{
			strTo_Convert = strTo_Convert.ToLower(CultureInfo.InvariantCulture).Trim();
			if(strTo_Convert == null)
			{
				return 0;
			}
			float returnSize = 0;
			if(strTo_Convert.EndsWith("em"))
			{
				returnSize = (float)(20 * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("em")), CultureInfo.InvariantCulture));
			}
			else if(strTo_Convert.EndsWith("%"))
			{
			float fPercent = float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("%")), CultureInfo.InvariantCulture);
				return (int)((_width ) * fPercent / 100);
			}
			else if(strTo_Convert.EndsWith("pt"))
			{
				returnSize = (float) (20 * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("pt")), CultureInfo.InvariantCulture));
			}
			else if(strTo_Convert.EndsWith("pc"))
			{
				returnSize = (float) (240 * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("pc")), CultureInfo.InvariantCulture));
			}
			else if(strTo_Convert.EndsWith("in"))
			{
				returnSize = (float) (TWIPS_PER_INCH * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("in")), CultureInfo.InvariantCulture));
			}
			else if(strTo_Convert.EndsWith("cm"))
			{
				returnSize = (float) (567 * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("cm")), CultureInfo.InvariantCulture));
			}
			else if(strTo_Convert.EndsWith("px"))
			{
				returnSize = (float) (15 * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("px")), CultureInfo.InvariantCulture));
			}
			else if(strTo_Convert.EndsWith("mm"))
			{
				returnSize = (float) (567 * float.Parse(strTo_Convert.Substring(0, strTo_Convert.IndexOf("mm")), CultureInfo.InvariantCulture) / 10);
			}
			else
			{
				try
				{
					returnSize = float.Parse(strTo_Convert, CultureInfo.InvariantCulture);
					return (int) (returnSize * TWIPS_PER_INCH);
				}
				catch(FormatException)
				{
					return (int) returnSize;
				}
				catch(ActiveReportsException)
				{
					return (int) returnSize;
				}
			}
			return (int) returnSize;
		}

		/// <summary>
		/// rgb(...) goes to ParseRGBValues, other text to ColorTranslator.FromHtml, which reads hex
		/// forms and known color names. A failure adds an _errors entry and returns Color.Empty;
		/// SetBorderProperties relies on that entry to tell colors from other words.
		/// </summary>
		private Color GetColorValues(string strColor)
		{
			if(strColor.Length == 0)
			{
				return Color.Empty;
			}
			string colorToGet = strColor.Trim().ToLower(CultureInfo.InvariantCulture);
			if(colorToGet.StartsWith("rgb"))
			{
				return ParseRGBValues(colorToGet);
			}
			try
			{
				Color iconColor = System.Drawing.ColorTranslator.FromHtml(colorToGet);							 
				return iconColor;
			}
			catch(Exception)
			{
				_errors.Add("Unknown color in GetColorValues(): " + colorToGet);
			}
			return Color.Empty;
		}

		/// <summary>
		/// An absolute file URI loses its scheme prefix and has '|' turned into ':' before loading
		/// from disk; other absolute URIs are downloaded with WebRequest. A relative name
		/// (UriFormatException) or a missing file falls back to GetImageAfterException; a web error
		/// or any other failure gives null. The type is EMF whenever an image was obtained.
		/// </summary>
		private Image GetImageInfoFromImgTag(XmlAttribute attrib,out PictureHeader.PictureType type)
		{
			Image img=null;
			type = PictureHeader.PictureType.None;

			String strImageToLoad = attrib.Value.Trim();
			Uri imgUri = null; 
			try
			{
				imgUri = new Uri(strImageToLoad);
				if(imgUri.IsFile)
				{
					if (strImageToLoad.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
						strImageToLoad = strImageToLoad.Substring(8);
					else if (strImageToLoad.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
							strImageToLoad = strImageToLoad.Substring(7);
					strImageToLoad = strImageToLoad.Replace("|",":");
					img=Image.FromFile(strImageToLoad);
				}
				else
				{
						var req = WebRequest.Create(imgUri);
						var resp = req.GetResponse();
						var _stream = resp.GetResponseStream();
						img=Image.FromStream(_stream);
						_stream.Close();
						resp.Close();
				}
			}
			catch(UriFormatException)
			{
				img = GetImageAfterException(strImageToLoad);
			}
			catch(WebException)
			{
				img = null;
			}
			catch(FileNotFoundException)
			{
				img = GetImageAfterException(strImageToLoad);
			}
			catch (Exception)
			{
				img = null;
			}

			if (img != null)
			{
				type = PictureHeader.PictureType.EMF;
			}
			return img;
		}

		/// <summary>
		/// Asks ResourceLocator first, then tries the folder of _filePath: the text before its last
		/// backslash, joined with a directory separator unless the name already contains a
		/// backslash, in which case the two are joined directly. For "docs\page.htm" and "a.png"
		/// the path is "docs", a separator, then "a.png". Any failure returns null.
		/// </summary>
		private Image GetImageAfterException(string strImageToLoad)
		{
			try
			{
				if (ResourceLocator != null)
				{
					Resource resInstance = ResourceLocator.GetResource(new ResourceInfo(strImageToLoad, ResourceType.Image));
					if (resInstance.Value != null)
					{
						return Image.FromStream(resInstance.Value);
					}
				}
				string tempPath = this._filePath;
				int slashPos;
				if (tempPath != null)
				{
					slashPos = tempPath.LastIndexOf("\\");
					if (slashPos != -1)
					{
						try
						{
							tempPath = tempPath.Substring(0, slashPos);
						}
						catch (Exception)
						{
						}
					}
				}
				if (tempPath != null)
				{
					int i = strImageToLoad.IndexOf("\\");
					if (i == -1)
					{
						strImageToLoad = tempPath + Path.DirectorySeparatorChar.ToString() + strImageToLoad;
					}
					else
					{
						strImageToLoad = tempPath + strImageToLoad;
					}
				}
                return Image.FromFile(strImageToLoad);
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// 0 sets the space before and after to 0; any other value sets both to 114.
		/// </summary>
		private static void ResetParaformatAfterBefore(ref ParagraphProperties buf, int intI)
		{
			//  resetting the values for before and after
			if(intI == 0)
			{
			buf.dyaBefore = 0;
			buf.dyaAfter = 0;
			}
			else
			{
			buf.dyaBefore = PARAGRAPH_SPACING;
			buf.dyaAfter = PARAGRAPH_SPACING;
			}
		}

		/// <summary>
		/// Picks the marker character and face for an unordered item: type 0 and negatives use one
		/// charset-2 face, 1 uses the pre face with 'o', and 2 or above another charset-2 face. The
		/// index comes from the cache or from a new merge, which is then cached.
		/// </summary>
		private int GetCurrentFontIndex(int listType, out char bulletType)
		{
			int ret;
			FontInfo2 tempFont = new FontInfo2();
			switch (listType)
			{
				case 0:
					tempFont.m_faceName = "Symbol";
					tempFont.charSet = 2;
					bulletType = '·'; 
					break;
				case 1:
					tempFont.m_faceName = DEFAULT_PRE_TAG_FONT;
					bulletType = 'o'; 
					break;
				case 2:
					tempFont.m_faceName = "Wingdings";
					tempFont.charSet = 2;
					bulletType = '§';
					break;
				default:
				{
					if(listType > 2)
					{
						tempFont.m_faceName = "Wingdings";
						tempFont.charSet = 2;
						bulletType = '§';
					}
					else
					{
						tempFont.m_faceName = "Symbol";
						tempFont.charSet = 2;
						bulletType = '·'; 
					}
					break;
				}
			}
			if(_fontNameToIndexMap.Contains(tempFont.m_faceName))
			{
				ret = (int)_fontNameToIndexMap[tempFont.m_faceName];
			}
			else
			{
				_iRichText.ExternalMergeFont(tempFont, out ret);
				_fontNameToIndexMap[tempFont.m_faceName] = ret;
			}
			return ret;
		}

		/// <summary>
		/// Next list tab stop in twips. Callers pass 0.5, for which a counter below 1080 jumps to
		/// 1080 and larger ones grow by 720: 0, 1080, 1800, 2520. A quarter-inch level adds 360 and
		/// moves 720 on to 1080; other levels add 360.
		/// </summary>
		private static int SetTabstopForListItems(float intLevel, int tabStopCounter)
		{
			if(tabStopCounter >= Int32.MaxValue )
			{
				return tabStopCounter;
			}
			if(intLevel == DEFAULT_TAB_STOP/2)
			{
				tabStopCounter = tabStopCounter + (int)(TWIPS_PER_INCH/4);
				if(tabStopCounter == 720)
				{
					tabStopCounter = 1080;
				}
				return tabStopCounter;
			}
			if (intLevel == DEFAULT_TAB_STOP)
			{
				if(tabStopCounter < 1080)
				{
					tabStopCounter = 1080;
				}
				else
				{
					tabStopCounter = tabStopCounter + (int)(TWIPS_PER_INCH / 2);
				}
				return tabStopCounter;
			}
			tabStopCounter = tabStopCounter + (int)(TWIPS_PER_INCH/4);
			return tabStopCounter;
		}

		/// <summary>
		/// Null or empty gives '1'; the first character is kept when it is I, i, A, a or 1, so "A"
		/// stays 'A' (65), while "x" becomes 'a'.
		/// </summary>
		private static char ValidateOLTagTypeAttribute(string olType)
		{
			if(olType == null || olType.Length < 1)
			{
				return '1';
			}
			char ch = olType[0];
			switch (ch) 
			{
				case 'I':
				case 'i':
				case 'A':
				case 'a':
				case '1':
					return ch;
				default: 
					return 'a';
			}

		}

		/// <summary>
		/// An integer comes back as is, so "5" gives 5; otherwise a letter or digit first character
		/// gives its code, so "c" gives 99, which an 'a' list prints as 'c'. Empty input or any
		/// other first character gives -1, meaning not set.
		/// </summary>
		private static int ValidateOLStartTypeAttribute (String start)
        {
            if (start == null || start.Length < 1)
            {
                return -1;
            }
            try
            {
                return int.Parse (start, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                char aChar = start[0];
                if (Char.IsLetterOrDigit (aChar) || Char.IsNumber (aChar))
                    return aChar;
            }
            return -1;
        }

		/// <summary>
		/// Case-sensitive after trimming; -1 lets the caller choose by depth.
		/// </summary>
		private static int GetBulletTypeForLITag(string liType)
		{
			if(liType == null)
			{
				return -1;
			}
			liType = liType.Trim();
			switch (liType)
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
		/// Builds a Roman numeral from the item's offset in a list based on 'i' or 'I', where
		/// currCount 105 in an 'i' list is 1. Tens become repeated x or X and the units digit uses
		/// the iv and ix forms: 14 gives "xiv", 9 "ix", 23 "xxiii".
		/// </summary>
		private static string GetInputStringForRomanNumbering(int currCount, int bulletType)
		{
			string result = null;
			// An offset of 0 or less is shifted up by the base.
			int val = currCount - bulletType + 1;
			if(val <= 0)
			{
				val = bulletType + val;
			}
			char theUpper = (char) bulletType;
			char mid = 'v';
			char upper = 'x';
			if(bulletType == 'I')
			{
                // Subtracting 32 turns these ASCII lower-case letters into upper case.
                mid = (char)(mid - 32);
                upper = (char)(upper - 32);
			}

			result += new String(upper, (val / 10));
			if(val % 10 == 9)
			{
				result += theUpper.ToString();
				result += upper.ToString();
			}
			else if(val % 10 == 4)
			{
				result += theUpper.ToString();
				result += mid.ToString();
			}
			else
			{
				if(val % 10 >= 5)
					result += mid.ToString();
				result += new String(theUpper, val % 10 % 5);
			}
			return result;
		}

		/// <summary>
		/// Letter numbering past 'z': each whole 26-letter round past the base adds one copy of the
		/// base letter, followed by the base plus the remainder. In an 'a' list 123 gives "aa" and
		/// 124 "ab"; with no whole round the number's own decimal text is returned.
		/// </summary>
		private static string GetCurrentBulletFromChar(int currCount, int bulletType)
		{
			string result = null;
			int assignedFromBulletCounter = (currCount - bulletType)/26 ;
			{
				int rem = (currCount - bulletType) % 26 ;
				if(assignedFromBulletCounter == 0)
				{
					result = Convert.ToString(currCount);
				}
				else
				{
					for(int temp = 0; temp < assignedFromBulletCounter; temp++)
					{
						result += ((char)(bulletType)).ToString();
					}
					result += ((char) (bulletType + rem)).ToString();
				}
				return result;
			}
		}

		/// <summary>
		/// A plain integer counts as pixels on all four sides, so "2" gives 30 twips, 0.0208 inch,
		/// with solid lines, and "0" gives no lines. Text that is not an integer gives 0.1 inch and
		/// solid lines. The table also gets a darker top color and the control color on the other
		/// sides.
		/// </summary>
		private void SetTableBorder(string borderValue, bool isCell)
		{
			borderValue = (borderValue ?? "").Trim();
			int borderSize;
			Margins2 borderWidth = new Margins2();
			BorderLineStyle lineStyle;
			try
			{
				borderSize = int.Parse(borderValue, CultureInfo.InvariantCulture);
				borderValue += "px";
				float width = ConvertHtmlUnitsToTwips(borderValue) / TWIPS_PER_INCH;
				borderWidth.SetAll(width);
			}
			catch(FormatException)
			{
				borderSize = 1;
				borderWidth.SetAll(0.1f);
			}
			catch(OverflowException)
			{
				borderSize = 1;
				borderWidth.SetAll(0.1f);
			}
			lineStyle = borderSize == 0 ? BorderLineStyle.None : BorderLineStyle.Solid;
			if(isCell)
			{
				if(_cell != null)
				{
					_cell.BorderWidth = borderWidth;
					_cell.Attributes.Border.TopStyle = lineStyle;
					_cell.Attributes.Border.LeftStyle = lineStyle;
					_cell.Attributes.Border.BottomStyle = lineStyle;
					_cell.Attributes.Border.RightStyle = lineStyle;
				}
			}
			else if(_table != null)
			{
				_table.BorderWidth = borderWidth;
				_table.Border.TopStyle = lineStyle;
				_table.Border.LeftStyle = lineStyle;
				_table.Border.BottomStyle = lineStyle;
				_table.Border.RightStyle = lineStyle;
				_table.Border.TopColor = SystemColors.ControlDark;
				_table.Border.LeftColor = SystemColors.Control;
				_table.Border.BottomColor = SystemColors.Control;
				_table.Border.RightColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// ConditionalAttribute makes calls to this method take effect only in builds that define
		/// DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		private void DebugPrint(string text)
		{
			Output.AppendLine(text);
		}

		/// <summary>
		/// Matches exact, already lower-cased property names; any other name gives None.
		/// </summary>
		private static CssEnum GetStyleAtrribute(string styleParameter)
		{
			if(styleParameter == null)
			{
				return CssEnum.None;
			}
			switch (styleParameter)
			{
				case "text-align":
					return CssEnum.TextAlign;
				case "line-height":
					return CssEnum.LineHeight;
				case "text-indent":
					return CssEnum.TextIndent;
				case "font-family":
					return CssEnum.FontFamily;
				case "font-size":
					return CssEnum.FontSize;
				case "font-style":
					return CssEnum.FontStyle;
				case "margin-top":
					return CssEnum.MarginTop;
				case "margin-bottom":
					return CssEnum.MarginBottom;
				case "margin-left":
					return CssEnum.MarginLeft;
				case "margin-right":
					return CssEnum.MarginRight;
				case "word-spacing":
					return CssEnum.WordSpacing;
				case "letter-spacing":
					return CssEnum.LetterSpacing;
				case "vertical-align":
					return CssEnum.VerticalAlign;
				case "padding-top":
					return CssEnum.PaddingTop;
				case "padding-right":
					return CssEnum.PaddingRight;
				case "padding-bottom":
					return CssEnum.PaddingBottom;
				case "padding-left":
					return CssEnum.PaddingLeft;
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
				case "border-width":
					return CssEnum.BorderWidth;
				case "border-color":
					return CssEnum.BorderColor;
				case "border-style":
					return CssEnum.BorderStyle;
				case "border-top":
					return CssEnum.BorderTop;
				case "border-right":
					return CssEnum.BorderRight;
				case "border-bottom":
					return CssEnum.BorderBottom;
				case "border-left":
					return CssEnum.BorderLeft;
				case "border":
					return CssEnum.Border;
				case "border-spacing":
					return CssEnum.BorderSpacing;
				case "width":
					return CssEnum.Width;
				case "table-layout":
					return CssEnum.TableLayout;
				case "height":
					return CssEnum.Height;
				case "color":
					return CssEnum.Color;
				case "text-decoration":
					return CssEnum.TextDecoration;
			}
			return CssEnum.None;
		}

		/// <summary>
		/// Splits on single spaces and drops empty pieces, so "1px  2px" gives two values; null or
		/// empty input gives an empty collection.
		/// </summary>
		private static StringCollection GetValuesFromParameter(string param)
		{
			StringCollection values = new StringCollection();
			if(param == null)
			{
				return values;
			}
			if(param.Length == 0)
			{
				return values;
			}
			string[] parts = param.Split(new char[]{' '});
			if(parts.Length < 1)
			{
				return values;
			}
			foreach(string part in parts)
			{
				if(part != null && part.Length != 0)
				{
					values.Add(part.Trim());
				}
			}
			return values;
		}

		/// <summary>
		/// Returns a border width in inches and sets the line style to match. thin, medium and
		/// thick mean 1, 3 and 5 pixels. Other text is converted as a length: if that logged an
		/// error, 0 comes back with style None, which callers detect by the error count; otherwise
		/// up to 15 twips is Solid, up to 30 ThickSolid, above that ExtraThickSolid. "2px" is 30
		/// twips, ThickSolid, 0.0208 inch.
		/// </summary>
		private float GetBorderWidthUnits(string param, ref BorderLineStyle bordLineStyle)
		{
			float width = 0f;
			int errorCount = _errors.Count;
			switch (param)
			{
				case "thin":
					bordLineStyle = BorderLineStyle.Solid;
					width = ConvertHtmlUnitsToTwips("1px");
					return width / TWIPS_PER_INCH;
				case "medium":
					bordLineStyle = BorderLineStyle.ThickSolid;
					width = ConvertHtmlUnitsToTwips("3px");
					return width / TWIPS_PER_INCH;
				case "thick":
					bordLineStyle = BorderLineStyle.ExtraThickSolid;
					width = ConvertHtmlUnitsToTwips("5px");
					return width / TWIPS_PER_INCH;
			}
			bordLineStyle = BorderLineStyle.None;
			width = ConvertHtmlUnitsToTwips(param);
			if(_errors.Count > errorCount)
			{
				return 0f;
			}
			if(width <= 0f)
			{
				bordLineStyle = BorderLineStyle.None;
				return 0f;
			}
			if(width <= 15f)
			{
				bordLineStyle = BorderLineStyle.Solid;
			}
			else if(width <= 30f)
			{
				bordLineStyle = BorderLineStyle.ThickSolid;
			}
			else
			{
				bordLineStyle = BorderLineStyle.ExtraThickSolid;
			}
			width /= TWIPS_PER_INCH;
			return width;
		}

		/// <summary>
		/// groove, outset, ridge and inset are drawn as Solid; an unknown word sets None and
		/// returns false so the caller skips it.
		/// </summary>
		private static bool GetBorderLineStyle(float width, string param, ref BorderLineStyle bordLineStyle)
		{
			switch (param)
			{
				case "dotted":
					bordLineStyle = BorderLineStyle.Dot;
					return true;
				case "dashed":
					bordLineStyle = BorderLineStyle.Dash;
					return true;
				case "double":
					bordLineStyle = BorderLineStyle.Double;
					return true;
				case "groove":
				case "outset":
				case "solid":
				case "ridge":
				case "inset":
					bordLineStyle = BorderLineStyle.Solid;
					return true;
				case "none":
					bordLineStyle = BorderLineStyle.None;
					return true;
			}
			bordLineStyle = BorderLineStyle.None;
			return false;
		}

		/// <summary>
		/// Sets the color on the side the property names, or on all four for border.
		/// </summary>
		private static void SetBorderColor(Color color, CssEnum style, Border cellBorder)
		{
			switch (style)
			{
				case CssEnum.BorderTop:
					cellBorder.TopColor = color;
					break;
				case CssEnum.BorderRight:
					cellBorder.RightColor = color;
					break;
				case CssEnum.BorderBottom:
					cellBorder.BottomColor = color;
					break;
				case CssEnum.BorderLeft:
					cellBorder.LeftColor = color;
					break;
				case CssEnum.Border:
					cellBorder.TopColor = color;
					cellBorder.RightColor = color;
					cellBorder.BottomColor = color;
					cellBorder.LeftColor = color;
					break;
			}
		}

		/// <summary>
		/// Sets the line style on the side the property names, or on all four for border.
		/// </summary>
		private static void SetBorderLineStyle(BorderLineStyle bordLineStyle, CssEnum style, Border cellBorder)
		{
			switch (style)
			{
				case CssEnum.BorderTop:
					cellBorder.TopStyle = bordLineStyle;
					break;
				case CssEnum.BorderRight:
					cellBorder.RightStyle = bordLineStyle;
					break;
				case CssEnum.BorderBottom:
					cellBorder.BottomStyle = bordLineStyle;
					break;
				case CssEnum.BorderLeft:
					cellBorder.LeftStyle = bordLineStyle;
					break;
				case CssEnum.Border:
					cellBorder.TopStyle = bordLineStyle;
					cellBorder.RightStyle = bordLineStyle;
					cellBorder.BottomStyle = bordLineStyle;
					cellBorder.LeftStyle = bordLineStyle;
					break;
			}
		}

		/// <summary>
		/// Each space-separated token of a border shorthand is tried as a width, then as a color,
		/// then as a line style, using growth of _errors to see each failure, so every token that
		/// is not a width leaves at least one _errors entry. For "2px solid red": 2px sets 0.0208
		/// inch on the named side or all sides, solid sets Solid, and red is merged into the color
		/// table and set as the color.
		/// </summary>
		private void SetBorderProperties(CssEnum style, string param, Border cellBorder, Margins2 borderInfo, ref BorderLineStyle bordLineStyle)
		{
			StringCollection parameters = GetValuesFromParameter(param);
			int count = _errors.Count;
			for(int pos = 0; pos < parameters.Count; pos++)
			{
				float width = GetBorderWidthUnits(parameters[pos], ref bordLineStyle);
				if(_errors.Count > count)
				{
					count = _errors.Count;
					Color color = GetColorValues(parameters[pos]);
					if(_errors.Count > count)
					{
						count = _errors.Count;
						if(GetBorderLineStyle(width, parameters[pos], ref bordLineStyle))
						{
							SetBorderLineStyle(bordLineStyle, style, cellBorder);
						}
					}
					else
					{
						if(color != Color.Empty)
						{
							int colorIndex;
							_iRichText.ExternalMergeColor(color, out colorIndex);
						}
						SetBorderColor(color, style, cellBorder);
					}
				}
				else if(width == -1)
				{
					cellBorder.TopStyle = bordLineStyle;
					cellBorder.RightStyle = bordLineStyle;
					cellBorder.BottomStyle = bordLineStyle;
					cellBorder.LeftStyle = bordLineStyle;
				}
				else
				{
					switch (style)
					{
						case CssEnum.BorderTop:
							borderInfo.Top = width;
							break;
						case CssEnum.BorderRight:
							borderInfo.Right = width;
							break;
						case CssEnum.BorderBottom:
							borderInfo.Bottom = width;
							break;
						case CssEnum.BorderLeft:
							borderInfo.Left = width;
							break;
						case CssEnum.Border:
							borderInfo.SetAll(width);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Creates every list, stack and map and clears table state; the target stays null until
		/// Decode or TestInit sets it.
		/// </summary>
		private void Initialize()
		{
			_output = new StringBuilder();
			_errors = new StringLineCollection();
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
		/// Collapses each whitespace run to one space, then drops a leading space when the previous
		/// run ended in a space or a paragraph has just started, and remembers the result. At a
		/// paragraph start "\n  Hello   world " becomes "Hello world ", and a following " again"
		/// becomes "again".
		/// </summary>
		private string ProcessInputText(string txtBeingProcessed)
		{
			string tempString = __regexForStrippingWhiteSpaces.Replace(txtBeingProcessed, " ");

			bool spaceAtLast = _lastParaString == null || _lastParaString.EndsWith(" ");
			bool spaceStart = tempString.StartsWith(" ");
			if(spaceAtLast && spaceStart)
			{
				tempString = tempString.TrimStart();
			}
			_lastParaString = tempString;
			return tempString;
		}

		/// <summary>
		/// Lower-case keywords give 0 left, 1 center, 2 right, 3 justify; anything else is left.
		/// </summary>
		private static int GetParaAlignment(string alignment)
		{
			switch (alignment)
			{
				case "left":
					return 0;
				case "center":
					return 1;
				case "right":
					return 2;
				case "justify":
					return 3;
			}
			// Left Alignment as default.
			return 0;
		}

		/// <summary>
		/// "rgb(255, 0, 10)" loses its prefix, parentheses and spaces to "255,0,10" and gives that
		/// color. Anything but exactly three comma-separated integers, or a component outside 0 to
		/// 255 (FromArgb throws ArgumentException), gives Color.Empty; "rgba(1,2,3,4)" has four
		/// parts and is rejected.
		/// </summary>
		private static Color ParseRGBValues(string colorValues)
		{
			if(colorValues.Length <= 3)
			{
				return Color.Empty;
			}
			var colorStringBuilder = new StringBuilder( colorValues.Substring(3).Trim());
			colorStringBuilder.Replace("(", string.Empty);
			colorStringBuilder.Replace(")", string.Empty);
			colorStringBuilder.Replace(" ", string.Empty);
			String[] colorVal = colorStringBuilder.ToString().Split(new char[]{','});
			if(colorVal.Length != 3)
			{
				return Color.Empty;
			}
			int red, green, blue; 
			try
			{
				red = int.Parse(colorVal[0], CultureInfo.InvariantCulture);
				green = int.Parse(colorVal[1],  CultureInfo.InvariantCulture);
				blue = int.Parse(colorVal[2], CultureInfo.InvariantCulture);
				Color colorToReturn = Color.FromArgb(red, green, blue);
				return colorToReturn;
			}
			catch(FormatException)
			{
			}
			catch(OverflowException)
			{
			}
			catch(ArgumentException)
			{
			}
			return Color.Empty;
		}

		/// <summary>
		/// Null gives an empty string.
		/// </summary>
		private static string ConvertWhiteSpaces(string textToConvert)
		{
			if(textToConvert != null)
			{
				return textToConvert.Replace("&#160"," ");
			}
			return string.Empty;
		}

		/// <summary>
		/// Only a name that both starts and ends with a single quote loses them, and is then
		/// returned trimmed; any other input is returned unchanged, untrimmed.
		/// </summary>
		private static string RemoveSingleQuotes(string text)
		{
			if(!string.IsNullOrEmpty(text))
			{
				string formatted = text.Trim();
				if(formatted.Length > 1)
				{
					char first = formatted[0];
					char last = formatted[formatted.Length - 1];

					if(first == SINGLE_QUOTE && last == SINGLE_QUOTE)
					{
						return formatted.Substring(1, formatted.Length-2);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Drops the references to the document, target and collections on the first call; later
		/// calls do nothing, and a false argument only sets the flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					if(_xmlDocument != null)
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

		#endregion Methods

		/// <summary>
		/// Row, cell and table counters saved when a nested table starts, kept on _cellStack until
		/// that table's end tag pops them.
		/// </summary>
		private struct CellPosition
		{
			internal int ColI;
			internal int RowI;
			internal int TableI;
		}

	}
}

/*
 * Turns an in-memory workbook model into a SpreadsheetML package, using the Open XML SDK. Each
 * public Export call stores the workbook in a field and fills a new package in a fixed order: the
 * workbook part, then one worksheet part per sheet with its drawings, then the shared string
 * table, then the stylesheet. When the workbook has a password, the package is built in a memory
 * stream and passed to the encryption helper. Otherwise it goes straight to the target. Either way
 * it may then be patched for the Transitional standard. Per-export state lives in instance fields
 * and is cleared at the end, so one instance must not run two exports at the same time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Linq;

using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Style;
using GrapeCity.SpreadBuilder.Imaging;
using GrapeCity.SpreadBuilder.Cells;
using System.Runtime.CompilerServices;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;
using Path = System.IO.Path;
using System.Globalization;
using Column = DocumentFormat.OpenXml.Spreadsheet.Column;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;
using Workbook = GrapeCity.SpreadBuilder.Workbook;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using Border = DocumentFormat.OpenXml.Spreadsheet.Border;
	/// <summary>
	/// Writes a workbook as an OpenXml spreadsheet package.
	/// </summary>
	internal sealed class OpenXmlExporter : BiffWriterBase
	{
		#region declarations
			/// <summary>
			/// Relationship id prefixes. A sheet number or item index is appended to each one,
			/// giving ids such as "rSheet1" that link a part to the element that refers to it.
			/// </summary>
			private const string R_SHEET_PREFIX = "rSheet";
			private const string R_HYPERLINK_PREFIX = "rHyperlink";
			private const string R_DRAWING_PREFIX = "rDrawing";
		/// <summary>
		/// SpreadsheetML cell type attribute values, indexed by the integer value of the model's
		/// cell value type in WriteCell. The order of this array must match that enum's numbering.
		/// </summary>
		private static readonly EnumValue<CellValues>[] _dataTypes =
			new CellValues[]
				{
					CellValues.Boolean,
					CellValues.Number,
					CellValues.Error,
					CellValues.SharedString,
					CellValues.String,
					CellValues.Date
				}
				.Select(v => new EnumValue<CellValues>(v))
				.ToArray();

			/// <summary>
			/// Column letters for every zero-based column index from 0 to 16383, filled once by the
			/// static constructor so that each cell reference costs only an array lookup.
			/// </summary>
			private static readonly string[] _columnNames;
		private Workbook _workbook;
		/// <summary>
		/// The content of every shared-string cell's value element, one entry per string code.
		/// WriteSheets rebuilds it before each sheet, and WriteCell reads it by the label cell's
		/// SharedStringIndex.
		/// </summary>
		private CellValue[] _sharedStrings;
		private OpenXmlStandard _openXmlStandard;
		/// <summary>
		/// Matches lone high or low surrogates, the control characters other than tab, line feed
		/// and carriage return, the 0x7F to 0x9F range, and the 0xFEFF, 0xFFFE and 0xFFFF code
		/// units. CleanXmlString removes these before text is written as XML.
		/// </summary>
		private static readonly Regex InvalidXMLChars = new Regex(@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]", RegexOptions.Compiled);

        /// <summary>
        /// Builds the column letters in bijective base 26, where the letters A to Z stand for the
        /// digits 1 to 26. For example, index 27 gives v = 28: the first pass takes w = 1 ('B') and
        /// leaves v = 1, the second takes w = 0 ('A'), and the result is "AB".
        /// </summary>
        static OpenXmlExporter()
		{
			// One builder is reused for all columns and cleared on each pass. Its capacity of 5 is
			// more than the three letters that the last column needs.
			var builder = new StringBuilder(5);

			_columnNames = new string[16384];
			for (int i = 0; i < 16384; i++)
			{
				builder.Clear();
				var v = i + 1;
				while (v > 0)
				{
					// w is the last letter's offset from 'A'. Subtracting it before dividing drops
					// that digit without a zero digit ever existing, which is what makes the
					// numbering bijective.
					var w = (v - 1) % 26;
					builder.Insert(0, Convert.ToChar(65 + w));
					v = (v - w) / 26;
				}

				_columnNames[i] = builder.ToString();
			}
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the OpenXml standard of the written document.
		/// </summary>
		public OpenXmlStandard OpenXmlStandard
		{
			get { return _openXmlStandard; }
			set { _openXmlStandard = value; }
		}
		#endregion

		/// <summary>
		///Writes the current Excel Document to the specified file.
		/// </summary>
		/// <param name="workbook">The workbook to save.</param>
		/// <param name="path">Path to the destination file.</param>
		public void Export(Workbook workbook, String path)
		{
		    // WorkbookPart, sheet, style and drawing writers all read the workbook through this
		    // field, so it must be set before any Write call.
		    _workbook = workbook;
		    var password = workbook.Security.Password;
            // With no password, the SDK writes directly to the file path. The file is closed by
            // the using block before Patch reopens it by path.
            if (string.IsNullOrEmpty(password))
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
                {
                    Write(document);
			    }
                Patch(path);
            }
            else
            {
                // Encryption needs the whole plain package first, so it is built and patched in
                // memory, and the encryption helper then writes the protected result to the path.
                using (Stream outputStream = new MemoryStream()) {
                    Write(outputStream);
                    Patch(outputStream);
                    GrapeCity.SpreadBuilder.EncryptedOpenXmlTools.Export(outputStream, path, password);
                }
            }
            // Clearing these drops references to the exported model once the export is done. They
            // are not cleared if an exception escapes the writes above.
            _sharedStrings = null;
            _workbook = null;
		}
		/// <summary>
		///Writes the current Excel Document to the specified output stream.
		/// </summary>
		/// <param name="workbook">The workbook to save.</param>
		/// <param name="outputStream">Stream for write data.</param>
		public void Export(Workbook workbook, Stream outputStream)
	    {
	        _workbook = workbook;
		    var password = workbook.Security.Password;
            // Same flow as the path overload. The unencrypted package is written into the caller's
            // stream, so that stream must be readable and seekable for Patch, which rewinds it.
            if (string.IsNullOrEmpty(password))
            {
                Write(outputStream);
                Patch(outputStream);
            }
            else
            {
                using (Stream ms = new MemoryStream()) {
                    Write(ms);
                    Patch(ms);
                    GrapeCity.SpreadBuilder.EncryptedOpenXmlTools.Export(ms, outputStream, password);
		        }
            }
		    _sharedStrings = null;
		    _workbook = null;
		}

	    /// <summary>
	    /// Turns each shared string code into the text of a cell value element. For example, codes
	    /// {0, 5} become "0" and "5", which label cells then write as their values.
	    /// </summary>
	    private CellValue[] GetSharedStrings(int[] data)
	    {
	        return data.Select(_ => new CellValue(_.ToString())).ToArray();
	    }

        /// <summary>
        /// Patches the OpenXml package when the Transitional standard is selected.
        /// </summary>
        /// <param name="fileName">Stream with the OpenXml package to patch.</param>
        private void Patch(Stream fileName)
        {
            // Write leaves the stream positioned at its end, so it is rewound before the patcher
            // reads the package. Nothing happens for any standard other than Transitional.
            if (_openXmlStandard == OpenXmlStandard.Transitional)
            {
                fileName.Position = 0;
                OpenXmlPatcher.Patch(fileName, OpenXmlTransitionalPatchSettings.All);
            }
        }

        /// <summary>
		/// Patches the OpenXml file when the Transitional standard is selected.
		/// </summary>
		/// <param name="fileName">Path to OpenXml file to patch.</param>
		private void Patch(string fileName)
		{
			if (_openXmlStandard == OpenXmlStandard.Transitional)
			{
				OpenXmlPatcher.Patch(fileName, OpenXmlTransitionalPatchSettings.All);
			}
		}

		/// <summary>
		/// Disposing the document at the end of the using block flushes the package into the
		/// stream. Patch and encryption run only after this method returns.
		/// </summary>
		private void Write(System.IO.Stream outputStream)
		{
			using (SpreadsheetDocument document = SpreadsheetDocument.Create(outputStream, SpreadsheetDocumentType.Workbook))
			{
				Write(document);
			}

		}
		private void Write(SpreadsheetDocument documentPackage)
		{
			// Compression is switched off only when the workbook asks for it. SetNotCompressed
			// must run before any part is added.
			if (!_workbook.UseCompression)
			{
				SetNotCompressed(documentPackage);
			}

			// The workbook part must exist first, because every later writer adds its parts under
			// it. The shared strings are written after the sheets, and the styles last.
			InitWorkbookPart(documentPackage);
			WriteSheets(documentPackage, _workbook.Sheets);
			WriteSharedStrings(documentPackage, _workbook.SharedStrings);
			WriteStyles(documentPackage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SetNotCompressed(SpreadsheetDocument doc)
		{
			// The CompressionOption property is reached through reflection, and the fifth value of
			// that property's enum type is assigned. Any failure, such as the property not
			// existing, is swallowed, and the package keeps its default compression.
			try {
				var prop = doc.GetType().GetProperty("CompressionOption");
				var values= Enum.GetValues(prop.GetValue(doc).GetType());
				prop.SetMethod.Invoke(doc, new[] {values.GetValue(4)});
			}catch (Exception)
			{}
		}

		/// <summary>
		/// Converts backslashes to slashes and escapes the text before parsing it as a relative or
		/// absolute URI. Any exception makes it return null. Callers treat null as an invalid link
		/// and write an error tooltip instead of a relationship.
		/// </summary>
		private static Uri GetUri(String path)
		{
			Uri uri = null;
			try
			{
				path = Uri.EscapeUriString(path.Replace('\\', '/'));
				uri = new Uri(path, UriKind.RelativeOrAbsolute);
			}
			catch
			{
			}
			return uri;
		}

		#region color conversions
		private System.Drawing.Color GetColor(ushort colorIndex)
		{
			return (System.Drawing.Color)_workbook.GetColor(colorIndex);
		}

		/// <summary>
		/// Maps a record XF index to the index of the written cell format. Returns -1 when the list
		/// is null or the index is outside the list. WriteCell omits the style attribute for -1,
		/// and also for 0.
		/// </summary>
		private int GetStyleIndex(int xfIndex)
		{
			int i = -1;
			ushort[] list = _workbook.UniqueXfIndexList;
			if (xfIndex >= 0 && (list != null && xfIndex < list.Length))
			{
				i = list[xfIndex];
			}
			return i;
		}
		private DocumentFormat.OpenXml.Spreadsheet.ColorType SetColor(DocumentFormat.OpenXml.Spreadsheet.ColorType ct, ushort colorIndex)
		{
			System.Drawing.Color color = GetColor(colorIndex);
			// Writes the colour as eight hexadecimal ARGB digits. For example, opaque red becomes
			// "FFFF0000".
			ct.Rgb = new HexBinaryValue(color.ToArgb().ToString("X8"));

			return ct;
		}

		#endregion

		private string GetRange(int column, int row, int lastColumn, int lastRow)
		{
			// Both corners are zero-based. For example, (0, 0, 2, 4) gives "A1:C5".
			return GetCellName(column, row) + ":" + GetCellName(lastColumn, lastRow);
		}
		private string GetCellName(int column, int row)
		{
			// The column comes from the precomputed letters, and the zero-based row is made
			// one-based. For example, column 2 and row 4 give "C5".
			return _columnNames[column] + (row + 1);
		}
		/// <summary>
		/// Creates the workbook part of the specified spread sheet document
		/// </summary>
		/// <param name="documentPackage">SpreadsheetDocument to save to.</param>
		private void InitWorkbookPart(SpreadsheetDocument documentPackage)
		{
			// Book protection, book views and file sharing are set as properties on the workbook
			// element. The sheets element is added later by WriteSheets.
			var workbookPart = documentPackage.AddWorkbookPart();
			var workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
			workbookPart.Workbook = workbook;
			WriteBookProtection(workbook, _workbook.ProtectWorkBookStructure, _workbook.ProtectWorkbookWindows);
			WritePresentOptions(workbook, _workbook.Sheets.GetAndInitSelectedIndexes());
			WritePresentOptions(workbook, _workbook.Security.ReadOnlyRecommended, _workbook.Security.WritePassword, _workbook.Security.ProtectedBy);
		}

		private void WriteBookProtection(DocumentFormat.OpenXml.Spreadsheet.Workbook workbook, bool protectWorkBookStructure, bool protectWorkbookWindows)
		{
			// A protection element is written only when the structure or windows are locked. Each
			// flag is set only when true, so a false lock leaves its attribute absent.
			if (protectWorkBookStructure || protectWorkbookWindows)
			{
				var protection = new WorkbookProtection();

				if (protectWorkBookStructure)
				{
					protection.LockStructure = protectWorkBookStructure;
				}

				if (protectWorkbookWindows)
				{
					protection.LockWindows = protectWorkbookWindows;
				}

				if (!string.IsNullOrEmpty(_workbook.ProtectWorkbookPassword))
				{
					// The workbook password is stored only as a 16-bit verifier formatted as four
					// hexadecimal digits, never as the plain text.
					protection.WorkbookPassword = PasswordVerifier.CreatePasswordVerifier1(_workbook.ProtectWorkbookPassword).ToString("X4");
				}

				workbook.WorkbookProtection = protection;
			}
		}

		private void WritePresentOptions(DocumentFormat.OpenXml.Spreadsheet.Workbook workbook, IList<int> sels)
		{
			// Only the first selected sheet index becomes the active tab. With no selection, no
			// book views element is written and the reader uses its own default.
			if(sels.Count > 0)
			{
				int active_sheet = sels[0];
				BookViews bookViews = new BookViews();
				WorkbookView workbookView = bookViews.AppendChild(new WorkbookView());
				workbookView.ActiveTab = (uint)active_sheet;
				workbook.BookViews = bookViews;
			}
		}

		private void WritePresentOptions(DocumentFormat.OpenXml.Spreadsheet.Workbook workbook, bool requiredRecommend, string writeResPass, string protectedUserName)
		{
			// File sharing is written only when read-only is recommended or a write password
			// exists. When it is written, a user name is always included, and the library default
			// is used when none is given.
			if (!requiredRecommend && string.IsNullOrEmpty(writeResPass))
			{
				return;
			}

			FileSharing fileSharing = new FileSharing();
			if (requiredRecommend)
			{
				fileSharing.ReadOnlyRecommended = (System.Boolean)requiredRecommend;
			}

			if (!string.IsNullOrEmpty(writeResPass))
			{
				fileSharing.ReservationPassword = (HexBinaryValue)PasswordVerifier.CreatePasswordVerifier1(writeResPass).ToString("X4");
			}

			fileSharing.UserName = (StringValue)(string.IsNullOrEmpty(protectedUserName) ? SheetConversions.DEFAULT_PROTECTEDBY : protectedUserName);
			workbook.FileSharing = fileSharing;
		}

		/// <summary>
		/// Writes the styles part to the specified document.
		/// </summary>
		/// <param name="documentPackage">SpreadsheetDocument to save to.</param>
		private void WriteStyles(SpreadsheetDocument documentPackage)
		{
			// Each collection writer below assigns its own element on the stylesheet. The style
			// indexes that cells, fonts, fills and borders refer to are the positions in these
			// lists.
			WorkbookStylesPart stylesPart = documentPackage.WorkbookPart.AddNewPart<WorkbookStylesPart>();
			Stylesheet styleSheet = stylesPart.Stylesheet = new Stylesheet();

			//styles
			WriteXlsCellXF(styleSheet, _workbook.XFRecords);			
			WriteSingleCellStyleFormat(styleSheet);
			WriteBorders(styleSheet, _workbook.Borders);
			WriteFills(styleSheet, _workbook.Fills);
			WriteFonts(styleSheet, _workbook.m_fonts);
			WriteNumberingFormats(styleSheet, _workbook.m_formats);			
		}

		internal static void WriteNumberingFormats(Stylesheet styleSheet, FormatRecordCollection fc)
	    {
			// Only the format entries from index 8 onward are written as custom number formats,
			// and the first eight are skipped. For example, with 10 entries two formats are
			// written and Count is 2. With 8 or fewer entries, no numberingFormats element is
			// created at all.
			int count = fc.Count;
			int userFormats = 8;

			while (userFormats < count)
			{
				if (styleSheet.NumberingFormats is null)
			    {
					styleSheet.NumberingFormats = new DocumentFormat.OpenXml.Spreadsheet.NumberingFormats() { Count = new UInt32Value((uint)(count - 8)) };
				}
				NumberingFormat numberingFormat = styleSheet.NumberingFormats.AppendChild(new NumberingFormat());
				// The id goes through its string form and back to an unsigned integer. A negative
				// or non-numeric id would throw here.
				numberingFormat.NumberFormatId = new UInt32Value(uint.Parse(fc.Ids[userFormats].ToString()));
				numberingFormat.FormatCode = (StringValue)CleanXmlString(fc.FormatStrings[userFormats]);
				userFormats++;
			}
	    }

		/// <summary>
		/// A null or empty string becomes empty. Any other string has the characters matched by
		/// InvalidXMLChars removed, so the format code can be written as XML.
		/// </summary>
		private static string CleanXmlString(string input)
		{
			if (!string.IsNullOrEmpty(input))
			{
				return InvalidXMLChars.Replace(input, string.Empty);
			}
			return string.Empty;
		}
		private void WriteSingleCellStyleFormat(Stylesheet styleSheet)
		{
			// Exactly one cell style format is written, and all of its ids are zero. The readOnly
			// flag leaves out xfId, which a cellStyleXfs entry does not reference.
			styleSheet.CellStyleFormats = new CellStyleFormats();
			styleSheet.CellStyleFormats.Count = new UInt32Value((uint)1);
			WriteSingleCellStyleFormat(styleSheet.CellStyleFormats, null, true);
		}

		private void WriteXlsCellXF(Stylesheet styleSheet, XfRecordCollection styleRecords) {
			// Only the records in WrittenRecords are emitted. Their positions here are the values
			// that GetStyleIndex returns through UniqueXfIndexList.
			List<XfRecord> items = styleRecords.WrittenRecords;
			int count = items.Count;
			CellFormats cellFormats = new CellFormats();
			styleSheet.CellFormats = cellFormats;
			// An empty list still gets one all-zero format, so that style index 0, which unstyled
			// cells fall back to, exists.
			if (count == 0)
			{
				cellFormats.Count = new UInt32Value((uint)1);
				WriteSingleCellStyleFormat(cellFormats, null, false);
				return;
			}
			cellFormats.Count = new UInt32Value((uint)items.Count);
			for (int i = 0; i < count; i++)
			{
				XfRecord xf = items[i];
				WriteSingleCellStyleFormat(cellFormats, xf, false);
			}
		}
		private void WriteSingleCellStyleFormat(OpenXmlElement cellStyleFormat, XfRecord xf, bool readOnly)
		{
			CellFormat cell = cellStyleFormat.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat());
			// A null record produces the default format, with every font, fill, border and number
			// format id set to 0.
			if (xf == null)
			{
				cell.BorderId = (UInt32Value)0U;
				cell.FillId = (UInt32Value)0U;
				cell.FontId = (UInt32Value)0U;
				cell.NumberFormatId = (UInt32Value)0U;
				if (!readOnly)
				{
					cell.FormatId = (UInt32Value)0U;
				}
				return;
			}

			cell.BorderId = (uint)xf.BorderIndex;
			cell.FillId = (uint)xf.FillIndex;
			cell.FontId = (uint)xf.FontIndex;
			cell.NumberFormatId = (uint)xf.FormatIndex;
			// xfId points into cellStyleXfs. Only one entry is written there, so a cell format
			// (parent 0) and a style record (4095, no parent) both point at entry 0.
			cell.FormatId = (uint)(xf.ParentIndex == 4095 ? 0 : xf.ParentIndex);
			// An alignment element is created only when some property differs from its default:
			// horizontal value 0, bottom vertical alignment, no rotation and no wrapping. Each
			// later step reuses the element an earlier one created.
			if (xf.HorizontalAlignment != 0)
			{
				cell.Alignment = new Alignment() {
					Horizontal = (EnumValue<HorizontalAlignmentValues>)StyleValueConverters.ToHorizontalAlignmentValues(xf.HorizontalAlignment)
				};
			}

			if (xf.VerticalAlignment != XFRecord8_vAlignments.Bottom)
			{
				if (cell.Alignment == null)
					cell.Alignment = new Alignment();
				cell.Alignment.Vertical = (EnumValue<VerticalAlignmentValues>)StyleValueConverters.ToVerticalAlignmentValues(xf.VerticalAlignment);
			}

			if (xf.Rotation != 0)
			{
				if (cell.Alignment == null)
					cell.Alignment = new Alignment();
				cell.Alignment.TextRotation = (uint)xf.Rotation;
			}

			if (xf.WrapText)
			{
				if (cell.Alignment == null)
					cell.Alignment = new Alignment();
				cell.Alignment.WrapText = xf.WrapText;
			}

		}

		private void WriteFonts(Stylesheet styleSheet, FontTable fc)
		{

			// Font 0 is written with all of its properties. Each later font gets only the
			// attributes that differ from font 0, except the face name, which is written whenever
			// one is present.
			var ic = fc.Fonts.Count;
			Fonts fonts = new Fonts();
			styleSheet.Fonts = fonts;
			// An empty font table still gets one blank font, so that font id 0, used by default
			// formats, exists.
			if (ic == 0)
			{
				fonts.Count = new UInt32Value((uint)1);
				fonts.AppendChild<Font>(new Font());
				return;
			}
			fonts.Count = new UInt32Value((uint)ic);
			var font = fonts.AppendChild<Font>(new Font());
			FontDefinition fr = fc.Fonts[0];
			// A weight of exactly 700 is written as bold. Any other weight gives font 0 no bold
			// element.
			if (fr.lfWeight.Equals(((ushort)(700))))
			{
				font.Bold = new Bold();
				font.Bold.Val = true;
			}
			font.Color = (Color)SetColor(new Color(), fr.colorIndex);
			if (fr.lfItalic)
			{
				font.Italic = new Italic();
				font.Italic.Val = true;
			}
			// For font 0, the "XXXXXXXXXXUnused" placeholder name is left out. For later fonts the
			// same placeholder is written as Arial.
			if (!string.IsNullOrEmpty(fr.lfFaceName) && !fr.lfFaceName.Equals("XXXXXXXXXXUnused"))
			{
				font.FontName = new FontName();
				font.FontName.Val = fr.lfFaceName;
			}
			font.FontSize = new FontSize();
			// The height is scaled by 0.05. For example, a height of 200 becomes a size of 10.
			font.FontSize.Val = fr.lfHeight * 0.05;
			if (fr.lfStrikeOut)
			{
				font.Strike = new Strike();
				font.Strike.Val = true;
			}

			var underline = SheetConversions.ToUnderlineValue((FontUnderlineStyles)fr.underlineStyle);
			if (!underline.Equals(UnderlineValues.None))
			{
				font.Underline = new Underline();
				// For underlines, Single is written as a bare element with no value. Every other
				// style is given as an explicit value.
				if (!underline.Equals(UnderlineValues.Single))
				{
					font.Underline.Val = underline;
				}
			}
			for (var i = 1; i < ic; i++)
			{
				Font r = fonts.AppendChild<Font>(new Font());
				FontDefinition cfr = fc.Fonts[i];
				// Bold is compared with font 0 by weight. When it differs, the value records
				// whether this font's weight is exactly 700.
				if (!cfr.lfWeight.Equals(fr.lfWeight))
				{
					r.Bold = new Bold();
					r.Bold.Val = (cfr.lfWeight == 700);
				}
				if (!cfr.colorIndex.Equals(fr.colorIndex))
				{
					r.Color = (Color)SetColor(new Color(), cfr.colorIndex);
				}
				if (!cfr.lfItalic.Equals(fr.lfItalic))
				{
					r.Italic = new Italic();
					r.Italic.Val = cfr.lfItalic;
				}
				if (!string.IsNullOrEmpty(cfr.lfFaceName))
				{
					r.FontName = new FontName();
					if (cfr.lfFaceName.Equals("XXXXXXXXXXUnused"))
					{
						r.FontName.Val = "Arial";
					}
					else
					{
						r.FontName.Val = cfr.lfFaceName;
					}
				}
				// The size is written only when it differs from font 0 and is not zero, so a zero
				// height inherits nothing and leaves the size absent.
				if (!cfr.lfHeight.Equals(fr.lfHeight) && cfr.lfHeight != 0)
				{
					r.FontSize = new FontSize();
					r.FontSize.Val = cfr.lfHeight * 0.05;
				}
				if (!cfr.lfStrikeOut.Equals(fr.lfStrikeOut))
				{
					r.Strike = new Strike();
					r.Strike.Val = (cfr.lfStrikeOut);
				}
				if (!cfr.underlineStyle.Equals(fr.underlineStyle))
				{
					var u = SheetConversions.ToUnderlineValue((FontUnderlineStyles)cfr.underlineStyle);
					r.Underline = new Underline();
					if (!u.Equals(UnderlineValues.Single))
					{
						r.Underline.Val = u;
					}
				}
			}
		}

		private void WriteFills(Stylesheet styleSheet, IndexedListBase<FillRecord> fillCollection)
		{
			int ic = fillCollection.Count;
			styleSheet.Fills = new Fills();
			// An empty fill list still writes one empty fill, so that fill id 0 exists.
			if (ic == 0)
			{
				styleSheet.Fills.Count = new UInt32Value((uint)1);
				styleSheet.Fills.AppendChild<Fill>(new Fill());
				return;
			}
			styleSheet.Fills.Count = new UInt32Value((uint)ic);
			for (int i = 0; i < ic; i++)
			{
				// Every entry is read as a pattern fill, giving a foreground colour and a
				// converted pattern type. No background colour is written.
				PatternFill fill = fillCollection[i] as PatternFill;
				
				var fillpart = styleSheet.Fills.AppendChild<Fill>(new Fill());
				fillpart.PatternFill = new DocumentFormat.OpenXml.Spreadsheet.PatternFill();
				fillpart.PatternFill.ForegroundColor = (ForegroundColor)SetColor(new ForegroundColor(), fill.ForeColor);
				fillpart.PatternFill.PatternType = (EnumValue<PatternValues>)StyleValueConverters.ToPatternValues(fill.PatternType);
			}
		}

		private void WriteBorders(Stylesheet styleSheet, IndexedListBase<BorderRecord> borders)
		{
			int ic = borders.Count;
			styleSheet.Borders = new Borders();
			// An empty border list still writes one border with all five sides present but empty,
			// so that border id 0 exists.
			if (ic == 0)
			{
				styleSheet.Borders.Count = new UInt32Value((uint)1);
				Border border = styleSheet.Borders.AppendChild<Border>(new Border());
				border.LeftBorder = new LeftBorder();
				border.TopBorder = new TopBorder();
				border.RightBorder = new RightBorder();
				border.BottomBorder = new BottomBorder();
				border.DiagonalBorder = new DiagonalBorder();
				return;
			}
			styleSheet.Borders.Count = new UInt32Value((uint)ic);
			for (var i = 0; i < ic; i++)
			{
				BorderRecord line = borders[i];
				Border bdr = styleSheet.Borders.AppendChild<Border>(new Border());
				bdr.LeftBorder = new LeftBorder();
				// Each side element is always present. Its colour and style are filled in only
				// when the converted style is not None.
				BorderStyleValues leftStyle = StyleValueConverters.ToBorderStyleValues(line.Left.Style);
				if (leftStyle != BorderStyleValues.None)
				{
					bdr.LeftBorder.Color = (Color)SetColor(new Color(), line.Left.Color);
					bdr.LeftBorder.Style = (EnumValue<BorderStyleValues>)leftStyle;
				}
				bdr.TopBorder = new TopBorder();
				BorderStyleValues topStyle = StyleValueConverters.ToBorderStyleValues(line.Top.Style);
				if (topStyle != BorderStyleValues.None)
				{
					bdr.TopBorder.Color = (Color)SetColor(new Color(), line.Top.Color);
					bdr.TopBorder.Style = (EnumValue<BorderStyleValues>)topStyle;
				}
				bdr.RightBorder = new RightBorder();
				BorderStyleValues rightStyle = StyleValueConverters.ToBorderStyleValues(line.Right.Style);
				if (rightStyle != BorderStyleValues.None)
				{
					bdr.RightBorder.Color = (Color)SetColor(new Color(), line.Right.Color);
					bdr.RightBorder.Style = (EnumValue<BorderStyleValues>)rightStyle;
				}
				bdr.BottomBorder = new BottomBorder();
				BorderStyleValues bottomStyle = StyleValueConverters.ToBorderStyleValues(line.Bottom.Style);
				if (bottomStyle != BorderStyleValues.None)
				{
					bdr.BottomBorder.Color = (Color)SetColor(new Color(), line.Bottom.Color);
					bdr.BottomBorder.Style = (EnumValue<BorderStyleValues>)bottomStyle;
				}
				bdr.DiagonalBorder = new DiagonalBorder();
				BorderStyleValues dioStyle = StyleValueConverters.ToBorderStyleValues(line.Diagonal.Style);
				if (dioStyle != BorderStyleValues.None)
				{
					// A diagonal is written only when its style is not None and at least one
					// direction flag is set. Otherwise the diagonal element stays empty.
					if (line.DiagonalDown || line.DiagonalUp)
					{
						if (line.DiagonalDown)
						{
							bdr.DiagonalDown = (BooleanValue)line.DiagonalDown;
						}
						if (line.DiagonalUp)
						{
							bdr.DiagonalUp = (BooleanValue)line.DiagonalUp;
						}
						bdr.DiagonalBorder.Color = (Color)SetColor(new Color(), line.Diagonal.Color);
						bdr.DiagonalBorder.Style = (EnumValue<BorderStyleValues>)dioStyle;
					}
				}
			}

		}
		/// <summary>
		///Write sharedStrings to the specified document.
		/// </summary>
		/// <param name="documentPackage">Excel to save to.</param>
		/// <param name="sharedStrings">shared strings to write</param>
		private void WriteSharedStrings(SpreadsheetDocument documentPackage, SharedStringTable2 sharedStrings)
		{

			SharedStringTablePart stringTablePart = documentPackage.WorkbookPart.AddNewPart<SharedStringTablePart>();
			stringTablePart.SharedStringTable = new SharedStringTable();
			SharedStringTable stable = stringTablePart.SharedStringTable;

			// The position of each string in this table is the index that shared-string codes
			// refer to. A null entry is written as an empty item so that the positions do not
			// shift.
			StringCollection striColl = sharedStrings.Values;
			int icnt = striColl.Count;

			for (int n = 0; n < icnt; n++)
			{
				String strVal = (striColl[n]??string.Empty);
				
				SharedStringItem ssi = stable.AppendChild(new SharedStringItem());
				ssi.Text = new DocumentFormat.OpenXml.Spreadsheet.Text(strVal);
				//We need to tell excel to keep space in the beginning and end.
				if (strVal.Length > 0)
				{
					if (strVal[0]==' ' || strVal[strVal.Length-1]==' ')
					{
						ssi.Text.Space = SpaceProcessingModeValues.Preserve;
					}
				}
			}

		}

        /// <summary>
        /// Write sheets into specified spread sheet document
        /// </summary>
        /// <param name="documentPackage">SpreadsheetDocument to save to.</param>
        ///<param name="sheets">sheets collection to write</param>
        private void WriteSheets(SpreadsheetDocument documentPackage, DDSheets sheets)
        {
            int sheetCount = sheets.Count;
            Sheets xmlSheets = documentPackage.WorkbookPart.Workbook.AppendChild(new Sheets());

            for (int i = 0; i < sheetCount; i++)
            {
                DDSheet sheet = sheets[i] as DDSheet;
                // Sheet ids count the sheets appended so far plus one, so the first sheet is 1 and
                // its relationship id is "rSheet1". The same id names the worksheet part created
                // in WriteSheet.
                int sheetId = xmlSheets.ChildElements.Count + 1;
                string sheetName = sheet.Name;
                string rId = R_SHEET_PREFIX + sheetId;

                Sheet sh = new Sheet();
                sh.Id = rId;
                sh.SheetId = (UInt32)sheetId;
                sh.Name = sheetName;
                xmlSheets.AppendChild(sh);
                // The shared-string value array is rebuilt from the string codes before each sheet
                // is written. WriteCell depends on it being current.
                _sharedStrings = GetSharedStrings(_workbook.SharedStrings.StringCodes);
                WriteSheet(sheet, sheetId, rId, documentPackage);
            }
        }

		/// <summary>
		/// Write a sheet into specified spread sheet document
		/// </summary>
		/// <param name="sheet">the sheet to write</param>
		/// <param name="sheetId">sheet sequence in xml</param>
		/// <param name="rId">relation id</param>
		/// <param name="documentPackage">target document</param>
		private void WriteSheet(DDSheet sheet, int sheetId, string rId, SpreadsheetDocument documentPackage)
		{
			// The worksheet part takes the same relationship id as the Sheet element. The sheet
			// body is streamed with OpenXmlWriter, which writes elements in exactly the order they
			// are called.
			WorksheetPart workSheet = documentPackage.WorkbookPart.AddNewPart<WorksheetPart>(rId);
			using (OpenXmlWriter xw = OpenXmlWriter.Create(workSheet))
            {
                // The calls below follow the SpreadsheetML worksheet child order: properties,
                // dimension, views, format, columns, data, merges, hyperlinks, margins, page
                // setup, row breaks, column breaks, drawing. The streaming writer cannot reorder
                // them, so a writer must not be moved out of this sequence.
                xw.WriteStartElement(new Worksheet());
                
                WriteSheetProperties(xw, sheet.PageSetup.FitToPage);
				// The used range becomes the dimension reference. For example, rows 0 to 9 and
				// columns 0 to 3 give "A1:D10".
				CellBounds bounds = sheet.GetDimensions();
				int row = bounds.FirstRow;
				int col = bounds.FirstColumn;
				xw.WriteElement(new SheetDimension()
				{
					Reference = GetRange(col, row, bounds.LastColumn, bounds.LastRow)
				});

				WriteSheetView(xw, sheet.DisplayGridLines, sheet.Selected);
                WriteSheetFormat(xw);
				WriteColumns(xw, sheet.ColInfos);
				WriteRows(xw, sheet.BiffRows);
				WriteMergeCells(xw, sheet.FixedMergedCells);
				WriteHyperLinks(xw, workSheet, sheet);
               WritePrintSettings(xw, sheet.PageSetup);
				WritePageSettings(xw, sheet.PageSetup);
				WriteBreaks(xw, sheet.PageBreaksHorizontal, true);
				WriteBreaks(xw, sheet.PageBreaksVertical, false);
				WriteImagesRef(xw, workSheet, sheetId, sheet);

                xw.WriteEndElement();
            }
        }

        private void WriteSheetFormat(OpenXmlWriter xw)
        {
            SheetFormatProperties sfp = new SheetFormatProperties();
            // Every sheet gets the same fixed default row height of 12.75. Rows that differ carry
            // their own height in WriteRows.
            sfp.DefaultRowHeight = 12.75;
            xw.WriteElement(sfp);
        }

        private void WriteSheetProperties(OpenXmlWriter xw, bool fitToPage)
        {
            // Sheet properties are written only to carry the fit-to-page flag. Without it, the
            // element is left out entirely.
            if (!fitToPage)
            {
                return;
            }
            xw.WriteStartElement(new SheetProperties());
	        xw.WriteElement(new PageSetupProperties {FitToPage = fitToPage});
            xw.WriteEndElement();

        }

        private void WriteSheetView(OpenXmlWriter xw, bool showGridLines, bool tabSelected)
        {
            // Each view attribute is set only when it differs from the default: window protection
            // on, gridlines hidden, or tab selected.
            SheetView sheetView = new SheetView();
            sheetView.WorkbookViewId = (UInt32Value)(uint)0;
			if (_workbook.ProtectWorkbookWindows)
			{
				sheetView.WindowProtection = (BooleanValue)true;
			}

			if (!showGridLines)
            {
                sheetView.ShowGridLines = (BooleanValue)showGridLines;
            }

            if (tabSelected)
            {
                sheetView.TabSelected = (BooleanValue)tabSelected;
            }

            xw.WriteStartElement(new SheetViews());
            xw.WriteElement(sheetView);
            xw.WriteEndElement();
        }



        private void WriteHyperLinks(OpenXmlWriter xw, WorksheetPart worksheetPart, DDSheet sheet)
        {
            // The index counts every link, including ones skipped for having no name, and so gives
            // each relationship in this worksheet part a distinct id such as "rHyperlink3". The
            // hyperlinks element is opened only on the first named link.
            bool start = true;
            int index = 0;
            var hyperLinks = sheet.GetAllHyperlinks();
            foreach (SheetLink item in hyperLinks)
            {
                index++;
                if (string.IsNullOrEmpty(item.Name))
                {
                    continue;
                }
                if (start)
                {
                    xw.WriteStartElement(new Hyperlinks());
                    start = false;
                }
                Uri uri = GetUri(item.Name);
                Hyperlink sspLink = new Hyperlink();
                // The link's Length is used as the column and its Index as the row of the anchored
                // cell.
                sspLink.Reference = GetCellName(item.Length, item.Index);
                if (uri != null)
	                //Link can't be created, because the hyperlink is very long, or there are invalid characters in the string.
                {
                    string rId = R_HYPERLINK_PREFIX + index;
                    worksheetPart.AddHyperlinkRelationship(uri, true, rId);
                    sspLink.Id = rId;
                }
                else
                {
                    // A link that cannot be parsed as a URI keeps its cell reference and gets an
                    // error tooltip instead of a relationship id.
                    sspLink.Tooltip = GrapeCity.SpreadBuilder.Resources.InvalidUriError; //Hyperlink could not be created.
                }
                xw.WriteElement(sspLink);
            }
            // if there are Hyperlinks then close this tag
            if (!start)
            {
                xw.WriteEndElement();
            }
        }

		private void WritePageSettings(OpenXmlWriter xw, GrapeCity.SpreadBuilder.Printing.PageSetup page)
		{
			// Optional attributes are set to null when they hold their default values, such as
			// scale 100, black-and-white off and draft off, so they are left out of the XML.
			PageSetup pageSetup = new PageSetup()
			{
				FitToHeight = (UInt32Value)(uint)page.FitToPagesTall,
				FitToWidth = (UInt32Value)(uint)page.FitToPagesWide,
				Orientation = (EnumValue<OrientationValues>)StyleValueConverters.ToOrientationValues(
					page.Orientation),
				PaperSize = (uint)(int)page.PaperSize,
				BlackAndWhite = page.BlackAndWhite ? (BooleanValue)true : null,
				Draft = page.Draft ? (BooleanValue)true : null,
				Scale = page.Zoom != 100
					? (UInt32Value)(uint)page.Zoom
					: null
			};
			if (page.PrintNotes)
				pageSetup.CellComments = (EnumValue<CellCommentsValues>)CellCommentsValues.AsDisplayed;
			// short.MinValue marks an unset first page number. Any other value is written and
			// turned on with UseFirstPageNumber.
			if (page.FirstPageNumber != short.MinValue)
			{
				pageSetup.FirstPageNumber = (uint)page.FirstPageNumber;
				pageSetup.UseFirstPageNumber = true;
			}

			if (page.Order != 0)
			{
				pageSetup.PageOrder = (EnumValue<PageOrderValues>)StyleValueConverters.ToPageOrderValues(page.Order);
			}

			xw.WriteElement(pageSetup);
		}

		private void WritePrintSettings(OpenXmlWriter xw, GrapeCity.SpreadBuilder.Printing.PageSetup page)
		{
			PageMargins pageMargins = new PageMargins();
			// Each margin is divided by 72 and written to pageMargins, which SpreadsheetML reads
			// in inches. For example, 54 becomes 0.75.
			pageMargins.Left = (page.LeftMargin / 72.0);
			pageMargins.Top = (page.TopMargin / 72.0);
			pageMargins.Right = (page.RightMargin / 72.0);
			pageMargins.Bottom = (page.BottomMargin / 72.0);
			pageMargins.Header = (page.HeaderMargin / 72.0);
			pageMargins.Footer = (page.FooterMargin / 72.0);
			xw.WriteElement(pageMargins);
		}


		/// <summary>
		/// Writes rows into specified block
		/// </summary>
		/// <param name="xw">target XML writer.</param>
		/// <param name="rows">rows data</param>
		private void WriteRows(OpenXmlWriter xw, RowCollection rows)
		{
			xw.WriteStartElement(new SheetData());
			// One Row and one Cell object are reused for the whole sheet to avoid allocating per
			// row and per cell. Every attribute that varies must therefore be overwritten or reset
			// to null on each pass.
			Row row = new DocumentFormat.OpenXml.Spreadsheet.Row();
			var cell = new DocumentFormat.OpenXml.Spreadsheet.Cell();
			foreach (SheetRow r in rows)
			{
				int rowIndex = r.RowNumber;
				row.RowIndex = (uint)(rowIndex + 1);
				// Only rows whose IsSynced returns false get an explicit height, and it is divided
				// by 20. For example, 300 becomes 15. Synced rows clear both attributes so that
				// the previous row's height does not carry over.
				if (!r.IsSynced())
				{
					row.Height = r.height / 20.0;
					row.CustomHeight = true;
				}
				else
				{
					row.Height = null;
					row.CustomHeight = null;

				}
				xw.WriteStartElement(row);
			    foreach (BiffCellBase cellRecord in r.BiffCells)
			    {
			        WriteCell(xw, cellRecord, cell);
			    }
			    xw.WriteEndElement();
			}
			xw.WriteEndElement();

		}

		/// <summary>
		/// write the columns XML block
		/// </summary>
		/// <param name="xw">target writer</param>
		/// <param name="columns">collection of column info objects</param>
		private void WriteColumns(OpenXmlWriter xw, ColumnInfoCollection columns)
		{
			if (columns == null)
			{
				return;
			}
			List<ColumnInfo> lst = new List<ColumnInfo>();
			// Compact fills the list with the entries to write. When it leaves the list empty, no
			// cols element is written at all.
			columns.Compact(lst);
			if (lst.Count == 0)
			{
				return;
			}
			DocumentFormat.OpenXml.Spreadsheet.Columns cols = new DocumentFormat.OpenXml.Spreadsheet.Columns();
			// A single Column element is reused, because WriteSingleColumn overwrites all four
			// attributes it sets for each record.
			DocumentFormat.OpenXml.Spreadsheet.Column col = new DocumentFormat.OpenXml.Spreadsheet.Column();
			
            xw.WriteStartElement(cols);
			foreach (ColumnInfo record in lst)
			{
				WriteSingleColumn(col, record);
				xw.WriteElement(col);
			}
			xw.WriteEndElement();
		}

		internal static void WriteSingleColumn(Column col, ColumnInfo record)
		{
			// Min and Max are the same, so each element covers one column. The width is divided by
			// 256 and rounded to three decimals. For example, 2560 becomes 10.
			col.Min = (uint)(record.firstColumn + 1);
			col.Max = (uint)(record.firstColumn + 1);
			col.Width = System.Math.Round(record.width / 256.0, 3);
			col.CustomWidth = true;
		}

		/// <summary>
		/// write the merges areas XML block
		/// </summary>
		/// <param name="xw">target writer</param>
		/// <param name="merged">collection of merged areas</param>
		private void WriteMergeCells(OpenXmlWriter xw, System.Collections.Generic.IList<MergeArea> merged)
		{
			if (merged == null)
			{
				return;
			}
			int ic = merged.Count;

			if (ic == 0)
			{
				return;
			}
			// The merge count is written as an attribute before the streamed children, so it must
			// equal the number of merge areas written.
			xw.WriteStartElement(new MergeCells(){ Count = (uint)ic });
			for (int i = 0; i < ic; i++)
			{
				MergeArea merge = merged[i];
                xw.WriteElement(new MergeCell() {
                    Reference = GetRange(
                        merge.ColumnFrom, merge.RowFrom,
                        merge.ColumnTo, merge.RowTo) });
			}
			xw.WriteEndElement();
		}

		private void WriteBreaks(OpenXmlWriter xw, PageBreaks breaks, bool horz)
		{
			int count = breaks.Count;
			if (count == 0)
			{
				return;
			}
			// Horizontal breaks go into rowBreaks and vertical breaks into colBreaks. Both counts
			// are set to the number of breaks, and every break is marked manual.
			PageBreakType pagebreak = !horz ? (PageBreakType) new ColumnBreaks() : new RowBreaks();
			pagebreak.Count = pagebreak.ManualBreakCount = (uint) count;
			xw.WriteStartElement(pagebreak);
			for (int i = 0; i < count; i++)
			{
				PageBreaks.PageBreak brk = breaks[i];
				var br = new Break();
				br.Id = (uint) brk.priority;
				br.Min = (uint) brk.secStart;
				br.Max = (uint)brk.secEnd;
				br.ManualPageBreak = true;
				xw.WriteElement(br);
			}
			xw.WriteEndElement();
		}

        private void WriteCell(OpenXmlWriter xw, BiffCellBase cr, Cell cell)
        {
            // The shared Cell object is rewritten for each record. DataType and StyleIndex are
            // reset to null in their default cases so that values from the previous cell do not
            // leak.
            cell.CellReference = GetCellName(cr.Column, cr.ParentRow.RowNumber);
	        if (cr.CellValueType != CellValueTypes.Blank)
	        {
		        cell.DataType = _dataTypes[(int)cr.CellValueType];
			}
	        else
	        {
		        cell.DataType = null;
	        }

	        var code = cr as BiffLabelCell;
            CellValue cellValue = null;
	        // Label cells always get a value: their shared-string code text. Other cells get a
	        // value only when Value is non-empty. A cell with no value is written as an empty
	        // element that still carries its reference and style.
	        if (code != null || !string.IsNullOrEmpty(cr.Value))
	        {
                cellValue = code != null
                    ? _sharedStrings[code.SharedStringIndex]
		            : new CellValue(cr.Value);
	        }

            int xfIndex = GetStyleIndex(cr.XFIndex);
            // Only positive style indexes are written. Index 0 is the default format, and -1 from
            // GetStyleIndex means the index could not be mapped, so both leave the attribute
            // absent.
            if (xfIndex > 0)
            {
                cell.StyleIndex = (uint)xfIndex;
			}
            else
            {
                cell.StyleIndex = null;
            }
            if (cellValue != null)
            {
                xw.WriteStartElement(cell);
                xw.WriteElement(cellValue);
                xw.WriteEndElement();
			}
            else
            {
                xw.WriteElement(cell);
            }
        }

		private void WriteImagesRef(OpenXmlWriter xw, WorksheetPart workSheet, int ordinarySheetNumber, DDSheet ddsheet)
		{
			IList<ObjectImage> images = ddsheet.imagesList;
			IList<LineObject> lines = ddsheet.m_linelist;
			
			// A drawing part is created only when the sheet has at least one image or line. The
			// same "rDrawing" id is used for the relationship and for the drawing element that
			// refers to it.
			if ((images == null || images.Count == 0) && (lines == null || lines.Count == 0))
			{
				return;
			}
            
			string id = R_DRAWING_PREFIX + ordinarySheetNumber;
			var dp = workSheet.AddNewPart<DrawingsPart>(id);
		    var worksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
		    // Images are appended to the drawing before lines. The drawing is saved to its part
		    // before the reference is written, so the part has content when the package closes.
		    WriteImages(dp, worksheetDrawing, images, ordinarySheetNumber, ddsheet);
			WriteLines(worksheetDrawing, lines, ddsheet);
		    worksheetDrawing.Save(dp);
			xw.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Drawing() { Id = id });
		}

		private void WriteLines(DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing wsd, IList<LineObject> lines, DDSheet ddsheet)
		{
			if(lines == null || lines.Count == 0)
			{
				return;
			}
			int ic=lines.Count;
			LineObject line;
			const int C_PT2EMU = 12700;
			for(int i=0;i<ic;i++)
			{
				line=lines[i];
				// Lines whose style is OldTransparent are skipped entirely. The line's index in
				// the source list still names and numbers the ones that are written.
				LineStyles lineStyle=(LineStyles)line.biff8linestyle;
				if(lineStyle==LineStyles.OldTransparent)
				{
					continue;
				}
				string _lineName;
				_lineName="line"+i;
				ObjectDirection _dir=(ObjectDirection)line.tail.iqu;
				var twoCellAnchor = new DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor();
				// The anchor behaviour follows the grbit flags: fMove gives OneCell, and neither
				// flag gives Absolute. With only fAutoSize set, EditAs is left absent.
				if(line.head.grbit.fMove)
				{
					twoCellAnchor.EditAs=DocumentFormat.OpenXml.Drawing.Spreadsheet.EditAsValues.OneCell;
				}
				else if(!line.head.grbit.fMove && !line.head.grbit.fAutoSize)
				{
					twoCellAnchor.EditAs=DocumentFormat.OpenXml.Drawing.Spreadsheet.EditAsValues.Absolute;
				}
				var from=new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker();
				from.ColumnId=new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(line.head.colL.ToString ());
				from.ColumnOffset=new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset((GetXOffset(line.head.colL,line.head.dxL,ddsheet)));			
				from.RowId=new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(line.head.rwT.ToString ());
				from.RowOffset=new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset((GetYOffset(line.head.rwT,line.head.dyT,ddsheet)));

				var to=new DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker();
				to.ColumnId=new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(line.head.colR.ToString ());
				to.ColumnOffset=new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset((GetXOffset(line.head.colR,line.head.dxR,ddsheet)));
				to.RowId=new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(line.head.rwB.ToString ());
				to.RowOffset=new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset((GetYOffset(line.head.rwB,line.head.dyB,ddsheet)));

				twoCellAnchor.FromMarker=from;
				twoCellAnchor.ToMarker=to;

                var shape = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Shape();

                var nonVisualShapeProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualShapeProperties();
				var nonVisualDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties
				{
					Id = (uint)i, Name = _lineName
				};
				var nonVisualShapeDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualShapeDrawingProperties();
				var shapeLocks = new DocumentFormat.OpenXml.Drawing.ShapeLocks();
				nonVisualShapeDrawingProperties.Append(shapeLocks);

				nonVisualShapeProperties.Append(nonVisualDrawingProperties);
				nonVisualShapeProperties.Append(nonVisualShapeDrawingProperties);
                var spPr = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties();
				var transf=new DocumentFormat.OpenXml.Drawing.Transform2D();
				// Flips select which diagonal of the anchor box the line follows. Any direction
				// not listed keeps both flips unset.
				switch(_dir)
				{
					case ObjectDirection.UpperLeftToLowerRight:
					{
						transf.VerticalFlip=true;
						transf.HorizontalFlip=true;
						break;
					}
					case ObjectDirection.UpperRightToLowerLeft:
					{
						transf.VerticalFlip=true;
						transf.HorizontalFlip=false;
						break;
					}
					case ObjectDirection.LowerLeftToUpperRight:
					{
						transf.VerticalFlip=false;
						transf.HorizontalFlip=true;
						break;
					}
				}//end switch
				var prstGeom=new DocumentFormat.OpenXml.Drawing.PresetGeometry();
				prstGeom.Preset=DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Line;
				var avLst=new DocumentFormat.OpenXml.Drawing.AdjustValueList();
				prstGeom.Append(avLst);

				var noFill=new DocumentFormat.OpenXml.Drawing.NoFill();

				var ln=new DocumentFormat.OpenXml.Drawing.Outline();
				// The weight is multiplied by 12700, which is the number of EMUs in a point. For
				// example, a weight of 2 gives a width of 25400.
				ln.Width=line.biff8lineweight * C_PT2EMU;
				if(lineStyle==LineStyles.RoundDot)
				{
					ln.CapType=DocumentFormat.OpenXml.Drawing.LineCapValues.Round;
				}
				var solidFill=new DocumentFormat.OpenXml.Drawing.SolidFill();
				var rgbColorModelHex=new DocumentFormat.OpenXml.Drawing.RgbColorModelHex();
				// The colour is formatted as eight ARGB hexadecimal digits, and the alpha pair is
				// dropped. For example, FF00FF00 becomes "00FF00".
				rgbColorModelHex.Val=new DocumentFormat.OpenXml.HexBinaryValue(GetColor(line.colorIndex).ToArgb().ToString("X8").Substring(2));
				solidFill.Append(rgbColorModelHex);
				ln.Append(solidFill);
				var prstDash=new DocumentFormat.OpenXml.Drawing.PresetDash();
				prstDash.Val=SheetConversions.ToPresetLineDash(lineStyle);
				ln.Append(prstDash);
				var round=new DocumentFormat.OpenXml.Drawing.Round();
				ln.Append(round);
				LineArrowHeadStyles headArrowStyle=(LineArrowHeadStyles)line.ah.startstyle;
				if(headArrowStyle!=LineArrowHeadStyles.None_LineArrowHead)
				{
					var headEnd= new DocumentFormat.OpenXml.Drawing.HeadEnd();
					headEnd.Type = (EnumValue<DocumentFormat.OpenXml.Drawing.LineEndValues>)SheetConversions.ToLineEndValue(headArrowStyle);
					headEnd.Width = StyleValueConverters.ToLineEndWidthValues(line.ah.startwidth);
					headEnd.Length = StyleValueConverters.ToLineEndLengthValues(line.ah.startlength);
					ln.Append(headEnd);
				}
				LineArrowHeadStyles tailArrowStyle=(LineArrowHeadStyles)line.ah.endstyle;
				if(tailArrowStyle!=LineArrowHeadStyles.None_LineArrowHead)
				{
					var tailEnd=new DocumentFormat.OpenXml.Drawing.TailEnd();
					tailEnd.Type = (EnumValue<DocumentFormat.OpenXml.Drawing.LineEndValues>)SheetConversions.ToLineEndValue(tailArrowStyle);
					tailEnd.Width = StyleValueConverters.ToLineEndWidthValues(line.ah.endwidth);
					tailEnd.Length = StyleValueConverters.ToLineEndLengthValues(line.ah.endlength);
					ln.Append(tailEnd);
				}

				// Children are appended in DrawingML order: transform, geometry, fill, then
				// outline. Inside the outline, the fill, dash, join and arrow ends are also kept
				// in schema order.
				spPr.Append(transf);
                spPr.Append(prstGeom);
                spPr.Append(noFill);
                spPr.Append(ln);

				shape.Append(nonVisualShapeProperties);
				shape.Append(spPr);

				twoCellAnchor.Append(shape);
				twoCellAnchor.Append(new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData());
				wsd.Append(twoCellAnchor);
			}//end for lines
		}


		private void WriteImages(DrawingsPart dp, DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing wsd, IList<ObjectImage> images, int sheetIndex, DDSheet ddsheet)
		{
			if (images == null || images.Count == 0)
			{
				return;
			}
			int count = images.Count;
			// 914400 is the number of EMUs in an inch. The image dimensions are divided by 1440
			// and multiplied by it, so a width of 1440 becomes 914400 EMUs.
			const float emuranges = 914400;
			var		hash2image = new Dictionary<string, string>();
			for (int drawingIndex = 0; drawingIndex < count; drawingIndex++)
			{
				string id = string.Format("image{0}_{1}", sheetIndex.ToString(), drawingIndex.ToString());
				var objectImage = images[drawingIndex];
				// Images are deduplicated by their CRC bytes. The first image with a given CRC
				// gets an image part named "image{sheet}_{index}", and later matches reuse that
				// part's relationship id instead of storing the bytes again.
				string picHash = SheetConversions.JoinBytes(objectImage.GetCRC(), ",");
				string imageRId;

				if (!hash2image.ContainsKey(picHash))
				{
				    var imagePart = dp.AddImagePart(SheetConversions.ToImagePartType(objectImage.ImageType), id);
                    using (var imageStream = new MemoryStream(objectImage.pmf))
                    {
                        imagePart.FeedData(imageStream);
                    }
                    hash2image.Add(picHash, id);
                    imageRId = id;
				}
				else
				{
					imageRId = hash2image[picHash];
				}

				var imageNonVisualDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties
				{
					Id = (uint) drawingIndex,
					Name = id
				};
				WriteHyperLinkReference(imageNonVisualDrawingProperties, dp, objectImage, drawingIndex);
				var imageNonVisualPictureDrawingProperties = new DocumentFormat.OpenXml.Drawing.PictureLocks() {NoChangeAspect = true};
				var imageNonVisualPictureProperties =new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties
				{
					NonVisualDrawingProperties = imageNonVisualDrawingProperties,
					NonVisualPictureDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties
				    {
				        PictureLocks = imageNonVisualPictureDrawingProperties
				    }
				};

				var imageFill = new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill();
				var imageBlip = new DocumentFormat.OpenXml.Drawing.Blip {Embed = imageRId};
				imageFill.Blip = imageBlip;
				WriteCropRectangle(imageFill, objectImage);
				var imageStretch = new DocumentFormat.OpenXml.Drawing.Stretch
				{
					FillRectangle = new DocumentFormat.OpenXml.Drawing.FillRectangle()
				};
				imageFill.AppendChild(imageStretch);

                var imageTransform2D = new DocumentFormat.OpenXml.Drawing.Transform2D();
				var imageOffset = new DocumentFormat.OpenXml.Drawing.Offset() { X = 0, Y = 0 };
				imageTransform2D.Offset = imageOffset;

				// If the image dimensions cannot be read, the exception is swallowed and the
				// transform keeps only its zero offset, with no extents.
				try
				{
					var image = new MemoryStream(objectImage.pmf);
					System.Drawing.SizeF dims = ImageDimensions.GetDimensions(image);
					var imageExtents = new DocumentFormat.OpenXml.Drawing.Extents();
					imageExtents.Cx = (long)(dims.Width * emuranges / 1440);
					imageExtents.Cy = (long)(dims.Height * emuranges / 1440);
					imageTransform2D.Extents = imageExtents;
				}
				catch
				{ // ignore invalid image
				}

				var shapeProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties();
				shapeProperties.BlackWhiteMode = DocumentFormat.OpenXml.Drawing.BlackWhiteModeValues.Auto;
				shapeProperties.Transform2D = imageTransform2D;
				var prstGeom = new DocumentFormat.OpenXml.Drawing.PresetGeometry();
				prstGeom.Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle;
				prstGeom.AdjustValueList = new DocumentFormat.OpenXml.Drawing.AdjustValueList();
				shapeProperties.AppendChild(prstGeom);

			    // The fill must come before the outline in shape properties, so WriteFillColor
			    // runs before WriteLineColor. Both come after the preset geometry.
			    WriteFillColor(shapeProperties, objectImage); // fillcolor
                WriteLineColor(shapeProperties, objectImage); // linecolor

                var picture = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture
                {
                    NonVisualPictureProperties = imageNonVisualPictureProperties,
                    BlipFill = imageFill,
                    ShapeProperties = shapeProperties
                };

				// Anchoring decides where the picture sits. For any anchor type other than
				// one-cell or two-cell, the picture is built but not added to the drawing.
				WriteAnchoring(wsd, ddsheet, objectImage, picture);
			}
		}

		internal static void WriteAnchoring(DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing drawing, DDSheet sheet, ObjectImage image, DocumentFormat.OpenXml.OpenXmlElement picture)
	    {
			DocumentFormat.OpenXml.OpenXmlElement anchor;
			switch (image.AnchorType)
			{
				case AnchorType.TwoCellAnchor:
					anchor = GetTwoCellAnchor(sheet, image);
					break;
				case AnchorType.OneCellAnchor:
					anchor = GetOneCellAnchor(sheet, image);
					break;
				default:
					return;
			}
			// Both anchor kinds need a clientData element after the anchored object.
			anchor.Append(picture, new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData());
			drawing.AppendChild(anchor);
		}

	    private static DocumentFormat.OpenXml.OpenXmlElement GetOneCellAnchor(DDSheet sheet, ObjectImage image)
		{
			return new DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor()
			{
				FromMarker = GetFromMarker(sheet, image),
				Extent = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent()
				{
					Cx = (long)SheetConversions.PixelsIntToEmus(image.displayWidth),
					Cy = (long)SheetConversions.PixelsIntToEmus(image.displayHeight)
				}
			};
		}

		private static DocumentFormat.OpenXml.OpenXmlElement GetTwoCellAnchor(DDSheet sheet, ObjectImage image)
		{
			var result = new DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor
			{
				FromMarker = GetFromMarker(sheet, image),
				ToMarker = GetToMarker(sheet, image)
			};

			// EditAs is set only when fAutoSize is off: OneCell when fMove is set, otherwise
			// Absolute.
			if (!image.head.grbit.fAutoSize)
			{
				result.EditAs = image.head.grbit.fMove
					? DocumentFormat.OpenXml.Drawing.Spreadsheet.EditAsValues.OneCell
					: DocumentFormat.OpenXml.Drawing.Spreadsheet.EditAsValues.Absolute;
			}
			return result;
		}

		private static DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker GetFromMarker(DDSheet sheet, ObjectImage image)
		{
			return new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker
			{
				ColumnId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(image.head.colL.ToString(CultureInfo.InvariantCulture)),
				ColumnOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset(GetXOffset(image.head.colL, image.head.dxL, sheet)),
				RowId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(image.head.rwT.ToString(CultureInfo.InvariantCulture)),
				RowOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset(GetYOffset(image.head.rwT, image.head.dyT, sheet))
			};
		}


		private static DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker GetToMarker(DDSheet sheet, ObjectImage image)
		{
			return new DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker
			{
				ColumnId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(image.head.colR.ToString(CultureInfo.InvariantCulture)),
				ColumnOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset(GetXOffset(image.head.colR, image.head.dxR, sheet)),
				RowId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(image.head.rwB.ToString(CultureInfo.InvariantCulture)),
				RowOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset(GetYOffset(image.head.rwB, image.head.dyB, sheet))
			};
		}

        private void WriteLineColor(DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties shapeProperties, ObjectImage image)
        {
            // No outline is written unless the line width is positive. The width is converted from
            // pixels to EMUs.
            if (image.lineWidth <= 0)
            {
                return;
            }

            var lineColor = GetColor(image.linecolorindex);

            var outline1 = new DocumentFormat.OpenXml.Drawing.Outline();
            outline1.Width = (int)SheetConversions.PixelsIntToEmus(image.lineWidth);
            var outline = outline1;
            var solidFill = new DocumentFormat.OpenXml.Drawing.SolidFill();
            var rgbColorModelHex = new DocumentFormat.OpenXml.Drawing.RgbColorModelHex
            {
                Val = new DocumentFormat.OpenXml.HexBinaryValue(lineColor.ToArgb().ToString("X6").Substring(2))
            };
            solidFill.Append(rgbColorModelHex);
            var presetDash = new DocumentFormat.OpenXml.Drawing.PresetDash { Val = SheetConversions.ToImageLineDash((ImageLineStyle)image.tail.lns) };
            outline.Append(solidFill);
            outline.Append(presetDash);
            shapeProperties.Append(outline);
        }

        private void WriteFillColor(DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties shapeProperties, ObjectImage image)
        {
            // A fill is written only when tail.fls equals 1 and the colour is not Transparent.
            if (image.tail.fls != 1)
            {
                return;
            }
            var fillColor = GetColor(image.backcolorindex);
            if (fillColor != System.Drawing.Color.Transparent)
            {
                DocumentFormat.OpenXml.Drawing.RgbColorModelHex rgbColorModelHex = new DocumentFormat.OpenXml.Drawing.RgbColorModelHex();
                rgbColorModelHex.Val = new DocumentFormat.OpenXml.HexBinaryValue(fillColor.ToArgb().ToString("X6").Substring(2));

                if (fillColor.A != 255) // if alpha channel is defined
                {
                    DocumentFormat.OpenXml.Drawing.Alpha alpha = new DocumentFormat.OpenXml.Drawing.Alpha();
                    // Alpha is expressed on a scale of 100000 using integer arithmetic. For
                    // example, A = 128 gives 12800000 / 255 = 50196.
                    alpha.Val = fillColor.A * 100000 / 255;
                    rgbColorModelHex.Append(alpha);
                }
                DocumentFormat.OpenXml.Drawing.SolidFill solidFill = new DocumentFormat.OpenXml.Drawing.SolidFill();
                solidFill.RgbColorModelHex = rgbColorModelHex;
                shapeProperties.Append(solidFill);
            }
        }

		/// <summary>
		/// Writes the crop rectangle of the image into the blip fill.
		/// </summary>
		/// <param name="blipFill">target blip fill</param>
		/// <param name="image">image to crop</param>
		private void WriteCropRectangle(DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill blipFill, ObjectImage image)
		{
			// A source rectangle is written only when at least one side is cropped. Each crop
			// fraction is multiplied by 100000. For example, 0.25 becomes 25000, and zero sides
			// are left absent.
			if (image.cropFromTop != 0 || image.cropFromBottom != 0 || image.cropFromLeft != 0 || image.cropFromRight != 0)
			{
				var sourceRectangle = new DocumentFormat.OpenXml.Drawing.SourceRectangle();
				if (image.cropFromTop != 0)
				{
					sourceRectangle.Top = (int)(image.cropFromTop * 100000);
				}
				if (image.cropFromBottom != 0)
				{
					sourceRectangle.Bottom = (int)(image.cropFromBottom * 100000);
				}
				if (image.cropFromLeft != 0)
				{
					sourceRectangle.Left = (int)(image.cropFromLeft * 100000);
				}
				if (image.cropFromRight != 0)
				{
					sourceRectangle.Right = (int)(image.cropFromRight * 100000);
				}
				blipFill.SourceRectangle = sourceRectangle;
			}
		}

		private void WriteHyperLinkReference(DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties nonVisualDrawingProperties, OpenXmlPart part, ObjectImage image, int drawingIndex)
		{
			if (!string.IsNullOrEmpty(image.m_hyperlink))
			{
				DocumentFormat.OpenXml.Drawing.HyperlinkOnClick nonVisualDrawingHyperlinkOnClick = new DocumentFormat.OpenXml.Drawing.HyperlinkOnClick();
				nonVisualDrawingProperties.HyperlinkOnClick = nonVisualDrawingHyperlinkOnClick;
				Uri uri = GetUri(image.m_hyperlink);

				if (uri != null)
				{
					// The relationship is added to the drawing part, so the "rHyperlink" ids here
					// are separate from the worksheet's own hyperlink ids.
					string rId = R_HYPERLINK_PREFIX + drawingIndex;
					part.AddHyperlinkRelationship(uri, true, rId);
					nonVisualDrawingHyperlinkOnClick.Id = (StringValue)rId;
				}
				else
				{
					nonVisualDrawingHyperlinkOnClick.Tooltip = GrapeCity.SpreadBuilder.Resources.InvalidUriError; //Hyperlink could not be created.
				}
			}
		}

		/// <summary>
		/// Scales the column's width in EMUs by offset / 1024. For example, a column 1,000,000 EMUs
		/// wide with offset 512 gives "500000". The result is rounded to a whole number before it
		/// is formatted.
		/// </summary>
		private static string GetXOffset(int column, int offset, DDSheet xlsSheet)
		{
			float width = SheetConversions.ColumnWidthToEmus(xlsSheet.ColInfos.GetColumnWidth((short)column),
				xlsSheet.ParentSheets.OwnerBook.PixelsPerChar);
			width = (int)Math.Round(width * (offset / 1024.0f));
			return width.ToString();
		}
		/// <summary>
		/// Scales the row height, converted with TwipsToEmus, by offset / 256, so an offset of 256
		/// spans the full row and 128 spans half of it.
		/// </summary>
		private static string GetYOffset(int row, int offset, DDSheet xlsSheet)
		{
			float width = SheetConversions.TwipsToEmus(xlsSheet.GetRowHeight(row));
			width = (int)Math.Round(width * (offset / 256.0f));
			return width.ToString();
		}
	}
}

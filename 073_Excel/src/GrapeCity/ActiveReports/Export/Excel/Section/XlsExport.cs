/*
 * Converts a paged section document into a SpreadBuilder workbook and saves it to a file or a
 * stream as an Excel file. Each page is first turned into page items. The top, bottom, left and
 * right edges of those items are hashed into layout rows and layout columns. Rows and columns are
 * then sized, and thin ones are merged away. ExportPageInternal walks the resulting row and column
 * grid and writes cells with row and column spans. With MultiSheet each page gets its own sheet
 * and column grid; otherwise all pages share one sheet and one merged column set, stacked one
 * below another with horizontal page breaks between them. After the pages are written, image
 * offsets are adjusted and each sheet's page break lists are cut to the limit for the file format.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Excel.Section.InternalC;
using GrapeCity.ActiveReports.Export.Html;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.SpreadBuilder;
using CplOnlyAttribute = GrapeCity.ActiveReports.PageReportModel.CplOnlyAttribute;

namespace GrapeCity.ActiveReports.Export.Excel.Section
{
	// SpreadBuilder.Workbook and the like name GrapeCity.SpreadBuilder, not GrapeCity.ActiveReports.SpreadBuilder.
	using SpreadBuilder = GrapeCity.SpreadBuilder;

	/// <summary>
	/// Export options are plain properties read at the moment CreateWorkbook runs, so changing them
	/// between Export calls affects only later calls; every call builds a new workbook.
	/// </summary>
	[LocalizedDescription("Description_XlsExport")]
	[ToolboxItem(false)]
	public sealed class XlsExport : Component, IDocumentExport
	{
		/// <summary>
		/// Converts page margins from inches to points for the sheet page setup; for example, a 0.5
		/// inch margin becomes 36 points.
		/// </summary>
		private const int PointsPerInch = 72;

		/// <summary>
		/// Default height of an Excel row in inches.
		/// </summary>
		internal const float DefaultXlRowHeightInches = 0.17708f;
		#region private variables

		/// <summary>
		/// When true, ExportPageInternal inserts no filler rows for vertical gaps and writes no
		/// cells for empty rows; with cell merging on it also switches row heights from position
		/// spacing to item contents.
		/// </summary>
		private const bool removeVerticalSpaceDefaultValue = false;
		private bool removeVerticalSpace = removeVerticalSpaceDefaultValue;

		/// <summary>
		/// Selects between one sheet per page with its own columns and a single sheet that holds
		/// every page on a shared column grid.
		/// </summary>
		private bool multiSheet = multiSheetDefaultValue;
		private const bool multiSheetDefaultValue = false;

		/// <summary>
		/// Copied to the workbook's SheetName before any sheet is added; naming of the individual
		/// sheets is left to SpreadBuilder.
		/// </summary>
		private const string sheetNameDefault = "Sheet";
		private string sheetName = sheetNameDefault;

		/// <summary>
		/// Read through CanUseCellMerging; it decides how row heights are set, whether rows are
		/// merged, and whether cells covered by a column span are written one by one.
		/// </summary>
		private bool useCellMerging = useCellMergingDefaultValue;
		private const bool useCellMergingDefaultValue = false;

		private FileFormat fileFormat = fileFormatDefaultValue;
		private const FileFormat fileFormatDefaultValue = FileFormat.Xls97Plus;

		/// <summary>
		/// In inches, the unit of page item bounds. Without cell merging, a row below this height
		/// is merged into a neighbour; with cell merging, it is raised to this height or removed if
		/// it is empty.
		/// </summary>
		private const float minRowHeightDefaultValue = 0.1f;
		private float minRowHeight = minRowHeightDefaultValue;

		/// <summary>
		/// In inches; SetColWidthsAndMergeColumns removes empty columns narrower than this and
		/// folds narrow columns that hold items into the column to their right.
		/// </summary>
		private const float minColumnWidthDefaultValue = 0.1f;
		private float minColumnWidth = minColumnWidthDefaultValue;

		/// <summary>
		/// Passed to every written row through SetRowAutoSize and to each sheet's FixImageOffset.
		/// </summary>
		private bool autoRowHeight = autoRowHeightDefaultValue;
		private const bool autoRowHeightDefaultValue = false;

		private const bool displayGridLinesDefaultValue = true;
		private bool displayGridLines = displayGridLinesDefaultValue;

		private bool _pagination = true;
		private OpenXmlStandard _openXmlStandard = OpenXmlStandard.Transitional;

		/// <summary>
		/// Bit flags tested with TweakTools.IsTweakSet; they turn on debug forms and sheets,
		/// disable row or column merging, or enable overlap removal.
		/// </summary>
		private int tweak = 0;

		private XlsSecurity _security;
		private XlsPageSettings _pageSettings;
		private bool _useDefaultPalette = false;
		/// <summary>
		/// Per-sheet page break limits applied by FixSheetsPageBreaks after the workbook is built;
		/// breaks past these counts are dropped.
		/// </summary>
		private const int XLS_MAX_HPB_COUNT = 1026;
		private const int XLSX_MAX_HPB_COUNT = 1022;
		private const int XLS_MAX_VPB_COUNT = 255;
		private const int XLSX_MAX_VPB_COUNT = 1023;

		#endregion

		#region public properties


		/// <summary>
		/// Gets the or sets tweak flags that can be OR'ed together/>
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[LocalizedDescription("Desc_XlsExport_Tweaks")]
		public int Tweak
		{
			get
			{
				return tweak;
			}
			set
			{
				tweak = value;
			}
		}

		/// <summary>
		/// Specifies how the height of a row is set: true if the height is not automatically determined by the row's contents, and false otherwise. If true is specified, then the row's custom height property is used. If false is specified, then ActiveReports sets the row's height to the minRowHeight or the height of the row's contents (which height is bigger).
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_AutoRowHeight")]
		[DefaultValue(autoRowHeightDefaultValue)]
		public bool AutoRowHeight
		{
			get
			{
				return autoRowHeight;
			}
			set
			{
				autoRowHeight = value;
			}
		}

		/// <summary>
		/// In inches and compared directly with layout row heights.
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_MinRowHeight")]
		[DefaultValue(minRowHeightDefaultValue)]
		public float MinRowHeight
		{
			get
			{
				return minRowHeight;
			}
			set
			{
				minRowHeight = value;
			}
		}


		/// <summary>
		/// In inches and compared directly with computed layout column widths.
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_MinColumnWidth")]
		[DefaultValue(minColumnWidthDefaultValue)]
		public float MinColumnWidth
		{
			get
			{
				return minColumnWidth;
			}
			set
			{
				minColumnWidth = value;
			}
		}

		/// <summary>
		/// Pixels per character. Default value 7.4
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(7.4f)]
		public float PixelsPerChar { get; set; } = 7.4f;

		/// <summary>
		/// نوع فایل اکسل حاصل
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_FileFormat")]
		[DefaultValue(fileFormatDefaultValue)]
		public FileFormat FileFormat
		{
			get
			{
				return fileFormat;
			}
			set
			{
				fileFormat = value;
			}
		}

		/// <summary>
		/// XLS paging
		/// </summary>
		[CplOnly]
		[LocalizedDescription("Desc_XlsExport_Pagination")]
		public bool Pagination
		{
			get
			{
				return _pagination;
			}
			set
			{
				_pagination = value;
			}
		}

		/// <summary>
		/// OpenXmlStandard
		/// </summary>
		[DefaultValue(OpenXmlStandard.Transitional)]
		[LocalizedDescription("Desc_XlsExport_OpenXmlStandard")]
		public OpenXmlStandard OpenXmlStandard
		{
			get
			{
				return _openXmlStandard;
			}
			set
			{
				_openXmlStandard = value;
			}
		}

		/// <summary>
		/// Whether an XLSX archive should be compressed or stored.
		/// </summary>
		[DefaultValue(true)]
		[LocalizedDescription("Desc_XlsExport_UseCompression")]
		public bool UseCompression { get; set; } = true;

		/// <summary>
		/// زمانی که خاصیت روبرو false باشد فضای یک سطر و یا بیشتر در خروجی پر می شود np.
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_RemoveVerticalSpace")]
		[DefaultValue(removeVerticalSpaceDefaultValue)]
		public bool RemoveVerticalSpace
		{
			get
			{
				return removeVerticalSpace;
			}
			set
			{
				removeVerticalSpace = value;
			}
		}

		/// <summary>
		/// زمانی که سلول ها ادغام شوند و به خدارا صورت واحد نمایش داده شوند .
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_UseCellMerging")]
		[DefaultValue(useCellMergingDefaultValue)]
		public bool UseCellMerging
		{
			get
			{
				return useCellMerging;
			}
			set
			{
				useCellMerging = value;
			}
		}

		/// <summary>
		/// When true, each page gets its own sheet set to print as one page tall and one page wide.
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_MultiSheet")]
		[DefaultValue(multiSheetDefaultValue)]
		public bool MultiSheet
		{
			get
			{
				return multiSheet;
			}
			set
			{
				multiSheet = value;
			}
		}

		[LocalizedDescription("Desc_XlsExport_SheetName")]
		[DefaultValue(sheetNameDefault)]
		public string SheetName
		{
			get
			{
				return sheetName;
			}
			set
			{
				sheetName = value;
			}
		}

		[LocalizedDescription("Desc_XlsExport_DisplayGridLines")]
		[DefaultValue(displayGridLinesDefaultValue)]
		public bool DisplayGridLines
		{
			get
			{
				return this.displayGridLines;
			}
			set
			{
				this.displayGridLines = value;
			}
		}

		/// <summary>
		/// There is no setter; the instance is created in the constructor, and its members are
		/// copied to the workbook at each export.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDescription("Desc_XlsExport_Security")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public XlsSecurity Security
		{
			get
			{
				return _security;
			}
		}

		/// <summary>
		/// Supplies the paper kind and an optional orientation that overrides each page's own
		/// orientation.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDescription("Desc_XlsExport_PageSettings")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public XlsPageSettings PageSettings
		{
			get
			{
				return _pageSettings;
			}
		}

		/// <summary>
		/// Copied to the workbook's UseDefaultPalette at each export.
		/// </summary>
		[LocalizedDescription("Desc_XlsExport_UseDefaultPalette")]
		[DefaultValue(false)]
		public bool UseDefaultPalette
		{
			get
			{
				return this._useDefaultPalette;
			}
			set
			{
				this._useDefaultPalette = value;
			}
		}

		#endregion

		/// <summary>
		/// Used as the single switch for the cell-merging path, both in the layout settings passed
		/// to PageItemFactory and in ExportPageInternal.
		/// </summary>
		private bool CanUseCellMerging
		{
			get
			{
				if (!useCellMerging)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Creates the objects behind the read-only Security and PageSettings properties, so
		/// neither is null on a new instance.
		/// </summary>
		public XlsExport()
		{
			_security = new XlsSecurity();
			_pageSettings = new XlsPageSettings();
			_useDefaultPalette = false;
			UseCompression = true;
		}

		/// <summary>
		/// تبدیل و ذخیره فایل با فرمت الکسل
		/// Exports sections document to xls format.
		/// </summary>
		/// <param name="document">The document that should be converted to xls</param>
		/// <param name="filePath">Name of the new file</param>
		public void Export(SectionDocument document, string filePath)
		{
			Export(document, filePath, string.Empty);
		}

		/// <summary>
		/// تبدیل و ذخیره فایل با فرمت اکسل
		/// Exports sections document to xls format.
		/// </summary>
		/// <param name="document">The document that should be converted to xls</param>
		/// <param name="filePath">Name of the new file</param>
		/// <param name="pageRange">Pages to be processed</param>
		public void Export(SectionDocument document, string filePath, string pageRange)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			if (filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}

			// An empty path is rejected with ArgumentException, separately from the null check.
			if (filePath.Length < 1)
			{
				throw new ArgumentException("filePath");
			}

			var workBook = CreateWorkbook(document, pageRange);

			// With MultiSheet set and no pages in the range, no sheet is added, so nothing is
			// saved and no file is created.
			if (workBook?.Sheets != null && workBook.Sheets.Count < 1)
				return;

			workBook.Save(filePath);
		}

		/// <summary>
		/// تبدیل و ذخیره فایل با فرمت اکسل به صورت استریم
		/// Exports sections document to xls format.
		/// </summary>
		/// <param name="document">The document that should be converted to xls</param>
		/// <param name="outputStream">Destination stream</param>
		public void Export(SectionDocument document, Stream outputStream)
		{
			Export(document, outputStream, string.Empty);
		}

		/// <summary>
		/// تبدیل و ذخیره فایل با فرمت اکسل به صورت استریم
		/// Exports sections document to xls format.
		/// </summary>
		/// <param name="document">The document that should be converted to xls</param>
		/// <param name="outputStream">Destination stream</param>
		/// <param name="pageRange">Pages to be processed</param>
		public void Export(SectionDocument document, Stream outputStream, string pageRange)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			if (outputStream == null)
			{
				throw new ArgumentNullException("outputStream");
			}

			var workBook = CreateWorkbook(document, pageRange);

			// Same empty-workbook rule as the file overload: when there are no sheets, nothing is
			// written to the stream.
			if (workBook?.Sheets != null && workBook.Sheets.Count < 1)
				return;

			workBook.Save(outputStream);
		}

		/// <summary>
		/// Builds the whole workbook in memory. The measureString callback lets SpreadBuilder
		/// measure text through the document's own text layout service instead of a system font
		/// measurer. After the pages are laid out and written, OnWorkbookCreated runs the
		/// post-processing passes.
		/// </summary>
		internal SpreadBuilder.Workbook CreateWorkbook(SectionDocument document, string pageRange)
		{
			var workBook = new SpreadBuilder.Workbook(measureString: (text, measurementParams) =>
			{
				var style = Document.Drawing.FontStyle.Regular;
				if (measurementParams.FontBold)
					style |= Document.Drawing.FontStyle.Bold;
				if (measurementParams.FontItalic)
					style |= Document.Drawing.FontStyle.Italic;

				var fnt = new Document.Drawing.Font(measurementParams.FontName, measurementParams.FontSize, style);
				// Text is laid out without wrapping but with multiple lines; a MaxWidth of 0 is
				// passed as int.MaxValue, meaning unlimited width.
				var res = document.TextLayoutService.Layout(text, fnt, measurementParams.MaxWidth == 0 ? int.MaxValue : measurementParams.MaxWidth, new GrapeCity.ActiveReports.Core.Document.TextLayoutParams() { WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap, EnableKinsoku = false, MultiLine = true });
				// The layout size is in inches, and multiplying by 96 gives pixels; for example,
				// text 0.25 inch tall measures 24 pixels.
				return new SizeF(res.Size.Width * 96, res.Size.Height * 96);
			})
			{
				// A PixelsPerChar of zero or less is replaced by the 7.4 default, so character
				// widths never come out zero or negative.
				FileFormat = FileFormat,
				OpenXmlStandard = _openXmlStandard,
				UseCompression = UseCompression,
				PixelsPerChar = PixelsPerChar > 0 ? PixelsPerChar : 7.4f
			};
			// Page range filtering happens before any layout, so pages outside the range produce
			// neither sheets nor rows.
			var filteredDocument = FilteredDocumentFactory.FilterByPageRange(FilteredDocumentFactory.ConvertToFilteredDocument(document), pageRange);
			// The paper kind is resolved once from the unfiltered document and applied to every
			// sheet.
			ExportDocumentToWorkbook(filteredDocument, workBook, _pageSettings.GetPaperKind(document), document.TextLayoutService, document.ImageConverterService, document.FontResolver, document.CompatibilityMode);
			OnWorkbookCreated(workBook);
			return workBook;
		}

		/// <summary>
		/// Runs only after every page has been written, because both passes walk the finished
		/// sheets.
		/// </summary>
		private void OnWorkbookCreated(SpreadBuilder.Workbook workbook)
		{
			FixSheetsImageOffset(workbook);
			FixSheetsPageBreaks(workbook);
		}

		/// <summary>
		/// The limits come from this exporter's fileFormat, which is the same value assigned to the
		/// workbook in CreateWorkbook.
		/// </summary>
		internal void FixSheetsPageBreaks(SpreadBuilder.Workbook workbook)
		{
			var maxHPBCount = GetMaxHorizontalPageBreaksCount(fileFormat);
			var maxVPBCount = GetMaxVerticalPageBreaksCount(fileFormat);
			foreach (SpreadBuilder.DDSheet sheet in workbook.Sheets)
			{
				FixPageBreaks(sheet.PageBreaksHorizontal, maxHPBCount);
				FixPageBreaks(sheet.PageBreaksVertical, maxVPBCount);
			}
		}

		/// <summary>
		/// Only FileFormat.Xlsx selects the XLSX limit; every other format value falls to the
		/// default branch and gets the XLS limit.
		/// </summary>
		private static int GetMaxHorizontalPageBreaksCount(FileFormat version)
		{
			switch (version)
			{
				case FileFormat.Xlsx:
					return XLSX_MAX_HPB_COUNT;
				default:
					return XLS_MAX_HPB_COUNT;
			}
		}

		/// <summary>
		/// Same split as the horizontal limit: Xlsx gets 1023, and any other format gets 255.
		/// </summary>
		private static int GetMaxVerticalPageBreaksCount(FileFormat version)
		{
			switch (version)
			{
				case FileFormat.Xlsx:
					return XLSX_MAX_VPB_COUNT;
				default:
					return XLS_MAX_VPB_COUNT;
			}
		}

		/// <summary>
		/// Removes entries from the end until Count equals maxCount, so the earliest breaks are
		/// kept. For example, 1030 breaks with a limit of 1026 lose indices 1029 down to 1026. When
		/// Count is at or below the limit, the loop does not run.
		/// </summary>
		private void FixPageBreaks(SpreadBuilder.PageBreaks pageBreaks, int maxCount)
		{
			for (int i = pageBreaks.Count - 1; i > maxCount - 1; i--)
				pageBreaks.Items.RemoveAt(i);
		}

		/// <summary>
		/// AutoRowHeight is passed along so each sheet can place its images for the row height mode
		/// in use.
		/// </summary>
		private void FixSheetsImageOffset(SpreadBuilder.Workbook workbook)
		{
			foreach (SpreadBuilder.DDSheet sheet in workbook.Sheets)
				sheet.FixImageOffset(AutoRowHeight);
		}

		public void Export(Document.SectionDocument document, IOutputHtml outputHandler, string pageRange)
		{
			throw new NotImplementedException("Go, do this with HtmlExport.");
		}

		/// <summary>
		/// Invoked with each page's items as soon as they are built, before sorting and overlap
		/// removal change their order or bounds.
		/// </summary>
		internal Action<PageItemCollection> PageItems_FOR_TESTS_ONLY { get; set; } // for tests only

		/// <summary>
		/// With no resolver, the factory reads GlobalFonts.Fonts through a delegate, so it sees the
		/// global font set as it is when queried; otherwise fonts come from the given resolver.
		/// </summary>
		private Core.Document.Drawing.Gc.IDocumentFontsFactory GetFontsFactory(IFontResolver fontResolver)
		{
			if (fontResolver == null)
				return new FontResolver.CustomDocumentFontsFactory(() => GlobalFonts.Fonts);
			else
				return new FontResolver.CustomDocumentFontsFactory(fontResolver);
		}

		private void ExportDocumentToWorkbook(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredDocument document, SpreadBuilder.Workbook workBook, PaperKind paperKind, GrapeCity.ActiveReports.Core.Document.ITextLayoutService textService, GrapeCity.ActiveReports.Core.Document.IImageConverterService imageConverterService, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
		{
			SpreadBuilder.DDSheet newSheet;

			var hasMorePages = true;
			var maxStartingRow = 0;

			// Security and palette settings go on the workbook before any sheet is added.
			workBook.Security.ProtectedBy = Security.ProtectedBy;
			workBook.UseDefaultPalette = _useDefaultPalette;

			workBook.SheetName = sheetName;
			workBook.Security.WritePassword = _security.WritePassword;
			workBook.Security.Password = _security.Password;
			workBook.Security.ReadOnlyRecommended = _security.ReadOnlyRecommended;

			PageItemCollection pageItems;
			IDictionary<ulong, LayoutRow> layoutRows;
			IDictionary<ulong, LayoutColumn> layoutColumns;

			var fontsFactory = GetFontsFactory(fontResolver);

			// One dictionary is passed to every PageItemsFromPage call, so image data gathered on
			// one page is still present while later pages are processed.
			var exportedImages = new Dictionary<int, MemoryStream>();

			if (MultiSheet)
			{
				maxStartingRow = 0;
				LayoutPage tempLayoutPage;
				int pageCount = 0;
				foreach (var page in document.Pages)
				{
					// Rebuilt for each page from the current field values.
					var xlsExportSetting = new XlsExportSettings(CanUseCellMerging, Tweak, this.FileFormat, minRowHeight, minColumnWidth);
					pageItems = PageItemFactory.PageItemsFromPage(page, textService, imageConverterService, fontsFactory, xlsExportSetting
                        , exportedImages
                        , fontResolver
                        , compatibilityMode
                        );
					if (PageItems_FOR_TESTS_ONLY != null)
						PageItems_FOR_TESTS_ONLY(pageItems);

					if (Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.ShowPageItemsDebugForm, Tweak))
						Core.Rendering.Tweaks.TweakTools.GraphicalDebugPageItems(pageItems, "after PageItemsFromPage"); // debug

					// In multi-sheet mode both tables are new for each page, so every sheet gets a
					// column grid built only from its own page.
					layoutRows = new Dictionary<ulong, LayoutRow>(100);
					layoutColumns = new Dictionary<ulong, LayoutColumn>(50);
					PageItemsToPageLayout(pageItems, layoutRows, layoutColumns, Tweak);


					// Determine whether to add a page break after this page, which is the case when it's not the last page.
					hasMorePages = (pageCount < document.PagesCount - 1);


					// Note: layoutRows and layoutColumns need to be converted to list before passing because of the way LayoutPage is defined:
					//       (ordering is assumed to be established the moment a LayoutPage is created)
					tempLayoutPage = new LayoutPage(page.Size, page.Margins, hasMorePages, layoutRows.Values.ToList(), layoutColumns.Values.ToList());

					// Rows must be ordered top to bottom and columns left to right, because sizes
					// are taken from the positions of neighbouring entries and cells are written
					// in list order.
					tempLayoutPage.LayoutColumns.Sort(SortLayoutColumnsLeftToRightComparer.Singleton);
					tempLayoutPage.LayoutRows.Sort(SortLayoutRowsTopToBottomComparer.Singleton);


					newSheet = workBook.Sheets.AddNew();
					newSheet.DisplayGridLines = DisplayGridLines;
					// Fits each page's sheet onto a single printed page both ways.
					newSheet.PageSetup.FitToPagesTall = 1;
					newSheet.PageSetup.FitToPagesWide = 1;

					newSheet.PageSetup.TopMargin = page.Margins.Top * PointsPerInch;
					newSheet.PageSetup.LeftMargin = page.Margins.Left * PointsPerInch;
					newSheet.PageSetup.RightMargin = page.Margins.Right * PointsPerInch;
					newSheet.PageSetup.BottomMargin = page.Margins.Bottom * PointsPerInch;

					// Casts across enum types, carrying the numeric paper kind value over
					// unchanged.
					newSheet.PageSetup.PaperSize = (System.Drawing.Printing.PaperKind)paperKind;

					// The page's own orientation is used unless PageSettings names one explicitly.
					if (_pageSettings.Orientation == PageOrientation.Unspecified)
					{
						newSheet.PageSetup.Orientation = XlsExportTools.GetPagePrintOrientation(page.Orientation);
					}
					else
					{
						newSheet.PageSetup.Orientation = XlsExportTools.GetPagePrintOrientation(_pageSettings.Orientation);
					}

					// Passing the page width lets the rightmost column extend to the page's right
					// edge.
					SetColWidthsAndMergeColumns(tempLayoutPage.LayoutColumns, tempLayoutPage.Size.Width, minColumnWidth, Tweak);
					if (Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.ShowColumnStatisticsSheet, Tweak))
					{
						Core.Rendering.Tweaks.TweakTools.OutputColumnStatisticsSheet(tempLayoutPage.LayoutColumns, workBook.Sheets.AddNew(), "Column Statistics");
					}

					// The starting row is always 0 here and the returned row is ignored, because
					// each page writes to a new sheet.
					ExportPageInternal(textService, tempLayoutPage, newSheet, maxStartingRow);
					pageCount++;
				}
			}
			else
			{
				// Single-sheet mode runs in two passes: every page is laid out first, then
				// written, because column widths can only be set once the columns of all pages are
				// merged into one list.
				var layoutPages = new LayoutPage[document.PagesCount];
				newSheet = workBook.Sheets.AddNew();
				newSheet.DisplayGridLines = DisplayGridLines;

				// With no pages, the method returns after one empty sheet has been added, so
				// Export still saves a workbook with that sheet.
				var firstPage = document.Pages.FirstOrDefault();
				if (firstPage == null)
					return;

				// The margins, paper and orientation of the first page apply to the whole sheet.
				newSheet.PageSetup.TopMargin = firstPage.Margins.Top * PointsPerInch;
				newSheet.PageSetup.LeftMargin = firstPage.Margins.Left * PointsPerInch;
				newSheet.PageSetup.RightMargin = firstPage.Margins.Right * PointsPerInch;
				newSheet.PageSetup.BottomMargin = firstPage.Margins.Bottom * PointsPerInch;

				newSheet.PageSetup.PaperSize = (System.Drawing.Printing.PaperKind)paperKind;

				if (_pageSettings.Orientation == PageOrientation.Unspecified)
				{
					newSheet.PageSetup.Orientation = XlsExportTools.GetPagePrintOrientation(firstPage.Orientation);
				}
				else
				{
					newSheet.PageSetup.Orientation = XlsExportTools.GetPagePrintOrientation(_pageSettings.Orientation);
				}

				// One column table is shared by all pages: an item edge at the same hashed
				// position on any page maps to the same column.
				layoutColumns = new Dictionary<ulong, LayoutColumn>(75);
				int pageCount = 0;
				foreach (var page in document.Pages)
				{
					var xlsExportSetting = new XlsExportSettings(CanUseCellMerging, Tweak, this.FileFormat, minRowHeight, minColumnWidth);
					pageItems = PageItemFactory.PageItemsFromPage(page, textService, imageConverterService, fontsFactory, xlsExportSetting
                        , exportedImages
                        , fontResolver
                        , compatibilityMode);
					if (PageItems_FOR_TESTS_ONLY != null)
						PageItems_FOR_TESTS_ONLY(pageItems);

					// Rows are new for each page, because vertical positions restart at the top of
					// every page.
					layoutRows = new Dictionary<ulong, LayoutRow>(100);
					PageItemsToPageLayout(pageItems, layoutRows, layoutColumns, Tweak);

					if (Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.ShowPageItemsDebugForm, Tweak))
						Core.Rendering.Tweaks.TweakTools.GraphicalDebugPageItems(pageItems, "after PageItemsFromPage"); // debug

					// Determine whether to add a page break after this page, which is the case when (a) it's not the last page,
					// and (b) it has already detected that it has some items on it. This is a new check necessary in order to
					// keep track of when to skip empty pages (blank pages), which standard ActiveReports operations rarely
					// generate.
					hasMorePages = (pageCount < document.PagesCount - 1) && pageItems.Count > 0;

					// Columns are not assigned here; every page receives the shared sorted list in
					// the writing loop below.
					layoutPages[pageCount] = new LayoutPage(page.Size, page.Margins, hasMorePages);
					// Note that we're converting to a list because items have a parent and so not keeping track
					// of them by index becomes important, and can't be accomplished with the table used to
					// collect the rows and columns.
					layoutPages[pageCount].LayoutRows = layoutRows.Values.ToList();

					// Rows are sorted now; the shared columns can only be sorted after the last
					// page has added its edges.
					layoutPages[pageCount].LayoutRows.Sort(SortLayoutRowsTopToBottomComparer.Singleton);

					pageCount++;
				}

				{
					// We now have all layoutPages collected, so we can merge columns
					// based on all columns collected. However, still wanting to know
					// where page breaks occurred, we'll enforce page breaks one after
					// the other.

					// Note: layoutRows and layoutColumns need to be converted to list before passing because of the way LayoutPage is defined:
					//       (ordering is assumed to be established the moment a LayoutPage is created)
					var sortedLayoutColumns = layoutColumns.Values.ToList();
					// Sorting once here and sharing the list means SetColWidthsAndMergeColumns
					// runs once for all pages.
					sortedLayoutColumns.Sort(SortLayoutColumnsLeftToRightComparer.Singleton);

					// We don't know page width beforehand, since pages may be different from one another
					// so we set the page width to be the width of the first page.
					SetColWidthsAndMergeColumns(sortedLayoutColumns, layoutPages[0].Size.Width, minColumnWidth, Tweak);

					if (Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.ShowColumnStatisticsSheet, Tweak))
					{
						Core.Rendering.Tweaks.TweakTools.OutputColumnStatisticsSheet(sortedLayoutColumns, workBook.Sheets.AddNew(), "Column Statistics");
					}

					maxStartingRow = 0;
					pageCount = 0;

					// Each page starts one row below the highest row the previous page wrote. For
					// example, if page 1 writes rows 0 to 39, it returns 39, and page 2 starts at
					// row 40.
					while (pageCount < document.PagesCount)
					{
						layoutPages[pageCount].LayoutColumns = sortedLayoutColumns;
						maxStartingRow = ExportPageInternal(textService, layoutPages[pageCount], newSheet, maxStartingRow);
						// Increment counters for page offset
						maxStartingRow++;

						// Remove reference to the layout page allowing garbage collection
						layoutPages[pageCount] = null;

						pageCount++;
					}
				}
			}
		}

		#region private methods

		/// <summary>
		/// Walks columns from right to left, so removing column i does not shift the indices still
		/// to be visited. Each column's width is the distance to the next column's position.
		/// Columns narrower than minColumnWidth are removed when empty; when they hold items, those
		/// items move to the column on the right. The list must already be sorted left to right.
		/// </summary>
		internal static void SetColWidthsAndMergeColumns(IList<LayoutColumn> columns, float pageWidth, float minColumnWidth, int tweak)
		{
			for (int i = columns.Count - 1; i > -1; i--)
			{
				var column = columns[i];
				LayoutColumn prevColumn = null;

				if (i < columns.Count - 1)
				{
					prevColumn = columns[i + 1];
					// For example, columns at 0.5 and 2.0 inches give the left column a width of
					// 1.5 inches.
					column.Width = prevColumn.Position - column.Position;
				}
				else
				{
					// The last column spans to the page edge, or to its widest item if that is
					// wider; at 8.0 inches on an 8.5 inch page with no items, it gets 0.5 inches.
					column.Width = Math.Max(column.PageItems.WidestPageItemWidth, pageWidth - column.Position);

					// A trailing column with no width and no items, such as a right-edge boundary
					// at the page edge, is dropped.
					if (column.Width <= float.Epsilon && column.PageItems.Count == 0)
					{
						columns.RemoveAt(i);
						continue;
					}
				}

				// The NoColumnMerging tweak keeps every narrow column.
				if (!Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.NoColumnMerging, tweak)
					&& column.Width < minColumnWidth)
				{
					// A narrow last column that holds items has no right neighbour, so it is kept
					// at its narrow width.
					if (column.PageItems.Count == 0)
					{
						columns.RemoveAt(i);
					}
					else if (prevColumn != null)
					{
						// Items are re-parented so ExportPageInternal matches them against the
						// column that remains.
						foreach (var pi in column.PageItems)
						{
							prevColumn.PageItems.Add(pi);
							pi.parentColumn = prevColumn;
						}
						columns.RemoveAt(i); // move the page items to another column and remove this one since it's width is bellow the min col width.
					}
				}
			}
		}

		/// <summary>
		/// Runs only when the RemoveOverlaps tweak is set. It expects items sorted by top, which
		/// PageItemsToPageLayout does first. Each later item that intersects the current one is
		/// shifted right or down by whichever overlap is smaller. For example, if the current item
		/// has bottom 2.0 and right 3.0, and the other item has top 1.8 and left 2.5, the vertical
		/// overlap is 0.2 and the horizontal overlap is 0.5, so the other item moves down 0.2.
		/// </summary>
		internal static void RemoveOverlaps(PageItemCollection pageItems, int tweak)
		{
			if (!Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.RemoveOverlaps, tweak))
				return;

			int pageItemsCount = pageItems.Count;
			for (int i = 0; i < pageItemsCount; i++)
			{
				var pageItem = pageItems[i];
				if (pageItem.IsOverlapPermitted)
					continue;

				for (int j = i + 1; j < pageItemsCount; j++)
				{
					var otherItem = pageItems[j];
					if (ReferenceEquals(pageItem, otherItem))
						continue;
					// Because items are sorted by top, once one starts below the current bottom,
					// none of the rest can intersect it.
					if (otherItem.Bounds.Top > pageItem.Bounds.Bottom)
						break;
					if (otherItem.IsOverlapPermitted || !otherItem.Bounds.IntersectsWith(pageItem.Bounds))
						continue;

					float verticalOverlap = pageItem.Bounds.Bottom - otherItem.Bounds.Top;
					float horizontalOverlap = pageItem.Bounds.Right - otherItem.Bounds.Left;
					var bounds = otherItem.Bounds;
					// When both overlaps are equal, the item is moved down.
					if (horizontalOverlap < verticalOverlap)
						bounds.Offset(horizontalOverlap, 0f);
					else
						bounds.Offset(0f, verticalOverlap);
					otherItem.Bounds = bounds;
				}
			}
		}

		/// <summary>
		/// Hashes each item's edges into row and column keys. Every position is scaled by 100000
		/// after adding half a unit, which rounds it to the nearest 0.00001 inch, so edges that
		/// differ by less than that share a row or column. Only the top row and left column receive
		/// the item. Bottom and right edges create boundary entries without items; these later set
		/// the height or width of the row or column before them.
		/// </summary>
		private static void PageItemsToPageLayout(PageItemCollection pageItems, IDictionary<ulong, LayoutRow> rowsTable, IDictionary<ulong, LayoutColumn> columnsTable, int tweak)
		{
			// Sorting first gives rows their items in reading order and lets RemoveOverlaps stop
			// its inner scan early.
			pageItems.Sort(SortPageItemsTopToBottomLeftToRightComparer.Singlton);

			// Overlap removal happens before hashing, so the moved bounds are the ones that decide
			// rows and columns.
			RemoveOverlaps(pageItems, tweak);

			int pageItemsCount = pageItems.Count;
			for (int pageItemsIndex = 0; pageItemsIndex < pageItemsCount; pageItemsIndex++)
			{
				var pageItem = pageItems[pageItemsIndex];
				var bounds = pageItem.Bounds;
				ulong hashTop, hashLeft, hashRight, hashBottom;
				// For example, a top of 1.234567 becomes 123457.2 after the offset and scaling,
				// which truncates to the key 123457.
				hashTop = (ulong)((bounds.Top + 0.000005f) * 100000f);
				hashLeft = (ulong)((bounds.Left + 0.000005f) * 100000f);
				hashRight = (ulong)((bounds.Right + 0.000005f) * 100000f);
				hashBottom = (ulong)((bounds.Bottom + 0.000005f) * 100000f);

				LayoutRow layoutRow;
				if (!rowsTable.TryGetValue(hashTop, out layoutRow))
				{
					layoutRow = new LayoutRow();
					layoutRow.Position = bounds.Top;
					rowsTable.Add(hashTop, layoutRow);
				}
				layoutRow.PageItems.Add(pageItem);
				pageItem.parentRow = layoutRow;

				// If a later item's top rounds to this bottom key, TryGetValue finds this boundary
				// row and adds the item to it.
				if (!rowsTable.ContainsKey(hashBottom))
				{
					layoutRow = new LayoutRow();
					layoutRow.Position = bounds.Bottom;
					rowsTable.Add(hashBottom, layoutRow);
				}

				LayoutColumn layoutColumn;

				if (!columnsTable.TryGetValue(hashLeft, out layoutColumn))
				{
					layoutColumn = new LayoutColumn();
					layoutColumn.Position = bounds.Left;
					columnsTable.Add(hashLeft, layoutColumn);
				}
				layoutColumn.PageItems.Add(pageItem);
				pageItem.parentColumn = layoutColumn;

				if (!columnsTable.ContainsKey(hashRight))
				{
					layoutColumn = new LayoutColumn();
					layoutColumn.Position = bounds.Right;
					columnsTable.Add(hashRight, layoutColumn);
				}
			}
		}

		/// <summary>
		/// Used only when cell merging is on and vertical space is kept. A row's height is the
		/// distance to the next row; the last row reaches the page height. Rows with items take
		/// that height. For an empty row, floor(gap / 0.17708) default-height rows are inserted at
		/// its index, ahead of it; for example, a 0.5 inch gap gives 2 rows. The walk runs
		/// downward, so inserted rows are not revisited. With fewer than two rows, nothing changes.
		/// </summary>
		private static void SetRowHeightsFromRowPositionDeltas(IList<LayoutRow> rows, LayoutPage layoutPage)
		{
			float rowHeight = 0;
			if (rows.Count > 1)
			{
				for (int i = rows.Count - 1; i > -1; i--)
				{
					var row = rows[i];
					if (i < rows.Count - 1)
						rowHeight = rows[i + 1].Position - row.Position;
					else
						rowHeight = layoutPage.Size.Height - row.Position;

					if (row.PageItems.Count > 0)
					{
						row.Height = rowHeight;
					}
					else
					{
						var heightInInches = rowHeight;
						var excelRowSpaces = ((int)(heightInInches / DefaultXlRowHeightInches));
						for (int excelRowIndex = 0; excelRowIndex < excelRowSpaces; excelRowIndex++)
						{
							var excelRow = new LayoutRow();
							excelRow.Position = row.Position + (DefaultXlRowHeightInches * excelRowIndex);
							excelRow.Height = DefaultXlRowHeightInches;
							rows.Insert(i + excelRowIndex, excelRow);
						}
					}
				}
			}
		}
		/// <summary>
		/// Sets each row's height to its tallest item. If that comes out zero or less, it uses the
		/// largest bounds height instead. A row with no items ends up at float.MinValue, so the
		/// later minRowHeight checks treat it as too short and remove it.
		/// </summary>
		private static void SetRowHeightsFromContainedPageItems(IList<LayoutRow> rows)
		{
			int rowsCount = rows.Count;
			for (int r = 0; r < rowsCount; r++)
			{
				LayoutRow row = rows[r];
				row.Height = row.PageItems.TallestPageItemHeight;
				if (row.Height <= float.Epsilon)
				{
					float h = float.MinValue;
					foreach (PageItem i in row.PageItems)
						if (i.Bounds.Height > h)
							h = i.Bounds.Height;
					row.Height = h;
				}
			}
		}

		/// <summary>
		/// Walks adjacent row pairs from the bottom up. A lower row with no items or no height is
		/// removed. A pair is merged when the upper row reaches past the lower row's top, or when
		/// either row is shorter than minRowHeight. The direction of the merge depends on whether
		/// the non-overlap-permitted items of the two rows are horizontally disjoint. The merged
		/// row's height becomes its tallest item. The NoRowMerging tweak skips the whole pass.
		/// </summary>
		internal static void MergeLayoutRows(IList<LayoutRow> rows, float minRowHeight, int tweak)
		{
			if (!Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.NoRowMerging, tweak) && rows.Count > 1)
			{
				int i = rows.Count - 2;
				while (i > -1)
				{
					LayoutRow lowerRow = rows[i + 1];
					// After the removal, i-- pairs the upper row with the row that is now below it
					// in the next pass.
					if (lowerRow.PageItems.Count == 0 || lowerRow.Height < float.Epsilon)
					{
						rows.RemoveAt(i + 1);
						i--;
						continue;
					}

					LayoutRow upperRow = rows[i];

					bool positionsOverlap = false;
					{
						// Casting a float to decimal keeps about seven significant digits, so tiny
						// float noise such as 1.0000001 against 1.0 does not count as overlap. The
						// range check keeps the cast within decimal's limits; values outside it
						// fall back to a plain float comparison.
						float p0 = lowerRow.Position, p1 = upperRow.Position + upperRow.Height;
						const float low = -7.9228163e+28f;
						const float high = 7.9228163e+28f;
						if (p0 < high && p1 < high && p0 > low && p1 > low)
							positionsOverlap = (decimal)p0 < (decimal)p1;
						else
							positionsOverlap = (p0 < p1);
					}

					if (positionsOverlap || (upperRow.Height < minRowHeight) || (lowerRow.Height < minRowHeight))
					{
						// The upper row can fold down only if it has at least one item that is not
						// overlap-permitted, and every such item is mergeable with every
						// non-permitted lower item. An empty upper row always qualifies.
						bool overlapsUpper = (upperRow.PageItems.Count == 0);
						if (!overlapsUpper)
						{
							foreach (PageItem ipiUpper in upperRow.PageItems)
							{
								if (!ipiUpper.IsOverlapPermitted)
								{
									overlapsUpper = true;
									foreach (PageItem ipiLower in lowerRow.PageItems)
									{
										if (!ipiLower.IsOverlapPermitted && !IsMergable(ipiUpper, ipiLower))
										{
											overlapsUpper = false;
											break;
										}
									}
									if (!overlapsUpper)
										break;
								}
							}
						}

						// The lower row can fold up unless one of its non-permitted items
						// conflicts with a non-permitted upper item; items whose overlap is
						// permitted never block the merge.
						bool overlapsLower = (lowerRow.PageItems.Count == 0);
						if (!overlapsLower)
						{
							foreach (PageItem ipiLower in lowerRow.PageItems)
							{
								overlapsLower = true;
								if (!ipiLower.IsOverlapPermitted)
								{
									foreach (PageItem ipiUpper in upperRow.PageItems)
									{
										if (!ipiUpper.IsOverlapPermitted && !IsMergable(ipiUpper, ipiLower))
										{
											overlapsLower = false;
											break;
										}
									}
									if (!overlapsLower)
										break;
								}
							}
						}

						// When both directions are possible and the lower row is too short, the
						// lower row is folded into the upper one.
						if (overlapsUpper && overlapsLower && lowerRow.Height < minRowHeight)
							overlapsUpper = false;

						// The lower row keeps its position and takes the upper row's items; the
						// upper row is removed, so index i now holds the merged row for the next
						// comparison.
						if (overlapsUpper)
						{
							foreach (PageItem ipi in upperRow.PageItems)
							{
								lowerRow.PageItems.Add(ipi);
								ipi.parentRow = lowerRow;
							}
							lowerRow.Height = lowerRow.PageItems.TallestPageItemHeight;
							rows.RemoveAt(i);
							// Items are re-sorted left to right, because the cell writing consumes
							// them in column order.
							lowerRow.PageItems.Sort(SortPageItemsLeftToRightComparer.Singlton);
						}
						else if (overlapsLower)
						{
							foreach (PageItem ipi in lowerRow.PageItems)
							{
								upperRow.PageItems.Add(ipi);
								ipi.parentRow = upperRow;
							}
							upperRow.Height = upperRow.PageItems.TallestPageItemHeight;
							rows.RemoveAt(i + 1);
							upperRow.PageItems.Sort(SortPageItemsLeftToRightComparer.Singlton);
						}
					}

					i--;
				}
			}
		}

		/// <summary>
		/// Returns true only when the two items' horizontal spans are strictly apart. Touching
		/// edges count as overlap: [0,2] and [2,3] return false, while [0,1] and [2,3] return true.
		/// </summary>
		private static bool IsMergable(PageItem piTop, PageItem piBottom)
		{
			if (piTop.Bounds.Left <= piBottom.Bounds.Left)
			{
				if (piTop.Bounds.Right >= piBottom.Bounds.Left)
					return false;
			}
			if (piBottom.Bounds.Left <= piTop.Bounds.Left)
			{
				if (piBottom.Bounds.Right >= piTop.Bounds.Left)
					return false;
			}
			if (piBottom.Bounds.Left >= piTop.Bounds.Left)
			{
				if (piBottom.Bounds.Right <= piTop.Bounds.Right)
					return false;
			}
			if (piTop.Bounds.Left >= piBottom.Bounds.Left)
			{
				if (piTop.Bounds.Right <= piBottom.Bounds.Right)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Lays out the text with word wrap inside the item's bounds, using its padding, spacing,
		/// angle and alignment. It returns the laid-out height, or the item's own height when no
		/// lines are produced. ExportPageInternal uses this to decide whether multiline text runs
		/// down into later rows.
		/// </summary>
		private float GetPageItemTextContentHeight(GrapeCity.ActiveReports.Core.Document.ITextLayoutService textService, PageItemText item)
		{
			var layout = textService.TrimTextLines(item.Text,
																							 item.Style.Font,
																							 item.Bounds.Width,
																							 item.Bounds.Height,
																							 new GrapeCity.ActiveReports.Core.Document.TextLayoutParams()
																							 {
																							 	Padding = new PaddingEx(item.Style.Padding.Left, item.Style.Padding.Top, item.Style.Padding.Right, item.Style.Padding.Bottom),
																								CharacterSpacing = item.Style.CharacterSpacing,
																								WrapMode = Document.Section.WrapMode.WordWrap,
																							 	TextAngle = (float)item.Style.TextAngle,
																							 	HorizontalAlignment = item.Style.TextAlignment,
																							 	VerticalAlignment = item.Style.VerticalTextAlignment,
																							 	MultiLine = true,
																							 	EnableKinsoku = true,
																							 });
			if (layout.Strings == null || layout.Strings.Length == 0)
				return item.Bounds.Height;
			else
				return layout.Size.Height;
		}

		private static int InchesToExcelHeight(float inches)
		{
			// Inches are converted to points and then multiplied by 20. For example, 0.17708 inch
			// becomes 12.75 points and then 255, rounded up.
			return (int)Math.Ceiling(inches * 72 * 20);
		}

		/// <summary>
		/// Writes one layout page to the sheet starting at startingRow and returns the highest
		/// sheet row it used. It first finishes the row list: heights, merging or trimming, and
		/// filler rows for gaps. It then sets column widths and walks each row, consuming columns
		/// and items side by side. Each item's column span and row span come from comparing its
		/// bounds with later column positions and row bottoms. Text items that start in the same
		/// column of a row are collected into one cell.
		/// </summary>
		private int ExportPageInternal(GrapeCity.ActiveReports.Core.Document.ITextLayoutService textService, LayoutPage layoutPage, SpreadBuilder.DDSheet sheet, int startingRow)
		{
			var layoutRows = layoutPage.LayoutRows;
			var layoutColumns = layoutPage.LayoutColumns;

			var usingCellMerging = CanUseCellMerging;

			// With merging and kept space, heights follow row spacing so merged cells reproduce
			// the page geometry; otherwise heights follow the contents.
			if (usingCellMerging && !removeVerticalSpace)
			{
				SetRowHeightsFromRowPositionDeltas(layoutRows, layoutPage);
			}
			else
			{
				SetRowHeightsFromContainedPageItems(layoutRows);
			}

			// Without cell merging, rows are merged. With it, rows are only trimmed: short empty
			// rows are removed and short rows with items are raised to minRowHeight. The reverse
			// walk keeps removals from skipping rows.
			if (!usingCellMerging)
			{
				MergeLayoutRows(layoutRows, minRowHeight, Tweak);
			}
			else
			{
				for (int i = layoutRows.Count - 1; i > -1; i--)
				{
					var row = layoutRows[i];
					if (row.Height < minRowHeight)
					{
						if (row.PageItems.Count == 0)
						{
							layoutRows.RemoveAt(i);
						}
						else
						{
							row.Height = minRowHeight;
						}
					}
				}
			}

			// add rows to fill space
			if (!usingCellMerging && !removeVerticalSpace)
			{
				// If the last row's tallest-item height is negative, the page's top and bottom
				// margins are added and the result is kept in rowsSum, to be taken off the first
				// gap at least that large.
				int rowsCount = layoutRows.Count;
				float rowsSum = 0;
				if (rowsCount > 0)
				{
					LayoutRow lastRow = layoutRows[layoutRows.Count - 1];
					lastRow.Height = lastRow.PageItems.TallestPageItemHeight;
					if (lastRow.Height < 0)
					{
						lastRow.Height += layoutPage.Margins.Top + layoutPage.Margins.Bottom;
						rowsSum = lastRow.Height;
					}
				}
				if (rowsCount > 1)
				{
					LayoutRow currentRow;
					for (int i = layoutRows.Count - 2; i >= 0; --i)
					{
						currentRow = layoutRows[i];
						// The gap is the space between this row's bottom and the next row's top;
						// for example, a row at 1.0 that is 0.25 tall, followed by one at 2.0,
						// leaves 0.75, which becomes 4 default rows.
						float gapHeight = layoutRows[i + 1].Position - currentRow.Position - currentRow.Height;
						if (gapHeight <= float.Epsilon)
							continue;
						if (rowsSum > 0 && gapHeight >= rowsSum)
						{
							gapHeight -= rowsSum;
							rowsSum = 0;
						}
						var excelRowSpaces = ((int)(gapHeight / DefaultXlRowHeightInches));
						for (int excelRowIndex = 0; excelRowIndex < excelRowSpaces; excelRowIndex++)
						{
							var excelRow = new LayoutRow();
							excelRow.Position = currentRow.Position + (DefaultXlRowHeightInches * excelRowIndex);
							excelRow.Height = DefaultXlRowHeightInches;
							layoutRows.Insert(i + 1, excelRow);
						}
					}
				}
			}

			// The rows-and-columns debug form is shown only on Windows NT platforms.
			bool onWin = (Environment.OSVersion.Platform == PlatformID.Win32NT);
			if (Core.Rendering.Tweaks.TweakTools.IsTweakSet(Core.Rendering.Tweaks.TweakFlags.ShowRowsAndColumnsDebugForm, Tweak) && onWin)
				Core.Rendering.Tweaks.TweakTools.GraphicalDebugLayoutRowsAndColumns(layoutPage.LayoutRows, layoutPage.LayoutColumns);

			int columnsIndex = 0, rowsIndex = 0, startingWorksheetRow = startingRow, maxRow = 0, columnSpanCount = 0, rowSpanCount = 0;
			PageItem currentPageItem = null;
			var xlTextDataCell = new XlsCellRenderer();
			var xlEmptyDataCell = new XlsCellRenderer();
			bool usingTextDataCell = false;

			// Attempt to set the width on individual columns.
			columnsIndex = 0;
			// Column numbers restart at 0 for each page; in single-sheet mode every page shares
			// one column list, so these calls repeat the same widths.
			foreach (LayoutColumn layoutColumn in layoutColumns)
			{
				float cellWidth = layoutColumn.Width;
				// Column indices are cast to short, so a grid wider than short.MaxValue columns
				// would overflow.
				// The layout is in inches; the sheet takes the width in pixels at 96 per inch.
				sheet.SetColumnWidth((short)columnsIndex, cellWidth * 96f);
				columnsIndex++;
			}

			LayoutRow layoutRow = null;
			LayoutColumn layoutColumn2 = null;

			// Loop to add values.
			columnsIndex = 0;
			rowsIndex = 0;
			for (; rowsIndex < layoutRows.Count; rowsIndex++)
			{
				// Sheet rows are the page's row index offset by startingRow.
				startingWorksheetRow = rowsIndex + startingRow;
				layoutRow = layoutRows[rowsIndex];
				// Row heights go through the 20-per-point scale and are cast to short.
				sheet.SetRowHeight(startingWorksheetRow, (short)InchesToExcelHeight(layoutRow.Height));
				// Every row, even one that is skipped below, gets its height and auto-size flag,
				// so vertical spacing survives on the sheet.
				sheet.SetRowAutoSize(startingWorksheetRow, autoRowHeight);

				// With RemoveVerticalSpace, rows without content get no cells, but their height is
				// still set above.
				if (removeVerticalSpace && layoutRow.IsRowEmpty)
					continue;

				// Items must be in column order, because the loop below matches them to columns
				// one by one.
				layoutRow.PageItems.Sort(SortPageItemsOnLayoutRowComparer.Singlton);

				int pageItemsIndex = 0;
				columnsIndex = 0;
				currentPageItem = null;
				rowSpanCount = 0;
				// The loop keeps two cursors: one over columns and one over this row's items. Each
				// pass either handles the item that starts at the current column or fills the
				// column with an empty or spanned cell. columnSpanCount counts down the columns
				// covered by the last item.
				while (columnsIndex < layoutColumns.Count || pageItemsIndex < layoutRow.PageItems.Count)
				{
					// Items still left once every column is used are not written.
					if (pageItemsIndex < layoutRow.PageItems.Count && columnsIndex >= layoutColumns.Count)
						break;
					if (pageItemsIndex >= layoutRow.PageItems.Count)
					{
						// Columns covered by a column span are counted down. With merging, the
						// merged range covers them; without it, each gets an empty styled cell so
						// the fill colour continues.
						if (columnSpanCount > 0)
						{
							columnSpanCount--;
							if (!usingCellMerging)
							{
								xlEmptyDataCell.Reset();
								xlEmptyDataCell.Style = layoutRow.GetStyleForColumn(columnsIndex);
								int tmpRow = xlEmptyDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
								maxRow = Math.Max(maxRow, tmpRow);
							}
						}
						else
						{
							// Columns marked by a row span from an item above get no cell.
							if (!layoutRow.GetRowSpanForColumn(columnsIndex))
							{
								xlEmptyDataCell.Reset();
								xlEmptyDataCell.Style = layoutRow.GetStyleForColumn(columnsIndex);
								int tmpRow = xlEmptyDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
								maxRow = Math.Max(maxRow, tmpRow);
							}
						}
						columnsIndex++;
						continue;
					}

					currentPageItem = layoutRow.PageItems[pageItemsIndex];
					layoutColumn2 = layoutColumns[columnsIndex];

					// The item starts in this column, so its spans and its cell are computed here.
					if (currentPageItem.parentColumn == layoutColumn2)
					{
						// store parent item's style
						PageItemStyle pageItemStylePrevRow = layoutRow.GetStyleForColumn(columnsIndex);
						columnSpanCount = 0;

						// Counts the following columns whose position lies left of the item's
						// right edge. For example, with the item's right edge at 3.0 and columns
						// at 2.0 and 3.0 after it, only 2.0 counts, giving a span of 1. The
						// decimal comparison follows the same rule as in MergeLayoutRows.
						for (int i = columnsIndex + 1; i < layoutColumns.Count; i++)
						{
							var nextLayoutColumn = layoutColumns[i];
							bool widthOverlaps = false;
							float p0 = currentPageItem.Bounds.Right;
							float p1 = nextLayoutColumn.Position;

							const float low = -7.9228163e+28f;
							const float high = 7.9228163e+28f;
							if (p0 < high && p1 < high && p0 > low && p1 > low)
								widthOverlaps = (decimal)p0 > (decimal)p1;
							else
								widthOverlaps = (p0 > p1);

							if (!widthOverlaps)
								break;

							// The item's background is copied to each spanned column when it is a
							// background item or when cells are not merged, so the separately
							// written cells share the fill.
							if (currentPageItem.IsBackColor || !usingCellMerging)
							{
								PageItemStyle itemStyle = currentPageItem.Style;
								PageItemText pageItemText = currentPageItem as PageItemText;
								// A text item's hard back colour wins; otherwise a background item
								// supplies its own colour; otherwise the colour already stored for
								// the column is kept.
								Color backCol = pageItemText != null && pageItemText.HasHardBackColor ? pageItemText.HardBackColor : (currentPageItem.IsBackColor ? currentPageItem.Style.BackColor : pageItemStylePrevRow.BackColor);
								bool isStyleTransparent = (pageItemText == null || !pageItemText.HasHardBackColor) && (currentPageItem.IsBackColor ? currentPageItem.Style.BackStyleTransparent : pageItemStylePrevRow.BackStyleTransparent);
								layoutRow.SetStyleForColumn(i, new PageItemStyle(backCol, isStyleTransparent, itemStyle.TextAlignment, itemStyle.VerticalTextAlignment, itemStyle.TextAngle, itemStyle.ForeColor, itemStyle.Font, itemStyle.CharacterSpacing, itemStyle.Padding));
							}
							columnSpanCount++;
						}

						rowSpanCount = 0;
						// Counts the following rows covered by the item: rows whose bottom is at
						// or above the item's bottom, or, for multiline text, rows whose top the
						// laid-out text reaches. Covered rows receive the background style or a
						// row-span mark for every spanned column.
						for (int i = rowsIndex + 1; i < layoutRows.Count; i++)
						{
							var layoutRowLower = layoutRows[i];
							bool heightOverlaps = false;
							if ((currentPageItem.Bounds.Bottom + 0.000001f) >= (layoutRowLower.Position + layoutRowLower.Height))
							{
								heightOverlaps = true;
							}
							else if (currentPageItem.IsTextRecord && ((PageItemText)currentPageItem).IsTextMultiline)
							{
								if ((currentPageItem.Bounds.Top + GetPageItemTextContentHeight(textService, (PageItemText)currentPageItem) + 0.000001f) >= layoutRowLower.Position)
								{
									heightOverlaps = true;
								}
							}

							if (heightOverlaps == false)
								break;

							rowSpanCount++;

							for (int j = columnsIndex; j <= columnsIndex + columnSpanCount; j++)
							{
								if (currentPageItem.IsBackColor)
								{
									layoutRowLower.SetStyleForColumn(j, currentPageItem.Style);
								}
								else
								{
									layoutRowLower.SetRowSpanForColumn(j, true);
								}
							}
						}

						// Items whose overlap is permitted always take exactly one cell.
						if (currentPageItem.IsOverlapPermitted)
						{
							columnSpanCount = 0;
							rowSpanCount = 0;
						}

						// A background item writes no cell; it only stores its style for this
						// column. Because the column does not advance, the next item in this
						// column is drawn over that background.
						if (currentPageItem.IsBackColor)
						{
							layoutRow.SetStyleForColumn(columnsIndex, currentPageItem.Style);
						}
						else
						{
							// A pending text cell collected on another row is written first.
							if (usingTextDataCell && xlTextDataCell.Children.Count > 0)
							{
								if (xlTextDataCell.Children[0].parentRow != layoutRow)
								{
									RenderDataCell(xlTextDataCell);

									int tmpRow = xlTextDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
									maxRow = Math.Max(maxRow, tmpRow);
									xlTextDataCell.Reset();
									usingTextDataCell = false;
								}
							}

							// A new text cell takes the column's stored style, such as a
							// background set earlier in this row.
							if (!usingTextDataCell && currentPageItem.IsTextRecord)
							{
								xlTextDataCell.Reset();
								usingTextDataCell = true;
								PageItemStyle _style;
								_style = layoutRow.GetStyleForColumn(columnsIndex);
								if (_style.HasStyle)
									xlTextDataCell.Style = _style;
							}

							// Text items in the same column are gathered into one cell whose spans
							// are the largest among them; RenderDataCell later joins their text.
							if (currentPageItem.IsTextRecord)
							{
								xlTextDataCell.RowSpanCount = Math.Max(xlTextDataCell.RowSpanCount, rowSpanCount);
								xlTextDataCell.ColSpanCount = Math.Max(xlTextDataCell.ColSpanCount, columnSpanCount);
								xlTextDataCell.Children.Add(currentPageItem);
							}
							else
							{
								// Non-text items are written at once as cells of their own.
								xlEmptyDataCell.Reset();
								PageItemStyle _style;
								_style = layoutRow.GetStyleForColumn(columnsIndex);
								if (_style.HasStyle)
									xlEmptyDataCell.Style = _style;
								xlEmptyDataCell.RowSpanCount = rowSpanCount;
								xlEmptyDataCell.ColSpanCount = columnSpanCount;
								xlEmptyDataCell.Children.Add(currentPageItem);

								int tmpRow = xlEmptyDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
								// Save the max rows written so the next sheet knows what's next.
								maxRow = Math.Max(maxRow, tmpRow);
							}
						}

						// The column is closed when the next item starts in a different column or
						// no item remains: the pending text cell is written and the column
						// advances.
						var nextCurrentPageItem = (pageItemsIndex + 1 < layoutRow.PageItems.Count ? layoutRow.PageItems[pageItemsIndex + 1] : null);
						if (nextCurrentPageItem == null || nextCurrentPageItem.parentColumn != layoutColumn2)
						{
							if (usingTextDataCell)
							{
								RenderDataCell(xlTextDataCell);

								int tmpRow = xlTextDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
								maxRow = Math.Max(maxRow, tmpRow);
								xlTextDataCell.Reset();
								usingTextDataCell = false;
							}
							if (currentPageItem.IsBackColor == false)
							{
								columnsIndex++;
							}
						}
						pageItemsIndex++;
					}
					else
					{
						// Same empty-cell handling as after the last item, except that the column
						// style is copied without its font.
						if (columnSpanCount > 0)
						{
							columnSpanCount--;
							if (!usingCellMerging)
							{
								xlEmptyDataCell.Reset();
								PageItemStyle _sty = layoutRow.GetStyleForColumn(columnsIndex);
								if (_sty.HasStyle)
								{
									xlEmptyDataCell.Style = new PageItemStyle(_sty.BackColor,
																											_sty.BackStyleTransparent,
																											_sty.TextAlignment,
																											_sty.VerticalTextAlignment,
																											_sty.TextAngle,
																											_sty.ForeColor,
																											null,
																											_sty.CharacterSpacing,
																											_sty.Padding);
								}
								else
								{
									xlEmptyDataCell.Style = PageItemStyle.Empty;
								}
								int tmpRow = xlEmptyDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
								maxRow = Math.Max(maxRow, tmpRow);
							}
						}
						else
						{
							if (!layoutRow.GetRowSpanForColumn(columnsIndex))
							{
								xlEmptyDataCell.Reset();
								PageItemStyle _sty = layoutRow.GetStyleForColumn(columnsIndex);
								if (_sty.HasStyle)
								{
									xlEmptyDataCell.Style = new PageItemStyle(_sty.BackColor,
																											_sty.BackStyleTransparent,
																											_sty.TextAlignment,
																											_sty.VerticalTextAlignment,
																											_sty.TextAngle,
																											_sty.ForeColor,
																											null,
																											_sty.CharacterSpacing,
																											_sty.Padding);
								}
								else
								{
									xlEmptyDataCell.Style = PageItemStyle.Empty;
								}
								int tmpRow = xlEmptyDataCell.Render(sheet, startingWorksheetRow, columnsIndex, usingCellMerging);
								maxRow = Math.Max(maxRow, tmpRow);
							}
						}
						columnsIndex++;
					}
				}
			}

			// Ensures the result is at least the page's last row index, so the next page starts
			// below it even when no cells were written.
			maxRow = Math.Max(maxRow, startingWorksheetRow);

			// The break goes below the page's last row and covers all of its columns; the values
			// are cast to ushort for the break record.
			if (layoutPage.AppendPageBreak)
			{
				sheet.AddHorizontalPageBreak((ushort)(maxRow + 1), 1, (ushort)layoutColumns.Count);
			}

			return maxRow;
		}

		/// <summary>
		/// Adds content to an XlsCellRenderer to join softbreak-ed text items
		/// </summary>
		/// <param name="xlDataCell"></param>
		private static void RenderDataCell(XlsCellRenderer xlDataCell)
		{
			// Nothing needs joining when the cell has fewer than two children.
			if (xlDataCell.Children.Count <= 1)
				return;

			var textPageItems = new PageItemCollection();

			foreach (var pageItem in xlDataCell.Children)
			{
				if (pageItem.IsTextRecord)
					textPageItems.Add(pageItem);
			}

			if (textPageItems.Count <= 1)
				return;

			// Text is joined in order, with a newline before an item that is multiline and a space
			// before one that is not; for example, "Total" followed by "due" gives "Total due".
			// The bounds become the union of all the pieces, and the first item's style, multiline
			// flag and hard back colour are kept.
			var pageItemBounds = textPageItems[0].Bounds;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < textPageItems.Count; i++)
			{
				PageItemText item = (PageItemText)textPageItems[i];
				// Each text child is removed as its text is appended; any non-text children stay
				// in the cell.
				xlDataCell.Children.Remove(item);
				if (i > 0)
					sb.Append(item.IsTextMultiline ? "\n" : " ");
				sb.Append(item.Text);
				pageItemBounds = RectangleF.Union(pageItemBounds, item.Bounds);
			}

			// The joined item goes to the end of Children, after any non-text children that
			// stayed.
			xlDataCell.Children.Add(new PageItemText(pageItemBounds, textPageItems[0].Style, sb.ToString(), null, ((PageItemText)textPageItems[0]).IsTextMultiline, null) { HardBackColor = ((PageItemText)textPageItems[0]).HardBackColor });
		}
		#endregion
	}
}

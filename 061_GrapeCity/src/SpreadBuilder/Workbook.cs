/*
 * Builds a spreadsheet workbook in memory and writes it out as either a BIFF8 xls file or an Xlsx
 * package. Cell formatting lives in XF records, and the XFTrans_ methods work the same way: each
 * takes an existing XF index, clones that record with one property changed, and returns the index
 * that XfRecordCollection.AddCellFormat gives back. Fonts and colors sit in the shared font table
 * and in m_customColors, which those records index into. Save always runs PreExport before the
 * format-specific exporter; PreExport validates limits and passwords, builds the XF index map and,
 * for xls only, folds the custom colors into a 56-entry palette with a translation table. Clear
 * resets every shared table, so any XF, font or color index obtained before it no longer means
 * anything.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.SpreadBuilder.Internal;
using System.Runtime.InteropServices;

namespace GrapeCity.SpreadBuilder
{
    public class Workbook
    {
        /// <summary>
        /// Colors registered by formatting calls, indexed by the ushort values stored in XF and
        /// font records. Clear seeds index 0 with black, and GetColor also maps any index past the
        /// end to black.
        /// </summary>
        private List<PaletteColor> m_customColors;

        /// <summary>
        /// Palette written for xls output. MakeColorTranslationTableComplex rebuilds it during
        /// PreExport and pads it to 56 entries from the default BIFF8 palette.
        /// </summary>
        internal List<PaletteColor> m_paletteColors;

        /// <summary>
        /// Border and fill lists for Xlsx styles. PreExport replaces both with fresh lists before
        /// every Xlsx export, and the Borders and Fills properties create them on demand if they
        /// are still null.
        /// </summary>
        private UniqueItemList<FillRecord> _fills;
        private UniqueItemList<BorderRecord> _borders;

        internal FontTable m_fonts;
        internal FormatRecordCollection m_formats;

        //Xformats
        private XfRecordCollection m_xfRecords;
        private StyleTable m_builtInStyles;
        private SharedStringTable2 sharedStrings;

        private bool m_WriteDoubleStreamFileRec;

        // fields for new versions of exporter
        private BiffWorkbookExporter _biffExport;
        private OpenXmlExporter _openXmlExport;

        /// <summary>
        /// Set by PreExport through BuildIndexMap, with one slot per XF record as counted at the
        /// time of each save; exporters read it through UniqueXfIndexList.
        /// </summary>
        private ushort[] _uniqueXFIndexList;
        /// <summary>
        /// Maps each custom color index to its slot in m_paletteColors. PreExport builds it only
        /// for xls and leaves it untouched when the format is Xlsx.
        /// </summary>
        private ushort[] _colorTranslationTable;
        /// <summary>
        /// Row and column limits for the current FileFormat, read at the start of PreExport; the
        /// Verify methods use them as exclusive upper bounds on zero-based indices.
        /// </summary>
        private int _maxColumnCount;
        private int _maxRowCount;

        internal Dictionary<XfRecord, int> r_dictionary;

        private bool _useDefaultPalette;
        private string _sheetName;

        public const string DefaultFontName = "Arial";
        public const int DefaultFontSizeInPoints = 10;

        private string m_author;
        private FileFormat _fileFormat;
        private OpenXmlStandard _openXmlStandard;
        private bool m_ProtectWorkBookStructure;
        private bool m_ProtectWorkbookWindows;
        private string _protectWorkbookPassword;
        private long m_workBookGlobalsBOFOffset;
        private DDSecurity _security;

        internal bool WriteDoubleStreamFileRec
        {
            get { return m_WriteDoubleStreamFileRec; }
        }

        /// <summary>
        /// Creates one exporter per format the first time it is needed and reuses it on later
        /// saves. OpenXmlStandard is copied into the Xlsx exporter only when that exporter is
        /// created, so a change to the property after the first Xlsx save does not reach the cached
        /// exporter. Every format other than Xlsx goes to the BIFF exporter.
        /// </summary>
        private BiffWriterBase ExportHandler
        {
            get
            {
                if (_fileFormat == FileFormat.Xlsx)
                {
                    if (_openXmlExport == null)
                    {
                        _openXmlExport = new OpenXmlExporter();
                        _openXmlExport.OpenXmlStandard = _openXmlStandard;
                    }

                    return _openXmlExport;
                }

                if (_biffExport == null)
                {
                    _biffExport = new BiffWorkbookExporter();
                }

                return _biffExport;
            }
        }

        /// <summary>
        /// Gets or sets whether or not to use the xls default color palette.
        /// </summary>
        public bool UseDefaultPalette
        {
            get
            {
                return _useDefaultPalette;
            }
            // Read only when the xls color table is built. True maps each custom color to its
            // nearest entry in the fixed default palette; false derives a reduced palette from the
            // custom colors themselves.
            set
            {
                _useDefaultPalette = value;
            }
        }

        /// <summary>
        /// Gets or sets the name for the sheet.
        /// </summary>
        public string SheetName
        {
            get
            {
                return _sheetName;
            }
            set
            {
                _sheetName = value;
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to both overloads are removed at compile
        /// time unless DDTRACEVERBOSE is defined where they are made. When a call is kept, output
        /// still appears only if tracingSwitch is enabled, and each message is flushed at once.
        /// </summary>
        [DebuggerHidden]
        [Conditional("DDTRACEVERBOSE")]
        internal static void TraceVerbose(string message)
        {
            if (tracingSwitch.Enabled)
            {
                System.Diagnostics.Trace.WriteLine(message);
                System.Diagnostics.Trace.Flush();
            }
        }

        [DebuggerHidden]
        [Conditional("DDTRACEVERBOSE")]
        internal static void TraceVerbose(string message, params object[] args)
        {
            if (tracingSwitch.Enabled)
            {
                // string.Format uses composite formatting, so a message containing a stray brace
                // throws FormatException here rather than being written.
                System.Diagnostics.Trace.WriteLine(string.Format(message, args));
                System.Diagnostics.Trace.Flush();
            }
        }

        internal CrcHelper mapCRC = new CrcHelper();


        [Browsable(false)]
        [EditorBrowsable]
        public float PixelsPerChar { get; set; } = 7.4f;

        /// <summary>
        /// Clear runs first, so every table, the sheet collection, the default XF records and the
        /// built-in styles exist before anything else touches the workbook. A null measureString is
        /// stored as given.
        /// </summary>
        public Workbook(Func<string, StringMeasurementParams, SizeF> measureString = null)
        {
            Clear();
            UseCompression = true;
            this.MeasureString = measureString;

        }

        /// <summary>
        /// Returns the workbook to its freshly constructed state. The XF collection is created with
        /// a reference to this workbook, and the Init, InitializeDefaults and AddDefaults calls run
        /// only after every table has been replaced.
        /// </summary>
        public void Clear()
        {

            if (Sheets != null)
            {
                for (int i = 0; i < Sheets.Count; i++)
                {
                    Sheets.RemoveAt(i);
                }
            }

            // Borders
            _borders = new UniqueItemList<BorderRecord>();

            // Fills
            _fills = new UniqueItemList<FillRecord>();

            m_fonts = new FontTable();
            m_formats = new FormatRecordCollection();
            m_builtInStyles = new StyleTable();
            m_WriteDoubleStreamFileRec = false;

            m_customColors = new List<PaletteColor>();
            // The capacity of 56 matches the size to which MakeColorTranslationTableComplex fills
            // the palette.
            m_paletteColors = new List<PaletteColor>(56);
            // Add XF Formats
            m_xfRecords = new XfRecordCollection(this);
            // A new DDSheets replaces the old collection, so any sheets that existed before Clear
            // are dropped with it.
            m_sheets = new DDSheets(this);
            sharedStrings = new SharedStringTable2();
            _security = new DDSecurity();
            r_dictionary=new Dictionary<XfRecord, int>();
            m_fonts.Init();
            m_formats.Init();
            m_xfRecords.InitializeDefaults(); // add XF's if empty
            // Built In Styles
            m_builtInStyles.AddDefaults();
            // Black becomes custom color 0, which matches the black GetColor returns for
            // out-of-range indices, and the custom list is never empty after Clear.
            m_customColors.Add(ColorChannels.BIFFCOLOR_BLACK);
        }

        /// <summary>
        /// Initializes all of the default fill styles.
        /// </summary>
        private void AddDefaultFills()
        {
            // Adds the fill with no pattern and then the Gray125 pattern fill, in that order, so
            // they are the first two entries of the freshly reset Xlsx fill list. PreExport calls
            // it right after replacing _fills.
            PatternFill fillNoPattern = new PatternFill();
            _fills.AddItem(fillNoPattern);

            PatternFill fillGray125 = new PatternFill();
            fillGray125.PatternType = GrapeCity.SpreadBuilder.Style.PatternType.Gray125;
            _fills.AddItem(fillGray125);
        }

        private DDSheets m_sheets;
        public DDSheets Sheets
        {
            get { return m_sheets; }
        }

        /// <summary>
        /// Get-only, so it is fixed at construction and stays null when no measurer was passed.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable]
        internal Func<string, StringMeasurementParams, SizeF> MeasureString { get; }

        /// <summary>
        /// Author of the document.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("May be removed in a future version.")]
        public string Author
        {
            // A null author reads back as an empty string.
            get { return m_author ?? string.Empty; }
            set { m_author = value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This property has been deprecated. Please use FileFormat property instead.")]
        internal BiffVersion FileVersion
        {
            // The obsolete setter reacts only to V8, which also switches FileFormat to Xls97Plus.
            // Any other value is ignored and leaves both fields unchanged.
            get { return m_fileVersion; }

            set
            {
                if (value == BiffVersion.V8)
                {
                    _fileFormat = FileFormat.Xls97Plus;
                    m_fileVersion = BiffVersion.V8;
                }
            }
        }

        private BiffVersion m_fileVersion = BiffVersion.V8;

        public FileFormat FileFormat
        {
            get { return _fileFormat; }

            // Only Xls97Plus selects BIFF output, and every other value is stored as Xlsx.
            // m_fileVersion stays V8 in both branches.
            set
            {
                if (value == FileFormat.Xls97Plus)
                {
                    m_fileVersion = BiffVersion.V8;
                    _fileFormat = FileFormat.Xls97Plus;
                }
                else // assume for future formats this is the 2007 format.
                {
                    m_fileVersion = BiffVersion.V8;
                    _fileFormat = FileFormat.Xlsx;
                }
            }
        }

        public OpenXmlStandard OpenXmlStandard
        {
            get { return _openXmlStandard; }

            set { _openXmlStandard = value; }
        }

        /// <summary>
        /// Gets or sets whether the data stream should be stored compressed 
        /// </summary>
        public bool UseCompression { get; set; }

        /// <summary>
        /// Used to protect the WorkBook structure
        /// </summary>
        public bool ProtectWorkBookStructure
        {
            get { return m_ProtectWorkBookStructure; }
            set { m_ProtectWorkBookStructure = value; }
        }

        /// <summary>
        /// Used to protect workbook windows, makes windows non-movable, non-resizable
        /// </summary>
        public bool ProtectWorkbookWindows
        {
            get { return m_ProtectWorkbookWindows; }
            set { m_ProtectWorkbookWindows = value; }
        }

        /// <summary>
        /// Workbook protection password, only used if the Workbook is protected.
        /// </summary>
        public string ProtectWorkbookPassword
        {
            get
            {
                // A null password reads back as an empty string, so
                // VerifyProtectWorkbookPasswordLength and other callers never see null.
                if (_protectWorkbookPassword == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _protectWorkbookPassword;
                }
            }

            set { _protectWorkbookPassword = value; }
        }


        internal long WorkBookGlobalsBOFOffset
        {
            get { return m_workBookGlobalsBOFOffset; }
            set { m_workBookGlobalsBOFOffset = value; }
        }

        internal SharedStringTable2 SharedStrings
        {
            get { return sharedStrings; }
        }

        /// <summary>
        /// Gets the properties for the workbook.
        /// </summary>
        public DDSecurity Security
        {
            get { return _security; }
        }

        /// <summary>
        /// Writes the object contents to a stream.
        /// </summary>
        /// <param name="outputStream"></param>
        public void Save(Stream outputStream)
        {
            // Both checks run before PreExport, so a null or read-only stream throws without
            // touching workbook state. PreExport can then throw its own exceptions, and it does so
            // before the exporter writes anything.
            if (outputStream == null)
            {
                throw new ArgumentNullException("outputStream");
            }

            if (!outputStream.CanWrite)
            {
                throw new ArgumentException(Resources.OutputStreamNotWritable);
            }

            //do the prework for export
            PreExport();

            ExportHandler.Export(this, outputStream);
        }

        public void Save(string filePath)
        {
            // Follows the same sequence as the stream overload, but only null is checked here;
            // whether the path can be written is left to the exporter.
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            //do the prework for export
            PreExport();

            ExportHandler.Export(this, filePath);
        }

        #region Helper Functions

        /// <summary>
        /// Prepares the derived state that exporters read: limits, the XF index map and, for xls,
        /// the color translation table and palette. A workbook with no sheets throws
        /// NoDDSheetsException. Failures from the index map or the color table are wrapped in
        /// SpreadBuilderException, with the original exception as the inner exception. Worksheet
        /// verification runs last.
        /// </summary>
        private void PreExport()
        {
            if (Sheets.Count < 1)
                throw new NoDDSheetsException();

            // Limits come from the format chosen at save time, so switching FileFormat between
            // saves changes which sheets pass VerifyWorksheets.
            _maxColumnCount = SheetConversions.GetMaxColumnCount(_fileFormat);
            _maxRowCount = SheetConversions.GetMaxRowCount(_fileFormat);

            VerifyPasswordLength();
            VerifyProtectWorkbookPasswordLength();

            // for Xlsx we need to prepare border and fill lists for the styles.xml file.
            if (_fileFormat == FileFormat.Xlsx)
            {
                // Both lists start empty for each Xlsx save, and the default fills are added at
                // once so they take the first fill positions.
                _borders = new UniqueItemList<BorderRecord>();
                _fills = new UniqueItemList<FillRecord>();

                // Add the default fill styles.
                AddDefaultFills();
            }

            // One slot per XF record. BuildIndexMap fills the array in place, and exporters read
            // it back through UniqueXfIndexList.
            _uniqueXFIndexList = new ushort[m_xfRecords.Count];

            try
            {
                m_xfRecords.BuildIndexMap(_uniqueXFIndexList, _fileFormat);
            }
            catch (Exception ex)
            {
                throw new SpreadBuilderException(Resources.ErrorCompactingPatchingXfRecords, ex);
            }

            if (_fileFormat != FileFormat.Xlsx)
            {
                try
                {
                    // Only the xls path needs palette indices, so ColorTranslationTable is not
                    // refreshed for Xlsx.
                    _colorTranslationTable = MakeColorTranslationTableComplex();
                }
                catch (Exception ex)
                {
                    throw new SpreadBuilderException(Resources.ErrorCreatingColorTranslationTable, ex);
                }
            }

            foreach (DDSheet sheet in m_sheets)
            {
                sheet.FixMergedCells();
            }

            VerifyWorksheets();
        }

        internal void VerifyPasswordLength()
        {
            // A null or empty sheet-security password skips the check. Otherwise, a password
            // longer than the format's maximum throws InvalidPasswordException, with the format
            // name and the limit in the message.
            if (!string.IsNullOrEmpty(_security.Password))
            {
                int validLength = SheetConversions.GetMaxPasswordLength(_fileFormat);

                if (_security.Password.Length > validLength)
                {
                    throw new InvalidPasswordException(string.Format(Resources.ExceptionPasswordLength,
                        SheetConversions.FileFormatString(_fileFormat), validLength.ToString()));
                }
            }
        }

        internal void VerifyProtectWorkbookPasswordLength()
        {
            // The workbook password is checked only when structure or window protection is on and
            // the password is not empty. With neither flag set, a password of any length passes
            // here.
            if ((!m_ProtectWorkBookStructure && !m_ProtectWorkbookWindows) || string.IsNullOrEmpty(ProtectWorkbookPassword))
            {
                return;
            }

            int validLength = SheetConversions.GetMaxPasswordLength(_fileFormat);

            if (ProtectWorkbookPassword.Length > validLength)
            {
                throw new InvalidPasswordException(string.Format(Resources.ExceptionProtectWorkbookPasswordLength,
                    SheetConversions.FileFormatString(_fileFormat), validLength.ToString()));
            }
        }

        /// <summary>
        /// Page-break limits are looked up once per call and applied to every sheet. Each sheet is
        /// checked, in order, for image anchors, line anchors, horizontal and vertical page-break
        /// counts and its used range, and the first violation throws.
        /// </summary>
        private void VerifyWorksheets()
        {
            // only check this once
            int horizontalPageBreakCount = SheetConversions.GetMaxHorizontalPageBreaksCount(_fileFormat);
            int verticalPageBreakCount = SheetConversions.GetMaxVerticalPageBreaksCount(_fileFormat);

            foreach (DDSheet sheet in m_sheets)
            {
                VerifyWorksheetImages(sheet.imagesList);
                VerifyWorksheetLines(sheet.m_linelist);

                if (sheet.PageBreaksHorizontal.Count > horizontalPageBreakCount)
                {
                    throw new SpreadBuilderException(string.Format(Resources.ExceptionHorizontalPageBreaksCount,
                        SheetConversions.FileFormatString(_fileFormat), horizontalPageBreakCount.ToString()));
                }

                if (sheet.PageBreaksVertical.Count > verticalPageBreakCount)
                {
                    throw new SpreadBuilderException(string.Format(Resources.ExceptionHorizontalPageBreaksCount,
                        SheetConversions.FileFormatString(_fileFormat), verticalPageBreakCount.ToString()));
                }

                VerifyWorksheetSize(sheet);
            }
        }

        private void VerifyWorksheetImages(IList<ObjectImage> arrayList)
        {
            // Checks each image anchor's left and right columns, then its top and bottom rows,
            // against the zero-based limits. With a column limit of 256, a colR of 255 passes and
            // 256 throws ColumnCountOutOfRangeException. The order of the anchor's ends is not
            // checked for images.
            if (arrayList == null || arrayList.Count == 0)
                return;

            int clientCount = arrayList.Count;
            for (int i = 0; i < clientCount; i++)
            {
                AnchorRecord workPortion = arrayList[i].head;
                if (workPortion.colL >= _maxColumnCount
                    || workPortion.colR >= _maxColumnCount)
                {
                    throw new ColumnCountOutOfRangeException(
                        string.Format(Resources.ExceptionColumnCountLimit, SheetConversions.FileFormatString(_fileFormat),
                                      _maxColumnCount.ToString()));
                }

                if (workPortion.rwT >= _maxRowCount
                    || workPortion.rwB >= _maxRowCount)
                {
                    throw new RowCountOutOfRangeException(
                        string.Format(Resources.ExceptionRowCountLimit, SheetConversions.FileFormatString(_fileFormat),
                                      _maxRowCount.ToString()));
                }
            }
        }

        private void VerifyWorksheetLines(IList<LineObject> arrayList)
        {
            // Applies the same bounds as for images, then requires each line anchor to run left to
            // right and top to bottom: colR below colL, or rwB below rwT, throws
            // SpreadBuilderException. An anchor with equal ends, a zero-width or zero-height line,
            // passes.
            if (arrayList == null || arrayList.Count == 0)
                return;

            int clientCount = arrayList.Count;
            for (int i = 0; i < clientCount; i++)
            {
                AnchorRecord workPortion = arrayList[i].head;
                if (workPortion.colL >= _maxColumnCount
                    || workPortion.colR >= _maxColumnCount)
                {
                    throw new ColumnCountOutOfRangeException(
                        string.Format(Resources.ExceptionColumnCountLimit, SheetConversions.FileFormatString(_fileFormat),
                                      _maxColumnCount.ToString()));
                }

                if (workPortion.rwT >= _maxRowCount
                    || workPortion.rwB >= _maxRowCount)
                {
                    throw new RowCountOutOfRangeException(
                        string.Format(Resources.ExceptionRowCountLimit, SheetConversions.FileFormatString(_fileFormat),
                                      _maxRowCount.ToString()));
                }

                if (workPortion.colR < workPortion.colL)
                {
                    throw new SpreadBuilderException(Resources.ExceptionLineColumn);
                }

                if (workPortion.rwB < workPortion.rwT)
                {
                    throw new SpreadBuilderException(Resources.ExceptionLineRow);
                }
            }
        }

        private void VerifyWorksheetSize(DDSheet sheet)
        {
            // Compares the sheet's highest used column index and last row index with the limits.
            // Both are zero-based, so an index equal to the limit already overflows.
            if (sheet.BiffRows.GetMaxColumnIndex() >= _maxColumnCount)
            {
                throw new ColumnCountOutOfRangeException(
                    string.Format(Resources.ExceptionColumnCountLimit, SheetConversions.FileFormatString(_fileFormat),
                                  _maxColumnCount.ToString()));
            }

            if (sheet.BiffRows.GetLastRowIndex() >= _maxRowCount)
            {
                throw new RowCountOutOfRangeException(
                    string.Format(Resources.ExceptionRowCountLimit, SheetConversions.FileFormatString(_fileFormat),
                                  _maxRowCount.ToString()));
            }
        }

        /// <summary>
        /// Numbers the sheets that have drawing objects from 1 upward, skipping sheets that have
        /// none, and returns psheet's number. For sheets with object counts 2, 0 and 1, the third
        /// sheet gets 2. A psheet with no objects, or one not in the collection, also yields 1.
        /// </summary>
        internal int GetGroupIDFromSheetPtr(DDSheet psheet)
        {
            int index, numWorksheets;
            numWorksheets = Sheets.Count;
            DDSheet wsRef;
            int groupID = 1;

            for (index = 0; index < numWorksheets; index++)
            {
                wsRef = Sheets[index];

                // Skip any sheets with no shapes to avoid a bump in the group id count
                if (wsRef.CountMSOObj() != 0)
                {
                    if (wsRef == psheet)
                        return groupID;
                    groupID += 1;
                }
            }

            return 1;

        }

        internal uint GetRefCount(byte[] crc)
        {
            // Counts images on all sheets whose CRC equals crc, as compared by CrcHelper.AreEqual.
            // An image that appears on several sheets counts once per occurrence.
            uint retval = 0;

            foreach (DDSheet sheet in Sheets)
            {
                foreach (ObjectImage thisImage in sheet.imagesList)
                {
                    if (CrcHelper.AreEqual(thisImage.GetCRC(), crc))
                    {
                        retval++;
                    }
                }
            }

            return retval;
        }

        internal ObjectImage GetOBJImageAt(int cmeta)
        {
            // Treats the images of all sheets as one list in sheet order and returns the entry at
            // position cmeta. With 3, 0 and 2 images, a cmeta of 4 skips the first sheet (cmeta
            // becomes 1), passes the empty one and returns the second image of the third sheet. A
            // cmeta of 5 or more returns null.
            int index3, n2b;
            n2b = Sheets.Count;
            // go through all the sheets
            for (index3 = 0; index3 < n2b; index3++)
            {
                DDSheet wsRef = Sheets[index3];

                int nmeta = wsRef.imagesList.Count;
                if (0 != nmeta)
                {
                    if (cmeta >= nmeta)
                    {
                        cmeta -= nmeta;
                    }
                    else
                    {
                        return wsRef.imagesList[cmeta];
                    }
                }
            } // end of sheets loop
            return null;
        }

        internal int GetCountofSheetswithOBJ_metasorOBJ_lines()
        {
            // Counts the sheets that have at least one drawing object as reported by CountMSOObj.
            int index, n2b;

            n2b = Sheets.Count;
            int c = 0;
            for (index = 0; index < n2b; index++)
            {
                DDSheet wsRef = Sheets[index];

                if (0 < wsRef.CountMSOObj())
                    c++;
            }

            return c;
        }

        internal int GetSheetslinemetaCount()
        {
            // Sums CountMSOObj over all sheets, whereas GetSheetsmetaCount below counts images
            // only.
            int ix, n2b;

            n2b = Sheets.Count;
            int c = 0;
            for (ix = 0; ix < n2b; ix++)
            {
                DDSheet wsRef = Sheets[ix];
                c += wsRef.CountMSOObj();
            }

            return c;
        }

        internal int GetSheetsmetaCount()
        {
            int ix, n2b;

            n2b = Sheets.Count;
            int c = 0;
            for (ix = 0; ix < n2b; ix++)
            {
                DDSheet wsRef = Sheets[ix];
                c += wsRef.imagesList.Count;
            }

            return c;
        }

        internal int getNumberofOBJ_metasandOBJ_linesOnLastSheetWithOBJ_metasandOBJ_lines()
        {
            // Returns the object count of the last sheet that has any drawing objects, or -1 when
            // no sheet has any. With counts 2, 0, 4 and 0, the result is 4.
            int i, j;
            j = Sheets.Count;

            int retval = -1;
            for (i = 0; i < j; i++)
            {
                int n = Sheets[i].CountMSOObj();

                if (0 != n)
                    retval = n;
            }

            return retval;
        }

        internal int GetChildSpidFromGroupSpid(int dgid)
        {
            // Walks the sheets that have drawing objects in order and returns the object count of
            // the dgid-th one, counting from 1. With counts 2, 0 and 5, a dgid of 2 returns 5. A
            // dgid of 0 or less, or one past the number of such sheets, falls through to 2.
            int n, j;
            j = Sheets.Count;

            for (n = 0; n < j; n++)
            {
                DDSheet psh = Sheets[n];
                int n2 = psh.CountMSOObj();

                if (0 != n2)
                {
                    dgid--;
                    if (0 == dgid)
                    {
                        // found the right group
                        return n2;
                    }
                }
            }

            // should not reach this point.
            return 2;
        }

        internal PaletteColor GetColor(ushort colorIndex)
        {
            // Out of bounds indicates default color = black
            if (colorIndex >= m_customColors.Count)
            {
                return ColorChannels.BIFFCOLOR_BLACK;
            }
            return m_customColors[colorIndex];
        }

        internal ushort[] ColorTranslationTable
        {
            get { return _colorTranslationTable; }
        }

        internal ushort[] UniqueXfIndexList
        {
            get { return _uniqueXFIndexList; }
        }

        private ushort[] MakeColorTranslationTableSimple()
        {
            m_paletteColors.Clear();

            int paletteSize;
            if (56 > m_customColors.Count)
            {
                paletteSize = 56;
            }
            else
            {
                paletteSize = m_customColors.Count;
            }

            ushort[] colorTranslator = new ushort[paletteSize];

            int indexGreater8Range;
            if (m_customColors.Count < 119)
            {
                indexGreater8Range = m_customColors.Count;
            }
            else
            {
                indexGreater8Range = 119;
            }

            // finish when indexGreater8 >= 119
            for (int i = 0; i < indexGreater8Range; ++i)
            {
                // copy over the colors
                m_paletteColors.Add(m_customColors[i]);
            }

            if (paletteSize <= 119)
            {
                for (ushort j = 0; j < colorTranslator.Length; j++)
                {
                    colorTranslator[j] = j;
                }
            }
            else
            {

                for (ushort j = 0; j < colorTranslator.Length; ++j)
                {
                    if (j <= 119)
                    {
                        colorTranslator[j] = j;
                    }
                    else
                    {
                        colorTranslator[j] = 0;
                    }
                }
            }

            if (m_paletteColors.Count < 56)
            {
                for (int j = m_paletteColors.Count; j < 56; ++j)
                {
                    m_paletteColors.Add(ColorChannels.biff8ColorPalette[j]);
                }
            }

            return colorTranslator;
        }


        private ushort[] MakeColorTranslationTableComplex()
        {
            // Builds m_paletteColors and returns a table that maps each custom color index to a
            // palette slot; the table has max(56, custom count) entries. With UseDefaultPalette,
            // the palette is the fixed default, and each custom color maps to its nearest entry by
            // ColorDifference in Lab space. Otherwise, the custom colors are sorted by hue and
            // merged pairwise until at most 56 remain, and each custom color maps to its closest
            // survivor in HLS.
            int palettesize;

            palettesize = 56;

            if (56 > m_customColors.Count)
            {
                palettesize = 56;
            }
            else
            {
                palettesize = m_customColors.Count;
            }


            ushort[] colorTranslator = new ushort[palettesize];

            m_paletteColors.Clear();
            int it_index;
            int i, _reducedPaletteSize;
            //use default color palette;
            ColorCluster[] paletteAnalysis;
            byte hue, var, sat;
            ColorCluster temp;
            int gap;
            if (_useDefaultPalette)
            {
                // Copies the full default BIFF8 palette. In the search below, an exact match
                // (difference 0) stops early; otherwise the smallest difference wins, and a tie
                // goes to the lower palette index because the comparison is strict.
                for (int j = 0; j < ColorChannels.biff8ColorPalette.Length; ++j)
                {
                    m_paletteColors.Add(ColorChannels.biff8ColorPalette[j]);
                }

                int bestindex = 0;

                double bestdiff;
                double el2 = 0, el3 = 0, el0 = 0;
                double dx;

                for (int bi = 0; bi < m_customColors.Count; bi++)
                {
                    bestdiff = Double.MaxValue;

                    ColorChannels.GetLabFromRGB(m_customColors[bi], ref el2, ref el3, ref el0);

                    for (int se = 0; se < m_paletteColors.Count; se++)
                    {
                        dx = ColorChannels.ColorDifference(el2, el3, el0, m_paletteColors[se]);
                        if (dx == 0)
                        {
                            bestindex = se;
                            break;
                        }
                        if (dx < bestdiff)
                        {
                            bestdiff = dx;
                            bestindex = se;
                        }
                    }

                    colorTranslator[bi] = (ushort)bestindex;
                }

                return colorTranslator;
            }


            _reducedPaletteSize = 56;
            int _pals_numCuples = m_customColors.Count;

            // With no custom colors, the 56 default palette colors are appended to m_customColors
            // itself, so the list stays enlarged after this save.
            if (_pals_numCuples == 0)
            {
                //force using the builtin defaults.
                for (int j = 0; j < 56; ++j)
                {
                    m_customColors.Add(ColorChannels.biff8ColorPalette[j]);
                }

                _pals_numCuples = m_customColors.Count;
            }

            paletteAnalysis = new ColorCluster[_pals_numCuples];

            hue = sat = var = 0;
            for (int j = 0; j < _pals_numCuples; ++j)
            {
                // Every cluster starts with a bias of 1. The bias grows by 25 each time a merge is
                // recorded against the cluster, which makes colors that have already taken part in
                // a merge costlier to merge again.
                paletteAnalysis[j].bias = 1;
                ColorChannels.GetHLSFromRGB(m_customColors[j], ref hue, ref var, ref sat);
                paletteAnalysis[j].hue = hue;
                paletteAnalysis[j].sat = sat;
                paletteAnalysis[j].var = var;
            }

            // first use a comb sort to order our temporary palette by hues.
            gap = _pals_numCuples;
            bool done = false;

            do
            {
                // The gap shrinks by a factor of 8/11, close to the usual comb sort factor of 1.3,
                // and is held at 1 once it would reach 0. The loop ends only after a pass with gap
                // 1 makes no swap, which leaves the clusters in ascending hue order. With 20
                // colors, the gaps run 14, 10, 7, 5, 3, 2, 1.
                gap = (gap * 8) / 11;
                if (gap == 0)
                {
                    gap = 1;
                }

                done = true;

                it_index = 0;
                int gap_index = gap;

                while (it_index < _pals_numCuples - gap)
                {
                    if (paletteAnalysis[it_index].hue > paletteAnalysis[gap_index].hue)
                    {
                        temp = paletteAnalysis[gap_index];
                        paletteAnalysis[gap_index] = paletteAnalysis[it_index];
                        paletteAnalysis[it_index] = temp;
                        done = false;
                    }

                    ++it_index;
                    ++gap_index;
                }
            } while (!done || gap != 1);

            // now the entries are sorted by hue reduce them by taking the closest matches
            // then sort by index order (which will also be nearly sorted order)
            it_index = _pals_numCuples; //size
            int bias1;
            int best = 0;
            int best_index = 0;
            int best_best_index = 0;
            int before_index;

            int reducedpalsize = 56;
            // Each pass removes one cluster until 56 remain, so 60 custom colors take four passes;
            // 56 or fewer skip the reduction entirely.
            while (it_index > reducedpalsize)
            {
                best = int.MaxValue;
                // compare each entry in the list to find the best difference to reduce that color

                for (before_index = 0; before_index < it_index - 2; before_index++)
                {
                    // use b = (h * 8) + (v * 4) + s + (md1.bias * md2.bias)
                    // to set the weighting for reducing the entries in the palette;

                    bias1 =
                        (Math.Abs(paletteAnalysis[before_index].hue - paletteAnalysis[before_index + 1].hue) << 3) +
                        (Math.Abs(paletteAnalysis[before_index].var - paletteAnalysis[before_index + 1].var) << 2) +
                        Math.Abs(paletteAnalysis[before_index].sat - paletteAnalysis[before_index + 1].sat) + (
                            paletteAnalysis[before_index].bias * paletteAnalysis[before_index + 1].bias);

                    // The cost weights the hue difference by 8 (shift by 3), the var difference by
                    // 4 (shift by 2) and the sat difference by 1, plus the product of both biases.
                    // For hues 10 and 14, var 100 and 96, and sat 50 and 52, with biases 1 and 1,
                    // the cost is 32 + 16 + 2 + 1 = 51. Neighbours one and two positions ahead are
                    // both tried, and the strict comparison keeps the earliest pair on a tie.
                    if (best > bias1)
                    {
                        best = bias1;
                        best_index = before_index;
                        best_best_index = before_index + 1;
                    }

                    bias1 =
                        (Math.Abs(paletteAnalysis[before_index].hue - paletteAnalysis[before_index + 2].hue) << 3) +
                        (Math.Abs(paletteAnalysis[before_index].var - paletteAnalysis[before_index + 2].var) << 2) +
                        Math.Abs(paletteAnalysis[before_index].sat - paletteAnalysis[before_index + 2].sat) + (
                            paletteAnalysis[before_index].bias * paletteAnalysis[before_index + 2].bias);

                    if (best > bias1)
                    {
                        best = bias1;
                        best_index = before_index;
                        best_best_index = before_index + 2;
                    }
                }

                // After the loop, before_index equals it_index - 2, so stepping back one lets the
                // next lines compare the last two clusters, a pair the loop never covered.
                before_index--;

                // the loop iterator goes 2 indexes ahead so need to test between the last and the next to last entries
                bias1 = (Math.Abs(paletteAnalysis[before_index + 2].hue - paletteAnalysis[before_index + 1].hue) << 3) +
                        (Math.Abs(paletteAnalysis[before_index + 2].var - paletteAnalysis[before_index + 1].var) << 2) +
                        Math.Abs(paletteAnalysis[before_index + 2].sat - paletteAnalysis[before_index + 1].sat) + (
                            paletteAnalysis[before_index + 2].bias * paletteAnalysis[before_index + 1].bias);

                if (best > bias1)
                {
                    best = bias1;
                    // these 2 get switched up because the reduction is not from before_index + 1, but before_index + 2
                    best_index = before_index + 1; // the survivor
                    best_best_index = before_index + 2; // the close color destroyed
                }

                // found the best color to remove
                if (paletteAnalysis[best_index].bias >= paletteAnalysis[best_best_index].bias)
                {
                    for (int index = best_best_index; index < it_index - 2; index++)
                    {
                        // in place shift overwrite
                        paletteAnalysis[index] = paletteAnalysis[index + 2];
                    }

                    it_index--;

                    // raise the bias to limit removal
                    paletteAnalysis[best_index].bias += 25;
                }
                else
                {
                    for (int index = best_index; index < it_index - 1; index++)
                    {
                        // in place shift overwrite
                        paletteAnalysis[index] = paletteAnalysis[index + 2];
                    }

                    it_index--;

                    // raise the bias to limit removal
                    paletteAnalysis[best_index].bias += 25;
                }
            }

            // now the palette has been reduced

            _reducedPaletteSize = _pals_numCuples < reducedpalsize ? _pals_numCuples : reducedpalsize;
            // fill lookup table
            for (it_index = 0; it_index < _pals_numCuples; it_index++)
            {
                // Each custom color's HLS values are compared with the first min(custom count, 56)
                // clusters, using the same 8, 4 and 1 weights but no bias, and the lowest cost
                // picks its palette slot. Here the locals var and hue receive the first and second
                // outputs and are compared with the hue and var fields respectively, so the
                // weighting matches the reduction step.
                best = int.MaxValue;
                ColorChannels.GetHLSFromRGB(m_customColors[it_index], ref var, ref hue, ref sat);
                for (i = 0; i < _reducedPaletteSize; i++)
                {
                    bias1 = (Math.Abs(var - paletteAnalysis[i].hue) << 3) + (Math.Abs(hue - paletteAnalysis[i].var) << 2) + Math.Abs(sat - paletteAnalysis[i].sat);
                    if (bias1 < best)
                    {
                        best_best_index = i;
                        best = bias1;
                    }
                }

                colorTranslator[it_index] = (ushort)best_best_index;
            }

            if (it_index == 0)
            {
                colorTranslator[0] = 0;
            }

            // now build the output color palette entries
            for (it_index = 0; it_index < _reducedPaletteSize; it_index++)
            {
                // Each reduced slot takes the RGB of the first custom color mapped to it, in
                // custom-list order. The palette is then topped up to 56 entries from the default
                // palette at matching positions, so when 40 colors were added, slot 40 receives
                // default color 40.
                for (i = 0; i < _pals_numCuples; i++)
                {
                    if (colorTranslator[i] == it_index)
                    {
                        m_paletteColors.Add(m_customColors[i]);
                        break;
                    }
                }
            }

            for (it_index = m_paletteColors.Count; it_index < 56; it_index++)
            {
                m_paletteColors.Add(ColorChannels.biff8ColorPalette[it_index]);
            }

            return colorTranslator;
        }

        internal XfRecordCollection XFRecords
        {
            get { return m_xfRecords; }
        }

        internal UniqueItemList<BorderRecord> Borders
        {
            get
            {
                // Lazy init
                if (_borders == null)
                {
                    _borders = new UniqueItemList<BorderRecord>();
                }
                return _borders;
            }
        }

        internal UniqueItemList<FillRecord> Fills
        {
            get
            {
                // Lazy init
                if (_fills == null)
                {
                    _fills = new UniqueItemList<FillRecord>();
                }
                return _fills;
            }
        }

        /// <summary>
        /// Returns a new or reused XF index with one alignment-group property changed. The base
        /// record is never modified; AddCellFormat receives a clone.
        /// </summary>
        internal ushort XFTrans_SetProperty(ushort baseXF, GrapeCity.SpreadBuilder.Style.XFPropID propid, Int16 val)
        {
            // Two clones are taken: newFormat receives the change, while prevFormat holds the
            // values the requested change is compared against.
            XfRecord baseFormat = m_xfRecords.GetRecord(baseXF);
            XfRecord prevFormat = baseFormat.Clone();
            XfRecord newFormat = baseFormat.Clone();

            // A ParentIndex of 0xFFF means no parent, so the default record at index 0 is used
            // instead.
            XfRecord defaultFormat = m_xfRecords.GetRecord((ushort)((baseFormat.ParentIndex != 0xFFF) ? baseFormat.ParentIndex : 0));

            // check for it being parent style

            if (newFormat.FontIndex == defaultFormat.FontIndex)
            {
                newFormat.UsesFont = false; // uses parent font
            }
            else
            {
                newFormat.UsesFont = true;
            }

            // The result is always a cell format, even when baseXF named a style record.
            newFormat.IsStyle = false;

            // This range test relies on the enum order placing every alignment-group id between
            // ALIGNMENT and TEXTROTATION. When the base record defers alignment to its parent,
            // prevFormat becomes the parent, so the no-change test below compares against the
            // values the cell actually shows.
            if (GrapeCity.SpreadBuilder.Style.XFPropID.ALIGNMENT <= propid && propid <= GrapeCity.SpreadBuilder.Style.XFPropID.TEXTROTATION && !baseFormat.UsesAlignment)
            {
                // take the previous XF and flatten it down.
                // backcolor and border color propids aren't flattened since they use color indices which are
                // xf record specific and therefore error-prone to copy
                prevFormat = m_xfRecords.GetRecord((ushort)((baseFormat.ParentIndex != 0xFFF) ? baseFormat.ParentIndex : 0));
                newFormat.HorizontalAlignment = prevFormat.HorizontalAlignment;
                newFormat.VerticalAlignment = prevFormat.VerticalAlignment;
                newFormat.WrapText = prevFormat.WrapText;
                newFormat.IndentLevel = prevFormat.IndentLevel;

                newFormat.Rotation = prevFormat.Rotation;
                newFormat.JustifyLastLine = prevFormat.JustifyLastLine;
                newFormat.ReadingOrder = prevFormat.ReadingOrder;
                newFormat.ShrinkToFit = prevFormat.ShrinkToFit;
            }

            // skip changes that wouldn't affect the base style
            switch (propid)
            {
                // Returning baseXF when the value already matches adds no record. For example,
                // setting the horizontal alignment that the parent already supplies returns the
                // same index.
                case GrapeCity.SpreadBuilder.Style.XFPropID.ALIGNMENT:
                    if (prevFormat.HorizontalAlignment == ((GrapeCity.SpreadBuilder.Style.XFRecord8_hAlignments)(ushort)val))
                        return baseXF;
                    break;
                case GrapeCity.SpreadBuilder.Style.XFPropID.VERTALIGNMENT:
                    if (prevFormat.VerticalAlignment == ((GrapeCity.SpreadBuilder.Style.XFRecord8_vAlignments)(ushort)val))
                        return baseXF;
                    break;
                case GrapeCity.SpreadBuilder.Style.XFPropID.TEXTROTATION:
                    if (prevFormat.Rotation == val)
                        return baseXF;
                    break;
            }

            // make the specified change
            switch (propid)
            {
                // Each case sets UsesAlignment, so the record stops deferring to its parent for
                // all alignment fields. Those fields hold either the base's own values or the ones
                // copied from the parent above.
                case GrapeCity.SpreadBuilder.Style.XFPropID.ALIGNMENT:
                    newFormat.UsesAlignment = true; // not use parent format for alignment
                    newFormat.HorizontalAlignment = (GrapeCity.SpreadBuilder.Style.XFRecord8_hAlignments)(ushort)val;
                    break;
                case GrapeCity.SpreadBuilder.Style.XFPropID.VERTALIGNMENT:
                    newFormat.UsesAlignment = true; // not use parent format for alignment
                    newFormat.VerticalAlignment = (GrapeCity.SpreadBuilder.Style.XFRecord8_vAlignments)(ushort)val;
                    break;
                case GrapeCity.SpreadBuilder.Style.XFPropID.TEXTROTATION:
                    newFormat.UsesAlignment = true; // not use parent format for alignment
                    newFormat.Rotation = (ushort)val;
                    break;
            }

            // AddCellFormat returns the index of the resulting record.
            return m_xfRecords.AddCellFormat(newFormat);
        }

        internal Int16 XF_GetProperty(ushort xfIndex, GrapeCity.SpreadBuilder.Style.XFPropID propid)
        {
            // Reads the three alignment properties straight from the record without resolving its
            // parent. Any other propid throws ArgumentOutOfRangeException.
            XfRecord format = m_xfRecords.GetRecord(xfIndex);

            switch (propid)
            {
                case GrapeCity.SpreadBuilder.Style.XFPropID.ALIGNMENT:
                    return (Int16)(ushort)format.HorizontalAlignment;
                case GrapeCity.SpreadBuilder.Style.XFPropID.VERTALIGNMENT:
                    return (Int16)(ushort)format.VerticalAlignment;
                case GrapeCity.SpreadBuilder.Style.XFPropID.TEXTROTATION:
                    return (Int16)format.Rotation;
                default:
                    throw new ArgumentOutOfRangeException("propid", propid, Resources.UnknownPropertyId);
            }
        }

        internal ushort GetColorIndexFromColor(PaletteColor color)
        {
            // loop through all the colors to see if the one we want exists already.
            for (int i = 0; i < m_customColors.Count; ++i)
            {
                if (m_customColors[i] == color)
                    return (ushort)i;
            }

            // add the color to the color group, and return the index.
            m_customColors.Add(color);
            return (ushort)(m_customColors.Count - 1);
        }

        internal ushort GetColorIndexFromColor7Bit(PaletteColor color)
        {
            // loop through all the colors to see if the one we want exists already.
            for (int i = 0; i < m_customColors.Count; ++i)
            {
                if (m_customColors[i] == color)
                    return (ushort)i;
            }

            if (m_customColors.Count > 127)
            {
                byte hue = 0, var = 0, sat = 0;
                byte hue2 = 0, var2 = 0, sat2 = 0;
                int b;
                int bestMatch = Int32.MaxValue;
                int bestIndex = 0;
                ColorChannels.GetHLSFromRGB(color, ref hue2, ref var2, ref sat2);
                for (int i = 0; i < 128; ++i)
                {
                    ColorChannels.GetHLSFromRGB(m_customColors[i], ref hue, ref var, ref sat);

                    b = (400 * Math.Abs(hue - hue2)) + (20 * Math.Abs(var - var2)) + Math.Abs(sat - sat2);
                    if (b < bestMatch)
                    {
                        bestIndex = i;
                        bestMatch = b;
                    }

                }

                return (ushort)bestIndex;
            }

            // add the color to the color group, and return the index.
            m_customColors.Add(color);
            return (ushort)(m_customColors.Count - 1);
        }


        internal ushort XFTrans_SetFillForeColor(ushort baseXF, Color color)
        {
            // Produces a solid-fill cell format. The clone is detached from its parent
            // (ParentIndex 0) and owns its pattern; a visible color gets FillPattern 1 with the
            // 7-bit color index as foreground. The background index is reset to 0 and the
            // default-pattern flag is cleared, so XF_GetFillColor then returns the palette color
            // instead of white.
            XfRecord baseFormat = XFRecords.GetRecord(baseXF);

            ushort colorIndex = GetColorIndexFromColor7Bit((PaletteColor)color);

            XfRecord defaultFormat = XFRecords.GetRecord((ushort)((baseFormat.ParentIndex != 0xFFF) ? baseFormat.ParentIndex : 0));

            XfRecord newFormat = baseFormat.Clone();
            newFormat.ParentIndex = 0x0;  // any flattening of xf's invalidate this field
            newFormat.IsStyle = false;

            // check for it being parent style

            if (newFormat.FontIndex == defaultFormat.FontIndex)
            {
                newFormat.UsesFont = false; // uses parent font
            }
            else
            {
                newFormat.UsesFont = true;
            }

            newFormat.UsesPattern = true; // not use parent format for brush

            // A transparent or empty colour clears the pattern instead of storing a colour;
            // FillPattern 0 reads back as Color.Empty.
            if (Color.Transparent.Equals(color) || color.IsEmpty)
            {
                newFormat.FillPattern = 0;
            }

            else
            {
                newFormat.PatternForeColor = colorIndex;
                newFormat.FillPattern = 1;
            }

            newFormat.PatternBackColor = 0;
            newFormat.HasDefaultPattern = false;

            XFRecords.UpdateUsedAttributes(newFormat);

            return XFRecords.AddCellFormat(newFormat);
        }

        internal Color XF_GetFillColor(ushort xfIndex)
        {
            // FillPattern 0 means no fill and returns Color.Empty. Otherwise, a record flagged
            // HasDefaultPattern reads as white whatever its foreground index, and every other
            // record resolves its foreground index through GetColor.
            ushort colorIndex;
            XfRecord format = XFRecords.GetRecord(xfIndex);

            if (format.FillPattern == 0)
            {
                // invisible
                return Color.Empty;
            }
            else
            {
                colorIndex = format.PatternForeColor;
                if (format.HasDefaultPattern)
                {
                    return (Color)ColorChannels.BIFFCOLOR_WHITE;
                }
                else
                {
                    return (Color)GetColor(colorIndex);
                }
            }
        }

        internal ushort XFTrans_SetTextColor(ushort baseXF, PaletteColor color)
        {
            // get the font
            ushort prevFontIndex;
            // currentFontIndex holds a color index from GetColorIndexFromColor, not a font index,
            // and that color list is not capped at 128 as it is for fills. WithColorIndex returns
            // the font to use. If that is the font the XF already resolves to, baseXF is returned
            // and no record is added.
            ushort currentFontIndex;
            XfRecord XFRecord = XFRecords.GetRecord(baseXF);

            prevFontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            currentFontIndex = GetColorIndexFromColor(color);

            ushort newFontId = m_fonts.WithColorIndex(prevFontIndex, currentFontIndex);

            if (newFontId == prevFontIndex)
            {
                return baseXF;
            }

            XfRecord newFormat = XFRecord.Clone();
            newFormat.ParentIndex = 0x0; // any flattening of xf's invalidate this field
            newFormat.IsStyle = false;
            newFormat.UsesFont = true;
            newFormat.FontIndex = newFontId;

            // Clearing TextColorAuto makes XF_GetTextColor read the stored font color instead of
            // the automatic black.
            newFormat.TextColorAuto = false;

            return XFRecords.AddCellFormat(newFormat);
        }

        internal Color XF_GetTextColor(ushort xfIndex)
        {
            // The effective font is resolved through the parent when needed. TextColorAuto takes
            // precedence: such records read as black whatever color their font carries, and
            // otherwise the font's color index is resolved through GetColor.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(xfIndex);

            ushort colorIndex = m_fonts.GetColorIndex(fontIndex);

            XfRecord formatRef = XFRecords.GetRecord(xfIndex);

            if (formatRef.TextColorAuto.Equals(true))
                return (Color)ColorChannels.BIFFCOLOR_BLACK;

            return (Color)GetColor(colorIndex);
        }

        internal ushort XFTrans_GetFontIndexByXFIndex(ushort baseXF)
        {
            // When the record does not use its own font, the parent's FontIndex is returned
            // (record 0 when ParentIndex is 0xFFF). Only one level is followed, so the parent's
            // own UsesFont flag is not consulted.
            XfRecord info = XFRecords.GetRecord(baseXF);
            if (info.UsesFont.Equals(false))
            {
                return XFRecords.GetRecord((ushort)((info.ParentIndex != 0xFFF) ? info.ParentIndex : 0)).FontIndex;
            }

            return info.FontIndex;
        }

        internal ushort XFTrans_SetFontName(ushort baseXF, string val)
        {
            // Unlike XFTrans_SetTextColor, this always goes through AddCellFormat, even if the
            // face name is unchanged. The font table's WithFaceName supplies the font index that
            // carries the new name.
            XfRecord XFRecord = XFRecords.GetRecord(baseXF);
            ushort XFFontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);

            XFFontIndex = m_fonts.WithFaceName(XFFontIndex, val);

            XfRecord newXF = XFRecord.Clone();
            newXF.ParentIndex = 0x0; // any flattening of xf's invalidate this field
            newXF.IsStyle = false;
            newXF.UsesFont = true;
            newXF.FontIndex = XFFontIndex;

            return XFRecords.AddCellFormat(newXF);
        }

        internal string XF_GetFontName(ushort baseXF)
        {
            // Resolves the effective font first, so a record that defers to its parent reports the
            // parent's face name.
            ushort XFFontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            XfRecord info = XFRecords.GetRecord(baseXF);

            return m_fonts.GetFaceName(XFFontIndex);
        }

        internal ushort XFTrans_SetFontBold(ushort baseXF, bool flag)
        {
            // The bold, italic, size, underline and strikeout setters share one shape: resolve the
            // effective font, ask the font table for a variant with one attribute changed, then
            // pass that variant and the base record to XF_MapFontXF.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            XfRecord prevFormat = XFRecords.GetRecord(baseXF);

            fontIndex = m_fonts.WithBold(fontIndex, flag);

            return XF_MapFontXF(prevFormat, fontIndex);
        }

        internal ushort XF_MapFontXF(XfRecord prevXF, ushort newFontIndex)
        {

            // Clones prevXF, detaches the clone from its parent by setting ParentIndex to 0, and
            // marks it as a non-style cell format that owns its font and uses newFontIndex. The
            // record goes through AddCellFormat even when newFontIndex equals the current font.
            XfRecord newXF = prevXF.Clone();
            newXF.ParentIndex = 0x0; // any flattening of xf's invalidate this field
            newXF.IsStyle = false;
            newXF.UsesFont = true;
            newXF.FontIndex = newFontIndex;

            return XFRecords.AddCellFormat(newXF);
        }

        internal bool XF_GetFontBold(ushort baseXF)
        {
            // Reads from the effective font, following the parent when the record defers its font.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);

            return m_fonts.IsBold(fontIndex);
        }

        internal ushort XFTrans_SetFontItalic(ushort baseXF, bool flag)
        {
            // Same flow as XFTrans_SetFontBold, with WithItalic producing the variant font.
            XfRecord prevXF = XFRecords.GetRecord(baseXF);
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            fontIndex = m_fonts.WithItalic(fontIndex, flag);

            return XF_MapFontXF(prevXF, fontIndex);
        }

        internal bool XF_GetFontItalic(ushort baseXF)
        {
            // Resolves the effective font, then asks the font table whether that font is italic.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            XfRecord info = XFRecords.GetRecord(baseXF);

            return m_fonts.IsItalic(fontIndex);
        }

        internal ushort XFTrans_SetFontSize(ushort baseXF, double val)
        {
            // val is passed to WithHeight unchanged, and XF_GetFontSize returns whatever GetHeight
            // stores for the resulting font.
            XfRecord prevXF = XFRecords.GetRecord(baseXF);
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);

            fontIndex = m_fonts.WithHeight(fontIndex, val);

            return XF_MapFontXF(prevXF, fontIndex);
        }

        internal double XF_GetFontSize(ushort baseXF)
        {
            // Reports the height of the effective font, which is the parent's font when the record
            // does not use its own.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);

            return m_fonts.GetHeight(fontIndex);
        }

        internal ushort XFTrans_SetFontUnderlineStyle(ushort baseXF, GrapeCity.SpreadBuilder.Style.FontUnderlineStyles style)
        {
            // Same flow as the other font setters, with WithUnderline producing a font that
            // carries the given underline style.
            XfRecord prevXF = XFRecords.GetRecord(baseXF);
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);

            fontIndex = m_fonts.WithUnderline(fontIndex, style);

            return XF_MapFontXF(prevXF, fontIndex);
        }

        internal GrapeCity.SpreadBuilder.Style.FontUnderlineStyles XF_GetFontUnderlineStyle(ushort baseXF)
        {
            // Resolves the effective font and returns its underline style from the font table.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            XfRecord info = XFRecords.GetRecord(baseXF);

            return m_fonts.GetUnderline(fontIndex);
        }

        internal ushort XFTrans_SetFontStrikeOut(ushort baseXF, bool flag)
        {
            // Same flow as the other font setters, with WithStrikeOut producing the variant font.
            XfRecord prevXF = XFRecords.GetRecord(baseXF);
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);

            fontIndex = m_fonts.WithStrikeOut(fontIndex, flag);

            return XF_MapFontXF(prevXF, fontIndex);
        }

        internal bool XF_GetFontStrikeOut(ushort baseXF)
        {
            // Resolves the effective font and asks the font table whether it is struck out.
            ushort fontIndex = XFTrans_GetFontIndexByXFIndex(baseXF);
            XfRecord info = XFRecords.GetRecord(baseXF);

            return m_fonts.IsStrikeOut(fontIndex);
        }

        /// <summary>
        /// Read by both TraceVerbose overloads; their output appears only when this switch is
        /// enabled.
        /// </summary>
        private static readonly BooleanSwitch tracingSwitch =
            new BooleanSwitch("{ABB3EB71-A15C-49be-85B0-71A0256AF63C}", "{ABB3EB71-A15C-49be-85B0-71A0256AF63C}");

        #endregion

        #region Style Related Functions

        internal IEnumerable<BuiltInStyle> GetBuiltInStyles()
        {
            // Returns the style table's Styles directly, so each call reflects the defaults Clear
            // added plus any later changes to that table.
            return m_builtInStyles.Styles;
        }

        #endregion
    }
}

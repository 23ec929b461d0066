using System.ComponentModel;

namespace GrapeCity.SharpCells
{
    /// <summary>
    /// File formats a workbook can be saved in; the values follow declaration order starting at 0.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum FileFormat
    {

        /// <summary>
        /// CSV (Comma delimited)
        /// </summary>
        Csv,

        /// <summary>
        /// CSV (MS-DOS)
        /// </summary>
        CsvMSDos,

        /// <summary>
        /// Current platform text
        /// </summary>
        CurrentPlatformText,

        /// <summary>
        /// DIF (Data Interchange Format)
        /// </summary>
        Dif,

        /// <summary>
        /// Excel 2 Far East
        /// </summary>
        Excel2FarEast,

        /// <summary>
        /// Excel 4
        /// </summary>
        Excel4,

        /// <summary>
        /// Excel add-in
        /// </summary>
        AddIn,

        /// <summary>
        /// CSV (Macintosh)
        /// </summary>
        CsvMac,

        /// <summary>
        /// CSV (Windows)
        /// </summary>
        CsvWindows,

        /// <summary>
        /// Dbase 2
        /// </summary>
        Dbf2,

        /// <summary>
        /// Dbase 3
        /// </summary>
        Dbf3,

        /// <summary>
        /// Dbase 4
        /// </summary>
        Dbf4,

        /// <summary>
        /// Excel 2 or Excel 97
        /// </summary>
        Excel2,

        /// <summary>
        /// Excel 3 or Excel 97
        /// </summary>
        Excel3,

        /// <summary>
        /// Excel 4 workbook
        /// </summary>
        Excel4Workbook,

        /// <summary>
        /// Excel 5 or Excel 95
        /// </summary>
        Excel5,

        /// <summary>
        /// Excel 7 or Excel 95
        /// </summary>
        Excel7,

        /// <summary>
        /// Excel 95 or Excel 97
        /// </summary>
        Excel9795,

        /// <summary>
        /// HTML
        /// </summary>
        Html,

        /// <summary>
        /// International Excel add-in
        /// </summary>
        IntlAddIn,

        /// <summary>
        /// International Excel macro
        /// </summary>
        IntlMacro,

        /// <summary>
        /// SYLK (Symbolic Link)
        /// </summary>
        Sylk,

        /// <summary>
        /// Excel template
        /// </summary>
        Template,

        /// <summary>
        /// Current platform text (Macintosh)
        /// </summary>
        TextMac,

        /// <summary>
        /// Current platform text (MS-DOS)
        /// </summary>
        TextMSDos,

        /// <summary>
        /// Current platform text (PRN)
        /// </summary>
        TextPrinter,

        /// <summary>
        /// Current platform text (Windows)
        /// </summary>
        TextWindows,

        /// <summary>
        /// Text
        /// </summary>
        UnicodeText,

        /// <summary>
        /// Web archive
        /// </summary>
        WebArchive,

        /// <summary>
        /// Lotus 123
        /// </summary>
        WJ2WD1,

        /// <summary>
        /// Lotus 123 v3.x
        /// </summary>
        WJ3,

        /// <summary>
        /// Lotus 123 v3.x
        /// </summary>
        WJ3FJ3,

        /// <summary>
        /// Lotus 123 v1.x, v2.x
        /// </summary>
        WK1,

        /// <summary>
        /// Lotus 123 All
        /// </summary>
        Wk1All,

        /// <summary>
        /// Lotus 123 v2.x
        /// </summary>
        WK1Fmt,

        /// <summary>
        /// Lotus 123 v3.x or 4.x
        /// </summary>
        WK3,

        /// <summary>
        /// Lotus 123 v3.x or 4.x
        /// </summary>
        WK3FM3,

        /// <summary>
        /// Lotus 123 v4.x
        /// </summary>
        WK4,

        /// <summary>
        /// Lotus 123 v1.x
        /// </summary>
        WKS,

        /// <summary>
        /// Excel workbook
        /// </summary>
        WorkbookNormal,

        /// <summary>
        /// Microsoft Works 2 Far East
        /// </summary>
        Works2FarEast,

        /// <summary>
        /// Quattro PRO
        /// </summary>
        WQ1,

        /// <summary>
        /// XML Spreadsheet
        /// </summary>
        XmlSpreadsheet
    }

    
}

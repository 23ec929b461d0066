/*
 * Defines numeric command IDs as unsigned 32-bit constants, grouped loosely by value range. Low
 * values cover alignment, sizing, spacing, text formatting and view toggles. 0x0537–0x053A cover
 * view-menu entries, 0x0540–0x0545 report layout and settings, 0x0600–0x0604 insert and border
 * commands, 0x0700–0x0712 zoom, font and color, and 0x0804 stands alone.
 */
namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>
    /// Declaration order does not follow value order (0x0005 is declared before 0x0003, for
    /// example), so a new ID must be checked against the whole list before it is chosen.
    /// </summary>
    class PkgCmdIDList
    {
        public const uint cmdAlignToGrid = 0x0005;
        public const uint cmdAlignLeft = 0x0003;
        public const uint cmdAlignRight = 0x0004;
        public const uint cmdAlignTop = 0x0006;
        public const uint cmdAlignHorizontalCenters = 0x0002;
        public const uint cmdAlignBottom = 0x0001;
        /// <summary>
        /// Each combo ID is followed by a Fill ID exactly one higher: 0x0072/0x0073, 0x0074/0x0075,
        /// 0x0076/0x0077, and 0x0039/0x003A for zoom. Keep that pairing when adding a combo.
        /// </summary>
        public const uint cmdStyleCombo = 0x0072;
        public const uint cmdStyleComboFill = 0x0073;
        public const uint cmdFontCombo = 0x0074;
        public const uint cmdFontComboFill = 0x0075;
        public const uint cmdSizeCombo = 0x0076;
        public const uint cmdSizeComboFill = 0x0077;
        public const uint cmdZoomCombo = 0x0039;
        public const uint cmdZoomComboFill = 0x003A;
        public const uint cmdSizeToControlWidth = 0x0025;
        public const uint cmdSizeToControlHeight = 0x0024;
        public const uint cmdSizeToControl = 0x0023;
        public const uint cmdSizeToGrid = 0x0027;
        public const uint cmdHorizSpaceMakeEqual = 0x0018;
        public const uint cmdHorizSpaceIncrease = 0x0017;
        public const uint cmdHorizSpaceDecrease = 0x0016;
        public const uint cmdHorizSpaceConcatenate = 0x0015;
        public const uint cmdVertSpaceMakeEqual = 0x0031;
        public const uint cmdVertSpaceIncrease = 0x0030;
        public const uint cmdVertSpaceDecrease = 0x002F;
        public const uint cmdVertSpaceConcatenate = 0x002E;
        public const uint cmdBringToFront = 0x000B;
        public const uint cmdSendToBack = 0x0021;
        public const uint cmdBold = 0x0034;
        public const uint cmdItalic = 0x0019;
        public const uint cmdUnderline = 0x001A;
        public const uint cmdLeftJustify = 0x001B;
        public const uint cmdCenterJustify = 0x001C;
        public const uint cmdRightJustify = 0x001D;
        public const uint cmdFullJustify = 0x001E;
        public const uint cmdBullets = 0x001F;
        public const uint cmdOutdent = 0x0020;
        public const uint cmdIndent = 0x0071;
        public const uint cmdFontColor = 0x0022;
        public const uint cmdLineColor = 0x0023;
        /// <summary>
        /// The four toggle IDs run 0x0078, 0x0079, then jump to 0x0080 and 0x0081, so they do not
        /// form one contiguous block.
        /// </summary>
        public const uint cmdToggleViewExplorer = 0x0078;
        public const uint cmdToggleViewLayerList = 0x0079;
        public const uint cmdToggleViewGroupEditor = 0x0080;
        public const uint cmdToggleViewReportsLibrary = 0x0081;
        public const uint cmdViewGrid = 0x002B;
        public const uint cmdReorderGroups = 0x002C;
        public const uint cmdSameWidth = 0x0032;
        public const uint cmdSameHeight = 0x0033;
        public const uint cmdEditOle = 0x0038;

        /// <summary>
        /// View-menu IDs form a contiguous block, one per toggle above and in the same order:
        /// explorer, layer list, group editor, reports library.
        /// </summary>
        public const uint cmdViewMenuExplorer = 0x0537;
        public const uint cmdViewMenuLayerList = 0x0538;
        public const uint cmdViewMenuGroupEditor = 0x0539;
        public const uint cmdViewMenuReportsLibrary = 0x053A;

        public const uint cmdRPXConverter = 0x0804;

        /// <summary>
        /// These four IDs are not contiguous: 0x0541 and 0x0543 are unused between them.
        /// </summary>
        public const uint cmdReportSaveLayout = 0x0540;
        public const uint cmdReportLoadLayout = 0x0542;
        public const uint cmdReportEditDataSource = 0x0544;
        public const uint cmdReportEditSettings = 0x0545;

        /// <summary>
        /// Header/footer insertion, border formatting and field insertion occupy 0x0600–0x0604
        /// consecutively.
        /// </summary>
        public const uint cmdInsertPageHF = 0x0600;
        public const uint cmdInsertGroupHF = 0x0601;
        public const uint cmdInsertReportHF = 0x0602;

        public const uint cmdFormatBorder = 0x0603;
        public const uint cmdInsertField = 0x0604;

        /// <summary>
        /// Zoom, font, color and class-name IDs run 0x0700–0x0706, while the two color dialog IDs
        /// sit apart at 0x0711 and 0x0712.
        /// </summary>
        public const uint cmdZoomOut = 0x0700;
        public const uint cmdZoomIn = 0x0701;
        public const uint cmdFontName = 0x0702;
        public const uint cmdFontSize = 0x0703;
        public const uint cmdForeColor = 0x0704;
        public const uint cmdBackColor = 0x0705;
        public const uint cmdClassName = 0x0706;
        public const uint cmdForeColorDlg = 0x0711;
        public const uint cmdBackColorDlg = 0x0712;
    }
}

// ReSharper disable InconsistentNaming

namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>
    /// Numeric command IDs as public uint constants. Being const, each value is copied into the
    /// code that uses it at compile time. Values are not assigned in declaration order, so that
    /// order carries no meaning.
    /// </summary>
    internal class PkgCmdIDList
    {
        public const uint cmdAlignToGrid = 5u;
        public const uint cmdAlignLeft = 3u;
        public const uint cmdAlignRight = 4u;
        public const uint cmdAlignTop = 6u;
        public const uint cmdAlignHorizontalCenters = 2u;
        public const uint cmdAlignBottom = 1u;
        /// <summary>
        /// Each combo ID is followed by a Fill ID one higher: 114 and 115, 116 and 117, 118 and
        /// 119.
        /// </summary>
        public const uint cmdStyleCombo = 114u;
        public const uint cmdStyleComboFill = 115u;
        public const uint cmdFontCombo = 116u;
        public const uint cmdFontComboFill = 117u;
        public const uint cmdSizeCombo = 118u;
        public const uint cmdSizeComboFill = 119u;
        /// <summary>
        /// The same combo and Fill pairing, one apart: 57 and 58.
        /// </summary>
        public const uint cmdZoomCombo = 57u;
        public const uint cmdZoomComboFill = 58u;
        public const uint cmdSizeToControlWidth = 37u;
        public const uint cmdSizeToControlHeight = 36u;
        public const uint cmdSizeToControl = 35u;
        public const uint cmdSizeToGrid = 39u;
        public const uint cmdHorizSpaceMakeEqual = 24u;
        public const uint cmdHorizSpaceIncrease = 23u;
        public const uint cmdHorizSpaceDecrease = 22u;
        public const uint cmdHorizSpaceConcatenate = 21u;
        public const uint cmdVertSpaceMakeEqual = 49u;
        public const uint cmdVertSpaceIncrease = 48u;
        public const uint cmdVertSpaceDecrease = 47u;
        public const uint cmdVertSpaceConcatenate = 46u;
        public const uint cmdBringToFront = 11u;
        public const uint cmdSendToBack = 33u;
        public const uint cmdBold = 52u;
        public const uint cmdItalic = 25u;
        public const uint cmdUnderline = 26u;
        public const uint cmdLeftJustify = 27u;
        public const uint cmdCenterJustify = 28u;
        public const uint cmdRightJustify = 29u;
        public const uint cmdFullJustify = 30u;
        public const uint cmdBullets = 31u;
        public const uint cmdOutdent = 32u;
        public const uint cmdIndent = 113u;
        public const uint cmdFontColor = 34u;
        public const uint cmdLineColor = 35u;
        /// <summary>
        /// These toggle IDs, 120, 121, 128 and 129, are kept apart from the view-menu IDs 1335 to
        /// 1338, which carry the same four names: Explorer, LayerList, GroupEditor and
        /// ReportsLibrary.
        /// </summary>
        public const uint cmdToggleViewExplorer = 120u;
        public const uint cmdToggleViewLayerList = 121u;
        public const uint cmdToggleViewGroupEditor = 128u;
        public const uint cmdToggleViewReportsLibrary = 129u;
        public const uint cmdViewGrid = 43u;
        public const uint cmdReorderGroups = 44u;
        public const uint cmdSameWidth = 50u;
        public const uint cmdSameHeight = 51u;
        public const uint cmdEditOle = 56u;
        /// <summary>
        /// A contiguous block from 1335 to 1338, in the same order as the toggle commands.
        /// </summary>
        public const uint cmdViewMenuExplorer = 1335u;
        public const uint cmdViewMenuLayerList = 1336u;
        public const uint cmdViewMenuGroupEditor = 1337u;
        public const uint cmdViewMenuReportsLibrary = 1338u;
        public const uint cmdRPXConverter = 2052u;
        public const uint cmdReportSaveLayout = 1344u;
        public const uint cmdReportLoadLayout = 1346u;
        public const uint cmdReportEditDataSource = 1348u;
        public const uint cmdReportEditSettings = 1349u;
        /// <summary>
        /// The insert and format commands take the contiguous block from 1536 to 1540.
        /// </summary>
        public const uint cmdInsertPageHF = 1536u;
        public const uint cmdInsertGroupHF = 1537u;
        public const uint cmdInsertReportHF = 1538u;
        public const uint cmdFormatBorder = 1539u;
        public const uint cmdInsertField = 1540u;

        /// <summary>
        /// The zoom, font, color and class-name commands run contiguously from 1792 to 1798.
        /// </summary>
        public const uint cmdZoomOut = 1792u;
        public const uint cmdZoomIn = 1793u;
        public const uint cmdFontName = 1794u;
        public const uint cmdFontSize = 1795u;
        public const uint cmdForeColor = 1796u;
        public const uint cmdBackColor = 1797u;
        public const uint cmdClassName = 1798u;

        /// <summary>
        /// The dialog variants of the fore and back color commands, 1809 and 1810, keep the same
        /// fore-then-back order as 1796 and 1797.
        /// </summary>
        public const uint cmdForeColorDlg = 1809u;
        public const uint cmdBackColorDlg = 1810u;
    }
}

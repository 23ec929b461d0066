/*
 * Gives the designer's menu commands shared identities as CommandID instances, each pairing a
 * command group GUID with an integer ID. Most use ReportsUICommandsGroup or VSStandardMenuGroup,
 * which come in through the using static of UIContexts. The script editor group and the data
 * explorer group are declared here with literal GUIDs. A CommandID matches another only when both
 * the group and the ID are equal, so the same number can appear in two groups without a clash.
 * Static readonly fields are initialized in declaration order on first use, so each GUID field
 * must sit above every CommandID that reads it.
 */
using System.ComponentModel.Design;
using static GrapeCity.ActiveReports.Design.Win.Internal.UIContexts;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Holds fields only and no mutable state. A CommandID exposes its Guid and ID as read-only, so
    /// one instance can be handed to every menu service and handler.
    /// </summary>
    internal static class ReportDesignerCommands
    {
        /// <summary>
        /// This value is 10, the same number as AddEmbeddedStyleSheetID. It is paired with
        /// ScriptEditorCommandGroup rather than DataExplorerCommandGroup, so the two commands stay
        /// distinct.
        /// </summary>
        internal const int SelectedScriptEditordMenuId = 0x00A;
        /// <summary>
        /// These int constants, 0 to 13, are the IDs used under DataExplorerCommandGroup below.
        /// Being const, they can serve as case labels where code switches on CommandID.ID; the
        /// readonly CommandID fields cannot.
        /// </summary>
        internal const int AddID = 0;
        internal const int AddDataSourceID = 1;
        internal const int AddDataSetID = 2;
        internal const int AddParameterID = 3;
        internal const int AddEmbeddedImageID = 4;
        internal const int EditID = 5;
        internal const int RemoveID = 6;
        /// <summary>
        /// Each constant in this run feeds exactly one DataExplorer CommandID further down, so
        /// changing a value here renumbers that command.
        /// </summary>
        internal const int ShareDataSourceID = 7;
        internal const int EditSharedDataSourceID = 8;
        internal const int DataExplorerMenuCommandID = 9;
        internal const int AddEmbeddedStyleSheetID = 10;
        /// <summary>
        /// AddSharedDataSetID and AddSlicerID come after AddEmbeddedStyleSheetID in number even
        /// though they are declared next to other add commands; a new id here needs the next unused
        /// number, which is 14, not a gap in the sequence.
        /// </summary>
        internal const int AddSharedDataSetID = 11;
        internal const int AddSlicerID = 12;
        internal const int AddDataDisplayControlID = 13;
        /// <summary>
        /// Uses Guid.Empty with ID 0. DataExplorerAdd also has ID 0, but under a non-empty literal
        /// GUID, so Equals between the two is false.
        /// </summary>
        internal static readonly CommandID Empty = new CommandID(
                System.Guid.Empty, 0);
        /// <summary>
        /// The banded list header, footer, group insert and group delete take 0x15C, 0x15D, 0x15E
        /// and 0x160, with 0x15F unused here. The toggle and update commands for the same control
        /// sit in the 0xF0xx run instead: 0xF021 to 0xF023.
        /// </summary>
        internal static readonly CommandID BandedListHeader = new CommandID(
                ReportsUICommandsGroup, 0x15C);
        internal static readonly CommandID BandedListFooter = new CommandID(
               ReportsUICommandsGroup, 0x15D);
        internal static readonly CommandID ToggleBandedListHeader = new CommandID(
              ReportsUICommandsGroup, 0xF021);
        internal static readonly CommandID ToggleBandedListFooter = new CommandID(
             ReportsUICommandsGroup, 0xF022);
        internal static readonly CommandID InsertBandedListGroup = new CommandID(
                 ReportsUICommandsGroup, 0x15E);
        internal static readonly CommandID DeleteBandedListGroup = new CommandID(
                 ReportsUICommandsGroup, 0x160);
        internal static readonly CommandID UpdateBandedList = new CommandID(
                 ReportsUICommandsGroup, 0xF023);
        /// <summary>
        /// These are declared as insert, select and delete, but numbered 0x16F, 0x172 and 0x171.
        /// The values 0x170 and 0x173 are not used in this class.
        /// </summary>
        internal static readonly CommandID InsertFixedPage = new CommandID(
                ReportsUICommandsGroup, 0x16f);
        internal static readonly CommandID SelectFixedPage = new CommandID(
                ReportsUICommandsGroup, 0x172);
        internal static readonly CommandID DeleteFixedPage = new CommandID(
                ReportsUICommandsGroup, 0x171);
        /// <summary>
        /// The report section commands take the consecutive IDs 0x1200 to 0x1203, and the run
        /// continues with insert and duplicate at 0x1204 and 0x1205.
        /// </summary>
        internal static readonly CommandID AddReportSection = new CommandID(
                ReportsUICommandsGroup, 0x1200);
        internal static readonly CommandID DeleteReportSection = new CommandID(
                ReportsUICommandsGroup, 0x1201);
        internal static readonly CommandID ReportSectionPageHeader = new CommandID(
                ReportsUICommandsGroup, 0x1202);
        internal static readonly CommandID ReportSectionPageFooter = new CommandID(
                ReportsUICommandsGroup, 0x1203);
        /// <summary>
        /// The report section designer's insert and duplicate commands, named for the command table's section menu.
        /// </summary>
        internal static readonly CommandID InsertReportSection = new CommandID(
                ReportsUICommandsGroup, 0x1204);
        internal static readonly CommandID DuplicateReportSection = new CommandID(
                ReportsUICommandsGroup, 0x1205);
        /// <summary>
        /// 0x174 continues the fixed page numbers above, and 0x175 and 0x176 follow further down. A
        /// new command in that area should be checked against all of them.
        /// </summary>
        internal static readonly CommandID DragDropFixedPage = new CommandID(
                ReportsUICommandsGroup, 0x174);
        /// <summary>
        /// Matrix commands are split across two ranges. Adding groups uses 0x12B and 0x12C, while
        /// the dynamic group deletes and the update use 0xF013 to 0xF015.
        /// </summary>
        internal static readonly CommandID AddColumnGroup = new CommandID(
                ReportsUICommandsGroup, 0x12B);
        internal static readonly CommandID DeleteDynamicColumnGroup = new CommandID(
              ReportsUICommandsGroup, 0xF014);
        internal static readonly CommandID UpdateMatrix = new CommandID(
              ReportsUICommandsGroup, 0xF013);
        internal static readonly CommandID AddRowGroup = new CommandID(
                ReportsUICommandsGroup, 0x12C);
        internal static readonly CommandID DeleteDynamicRowGroup = new CommandID(
              ReportsUICommandsGroup, 0xF015);
        internal static readonly CommandID EditMailMergeFields = new CommandID(
              ReportsUICommandsGroup, 0xF024);
        /// <summary>
        /// 0xF011 is the lowest ID of the 0xF0xx run in ReportsUICommandsGroup. The highest is
        /// 0xF025 (EditCustomPaletteColors), and 0xF01B to 0xF01F are unused in this class.
        /// </summary>
        internal static readonly CommandID ToggleTableGroupHeader = new CommandID(
              ReportsUICommandsGroup, 0xF011);
        internal static readonly CommandID ToggleTableGroupFooter = new CommandID(
              ReportsUICommandsGroup, 0xF012);
        internal static readonly CommandID InsertGroup = new CommandID(
             ReportsUICommandsGroup, 0x122);
        internal static readonly CommandID DeleteGroups = new CommandID(
             ReportsUICommandsGroup, 0x124);
        /// <summary>
        /// 0x116 is 278 in decimal. It is also the number right after the border run 0x110 to 0x115
        /// at the end of the class.
        /// </summary>
        internal static readonly CommandID InsertRowAbove = new CommandID(
             ReportsUICommandsGroup, 0x116);
        /// <summary>
        /// The table designer's row, section and distribute commands (its UICommand handlers 279 to 289, 4160
        /// and 4161), named for the command table's context menus.
        /// </summary>
        internal static readonly CommandID InsertRowBelow = new CommandID(
             ReportsUICommandsGroup, 0x117);
        internal static readonly CommandID DeleteRows = new CommandID(
             ReportsUICommandsGroup, 0x118);
        /// <summary>
        /// In hex, 0x119 is followed by 0x120, so the values 0x11A to 0x11F are not taken by any
        /// command here.
        /// </summary>
        internal static readonly CommandID TableHeader = new CommandID(
             ReportsUICommandsGroup, 0x119);
        internal static readonly CommandID TableDetails = new CommandID(
             ReportsUICommandsGroup, 0x120);
        internal static readonly CommandID TableFooter = new CommandID(
             ReportsUICommandsGroup, 0x121);
        /// <summary>
        /// These two are 4160 and 4161 in decimal, well above the 0x116 to 0x131 block used by the
        /// other table commands.
        /// </summary>
        internal static readonly CommandID DistributeColumns = new CommandID(
             ReportsUICommandsGroup, 0x1040);
        internal static readonly CommandID DistributeRows = new CommandID(
             ReportsUICommandsGroup, 0x1041);
        internal static readonly CommandID UpdateTable = new CommandID(
           ReportsUICommandsGroup, 0xF016);
        /// <summary>
        /// The general Edit is 0xF020, while EditGroup is 0x123, inside the table group block 0x122
        /// to 0x124.
        /// </summary>
        internal static readonly CommandID Edit = new CommandID(
           ReportsUICommandsGroup, 0xF020);
        internal static readonly CommandID EditGroup = new CommandID(
            ReportsUICommandsGroup, 0x123);
        internal static readonly CommandID EditCustomPaletteColors = new CommandID(
            ReportsUICommandsGroup, 0xF025);
        internal static readonly CommandID EditFilters = new CommandID(
            ReportsUICommandsGroup, 0xF017);
        internal static readonly CommandID ReportClasses = new CommandID(
            ReportsUICommandsGroup, 0xF018);
        /// <summary>
        /// 257 and 256 are written in decimal; they equal 0x101 and 0x100. They sit directly below
        /// ReportProperties (0x102) and PageHeader (0x103), so compare IDs in one base before
        /// picking a new one.
        /// </summary>
        internal static readonly CommandID ReportImages = new CommandID(
            ReportsUICommandsGroup, 257);
        internal static readonly CommandID ReportParams = new CommandID(
            ReportsUICommandsGroup, 256);
        /// <summary>
        /// 545 and 546 are 0x221 and 0x222 in hex, just above OpenChartWizard at 0x213.
        /// </summary>
        internal static readonly CommandID ReportSlicers = new CommandID(
            ReportsUICommandsGroup, 545);
        internal static readonly CommandID ReportParts = new CommandID(
            ReportsUICommandsGroup, 546);
        internal static readonly CommandID ReportReferences = new CommandID(
            ReportsUICommandsGroup, 0xF019);
        /// <summary>
        /// 528 is 0x210, the number right after StyleSheetEditor at 0x20F and above the 0x203 to
        /// 0x20A grid and mouse commands.
        /// </summary>
        internal static readonly CommandID ReportThemes = new CommandID(
            ReportsUICommandsGroup, 528);
        internal static readonly CommandID ReportProperties = new CommandID(
            ReportsUICommandsGroup, 0x102);
        internal static readonly CommandID StyleSheetEditor = new CommandID(
               ReportsUICommandsGroup, 0x20F);
        internal static readonly CommandID FixedLayoutProperties = new CommandID(
               ReportsUICommandsGroup, 0x175);
        /// <summary>
        /// 0x16B is near the fixed page run (0x16F to 0x176) but not in it. ConvertToMaster is much
        /// further away, at 0x192.
        /// </summary>
        internal static readonly CommandID SetMasterReport = new CommandID(
               ReportsUICommandsGroup, 0x16b);
        /// <summary>
        /// The three view commands are the consecutive values 0x806 to 0x808.
        /// </summary>
        internal static readonly CommandID ViewLayout = new CommandID(
            ReportsUICommandsGroup, 0x806);
        internal static readonly CommandID ViewCode = new CommandID(
            ReportsUICommandsGroup, 0x807);
        internal static readonly CommandID ViewPreview = new CommandID(
            ReportsUICommandsGroup, 0x808);
        internal static readonly CommandID Parameters = new CommandID(
            ReportsUICommandsGroup, 0xF01A);
        /// <summary>
        /// The cell and column IDs 0x125 to 0x129 fall between the group IDs 0x122 to 0x124 and the
        /// matrix IDs 0x12B and 0x12C. 0x12A is unused here.
        /// </summary>
        internal static readonly CommandID SplitCells = new CommandID(
       ReportsUICommandsGroup, 0x129);
        internal static readonly CommandID MergeCells = new CommandID(
            ReportsUICommandsGroup, 0x128);
        internal static readonly CommandID DeleteColumns = new CommandID(
             ReportsUICommandsGroup, 0x127);
        internal static readonly CommandID PageHeader = new CommandID(
            ReportsUICommandsGroup, 0x103);
        internal static readonly CommandID PageFooter = new CommandID(
             ReportsUICommandsGroup, 0x104);
        internal static readonly CommandID InsertColumnRight = new CommandID(
            ReportsUICommandsGroup, 0x126);
        internal static readonly CommandID InsertColumnLeft = new CommandID(
             ReportsUICommandsGroup, 0x125);
        /// <summary>
        /// AddRow and AddColumn take 0x130 and 0x131, just after InsertColumsGroup at 0x12D.
        /// </summary>
        internal static readonly CommandID AddRow = new CommandID(
            ReportsUICommandsGroup, 0x130);
        internal static readonly CommandID AddColumn = new CommandID(
            ReportsUICommandsGroup, 0x131);
        internal static readonly CommandID InsertColumsGroup = new CommandID(
             ReportsUICommandsGroup, 0x12D);
        internal static readonly CommandID ConvertToMaster = new CommandID(
            ReportsUICommandsGroup, 0x192);
        internal static readonly CommandID HeadingLevel = new CommandID(
            ReportsUICommandsGroup, 0x400);
        internal static readonly CommandID CreateReportPart = new CommandID(
            ReportsUICommandsGroup, 0x176);
        /// <summary>
        /// 0x203 to 0x20A form one unbroken block. Each mouse mode is its own command rather than
        /// one command carrying a value.
        /// </summary>
        internal static readonly CommandID GridMode = new CommandID(
            ReportsUICommandsGroup, 0x203);
        internal static readonly CommandID ToggleViewGrid = new CommandID(
            ReportsUICommandsGroup, 0x204);
        internal static readonly CommandID ToggleDimensionLines = new CommandID(
            ReportsUICommandsGroup, 0x205);
        internal static readonly CommandID ToggleSnapToGrid = new CommandID(
            ReportsUICommandsGroup, 0x206);
        internal static readonly CommandID ToggleSnapToLines = new CommandID(
            ReportsUICommandsGroup, 0x207);
        internal static readonly CommandID MouseModeSelect = new CommandID(
            ReportsUICommandsGroup, 0x208);
        internal static readonly CommandID MouseModePan = new CommandID(
            ReportsUICommandsGroup, 0x209);
        internal static readonly CommandID MouseModeMarqueeZoom = new CommandID(
            ReportsUICommandsGroup, 0x20A);
        /// <summary>
        /// Unlike the commands around it, this one is in VSStandardMenuGroup. A handler registered
        /// for ID 0x18D under ReportsUICommandsGroup would not match it.
        /// </summary>
        internal static readonly CommandID Properties = new CommandID(
                VSStandardMenuGroup, 0x18D);
        /// <summary>
        /// Must stay above SelectedScriptEditorMenu. Static initializers run in textual order, so
        /// if it were moved below, the CommandID would be built while this field still holds
        /// Guid.Empty.
        /// </summary>
        internal static readonly System.Guid ScriptEditorCommandGroup =
           new System.Guid("DA3E4D12-54DF-444A-99AB-42563F3F2910");
        internal static readonly CommandID SelectedScriptEditorMenu = new CommandID(
    ScriptEditorCommandGroup, SelectedScriptEditordMenuId);
        /// <summary>
        /// The layer commands use 0x901, 0x902 and 0x904 to 0x906; 0x903 is not used in this class.
        /// </summary>
        internal static readonly CommandID AddLayer = new CommandID(
               ReportsUICommandsGroup, 0x901);
        internal static readonly CommandID DeleteLayer = new CommandID(
              ReportsUICommandsGroup, 0x902);
        internal static readonly CommandID LayerSendToBack = new CommandID(
              ReportsUICommandsGroup, 0x904);
        internal static readonly CommandID LayerBringToFront = new CommandID(
              ReportsUICommandsGroup, 0x905);
        internal static readonly CommandID LayerSetActive = new CommandID(
              ReportsUICommandsGroup, 0x906);
        /// <summary>
        /// As with the script editor GUID, this must be declared above the DataExplorer CommandIDs
        /// that read it. Otherwise they would capture Guid.Empty.
        /// </summary>
        internal static readonly System.Guid DataExplorerCommandGroup =
            new System.Guid("7C661CF5-211A-4521-984D-14164E9A4F57");
        /// <summary>
        /// Declaration order here differs from numeric order. For example, the shared data set (11)
        /// is declared between the data set (2) and the parameter (3), so look up the constant
        /// rather than counting lines.
        /// </summary>
        internal static readonly CommandID DataExplorerAdd = new CommandID(
               DataExplorerCommandGroup, AddID);
        internal static readonly CommandID DataExplorerAddDataSource = new CommandID(
               DataExplorerCommandGroup, AddDataSourceID);
        internal static readonly CommandID DataExplorerAddDataSet = new CommandID(
               DataExplorerCommandGroup, AddDataSetID);
        internal static readonly CommandID DataExplorerAddSharedDataSet = new CommandID(
               DataExplorerCommandGroup, AddSharedDataSetID);
        internal static readonly CommandID DataExplorerAddParameter = new CommandID(
              DataExplorerCommandGroup, AddParameterID);
        internal static readonly CommandID DataExplorerAddSlicer = new CommandID(
              DataExplorerCommandGroup, AddSlicerID);
        internal static readonly CommandID DataExplorerAddDataDisplayControl = new CommandID(
              DataExplorerCommandGroup, AddDataDisplayControlID);
        internal static readonly CommandID DataExplorerAddEmbeddedImage = new CommandID(
              DataExplorerCommandGroup, AddEmbeddedImageID);
        internal static readonly CommandID DataExplorerEdit = new CommandID(
              DataExplorerCommandGroup, EditID);
        internal static readonly CommandID DataExplorerRemove = new CommandID(
              DataExplorerCommandGroup, RemoveID);
        internal static readonly CommandID DataExplorerShareDataSource = new CommandID(
              DataExplorerCommandGroup, ShareDataSourceID);
        internal static readonly CommandID DataExplorerEditSharedDataSource = new CommandID(
              DataExplorerCommandGroup, EditSharedDataSourceID);
        internal static readonly CommandID DataExplorerMenuCommand = new CommandID(
              DataExplorerCommandGroup, DataExplorerMenuCommandID);
        internal static readonly CommandID DataExplorerAddEmbeddedStyleSheet = new CommandID(
              DataExplorerCommandGroup, AddEmbeddedStyleSheetID);
        /// <summary>
        /// Zoom in and out are 0x180 and 0x181, the value is 0x182 and the reset is 0x184; 0x183 is
        /// not used here.
        /// </summary>
        internal static readonly CommandID ZoomIn = new CommandID(
               ReportsUICommandsGroup, 0x180);
        internal static readonly CommandID ZoomOut = new CommandID(
               ReportsUICommandsGroup, 0x181);
        internal static readonly CommandID ZoomReset = new CommandID(
               ReportsUICommandsGroup, 0x184);
        internal static readonly CommandID ZoomValue = new CommandID(
               ReportsUICommandsGroup, 0x182);
        /// <summary>
        /// 0x213 is 531 in decimal, and it lies between ReportThemes (0x210) and ReportSlicers
        /// (0x221).
        /// </summary>
        internal static readonly CommandID OpenChartWizard = new CommandID(
               ReportsUICommandsGroup, 0x213);

        #region Standard VS Commands
        /// <summary>
        /// These share VSStandardMenuGroup with Properties. They match only handlers registered
        /// under that group, whatever their numbers are in ReportsUICommandsGroup.
        /// </summary>
        internal static readonly CommandID Bold = new CommandID(VSStandardMenuGroup, 0x34);
        internal static readonly CommandID Italic = new CommandID(VSStandardMenuGroup, 0x46);
        internal static readonly CommandID Underline = new CommandID(VSStandardMenuGroup, 0x4d);
        internal static readonly CommandID JustifyLeft = new CommandID(VSStandardMenuGroup, 0X49);
        internal static readonly CommandID JustifyRight = new CommandID(VSStandardMenuGroup, 0X4A);
        internal static readonly CommandID JustifyCenter = new CommandID(VSStandardMenuGroup, 0X47);
        /// <summary>
        /// Declared as top, bottom, middle, but numbered 0x809, 0x80B and 0x80A, so middle is the
        /// number between the other two.
        /// </summary>
        internal static readonly CommandID JustifyTop = new CommandID(VSStandardMenuGroup, 0X809);
        internal static readonly CommandID JustifyBottom = new CommandID(VSStandardMenuGroup, 0X80B);
        internal static readonly CommandID JustifyMiddle = new CommandID(VSStandardMenuGroup, 0X80A);
        internal static readonly CommandID StyleName = new CommandID(VSStandardMenuGroup, 0X51);
        internal static readonly CommandID FontName = new CommandID(VSStandardMenuGroup, 0x12);
        internal static readonly CommandID FontSize = new CommandID(VSStandardMenuGroup, 0x13);
        internal static readonly CommandID About = new CommandID(VSStandardMenuGroup, 0x10F);
        internal static readonly CommandID WindowHelp = new CommandID(VSStandardMenuGroup, 0x40e);
        internal static readonly CommandID ForeColor = new CommandID(VSStandardMenuGroup, 0x45);
        internal static readonly CommandID BackColor = new CommandID(VSStandardMenuGroup, 0x33);
        internal static readonly CommandID BorderColor = new CommandID(VSStandardMenuGroup, 0X35);
        #endregion
        #region New toolbar commands
        /// <summary>
        /// The border commands are the consecutive values 0x110 to 0x115. The next number, 0x116,
        /// is already InsertRowAbove, so another border command needs an ID outside this run.
        /// </summary>
        internal static readonly CommandID NoBorder = new CommandID(ReportsUICommandsGroup, 0x110);
        internal static readonly CommandID TopBorder = new CommandID(ReportsUICommandsGroup, 0x111);
        internal static readonly CommandID BottomBorder = new CommandID(ReportsUICommandsGroup, 0x112);
        internal static readonly CommandID LeftBorder = new CommandID(ReportsUICommandsGroup, 0x113);
        internal static readonly CommandID RightBorder = new CommandID(ReportsUICommandsGroup, 0x114);
        internal static readonly CommandID BordersAll = new CommandID(ReportsUICommandsGroup, 0x115);
        #endregion
    }
}

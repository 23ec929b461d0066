namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The designer's command and node images, read by the designer's toolbars, menus, layer list and report
    /// explorer (written for the build: declared in no file of the tree; the images are blank 16 x 16
    /// placeholders, the toolbar icon size).
    /// </summary>
    internal static class Images
    {
        internal static global::System.Drawing.Bitmap CmdActualSize => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAdd => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignBottom => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignHorizontalCenters => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignLeft => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignRight => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignToGrid => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignTop => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdAlignVerticalCenters => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdBackColor => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdBold => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdBottomBorder => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdBringToFront => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdBullets => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdCodeTab => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdCopy => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdCut => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdDelete => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdDesignerTab => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdEmbededImages => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdForeColor => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdHorizSpaceConcatenate => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdHorizSpaceDecrease => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdHorizSpaceIncrease => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdHorizSpaceMakeEqual => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdIndent => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdItalic => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdLeftBorder => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdMouseModePan => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdMouseModeSelect => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdNewReport => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdNoBorders => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdOpen => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdOutBorders => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdOutdent => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdPageFooter => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdPageHeader => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdPaste => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdPreviewTab => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdRedo => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdReport => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdReportParams => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdReportParts => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdReportProperties => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdReportSlicers => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdRightBorder => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSave => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSelectAll => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSendToBack => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSizeToControl => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSizeToControlHeight => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSizeToControlWidth => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdSizeToGrid => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdStyleSheetEditor => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdTextAlignCenter => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdTextAlignJustify => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdTextAlignLeft => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdTextAlignRight => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdTopBorder => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdUnderline => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdUndo => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdVertSpaceConcatenate => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdVertSpaceDecrease => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdVertSpaceIncrease => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdVertSpaceMakeEqual => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdZoomIn => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap CmdZoomOut => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Info => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap NodeDataSource => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap NodeDocumentOutline => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap NodeReportPage => new global::System.Drawing.Bitmap(16, 16);
    }
}

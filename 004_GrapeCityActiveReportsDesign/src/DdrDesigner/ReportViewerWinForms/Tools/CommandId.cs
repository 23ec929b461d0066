namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
	/// <summary>
	/// The numbers of the standard layout, format and edit commands that ToolbarBuilder gives a built-in caption, as the
	/// designer's Win.Internal ToolbarBuilder matches them.
	/// </summary>
	internal static class CommandId
	{
		internal const int LayoutToolbarAlignBottom = 0x1;
		internal const int LayoutToolbarAlignHorizCenters = 0x2;
		internal const int LayoutToolbarAlignLeft = 0x3;
		internal const int LayoutToolbarAlignRight = 0x4;
		internal const int LayoutToolbarAlignToGrid = 0x5;
		internal const int LayoutToolbarAlignTop = 0x6;
		internal const int LayoutToolbarAlignVertCenters = 0x7;
		internal const int LayoutToolbarBringToFront = 0xB;
		internal const int LayoutToolbarCenterHorizontally = 0xC;
		internal const int LayoutToolbarCenterVerically = 0xD;
		internal const int LayoutToolbarHorizSpaceConcatenate = 0x15;
		internal const int LayoutToolbarHorizSpaceDecrease = 0x16;
		internal const int LayoutToolbarHorizSpaceIncrease = 0x17;
		internal const int LayoutToolbarHorizSpaceMakeEqual = 0x18;
		internal const int LayoutToolbarSendToBack = 0x21;
		internal const int LayoutToolbarSizeToControl = 0x23;
		internal const int LayoutToolbarSizeToControlHeight = 0x24;
		internal const int LayoutToolbarSizeToControlWidth = 0x25;
		internal const int LayoutToolbarSizeToGrid = 0x27;
		internal const int LayoutToolbarVertSpaceConcatenate = 0x2E;
		internal const int LayoutToolbarVertSpaceDecrease = 0x2F;
		internal const int LayoutToolbarVertSpaceIncrease = 0x30;
		internal const int LayoutToolbarVertSpaceMakeEqual = 0x31;
		internal const int FormatToolbarBackColor = 0x33;
		internal const int FormatToolbarBold = 0x34;
		internal const int FormatToolbarForeColor = 0x45;
		internal const int FormatToolbarItalic = 0x46;
		internal const int FormatToolbarJustifyCenter = 0x47;
		internal const int FormatToolbarJustifyLeft = 0x49;
		internal const int FormatToolbarJustifyRight = 0x4A;
		internal const int FormatToolbarUnderline = 0x4D;
		internal const int FormatMenuShowGrid = 0x67;
		internal const int EditMenuCopy = 0xF;
		internal const int EditMenuCut = 0x10;
		internal const int EditMenuDelete = 0x11;
		internal const int ContextMenuProperties = 0x18D;
		internal const int EditMenuPaste = 0x1A;
		internal const int ReportMenuFixedLayoutProperties = 0x175;
	}
}

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
	/// <summary>
	/// The report commands the editor pane answers itself: the combo boxes of the report toolbar
	/// (each with its fill command one id higher) and the layout commands, with the ids of the
	/// package's command table.
	/// </summary>
	internal enum ArReportCommands : uint
	{
		CmdIdStyle = PkgCmdIDList.cmdStyleCombo,
		CmdIdStyleGet = PkgCmdIDList.cmdStyleComboFill,
		CmdIdFontName = PkgCmdIDList.cmdFontCombo,
		CmdIdFontNameGet = PkgCmdIDList.cmdFontComboFill,
		CmdIdFontSize = PkgCmdIDList.cmdSizeCombo,
		CmdIdFontSizeGet = PkgCmdIDList.cmdSizeComboFill,
		CmdIdZoom = PkgCmdIDList.cmdZoomCombo,
		CmdIdZoomGet = PkgCmdIDList.cmdZoomComboFill,
		CmdIdSaveLayout = PkgCmdIDList.cmdReportSaveLayout,
		CmdIdLoadLayout = PkgCmdIDList.cmdReportLoadLayout
	}
}

/*
 * Holds the fixed CommandID values that the report designer's menus, context menus and toolbars
 * are registered and invoked under. Each command is a static readonly field built once when the
 * class is first used. All but one are paired with the ARCmdSet guid through ArCmd. ViewCode
 * instead uses the standard command set guid, so it lines up with the shell's own View Code
 * command. Code that adds a MenuCommand and code that invokes or queries it must use the same
 * field, because a command is found by an equal guid and id.
 */
using Microsoft.VisualStudio;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Contains the static command id objects for the designer menus and toolbars.
	/// </summary>
	internal static class ARMenuCommands
	{

		/// <devdoc>
		///		Return a CommandID constructed from the provided int, using the
		///		ARCmdSet guid.
		/// </devdoc>
		private static CommandID ArCmd(int id)
		{
			// CommandID equality compares both the guid and the id, so a number here only has to
			// be unique within guidARCmdSet. No two ArCmd numbers in this class repeat.
			return new CommandID(Guids.guidARCmdSet, id);
		}

		// ---- menu commands

		private static readonly System.Guid StandardCommandsGuid = StandardCommands.Delete.Guid;

		public static readonly CommandID EditOle = ArCmd(56);
		/// <summary>
		/// StandardCommandsGuid is declared above this line on purpose. Static field initializers
		/// run in text order, so if it were declared below, ViewCode would be built with the guid
		/// field still at its default value.
		/// </summary>
		public static readonly CommandID ViewCode = new CommandID(StandardCommandsGuid, (int)VSConstants.VSStd97CmdID.ViewCode);

		public static readonly CommandID SelectedObjectMenu = ArCmd(5376);
		public static readonly CommandID SelectedSectionMenu = ArCmd(5888);
		public static readonly CommandID SelectedRtfMenu = ArCmd(6144);
		public static readonly CommandID SelectedScriptEditorMenu = ArCmd(6145);
		public static readonly CommandID ActiveReportsMenu = ArCmd(4864);

		// New Tool Bar controls
		public static readonly CommandID StyleCombo = ArCmd(114);
		/// <summary>
		/// Each combo id is followed by its Fill id one higher (114/115, 116/117, 118/119). Keep
		/// these pairs adjacent if any of them are renumbered.
		/// </summary>
		public static readonly CommandID StyleComboFill = ArCmd(115);
		public static readonly CommandID FontCombo = ArCmd(116);
		public static readonly CommandID FontComboFill = ArCmd(117);
		public static readonly CommandID SizeCombo = ArCmd(118);
		public static readonly CommandID SizeComboFill = ArCmd(119);

		// New buttons
		public static readonly CommandID Bold = ArCmd(52);
		/// <summary>
		/// The ids in this block are not in order: Bold is 52, while Italic through FullJustify run
		/// 25–30. The vertical justify commands take 2057–2059, next to the 2048 block.
		/// </summary>
		public static readonly CommandID Italic = ArCmd(25);
		public static readonly CommandID Underline = ArCmd(26);
		public static readonly CommandID LeftJustify = ArCmd(27);
		public static readonly CommandID CenterJustify = ArCmd(28);
		public static readonly CommandID RightJustify = ArCmd(29);
		public static readonly CommandID FullJustify = ArCmd(30);
		/// <summary>
		/// The border buttons take the consecutive range 272–277, from NoBorder up to BordersAll.
		/// </summary>
		public static readonly CommandID NoBorder = ArCmd(272);
		public static readonly CommandID TopBorder = ArCmd(273);
		public static readonly CommandID BottomBorder = ArCmd(274);
		public static readonly CommandID LeftBorder = ArCmd(275);
		public static readonly CommandID RightBorder = ArCmd(276);
		public static readonly CommandID BordersAll = ArCmd(277);
		public static readonly CommandID TopJustify = ArCmd(2057);
		public static readonly CommandID MiddleJustify = ArCmd(2058);
		public static readonly CommandID BottomJustify = ArCmd(2059);

		public static readonly CommandID Bullets = ArCmd(31);
		public static readonly CommandID Outdent = ArCmd(32);
		/// <summary>
		/// Indent is 113 rather than 33, so 33 is not used by any field in this class.
		/// </summary>
		public static readonly CommandID Indent = ArCmd(113);

		public static readonly CommandID FontColor = ArCmd(34);
		public static readonly CommandID LineColor = ArCmd(35);
		public static readonly CommandID LineStyle = ArCmd(36);

		public static readonly CommandID ToggleViewExplorer = ArCmd(37);
		public static readonly CommandID FullScreen = ArCmd(38);

		/// <summary>
		/// The view toggles share the 43–48 range with ReorderGroups (44) and ToggleDimensionLines
		/// (45). Every number from 43 to 48 is already taken.
		/// </summary>
		public static readonly CommandID ToggleViewGrid = ArCmd(43);
		public static readonly CommandID GridMode = ArCmd(46);
		public static readonly CommandID ToggleSnapToGrid = ArCmd(47);
		public static readonly CommandID ToggleSnapToLines = ArCmd(48);
		public static readonly CommandID ToggleDimensionLines = ArCmd(45);

		public static readonly CommandID ReorderGroups = ArCmd(44);
		public static readonly CommandID ViewMenuExplorer = ArCmd(1335);

		/// <summary>
		/// The report layout commands skip 1345 and 1347, so the block is not contiguous.
		/// </summary>
		public static readonly CommandID ReportSaveLayout = ArCmd(1344);
		public static readonly CommandID ReportLoadLayout = ArCmd(1346);
		public static readonly CommandID ReportEditDataSource = ArCmd(1348);
		public static readonly CommandID ReportEditSettings = ArCmd(1349);
		public static readonly CommandID ReportWizard = ArCmd(1350);

		/// <summary>
		/// InsertSection sits at 5633, well apart from the 1536–1541 insert and format block that
		/// follows.
		/// </summary>
		public static readonly CommandID InsertSection = ArCmd(5633);
		public static readonly CommandID InsertPageHF = ArCmd(1536);
		public static readonly CommandID InsertGroupHF = ArCmd(1537);
		public static readonly CommandID InsertReportHF = ArCmd(1538);
		public static readonly CommandID FormatBorder = ArCmd(1539);
		public static readonly CommandID InsertField = ArCmd(1540);

		// border color
		public static readonly CommandID BorderColor = ArCmd(1541);

		/// <summary>
		/// The section chart control's verbs (data source, clear, load, save as, customize, wizard); their numbers follow
		/// the insert and format commands, as no command table in the tree gives them.
		/// </summary>
		public static readonly CommandID DataSourceChart = ArCmd(1542);
		public static readonly CommandID ClearChart = ArCmd(1543);
		public static readonly CommandID LoadChart = ArCmd(1544);
		public static readonly CommandID SaveASChart = ArCmd(1545);
		public static readonly CommandID CustomizeChart = ArCmd(1546);
		public static readonly CommandID WizardChart = ArCmd(1547);

		/// <summary>
		/// Zoom, font, colour and mouse-mode ids run without gaps from 1792 to 1802. Pan then jumps
		/// to 1808, leaving 1803–1807 unused here.
		/// </summary>
		public static readonly CommandID ZoomOut = ArCmd(1792);
		public static readonly CommandID ZoomIn = ArCmd(1793);

		public static readonly CommandID FontName = ArCmd(1794);
		public static readonly CommandID FontSize = ArCmd(1795);

		public static readonly CommandID ForeColor = ArCmd(1796);
		public static readonly CommandID BackColor = ArCmd(1797);

		public static readonly CommandID ClassName = ArCmd(1798);
		public static readonly CommandID ZoomActual = ArCmd(1799);
		public static readonly CommandID ZoomValue = ArCmd(1800);
		public static readonly CommandID MouseModeSelect = ArCmd(1801);
		public static readonly CommandID MouseModeMarqueeZoom = ArCmd(1802);
		public static readonly CommandID MouseModePan = ArCmd(1808);
		public static readonly CommandID ForeColorDlg = ArCmd(1809);
		public static readonly CommandID BackColorDlg = ArCmd(1810);

		/// <summary>
		/// The 2048 block skips 2052, so SmartDialogProperties is 2053.
		/// </summary>
		public static readonly CommandID ArrowKey = ArCmd(2048);
		public static readonly CommandID ChangeSelection = ArCmd(2049);
		public static readonly CommandID ToggleEditMode = ArCmd(2050);
		public static readonly CommandID ParentSelection = ArCmd(2051);
		public static readonly CommandID SmartDialogProperties = ArCmd(2053);

	}
}

using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// This class used to define all unique id for each seperate menu command in active reports designer.
	/// </summary>
	internal static class ARMenuCommands
	{
		/// <summary>
		/// Every designer command except ViewCode and the multi-level undo/redo lists lives in the
		/// guidARCmdSet group, so a CommandID is keyed by that group plus the numeric id.
		/// </summary>
		private static CommandID ArCmd( int id )
		{
			return new CommandID( Guids.guidARCmdSet, id );
		}

		/// <summary>
		/// ViewCode must sit in the Visual Studio standard command group rather than the designer's
		/// own, so that group is borrowed from the Delete command.
		/// </summary>
		private static readonly System.Guid StandardCommandsGuid = StandardCommands.Delete.Guid;

		#region main report menu id

		public static readonly CommandID ActiveReportsMenu = ArCmd( (int)ARMenuCommandsID.mnuidARMenu ); //Active reports main menu in report designer.

		#endregion

		#region ole toolbar

		/// <summary>
		/// These combo ids are raw numbers with no entry in ARMenuCommandsID; each Fill id follows
		/// its combo's id by one, and the pairs must stay in step with whatever declares them on
		/// the command table.
		/// </summary>
		public static readonly CommandID StyleCombo = ArCmd( 114 );
		public static readonly CommandID StyleComboFill = ArCmd( 115 );
		public static readonly CommandID FontCombo = ArCmd( 116 );
		public static readonly CommandID FontComboFill = ArCmd( 117 );
		public static readonly CommandID SizeCombo = ArCmd( 118 );
		public static readonly CommandID SizeComboFill = ArCmd( 119 );

		public static readonly CommandID Bold = ArCmd( (int)ARMenuCommandsID.FontBoldCmd );		// ole toolbar bold command
		public static readonly CommandID Italic = ArCmd( (int)ARMenuCommandsID.FontItalicCmd );	// ole toolbar italic command
		public static readonly CommandID Underline = ArCmd( (int)ARMenuCommandsID.FontUnderlineCmd );	// ole toolbar underline command

		public static readonly CommandID LeftJustify = ArCmd( (int)ARMenuCommandsID.JustifyLeftCmd );	// ole toolbar left justify command
		public static readonly CommandID CenterJustify = ArCmd( (int)ARMenuCommandsID.JustifyCenterCmd );	// ole toolbar center justify command
		public static readonly CommandID RightJustify = ArCmd( (int)ARMenuCommandsID.JustifyRightCmd );	// ole toolbar right justify command
		public static readonly CommandID FullJustify = ArCmd( (int)ARMenuCommandsID.JustifyFullCmd );	// ole toolbar full justify command

		public static readonly CommandID NoBorder = ArCmd( (int)ARMenuCommandsID.BorderNoneCmd );
		public static readonly CommandID TopBorder = ArCmd( (int)ARMenuCommandsID.BorderTopCmd );
		public static readonly CommandID BottomBorder = ArCmd( (int)ARMenuCommandsID.BorderBottomCmd );
		public static readonly CommandID LeftBorder = ArCmd( (int)ARMenuCommandsID.BorderLeftCmd );
		public static readonly CommandID RightBorder = ArCmd( (int)ARMenuCommandsID.BorderRightCmd );
		public static readonly CommandID BordersAll = ArCmd( (int)ARMenuCommandsID.BorderOutlineCmd );

		public static readonly CommandID TopJustify = ArCmd( (int)ARMenuCommandsID.TopJustifyCmd );	// ole toolbar top justify command
		public static readonly CommandID MiddleJustify = ArCmd( (int)ARMenuCommandsID.MiddleJustifyCmd );	// ole toolbar middle justify command
		public static readonly CommandID BottomJustify = ArCmd( (int)ARMenuCommandsID.BottomJustifyCmd );	// ole toolbar bottom justify command

		public static readonly CommandID Bullets = ArCmd( (int)ARMenuCommandsID.BulletCmd );	// ole toolbar bullet command

		public static readonly CommandID Outdent = ArCmd( (int)ARMenuCommandsID.OutdentCmd );	// ole toolbar outdent command
		public static readonly CommandID Indent = ArCmd( (int)ARMenuCommandsID.IndentCmd ); // ole toolbar indent command

		public static readonly CommandID FontColor = ArCmd( (int)ARMenuCommandsID.TextColorCmd ); // ole toolbar font color command
		/// <summary>
		/// LineColor is bound to the BackColorCmd id, so it runs the same command as the back color
		/// button.
		/// </summary>
		public static readonly CommandID LineColor = ArCmd( (int)ARMenuCommandsID.BackColorCmd ); // ole toolbar back color command

		public static readonly CommandID LineStyle = ArCmd( (int)ARMenuCommandsID.LineStyleCmd ); // ole toolbar line style command

		/// <summary>
		/// ToggleViewExplorer and ViewMenuExplorer below share the ViewExplorerCmd id, so one
		/// handler serves both the toolbar and the View menu.
		/// </summary>
		public static readonly CommandID ToggleViewExplorer = ArCmd( (int)ARMenuCommandsID.ViewExplorerCmd );
		public static readonly CommandID FullScreen = ArCmd( (int)ARMenuCommandsID.mnuidFullScreen );
		public static readonly CommandID ToggleViewGrid = ArCmd( (int)ARMenuCommandsID.ViewGridCmd );
		public static readonly CommandID GridMode = ArCmd( (int)ARMenuCommandsID.GDI_Mode );
		public static readonly CommandID ToggleSnapToGrid = ArCmd( (int)ARMenuCommandsID.SnapToGridCmd );
		public static readonly CommandID ToggleSnapToLines = ArCmd( (int)ARMenuCommandsID.SnapToAlignmentsCmd );
		public static readonly CommandID ToggleDimensionLines = ArCmd( (int)ARMenuCommandsID.DisplayDimensionLinesCmd );
		public static readonly CommandID ReorderGroups = ArCmd( (int)ARMenuCommandsID.ReorderGroupsCmd );

		#endregion

		#region context menu

		public static readonly CommandID EditOle = ArCmd( (int)ARMenuCommandsID.mnuidEditOle );
		/// <summary>
		/// 333 in the standard command group; it is built by hand because it is not taken from
		/// ARMenuCommandsID.
		/// </summary>
		public static readonly CommandID ViewCode = new CommandID( StandardCommandsGuid, 0x014d); //0x014d = 333
		public static readonly CommandID SelectedObjectMenu = ArCmd( (int)ARMenuCommandsID.mnuidSelectedObjectMenu );
		public static readonly CommandID SelectedSectionMenu = ArCmd( (int)ARMenuCommandsID.mnuidSelectedSectionMenu );
		public static readonly CommandID SelectedRtfMenu = ArCmd( (int)ARMenuCommandsID.mnuidSelectedRtfMenu );
		public static readonly CommandID SelectedScriptEditorMenu = ArCmd( (int)ARMenuCommandsID.mnuidSelectedScriptEditorMenu );

		#endregion

		#region View Menu

		/// <summary>
		/// The entries from here down are labelled File menu in their comments, although they sit
		/// in the View Menu region.
		/// </summary>
		public static readonly CommandID ViewMenuExplorer = ArCmd( (int)ARMenuCommandsID.ViewExplorerCmd ); // View main menu Explorer command.
		public static readonly CommandID ReportSaveLayout	= ArCmd( (int)ARMenuCommandsID.SaveLayoutCmd ); // File main menu Save Report Layout command
		public static readonly CommandID ReportLoadLayout	= ArCmd( (int)ARMenuCommandsID.LoadLayoutCmd ); // File main menu Load Report Layout command
		public static readonly CommandID ReportEditDataSource = ArCmd( (int)ARMenuCommandsID.ieditDataSourceCmd ); // File main menu Edit Data Source command
		public static readonly CommandID ReportEditSettings = ArCmd( (int)ARMenuCommandsID.iSettingsCmd ); // File main menu Settings ... command
		public static readonly CommandID ReportWizard = ArCmd( (int)ARMenuCommandsID.ReportWizardCmd ); // File main menu Report Wizard ... command
		public static readonly CommandID InsertSection = ArCmd( (int)ARMenuCommandsID.InsertSectionCommand ); // Context menu Insert new section.

		#endregion

		#region Active report

		public static readonly CommandID InsertPageHF = ArCmd( (int)ARMenuCommandsID.InsertPageHFCmd ); // Report main menu "Insert  Page Header Footer".
		public static readonly CommandID InsertGroupHF = ArCmd( (int)ARMenuCommandsID.InsertGroupHFCmd ); // Report main menu "Insert  Group Header Footer".
		public static readonly CommandID InsertReportHF = ArCmd( (int)ARMenuCommandsID.InsertReportHFCmd ); // Report main menu "Insert  Report Header Footer".
		public static readonly CommandID FormatBorder = ArCmd( (int)ARMenuCommandsID.FormatBorderCmd ); // Report main menu "Format   Borders ...".
		public static readonly CommandID InsertField = ArCmd( (int)ARMenuCommandsID.InsertFieldCmd ); // Report main menu "Format   Insert Field".

		/// <summary>
		/// BorderColor has its own id, apart from FormatBorder.
		/// </summary>
		public static readonly CommandID BorderColor = ArCmd( (int)ARMenuCommandsID.BorderColorCmd );

		#endregion

		#region Report Toolbar

		/// <summary>
		/// FontName, FontSize, ForeColor and BackColor use the Command ids in ARMenuCommandsID, not
		/// the Cmd ids used by the ole toolbar entries above, so they are separate commands.
		/// </summary>
		public static readonly CommandID ZoomOut = ArCmd( (int)ARMenuCommandsID.ZoomOutCommand );
		public static readonly CommandID ZoomIn = ArCmd( (int)ARMenuCommandsID.ZoomInCommand );
		public static readonly CommandID FontName = ArCmd( (int)ARMenuCommandsID.FontNameCommand );
		public static readonly CommandID FontSize = ArCmd( (int)ARMenuCommandsID.FontSizeCommand );
		public static readonly CommandID ForeColor = ArCmd( (int)ARMenuCommandsID.ForeColorCommand );
		public static readonly CommandID BackColor = ArCmd( (int)ARMenuCommandsID.BackColorCommand );
		public static readonly CommandID ClassName = ArCmd( (int)ARMenuCommandsID.ControlNameCommand );
		public static readonly CommandID ZoomActual = ArCmd( (int)ARMenuCommandsID.ZoomActualCommand );
		public static readonly CommandID ZoomValue = ArCmd( (int)ARMenuCommandsID.ZoomValue );

		#endregion

		#region MouseModeToolBar

		public static readonly CommandID MouseModeSelect = ArCmd( (int)ARMenuCommandsID.MouseModeSelect );
		public static readonly CommandID MouseModePan = ArCmd( (int)ARMenuCommandsID.MouseModePan );

		#endregion

		/// <summary>
		/// These dialog variants use separate ids from ForeColor and BackColor, so the dialog and
		/// the direct color pick can be handled apart.
		/// </summary>
		public static readonly CommandID ForeColorDlg = ArCmd( (int)ARMenuCommandsID.ForeColorCommandDlg );
		public static readonly CommandID BackColorDlg = ArCmd( (int)ARMenuCommandsID.BackColorCommandDlg );

		public static readonly CommandID ArrowKey = ArCmd( (int)ARMenuCommandsID.ArrowKey ); //Perform moving section.
		public static readonly CommandID ChangeSelection = ArCmd( (int)ARMenuCommandsID.ChangeSelection );
		public static readonly CommandID ToggleEditMode = ArCmd( (int)ARMenuCommandsID.ToggleEditMode );
		public static readonly CommandID ParentSelection = ArCmd( (int)ARMenuCommandsID.ParentSelection );

		public static readonly CommandID SmartDialogProperties = ArCmd( (int)ARMenuCommandsID.SmartDialogProperties );
	}

	/// <summary>
	/// Adds the multi-level undo and redo list ids from the Visual Studio 97 standard command set,
	/// which StandardCommands does not expose.
	/// </summary>
	internal static class StandardCommandsEx
	{
		/// <summary>
		/// 0x012a = 298 and 0x012b = 299.
		/// </summary>
		internal const int cmdidMultiLevelUndoList = 0x012a;
		internal const int cmdidMultiLevelRedoList = 0x012b;
        public static readonly CommandID MultiLevelUndoList = new CommandID(Guids.guidVSStandardCommandSet97, cmdidMultiLevelUndoList);
        public static readonly CommandID MultiLevelRedoList = new CommandID(Guids.guidVSStandardCommandSet97, cmdidMultiLevelRedoList);
    }
}

/*
 * Implements the designer's menu command service: it keeps a table of MenuCommand objects keyed by
 * CommandID and builds context menus when ShowContextMenu is called. A menu ID found in a table of
 * builder delegates gets a fixed layout of plain verbs, whose empty handlers leave the click to a
 * registered command with the same ID. Any other menu ID is read from a command-bar layout parsed
 * from an embedded resource, and each item's visibility, enabled and checked state comes from the
 * host's ICommandTarget. Every item keeps its DesignerVerb in Tag and sends clicks through
 * MenuItemClicked. The builder, image and shortcut tables are filled on first use. Icon size
 * follows the context strip that ShowContextMenu creates before any item is built.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Also IDisposable, and Dispose releases only the cached icon table. Designers register
	/// commands through AddCommand, and menu items look those commands up by CommandID when they
	/// are built and again when they are clicked.
	/// </summary>
	internal class DdrMenuCommandService : System.ComponentModel.Design.IMenuCommandService, System.IDisposable
	{
		/// <summary>
		/// Runs once, before the first instance is created or any static member is used, so the
		/// InjectTo call on the CommonResources type has run before any caption or error text is
		/// read from that resource class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("", "CC000")]
		static DdrMenuCommandService()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources));
		}
		/// <summary>
		/// Source of every service this class asks for: selection, UI, dialog host, command target
		/// and designer view. The constructor guarantees it is never null.
		/// </summary>
		private readonly System.ComponentModel.Design.IDesignerHost  _host;
		/// <summary>
		/// Registered commands, one per CommandID. AddCommand keeps the first command added for an
		/// ID, and GlobalInvoke and CreateMenuItem read from this table.
		/// </summary>
		private readonly System.Collections.Generic.IDictionary<System.ComponentModel.Design.CommandID, System.ComponentModel.Design.MenuCommand>  _commands = new System.Collections.Generic.Dictionary<System.ComponentModel.Design.CommandID, System.ComponentModel.Design.MenuCommand>();
		/// <summary>
		/// Icons for the fixed menu items, keyed by command. Filled on the first CreateMenuItem or
		/// CreateScriptEditorMenuItem call, and the values are disposed in Dispose.
		/// </summary>
		private readonly System.Collections.Generic.IDictionary<System.ComponentModel.Design.CommandID, GrapeCity.ActiveReports.Design.Win.Internal.Icon>  _menuItemsImages = new System.Collections.Generic.Dictionary<System.ComponentModel.Design.CommandID, GrapeCity.ActiveReports.Design.Win.Internal.Icon>();
		/// <summary>
		/// Shortcut keys shown on the fixed menu items. Filled lazily alongside the icon table, and
		/// it holds only the cut, copy, paste and delete entries.
		/// </summary>
		private readonly System.Collections.Generic.IDictionary<System.ComponentModel.Design.CommandID, System.Windows.Forms.Keys>  _menuItemShortcuts = new System.Collections.Generic.Dictionary<System.ComponentModel.Design.CommandID, System.Windows.Forms.Keys>();
		/// <summary>
		/// Builder delegate for each fixed context menu, keyed by menu CommandID. Filled on the
		/// first ShowContextMenu call; an ID with no entry here goes to the command-bar path in
		/// BuildDdrContextMenu.
		/// </summary>
		private readonly System.Collections.Generic.IDictionary<System.ComponentModel.Design.CommandID, System.Action<System.Windows.Forms.ToolStripItemCollection>>  _menus = new System.Collections.Generic.Dictionary<System.ComponentModel.Design.CommandID, System.Action<System.Windows.Forms.ToolStripItemCollection>>();
		/// <summary>
		/// Cached dialog host used to display the strip. It is only stored once a lookup succeeds,
		/// so a null result is looked up again on the next ShowContextMenu call.
		/// </summary>
		private IDialogHost  _uiServiceEx;
		/// <summary>
		/// Backing field for the lazily created ImageResolver property.
		/// </summary>
		private ImageResolverBase  _imageResolver;
		/// <summary>
		/// Backing field for CommandBarManager, so the embedded command layout is parsed at most
		/// once per service instance.
		/// </summary>
		private ICommandBarManager  _commandBarManager;
		/// <summary>
		/// Pixel size asked of icons. It starts at 16 and is overwritten on every ShowContextMenu
		/// call with the new strip's ImageScalingSize width, so items built later use the size of
		/// the most recent strip.
		/// </summary>
		private int  ImageSize = 16;
		public DdrMenuCommandService(System.ComponentModel.Design.IDesignerHost   host)
		{
			// Every service lookup in this class goes through _host, so a null host is rejected
			// here rather than failing later inside a menu build.
			if (host == null)
			{
				throw new System.ArgumentNullException(nameof(host));
			}

			this._host = host;
		}

		/// <summary>
		/// Ten menu IDs are registered here. Dictionary.Add throws on a key that is already
		/// present, so this may only run on an empty table, which is how ShowContextMenu calls it.
		/// The ten keys must also stay distinct from one another.
		/// </summary>
		private void InitializeMenus()
		{
			this._menus.Add(System.Windows.Forms.Design.MenuCommands.ContainerMenu, this.CreateContainerMenuItems);
			this._menus.Add(System.Windows.Forms.Design.MenuCommands.SelectionMenu, this.CreateSelectionMenu);

			//ARDefinition menus
			this._menus.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SelectedObjectMenu, this.CreateSelectedObjectMenu);
			this._menus.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SelectedSectionMenu, this.CreateSelectedSelectionMenu);
			this._menus.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SelectedRtfMenu, this.CreateSelectedRtfMenu);
			// The older designer's script editor menu uses plain verbs. The DesignerCommandIds
			// entry below uses command-target verbs instead, and the two are separate keys.
			this._menus.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SelectedScriptEditorMenu, this.CreateSelectedScriptEditorMenu);

			this._menus.Add(System.Windows.Forms.Design.MenuCommands.TraySelectionMenu, this.CreateTraySelectionMenu);
			this._menus.Add(System.Windows.Forms.Design.MenuCommands.ComponentTrayMenu, this.CreateComponentTrayMenu);

			// The data explorer menu is a fixed list of plain verbs, so each entry only does
			// something when a command is registered under the same ID.
			this._menus.Add(DesignerCommandIds.DataExplorerMenuCommand, this.CreateDataExplorerMenu);
			this._menus.Add(DesignerCommandIds.SelectedScriptEditorMenu, this.CreateDdrSelectedScriptEditorMenu);
		}

		/// <summary>
		/// Keys must be unique because Add throws on a duplicate. Several commands share one icon
		/// object, for example CmdCommonAdd for every data explorer add command. This runs only
		/// while the table is empty.
		/// </summary>
		private void InitializeImageMap()
		{
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.Copy, CommandIcons.cmdidCopy);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.Paste, CommandIcons.cmdidPaste);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.Delete, CommandIcons.CmdCommonDelete);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.Cut, CommandIcons.cmdidCut);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.BringToFront, CommandIcons.cmdidBringToFront);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.SendToBack, CommandIcons.cmdidSendToBack);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.AlignToGrid, CommandIcons.cmdidAlignToGrid);
			this._menuItemsImages.Add(System.ComponentModel.Design.StandardCommands.Properties, CommandIcons.CmdProperties);

			//ARDefinition images
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.FormatBorder, CommandIcons.CmdFormatBorders);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.ReorderGroups, CommandIcons.CmdReorderGroups);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertField, CommandIcons.CmdInsertField);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.MouseModeSelect, CommandIcons.CmdMouseModeSelect);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.MouseModePan, CommandIcons.CmdMouseModePan);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.MouseModeMarqueeZoom, CommandIcons.CmdMouseModeMarqueeZoom);
			this._menuItemsImages.Add(DesignerCommandIds.MouseModeSelect, CommandIcons.CmdMouseModeSelect);
			this._menuItemsImages.Add(DesignerCommandIds.MouseModePan, CommandIcons.CmdMouseModePan);
			this._menuItemsImages.Add(DesignerCommandIds.MouseModeMarqueeZoom, CommandIcons.CmdMouseModeMarqueeZoom);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddDataSource, CommandIcons.CmdCommonAdd);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddDataSet, CommandIcons.CmdCommonAdd);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerEdit, CommandIcons.CmdCommonEdit);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerRemove, CommandIcons.CmdCommonDelete);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerShareDataSource, CommandIcons.CmdShareDS);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerEditSharedDataSource, CommandIcons.CmdCommonEdit);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddEmbeddedImage, CommandIcons.CmdCommonAdd);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddParameter, CommandIcons.CmdCommonAdd);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddSlicer, CommandIcons.CmdCommonAdd);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddEmbeddedStyleSheet, CommandIcons.CmdCommonAdd);
			this._menuItemsImages.Add(DesignerCommandIds.DataExplorerAddDataDisplayControl, CommandIcons.CmdAddDataRegion);
			this._menuItemsImages.Add(DesignerCommandIds.SetMasterReport, CommandIcons.cmdidOpen);
			this._menuItemsImages.Add(DesignerCommandIds.CreateReportPart, CommandIcons.CmdCreateReportPart);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertReportHF, CommandIcons.bmpidARReportPageFooter);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertPageHF, CommandIcons.bmpidARReportPageHeader);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertGroupHF, CommandIcons.bmpidARGroupHeaderFooter);
			// Both data source commands take their icon from ReportCommands rather than
			// CommandIcons.
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.ReportEditDataSource, ReportCommands.CoreDataExplorerDataSource);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.DataSourceChart, ReportCommands.CoreDataExplorerDataSource);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.ClearChart, CommandIcons.CmdClearChart);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.LoadChart, CommandIcons.cmdidOpen);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SaveASChart, CommandIcons.cmdidSave);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.CustomizeChart, CommandIcons.CmdCommonEdit);
			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.WizardChart, CommandIcons.CmdWizardChart);

			this._menuItemsImages.Add(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertSection, CommandIcons.CmdInsertSection);
		}
		/// <summary>
		/// Only CreateMenuItem and CreateScriptEditorMenuItem read this table, so items produced by
		/// the command-bar path get no shortcut text from here.
		/// </summary>
		private void InitializeShortcutMap()
		{
			this._menuItemShortcuts.Add(System.ComponentModel.Design.StandardCommands.Copy, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C);
			this._menuItemShortcuts.Add(System.ComponentModel.Design.StandardCommands.Paste, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V);
			this._menuItemShortcuts.Add(System.ComponentModel.Design.StandardCommands.Cut, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X);
			this._menuItemShortcuts.Add(System.ComponentModel.Design.StandardCommands.Delete, System.Windows.Forms.Keys.Delete);
		}

		/// <summary>
		/// Created on first access and then reused. AssignImageIfAvailable reads it, and it is
		/// passed to CommandBarFactory when the command layout is parsed.
		/// </summary>
		internal ImageResolverBase  ImageResolver
		{
			get
			{
				return this._imageResolver ?? (this._imageResolver = this.InitializeImageResolver());
			}
		}

		/// <summary>
		/// Maps the string image IDs used by command-bar items to icon objects.
		/// AssignImageIfAvailable later looks up each item's ImageId among these strings. Some
		/// names point at icons from other holders, such as DesignerCommands, or at a shared delete
		/// or edit icon.
		/// </summary>
		private ImageResolverBase  InitializeImageResolver()
		{
			var imageResolver = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ImageResolver();
			imageResolver.RegisterIcon("bmpidMatrixRowGroupInsert", CommandIcons.bmpidMatrixRowGroupInsert);
			imageResolver.RegisterIcon("bmpidBandedListFooter", CommandIcons.bmpidBandedListFooter);
			imageResolver.RegisterIcon("bmpidBandedListHeader", CommandIcons.bmpidBandedListHeader);
			imageResolver.RegisterIcon("bmpidBandedListGroupDelete", CommandIcons.bmpidBandedListGroupDelete);
			imageResolver.RegisterIcon("bmpidBandedListGroupEdit", CommandIcons.bmpidBandedListGroupEdit);
			imageResolver.RegisterIcon("bmpidBandedListGroupInsert", CommandIcons.bmpidBandedListGroupInsert);
			imageResolver.RegisterIcon("bmpidChartFieldAdd", CommandIcons.bmpidChartFieldAdd);
			imageResolver.RegisterIcon("bmpidChartFieldEdit", CommandIcons.CmdCommonEdit);
			imageResolver.RegisterIcon("bmpidExpression", CommandIcons.bmpidExpression);
			imageResolver.RegisterIcon("bmpidMatrixColumnGroupInsert", CommandIcons.bmpidMatrixColumnGroupInsert);
			imageResolver.RegisterIcon("bmpidMatrixSubtotal", CommandIcons.bmpidMatrixSubtotal);
			imageResolver.RegisterIcon("bmpidReportPageDelete", CommandIcons.bmpidReportPageDelete);
			imageResolver.RegisterIcon("bmpidReportPageDuplicate", CommandIcons.bmpidReportPageDuplicate);
			imageResolver.RegisterIcon("bmpidReportPageFooter", CommandIcons.bmpidReportPageFooter);
			imageResolver.RegisterIcon("bmpidReportPageHeader", CommandIcons.bmpidReportPageHeader);
			imageResolver.RegisterIcon("bmpidReportPageInsert", CommandIcons.bmpidReportPageInsert);
			imageResolver.RegisterIcon("bmpidReportParams", CommandIcons.bmpidReportParams);
			imageResolver.RegisterIcon("bmpidReportParts", CommandIcons.bmpidReportParts);
			imageResolver.RegisterIcon("bmpidReportProperties", CommandIcons.bmpidReportProperties);
			imageResolver.RegisterIcon("bmpidReportSectionAdd", CommandIcons.bmpidReportSectionAdd);
			imageResolver.RegisterIcon("bmpiChangeMasterReport", CommandIcons.CmdSetMasterReport);
			imageResolver.RegisterIcon("bmpidTableColumnsDelete", CommandIcons.bmpidTableColumnsDelete);
			imageResolver.RegisterIcon("bmpidTableDetails", CommandIcons.bmpidTableDetails);
			imageResolver.RegisterIcon("bmpidTableFooter", CommandIcons.bmpidTableFooter);
			imageResolver.RegisterIcon("bmpidTableGroupEdit", CommandIcons.bmpidTableGroupEdit);
			imageResolver.RegisterIcon("bmpidTableGroupInsert", CommandIcons.bmpidTableGroupInsert);
			imageResolver.RegisterIcon("bmpidTableGroupsDelete", CommandIcons.bmpidTableGroupsDelete);
			imageResolver.RegisterIcon("bmpidTableHeader", CommandIcons.bmpidTableHeader);
			imageResolver.RegisterIcon("bmpidTableRowsDelete", CommandIcons.bmpidTableRowsDelete);
			imageResolver.RegisterIcon("bmpidTableCellsSplit", CommandIcons.bmpidTableCellsSplit);
			imageResolver.RegisterIcon("bmpidTableColumnInsertLeft", CommandIcons.bmpidTableColumnInsertLeft);
			imageResolver.RegisterIcon("bmpidTableColumnInsertRight", CommandIcons.bmpidTableColumnInsertRight);
			imageResolver.RegisterIcon("bmpidTableRowInsertAbove", CommandIcons.bmpidTableRowInsertAbove);
			imageResolver.RegisterIcon("bmpidTableRowInsertBelow", CommandIcons.bmpidTableRowInsertBelow);
			imageResolver.RegisterIcon("bmpidTableDistributeRows", DesignerCommands.CmdVertSpaceMakeEqual);
			imageResolver.RegisterIcon("bmpidTableDistributeColumns", DesignerCommands.CmdHorizSpaceMakeEqual);
			imageResolver.RegisterIcon("bmpidTableCellsMerge", CommandIcons.bmpidTableCellsMerge);
			imageResolver.RegisterIcon("bmpidTablixColGroupAddChild", CommandIcons.bmpidTablixColGroupAddChild);
			imageResolver.RegisterIcon("bmpidTablixColGroupAddLeft", CommandIcons.bmpidTablixColGroupAddLeft);
			imageResolver.RegisterIcon("bmpidTablixColGroupAddParent", CommandIcons.bmpidTablixColGroupAddParent);
			imageResolver.RegisterIcon("bmpidTablixColGroupAddRight", CommandIcons.bmpidTablixColGroupAddRight);
			imageResolver.RegisterIcon("bmpidTablixColsDelete", CommandIcons.bmpidTableColumnsDelete);
			imageResolver.RegisterIcon("bmpidTablixColsInsertInsideGroupLeft", CommandIcons.bmpidTablixColsInsertInsideGroupLeft);
			imageResolver.RegisterIcon("bmpidTablixColsInsertInsideGroupRight", CommandIcons.bmpidTablixColsInsertInsideGroupRight);
			imageResolver.RegisterIcon("bmpidTablixColsInsertLeft", CommandIcons.bmpidTablixColsInsertLeft);
			imageResolver.RegisterIcon("bmpidTablixColsInsertOutsideGroupLeft", CommandIcons.bmpidTablixColsInsertOutsideGroupLeft);
			imageResolver.RegisterIcon("bmpidTablixColsInsertOutsideGroupRight", CommandIcons.bmpidTablixColsInsertOutsideGroupRight);
			imageResolver.RegisterIcon("bmpidTablixColsInsertRight", CommandIcons.bmpidTablixColsInsertRight);
			imageResolver.RegisterIcon("bmpidTablixColTotalAfter", CommandIcons.bmpidTablixColTotalAfter);
			imageResolver.RegisterIcon("bmpidTablixColTotalBefore", CommandIcons.bmpidTablixColTotalBefore);
			imageResolver.RegisterIcon("bmpidTablixGroupDelete", CommandIcons.bmpidTablixGroupDelete);
			imageResolver.RegisterIcon("bmpidTablixGroupEdit", CommandIcons.bmpidTablixGroupEdit);
			imageResolver.RegisterIcon("bmpidTablixCellsMerge", CommandIcons.bmpidTablixCellsMerge);
			imageResolver.RegisterIcon("bmpidTablixRowGroupAddAbove", CommandIcons.bmpidTablixRowGroupAddAbove);
			imageResolver.RegisterIcon("bmpidTablixRowGroupAddBelow", CommandIcons.bmpidTablixRowGroupAddBelow);
			imageResolver.RegisterIcon("bmpidTablixRowGroupAddChild", CommandIcons.bmpidTablixRowGroupAddChild);
			imageResolver.RegisterIcon("bmpidTablixRowGroupAddParent", CommandIcons.bmpidTablixRowGroupAddParent);
			imageResolver.RegisterIcon("bmpidTablixRowsDelete", CommandIcons.bmpidTablixRowsDelete);
			imageResolver.RegisterIcon("bmpidTablixRowsDelete", CommandIcons.bmpidTablixRowsDelete);
			imageResolver.RegisterIcon("bmpidTablixRowsInsertAbove", CommandIcons.bmpidTablixRowsInsertAbove);
			imageResolver.RegisterIcon("bmpidTablixRowsInsertBelow", CommandIcons.bmpidTablixRowsInsertBelow);
			imageResolver.RegisterIcon("bmpidTablixRowsInsertInsideGroupAbove", CommandIcons.bmpidTablixRowsInsertInsideGroupAbove);
			imageResolver.RegisterIcon("bmpidTablixRowsInsertInsideGroupBelow", CommandIcons.bmpidTablixRowsInsertInsideGroupBelow);
			imageResolver.RegisterIcon("bmpidTablixRowsInsertOutsideGroupAbove", CommandIcons.bmpidTablixRowsInsertOutsideGroupAbove);
			imageResolver.RegisterIcon("bmpidTablixRowsInsertOutsideGroupBelow", CommandIcons.bmpidTablixRowsInsertOutsideGroupBelow);
			imageResolver.RegisterIcon("bmpidTablixRowTotalAfter", CommandIcons.bmpidTablixRowTotalAfter);
			imageResolver.RegisterIcon("bmpidTablixRowTotalBefore", CommandIcons.bmpidTablixRowTotalBefore);
			imageResolver.RegisterIcon("bmpidTablixCellsSplit", CommandIcons.bmpidTablixCellsSplit);
			// The names from here to the IDM_DVCHART_TYPE entry carry a group prefix before the
			// colon, and they are registered exactly as written.
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_INSERT_ROW", CommandIcons.CmdInsertRow);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_INSERT_COLUMN", CommandIcons.CmdInsertColumn);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_GROUPS_ADD_ROW", CommandIcons.CmdInsertRow);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_GROUPS_ADD_COLUMN", CommandIcons.CmdInsertColumn);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_GROUPS_COLUMN", CommandIcons.CmdInsertColumn);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_GROUPS_ROW", CommandIcons.CmdInsertRow);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_TOTAL_COLUMN", CommandIcons.CmdTablixTotal);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_TABLIX_TOTAL_ROW", CommandIcons.CmdTablixTotal);
			imageResolver.RegisterIcon("guidReportsGroup:IDM_DVCHART_TYPE", CommandIcons.CmdDVChartType);
			imageResolver.RegisterIcon("cmdidBringToFront", CommandIcons.cmdidBringToFront);
			imageResolver.RegisterIcon("cmdidAlignToGrid", CommandIcons.cmdidAlignToGrid);
			imageResolver.RegisterIcon("cmdidCopy", CommandIcons.cmdidCopy);
			imageResolver.RegisterIcon("cmdidCut", CommandIcons.cmdidCut);
			imageResolver.RegisterIcon("cmdidDelete", CommandIcons.CmdCommonDelete);
			imageResolver.RegisterIcon("cmdidPaste", CommandIcons.cmdidPaste);
			imageResolver.RegisterIcon("cmdidPropSheetOrProperties", CommandIcons.cmdidPropSheetOrProperties);
			imageResolver.RegisterIcon("cmdidSendToBack", CommandIcons.cmdidSendToBack);
			imageResolver.RegisterIcon("icmdFixedLayoutProperties", CommandIcons.icmdFixedLayoutProperties);
			imageResolver.RegisterIcon("msotcidDelete", CommandIcons.CmdCommonDelete);
			return imageResolver;
		}

		/// <summary>
		/// Every item created in this class stores its DesignerVerb in Tag, and the cast relies on
		/// that. A registered command with the same ID takes precedence. Otherwise the verb's own
		/// handler runs: an empty lambda for CreateVerb, or InvokeDdrCommand for CreateDdrVerb. Any
		/// exception, including a failed cast, is caught and shown to the user, so it never reaches
		/// the WinForms message loop.
		/// </summary>
		private void MenuItemClicked(object  sender, System.EventArgs  e)
		{
			try
			{
				var verb = (System.ComponentModel.Design.DesignerVerb)((System.Windows.Forms.ToolStripItem)sender).Tag;
				if (this.GlobalInvoke(verb.CommandID) == false)
				{
					verb.Invoke();
				}
			}
			catch ( System.Exception  ex )
			{
				// The host's IUIService is preferred and is given the message wrapped in the
				// COMPONENTDESIGNERCRASH format. A bare MessageBox is used only when that service
				// is missing.
				var uiService = this._host.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
				if (uiService != null)
				{
					uiService.ShowError(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.COMPONENTDESIGNERCRASH, ex.Message));
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(ex.Message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			}
		}
		#region IMenuCommandService
		/// <summary>
		/// An ID that is already registered is ignored rather than replaced, so the first command
		/// added for an ID keeps handling it until RemoveCommand is called.
		/// </summary>
		public void AddCommand(System.ComponentModel.Design.MenuCommand   command)
		{
			if (FindCommand(command.CommandID) == null)
			{
				this._commands.Add(command.CommandID, command);
			}
		}

		/// <summary>
		/// Adding and removing verbs do nothing. Menus take their verbs from the current selection
		/// through the Verbs property instead.
		/// </summary>
		public void  AddVerb(System.ComponentModel.Design.DesignerVerb   verb)
		{
		}

		public void  RemoveVerb(System.ComponentModel.Design.DesignerVerb  verb)
		{
		}

		/// <summary>
		/// Removal goes by CommandID alone, so whatever command is stored under that ID is removed,
		/// even if it is a different instance. An unknown ID does nothing.
		/// </summary>
		public void  RemoveCommand(System.ComponentModel.Design.MenuCommand   command)
		{
			this._commands.Remove(command.CommandID);
		}

		/// <summary>
		/// TryGetValue leaves res at its default when the ID is absent, so an unknown command gives
		/// null rather than an exception.
		/// </summary>
		public System.ComponentModel.Design.MenuCommand  FindCommand(System.ComponentModel.Design.CommandID   commandId)
		{
			System.ComponentModel.Design.MenuCommand res;
			this._commands.TryGetValue(commandId, out res);
			return res;
		}

		/// <summary>
		/// Returns true only when a registered command existed and was invoked. MenuItemClicked
		/// uses false to fall back to the verb's own handler.
		/// </summary>
		public bool  GlobalInvoke(System.ComponentModel.Design.CommandID   commandId)
		{
			var menuCommand = this.FindCommand(commandId);
			if (menuCommand != null)
			{
				menuCommand.Invoke();
				return true;
			}
			return false;
		}

		/// <summary>
		/// A new strip is created on each call. ImageSize is taken from that strip before any items
		/// are built, because CreateMenuItem and AssignImagesRecursive read it; for example, a
		/// strip scaled to 24 pixels makes every icon request 24. When no IDialogHost is found, the
		/// items are built but the strip is never shown.
		/// </summary>
		public void  ShowContextMenu(System.ComponentModel.Design.CommandID   menuId, int  x, int  y)
		{
			System.Windows.Forms.ToolStripItemCollection contextMenu;

			var contextStrip = new System.Windows.Forms.ContextMenuStrip { Renderer = GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableToolStrip.Instance, Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont };
			this.ImageSize = contextStrip.ImageScalingSize.Width;
			contextMenu  = contextStrip .Items;


			// The builder table is filled on first use. Its Count is never zero afterwards, so
			// InitializeMenus cannot run twice and throw on duplicate keys.
			if (this._menus.Count == 0)
			{
				this.InitializeMenus();
			}

			// A fixed builder wins over the command-bar layout for any ID present in the table.
			// Every other ID, such as the designer's own UIContexts menus, reaches
			// BuildDdrContextMenu.
			if (this._menus.TryGetValue(menuId, out var action))
			{
				action.Invoke(contextMenu);
			}
			else
			{
				BuildDdrContextMenu(menuId, contextMenu);
			}

			// The lookup is retried on each call until it succeeds, and after that the cached host
			// is reused.
			if (this._uiServiceEx == null)
				this._uiServiceEx = this._host.GetService(typeof(IDialogHost)) as IDialogHost;
			if (this._uiServiceEx != null)
			{
				this._uiServiceEx.ShowContextMenu(contextStrip, new System.Drawing.Point(x, y));
			}
		}

		/// <summary>
		/// Lazily created so the layout resource is only read when a menu that is not in the
		/// builder table is first opened.
		/// </summary>
		private ICommandBarManager  CommandBarManager
		{
			get
			{
				return this._commandBarManager ?? (this._commandBarManager = this.CreateCommandBarManager());
			}
		}

		private ICommandBarManager  CreateCommandBarManager()
		{
			// The embedded PkgCmd bytes are read as text, with StreamReader's default UTF-8
			// decoding and byte-order-mark detection, and parsed together with the image and
			// string resolvers into the manager that supplies context-menu layouts.
			return CommandBarFactory.CreateUI(new System.IO.StreamReader(new System.IO.MemoryStream(GrapeCity.ActiveReports.Design.Resources.CommonResources.PkgCmd)).ReadToEnd(), this.ImageResolver, new CommandBarCallbacks(), new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.StringResolver());
		}

		/// <summary>
		/// GetContextMenu returns null for a menu it does not know, which leaves the strip empty.
		/// The mouse-mode and internal flags are chosen from the numeric ID alone; the CommandID's
		/// Guid is not consulted.
		/// </summary>
		private void  BuildDdrContextMenu(System.ComponentModel.Design.CommandID   menuID, System.Windows.Forms.ToolStripItemCollection   menuItems)
		{
			System.Collections.Generic.IList<ICommandBarItem> commandBarItems = this.CommandBarManager.GetContextMenu(menuID);

			if (commandBarItems == null)
				return;

			// Images must be assigned before FillDdrMenu, because FillDdrMenu copies each item's
			// Image onto the ToolStripMenuItem.
			this.AssignImagesRecursive(commandBarItems);

			// Without a command target no status can be queried and no command can run, so the
			// menu stays empty.
			var commandTarget = (ICommandTarget)this._host.GetService(typeof(ICommandTarget));

			if (commandTarget == null)
				return;

			this.FillDdrMenu(commandTarget, commandBarItems, menuItems, WithMouseModeMenu(menuID.ID), IsInternalMenu(menuID.ID));
		}

		/// <summary>
		/// Items without an ImageId keep whatever Image they already hold. The icon is fetched at
		/// the current ImageSize.
		/// </summary>
		private void AssignImageIfAvailable(ICommandBarItem item)
		{
			if (item.ImageId != null)
				item.Image = this.ImageResolver.GetIcon(item.ImageId, this.ImageSize);
		}

		/// <summary>
		/// Walks the layout depth first, so items inside nested submenus also get images before the
		/// menu is filled.
		/// </summary>
		private void AssignImagesRecursive(System.Collections.Generic.IEnumerable<ICommandBarItem> items)
		{
			foreach (var item in items)
			{
				AssignImageIfAvailable(item);

				if (!(item is ICommandBarSubMenu menu))
					continue;
				AssignImagesRecursive(menu.Items);
			}
		}

		/// <summary>
		/// Thirteen context menus count as internal. For these, AppendDdrAdditionalItems skips the
		/// create-report-part item. The list is rebuilt on each call and compared by integer ID
		/// only.
		/// </summary>
		private bool IsInternalMenu(int menuId)
		{
			var internalMenus = new System.Collections.Generic.List<int>()
			{
				UIContexts.MapLayersAdornerContextMenu,
				UIContexts.ChartDataAdornerContextMenu,
				UIContexts.ChartSeriesAdornerContextMenu,
				UIContexts.ChartCategoriesAdornerContextMenu,
				UIContexts.DvChartValuesAdornerContextMenu,
				UIContexts.DvChartCategoryAdornerContextMenu,
				UIContexts.DvChartDetailsAdornerContextMenu,
				UIContexts.DvChartColorAdornerContextMenu,
				UIContexts.DvChartShapeAdornerContextMenu,
				UIContexts.DvChartSizeAdornerContextMenu,
				UIContexts.ReportSectionContextMenu,
				UIContexts.DvChartCustomLabelAdornerContextMenu,
				UIContexts.DvChartPointerAdornerContextMenu,
			};
			return internalMenus.Contains(menuId);
		}

		/// <summary>
		/// Mouse-mode items are added to every command-bar menu except these three. For example,
		/// MapLayersAdornerContextMenu gets neither the mouse-mode items nor the create-report-part
		/// item, because it is also in the internal list.
		/// </summary>
		private bool WithMouseModeMenu(int id)
		{
			return
				!(
					id == UIContexts.FixedPageTabContextMenu ||
					id == UIContexts.MapLayersAdornerContextMenu ||
					id == UIContexts.ReportSectionContextMenu
				);
		}

		/// <summary>
		/// Uses DesignerCommandIds and command-target verbs, so a click runs through
		/// ICommandTarget. The checked mark comes from QueryActionChecked for the matching
		/// DesignerAction.
		/// </summary>
		private void AppendDdrMouseModeMenu(System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.SelectionMouseMode, DesignerCommandIds.MouseModeSelect), contextMenu, true, DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.PanMouseMode, DesignerCommandIds.MouseModePan), contextMenu, true, DesignerAction.MouseModePan);
			AppendVerbMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.MarqueeZoomMouseMode, DesignerCommandIds.MouseModeMarqueeZoom), contextMenu, true, DesignerAction.MouseModeMarqueeZoom);
		}

		/// <summary>
		/// Returns how many visible items were added, so FillDdrMenu knows whether to add a
		/// separator after them. For example, a selected report item on a report that cannot take a
		/// master adds only the report-part item and returns 1, or 0 when the target hides it.
		/// </summary>
		private int AppendDdrAdditionalItems(ICommandTarget commandTarget, System.Windows.Forms.ToolStripItemCollection contextMenu, bool isInternalMenu)
		{
			var itemsCount = 0;

			var selectionService = this._host.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
			if (selectionService != null)
			{
				if (isInternalMenu == false)
				{
					// The array is sized from SelectionCount because ICollection.CopyTo needs a
					// target at least as long as the collection.
					var selectedComponents = new System.ComponentModel.IComponent[selectionService.SelectionCount];
					selectionService.GetSelectedComponents().CopyTo(selectedComponents, 0);
					// A single report item anywhere in the selection is enough to offer creating a
					// report part.
					var SelectionContainsReportItem = selectedComponents.Any(i => i is GrapeCity.ActiveReports.PageReportModel.ReportItem);

					if (SelectionContainsReportItem)
					{
						var cmd = CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.MenuCreateReportPart, DesignerCommandIds.CreateReportPart);
						var menuCreateReportPart = CreateMenuItem(cmd);
						contextMenu.Add(menuCreateReportPart);

						// Status is queried after the item has been added, so a hidden item stays
						// in the collection but is not counted toward the separator decision.
						var reportPartCmdStatus = commandTarget.QueryStatus(cmd.CommandID);
						menuCreateReportPart.Enabled = reportPartCmdStatus.IsEnabled;
						menuCreateReportPart.Visible = reportPartCmdStatus.IsVisible;

						if (menuCreateReportPart.Visible)
							itemsCount++;
					}
				}
			}

			// The master-report entry is only offered when the primary selection is the report
			// itself, in either of its two types. A missing selection service ends the method here
			// too.
			if (selectionService == null || !(selectionService.PrimarySelection is GrapeCity.ActiveReports.PageReportModel.Report || selectionService.PrimarySelection is GrapeCity.ActiveReports.PageReport))
			{
				return itemsCount;
			}

			if (IsSetMasterCommandStatusVisible())
			{
				// This parent item has no Tag and no Click handler, so clicking it only opens its
				// dropdown; the single child carries the command.
				var setMasterReportMenu = new System.Windows.Forms.ToolStripMenuItem(GrapeCity.ActiveReports.Design.Resources.CommonResources.ReportMenuSetMasterReport);
				setMasterReportMenu.Enabled = true;
				setMasterReportMenu.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
				contextMenu.Add(setMasterReportMenu);
				itemsCount++;

				var cmd = CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.ReportMenuSetMasterReportFromFile, DesignerCommandIds.SetMasterReport);
				var menuSetMasterReportFromFile = CreateMenuItem(cmd);
				// The icon size is scaled from 16 by the form's DPI rather than taken from
				// ImageSize; for example, a DpiForm of 144 gives 16 × 144 / 96 = 24 pixels.
				setMasterReportMenu.Image = CommandIcons.CmdSetMasterReport.GetNearestImage((int)(16f * DpiScaler.DpiForm / 96f));
				menuSetMasterReportFromFile.Enabled = true;
				setMasterReportMenu.DropDownItems.Add(menuSetMasterReportFromFile);
			}

			return itemsCount;
		}

		/// <summary>
		/// True only when the root component is a PageReport that is not in dashboard design mode,
		/// an IMasterContentService is available, ReportHelper.IsFplReport is false, and the report
		/// is not itself a master.
		/// </summary>
		private bool IsSetMasterCommandStatusVisible()
		{
			var report = this._host.RootComponent as GrapeCity.ActiveReports.PageReport;
			if (report == null)
			{
				return false;
			}

			var definition = ReportHelper.GetReportDefinitionDesigner(report);
			if (definition.Mode == DesignMode.Dashboard)
			{
				return false;
			}

			var service = this._host.GetService(typeof(GrapeCity.ActiveReports.PageReportModel.IMasterContentService)) as GrapeCity.ActiveReports.PageReportModel.IMasterContentService;
			if (service == null)
			{
				return false;
			}

			return !ReportHelper.IsFplReport(report) && !service.IsMaster;
		}

		/// <summary>
		/// Decides per layout item and numeric command ID whether the current report hides it. The
		/// answer is false whenever there is no designer view, its Report is not a PageReport, or
		/// the item has no CommandId.
		/// </summary>
		private bool IsDdrCommandHidden(ICommandBarItem command)
		{
			GrapeCity.ActiveReports.PageReport report;

			var designerView = this._host.GetService(typeof(IReportDesignerView)) as IReportDesignerView;
			if (designerView != null)
			{
				report = designerView.Report as GrapeCity.ActiveReports.PageReport;
				if (report == null)
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			if (command.CommandId == null)
			{
				return false;
			}

			// Only the ID part is compared. IDs 259, 260, 4610 and 4611 are hidden for dashboard
			// reports, and 546 is hidden when ReportLibraryHelper.CanReportBeLibrary says no for
			// this host.
			switch (command.CommandId.ID)
			{
				case 259:
				case 260:
					return ReportHelper.IsDashboardReport(report);
				case 546:
					return !ReportLibraryHelper.CanReportBeLibrary(this._host);
				case 4610:
				case 4611:
					return ReportHelper.IsDashboardReport(report);
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds the menu in order: mouse-mode items and a separator, the additional items and a
		/// separator if any were visible, then the layout items. Submenus recurse with no
		/// mouse-mode items and marked internal, so the report-part item is skipped there, but the
		/// master-report check in AppendDdrAdditionalItems still runs at each level.
		/// </summary>
		private void  FillDdrMenu(ICommandTarget   commandTarget, System.Collections.Generic.IEnumerable<ICommandBarItem>   commandBarItems, System.Windows.Forms.ToolStripItemCollection   menuItems, bool  withMouseModeMenu, bool   isInternalMenu)
		{
			if (withMouseModeMenu)
			{
				this.AppendDdrMouseModeMenu(menuItems);
				AppendSeparator(menuItems);
			}

			var additionalItemsCount = this.AppendDdrAdditionalItems(commandTarget, menuItems, isInternalMenu);
			if (additionalItemsCount > 0)
			{
				AppendSeparator(menuItems);
			}

			foreach (var cmdBarItem in commandBarItems)
			{
				// Hidden items are dropped before the separator test. A separator with no
				// CommandId is never hidden.
				if (IsDdrCommandHidden(cmdBarItem))
					continue;
				// AppendSeparator will not add a second separator in a row, so separators left
				// next to each other by hidden items collapse into one.
				if (cmdBarItem is ICommandBarSeparator)
				{
					AppendSeparator(menuItems);
					continue;
				}
				// A command-target verb, so a click reaches ICommandTarget.Execute unless a
				// command with the same ID is registered.
				var verb = CreateDdrVerb(cmdBarItem.Text, cmdBarItem.CommandId);
				// Any enabled and visible state copied from a registered command is set here.
				// Enabled is replaced below when the group is known, and Image is always replaced.
				var menuItem = CreateMenuItem(verb);

				var popupCmdBarMenu = cmdBarItem as ICommandBarSubMenu;
				if (popupCmdBarMenu != null)
				{
					// Children are built before the parent's own status is known, so a submenu
					// that turns out hidden has already been filled but is then never added.
					this.FillDdrMenu(commandTarget, popupCmdBarMenu.Items, menuItem.DropDownItems, false, true);
				}

				var commandStatus = commandTarget.QueryStatus(cmdBarItem.CommandId);

				//if commmand group is unknown and it is popup - we show it because we can't check its children before popup
				var groupUnknown = !commandStatus.IsGroupKnown && popupCmdBarMenu != null;

				// Set default image always for clear selection of toolstipmenuitem.
				menuItem.Image = cmdBarItem.Image ?? (commandStatus.IsSelected ? null : GetDefaultImage());

				// When the status is known, a hidden item is not added at all rather than added as
				// invisible.
				if (groupUnknown == false)
				{
					if (commandStatus.IsVisible == false)
						continue;
					menuItem.Enabled = commandStatus.IsEnabled;
				}

				menuItem.Checked = commandStatus.IsSelected;

				// The item built for command ID 397 is discarded. Instead, a trailing separator is
				// removed and AppendPropertiesMenuItem adds a separator and a plain Properties
				// verb, which only acts when a Properties command is registered.
				if (cmdBarItem.CommandId.ID == 397)
				{
					//move properties menu item one level up
					RemoveLastSeparator(menuItems);
					AppendPropertiesMenuItem(menuItems);
				}
				else
				{
					menuItems.Add(menuItem);
				}
			}
			// Only a separator at the end is trimmed. A leading separator, for example when the
			// first layout item is a separator and no mouse-mode items were added, stays.
			RemoveLastSeparator(menuItems);
		}

		/// <summary>
		/// Creates a new bitmap on every call, so each item without an icon gets its own image
		/// object.
		/// </summary>
		private System.Drawing.Image GetDefaultImage()
		{
			// Transparent 1x1 image
			var result = new System.Drawing.Bitmap(1, 1);
			result.MakeTransparent();
			return result;
		}

		/// <summary>
		/// Removes at most one item, and only when the last item is a separator.
		/// </summary>
		private static void RemoveLastSeparator(System.Windows.Forms.ToolStripItemCollection  menuItems)
		{
			var lastItem = menuItems.Cast<System.Windows.Forms.ToolStripItem>().LastOrDefault();
			if (lastItem is System.Windows.Forms.ToolStripSeparator)
			{
				menuItems.RemoveAt(menuItems.Count - 1);
			}
		}

		/// <summary>
		/// A primary selection that provides its own verbs returns that collection as it is.
		/// Otherwise the designer's verbs are used, or a PageDescriptor component's own verbs, with
		/// repeats removed. An empty collection results when there is no primary selection or no
		/// designer.
		/// </summary>
		public System.ComponentModel.Design.DesignerVerbCollection  Verbs
		{
			get
			{
				var sel = this._host.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;

				var verbs = System.Linq.Enumerable.Empty<System.ComponentModel.Design.DesignerVerb>();
				if (sel.PrimarySelection is IVerbProvider hasVerbs)
				{
					return hasVerbs.Verbs;
				}
				if (sel != null && sel.PrimarySelection != null)
				{
					var designer = this._host.GetDesigner((System.ComponentModel.IComponent)sel.PrimarySelection);
					if (designer != null /* System seems to need us to guard against this */)
					{
						// For a PageDescriptor component, the verbs come from the component itself
						// instead of from its designer.
						var designerVerbs = designer.Component is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.PageDescriptor ? ((GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.PageDescriptor)designer.Component).Verbs : designer.Verbs;
						if (designer.Verbs != null)
						{
							// Distinct drops repeated entries under the verbs' default equality,
							// so the same verb object listed twice produces one menu item.
							verbs = designerVerbs.Cast<System.ComponentModel.Design.DesignerVerb>().Distinct();

						}
					}
				}
				return new System.ComponentModel.Design.DesignerVerbCollection(verbs.ToArray());
			}
		}

		/// <summary>
		/// Fixed tray menu: paste, then the two icon-layout commands, then Properties. All are
		/// plain verbs, so each depends on a registered command.
		/// </summary>
		private void  CreateComponentTrayMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuPaste, System.ComponentModel.Design.StandardCommands.Paste), contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuLineUpIcons, System.ComponentModel.Design.StandardCommands.LineupIcons), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuShowLargeIcons, System.ComponentModel.Design.StandardCommands.ShowLargeIcons), contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Verbs appear only for a single selection (see AppendVerbs), followed by the clipboard
		/// items and Properties.
		/// </summary>
		private void  CreateTraySelectionMenu(System.Windows.Forms.ToolStripItemCollection  contextMenu)
		{
			AppendVerbs(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// The four items use command-target verbs and CreateScriptEditorMenuItem, so both enabling
		/// and executing go through ICommandTarget rather than registered commands.
		/// </summary>
		private void  CreateDdrSelectedScriptEditorMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuCut, System.ComponentModel.Design.StandardCommands.Cut)));
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuCopy, System.ComponentModel.Design.StandardCommands.Copy)));
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuPaste, System.ComponentModel.Design.StandardCommands.Paste)));
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuDelete, System.ComponentModel.Design.StandardCommands.Delete)));
		}

		/// <summary>
		/// Differs from CreateMenuItem: Enabled comes from ICommandTarget.QueryStatus and is false
		/// when there is no target, and Visible is never changed.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem  CreateScriptEditorMenuItem(System.ComponentModel.Design.DesignerVerb   verb)
		{
			var resultItem = new System.Windows.Forms.ToolStripMenuItem(verb.Text);
			resultItem.Tag = (object)verb;
			resultItem.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			resultItem.Click += this.MenuItemClicked;
			// The same lazy filling as in CreateMenuItem. Whichever creator runs first fills the
			// tables.
			if (this._menuItemsImages.Count == 0)
			{
				this.InitializeImageMap();
			}

			if (this._menuItemShortcuts.Count == 0)
			{
				this.InitializeShortcutMap();
			}

			if (this._menuItemShortcuts.TryGetValue(verb.CommandID, out var keys))
			{
				resultItem.ShortcutKeys = keys;
			}

			if (this._menuItemsImages.TryGetValue(verb.CommandID, out var icon))
			{
				resultItem.Image = icon.GetNearestImage(this.ImageSize);
			}

			var commandTarget = (ICommandTarget)this._host.GetService(typeof(ICommandTarget));
			resultItem.Enabled = commandTarget != null && commandTarget.QueryStatus(verb.CommandID).IsEnabled;
			return resultItem;
		}

		/// <summary>
		/// The older designer's script editor menu gets plain clipboard verbs, whose state comes
		/// from registered commands.
		/// </summary>
		private void  CreateSelectedScriptEditorMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
		}

		/// <summary>
		/// Insert-field item, a separator, then the clipboard items, all as plain verbs.
		/// </summary>
		private void  CreateSelectedRtfMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuInsertField, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertField), contextMenu);
			AppendSeparator(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
		}

		/// <summary>
		/// Section menu order: mouse modes, the Insert submenu, reorder groups, the selection's
		/// verbs, paste, delete, and Properties. AppendSeparator keeps the dividers from doubling.
		/// </summary>
		private void  CreateSelectedSelectionMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			this.AppendMouseModeMenu(contextMenu);
			AppendSeparator(contextMenu);
			AppendInsertCommandMenuItems(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuReorderGroups, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.ReorderGroups), contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbs(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuPaste, System.ComponentModel.Design.StandardCommands.Paste), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuDelete, System.ComponentModel.Design.StandardCommands.Delete), contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Twelve plain verbs with no separators. The add-data-set and add-shared-data-set entries
		/// share one caption, and the shared one has no icon in the image table.
		/// </summary>
		private void  CreateDataExplorerMenu(System.Windows.Forms.ToolStripItemCollection  contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddDataSource, DesignerCommandIds.DataExplorerAddDataSource), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddDataSet, DesignerCommandIds.DataExplorerAddDataSet), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddParameter, DesignerCommandIds.DataExplorerAddParameter), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddSlicer, DesignerCommandIds.DataExplorerAddSlicer), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddEmbeddedImage, DesignerCommandIds.DataExplorerAddEmbeddedImage), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddEmbeddedStyleSheet, DesignerCommandIds.DataExplorerAddEmbeddedStyleSheet), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddDataDisplayControl, DesignerCommandIds.DataExplorerAddDataDisplayControl), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuEdit, DesignerCommandIds.DataExplorerEdit), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuRemove, DesignerCommandIds.DataExplorerRemove), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuShareDataSource, DesignerCommandIds.DataExplorerShareDataSource), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerEditSharedDataSource, DesignerCommandIds.DataExplorerEditSharedDataSource), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataExplorerMenuAddDataSet, DesignerCommandIds.DataExplorerAddSharedDataSet), contextMenu);
		}

		/// <summary>
		/// Uses ARMenuCommands IDs and plain verbs, unlike AppendDdrMouseModeMenu, so clicking
		/// works only through a registered command. The checked state still comes from the designer
		/// view.
		/// </summary>
		private void  AppendMouseModeMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.SelectionMouseMode, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.MouseModeSelect), contextMenu, true, DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.PanMouseMode, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.MouseModePan), contextMenu, true, DesignerAction.MouseModePan);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.MarqueeZoomMouseMode, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.MouseModeMarqueeZoom), contextMenu, true, DesignerAction.MouseModeMarqueeZoom);
		}

		/// <summary>
		/// Menu for a selected control: mouse modes, Insert, the selection's verbs, clipboard
		/// items, z-order, format border, and Properties.
		/// </summary>
		private void  CreateSelectedObjectMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			this.AppendMouseModeMenu(contextMenu);
			AppendSeparator(contextMenu);
			AppendInsertCommandMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbs(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendZOrderMenuItems(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuFormatBorder, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.FormatBorder), contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Selection menu: z-order, align to grid, lock controls, the clipboard items and
		/// Properties, separated into groups.
		/// </summary>
		private void  CreateSelectionMenu(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			AppendZOrderMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuAlignToGrid, System.ComponentModel.Design.StandardCommands.AlignToGrid), contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuLockControls, System.ComponentModel.Design.StandardCommands.LockControls), contextMenu);
			AppendSeparator(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Container menu: the same as the selection menu but with only Paste from the clipboard
		/// group.
		/// </summary>
		private void  CreateContainerMenuItems(System.Windows.Forms.ToolStripItemCollection   contextMenu)
		{
			AppendZOrderMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuAlignToGrid, System.ComponentModel.Design.StandardCommands.AlignToGrid), contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuLockControls, System.ComponentModel.Design.StandardCommands.LockControls), contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuPaste, System.ComponentModel.Design.StandardCommands.Paste), contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// The handler is empty on purpose: MenuItemClicked tries GlobalInvoke first, so the item
		/// does something only when a command with this ID has been registered.
		/// </summary>
		private static System.ComponentModel.Design.DesignerVerb CreateVerb(string text, System.ComponentModel.Design.CommandID commandId)
		{
			return new System.ComponentModel.Design.DesignerVerb(text, (sender, args) =>
			{
			}, commandId);
		}

		/// <summary>
		/// The handler sends the command to the host's ICommandTarget, so these items work without
		/// any registered MenuCommand.
		/// </summary>
		private System.ComponentModel.Design.DesignerVerb CreateDdrVerb(string text, System.ComponentModel.Design.CommandID commandId)
		{
			return new System.ComponentModel.Design.DesignerVerb(text, InvokeDdrCommand, commandId);
		}

		/// <summary>
		/// MenuCommand.Invoke passes the verb itself as sender, which is how the CommandID is
		/// recovered here. Execution gets null arguments and its output collection is discarded.
		/// Only a status that reports errors is shown to the user.
		/// </summary>
		private void InvokeDdrCommand(object sender, System.EventArgs args)
		{
			var menuCommand = sender as System.ComponentModel.Design.MenuCommand;
			if (menuCommand == null)
			{
				return;
			}

			var commandTarget = (ICommandTarget)this._host.GetService(typeof(ICommandTarget));
			if (commandTarget == null)
			{
				return;
			}

			var cmdStatus = commandTarget.Execute(menuCommand.CommandID, null, out System.Collections.ICollection _);

			if (cmdStatus.HasExecutionErrors)
			{
				this.ShowError(cmdStatus.ErrorMessage);
			}
		}

		/// <summary>
		/// The same fallback order as MenuItemClicked, but the message is shown as given, without
		/// the crash format.
		/// </summary>
		private void ShowError(string errorMessage)
		{
			var uiService = this._host.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
			if (uiService != null)
			{
				uiService.ShowError(errorMessage);
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(errorMessage, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// The action value cast from -1 is never read, because checked state is off on this path.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem CreateMenuItem(System.ComponentModel.Design.DesignerVerb verb)
		{
			return CreateMenuItem(verb, false, (DesignerAction)(-1));
		}

		/// <summary>
		/// Builds one item: caption, verb in Tag, click routing, shortcut and icon from the lazy
		/// tables, then Enabled and Visible from a registered command when one exists. For example,
		/// a Paste command registered with Enabled false greys the item out, and with no registered
		/// command the item is enabled.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem CreateMenuItem(System.ComponentModel.Design.DesignerVerb verb, bool showCheckedState, DesignerAction action)
		{
			var resultItem = new System.Windows.Forms.ToolStripMenuItem(verb.Text);
			resultItem.Tag = verb;
			resultItem.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			resultItem.Click += this.MenuItemClicked;

			if (this._menuItemsImages.Count == 0)
			{
				this.InitializeImageMap();
			}
			if (this._menuItemShortcuts.Count == 0)
			{
				this.InitializeShortcutMap();
			}
			if (this._menuItemShortcuts.TryGetValue(verb.CommandID, out var keys))
			{
				resultItem.ShortcutKeys = keys;
			}
			if (this._menuItemsImages.TryGetValue(verb.CommandID, out var icon))
			{
				resultItem.Image = icon.GetNearestImage(ImageSize);
			}
			// With no registered command the item stays enabled and visible. The command-bar path
			// replaces Enabled later when it knows the status.
			var command = this.FindCommand(verb.CommandID);
			resultItem.Enabled = (command == null || command.Enabled);
			resultItem.Visible = (command == null || command.Visible);

			if (showCheckedState)
			{
				// menu item will be unchecked until host have been initialized
				var designerView = this._host.GetService(typeof(IReportDesignerView)) as IReportDesignerView;
				// Without a designer view the item is left unchecked. Otherwise the view decides
				// whether this action is currently active.
				resultItem.Checked = designerView != null && designerView.QueryActionChecked(action);
			}

			return resultItem;
		}
		/// <summary>
		/// The SmartDialogProperties verb is filtered out. A separator follows only when at least
		/// one verb was added, so an empty or fully filtered list leaves the menu unchanged.
		/// </summary>
		private void AppendVerbs(System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			// not allow to build verbs menu items based on multple selection
			// they could not be executed correctly and actual for single non-global component verbs
			if (this.IsMultipleSelection())
			{
				return;
			}
			var arr = this.Verbs;

			if (arr.Count == 0) return;

			var appended = false;

			foreach (System.ComponentModel.Design.DesignerVerb verb in arr)
			{
				if (verb.CommandID != GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SmartDialogProperties)
				{
					appended = true;
					AppendVerbMenuItem(verb, contextMenu);
				}
			}

			if (appended)
			{
				AppendSeparator(contextMenu);
			}
		}

		/// <summary>
		/// Never adds two separators in a row. An empty collection still gets one, because
		/// LastOrDefault returns null there.
		/// </summary>
		private static void AppendSeparator(System.Windows.Forms.ToolStripItemCollection  contextMenu)
		{
			var lastOrDefault = contextMenu.Cast<System.Windows.Forms.ToolStripItem>().LastOrDefault();
			if (lastOrDefault is System.Windows.Forms.ToolStripSeparator)
			{
				return;
			}

			contextMenu.Add(new System.Windows.Forms.ToolStripSeparator());
		}

		/// <summary>
		/// Adds an item that shows no checked state.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem AppendVerbMenuItem(System.ComponentModel.Design.DesignerVerb verb, System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			return AppendVerbMenuItem(verb, contextMenu, false, (DesignerAction)(-1));
		}
		/// <summary>
		/// Returns the created item so callers such as AppendInsertCommandMenuItems can add
		/// children to its DropDownItems.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem AppendVerbMenuItem(System.ComponentModel.Design.DesignerVerb verb, System.Windows.Forms.ToolStripItemCollection contextMenu, bool showCheckedState, DesignerAction action)
		{
			var item = showCheckedState ? this.CreateMenuItem(verb, true, action) : this.CreateMenuItem(verb);
			contextMenu.Add(item);
			return item;
		}

		/// <summary>
		/// Cut, copy, paste and delete as plain verbs. Their shortcuts and icons come from the lazy
		/// tables.
		/// </summary>
		private void AppendCutCopyPasteDeleteMenuItems(System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuCut, System.ComponentModel.Design.StandardCommands.Cut), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuCopy, System.ComponentModel.Design.StandardCommands.Copy), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuPaste, System.ComponentModel.Design.StandardCommands.Paste), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuDelete, System.ComponentModel.Design.StandardCommands.Delete), contextMenu);
		}

		/// <summary>
		/// The Insert parent is itself a verb item for the InsertSection command. Its three
		/// children go into its dropdown rather than into the top-level menu.
		/// </summary>
		private void AppendInsertCommandMenuItems(System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			var insertCommandMenu = this.AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuInsert, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertSection), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuInsertReportHeaderFooter, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertReportHF), insertCommandMenu.DropDownItems);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuInsertPageHeaderFooter, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertPageHF), insertCommandMenu.DropDownItems);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuInsertGroupHeaderFooter, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.InsertGroupHF), insertCommandMenu.DropDownItems);
		}

		/// <summary>
		/// Bring-to-front and send-to-back, both plain verbs.
		/// </summary>
		private void AppendZOrderMenuItems(System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuBringtoFront, System.ComponentModel.Design.StandardCommands.BringToFront), contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuSendToBack, System.ComponentModel.Design.StandardCommands.SendToBack), contextMenu);
		}

		/// <summary>
		/// The leading AppendSeparator means Properties always sits below a divider, unless it
		/// would be the very first item, where a separator is still added first.
		/// </summary>
		private void AppendPropertiesMenuItem(System.Windows.Forms.ToolStripItemCollection contextMenu)
		{
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.menuProperties, System.ComponentModel.Design.StandardCommands.Properties), contextMenu);
		}

		/// <summary>
		/// True when more than one component is selected. AppendVerbs uses it to leave out verbs
		/// for a multiple selection.
		/// </summary>
		private bool IsMultipleSelection()
		{
			var ss = (System.ComponentModel.Design.ISelectionService)this._host.GetService(typeof(System.ComponentModel.Design.ISelectionService));
			return ss.GetSelectedComponents().Count > 1;
		}
		#endregion
		/// <summary>
		/// Number of registered commands. Commands ignored by AddCommand as duplicates are not
		/// counted.
		/// </summary>
		public int CommandsCount => this._commands.Count;

		/// <summary>
		/// Disposes each cached icon and clears the image table. Registered commands, menu
		/// builders, shortcuts, the resolver and the command-bar manager are left as they are, and
		/// a later item creation refills the image table from CommandIcons.
		/// </summary>
		public void Dispose()
		{
			CollectionExtensions2.ForEach(this._menuItemsImages.Values, i => i.Dispose());
			this._menuItemsImages.Clear();
		}
	}
}

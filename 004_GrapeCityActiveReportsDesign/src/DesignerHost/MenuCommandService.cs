/*
 * Builds and shows the report designer's right-click menus and runs the commands behind their
 * items, using both registered MenuCommand objects and a command target service. ShowContextMenu
 * picks a builder by menu ID. IDs found in the lazily filled _menus table get a hand-built menu of
 * DesignerVerb items. Any other ID is looked up in a command-bar layout parsed from the PkgCmd
 * resource, then filtered through ICommandTarget.QueryStatus. Every item stores its verb in Tag,
 * so MenuItemClicked first tries a command registered through AddCommand and only falls back to
 * the verb's own handler. The image, shortcut and menu tables are filled on first use and share
 * the ImageSize value that each ShowContextMenu call refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using ToolbarIcons = GrapeCity.ActiveReports.Design.Win.Internal.ToolbarIcons;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;
using CommandIcons = GrapeCity.ActiveReports.Design.Win.Internal.CommandIcons;
using DdrCommands = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;
using CommandConstants = GrapeCity.ActiveReports.Design.Win.Internal.UIContexts;
using IDialogHost = GrapeCity.ActiveReports.Design.Win.Internal.IDialogHost;

namespace GrapeCity.ActiveReports.Design.DesignerHost
{
    using Image = System.Drawing.Image;
	/// <summary>
	/// implementation of a MenuCommandService for the designer.
	/// </summary>
	internal class MenuCommandService : IMenuCommandService, IDisposable
	{
		/// <summary>
		/// Runs once, before the first instance or static member of this type is used, so the
		/// resource strings and icons read through CommonResources are in place before any menu is
		/// built.
		/// </summary>
		static MenuCommandService()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		/// <summary>
		/// Registered commands keyed by ID. AddCommand keeps the first command given for an ID,
		/// FindCommand returns null for unknown IDs, and GlobalInvoke reads this table before any
		/// verb handler runs.
		/// </summary>
		private readonly IDictionary<CommandID, MenuCommand> _commands = new Dictionary<CommandID, MenuCommand>();
		/// <summary>
		/// Icons for hand-built menu items, keyed by command ID. The table is empty until the first
		/// CreateMenuItem or CreateScriptEditorMenuItem call fills it through InitializeImageMap.
		/// Dispose empties it again.
		/// </summary>
		private readonly IDictionary<CommandID, Icon> _menuItemsImages = new Dictionary<CommandID, Icon>();
		/// <summary>
		/// Shortcut keys shown beside hand-built items. Like the icon table, it is filled on first
		/// use.
		/// </summary>
		private readonly IDictionary<CommandID, Keys> _menuItemShortcuts = new Dictionary<CommandID, Keys>();
		/// <summary>
		/// Menu ID to builder action. An ID found here gets a hand-built menu, and any other ID is
		/// sent to BuildDdrContextMenu.
		/// </summary>
		private readonly IDictionary<CommandID, Action<ToolStripItemCollection>> _menus = new Dictionary<CommandID, Action<ToolStripItemCollection>>();

		private readonly IDesignerHost _host;
		/// <summary>
		/// Dialog host fetched from the designer host on the first ShowContextMenu call and reused
		/// after that. If the host has no such service, this stays null, the lookup is tried again
		/// on the next call, and no menu is shown.
		/// </summary>
		private IDialogHost _uiServiceEx;
		private IImageResolver _imageResolver;
		/// <summary>
		/// Pixel size used when icons are fetched. It starts at 16, and each ShowContextMenu call
		/// overwrites it with the new strip's ImageScalingSize width, so items built for that menu
		/// match its scaling.
		/// </summary>
		private int ImageSize = 16;
		/// <summary>
		/// Parsed command-bar layout, created once by the CommandBarManager property.
		/// </summary>
		private ICommandBarManager _commandBarManager;

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="host">The designer host.</param>
		public MenuCommandService(IDesignerHost host)
		{
			// A null host is rejected at once, because every menu builder and the error display
			// depend on services resolved from it.
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			_host = host;
		}

		/// <summary>
		/// Called from ShowContextMenu only while the table is empty, so Dictionary.Add never meets
		/// a key twice here.
		/// </summary>
		private void InitializeMenus()
		{
			_menus.Add(MenuCommands.ContainerMenu, CreateContainerMenuItems);
			_menus.Add(MenuCommands.SelectionMenu, CreateSelectionMenu);
			_menus.Add(ARMenuCommands.SelectedObjectMenu, CreateSelectedObjectMenu);
			_menus.Add(ARMenuCommands.SelectedSectionMenu, CreateSelectedSelectionMenu);
			_menus.Add(ARMenuCommands.SelectedRtfMenu, CreateSelectedRtfMenu);
			_menus.Add(ARMenuCommands.SelectedScriptEditorMenu, CreateSelectedScriptEditorMenu);
			_menus.Add(MenuCommands.TraySelectionMenu, CreateTraySelectionMenu);
			_menus.Add(MenuCommands.ComponentTrayMenu, CreateComponentTrayMenu);


			// These two entries route data explorer and DDR script editor menus to hand-built
			// menus, instead of the command-bar layout used for other DDR menu IDs.
			_menus.Add(DdrCommands.DataExplorerMenuCommand, CreateDataExplorerMenu);
			_menus.Add(DdrCommands.SelectedScriptEditorMenu, CreateDdrSelectedScriptEditorMenu);
		}

		private void InitializeImageMap()
		{
			// 1. easy reachable images (for example context menu, that appears after right click)
			_menuItemsImages.Add(StandardCommands.Copy, CommandIcons.cmdidCopy);
			// Filled once, when the first menu item is created. Add throws on a repeated key, so
			// each command ID may appear only once in this list.
			_menuItemsImages.Add(StandardCommands.Paste, CommandIcons.cmdidPaste);
			_menuItemsImages.Add(StandardCommands.Delete, CommandIcons.CmdCommonDelete);
			_menuItemsImages.Add(StandardCommands.Cut, CommandIcons.cmdidCut);
			_menuItemsImages.Add(StandardCommands.BringToFront, CommandIcons.cmdidBringToFront);
			_menuItemsImages.Add(StandardCommands.SendToBack, CommandIcons.cmdidSendToBack);
			_menuItemsImages.Add(StandardCommands.AlignToGrid, CommandIcons.cmdidAlignToGrid);
			_menuItemsImages.Add(StandardCommands.Properties, CommandIcons.CmdProperties);
			_menuItemsImages.Add(ARMenuCommands.FormatBorder, CommandIcons.CmdFormatBorders);
			_menuItemsImages.Add(ARMenuCommands.ReorderGroups, CommandIcons.CmdReorderGroups);
			_menuItemsImages.Add(ARMenuCommands.InsertField, CommandIcons.CmdInsertField);
			_menuItemsImages.Add(ARMenuCommands.MouseModeSelect, CommandIcons.CmdMouseModeSelect);
			_menuItemsImages.Add(ARMenuCommands.MouseModePan, CommandIcons.CmdMouseModePan);
			_menuItemsImages.Add(ARMenuCommands.MouseModeMarqueeZoom, CommandIcons.CmdMouseModeMarqueeZoom);
			_menuItemsImages.Add(DdrCommands.MouseModeSelect, CommandIcons.CmdMouseModeSelect);
			_menuItemsImages.Add(DdrCommands.MouseModePan, CommandIcons.CmdMouseModePan);
			_menuItemsImages.Add(DdrCommands.MouseModeMarqueeZoom, CommandIcons.CmdMouseModeMarqueeZoom);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddDataSource, CommandIcons.CmdCommonAdd);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddDataSet, CommandIcons.CmdCommonAdd);
			_menuItemsImages.Add(DdrCommands.DataExplorerEdit, CommandIcons.CmdCommonEdit);
			_menuItemsImages.Add(DdrCommands.DataExplorerRemove, CommandIcons.CmdCommonDelete);
			_menuItemsImages.Add(DdrCommands.DataExplorerShareDataSource, CommandIcons.CmdShareDS);
			_menuItemsImages.Add(DdrCommands.DataExplorerEditSharedDataSource, CommandIcons.CmdCommonEdit);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddEmbeddedImage, CommandIcons.CmdCommonAdd);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddParameter, CommandIcons.CmdCommonAdd);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddSlicer, CommandIcons.CmdCommonAdd);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddEmbeddedStyleSheet, CommandIcons.CmdCommonAdd);
			_menuItemsImages.Add(DdrCommands.DataExplorerAddDataDisplayControl, CommandIcons.CmdAddDataRegion);
			_menuItemsImages.Add(DdrCommands.SetMasterReport, CommandIcons.cmdidOpen);
			_menuItemsImages.Add(DdrCommands.CreateReportPart, CommandIcons.CmdCreateReportPart);
			_menuItemsImages.Add(ARMenuCommands.InsertReportHF, CommandIcons.bmpidARReportPageFooter);
			_menuItemsImages.Add(ARMenuCommands.InsertPageHF, CommandIcons.bmpidARReportPageHeader);
			_menuItemsImages.Add(ARMenuCommands.InsertGroupHF, CommandIcons.bmpidARGroupHeaderFooter);
			_menuItemsImages.Add(ARMenuCommands.ReportEditDataSource, ExplorerIcons.CoreDataExplorerDataSource);

			_menuItemsImages.Add(ARMenuCommands.DataSourceChart, ExplorerIcons.CoreDataExplorerDataSource);
			_menuItemsImages.Add(ARMenuCommands.ClearChart, CommandIcons.CmdClearChart);
			_menuItemsImages.Add(ARMenuCommands.LoadChart, CommandIcons.cmdidOpen);
			_menuItemsImages.Add(ARMenuCommands.SaveASChart, CommandIcons.cmdidSave);
			_menuItemsImages.Add(ARMenuCommands.CustomizeChart, CommandIcons.CmdCommonEdit);
			_menuItemsImages.Add(ARMenuCommands.WizardChart, CommandIcons.CmdWizardChart);
			_menuItemsImages.Add(ARMenuCommands.InsertSection, CommandIcons.CmdInsertSection);
		}

		/// <summary>
		/// Only these four commands show shortcut text. A command not listed gets no ShortcutKeys.
		/// </summary>
		private void InitializeShortcutMap()
		{
			_menuItemShortcuts.Add(StandardCommands.Copy, Keys.C | Keys.Control);
			_menuItemShortcuts.Add(StandardCommands.Paste, Keys.V | Keys.Control);
			_menuItemShortcuts.Add(StandardCommands.Cut, Keys.X | Keys.Control);
			_menuItemShortcuts.Add(StandardCommands.Delete, Keys.Delete);
		}

		/// <summary>
		/// Built on first access and cached. It is used both when command-bar items get their
		/// images and when the command-bar manager is created.
		/// </summary>
		internal IImageResolver ImageResolver => _imageResolver ?? (_imageResolver = InitializeImageResolver());

		/// <summary>
		/// Maps the string image IDs carried by command-bar items to icons. AssignImageIfAvailable
		/// looks up each item's ImageId here. Several keys point to the same icon, such as the
		/// table and tablix column-delete keys, and the generic delete, row-insert and
		/// column-insert icons.
		/// </summary>
		private IImageResolver InitializeImageResolver()
		{
			var imageResolver = new ImageResolver();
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
			imageResolver.RegisterIcon("bmpidTableDistributeRows", ToolbarIcons.CmdVertSpaceMakeEqual);
			imageResolver.RegisterIcon("bmpidTableDistributeColumns", ToolbarIcons.CmdHorizSpaceMakeEqual);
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

			// Keys that contain a group prefix and a command name go through the same lookup as
			// the plain icon names above.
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
		/// Handles clicks for every item made by CreateMenuItem and CreateScriptEditorMenuItem,
		/// which all put their DesignerVerb in Tag. A command registered under the same ID takes
		/// priority. Only when none exists does the verb's own handler run. That handler does
		/// nothing for CreateVerb verbs and is InvokeDdrCommand for CreateDdrVerb verbs.
		/// </summary>
		private void MenuItemClicked(object sender, EventArgs e)
		{
			try
			{
				var verb = (DesignerVerb)((ToolStripItem)sender).Tag;
				if (!GlobalInvoke(verb.CommandID))
				{
					verb.Invoke();
				}
			}
			catch (Exception ex)
			{
				// Any exception from the command is caught here, so a failing command reports an
				// error instead of escaping the click event. IUIService is preferred, and the
				// message box is used only when the host has no such service.
				var ui = _host.GetService(typeof(IUIService)) as IUIService;
				if (ui != null)
				{
					ui.ShowError(string.Format(CommonResources.COMPONENTDESIGNERCRASH, ex.Message));
				}
				else
				{
					MessageBox.Show(ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#region IMenuCommandService Members
		/// <summary>
		/// Adds a MenuCommand to the document.
		/// </summary>
		/// <param name="command">The MenuCommand instance to register.</param>
		public void AddCommand(MenuCommand command)
		{
			// Adding a second command with an ID that is already registered is ignored without any
			// error, so the first registration stays in effect until RemoveCommand is called.
			if (FindCommand(command.CommandID) == null)
			{
				_commands.Add(command.CommandID, command);
			}
		}

		/// <summary>
		/// Adds an event handler for a menu command.
		/// </summary>
		/// <param name="verb">The DesignerVerb to add.</param>
		public void AddVerb(DesignerVerb verb)
		{
		}

		/// <summary>
		/// Removes an event handler for a menu command.
		/// </summary>
		/// <param name="verb">The DesignerVerb to remove.</param>
		public void RemoveVerb(DesignerVerb verb)
		{
		}

		/// <summary>
		/// Removes the given menu command if it exists.
		/// </summary>
		/// <param name="command">The MenuCommand instance to remove.</param>
		public void RemoveCommand(MenuCommand command)
		{
			// Removes whatever command holds this ID, even when it is a different instance from
			// the one passed in. An unknown ID leaves the table unchanged.
			_commands.Remove(command.CommandID);
		}

		/// <summary>
		/// Returns the System.ComponentModel.Design.MenuCommand associated with the given command ID.
		/// </summary>
		public MenuCommand FindCommand(CommandID commandId)
		{
			// TryGetValue leaves result null when the ID is missing, and callers treat null as "no
			// registered command".
			MenuCommand result;
			_commands.TryGetValue(commandId, out result);
			return result;
		}

		/// <summary>
		/// Invokes the registered menu command with the given command ID, if any.
		/// </summary>
		public bool GlobalInvoke(CommandID commandId)
		{
			// Returns true only when a registered command was found and invoked. MenuItemClicked
			// uses a false result to fall back to the verb's handler.
			var command = FindCommand(commandId);
			if (command != null)
			{
				command.Invoke();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the context menu that corresponds to the specified command ID at the given screen location.
		/// </summary>
		/// <param name="menuId">The command ID of the menu to show.</param>
		/// <param name="x">The x screen coordinates at which to show the menu.</param>
		/// <param name="y">The y screen coordinates at which to show the menu.</param>
		public void ShowContextMenu(CommandID menuId, int x, int y)
		{
			// A new strip is made on each call, so items are rebuilt every time and their enabled,
			// visible and checked states reflect the current selection and command status.
			var menu = new ContextMenuStrip
			{
				// this attribute controls the area behind selected item.
				Renderer = ColorableToolStrip.Instance,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			// This must be set before any items are built, because CreateMenuItem and
			// AssignImageIfAvailable read ImageSize when fetching icons.
			ImageSize = menu.ImageScalingSize.Width;
			var menuItems = menu.Items;

			// Builds the menu table on the first call. An empty table is the only sign that it is
			// not yet initialised.
			if (_menus.Count == 0)
			{
				InitializeMenus();
			}

			if (_menus.TryGetValue(menuId, out var action))
			{
				action(menuItems);
			}
			else
			{
				// Menu IDs with no hand-built builder take their layout from the command-bar
				// definition. An ID unknown there too leaves the menu empty.
				BuildDdrContextMenu(menuId, menuItems);
			}

			if(_uiServiceEx == null)
				_uiServiceEx = _host.GetService(typeof(IDialogHost)) as IDialogHost;

			// The menu is shown through the dialog host at screen coordinates. Nothing is shown
			// when that service is missing.
			_uiServiceEx?.ShowContextMenu(menu, new Point(x, y));
		}
		#endregion
		private ICommandBarManager CommandBarManager => _commandBarManager ?? (_commandBarManager = CreateCommandBarManager());

		/// <summary>
		/// Reads the PkgCmd resource bytes as text and builds the command-bar layout from it, along
		/// with the image resolver and fresh command and string resolvers. The CommandBarManager
		/// property caches the result, so this runs once per service instance.
		/// </summary>
		private ICommandBarManager CreateCommandBarManager()
		{
			return ToolbarBuilder.CreateUI(
				new StreamReader(new MemoryStream(CommonResources.PkgCmd)).ReadToEnd(),
				ImageResolver,
				new CommandResolver(),
				new StringResolver());
		}

		/// <summary>
		/// Lays out DDR menus. Images are resolved onto the command-bar items at the current
		/// ImageSize first, then FillDdrMenu converts them into ToolStrip items. The menu ID
		/// decides whether mouse-mode entries are added and whether the create-report-part entry is
		/// allowed.
		/// </summary>
		private void BuildDdrContextMenu(CommandID menuID, ToolStripItemCollection menuItems)
		{
			var commandBarItems = CommandBarManager.GetContextMenu(menuID);
			if (commandBarItems == null)
			{
				return;
			}
			AssignImagesRecursive(commandBarItems);

			// Without a command target, no item status can be queried and no command can be
			// executed, so the menu is left empty.
			var commandTarget = (ICommandTarget)_host.GetService(typeof(ICommandTarget));
			if (commandTarget == null)
			{
				return;
			}

			FillDdrMenu(commandTarget, commandBarItems, menuItems, WithMouseModeMenu(menuID.ID), IsInternalMenu(menuID.ID));
		}

		/// <summary>
		/// Items without an ImageId keep whatever Image they already hold. The icon is fetched at
		/// the size of the menu being built.
		/// </summary>
		private void AssignImageIfAvailable(CommandBarItem item)
		{
			if (item.ImageId != null)
			{
				item.Image = ImageResolver.GetIcon(item.ImageId, ImageSize);
			}
		}

		/// <summary>
		/// Walks nested CommandBarMenu groups depth first, so submenu items also receive their
		/// images before FillDdrMenu reads commandBarItem.Image.
		/// </summary>
		private void AssignImagesRecursive(IEnumerable<CommandBarItem> items)
		{
			foreach (var item in items)
			{
				AssignImageIfAvailable(item);
				if (item is CommandBarMenu m)
				{
					AssignImagesRecursive(m.Items);
				}
			}
		}

		/// <summary>
		/// Menu IDs in this list are treated as internal. For them, AppendDdrAdditionalItems does
		/// not add the create-report-part entry. Submenus are always filled as internal, whatever
		/// their parent's ID.
		/// </summary>
		private bool IsInternalMenu(int menuId) =>
			new List<int>
				{
					CommandConstants.MapLayersAdornerContextMenu,
					CommandConstants.ChartDataAdornerContextMenu,
					CommandConstants.ChartSeriesAdornerContextMenu,
					CommandConstants.ChartCategoriesAdornerContextMenu,
					CommandConstants.DvChartValuesAdornerContextMenu,
					CommandConstants.DvChartCategoryAdornerContextMenu,
					CommandConstants.DvChartDetailsAdornerContextMenu,
					CommandConstants.DvChartColorAdornerContextMenu,
					CommandConstants.DvChartShapeAdornerContextMenu,
					CommandConstants.DvChartSizeAdornerContextMenu,
					CommandConstants.ReportSectionContextMenu,
					CommandConstants.DvChartCustomLabelAdornerContextMenu,
					CommandConstants.DvChartPointerAdornerContextMenu
				}.Contains(menuId);

		/// <summary>
		/// Mouse-mode entries go at the top of every DDR menu except these three IDs.
		/// </summary>
		private bool WithMouseModeMenu(int id) =>
				id != CommandConstants.FixedPageTabContextMenu
				&& id != CommandConstants.MapLayersAdornerContextMenu
				&& id != CommandConstants.ReportSectionContextMenu;

		/// <summary>
		/// Adds select, pan and marquee-zoom entries that run through DDR verbs. Each is created
		/// with showCheckedState true, so the active mouse mode appears checked according to
		/// IReportDesignerImpl.QueryActionChecked.
		/// </summary>
		private void AppendDdrMouseModeMenu(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(
				CreateDdrVerb(
					CommonResources.SelectionMouseMode,
					DdrCommands.MouseModeSelect),
				contextMenu,
				true,
				DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(
				CreateDdrVerb(
					CommonResources.PanMouseMode,
					DdrCommands.MouseModePan),
				contextMenu,
				true,
				DesignerAction.MouseModePan);
			AppendVerbMenuItem(
				CreateDdrVerb(
					CommonResources.MarqueeZoomMouseMode,
					DdrCommands.MouseModeMarqueeZoom),
				contextMenu,
				true,
				DesignerAction.MouseModeMarqueeZoom);
		}

		/// <summary>
		/// Adds selection-dependent entries ahead of the command-bar items. It returns the number
		/// of entries added that are visible, and FillDdrMenu adds a separator only when that
		/// number is above zero.
		/// </summary>
		private int AppendDdrAdditionalItems(ICommandTarget commandTarget, ToolStripItemCollection contextMenu, bool isInternalMenu)
		{
			var menuItemsCount = 0;
			var selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selectionService != null && !isInternalMenu)
			{
				// Copies the selection into an array sized by SelectionCount, so it can be scanned
				// for report items.
				var componentCopy = new System.ComponentModel.IComponent[selectionService.SelectionCount];
				selectionService.GetSelectedComponents().CopyTo(componentCopy, 0);
				// The create-report-part entry appears when at least one selected component is a
				// ReportItem. It is always added, but its enabled and visible flags come from
				// QueryStatus, and only a visible entry counts toward the result.
				if (componentCopy.Any(i => i is ReportItem))
				{
					var createReportPart = CreateDdrVerb(CommonResources.MenuCreateReportPart, DdrCommands.CreateReportPart);
					var menuCreateReportPart = CreateMenuItem(createReportPart);
					contextMenu.Add(menuCreateReportPart);
					var status = commandTarget.QueryStatus(createReportPart.CommandID);
					menuCreateReportPart.Enabled = status.IsEnabled;
					menuCreateReportPart.Visible = status.IsVisible;
					if (menuCreateReportPart.Visible)
					{
						menuItemsCount++;
					}
				}
			}
			// Because && binds tighter than ||, this returns early when there is no selection
			// service, or when the primary selection is neither a Report nor a PageReport.
			// Set-master entries are therefore offered only while the report itself is selected.
			if (selectionService == null || !(selectionService.PrimarySelection is Report) && !(selectionService.PrimarySelection is PageReport))
			{
				return menuItemsCount;
			}

			if (IsSetMasterCommandStatusVisible())
			{
				// The parent entry carries no verb or click handler. It only opens a submenu whose
				// single entry runs the SetMasterReport DDR command.
				var setMasterReportItem = new ToolStripMenuItem
				{
					Text = CommonResources.ReportMenuSetMasterReport,
					Enabled = true,
					Font = DefaultFontFactory.ApplicationDefaultFont
				};
				contextMenu.Add(setMasterReportItem);
				menuItemsCount++;
				var setMasterReport = CreateDdrVerb(CommonResources.ReportMenuSetMasterReportFromFile, DdrCommands.SetMasterReport);
				var menuSetMasterItem = CreateMenuItem(setMasterReport);
				// The icon size is scaled from 16 pixels at 96 DPI to the form's DPI. For example,
				// at 144 DPI, 16 × 144 / 96 = 24 pixels.
				setMasterReportItem.Image = CommandIcons.CmdSetMasterReport.GetNearestImage((int)(16 * (float)Scaling.DpiForm / 96));
				menuSetMasterItem.Enabled = true;
				setMasterReportItem.DropDownItems.Add(menuSetMasterItem);
			}
			return menuItemsCount;
		}

		/// <summary>
		/// All of these must hold for set-master to be offered: the root component is a PageReport,
		/// the report designer is not in Dashboard mode, a master content service exists, the
		/// report is not an FPL report, and it is not itself a master.
		/// </summary>
		private bool IsSetMasterCommandStatusVisible()
		{
			var report = _host.RootComponent as PageReport;
			if (report == null)
			{
				return false;
			}
			if(GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportDefinitionDesigner(report).Mode == DesignMode.Dashboard)
			{
				return false;
			}

			var masterContentService = _host.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (masterContentService == null)
			{
				return false;
			}
			return !GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(report) && !masterContentService.IsMaster;
		}

		/// <summary>
		/// Hides some command-bar entries for specific report kinds. Nothing is hidden unless the
		/// designer's report is a PageReport and the item has a command ID.
		/// </summary>
		private bool IsDdrCommandHidden(CommandBarItem command)
		{
			var report = (_host.GetService(typeof(IReportDesignerImpl)) as IReportDesignerImpl)?.Report as PageReport;
			if (report == null)
			{
				return false;
			}
			if (command.CommandId == null)
			{
				return false;
			}

			var id = command.CommandId.ID;
			// These four IDs are hidden only when the report is a dashboard report.
			if (id == 259
				|| id == 260
				|| id == 4610
				|| id == 4611)
			{
				return GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDashboardReport(report);
			}

			// This ID is hidden when the host reports that the report cannot be a library.
			if (id == 546)
			{
				return !_host.CanReportBeLibrary();
			}
			return false;
		}

		/// <summary>
		/// Turns command-bar items into ToolStrip items in this order: mouse-mode entries, then
		/// selection-dependent entries, then the layout items. A separator goes between the groups.
		/// AppendSeparator never adds two in a row, and RemoveLastSeparator trims a trailing one.
		/// Nested groups are filled recursively into the item's drop-down, without mouse-mode
		/// entries and as internal menus.
		/// </summary>
		private void FillDdrMenu(ICommandTarget commandTarget, IEnumerable<CommandBarItem> commandBarItems, ToolStripItemCollection menuItems, bool withMouseModeMenu, bool isInternalMenu)
		{
			if (withMouseModeMenu)
			{
				AppendDdrMouseModeMenu(menuItems);
				AppendSeparator(menuItems);
			}

			if (AppendDdrAdditionalItems(commandTarget, menuItems, isInternalMenu) > 0)
			{
				AppendSeparator(menuItems);
			}

			foreach (var commandBarItem in commandBarItems)
			{
				if (IsDdrCommandHidden(commandBarItem))
				{
					continue;
				}

				if (commandBarItem is CommandBarSeparator)
				{
					AppendSeparator(menuItems);
				}
				else
				{
					// Layout items use DDR verbs, so when no command is registered for the ID, a
					// click goes through InvokeDdrCommand to the command target.
					var verb = CreateDdrVerb(commandBarItem.Text, commandBarItem.CommandId);
					var menuItem = CreateMenuItem(verb);

					var menuGroup = commandBarItem as CommandBarMenu;
					if (menuGroup != null)
					{
						// The submenu is filled before this item's own status is checked. A hidden
						// parent is simply dropped together with its built children.
						FillDdrMenu(commandTarget, menuGroup.Items, menuItem.DropDownItems, withMouseModeMenu: false, isInternalMenu: true);
					}

					var status = commandTarget.QueryStatus(commandBarItem.CommandId);
					// A group whose status reports IsGroupKnown false is always shown and keeps
					// its default enabled state. Every other item is skipped when not visible and
					// takes its enabled flag from the query.
					var menuGroupHasExpressionItem = !status.IsGroupKnown && menuGroup != null;
					// An item's own image is used when it has one. Otherwise, a selected item gets
					// no image and an unselected one gets a 1×1 transparent bitmap.
					menuItem.Image = commandBarItem.Image ?? (status.IsSelected ? null : GetDefaultImage());
					if (!menuGroupHasExpressionItem)
					{
						// hide sub menu if command status is not visible
						if (!status.IsVisible) continue;
						// override command bar item state with items status from query
						menuItem.Enabled = status.IsEnabled;
					}
					menuItem.Checked = status.IsSelected;
					// The DDR Properties entry is not added as is. A trailing separator is
					// removed, and the hand-built Properties entry is appended instead, which
					// brings its own separator and the standard Properties command ID.
					if (commandBarItem.CommandId.ID == DdrCommands.Properties.ID)
					{
						RemoveLastSeparator(menuItems);
						AppendPropertiesMenuItem(menuItems);
					}
					else
					{
						menuItems.Add(menuItem);
					}
				}
			}

			// Prevents the menu or submenu from ending in a separator, for example when the last
			// visible items were followed by a separator from the layout.
			RemoveLastSeparator(menuItems);
		}

		/// <summary>
		/// Creates a new 1×1 bitmap on every call and makes its pixel transparent.
		/// </summary>
		private Image GetDefaultImage()
		{
			var result = new Bitmap(1, 1);
			result.MakeTransparent();
			return result;
		}

		/// <summary>
		/// Removes at most one item, and only when the last item is a separator. An empty
		/// collection is left as is.
		/// </summary>
		private static void RemoveLastSeparator(ToolStripItemCollection menuItems)
		{
			if (menuItems.Cast<ToolStripItem>().LastOrDefault() is ToolStripSeparator)
			{
				menuItems.RemoveAt(menuItems.Count - 1);
			}
		}

		/// <summary>
		/// Gets the DesignerVerb's associated with the root component.
		/// </summary>
		public DesignerVerbCollection Verbs
		{
			// Verbs offered for the primary selection. A selection that implements IVerbsProvider
			// supplies its verbs directly. Otherwise, the verbs come from the component's
			// designer, or from the component itself when it is a PageDescriptor. Duplicates are
			// removed with Distinct, and the result is empty when there is no selection or no
			// designer.
			get
			{
				var selectService = (ISelectionService)_host.GetService(typeof(ISelectionService));
				IEnumerable<DesignerVerb> verbs = Enumerable.Empty<DesignerVerb>();
				if (selectService.PrimarySelection is IVerbsProvider verbsProvider)
				{
					return verbsProvider.Verbs;
				}
				if (selectService != null && selectService.PrimarySelection != null)
				{
					var designer = _host.GetDesigner((System.ComponentModel.IComponent)selectService.PrimarySelection);
					if (designer != null)
					{
						var designerVerbs = designer.Component is PageDescriptor
							? ((PageDescriptor)designer.Component).Verbs
							: designer.Verbs;
						if (designer.Verbs != null)
						{
							verbs = designerVerbs.Cast<DesignerVerb>().Distinct();
						}
					}
				}
				return new DesignerVerbCollection(verbs.ToArray());
			}
		}

		/// <summary>
		/// Menu for the component tray background: paste, the two icon layout commands, then
		/// Properties.
		/// </summary>
		private void CreateComponentTrayMenu(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste,
									 StandardCommands.Paste),
							   contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLineUpIcons,
									 StandardCommands.LineupIcons),
							   contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuShowLargeIcons,
									 StandardCommands.ShowLargeIcons),
							   contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Menu for a tray component: its designer verbs, the clipboard commands, then Properties.
		/// </summary>
		private void CreateTraySelectionMenu(ToolStripItemCollection contextMenu)
		{
			AppendVerbs(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Script editor menu for DDR reports. Its items use CreateScriptEditorMenuItem, so their
		/// enabled state comes from the command target and not from registered commands.
		/// </summary>
		private void CreateDdrSelectedScriptEditorMenu(ToolStripItemCollection contextMenu)
		{
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuCut, StandardCommands.Cut)));
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuCopy, StandardCommands.Copy)));
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuPaste, StandardCommands.Paste)));
			contextMenu.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuDelete, StandardCommands.Delete)));
		}

		/// <summary>
		/// Works like CreateMenuItem for tag, click handler, shortcut and icon, but takes its
		/// enabled flag from ICommandTarget.QueryStatus. The item is disabled when no command
		/// target exists, and its visibility and checked state are left unchanged.
		/// </summary>
		private ToolStripMenuItem CreateScriptEditorMenuItem(DesignerVerb verb)
		{
			var menuItem = new ToolStripMenuItem(verb.Text)
			{
				Tag = verb,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			menuItem.Click += MenuItemClicked;

			// The same lazy fill as in CreateMenuItem. Whichever of the two methods runs first
			// fills the shared tables.
			if (_menuItemsImages.Count == 0)
			{
				InitializeImageMap();
			}
			if (_menuItemShortcuts.Count == 0)
			{
				InitializeShortcutMap();
			}

			if (_menuItemShortcuts.TryGetValue(verb.CommandID, out var shortcut))
			{
				menuItem.ShortcutKeys = shortcut;
			}

			if (_menuItemsImages.TryGetValue(verb.CommandID, out var icon))
			{
				menuItem.Image = icon.GetNearestImage(ImageSize);
			}

			// override menu item state with items status from query
			var commandTarget = (ICommandTarget)_host.GetService(typeof(ICommandTarget));
			menuItem.Enabled = commandTarget != null && commandTarget.QueryStatus(verb.CommandID).IsEnabled;
			return menuItem;
		}

		/// <summary>
		/// Clipboard-only menu. CreateVerb handlers do nothing, so these items act only when
		/// commands with the standard IDs are registered through AddCommand.
		/// </summary>
		private void CreateSelectedScriptEditorMenu(ToolStripItemCollection contextMenu)
		{
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
		}

		/// <summary>
		/// Rich text menu: insert field first, then the clipboard commands.
		/// </summary>
		private void CreateSelectedRtfMenu(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertField,
										  ARMenuCommands.InsertField),
							   contextMenu);
			AppendSeparator(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
		}

		/// <summary>
		/// Menu for a selected section: mouse modes, the insert submenu, reorder groups, section
		/// verbs, paste, delete and Properties. Cut and copy are not offered here.
		/// </summary>
		private void CreateSelectedSelectionMenu(ToolStripItemCollection contextMenu)
		{
			AppendMouseModeMenu(contextMenu);
			AppendSeparator(contextMenu);
			AppendInsertCommandMenuItems(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuReorderGroups,
										  ARMenuCommands.ReorderGroups),
							   contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbs(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste,
										  StandardCommands.Paste),
							   contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuDelete,
										  StandardCommands.Delete),
							   contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Data explorer menu. Every entry is a CreateVerb item, so its visibility, enabled state
		/// and action all depend on a command registered under the same ID. An entry with no
		/// registered command is shown and enabled, but a click does nothing.
		/// </summary>
		private void CreateDataExplorerMenu(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSource, DdrCommands.DataExplorerAddDataSource) , contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSet, DdrCommands.DataExplorerAddDataSet) , contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddParameter, DdrCommands.DataExplorerAddParameter) , contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddSlicer, DdrCommands.DataExplorerAddSlicer) , contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddEmbeddedImage, DdrCommands.DataExplorerAddEmbeddedImage) , contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddEmbeddedStyleSheet, DdrCommands.DataExplorerAddEmbeddedStyleSheet) , contextMenu);
			AppendVerbMenuItem(CreateVerb(ExplorerResources.DataExplorerAddDataDisplayControl, DdrCommands.DataExplorerAddDataDisplayControl), contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuEdit, DdrCommands.DataExplorerEdit), contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuRemove, DdrCommands.DataExplorerRemove), contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuShareDataSource, DdrCommands.DataExplorerShareDataSource) , contextMenu);
			AppendVerbMenuItem(CreateVerb(ExplorerResources.DataExplorerEditSharedDataSource, DdrCommands.DataExplorerEditSharedDataSource) , contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSet, DdrCommands.DataExplorerAddSharedDataSet) , contextMenu);
		}

		/// <summary>
		/// The same three mouse modes as AppendDdrMouseModeMenu, but with the ARMenuCommands IDs
		/// and no-op verbs. Clicks therefore run only registered commands, while the checked state
		/// still comes from the report designer.
		/// </summary>
		private void AppendMouseModeMenu(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.SelectionMouseMode, ARMenuCommands.MouseModeSelect), contextMenu, true, DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateVerb(CommonResources.PanMouseMode, ARMenuCommands.MouseModePan), contextMenu, true, DesignerAction.MouseModePan);
			AppendVerbMenuItem(CreateVerb(CommonResources.MarqueeZoomMouseMode, ARMenuCommands.MouseModeMarqueeZoom), contextMenu, true, DesignerAction.MouseModeMarqueeZoom);
		}

		/// <summary>
		/// Menu for a selected report control. Separators come after the mouse modes and insert
		/// entries, and around the verbs and clipboard block. Z-order and format border follow,
		/// with Properties last.
		/// </summary>
		private void CreateSelectedObjectMenu(ToolStripItemCollection contextMenu)
		{
			AppendMouseModeMenu(contextMenu);
			AppendSeparator(contextMenu);
			AppendInsertCommandMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbs(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendZOrderMenuItems(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuFormatBorder,
									ARMenuCommands.FormatBorder),
							   contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Menu used for the standard selection menu ID: z-order, align to grid, lock controls,
		/// clipboard, then Properties.
		/// </summary>
		private void CreateSelectionMenu(ToolStripItemCollection contextMenu)
		{
			AppendZOrderMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuAlignToGrid,
									StandardCommands.AlignToGrid),
						contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLockControls,
									  StandardCommands.LockControls),
							   contextMenu);
			AppendSeparator(contextMenu);
			AppendCutCopyPasteDeleteMenuItems(contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// Menu for a container: the same sequence as the selection menu, but with paste alone in
		/// place of the full clipboard group.
		/// </summary>
		private void CreateContainerMenuItems(ToolStripItemCollection contextMenu)
		{
			AppendZOrderMenuItems(contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuAlignToGrid,
									StandardCommands.AlignToGrid),
						contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLockControls,
									  StandardCommands.LockControls),
							   contextMenu);
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste,
										  StandardCommands.Paste),
							   contextMenu);
			AppendPropertiesMenuItem(contextMenu);
		}

		/// <summary>
		/// The handler is empty, so an item built from this verb acts only through a command
		/// registered for its ID, which MenuItemClicked tries first.
		/// </summary>
		private static DesignerVerb CreateVerb(string text, CommandID commandId)
		{
			return new DesignerVerb(text, (a, b) => { }, commandId);
		}

		private DesignerVerb CreateDdrVerb(string text, CommandID commandId)
		{
			return new DesignerVerb(text, InvokeDdrCommand, commandId);
		}

		/// <summary>
		/// MenuCommand.Invoke passes the verb itself as sender, which gives this handler the
		/// command ID to execute. Nothing happens when the sender is not a MenuCommand or no
		/// command target is available.
		/// </summary>
		private void InvokeDdrCommand(object sender, EventArgs args)
		{
			if (!(sender is MenuCommand menuCommand))
			{
				return;
			}

			var commandTarget = (ICommandTarget)_host.GetService(typeof(ICommandTarget));
			if (commandTarget == null)
			{
				return;
			}

			// The return value from the command target is not used. Only failures are reported,
			// using the status's error message.
			var status = commandTarget.Execute(menuCommand.CommandID, null, out var commandTargetReturn);
			if (status.HasExecutionErrors)
			{
				ShowError(status.ErrorMessage);
			}
		}

		/// <summary>
		/// Shows the message through IUIService when present. Otherwise a message box with the
		/// standard error caption is used.
		/// </summary>
		private void ShowError(string errorMessage)
		{
			var ui = _host.GetService(typeof(IUIService)) as IUIService;
			if (ui != null)
			{
				ui.ShowError(errorMessage);
			}
			else
			{
				MessageBox.Show(errorMessage, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private ToolStripMenuItem CreateMenuItem(DesignerVerb verb)
		{
			// The action value here is never read, because the checked state is queried only when
			// showCheckedState is true.
			return CreateMenuItem(verb, false, (DesignerAction)(-1));
		}

		private ToolStripMenuItem CreateMenuItem(DesignerVerb verb, bool showCheckedState, DesignerAction action)
		{
			//Create the menu item control.
			var item = new ToolStripMenuItem(verb.Text)
			{
				Tag = verb,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};

			//Wire up the new menu item event handler.
			item.Click += MenuItemClicked;

			// Fills both lookup tables on first use. Each one's count is its only initialisation
			// flag, and Dispose resets the image table to empty.
			if (_menuItemsImages.Count == 0)
			{
				InitializeImageMap();
			}
			if (_menuItemShortcuts.Count == 0)
			{
				InitializeShortcutMap();
			}

			if (_menuItemShortcuts.TryGetValue(verb.CommandID, out var shortcut))
			{
				item.ShortcutKeys = shortcut;
			}

			if (_menuItemsImages.TryGetValue(verb.CommandID, out var icon))
			{
				item.Image = icon.GetNearestImage(ImageSize);
			}

			// override menu item state with items status from query
			var menuCommand = FindCommand(verb.CommandID);
			// With no registered command, the item stays enabled and visible. With one, the item
			// copies that command's current Enabled and Visible flags.
			item.Enabled = menuCommand == null || menuCommand.Enabled;
			item.Visible = menuCommand == null || menuCommand.Visible;
			if (showCheckedState)
			{
				var designer = _host.GetService(typeof(IReportDesignerImpl)) as IReportDesignerImpl;
				// The item is checked only when a report designer is available and reports the
				// given action as checked.
				item.Checked = designer != null && designer.QueryActionChecked(action);
			}
			return item;
		}

		/// <summary>
		/// Adds the selection's designer verbs, followed by a separator when at least one was
		/// added. Nothing is added when more than one component is selected or when there are no
		/// verbs.
		/// </summary>
		private void AppendVerbs(ToolStripItemCollection contextMenu)
		{
			if (IsMultipleSelection())
			{
				return;
			}
			var verbs = Verbs; //Get the designer verbs
			if (verbs.Count == 0)
			{
				return;
			}

			var appendSeparator = false;
			foreach (DesignerVerb dv in verbs)
			{
				//Skip the smart dialog properties verb.
				if (dv.CommandID != ARMenuCommands.SmartDialogProperties)
				{
					appendSeparator = true;
					AppendVerbMenuItem(dv, contextMenu);
				}
			}
			if (appendSeparator)
			{
				AppendSeparator(contextMenu);
			}
		}

		/// <summary>
		/// Never adds two separators in a row. An empty collection does get one, because its last
		/// item is null.
		/// </summary>
		private static void AppendSeparator(ToolStripItemCollection contextMenu)
		{
			if (contextMenu.Cast<ToolStripItem>().LastOrDefault() is ToolStripSeparator)
			{
				return;
			}
			contextMenu.Add(new ToolStripSeparator());
		}

		/// <summary>
		/// Returns the created item so callers, such as the insert menu, can add children to its
		/// DropDownItems.
		/// </summary>
		private ToolStripMenuItem AppendVerbMenuItem(DesignerVerb verb, ToolStripItemCollection contextMenu)
		{
			return AppendVerbMenuItem(verb, contextMenu, false, (DesignerAction)(-1));
		}

		private ToolStripMenuItem AppendVerbMenuItem(DesignerVerb verb, ToolStripItemCollection contextMenu, bool showCheckedState, DesignerAction action)
		{
			var item = showCheckedState ? CreateMenuItem(verb, showCheckedState: true, action: action) : CreateMenuItem(verb);
			contextMenu.Add(item);
			return item;
		}

		private void AppendCutCopyPasteDeleteMenuItems(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuCut,
										  StandardCommands.Cut),
							   contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuCopy,
										  StandardCommands.Copy),
							   contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste,
										  StandardCommands.Paste),
							   contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuDelete,
										  StandardCommands.Delete),
							   contextMenu);
		}

		/// <summary>
		/// Builds an insert entry whose submenu holds the report, page and group header/footer
		/// entries. All of them are no-op verbs that rely on registered commands.
		/// </summary>
		private void AppendInsertCommandMenuItems(ToolStripItemCollection contextMenu)
		{
			var insertHeaderFooterItem = AppendVerbMenuItem(CreateVerb(CommonResources.menuInsert,
																	   ARMenuCommands.InsertSection),
															contextMenu);
			var dropDownItems = insertHeaderFooterItem.DropDownItems;
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertReportHeaderFooter,
										  ARMenuCommands.InsertReportHF),
							   dropDownItems);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertPageHeaderFooter,
										  ARMenuCommands.InsertPageHF),
							   dropDownItems);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertGroupHeaderFooter,
										  ARMenuCommands.InsertGroupHF),
							   dropDownItems);
		}

		private void AppendZOrderMenuItems(ToolStripItemCollection contextMenu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuBringtoFront,
										  StandardCommands.BringToFront),
							   contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuSendToBack,
										  StandardCommands.SendToBack),
							   contextMenu);
		}

		/// <summary>
		/// The separator comes first, so Properties always ends up in its own group at the bottom
		/// of the menu.
		/// </summary>
		private void AppendPropertiesMenuItem(ToolStripItemCollection contextMenu)
		{
			AppendSeparator(contextMenu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuProperties,
										  StandardCommands.Properties),
							   contextMenu);
		}

		/// <summary>
		/// Counts the components the selection service returns. Only more than one counts as
		/// multiple, so a single selection or none still gets its verbs.
		/// </summary>
		private bool IsMultipleSelection()
		{
			var selectionService = (ISelectionService)_host.GetService(typeof(ISelectionService));
			return selectionService.GetSelectedComponents().Count > 1;
		}

		/// <summary>
		/// Gets the number of commands.
		/// </summary>
		public int CommandsCount => _commands.Count;

		/// <summary>
		/// Disposes every icon held in the image table and empties it. If a menu item is created
		/// afterwards, the empty table makes CreateMenuItem fill it again.
		/// </summary>
		public void Dispose()
		{
			_menuItemsImages.Values.ForEach(i => i.Dispose());
			_menuItemsImages.Clear();
		}
	}
}

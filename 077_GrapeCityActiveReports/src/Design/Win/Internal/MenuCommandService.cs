/*
 * Implements the designer's menu command service: it keeps a registry of menu commands keyed by
 * CommandID and builds and shows WinForms context menus for the section-report and page-report
 * designers. ShowContextMenu builds a fresh ContextMenuStrip on each call. Menu IDs listed in
 * _menus are filled by the hard-coded builder methods below, and any other ID is filled from
 * command-bar definitions parsed from an embedded resource and queried through ICommandHandler.
 * Each menu item carries its DesignerVerb in Tag, and MenuItemClicked runs the command registered
 * under the verb's CommandID first, falling back to the verb's own handler. Images, shortcuts and
 * menu builders are filled lazily on first use, and Dispose releases the cached images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.Resources;
using Microsoft.VisualStudio.Shell;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using Image = System.Drawing.Image;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Holds per-host state, so each designer host gets its own instance with its own command
	/// registry and lazily built maps.
	/// </summary>
	internal class MenuCommandService : IMenuCommandService, IDisposable
	{
		/// <summary>
		/// Commands registered through AddCommand; for a given CommandID the first registration is
		/// kept and later ones are ignored.
		/// </summary>
		private readonly IDictionary<CommandID, MenuCommand> _commands = new Dictionary<CommandID, MenuCommand>();
		/// <summary>
		/// Filled on first menu-item creation and disposed in Dispose, so it refills if items are
		/// created again after disposal.
		/// </summary>
		private readonly IDictionary<CommandID, Image> _menuItemsImages = new Dictionary<CommandID, Image>();
		private readonly IDictionary<CommandID, Keys> _menuItemShortcuts = new Dictionary<CommandID, Keys>();
		/// <summary>
		/// Maps context-menu IDs to builder methods that fill the item collection; IDs not found
		/// here go to the command-bar path in BuildDdrContextMenu.
		/// </summary>
		private readonly IDictionary<CommandID, Action<ToolStripItemCollection>> _menus = new Dictionary<CommandID, Action<ToolStripItemCollection>>();
		private readonly IDesignerHost _host;
		/// <summary>
		/// Cached after the first successful service lookup; while the lookup returns null, it is
		/// repeated on every ShowContextMenu.
		/// </summary>
		private IContextMenuDialogHost _uiServiceEx;
		/// <summary>
		/// Created lazily through the CommandBarManager property so the embedded command-bar text
		/// is parsed at most once per instance.
		/// </summary>
		private IContextMenuProvider _commandBarManager;

		static MenuCommandService()
		{
			// Runs once before the first instance is created, so every CommonResources lookup in
			// this class sees the injected resources.
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		public MenuCommandService(IDesignerHost host)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));

			_host = host;
		}

		/// <summary>
		/// Called only when _menus is empty. Dictionary.Add would throw on a repeated key, so the
		/// Count guard in ShowContextMenu keeps this from running twice.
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
			_menus.Add(ComponentCommand.DataExplorerMenuCommand, CreateDataExplorerMenu);
			_menus.Add(ComponentCommand.SelectedScriptEditorMenu, CreateDdrSelectedScriptEditorMenu);
		}

		/// <summary>
		/// Several data-explorer commands share the same add image. A CommandID that is not listed
		/// here gets no image from CreateMenuItem, although the command-bar path may still set one.
		/// </summary>
		private void InitializeImageMap()
		{
			_menuItemsImages.Add(StandardCommands.AlignBottom, Images.CmdAlignBottom);
			_menuItemsImages.Add(StandardCommands.Copy, Images.CmdCopy);
			_menuItemsImages.Add(StandardCommands.Paste, Images.CmdPaste);
			_menuItemsImages.Add(StandardCommands.Delete, Images.CmdDelete);
			_menuItemsImages.Add(StandardCommands.Cut, Images.CmdCut);
			_menuItemsImages.Add(StandardCommands.BringToFront, Images.CmdBringToFront);
			_menuItemsImages.Add(StandardCommands.SendToBack, Images.CmdSendToBack);
			_menuItemsImages.Add(StandardCommands.AlignToGrid, Images.CmdAlignToGrid);
			_menuItemsImages.Add(StandardCommands.SizeToGrid, Images.CmdSizeToGrid);
			_menuItemsImages.Add(StandardCommands.Properties, Images.CmdProperties);
			_menuItemsImages.Add(ARMenuCommands.FormatBorder, CommonResources.BorderPreset5);
			_menuItemsImages.Add(ARMenuCommands.ReorderGroups, CommonResources.ReorderGroups.ToBitmap());
			_menuItemsImages.Add(ARMenuCommands.InsertField, Images.CmdField);
			_menuItemsImages.Add(ARMenuCommands.MouseModeSelect, Images.CmdMouseModeSelect);
			_menuItemsImages.Add(ARMenuCommands.MouseModePan, Images.CmdMouseModePan);
			_menuItemsImages.Add(ComponentCommand.MouseModeSelect, Images.CmdMouseModeSelect);
			_menuItemsImages.Add(ComponentCommand.MouseModePan, Images.CmdMouseModePan);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddDataSource, Images.bAdd_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddDataSet, Images.bAdd_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerEdit, Images.bEdit_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerRemove, Images.RemoveItem);
			_menuItemsImages.Add(ComponentCommand.DataExplorerShareDataSource, Images.bShareDS_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerEditSharedDataSource, Images.bEditSharedDS_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddEmbeddedImage, Images.bAdd_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddParameter, Images.bAdd_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddSlicer, Images.bAdd_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddEmbeddedStyleSheet, Images.bAdd_Image);
			_menuItemsImages.Add(ComponentCommand.DataExplorerAddDataDisplayControl, Images.AddDataRegionImage);
		}

		/// <summary>
		/// Only these four commands show shortcut text. Setting ShortcutKeys on a context-menu item
		/// only displays and binds the key while that menu exists.
		/// </summary>
		private void InitializeShortcutMap()
		{
			_menuItemShortcuts.Add(StandardCommands.Copy, Keys.Control | Keys.C);
			_menuItemShortcuts.Add(StandardCommands.Paste, Keys.Control | Keys.V);
			_menuItemShortcuts.Add(StandardCommands.Cut, Keys.Control | Keys.X);
			_menuItemShortcuts.Add(StandardCommands.Delete, Keys.Delete);
		}

		/// <summary>
		/// Shared click handler for every item built here. Any exception is caught and reported, so
		/// a failing command does not escape the menu's event loop.
		/// </summary>
		private void MenuItemClicked(object sender, EventArgs e)
		{
			try
			{
				// Tag always holds the DesignerVerb set by CreateMenuItem or
				// CreateScriptEditorMenuItem; the cast throws for any other sender, and the catch
				// below then reports it.
				var dv = (DesignerVerb)((ToolStripItem)sender).Tag;
				// A command registered with AddCommand under the same CommandID takes priority.
				// For example, a Copy verb from CreateVerb has an empty handler, so Copy does
				// something only if a command for StandardCommands.Copy was registered.
				if (!GlobalInvoke(dv.CommandID))
				{
					dv.Invoke();
				}
			}
			catch (Exception ex)
			{
				// Unlike ShowError, this wraps the message in the COMPONENTDESIGNERCRASH format
				// and falls back to a message box when no IUIService is available.
				var uiService = _host.GetService(typeof(IUIService)) as IUIService;
				if (uiService != null)
				{
					uiService.ShowError(
						string.Format(CommonResources.COMPONENTDESIGNERCRASH, ex.Message));
				}
				else
				{
					MessageBox.Show(ex.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#region IMenuCommandService implementation

		/// <summary>
		/// Adding a second command with an existing CommandID is a silent no-op rather than a
		/// replacement, so the first registration wins.
		/// </summary>
		public void AddCommand(MenuCommand command)
		{
			if (FindCommand(command.CommandID) == null)
				_commands.Add(command.CommandID, command);
		}

		public void AddVerb(DesignerVerb verb)
		{
		}

		public void RemoveVerb(DesignerVerb verb)
		{
			// noting to do
		}

		/// <summary>
		/// Removes by ID, so it drops whatever command holds that ID even if it is a different
		/// instance from the one passed in.
		/// </summary>
		public void RemoveCommand(MenuCommand command)
		{
			_commands.Remove(command.CommandID);
		}

		/// <summary>
		/// Returns null when nothing is registered under the ID, which CreateMenuItem reads as
		/// enabled and visible.
		/// </summary>
		public MenuCommand FindCommand(CommandID commandID)
		{
			_commands.TryGetValue(commandID, out var cmd);
			return cmd;
		}

		/// <summary>
		/// Returns false without doing anything when no command is registered, letting
		/// MenuItemClicked fall back to the verb's own handler.
		/// </summary>
		public bool GlobalInvoke(CommandID commandID)
		{
			var cmd = FindCommand(commandID);
			if (cmd != null)
			{
				cmd.Invoke();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a new menu on every call. The x and y values are passed unchanged to the dialog
		/// host as the display point.
		/// </summary>
		public void ShowContextMenu(CommandID menuID, int x, int y)
		{
			var contextMenu = new ContextMenuStrip
			{
				Renderer = Viewer.Win.Theming.ColorableToolStrip.Instance
			};

			// Scales the default image size to the current DPI so item icons are not drawn at the
			// small default size on high-DPI screens.
			contextMenu.ImageScalingSize = DpiScaler.ScaleToCurrentDpi(contextMenu.ImageScalingSize);

			var items = contextMenu.Items;
			if (_menus.Count == 0)
				InitializeMenus();

			if (_menus.TryGetValue(menuID, out var action))
			{
				action(items);
			}
			else
			{
				BuildDdrContextMenu(menuID, items);
			}

			// If no IContextMenuDialogHost is available, the menu is still built but never shown.
			if (_uiServiceEx == null)
			{
				_uiServiceEx = _host.GetService(typeof(IContextMenuDialogHost)) as IContextMenuDialogHost;
			}

			if (_uiServiceEx != null)
			{
				_uiServiceEx.ShowContextMenu(contextMenu, new Point(x, y));
			}
		}

		#endregion

		private IContextMenuProvider CommandBarManager => _commandBarManager ?? (_commandBarManager = CreateCommandBarManager());

		/// <summary>
		/// PkgCmd is held as bytes. StreamReader decodes it as text, with a byte-order mark
		/// deciding the encoding, and CommandBarBuilder turns that text into context-menu
		/// definitions that GetContextMenu looks up by CommandID.
		/// </summary>
		private IContextMenuProvider CreateCommandBarManager()
			{
				var stream = new MemoryStream(CommonResources.PkgCmd);
				return CommandBarBuilder.CreateUI(new StreamReader(stream).ReadToEnd(),
					new Design.DdrDesigner.Services.UI.ImageResolver(),
					new CommandBarBuilderHandler(),
					new Design.DdrDesigner.Services.UI.StringResolver());
			}

		/// <summary>
		/// Returns without adding anything when the command-bar definitions have no menu for this
		/// ID or no ICommandHandler is available; in that case the strip stays empty.
		/// </summary>
		private void BuildDdrContextMenu(CommandID menuID, ToolStripItemCollection cmds)
		{
			var menu = CommandBarManager.GetContextMenu(menuID);
			if (menu == null) return;
			var commandService = (ICommandHandler)_host.GetService(typeof(ICommandHandler));
			if (commandService == null) return;
			FillDdrMenu(commandService, menu, cmds, WithMouseModeMenu(menuID.ID), IsInternalMenu(menuID.ID));
		}

		/// <summary>
		/// Menus in this list are passed as skipReportCommands, which keeps the create-report-part
		/// item out of them. A new list is built on every call.
		/// </summary>
		private bool IsInternalMenu(int ctxMenuID)
		{
			return new List<int>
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
				UIContexts.DvChartPointerAdornerContextMenu
			}.Contains(ctxMenuID);
		}

		/// <summary>
		/// Three context menus leave out the select/pan mouse-mode items; every other command-bar
		/// menu starts with them.
		/// </summary>
		private bool WithMouseModeMenu(int ctxMenuID)
		{
			if (ctxMenuID == UIContexts.FixedPageTabContextMenu)
				return false;
			if (ctxMenuID == UIContexts.MapLayersAdornerContextMenu)
				return false;
			if (ctxMenuID == UIContexts.ReportSectionContextMenu)
				return false;
			return true;
		}

		/// <summary>
		/// Uses the ComponentCommand mouse-mode IDs with InvokeDdrCommand, while
		/// AppendMouseModeMenu uses the ARMenuCommands IDs with empty-handler verbs. In both, the
		/// checked state comes from IReportDesignerView.QueryActionChecked.
		/// </summary>
		private void AppendDdrMouseModeMenu(ToolStripItemCollection menu)
		{
			AppendVerbMenuItem(CreateDdrVerb(CommonResources.SelectionMouseMode, ComponentCommand.MouseModeSelect), menu,
				true, DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateDdrVerb(CommonResources.PanMouseMode, ComponentCommand.MouseModePan), menu,
				true, DesignerAction.MouseModePan);
		}

		/// <summary>
		/// Returns how many visible items were added so FillDdrMenu knows whether to add a
		/// separator after them. An item added with Visible false is not counted.
		/// </summary>
		private int AppendDdrAdditionalItems(ICommandHandler commandService, ToolStripItemCollection menu, bool skipReportCommands)
		{
			var addedCtxMenuAdditionalItems = 0;
			var selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selectionService != null)
			{
				if(!skipReportCommands)
				{
					//Handle selected multiple items
					var selectedComps = new IComponent[selectionService.SelectionCount];
					selectionService.GetSelectedComponents().CopyTo(selectedComps, 0);
					// Offered when at least one selected component is a page-report item, even in
					// a mixed selection.
					if (selectedComps.Any(m => m is GrapeCity.ActiveReports.PageReportModel.ReportItem))
					{
						var createReportPartVerb = CreateDdrVerb(CommonResources.MenuCreateReportPart, ComponentCommand.CreateReportPart);
						var createReportPartCmd = CreateMenuItem(createReportPartVerb);
						createReportPartCmd.Image = CommonResources.ReportParts;
						menu.Add(createReportPartCmd);
						var cmdStatus = commandService.QueryStatus(createReportPartVerb.CommandID);
						createReportPartCmd.Enabled = cmdStatus.IsEnabled;
						createReportPartCmd.Visible = cmdStatus.IsVisible;
						if (createReportPartCmd.Visible) addedCtxMenuAdditionalItems++;
					}
				}
			}

			// skipReportCommands does not guard this part, so the master-report submenu can also
			// be added by nested calls of FillDdrMenu.
			if (selectionService?.PrimarySelection is GrapeCity.ActiveReports.PageReportModel.Report ||
			    selectionService?.PrimarySelection is PageReport)
			{
				if (IsSetMasterCommandStatusVisible())
				{
					// This parent item has no Tag or click handler; it only opens the drop-down
					// holding the from-file command.
					var setMasterReportMenus = new ToolStripMenuItem(CommonResources.ReportMenuSetMasterReport)
					{
						Image = Images.CmdSetMasterReport.Clone() as Image,
						Enabled = true
					};

					menu.Add(setMasterReportMenus);
					addedCtxMenuAdditionalItems++;

					var setMasterReportMenu = CreateDdrVerb(CommonResources.ReportMenuSetMasterReportFromFile,
						ComponentCommand.SetMasterReport);
					var setMasterReportCmd = CreateMenuItem(setMasterReportMenu);
					setMasterReportCmd.Image = Images.CmdSetMasterReport.Clone() as Image;
					setMasterReportCmd.Enabled = true;
					setMasterReportMenus.DropDownItems.Add(setMasterReportCmd);
				}
			}

			return addedCtxMenuAdditionalItems;
		}

		/// <summary>
		/// True only when the root is a PageReport that is not in dashboard mode, a master content
		/// service is available, the report is not an FPL report, and it is not itself a master.
		/// </summary>
		private bool IsSetMasterCommandStatusVisible()
		{
			var report = _host.RootComponent as PageReport;
			if (report == null)
				return false;

			var definition = DesignerHelpers.GetReportDefinitionDesigner(report);
			if (definition.Mode == DesignMode.Dashboard)
				return false;

			var masterContentService =
				_host.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (masterContentService == null)
				return false;

			return
				//report representing content 
				!DesignerHelpers.IsFplReport(report) &&
				//report is not a master
				!masterContentService.IsMaster;
		}

		/// <summary>
		/// Hides commands only when the designer view shows a PageReport with a command ID; with no
		/// such report, or a separator without an ID, nothing is hidden here.
		/// </summary>
		private bool IsDdrCommandHidden(ICommandBarItem cmd)
		{
			var designerView = _host.GetService(typeof(IReportDesignerView)) as IReportDesignerView;
			var report = designerView?.Report as PageReport;

			if (report == null)
				return false;

			if (cmd.CommandId == null)
				return false;

			switch (cmd.CommandId.ID)
			{
				// These four IDs are hidden only while the report is a dashboard report.
				case 259:
				case 260:
				case 4610:
				case 4611:
					return DesignerHelpers.IsDashboardReport(report);

				// Hidden when LibraryChecker reports that the current report cannot be a library.
				case 546:
					return !LibraryChecker.CanReportBeLibrary(_host);

				default:
					return false;
			}
		}

		/// <summary>
		/// Items are added in a fixed order: mouse-mode items, then the additional report items,
		/// then each command-bar item. Separators go between these groups, and AppendSeparator
		/// never adds two separators in a row.
		/// </summary>
		private void FillDdrMenu(ICommandHandler commandService, IEnumerable<ICommandBarItem> menu, ToolStripItemCollection cmds, bool withMouseMode, bool skipReportCommands)
		{
			if (withMouseMode)
			{
				AppendDdrMouseModeMenu(cmds);
				AppendSeparator(cmds);
			}
			if (AppendDdrAdditionalItems(commandService, cmds, skipReportCommands) > 0)
			{
				AppendSeparator(cmds);
			}
			foreach (var item in menu)
			{
				AppendVerbToContextMenu(item);
			}

			// Local function so it shares cmds and commandService with the enclosing call; nested
			// groups recurse into FillDdrMenu with their own drop-down collection.
			void AppendVerbToContextMenu(ICommandBarItem menuItem)
			{
				if (!IsDdrCommandHidden(menuItem))
				{
					if (menuItem is CommandBarSeparator)
					{
						AppendSeparator(cmds);
					}
					else
					{
						var verb = CreateDdrVerb(menuItem.Text, menuItem.CommandId);
						var cmd = CreateMenuItem(verb);
						var groupMenuDefinition = menuItem as CommandBarMenu;
						if (groupMenuDefinition != null)
						{
							// The submenu is filled before the group's own status is checked, so a
							// group that turns out invisible is dropped along with its filled
							// drop-down.
							FillDdrMenu(commandService, groupMenuDefinition.Items, cmd.DropDownItems, false, true);
						}
						var cmdStatus = commandService.QueryStatus(menuItem.CommandId);
						// A group whose status is unknown to the command handler skips the
						// visibility and enabled checks below and is always added.
						var isUnknownGroup = !cmdStatus.IsGroupKnown && groupMenuDefinition != null;
						// Selected items get no fallback image so the check mark can show. Other
						// items without an image get a transparent 1x1 bitmap so their text lines
						// up with items that have icons.
						cmd.Image = menuItem.Image ?? (cmdStatus.IsSelected ? null : GetDefaultImage());
						if (!isUnknownGroup)
						{
							if (!cmdStatus.IsVisible)
								return;
							cmd.Enabled = cmdStatus.IsEnabled;
						}
						cmd.Checked = cmdStatus.IsSelected;

						// action for display properties window 
						if (menuItem.CommandId.ID == 397)
						{
							// Trimming first and then calling AppendPropertiesMenuItem, which adds
							// a separator, leaves exactly one separator before Properties. The
							// item built for this ID is discarded.
							RemoveLastSeparator(cmds);
							AppendPropertiesMenuItem(cmds);
						}
						else
						{
							cmds.Add(cmd);
						}
					}
				}
			}

			// Runs after both the top-level and the nested fills, so no menu or submenu built here
			// ends with a separator.
			RemoveLastSeparator(cmds);
		}

		/// <summary>
		/// This method creates image with transparency channel, so all items will be aligned
		/// </summary>
		private Image GetDefaultImage()
		{
			// Creates a new bitmap on each call, so no two menu items share the same placeholder
			// instance.
			var bmp = new Bitmap(1, 1);
			bmp.MakeTransparent();
			return bmp;
		}

		/// <summary>
		/// Only one trailing separator is removed, which is enough because AppendSeparator never
		/// adds two in a row.
		/// </summary>
		private static void RemoveLastSeparator(ToolStripItemCollection items)
		{
			if (items.Cast<ToolStripItem>().LastOrDefault() is ToolStripSeparator)
				items.RemoveAt(items.Count - 1);
		}

		/// <summary>
		/// A primary selection that provides its own verbs replaces the designer's verbs entirely.
		/// Otherwise the designer's verbs are used, taken from the component for a PageDescriptor,
		/// with repeated entries dropped by Distinct.
		/// </summary>
		public DesignerVerbCollection Verbs
		{
			get
			{
				var selSvc = (ISelectionService)_host.GetService(typeof(ISelectionService));
				var verbs = Enumerable.Empty<DesignerVerb>();
				if (selSvc.PrimarySelection is IDesignerVerbsProvider verbsProvider)
					return verbsProvider.Verbs;
				if (selSvc != null && selSvc.PrimarySelection != null)
				{
					var designer = _host.GetDesigner((IComponent)selSvc.PrimarySelection);
					if (designer != null)
					{
						var designerVerbs = (designer.Component is PageDescriptor)
							? ((PageDescriptor)designer.Component).Verbs
							: designer.Verbs;
						if (designer.Verbs != null)
							verbs = designerVerbs.Cast<DesignerVerb>().Distinct();
					}
				}

				// Wraps the result in a new collection on each read, so changes to it do not reach
				// the designer.
				return new DesignerVerbCollection(verbs.ToArray());
			}

		}

		private void CreateComponentTrayMenu(ToolStripItemCollection items)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), items);
			AppendSeparator(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLineUpIcons, StandardCommands.LineupIcons), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuShowLargeIcons, StandardCommands.ShowLargeIcons), items);
			AppendPropertiesMenuItem(items);
		}

		/// <summary>
		/// The tray selection menu lists the selected component's verbs first, then clipboard
		/// commands, then Properties.
		/// </summary>
		private void CreateTraySelectionMenu(ToolStripItemCollection items)
		{
			AppendVerbs(items);
			AppendCutCopyPasteDeleteMenuItems(items);
			AppendPropertiesMenuItem(items);
		}

		/// <summary>
		/// Unlike the section-report script menu, these items use InvokeDdrCommand and take their
		/// enabled state from ICommandHandler rather than from registered commands.
		/// </summary>
		private void CreateDdrSelectedScriptEditorMenu(ToolStripItemCollection items)
		{
			items.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuCut, StandardCommands.Cut)));
			items.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuCopy, StandardCommands.Copy)));
			items.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuPaste, StandardCommands.Paste)));
			items.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuDelete, StandardCommands.Delete)));
		}

		/// <summary>
		/// Mirrors CreateMenuItem for images and shortcuts but never sets Visible. Enabled is false
		/// when no ICommandHandler is available.
		/// </summary>
		private ToolStripMenuItem CreateScriptEditorMenuItem(DesignerVerb dv)
		{
			var menuItem = new ToolStripMenuItem(dv.Text)
			{
				Tag = dv
			};
			menuItem.Click += MenuItemClicked;

			// Same lazy fill as in CreateMenuItem; whichever of the two runs first fills the
			// shared maps.
			if (_menuItemsImages.Count == 0)
				InitializeImageMap();
			if (_menuItemShortcuts.Count == 0)
				InitializeShortcutMap();

			if (_menuItemShortcuts.TryGetValue(dv.CommandID, out Keys cmdShortcut))
				menuItem.ShortcutKeys = cmdShortcut;

			if (_menuItemsImages.TryGetValue(dv.CommandID, out Image cmdImage))
				menuItem.Image = cmdImage;

			var commandService = (ICommandHandler)_host.GetService(typeof(ICommandHandler));
			menuItem.Enabled = commandService?.QueryStatus(dv.CommandID).IsEnabled ?? false;

			return menuItem;
		}

		private void CreateSelectedScriptEditorMenu(ToolStripItemCollection items)
		{
			AppendCutCopyPasteDeleteMenuItems(items);
		}

		private void CreateSelectedRtfMenu(ToolStripItemCollection items)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertField, ARMenuCommands.InsertField), items);
			AppendSeparator(items);
			AppendCutCopyPasteDeleteMenuItems(items);
		}

		/// <summary>
		/// Section menu: mouse modes, the insert submenu and group reordering, then the verbs of
		/// the single selected component, then Paste, Delete and Properties.
		/// </summary>
		private void CreateSelectedSelectionMenu(ToolStripItemCollection items)
		{
			AppendMouseModeMenu(items);
			AppendSeparator(items);

			AppendInsertCommandMenuItems(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuReorderGroups, ARMenuCommands.ReorderGroups), items);
			AppendSeparator(items);
			AppendVerbs(items);

			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuDelete, StandardCommands.Delete), items);
			AppendPropertiesMenuItem(items);
		}

		/// <summary>
		/// Every item uses an empty-handler verb, so each click only works through a command
		/// registered with AddCommand under the matching ComponentCommand ID.
		/// </summary>
		private void CreateDataExplorerMenu(ToolStripItemCollection items)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSource, ComponentCommand.DataExplorerAddDataSource), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSet, ComponentCommand.DataExplorerAddDataSet), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddParameter, ComponentCommand.DataExplorerAddParameter), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddSlicer, ComponentCommand.DataExplorerAddSlicer), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddEmbeddedImage, ComponentCommand.DataExplorerAddEmbeddedImage), items);
			AppendVerbMenuItem(
				CreateVerb(CommonResources.DataExplorerMenuAddEmbeddedStyleSheet,
					ComponentCommand.DataExplorerAddEmbeddedStyleSheet), items);
			AppendVerbMenuItem(
				CreateVerb(CommonResources.DataExplorerAddDataDisplayControl,
					ComponentCommand.DataExplorerAddDataDisplayControl), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuEdit, ComponentCommand.DataExplorerEdit), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuRemove, ComponentCommand.DataExplorerRemove), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuShareDataSource, ComponentCommand.DataExplorerShareDataSource), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerEditSharedDataSource, ComponentCommand.DataExplorerEditSharedDataSource), items);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSet, ComponentCommand.DataExplorerAddSharedDataSet), items);
		}

		/// <summary>
		/// Passes hasCheckedState so the current mouse mode shows as checked.
		/// </summary>
		private void AppendMouseModeMenu(ToolStripItemCollection items)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.SelectionMouseMode, ARMenuCommands.MouseModeSelect), items, true,
				DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateVerb(CommonResources.PanMouseMode, ARMenuCommands.MouseModePan), items, true,
				DesignerAction.MouseModePan);
		}

		/// <summary>
		/// Object menu: mouse modes, insert submenu, component verbs, clipboard commands, z-order,
		/// border formatting, then Properties. AppendSeparator collapses separators that would
		/// otherwise sit next to each other.
		/// </summary>
		private void CreateSelectedObjectMenu(ToolStripItemCollection items)
		{
			AppendMouseModeMenu(items);
			AppendSeparator(items);

			AppendInsertCommandMenuItems(items);
			AppendSeparator(items);
			AppendVerbs(items);

			AppendCutCopyPasteDeleteMenuItems(items);
			AppendSeparator(items);

			AppendZOrderMenuItems(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuFormatBorder, ARMenuCommands.FormatBorder), items);
			AppendPropertiesMenuItem(items);
		}

		private void CreateSelectionMenu(ToolStripItemCollection items)
		{
			AppendZOrderMenuItems(items);
			AppendSeparator(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuAlignToGrid, StandardCommands.AlignToGrid), items);

			AppendSeparator(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLockControls, StandardCommands.LockControls), items);
			AppendSeparator(items);

			AppendCutCopyPasteDeleteMenuItems(items);
			AppendPropertiesMenuItem(items);
		}

		/// <summary>
		/// Same as CreateSelectionMenu except that only Paste is offered from the clipboard group.
		/// </summary>
		private void CreateContainerMenuItems(ToolStripItemCollection items)
		{
			AppendZOrderMenuItems(items);
			AppendSeparator(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuAlignToGrid, StandardCommands.AlignToGrid), items);

			AppendSeparator(items);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLockControls, StandardCommands.LockControls), items);
			AppendSeparator(items);

			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), items);
			AppendPropertiesMenuItem(items);
		}

		#region helper functions

		/// <summary>
		/// The handler does nothing; the real action must come from a command registered under
		/// commandId, which MenuItemClicked runs through GlobalInvoke.
		/// </summary>
		private static DesignerVerb CreateVerb(string text, CommandID commandId)
		{
			return new DesignerVerb(text, (sender, e) => { }, commandId);
		}

		/// <summary>
		/// Used for command-bar and page-report items whose execution goes through ICommandHandler
		/// instead of registered commands.
		/// </summary>
		private DesignerVerb CreateDdrVerb(string text, CommandID commandId)
		{
			return new DesignerVerb(text, InvokeDdrCommand, commandId);
		}

		/// <summary>
		/// MenuCommand.Invoke passes the command itself as sender, which is how the CommandID is
		/// recovered here. Execution results are ignored and only errors are reported.
		/// </summary>
		private void InvokeDdrCommand(object sender, EventArgs e)
		{
			var cmd = sender as MenuCommand;
			if (cmd == null) return;
			var commandService = (ICommandHandler)_host.GetService(typeof(ICommandHandler));
			if (commandService == null) return;
			var status = commandService.Execute(cmd.CommandID, null, out var results);
			if (status.HasExecutionErrors)
			{
				ShowError(status.ErrorMessage);
			}
		}

		/// <summary>
		/// Shows the message as is through IUIService, and uses a message box only when that
		/// service is missing.
		/// </summary>
		private void ShowError(string message)
		{
			var uiService = _host.GetService(typeof(IUIService)) as IUIService;
			if (uiService != null)
			{
				uiService.ShowError(message);
				return;
			}
			MessageBox.Show(message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private ToolStripMenuItem CreateMenuItem(DesignerVerb dv)
		{
			return CreateMenuItem(dv, false, default);
		}

		/// <summary>
		/// Enabled and Visible default to true when no command is registered, so a menu is fully
		/// usable before any AddCommand call; a registered command's own flags decide otherwise.
		/// </summary>
		private ToolStripMenuItem CreateMenuItem(DesignerVerb dv, bool hasCheckedState, DesignerAction action)
		{
			var menuItem = new ToolStripMenuItem(dv.Text)
			{
				Tag = dv
			};
			menuItem.Click += MenuItemClicked;

			if (_menuItemsImages.Count == 0)
				InitializeImageMap();
			if (_menuItemShortcuts.Count == 0)
				InitializeShortcutMap();

			if (_menuItemShortcuts.TryGetValue(dv.CommandID, out Keys cmdShortcut))
				menuItem.ShortcutKeys = cmdShortcut;

			if (_menuItemsImages.TryGetValue(dv.CommandID, out Image cmdImage))
				menuItem.Image = cmdImage;

			var command = FindCommand(dv.CommandID);
			menuItem.Enabled = (command == null || command.Enabled);
			menuItem.Visible = (command == null || command.Visible);

			if (hasCheckedState)
			{
				var designerView = _host.GetService(typeof(IReportDesignerView)) as IReportDesignerView;
				// Stays unchecked when no IReportDesignerView is available.
				menuItem.Checked = designerView != null && designerView.QueryActionChecked(action);
			}

			return menuItem;
		}

		/// <summary>
		/// Adds nothing when several components are selected. Verbs with the SmartDialogProperties
		/// ID are skipped, and a separator follows only if at least one verb was added; for
		/// example, verbs [A, SmartDialogProperties] add A and then one separator.
		/// </summary>
		private void AppendVerbs(ToolStripItemCollection menu)
		{
			if (IsMultipleSelection())
				return;

			var verbs = Verbs;
			if (verbs.Count == 0)
				return;

			var n = 0;
			foreach (DesignerVerb dv in verbs)
			{
				if (dv.CommandID != ARMenuCommands.SmartDialogProperties)
				{
					n++;
					AppendVerbMenuItem(dv, menu);
				}

			}
			if (n > 0)
				AppendSeparator(menu);
		}

		/// <summary>
		/// Prevents doubled separators but still allows a leading one; RemoveLastSeparator handles
		/// only the trailing end.
		/// </summary>
		private static void AppendSeparator(ToolStripItemCollection menu)
		{
			var lastMenu = menu.Cast<ToolStripItem>().LastOrDefault();
			if (lastMenu is ToolStripSeparator)
			{
				return;
			}
			menu.Add(new ToolStripSeparator());
		}

		private ToolStripMenuItem AppendVerbMenuItem(DesignerVerb dv, ToolStripItemCollection menu)
		{
			return AppendVerbMenuItem(dv, menu, false, default);
		}

		private ToolStripMenuItem AppendVerbMenuItem(DesignerVerb dv, ToolStripItemCollection menu, bool hasCheckedState, DesignerAction action)
		{
			var item = hasCheckedState ? CreateMenuItem(dv, true, action) : CreateMenuItem(dv);
			menu.Add(item);
			return item;
		}

		private void AppendCutCopyPasteDeleteMenuItems(ToolStripItemCollection menu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuCut, StandardCommands.Cut), menu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuCopy, StandardCommands.Copy), menu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), menu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuDelete, StandardCommands.Delete), menu);
		}

		/// <summary>
		/// The Insert item is a parent whose drop-down holds the three header/footer insert
		/// commands.
		/// </summary>
		private void AppendInsertCommandMenuItems(ToolStripItemCollection menu)
		{
			var insertMenu = AppendVerbMenuItem(CreateVerb(CommonResources.menuInsert, ARMenuCommands.InsertSection),
				menu);
			AppendVerbMenuItem(
				CreateVerb(CommonResources.menuInsertReportHeaderFooter, ARMenuCommands.InsertReportHF),
				insertMenu.DropDownItems);
			AppendVerbMenuItem(
				CreateVerb(CommonResources.menuInsertPageHeaderFooter, ARMenuCommands.InsertPageHF),
				insertMenu.DropDownItems);
			AppendVerbMenuItem(
				CreateVerb(CommonResources.menuInsertGroupHeaderFooter, ARMenuCommands.InsertGroupHF),
				insertMenu.DropDownItems);
		}

		private void AppendZOrderMenuItems(ToolStripItemCollection menu)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuBringtoFront, StandardCommands.BringToFront),
				menu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuSendToBack, StandardCommands.SendToBack),
				menu);
		}

		/// <summary>
		/// The separator is skipped when the menu already ends in one, so Properties always sits
		/// below exactly one separator.
		/// </summary>
		private void AppendPropertiesMenuItem(ToolStripItemCollection menu)
		{
			AppendSeparator(menu);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuProperties, StandardCommands.Properties), menu);
		}

		/// <summary>
		/// Counts selected components directly rather than checking PrimarySelection, so two
		/// selected items count as multiple even if one is primary.
		/// </summary>
		private bool IsMultipleSelection()
		{
			var selSvc = (ISelectionService)_host.GetService(typeof(ISelectionService));
			var comps = selSvc.GetSelectedComponents();
			return comps.Count > 1;
		}
		#endregion

		public int CommandsCount => _commands.Count;

		/// <summary>
		/// Disposes every cached image and clears the map. Menu items built earlier may still refer
		/// to those images, and the map refills on the next item creation.
		/// </summary>
		public void Dispose()
		{
			CollectionHelper.ForEach(_menuItemsImages.Values, x => x.Dispose());
			_menuItemsImages.Clear();
		}
	}
}

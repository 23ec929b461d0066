/*
 * Implements the designer's menu command service: it stores MenuCommand objects keyed by CommandID
 * and builds context menus when asked for one. ShowContextMenu fills a new ContextMenuStrip from a
 * builder method registered for the menu's CommandID. If no builder is registered, it fills the
 * strip from a command-bar layout parsed from an embedded resource, then passes the strip to the
 * host's IDialogHost to display. Every clickable item carries a DesignerVerb in its Tag. On click,
 * a registered MenuCommand with the same ID runs if there is one; otherwise the verb's own handler
 * runs, and for "Ddr" verbs that handler forwards to the host's ICommandTarget. The menu, image
 * and shortcut maps are filled lazily on first use, and Dispose releases the cached images.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// One instance serves one designer host, which is given to the constructor and queried for
	/// services on each call.
	/// </summary>
	internal class DdrMenuCommandService : IMenuCommandService, IDisposable
	{
		/// <summary>
		/// Runs once, before the type is first used, so EmbeddedResourceManager.InjectTo has been
		/// applied to CommonResources before any instance reads menu texts or images from it.
		/// </summary>
		static DdrMenuCommandService()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		/// <summary>
		/// Source of every service used here (selection, UI, command target, dialog host, designer
		/// host); apart from IDialogHost, each service is looked up again at each use.
		/// </summary>
		readonly IDesignerHost _host;

		#region Fields

		/// <summary>
		/// Commands registered through AddCommand; only the first command for a given CommandID is
		/// kept.
		/// </summary>
		readonly IDictionary<CommandID, MenuCommand> _commands = new Dictionary<CommandID, MenuCommand>();
		/// <summary>
		/// Image per command ID, filled by InitializeImageMap the first time a menu item is
		/// created; the same Image instance is assigned to every item with that ID, and Dispose
		/// releases them.
		/// </summary>
		readonly IDictionary<CommandID, Image> _menuItemsImages = new Dictionary<CommandID, Image>();
		/// <summary>
		/// Shortcut keys shown on items for a few standard commands, filled on first item creation
		/// like the image map.
		/// </summary>
		readonly IDictionary<CommandID, Keys> _menuItemShortcuts = new Dictionary<CommandID, Keys>();
		/// <summary>
		/// Menu CommandID to builder that appends that menu's items to a collection; stays empty
		/// until the first ShowContextMenu call.
		/// </summary>
		readonly IDictionary<CommandID, Action<ToolStripItemCollection>> _menus = new Dictionary<CommandID, Action<ToolStripItemCollection>>();
		/// <summary>
		/// Cached after the first successful lookup in ShowContextMenu; while the host supplies no
		/// IDialogHost it stays null and is looked up again on each call.
		/// </summary>
		IDialogHost _uiServiceEx;

		#endregion

		#region .ctor

		public DdrMenuCommandService(IDesignerHost host)
		{
			// Every other member calls _host.GetService or reads _host properties, so a null host
			// is rejected here rather than failing later.
			if (host == null)
				throw new ArgumentNullException("host");
			_host = host;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Uses Dictionary.Add, so a second call would throw on duplicate keys; ShowContextMenu
		/// calls this only while _menus is empty.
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
			_menus.Add(ReportDesignerCommands.DataExplorerMenuCommand, CreateDataExplorerMenu);
			_menus.Add(ReportDesignerCommands.SelectedScriptEditorMenu, CreateDdrSelectedScriptEditorMenu);
		}

		/// <summary>
		/// Several data explorer IDs share the same add image; ReorderGroups gets a new Bitmap from
		/// ToBitmap, while the other entries take the resource objects as returned.
		/// </summary>
		private void InitializeImageMap()
		{
			_menuItemsImages.Add(StandardCommands.AlignBottom, GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignBottom);
			_menuItemsImages.Add(StandardCommands.Copy, GrapeCity.ActiveReports.Design.Resources.Images.CmdCopy);
			_menuItemsImages.Add(StandardCommands.Paste, GrapeCity.ActiveReports.Design.Resources.Images.CmdPaste);
			_menuItemsImages.Add(StandardCommands.Delete, GrapeCity.ActiveReports.Design.Resources.Images.CmdDelete);
			_menuItemsImages.Add(StandardCommands.Cut, GrapeCity.ActiveReports.Design.Resources.Images.CmdCut);
			_menuItemsImages.Add(StandardCommands.BringToFront, GrapeCity.ActiveReports.Design.Resources.Images.CmdBringToFront);
			_menuItemsImages.Add(StandardCommands.SendToBack, GrapeCity.ActiveReports.Design.Resources.Images.CmdSendToBack);
			_menuItemsImages.Add(StandardCommands.AlignToGrid, GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignToGrid);
			_menuItemsImages.Add(StandardCommands.SizeToGrid, GrapeCity.ActiveReports.Design.Resources.Images.CmdSizeToGrid);
			_menuItemsImages.Add(StandardCommands.Properties, GrapeCity.ActiveReports.Design.Resources.Images.CmdProperties);
			_menuItemsImages.Add(ARMenuCommands.FormatBorder, CommonResources.BorderPreset5);
			_menuItemsImages.Add(ARMenuCommands.ReorderGroups, CommonResources.ReorderGroups.ToBitmap());
			_menuItemsImages.Add(ARMenuCommands.InsertField, GrapeCity.ActiveReports.Design.Resources.Images.CmdField);
			_menuItemsImages.Add(ARMenuCommands.MouseModeSelect, GrapeCity.ActiveReports.Design.Resources.Images.CmdMouseModeSelect);
			_menuItemsImages.Add(ARMenuCommands.MouseModePan, GrapeCity.ActiveReports.Design.Resources.Images.CmdMouseModePan);
			_menuItemsImages.Add(ReportDesignerCommands.MouseModeSelect, GrapeCity.ActiveReports.Design.Resources.Images.CmdMouseModeSelect);
			_menuItemsImages.Add(ReportDesignerCommands.MouseModePan, GrapeCity.ActiveReports.Design.Resources.Images.CmdMouseModePan);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerAddDataSource, GrapeCity.ActiveReports.Design.Resources.Images.bAdd_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerAddDataSet, GrapeCity.ActiveReports.Design.Resources.Images.bAdd_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerEdit, GrapeCity.ActiveReports.Design.Resources.Images.bEdit_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerRemove, GrapeCity.ActiveReports.Design.Resources.Images.RemoveItem);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerShareDataSource, GrapeCity.ActiveReports.Design.Resources.Images.bShareDS_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerEditSharedDataSource, GrapeCity.ActiveReports.Design.Resources.Images.bEditSharedDS_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerAddEmbeddedImage, GrapeCity.ActiveReports.Design.Resources.Images.bAdd_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerAddParameter, GrapeCity.ActiveReports.Design.Resources.Images.bAdd_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerAddSlicer, GrapeCity.ActiveReports.Design.Resources.Images.bAdd_Image);
			_menuItemsImages.Add(ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet, GrapeCity.ActiveReports.Design.Resources.Images.bAdd_Image);
		}

		/// <summary>
		/// Only these four commands show shortcut text; other IDs get none because TryGetValue
		/// finds no entry.
		/// </summary>
		private void InitializeShortcutMap()
		{
			_menuItemShortcuts.Add(StandardCommands.Copy, Keys.Control | Keys.C);
			_menuItemShortcuts.Add(StandardCommands.Paste, Keys.Control | Keys.V);
			_menuItemShortcuts.Add(StandardCommands.Cut, Keys.Control | Keys.X);
			_menuItemShortcuts.Add(StandardCommands.Delete, Keys.Delete);
		}

		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "this.components container is only used while this instance is initialized.")]
		[SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Should be always handle all the exeptions.")]
		private void MenuItemClicked(object sender, EventArgs e)
		{
			try
			{
				// The Tag is set to a DesignerVerb by CreateMenuItem and
				// CreateScriptEditorMenuItem; GlobalInvoke returns true only when a registered
				// MenuCommand with this ID ran, and otherwise the verb's own handler runs, so a
				// registered command always takes precedence. A sender of another type fails the
				// casts and ends in the catch below.
				DesignerVerb item = (DesignerVerb)((ToolStripItem)sender).Tag;
				if (!GlobalInvoke(item.CommandID))
					item.Invoke();
			} catch (Exception ex)
			{
				// do full error reporting here.
				IUIService uiSvc = _host.GetService(typeof(IUIService)) as IUIService;
				// Prefers the host's IUIService with the formatted crash text and falls back to a
				// plain MessageBox showing only the exception message.
				if (uiSvc != null)
					uiSvc.ShowError(string.Format(CommonResources.COMPONENTDESIGNERCRASH, ex.Message));
				else
					MessageBox.Show(ex.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}

		}

		#endregion

		#region Public methods

		/// <summary>
		/// Overriding the AddCommand to do a slight check first...This allows newly added commands
		/// to not stomp old ones.
		/// </summary>
		public void AddCommand(MenuCommand command)
		{
			// Keeps the first command per ID, where a plain Dictionary.Add would throw on a
			// duplicate; to replace a command, call RemoveCommand first.
			if (FindCommand(command.CommandID) == null)
				_commands.Add(command.CommandID, command);
		}

		/// <summary>
		/// Verbs are not stored; the verbs shown in menus come from the Verbs property, which reads
		/// the selected component's designer.
		/// </summary>
		public void AddVerb(DesignerVerb command)
		{
			// do nothing - we never use this...
		}

		public void RemoveVerb(DesignerVerb command)
		{
			// do nothing
		}

		public void RemoveCommand(MenuCommand command)
		{
			// Removing an ID that is not registered leaves the map unchanged.
			_commands.Remove(command.CommandID);
		}

		/// <summary>
		/// Looks up the given command across all of the known menu commands...
		/// </summary>
		public MenuCommand FindCommand(CommandID commandID)
		{
			// Returns null for an unregistered ID, because TryGetValue leaves the out value at its
			// default.
			_commands.TryGetValue(commandID, out var menu);
			return menu;
		}

		/// <summary>
		/// The boolean result tells callers whether a registered command handled the ID;
		/// MenuItemClicked uses false to fall back to the verb's handler.
		/// </summary>
		public bool GlobalInvoke(CommandID commandID)
		{
			MenuCommand menu = FindCommand(commandID);
			if (menu != null)
			{
				menu.Invoke();
				return true;
			}
			return false;
		}

		[SuppressMessage("Usage", "CA2202:Do not dispose objects multiple times", Justification = "The items are disposed when the strip is disposed.")]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "The items are disposed when the strip is disposed.")]
		public void ShowContextMenu(CommandID commandID, int x, int y)
		{
			// Builds a new strip on each call, themed by the shared renderer, with image size
			// scaled to the current DPI so icons match the display scaling.
			ContextMenuStrip menu = new ContextMenuStrip { Renderer = ColorableToolStrip.Instance };
			menu.ImageScalingSize = DpiScaler.ScaleToCurrentDpi(menu.ImageScalingSize);
			ToolStripItemCollection strip = menu.Items;

			// Builders are registered lazily on the first menu request.
			if (_menus.Count == 0)
				InitializeMenus();
			// Registered builders win; any other ID goes to the command-bar layout, and when that
			// layout has no menu for the ID the strip stays empty.
			if (_menus.TryGetValue(commandID, out var menucommand))
				menucommand(strip);
			else
				BuildDdrContextMenu(commandID, strip);
			if (_uiServiceEx == null)
				_uiServiceEx = _host.GetService(typeof(IDialogHost)) as IDialogHost;
			// When the host offers no IDialogHost, nothing is shown; the x and y values are passed
			// on unchanged as a Point.
			if (_uiServiceEx != null)
				_uiServiceEx.ShowContextMenu(menu, new System.Drawing.Point(x, y)); //Note: use the IDialogHost, which lets the host shell do the work to show the menu...
		}

		private CommandBarManager _commandBarManager;

		/// <summary>
		/// The layout is parsed once, on the first menu that needs it, and the same manager serves
		/// all later menus.
		/// </summary>
		private CommandBarManager CommandBarManager => _commandBarManager ?? (_commandBarManager = CreateCommandBarManager());

		private CommandBarManager CreateCommandBarManager()
		{
			// Reads the PkgCmd bytes as text with StreamReader's default encoding detection and
			// hands that text to ToolbarBuilder together with resolvers for images and strings and
			// a command handler.
			return ToolbarBuilder.CreateUI(new StreamReader(new MemoryStream(CommonResources.PkgCmd)).ReadToEnd(), new ImageResolver(), new DdrCommandBarHandler(), new StringResolver());
		}

		private void BuildDdrContextMenu(CommandID commandID, ToolStripItemCollection strip)
		{
			// GetContextMenu returns null when the layout defines no menu for this ID, and the
			// strip is then left empty.
			IList<CommandBarItem> menuCommands = CommandBarManager.GetContextMenu(commandID);
			if (menuCommands == null)
				return;
			// Item status comes from ICommandTarget, so without that service no items are added.
			ICommandTarget svc = (ICommandTarget)_host.GetService(typeof(ICommandTarget));
			if (svc == null)
				return;

			// The ID decides both flags: three menus get no mouse-mode items, and internal menus
			// get no report-part item.
			FillDdrMenu(svc, menuCommands, strip, WithMouseModeMenu(commandID.ID), IsInternalMenu(commandID.ID));
		}

		private bool IsInternalMenu(int id)
		{
			// Membership test against a fixed set of adorner and report-section menu IDs; the list
			// is rebuilt on each call.
			return new List<int>{UIContexts.MapLayersAdornerContextMenu, UIContexts.ChartDataAdornerContextMenu, UIContexts.ChartSeriesAdornerContextMenu,
				UIContexts.ChartCategoriesAdornerContextMenu, UIContexts.DvChartValuesAdornerContextMenu, UIContexts.DvChartCategoryAdornerContextMenu,
				UIContexts.DvChartDetailsAdornerContextMenu, UIContexts.DvChartColorAdornerContextMenu, UIContexts.DvChartShapeAdornerContextMenu,
				UIContexts.DvChartSizeAdornerContextMenu, UIContexts.DvChartTextAdornerContextMenu,
				UIContexts.ReportSectionContextMenu, UIContexts.DvChartCustomLabelAdornerContextMenu, UIContexts.DvChartPointerAdornerContextMenu
			}.Contains(id);
		}

		private bool WithMouseModeMenu(int id)
		{
			// Example: for UIContexts.ReportSectionContextMenu this returns false, so FillDdrMenu
			// adds neither the mouse-mode items nor the separator after them.
			return !(id == UIContexts.FixedPageTabContextMenu || id == UIContexts.MapLayersAdornerContextMenu || id == UIContexts.ReportSectionContextMenu);
		}

		private void AppendDdrMouseModeMenu(ToolStripItemCollection strip)
		{
			// Both items are created with isChecked true, so
			// IReportDesignerHost.QueryActionChecked decides which mouse mode shows a check mark.
			AppendVerbMenuItem(CreateDdrVerb(CommonResources.SelectionMouseMode, ReportDesignerCommands.MouseModeSelect), strip, true, DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateDdrVerb(CommonResources.PanMouseMode, ReportDesignerCommands.MouseModePan), strip, true, DesignerAction.MouseModePan);
		}

		/// <summary>
		/// Returns the number of visible items added, which FillDdrMenu uses to decide whether a
		/// separator follows. Example: with a ReportItem selected, an invisible report-part status
		/// and a visible set-master item, it returns 1.
		/// </summary>
		private int AppendDdrAdditionalItems(ICommandTarget svc, ToolStripItemCollection strip, bool isInternalMenu)
		{
			int res = 0;
			var ss = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (ss != null)
			{
				if (!isInternalMenu)
				{
					// Copies the current selection into an array sized from SelectionCount so it
					// can be tested with LINQ.
					IComponent[] comps = new IComponent[ss.SelectionCount];
					ss.GetSelectedComponents().CopyTo(comps, 0);
					if (comps.Any(c => c is ReportItem))
					{
						DesignerVerb createReportPart = CreateDdrVerb(CommonResources.MenuCreateReportPart, ReportDesignerCommands.CreateReportPart);
						var createReportPartItem = CreateMenuItem(createReportPart);
						createReportPartItem.Image = CommonResources.ReportParts;
						strip.Add(createReportPartItem);
						// The report-part item is added whatever its status, but only a visible
						// one is counted in the result.
						GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus status = svc.QueryStatus(createReportPart.CommandID);
						createReportPartItem.Enabled = status.IsEnabled;
						createReportPartItem.Visible = status.IsVisible;
						if (createReportPartItem.Visible)
							res++;
					}
				}
			}

			// The set-master entry is offered only when the primary selection is the report
			// itself, as either the model Report or the PageReport component.
			if (ss?.PrimarySelection is GrapeCity.ActiveReports.PageReportModel.Report || ss?.PrimarySelection is PageReport)
			{
				if (IsSetMasterCommandStatusVisible())
				{
					// The parent item has no Tag and no Click handler; it only opens a submenu
					// whose single item runs SetMasterReport through the command target. Each item
					// gets a cloned image, so it owns a copy separate from the cached images that
					// Dispose releases.
					var setMasterItem = new ToolStripMenuItem(CommonResources.ReportMenuSetMasterReport)
						{
							Image = (Image)GrapeCity.ActiveReports.Design.Resources.Images.CmdSetMasterReport.Clone(),
							Enabled = true
						};
						strip.Add(setMasterItem);
						res++;
						DesignerVerb setMasterReport = CreateDdrVerb(CommonResources.ReportMenuSetMasterReportFromFile, ReportDesignerCommands.SetMasterReport);
					var setMasterReportItem = CreateMenuItem(setMasterReport);
						setMasterReportItem.Image = (Image)GrapeCity.ActiveReports.Design.Resources.Images.CmdSetMasterReport.Clone();
						setMasterReportItem.Enabled = true;
						setMasterItem.DropDownItems.Add(setMasterReportItem);
				}
			}
			return res;
		}

		private bool IsSetMasterCommandStatusVisible()
		{
			// All of these must hold: the root is a PageReport, its designer is not in Dashboard
			// mode, an IMasterContentService is present, ReportDesignHelpers.IsFplReport is false,
			// and the service's IsMaster is false.
			var report = _host.RootComponent as PageReport;
			if (report == null)
				return false;
			if (ReportDesignHelpers.GetReportDefinitionDesigner(report).Mode == DesignMode.Dashboard)
				return false;
			var msvc = _host.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (msvc == null)
				return false;

			return !ReportDesignHelpers.IsFplReport(report) && !msvc.IsMaster;
		}

		private bool IsDdrCommandHidden(CommandBarItem m)
		{
			// Commands are hidden only when the designer host's report is a PageReport; in every
			// other case, and for items without a CommandId, this returns false.
			if (!(_host.GetService(typeof(IReportDesignerHost)) is IReportDesignerHost rc && rc.Report is PageReport pr))
				return false;
			if (m.CommandId == null)
				return false;
			switch (m.CommandId.ID)
			{
				// These four IDs are hidden for dashboard reports, and ID 546 is hidden when
				// LibraryReportHelper.CanReportBeLibrary returns false for the host.
				case 259:
				case 260:
				case 4610:
				case 4611:
					if (ReportDesignHelpers.IsDashboardReport(pr))
						return true;
					break;
				case 546:
					if (!LibraryReportHelper.CanReportBeLibrary(_host))
						return true;
					break;
			}
			return false;
		}

		/// <summary>
		/// Order of the result: mouse-mode items and a separator, then any additional items and a
		/// separator, then the layout items. Nested drop-downs recurse with belowUnderMouse false
		/// and isInternalMenu true, so submenus never get mouse-mode or report-part items.
		/// </summary>
		private void FillDdrMenu(ICommandTarget svc, IEnumerable<CommandBarItem> menuItems, ToolStripItemCollection strip, bool belowUnderMouse, bool isInternalMenu)
		{
			if (belowUnderMouse)
			{
				AppendDdrMouseModeMenu(strip);
				AppendSeparator(strip);
			}
			if (AppendDdrAdditionalItems(svc, strip, isInternalMenu) > 0)
				AppendSeparator(strip);

			foreach (var menu in menuItems)
			{
				if (IsDdrCommandHidden(menu))
					continue;
				if (menu is CommandBarSeparatorItem)
					AppendSeparator(strip);
				else
				{
					// Each layout entry becomes a Ddr verb, so a click goes to InvokeDdrCommand
					// unless a MenuCommand with the same ID is registered.
					var hp = CreateDdrVerb(menu.Text, menu.CommandId);
					var mi = CreateMenuItem(hp);
					// The image is cloned so the menu item owns its own copy instead of sharing
					// the layout's image.
					if (menu.Image != null)
						mi.Image = (Image)menu.Image.Clone();

					var pc = menu as CommandBarDropDownItem;
					// Children are filled before the parent's status is queried; a parent later
					// skipped as invisible is dropped together with its children.
					if (pc != null)
						FillDdrMenu(svc, pc.Items, mi.DropDownItems, false, true);

					GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus cs = svc.QueryStatus(menu.CommandId);
					// A plain item always follows its status, and a skipped invisible item is
					// simply not added. For a drop-down, visibility and enabled state are applied
					// only when the status reports the group as known; otherwise the parent stays
					// visible and enabled. The checked state is applied in both cases.
					if (cs.IsGroupKnown || pc == null)
					{
						if (!cs.IsVisible)
							continue;
						mi.Enabled = cs.IsEnabled;
					}
					mi.Checked = cs.IsSelected;
					// Command ID 397 is not added as built; the trailing separator is removed and
					// the standard Properties item is appended, which adds exactly one separator
					// before it.
					if(menu.CommandId.ID != 397)
						strip.Add(mi);
					else
					{
						RemoveLastSeparator(strip);
						AppendPropertiesMenuItem(strip);
					}

				}
			}

			// Trims a trailing separator left by a skipped last item; one removal is enough
			// because AppendSeparator never places two separators in a row.
			RemoveLastSeparator(strip);
		}

		private static void RemoveLastSeparator(ToolStripItemCollection strip)
		{
			// On an empty collection LastOrDefault yields null, which is not a separator, so
			// nothing is removed.
			if(strip.Cast<ToolStripItem>().LastOrDefault() is ToolStripSeparator)
				strip.RemoveAt(strip.Count - 1);
		}

		public DesignerVerbCollection Verbs
		{
			get
			{
				// Returns an empty collection when the selection service, the primary selection or
				// its designer is missing.
				ISelectionService ss = (ISelectionService)_host.GetService(typeof(ISelectionService));
				IEnumerable<DesignerVerb> verbs = Enumerable.Empty<DesignerVerb>();
				if (ss != null)
				{
					if (ss.PrimarySelection != null)
					{
						//For each control, behaviors only supported for iteself/parent on menu.
						IDesigner d = _host.GetDesigner((IComponent)ss.PrimarySelection);
						if (d != null)
						{
							// A selected PageDescriptor supplies its own Verbs collection instead
							// of its designer's; Distinct uses the verbs' default equality to drop
							// repeats.
							DesignerVerbCollection verbsSubMenu = d.Component is PageDescriptor ? ((PageDescriptor)d.Component).Verbs : d.Verbs;

							if (d.Verbs != null)
								verbs = verbsSubMenu.Cast<DesignerVerb>().Distinct();
						}
					}
				}

				// A new collection is built on each read, so callers may hold it without seeing
				// later selection changes.
				return new DesignerVerbCollection(verbs.ToArray());
			}
		}

		private void CreateComponentTrayMenu(ToolStripItemCollection strip)
		{
			// Menu for the component tray background: paste, icon layout commands, then
			// Properties.
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), strip);
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLineUpIcons, StandardCommands.LineupIcons), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuShowLargeIcons, StandardCommands.ShowLargeIcons), strip);
			AppendPropertiesMenuItem(strip);
		}

		private void CreateTraySelectionMenu(ToolStripItemCollection strip)
		{
			// Verbs come first; AppendVerbs returns early when several components are selected.
			AppendVerbs(strip);
			AppendCutCopyPasteDeleteMenuItems(strip);
			AppendPropertiesMenuItem(strip);
		}

		private void CreateDdrSelectedScriptEditorMenu(ToolStripItemCollection strip)
		{
			// These items are built with Ddr verbs, so clicks reach the command target through
			// InvokeDdrCommand, and enabled state comes from the command target rather than from
			// registered commands.
			strip.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuCut, StandardCommands.Cut)));
			strip.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuCopy, StandardCommands.Copy)));
			strip.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuPaste, StandardCommands.Paste)));
			strip.Add(CreateScriptEditorMenuItem(CreateDdrVerb(CommonResources.menuDelete, StandardCommands.Delete)));
		}

		private ToolStripMenuItem CreateScriptEditorMenuItem(DesignerVerb item)
		{
			// Shares the lazy map setup with CreateMenuItem, but is disabled when ICommandTarget
			// is missing or reports the command as not enabled, and never changes Visible.
			ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Text) { Tag = item };
			menuItem.Click += MenuItemClicked;
			if (_menuItemsImages.Count == 0)
				InitializeImageMap();
			if (_menuItemShortcuts.Count == 0)
				InitializeShortcutMap();
			if (_menuItemShortcuts.TryGetValue(item.CommandID, out var keys))
				menuItem.ShortcutKeys = keys;
			if (_menuItemsImages.TryGetValue(item.CommandID, out var image))
				menuItem.Image = image;
			var svc = (ICommandTarget)_host.GetService(typeof(ICommandTarget));
			menuItem.Enabled = svc != null && svc.QueryStatus(item.CommandID).IsEnabled;
			return menuItem;
		}

		private void CreateSelectedScriptEditorMenu(ToolStripItemCollection strip)
		{
			// Unlike the Ddr script editor menu, these items use no-op verbs and act only through
			// registered MenuCommands.
			AppendCutCopyPasteDeleteMenuItems(strip);
		}

		private void CreateSelectedRtfMenu(ToolStripItemCollection strip)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertField, ARMenuCommands.InsertField), strip);
			AppendSeparator(strip);
			AppendCutCopyPasteDeleteMenuItems(strip);
		}

		private void CreateSelectedSelectionMenu(ToolStripItemCollection strip)
		{
			// Uses the ARMenuCommands mouse-mode IDs; the Ddr menus use the ReportDesignerCommands
			// IDs through AppendDdrMouseModeMenu.
			AppendMouseModeMenu(strip);
			AppendSeparator(strip);
			AppendInsertCommandMenuItems(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuReorderGroups, ARMenuCommands.ReorderGroups), strip);
			AppendSeparator(strip);
			AppendVerbs(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuDelete, StandardCommands.Delete), strip);
			AppendPropertiesMenuItem(strip);
		}

		private void CreateDataExplorerMenu(ToolStripItemCollection strip)
		{
			// Every entry uses a no-op verb, so each item works only when a MenuCommand with its
			// ID is registered, and it takes its enabled and visible state from that command.
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSource, ReportDesignerCommands.DataExplorerAddDataSource), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSet, ReportDesignerCommands.DataExplorerAddDataSet), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddParameter, ReportDesignerCommands.DataExplorerAddParameter), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddSlicer, ReportDesignerCommands.DataExplorerAddSlicer), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddEmbeddedImage, ReportDesignerCommands.DataExplorerAddEmbeddedImage), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddEmbeddedStyleSheet, ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuEdit, ReportDesignerCommands.DataExplorerEdit), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuRemove, ReportDesignerCommands.DataExplorerRemove), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuShareDataSource, ReportDesignerCommands.DataExplorerShareDataSource), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerEditSharedDataSource, ReportDesignerCommands.DataExplorerEditSharedDataSource), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.DataExplorerMenuAddDataSet, ReportDesignerCommands.DataExplorerAddSharedDataSet), strip);
		}

		private void AppendMouseModeMenu(ToolStripItemCollection strip)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.SelectionMouseMode, ARMenuCommands.MouseModeSelect), strip, true, DesignerAction.MouseModeSelect);
			AppendVerbMenuItem(CreateVerb(CommonResources.PanMouseMode, ARMenuCommands.MouseModePan), strip, true, DesignerAction.MouseModePan);
		}

		private void CreateSelectedObjectMenu(ToolStripItemCollection strip)
		{
			// Separators between groups come from AppendSeparator, which never adds one directly
			// after another.
			AppendMouseModeMenu(strip);
			AppendSeparator(strip);
			AppendInsertCommandMenuItems(strip);
			AppendSeparator(strip);
			AppendVerbs(strip);
			AppendCutCopyPasteDeleteMenuItems(strip);
			AppendSeparator(strip);
			AppendZOrderMenuItems(strip);

			AppendVerbMenuItem(CreateVerb(CommonResources.menuFormatBorder, ARMenuCommands.FormatBorder), strip);
			AppendPropertiesMenuItem(strip);
		}

		private void CreateSelectionMenu(ToolStripItemCollection strip)
		{
			// Shares its first steps with CreateContainerMenuItems, but adds cut, copy, paste and
			// delete where the container menu offers only Paste.
			AppendZOrderMenuItems(strip);
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuAlignToGrid, StandardCommands.AlignToGrid), strip);
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLockControls, StandardCommands.LockControls), strip);
			AppendSeparator(strip);
			AppendCutCopyPasteDeleteMenuItems(strip);
			AppendPropertiesMenuItem(strip);
		}

		private void CreateContainerMenuItems(ToolStripItemCollection strip)
		{
			AppendZOrderMenuItems(strip);
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuAlignToGrid, StandardCommands.AlignToGrid), strip);
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuLockControls, StandardCommands.LockControls), strip);
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), strip);
			AppendPropertiesMenuItem(strip);
		}

		private static DesignerVerb CreateVerb(string text, CommandID id)
		{
			// The empty handler means a click does something only when GlobalInvoke finds a
			// registered MenuCommand with the same ID.
			return new DesignerVerb(text, delegate (object sender, EventArgs e)
			{
				// do nothing...
			}, id);
		}

		private DesignerVerb CreateDdrVerb(string text, CommandID id)
		{
			// The handler forwards to ICommandTarget, so these verbs work without a registered
			// MenuCommand.
			return new DesignerVerb(text, InvokeDdrCommand, id);
		}

		[SuppressMessage("Microsoft.Performance", "CA1806")]
		private void InvokeDdrCommand(object sender, EventArgs e)
		{
			// Ignore casting errors.
			if (!(sender is MenuCommand item))
				return;
			// DesignerVerb.Invoke passes the verb itself as sender, which supplies the CommandID
			// used below.
			ICommandTarget svc = (ICommandTarget)_host.GetService(typeof(ICommandTarget));
			if (svc == null)
				return;
			// Runs with a null argument and discards the output value; only a status reporting
			// execution errors leads to a message.
			GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus status = svc.Execute(item.CommandID, null, out _);
			if (status.HasExecutionErrors)
				ShowError(status.ErrorMessage);
		}

		private void ShowError(string msg)
		{
			// Same reporting path as MenuItemClicked, but showing the message unchanged.
			IUIService uiSvc = _host.GetService(typeof(IUIService)) as IUIService;
			if (uiSvc != null)
				uiSvc.ShowError(msg);
			else
				MessageBox.Show(msg, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private ToolStripMenuItem CreateMenuItem(DesignerVerb item)
		{
			// The action value is never read when isChecked is false.
			return CreateMenuItem(item, false, (DesignerAction)(-1));
		}

		private ToolStripMenuItem CreateMenuItem(DesignerVerb item, bool isChecked, DesignerAction action)
		{
			ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Text) { Tag = item };
			menuItem.Click += MenuItemClicked;
			if (_menuItemsImages.Count == 0)
				InitializeImageMap();
			if (_menuItemShortcuts.Count == 0)
				InitializeShortcutMap();
			if (_menuItemShortcuts.TryGetValue(item.CommandID, out var keys))
				menuItem.ShortcutKeys = keys;
			if (_menuItemsImages.TryGetValue(item.CommandID, out var image))
				menuItem.Image = image;
			MenuCommand menuCommand = FindCommand(item.CommandID);
			// With no registered command for the ID the item is enabled and visible; otherwise it
			// copies that command's Enabled and Visible.
			menuItem.Enabled = menuCommand == null || menuCommand.Enabled;
			menuItem.Visible = menuCommand == null || menuCommand.Visible;
			if (isChecked)
			{
				var aService = _host.GetService(typeof(IReportDesignerHost)) as IReportDesignerHost;
				// Checked only when IReportDesignerHost exists and reports the action as active.
				menuItem.Checked = aService != null && aService.QueryActionChecked(action);
			}

			return menuItem;
		}

		private void AppendVerbs(ToolStripItemCollection strip)
		{
			// Verbs are read only from the primary selection's designer, so they are skipped when
			// more than one component is selected.
			if (IsMultipleSelection())
				return; // only support verbs for the primary selection...
			DesignerVerbCollection verbs = Verbs;
			if (verbs.Count == 0)
				return;
			bool hasVerbs = false;
			// Compares by reference, so only that exact CommandID instance is filtered out; the
			// separator follows only when at least one verb was added.
			foreach (DesignerVerb v in verbs)
				if (!ReferenceEquals(v.CommandID, ARMenuCommands.SmartDialogProperties))
				{
					// we don't want the "Properties..." verb in the context menu - we have one already.
					hasVerbs = true;
					AppendVerbMenuItem(v, strip);
				}
			if (hasVerbs)
				AppendSeparator(strip);
		}

		private static void AppendSeparator(ToolStripItemCollection strip)
		{
			// Only the last item is checked, so two separators never stand side by side when every
			// separator goes through this method.
			if(strip.Cast<ToolStripItem>().LastOrDefault() is ToolStripSeparator)
				return; // avoid double separators...
			strip.Add(new ToolStripSeparator());
		}

		private ToolStripMenuItem AppendVerbMenuItem(DesignerVerb item, ToolStripItemCollection strip)
		{
			return AppendVerbMenuItem(item, strip, false, (DesignerAction)(-1));
		}

		private ToolStripMenuItem AppendVerbMenuItem(DesignerVerb item, ToolStripItemCollection strip, bool isChecked, DesignerAction action)
		{
			// Returns the new item so callers can add children to its DropDownItems, as
			// AppendInsertCommandMenuItems does.
			ToolStripMenuItem menuItem = isChecked ? CreateMenuItem(item, true, action) : CreateMenuItem(item);
			strip.Add(menuItem);
			return menuItem;
		}

		private void AppendCutCopyPasteDeleteMenuItems(ToolStripItemCollection strip)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuCut, StandardCommands.Cut), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuCopy, StandardCommands.Copy), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuPaste, StandardCommands.Paste), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuDelete, StandardCommands.Delete), strip);
		}

		private void AppendInsertCommandMenuItems(ToolStripItemCollection strip)
		{
			// The Insert item becomes a parent whose submenu holds the report, page and group
			// header/footer commands.
			ToolStripDropDownItem menuItem = AppendVerbMenuItem(CreateVerb(CommonResources.menuInsert, ARMenuCommands.InsertSection), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertReportHeaderFooter, ARMenuCommands.InsertReportHF), menuItem.DropDownItems);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertPageHeaderFooter, ARMenuCommands.InsertPageHF), menuItem.DropDownItems);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuInsertGroupHeaderFooter, ARMenuCommands.InsertGroupHF), menuItem.DropDownItems);
		}

		private void AppendZOrderMenuItems(ToolStripItemCollection strip)
		{
			AppendVerbMenuItem(CreateVerb(CommonResources.menuBringtoFront, StandardCommands.BringToFront), strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuSendToBack, StandardCommands.SendToBack), strip);
		}

		private void AppendPropertiesMenuItem(ToolStripItemCollection strip)
		{
			// Puts a separator before Properties unless the strip already ends with one.
			AppendSeparator(strip);
			AppendVerbMenuItem(CreateVerb(CommonResources.menuProperties, StandardCommands.Properties), strip);
		}

		private bool IsMultipleSelection()
		{
			ISelectionService ss = (ISelectionService)_host.GetService(typeof(ISelectionService));
			// Zero or one selected component counts as a single selection.
			return ss.GetSelectedComponents().Count > 1;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Number of commands currently registered through AddCommand.
		/// </summary>
		public int CommandsCount => _commands.Count;

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the cached menu item images.
		/// </summary>
		public void Dispose()
		{
			// Releases every image in the map and empties it, so a later menu item creation would
			// run InitializeImageMap again; the images cloned for individual items are not in this
			// map.
			EnumerableExtensions3.ForEach(_menuItemsImages.Values, a => a.Dispose());
			_menuItemsImages.Clear();
		}

		#endregion
	}
}

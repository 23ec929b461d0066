/*
 * Shows one row of a tablix row-group or column-group hierarchy view: its background and label
 * and, while it is the view's active item, a strip of square toolbar buttons right-aligned inside
 * its bounds. The owning view sets Bounds, which places the buttons. It then calls
 * UpdateCommandsStates with the cursor position to recolor them, and DrawItem to paint. The add
 * button and the right-click menu offer group and total actions whose enabled states come from
 * CheckOperations against the view model's current context. Each action runs through the view
 * model's PerformTablixOperation, and errors from adding groups or totals are shown through the
 * designer site's IUIService.
 */
using CommonCommandImages = GrapeCity.ActiveReports.Design.Win.Internal.CommandIcons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class HierarchyItem
	{
		/// <summary>
		/// Edge length in pixels for menu icons, shared by all items and set once in the static
		/// constructor.
		/// </summary>
		private static int _imageSize;
		private Rectangle _bounds;
		private ToolStripMenuItem _deleteToolStrip;
		private ToolStripMenuItem _groupItem;
		private ToolStripMenuItem _groupParentItem;
		private ToolStripMenuItem _groupChildItem;
		private ToolStripMenuItem _groupBeforeItem;
		private ToolStripMenuItem _groupAfterItem;
		private ToolStripMenuItem _totalItem;
		private ToolStripMenuItem _totalBeforeItem;
		private ToolStripMenuItem _totalAfterItem;

		static HierarchyItem()
		{
			// Scales a 16-pixel icon from 96 DPI; for example, 120 DPI gives 16 * 120 / 96 = 20,
			// and the cast truncates any fraction.
			_imageSize = (int)(16f * (float)DpiScaling.DpiForm / 96f);
			// Runs before the first instance exists, so this call on GroupEditorResources happens
			// before CreateMenu and CreateCommands read its strings and images.
			EmbeddedResourceManager.InjectTo(typeof(GroupEditorResources));
		}

		internal int Level { get; set; }

		internal Rectangle Bounds
		{
			get => _bounds;
			// Assigning through this setter keeps the button rectangles in step with the item;
			// changing _bounds alone would leave hit-testing and drawing on the old positions.
			set
			{
				_bounds = value;
				SetCommandsBounds();
			}
		}

		internal TxMemberDesigner Designer { get; set; }

		private HierarchyView HierarchyView { get; }

		private TxViewModel TablixViewModel => HierarchyView.Editor.ViewModel;

		private bool IsRowGroups => HierarchyView.IsRowGroups;

		public ContextMenuStrip ItemContextMenuStrip { get; private set; }

		private ContextMenuStrip AddContextMenuStrip { get; set; }

		private List<ToolbarCommand> HierarchyCommands { get; set; }

		private ToolbarCommand ActiveCommand { get; set; }

		/// <summary>
		/// Each button is a square as tall as the item, so two commands on a 20-pixel row take 40
		/// pixels.
		/// </summary>
		internal int CommandsWidth => HierarchyCommands.Count * _bounds.Height;

		/// <summary>
		/// Selected means the editor's selected item, which picks the colors; active means the
		/// view's active item, which decides whether the buttons are drawn.
		/// </summary>
		private bool IsSelected => ReferenceEquals(this, HierarchyView.Editor.SelectedItem);

		private bool IsActived => ReferenceEquals(this, HierarchyView.ActiveItem);

		private Color BackColor()
		{
			if (!Designer.IsDynamic)
			{
				return IsSelected ? HierarchyView.StaticItemSelectedBackColor : HierarchyView.StaticItemBackColor;
			}

			return IsSelected ? HierarchyView.DynamicItemSelectedBackColor : HierarchyView.DynamicItemBackColor;
		}

		/// <summary>
		/// Hover shade for a button, with a separate shade when the row is selected.
		/// </summary>
		private Color BackSubColor()
		{
			return IsSelected ? HierarchyView.SelectedItemButtonHoverColor : HierarchyView.ButtonHoverColor;
		}

		/// <summary>
		/// Pressed shade for a button, again split by selection.
		/// </summary>
		private Color BackSupColor()
		{
			return IsSelected ? HierarchyView.SelectedItemButtonPressedColor : HierarchyView.ButtonPressedColor;
		}

		private Color TextColor()
		{
			if (!Designer.IsDynamic)
			{
				return IsSelected ? HierarchyView.StaticItemSelectedForeColor : HierarchyView.StaticItemForeColor;
			}

			return IsSelected ? HierarchyView.DynamicItemSelectedForeColor : HierarchyView.DynamicItemForeColor;
		}

		internal HierarchyItem(HierarchyView hierarchyView)
		{
			if (hierarchyView == null)
			{
				throw new ArgumentNullException(nameof(hierarchyView));
			}

			HierarchyView = hierarchyView;
			CreateMenu();
			HierarchyCommands = CreateCommands();
		}

		/// <summary>
		/// Lays the buttons out left to right, ending flush with the right edge; with X 0, Width
		/// 200 and Height 20, the add button sits at 160 and delete at 180.
		/// </summary>
		private void SetCommandsBounds()
		{
			// Right alignment
			int offsetX = _bounds.X + _bounds.Width - CommandsWidth;

			foreach (ToolbarCommand command in HierarchyCommands)
			{
				command.Bounds = new Rectangle(offsetX, Bounds.Y, _bounds.Height, _bounds.Height);
				offsetX += _bounds.Height;
			}
		}

		// Cursor tracking
		internal ToolbarCommand UpdateCommandsStates(Point location)
		{
			// Recolors every button for the cursor and returns the button under it, or null; Add
			// reads ActiveCommand later to place its menu.
			ActiveCommand = GetCommandFromPoint(location);

			foreach (ToolbarCommand command in HierarchyCommands)
			{
				// State of command when nothing clicked
				if (HierarchyView.PressingCommand == null)
				{
					// Determine the color
					command.SolidBrush = ReferenceEquals(command, ActiveCommand)
						? new SolidBrush(BackSubColor())
						: new SolidBrush(BackColor());
					continue;
				}

				// State of command when any command clicked
				// Is tracking command clicked now?
				if (ReferenceEquals(command, HierarchyView.PressingCommand))
				{
					// Determine the color
					command.SolidBrush = ReferenceEquals(command, ActiveCommand)
						? new SolidBrush(BackSupColor())
						: new SolidBrush(BackSubColor());
					continue;
				}

				command.SolidBrush = new SolidBrush(BackColor());
			}

			return ActiveCommand;
		}

		internal void DrawItem(Graphics g)
		{
			// Fills the row with the static or dynamic color and draws the designer's label
			// vertically centered, 5 pixels in from the left and 1 pixel up.
			using (var brush = new SolidBrush(BackColor()))
			using (var textBrush = new SolidBrush(TextColor()))
			using (var sf = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				g.FillRectangle(brush, _bounds);
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				var picLocation = new Rectangle(new Point(_bounds.Left + 5, _bounds.Top - 1), _bounds.Size);
				g.DrawString(Designer.Label, HierarchyView.Font, textBrush, picLocation, sf);
			}

			// Buttons are drawn after the background and text, and only for the active item.
			if (!IsActived)
			{
				return;
			}

			foreach (ToolbarCommand command in HierarchyCommands)
			{
				command.DrawCommand(g);
			}
		}

		/// <summary>
		/// List order sets left-to-right order: add first, delete second.
		/// </summary>
		private List<ToolbarCommand> CreateCommands()
		{
			return new List<ToolbarCommand>
			{
				new ToolbarCommand(
					GroupEditorResources.AddGroupLight,
					Add,
					GroupEditorResources.AddCommandToolTip),
				new ToolbarCommand(
					GroupEditorResources.DeleteGroupLight,
					Delete,
					GroupEditorResources.DeleteCommandToolTip)
			};
		}

		/// <summary>
		/// Opens the add menu directly below the active button, so ActiveCommand must be the add
		/// button from the last UpdateCommandsStates call.
		/// </summary>
		private void Add()
		{
			var location = new Point(ActiveCommand.Bounds.X, ActiveCommand.Bounds.Y + _bounds.Height);
			// The flag stays set until the menu's Closed handler in CreateMenu clears it.
			HierarchyView.IsShownContextMenu = true;
			CheckOperations();
			// The group and total items are also placed on ItemContextMenuStrip, and a WinForms
			// item belongs to one strip at a time, so they are added again here before each show.
			AddContextMenuStrip.Items.Clear();
			AddContextMenuStrip.Items.Add(_groupItem);
			AddContextMenuStrip.Items.Add(_totalItem);
			AddContextMenuStrip.Show(HierarchyView, location);
		}

		private void Delete()
		{
			// The group removed is the one held by the view model's current context, not
			// necessarily this item: its row group in the row hierarchy, its column group
			// otherwise.
			var viewModel = TablixViewModel;
			// The group removed is the one held by the view model's current context, not
			// necessarily this item: its row group in the row hierarchy, its column group otherwise.
			if (IsRowGroups)
				viewModel.PerformTablixOperation(() => TablixOperations.RemoveRowGroup(viewModel.CreateContext()), false);
			else
				viewModel.PerformTablixOperation(() => TablixOperations.RemoveColumnGroup(viewModel.CreateContext()), false);
			// Afterwards, selection moves to the view model's designer component, but only when
			// both the selection service and that designer are available.
			var selectionService = HierarchyView.Editor.ReportDesigner.DesignerHost.FindService<ISelectionService>();
			if (selectionService != null && viewModel.Designer != null)
			{
				selectionService.SetSelectedComponents(new IComponent[] { viewModel.Designer.Component });
			}
		}

		internal ToolbarCommand GetCommandFromPoint(Point point)
		{
			// Returns the first button whose rectangle holds the point, or null when the point
			// misses every button.
			return HierarchyCommands.FirstOrDefault(i => i.Bounds.Contains(point));
		}

		/// <summary>
		/// Builds both menus and the shared menu items once per instance, choosing labels and icons
		/// by row or column mode at construction time.
		/// </summary>
		private void CreateMenu()
		{
			ItemContextMenuStrip = new ContextMenuStrip
			{
				Renderer = ColorableToolStrip.Instance,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			AddContextMenuStrip = new ContextMenuStrip
			{
				Renderer = ColorableToolStrip.Instance,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};

			// On close, the view drops its open-menu flag and its hover state.
			AddContextMenuStrip.Closed += delegate
			{
				HierarchyView.IsShownContextMenu = false;
				HierarchyView.OnMouseLeave();
			};

			_groupItem = CreateItem(GroupEditorResources.AddGroupMenuItem, GroupEditorIcons.Group);
			_totalItem = CreateItem(GroupEditorResources.AddTotalMenuItem, CommonCommandImages.CmdTablixTotal);
			// Row mode uses Before/After labels with above/below icons, while column mode uses
			// Left/Right labels and column icons; both sets land in the same four fields, so the
			// click handlers work for either.
			if (IsRowGroups)
			{
				_groupParentItem = CreateItem(
					GroupEditorResources.AddGroupParent,
					CommonCommandImages.bmpidTablixRowGroupAddParent);
				_groupChildItem = CreateItem(
					GroupEditorResources.AddGroupChild,
					CommonCommandImages.bmpidTablixRowGroupAddChild);
				_groupBeforeItem = CreateItem(
					GroupEditorResources.AddGroupBefore,
					CommonCommandImages.bmpidTablixRowGroupAddAbove);
				_groupAfterItem = CreateItem(
					GroupEditorResources.AddGroupAfter,
					CommonCommandImages.bmpidTablixRowGroupAddBelow);

				_totalBeforeItem = CreateItem(
					GroupEditorResources.AddTotalBefore,
					CommonCommandImages.bmpidTablixRowTotalBefore);
				_totalAfterItem = CreateItem(
					GroupEditorResources.AddTotalAfter,
					CommonCommandImages.bmpidTablixRowTotalAfter);
			}
			else
			{
				_groupParentItem = CreateItem(
					GroupEditorResources.AddGroupParent,
					CommonCommandImages.bmpidTablixColGroupAddParent);
				_groupChildItem = CreateItem(
					GroupEditorResources.AddGroupChild,
					CommonCommandImages.bmpidTablixColGroupAddChild);
				_groupBeforeItem = CreateItem(
					GroupEditorResources.AddGroupLeft,
					CommonCommandImages.bmpidTablixColGroupAddLeft);
				_groupAfterItem = CreateItem(
					GroupEditorResources.AddGroupRight,
					CommonCommandImages.bmpidTablixColGroupAddRight);

				_totalBeforeItem = CreateItem(
					GroupEditorResources.AddTotalBefore,
					CommonCommandImages.bmpidTablixColTotalBefore);
				_totalAfterItem = CreateItem(
					GroupEditorResources.AddTotalAfter,
					CommonCommandImages.bmpidTablixColTotalAfter);
			}
			_groupParentItem.Click += GroupParentItemOnClick;
			_groupChildItem.Click += GroupChildItemOnClick;
			_groupBeforeItem.Click += GroupBeforeItemOnClick;
			_groupAfterItem.Click += GroupAfterItemOnClick;
			_groupItem.DropDownItems.Add(_groupParentItem);
			_groupItem.DropDownItems.Add(_groupChildItem);
			_groupItem.DropDownItems.Add(_groupBeforeItem);
			_groupItem.DropDownItems.Add(_groupAfterItem);

			_totalBeforeItem.Click += TotalBeforeItemOnClick;
			_totalAfterItem.Click += TotalAfterItemOnClick;
			_totalItem.DropDownItems.Add(_totalBeforeItem);
			_totalItem.DropDownItems.Add(_totalAfterItem);

			// The Image overload is used because the nearest-size image is already picked here.
			_deleteToolStrip = CreateItem(GroupEditorResources.DeleteCommandToolTip, CommonCommandImages.CmdCommonDelete.GetNearestImage(_imageSize));
			_deleteToolStrip.Click += delegate { Delete(); };
		}

		internal void ShowContextMenu(Control control, Point point)
		{
			// Enabled states are whatever the last CheckOperations call left; this method does not
			// refresh them.
			ItemContextMenuStrip.Items.Clear();
			ItemContextMenuStrip.Items.Add(_groupItem);
			ItemContextMenuStrip.Items.Add(_totalItem);
			// A new separator is made for each show, since the strip was just cleared.
			ItemContextMenuStrip.Items.Add(new ToolStripSeparator());
			ItemContextMenuStrip.Items.Add(_deleteToolStrip);
			ItemContextMenuStrip.Show(control, point);
		}

		internal void CheckOperations()
		{
			// One context is shared by all queries, so every enabled state reflects the same
			// snapshot of the view model.
			var context = TablixViewModel.CreateContext();
			if (IsRowGroups)
			{
				_groupParentItem.Enabled = TablixOperations.CanAddRowGroup(context, TablixAddOperation.ParentGroup);
				_groupChildItem.Enabled = TablixOperations.CanAddRowGroup(context, TablixAddOperation.ChildGroup);
				_groupBeforeItem.Enabled = TablixOperations.CanAddRowGroup(context, TablixAddOperation.AdjacentGroupBefore);
				_groupAfterItem.Enabled = TablixOperations.CanAddRowGroup(context, TablixAddOperation.AdjacentGroupAfter);
			}
			else
			{
				_groupParentItem.Enabled = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.ParentGroup);
				_groupChildItem.Enabled = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.ChildGroup);
				_groupBeforeItem.Enabled = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.AdjacentGroupBefore);
				_groupAfterItem.Enabled = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.AdjacentGroupAfter);
			}
			// A parent menu item is enabled only when at least one of its sub-items is, so a
			// submenu with nothing usable cannot be opened.
			_groupItem.Enabled = _groupParentItem.Enabled || _groupChildItem.Enabled || _groupBeforeItem.Enabled || _groupAfterItem.Enabled;

			// Both total positions share a single CanAddTotal answer.
			_totalBeforeItem.Enabled = _totalAfterItem.Enabled = TablixOperations.CanAddTotal(context);
			_totalItem.Enabled = _totalBeforeItem.Enabled || _totalAfterItem.Enabled;
		}

		private void TotalBeforeItemOnClick(object sender, EventArgs eventArgs)
		{
			// Adds a total before the current context's group; errors go to the site's IUIService,
			// and when that service is missing they are not shown.
			try
			{
				TablixViewModel.PerformTablixOperation(
					() => TablixOperations.AddTotal(TablixViewModel.CreateContext(), TablixAddOperation.Before), false);
			}
			catch (Exception exception)
			{
				var uiService = Designer.Site.GetService(typeof(IUIService)) as IUIService;
				uiService?.ShowError(exception);
			}
		}

		private void TotalAfterItemOnClick(object sender, EventArgs eventArgs)
		{
			// Same as the before case, but adds the total after the group.
			try
			{
				TablixViewModel.PerformTablixOperation(
					() => TablixOperations.AddTotal(TablixViewModel.CreateContext(), TablixAddOperation.After), false);
			}
			catch (Exception exception)
			{
				var uiService = Designer.Site.GetService(typeof(IUIService)) as IUIService;
				uiService?.ShowError(exception);
			}
		}

		private void GroupParentItemOnClick(object sender, EventArgs eventArgs)
		{
			// Row or column mode is read at click time, so the operation matches the hierarchy the
			// view currently shows.
			try
			{
				if (IsRowGroups)
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.ParentGroup), false);
				}
				else
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.ParentGroup), false);
				}
			}
			catch (Exception exception)
			{
				var uiService = Designer.Site.GetService(typeof(IUIService)) as IUIService;
				uiService?.ShowError(exception);
			}
		}

		private void GroupChildItemOnClick(object sender, EventArgs eventArgs)
		{
			// Adds a child group below the context's group in the current hierarchy, with errors
			// shown as in the handlers above.
			try
			{
				if (IsRowGroups)
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.ChildGroup), false);
				}
				else
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.ChildGroup), false);
				}
			}
			catch (Exception exception)
			{
				var uiService = Designer.Site.GetService(typeof(IUIService)) as IUIService;
				uiService?.ShowError(exception);
			}
		}

		private void GroupBeforeItemOnClick(object sender, EventArgs eventArgs)
		{
			// Adds an adjacent group before the context's group: above it for rows, to its left
			// for columns.
			try
			{
				if (IsRowGroups)
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore), false);
				}
				else
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore), false);
				}
			}
			catch (Exception exception)
			{
				var uiService = Designer.Site.GetService(typeof(IUIService)) as IUIService;
				uiService?.ShowError(exception);
			}
		}

		private void GroupAfterItemOnClick(object sender, EventArgs eventArgs)
		{
			// Adds an adjacent group after the context's group: below it for rows, to its right
			// for columns.
			try
			{
				if (IsRowGroups)
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter), false);
				}
				else
				{
					TablixViewModel.PerformTablixOperation(
						() => TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter), false);
				}
			}
			catch (Exception exception)
			{
				var uiService = Designer.Site.GetService(typeof(IUIService)) as IUIService;
				uiService?.ShowError(exception);
			}
		}

		private static ToolStripMenuItem CreateItem(string text, Image image)
		{
			var item = new ToolStripMenuItem(text, image);
			// Lime pixels in the image are drawn as transparent.
			item.ImageTransparentColor = Color.Lime;
			return item;
		}

		private static ToolStripMenuItem CreateItem(string text, Icon icon)
		{
			// Picks the icon image closest to the DPI-scaled _imageSize, then builds the item the
			// same way as the Image overload.
			var image = icon.GetNearestImage(_imageSize);
			var item = new ToolStripMenuItem(text, image);
			item.ImageTransparentColor = Color.Lime;
			return item;
		}
	}
}

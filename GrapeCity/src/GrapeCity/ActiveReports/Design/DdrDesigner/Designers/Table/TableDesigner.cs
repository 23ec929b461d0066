/*
 * Designs a table report item. It creates the default table: one header row, one detail row, one
 * footer row and three columns. It hands grid drawing, hit testing and cell assignment to a
 * GridController, which Initialize creates. Items that are added or dropped go into the cell that
 * GetCellForItemAdding picks, and the controller places them there. Size changes, from component
 * edits or from the designer's SizeChanged, are pushed back into the grid adapter and raised
 * through OnResized with the column widths. Dispose releases the controller, columns, rows and
 * cells once, guarded by a flag.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
#pragma warning disable CA1510
#pragma warning disable CS0183

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using RepeatBlankRows = GrapeCity.ActiveReports.PageReportModel.RepeatBlankRows;
using Styles = GrapeCity.ActiveReports.Design.Styles;
using Table = GrapeCity.ActiveReports.PageReportModel.Table;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	[ToolboxItem(false)]
	public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		/// <summary>
		/// Current grid column widths; DesignerSizeChangedHandler hands this list to OnResized
		/// subscribers.
		/// </summary>
		private IList<Length> _columnWidths;
		/// <summary>
		/// Current grid row heights; InitializeComponentDefaults splits the component height across
		/// its count.
		/// </summary>
		private IList<Length> _rowHeights;
		private AddedColumnHandler addedColumnHandler;
		private RemovedColumnHandler columnRemovedHandler;
		private ResizedTableHandler resizedTableHandler;
		private bool isDisposed;
		/// <summary>
		/// Style properties returned by StyleProperties, filled once by the static constructor.
		/// </summary>
		private static readonly Styles[] StylesArray;
		private GridController gridUI;
		/// <summary>
		/// Re-entrancy guard for ControlGlyph, true only while gridUI.ControlGlyph is being read,
		/// so a nested read returns null instead of recursing.
		/// </summary>
		private bool initializingDefaultGlyph;
		/// <summary>
		/// Number of columns InitializeComponentDefaults adds to a new table.
		/// </summary>
		private const int defaultColumns = 3;
		private CoreNotificationService notificationService;
		private Size _actualComponentSize;
		/// <summary>
		/// MinimalSize calls InitializeColumnsAndRows when either this array or tableRows is still
		/// null.
		/// </summary>
		internal TableColumn[] tableColumns;
		internal TableRow[] tableRows;
		private IDictionary rowHeaderImages;
		private TableCells cells;
		private ComponentUpdate _componentUpdate;

		public event AddedColumnHandler OnAddedColumn
		{
			add { addedColumnHandler += value; }
			remove { addedColumnHandler -= value; }
		}

		public event RemovedColumnHandler OnRemovedColumn
		{
			add { columnRemovedHandler += value; }
			remove { columnRemovedHandler -= value; }
		}

		/// <summary>
		/// Raised from DesignerSizeChangedHandler with _columnWidths; nothing happens when there
		/// are no subscribers.
		/// </summary>
		public event ResizedTableHandler OnResized
		{
			add { resizedTableHandler += value; }
			remove { resizedTableHandler -= value; }
		}

		internal TableInternalDesigner InternalDesigner { get; private set; }

		internal IDesignerHost Host
		{
			get { return GetDesignerHost(); }
		}

		/// <summary>
		/// Null before Initialize creates gridUI and after Dispose clears it.
		/// </summary>
		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
		{
			get
			{
				if (gridUI == null)
				{
					return null;
				}
				return gridUI.FixedSizeGlyph;
			}
		}

		DesignPoint IFixedSizeDesigner.CurrentLocation
		{
			get { return base.CurrentLocation; }
		}

		private SmartPanelPage SmartPanelTarget { get; set; }

		internal int SelectedGroupIndex { get; set; }

		/// <summary>
		/// Chooses the smart panel builder from SmartPanelTarget; any page value not listed falls
		/// through to the main panel, and SelectedGroupIndex is used only for the table groups
		/// page.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.ActionPage:
					return TableSmartPanelBuilder.BuildTableRowActionSmartPanel(this);
				case SmartPanelPage.TableGroups:
					return TableSmartPanelBuilder.BuildTableGroupsSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.DetailGroup:
					return TableSmartPanelBuilder.BuildDetailGroupSmartPanel(this);
				case SmartPanelPage.Filters:
					return TableSmartPanelBuilder.BuildFiltersSmartPanel(this);
				default:
					return TableSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}

		/// <summary>
		/// Layout synchronisation is handled entirely by the grid UI.
		/// </summary>
		internal override void SynchronizeWithDesigner(bool updateLayout)
		{
			SynchronizeGridUIWithDesigner(updateLayout);
		}

		/// <summary>
		/// Hides the base property with an 'as' cast, so it yields null when the component is not a
		/// Table.
		/// </summary>
		internal new PageReportModel.Table ReportItem
		{
			get { return base.ReportItem as PageReportModel.Table; }
		}

		/// <summary>
		/// Returns null when there is no controller, or when called again while an outer read is
		/// still running; the finally block clears the guard even if the controller throws.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get
			{
				if (gridUI == null)
				{
					return null;
				}
				if (initializingDefaultGlyph)
				{
					return null;
				}
				initializingDefaultGlyph = true;
				try
				{
					return gridUI.ControlGlyph;
				}
				finally
				{
					initializingDefaultGlyph = false;
				}
			}
		}

		internal Glyph GetControlGlyph()
		{
			return gridUI.GetControlGlyph();
		}

		/// <summary>
		/// Builds the shared style list and, only when the global culture service exists, registers
		/// the table's preferred default size from that service's default width and height.
		/// </summary>
		static TableDesigner()
		{
			StylesArray = new Styles[]
			{
				Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
				Styles.Font, Styles.Padding, Styles.Format, Styles.TextDecoration, Styles.TextAlign, Styles.VerticalAlign,
				Styles.Color, Styles.Direction, Styles.WritingMode, Styles.Language, Styles.UnicodeBiDi, Styles.Calendar,
				Styles.NumeralLanguage, Styles.NumeralVariant, Styles.StyleName
			};
			DesignerCultureService cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
			{
				cultureService.AddPreferableComponentSize(typeof(TableDesigner), new DesignSize(cultureService.TableDefaultWidth, cultureService.TableDefaultHeight));
			}
		}

		/// <summary>
		/// Width is the widest row: cells are grouped by FirstRow and their minimal widths summed.
		/// A cell whose own minimal width is zero counts as the grid's minimum cell width times its
		/// column span, e.g. a 2-column empty cell at 360 twips plus a cell of 1000 twips gives
		/// 1720. Height is done the same way per FirstColumn. With no cells the size is zero, and
		/// with a parent it is capped at the parent's maximal size.
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				if (tableColumns == null || tableRows == null)
				{
					InitializeColumnsAndRows(false, false);
				}
				IGridDesigner grid = this;
				float width = grid.Cells.Any()
					? grid.Cells.GroupBy(cell => cell.FirstRow).Select(row => row.Sum(cell =>
					{
						float minimalWidth = cell.Designer.MinimalSize.Width.ToTwips();
						return minimalWidth == 0f
							? DesignerCultureService.GridUIMinCellSize.Width.ToTwips() * cell.NumberOfColumns
							: minimalWidth;
					})).Max()
					: 0f;
				float height = grid.Cells.Any()
					? grid.Cells.GroupBy(cell => cell.FirstColumn).Select(column => column.Sum(cell =>
					{
						float minimalHeight = cell.Designer.MinimalSize.Height.ToTwips();
						return minimalHeight == 0f
							? DesignerCultureService.GridUIMinCellSize.Height.ToTwips() * cell.NumberOfRows
							: minimalHeight;
					})).Max()
					: 0f;
				// Both dimensions are converted back using the unit of the minimum cell height.
				Length.Unit unit = DesignerCultureService.GridUIMinCellSize.Height.OriginalUnit;
				DesignSize size = new DesignSize(Length.FromTwips(width, unit), Length.FromTwips(height, unit));
				if (Parent == null)
				{
					return size;
				}
				return ReportDesignHelpers.RestrictAtMaxSize(size, Parent.MaximalSize);
			}
		}

		/// <summary>
		/// Builds the default table: one row each in header, details and footer, plus three
		/// columns, then sizes them from the component size. For example, a width of 4320 twips
		/// gives three 1440-twip columns. When the width is zero the method returns after
		/// initializing the grid adapter and skips the sizing.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			ReportItem.Header = new PageReportModel.Header();
			ReportItem.Header.TableRows.Add(CreateDefaultRow());
			ReportItem.Details = new PageReportModel.Details();
			ReportItem.Details.TableRows.Add(CreateDefaultRow());
			ReportItem.Footer = new PageReportModel.Footer();
			ReportItem.Footer.TableRows.Add(CreateDefaultRow());
			for (int i = 0; i < defaultColumns; i++)
			{
				ReportItem.TableColumns.Add(new PageReportModel.TableColumn());
			}
			InitializeGridAdapter();
			if (ComponentWidth.IsZero)
			{
				return;
			}
			// Divides the width by the actual column count, not by defaultColumns.
			float twips = ComponentWidth.ToTwips() / ReportItem.TableColumns.Count;
			foreach (PageReportModel.TableColumn column in ReportItem.TableColumns)
			{
				column.Width = Length.FromTwips(twips, ComponentWidth.OriginalUnit);
			}
			// Heights are split by the row-height list's count but written only to the first row
			// of each of the three sections; an empty list leaves the row heights untouched.
			if (_rowHeights.Count != 0)
			{
				twips = ComponentHeight.ToTwips() / _rowHeights.Count;
				Length rowHeight = Length.FromTwips(twips, ComponentHeight.OriginalUnit);
				ReportItem.Header.TableRows[0].Height = rowHeight;
				ReportItem.Details.TableRows[0].Height = rowHeight;
				ReportItem.Footer.TableRows[0].Height = rowHeight;
			}
			// Refreshes the grid adapter so it reflects the widths and heights just written to the
			// model.
			UpdateGridAdapter(false);
		}

		/// <summary>
		/// Refreshes the grid only for changes to this table's own component whose member
		/// GetSynchSize flags, then invalidates the fixed-size area and lets the base class handle
		/// the event.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && e.Component == Component && ReportDesignHelpers.GetSynchSize(e.Member))
			{
				UpdateGridAdapter(false);
			}
			InvalidateFixedSizeArea(e, Component);
			base.OnComponentChanged(sender, e);
		}

		private void StartTransaction()
		{
			StartTableTransaction();
		}

		/// <summary>
		/// Table edits are grouped in a transaction using the complete-serialization option.
		/// </summary>
		internal void StartTableTransaction()
		{
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
		}

		internal override void OnControlGlyphInitialized()
		{
			if (gridUI != null)
			{
				gridUI.OnContainerInitialized();
			}
		}

		public TableDesigner()
		{
		}

		/// <summary>
		/// Calls base.Initialize first because ReportItem and the site are used by every later
		/// step. Properties from the dataset-parameters designer and the internal designer are
		/// merged in. The selection callback is hooked only if the site supplies the notification
		/// service. The grid controller is created near the end, so glyph members return null until
		/// then.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			AddShadowProxies(component);
			DatasetParametersDesigner<PageReportModel.Table> parametersDesigner = new DatasetParametersDesigner<PageReportModel.Table>(ReportItem);
			GrabProperties(parametersDesigner);
			InternalDesigner = new TableInternalDesigner(ReportItem);
			GrabProperties(InternalDesigner);
			notificationService = component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (notificationService != null)
			{
				notificationService.SelectionChanged += SelectionChangedCallback;
			}
			ActionLists.Add(new TableActionList(this));
			gridUI = new GridController(this);
			SizeChanged += DesignerSizeChangedHandler;
		}

		private void DesignerSizeChangedHandler(object sender, EventArgs e)
		{
			resizedTableHandler?.Invoke(_columnWidths);
		}

		/// <summary>
		/// Runs only when the table itself is selected. For every cell, column and row component
		/// that is also selected, it calls SetSelectedComponents with just that component. Cells
		/// are checked first, then columns, then rows.
		/// </summary>
		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			ICoreSelectionTrackService selection = SelectionService;
			IGridDesigner grid = this;
			if (!selection.GetComponentSelected(ReportItem))
			{
				return;
			}
			foreach (CellRange2 cell in grid.Cells)
			{
				IComponent cellComponent = cell.Designer.Component;
				if (selection.GetComponentSelected(cellComponent))
				{
					selection.SetSelectedComponents(new object[] { cellComponent });
				}
			}
			for (int column = 0; column < grid.ColumnWidths.Count; column++)
			{
				object columnComponent = grid.GetComponentForColumn(column);
				if (SelectionService.GetComponentSelected(columnComponent))
				{
					selection.SetSelectedComponents(new object[] { columnComponent });
				}
			}
			for (int row = 0; row < grid.RowHeights.Count; row++)
			{
				object rowComponent = grid.GetComponentForRow(row);
				if (SelectionService.GetComponentSelected(rowComponent))
				{
					selection.SetSelectedComponents(new object[] { rowComponent });
				}
			}
		}

		/// <summary>
		/// Guarded so a second call does nothing. Managed teardown runs only when disposing, and
		/// columns, rows and cells are destroyed only while the report item is still sited. Event
		/// handlers are detached in either case, and base.Dispose runs in finally even if teardown
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed)
			{
				return;
			}
			try
			{
				if (disposing)
				{
					if (gridUI != null)
					{
						gridUI.Dispose();
						gridUI = null;
					}
					if (rowHeaderImages != null)
					{
						rowHeaderImages.Clear();
					}
					if (ReportItem.Site != null)
					{
						DestroyColumns();
						DestroyRows();
						DestroyCells();
					}
				}
				if (notificationService != null)
				{
					notificationService.SelectionChanged -= SelectionChangedCallback;
				}
				SizeChanged -= DesignerSizeChangedHandler;
				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Intentionally empty: copying item properties is not supported for tables.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
		}

		/// <summary>
		/// Ignores the drop location: the item goes into the cell GetCellForItemAdding chooses, and
		/// the method returns false when there is no such cell.
		/// </summary>
		bool IReportItemCompositeDesigner.Add(ReportItem item, DesignPoint location)
		{
			CellRange2 cell = GetCellForItemAdding();
			if (cell == null)
			{
				return false;
			}
			return gridUI.AssignReportItemToCell(item, cell);
		}

		/// <summary>
		/// Returns null when no cell is available or the controller cannot create an item of that
		/// type; otherwise the new item is assigned to the chosen cell.
		/// </summary>
		public ReportItem Add(Type type)
		{
			CellRange2 cell = GetCellForItemAdding();
			if (cell == null)
			{
				return null;
			}
			ReportItem item = gridUI.CreateCellItem(type, cell);
			if (item == null)
			{
				return null;
			}
			gridUI.AssignReportItemToCell(item, cell);
			return item;
		}

		/// <summary>
		/// Position and size are ignored because cells decide item placement.
		/// </summary>
		public ReportItem Add(Type type, DesignPoint location, DesignSize size)
		{
			return Add(type);
		}

		/// <summary>
		/// Always returns false; this designer does not delete child items.
		/// </summary>
		public bool Delete(ReportItem item)
		{
			return false;
		}

		public bool Contains(ReportItemDesigner itemDesigner)
		{
			return Controls.Contains((Control)itemDesigner);
		}

		/// <summary>
		/// Rejects null and data that holds a content placeholder, then dispatches on what the data
		/// is: a report item, a Type, a library entry, or a navigator. Report data from a navigator
		/// is always accepted. A glyph collection is accepted only when it has one glyph with a
		/// component, and then that component's type is checked.
		/// </summary>
		public CompositionCapabilities CanAccept(object data)
		{
			if (data == null || ReportDesignHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
			{
				return new CompositionCapabilities(false);
			}
			if (data is PageReportModel.ReportItem)
			{
				return new CompositionCapabilities(CanAccept(data.GetType()));
			}
			if (data is Type)
			{
				return new CompositionCapabilities(CanAccept(data as Type));
			}
			if (data is ReportItemEntry)
			{
				return new CompositionCapabilities(CanAccept(data as ReportItemEntry));
			}
			DataObjectNavigator navigator = data as DataObjectNavigator;
			if (navigator != null)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					ReportItemEntry entry = (ReportItemEntry)navigator.SerializedData;
					return new CompositionCapabilities(CanAccept(entry));
				}
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
				{
					return new CompositionCapabilities(true);
				}
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					return new CompositionCapabilities(CanAccept(navigator.ObjectType));
				}
				GlyphCollection glyphs = navigator.GetObject() as GlyphCollection;
				if (glyphs != null)
				{
					if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
					{
						return new CompositionCapabilities(false);
					}
					return new CompositionCapabilities(CanAccept(glyphs[0].Component.GetType()));
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Checks in two stages: first whether the data is acceptable at all, then whether the
		/// controller accepts it at that point on the grid.
		/// </summary>
		public CompositionCapabilities CanAccept(Point point, object data)
		{
			if ((bool)CanAccept(data))
			{
				return new CompositionCapabilities(gridUI.CanAccept(point, data));
			}
			return new CompositionCapabilities(false);
		}

		public void ValidateBounds()
		{
		}

		public void SetBounds(DesignPoint location, DesignSize size)
		{
		}

		/// <summary>
		/// Forwards to SetBounds, which does nothing, so child bounds updates have no effect here.
		/// </summary>
		public void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			SetBounds(location, size);
		}

		public bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
		{
			return false;
		}

		/// <summary>
		/// Always reports the origin, with no container offset.
		/// </summary>
		public Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			containerOffset = Point.Empty;
			return Point.Empty;
		}

		public Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			containerOffset = Point.Empty;
			return Point.Empty;
		}

		public void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
		}

		/// <summary>
		/// Does nothing when the old item is null or is not in any cell. Otherwise the new item
		/// goes into the same cell and the controller is reset.
		/// </summary>
		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			if (oldInstance == null)
			{
				return;
			}
			CellRange2 cell = gridUI.GetIemCell(oldInstance);
			if (cell == null)
			{
				return;
			}
			((IGridDesigner)this).AssignReportItemToCell(newInstance, cell);
			gridUI.Reset(false);
		}

		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		[ShadowProperty("PropertyRepeatFooterOnNewPage", "PropertyRepeatFooterOnNewPageDescription")]
		[Category("Layout")]
		internal bool RepeatFooterOnNewPage
		{
			// Reads false when there is no footer, but the setter expects a footer to exist.
			get { return ReportItem.Footer != null && ReportItem.Footer.RepeatOnNewPage; }
			set { ReportItem.Footer.RepeatOnNewPage = value; }
		}

		[ShadowProperty("PropertyRepeatHeaderOnNewPage", "PropertyRepeatHeaderOnNewPageDescription")]
		[Category("Layout")]
		internal bool RepeatHeaderOnNewPage
		{
			// Reads false when there is no header, but the setter expects a header to exist.
			get { return ReportItem.Header != null && ReportItem.Header.RepeatOnNewPage; }
			set { ReportItem.Header.RepeatOnNewPage = value; }
		}

		[ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
		[LocalizedCategory("Layout")]
		internal bool NewSection
		{
			get { return ReportItem.NewSection; }
			set { ReportItem.NewSection = value; }
		}

		[ShadowProperty("PropertyPreventOrphanedFooter", "PropertyPreventOrphanedFooterDescription")]
		[LocalizedCategory("Layout")]
		internal bool PreventOrphanedFooter
		{
			get { return ReportItem.PreventOrphanedFooter; }
			set { ReportItem.PreventOrphanedFooter = value; }
		}

		[ShadowProperty("PropertyPreventOrphanedHeader", "PropertyPreventOrphanedHeaderDescription")]
		[LocalizedCategory("Layout")]
		internal bool PreventOrphanedHeader
		{
			get { return ReportItem.PreventOrphanedHeader; }
			set { ReportItem.PreventOrphanedHeader = value; }
		}

		[ShadowProperty("PropertyRepeatBlankRows", "PropertyRepeatBlankRowsTableDescription")]
		[LocalizedCategory("Layout")]
		[FplOnly]
		private RepeatBlankRows RepeatBlankRows
		{
			get { return ReportItem.RepeatBlankRows; }
			set { ReportItem.RepeatBlankRows = value; }
		}

		/// <summary>
		/// The setter clamps the value to the minimum and maximum size and recomputes the fixed
		/// size from the model's FixedWidth and FixedHeight. Outside an undo it writes that size
		/// through SetShadowProperty; during an undo it assigns FixedSize directly. The base size
		/// is set last.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription", true)]
		[LocalizedCategory("Layout")]
		[DisplayName("Size")]
		[RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			get { return base.ComponentSize; }
			set
			{
				value = RestrictToMinMaxSize(value);
				DesignSize fixedSize = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), value);
				if (!UndoService.UndoInProgress)
				{
					SetShadowProperty("FixedSize", fixedSize);
				}
				else
				{
					FixedSize = fixedSize;
				}
				base.ComponentSize = value;
			}
		}
	}
}

/*
 * Keeps the design-time grid of a matrix report item in step with its report model.
 * InitializeGridData lays the model onto a flat grid: one header row per column grouping, then the
 * matrix rows and an optional subtotal row; one header column per row grouping, then the matrix
 * columns and an optional subtotal column. Each CellRegion in that grid links a grid position to
 * the designer of the report item it holds. UpdateGridAdapter then fits the _columnWidths and
 * _rowHeights lists to the control's size and minimum sizes, and GridController (gridUI) draws and
 * edits through the IGridDesigner members. Structural edits in the nested MatrixActionList change
 * the model inside a transaction and then call InitializeGridData and gridUI.Reset, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	using LibraryItemInfo = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemEntry;
	/// <summary>
	/// Represents the tool that designs the controls at design time.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		#region Constants & Fields

		/// <summary>
		/// Widths of grid columns from left to right: one per row grouping, then one per matrix
		/// column, then the subtotal column or a remainder entry. It is null until the grid is
		/// first built; the IGridDesigner.ColumnWidths getter builds it on demand.
		/// </summary>
		private IList<PageReportModel.Length> _columnWidths;

		/// <summary>
		/// Heights of grid rows from top to bottom: one per column grouping, then one per matrix
		/// row, then the subtotal row or a remainder entry. It is built lazily in the same way as
		/// _columnWidths.
		/// </summary>
		private IList<PageReportModel.Length> _rowHeights;

		/// <summary>
		/// Set at the end of the disposing work, so a second Dispose call returns at once.
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// Style properties offered for the matrix through StyleProperties. The static constructor
		/// fills it once for all instances.
		/// </summary>
		private static readonly Styles[] StylesArray;
		/// <summary>
		/// Backing value for ActualComponentSize. Its setter writes the given size here only while
		/// an undo is in progress.
		/// </summary>
		private Size _actualComponentSize;
		/// <summary>
		/// Grid cells of the current layout. InitializeGridData replaces the whole list on every
		/// rebuild, so any CellRegion reference held from before a rebuild is stale.
		/// </summary>
		private MatrixCells cells;
		/// <summary>
		/// Created in Initialize and set to null in Dispose. Many members dereference it without a
		/// check, so they require Initialize to have run first.
		/// </summary>
		private GridController gridUI;
		/// <summary>
		/// Host-created components that stand for each grid row and each grid column, indexed the
		/// same way as _rowHeights and _columnWidths. InitializeGridData destroys them and creates
		/// them again.
		/// </summary>
		private MatrixRow[] _matrixRows;
		private MatrixColumn[] _matrixColumns;
		/// <summary>
		/// Looked up from the component's site in Initialize. It may be null, and
		/// InitializeGridAdapter checks for that before raising its change notification.
		/// </summary>
		private CoreNotificationService notificationService;

		#endregion

		#region Properties

		/// <summary>
		/// The matrix counts as visible when no layer matches LayerName, or when the matching layer
		/// is marked visible in the designer.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				PageReportModel.Layer layer =
					GetReportDefinition().Report.Layers.FirstOrDefault(a => (a.Name == LayerName));

				return (layer == null || layer.DesignerVisible);
			}
		}

		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
		{ get { return gridUI == null ? null : gridUI.FixedSizeGlyph; } }

		DesignPoint IFixedSizeDesigner.CurrentLocation
		{ get { return this.CurrentLocation; } }

		/// <summary>
		/// Re-synchronizes the design tool user interface with the component to
		/// which it is attached.
		/// </summary>
		internal override void SynchronizeWithDesigner(bool enforcePosSize)
		{
			// The grid controller performs all resynchronisation; this designer adds no position
			// or size logic of its own here.
			SynchronizeGridUIWithDesigner(enforcePosSize);
		}

		/// <summary>
		/// Offsets a child by the total size of the grid columns and rows that come before its
		/// cell, on top of the parent's offset. A child that is not a ReportItem, a grid that is
		/// not built yet, or a cell past the ends of the size lists gets the parent offset
		/// unchanged.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(PageReportModel.ReportComponent child)
		{
			SizeF parentOffset = base.GetReportOffsetForChild(child);
			PageReportModel.ReportItem item = child as PageReportModel.ReportItem;
			if (item == null) return parentOffset;
			if (cells == null || _columnWidths == null || _rowHeights == null) return parentOffset;
			CellRegion cell = cells.GetCell(item);
			if (cell == null || _columnWidths.Count <= cell.FirstColumn || _rowHeights.Count <= cell.FirstRow) return parentOffset;

			// Example: column widths 1in, 0.5in and 2in with the cell at FirstColumn 2 add the
			// first two widths, 1440 + 720 = 2160 twips, to the parent's width offset. Rows work
			// the same way with FirstRow.
			return new SizeF(
				parentOffset.Width + _columnWidths.Take(cell.FirstColumn).Aggregate(0.0f, (f, b) => f + b.ToTwips()),
				parentOffset.Height + _rowHeights.Take(cell.FirstRow).Aggregate(0.0f, (g, b) => g + b.ToTwips()));
		}

		/// <summary>
		/// Gets the Report Engine OM matrix ReportItem.
		/// </summary>
		internal PageReportModel.Matrix ReportItem
		{
			// Null whenever the base component is not a Matrix. Most members dereference it
			// directly, so they rely on the component being a Matrix.
			get { return base.ReportItem as PageReportModel.Matrix; }
		}

		public override Glyph ControlGlyph
		{
			get
			{
				if (gridUI == null)
					return null;

				return gridUI.ControlGlyph;
			}
		}

		#endregion

		#region Overriding ReportItemDesigner

		/// <summary>
		/// Runs once per type. It fills StylesArray and, when the global culture service is
		/// available, registers the matrix's default width and height as the preferred creation
		/// size for this designer type.
		/// </summary>
		static MatrixDesigner()
		{
			StylesArray = new[] { Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor,
				Styles.BorderStyle, Styles.BorderWidth, Styles.Font, Styles.Padding, Styles.Format, 
				Styles.TextDecoration, Styles.TextAlign, Styles.VerticalAlign, Styles.Color, Styles.Direction,
				Styles.WritingMode, Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage,
				Styles.NumeralVariant, Styles.StyleName};

			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			cultureService?.AddPreferableComponentSize(typeof(MatrixDesigner), new DesignSize(cultureService.MatrixDefaultWidth, cultureService.MatrixDefaultHeight));
		}

		/// <summary>
		/// When a member of this matrix changes and that member is one that needs size
		/// synchronisation, the grid sizes are recomputed from the model (fromDesigner false,
		/// ensureLoaded false). The fixed-size area is invalidated for every change, before the
		/// base handler runs.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && e.Component == Component)
			{
				if (DesignerHelpers.GetSynchSize(e.Member))
					UpdateGridAdapter(false, false);
			}

			InvalidateFixedSizeArea(e, Component);

			base.OnComponentChanged(sender, e);
		}


		/// <summary>
		/// Adds up the minimum width of every grid column component and the minimum height of every
		/// grid row component, building the grid first if needed. Inside a parent, the result is
		/// capped at the parent's MaximalSize.
		/// </summary>
		protected override internal DesignSize MinimalSize
		{
			get
			{
				if (_matrixColumns == null || _matrixRows == null)
					InitializeGridData();

				var minSize = new DesignSize(
					_matrixColumns.Aggregate(DesignerCultureService.ZeroLength, (a, b) => a + b.GetMinWidth()),
					_matrixRows.Aggregate(DesignerCultureService.ZeroLength, (a, b) => a + b.GetMinHeight()));

				if (Parent == null)
					return minSize;

				return DesignerHelpers.RestrictAtMaxSize(minSize, Parent.MaximalSize);
			}
		}

		/// <summary>
		/// Builds the smallest valid matrix: a corner with one text box, one row grouping and one
		/// column grouping with empty expressions, one matrix column and one matrix row.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();

			ReportItem.Corner = new PageReportModel.Corner();
			ReportItem.Corner.ReportItems.Add(CreateDefaultCellItem());

			PageReportModel.RowGrouping rowGrouping = CreateRowGrouping(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), string.Empty);
			ReportItem.RowGroupings.Add(rowGrouping);

			PageReportModel.ColumnGrouping columnGrouping = CreateColumnGrouping(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), string.Empty);
			ReportItem.ColumnGroupings.Add(columnGrouping);

			// The column has to be added before CreateMatrixRow runs, because that method creates
			// one cell for each matrix column that already exists. In this order the new row gets
			// exactly one cell.
			var matrixColumn = new PageReportModel.MatrixColumn();
			matrixColumn.Width = DesignerCultureService.MatrixCellDefaultWidth;
			ReportItem.MatrixColumns.Add(matrixColumn);

			PageReportModel.MatrixRow matrixRow = CreateMatrixRow();
			ReportItem.MatrixRows.Add(matrixRow);

			InitializeGridData();

			// The display Size uses the creation size, and any undefined dimension falls back to
			// the preferred size. The model is briefly given the preferred size while Size is set.
			DesignSize preferableSize = GetPreferableComponentSize();
			DesignSize componentCreationSize = ComponentSize;

			ReportItem.Width = preferableSize.Width;
			ReportItem.Height = preferableSize.Height;
			Size =
				ConversionService.ToDisplaySize(componentCreationSize.Width.IsUndefined ? preferableSize.Width : componentCreationSize.Width,
												componentCreationSize.Height.IsUndefined ? preferableSize.Height : componentCreationSize.Height);
			// Once Size is set, the model keeps the creation size as it was requested, including
			// any undefined dimension.
			ReportItem.Width = componentCreationSize.Width;
			ReportItem.Height = componentCreationSize.Height;

			// ensureLoaded is true here, so the size lists built by InitializeGridData are kept.
			// Only the minimum-size pass and the caching of the actual size run.
			UpdateGridAdapter(false, true);
		}

		/// <summary>
		/// Every matrix edit opens its transaction with CompleteSerialization through this method.
		/// </summary>
		private void StartTransaction()
		{
			StartMatrixTransaction();
		}

		internal void StartMatrixTransaction()
		{
			StartTransaction(TransactionOption.CompleteSerialization);
		}

		internal override void OnControlGlyphInitialized()
		{
			if (gridUI != null)
			{
				gridUI.OnContainerInitialized();
			}
		}

		#endregion

		#region Overrides ReportComponentDesigner

		/// <summary>
		/// AccessibleName and the shadow proxies need the component's site, so Initialize must
		/// receive a sited component. The grid controller is created last, after the action list,
		/// and is given this designer.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			AccessibleName = component.Site.Name;

			AddShadowProxies(component);

			notificationService = component.Site.GetService(typeof(CoreNotificationService))
				as CoreNotificationService;

			ActionLists.Add(new MatrixActionList(this));

			gridUI = new GridController(this);
		}

		/// <summary>
		/// The grid controller is disposed before the cell items and the row and column components
		/// are destroyed. base.Dispose runs in finally, so it runs even when that cleanup throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed) return;

			try
			{
				if (disposing)
				{
					if (gridUI != null)
					{
						gridUI.Dispose();
						gridUI = null;
					}

					DisposeItems();
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Destroys the row and column components through the designer host. The arrays still hold
		/// the destroyed references afterwards, so callers must replace them, as InitializeGridData
		/// does.
		/// </summary>
		private void DisposeRowsAndColumns()
		{
			IDesignerHost host = GetDesignerHost();

			if (_matrixRows != null)
			{
				foreach (MatrixRow rowGrouping in _matrixRows)
					host.DestroyComponent(rowGrouping);
			}
			if (_matrixColumns != null)
			{
				foreach (MatrixColumn columnGrouping in _matrixColumns)
					host.DestroyComponent(columnGrouping);
			}
		}

		/// <summary>
		/// Returns without doing anything when the matrix is not sited. Otherwise it destroys each
		/// cell's report item, with its children, through the FPL designer, then each cell's
		/// subtotal component, then the row and column components.
		/// </summary>
		private void DisposeItems()
		{
			if (ReportItem == null ||
				ReportItem.Site == null)
				return;

			IDesignerHost host = GetDesignerHost();

			if (cells != null)
			{
				foreach (CellRegion cell in cells)
				{
					if (cell != null &&
						cell.Designer != null)
					{
						DesignerHelpers.DestroyRecursively(host, cell.Designer.Component as PageReportModel.ReportItem, DesignerHelpers.GetFplDesigner(this), true);
					}

					if (cell != null &&
						cell.DesignatedItem != null)
					{
						host.DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
					}
				}
			}

			DisposeRowsAndColumns();
		}

		#endregion

		public override void CopyReportItemProperties(PageReportModel.ReportItem source)
		{
			var sourceMatrix = source as PageReportModel.Matrix;
			if (ReportItem == null || sourceMatrix == null)
				return;
		}

		#region IReportItemCompositeDesigner
		/// <summary>
		/// The drop point is ignored. The item goes into the selected cell, or into the first grid
		/// cell when nothing in the grid is selected.
		/// </summary>
		bool IReportItemCompositeDesigner.Add(PageReportModel.ReportItem item, DesignPoint pt)
		{
			var selectedCell = GetCellForItemAdding();
			return gridUI.AssignReportItemToCell(item, selectedCell);
		}

		/// <summary>
		/// The grid controller creates an item of the given type for the target cell and then
		/// assigns it. The result is null when creation fails, and in that case nothing is
		/// assigned.
		/// </summary>
		public PageReportModel.ReportItem Add(Type type)
		{
			var selectedCell = GetCellForItemAdding();
			PageReportModel.ReportItem item = gridUI.CreateCellItem(type, selectedCell);
			if (item == null)
				return null;
			gridUI.AssignReportItemToCell(item, selectedCell);
			return item;
		}

		public PageReportModel.ReportItem Add(System.Type type, DesignPoint pt, DesignSize size)
		{
			return Add(type);
		}

		public bool Delete(PageReportModel.ReportItem item)
		{
			return false;
		}

		public bool Contains(ReportItemDesigner designer)
		{
			return Controls.Contains(designer);
		}
		#endregion

		/// <summary>
		/// Checks the dragged data in a fixed order. Null data or content placeholders are
		/// rejected. Report items and types are accepted unless they are lines or tables of
		/// contents. Library entries go through CanAccept(LibraryItemInfo). Navigator data is
		/// accepted when it is report data, and when it is a report item, a library item or a
		/// single glyph whose type passes the same check.
		/// </summary>
		public CompositionCapabilities CanAccept(object data)
		{
			if (data == null || DesignerHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
				return new CompositionCapabilities(false);

			if (data is PageReportModel.ReportItem)
				return new CompositionCapabilities(CanAccept(data.GetType()));

			if (data is System.Type)
				return new CompositionCapabilities(CanAccept(data as System.Type));

			if (data is LibraryItemInfo)
			{
				return new CompositionCapabilities(CanAccept(data as LibraryItemInfo));
			}

			var navigator = data as DataObjectNavigator;

			if (navigator != null)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					var serializedItem = (LibraryItemInfo)navigator.SerializedData;
					return new CompositionCapabilities(CanAccept(serializedItem));
				}

				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
				{
					return new CompositionCapabilities(true);
				}

				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					return new CompositionCapabilities(CanAccept(navigator.ObjectType));
				}

				var glyphs = navigator.GetObject() as GlyphCollection;
				if (glyphs != null)
				{
					// Only a single dragged glyph with a component can be accepted; a multi-glyph
					// drag is refused as a whole.
					if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
						return new CompositionCapabilities(false);

					return new CompositionCapabilities(CanAccept(glyphs[0].Component.GetType()));
				}
			}

			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// The type-level check runs first. Only data that passes it is handed to the grid
		/// controller, which decides by drop location.
		/// </summary>
		public CompositionCapabilities CanAccept(Point location, object data)
		{
			if ((bool)CanAccept(data))
				return new CompositionCapabilities(gridUI.CanAccept(location, data));

			return new CompositionCapabilities(false);
		}

		public void ValidateBounds()
		{
		}

		public void SetBounds(DesignPoint location, DesignSize size)
		{
		}

		/// <summary>
		/// SetBounds and ValidateBounds are empty, so child bounds updates have no effect on a
		/// matrix. The grid widths and heights alone decide where cells sit.
		/// </summary>
		public void NotifyChildBoundsUpdate(PageReportModel.ReportItem item, DesignPoint newLocation, DesignSize newSize)
		{
			SetBounds(newLocation, newSize);
		}

		public bool TransferItems(PageReportModel.ReportItemCollection items, Point drop, bool isSelfDrag)
		{
			return false;
		}

		public Point GetDesignerPosition(PageReportModel.ReportItem rdlObject, out Point delta)
		{
			delta = Point.Empty;
			return Point.Empty;
		}

		public Point GetComponentPosition(PageReportModel.ReportItem rdlObject, out Point delta)
		{
			delta = Point.Empty;
			return Point.Empty;
		}

		public void RePositionInContainer(PageReportModel.ReportItem reportItem,
			bool reposToContainer, bool preserveParentPos)
		{
		}

		/// <summary>
		/// Replaces report item with specified new report item.
		/// </summary>
		/// <param name="oldItem">Old item to be replaced.</param>
		/// <param name="newItem">New item to be place instead item specified in oldItem.</param>
		public void ReplaceItem(PageReportModel.ReportItem oldItem, PageReportModel.ReportItem newItem)
		{
			// Replaces the item in the cell that holds oldItem. It does nothing when oldItem is
			// null or is not in any cell. The assignment runs in its own transaction and rebuilds
			// that cell's row and column components.
			if (oldItem == null)
				return;

			CellRegion cell = gridUI.GetItemCell(oldItem);
			if (cell == null)
				return;

			((IGridDesigner)this).AssignReportItemToCell(newItem, cell);
			gridUI.Reset(false);
		}

		#region Style Manipulation
		/// <summary>
		/// Adds style's list of this component
		/// </summary>
		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		/// <summary>
		/// Overides style properties
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			// RepeatWith is always hidden. When the matrix sits inside a grid parent, size,
			// location and fixed size are hidden too, because IGridDesigner.Update overwrites
			// Width and Height with the parent cell's size.
			if (propertyName == "RepeatWith")
				return false;

			if (IsParentGrid)
			{
				switch (propertyName)
				{
					case "ComponentSize":
					case "ComponentLocation":
					case "FixedSize":
						return false;
				}
			}

			return base.IsApplicable(propertyName);
		}
		#endregion

		#region Shadow Properties

		/// <summary>
		/// Gets or sets a boolean value which determines whether a page break is inserted
		/// before the item. 
		/// </summary>
		[ShadowProperty(nameof(CommonResources.PropertyNewSection), nameof(CommonResources.PropertyNewSectionDescription))]
		[LocalizedCategory("Layout")]
		internal bool NewSection
		{
			get { return ReportItem.NewSection; }
			set { ReportItem.NewSection = value; }
		}

		/// <summary>
		/// Gets or sets the size of the control.
		/// </summary>
		/// <value>The component size.</value>
		[ShadowProperty(nameof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertySize), nameof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertySizeDescription), true)]
		[LocalizedCategory("Layout")]
		[DisplayName(nameof(Size))]
		[RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			get { return base.ComponentSize; }
			set
			{
				// The size is clamped to the designer's minimum and maximum first, and the fixed
				// size is derived from the clamped value. Outside an undo, FixedSize is set
				// through the shadow-property path; while an undo runs it is assigned directly.
				value = RestrictToMinMaxSize(value);

				DesignSize fixedSize = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), value);

				if (!UndoService.UndoInProgress)
					SetShadowProperty("FixedSize", fixedSize);
				else
					FixedSize = fixedSize;

				base.ComponentSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of the item when laid out in the viewport.
		/// This property is used instead of Report Object Model ReportItem.Width/Height
		/// in the FPL designers.
		/// </summary>
		[ShadowProperty(nameof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyFixedSize), nameof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyFixedSizeDescription))]
		[LocalizedCategory("Layout")]
		[FplOnly]
		private DesignSize FixedSize
		{
			// Reads FixedWidth and FixedHeight from the model. The setter clamps the pair with
			// RestrictFixedSize before writing both values back.
			get { return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight); }
			set
			{
				value = RestrictFixedSize(value);

				ReportItem.FixedWidth = value.Width;
				ReportItem.FixedHeight = value.Height;
			}
		}

		/// <summary>
		/// Gets or sets a overflow report item.
		/// </summary>
		[ShadowProperty(nameof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyOverflowName), nameof(CommonResources.PropertyOverflowNameDescription))]
		[Category("Data")]
		[FplOnly]
		private string OverflowName
		{
			// Passes straight through to the model's OverflowName.
			get { return ReportItem.OverflowName; }
			set { ReportItem.OverflowName = value; }
		}

		#endregion

		/// <summary>
		/// A separate Matrix instance, not the designed component, is the template for the property
		/// expressions. Filters starts as a list copied from that instance's filter collection, not
		/// from the designed matrix.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			var rdlObject = new PageReportModel.Matrix();
			Filters = rdlObject.Filters.ToList();

			AddProperty(rdlObject, x => x.LayoutDirection,
				Categories.Layout, new DescriptionAttribute(CommonResources.PropertyLayoutDirectionDescription), new DisplayNameAttribute(CommonResources.PropertyLayoutDirection));
			AddProperty(rdlObject, x => x.GroupsBeforeRowHeaders,
				Categories.Layout, new DescriptionAttribute(CommonResources.PropertyGroupsBeforeRowHeadersDescription), new DisplayNameAttribute(CommonResources.PropertyGroupsBeforeRowHeaders));
			AddProperty(rdlObject, x => x.CellDataElementName,
				Categories.Data, new DescriptionAttribute(CommonResources.PropertyCellDataElementNameDescription), new DisplayNameAttribute(CommonResources.PropertyCellDataElementName));
			AddProperty(rdlObject, x => x.CellDataElementOutput,
				Categories.Data, new DescriptionAttribute(CommonResources.PropertyCellDataElementOutputDescription), new DisplayNameAttribute(CommonResources.PropertyCellDataElementOutput));
			AddProperty(rdlObject, x => x.DataSetName,
				Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataSetName));
			AddProperty(this, x => x.Filters,
				Categories.Data, new EditorAttribute(typeof(FiltersUiTypeEditor<PageReportModel.ReportItem>), typeof(UITypeEditor)), new DescriptionAttribute(CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(CommonResources.PropertyFilters));
			AddProperty(rdlObject, x => x.NoRows,
				Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
			AddProperty(rdlObject, x => x.KeepTogether,
				Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
			// Page-break properties are registered only for reports that are not dashboard
			// reports.
			if (!DesignerHelpers.IsDashboardReport(component))
			{
				AddProperty(rdlObject, x => x.PageBreakAtStart,
					Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtGroupStartDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupStart));
				AddProperty(rdlObject, x => x.PageBreakAtEnd,
					Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtGroupEndDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupEnd));
			}
		}

		public List<PageReportModel.Filter> Filters { get; private set; }

		GridController IGridDesigner.GridUI { get { return gridUI; } }

		#region Adapter for the grid UI

		/// <summary>
		/// Rebuilds the grid model, then raises an empty components-changed notification when the
		/// service exists, so listeners refresh against the new rows and cells.
		/// </summary>
		void InitializeGridAdapter()
		{
			InitializeGridData();

			if (notificationService != null)
			{
				notificationService.OnComponentsChanged(this, notificationService.EmptyComponentChangedEventArgs);
			}
		}

		/// <summary>
		/// After a cell's report item is replaced, the row component and the column component at
		/// the cell's first row and column are destroyed and created again under the same site
		/// name. Each is bound to the same model row or column, or to the grouping when there is
		/// none. Indexes outside the arrays are skipped.
		/// </summary>
		void ReinitializeRowAndColumn(CellRegion cell)
		{
			IDesignerHost host = GetDesignerHost();
			if (cell == null || host == null)
			{
				return;
			}

			if (cell.FirstColumn >= 0)
			{
				if (cell.FirstColumn < _matrixColumns.Length)
				{
					// A column component holds either a matrix column or, for a header column, a
					// row grouping. The new component is initialized from whichever one the old
					// component held.
					PageReportModel.MatrixColumn matrixColumn = _matrixColumns[cell.FirstColumn].Column;
					PageReportModel.RowGrouping rowGrouping = _matrixColumns[cell.FirstColumn].Grouping;
					string name = _matrixColumns[cell.FirstColumn].Site.Name;

					host.DestroyComponent(_matrixColumns[cell.FirstColumn]);
					_matrixColumns[cell.FirstColumn] = host.CreateComponent(typeof(MatrixColumn), name) as MatrixColumn;
					if (matrixColumn != null)
					{
						_matrixColumns[cell.FirstColumn].Initialize(ReportItem, matrixColumn, cell.FirstColumn);
					}
					else
					{
						_matrixColumns[cell.FirstColumn].Initialize(ReportItem, rowGrouping, cell.FirstColumn);
					}
				}
			}
			if (cell.FirstRow >= 0)
			{
				if (cell.FirstRow < _matrixRows.Length)
				{
					PageReportModel.MatrixRow matrixRow = _matrixRows[cell.FirstRow].Row;
					PageReportModel.ColumnGrouping columnGrouping = _matrixRows[cell.FirstRow].Grouping;
					string name = _matrixRows[cell.FirstRow].Site.Name;

					host.DestroyComponent(_matrixRows[cell.FirstRow]);
					_matrixRows[cell.FirstRow] = host.CreateComponent(typeof(MatrixRow), name) as MatrixRow;
					if (matrixRow != null)
					{
						_matrixRows[cell.FirstRow].Initialize(ReportItem, matrixRow, cell.FirstRow);
					}
					else
					{
						_matrixRows[cell.FirstRow].Initialize(ReportItem, columnGrouping, cell.FirstRow);
					}
				}
			}
		}

		/// <summary>
		/// The subtotal components belong to the current cell list. They are destroyed here so that
		/// replacing the list does not leave them alive in the host.
		/// </summary>
		void DisposeCellSubtotals()
		{
			IDesignerHost host = GetDesignerHost();
			if (cells == null || host == null)
			{
				return;
			}
			foreach (CellRegion cell in cells)
			{
				if (cell.DesignatedItem != null)
				{
					host.DestroyComponent(cell.DesignatedItem);
					cell.DesignatedItem = null;
				}
			}
		}

		/// <summary>
		/// Rebuilds the whole grid model from the report item: the size lists, the row and column
		/// components, the cells, and the subtotal components. Every structural edit calls it
		/// before gridUI.Reset.
		/// </summary>
		void InitializeGridData()
		{
			IDesignerHost host = GetDesignerHost();

			// Must run before cells is replaced, because afterwards the old subtotal cells cannot
			// be reached.
			DisposeCellSubtotals();

			cells = new MatrixCells(this);

			_columnWidths = new List<PageReportModel.Length>();
			_rowHeights = new List<PageReportModel.Length>();

			// Each count includes one extra slot when any grouping has a subtotal, so both arrays
			// are sized for the optional subtotal row or column.
			int numberOfRows = GetNumberOfRows();
			int numberOfColumns = GetNumberOfColumns();
			DisposeRowsAndColumns();
			if (_matrixRows != null && _matrixRows.Length > 0)
				(host as IComponentChangeService).OnComponentChanged(_matrixRows[0], null, null, null);
			_matrixRows = new MatrixRow[numberOfRows];
			_matrixColumns = new MatrixColumn[numberOfColumns];
			int numberOfColumnGroupsAdded = 0;
			int numberOfRowGroupsAdded = 0;
			int numberOfRowsAdded = 0;
			PageReportModel.Length dataCellWidth = DesignerCultureService.ZeroLength;
			PageReportModel.Length dataCellHeight = DesignerCultureService.ZeroLength;

			// Grid rows come first from column groupings, one header row each, with heights taken
			// from the groupings. Matrix rows follow, and their heights are also summed into
			// dataCellHeight.
			foreach (PageReportModel.ColumnGrouping groupingColumn in ReportItem.ColumnGroupings)
			{
				_matrixRows[numberOfRowsAdded] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
				_matrixRows[numberOfRowsAdded].Initialize(ReportItem, groupingColumn, numberOfRowsAdded);
				numberOfRowsAdded++;
				_rowHeights.Add(groupingColumn.Height);
				numberOfColumnGroupsAdded++;
			}
			// Example: 2 column groupings, 3 matrix rows and a row subtotal give 6 rows. Rows 0–1
			// are headers, rows 2–4 are data, and row 5, added further down, is the subtotal row.
			foreach (PageReportModel.MatrixRow matrixRow in ReportItem.MatrixRows)
			{
				_matrixRows[numberOfRowsAdded] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
				_matrixRows[numberOfRowsAdded].Initialize(ReportItem, matrixRow, numberOfRowsAdded);
				numberOfRowsAdded++;
				_rowHeights.Add(matrixRow.Height);
				dataCellHeight += matrixRow.Height;
			}

			int numberOfColumnsAdded = 0;
			// Grid columns are built the same way: one header column per row grouping, then the
			// matrix columns, whose widths are summed into dataCellWidth.
			foreach (PageReportModel.RowGrouping groupingRow in ReportItem.RowGroupings)
			{
				_matrixColumns[numberOfColumnsAdded] = host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn;
				_matrixColumns[numberOfColumnsAdded].Initialize(ReportItem, groupingRow, numberOfColumnsAdded);
				numberOfColumnsAdded++;
				_columnWidths.Add(groupingRow.Width);
				numberOfRowGroupsAdded++;
			}
			foreach (PageReportModel.MatrixColumn matrixColumn in ReportItem.MatrixColumns)
			{
				_matrixColumns[numberOfColumnsAdded] = host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn;
				_matrixColumns[numberOfColumnsAdded].Initialize(ReportItem, matrixColumn, numberOfColumnsAdded);
				numberOfColumnsAdded++;
				_columnWidths.Add(matrixColumn.Width);
				dataCellWidth += matrixColumn.Width;
			}

			// The corner starts at row 0 and column 0. It spans as many rows as there are column
			// groupings and as many columns as there are row groupings.
			cells.Add(ReportItem.Corner, 0, numberOfColumnGroupsAdded, 0, numberOfRowGroupsAdded);

			// Column grouping
			int index = 0;
			// index is the header row of the current column grouping. A grouping with static
			// columns gets one cell per static column, starting at column RowGroupings.Count. A
			// dynamic grouping gets one cell that spans all matrix columns. A grouping with
			// neither is skipped without advancing index.
			foreach (PageReportModel.ColumnGrouping group in ReportItem.ColumnGroupings)
			{
				if (group.StaticColumns != null && group.StaticColumns.Count > 0)
				{
					for (int i = 0; i < group.StaticColumns.Count; i++)
					{
						cells.Add(group.StaticColumns[i], index, 1, i + ReportItem.RowGroupings.Count, 1);
					}
				}
				else
				{
					if (group.DynamicColumns == null)
						continue;

					cells.Add(group.DynamicColumns, index, 1, ReportItem.RowGroupings.Count, ReportItem.MatrixColumns.Count);
					// Only the first grouping with a subtotal adds the extra column, and its width
					// is the total data width. Every grouping with a subtotal then gets a cell in
					// that last column on its own header row, with a MatrixSubtotal component as
					// the cell's DesignatedItem.
					if (group.DynamicColumns.Subtotal != null &&
						group.DynamicColumns.Subtotal.ReportItems.Count > 0)
					{
						if (numberOfColumnsAdded < numberOfColumns)
						{
							_matrixColumns[numberOfColumnsAdded] = host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn;
							_matrixColumns[numberOfColumnsAdded].Initialize(ReportItem, numberOfColumnsAdded);
							numberOfColumnsAdded++;
							_columnWidths.Add(dataCellWidth);
						}
						CellRegion subtotalCell = this.CreateGridCell(group.DynamicColumns.Subtotal, index, 1, numberOfColumnsAdded - 1, 1);
						MatrixSubtotal item = host.CreateComponent(typeof(MatrixSubtotal)) as MatrixSubtotal;
						item.Initialize(ReportItem, group.DynamicColumns.Subtotal);
						subtotalCell.DesignatedItem = item;
						subtotalCell.CellDesignation = CellRegion.Designation.Subtotal;
						cells.Add(subtotalCell);
					}
				}
				index++;
			}

			// Row grouping
			int row = 0;
			// row is the header column of the current row grouping. Static rows give one cell
			// each, starting at grid row ColumnGroupings.Count. A dynamic grouping gives one cell
			// that spans all matrix rows.
			foreach (PageReportModel.RowGrouping group in ReportItem.RowGroupings)
			{
				if (group.StaticRows != null && group.StaticRows.Count > 0)
				{
					for (int i = 0; i < group.StaticRows.Count; i++)
					{
						cells.Add(group.StaticRows[i], i + ReportItem.ColumnGroupings.Count, 1, row, 1);
					}
				}
				else
				{
					if (group.DynamicRows == null)
						continue;

					cells.Add(group.DynamicRows, ReportItem.ColumnGroupings.Count, ReportItem.MatrixRows.Count, row, 1);
				}
				row++;
			}
			// index carries on from the column-grouping pass and serves as the grid row of each
			// matrix row. matrixCellRow serves as the grid column of each cell and starts just
			// after the row-grouping columns. With 2 column groupings and 1 row grouping, the
			// first matrix row's cells land on row 2, at columns 1, 2 and so on.
			foreach (PageReportModel.MatrixRow matrixRow in ReportItem.MatrixRows)
			{
				int matrixCellRow = row;
				foreach (PageReportModel.MatrixCell matrixCell in matrixRow.MatrixCells)
				{
					cells.Add(matrixCell, index, 1, matrixCellRow, 1);
					matrixCellRow++;
				}
				index++;
			}

			if (GetHasSubtotalRow())
			{
				row = 0;
				foreach (PageReportModel.RowGrouping group in ReportItem.RowGroupings)
				{
					if (group.DynamicRows != null &&
						group.DynamicRows.Subtotal != null &&
						group.DynamicRows.Subtotal.ReportItems.Count > 0)
					{
						// As with the subtotal column, only the first row grouping with a subtotal
						// adds the row, and its height is the total data height. Each grouping's
						// subtotal cell sits on that last row, in the grouping's own header
						// column.
						if (numberOfRowsAdded < numberOfRows)
						{
							_matrixRows[numberOfRowsAdded] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
							_matrixRows[numberOfRowsAdded].Initialize(ReportItem, numberOfRowsAdded);
							numberOfRowsAdded++;
							_rowHeights.Add(dataCellHeight);
						}
						CellRegion subtotalCell = CreateGridCell(group.DynamicRows.Subtotal, numberOfRowsAdded - 1, 1, row, 1);
						MatrixSubtotal item = host.CreateComponent(typeof(MatrixSubtotal)) as MatrixSubtotal;
						item.Initialize(ReportItem, group.DynamicRows.Subtotal);
						subtotalCell.DesignatedItem = item;
						subtotalCell.CellDesignation = CellRegion.Designation.Subtotal;
						cells.Add(subtotalCell);
					}
					row++;
				}
			}
		}

		/// <summary>
		/// Fits _columnWidths and _rowHeights to the control's current size, raises any entry below
		/// its component's minimum, and can write the result back to the model. It then caches the
		/// totals as ActualComponentSize. fromDesigner true means the sizes come from the grid;
		/// false means they come from the model. ensureLoaded true keeps the existing lists.
		/// </summary>
		private void UpdateGridAdapter(bool fromDesigner, bool ensureLoaded)
		{
			var zeroLen = DesignerCultureService.ZeroLength;

			PageReportModel.Length maxWidth = zeroLen;
			// When called from the designer, the target is the current sum of the column widths. A
			// zero sum, or a call from the model, uses the report item's Width instead.
			if (fromDesigner)
			{
				if (_columnWidths != null)
				{
					maxWidth = _columnWidths.Aggregate(maxWidth, (ap, aq) => ap + aq);
				}
			}
			if (maxWidth == zeroLen)
			{
				maxWidth = ReportItem.Width;
			}

			var parentCellWidth = PageReportModel.Length.Empty;
			bool forceParentReportItemWidthChanged = false;
			// Inside a grid parent, the parent cell's width is the width the matrix must fill.
			if (IsParentGrid)
			{
				GetParentCellSize(out parentCellWidth, out _);
			}

			// Total of all matrix column widths after CalculateWidth. It is compared with the
			// parent cell width to decide whether to scale the columns or to force a write-back.
			PageReportModel.Length columnsSizesummary = PageReportModel.Length.Empty;
			for (int i = 0; i < ReportItem.MatrixColumns.Count; i++)
			{
				columnsSizesummary += ConversionService.CalculateWidth(
					ReportItem.Width, ActualComponentSize.Width, ReportItem.MatrixColumns[i].Width, fromDesigner);
			}

			// The width list is rebuilt only when the target width differs from the displayed
			// width, or when the matrix is inside a grid parent and the parent cell's width
			// differs from the model's width.
			if (!ensureLoaded &&
				((ConversionService.ToDisplayWidth(maxWidth) != ActualComponentSize.Width) || (IsParentGrid && (parentCellWidth != ReportItem.Width))))
			{
				_columnWidths = new List<PageReportModel.Length>();
				PageReportModel.Length actualWidth = zeroLen;

				foreach (var rowGrouping in ReportItem.RowGroupings)
				{
					PageReportModel.Length width = ConversionService.CalculateWidth(ReportItem.Width, ActualComponentSize.Width, rowGrouping.Width, fromDesigner);
					_columnWidths.Add(width);
					actualWidth += width;
				}

				// Without a subtotal column, the last matrix column is left out of the loop. Its
				// entry becomes the remainder appended below. Example: item 5in, one row grouping
				// of 1in, matrix columns of 1in and 2in (assuming CalculateWidth returns them
				// unchanged) give [1in, 1in, 3in].
				var hasSubtotalColumn = GetHasSubtotalColumn();
				var columnsCount = ReportItem.MatrixColumns.Count;
				if (!hasSubtotalColumn)
				{
					columnsCount -= 1;
				}

				for (int i = 0; i < columnsCount; i++)
				{
					PageReportModel.Length width = ConversionService.CalculateWidth(ReportItem.Width, ActualComponentSize.Width, ReportItem.MatrixColumns[i].Width, fromDesigner);
					_columnWidths.Add(width);
					actualWidth += width;
				}

				if (IsParentGrid)
				{
					maxWidth = parentCellWidth - actualWidth;

					// When the parent cell is narrower than the columns, every entry is scaled by
					// parent width divided by column total. Example: a 4in cell and 5in of columns
					// give a factor of 0.8, so a 1in column becomes 0.8in. The remainder is then
					// recomputed from the scaled sum.
					if (parentCellWidth.ToTwips() < columnsSizesummary.ToTwips())
					{
						var coef = parentCellWidth.ToTwips() / columnsSizesummary.ToTwips();
						var resizedWidth = PageReportModel.Length.Empty;
						for (int i = 0; i < _columnWidths.Count; i++)
						{
							var oldWidth = _columnWidths[i];
							var newWidth = PageReportModel.Length.FromTwips(oldWidth.ToTwips() * coef, oldWidth.OriginalUnit);
							_columnWidths[i] = newWidth;
							resizedWidth += newWidth;
						}
						maxWidth = parentCellWidth - resizedWidth;
					}
					// A grid parent always forces the widths to be written back and a notification
					// to be raised further down.
					forceParentReportItemWidthChanged = true;
				}
				else
				{
					// Outside a grid parent, the remainder is the display width converted back to
					// design units (for designer calls) or the model width, minus the widths
					// already listed.
					var widthInDesignSurfaceOrientation = ConversionService.DisplayXToDesignX(ActualComponentSize.Width, maxWidth.OriginalUnit);
					maxWidth = (fromDesigner ? widthInDesignSurfaceOrientation : ReportItem.Width) - actualWidth;
				}

				// A negative remainder, which happens when the listed columns already exceed the
				// target, is stored as zero.
				if (maxWidth < zeroLen)
					maxWidth = zeroLen;
				_columnWidths.Add(maxWidth);
			}
			else if (IsParentGrid && parentCellWidth.ToTwips() != columnsSizesummary.ToTwips())
			{
				forceParentReportItemWidthChanged = true;
			}

			// Heights follow the same pattern as widths, except that there is no grid-parent
			// scaling. Without a subtotal row, the last matrix row's height is the remainder after
			// the header and earlier data rows.
			PageReportModel.Length maxHeight = zeroLen;
			if (fromDesigner)
			{
				if (_rowHeights != null)
				{
					maxHeight = _rowHeights.Aggregate(maxHeight, (ay, ba) => ay + ba);
				}
			}
			if (maxHeight == zeroLen)
			{
				maxHeight = ReportItem.Height;
			}
			if (!ensureLoaded)
			{
				if (ConversionService.ToDisplayHeight(maxHeight) != ActualComponentSize.Height)
				{
					_rowHeights = new List<PageReportModel.Length>();
					PageReportModel.Length actualHeight = zeroLen;

					foreach (var columnGrouping in ReportItem.ColumnGroupings)
					{
						PageReportModel.Length height = ConversionService.CalculateHeight(ReportItem.Height, ActualComponentSize.Height, columnGrouping.Height, fromDesigner);
						_rowHeights.Add(height);
						actualHeight += height;
					}
					var rowsCount = ReportItem.MatrixRows.Count;
					if (!GetHasSubtotalRow())
					{
						rowsCount -= 1;
					}
					for (int i = 0; i < rowsCount; i++)
					{
						PageReportModel.Length height = ConversionService.CalculateHeight(ReportItem.Height, ActualComponentSize.Height, ReportItem.MatrixRows[i].Height, fromDesigner);
						_rowHeights.Add(height);
						actualHeight += height;
					}

					var heightInDesignSurfaceOrientation = ConversionService.DisplayYToDesignY(ActualComponentSize.Height, maxHeight.OriginalUnit);
					maxHeight = (fromDesigner ? heightInDesignSurfaceOrientation : ReportItem.Height) - actualHeight;

					if (maxHeight < zeroLen)
						maxHeight = zeroLen;
					_rowHeights.Add(maxHeight);
				}
			}

			// Any entry below its component's minimum is raised to that minimum. The amount added
			// is summed as the deficit, which is taken back from other entries below so that the
			// total stays the same.
			var columnMinimalWidths = new PageReportModel.Length[_matrixColumns.Length];
			var rowMinimalHeights = new PageReportModel.Length[_matrixRows.Length];

			var widthDiff = zeroLen;
			var heightDiff = zeroLen;
			for (int i = 0; i < columnMinimalWidths.Length; i++)
			{
				columnMinimalWidths[i] = _matrixColumns[i].GetMinWidth();

				if (_columnWidths[i] >= columnMinimalWidths[i])
					continue;

				widthDiff += columnMinimalWidths[i] - _columnWidths[i];
				_columnWidths[i] = columnMinimalWidths[i];
			}
			for (int i = 0; i < rowMinimalHeights.Length; i++)
			{
				rowMinimalHeights[i] = _matrixRows[i].GetMinHeight();

				if (_rowHeights[i] >= rowMinimalHeights[i])
					continue;

				heightDiff += rowMinimalHeights[i] - _rowHeights[i];
				_rowHeights[i] = rowMinimalHeights[i];
			}

			// The whole deficit is subtracted from the first column that is above its minimum. If
			// that pushes it below the minimum, it is clamped and the shortfall carries on to the
			// next column. Example: minimums of 1in each and widths [0.5, 3, 2] become [1, 2.5,
			// 2], and the total stays 5.5in.
			if (DesignerHelpers.ApproxGreater(widthDiff, PageReportModel.Length.Zero))
			{
				for (int i = 0; i < columnMinimalWidths.Length; i++)
				{
					if (_columnWidths[i] <= columnMinimalWidths[i])
						continue;

					_columnWidths[i] -= widthDiff;
					if (_columnWidths[i] >= columnMinimalWidths[i])
						break;
					widthDiff = columnMinimalWidths[i] - _columnWidths[i];
					_columnWidths[i] = columnMinimalWidths[i];
				}
			}

			if (DesignerHelpers.ApproxGreater(heightDiff, PageReportModel.Length.Zero))
			{
				for (int i = 0; i < rowMinimalHeights.Length; i++)
				{
					if (_rowHeights[i] <= rowMinimalHeights[i])
						continue;

					_rowHeights[i] -= heightDiff;
					if (_rowHeights[i] >= rowMinimalHeights[i])
						break;
					heightDiff = rowMinimalHeights[i] - _rowHeights[i];
					_rowHeights[i] = rowMinimalHeights[i];
				}
			}

			// The components, and through them the model, are updated only when the sizes come
			// from the model, when a grid parent forces it, or when the glyph cannot be moved. A
			// user drag on a movable glyph leaves the model alone here.
			if (!fromDesigner || forceParentReportItemWidthChanged || (ControlGlyph != null && ControlGlyph.Behavior != null && !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph)))
			{
				int minCount = Math.Min(_matrixColumns.Length, _columnWidths.Count);
				for (int i = 0; i < minCount; i++)
				{
					_matrixColumns[i].SetWidth(_columnWidths[i]);
				}
				minCount = Math.Min(_matrixRows.Length, _rowHeights.Count);
				for (int i = 0; i < minCount; i++)
				{
					_matrixRows[i].SetHeight(_rowHeights[i]);
				}
				if (forceParentReportItemWidthChanged)
				{
					NotificationService.ForceOnComponentsChanged(this,
						NotificationService.EmptyComponentChangedEventArgs);
				}
			}

			// The cached size is the sum of the final lists. ActualComponentSize keeps this value
			// only while an undo runs; otherwise its setter stores Size.
			var totalWidth = zeroLen;
			var totalHeight = zeroLen;
			totalWidth = _columnWidths.Aggregate(totalWidth, (bb, by) => bb + by);
			totalHeight = _rowHeights.Aggregate(totalHeight, (ca, cb) => ca + cb);
			ActualComponentSize = new Size(ConversionService.ToDisplayWidth(totalWidth), ConversionService.ToDisplayHeight(totalHeight));
		}

		/// <summary>
		/// Outside an undo, this always reflects Size. During an undo it returns the value stored
		/// during the undo, as long as that value is not empty, so the size calculations use it
		/// instead of Size.
		/// </summary>
		private Size ActualComponentSize
		{
			get
			{
				return (UndoService.UndoInProgress && !_actualComponentSize.IsEmpty) ? _actualComponentSize : Size;
			}
			set
			{
				_actualComponentSize = UndoService.UndoInProgress ? value : Size;
			}
		}

		/// <summary>
		/// The first matching test wins. No grid selection gives the matrix context. A selected row
		/// or column component gives the row or column context. Otherwise the type of the selected
		/// cell decides, and data cells fall through to the cell context.
		/// </summary>
		Guid IGridDesigner.GetUIContext()
		{
			if (((IGridDesigner)this).GetSelection().IsEmpty)
				return UIContexts.MatrixUIContext;

			if (SelectionService.PrimarySelection is MatrixRow)
				return UIContexts.MatrixRowUIContext;

			if (SelectionService.PrimarySelection is MatrixColumn)
				return UIContexts.MatrixColumnUIContext;

			if (IsDynamicRowGroupCell())
				return UIContexts.MatrixDynaRowGroupUIContext;

			if (IsDynamicColumnGroupCell())
				return UIContexts.MatrixDynaColumnGroupUIContext;

			if (IsStaticRowGroupCell())
				return UIContexts.MatrixStaticRowGroupUIContext;

			if (IsStaticColumnGroupCell())
				return UIContexts.MatrixStaticColumnGroupUIContext;

			return UIContexts.MatrixCellUIContext;
		}

		/// <summary>
		/// Resizes one row. The new height is never below the larger of totalChange and the grid's
		/// minimum cell height. The list entry is updated from the component so the two stay equal.
		/// </summary>
		private void IncreaseRowHeightInternal(int row, PageReportModel.Length change, PageReportModel.Length totalChange)
		{
			var matrixRow = ((IGridDesigner)this).GetComponentForRow(row) as MatrixRow;
			if (matrixRow == null)
				return;

			PageReportModel.Length minSize = (totalChange > DesignerCultureService.GridUIMinCellSize.Height) ? totalChange : DesignerCultureService.GridUIMinCellSize.Height;
			var hasParentRowSize = false;
			// This applies when the list has a trailing entry beyond the header and matrix rows,
			// and the row sits between the headers and that entry. A growing change is then split:
			// half goes to the row and half to the trailing entry. Example: +0.4in gives the row
			// 0.2in and the trailing entry 0.2in.
			if (_rowHeights.Count > (ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count)
				&& row >= ReportItem.ColumnGroupings.Count
				&& row < _rowHeights.Count - 1)
			{
				if (totalChange >= PageReportModel.Length.Zero)
				{
					change = PageReportModel.Length.FromTwips(change.ToTwips() / 2, change.OriginalUnit);
				}

				hasParentRowSize = true;
			}
			PageReportModel.Length rowHeight = (matrixRow.Height + change);
			matrixRow.SetHeight((rowHeight < minSize ? minSize : rowHeight));
			if (_rowHeights != null && row >= 0 && row < _rowHeights.Count)
			{
				_rowHeights[row] = matrixRow.Height;
				if (hasParentRowSize)
				{
					rowHeight = (_rowHeights[_rowHeights.Count - 1] + change);
					_rowHeights[_rowHeights.Count - 1] = rowHeight;
				}
			}
		}

		/// <summary>
		/// Inside a grid parent, the resize is handed to the shared helper, with getters for the
		/// row component and its height. Indexes past the list are ignored. Shrinking a set that
		/// ends on the last row and does not start at row 0 uses the helper's true mode. Any other
		/// set that includes the last row is ignored.
		/// </summary>
		void IGridDesigner.IncreaseRowsHeight(ICollection rows, PageReportModel.Length change, PageReportModel.Length totalChange)
		{
			if (rows == null || rows.Count == 0)
			{
				return;
			}

			if (IsParentGrid)
			{
				if (_rowHeights != null)
				{
					Func<int, GridRowColumn> getGridRowColumnByRowIndex = (int rowindex) =>
					{
						var matrixRow = ((IGridDesigner)this).GetComponentForRow(rowindex) as MatrixRow;
						return matrixRow;
					};
					Func<GridRowColumn, PageReportModel.Length> getHeightMethod = (GridRowColumn rowColumn) =>
					{
						var matrixRow = rowColumn as MatrixRow;
						if (matrixRow == null) return PageReportModel.Length.Empty;
						return matrixRow.Height;
					};

					PageReportModel.Length minCellSize = (totalChange > DesignerCultureService.GridUIMinCellSize.Height) ? totalChange : DesignerCultureService.GridUIMinCellSize.Height;
					int minIndex = rows.Cast<int>().Min();
					int maxIndex = rows.Cast<int>().Max();
					if (maxIndex >= _rowHeights.Count)
					{
						return;
					}
					if ((maxIndex == (_rowHeights.Count - 1)) && (minIndex > 0) && (change.ToTwips() < 0))
					{
						DesignerHelpers.ResizeColumnsRowsSet(rows, change, totalChange, minCellSize, true,
							getGridRowColumnByRowIndex, getHeightMethod, IncreaseRowHeightInternal);
					}
					else if (maxIndex < (_rowHeights.Count - 1))
					{
						DesignerHelpers.ResizeColumnsRowsSet(rows, change, totalChange, minCellSize, false,
							getGridRowColumnByRowIndex, getHeightMethod, IncreaseRowHeightInternal);
					}
					return;
				}
			}

			// Outside a grid parent, each row is resized on its own. The loop stops at the first
			// index that has no row component.
			foreach (int rowIndex in rows)
			{
				var matrixRow = ((IGridDesigner)this).GetComponentForRow(rowIndex) as MatrixRow;
				if (matrixRow == null)
					return;

				IncreaseRowHeightInternal(rowIndex, change, totalChange);
			}
		}

		/// <summary>
		/// Column counterpart of IncreaseRowHeightInternal. The same minimum applies, and the same
		/// half split with the trailing column entry when the column lies between the row-grouping
		/// columns and that entry.
		/// </summary>
		private void IncreaseColumnsWidthInternal(int col, PageReportModel.Length change, PageReportModel.Length totalChange)
		{
			var matrixColumn = ((IGridDesigner)this).GetComponentForColumn(col) as MatrixColumn;
			if (matrixColumn == null)
				return;

			PageReportModel.Length minSize = (totalChange > DesignerCultureService.GridUIMinCellSize.Width) ? totalChange : DesignerCultureService.GridUIMinCellSize.Width;
			var hasParentColumnSize = false;
			if (_columnWidths.Count > (ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count)
				&& col >= ReportItem.RowGroupings.Count
				&& col < _columnWidths.Count - 1)
			{
				if (totalChange >= PageReportModel.Length.Zero)
				{
					change = PageReportModel.Length.FromTwips(change.ToTwips() / 2, change.OriginalUnit);
				}

				hasParentColumnSize = true;
			}
			PageReportModel.Length columnWidth = (matrixColumn.Width + change);
			matrixColumn.SetWidth((columnWidth < minSize ? minSize : columnWidth));
			if (_columnWidths != null && col >= 0 && col < _columnWidths.Count)
			{
				_columnWidths[col] = matrixColumn.Width;
				if (hasParentColumnSize)
				{
					columnWidth = (_columnWidths[_columnWidths.Count - 1] + change);
					_columnWidths[_columnWidths.Count - 1] = columnWidth;
				}
			}
		}

		/// <summary>
		/// Column counterpart of IncreaseRowsHeight. It follows the same grid-parent rules and
		/// hands the work to the shared helper.
		/// </summary>
		void IGridDesigner.IncreaseColumnsWidth(ICollection cols, PageReportModel.Length change, PageReportModel.Length totalChange)
		{
			if (cols == null || cols.Count == 0)
			{
				return;
			}

			if (IsParentGrid)
			{
				if (_columnWidths != null)
				{
					Func<int, GridRowColumn> getGridRowColumnByColumnIndex = (int columnindex) =>
					{
						var matrixColumn = ((IGridDesigner)this).GetComponentForColumn(columnindex) as MatrixColumn;
						return matrixColumn;
					};
					Func<GridRowColumn, PageReportModel.Length> getWidthMethod = (GridRowColumn rowColumn) =>
					{
						var matrixColumn = rowColumn as MatrixColumn;
						if (matrixColumn == null) return PageReportModel.Length.Empty;
						return matrixColumn.Width;
					};

					PageReportModel.Length minCellSize = (totalChange > DesignerCultureService.GridUIMinCellSize.Width) ? totalChange : DesignerCultureService.GridUIMinCellSize.Width;
					int minIndex = cols.Cast<int>().Min();
					int maxIndex = cols.Cast<int>().Max();
					if (maxIndex >= _columnWidths.Count)
					{
						return;
					}
					if ((maxIndex == (_columnWidths.Count - 1)) && (minIndex > 0) && (change.ToTwips() < 0))
					{
						DesignerHelpers.ResizeColumnsRowsSet(cols, change, totalChange, minCellSize, true,
							getGridRowColumnByColumnIndex, getWidthMethod, IncreaseColumnsWidthInternal);
					}
					else if (maxIndex < (_columnWidths.Count - 1))
					{
						DesignerHelpers.ResizeColumnsRowsSet(cols, change, totalChange, minCellSize, false,
							getGridRowColumnByColumnIndex, getWidthMethod, IncreaseColumnsWidthInternal);
					}
					return;
				}
			}

			foreach (int colIndex in cols)
			{
				var matrixColumn = ((IGridDesigner)this).GetComponentForColumn(colIndex) as MatrixColumn;
				if (matrixColumn == null)
					return;

				IncreaseColumnsWidthInternal(colIndex, change, totalChange);
			}
		}

		/// <summary>
		/// Sizing is allowed only while the glyph can be moved, and only for header and matrix
		/// columns. The trailing subtotal or remainder column cannot be dragged.
		/// </summary>
		bool IGridDesigner.CanSizeColumn(int col)
		{
			if (ControlGlyph == null || ControlGlyph.Behavior == null || !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
				return false;

			return col < (ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count);
		}

		bool IGridDesigner.CanSizeRow(int row)
		{
			if (ControlGlyph == null || ControlGlyph.Behavior == null || !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
				return false;

			return row < (ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count);
		}

		/// <summary>
		/// Puts item into the model collection behind the cell and makes its designer the cell's
		/// designer. A subtotal cell accepts only a text box. The old item is destroyed first,
		/// fully when the type or name changes. Invalid static indexes make it return false inside
		/// the transaction.
		/// </summary>
		bool IGridDesigner.AssignReportItemToCell(PageReportModel.ReportItem item, CellRegion cell)
		{
			if (item == null || cell == null || cell.Designer == null)
				return false;

			if ((cell.CellDesignation == CellRegion.Designation.Subtotal) && !(item is PageReportModel.TextBox))
				return false;

			StartTransaction();
			try
			{
				Controls.Remove(cell.Designer);

				MatrixCellType cellType = GetCellType(cell);
				// Passed to DestroyRecursively to say whether the incoming item is a different
				// type or name from the one it replaces.
				bool itemChanged = (cell.Designer.Component.GetType() != item.GetType()) || ((cell.Designer.Component as PageReportModel.ReportItem).Name != item.Name);
				DesignerHelpers.DestroyRecursively(GetDesignerHost(), cell.Designer.Component as PageReportModel.ReportItem, null, itemChanged);

				PageReportModel.ReportItemCollection collection;

				// Grid positions map back to model indexes. Column headers are indexed by
				// FirstRow, and static or data columns by FirstColumn minus RowGroupings.Count.
				// Example: 1 row grouping, 2 column groupings, cell at row 3 and column 2 maps to
				// MatrixRows[1].MatrixCells[1].
				if (cellType == MatrixCellType.Corner)
				{
					collection = ReportItem.Corner.ReportItems;
				}
				else if (cellType == MatrixCellType.DynamicColumnGroup)
				{
					int rowIndex = cell.FirstRow;
					collection = ReportItem.ColumnGroupings[rowIndex].DynamicColumns.ReportItems;
				}
				else if (cellType == MatrixCellType.DynamicRowGroup)
				{
					int colIndex = cell.FirstColumn;
					collection = ReportItem.RowGroupings[colIndex].DynamicRows.ReportItems;
				}
				else if (cellType == MatrixCellType.StaticColumnGroup)
				{
					int colIndex = cell.FirstColumn - ReportItem.RowGroupings.Count;
					int rowIndex = cell.FirstRow;
					if (ReportItem.ColumnGroupings[rowIndex].StaticColumns == null ||
						ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count < colIndex)
						return false;
					collection = ReportItem.ColumnGroupings[rowIndex].StaticColumns[colIndex].ReportItems;
				}
				else if (cellType == MatrixCellType.StaticRowGroup)
				{
					int colIndex = cell.FirstColumn;
					int rowIndex = cell.FirstRow - ReportItem.ColumnGroupings.Count;
					if (ReportItem.RowGroupings[colIndex].StaticRows == null ||
						ReportItem.RowGroupings[colIndex].StaticRows.Count < rowIndex)
						return false;
					collection = ReportItem.RowGroupings[colIndex].StaticRows[rowIndex].ReportItems;
				}
				else if (cellType == MatrixCellType.Details)
				{
					int rowIndex = cell.FirstRow - ReportItem.ColumnGroupings.Count;
					int colIndex = cell.FirstColumn - ReportItem.RowGroupings.Count;
					collection = ReportItem.MatrixRows[rowIndex].MatrixCells[colIndex].ReportItems;
				}
				else
				{
					return false;
				}

				// A cell holds exactly one item, so the collection is cleared before the new item
				// is sited and added.
				collection.Clear();
				DesignerHelpers.SiteReportComponent(GetDesignerHost(), item);
				collection.Add(item);

				var itemDesigner = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;
				cell.Designer = itemDesigner;
				Controls.Add(itemDesigner);

				TypeDescriptor.Refresh(item);
				// The row and column components are rebuilt after the new designer is in place.
				ReinitializeRowAndColumn(cell);
			}
			finally
			{
				EndTransaction();
			}

			return true;
		}

		/// <summary>
		/// Handles a data field dropped on a cell. An image cell only has its binding adjusted, and
		/// the method returns false. Otherwise only text cells with report data are handled.
		/// Default drops fill the cell; directional drops insert a static column, a static row or a
		/// group next to the cell.
		/// </summary>
		bool IGridDesigner.AssignDataToCell(DataObjectNavigator dataObject, CellRegion cell, CellRegion.DropInsertDirection insertDirection)
		{
			if (cell == null)
				return false;

			if (cell.Designer is ImageDesigner)
			{
				DesignerHelpers.AdjustDataBinding(cell.Designer, dataObject);
				return false;
			}

			var textDesigner = cell.Designer as TextItemDesigner;
			if (textDesigner == null ||
				dataObject == null ||
				dataObject.ObjectCategory != DataObjectNavigator.Category.ReportData)
				return false;

			MatrixCellType cellType = GetCellType(cell);
			// The corner and data cells are treated as detail cells when the field expression is
			// built.
			bool isDetailsCell = (cellType == MatrixCellType.Details || cellType == MatrixCellType.Corner);

			string datasetName;
			string dataElementName;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo fieldName;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value =
					DesignerHelpers.GetFieldValue(ReportItem, dataObject, isDetailsCell, false, out fieldName, out datasetName, out dataElementName);

			// A Default drop sets the dataset name if the matrix has none. It gives an empty
			// dynamic group the field's expression and a name built from the field, then sets the
			// text box's Value and DataElementName, all in one transaction.
			if (insertDirection == CellRegion.DropInsertDirection.Default)
			{
				StartTransaction();
				try
				{
					if (string.IsNullOrEmpty(ReportItem.DataSetName))
					{
						SetShadowProperty("DataSetName", datasetName);
					}
					if (cellType == MatrixCellType.DynamicColumnGroup)
					{
						PageReportModel.Grouping g = ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns.Grouping;
						if (g != null)
						{
							IList<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> exprList = g.GroupExpressions;
							// A group counts as empty when it has no expressions, or exactly one
							// expression that is empty. Groups that already have expressions keep
							// them and only the cell's value changes.
							if (exprList == null ||
								exprList.Count == 0 ||
								(exprList.Count == 1 && DesignerHelpers.IsEmptyExpression(exprList[0])))
							{
								g.Name = GetDefaultColumnGroupName((string)fieldName);
								if (exprList != null)
								{
									exprList.Clear();
									exprList.Add(value);
								}
							}
						}
					}
					else if (cellType == MatrixCellType.DynamicRowGroup)
					{
						PageReportModel.Grouping g = ReportItem.RowGroupings[cell.FirstColumn].DynamicRows.Grouping;
						if (g != null)
						{
							IList<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> exprList = g.GroupExpressions;
							if (exprList == null ||
								exprList.Count == 0 ||
								(exprList.Count == 1 && DesignerHelpers.IsEmptyExpression(exprList[0])))
							{
								g.Name = GetDefaultColumnGroupName((string)fieldName);
								if (exprList != null)
								{
									exprList.Clear();
									exprList.Add(value);
								}
							}
						}
					}
					textDesigner.SetShadowProperty("Value", value);
					textDesigner.SetShadowProperty("DataElementName", dataElementName);
				}
				finally
				{
					EndTransaction();
				}

				return true;
			}

			if (cellType == MatrixCellType.Details)
			{
				// Model indexes of the cell. Left inserts before the cell's column and Right after
				// it; Top inserts before the cell's row and Bottom after it.
				int colIndex = cell.FirstColumn - ReportItem.RowGroupings.Count;
				int rowIndex = cell.FirstRow - ReportItem.ColumnGroupings.Count;

				if (insertDirection == CellRegion.DropInsertDirection.Left ||
					insertDirection == CellRegion.DropInsertDirection.Right)
				{
					// Insert new static column with the specified expression
					InsertStaticColumn(insertDirection == CellRegion.DropInsertDirection.Left ? colIndex : colIndex + 1,
						fieldName, rowIndex, value, datasetName);
				}
				else
				{
					// Insert new static row with the specified expression
					InsertStaticRow(insertDirection == CellRegion.DropInsertDirection.Top ? rowIndex : rowIndex + 1,
						fieldName, colIndex, value, datasetName);
				}
			}
			else if (cellType == MatrixCellType.DynamicColumnGroup ||
					cellType == MatrixCellType.StaticColumnGroup)
			{
				// Insert new column group
				InsertColumnGroup(insertDirection == CellRegion.DropInsertDirection.Top ? cell.FirstRow : cell.FirstRow + 1,
					value, fieldName, datasetName, true);
			}
			else if (cellType == MatrixCellType.DynamicRowGroup ||
					cellType == MatrixCellType.StaticRowGroup)
			{
				// Insert new row group
				InsertRowGroup(insertDirection == CellRegion.DropInsertDirection.Left ? cell.FirstColumn : cell.FirstColumn + 1,
					value, fieldName, datasetName, true);
			}
			return true;
		}

		/// <summary>
		/// Decides how a drop on a cell is applied. The corner and empty text cells take the field
		/// in place (Default). Column headers split at half the height (Top or Bottom), and row
		/// headers split at half the width (Left or Right).
		/// </summary>
		CellRegion.DropInsertDirection IGridDesigner.GetDropInsertDirection(CellRegion cell, Point mousePos, Point startPos)
		{
			MatrixCellType cellType = GetCellType(cell);
			if (cellType == MatrixCellType.Corner)
			{
				return CellRegion.DropInsertDirection.Default;
			}

			var textDesigner = cell.Designer as TextItemDesigner;
			if (textDesigner == null || DesignerHelpers.IsEmptyExpression((textDesigner.ReportItem).Value))
			{
				return CellRegion.DropInsertDirection.Default;
			}

			if (cellType == MatrixCellType.DynamicColumnGroup ||
				cellType == MatrixCellType.StaticColumnGroup)
			{
				return (new Rectangle(textDesigner.ControlGlyph.Bounds.Location, new Size(textDesigner.ControlGlyph.Bounds.Width, textDesigner.ControlGlyph.Bounds.Height / 2)).Contains(mousePos)
					? CellRegion.DropInsertDirection.Top : CellRegion.DropInsertDirection.Bottom);
			}

			if (cellType == MatrixCellType.DynamicRowGroup ||
				cellType == MatrixCellType.StaticRowGroup)
			{
				return (new Rectangle(textDesigner.ControlGlyph.Bounds.Location, new Size(textDesigner.ControlGlyph.Bounds.Width / 2, textDesigner.ControlGlyph.Bounds.Height)).Contains(mousePos)
					? CellRegion.DropInsertDirection.Left : CellRegion.DropInsertDirection.Right);
			}

			// For data cells, a known drag start chooses the axis with the larger movement, and
			// the direction follows the sign of that movement.
			if (!startPos.IsEmpty && startPos != mousePos)
			{
				if (Math.Abs(mousePos.X - startPos.X) > Math.Abs(mousePos.Y - startPos.Y))
				{
					return (mousePos.X <= startPos.X ? CellRegion.DropInsertDirection.Left : CellRegion.DropInsertDirection.Right);
				}
				return (mousePos.Y <= startPos.Y ? CellRegion.DropInsertDirection.Top : CellRegion.DropInsertDirection.Bottom);
			}

			// Without a drag vector, the nearest edge wins. Example: bounds 0–100 by 0–40 and
			// mouse at (90, 20) give deltaW = 10 and deltaH = 20, so the split is horizontal, and
			// 90 is past the middle, so the result is Right.
			int deltaW = Math.Min(mousePos.X - textDesigner.ControlGlyph.Bounds.Left, textDesigner.ControlGlyph.Bounds.Right - mousePos.X);
			int deltaH = Math.Min(mousePos.Y - textDesigner.ControlGlyph.Bounds.Top, textDesigner.ControlGlyph.Bounds.Bottom - mousePos.Y);
			if (deltaW < deltaH)
			{
				return ((mousePos.X - textDesigner.ControlGlyph.Bounds.Left) <= (textDesigner.ControlGlyph.Bounds.Right - mousePos.X)
					? CellRegion.DropInsertDirection.Left : CellRegion.DropInsertDirection.Right);
			}
			return ((mousePos.Y - textDesigner.ControlGlyph.Bounds.Top) <= (textDesigner.ControlGlyph.Bounds.Bottom - mousePos.Y)
					? CellRegion.DropInsertDirection.Top : CellRegion.DropInsertDirection.Bottom);
		}

		/// <summary>
		/// A cell counts as selected when either its item or its subtotal component is selected.
		/// Rows and columns count as selected when their components are.
		/// </summary>
		CellSelection IGridDesigner.GetSelection()
		{
			var selectedCells = new List<CellRegion>();
			foreach (CellRegion cell in ((IGridDesigner)this).Cells)
			{
				if (cell != null &&
					cell.Designer != null &&
					cell.Designer.Component != null &&
					(SelectionService.GetComponentSelected(cell.Designer.Component) ||
					(cell.DesignatedItem != null && SelectionService.GetComponentSelected(cell.DesignatedItem))))
				{
					selectedCells.Add(cell);
				}
			}

			var selectedColumns = new List<int>();
			for (int i = 0; i < ((IGridDesigner)this).ColumnWidths.Count; i++)
			{
				if (SelectionService.GetComponentSelected(((IGridDesigner)this).GetComponentForColumn(i)))
				{
					selectedColumns.Add(i);
				}
			}
			var selectedRows = new List<int>();
			for (int i = 0; i < ((IGridDesigner)this).RowHeights.Count; i++)
			{
				if (SelectionService.GetComponentSelected(((IGridDesigner)this).GetComponentForRow(i)))
				{
					selectedRows.Add(i);
				}
			}

			List<CellRegion> fplDnDCells = null;
			if (DesignerHelpers.IsFplReport(Component))
			{
				var tmpList = new List<CellRegion>(selectedCells);
				// For FPL reports, every cell in a selected column or row is also collected. The
				// collected cells are reduced to distinct non-null cells whose item is a data
				// region, and passed on as the drag-and-drop cell list.
				tmpList.AddRange(selectedColumns.SelectMany((a) => { int column = a; return _matrixRows.Select((c, b) => cells.GetCell(b, column)); }));
				tmpList.AddRange(selectedRows.SelectMany((a) => { int row = a; return _matrixColumns.Select((c, b) => cells.GetCell(row, b)); }));
				fplDnDCells = tmpList.Distinct().Where(a => a != null && DesignerHelpers.IsDataRegionEx(a.Designer.ReportItem)).ToList();
			}
			return new CellSelection(selectedCells, selectedRows, selectedColumns, fplDnDCells);
		}

		object IGridDesigner.GetComponentForColumn(int column)
		{
			if (column < 0 || _matrixColumns == null || _matrixColumns.Length <= column)
				return null;
			return _matrixColumns[column];
		}

		object IGridDesigner.GetComponentForRow(int row)
		{
			if (row < 0 || _matrixRows == null || _matrixRows.Length <= row)
				return null;
			return _matrixRows[row];
		}

		/// <summary>
		/// Updates the grid from the designer's side. When neither cells nor a glyph exist yet, the
		/// grid controller is also reset. Inside a grid parent, the model size is then set to the
		/// parent cell's size.
		/// </summary>
		void IGridDesigner.Update()
		{
			bool deferedUpdate = (cells == null && ControlGlyph == null);
			UpdateGridAdapter(true, false);
			if (IsParentGrid)
			{
				PageReportModel.Length outerWidth, outerHeight;
				GetParentCellSize(out outerWidth, out outerHeight);
				ReportItem.Width = outerWidth;
				ReportItem.Height = outerHeight;
			}
			if (deferedUpdate)
			{
				if (gridUI != null)
				{
					gridUI.Reset(false);
				}
			}
		}

		/// <summary>
		/// This getter and the next two build the grid on first access. A caller gets the lists and
		/// cells without having to initialize anything first.
		/// </summary>
		IList<PageReportModel.Length> IGridDesigner.RowHeights
		{
			get
			{
				if (_rowHeights == null)
				{
					InitializeGridAdapter();
				}
				return _rowHeights;
			}
		}

		IList<PageReportModel.Length> IGridDesigner.ColumnWidths
		{
			get
			{
				if (_columnWidths == null)
				{
					InitializeGridAdapter();
				}
				return _columnWidths;
			}
		}

		ImageTextCaption IGridDesigner.GetRowHeaderImage(int row)
		{
			return ImageTextCaption.Empty;
		}

		CellRegionList IGridDesigner.Cells
		{
			get
			{
				if (cells == null)
				{
					InitializeGridAdapter();
				}

				return cells;
			}
		}

		/// <summary>
		/// With a cell selected, movement is handed to the grid controller. With a row selected, Up
		/// and Down move between row components, clamped at the ends, and Right selects the first
		/// cell on that row. Columns work the same way with Left, Right and Down. The method
		/// returns true for any key while a row or column is selected.
		/// </summary>
		bool IGridDesigner.MoveSelection(KeyEventArgs e)
		{
			CellSelection selectionCells = ((IGridDesigner)this).GetSelection();

			if (selectionCells.Cells != null && selectionCells.Cells.Length > 0)
			{
				return gridUI.MoveCellSelection(selectionCells.Cells[0], e);
			}

			if (selectionCells.Rows != null && selectionCells.Rows.Length > 0)
			{
				if (e.KeyCode == Keys.Up)
				{
					MatrixRow row = (selectionCells.Rows[0] > 0) ? _matrixRows[selectionCells.Rows[0] - 1]
						: _matrixRows[selectionCells.Rows[0]];

					SelectionService.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Down)
				{
					MatrixRow row = (selectionCells.Rows[0] < _matrixRows.Length - 1) ? _matrixRows[selectionCells.Rows[0] + 1]
						: _matrixRows[selectionCells.Rows[0]];

					SelectionService.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Right)
				{
					var cell = GetFirstRowCell(selectionCells.Rows[0]);
					if (cell != null && cell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}
				return true;
			}

			if (selectionCells.Columns != null && selectionCells.Columns.Length > 0)
			{
				if (e.KeyCode == Keys.Left)
				{
					MatrixColumn col = (selectionCells.Columns[0] > 0) ? _matrixColumns[selectionCells.Columns[0] - 1]
						: _matrixColumns[selectionCells.Columns[0]];

					SelectionService.SetSelectedComponents(new IComponent[] { col }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Right)
				{
					MatrixColumn col = (selectionCells.Columns[0] < _matrixColumns.Length - 1) ? _matrixColumns[selectionCells.Columns[0] + 1]
						: _matrixColumns[selectionCells.Columns[0]];

					SelectionService.SetSelectedComponents(new IComponent[] { col }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Down)
				{
					var cell = GetFirstColumnCell(selectionCells.Columns[0]);
					if (cell != null && cell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}
				return true;
			}
			return false;
		}
		#endregion

		#region Smart Panel
		/// <summary>
		/// The panel that CreateWizard builds. Command handlers set it and SelectedGroupIndex
		/// before ShowUI, and most set it back to HomePage afterwards.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { get; set; }

		internal int SelectedGroupIndex { get; private set; }

		public GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
		{
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.RowGrouping:
					return MatrixSmartPanelBuilder.BuildRowGroupingSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.ColumnGrouping:
					return MatrixSmartPanelBuilder.BuildColumnGroupingSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.Filters:
					return MatrixSmartPanelBuilder.BuildFiltersSmartPanel(this);
				default:
					return MatrixSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}

		/// <summary>
		/// Returns the selected cell, or the first cell in the list when no cell is selected. It
		/// returns null when the grid has no cells.
		/// </summary>
		private CellRegion GetCellForItemAdding()
		{
			if (GetSelectedCellType(out var cellItem) != MatrixCellType.Invalid)
				return cellItem;

			if (cells == null || cells.Count == 0)
				return null;

			return cells[0];
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Lines, including any type derived from Line, and tables of contents cannot be placed in
		/// a cell. Every other non-null type can.
		/// </summary>
		private static bool CanAccept(Type type)
		{
			return ((type != null) && !typeof(PageReportModel.Line).IsAssignableFrom(type) &&
				(type != typeof(PageReportModel.TableOfContents)));
		}

		/// <summary>
		/// Refuses library items when no report service is available. A local, non-remote item is
		/// refused for server reports, and a table of contents is refused by its type name.
		/// </summary>
		private bool CanAccept(LibraryItemInfo data)
		{
			var rep = GetService(typeof(PageReport)) as PageReport;
			if (rep == null)
				return (bool)new CompositionCapabilities(false);

			if (!data.IsRemote)
			{
				if (ServerReportChecker.IsServerReport(rep.Report))
					return (bool)new CompositionCapabilities(false);
			}

			return (bool)new CompositionCapabilities(data.Type != typeof(PageReportModel.TableOfContents).Name);
		}

		/// <summary>
		/// Header rows plus matrix rows, plus one when any row grouping has a subtotal. Example: 2
		/// column groupings, 3 matrix rows and two groupings with subtotals give 2 + 3 + 1 = 6,
		/// because all subtotals share one row.
		/// </summary>
		private int GetNumberOfRows()
		{
			int dataSubtotal = 0;
			foreach (PageReportModel.RowGrouping grouping in ReportItem.RowGroupings)
			{
				if ((grouping.DynamicRows.Subtotal != null) && (grouping.DynamicRows.Subtotal.ReportItems.Count > 0))
				{
					dataSubtotal = 1;
					break;
				}
			}
			return (ReportItem.ColumnGroupings.Count + ReportItem.MatrixRows.Count + dataSubtotal);
		}

		private int GetNumberOfColumns()
		{
			int dataSubtotal = 0;
			foreach (PageReportModel.ColumnGrouping grouping in ReportItem.ColumnGroupings)
			{
				if ((grouping.DynamicColumns.Subtotal != null) && (grouping.DynamicColumns.Subtotal.ReportItems.Count > 0))
				{
					dataSubtotal = 1;
					break;
				}
			}
			return (ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count + dataSubtotal);
		}

		/// <summary>
		/// True as soon as any row grouping has at least one static row. GetCellType uses it to
		/// decide whether to check each grouping.
		/// </summary>
		private bool HasStaticRowGroups
		{
			get
			{
				foreach (PageReportModel.RowGrouping grouping in ReportItem.RowGroupings)
				{
					if ((grouping.StaticRows != null) && (grouping.StaticRows.Count > 0))
					{
						return true;
					}
				}
				return false;
			}
		}

		private bool HasStaticColumnGroups
		{
			get
			{
				foreach (PageReportModel.ColumnGrouping grouping in ReportItem.ColumnGroupings)
				{
					if ((grouping.StaticColumns != null) && (grouping.StaticColumns.Count > 0))
					{
						return true;
					}
				}
				return false;
			}
		}

		private bool GetHasSubtotalColumn()
		{
			foreach (PageReportModel.ColumnGrouping grouping in ReportItem.ColumnGroupings)
			{
				if ((grouping.DynamicColumns.Subtotal != null) && (grouping.DynamicColumns.Subtotal.ReportItems.Count > 0))
				{
					return true;
				}
			}
			return false;
		}

		private bool GetHasSubtotalRow()
		{
			foreach (PageReportModel.RowGrouping grouping in ReportItem.RowGroupings)
			{
				if ((grouping.DynamicRows.Subtotal != null) && (grouping.DynamicRows.Subtotal.ReportItems.Count > 0))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first match in list order, which is the corner, then column headers, row
		/// headers, data cells and subtotals. The cell returned is the one that starts on the row.
		/// </summary>
		private CellRegion GetFirstRowCell(int row)
		{
			int rowIndex = row;
			return this.cells.Cast<CellRegion>().FirstOrDefault(b => b.FirstRow == rowIndex);
		}

		private CellRegion GetFirstColumnCell(int col)
		{
			int columnIndex = col;
			return this.cells.Cast<CellRegion>().FirstOrDefault(b => b.FirstColumn == columnIndex);
		}

		private PageReportModel.Length GetDataCellWidth()
		{
			var dataCellWidth = DesignerCultureService.ZeroLength;
			foreach (var col in ReportItem.MatrixColumns)
			{
				dataCellWidth += col.Width;
			}
			return dataCellWidth;
		}

		private PageReportModel.Length GetDataCellHeight()
		{
			var dataCellHeight = DesignerCultureService.ZeroLength;
			foreach (var row in ReportItem.MatrixRows)
			{
				dataCellHeight += row.Height;
			}
			return dataCellHeight;
		}

		internal MatrixCellType GetSelectedCellType()
		{
			return GetSelectedCellType(out var _);
		}

		/// <summary>
		/// Returns Invalid when the grid is not built, when there is no grid controller, or when
		/// the primary selection is not a report item held by a cell.
		/// </summary>
		private MatrixCellType GetSelectedCellType(out CellRegion cell)
		{
			cell = null;

			if (_matrixColumns == null || _matrixRows == null)
				return MatrixCellType.Invalid;

			if (gridUI == null)
				return MatrixCellType.Invalid;

			var item = SelectionService.PrimarySelection as PageReportModel.ReportItem;

			if (item == null)
				return MatrixCellType.Invalid;

			cell = gridUI.GetItemCell(item);
			if (cell == null)
				return MatrixCellType.Invalid;

			return GetCellType(cell);
		}

		/// <summary>
		/// Sorts a cell by where it starts. The top-left block is the corner. Header rows over data
		/// columns are column groups, and header columns beside data rows are row groups; each is
		/// static only when its own grouping has static columns or rows. Everything else, including
		/// subtotal positions outside the header blocks, is Details.
		/// </summary>
		private MatrixCellType GetCellType(CellRegion cell)
		{
			// Example: with 1 row grouping and 2 column groupings, (row 1, col 0) is the corner,
			// (row 0, col 2) is a column group, (row 3, col 0) is a row group, and (row 3, col 2)
			// is Details.
			if (cell.FirstColumn < ReportItem.RowGroupings.Count &&
				cell.FirstRow < ReportItem.ColumnGroupings.Count)
			{
				return MatrixCellType.Corner;
			}

			if (cell.FirstColumn >= ReportItem.RowGroupings.Count)
			{
				if (cell.FirstRow < ReportItem.ColumnGroupings.Count)
				{
					if (!HasStaticColumnGroups)
						return MatrixCellType.DynamicColumnGroup;

					if (ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns != null &&
						ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns.Count > 0)
						return MatrixCellType.StaticColumnGroup;

					return MatrixCellType.DynamicColumnGroup;
				}
			}

			if (cell.FirstRow >= ReportItem.ColumnGroupings.Count &&
				cell.FirstColumn < ReportItem.RowGroupings.Count)
			{
				if (!HasStaticRowGroups)
					return MatrixCellType.DynamicRowGroup;

				if (ReportItem.RowGroupings[cell.FirstColumn].StaticRows != null &&
				ReportItem.RowGroupings[cell.FirstColumn].StaticRows.Count > 0)
					return MatrixCellType.StaticRowGroup;

				return MatrixCellType.DynamicRowGroup;
			}

			return MatrixCellType.Details;
		}

		private bool IsDynamicColumnGroupCell()
		{
			return (GetSelectedCellType() == MatrixCellType.DynamicColumnGroup);
		}

		private bool IsDynamicRowGroupCell()
		{
			return (GetSelectedCellType() == MatrixCellType.DynamicRowGroup);
		}

		private bool IsStaticColumnGroupCell()
		{
			return (GetSelectedCellType() == MatrixCellType.StaticColumnGroup);
		}

		private bool IsStaticRowGroupCell()
		{
			return (GetSelectedCellType() == MatrixCellType.StaticRowGroup);
		}

		/// <summary>
		/// Creates the text box through the host, so it is sited and has a designer. It joins the
		/// matrix's layer and receives its designer's defaults. It returns null without a host, but
		/// callers use the result without a check.
		/// </summary>
		private PageReportModel.TextBox CreateDefaultCellItem()
		{
			IDesignerHost host = GetDesignerHost();
			if (host == null)
			{
				return null;
			}

			PageReportModel.TextBox item = host.CreateComponent(typeof(PageReportModel.TextBox)) as PageReportModel.TextBox;
			item.LayerName = LayerName;
			ReportItemDesigner itemDesigner = host.GetDesigner(item) as ReportItemDesigner;
			if (itemDesigner != null)
			{
				itemDesigner.InitializeComponentDefaults();
			}

			return item;
		}

		/// <summary>
		/// Builds a cell only for a container that holds exactly one item. Otherwise, or when there
		/// is no host or designer, it returns null, and MatrixCells.Add stores that null, which is
		/// why cell loops check for null. The item is sited first, and an unnamed item receives its
		/// designer's defaults.
		/// </summary>
		private CellRegion CreateGridCell(PageReportModel.IRdlContainer container, int firstRow, int rowSpans, int firstColumn, int colSpans, CellRegion.Designation cellType)
		{
			if (container == null || container.ReportItems.Count != 1)
				return null;

			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return null;

			DesignerHelpers.SiteReportComponent(host, container.ReportItems[0]);
			var designer = host.GetDesigner(container.ReportItems[0]) as ReportItemDesigner;

			if (designer == null)
				return null;

			if (container.ReportItems[0].Name.Length == 0)
				designer.InitializeComponentDefaults();

			return new CellRegion(designer, firstRow, rowSpans, firstColumn, colSpans, cellType);
		}


		private CellRegion CreateGridCell(PageReportModel.IRdlContainer container, int firstRow, int rowSpans, int firstColumn, int colSpans)
		{
			return CreateGridCell(container, firstRow, rowSpans, firstColumn, colSpans, CellRegion.Designation.Default);
		}

		private PageReportModel.DynamicColumnsRows GetDynamicRowsForCell(CellRegion cell)
		{
			return ReportItem.RowGroupings[cell.FirstColumn].DynamicRows;
		}

		private PageReportModel.DynamicColumnsRows GetDynamicColumnsForCell(CellRegion cell)
		{
			return ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns;
		}

		/// <summary>
		/// Example: a matrix named Matrix1 and the field "Product Name" give "Matrix1_ProductName".
		/// With no field name and 2 existing column groupings, the result is
		/// "Matrix1_ColumnGroup3".
		/// </summary>
		private string GetDefaultColumnGroupName(string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				fieldName = $"ColumnGroup{ReportItem.ColumnGroupings.Count + 1}";
			}

			return ReportItem.Name + "_" + fieldName.Replace(" ", string.Empty);
		}

		private string GetDefaultRowGroupName(string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				fieldName = $"RowGroup{ReportItem.RowGroupings.Count + 1}";
			}

			return ReportItem.Name + "_" + fieldName.Replace(" ", string.Empty);
		}

		/// <summary>
		/// A dynamic grouping whose single group expression is also the value of its header text
		/// box, named after label and given the default cell height.
		/// </summary>
		private PageReportModel.ColumnGrouping CreateColumnGrouping(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value, string label)
		{
			var colGroup = new PageReportModel.ColumnGrouping();
			colGroup.DynamicColumns.Grouping.Name = this.GetDefaultColumnGroupName(label);
			colGroup.DynamicColumns.Grouping.GroupExpressions.Add(value);

			PageReportModel.TextBox cell = CreateDefaultCellItem();
			cell.Value = value;
			colGroup.DynamicColumns.ReportItems.Add(cell);

			colGroup.Height = DesignerCultureService.MatrixCellDefaultHeight;
			return colGroup;
		}

		private PageReportModel.RowGrouping CreateRowGrouping(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value, string label)
		{
			var rowGroup = new PageReportModel.RowGrouping();
			rowGroup.DynamicRows.Grouping.GroupExpressions.Add(value);
			rowGroup.DynamicRows.Grouping.Name = this.GetDefaultRowGroupName(label);

			PageReportModel.TextBox cell = CreateDefaultCellItem();
			cell.Value = value;
			rowGroup.DynamicRows.ReportItems.Add(cell);

			rowGroup.Width = DesignerCultureService.MatrixCellDefaultWidth;
			return rowGroup;
		}

		/// <summary>
		/// One default cell is created for each matrix column that exists when this is called, so
		/// columns must be added before rows.
		/// </summary>
		private PageReportModel.MatrixRow CreateMatrixRow()
		{
			var row = new PageReportModel.MatrixRow();
			row.Height = DesignerCultureService.MatrixCellDefaultHeight;
			for (int i = 0; i < ReportItem.MatrixColumns.Count; i++)
			{
				var c = new PageReportModel.MatrixCell();
				c.ReportItems.Add(CreateDefaultCellItem());
				row.MatrixCells.Add(c);
			}
			return row;
		}

		private PageReportModel.StaticRowColumn CreateStaticRowColumn()
		{
			return CreateStaticRowColumn(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty));
		}

		private PageReportModel.StaticRowColumn CreateStaticRowColumn(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr)
		{
			var newStaticRow = new PageReportModel.StaticRowColumn();
			PageReportModel.TextBox newCell = CreateDefaultCellItem();
			newCell.Value = expr;
			newStaticRow.ReportItems.Add(newCell);
			return newStaticRow;
		}

		/// <summary>
		/// Finds the first static row group.
		/// </summary>
		/// <returns>
		/// The instance of the static row group.
		/// </returns>
		private PageReportModel.RowGrouping FindStaticRowGroup()
		{
			// Returns the first row grouping that has static rows, or null when there is none.
			foreach (PageReportModel.RowGrouping grouping in ReportItem.RowGroupings.Where(grouping => grouping.StaticRows != null &&
																							  grouping.StaticRows.Count > 0))
			{
				return grouping;
			}

			return null;
		}

		/// <summary>
		/// Finds the first static column group.
		/// </summary>
		/// <returns>
		/// The instance of the static column group.
		/// </returns>
		private PageReportModel.ColumnGrouping FindStaticColumnGroup()
		{
			// Returns the first column grouping that has static columns, or null when there is
			// none.
			foreach (PageReportModel.ColumnGrouping grouping in ReportItem.ColumnGroupings.Where(grouping => grouping.StaticColumns != null &&
																											grouping.StaticColumns.Count > 0))
			{
				return grouping;
			}

			return null;
		}

		/// <summary>
		/// Adds a static column with header expr1 at colIndex, or at the end when colIndex is -1,
		/// and adds a cell to every matrix row. Only the cell on rowIndex gets expr2. The matrix
		/// then grows by the new column, or by twice its width when a subtotal column exists, since
		/// that column spans the whole data width.
		/// </summary>
		private void InsertStaticColumn(int colIndex, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr1, int rowIndex, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr2, string dataSetName)
		{
			StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					ReportItem.DataSetName = dataSetName;
				}

				PageReportModel.ColumnGrouping staticColGroup = this.FindStaticColumnGroup();

				var height = DesignerCultureService.ZeroLength;
				if (staticColGroup == null)
				{
					// A sole column grouping with no subtotal and an empty expression is turned
					// into the static grouping. Its header item is destroyed and removed. Any
					// other layout gets a new grouping, whose header height is added to the height
					// change.
					if (ReportItem.ColumnGroupings.Count == 1 &&
						ReportItem.ColumnGroupings[0].DynamicColumns.Subtotal == null &&
						(ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions == null ||
						(ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions.Count == 1) &&
						 DesignerHelpers.IsEmptyExpression(ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions[0])))
					{
						staticColGroup = ReportItem.ColumnGroupings[0];
						if (staticColGroup.DynamicColumns.ReportItems.Count > 0)
						{
							IDesignerHost host = GetDesignerHost();
							DesignerHelpers.DestroyRecursively(host, staticColGroup.DynamicColumns.ReportItems[0], null, true);
						}
						staticColGroup.DynamicColumns.ReportItems.Clear();
					}
					else
					{
						staticColGroup = new PageReportModel.ColumnGrouping();
						staticColGroup.Height = DesignerCultureService.MatrixCellDefaultHeight;
						height = staticColGroup.Height;
						ReportItem.ColumnGroupings.Add(staticColGroup);
					}
					// A new static grouping is first given one empty static column of its own,
					// before the requested column is inserted.
					staticColGroup.StaticColumns.Add(this.CreateStaticRowColumn());
				}

				PageReportModel.StaticRowColumn newStaticRow = this.CreateStaticRowColumn(expr1);
				if (colIndex < 0)
				{
					colIndex = staticColGroup.StaticColumns.Add(newStaticRow);
				}
				else
				{
					staticColGroup.StaticColumns.Insert(colIndex, newStaticRow);
				}
				var newItems = new List<PageReportModel.TextBox>();

				// Every matrix row gets a cell at the same position, so the rows keep one cell per
				// column.
				for (int i = 0; i < ReportItem.MatrixRows.Count; i++)
				{
					PageReportModel.MatrixCell newCell = new PageReportModel.MatrixCell();
					PageReportModel.TextBox defaultCell = CreateDefaultCellItem();
					if (rowIndex == i)
						defaultCell.Value = expr2;
					newCell.ReportItems.Add(defaultCell);
					ReportItem.MatrixRows[i].MatrixCells.Insert(colIndex, newCell);
					newItems.Add(defaultCell);
				}

				var matrixColumn = new PageReportModel.MatrixColumn();
				matrixColumn.Width = DesignerCultureService.MatrixCellDefaultWidth;
				var width = matrixColumn.Width;
				ReportItem.MatrixColumns.Add(matrixColumn);
				if (GetHasSubtotalColumn())
				{
					width += matrixColumn.Width;
				}
				InitializeGridData();
				gridUI.Reset(true);

				SelectionService.SetSelectedComponents(newItems.ToArray(), SelectionTypes.Replace);
				gridUI.AdjustSize(width, height);
			}
			finally
			{
				// The transaction end is told whether the resulting component size still fits
				// within MaximalSize.
				DesignSize maximalSize = MaximalSize;
				this.EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
			}
		}

		/// <summary>
		/// Row counterpart of InsertStaticColumn. It adds a static row with header expr1 and a new
		/// matrix row whose cell at colIndex shows expr2. The height change is doubled when a
		/// subtotal row exists.
		/// </summary>
		private void InsertStaticRow(int rowIndex, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr1, int colIndex, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr2, string dataSetName)
		{
			StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					ReportItem.DataSetName = dataSetName;
				}

				PageReportModel.RowGrouping staticRowGroup = this.FindStaticRowGroup();

				var height = DesignerCultureService.ZeroLength;
				if (staticRowGroup == null)
				{
					// Like the column case, a sole empty dynamic row grouping with no subtotal is
					// turned into the static grouping. Otherwise a new grouping is added at the
					// default width.
					if (ReportItem.RowGroupings.Count == 1 &&
						ReportItem.RowGroupings[0].DynamicRows.Subtotal == null &&
						(ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions == null ||
						(ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions.Count == 1) &&
						DesignerHelpers.IsEmptyExpression(ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions[0])))
					{
						staticRowGroup = ReportItem.RowGroupings[0];
						if (staticRowGroup.DynamicRows.ReportItems.Count > 0)
						{
							IDesignerHost host = GetDesignerHost();
							DesignerHelpers.DestroyRecursively(host, staticRowGroup.DynamicRows.ReportItems[0], null, true);
						}
						staticRowGroup.DynamicRows.ReportItems.Clear();
					}
					else
					{
						staticRowGroup = new PageReportModel.RowGrouping();
						staticRowGroup.Width = DesignerCultureService.MatrixCellDefaultWidth;
						height = staticRowGroup.Width;
						ReportItem.RowGroupings.Add(staticRowGroup);
					}
					staticRowGroup.StaticRows.Add(this.CreateStaticRowColumn());
				}

				PageReportModel.StaticRowColumn newRow = this.CreateStaticRowColumn(expr1);
				if (rowIndex < 0)
				{
					rowIndex = staticRowGroup.StaticRows.Add(newRow);
				}
				else
				{
					staticRowGroup.StaticRows.Insert(rowIndex, newRow);
				}
				PageReportModel.MatrixRow matrixRow = this.CreateMatrixRow();

				// Only a matrix row cell that holds exactly one text box receives expr2. An index
				// outside the row's cells leaves every cell empty.
				if ((colIndex >= 0) && (colIndex < matrixRow.MatrixCells.Count)
					&& (matrixRow.MatrixCells[colIndex].ReportItems.Count == 1))
				{
					if (matrixRow.MatrixCells[colIndex].ReportItems[0] is PageReportModel.TextBox tb)
					{
						tb.Value = expr2;
					}
				}

				PageReportModel.Length width = matrixRow.Height;
				ReportItem.MatrixRows.Insert(rowIndex, matrixRow);
				if (GetHasSubtotalRow())
				{
					width += matrixRow.Height;
				}
				InitializeGridData();
				gridUI.Reset(true);

				SelectionService.SetSelectedComponents(new object[] { matrixRow.MatrixCells[0].ReportItems[0] }, SelectionTypes.Replace);
				gridUI.AdjustSize(height, width);
			}
			finally
			{
				DesignSize maximalSize = MaximalSize;
				this.EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
			}
		}

		private void InsertColumnGroup(int index)
		{
			this.InsertColumnGroup(index, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty),
				string.Empty, true);
		}

		private void InsertColumnGroup(int index, bool transaction)
		{
			this.InsertColumnGroup(index, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty),
				string.Empty, transaction);
		}

		/// <summary>
		/// Non-null only between StartComponentUpdate and EndComponentUpdate. The add-group
		/// handlers wrap their UI path in that pair.
		/// </summary>
		ComponentUpdate IComponentUpdateProvider.ComponentUpdate
		{
			get { return _componentUpdate; }
		}

		private ComponentUpdate _componentUpdate = null;

		private void StartComponentUpdate()
		{
			_componentUpdate = new ComponentUpdate(Component);
		}

		/// <summary>
		/// Must follow StartComponentUpdate; called on its own it dereferences a null field.
		/// </summary>
		private void EndComponentUpdate()
		{
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}

		/// <summary>
		/// Inserts a dynamic column grouping at index, named from the label's expression text. It
		/// then rebuilds the grid, selects the new header item and grows the control by the
		/// grouping's height. transaction false lets a caller run the insert inside its own update
		/// or transaction.
		/// </summary>
		private void InsertColumnGroup(int index, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo label, string dataSetName, bool transaction)
		{
			if (transaction)
			{
				StartTransaction();
			}
			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					ReportItem.DataSetName = dataSetName;
				}
				PageReportModel.ColumnGrouping newColGrouping = this.CreateColumnGrouping(expr, DesignerHelpers.IsEmptyExpression(label) ? string.Empty : label.Expression);
				ReportItem.ColumnGroupings.Insert(index, newColGrouping);

				InitializeGridData();
				gridUI.Reset(true);
				SelectionService.SetSelectedComponents(new object[] { newColGrouping.DynamicColumns.ReportItems[0] }, SelectionTypes.Replace);
				gridUI.AdjustHeight(newColGrouping.Height);
			}
			finally
			{
				if (transaction)
				{
					DesignSize maximalSize = MaximalSize;
					this.EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
				}
			}
		}

		private void InsertRowGroup(int index)
		{
			this.InsertRowGroup(index, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty),
				string.Empty, true);
		}

		private void InsertRowGroup(int index, bool transaction)
		{
			this.InsertRowGroup(index, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty),
				string.Empty, transaction);
		}

		/// <summary>
		/// Row counterpart of InsertColumnGroup. It inserts a dynamic row grouping, selects its
		/// header item and grows the control by the grouping's width.
		/// </summary>
		private void InsertRowGroup(int index, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expr, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo label, string dataSetName, bool transaction)
		{
			if (transaction)
			{
				StartTransaction();
			}
			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					ReportItem.DataSetName = dataSetName;
				}
				PageReportModel.RowGrouping newRowGrouping = this.CreateRowGrouping(expr, DesignerHelpers.IsEmptyExpression(label) ? string.Empty : label.Expression);
				ReportItem.RowGroupings.Insert(index, newRowGrouping);

				InitializeGridData();
				gridUI.Reset(true);
				SelectionService.SetSelectedComponents(new object[] { newRowGrouping.DynamicRows.ReportItems[0] }, SelectionTypes.Replace);
				gridUI.AdjustWidth(newRowGrouping.Width);
			}
			finally
			{
				if (transaction)
				{
					DesignSize maximalSize = MaximalSize;
					this.EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
				}
			}
		}
		#endregion

		#region Nested types

		/// <summary>
		/// Cell list that builds each added cell through the owning designer's CreateGridCell, so
		/// it can hold null entries.
		/// </summary>
		private sealed class MatrixCells : CellRegionList
		{
			private readonly MatrixDesigner designer;

			public MatrixCells(MatrixDesigner designer)
			{
				this.designer = designer;
			}

			public void Add(PageReportModel.IRdlContainer container, int firstRow, int rowSpans, int firstColumn, int colSpans)
			{
				base.Add(designer.CreateGridCell(container, firstRow, rowSpans, firstColumn, colSpans));
			}

			/// <summary>
			/// Matches only a cell's top-left position, so a spanning cell is found only by its
			/// first row and column.
			/// </summary>
			public CellRegion GetCell(int rowIndex, int cellIndex)
			{
				foreach (CellRegion cell in this)
				{
					if (cell != null &&
						cell.FirstRow == rowIndex &&
						cell.FirstColumn == cellIndex)
						return cell;
				}
				return null;
			}

			/// <summary>
			/// A cell with a subtotal component matches only that component, not the text box
			/// inside it. Other cells match their designer's component.
			/// </summary>
			public CellRegion GetCell(PageReportModel.ReportItem item)
			{
				foreach (CellRegion cell in this)
				{
					if (cell == null)
						continue;
					IComponent component = cell.DesignatedItem;
					if (component == null)
						component = cell?.Designer?.Component;
					if (component == item)
						return cell;
				}

				return null;
			}
		}

		/// <summary>
		/// Provides actions of <see cref="MatrixDesigner"/>,
		/// which appear in the Smart Tag panel.
		/// </summary>
		internal sealed class MatrixActionList : FontCommandDesigner
		{
			/// <summary>
			/// Action list behind the matrix's smart panel, ribbon and context menu. Its
			/// constructor throws when the designer's component is not a Matrix.
			/// </summary>
			private readonly PageReportModel.Matrix matrix;
			private readonly MatrixDesigner designer;
			private IDataObjectNavigatorFactory dataObjectService;

			private IDataObjectNavigatorFactory DataObjectService
			{
				// The navigator factory is looked up on first use and cached. It can stay null,
				// and the callers check for that.
				get { return dataObjectService ?? (dataObjectService = GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory); }
			}

			public MatrixActionList(MatrixDesigner designer) : base(designer.Component)
			{
				this.designer = designer;
				matrix = designer.ReportItem;
				if (matrix == null)
					throw new ArgumentException(nameof(designer));
			}

			#region Overrides of the action list
			/// <summary>
			/// Lists the Appearance and Data categories, then each shadow property that applies to
			/// Matrix. A property declared on MatrixDesigner is bound to the designer; any other is
			/// bound to the report item. General actions and inferred commands follow.
			/// </summary>
			public override GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				var collection = new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection();

				collection.Add(new ActionCategoryItem("Appearance"));
				collection.Add(new ActionCategoryItem("Data"));

				foreach (PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(PageReportModel.Matrix)))
						collection.Add(new PropertyActionItem(descriptor, descriptor.ComponentType == typeof(MatrixDesigner) ? designer : (IComponent)designer.ReportItem));
				}

				foreach (GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem item in designer.GetGeneralActionList(this))
				{
					collection.Add(item);
				}

				InferCommandItems(this, collection);
				return collection;
			}
			#endregion

			#region UI Handlers (Ribbon and Context menu)
			/// <summary>
			/// Deleting a header cell removes its group, or its static row or column. When that
			/// fails or the cell is not a header, the cell's item is replaced with a default text
			/// box, and only then are the grid and selection refreshed here. Group deletions
			/// refresh the grid themselves.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				var matrixModified = false;
				var cellType = designer.GetSelectedCellType(out cell);
				if (cell == null)
					return CommandStatus.NoError;

				int cellIndex = designer.cells.IndexOf(cell);

				designer.StartTransaction();
				try
				{
					if (!DeleteDataCell(cellType, cell) && ReinializeCell(cell))
					{
						matrixModified = true;
					}
				}
				finally
				{
					designer.EndTransaction();
				}
				if (matrixModified)
				{
					designer.gridUI.Reset(true);

					IComponent componentToSelect;
					if (designer.cells.Count == 0)
					{
						componentToSelect = designer.ReportItem;
					}
					else
					{
						// The cell list is rebuilt after the edit, so the old list position is
						// reused, clamped to the last cell, to pick a nearby cell to select.
						if (cellIndex < 0 || cellIndex >= designer.cells.Count)
						{
							cellIndex = designer.cells.Count - 1;
						}
						componentToSelect = designer.cells[cellIndex].Designer.Component;
					}
					designer.SelectionService.SetSelectedComponents(new[] { componentToSelect }, SelectionTypes.Replace);
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Copies the selected cell's report item to the clipboard. Nothing is removed.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			private CommandStatus OnCopy(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				designer.GetSelectedCellType(out cell);
				if (cell == null)
					return CommandStatus.NoError;

				SerializeCell(cell);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Copies the cell's item first. If the copy succeeds and the cell is not a header
			/// whose group can be deleted, the cell is reset to a default text box. Cutting a
			/// header cell therefore removes its whole group.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			private CommandStatus OnCut(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				var cellType = this.designer.GetSelectedCellType(out cell);
				if (cell == null)
					return CommandStatus.NoError;

				this.designer.StartTransaction();
				var cellModified = false;
				try
				{
					if (SerializeCell(cell) && !DeleteDataCell(cellType, cell))
					{
						cellModified = ReinializeCell(cell);
					}
				}
				finally
				{
					this.designer.EndTransaction();
				}
				if (cellModified)
				{
					this.designer.gridUI.Reset(true);
					this.designer.SelectionService.SetSelectedComponents(new[] { cell.Designer != null ? (IComponent)cell.Designer.Component : (IComponent)this.designer.ReportItem }, SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Replaces the cell's item with the single report item on the clipboard. The
			/// transaction end is told whether a pasted item came back.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				designer.GetSelectedCellType(out cell);
				if (cell == null)
					return CommandStatus.NoError;

				designer.StartTransaction();
				PageReportModel.ReportItem item = null;
				try
				{
					item = DeserializeClipboard(cell);
				}
				finally
				{
					designer.EndTransaction(item != null);
				}

				if (item != null)
				{
					designer.gridUI.Reset(true);
					designer.SelectionService.SetSelectedComponents(new[] { item }, SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Appends a column grouping at the end. A non-empty parameter list means no UI: the
			/// insert then opens its own transaction and the method returns. Otherwise a component
			/// update wraps the insert, and the grouping panel opens for the new group before the
			/// target goes back to HomePage.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 299, "UpdateOnEditStatus")]
			private CommandStatus OnAddColumnGroup(ICollection paramList, out ICollection returnList)
			{
				var noUi = !(paramList == null || paramList.Count == 0);
				if (!noUi)
					designer.StartComponentUpdate();

				try
				{
					returnList = null;
					int index = designer.ReportItem.ColumnGroupings.Count;
					designer.InsertColumnGroup(index, noUi);

					if (noUi)
						return CommandStatus.NoError;

					designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
					designer.SelectedGroupIndex = index;

					var uiService = this.Component != null && this.Component.Site != null ?
						this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService : null;

					if (uiService != null)
						uiService.ShowUI(this.Component);

					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				finally
				{
					if (!noUi)
						designer.EndComponentUpdate();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Row counterpart of OnAddColumnGroup. It appends a row grouping and, with UI, opens
			/// the row grouping panel for it.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 300, "UpdateOnEditStatus")]
			private CommandStatus OnAddRowGroup(ICollection paramList, out ICollection returnList)
			{
				var noUi = !(paramList == null || paramList.Count == 0);
				if (!noUi)
					designer.StartComponentUpdate();
				try
				{
					returnList = null;
					int index = designer.ReportItem.RowGroupings.Count;
					designer.InsertRowGroup(index, noUi);

					if (noUi)
						return CommandStatus.NoError;

					designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
					designer.SelectedGroupIndex = index;

					var uiService = this.Component != null && this.Component.Site != null ?
						this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService : null;

					if (uiService != null)
						uiService.ShowUI(this.Component);

					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				finally
				{
					if (!noUi)
						designer.EndComponentUpdate();
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Inserts a new row grouping at the selected header's column, so it takes that group's
			/// place and moves the selected group one column to the right. The row grouping panel
			/// then opens. Any other selection returns an execution error.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 302, "UpdateInsertRowGroupStatus")]
			internal CommandStatus OnInsertRowGroup(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				var cellType = designer.GetSelectedCellType(out cell);
				if (!(cellType == MatrixCellType.DynamicRowGroup ||
					  cellType == MatrixCellType.StaticRowGroup))
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				int index = cell.FirstColumn;
				designer.InsertRowGroup(index);

				designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
				designer.SelectedGroupIndex = index;

				var uiService = this.Component != null && this.Component.Site != null ?
					this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService : null;

				if (uiService != null)
					uiService.ShowUI(this.Component);

				return CommandStatus.NoError;
			}


			/// <summary>
			/// Inserts a new column grouping at the selected header's row and opens the column
			/// grouping panel for it. Any other selection returns an execution error.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 301, "UpdateInsertColumnGroupStatus")]
			internal CommandStatus OnInsertColumnGroup(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				var cellType = designer.GetSelectedCellType(out cell);
				if (!(cellType == MatrixCellType.DynamicColumnGroup ||
					  cellType == MatrixCellType.StaticColumnGroup))
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				int index = cell.FirstRow;
				designer.InsertColumnGroup(index);

				designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
				designer.SelectedGroupIndex = index;

				var uiService = this.Component != null && this.Component.Site != null ?
					this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService : null;

				if (uiService != null)
					uiService.ShowUI(this.Component);

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Switches the subtotal of the selected dynamic row or column group on or off, inside
			/// one transaction. Static headers, the corner and data cells return an execution
			/// error.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 303, "UpdateOnSubtotalStatus")]
			private CommandStatus OnSubtotal(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				var cellType = designer.GetSelectedCellType(out cell);
				if ((cellType != MatrixCellType.DynamicRowGroup &&
					cellType != MatrixCellType.DynamicColumnGroup) || cell == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				designer.StartTransaction();
				try
				{
					if (cellType == MatrixCellType.DynamicRowGroup)
					{
						OnSubtotalRow(cell);
					}
					else
					{
						OnSubtotalColumn(cell);
					}
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the grouping panel for the selected dynamic group. A column group is
			/// identified by its cell's row and a row group by its cell's column.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 291, "UpdateOnEditStatus")]
			private CommandStatus OnEditGroup(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				CellRegion cell;
				var cellType = designer.GetSelectedCellType(out cell);
				if ((cellType != MatrixCellType.DynamicRowGroup &&
					cellType != MatrixCellType.DynamicColumnGroup) || cell == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				if (cellType == MatrixCellType.DynamicColumnGroup)
				{
					designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
					designer.SelectedGroupIndex = cell.FirstRow;

					var uiService = this.Component != null && this.Component.Site != null ?
						this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService : null;

					if (uiService != null)
						uiService.ShowUI(this.Component);

					return CommandStatus.NoError;
				}

				if (cellType == MatrixCellType.DynamicRowGroup)
				{
					_ = designer.GetDynamicRowsForCell(cell).Grouping.Name;
					designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
					designer.SelectedGroupIndex = cell.FirstColumn;

					var uiService = this.Component != null && this.Component.Site != null ?
						this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService : null;

					if (uiService != null)
						uiService.ShowUI(this.Component);

					return CommandStatus.NoError;
				}


				return CommandStatus.NoError;
			}

			/// <summary>
			/// Appends a static column with empty expressions, using the same -1 indexes as
			/// OnAddRow. It fails only when no designer host is available.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 305, "UpdateAddColumnStatus")]
			private CommandStatus OnAddColumn(ICollection paramList, out ICollection returnList)
			{
				returnList = null;

				IDesignerHost host = designer.GetDesignerHost();

				if (host == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				designer.InsertStaticColumn(-1, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), -1, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), string.Empty);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 304, "UpdateAddRowStatus")]
			private CommandStatus OnAddRow(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				designer.InsertStaticRow(-1, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), -1, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty), string.Empty);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The command ID chooses the panel: 397 selects the home page and 61463 selects
			/// filters. The panel is shown only when the component is sited, and the target goes
			/// back to HomePage afterwards.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463)]
			private CommandStatus OnPropSheetOrProperties(ICollection paramList, out ICollection returnList)
			{
				var cmd = PeekExecutionContext() as CommandID;
				returnList = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				if (cmd.ID == 397)
				{
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}

				if (cmd.ID == 61463)
				{
					designer.SmartPanelTarget = SmartPanelPage.Filters;
				}

				if (this.Component != null && this.Component.Site != null)
				{
					var uiService = this.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
					uiService.ShowUI(this.Component);
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Forces a full rebuild of the grid model, followed by a grid controller reset.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61459)]
			private CommandStatus OnUpdateGrid(ICollection paramList, out ICollection returnList)
			{
				returnList = null;
				designer.InitializeGridAdapter();
				designer.gridUI.Reset(false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The index to delete is the first element of an int array. A non-empty parameter list
			/// counts as a call without UI, and then no transaction is opened here.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61461, "UpdateOnEditStatus")]
			internal CommandStatus OnDeleteDynamicRowGroup(ICollection paramList, out ICollection returnList)
			{
				var noUi = paramList != null && paramList.Count > 0;
				returnList = null;
				if (!(paramList is int[] cmdParameters))
				{
					return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
				}
				if (!noUi)
					designer.StartTransaction();

				var index = cmdParameters[0];
				// After the delete, SelectedGroupIndex is clamped to one less than the grid row
				// count from GetNumberOfRows.
				if (index == designer.SelectedGroupIndex)
				{
					// avoid attempt to delete just of deleted groupings
					designer.SelectedGroupIndex = 0;
				}
				try
				{
					DeleteDynamicRowGroup(index);
					int numberOfRows = designer.GetNumberOfRows();
					if (designer.SelectedGroupIndex >= numberOfRows)
					{
						designer.SelectedGroupIndex = numberOfRows - 1;
					}
				}
				finally
				{
					if (!noUi)
						designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Column counterpart of OnDeleteDynamicRowGroup. After the delete, SelectedGroupIndex
			/// is clamped against GetNumberOfColumns.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61460, "UpdateOnEditStatus")]
			internal CommandStatus OnDeleteDynamicColumnGroup(ICollection paramList, out ICollection returnList)
			{
				var noUi = paramList != null && paramList.Count > 0;
				returnList = null;
				if (!(paramList is int[] cmdParameters))
				{
					return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
				}
				if (!noUi)
					designer.StartTransaction();

				var index = cmdParameters[0];
				if (index == designer.SelectedGroupIndex)
				{
					// avoid attempt to delete just of deleted groupings
					designer.SelectedGroupIndex = 0;
				}
				try
				{
					DeleteDynamicColumnGroup(index);
					int numberOfColumns = designer.GetNumberOfColumns();
					if (designer.SelectedGroupIndex >= numberOfColumns)
					{
						designer.SelectedGroupIndex = numberOfColumns - 1;
					}
				}
				finally
				{
					if (!noUi)
						designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Inside a grid parent, the first two flags are false, which turns these commands off
			/// there.
			/// </summary>
			private CommandState UpdateOnEditStatus(int id)
			{
				return new CommandState(!this.designer.IsParentGrid, !this.designer.IsParentGrid, true);
			}

			/// <summary>
			/// The first flag also requires a selected row-group header, static or dynamic. The
			/// status methods that follow use the same pattern for their own cell types.
			/// </summary>
			private CommandState UpdateInsertRowGroupStatus(int id)
			{
				MatrixCellType type = designer.GetSelectedCellType();
				return new CommandState(!this.designer.IsParentGrid && (type == MatrixCellType.DynamicRowGroup || type == MatrixCellType.StaticRowGroup),
					!this.designer.IsParentGrid, false);
			}

			private CommandState UpdateInsertColumnGroupStatus(int id)
			{
				MatrixCellType type = designer.GetSelectedCellType();
				return new CommandState(!this.designer.IsParentGrid && (type == MatrixCellType.DynamicColumnGroup || type == MatrixCellType.StaticColumnGroup)
					, !this.designer.IsParentGrid, false);
			}

			private CommandState UpdateAddColumnStatus(int id)
			{
				MatrixCellType type = designer.GetSelectedCellType();
				return new CommandState((!this.designer.IsParentGrid && ((type == MatrixCellType.StaticColumnGroup || type == MatrixCellType.Details))), !this.designer.IsParentGrid, false);
			}

			private CommandState UpdateAddRowStatus(int id)
			{
				MatrixCellType type = designer.GetSelectedCellType();
				return new CommandState((!this.designer.IsParentGrid && ((type == MatrixCellType.StaticRowGroup || type == MatrixCellType.Details))), !this.designer.IsParentGrid, false);
			}

			/// <summary>
			/// The third flag is true when the selected dynamic group already has a subtotal item,
			/// which reflects the on or off state that OnSubtotal switches.
			/// </summary>
			private CommandState UpdateOnSubtotalStatus(int id)
			{
				CellRegion cell;
				var cellType = this.designer.GetSelectedCellType(out cell);

				if (cellType != MatrixCellType.DynamicRowGroup &&
					cellType != MatrixCellType.DynamicColumnGroup)
				{
					return new CommandState(false, false, false);
				}

				PageReportModel.DynamicColumnsRows colorrow;
				if (cellType == MatrixCellType.DynamicRowGroup)
				{
					colorrow = designer.GetDynamicRowsForCell(cell);
				}
				else
				{
					colorrow = designer.GetDynamicColumnsForCell(cell);
				}

				if (colorrow == null)
				{
					return new CommandState(false, false, false);
				}

				bool state = (colorrow.Subtotal != null && colorrow.Subtotal.ReportItems.Count > 0);
				return new CommandState(!this.designer.IsParentGrid, !this.designer.IsParentGrid, state);
			}

			/// <summary>
			/// Copy and cut are enabled whenever a cell is selected.
			/// </summary>
			private CommandState UpdateCopyCutStatus(int id)
			{
				CellRegion cell;
				this.designer.GetSelectedCellType(out cell);
				var enabled = cell != null;
				return new CommandState(true, enabled, false);
			}

			/// <summary>
			/// Delete is disabled only when the matrix itself is the primary selection.
			/// </summary>
			private CommandState UpdateDeleteStatus(int id)
			{
				var enabled = !(designer.SelectionService.PrimarySelection == matrix);

				return new CommandState(true, enabled, false);
			}

			/// <summary>
			/// Paste is enabled only when a cell is selected and the clipboard holds exactly one
			/// serialized report item.
			/// </summary>
			private CommandState UpdatePasteStatus(int id)
			{
				var bEnable = false;
				CellRegion cell;
				designer.GetSelectedCellType(out cell);

				if (cell != null)
				{
					if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
					{
						if (Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection)) is SerializedReportItemCollection collection)
						{
							if (collection.Count == 1)
							{
								bEnable = true;
							}
						}
					}
				}

				return new CommandState(true, bEnable, false);
			}
			#endregion

			#region Subtotal helping methods
			/// <summary>
			/// A default cell item whose value is the literal text Total.
			/// </summary>
			private PageReportModel.TextBox CreateGroupSubtotal()
			{
				var item = designer.CreateDefaultCellItem();
				item.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Total");
				return item;
			}

			/// <summary>
			/// Switches the subtotal of a dynamic row grouping. Removing it destroys the item, the
			/// cell's subtotal component and the subtotal. Adding it creates the subtotal when
			/// needed and puts a Total text box in it. The control grows or shrinks by the total
			/// data height only when the first subtotal row appears or the last one goes.
			/// </summary>
			private void OnSubtotalRow(CellRegion cell)
			{
				PageReportModel.DynamicColumnsRows rowGrouping = designer.GetDynamicRowsForCell(cell);
				if (rowGrouping == null)
				{
					return;
				}

				var totalChange = new PageReportModel.Length();
				PageReportModel.ReportItem subtotalSelection = null;
				if (rowGrouping.Subtotal != null && rowGrouping.Subtotal.ReportItems.Count > 0)
				{
					// When the selected cell is on the last grid row, the item in the cell at row
					// 1 of the same column is captured. It is reselected after the rebuild.
					if (cell.FirstRow == designer._matrixRows.Length - 1)
					{
						CellRegion subtotalCell = (((IGridDesigner)designer).Cells as MatrixCells).GetCell(1, cell.FirstColumn);
						if (subtotalCell != null && subtotalCell.Designer != null)
						{
							subtotalSelection = subtotalCell.Designer.Component as PageReportModel.ReportItem;
						}
					}

					IDesignerHost host = this.designer.GetDesignerHost();
					DesignerHelpers.DestroyRecursively(host, rowGrouping.Subtotal.ReportItems[0], null, true);
					if (cell.DesignatedItem != null)
					{
						host.DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
					}
					rowGrouping.Subtotal.ReportItems.RemoveAt(0);
					rowGrouping.Subtotal.Dispose();
					rowGrouping.Subtotal = null;

					if (!this.designer.GetHasSubtotalRow())
					{
						// Update full height only if all sutotals for rows are deleted
						totalChange = designer.DesignerCultureService.ZeroLength - this.designer.GetDataCellHeight();
					}
				}
				else
				{
					// The subtotal row is as tall as all data rows together, so the first subtotal
					// adds that whole height.
					if (!this.designer.GetHasSubtotalRow())
					{
						// Update full height only if this is the first subtotal for rows
						totalChange = this.designer.GetDataCellHeight();
					}
					if (rowGrouping.Subtotal == null)
					{
						rowGrouping.Subtotal = new PageReportModel.Subtotal();
					}
					rowGrouping.Subtotal.ReportItems.Add(CreateGroupSubtotal());
				}

				// Rebuilding creates or drops the subtotal row. The height change is applied only
				// after the grid controller has been reset.
				this.designer.InitializeGridData();
				this.designer.gridUI.Reset(subtotalSelection != null);
				if (subtotalSelection != null)
				{
					this.designer.SelectionService.SetSelectedComponents(new object[] { subtotalSelection }, SelectionTypes.Replace);
				}
				this.designer.gridUI.AdjustHeight(totalChange);
			}

			/// <summary>
			/// Column counterpart of OnSubtotalRow. The control's width changes by the total data
			/// width when the first subtotal column appears or the last one is removed.
			/// </summary>
			private void OnSubtotalColumn(CellRegion cell)
			{
				PageReportModel.DynamicColumnsRows colGrouping = this.designer.GetDynamicColumnsForCell(cell);
				if (colGrouping == null)
				{
					return;
				}

				var totalChange = new PageReportModel.Length();
				PageReportModel.ReportItem subtotalSelection = null;
				if (colGrouping.Subtotal != null && colGrouping.Subtotal.ReportItems.Count > 0)
				{
					if (cell.FirstColumn == this.designer._matrixColumns.Length - 1)
					{
						CellRegion subtotalCell = (((IGridDesigner)this.designer).Cells as MatrixCells).GetCell(cell.FirstRow, 1);
						if (subtotalCell != null && subtotalCell.Designer != null)
						{
							subtotalSelection = subtotalCell.Designer.Component as PageReportModel.ReportItem;
						}
					}

					IDesignerHost host = this.designer.GetDesignerHost();
					DesignerHelpers.DestroyRecursively(host, colGrouping.Subtotal.ReportItems[0], null, true);
					if (cell.DesignatedItem != null)
					{
						host.DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
					}
					colGrouping.Subtotal.ReportItems.RemoveAt(0);
					colGrouping.Subtotal.Dispose();
					colGrouping.Subtotal = null;

					if (!this.designer.GetHasSubtotalColumn())
					{
						// Update full width only if all sutotals for columns are deleted
						totalChange = this.designer.DesignerCultureService.ZeroLength - this.designer.GetDataCellWidth();
					}
				}
				else
				{
					if (!this.designer.GetHasSubtotalColumn())
					{
						// Update full width only if this is the first subtotal for columns
						totalChange = this.designer.GetDataCellWidth();
					}
					if (colGrouping.Subtotal == null)
					{
						colGrouping.Subtotal = new PageReportModel.Subtotal();
					}
					colGrouping.Subtotal.ReportItems.Add(CreateGroupSubtotal());
				}

				this.designer.InitializeGridData();
				this.designer.gridUI.Reset(subtotalSelection != null);
				if (subtotalSelection != null)
				{
					this.designer.SelectionService.SetSelectedComponents(new object[] { subtotalSelection }, SelectionTypes.Replace);
				}
				this.designer.gridUI.AdjustWidth(totalChange);
			}
			#endregion

			#region Matrix rows manipulation
			/// <summary>
			/// Refuses to remove the only row grouping. The index overload it calls makes no such
			/// check.
			/// </summary>
			private CommandStatus DeleteDynamicRowGroup(CellRegion item)
			{
				if (designer.ReportItem.RowGroupings.Count <= 1)
				{
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}
				var index = item.FirstColumn;
				return DeleteDynamicRowGroup(index);
			}

			/// <summary>
			/// The width shrinks by the grouping's width. The height shrinks by the subtotal row
			/// only when this grouping held the last row subtotal. The subtotal height is read from
			/// the size list before the rebuild replaces it.
			/// </summary>
			private CommandStatus DeleteDynamicRowGroup(int index)
			{
				PageReportModel.Length width = designer.DesignerCultureService.ZeroLength - designer.ReportItem.RowGroupings[index].Width;
				PageReportModel.Length height = designer.DesignerCultureService.ZeroLength;
				var hasSubtotalRow = this.designer.GetHasSubtotalRow();
				PageReportModel.Length subtotalRow = designer.DesignerCultureService.ZeroLength;
				if (hasSubtotalRow)
				{
					subtotalRow = designer._rowHeights[designer._rowHeights.Count - 1];
				}

				if (designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems != null &&
					designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems.Count > 0)
				{
					IDesignerHost host = designer.GetDesignerHost();
					DesignerHelpers.DestroyRecursively(host, designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems[0], null, true);
				}
				DestroySubtotal(designer.ReportItem.RowGroupings[index].DynamicRows.Subtotal);
				designer.ReportItem.RowGroupings.RemoveAt(index);

				if (hasSubtotalRow)
				{
					if (!designer.GetHasSubtotalRow())
					{
						height = height - subtotalRow;
					}
				}

				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				// After the removal, the grouping now at the same index is selected, or the last
				// one when the deleted grouping was last. Its first static row item is used when
				// it has one, otherwise its dynamic header item.
				if (index >= designer.ReportItem.RowGroupings.Count)
				{
					index = designer.ReportItem.RowGroupings.Count - 1;
				}
				var itemToSelect = (designer.ReportItem.RowGroupings[index].StaticRows != null && designer.ReportItem.RowGroupings[index].StaticRows.Count > 0)
					? designer.ReportItem.RowGroupings[index].StaticRows[0].ReportItems[0]
					: designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems[0];

				designer.SelectionService.SetSelectedComponents(new object[] { itemToSelect }, SelectionTypes.Replace);

				designer.gridUI.AdjustSize(width, height);

				return CommandStatus.NoError;
			}
			#endregion

			#region Matrix columns manipulation

			/// <summary>
			/// Refuses to remove the only column grouping, and otherwise deletes the grouping at
			/// the cell's row.
			/// </summary>
			private CommandStatus DeleteDynamicColumnGroup(CellRegion item)
			{
				if (designer.ReportItem.ColumnGroupings.Count <= 1)
				{
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}
				var index = item.FirstRow;
				DeleteDynamicColumnGroup(index);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Column counterpart of DeleteDynamicRowGroup. It removes the grouping's height, and
			/// the subtotal column's width only when no column subtotal remains.
			/// </summary>
			private void DeleteDynamicColumnGroup(int index)
			{
				PageReportModel.Length width = designer.DesignerCultureService.ZeroLength;
				PageReportModel.Length height = designer.DesignerCultureService.ZeroLength - designer.ReportItem.ColumnGroupings[index].Height;
				var hasSubtotalColumn = designer.GetHasSubtotalColumn();
				PageReportModel.Length subtotalColumn = designer.DesignerCultureService.ZeroLength;
				if (hasSubtotalColumn)
				{
					subtotalColumn = designer._columnWidths[designer._columnWidths.Count - 1];
				}

				if (designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems != null &&
					designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems.Count > 0)
				{
					IDesignerHost host = designer.GetDesignerHost();
					DesignerHelpers.DestroyRecursively(host, designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems[0], null, true);
				}
				DestroySubtotal(designer.ReportItem.ColumnGroupings[index].DynamicColumns.Subtotal);
				designer.ReportItem.ColumnGroupings.RemoveAt(index);

				if (hasSubtotalColumn)
				{
					if (!designer.GetHasSubtotalColumn())
					{
						width = width - subtotalColumn;
					}
				}

				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				if (index >= designer.ReportItem.ColumnGroupings.Count)
				{
					index = designer.ReportItem.ColumnGroupings.Count - 1;
				}
				var itemToSelect = (designer.ReportItem.ColumnGroupings[index].StaticColumns != null && designer.ReportItem.ColumnGroupings[index].StaticColumns.Count > 0)
				 ? designer.ReportItem.ColumnGroupings[index].StaticColumns[0].ReportItems[0]
				 : designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems[0];

				designer.SelectionService.SetSelectedComponents(new object[] { itemToSelect }, SelectionTypes.Replace);

				designer.gridUI.AdjustSize(width, height);
			}
			#endregion

			#region Matrix static row manipulation
			/// <summary>
			/// Refuses when the only row grouping has no static rows or just one. A grouping with a
			/// single static row is removed entirely. Otherwise only the static row and its
			/// matching matrix row, with all its cells, are removed.
			/// </summary>
			private CommandStatus DeleteStaticRowGroup(CellRegion item)
			{
				if (designer.ReportItem.RowGroupings.Count == 1 &&
					(designer.ReportItem.RowGroupings[0].StaticRows == null ||
					 designer.ReportItem.RowGroupings[0].StaticRows.Count == 1))
				{
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}

				var colIndex = item.FirstColumn;
				PageReportModel.Length width = designer.DesignerCultureService.ZeroLength;
				PageReportModel.Length height = designer.DesignerCultureService.ZeroLength;

				if (designer.ReportItem.RowGroupings[colIndex].StaticRows == null || designer.ReportItem.RowGroupings[colIndex].StaticRows.Count == 0)
				{
					return CommandStatus.CreateExecutionError("Failed to delete static group");
				}

				// Static row positions match matrix row indexes: the grid row minus the number of
				// column groupings.
				var rowIndex = item.FirstRow - designer.ReportItem.ColumnGroupings.Count;
				PageReportModel.ReportItem selectedItem;

				if (designer.ReportItem.RowGroupings[colIndex].StaticRows.Count == 1)
				{
					// Delete the row grouping completely
					width = width - designer.ReportItem.RowGroupings[colIndex].Width;
					DestroyStaticRow(colIndex, 0);
					designer.ReportItem.RowGroupings.RemoveAt(colIndex);

					if (colIndex >= designer.ReportItem.RowGroupings.Count)
					{
						colIndex = designer.ReportItem.RowGroupings.Count - 1;
					}
					selectedItem = (designer.ReportItem.RowGroupings[colIndex].StaticRows != null && designer.ReportItem.RowGroupings[colIndex].StaticRows.Count > 0 ?
							designer.ReportItem.RowGroupings[colIndex].StaticRows[0].ReportItems[0] : designer.ReportItem.RowGroupings[colIndex].DynamicRows.ReportItems[0]);
				}
				else
				{
					// Delete only one static row
					if (rowIndex < 0 || rowIndex >= designer.ReportItem.RowGroupings[colIndex].StaticRows.Count)
					{
						return CommandStatus.CreateExecutionError("Invalid static row to delete");
					}

					// The removed row's height is doubled when a subtotal row exists, because that
					// row's height is the total of all data rows.
					height = height - designer._rowHeights[item.FirstRow];
					if (designer.GetHasSubtotalRow())
						height = height + height;

					DestroyStaticRow(colIndex, rowIndex);
					PageReportModel.MatrixCellCollection rowCells = designer.ReportItem.MatrixRows[rowIndex].MatrixCells;
					for (int i = rowCells.Count - 1; i >= 0; i--)
					{
						DestroyMatrixCell(rowCells, i);
					}
					designer.ReportItem.MatrixRows.RemoveAt(rowIndex);

					// The static row now at the same position is selected, or the last one when
					// the deleted row was last.
					int itemRow = rowIndex;
					if (rowIndex >= designer.ReportItem.RowGroupings[colIndex].StaticRows.Count)
					{
						itemRow = designer.ReportItem.RowGroupings[colIndex].StaticRows.Count - 1;
					}
					selectedItem = designer.ReportItem.RowGroupings[colIndex].StaticRows[itemRow].ReportItems[0];
				}

				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				if (selectedItem == null)
					designer.SelectionService.SetSelectedComponents(null);
				else
					designer.SelectionService.SetSelectedComponents(new object[] { selectedItem }, SelectionTypes.Replace);

				designer.gridUI.AdjustSize(width, height);

				return CommandStatus.NoError;
			}
			#endregion

			#region Matrix static column manipulation
			/// <summary>
			/// Column counterpart of DeleteStaticRowGroup. It removes either the whole column
			/// grouping or one static column, together with its matrix column and the cell at that
			/// position in every matrix row.
			/// </summary>
			private CommandStatus DeleteStaticColumnGroup(CellRegion item)
			{
				if (designer.ReportItem.ColumnGroupings.Count == 1 &&
					(designer.ReportItem.ColumnGroupings[0].StaticColumns == null ||
					 designer.ReportItem.ColumnGroupings[0].StaticColumns.Count == 1))
				{
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}

				var rowIndex = item.FirstRow;
				PageReportModel.Length width = designer.DesignerCultureService.ZeroLength;
				PageReportModel.Length height = designer.DesignerCultureService.ZeroLength;

				if (designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns == null || designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count == 0)
				{
					return CommandStatus.CreateExecutionError("Failed to delete static group");
				}

				var colIndex = item.FirstColumn - designer.ReportItem.RowGroupings.Count;
				PageReportModel.ReportItem selectedItem;

				if (designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count == 1)
				{
					// Delete the column grouping completely
					height = height - designer.ReportItem.ColumnGroupings[rowIndex].Height;
					DestroyStaticColumn(rowIndex, 0);
					designer.ReportItem.ColumnGroupings.RemoveAt(rowIndex);

					if (rowIndex >= designer.ReportItem.ColumnGroupings.Count)
					{
						rowIndex = designer.ReportItem.ColumnGroupings.Count - 1;
					}
					selectedItem = (designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns != null && designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count > 0 ?
							designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns[0].ReportItems[0] : designer.ReportItem.ColumnGroupings[rowIndex].DynamicColumns.ReportItems[0]);
				}
				else
				{
					// Delete only one static column
					if (colIndex < 0 || colIndex >= designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count)
					{
						return CommandStatus.CreateExecutionError("Invalid static column to delete");
					}

					// The removed width is doubled when a subtotal column exists, because that
					// column is as wide as all data columns together.
					width = width - designer._columnWidths[item.FirstColumn];
					if (designer.GetHasSubtotalColumn())
						width = width + width;

					DestroyStaticColumn(rowIndex, colIndex);
					designer.ReportItem.MatrixColumns.RemoveAt(colIndex);
					foreach (PageReportModel.MatrixRow matrixRow in designer.ReportItem.MatrixRows)
					{
						DestroyMatrixCell(matrixRow.MatrixCells, colIndex);
					}

					int itemCol = colIndex;
					if (colIndex >= designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count)
					{
						itemCol = designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.Count - 1;
					}
					selectedItem = designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns[itemCol].ReportItems[0];
				}

				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				if (selectedItem == null)
					designer.SelectionService.SetSelectedComponents(null);
				else
					designer.SelectionService.SetSelectedComponents(new object[] { selectedItem }, SelectionTypes.Replace);

				designer.gridUI.AdjustSize(width, height);
				return CommandStatus.NoError;
			}
			#endregion

			#region Matrix helper methods
			/// <summary>
			/// Destroys the static row's first item, with its children, through the host, then
			/// removes the static row from its grouping.
			/// </summary>
			private void DestroyStaticRow(int colIndex, int rowIndex)
			{
				if (designer.ReportItem.RowGroupings[colIndex].StaticRows[rowIndex].ReportItems != null)
				{
					if (designer.ReportItem.RowGroupings[colIndex].StaticRows[rowIndex].ReportItems.Count > 0)
					{
						IDesignerHost host = designer.GetDesignerHost();
						DesignerHelpers.DestroyRecursively(host, designer.ReportItem.RowGroupings[colIndex].StaticRows[rowIndex].ReportItems[0], null, true);
					}
				}
				designer.ReportItem.RowGroupings[colIndex].StaticRows.RemoveAt(rowIndex);
			}

			private void DestroyStaticColumn(int rowIndex, int colIndex)
			{
				if (designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns[colIndex].ReportItems != null)
				{
					if (designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns[colIndex].ReportItems.Count > 0)
					{
						IDesignerHost host = designer.GetDesignerHost();
						DesignerHelpers.DestroyRecursively(host, designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns[colIndex].ReportItems[0], null, true);
					}
				}
				designer.ReportItem.ColumnGroupings[rowIndex].StaticColumns.RemoveAt(colIndex);
			}

			private void DestroyMatrixCell(PageReportModel.MatrixCellCollection matrixCells, int index)
			{
				if (matrixCells[index].ReportItems != null)
				{
					if (matrixCells[index].ReportItems.Count > 0)
					{
						IDesignerHost host = designer.GetDesignerHost();
						DesignerHelpers.DestroyRecursively(host, matrixCells[index].ReportItems[0], null, true);
					}
				}
				matrixCells.RemoveAt(index);
			}

			/// <summary>
			/// Destroys the subtotal's first item, then the subtotal component of the first cell
			/// whose DesignatedItem is this subtotal. The Subtotal object itself stays in the model
			/// until its grouping is removed.
			/// </summary>
			private void DestroySubtotal(PageReportModel.Subtotal subtotal)
			{
				if (subtotal == null)
					return;
				if (subtotal.ReportItems != null)
				{
					if (subtotal.ReportItems.Count > 0)
					{
						IDesignerHost host = designer.GetDesignerHost();
						DesignerHelpers.DestroyRecursively(host, subtotal.ReportItems[0], null, true);
					}
				}
				foreach (CellRegion cell in designer.cells)
				{
					if (cell.DesignatedItem == subtotal)
					{
						IDesignerHost host = designer.GetDesignerHost();
						host.DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
						break;
					}
				}
			}
			#endregion

			#region Matrix cell data manipulation
			/// <summary>
			/// Only header cells lead to a structural delete. The corner and data cells return
			/// false, and so does any delete that reports execution errors; callers then reset the
			/// cell instead.
			/// </summary>
			private bool DeleteDataCell(MatrixCellType cellType, CellRegion cell)
			{
				CommandStatus status;
				switch (cellType)
				{
					case MatrixCellType.DynamicRowGroup:
						status = DeleteDynamicRowGroup(cell);
						break;
					case MatrixCellType.DynamicColumnGroup:
						status = DeleteDynamicColumnGroup(cell);
						break;
					case MatrixCellType.StaticRowGroup:
						status = DeleteStaticRowGroup(cell);
						break;
					case MatrixCellType.StaticColumnGroup:
						status = DeleteStaticColumnGroup(cell);
						break;
					default:
						return false;
				}
				return (!status.HasExecutionErrors);
			}

			/// <summary>
			/// Puts a one-item serialized collection of the cell's report item on the clipboard.
			/// The false argument to SetDataObject means the data is not kept on the clipboard
			/// after the application exits.
			/// </summary>
			private static bool SerializeCell(CellRegion cell)
			{
				if (cell == null || cell.Designer == null)
					return false;

				var serializedItems = new SerializedReportItemCollection();
				var item = cell.Designer.Component as PageReportModel.ReportItem;
				if (item == null)
					return false;

				serializedItems.Add(new SerializedReportItem(item, null));
				if (serializedItems.Count == 0)
					return false;

				Clipboard.SetDataObject(serializedItems, false);
				return true;
			}

			/// <summary>
			/// Replaces the cell's item with the single item from the clipboard, deserialized into
			/// the same container. The old item is removed and destroyed first. The container is
			/// temporarily sited with the matrix's site when it has none, and the site is cleared
			/// again in finally.
			/// </summary>
			private PageReportModel.ReportItem DeserializeClipboard(CellRegion cellItem)
			{
				if (cellItem != null && cellItem.Designer != null &&
					cellItem.Designer.Component is PageReportModel.ReportItem item &&
					item.Parent is PageReportModel.IRdlContainer container)
				{
					if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
					{
						DataObjectNavigator dataObjectNavigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
						if (dataObjectNavigator != null && dataObjectNavigator.ObjectType == typeof(SerializedReportItemCollection))
						{
							if (dataObjectNavigator.SerializedData is SerializedReportItemCollection collection &&
								collection.Count == 1)
							{
								IDesignerHost host = designer.GetDesignerHost();
								container.ReportItems.Remove(item);
								DesignerHelpers.DestroyRecursively(host, item, null, true);

								bool needDestroy = false;
								if (container.Site == null)
								{
									container.Site = this.designer.ReportItem.Site;
									needDestroy = true;
								}

								try
								{
									item = collection[0].Deserialize(container, designer);
								}
								finally
								{
									if (needDestroy)
									{
										container.Site = null;
									}
								}
								if (item != null)
								{
									ReportItemDesigner newDesigner = host.GetDesigner(item) as ReportItemDesigner;
									if (newDesigner != null)
									{
										// Reset position of the pasted report item
										item.Top = item.Left = designer.DesignerCultureService.ZeroLength;
										cellItem.Designer = newDesigner;
										designer.Controls.Add(newDesigner);
										// A pasted item whose minimum size does not fit the parent
										// cell makes the method return null, so OnPaste passes
										// false when it ends the transaction.
										var minSize = newDesigner.MinimalSize;
										newDesigner.GetParentCellSize(out var pwidth, out var pheight);

										if (minSize.Width > pwidth || minSize.Height > pheight)
										{
											item = null;
										}
									}
								}
								return item;
							}
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Replaces the cell's item with a new default text box at the origin of the same
			/// container. It then rebuilds the cell's row and column components. It returns false
			/// when the cell has no item or container, or when the new item has no designer.
			/// </summary>
			private bool ReinializeCell(CellRegion cell)
			{
				PageReportModel.ReportItem item;
				PageReportModel.IRdlContainer container;
				if (cell == null ||
					cell.Designer == null ||
					(item = cell.Designer.Component as PageReportModel.ReportItem) == null ||
					(container = item.Parent as PageReportModel.IRdlContainer) == null)
				{
					return false;
				}

				IDesignerHost host = designer.GetDesignerHost();
				container.ReportItems.Remove(item);
				designer.Controls.Remove(cell.Designer);
				DesignerHelpers.DestroyRecursively(host, item, null, true);

				item = designer.CreateDefaultCellItem();

				item.Top = item.Left = designer.DesignerCultureService.ZeroLength;
				ReportItemDesigner itemDesigner = host.GetDesigner(item) as ReportItemDesigner;
				if (itemDesigner == null)
				{
					return false;
				}

				cell.Designer = itemDesigner;
				container.ReportItems.Add(item);
				this.designer.Controls.Add(itemDesigner);
				this.designer.ReinitializeRowAndColumn(cell);

				return true;
			}
			#endregion
		}

		/// <summary>
		/// Kind of grid region a cell falls in, as decided by GetCellType. Invalid means there is
		/// no selected cell.
		/// </summary>
		internal enum MatrixCellType
		{
			Invalid,
			Details,
			Corner,
			DynamicColumnGroup,
			StaticColumnGroup,
			DynamicRowGroup,
			StaticRowGroup
		}

		/// <summary>
		/// Panel that CreateWizard builds. HomePage is the default and the value handlers restore
		/// after showing a panel.
		/// </summary>
		private enum SmartPanelPage
		{
			HomePage,
			RowGrouping,
			ColumnGrouping,
			Filters
		}

		#endregion
	}
}

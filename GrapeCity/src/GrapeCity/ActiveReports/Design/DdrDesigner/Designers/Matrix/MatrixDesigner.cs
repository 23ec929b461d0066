/*
 * Presents a report Matrix as an editable grid of cells. InitializeGridData rebuilds a flat cell
 * list and one selectable wrapper component per grid row and column from the matrix model. Column
 * groupings become header rows and row groupings become header columns, followed by the data rows
 * and columns and at most one subtotal row and one subtotal column. UpdateGridAdapter recomputes
 * the cached row heights and column widths against the displayed size and each row's and column's
 * minimum size, and the GridController in gridUI calls back through the IGridDesigner members for
 * sizes, cells, selection and item assignment. Editing commands in the nested MatrixActionList
 * change the model inside a designer transaction, then call InitializeGridData, reset gridUI and
 * adjust the grid size. The cells, _matrixRows, _matrixColumns, _rowHeights and _columnWidths
 * fields describe one shared grid layout and are rebuilt together after every structural change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	/// <summary>
	/// MatrixDesigner class provides design-time support for <see cref="PageReportModel.Matrix"/> control.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class MatrixDesigner :
		ReportItemDesigner, IReportItemCompositeDesigner, IFixedSizeDesigner, IGridDesigner, IComponentUpdateProvider, IWizardProvider
	{
		/// <summary>
		/// Cached width of every grid column in grid order: one entry per row grouping, then one
		/// per matrix data column, then one more when a subtotal column exists. InitializeGridData
		/// fills it from the model, and UpdateGridAdapter and the resize methods adjust it
		/// afterwards.
		/// </summary>
		private IList<Length> _columnWidths;
		/// <summary>
		/// Cached height of every grid row in grid order: one entry per column grouping, then one
		/// per matrix data row, then one more when a subtotal row exists. It is indexed in step
		/// with _matrixRows.
		/// </summary>
		private IList<Length> _rowHeights;
		/// <summary>
		/// Set once Dispose has run, so the grid controller and the cell components are released at
		/// most once.
		/// </summary>
		private bool isDisposed;
		/// <summary>
		/// Taken from the component's site in Initialize and may be null, so InitializeGridAdapter
		/// checks it before raising a change notification.
		/// </summary>
		private CoreNotificationService notificationService;
		/// <summary>
		/// Non-null only between StartComponentUpdate and EndComponentUpdate, the span in which the
		/// interactive add-group commands run; it is exposed through IComponentUpdateProvider.
		/// </summary>
		private ComponentUpdate _componentUpdate;

		internal override void SynchronizeWithDesigner(bool synchronize)
		{
			// Forwards the request to the shared grid synchronization helper of the base designer.
			SynchronizeGridUIWithDesigner(synchronize);
		}

		internal override SizeF GetReportOffsetForChild(ReportComponent child)
		{
			// The base offset is extended by the widths of all grid columns left of the child's
			// cell and the heights of all grid rows above it, in twips. For example, with cached
			// widths of 1in and 2in and a cell whose FirstColumn is 2, 1440 + 2880 = 4320 twips
			// are added horizontally.
			SizeF toAdd = base.GetReportOffsetForChild(child);
			var item = child as ReportItem;
			if (item == null)
				return toAdd;

			// Before the grid has been built there is no layout to measure, so the base offset is
			// returned unchanged.
			if (cells == null || _columnWidths == null || _rowHeights == null)
				return toAdd;

			// Looks the child up by its designated subtotal component first and then by the cell's
			// item (see MatrixCells.GetCell).
			var cell = cells.GetCell(item);
			if (cell == null)
				return toAdd;
			// If the cached size lists are shorter than the cell's position, they no longer match
			// the cell list, and only the base offset is used.
			if (_columnWidths.Count <= cell.FirstColumn || _rowHeights.Count <= cell.FirstRow)
				return toAdd;

			return new SizeF(toAdd.Width + _columnWidths.Take(cell.FirstColumn).Aggregate(0f, (a, b) => a + b.ToTwips()),
				toAdd.Height + _rowHeights.Take(cell.FirstRow).Aggregate(0f, (a, b) => a + b.ToTwips()));
		}

		internal PageReportModel.Matrix ReportItem
		{
			// Typed view of the designed component; it is null when the component is not a Matrix.
			get { return base.ReportItem as PageReportModel.Matrix; }
		}

		public override Glyph ControlGlyph
		{
			get
			{
				// The glyph belongs to the grid controller, which exists only after Initialize and
				// until Dispose clears it.
				if (gridUI == null)
					return null;
				return gridUI.ControlGlyph;
			}
		}

		#region Styles

		/// <summary>
		/// Style properties the designer offers for the matrix; StyleProperties returns this shared
		/// array.
		/// </summary>
		private static readonly Styles[] StylesArray =
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth,
			Styles.Font,
			Styles.Padding,
			Styles.Format,
			Styles.TextDecoration,
			Styles.TextAlign,
			Styles.VerticalAlign,
			Styles.Color,
			Styles.Direction,
			Styles.WritingMode,
			Styles.Language,
			Styles.UnicodeBiDi,
			Styles.Calendar,
			Styles.NumeralLanguage,
			Styles.NumeralVariant,
			Styles.StyleName
		};
		#endregion // Styles

		#region GridAdapter

		/// <summary>
		/// Size remembered only while an undo operation is in progress; see ActualComponentSize.
		/// </summary>
		private Size _actualComponentSize;
		/// <summary>
		/// All cells of the grid (corner, group headers, data and subtotal cells). Each cell
		/// records its first row and column, its spans and the designer of the report item it
		/// shows.
		/// </summary>
		private MatrixCells cells;
		/// <summary>
		/// Controller that draws the grid, hit-tests it and assigns items to cells; created in
		/// Initialize and disposed in Dispose.
		/// </summary>
		private GridController gridUI;
		/// <summary>
		/// One wrapper component per grid row, in the same order as _rowHeights. The wrappers are
		/// created through the designer host, so rows can be selected like components.
		/// </summary>
		private MatrixRow[] _matrixRows;
		/// <summary>
		/// One wrapper component per grid column, in the same order as _columnWidths.
		/// </summary>
		private MatrixColumn[] _matrixColumns;
		#endregion // GridAdapter

		static MatrixDesigner()
		{
			// When the culture service is available, the matrix's culture-specific default width
			// and height are registered once per process as the preferable size for new matrices.
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null) {
				cultureService.AddPreferableComponentSize(typeof(MatrixDesigner),
					new DesignSize(cultureService.MatrixDefaultWidth, cultureService.MatrixDefaultHeight));
			}
		}

		/// <summary>
		/// visible property helper for ddr merge
		/// </summary>
		public bool IsVisible
		{
			get
			{
				// True when the layer named by LayerName is shown in the designer.
				var currentLayer = GetReportDefinition().Report.Layers.First(a => a.Name == LayerName);
				return currentLayer == null || currentLayer.DesignerVisible;
			}
		}

		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
		{
			get
			{
				// The fixed-size glyph is owned by the grid controller, so there is none before
				// Initialize or after Dispose.
				if (gridUI == null)
					return null;
				return gridUI.FixedSizeGlyph;
			}
		}

		DesignPoint IFixedSizeDesigner.CurrentLocation
		{
			get { return CurrentLocation; }
		}

		#region Virtual Methods
		/// <summary>
		/// ComponentChanged event handler.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Only a change to the matrix itself on a member flagged as size-synchronizing
			// recomputes the cached grid sizes, without taking sizes from the display. The
			// fixed-size area is invalidated before the base handler runs.
			var component = Component;
			if (e != null && e.Component == component && e.Member.GetSynchSize())
				UpdateGridAdapter(false, false);
			InvalidateFixedSizeArea(e, component);
			base.OnComponentChanged(sender, e);
		}

		protected internal override DesignSize MinimalSize
		{
			get
			{
				// Built lazily, because the minimal size can be asked for before the grid data
				// exists.
				if (_matrixColumns == null || _matrixRows == null)
					InitializeGridData();
				// The minimum is the sum of every column wrapper's minimum width and every row
				// wrapper's minimum height, including header and subtotal rows and columns.
				DesignSize actualMinSize = new DesignSize(
					_matrixColumns.Aggregate(DesignerCultureService.ZeroLength, (a, b) => (a = a + b.GetMinWidth())),
					_matrixRows.Aggregate(DesignerCultureService.ZeroLength, (a, b) => (a = a + b.GetMinHeight())));
				// Inside a parent container the minimum is capped at the parent's maximal size, so
				// a matrix never demands more room than its container can give.
				return Parent == null ? actualMinSize : actualMinSize.RestrictAtMaxSize(Parent.MaximalSize);
			}
		}
		#endregion // Virtual Methods

		#region ReportComponentDesigner Overrides
		/// <summary>
		/// See <see cref="ReportComponentDesigner.InitializeComponentDefaults"/>
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			// Builds the smallest usable matrix: a corner text box, one row grouping and one
			// column grouping with empty group expressions, one data column at the default width
			// and one data row.
			base.InitializeComponentDefaults();

			this.ReportItem.Corner = new Corner();
			this.ReportItem.Corner.ReportItems.Add(CreateDefaultCellItem());
			var rowgroup = CreateRowGrouping(ExpressionInfo.FromString(string.Empty), string.Empty);
			this.ReportItem.RowGroupings.Add(rowgroup);
			var colgroup = CreateColumnGrouping(ExpressionInfo.FromString(string.Empty), string.Empty);
			this.ReportItem.ColumnGroupings.Add(colgroup);
			// The data column has to be added before CreateMatrixRow runs, because that method
			// creates one cell for each existing MatrixColumns entry; in the other order the row
			// would get no cells.
			PageReportModel.MatrixColumn col = new PageReportModel.MatrixColumn();
			col.Width = DesignerCultureService.MatrixCellDefaultWidth;
			this.ReportItem.MatrixColumns.Add(col);
			PageReportModel.MatrixRow row = CreateMatrixRow();
			this.ReportItem.MatrixRows.Add(row);

			// Builds the cells and row/column wrappers now, so the size steps below and
			// UpdateGridAdapter have grid data to work on.
			InitializeGridData();

			// The display size uses the requested component size when it is defined and the
			// preferable size otherwise. The model width and height hold the preferable size while
			// Size is assigned and are then set to the requested values.
			DesignSize prefSize = GetPreferableComponentSize();
			DesignSize designSize = ComponentSize;
			this.ReportItem.Width = prefSize.Width;
			this.ReportItem.Height = prefSize.Height;
			this.Size = ConversionService.ToDisplaySize(
				designSize.Width.IsUndefined ? prefSize.Width : designSize.Width,
				designSize.Height.IsUndefined ? prefSize.Height : designSize.Height);
			this.ReportItem.Width = designSize.Width;
			this.ReportItem.Height = designSize.Height;
			// With initialize true the cached sizes from InitializeGridData are kept; only the
			// minimum-size correction runs, and the sizes are pushed to the wrappers because
			// synchronize is false.
			UpdateGridAdapter(false, true);
		}

		private void StartTransaction()
		{
			// Every matrix edit goes through the same transaction option, so the whole matrix is
			// serialized for undo.
			StartMatrixTransaction();
		}

		internal void StartMatrixTransaction()
		{
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
		}

		internal override void OnControlGlyphInitialized()
		{
			// Lets the grid controller finish its setup once the container glyph exists.
			if (gridUI != null)
				gridUI.OnContainerInitialized();
		}
		#endregion

		#region IComponent overrides
		/// <summary>
		/// <see cref="IComponent.Initialize"/>
		/// </summary>
		public override void Initialize(IComponent component)
		{
			// The component must already be sited: its site supplies the accessible name and the
			// notification service.
			base.Initialize(component);

			AccessibleName = component.Site.Name;

			// Shadow properties are registered before the action list is added; the grid
			// controller is created last, with this designer as its data source.
			AddShadowProxies(component);

			notificationService = component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			base.ActionLists.Add(new MatrixDesigner.MatrixActionList(this));
			gridUI = new GridController(this);
		}
		/// <summary>
		/// clear any referred resources to avoid possible leaks.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// A second call returns at once. The base Dispose runs in every case, even if cleanup
			// throws.
			if (isDisposed)
				return;
			try
			{
				// Managed cleanup (the grid controller, the cell items and the wrappers) runs only
				// for an explicit Dispose, not from a finalizer.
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

		private void DisposeRowsAndColumns()
		{
			// Destroys the current row and column wrappers through the designer host. The arrays
			// are left in place, so the caller must replace them, as InitializeGridData does.
			IDesignerHost host = GetDesignerHost();
			if (_matrixRows != null)
			{
				foreach (var row in _matrixRows)
				{
					host.DestroyComponent(row);
				}
			}
			if (_matrixColumns != null)
			{
				foreach (var column in _matrixColumns)
				{
					host.DestroyComponent(column);
				}
			}
		}

		private void DisposeItems()
		{
			// Without a sited model there are no host components to destroy.
			if (ReportItem == null || ReportItem.Site == null)
				return;

			IDesignerHost host = GetDesignerHost();
			if (cells != null)
			{
				// Each cell's report item is destroyed with its children, and any subtotal
				// component attached to the cell is destroyed and cleared, before the row and
				// column wrappers are destroyed.
				foreach (CellRange2 cell in cells)
				{
					if (cell != null && cell.Designer != null)
						host.DestroyRecursively(cell.Designer.Component as ReportItem,
							this.GetFplDesigner(),
							true);
					if (cell != null && cell.DesignatedItem != null)
					{
						host.DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
					}
				}
			}
			DisposeRowsAndColumns();
		}
		#endregion

		#region ReportComponentDesigner overrides
		/// <summary>
		/// See <see cref="ReportComponentDesigner.CopyReportItemProperties"/>
		/// </summary>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
		}
		#endregion

		#region IReportItemCompositeDesigner overrides
		bool IReportItemCompositeDesigner.Add(ReportItem instance, DesignPoint optLocation)
		{
			// The new item goes to the selected cell, or to the first cell when nothing in the
			// grid is selected (see GetCellForItemAdding).
			var cell = GetCellForItemAdding();
			return gridUI.AssignReportItemToCell(instance, cell);
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.Add(Type)"/>
		/// </summary>
		public ReportItem Add(Type type)
		{
			// Creates the item through the grid controller for the chosen cell. Null is returned
			// when creation fails, and in that case nothing is assigned.
			var cell = GetCellForItemAdding();
			var newInstance = gridUI.CreateCellItem(type, cell);
			if (newInstance == null)
				return null;
			gridUI.AssignReportItemToCell(newInstance, cell);
			return newInstance;
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.Add(Type,DesignPoint,DesignSize)"/>
		/// </summary>
		public ReportItem Add(Type type, DesignPoint location, DesignSize size)
		{
			// Location and size are ignored, because an item placed in a matrix fills its cell.
			return Add(type);
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.Delete"/>
		/// </summary>
		public bool Delete(ReportItem item)
		{
			// Cell items are not removed through this interface; the call always reports false.
			return false;
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.Contains"/>
		/// </summary>
		public bool Contains(ReportItemDesigner itemDesigner)
		{
			// An item belongs to the matrix when its designer is among this designer's child
			// controls.
			return Controls.Contains(itemDesigner);
		}
		/// <summary>
		/// <see cref="IReportItemCompositeDesigner.CanAccept"/>
		/// </summary>
		public CompositionCapabilities CanAccept(Object data)
		{
			// Null data and data that carries a content placeholder are refused. Items and types
			// are checked against the type rule that excludes lines and tables of contents, and
			// report library entries go through the entry rule.
			if (data == null || GetDesignerHost().DataContainsContentPlaceHolder(data))
				return new CompositionCapabilities(false);
			if (data is ReportItem)
				return new CompositionCapabilities(CanAccept(data.GetType()));
			if (data is Type)
				return new CompositionCapabilities(CanAccept(data as Type));
			if (data is ReportItemEntry)
				return new CompositionCapabilities(CanAccept(data as ReportItemEntry));
			var navigator = data as DataObjectNavigator;
			if (navigator != null)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					ReportItemEntry tbox = (ReportItemEntry)navigator.SerializedData;
					return new CompositionCapabilities(CanAccept(tbox));
				}
				// Fields dragged from the data explorer are always accepted here; AssignDataToCell
				// decides what happens to them.
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					return new CompositionCapabilities(true);
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
					return new CompositionCapabilities(CanAccept(navigator.ObjectType));
				// Dragged glyphs are accepted only as a single glyph whose component type passes
				// the type rule.
				var components = navigator.GetObject() as GlyphCollection;
				if (components != null)
				{
					if ((components.Count > 1) || (components[0] == null) || (components[0].Component == null))
						return new CompositionCapabilities(false);
					return new CompositionCapabilities(CanAccept(components[0].Component.GetType()));
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// <see cref="IReportItemCompositeDesigner.CanAccept(Point,Object)"/>
		/// </summary>
		public CompositionCapabilities CanAccept(Point point, Object data)
		{
			// The grid controller decides by position only after the data itself has passed the
			// type checks above.
			if ((bool)CanAccept(data))
				return new CompositionCapabilities(gridUI.CanAccept(point, data));
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.ValidateBounds"/>.
		/// </summary>
		public void ValidateBounds()
		{
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.SetBounds"/>.
		/// </summary>
		public void SetBounds(DesignPoint location, DesignSize size)
		{
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.NotifyChildBoundsUpdate"/>.
		/// </summary>
		public void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			// SetBounds does nothing, so a child's new bounds never resize or move the matrix.
			SetBounds(location, size);
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.TransferItems"/>
		/// </summary>
		/// <returns>
		/// <value>false</value>
		/// </returns>
		public bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
		{
			// Items cannot be moved into a matrix in bulk; the transfer is always declined.
			return false;
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.GetDesignerPosition"/>
		/// </summary>
		public Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			// Items inside a matrix have no free position; both the position and the container
			// offset are reported as empty.
			containerOffset = Point.Empty;
			return Point.Empty;
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.GetComponentPosition"/>
		/// </summary>
		public Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			// Same as GetDesignerPosition: cell items have no position of their own in the matrix.
			containerOffset = Point.Empty;
			return Point.Empty;
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.RePositionInContainer"/>
		/// </summary>
		public void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			return;
		}

		/// <summary>
		/// See <see cref="IReportItemCompositeDesigner.ReplaceItem"/>
		/// </summary>
		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			// Only an item that currently occupies a cell can be replaced; otherwise the call does
			// nothing.
			if (oldInstance == null)
				return;
			CellRange2 cell = gridUI.GetIemCell(oldInstance);
			if (cell == null)
				return;
			((IGridDesigner)this).AssignReportItemToCell(newInstance, cell);
			gridUI.Reset(false);
		}

		#endregion // IReportItemCompositeDesigner overrides

		#region ReportItemDesigner Overrides
		/// <summary>
		/// See <see cref="ReportItemDesigner.StyleProperties"/>
		/// </summary>
		public override Styles[] StyleProperties
		{
			// All matrices share the same static style list.
			get { return StylesArray; }
		}

		protected override bool IsApplicable(string propertyName)
		{
			// RepeatWith is never shown for a matrix.
			if (propertyName == "RepeatWith")
				return false;
			// When the matrix sits in a cell of a parent grid, the parent cell sets its size and
			// location, so those properties are hidden.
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

		#region Shadowed Properties

		[ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription"), LocalizedCategory("Layout")]
		internal bool NewSection
		{
			// Pass-through to the model, exposed as a Layout shadow property.
			get { return ReportItem.NewSection; }
			set { ReportItem.NewSection = value; }
		}

		[ShadowProperty("PropertySize", "PropertySizeDescription", true), LocalizedCategory("Layout"), DisplayName("Size")]
		[RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			get { return base.ComponentSize; }
			set
			{
				// The size is clamped to the allowed range first, and the fixed size is recomputed
				// for the clamped size.
				value = RestrictToMinMaxSize(value);
				var fixedSize = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), value);
				// Outside undo the fixed size goes through SetShadowProperty; during undo it is
				// written directly through the FixedSize property.
				if (UndoService.UndoInProgress == false)
					SetShadowProperty("FixedSize", fixedSize);
				else
					FixedSize = fixedSize;

				// The component size itself changes only after the fixed size has been updated.
				base.ComponentSize = value;
			}
		}

		[ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription"), LocalizedCategory("Layout")]
		// This property is FPL only, RDL doesn't support it.
		[FplOnly]
		private DesignSize FixedSize
		{
			// Built from the model's fixed width and height.
			get { return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight); }
			set
			{
				// The value is limited by RestrictFixedSize before both model dimensions are
				// written.
				value = RestrictFixedSize(value);
				ReportItem.FixedWidth = value.Width;
				ReportItem.FixedHeight = value.Height;
			}
		}

		[ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription"), Category("Data")]
		// This property is FPL only, RDL doesn't support it.
		[FplOnly]
		private string OverflowName
		{
			// Pass-through to the model's OverflowName.
			get { return ReportItem.OverflowName; }
			set { ReportItem.OverflowName = value; }
		}

		private void AddShadowProxies(IComponent component)
		{
			// A new Matrix serves only as a source of property metadata for the shadow proxies.
			// The Filters list is copied from it, so it starts with the prototype's filters.
			var proto = new PageReportModel.Matrix();
			Filters = proto.Filters.ToList();
			AddProperty(proto, x => x.LayoutDirection,
				Categories.Layout,
				new DescriptionAttribute(CommonResources.PropertyLayoutDirectionDescription),
				new DisplayNameAttribute(CommonResources.PropertyLayoutDirection));

			AddProperty(proto, x => x.GroupsBeforeRowHeaders,
				Categories.Layout,
				new DescriptionAttribute(CommonResources.PropertyGroupsBeforeRowHeadersDescription),
				new DisplayNameAttribute(CommonResources.PropertyGroupsBeforeRowHeaders));

			AddProperty(proto, x => x.CellDataElementName,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyCellDataElementNameDescription),
				new DisplayNameAttribute(CommonResources.PropertyCellDataElementName));

			AddProperty(proto, x => x.CellDataElementOutput,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyCellDataElementOutputDescription),
				new DisplayNameAttribute(CommonResources.PropertyCellDataElementOutput));

			AddProperty(proto, x => x.DataSetName,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription),
				new DisplayNameAttribute(CommonResources.PropertyDataSetName));

			// Filters is registered on the designer rather than the prototype, so the property
			// grid edits the designer's list through the filter editor.
			AddProperty(this, x => x.Filters,
				Categories.Data,
				new EditorAttribute(typeof(FiltersUiTypeEditor<ReportItem>), typeof(UITypeEditor)),
				new DescriptionAttribute(CommonResources.PropertyFiltersDescription),
				new DisplayNameAttribute(CommonResources.PropertyFilters)
				);

			AddProperty(proto, x => x.NoRows,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyNoRowsDescription),
				new DisplayNameAttribute(CommonResources.PropertyNoRows));

			AddProperty(proto, x => x.KeepTogether,
				Categories.Layout,
				new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
				new DisplayNameAttribute(CommonResources.PropertyKeepTogether));

			// Page break properties are offered only outside dashboard reports.
			if (!component.IsDashboardReport())
			{
				AddProperty(proto, x => x.PageBreakAtStart,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyPageBreakAtGroupStartDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupStart));

				AddProperty(proto, x => x.PageBreakAtEnd,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyPageBreakAtGroupEndDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupEnd));
			}
		}

		/// <summary>
		/// Designer-side filter list shown in the property grid; it starts with the prototype's
		/// filters and is set only inside this class.
		/// </summary>
		public List<Filter> Filters { get; private set; }

		#endregion // Shadowed Properties

		#region IGridDesigner Members

		GridController IGridDesigner.GridUI
		{
			// The same controller instance that Initialize creates; null after Dispose.
			get { return gridUI; }
		}
		private void InitializeGridAdapter()
		{
			// Rebuilds the grid data, then raises an empty component-changed notification so
			// listeners refresh, when the notification service exists.
			InitializeGridData();
			if (notificationService != null)
				notificationService.OnComponentsChanged(this, notificationService.EmptyComponentChangedEventArgs);
		}

		private void ReinitializeRowAndColumn(CellRange2 cell)
		{
			// Needed after a cell's item is replaced. The wrappers of the cell's first column and
			// first row are destroyed and recreated under their old site names, and each is set up
			// again from the same model column or row, or from its grouping when it had none.
			var host = GetDesignerHost();
			if (cell == null || host == null)
				return;
			// reinitialize single matrixColumn.
			if (cell.FirstColumn >= 0 && cell.FirstColumn < _matrixColumns.Length)
			{
				var matrixColumn = _matrixColumns[cell.FirstColumn].Column;
				var grouping = _matrixColumns[cell.FirstColumn].Grouping;
				// The site name is read before DestroyComponent, because a destroyed component is
				// removed from its container and has no site afterwards.
				var name = _matrixColumns[cell.FirstColumn].Site.Name;
				host.DestroyComponent(_matrixColumns[cell.FirstColumn]);
				_matrixColumns[cell.FirstColumn] = host.CreateComponent(typeof(MatrixColumn), name) as MatrixColumn;
				if (matrixColumn != null)
					_matrixColumns[cell.FirstColumn].Initialize(ReportItem, matrixColumn, cell.FirstColumn);
				else
					_matrixColumns[cell.FirstColumn].Initialize(ReportItem, grouping, cell.FirstColumn);
			}
			// reinitialize single matrixRow.
			if (cell.FirstRow >= 0 && cell.FirstRow < _matrixRows.Length)
			{
				var matrixRow = _matrixRows[cell.FirstRow].Row;
				var grouping = _matrixRows[cell.FirstRow].Grouping;
				var name = _matrixRows[cell.FirstRow].Site.Name;
				host.DestroyComponent(_matrixRows[cell.FirstRow]);
				_matrixRows[cell.FirstRow] = host.CreateComponent(typeof(MatrixRow), name) as MatrixRow;
				if (matrixRow != null)
					_matrixRows[cell.FirstRow].Initialize(ReportItem, matrixRow, cell.FirstRow);
				else
					_matrixRows[cell.FirstRow].Initialize(ReportItem, grouping, cell.FirstRow);
			}
		}

		private void DisposeCellSubtotals()
		{
			// Only the subtotal components attached to cells are destroyed here; the cells' report
			// items are handled elsewhere.
			var host = GetDesignerHost();
			if (cells == null || host == null)
				return;
			foreach (CellRange2 cell in cells)
			{
				// Cleared after destruction, so a later pass over the same cells does not destroy
				// the component a second time.
				if (cell.DesignatedItem != null)
				{
					host.DestroyComponent(cell.DesignatedItem);
					cell.DesignatedItem = null;
				}
			}
		}

		private void InitializeGridData()
		{
			var host = GetDesignerHost();
			// dispose old subtotal cells. Matrix items were already disposed by DestroyRecursively.
			DisposeCellSubtotals();

			// Starts from a new cell list and new size lists, so no entry from the previous layout
			// survives the rebuild.
			cells = new MatrixCells(this);
			_columnWidths = new List<Length>();
			_rowHeights = new List<Length>();
			// Counts come from the model before the old wrappers are destroyed. Example: with 2
			// column groupings, 2 data rows, 1 row grouping, 3 data columns and a column subtotal,
			// the grid has 4 rows and 5 columns.
			var rowsCount = GetNumberOfRows();
			var columnCount = GetNumberOfColumns();
			// The old wrappers are destroyed before the arrays are replaced, so none stays
			// registered with the host.
			DisposeRowsAndColumns();
			// Raises a change notification for the previous first-row wrapper through the host's
			// change service before the arrays are replaced.
			if ((_matrixRows != null) && (_matrixRows.Length > 0))
			{
				IComponentChangeService csvc = (IComponentChangeService)host;
				csvc.OnComponentChanged(_matrixRows[0], null, null, null);
			}
			_matrixRows = new MatrixRow[rowsCount];
			_matrixColumns = new MatrixColumn[columnCount];
			var rowCounter = 0;
			var columnCounter = 0;
			var rowIndex = 0;
			// Only data rows and data columns add to these totals. They become the height of the
			// subtotal row and the width of the subtotal column, because a subtotal spans all the
			// data.
			var totalWidth = DesignerCultureService.ZeroLength;
			var totalHeight = DesignerCultureService.ZeroLength;

			// Column groupings form the header rows at the top, each as tall as its grouping.
			foreach (ColumnGrouping grouping in ReportItem.ColumnGroupings)
			{
				_matrixRows[rowIndex] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
				_matrixRows[rowIndex].Initialize(ReportItem, grouping, rowIndex);
				rowIndex++;
				_rowHeights.Add(grouping.Height);
				rowCounter++;
			}

			// Data rows follow the header rows. Their heights are cached and summed for the
			// subtotal row.
			foreach (PageReportModel.MatrixRow row in ReportItem.MatrixRows)
			{
				_matrixRows[rowIndex] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
				_matrixRows[rowIndex].Initialize(ReportItem, row, rowIndex);
				rowIndex++;
				_rowHeights.Add(row.Height);
				totalHeight += row.Height;

			}
			var columnIndex = 0;
			// Row groupings form the header columns on the left, each as wide as its grouping.
			foreach (RowGrouping grouping in ReportItem.RowGroupings)
			{
				_matrixColumns[columnIndex] = host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn;
				_matrixColumns[columnIndex].Initialize(ReportItem, grouping, columnIndex);
				columnIndex++;
				_columnWidths.Add(grouping.Width);
				columnCounter++;
			}
			// Data columns follow the header columns. Their widths are cached and summed for the
			// subtotal column.
			foreach (PageReportModel.MatrixColumn column in ReportItem.MatrixColumns)
			{
				_matrixColumns[columnIndex] = host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn;
				_matrixColumns[columnIndex].Initialize(ReportItem, column, columnIndex);
				columnIndex++;
				_columnWidths.Add(column.Width);
				totalWidth += column.Width;
			}
			// The corner spans all header rows and header columns. Example: 2 column groupings and
			// 1 row grouping give a corner at row 0, column 0 with a row span of 2 and a column
			// span of 1.
			cells.Add(this.ReportItem.Corner, 0, rowCounter, 0, columnCounter);

			// create column grouping cells

			var cellRow = 0;
			// Each column grouping fills one header row. Static columns get one cell per static
			// column, shifted right by the number of row groupings; a dynamic grouping gets one
			// cell spanning all data columns.
			foreach (ColumnGrouping columnGrouping in this.ReportItem.ColumnGroupings)
			{
				if ((columnGrouping.StaticColumns != null) && (columnGrouping.StaticColumns.Count > 0))
				{
					for (int column = 0; column < columnGrouping.StaticColumns.Count; column++)
						cells.Add(columnGrouping.StaticColumns[column], cellRow, 1, column + ReportItem.RowGroupings.Count, 1);
				}
				else
				{
					// A grouping with no static and no dynamic columns is skipped by continue, so
					// cellRow is not advanced for it.
					if (columnGrouping.DynamicColumns == null)
						continue;
					cells.Add(columnGrouping.DynamicColumns, cellRow, 1, ReportItem.RowGroupings.Count, ReportItem.MatrixColumns.Count);
					if ((columnGrouping.DynamicColumns.Subtotal != null) && (columnGrouping.DynamicColumns.Subtotal.ReportItems.Count > 0))
					{
						// The subtotal column wrapper is created only for the first grouping that
						// has a subtotal. Later subtotal cells reuse the last column through
						// columnIndex - 1.
						if (columnIndex < columnCount)
						{
							_matrixColumns[columnIndex] = host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn;
							_matrixColumns[columnIndex].Initialize(ReportItem, columnIndex);
							columnIndex++;
							_columnWidths.Add(totalWidth);
						}
						// The subtotal cell is marked as such and gets a MatrixSubtotal component,
						// so selecting the cell can reach the subtotal's properties as well as its
						// text box.
						CellRange2 cell = CreateGridCell(columnGrouping.DynamicColumns.Subtotal, cellRow, 1, columnIndex - 1, 1);
						var subtotal = host.CreateComponent(typeof(MatrixSubtotal)) as MatrixSubtotal;
						subtotal.Initialize(ReportItem, columnGrouping.DynamicColumns.Subtotal);
						cell.DesignatedItem = subtotal;
						cell.CellDesignation = CellRange2.Designation.Subtotal;
						cells.Add(cell);
					}
				}
				cellRow++;
			}

			// cells for row grouping row

			var rowIdex = 0;
			// Each row grouping fills one header column. Static rows get one cell per row, shifted
			// down by the number of column groupings; a dynamic grouping gets one cell spanning
			// all data rows.
			foreach (RowGrouping rowGrouping in this.ReportItem.RowGroupings)
			{
				if ((rowGrouping.StaticRows != null) && (rowGrouping.StaticRows.Count > 0))
				{
					for (int row = 0; row < rowGrouping.StaticRows.Count; row++)
						cells.Add(rowGrouping.StaticRows[row], row + ReportItem.ColumnGroupings.Count, 1, rowIdex, 1);
				}
				else
				{
					if (rowGrouping.DynamicRows == null)
						continue;
					cells.Add(rowGrouping.DynamicRows, ReportItem.ColumnGroupings.Count, ReportItem.MatrixRows.Count, rowIdex, 1);
				}
				// rowIdex ends as the number of header columns that were filled, and the data
				// cells start at that column.
				rowIdex++;
			}

			// set data cells

			foreach (PageReportModel.MatrixRow row in ReportItem.MatrixRows)
			{
				int cellColumnIndex = rowIdex;
				foreach (PageReportModel.MatrixCell matrixCell in row.MatrixCells)
				{
					cells.Add(matrixCell, cellRow, 1, cellColumnIndex, 1);
					cellColumnIndex++;
				}
				cellRow++;
			}

			// The subtotal row works like the subtotal column: one wrapper, created once with the
			// summed data height, and a subtotal cell in the last row under each row grouping that
			// has a subtotal.
			if (GetHasSubtotalRow())
			{
				rowIdex = 0;
				foreach (RowGrouping rowGrouping in this.ReportItem.RowGroupings)
				{
					if ((rowGrouping.DynamicRows != null) && (rowGrouping.DynamicRows.Subtotal != null) && (rowGrouping.DynamicRows.Subtotal.ReportItems.Count > 0))
					{
						if (rowIndex < rowsCount)
						{
							_matrixRows[rowIndex] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
							_matrixRows[rowIndex].Initialize(ReportItem, rowIndex);
							rowIndex++;
							_rowHeights.Add(totalHeight);
						}
						// rowIndex - 1 is the single subtotal row, shared by all row groupings
						// that have a subtotal.
						CellRange2 cell = CreateGridCell(rowGrouping.DynamicRows.Subtotal, rowIndex - 1, 1, rowIdex, 1);
						var subtotal = host.CreateComponent(typeof(MatrixSubtotal)) as MatrixSubtotal;
						subtotal.Initialize(ReportItem, rowGrouping.DynamicRows.Subtotal);
						cell.DesignatedItem = subtotal;
						cell.CellDesignation = CellRange2.Designation.Subtotal;
						cells.Add(cell);
					}
					rowIdex++;
				}
			}
		}

		private void UpdateGridAdapter(bool synchronize, bool initialize)
		{
			// leave row heights, column widths but update all content
			Length totalWidth = DesignerCultureService.ZeroLength;
			// With synchronize set, the reference width is the sum of the cached widths;
			// otherwise, or when that sum is zero, it is the model width.
			if (synchronize)
			{
				if (_columnWidths != null)
					totalWidth = _columnWidths.Aggregate(totalWidth, (a, b) => { return a + b; });
			}
			if (totalWidth == DesignerCultureService.ZeroLength)
				totalWidth = ReportItem.Width;


			Length parentCellWidth = Length.Empty;
			bool forceUpdate = false;
			// Inside a parent grid the parent cell's width becomes the target the columns have to
			// fill.
			if (IsParentGrid)
			{
				Length tmp;
				GetParentCellSize(out parentCellWidth, out tmp);
			}

			// minWidth is the data columns' widths, scaled through CalculateWidth against the
			// displayed width; it is compared with the parent cell width below.
			Length minWidth = Length.Empty;
			// Check column widths
			for (int i = 0; i < ReportItem.MatrixColumns.Count; i++)
				minWidth = minWidth + ConversionService.CalculateWidth(ReportItem.Width,
								ActualComponentSize.Width,
								ReportItem.MatrixColumns[i].Width,
								synchronize);
			// With initialize set, the cached widths are kept as they are. Otherwise they are
			// rebuilt only when the displayed width differs from the reference width, or when a
			// parent cell's width differs from the model width.
			if (initialize == false)
			{
				if ((ConversionService.ToDisplayWidth(totalWidth) != ActualComponentSize.Width) ||
					((IsParentGrid) && (parentCellWidth != ReportItem.Width)))
				{
					_columnWidths = new List<Length>();
					Length totalSize = DesignerCultureService.ZeroLength;
					Length width;
					foreach (RowGrouping grouping in ReportItem.RowGroupings)
					{
						width = ConversionService.CalculateWidth(ReportItem.Width,
								ActualComponentSize.Width,
								grouping.Width,
								synchronize);
						_columnWidths.Add(width);
						totalSize += width;
					}

					// Without a subtotal column the last data column is not computed; it receives
					// the remaining width below. With a subtotal column every data column is
					// computed and the remainder becomes the subtotal column. Example: a 4in
					// target with computed widths 1in (group) and 1in (first data column) leaves
					// 2in for the last column.
					bool hasSubtotalColumn = GetHasSubtotalColumn();
					// Do not update last column, if it is default dynamic width.
					int maxIndex = ReportItem.MatrixColumns.Count;
					if (!hasSubtotalColumn)
						--maxIndex;
					for (int i = 0; i < maxIndex; i++)
					{
						width = ConversionService.CalculateWidth(ReportItem.Width,
								ActualComponentSize.Width,
								ReportItem.MatrixColumns[i].Width,
								synchronize);
						_columnWidths.Add(width);
						totalSize += width;
					}
					if (IsParentGrid)
					{
						// If the parent cell is narrower than minWidth, every cached width is
						// scaled by their ratio: a 2880-twip cell against a 3600-twip minimum
						// scales each width by 0.8. The last column then gets whatever the scaled
						// widths leave.
						width = parentCellWidth - totalSize;
						// Sync widths so they match the parent container.
						if (parentCellWidth.ToTwips() < minWidth.ToTwips())
						{
							var difference = parentCellWidth.ToTwips() / minWidth.ToTwips();
							var updatedWidth = Length.Empty;
							for (var i = 0; i < _columnWidths.Count; i++)
							{
								var value = _columnWidths[i];
								value = Length.FromTwips(value.ToTwips()*difference, value.OriginalUnit);
								_columnWidths[i] = value;
								updatedWidth += value;
							}
							width = parentCellWidth - updatedWidth;
						}
						// A parent grid always forces the new widths onto the wrappers and raises
						// a change notification.
						forceUpdate = true;
					}
					else
					{
						// Outside a parent grid the target is the displayed width converted to
						// design units when synchronizing, and the model width otherwise.
						width = (synchronize ?
							ConversionService.DisplayXToDesignX(ActualComponentSize.Width, totalWidth.OriginalUnit) :
							ReportItem.Width)
							- totalSize;
					}
					// The remainder is never negative; if the other columns already exceed the
					// target, the last column gets zero width.
					if (width < DesignerCultureService.ZeroLength)
						width = DesignerCultureService.ZeroLength;
					_columnWidths.Add(width);
				}
			}
			// Also forces the update when the parent cell width and the scaled data width differ,
			// even if the widths were not rebuilt.
			if (IsParentGrid && parentCellWidth.ToTwips() != minWidth.ToTwips())
			{
				forceUpdate = true;
			}

			// Heights follow the same steps as widths, without any parent-grid handling.
			Length totalHeight = DesignerCultureService.ZeroLength;
			if (synchronize && _rowHeights != null)
				totalHeight = _rowHeights.Aggregate(totalHeight, (a, b) => { return a + b; });
			if (totalHeight == DesignerCultureService.ZeroLength)
				totalHeight = ReportItem.Height;

			if (initialize == false)
			{
				if (ConversionService.ToDisplayHeight(totalHeight) != ActualComponentSize.Height)
				{
					_rowHeights = new List<Length>();
					Length totalSize = DesignerCultureService.ZeroLength;
					Length height;
					foreach (ColumnGrouping grouping in ReportItem.ColumnGroupings)
					{
						height = ConversionService.CalculateHeight(ReportItem.Height,
							ActualComponentSize.Height,
							grouping.Height,
							synchronize);
						_rowHeights.Add(height);
						totalSize += height;
					}

					// Without a subtotal row the last data row receives the remaining height; with
					// one, the remainder becomes the subtotal row.
					bool hasSubtotalRow = GetHasSubtotalRow();
					// Do not update last row, if it is default dynamic height.
					int maxIndex = ReportItem.MatrixRows.Count;
					if (!hasSubtotalRow)
						--maxIndex;
					for (int i = 0; i < maxIndex; i++)
					{
						height = ConversionService.CalculateHeight(ReportItem.Height,
							ActualComponentSize.Height,
							ReportItem.MatrixRows[i].Height,
							synchronize);
						_rowHeights.Add(height);
						totalSize += height;
					}
					height = (synchronize ?
						ConversionService.DisplayYToDesignY(ActualComponentSize.Height, totalHeight.OriginalUnit) :
						ReportItem.Height)
						- totalSize;
					if (height < DesignerCultureService.ZeroLength)
						height = DesignerCultureService.ZeroLength;
					_rowHeights.Add(height);
				}
			}
			// Every cached size below its wrapper's minimum is raised to that minimum, and the
			// total amount added is collected in deltaWidth and deltaHeight.
			Length[] rowMinHeights = new Length[_matrixRows.Length];
			Length[] columnMinWidths = new Length[_matrixColumns.Length];
			Length deltaWidth = DesignerCultureService.ZeroLength;
			Length deltaHeight = DesignerCultureService.ZeroLength;
			for (int index = 0; index < columnMinWidths.Length; index++)
			{
				columnMinWidths[index] = _matrixColumns[index].GetMinWidth();
				if (_columnWidths[index] < columnMinWidths[index])
				{
					deltaWidth = deltaWidth + (columnMinWidths[index] - _columnWidths[index]);
					_columnWidths[index] = columnMinWidths[index];
				}
			}
			for (int index = 0; index < rowMinHeights.Length; index++)
			{
				rowMinHeights[index] = _matrixRows[index].GetMinHeight();
				if (_rowHeights[index] < rowMinHeights[index])
				{
					deltaHeight = deltaHeight + (rowMinHeights[index] - _rowHeights[index]);
					_rowHeights[index] = rowMinHeights[index];
				}
			}

			// The added width is then taken back from the first column that is above its minimum.
			// If that column would fall below its minimum, it is clamped and the rest of the
			// shortfall moves on; the loop stops at the first column that absorbs all of it.
			// Example: minimums [1,1,1] and widths [0.5,3,1] become [1,3,1] with a delta of 0.5,
			// then [1,2.5,1].
			if ((deltaWidth).ApproxGreater(Length.Zero))
			{
				for (int index = 0; index < columnMinWidths.Length; index++)
				{
					if (_columnWidths[index] > columnMinWidths[index])
					{
						_columnWidths[index] -= deltaWidth;
						if (_columnWidths[index] < columnMinWidths[index])
						{
							deltaWidth = columnMinWidths[index] - _columnWidths[index];
							_columnWidths[index] = columnMinWidths[index];
						}
						else
							break;
					}
				}
			}

			// Heights are rebalanced in the same way, first row with room first.
			if ((deltaHeight).ApproxGreater(Length.Zero))
			{
				for (int index = 0; index < rowMinHeights.Length; index++)
				{
					if (_rowHeights[index] > rowMinHeights[index])
					{
						_rowHeights[index] -= deltaHeight;
						if (_rowHeights[index] < rowMinHeights[index])
						{
							deltaHeight = rowMinHeights[index] - _rowHeights[index];
							_rowHeights[index] = rowMinHeights[index];
						}
						else
							break;
					}
				}
			}

			// Sizes are written to the wrappers, and so to the model, when not synchronizing, when
			// forced, or when the grid glyph cannot be moved.
			if ((synchronize == false) || 
				forceUpdate ||
				((ControlGlyph != null) && (ControlGlyph.Behavior != null) && (ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph) == false)))
			{
				int columnCount;
				int rowCount;

				// Uses the shorter of the two lengths, so a wrapper array and size list of
				// different lengths never index past either one.
				columnCount = Math.Min(_matrixColumns.Length, _columnWidths.Count);
				for (int index = 0; index < columnCount; index++)
				{
					_matrixColumns[index].SetWidth(_columnWidths[index]);
				}

				rowCount = Math.Min(_matrixRows.Length, _rowHeights.Count);
				for (int index = 0; index < rowCount; index++)
				{
					_matrixRows[index].SetHeight(_rowHeights[index]);
				}

				if (forceUpdate)
					NotificationService.ForceOnComponentsChanged(this, NotificationService.EmptyComponentChangedEventArgs);
			}

			// The displayed size becomes the sum of the final cached sizes; outside undo the
			// setter keeps the designer's Size instead.
			var designerWidth = DesignerCultureService.ZeroLength;
			var designerHeight = DesignerCultureService.ZeroLength;

			designerWidth = _columnWidths.Aggregate(designerWidth, (a, b) => { return a + b; });
			designerHeight = _rowHeights.Aggregate(designerHeight, (a, b) => { return a + b; });

			ActualComponentSize = new Size(ConversionService.ToDisplayWidth(designerWidth),
				ConversionService.ToDisplayHeight(designerHeight));
		}

		/// <summary>
		/// Gets/sets component's size without undo operation registered.
		/// </summary>
		private Size ActualComponentSize
		{
			// During undo operation update of the gridui should follow the change immediately
			get { return UndoService.UndoInProgress && !_actualComponentSize.IsEmpty? _actualComponentSize : Size; }
			// Outside undo both accessors mirror the designer's Size. During undo the setter
			// remembers the given size and the getter returns it when it is not empty, so the grid
			// can follow the undone size before Size itself changes.
			set { _actualComponentSize = UndoService.UndoInProgress ? value : Size; }
		}

		Guid IGridDesigner.GetUIContext()
		{
			// The first matching check wins: no grid selection means the whole matrix, then a row
			// or column wrapper, then the selected cell's kind, and any other cell counts as a
			// data cell.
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

		private void IncreaseRowHeightInternal(int index, Length delta, Length oldHeight)
		{
			// The smallest allowed height is the larger of the minimum grid cell height and
			// oldHeight.
			Length minDelta = DesignerCultureService.GridUIMinCellSize.Height;
			if (oldHeight > minDelta)
				minDelta = oldHeight;
			var updateLastRow = false;
			var matrixRow = ((IGridDesigner)this).GetComponentForRow(index) as MatrixRow;
			if (matrixRow == null)
				return;

			// When the cache has a subtotal row (more entries than data rows plus header rows),
			// resizing a data row above it grows the row by half the delta and adds the halved
			// delta to the last (subtotal) row. Example: a delta of 0.4in gives +0.2in to the row
			// and +0.2in to the subtotal row.
			if (_rowHeights.Count > (ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count) &&
				index >= ReportItem.ColumnGroupings.Count && index < (_rowHeights.Count - 1))
			{
				// We have special case, when we re-size row which repeats. In this case
				// active report update last row in other way.
				if (oldHeight >= Length.Zero)
					delta = Length.FromTwips(delta.ToTwips() / 2f, delta.OriginalUnit);
				updateLastRow = true;
			}
			// The new height is applied through the wrapper, and the cache then takes the height
			// the wrapper actually reports.
			Length desiredHeight = matrixRow.Height + delta;
			matrixRow.SetHeight(desiredHeight < minDelta ? minDelta : desiredHeight);
			if (_rowHeights != null && index >= 0 && index < _rowHeights.Count)
			{
				_rowHeights[index] = matrixRow.Height;
				if (updateLastRow)
				{
					desiredHeight = _rowHeights[_rowHeights.Count - 1] + delta;
					_rowHeights[_rowHeights.Count - 1] = desiredHeight;
				}
			}
		}

		void IGridDesigner.IncreaseRowsHeight(ICollection selection, Length delta, Length oldHeight)
		{
			// An empty or null selection changes nothing. The selection is read as row indexes.
			if (selection == null || selection.Count == 0)
				return;
			// Inside a parent grid, rows are resized as a set through ResizeColumnsRowsSet, which
			// calls IncreaseRowHeightInternal for each affected row.
			if (IsParentGrid)
			{
				if (_rowHeights != null)
				{
					var getCompForIndex = new Func<int, GridRowColumn>((index) =>
					{
						var component = ((IGridDesigner)this).GetComponentForRow(index) as MatrixRow;
						if (component == null)
							return null;
						return component;
					});
					var getSizeOfComponent = new Func<GridRowColumn, Length>((item) =>
					{
						var row = item as MatrixRow;
						if (row == null)
							return Length.Empty;
						return row.Height;
					});
					var minHeight = oldHeight > DesignerCultureService.GridUIMinCellSize.Height ? oldHeight : DesignerCultureService.GridUIMinCellSize.Height;
					var minIndex = selection.Cast<int>().Min();
					var maxIndex = selection.Cast<int>().Max();

					// A selection that reaches past the cached rows is ignored.
					if (maxIndex >= _rowHeights.Count)
						return;

					// Resize Grid row.
					if (maxIndex == _rowHeights.Count - 1 && minIndex > 0 && delta.ToTwips() < 0)
					{
						// Shrinking a selection that ends at the last row and does not start at
						// row 0 uses the shrink mode. A selection that stays above the last row is
						// resized normally; any other selection is left as it is.
						ReportDesignHelpers.ResizeColumnsRowsSet(selection, delta, oldHeight, minHeight, true, getCompForIndex, getSizeOfComponent, IncreaseRowHeightInternal);
					}
					// Increase row size
					else if (maxIndex < _rowHeights.Count - 1)
					{
						ReportDesignHelpers.ResizeColumnsRowsSet(selection, delta, oldHeight, minHeight, false, getCompForIndex, getSizeOfComponent, IncreaseRowHeightInternal);
					}
					return;
				}
			}
			// Outside a parent grid each selected row is resized on its own, and the loop stops at
			// the first index that has no row wrapper.
			foreach (int index in selection)
			{
				var matrixRow = ((IGridDesigner)this).GetComponentForRow(index) as MatrixRow;
				if (matrixRow == null)
					return;

				IncreaseRowHeightInternal(index, delta, oldHeight);
			}
		}

		private void IncreaseColumnsWidthInternal(int index, Length delta, Length oldWidth)
		{
			// Column counterpart of IncreaseRowHeightInternal: the floor is the larger of the
			// minimum cell width and oldWidth.
			Length minDelta = DesignerCultureService.GridUIMinCellSize.Width;
			if (oldWidth > minDelta)
				minDelta = oldWidth;
			var updateLastColumn = false;
			var column = ((IGridDesigner)this).GetComponentForColumn(index) as MatrixColumn;
			if (column == null)
				return;
			// With a subtotal column in the cache, a data column grows by half the delta and the
			// last column takes the same half, matching the row case.
			if (_columnWidths != null && _columnWidths.Count > (ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count) &&
				index >= ReportItem.RowGroupings.Count && index < (_columnWidths.Count - 1))
			{
				// We have special case, when we re-size column which repeats. In this case
				// active report update last column in other way.
				if (oldWidth >= Length.Zero)
					delta = Length.FromTwips(delta.ToTwips() / 2f, delta.OriginalUnit);
				updateLastColumn = true;
			}
			Length desiredWidth = column.Width + delta;
			column.SetWidth(desiredWidth < minDelta ? minDelta : desiredWidth);
			if (_columnWidths != null && index >= 0 && index < _columnWidths.Count)
			{
				_columnWidths[index] = column.Width;
				if (updateLastColumn)
				{
					desiredWidth = _columnWidths[_columnWidths.Count - 1] + delta;
					_columnWidths[_columnWidths.Count - 1] = desiredWidth;
				}
			}
		}

		void IGridDesigner.IncreaseColumnsWidth(ICollection selection, Length delta, Length oldWidth)
		{
			// Column counterpart of IncreaseRowsHeight, with the same set-resize rules inside a
			// parent grid.
			if (selection == null || selection.Count == 0)
				return;
			if (IsParentGrid)
			{
				if (_columnWidths != null)
				{
					var getCompForIndex = new Func<int, GridRowColumn>((index) =>
					{
						var component = ((IGridDesigner)this).GetComponentForColumn(index) as MatrixColumn;
						if (component == null)
							return null;
						return component;
					});
					var getSizeOfComponent = new Func<GridRowColumn, Length>((item) =>
					{
						var column = item as MatrixColumn;
						if (column == null)
							return Length.Empty;
						return column.Width;
					});
					var minWidth = oldWidth > DesignerCultureService.GridUIMinCellSize.Width ? oldWidth : DesignerCultureService.GridUIMinCellSize.Width;
					var minIndex = selection.Cast<int>().Min();
					var maxIndex = selection.Cast<int>().Max();

					if (maxIndex >= _columnWidths.Count)
						return;

					// Resize Grid column.
					if (maxIndex == _columnWidths.Count - 1 && minIndex > 0 && delta.ToTwips() < 0)
					{
						// Shrinking a selection that ends at the last column and does not start at
						// column 0 uses the shrink mode.
						ReportDesignHelpers.ResizeColumnsRowsSet(selection, delta, oldWidth, minWidth, true, getCompForIndex, getSizeOfComponent, IncreaseColumnsWidthInternal);
					}
					// Increase column size
					else if (maxIndex < _columnWidths.Count - 1)
					{
						ReportDesignHelpers.ResizeColumnsRowsSet(selection, delta, oldWidth, minWidth, false, getCompForIndex, getSizeOfComponent, IncreaseColumnsWidthInternal);
					}
					return;
				}
			}
			// Outside a parent grid each selected column is resized on its own, and the loop stops
			// at the first index that has no column wrapper.
			foreach (int index in selection)
			{
				var column = ((IGridDesigner)this).GetComponentForColumn(index) as MatrixColumn;
				if (column == null)
					return;
				IncreaseColumnsWidthInternal(index, delta, oldWidth);
			}
		}

		bool IGridDesigner.CanSizeColumn(int index)
		{
			// Nothing is resizable while the grid glyph cannot be moved.
			if ((ControlGlyph == null) || (ControlGlyph.Behavior == null) || (ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph) == false))
				return false;
			// Header and data columns can be resized but the subtotal column cannot. Example: with
			// 1 row grouping and 2 data columns, indexes 0 to 2 are resizable and the subtotal
			// column at 3 is not.
			return index < (ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count);
		}

		bool IGridDesigner.CanSizeRow(int index)
		{
			if ((ControlGlyph == null) || (ControlGlyph.Behavior == null) || (ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph) == false))
				return false;
			// Same rule for rows: the subtotal row past the header and data rows is not resizable.
			return index < (ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count);
		}

		bool IGridDesigner.AssignReportItemToCell(ReportItem item, CellRange2 cell)
		{
			// A cell without a designer cannot take an item. A subtotal cell accepts only a text
			// box.
			if (item == null || cell == null || cell.Designer == null)
				return false;
			if (cell.CellDesignation == CellRange2.Designation.Subtotal && !(item is PageReportModel.TextBox)) // We can add only textbox to subtotal cell.
				return false;

			StartTransaction();
			try
			{
				// The old item's designer leaves the child controls before the item is destroyed.
				// A full reset is requested when the new item differs from the old one in type or
				// name.
				this.Controls.Remove(cell.Designer);
				var type = GetCellType(cell);
				var hasFullreset = cell.Designer.Component.GetType() != item.GetType()
					|| ((ReportItem)cell.Designer.Component).Name != item.Name;
				GetDesignerHost().DestroyRecursively(cell.Designer.Component as ReportItem,
					null,
					hasFullreset);

				ReportItemCollection reportItems;
				// The model container is found from the cell's position. Example: with 2 column
				// groupings and 1 row grouping, the data cell at row 3, column 2 maps to
				// MatrixRows[1].MatrixCells[1].
				switch (type)
				{
					case MatrixCellType.Corner:
						reportItems = this.ReportItem.Corner.ReportItems;
						break;
					case MatrixCellType.DynamicColumnGroup:
						var columnGroup = cell.FirstRow;
						reportItems = this.ReportItem.ColumnGroupings[columnGroup].DynamicColumns.ReportItems;
						break;
					case MatrixCellType.DynamicRowGroup:
						var rowGroup = cell.FirstColumn;
						reportItems = this.ReportItem.RowGroupings[rowGroup].DynamicRows.ReportItems;
						break;
					case MatrixCellType.StaticColumnGroup:
						var columnStaticGroup = cell.FirstColumn - this.ReportItem.RowGroupings.Count;
						var rowgroup = cell.FirstRow;
						// A static column index past the static columns returns false; the finally
						// block still ends the transaction.
						if ((this.ReportItem.ColumnGroupings[rowgroup].StaticColumns == null) ||
							(this.ReportItem.ColumnGroupings[rowgroup].StaticColumns.Count < columnStaticGroup))
							return false;
						reportItems = this.ReportItem.ColumnGroupings[rowgroup].StaticColumns[columnStaticGroup].ReportItems;
						break;
					case MatrixCellType.StaticRowGroup:
						var rowStaticGroup = cell.FirstColumn;
						var colgroup = cell.FirstRow - this.ReportItem.ColumnGroupings.Count;
						if ((this.ReportItem.RowGroupings[rowStaticGroup].StaticRows == null) ||
							(this.ReportItem.RowGroupings[rowStaticGroup].StaticRows.Count < colgroup))
							return false;
						reportItems = this.ReportItem.RowGroupings[rowStaticGroup].StaticRows[colgroup].ReportItems;
						break;
					case MatrixCellType.Details:
						var rowDetail = cell.FirstRow - this.ReportItem.ColumnGroupings.Count;
						var columnDetail = cell.FirstColumn - this.ReportItem.RowGroupings.Count;
						reportItems = this.ReportItem.MatrixRows[rowDetail].MatrixCells[columnDetail].ReportItems;
						break;
					default:
						return false;
				}
				// Each cell holds exactly one item, so the container is emptied before the new
				// item is sited and added.
				reportItems.Clear();
				GetDesignerHost().SiteReportComponent(item);
				reportItems.Add(item);

				// The host's designer for the new item becomes the cell's designer and a child
				// control of the matrix.
				var netdesigner = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;
				cell.Designer = netdesigner;

				this.Controls.Add(netdesigner);

				TypeDescriptor.Refresh(item);
				// The cell's row and column wrappers are recreated so they refer to the new
				// content.
				ReinitializeRowAndColumn(cell);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		bool IGridDesigner.AssignDataToCell(DataObjectNavigator data, CellRange2 cell, CellRange2.DropInsertDirection ins)
		{
			if (cell == null)
				return false;
			// An image cell takes the data as its own binding, and false is returned.
			if (cell.Designer is ImageDesigner)
			{
				cell.Designer.AdjustDataBinding(data);
				return false;
			}
			var textDesigner = cell.Designer as TextItemDesigner;
			// Only text cells accept dropped report fields.
			if (textDesigner == null || data == null || data.ObjectCategory != DataObjectNavigator.Category.ReportData)
				return false;
			var type = GetCellType(cell);
			// Aggregate expressions are allowed only in data and corner cells; in a group header a
			// field is used as a plain value.
			var supportAggregates = (type == MatrixCellType.Details || type == MatrixCellType.Corner);

			ExpressionInfo exInfo, fieldRef;
			string restrictedFieldExpression, dataElementName;
			exInfo = DesignerUtilities.GetFieldValue(this.ReportItem, data, supportAggregates, false, out fieldRef, out restrictedFieldExpression, out dataElementName);
			// Default means replacing the cell's content: the dataset is set when none is set yet,
			// an empty dynamic group takes the field as its group expression, and the text box
			// takes the value and data element name.
			if (ins == CellRange2.DropInsertDirection.Default)
			{
				StartTransaction();
				try
				{
					if (string.IsNullOrEmpty(this.ReportItem.DataSetName))
						SetShadowProperty("DataSetName", restrictedFieldExpression);
					if (type == MatrixCellType.DynamicColumnGroup)
					{
						var group = this.ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns.Grouping;
						if (group != null)
						{
							var exps = group.GroupExpressions;
							if (exps == null || exps.Count == 0 ||
								(exps.Count == 1 && exps[0].IsEmptyExpression()))
							{
								// An empty group is renamed from the field reference. Example:
								// matrix "Matrix1" and field "Sales Region" give
								// "Matrix1_SalesRegion".
								group.Name = GetDefaultColumnGroupName((string)fieldRef);
								if (exps != null)
								{
									exps.Clear();
									exps.Add(exInfo);
								}
							}
						}
					}
					else if (type == MatrixCellType.DynamicRowGroup)
					{
						var group = this.ReportItem.RowGroupings[cell.FirstColumn].DynamicRows.Grouping;
						if (group != null)
						{
							var exps = group.GroupExpressions;
							if (exps == null || exps.Count == 0 ||
								(exps.Count == 1 && exps[0].IsEmptyExpression()))
							{
								group.Name = GetDefaultColumnGroupName((string)fieldRef);
								if (exps != null)
								{
									exps.Clear();
									exps.Add(exInfo);
								}
							}
						}
					}
					textDesigner.SetShadowProperty("Value", exInfo);
					textDesigner.SetShadowProperty("DataElementName", dataElementName);
				}
				finally
				{
					EndTransaction();
				}
				return true;
			}
			// we handle left, right, top, bottom here
			if (type == MatrixCellType.Details)
			{
				var column = cell.FirstColumn - this.ReportItem.RowGroupings.Count;
				var row = cell.FirstRow - this.ReportItem.ColumnGroupings.Count;
				if (ins == CellRange2.DropInsertDirection.Left || ins == CellRange2.DropInsertDirection.Right)
					InsertStaticColumn(ins == CellRange2.DropInsertDirection.Left ? column : (column + 1), fieldRef, row, exInfo, restrictedFieldExpression);
				else
					InsertStaticRow(ins == CellRange2.DropInsertDirection.Top ? row : (row + 1), fieldRef, column, exInfo, restrictedFieldExpression);
			}
			else if (type == MatrixCellType.DynamicColumnGroup || type == MatrixCellType.StaticColumnGroup)
			{
				// On a column header, Top inserts a new column grouping at that header row and
				// Bottom inserts it after.
				InsertColumnGroup(ins == CellRange2.DropInsertDirection.Top ? cell.FirstRow : (cell.FirstRow + 1), exInfo, fieldRef, restrictedFieldExpression, true);
			}
			else if (type == MatrixCellType.DynamicRowGroup || type == MatrixCellType.StaticRowGroup)
			{
				// On a row header, Left inserts a new row grouping at that header column and Right
				// inserts it after.
				InsertRowGroup(ins == CellRange2.DropInsertDirection.Left ? cell.FirstColumn : (cell.FirstColumn + 1), exInfo, fieldRef, restrictedFieldExpression, true);
			}
			return true;
		}

		CellRange2.DropInsertDirection IGridDesigner.GetDropInsertDirection(CellRange2 cell, Point initialPos, Point lastPos)
		{
			// The corner and any text cell that is still empty are always replaced, never
			// extended.
			var type = GetCellType(cell);
			if (type == MatrixCellType.Corner)
				return CellRange2.DropInsertDirection.Default;
			var item = cell.Designer as TextItemDesigner;
			if (item == null || item.ReportItem.Value.IsEmptyExpression())
				return CellRange2.DropInsertDirection.Default;

			// Column headers split at half height: a point in the top half inserts above and any
			// other point inserts below.
			if (type == MatrixCellType.DynamicColumnGroup || type == MatrixCellType.StaticColumnGroup)
			{
				var top = new System.Drawing.Rectangle(item.ControlGlyph.Bounds.Location, new Size(item.ControlGlyph.Bounds.Width, item.ControlGlyph.Bounds.Height / 2));
				if (top.Contains(initialPos))
					return CellRange2.DropInsertDirection.Top;
				return CellRange2.DropInsertDirection.Bottom;
			}
			// Row headers split at half width into left and right.
			if (type == MatrixCellType.DynamicRowGroup || type == MatrixCellType.StaticRowGroup)
			{
				var left = new System.Drawing.Rectangle(item.ControlGlyph.Bounds.Location, new Size(item.ControlGlyph.Bounds.Width / 2, item.ControlGlyph.Bounds.Height));
				if (left.Contains(initialPos))
					return CellRange2.DropInsertDirection.Left;
				return CellRange2.DropInsertDirection.Right;
			}
			// When the drag moved, the axis with the larger movement decides, and a move toward
			// larger coordinates gives Left or Top.
			if (lastPos.IsEmpty == false && lastPos != initialPos)
			{
				if (Math.Abs(initialPos.X - lastPos.X) > Math.Abs(initialPos.Y - lastPos.Y))
				{
					if (initialPos.X <= lastPos.X)
						return CellRange2.DropInsertDirection.Left;
					return CellRange2.DropInsertDirection.Right;
				}
				if (initialPos.Y <= lastPos.Y)
					return CellRange2.DropInsertDirection.Top;
				return CellRange2.DropInsertDirection.Bottom;
			}
			// Without movement, the nearest edge decides. Example: bounds 0..100 by 0..40 and a
			// point at (90,20) give metricX 10 and metricY 20, so the X axis wins and the result
			// is Right.
			var metricX = Math.Min(initialPos.X - item.ControlGlyph.Bounds.Left, item.ControlGlyph.Bounds.Right - initialPos.X);
			var metricY = Math.Min(initialPos.Y - item.ControlGlyph.Bounds.Top, item.ControlGlyph.Bounds.Bottom - initialPos.Y);
			if (metricX < metricY)
			{
				if (initialPos.X - item.ControlGlyph.Bounds.Left <= item.ControlGlyph.Bounds.Right - initialPos.X)
					return CellRange2.DropInsertDirection.Left;
				return CellRange2.DropInsertDirection.Right;
			}
			if (initialPos.Y - item.ControlGlyph.Bounds.Top <= item.ControlGlyph.Bounds.Bottom - initialPos.Y)
				return CellRange2.DropInsertDirection.Top;
			return CellRange2.DropInsertDirection.Bottom;
		}

		GridSelection IGridDesigner.GetSelection()
		{
			// A cell counts as selected when its item or its subtotal component is selected.
			var selectedCell = new List<CellRange2>();
			foreach (CellRange2 cell in ((IGridDesigner)this).Cells)
			{
				if (cell == null || cell.Designer == null || cell.Designer.Component == null)
					continue;
				if (SelectionService.GetComponentSelected(cell.Designer.Component) ||
					(cell.DesignatedItem != null && SelectionService.GetComponentSelected(cell.DesignatedItem)))
				{
					selectedCell.Add(cell);
				}
			}

			// Rows and columns count as selected through their wrapper components.
			var columns = new List<int>();
			for (var index = 0; index < ((IGridDesigner)this).ColumnWidths.Count; index++)
			{
				if (SelectionService.GetComponentSelected(((IGridDesigner)this).GetComponentForColumn(index)))
					columns.Add(index);
			}
			var rows = new List<int>();
			for (var index = 0; index < ((IGridDesigner)this).RowHeights.Count; index++)
			{
				if (SelectionService.GetComponentSelected(((IGridDesigner)this).GetComponentForRow(index)))
					rows.Add(index);
			}

			List<CellRange2> cellForQueryState = null;
			// In FPL reports, selected rows and columns are also expanded into their cells, and
			// only distinct cells whose items are data regions are kept for the query-state list.
			if (Component.IsFplReport())
			{
				var multiSelectedCells = new List<CellRange2>(selectedCell);
				multiSelectedCells.AddRange(columns.SelectMany(column => _matrixRows.Select((_, row) => cells.GetCell(row, column))));
				multiSelectedCells.AddRange(rows.SelectMany(row => _matrixColumns.Select((_, column) => cells.GetCell(row, column))));
				cellForQueryState = multiSelectedCells.Distinct().Where(a => a != null && a.Designer.ReportItem.IsDataRegionEx()).ToList();
			}

			return new GridSelection(selectedCell, rows, columns, cellForQueryState);
		}

		object IGridDesigner.GetComponentForColumn(int index)
		{
			// Out-of-range indexes and an unbuilt grid give null instead of throwing.
			if (index < 0 || _matrixColumns == null || _matrixColumns.Length <= index)
				return null;
			return _matrixColumns[index];
		}

		object IGridDesigner.GetComponentForRow(int index)
		{
			if (index < 0 || _matrixRows == null || _matrixRows.Length <= index)
				return null;
			return _matrixRows[index];
		}

		void IGridDesigner.Update()
		{
			// Whether the grid was untouched is read before the update, so the controller is reset
			// only on the first update.
			var isUninitialized = cells == null && ControlGlyph == null;
			// Synchronizes the cached sizes from the current display.
			UpdateGridAdapter(true, false);
			// Inside a parent grid the model size is then set to the parent cell's size.
			if (IsParentGrid)
			{
				Length width, height;
				GetParentCellSize(out width, out height);
				ReportItem.Width = width;
				ReportItem.Height = height;
			}
			if (isUninitialized)
			{
				if (gridUI != null)
					gridUI.Reset(false);
			}
		}

		IList<Length> IGridDesigner.RowHeights
		{
			get
			{
				// The grid is built lazily on first access, which also raises a change
				// notification.
				if (_rowHeights == null)
					InitializeGridAdapter();
				return _rowHeights;
			}
		}

		IList<Length> IGridDesigner.ColumnWidths
		{
			get
			{
				// Built lazily, like RowHeights.
				if (_columnWidths == null)
					InitializeGridAdapter();
				return _columnWidths;
			}
		}

		ImageWithText IGridDesigner.GetRowHeaderImage(int index)
		{
			// matrix doesn't create any additional images for matrix row headers
			return ImageWithText.Empty;
		}

		CellRangeList IGridDesigner.Cells
		{
			get
			{
				// Built lazily, like RowHeights.
				if (cells == null)
					InitializeGridAdapter();
				return cells;
			}
		}

		bool IGridDesigner.MoveSelection(KeyEventArgs evnt)
		{
			// A cell selection is moved by the grid controller, using the first selected cell.
			var selection = ((IGridDesigner)this).GetSelection();
			if ((selection.Cells != null) && (selection.Cells.Length > 0))
			{
				return gridUI.MoveCellSelection(selection.Cells[0], evnt);
			}
			// With a row selected, Up and Down move to the neighboring row and stay put at either
			// end, and Right selects the first cell in that row. Any handled row selection returns
			// true, even when the key is ignored.
			if ((selection.Rows != null) && (selection.Rows.Length > 0))
			{
				if (evnt.KeyCode == Keys.Up)
				{
					var rowToSelect = (selection.Rows[0] > 0) ? _matrixRows[selection.Rows[0] - 1] : _matrixRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { rowToSelect }, SelectionTypes.Replace);
				}
				else if (evnt.KeyCode == Keys.Down)
				{
					var rowToSelect = selection.Rows[0] < (_matrixRows.Length - 1) ? _matrixRows[selection.Rows[0] + 1] : _matrixRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { rowToSelect }, SelectionTypes.Replace);
				}
				else if (evnt.KeyCode == Keys.Right)
				{
					var cellToSelect = GetFirstRowCell(selection.Rows[0]);
					if (cellToSelect != null && cellToSelect.Designer != null)
						SelectionService.SetSelectedComponents(new IComponent[] { cellToSelect.Designer.Component }, SelectionTypes.Replace);
				}
				return true;
			}
			// With a column selected, Left and Right move between columns with the same clamping,
			// and Down selects the first cell in that column.
			if ((selection.Columns != null) && (selection.Columns.Length > 0))
			{
				if (evnt.KeyCode == Keys.Left)
				{
					var columnToSelect = (selection.Columns[0] > 0)? _matrixColumns[selection.Columns[0] - 1] : _matrixColumns[selection.Columns[0]] ;
					SelectionService.SetSelectedComponents(new IComponent[] { columnToSelect }, SelectionTypes.Replace);
				}
				else if (evnt.KeyCode == Keys.Right)
				{
					var columnToSelect = (selection.Columns[0] < (_matrixColumns.Length - 1))? _matrixColumns[selection.Columns[0] + 1] : _matrixColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { columnToSelect }, SelectionTypes.Replace);
				}
				else if (evnt.KeyCode == Keys.Down)
				{
					var cellToSelect = GetFirstColumnCell(selection.Columns[0]);
					if (cellToSelect != null && cellToSelect.Designer != null)
						SelectionService.SetSelectedComponents(new IComponent[] { cellToSelect.Designer.Component }, SelectionTypes.Replace);
				}
				return true;
			}
			return false;
		}

		#endregion

		#region IWizardProvider Implementation

		/// <summary>
		/// Page that CreateWizard builds. Commands set it just before showing the smart panel and
		/// most of them set it back to HomePage afterwards.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { get; set; }

		/// <summary>
		/// Index of the grouping the row or column grouping page edits.
		/// </summary>
		internal int SelectedGroupIndex { get; private set; }

		public IWizardNavigator CreateWizard()
		{
			// Pages not listed here, including HomePage, open the main smart panel.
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
		#endregion

		private CellRange2 GetCellForItemAdding()
		{
			CellRange2 cell;
			// Falls back to the first cell, which InitializeGridData always adds as the corner;
			// null when there are no cells.
			var cellType = GetSelectedCellType(out cell);
			if (cellType == MatrixCellType.Invalid)
			{
				if (cells == null || cells.Count == 0)
					return null;
				cell = cells[0];
			}
			return cell;
		}

		//Determines if the object can be added to the Matrix.
		private static bool CanAccept(Type type)
		{
			// Lines, anything derived from Line, and tables of contents cannot go into a matrix
			// cell.
			return type != null && !typeof(Line).IsAssignableFrom(type) && type != typeof(TableOfContents);
		}

		private bool CanAccept(ReportItemEntry itemData)
		{
			// A report library entry needs the PageReport service. Non-remote entries are refused
			// in server reports, and table-of-contents entries are refused by type name.
			var reportProvider = GetService(typeof(PageReport)) as PageReport;
			if (reportProvider == null)
				return false;
			if (!itemData.IsRemote && reportProvider.Report.IsServerReport())
			{
				return false;
			}
			return (itemData.Type != typeof(TableOfContents).Name);
		}

		private int GetNumberOfRows()
		{
			// Adds at most one subtotal row, however many row groupings have a subtotal. Example:
			// 2 column groupings, 3 data rows and two row groupings with subtotals give 6.
			var hasSubtotalRow = 0;
			foreach (RowGrouping grouping in ReportItem.RowGroupings)
			{
				if ((grouping.DynamicRows.Subtotal != null) && (grouping.DynamicRows.Subtotal.ReportItems.Count > 0))
				{
					hasSubtotalRow = 1;
					break;
				}
			}
			return ReportItem.ColumnGroupings.Count + ReportItem.MatrixRows.Count + hasSubtotalRow;
		}

		private int GetNumberOfColumns()
		{
			// Adds at most one subtotal column, however many column groupings have a subtotal.
			var hasSubtotalColumn = 0;
			foreach (ColumnGrouping grouping in ReportItem.ColumnGroupings)
			{
				if ((grouping.DynamicColumns.Subtotal != null) && (grouping.DynamicColumns.Subtotal.ReportItems.Count > 0))
				{
					hasSubtotalColumn = 1;
					break;
				}
			}
			return this.ReportItem.MatrixColumns.Count + this.ReportItem.RowGroupings.Count + hasSubtotalColumn;
		}

		private bool HasStaticRowGroups
		{
			get
			{
				// True when any row grouping has at least one static row.
				foreach (RowGrouping grouping in this.ReportItem.RowGroupings)
				{
					if ((grouping.StaticRows != null) && (grouping.StaticRows.Count > 0))
						return true;
				}
				return false;
			}
		}

		private bool HasStaticColumnGroups
		{
			get
			{
				// True when any column grouping has at least one static column.
				foreach (ColumnGrouping grouping in this.ReportItem.ColumnGroupings)
				{
					if ((grouping.StaticColumns != null) && (grouping.StaticColumns.Count > 0))
						return true;
				}
				return false;
			}
		}

		private bool GetHasSubtotalColumn()
		{
			// True when any column grouping's subtotal holds an item.
			foreach (ColumnGrouping grouping in ReportItem.ColumnGroupings)
			{
				if ((grouping.DynamicColumns.Subtotal != null) && (grouping.DynamicColumns.Subtotal.ReportItems.Count > 0))
					return true;
			}
			return false;
		}

		private bool GetHasSubtotalRow()
		{
			// True when any row grouping's subtotal holds an item.
			foreach (RowGrouping grouping in ReportItem.RowGroupings)
			{
				if ((grouping.DynamicRows.Subtotal != null) && (grouping.DynamicRows.Subtotal.ReportItems.Count > 0))
					return true;
			}
			return false;
		}

		private CellRange2 GetFirstRowCell(int rowIndex)
		{
			// Returns the first cell in list order whose top row matches. The list holds the
			// corner, then column headers, row headers, data cells and subtotals.
			return cells.Cast<CellRange2>().FirstOrDefault(a => a.FirstRow == rowIndex);
		}

		private CellRange2 GetFirstColumnCell(int columnIndex)
		{
			// Returns the first cell in list order whose leftmost column matches.
			return cells.Cast<CellRange2>().FirstOrDefault(a => a.FirstColumn == columnIndex);
		}

		private Length GetDataCellWidth()
		{
			// Sum of the model's data column widths, which is the width a subtotal column adds or
			// removes.
			Length width = DesignerCultureService.ZeroLength;

			foreach (PageReportModel.MatrixColumn matrixColumn in ReportItem.MatrixColumns)
			{
				width = width + matrixColumn.Width;
			}
			return width;
		}

		private Length GetDataCellHeight()
		{
			// Sum of the model's data row heights, which is the height a subtotal row adds or
			// removes.
			Length height = DesignerCultureService.ZeroLength;

			foreach (PageReportModel.MatrixRow matrixRow in ReportItem.MatrixRows)
			{
				height = height + matrixRow.Height;
			}
			return height;
		}

		internal MatrixCellType GetSelectedCellType()
		{
			CellRange2 cell;
			return GetSelectedCellType(out cell);
		}

		private MatrixCellType GetSelectedCellType(out CellRange2 cell)
		{
			// Invalid when the grid is not built, the controller is gone, or the primary selection
			// is not a report item placed in a cell.
			cell = null;
			if (_matrixColumns == null || _matrixRows == null)
				return MatrixCellType.Invalid;
			if (gridUI == null)
				return MatrixCellType.Invalid;
			var item = SelectionService.PrimarySelection as ReportItem;
			if (item == null)
				return MatrixCellType.Invalid;
			cell = gridUI.GetIemCell(item);
			if (cell == null)
				return MatrixCellType.Invalid;
			return GetCellType(cell);
		}

		private MatrixCellType GetCellType(CellRange2 cell)
		{
			// Classifies a cell by its top-left position against the header counts. Example with 1
			// row grouping and 2 column groupings: (0,0) and (1,0) are corner, (0,2) is a column
			// header, (3,0) is a row header and (3,2) is data.
			if (cell.FirstColumn < ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
				return MatrixCellType.Corner;

			if (cell.FirstColumn >= ReportItem.RowGroupings.Count)
			{
				if (cell.FirstRow < ReportItem.ColumnGroupings.Count)
				{
					// A column header is static only when its own grouping has static columns.
					// When no grouping has any, the per-grouping check is skipped.
					if (HasStaticColumnGroups == false)
						return MatrixCellType.DynamicColumnGroup;
					if (ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns != null &&
						ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns.Count > 0)
						return MatrixCellType.StaticColumnGroup;
					return MatrixCellType.DynamicColumnGroup;
				}
			}

			if (cell.FirstRow >= ReportItem.ColumnGroupings.Count && cell.FirstColumn < ReportItem.RowGroupings.Count)
			{
				// Row headers are classified the same way, by the row grouping at the cell's
				// column.
				if (HasStaticRowGroups == false)
					return MatrixCellType.DynamicRowGroup;
				if (ReportItem.RowGroupings[cell.FirstColumn].StaticRows != null &&
					ReportItem.RowGroupings[cell.FirstColumn].StaticRows.Count > 0)
					return MatrixCellType.StaticRowGroup;
				return MatrixCellType.DynamicRowGroup;
			}

			// Anything right of the row headers and below the column headers is a data cell, which
			// includes subtotal cells in the data area.
			return MatrixCellType.Details;
		}

		private bool IsDynamicColumnGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.DynamicColumnGroup;
		}

		private bool IsDynamicRowGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.DynamicRowGroup;
		}

		private bool IsStaticColumnGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.StaticColumnGroup;
		}

		private bool IsStaticRowGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.StaticRowGroup;
		}

		private PageReportModel.TextBox CreateDefaultCellItem()
		{
			IDesignerHost host;
			// Without a designer host no item can be created, and null is returned.
			if ((host = GetDesignerHost()) == null)
				return null;
			// The text box is created through the host so it is sited and has a designer. It goes
			// on the matrix's layer and gets the designer's defaults.
			var item = host.CreateComponent(typeof(PageReportModel.TextBox)) as PageReportModel.TextBox;
			item.LayerName = LayerName;
			var designer = host.GetDesigner(item) as ReportItemDesigner;
			if (designer != null)
				designer.InitializeComponentDefaults();
			return item;
		}

		private CellRange2 CreateGridCell(IRdlContainer container, int firstRow, int rowSpan, int firstColumn,
			int columnSpan, CellRange2.Designation type)
		{
			// Only a container holding exactly one item gets a cell. Otherwise null comes back,
			// and MatrixCells.Add stores that null in the list.
			if ((container == null) || (container.ReportItems.Count != 1))
				return null;
			IDesignerHost host;
			if ((host = GetDesignerHost()) == null)
				return null;
			// The container's item is sited so the host can supply its designer.
			host.SiteReportComponent(container.ReportItems[0]);
			var rdlDesigner = host.GetDesigner(container.ReportItems[0]) as ReportItemDesigner;
			if (rdlDesigner == null)
				return null;
			// An item without a name gets its designer defaults.
			if (container.ReportItems[0].Name.Length == 0)
				rdlDesigner.InitializeComponentDefaults();
			return new CellRange2(rdlDesigner, firstRow, rowSpan, firstColumn, columnSpan, type);
		}

		private CellRange2 CreateGridCell(IRdlContainer container, int firstRow, int rowSpan,
			int firstColumn, int columnSpan)
		{
			return CreateGridCell(container, firstRow, rowSpan, firstColumn, columnSpan, CellRange2.Designation.Default);
		}

		private DynamicColumnsRows GetDynamicRowsForCell(CellRange2 cell)
		{
			return ReportItem.RowGroupings[cell.FirstColumn].DynamicRows;
		}

		private DynamicColumnsRows GetDynamicColumnsForCell(CellRange2 cell)
		{
			return ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns;
		}

		private string GetDefaultColumnGroupName(string name)
		{
			// An empty name falls back to the next group number, and spaces are removed. Example:
			// for "Matrix1" with 2 column groupings the result is "Matrix1_ColumnGroup3".
			if (string.IsNullOrEmpty(name))
				name = string.Format("ColumnGroup{0}", ReportItem.ColumnGroupings.Count + 1);
			return ReportItem.Name + "_" + name.Replace(" ", string.Empty);
		}

		private string GetDefaultRowGroupName(string name)
		{
			// Same naming for row groups. Example: "Matrix1" with 1 row grouping gives
			// "Matrix1_RowGroup2".
			if (string.IsNullOrEmpty(name))
				name = string.Format("RowGroup{0}", ReportItem.RowGroupings.Count + 1);
			return ReportItem.Name + "_" + name.Replace(" ", string.Empty);
		}

		private ColumnGrouping CreateColumnGrouping(ExpressionInfo exp, string fieldRef)
		{
			// The nested initializer fills the DynamicColumns and Grouping objects the new
			// ColumnGrouping already holds, giving the group one expression and a default name.
			ColumnGrouping column = new ColumnGrouping
			{
				DynamicColumns =
				{
					Grouping =
					{
						Name = GetDefaultColumnGroupName(fieldRef),
						GroupExpressions = { exp}
					}
				}
			};
			// The header text box shows the group expression, and the grouping gets the default
			// cell height.
			var item = CreateDefaultCellItem();
			item.Value = exp;
			column.DynamicColumns.ReportItems.Add(item);
			column.Height = DesignerCultureService.MatrixCellDefaultHeight;
			return column;
		}

		private RowGrouping CreateRowGrouping(ExpressionInfo exp, string fieldRef)
		{
			// Row counterpart of CreateColumnGrouping; the grouping gets the default cell width.
			RowGrouping row = new RowGrouping
			{
				DynamicRows =
				{
					Grouping =
					{
						GroupExpressions = { exp },
						Name = GetDefaultRowGroupName(fieldRef)
					}
				}
			};
			var item = CreateDefaultCellItem();
			item.Value = exp;
			row.DynamicRows.ReportItems.Add(item);
			row.Width = DesignerCultureService.MatrixCellDefaultWidth;
			return row;
		}

		private PageReportModel.MatrixRow CreateMatrixRow()
		{
			// Creates one default cell for each current data column, so it has to run after any
			// column insertion that the row must include.
			PageReportModel.MatrixRow row = new PageReportModel.MatrixRow();
			row.Height = DesignerCultureService.MatrixCellDefaultHeight;
			for (int column = 0; column < ReportItem.MatrixColumns.Count; column++)
			{
				var matrixCell = new PageReportModel.MatrixCell();
				matrixCell.ReportItems.Add(CreateDefaultCellItem());
				row.MatrixCells.Add(matrixCell);
			}
			return row;
		}

		private StaticRowColumn CreateStaticRowColumn()
		{
			// A static row or column whose text box has an empty value.
			return CreateStaticRowColumn(ExpressionInfo.FromString(string.Empty));
		}

		private StaticRowColumn CreateStaticRowColumn(ExpressionInfo exp)
		{
			// A static row or column holding one default text box that shows the given expression.
			StaticRowColumn staticRow = new StaticRowColumn();
			var item = CreateDefaultCellItem();
			item.Value = exp;
			staticRow.ReportItems.Add(item);
			return staticRow;
		}

		private RowGrouping FindStaticRowGroup()
		{
			// First row grouping that has static rows; null when none has any.
			foreach (RowGrouping row in this.ReportItem.RowGroupings)
			{
				if ((row.StaticRows != null) && (row.StaticRows.Count > 0))
					return row;
			}
			return null;
		}

		private ColumnGrouping FindStaticColumnGroup()
		{
			// First column grouping that has static columns; null when none has any.
			foreach (ColumnGrouping column in this.ReportItem.ColumnGroupings)
			{
				if ((column.StaticColumns != null) && (column.StaticColumns.Count > 0))
					return column;
			}
			return null;
		}

		private void InsertStaticColumn(int position, ExpressionInfo exp, int index, ExpressionInfo exp2, string fieldRef)
		{
			// position -1 appends. exp is shown in the new static header, exp2 goes into the data
			// cell of row index, and fieldRef becomes the dataset name when none is set.
			StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(this.ReportItem.DataSetName))
					this.ReportItem.DataSetName = fieldRef;
				var column = FindStaticColumnGroup();

				Length delta = DesignerCultureService.ZeroLength;
				// Without a static column grouping, the only column grouping is reused when it has
				// no subtotal and an empty or missing group expression; its dynamic header item is
				// destroyed. Otherwise a new grouping is appended, and its height becomes the
				// height delta.
				if (column == null)
				{
					if (ReportItem.ColumnGroupings.Count == 1 &&
						ReportItem.ColumnGroupings[0].DynamicColumns.Subtotal == null)
					{
						// Is there an exist empty group?
						if (ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions == null ||
							(this.ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions.Count == 1 &&
							 this.ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions[0]
								.IsEmptyExpression()))
						{
							column = ReportItem.ColumnGroupings[0];
							if (column.DynamicColumns.ReportItems.Count > 0)
								GetDesignerHost().DestroyRecursively(column.DynamicColumns.ReportItems[0], null, true);
							this.ReportItem.ColumnGroupings[0].DynamicColumns.ReportItems.Clear();
						}
					}

					if (column == null)
					{
						column = new ColumnGrouping();
						column.Height = DesignerCultureService.MatrixCellDefaultHeight;
						delta = column.Height;
						this.ReportItem.ColumnGroupings.Add(column);
					}
					// A new static grouping first gets one empty static column, so the inserted
					// column becomes its second.
					column.StaticColumns.Add(CreateStaticRowColumn());
				}
				StaticRowColumn newColumn = CreateStaticRowColumn(exp);

				if (position < 0)
					position = column.StaticColumns.Add(newColumn);
				else
					column.StaticColumns.Insert(position, newColumn);

				// Every data row gets a new cell at the same position, and a new data column is
				// inserted there too, so rows and columns stay aligned.
				List<PageReportModel.TextBox> cells = new List<PageReportModel.TextBox>();
				for (int row = 0; row < ReportItem.MatrixRows.Count; row++)
				{
					var matrixCell = new PageReportModel.MatrixCell();
					var item = CreateDefaultCellItem();
					if (index == row)
						item.Value = exp2;
					matrixCell.ReportItems.Add(item);
					this.ReportItem.MatrixRows[row].MatrixCells.Insert(position, matrixCell);
					cells.Add(item);
				}
				var matrixColumn = new PageReportModel.MatrixColumn();
				matrixColumn.Width = DesignerCultureService.MatrixCellDefaultWidth;
				var width = matrixColumn.Width;
				this.ReportItem.MatrixColumns.Insert(position, matrixColumn);
				// With a subtotal column the grid grows by twice the column width, because the
				// subtotal column spans the sum of the data widths.
				if (GetHasSubtotalColumn())
					width = width + matrixColumn.Width;
				// The grid is rebuilt before the controller reset and selection, so the new cells
				// already have designers.
				InitializeGridData();
				gridUI.Reset(true);
				SelectionService.SetSelectedComponents(cells.ToArray(), SelectionTypes.Replace);
				gridUI.AdjustSize(width, delta);
			}
			finally
			{
				// The transaction commits only when the matrix still fits within its maximal size;
				// otherwise it ends without committing.
				var maxSize = MaximalSize;
				EndTransaction(maxSize.Width >= ComponentWidth && maxSize.Height >= ComponentHeight);
			}
		}

		private void InsertStaticRow(int position, ExpressionInfo exp, int index, ExpressionInfo exp2, string fieldRef)
		{
			// Row counterpart of InsertStaticColumn. Reuses an empty sole row grouping or appends
			// one, whose width becomes the width delta.
			StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(this.ReportItem.DataSetName))
					this.ReportItem.DataSetName = fieldRef;
				var row = FindStaticRowGroup();
				Length delta = DesignerCultureService.ZeroLength;
				if (row == null)
				{
					if (ReportItem.RowGroupings.Count == 1 &&
						ReportItem.RowGroupings[0].DynamicRows.Subtotal == null)
					{
						// Is there an exist empty group?
						if (ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions == null ||
							(this.ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions.Count == 1 &&
							 this.ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions[0].IsEmptyExpression()))
						{
							row = ReportItem.RowGroupings[0];
							if (row.DynamicRows.ReportItems.Count > 0)
								GetDesignerHost().DestroyRecursively(row.DynamicRows.ReportItems[0], null, true);
							row.DynamicRows.ReportItems.Clear();
						}
					}

					if (row == null)
					{
						row = new RowGrouping();
						row.Width = DesignerCultureService.MatrixCellDefaultWidth;
						delta = row.Width;
						this.ReportItem.RowGroupings.Add(row);
					}
					row.StaticRows.Add(CreateStaticRowColumn());
				}
				StaticRowColumn newRow = CreateStaticRowColumn(exp);

				if (position < 0)
					position = row.StaticRows.Add(newRow);
				else
					row.StaticRows.Insert(position, newRow);

				PageReportModel.MatrixRow matrixRow = CreateMatrixRow();
				PageReportModel.TextBox item = null;
				// Only the cell at the given data column gets exp2; an index of -1 leaves the
				// whole new row empty.
				if (index >= 0 && index < matrixRow.MatrixCells.Count && matrixRow.MatrixCells[index].ReportItems.Count == 1)
				{
					item = matrixRow.MatrixCells[index].ReportItems[0] as PageReportModel.TextBox;
					if (item != null)
						item.Value = exp2;
				}
				// With a subtotal row the grid grows by twice the row height, since the subtotal
				// row spans the sum of the data heights.
				var height = matrixRow.Height;
				this.ReportItem.MatrixRows.Insert(position, matrixRow);
				if (GetHasSubtotalRow())
					height = height + matrixRow.Height;
				InitializeGridData();
				gridUI.Reset(true);
				// The first cell of the new row is selected.
				SelectionService.SetSelectedComponents(new object[] { matrixRow.MatrixCells[0].ReportItems[0] }, SelectionTypes.Replace);
				gridUI.AdjustSize(delta, height);
			}
			finally
			{
				DesignSize maxSize = MaximalSize;
				EndTransaction(maxSize.Width >= ComponentWidth && maxSize.Height >= ComponentHeight);
			}
		}

		private void InsertColumnGroup(int position)
		{
			// Inserts an empty column grouping inside its own transaction.
			InsertColumnGroup(position, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, true);
		}

		private void InsertColumnGroup(int position, bool createTransaction)
		{
			// Inserts an empty column grouping; createTransaction false lets the caller control
			// the transaction.
			InsertColumnGroup(position, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, createTransaction);
		}

		private void StartComponentUpdate()
		{
			// Opens a component update that IComponentUpdateProvider exposes until
			// EndComponentUpdate disposes it.
			_componentUpdate = new ComponentUpdate(Component);
		}

		private void EndComponentUpdate()
		{
			// Must follow StartComponentUpdate; the field is cleared after disposal.
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}

		/// <summary>
		/// Property to access the ComponentUpdateLogic
		/// </summary>
		ComponentUpdate IComponentUpdateProvider.ComponentUpdate
		{
			get { return _componentUpdate; }
		}

		private void InsertColumnGroup(int position, ExpressionInfo exp, ExpressionInfo exp2, string fieldRef, bool createTransaction)
		{
			// When createTransaction is false the caller owns the surrounding transaction or
			// component update.
			if (createTransaction)
				StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(this.ReportItem.DataSetName))
					this.ReportItem.DataSetName = fieldRef;
				// The group name comes from exp2's expression text, or the numbered default when
				// exp2 is empty.
				ColumnGrouping newColumn = CreateColumnGrouping(exp,
															  exp2.IsEmptyExpression()? string.Empty : exp2.Expression);
				this.ReportItem.ColumnGroupings.Insert(position, newColumn);
				InitializeGridData();
				gridUI.Reset(true);
				// The new header item is selected and the grid grows by the grouping's height.
				SelectionService.SetSelectedComponents(new object[] { newColumn.DynamicColumns.ReportItems[0] }, SelectionTypes.Replace);
				gridUI.AdjustHeight(newColumn.Height);
			}
			finally
			{
				if (createTransaction)
				{
					DesignSize maxSize = MaximalSize;
					EndTransaction(maxSize.Width >= ComponentWidth && maxSize.Height >= ComponentHeight);
				}
			}
		}

		private void InsertRowGroup(int position)
		{
			// Inserts an empty row grouping inside its own transaction.
			InsertRowGroup(position, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, true);
		}

		private void InsertRowGroup(int position, bool createTransaction)
		{
			// Inserts an empty row grouping; createTransaction false leaves the transaction to the
			// caller.
			InsertRowGroup(position, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, createTransaction);
		}
		private void InsertRowGroup(int position, ExpressionInfo exp, ExpressionInfo exp2, string fieldRef, bool createTransaction)
		{
			// Row counterpart of InsertColumnGroup: the grid grows by the new grouping's width.
			if (createTransaction)
				StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(this.ReportItem.DataSetName))
					this.ReportItem.DataSetName = fieldRef;
				RowGrouping newRow = CreateRowGrouping(exp,
															  exp2.IsEmptyExpression()? string.Empty: exp2.Expression);
				this.ReportItem.RowGroupings.Insert(position, newRow);
				InitializeGridData();
				gridUI.Reset(true);
				SelectionService.SetSelectedComponents(new object[] { newRow.DynamicRows.ReportItems[0] }, SelectionTypes.Replace);
				gridUI.AdjustWidth(newRow.Width);
			}
			finally
			{
				if (createTransaction)
				{
					DesignSize maxSize = MaximalSize;
					EndTransaction(maxSize.Width >= ComponentWidth && maxSize.Height >= ComponentHeight);
				}
			}
		}

		private sealed class MatrixCells : CellRangeList
		{
			private readonly MatrixDesigner designer;

			public MatrixCells(MatrixDesigner designer)
			{
				this.designer = designer;
			}

			public void Add(IRdlContainer parent, int firstRow, int rowSpan, int firstColumn, int columnSpan)
			{
				// When CreateGridCell refuses the container, a null entry is added.
				CellRange2 cell = designer.CreateGridCell(parent, firstRow, rowSpan, firstColumn, columnSpan);
				base.Add(cell);
			}

			public CellRange2 GetCell(int rowIndex, int columnIndex)
			{
				// Matches only a cell's top-left position, not positions it covers through a span.
				// A header spanning three columns from (0,1) is not returned for (0,2).
				foreach (CellRange2 cell in this)
					if (cell != null)
						if (cell.FirstRow == rowIndex && cell.FirstColumn == columnIndex)
							return cell;

				return null;
			}

			public CellRange2 GetCell(ReportItem item)
			{
				// A cell's subtotal component is compared in place of its item when it has one, so
				// a subtotal cell is found by its MatrixSubtotal, not by its text box.
				foreach (CellRange2 cell in this)
				{
					IComponent component = null;
					if (cell != null)
						component = cell.DesignatedItem;
					if (component == null)
						component = cell?.Designer?.Component;
					if (component == item)
						return cell;
				}

				return null;
			}
		}

		internal sealed class MatrixActionList : TextFormattingDesigner
		{
			private readonly PageReportModel.Matrix matrix;
			private readonly MatrixDesigner designer;
			private DataObjectNavigatorService2 dataObjectService;

			private DataObjectNavigatorService2 DataObjectService
			{
				// Looked up once through the action list's service provider and then cached.
				get { return dataObjectService ?? (dataObjectService = GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2); }
			}

			public MatrixActionList(MatrixDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				matrix = designer.ReportItem;
				// The action list only works on a matrix designer.
				if (matrix == null)
					throw new ArgumentException("designer");
			}

			public override Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				Actions.DesignerActionItemCollection items = new Actions.DesignerActionItemCollection();

				// The two header items group the property items that follow.
				items.Add(new Actions.DesignerActionHeaderItem("Appearance"));
				items.Add(new Actions.DesignerActionHeaderItem("Data"));

				foreach (PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
				{
					// Only the designer properties that apply to Matrix are listed. A property
					// declared on MatrixDesigner is edited on the designer and any other on the
					// model.
					if (ReportComponentDesigner.IsDesignerProperty(property, typeof(PageReportModel.Matrix)))
					{
						items.Add(new Actions.DesignerActionPropertyItem(property,
							property.ComponentType == typeof(MatrixDesigner) ? (IComponent)designer : designer.ReportItem));
					}
				}

				foreach (Actions.DesignerActionItem item in designer.GetGeneralActionList(this))
					items.Add(item);

				InferCommandItems(this, items);
				return items;
			}

			#region DesignerVerb

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection args, out ICollection result)
			{
				result = null;


				CellRange2 cell;
				var isUpdateNeeded = false;
				// The cell's list position is remembered before deleting, so a nearby cell can be
				// selected afterwards.
				var cellType = designer.GetSelectedCellType(out cell);
				if (cell == null)
					return CommandStatus.NoError;
				var curPosition = designer.cells.IndexOf(cell);
				designer.StartTransaction();
				try
				{
					// A header cell deletes its group, row or column. If that fails, or for data
					// and corner cells, the cell's item is replaced by an empty default text box.
					if (DeleteDataCell(cellType, cell) == false)
					{
						if (ReinializeCell(cell))
							isUpdateNeeded = true;
					}
				}
				finally
				{
					designer.EndTransaction();
				}

				if (isUpdateNeeded)
				{
					designer.gridUI.Reset(true);
					IComponent item;
					// The cell at the old list position is reselected, or the last cell when the
					// list got shorter, or the matrix itself when no cells remain.
					if (designer.cells.Count == 0)
						item = designer.ReportItem;
					else
					{
						if (curPosition < 0 || curPosition >= designer.cells.Count)
							curPosition = designer.cells.Count - 1;
						item = designer.cells[curPosition].Designer.Component;
					}
					designer.SelectionService.SetSelectedComponents(new object[] { item }, SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			private CommandStatus OnCopy(ICollection args, out ICollection result)
			{
				result = null;
				CellRange2 cell;
				// Copies the selected cell's single item to the clipboard; nothing happens when no
				// cell is selected.
				designer.GetSelectedCellType(out cell);
				if (cell == null)
					return CommandStatus.NoError;
				SerializeCell(cell);
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			private CommandStatus OnCut(ICollection args, out ICollection result)
			{
				result = null;
				// Cut is copy followed by the same delete-or-empty step as OnDelete.
				CellRange2 cell; var cellType = designer.GetSelectedCellType(out cell);

				if (cell == null)
					return CommandStatus.NoError;
				var curPosition = designer.cells.IndexOf(cell);
				designer.StartTransaction();
				var isUpdateNeeded = false;
				try
				{
					if (SerializeCell(cell) && DeleteDataCell(cellType, cell) == false)
					{
						isUpdateNeeded = ReinializeCell(cell);
					}
				}
				finally
				{
					designer.EndTransaction();
				}
				if (isUpdateNeeded)
				{
					designer.gridUI.Reset(true);
					// The cell is reselected through its new designer, or the matrix is selected
					// when the cell has none.
					designer.SelectionService.SetSelectedComponents(new object[] { cell.Designer != null ? cell.Designer.Component : designer.ReportItem }, SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection args, out ICollection result)
			{
				result = null;
				CellRange2 cell;
				designer.GetSelectedCellType(out cell);

				if (cell == null)
					return CommandStatus.NoError;

				designer.StartTransaction();

				ReportItem deserializedItem = null;
				try
				{
					// The clipboard item replaces the selected cell's item. The transaction
					// commits only when deserialization produced an item.
					deserializedItem = DeserializeClipboard(cell);
				}
				finally
				{
					designer.EndTransaction(deserializedItem != null);
				}
				if (deserializedItem != null)
				{
					designer.gridUI.Reset(true);
					designer.SelectionService.SetSelectedComponents(new object[] { deserializedItem }, SelectionTypes.Replace);
				}

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 299, "UpdateOnEditStatus")]
			private CommandStatus OnAddColumnGroup(ICollection args, out ICollection result)
			{
				// Without arguments the command is interactive. The insert runs inside a component
				// update instead of a transaction, and the column grouping page opens on the new
				// group.
				var useWizard = args == null || args.Count == 0;
				if (useWizard)
				{
					designer.StartComponentUpdate();
				}

				try
				{
					result = null;
					// New column groupings are appended after the existing ones.
					var index = designer.ReportItem.ColumnGroupings.Count;
					// With arguments, InsertColumnGroup opens and ends its own transaction and the
					// command returns right after the insert.
					designer.InsertColumnGroup(index, !useWizard);
					if (!useWizard)
						return CommandStatus.NoError;

					designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
					designer.SelectedGroupIndex = index;
					Services.UI.DesignerActionUIService actionService = null;
					if (Component != null && Component.Site != null)
					{
						actionService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
					}
					if (actionService != null)
					{
						actionService.ShowUI(Component);
					}
					// The page is set back so the next smart panel opens on the main page.
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				finally
				{
					if (useWizard)
					{
						designer.EndComponentUpdate();
					}
				}


				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 300, "UpdateOnEditStatus")]
			private CommandStatus OnAddRowGroup(ICollection args, out ICollection result)
			{
				// Row counterpart of OnAddColumnGroup: no arguments means a component update and
				// the row grouping page.
				var useWizard = args == null || args.Count == 0;
				if (useWizard)
				{
					designer.StartComponentUpdate();
				}

				try
				{
					result = null;
					var index = designer.ReportItem.RowGroupings.Count;
					designer.InsertRowGroup(index, !useWizard);
					if (!useWizard)
						return CommandStatus.NoError;

					designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
					designer.SelectedGroupIndex = index;
					Services.UI.DesignerActionUIService actionService = null;
					if (Component != null && Component.Site != null)
					{
						actionService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
					}
					if (actionService != null)
					{
						actionService.ShowUI(Component);
					}
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				finally
				{
					if (useWizard)
					{
						designer.EndComponentUpdate();
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 302, "UpdateInsertRowGroupStatus")]
			internal CommandStatus OnInsertRowGroup(ICollection args, out ICollection result)
			{
				result = null;
				CellRange2 cell;
				// Only enabled on row headers. The new grouping is inserted at the selected
				// header's column, before it, and its page is opened.
				var type = designer.GetSelectedCellType(out cell);
				if (type != MatrixCellType.DynamicRowGroup && type != MatrixCellType.StaticRowGroup)
					return CommandStatus.CreateExecutionError("Unknown error");
				var index = cell.FirstColumn;
				designer.InsertRowGroup(index);
				designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
				designer.SelectedGroupIndex = index;
				Services.UI.DesignerActionUIService actionService = null;
				if (Component != null && Component.Site != null)
				{
					actionService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
				}
				if (actionService != null)
				{
					actionService.ShowUI(Component);
				}

				return CommandStatus.NoError;
			}


			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 301, "UpdateInsertColumnGroupStatus")]
			internal CommandStatus OnInsertColumnGroup(ICollection args, out ICollection result)
			{
				result = null;
				CellRange2 cell;
				// Only enabled on column headers. The new grouping is inserted at the selected
				// header's row, before it.
				var type = designer.GetSelectedCellType(out cell);
				if (type != MatrixCellType.DynamicColumnGroup && type != MatrixCellType.StaticColumnGroup)
					return CommandStatus.CreateExecutionError("Unknown error");
				var index = cell.FirstRow;
				designer.InsertColumnGroup(index);
				designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
				designer.SelectedGroupIndex = index;
				Services.UI.DesignerActionUIService actionService = null;
				if (Component != null && Component.Site != null)
				{
					actionService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
				}
				if (actionService != null)
				{
					actionService.ShowUI(Component);
				}

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 303, "UpdateOnSubtotalStatus")]
			private CommandStatus OnSubtotal(ICollection args, out ICollection result)
			{
				result = null;
				CellRange2 cell;
				var type = designer.GetSelectedCellType(out cell);
				// Adds or removes a subtotal for the selected dynamic group, inside one
				// transaction.
				if ((type != MatrixCellType.DynamicRowGroup &&
					type != MatrixCellType.DynamicColumnGroup) ||
					cell == null)
					return CommandStatus.CreateExecutionError("Unknown error");

				designer.StartTransaction();
				try
				{
					if (type == MatrixCellType.DynamicRowGroup)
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

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 291, "UpdateOnEditStatus")]
			private CommandStatus OnEditGroup(ICollection args, out ICollection result)
			{
				result = null;
				CellRange2 cell;
				// Opens the grouping page for the selected dynamic header. A column group's index
				// is the cell's row and a row group's index is the cell's column.
				var type = designer.GetSelectedCellType(out cell);
				if ((type != MatrixCellType.DynamicRowGroup && type != MatrixCellType.DynamicColumnGroup) ||
					cell == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				if (type == MatrixCellType.DynamicColumnGroup)
				{
					designer.SmartPanelTarget = SmartPanelPage.ColumnGrouping;
					designer.SelectedGroupIndex = cell.FirstRow;
					Services.UI.DesignerActionUIService actionService = null;
					if (Component != null && Component.Site != null)
					{
						actionService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
					}
					if (actionService != null)
					{
						actionService.ShowUI(Component);
					}
				}
				else if (type == MatrixCellType.DynamicRowGroup)
				{
					var text = designer.GetDynamicRowsForCell(cell).Grouping.Name;
					designer.SmartPanelTarget = SmartPanelPage.RowGrouping;
					designer.SelectedGroupIndex = cell.FirstColumn;
					Services.UI.DesignerActionUIService actionService = null;
					if (Component != null && Component.Site != null)
					{
						actionService = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
					}
					if (actionService != null)
					{
						actionService.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 305, "UpdateAddColumnStatus")]
			private CommandStatus OnAddColumn(ICollection args, out ICollection result)
			{
				result = null;

				// Appends a static column whose header and cells are all empty.
				if (designer.GetDesignerHost() == null)
					return CommandStatus.CreateExecutionError("Unknown error");

				designer.InsertStaticColumn(-1, ExpressionInfo.FromString(string.Empty), -1, ExpressionInfo.FromString(string.Empty), string.Empty);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 304, "UpdateAddRowStatus")]
			private CommandStatus OnAddRow(ICollection args, out ICollection result)
			{
				result = null;
				// Appends a static row whose header and cells are all empty.
				designer.InsertStaticRow(-1, ExpressionInfo.FromString(string.Empty), -1, ExpressionInfo.FromString(string.Empty), string.Empty);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Shows smartpanel when propsheet or properties is selected from the menu
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463)]
			private CommandStatus OnPropSheetOrProperties(ICollection args, out ICollection result)
			{
				// The executing command ID selects the page: 397 opens the main page and 61463 the
				// filters page.
				var cmdId = PeekExecutionContext() as CommandID;
				result = null;
				if (designer == null || designer.ReportItem == null)
				{
					return CommandStatus.NoError;	
				}
				if (cmdId.ID == 397)
				{
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				if (cmdId.ID == 61463)
				{
					designer.SmartPanelTarget = SmartPanelPage.Filters;
				}
				if (Component != null && Component.Site != null)
				{
					var svc = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
					// The page is set back after showing, so later panels open on the main page.
					svc.ShowUI(Component);
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				return CommandStatus.NoError;
			}
			
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61459)]
			private CommandStatus OnUpdateGrid(ICollection args, out ICollection result)
			{
				result = null;
				// Rebuilds the grid data and redraws without changing the selection.
				designer.InitializeGridAdapter();
				designer.gridUI.Reset(false);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61461, "UpdateOnEditStatus")]
			internal CommandStatus OnDeleteDynamicRowGroup(ICollection args, out ICollection result)
			{
				// Arguments must be an int array whose first element is the group index. When
				// arguments are given, this command does not start or end a transaction.
				var useTransaction = args != null && args.Count > 0;
				result = null;
				if (!useTransaction)
				{
					designer.StartTransaction();
				}
				var parameters = args as int[];
				// An error returned here ends the transaction opened above without committing.
				if (parameters == null)
				{
					if (!useTransaction)
						designer.EndTransaction(false);
					return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
				}
				var groupIndex = parameters[0];
				// If the deleted group was the one the smart panel edits, the panel moves to group
				// 0; after deletion the index is clamped below the grid row count.
				if (groupIndex == designer.SelectedGroupIndex)
				{
					designer.SelectedGroupIndex = 0;
				}
				try
				{
					DeleteDynamicRowGroup(groupIndex);
					var rows = designer.GetNumberOfRows();
					if (designer.SelectedGroupIndex >= rows)
					{
						designer.SelectedGroupIndex = rows - 1;
					}
				}
				finally
				{
					if (!useTransaction)
						designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61460, "UpdateOnEditStatus")]
			internal CommandStatus OnDeleteDynamicColumnGroup(ICollection args, out ICollection result)
			{
				// Column counterpart of OnDeleteDynamicRowGroup; the index is clamped below the
				// grid column count.
				var useTransaction = args != null && args.Count > 0;
				result = null;
				if (!useTransaction)
				{
					designer.StartTransaction();
				}
				var parameters = args as int[];
				if (parameters == null)
				{
					if (!useTransaction)
						designer.EndTransaction(false);
					return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
				}
				var groupIndex = parameters[0];
				if (groupIndex == designer.SelectedGroupIndex)
				{
					designer.SelectedGroupIndex = 0;
				}
				try
				{
					DeleteDynamicColumnGroup(groupIndex);
					var columns = designer.GetNumberOfColumns();
					if (designer.SelectedGroupIndex >= columns)
					{
						designer.SelectedGroupIndex = columns - 1;
					}
				}
				finally
				{
					if (!useTransaction)
						designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}
			#endregion

			#region UpdateStatus

			private CommandState UpdateOnEditStatus(int ID)
			{
				// The first two flags are true only outside a parent grid; the third is always
				// true.
				return new CommandState(!designer.IsParentGrid, !designer.IsParentGrid, true);
			}

			private CommandState UpdateInsertRowGroupStatus(int ID)
			{
				// Enabled only on a row header outside a parent grid.
				var type = designer.GetSelectedCellType();
				return new CommandState(!designer.IsParentGrid &&
					(type == MatrixCellType.DynamicRowGroup || type == MatrixCellType.StaticRowGroup),
					!designer.IsParentGrid,
					false);
			}

			private CommandState UpdateInsertColumnGroupStatus(int ID)
			{
				// Enabled only on a column header outside a parent grid.
				var type = designer.GetSelectedCellType();
				return new CommandState(!designer.IsParentGrid && (type == MatrixCellType.DynamicColumnGroup ||
																  type == MatrixCellType.StaticColumnGroup),
										!designer.IsParentGrid, false);
			}

			private CommandState UpdateAddColumnStatus(int ID)
			{
				// Enabled on static column headers and data cells outside a parent grid.
				var type = designer.GetSelectedCellType();
				return new CommandState(!designer.IsParentGrid && (type == MatrixCellType.StaticColumnGroup ||
																  type == MatrixCellType.Details),
										!designer.IsParentGrid,
										false);
			}

			private CommandState UpdateAddRowStatus(int ID)
			{
				// Enabled on static row headers and data cells outside a parent grid.
				var type = designer.GetSelectedCellType();
				return new CommandState(!designer.IsParentGrid && (type == MatrixCellType.StaticRowGroup ||
																  type == MatrixCellType.Details),
										!designer.IsParentGrid, false);
			}


			private CommandState UpdateOnSubtotalStatus(int ID)
			{
				CellRange2 cell;
				// Only dynamic headers can carry a subtotal. The third flag reports whether the
				// selected group already has a subtotal item.
				var type = designer.GetSelectedCellType(out cell);
				if (type != MatrixCellType.DynamicRowGroup && type != MatrixCellType.DynamicColumnGroup)
					return new CommandState(false, false, false);
				DynamicColumnsRows grouping;
				if (type == MatrixCellType.DynamicRowGroup)
				{
					grouping = designer.GetDynamicRowsForCell(cell);
				}
				else
				{
					grouping = designer.GetDynamicColumnsForCell(cell);
				}
				if (grouping == null)
					return new CommandState(false, false, false);
				bool hasSubtotal = grouping.Subtotal != null && grouping.Subtotal.ReportItems.Count > 0;

				return new CommandState(!designer.IsParentGrid,
										!designer.IsParentGrid,	hasSubtotal);
			}

			private CommandState UpdateCopyCutStatus(int ID)
			{
				CellRange2 cell;
				designer.GetSelectedCellType(out cell);
				// Copy and cut need a selected cell.
				bool enabled = cell != null;
				return new CommandState(true, enabled, false);
			}

			private CommandState UpdateDeleteStatus(int ID)
			{
				// do not allow to delete matrix itself
				bool enabled = (designer.SelectionService.PrimarySelection != matrix);
				// Delete is enabled for anything except the matrix itself.
				return new CommandState(true, enabled, false);
			}

			private CommandState UpdatePasteStatus(int ID)
			{
				// Paste is enabled only with a selected cell and a clipboard holding exactly one
				// serialized report item.
				bool enabled = false;
				CellRange2 cell;
				designer.GetSelectedCellType(out cell);
				if (cell != null)
				{
					if (DataObjectService != null)
						if (DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
						{
							SerializedReportItemCollection serItems =
								Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection))
												   as SerializedReportItemCollection;
							if (serItems != null)
							{
								if (serItems.Count == 1)
									enabled = true;
							}
						}
				}
				return new CommandState(true, enabled, false);
			}

			#endregion

			#region GroupingCommands

			private PageReportModel.TextBox CreateGroupSubtotal()
			{
				// Default subtotal item: a text box showing the literal text "Total".
				var textBox = designer.CreateDefaultCellItem();
				textBox.Value = ExpressionInfo.FromString("Total");
				return textBox;
			}

			private void OnSubtotalRow(CellRange2 cell)
			{
				// Get the row grouping associated with our cell.
				DynamicColumnsRows grouping = designer.GetDynamicRowsForCell(cell);
				if (grouping == null)
					return;

				Length updateDelta = default(Length);	// Used to update page size if our change is growing/shrinking it.
				ReportItem itemToSelect = null;									// Set if the last row modified or we appended a new one.

				// When the group has a subtotal it is removed: its item, its MatrixSubtotal
				// component and the Subtotal object itself.
				if (grouping.Subtotal != null && grouping.Subtotal.ReportItems.Count > 0)
				{
					// Remove last row from the selection (see OnSubtotal call).
					if (cell.FirstRow == designer._matrixRows.Length - 1)
					{
						var prevCell = (((IGridDesigner)designer).Cells as MatrixCells).GetCell(1, cell.FirstColumn);
						if (prevCell != null && prevCell.Designer != null)
							itemToSelect = prevCell.Designer.Component as ReportItem;
					}

					designer.GetDesignerHost().DestroyRecursively(grouping.Subtotal.ReportItems[0], null, true);
					if (cell.DesignatedItem != null)
					{
						designer.GetDesignerHost().DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
					}

					// Remove/Destroy the component.
					grouping.Subtotal.ReportItems.RemoveAt(0);

					// Destroy the SubTotalGroup object which was created to anchor the grouping expression list.
					grouping.Subtotal.Dispose();
					grouping.Subtotal = null;

					// Update the total report Height to shrink the bottom.
					if (designer.GetHasSubtotalRow() == false)
						updateDelta = designer.DesignerCultureService.ZeroLength - designer.GetDataCellHeight();
				}
				else
				{
					// Only the first subtotal row adds height. Example: data rows of 0.25in and
					// 0.25in grow the grid by 0.5in.
					if (designer.GetHasSubtotalRow() == false)
						updateDelta = designer.GetDataCellHeight();

					if (grouping.Subtotal == null)
						grouping.Subtotal = new Subtotal();
					grouping.Subtotal.ReportItems.Add(CreateGroupSubtotal());
				}

				// The grid is rebuilt before the controller reset and size adjustment so both see
				// the new layout.
				designer.InitializeGridData();
				designer.gridUI.Reset(itemToSelect != null);
				if (itemToSelect != null)
					designer.SelectionService.SetSelectedComponents(new object[] { itemToSelect }, SelectionTypes.Replace);
				designer.gridUI.AdjustHeight(updateDelta);
			}

			private void OnSubtotalColumn(CellRange2 cell)
			{
				// Column counterpart of OnSubtotalRow: the first subtotal column adds the summed
				// data width, and removing the last one takes it away.
				DynamicColumnsRows grouping = designer.GetDynamicColumnsForCell(cell);
				if (grouping == null)
					return;

				Length updateDelta = default(Length);	// Used to update page size if our change is growing/shrinking it.
				ReportItem itemToSelect = null;									// Set if the last column modified or we appended a new one.

				if (grouping.Subtotal != null && grouping.Subtotal.ReportItems.Count > 0)
				{
					// Remove last column from the selection (see OnSubtotal call).
					if (cell.FirstColumn == designer._matrixColumns.Length - 1)
					{
						// The cell at column 1 of the same row is remembered when the selected
						// cell is in the last grid column.
						var prevCell = (((IGridDesigner)designer).Cells as MatrixCells).GetCell(cell.FirstRow, 1);
						if (prevCell != null && prevCell.Designer != null)
							itemToSelect = prevCell.Designer.Component as ReportItem;
					}

					designer.GetDesignerHost().DestroyRecursively(grouping.Subtotal.ReportItems[0], null, true);
					if (cell.DesignatedItem != null)
					{
						designer.GetDesignerHost().DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
					}

					// Remove/Destroy the component.
					grouping.Subtotal.ReportItems.RemoveAt(0);

					// Destroy the SubTotalGroup object which was created to anchor the grouping expression list.
					grouping.Subtotal.Dispose();
					grouping.Subtotal = null;

					// Update the total report Width to shrink the right side.
					if (designer.GetHasSubtotalColumn() == false)
						updateDelta = designer.DesignerCultureService.ZeroLength - designer.GetDataCellWidth();
				}
				else
				{
					if (designer.GetHasSubtotalColumn() == false)
						updateDelta = designer.GetDataCellWidth();

					if (grouping.Subtotal == null)
						grouping.Subtotal = new Subtotal();
					grouping.Subtotal.ReportItems.Add(CreateGroupSubtotal());
				}

				designer.InitializeGridData();
				designer.gridUI.Reset(itemToSelect != null);
				if (itemToSelect != null)
					designer.SelectionService.SetSelectedComponents(new object[] { itemToSelect }, SelectionTypes.Replace);
				designer.gridUI.AdjustWidth(updateDelta);
			}

			private CommandStatus DeleteDynamicRowGroup(CellRange2 cell)
			{
				// The last remaining row grouping cannot be deleted.
				if (designer.ReportItem.RowGroupings.Count <= 1)
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");

				var groupIndex = cell.FirstColumn;
				return DeleteDynamicRowGroup(groupIndex);
			}
			private CommandStatus DeleteDynamicRowGroup(int groupIndex)
			{
				if (designer.ReportItem.RowGroupings.Count <= 1)
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");

				// The grid loses the group's width. Its height shrinks by the cached subtotal row
				// height only when removing this group removes the last subtotal row.
				Length updateWidthDelta = designer.DesignerCultureService.ZeroLength - designer.ReportItem.RowGroupings[groupIndex].Width;
				Length updateHeightDelta = designer.DesignerCultureService.ZeroLength;

				bool sub = designer.GetHasSubtotalRow();
				Length totalHeight = designer.DesignerCultureService.ZeroLength;
				// The subtotal row height is read from the cache before the rebuild, while it
				// still describes the old layout.
				if (sub)
					totalHeight = designer._rowHeights[designer._rowHeights.Count - 1];

				if (designer.ReportItem.RowGroupings[groupIndex].DynamicRows.ReportItems != null
					&& designer.ReportItem.RowGroupings[groupIndex].DynamicRows.ReportItems.Count > 0)
				{
					// The group's header item is destroyed with its children before the grouping
					// is removed from the model.
					designer.GetDesignerHost().DestroyRecursively(designer.ReportItem.RowGroupings[groupIndex].DynamicRows.ReportItems[0], null, true);
				}
				DestroySubtotal(designer.ReportItem.RowGroupings[groupIndex].DynamicRows.Subtotal);
				designer.ReportItem.RowGroupings.RemoveAt(groupIndex);
				if (sub)
				{
					if (designer.GetHasSubtotalRow() == false)
						updateHeightDelta -= totalHeight;
				}
				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				// Get new selectable component.
				if (groupIndex >= designer.ReportItem.RowGroupings.Count)
					groupIndex = designer.ReportItem.RowGroupings.Count - 1;
				ReportItem newSelectedComponent = (designer.ReportItem.RowGroupings[groupIndex].StaticRows != null) &&
					(designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count > 0) ?
					designer.ReportItem.RowGroupings[groupIndex].StaticRows[0].ReportItems[0] : designer.ReportItem.RowGroupings[groupIndex].DynamicRows.ReportItems[0];
				designer.SelectionService.SetSelectedComponents(new object[] { newSelectedComponent }, SelectionTypes.Replace);

				// Refresh.
				designer.gridUI.AdjustSize(updateWidthDelta, updateHeightDelta);

				return CommandStatus.NoError;
			}

			private CommandStatus DeleteDynamicColumnGroup(CellRange2 cell)
			{
				// The last remaining column grouping cannot be deleted.
				if (designer.ReportItem.ColumnGroupings.Count <= 1)
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");

				var groupIndex = cell.FirstRow;
				DeleteDynamicColumnGroup(groupIndex);
				return CommandStatus.NoError;
			}

			private void DeleteDynamicColumnGroup(int groupIndex)
			{
				Length updateWidthDelta = designer.DesignerCultureService.ZeroLength;
				// Column counterpart of the row case: the grid loses the group's height, and its
				// width shrinks by the subtotal column only when the last subtotal column goes
				// away.
				Length updateHeightDelta = designer.DesignerCultureService.ZeroLength - designer.ReportItem.ColumnGroupings[groupIndex].Height;

				bool sub = designer.GetHasSubtotalColumn();
				Length totalWidth = designer.DesignerCultureService.ZeroLength;
				if (sub)
					totalWidth = designer._columnWidths[designer._columnWidths.Count - 1];

				if (designer.ReportItem.ColumnGroupings[groupIndex].DynamicColumns.ReportItems != null
					&& designer.ReportItem.ColumnGroupings[groupIndex].DynamicColumns.ReportItems.Count > 0)
				{
					designer.GetDesignerHost().DestroyRecursively(designer.ReportItem.ColumnGroupings[groupIndex].DynamicColumns.ReportItems[0], null, true);
				}
				DestroySubtotal(designer.ReportItem.ColumnGroupings[groupIndex].DynamicColumns.Subtotal);
				designer.ReportItem.ColumnGroupings.RemoveAt(groupIndex);
				if (sub)
				{
					if (designer.GetHasSubtotalColumn() == false)
						updateWidthDelta -= totalWidth;
				}
				designer.InitializeGridData();
				designer.gridUI.Reset(true);

				// Get new selectable component.
				if (groupIndex >= designer.ReportItem.ColumnGroupings.Count)
					groupIndex = designer.ReportItem.ColumnGroupings.Count - 1;
				ReportItem newSelectedComponent = (designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns != null) &&
					(designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count > 0) ?
					designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns[0].ReportItems[0] : designer.ReportItem.ColumnGroupings[groupIndex].DynamicColumns.ReportItems[0];
				designer.SelectionService.SetSelectedComponents(new object[] { newSelectedComponent }, SelectionTypes.Replace);

				// Refresh.
				designer.gridUI.AdjustSize(updateWidthDelta, updateHeightDelta);
			}

			private CommandStatus DeleteStaticRowGroup(CellRange2 cell)
			{
				// A sole row grouping with one static row, or with none, cannot lose a static row.
				if (designer.ReportItem.RowGroupings.Count == 1)
				{
					if ((designer.ReportItem.RowGroupings[0].StaticRows == null) || 
						designer.ReportItem.RowGroupings[0].StaticRows.Count == 1)
						return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}

				// Delete static group with informaztion.
				int groupIndex = cell.FirstColumn;
				Length updateWidthDelta = designer.DesignerCultureService.ZeroLength;
				Length updateHeightDelta = designer.DesignerCultureService.ZeroLength;

				if ((designer.ReportItem.RowGroupings[groupIndex].StaticRows == null) ||
					designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count == 0)
					return CommandStatus.CreateExecutionError("Failed to delete static group");
				int rowIndex = cell.FirstRow - designer.ReportItem.ColumnGroupings.Count;

				ReportItem newSelectedComponent;
				// A grouping with a single static row is removed entirely and the grid loses its
				// width.
				if (designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count == 1)
				{
					updateWidthDelta -= designer.ReportItem.RowGroupings[groupIndex].Width;
					DestroyStaticRow(groupIndex, 0);
					designer.ReportItem.RowGroupings.RemoveAt(groupIndex);
					if (groupIndex >= designer.ReportItem.RowGroupings.Count)
						groupIndex = designer.ReportItem.RowGroupings.Count - 1;
					newSelectedComponent = (designer.ReportItem.RowGroupings[groupIndex].StaticRows != null) &&
					(designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count > 0) ?
					designer.ReportItem.RowGroupings[groupIndex].StaticRows[0].ReportItems[0] : designer.ReportItem.RowGroupings[groupIndex].DynamicRows.ReportItems[0];
				}
				else
				{
					// Otherwise the static row is removed with its data row and every cell in it.
					// The height shrinks by the row's cached height, doubled when a subtotal row
					// exists, so a 0.25in row gives -0.5in.
					if (rowIndex < 0 || rowIndex >= designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count)
						return CommandStatus.CreateExecutionError("Invalid static row to delete");
					updateHeightDelta -= designer._rowHeights[cell.FirstRow];
					if (designer.GetHasSubtotalRow())
						updateHeightDelta = updateHeightDelta + updateHeightDelta;
					DestroyStaticRow(groupIndex, rowIndex);
					// Cells are removed from the last to the first so the remaining indexes stay
					// valid.
					for (var index = designer.ReportItem.MatrixRows[rowIndex].MatrixCells.Count - 1; index >= 0; index--)
						DestroyMatrixCell(designer.ReportItem.MatrixRows[rowIndex].MatrixCells, index);
					designer.ReportItem.MatrixRows.RemoveAt(rowIndex);

					// The static row now at the same index, or the last one, is selected.
					int newIndex = rowIndex;
					if (rowIndex >= designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count)
						newIndex = designer.ReportItem.RowGroupings[groupIndex].StaticRows.Count - 1;
					newSelectedComponent = designer.ReportItem.RowGroupings[groupIndex].StaticRows[newIndex].ReportItems[0];
				}
				designer.InitializeGridData();
				designer.gridUI.Reset(true);
				if (newSelectedComponent == null)
					designer.SelectionService.SetSelectedComponents(null);
				else
					designer.SelectionService.SetSelectedComponents(new object[] { newSelectedComponent }, SelectionTypes.Replace);
				designer.gridUI.AdjustSize(updateWidthDelta, updateHeightDelta);
				return CommandStatus.NoError;
			}

			private CommandStatus DeleteStaticColumnGroup(CellRange2 cell)
			{
				// A sole column grouping with one static column, or with none, cannot lose a
				// static column.
				if (designer.ReportItem.ColumnGroupings.Count == 1)
				{
					if ((designer.ReportItem.ColumnGroupings[0].StaticColumns == null) || 
						designer.ReportItem.ColumnGroupings[0].StaticColumns.Count == 1)
						return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}
				// Delete static group with informaztion.
				int groupIndex = cell.FirstRow;
				Length updateWidthDelta = designer.DesignerCultureService.ZeroLength;
				Length updateHeightDelta = designer.DesignerCultureService.ZeroLength;

				if ((designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns == null) ||
					designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count == 0)
					return CommandStatus.CreateExecutionError("Failed to delete static group");
				int columnIndex = cell.FirstColumn - designer.ReportItem.RowGroupings.Count;
				ReportItem newSelectedComponent;
				// A grouping with a single static column is removed entirely and the grid loses
				// its height.
				if (designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count == 1)
				{
					updateHeightDelta -= designer.ReportItem.ColumnGroupings[groupIndex].Height;
					DestroyStaticColumn(groupIndex, 0);
					designer.ReportItem.ColumnGroupings.RemoveAt(groupIndex);
					if (groupIndex >= designer.ReportItem.ColumnGroupings.Count)
						groupIndex = designer.ReportItem.ColumnGroupings.Count - 1;
					newSelectedComponent = (designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns != null) &&
					(designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count > 0) ?
					designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns[0].ReportItems[0] : designer.ReportItem.ColumnGroupings[groupIndex].DynamicColumns.ReportItems[0];
				}
				else
				{
					// Otherwise the static column, its data column and that cell in every data row
					// are removed. The width shrinks by the column's cached width, doubled when a
					// subtotal column exists.
					if (columnIndex < 0 || columnIndex >= designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count)
						return CommandStatus.CreateExecutionError("Invalid static column to delete");
					updateWidthDelta -= designer._columnWidths[cell.FirstColumn];
					if (designer.GetHasSubtotalColumn())
						updateWidthDelta = updateWidthDelta + updateWidthDelta;
					DestroyStaticColumn(groupIndex, columnIndex);
					designer.ReportItem.MatrixColumns.RemoveAt(columnIndex);
					foreach (PageReportModel.MatrixRow row in designer.ReportItem.MatrixRows)
					{
						DestroyMatrixCell(row.MatrixCells, columnIndex);
					}

					// The static column now at the same index, or the last one, is selected.
					int newIndex = columnIndex;
					if (columnIndex >= designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count)
						newIndex = designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.Count - 1;
					newSelectedComponent = designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns[newIndex].ReportItems[0];
				}
				designer.InitializeGridData();
				designer.gridUI.Reset(true);
				if (newSelectedComponent == null)
					designer.SelectionService.SetSelectedComponents(null);
				else
					designer.SelectionService.SetSelectedComponents(new object[] { newSelectedComponent }, SelectionTypes.Replace);
				designer.gridUI.AdjustSize(updateWidthDelta, updateHeightDelta);
				return CommandStatus.NoError;
			}

			private void DestroyStaticRow(int groupIndex, int rowIndex)
			{
				// The static row's item is destroyed with its children before the row leaves its
				// grouping.
				if (designer.ReportItem.RowGroupings[groupIndex].StaticRows[rowIndex].ReportItems != null)
				{
					if (designer.ReportItem.RowGroupings[groupIndex].StaticRows[rowIndex].ReportItems.Count > 0)
					{
						designer.GetDesignerHost().DestroyRecursively(designer.ReportItem.RowGroupings[groupIndex].StaticRows[rowIndex].ReportItems[0], null, true);
					}
				}
				designer.ReportItem.RowGroupings[groupIndex].StaticRows.RemoveAt(rowIndex);
			}

			private void DestroyStaticColumn(int groupIndex, int columnIndex)
			{
				// The static column's item is destroyed with its children before the column leaves
				// its grouping.
				if (designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns[columnIndex].ReportItems != null)
				{
					if (designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns[columnIndex].ReportItems.Count > 0)
					{
						designer.GetDesignerHost().DestroyRecursively(designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns[columnIndex].ReportItems[0], null, true);
					}
				}
				designer.ReportItem.ColumnGroupings[groupIndex].StaticColumns.RemoveAt(columnIndex);
			}

			private void DestroyMatrixCell(MatrixCellCollection row, int  columnIndex)
			{
				// The cell's item is destroyed with its children before the cell is removed from
				// its row.
				if (row[columnIndex].ReportItems != null)
				{
					if (row[columnIndex].ReportItems.Count > 0)
					{
						designer.GetDesignerHost().DestroyRecursively(row[columnIndex].ReportItems[0], null, true);
					}
				}
				row.RemoveAt(columnIndex);
			}

			private void DestroySubtotal(Subtotal subtotal)
			{
				// A missing subtotal needs no cleanup.
				if (subtotal == null)
					return;
				if (subtotal.ReportItems != null)
				{
					if (subtotal.ReportItems.Count > 0)
					{
						designer.GetDesignerHost().DestroyRecursively(subtotal.ReportItems[0], null, true);
					}
				}
				// A cell whose designated item is this same object has it destroyed and cleared;
				// only the first such cell is handled.
				foreach (CellRange2 cell in designer.cells)
				{
					if (cell.DesignatedItem == (object)subtotal)
					{
						designer.GetDesignerHost().DestroyComponent(cell.DesignatedItem);
						cell.DesignatedItem = null;
						break;
					}
				}
			}

			#endregion

			#region Copy/Delete/Paste methods

			private bool DeleteDataCell(MatrixCellType type, CellRange2 cell)
			{
				// Returns true only when a header cell's group, row or column was deleted. Data
				// and corner cells, and failed deletions, return false, and the callers then empty
				// the cell instead.
				switch (type)
				{
					case MatrixCellType.DynamicRowGroup:
						var result = DeleteDynamicRowGroup(cell);
						return !result.HasExecutionErrors;
					case MatrixCellType.DynamicColumnGroup:
						result = DeleteDynamicColumnGroup(cell);
						return !result.HasExecutionErrors;
					case MatrixCellType.StaticRowGroup:
						result = DeleteStaticRowGroup(cell);
						return !result.HasExecutionErrors;
					case MatrixCellType.StaticColumnGroup:
						result = DeleteStaticColumnGroup(cell);
						return !result.HasExecutionErrors;
				}
				return false;
			}

			private static bool SerializeCell(CellRange2 cell)
			{
				if (cell == null || cell.Designer == null)
					return false;
				// The clipboard always receives exactly one item, the cell's own.
				SerializedReportItemCollection serItems = new SerializedReportItemCollection();
				ReportItem current = cell.Designer.Component as ReportItem;
				if (current == null)
					return false;
				serItems.Add(new SerializedReportItem(current, null));
				if (serItems.Count == 0)
					return false;
				// With copy set to false the data is not kept on the clipboard after the
				// application exits.
				Clipboard.SetDataObject(serItems, false);
				return true;
			}

			private ReportItem DeserializeClipboard(CellRange2 cell)
			{
				ReportItem current;
				IRdlContainer currentOwner;
				// The cell's item must sit in a container, because the pasted item is deserialized
				// into that same container.
				if (cell == null || cell.Designer == null ||
					(current = cell.Designer.Component as ReportItem) == null ||
					(currentOwner = current.Parent as IRdlContainer) == null)
					return null;

				if (DataObjectService != null)
					if (DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
					{
						var navigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
						SerializedReportItemCollection collection;
						if (navigator != null && navigator.ObjectType == typeof(SerializedReportItemCollection) &&
							(collection = navigator.SerializedData as SerializedReportItemCollection) != null &&
							collection.Count == 1)
						{
							// Deserialize into container
							IDesignerHost host = designer.GetDesignerHost();
							// The old item is removed and destroyed before deserializing, so the
							// container holds only the new one.
							currentOwner.ReportItems.Remove(current);
							designer.Controls.Remove(cell.Designer);
							host.DestroyRecursively(current, null, true);

							bool temporaryOwnerSite = false;
							// An unsited container temporarily takes the matrix's site during
							// deserialization and gives it back afterwards, even on failure.
							if (currentOwner.Site == null)
							{
								currentOwner.Site = designer.ReportItem.Site;
								temporaryOwnerSite = true;
							}
							try
							{
								current = collection[0].Deserialize(currentOwner, designer);
							}
							finally
							{
								if (temporaryOwnerSite)
									currentOwner.Site = null;
							}

							// We recreated original item, now create designer.
							if (current != null)
							{
								var netdesigner = host.GetDesigner(current) as ReportItemDesigner;
								if (netdesigner != null)
								{
									// The pasted item is placed at the cell's origin and its
									// designer is attached to the cell.
									current.Top = current.Left = designer.DesignerCultureService.ZeroLength;
									cell.Designer = netdesigner;

									designer.Controls.Add(netdesigner);

									DesignSize minSize = netdesigner.MinimalSize;
									Length maxWidth, maxHeight;
									netdesigner.GetParentCellSize(out maxWidth, out maxHeight);
									// An item whose minimal size exceeds the parent cell is still
									// placed, but null is returned, so OnPaste ends the
									// transaction without committing.
									if (minSize.Width > maxWidth || minSize.Height > maxHeight)
										current = null;
								}
							}
							return current;
						}
					}
				return null;
			}

			private bool ReinializeCell(CellRange2 cell)
			{
				ReportItem current;
				IRdlContainer currentOwner;
				// The cell's item must sit in a container, which receives the replacement.
				if (cell == null || cell.Designer == null ||
					(current = cell.Designer.Component as ReportItem) == null ||
					(currentOwner = current.Parent as IRdlContainer) == null)
					return false;
				IDesignerHost host = designer.GetDesignerHost();
				currentOwner.ReportItems.Remove(current);
				designer.Controls.Remove(cell.Designer);
				host.DestroyRecursively(current, null, true);

				// The old item is replaced by a fresh default text box at the cell's origin, and
				// the cell's row and column wrappers are recreated.
				current = designer.CreateDefaultCellItem();
				current.Top = current.Left = designer.DesignerCultureService.ZeroLength;
				var netdesigner = host.GetDesigner(current) as ReportItemDesigner;
				if (netdesigner == null)
					return false;
				cell.Designer = netdesigner;
				currentOwner.ReportItems.Add(current);
				designer.Controls.Add(netdesigner);
				designer.ReinitializeRowAndColumn(cell);
				return true;
			}
			#endregion
		}

		internal enum MatrixCellType
		{
			/// <summary>
			/// Invalid means no grid cell is selected.
			/// </summary>
			Invalid,
			/// <summary>
			/// Data cells, and subtotal cells in the data area.
			/// </summary>
			Details,

			Corner,
			DynamicColumnGroup,
			StaticColumnGroup,
			DynamicRowGroup,
			StaticRowGroup
		}

		private enum SmartPanelPage
		{
			/// <summary>
			/// Pages of the matrix smart panel; CreateWizard maps each one to a builder.
			/// </summary>
			HomePage,
			RowGrouping,
			ColumnGrouping,
			Filters
		}
	}
}

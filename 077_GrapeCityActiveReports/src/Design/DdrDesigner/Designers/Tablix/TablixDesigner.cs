/*
 * Design-time designer for a tablix report item. Initialize wraps the tablix model in a
 * TxDesigner, exposes that designer's properties as shadow properties, builds the TxViewModel that
 * lays out cells, rows and columns, and registers TablixActionList. Sizes flow both ways: the
 * ComponentSize setter resizes the view model and copies the resulting widths and heights back
 * into the body columns, body rows and header sizes. FixDesignerBounds writes the same values
 * straight to the model components. Items are placed in cells through AssignReportItemToCell,
 * which swaps the item inside a ComponentUpdate and restores the old item when the new one cannot
 * be used. Dispose destroys the cell items and the row and column descriptors before disposing the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Base.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.ActionControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Control = System.Windows.Forms.Control;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	[ToolboxItem(false)]
	internal sealed partial class TablixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IComponentUpdateProvider, IFixedSizeDesigner, ILocalizationResources
	{
		/// <summary>
		/// Set while ViewModel.Glyph is being read, so that a nested ControlGlyph request during
		/// that read gets null instead of re-entering.
		/// </summary>
		private bool _isGlyphInitInProgress;
		private ComponentUpdate _componentUpdate;
		/// <summary>
		/// Makes a second Dispose call return at once.
		/// </summary>
		private bool _isDisposed;

		/// <summary>
		/// Picks the UI context by a fixed precedence: selected columns, then selected rows, then
		/// body cells, then column-hierarchy cells, then row-hierarchy cells, then any other
		/// selected cell, which is treated as the corner. For example, a selection of one body cell
		/// and one corner cell gives the body context. With nothing selected, a tablix nested in
		/// another tablix takes its parent glyph's context.
		/// </summary>
		public Guid GetUIContext()
		{
			if (ViewModel.SelectedColumns.Any())
				return UIContexts.TablixColumnHeaderUIContext;
			if (ViewModel.SelectedRows.Any())
				return UIContexts.TablixRowHeaderUIContext;
			if (ViewModel.SelectedCells.Cells.Any(a => a.Area == Areas.Body))
				return UIContexts.TablixBodyUIContext;
			if (ViewModel.SelectedCells.Cells.Any(a => a.Area == Areas.ColumnHierarchy))
				return UIContexts.TablixColumnHierarchyUIContext;
			if (ViewModel.SelectedCells.Cells.Any(a => a.Area == Areas.RowHierarchy))
				return UIContexts.TablixRowHierarchyUIContext;
			if (ViewModel.SelectedCells.Cells.Any())
				return UIContexts.TablixCornerUIContext;
			var parent = Parent;
			if (parent != null && parent.ControlGlyph != null && parent is TablixDesigner)
				return parent.ControlGlyph.UIContext;
			return UIContexts.TablixUIContext;
		}

		internal IDesignerHost Host
		{
			get { return GetDesignerHost(); }
		}

		internal PageReportModel.Tablix ReportItem
		{
			get { return base.ReportItem as PageReportModel.Tablix; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal TxViewModel ViewModel { get; private set; }

		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph => ViewModel?.FixedSizeGlyph;

		DesignPoint IFixedSizeDesigner.CurrentLocation => base.CurrentLocation;

		/// <summary>
		/// During undo or a running tablix operation, only the size and fixed size are stored.
		/// Otherwise, inside one ComponentUpdate, the view model is resized to the new size and its
		/// column, row and header lengths are pushed back into the designers.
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
				if (UndoService.UndoInProgress || ViewModel.IsTablixOperationInProgress)
				{
					base.ComponentSize = value;
					FixedSize = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), ComponentSize);
				}
				else
				{
					using (new ComponentUpdate(Component))
					{
						base.ComponentSize = value;
						FixedSize = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), ComponentSize);

						ViewModel.Resize(base.ComponentSize);

						SyncSizesWithViewModel();
					}
				}
			}
		}

		/// <summary>
		/// The value is restricted first. The write is wrapped in a ComponentUpdate only when no
		/// undo is in progress.
		/// </summary>
		internal DesignSize FixedSize
		{
			get { return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight); }
			set
			{
				value = RestrictFixedSize(value);
				if (!UndoService.UndoInProgress)
				{
					using (new ComponentUpdate(Component))
					{
						ReportItem.FixedWidth = value.Width;
						ReportItem.FixedHeight = value.Height;
					}
				}
				else
				{
					ReportItem.FixedWidth = value.Width;
					ReportItem.FixedHeight = value.Height;
				}
			}
		}

		/// <summary>
		/// View-model columns and rows are indexed across the whole grid, while the body
		/// collections start at zero. The index is therefore shifted by the body range start.
		/// Example: with a body range of columns 1..3, view-model column 1 sets BodyColumns[0].
		/// This path goes through the SetWidth, SetHeight and SetSize designer methods, whereas
		/// FixDesignerBounds writes the components directly.
		/// </summary>
		public void SyncSizesWithViewModel()
		{
			var tablixDesigner = ViewModel.Designer.InternalDesigner;

			var body = ViewModel.BodyRange;
			// update columns and rows
			for (var i = body.StartColumn; i <= body.EndColumn; i++)
			{
				var column = ViewModel.Columns[i];
				tablixDesigner.Body.BodyColumns[i - body.StartColumn].SetWidth(column.Width);
			}
			for (var i = body.StartRow; i <= body.EndRow; i++)
			{
				var row = ViewModel.Rows[i];
				tablixDesigner.Body.BodyRows[i - body.StartRow].SetHeight(row.Height);
			}

			// update horizontal and vertical groups
			foreach (var cell in ViewModel.Cells)
			{
				if (cell.Member == null)
					continue;
				var headerDesigner = cell.Member.Header;
				if (cell.Area == Areas.ColumnHierarchy)
				{
					// A column-hierarchy header spans rows, so its size is the summed length of
					// its rows. For example, a header at row 0 with RowSpan 2 gets the length of
					// rows 0 through 1.
					headerDesigner.SetSize(ViewModel.GetRowIntervalLength(cell.Row.Index, cell.Row.Index + cell.RowSpan - 1));
				}
				else if (cell.Area == Areas.RowHierarchy)
				{
					headerDesigner.SetSize(ViewModel.GetColumnIntervalLength(cell.Column.Index, cell.Column.Index + cell.ColSpan - 1));
				}
				FixCellDesignerBounds(cell);
			}
		}

		public override Glyph ControlGlyph
		{
			get
			{
				if (ViewModel == null)
					return null;
				if (_isGlyphInitInProgress)
					return null;
				_isGlyphInitInProgress = true;
				try
				{
					return ViewModel.Glyph;
				}
				finally
				{
					_isGlyphInitInProgress = false;
				}
			}
		}

		/// <summary>
		/// Groups cells by starting row and keeps the largest minimal height in each group. A group
		/// whose largest value is 0 counts as the grid's minimum cell height, and the groups are
		/// then summed. Widths are computed the same way by starting column. Example: rows with
		/// maxima of 0 and 300 twips, and a 200-twip grid minimum, give 500 twips. Both lengths use
		/// the unit of the grid minimum height, and the result is capped at the parent's maximal
		/// size.
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				var heightSum = ViewModel.Cells.GroupBy(a => a.StartRowIndex).Select(a => a.Max(b => b.ReportItemDesigner.MinimalSize.Height.ToTwips())).Sum(a => a != 0 ? a : DesignerCultureService.GridUIMinCellSize.Height.ToTwips());
				var widthSum = ViewModel.Cells.GroupBy(a => a.StartColumnIndex).Select(a => a.Max(b => b.ReportItemDesigner.MinimalSize.Width.ToTwips())).Sum(a => a != 0 ? a : DesignerCultureService.GridUIMinCellSize.Width.ToTwips());
				var heightUnit = DesignerCultureService.GridUIMinCellSize.Height.OriginalUnit;
				var minSize = new DesignSize(Length.FromTwips(widthSum, heightUnit), Length.FromTwips(heightSum, heightUnit));
				return Parent == null ? minSize : minSize.RestrictAtMaxSize(Parent.MaximalSize);
			}
		}

		/// <summary>
		/// Registers the culture-specific default tablix size once per type, and only if the
		/// culture service is available.
		/// </summary>
		static TablixDesigner()
		{
			if (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService cultureService)
			{
				cultureService.AddPreferableComponentSize(typeof(TablixDesigner), new DesignSize(cultureService.TablixDefaultWidth, cultureService.TablixDefaultHeight));
			}
		}

		/// <summary>
		/// The corner must exist before InitializeProperties builds the TxDesigner. The view model
		/// is updated before the action list is created, because the TablixActionList constructor
		/// reads ViewModel and ReportItem.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			if (ReportItem.TablixCorner == null)
				ReportItem.TablixCorner = new TablixCorner();
			InitializeProperties();
			ViewModel?.Dispose();
			ViewModel = new TxViewModel(this);
			ViewModel.Update(false);
			ActionLists.Add(new TablixActionList(this));
		}

		/// <summary>
		/// Points the existing internal designer at the current report item again, then rebuilds
		/// the layout through SynchronizeWithComponent.
		/// </summary>
		public void Reinitialize(IComponent component)
		{
			InternalDesigner.Reset(ReportItem);
			SynchronizeWithComponent();
		}

		internal TxDesigner InternalDesigner { get; private set; }

		/// <summary>
		/// Falls back to the base style designer until InitializeProperties has created the
		/// internal designer.
		/// </summary>
		internal override StyleDesigner StyleDesigner => InternalDesigner == null ? base.StyleDesigner : InternalDesigner.Style;

		/// <summary>
		/// Shadow properties are keyed by name, so each TxDesigner property replaces any earlier
		/// entry with the same name.
		/// </summary>
		void InitializeProperties()
		{
			InternalDesigner = new TxDesigner(ReportItem, this);
			foreach (PropertyDescriptor propertyDescriptor in InternalDesigner.GetProperties().OfType<PropertyDescriptor>())
			{
				ShadowProperties[propertyDescriptor.Name] = propertyDescriptor;
			}
		}

		/// <summary>
		/// Returns null when there is no designer host. Otherwise the text box is created through
		/// the host, so it is sited and gets a designer, and it is then parented to the tablix and
		/// given that designer's defaults.
		/// </summary>
		internal ReportItem DefaultReportItem()
		{
			if (Host == null)
				return null;
			var textBox = (TextBox)Host.CreateComponent(typeof(TextBox));
			InitializeNewItem(textBox);
			if (Host.GetDesigner(textBox) is ReportItemDesigner reportObjectDesigner)
				reportObjectDesigner.InitializeComponentDefaults();
			return textBox;
		}
		
		/// <summary>
		/// Unlike DefaultReportItem, this builds the text box directly, gives it a clone of the
		/// given style, and adds it to the host container. Designer defaults are not applied.
		/// </summary>
		internal ReportItem StyledReportItem(Style style)
		{
			if (Host == null)
				return null;
		    var newReportObject = new TextBox
		    {
		        Style = (Style)((ICloneable)style).Clone()
		    };
		    InitializeNewItem(newReportObject);
		    Host.Container.Add(newReportObject);

			return newReportObject;
		}

		/// <summary>
		/// A cell item sits at the cell origin, shares the tablix's layer and is parented to the
		/// tablix.
		/// </summary>
		void InitializeNewItem(ReportItem newReportObject)
		{
			newReportObject.Top = newReportObject.Left = DesignerCultureService.ZeroLength;
			newReportObject.LayerName = LayerName;
			newReportObject.Parent = ReportItem;
		}

		CellContents DefaultCell()
		{
			return new CellContents { ColSpan = 1, RowSpan = 1, ReportItem = DefaultReportItem() };
		}

		/// <summary>
		/// Builds the starting layout: one corner cell, one column group, one row group, one body
		/// column and one body row holding one cell. Column width and row height are half the
		/// component size. Example: a 2in by 1in tablix gets a 1in body column and a 0.5in body
		/// row; the column header takes the row height and the row header the column width. Each
		/// group is named after the tablix with an empty group expression. InitSize is set only
		/// around the final resize.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			var isDashboard = Component.IsDashboardReport();
			var colWidth = Length.FromTwips(ComponentSize.Width.ToTwips() / 2.0f, ComponentSize.Width.OriginalUnit);
			var rowHeight = Length.FromTwips(ComponentSize.Height.ToTwips() / 2.0f, ComponentSize.Height.OriginalUnit);

			// Add Tablix Corner Row
			var cornerRow = new TxCornerRowDesigner(new TablixCornerRow());
			cornerRow.CornerCells.Add(new TxCornerCellDesigner(new TablixCornerCell { CellContents = DefaultCell() }));
			InternalDesigner.Corner.CornerRows.Add(cornerRow);

			// Add Column Hierarchy
			var columnHierarchy = new TablixMember
			{
				Grouping = new Grouping { Name = ReportItem.Name + "_ColumnGroup1", GroupExpressions = { ExpressionInfo.EmptyString } },
				TablixHeader = new TablixHeader { CellContents = DefaultCell(), Size = rowHeight },
			};
			InternalDesigner.ColumnHierarchy.Members.Add(new TxMemberDesigner(columnHierarchy, false, isDashboard));

			// Add Row Hierarchy
			var rowHierarchy = new TablixMember
			{
				Grouping = new Grouping { Name = ReportItem.Name + "_RowGroup1", GroupExpressions = { ExpressionInfo.EmptyString } },
				TablixHeader = new TablixHeader { CellContents = DefaultCell(), Size = colWidth }
			};
			InternalDesigner.RowHierarchy.Members.Add(new TxMemberDesigner(rowHierarchy, true, isDashboard));

			// Add Body Column
			InternalDesigner.Body.BodyColumns.Add(new TxBodyColumnDesigner(new TablixColumn { Width = colWidth }));

			// Add Body Row
			var bodyRow = new TxBodyRowDesigner(new TablixRow { Height = rowHeight });
			bodyRow.Cells.Add(new TxBodyCellDesigner(new TablixCell { CellContents = DefaultCell() }));
			InternalDesigner.Body.BodyRows.Add(bodyRow);
			ViewModel.Update(false);
			FixDesignerBounds();
			var defaultSize = ComponentSize;
			ViewModel.InitSize = true;
			Size = ConversionService.ToDisplaySize(defaultSize.Width, defaultSize.Height);
			ViewModel.Resize(defaultSize);
			ViewModel.InitSize = false;
		}

		internal override void SynchronizeWithDesigner(bool isUndo)
		{
			SynchronizeGridUIWithDesigner(isUndo);
		}

		/// <summary>
		/// Adds the widths of all columns before the cell's start column and the heights of all
		/// rows before its start row. Example: a cell starting at column 2, after columns of 1000
		/// and 1500 twips, is shifted 2500 twips right. The base offset comes back unchanged for
		/// non-ReportItem children, for items not found in a cell, and for indexes out of range.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(ReportComponent child)
		{
			var offset = base.GetReportOffsetForChild(child);
			if (!(child is ReportItem reportItem))
				return offset;
			if (ViewModel == null || ViewModel.Cells == null || ViewModel.Columns == null || ViewModel.Rows == null)
				return offset;
			var cell = ViewModel.Cells.FirstOrDefault(a => a.ReportItem == reportItem);
			if (cell == null || ViewModel.Rows.Count <= cell.StartRowIndex || ViewModel.Columns.Count <= cell.StartColumnIndex)
				return offset;
			var left = offset.Width + ViewModel.Columns.Take(cell.StartColumnIndex).Aggregate(0.0f, (f, b) => f + b.Width.ToTwips());
			var top = offset.Height + ViewModel.Rows.Take(cell.StartRowIndex).Aggregate(0.0f, (h, b) => h + b.Height.ToTwips());
			return new SizeF(left, top);
		}

		/// <summary>
		/// Inside a parent grid, the size, location and fixed-size properties are hidden, whatever
		/// the base class decides.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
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

		/// <summary>
		/// IsComponentChanging is raised only for changes to this component whose member is marked
		/// for size sync. It is lowered right after the base handler returns, but not if that
		/// handler throws.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			InvalidateFixedSizeArea(e, InternalDesigner);

			if (e != null && e.Component == Component && e.Member.GetSynchSize())
			{
				ViewModel.IsComponentChanging = true;
				base.OnComponentChanged(sender, e);
				ViewModel.IsComponentChanging = false;
			}
			else
			{
				base.OnComponentChanged(sender, e);
			}
		}

		public override void SynchronizeWithComponent()
		{
			base.SynchronizeWithComponent();
			ViewModel.Update(false);
			FixDesignerBounds();
		}

		/// <summary>
		/// First places every cell designer, then writes the view-model column widths, row heights
		/// and header lengths directly into the model components, using the same body-range offsets
		/// as SyncSizesWithViewModel.
		/// </summary>
		internal void FixDesignerBounds()
		{
			foreach (var cell in ViewModel.Cells)
				FixCellDesignerBounds(cell);

			var tablixDesigner = ViewModel.Designer.InternalDesigner;
			var body = ViewModel.BodyRange;
			// update columns and rows
			for (var i = body.StartColumn; i <= body.EndColumn; i++)
			{
				var column = ViewModel.Columns[i];
				tablixDesigner.Body.BodyColumns[i - body.StartColumn].Component.Width = column.Width;
			}
			for (var i = body.StartRow; i <= body.EndRow; i++)
			{
				var row = ViewModel.Rows[i];
				tablixDesigner.Body.BodyRows[i - body.StartRow].Component.Height = row.Height;
			}

			// update horizontal and vertical groups
			foreach (var cell in ViewModel.Cells)
			{
				if (cell.Member == null)
					continue;
				var headerDesigner = cell.Member.Header;
				if (cell.Area == Areas.ColumnHierarchy)
				{
					headerDesigner.Component.Size = ViewModel.GetRowIntervalLength(cell.Row.Index, cell.Row.Index + cell.RowSpan - 1);
				}
				else if (cell.Area == Areas.RowHierarchy)
				{
					headerDesigner.Component.Size = ViewModel.GetColumnIntervalLength(cell.Column.Index, cell.Column.Index + cell.ColSpan - 1);
				}
			}
		}

		/// <summary>
		/// Null cells, and cells without a designer, are skipped. The report item takes the size
		/// reported for its parent cell, and its nested children are then checked.
		/// </summary>
		internal void FixCellDesignerBounds(TxCell cell)
		{
			if (cell == null)
				return;
			var reportItemDesigner = cell.ReportItemDesigner;
			if (reportItemDesigner == null)
				return;
			reportItemDesigner.Bounds = ViewModel.GetCellBounds(cell);
			if (reportItemDesigner.Component is ReportItem reportItem)
			{
				reportItemDesigner.GetParentCellSize(out var width, out var height);
				reportItem.Width = width;
				reportItem.Height = height;
				EnsureChildrenSize(reportItem);
			}
		}

		/// <summary>
		/// Re-synchronizes any child designer whose width or height is zero while its item's
		/// matching length is not zero, then recurses into that child's item. Items that are
		/// unsited, or whose host designer is not a Control, stop the walk.
		/// </summary>
		static void EnsureChildrenSize(ReportItem reportItem)
		{
			if (reportItem == null || reportItem.Site == null)
				return;
			if (!(reportItem.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host))
				return;
			if (!(host.GetDesigner(reportItem) is Control control))
				return;
			foreach (var childControl in control.Controls)
			{
				if (!(childControl is ReportItemDesigner childDesigner) || childDesigner.ReportItem == null)
					continue;
				var zeroLength = Length.Zero;
				if ((childDesigner.Width == 0 && childDesigner.ReportItem.Width != zeroLength) ||
					(childDesigner.Height == 0 && childDesigner.ReportItem.Height != zeroLength))
				{
					childDesigner.SynchronizeWithComponent();
				}
				EnsureChildrenSize(childDesigner.ReportItem);
			}
		}

		/// <summary>
		/// Keeps the last-added child designer's glyph in front of the tablix glyph.
		/// </summary>
		internal override void OnControlGlyphInitialized()
		{
			if (this.Controls.Count > 0)
			{
				if (this.Controls[this.Controls.Count - 1] is ReportItemDesigner childDesigner)
				{
					if (childDesigner.ControlGlyph != null)
					{
						BehaviorService.BringGlyphToFront(ControlGlyph, childDesigner.ControlGlyph);
					}
				}
			}
		}

		public override void CopyReportItemProperties(ReportItem srcReportObject)
		{
		}

		/// <summary>
		/// The drop location is ignored; the item goes to the first selected cell, or to the first
		/// cell when none is selected.
		/// </summary>
		bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint defaultLocation)
		{
			var cell = GetCellForItemAdding();
			if (cell == null)
				return false;
			return ViewModel.AssignReportItemToCell(reportItem, cell);
		}
		
		/// <summary>
		/// Returns null when there is no target cell, when the view model cannot create the item,
		/// or when assignment fails.
		/// </summary>
		public ReportItem Add(Type type)
		{
			var cell = GetCellForItemAdding();
			if (cell == null)
				return null;
			var reportItem = ViewModel.CreateCellItem(type, cell);
			if (reportItem == null)
			{
				return null;
			}
			if (!ViewModel.AssignReportItemToCell(reportItem, cell))
				return null;
			return reportItem;
		}

		/// <summary>
		/// Returns null when the view model is missing or has no cells.
		/// </summary>
		TxCell GetCellForItemAdding()
		{
			if (ViewModel == null || ViewModel.Cells.Count == 0)
				return null;
			var context = ViewModel.CreateContext();
			return context.SelectedCells.Any() ? context.SelectedCells.FirstOrDefault() : ViewModel.Cells.FirstOrDefault();
		}

		public ReportItem Add(Type type, DesignPoint location, DesignSize size)
		{
			return Add(type); 
		}

		public bool Delete(ReportItem reportItem)
		{
			return false;
		}

		public bool Contains(ReportItemDesigner designer)
		{
			return Controls.Contains(designer);
		}

		/// <summary>
		/// Accepted data that is not a single-glyph drag reports true. For a single dragged report
		/// item, the answer depends on whether the cell under the point is at least as large as the
		/// item's minimal size in both dimensions. Unknown designers and points outside any cell
		/// report false.
		/// </summary>
		public CompositionCapabilities CanAccept(Point location, object data)
		{
			if ((bool)CanAccept(data))
			{
				if (data is DataObjectNavigator dataNavigator)
				{
					var glyphs = dataNavigator.GetObject() as GlyphCollection;
					if (glyphs == null)
						return new CompositionCapabilities(true);
					if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
						return new CompositionCapabilities(true);
					var item = glyphs[0].Component as ReportItem;
					var designer = Host.GetDesigner(item) as ReportItemDesigner;
					var cell = ViewModel.GetCellFromPoint(location);
					if (designer != null && cell != null && cell.ReportItemDesigner != null)
					{
						var minSize = designer.MinimalSize;
						return new CompositionCapabilities(cell.ReportItemDesigner.ComponentWidth >= minSize.Width
														&& cell.ReportItemDesigner.ComponentHeight >= minSize.Height);
					}
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Content placeholders are always refused. Report items, types and library items go to the
		/// type checks. For navigators, library items are checked, report data is always accepted,
		/// clipboard report items are checked by type, and a glyph drag is accepted only for
		/// exactly one glyph with a component.
		/// </summary>
		public CompositionCapabilities CanAccept(object dataObject)
		{
			if (dataObject == null || Host.DataContainsContentPlaceHolder(dataObject))
				return new CompositionCapabilities(false);
			if (dataObject is ReportItem)
				return new CompositionCapabilities(CanAccept(dataObject.GetType()));
			if (dataObject is Type)
				return new CompositionCapabilities(CanAccept(dataObject as Type));
			if (dataObject is LibraryItemInfo)
				return new CompositionCapabilities(CanAccept(dataObject as LibraryItemInfo));

			var dataNavigator = dataObject as DataObjectNavigator;
			if (dataNavigator != null)
			{
				if (dataNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					var libraryItem = (LibraryItemInfo)dataNavigator.SerializedData;
					return new CompositionCapabilities(CanAccept(libraryItem));
				}

				if (dataNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					return new CompositionCapabilities(true);
				if (dataNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
					return new CompositionCapabilities(CanAccept(dataNavigator.ObjectType));

				var glyphs = dataNavigator.GetObject() as GlyphCollection;
				if (glyphs == null)
					return new CompositionCapabilities(false);
				if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
					return new CompositionCapabilities(false);
				return new CompositionCapabilities(CanAccept(glyphs[0].Component.GetType()));
			}
			return new CompositionCapabilities(false);
		}

		public bool TransferItems(ReportItemCollection items, Point location, bool copy)
		{
			return false;
		}

		/// <summary>
		/// Refuses null, Line and any type derived from it, and exactly TableOfContents.
		/// </summary>
		internal static bool CanAccept(Type type)
		{
			if (type != null)
				if (!typeof(Line).IsAssignableFrom(type))
					return type != typeof(TableOfContents);
			return false;
		}

		/// <summary>
		/// A library item that is not remote is refused on a server report. Otherwise only a
		/// TableOfContents item, matched by type name, is refused.
		/// </summary>
		bool CanAccept(LibraryItemInfo libraryItem)
		{
			var report = ((PageReport)Host.GetService(typeof(PageReport))).Report;
			if (!libraryItem.IsRemote)
			{
				if (report.IsServerReport())
					return (bool)new CompositionCapabilities(false);
			}
			return (bool)new CompositionCapabilities(libraryItem.Type != typeof(TableOfContents).Name);
		}

		/// <summary>
		/// When no cell holds oldReportItem, the cell is null and the overload below returns false.
		/// </summary>
		public bool AssignReportItemToCell(ReportItem newItem, ReportItem oldReportItem)
		{
			return AssignReportItemToCell(newItem, ViewModel.Cells.FirstOrDefault(c => c.ReportItem == oldReportItem));
		}

		/// <summary>
		/// Swaps the cell's item for newItem. When the names match, the old item is destroyed
		/// before the new one is sited; otherwise it is destroyed only after the new one has passed
		/// every check. Either failure path, no designer for the new item or a cell smaller than
		/// its minimal size, puts the old item back and destroys the new one. The size check and
		/// the ComponentUpdate are both skipped during undo. The update commits only on full
		/// success and rolls back on failure or exception.
		/// </summary>
		public bool AssignReportItemToCell(ReportItem newItem, TxCell cell)
		{
			if (newItem == null || cell == null || cell.ReportItemDesigner == null)
				return false;
			if (cell.Contents == null)
				return false;
			var currentDesigner = cell.ReportItemDesigner;
			var currentItem = cell.ReportItem;
			var update = UndoService.UndoInProgress ? null : new ComponentUpdate(ReportItem);
			var isUpdateSucceed = false;
			try
			{
				cell.Contents.ReportItem = null; // remove old report item for setting tablixCell.CellContents.ReportItem.Parent = value successfully
				var isAssigned = false;
				if (currentItem.Name == newItem.Name)
				{
					// Within this branch the names are equal, so the value is true only when the
					// two items' types differ.
					var needToDestroyCurrent = currentItem.GetType() != newItem.GetType() || currentItem.Name != newItem.Name;
					Host.DestroyRecursively(currentItem, null, needToDestroyCurrent);
					isAssigned = true;
				}
				Host.SiteReportComponent(newItem);
				cell.Contents.ReportItem = newItem;
				newItem.Parent = ReportItem;
				var newDesigner = Host.GetDesigner(newItem) as ReportItemDesigner;
				if (newDesigner == null)
				{
					cell.Contents.ReportItem = currentItem;
					Host.DestroyRecursively(newItem, null, true);
					return false;
				}

				// A new text box keeps the cell's AutoMergeMode shadow property from the designer
				// it replaces.
				if (newDesigner is TextBoxDesigner)
				{
					var mergeModeProperty = currentDesigner.ShadowProperties["AutoMergeMode"];
					if (mergeModeProperty != null)
						newDesigner.ShadowProperties["AutoMergeMode"] = mergeModeProperty;
				}
				Controls.Add(newDesigner);
				var designerMinimalSize = newDesigner.MinimalSize;
				if (!UndoService.UndoInProgress)
				{
					if (cell.Width < designerMinimalSize.Width || cell.Height < designerMinimalSize.Height)
					{
						Controls.Remove(newDesigner);
						cell.Contents.ReportItem = currentItem;
						Host.DestroyRecursively(newItem, null, true);
						var uiService = (IUIService)Host.GetService(typeof(IUIService));
						uiService.ShowMessage(TablixResources.TablixOperationRollbackMessage, TablixResources.TablixOperationCaption, MessageBoxButtons.OK);
						return false;
					}
				}
				if (!isAssigned)
				{
					var needToDestroyCurrent = currentItem.GetType() != newItem.GetType() || currentItem.Name != newItem.Name;
					Host.DestroyRecursively(currentItem, null, needToDestroyCurrent);
				}
				Controls.Remove(currentDesigner);
				TypeDescriptor.Refresh(newItem);
				isUpdateSucceed = true;
			}
			finally
			{
				if (update != null)
				{
					if (isUpdateSucceed)
						update.Commit();
					else
						update.Rollback();
				}
			}
			return true;
		}

		/// <summary>
		/// Only field-selector designers receive data, and only report-data navigators are
		/// accepted. An embedded image dropped on an image cell sets its source, MIME type, name
		/// and fit sizing. Otherwise the field value goes into Value and DataElementName, and the
		/// tablix DataSetName is set when empty. Numeric or date fields right-align text cells. A
		/// group with no expression, or only one empty expression, is renamed and grouped on that
		/// field.
		/// </summary>
		public bool AssignDataToCell(DataObjectNavigator dataObject, TxCell cell)
		{
			if (cell == null)
				return false;
			var cellItemDesigner = cell.ReportItemDesigner;
			var cellItemTextDesigner = cellItemDesigner as TextItemDesigner;
			var cellItemImageDesigner = cellItemDesigner as ImageDesigner;
			if (!(cellItemDesigner is IFieldSelectorDesigner) || dataObject == null || dataObject.ObjectCategory != DataObjectNavigator.Category.ReportData)
				return false;
			if (cellItemImageDesigner != null && dataObject.Nodes.Count > 0 && dataObject.Nodes[0].ObjectType == typeof(EmbeddedImage))
			{
				using (new ComponentUpdate(Component))
				{
					var image = dataObject.Nodes[0].GetObject() as EmbeddedImage;
					cellItemImageDesigner.Source = ImageSource.Embedded;
					cellItemImageDesigner.MIMEType = (ExpressionInfo)image.MIMEType;
					cellItemImageDesigner.Value = (ExpressionInfo)image.Name;
					cellItemImageDesigner.Sizing = ImageSizing.Fit;
				}
				return true;
			}
			var targetItem = cellItemDesigner;
			var isBodyArea = cell.Area == Areas.Body;
			var fieldValue = ReportItem.GetFieldValue(dataObject, isBodyArea, false, out _, out var dataSetName, out var dataElementName);
			using (new ComponentUpdate(Component))
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
					SetShadowProperty("DataSetName", dataSetName);
				targetItem.SetShadowProperty("Value", fieldValue);
				targetItem.SetShadowProperty("DataElementName", dataElementName);
				var field = dataObject.Nodes[0].GetObject() as ISchemaField;
				if (field != null && cellItemTextDesigner != null && field.IsNumericOrDateField())
				{
					var textAlignProperty = cellItemTextDesigner.StyleDesigner.TextAlignProperty;
					if (textAlignProperty != null)
						textAlignProperty.SetValue(cellItemTextDesigner.StyleDesigner, ExpressionInfo.FromString("Right"));
				}
				if (targetItem is ImageDesigner)
				{
					// A null field or an array-typed field gives Database; any other field gives
					// Embedded.
					var imageSource = field == null || field.DataType.IsArray ? ImageSource.Database : ImageSource.Embedded;
					targetItem.SetShadowProperty("Source", imageSource);
					targetItem.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
				}
				if (cell.Member != null && cell.Member.Group != null)
				{
					var groupDesigner = cell.Member.Group;
					var groupExprs = groupDesigner.GroupExpressions;
					if (groupExprs == null || groupExprs.Count == 0 || (groupExprs.Count == 1 && groupExprs[0].Component.IsEmptyExpression()))
					{
						groupDesigner.NameProperty.SetValue(groupDesigner.Component, ViewModel.GenerateGroupName(cell.Area == Areas.ColumnHierarchy, dataElementName));
						groupExprs?.Clear();
						groupExprs?.Add(new ExpressionDesigner(groupDesigner.Component.GroupExpressions, fieldValue));
					}
				}
				return true;
			}
		}

		public void ValidateBounds()
		{
		}

		public void SetBounds(DesignPoint location, DesignSize size)
		{
		}

		public void NotifyChildBoundsUpdate(ReportItem child, DesignPoint location, DesignSize size)
		{
			SetBounds(location, size);
		}

		public Point GetDesignerPosition(ReportItem child, out Point screenPos)
		{
			// let designer be positioned in default location
			screenPos = Point.Empty;
			return Point.Empty;
		}

		public Point GetComponentPosition(ReportItem child, out Point screenPos)
		{
			// let component be positioned in default location
			screenPos = Point.Empty;
			return Point.Empty;
		}

		public void RePositionInContainer(ReportItem reportObject, bool xChanged, bool yChanged) { }

		/// <summary>
		/// After the swap, when old and new items share a name, a component-changed notification is
		/// raised for the tablix with no member or values.
		/// </summary>
		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			if (oldInstance == null)
				return;
			var cell = ViewModel.Cells.FirstOrDefault(c => c.ReportItem == oldInstance);
			if (cell == null)
				return;
			AssignReportItemToCell(newInstance, cell);
			ViewModel.Update(false);
			if (oldInstance.Name == newInstance.Name)
			{
				var cs = Host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				cs?.OnComponentChanged(Component, null, null, null);
			}
		}

		ComponentUpdate IComponentUpdateProvider.ComponentUpdate => _componentUpdate;

		/// <summary>
		/// Cell items are destroyed only while the tablix is still sited. Base disposal runs even
		/// if that cleanup throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_isDisposed)
			{
				return;
			}
			try
			{
				if (disposing)
				{
					if (ReportItem.Site != null)
					{
						DisposeItems();
					}
					if (ViewModel != null)
					{
						ViewModel.Dispose();
						ViewModel = null;
					}
				}
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Destroys each non-null cell item recursively, passing the negation of LockResources, and
		/// then the row and column descriptor components.
		/// </summary>
		private void DisposeItems()
		{
			if (ReportItem == null || ReportItem.Site == null)
				return;
			var cells = ReportItem.GetCells();

			var fplDesigner = this.GetFplDesigner();
			foreach (var cell in cells.Where(a => a != null && a.ReportItem != null))
			{
				Host.DestroyRecursively(cell.ReportItem, fplDesigner, !LockResources);
			}
			DisposeRowsAndColumns();
		}

		private void DisposeRowsAndColumns()
		{
			foreach (var row in ViewModel.RowDescriptors)
			{
				Host.DestroyComponent(row);
			}
			foreach (var column in ViewModel.ColumnDescriptors)
			{
				Host.DestroyComponent(column);
			}
		}

		/// <summary>
		/// Read only by DisposeItems, which passes its negation to DestroyRecursively for each cell
		/// item.
		/// </summary>
		public bool LockResources { get; set; }
	}
}

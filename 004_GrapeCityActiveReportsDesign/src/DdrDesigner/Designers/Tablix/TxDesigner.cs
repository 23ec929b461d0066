/*
 * Wraps a Tablix report item with design-time state. The constructor builds sub-designers for the
 * corner, column and row hierarchies and the body, plus collections for filters, interactive
 * filters, sorting and dataset parameters, and then registers the property-grid descriptors. Reset
 * brings those parts back in line with a tablix and then reinitializes the text box designers of
 * every cell it can reach. Dashboard reports get fewer page-layout properties, and their hierarchy
 * designers receive a flag to hide CPL-specific properties. FixedSize keeps no value here; it is
 * read and written on the owning TablixDesigner.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;


	/// <summary>
	///   Design-time behavior of the <see cref="TablixDesigner" /> class.
	/// </summary>
	internal sealed class TxDesigner : ItemDesignerBase<Tablix>
	{
		/// <summary>
		/// Owning designer; it stores FixedSize and provides the Host used to look up cell
		/// designers in ResetCellContents.
		/// </summary>
		private readonly TablixDesigner _designer;

		/// <summary>
		/// Initializes a new instance of the <see cref="TxDesigner"/> class.
		/// </summary>
		/// <param name="tablix">Component associated with this designer.</param>
		/// <param name="designer"><see cref="TablixDesigner"/> object.</param>
		public TxDesigner(Tablix tablix, TablixDesigner designer) : base(tablix)
		{
			// The tablix is checked before its Site, parts and collections are read below.
			if (tablix == null)
				throw new ArgumentNullException(nameof(tablix));

			this._designer = designer ?? throw new ArgumentNullException(nameof(designer));
			this.Site = tablix.Site;
			// Computed once and passed to both hierarchy designers; AddProperties checks
			// IsDashboardReport again on its own.
			var hideCplProperties = tablix.IsDashboardReport();

			this.Corner = new TxCornerDesigner(tablix.TablixCorner);
			// Column and row hierarchies share a designer type; the second argument is false for
			// columns and true for rows.
			this.ColumnHierarchy = new TxHierarchyDesigner(tablix.TablixColumnHierarchy, false, hideCplProperties);
			this.RowHierarchy = new TxHierarchyDesigner(tablix.TablixRowHierarchy, true, hideCplProperties);
			this.Body = new TxBodyDesigner(tablix.TablixBody);
			this.Filters = new(tablix.Filters);
			// Built from the whole tablix rather than from one collection, and Reset does not
			// reinitialize it.
			this.InteractiveFilters = new(tablix);
			this.SortExpressions = new(tablix.Sorting);
			this.DataSetParameters = new(tablix.DataSetParameters);

			// Runs after every sub-designer and collection is assigned, since several descriptors
			// target this designer's own properties rather than the tablix.
			AddProperties(tablix);
		}

		/// <summary>
		/// Re-initialize designer.
		/// </summary>
		/// <param name="tablix">Tablix component.</param>
		public void Reset(Tablix tablix)
		{
			// Sub-designers and collections are refreshed first; ResetCellContents comes last
			// because it walks Body rows, Corner rows and hierarchy members that these calls have
			// just reset.
			this.Corner.Reset();
			this.ColumnHierarchy.Reset();
			this.RowHierarchy.Reset();
			this.Body.Reset();
			this.Filters.Initialize(tablix.Filters);
			this.SortExpressions.Initialize(tablix.Sorting);
			this.DataSetParameters.Initialize(tablix.DataSetParameters);
			this.ResetCellContents();
		}

		/// <inheritdoc cref="ItemDesignerBase.SkipComponentChanged"/>
		/// <remarks>
		/// Skip OnComponentChanged logic because the tablix is automatically re-initialized.
		/// </remarks>
		public override bool SkipComponentChanged => true;

		public TxCornerDesigner Corner { get; private set; }

		public TxHierarchyDesigner ColumnHierarchy { get; private set; }

		public TxHierarchyDesigner RowHierarchy { get; private set; }

		public TxBodyDesigner Body { get; private set; }

		public FilterCollection Filters { get; private set; }

		public SortingCollection SortExpressions { get; private set; }

		public DatasetParameterCollection DataSetParameters { get; private set; }

		/// <summary>
		/// No backing field: both accessors forward to the owning TablixDesigner, so the value
		/// survives Reset.
		/// </summary>
		public DesignSize FixedSize
		{
			get => this._designer.FixedSize;
			set => this._designer.FixedSize = value;
		}

		public InteractiveFiltersCollectionDesigner InteractiveFilters { get; private set; }

		private void AddProperties(Tablix tablix)
		{
			//[Data]
			this.AddProperty(tablix, t => t.DataSetName, Categories.Data, Attributes.Get<TypeConverterAttribute>(typeof(DataSetNameConverter)));
			this.AddProperty(tablix, t => t.NoRows, Categories.Data, Attributes.Get<TypeConverterAttribute>(typeof(StringExpressionInfoConverter)));
			// Filters and SortExpressions are registered on this designer, so the grid edits the
			// wrapper collections built in the constructor, not the tablix lists directly.
			this.AddProperty(this, t => t.Filters, Categories.Data, new DescriptionAttribute(CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(CommonResources.PropertyFilters));
			this.AddProperty(this, t => t.SortExpressions, Categories.Data, new EditorAttribute(typeof(SortExpressionsCollectionEditor), typeof(UITypeEditor)));

			//[Layout]
			this.AddProperty(tablix, t => t.LayoutDirection, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.LayoutDirection));
			this.AddProperty(tablix, t => t.GroupsBeforeRowHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.GroupsBeforeRowHeaders));
			// Dashboard reports skip the repeat-header, keep-together, page-break, new-page and
			// new-section properties, leaving them out of the grid.
			if (!tablix.IsDashboardReport())
			{
				this.AddProperty(tablix, t => t.RepeatColumnHeaders, Categories.Layout,
					Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatColumnHeaders));
				this.AddProperty(tablix, t => t.RepeatRowHeaders, Categories.Layout,
					Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatRowHeaders));

				this.AddProperty(tablix, t => t.KeepTogether, Categories.Layout,
					Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.KeepTogether));
				this.AddProperty(tablix, t => t.PageBreakAtStart,
					new DescriptionAttribute(DdrResources.PropertyPageBreakAtTablixStartDescription),
					Categories.Layout,
					Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.PageBreakAtStart));
				this.AddProperty(tablix, t => t.PageBreakAtEnd,
					new DescriptionAttribute(DdrResources.PropertyPageBreakAtTablixEndDescription),
					Categories.Layout,
					Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.PageBreakAtEnd));
				this.AddProperty(tablix, t => t.NewPage,
					new DisplayNameAttribute(DdrResources.PropertyNewPage),
					new DescriptionAttribute(DdrResources.PropertyNewPageDescription),
					Categories.Layout,
					Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.NewPage));
				this.AddProperty(tablix, t => t.NewSection, Categories.Data);
			}
			
			//[FPL only]
			this.AddProperty(tablix, t => t.OverflowName, Categories.Data,
				Attributes.Get<Type, TypeConverterAttribute>(typeof(OverflowNameConverter)), new FplOnlyAttribute());
			// Registered on this designer, so edits reach the owning TablixDesigner through the
			// FixedSize forwarder.
			this.AddProperty(this, t => t.FixedSize, Categories.Layout,
				Attributes.Get<TypeConverterAttribute>(typeof(SizeRootConverter)),
				new FplOnlyAttribute());

			//[CPL only]
			this.AddProperty(tablix, t => t.FrozenRows, Categories.Appearance, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.FrozenRows), new CplOnlyAttribute());
			this.AddProperty(tablix, t => t.FrozenColumns, Categories.Appearance, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.FrozenColumns), new CplOnlyAttribute());
			this.AddProperty(this, t => t.DataSetParameters, Categories.Data);

			this.AddProperty(tablix, t => t.RepeatToFill, Categories.Layout,
				Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatToFill), new FplOnlyAttribute(),
				new DescriptionAttribute(CommonResources.PropertyRepeatToFillTablixDescription));

			//[Browsable(false)]
			this.AddProperty(this, t => t.Corner, BrowsableAttribute.No);
			this.AddProperty(this, t => t.ColumnHierarchy, BrowsableAttribute.No);
			this.AddProperty(this, t => t.RowHierarchy, BrowsableAttribute.No);
			this.AddProperty(this, t => t.Body, BrowsableAttribute.No);

			//[Misc]
			this.AddProperty(tablix, t => t.PageName, Categories.Misc, Attributes.Get<TypeConverterAttribute>(typeof(StringExpressionInfoConverter)));
		}

		/// <summary>
		/// Invokes Reinitialize method on cell contents designers.
		/// </summary>
		private void ResetCellContents()
		{
			// GetAllCells yields null for cells without contents; those are skipped, and only
			// cells whose designer is a TextBoxDesigner get reinitialized.
			foreach (var item in this.GetAllCells())
			{
				if (item == null)
					continue;

				if (this._designer.Host.GetDesigner(item) is TextBoxDesigner cellDesigner)
					cellDesigner.Reinitialize();
			}
		}

		/// <summary>
		/// Retrieves cell contents of body rows and column and row header cells.
		/// </summary>
		/// <returns>Enumerable.</returns>
		private IEnumerable<ReportItem> GetAllCells()
		{
			// Lazy sequence in a fixed order: body cells row by row, then corner cells, then
			// column header cells, then row header cells.
			foreach (var bodyRow in this.Body.BodyRows)
			{
				foreach (var cell in bodyRow.Cells)
					yield return cell.CellContents?.Component?.ReportItem;
			}

			foreach (var cornerRow in this.Corner.CornerRows)
			{
				foreach (var cell in cornerRow.CornerCells)
					yield return cell.CellContents?.Component?.ReportItem;
			}

			foreach (var item in this.GetMemberCells(this.ColumnHierarchy.Component.TablixMembers))
				yield return item;

			foreach (var item in this.GetMemberCells(this.RowHierarchy.Component.TablixMembers))
				yield return item;
		}

		/// <summary>
		/// Depth-first and recursive: a member's header comes before its children's. For example,
		/// member A with child B and sibling C yields A's header, B's header, then C's header. A
		/// member without a header yields nothing for itself, but its children are still visited.
		/// </summary>
		private IEnumerable<ReportItem> GetMemberCells(IEnumerable<TablixMember> members)
		{
			foreach (var member in members)
			{
				// Header contents are read through CellContents.ReportItem directly, unlike body
				// and corner cells, which go through Component.
				if (member.TablixHeader != null)
					yield return member.TablixHeader.CellContents?.ReportItem;

				foreach (var item in this.GetMemberCells(member.TablixMembers))
					yield return item;
			}
		}
	}
}

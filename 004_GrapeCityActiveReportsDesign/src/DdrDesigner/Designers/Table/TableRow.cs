/*
 * Wraps one model table row so the designer's property grid and smart panels can edit it. The
 * wrapper also lists the report items that start in the row and works out the row's minimum
 * height. It exposes height, visibility, action, grouping and section-specific layout flags as
 * shadow properties, and most edits go through the table designer's StartTableTransaction and
 * EndTransaction pair. Initialize supplies the designer, the model row, the section, the grouping
 * and the indexes that every other member reads. The same file also defines two table smart-panel
 * pages, one for detail data output and one for filters.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	using ActiveReports.PageReportModel;
	using System;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using System.ComponentModel;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Resources.Ddr;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using System.Drawing.Design;
	using ManagedLocalReport.ReportObjectModel;
	using GrapeCity.ActiveReports.Core.Rendering;

	#region TableRow
	/// <summary>
	/// Provides the capability to edit and customize a row of a Table report item.
	/// </summary>
	internal sealed class TableRow : GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn, IInteractiveReportItem
	{
		/// <summary>
		/// The table is the designer's ReportItem, assigned in Initialize. Parent returns it, and
		/// the TableGroup property indexes its TableGroups.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Table table;
		private TableDesigner _designer;
		/// <summary>
		/// Zero-based position of this row across the whole grid. It is compared with each cell's
		/// FirstRow and shifted by one for the component name, so index 0 gives "TableRow1".
		/// </summary>
		private int _globalIndex;

		/// <summary>
		/// Gets the report items of the cells that start in this row.
		/// </summary>		
		public override ReportItemCollection GetReportItems()
		{
			// If the designer is not an IGridController, the result is empty. Only cells whose
			// FirstRow equals this row count, so a cell spanning down from an earlier row is left
			// out.
			ReportItemCollection result = new ReportItemCollection();
			IGridController gridUI = this.Designer as IGridController;
			if (gridUI == null)
			{
				return result;
			}
			foreach (TableCell2 cell in gridUI.Cells)
			{
				if (cell.FirstRow == _globalIndex && cell.Designer != null && cell.Designer.ReportItem != null)
				{
					result.Add(cell.Designer.ReportItem);
				}
			}
			return result;
		}

		/// <summary>
		/// The floor is the culture service's minimum grid cell height, raised to the tallest
		/// MinimalSize among cells starting in this row. For example, a 0.25in floor with cells of
		/// 0.3in and 0.5in gives 0.5in. Returns Length.Zero when the designer is not a grid
		/// controller.
		/// </summary>
		public GrapeCity.ActiveReports.PageReportModel.Length GetMinHeight()
		{
			IGridController gridUI = this.Designer as IGridController;
			if (gridUI == null)
			{
				return Length.Zero;
			}
			GrapeCity.ActiveReports.PageReportModel.Length res = ((TableDesigner)this.Designer).DesignerCultureService.GridUIMinCellSize.Height;
			foreach (TableCell2 cell in gridUI.Cells)
			{
				if (cell.FirstRow == _globalIndex && cell.Designer != null)
				{
					GrapeCity.ActiveReports.PageReportModel.Length cellHeight = cell.Designer.MinimalSize.Height;
					if (cellHeight > res)
					{
						res = cellHeight;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Gets the Designer associated with the component.
		/// </summary>
		public override System.Windows.Forms.Control Designer
		{
			get { return this._designer; }
		}

		public Grouping Grouping { get; private set; }

		/// <summary>
		/// GroupNumber is one-based, so GroupNumber 2 maps to TableGroups[1]. Zero, negative or
		/// too-large numbers make the getter return null and the setter do nothing. The setter
		/// hands the value to the designer's SetTableGroup and does not assign it directly.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.TableGroup TableGroup
		{
			get
			{
				if (this.GroupNumber < 1 || this.GroupNumber-1>= this.table.TableGroups.Count)
				{
					return null;
				}
				return this.table.TableGroups[this.GroupNumber - 1];
			}
			set
			{
				if (this.GroupNumber < 1 || this.GroupNumber-1>= this.table.TableGroups.Count)
				{
					return;
				}
				_designer.SetTableGroup(this.GroupNumber - 1, value);
			}
		}

		/// <summary>
		/// Reads false and ignores writes unless the row's parent is a HeaderFooter. KeepTogether
		/// follows the same pattern for Details, and PrintAtBottom for Footer. These setters write
		/// the model without opening a table transaction.
		/// </summary>
		private bool RepeatOnNewPage
		{
			get { return this.Row?.Parent is HeaderFooter headerFooter && headerFooter.RepeatOnNewPage; }
			set
			{
				if (this.Row?.Parent is HeaderFooter headerFooter)
					headerFooter.RepeatOnNewPage = value;
			}
		}

		private bool KeepTogether
		{
			get { return this.Row?.Parent is Details details && details.KeepTogether; }
			set
			{
				if (this.Row?.Parent is Details details)
					details.KeepTogether = value;
			}
		}

		private RepeatAsBlankRow RepeatAsBlankRow
		{
			get => Row.RepeatAsBlankRow;
			set { _designer.StartTableTransaction(); Row.RepeatAsBlankRow = value; _designer.EndTransaction(); }
		}

		private bool PrintAtBottom
		{
			get { return this.Row?.Parent is Footer footer && footer.PrintAtBottom; }
			set
			{
				if (this.Row?.Parent is Footer footer)
					footer.PrintAtBottom = value;
			}
		}

		[ShadowProperty("PropertyRowHeight", "PropertyRowHeightDescription")]
		[Category("Layout")]
		public new Length Height
		{
			get { return Row == null ? default(Length) : Row.Height; }
			set
			{
				// Returning early when there is no row or the height is unchanged avoids opening
				// an empty transaction.
				if (Row == null || Row.Height == value) return;
				IGridController gridUI = this.Designer as IGridController;
				if (gridUI == null) return;

				_designer.StartTableTransaction();
				try
				{
					// Passes the difference in height, so going from 1in to 1.5in passes 0.5in,
					// with GetMinHeight as the lower bound. The grid size is then recomputed, and
					// ComponentSize keeps the current width but takes the grid's new original
					// height.
					gridUI.IncreaseRowsHeight(new int[] { _globalIndex }, value - Row.Height, GetMinHeight());
					GridController.AdjustGridSizeForRows(_designer);
					_designer.SetShadowProperty("ComponentSize", new DesignSize(_designer.ComponentWidth, gridUI.GridUI.OriginalHeight));
				}
				finally
				{
					// The finally block closes the transaction even if resizing or size adjustment
					// throws.
					_designer.EndTransaction();
				}
			}
		}

		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[Category("Appearance")]
		[DisplayName("Visibility")]
		public new DesignVisibility ComponentVisibility
		{
			get
			{
				// The getter builds a fresh DesignVisibility from the row's Hidden and ToggleItem.
				// The setter copies both values back into Row.Visibility inside a transaction.
				return new DesignVisibility(Row.Visibility.Hidden, Row.Visibility.ToggleItem);
			}
			set
			{
				_designer.StartTableTransaction();
				Row.Visibility.Hidden = value.Hidden;
				Row.Visibility.ToggleItem = value.ToggleItem;
				_designer.EndTransaction();
			}
		}

		[ShadowProperty("PropertyAction", "PropertyActionDescription")]
		[TypeConverter(typeof(ActionRootConverter))]
		[Editor(typeof(ReportItemChildEditor<TableRow>), typeof(UITypeEditor))]
		public new GrapeCity.ActiveReports.PageReportModel.Action Action
		{
			get
			{
				return Row.Action;
			}
			set
			{
				_designer.StartTableTransaction();
				Row.Action = value;
				_designer.EndTransaction();
			}
		}

		protected override void AddShadowProxies()
		{
			// The report comes from the host's PageReport service. The dashboard and FPL flags
			// below decide which layout properties are offered.
			Report report = ((GrapeCity.ActiveReports.PageReport)this._designer.Host.GetService(typeof(GrapeCity.ActiveReports.PageReport))).Report;
			bool isDashboard = GrapeCity.ActiveReports.Design.Win.Internal.ReportHelper.IsDashboardReport(report);
			bool isFplReport = GrapeCity.ActiveReports.Design.Win.Internal.ReportHelper.IsFplReport(report);
			if (this.Grouping != null)
			{
				string propertyKey, propertyDescriptionKey;
				// The details grouping gets the plain grouping labels. Any other grouping belongs
				// to a group row, which also gets a non-browsable TableGroup shadow property and
				// the grouping-and-sorting labels.
				if (this.Grouping == this.table.Details?.Grouping)
				{
					propertyKey = "PropertyGrouping";
					propertyDescriptionKey = "PropertyGroupingDescription";
				}
				else
				{
					propertyKey = "PropertyGroupingSorting";
					propertyDescriptionKey = "PropertyGroupingSortingDescription";
					ShadowProperties["TableGroup"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(TableRow), "TableGroup", typeof(GrapeCity.ActiveReports.PageReportModel.TableGroup), Categories.Data,
						new BrowsableAttribute(false),
						new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyTableGroup)),
						CommonResources.PropertyTableGroupDescription, false);
				}
				ShadowProperties["Grouping"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(TableRow), "Grouping", typeof(Grouping), Categories.Data,
					new BrowsableAttribute(false),
					new System.ComponentModel.DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(propertyDescriptionKey))),
					GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(propertyKey), false);
			}
			// Each flag is offered only for matching sections: RepeatOnNewPage for header or
			// footer rows outside dashboards, and KeepTogether for detail rows in reports that are
			// neither FPL nor dashboard. RepeatAsBlankRow is offered for FPL detail rows, and
			// PrintAtBottom for FPL footers whose grandparent is a TableGroup.
			if (Row?.Parent is HeaderFooter && !isDashboard)
			{
				ShadowProperties[nameof(RepeatOnNewPage)] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(TableRow), nameof(RepeatOnNewPage), typeof(bool), Categories.Layout, new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyRepeatOnNewPageDescription)), CommonResources.PropertyRepeatOnNewPage, false);
			}
			if (Row?.Parent is Details && !isFplReport && !isDashboard)
			{
				ShadowProperties[nameof(KeepTogether)] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(TableRow), nameof(KeepTogether), typeof(bool), Categories.Layout, new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription)), CommonResources.PropertyKeepTogether, false);
			}
			if (Row?.Parent is Details && isFplReport)
			{
				ShadowProperties[nameof(RepeatAsBlankRow)] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(TableRow), nameof(RepeatAsBlankRow), typeof(RepeatAsBlankRow), Categories.Layout,
					new System.ComponentModel.DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyRepeatAsBlankRowDescription)), GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyRepeatAsBlankRow, false);
			}
			if (Row?.Parent is Footer && Row.Parent.Parent is GrapeCity.ActiveReports.PageReportModel.TableGroup && isFplReport)
			{
				ShadowProperties[nameof(PrintAtBottom)] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(TableRow), nameof(PrintAtBottom), typeof(bool), Categories.Layout, new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyPrintAtBottomDescription)), CommonResources.PropertyPrintAtBottom, false);
			}
		}

		public override ReportItem Parent
		{
			get
			{
				return table;
			}
		}

		public override string GetComponentName()
		{
			return $"TableRow{_globalIndex + 1}";
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		/// <summary>
		/// A Visibility descriptor resolves against the model Row, and every other descriptor,
		/// including a null one, resolves against this wrapper.
		/// </summary>
		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			if (pd == null || pd.Name != "Visibility")
				return this;
			return this.Row;
		}

		#region properties
		public TableSection TableSection { get; private set; }

		public int GroupNumber { get; private set; }

		public GrapeCity.ActiveReports.PageReportModel.TableRow Row { get; private set; }
		#endregion

		#region methods

		/// <summary>
		/// A null designer or row makes this return before any field is set. All state is assigned
		/// before the action list is added and the base Initialize runs, so both see a populated
		/// row.
		/// </summary>
		public void Initialize(TableDesigner designer, GrapeCity.ActiveReports.PageReportModel.TableRow row, TableSection section, Grouping grouping, int groupNumber, int globalIndex)
		{
			if (designer == null || row == null) return;
			this._designer = designer;
			table = designer.ReportItem;
			Row = row;
			this.TableSection = section;
			_globalIndex = globalIndex;
			this.Grouping = grouping;
			this.GroupNumber = groupNumber;

			this.ActionLists.Add(new TableRowActionList(this));
			Initialize();
		}

		/// <summary>
		/// Writes the model height directly, with no transaction, minimum check or grid resize,
		/// unlike the Height setter.
		/// </summary>
		public void SetHeight(Length value)
		{
			if (Row == null) return;
			Row.Height = value;
		}
		#endregion
	}

	#endregion

}
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	#region DataOutput
	using ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// A smart panel page that stacks an element name and output editor with a detail data-output
	/// editor, both bound to the table.
	/// </summary>
	internal class TableDataOutputPage : TablePageBase
	{
		#region field

		private ElementNameAndOutputEditor _elementNameEditor = null;
		private DetailDataOutputEditor _detailDataOutputEditor = null;

		public TableDataOutputPage(TableDesigner tableDesigner)
			: base(tableDesigner, "DataOutput_Panel", true)
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Both editors are created against the table and added while layout is suspended.
		/// </summary>
		private void InitializeComponent()
		{
			_elementNameEditor = new ElementNameAndOutputEditor(this.ServiceProvider, this.Table, true, true);
			_detailDataOutputEditor = new DetailDataOutputEditor(this.ServiceProvider, this.Table);

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Add(_elementNameEditor);
				this.Controls.Add(_detailDataOutputEditor);
			}
		}

		/// <summary>
		/// Gets the smart panel user context
		/// </summary>
		public override Guid UserContext
		{
			// Identifies the data-output smart panel context for the table.
			get { return SmartPanelContexts.TableSPDataOutputContext; }
		}

		/// <summary>
		/// Edits the table's DetailDataElementName and DetailDataCollectionName as text values, and
		/// its DetailDataElementOutput through a Yes/No radio pair.
		/// </summary>
		internal class DetailDataOutputEditor : DesignerActionContainer
		{
			private ComponentProperty elementOutput;
			private TypedValueEditor elementNameEditor;
			private TypedValueEditor collectionEditor;
			private RadioButtonEx yesOutputButton;
			private RadioButtonEx noOutputButton;

			/// <summary>
			/// Reads and writes DetailDataElementOutput through the ComponentProperty created in
			/// InitializeComponent, so the editor never touches the table type directly.
			/// </summary>
			private DataElementOutput Output
			{
				get { return (DataElementOutput)this.elementOutput.GetValue(); }
				set { this.elementOutput.SetValue(value); }
			}

			public DetailDataOutputEditor(IServiceProvider provider, object component)
				: base(provider)
			{
				// Fails before any control is built, because every editor below binds to the
				// component.
				if (component == null) throw new ArgumentNullException("component");
				this.InitializeComponent(component);
			}

			/// <summary>
			/// Each radio button starts checked only when Output equals its value. Any other
			/// DataElementOutput value leaves both unchecked until the user picks one.
			/// </summary>
			private void InitializeComponent(object component)
			{
				this.elementOutput = ComponentProperty.Create(component, "DetailDataElementOutput");

				using (new SuspendLayoutTransaction(this, true))
				{
					this.elementNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Table.DetailElementName, component, "DetailDataElementName");
					this.collectionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Table.DetailCollectionName, component, "DetailDataCollectionName");

					LabelEx outputLabel = new LabelEx(this.ServiceProvider, null) { Text = Resources.SmartPanels.Table.DataElementOutput };
					
					this.yesOutputButton = new RadioButtonEx(this.ServiceProvider)
					{ 
						Text = Resources.SmartPanels.Common.Yes, 
						Checked = this.Output == DataElementOutput.Output, 
						Indentions = 1 
					};
					this.yesOutputButton.CheckedChanged += new EventHandler(this.OutputChangedHandler);
					
					this.noOutputButton = new RadioButtonEx(this.ServiceProvider)
					{ 
						Text = Resources.SmartPanels.Common.No, 
						Checked = this.Output == DataElementOutput.NoOutput, 
						Indentions = 1 
					};
					this.noOutputButton.CheckedChanged += new EventHandler(this.OutputChangedHandler);

					this.Controls.Add(this.elementNameEditor);
					this.Controls.Add(this.collectionEditor);
					this.Controls.Add(outputLabel);
					this.Controls.Add(this.yesOutputButton);
					this.Controls.Add(this.noOutputButton);
				}
			}

			/// <summary>
			/// Both buttons share this handler, which writes whichever value is now checked. If
			/// neither button is checked, Output is left unchanged.
			/// </summary>
			private void OutputChangedHandler(object sender, EventArgs e)
			{
				if (this.yesOutputButton.Checked)
				{
					this.Output = DataElementOutput.Output;
				}
				else if (this.noOutputButton.Checked)
				{
					this.Output = DataElementOutput.NoOutput;
				}
			}
		}

		#endregion
	}
	#endregion
}
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	#region SMARTPANEL FILTERS
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using System;
	using System.Windows.Forms;	
	using GrapeCity.ActiveReports.Design.Resources;

	/// <summary>
	/// A filters page built on the table's site, with a DefaultFiltersPropertyProvider over the
	/// table supplying the filter list.
	/// </summary>
	internal class TableFiltersPage : FiltersPageBase
	{
		#region Class Methods

		public TableFiltersPage(TableDesigner tableDesigner)
			: base(tableDesigner.ReportItem.Site, new DefaultFiltersPropertyProvider(tableDesigner.ReportItem))
		{ 
		}

		/// <summary>
		/// Identifies the filters smart panel context for the table.
		/// </summary>
		public override Guid UserContext
		{
			get { return SmartPanelContexts.TableSPFiltersContext; }
		}

		#endregion
	}

	#endregion
}

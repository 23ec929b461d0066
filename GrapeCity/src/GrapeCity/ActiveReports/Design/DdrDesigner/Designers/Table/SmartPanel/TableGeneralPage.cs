/*
 * Builds the General page of the table smart panel. It stacks a name editor, a NewSection editor,
 * page-break options and a header/footer editor, in that order; the page-break options appear only
 * when the table is in neither an FPL nor a dashboard report. The nested HeaderFooterEditor binds
 * four typed value editors to the table's header, footer and orphan-prevention properties. After
 * any of its values changes, it reports the table as changed through the designer's component
 * change service.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// Defines the implementation the "General" page of the "Table" designer smart panel.
	/// </summary>
internal sealed class TableGeneralPage : 
GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel.TablePageBase
	{
		/// <summary>
		/// Creates a new instance of the <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel.TableGeneralPage"/> class.
		/// </summary>
		/// <param name="designer">The Table designer.</param>
		public TableGeneralPage(
GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableDesigner designer) 
				: base(designer, 
@"General_Panel", 
false)
		{
			// This call is required by the Windows Form Designer.
			this.InitializeComponent();
		}

		/// <summary>
		/// The controls are collected in a list before Controls is touched, so the page-break
		/// editor can simply be left out for FPL and dashboard reports. The page's controls are
		/// then replaced in one step, inside a layout suspension, with a single stack of the
		/// collected editors.
		/// </summary>
		private void InitializeComponent()
		{    
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ReportItemNameTooltipDataSetNameEditor TableName = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ReportItemNameTooltipDataSetNameEditor(this.ServiceProvider, this.Table);
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor 
dataSource = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.NewSectionGeneralTab, this.Table,
@"NewSection");


			System.Collections.Generic.List<System.Windows.Forms.Control> controls = new System.Collections.Generic.List<System.Windows.Forms.Control>
			{
				TableName,
				dataSource
			};
			if (!GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(this.Table) && !GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDashboardReport(this.Table))
			{
				PageBreaksEditor pageBreaks = new PageBreaksEditor(
					this.ServiceProvider, this.Table,
					GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.InsertPageBreakBeforeTable,
					GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.InsertPageBreakAfterTable,
					GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.FitTableOnSinglePage, true);
				controls.Add(pageBreaks);
			}

			HeaderFooterEditor headerFooter = new HeaderFooterEditor(this.ServiceProvider, this.Table);
			controls.Add(headerFooter);
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(Stack(true, controls.ToArray()));


			}
		}

		/// <summary>
		/// Gets the smart panel context id.
		/// </summary>
		public override System.Guid UserContext
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableSPGeneralContext; }
		}
		/// <summary>
		/// The two repeat editors edit RepeatOnNewPage on the table's Header and Footer objects.
		/// The two orphan editors edit PreventOrphanedHeader and PreventOrphanedFooter on the table
		/// itself.
		/// </summary>
		internal class HeaderFooterEditor : 
GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionContainer
		{
			#region Fields

			private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx _editorLabel;
			private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValueRepeatHeader;
			private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValueRepeatFooter;
			private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValuePreventOrphanedFooter;
			private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValuePreventOrphanedHeader;

			/// <summary>
			/// Required: the constructor throws on null, and every editor created below reads from
			/// it.
			/// </summary>
			private readonly GrapeCity.ActiveReports.PageReportModel.Table _table;
            #endregion 

			#region Constructors
			/// <summary>
			/// Creates a new instance of the <see cref="HeaderFooterEditor"/> class.
			/// </summary>
			/// <param name="serviceProvider">The service provider.</param>
			/// <param name="table">The Table from the designer.</param>
			public HeaderFooterEditor(
System.IServiceProvider serviceProvider, 
GrapeCity.ActiveReports.PageReportModel.Table table)
				: base(serviceProvider)
			{
				this._table = table ?? throw new System.ArgumentNullException(@"table");
				InitializeComponent();
			}
			#endregion

			#region Methods
			/// <summary>
			/// Each editor gets one indent level and the shared OnValueChanged handler. The
			/// StackLayoutManager is kept in ComponentsToDispose, so it is disposed along with this
			/// container.
			/// </summary>
			private void InitializeComponent()
			{
				this._editorLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(this.ServiceProvider, null);
				this._typedValueRepeatHeader = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.RepeatHeaderRow, this._table.Header, @"RepeatOnNewPage");
				this._typedValueRepeatFooter = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.RepeatFooterRow, this._table.Footer, @"RepeatOnNewPage");
				this._typedValuePreventOrphanedFooter = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.PreventOrphanedFooter, this._table, @"PreventOrphanedFooter");
				this._typedValuePreventOrphanedHeader = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.PreventOrphanedHeader, this._table, @"PreventOrphanedHeader");
				using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
				{
					this.Controls.Clear();
					this._editorLabel.TabStop = false;
					this._editorLabel.Text = GrapeCity.ActiveReports.Design.Resources.TableSmartPanel.HeaderFooter;
					this._typedValueRepeatHeader.ValueChanged += this.OnValueChanged;
					this._typedValueRepeatHeader.Indentions = 1;
					this._typedValueRepeatFooter.ValueChanged += this.OnValueChanged;
					this._typedValueRepeatFooter.Indentions = 1;
					this._typedValuePreventOrphanedFooter.ValueChanged += this.OnValueChanged;
					this._typedValuePreventOrphanedFooter.Indentions = 1;
					this._typedValuePreventOrphanedHeader.ValueChanged += this.OnValueChanged;
					this._typedValuePreventOrphanedHeader.Indentions = 1;

					this.Controls.Add(this._editorLabel);
					this.Controls.Add(this._typedValueRepeatHeader);
					this.Controls.Add(this._typedValueRepeatFooter);
					this.Controls.Add(this._typedValuePreventOrphanedHeader);
					this.Controls.Add(this._typedValuePreventOrphanedFooter);
					this.ComponentsToDispose.Add(
						new GrapeCity.ActiveReports.Design.Controls.StackLayoutManager(this, this.ServiceProvider));
				}
			}

			/// <summary>
			/// Raises a changed notification for the whole table, with no member or old and new
			/// values. When the table has no site, or the site offers no IComponentChangeService,
			/// the edit is not announced.
			/// </summary>
			private void OnValueChanged(object sender, System.EventArgs e)
			{
				if (_table == null || _table.Site == null)
				{
					return;
				}

				if (!(_table.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) is System.ComponentModel.Design.IComponentChangeService componentChangeSvc))
					return;

				// notify about changes
				componentChangeSvc.OnComponentChanged(_table, null, null, null);
			}
			#endregion
		}
	}
}

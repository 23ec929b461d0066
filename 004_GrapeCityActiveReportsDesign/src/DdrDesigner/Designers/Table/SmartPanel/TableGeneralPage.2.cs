/*
 * Assembles the table's general smart panel page. It always includes the name, tooltip and dataset
 * editor, then adds a new section editor, a page break editor and a header/footer editor only when
 * their conditions hold. Everything is placed in one stacked control. The nested header/footer
 * editor binds four editors to header, footer and table properties and reports each edit to the
 * component change service as a change of the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.PropertyEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using DdrString=GrapeCity.ActiveReports.Design.DdrDesigner.Resources.Strings;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal sealed class TableGeneralPage : TablePageBase
	{
		#region constructor / destructor
		public TableGeneralPage(TableDesigner designer)
			: base(designer, "General_Panel", false)
		{
			InitializeComponent();
		}
		#endregion constructor / destructor

		#region methods
		/// <summary>
		/// The order of the list is the display order. The page break editor is skipped for FPL and
		/// dashboard reports, and the other optional editors are skipped unless
		/// TableDesigner.HasAny returns true for their property names.
		/// </summary>
		private void InitializeComponent()
		{
			var elemGroup = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Table);
			List<Control> editors = new List<Control>() { elemGroup };

			if (TableDesigner.HasAny(nameof(Table.NewSection)))
			{
				editors.Add(Editor(Table, nameof(Table.NewSection), CommonSmartPanel.NewSectionGeneralTab));
			}

			var isDashboard = DesignerHelper.IsDashboardReport(Table);
			if (!DesignerHelper.IsFplReport(Table) && !isDashboard)
			{
				PageBreaksEditor pageBreaksEditor = new PageBreaksEditor(ServiceProvider, Table,
					TableSmartPanel.InsertPageBreakBeforeTable,			   
					TableSmartPanel.InsertPageBreakAfterTable,			   
					TableSmartPanel.FitTableOnSinglePage,
					true);

				editors.Add(pageBreaksEditor);
			}
			if (TableDesigner.HasAny(nameof(Table.RepeatFooterOnNewPage), nameof(Table.RepeatHeaderOnNewPage), nameof(Table.PreventOrphanedFooter), nameof(Table.PreventOrphanedHeader)))
			{
				HeaderFooterEditor headerFooterEditor = new HeaderFooterEditor(ServiceProvider, Table);
				editors.Add(headerFooterEditor);
			}

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(Stack(true, editors.ToArray()));
			}
		}
		#endregion methods

		#region properties
		/// <inheritdoc/>
		public override Guid UserContext => SmartPanelContexts.TableSPGeneralContext;
		#endregion properties

		/// <summary>
		/// Groups the repeat and orphan options under one label. It holds the table so that edits
		/// on its Header and Footer objects can be reported against the table itself.
		/// </summary>
		internal class HeaderFooterEditor : DesignerActionContainer
		{
			private readonly PageReportModel.Table _table;
			private LabelEx _editorLabel;
			private TypedValueEditor _typedValueRepeatHeader;
			private TypedValueEditor _typedValueRepeatFooter;
			private TypedValueEditor _typedValuePreventOrphanedFooter;
			private TypedValueEditor _typedValuePreventOrphanedHeader;

			public HeaderFooterEditor(IServiceProvider serviceProvider, PageReportModel.Table table) : base(serviceProvider)
			{
				// Thrown here because InitializeComponent dereferences _table.Header and
				// _table.Footer right away.
				this._table = table ?? throw new ArgumentNullException(nameof(table));

				InitializeComponent();
			}

			private void InitializeComponent()
			{

				_editorLabel = new LabelEx(ServiceProvider, null);
				_typedValueRepeatHeader = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.NoLabel,
					TableSmartPanel.RepeatHeaderRow,
					_table.Header,
					nameof(TableHeader.RepeatOnNewPage));

				_typedValueRepeatFooter = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.NoLabel,
					TableSmartPanel.RepeatFooterRow,
					_table.Footer,
					nameof(TableFooter.RepeatOnNewPage));

				_typedValuePreventOrphanedFooter = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.NoLabel,
					TableSmartPanel.PreventOrphanedFooter,
					_table,
					nameof(Table.PreventOrphanedFooter));

				_typedValuePreventOrphanedHeader = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.NoLabel,
					TableSmartPanel.PreventOrphanedHeader,
					_table,
					nameof(Table.PreventOrphanedHeader));

				using (new SuspendLayoutTransaction(this))
				{
					Controls.Clear();

					_editorLabel.TabStop = false;
					_editorLabel.Text = TableSmartPanel.HeaderFooter;

					_typedValueRepeatHeader.ValueChanged += OnValueChanged;
					_typedValueRepeatHeader.Indentions = 1;
					_typedValueRepeatFooter.ValueChanged += OnValueChanged;
					_typedValueRepeatFooter.Indentions = 1;
					_typedValuePreventOrphanedFooter.ValueChanged += OnValueChanged;
					_typedValuePreventOrphanedFooter.Indentions = 1;
					_typedValuePreventOrphanedHeader.ValueChanged += OnValueChanged;
					_typedValuePreventOrphanedHeader.Indentions = 1;

					Controls.Add(_editorLabel);
					Controls.Add(_typedValueRepeatHeader);
					Controls.Add(_typedValueRepeatFooter);
					Controls.Add(_typedValuePreventOrphanedHeader);
					Controls.Add(_typedValuePreventOrphanedFooter);

					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}

			/// <summary>
			/// Raises OnComponentChanged on the table with no member or values, so listeners only
			/// learn that the table changed. It does nothing when the table is unsited or no change
			/// service is available.
			/// </summary>
			private void OnValueChanged(object sender, EventArgs e)
			{
				if (_table == null || _table.Site == null)
					return;
				var service = (_table.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService);
				if (service == null)
					return;
				service.OnComponentChanged(_table, null, null, null);
			}
		}
    }
}

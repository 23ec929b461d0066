/*
 * Smart panel page that edits the sort expressions of a table's Details section through a
 * SortingEditor. It is laid out by a stack layout manager and identified by the table sorting user
 * context.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableSortingPage : TablePageBase
	{
		public TableSortingPage(TableDesigner d)
			: base(d, "Sorting_Panel", true)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var sortingEditor = new SortingEditor(ServiceProvider, new SortingPropertyProvider
			{
				Owner = Table,
				PropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Table))["Details"],
				Sorting = Table.Details.Sorting,
			});

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(sortingEditor);
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableSPSortingContext;
	}
}

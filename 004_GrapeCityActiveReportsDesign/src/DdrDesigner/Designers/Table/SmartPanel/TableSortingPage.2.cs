/*
 * Edits the sort expressions of the table's details: one SortingEditor is bound to
 * Table.Details.Sorting, owned by the table and described by the Details property, and is placed
 * in a vertical stack layout.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableSortingPage : TablePageBase
	{
		public TableSortingPage(TableDesigner tableDesigner)
			: base(tableDesigner, "Sorting_Panel", true)
		{
			InitializeComponent();			
		}

		private void InitializeComponent()
		{		
			var sortingEditor = new SortingEditor(this.ServiceProvider, new SortingPropertyProvider { Owner = Table, PropertyDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Table))["Details"], Sorting = Table.Details.Sorting });

			using (new SuspendLayoutTransaction(this))
			{		
				this.Controls.Clear();
				this.Controls.Add(sortingEditor);
				this.ComponentsToDispose.Add(new StackLayoutManager(this, this.ServiceProvider));
			}
		}
		/// <summary>
		/// A fixed context for the table smart panel's sorting page.
		/// </summary>
		public override Guid UserContext
		{
			get
			{ 
				return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableSPSortingContext;
			}
		}
	}
}

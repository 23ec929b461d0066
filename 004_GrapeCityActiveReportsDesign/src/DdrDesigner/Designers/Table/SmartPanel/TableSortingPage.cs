/*
 * Shows a SortingEditor bound to the table's Details.Sorting as the only control of a smart-panel
 * page, and a StackLayoutManager arranges it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Exceptions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableSortingPage : TablePageBase
    {
        public TableSortingPage(TableDesigner tableDesigner) : base(tableDesigner, "Sorting_Panel", true)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var sortingEditor = new SortingEditor(ServiceProvider, new SortingPropertyProvider
                {
                    Owner = Table,
                    PropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Table))["Details"],
                    Sorting = Table.Details.Sorting
                }
            );
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(sortingEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        public override Guid UserContext => SmartPanelContexts.TableSPSortingContext;
    }
}

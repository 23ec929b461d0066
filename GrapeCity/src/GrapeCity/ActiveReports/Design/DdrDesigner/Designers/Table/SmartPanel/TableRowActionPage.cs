/*
 * Shows an action editor for a single table row chosen from the designer's current grid selection.
 * The row is picked once, during construction, so the editor stays bound to that row's Action for
 * the page's lifetime.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides the basic page for the table row action smart tag page
    /// </summary>
    internal class TableRowActionPage : TablePageBase
    {
        /// <summary>
        /// Bound to the Action of the row returned by GetSelectedRow.
        /// </summary>
        private ActionEditor _actionEditor;

        /// <summary>
        /// Constructs the page for the designer
        /// </summary>
        /// <param name="designer">DataRegionDesigner</param>
        public TableRowActionPage(TableDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the default layout
        /// </summary>
        private void InitializeComponent()
        {
            TableRow selectedRow = GetSelectedRow();
            _actionEditor = new ActionEditor(ServiceProvider, new DesignAction(TableDesigner.Component.Site, selectedRow, selectedRow.Action), false);
            
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _actionEditor.Dock = DockStyle.Fill;

                Controls.Add(_actionEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        /// <summary>
        /// Maps each selected grid row index to the designer's tableRows entry and returns the
        /// first; for a selection of {2, 3} it returns tableRows[2]. Returns null when nothing is
        /// selected or when more rows are selected than the table has.
        /// </summary>
        private TableRow GetSelectedRow()
        {
            var selectedRows = ((IGridDesigner)TableDesigner).GetSelection().Rows;
            if (selectedRows == null ||
                selectedRows.Length == 0 ||
                selectedRows.Length > TableDesigner.tableRows.Length)
            {
                return null;
            }

            return
                selectedRows.Select(index => TableDesigner.tableRows[index])
                    .FirstOrDefault();
        }

        /// <summary>
        /// Returns the user context of the page
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.TableSPNavigationContext;

    }
}

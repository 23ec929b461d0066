/*
 * Supplies the table's filters page for the smart panel; it edits the table report item's filters
 * through a default property provider and reports a fixed filters context.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableFiltersPage : FiltersPageBase
    {
        public TableFiltersPage(TableDesigner tableDesigner) :
            base(tableDesigner.ReportItem.Site, new DefaultFiltersPropertyProvider(tableDesigner.ReportItem))
        {
        }

        public override System.Guid UserContext => SmartPanelContexts.TableSPFiltersContext;
    }
}

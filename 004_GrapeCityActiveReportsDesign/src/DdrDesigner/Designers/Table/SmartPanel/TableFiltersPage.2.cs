/*
 * Provides the Filters tab of the table smart panel. It passes the table's site and a
 * DefaultFiltersPropertyProvider for that table to FiltersPageBase and reports the table filters
 * context.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableFiltersPage : FiltersPageBase
    {
        public TableFiltersPage(TableDesigner designer) :
            base(designer.ReportItem.Site, new DefaultFiltersPropertyProvider(designer.ReportItem))
        { }

        /// <inheritdoc />
        public override Guid UserContext => SmartPanelContexts.TableSPFiltersContext;
    }
}

/*
 * Carries the table groupings together with a flag that says whether the table uses a row layout.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings
{
    internal class TableGroupingsSettingsModel
    {
        internal bool IsRowsLayout { get; set; }
        internal IEnumerable<TableGroupingSettings> TableGroupings { get; set; }
    }
}

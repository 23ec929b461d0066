/*
 * Holds the sequence of tablix grouping settings. The row-group variant derives from this class.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping
{
    internal class TablixGroupingsSettings
    {
        internal IEnumerable<TablixGroupingSettings> Groupings { get; set; }
    }
}

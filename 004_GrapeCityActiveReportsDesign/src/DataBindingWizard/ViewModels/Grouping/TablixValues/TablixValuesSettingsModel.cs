/*
 * Wraps the sequence of per-value settings produced for a tablix.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues
{
    internal class TablixValuesSettingsModel
    {
        internal IEnumerable<TablixValueSettingsModel> TablixValuesSettings { get; set; }
    }
}

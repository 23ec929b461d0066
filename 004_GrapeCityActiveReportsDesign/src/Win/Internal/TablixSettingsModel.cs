/*
 * Wraps the sequence of tablix value settings in a single model.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TablixSettingsModel
    {
        internal IEnumerable<TablixValueSettings> TablixValuesSettings { get; set; }
    }
}

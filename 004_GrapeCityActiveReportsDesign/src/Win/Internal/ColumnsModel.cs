/*
 * Carries the sequence of per-column settings as a single model.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ColumnsModel
    {
        internal IEnumerable<ColumnSetting> Columns { get; set; }
    }
}

/*
 * Mutable answer model for tablixes. Each definition lists row and column groupings, each of which
 * can be totalled, and the value cells with their format and aggregate. The collections start null
 * until set.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder
{
    public sealed class TablixOutputModel
    {
        public IEnumerable<TablixDefinition> Tablixes { get; set; }
    }

    public sealed class TablixDefinition
    {
        public string Description { get; set; }
        public IEnumerable<TablixGroupingSettings> RowGroupingsSettings { get; set; }
        public IEnumerable<TablixGroupingSettings> ColumnGroupingsSettings { get; set; }
        public IEnumerable<TablixValueSettingsModel> TablixValuesSettings { get; set; }
    }

    public sealed class TablixGroupingSettings
    {
        public Field FieldValue { get; set; }

        public bool IncludeTotal { get; set; }
    }

    public sealed class TablixValueSettingsModel
    {
        public Field FieldValue { get; set; }

        public FormatType FormatType { get; set; }

        public AggregateType AggregateType { get; set; }
    }

    /// <summary>
    /// Sum is 0 and so the default. These numbers do not match ChartAggregateType, so casting a
    /// value between the two enums changes its meaning: Sum (0) here becomes None there.
    /// </summary>
    public enum AggregateType
    {
        Sum = 0,
        Count = 1,
        Average = 2,
        Min = 3,
        Max = 4
    }
}

/*
 * Tablix value aggregates, with Sum as zero, and where a value is shown: in the default cell or as
 * a grand, row, column or parent total.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers
{
    internal enum AggregateType
    {
        Sum = 0,
        Count = 1,
        Average = 2,
        Min = 3,
        Max = 4
    }

    internal enum DisplayType
    {
        Default = 0,
        GrandTotal = 1,
        RowTotal = 2,
        ParentRowTotal = 3,
        ColumnTotal = 4,
        ParentColumnTotal = 5
    }
}

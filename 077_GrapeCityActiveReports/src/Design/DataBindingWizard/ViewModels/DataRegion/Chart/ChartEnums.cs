/*
 * Chart options for the wizard: aggregate functions with fixed numbers from None (0) to Variance
 * (12), and a value type that is either Range (0) or Default (1).
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
    internal enum AggregateType
    {
        None = 0,
        Average = 1,
        Count = 2,
        CountOfAll = 3,
        CountDistinct = 4,
        List = 5,
        Max = 6,
        Min = 7,
        PopulationStandardDeviation = 8,
        PopulationVariance = 9,
        StandardDeviation = 10,
        Sum = 11,
        Variance = 12
    }

    internal enum ChartValueType
    {
        Range = 0,
        Default = 1
    }
}

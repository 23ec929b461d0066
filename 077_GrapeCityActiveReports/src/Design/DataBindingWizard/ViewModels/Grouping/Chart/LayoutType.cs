/*
 * Chart layout: Cluster, Stack or PercentageStack, numbered 0 to 2.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
    internal enum LayoutType
    {
        Cluster = 0,
        Stack = 1,
        PercentageStack = 2
    }
}

/*
 * Sort order for a group; zero means no sorting.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal enum SortingType
    {
        None = 0,
        Ascending = 1,
        Descending = 2
    }
}

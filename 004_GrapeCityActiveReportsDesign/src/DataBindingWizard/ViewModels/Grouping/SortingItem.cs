/*
 * SortingItem pairs a sort direction with its display label. SortingItems holds the fixed list of
 * three choices, None, Ascending and Descending, each labelled from the wizard resources.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal struct SortingItem
    {
        public string Name { get; }
        public SortingType SortingType { get; }

        public SortingItem(SortingType sortingType, string name = null)
        {
            SortingType = sortingType;
            // Without a label, the enum member's name is used instead, such as "Ascending".
            Name = name ?? sortingType.ToString();
        }
    }

    internal static class SortingItems
    {
        public static readonly SortingItem[] Values = new[]
           {
                new SortingItem(SortingType.None, DataBindingWizardResources.SortingNone),
                new SortingItem(SortingType.Ascending, DataBindingWizardResources.SortingAscending),
                new SortingItem(SortingType.Descending, DataBindingWizardResources.SortingDescending),
           };
     }
}

/*
 * Defines a sort choice that pairs a SortingType with a display name. It also defines the fixed
 * list None, Ascending, Descending, with names taken from the wizard resources.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal struct SortingOption
    {
        public string Name { get; }
        public SortingType SortingType { get; }

        public SortingOption(SortingType sortingType, string name = null)
        {
            SortingType = sortingType;
            // Without a name, the enum member's text is used, e.g. Ascending.
            Name = name ?? sortingType.ToString();
        }
    }

    internal static class SortingOptions
    {
        public static readonly SortingOption[] Values = {
            new SortingOption(SortingType.None, DataBindingWizardResources.SortingNone),
            new SortingOption(SortingType.Ascending, DataBindingWizardResources.SortingAscending),
            new SortingOption(SortingType.Descending, DataBindingWizardResources.SortingDescending)
        };
    }
}

// The name the Win.Internal wizard files (chart series, categories, grouping helpers) read it by, without importing Grouping.
global using SortingType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType;
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
	/// <summary>
	/// None is zero, so an unset sorting is None.
	/// </summary>
	internal enum SortingType
	{
		None,
		Ascending,
		Descending
	}
}

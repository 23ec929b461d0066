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

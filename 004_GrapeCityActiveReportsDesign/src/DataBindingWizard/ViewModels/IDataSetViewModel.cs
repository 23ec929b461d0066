/*
 * Declares a view model that exposes only a data set name.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IDataSetViewModel
	{
		string DataSetName { get; }
	}
}

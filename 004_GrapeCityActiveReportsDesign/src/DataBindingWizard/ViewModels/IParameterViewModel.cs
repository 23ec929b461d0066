namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IParameterViewModel
	{
		string Name { get; }
	}
}

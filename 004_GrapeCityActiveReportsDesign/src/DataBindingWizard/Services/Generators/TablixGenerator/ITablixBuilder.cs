/*
 * Declares a generic parameterless builder that returns an instance of its type argument.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator
{
	internal interface ITablixBuilder<T>
	{
		T Build();
	}
}

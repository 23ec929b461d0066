/*
 * Names Web API fields, RequestBody at zero and Url at one.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum WebApiProperties
	{
		RequestBody,
		Url
	}
}

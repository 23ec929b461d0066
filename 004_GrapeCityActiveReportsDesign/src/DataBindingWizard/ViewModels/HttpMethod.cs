/*
 * Supported request methods, Get at zero and Post at one.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum HttpMethod
	{
		Get,
		Post
	}
}

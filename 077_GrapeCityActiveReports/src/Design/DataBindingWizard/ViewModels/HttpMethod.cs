/*
 * Request method choice, Get or Post. Inside this namespace the name refers to this enum, not to
 * System.Net.Http.HttpMethod.
 */
using System.Net.Http;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum HttpMethod
	{
		Get,
		Post
	}
}

/*
 * Two encoding choices, Default at zero and Quotes at one.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
	internal enum EncodingParameters
	{
		Default,

		Quotes
	}
}

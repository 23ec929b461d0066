/*
 * Declares a patch whose only operation applies a style, with no arguments and no result.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator
{
	internal interface IStylePatch
	{
		void ApplyStyle();
	}
}

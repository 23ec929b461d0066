/*
 * Creates a wizard navigator from an array of context objects.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal interface IWizardProviderEx
{
	IWizardNavigator CreateWizard(object[] context);
}

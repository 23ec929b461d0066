/*
 * Creates a wizard navigator without context arguments.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

public interface IWizardProvider
{
	IWizardNavigator CreateWizard();
}

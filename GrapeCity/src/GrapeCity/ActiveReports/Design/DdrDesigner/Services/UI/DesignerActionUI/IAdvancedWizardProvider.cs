/*
 * Obsolete wizard factory; its attribute directs callers to IWizardProviderEx.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

[System.Obsolete("Use IWizardProviderEx instead")]
public interface IAdvancedWizardProvider
{
	IWizardNavigator CreateAdvancedWizard();
}

/*
 * Creates a wizard navigator from an untyped parameter array.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal interface IWizardProviderEx
    {
        IWizardNavigator CreateWizard(object[] parameters);
    }
}

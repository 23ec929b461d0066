/*
 * Public factory that creates a wizard navigator without parameters.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IWizardProvider
    {
        IWizardNavigator CreateWizard();
    }
}

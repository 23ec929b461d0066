/*
 * Obsolete factory for an advanced wizard navigator; its attribute points to IWizardProviderEx
 * instead.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    [Obsolete("Use IWizardProviderEx instead")]
    internal interface IAdvancedWizardProvider
    {
        IWizardNavigator CreateAdvancedWizard();
    }
}

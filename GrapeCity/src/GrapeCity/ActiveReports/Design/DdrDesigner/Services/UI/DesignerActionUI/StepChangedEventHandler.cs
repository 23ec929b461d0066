/*
 * Handler signature for the StepChanged event of IWizardNavigator.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

public delegate void StepChangedEventHandler(object sender, StepChangedEventArgs args);

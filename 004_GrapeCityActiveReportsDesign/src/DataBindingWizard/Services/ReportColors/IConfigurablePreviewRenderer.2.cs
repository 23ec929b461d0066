/*
 * A preview renderer that takes wizard preview options through Setup.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
    internal interface IConfigurablePreviewRenderer : IPreviewRenderer
    {
        void Setup(WizardPreviewOptions options);
    }
}

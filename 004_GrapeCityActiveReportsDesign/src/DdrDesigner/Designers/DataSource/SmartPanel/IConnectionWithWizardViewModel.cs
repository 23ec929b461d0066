/*
 * Optional capability that runs a connection wizard with a resource locator and controls the
 * visibility of the edit button.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal interface IConnectionWithWizardViewModel
    {
        void RunWizard(ResourceLocator resourceLocator);

        bool EditButtonVisible { get; }
    }
}

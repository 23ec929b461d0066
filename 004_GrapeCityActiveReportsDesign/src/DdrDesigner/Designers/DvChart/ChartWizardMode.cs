/*
 * Chooses whether chart editing runs in the smart panel or in a wizard.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal enum ChartWizardMode
    {
        SmartPanel,
        Wizard
    }
}

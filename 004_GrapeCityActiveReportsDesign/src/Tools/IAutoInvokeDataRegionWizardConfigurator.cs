/*
 * Gets or sets whether the data region wizard opens automatically.
 */
namespace GrapeCity.ActiveReports.Design.Tools
{
    internal interface IAutoInvokeDataRegionWizardConfigurator
    {
        bool AutoInvokeDataRegionWizard { get; set; }
    }
}

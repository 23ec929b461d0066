/*
 * Abstract base for objects that apply wizard page settings to a report. It keeps the settings
 * passed at construction and hands the name-creation service to the base factory.
 * SetupPageSettings, which returns the report, is left to subclasses.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal abstract class PageSettingsBaseConfigurator : BaseElementsFactory
    {
        internal abstract Report SetupPageSettings(Report report);

        protected PageSettingsBaseConfigurator(PageSettings pageSettings, IReportWizardNameCreationService nameCreationService) : base(nameCreationService)
        {
            this.PageSettings = pageSettings;
        }

        protected PageSettings PageSettings { get; private set; }
    }

}

using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ComponentWizards
{
    using Action = System.Action;
    internal static class ReportItemWizardFactory
    {
        public  static ReportItem CreateReportItemUsingWizard(ServiceContainer hostingServiceContainer, Report report, Action clearCredential, WizardType type, ReportItemWizardSettings settings, DesignerReportType reportType)
        {
            switch (type)
            {
                case WizardType.Table:
                case WizardType.Tablix:
                case WizardType.DataRegion:
                case WizardType.Chart:
                    // All four supported types share one path; only the view model chosen later
                    // differs.
                    return CreateReportItem(
                        hostingServiceContainer, report, clearCredential, type, settings,
                        ReportTypeMapper.MapReportWizardType(reportType));
                default:
                    throw new ArgumentException($"{type} Wizard is not supported.");
            }
        }

        private static ReportItem CreateReportItem(ServiceContainer hostingServiceContainer, Report report, Action clearCredential,
            WizardType itemType, ReportItemWizardSettings settings, ReportWizardReportType reportType)
        {
            // The wizard services the new report wizard adds (report colours, the AI cache), which the item wizards read too.
            ReportWizard.AddServices(hostingServiceContainer);
            // settings is dereferenced here before the null checks below, so callers must pass
            // non-null settings.
            var reportWizardService = new ReportWizardService(hostingServiceContainer, Array.Empty<DataProviderInfo>(), settings.IsDndApiCall);
            var wizardManager = RunWizard(hostingServiceContainer, report, itemType, settings, reportType, reportWizardService);

            // AdditionCancelled is set by RunWizard when the dialog does not return OK. In that
            // case nothing is built and credentials are left as they are.
            if (settings != null && settings.AdditionCancelled)
                return null;

            // Credentials are cleared only after the dialog closed with OK, before the report item
            // is built from the wizard's state.
            clearCredential?.Invoke();

            return DataBindingProcessor.BuildReportItem(wizardManager, report, settings, reportWizardService);
        }

        private static IWizardManager RunWizard(
            ServiceContainer hostingServiceContainer, Report report, WizardType wizardType,
            ReportItemWizardSettings settings, ReportWizardReportType reportType, IReportWizardService reportWizardService)
        {
            // The dialog has to be shown through the host's IUIService; without one, no wizard can
            // be shown.
            if (!(hostingServiceContainer.GetService(typeof(IUIService)) is IUIService uiService))
                throw new Exception("hostingServiceContainer");

            var wizardManager = reportWizardService.WizardManager;
            var wizardModel = GetItemWizardViewModel(report, reportWizardService, wizardType, settings);
            // ReportType is set on the model before the view model is registered and the view is
            // created.
            if (wizardModel.Model != null)
                wizardModel.Model.ReportType = reportType;
            wizardManager.AddViewModel(wizardModel);

            var view = new Views.DataBindingWizard(wizardManager, new DataWizardUiFactory(hostingServiceContainer))
            {
                StartPosition = FormStartPosition.CenterParent
            };
            var dialogResult = uiService.ShowDialog(view);
            if (dialogResult != DialogResult.OK && settings != null)
                settings.AdditionCancelled = true;
            // SkippedAndCreated is flagged only when the dialog returned OK and the manager
            // finished in the SkipAndCreate state.
            if (dialogResult == DialogResult.OK && settings != null
                && wizardManager.CurrentFinishState == WizardManager.FinishState.SkipAndCreate)
                settings.SkippedAndCreated = true;

            return wizardManager;
        }

        private static IWizardViewModel GetItemWizardViewModel(
            Report report, IReportWizardService wizardServices, WizardType wizardType, ReportItemWizardSettings settings)
        {
            var wizardViewModelFactory = new WizardViewModelFactory(wizardServices, report);

            switch (wizardType)
            {
                case WizardType.Table:
                    return wizardViewModelFactory.CreateTableWizardViewModel(settings.DataSets);
                case WizardType.Tablix:
                    return wizardViewModelFactory.CreateTablixWizardViewModel(settings.DataSets);
                case WizardType.Chart:
                    return wizardViewModelFactory.CreateChartWizardViewModel(settings.DataSets);
                case WizardType.DataRegion:
                    var parameters = GetParameters(report);
                    return wizardViewModelFactory.CreateDataRegionWizardViewModel(
                        settings.DataSets, parameters ?? new List<ParameterViewModel>(), settings.IsDndApiCall);
                default:
                    throw new ArgumentException($"{wizardType} Wizard is not supported.");
            }
        }

        private static IEnumerable<ParameterViewModel> GetParameters(Report report)
        {
            var parameters = report.ReportParameters;
            // Hidden report parameters are mapped as Programmatic inputs; all others are Interactive.
            return parameters?.Select(x => new ParameterViewModel { Name = x.Name, DataType = x.DataType, InputSource = x.Hidden ? InputSource.Programmatic : InputSource.Interactive });
        }
    }
}

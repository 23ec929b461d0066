/*
 * Builds a report item through the modal data binding wizard. The public entry accepts only four
 * wizard types. It creates a data source connection service, which owns the wizard manager. The
 * wizard is then shown with a view model chosen by wizard type. If the user did not cancel, the
 * report item is built from the same manager and service. Cancellation and the skip-and-create
 * finish are reported back through flags on the settings object.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Action = global::System.Action;
    /// <summary>
    /// This factory returns the <see cref="ReportItem"/> object for the specific Designers.
    /// </summary>
    internal static class ReportItemWizardHelper
    {
        /// <summary>
        /// This method returns a <see cref="ReportItem"/> object matching the required wizard type.
        /// </summary>
        /// <param name="hostingServiceContainer">A class container for all services provided by the host.</param>
        /// <param name="report"> A report item object </param>
        /// <param name="type">A value of the wizard type.</param>
        /// <param name="settings">Additional settings.</param>
        /// <param name="reportType">A value of the report type.</param> 
        /// <returns>
        /// If the user selects the OK button in Data Binding wizard then an object is returned;
        /// Otherwise null is returned.
        /// </returns>
        /// <exception cref="System.ArgumentException">This is thrown if the <paramref name="type"/> is not supported.</exception>
        public static ReportItem CreateReportItemUsingWizard(ServiceContainer hostingServiceContainer, Report report, Action clearCredential, WizardType type, ReportItemCreationArgs2 settings, DesignerReportType reportType)
        {
            // Any other wizard type throws before a service is created or a dialog is shown.
            switch (type)
            {
                case WizardType.Table:
                case WizardType.Tablix:
                case WizardType.Chart:
                case WizardType.DataRegion:
                    return CreateReportItem(hostingServiceContainer, report, clearCredential, type, settings, ReportTypeMapper.MapReportWizardType(reportType));
                default:
                    throw new ArgumentException($"{type} Wizard is not supported.");
            }
        }

        /// <summary>
        /// Order matters. The wizard runs first and records cancellation on settings. A cancelled
        /// run returns null before clearCredential is invoked and before anything is built.
        /// </summary>
        private static ReportItem CreateReportItem(ServiceContainer hostingServiceContainer, Report report, Action clearCredential, WizardType itemType, ReportItemCreationArgs2 settings, ReportWizardReportType reportType)
        {
            //Create ReportWizardService
            DataSourceConnectionService reportWizardService = new DataSourceConnectionService(hostingServiceContainer, Array.Empty<DataProviderInfo>(), settings.IsDndApiCall);
            //Call wizard
            WizardViewModelManager wizardManager = RunWizard(hostingServiceContainer, report, itemType, settings, reportType, reportWizardService);

            if (settings != null && settings.AdditionCancelled)
            {
                return null;
            }
            clearCredential?.Invoke();
            
            // The manager returned by RunWizard is the service's own WizardManager, so the builder
            // reads the state the dialog left in it.
            return WizardReportBinder.BuildReportItem(wizardManager, report, settings, reportWizardService);
        }

        private static WizardViewModelManager RunWizard(ServiceContainer hostingServiceContainer, Report report, WizardType wizardType, ReportItemCreationArgs2 settings, ReportWizardReportType reportType, IDataWizardService reportWizardService)
        {
            IUIService uiService = hostingServiceContainer.GetService(typeof(IUIService)) as IUIService;
            if (uiService == null)
            {
                // A missing IUIService throws a plain Exception whose message is the parameter
                // name.
                throw new Exception(nameof(hostingServiceContainer));
            }

            WizardViewModelManager wizardManager = reportWizardService.WizardManager;

            WizardViewModelBase itemWizardViewModel = GetItemWizardViewModel(report, reportWizardService, wizardType, settings);
            // A view model without a model does not get the report type.
            if (itemWizardViewModel.Model != null)
            {
                itemWizardViewModel.Model.ReportType = reportType;
            }
            wizardManager.AddViewModel(itemWizardViewModel);

            DataBindingWizard.Views.DataBindingWizard dataBindingWizard =
                new DataBindingWizard.Views.DataBindingWizard(wizardManager, new DesignControlFactory(hostingServiceContainer))
                {
                    StartPosition = FormStartPosition.CenterParent
                };

            // The dialog is shown through the host's UI service, centered on its parent.
            DialogResult dialogResult = uiService.ShowDialog(dataBindingWizard);
            // Any result other than OK counts as cancellation.
            if (dialogResult != DialogResult.OK && settings != null)
            {
                settings.AdditionCancelled = true;
            }
            else if (dialogResult == DialogResult.OK && settings != null && wizardManager.CurrentFinishState ==
                WizardManager.FinishState.SkipAndCreate)
            {
                // The skip-and-create flag is set only on OK when the manager finished in the
                // SkipAndCreate state.
                settings.SkippedAndCreated = true;
            }
            return wizardManager;
        }

        private static WizardViewModelBase GetItemWizardViewModel(Report report, IDataWizardService wizardServices,
            WizardType wizardType, ReportItemCreationArgs2 settings)
        {
            WizardViewModelFactory itemWizardViewModelFactory = new WizardViewModelFactory(wizardServices, report);
            switch (wizardType)
            {
                case WizardType.Table:
                    return itemWizardViewModelFactory.CreateTableWizardViewModel(settings.DataSets);
                case WizardType.Tablix:
                    return itemWizardViewModelFactory.CreateTablixWizardViewModel(settings.DataSets);
                case WizardType.Chart:
                    return itemWizardViewModelFactory.CreateChartWizardViewModel(settings.DataSets);
                case WizardType.DataRegion:
                    // Only the generic data region wizard receives report parameters; a null
                    // result becomes an empty list.
                    IEnumerable<ParameterItem> parameters = GetParameters(report);
                    return itemWizardViewModelFactory.CreateDataRegionWizardViewModel(settings.DataSets, 
                        parameters ?? new List<ParameterItem>(), settings.IsDndApiCall);
                default:
                    throw new ArgumentException($"{wizardType} Wizard is not supported.");
            }
        }

        private static IEnumerable<ParameterItem> GetParameters(Report report)
        {
            ReportParameterCollection reportParameters = report.ReportParameters;
            if (reportParameters == null)
            {
                // Null tells the caller that the report has no parameter collection.
                return null;
            }
            // Hidden parameters map to HIDDEN and all others to EXPRESSION. The projection is
            // deferred, so the parameters are read when the sequence is enumerated, not here.
            return reportParameters.Select(x => new ParameterItem()
            {
                Name = x.Name,
                DataType = x.DataType,
                InputSource = x.Hidden ? InputSource.HIDDEN : InputSource.EXPRESSION
            });
        }
    }
}

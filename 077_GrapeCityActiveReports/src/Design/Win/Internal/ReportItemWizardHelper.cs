/*
 * Runs a modal wizard for one data-bound report item (table, tablix, chart or data region) and
 * builds that item from the wizard's result. CreateReportItemUsingWizard checks the wizard type
 * and maps the designer report type. RunWizard then builds a ConnectionValidator with no data
 * providers, takes its WizardManager, adds a single step view model and shows the wizard form
 * through the host's IUIService. The dialog outcome is written back onto the ItemCreationRequest
 * flags. CreateReportItem reads AdditionCancelled to choose between returning null and running
 * beforeBuild followed by ReportItemBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ReportItemWizardHelper
    {
        /// <summary>
        /// Creates Report Wizard and inserts PageReportModel.IReportItem on final state.
        /// <see cref="IReportItem"/>
        /// </summary>
        /// <returns>Returns result PageReportModel.IReportItem or NULL if report was not created.</returns>
        public static ReportItem CreateReportItemUsingWizard(ServiceContainer serviceContainer, Report report, Action beforeBuild, WizardType wizardType, ItemCreationRequest request, DesignerReportType designerReportType)
        {
            // Only these four wizard types are accepted; any other type throws before any UI is
            // shown.
            if (wizardType == WizardType.DataRegion || wizardType == WizardType.Chart || wizardType == WizardType.Tablix || wizardType == WizardType.Table)
            {
                return CreateReportItem(serviceContainer, report, beforeBuild, wizardType, request, ReportTypeMapper.MapReportWizardType(designerReportType));
            }
            else
            {
                throw new ArgumentException($"{wizardType } Wizard is not supported.");
            }
        }

        #region Launching Report Item Wizards

        private static ReportItem CreateReportItem(ServiceContainer serviceContainer, Report report, Action beforeBuild, WizardType wizardType, ItemCreationRequest request, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType reportType)
        {
            // This blocks until the modal dialog closes, and the request flags are set by then.
            var itemWizardManager = RunWizard(serviceContainer, report, wizardType, request, reportType);
            #region Dnd
            // A cancelled dialog returns null before beforeBuild runs, so the caller's pre-build
            // step happens only for confirmed items.
            if (request != null && request.AdditionCancelled) return null;
            #endregion

            beforeBuild?.Invoke();
            // The builder reads the finished state from the returned WizardManager, not from the
            // form.
            var reportItem = ReportItemBuilder.BuildReportItem(itemWizardManager, report, request);


            return reportItem;
        }

        private static WizardManager RunWizard(ServiceContainer serviceContainer, Report report, WizardType wizardType, ItemCreationRequest request, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType reportType)
        {
            // The IUIService from the container shows the dialog with the host as owner; if it is
            // absent, an exception is thrown.
            var uiService = serviceContainer.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
            if (uiService == null) throw new Exception("hostingServiceContainer");
            var viewModelFactory = new ConnectionValidator(serviceContainer, new DataProviderInfo[] { }, request.IsDndApiCall);
            var wizard = viewModelFactory.WizardManager;
            var wizardViewModel = GetItemWizardViewModel(report, viewModelFactory, wizardType, request);
            // The view model may have no Model; the report type is set only when one exists.
            if(wizardViewModel.Model != null)
            {
                wizardViewModel.Model.ReportType = reportType;
            }
            wizard.AddViewModel(wizardViewModel);

            var wizardForm = new ReportWizardForm(wizard, new ControlFactory(serviceContainer));

            wizardForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            var result = uiService.ShowDialog(wizardForm);
            #region Dnd api call property update
            // Any result other than OK, including Cancel or a closed window, marks the request as
            // cancelled.
            if (result != System.Windows.Forms.DialogResult.OK && request != null)
            {
                request.AdditionCancelled = true;
            }
            else if (result == System.Windows.Forms.DialogResult.OK && request != null
                && wizard.CurrentFinishState == WizardModel2.FinishState.SkipAndCreate)
            {
                request.SkippedAndCreated = true;
            }
            #endregion
            return wizard;
        }

        /// <summary>
        /// Picks the factory method that matches the wizard type and passes the request's DataSets.
        /// Only the data region wizard also gets the report's parameters.
        /// </summary>
        private static IStepViewModel GetItemWizardViewModel(Report report, ConnectionValidator validator, WizardType wizardType, ItemCreationRequest request)
        {
            var factory = new WizardViewModelFactory(validator, report);

            switch (wizardType)
            {
                case WizardType.Table:
                    {
                        return factory.CreateTableWizardViewModel(request.DataSets);
                    }
                case WizardType.Tablix:
                    {
                        return factory.CreateTablixWizardViewModel(request.DataSets);
                    }
                case WizardType.Chart:
                    {
                        return factory.CreateChartWizardViewModel(request.DataSets);
                    }

                case WizardType.DataRegion:
                    {
                        var parameters = GetParameters(report);
                        // GetParameters returns null when the report has no parameter collection,
                        // so an empty list is used in its place.
                        return factory.CreateDataRegionWizardViewModel(request.DataSets,
                            parameters ?? new System.Collections.Generic.List<ParameterViewModel2>());
                    }
            }

            throw new ArgumentException($"{wizardType } Wizard is not supported.");
        }

        /// <summary>
        /// Projects each report parameter lazily into a ParameterViewModel2. A hidden parameter
        /// gets InputSource.Blank and a visible one gets Prompt; for example, a hidden integer
        /// parameter becomes a Blank integer entry.
        /// </summary>
        private static IEnumerable<ParameterViewModel2> GetParameters(Report report)
        {
            var parameters = report.ReportParameters;
            return parameters?.Select(parameter => new ParameterViewModel2()
            {
                Name = parameter.Name,
                DataType = parameter.DataType,
                InputSource = parameter.Hidden ? InputSource.Blank : InputSource.Prompt
            });
        }

        #endregion
    }
}

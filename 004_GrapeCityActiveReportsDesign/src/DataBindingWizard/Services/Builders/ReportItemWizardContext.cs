using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders
{
    /// <summary>
    /// Links wizard launches to one designer: checks whether a report's data sets offer usable
    /// fields, then creates, initializes, adds to the body or destroys the report item the wizard
    /// returns.
    /// </summary>
    internal class ReportItemWizardContext
    {
        private Designer _designer;

        public ReportItemWizardContext(Designer designer)
        {
            _designer = designer;
        }

        /// <summary>
        /// Determines whether a report item wizard can be processed based on the report, designer, and data sets.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="designer">The designer.</param>
        /// <param name="dataSets">The collection of data sets.</param>
        /// <returns>True if a report item wizard can be processed; otherwise, false.</returns>
        internal static bool CanProcessWizard(Report report, Designer designer, IEnumerable<IDataSet> dataSets)
        {
            if (designer == null || dataSets == null || report == null)
            {
                return false;
            }

            // Only the non-null arguments get this far; the wizard can run only when at least one
            // data set name survives the field filter.
            return FilterValidDataSetNames(designer, dataSets, report).Any();
        }

        /// <summary>
        /// Determines whether a report item wizard can be processed based on the report, designer host, and data sets.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="designerHost">The designer host.</param>
        /// <param name="dataSets">The collection of data sets.</param>
        /// <returns>True if a report item wizard can be processed; otherwise, false.</returns>
        internal static bool CanProcessWizard(Report report, IDesignerHost designerHost,
            IEnumerable<IDataSet> dataSets)
        {
            if (designerHost == null || dataSets == null || report == null)
            {
                return false;
            }

            // The container is looked up on the host; if the host does not supply one, null goes
            // on to the field map provider.
            var serviceProvider =
                designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
            return FilterValidDataSetNames(serviceProvider, dataSets, report).Any();
        }

        /// <summary>
        /// Filters the valid dataset names based on the services and available dataset fields.
        /// </summary>
        /// <param name="designer">The designer from which the dataset is taken.</param>
        /// <param name="dataSets">The available datasets.</param>
        /// <param name="report">The pagereport.</param>
        /// <returns>Dataset with fields to use.</returns>
        private static IEnumerable<string> FilterValidDataSetNames(Designer designer,
            IEnumerable<IDataSet> dataSets, Report report)
            => FilterValidDataSetNames(
                designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer, dataSets,
                report);

        /// <summary>
        /// Filters the valid dataset names based on the services and available dataset fields.
        /// </summary>
        /// <param name="serviceProvider">The services from which the dataset is taken.</param>
        /// <param name="dataSets">The available datasets.</param>
        /// <param name="report">The pagereport.</param>
        /// <returns>Dataset with fields to use.</returns>
        private static IEnumerable<string> FilterValidDataSetNames(IServiceContainer serviceProvider,
            IEnumerable<IDataSet> dataSets, Report report)
        {
            // Quick exit: when no data set declares any field, the field map lookup is skipped and
            // nothing is returned.
            if (dataSets.Count(x => x.Fields.Any()) <= 0)
            {
                return Enumerable.Empty<string>();
            }

            // A data set qualifies only when its resolved schema fields are non-null and
            // non-empty, so declared fields alone are not enough.
            return DataSetFieldsMapProvider.GetDataSetFieldsMap(dataSets, serviceProvider, report)
                .Where(x =>
                {
                    var schemaFields = x.Value;
                    return schemaFields != null && schemaFields.Length > 0;
                }).Select(x => x.Key.DataSetName);
        }

        /// <summary>
        /// Gets valid datasets for the wizard.
        /// </summary>
        /// <param name="report">The report from which valid datasets are to be queries.</param>
        /// <param name="designer">The reportDesigner from which the dataset is taken.</param>
        /// <param name="selectedDataSetName">The currently selected dataSet.</param>
        /// <returns>Valid Datasets.</returns>
        internal static IEnumerable<IDataSet> GetValidDataSets(Report report, Designer designer,
            string selectedDataSetName = null)
        {
            if (report == null)
            {
                return Enumerable.Empty<IDataSet>();
            }

            // Nested data sets and data sets without fields are left out before any name matching.
            var validDataSets = report.DataSets.Where(x => !x.IsNested() && x.Fields.Any());
            if (validDataSets == null || validDataSets.Any() == false)
            {
                return Enumerable.Empty<IDataSet>();
            }

            // A selected name narrows the result to that single data set; an unknown name yields
            // an empty set rather than falling back to all of them.
            if (!string.IsNullOrWhiteSpace(selectedDataSetName))
            {
                // The name match uses string.Equals, so it is case-sensitive.
                var selectedDataSet = validDataSets.FirstOrDefault(x => x.Name.Equals(selectedDataSetName));
                validDataSets = selectedDataSet != null
                    ? new List<IDataSet>()
                        { selectedDataSet }
                    : Enumerable.Empty<IDataSet>();
            }

            IEnumerable<string> validDataSetNames = FilterValidDataSetNames(designer, validDataSets, report);

            // Lazy query: the filtered names are computed once, but Contains walks them again for
            // each data set enumerated.
            validDataSets = validDataSets.Where(x => validDataSetNames.Contains(x.Name));

            return validDataSets;
        }

        /// <summary>
        /// Adds the report item to the report body.
        /// </summary>
        /// <param name="settings">The report item wizard settings.</param>
        private void AddReportItemToReport(ReportItemWizardSettings settings)
        {
            // Assumes the designer's report is a PageReport; any other report type throws here.
            var report = (_designer.Report as PageReport).Report;
            ReportHelpers.AddReportItemToReportBody(report, settings.Item);
        }

        /// <summary>
        /// Sizes the new item to the size its designer prefers, then lets the designer apply its
        /// own defaults. A null designer leaves the component untouched.
        /// </summary>
        internal static void InitializeComponentDefaults(ReportItemDesigner reportItemDesigner,
            ReportItem component)
        {
            if (reportItemDesigner == null)
            {
                return;
            }

            var preferableSize = reportItemDesigner.GetPreferableComponentSize();
            component.Width = preferableSize.Width;
            component.Height = preferableSize.Height;

            reportItemDesigner.InitializeComponentDefaults();
        }

        /// <summary>
        /// Reinitializes the component designer.
        /// </summary>
        /// <param name="itemDesigner">The item designer.</param>
        /// <param name="component">The component.</param>
        /// <param name="cancelled">Whether it was cancelled.</param>
        /// <returns>A value indicating whether the component designer was reinitialized.</returns>
        internal static bool ReinitializeComponentDesigner(ReportItemDesigner itemDesigner,
            ReportItem component, bool cancelled)
        {
            // A missing designer or component counts as not reinitialized, so callers then destroy
            // the item.
            if (itemDesigner == null || component == null)
            {
                return false;
            }

            return global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ReinitializeComponentDesigner(itemDesigner, component, cancelled);
        }

        /// <summary>
        /// Processes the component designer.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="designerHost">The designer host.</param>
        /// <returns>A tuple containing the report component and report item designer.</returns>
        internal static (ReportItem reportComponent, ReportItemDesigner reportItemDesigner) ProcessComponentDesigner(
            OpenReportItemWizardArgs args, IDesignerHost designerHost)
        {
            // Returns (null, null) when the arguments are missing or no component can be had;
            // otherwise the designer in the tuple may still be null when the host has none for the
            // item.
            if (args == null || designerHost == null)
            {
                return (null, null);
            }

            var reportComponent = GetReportComponent(args, designerHost);
            if (reportComponent == null)
            {
                return (null, null);
            }

            var reportItemDesigner = designerHost.GetDesigner(reportComponent) as ReportItemDesigner;
            ProcessComponentDesigner(args, reportItemDesigner, reportComponent, designerHost);
            return (reportComponent, reportItemDesigner);
        }

        /// <summary>
        /// Processes the component designer.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="reportItemDesigner">The report item designer.</param>
        /// <param name="reportItem">The report item.</param>
        /// <param name="designerHost">The designer host.</param>
        private static void ProcessComponentDesigner(OpenReportItemWizardArgs args,
            ReportItemDesigner reportItemDesigner, PageReportModel.ReportItem reportItem,
            IDesignerHost designerHost)
        {
            if (args == null || designerHost == null || reportItem == null)
            {
                return;
            }

            // Skipped wizard: the item was just created here, so it gets default size and settings
            // instead of reinitialization.
            if (args.SkippedAndCreated)
            {
                InitializeComponentDefaults(reportItemDesigner, reportItem);
                return;
            }

            // When reinitialization fails or is refused, the item is removed from the host so no
            // half-set-up component stays on the surface.
            if (ReinitializeComponentDesigner(reportItemDesigner, reportItem, args.Cancelled) == false)
            {
                designerHost.DestroyComponent(reportItem);
            }
        }

        internal static ReportItem GetReportComponent(OpenReportItemWizardArgs args,
            IDesignerHost designerHost)
        {
            if (args == null || designerHost == null)
            {
                return null;
            }

            // Skipped wizard means the item is created now from the chosen type; otherwise the
            // wizard has already supplied the component.
            return args.SkippedAndCreated
                ? global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.CreateReportItem(designerHost, args.ReportItemType)
                : args.Component;
        }

        /// <summary>
        /// Updates the report item designer.
        /// </summary>
        /// <param name="settings">The report item wizard settings.</param>
        private void UpdateReportItemDesigner(ReportItemWizardSettings settings)
        {
            var reportItem = settings.Item;
            var reportItemDesigner = _designer.DesignerHost.GetDesigner(reportItem) as ReportItemDesigner;

            // Skipped items are given defaults and always added to the body; wizard items are
            // added only when their designer accepts reinitialization.
            if (settings.SkippedAndCreated)
            {
                InitializeComponentDefaults(reportItemDesigner, reportItem);

                AddReportItemToReport(settings);
                return;
            }

            if (ReinitializeComponentDesigner(reportItemDesigner, reportItem, settings.AdditionCancelled))
            {
                AddReportItemToReport(settings);
                return;
            }

            // Item neither added nor kept, so it is destroyed.
            if (reportItem != null)
            {
                _designer.DesignerHost.DestroyComponent(reportItem);
            }
        }

        /// <summary>
        /// Processes the default initialization when a component is added by the end users from the designer surface.
        /// </summary>
        /// <param name="reportItemWizardSettings">The report item wizard settings.</param>
        /// <param name="wizardType">Type of the wizard being processed.</param>
        private void ProcessDefaultInitialization(ReportItemWizardSettings reportItemWizardSettings,
            WizardType wizardType)
        {
            // The wizard creates items through this callback, which also records the new item on
            // the settings so it can be handled afterwards.
            reportItemWizardSettings.CreateItemFunc = type =>
            {
                reportItemWizardSettings.Item = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.CreateReportItem(_designer.DesignerHost, type);
                return reportItemWizardSettings.Item;
            };
            _designer.CreateReportItemUsingWizard(wizardType, reportItemWizardSettings);

            // When the wizard was skipped, the item is created here from the control type the user
            // chose.
            if (reportItemWizardSettings.SkippedAndCreated)
                reportItemWizardSettings.CreateItem(reportItemWizardSettings.ControlType);

            if (reportItemWizardSettings.Item != null)
                UpdateReportItemDesigner(reportItemWizardSettings);
        }

        /// <summary>
        /// Processes the wizard action.
        /// </summary>
        /// <param name="reportItemWizardSettings">The report item wizard settings.</param>
        /// <param name="wizardType">Type of the wizard being processed.</param>
        /// <param name="isDefaultInit">
        /// Whether the wizard was launched by the designer surface.
        /// </param>
        /// <param name="dataSet">The dataSets.</param>
        internal void ProcessWizardAction(ReportItemWizardSettings reportItemWizardSettings, WizardType wizardType,
            bool isDefaultInit, IEnumerable<IDataSet> dataSet = null)
        {
            var report = _designer.Report as PageReport;
            // Caller-supplied data sets skip validation by name; either way CanProcessWizard below
            // still checks them again.
            var dataSetsAll = dataSet ?? GetValidDataSets(report?.Report, _designer, reportItemWizardSettings.SelectedDataSetName);
            if (report == null || CanProcessWizard(report!.Report, _designer, dataSetsAll) == false)
            {
                return;
            }

            reportItemWizardSettings.DataSets = dataSetsAll;
            // Launched without a surface drop: the wizard alone handles the item, with no add to
            // the body or cleanup here.
            if (isDefaultInit == false)
            {
                _designer.CreateReportItemUsingWizard(wizardType, reportItemWizardSettings);
                return;
            }

            ProcessDefaultInitialization(reportItemWizardSettings, wizardType);
        }
    }
}

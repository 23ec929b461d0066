/*
 * Decides which report data sets a wizard may bind to and finishes the report item a wizard
 * returns. The static filters keep non-nested data sets that have fields, optionally narrow them
 * to one name, and then keep those whose names DataSetFieldMapper maps to at least one schema
 * field. CanProcessWizard is true when any such name remains. Other static methods size and
 * initialize a skipped wizard's new item, reinitialize a completed item's designer, and destroy
 * the item when that fails. The instance side, built around one Designer, runs
 * ProcessWizardAction: it resolves and checks the data sets, lets the designer's wizard run, and
 * on the default path adds the resulting item to the report body.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>Represents a class that contains utility methods for the <see cref="Designer" />.</summary>
    /// <param name="designer">A <see cref="Designer" /> object representing the ActiveReports Designer.</param>
    internal class ReportItemWizardHelper2
    {
        /// <summary>
        /// Its host creates and destroys items, and its page report receives added items; only the
        /// instance methods read it.
        /// </summary>
        private Designer _designer;

        /// <summary>Initializes a new instance of the <see cref="ReportItemWizardHelper2" /> class.</summary>
        /// <param name="designer">A <see cref="Designer" /> object representing the ActiveReports Designer.</param>
        public ReportItemWizardHelper2(Designer designer)
        {
            _designer = designer;
        }

        /// <summary>
        /// Returns false if any argument is null, and otherwise true when at least one data set
        /// survives FilterValidDataSetNames.
        /// </summary>
        internal static bool CanProcessWizard(Report report, Designer designer, IEnumerable<IDataSet> dataSets)
        {
            if (designer == null || dataSets == null || report == null)
            {
                return false;
            }

            IEnumerable<string> validDataSetNames = FilterValidDataSetNames(designer, dataSets, report);
            return validDataSetNames.Any();
        }

        /// <summary>
        /// Same check as the Designer overload, but takes the IServiceContainer from the host; a
        /// host without one passes a null container to the mapper.
        /// </summary>
        internal static bool CanProcessWizard(Report report, IDesignerHost designerHost, IEnumerable<IDataSet> dataSets)
        {
            if (designerHost == null || dataSets == null || report == null)
            {
                return false;
            }

            var serviceProvider = designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
            IEnumerable<string> validDataSetNames = FilterValidDataSetNames(serviceProvider, dataSets, report);
            return validDataSetNames.Any();
        }

        /// <summary>
        /// Fetches the service container from the designer's host and uses the container-based
        /// filter.
        /// </summary>
        private static IEnumerable<string> FilterValidDataSetNames(Designer designer, IEnumerable<IDataSet> dataSets, Report report)
        {
            var serviceProvider = designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;

            return FilterValidDataSetNames(serviceProvider, dataSets, report);
        }

        private static IEnumerable<string> FilterValidDataSetNames(IServiceContainer serviceProvider, IEnumerable<IDataSet> dataSets, Report report)
        {
            // Returns no names when no data set has any field, which skips building the field map.
            if (dataSets.Count(x => x.Fields.Any()) <= 0)
            {
                return Enumerable.Empty<string>();
            }

            // The map is built once here, while the Where and Select are deferred until
            // enumeration. Entries with a null or empty field array are dropped. For example, set
            // A with two mapped fields and set B with none yield only "A".
            IEnumerable<string> validNames = DataSetFieldMapper.GetDataSetFieldsMap(dataSets, serviceProvider, report)
                .Where(x =>
            {
                ISchemaField[]? fields = x.Value;
                return fields is not null && fields.Length > 0;
            })
                .Select(x => x.Key.DataSetName);
            return validNames;
        }

        /// <summary>Returns the valid report dataset.</summary>
        /// <param name="report">A <see cref="Report" /> object representing the active page report.</param>
        /// <param name="designer">A <see cref="Designer" /> object representing the ActiveReports Designer.</param>
        /// <param name="selectedDataSetName">String representing selected dataset name.</param>
        /// <returns>The <see cref="IEnumerable{T}" /> object representing the valid data sets.</returns>
        internal static IEnumerable<IDataSet> GetValidDataSets(Report report, Designer designer, string? selectedDataSetName = null)
        {
            // A null report gives an empty sequence; ProcessWizardAction relies on this when the
            // designer has no page report.
            if (report == null)
            {
                return Enumerable.Empty<IDataSet>();
            }

            // Nested data sets and those without fields are removed before any name filtering.
            IEnumerable<IDataSet>? dataSets = report.DataSets
                .Where(x => !x.IsNested() && x.Fields.Any());
            if (dataSets is null || !dataSets.Any())
            {
                return Enumerable.Empty<IDataSet>();
            }

            // The name comparison uses string.Equals and is ordinal. For example, a selected
            // "Orders" that exists yields a one-element list, while a name that is not found
            // yields an empty sequence, not all sets.
            if (!string.IsNullOrWhiteSpace(selectedDataSetName))
            {
                IDataSet? selectedDataSet = dataSets.FirstOrDefault(x => x.Name.Equals(selectedDataSetName));
                dataSets = selectedDataSet != null ?
                    new List<IDataSet>() { selectedDataSet } :
                    Enumerable.Empty<IDataSet>();
            }


            // Validity is checked on the already narrowed list, and sets are then kept by name
            // membership in the valid names.
            IEnumerable<string> validDataSetNames = FilterValidDataSetNames(designer, dataSets, report);
            dataSets = dataSets.Where(x => validDataSetNames.Contains(x.Name));

            return dataSets;
        }

        /// <summary>
        /// Adds the item to the body of the designer's report, treated as a page report.
        /// </summary>
        private void AddReportItemToReport(ReportItemCreationArgs2 settings)
        {
            ReportLayoutHelper.AddReportItemToReportBody((_designer.Report as PageReport).Report, settings.Item);
        }

        /// <summary>
        /// Does nothing without a designer. Otherwise it applies the designer's preferred width and
        /// height before running the designer's own default initialization.
        /// </summary>
        internal static void InitializeComponentDefaults(ReportItemDesigner reportItemDesigner, ReportItem component)
        {
            if (reportItemDesigner == null)
            {
                return;
            }

            DesignSize size = reportItemDesigner.GetPreferableComponentSize();
            component.Width = size.Width;
            component.Height = size.Height;
            reportItemDesigner.InitializeComponentDefaults();
        }

        /// <summary>
        /// Reports false when the designer or component is missing; callers treat false as failure
        /// and destroy the item.
        /// </summary>
        internal static bool ReinitializeComponentDesigner(ReportItemDesigner itemDesigner, ReportItem component, bool cancelled)
        {
            if (itemDesigner == null || component == null)
            {
                return false;
            }

            return DesignerUtilities.ReinitializeComponentDesigner(itemDesigner, component, cancelled);
        }

        /// <summary>
        /// Returns (null, null) on null inputs or when no item results. Otherwise the item comes
        /// from GetReportComponent and is finished by the private overload before the pair is
        /// returned.
        /// </summary>
        internal static (ReportItem? reportComponent, ReportItemDesigner? componentDesigner) ProcessComponentDesigner(ReportItemCreationArgs args, IDesignerHost designerHost)
        {
            if (args == null || designerHost == null)
            {
                return (null, null);
            }

            ReportItem? reportItem = GetReportComponent(args, designerHost);
            if (reportItem == null)
            {
                return (null, null);
            }

            ReportItemDesigner? reportItemDesigner = designerHost.GetDesigner(reportItem) as ReportItemDesigner;
            ProcessComponentDesigner(args, reportItemDesigner, reportItem, designerHost);
            return (reportItem, reportItemDesigner);
        }

        /// <summary>
        /// A skipped wizard gets default size and initialization. Otherwise the designer is
        /// reinitialized, and the item is destroyed in the host when that fails.
        /// </summary>
        private static void ProcessComponentDesigner(ReportItemCreationArgs args, ReportItemDesigner? reportItemDesigner, ReportItem? reportItem, IDesignerHost designerHost)
        {
            if (args == null || designerHost == null || reportItem == null)
            {
                return;
            }

            if (args.SkippedAndCreated)
            {
                InitializeComponentDefaults(reportItemDesigner, reportItem);
            }
            else
            {
                if (!ReinitializeComponentDesigner(reportItemDesigner, reportItem, args.Cancelled))
                {
                    designerHost.DestroyComponent(reportItem);
                }
            }
        }

        /// <summary>
        /// When skipped, a new item of args.ReportItemType is created in the host. Otherwise the
        /// wizard's component is returned as it is, which may be null.
        /// </summary>
        internal static ReportItem? GetReportComponent(ReportItemCreationArgs args, IDesignerHost designerHost)
        {
            if (args == null || designerHost == null)
            {
                return null;
            }

            return args.SkippedAndCreated
                ? DesignerUtilities.CreateReportItem(designerHost, args.ReportItemType)
                : args.Component;
        }

        /// <summary>
        /// Like the static path, but kept items are also added to the report body, and the cancel
        /// flag comes from AdditionCancelled.
        /// </summary>
        private void UpdateReportItemDesigner(ReportItemCreationArgs2 settings)
        {
            ReportItem item = settings.Item;
            ReportItemDesigner? reportItemDesigner = _designer.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (settings.SkippedAndCreated)
            {
                InitializeComponentDefaults(reportItemDesigner, item);
                AddReportItemToReport(settings);
            }
            else
            {
                if (ReinitializeComponentDesigner(reportItemDesigner, item, settings.AdditionCancelled))
                {
                    AddReportItemToReport(settings);
                }
                else if (item != null)
                {
                    _designer.DesignerHost.DestroyComponent(item);
                }
            }
        }

        private void ProcessDefaultInitialization(ReportItemCreationArgs2 reportItemWizardSettings, WizardType wizardType)
        {
            // The callback stores every item it creates in settings.Item, so the steps after the
            // wizard can find it.
            reportItemWizardSettings.CreateItemFunc = (type) =>
            {
                reportItemWizardSettings.Item = DesignerUtilities.CreateReportItem(_designer.DesignerHost, type);
                return reportItemWizardSettings.Item;
            };
            _designer.CreateReportItemUsingWizard(wizardType, reportItemWizardSettings);

            // After a skipped wizard, an item of ControlType is requested from the settings, so a
            // default item is still placed.
            if (reportItemWizardSettings.SkippedAndCreated)
            {
                reportItemWizardSettings.CreateItem(reportItemWizardSettings.ControlType);
            }

            // Designer setup and insertion into the body happen only when some item was created.
            if (reportItemWizardSettings.Item != null)
            {
                UpdateReportItemDesigner(reportItemWizardSettings);
            }
        }

        /// <summary>
        /// A supplied dataSet bypasses the lookup. Otherwise GetValidDataSets runs with the
        /// selected name, which returns empty when the report is null.
        /// </summary>
        internal void ProcessWizardAction(ReportItemCreationArgs2 reportItemWizardSettings, WizardType wizardType,
            bool isDefaultInit, IEnumerable<IDataSet>? dataSet = null)
        {
            var report = _designer.Report as PageReport;

            IEnumerable<IDataSet> dataSets = dataSet ?? GetValidDataSets(report?.Report!, _designer,
                reportItemWizardSettings.SelectedDataSetName);

            // Stops without doing anything when there is no page report or no usable data set.
            if (report is null || !CanProcessWizard(report.Report, _designer, dataSets))
            {
                return;
            }

            // The checked sets are handed to the wizard. Without default initialization, the
            // designer's wizard handles creation itself.
            reportItemWizardSettings.DataSets = dataSets;
            if (!isDefaultInit)
            {
                _designer.CreateReportItemUsingWizard(wizardType, reportItemWizardSettings);
            }
            else
            {
                ProcessDefaultInitialization(reportItemWizardSettings, wizardType);
            }
        }
    }
}

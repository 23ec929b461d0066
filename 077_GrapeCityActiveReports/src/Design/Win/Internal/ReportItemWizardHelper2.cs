/*
 * Connects the report item wizards to the designer. It decides whether a wizard can run, picks the
 * data sets to offer, and then finishes the created item. The static helpers check that the report
 * has non-nested data sets whose fields DataSetFieldMapper can map. ProcessWizardAction uses them
 * and then either just runs the wizard or also creates the item itself. In both item paths, an
 * item that was skipped and created gets default size and settings. Any other item is
 * reinitialized: it is kept when that succeeds and destroyed when it fails.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal {
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

/// <summary>
/// The handling of the interaction of Core Library wizards with the UI.
/// </summary>
internal class ReportItemWizardHelper2
{
    private Designer _actionsHandler;

    public ReportItemWizardHelper2(Designer actionsHandler)
    {
        _actionsHandler = actionsHandler;
    }

    /// <summary>
    /// True only when, among the given data sets, at least one name survives the field-map filter.
    /// Null arguments give false.
    /// </summary>
    internal static bool CanProcessWizard(Report report, Designer designer, IEnumerable<IDataSet> dataSets)
    {
        if (designer == null || dataSets == null || report == null)
        {
            return false;
        }

        var filteredDataSets = FilterValidDataSetNames(designer, dataSets, report);
        return filteredDataSets.Any();
    }

    /// <summary>
    /// Same check for callers that have only an IDesignerHost. The service container is taken from
    /// its services.
    /// </summary>
    internal static bool CanProcessWizard(Report report, IDesignerHost designerHost, IEnumerable<IDataSet> dataSets)
    {
        if (designerHost == null || dataSets == null || report == null)
        {
            return false;
        }

        var filteredDataSets = FilterValidDataSetNames(
            designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer,
            dataSets, report);
        return filteredDataSets.Any();
    }

    private static IEnumerable<string> FilterValidDataSetNames(
        Designer designer,
        IEnumerable<IDataSet> selectedDataSets,
        Report report)
    {
        return FilterValidDataSetNames(designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer,
            selectedDataSets, report);
    }

    private static IEnumerable<string> FilterValidDataSetNames(
        IServiceContainer serviceContainer,
        IEnumerable<IDataSet> selectedDataSets,
        Report report)
    {
        // If no data set has any fields, returns an empty result without building the field map.
        if (selectedDataSets.Count(dataset => dataset.Fields.Any()) <= 0)
        {
            return Enumerable.Empty<string>();
        }

        // The map is keyed by data set; entries with null or empty field lists are dropped.
        var validFieldsBaseSets = DataSetFieldMapper.GetDataSetFieldsMap(selectedDataSets, serviceContainer, report)
            .Where(e => e.Value != null && e.Value.Count() > 0)
            .Select(e => e.Key.DataSetName);

        return validFieldsBaseSets;
    }

    /// <summary>
    /// Candidate data sets are the report's non-nested data sets that have fields. A selected name
    /// narrows them to an exact, case-sensitive match, or to none when no name matches. Only those
    /// that pass FilterValidDataSetNames are kept, and the result is built lazily.
    /// </summary>
    internal static IEnumerable<IDataSet> GetValidDataSets(Report report, Designer designer, string selectedDataSetName = null)
    {
        if (report == null)
        {
            return Enumerable.Empty<IDataSet>();
        }

        var datasets = report.DataSets.Where(
            d => !d.IsNested() && d.Fields.Any());
        if (datasets == null || !datasets.Any())
        {
            return Enumerable.Empty<IDataSet>();
        }

        if (!string.IsNullOrWhiteSpace(selectedDataSetName))
        {
            var selectedDataSet = datasets.FirstOrDefault(d => d.Name.Equals(selectedDataSetName));
            var selectedDatasets = selectedDataSet == null
                ? Enumerable.Empty<IDataSet>()
                : new List<IDataSet> { selectedDataSet };

            datasets = selectedDatasets;
        }

        var validDataSetNames = FilterValidDataSetNames(designer, datasets, report);
        datasets = datasets.Where(i => validDataSetNames.Contains(i.Name));
        return datasets;
    }

    private void AddReportItemToReport(ItemCreationRequest settings)
    {
        // Adds the created item to the body of the page report definition.
        ReportLayoutHelper.AddReportItemToReportBody((_actionsHandler.Report as PageReport).Report, settings.Item);
    }

    /// <summary>
    /// A null designer leaves the component unchanged.
    /// </summary>
    internal static void InitializeComponentDefaults(ReportItemDesigner designer, ReportItem component)
    {
        if (designer == null)
        {
            return;
        }

        // Size must be prior to add component on the surface otherwise it could be incorrectly modified
        DesignSize size = designer.GetPreferableComponentSize();
        component.Width = size.Width;
        component.Height = size.Height;
        designer.InitializeComponentDefaults();
    }

    internal static bool ReinitializeComponentDesigner(ReportItemDesigner designer, ReportItem component, bool cancelled)
    {
        if (designer == null || component == null)
        {
            return false;
        }

        // False tells the callers to destroy the component.
        return DesignerUtilities.ReinitializeComponentDesigner(designer, component, cancelled);
    }

    /// <summary>
    /// Gets the component, creating a new one if the request says it was skipped and created. It
    /// then runs the designer step and returns the component with its designer. The designer is
    /// null when the host's designer is not a ReportItemDesigner.
    /// </summary>
    internal static (ReportItem Component, ReportItemDesigner Designer) ProcessComponentDesigner(
        DropItemRequest settings, IDesignerHost designerHost)
    {
        if (settings == null || designerHost == null)
        {
            return (null, null);
        }

        var component = GetReportComponent(settings, designerHost);
        if (component == null)
        {
            return (null, null);
        }

        var designer = designerHost.GetDesigner(component) as ReportItemDesigner;
        ProcessComponentDesigner(settings, designer, component, designerHost);
        return (component, designer);
    }

    private static void ProcessComponentDesigner(
        DropItemRequest settings, ReportItemDesigner designer, ReportItem component, IDesignerHost designerHost)
    {
        if (settings == null || designerHost == null || component == null)
        {
            return;
        }

        // An item that was skipped and created only gets defaults. Otherwise a failed
        // reinitialization destroys the component.
        if (settings.SkippedAndCreated)
        {
            InitializeComponentDefaults(designer, component);
        }
        else
        {
            if (!ReinitializeComponentDesigner(designer, component, settings.Cancelled))
            {
                designerHost.DestroyComponent(component);
            }
        }
    }

    internal static ReportItem GetReportComponent(DropItemRequest settings, IDesignerHost designerHost)
    {
        if (settings == null || designerHost == null)
        {
            return null;
        }

        // A skipped-and-created request makes a new item of ReportItemType. Otherwise the
        // request's own component is used.
        if (settings.SkippedAndCreated)
        {
            return DesignerUtilities.CreateReportItem(designerHost, settings.ReportItemType);
        }
        else
        {
            return settings.Component;
        }
    }

    private void UpdateReportItemDesigner(ItemCreationRequest settings)
    {
        var item = settings.Item;
        var designer = _actionsHandler.DesignerHost.GetDesigner(item) as ReportItemDesigner;
        // A skipped-and-created item always goes into the report body. Otherwise it is added only
        // if reinitialization succeeds, and destroyed if not.
        if (settings.SkippedAndCreated)
        {
            InitializeComponentDefaults(designer, item);
            AddReportItemToReport(settings);
        }
        else
        {
            if (ReinitializeComponentDesigner(designer, item, settings.AdditionCancelled))
            {
                AddReportItemToReport(settings);
            }
            else
            {
                if (item != null)
                {
                    _actionsHandler.DesignerHost.DestroyComponent(item);
                }
            }
        }
    }

    private void ProcessDefaultInitialization(ItemCreationRequest settings, WizardType type)
    {
        // The factory stores each item it creates in settings.Item, so the steps after the wizard
        // can find it.
        settings.CreateItemFunc = itemType =>
        {
            settings.Item = DesignerUtilities.CreateReportItem(_actionsHandler.DesignerHost, itemType);
            return settings.Item;
        };
        _actionsHandler.CreateReportItemUsingWizard(type, settings);
        // A skipped-and-created request gets its item of ControlType created here, after the
        // wizard returns.
        if (settings.SkippedAndCreated)
        {
            settings.CreateItem(settings.ControlType);
        }

        // Nothing more happens when the wizard produced no item.
        if (settings.Item != null)
        {
            UpdateReportItemDesigner(settings);
        }
    }

    internal void ProcessWizardAction(
        ItemCreationRequest settings,
        WizardType type,
        bool createReportItemDirectly,
        IEnumerable<IDataSet> dataSets = null)
    {
        var report = _actionsHandler.Report as PageReport;
        // Data sets passed in take precedence over the report's own valid data sets. With no page
        // report the list is empty, and the check below returns.
        var dataSetsCollection = dataSets ?? GetValidDataSets(report?.Report, _actionsHandler, settings.SelectedDataSetName);

        if (report == null || !CanProcessWizard(report.Report, _actionsHandler, dataSetsCollection))
        {
            return;
        }

        settings.DataSets = dataSetsCollection;
        // Without direct creation the wizard handles the item itself. With it, the default
        // initialization path creates the item and adds it to the report.
        if (!createReportItemDirectly)
        {
            _actionsHandler.CreateReportItemUsingWizard(type, settings);
        }
        else
        {
            ProcessDefaultInitialization(settings, type);
        }
    }
}
}

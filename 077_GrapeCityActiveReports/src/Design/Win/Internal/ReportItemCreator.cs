/*
 * Runs the data-binding wizard for an item being dropped on the designer. It reads the placement
 * context, collects usable data sets for data regions or data set drops, and looks up a wizard
 * action. It executes that action through the designer service with a DropItemRequest, then reads
 * the created, cancelled and skipped flags back from the request. For a skipped data set drop, it
 * creates a report item of the type the wizard picked and applies its defaults.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using ComponentModel = System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Rdl.Model;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportItemCreator
    {
        /// <summary>
        /// Supplies the placement context each time the wizard runs.
        /// </summary>
        private readonly IItemInfoContextProvider _contextProvider;

        internal ReportItemCreator(IItemInfoContextProvider contextProvider)
        {
            _contextProvider = contextProvider;
        }

        /// <summary>
        /// Only DataRegion-derived types and DataSet itself get data sets; other types, or a
        /// designer without a PageReport, get an empty sequence.
        /// </summary>
        private IEnumerable<IDataSet> GetDataSets(ControlPlacementInfo itemContext, IARDesignerService designerService, Designer designer, string selectedDataSetName = "")
        {
            if(!(typeof(DataRegion).IsAssignableFrom(itemContext.ObjectType) || itemContext.ObjectType == typeof(DataSet)))
                return Enumerable.Empty<IDataSet>();

            PageReport report = GetPageReport(designer);
            return report == null ? Enumerable.Empty<IDataSet>() : ReportItemWizardHelper2.GetValidDataSets(report.Report, designer, selectedDataSetName);
        }

        /// <summary>
        /// Only a DataSet drop carries a preselected name; every other case yields an empty string.
        /// </summary>
        private string GetSelectedDataSetName(ControlPlacementInfo itemContext)
        {
            var selected = string.Empty;

            if (itemContext.ObjectType == typeof(DataSet))
                if (!string.IsNullOrWhiteSpace(itemContext.Name))
                    selected = itemContext.Name;

            return selected;
        }

        private PageReport GetPageReport(Designer designer)
        {
            if (designer is not null && designer.Report is PageReport report)
                return report;

            return null;
        }

        /// <summary>
        /// Returns true only when the first node wraps a DataSet that is not nested. A null
        /// navigator, no nodes, or a different object gives false.
        /// </summary>
        internal static bool IsValidDataObjectNavigator(DataObjectNavigator objectNavigator)
        {
            if (objectNavigator is null)
                return false;

            if (objectNavigator.Nodes.Count > 0)
                if (objectNavigator.Nodes[0]?.GetObject() is DataSet dataSet)
                    if (dataSet is not null)
                        return !dataSet.IsNested();


            return false;
        }

        /// <summary>
        /// If there is no PageReport or no wizard action, nothing runs and the result is (null,
        /// false, null, false).
        /// </summary>
        internal ReportItemWizardResult GetReportItemUsingWizard(
            ComponentModel.Design.IDesignerHost designerHost, IARDesignerService designerService)
        {
            var itemContext = _contextProvider.GetItemInfoContext();
            ReportItem component = null;
            bool created = false;
            Type createdType = null;
            bool cancelled = false;
            bool skipped = false;
            Designer designer = designerService as Designer;
            string selectedDataSetName = GetSelectedDataSetName(itemContext);
            IEnumerable<IDataSet> datasets = GetDataSets(itemContext, designerService,
                designer, selectedDataSetName);

            var report = GetPageReport(designer);

            if (report != null &&
                TryGetItemWizardAction(itemContext.ObjectType, designerService, itemContext.BehaviorService, datasets, report.Report, out DesignerAction? action))
            {
                var data = new DropItemRequest(
                    itemContext.DesignPoint, itemContext.DesignSize, itemContext.Name, true,
                    selectedDataSetName, datasets);

                designerService?.ExecuteAction(action.Value, data);

                // Exactly one outcome is recorded: created means the request was neither skipped
                // nor cancelled.
                created = (!data.SkippedAndCreated) && !data.Cancelled;
                cancelled = data.Cancelled;
                skipped = data.SkippedAndCreated;

                if (created)
                {
                    component = data.Component;
                    // A created request with no component just releases the selected toolbox item.
                    if (component == null)
                    {
                        itemContext.BehaviorService.SelectedToolboxItemUsed();
                    }
                    else
                    {
                        var reportItemDesigner = designerHost.GetDesigner(component) as DdrDesigner.Designers.ReportItemDesigner;
                        var success = ReportItemWizardHelper2.ReinitializeComponentDesigner(
                            reportItemDesigner,
                            data.Component, data.Cancelled);
                        // If the designer cannot be reinitialized, the new component is destroyed
                        // and the toolbox item is released.
                        if (!success)
                        {
                            designerHost.DestroyComponent(component);
                            itemContext.BehaviorService.SelectedToolboxItemUsed();
                        }
                    }
                }
                else
                {
                    // Only a DataSet drop records the type the wizard picked, and it also rewrites
                    // the context's ObjectType to that type.
                    if (itemContext.ObjectType == typeof(DataSet))
                    {
                        createdType = data.ReportItemType;
                        itemContext.ObjectType = data.ReportItemType;
                    }
                }
            }

            // createdType is set only in the DataSet branch, so only skipped DataSet drops reach
            // this path. In that branch, designer was non-null.
            if (skipped && createdType != null)
            {
                component = DesignerUtilities.CreateReportItem(designerHost, createdType);
                var reportItemDesigner = designer.DesignerHost.GetDesigner(component) as DdrDesigner.Designers.ReportItemDesigner;
                ReportItemWizardHelper2.InitializeComponentDefaults(reportItemDesigner, component);
            }

            // FromWizard carries the created flag.
            return new ReportItemWizardResult(component, created, createdType, cancelled);
        }

        /// <summary>
        /// Requires a Designer, some toolbox or type selection, and CanProcessWizard before asking
        /// WizardManager. Any failed check returns false with a null action.
        /// </summary>
        private bool TryGetItemWizardAction(
            Type itemType, IARDesignerService designerService,
            DdrDesigner.Behavior.BehaviorService behaviorService, 
            IEnumerable<IDataSet> dataSets, PageReportModel.Report report, out DesignerAction? action)
        {
            action = null;
            var designer = designerService as Designer;
            if (designer is not null)
                if (behaviorService?.CurrentToolboxItem != null || (designer.Toolbox is Design.Services.ISelectableToolbox sToolbox && sToolbox.HasSelectedToolboxItem()) ||
                    !string.IsNullOrWhiteSpace(itemType.Name))
                    if (ReportItemWizardHelper2.CanProcessWizard(report, designer, dataSets))
                        return DataBindingWizard.ViewModels.WizardManager.TryGetWizardAction(itemType, out action,
                            designer.AutoInvokeDataRegionWizardConfigurator);

            return false;
        }

        internal record ReportItemWizardResult(ReportItem Component, bool FromWizard, Type UpdatedType, bool Cancelled);
    }
}

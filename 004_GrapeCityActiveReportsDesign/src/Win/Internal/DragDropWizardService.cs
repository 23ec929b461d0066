/*
 * Runs the data-binding wizard when an item is dropped in the designer and reports what the drop
 * produced. GetReportItemUsingWizard reads the drop context from the provider and collects
 * candidate data sets, but only for data regions or a dropped DataSet, and for a named DataSet
 * only that set. It then asks TryGetItemWizardAction for an action; this needs a Designer, a
 * toolbox selection or type name, and at least one data set with mapped fields. The action runs
 * through the designer service with ReportItemCreationArgs, and the flags it writes back decide
 * whether the wizard's component is kept or destroyed. When a DataSet was dropped, those flags can
 * also mean a default item of the chosen type is created instead.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DragDropContext = GrapeCity.ActiveReports.Design.Win.Internal.ControlPlacementInfo;
    using IItemInfoProvider = GrapeCity.ActiveReports.Design.Win.Internal.IItemInfoContextProvider;
    /// <summary>
    /// Represents a class providing methods to invoke wizards.
    /// </summary>
    internal class DragDropWizardService
    {
        /// <summary>
        /// Supplies the drop context; it is read again on each GetReportItemUsingWizard call rather
        /// than stored.
        /// </summary>
        private readonly IItemInfoProvider _contextProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragDropWizardService" /> class.
        /// </summary>
        /// <param name="contextProvider">A <see cref="IItemInfoProvider" /> object representing the drag drop context service.</param>
        internal DragDropWizardService(IItemInfoProvider contextProvider)
        {
            _contextProvider = contextProvider;
        }

        /// <summary>
        /// Returns an empty sequence unless the dropped type is a DataRegion subtype or DataSet, or
        /// when the designer holds no page report. Otherwise GetValidDataSets narrows the sets to
        /// dataSetName when that name is not blank.
        /// </summary>
        private IEnumerable<IDataSet> GetDataSets(DragDropContext dragDropContext, IARDesignerService eudService, Designer designer,
            string dataSetName = "")
        {
            if (!(typeof(DataRegion).IsAssignableFrom(dragDropContext.ObjectType) ||
                  dragDropContext.ObjectType == typeof(DataSet)))
            {
                return Enumerable.Empty<IDataSet>();
            }

            var report = GetPageReport(designer);
            if (report is null)
            {
                return Enumerable.Empty<IDataSet>();
            }

            return ReportItemWizardHelper2.GetValidDataSets(report.Report, designer, dataSetName);
        }

        /// <summary>
        /// Only a dropped DataSet with a non-blank name yields a name. Every other drop returns an
        /// empty string, which GetValidDataSets treats as no filter.
        /// </summary>
        private string GetSelectedDataSetName(DragDropContext dragDropContext)
        {
            var selectedDataSetName = string.Empty;
            if (dragDropContext.ObjectType == typeof(DataSet))
            {
                if (!string.IsNullOrWhiteSpace(dragDropContext.Name))
                {
                    selectedDataSetName = dragDropContext.Name;
                }
            }
            return selectedDataSetName;
        }

        /// <summary>
        /// Gives null for a null designer or when the designer's report is not a PageReport; both
        /// callers treat null as "no wizard".
        /// </summary>
        private PageReport? GetPageReport(Designer? designer)
        {
            if (designer != null && designer.Report is PageReport report)
            {
                return report;
            }
            return null;
        }

        /// <summary>
        /// Accepts a navigator only when its first node's object is a DataSet that is not nested. A
        /// null navigator, an empty node list or a non-DataSet object gives false.
        /// </summary>
        internal static bool IsValidDataObjectNavigator(DataObjectNavigator dataObjectNavigator)
        {
            if (dataObjectNavigator == null)
            {
                return false;
            }

            if (dataObjectNavigator.Nodes.Count > 0)
            {
                var dataSet = dataObjectNavigator.Nodes[0]?.GetObject() as DataSet;
                if (dataSet != null && dataSet != null)
                {
                    return !dataSet.IsNested();
                }
            }
            return false;
        }

        /// <summary>
        /// FromWizard is true only when the wizard finished without being skipped or cancelled.
        /// UpdatedType is the item type chosen after a DataSet drop, and Component may be null.
        /// </summary>
        internal record ReportItemWizardResult(ReportItem? Component, bool FromWizard, Type? UpdatedType, bool Cancelled);

        internal ReportItemWizardResult GetReportItemUsingWizard(IDesignerHost host, IARDesignerService eudService)
        {
            DragDropContext dragDropContext = _contextProvider.GetItemInfoContext();
            ReportItem? reportItem = null;
            bool itemFromWizard = false;
            Type? updatedReportItemType = null;
            bool cancelled = false;
            bool skippedAndCreated = false;
            var designer = eudService as Designer;
            var selectedDataSetName = GetSelectedDataSetName(dragDropContext);
            // The sets are gathered before the page check; without a page report the next
            // condition fails and they go unused.
            IEnumerable<IDataSet>? dataSets = GetDataSets(dragDropContext, eudService, designer, selectedDataSetName);
            var page = GetPageReport(designer);
            // The wizard is tried only when the designer holds a page report and an action exists
            // for the dropped type. ObjectType is asserted non-null here.
            if (page != null && TryGetItemWizardAction(dragDropContext.ObjectType!, eudService,
                    dragDropContext.BehaviorService, dataSets, page.Report, out DesignerAction? action))
            {
                // The args carry the drop point, size, name, selected data set and candidate sets;
                // the executed action writes its outcome back into them.
                var eventArgs =
                    new ReportItemCreationArgs(dragDropContext.DesignPoint, dragDropContext.DesignSize,
                        dragDropContext.Name, true, selectedDataSetName, dataSets);
                eudService.ExecuteAction(action!.Value, eventArgs);
                // For example, a completed wizard gives itemFromWizard true. A skipped one gives
                // false with skippedAndCreated true, and a cancelled one gives false with
                // cancelled true.
                itemFromWizard = !eventArgs.SkippedAndCreated && !eventArgs.Cancelled;
                cancelled = eventArgs.Cancelled;
                skippedAndCreated = eventArgs.SkippedAndCreated;
                if (itemFromWizard)
                {
                    reportItem = eventArgs.Component;
                    if (reportItem == null)
                    {
                        // A completed wizard that returned no component still calls
                        // SelectedToolboxItemUsed on the behavior service.
                        dragDropContext.BehaviorService.SelectedToolboxItemUsed();
                    }
                    else
                    {
                        // If the component has no ReportItemDesigner or its reinitialization
                        // fails, the item is destroyed in the host and the toolbox item is marked
                        // used.
                        if (!ReportItemWizardHelper2.ReinitializeComponentDesigner(host.GetDesigner(reportItem) as ReportItemDesigner,
                                eventArgs.Component, eventArgs.Cancelled))
                        {
                            host.DestroyComponent(reportItem);
                            dragDropContext.BehaviorService.SelectedToolboxItemUsed();
                        }
                    }
                }
                else
                {
                    // Only a DataSet drop records the wizard's chosen item type. It also
                    // overwrites the context's ObjectType, so later reads of that context see the
                    // item type instead of DataSet.
                    if (dragDropContext.ObjectType == typeof(DataSet))
                    {
                        updatedReportItemType = eventArgs.ReportItemType;
                        dragDropContext.ObjectType = eventArgs.ReportItemType;
                    }
                }
            }

            // A skipped wizard after a DataSet drop creates the chosen item here and sizes it from
            // its designer. The designer! assertion holds because skippedAndCreated can only be
            // set when a page report, and therefore a designer, was found. Skipped drops of other
            // types leave reportItem null.
            if (skippedAndCreated && updatedReportItemType != null)
            {
                reportItem = DesignerUtilities.CreateReportItem(host, updatedReportItemType);
                ReportItemWizardHelper2.InitializeComponentDefaults(designer!.DesignerHost.GetDesigner(reportItem) as ReportItemDesigner, reportItem);
            }
            return new(reportItem, itemFromWizard, updatedReportItemType, cancelled);
        }

        /// <summary>
        /// Returns false when the service is not a Designer. It passes the first gate if the
        /// behavior service has a current toolbox item, if a selectable toolbox reports a
        /// selection, or if the type name is not blank. It then needs CanProcessWizard before
        /// WizardManager looks up the action for the type.
        /// </summary>
        private bool TryGetItemWizardAction(Type reportItemType, IARDesignerService eudService,
            BehaviorService behaviorService, IEnumerable<IDataSet>? dataSets, Report report, out DesignerAction? action)
        {
            action = null;
            var designer = eudService as Designer;
            if (designer is not null)
            {
                if (behaviorService?.CurrentToolboxItem != null ||
    (designer.Toolbox as ISelectableToolbox)?.HasSelectedToolboxItem() == true ||
    !string.IsNullOrWhiteSpace(reportItemType.Name))
                {
                    if (ReportItemWizardHelper2.CanProcessWizard(report, designer, dataSets))
                    {
                        return DataBindingWizard.ViewModels.WizardManager.TryGetWizardAction(reportItemType, out action,
                            designer.AutoInvokeDataRegionWizardConfigurator);
                    }
                }
            }

            return false;
        }
    }
}

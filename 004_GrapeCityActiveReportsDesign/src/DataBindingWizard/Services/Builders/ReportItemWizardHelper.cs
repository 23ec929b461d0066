/*
 * Decides whether dropping or drawing an item on the page-report design surface should open a
 * data-binding wizard, and turns the wizard's outcome into a report item. GetReportItemUsingWizard
 * reads the placement context from the injected provider, works out a data set name (only for a
 * dragged data set), and collects the valid data sets through ReportItemWizardContext. It then
 * asks TryGetItemWizardAction for an action and runs it. The flags the action writes into
 * OpenReportItemWizardArgs (SkippedAndCreated, Cancelled, Component, ReportItemType) decide the
 * result: the wizard's component is kept or destroyed, or a plain item of the chosen type is
 * created instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders
{
    using ItemInfoContext = GrapeCity.ActiveReports.Design.Win.Internal.ControlPlacementInfo;
    internal class ReportItemWizardHelper
    {
        private readonly IItemInfoContextProvider _contextProvider;

        internal ReportItemWizardHelper(IItemInfoContextProvider contextProvider)
            => _contextProvider = contextProvider;

        /// <summary>
        /// Only data regions (including subclasses) and dragged data sets can use a wizard, so
        /// every other type gets an empty set. The delegate keeps top-level data sets that have
        /// fields and, for a non-blank name, narrows them to that single set.
        /// </summary>
        private IEnumerable<IDataSet> GetDataSets(ItemInfoContext dragDropContext, IARDesignerService eudService,
            Designer designer, string dataSetName = "")
        {
            if ((typeof(DataRegion).IsAssignableFrom(dragDropContext.ObjectType) == false) &&
                (dragDropContext.ObjectType != typeof(DataSet)))
            {
                return Enumerable.Empty<IDataSet>();
            }

            var report = GetPageReport(designer);
            if (report == null)
            {
                return Enumerable.Empty<IDataSet>();
            }

            return ReportItemWizardContext.GetValidDataSets(report!.Report, designer, dataSetName);
        }

        /// <summary>
        /// A name is taken only when a data set itself was dragged. Otherwise the result is empty,
        /// and GetValidDataSets treats an empty name as "no narrowing".
        /// </summary>
        private string GetSelectedDataSetName(ItemInfoContext dragDropContext)
        {
            var selectedDataSetName = string.Empty;

            if ((dragDropContext.ObjectType == typeof(DataSet))
                && (string.IsNullOrWhiteSpace(dragDropContext.Name) == false))
            {
                selectedDataSetName = dragDropContext.Name;
            }

            return selectedDataSetName;
        }

        /// <summary>
        /// Returns null both for a null designer and for one whose report is not a PageReport, so
        /// callers can test a single value.
        /// </summary>
        private PageReport GetPageReport(Designer designer)
        {
            if (designer != null)
            {
                var report = designer.Report as PageReport;
                if (report != null)
                {
                    return report;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first node is inspected. The result is true only when that node's object is a
        /// DataSet that is not nested, and false for an empty navigator.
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
        /// The data sets are gathered before the action is looked up, because
        /// TryGetItemWizardAction needs them to check that at least one usable set exists.
        /// </summary>
        internal ReportItemWizardResult GetReportItemUsingWizard(IDesignerHost host, IARDesignerService eudService)
        {
            var dragDropContext = _contextProvider.GetItemInfoContext();

            ReportItem reportComponent = null;
            var isFromWizard = false;
            Type updatedType = null;
            var isCancelled = false;
            var skippedAndCreated = false;

            var designer = eudService as Designer;
            var designerSelectedDataSetName = GetSelectedDataSetName(dragDropContext);
            var designerDataSets = GetDataSets(dragDropContext, eudService, designer, designerSelectedDataSetName);
            var report = GetPageReport(designer);
            if (report != null &&
                TryGetItemWizardAction(dragDropContext.ObjectType, eudService, dragDropContext.BehaviorService,
                    designerDataSets, report.Report, out DesignerAction? wizardAction))
            {
                var args = new OpenReportItemWizardArgs(dragDropContext.DesignPoint, dragDropContext.DesignSize,
                    dragDropContext.Name, true, designerSelectedDataSetName, designerDataSets);
                eudService.ExecuteAction(wizardAction.Value, args);

                // True only when the wizard ran to completion, that is, it was neither skipped nor
                // cancelled.
                isFromWizard = !args.SkippedAndCreated && !args.Cancelled;
                isCancelled = args.Cancelled;
                skippedAndCreated = args.SkippedAndCreated;
                if (isFromWizard)
                {
                    reportComponent = args.Component;
                    if (reportComponent == null)
                    {
                        // The wizard finished without producing a component, so the selected
                        // toolbox item is marked used and nothing is placed.
                        dragDropContext.BehaviorService.SelectedToolboxItemUsed();
                    }
                    else
                    {
                        var reportItemDesigner =
                            host.GetDesigner(reportComponent) as Design.DdrDesigner.Designers.ReportItemDesigner;
                        // A false result, which also covers a null designer, means the component
                        // cannot be kept. It is destroyed and the result carries no component.
                        if (ReportItemWizardContext.ReinitializeComponentDesigner(reportItemDesigner, args.Component,
                                args.Cancelled) == false)
                        {
                            host.DestroyComponent(reportComponent);
                            reportComponent = null;
                            dragDropContext.BehaviorService.SelectedToolboxItemUsed();
                        }
                    }
                }
                else if (dragDropContext.ObjectType == typeof(DataSet))
                {
                    updatedType = args.ReportItemType;
                    dragDropContext.ObjectType = args.ReportItemType;
                }
            }

            // updatedType is set only in the data-set branch above, so an item is created here
            // only for a skipped data-set drop. designer is non-null at this point because a
            // non-null report needed a non-null designer.
            if (skippedAndCreated && (updatedType != null))
            {
                reportComponent = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.CreateReportItem(host, updatedType);
                var reportItemDesigner =
                    designer!.DesignerHost.GetDesigner(reportComponent) as
                        Design.DdrDesigner.Designers.ReportItemDesigner;
                ReportItemWizardContext.InitializeComponentDefaults(reportItemDesigner, reportComponent);
            }

            return new ReportItemWizardResult(reportComponent, isFromWizard, updatedType, isCancelled);
        }

        /// <summary>
        /// All of the following must hold: the service is a Designer, a toolbox item is selected or
        /// the type has a name, and CanProcessWizard finds a data set with schema fields. Only then
        /// does WizardManager pick the action, honouring the designer's auto-invoke setting.
        /// </summary>
        private bool TryGetItemWizardAction(Type reportItemType, IARDesignerService eudService,
            BehaviorService behaviorService, IEnumerable<IDataSet> dataSets,
            Report report, out DesignerAction? action)
        {
            action = null;
            if (eudService is Designer designer &&
                ((behaviorService?.CurrentToolboxItem != null) ||
                 ((designer.Toolbox as ISelectableToolbox)?.HasSelectedToolboxItem() == true) ||
                 !string.IsNullOrWhiteSpace(reportItemType.Name)) &&
                 ReportItemWizardContext.CanProcessWizard(report, designer, dataSets))
            {
                return WizardManager.TryGetWizardAction(reportItemType, out action, designer.AutoInvokeDataRegionWizardConfigurator);
            }

            return false;
        }

        /// <summary>
        /// UpdatedType is non-null only for a data-set drop that the wizard skipped or cancelled.
        /// </summary>
        internal record ReportItemWizardResult(ReportItem? Component, bool FromWizard, Type? UpdatedType,
            bool Cancelled);
    }
}

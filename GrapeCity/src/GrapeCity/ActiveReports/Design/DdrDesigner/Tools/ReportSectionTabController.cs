/*
 * Connects the base tab behaviour to report sections, with one tab per section captioned by the
 * section's name. Adding and moving sections are delegated to the report designer, and captions
 * are refreshed after a move or an undo. Rearranging and the new-section tab both depend on
 * IsInMasterReport, which is read from the master content service on every check.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Provides the methods for controlling the report sections, 
    /// through the tab control.
    /// </summary>
    internal class ReportSectionTabController : BaseTabController
    {
        #region Constructor

        public ReportSectionTabController(CustomTabControl customTabControl, BehaviorService behaviorService, UndoService undoService, ReportDefinitionDesigner reportDefinitionDesigner,
            Designer designerControl)
            : base(customTabControl, behaviorService, undoService, reportDefinitionDesigner, designerControl)
        {
        }

        #endregion Constructor

        protected override bool RearrangePagesAllowed => IsInMasterReport();

        protected override bool NewPageTabAccessible => IsInMasterReport();

        /// <summary>
        /// Returns the negation of ReportDesignHelpers.IsInMasterReport. The service passed in is
        /// null when the host has no container or the container lacks the service.
        /// </summary>
        private bool IsInMasterReport()
        {
            var containerObj = _reportDefinitionDesigner.DesignerHost.GetService(typeof(IServiceContainer));
            var container = containerObj as IServiceContainer;
            var masterContentService = container?.GetService(typeof(IMasterContentService)) as IMasterContentService;
            return !ReportDesignHelpers.IsInMasterReport(masterContentService);
        }

        #region Overriden members

        /// <summary>
        /// Only captions need refreshing here; the tab set is not reconciled against the sections.
        /// </summary>
        protected override void Undone(object sender, EventArgs e)
        {
            UpdateTabNames();
        }

        protected override void AddNewTabPage()
        {
            _reportDefinitionDesigner.ReportDesigner.AddReportSection();
        }

        protected override void DragDrop(int dragIndex, int dropIndex)
        {
            _reportDefinitionDesigner.ReportDesigner.DoDragDropReportSection(dragIndex, dropIndex);
            // The section order has changed, so captions are reread from the sections by index.
            UpdateTabNames();
        }

        protected override void ShowContextMenu(Point point)
        {
            // Replaces the selection with the current section, so the menu and selection refer to
            // the same component.
            _reportDefinitionDesigner.ReportDesigner.SelectionService.SetSelectedComponents(new object[] { _reportDefinitionDesigner.CurrentReportSection }, SelectionTypes.Replace);
            _behaviorService.CoreUIService.ShowContextMenu(_reportDefinitionDesigner.CurrentReportSection, UIContexts.ReportSectionUIContext, point);
        }
        protected override void UpdateTabNames()
        {
            if (_customTabControl.TabPages.Count == 0 || IsDragEnabled) return;
            for (var pageIndex = 0; pageIndex < _customTabControl.TabPages.Count; pageIndex++)
            {
                var tab = _customTabControl.TabPages[pageIndex];
                if (tab != null)
                {
                    // Tabs past the number of sections keep their existing text; the new-page tab
                    // is relabelled below.
                    if (_reportDefinitionDesigner.PageReport.Report.ReportSections.Count > pageIndex)
                    {
                        tab.Text = _reportDefinitionDesigner.PageReport.Report.ReportSections[pageIndex].Name;
                    }
                }
            }
            if (_newPageTabIsVisible)
            {
                _customTabControl.TabPages[_customTabControl.TabPages.Count - 1].Text = CommonResources.NewPage;
            }
        }

        #endregion Overriden members
    }
}

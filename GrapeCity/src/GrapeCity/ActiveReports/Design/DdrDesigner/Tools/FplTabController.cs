/*
 * Connects the base tab behaviour to a fixed page layout, where each tab stands for a page of the
 * report's fixed page definition. Adding, selecting and moving pages run as designer commands on
 * the fixed page through ExecuteCommand. That method looks a command up by its ID and silently
 * skips it when it is missing or disabled. Adding and rearranging follow the designer's
 * PageReportDesignerActions flags, and after an undo the tab count is brought back in line with
 * the page count.
 */
using GrapeCity.ActiveReports.Design.Controls;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
    /// <summary>
    /// Provides the methods for controlling the FPL pages 
    /// through the tab control.
    /// </summary>
    internal class FplTabController : BaseTabController
    {
        #region Constructor

        public FplTabController(CustomTabControl customTabControl, BehaviorService behaviorService, UndoService undoService, ReportDefinitionDesigner reportDefinitionDesigner,
            Designer designerControl)
            : base(customTabControl, behaviorService, undoService, reportDefinitionDesigner, designerControl)
        {
        }

        #endregion Constructor

        /// <summary>
        /// Re-read from the designer each time, so flag changes apply on the next gesture.
        /// </summary>
        protected override bool RearrangePagesAllowed => _designerControl.PageReportDesignerActions.HasFlag(PageReportDesignerActions.RearrangePage);

        protected override bool NewPageTabAccessible => _designerControl.PageReportDesignerActions.HasFlag(PageReportDesignerActions.AddPage);

        #region Overriden members

        protected override void Undone(object sender, EventArgs e)
        {
            var fixedPage = ReportDesignHelpers.GetFixedPageDefinition(_reportDefinitionDesigner.PageReport.Report);
            if (fixedPage == null) return;
            var selectedIndex = _customTabControl.SelectedIndex;
            // Compares the page count with the tab count minus the new-page tab, adding or
            // removing one tab per undo. E.g. with two pages left after undoing an add, four tabs
            // including the new-page tab give 3 > 2. The first tab is removed, and a selected
            // index of 2 is clamped to 1.
            if (fixedPage.Pages.Count < _customTabControl.Controls.Count - 1 - Math.Min(NewPageTabIndex, 0))
            {
                _customTabControl.Controls.RemoveAt(0);
                selectedIndex = selectedIndex >= fixedPage.Pages.Count ? fixedPage.Pages.Count - 1 : selectedIndex;
            }
            else if (fixedPage.Pages.Count > _customTabControl.Controls.Count - 1 - Math.Min(NewPageTabIndex, 0))
            {
                AddNewTab();
            }
            UpdateTabNames();
            // Passes false for ensureVisible when reselecting after an undo.
            SelectedIndexChanged(selectedIndex, false);
        }

        protected override void AddNewTabPage()
        {
            // The tab itself is not created here; only the command runs, so nothing happens when
            // it is unavailable or disabled.
            ExecuteCommand(367, new[] { true });
        }

        protected override void SelectedIndexChanged(int index, bool ensureVisible = true)
        {
            ExecuteCommand(370, new object[] { index, ensureVisible });
        }

        protected override void ShowContextMenu(Point point)
        {
            var fixedPage = ReportDesignHelpers.GetFixedPageDefinition(_reportDefinitionDesigner.PageReport.Report);
            _behaviorService.CoreUIService.ShowContextMenu(fixedPage, UIContexts.FixedPageUIContext, point);
        }

        protected override void DragDrop(int dragIndex, int dropIndex)
        {
            ExecuteCommand(372, new[] { dragIndex, dropIndex });
        }

        #endregion
        /// <summary>
        /// Builds a CommandID from the fixed GUID and the given ID. It fetches
        /// DesignerActionService through the host's IServiceContainer and resolves the command item
        /// for the fixed page. The command runs only if that item exists and is enabled; its output
        /// is discarded.
        /// </summary>
        private void ExecuteCommand(int cmdID, ICollection args)
        {
            var reportCommands = new CommandID(new Guid("15A1F97F-378D-43FA-BF6C-171F3B473B29"), cmdID);
            var containerObj = _reportDefinitionDesigner.DesignerHost.GetService(typeof(IServiceContainer));
            if (!(containerObj is IServiceContainer container)) return;
            var designerActionService = container.GetService(typeof(DesignerActionService)) as DesignerActionService;
            var fixedPage = ReportDesignHelpers.GetFixedPageDefinition(_reportDefinitionDesigner.PageReport.Report);
            var commands = ReportDesignerCommandHandler.GetCommandItemForComponent(designerActionService, fixedPage, reportCommands);
            if (commands == null) return;
            if (!commands.Enabled) return;
            commands.Execute(reportCommands, args, out _);
        }

    }
}

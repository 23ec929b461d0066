/*
 * Keeps a few designer settings and pushes each change into the active designer: the allowed
 * page-report actions, the viewer scrolling mode and the data-source icon on the detail section.
 * The scrolling mode is always stored, but it reaches a viewer only if one is already initialized.
 * The icon setting returns early when nothing changes or when no detail section title is present.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Linq;

namespace GrapeCity.ActiveReports.Design
{
    partial class Designer
    {
        private void SetPageReportDesignerActions(PageReportDesignerActions pageReportDesignerActions)
        {
            // Listeners are notified only when the allowed actions really change.
            if (_pageReportDesignerAllowedActions != pageReportDesignerActions)
            {
                _pageReportDesignerAllowedActions = pageReportDesignerActions;
                OnPageReportDesignerAllowedActionsChanged(this);
            }
        }

        private void SetScrollingMode(GrapeCity.Viewer.Common.Model.ScrollingMode scrollingMode)
        {
            // The mode is stored before the designers are checked, so it is kept even when no
            // viewer has been created yet.
            _scrollingMode = scrollingMode;
            var designer = _host.GetDesigner(_host.RootComponent);

            var arReportDesigner = designer as ReportDesigner;
            if (arReportDesigner != null && arReportDesigner.IsReportViewerInitialized)
            {
                arReportDesigner.ReportViewer.ScrollingMode = scrollingMode;
            }
            var ddrReportDesigner = designer as ReportDefinitionDesigner;
            if (ddrReportDesigner != null && ddrReportDesigner.IsReportViewerInitialized)
            {
                ddrReportDesigner.ReportViewer.ScrollingMode = scrollingMode;
            }
        }

        private void SetDataSourceIconVisibility(bool visible)
        {
            // If the setting is unchanged, the method returns before touching the design surface.
            if (_designerSettings.ShowDataSourceIcon == visible)
                return;
            _designerSettings.ShowDataSourceIcon = visible;
            var designerView = GetReportDesignerView();
            if (designerView == null)
                return;
            var surface = designerView.DesignSurfaceView;
            // The icon is drawn on the first section title whose section is the detail section.
            var detailSection = surface.Items.OfType<SectionTitleSurface>()
                .FirstOrDefault(item => item.Section is SectionReportModel.Detail);
            if (detailSection == null)
                return;
            detailSection.DisplayDataSourceIcon = visible;
            // The layout is invalidated so the icon change is redrawn, and the property grid is
            // refreshed to show the new setting.
            surface.InvalidateLayout();
            PropertyGrid?.Refresh();
        }
    }
}

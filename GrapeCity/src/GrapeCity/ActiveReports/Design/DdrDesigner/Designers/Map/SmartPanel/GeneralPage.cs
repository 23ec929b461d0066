/*
 * Builds the General page of the map viewport smart panel, where each editor edits one named
 * property of either the viewport designer or its Limits object. The coordinate-system and
 * projection editors are stacked first. The four limits and the center and zoom pairs follow as a
 * two-column grid, then resolution and the grid-lines-below flag. The projection editor's enabled
 * state is tied to the projection property's read-only flag, and that flag is re-read after each
 * coordinate-system change.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class ViewportPages
    {
        /// <summary>
        /// The page id passed to the base is fixed; controls are built when the base calls
        /// InitializeControls with the designer.
        /// </summary>
        public class GeneralPage : ItemBasePage<ViewportDesigner>
        {
            public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection container, ViewportDesigner designer)
            {
                // Each editor is bound by property name, so renaming a designer property only
                // needs the Name lookup, not a change here.
                TypedValueEditor coordinateSystemEditor = CreateEditor(Resources.MapSmartPanel.ViewportCoordinateSystemLabel, designer, designer.CoordinateSystem.Name);
                TypedValueEditor projectionEditor = CreateEditor(Resources.MapSmartPanel.ViewportProjectionLabel, designer, designer.ProjectionProperty.Name);

                // A local function so the same check can run once at build time and again from the
                // event handler below.
                void UpdateProjectionEnabled()
                {
                    projectionEditor.Enabled = !designer.ProjectionProperty.IsReadOnly;
                }

                // The projection property's read-only state can change when the coordinate system
                // changes, so it is re-read here instead of being fixed at build time.
                coordinateSystemEditor.ValueChanged += (_, _) => UpdateProjectionEnabled();
                // Without this first call, the editor would keep its default enabled state until
                // the coordinate system was first edited.
                UpdateProjectionEnabled();

                // The four limit editors target designer.Limits, not the viewport designer itself,
                // so their property names come from that object.
                TypedValueEditor xMinEditor = CreateEditor(Resources.MapSmartPanel.ViewportXMinLabel, designer.Limits, designer.Limits.XMinProperty.Name);
                TypedValueEditor xMaxEditor = CreateEditor(Resources.MapSmartPanel.ViewportXMaxLabel, designer.Limits, designer.Limits.XMaxProperty.Name);
                TypedValueEditor yMinEditor = CreateEditor(Resources.MapSmartPanel.ViewportYMinLabel, designer.Limits, designer.Limits.YMinProperty.Name);
                TypedValueEditor yMaxEditor = CreateEditor(Resources.MapSmartPanel.ViewportYMaxLabel, designer.Limits, designer.Limits.YMaxProperty.Name);
                TypedValueEditor centerXEditor = CreateEditor(Resources.MapSmartPanel.ViewportCenterXLabel, designer, designer.CenterXProperty.Name);
                TypedValueEditor centerYEditor = CreateEditor(Resources.MapSmartPanel.ViewportCenterYLabel, designer, designer.CenterYProperty.Name);
                TypedValueEditor minZoomEditor = CreateEditor(Resources.MapSmartPanel.ViewportMinZoomLabel, designer, designer.MinZoomProperty.Name);
                TypedValueEditor maxZoomEditor = CreateEditor(Resources.MapSmartPanel.ViewportMaxZoomLabel, designer, designer.MaxZoomProperty.Name);
                TypedValueEditor resolutionEditor = CreateEditor(Resources.MapSmartPanel.ViewportResolutionLabel, designer, designer.ResolutionProperty.Name);
                TypedValueEditor showGridLinesBelowEditor = CreateEditor(Resources.MapSmartPanel.ViewportShowGridLinesBelowLabel, designer, designer.ShowGridLinesBelowProperty.Name);
                var stack = Stack(
                    coordinateSystemEditor,
                    projectionEditor,
                    Grid(new[,]
                    {
                        { xMinEditor, xMaxEditor },
                        { yMinEditor, yMaxEditor },
                        { centerXEditor, centerYEditor },
                        { minZoomEditor, maxZoomEditor }
                    }, false),
                    resolutionEditor,
                    showGridLinesBelowEditor
                );
                // Scrolling lets the tall stack stay reachable when the smart panel is shorter
                // than its content.
                AutoScroll = true;
                Controls.Add(stack);
            }
        }
    }
}

/*
 * Double-clicking a control on a section opens it in edit mode. Double-clicking empty space runs
 * the section's default action. The hit test is stored on mouse down and then read by the
 * double-click handler, so OnMouseDown must run first.
 */
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal partial class DefaultActionBehavior : SectionBehaviorBase
    {
        public DefaultActionBehavior(SectionSurface surface)
            : base(surface)
        { }

        public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
        {
            var surface = (SectionSurface)SurfaceItem;
            _hitTest = surface.GetHitTest(new System.Drawing.Point(e.X, e.Y));
        }

        public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
        {
            // Setting Handled stops other behaviors from also acting on the same double-click.
            if (e.Handled) return;
            e.Handled = true;

            var surface = (SectionSurface)SurfaceItem;
            var surfaceView = HostControl;

            // The default action only runs when the section is enabled, and any exception it
            // throws is discarded.
            if (_hitTest.HitPoint == HitTestPoints.AreaOutsideSections || _hitTest.ControlItem == null)
            {
                try
                {
                    if (!surface.IsDisabled)
                        surfaceView.DoDefaultAction(surface.Section);
                }
                catch (Exception) { }
                return;
            }
            var host = this.DesignerHost;
            // Edit mode only opens when the root component's designer is a ReportDesigner.
            // Otherwise the double-click does nothing more.
            if (host.GetDesigner(host.RootComponent) is ReportDesigner.ReportDesigner reportDesigner)
            {
                reportDesigner.OpenEditMode(_hitTest.ControlItem);
            }
        }
    }
}

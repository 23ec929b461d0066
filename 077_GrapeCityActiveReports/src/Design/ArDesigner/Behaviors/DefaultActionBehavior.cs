/*
 * Handles double-clicks on a section surface. Mouse-down hit-tests the press point and remembers
 * the result. A following double-click then either opens edit mode for the control that was hit or
 * runs the section's default action. The double-click relies on the hit test stored by the earlier
 * press.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal class DefaultActionBehavior : SectionBehaviorBase
    {
        #region ~

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="owner">Section to create a behavior for.</param>
        public DefaultActionBehavior(SectionSurface owner
            )
            : base(owner)
        { }

        #endregion


        /// <summary>
        /// Written by OnMouseDown and read by OnDoubleClick, it holds the hit test from the most
        /// recent press.
        /// </summary>
        private HitTestInfo _hitTest;

        /// <summary>
        /// Handles control's mouse press event.
        /// </summary>
        public override void OnMouseDown(Glyph sender, BehaviorMouseEventArgs e)
        {
            SectionSurface surface = (SectionSurface)SurfaceItem;
            _hitTest = surface.GetHitTest(new Point(e.X, e.Y));
        }



        /// <summary>
        /// Handles section's double click: opens edit mode for the hit control
        /// or performs the section's default action.
        /// </summary>
        /// <param name="e">Arguments of event.</param>
        public override void OnDoubleClick(Glyph sender, BehaviorEventArgs e)
        {
            // Claims the event so behaviors routed after this one see it as consumed. An event
            // that is already handled is ignored.
            if (e.Handled)
                return;
            e.Handled = true;
            SectionSurface surface = (SectionSurface)SurfaceItem;
            DesignSurfaceView hostControl = HostControl;

            // If a control was hit but no designer host or report designer is found, nothing
            // happens, and the default action is not run either.
            if (_hitTest.HitPoint != HitTestPoints.HitNone && _hitTest.ControlItem != null)
            {
                IDesignerHost host = DesignerHost;
                if (host != null)
                {
                    var designer = host.GetDesigner(host.RootComponent) as ReportDesigner.ReportDesigner;
                    if (designer != null)
                    {
                        designer.OpenEditMode(_hitTest.ControlItem);
                        return;
                    }

                }
            }
            else
            {
                try
                {
                    if (!surface.IsDisabled)
                        hostControl.DoDefaultAction(surface.Section);
                }
                catch (Exception )
                {

                }
            }
        }
    }
}

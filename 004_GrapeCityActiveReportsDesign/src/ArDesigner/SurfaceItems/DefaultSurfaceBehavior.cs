/*
 * Supplies the design surface's fallback mouse handling: it resets the cursor, makes the report
 * the sole selection on a left press, and runs the default action for the root component on a
 * double click. OnMouseDown records the pressed button, and OnDoubleClick reads it later. Each
 * handler first checks whether another behavior already handled the event.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
    internal sealed partial class DefaultSurfaceBehavior : BehaviorBase
    {
        public DefaultSurfaceBehavior(DesignSurfaceView surfaceView, BehaviorsGroup behaviorsGroup)
            : base(behaviorsGroup)
        {
            // Rejected here because every handler dereferences the view without checking it.
            if (surfaceView == null)
                throw new ArgumentNullException("surfaceView");
            _designSurfaceView = surfaceView;
        }

        /// <summary>
        /// Sets mouse cursor to default for any position.
        /// </summary>
        public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
        {
            if (!e.Handled)
            {
                _designSurfaceView.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Selects the report on a left click.
        /// </summary>
        public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
        {
            // Saved before the Handled check, so OnDoubleClick still sees the button even when
            // another behavior consumed the press.
            _buttonPressed = e.Button;
            base.OnMouseDown(g, e);
            if (e.Handled)
                return;
            if (e.Button == MouseButtons.Left
            )
            {
                ((ISelectionService)_designSurfaceView.DesignerHost.GetService(typeof(ISelectionService)))
                    .SetSelectedComponents(new[] {_designSurfaceView.Report}, SelectionTypes.Replace);
            }
        }

        public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
        {
            if (!e.Handled)
            {
                // A double click after a right press does nothing.
                if (_buttonPressed == MouseButtons.Left)
                {
                    var host = _designSurfaceView.DesignerHost;
                    _designSurfaceView.DoDefaultAction(host.RootComponent);
                }
            }
        }
    }
}

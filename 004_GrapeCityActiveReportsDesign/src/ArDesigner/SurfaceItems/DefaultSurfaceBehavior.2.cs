/*
 * Handles mouse input on the report design surface when no other behavior has handled it. A
 * mouse-down remembers its button, and a later double-click reads it to decide whether to run the
 * surface's default action on the root component.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
    [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Base class does not have a finalizer")]
    internal sealed partial class DefaultSurfaceBehavior : BehaviorBase
    {
        public DefaultSurfaceBehavior(DesignSurfaceView surfaceView, BehaviorsGroup group) : base(group)
        {
            if (surfaceView == null)
                throw new ArgumentNullException(nameof(surfaceView));
            _designSurfaceView = surfaceView;
        }
        public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
        {
            if (e.Handled)
                return;
            _designSurfaceView.Cursor = Cursors.Default;
        }

        public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
        {
            // Stored before the base call and the handled check, so even a handled press sets the
            // button that OnDoubleClick later tests.
            _buttonPressed = e.Button;
            base.OnMouseDown(glyph, e);
            if (e.Handled)
                return;
            if (e.Button == MouseButtons.Left)
            {
                var selSvc = (ISelectionService)_designSurfaceView.DesignerHost.GetService(typeof(ISelectionService));
                // Replace drops any earlier selection, leaving only the report selected.
                selSvc.SetSelectedComponents(new object[] {_designSurfaceView.Report}, SelectionTypes.Replace);
            }
        }

        public override void OnDoubleClick(Glyph glyph, BehaviorEventArgs e)
        {
            if (e.Handled)
                return;
            // The double-click arguments carry no button, so the one from the last mouse-down
            // decides, and a right-button double-click does nothing.
            if (_buttonPressed == MouseButtons.Left)
            {
                var host = _designSurfaceView.DesignerHost;
                _designSurfaceView.DoDefaultAction(host.RootComponent);
            }
        }
    }
}

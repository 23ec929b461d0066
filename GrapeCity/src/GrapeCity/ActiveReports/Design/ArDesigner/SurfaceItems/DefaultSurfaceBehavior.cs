/*
 * Fallback mouse handling for the design surface. When no other behavior handled a move, it resets
 * the cursor. An unhandled left press selects the report itself. A double click that follows a
 * left press runs the surface's default action on the host's root component. OnDoubleClick relies
 * on the button that the preceding OnMouseDown stored in a field.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
  internal sealed class DefaultSurfaceBehavior : BehaviorBase
  {
    private readonly DesignSurfaceView _designSurfaceView;
    /// <summary>
    /// Overwritten on every press, handled or not, so OnDoubleClick sees the button of the most
    /// recent press.
    /// </summary>
    private MouseButtons _buttonPressed;

    public DefaultSurfaceBehavior(DesignSurfaceView surfaceView, BehaviorsGroup behaviorsGroup) : base(behaviorsGroup)
    {
      if (surfaceView == null)
        throw new ArgumentNullException("surfaceView");

      _designSurfaceView = surfaceView;
    }

    public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
    {
      if (!e.Handled)
      {
        _designSurfaceView.Cursor = Cursors.Default;
      }
    }

    public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
    {
      _buttonPressed = e.Button;
      base.OnMouseDown(g, e);
      // Only an unhandled left press replaces the whole selection with the report; other buttons
      // leave the current selection alone.
      if (!e.Handled && e.Button == MouseButtons.Left)
      {
        var sel = (ISelectionService)_designSurfaceView.DesignerHost.GetService(typeof(ISelectionService));
        sel.SetSelectedComponents(new object[] { _designSurfaceView.Report }, SelectionTypes.Replace);
      }
    }

    public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
    {
      // A double click following a right or middle press is ignored here.
      if (!e.Handled && _buttonPressed == MouseButtons.Left)
      {
        var host = _designSurfaceView.DesignerHost;
        _designSurfaceView.DoDefaultAction(host.RootComponent);
      }
    }
  }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
  /// <summary>
  /// Behavior that provides a control surface that can receive drag-and-drop operations.
  /// If this item can receive, it will call the <see cref="IARDesignerService.OnCallDragEnter"/>,
  /// <see cref="IARDesignerService.OnCallDragOver"/>,
  /// <see cref="IARDesignerService.OnCallDragDrop"/> and
  /// <see cref="IARDesignerService.OnCallDragLeave"/> events.
  /// </summary>
  internal sealed class DragDropEventsBehavior : SectionBehaviorBase
  {
    public DragDropEventsBehavior(SectionSurface sectionSurface)
      : base(sectionSurface)
    {
    }

    private IARDesignerService EudService
    {
      get { return HostControl != null ? HostControl.EUDService : null; }
    }

    public override void OnDragDrop(BehaviorDragEventArgs e)
    {
      DragEventArgs args = ConvertArgs(e);
      // Without an EUD service the drag events pass through with their effect unchanged.
      EudService?.OnCallDragDrop(this, args);

      // The effect chosen by the host is copied back so the drag source sees it.
      e.Effect = args.Effect;
    }

    public override void OnDragLeave(BehaviorEventArgs e)
    {
      EudService?.OnCallDragLeave(this, e);
    }

    public override void OnDragEnter(BehaviorDragEventArgs e)
    {
      DragEventArgs args = ConvertArgs(e);
      EudService?.OnCallDragEnter(this, args);

      e.Effect = args.Effect;
    }

    public override void OnDragOver(BehaviorDragEventArgs e)
    {
      DragEventArgs args = ConvertArgs(e);
      EudService?.OnCallDragOver(this, args);

      e.Effect = args.Effect;
    }

    private DragEventArgs ConvertArgs(BehaviorDragEventArgs e)
    {
      if (e == null)
      {
        throw new ArgumentNullException("args");
      }

      // For the Designer service the location is converted to screen coordinates in two steps,
      // surface item to host control and then to screen. Any other service gets the original args
      // object, so its changes to Effect apply directly.
      if (EudService is Designer)
      {
        // The old designer wants screen data
        Point screenLocation =
          HostControl.LocalToScreen(SurfaceItem, e.Location);
        screenLocation = HostControl.PointToScreen(screenLocation);
        return new DragEventArgs(e.Data, e.KeyState,
          screenLocation.X, screenLocation.Y,
          e.AllowedEffect, e.Effect);
      }

      // The new EUD, let the argument and return value pass through
      return e;
    }
  }
}

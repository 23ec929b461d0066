/*
 * Base class for the items drawn through ProjectionRenderer; Draw2 wraps each subclass's
 * DrawContent with mouse-area registration under the item's z-order.
 */
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal abstract class SceneItem
  {
    protected SceneItem() { }

    internal SceneItem(int zOrder, IMouseHandler mouseHandler)
    {
      this.zOrder = zOrder;
      this.mouseHandler = mouseHandler;
    }

    public virtual float GetVerticalPosition()
    {
      return 0F;
    }
    /// <summary>
    /// Items built with the protected constructor keep -1 until ZOrder is set.
    /// </summary>
    private int zOrder = -1;
    private IMouseHandler mouseHandler;

    internal int ZOrder
    {
      get
      {
        return zOrder;
      }
      set
      {
        zOrder = value;
      }
    }

    internal IMouseHandler MouseHandler
    {
      get
      {
        return mouseHandler;
      }
      set
      {
        mouseHandler = value;
      }
    }

    internal virtual void Draw2(ProjectionRenderer renderer)
    {
      // With a mouse handler, EndRender runs before the content and RegisterMouseArea after it, so
      // the registration follows this item's output; items without a handler skip both calls.
      if (MouseHandler != null)
        renderer.EndRender();
      DrawContent(renderer);
      if (MouseHandler != null)
        renderer.RegisterMouseArea(MouseHandler, ZOrder);
    }

    protected abstract void DrawContent(ProjectionRenderer renderer);
  }
}

/*
 * Draws annotation editing handles on top of an already drawn page. Render first delegates to the
 * wrapped GraphicsPageView. Then, only for the active page when the model has adorners, it paints
 * each adorner's resize handles as small filled squares and its Remove and Properties handles as
 * framed icons. Size and equality come from the wrapped view together with the model, device and
 * active flag. Caching hands out a stub that still points at this live view rather than a rendered
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.Common;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using Size = GrapeCity.Viewer.Common.Size;
using Color = System.Drawing.Color;
using SystemDrawingExtensions = GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsConversionExtensions;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  using Resources = GrapeCity.ActiveReports.Viewer.Common.Properties.Resources;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class AnnotationsLayerView : PageView, IGraphicsRenderer
  {
    private readonly GraphicsPageView _annoPageView;
    private readonly AnnotationLayerViewModel _model;
    /// <summary>
    /// Gates the handle overlay; when false, Render draws only the wrapped page.
    /// </summary>
    private readonly bool _isActivePage;

    public AnnotationsLayerView(
      AnnotationLayerViewModel model,
      GraphicsPageView annoPageView,
      bool isActivePage)
      : base(annoPageView.Device)
    {
      if (annoPageView == null)
        throw new ArgumentNullException(nameof (annoPageView));
      this._model = model;
      this._annoPageView = annoPageView;
      this._isActivePage = isActivePage;
    }

    public override Size Size => this._annoPageView.Size;

    /// <summary>
    /// The stub keeps a reference to this view and reports its Size, so cached rendering still goes
    /// through this object; the format argument is not used.
    /// </summary>
    public override CachedPageView AsCachable(CacheFormat format)
    {
      return (CachedPageView) new AnnotationsLayerView.CachablePageStub(this);
    }

    public void Render(Graphics graphics)
    {
      ((IGraphicsRenderer) this._annoPageView).Render(graphics);
      if (this._model == null || this._model.Adorners.Count == 0 || !this._isActivePage)
        return;
      using (Pen pen1 = new Pen(Color.Black, 1f))
      {
        using (Pen pen2 = new Pen(Brushes.DarkGray, 1f))
        {
          // Flattens every adorner's handles into one sequence and drops Background and Move
          // handles, which get no drawn marker.
          foreach (var data in ((IEnumerable<BorderedAdornerViewModel>) this._model.Adorners).SelectMany(adorner => (IEnumerable<BorderedAdornerHandle>) adorner.Handles, (adorner, handle) => new { adorner = adorner, handle = handle }).Where(a => a.handle.HandleType != AdornerHandleType.Background && a.handle.HandleType != AdornerHandleType.Move).Select(a => new { Handle = a.handle, Adorner = a.adorner }))
          {
            PointF screenResolution = GraphicsPageView.ScreenResolution;
            // Handle areas are scaled per axis by the screen resolution before drawing; e.g. a
            // width of 0.05 at a resolution of 96 gives 4.8, which Rectangle.Round below turns
            // into 5.
            Rect rect = data.Handle.Area.Scale((double) screenResolution.X, (double) screenResolution.Y);
            switch (data.Handle.HandleType)
            {
              case AdornerHandleType.North:
              case AdornerHandleType.NorthEast:
              case AdornerHandleType.East:
              case AdornerHandleType.SouthEast:
              case AdornerHandleType.South:
              case AdornerHandleType.SouthWest:
              case AdornerHandleType.West:
              case AdornerHandleType.NorthWest:
                // The eight resize handles are rounded to whole units, filled WhiteSmoke and
                // outlined in black.
                Rectangle rectangle = Rectangle.Round(SystemDrawingExtensions.ToSystem(rect));
                graphics.FillRectangle(Brushes.WhiteSmoke, rectangle);
                graphics.DrawRectangle(pen1, rectangle);
                continue;
              case AdornerHandleType.Remove:
              case AdornerHandleType.PropertiesButton:
                // Button handles use Ceiling so the frame never ends up smaller than the area. The
                // icon is drawn inset by 1 on each side so it sits inside the dark gray frame.
                graphics.DrawRectangle(pen2, Rectangle.Ceiling(SystemDrawingExtensions.ToSystem(rect)));
                graphics.DrawImage((Image) (data.Handle.HandleType == AdornerHandleType.PropertiesButton ? Resources.Options : Resources.Remove), Rectangle.Ceiling(SystemDrawingExtensions.ToSystem(rect.Inflate(-1.0, -1.0))));
                continue;
              default:
                continue;
            }
          }
        }
      }
    }

    public override bool Equals(object obj)
    {
      AnnotationsLayerView annotationsLayerView = obj as AnnotationsLayerView;
      // Equality needs the same device, size and active flag, the very same model instance, and an
      // equal wrapped view.
      if (annotationsLayerView != null && annotationsLayerView.Device == this.Device && (annotationsLayerView.Size == this.Size && annotationsLayerView._isActivePage == this._isActivePage) && (object) annotationsLayerView._model == (object) this._model)
        return annotationsLayerView._annoPageView.Equals((object) this._annoPageView);
      return false;
    }

    /// <summary>
    /// A constant hash stays consistent with Equals, since any two equal views share it, though
    /// every view then falls into the same hash bucket.
    /// </summary>
    public override int GetHashCode() => 0;

    /// <summary>
    /// Placeholder cache entry: it renders nothing itself, returns itself when asked to cache
    /// again, and has nothing to release in Dispose.
    /// </summary>
    private class CachablePageStub : CachedPageView
    {
      private readonly PageView _page;

      public CachablePageStub(PageView page)
        : base(page.Device)
      {
        this._page = page;
      }

      public override Size Size => this._page.Size;

      public override CachedPageView AsCachable(CacheFormat format) => (CachedPageView) this;

      public override void Dispose()
      {
      }
    }
  }
}

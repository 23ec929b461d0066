/*
 * Draws a backdrop fill over a chart element's bounds: layout resizes the backdrop to the assigned
 * rectangle, and drawing emits one rectangle shape with no border line. Prepare does nothing, so
 * SetBoundRect is what keeps the backdrop sized before Draw.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal class BackdropElement :
     ChartElement
  {
    private Backdrop2 m_backdrop = null;
    public Backdrop2 GraphicsBackdrop
    {
      get { return m_backdrop; }
      set { m_backdrop = value; }
    }

    /// <summary>
    /// Private, so every instance is built with a backdrop argument, though that argument may still
    /// be null.
    /// </summary>
    private BackdropElement()
    {
    }

    public BackdropElement(GrapeCity.ActiveReports.Core.Rendering.Tablix2.Backdrop2 backdrop)
    {
      this.GraphicsBackdrop = backdrop;
    }

    public override void Prepare(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device)
    { }

    public override void Draw(GrapeCity.ActiveReports.Core.Rendering.Tablix2.DrawingDevice device,
      GrapeCity.ActiveReports.Core.Rendering.Tablix2.MeasurementContext measurementsContext)
    {
      // Nothing is drawn without a backdrop, or for a picture style that has no picture to show.
      if (m_backdrop == null
        || (m_backdrop.Style == BackdropStyle.Picture && m_backdrop.Picture == null)) return;
      RectangleF r = this.BoundRect;
      // Passing null as the line spec gives the shape a fill only.
      device.Draw(new GrapeCity.ActiveReports.Core.Rendering.Tablix2.RectangleShape(null, m_backdrop, r.X, r.Y, r.Width, r.Height));
    }

    public override void SetBoundRect(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device,
      System.Drawing.RectangleF rc)
    {
      base.SetBoundRect(device, rc);
      // The backdrop is resized on every layout; a null backdrop is skipped, as in Draw.
      if (m_backdrop != null)
        m_backdrop.FitToRectangle(this.BoundRect);
    }
  }
}

/*
 * Draws a rectangular border line plus an optional drop shadow along the right and bottom edges,
 * and tells layout how much room that frame takes. RecalcBoundRect shrinks or grows a rectangle by
 * the line weight on every side and by the shadow weight on the right and bottom only. Draw
 * strokes the line inset by half its weight and shortened by the shadow, then draws the shadow as
 * two segments offset by the shadow weight.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal class BorderElement :
    ActiveReports.Core.Rendering.Tablix2.BorderedElementBase
  {
    private int m_shadowWeight;
    private ActiveReports.Core.Rendering.Tablix2.BorderLineSpec m_line = new ActiveReports.Core.Rendering.Tablix2.BorderLineSpec(System.Drawing.Color.Black, 0);
    private System.Drawing.Color m_shadowColor = System.Drawing.Color.Black;

    public BorderElement(ActiveReports.Core.Rendering.Tablix2.BorderLineSpec line, int shadowWeight)
    {
      this.Line = line;
      this.ShadowWeight = shadowWeight;
    }

    public BorderElement(System.Drawing.Color color, int lineWeight) : this(
      new ActiveReports.Core.Rendering.Tablix2.BorderLineSpec(color, lineWeight), 0)
    {
    }

    public BorderElement()
      : this(new ActiveReports.Core.Rendering.Tablix2.BorderLineSpec(System.Drawing.Color.Black, 0), 0)
    {
    }

    public ActiveReports.Core.Rendering.Tablix2.BorderLineSpec Line
    {
      get { return m_line; }
      set { m_line = value; }
    }

    public int ShadowWeight
    {
      get { return m_shadowWeight; }
      // Negative weights are clamped to zero, so setting -3 stores 0 and turns the shadow off.
      set { m_shadowWeight = Math.Max(0, value); }
    }

    public System.Drawing.Color ShadowColor
    {
      get { return m_shadowColor; }
      set { m_shadowColor = value; }
    }

    public override void RecalcBoundRect(ref System.Drawing.RectangleF rect, bool bDeflate)
    {
      // One sign drives both directions: deflate removes space, inflate adds it back. Example: a
      // 100x50 rect at (0,0) with line weight 2 and shadow 3, deflated, moves to (2,2) and becomes
      // 93x43.
      int change = (bDeflate ? 1 : -1);
      if (!ActiveReports.Core.Rendering.Tablix2.LineHelper.LineIsNullOrInvisible(this.Line))
      {
        rect.Offset(Line.Weight*change, Line.Weight*change);
        rect.Width -= 2*Line.Weight*change;
        rect.Height -= 2*Line.Weight*change;
      }
      // The shadow takes room only on the right and bottom, so the origin is not moved.
      if (m_shadowWeight > 0)
      {
        rect.Width -= m_shadowWeight*change;
        rect.Height -= m_shadowWeight*change;
      }
    }

    /// <summary>
    /// Рисует рамку и тень
    /// </summary>
    public override void Draw(GrapeCity.ActiveReports.Core.Rendering.Tablix2.DrawingDevice device,
      GrapeCity.ActiveReports.Core.Rendering.Tablix2.MeasurementContext measurementsContext)
    {
      if (!ActiveReports.Core.Rendering.Tablix2.LineHelper.LineIsNullOrInvisible(Line))
      {
        System.Drawing.RectangleF bounds = this.BoundRect;
        float weight = Line.Weight;
        // The half-weight inset keeps a centred stroke inside the bounds; weight 4 moves the rect
        // by 2 and narrows it by 4.
        bounds.Offset(weight/2, weight/2);
        bounds.Height -= weight;
        bounds.Width -= weight;
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.BorderLineSpec line = this.Line;
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.Backdrop2 fill = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.Backdrop2(Color.Transparent);
        // The frame is shortened by the shadow weight so the shadow fits to its right and below;
        // coordinates are truncated to integers.
        device.Draw(new GrapeCity.ActiveReports.Core.Rendering.Tablix2.RectangleShape(line, fill,
          (int) bounds.X, (int) bounds.Y,
          (int) bounds.Width - m_shadowWeight,
          (int) bounds.Height - m_shadowWeight));
      }

      // A transparent shadow colour skips the shadow just as a zero weight does.
      if ((m_shadowWeight > 0) && (m_shadowColor != System.Drawing.Color.Transparent))
      {
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.BorderLineSpec greyPen = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.BorderLineSpec(
          ShadowColor, ShadowWeight);
        // Example with shadow weight 4: extra is 2, the rect moves by 4 and shrinks by 6, and the
        // right segment runs 2 past the bottom so it meets the bottom segment.
        int extra = ShadowWeight/2;
        System.Drawing.RectangleF bounds = this.BoundRect;
        bounds.Offset(ShadowWeight, ShadowWeight);
        bounds.Height -= 2*ShadowWeight - extra;
        bounds.Width -= 2*ShadowWeight - extra;
        device.Draw(new GrapeCity.ActiveReports.Core.Rendering.Tablix2.LineSegment[]
          {
            new GrapeCity.ActiveReports.Core.Rendering.Tablix2.LineSegment(greyPen,
              new System.Drawing.PointF(bounds.Right, bounds.Top),
              new System.Drawing.PointF(bounds.Right,
                bounds.Bottom + (ShadowWeight > 1 ? ShadowWeight - extra : 0))),
            new GrapeCity.ActiveReports.Core.Rendering.Tablix2.LineSegment(greyPen,
              new System.Drawing.PointF(bounds.Right, bounds.Bottom),
              new System.Drawing.PointF(bounds.Left, bounds.Bottom))
          });
      }
    }
  }
}

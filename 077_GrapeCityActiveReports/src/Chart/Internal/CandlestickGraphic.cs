/*
 * Draws one candlestick: a vertical wick from the low to the high value at x, and a body spanning
 * the open and close values, filled with the upswing or downswing backdrop and outlined by the
 * body border. SetValues stores the coordinates, and DrawContent renders from them using
 * DrawStyle. Nothing is drawn while DrawStyle is null.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal {
  internal sealed class CandlestickGraphic : SceneItem {
    private CandleStyle drawStyle;
    private float highValue;
    private float lowValue;
    private float openValue;
    private float closeValue;
    private float xValue;

    public CandleStyle DrawStyle {
      get => drawStyle;
      set => drawStyle = value;
    }

    public void SetValues(double x, double hi, double low, double open, double close) {
      xValue = (float)x;
      // High and low are swapped if given in reverse, so the wick always runs from the smaller to
      // the larger value.
      highValue = (float)Math.Max(hi, low);
      lowValue = (float)Math.Min(hi, low);
      openValue = (float)open;
      closeValue = (float)close;
    }

    protected override void DrawContent(ProjectionRenderer a) {
      if (drawStyle == null) {
        return;
      }

      // A wick with no line style, zero weight or a transparent colour is skipped.
      if (drawStyle.WickLine != null && drawStyle.WickLine.Weight > 0 && drawStyle.WickLine.Color != Color.Transparent) {
        PointF[] points = new PointF[]
                            { new PointF(xValue, lowValue), new PointF(xValue, highValue) };
        a.DrawPolyline(drawStyle.WickLine, points, false);
      }

      if (drawStyle.BodyWidth > 0) {
        // The body is centred on x; for BodyWidth 10 and x 50, dx is 5 and the corners sit at x 45
        // and 55.
        float dx = drawStyle.BodyWidth / 2;
        PointF[] points =
          new PointF[]
            {
              new PointF(xValue - dx, openValue), // opening
              new PointF(xValue - dx, closeValue),
              new PointF(xValue + dx, closeValue), // closing
              new PointF(xValue + dx, openValue),
            };
        // An open below the close picks the upswing backdrop; an equal or higher open picks the
        // downswing one.
        BackdropElement backdrop = openValue < closeValue ? drawStyle.BodyUpswingBk : drawStyle.BodyDownswingBk;
        if (backdrop != null && backdrop.GraphicsBackdrop != null) {
          backdrop.GraphicsBackdrop.IsInvertedY = true;
          RectangleF box = new RectangleF(xValue - dx, Math.Min(openValue, closeValue), drawStyle.BodyWidth, Math.Abs(closeValue - openValue));
          backdrop.GraphicsBackdrop.FitToRectangle(box);
          // Bodies at most half a unit tall are not filled, though the border below is still
          // drawn.
          if (backdrop.GraphicsBackdrop != null && Math.Abs(openValue - closeValue) > 0.5f) {
            a.FillPolygon(backdrop.GraphicsBackdrop, points);
          }
        }

        if (drawStyle.BodyBorder != null) {
          a.DrawPolyline(drawStyle.BodyBorder, points, true);
        }
      }
    }
  }
}

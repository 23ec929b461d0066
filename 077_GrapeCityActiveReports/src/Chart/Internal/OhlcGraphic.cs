/*
 * Draws one open-high-low-close bar: a vertical line from high to low at x, a tick to the left at
 * the open value and a tick to the right at the close value, each TickLen long. Nothing is drawn
 * unless DrawStyle and its HiloLine are set, and ticks are skipped when TickLen is not positive.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal {
  internal sealed class OhlcGraphic : SceneItem {
    private OhlcStyle drawStyle;
    private float highValue;
    private float lowValue;
    private float openValue;
    private float closeValue;
    private float xValue;

    public OhlcStyle DrawStyle {
      get => drawStyle;
      set => drawStyle = value;
    }

    public void SetValues(double x, double hi, double low, double open, double close) {
      xValue = (float)x;
      // High and low are stored as given, without reordering.
      highValue = (float)hi;
      lowValue = (float)low;
      openValue = (float)open;
      closeValue = (float)close;
    }

    protected override void DrawContent(ProjectionRenderer a) {
      if (drawStyle == null ||
          drawStyle.HiloLine == null) {
        return;
      }

      if (drawStyle.TickLen > 0) {
        if (drawStyle.OpenLine != null) {
          DrawLine(a, drawStyle.OpenLine, xValue - drawStyle.TickLen, openValue, xValue, openValue);
        }

        if (drawStyle.CloseLine != null) {
          DrawLine(a, drawStyle.CloseLine, xValue, closeValue, xValue + drawStyle.TickLen, closeValue);
        }
      }

      DrawLine(a, drawStyle.HiloLine, xValue, highValue, xValue, lowValue);
    }

    private void DrawLine(ProjectionRenderer device, GrapeCity.ActiveReports.Chart.Graphics.Line line, float x1, float y1, float x2, float y2) {
      // Lines with no style, zero weight or a transparent colour are skipped, so each of the three
      // lines can be turned off on its own.
      if (line != null && line.Weight > 0 && line.Color != Color.Transparent) {
        PointF[] points = new PointF[]
                            {
                              new PointF(x1, y1),
                              new PointF(x2, y2)
                            };
        device.DrawPolyline(line, points, false);
      }
    }
  }
}

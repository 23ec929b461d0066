using System;
using System.Diagnostics;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2 {
  /// <summary>
  /// Draws a sparkline into a rectangle in twips. After CalculateLayout, the local origin is the
  /// bottom-left corner of the chart, and y grows upward as negative values.
  /// </summary>
  internal sealed class SparklineRenderer : ReportItemRenderer {
    private const int HorizontalGap = 20; /* Отступ между графиком и краем элемента слева или справа (в твипсах) */
    private const int VerticalGap = 20; /* отступ между графиком и краем элемента сверху или снизу (в твипсах) */
    private const int MarkerWidthFactor = 3; /* Соотношение длины линии и ширины маркера (маркер квадратный) */
    private const int MaxColorSteps = 8; /* Максимальное количество изменений цвета (для SparklineType.StackedBar) */

    private SparklineModel model;
    private IDrawingCanvas drawingCanvas; /* Транслятор инструкций для отрисовки */
    private RectangleF chartRect; /* Прямоугольник графика. В координатах холста */

    private double scale; /* Коэффициент масштабирования */
    private double minimum; /* Минимум */
    private double maximum; /* Максимум */

#region ReportItemRenderer Members

    public void Render(IReportItem dashboardItem, IDrawingCanvas canvas, ITextMetricsProvider textMetrics, RectangleF rect) {
      drawingCanvas = canvas;
      
      if (!(dashboardItem is ISparklineChart chart)) {
        // If the item is not a sparkline itself, it is assumed to be an adapter wrapping one.
        chart = (ISparklineChart) ((ICustomReportItemAdapter)dashboardItem).OriginalReportItem;
      }

      // The model must be set before CalculateLayout, because the margins read marker visibility
      // and the line style from it.
      model = new SparklineModel(chart);

      CalculateLayout(rect);

      if (model.Series.Count > 0) {
        switch (model.SparklineType) {
          case SparklineType.Line:
          case SparklineType.Area:
          default:
            minimum = model.Series.Statistics.Min;
            maximum = model.Series.Statistics.Max;
            break;

          case SparklineType.Columns:
            minimum = Math.Min(model.Series.Statistics.Min, 0);
            maximum = Math.Max(model.Series.Statistics.Max, 0);
            break;

          case SparklineType.Whiskers:
            // Whiskers only show the sign of each value, so the scale is fixed at −1..1 whatever
            // the data holds.
            minimum = -1d;
            maximum = 1d;
            break;

          case SparklineType.StackedBar:
            // A stacked bar fills the full height, so the vertical range is fixed at 0..1.
            minimum = 0;
            maximum = 1;
            break;
        }

        /* Эти методы должны быть вызваны после CalculateLayout:
         * - CalculateLayout устанавливает ширину и высоту rect
         */
        CalculateScale();
        // The band is drawn before the series, so the series paints over it.
        DrawRange();

        switch (model.SparklineType) {
          case SparklineType.Line:
          default:
            DrawLine();
            break;

          case SparklineType.Columns:
            DrawColumns();
            break;

          case SparklineType.Whiskers:
            DrawWhiskers();
            break;

          case SparklineType.Area:
            DrawArea();
            break;

          case SparklineType.StackedBar:
            DrawStackedBar();
            break;
        }
      }
    }

#endregion

    /// <summary>
    /// Расчитывает геометрию прямоугольника графика и геометрию результирующего преобразования
    /// </summary>
    private void CalculateLayout(RectangleF a) {
      // Shrinks the area by 20 twips on every side. A rectangle narrower or shorter than 40 twips
      // ends up with a negative size.
      a.X += HorizontalGap;
      a.Y += VerticalGap;
      a.Width -= (HorizontalGap * 2);
      a.Height -= (VerticalGap * 2);

      /* Расчет отступов слева, справа, сверху, снизу */
      var leftMargin = 0f;
      var rightMargin = 0f;
      var topMargin = 0f;
      var bottomMargin = 0f;

      /* Расчет с учетом маркеров */
      if (model.IsMarkerVisible) {
        float markerSize;
        using (var pen = ReportRenderHelpers.CreatePen(Canvas, model.LineStyle)) {
          // The margin is half the marker diameter. With a 10-twip pen the marker is 30 twips
          // wide, so the margin is 15. The left side is not padded, since only the last point gets
          // a marker.
          markerSize = MarkerWidthFactor * pen.Width / 2;
        }
        topMargin    = Math.Max(topMargin, markerSize);
        rightMargin  = Math.Max(rightMargin, markerSize);
        bottomMargin = Math.Max(bottomMargin, markerSize);
      }

      /* Локальные координаты графика */
      chartRect = new RectangleF(
        a.X + leftMargin,
        a.Y + topMargin,
        a.Width - (leftMargin + rightMargin),
        a.Height - (topMargin + bottomMargin));

      /* Трансформация, переводящая локальные координаты в координаты холста */
      Canvas.Transform = MatrixEx.Translate(Canvas.Transform, ChartRect.Left, ChartRect.Y + ChartRect.Height, 
        MatrixOrderEx.Prepend); // Y axis is inverted

      /* Изменение локальных координат - начало локальных координат графика становится нижней левой точкой */
      chartRect.X = 0;
      chartRect.Y = 0;
    }

    /// <summary>
    /// Расчитывает выводимое значение максимума и минимума, расчитывает коэффициент масштабирования, вывод данных будет соответствовать высоте графика
    /// </summary>
    private void CalculateScale() {
      // A flat or inverted range is widened by 1 on each side. For example, all values at 5 give a
      // range of 4..6, so the scale stays finite.
      if (minimum >= maximum) {
        var tmp = minimum;
        minimum = maximum - 1;
        maximum = tmp + 1;
      }

      var totalheight = maximum - minimum;
      if (double.IsInfinity(totalheight) || double.IsNaN(totalheight)) {
        totalheight = 0;
      }

      var availableheight = chartRect.Height;
      //  сокращение в случае невохвожности деления на ноль
      scale = totalheight != 0 ? availableheight / totalheight : 0;
      if (double.IsInfinity(scale) || double.IsNaN(scale)) {
        scale = 0;
      }
    }

    /// <summary>
    /// Расчитывает ширину (X) столбца учитывая ширину элемента (в окне дизайнера) и ширину столбца (задается в свойства MaxColumnWidth)
    /// </summary>
    private bool UseMaxColumnWidth => model.SparklineType == SparklineType.Columns || model.SparklineType == SparklineType.Whiskers
                                                                 ? model.MaxColumnWidth > 0f && model.MaxColumnWidth * model.SliceCount < ChartRect.Width
                                                                 : false;

    private float GetSliceLeft(int index) {
      var step = ChartRect.Width / model.SliceCount;

      if (UseMaxColumnWidth) {
        // Condition for deducing column width from MaxColumnWidth property value
        step = model.MaxColumnWidth;
      }
      return ChartRect.X + index * step;
    }

    private float GetSliceRight(int index) {
      int sliceCount = model.SliceCount;
      float availableWidth = ChartRect.Width;
      var step = availableWidth / sliceCount;

      if (UseMaxColumnWidth) {
        // Condition for deducing column width from MaxColumnWidth property value
        step = model.MaxColumnWidth;
      }
      return ChartRect.X + (index + 1) * step;
    }

    // ReSharper disable once SuggestBaseTypeForParameter
    private float ValueToY(double val) => (float)-((val - minimum) * scale);

    private void DrawRange() {
      if (!model.IsRangeVisible || model.Range.IsEmpty) {
        return;
      }

      /* rlow и rhigh ограничены верхней и нижней точками графика */
      float rlow = ValueToY(Math.Max(model.Range.LowerBound, minimum));
      float rhigh = ValueToY(Math.Min(model.Range.UpperBound, maximum));

      /* если rlow меньше rhigh - выход */
      if (rlow <= rhigh) {
        return;
      }

      /* будем рендерить с низу вверх - меняем местами rlow и rhigh */
      var r = new RectangleF(ChartRect.Left, rhigh, ChartRect.Width, rlow - rhigh);
      if (r.Width == 0f || r.Height == 0f) {
        return;
      }

      using (var brush = ReportRenderHelpers.CreateBrush(Canvas, model.Range.Backdrop, r)) {
        Canvas.FillRectangle(brush, r);
      }
    }

    private void DrawLine() {
      using (var pen = ReportRenderHelpers.CreatePen(Canvas, model.LineStyle)) {
        pen.StartCap = LineCap.Round;
        pen.EndCap = LineCap.Round;
        pen.LineJoin = LineJoin.Round;

        float lastX = 0;
        float lastY = 0;
        var points = new PointF[model.Series.Count];
        for (int i = 0; i < model.Series.Count; i++) {
          float x = GetSliceLeft(i);
          float y = ValueToY(model.Series[i]);
          points[i] = new PointF(x, y);
          lastX = x;
          lastY = y;
        }
        Canvas.DrawLines(pen, points);

        if (!model.IsMarkerVisible) {
          return;
        }

        // Only the last point gets a marker, centred on it.
        float markerSize = MarkerWidthFactor * pen.Width / 2;
        using (var brush = Canvas.CreateSolidBrush(model.MarkerColor)) {
          Canvas.FillEllipse(
            brush, new RectangleF(lastX - markerSize, lastY - markerSize,
              2 * markerSize, 2 * markerSize));
        }
      }
    }

    private void DrawColumns() {
      float zero = ValueToY(0);
      const float barWidth = HorizontalGap;
      for (int i = 0; i < model.Series.Count; i++) {
        float left = GetSliceLeft(i);
        float right = GetSliceRight(i);
        float val = ValueToY(model.Series[i]);
        float top = Math.Min(val, zero);
        float height = Math.Abs(val - zero);
        // A non-zero column shorter than 20 twips is stretched to 20 so it stays visible. Negative
        // columns keep their top at zero, while positive ones grow upward.
        if (height != 0 && height < barWidth) {
          if (top != zero) {
            top -= barWidth - height;
          }
          height = barWidth;
        }
        var r = new RectangleF(left, top, right - left, height);
        // Removes 10% of the slice width on each side, so neighbouring columns are separated by a
        // gap.
        float mw = 0.1f * r.Width;
        r.X += mw;
        r.Width -= 2 * mw;

        if (r.Width != 0f && r.Height != 0f) {
          using (var br = ReportRenderHelpers.CreateBrush(Canvas, model.FillStyle, r)) {
            Canvas.FillRectangle(br, r);
          }
        }
      }
    }

    private void DrawWhiskers() {
      for (int i = 0; i < model.Series.Count; i++) {
        float left = GetSliceLeft(i);
        float right = GetSliceRight(i);
        float maxVal = ValueToY(maximum);
        float zero = ValueToY(0);
        float height = Math.Abs(maxVal - zero);
        float top;
        if (model.Series[i] > 0d) {
          top = maxVal;
        }
        else if (model.Series[i] < 0d) {
          top = zero;
        }
        else {
          // A zero value draws a short bar at one tenth of the maximum's height. Its height is 20%
          // of the height for a positive value.
          top = ValueToY(maximum * 0.20f / 2);
          height *= 0.2f;
        }
        var r = new RectangleF(left, top, right - left, height);
        float mw = 0.1f * r.Width;
        r.X += mw;
        r.Width -= 2 * mw;

        if (r.Width != 0f && r.Height != 0f) {
          using (var br = ReportRenderHelpers.CreateBrush(Canvas, model.FillStyle, r)) {
            Canvas.FillRectangle(br, r);
          }
        }
      }
    }

    private void DrawArea() {
      var points = new PointF[model.Series.Count + 2];
      // The polygon is closed along zero, or along the minimum if the data are all positive. The
      // first and last extra points drop to that baseline, under the first and last X.
      float y0 = ValueToY(Math.Max(minimum, 0));
      float y1 = ValueToY(Math.Max(maximum, 0));
      for(int i = 0; i < model.Series.Count; i++) {
        float x = GetSliceLeft(i);
        if (i == 0) {
          points[i] = new PointF(x, y0);
        }
        points[i + 1] = new PointF(x, ValueToY(model.Series[i]));
        if (i == model.Series.Count - 1) {
          points[i + 2] = new PointF(x, y0);
        }
      }

      using (var brush = ReportRenderHelpers.CreateBrush(Canvas, model.FillStyle,
        new RectangleF(ChartRect.Left, Math.Min(y0, y1), ChartRect.Width, Math.Abs(y1 - y0)))) {
        Canvas.FillPolygon(brush, points);
      }
    }

    private void DrawStackedBar() {
      float left = ChartRect.X;
      // The rectangle starts at the top of the chart, −Height, and is Height tall, so it covers
      // the whole chart height.
      float height = -ChartRect.Height;
      float top = ChartRect.Height;
      // Each value takes a share of the width in proportion to the sum. A zero sum gives a
      // non-finite factor, and then nothing is drawn.
      float scaleFactor = (float) (ChartRect.Width / model.Series.Statistics.Sum);
      if (float.IsInfinity(scaleFactor) || float.IsNaN(scaleFactor)) {
        return;
      }
      Color fillColor = model.FillStyle.FillColor;
      const float lightStep = 0.125f; // To limit the number of gradations to MaxColorSteps

      for (int i = 0; i < model.Series.Count; i++) {
        float width = (float) (model.Series[i] * scaleFactor);
        // Every 8 bars the colour cycles back to the base colour. Bar i is lightened by (i mod 8)
        // × 0.125, so 0.875 is the lightest.
        Color columnColor = iat.LightenColor(
          fillColor, (i % MaxColorSteps) * lightStep);
        using (BrushEx brush = Canvas.CreateSolidBrush(columnColor)) {
          Canvas.FillRectangle(brush, new RectangleF(left, height, width, top));
        }

        left += width;
      }
    }

    /// <summary>
    /// This is compiled only in DEBUG builds. It outlines a rectangle so layout can be checked
    /// visually.
    /// </summary>
    [Conditional("DEBUG")]
    // ReSharper disable once RedundantAssignment
    private void DrawDebugRect(PenEx pen, RectangleF r) {
      PointF[] debugPoints = {
        new PointF(r.X, r.Y),
        new PointF(r.X + r.Width, r.Y),
        new PointF(r.X + r.Width, r.Y + r.Height),
        new PointF(r.X, r.Y + r.Height),
        new PointF(r.X, r.Y)
      };
      Canvas.DrawPolygon(pen, debugPoints);
    }

    private IDrawingCanvas Canvas => drawingCanvas;
    private RectangleF ChartRect => chartRect;
  }
}

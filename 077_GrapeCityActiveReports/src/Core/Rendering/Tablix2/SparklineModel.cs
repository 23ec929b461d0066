using System;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2 {
	using Range = GrapeCity.ActiveReports.Rendering.Components.Sparkline.Range;
  /// <summary>
  /// Предоставляет унифицированный доступ к свойствам спарклайна и полям графиков спарклайна.
  /// </summary>
  internal class SparklineModel {
    private readonly ISparklineChart sparklineChart;
    private int sliceCount;

    /// <summary>
    /// Создает экземпляр класса <see cref="SparklineModel"/> для графика спарклайна.
    /// </summary>
    /// <param name="chart">График</param>
    public SparklineModel(ISparklineChart chart) {
      // A null chart is rejected at construction, so the properties never need to check for it.
      if (chart is null)
        throw new ArgumentNullException("chart");
      sparklineChart = chart;
    }

    /// <summary>
    /// Тип спарклайна.
    /// </summary>
    public SparklineType SparklineType => sparklineChart.SparklineType;

    /// <summary>
    /// Данные спарклайна.
    /// </summary>
    public Series Series => sparklineChart.Series;

    /// <summary>
    /// Количество разделительных участков спарклайна.
    /// </summary>
    public int SliceCount {
      // Line and Area use n−1 gaps between n points, and the other types use one slice per value.
      // Zero means "not yet computed", and the result is clamped to at least 1, so the width
      // division never divides by zero. Example: 5 points on a line give 4 slices.
      get {
        if (sliceCount == 0) {
          if (sparklineChart.SparklineType != SparklineType.Line && sparklineChart.SparklineType != SparklineType.Area) {
            sliceCount = sparklineChart.Series.Count;
          }
          else {
            sliceCount = sparklineChart.Series.Count - 1;
          }

          if (sliceCount <= 0) {
            sliceCount = 1;
          }
        }

        return sliceCount;
      }
    }

    /// <summary>
    /// Видимость маркеров на линии.
    /// </summary>
    public bool IsMarkerVisible => sparklineChart.MarkerVisibility;

    /// <summary>
    /// Цвет маркера.
    /// </summary>
    public Color MarkerColor => sparklineChart.MarkerColor;

    /// <summary>
    /// Область спарклайна с различными цветами (полосой) или линией.
    /// </summary>
    public Range Range => sparklineChart.Range;

    /// <summary>
    /// Видимость области с различными цветами(полосой) или линии.
    /// </summary>
    public bool IsRangeVisible => sparklineChart.RangeVisibility;

    /// <summary>
    /// Линия графика и столбцов.
    /// </summary>
    public LineStyle LineStyle => sparklineChart.LineStyle;

    /// <summary>
    /// Заливка графика и фоновая заливка столбцов.
    /// </summary>
    public FillStyle FillStyle => sparklineChart.FillStyle;

    /// <summary>
    /// Предпочитаемая максимальная ширина столбцов в твипсах.
    /// </summary>
    public float MaxColumnWidth => sparklineChart.MaximumColumnWidth.ToTwips();
  }
}

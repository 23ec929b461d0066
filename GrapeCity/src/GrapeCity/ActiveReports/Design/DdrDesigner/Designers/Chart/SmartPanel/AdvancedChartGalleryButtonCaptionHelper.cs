/*
 * Turns a chart type and subtype into a caption taken from the ChartTypesIcons resources.
 * GetCaption gives the caption for one specific chart form, and GetItemCaption gives the caption
 * for the category a type belongs to. In GetCaption, Pie, Doughnut and Scatter each have a small
 * resolver that overrides a few subtypes and passes the rest to the shared subtype lookup. Several
 * types use a fixed caption and ignore the subtype. Every other type is named only by its subtype.
 * Input that is not matched gives an empty string, never null.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal static class AdvancedChartGalleryButtonCaptionHelper
  {
    /// <summary>
    /// The subtype is ignored for Bubble, Renko, Kagi, PointAndFigure, ThreeLineBreak, Funnel,
    /// Pyramid and Gantt. Any type not listed here, such as Column with Stacked, returns only the
    /// subtype caption (StackedChartSubType), so the type itself does not appear in the text.
    /// </summary>
    public static string GetCaption(ChartType chartType, ChartSubtype chartSubtype)
    {
      switch(chartType) {
      case ChartType.Pie:
        return resolvePieCaption(chartSubtype);
      case ChartType.Doughnut:
        return resolveDoughnutCaption(chartSubtype);
      case ChartType.Bubble:
        return ChartTypesIcons.BubbleChartType;
      case ChartType.Renko:
        return ChartTypesIcons.RenkoChartType;
      case ChartType.Kagi:
        return ChartTypesIcons.KagiChartType;
      case ChartType.PointAndFigure:
        return ChartTypesIcons.PointAndFigureChartType;
      case ChartType.ThreeLineBreak:
        return ChartTypesIcons.ThreeLineBreakChartType;
      case ChartType.Funnel:
        return ChartTypesIcons.FunnelChartType;
      case ChartType.Pyramid:
        return ChartTypesIcons.PyramidChartType;
      case ChartType.Gantt:
        return ChartTypesIcons.GanttChartType;
      case ChartType.Scatter:
        return resolveScatterCaption(chartSubtype);
      default:
        return resolveCaptionBySubtype(chartSubtype);
      }
    }

    /// <summary>
    /// Related types share one caption. For example, Doughnut gets the Pie caption and Kagi gets
    /// FinancialChartTypes. Any other type returns an empty string.
    /// </summary>
    public static string GetItemCaption(ChartType chartType)
    {
      switch (chartType) {
      case ChartType.Column:
        return ChartTypesIcons.ColumnChartType;
      case ChartType.Area:
        return ChartTypesIcons.AreaChartType;
      case ChartType.Bar:
        return ChartTypesIcons.BarChartType;
      case ChartType.Line:
        return ChartTypesIcons.LineChartType;
      case ChartType.DotPlot:
        return ChartTypesIcons.DotPlotChartType;
      case ChartType.Pie:
      case ChartType.Doughnut:
        return ChartTypesIcons.PieChartType;
      case ChartType.Scatter:
      case ChartType.Bubble:
        return ChartTypesIcons.ScatterChartType;
      case ChartType.Stock:
      case ChartType.ThreeLineBreak:
      case ChartType.Kagi:
      case ChartType.Renko:
      case ChartType.PointAndFigure:
        return ChartTypesIcons.FinancialChartTypes;
      case ChartType.Funnel:
      case ChartType.Pyramid:
      case ChartType.Gantt:
        return ChartTypesIcons.OtherChartTypes;
      default:
        return string.Empty;
      }
    }

    /// <summary>
    /// This is the shared fallback for every resolver in this class. A subtype missing from this
    /// list gives an empty string.
    /// </summary>
    private static string resolveCaptionBySubtype(ChartSubtype chartSubtype)
    {
      switch (chartSubtype) {
      case ChartSubtype.Candlestick:
        return ChartTypesIcons.CandlestickChartSubType;
      case ChartSubtype.Exploded:
        return ChartTypesIcons.ExplodedChartSubType;
      case ChartSubtype.HighLowClose:
        return ChartTypesIcons.HighLowCloseChartSubType;
      case ChartSubtype.Line:
        return ChartTypesIcons.LineChartSubType;
      case ChartSubtype.OpenHighLowClose:
        return ChartTypesIcons.OpenHighLowCloseChartSubType;
      case ChartSubtype.PercentStacked:
        return ChartTypesIcons.PercentStackedChartSubType;
      case ChartSubtype.Plain:
        return ChartTypesIcons.PlainChartSubType;
      case ChartSubtype.Smooth:
        return ChartTypesIcons.SmoothChartSubType;
      case ChartSubtype.SmoothLine:
        return ChartTypesIcons.SmoothLineChartSubType;
      case ChartSubtype.Stacked:
        return ChartTypesIcons.StackedChartSubType;
      default:
        return string.Empty;
      }
    }

    /// <summary>
    /// A plain pie is named by its type, because the plain subtype alone would not say which chart
    /// it is. Exploded and every other subtype use the shared lookup.
    /// </summary>
    private static string resolvePieCaption(ChartSubtype chartSubtype)
    {
      if (chartSubtype == ChartSubtype.Plain) {
        return ChartTypesIcons.PieChartType;
      }
      return resolveCaptionBySubtype(chartSubtype);
    }

    private static string resolveDoughnutCaption(ChartSubtype chartSubtype)
    {
      if (chartSubtype == ChartSubtype.Plain) {
        return ChartTypesIcons.DoughnutChartType;
      } else if (chartSubtype == ChartSubtype.Exploded) {
        // The subtype and type captions are joined with a space, using the current UI culture. An
        // exploded pie gets only the subtype caption.
        return string.Format(CultureInfo.CurrentUICulture, "{0} {1}", ChartTypesIcons.ExplodedChartSubType, ChartTypesIcons.DoughnutChartType);
      }
      return resolveCaptionBySubtype(chartSubtype);
    }

    /// <summary>
    /// Scatter renames Line and SmoothLine to their "connected" captions. Plain and the other
    /// subtypes keep their generic captions.
    /// </summary>
    private static string resolveScatterCaption(ChartSubtype chartSubtype)
    {
      if (chartSubtype == ChartSubtype.Line) {
        return ChartTypesIcons.ConnectedChartSubType;
      } else if (chartSubtype == ChartSubtype.SmoothLine) {
        return ChartTypesIcons.SmoothlyConnectedChartSubType;
      }
      return resolveCaptionBySubtype(chartSubtype);
    }
  }
}

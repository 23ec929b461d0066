/*
 * Converts a section-report chart control into two target models: the page report chart (PRM) and
 * the chart definition (DV). PopulateChartData and ConvertSeries each walk the source series in
 * order. For each series they map the chart type, the axes, the data expressions and the legend,
 * and PopulateChartData also maps markers, labels, borders and backdrops. Static lookup tables
 * translate enum and format values, and GetValueOrDefaultWithWarning falls back to a default and
 * traces a warning for any unmapped key. Data expressions that reference Fields! are wrapped in
 * Sum or First, chosen by the runtime type of the first point's first Y value. Both entry points
 * clear some target collections before rebuilding and append to others, so the last series
 * processed wins for settings shared at chart level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.Enterprise.Data.Expressions;
using ChartControl = GrapeCity.ActiveReports.SectionReportModel.ChartControl;
using PRM = GrapeCity.ActiveReports.PageReportModel;
using DV = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using LineStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
  using Border = GrapeCity.ActiveReports.Chart.Border;
  using BackdropStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle;
  using ProjectionType = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType;
  internal static partial class ChartConverter2
  {
    /// <summary>
    /// Prefix joined to the chart name in CreateChartDataSource; a chart named Chart1 gives the
    /// dataset name ChartDataSet_Chart1.
    /// </summary>
    private const string DataSetName = "ChartDataSet_";
    /// <summary>
    /// Prefix joined to the chart name in the same way; Chart1 gives ChartDataSource_Chart1.
    /// </summary>
    private const string DataSourceName = "ChartDataSource_";

    /// <summary>
    /// Builds the data source name and the dataset name from the chart name, so two charts with
    /// different names get separate pairs. The import itself, including the meaning of the final
    /// true argument, is left to DataSourceConverter.
    /// </summary>
    internal static DataSourceConverter.ImportResult CreateChartDataSource(ChartControl srChart)
    {
      return DataSourceConverter.ImportDataSource(srChart.DataSource, $"{DataSourceName}{srChart.Name}", $"{DataSetName}{srChart.Name}", true);
    }

    /// <summary>
    /// Writes type and subtype onto the shared chart and onto one series. PopulateChartData calls
    /// this once per source series on the same prChart, so the chart-level type ends up as the last
    /// mapped series' type. Not every case sets all four values: some set only the chart, and some
    /// leave the series subtype as it was.
    /// </summary>
    private static void SetTypeFromSRToPR(PRM.Chart prChart, PRM.ChartSeries prSeries, GrapeCity.ActiveReports.Chart.Series srSeries)
    {
      switch (srSeries.Type)
      {
        case GrapeCity.ActiveReports.Chart.ChartType.Area:
        case GrapeCity.ActiveReports.Chart.ChartType.Area3D:
          prChart.Type = PRM.ChartType.Area;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Area;
          break;
        // Bar2D and Bar3D set only the chart type and subtype; the series type keeps whatever
        // value it had.
        case GrapeCity.ActiveReports.Chart.ChartType.Bar2D:
        case GrapeCity.ActiveReports.Chart.ChartType.Bar3D:
          prChart.Type = PRM.ChartType.Column;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Bezier:
          prChart.Type = PRM.ChartType.Line;
          prChart.Subtype = PRM.ChartSubtype.Smooth;
          prSeries.Type = PRM.ChartType.Line;
          prSeries.Subtype = PRM.ChartSubtype.Smooth;
          break;
        // BezierXY gives a smooth scatter at chart level, but only the series type is set here;
        // the series subtype is left unchanged.
        case GrapeCity.ActiveReports.Chart.ChartType.BezierXY:
          prChart.Type = PRM.ChartType.Scatter;
          prChart.Subtype = PRM.ChartSubtype.Smooth;
          prSeries.Type = PRM.ChartType.Scatter;
          break;
        // Bubble types set the type only; neither subtype is written.
        case GrapeCity.ActiveReports.Chart.ChartType.Bubble:
        case GrapeCity.ActiveReports.Chart.ChartType.BubbleXY:
          prChart.Type = PRM.ChartType.Bubble;
          prSeries.Type = PRM.ChartType.Bubble;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Candle:
          prChart.Type = PRM.ChartType.Stock;
          prChart.Subtype = PRM.ChartSubtype.Candlestick;
          prSeries.Type = PRM.ChartType.Stock;
          prSeries.Subtype = PRM.ChartSubtype.Candlestick;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Doughnut:
        case GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D:
          prChart.Type = PRM.ChartType.Doughnut;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Doughnut;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Funnel:
        case GrapeCity.ActiveReports.Chart.ChartType.Funnel3D:
          prChart.Type = PRM.ChartType.Funnel;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Funnel;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Gantt:
        case GrapeCity.ActiveReports.Chart.ChartType.Gantt3D:
          prChart.Type = PRM.ChartType.Gantt;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Gantt;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.HiLo:
          prChart.Type = PRM.ChartType.Stock;
          prChart.Subtype = PRM.ChartSubtype.HighLowClose;
          prSeries.Type = PRM.ChartType.Stock;
          prSeries.Subtype = PRM.ChartSubtype.HighLowClose;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.HiLoOpenClose:
          prChart.Type = PRM.ChartType.Stock;
          prChart.Subtype = PRM.ChartSubtype.OpenHighLowClose;
          prSeries.Type = PRM.ChartType.Stock;
          prSeries.Subtype = PRM.ChartSubtype.OpenHighLowClose;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar:
        case GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar3D:
          prChart.Type = PRM.ChartType.Bar;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Bar;
          prSeries.Subtype = PRM.ChartSubtype.Plain;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Kagi:
        case GrapeCity.ActiveReports.Chart.ChartType.Kagi3D:
          prChart.Type = PRM.ChartType.Kagi;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Kagi;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Line:
        case GrapeCity.ActiveReports.Chart.ChartType.Line3D:
          prChart.Type = PRM.ChartType.Line;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Line;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.PlotXY:
          prChart.Type = PRM.ChartType.Scatter;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Scatter;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.PointAndFigure:
          prChart.Type = PRM.ChartType.PointAndFigure;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.PointAndFigure;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Pyramid:
        case GrapeCity.ActiveReports.Chart.ChartType.Pyramid3D:
          prChart.Type = PRM.ChartType.Pyramid;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Pyramid;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Renko:
        case GrapeCity.ActiveReports.Chart.ChartType.Renko3D:
          prChart.Type = PRM.ChartType.Renko;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Renko;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Scatter:
          prChart.Type = PRM.ChartType.Scatter;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.Scatter;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea3D:
          prChart.Type = PRM.ChartType.Area;
          prChart.Subtype = PRM.ChartSubtype.Stacked;
          prSeries.Type = PRM.ChartType.Area;
          prSeries.Subtype = PRM.ChartSubtype.Stacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea100Pct:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea3D100Pct:
          prChart.Type = PRM.ChartType.Area;
          prChart.Subtype = PRM.ChartSubtype.PercentStacked;
          prSeries.Type = PRM.ChartType.Area;
          prSeries.Subtype = PRM.ChartSubtype.PercentStacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar3D:
          prChart.Type = PRM.ChartType.Column;
          prChart.Subtype = PRM.ChartSubtype.Stacked;
          prSeries.Type = PRM.ChartType.Column;
          prSeries.Subtype = PRM.ChartSubtype.Stacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar100Pct:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar3D100Pct:
          prChart.Type = PRM.ChartType.Column;
          prChart.Subtype = PRM.ChartSubtype.PercentStacked;
          prSeries.Type = PRM.ChartType.Column;
          prSeries.Subtype = PRM.ChartSubtype.PercentStacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.ThreeLineBreak:
        case GrapeCity.ActiveReports.Chart.ChartType.ThreeLineBreak3D:
          prChart.Type = PRM.ChartType.ThreeLineBreak;
          prChart.Subtype = PRM.ChartSubtype.Plain;
          prSeries.Type = PRM.ChartType.ThreeLineBreak;
          break;
        // LineXY and LineXY3D deliberately write nothing, so the chart and series keep their
        // previous values without a warning.
        case GrapeCity.ActiveReports.Chart.ChartType.LineXY:
        case GrapeCity.ActiveReports.Chart.ChartType.LineXY3D:
          break;
        // Any other type, for example BezierXY3D, logs a trace warning and leaves the chart and
        // series unchanged.
        default:
          Trace.TraceWarning(Strings.UnknownChartType, srSeries.Type);
          break;
      }
    }

    /// <summary>
    /// Returns true for types whose TypeCode is Int16 through Decimal in enum order: Int16, UInt16,
    /// Int32, UInt32, Int64, UInt64, Single, Double and Decimal. SByte, Byte, Boolean, Char,
    /// DateTime and String fall outside this range. For example, int gives Int32, which is in
    /// range, so the result is true; byte gives Byte, which is below Int16, so the result is false.
    /// </summary>
    internal static bool IsNumericType(Type type)
    {
      // Array types are rejected before the TypeCode range check is made.
      if (type.IsArray)
        return false;
      var typeCode = Type.GetTypeCode(type);
      return typeCode >= TypeCode.Int16 && typeCode <= TypeCode.Decimal;
    }

    /// <summary>
    /// Rebuilds the page report chart data from every source series. Value axes and series
    /// groupings are cleared first. Category groupings and ChartData are not cleared, so they are
    /// appended to. One static series grouping is shared: each source series adds a static member
    /// labelled with its name, plus its own value axis, and a ChartSeries holding a single
    /// DataPoint.
    /// </summary>
    internal static void PopulateChartData(PRM.Chart prChart, ChartControl srChart, bool isXmlDatasource = false)
    {
      prChart.ChartValueAxes.Clear();
      prChart.SeriesGroupings.Clear();

      var seriesGrouping = new PRM.SeriesGrouping();
      prChart.SeriesGroupings.Add(seriesGrouping);

      foreach (GrapeCity.ActiveReports.Chart.Series srChartSeries in srChart.Series)
      {
        // Every iteration overwrites the one shared category axis, so the X axis of the last
        // series is the one that remains.
        ConvertAxis(prChart.CategoryAxis.Axis, srChartSeries.AxisX);

        // No category grouping is created when ValueMemberX is null. The grouping is named after
        // the series that first introduced its expression.
        if (srChartSeries.ValueMemberX != null)
        {
          var groupingExpression = StyleExpressionHelper.ToDataExpression(
            srChartSeries.ValueMemberX, srChart.Name, isXmlDatasource);
          var grouping = new PRM.CategoryGrouping();
          grouping.DynamicCategories.Grouping.Name = srChartSeries.Name;
          grouping.DynamicCategories.Grouping.GroupExpressions.Add(groupingExpression);
          grouping.DynamicCategories.Grouping.Label = groupingExpression;
          // A new grouping is added only when no existing grouping already lists the expression,
          // so two series sharing the same X member also share one category grouping.
          if (!prChart.CategoryGroupings.Where(c => c.DynamicCategories.Grouping.GroupExpressions.Contains(groupingExpression)).Any())
          {
            prChart.CategoryGroupings.Add(grouping);
          }
        }

        // Each series gets its own value axis. ConvertAxis names the axis after the source Y axis,
        // and that name is used below to bind the series to it.
        var valueCategory = new PRM.ValueCategoryAxis();
        ConvertAxis(valueCategory.Axis, srChartSeries.AxisY);
        prChart.ChartValueAxes.Add(valueCategory);

        var dataPoint = new PRM.DataPoint();
        // For the XY types, the X member becomes the first data value, ahead of the Y values. Both
        // this block and the next require ValueMemberX, so without an X member the data point gets
        // no values at all.
        if (srChartSeries.ValueMemberX != null && CheckFuncForYToXMode(srChartSeries.Type))
        {
          dataPoint.DataValues.Add(CreateDataValue(srChartSeries.ValueMemberX, srChart.Name, isXmlDatasource));
        }
        if (srChartSeries.ValueMemberX != null && srChartSeries.ValueMembersY != null)
        {
          // ValueMembersY is split on commas and each piece is used as it is, with no trimming;
          // "Price,Qty" yields two data values in that order.
          string[] srValueCollections = srChartSeries.ValueMembersY.Split(',');
          foreach (var srValueCollection in srValueCollections)
          {
            var dataValue = CreateDataValue(srValueCollection, srChart.Name, isXmlDatasource);
            //When the ValueMembersY contains Fields! expression and it should add Aggregate before fields statement
            //Need consider the ValueMembersY like label1,label2,fields point to Invoices.Table1.Price,value.
            if (dataValue.Value.Expression.IndexOf("Fields!") != -1)
            {
              // When the series has no points the prefix stays "=", so the expression is only
              // wrapped in parentheses: "=Fields!Price.Value" becomes "=(Fields!Price.Value)".
              string addAggregate = "=";
              if (srChartSeries.Points.Count > 0)
              {
                // Only the first Y value of the first point decides the aggregate for every member
                // of this series. A double there turns "=Fields!Price.Value" into
                // "=Sum(Fields!Price.Value)", and a string turns it into "=First(...)".
                var value = srChartSeries.Points[0].YValues[0];
                var type = value.GetType();
                addAggregate = IsNumericType(type) ? "=Sum" : "=First";
              }
              //Get the expression details, the following codes can get the Invoices.Table1.Price,value string by deleting the first "=" char.
              var fieldsStatement = dataValue.Value.ToString().Substring(1);
              //The new expression string is applied with the aggregate function and expression details.
              dataValue.Value = ExpressionInfo.FromString(addAggregate + "(" + fieldsStatement + ")");
            }
            dataPoint.DataValues.Add(dataValue);
          }
        }

        // The Properties lookups use "as", so a missing entry or one of another type yields null
        // and that styling step is skipped.
        var marker = srChartSeries.Properties["Marker"] as Marker;
        if (marker != null)
        {
          Convert(dataPoint.DataLabel, marker.Label);
          Convert(dataPoint.Marker, marker);
        }
        var borderLine = srChartSeries.Properties["BorderLine"] as Line;
        if (borderLine != null)
        {
          // The border line goes into the data point style before the backdrop, which writes only
          // background settings.
          ConvertLine(dataPoint.Style, borderLine);
        }
        var backdrop = srChartSeries.Properties["Backdrop"] as Backdrop;
        if (backdrop != null)
        {
          ConvertBackdrop(dataPoint.Style, backdrop);
        }

        // ValueAxisName must be read after ConvertAxis has set valueCategory.Axis.Name above;
        // otherwise the series would not match its axis.
        var chartSeries = new PRM.ChartSeries();
        chartSeries.ValueAxisName = valueCategory.Axis.Name;
        chartSeries.DataPoints.Add(dataPoint);
        // Called only after the series exists, because it writes to both the series and the chart;
        // each call overwrites the chart type left by the previous series.
        SetTypeFromSRToPR(prChart, chartSeries, srChartSeries);
        prChart.ChartData.Add(chartSeries);

        var seriesGroupingMember = new PRM.StaticMember();
        seriesGroupingMember.Label = srChartSeries.Name;
        seriesGrouping.StaticSeries.Add(seriesGroupingMember);

        // Every series that has a legend rewrites the single chart legend, so the last such series
        // wins.
        if (srChartSeries.Legend != null)
        {
          Convert(prChart.Legend, srChartSeries.Legend);
        }
      }
    }

    /// <summary>
    /// Builds the DV plots. The plot-area axes are cleared first. Each series then yields one plot
    /// and two new axes, X and Y, and each axis lists that plot's name. Axes are not merged, so N
    /// series produce 2N axes. A series legend is copied into that plot's color legend.
    /// </summary>
    public static void ConvertSeries(DV.Chart dvChart, ChartControl srChart, ChartConverter.Config config)
    {
      dvChart.PlotArea.Axes.Clear();
      foreach (GrapeCity.ActiveReports.Chart.Series srChartSeries in srChart.Series)
      {
        // ToPlot fixes the plot name before the axes are created, because each axis refers to the
        // plot by that name.
        var plot = srChartSeries.ToPlot(config);
        foreach (var axis in CreateDvAxis(dvChart, srChartSeries))
        {
          axis.Plots.Add(plot.Name);
          dvChart.PlotArea.Axes.Add(axis);
        }
        if (srChartSeries.Legend != null)
        {
          Convert(plot.ColorSeries, srChartSeries.Legend);
        }
        dvChart.Plots.Add(plot);
      }
    }

    /// <summary>
    /// Copies the legend header text, the visibility (inverted into Hidden), the position, the
    /// orientation, the border, the backdrop and the fonts into the plot's color legend.
    /// </summary>
    private static void Convert(DV.ColorLegendSeries dvColorLegend, Legend srLegend)
    {
      dvColorLegend.Title = "Legend1";
      dvColorLegend.Title = srLegend.Header.Text;
      dvColorLegend.Hidden = !srLegend.Visible;
      dvColorLegend.Position = ConvertLegendDVPosition(srLegend.Alignment);
      // Orientation follows the grid layout: only a one-column layout (Columns 1, Rows 0) becomes
      // Vertical, and every other layout becomes Horizontal.
      dvColorLegend.Orientation = ConvertOrientation(srLegend.GridLayout);

      ConvertBorder(dvColorLegend.Style, srLegend.Border);
      ConvertBackdrop(dvColorLegend.Style, srLegend.Backdrop);

      dvColorLegend.TitleStyle.Color = StyleExpressionHelper.ColorToExpression(srLegend.Header.Font.Color);
      StyleExpressionHelper.ApplyChartFontToStyle(srLegend.Header.Font.Font, dvColorLegend.TitleStyle, srLegend.Header.Name);
      dvColorLegend.TextStyle.Color = StyleExpressionHelper.ColorToExpression(srLegend.LabelsFont.Color);
      StyleExpressionHelper.ApplyChartFontToStyle(srLegend.LabelsFont.Font, dvColorLegend.TextStyle, srLegend.Name);
    }

    /// <summary>
    /// Returns the X axis first and then the Y axis, both built by the DV Convert overload.
    /// </summary>
    private static IEnumerable<DV.Axis> CreateDvAxis(DV.Chart dvChart, GrapeCity.ActiveReports.Chart.Series srSeries)
    {
      return new []
      {
        Convert(dvChart, srSeries.AxisX),
        Convert(dvChart, srSeries.AxisY, DV.AxisType.Y)
      };
    }

    /// <summary>
    /// The order of the chain matters. CreatePlotType sets Type and may set Stacked on the current
    /// config. CreatePlotConfig then reads both values to build a new config, so it must run last.
    /// </summary>
    private static DV.Plot ToPlot(this GrapeCity.ActiveReports.Chart.Series srSeries, ChartConverter.Config config)
    {
      return new DV.Plot
      {
        Name = srSeries.Name,
      }
      .CreatePlotType(srSeries)
      .AddPlotData(srSeries, config)
      .CreatePlotConfig(srSeries);
    }

    /// <summary>
    /// Copies the title, the visibility, the labels, the bounds, the fonts, the line, the ticks and
    /// the grids. Casting to int truncates the label angle toward zero: 45.7 becomes 45.
    /// </summary>
    private static DV.Axis Convert(DV.Chart dvChart, AxisBase srAxis, DV.AxisType axisType = DV.AxisType.X)
    {
      var axis = new DV.Axis();
      axis.Type = axisType;
      axis.Title = srAxis.Title;
      axis.AxisLine = srAxis.Visible;
      axis.Labels = srAxis.LabelsVisible;
      axis.LabelAngle = (int)srAxis.LabelFont.Angle;
      axis.Min = StyleExpressionHelper.FromDouble(srAxis.Min);
      axis.Max = StyleExpressionHelper.FromDouble(srAxis.Max);
      axis.TitleStyle.Color = StyleExpressionHelper.ColorToExpression(srAxis.TitleFont.Color);
      StyleExpressionHelper.ApplyChartFontToStyle(srAxis.TitleFont.Font, axis.TitleStyle, srAxis.Name);
      ConvertLine(axis.LineStyle, srAxis.Line);
      axis.LabelStyle.Color = StyleExpressionHelper.ColorToExpression(srAxis.LabelFont.Color);
      axis.LabelStyle.Format = srAxis.LabelFormat;
      StyleExpressionHelper.ApplyChartFontToStyle(srAxis.LabelFont.Font, axis.LabelStyle, srAxis.Name);
      ConvertTicks(axis, srAxis);
      ConvertGrids(axis, srAxis);
      // This runs after ConvertTicks and ConvertGrids so that a hidden axis clears whatever they
      // set. Moving it earlier would let ticks and grids reappear on hidden axes.
      if (!srAxis.Visible)
      {
        axis.Title = string.Empty;
        axis.AxisLine = false;
        axis.Labels = false;
        axis.MinorGrid = false;
        axis.MinorTicks = DV.TickMark.None;
        axis.MajorGrid = false;
        axis.MajorTicks = DV.TickMark.None;
      }
      return axis;
    }

    /// <summary>
    /// Maps the source type to a DV plot type. Doughnut, Funnel, Pyramid and all stacked variants
    /// also set the Stacked arrangement. The 100Pct variants are mapped exactly like plain stacked
    /// ones. Kagi, Renko, PointAndFigure, ThreeLineBreak and BezierXY3D have no case here, so they
    /// fall to the warning.
    /// </summary>
    private static DV.Plot CreatePlotType(this DV.Plot dvPlot, GrapeCity.ActiveReports.Chart.Series srSeries)
    {
      switch (srSeries.Type)
      {
        case GrapeCity.ActiveReports.Chart.ChartType.Area:
        case GrapeCity.ActiveReports.Chart.ChartType.Area3D:
          dvPlot.Type = DV.PlotType.Area;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Bar2D:
        case GrapeCity.ActiveReports.Chart.ChartType.Bar3D:
          dvPlot.Type = DV.PlotType.Column;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Bezier:
        case GrapeCity.ActiveReports.Chart.ChartType.Line:
        case GrapeCity.ActiveReports.Chart.ChartType.Line3D:
        case GrapeCity.ActiveReports.Chart.ChartType.LineXY:
        case GrapeCity.ActiveReports.Chart.ChartType.LineXY3D:
          dvPlot.Type = DV.PlotType.Line;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.BezierXY:
        case GrapeCity.ActiveReports.Chart.ChartType.PlotXY:
        case GrapeCity.ActiveReports.Chart.ChartType.Scatter:
          dvPlot.Type = DV.PlotType.Scatter;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Bubble:
        case GrapeCity.ActiveReports.Chart.ChartType.BubbleXY:
          dvPlot.Type = DV.PlotType.Bubble;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Candle:
          dvPlot.Type = DV.PlotType.Candlestick;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Doughnut:
        case GrapeCity.ActiveReports.Chart.ChartType.Doughnut3D:
          // Doughnut becomes Pie with Stacked arrangement; CreatePlotConfig reads that pair to
          // give the pie an inner radius.
          dvPlot.Type = DV.PlotType.Pie;
          dvPlot.Config.SeriesArrangement = DV.Arrangement.Stacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Funnel:
        case GrapeCity.ActiveReports.Chart.ChartType.Funnel3D:
          dvPlot.Type = DV.PlotType.Funnel;
          dvPlot.Config.SeriesArrangement = DV.Arrangement.Stacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Gantt:
        case GrapeCity.ActiveReports.Chart.ChartType.Gantt3D:
          dvPlot.Type = DV.PlotType.Gantt;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.HiLo:
          dvPlot.Type = DV.PlotType.HighLowClose;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.HiLoOpenClose:
          dvPlot.Type = DV.PlotType.HighLowOpenClose;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar:
        case GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar3D:
          dvPlot.Type = DV.PlotType.Bar;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.Pyramid:
        case GrapeCity.ActiveReports.Chart.ChartType.Pyramid3D:
          dvPlot.Type = DV.PlotType.Pyramid;
          dvPlot.Config.SeriesArrangement = DV.Arrangement.Stacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea3D:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea100Pct:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedArea3D100Pct:
          dvPlot.Type = DV.PlotType.Area;
          dvPlot.Config.SeriesArrangement = DV.Arrangement.Stacked;
          break;
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar3D:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar100Pct:
        case GrapeCity.ActiveReports.Chart.ChartType.StackedBar3D100Pct:
          dvPlot.Type = DV.PlotType.Column;
          dvPlot.Config.SeriesArrangement = DV.Arrangement.Stacked;
          break;
        default:
          Trace.TraceWarning(Strings.UnknownChartType, srSeries.Type);
          break;
      }
      return dvPlot;
    }

    /// <summary>
    /// Replaces the plot config entirely, carrying over the SeriesArrangement set by
    /// CreatePlotType.
    /// </summary>
    private static DV.Plot CreatePlotConfig(this DV.Plot dvPlot, GrapeCity.ActiveReports.Chart.Series srSeries)
    {
      // In this file Pie is produced only from the Doughnut types, which also set Stacked; so
      // Doughnut gets InnerRadius 0.5 and radial axes. Bar and Gantt swap axes.
      var isPieType = (dvPlot.Type == DV.PlotType.Pie);
      var isInnerRadiusEnabled = isPieType && dvPlot.Config.SeriesArrangement == DV.Arrangement.Stacked;
      var isSwapAxesEnabled = dvPlot.Type == DV.PlotType.Bar || dvPlot.Type == DV.PlotType.Gantt;

      // Every setting other than SeriesArrangement is reset to a fixed value: no offset, start
      // angle 0, sweep 360, and nulls shown as zeros.
      var dvPlotConfig = new DV.PlotConfig
      {
        ClippingMode = 0,
        Offset = 0,
        InnerRadius = isInnerRadiusEnabled ? .5 : 0,
        AxisMode = isPieType ? DV.AxisMode.Radial : DV.AxisMode.Cartesian,
        ShowNulls = DV.ShowNulls.Zeros,
        StartAngle = 0,
        SwapAxes= isSwapAxesEnabled,
        Sweep = 360,
        SeriesArrangement = dvPlot.Config.SeriesArrangement,
      };
      dvPlot.Config = dvPlotConfig;
      return dvPlot;
    }

    /// <summary>
    /// Adds one category grouping, built from ValueMemberX, and then the data series; this runs
    /// between CreatePlotType and CreatePlotConfig.
    /// </summary>
    private static DV.Plot AddPlotData(this DV.Plot dvPlot, GrapeCity.ActiveReports.Chart.Series srSeries, ChartConverter.Config config)
    {
      dvPlot.CategoryGroupings.Add(CreateDvCategoryGrouping(srSeries, config));
      dvPlot.DataSeries.AddRange(CreateDvDataSeries(srSeries, config));
      return dvPlot;
    }

    /// <summary>
    /// Collects expressions in the same order as the page report path: the X member first for XY
    /// types, then each comma-separated Y member. Without ValueMemberX the list is empty and the
    /// plot gets no data series.
    /// </summary>
    private static List<DV.DataSeries> CreateDvDataSeries(GrapeCity.ActiveReports.Chart.Series srSeries, ChartConverter.Config config)
    {
      var dataExpressions = new List<ExpressionInfo>();
      if (srSeries.ValueMemberX != null && CheckFuncForYToXMode(srSeries.Type))
      {
        dataExpressions.Add(StyleExpressionHelper.ToDataExpression(srSeries.ValueMemberX, srSeries.Name, config.IsXmlDatasource));
      }

      if (srSeries.ValueMemberX != null && srSeries.ValueMembersY != null)
      {
        var memberExpressions = srSeries.ValueMembersY.Split(',');
        dataExpressions.AddRange(memberExpressions.Select(expression => StyleExpressionHelper.ToDataExpression(expression, srSeries.Name, config.IsXmlDatasource)));
      }

      return dataExpressions
        .Select(expression => CreateDvDataSeries(expression, srSeries)).ToList();
    }

    /// <summary>
    /// Makes one data series per expression. An expression without an aggregate is used unchanged.
    /// Otherwise all leading and trailing '=' characters are trimmed and the result is wrapped:
    /// "=Fields!Qty.Value" with integer points gives "=Sum(Fields!Qty.Value)". Unlike the page
    /// report path, a series with no points keeps its expression unwrapped.
    /// </summary>
    private static DV.DataSeries CreateDvDataSeries(ExpressionInfo expression, GrapeCity.ActiveReports.Chart.Series srSeries)
    {
      var dvDataSeries = new DV.DataSeries();

      var dataSeriesFunc = GetDataSeriesFunc(expression, srSeries);
      if (string.IsNullOrEmpty(dataSeriesFunc))
      {
        dvDataSeries.Values.Add(new DV.DataValue {Value = expression});
      }
      else
      {
        var trimedExpression = ((object) expression).ToString().Trim('=');
        var aggregatedExpression = $"={dataSeriesFunc}({trimedExpression})";
        dvDataSeries.Values.Add(new DV.DataValue { Value = aggregatedExpression });
      }
      // Every data series takes its backdrop and border from the series' chart area, not from the
      // series' own Backdrop or BorderLine properties.
      ConvertBackdrop(dvDataSeries.Style, srSeries.ChartArea.Backdrop);
      ConvertBorder(dvDataSeries.Style, srSeries.ChartArea.Border);
      // The tooltip is null when the series has no Tooltip.
      dvDataSeries.ToolTip.Value = srSeries.Tooltip?.Format;
      return dvDataSeries;
    }

    /// <summary>
    /// Returns "Sum" when the first Y value of the first point has a numeric type, "First" for any
    /// other type, and an empty string when the expression has no Fields! reference or the series
    /// has no points.
    /// </summary>
    private static string GetDataSeriesFunc(ExpressionInfo expression, GrapeCity.ActiveReports.Chart.Series srSeries)
    {
      if (expression.Expression.Contains("Fields!") && srSeries.Points.Count > 0)
      {
        var value = srSeries.Points[0].YValues[0];
        var type = value.GetType();
        return IsNumericType(type) ? "Sum" : "First";
      }
      return string.Empty;
    }

    /// <summary>
    /// Groups the categories by the series' X member expression, converted with the series name.
    /// </summary>
    private static DV.CategoryGrouping CreateDvCategoryGrouping(GrapeCity.ActiveReports.Chart.Series srSeries, ChartConverter.Config config)
    {
      var groupingExpression = StyleExpressionHelper.ToDataExpression(
        srSeries.ValueMemberX, srSeries.Name, config.IsXmlDatasource);
      var dvCategoryGrouping = new DV.CategoryGrouping();
      dvCategoryGrouping.Grouping.GroupExpressions.Add(groupingExpression);
      return dvCategoryGrouping;
    }

    /// <summary>
    /// Wraps the converted expression in a new data value; CreateDataValue callers pass the chart
    /// name, not the series name.
    /// </summary>
    private static PRM.DataValue CreateDataValue(string expression, string seriesName, bool isXmlDatasource = false)
    {
      return new PRM.DataValue { Value = StyleExpressionHelper.ToDataExpression(expression, seriesName, isXmlDatasource) };
    }

    /// <summary>
    /// The size becomes a point length: a marker size of 5 gives "5pt". The shape is looked up in
    /// MarkerStyleDictionary and defaults to Auto with a warning.
    /// </summary>
    private static void Convert(PRM.Marker prMarker, Marker srMarker)
    {
      if (srMarker == null)
        return;
      prMarker.Size = new PRM.Length(srMarker.Size.ToString() + "pt");
      prMarker.Type = Convert(srMarker.Style);
    }

    /// <summary>
    /// The label is visible only when its format is non-empty. The format is translated through
    /// LabelFormatDictionary, so an unlisted pattern logs a warning and ends up as an empty format.
    /// </summary>
    private static void Convert(PRM.DataLabel prDataLabel, LabelInfo srMarkerLabel)
    {
      if (srMarkerLabel == null)
        return;
      prDataLabel.Visible = srMarkerLabel.Format != "";
      prDataLabel.Position = ConvertLabelPosition(srMarkerLabel.Alignment);
      StyleExpressionHelper.ApplyChartFontToStyle(srMarkerLabel.Font.Font, prDataLabel.Style, "ChartMarker");
      prDataLabel.Style.Color = StyleExpressionHelper.ColorToExpression(srMarkerLabel.Font.Color);
      ConvertBackdrop(prDataLabel.Style, srMarkerLabel.Backdrop);
      ConvertLine(prDataLabel.Style, srMarkerLabel.Border);
      prDataLabel.Style.Format = Convert(srMarkerLabel.Format);
    }

    /// <summary>
    /// Unlisted alignments fall back to Top with a warning.
    /// </summary>
    private static PRM.Position ConvertLabelPosition(Alignment srAlignment)
    {
      return LabelPositionDictionary.GetValueOrDefaultWithWarning(srAlignment, PRM.Position.Top,
        (k, p) => Trace.TraceWarning(Strings.UnknownAlignment, k, p));
    }

    /// <summary>
    /// Turns the translated format string into an expression; an unknown source format yields an
    /// expression built from "".
    /// </summary>
    private static ExpressionInfo Convert(string labelFormat)
    {
      return ExpressionInfo.FromString(
        LabelFormatDictionary.GetValueOrDefaultWithWarning(labelFormat, "",
          (k, p) => Trace.TraceWarning(Strings.UnknownLabelFormat, k, p)));
    }

    /// <summary>
    /// Turns off smart settings so that the copied position, layout and styles are kept.
    /// </summary>
    private static void Convert(PRM.Legend dvLegend, Legend srLegend)
    {
      dvLegend.Visible = srLegend.Visible;
      dvLegend.UseSmartSettings = false;
      dvLegend.Position = ConvertLegendPosition(srLegend.Alignment);
      dvLegend.InsidePlotArea = srLegend.DockInsideArea;
      StyleExpressionHelper.ApplyChartFontToStyle(srLegend.LabelsFont.Font, dvLegend.Style, srLegend.Name);
      dvLegend.Style.Color = StyleExpressionHelper.ColorToExpression(srLegend.LabelsFont.Color);
      ConvertBorder(dvLegend.Style, srLegend.Border);
      dvLegend.Layout = Convert(srLegend.GridLayout);
      ConvertBackdrop(dvLegend.Style, srLegend.Backdrop);
    }

    /// <summary>
    /// Order matters here. The title comes first, then the title orientation and the line style,
    /// and then the label font, which is written into the same Style the line used. The angle is
    /// set only when it is non-zero. Visible follows LabelsVisible, and major tick marks are always
    /// Outside. Name is assigned last and is the value PopulateChartData copies into ValueAxisName.
    /// </summary>
    private static void ConvertAxis(PRM.Axis prAxis, AxisBase srAxis)
    {
      prAxis.Title.Caption = srAxis.Title;

      StyleExpressionHelper.ApplyChartFontToStyle(srAxis.TitleFont.Font, prAxis.Title.Style, srAxis.Name);

      prAxis.Title.Style.Color = StyleExpressionHelper.ColorToExpression(srAxis.TitleFont.Color);
      Convert(prAxis, srAxis);

      ConvertLine(prAxis.Style, srAxis.Line);

      StyleExpressionHelper.ApplyChartFontToStyle(srAxis.LabelFont.Font, prAxis.Style, srAxis.Name);
      if (srAxis.LabelFont.Angle != 0f)
      {
        prAxis.Style.Angle = srAxis.LabelFont.Angle.ToString();
      }

      prAxis.Visible = srAxis.LabelsVisible;
      // Any non-zero angle, even 15 degrees, gives vertical label orientation.
      prAxis.LabelsTextOrientation = srAxis.LabelFont.Angle != 0f
        ? PRM.AxisLabelOrientation.Vertical
        : PRM.AxisLabelOrientation.Horizontal;
      prAxis.MajorGridLines.ShowGridLines = srAxis.MajorTick.Visible;
      prAxis.MajorTickMarks = GrapeCity.DataVisualization.Options.TickMark.Outside;
      prAxis.Min = StyleExpressionHelper.FromDouble(srAxis.Min);
      prAxis.Max = StyleExpressionHelper.FromDouble(srAxis.Max);
      prAxis.Name = srAxis.Name;
    }

    /// <summary>
    /// A visible tick becomes Outside when labels are inside and Cross otherwise; an invisible tick
    /// becomes None.
    /// </summary>
    private static void ConvertTicks(DV.Axis axis, AxisBase srAxis)
    {
      axis.MinorTicks = srAxis.MinorTick.Visible ? (srAxis.LabelsInside ? DV.TickMark.Outside : DV.TickMark.Cross) : DV.TickMark.None;
      axis.MajorTicks = srAxis.MajorTick.Visible ? (srAxis.LabelsInside ? DV.TickMark.Outside : DV.TickMark.Cross) : DV.TickMark.None;
    }

    /// <summary>
    /// A grid is enabled unless its grid line style is None, but its line style is copied in both
    /// cases.
    /// </summary>
    private static void ConvertGrids(DV.Axis axis, AxisBase srAxis)
    {
      axis.MinorGrid = srAxis.MinorTick.GridLine.Style != LineStyle.None;
      ConvertLine(axis.MinorGridStyle, srAxis.MinorTick.GridLine);
      axis.MajorGrid = srAxis.MajorTick.GridLine.Style != LineStyle.None;
      ConvertLine(axis.MajorGridStyle, srAxis.MajorTick.GridLine);
    }

    /// <summary>
    /// Reads only the first chart area. An Identical projection returns without changes, so 3D
    /// stays as it was. A zero rotation or inclination becomes 10, and other values are truncated:
    /// 30.9 gives 30. The wall thickness is the larger of the two wall widths, truncated.
    /// </summary>
    public static void Convert3D(PRM.ThreeDProperties prThreeDProperties, ChartControl srChart)
    {
      var projection = srChart.ChartAreas[0].Projection;
      if (projection.ProjectionType == ProjectionType.Identical)
      {
        return;
      }

      prThreeDProperties.Enabled = true;
      prThreeDProperties.ProjectionMode = projection.ProjectionType == ProjectionType.Orthogonal ? PRM.ThreeDPropertiesProjectionMode.Orthographic : PRM.ThreeDPropertiesProjectionMode.Perspective;
      prThreeDProperties.Shading = PRM.ThreeDPropertiesShading.Simple;
      prThreeDProperties.Rotation = (int)projection.VerticalRotation == 0 ? 10 : (int)projection.VerticalRotation;
      prThreeDProperties.Inclination = (int)projection.HorizontalRotation == 0 ? 10 : (int)projection.HorizontalRotation;
      prThreeDProperties.WallThickness = (int)Math.Max(srChart.ChartAreas[0].WallXZ.Width, srChart.ChartAreas[0].WallYZ.Width);
    }

    internal static void ConvertPlotArea(PRM.PlotArea prPlotArea, PlaneItem srPlaneItem)
    {
      ConvertBackdrop(prPlotArea.Style, srPlaneItem.Backdrop);
    }

    /// <summary>
    /// A null or hidden title leaves the header or footer untouched. One alignment is split across
    /// two tables: TopLeft gives Top and Left. Unknown values fall back to Middle and Center with
    /// warnings.
    /// </summary>
    internal static void ConvertChartTitleToHeaderFooter(DV.HeaderFooter dvHeaderFooter, Title title)
    {
      if (title == null || !title.Visible)
        return;

      dvHeaderFooter.Title = title.Text;
      StyleExpressionHelper.ApplyChartFontToStyle(title.Font.Font, dvHeaderFooter.Style, "Chart Title");
      dvHeaderFooter.Style.Color = StyleExpressionHelper.ColorToExpression(title.Font.Color);
      ConvertBorder(dvHeaderFooter.Style, title.Border);
      ConvertBackdrop(dvHeaderFooter.Style, title.Backdrop);
      dvHeaderFooter.VAlign = VerticalAlignDictionary.GetValueOrDefaultWithWarning(
        title.Alignment, DV.VAlign.Middle,
        (k, p) => Trace.TraceWarning(Strings.UnknownAlignment, k, p));
      dvHeaderFooter.HAlign = HorizontalAlignDictionary
        .GetValueOrDefaultWithWarning(title.Alignment, DV.HAlign.Center,
          (k, p) => Trace.TraceWarning(Strings.UnknownAlignment, k, p));
    }

    /// <summary>
    /// A null or hidden title leaves the page report title untouched. Top and Bottom are absent
    /// from TitlePositionDictionary, so they fall back to Center with a warning.
    /// </summary>
    internal static void ConvertChartTitle(PRM.Title prTitle, Title srTitle)
    {
      if (srTitle == null || !srTitle.Visible)
        return;
      prTitle.Caption = srTitle.Text;
      StyleExpressionHelper.ApplyChartFontToStyle(srTitle.Font.Font, prTitle.Style, "Chart Title");
      prTitle.Style.Color = StyleExpressionHelper.ColorToExpression(srTitle.Font.Color);
      ConvertBackdrop(prTitle.Style, srTitle.Backdrop);
      ConvertBorder(prTitle.Style, srTitle.Border);
      prTitle.Position = ConvertTitlePosition(srTitle.Alignment);
    }

    /// <summary>
    /// Title angles of 45 or more, or of −45 or less, give Rotated; for example 90 or −60 is
    /// Rotated, while 30 stays Horizontal.
    /// </summary>
    private static void Convert(PRM.Axis prAxis, AxisBase srAxis)
    {
      var angle = srAxis.TitleFont.Angle;
      if (angle >= 45)
      {
        prAxis.Title.TextOrientation = PRM.AxisTextOrientation.Rotated;
      }
      else if(angle <= -45)
      {
        prAxis.Title.TextOrientation = PRM.AxisTextOrientation.Rotated;
      }
      else
      {
        prAxis.Title.TextOrientation = PRM.AxisTextOrientation.Horizontal;
      }
    }

    private static PRM.TitlePosition ConvertTitlePosition(Alignment srAlignment)
    {
      return TitlePositionDictionary.GetValueOrDefaultWithWarning(srAlignment, PRM.TitlePosition.Center,
        (k, p) => Trace.TraceWarning(Strings.UnknownAlignment, k, p));
    }

    /// <summary>
    /// Unlisted alignments fall back to LeftBottom with a warning.
    /// </summary>
    private static PRM.LegendPosition ConvertLegendPosition(Alignment srAlignment)
    {
      return LegendPositionDictionary.GetValueOrDefaultWithWarning(srAlignment, PRM.LegendPosition.LeftBottom,
        (k, p) => Trace.TraceWarning(Strings.UnknownAlignment, k, p));
    }

    /// <summary>
    /// Unlisted alignments fall back to Left with a warning.
    /// </summary>
    private static DV.Position ConvertLegendDVPosition(Alignment srAlignment)
    {
      return LegendDVPositionDictionary.GetValueOrDefaultWithWarning(srAlignment, DV.Position.Left,
        (k, p) => Trace.TraceWarning(Strings.UnknownAlignment, k, p));
    }

    /// <summary>
    /// Unlisted marker styles fall back to Auto with a warning.
    /// </summary>
    private static PRM.MarkerType Convert(MarkerStyle srMarkerStyle)
    {
      return MarkerStyleDictionary.GetValueOrDefaultWithWarning(srMarkerStyle, PRM.MarkerType.Auto,
        (k, p) => Trace.TraceWarning(Strings.UnknownMarkerStyle, k, p));
    }

    /// <summary>
    /// Shared lookup for all the tables. On a miss the callback gets the key and the default before
    /// the default is returned, so each caller traces its own message.
    /// </summary>
    private static TValue GetValueOrDefaultWithWarning<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue, Action<TKey, TValue> invalidValueWarning)
    {
      if (!dictionary.ContainsKey(key))
      {
        invalidValueWarning(key, defaultValue);
        return defaultValue;
      }
      return dictionary[key];
    }

    /// <summary>
    /// Sets the border colour explicitly and then applies the line; ConvertLineBorder does the same
    /// for a bare Line.
    /// </summary>
    internal static void ConvertBorder(PRM.Style prStyle, Border srBorder)
    {
      prStyle.BorderColor.Default = StyleExpressionHelper.ColorToExpression(srBorder.Line.Color);
      ConvertLine(prStyle, srBorder.Line);
    }

    internal static void ConvertLineBorder(PRM.Style dvStyle, Line srLine)
    {
      dvStyle.BorderColor.Default = StyleExpressionHelper.ColorToExpression(srLine.Color);
      ConvertLine(dvStyle, srLine);
    }

    /// <summary>
    /// ApplyLineStyle first writes a solid style; the next line then overwrites BorderStyle with
    /// the mapped source style. This must come second, or every border would stay solid.
    /// </summary>
    internal static void ConvertLine(PRM.Style prStyle, Line srLine)
    {
      StyleExpressionHelper.ApplyLineStyle(prStyle, srLine.Color, GrapeCity.ActiveReports.SectionReportModel.LineStyle.Solid, srLine.Weight, "ChartProperty");
      prStyle.BorderStyle.Default = ConvertLineStyle(srLine.Style);
    }

    /// <summary>
    /// Dash maps to "Dashed" and Dot to "Dotted"; unlisted styles become "Solid" with a warning.
    /// </summary>
    private static ExpressionInfo ConvertLineStyle(LineStyle srLineStyle)
    {
      return BorderLineStyleDictionary.GetValueOrDefaultWithWarning(srLineStyle, "Solid",
        (k, p) => Trace.TraceWarning(Strings.BorderStyleNotRecognized, k, p));
    }

    /// <summary>
    /// Columns 1 with Rows 0 gives Column, and Columns 0 with Rows 1 gives Row. Any other shape,
    /// including 1×1 or 2×3, gives AutoTable.
    /// </summary>
    private static PRM.LegendLayout Convert(GridLayout srGridLayout)
    {
      if (srGridLayout.Columns == 1 && srGridLayout.Rows == 0) return PRM.LegendLayout.Column;
      if (srGridLayout.Columns == 0 && srGridLayout.Rows == 1) return PRM.LegendLayout.Row;
      return PRM.LegendLayout.AutoTable;
    }

    private static DV.Orientation ConvertOrientation(GridLayout srGridLayout)
    {
      return Convert(srGridLayout) == PRM.LegendLayout.Column ? DV.Orientation.Vertical : DV.Orientation.Horizontal;
    }

    /// <summary>
    /// None changes nothing. Solid sets only the background colour. Gradient sets the type and both
    /// colours, and an unknown gradient type becomes "None" with a warning. Picture acts only when
    /// both an image list and a picture are supplied; none of the calls in this class pass a list.
    /// </summary>
    internal static void ConvertBackdrop(PRM.Style prStyle, Backdrop srBackdrop, IList<PRM.EmbeddedImage> lstImages = null)
    {
      var chartColor = StyleExpressionHelper.ColorToExpression(srBackdrop.Color);
      var chartColor2 = StyleExpressionHelper.ColorToExpression(srBackdrop.Color2);

      switch (srBackdrop.Style)
      {
        case BackdropStyle.None:
          break;

        case BackdropStyle.Solid:
          prStyle.BackgroundColor = chartColor;
          break;

        case BackdropStyle.Gradient:
          var prGradientType = GradientTypeDictionary.GetValueOrDefaultWithWarning(srBackdrop.Gradient, "None",
            (k, p) => Trace.TraceWarning(Strings.UnknownGradientType, k, p));
          prStyle.BackgroundGradientType = prGradientType;

          // Gradient FromCorner maps to "Center" with the two colors swapped, so Color2 is the start
          // color.
          var swapColors = srBackdrop.Gradient == GradientType.FromCorner;
          prStyle.BackgroundColor = swapColors ? chartColor2 : chartColor;
          prStyle.BackgroundGradientEndColor = swapColors ? chartColor : chartColor2;
          break;

        case BackdropStyle.Picture:
          if (lstImages != null && srBackdrop.Picture != null)
          {
            // The image is named after the list's count before it is added: an empty list gives
            // "Picture0", and the next image gets "Picture1".
            var prEmbeddedImage = new PRM.EmbeddedImage
            {
              Name = $"Picture{lstImages.Count}",
              ImageData = System.Convert.ToBase64String(ReportItemConverter.GetChartImageStream(srBackdrop.Picture).ToArray()),
              MIMEType = ReportItemConverter.GetChartImageMimeType(srBackdrop.Picture)
            };

            prStyle.BackgroundImage.Source = PRM.ImageSource.Embedded;
            prStyle.BackgroundImage.Value = prEmbeddedImage.Name;
            prStyle.BackgroundImage.MIMEType = prEmbeddedImage.MIMEType;
            lstImages.Add(prEmbeddedImage);
          }
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Keys are source alignments and values are page report legend positions. The table is not a
    /// rename: Top maps to TopRight, TopLeft to LeftCenter and BottomLeft to RightTop.
    /// </summary>
    private static readonly Dictionary<Alignment, PRM.LegendPosition> LegendPositionDictionary =
      new Dictionary<Alignment, PRM.LegendPosition>
      {
        {Alignment.Center, PRM.LegendPosition.LeftBottom},
        {Alignment.Left, PRM.LegendPosition.LeftBottom},
        {Alignment.Right, PRM.LegendPosition.RightCenter},
        {Alignment.Top, PRM.LegendPosition.TopRight},
        {Alignment.Bottom, PRM.LegendPosition.BottomCenter},
        {Alignment.TopLeft, PRM.LegendPosition.LeftCenter},
        {Alignment.TopRight, PRM.LegendPosition.TopLeft},
        {Alignment.BottomLeft, PRM.LegendPosition.RightTop},
        {Alignment.BottomRight, PRM.LegendPosition.RightBottom},
      };

    /// <summary>
    /// Left-side alignments map to Near and right-side ones to Far; Top and Bottom have no entry.
    /// </summary>
    private static readonly Dictionary<Alignment, PRM.TitlePosition> TitlePositionDictionary =
      new Dictionary<Alignment, PRM.TitlePosition>
      {
        {Alignment.Center, PRM.TitlePosition.Center},
        {Alignment.Left, PRM.TitlePosition.Near},
        {Alignment.TopLeft, PRM.TitlePosition.Near},
        {Alignment.BottomLeft, PRM.TitlePosition.Near},
        {Alignment.Right, PRM.TitlePosition.Far},
        {Alignment.TopRight, PRM.TitlePosition.Far},
        {Alignment.BottomRight, PRM.TitlePosition.Far},
      };

    /// <summary>
    /// Keyed by the rendering LineStyle; the values are border-style strings written straight into
    /// BorderStyle.Default.
    /// </summary>
    private static readonly Dictionary<LineStyle, string> BorderLineStyleDictionary =
      new Dictionary<LineStyle, string>
      {
        {LineStyle.None, "None"},
        {LineStyle.Solid, "Solid"},
        {LineStyle.Dash, "Dashed"},
        {LineStyle.DashDot, "DashDot"},
        {LineStyle.DashDotDot, "DashDotDot"},
        {LineStyle.Dot, "Dotted"},
      };

    /// <summary>
    /// Together with HorizontalAlignDictionary this covers all nine alignments, splitting each into
    /// a vertical part and a horizontal part.
    /// </summary>
    private static readonly Dictionary<Alignment, DV.VAlign> VerticalAlignDictionary = new Dictionary<Alignment, DV.VAlign>
    {
      { Alignment.TopLeft, DV.VAlign.Top },
      { Alignment.Top, DV.VAlign.Top },
      { Alignment.TopRight, DV.VAlign.Top },
      { Alignment.BottomLeft, DV.VAlign.Bottom },
      { Alignment.Bottom, DV.VAlign.Bottom },
      { Alignment.BottomRight, DV.VAlign.Bottom },
      { Alignment.Left, DV.VAlign.Middle },
      { Alignment.Center, DV.VAlign.Middle },
      { Alignment.Right, DV.VAlign.Middle },
    };

    private static readonly Dictionary<Alignment, DV.HAlign> HorizontalAlignDictionary = new Dictionary<Alignment, DV.HAlign>
    {
      { Alignment.TopLeft, DV.HAlign.Left },
      { Alignment.Left, DV.HAlign.Left },
      { Alignment.BottomLeft, DV.HAlign.Left },
      { Alignment.Top, DV.HAlign.Center },
      { Alignment.Center, DV.HAlign.Center },
      { Alignment.Bottom, DV.HAlign.Center },
      { Alignment.TopRight, DV.HAlign.Right },
      { Alignment.Right, DV.HAlign.Right },
      { Alignment.BottomRight, DV.HAlign.Right },
    };

    /// <summary>
    /// Center maps to Left here, so a centred legend is placed on the left.
    /// </summary>
    private static readonly Dictionary<Alignment, DV.Position> LegendDVPositionDictionary =
      new Dictionary<Alignment, DV.Position>
      {
        {Alignment.TopLeft, DV.Position.Left},
        {Alignment.Left, DV.Position.Left},
        {Alignment.BottomLeft, DV.Position.Left},
        {Alignment.Top, DV.Position.Top},
        {Alignment.Center, DV.Position.Left},
        {Alignment.Bottom, DV.Position.Bottom},
        {Alignment.TopRight, DV.Position.Right},
        {Alignment.Right, DV.Position.Right},
        {Alignment.BottomRight, DV.Position.Right},
      };

    // The XY series types take their X member as the first data value.
    private static bool CheckFuncForYToXMode(GrapeCity.ActiveReports.Chart.ChartType type)
    {
      // Scatter counts as an XY type even though its name lacks XY; plain Bubble does not, while
      // BubbleXY does.
      switch (type)
      {
        case GrapeCity.ActiveReports.Chart.ChartType.LineXY:
        case GrapeCity.ActiveReports.Chart.ChartType.LineXY3D:
        case GrapeCity.ActiveReports.Chart.ChartType.PlotXY:
        case GrapeCity.ActiveReports.Chart.ChartType.Scatter:
        case GrapeCity.ActiveReports.Chart.ChartType.BezierXY:
        case GrapeCity.ActiveReports.Chart.ChartType.BezierXY3D:
        case GrapeCity.ActiveReports.Chart.ChartType.BubbleXY:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// InvTriangle, Pyramid and Triangle all map to Triangle, so the target cannot tell them apart.
    /// </summary>
    private static readonly Dictionary<MarkerStyle, PRM.MarkerType> MarkerStyleDictionary =
      new Dictionary<MarkerStyle, PRM.MarkerType>
      {
        {MarkerStyle.None, PRM.MarkerType.None},
        {MarkerStyle.Cross, PRM.MarkerType.Cross},
        {MarkerStyle.Circle, PRM.MarkerType.Circle},
        {MarkerStyle.Diamond, PRM.MarkerType.Diamond},
        {MarkerStyle.InvTriangle, PRM.MarkerType.Triangle},
        {MarkerStyle.Pyramid, PRM.MarkerType.Triangle},
        {MarkerStyle.Square, PRM.MarkerType.Square},
        {MarkerStyle.Triangle, PRM.MarkerType.Triangle},
      };

    /// <summary>
    /// FromCenter and FromCorner both become "Center"; ConvertBackdrop swaps the two colours for
    /// FromCorner only.
    /// </summary>
    private static readonly Dictionary<GradientType, string> GradientTypeDictionary =
      new Dictionary<GradientType, string>
      {
        {GradientType.DiagonalDown, "DiagonalRight"},
        {GradientType.DiagonalUp, "DiagonalLeft"},
        {GradientType.Horizontal, "LeftRight"},
        {GradientType.Vertical, "TopBottom"},
        {GradientType.FromCenter, "Center"},
        {GradientType.FromCorner, "Center"},
      };

    /// <summary>
    /// Keys are matched as exact strings. "{Value:#}" gives "f0" and "{Pct:#}%" gives "p". Any
    /// variation, even added spaces, misses the table and yields an empty format with a warning.
    /// </summary>
    private static readonly Dictionary<string, string> LabelFormatDictionary = new Dictionary<string, string>
    {
      { "", ""},
      { "{Value:#.00}", "f"},
      { "{Value:#}", "f0"},
      { "{Pct:#}%", "p"},
      { "{PPct:#}%", "p0"},
    };

    /// <summary>
    /// Maps each alignment to the position of the same name; ConvertLabelPosition supplies Top for
    /// any value not listed.
    /// </summary>
    private static readonly Dictionary<Alignment, PRM.Position> LabelPositionDictionary = new Dictionary<Alignment, PRM.Position>
    {
      { Alignment.Center, PRM.Position.Center },
      { Alignment.Left, PRM.Position.Left },
      { Alignment.Right, PRM.Position.Right },
      { Alignment.Top, PRM.Position.Top },
      { Alignment.Bottom, PRM.Position.Bottom },
      { Alignment.TopLeft, PRM.Position.TopLeft },
      { Alignment.TopRight, PRM.Position.TopRight },
      { Alignment.BottomLeft, PRM.Position.BottomLeft },
      { Alignment.BottomRight, PRM.Position.BottomRight },
    };
  }
}

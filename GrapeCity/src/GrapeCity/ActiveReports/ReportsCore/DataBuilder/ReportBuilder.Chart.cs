/*
 * Translates a page-report chart into a data-engine Tablix definition that lists the expressions
 * and groupings the chart needs. Build gathers the expressions from chart-wide settings into one
 * deduplicated content cell, turns the series into rows of per-data-point cells, and takes the
 * category and series hierarchies from ChartNode.MakeDefinition. Members converts those
 * hierarchies recursively into TablixMember trees. AxisFields and ReferenceLineFields supply the
 * expressions used by axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Tablix = GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember;
using TablixRow = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
  partial class ReportBuilder
  {
    static class Chart
    {
      public static Region Build(Context ctx, PageReportModel.Chart ch)
      {
        // Optional parts such as title, legend and reference line add nothing through MapOrDefault
        // when absent. Custom properties and every extra value axis are flattened in, and Uniq
        // keeps one copy of an expression used in several places.
        var content = ReportBuilder.Concat(
          Fields(ch),
          Fields(ch.NoRows),
          Fields(ch.AccessibleDescription),
          ch.Title.MapOrDefault(title => ReportBuilder.Concat(Fields(title.Style), Fields(title.Caption))),
          ch.Legend.MapOrDefault(legend => Fields(legend.Style)),
          Fields(ch.PlotArea.Style),
          AxisFields(ch.ValueAxis.Axis),
          AxisFields(ch.CategoryAxis.Axis),
          ch.ReferenceLine.MapOrDefault(line => ReportBuilder.Concat(Fields(line.Style), Fields(line.Value))),
          ch.Properties.Cast<PageReportModel.Property>()
            .SelectMany(
              property => Fields(property.Value),
              (property, field) => field),
          ch.ChartValueAxes.SelectMany(valueAxis => AxisFields(valueAxis.Axis))
        ).Uniq();

        // Each series becomes one row with one cell per data point, holding that point's
        // deduplicated style, value, label, action, tooltip and marker expressions. With no
        // series, a single row with one empty cell is produced, so the rows are never empty.
        Func<ChartSeriesCollection, IEnumerable<TablixRow>> buildRows = seriesCollection =>
          seriesCollection.Any()
            ? seriesCollection.Select(series =>
                new TablixRow(series.DataPoints.Select(point =>
                  new Content(
                    ReportBuilder.Concat(
                        Fields(point.Style),
                        point.DataValues.SelectMany(
                          value => Fields(value.Name).Concat(Fields(value.Value)),
                          (value, field) => field
                        ),
                        point.DataLabel.MapOrDefault(label => ReportBuilder.Concat(Fields(label.Style), Fields(label.Value))),
                        Fields(point.Action),
                        Fields(point.ToolTip),
                        point.Marker.MapOrDefault(marker => Fields(marker.Style))
                      ).Uniq(),
                    null
                  )
                ))
              )
            : new [] { 
                new TablixRow(new [] { new Content(null, null) })
              };
        IEnumerable<TablixRow> rows;
        if (ch.IsOneFigureChart())
        {
          // Charts don't support any data points, so we must to summarize all when expects one point
          var chartSeriesCollection = new ChartSeriesCollection();
          var chartSeries = new ChartSeries();
          foreach (var dp in ch.ChartData.SelectMany(series => series.DataPoints))
            chartSeries.DataPoints.Add(dp);
          // Adding the merged series only when it has points sends an empty chart down the
          // placeholder-row path. For example, series with 3 and 2 points become one row of 5
          // cells, while zero points give one empty cell.
          if (chartSeries.DataPoints.Any())
            chartSeriesCollection.Add(chartSeries);
          rows = buildRows(chartSeriesCollection);
        }
        else
        {
          rows = buildRows(ch.ChartData);
        }

        var chart = ChartNode.MakeDefinition(ch);

        return new GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix(
          ch.Name,
          Filters(ch.Filters),
          Members(chart.CategoryMembers),
          Members(chart.SeriesMembers),
          new Content(content, null),
          rows
        );
      }

      private static IEnumerable<TablixMember> Members(IEnumerable<ChartNode> nodes)
      {
        // Recursion through Children mirrors the nested group hierarchy, and a null node list
        // yields no members. The query is lazy, so groups and sorts are built only when the result
        // is enumerated.
        var q = from m in nodes ?? Enumerable.Empty<ChartNode>()
                let g = Group(m.Grouping)
                let sort = Sort(m.Sorting)
                let content = new Content(Fields(m.Label).Uniq(), Enumerable.Empty<Region>())
                select new TablixMember(g, sort, content, Members(m.Children));
        return q;
      }
      
      /// <summary>
      /// Collects the expressions an axis can reference: its style, its optional title and gridline
      /// styles, its interval, crossing, bound and end-cap expressions, and its reference line.
      /// </summary>
      private static IEnumerable<ExpressionInfo> AxisFields(Axis axis) =>
        ReportBuilder.Concat(
          Fields(axis.Style),
          axis.Title.MapOrDefault(title => Fields(title.Style).Concat(Fields(title.Caption))),
          axis.MinorGridLines.MapOrDefault(lines => Fields(lines.Style)),
          axis.MajorGridLines.MapOrDefault(lines => Fields(lines.Style)),
          Fields(axis.MinorInterval),
          Fields(axis.MajorInterval),
          Fields(axis.CrossAt),
          Fields(axis.Min),
          Fields(axis.Max),
          Fields(axis.EndCap),
          ReferenceLineFields(axis.ReferenceLine)
        );

      /// <summary>
      /// The legend label is treated as an expression, so fields it references are counted together
      /// with the line's style and value.
      /// </summary>
      private static IEnumerable<ExpressionInfo> ReferenceLineFields(ReferenceLine referenceLine) =>
        ReportBuilder.Concat(
          Fields((ExpressionInfo)referenceLine.LegendLabel),
          Fields(referenceLine.Style),
          Fields(referenceLine.Value)
        );
    }
  }
}

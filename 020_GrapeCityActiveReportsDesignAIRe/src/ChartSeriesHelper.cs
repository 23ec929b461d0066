/*
 * Shared helpers for building chart definitions. They create or reset a plot and its X and Y axes,
 * and they reshape each data series' value list for a given chart kind. ResetPlot and ResetAxis
 * change the object they are given and return it, so a chart's existing plot and axes can be
 * reused. CreatePlot and CreateAxis make new ones, linked by the plot name. The Prepare methods
 * walk Plot.DataSeries with a running index and make their edits through the ChartBuildContext by
 * that index, so the index must stay in step with the series order.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class ChartSeriesHelper
    {
        internal const string SolidBorderStyle = "Solid";
        /// <summary>
        /// ResetPlot writes these fixed values instead of a fresh Plot's defaults: width, bottom
        /// width and top width 0.55, neck height 1 and no overlap.
        /// </summary>
        private const double DefaultBarWidth = 0.55;
        private const double DefaultBarNeckHeight = 1;
        private const double DefaultBarOverlap = 0;

        internal static string PlotName => AIReportingResources.ChartPlotName;

        internal static Axis CreateAxis(ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, string title, AxisType type, string plotName)
        {
            // A new axis has no tick marks, a linear scale and a solid axis line, and it lists
            // only the given plot, which it refers to by name.
            return new Axis()
            {
                Type = type,
                Title = title,
                MajorTicks = TickMark.None,
                MinorTicks = TickMark.None,
                Plots = new Collection<string> { plotName },
                Scale = ValueScaleType.Linear,
                LineStyle =
                {
                    BorderStyle =
                    {
                        Default = SolidBorderStyle,
                    }
                }
            };
        }

        internal static Plot CreatePlot()
        {
            return new Plot()
            {
                Name = PlotName,
                Type = PlotType.Pie,
            };
        }

        /// <summary>
        /// Puts a reused plot back to neutral settings in place and returns the same instance. Axis
        /// mode, axis swap, line aspect and inner radius are copied from a throwaway new Plot, and
        /// bar geometry comes from the constants above. Every series gets full opacity, the default
        /// marker shape and border style, and an empty border color, so styles set for an earlier
        /// chart type do not carry over. Plot.Type is left unchanged.
        /// </summary>
        internal static Plot ResetPlot(this Plot plot)
        {
            var defaultPlot = new Plot();
            var defaultSeries = new DataSeries();

            plot.Config.AxisMode = defaultPlot.Config.AxisMode;
            plot.Config.SwapAxes = defaultPlot.Config.SwapAxes;
            plot.Config.LineAspect = defaultPlot.Config.LineAspect;
            plot.Config.InnerRadius = defaultPlot.Config.InnerRadius;
            plot.Config.Bar.BottomWidth = DefaultBarWidth;
            plot.Config.Bar.NeckHeight = DefaultBarNeckHeight;
            plot.Config.Bar.Overlap = DefaultBarOverlap;
            plot.Config.Bar.TopWidth = DefaultBarWidth;
            plot.Config.Bar.Width = DefaultBarWidth;

            plot.ColorSeries.Hidden = false;

            plot.DataSeries.ForEach(x =>
            {
                x.Opacity = 1;
                x.Marker.Opacity = 1;
                x.Marker.BorderOpacity = 1;
                x.Marker.Shape = defaultSeries.Marker.Shape;
                x.Style.BorderStyle.Default = defaultSeries.Style.BorderStyle.Default;
                x.Style.BorderColor.Default = ExpressionInfo.EmptyString;
            });

            return plot;
        }

        /// <summary>
        /// Runs the action on each item in order, straight away. A null source or a null action
        /// throws ArgumentNullException before anything runs, and an empty source does nothing.
        /// </summary>
        internal static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The format follows the current Scale, so call this only once the scale is final. A
        /// Percent scale gets the standard "p0" format, so 0.25 shows as 25 %, with spacing set by
        /// culture. Any other scale gets an empty format.
        /// </summary>
        internal static void SetAxisFormat(Axis axis)
        {
            if (axis.Scale == ValueScaleType.Percent)
            {
                axis.Format = "p0";
            }
            else
            {
                axis.Format = string.Empty;
            }
        }

        /// <summary>
        /// Resets only the scale, position and axis line, then returns the same axis. Titles, grids
        /// and all other settings stay as they were.
        /// </summary>
        internal static Axis ResetAxis(this Axis axis)
        {
            axis.Scale = ValueScaleType.Linear;
            axis.Position = AxisPosition.Default;
            axis.AxisLine = true;
            return axis;
        }

        /// <summary>
        /// Gives each series at least two values, with the first slot empty. A series with no
        /// values gets an empty value plus the placeholder "YValue{index}", so the third series
        /// gets "YValue2". A series with one value is rebuilt as an empty value followed by that
        /// value. A series with two or more values is left alone.
        /// </summary>
        internal static void PrepareXYSeries(this ChartBuildContext context)
        {
            int index = 0;
            foreach (var dataSeries in context.Plot.DataSeries)
            {
                var dataValues = dataSeries.Values;

                if (dataValues.Count == 0)
                {
                    context.AddValues(
                        new Collection<DataValue>
                        {
                            new DataValue(),
                            new DataValue
                            {
                                Value = $"YValue{index}",
                            }
                        }, index);
                }
                else if (dataValues.Count == 1)
                {
                    var dataValue = dataValues[0];
                    context.ClearValues(index);
                    context.AddValues(
                        new Collection<DataValue>
                        {
                            new DataValue(),
                            dataValue
                        }, index);
                }

                index++;
            }
        }

        /// <summary>
        /// Cuts each series down to one value. For the XY plot types, when the second value is not
        /// empty, the leading value is removed first so the pick below does not land on it.
        /// </summary>
        internal static void PrepareSingleValueSeries(this ChartBuildContext context)
        {
            bool isXYChart = IsXYChart(context.Plot.Type);

            var index = 0;
            foreach (var series in context.Plot.DataSeries)
            {
                var values = series.Values;

                if (isXYChart && values.Count > 1 && !values[1].Value.IsNullOrEmpty())
                {
                    context.RemoveValuesAt(index, 0);
                }

                // A series with no values gets a placeholder; for example, the first series gets
                // "Series0".
                if (values.Count == 0)
                {
                    context.AddValues(
                        new Collection<DataValue>
                        {
                            new DataValue
                            {
                                Value = $"Series{index}",
                            }
                        }, index);
                }
                else
                {
                    // Otherwise the first non-empty value is kept and the rest are dropped; if
                    // every value is empty, the same placeholder is used. For example, the values
                    // [empty, "Sales"] become just ["Sales"].
                    var dataValue = values.Where(x => !x.Value.IsNullOrEmpty()).FirstOrDefault() ?? new DataValue() { Value = $"Series{index}" };
                    context.ClearValues(index);
                    context.AddValues(new List<DataValue>() { dataValue }, index);
                }

                index++;
            }
        }

        /// <summary>
        /// Null or empty series are skipped, but they still advance the index, so the index keeps
        /// matching the series position that the context edits.
        /// </summary>
        internal static void PrepareMultiValueSeries(this ChartBuildContext context, int minCount)
        {
            int index = 0;

            foreach (var dataSeries in context.Plot.DataSeries)
            {
                var dataValues = dataSeries.Values;

                if (dataValues != null && dataValues.Count > 0)
                {
                    var dataCollection = CreateMultipleValues(context.Plot.Type, dataValues, index, minCount);
                    context.ClearValues(index);
                    context.AddValues(dataCollection, index);
                }

                index++;
            }
        }

        /// <summary>
        /// The slots depend on minCount. A minCount of 2 gives Lower and Upper, 3 gives High, Low
        /// and Close, 4 gives High, Low, Open and Close, and any other count gives an empty list.
        /// Slot i takes its caption and value from the existing value at position i, and values
        /// past the last slot are dropped. A missing caption becomes the slot name plus the series
        /// index, such as "Upper1". Lower, Upper, High and Low values fall back to that same name,
        /// but Open and Close values fall back to an empty expression.
        /// </summary>
        internal static Collection<DataValue> CreateMultipleValues(PlotType type, DataValueCollection dataValues, int seriesIndex, int minCount)
        {
            var result = new Collection<DataValue>();

            if (minCount == 2)
            {
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 0, $"Lower{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 0, $"Lower{seriesIndex}"),
                });
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 1, $"Upper{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 1, $"Upper{seriesIndex}"),
                });
            }

            if (minCount == 4)
            {
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 0, $"High{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 0, $"High{seriesIndex}"),
                });
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 1, $"Low{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 1, $"Low{seriesIndex}"),
                });
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 2, $"Open{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 2, ExpressionInfo.EmptyString),
                });
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 3, $"Close{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 3, ExpressionInfo.EmptyString),
                });
            }

            if (minCount == 3)
            {
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 0, $"High{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 0, $"High{seriesIndex}"),
                });
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 1, $"Low{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 1, $"Low{seriesIndex}"),
                });
                result.Add(new DataValue()
                {
                    Caption = GetCaptionExpression(dataValues, 2, $"Close{seriesIndex}"),
                    Value = GetValueExpression(dataValues, 2, ExpressionInfo.EmptyString),
                });
            }

            return result;
        }

        /// <summary>
        /// Returns the caption at the index when that value exists and its caption is set and not
        /// empty. Otherwise it returns the default, which is converted from string to
        /// ExpressionInfo.
        /// </summary>
        internal static ExpressionInfo GetCaptionExpression(DataValueCollection dataValues, int index, string defaultCaption = null)
        {
            var result = dataValues.ElementAtOrDefault(index)?.Caption ?? defaultCaption;
            if (!result.IsEmptyString)
            {
                return result;
            }

            return defaultCaption;
        }

        /// <summary>
        /// Follows the same rule for the Value expression: an index out of range, a null value or
        /// an empty string yields defaultValue.
        /// </summary>
        internal static ExpressionInfo GetValueExpression(DataValueCollection dataValues, int index, ExpressionInfo defaultValue)
        {
            var result = dataValues.ElementAtOrDefault(index)?.Value ?? defaultValue;
            if (!result.IsEmptyString)
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// Radar styling: major grid lines on both axes, the X axis line hidden and the X grid
        /// drawn solid.
        /// </summary>
        internal static void SetUpRadarAxis(Axis axisX, Axis axisY)
        {
            axisY.MajorGrid = true;
            axisX.MajorGrid = true;
            axisX.AxisLine = false;
            axisX.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
        }

        /// <summary>
        /// Returns true only for the six XY plot types listed. PrepareSingleValueSeries uses it to
        /// decide whether to drop a leading value.
        /// </summary>
        internal static bool IsXYChart(PlotType type)
        {
            switch (type)
            {
                case PlotType.XYLine:
                case PlotType.XYArea:
                case PlotType.XYStep:
                case PlotType.XYBubble:
                case PlotType.XYScatter:
                case PlotType.XYHistogram:
                    return true;

                default:
                    return false;
            }
        }
    }
}

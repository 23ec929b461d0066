/*
 * Builds a label string from a bar plot view and series data.
 */
using GrapeCity.DataVisualization.Chart;

internal delegate string LabelFormatter(IBarCartesianPlotView plotView, ICartesianSeriesDataModel dataModel);

using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Provides methods and properties that are frequently used by chart presets
    /// </summary>
    internal class ChartBuildContext
    {
        public Plot Plot { get; }
        public Axis AxisX { get; }
        public Axis AxisY { get; }

        /// <summary>
        /// Constructor of ChartBuildContext
        /// </summary>
        public ChartBuildContext(Plot plot, Axis axisX, Axis axisY)
        {
            Plot = plot;
            AxisX = axisX;
            AxisY = axisY;
        }

        /// <summary>
        /// Clears the Shape legend series group  
        /// </summary>
        public void ClearShapes()
        {
            // A new Action replaces the old one, the field is emptied and the mode returns to
            // Category.
            Plot.ShapeSeries.Action = new PageReportModel.Action();
            Plot.ShapeSeries.Field = ExpressionInfo.EmptyString;
            Plot.ShapeSeries.Mode = LegendMode.Category;
        }

        /// <summary>
        /// Clears the Size legend series group 
        /// </summary>
        public void ClearSizes()
        {
            // Resets the Size legend to a new Action, an empty field and Category mode.
            Plot.SizeSeries.Action = new PageReportModel.Action();
            Plot.SizeSeries.Field = ExpressionInfo.EmptyString;
            Plot.SizeSeries.Mode = LegendMode.Category;
        }

        /// <summary>
        /// Clears the Color legend series group 
        /// </summary>
        public void ClearColor()
        {
            // Resets the Colour legend to a new Action, an empty field and Category mode.
            Plot.ColorSeries.Action = new PageReportModel.Action();
            Plot.ColorSeries.Field = ExpressionInfo.EmptyString;
            Plot.ColorSeries.Mode = LegendMode.Category;
        }

        /// <summary>
        /// Clears the SeriesGroupings
        /// </summary>
        public void ClearSeriesGroupings()
        {
            Plot.SeriesGroupings.Clear();
        }

        /// <summary>
        /// Clears the Category
        /// </summary>
        public void ClearCategory()
        {
            Plot.CategoryGroupings.Clear();
        }

        /// <summary>
        /// Applies <see cref="LegendMode"/>  to the Color Series
        /// </summary>
        /// <param name="mode">Mode to apply to the Color series</param>
        public void ApplyColorLegendMode(LegendMode mode)
        {
            // Sets only the mode; the field and action of the colour legend stay as they are.
            Plot.ColorSeries.Mode = mode;
        }

        /// <summary>
        /// Clears the Values from the <see cref="DataSeries"/>
        /// </summary>
        /// <param name="seriesIndex">Index of the series to be cleared</param>
        public void ClearValues(int seriesIndex)
        {
            // The index is not range checked, so an index outside DataSeries throws; the null
            // check only covers a null entry.
            Plot.DataSeries[seriesIndex]?.Values.Clear();
        }

        /// <summary>
        /// Removes the value at the specified index from  the <see cref="DataSeries"/>
        /// </summary>
        /// <param name="seriesIndex">Index of the series to remove from</param>
        /// <param name="valueIndex">Index of the value to remove</param>
        public void RemoveValuesAt(int seriesIndex, int valueIndex)
        {
            // Neither the series index nor the value index is range checked, so an out of range
            // index throws.
            Plot.DataSeries[seriesIndex]?.Values?.RemoveAt(valueIndex);
        }

        /// <summary>
        /// Adds the collection of values to the specified data series  
        /// </summary>
        /// <param name="values">Values to add to the data series</param>
        /// <param name="seriesIndex">Index of the series</param>
        public void AddValues(IEnumerable<DataValue> values, int seriesIndex = 0)
        {
            // Values are appended after the existing ones; series index 0 is used when none is
            // given.
            Plot.DataSeries[seriesIndex]?.Values?.AddRange(values);
        }

        /// <summary>
        /// Clears the collection of Pointer Lines 
        /// </summary>
        public void ClearPointers()
        {
            Plot.Config.Pointers.Clear();
        }

        /// <summary>
        /// Clears the collection of custom labels 
        /// </summary>
        public void ClearCustomLabels()
        {
            Plot.Config.CustomLabels.Clear();
        }

        /// <summary>
        /// Clears the reference bands
        /// </summary>
        public void ClearReferenceBands()
        {
            // The matching overlays are copied with ToList before removal, because removing items
            // while enumerating the live collection would throw. Only BackgroundReference overlays
            // are removed; other overlay types stay.
            foreach (Overlay overlay in Plot.Config.Overlays.Where(x=> x.Type == OverlayType.BackgroundReference).ToList())
            {
                Plot.Config.Overlays.Remove(overlay);
            }
        }
    }
}

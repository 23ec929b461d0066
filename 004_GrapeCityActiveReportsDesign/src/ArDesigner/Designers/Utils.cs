/*
 * Repairs cross-references in a chart after its chart areas or series were replaced, so that
 * legends, titles and series point at objects in the chart's current collections. FixReferences
 * makes four passes (legends, titles, series, then each area's wall ranges) and wraps each pass in
 * change notifications for the matching property. With snapshots from an earlier Clear, the i-th
 * snapshot is paired with the i-th item and its recorded names are looked up again. Otherwise only
 * references outside the current collections are re-resolved by their own names.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.SectionReportModel;
using ChartControl = GrapeCity.ActiveReports.SectionReportModel.ChartControl;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal class Utils
	{
		private readonly ChartControl _chart;

		/// <summary>
		/// The four descriptors are filled by the ComponentChangeService getter, so FixReferences
		/// reads that property before raising any notification.
		/// </summary>
		private IComponentChangeService _componentChangeService;
		private PropertyDescriptor _pdSeries;
		private PropertyDescriptor _pdChartAreas;
		private PropertyDescriptor _pdLegends;
		private PropertyDescriptor _pdTitles;

		internal Utils(ChartControl chart) => _chart = chart;

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if (_componentChangeService == null)
				{
					_pdSeries = TypeDescriptor.GetProperties(_chart)["Series"];
					_pdLegends = TypeDescriptor.GetProperties(_chart)["Legends"];
					_pdChartAreas = TypeDescriptor.GetProperties(_chart)["ChartAreas"];
					_pdTitles = TypeDescriptor.GetProperties(_chart)["Titles"];

					IComponent component = _chart;
					if (component != null)
					{
						_componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return _componentChangeService;
			}
		}

		internal void
			FixReferences(ChartControl chart, object[] seriesObjects, object[] legendObjects, object[] titleObjects)
		{
			// The chart argument drives the walk, while notifications name _chart from the
			// constructor. Every caller shown passes the control this Utils was built with.
			var changeService = ComponentChangeService;

			// Fix up the references in the legends
			changeService?.OnComponentChanging(_chart, _pdLegends);
			int legendI = 0;
			foreach (Legend legend in chart.Legends)
			{
				// && binds tighter than ||, so the block runs when the dock area is set but absent
				// from the chart, or whenever snapshots were supplied.
				if (legend.DockArea != null && !chart.ChartAreas.Contains(legend.DockArea) ||
				    legendObjects != null)
				{
					// Grab the chart area of the original legend
					if (legendObjects != null && legendI < legendObjects.Length)
					{
						// Pairing is by position: legend 0 takes the dock area name of snapshot 0.
						// If that snapshot was docked to an area named "Main" and the chart now
						// holds a new area named "Main", the legend moves onto the new object. If
						// no area has that name, the legend keeps its current reference.
						ChartArea chartArea = ((Legend)legendObjects[legendI]).DockArea;
						if (chartArea != null)
						{
							ChartArea foundChartArea = chart.ChartAreas[chartArea.Name];
							if (foundChartArea != null) legend.DockArea = foundChartArea;
						}
					}
					else if (legend.DockArea != null)
					{
						// When there is no usable snapshot (none supplied, or more legends than
						// snapshots), the legend's own dock area name is looked up, which swaps a
						// stale area for the current one of the same name.
						ChartArea foundChartArea = chart.ChartAreas[legend.DockArea.Name];
						if (foundChartArea != null) legend.DockArea = foundChartArea;
					}
				}
				// The counter advances for every legend, including skipped ones, which keeps the
				// pairing with the snapshots aligned.
				legendI++;
			}
			changeService?.OnComponentChanged(_chart, _pdLegends, null, null);

			// Fix up the references in the titles
			changeService?.OnComponentChanging(_chart, _pdTitles);
			int titleI = 0;
			foreach (Title t in chart.Titles)
			{
				// Titles follow the same rule as legends and are matched to title snapshots by
				// position.
				if (t.DockArea != null && !chart.ChartAreas.Contains(t.DockArea) || titleObjects != null)
				{
					// Grab the chart area of the original title
					if (titleObjects != null && titleI < titleObjects.Length)
					{
						ChartArea chartArea = ((Title)titleObjects[titleI]).DockArea;
						if (chartArea != null)
						{
							ChartArea foundChartArea = chart.ChartAreas[chartArea.Name];
							if (foundChartArea != null) t.DockArea = foundChartArea;
						}
					}
					else if (t.DockArea != null)
					{
						ChartArea foundChartArea = chart.ChartAreas[t.DockArea.Name];
						if (foundChartArea != null) t.DockArea = foundChartArea;
					}
				}
				titleI++;
			}
			changeService?.OnComponentChanged(_chart, _pdTitles, null, null);

			// Fix up the references in the series
			changeService?.OnComponentChanging(_chart, _pdSeries);
			int seriesI = 0;
			foreach (Series series in chart.Series)
			{
				if (series.ChartArea != null && !chart.ChartAreas.Contains(series.ChartArea) || seriesObjects != null)
				{
					// Grab the name of the original series' chart area
					string seriesChartAreaName = null;
					AxisBase axisX = null;
					AxisBase axisY = null;
					// The is Series check and the non-null chart area guard make an incomplete
					// snapshot fall back to the series' own chart area.
					if (seriesObjects != null && seriesI < seriesObjects.Length && seriesObjects[seriesI] is Series &&
					    ((Series)seriesObjects[seriesI]).ChartArea != null)
					{
						Series tempSeries = (Series)seriesObjects[seriesI];
						seriesChartAreaName = tempSeries.ChartArea.Name;
						axisX = tempSeries.AxisX;
						axisY = tempSeries.AxisY;
					}
					else if (series.ChartArea != null)
					{
						seriesChartAreaName = series.ChartArea.Name;
						axisX = series.AxisX;
						axisY = series.AxisY;
					}
					else
					{
						// A series with no chart area in either place is skipped, and its legend
						// is not repaired. The counter is still advanced, so later series stay
						// paired with their own snapshots.
						seriesI++;
						continue;
					}

					ChartArea chartArea = chart.ChartAreas[seriesChartAreaName];
					if (chartArea != null)
					{
						series.ChartArea = chartArea;
						// An axis is re-resolved by name on the new area's Axes only when that
						// collection does not already contain it.
						if (axisX != null && !series.ChartArea.Axes.Contains(axisX))
							series.AxisX = series.ChartArea.Axes[axisX.Name];
						if (axisY != null && !series.ChartArea.Axes.Contains(axisY))
							series.AxisY = series.ChartArea.Axes[axisY.Name];
					}
				}

				// Legends are repaired after the chart area, in the same order: snapshot first,
				// the series' own legend name second.
				if (series.Legend != null && !chart.Legends.Contains(series.Legend) ||
				    seriesObjects != null)
				{
					// Grab the legend of the original series
					if (seriesObjects != null && seriesI < seriesObjects.Length &&
					    ((Series)seriesObjects[seriesI]).Legend != null)
					{
						Legend foundLegend =
							chart.Legends[((Series)seriesObjects[seriesI]).Legend.Name];
						if (foundLegend != null) series.Legend = foundLegend;
					}
					else if (series.Legend != null)
					{
						Legend foundLegend = chart.Legends[series.Legend.Name];
						if (foundLegend != null) series.Legend = foundLegend;
					}
				}
				seriesI++;
			}
			changeService?.OnComponentChanged(_chart, _pdSeries, null, null);


			changeService?.OnComponentChanging(_chart, _pdChartAreas);

			// This pass only re-points wall range axes that are missing from their area's own Axes
			// collection.
			foreach (ChartArea chartArea in chart.ChartAreas)
			{
				foreach (WallRange wallRange in chartArea.WallRanges)
				{
					AxisBase axis = wallRange.PrimaryAxis;
					if (wallRange.PrimaryAxis != null && !chartArea.Axes.Contains(axis))
					{
						AxisBase foundAxis = chartArea.Axes[axis.Name];
						if (foundAxis != null) wallRange.PrimaryAxis = foundAxis;
					}

					// Walking backwards lets RemoveAt drop an entry without shifting the ones
					// still to visit. With three adjacent axes, --i yields 2, 1, 0.
					int i = wallRange.AdjacentAxes.Count;
					while (--i >= 0)
					{
						axis = wallRange.AdjacentAxes[i];
						if (!chartArea.Axes.Contains(axis))
						{
							AxisBase foundAxis = chartArea.Axes[axis.Name];
							// A matching name replaces the axis in place; with no match, the axis
							// is removed from the wall range.
							if (foundAxis != null)
								wallRange.AdjacentAxes[i] = foundAxis;
							else
								wallRange.AdjacentAxes.RemoveAt(i);
						}
					}
				}
			}

			changeService?.OnComponentChanged(_chart, _pdChartAreas, null, null);
		}
	}
}

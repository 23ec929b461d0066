/*
 * Wraps a chart control's chart-area, series and legend collections as IList objects for a
 * design-time editor, and re-binds the references between chart objects after those collections
 * are rebuilt. Each wrapper forwards list operations to the chart's own collection. Add, insert,
 * remove and clear are each wrapped in component-change notifications so the designer records
 * them. Clear first stores clones of every series, legend and title. Later Add(object) and
 * AddRange calls pass those clones to Utils.FixReferences, which points each live object at the
 * chart area, legend or axis that now has the same name, pairing clones with live objects by
 * position. The typed single-item Add overloads do not run that repair.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Re-points legends, titles, series and wall ranges of one chart at the chart areas, legends
	/// and axes the chart currently holds, looking each target up by name.
	/// </summary>
	internal class Utils
	{
		private readonly ChartControl _chart;

		internal Utils(ChartControl a)
		{
			_chart = a;
		}

		/// <summary>
		/// Filled lazily by the ComponentChangeService getter, which also fills the four property
		/// descriptors below. FixReferences reads that getter before touching any descriptor.
		/// </summary>
		private System.ComponentModel.Design.IComponentChangeService _componentChangeService;

		private PropertyDescriptor _pdSeries;

		private PropertyDescriptor _pdChartAreas;

		private PropertyDescriptor _pdLegends;

		private PropertyDescriptor _pdTitles;

		/// <summary>
		/// The descriptors and the service are looked up while the cached service is null. That
		/// means the first call, and every later call for as long as the site returns no change
		/// service.
		/// </summary>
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

					// The service comes from the chart's site, so it is only available while the
					// chart is sited in a designer.
					IComponent component = (IComponent)_chart;
					if (component != null)
					{
						_componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return _componentChangeService;
			}
		}
		/// <summary>
		/// Runs four phases in a fixed order: legends, titles, series, then the wall ranges of each
		/// chart area. Each phase sits inside its own changing/changed pair keyed to the matching
		/// property descriptor. The three arrays are clones taken by a Clear call, or null if no
		/// Clear has run on the calling wrapper. When an array is non-null, every object of that
		/// kind is re-bound from its clone at the same index. When it is null, only references to
		/// objects that are no longer in the chart are re-bound.
		/// </summary>
		internal void FixReferences(ChartControl chart, object[] seriesObjects, object[] legendObjects, object[] titleObjects)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			// Reading the property above is what fills _pdLegends, so it must come before the
			// descriptor is used here.
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdLegends);
			}

			// Update references to the ChartAreas in the Legends

			int index = 0;

			// index pairs each live legend with the clone at the same position in legendObjects.
			foreach (Legend legend in chart.Legends)
			{
				// A legend is revisited when its DockArea is no longer one of the chart's areas,
				// or whenever snapshots exist.
				if ((legend.DockArea != null && !chart.ChartAreas.Contains(legend.DockArea))
					|| legendObjects != null)
				{
					// Example: with 2 legend clones and 3 live legends, legends 0 and 1 take the
					// area name from their clones. Legend 2 falls to the else branch and looks up
					// its own DockArea's name.
					if (legendObjects != null && index < legendObjects.Length)
					{
						ChartArea ca = ((Legend)legendObjects[index]).DockArea;
						// A clone without a DockArea leaves the live legend's DockArea unchanged.
						if (ca != null)
						{
							legend.DockArea = chart.ChartAreas[ca.Name];
						}
					}
					else if (legend.DockArea != null)
					{
						legend.DockArea = chart.ChartAreas[legend.DockArea.Name];
					}
				}
				index++;
			}

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdLegends, null, null);
			}
			// Titles follow exactly the same rules as legends, pairing each live title with the
			// clone at the same index in titleObjects.
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdTitles);
			}

			// Update references to the ChartAreas in the Titles

			index = 0;
			foreach (Title title in chart.Titles)
			{
				if ((title.DockArea != null && !chart.ChartAreas.Contains(title.DockArea))
					|| titleObjects != null)
				{
					if (titleObjects != null && index < titleObjects.Length)
					{
						ChartArea ca = ((Title)titleObjects[index]).DockArea;
						if (ca != null)
						{
							title.DockArea = chart.ChartAreas[ca.Name];
						}
					}
					else if (title.DockArea != null)
					{
						title.DockArea = chart.ChartAreas[title.DockArea.Name];
					}
				}
				index++;
			}

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdTitles, null, null);
			}
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdSeries);
			}

			// Update references to the (ChartArea | Legend) in the Series

			index = 0;

			// For each series, the chart area and both axes are re-bound first, then the legend,
			// sharing one index into seriesObjects.
			foreach (Series series in chart.Series)
			{
				// Fix ChartArea
				if ((series.ChartArea != null && !chart.ChartAreas.Contains(series.ChartArea))
					|| seriesObjects != null)
				{
					// The axes are captured together with the area name, so they are resolved
					// against the area that name now selects.
					AxisBase xAxis;
					AxisBase yAxis;
					string caName;
					// The clone is used only when one exists at this index and it names a chart
					// area. Otherwise the series' own current area is used.
					if (seriesObjects != null && index < seriesObjects.Length && ((Series)seriesObjects[index]).ChartArea != null)
					{
						caName = ((Series)seriesObjects[index]).ChartArea.Name;
						xAxis = ((Series)seriesObjects[index]).AxisX;
						yAxis = ((Series)seriesObjects[index]).AxisY;
					}
					else
					{
						// A series with no area and no usable clone is skipped entirely, including
						// its legend fix.
						if (series.ChartArea == null)
						{
							// index is advanced here because continue bypasses the increment at
							// the end of the loop. Without it, later series would be paired with
							// the wrong clones.
							index++;
							continue;
						}
						caName = series.ChartArea.Name;
						xAxis = series.AxisX;
						yAxis = series.AxisY;
					}
					// Example: if a clone's area was named "Area1", the series is bound to
					// whatever area the chart now holds under "Area1".
					series.ChartArea = chart.ChartAreas[caName];
					// An axis already inside the resolved area is kept. Otherwise the axis of the
					// same name in that area is used.
					if (series.ChartArea != null)
					{
						if (!series.ChartArea.Axes.Contains(xAxis))
						{
							series.AxisX = series.ChartArea.Axes[xAxis.Name];
						}
						if (!series.ChartArea.Axes.Contains(yAxis))
						{
							series.AxisY = series.ChartArea.Axes[yAxis.Name];
						}
					}
					else
					{
						// If the lookup left the series without an area, both axis references are
						// cleared as well.
						series.AxisY = series.AxisX = null;
					}
				}

				// Fix Legend
				if ((series.Legend != null && !chart.Legends.Contains(series.Legend))
					|| seriesObjects != null)
				{
					// Legend re-binding follows the same clone-first, then own-name rule as chart
					// areas. A clone without a legend falls back to the series' current legend.
					if (seriesObjects != null && index < seriesObjects.Length && ((Series)seriesObjects[index]).Legend != null)
					{
						series.Legend = chart.Legends[((Series)seriesObjects[index]).Legend.Name];
					}
					else if (series.Legend != null)
					{
						series.Legend = chart.Legends[series.Legend.Name];
					}
				}
				// This is the single increment for the normal path. It keeps series and clone
				// positions aligned.
				index++;
			}

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdSeries, null, null);
			}
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}

			// Update references to the Axes in the WallRanges

			foreach (ChartArea chartArea in chart.ChartAreas)
			{
				// Wall ranges hold axis references directly, so each one is re-bound against the
				// axes of its own chart area.
				foreach (WallRange wallRange in chartArea.WallRanges)
				{
					// fix referenced primary axis
					AxisBase ab = wallRange.PrimaryAxis;
					// The primary axis is only replaced when the current object is not in this
					// area's Axes.
					if (wallRange.PrimaryAxis != null && !chartArea.Axes.Contains(ab))
					{
						wallRange.PrimaryAxis = chartArea.Axes[ab.Name];
					}
					// fix referenced adjacent axis
					int i = wallRange.AdjacentAxes.Count;

					// The loop walks backwards so RemoveAt does not shift entries that have not
					// been visited yet. Example: with 3 adjacent axes it checks i = 2, 1, 0.
					// Removing index 2 leaves 1 and 0 in place.
					while (--i >= 0)
					{
						ab = wallRange.AdjacentAxes[i];
						if (!chartArea.Axes.Contains(ab))
						{
							// A same-named axis replaces the dangling reference. If no same-named
							// axis exists, the entry is dropped instead.
							if (chartArea.Axes[ab.Name] != null)
							{
								wallRange.AdjacentAxes[i] = chartArea.Axes[ab.Name];
							}
							else
							{
								wallRange.AdjacentAxes.RemoveAt(i);
							}
						}
					}
				}
			}

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}
		}
	}

	/// <summary>
	/// IList facade over the chart's ChartAreas collection, shown in the designer through
	/// ChartAreasEditor.
	/// </summary>
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
	[Editor(typeof(ChartAreasEditor), typeof(UITypeEditor))]
	internal class ChartAreasCollection : IList
	{
		/// <summary>
		/// Set only inside the ComponentChangeService getter. Every mutating method reads that
		/// property first, which is why the descriptor is ready when it is passed on.
		/// </summary>
		private PropertyDescriptor _pdChartAreas;
		private System.ComponentModel.Design.IComponentChangeService _componentChangeService;
		private readonly ChartControl _chart;
		private readonly Utils _utils;

		internal ChartAreasCollection(ChartControl a)
		{
			_chart = a;

			_utils = new Utils(_chart);
		}

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if (_componentChangeService == null)
				{
					_pdChartAreas = TypeDescriptor.GetProperties(_chart)["ChartAreas"];

					IComponent component = (IComponent)_chart;
					if (component != null)
					{
						_componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}

				return _componentChangeService;
			}
		}
		public ChartArea this[string chartAreaName]
		{
			get
			{
				return _chart.ChartAreas[chartAreaName];
			}
		}

		/// <summary>
		/// The typed overload notifies the designer but does not call FixReferences. AddRange
		/// relies on this so it can repair references once, after all items are in.
		/// </summary>
		public int Add(ChartArea a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}

			int result_of_Add = _chart.ChartAreas.Add(a);

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}

			return result_of_Add;
		}

		/// <summary>
		/// An empty or null array does nothing. Otherwise every area is added, then references are
		/// repaired once against the snapshots left by the last Clear.
		/// </summary>
		public void AddRange(ChartArea[] a)
		{
			if (a != null && a.Length != 0)
			{
				foreach (ChartArea chartArea in a)
				{
					Add(chartArea);
				}

				_utils.FixReferences(_chart, _seriesObjects, _legendObjects, _titleObjects);
			}
		}

		[Browsable(false)]
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public int Count
		{
			get
			{
				return _chart.ChartAreas.Count;
			}
		}

		/// <summary>
		/// Only a ChartArea[] target is copied into. Any other array type is left untouched.
		/// </summary>
		public void CopyTo(Array a, int b)
		{
			if (a is ChartArea[])
			{
				_chart.ChartAreas.CopyTo(a as ChartArea[], b);
			}
		}

		[Browsable(false)]
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return (IEnumerator)_chart.ChartAreas.GetEnumerator();
		}

		[Browsable(false)]
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public object this[int index]
		{
			get
			{
				return _chart.ChartAreas[index];
			}
			set
			{
				_chart.ChartAreas[index] = value as ChartArea;
			}
		}
		public void RemoveAt(int a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}
			_chart.ChartAreas.RemoveAt(a);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}
		}

		public void Insert(int a, object b)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}
			_chart.ChartAreas.Insert(a, b as ChartArea);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}
		}

		public void Remove(object a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}
			_chart.ChartAreas.Remove(a as ChartArea);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}
		}

		public bool Contains(object a)
		{
			return _chart.ChartAreas.Contains(a as ChartArea);
		}
		/// <summary>
		/// Clones every series, legend and title before removing the areas. The later adds can then
		/// re-bind those objects, by position, to the new areas that share their old names.
		/// </summary>
		public void Clear()
		{
			_seriesObjects = new object[_chart.Series.Count];

			for (int i = 0; i < _chart.Series.Count; i++)
			{
				_seriesObjects[i] = _chart.Series[i].Clone();
			}
			_legendObjects = new object[_chart.Legends.Count];

			for (int i = 0; i < _chart.Legends.Count; i++)
			{
				_legendObjects[i] = _chart.Legends[i].Clone();
			}
			_titleObjects = new object[_chart.Titles.Count];

			for (int i = 0; i < _chart.Titles.Count; i++)
			{
				_titleObjects[i] = _chart.Titles[i].Clone();
			}

			// The snapshots are taken before the change notifications start, so they reflect the
			// chart before the clear.
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}
			_chart.ChartAreas.Clear();
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}
		}
		public int IndexOf(object a)
		{
			return _chart.ChartAreas.IndexOf(a as ChartArea);
		}
		/// <summary>
		/// Snapshots kept from the most recent Clear. They are null until Clear runs and are never
		/// reset, so each later add reuses them.
		/// </summary>
		private object[] _seriesObjects;
		private object[] _legendObjects;
		private object[] _titleObjects;

		/// <summary>
		/// Each element is cast to ChartArea by the foreach. It then binds to the typed Add, so
		/// FixReferences runs once, after the loop.
		/// </summary>
		public void AddRange(object[] a)
		{
			if (a != null && a.Length != 0)
			{
				foreach (ChartArea chartArea in a)
				{
					Add(chartArea);
				}

				_utils.FixReferences(_chart, _seriesObjects, _legendObjects, _titleObjects);
			}
		}
		/// <summary>
		/// Unlike the typed overload, this one repairs references after every single add, once the
		/// change notification has completed.
		/// </summary>
		public int Add(object a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(_chart, _pdChartAreas);
			}

			int result_of_Add = _chart.ChartAreas.Add(a as ChartArea);

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			}

			_utils.FixReferences(_chart, _seriesObjects, _legendObjects, _titleObjects);

			return result_of_Add;
		}

		[Browsable(false)]
		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
	}

	/// <summary>
	/// IList facade over the chart's Series collection, following the same notification and
	/// snapshot rules as ChartAreasCollection.
	/// </summary>
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
	[Editor(typeof(ComponentlessCollectionEditor), typeof(UITypeEditor))]
	internal class SeriesCollection : IList
	{
		private ChartControl chart;
		private PropertyDescriptor pdSeries;
		private System.ComponentModel.Design.IComponentChangeService componentChangeService;
		private Utils utils;

		internal SeriesCollection(ChartControl a)
		{
			chart = a;
			utils = new Utils(chart);
		}
		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if (componentChangeService == null)
				{
					pdSeries = TypeDescriptor.GetProperties(chart)["Series"];

					IComponent component = (IComponent)chart;
					if (component != null)
					{
						componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return componentChangeService;
			}
		}
		/// <summary>
		/// The scan is linear. When names are duplicated, the first series in collection order is
		/// returned.
		/// </summary>
		public Series this[string seriesName]
		{
			get
			{
				// If there is no series by the name 'seriesName' then it will return null
				foreach (Series s in chart.Series)
				{
					if (s.Name == seriesName)
					{
						return s;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Adds without calling FixReferences. AddRange calls this per item and repairs once at the
		/// end.
		/// </summary>
		public int Add(Series a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdSeries);
			}

			int result_of_Add = chart.Series.Add(a);

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdSeries, null, null);
			}
			return result_of_Add;
		}

		/// <summary>
		/// Adds every series, then re-binds the chart's objects against the snapshots from the last
		/// Clear on this wrapper. Those snapshots are not shared with the other wrappers.
		/// </summary>
		public void AddRange(Series[] a)
		{
			if (a != null && a.Length != 0)
			{
				foreach (Series series in a)
				{
					Add(series);
				}

				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}

		[Browsable(false)]
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public int Count
		{
			get
			{
				return chart.Series.Count;
			}
		}

		public void CopyTo(Array a, int b)
		{
			if (a is Series[])
			{
				chart.Series.CopyTo(a as Series[], b);
			}
		}

		[Browsable(false)]
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return (IEnumerator)chart.Series.GetEnumerator();
		}

		[Browsable(false)]
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public object this[int index]
		{
			get
			{
				return chart.Series[index];
			}
			set
			{
				chart.Series[index] = value as Series;
			}
		}
		public void RemoveAt(int a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdSeries);
			}
			chart.Series.RemoveAt(a);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdSeries, null, null);
			}
		}

		public void Insert(int a, object b)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdSeries);
			}
			chart.Series.Insert(a, b as Series);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdSeries, null, null);
			}
		}

		public void Remove(object a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdSeries);
			}
			chart.Series.Remove(a as Series);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdSeries, null, null);
			}
		}

		public bool Contains(object a)
		{
			return chart.Series.Contains(a as Series);
		}
		
		/// <summary>
		/// Stores clones of every series, legend and title before removing all series. A later add
		/// on this wrapper can then use them to restore area, axis and legend references by
		/// position.
		/// </summary>
		public void Clear()
		{
			seriesObjects = new object[chart.Series.Count];

			for (int i = 0; i < chart.Series.Count; i++)
			{
				seriesObjects[i] = chart.Series[i].Clone();
			}
			legendObjects = new object[chart.Legends.Count];

			for (int i = 0; i < chart.Legends.Count; i++)
			{
				legendObjects[i] = chart.Legends[i].Clone();
			}
			titleObjects = new object[chart.Titles.Count];

			for (int i = 0; i < chart.Titles.Count; i++)
			{
				titleObjects[i] = chart.Titles[i].Clone();
			}

			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdSeries);
			}
			chart.Series.Clear();
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdSeries, null, null);
			}
		}
		public int IndexOf(object a)
		{
			return chart.Series.IndexOf(a as Series);
		}
		/// <summary>
		/// Snapshots from this wrapper's last Clear. They stay null until then and are reused by
		/// every later add.
		/// </summary>
		private object[] seriesObjects;
		private object[] legendObjects;
		private object[] titleObjects;
		public void AddRange(object[] a)
		{
			if (a != null && a.Length != 0)
			{
				foreach (Series series in a)
				{
					Add(series);
				}

				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}
		/// <summary>
		/// Repairs references after each single add, using this wrapper's snapshots.
		/// </summary>
		public int Add(object a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdSeries);
			}

			int result_of_Add = chart.Series.Add(a as Series);

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdSeries, null, null);
			}

			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);

			return result_of_Add;
		}

		[Browsable(false)]
		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
	}

	/// <summary>
	/// IList facade over the chart's Legends collection, following the same notification and
	/// snapshot rules as the other two wrappers.
	/// </summary>
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
	[Editor(typeof(LegendsEditor), typeof(UITypeEditor))]
	internal class LegendsCollection : IList
	{
		private ChartControl chart;
		private PropertyDescriptor pdLegends;
		private System.ComponentModel.Design.IComponentChangeService componentChangeService;
		private Utils utils;

		internal LegendsCollection(ChartControl a)
		{
			chart = a;
			utils = new Utils(chart);
		}

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if (componentChangeService == null)
				{
					pdLegends = TypeDescriptor.GetProperties(chart)["Legends"];

					IComponent component = (IComponent)chart;
					if (component != null)
					{
						componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return componentChangeService;
			}
		}
		/// <summary>
		/// The name lookup is passed straight to the chart's Legends indexer.
		/// </summary>
		public Legend this[string legendName]
		{
			get
			{
				return chart.Legends[legendName];
			}
		}

		public int Add(Legend a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdLegends);
			}

			int result_of_Add = chart.Legends.Add(a);

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdLegends, null, null);
			}
			return result_of_Add;
		}

		public void AddRange(Legend[] a)
		{
			if (a != null && a.Length != 0)
			{
				foreach (Legend legend in a)
				{
					Add(legend);
				}

				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}

		[Browsable(false)]
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public int Count
		{
			get
			{
				return chart.Legends.Count;
			}
		}

		public void CopyTo(Array a, int b)
		{
			if (a is Legend[])
			{
				chart.Legends.CopyTo(a as Legend[], b);
			}
		}

		[Browsable(false)]
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return (IEnumerator)chart.Legends.GetEnumerator();
		}

		[Browsable(false)]
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public object this[int index]
		{
			get
			{
				return chart.Legends[index];
			}
			set
			{
				chart.Legends[index] = value as Legend;
			}
		}
		public void RemoveAt(int a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdLegends);
			}
			chart.Legends.RemoveAt(a);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdLegends, null, null);
			}
		}

		public void Insert(int a, object b)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdLegends);
			}
			chart.Legends.Insert(a, b as Legend);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdLegends, null, null);
			}
		}

		public void Remove(object a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdLegends);
			}
			chart.Legends.Remove(a as Legend);
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdLegends, null, null);
			}
		}

		public bool Contains(object a)
		{
			return chart.Legends.Contains(a as Legend);
		}
		
		/// <summary>
		/// Stores clones of every series, legend and title before removing the legends. Series and
		/// legend DockArea references can then be re-bound by name when legends are added back.
		/// </summary>
		public void Clear()
		{
			seriesObjects = new object[chart.Series.Count];

			for (int i = 0; i < chart.Series.Count; i++)
			{
				seriesObjects[i] = chart.Series[i].Clone();
			}
			legendObjects = new object[chart.Legends.Count];

			for (int i = 0; i < chart.Legends.Count; i++)
			{
				legendObjects[i] = chart.Legends[i].Clone();
			}
			titleObjects = new object[chart.Titles.Count];

			for (int i = 0; i < chart.Titles.Count; i++)
			{
				titleObjects[i] = chart.Titles[i].Clone();
			}

			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdLegends);
			}
			chart.Legends.Clear();
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdLegends, null, null);
			}
		}
		public int IndexOf(object a)
		{
			return chart.Legends.IndexOf(a as Legend);
		}
		private object[] seriesObjects;
		private object[] legendObjects;
		private object[] titleObjects;
		public void AddRange(object[] a)
		{
			if (a != null && a.Length != 0)
			{
				foreach (Legend legend in a)
				{
					Add(legend);
				}

				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}
		/// <summary>
		/// After the notification pair, references across the whole chart are repaired against this
		/// wrapper's snapshots.
		/// </summary>
		public int Add(object a)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = ComponentChangeService;

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanging(chart, pdLegends);
			}

			int result_of_Add = chart.Legends.Add(a as Legend);

			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(chart, pdLegends, null, null);
			}

			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);

			return result_of_Add;
		}

		[Browsable(false)]
		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
	}
}

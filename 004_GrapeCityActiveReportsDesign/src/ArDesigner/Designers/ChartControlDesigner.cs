/*
 * Two IList wrappers expose a chart control's chart areas and series to the design surface, and
 * their list members pass straight through to the chart's own collections. Add, Insert, Remove,
 * RemoveAt and Clear are wrapped in OnComponentChanging and OnComponentChanged calls when the site
 * offers an IComponentChangeService, so the designer sees each edit. Clear first stores clones of
 * every series, legend and title. Later Add(object) or AddRange calls hand those clones to
 * Utils.FixReferences, which rebinds legends, titles and series by name to the objects now in the
 * chart.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.InternalC;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using ChartControl = GrapeCity.ActiveReports.SectionReportModel.ChartControl;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	#region ChartAreasCollection

	/// <summary>
	/// Members read or write _chart.ChartAreas directly rather than a copy, so the only state kept
	/// here is the change service, its property descriptor and the snapshots taken by Clear.
	/// </summary>
	[TypeConverter(typeof(StdCollectionTypeConverter))]
	[Editor(typeof(ChartAreasEditor), typeof(UITypeEditor))]
	internal class ChartAreasCollection : IList
	{
		private readonly ChartControl _chart;

		internal ChartAreasCollection(ChartControl chart)
		{
			_chart = chart;
			_utils = new Utils(_chart);
		}

		/// <summary>
		/// _pdChartAreas is assigned only inside the ComponentChangeService getter, so each
		/// mutating method reads that property before it passes the descriptor to the
		/// notifications.
		/// </summary>
		private PropertyDescriptor _pdChartAreas;
		private IComponentChangeService _componentChangeService;

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				// A null lookup result is not cached, so the site is asked again on every access
				// until a service is found.
				if (_componentChangeService == null)
				{
					_pdChartAreas = TypeDescriptor.GetProperties(_chart)["ChartAreas"];
					IComponent component = _chart;
					if (component != null)
					{
						_componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return _componentChangeService;
			}
		}

		/// <summary>
		/// The name lookup is delegated to the chart's own ChartAreas indexer.
		/// </summary>
		public ChartArea this[string chartAreaName] => _chart.ChartAreas[chartAreaName];

		/// <summary>
		/// This typed overload only raises notifications and does not call FixReferences. That is
		/// why AddRange calls it for each item and repairs references once at the end.
		/// </summary>
		public int Add(ChartArea value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(_chart, _pdChartAreas);
			int index = _chart.ChartAreas.Add(value);
			if (changeService != null)
				changeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
			return index;
		}

		public void AddRange(ChartArea[] value)
		{
			// A null or empty array does nothing, and no reference repair happens.
			if ((value != null) && (value.Length > 0))
			{
				foreach (ChartArea chartArea in value)
					Add(chartArea);
				// Before any Clear the snapshot arrays are null, so FixReferences only re-resolves
				// dock areas, chart areas and legends that point outside the chart's current
				// collections.
				_utils.FixReferences(_chart, _seriesObjects, _legendObjects, _titleObjects);
			}
		}

		[Browsable(false)]
		public bool IsSynchronized => false;

		[Browsable(false)]
		public int Count => _chart.ChartAreas.Count;

		public void CopyTo(Array array, int index)
		{
			// Only a ChartArea[] target is filled; any other array type is left untouched.
			if (array is ChartArea[])
				_chart.ChartAreas.CopyTo(array as ChartArea[], index);
		}

		[Browsable(false)]
		public object SyncRoot => null;

		public IEnumerator GetEnumerator() => _chart.ChartAreas.GetEnumerator();

		[Browsable(false)]
		public bool IsReadOnly => false;

		public object this[int index]
		{
			get => _chart.ChartAreas[index];
			// The setter writes to the chart without change notifications, and a value that is not
			// a ChartArea is stored as null by the as cast.
			set => _chart.ChartAreas[index] = value as ChartArea;
		}

		public void RemoveAt(int index)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(_chart, _pdChartAreas);
			_chart.ChartAreas.RemoveAt(index);
			if (changeService != null)
				changeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
		}

		public void Insert(int index, object value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(_chart, _pdChartAreas);
			_chart.ChartAreas.Insert(index, value as ChartArea);
			if (changeService != null)
				changeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
		}

		public void Remove(object value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(_chart, _pdChartAreas);
			_chart.ChartAreas.Remove(value as ChartArea);
			if (changeService != null)
				changeService.OnComponentChanged(_chart, _pdChartAreas, null, null);
		}

		public bool Contains(object value) => _chart.ChartAreas.Contains(value as ChartArea);

		private readonly Utils _utils;

		// Objects copies of the series, used when representing the series
		//	at design-time.
		private object[] _seriesObjects;
		private object[] _legendObjects;
		private object[] _titleObjects;


		public void Clear()
		{
			// Copy any objects before the original versions
			//	are destroyed.
			_seriesObjects = new object[_chart.Series.Count];
			int i = 0;
			for (; i < _chart.Series.Count; i++)
				_seriesObjects[i] = _chart.Series[i].Clone();
			_legendObjects = new object[_chart.Legends.Count];
			i = 0;
			for (; i < _chart.Legends.Count; i++)
				_legendObjects[i] = _chart.Legends[i].Clone();
			_titleObjects = new object[_chart.Titles.Count];
			i = 0;
			for (; i < _chart.Titles.Count; i++)
				_titleObjects[i] = _chart.Titles[i].Clone();

			IComponentChangeService changeService = ComponentChangeService;
			// Unlike the other edits, this notification names no member (null), which reports a
			// change to the whole chart.
			if (changeService != null)
				changeService.OnComponentChanging(_chart, null);
			_chart.ChartAreas.Clear();
			if (changeService != null)
				changeService.OnComponentChanged(_chart, null, null, null);
		}

		public int IndexOf(object value) => _chart.ChartAreas.IndexOf(value as ChartArea);

		public void AddRange(object[] value)
		{
			if ((value != null) && (value.Length > 0))
			{
				// The foreach casts each element to ChartArea, so every element must be a
				// ChartArea.
				foreach (ChartArea chartArea in value)
					Add(chartArea);
				_utils.FixReferences(_chart, _seriesObjects, _legendObjects, _titleObjects);
			}
		}
		/// <summary>
		/// This overload repairs references after each single addition. When snapshots exist from a
		/// prior Clear, each call re-maps every legend, title and series, so items whose area
		/// arrives in a later call get matched once that area exists.
		/// </summary>
		public int Add(object value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(_chart, _pdChartAreas);
			int index = _chart.ChartAreas.Add(value as ChartArea);
			if (changeService != null)
				changeService.OnComponentChanged(_chart, _pdChartAreas, null, null);

			_utils.FixReferences(_chart, _seriesObjects, _legendObjects, _titleObjects);
			return index;
		}

		[Browsable(false)]
		public bool IsFixedSize => false;
	}

	#endregion

	#region SeriesCollection

	/// <summary>
	/// This wrapper does the same over chart.Series, edited through ComponentlessCollectionEditor.
	/// It keeps its own snapshots, separate from those of ChartAreasCollection.
	/// </summary>
	[TypeConverter(typeof(StdCollectionTypeConverter))]
	[Editor(typeof(ComponentlessCollectionEditor), typeof(UITypeEditor))]
	internal class SeriesCollection : IList
	{
		private ChartControl chart;

		internal SeriesCollection(ChartControl chart)
		{
			this.chart = chart;
			utils = new Utils(this.chart);
		}

		private PropertyDescriptor pdSeries;
		private IComponentChangeService componentChangeService;

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if (componentChangeService == null)
				{
					this.pdSeries = TypeDescriptor.GetProperties(chart)["Series"];
					IComponent component = chart;
					if (component != null)
					{
						componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return componentChangeService;
			}
		}

		/// <summary>
		/// A linear scan returns the first series whose Name equals seriesName, or null when none
		/// matches.
		/// </summary>
		public Series this[string seriesName]
		{
			get
			{
				foreach (Series series in chart.Series)
				{
					if (series.Name == seriesName) return series;
				}
				return null;
			}
		}

		/// <summary>
		/// As with chart areas, this typed overload skips FixReferences.
		/// </summary>
		public int Add(Series value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(chart, pdSeries);
			int index = chart.Series.Add(value);
			if (changeService != null)
				changeService.OnComponentChanged(chart, pdSeries, null, null);
			return index;
		}

		public void AddRange(Series[] value)
		{
			if ((value != null) && (value.Length > 0))
			{
				foreach (Series series in value)
					Add(series);
				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}

		[Browsable(false)]
		public bool IsSynchronized => false;

		[Browsable(false)]
		public int Count => chart.Series.Count;

		public void CopyTo(Array array, int index)
		{
			if (array is Series[])
				chart.Series.CopyTo(array as Series[], index);
		}

		[Browsable(false)]
		public object SyncRoot => null;

		public IEnumerator GetEnumerator() => chart.Series.GetEnumerator();

		[Browsable(false)]
		public bool IsReadOnly => false;

		public object this[int index]
		{
			get => chart.Series[index];
			// The setter does not raise change notifications, and a non-Series value is stored as
			// null.
			set => chart.Series[index] = value as Series;
		}

		public void RemoveAt(int index)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(chart, pdSeries);
			chart.Series.RemoveAt(index);
			if (changeService != null)
				changeService.OnComponentChanged(chart, pdSeries, null, null);
		}

		public void Insert(int index, object value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(chart, pdSeries);
			chart.Series.Insert(index, value as Series);
			if (changeService != null)
				changeService.OnComponentChanged(chart, pdSeries, null, null);
		}

		public void Remove(object value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(chart, pdSeries);
			chart.Series.Remove(value as Series);
			if (changeService != null)
				changeService.OnComponentChanged(chart, pdSeries, null, null);
		}

		public bool Contains(object value) => chart.Series.Contains(value as Series);

		private Utils utils;

		// Objects copies of the series, used when representing the series
		//	at design-time.
		private object[] seriesObjects;
		private object[] legendObjects;
		private object[] titleObjects;

		public void Clear()
		{
			// Copy any objects before the original versions
			//	are destroyed.
			seriesObjects = new object[chart.Series.Count];
			int i = 0;
			for (; i < chart.Series.Count; i++)
				seriesObjects[i] = chart.Series[i].Clone();
			legendObjects = new object[chart.Legends.Count];
			i = 0;
			for (; i < chart.Legends.Count; i++)
				legendObjects[i] = chart.Legends[i].Clone();
			titleObjects = new object[chart.Titles.Count];
			i = 0;
			for (; i < chart.Titles.Count; i++)
				titleObjects[i] = chart.Titles[i].Clone();

			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(chart, pdSeries);
			chart.Series.Clear();
			if (changeService != null)
				changeService.OnComponentChanged(chart, pdSeries, null, null);
		}

		public int IndexOf(object value) => chart.Series.IndexOf(value as Series);

		public void AddRange(object[] value)
		{
			if ((value != null) && (value.Length > 0))
			{
				foreach (Series series in value)
					Add(series);
				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}
		public int Add(object value)
		{
			IComponentChangeService changeService = ComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanging(chart, pdSeries);
			int index = chart.Series.Add(value as Series);
			if (changeService != null)
				changeService.OnComponentChanged(chart, pdSeries, null, null);

			// Re-adding series after Clear lets FixReferences point the i-th series at the chart
			// area, axes and legend recorded in the i-th snapshot.
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			return index;
		}

		[Browsable(false)]
		public bool IsFixedSize => false;
	}

	#endregion

}

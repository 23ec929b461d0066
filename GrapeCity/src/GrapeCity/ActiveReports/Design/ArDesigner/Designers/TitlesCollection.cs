/*
 * Design-time list over a chart's Titles collection, edited through the property grid's collection
 * editor. Every read and write is forwarded to chart.Titles. Add, Insert, Remove, RemoveAt and
 * Clear wrap the change in OnComponentChanging/OnComponentChanged for the chart's Titles property
 * so the designer is notified. Clear snapshots clones of all series, legends and titles before
 * emptying the list, and Add(object) and AddRange pass those snapshots to Utils.FixReferences
 * after adding.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.InternalC;
using GrapeCity.ActiveReports.SectionReportModel;
namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[TypeConverter(typeof(StdCollectionTypeConverter))]
	[Editor(typeof(ComponentlessCollectionEditor), typeof(UITypeEditor))]
	internal class TitlesCollection : IList, ICollection, IEnumerable
	{
		private ChartControl chart;
		private PropertyDescriptor pdTitles;
		private System.ComponentModel.Design.IComponentChangeService componentChangeService;
		private Utils utils;
		/// <summary>
		/// Clone snapshots taken by Clear; they stay null until Clear has run, and are handed to
		/// FixReferences by Add(object) and AddRange.
		/// </summary>
		private Object[] seriesObjects;
		private Object[] legendObjects;
		private Object[] titleObjects;

		internal TitlesCollection(ChartControl chartControl)
		{
			chart = chartControl;
			utils = new Utils(chart);
		}

		internal System.ComponentModel.Design.IComponentChangeService ComponentChangeService {
			get {
				if(componentChangeService == null)
				{
					// pdTitles is resolved only here, so every mutator reads
					// ComponentChangeService before passing pdTitles to the service.
					pdTitles = TypeDescriptor.GetProperties(chart)["Titles"];
					// The chart itself, viewed as IComponent. The service comes from its Site and
					// is cached; if the lookup yields null, it is retried on the next access.
					IComponent site = chart;
					if(site != null)
						componentChangeService = site.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
				}
				return componentChangeService;
			}
		}

		public GrapeCity.ActiveReports.Chart.Title this[string titleName]
		{
			get { return chart.Titles[titleName]; }
		}

		public int Add(GrapeCity.ActiveReports.Chart.Title title)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = this.ComponentChangeService;
			if(componentChangeService != null)
				componentChangeService.OnComponentChanging(chart, pdTitles);
			// Unlike Add(object), this overload does not call FixReferences.
			int num = chart.Titles.Add(title);
			if(componentChangeService != null)
				componentChangeService.OnComponentChanged(chart, pdTitles, null, null);
			return num;
		}

		public void AddRange(GrapeCity.ActiveReports.Chart.Title[] titles)
		{
			// A null or empty array does nothing, not even FixReferences.
			if(titles != null && titles.Length > 0)
			{
				foreach(GrapeCity.ActiveReports.Chart.Title title in titles)
					Add(title);
				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}

		[Browsable(false)]
		public bool IsSynchronized
		{
			get {
				return false;
			}
		}

		[Browsable(false)]
		public int Count
		{
			get { return chart.Titles.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			// Only arrays typed as Title[] are filled; any other array is left untouched without
			// an error.
			if((array is GrapeCity.ActiveReports.Chart.Title[]))
				(chart.Titles).CopyTo((array as GrapeCity.ActiveReports.Chart.Title[]), index);
		}

		[Browsable(false)]
		public object SyncRoot
		{
			get {
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return chart.Titles.GetEnumerator();
		}

		[Browsable(false)]
		public bool IsReadOnly
		{
			get {
				return false;
			}
		}

		public object this[int index]
		{
			get
			{
				return chart.Titles[index];
			}
			set
			{
				// A value that isn't a Title is passed on as null by the as cast; unlike the other
				// mutators, no change notifications are raised here.
				chart.Titles[index] = value as GrapeCity.ActiveReports.Chart.Title;
			}
		}

		public void RemoveAt(int index)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = this.ComponentChangeService;
			if(componentChangeService != null)
				componentChangeService.OnComponentChanging(chart, pdTitles);
			chart.Titles.RemoveAt(index);
			if(componentChangeService != null)
				componentChangeService.OnComponentChanged(chart, pdTitles, null, null);
		}

		public void Insert(int index, object value)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = this.ComponentChangeService;
			if(componentChangeService != null)
				componentChangeService.OnComponentChanging(chart, pdTitles);
			(chart.Titles).Insert(index, value as GrapeCity.ActiveReports.Chart.Title);
			if(componentChangeService != null)
				componentChangeService.OnComponentChanged(chart, pdTitles, null, null);
		}

		public void Remove(object value)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = this.ComponentChangeService;
			if(componentChangeService != null)
				componentChangeService.OnComponentChanging(chart, pdTitles);
			chart.Titles.Remove(value as GrapeCity.ActiveReports.Chart.Title);
			if(componentChangeService != null)
				componentChangeService.OnComponentChanged(chart, pdTitles, null, null);
		}

		public bool Contains(object value)
		{
			return chart.Titles.Contains(value as GrapeCity.ActiveReports.Chart.Title);
		}

		public void Clear()
		{
			// The series, legends and titles are cloned before the titles are cleared, so later
			// Add(object) and AddRange calls can give FixReferences the chart's state from before
			// the clear.
			seriesObjects = new object[chart.Series.Count];
			for(int i = 0; i < chart.Series.Count; i++)
				seriesObjects[i] = chart.Series[i].Clone();
			legendObjects = new object[chart.Legends.Count];
			for(int i = 0; i < chart.Legends.Count; i++)
				legendObjects[i] = chart.Legends[i].Clone();
			titleObjects = new object[chart.Titles.Count];
			for(int i = 0; i < chart.Titles.Count; i++)
				titleObjects[i] = chart.Titles[i].Clone();
			System.ComponentModel.Design.IComponentChangeService componentChangeService = this.ComponentChangeService;
			if(componentChangeService != null)
				componentChangeService.OnComponentChanging(chart, pdTitles);
			(chart.Titles).Clear();
			if(componentChangeService != null)
				componentChangeService.OnComponentChanged(chart, pdTitles, null, null);
		}

		public int IndexOf(object value)
		{
			return chart.Titles.IndexOf(value as GrapeCity.ActiveReports.Chart.Title);
		}

		public void AddRange(object[] titles)
		{
			if(titles != null && titles.Length > 0)
			{
				// foreach casts each element to Title, so an element of any other type throws
				// InvalidCastException.
				foreach(GrapeCity.ActiveReports.Chart.Title title in titles)
					Add(title);
				utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			}
		}

		public int Add(object value)
		{
			System.ComponentModel.Design.IComponentChangeService componentChangeService = this.ComponentChangeService;
			if(componentChangeService != null)
				componentChangeService.OnComponentChanging(chart, pdTitles);
			int num = chart.Titles.Add(value as GrapeCity.ActiveReports.Chart.Title);
			if(componentChangeService != null)
				componentChangeService.OnComponentChanged(chart, pdTitles, null, null);
			// Runs after the change notification, with the snapshots from the last Clear, or nulls
			// if Clear has not run.
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			return num;
		}

		[Browsable(false)]
		public bool IsFixedSize
		{
			get {
				return false;
			}
		}
	}
}

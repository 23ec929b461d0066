/*
 * Wraps a chart control's Titles in an IList for the designer, and every read is delegated to
 * chart.Titles. Add, Insert, Remove, RemoveAt and Clear are bracketed by OnComponentChanging and
 * OnComponentChanged for the Titles property. The service and descriptor come lazily from the
 * chart's site. Clear keeps clones of all series, legends and titles. Both AddRange overloads and
 * Add(object) hand those clones to Utils.FixReferences, so titles added after a clear are
 * reconciled with the contents from before it.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using GrapeCity.ActiveReports.Chart;
	using GrapeCity.ActiveReports.SectionReportModel;

	/// <summary>
	/// In the property grid, this collection is converted by StdCollectionTypeConverter and edited
	/// by ComponentlessCollectionEditor.
	/// </summary>
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
	[Editor(typeof(ComponentlessCollectionEditor), typeof(UITypeEditor))]
	internal class TitlesCollection : IList
	{
		private GrapeCity.ActiveReports.SectionReportModel.ChartControl chart;

		/// <summary>
		/// Only the ComponentChangeService getter sets this descriptor, so every mutator fetches
		/// the service before passing the descriptor on.
		/// </summary>
		private PropertyDescriptor pdTitles = null;
		private IComponentChangeService componentChangeService = null;
		GrapeCity.ActiveReports.Design.ArDesigner.Designers.Utils utils;
		/// <summary>
		/// These arrays hold the clones from the last Clear. They remain null until Clear is called
		/// and go to FixReferences unchanged.
		/// </summary>
		private Object[] seriesObjects;
		private Object[] legendObjects;
		private Object[] titleObjects;

		internal TitlesCollection(GrapeCity.ActiveReports.SectionReportModel.ChartControl chart)
		{
			this.chart = chart;
			utils = new GrapeCity.ActiveReports.Design.ArDesigner.Designers.Utils(this.chart);
		}

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				// A missing service leaves the field null, so the site lookup and the descriptor
				// fetch run again on each call.
				if(componentChangeService == null)
				{
					pdTitles = TypeDescriptor.GetProperties(chart)["Titles"];
					IComponent component = chart;
					if (component is IComponent)
					{
						componentChangeService = 
							component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
				return componentChangeService;
			}
		}

		public Title this[string titleName]
		{
			get
			{
				return chart.Titles[titleName];
			}
		}

		/// <summary>
		/// This overload raises the change notifications but skips FixReferences, which lets
		/// AddRange fix references a single time after all titles are in.
		/// </summary>
		public int Add(Title value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdTitles);
			int title = chart.Titles.Add(value);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdTitles, null, null);
			return title;
		}

		public void AddRange(Title[] value)
		{
			// A null or empty array exits before FixReferences.
			if(value == null || value.Length == 0)
				return;
			foreach(Title title in value)
			{
				Add(title);
			}
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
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
				return chart.Titles.Count;
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			// Copying happens only into a Title[]; any other array type is silently ignored.
			if (array is Title[])
				chart.Titles.CopyTo(array as Title[], index);
		}

		[Browsable(false)]
		public object SyncRoot 
		{
			get 
			{
				return null;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return chart.Titles.GetEnumerator();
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
				return chart.Titles[index];
			}
			set
			{
				// A non-Title value becomes null through the as cast, and no change notification
				// is raised here.
				chart.Titles[index] = value as Title;
			}
		}

		public void RemoveAt(int index)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdTitles);
			chart.Titles.RemoveAt(index);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdTitles, null, null);
		}

		public void Insert(int index, object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdTitles);
			chart.Titles.Insert(index, value as Title);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdTitles, null, null);
		}

		public void Remove(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdTitles);
			chart.Titles.Remove(value as Title);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdTitles, null, null);
		}

		public bool Contains(object value)
		{
			return chart.Titles.Contains(value as Title);
		}

		public void Clear()
		{

			// Example: 2 series, 1 legend and 3 titles give arrays of lengths 2, 1 and 3, holding
			// clones made before the titles are removed.
			seriesObjects = new Object[chart.Series.Count];
			for(int i = 0; i < chart.Series.Count; i++)
			{
				seriesObjects[i] = ((GrapeCity.ActiveReports.Chart.Item)(chart.Series[i])).Clone();
			}
			legendObjects = new Object[chart.Legends.Count];
			for(int i = 0; i < chart.Legends.Count; i++)
			{
				legendObjects[i] = ((GrapeCity.ActiveReports.Chart.Item)(chart.Legends[i])).Clone();
			}
			titleObjects = new Object[chart.Titles.Count];
			for(int i = 0; i < chart.Titles.Count; i++)
			{
				titleObjects[i] = ((GrapeCity.ActiveReports.Chart.Item)(chart.Titles[i])).Clone();
			}
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdTitles);
			chart.Titles.Clear();
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdTitles, null, null);
		}

		public int IndexOf(object value)
		{
			return chart.Titles.IndexOf(value as Title);
		}

		public void AddRange(object[] value)
		{
			if(value == null || value.Length == 0)
				return;
			// Each element is cast to Title by the loop, so a non-Title element throws
			// InvalidCastException after earlier ones were added and before FixReferences. The
			// Add(Title) overload is used.
			foreach(Title title in value)
			{
				Add(title);
			}
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
		}

		public int Add(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdTitles);
			// A non-Title value arrives in the chart's collection as null.
			int title = chart.Titles.Add(value as Title);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdTitles, null, null);
			// References are fixed after each single add here, using the clones from the last
			// Clear.
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			return title;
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

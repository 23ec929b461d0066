/*
 * Exposes a chart control's Legends as an IList for design-time editing, and every read goes
 * straight to chart.Legends. Add, Insert, Remove, RemoveAt and Clear wrap their change in
 * OnComponentChanging and OnComponentChanged for the Legends property. The change service and
 * property descriptor are looked up lazily through the chart's site. Clear first stores clones of
 * all series, legends and titles. The AddRange overloads and Add(object) later pass those clones
 * to Utils.FixReferences, so a refill after a clear receives the chart's contents from before the
 * clear.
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
	/// by LegendsEditor.
	/// </summary>
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
	[Editor(typeof(GrapeCity.ActiveReports.Design.ArDesigner.Designers.LegendsEditor), typeof(UITypeEditor))]
	internal class LegendsCollection : IList
	{
		private GrapeCity.ActiveReports.SectionReportModel.ChartControl chart;

		/// <summary>
		/// This descriptor is assigned only inside the ComponentChangeService getter, so it stays
		/// null until that getter has run; each mutator calls the getter before using it.
		/// </summary>
		private PropertyDescriptor pdLegends = null;
		private IComponentChangeService componentChangeService = null;
		private GrapeCity.ActiveReports.Design.ArDesigner.Designers.Utils utils;
		/// <summary>
		/// These three arrays hold the clones captured by the most recent Clear. They are null
		/// until Clear runs and are passed to FixReferences as they are.
		/// </summary>
		private Object[] seriesObjects;
		private Object[] legendObjects;
		private Object[] titleObjects;

		internal LegendsCollection(GrapeCity.ActiveReports.SectionReportModel.ChartControl chart)
		{
			this.chart = chart;
			utils = new GrapeCity.ActiveReports.Design.ArDesigner.Designers.Utils(this.chart);
		}

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				// If the site yields no service, the field stays null, so the lookup and the
				// descriptor fetch repeat on every later call.
				if(componentChangeService == null)
				{
					pdLegends = TypeDescriptor.GetProperties(chart)["Legends"];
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

		public Legend this[string legendName]
		{
			get
			{
				return chart.Legends[legendName];
			}
		}

		/// <summary>
		/// This overload notifies the designer but does not call FixReferences; AddRange depends on
		/// that so references are fixed only once, after the whole batch.
		/// </summary>
		public int Add(Legend value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdLegends);
			int legend = chart.Legends.Add(value);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdLegends, null, null);
			return legend;
		}

		public void AddRange(Legend[] value)
		{
			// A null or empty array returns before FixReferences is reached.
			if(value == null || value.Length == 0)
				return;
			foreach(Legend legend in value)
			{
				Add(legend);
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
				return chart.Legends.Count;
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			// Only a Legend[] is filled; any other array type is left untouched without an error.
			if (array is Legend[])
				chart.Legends.CopyTo(array as Legend[], index);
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
			return chart.Legends.GetEnumerator();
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
				// The as cast stores a non-Legend value as null, and this setter raises no change
				// notifications.
				chart.Legends[index] = value as Legend;
			}
		}

		public void RemoveAt(int index)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdLegends);
			chart.Legends.RemoveAt(index);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdLegends, null, null);
		}

		public void Insert(int index, object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdLegends);
			chart.Legends.Insert(index, value as Legend);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdLegends, null, null);
		}

		public void Remove(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdLegends);
			chart.Legends.Remove(value as Legend);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdLegends, null, null);
		}

		public bool Contains(object value)
		{
			return chart.Legends.Contains(value as Legend);
		}

		public void Clear()
		{

			// Example: with 2 series, 1 legend and 3 titles, the arrays get lengths 2, 1 and 3,
			// filled with clones taken before the legends are cleared.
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
				changeSvc.OnComponentChanging(chart, pdLegends);
			chart.Legends.Clear();
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdLegends, null, null);
		}

		public int IndexOf(object value)
		{
			return chart.Legends.IndexOf(value as Legend);
		}

		public void AddRange(object[] value)
		{
			if(value == null || value.Length == 0)
				return;
			// The typed loop variable casts each element, so a non-Legend element throws
			// InvalidCastException and leaves earlier elements added without FixReferences. Each
			// element goes to the Add(Legend) overload.
			foreach(Legend legend in value)
			{
				Add(legend);
			}
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
		}

		public int Add(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;
			if (changeSvc != null)
				changeSvc.OnComponentChanging(chart, pdLegends);
			// The as cast passes a non-Legend value on as null.
			int legend = chart.Legends.Add(value as Legend);
			if (changeSvc != null)
				changeSvc.OnComponentChanged(chart, pdLegends, null, null);
			// Unlike Add(Legend), this overload reconciles references after every single add,
			// using the clones from the last Clear.
			utils.FixReferences(chart, seriesObjects, legendObjects, titleObjects);
			return legend;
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

/*
 * Ordered list of the series that belong to one chart sheet. Write emits each series in insertion
 * order, and Clone deep-copies every series while keeping the same owning chart reference.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class TemplateChartSeriesCollection : ICloneable, IEnumerable
	{
		private ArrayList List = new ArrayList();

		/// <summary>
		/// Clone passes this same reference to the copy; the chart sheet itself is not cloned.
		/// </summary>
		public TemplateChartSheet Chart;

		public TemplateChartSeriesCollection(TemplateChartSheet chart)
		{
			this.Chart = chart;
		}
		#region ICloneable Members

		public TemplateChartSeries Add(TemplateChartSeries series)
		{
			List.Add(series);
			// Returns its argument, so a caller can add and then set up the series in one
			// expression.
			return series;
		}

		public TemplateChartSeries this[int index]
		{
			// The as-cast gives null for a non-series element, but an index outside the list still
			// throws.
			get { return List[index] as TemplateChartSeries; }
		}

		public void Write(BiffWriteContext context)
		{
			foreach(TemplateChartSeries i in List)
				i.Write(context);
		}

		public object Clone()
		{
			TemplateChartSeriesCollection result = new TemplateChartSeriesCollection(this.Chart);
			foreach(TemplateChartSeries i in List)
				result.Add((TemplateChartSeries)i.Clone());
			return result;
		}

		#endregion

		#region IEnumerable Members

		public int Count
		{
			get 
			{ 
				return List.Count; 
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return List.GetEnumerator();
		}

		#endregion
	}
}

using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Series are written in the order they were added.
	/// </summary>
	internal class ChartSeriesCollection : ICloneable, IEnumerable
	{
		private ArrayList List = new ArrayList();

		public ChartSheet Chart;

		public ChartSeriesCollection(ChartSheet chart)
		{
			this.Chart = chart;
		}
		#region ICloneable Members

		public ChartSeries Add(ChartSeries series)
		{
			List.Add(series);
			return series;
		}

		public ChartSeries this[int index]
		{
			// An index out of range throws ArgumentOutOfRangeException.
			get { return List[index] as ChartSeries; }
		}

		public void Write(BiffWriteContext context)
		{
			foreach(ChartSeries i in List)
				i.Write(context);
		}

		public object Clone()
		{
			// The clone keeps the same Chart reference but gets copies of every series.
			ChartSeriesCollection result = new ChartSeriesCollection(this.Chart);
			foreach(ChartSeries i in List)
				result.Add((ChartSeries)i.Clone());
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

using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of ChartSeries.
	/// </summary>
	[Serializable]
	public sealed class SeriesGroupingCollection : System.Collections.ObjectModel.Collection<SeriesGrouping>
	{
		/// <summary>
		/// Adds a range of items to the collection.
		/// </summary>
		/// <param name="collection">Items to be added.</param>
		public void AddRange(IEnumerable<SeriesGrouping> collection)
		{
			// A null source adds nothing and does not throw.
			if (collection == null)
				return;
			foreach (var item in collection)
			{
				Add(item);
			}
		}
	}
}

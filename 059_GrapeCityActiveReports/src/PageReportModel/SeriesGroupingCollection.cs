using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents an RDL &lt;X|YGroupings> property collection.
	/// </summary>
	[System.Serializable]
	public sealed class SeriesGroupingCollection : System.Collections.ObjectModel.Collection<GrapeCity.ActiveReports.PageReportModel.SeriesGrouping>
	{
		/// <summary>
		/// Adds a range of objects to the end of a <see cref="GrapeCity.ActiveReports.PageReportModel.SeriesGroupingCollection"/>.
		/// </summary>
		/// <param name="collection">
		/// An <see cref="System.Collections.Generic.IEnumerable{T}"/> containing a range of <see cref="GrapeCity.ActiveReports.PageReportModel.SeriesGrouping"/>
		/// items to add.
		/// </param>
		public void AddRange(IEnumerable<SeriesGrouping> collection)
		{
			// A null argument is ignored instead of throwing.
			if (collection == null)
				return;
			foreach (var item in collection)
				this.Add(item);
		}
	}
}

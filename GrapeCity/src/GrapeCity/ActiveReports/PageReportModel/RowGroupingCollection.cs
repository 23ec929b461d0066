using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of row groupings.
	/// </summary>
	[Serializable]
	public sealed class RowGroupingCollection : ItemCollection<RowGrouping>
	{
		/// <summary>
		/// The internal constructor makes Create the only public way to get an instance.
		/// </summary>
		internal RowGroupingCollection()
		{
		}

		/// <summary>
		/// Creates new instance.
		/// </summary>
		/// <returns>A new collection</returns>
		public static RowGroupingCollection Create()
		{
			return new RowGroupingCollection();
		}
	}
}

using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Provides a collection of <see cref="GrapeCity.ActiveReports.PageReportModel.RowGrouping"/> instances.
	/// </summary>
	[Serializable]
	public sealed class RowGroupingCollection : ItemCollection<GrapeCity.ActiveReports.PageReportModel.RowGrouping>
	{
		/// <summary>
		/// The constructor is internal, so outside code creates instances through Create.
		/// </summary>
		internal RowGroupingCollection()
		{
		}

		public static RowGroupingCollection Create()
		{
			return new RowGroupingCollection();
		}
	}
}

using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a collection of table grops.
	/// </summary>
	[Serializable]
	public sealed class TableGroupCollection : ItemCollection<TableGroup>
	{
		/// <summary>
		/// The internal constructor means only this assembly creates group collections.
		/// </summary>
		internal TableGroupCollection() 
		{
		}
	}
}

using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a collection of table cells.
	/// </summary>
	[Serializable]
	public sealed class TableCellCollection : ItemCollection<TableCell>
	{
		/// <summary>
		/// The internal constructor means only this assembly creates cell collections.
		/// </summary>
		internal TableCellCollection() 
		{
			
		}
	}
}

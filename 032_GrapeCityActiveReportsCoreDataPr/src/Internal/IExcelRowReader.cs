using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal
{
	/// <summary>
	/// Base interface for all row enumerators
	/// </summary>
	internal interface IExcelRowReader : IEnumerator<object[]>
	{
		/// <summary>
		/// Contains calculated schema for the source row enumerator
		/// </summary>
		ColumnInfo[] Schema { get; }
	}
}

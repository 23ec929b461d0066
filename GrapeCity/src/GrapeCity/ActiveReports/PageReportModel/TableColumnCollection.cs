using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a collection of table columns.
	/// </summary>
	[Serializable]
	public sealed class TableColumnCollection : Collection<TableColumn>
	{
		/// <summary>
		/// Initializes a new instance of TableColumnCollection.
		/// </summary>
		public TableColumnCollection()
		{

		}

		/// <summary>
		/// Adds the elements of the specified collection to the end of the collection.
		/// </summary>
		/// <param name="collection">The collection whose elements should be added to the end of the collection.</param>
		public void AddRange( IEnumerable<TableColumn> collection )
		{
			// A null source is ignored rather than throwing, so AddRange(null) leaves the
			// collection unchanged.
			if ( collection == null )
				return;

			// Items go through Add one at a time, so any per-item handling in Collection<T> runs
			// for each of them.
			foreach ( TableColumn item in collection )
			{
				Add( item );
			}
		}
	}
}

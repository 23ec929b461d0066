/*
 * Keeps DataValue entries in an ordered list and adds a helper that appends many items at once.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using GrapeCity.ActiveReports.Rdl.Validation;

	[Serializable]
	public sealed class DataValueCollection : Collection<DataValue>
	{
		public DataValueCollection()
		{
		}

		public void AddRange(IEnumerable<DataValue> collection)
		{
			// A null source adds nothing instead of throwing. Items go through Add one at a time,
			// in the order they are enumerated.
			if (collection is null)
				return;

			foreach (var item in collection)
			{
				Add(item);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Collection of <see cref="CategoryGrouping"/>.
	/// </summary>
	[Serializable]
	public sealed class CategoryGroupingCollection : Collection<CategoryGrouping>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryGroupingCollection"/> class.
		/// </summary>
		public CategoryGroupingCollection()
		{
		}

		/// <inheritdoc cref="ListBase.AddRange(IEnumerable{CategoryGrouping})"/>
		public void AddRange(IEnumerable<CategoryGrouping> collection)
		{
			// A null sequence is ignored rather than throwing, so callers can pass optional
			// collections directly.
			if (collection == null)
				return;
			foreach (var item in collection)
			{
				// Items go through Add one at a time, so any Collection overrides of item
				// insertion run for each item.
				Add(item);
			}
		}
	}
}

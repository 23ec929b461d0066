/*
 * Serves as a filters provider whose owner, descriptor and list are all assigned by the caller.
 * SynchronizeFilters replaces the list's contents and passes the list to an optional callback.
 * Update runs an optional action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using Action = System.Action;
	internal sealed class FiltersPropertyProvider : IFiltersPropertyProvider
	{
		public Action UpdateAction;
		private readonly Action<IList<Filter>> _synchronizeFilters;

		public FiltersPropertyProvider()
		{
		}

		public FiltersPropertyProvider(Action<IList<Filter>> synchronizeFilters)
		{
			_synchronizeFilters = synchronizeFilters;
		}

		public IComponent Owner { get; set; }

		public PropertyDescriptor PropertyDescriptor { get; set; }

		public IList<Filter> Filters { get; set; }

		public void SynchronizeFilters(IEnumerable<Filter> filters)
		{
			// Filters must be assigned before this call. The list is cleared and refilled in
			// place, so any other holder of the same list sees the new items.
			Filters.Clear();
			foreach (var filter in filters)
			{
				Filters.Add(filter);
			}

			_synchronizeFilters?.Invoke(Filters);
		}

		public void Update() => UpdateAction?.Invoke();
	}
}

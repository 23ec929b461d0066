/*
 * Holds report filters as a bindable list of DesignFilter wrappers, one per model Filter given to
 * the constructor. New rows get a fresh empty Filter, and editing, removing and adding are all
 * switched on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using Filter = GrapeCity.ActiveReports.PageReportModel.Filter;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignFiltersCollection : BindingList<DesignFilter>
	{
		private readonly string _dataSetName;

		public DesignFiltersCollection(IList<Filter> filters)
		{
			AllowEdit = AllowRemove = AllowNew = true;
			foreach (var filter in filters)
			{
				Add(CreateFilter(filter));
			}
		}

		protected override object AddNewCore()
		{
			// Each new row wraps a newly built Filter that is not yet in the model's filter list.
			var newItem = CreateFilter(new Filter());
			Add(newItem);
			return newItem;
		}

		public DesignFilter CreateFilter(Filter filter)
		{
			return new DesignFilter(filter);
		}
	}
}

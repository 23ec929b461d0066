/*
 * Wraps each report filter in a DesignFilter and keeps the wrappers in a binding list that allows
 * adding, editing and removing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignFiltersCollection : BindingList<DesignFilter>
	{
		private readonly string _dataSetName;

		public DesignFiltersCollection(IList<Filter> filters)
		{
			AllowRemove = AllowEdit = AllowNew = true;

			foreach (var filter in filters)
			{
				Add(CreateFilter(filter));
			}
		}

		/// <summary>
		/// A new row starts from a new Filter and is appended to this list only, not to the filter
		/// list given to the constructor.
		/// </summary>
		protected override object AddNewCore()
		{
			var itm = CreateFilter(new Filter());
			Add(itm);
			return itm;
		}

		public DesignFilter CreateFilter(Filter filter)
		{
			return new DesignFilter(filter);
		}
	}
}

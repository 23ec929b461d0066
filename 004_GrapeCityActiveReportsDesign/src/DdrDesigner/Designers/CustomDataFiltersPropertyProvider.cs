/*
 * Exposes the filter list held in a custom report item's custom data through the filters provider
 * contract, reading it from the item on each access.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CustomDataFiltersPropertyProvider : IFiltersPropertyProvider
	{
		private const string FiltersName = "Filters";
		private readonly CustomReportItem _reportItem;

		public CustomDataFiltersPropertyProvider(CustomReportItem reportItem)
		{
			_reportItem = reportItem;
		}

		public IComponent Owner => _reportItem;

		/// <summary>
		/// No property descriptor is offered, so callers reach the filters only through the Filters
		/// property below.
		/// </summary>
		public PropertyDescriptor PropertyDescriptor => null;
		public IList<Filter> Filters => _reportItem.CustomData.Filters;

		public void Update()
		{
		}
	}
}

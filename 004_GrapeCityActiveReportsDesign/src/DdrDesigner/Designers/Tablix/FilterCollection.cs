/*
 * Design collection of filter designers over a filter list, filled by passing the list to the base
 * initializer.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class FilterCollection : DesignCollection<Filter, FilterDesigner>
	{
		public FilterCollection(IList<Filter> filters)
		{
			Initialize(filters);
		}
	}
}

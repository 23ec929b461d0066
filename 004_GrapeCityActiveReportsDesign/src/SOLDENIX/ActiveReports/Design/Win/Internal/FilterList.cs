/*
 * A list that wraps each given Filter in its own FilterItem, keeping the input order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class FilterList : List<FilterItem>
	{
		public FilterList(IEnumerable<Filter> filters)
		{
			AddRange(filters.Select(f => new FilterItem(f)));
		}
	}
}

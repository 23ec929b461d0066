/*
 * Plain holder for the rows-layout flag and the per-group header and footer settings.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class RowsLayoutSettings
	{
		internal bool IsRowsLayout { get; set; }
		internal IEnumerable<HeaderFooterGroupSettings> TableGroupings { get; set; }
	}
}

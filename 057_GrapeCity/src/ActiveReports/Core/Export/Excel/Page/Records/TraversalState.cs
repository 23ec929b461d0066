using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, TraversalVisitor): the cells of the page being traversed.
	/// </summary>
	internal sealed class TraversalState
	{
		public Dictionary<ILayoutArea, AreaRenderInfo> CurrentPageMap { get; set; }
	}
}

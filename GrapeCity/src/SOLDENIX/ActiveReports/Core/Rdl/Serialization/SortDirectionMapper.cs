using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Maps the sort direction of a classic chart's sort expression onto the sort of a DV chart
	/// encoding (written from its caller, RdlChartConverter).
	/// </summary>
	internal static class SortDirectionMapper
	{
		public static readonly Dictionary<SortByDirection, SortType> SortByDirectionToDVSortType = new Dictionary<SortByDirection, SortType>
		{
			{ SortByDirection.Asc, SortType.Ascending },
			{ SortByDirection.Ascending, SortType.Ascending },
			{ SortByDirection.Desc, SortType.Descending },
			{ SortByDirection.Descending, SortType.Descending },
		};
	}
}

/*
 * Orders report items by their Top position; if either item is null, the pair counts as equal. A
 * single shared instance is exposed.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportItemTopComparer : IComparer<ReportItem>
	{
		public static ReportItemTopComparer Instance
		{
			get;
			private set;
		}

		static ReportItemTopComparer()
		{
			Instance = new ReportItemTopComparer();
		}

		public int Compare(ReportItem x, ReportItem y)
		{
			if (x != null && y != null)
			{
				return x.Top.CompareTo(y.Top);
			}
			return 0;
		}
	}
}

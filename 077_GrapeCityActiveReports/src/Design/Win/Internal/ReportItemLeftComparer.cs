/*
 * Orders report items by their Left position; if either item is null, the pair counts as equal. A
 * single shared instance is exposed.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportItemLeftComparer : IComparer<ReportItem>
	{
		public static ReportItemLeftComparer Instance
		{
			get;
			private set;
		}

		static ReportItemLeftComparer()
		{
			Instance = new ReportItemLeftComparer();
		}

		public int Compare(ReportItem x, ReportItem y)
		{
			if (x != null && y != null)
			{
				return x.Left.CompareTo(y.Left);
			}
			return 0;
		}
	}
}

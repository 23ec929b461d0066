/*
 * Orders report items by their Top position through one shared instance. If either item is null,
 * the pair compares as equal.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class TopComparer : IComparer<ReportItem>
	{
		public static TopComparer Instance
		{
			get; private set;
		}

		static TopComparer()
		{
			Instance = new TopComparer();
		}

		#region IRITemCompareByTop
		public int Compare(ReportItem x, ReportItem y)
		{
			if (x != null && y != null)
			{
				return x.Top.CompareTo(y.Top);
			}
			return 0;
		}

		#endregion IRITemCompareByTop
	}
}

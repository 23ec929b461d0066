/*
 * Orders report items by their Left position through one shared instance. If either item is null,
 * the pair compares as equal.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class LeftComparer : IComparer<ReportItem>
	{
		public static LeftComparer Instance
		{
			get; private set;
		}

		static LeftComparer()
		{
			Instance = new LeftComparer();
		}

		#region IRITemCompareByLeft

		public int Compare(ReportItem x, ReportItem y)
		{
			if (x != null && y != null)
			{
				return x.Left.CompareTo(y.Left);
			}
			return 0;
		}

		#endregion IRITemCompareByLeft
	}
}

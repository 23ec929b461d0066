/*
 * Orders report items by Top and then by Left, so items are read top to bottom and left to right;
 * equal positions compare as 0.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class ReportItemPositionComparer : IComparer<IReportItem>
	{
		public static readonly ReportItemPositionComparer Default = new ReportItemPositionComparer();

		int IComparer<IReportItem>.Compare(IReportItem x, IReportItem y)
		{
			int num = x.Top.CompareTo(y.Top);
			if (num != 0)
			{
				return num;
			}
			num = x.Left.CompareTo(y.Left);
			return num;
		}
	}
}

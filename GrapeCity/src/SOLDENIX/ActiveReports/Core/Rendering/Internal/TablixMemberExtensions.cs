/*
 * Null-tolerant helpers over a tablix member's header report item, grouping parent expression and
 * visibility toggle. A null member or any missing link yields null or false.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TablixMemberExtensions
	{
		/// <summary>
		/// Get report item of tablix member
		/// </summary> 
		public static ReportItem GetReportItem(this TablixMember a)
		{
			return a?.TablixHeader?.CellContents?.ReportItem;
		}

		/// <summary>
		/// Whether the member's grouping has a non-empty parent expression.
		/// </summary> 
		public static bool IsRecursiveHierarchy(this TablixMember a)
		{
			ExpressionInfo parent = a?.Grouping?.Parent;
			if (parent != null)
			{
				// A parent expression that is only an empty string does not count as recursive.
				return !parent.IsEmptyString;
			}
			return false;
		}

		public static bool IsSelfToggled(this TablixMember a)
		{
			if (a == null)
			{
				return false;
			}
			string text = a.Visibility?.ToggleItem;
			if (text == null)
			{
				// A missing toggle becomes empty, so it matches an absent or unnamed header item.
				text = string.Empty;
			}
			string name = a.GetReportItem()?.Name ?? string.Empty;
			// Comparison ignores case. With no toggle item and no header item, both sides are
			// empty and the result is true.
			return string.Equals(text, name, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}

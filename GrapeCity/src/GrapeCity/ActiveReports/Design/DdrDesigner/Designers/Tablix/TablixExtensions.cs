/*
 * Gathers the cell contents of a tablix into one list: corner cells first, then column-hierarchy
 * headers, then row-hierarchy headers, then body cells. Corner and body cells with null contents
 * are skipped. CollectHierarchyCells walks the nested member trees recursively, appending to the
 * same list that GetCells returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Model;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal static class TablixExtensions
	{
		public static IEnumerable<CellContents> GetCells(this GrapeCity.ActiveReports.PageReportModel.Tablix tablix)
		{
			List<CellContents> list = new List<CellContents>();
			foreach (TablixCornerRow tablixCornerRow in tablix.TablixCorner.TablixCornerRows)
			{
				list.AddRange((from cell in tablixCornerRow.TablixCornerCell
					where cell.CellContents != null
					select cell.CellContents));
			}
			CollectHierarchyCells(tablix.TablixColumnHierarchy.TablixMembers, list);
			CollectHierarchyCells(tablix.TablixRowHierarchy.TablixMembers, list);
			foreach (TablixRow tablixRow in tablix.TablixBody.TablixRows)
			{
				list.AddRange((from cell in tablixRow.TablixCells
					where cell.CellContents != null
					select cell.CellContents));
			}
			return list;
		}

		/// <summary>
		/// Adds the headers of all siblings at this level before descending into each member's
		/// children. So for members A(A1) and B(B1) the order is A, B, A1, B1.
		/// </summary>
		private static void CollectHierarchyCells(TablixItems<TablixMember> members, List<CellContents> list)
		{
			list.AddRange((from member in members
				where member.TablixHeader != null
				select member.TablixHeader.CellContents));
			foreach (TablixMember tablixMember in members)
			{
				TablixExtensions.CollectHierarchyCells(tablixMember.TablixMembers, list);
			}
		}
	}
}

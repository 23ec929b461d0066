/*
 * Gathers the cell contents of a tablix into one flat list in a fixed order: corner cells, then
 * column hierarchy headers, then row hierarchy headers, then body cells. Corner and body cells
 * whose contents are null are skipped, while header cells are reached by recursive descent through
 * nested members.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal static class TablixExtensions
	{
		public static IEnumerable<CellContents> GetCells(this PageReportModel.Tablix tablix)
		{
			List<CellContents> cells = new List<CellContents>();
			// corner cells
			foreach (TablixCornerRow cornerRow in tablix.TablixCorner.TablixCornerRows)
			{
				cells.AddRange(cornerRow.TablixCornerCell.Where(c => c.CellContents != null).Select(c => c.CellContents));
			}
			// header cells
			CollectHierarchyCells(tablix.TablixColumnHierarchy.TablixMembers, cells);
			CollectHierarchyCells(tablix.TablixRowHierarchy.TablixMembers, cells);
			// body cells
			foreach (TablixRow row in tablix.TablixBody.TablixRows)
			{
				cells.AddRange(row.TablixCells.Where(c => c.CellContents != null).Select(c => c.CellContents));
			}
			return cells;
		}

		private static void CollectHierarchyCells(TablixItems<TablixMember> members, List<CellContents> cells)
		{
			// Headers of a whole level are added before any children are visited, so siblings stay
			// together in the list; members with no header add nothing but are still descended
			// into.
			cells.AddRange(members.Where(m => m.TablixHeader != null).Select(m => m.TablixHeader.CellContents));
			foreach (TablixMember member in members)
			{
				CollectHierarchyCells(member.TablixMembers, cells);
			}
		}
	}
}

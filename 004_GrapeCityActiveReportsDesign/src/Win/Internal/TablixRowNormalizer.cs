using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportLength = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Normalizes the row sizes of the matrix item.
	/// </summary>
	internal static class TablixRowNormalizer
	{
		/// <summary>
		/// Normalizes the supplied tablix based on the AI specification.
		/// </summary>
		/// <param name="tablix">The tablix to normalize.</param>
		/// <returns>The normalized tablix.</returns>
		/// <remarks>
		///	- all rows got the same height (ReportDefaults.RowHeight);
		///	- all column headers got the same height (ReportDefaults.RowHeight);
		///	- the total height is an exact sum of the heights of the body rows and the column header levels.
		/// </remarks>
		internal static Tablix Normalize(Tablix tablix)
		{
			// A tablix without a body is returned as is; there are no rows to size.
			if (tablix?.TablixBody == null)
				return tablix;

			var height = LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.RowHeight);
			foreach (var row in tablix.TablixBody.TablixRows)
			{
				row.Height = height;
			}
			// Column headers get the same size as body rows so each header level adds exactly one
			// row height.
			NormalizeColumnMemberSizes(tablix.TablixColumnHierarchy?.TablixMembers, height);
			var labelRows = GetColumnHeaderLevels(tablix.TablixColumnHierarchy?.TablixMembers);
			// Example: 3 body rows and 2 header levels give 5 times the row height.
			tablix.Height = PageReportLength.Multiply(height, tablix.TablixBody.TablixRows.Count + labelRows);
			return tablix;
		}

		/// <summary>
		/// Recurses into nested members, so headers at every depth are resized.
		/// </summary>
		private static void NormalizeColumnMemberSizes(TablixItems<TablixMember> members, PageReportLength size)
		{
			if (members == null)
				return;
			foreach (var member in members)
			{
				if (member.TablixHeader != null)
				{
					member.TablixHeader.Size = size;
				}
				NormalizeColumnMemberSizes(member.TablixMembers, size);
			}
		}

		/// <summary>
		/// Counts the deepest chain of members that have headers. A level whose members all lack a
		/// header stops the count, even if deeper members have one.
		/// </summary>
		private static int GetColumnHeaderLevels(TablixItems<TablixMember> members)
		{
			if (members == null)
				return 0;
			return !members.Any(m => m.TablixHeader != null)
				? 0
				: 1 + members.Max(m => GetColumnHeaderLevels(m.TablixMembers));
		}
	}
}

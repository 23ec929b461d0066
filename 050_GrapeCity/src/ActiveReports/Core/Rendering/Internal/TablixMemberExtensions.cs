/*
 * Tells whether a member definition is a leaf, meaning it has no child member list or an empty
 * one.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TablixMemberExtensions
	{
		public static bool IsLeaf(this TablixMember member)
		{
			return member.TablixMembers == null || member.TablixMembers.Count == 0;
		}
	}
}

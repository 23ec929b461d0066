/*
 * Builds the row members of a tablix from a chain of groups through the base class's recursive
 * layout. The value count is passed as 0, so no per-value leaves are added. Each total becomes a
 * single member whose chain of empty headers fills the header columns of the deeper group levels.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// A bridge object that is responsible for building the model TablixRowHierarchy
	/// associated with rows - TablixRowMembers, TablixMember
	/// </summary>
	internal sealed class RowGroupBuilder : TablixGroupBuilderBase, IBuilder<IEnumerable<TablixMember>>
	{
		public RowGroupBuilder(TablixGroup group, int groupsLevelCount, Length columnWidth, string tablixName, TablixElementsFactory factory)
			: base(factory, ReportDefaults.TablixRowGroupNamePattern, 0, groupsLevelCount, group, columnWidth, tablixName)
		{
		}

		protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
		{
			var totalSegment = CreateTotalMember();
			// Example: with 3 levels, a total at level 0 gets 2 nested empty headers; at the
			// innermost level the count is 0 and the total stands alone.
			var nestedSegmentsCount = GroupsLevelsCount - (level + 1);
			if (nestedSegmentsCount > 0)
				CreateNestedSegments(nestedSegmentsCount, totalSegment);

			membersCollection.Add(totalSegment);
		}

		private TablixMember CreateNestedSegments(int nestedSegmentsCount, TablixMember target)
		{
			var member = target;
			var lastMemberInGroup = member;
			for (var i = 0; i < nestedSegmentsCount; i++)
			{
				var emptyMember = CreateEmptyMember();
				lastMemberInGroup.TablixMembers.Add(emptyMember);
				lastMemberInGroup = emptyMember;
			}

			return member;
		}

		public IEnumerable<TablixMember> Build()
		{
			return BuildGroupsLayout();
		}
	}
}

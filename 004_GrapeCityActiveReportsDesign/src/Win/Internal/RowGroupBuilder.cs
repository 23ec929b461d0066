/*
 * Builds row-side tablix members for nested groups through GroupBuilderBase, adding one total row
 * per included group level. It never adds value extenders, because it passes zero values.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class RowGroupBuilder : GroupBuilderBase, IBuilder<IEnumerable<TablixMember>>
	{
		public RowGroupBuilder(GroupDefinition group, int groupsLevelCount,
			Length columnWidth, string tablixName, TablixFactory factory)
			:
			base(factory, ReportDefaults.TablixRowGroupNamePattern, 0, groupsLevelCount, group, columnWidth, tablixName)
		{ }


		protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
		{
			var totalSegment = CreateTotalMember();
			// Pads the total down to the deepest level with empty-header members: with 3 levels at
			// level 0 that gives 2 nested members, and at the deepest level none.
			var createdSegmentsCount = GroupsLevelsCount - (level + 1);
			if (createdSegmentsCount > 0)
			{
				CreateNestedSegments(createdSegmentsCount, totalSegment);
			}
			membersCollection.Add(totalSegment);
		}

		private TablixMember CreateNestedSegments(int nestedSegmentsCount, TablixMember target)
		{
			var result = target;
			var currentTarget = result;
			for (int i = 0; i < nestedSegmentsCount; i++)
			{
				var internalTotalMember = CreateEmptyMember();
				currentTarget.TablixMembers.Add(internalTotalMember);
				currentTarget = internalTotalMember;
			}
			return result;
		}

		public IEnumerable<TablixMember> Build()
		{
			return BuildGroupsLayout();
		}
	}
}

/*
 * Builds the column-side tablix members for a chain of nested groups through GroupBuilderBase. It
 * supplies its own total segments and, at the deepest level, one header-less member for each value
 * when there is more than one value.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ColumnGroupBuilder : GroupBuilderBase, IBuilder<IEnumerable<TablixMember>>
	{
		public ColumnGroupBuilder(TablixFactory factory, GroupDefinition group,
			int groupsLevelCount, int countValues, string tablixName, Length rowHeight)
			:
			base(factory, ReportDefaults.TablixColumnGroupNamePattern, countValues, groupsLevelCount, group, rowHeight, tablixName)
		{ }

		protected override void AddExtendersToGroup(List<TablixMember> membersCollection)
		{
			// Adds CountValues members with no header, so with 3 values the deepest group gets 3
			// leaf columns.
			int minIndex = CountValues;
			for (var i = 0; i < minIndex; i++)
			{
				membersCollection.Add(ElementsFactory.CreateTablixMember(null));
			}
		}

		protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
		{
			// Emits one total segment per value, and only the first one shows the total text.
			for (int i = 0; i < CountValues; i++)
			{
				TablixMember totalSegment;
				if (i == 0)
				{
					totalSegment = CreateTotalMember();
				}
				else
				{
					totalSegment = CreateEmptyMember();
				}	
				CreateInternalSegments(totalSegment, level);
				membersCollection.Add(totalSegment);
			}
		}

		private void CreateInternalSegments(TablixMember totalSegment, int level)
		{
			// Pads each segment down to the deepest level and ends it in a header-less leaf: with
			// 3 levels at level 0 that is 2 empty members and a leaf.
			var emptyMemberCreated = GroupsLevelsCount - (level + 1);
			var target = totalSegment;
			for (int j = 0; j < emptyMemberCreated; j++)
			{
				var internalTotalMember = CreateEmptyMember();
				target.TablixMembers.Add(internalTotalMember);
				target = internalTotalMember;
			}
			target.TablixMembers.Add(ElementsFactory.CreateTablixMember(null));
		}

		public IEnumerable<TablixMember> Build()
		{
			return BuildGroupsLayout();
		}
	}
}

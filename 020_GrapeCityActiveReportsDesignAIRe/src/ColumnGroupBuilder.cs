/*
 * Builds the column members of a tablix by running the base class's recursive group layout and
 * supplying column-specific leaves. Under the innermost group it adds one plain member per value.
 * Each total becomes one segment per value, padded with empty headers down to the innermost level
 * so its leaf sits at the same depth as the grouped value columns.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// A bridge object that is responsible for building the model TablixColumnHierarchy 
	/// associated with columns - TablixColumnMembers, TablixMembers
	/// </summary>
	internal sealed class ColumnGroupBuilder : TablixGroupBuilderBase, IBuilder<IEnumerable<TablixMember>>
	{
		public ColumnGroupBuilder(TablixElementsFactory factory, TablixGroup group, int groupsLevelCount, int countValues, string tablixName, Length rowHeight)
			: base(factory, ReportDefaults.TablixColumnGroupNamePattern, countValues, groupsLevelCount, group, rowHeight, tablixName)
		{
		}

		protected override void AddExtendersToGroup(List<TablixMember> membersCollection)
		{
			var valuesCount = CountValues;
			for (int i = 0; i < valuesCount; i++)
			{
				membersCollection.Add(ElementsFactory.CreateTablixMember());
			}
		}

		protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
		{
			var currentTotalSegment = CountValues;
			for (int j = 0; j < currentTotalSegment; j++)
			{
				TablixMember totalSegment;
				// With 3 values the first segment carries the total caption and the other two get
				// blank headers; with 0 values the loop never runs and no total is added.
				if (j == 0)
				{
					totalSegment = base.CreateTotalMember();
				}
				else
				{
					totalSegment = base.CreateEmptyMember();
				}

				CreateInternalSegments(totalSegment, level);
				membersCollection.Add(totalSegment);
			}
		}

		private void CreateInternalSegments(TablixMember totalSegment, int level)
		{
			// Example: with 3 levels, a total at level 0 gets 3-(0+1)=2 nested empty headers and
			// then one headerless leaf; at the innermost level only the leaf is added.
			var segmentsInLevel = GroupsLevelsCount - (level + 1);
			var lastMemberInGroup = totalSegment;
			for (int i = 0; i < segmentsInLevel; i++)
			{
				var emptyMember = CreateEmptyMember();
				lastMemberInGroup.TablixMembers.Add(emptyMember);
				lastMemberInGroup = emptyMember;
			}

			lastMemberInGroup.TablixMembers.Add(ElementsFactory.CreateTablixMember());
		}

		public IEnumerable<TablixMember> Build()
		{
			return BuildGroupsLayout();
		}
	}
}

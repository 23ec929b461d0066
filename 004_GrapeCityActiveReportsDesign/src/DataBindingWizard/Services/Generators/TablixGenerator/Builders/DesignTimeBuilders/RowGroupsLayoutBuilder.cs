using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders.GroupingsBuilders;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders
{
	#region Documentation Tags
	/// <summary>
	///   Generates structure for groups of rows. This structure helps identify row groups using clicks on the tablix cells.
	/// </summary>
	#endregion
	internal sealed class RowGroupsLayoutBuilder
		: GroupsBaseBuilder, ITablixBuilder<IEnumerable<TablixMember>>
	{
		#region Documentation Tags
		/// <summary>
		///   The constructor of the RowGroupsLayoutBuilder class.
		/// </summary>
		///  <param name="group">
		///   Group information.
		/// </param>
		/// <param name="groupsLevelCount">
		///  Number of different levels for the groups.
		/// </param>
		/// <param name="columnWidth">
		///   Width of the tablix column.
		/// </param>
		/// <param name="tablixName">
		///   Name of the tablix.
		/// </param>
		/// <param name="factory">
		///   Interface for creating the tablix layout elements.
		/// </param>
		#endregion
		public RowGroupsLayoutBuilder(GroupValue group, int groupsLevelCount, Length columnWidth, string tablixName, TablixElementsFactory factory)
		:base(factory, Constants.TablixRowGroupNamePattern, 0, groupsLevelCount, group, columnWidth, tablixName)
		{
		}

		/// <summary>
		/// Row totals always add exactly one member, regardless of how many values there are.
		/// </summary>
		protected override void AddTotalSegments(List<TablixMember> membersCollection ,int level)
		{
			TablixMember member = CreateTotalMember();
			// With 3 levels at level 1 this gives 1 nested empty member; at the last level it
			// gives 0 and none are added.
			int countSegments = GroupsLevelsCount - (level + 1);
			if (countSegments > 0)
				CreateNestedSegments(countSegments, member);
			membersCollection.Add(member);
		}

		private TablixMember CreateNestedSegments(int nestedSegmentsCount, TablixMember target)
		{
			TablixMember baseMember = target;
			TablixMember previousMember = baseMember;
			for (int i = 0; i < nestedSegmentsCount; ++i)
			{
				TablixMember nextMember = CreateEmptyMember();
				previousMember.TablixMembers.Add(nextMember);
				previousMember = nextMember;
			}
			return baseMember;
		}

		public IEnumerable<TablixMember> Build()
		{
			return BuildGroupsLayout();
		}
	}
}

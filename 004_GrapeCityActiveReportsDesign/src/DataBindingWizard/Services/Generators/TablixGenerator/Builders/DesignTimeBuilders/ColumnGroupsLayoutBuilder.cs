using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders.GroupingsBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders
{
	#region Documentation Tags
	/// <summary>
	///   Generates structure for groups of columns. This structure helps identify column groups using clicks on the tablix cells.
	///   This builder is used when the groups are used in the design time.
	/// </summary>
	#endregion
	internal sealed class ColumnGroupsLayoutBuilder
		: GroupsBaseBuilder, ITablixBuilder<IEnumerable<TablixMember>>
	{
		#region Documentation Tags
		/// <summary>
		///   The constructor of the ColumnGroupsLayoutBuilder class.
		/// </summary>
		/// <param name="factory">
		///   Interface for creating the tablix layout elements.
		/// </param>
		/// <param name="group">
		///   Group information.
		/// </param>
		/// <param name="groupsLevelCount">
		///  Number of different levels for the groups.
		/// </param>
		/// <param name="countValues">
		///  Number the groups with values.
		/// </param>
		/// <param name="tablixName">
		///   Name of the tablix.
		/// </param>
		/// <param name="rowHeight">
		///   Height of the tablix row.
		/// </param>
		#endregion
		public ColumnGroupsLayoutBuilder(TablixElementsFactory factory, GroupValue group, int groupsLevelCount, int countValues, 
			string tablixName, Length rowHeight)
		:base(factory, Constants.TablixColumnGroupNamePattern, countValues, groupsLevelCount, group, rowHeight, tablixName)
		{
		}

		/// <summary>
		/// Adds one headerless member per value so that each value gets its own column under the
		/// innermost group.
		/// </summary>
		protected override void AddExtendersToGroup(List<TablixMember> membersCollection)
		{
			int countValues = CountValues;
			for (int i = 0; i < countValues; ++i)
				membersCollection.Add(ElementsFactory.CreateTablixMember(null));
		}

		protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
		{
			// One total column is emitted per value; only the first carries the total caption, the
			// rest are blank headers.
			int countValues = CountValues;
			for(int i = 0; i < countValues; ++i)
			{
				TablixMember member;
				if (i == 0)
					member = CreateTotalMember();
				else
					member = CreateEmptyMember();
				CreateInternalSegments(member, level);
				membersCollection.Add(member);
			}
		}

		private void CreateInternalSegments(TablixMember totalSegment, int level)
		{
			// Pads the total down to the deepest level so its cells line up with the group
			// columns; with 3 levels and level 0 this adds 2 empty members.
			int nestedSegmentsCount = GroupsLevelsCount - (level + 1);
			TablixMember previousSegment = totalSegment;
			for(int i = 0; i < nestedSegmentsCount; ++i)
			{
				TablixMember nextMember = CreateEmptyMember();
				previousSegment.TablixMembers.Add(nextMember);
				previousSegment = nextMember;
			}
			// The innermost leaf has no header and stands for the data column.
			previousSegment.TablixMembers.Add(ElementsFactory.CreateTablixMember(null));
		}

		public IEnumerable<TablixMember> Build()
		{
			return BuildGroupsLayout();
		}
	}
}

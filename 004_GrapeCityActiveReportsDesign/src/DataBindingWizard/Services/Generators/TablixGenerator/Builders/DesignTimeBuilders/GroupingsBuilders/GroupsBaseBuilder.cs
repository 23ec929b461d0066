/*
 * Builds the tablix members for one axis from a chain of nested groups, recursing once per
 * GroupValue.InternalGroups link. BuildGroupsLayout starts at level 0 with default toggle
 * settings. Each level can add total segments before or after its group member, names the group,
 * and gathers its nested members in a separate list that is attached to the group member at the
 * end. Subclasses decide what a total segment and a value extender look like through
 * AddTotalSegments and AddExtendersToGroup. CountValues and GroupsLevelsCount are shared by every
 * level; they decide where extenders go and how deep totals are padded.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders.GroupingsBuilders
{
	internal abstract class GroupsBaseBuilder : TablixElementsBuilder
	{
		/// <summary>
		/// Format pattern for group names; CreateGroupMember supplies its arguments.
		/// </summary>
		private readonly string _groupPrefix;
		private readonly GroupValue _group;
		/// <summary>
		/// Passed through to every toggle action; it is true when the constructor argument is
		/// omitted.
		/// </summary>
		private readonly bool _isHierarchicalMode;
		/// <summary>
		/// Size of every header cell created here; the column-group subclass passes a row height
		/// and the row-group subclass passes a column width.
		/// </summary>
		protected Length GroupSize { get; }
		protected string TablixName { get; }
		/// <summary>
		/// Number of value columns; the row-group subclass passes 0, so extenders are added only
		/// when a subclass passes more than 1.
		/// </summary>
		protected int CountValues { get; }
		protected int GroupsLevelsCount { get; }

		public GroupsBaseBuilder(TablixElementsFactory factory, string groupPrefix, int countValues, int groupsLevelsCount, GroupValue group, Length groupSize, string tablixName, bool isHierarchicalMode = true)
			: base(factory)
		{
			_groupPrefix = groupPrefix;
			CountValues = countValues;
			GroupsLevelsCount = groupsLevelsCount;
			_group = group;
			GroupSize = groupSize;
			TablixName = tablixName;
			_isHierarchicalMode = isHierarchicalMode;
		}

		/// <summary>
		/// Does nothing by default; it is called only at the deepest level, and only when
		/// CountValues is above 1.
		/// </summary>
		protected virtual void AddExtendersToGroup(List<TablixMember> membersCollection)
		{

		}

		protected void AddToggleAction(ToggleSettings toggleSettings, TablixMember groupMember)
		{
			TablixToggleActions.SetToggleAction(toggleSettings, groupMember, _isHierarchicalMode);
		}

		protected IEnumerable<TablixMember> BuildGroupsLayout()
		{
			List<TablixMember> axisMembers = new List<TablixMember>();

			BuildGroupLayout(_group, axisMembers, default, 0);

			return axisMembers;
		}

		/// <summary>
		/// Order matters: a leading total lands before the group member in the parent's collection,
		/// and a trailing one after it. With three chained groups and GroupsLevelsCount 3, levels
		/// 0, 1 and 2 are visited, and only level 2 can receive extenders.
		/// </summary>
		private void BuildGroupLayout(GroupValue group, List<TablixMember> membersCollection, ToggleSettings toggleSettings, int level)
		{
			string currentGroupLevelString = level.ToString();
			if (group.IncludeTotal && group.DisplayTotalBeforeGroup)
				AddTotalSegments(membersCollection, level);
			var (groupMember, groupName) = CreateGroupMember(group, currentGroupLevelString);
			membersCollection.Add(groupMember);
			// Nested members go into this separate list and are attached to the group member only
			// in the last step.
			List<TablixMember> internalMembers = groupMember.TablixMembers.ToList();
			if (group.InternalGroups != null)
			{
				// Children toggle on this group's header, so this group's name and expand/collapse
				// choice are handed down to them.
				ToggleSettings internalToggleSettings = 
					new ToggleSettings(group.ExpandCollapseGroup, groupName);
				BuildGroupLayout(group.InternalGroups, internalMembers, internalToggleSettings, level + 1);
			}
			if (level == GroupsLevelsCount - 1 && CountValues > 1)
				AddExtendersToGroup(internalMembers);
			// The root call passes default settings, so only nested groups can get a toggle
			// action.
			if (!toggleSettings.IsEmpty() && toggleSettings.IsPreviousGroupExpandCollapse)
				AddToggleAction(toggleSettings, groupMember);
			if (group.IncludeTotal && !group.DisplayTotalBeforeGroup)
				AddTotalSegments(membersCollection, level);
			AddCreatedMembersToCollection(internalMembers, groupMember);
		}

		protected abstract void AddTotalSegments(List<TablixMember> membersCollection, int level);

		protected virtual void AddCreatedMembersToCollection(IEnumerable<TablixMember> groupMembers, TablixMember groupMember)
		{
			// A null or empty list, or a null target, leaves the member unchanged.
			if (groupMembers == null || groupMembers.Count() <= 0 || groupMember == null)
				return;

			for (int i = 0; i < groupMembers.Count(); i++)
				groupMember.TablixMembers.Add(groupMembers.ElementAt(i));
		}

		protected TablixMember CreateEmptyMember()
		{
			TablixHeader headerCell = ElementsFactory.CreateTablixHeader(string.Empty, string.Empty, GroupSize);
			TablixStyles.ApplyDefaultHeaderStyle(headerCell.CellContents.ReportItem as TextBox);
			return ElementsFactory.CreateTablixMember(headerCell);
		}

		protected TablixMember CreateTotalMember()
		{
			TablixHeader headerCell = ElementsFactory.CreateFieldTablixHeader(CommonTools.Constants.TotalString, GroupSize, false);
			TablixStyles.ApplyDefaultHeaderStyle(headerCell.CellContents.ReportItem as TextBox);
			return ElementsFactory.CreateTablixMember(headerCell);
		}

		/// <summary>
		/// The suffix is the level number as text.
		/// </summary>
		protected virtual (TablixMember groupMember, string groupName) CreateGroupMember(GroupValue group, string suffix)
		{
			TablixHeader fieldTablixHeader = ElementsFactory.CreateFieldTablixHeader(group.SourceFieldName, GroupSize, true);
			// The format arguments are the tablix name at index 0, the source field at index 1 and
			// the level at index 2. The name is also written back to the GroupValue, so later
			// steps see it.
			string groupName = string.Format(_groupPrefix, TablixName, group.SourceFieldName, suffix);
			group.GroupName = groupName;
			var headerTextBox = fieldTablixHeader.CellContents.ReportItem as TextBox;
			headerTextBox.Name = groupName;
			// The designer site name is kept in step with the control name when the textbox is
			// sited.
			if (headerTextBox.Site != null)
				headerTextBox.Site.Name = groupName;
			TablixStyles.ApplyDefaultGroupHeaderStyle(headerTextBox, group);
			TablixMember groupMember = ElementsFactory.CreateTablixGroup(group.SourceFieldName, groupName, fieldTablixHeader);
			SetPageBreakAndSorting(groupMember, group);
			return (groupMember, groupName);
		}

		protected void SetPageBreakAndSorting(TablixMember group, GroupValue groupModel)
		{
			// A missing member, grouping or sorting collection skips that part; a sort is added
			// only when the helper returns one.
			if (group == null)
				return;
			if (group.Grouping != null)
			{
				PageBreak breakProperty = PageBreaksTools.GetPageBreakForGroup(groupModel.StartGroupOnNewPage);
				group.Grouping.PageBreak = breakProperty;
			}
			if (group.Sorting != null)
			{
				SortBy sorting = SortingsTools.GetSorting(groupModel.SortingItem, groupModel.SourceFieldName);
				if (sorting != null)
					group.Sorting.Add(sorting);
			}
		}
	}
}

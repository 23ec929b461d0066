/*
 * Walks a chain of group definitions linked through InternalGroups and turns it into nested tablix
 * members, leaving the total segments to subclasses. BuildGroupsLayout starts at level 0 and
 * recurses once per nested group. At each level it adds an optional total before or after the
 * group member and collects the nested members in a separate list. It adds subclass extenders at
 * the deepest level, applies the parent's toggle settings, and then attaches the collected
 * members. CreateGroupMember also writes the generated name back into the definition.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class GroupBuilderBase : TablixElementsBase
	{
		private readonly string _groupPrefix;

		private readonly GroupDefinition _group;

		private readonly bool _isHierarchicalMode;

		/// <summary>
		/// Header size for every member created here: the row height for column groups and the
		/// column width for row groups.
		/// </summary>
		protected Length GroupSize { get; }

		protected string TablixName { get; }

		/// <summary>
		/// Number of value fields; extenders are added only when it is above 1, and the row builder
		/// passes 0.
		/// </summary>
		protected int CountValues { get; }

		protected int GroupsLevelsCount { get; }

		public GroupBuilderBase(TablixFactory factory, string groupPrefix, int countValues,
			int groupsLevelsCount, GroupDefinition group, Length groupSize, string tablixName,
			bool isHierarchicalMode = true)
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

		protected abstract void AddTotalSegments(List<TablixMember> membersCollection, int level);

		protected virtual void AddExtendersToGroup(List<TablixMember> membersCollection)
		{
		}

		protected void AddToggleAction(ToggleSettings toggleSettings, TablixMember groupMember)
		{
			TablixVisibilityHelper.SetToggleAction(toggleSettings, groupMember, _isHierarchicalMode);
		}

		protected IEnumerable<TablixMember> BuildGroupsLayout()
		{
			var result = new List<TablixMember>();
			BuildGroupLayout(_group, result, new ToggleSettings(), 0);
			return result;
		}

		private void BuildGroupLayout(GroupDefinition group, List<TablixMember> membersCollection, ToggleSettings toggleSettings, int level)
		{
			string levelValue = level.ToString();
			// Totals go before the group member only when both flags are set; otherwise the
			// mirrored check below puts them after it.
			if (group.IncludeTotal && group.DisplayTotalBeforeGroup)
			{
				AddTotalSegments(membersCollection, level);
			}

			var (groupMember, fieldExpression) = CreateGroupMember(group, levelValue);
			membersCollection.Add(groupMember);
			// The nested members are collected in a separate list and attached at the end, so the
			// recursion and the subclasses only append to a plain list.
			var internalMembers = groupMember.TablixMembers.ToList();
			if (group.InternalGroups != null)
			{
				// The child level gets this group's expand/collapse flag and its generated name,
				// which decide whether and how its member gets a toggle action.
				var nextToggleSettings = new ToggleSettings(group.ExpandCollapseGroup, fieldExpression);
				BuildGroupLayout(group.InternalGroups, internalMembers, nextToggleSettings, level + 1);
			}

			// With 2 levels and 3 values, only the level-1 member gets extenders.
			if (level == GroupsLevelsCount - 1 && CountValues > 1)
			{
				AddExtendersToGroup(internalMembers);
			}

			if (!toggleSettings.IsEmpty() && toggleSettings.IsPreviousGroupExpandCollapse)
			{
				AddToggleAction(toggleSettings, groupMember);
			}

			if (group.IncludeTotal && !group.DisplayTotalBeforeGroup)
			{
				AddTotalSegments(membersCollection, level);
			}

			AddCreatedMembersToCollection(internalMembers, groupMember);
		}

		protected virtual void AddCreatedMembersToCollection(IEnumerable<TablixMember> groupMembers, TablixMember groupMember)
		{
			// Does nothing for a null or empty list or a null member; otherwise it appends the
			// members in list order.
			if (groupMembers == null || groupMembers.Count() <= 0 || groupMember == null)
			{
				return;
			}
			for (int i = 0; i < groupMembers.Count(); i++)
			{
				groupMember.TablixMembers.Add(groupMembers.ElementAt(i));
			}
		}

		protected TablixMember CreateEmptyMember()
		{
			var tablixHeader = ElementsFactory.CreateTablixHeader(string.Empty, string.Empty, GroupSize);
			TextBoxStyleHelper.ApplyDefaultHeaderStyle(tablixHeader.CellContents.ReportItem as TextBox);
			return ElementsFactory.CreateTablixMember(tablixHeader);
		}

		protected TablixMember CreateTotalMember()
		{
			var tablixHeader = ElementsFactory.CreateFieldTablixHeader(ReportDefaults.TotalString, GroupSize, false);
			TextBoxStyleHelper.ApplyDefaultHeaderStyle(tablixHeader.CellContents.ReportItem as TextBox);
			return ElementsFactory.CreateTablixMember(tablixHeader);
		}

		protected virtual (TablixMember, string) CreateGroupMember(GroupDefinition group, string suffix)
		{
			var tablixHeader = ElementsFactory.CreateFieldTablixHeader(group.SourceFieldName, GroupSize, true);
			// The prefix is a format pattern filled with the tablix name, the source field and the
			// level number, so each level gets its own name.
			var groupName = string.Format(_groupPrefix, TablixName, group.SourceFieldName, suffix);
			group.GroupName = groupName;
			var textBox = tablixHeader.CellContents.ReportItem as TextBox;
			textBox.Name = groupName;
			if (textBox.Site != null)
			{
				textBox.Site.Name = groupName;
			}
			TextBoxStyleHelper.ApplyDefaultGroupHeaderStyle(textBox, group);
			var tablixMember = ElementsFactory.CreateTablixGroup(group.SourceFieldName, groupName, tablixHeader);
			SetPageBreakAndSorting(tablixMember, group);
			return (tablixMember, groupName);
		}

		protected void SetPageBreakAndSorting(TablixMember group, GroupDefinition groupModel)
		{
			// The page break is set only when the member has a Grouping, and a sort is added only
			// when the sorting option produces one.
			if (group == null)
			{
				return;
			}
			if (group.Grouping != null)
			{
				var pageBreakForGroup = PageBreakFactory.GetPageBreakForGroup(groupModel.StartGroupOnNewPage);
				group.Grouping.PageBreak = pageBreakForGroup;
			}

			if (group.Sorting != null)
			{
				var sorting = ColumnSorts.GetSorting(groupModel.SortingItem, groupModel.SourceFieldName);
				if (sorting != null)
				{
					group.Sorting.Add(sorting);
				}
			}
		}
	}
}

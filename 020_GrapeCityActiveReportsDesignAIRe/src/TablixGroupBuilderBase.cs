/*
 * Provides the recursive layout shared by the row and column member builders. Starting from the
 * root group, it emits one grouping member per level and nests each inner group's members under
 * its parent. Subclasses add value leaves and total segments: derived classes call
 * BuildGroupsLayout, must override AddTotalSegments, and may override AddExtendersToGroup and
 * CreateGroupMember. Header members created here use GroupSize and default header styles from the
 * shared elements factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// Bridge object responsible for creating and initializing TablixGroup
	/// associated with TablixMember instances
	/// </summary>
	internal abstract class TablixGroupBuilderBase : ElementsFactoryHolder
	{
		private readonly string _groupPrefix;
		private readonly TablixGroup _group;

		public TablixGroupBuilderBase(
			TablixElementsFactory factory,
			string groupPrefix,
			int countValues,
			int groupsLevelsCount,
			TablixGroup group,
			Length groupSize,
			string tablixName)
			: base(factory)
		{
			_groupPrefix = groupPrefix;
			CountValues = countValues;
			GroupsLevelsCount = groupsLevelsCount;
			_group = group;
			GroupSize = groupSize;
			TablixName = tablixName;
		}

		protected Length GroupSize { get; }
		protected string TablixName { get; }
		protected int CountValues { get; }
		protected int GroupsLevelsCount { get; }

		protected virtual void AddExtendersToGroup(List<TablixMember> membersCollection)
		{
		}

		protected IEnumerable<TablixMember> BuildGroupsLayout()
		{
			var membersCollection = new List<TablixMember>();
			BuildGroupLayout(_group, membersCollection, 0);
			return membersCollection;
		}

		private void BuildGroupLayout(TablixGroup group, List<TablixMember> membersCollection, int level)
		{
			var levelNumber = level.ToString();
			var (groupMember, nameGroup) = CreateGroupMember(group, levelNumber);
			membersCollection.Add(groupMember);

			// Children are gathered in a separate list and attached to groupMember only at the
			// end, after the inner group's members and any value leaves are in place.
			var groupMembers = groupMember.TablixMembers.ToList();
			if (group.InternalGroups != null)
			{
				BuildGroupLayout(group.InternalGroups, groupMembers, level + 1);
			}

			// Value leaves go only under the innermost group, and only when there are several
			// values. Example: 2 levels and 3 values give 3 leaves under the level-1 member.
			if (level == GroupsLevelsCount - 1)
			{
				if (CountValues > 1)
				{
					AddExtendersToGroup(groupMembers);
				}
			}

			// Totals go into the parent's collection, so they become siblings placed after this
			// group's member rather than its children.
			if (group.IncludeTotal)
			{
				AddTotalSegments(membersCollection, level);
			}

			AddCreatedMembersToCollection(groupMembers, groupMember);
		}

		protected virtual void AddCreatedMembersToCollection(IEnumerable<TablixMember> groupMembers, TablixMember groupMember)
		{
			// When the list is empty nothing is attached, so such a group member keeps no
			// children.
			if (groupMembers == null || groupMembers.Count() <= 0 || groupMember == null)
				return;

			for (var i = 0; i < groupMembers.Count(); i++)
			{
				groupMember.TablixMembers.Add(groupMembers.ElementAt(i));
			}
		}

		protected abstract void AddTotalSegments(List<TablixMember> membersCollection, int level);

		/// <summary>
		/// Creates a member of a component and initializes it.
		/// </summary>
		/// <returns>Initialized component.</returns>
		protected TablixMember CreateEmptyMember()
		{
			var tablixHeader = ElementsFactory.CreateTablixHeader(string.Empty, string.Empty, GroupSize);
			HeaderStyleHelper.ApplyDefaultHeaderStyle(tablixHeader.CellContents.ReportItem as TextBox);
			return ElementsFactory.CreateTablixMember(tablixHeader);
		}

		/// <summary>
		/// Creates a total <see cref="TablixMember"/>.
		/// </summary>
		/// <returns>Initialized component.</returns>
		protected TablixMember CreateTotalMember()
		{
			var header = ElementsFactory.CreateFieldTablixHeader(ReportDefaults.TotalString, GroupSize, isExpression: false);
			HeaderStyleHelper.ApplyDefaultHeaderStyle(header.CellContents.ReportItem as TextBox);
			return ElementsFactory.CreateTablixMember(header);
		}

		protected virtual (TablixMember member, string name) CreateGroupMember(TablixGroup group, string suffix)
		{
			var header = ElementsFactory.CreateFieldTablixHeader(group.SourceFieldName, GroupSize);
			// The prefix pattern is formatted with the tablix name, the source field and the level
			// number. The result is written back to the group model and, when a site exists, to
			// the header text box's name.
			var groupingName = string.Format(_groupPrefix, TablixName, group.SourceFieldName, suffix);
			group.GroupName = groupingName;
			var textBox = header.CellContents.ReportItem as TextBox;
			if(textBox.Site != null)
				textBox.Site.Name = groupingName;

			HeaderStyleHelper.ApplyDefaultGroupHeaderStyle(textBox, group);
			var tablixGroupMember = ElementsFactory.CreateTablixGroup(group.SourceFieldName, groupingName, header);

			SetPageBreakAndSorting(tablixGroupMember, group);

			return (tablixGroupMember, groupingName);
		}

		protected void SetPageBreakAndSorting(TablixMember group, TablixGroup groupModel)
		{
			if (group == null)
				return;

			if (group.Grouping != null)
			{
				var pageBreak = PageBreakFactory.GetPageBreakForGroup(false);
				group.Grouping.PageBreak = pageBreak;
			}
		}
	}
}

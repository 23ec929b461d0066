/*
 * Builds the row-group members of a tablix from a group definition. It uses the group layout logic
 * of its base class and supplies row-specific hooks. Each group member is named from the tablix
 * name, the source field and a suffix, and gets a header text box with the same name. A total row
 * is added only at the top level.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class TablixRowGroupBuilder : GroupBuilderBase, IBuilder<IEnumerable<TablixMember>>
{
	public TablixRowGroupBuilder(GroupDefinition groups, int groupsLevelCount, Length columnWidth, string tablixName, TablixFactory factory)
		: base(factory, ReportDefaults.TablixRowGroupNamePattern, 0, groupsLevelCount, groups, columnWidth, tablixName, hasHorizontalMiltiplexing: false)
	{
	}

	protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
	{
		// Level 0 and below get a total member. Deeper levels get none.
		if (level <= 0)
		{
			TablixMember item = CreateTotalMember();
			membersCollection.Add(item);
		}
	}

	protected override void AddCreatedMembersToCollection(IEnumerable<TablixMember> groupMembers, TablixMember groupMember)
	{
		if (groupMembers != null && groupMembers.Count() > 0 && groupMember != null)
		{
			// The loop starts at 1, so the first member is left out and the rest are added to
			// groupMember's children in order.
			for (int i = 1; i < groupMembers.Count(); i++)
			{
				groupMember.TablixMembers.Add(groupMembers.ElementAt(i));
			}
		}
	}

	protected override (TablixMember, string) CreateGroupMember(GroupDefinition group, string suffix)
	{
		string groupName = string.Format(ReportDefaults.TablixRowGroupNamePattern, TablixName, group.SourceFieldName, suffix);
		// The generated name is written back to the definition, which changes the caller's object.
		group.GroupName = groupName;
		TablixMember tablixMember = ElementsFactory.CreateTablixGroup(group.SourceFieldName, groupName, null);
		SetPageBreakAndSorting(tablixMember, group);
		TablixHeader element = ElementsFactory.CreateFieldTablixHeader(group.SourceFieldName, GroupSize, isRow: true);
		TextBox textBox = element.CellContents.ReportItem as TextBox;
		textBox.Name = groupName;
		// Keeps the designer site name in step with the text box name when the text box is sited.
		if (textBox.Site != null)
		{
			textBox.Site.Name = groupName;
		}
		TextBoxStyleHelper.ApplyDefaultGroupHeaderStyle(textBox, group);
		tablixMember.TablixMembers.Add(ElementsFactory.CreateTablixMember(element));
		return (tablixMember, groupName);
	}

	public IEnumerable<TablixMember> Build()
	{
		return BuildGroupsLayout();
	}
}

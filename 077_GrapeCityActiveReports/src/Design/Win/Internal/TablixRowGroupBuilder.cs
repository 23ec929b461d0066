/*
 * Builds the row hierarchy of a tablix from group descriptors by specializing GroupLayoutBase. It
 * supplies the row-group naming pattern to the base and creates each group member with a styled
 * header text box. It also controls how created members are attached to a target, and adds a total
 * row only when there are no groups. Build runs the base layout algorithm.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixRowGroupBuilder :
		GroupLayoutBase,
		IBuilder<IEnumerable<PageReportModel.TablixMember>>
	{
		#region Constructors

		public TablixRowGroupBuilder(GroupDescriptor reportDataProvider, int recordSetCountLimit,
			PageReportModel.Length maximumRowGroupWidth, string tablixName, TablixBuilder elementsFactory)
			: base(elementsFactory, ReportDefaults.TablixRowGroupNamePattern, 0, recordSetCountLimit, reportDataProvider,
					maximumRowGroupWidth, tablixName, false)
		{
		}
		#endregion

		protected override void AddTotalSegments(List<PageReportModel.TablixMember> segments, int groupCount)
		{
			// With at least one group, no total segment is added; with zero groups, a single total
			// member is appended.
			if (groupCount > 0)
			{
				return;
			}

			PageReportModel.TablixMember totalMember = CreateTotalMember();
			segments.Add(totalMember);
		}

		protected override void AddCreatedMembersToCollection(IEnumerable<PageReportModel.TablixMember> createdMembers, PageReportModel.TablixMember targetMember)
		{
			// The first created member is skipped.
			if (createdMembers == null || createdMembers.Count() <= 0 || targetMember == null)
			{
				return;
			}

			for (int i = 1; i < createdMembers.Count(); i++)
			{
				targetMember.TablixMembers.Add(createdMembers.ElementAt(i));
			}
		}

		protected override (PageReportModel.TablixMember tablixGroup, string groupName) CreateGroupMember(GroupDescriptor field, string tablixName)
		{
			// The pattern receives this builder's TablixName, the field name and the tablixName
			// argument. The resulting name is stored back on the descriptor and reused for the
			// group and the header text box.
			string groupName = string.Format(ReportDefaults.TablixRowGroupNamePattern, TablixName, field.SourceFieldName, tablixName);
			field.GroupName = groupName;
			PageReportModel.TablixMember tablixGroup = TablixBuilder.CreateTablixGroup(field.SourceFieldName, groupName, null);

			SetPageBreakAndSorting(tablixGroup, field);

			// Create a tablix member for the header cell.
			PageReportModel.TablixHeader tablixHeader = ElementsFactory.CreateFieldTablixHeader(field.SourceFieldName, GroupSize, true);
			// The header contents must be a TextBox; otherwise the rename on the next line throws.
			PageReportModel.TextBox tablixHeaderTextBox = tablixHeader.CellContents.ReportItem as PageReportModel.TextBox;
			tablixHeaderTextBox.Name = groupName;
			// Only a sited text box has a Site, and it is renamed too so both names agree.
			if(tablixHeaderTextBox.Site is not null)
				tablixHeaderTextBox.Site.Name = groupName;

			TextBoxStyler.ApplyDefaultHeaderStyle(tablixHeaderTextBox);
			// The header is nested as a child member of the group, after sorting and page break
			// are set.
			tablixGroup.TablixMembers.Add(TablixBuilder.CreateTablixMember(tablixHeader));
			return (tablixGroup, groupName);
		}

		public IEnumerable<PageReportModel.TablixMember> Build() => BuildGroupsLayout();
	}
}

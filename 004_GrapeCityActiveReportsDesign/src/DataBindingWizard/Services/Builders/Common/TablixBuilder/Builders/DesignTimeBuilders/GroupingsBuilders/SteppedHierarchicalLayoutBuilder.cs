/*
 * Builds the tablix row-group members for the wizard's groups, using the row-group naming pattern.
 * Each group gets a tablix group named from the tablix, its source field and a suffix, with a
 * field header cell renamed to match and nested under it. The members come from the base class's
 * BuildGroupsLayout, which Build returns. The total member is added only at the top level.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder.Builders.DesignTimeBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders.GroupingsBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder.Builders.DesignTimeBuilders.GroupingsBuilders
{
    internal class SteppedHierarchicalLayoutBuilder : GroupsBaseBuilder, ITablixBuilder<IEnumerable<TablixMember>>
    {
        public SteppedHierarchicalLayoutBuilder(GroupValue groups, int groupsLevelCount, Length columnWidth, string tablixName, TablixElementsFactory factory)
            : base(factory, Constants.TablixRowGroupNamePattern, 0, groupsLevelCount, groups, columnWidth, tablixName)
        {
        }

        /// <summary>
        /// Only level 0 adds the total member; deeper levels return early, so the total is not
        /// repeated for each nesting level.
        /// </summary>
        protected override void AddTotalSegments(List<TablixMember> membersCollection, int level)
        {
            if (level > 0)
                return;
            var totalMember = CreateTotalMember();
            membersCollection.Add(totalMember);
        }

        /// <summary>
        /// Attaches every member after the first as a child of groupMember, so for members a, b and
        /// c only b and c are added. Null or empty input, or a null groupMember, does nothing.
        /// </summary>
        protected override void AddCreatedMembersToCollection(IEnumerable<TablixMember> groupMembers, TablixMember groupMember)
        {
            if (groupMembers == null || !groupMembers.Any() || groupMember == null)
                return;
            for (var i = 1; i < groupMembers.Count(); i++)
                groupMember.TablixMembers.Add(groupMembers.ElementAt(i));
        }

        protected override (TablixMember, string) CreateGroupMember(GroupValue group, string suffix)
        {
            var groupName = string.Format(Constants.TablixRowGroupNamePattern, TablixName, group.SourceFieldName, suffix);
            // The name is stored on the group as well as returned, keeping the group and its
            // generated element under one name.
            group.GroupName = groupName;
            var groupElement = ElementsFactory.CreateTablixGroup(group.SourceFieldName, groupName);
            SetPageBreakAndSorting(groupElement, group);
            var headerElement = ElementsFactory.CreateFieldTablixHeader(group.SourceFieldName, GroupSize, true);
            var headerCell = headerElement.CellContents.ReportItem as TextBox;
            // The header content is expected to be a TextBox. The textbox and, when it is sited,
            // its designer site are both renamed to the group name.
            headerCell!.Name = groupName;
            if (headerCell.Site != null)
                headerCell.Site.Name = groupName;
            TablixStyles.ApplyDefaultGroupHeaderStyle(headerCell, group);
            // The header becomes a child member of the group element, which is returned together
            // with its name.
            groupElement.TablixMembers.Add(ElementsFactory.CreateTablixMember(headerElement));
            return (groupElement, groupName);
        }

        public IEnumerable<TablixMember> Build()
        {
            return BuildGroupsLayout();
        }
    }
}

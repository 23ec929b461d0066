/*
 * Property bag describing one row or column group level for the tablix generator: its source
 * field, sorting, total-row placement, formatting, paging and expand/collapse options.
 * InternalGroups holds at most one nested GroupValue, so a nested hierarchy is a singly linked
 * chain of levels.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups
{
    internal class GroupValue
    {
        internal string GroupName { get; set; }
        internal SortingItem SortingItem { get; set; }
        internal string SourceFieldName { get; set; }
        internal string HeaderText { get; set; }
        internal GroupValue InternalGroups { get; set; }
        internal bool IncludeTotal { get; set; }
        internal bool DisplayTotalBeforeGroup { get; set; }
        internal FormatType FormatType { get; set; }
        internal AlignmentType AlignmentType { get; set; }
        internal bool StartGroupOnNewPage { get; set; }
        internal bool ExpandCollapseGroup { get; set; }
    }
}

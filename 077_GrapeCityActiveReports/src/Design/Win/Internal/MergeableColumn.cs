/*
 * A column settings entry that also carries a merge policy fixed when it is created.
 * ColumnConverter uses it to mark grouping columns, with Always in the details and Never in the
 * header.
 */
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GroupingColumnSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.ColumnSettings;
    internal sealed class MergeableColumn : GroupingColumnSettings { 
        internal PageReportModel.MergePolicy MergePolicy => _mergePolicy;
 
        private PageReportModel.MergePolicy _mergePolicy;
        public MergeableColumn(PageReportModel.MergePolicy mergePolicy){ _mergePolicy = mergePolicy; } } }

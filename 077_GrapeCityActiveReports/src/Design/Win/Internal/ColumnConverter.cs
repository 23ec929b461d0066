/*
 * Builds the column entry for a grouping, so a grouped field can sit as a leading column beside
 * the ordinary data columns in the rows built by HeaderBuilder and DetailsBuilder.
 */
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ColumnConverter
    {
        internal static MergeableColumn Convert(HeaderFooterGroupSettings settings, PageReportModel.MergePolicy mergePolicy = PageReportModel.MergePolicy.Never)
        {
            // A null grouping still yields a column, with only the merge policy set and no field,
            // sorting or header text.
            if (settings == null)
            {
                return new MergeableColumn(mergePolicy);
            }
            // SortingItem is read without a null check, so non-null settings must carry one; the
            // header text comes from CaseSplitter applied to the source field name.
            return new MergeableColumn(mergePolicy)
            {
                SourceFieldName = settings.SourceFieldName,
                SortingItem = new DataBindingWizard.ViewModels.Grouping.SortingItem(settings.SortingItem.SortingType, settings.SortingItem.Name),
                HeaderText = CaseSplitter.Convert(settings.SourceFieldName),
            };
        }
    }
}

/*
 * Backs the chart step that chooses a category field and its sort order. The constructor builds
 * the selectable field list with the None placeholder first. It then asks CategoryGroupingResolver
 * for a starting GroupBy and preselects the sorting entry whose type is None.
 * CreateCategoriesSettings turns the current choices into a model, or into null when no category
 * field is chosen.
 */
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
    internal class ChartDataGroupingsCategoriesViewModel : ChartDataGroupingsBaseViewModel
    {
        private SortingItem _sortingValue;
        private ISchemaField _groupBy;

        public List<ISchemaField> Fields { get; }

        public SortingItem[] SortingValues => SortingItems.Values;

        public SortingItem SortingValue
        {
            get => _sortingValue;
            set => SetProperty(ref _sortingValue, value);
        }

        public ISchemaField GroupBy
        {
            get => _groupBy;
            set => SetProperty(ref _groupBy, value);
        }

        public ChartDataGroupingsCategoriesModel CreateCategoriesSettings()
        {
            // This is a reference comparison against the shared placeholder, so only that exact
            // instance counts as no grouping.
            if (GroupBy != SchemaField.None)
            {
                return new ChartDataGroupingsCategoriesModel
                {
                    GroupBy = GroupBy,
                    Sorting = SortingValue.SortingType
                };
            }

            return null;
        }

        public ChartDataGroupingsCategoriesViewModel(ISchemaField[] fields, DvChartTemplateType plotType, IEnumerable<ISchemaField> selectedValueFields)
        {
            Fields = new List<ISchemaField>(fields);
            // The placeholder goes at index 0 so it heads the list. The resolver below is given
            // the original fields array, which does not contain it.
            Fields.Insert(0, SchemaField.None);

            GroupBy = CategoryGroupingResolver.ResolveGrouping(selectedValueFields, fields, plotType);
            // This starts with the entry whose sorting type is None. If SortingItems.Values has no
            // such entry, SortingValue stays null.
            SortingValue = SortingValues.FirstOrDefault(v => v.SortingType == SortingType.None);
        }
    }
}

/*
 * Holds a chart's category grouping choice and its sort order. The constructor builds the field
 * list with NoneField.None first, preselects a field through ChartGroupingResolver and the
 * unsorted option, and CreateCategoriesSettings turns the choice into a CategoryGrouping2, or into
 * null when no grouping is chosen.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartCategoryViewModel : ChartFieldContext
    {
        public List<ISchemaField> Fields { get; }

        public SortingOption[] SortingValues => SortingOptions.Values;

        private SortingOption _sortingValue;

        public SortingOption SortingValue
        {
            get => _sortingValue;
            set => SetProperty(ref _sortingValue, value);
        }

        private ISchemaField _groupBy;

        public ISchemaField GroupBy
        {
            get => _groupBy;
            set => SetProperty(ref _groupBy, value);
        }

        public CategoryGrouping2 CreateCategoriesSettings()
        {
            // The casts force a reference comparison with the NoneField.None entry; choosing that
            // entry means no category, so null is returned.
            return (object)GroupBy != (object)NoneField.None
                    ? new CategoryGrouping2 { GroupBy = GroupBy, Sorting = SortingValue.SortingType }
                    : null;
        }

        public ChartCategoryViewModel(ISchemaField[] fields, DvChartTemplateType plotType, IEnumerable<ISchemaField> selectedValueFields)
        {
            Fields = new List<ISchemaField>(fields);
            // Inserted after the copy, so index 0 is the no-grouping choice while the resolver
            // below still receives only the real fields.
            Fields.Insert(0, NoneField.None);

            GroupBy = ChartGroupingResolver.ResolveGrouping(selectedValueFields, fields, plotType);
            SortingValue = SortingValues.FirstOrDefault(v => v.SortingType == SortingType.None);
        }
    }
}

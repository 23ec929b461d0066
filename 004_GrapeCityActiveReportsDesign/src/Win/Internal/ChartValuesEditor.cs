/*
 * Builds the collection editor for a chart's value list, choosing the title by plot type (gauges
 * get their own title) and the per-item editor by item type. Items are listed by their Caption
 * property.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Design.DdrDesigner.Designers.DvChart;
    using ActiveReports.Design.DataBindingWizard;
    using Design.DdrDesigner.Services.Infrastructure.ReportData;

    internal class ChartValuesEditor<TItem> : CollectionEditorBase2<TItem>
        where TItem : ValueItemBase
    {
        public ChartValuesEditor(ChartValueList<TItem> viewModel, DesignControlFactory ui, DvChartTemplateType plotType)
            : base(plotType != DvChartTemplateType.Gauge ? DataBindingWizardResources.ChartValuesTitle : DataBindingWizardResources.ChartGaugeValuesTitle, 
                viewModel.Values, 
                ui,
                new CollectionListAdapter<TItem>(viewModel.Values, ui, "Caption", false),
                GetItemEditor<ViewModelEditorBase<TItem>>(viewModel.Fields, ui),
                230,
                false,
                null)
        {
        }

        private static TEditor GetItemEditor<TEditor>(ISchemaField[] fields, DesignControlFactory ui) where TEditor : ViewModelEditorBase<TItem>
        {
            // FieldRangeViewModel items get the two-field range editor and every other item type
            // gets ChartFieldEditor; the as cast yields null if that editor is not a TEditor.
            if (typeof(TItem) == typeof(FieldRangeViewModel))
                return new ChartRangeEditor(fields, ui) as TEditor;
            return new ChartFieldEditor(fields, ui) as TEditor;
        }
    }
}

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

    /// <summary>
    /// Provides Chart Values section editor.
    /// </summary>
    internal class ChartValuesEditor<T> : CollectionEditor2<T>
        where T : ChartValueBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartValuesEditor{T}"/> class.
        /// </summary>
        /// <param name="config">The chart values view model.</param>
        /// <param name="parentView">The parent view.</param>
        /// <param name="templateType">The chart template type.</param>
        public ChartValuesEditor(ChartValuesViewModel<T> config, ControlFactory parentView, DvChartTemplateType templateType)
            : base(templateType != DvChartTemplateType.Gauge ? DataBindingWizardResources.ChartValuesTitle : DataBindingWizardResources.ChartGaugeValuesTitle, config.Values, parentView, new ItemsListModel<T>(config.Values, parentView, "Caption", false), GetItemEditor<ViewBase<T>>(config.Fields, parentView), 230, false, null)
        {
        }

        /// <summary>
        /// Range values get a RangeFieldEditor and all other value types get an
        /// AggregateFieldEditor2. The result is cast with "as", so a mismatch with TEditor would
        /// yield null.
        /// </summary>
        private static TEditor GetItemEditor<TEditor>(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] fields, ControlFactory parentView)
            where TEditor : ViewBase<T>
        {
            return typeof(T) == typeof(ChartRangeValue) ? (object)new RangeFieldEditor(fields, parentView) as TEditor : (object)new AggregateFieldEditor2(fields, parentView) as TEditor;
        }
    }
}

using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart
{
    /// <summary>
    /// Main model for gauge range properties
    /// </summary>
    internal class GaugeRangesViewModel : ActiveModel
    {
        private List<GaugeRangeViewModel> _values;

        public GaugeRangesViewModel(ISchemaField[] dataSetFields)
        {
            // Unlike chart values, ranges always allow every editor action, whatever the fields
            // are.
            Fields = dataSetFields;
            _values = new List<GaugeRangeViewModel>();
            Values = new CollectionItemsViewModel<GaugeRangeViewModel>(CollectionEditorAction.All, _values);
            Values.CreateItem = CreateGaugeRangeValue;
        }

        /// <summary>
        /// Gets datasource dataset fields.
        /// </summary>
        internal ISchemaField[] Fields { get; }

        private GaugeRangeViewModel CreateGaugeRangeValue()
        {
            // Fields must be non-null here; an empty array gives a range with a null field.
            return new GaugeRangeViewModel(Fields.FirstOrDefault(), () => { return _values; });
        }

        /// <summary>
        /// Gets collection of values.
        /// </summary>
        internal CollectionItemsViewModel<GaugeRangeViewModel> Values { get; }

        /// <summary>
        /// Returns count of seleceted ranges.
        /// </summary>
        internal int CountValues => _values?.Count ?? 0;


        /// <summary>
        /// Creates range settings from gauge range view model.
        /// </summary>
        /// <returns>Collection of the gauge range.</returns>
        public IEnumerable<RangeSettings> CreateRangesSettings()
        {
            // Lazy: the settings are built each time the sequence is enumerated.
            foreach (var value in _values)
            {
                yield return value.CreateGaugeRangeSettings();
            }
        }
    }
}

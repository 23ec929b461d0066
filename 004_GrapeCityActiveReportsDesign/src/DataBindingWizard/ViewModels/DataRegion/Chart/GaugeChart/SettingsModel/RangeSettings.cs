using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel
{
    /// <summary>
    /// Gauge Range Settings.
    /// </summary>
    internal class RangeSettings
    {
        /// <summary>
        /// Schema field.
        /// </summary>
        public ISchemaField SchemaField { get; set; }

        /// <summary>
        /// Aggregation types.
        /// </summary>
        public AggregateType Aggregate { get; set; }

        /// <summary>
        /// Color.
        /// </summary>
        public Color? Color { get; set; }

        /// <summary>
        /// Gauge values collection name.
        /// </summary>
        public string Name { get; set; }
    }
}

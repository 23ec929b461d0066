using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// The settings of the Excel data export (<see cref="ExcelTransformationDevice"/>): the file format, with the CSV
    /// and Excel 2007+ settings, read from and written to the names and values that the export takes.
    /// </summary>
    public sealed class Settings : ISettings
    {
        public Settings()
        {
            Csv = new CsvSettings();
            Xlsx = new XlsxSettings();
            this.ApplyDefaults();
        }

        public Settings(NameValueCollection settings) : this()
        {
            ApplySettings(settings);
        }

        /// <summary>Gets or sets the format the data is written in.</summary>
        [DefaultValue(ExcelDataFileFormat.Xlsx)]
        public ExcelDataFileFormat FileFormat { get; set; }

        /// <summary>Gets the settings of the CSV format.</summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CsvSettings Csv { get; private set; }

        /// <summary>Gets the settings of the Excel 2007+ format.</summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public XlsxSettings Xlsx { get; private set; }

        public NameValueCollection GetSettings()
        {
            var rv = new NameValueCollection();
            rv.UpdateSettings(this);
            rv.UpdateSettings(Csv);
            rv.UpdateSettings(Xlsx);
            return rv;
        }

        public void ApplySettings(NameValueCollection settings)
        {
            (settings ?? new NameValueCollection()).ApplyTo(this, true);
        }
    }
}

using System.ComponentModel;
using System.Text;
using GrapeCity.ActiveReports.Export.Xml.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using System.Threading;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Represents the CSV rendering extension.
	/// </summary>
	public class CsvRenderingExtension : ConfigurableRenderingExtension<CsvRenderingExtension.Settings>
	{
		/// <inheritdoc />
		protected override void Render(Settings settings, StreamProvider streams, IReport report, CancellationToken cancel)
		{
			// Runs before the output stream is created, so a missing rows delimiter fails without
			// leaving an empty primary stream.
			Validate(settings);
			// The primary stream must exist before GetPrimaryStream is called.
			streams.CreatePrimaryStream("text/csv", "csv");
			// The writer uses the chosen encoding. Disposing the writer flushes the text and also
			// closes the stream.
			using (var stream = streams.GetPrimaryStream().OpenStream())
			using (var writer = new System.IO.StreamWriter(stream, settings.Encoding))
			{
				// Every option except Encoding is passed on; Encoding only affects the writer
				// above.
				CsvExport.Export(report, writer, cancel, new CsvExportSettings
				{
					NoHeader = settings.NoHeader,
					ColumnsDelimiter = settings.ColumnsDelimiter,
					QuotationSymbol = settings.QuotationSymbol,
					QuotationMode = settings.QuotationMode,
					RowsDelimiter = settings.RowsDelimiter,
					DateTimeFormat = settings.DateTimeFormat,
					NumericFormat = settings.NumericFormat,
				});
			}
		}

		/// <summary>
		/// Only the rows delimiter is checked. An empty column delimiter or format string is passed
		/// on unchanged.
		/// </summary>
		private void Validate(Settings settings)
		{
			// Both null and "" are rejected, which matches the NonEmpty mark on RowsDelimiter.
			if (string.IsNullOrEmpty(settings.RowsDelimiter))
			{
				// The string given here becomes the parameter name, not the message, because of
				// the single-argument constructor being used.
				throw new System.ArgumentOutOfRangeException("You must specify the rows delimiter.");
			}
		}

		/// <summary>
		/// Represents CSV rendering settings for public API.
		/// </summary>
		public new class Settings : SettingsBase
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="CsvRenderingExtension.Settings"/> class.
			/// </summary>
			public Settings() => this.ApplyDefaults();

			/// <summary>
			/// Gets or sets the string that separates columns.
			/// </summary>
			[System.ComponentModel.DefaultValue(",")]
			[TypeConverter(typeof(LineEndingConverter))]
			[ResourceDisplayName("CsvRenderingExtension_Settings_ColumnsDelimiter_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_ColumnsDelimiter_Description")]
			public string ColumnsDelimiter { get; set; }

			/// <summary>
			/// Gets or sets the string that separates rows.
			/// </summary>
			[System.ComponentModel.DefaultValue("\r\n")]
			[TypeConverter(typeof(LineEndingConverter))]
			[ResourceDisplayName("CsvRenderingExtension_Settings_RowsDelimiter_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_RowsDelimiter_Description")]
			[NonEmpty]
			public string RowsDelimiter { get; set; }

			/// <summary>
			/// Gets or sets the character with which the text is wrapped for quotation.
			/// </summary>
			[System.ComponentModel.DefaultValue('"')]
			[ResourceDisplayName("CsvRenderingExtension_Settings_QuotationSymbol_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_QuotationSymbol_Description")]
			[TypeConverter(typeof(LineEndingConverter))]
			public char QuotationSymbol { get; set; }

			/// <summary>
			/// Gets or sets the quotation mode that is applied to the report output.
			/// </summary>
			[System.ComponentModel.DefaultValue(default(QuotationMode))]
			[TypeConverter(typeof(QuotationModeConverter))]
			[ResourceDisplayName("CsvRenderingExtension_Settings_QuotationMode_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_QuotationMode_Description")]
			public QuotationMode QuotationMode { get; set; }

			/// <summary>
			/// Gets or sets the string encoding.
			/// </summary>
			[System.ComponentModel.DefaultValue("UTF-8")]
			[TypeConverter(typeof(EncodingConverter))]
			[ResourceDisplayName("CsvRenderingExtension_Settings_Encoding_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_Encoding_Description")]
			public Encoding Encoding { get; set; }

			/// <summary>
			/// Gets or sets a value indicating whether the exported CSV file has a header row.
			/// </summary>
			[System.ComponentModel.DefaultValue(false)]
			[ResourceDisplayName("CsvRenderingExtension_Settings_NoHeader_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_NoHeader_Description")]
			public bool NoHeader { get; set; }

			/// <summary>
			/// Gets or sets the default format to apply to DateTime fields. 
			/// </summary>
			[System.ComponentModel.DefaultValue("")]
			[ResourceDisplayName("CsvRenderingExtension_Settings_DateTimeFormat_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_DateTimeFormat_Description")]
			public string DateTimeFormat { get; set; } = string.Empty;

			/// <summary>
			/// Gets or sets the default format to apply to numeric fields (Single, Double, Decimal). 
			/// </summary>
			[System.ComponentModel.DefaultValue("")]
			[ResourceDisplayName("CsvRenderingExtension_Settings_NumericFormat_Name")]
			[ResourceDescription("CsvRenderingExtension_Settings_NumericFormat_Description")]
			public string NumericFormat { get; set; } = string.Empty;
		}
	}
}

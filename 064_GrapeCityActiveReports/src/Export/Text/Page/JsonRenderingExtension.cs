using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Xml.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using System.Threading;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// 	Represents the JavaScript Object Notation (JSON) rendering extension.
	/// </summary>
	public class JsonRenderingExtension : ConfigurableRenderingExtension<JsonRenderingExtension.Settings>
	{
		/// <inheritdoc />
		protected override void Render(Settings settings, StreamProvider streams, IReport report, CancellationToken cancel)
		{
			// The primary stream must be created before it can be opened.
			streams.CreatePrimaryStream("application/json", "json");
			// No encoding is given, so the StreamWriter falls back to its own default of UTF-8.
			using (var stream = streams.GetPrimaryStream().OpenStream())
			using (var writer = new System.IO.StreamWriter(stream))
			{
				// Only the two flags below are passed on to the exporter.
				JsonExport.Export(report, writer, cancel, new JsonExportSettings
				{
					Formatted = settings.Formatted,
					QuotePropertyNames = settings.QuotePropertyNames,
				});
			}
		}

		/// <summary>
		/// Represents JSON rendering settings for public API.
		/// </summary>
		public new class Settings : SettingsBase
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="JsonRenderingExtension.Settings"/> class.
			/// </summary>
			public Settings() => this.ApplyDefaults();

			/// <summary>
			/// Gets or sets a value indicating whether the exported JSON file has a special format applied (formatting, indentation, etc.).
			/// </summary>
			[System.ComponentModel.DefaultValue(true)]
			[ResourceDisplayName("JsonRenderingExtension_Settings_Formatted_Name")]
			[ResourceDescription("JsonRenderingExtension_Settings_Formatted_Description")]
			public bool Formatted { get; set; }

			/// <summary>
			/// Gets or sets a value indicating whether to quote property names.
			/// </summary>
			[System.ComponentModel.DefaultValue(false)]
			[ResourceDisplayName("JsonRenderingExtension_Settings_QuotePropertyNames_Name")]
			[ResourceDescription("JsonRenderingExtension_Settings_QuotePropertyNames_Description")]
			public bool QuotePropertyNames { get; set; }
		}
	}
}

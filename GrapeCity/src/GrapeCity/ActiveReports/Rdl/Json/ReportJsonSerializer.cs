/*
 * Converts page report models to and from JSON text with System.Text.Json, using one shared
 * options object that carries a long list of custom converters. The Save overloads pass from file
 * to stream to text writer, and only the text writer overload actually serializes. The Load
 * overloads pass the same way down to a text reader overload, which reads the whole input and then
 * deserializes it. Serialize and Deserialize wrap those text overloads with in-memory string
 * writers and readers, while DeserializeAsync reads a stream directly into any requested type.
 * GetSerializerOptions is public so other code can build the same settings, optionally indented.
 */
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Asp = GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Rdl.Json
{
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;

	/// <summary>
	/// Provides a method to serialize and deserialize reports using json.
	/// </summary>
	public static class ReportJsonSerializer
	{
		/// <summary>
		/// Built once with formatted left false, so all output from this class is compact, and
		/// every call reuses the same instance. System.Text.Json caches type metadata per options
		/// instance and makes the instance read-only after first use, so sharing it avoids
		/// rebuilding the converter list for each call.
		/// </summary>
		private static readonly JsonSerializerOptions JsonSerializerOptions = GetSerializerOptions();

		/// <summary>
		/// Deserializes a report in JSON format and returns the reconstructed report.
		/// </summary>
		/// <param name="utf8Stream">UTF-8 Stream which contains a compliant to JSON technical report</param>
		/// <typeparam name="T">The return type</typeparam>
		/// <returns>The report instance</returns>
		public static async Task<T> DeserializeAsync<T>(Stream utf8Stream)
		{
			// T is not limited to Report; any type handled by the shared converters can be read
			// this way. The stream is read but not disposed here, so the caller still owns it.
			var o = await JsonSerializer.DeserializeAsync<T>(utf8Stream, JsonSerializerOptions);
			return o;
		}

		/// <summary>
		/// Generates a json representation of the report object.
		/// </summary>
		/// <param name="report">report instance</param>
		/// <returns>report output of json format</returns>
		public static string Serialize(Report report)
		{
			// The whole JSON text is gathered in this builder through a StringWriter and returned
			// only after the writer is disposed.
			var sb = new StringBuilder();
			using (var writer = new StringWriter(sb))
			{
				Save(report, writer);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The string is wrapped in a StringReader so it goes through the same text reader path as
		/// file and stream input.
		/// </summary>
		public static Report Deserialize(string json)
		{
			return Load(new StringReader(json));
		}

		/// <summary>
		/// Saves the report in json format to specified path.
		/// </summary>
		/// <param name="report">the report</param>
		/// <param name="file">path to saved file</param>
		public static void Save(Report report, FileInfo file)
		{
			// FileInfo.Create creates the file or truncates an existing one, so any previous
			// content is replaced.
			using (var output = file.Create())
			{
				Save(report, output);
			}
		}

		/// <summary>
		/// Saves the report to specified stream.
		/// </summary>
		/// <param name="report">the report</param>
		/// <param name="output">stream to save on</param>
		public static void Save(Report report, Stream output)
		{
			// StreamWriter writes UTF-8 without a byte order mark by default. Disposing it flushes
			// the text and also closes the caller's stream, so the stream cannot be written to
			// after Save returns.
			using (var writer = new StreamWriter(output))
			{
				Save(report, writer);
			}
		}

		/// <summary>
		/// Write to specified text writer.
		/// </summary>
		/// <param name="report">the report</param>
		/// <param name="textWriter">text writer to write and save</param>
		internal static void Save(Report report, TextWriter textWriter)
		{
			// The full JSON string is built in memory before any of it is written, so a
			// serialization exception leaves the writer untouched.
			var json = JsonSerializer.Serialize(report, JsonSerializerOptions);
			textWriter.Write(json);
		}

		/// <summary>
		/// Reads the report from the specified path.
		/// </summary>
		/// <param name="file">path to json file</param>
		/// <returns>report instance</returns>
		public static Report Load(FileInfo file)
		{
			// The file stream is disposed as soon as Load returns, after the report has been fully
			// read.
			using (var input = file.OpenRead())
			{
				return Load(input);
			}
		}

		/// <summary>
		/// Reads the report from the specified stream.
		/// </summary>
		/// <param name="input">stream</param>
		/// <returns>report instance</returns>
		public static Report Load(Stream input)
		{
			// StreamReader uses a byte order mark if one is present and otherwise assumes UTF-8.
			// Disposing the reader also closes the input stream.
			using (var reader = new StreamReader(input))
			{
				return Load(reader);
			}
		}

		internal static Report Load(TextReader textReader)
		{
			// ReadToEnd loads the whole text before parsing, so large reports are held in memory
			// twice for a short time. A JSON null literal gives back a null Report.
			return JsonSerializer.Deserialize<Report>(textReader.ReadToEnd(), JsonSerializerOptions);
		}

		/// <summary>
		/// Each call returns a new options instance, and formatted only switches indentation on.
		/// Relaxed escaping writes characters such as &lt;, &gt; and non-ASCII letters as they are.
		/// IgnoreNullValues drops null properties on write and skips nulls on read.
		/// AllowTrailingCommas accepts hand-edited JSON. MaxDepth 256 lifts the default limit of 64
		/// so deeply nested report trees still parse. System.Text.Json uses the first converter in
		/// the list whose CanConvert accepts a type, so order decides which converter wins. The
		/// JsonStringEnumConverter writes enums as their names.
		/// </summary>
		public static JsonSerializerOptions GetSerializerOptions(bool formatted = false)
			=> new JsonSerializerOptions
			{
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
				WriteIndented = formatted,
				IgnoreNullValues = true,
				IgnoreReadOnlyProperties = false,
				AllowTrailingCommas = true,
				MaxDepth = 256,
				Converters =
				{
					new JsonStringEnumConverter(),
					new Asp.Serialization.ExpressionInfoConverter(),
					new Asp.Serialization.ReportElementJsonConverter(),
					new Asp.Serialization.DataSetConverter2(),
					new Asp.Serialization.PageConverter(),
					new Asp.Serialization.ColorJsonConverter(),
					new Asp.Serialization.FontJsonConverter(),
					new Asp.Serialization.ThicknessJsonConverter(),
					new Asp.Serialization.UnitJsonConverter(),
					new Asp.Serialization.CodedJsonConverter<PartItem>(Asp.Serialization.PartItemCoders.Instance),
					new Asp.Serialization.ObjectTypeJsonConverter(),
					new Asp.Serialization.ReflectiveJsonConverter<Border>(),
					new Asp.Serialization.ReflectiveJsonConverter<DefaultValue>(),
					new Asp.Serialization.ReflectiveJsonConverter<CustomPropertyDefinition>(),
					new Asp.Serialization.ReflectiveJsonConverter<BackgroundImage>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.ReportItem>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.ReportStyle>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.CustomPaletteInfo>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.ToggleImage>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.UserSort>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Filter>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TablixHeader>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TablixMember>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TablixHierarchy>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TablixCell>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TablixRow>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TablixBody>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.SortExpression>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Group>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVBar>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVGlobalLegend>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVAxis>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVLegend>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVPlotArea>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVSubfield>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVEncodingField>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVAggregateEncoding>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVDetailEncoding>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVCategoryEncoding>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVValueAggregateEncoding>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVPlotEncodings>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVTextConfig>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVTooltipConfig>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVLineStyle>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVPlotConfig>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVPlot>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DVHeaderFooter>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Section>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Page>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Query>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Report>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Layer>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DocumentMap>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.FixedPageItem>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableCell>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableRow>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableColumn>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableHeader>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableFooter>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableDetails>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableGroup>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Code49Options>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.DataMatrixOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Ean128Fnc1Options>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.GS1CompositeOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.MaxiCodeOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.MicroPDF417Options>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.MicroQRCodeOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Pdf417Options>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.QRCodeOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.AztecOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.QuietZone>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.RssExpandedStacked>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.SupplementOptions>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.TableOfContentsLevel>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Point>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Action>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Drillthrough>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.Parameter>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.LocalizationResource>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.LocalizationItem>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.BandedListBand>(),
					new Asp.Serialization.ReflectiveJsonConverter<Design.BandedListGroup>()
				}
			};
	}
}

/*
 * Reads and writes report definitions as JSON through System.Text.Json, using one shared options
 * instance built by GetSerializerOptions. Each public Save and Load overload wraps its target in a
 * TextWriter or TextReader and ends in the internal Save(Report, TextWriter) or Load(TextReader).
 * Output is therefore built as one complete string before it is written, and input is read fully
 * into a string before it is parsed. The registered converters for enums, expressions, units,
 * styles and many design types decide how the report graph maps to JSON.
 */
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.ActiveReports.Rdl.Json
{
    /// <summary>
    /// JSON format serialization methods for reports.
    /// </summary>
    public static class ReportJsonSerializer
    {
        /// <summary>
        /// Built once, when the class is first used, with indentation turned off; indented output
        /// needs a separate instance from GetSerializerOptions(true).
        /// </summary>
        private static readonly JsonSerializerOptions JsonSerializerOptions = GetSerializerOptions();

        /// <summary>
        /// Deserializes the specified UTF-8 JSON to the instance of the type.
        /// </summary>
        /// <typeparam name="T">Type to deserialize to.</typeparam>
        /// <param name="utf8Stream">UTF-8 JSON stream.</param>
        public static async Task<T> DeserializeAsync<T>(Stream utf8Stream)
        {
            // Unlike the Load methods, this reads asynchronously and can produce any type T with
            // the same converters; it does not dispose utf8Stream.
            return await JsonSerializer.DeserializeAsync<T>(utf8Stream, JsonSerializerOptions);
        }

        /// <summary>
        /// Serializes the specified report to a string.
        /// </summary>
        /// <param name="report">The report definition to serialize.</param>
        /// <returns>JSON as string.</returns>
        public static string Serialize(Report report)
        {
            var stringBuilder = new StringBuilder();
            // StringWriter appends directly to stringBuilder, so once the using block ends the
            // builder holds the full JSON written by Save.
            using (var stringWriter = new StringWriter(stringBuilder))
            {
                Save(report, stringWriter);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Deserializes the specified report definition from a string.
        /// </summary>
        /// <param name="json">JSON string.</param>
        /// <returns>Report definition.</returns>
        public static Report Deserialize(string json)
        {
            // Load reads the StringReader to the end before parsing; a null json makes the
            // StringReader constructor throw.
            return Load(new StringReader(json));
        }

        /// <summary>
        /// Serializes the specified report to the specified file.
        /// </summary>
        /// <param name="report">The report definition to serialize.</param>
        /// <param name="file">The file to serialize report definition to.</param>
        public static void Save(Report report, FileInfo file)
        {
            // FileInfo.Create creates the file or truncates an existing one, so a previous file at
            // that path is overwritten.
            using (var fileStream = file.Create())
            {
                Save(report, fileStream);
            }
        }

        /// <summary>
        /// Serializes the specified report to the specified output stream.
        /// </summary>
        /// <param name="report">The report definition to serialize.</param>
        /// <param name="output">The stream to serialize report definition to.</param>
        public static void Save(Report report, Stream output)
        {
            // StreamWriter writes UTF-8 without a byte order mark by default, and disposing it
            // flushes the text and also closes output, so the caller's stream cannot be used
            // afterwards.
            using (var streamWriter = new StreamWriter(output))
            {
                Save(report, streamWriter);
            }
        }

        internal static void Save(Report report, TextWriter textWriter)
        {
            // The whole report becomes one string with the shared options and is written in a
            // single call; this method neither flushes nor disposes textWriter and leaves that to
            // the overloads above.
            var jsonString = JsonSerializer.Serialize(report, JsonSerializerOptions);
            textWriter.Write(jsonString);
        }

        /// <summary>
        /// Deserializes the report definition from the specified file.
        /// </summary>
        /// <param name="file">The file to deserialize report definition from.</param>
        /// <returns>The report definition.</returns>
        public static Report Load(FileInfo file)
        {
            // OpenRead throws if the file is missing; the file stream is closed once Load returns.
            using (var fileStream = file.OpenRead())
            {
                return Load(fileStream);
            }
        }

        /// <summary>
        /// Deserializes the report definition from the specified input stream.
        /// </summary>
        /// <param name="input">The stream to deserialize report definition from.</param>
        /// <returns>The report definition.</returns>
        public static Report Load(Stream input)
        {
            // StreamReader picks the encoding from a byte order mark and otherwise uses UTF-8;
            // disposing it also closes input.
            using (var streamReader = new StreamReader(input))
            {
                return Load(streamReader);
            }
        }

        internal static Report Load(TextReader textReader)
        {
            // The full text is read before parsing. Empty or malformed JSON makes JsonSerializer
            // throw a JsonException, while the JSON literal null returns a null Report.
            return JsonSerializer.Deserialize<Report>(textReader.ReadToEnd(), JsonSerializerOptions);
        }

        /// <summary>
        /// Gets JsonSerializerOptions configured for serialization or deserialization.
        /// </summary>
        /// <returns>Options.</returns>
        public static JsonSerializerOptions GetSerializerOptions(bool formatted = false)
        {
            // UnsafeRelaxedJsonEscaping leaves non-ASCII text and characters such as '<', '>' and
            // '&' unescaped in the output. Null properties are dropped when writing, and trailing
            // commas are accepted when reading. MaxDepth of 256 lets deeper nesting parse than the
            // library default of 64.
            var options = new JsonSerializerOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                WriteIndented = formatted,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                IgnoreReadOnlyProperties = false,
                AllowTrailingCommas = true,
                MaxDepth = 256,
                Converters =
                {
                    new JsonStringEnumConverter(),
                    new EnumValueConverter(),
                    new ExpressionConverter(),
                    new DateTimeConverter(),
                    new ColorConverter(),
                    new UnitConverter(),
                    new StyleConverter(),
                    new PaddingConverter(),
                    new BorderStyleConverter(),
                    new ReportItemCoderConverter<PageReportModel.PartItem>(PartItemCoders.Instance),
                    new MappedPropertiesConverter(),
                    new ObjectCoderConverter<PageReportModel.Border>(),
                    new ObjectCoderConverter<PageReportModel.DefaultValue>(),
                    new ObjectCoderConverter<PageReportModel.CustomPropertyDefinition>(),
                    new ObjectCoderConverter<PageReportModel.BackgroundImage>(),
                    new ObjectCoderConverter<Design.ReportItem>(),
                    new ObjectCoderConverter<Design.ReportStyle>(),
                    new ObjectCoderConverter<Design.CustomPaletteInfo>(),
                    new ObjectCoderConverter<Design.ToggleImage>(),
                    new ObjectCoderConverter<Design.UserSort>(),
                    new ObjectCoderConverter<Design.Filter>(),
                    new ObjectCoderConverter<Design.TablixHeader>(),
                    new ObjectCoderConverter<Design.TablixMember>(),
                    new ObjectCoderConverter<Design.TablixHierarchy>(),
                    new ObjectCoderConverter<Design.TablixCell>(),
                    new ObjectCoderConverter<Design.TablixRow>(),
                    new ObjectCoderConverter<Design.TablixBody>(),
                    new ObjectCoderConverter<Design.SortExpression>(),
                    new ObjectCoderConverter<Design.Group>(),
                    new ObjectCoderConverter<Design.Section>(),
                    new ObjectCoderConverter<Design.Page>(),
                    new ObjectCoderConverter<Design.Query>(),
                    new ObjectCoderConverter<Design.Report>(),
                    new ObjectCoderConverter<Design.Layer>(),
                    new ObjectCoderConverter<Design.DocumentMap>(),
                    new ObjectCoderConverter<Design.FixedPageItem>(),
                    new ObjectCoderConverter<Design.TableCell>(),
                    new ObjectCoderConverter<Design.TableRow>(),
                    new ObjectCoderConverter<Design.TableColumn>(),
                    new ObjectCoderConverter<Design.TableHeader>(),
                    new ObjectCoderConverter<Design.TableFooter>(),
                    new ObjectCoderConverter<Design.TableDetails>(),
                    new ObjectCoderConverter<Design.TableGroup>(),
                    new ObjectCoderConverter<Design.Code49Options>(),
                    new ObjectCoderConverter<Design.DataMatrixOptions>(),
                    new ObjectCoderConverter<Design.Ean128Fnc1Options>(),
                    new ObjectCoderConverter<Design.GS1CompositeOptions>(),
                    new ObjectCoderConverter<Design.MaxiCodeOptions>(),
                    new ObjectCoderConverter<Design.MicroPDF417Options>(),
                    new ObjectCoderConverter<Design.MicroQRCodeOptions>(),
                    new ObjectCoderConverter<Design.Pdf417Options>(),
                    new ObjectCoderConverter<Design.QRCodeOptions>(),
                    new ObjectCoderConverter<Design.AztecOptions>(),
                    new ObjectCoderConverter<Design.QuietZone>(),
                    new ObjectCoderConverter<Design.RssExpandedStacked>(),
                    new ObjectCoderConverter<Design.SupplementOptions>(),
                    new ObjectCoderConverter<Design.TableOfContentsLevel>(),
                    new ObjectCoderConverter<Design.Point>(),
                    new ObjectCoderConverter<Design.Action>(),
                    new ObjectCoderConverter<Design.Drillthrough>(),
                    new ObjectCoderConverter<Design.Parameter>(),
                    new ObjectCoderConverter<Design.LocalizationResource>(),
                    new ObjectCoderConverter<Design.LocalizationItem>(),
                    new ObjectCoderConverter<Design.BandedListBand>(),
                    new ObjectCoderConverter<Design.BandedListGroup>(),
                },
            };
            // Every call returns a new instance with newly constructed converters.
            // System.Text.Json uses the first converter in the list that accepts a type, so list
            // position decides which converter wins when more than one accepts the same type.
            return options;
        }
    }
}

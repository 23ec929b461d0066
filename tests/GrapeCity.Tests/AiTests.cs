using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AiServer;
using GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.ReportFromImage;
using GrapeCity.ActiveReports.Design.AI.AzureOpenAI;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;
using GrapeCity.ActiveReports.Design.AI.Google;
using GrapeCity.ActiveReports.Design.AI.Ollama;
using GrapeCity.ActiveReports.Design.AI.OpenAI;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.ErrorCodes;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.PageReportModel;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The designer's AI helpers as its "create a data region" command runs them: a connector's factory builds the
    /// data regions builder from its settings, the builder asks the AI service (the stand-in in stubs/AiServer, on a
    /// free loopback port) and checks the answer, then 020's sanitizer and converter turn it into report items. The
    /// tests call these two steps (internal) by reflection; ChartdefTests runs the orchestrator that chains them.
    /// </summary>
    public class AiTests : IDisposable
    {
        private static readonly SchemaField[] Fields =
        {
            new SchemaField("Amount", typeof(decimal)), new SchemaField("Region", typeof(string)), new SchemaField("Product", typeof(string))
        };

        private readonly AiStandIn _server = new AiStandIn();

        public void Dispose() => _server.Dispose();

        private NameValueCollection Settings(string endpoint, string skip = null)
        {
            var settings = new NameValueCollection { { "Model", "model-1" }, { "ApiKey", "key-1" }, { "Endpoint", endpoint }, { "DeploymentName", "deployment-1" } };
            settings.Remove(skip);
            return settings;
        }

        private static Task<DataRegionsResult> Build(IDataRegionsBuilderFactory factory, NameValueCollection settings) =>
            factory.Create(settings).BuildDataRegionsAsync(new BuildSettings(DataRegionBuilderType.Table, Fields));

        private static List<ReportItemDescriptor> Convert(DataRegionsResult result)
        {
            var library = typeof(ConverterSettings).Assembly;
            var sanitized = library.GetType("GrapeCity.ActiveReports.Design.AI.Reporting.Charts.TableResultSanitizer")
                .GetMethod("Sanitize", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { result, Fields });
            var items = library.GetType("GrapeCity.ActiveReports.Design.AI.Reporting.Charts.ReportItemConverter")
                .GetMethod("ConvertToReportItem", BindingFlags.Static | BindingFlags.Public)
                .Invoke(null, new object[] { ((DataRegionsResult)sanitized).DataRegions, new ConverterSettings(Fields, "Sales") });
            return ((IEnumerable<ReportItemDescriptor>)items).ToList();
        }

        private static IEnumerable<string> Texts(TableRowCollection rows) =>
            rows?.Cast<TableRow>().SelectMany(row => row.TableCells.Cast<TableCell>()).SelectMany(cell => cell.ReportItems.Cast<ReportItem>())
                .OfType<TextBox>().Select(box => box.Value.ToString()) ?? Enumerable.Empty<string>();

        [Fact]
        public async Task CreatesATableFromAPromptOverADataSet()
        {
            var result = await Build(new OpenAIDataRegionsBuilderFactory(), Settings(_server.Url + "v1/"));

            Assert.True(result.BuilderResult == BuilderResult.Success, result.Message);
            var prompt = (string)System.Text.Json.Nodes.JsonNode.Parse(_server.Requests[0])["messages"][0]["content"];
            Assert.Contains("\"Region\" with data type \"String\"", prompt);
            var table = Assert.IsType<Table>(Assert.Single(Convert(result)).ReportItem);
            var report = new Report();
            report.Body.ReportItems.Add(table);
            Assert.Equal("Sales", table.DataSetName);
            var group = Assert.Single(table.TableGroups.Cast<TableGroup>());
            Assert.Equal("=Fields!Region.Value", group.Grouping.GroupExpressions[0].ToString());
            Assert.Equal(new[] { "=Fields!Amount.Value" }, Texts(table.Details?.TableRows));
            Assert.Contains("=\"Region: \" & Fields!Region.Value", Texts(group.Header?.TableRows));
            var footer = string.Join("\n", Texts(group.Footer?.TableRows));
            Assert.Contains("Format(Sum(Fields!Amount.Value), \"g15\")", footer);
            Assert.Contains("Count(Fields!Amount.Value)", footer);
            var detail = table.Details.TableRows[0].TableCells[0].ReportItems.Cast<TextBox>().Single();
            Assert.Equal("g15", detail.Style.Format.ToString());
            Assert.Equal("Left", detail.Style.TextAlign.ToString());
        }

        [Fact]
        public async Task EachConnectorBuildsItsClientFromItsSettings()
        {
            foreach (var factory in new IDataRegionsBuilderFactory[] { new OllamaDataRegionsBuilderFactory(), new GeminiDataRegionsBuilderFactory(), new AzureOpenAIDataRegionsBuilderFactory() })
            {
                var result = await Build(factory, Settings(_server.Url));
                Assert.True(result.BuilderResult == BuilderResult.Success, result.Message);
                Assert.Single(Convert(result));
            }
            Assert.Equal(3, _server.Requests.Count);
        }

        [Fact]
        public async Task AMissingKeyOrEndpointIsRefused()
        {
            var cases = new (IDataRegionsBuilderFactory, string, AIDataRegionErrorCode)[]
            {
                (new OpenAIDataRegionsBuilderFactory(), "ApiKey", AIDataRegionErrorCode.UndefinedProperty),
                (new GeminiDataRegionsBuilderFactory(), "ApiKey", AIDataRegionErrorCode.InvalidArgument),
                (new OllamaDataRegionsBuilderFactory(), "Endpoint", AIDataRegionErrorCode.OllamaMissingModelSetting),
                (new AzureOpenAIDataRegionsBuilderFactory(), "Endpoint", AIDataRegionErrorCode.RequiredSettingIsNull),
            };
            foreach (var (factory, setting, code) in cases)
            {
                var error = await Assert.ThrowsAsync<AIDataRegionException>(() => Build(factory, Settings(_server.Url, skip: setting)));
                Assert.Equal(code, error.ErrorCode);
                Assert.Equal(setting, error.Description);
            }
            var refused = Assert.Throws<ReportFromImageException>(() => new ReportImageAnalyzerFactory().Create(Settings(_server.Url, skip: "Endpoint")));
            Assert.Equal(ReportFromImageErrorCode.SettingNameNotFound, refused.ErrorCode);
            Assert.Equal("Endpoint", refused.Description);
            Assert.Empty(_server.Requests);
        }

        [Fact]
        public async Task AReportImageIsAnalyzedIntoItsTables()
        {
            var image = new MemoryStream();
            using (var bitmap = new Bitmap(300, 200))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                foreach (var y in new[] { 20, 60, 100, 140 })
                    graphics.DrawLine(Pens.Black, 20, y, 280, y);
                foreach (var x in new[] { 20, 150, 280 })
                    graphics.DrawLine(Pens.Black, x, 20, x, 140);
                bitmap.Save(image, ImageFormat.Png);
            }
            image.Position = 0;

            var result = await new ReportImageAnalyzerFactory().Create(Settings(_server.Url)).AnalyzeReportImage(image);

            Assert.Equal(300, result.Pages.Single().Width);
            var table = Assert.Single(result.Tables);
            Assert.Equal(6, table.Cells.Count);
            var cell = table.Cells.Single(c => c.RowIndex == 2 && c.ColumnIndex == 1).BoundingRegions.Single();
            Assert.Equal((150f, 100f, 130f, 40f), (cell.X, cell.Y, cell.Width, cell.Height));
        }

        [Fact]
        public async Task ATableThatFailsItsChecksIsAskedForAgain()
        {
            var answers = 0;
            _server.Rewrite = answer => answers++ == 0 ? answer.Replace("\"FieldName\":\"Amount\"", "\"FieldName\":\"Region\"") : answer;
            var result = await Build(new OpenAIDataRegionsBuilderFactory(), Settings(_server.Url + "v1/"));

            Assert.Equal(2, _server.Requests.Count);
            var prompt = (string)System.Text.Json.Nodes.JsonNode.Parse(_server.Requests[1])["messages"][0]["content"];
            Assert.Contains("'Region' appear in both Body and TableGroups", prompt);
            var table = Assert.IsType<Table>(Assert.Single(Convert(result)).ReportItem);
            Assert.Equal(new[] { "=Fields!Amount.Value" }, Texts(table.Details?.TableRows));
        }

        [Fact]
        public async Task ARejectedAnswerAddsNothing()
        {
            _server.Rewrite = answer => answer.Replace("\"Amount\"", "\"Discount\"");
            var result = await Build(new OpenAIDataRegionsBuilderFactory(), Settings(_server.Url + "v1/"));
            Assert.True(result.BuilderResult == BuilderResult.Success, result.Message);
            Assert.Empty(Convert(result));

            _server.Rewrite = answer => "{\"Tables\":[]}";
            result = await Build(new OpenAIDataRegionsBuilderFactory(), Settings(_server.Url + "v1/"));
            Assert.Equal(BuilderResult.Failed, result.BuilderResult);
            Assert.Equal("result", result.Message);
            Assert.Empty(Convert(result));
        }
    }
}

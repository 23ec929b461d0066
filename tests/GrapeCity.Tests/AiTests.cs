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
using ISchemaField = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField;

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

        private const string Wizard = "GrapeCity.ActiveReports.Design.DataBindingWizard.";

        private static object New(string type, params object[] args) => Activator.CreateInstance(typeof(Report).Assembly.GetType(Wizard + type, true),
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        private static object Get(object target, string name) => target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        private static void Set(object target, string name, object value)
        {
            var property = target.GetType().GetProperty(name);
            if (property != null) property.SetValue(target, value); else target.GetType().GetField(name).SetValue(target, value);
        }

        private static object Call(object target, string name, params object[] args) => (target as Type ?? target.GetType())
            .GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(m => m.Name == name && m.GetParameters().Length == args.Length)
            .Invoke(target is Type ? null : target, args);

        private static async Task<object> Result(object task)
        {
            await (Task)task;
            return task.GetType().GetProperty("Result").GetValue(task);
        }

        private sealed class SchemaColumn : ISchemaField
        {
            public SchemaColumn(SchemaField field) => (Name, DataType) = (field.FieldName, field.FieldType);
            public string Name { get; }
            public Type DataType { get; }
        }

        private sealed class Configuration : GrapeCity.ActiveReports.Configuration.IConfigurationProvider
        {
            public string Content { get; set; }
        }

        /// <summary>
        /// The designer's data region wizard with its AI option, as the designer runs it: the option is on when the
        /// designer's configuration names an AI provider (the ReportDesignerAiProviders section; the host hands its
        /// configuration in), the AI wizard's settings page takes the data set's fields, and the designer's AI builder (the
        /// selector page's) asks the stand-in and turns the checked answer into a grouped table. The selector page and the
        /// clone into the designer's report draw in a page designer host of their own, not loaded yet under Mono.
        /// </summary>
        [Fact]
        public async Task TheDesignersDataRegionWizardBuildsAnAiTable()
        {
            var library = typeof(Report).Assembly;
            var global = GrapeCity.ActiveReports.Design.GlobalServices.Instance;
            global.ReplaceOrAddService(typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider), new Configuration { Content =
                "<ActiveReportsConfig><ActiveReportsConfig.Desktop><ReportDesignerAiProviders><add name='OpenAI' type='" + typeof(OpenAIDataRegionsBuilderFactory).AssemblyQualifiedName
                + "'><Settings><add key='Model' value='model-1'/><add key='ApiKey' value='key-1'/><add key='Endpoint' value='" + _server.Url + "v1/'/></Settings></add>"
                + "</ReportDesignerAiProviders></ActiveReportsConfig.Desktop></ActiveReportsConfig>" });
            var factory = library.GetType(Wizard + "Ai.AiFactory");
            factory.GetField("_globalInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            try
            {
                var service = New("ReportWizardService", new System.ComponentModel.Design.ServiceContainer(), new GrapeCity.ActiveReports.Configuration.DataProviderInfo[0], false);
                var descriptor = New("CommonTools.DataSetFieldsMapProvider+DataSetDescriptor", "Sales", "Shop");
                var map = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(descriptor.GetType(), typeof(ISchemaField[])));
                map.Add(descriptor, Fields.Select(f => (ISchemaField)new SchemaColumn(f)).ToArray());
                var aiOption = Array.CreateInstance(library.GetType(Wizard + "ViewModels.DataRegionType"), 1);
                aiOption.SetValue(Enum.Parse(aiOption.GetType().GetElementType(), "AIBased"), 0);
                Assert.True((bool)Get(((System.Collections.IEnumerable)Get(New("ViewModels.AddDataRegionViewModel", aiOption), "ButtonsVM")).Cast<object>().Single(), "Enabled"));

                var wizard = Call(library.GetType(Wizard + "ViewModels.WizardViewModelFactory"), "CreateAIBasedWizardViewModel", service, map, false, false);
                var manager = Get(service, "WizardManager");
                Call(manager, "AddViewModel", wizard);
                var page = Get(Get(manager, "CurrentStep"), "ViewModel");
                Call(page, "UpdateFieldsByDataSet", descriptor);
                Set(page, "SelectedFields", Get(page, "Fields"));
                var fields = Get(Get(manager, "CurrentStep"), "FieldsSettingsModel");
                var builder = Call(library.GetType(Wizard + "ViewModels.DataRegion.AIBased.Providers.AiDataRegionBuilderProvider"), "GetAiDataRegionsBuilder", false, null, fields, null, null);
                var names = New("Services.Builders.Common.NameCreationServiceAdapter", Get(service, "NameCreationService"));
                var items = (IEnumerable<ReportItemDescriptor>)await Result(Call(builder, "BuildDataRegionsAsync", DataRegionBuilderType.Table, fields, names, null));

                var table = Assert.IsType<Table>(items.Single().ReportItem);
                Assert.Single(_server.Requests);
                Assert.Equal("Sales", table.DataSetName);
                Assert.Equal("=Fields!Region.Value", Assert.Single(table.TableGroups.Cast<TableGroup>()).Grouping.GroupExpressions[0].ToString());
            }
            finally
            {
                global.RemoveService(typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider));
                factory.GetField("_globalInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
        }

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

        /// <summary>
        /// "Report from image" as the new report wizard runs it: its image page's recognizer sends the image to the
        /// document-analysis connector (the stand-in), and the page report the wizard hands the designer holds the
        /// ruled table found, laid out on the page.
        /// </summary>
        [Fact]
        public async Task AReportImageBecomesAReportWithItsTable()
        {
            var path = Path.Combine(Path.GetTempPath(), "ai-report-image.png");
            using (var bitmap = new Bitmap(300, 200))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                foreach (var y in new[] { 20, 60, 100, 140 })
                    graphics.DrawLine(Pens.Black, 20, y, 280, y);
                foreach (var x in new[] { 20, 150, 280 })
                    graphics.DrawLine(Pens.Black, x, 20, x, 140);
                bitmap.Save(path, ImageFormat.Png);
            }
            var service = New("ReportWizardService", new System.ComponentModel.Design.ServiceContainer(), new GrapeCity.ActiveReports.Configuration.DataProviderInfo[0], false);
            var page = New("ViewModels.ReportFromImageViewModel", New("Services.ReportFromImageServices.Analyzer.ReportFromImageRecognizer",
                new ReportImageAnalyzerFactory().Create(Settings(_server.Url))));
            Set(page, "ImagePath", path);
            var step = New("ViewModels.WizardManager+Step+ReportFromImage", page, Get(service, "WizardManager"));
            Assert.EndsWith("Can", (await Result(Call(step, "BeforeNext"))).GetType().Name);

            // What the new report wizard keeps of its image page (ReportWizardViewModel) and builds the report from.
            var model = New("ViewModels.WizardModel");
            Set(model, "ReportType", Enum.Parse(typeof(Report).Assembly.GetType(Wizard + "ViewModels.ReportWizardReportType"), "ReportFromImage"));
            var pageSettings = New("ViewModels.PageSettings");
            foreach (var name in new[] { "MarginValue", "PaperSize", "Orientation" })
                Set(pageSettings, name, Get(page, name));
            Set(model, "PageSettings", pageSettings);
            var image = New("ViewModels.ReportFromImageSettings");
            Set(image, "TargetReportType", Get(page, "SelectedReportType"));
            Set(image, "ImagePath", path);
            Set(image, "ReportFromImageResult", Get(step, "ReportImageOcrResult"));
            Set(model, "ReportFromImageSettings", image);
            var report = new GrapeCity.ActiveReports.PageReport();
            report.Load(new StreamReader(new MemoryStream((byte[])Call(New("ViewModels.DataBindingProcessor+WizardResult+NewPageReport", model, service), "GetData"))));

            var table = report.Report.Body.ReportItems.OfType<FixedPage>().Single().Pages[0].ReportItems.OfType<Table>().Single();
            Assert.Single(table.Header.TableRows);
            Assert.Equal(2, table.Details.TableRows.Count);
            Assert.Equal(2, table.TableColumns.Count);
            Assert.Equal(table.TableColumns[0].Width, table.TableColumns[1].Width);
            Assert.Equal(table.Left, table.Top);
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

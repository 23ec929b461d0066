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
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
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
using WinForms = System.Windows.Forms;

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

        private static object Get(object target, string name)
        {
            var property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return property != null ? property.GetValue(target) : target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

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

        private sealed class Configuration : GrapeCity.ActiveReports.Configuration.IConfigurationProvider
        {
            public string Content { get; set; }
        }

        private static IEnumerable<WinForms.Control> Controls(WinForms.Control control) =>
            new[] { control }.Concat(control.Controls.Cast<WinForms.Control>().SelectMany(Controls));

        /// <summary>
        /// One step of the data region wizard as a user takes it, once the wizard is not busy: on the selector page the
        /// card whose suggestion <paramref name="pick"/> takes is clicked once its preview is drawn, and the selector's
        /// height is noted (a user sees the cards only when it has one).
        /// </summary>
        private static void TakeStep(WinForms.Form wizard, Func<ReportItem, bool> pick, ref int selectorHeight)
        {
            var step = Get(Get(wizard, "_manager"), "CurrentStep");
            var page = Get(step, "ViewModel");
            switch (step.GetType().Name)
            {
                case "AddDataRegion":
                    Set(((System.Collections.IEnumerable)Get(page, "ButtonsVM")).Cast<object>()
                        .Single(b => Get(b, "DataRegionType").ToString() == "AIBased" && (bool)Get(b, "Enabled")), "Selected", true);
                    ((WinForms.Button)Get(wizard, "_nextButton")).PerformClick();
                    break;
                case "AISettings":
                    Set(page, "SelectedFields", Get(page, "Fields"));
                    ((WinForms.Button)Get(wizard, "_nextButton")).PerformClick();
                    break;
                case "AIDataRegionsSelector" when Get(page, "_currentProcessingStatus").ToString() == "Finished":
                    selectorHeight = Controls(wizard).Single(c => c.GetType().Name == "DataRegionsSelector").Height;
                    var card = Controls(wizard).First(c => c.GetType().Name == "DataRegionItem" && pick((ReportItem)Get(Get(Get(c, "_viewModel"), "WizardModel"), "ReportItem")));
                    // The user clicks the card once its preview is drawn.
                    if (((WinForms.PictureBox)Get(card, "_preview")).Image == null)
                        break;
                    ((WinForms.Button)Get(card, "_regionButtonSelector")).PerformClick();
                    break;
            }
        }

        /// <summary>
        /// The designer (made behind its licence check as PagedesTests makes it, on a shown form) opens the report and
        /// runs its OpenDataRegionWizard action, as a user starts "create a data region", while a timer takes the
        /// wizard's steps, clicking the suggestion that <paramref name="pick"/> takes. The designer's configuration names
        /// the AI provider (the host hands it in). Gives the report body's items with their names in the designer host,
        /// whether the wizard showed, the selector page's height and the error dialogs shown.
        /// </summary>
        private (ReportItem[] Items, string[] Sites, bool Shown, int SelectorHeight, List<string> Errors) RunDataRegionWizard(string file, Func<ReportItem, bool> pick = null)
        {
            pick = pick ?? (item => item is Table);
            var global = GrapeCity.ActiveReports.Design.GlobalServices.Instance;
            global.ReplaceOrAddService(typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider), new Configuration { Content =
                "<ActiveReportsConfig><ActiveReportsConfig.Desktop><ReportDesignerAiProviders><add name='OpenAI' type='" + typeof(OpenAIDataRegionsBuilderFactory).AssemblyQualifiedName
                + "'><Settings><add key='Model' value='model-1'/><add key='ApiKey' value='key-1'/><add key='Endpoint' value='" + _server.Url + "v1/'/></Settings></add>"
                + "</ReportDesignerAiProviders></ActiveReportsConfig.Desktop></ActiveReportsConfig>" });
            var factory = typeof(Report).Assembly.GetType(Wizard + "Ai.AiFactory").GetField("_globalInstance", BindingFlags.Static | BindingFlags.NonPublic);
            factory.SetValue(null, null);
            Exception error = null;
            var result = (Items: new ReportItem[0], Sites: new string[0], Shown: false, SelectorHeight: -1, Errors: new List<string>());
            var thread = new System.Threading.Thread(() =>
            {
                var started = DateTime.UtcNow;
                var timer = new WinForms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (var form in WinForms.Application.OpenForms.Cast<WinForms.Form>().ToList())
                        try
                        {
                            result.Shown |= form.GetType().Name == "DataBindingWizard";
                            if (form.GetType().Name == "ErrorForm")
                                result.Errors.Add(string.Join(" | ", Controls(form).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t))));
                            if (form.GetType().Name == "LicenseDialog" || form.GetType().Name == "ErrorForm")
                                form.Close();
                            else if (DateTime.UtcNow - started > TimeSpan.FromMinutes(1))
                                throw new TimeoutException(form.GetType().Name + " " + form.Text + " " + (form.GetType().Name == "DataBindingWizard" ? Get(Get(form, "_manager"), "CurrentStep") : null));
                            else if (form.GetType().Name == "DataBindingWizard" && !(bool)Get(Get(form, "_manager"), "IsBusy"))
                                TakeStep(form, pick, ref result.SelectorHeight);
                        }
                        catch (Exception e2) { error = e2; form.Close(); }
                };
                // Mono's WinForms posts the awaits' continuations of every thread to one control, made on the process's
                // first UI thread (another test's, ended): this thread's control takes its place while the wizard runs.
                var marshal = typeof(WinForms.WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
                var previous = marshal?.GetValue(null);
                try
                {
                    var control = new WinForms.Control();
                    if (control.Handle != IntPtr.Zero)
                        marshal?.SetValue(null, control);
                    timer.Start();
                    using (var form = new WinForms.Form { Width = 1200, Height = 800 })
                    {
                        var saved = System.ComponentModel.LicenseManager.CurrentContext;
                        System.ComponentModel.LicenseManager.CurrentContext = new System.ComponentModel.Design.DesigntimeLicenseContext();
                        var designer = (GrapeCity.ActiveReports.Design.Designer)typeof(GrapeCity.ActiveReports.Design.Designer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
                            .Single(c => c.GetParameters().Length == 3).Invoke(new object[] { null, false, null });
                        System.ComponentModel.LicenseManager.CurrentContext = saved;
                        designer.Dock = WinForms.DockStyle.Fill;
                        form.Controls.Add(designer);
                        form.Show();
                        designer.LoadReport(new FileInfo(file));
                        WinForms.Application.DoEvents();
                        designer.ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.OpenDataRegionWizard, null);
                        var report = ((GrapeCity.ActiveReports.PageReport)designer.Report).Report;
                        result.Items = (report.ReportSections.Count > 0 ? report.ReportSections[0].Body : report.Body).ReportItems.Cast<ReportItem>().ToArray();
                        result.Sites = result.Items.Select(item => item.Site?.Name).ToArray();
                    }
                }
                catch (Exception e) { error = error ?? e; }
                finally
                {
                    timer.Stop();
                    marshal?.SetValue(null, previous);
                }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            try
            {
                thread.Start();
                Assert.True(thread.Join(TimeSpan.FromMinutes(3)));
            }
            finally
            {
                global.RemoveService(typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider));
                factory.SetValue(null, null);
            }
            Assert.True(error == null, error + " (error dialogs: " + string.Join("; ", result.Errors) + ")");
            return result;
        }

        /// <summary>
        /// The designer's "create a data region" command on a report whose data set reads a CSV file: the wizard's AI
        /// option, the AI page with the data set's fields, the selector page asking the stand-in and previewing the
        /// suggestions it answers (the selector shown, not in a row of no height); the table clicked is cloned into the
        /// designer's report.
        /// </summary>
        [Fact]
        public void TheDesignersDataRegionWizardAddsAnAiTable()
        {
            var (items, sites, shown, selectorHeight, _) = RunDataRegionWizard(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.rdlx"));

            Assert.True(shown);
            Assert.True(selectorHeight > 100, "selector height " + selectorHeight);
            var prompt = (string)System.Text.Json.Nodes.JsonNode.Parse(_server.Requests[0])["messages"][0]["content"];
            Assert.Contains("\"Make\" with data type \"Object\", \n - \"Price\"", prompt);
            var table = items.OfType<Table>().Single(t => t.Name != "CarTable");
            Assert.Equal("Table1", table.Name);
            Assert.Contains("Table1", sites);
            Assert.Equal("CarList", table.DataSetName);
            Assert.Equal("=Fields!Price.Value", Assert.Single(table.TableGroups.Cast<TableGroup>()).Grouping.GroupExpressions[0].ToString());
        }

        /// <summary>
        /// The same command with the chart suggestion clicked: the selector asks for tables, charts and tablixes and shows
        /// no error; the chart the AI builders made reaches the designer's report as the DV chart a saved report holds.
        /// </summary>
        [Fact]
        public void TheDesignersDataRegionWizardAddsAnAiChart()
        {
            var (items, sites, _, _, errors) = RunDataRegionWizard(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.rdlx"),
                item => item is GrapeCity.ActiveReports.PageReportModel.DV.Chart);

            Assert.Empty(errors);
            Assert.Equal(3, _server.Requests.Count);
            var chart = Assert.Single(items.OfType<GrapeCity.ActiveReports.PageReportModel.DV.Chart>());
            Assert.Contains(chart.Name, sites);
            Assert.Equal("CarList", chart.DataSetName);
            var plot = Assert.Single(chart.Plots);
            Assert.Matches("^=Fields!(Make|Price).Value$", Assert.Single(Assert.Single(plot.Encodings.Values).GetFieldItems()).Value.ToString());
        }

        /// <summary>
        /// The same command where the data set's fields cannot be read (its CSV file is missing): the designer opens no
        /// wizard, asks no AI service and adds nothing.
        /// </summary>
        [Fact]
        public void TheDataRegionWizardNeedsADataSetWithFields()
        {
            var folder = Path.Combine(Path.GetTempPath(), "AiTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.rdlx"), Path.Combine(folder, "cars.rdlx"));

            var (items, _, shown, _, _) = RunDataRegionWizard(Path.Combine(folder, "cars.rdlx"));

            Assert.False(shown);
            Assert.Empty(_server.Requests);
            Assert.Equal(new[] { "MakeBox", "PriceBox", "CarTable" }, items.Select(item => item.Name));
        }

        /// <summary>
        /// The AI provider written only in ActiveReports.config (beside the library, as the designer's users set it; no
        /// host hands a configuration in): the data region wizard's first page offers the AI option.
        /// </summary>
        [Fact]
        public void AnAiProviderInTheConfigFileTurnsTheAiOptionOn()
        {
            var global = GrapeCity.ActiveReports.Design.GlobalServices.Instance;
            var services = new[] { typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider), typeof(Report).Assembly.GetType("GrapeCity.ActiveReports.Design.Configuration.DesignReportingConfiguration", true),
                typeof(GrapeCity.ActiveReports.Configuration.IConfigurationManager) };
            var saved = services.Select(global.GetService).ToArray();
            var factory = typeof(Report).Assembly.GetType(Wizard + "Ai.AiFactory").GetField("_globalInstance", BindingFlags.Static | BindingFlags.NonPublic);
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActiveReports.config");
            var original = File.ReadAllText(file);
            try
            {
                File.WriteAllText(file, original.Replace("</ActiveReportsConfig>", "<ActiveReportsConfig.Desktop><ReportDesignerAiProviders><add name='OpenAI' type='"
                    + typeof(OpenAIDataRegionsBuilderFactory).AssemblyQualifiedName + "'><Settings><add key='Model' value='model-1'/><add key='ApiKey' value='key-1'/><add key='Endpoint' value='"
                    + _server.Url + "v1/'/></Settings></add></ReportDesignerAiProviders></ActiveReportsConfig.Desktop></ActiveReportsConfig>"));
                foreach (var service in services)
                    global.RemoveService(service);
                factory.SetValue(null, null);

                var page = New("ViewModels.AddDataRegionViewModel", Enum.GetValues(typeof(Report).Assembly.GetType(Wizard + "ViewModels.DataRegionType")));

                Assert.True((bool)Get(((System.Collections.IEnumerable)Get(page, "ButtonsVM")).Cast<object>().Single(b => Get(b, "DataRegionType").ToString() == "AIBased"), "Enabled"));
            }
            finally
            {
                File.WriteAllText(file, original);
                factory.SetValue(null, null);
                for (var i = 0; i < services.Length; i++)
                    if (saved[i] != null) global.ReplaceOrAddService(services[i], saved[i]); else global.RemoveService(services[i]);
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
        /// ruled table found, laid out on the page; also when the analysis leaves out the header row's empty first cell.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task AReportImageBecomesAReportWithItsTable(bool cornerLeftOut)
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
            if (cornerLeftOut)
                ((ReportImageOcrResult)Get(step, "ReportImageOcrResult")).Tables[0].Cells.RemoveAt(0);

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

        /// <summary>
        /// The user's Cancel on the image page as its recognition starts: the recognition ends as failed, so the
        /// page's Next and Finish are on again.
        /// </summary>
        [Fact]
        public async Task AReportImageRecognitionCancelledAsItStartsLeavesNextOn()
        {
            var path = Path.Combine(Path.GetTempPath(), "ai-report-image-cancel.png");
            using (var bitmap = new Bitmap(60, 40))
                bitmap.Save(path, ImageFormat.Png);
            var service = New("ReportWizardService", new System.ComponentModel.Design.ServiceContainer(), new GrapeCity.ActiveReports.Configuration.DataProviderInfo[0], false);
            var recognizer = New("Services.ReportFromImageServices.Analyzer.ReportFromImageRecognizer", new ReportImageAnalyzerFactory().Create(Settings(_server.Url)));
            var page = New("ViewModels.ReportFromImageViewModel", recognizer);
            Set(page, "ImagePath", path);
            var step = New("ViewModels.WizardManager+Step+ReportFromImage", page, Get(service, "WizardManager"));
            var changed = recognizer.GetType().GetEvent("RecognitionStatusChanged");
            var cancel = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(step), step.GetType().GetMethod("CancelRecognizer"));
            changed.AddEventHandler(recognizer, System.Linq.Expressions.Expression.Lambda(changed.EventHandlerType, cancel,
                System.Linq.Expressions.Expression.Parameter(changed.EventHandlerType.GetGenericArguments()[0])).Compile());

            Assert.EndsWith("CannotSilently", (await Result(Call(step, "BeforeNext"))).GetType().Name);
            Assert.Equal("Failed", Get(recognizer, "CurrentRecognitionStatus").ToString());
            Assert.True((bool)Call(step, "CanGoNext"));
        }

        /// <summary>
        /// A cell of the image's table that starts in its header row and runs down past it is cut at the header's end.
        /// </summary>
        [Fact]
        public void AHeaderCellRunningIntoTheBodyEndsWithTheHeader()
        {
            DocumentTableCell Cell(int row, int column, int rows, CellKind kind) =>
                new DocumentTableCell(row, column, rows, 1, "", kind, new[] { new Polygon(column * 50, row * 20, 50, rows * 20) });
            var cells = new List<DocumentTableCell> { Cell(0, 0, 3, CellKind.Content), Cell(0, 1, 1, CellKind.ColumnHeader), Cell(1, 1, 1, CellKind.Content), Cell(2, 1, 1, CellKind.Content) };
            var args = new object[] { cells, null, null };
            var normalized = (System.Collections.IEnumerable)typeof(Report).Assembly.GetType(Wizard + "Services.ReportFromImageServices.Tools.TableItemsNormalizer", true)
                .GetMethod("Normalize", BindingFlags.Static | BindingFlags.Public).Invoke(null, args);

            var corner = normalized.Cast<object>().Single(w => (int)Get(w, "RowIndex") == 0 && (int)Get(w, "ColumnIndex") == 0);
            Assert.Equal(1, Get(corner, "RowSpan"));
            Assert.Equal(3, ((float[])args[1]).Length);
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

        [Theory]
        [InlineData(DataRegionBuilderType.Table, "Body", "One or more Body columns have a null Field reference.")]
        [InlineData(DataRegionBuilderType.Tablix, "TablixValuesSettings", "One or more TablixValuesSettings entries have a null FieldValue reference.")]
        public async Task AnAnswerWithANullColumnIsAskedForAgain(DataRegionBuilderType type, string list, string error)
        {
            var answers = 0;
            _server.Rewrite = answer => answers++ == 0 ? answer.Replace("\"" + list + "\":[", "\"" + list + "\":[null,") : answer;
            var result = await new OpenAIDataRegionsBuilderFactory().Create(Settings(_server.Url + "v1/")).BuildDataRegionsAsync(new BuildSettings(type, Fields));

            Assert.True(result.BuilderResult == BuilderResult.Success, result.Message);
            Assert.Equal(2, _server.Requests.Count);
            Assert.Contains(error, (string)System.Text.Json.Nodes.JsonNode.Parse(_server.Requests[1])["messages"][0]["content"]);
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

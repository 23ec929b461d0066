using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;
using HtmlHead = System.Web.UI.HtmlControls.HtmlHead;
using Page = System.Web.UI.Page;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using ViewerType = GrapeCity.ActiveReports.Web.ViewerType;
using WebViewer = GrapeCity.ActiveReports.Web.WebViewer;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using SectionType = GrapeCity.ActiveReports.Document.Section.SectionType;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The classic ASP.NET viewer's handler chain: the routes that 002's ViewerRoutes registers in
    /// System.Web's RouteTable answer requests made in process (an HttpContext over a SimpleWorkerRequest: xsp4 does not
    /// start on this Mono), for a section report (its document, run behind the section loop's own check) and a page
    /// report (pages.rdlx over a table handed in through the viewer's LocateDataSource). The viewer's licence check
    /// stays in force: the view and the export result answer its refusal; the page and the export file are then read
    /// behind it, as the handler does after the check.
    /// </summary>
    public class WebviewerTests
    {
        private const string Prefix = "api/reporting";
        private static readonly string DataFolder = Path.Combine(Path.GetDirectoryName(typeof(WebviewerTests).Assembly.Location), "Data");
        private static readonly ReportingServices Services;
        // The classic file store over the test data folder (not the working folder): CSV-backed reports beside their data.
        private const string FilesPrefix = "api/files";
        private static readonly ReportingServices FileServices;

        static WebviewerTests()
        {
            // What the ASP.NET host sets for an application domain (System.Web reads it once).
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appDomain", "*");
            var settings = CreateSettings();
            settings.UseCustomStore(id => id == "cars.rdlx" ? (object)LoadPage("pages.rdlx") : id == "items.rdx" ? SectionDocument(30)
                : id == "pagecount.rdlx" ? Titled("=\"Page \" & Globals!PageNumber & \" of \" & Globals!TotalPages") : id == "pagetext.rdlx" ? Titled("Page 1 of 3") : null);
            settings.SetLocateDataSource(args => Cars(12));
            settings.StoreTemporaryFilesInMemory();
            Services = ReportingServices.CreateConfiguration(settings, true);
            var files = CreateSettings();
            files.UseFileStore(new DirectoryInfo(DataFolder));
            FileServices = ReportingServices.CreateConfiguration(files, true);
            var configure = typeof(ReportingServices).Assembly.GetType("GrapeCity.ActiveReports.Web.Internal.ViewerRoutes")
                .GetMethod("Configure", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            configure.Invoke(null, new object[] { null, Services, Prefix });
            configure.Invoke(null, new object[] { null, FileServices, FilesPrefix });
        }

        /// <summary>
        /// The application starts inside a request, as Global.asax's Application_Start does: the viewer's settings find
        /// the web root (ActiveReports.config) through it.
        /// </summary>
        private static ReportingSettings CreateSettings()
        {
            HttpContext.Current = new HttpContext(new WorkerRequest("GET", "/", null));
            try { return ReportingSettings.CreateDefault(); }
            finally { HttpContext.Current = null; }
        }

        private static Report LoadPage(string name) => new PageReport(new FileInfo(Path.Combine(DataFolder, name))).Report;

        /// <summary>pages.rdlx with another page header title (an expression or a text).</summary>
        private static Report Titled(string title) => new PageReport(new StringReader(File.ReadAllText(Path.Combine(DataFolder, "pages.rdlx"))
            .Replace("<Value>Car list</Value>", "<Value>" + SecurityElement.Escape(title) + "</Value>"))).Report;

        private static DataTable Cars(int count)
        {
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= count; i++)
                cars.Rows.Add("Car" + i, i * 10);
            return cars;
        }

        private static SectionDocument SectionDocument(int rows) => SectionDocument(rows, null, ScriptExecutionPolicy.Auto);

        private static SectionDocument SectionDocument(int rows, string script, ScriptExecutionPolicy policy)
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            for (int i = 1; i <= rows; i++)
                table.Rows.Add("Item" + i);
            var report = new SectionReport { CompatibilityMode = CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(2, 0.25f) });
            report.DataSource = table;
            if (script != null)
            {
                report.ScriptLanguage = "C#";
                report.Script = script;
            }
            // As the viewer's report provider sets it from its configuration.
            report.ScriptExecutionPolicy = policy;
            // The section loop's own licence check stays in force; the run begins behind it (as SecloopTests).
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            return report.Document;
        }

        /// <summary>One request as the ASP.NET host hands it over: verb, path, JSON body; the answer's status, headers and bytes.</summary>
        internal sealed class WorkerRequest : SimpleWorkerRequest
        {
            private readonly string _verb;
            private readonly byte[] _body;
            public int Status = 200;
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public readonly MemoryStream Output = new MemoryStream();

            public WorkerRequest(string verb, string path, byte[] body)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, path.Split('?')[0], path.Contains("?") ? path.Split('?')[1] : "", TextWriter.Null)
            {
                _verb = verb;
                _body = body ?? new byte[0];
            }

            public override string GetHttpVerbName() => _verb;
            public override string MapPath(string virtualPath) => Path.Combine(GetAppPathTranslated(), virtualPath.TrimStart('/'));
            public override byte[] GetPreloadedEntityBody() => _body;
            public override int GetPreloadedEntityBodyLength() => _body.Length;
            public override int GetTotalEntityBodyLength() => _body.Length;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override int ReadEntityBody(byte[] buffer, int size) => 0;

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentLength) return _body.Length.ToString();
                if (index == HeaderContentType) return _body.Length > 0 ? "application/json" : null;
                return null;
            }

            public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
            public override void SendKnownResponseHeader(int index, string value) => Headers[GetKnownResponseHeaderName(index)] = value;
            public override void SendUnknownResponseHeader(string name, string value) => Headers[name] = value;
            public override void SendResponseFromMemory(byte[] data, int length) => Output.Write(data, 0, length);
        }

        /// <summary>Routes the request through RouteTable and runs the handler it names, as UrlRoutingModule does.</summary>
        internal static WorkerRequest Send(string verb, string path, object body = null)
        {
            var request = new WorkerRequest(verb, path, body == null ? null : Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body)));
            var context = new HttpContext(request);
            HttpContext.Current = context;
            try
            {
                var wrapper = new HttpContextWrapper(context);
                var route = RouteTable.Routes.GetRouteData(wrapper);
                Assert.NotNull(route);
                var handler = (HttpTaskAsyncHandler)route.RouteHandler.GetHttpHandler(new RequestContext(wrapper, route));
                handler.ProcessRequestAsync(context).GetAwaiter().GetResult();
                context.Response.Flush();
            }
            finally
            {
                HttpContext.Current = null;
            }
            return request;
        }

        private static JsonElement Json(WorkerRequest answer) => JsonDocument.Parse(answer.Output.ToArray()).RootElement;

        private static object Internal(object target, string name) =>
            (target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target))
            ?? target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        private static IDictionary Documents(ReportingServices services) => (IDictionary)Internal(Internal(services, "DocumentsStore"), "documents");

        /// <summary>
        /// The render request: the document task starts, then the view answers the licence refusal. Behind the check the
        /// view task is made and started as RenderView makes it, and the page request reads its first page.
        /// </summary>
        private static string RenderFirstPage(string reportId, string renderFormat, ReportingServices services = null, string prefix = Prefix)
        {
            services = services ?? Services;
            var before = Documents(services).Keys.Cast<object>().ToList();
            var settings = new Dictionary<string, string> { ["RenderFormat"] = renderFormat };
            var refused = Send("POST", $"{prefix}/reports/{reportId}/render", new { settings });
            Assert.Equal(500, refused.Status);
            Assert.Contains("licen", Encoding.UTF8.GetString(refused.Output.ToArray()), StringComparison.OrdinalIgnoreCase);

            var documentId = (Id<DocumentTask>)Documents(services).Keys.Cast<object>().Single(k => !before.Contains(k));
            var document = (DocumentTask)Documents(services)[documentId];
            var viewId = Id<RenderTask>.New();
            var buffer = ((Delegate)Internal(services, "StreamBufferFactory")).DynamicInvoke(viewId.ToString());
            var exportSettingsType = typeof(RenderTask).GetField("ExportSettings").FieldType;
            var constructor = exportSettingsType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single();
            var parameters = constructor.GetParameters();
            var format = Enum.Parse(parameters[5].ParameterType, renderFormat);
            var exportSettings = constructor.Invoke(new object[] { documentId, settings, "View_Html", Array.CreateInstance(parameters[3].ParameterType.GetElementType(), 0),
                false, format, false, Array.CreateInstance(parameters[7].ParameterType.GetElementType(), 0) });
            var renderings = Internal(services, "Renderings");
            var view = (RenderTask)renderings.GetType().GetMethod("CreateRenderTask")
                .Invoke(renderings, new[] { documentId, services, document, buffer, exportSettings, format });
            Internal(services, "DocumentsStore").GetType().GetMethod("AddViewTask").Invoke(Internal(services, "DocumentsStore"), new object[] { document, viewId, view });
            Assert.Null(view.RunAfter(document.Task));
            view.Task.Wait(TimeSpan.FromMinutes(2));

            var page = Send("GET", $"{prefix}/view/{viewId}/page/0");
            Assert.Equal(200, page.Status);
            return Encoding.UTF8.GetString(page.Output.ToArray());
        }

        /// <summary>
        /// The export request answers the export task's id; its result answers the licence refusal; behind the check the
        /// file the task wrote is read from its buffer, as ExportResult reads it.
        /// </summary>
        private static byte[] Export(string reportId, string exportType)
        {
            var started = Send("POST", $"{Prefix}/reports/{reportId}/export/{exportType}", new { settings = new Dictionary<string, string>() });
            Assert.Equal(200, started.Status);
            var taskId = Json(started).GetProperty("taskId").GetString();

            // The export task as ExportResult finds it (the result request releases the one-shot document).
            var task = ((IDictionary)Internal(Internal(Services, "DocumentsStore"), "RenderTasks"))[(Id<RenderTask>)taskId] as RenderTask;
            Assert.NotNull(task);
            task.Task.Wait(TimeSpan.FromMinutes(2));
            Assert.True(task.Task.Status == TaskStatus.RanToCompletion, task.Task.Exception?.ToString());
            var file = new MemoryStream();
            using (var stream = task.StreamBuffer.OpenRead(taskId))
                stream.CopyTo(file);

            var refused = Send("GET", $"{Prefix}/export/{taskId}/{reportId}");
            Assert.Equal(500, refused.Status);
            Assert.Contains("licen", Encoding.UTF8.GetString(refused.Output.ToArray()), StringComparison.OrdinalIgnoreCase);
            return file.ToArray();
        }

        [Fact]
        public void SectionReport_PageAndExportRequests()
        {
            // The section page is an SVG of the letter page (96 px an inch) that holds the drawing as a PNG (the
            // GrapeCity.Documents stand-in's SVG graphics): the rows' text is drawn dark on it.
            var page = RenderFirstPage("items.rdx", "svg");
            Assert.Contains("width=\"816\" height=\"1056\"", page);
            var png = page.Substring(page.IndexOf("base64,") + 7);
            using (var image = new System.Drawing.Bitmap(new MemoryStream(Convert.FromBase64String(png.Substring(0, png.IndexOf('"'))))))
                Assert.Contains(Enumerable.Range(0, image.Width * image.Height / 4), i => image.GetPixel(i % image.Width, i / image.Width).GetBrightness() < 0.3f);

            var rtf = Encoding.ASCII.GetString(Export("items.rdx", "rtf"));
            Assert.StartsWith("{\\rtf", rtf);
            Assert.Contains("Item30", rtf);
        }

        [Fact]
        public void PageReport_PageAndExportRequests()
        {
            var page = RenderFirstPage("cars.rdlx", "html");
            Assert.Contains("Car list", page);
            Assert.Contains("Car1", page);

            var csv = Encoding.UTF8.GetString(Export("cars.rdlx", "csv"));
            Assert.Contains("Car12", csv);
            Assert.Contains("120", csv);
        }

        /// <summary>
        /// 019's OWIN viewer routes, each run in a route pipeline of its own: a render request whose body is no settings
        /// object answers 500 with the viewer's error info as JSON.
        /// </summary>
        [Fact]
        public void OwinViewer_HandlerErrorAnswersTheErrorInfo()
        {
            typeof(GrapeCity.ActiveReports.Aspnet.Viewer.WebHostBuilderExtensions).Assembly
                .GetType("GrapeCity.ActiveReports.Aspnet.Viewer.Middleware.ViewerRegistration")
                .GetMethod("Configure", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new Microsoft.Owin.Builder.AppBuilder(), Services, "api/owin-errors" });
            var answer = Send("POST", "api/owin-errors/reports/cars.rdlx/render", "settings");
            Assert.Equal(500, answer.Status);
            Assert.Contains("\"errorMessage\"", Encoding.UTF8.GetString(answer.Output.ToArray()));
        }

        /// <summary>
        /// A page report's SVG page: the render format picks the streaming view task (SvgPageRenderTask), which renders
        /// the pages through the streaming renderer into per-page metafiles; the page request replays the first one as
        /// an SVG page of the report's page size (4in x 3in at 96 px an inch) holding the drawing as a PNG (the
        /// GrapeCity.Documents stand-in's SVG graphics): the page header's title is drawn dark in its band below the top
        /// margin, and the margin above stays blank.
        /// </summary>
        [Fact]
        public void PageReport_SvgPageRequest()
        {
            using (var image = SvgPageImage(RenderFirstPage("cars.rdlx", "svg")))
            {
                bool Dark(int x, int y) => image.GetPixel(x, y).A > 128 && image.GetPixel(x, y).GetBrightness() < 0.3f;
                Assert.Contains(Enumerable.Range(0, 384 * 24), i => Dark(48 + i % 288, 48 + i / 288));
                Assert.DoesNotContain(Enumerable.Range(0, 384 * 40), i => Dark(i % 384, i / 384));
            }
        }

        /// <summary>
        /// A value known only once the layout has ended (the total page count of "Page 1 of 3": 12 cars, 5 a page) is
        /// drawn on the streamed SVG page as the text itself is: the page canvas keeps it as delayed content that the
        /// page request resolves (drawn as the layout stood, it read "Page 1 of ?").
        /// </summary>
        [Fact]
        public void PageReport_SvgPage_DrawsTheTotalPageCount()
        {
            using (var counted = SvgPageImage(RenderFirstPage("pagecount.rdlx", "svg")))
            using (var text = SvgPageImage(RenderFirstPage("pagetext.rdlx", "svg")))
                Assert.All(Enumerable.Range(0, 288 * 24), i => Assert.Equal(text.GetPixel(48 + i % 288, 48 + i / 288), counted.GetPixel(48 + i % 288, 48 + i / 288)));
        }

        /// <summary>The PNG that the stand-in's SVG page holds, 384x288 (pages.rdlx's 4in x 3in page at 96 px an inch).</summary>
        private static System.Drawing.Bitmap SvgPageImage(string page)
        {
            Assert.Contains("width=\"384\" height=\"288\"", page);
            var png = page.Substring(page.IndexOf("base64,") + 7);
            return new System.Drawing.Bitmap(new MemoryStream(Convert.FromBase64String(png.Substring(0, png.IndexOf('"')))));
        }

        /// <summary>
        /// The viewer middleware (009) in examples/WebcoreHost (net10.0), started with dotnet on a free loopback port and
        /// driven over HTTP: the report list entry of Reports/cars.rdlx (its exports), the render and the PDF export
        /// result answer the licence refusal once the document (JSON data beside the report) has rendered.
        /// </summary>
        [Fact]
        public void ViewerMiddleware_AnswersInfoAndRefusesRenderAndPdfResultUnlicensed()
        {
            var dir = Path.GetDirectoryName(typeof(WebviewerTests).Assembly.Location);
            var dll = File.ReadAllLines(Path.Combine(dir, "WebHosts.path")).First(l => Path.GetFileName(l) == "WebcoreHost.dll");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}")
                { WorkingDirectory = Path.GetDirectoryName(dll), UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            using (var client = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(60) })
            {
                process.OutputDataReceived += (s, e) => { };
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                try
                {
                    for (var i = 0; ; i++)
                    {
                        try { client.GetAsync("/").Wait(); break; }
                        catch (AggregateException) when (i < 100 && !process.HasExited) { Thread.Sleep(200); }
                    }
                    var json = new StringContent("{\"settings\":{}}", Encoding.UTF8, "application/json");

                    var info = client.GetAsync($"/{Prefix}/reports/cars.rdlx/info").Result;
                    Assert.Equal(HttpStatusCode.OK, info.StatusCode);
                    var exports = JsonDocument.Parse(info.Content.ReadAsStringAsync().Result).RootElement.GetProperty("Exports");
                    Assert.Contains("Pdf", exports.EnumerateArray().Select(e => e.GetString()));
                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync($"/{Prefix}/reports/none.rdlx/info").Result.StatusCode);

                    var render = client.PostAsync($"/{Prefix}/reports/cars.rdlx/render", json).Result;
                    Assert.Equal(HttpStatusCode.InternalServerError, render.StatusCode);
                    Assert.Contains("\"errorCode\":\"NoLicense\"", render.Content.ReadAsStringAsync().Result);

                    var export = client.PostAsync($"/{Prefix}/reports/cars.rdlx/export/pdf", json).Result;
                    Assert.Equal(HttpStatusCode.OK, export.StatusCode);
                    var taskId = JsonDocument.Parse(export.Content.ReadAsStringAsync().Result).RootElement.GetProperty("taskId").GetString();
                    var result = client.GetAsync($"/{Prefix}/export/{taskId}/cars.rdlx").Result;
                    Assert.Equal(HttpStatusCode.InternalServerError, result.StatusCode);
                    Assert.Contains("\"errorCode\":\"NoLicense\"", result.Content.ReadAsStringAsync().Result);
                }
                finally
                {
                    if (!process.HasExited) process.Kill();
                    process.WaitForExit(5000);
                }
            }
        }

        /// <summary>
        /// A page report on a CSV file (path=cars.csv) served by the classic file store from the data folder: the data is
        /// read beside the report, not from the working folder.
        /// </summary>
        [Fact]
        public void CsvPageReport_FromTheFileStore_ReadsTheDataBesideTheReport()
        {
            Assert.False(File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "cars.csv")));
            var page = RenderFirstPage("webclassic-csv.rdlx", "html", FileServices, FilesPrefix);
            Assert.Contains("A001", page);
            Assert.Contains("Pickup truck", page);
        }

        /// <summary>
        /// The same through the routes that UseReporting (Global.asax) registers over a file store: a body text box counts
        /// the CSV rows, so the data is read before the licence check ends the export; its result is the licence refusal,
        /// not a data access error.
        /// </summary>
        [Fact]
        public void CsvPageReport_ThroughUseReporting_ReadsTheDataBesideTheReport()
        {
            var store = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "webclassic-" + Guid.NewGuid().ToString("N")));
            File.Copy(Path.Combine(DataFolder, "cars.csv"), Path.Combine(store.FullName, "cars.csv"));
            var rdl = File.ReadAllText(Path.Combine(DataFolder, "webclassic-csv.rdlx"));
            File.WriteAllText(Path.Combine(store.FullName, "count.rdlx"), rdl.Insert(rdl.IndexOf("<ReportItems>") + 13,
                "<Textbox Name=\"Rows\"><Value>=\"Rows: \" &amp; CountRows(\"FromCsv\")</Value></Textbox>"));
            HttpContext.Current = new HttpContext(new WorkerRequest("GET", "/", null));
            try { GrapeCity.ActiveReports.Web.WebHostBuilderExtensions.UseReporting(null, s => { s.UseFileStore(store); s.Prefix = "api/site"; }); }
            finally { HttpContext.Current = null; }

            var taskId = Json(Send("POST", "api/site/reports/count.rdlx/export/pdf", new { settings = new Dictionary<string, string>() })).GetProperty("taskId").GetString();
            for (var i = 0; i < 60 && !Encoding.UTF8.GetString(Send("GET", $"api/site/reports/{taskId}/progress").Output.ToArray()).Contains("Complete"); i++) { }
            Assert.Contains("\"errorCode\":\"NoLicense\"", Encoding.UTF8.GetString(Send("GET", $"api/site/export/{taskId}/count.rdlx").Output.ToArray()));
            store.Delete(true);
        }

        /// <summary>A page holding the WebForms viewer in its head and body, as an .aspx page with runat="server" has them.</summary>
        private sealed class ViewerPage : Page
        {
            private readonly Action<WebViewer> _setUp;
            public WebViewer Viewer;
            public ViewerPage(Action<WebViewer> setUp) => _setUp = setUp;

            protected override void OnInit(EventArgs e)
            {
                Controls.Add(new HtmlHead());
                Viewer = new WebViewer { ID = "viewer" };
                _setUp(Viewer);
                Controls.Add(Viewer);
                base.OnInit(e);
            }
        }

        /// <summary>The page's request: the markup it writes, or the error that ended it.</summary>
        private static (string Markup, Exception Error, string ReportId) RenderViewerPage(Action<WebViewer> setUp)
        {
            var request = new WorkerRequest("GET", "/viewer.aspx", null);
            var context = new HttpContext(request);
            HttpContext.Current = context;
            var page = new ViewerPage(setUp);
            Exception error = null;
            try
            {
                ((IHttpHandler)page).ProcessRequest(context);
                context.Response.Flush();
            }
            catch (Exception e) { error = e; }
            finally { HttpContext.Current = null; }
            var markup = Encoding.UTF8.GetString(request.Output.ToArray());
            var at = markup.IndexOf("reportID: '");
            return (markup, error, at < 0 ? null : markup.Substring(at + 11, markup.IndexOf('\'', at + 11) - at - 11));
        }

        private static IDictionary Registry(string name) => (IDictionary)Internal(typeof(WebViewer).Assembly
            .GetType("GrapeCity.ActiveReports.Web.Internal.ReportRegistry").GetProperty("Instance").GetValue(null), name);

        /// <summary>
        /// The WebForms viewer on a page: its markup creates the JS viewer for the report it holds (a section report
        /// object, registered under the viewer's id for the handlers) or names (a page report file, through its
        /// resolver); the licence check stays in force: unlicensed, the viewer that renders the report itself on the
        /// server (raw HTML) ends the page with the licence refusal.
        /// </summary>
        [Fact]
        public void WebFormsViewer_PageMarkupForSectionAndPageReports()
        {
            var section = new SectionReport();
            var sectionPage = RenderViewerPage(v => v.Report = section);
            Assert.Null(sectionPage.Error);
            Assert.Contains("GrapeCity.ActiveReports.JSViewer.create(", sectionPage.Markup);
            Assert.StartsWith("$ReportInstance_ArWebViewerDiv_viewer_", sectionPage.ReportId);
            Assert.Same(section, Registry("Reports")[sectionPage.ReportId.Substring("$ReportInstance_".Length)]);

            var pageReport = RenderViewerPage(v => { v.ReportsFolder = DataFolder; v.ReportName = "file:pages.rdlx"; });
            Assert.Null(pageReport.Error);
            Assert.Contains("GrapeCity.ActiveReports.JSViewer.create(", pageReport.Markup);
            var resolver = Registry("Resolvers")[pageReport.ReportId.Substring("$ReportInstance_".Length)];
            var report = (Report)resolver.GetType().GetMethod("ResolveReport").Invoke(resolver, null);
            Assert.Contains(report.Body.ReportItems, i => i.Name == "CarTable");

            var raw = RenderViewerPage(v => { v.Report = section; v.ViewerType = ViewerType.RawHtml; });
            Assert.IsType<System.ComponentModel.LicenseException>(raw.Error is HttpException ? raw.Error.InnerException : raw.Error);
            Assert.DoesNotContain("openReport(", raw.Markup);
        }

        [Fact]
        public void SectionScriptPolicy_DisabledLeavesTheReportScriptOut()
        {
            const string script = "public void Detail_Format() { txtName.Text = \"<\" + txtName.Text + \">\"; }";
            List<string> Texts(SectionDocument document) => document.Pages.Cast<GrapeCity.ActiveReports.Core.Document.Page>()
                .SelectMany(p => p.CanvasItems).Select(i => (i as GrapeCity.ActiveReports.Document.Section.DrawText)?.Text
                    ?? (i as GrapeCity.ActiveReports.Document.Section.TextOut)?.Text ?? (i as GrapeCity.ActiveReports.Document.Section.DrawText2)?.Text)
                .Where(t => t != null).ToList();

            Assert.Equal(new[] { "<Item1>", "<Item2>" }, Texts(SectionDocument(2, script, ScriptExecutionPolicy.Auto)));
            Assert.Equal(new[] { "Item1", "Item2" }, Texts(SectionDocument(2, script, ScriptExecutionPolicy.Disabled)));
        }

        [Fact]
        public void UnknownReportAndView_AnswerNotFound()
        {
            Assert.Equal(404, Send("POST", $"{Prefix}/reports/none.rdlx/render", new { settings = new Dictionary<string, string>() }).Status);
            Assert.Equal(404, Send("GET", $"{Prefix}/view/{Id<RenderTask>.New()}/page/0").Status);
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;
#if NET
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;
using Microsoft.AspNetCore.Http;
#endif

namespace Web.Tests
{
    // The report designer's web parts. Built for net48 (Web.Tests): each host started with dotnet on a
    // free loopback port and driven over HTTP. Built for net10.0 (Designer.Tests): the designer middleware's (049) own
    // route services in process, as DesignerRoutes calls them behind its licence gate.
    public partial class DesignerMiddlewareTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(DesignerMiddlewareTests).Assembly.Location);
#if NETFRAMEWORK

        private static Process Start(string assembly, out HttpClient client)
        {
            var dll = File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == assembly);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}")
            { WorkingDirectory = Path.GetDirectoryName(dll), UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            client = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(60) };
            for (var i = 0; ; i++)
            {
                try { client.GetAsync("/favicon.ico").Wait(); return process; }
                catch (AggregateException) when (i < 100 && !process.HasExited) { Thread.Sleep(200); }
            }
        }

        [Fact]
        public void BlazorDesigner_RendersInTheHostPage()
        {
            var process = Start("DesignerHost.dll", out var client);
            try
            {
                var answer = client.GetAsync("/").Result;
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                var html = answer.Content.ReadAsStringAsync().Result;
                // The component's markup: its styles from its own assembly's static content, and the element the designer
                // script mounts into, sized by the page's Height and Width parameters.
                Assert.Contains("<link href=\"_content/GrapeCity.ActiveReports.Blazor.Designer/web-designer.css\" rel=\"stylesheet\"", html);
                Assert.Contains("<div id=\"designer-", html);
                Assert.Contains("style=\"height:100vh; width:100%\"", html);
            }
            finally
            {
                client.Dispose();
                if (!process.HasExited) process.Kill();
                process.WaitForExit(5000);
            }
        }
#endif
#if NET
        // The designer's report job on a FileReportStore folder, through ReportService as the designer's routes call it
        // (reports/list, reports/{id}/content, reports/content, reports/{id}/content PUT), each answer written to a
        // response as the route writes it.
        private static DataSourceContext Backend(DirectoryInfo folder)
            => DataSourceContext.Create(new ReportDesignerBackend(new FileReportStore(folder), new FileResourceRepository(folder, true)));

        private static string Answer(ApiResult result)
        {
            var context = new DefaultHttpContext();
            context.Response.Body = new MemoryStream();
            result.WriteTo(context.Response).Wait();
            Assert.Equal(200, context.Response.StatusCode);
            return Encoding.UTF8.GetString(((MemoryStream)context.Response.Body).ToArray());
        }

        // The names of the report's items in the designer's JSON, wherever they stand.
        private static List<string> ItemNames(string json)
        {
            var names = new List<string>();
            void Walk(JsonElement e)
            {
                if (e.ValueKind == JsonValueKind.Object)
                    foreach (var p in e.EnumerateObject())
                    {
                        if (p.Name == "Name" && p.Value.ValueKind == JsonValueKind.String && e.TryGetProperty("Type", out _)) names.Add(p.Value.GetString());
                        Walk(p.Value);
                    }
                else if (e.ValueKind == JsonValueKind.Array)
                    foreach (var i in e.EnumerateArray()) Walk(i);
            }
            Walk(JsonDocument.Parse(json).RootElement);
            return names;
        }

        [Fact]
        public void DesignerReports_ListLoadSaveAndLoadAgain()
        {
            var folder = Directory.CreateTempSubdirectory("designer");
            try
            {
                File.Copy(Path.Combine(Dir, "Data", "pages.rdlx"), Path.Combine(folder.FullName, "pages.rdlx"));
                var config = Backend(folder);

                var list = Answer(ReportService.GetReportsList(config));
                Assert.Contains("\"pages.rdlx\"", list);

                var json = Answer(ReportService.GetReportContent("pages.rdlx", ReportType.Rdlx, config));
                var items = ItemNames(json);
                Assert.Contains("Title", items);
                Assert.Contains("CarTable", items);
                Assert.Contains("MakeCell", items);

                // A new report saved from the designer's JSON answers its id; the store holds it as RDL XML.
                var id = JsonSerializer.Deserialize<string>(Answer(ReportService.UploadReportContent(
                    ReportType.Rdlx, new MemoryStream(Encoding.UTF8.GetBytes(json)), "copy", SaveSettings.None, config).Result));
                Assert.Equal("copy.rdlx", id);
                Assert.Contains("<Textbox Name=\"MakeCell\"", File.ReadAllText(Path.Combine(folder.FullName, id)));
                Assert.Contains("\"copy.rdlx\"", Answer(ReportService.GetReportsList(config)));
                Assert.Equal(items, ItemNames(Answer(ReportService.GetReportContent(id, ReportType.Rdlx, config))));

                // Updated in place under its id.
                Answer(ReportService.UpdateReportContent(ReportType.Rdlx, new MemoryStream(Encoding.UTF8.GetBytes(json)), "pages.rdlx", config).Result);
                Assert.Equal(items, ItemNames(Answer(ReportService.GetReportContent("pages.rdlx", ReportType.Rdlx, config))));
            }
            finally { folder.Delete(true); }
        }

        [Fact]
        public void DesignerReports_IdOutsideTheFolderIsRefused()
        {
            var parent = Directory.CreateTempSubdirectory("designer");
            try
            {
                // A report beside the store's folder, reached through "..": not served, not overwritten.
                File.Copy(Path.Combine(Dir, "Data", "pages.rdlx"), Path.Combine(parent.FullName, "outside.rdlx"));
                var reports = parent.CreateSubdirectory("reports");
                File.Copy(Path.Combine(Dir, "Data", "pages.rdlx"), Path.Combine(reports.FullName, "pages.rdlx"));
                var config = Backend(reports);
                Assert.Throws<GrapeCity.ActiveReports.Web.Designer.ReportNotFoundException>(() => ReportService.GetReportContent("../outside.rdlx", ReportType.Rdlx, config));
                var json = Answer(ReportService.GetReportContent("pages.rdlx", ReportType.Rdlx, config));
                var update = Assert.ThrowsAny<AggregateException>(() => ReportService.UpdateReportContent(ReportType.Rdlx,
                    new MemoryStream(Encoding.UTF8.GetBytes(json)), "../outside.rdlx", config).Wait());
                Assert.IsType<GrapeCity.ActiveReports.Web.Designer.ReportNotFoundException>(update.InnerException);
                Assert.Equal(File.ReadAllText(Path.Combine(Dir, "Data", "pages.rdlx")), File.ReadAllText(Path.Combine(parent.FullName, "outside.rdlx")));
            }
            finally { parent.Delete(true); }
        }
        [Fact]
        public void DesignerDataApi_TestsAConnectionAndReadsItsSchema()
        {
            var folder = Directory.CreateTempSubdirectory("designer");
            try
            {
                // The body the designer posts: a JSON data source as its report JSON holds it, bound as the data API's
                // routes bind it (RouteBuilderExtensions.Post).
                var config = Backend(folder);
                var body = "{\"DataSource\":{\"Name\":\"Cars\",\"ConnectionProperties\":{\"DataProvider\":\"JSON\"," +
                           "\"ConnectString\":\"jsondata=[{\\\"Make\\\":\\\"Acme\\\",\\\"Price\\\":12}]\"}}}";
                T Bind<T>() => new MemoryStream(Encoding.UTF8.GetBytes(body)).DeserializeAsync<T>().Result;

                Assert.Contains("\"Code\":0", Answer(DataSourceService.TestConnection(config, Bind<DataSourceConnection>())));
                var schema = Answer(DataSourceService.Schema(config, Bind<DataSourceSchemaRequest>()));
                Assert.Contains("{\"name\":\"Make\",\"type\":\"String\"}", schema);
                Assert.Contains("{\"name\":\"Price\",\"type\":\"Integer\"}", schema);
            }
            finally { folder.Delete(true); }
        }
#endif
    }
}

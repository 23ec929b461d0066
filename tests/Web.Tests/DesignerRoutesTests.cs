using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using GrapeCity.ActiveReports.Aspnet.Designer;
using Microsoft.Owin.Builder;
using Xunit;

namespace Web.Tests
{
    // The designer middleware (049's UseReportDesigner) as examples/DesignerHost serves it: started with dotnet on a free
    // loopback port, over a folder of its own (the Reports setting), driven over HTTP. Its licence gate stands before
    // every designer route; unlicensed, it answers the no-licence page and the routes behind it neither read nor write.
    public class DesignerRoutesTests : IDisposable
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(DesignerRoutesTests).Assembly.Location);
        private readonly DirectoryInfo reports;
        private readonly Process process;
        private readonly HttpClient client;

        public DesignerRoutesTests()
        {
            var dll = File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == "DesignerHost.dll");
            reports = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "designer-routes-" + Guid.NewGuid().ToString("N")));
            foreach (var file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(dll), "Reports")))
                File.Copy(file, Path.Combine(reports.FullName, Path.GetFileName(file)));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url} --Reports=\"{reports.FullName}\"")
            { WorkingDirectory = Path.GetDirectoryName(dll), UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            client = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(60) };
            for (var i = 0; ; i++)
            {
                try { client.GetAsync("/favicon.ico").Wait(); return; }
                catch (AggregateException) when (i < 100 && !process.HasExited) { Thread.Sleep(200); }
            }
        }

        public void Dispose()
        {
            client.Dispose();
            if (!process.HasExited) process.Kill();
            process.WaitForExit(5000);
            reports.Delete(true);
        }

        internal static void AssertRefused(HttpResponseMessage answer)
        {
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal("text/html", answer.Content.Headers.ContentType.MediaType);
            Assert.Contains("<h1>No license</h1>", answer.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void DesignerRoutes_Unlicensed_AnswerTheNoLicensePage_AndNeitherReadNorSave()
        {
            var report = Path.Combine(reports.FullName, "cars.rdlx");
            var before = File.ReadAllBytes(report);

            // The list and the report's definition: the gate's page, not the designer's JSON.
            AssertRefused(client.GetAsync("/api/reports/list").Result);
            var content = client.GetAsync("/api/reports/cars.rdlx/content?type=rdlx").Result;
            AssertRefused(content);
            Assert.DoesNotContain("CarTable", content.Content.ReadAsStringAsync().Result);

            // Saving over the report and saving a new one: refused, the folder as it was.
            var json = new StringContent("{\"Name\":\"cars\"}", Encoding.UTF8, "application/json");
            AssertRefused(client.PutAsync("/api/reports/cars.rdlx/content?type=rdlx", json).Result);
            AssertRefused(client.PostAsync("/api/reports/content?type=rdlx&name=copy", json).Result);
            Assert.Equal(before, File.ReadAllBytes(report));
            Assert.False(File.Exists(Path.Combine(reports.FullName, "copy.rdlx")));

            // The gate answers whatever reaches it, a path no route has included.
            AssertRefused(client.GetAsync("/api/nothing").Result);
        }

        [Fact]
        public void DesignerHost_ServesTheViewerOverTheDesignersStore_AndThePageBesideTheGate()
        {
            // The viewer that UseReportDesigner registers loads the report through the designer's store (the host's
            // Reports setting): its info lists the report's exports; it stands before the designer's gate.
            var info = client.GetAsync("/api/reporting/reports/cars.rdlx/info").Result;
            Assert.Equal(HttpStatusCode.OK, info.StatusCode);
            var text = info.Content.ReadAsStringAsync().Result;
            Assert.Contains("\"Name\":\"cars.rdlx\"", text);
            Assert.Contains("\"Pdf\"", text);
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/api/reporting/reports/missing.rdlx/info").Result.StatusCode);

            // The designer's page outside /api is not behind the gate.
            var page = client.GetAsync("/").Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("<div id=\"designer-", page);
        }
    }

    // The classic ASP.NET site (examples/ClassicSite) as the README starts it: Mono's FastCGI server (Debian
    // mono-fastcgi-server4; xsp4 stops at start on Mono 6.8) on the site's folder, behind nginx, each on a free loopback
    // port, driven over HTTP: the WebForms viewer's pages and the viewer's handlers (Global.asax's UseReporting), 019's
    // OWIN viewer middleware and 071's OWIN designer host (Startup.cs) on the Microsoft.Owin stand-in.
    public class ClassicSiteTests : IDisposable
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(ClassicSiteTests).Assembly.Location);
        private readonly DirectoryInfo work;
        private readonly Process fastCgi, nginx;
        private readonly HttpClient client;

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process Start(string file, string arguments, string folder)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments)
            { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public ClassicSiteTests()
        {
            var site = Path.GetDirectoryName(File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == "ClassicSite.dll"));
            work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "classic-site-" + Guid.NewGuid().ToString("N")));
            int fastCgiPort = FreePort(), httpPort = FreePort();
            var conf = Path.Combine(work.FullName, "nginx.conf");
            File.WriteAllText(conf, $@"daemon off;
master_process off;
pid {work.FullName}/nginx.pid;
error_log {work.FullName}/error.log;
events {{}}
http {{
  access_log off;
  client_body_temp_path {work.FullName}/body; fastcgi_temp_path {work.FullName}/fastcgi; proxy_temp_path {work.FullName}/proxy;
  uwsgi_temp_path {work.FullName}/uwsgi; scgi_temp_path {work.FullName}/scgi;
  server {{
    listen 127.0.0.1:{httpPort};
    root {site};
    location / {{
      fastcgi_pass 127.0.0.1:{fastCgiPort};
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name;
      fastcgi_param PATH_INFO """";
    }}
  }}
}}
");
            fastCgi = Start("fastcgi-mono-server4", $"/socket=tcp:127.0.0.1:{fastCgiPort} /applications=/:{site}", site);
            nginx = Start("nginx", $"-c {conf} -p {work.FullName}", work.FullName);
            // The first request compiles the site's pages: a minute at most.
            client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + httpPort), Timeout = TimeSpan.FromSeconds(120) };
            for (var i = 0; ; i++)
            {
                try { if (client.GetAsync("/Default.aspx").Result.StatusCode == HttpStatusCode.OK) return; }
                catch (AggregateException) when (i < 100 && !fastCgi.HasExited && !nginx.HasExited) { }
                if (i >= 100 || fastCgi.HasExited || nginx.HasExited) throw new InvalidOperationException("The site did not start.");
                Thread.Sleep(300);
            }
        }

        public void Dispose()
        {
            client.Dispose();
            foreach (var process in new[] { nginx, fastCgi })
            {
                if (!process.HasExited) process.Kill();
                process.WaitForExit(5000);
            }
            work.Delete(true);
        }

        private static string Text(HttpResponseMessage answer, HttpStatusCode status)
        {
            Assert.Equal(status, answer.StatusCode);
            return answer.Content.ReadAsStringAsync().Result;
        }

        private static StringContent Settings() => new StringContent("{\"settings\":{}}", Encoding.UTF8, "application/json");

        [Fact]
        public void PageReport_ViewerPageAndHandlers_ExportRefusedUnlicensed()
        {
            // The page: the WebForms viewer creates the JS viewer on the report it names.
            var page = Text(client.GetAsync("/Default.aspx").Result, HttpStatusCode.OK);
            Assert.Contains("GrapeCity.ActiveReports.JSViewer.create(", page);
            Assert.Contains("reportID: 'cars.rdlx'", page);

            // The viewer's requests: the report's info from the site's Reports folder; a missing report is not found.
            var info = Text(client.GetAsync("/api/reporting/reports/cars.rdlx/info").Result, HttpStatusCode.OK);
            Assert.Contains("\"Name\":\"cars.rdlx\"", info);
            Assert.Contains("\"Pdf\"", info);
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/api/reporting/reports/missing.rdlx/info").Result.StatusCode);

            // A render and two exports of one report at once (a CSV-backed report put beside the site's reports): each runs
            // its own document task over the report's data; the exports run as tasks whose results are the licence
            // refusal, not a data error, and rendering is refused unlicensed.
            var site = Path.GetDirectoryName(File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == "ClassicSite.dll"));
            var added = new[] { "webclassic-csv.rdlx", "cars.csv" }.Select(f => Path.Combine(site, "Reports", f)).ToArray();
            foreach (var file in added) File.Copy(Path.Combine(Dir, "Data", Path.GetFileName(file)), file, true);
            try
            {
                var render = client.PostAsync("/api/reporting/reports/webclassic-csv.rdlx/render", Settings());
                var exports = new[] { "pdf", "csvdata" }.Select(type => client.PostAsync($"/api/reporting/reports/webclassic-csv.rdlx/export/{type}", Settings())).ToArray();
                Assert.Contains("\"errorCode\":\"NoLicense\"", Text(render.Result, HttpStatusCode.InternalServerError));
                foreach (var export in exports)
                {
                    var task = Text(export.Result, HttpStatusCode.OK);
                    var taskId = task.Substring(task.IndexOf("\"taskId\":\"") + 10).Split('"')[0];
                    for (var i = 0; i < 100; i++)
                    {
                        // 202 while the task runs, 200 once it has ended.
                        var progress = client.GetAsync($"/api/reporting/reports/{taskId}/progress").Result;
                        if (progress.StatusCode != HttpStatusCode.Accepted && Text(progress, HttpStatusCode.OK).Contains("Complete")) break;
                        Thread.Sleep(200);
                    }
                    Assert.Contains("\"errorCode\":\"NoLicense\"", Text(client.GetAsync($"/api/reporting/export/{taskId}/webclassic-csv.rdlx").Result, HttpStatusCode.InternalServerError));
                }
            }
            finally
            {
                foreach (var file in added) File.Delete(file);
            }
        }

        [Fact]
        public void OwinViewer_AnswersInfo_AndRefusesRenderUnlicensed()
        {
            // 019's OWIN viewer middleware that Global.asax starts under owin/reporting (its routes run through the
            // Microsoft.Owin stand-in's System.Web host): the report's info and the request's language; render refused.
            var info = Text(client.GetAsync("/owin/reporting/reports/cars.rdlx/info").Result, HttpStatusCode.OK);
            Assert.Contains("\"Name\":\"cars.rdlx\"", info);
            Assert.Equal("application/json", client.GetAsync("/owin/reporting/reports/cars.rdlx/info").Result.Content.Headers.ContentType.MediaType);
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/owin/reporting/reports/missing.rdlx/info").Result.StatusCode);
            var language = new HttpRequestMessage(HttpMethod.Get, "/owin/reporting/language");
            language.Headers.Add("Accept-Language", "de-DE");
            Assert.Contains("de-DE", Text(client.SendAsync(language).Result, HttpStatusCode.OK));
            Assert.Contains("\"errorCode\":\"NoLicense\"", Text(client.PostAsync("/owin/reporting/reports/cars.rdlx/render", Settings()).Result, HttpStatusCode.InternalServerError));
        }

        [Fact]
        public void OwinDesigner_Unlicensed_AnswersTheNoLicensePage_AndNeitherReadsNorSaves()
        {
            // 071's OWIN designer host that the site's startup maps under designer/ (OwinHttpModule runs the startup's
            // pipeline before each handler): its licence gate answers every designer route with the no-licence page.
            var site = Path.GetDirectoryName(File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == "ClassicSite.dll"));
            var report = Path.Combine(site, "Reports", "cars.rdlx");
            var before = File.ReadAllBytes(report);
            DesignerRoutesTests.AssertRefused(client.GetAsync("/designer/reports/list").Result);
            var content = client.GetAsync("/designer/reports/cars.rdlx/content?type=rdlx").Result;
            DesignerRoutesTests.AssertRefused(content);
            Assert.DoesNotContain("CarTable", content.Content.ReadAsStringAsync().Result);
            var json = new StringContent("{\"Name\":\"cars\"}", Encoding.UTF8, "application/json");
            DesignerRoutesTests.AssertRefused(client.PutAsync("/designer/reports/cars.rdlx/content?type=rdlx", json).Result);
            DesignerRoutesTests.AssertRefused(client.PostAsync("/designer/reports/content?type=rdlx&name=copy", json).Result);
            Assert.Equal(before, File.ReadAllBytes(report));
            Assert.False(File.Exists(Path.Combine(site, "Reports", "copy.rdlx")));

            // The gate stands in the designer's branch only: the viewer's handlers beside it still answer.
            Assert.Contains("\"Name\":\"cars.rdlx\"", Text(client.GetAsync("/api/reporting/reports/cars.rdlx/info").Result, HttpStatusCode.OK));
        }

        [Fact]
        public void SectionReport_ViewerPageRegistersTheReportForItsHandlers()
        {
            // Section.aspx hands the viewer a section report built in code: the page names it by the viewer's id, and the
            // handlers find it there (a section report's exports).
            var page = Text(client.GetAsync("/Section.aspx").Result, HttpStatusCode.OK);
            var at = page.IndexOf("reportID: '") + 11;
            var id = page.Substring(at, page.IndexOf('\'', at) - at);
            Assert.StartsWith("$ReportInstance_ArWebViewerDiv_viewer_", id);
            var info = Text(client.GetAsync($"/api/reporting/reports/{Uri.EscapeDataString(id)}/info").Result, HttpStatusCode.OK);
            Assert.Contains("\"Type\":0", info);
            Assert.Contains("\"Rtf\"", info);
        }
    }
    // 071's OWIN designer routes as its UseReportDesigner registers them in System.Web's RouteTable, run in process (the
    // classic viewer's requests of WebviewerTests). The test begins behind the licence gate: the gate is the app's
    // middleware, which the site's OwinHttpModule runs before the routes (ClassicSiteTests), and no module runs here.
    public class OwinDesignerRoutesTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(OwinDesignerRoutesTests).Assembly.Location);

        [Fact]
        public void Routes_ServeTheDefinition_AndSaveAChangedOne()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "owin-designer-" + Guid.NewGuid().ToString("N")));
            try
            {
                var report = Path.Combine(folder.FullName, "pages.rdlx");
                File.Copy(Path.Combine(Dir, "Data", "pages.rdlx"), report);
                new AppBuilder().UseReportDesigner(config =>
                {
                    config.UseFileStore(folder);
                    config.Settings.Prefix = "/owin-designer";
                    config.Settings.OmitViewerConfiguration = true;
                });

                string Text(WebviewerTests.WorkerRequest answer)
                {
                    Assert.Equal(200, answer.Status);
                    return Encoding.UTF8.GetString(answer.Output.ToArray());
                }
                Assert.Contains("\"pages.rdlx\"", Text(WebviewerTests.Send("GET", "owin-designer/reports/list")));
                var json = Text(WebviewerTests.Send("GET", "owin-designer/reports/pages.rdlx/content?type=rdlx"));
                Assert.Contains("CarTable", json);
                Assert.Contains("Car list", json);

                // The definition changed as the designer posts it back: saved under its id as RDL XML, and served again.
                var changed = JsonDocument.Parse(json.Replace("Car list", "Changed list")).RootElement;
                Text(WebviewerTests.Send("PUT", "owin-designer/reports/pages.rdlx/content?type=rdlx", changed));
                Assert.Contains(">Changed list<", File.ReadAllText(report));
                Assert.Contains("Changed list", Text(WebviewerTests.Send("GET", "owin-designer/reports/pages.rdlx/content?type=rdlx")));
            }
            finally { folder.Delete(true); }
        }

        /// <summary>
        /// The designer's resource lists over the file store's folder: each type listed by the repository RepositoryFactory
        /// picks for it: the images with their content type and a 128x128 thumbnail (written through the descriptor's own
        /// type), the data set templates (.json) and the themes (.rdlx-theme); the report file is in none of them.
        /// </summary>
        [Fact]
        public void Routes_ListTheFolderResourcesByType()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "owin-resources-" + Guid.NewGuid().ToString("N")));
            try
            {
                File.Copy(Path.Combine(Dir, "Data", "pages.rdlx"), Path.Combine(folder.FullName, "pages.rdlx"));
                using (var logo = new System.Drawing.Bitmap(4, 4))
                    logo.Save(Path.Combine(folder.FullName, "logo.png"), System.Drawing.Imaging.ImageFormat.Png);
                File.WriteAllText(Path.Combine(folder.FullName, "orders.json"), "[{\"Id\":1}]");
                File.WriteAllText(Path.Combine(folder.FullName, "blue.rdlx-theme"), "<Theme />");
                new AppBuilder().UseReportDesigner(config =>
                {
                    config.UseFileStore(folder);
                    config.Settings.Prefix = "/owin-resources";
                    config.Settings.OmitViewerConfiguration = true;
                });

                JsonElement List(string resources)
                {
                    var answer = WebviewerTests.Send("GET", $"owin-resources/{resources}/list");
                    Assert.Equal(200, answer.Status);
                    return Assert.Single(JsonDocument.Parse(answer.Output.ToArray()).RootElement.EnumerateArray());
                }
                var image = List("images");
                Assert.Equal("logo.png", image.GetProperty("Name").GetString());
                Assert.Equal("image/png", image.GetProperty("ContentType").GetString());
                using (var thumbnail = new System.Drawing.Bitmap(new MemoryStream(image.GetProperty("Thumbnail").GetProperty("Data").GetBytesFromBase64())))
                    Assert.Equal(new System.Drawing.Size(128, 128), thumbnail.Size);
                Assert.Equal("orders", List("datasets").GetProperty("Name").GetString());
                Assert.Equal("blue", List("themes").GetProperty("Name").GetString());
            }
            finally { folder.Delete(true); }
        }
    }
}

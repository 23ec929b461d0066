using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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

        private static void AssertRefused(HttpResponseMessage answer)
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
}

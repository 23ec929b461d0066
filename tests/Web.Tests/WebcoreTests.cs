using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AiServer;
using Xunit;

namespace Web.Tests
{
    // The ASP.NET Core hosts (net10.0): each started with dotnet on a free loopback port and driven over HTTP.
    public class WebcoreTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(WebcoreTests).Assembly.Location);

        private sealed class Host : IDisposable
        {
            private readonly Process process;
            public readonly HttpClient Client;

            public Host(string assembly, string arguments = "")
            {
                var dll = File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == assembly);
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url} {arguments}")
                { WorkingDirectory = Path.GetDirectoryName(dll), UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                process.OutputDataReceived += (s, e) => { };
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                Client = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(60) };
                for (var i = 0; ; i++)
                {
                    try { Client.GetAsync("/").Wait(); return; }
                    catch (AggregateException) when (i < 100 && !process.HasExited) { Thread.Sleep(200); }
                }
            }

            public void Dispose()
            {
                Client.Dispose();
                if (!process.HasExited) process.Kill();
                process.WaitForExit(5000);
            }
        }

        [Fact]
        public void RunTimeRdlSample_AnswersTheSettingsReportDefinition_AndNoContentForAMissingReport()
        {
            using (var host = new Host("RunTimeRDLReportinWeb.dll"))
            {
                var answer = host.Client.GetAsync("/MyReport").Result;
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                var json = answer.Content.ReadAsStringAsync().Result;
                Assert.StartsWith("{\"rdlReport\":{", json);
                Assert.Contains("\"=Fields!model.Value\"", json);
                Assert.Contains("\"CarTable\"", json);
            }

            // The path setting pointed at a file that is not there: the failure is swallowed and nothing is answered.
            using (var host = new Host("RunTimeRDLReportinWeb.dll", "--ReportPath=Reports/NoSuchReport.rdl"))
                Assert.Equal(HttpStatusCode.NoContent, host.Client.GetAsync("/MyReport").Result.StatusCode);
        }
    

        private static HttpResponseMessage Post(Host host, string path, string json) =>
            host.Client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")).Result;

        [Fact]
        public void AiEndpoint_BuildsATableAndAChartThroughTheAiService_AndRefusesBadRequests()
        {
            using (var ai = new AiStandIn())
            using (var host = new Host("WebcoreHost.dll", $"--AI:Endpoint={ai.Url}v1/"))
            {
                var answer = Post(host, "/api/reporting/ai?type=table",
                    "{\"dataSet\":\"Sales\",\"fields\":[{\"name\":\"Amount\",\"type\":\"decimal\"},{\"name\":\"Region\",\"type\":\"string\"}]}");
                var json = answer.Content.ReadAsStringAsync().Result;
                Assert.True(answer.StatusCode == HttpStatusCode.OK, json);
                Assert.StartsWith("{\"controls\":[{\"type\":\"Table\"", json);
                Assert.Contains("\"DataSetName\":\"Sales\"", json);
                Assert.Contains("=Fields!Amount.Value", json);
                Assert.Single(ai.Requests);

                // Refused before the AI service is asked: an unknown field type, no data region type, not a POST.
                answer = Post(host, "/api/reporting/ai?type=table", "{\"dataSet\":\"Sales\",\"fields\":[{\"name\":\"Amount\",\"type\":\"money\"}]}");
                Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
                Assert.Contains("\"ErrorCode\":\"UnsupportedFieldType\"", answer.Content.ReadAsStringAsync().Result);
                answer = Post(host, "/api/reporting/ai", "{}");
                Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
                Assert.Contains("Invalid value was specified for data region type.", answer.Content.ReadAsStringAsync().Result);
                Assert.Equal(HttpStatusCode.MethodNotAllowed, host.Client.GetAsync("/api/reporting/ai?type=table").Result.StatusCode);
                Assert.Single(ai.Requests);

                // A chart answers as the table does: the AI builders' chart as the report's chart item.
                answer = Post(host, "/api/reporting/ai?type=chart",
                    "{\"dataSet\":\"Sales\",\"fields\":[{\"name\":\"Amount\",\"type\":\"decimal\"},{\"name\":\"Region\",\"type\":\"string\"}]}");
                json = answer.Content.ReadAsStringAsync().Result;
                Assert.True(answer.StatusCode == HttpStatusCode.OK, json);
                Assert.StartsWith("{\"controls\":[{\"type\":\"Chart\"", json);
                Assert.Contains("\"Type\":\"dvchart\"", json);
                Assert.Contains("\"DataSetName\":\"Sales\"", json);
                Assert.Contains("=Fields!Amount.Value", json);
                Assert.Contains("=Fields!Region.Value", json);
            }
        }

        [Fact]
        public void SectionReport_InfoAnswers_AndItsExportEndsAtTheLicenceRefusal()
        {
            // A section report without a data source: its data cursor names the OleDb and Odbc readers, which
            // the hosts must carry. DesignerHost serves the folder of its Reports setting; WebcoreHost, which has no such setting,
            // the Reports folder beside it.
            const string layout = "<ActiveReportsLayout Version=\"3.5\" PrintWidth=\"9360\"><Sections>"
                + "<Section Type=\"PageHeader\" Name=\"PageHeader\" Height=\"576\" /><Section Type=\"Detail\" Name=\"Detail\" Height=\"432\">"
                + "<Control Type=\"AR.Field\" Name=\"txtFrom\" Left=\"0\" Top=\"0\" Width=\"2160\" Height=\"360\" Text=\"Oslo\" />"
                + "<Control Type=\"AR.Field\" Name=\"txtTo\" Left=\"2304\" Top=\"0\" Width=\"2880\" Height=\"360\" Text=\"Bergen\" /></Section>"
                + "<Section Type=\"PageFooter\" Name=\"PageFooter\" Height=\"0\" /></Sections></ActiveReportsLayout>";
            var webcore = Path.Combine(Path.GetDirectoryName(File.ReadAllLines(Path.Combine(Dir, "WebHosts.path")).First(l => Path.GetFileName(l) == "WebcoreHost.dll")), "Reports");
            var designer = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "section-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                foreach (var (assembly, folder) in new[] { ("WebcoreHost.dll", webcore), ("DesignerHost.dll", designer) })
                {
                    File.WriteAllText(Path.Combine(folder, "routes.rpx"), layout);
                    using (var host = new Host(assembly, $"--Reports=\"{folder}\""))
                    {
                        var answer = host.Client.GetAsync("/api/reporting/reports/routes.rpx/info").Result;
                        var json = answer.Content.ReadAsStringAsync().Result;
                        Assert.True(answer.StatusCode == HttpStatusCode.OK, assembly + ": " + json);
                        Assert.Contains("\"Type\":0", json);
                        answer = Post(host, "/api/reporting/reports/routes.rpx/export/pdf", "{\"settings\":{}}");
                        json = answer.Content.ReadAsStringAsync().Result;
                        Assert.True(answer.StatusCode == HttpStatusCode.OK, assembly + ": " + json);
                        var taskId = json.Substring(json.IndexOf("\"taskId\":\"") + 10).Split('"')[0];
                        for (var i = 0; i < 100 && !host.Client.GetAsync($"/api/reporting/reports/{taskId}/progress").Result.Content.ReadAsStringAsync().Result.Contains("Complete"); i++)
                            Thread.Sleep(200);
                        answer = host.Client.GetAsync($"/api/reporting/export/{taskId}/routes.rpx").Result;
                        Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
                        Assert.Contains("There is no license detected for the SectionReport component.", answer.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            finally
            {
                File.Delete(Path.Combine(webcore, "routes.rpx"));
                Directory.Delete(designer, true);
            }
        }
    }
}

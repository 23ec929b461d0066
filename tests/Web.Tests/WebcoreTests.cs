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
    }
}

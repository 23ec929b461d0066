using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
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
    }
}

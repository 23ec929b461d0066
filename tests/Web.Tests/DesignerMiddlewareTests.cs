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
    // The report designer's web parts (issue 23 part 2), each host started with dotnet on a free loopback port and
    // driven over HTTP.
    public class DesignerMiddlewareTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(DesignerMiddlewareTests).Assembly.Location);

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
    }
}

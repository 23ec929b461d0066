using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Web.Tests
{
    // 031 PreviewGeneratorCore: run on .NET (dotnet) over a report assembly compiled here against the net48 library.
    public class PreviewCoreTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(PreviewCoreTests).Assembly.Location);

        private static int Run(string arguments, MemoryStream output, StringWriter error)
        {
            var dll = File.ReadAllLines(Path.Combine(Dir, "PreviewGeneratorCore.path")).First(l => l.Length > 0);
            var start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments)
            { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                var err = process.StandardError.ReadToEndAsync();
                process.StandardOutput.BaseStream.CopyTo(output);
                process.WaitForExit();
                error.Write(err.Result);
                return process.ExitCode;
            }
        }

        [Fact]
        public void ASectionReportClassIsLoadedThroughItsOwnContextAndRefusedUnlicensed()
        {
            // The report assembly sits beside the library, as the generator resolves its dependencies from its folder.
            var dll = Path.Combine(Dir, "PreviewCoreSample.dll");
            var parameters = new CompilerParameters { OutputAssembly = dll };
            parameters.ReferencedAssemblies.AddRange(new[] { Path.Combine(Dir, "GrapeCity.dll"), "System.dll", "System.Data.dll", "System.Drawing.dll" });
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
namespace Sample {
    public class HelloReport : GrapeCity.ActiveReports.SectionReport {
        public HelloReport() {
            var detail = Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, ""Detail"");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { DataField = ""Name"" });
        }
    }
}");
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<CompilerError>()));

            // The report is made (its constructor runs on .NET) and its run is refused by the library's licence check.
            var output = new MemoryStream();
            var error = new StringWriter();
            Assert.Equal(255, Run("\"" + dll + "\" Sample.HelloReport", output, error));
            Assert.Contains("System.ComponentModel.LicenseException", error.ToString());
            Assert.Equal(0, output.Length);

            error = new StringWriter();
            Assert.Equal(255, Run("\"" + dll + "\" Sample.NoSuchReport", new MemoryStream(), error));
            Assert.Contains("Report Sample.NoSuchReport not found", error.ToString());
            Assert.Equal(1, Run("\"" + dll + "\"", new MemoryStream(), new StringWriter()));
        }
    }
}

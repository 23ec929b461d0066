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

        [Fact]
        public void ASectionReportRunsBehindTheLicenceCheckOverItsDataTable()
        {
            // A report class whose RunAndSaveDocument does what the library's does after its check: its run goes through
            // the data cursor, which on .NET needs the SqlClient assembly the net48 library names beside the generator.
            var dll = Path.Combine(Dir, "PreviewCoreRows.dll");
            var parameters = new CompilerParameters { OutputAssembly = dll };
            parameters.ReferencedAssemblies.AddRange(new[] { Path.Combine(Dir, "GrapeCity.dll"), "System.dll", "System.Data.dll", "System.Drawing.dll", "System.Xml.dll" });
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
namespace Sample {
    public class RowsReport : GrapeCity.ActiveReports.SectionReport {
        public RowsReport() {
            var detail = Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, ""Detail"");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { DataField = ""Name"", Width = 2f });
            var table = new System.Data.DataTable();
            table.Columns.Add(""Name"");
            table.Rows.Add(""Alpha""); table.Rows.Add(""Beta"");
            DataSource = table;
        }
        public new void RunAndSaveDocument(System.IO.Stream stream) {
            typeof(GrapeCity.ActiveReports.SectionReport).GetMethod(""RunImpl"", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, new object[] { true });
            Document.Save(stream, GrapeCity.ActiveReports.Document.Section.RdfFormat.ARNet, GrapeCity.ActiveReports.Document.Section.SaveOptions.Compressed);
        }
    }
}");
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<CompilerError>()));

            var output = new MemoryStream();
            var error = new StringWriter();
            Assert.True(Run("\"" + dll + "\" Sample.RowsReport", output, error) == 0, error.ToString());
            output.Position = 0;
            var length = new BinaryReader(output).ReadInt32();
            var document = new GrapeCity.ActiveReports.Document.SectionDocument();
            document.Load(new MemoryStream(output.ToArray(), 4, length));
            var text = new MemoryStream();
            new GrapeCity.ActiveReports.Export.Xml.Section.TextExport().Export(document, text);
            Assert.Contains("Alpha", System.Text.Encoding.UTF8.GetString(text.ToArray()));
            Assert.Contains("Beta", System.Text.Encoding.UTF8.GetString(text.ToArray()));
        }
    }
}

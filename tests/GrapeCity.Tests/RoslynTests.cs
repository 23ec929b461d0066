using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.RoslynSerializer;
using GrapeCity.ActiveReports.SectionReportModel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using Xunit.Abstractions;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The code serializer (issue 16 job 5): a section report built in code becomes C# and VB designer code through
    /// RoslynRpxConverter; the C# compiles with Roslyn and, run behind the licence check, gives the same report.
    /// </summary>
    public class RoslynTests
    {
        private readonly ITestOutputHelper _out;
        public RoslynTests(ITestOutputHelper output) { _out = output; }

        private static SectionReport BuildReport()
        {
            var report = new SectionReport();
            var ph = report.Sections.Add(SectionType.PageHeader, "PageHeader");
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            report.Sections.Add(SectionType.PageFooter, "PageFooter");
            ph.Controls.Add(new Label { Name = "lblTitle", Text = "Sales list", Location = new PointF(0, 0), Size = new SizeF(3, 0.3f) });
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtAmount", DataField = "Amount", OutputFormat = "#,##0.00", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            detail.Controls.Add(new Line { Name = "line1", X1 = 0, Y1 = 0.28f, X2 = 3.2f, Y2 = 0.28f });
            return report;
        }

        private const string MainPart = "namespace ARTemp { public partial class SalesList : GrapeCity.ActiveReports.SectionReport { public SalesList() { InitializeComponent(); } } }";

        private static Assembly Compile(params string[] sources)
        {
            var refs = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name).Select(g => MetadataReference.CreateFromFile(g.First().Location));
            var compilation = CSharpCompilation.Create("SalesList" + Guid.NewGuid().ToString("N"), sources.Select(s => CSharpSyntaxTree.ParseText(s)), refs,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using (var ms = new MemoryStream())
            {
                var result = compilation.Emit(ms);
                Assert.True(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
                return Assembly.Load(ms.ToArray());
            }
        }

        private static string Controls(SectionReport report) =>
            string.Join(";", report.Sections.Cast<Section>().Select(s => s.Name + ":" + string.Join(",", s.Controls.Cast<ARControl>().Select(c => c.GetType().Name + " " + c.Name))));

        [Fact]
        public void SectionReportToCSharpCompilesAndRunsAsTheSameReport()
        {
            var original = BuildReport();
            var body = RoslynRpxConverter.SerializeToCSharp(original, "SalesList", out var designer, out var resx);
            _out.WriteLine(designer);
            _out.WriteLine(resx);
            Assert.StartsWith("{", body);
            Assert.Contains("this.txtAmount.OutputFormat = \"#,##0.00\";", designer);

            var report = (SectionReport)Activator.CreateInstance(Compile(designer, MainPart).GetType("ARTemp.SalesList"));
            Assert.Equal(Controls(original), Controls(report));
            Assert.Equal("#,##0.00", ((TextBox)report.Sections["Detail"].Controls["txtAmount"]).OutputFormat);
        }
    }
}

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
    /// The code serializer: a section report built in code becomes C# and VB designer code through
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

        private static MetadataReference[] References() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name).Select(g => (MetadataReference)MetadataReference.CreateFromFile(g.First().Location))
                .Append(MetadataReference.CreateFromFile(Assembly.Load("Microsoft.VisualBasic, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").Location)).ToArray();

        private static Assembly Compile(params string[] sources)
        {
            var compilation = CSharpCompilation.Create("SalesList" + Guid.NewGuid().ToString("N"), sources.Select(s => CSharpSyntaxTree.ParseText(s)), References(),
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

            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add("Apples", 1234.5m);
            table.Rows.Add("Pears", 7m);
            report.DataSource = table;
            // The licence check stays in force: Run refuses, so the run begins behind it (RunImpl), as SecloopTests does.
            Assert.Throws<System.ComponentModel.LicenseException>(() => report.Run(false));
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            var texts = report.Document.Pages.Cast<GrapeCity.ActiveReports.Core.Document.Page>().SelectMany(p => p.CanvasItems)
                .Select(i => (i as DrawText)?.Text ?? (i as TextOut)?.Text ?? (i as DrawText2)?.Text).Where(t => t != null).ToList();
            Assert.Equal(new[] { "1,234.50", "7.00", "Apples", "Pears", "Sales list" }, texts.OrderBy(t => t, StringComparer.Ordinal));
        }

        [Fact]
        public void PictureImageGoesToTheResourcesAndComesBack()
        {
            var original = BuildReport();
            var bitmap = new Bitmap(8, 8);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Red);
            original.Sections["Detail"].Controls.Add(new Picture { Name = "pic1", Image = bitmap, Location = new PointF(3.3f, 0), Size = new SizeF(0.25f, 0.25f) });
            RoslynRpxConverter.SerializeToCSharp(original, "SalesList", out var designer, out var resx);
            _out.WriteLine(designer);
            _out.WriteLine(resx);
            Assert.Contains("resources.GetString(\"pic1.ImageBase64String\")", designer);
            Assert.Contains("<data name=\"pic1.ImageBase64String\"", resx);

            // The resources go into the compiled report as the project would embed SalesList.resx.
            var resources = new MemoryStream();
            using (var reader = new System.Resources.ResXResourceReader(new StringReader(resx)))
            using (var writer = new System.Resources.ResourceWriter(resources))
            {
                foreach (System.Collections.DictionaryEntry e in reader) writer.AddResource((string)e.Key, e.Value);
                writer.Generate();
                var compilation = CSharpCompilation.Create("SalesListRes", new[] { designer, MainPart }.Select(t => CSharpSyntaxTree.ParseText(t)), References(),
                    new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
                using (var ms = new MemoryStream())
                {
                    var bytes = resources.ToArray();
                    var result = compilation.Emit(ms, manifestResources: new[] { new ResourceDescription("ARTemp.SalesList.resources", () => new MemoryStream(bytes), true) });
                    Assert.True(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
                    var report = (SectionReport)Activator.CreateInstance(Assembly.Load(ms.ToArray()).GetType("ARTemp.SalesList"));
                    Assert.Equal(Controls(original), Controls(report));
                    var image = (Bitmap)((Picture)report.Sections["Detail"].Controls["pic1"]).Image;
                    Assert.Equal(new Size(8, 8), image.Size);
                    Assert.Equal(Color.Red.ToArgb(), image.GetPixel(4, 4).ToArgb());
                }
            }
        }

        [Fact]
        public void RpxSaveLayoutLoadLayoutKeepsTheControlsAndTurnsIntoTheSameCode()
        {
            var original = BuildReport();
            var rpx = new MemoryStream();
            original.SaveLayout(rpx);
            rpx.Position = 0;
            var loaded = new SectionReport();
            loaded.LoadLayout(rpx);
            Assert.Equal(Controls(original), Controls(loaded));
            Assert.Equal("#,##0.00", ((TextBox)loaded.Sections["Detail"].Controls["txtAmount"]).OutputFormat);

            RoslynRpxConverter.SerializeToCSharp(original, "SalesList", out var fromCode, out _);
            RoslynRpxConverter.SerializeToCSharp(loaded, "SalesList", out var fromRpx, out _);
            Assert.Equal(fromCode, fromRpx, ignoreCase: true);
        }

        [Fact]
        public void CSharpCodeReadBackGivesTheSameCode()
        {
            RoslynRpxConverter.SerializeToCSharp(BuildReport(), "SalesList", out var designer, out var resx);
            RoslynRpxConverter.SerializeToCSharpFromMainCode(designer, resx, "SalesList", out var again, out _);
            // The style sheet's rules come back through the report's CSS parser, which writes colour names in lower case.
            Assert.Equal(designer, again, ignoreCase: true);
        }

        [Fact]
        public void SystemColourIsWrittenAsASystemColorsMemberThatCompiles()
        {
            var original = BuildReport();
            original.Sections["Detail"].BackColor = SystemColors.Control;
            RoslynRpxConverter.SerializeToCSharp(original, "SalesList", out var designer, out _);
            Assert.Contains("System.Drawing.SystemColors.Control", designer);
            var report = (SectionReport)Activator.CreateInstance(Compile(designer, MainPart).GetType("ARTemp.SalesList"));
            Assert.Equal(SystemColors.Control, report.Sections["Detail"].BackColor);
        }

        [Fact]
        public void CSharpCodeWithAFieldNamedWithoutThisIsReadSkippingThatStatement()
        {
            RoslynRpxConverter.SerializeToCSharp(BuildReport(), "SalesList", out var designer, out var resx);
            var edited = designer.Replace("this.txtAmount.OutputFormat = \"#,##0.00\";", "this.txtAmount.OutputFormat = \"#,##0.00\";\n            txtName.DataField = \"Name\";");
            Assert.NotEqual(designer, edited);
            RoslynRpxConverter.SerializeToCSharpFromMainCode(edited, resx, "SalesList", out var again, out _);
            Assert.Equal(designer, again, ignoreCase: true);
        }

        [Fact]
        public void VisualBasicCodeReadBackGivesTheSameCode()
        {
            RoslynRpxConverter.SerializeToVB(BuildReport(), "SalesList", out var designer, out var resx);
            RoslynRpxConverter.SerializeToVBFromMainCode(designer, resx, "SalesList", out var again, out _);
            Assert.Equal(designer, again, ignoreCase: true);
        }

        [Fact]
        public void SectionReportToVisualBasicCompilesAsTheSameReport()
        {
            var original = BuildReport();
            var body = RoslynRpxConverter.SerializeToVB(original, "SalesList", out var designer, out _);
            _out.WriteLine(designer);
            Assert.StartsWith("Private Sub InitializeComponent()", body);
            const string main = "Namespace ARTemp\nPartial Public Class SalesList\nInherits GrapeCity.ActiveReports.SectionReport\nPublic Sub New()\nInitializeComponent()\nEnd Sub\nEnd Class\nEnd Namespace\n";
            var compilation = Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilation.Create("SalesListVb", new[] { designer, main }.Select(t => Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(t)), References(),
                new Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using (var ms = new MemoryStream())
            {
                var result = compilation.Emit(ms);
                Assert.True(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
                var report = (SectionReport)Activator.CreateInstance(Assembly.Load(ms.ToArray()).GetType("ARTemp.SalesList"));
                Assert.Equal(Controls(original), Controls(report));
            }
        }
    }
}

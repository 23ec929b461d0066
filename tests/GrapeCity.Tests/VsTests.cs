using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Xunit;

namespace GrapeCity.Tests
{
    // The Visual Studio integration's upgrade converter, run as its conversion runner runs each item
    // (no Visual Studio here): an old project's code file and RDLX report are found to need
    // conversion and are rewritten to the current names through a ConversionContext.
    public class VsTests : IDisposable
    {
        private sealed class Ui : IConverterUIService
        {
            public readonly List<string> Errors = new List<string>();
            public void ShowError(string message) => Errors.Add(message);
            public void ShowError(Exception ex) => Errors.Add(ex.Message);
            public void ShowError(Exception ex, string message) => Errors.Add(message);
            public void ShowMessage(string message, string caption) { }
            public bool ShowConfirmation(string message, string caption) => false;
        }

        private const string Kind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "vsint-" + Guid.NewGuid().ToString("N"));

        public VsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private string Write(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text, new UTF8Encoding(false));
            return path;
        }

        private static ConversionContext Context(string project)
        {
            var context = new ConversionContext(new UTF8Encoding(false), new Ui());
            context.RegisterProcessedProject(project, new HashSet<Assembly>());
            return context;
        }

        [Fact]
        public void OldProjectsCodeFileAndReportAreConvertedToCurrentNames()
        {
            var code = Write("Invoice.cs",
                "using CalroRenamics.ActiveReports;\r\nusing CalroRenamics.ActiveReports.Document;\r\n\r\n" +
                "namespace Shop\r\n{\r\n\tpublic class Printer\r\n\t{\r\n\t\tpublic Document Last;\r\n\t}\r\n}\r\n");
            var item = CodeFile.CreateCodeFile(ProcessingMode.FullUpdate, false, code, null, "Shop", "Shop.csproj", Kind, new UTF8Encoding(false));
            Assert.NotNull(item);
            Assert.False(item.CanBeSkipped);

            var rdlx = Write("Sales.rdlx",
                "<?xml version=\"1.0\"?><Report><Code>Public Function Scope() As CalroRenamics.Reports.ReportObjectModel.Fields\r\n" +
                "Return Nothing\r\nEnd Function</Code><Width>5in</Width></Report>");
            var report = new RdlxReport(rdlx, "Shop", "Shop.csproj", Kind, new UTF8Encoding(false), 1252);

            var context = Context("Shop");
            Assert.True(item.Modify(context));
            Assert.True(((IConvertableProjectItem)report).Modify(context));

            var converted = File.ReadAllText(code);
            Assert.DoesNotContain("CalroRenamics", converted);
            Assert.Contains("using GrapeCity.ActiveReports", converted);
            Assert.Contains("class Printer", converted);

            var convertedReport = File.ReadAllText(rdlx);
            Assert.Contains("GrapeCity.ActiveReports.PageReportModel.Fields", convertedReport);
            Assert.DoesNotContain("CalroRenamics", convertedReport);
            Assert.Contains("<Width>5in</Width>", convertedReport);
        }

        [Fact]
        public void CurrentFilesAreLeftAloneAndUnregisteredProjectsAreNotTouched()
        {
            var current = Write("Current.cs", "using GrapeCity.ActiveReports;\r\nnamespace Shop { public class A { } }\r\n");
            Assert.Null(CodeFile.CreateCodeFile(ProcessingMode.FullUpdate, false, current, null, "Shop", "Shop.csproj", Kind, Encoding.UTF8));
            Assert.Null(CodeFile.CreateCodeFile(ProcessingMode.FullUpdate, false, Write("Notes.txt", "CalroRenamics.ActiveReports"), null, "Shop", "Shop.csproj", Kind, Encoding.UTF8));

            var old = "using CalroRenamics.ActiveReports;\r\nnamespace Shop { public class B { } }\r\n";
            var path = Write("Old.cs", old);
            var item = CodeFile.CreateCodeFile(ProcessingMode.FullUpdate, false, path, null, "Other", "Other.csproj", Kind, Encoding.UTF8);
            Assert.False(item.Modify(Context("Shop")));
            Assert.Equal(old, File.ReadAllText(path));
        }

        // Before the integration's editor factory opens a code file in the report designer it asks whether a class
        // in the file derives from the report's base class (DteExtensions.GetInheritanceType); with no compiler
        // workspace for the file it reads the file's own text (RoslynExtensions), C# or VB.
        [Fact]
        public void CodeFilesOfReportsAreToldByTheirClassesBaseType()
        {
            var roslyn = typeof(ConversionContext).Assembly.GetType("GrapeCity.ActiveReports.VisualStudio.Tools.RoslynExtensions", true);
            MethodInfo Method(string name) => roslyn.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
            object Classes(string path) => Method("ParseClassInfos").Invoke(null, new object[] { path });
            string Inheritance(string path) =>
                Method("GetInheritanceTypeFromClasses").Invoke(null, new[] { Classes(path), "GrapeCity.ActiveReports.SectionReport" }).ToString();
            bool Holds(string path, string fullName) => (bool)Method("ContainsClassInInfos").Invoke(null, new[] { Classes(path), fullName });

            var cs = Write("Invoice.cs", "using GrapeCity.ActiveReports;\r\nnamespace Shop\r\n{\r\n\tnamespace Reports\r\n\t{\r\n" +
                "\t\tpublic partial class Invoice : SectionReport, System.IDisposable { }\r\n\t}\r\n}\r\n");
            Assert.Equal("Direct", Inheritance(cs));
            Assert.True(Holds(cs, "Shop.Reports.Invoice"));
            Assert.False(Holds(cs, "Invoice"));

            var vb = Write("Orders.vb", "Imports GrapeCity.ActiveReports\r\nNamespace Shop\r\n\tPublic Class Orders\r\n" +
                "\t\tInherits GrapeCity.ActiveReports.SectionReport\r\n\tEnd Class\r\nEnd Namespace\r\n");
            Assert.Equal("Direct", Inheritance(vb));
            Assert.True(Holds(vb, "Shop.Orders"));

            Assert.Equal("No", Inheritance(Write("Helper.cs", "namespace Shop;\r\npublic class Helper : System.IDisposable { public void Dispose() { } }\r\n")));
            Assert.Equal("No", Inheritance(Write("Notes.txt", "public class R : SectionReport { }")));
            Assert.Equal("No", Inheritance(Path.Combine(_dir, "Missing.cs")));
        }

        // The converter's step that turns an RPX beside a code file into a code-based report
        // (ICodeBehindSerializer, as 063's CSharpReport/VBReport call it): the layout file is loaded and
        // written as the InitializeComponent body of the code file's language, its class named after the file.
        [Fact]
        public void RpxIsConvertedToTheInitializeComponentOfTheCodeFilesLanguage()
        {
            var report = new GrapeCity.ActiveReports.SectionReport();
            var detail = report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtTotal", DataField = "Total" });
            var rpx = Path.Combine(_dir, "Invoice.rpx");
            using (var writer = System.Xml.XmlWriter.Create(rpx))
                report.SaveLayout(writer);

            var serializer = RoslynCodeBehindSerializer.Instance;
            var cs = serializer.GetInitializeComponentText(Encoding.UTF8, rpx, Path.Combine(_dir, "Invoice.cs"), false, null, false, out _, out _);
            Assert.StartsWith("{", cs);
            Assert.Contains("this.txtTotal.DataField = \"Total\";", cs);
            var vb = serializer.GetInitializeComponentText(Encoding.UTF8, rpx, Path.Combine(_dir, "Invoice.VB"), false, null, false, out _, out _);
            Assert.StartsWith("Private Sub InitializeComponent()", vb);
            Assert.Contains("Me.txtTotal.DataField = \"Total\"", vb);
            Assert.Null(serializer.GetInitializeComponentText(Encoding.UTF8, Path.Combine(_dir, "Missing.rpx"), "Invoice.cs", false, null, false, out var resx, out _));
            Assert.Null(resx);
        }
    }
}

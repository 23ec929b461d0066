using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;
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
            public bool ShowConfirmation(string message, string caption) => Confirm;
            public bool Confirm;
        }

        // What Visual Studio hands the converter (its solution, project, items and project edits): an interface whose
        // members answer from a table by name (a property by its name, without "get_").
        private sealed class Vs<T> : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> _members;
            private Vs(Dictionary<string, Func<object[], object>> members) : base(typeof(T)) => _members = members;
            public static T Of(Dictionary<string, Func<object[], object>> members) => (T)new Vs<T>(members).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
                return _members.TryGetValue(name, out var member)
                    ? new ReturnMessage(member(call.Args), null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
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

        private string InvoiceRpx()
        {
            var report = new GrapeCity.ActiveReports.SectionReport();
            var detail = report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtTotal", DataField = "Total" });
            var rpx = Path.Combine(_dir, "Invoice.rpx");
            using (var writer = System.Xml.XmlWriter.Create(rpx))
                report.SaveLayout(writer);
            return rpx;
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
            var rpx = InvoiceRpx();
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

        private const string OldCodeBehind =
            "using CalroRenamics.ActiveReports;\r\n\r\nnamespace Shop\r\n{\r\n\tpublic class Invoice : ActiveReport\r\n\t{\r\n" +
            "\t\tpublic Invoice()\r\n\t\t{\r\n\t\t\tInitializeReport();\r\n\t\t}\r\n\r\n" +
            "\t\tprivate CalroRenamics.ActiveReports.TextBox txtTotal = null;\r\n\r\n" +
            "\t\tprivate void InitializeReport()\r\n\t\t{\r\n\t\t\tthis.LoadLayout(this.GetType(), \"Shop.Invoice.rpx\");\r\n\t\t}\r\n\t}\r\n}\r\n";

        // The upgrade converter as the package's converter service runs it on one project (ArReportConverter.ConvertProjectAsync,
        // with the integration's serializer): the project and item adapters, project edits, project task and package updater
        // stand for what Visual Studio hands in.
        private const string CSharp = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}", VisualBasic = "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}";

        private (ArReportConverter, IProjectAdapter) Converter(Ui ui, List<string> edits, string language, params string[] files)
        {
            IProjectAdapter project = null;
            var children = files.Skip(1).Select(child => Vs<IProjectItemAdapter>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["GetFilePath"] = _ => child, ["SubProject"] = _ => null, ["GetChildren"] = _ => new IProjectItemAdapter[0],
            })).ToArray();
            var items = new[] { Vs<IProjectItemAdapter>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["Kind"] = _ => "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}", ["GetFilePath"] = _ => files[0], ["IsSaved"] = _ => true,
                ["SubProject"] = _ => null, ["ContainingProject"] = _ => project, ["GetProjectItemFiles"] = _ => new[] { files[0] },
                ["GetChildren"] = _ => children,
            }) };
            project = Vs<IProjectAdapter>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["Name"] = _ => "Shop", ["FullName"] = _ => Path.Combine(_dir, "Shop.csproj"), ["FileName"] = _ => Path.Combine(_dir, "Shop.csproj"),
                ["Kind"] = _ => Kind, ["GetItems"] = _ => items, ["GetLanguage"] = _ => language,
                ["DefaultNamespace"] = _ => "Shop", ["HasCodeModel"] = _ => true,
            });
            var solution = Vs<ISolutionAdapter>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["FullName"] = _ => Path.Combine(_dir, "Shop.sln"), ["GetProjects"] = _ => new[] { project },
            });
            var projectEdits = Vs<IReportProjectManagement>.Of(new[] { "CloseDocument", "DeleteItem", "AddCodeBasedReportToProject", "AddFileAsChildOfItem" }
                .ToDictionary(name => name, name => (Func<object[], object>)(a => { edits.Add(name + " " + string.Join(" ", a.Select(f => Path.GetFileName((string)f)))); return null; })));
            var itemFactory = Vs<IConvertableItemFactory>.Of(new Dictionary<string, Func<object[], object>> { ["CreateProjectManagement"] = _ => projectEdits });
            var projectTask = Vs<IProjectConversionTask>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["ProjectName"] = _ => "Shop", ["ProjectFilePath"] = _ => Path.Combine(_dir, "Shop.csproj"), ["MainFile"] = _ => Path.Combine(_dir, "Shop.csproj"),
                ["ChildFiles"] = _ => new List<string>(), ["CanBeSkipped"] = _ => false, ["GetDisplayName"] = _ => "Shop",
                ["Modify"] = a => { ((IConversionContext)a[0]).RegisterProcessedProject("Shop", new HashSet<Assembly>()); return true; },
            });
            var taskFactory = Vs<IConvertProjectTaskFactory>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["IsProjectShouldBeConvertedAsync"] = _ => Task.FromResult(true), ["CreateAsync"] = _ => Task.FromResult<IConvertableProjectItem>(projectTask),
            });
            var packages = Vs<IPackageUpdater>.Of(new Dictionary<string, Func<object[], object>> { ["UpdateAsync"] = _ => Task.FromResult(PackageUpdateResult.Ok()) });
            return (new ArReportConverter(solution, ui, taskFactory, itemFactory, Vs<IConversionUIFactory>.Of(new Dictionary<string, Func<object[], object>>()), packages,
                Vs<IBackupFileSystem>.Of(new Dictionary<string, Func<object[], object>>()), ProcessingMode.FullUpdate, RoslynCodeBehindSerializer.Instance), project);
        }

        [Fact]
        public async Task RpxWithItsCodeBehindIsConvertedToACodeBasedReport()
        {
            var rpx = InvoiceRpx();
            var code = Write("Invoice.cs", OldCodeBehind);
            var edits = new List<string>();
            var ui = new Ui { Confirm = true };
            var (converter, project) = Converter(ui, edits, CSharp, rpx, code);

            var result = await converter.ConvertProjectAsync(project, null);
            Assert.Empty(ui.Errors);
            Assert.True(result.Success);
            var converted = File.ReadAllText(code);
            Assert.Contains("this.txtTotal.DataField = \"Total\";", converted);
            Assert.Contains("InitializeComponent();", converted);
            Assert.DoesNotContain("LoadLayout", converted);
            Assert.DoesNotContain("CalroRenamics", converted);
            Assert.Equal(new[] { "CloseDocument Invoice.rpx", "CloseDocument Invoice.cs", "DeleteItem Invoice.cs", "DeleteItem Invoice.rpx", "AddCodeBasedReportToProject Invoice.cs" }, edits);
        }

        // An old code-behind that declares none of its layout's controls and reaches them by name: the converter asks the
        // serializer for the layout's member declarations and writes them into the class, so the converted file compiles
        // (C# and VB, each through its own report kind).
        [Theory]
        [InlineData(CSharp, "Invoice.cs",
            "using CalroRenamics.ActiveReports;\r\n\r\nnamespace Shop\r\n{\r\n\tpublic class Invoice : ActiveReport\r\n\t{\r\n" +
            "\t\tpublic Invoice()\r\n\t\t{\r\n\t\t\tInitializeReport();\r\n\t\t\tthis.txtTotal.OutputFormat = \"#,##0\";\r\n\t\t}\r\n\r\n" +
            "\t\tprivate void InitializeReport()\r\n\t\t{\r\n\t\t\tthis.LoadLayout(this.GetType(), \"Shop.Invoice.rpx\");\r\n\t\t}\r\n\t}\r\n}\r\n")]
        [InlineData(VisualBasic, "Invoice.vb",
            "Imports CalroRenamics.ActiveReports\r\n\r\nPublic Class Invoice\r\n\tInherits ActiveReport\r\n\r\n" +
            "\tPublic Sub New()\r\n\t\tMyBase.New()\r\n\t\tInitializeReport()\r\n\t\tMe.txtTotal.OutputFormat = \"#,##0\"\r\n\tEnd Sub\r\n\r\n" +
            "#Region \"ActiveReports Designer generated code\"\r\n\tPublic Sub InitializeReport()\r\n\t\tMe.LoadLayout(Me.GetType, \"Shop.Invoice.rpx\")\r\n\tEnd Sub\r\n#End Region\r\n\r\nEnd Class\r\n")]
        public async Task CodeBehindThatDeclaresNoControlsIsConvertedToCodeThatCompiles(string language, string name, string oldCode)
        {
            var rpx = InvoiceRpx();
            var code = Write(name, oldCode);
            var ui = new Ui { Confirm = true };
            var (converter, project) = Converter(ui, new List<string>(), language, rpx, code);

            Assert.True((await converter.ConvertProjectAsync(project, null)).Success);
            Assert.Empty(ui.Errors);
            var converted = File.ReadAllText(code);
            var references = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name).Select(g => MetadataReference.CreateFromFile(g.First().Location))
                .Append(MetadataReference.CreateFromFile(Assembly.Load("Microsoft.VisualBasic, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").Location));
            Compilation compilation = language == CSharp
                ? CSharpCompilation.Create("Shop", new[] { CSharpSyntaxTree.ParseText(converted) }, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary))
                : (Compilation)VisualBasicCompilation.Create("Shop", new[] { VisualBasicSyntaxTree.ParseText(converted) }, references, new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using (var ms = new MemoryStream())
            {
                var result = compilation.Emit(ms);
                Assert.True(result.Success, converted + "\n" + string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
            }
        }

        // The same with the base class written by its full old name: the whole name becomes the current base class.
        [Theory]
        [InlineData(CSharp, "Invoice.cs",
            "using CalroRenamics.ActiveReports;\r\n\r\nnamespace Shop\r\n{\r\n\tpublic class Invoice : CalroRenamics.ActiveReports.ActiveReport\r\n\t{\r\n" +
            "\t\tpublic Invoice()\r\n\t\t{\r\n\t\t\tInitializeReport();\r\n\t\t}\r\n\r\n" +
            "\t\tprivate void InitializeReport()\r\n\t\t{\r\n\t\t\tthis.LoadLayout(this.GetType(), \"Shop.Invoice.rpx\");\r\n\t\t}\r\n\t}\r\n}\r\n")]
        [InlineData(VisualBasic, "Invoice.vb",
            "Imports CalroRenamics.ActiveReports\r\n\r\nPublic Class Invoice\r\n\tInherits CalroRenamics.ActiveReports.ActiveReport\r\n\r\n" +
            "\tPublic Sub New()\r\n\t\tMyBase.New()\r\n\t\tInitializeReport()\r\n\tEnd Sub\r\n\r\n" +
            "#Region \"ActiveReports Designer generated code\"\r\n\tPublic Sub InitializeReport()\r\n\t\tMe.LoadLayout(Me.GetType, \"Shop.Invoice.rpx\")\r\n\tEnd Sub\r\n#End Region\r\n\r\nEnd Class\r\n")]
        public Task CodeBehindWithTheFullOldBaseClassNameIsConvertedToCodeThatCompiles(string language, string name, string oldCode) =>
            CodeBehindThatDeclaresNoControlsIsConvertedToCodeThatCompiles(language, name, oldCode);

        // A preview runner that fails with more error text than a pipe holds: its stderr is read beside its output, so
        // the preview ends with the error instead of both processes waiting on each other.
        [Fact]
        public void PreviewRunnerThatFailsWithALongErrorEndsWithTheError()
        {
            var script = Write("preview.sh", "head -c 200000 /dev/zero | tr '\\0' e >&2\nexit 1\n");
            var run = Task.Run(() => GrapeCity.ActiveReports.VisualStudio.Core.Preview.PreviewProject.RunAndGetRdf("/bin/sh", script, "Shop.Invoice"));
            Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "the preview did not end");
            Assert.Equal(GrapeCity.ActiveReports.VisualStudio.Core.Preview.PreviewProject.ResultType.RenderingFailed, run.Result.Type);
            Assert.Equal(200000, run.Result.ErrorMessage.Length);
        }

        // A layout that the integration's serializer cannot write falls back to the converter's designer host, whose section
        // root designer stands behind the designer's licence (the test begins behind it, as SecdesTests): the item fails, the
        // converter shows it, raises OnFail and goes on, the code file left as it was and the project untouched.
        [Fact]
        public void RpxThatDoesNotLoadIsReportedAndItsCodeBehindLeftAsItWas()
        {
            var rpx = Write("Invoice.rpx", "<ActiveReportsLayout Version=\"3.2\"><Sections><Section Type=\"Detail\"");
            var code = Write("Invoice.cs", OldCodeBehind);
            var ui = new Ui { Confirm = true };
            var edits = new List<string>();
            var (converter, project) = Converter(ui, edits, CSharp, rpx, code);
            var failed = new List<string>();
            converter.OnFail += (sender, e) => failed.Add(e.ItemName);

            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (sender, e) =>
            {
                foreach (var dialog in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
                    dialog.Close();
            };
            closer.Start();
            var saved = System.ComponentModel.LicenseManager.CurrentContext;
            System.ComponentModel.LicenseManager.CurrentContext = new System.ComponentModel.Design.DesigntimeLicenseContext();
            try
            {
                converter.ConvertProjectAsync(project, null).GetAwaiter().GetResult();
            }
            finally
            {
                System.ComponentModel.LicenseManager.CurrentContext = saved;
                closer.Stop();
            }
            Assert.Equal(new[] { rpx }, failed);
            Assert.Contains(ui.Errors, message => message.StartsWith("Exception thrown while upgrading"));
            Assert.Equal(OldCodeBehind, File.ReadAllText(code));
            Assert.Equal(new[] { "CloseDocument Invoice.rpx", "CloseDocument Invoice.cs" }, edits);
        }

        // The converter's web.config item (WebConfigFile, which VsWebConfigFile makes from what the project's references
        // tell): a web application's config loses the old report handlers, settings section and product assembly
        // references and keeps the rest; where the project has no reference to the web assembly the file stays as it was.
        [Fact]
        public void WebConfigOfAWebApplicationLosesTheOldReportEntries()
        {
            const string text = "<?xml version=\"1.0\"?>\r\n<configuration>\r\n<configSections>" +
                "<section name=\"ActiveReports13\" type=\"GrapeCity.ActiveReports.Web.ActiveReportsSettingsSection\" /></configSections>\r\n" +
                "<ActiveReports13><WebService reportsFolder=\"~/\" /></ActiveReports13>\r\n<system.web>\r\n<compilation><assemblies>" +
                "<add assembly=\"GrapeCity.ActiveReports.Web.v13, Version=13.0.0.0\" /><add assembly=\"System.Data\" /></assemblies></compilation>\r\n" +
                "<httpHandlers><add verb=\"*\" path=\"*.ar13\" type=\"GrapeCity.ActiveReports.Web.Handlers.ReportBinariesStreamer\" />" +
                "<add verb=\"*\" path=\"*.aspx\" type=\"Shop.Page\" /></httpHandlers>\r\n</system.web>\r\n</configuration>\r\n";
            var config = Write("web.config", text);
            WebConfigFile Item(bool hasReferenceToWeb) =>
                new WebConfigFile(ProcessingMode.FullUpdate, config, "Shop", "Shop.csproj", Kind, false, true, hasReferenceToWeb, new UTF8Encoding(false));

            Assert.True(Item(false).Modify(Context("Shop")));
            Assert.Equal(text, File.ReadAllText(config));

            Assert.True(Item(true).Modify(Context("Shop")));
            var converted = File.ReadAllText(config);
            Assert.DoesNotContain("ActiveReports13", converted);
            Assert.DoesNotContain("GrapeCity.ActiveReports.Web.v13", converted);
            Assert.DoesNotContain("*.ar13", converted);
            Assert.Contains("<add assembly=\"System.Data\" />", converted);
            Assert.Contains("path=\"*.aspx\"", converted);
        }

        // The web viewer's designer readies the project's Global.asax (WebViewerDesigner.Initialize ->
        // GlobalAsaxEditor.AddBackendInitialization) in a project at _dir that lists no Global.asax among its items; Visual
        // Studio's automation object reports errors without UI (SuppressUI, read once an error), counted here.
        private sealed class Dte : RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
        {
            public int Errors;
            public Dte() : base(typeof(EnvDTE.DTE)) { }
            public string TypeName { get; set; }
            public bool CanCastTo(Type type, object o) => type == typeof(EnvDTE.DTE) || type == typeof(EnvDTE._DTE);
            public override IMessage Invoke(IMessage msg)
            {
                Errors++;
                return new ReturnMessage(true, null, 0, ((IMethodCallMessage)msg).LogicalCallContext, (IMethodCallMessage)msg);
            }
        }

        private int AddBackendInitialization(string language, string rootNamespace)
        {
            EnvDTE.ProjectItem Item(string path) => Vs<EnvDTE.ProjectItem>.Of(new Dictionary<string, Func<object[], object>>
                { ["FileNames"] = _ => path, ["IsOpen"] = _ => false, ["Open"] = _ => null });
            var items = Vs<EnvDTE.ProjectItems>.Of(new Dictionary<string, Func<object[], object>>
                { ["GetEnumerator"] = _ => new object[0].GetEnumerator(), ["AddFromFile"] = a => Item((string)a[0]) });
            EnvDTE.Property Property(string name, object value) => Vs<EnvDTE.Property>.Of(new Dictionary<string, Func<object[], object>>
                { ["Name"] = _ => name, ["Value"] = _ => value });
            var properties = new[] { Property("FullPath", _dir), Property("RootNamespace", rootNamespace) };
            var project = Vs<EnvDTE.Project>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["Kind"] = _ => Kind, ["Saved"] = _ => true, ["ProjectItems"] = _ => items,
                ["CodeModel"] = _ => Vs<EnvDTE.CodeModel>.Of(new Dictionary<string, Func<object[], object>> { ["Language"] = _ => language }),
                ["Properties"] = _ => Vs<EnvDTE.Properties>.Of(new Dictionary<string, Func<object[], object>>
                    { ["Item"] = a => properties.First(p => p.Name == (string)a[0]), ["GetEnumerator"] = _ => properties.GetEnumerator() }),
            });
            var dte = new Dte();
            GrapeCity.ActiveReports.Web.Design.GlobalAsaxEditor.AddBackendInitialization((EnvDTE._DTE)dte.GetTransparentProxy(), project,
                new GrapeCity.ActiveReports.Web.Design.FileSystem());
            return dte.Errors;
        }

        // A C# project with an empty root namespace: the new pair's markup inherits the code-behind's Global; a lone markup
        // file (its code inline) is left as it was, with an error; a pair on disk gets the reporting backend set up.
        [Fact]
        public void GlobalAsaxIsMadeOrEditedAndALoneMarkupFileIsKept()
        {
            const string CSharp = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
            var markup = Path.Combine(_dir, "Global.asax");
            var codeBehind = Path.Combine(_dir, "Global.asax.cs");
            Assert.Equal(0, AddBackendInitialization(CSharp, ""));
            Assert.Contains("Inherits=\"Global\"", File.ReadAllText(markup));
            Assert.Contains("public class Global : HttpApplication", File.ReadAllText(codeBehind));

            File.Delete(codeBehind);
            const string inline = "<%@ Application Language=\"C#\" %>\r\n<script runat=\"server\">void Application_Start() { }</script>\r\n";
            Write("Global.asax", inline);
            Assert.Equal(1, AddBackendInitialization(CSharp, ""));
            Assert.Equal(inline, File.ReadAllText(markup));
            Assert.False(File.Exists(codeBehind));

            Write("Global.asax.cs", "using System;\r\nusing System.Web;\r\n\r\npublic class Global : HttpApplication\r\n{\r\n" +
                "\tvoid Application_Start(object sender, EventArgs e)\r\n\t{\r\n\t}\r\n}\r\n");
            Assert.Equal(0, AddBackendInitialization(CSharp, ""));
            Assert.Contains("this.UseReporting(", File.ReadAllText(codeBehind));
        }

        // A VB code-behind without Application_Start gets one, inside its class, holding the backend set-up.
        [Fact]
        public void VbCodeBehindWithoutApplicationStartGetsTheBackendInsideItsClass()
        {
            Write("Global.asax", "<%@ Application Codebehind=\"Global.asax.vb\" Inherits=\"Shop.Global_asax\" Language=\"vb\" %>\r\n");
            var codeBehind = Write("Global.asax.vb", "Public Class Global_asax\r\n\tInherits HttpApplication\r\nEnd Class\r\n");
            Assert.Equal(0, AddBackendInitialization("{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}", "Shop"));
            var lines = File.ReadAllLines(codeBehind).Select(s => s.Trim()).ToList();
            Assert.True(lines.IndexOf("Public Class Global_asax") < lines.IndexOf("Sub Application_Start(sender As Object, e As EventArgs)"));
            Assert.True(lines.IndexOf("Sub Application_Start(sender As Object, e As EventArgs)") < lines.IndexOf("Me.UseReporting(Sub(settings)"));
            Assert.True(lines.IndexOf("End Sub)") < lines.IndexOf("End Sub"));
            Assert.Equal("End Class", lines.Last(s => s.Length > 0));
        }

        // The web packages (Packages.PackageInfo, from a .nupkg name): the assembly version written to licenses.licx has
        // four parts, whether the package version has three or four.
        [Fact]
        public void PackageAssemblyVersionHasFourParts()
        {
            Assert.Equal("18.0.1.0", new GrapeCity.ActiveReports.Web.Design.Packages.PackageInfo("SOLDENIX.ActiveReports.Web.18.0.1.nupkg").AssemblyVersion);
            Assert.Equal("18.0.1.2", new GrapeCity.ActiveReports.Web.Design.Packages.PackageInfo("SOLDENIX.ActiveReports.Web.18.0.1.2.nupkg").AssemblyVersion);
        }

        // The converter's old web service file (AsmxFile): a web.config whose report web service accessPoint ends with a
        // slash names no service file, so the project's own web service file is kept.
        [Fact]
        public void AccessPointEndingInASlashKeepsTheProjectsWebServiceFile()
        {
            Write("web.config", "<?xml version=\"1.0\"?>\r\n<configuration>\r\n<ActiveReports13><WebService accessPoint=\"Services/\" /></ActiveReports13>\r\n</configuration>\r\n");
            var asmx = Write("Orders.asmx", "<%@ WebService Language=\"C#\" Class=\"Shop.Orders\" %>\r\n");
            Assert.True(new AsmxFile(ProcessingMode.FullUpdate, asmx, "Shop", Path.Combine(_dir, "Shop.csproj"), Kind).Modify(Context("Shop")));
            Assert.True(File.Exists(asmx));
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.RoslynSerializer;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.SectionReportModel;
using Microsoft.CodeAnalysis;
using Xunit;
using CorePage = GrapeCity.ActiveReports.Core.Document.Page;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using Timer = System.Windows.Forms.Timer;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section report designer's preview, save and code reading. The designer control is
    /// built behind its licence check as the editor pane builds it (its private constructor under a design-time licence
    /// context, the licence dialog closed); the report's own check stays in force and its runs begin behind it (RunImpl).
    /// </summary>
    public class SecdesRunTests
    {
        private static SectionReport BuildReport()
        {
            var report = new SectionReport();
            var ph = report.Sections.Add(SectionType.PageHeader, "PageHeader");
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            report.Sections.Add(SectionType.PageFooter, "PageFooter");
            ph.Controls.Add(new Label { Name = "lblTitle", Text = "Sales list", Location = new PointF(0, 0), Size = new SizeF(3, 0.3f) });
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtAmount", DataField = "Amount", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            return report;
        }

        private static string Layout(SectionReport report) =>
            string.Join(";", report.Sections.Cast<Section>().Select(s => s.Name + ":" + string.Join(",", s.Controls.Cast<ARControl>()
                .Select(c => c.GetType().Name + " " + c.Name + " " + c.Location + " " + (c as TextBox)?.DataField))));

        private static List<string> Texts(GrapeCity.ActiveReports.Document.SectionDocument document) =>
            document.Pages.Cast<CorePage>().SelectMany(p => p.CanvasItems)
                .Select(i => (i as DrawText)?.Text ?? (i as TextOut)?.Text ?? (i as DrawText2)?.Text).Where(t => t != null).ToList();

        private static void OnUiThread(Action body)
        {
            Exception error = null;
            var thread = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(4)));
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>The UI thread's context the viewer posts to (Mono's serves only the process's first UI thread).</summary>
        private sealed class UiQueue : SynchronizationContext
        {
            private readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            private readonly int _thread = Thread.CurrentThread.ManagedThreadId;
            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == _thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    _queue.Add(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }
            public void RunPosted() { while (_queue.TryTake(out var work)) work(); }
        }

        /// <summary>Runs the form's messages and what was posted to the thread's UiQueue (Mono's DoEvents puts its own context in its place).</summary>
        private static void Pump(Func<bool> done)
        {
            var queue = SynchronizationContext.Current as UiQueue;
            var end = DateTime.UtcNow.AddMinutes(2);
            while (!done() && DateTime.UtcNow < end)
            {
                queue?.RunPosted();
                Application.DoEvents();
                Thread.Sleep(20);
            }
            queue?.RunPosted();
            Application.DoEvents();
            if (queue != null)
                SynchronizationContext.SetSynchronizationContext(queue);
        }

        private static IEnumerable<Control> Descendants(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>Runs body with the licence dialogs closed as they come (their texts go to seen), under a design-time context.</summary>
        private static T BehindLicenceDialog<T>(List<string> seen, Func<T> body)
        {
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
                {
                    seen.Add(dialog.Text);
                    dialog.Close();
                }
            };
            closer.Start();
            var saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new DesigntimeLicenseContext();
            try { return body(); }
            finally { LicenseManager.CurrentContext = saved; closer.Dispose(); }
        }

        /// <summary>The designer control on a shown form, made as the editor pane makes it (no package, no licence validation of its own).</summary>
        private static void WithDesigner(Action<Designer, Form> body)
        {
            OnUiThread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiQueue());
                var seen = new List<string>();
                var designer = BehindLicenceDialog(seen, () => (Designer)typeof(Designer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Single(c => c.GetParameters().Length == 3).Invoke(new object[] { null, false, null }));
                using (var form = new Form { Size = new Size(1100, 800) })
                {
                    designer.Dock = DockStyle.Fill;
                    form.Controls.Add(designer);
                    form.Show();
                    Pump(() => form.Visible);
                    body(designer, form);
                }
            });
        }

        private static string SaveRpx(SectionReport report, string name)
        {
            var path = Path.Combine(Path.GetTempPath(), "secdes-" + Guid.NewGuid().ToString("N") + "-" + name);
            report.SaveLayout(path);
            return path;
        }

        private static readonly string CarsRpx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.rpx");

        private static void RunBehindItsCheck(SectionReport report) =>
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });

        /// <summary>The viewer's own parts (its model, context, view model and ViewerApi), joined as the Viewer's constructor joins them.</summary>
        private static GrapeCity.ActiveReports.Viewer.Common.Internal.ViewerApi ViewerParts(out GrapeCity.Viewer.Common.Model.ViewerModel model)
        {
            SynchronizationContext.SetSynchronizationContext(new UiQueue());
            model = new GrapeCity.Viewer.Common.Model.ViewerModel { IsWpf = false, IsRunningInsideVisualStudio = () => false };
            var context = GrapeCity.ActiveReports.Viewer.Common.Internal.WindowsApplicationContext.CreateViewerContext(model);
            return new GrapeCity.ActiveReports.Viewer.Common.Internal.ViewerApi(model, new GrapeCity.Viewer.Common.ViewModel.ViewerViewModel(context, model), context, () => { });
        }

        /// <summary>
        /// On the designer's cars.rpx: the preview tab makes its Viewer, whose own licence check refuses it with the
        /// code's message (at run time the program ends there). What the preview runs past its viewer (LoadReportIntoViewer):
        /// a clone of the designed report, at most the designer's preview pages, here behind the report's check, shows its
        /// page with the CSV's rows in the viewer's parts. Back on the designer tab the report is kept as it was.
        /// </summary>
        [Fact]
        public void PreviewTabRunsTheLoadedReportBehindTheViewersCheckAndTheDesignerTabKeepsIt()
        {
            WithDesigner((designer, form) =>
            {
                designer.LoadReport(new FileInfo(CarsRpx));
                var report = (SectionReport)designer.Report;
                var layout = Layout(report);
                var seen = new List<string>();
                var refusal = Assert.Throws<LicenseException>(() => BehindLicenceDialog(seen, () => { designer.ExecuteAction(DesignerAction.EditPreview); return 0; }));
                Assert.Equal("There is no license detected for the Viewer component.", refusal.Message);
                Assert.True(designer.QueryActionChecked(DesignerAction.EditPreview));

                var copy = (SectionReport)((ICloneable)report).Clone();
                copy.MaxPages = (int)typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2", true)
                    .GetProperty("PreviewPages", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                RunBehindItsCheck(copy);
                var api = ViewerParts(out var model);
                api.LoadDocument(copy.Document);
                Pump(() => model.Document?.PageCount == 1);
                Assert.Equal(1, model.Document.PageCount);
                Assert.Empty(model.Errors);
                Assert.Equal(new[] { "A001", "A002", "Cars", "Page 1 of 1", "Pickup truck", "Sedan" }, Texts(api.Document).OrderBy(t => t, StringComparer.Ordinal));

                designer.ExecuteAction(DesignerAction.EditDesigner);
                Assert.True(designer.QueryActionChecked(DesignerAction.EditDesigner));
                Assert.Same(report, designer.Report);
                Assert.Equal(layout, Layout(report));
                Assert.False(designer.IsDirty);
            });
        }

        /// <summary>
        /// The preview's call with the designed report (LoadReportIntoViewer: a clone into ViewerApi.LoadDocument(report, isolated,
        /// credentials)) unlicensed: SectionReport.Run refuses and the viewer's errors hold the report's own message.
        /// </summary>
        [Fact]
        public void PreviewRunIsRefusedWithTheReportsLicenceMessage()
        {
            WithDesigner((designer, form) =>
            {
                designer.LoadReport(new FileInfo(CarsRpx));
                var api = ViewerParts(out var model);
                api.LoadDocument((SectionReport)((ICloneable)designer.Report).Clone(), false, null);
                Pump(() => model.Errors.Count > 0);
                Assert.IsType<LicenseException>(model.Errors.Single().Exception);
                Assert.Equal("There is no license detected for the SectionReport component.", model.Errors.Single().Exception.Message);
            });
        }

        /// <summary>
        /// The code loader asks the designer's type service for a control type by its full name, throwing on a miss: a type of
        /// a library the report library references (WinForms here) is found there, not refused by the first lookup.
        /// </summary>
        [Fact]
        public void TypeServiceFindsATypeOfAReferencedLibraryWhenAskedToThrowOnAMiss()
        {
            Assert.Equal(typeof(System.Windows.Forms.Form), ((ITypeResolutionService)new TypeResolutionService()).GetType("System.Windows.Forms.Form", true));
        }

        [Fact]
        public void SaveWritesTheRpxAndLoadingItAgainGivesTheSameSectionsAndControls()
        {
            var original = BuildReport();
            WithDesigner((designer, form) =>
            {
                designer.LoadReport(new FileInfo(SaveRpx(original, "open.rpx")));
                var report = (SectionReport)designer.Report;
                Assert.Equal(Layout(original), Layout(report));
                // A move made in the designer (through the property, as the property grid sets it) goes into the file.
                var amount = report.Sections["Detail"].Controls["txtAmount"];
                TypeDescriptor.GetProperties(amount)["Location"].SetValue(amount, new PointF(2.5f, 0.05f));
                Assert.True(designer.IsDirty);
                var edited = Layout(report);
                var saved = new FileInfo(Path.Combine(Path.GetTempPath(), "secdes-" + Guid.NewGuid().ToString("N") + ".rpx"));
                designer.SaveReport(saved);
                Assert.True(saved.Exists && saved.Length > 0);

                designer.LoadReport(saved);
                var again = (SectionReport)designer.Report;
                Assert.NotSame(report, again);
                Assert.Equal(edited, Layout(again));
                Assert.Equal(new PointF(2.5f, 0.05f), again.Sections["Detail"].Controls["txtAmount"].Location);
                Assert.False(designer.IsDirty);
            });
        }

        /// <summary>The report's code documents as the code editor holds them (the host hands them in).</summary>
        private sealed class CodeDocuments : IElneRelCode
        {
            public string Main, DesignerCode, Resx;
            public CodeLanguage CodeLanguage { get; set; }
            public event Action OnSourceCodeChanged { add { } remove { } }
            public event Action OnMainSaved { add { } remove { } }
            public bool ShowEventHandlerInTheCode(int rowNumber, int columnNumber) => false;
            public string GetContent(CodeType type, string locale = null) =>
                locale != null ? null : type == CodeType.Main ? Main : type == CodeType.Designer ? DesignerCode : type == CodeType.Resx ? Resx : null;
            public void SetContent(CodeType type, string content, string locale = null)
            {
                if (type == CodeType.Designer) DesignerCode = content;
                else if (type == CodeType.Main) Main = content;
                else if (type == CodeType.Resx && locale == null) Resx = content;
            }
            public Task WaitDataAsync(IServiceProvider serviceProvider) => Task.FromResult(0);
            public IntPtr GetDocData() => IntPtr.Zero;
            public void Flush(string language) { }
            public void RenameClass(string oldClassName, string newClassName) { }
            public bool CanRenameClass(string newClassName) => true;
            public void OnRenameBlocked(string newClassName) { }
            public ExternalBaseClassInfo GetExternalBaseClassInfo() => ExternalBaseClassInfo.None;
        }

        /// <summary>The host's task scheduling: the load starts on the UI thread and its continuations come back to it.</summary>
        private sealed class UiTasks : ITaskFactory, IComponentProviderFactory
        {
            public IComponentProvider Provider;
            public void RunAsync(Func<Task> action) => action();
            public Task SwitchToMainThreadAsync(CancellationToken cancellationToken) => Task.FromResult(0);
            public Task<IComponentProvider> GetProvider(CancellationToken cancellationToken) => Task.FromResult(Provider);
        }

        private const string MainPart = "namespace ARTemp { public partial class SalesList : GrapeCity.ActiveReports.SectionReport { public SalesList() { InitializeComponent(); } } }";

        private static System.ComponentModel.Design.Serialization.DesignerLoader CodeLoader(string designerCode, string resx) =>
            new CodeDomDesignerLoader(new UiTasks
            {
                Provider = CodeComponentProvider.CSharp(typeof(SectionReportSerializationManager),
                    new CodeDocuments { Main = MainPart, DesignerCode = designerCode, Resx = resx, CodeLanguage = CodeLanguage.CSharp })
            }, typeof(SectionReport), new UiTasks(), new TypeResolutionService());

        [Fact]
        public void CodeReadBackIntoTheDesignerGivesTheSameReportAndVisualStudiosSurfaceAsksForTheLicence()
        {
            var original = BuildReport();
            RoslynRpxConverter.SerializeToCSharp(original, "SalesList", out var designerCode, out var resx);
            WithDesigner((designer, form) =>
            {
                // The code-based loader reads the C# designer code into the section designer's host (the designer starts
                // on a page report: a new section report first, as opening a section report switches to its engine).
                designer.NewReport(DesignerReportType.Section);
                typeof(Designer).GetMethod("CreateDesignerHost", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(designer, new object[] { CodeLoader(designerCode, resx) });
                var host = (IDesignerHost)typeof(Designer).GetProperty("DesignerHost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(designer);
                Pump(() => host.RootComponent is SectionReport r && r.Sections.Count == 3);
                Assert.Equal(Layout(original), Layout((SectionReport)host.RootComponent));

                // On Visual Studio's design surface the section designer checks its own licence: unlicensed, the load is refused.
                var seen = new List<string>();
                var surface = new DesignSurface();
                BehindLicenceDialog(seen, () => { surface.BeginLoad(CodeLoader(designerCode, resx)); return 0; });
                Pump(() => surface.LoadErrors.Count > 0);
                Assert.False(surface.IsLoaded);
                Assert.IsType<LicenseException>(surface.LoadErrors.Cast<object>().Single());
            });
        }

        [Fact]
        public void VisualBasicCodeCompilesAndRunsToTheSameReportAsTheCSharpCode()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add("Apples", 1234.5m);
            table.Rows.Add("Pears", 7m);
            List<string> Run(SectionReport report)
            {
                report.DataSource = table;
                Assert.Throws<LicenseException>(() => report.Run(false));
                RunBehindItsCheck(report);
                return Texts(report.Document).OrderBy(t => t, StringComparer.Ordinal).ToList();
            }
            var references = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name).Select(g => (MetadataReference)MetadataReference.CreateFromFile(g.First().Location))
                .Append(MetadataReference.CreateFromFile(Assembly.Load("Microsoft.VisualBasic, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").Location)).ToArray();

            RoslynRpxConverter.SerializeToVB(BuildReport(), "SalesList", out var vb, out _);
            const string main = "Namespace ARTemp\nPartial Public Class SalesList\nInherits GrapeCity.ActiveReports.SectionReport\nPublic Sub New()\nInitializeComponent()\nEnd Sub\nEnd Class\nEnd Namespace\n";
            var compilation = Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilation.Create("SalesListVbRun", new[] { vb, main }.Select(t => Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(t)), references,
                new Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using (var ms = new MemoryStream())
            {
                var result = compilation.Emit(ms);
                Assert.True(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
                var fromVb = (SectionReport)Activator.CreateInstance(Assembly.Load(ms.ToArray()).GetType("ARTemp.SalesList"));
                Assert.Equal(Layout(BuildReport()), Layout(fromVb));
                Assert.Equal(new[] { "1234.5", "7", "Apples", "Pears", "Sales list" }, Run(fromVb));
                Assert.Equal(Run(BuildReport()), Run(fromVb));
            }
        }
    }
}

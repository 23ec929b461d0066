using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace GrapeCity.Tests
{
    using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;

    /// <summary>
    /// The WPF parts where they run without WPF. The WPF viewer control builds its model chain as the WinForms
    /// one does, on its own application context (ViewerApplicationContext: the WPF copy, search and print services,
    /// the report model for each document format); that chain is run here without the control. The setup wizard (017) is a Burn bootstrapper application:
    /// Burn creates ArBootstrapperApplication, hands it its engine and calls it back through IBootstrapperApplication;
    /// the wizard's InstallationModel turns those callbacks into its states. Burn (a host program) is not here: the
    /// test's engine keeps the variables and records what the wizard asks of it, and the test calls back as Burn does.
    /// </summary>
    public class WpfViewerTests
    {
        /// <summary>The UI thread of a viewer (as ViewerTests'): posted callbacks queue here and the test thread runs them.</summary>
        private sealed class UiContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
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

            public void RunUntil(Func<bool> finished)
            {
                var end = DateTime.UtcNow.AddMinutes(2);
                while (!finished() && DateTime.UtcNow < end)
                    if (_queue.TryTake(out var work, 100))
                        work();
                while (_queue.TryTake(out var rest))
                    rest();
            }
        }

        [Fact]
        public void WpfViewerOpensASectionDocumentAndPagesThroughIt()
        {
            var library = typeof(PageReport).Assembly;
            var wpfContext = library.GetType("GrapeCity.ActiveReports.Viewer.Wpf.Internal.ViewerApplicationContext");
            Assert.True(wpfContext != null, "The WPF viewer's ViewerApplicationContext is not built: it stands on the viewer model layer (ViewerViewModel, ViewerApi, PrintService); with that layer in, 040's view files leave Excluded.props.");

            var cars = new DataTable();
            cars.Columns.Add("Make");
            for (int i = 1; i <= 120; i++)
                cars.Rows.Add("Car" + i);
            var section = new SectionReport();
            var detail = (Detail)section.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtMake", DataField = "Make", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            section.DataSource = cars;
            // The licence check stays in force: the run begins behind it, as ViewerTests does.
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { false });

            var ui = new UiContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                // As the WPF Viewer's constructor: the model, the WPF context, the view model and the viewer API.
                var model = new ViewerModel { IsWpf = true };
                var context = (IApplicationContext)wpfContext.GetMethod("CreateViewerContext").Invoke(null, new object[] { model });
                Assert.IsType<RpxReport>(context.CreateReport(DocumentFormat.Rpx));
                Assert.IsType<RdlReport>(context.CreateReport(DocumentFormat.Rdlx));
                Assert.IsType<RdlReport>(context.CreateReport(DocumentFormat.RdlxSnapshot));
                dynamic viewModel = Activator.CreateInstance(library.GetType("GrapeCity.Viewer.Common.ViewModel.ViewerViewModel", true), context, model);
                dynamic api = Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.ViewerApi", true), model, viewModel, context, (Action)(() => { }));

                // Viewer.LoadDocument(SectionDocument): the context's RDF report over the document.
                api.LoadDocument(section.Document);
                ui.RunUntil(() => model.Report?.LoadState == LoadState.Completed || model.Report?.LoadState == LoadState.Error);
                Assert.IsType<RdfDocumentReport>(model.Report);
                Assert.Equal(LoadState.Completed, model.Report.LoadState);
                var pages = model.Document.PageCount.GetValueOrDefault();
                Assert.True(pages > 1);

                // The toolbar pages through it as the WPF toolbar's buttons and the mouse wheel do.
                IDelegateCommand next = viewModel.Toolbar.GoNextPage, last = viewModel.Toolbar.GoLastPage, first = viewModel.Toolbar.GoFirstPage;
                Assert.Equal(0, model.CurrentPane.CurrentPageIndex);
                Assert.False(first.CanExecute(null));
                next.Execute(null);
                Assert.Equal(1, model.CurrentPane.CurrentPageIndex);
                last.Execute(null);
                Assert.Equal(pages - 1, model.CurrentPane.CurrentPageIndex);
                Assert.False(next.CanExecute(null));
                first.Execute(null);
                Assert.Equal(0, model.CurrentPane.CurrentPageIndex);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private const int ENotFound = unchecked((int)0x80070490);
        private const int EMoreData = unchecked((int)0x800700EA);

        private sealed class BurnEngine : IBootstrapperEngine
        {
            public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
            public readonly Dictionary<string, long> Versions = new Dictionary<string, long>();
            public readonly List<LaunchAction> Planned = new List<LaunchAction>();
            public int Applied;

            public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
            {
                if (!Strings.TryGetValue(wzVariable, out var value)) return ENotFound;
                if (wzValue == IntPtr.Zero || pcchValue <= value.Length)
                {
                    pcchValue = value.Length + 1;
                    return EMoreData;
                }
                var chars = (value + "\0").ToCharArray();
                Marshal.Copy(chars, 0, wzValue, chars.Length);
                pcchValue = value.Length;
                return 0;
            }

            public void SetVariableString(string wzVariable, IntPtr wzValue) => Strings[wzVariable] = Marshal.PtrToStringUni(wzValue);

            public int GetVariableVersion(string wzVariable, out long pqwValue)
            {
                var found = Versions.TryGetValue(wzVariable, out pqwValue);
                return found ? 0 : ENotFound;
            }

            public void Plan(LaunchAction action) => Planned.Add(action);
            public void Apply(IntPtr hwndParent) => Applied++;

            public void GetPackageCount(out int pcPackages) => pcPackages = 4;
            public int GetVariableNumeric(string wzVariable, out long pllValue) { pllValue = 0; return ENotFound; }
            public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();
            public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();
            public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotSupportedException();
            public void Log(LogLevel level, string wzMessage) { }
            public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotSupportedException();
            public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotSupportedException();
            public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotSupportedException();
            public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) => throw new NotSupportedException();
            public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotSupportedException();
            public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotSupportedException();
            public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotSupportedException();
            public void CloseSplashScreen() { }
            public void Detect(IntPtr hwndParent) { }
            public int Elevate(IntPtr hwndParent) => 0;
            public void Quit(int dwExitCode) { }
            public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotSupportedException();
        }

        /// <summary>The wizard's model over a bundle of version 20.1.0.5, as Burn starts it.</summary>
        private sealed class Wizard
        {
            public readonly BurnEngine Engine = new BurnEngine();
            public readonly IBootstrapperApplication Burn;
            public readonly object Model;

            public Wizard()
            {
                Engine.Versions["WixBundleVersion"] = (20L << 48) | (1L << 32) | 5;
                var ba = new GrapeCity.ActiveReports.SetupWizard.ArBootstrapperApplication();
                var wizard = ba.GetType().Assembly;
                var engine = typeof(Engine).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IBootstrapperEngine) }, null).Invoke(new object[] { Engine });
                typeof(BootstrapperApplication).GetProperty("Engine").GetSetMethod(true).Invoke(ba, new[] { engine });
                Burn = ba;
                Model = Activator.CreateInstance(wizard.GetType("GrapeCity.ActiveReports.SetupWizard.Models.InstallationModel", true),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { ba }, null);
            }

            public object this[string property] => Model.GetType().GetProperty(property).GetValue(Model);

            public void Do(string method) => Model.GetType().GetMethod(method).Invoke(Model, null);

            /// <summary>Whether the run stands in the named state.</summary>
            public bool In(string state) => Equals(Enum.Parse(this["InstallationState"].GetType(), state), this["InstallationState"]);
        }

        [Fact]
        public void SetupWizardUninstallsThroughBurn()
        {
            var wizard = new Wizard();
            Assert.Equal(new Version(20, 1, 0), wizard["Version"]);
            Assert.EndsWith("ActiveReports 20", wizard.Engine.Strings["APPLICATIONFOLDER"]);

            wizard.Burn.OnDetectPackageComplete("ActiveReportsPackageId", 0, PackageState.Present);
            Assert.Equal("Present", wizard["DetectionState"].ToString());
            Assert.True((bool)wizard["UninstallEnabled"]);
            Assert.False((bool)wizard["InstallEnabled"]);

            wizard.Do("UninstallExecute");
            Assert.Equal(LaunchAction.Uninstall, Assert.Single(wizard.Engine.Planned));
            Assert.True(wizard.In("InProgress"));
            var state = RequestState.None;
            wizard.Burn.OnPlanPackageBegin("synenor", ref state);
            Assert.Equal(RequestState.Present, state);
            state = RequestState.Absent;
            wizard.Burn.OnPlanPackageBegin("VS2022Loader", ref state);
            Assert.Equal(RequestState.None, state);

            // The plan done, the wizard has Burn apply it. (The begin and end of a plan or apply build the wizard's
            // messages from its WPF string dictionary, which Mono cannot load: they are followed through the code.)
            wizard.Burn.OnPlanComplete(0);
            Assert.Equal(1, wizard.Engine.Applied);
        }

        [Fact]
        public void SetupWizardInstallLeavesOutExtensionsOfAnAbsentVisualStudio()
        {
            var wizard = new Wizard();
            wizard.Burn.OnDetectPackageComplete("ActiveReportsPackageId", 0, PackageState.Absent);
            Assert.Equal("Absent", wizard["DetectionState"].ToString());
            Assert.True((bool)wizard["InstallEnabled"]);
            Assert.False((bool)wizard["UninstallEnabled"]);

            wizard.Do("InstallExecute");
            Assert.Equal(LaunchAction.Install, Assert.Single(wizard.Engine.Planned));
            var state = RequestState.Present;
            wizard.Burn.OnPlanPackageBegin("VS2019", ref state);
            Assert.Equal(RequestState.Absent, state);
            state = RequestState.Present;
            wizard.Burn.OnPlanPackageBegin("VS2022Loader", ref state);
            Assert.Equal(RequestState.None, state);
            state = RequestState.None;
            wizard.Burn.OnPlanPackageBegin("synenor", ref state);
            Assert.Equal(RequestState.Present, state);

            // A plan that failed is not applied.
            wizard.Burn.OnPlanComplete(unchecked((int)0x80004005));
            Assert.Equal(0, wizard.Engine.Applied);
        }

        /// <summary>
        /// The WPF viewer's default styles are compiled into the library (themes/generic.baml in GrapeCity.g.resources),
        /// and their templates name every part that the controls' OnApplyTemplate looks up (BAML holds each name as a
        /// length-prefixed UTF-8 string) and bind what the controls set themselves both ways.
        /// </summary>
        [Fact]
        public void WpfViewerStylesAreCompiledWithTheTemplatePartsTheControlsLookUp()
        {
            byte[] baml;
            using (var reader = new System.Resources.ResourceReader(typeof(SectionReport).Assembly.GetManifestResourceStream("GrapeCity.g.resources")))
            {
                reader.GetResourceData("themes/generic.baml", out _, out var data);
                baml = new byte[BitConverter.ToInt32(data, 0)];
                Array.Copy(data, 4, baml, 0, baml.Length);
            }
            var parts = new[]
            {
                "ViewerBorder", "Toolbar", "Sidebar", "TocPanel", "ThumbnailPanel", "ReportGrid", "PrimaryView", "ViewSplitter", "SecondaryViewRow", "SecondaryView", // Viewer
                "CurPageTextArea", "ZoomComboBox", "ZoomBox", "SinglePageViewer", // MainToolbar, ZoomComboBox, ReportViewer
                "ZoomView", "PageBorder", "HighlightPage", "Content", "ScrollView", "Grid", "Presenter", "TreeView", "Views", // SinglePageViewer, ZoomView, TocPanel, ThumbnailPanel
            };
            foreach (var part in parts)
            {
                var name = new[] { (byte)part.Length }.Concat(Encoding.UTF8.GetBytes(part)).ToArray();
                Assert.True(Enumerable.Range(0, baml.Length - name.Length).Any(i => Enumerable.Range(0, name.Length).All(j => baml[i + j] == name[j])), part);
            }

            // The toolbar's ZoomComboBox sets its Value and ZoomMode itself, so they are bound both ways to the view
            // model's: a property element (0x07, attribute id) holding a Binding (0x03, known type -20) on the path, then
            // Mode TwoWay (0x24); the attribute id's name is in its AttributeInfo record (0x1F).
            var text = Encoding.GetEncoding(28591).GetString(baml);
            foreach (var (property, path) in new[] { ("Value", "ZoomDoubleValue"), ("ZoomMode", "ZoomMode") })
            {
                var binding = Regex.Match(text, @"\x07(..)(?:\x35.{8}|\x36.{4})?\x03\xEC\xFF\x00\x2A\x10." + (char)path.Length + path + @"\x2B\x24...\x06TwoWay", RegexOptions.Singleline);
                Assert.True(binding.Success, path);
                Assert.Matches(new Regex(@"\x1F." + Regex.Escape(binding.Groups[1].Value) + @"..\x00" + (char)property.Length + property, RegexOptions.Singleline), text);
            }
        }

        [Fact]
        public void SetupWizardSendsOlderAndNewerBundlesToRemoval()
        {
            // A 20.0 bundle found beside this one cannot be upgraded: the absent product is not offered for install.
            var wizard = new Wizard();
            wizard.Burn.OnDetectRelatedBundle("{old}", RelationType.Upgrade, "", true, 20L << 48, RelatedOperation.MajorUpgrade);
            wizard.Burn.OnDetectPackageComplete("ActiveReportsPackageId", 0, PackageState.Absent);
            Assert.Equal("Never", wizard["DetectionState"].ToString());
            Assert.False((bool)wizard["InstallEnabled"]);
            Assert.False((bool)wizard["UninstallEnabled"]);

            // A later bundle is installed (this run is a downgrade): the product is obsolete and can only be removed.
            wizard = new Wizard();
            wizard.Burn.OnDetectRelatedBundle("{new}", RelationType.Upgrade, "", true, (21L << 48) | (1L << 32), RelatedOperation.Downgrade);
            wizard.Burn.OnDetectPackageComplete("ActiveReportsPackageId", 0, PackageState.Obsolete);
            Assert.Equal("Never", wizard["DetectionState"].ToString());
            Assert.True((bool)wizard["UninstallEnabled"]);
            Assert.False((bool)wizard["InstallEnabled"]);
        }
    }
}

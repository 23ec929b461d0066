using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using Xunit;
using Action = System.Action;
using DvChart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report designer's chart (issue 17 job 6), on a shown form under Xvfb: the designer made behind its
    /// licence check as the editor pane makes it, cars.rdlx opened, the page toolbox's Chart item dropped on the body (the
    /// body designer's Add with the item's type, as the drop behaviour calls it), the chart wizard the new chart opens driven page by page as a
    /// user does (its buttons; the field editors take typed text as their edit controls hand it on), then the designed
    /// report run as the designer's preview loads it (its RDLX into a PageDocument), behind the viewer's and the
    /// report's licence checks, drawn into a recording canvas.
    /// </summary>
    public class PagedesChartTests
    {
        private static readonly Assembly Library = typeof(PageReport).Assembly;
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private static void OnUiThread(Action body)
        {
            Exception error = null;
            var thread = new System.Threading.Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)));
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static void Pump(int ms = 300)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static object Get(object target, string member)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(member, Any | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property.GetValue(target);
                var field = type.GetField(member, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        private static IEnumerable<Control> All(Control control) => new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(All));

        /// <summary>Text typed into a wizard field editor, handed on as its edit control does; true when it was refused.</summary>
        private static bool Type(object editor, string text)
        {
            var presenter = editor.GetType().GetInterfaces().Single(i => i.Name == "IPresenter");
            var args = new object[] { Get(editor, "EditControl"), text, null };
            presenter.GetMethod("SetValueFromUI").Invoke(editor, args);
            return (bool)args[2];
        }

        /// <summary>
        /// The designer opened on a copy of cars.rdlx; the chart dropped on the body below the table while the timer
        /// plays the wizard's pages, one step a tick (the licence dialog of the designer's check is closed first).
        /// </summary>
        private static DvChart DropChart(Form form, string folder, params Action<Form, Control>[] steps)
        {
            var step = 0;
            Exception failed = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (var open in Application.OpenForms.Cast<Form>().ToList())
                    if (open.GetType().Name == "LicenseDialog")
                        open.Close();
                    else if (open.GetType().Name == "ChartWizard" && open.Visible && step < steps.Length)
                    {
                        var page = (Control)Get(Get(Get(Get(open, "_smartPanelControl"), "WizardGroup"), "CurrentStep"), "Page");
                        try { steps[step++](open, page); }
                        catch (Exception x) { failed = x; step = steps.Length; open.Close(); }
                    }
            };
            timer.Start();
            try
            {
                var saved = LicenseManager.CurrentContext;
                LicenseManager.CurrentContext = new DesigntimeLicenseContext();
                Designer designer;
                try
                {
                    designer = (Designer)typeof(Designer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Single(c => c.GetParameters().Length == 3).Invoke(new object[] { null, false, null });
                }
                finally { LicenseManager.CurrentContext = saved; }
                var toolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox { Dock = DockStyle.Left, Width = 180 };
                designer.Dock = DockStyle.Fill;
                form.Controls.Add(designer);
                form.Controls.Add(toolbox);
                designer.Toolbox = toolbox;
                form.Show();
                Pump();
                designer.LoadReport(new FileInfo(Path.Combine(folder, "cars.rdlx")));
                Pump();
                var host = (IDesignerHost)Get(designer, "DesignerHost");
                var body = ((PageReport)designer.Report).Report.ReportSections[0].Body;
                var drop = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner", true)
                    .GetMethods().Single(m => m.Name == "Add" && m.GetParameters().Length == 3);
                // The page toolbox's Chart item, dropped with its type.
                var item = ((System.Drawing.Design.IToolboxService)toolbox).GetToolboxItems().Cast<System.Drawing.Design.ToolboxItem>().Single(i => i.DisplayName == "Chart");
                var chart = (DvChart)drop.Invoke(host.GetDesigner(body), new object[] { Library.GetType(item.TypeName, true), new DesignPoint(Length.Zero, new Length("1.75in")), new DesignSize() });
                Pump();
                if (failed != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failed).Throw();
                Assert.Equal(steps.Length, step);
                Assert.Same(chart, body.ReportItems.OfType<DvChart>().Single());
                designer.SaveReport(new FileInfo(Path.Combine(folder, "designed.rdlx")));
                return chart;
            }
            finally { timer.Stop(); }
        }

        private static string CopyData()
        {
            var folder = Path.Combine(Path.GetTempPath(), "PagedesChartTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(DataFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        private static void Click(Form wizard, string button) => ((Button)Get(wizard, button)).PerformClick();

        private static Control Editor(Control page, string type) => All(page).Single(c => c.GetType().Name == type);

        private sealed class Recorder : MetaCanvas
        {
            public readonly List<CanvasItem> Items;
            private Recorder(List<CanvasItem> items) : base(new ListWriter(items), null, null) { Items = items; }
            public Recorder() : this(new List<CanvasItem>()) { }
            private sealed class ListWriter : IMetaCanvasItemWriter
            {
                private readonly List<CanvasItem> _items;
                public ListWriter(List<CanvasItem> items) { _items = items; }
                public void WriteItem(CanvasItem item) => _items.Add(item);
            }
        }

        private sealed class Generator : IGenerator
        {
            public readonly List<Recorder> Pages = new List<Recorder>();
            public ITextMetricsProvider MetricsProvider => TextMetricsProvider.Default;
            public IRenderersFactory RenderersFactory => GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
            public IInteractivityRenderer InteractivityRenderer => null;
            public void Init(IReport report) { }
            public IDrawingCanvas NewPage(int pageNumber, SizeF pageSize)
            {
                Pages.Add(new Recorder());
                return Pages.Last();
            }
        }

        [Fact]
        public void ChartFromTheWizardIsBoundToCarListAndDrawsInThePreview() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var folder = CopyData();
                string dataSetShown = null;
                var previewColumns = 0;
                var chart = DropChart(form, folder,
                    (wizard, page) =>
                    {
                        // Chart type and data set: the report's first data set is chosen, the type stays Column.
                        dataSetShown = All(page).Single(c => c.GetType().Name == "ComboBoxControl").Text;
                        Click(wizard, "_nextButton");
                    },
                    (wizard, page) =>
                    {
                        // Data values and categories: a value added on the toolbar, its field and aggregate typed, the category field typed.
                        var values = Editor(page, "ChartWizardDataFieldGeneralEditor");
                        values.GetType().GetMethod("AddItem").Invoke(values, null);
                        Assert.False(Type(Get(values, "_fieldName"), "=Fields!Price.Value"));
                        Assert.False(Type(Get(values, "_fieldAggregate"), "Sum"));
                        Assert.False(Type(Get(Editor(page, "ChartWizardCategoryEditor"), "_fieldValue"), "=Fields!Make.Value"));
                        Click(wizard, "_nextButton");
                    },
                    (wizard, page) =>
                    {
                        // The wizard's preview page draws the chart (on the designer's sample data): its blue columns.
                        var preview = (Bitmap)((PictureBox)Get(page, "_previewBox")).Image;
                        var blue = Enumerable.Range(0, preview.Width).Select(x => Enumerable.Range(0, preview.Height).Any(y => { var c = preview.GetPixel(x, y); return c.B > 150 && c.B - c.R > 60; })).ToList();
                        previewColumns = blue.Where((b, x) => b && (x == 0 || !blue[x - 1])).Count();
                        Click(wizard, "_finishButton");
                    });

                Assert.Equal("CarList", dataSetShown);
                Assert.True(previewColumns > 1);
                Assert.Equal("CarList", chart.DataSetName);
                Assert.False(chart.DisplayTypeSelector);
                var plot = chart.Plots.Single();
                Assert.Equal(GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Column, plot.PlotChartType);
                var value = plot.Encodings.Values.Single();
                Assert.Equal("=Fields!Price.Value", value.GetFieldItems().Single().Value.ToString());
                Assert.Equal("Sum", value.Aggregate.ToString());
                Assert.Equal("=Fields!Make.Value", plot.Encodings.Category.GetFieldItems().Single().Value.ToString());
                // Finish names the axes after the fields.
                Assert.Equal(new[] { "Make", "Price" }, chart.PlotArea.Axes.Select(a => a.Title.ToString()));

                // The preview's run: the designer's RDLX into a PageDocument, its renderable report drawn page by page.
                var document = new PageDocument(new PageReport(new FileInfo(Path.Combine(folder, "designed.rdlx"))));
                var processed = (IReport)typeof(PageDocument).GetMethod("GetRenderableReport", Any, null, new[] { typeof(bool), typeof(bool) }, null).Invoke(document, new object[] { false, false });
                var generator = new Generator();
                new DocumentRenderer(processed, generator).Render(new PageGeneratorSettings());
                var texts = Assert.Single(generator.Pages).Items.OfType<MetaCanvas.DrawStringCanvasItem>().Select(i => i.Value).ToList();
                var title = texts.IndexOf("Chart title");
                Assert.True(title >= 0);
                Assert.Equal(new[] { "Make", "Price" }, texts.Skip(title + 1).Take(2).OrderBy(t => t));
            }
        });

        [Fact]
        public void WizardRefusesAValueWithASyntaxErrorAndCancelLeavesTheTypeSelector() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var chart = DropChart(form, CopyData(),
                    (wizard, page) => Click(wizard, "_nextButton"),
                    (wizard, page) =>
                    {
                        var values = Editor(page, "ChartWizardDataFieldGeneralEditor");
                        values.GetType().GetMethod("AddItem").Invoke(values, null);
                        var before = NewValue(values).GetFieldItems().Single().Value.ToString();
                        Assert.True(Type(Get(values, "_fieldName"), "=Fields!Price.Value +"));
                        Assert.Equal(before, NewValue(values).GetFieldItems().Single().Value.ToString());
                        Click(wizard, "_cancelButton");
                    });
                Assert.Empty(chart.Plots);
                Assert.True(chart.DisplayTypeSelector);
            }
        });

        private static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding NewValue(Control values) =>
            ((DvChart)Get(values, "Chart")).Plots.Single().Encodings.Values.Single();
    }
}

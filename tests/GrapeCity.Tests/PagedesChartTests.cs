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
using GrapeCity.Documents.Imaging;
using Xunit;
using Action = System.Action;
using DvChart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report designer's chart, on a shown form under Xvfb: the designer made behind its
    /// licence check as the editor pane makes it, a report of tests/Data opened, the page toolbox's Chart item dropped on the body (the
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
        /// The designer opened on a copy of the report; the chart dropped on the body at 1.75in (below cars.rdlx's table) while the timer
        /// plays the wizard's pages, one step a tick (the licence dialog of the designer's check is closed first).
        /// </summary>
        private static DvChart DropChart(Form form, string folder, string report, params Action<Form, Control>[] steps)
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
                designer.LoadReport(new FileInfo(Path.Combine(folder, report)));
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

        /// <summary>The chart type picked on the wizard's first page, as its type buttons set it.</summary>
        private static void PickType(Control page, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartTemplateType type)
        {
            var selector = Get(page, "_templateTypes");
            selector.GetType().GetProperty("PlotTemplate").SetValue(selector, type);
        }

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
            public SizeF PageSize;
            public ITextMetricsProvider MetricsProvider => TextMetricsProvider.Default;
            public IRenderersFactory RenderersFactory => GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
            public IInteractivityRenderer InteractivityRenderer => null;
            public void Init(IReport report) { }
            public IDrawingCanvas NewPage(int pageNumber, SizeF pageSize)
            {
                PageSize = pageSize;
                Pages.Add(new Recorder());
                return Pages.Last();
            }
        }

        [Fact]
        public void ChartFromTheWizardIsBoundToCarsAndDrawsItsColumnsInThePreview() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var folder = CopyData();
                string dataSetShown = null;
                var previewColumns = 0;
                var chart = DropChart(form, folder, "seats.rdlx",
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
                        Assert.False(Type(Get(values, "_fieldName"), "=Fields!Seats.Value"));
                        Assert.False(Type(Get(values, "_fieldAggregate"), "Sum"));
                        Assert.False(Type(Get(Editor(page, "ChartWizardCategoryEditor"), "_fieldValue"), "=Fields!Model.Value"));
                        Click(wizard, "_nextButton");
                    },
                    (wizard, page) =>
                    {
                        // The wizard's preview page draws the chart (on the designer's sample data): its blue columns.
                        var preview = (Bitmap)((PictureBox)Get(page, "_previewBox")).Image;
                        previewColumns = BlueColumns(preview.Width, preview.Height, preview.GetPixel).Count;
                        Click(wizard, "_finishButton");
                    });

                Assert.Equal("Cars", dataSetShown);
                Assert.True(previewColumns > 1);
                Assert.Equal("Cars", chart.DataSetName);
                Assert.False(chart.DisplayTypeSelector);
                var plot = chart.Plots.Single();
                Assert.Equal(GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Column, plot.PlotChartType);
                var value = plot.Encodings.Values.Single();
                Assert.Equal("=Fields!Seats.Value", value.GetFieldItems().Single().Value.ToString());
                Assert.Equal("Sum", value.Aggregate.ToString());
                Assert.Equal("=Fields!Model.Value", plot.Encodings.Category.GetFieldItems().Single().Value.ToString());
                // Finish names the axes after the fields.
                Assert.Equal(new[] { "Model", "Seats" }, chart.PlotArea.Axes.Select(a => a.Title.ToString()));

                // The preview's run: the designer's RDLX into a PageDocument, its renderable report drawn page by page.
                var document = new PageDocument(new PageReport(new FileInfo(Path.Combine(folder, "designed.rdlx"))));
                var processed = (IReport)typeof(PageDocument).GetMethod("GetRenderableReport", Any, null, new[] { typeof(bool), typeof(bool) }, null).Invoke(document, new object[] { false, false });
                var generator = new Generator();
                new DocumentRenderer(processed, generator).Render(new PageGeneratorSettings());
                var page = Assert.Single(generator.Pages);
                var texts = page.Items.OfType<MetaCanvas.DrawStringCanvasItem>().Select(i => i.Value).ToList();
                foreach (var text in new[] { "Chart title", "A001", "A002", "Model", "Seats", "5" })
                    Assert.Contains(text, texts);
                // Twips to pixels at 96 dpi: 15 to a pixel.
                using (var bitmap = new GcBitmap((int)(generator.PageSize.Width / 15), (int)(generator.PageSize.Height / 15), true, 96, 96))
                {
                    using (var graphics = bitmap.CreateGraphics(Color.White))
                        MetaCanvas.Draw(new GraphicsCanvas(graphics, FontsFactory.Instance), page.Items, null);
                    // cars.csv: A001 has 5 seats, A002 has 2; the plot's columns take the palette's first colour, a blue.
                    var columns = BlueColumns(bitmap.PixelWidth, bitmap.PixelHeight, bitmap.GetPixel);
                    Assert.Equal(2, columns.Count);
                    Assert.InRange(columns[0] / (double)columns[1], 2.3, 2.7);
                }
            }
        });

        /// <summary>The blue columns of a drawn chart, left to right: their heights in pixels.</summary>
        private static List<int> BlueColumns(int width, int height, Func<int, int, Color> pixel)
        {
            var heights = Enumerable.Range(0, width).Select(x => Enumerable.Range(0, height).Count(y => { var c = pixel(x, y); return c.B > 150 && c.B - c.R > 60; })).ToList();
            return heights.Select((h, x) => h > 0 && (x == 0 || heights[x - 1] == 0) ? heights.Skip(x).TakeWhile(n => n > 0).Max() : 0).Where(h => h > 0).ToList();
        }

        [Fact]
        public void WizardRefusesAValueWithASyntaxErrorAndCancelLeavesTheTypeSelector() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                string[] captions = null;
                var chart = DropChart(form, CopyData(), "cars.rdlx",
                    (wizard, page) =>
                    {
                        captions = new[] { "_backButton", "_nextButton", "_finishButton", "_cancelButton" }.Select(b => ((Control)Get(wizard, b)).Text).ToArray();
                        Click(wizard, "_nextButton");
                    },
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
                // The wizard's buttons read their captions.
                Assert.Equal(new[] { "Back", "Next", "Finish", "Cancel" }, captions);
            }
        });

        [Fact]
        public void AxisLabelsPagesClosedAfterTheSelectionLeftTheAxisNoLongerFollowItsType() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var chart = DropChart(form, CopyData(), "seats.rdlx",
                    (wizard, page) => Click(wizard, "_nextButton"),
                    (wizard, page) =>
                    {
                        var values = Editor(page, "ChartWizardDataFieldGeneralEditor");
                        values.GetType().GetMethod("AddItem").Invoke(values, null);
                        Assert.False(Type(Get(values, "_fieldName"), "=Fields!Seats.Value"));
                        Click(wizard, "_nextButton");
                    },
                    (wizard, page) => Click(wizard, "_finishButton"));
                var chartDesigner = ((IDesignerHost)chart.Site.GetService(typeof(IDesignerHost))).GetDesigner(chart);
                var axis = ((System.Collections.IEnumerable)Get(Get(chartDesigner, "PlotArea"), "Axes")).Cast<IComponent>().First();
                var selected = chartDesigner.GetType().GetProperty("SelectedItem");
                // The axis labels' pages made for the selected axis, as its panel makes them, then closed after the selection left the axis.
                selected.SetValue(chartDesigner, axis);
                var pages = new[] { "ChartAxisLabelsGeneralPage", "ChartAxisLabelsAppearancePage" }
                    .Select(name => (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel." + name, true), chartDesigner)).ToList();
                selected.SetValue(chartDesigner, null);
                pages.ForEach(page => page.Dispose());
                // The axis's type changed afterwards (as its property grid sets it) rebuilds no closed page.
                var type = axis.GetType().GetProperty("Type");
                var other = Enum.GetValues(type.PropertyType).Cast<object>().First(value => !value.Equals(type.GetValue(axis)));
                type.SetValue(axis, other);
                Assert.Equal(other, type.GetValue(axis));
            }
        });

        [Fact]
        public void ScatterWizardWithEmptyFieldsGoesBackAndForwardAgain() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var chart = DropChart(form, CopyData(), "cars.rdlx",
                    (wizard, page) =>
                    {
                        PickType(page, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartTemplateType.Scatter);
                        Click(wizard, "_nextButton");
                    },
                    // X and Y left empty: Next clears the plot's values, Back and Next apply the page again.
                    (wizard, page) => Click(wizard, "_nextButton"),
                    (wizard, page) => Click(wizard, "_backButton"),
                    (wizard, page) => Click(wizard, "_nextButton"),
                    (wizard, page) => Click(wizard, "_finishButton"));
                Assert.Equal(GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Scatter, chart.Plots.Single().PlotChartType);
            }
        });

        [Fact]
        public void ClearedSubcategoryLeavesNoColourGrouping() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var chart = DropChart(form, CopyData(), "seats.rdlx",
                    (wizard, page) => Click(wizard, "_nextButton"),
                    (wizard, page) =>
                    {
                        var values = Editor(page, "ChartWizardDataFieldGeneralEditor");
                        values.GetType().GetMethod("AddItem").Invoke(values, null);
                        Assert.False(Type(Get(values, "_fieldName"), "=Fields!Seats.Value"));
                        Assert.False(Type(Get(Editor(page, "ChartWizardSubcategoryWithGroupEditor"), "_fieldValue"), "=Fields!Model.Value"));
                        Click(wizard, "_nextButton");
                    },
                    (wizard, page) => Click(wizard, "_backButton"),
                    (wizard, page) =>
                    {
                        // The subcategory is cleared again before going on.
                        Assert.False(Type(Get(Editor(page, "ChartWizardSubcategoryWithGroupEditor"), "_fieldValue"), ""));
                        Click(wizard, "_nextButton");
                    },
                    (wizard, page) => Click(wizard, "_finishButton"));
                var plot = chart.Plots.Single();
                Assert.Empty(plot.Encodings.Details);
                Assert.Empty(plot.Encodings.Color.GetFieldItems());
            }
        });

        /// <summary>The property grid's side of an editor, with no services.</summary>
        private sealed class GridContext : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public IContainer Container => null;
            public PropertyDescriptor PropertyDescriptor => null;
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
            public object GetService(Type type) => null;
        }

        /// <summary>
        /// The axis plots editor opened on two selected axes, or on one axis with no editor service: the plot list
        /// comes back as it was, so the grid does not clear it.
        /// </summary>
        [Fact]
        public void AxisPlotsEditorWithNothingToEditGivesThePlotsBack()
        {
            var editor = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartAxisPropertyEditor();
            var axisDesigner = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.AxisDesigner", true);
            var plots = new System.Collections.ObjectModel.Collection<string> { "Plot1" };
            var twoAxes = new GridContext { Instance = new[] { Activator.CreateInstance(axisDesigner, true), Activator.CreateInstance(axisDesigner, true) } };
            Assert.Same(plots, editor.EditValue(twoAxes, new ServiceContainer(), plots));
            Assert.Same(plots, editor.EditValue(new GridContext { Instance = Activator.CreateInstance(axisDesigner, true) }, new ServiceContainer(), plots));
        }

        private static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding NewValue(Control values) =>
            ((DvChart)Get(values, "Chart")).Plots.Single().Encodings.Values.Single();
    }
}

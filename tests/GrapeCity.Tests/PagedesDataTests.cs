using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report designer's data jobs on a shown form under Xvfb. The designer control checks its
    /// licence when it is made: the test begins behind the check as the editor-pane variant does (its private constructor,
    /// under a design-time licence context, the licence dialog closed by a timer), with the report explorer beside it.
    /// </summary>
    public class PagedesDataTests
    {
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

        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
            => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        /// <summary>Runs the form's messages until the condition holds (a minute at most).</summary>
        private static void Pump(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddMinutes(1);
            while (!done() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>The designer and its report explorer on a shown form, the designer made behind its licence check.</summary>
        private static Form DesignerForm(out Designer designer)
        {
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
                    dialog.Close();
            };
            closer.Start();
            var saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new DesigntimeLicenseContext();
            try
            {
                designer = (Designer)typeof(Designer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Single(c => c.GetParameters().Length == 3).Invoke(new object[] { null, false, null });
            }
            finally
            {
                LicenseManager.CurrentContext = saved;
                closer.Stop();
            }
            var form = new Form { Width = 1100, Height = 750 };
            designer.Dock = DockStyle.Fill;
            var explorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer { Dock = DockStyle.Left, Width = 250 };
            form.Controls.Add(designer);
            form.Controls.Add(explorer);
            explorer.ReportDesigner = designer;
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Runs the body on the first modal dialog that opens (the dialog's own modal loop runs the timer).</summary>
        private static Timer OnDialog(Action<Form> body)
        {
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                body(dialog);
            };
            timer.Start();
            return timer;
        }

        /// <summary>The dialog's OK (the accept button beside Cancel in its buttons panel).</summary>
        private static void Accept(Form dialog)
            => Descendants(dialog).Single(c => c.AccessibleName == "buttonsPanel").Controls.OfType<Button>().Single(b => b.DialogResult != DialogResult.Cancel).PerformClick();

        [Fact]
        public void AddDataSourceDialogOffersTheProvidersAndCancelAddsNothing() => OnUiThread(AddDataSourceDialogOffersTheProvidersAndCancelAddsNothingOnItsThread);

        private static void AddDataSourceDialogOffersTheProvidersAndCancelAddsNothingOnItsThread()
        {
            var form = DesignerForm(out var designer);
            using (form)
            {
                var report = ((PageReport)designer.Report).Report;
                string dialogType = null, providers = null, connectionPage = null, chosen = null;
                using (OnDialog(dialog =>
                {
                    dialogType = dialog.GetType().Name;
                    // The general page's provider list: the user picks CSV, and the connection editor below turns to the
                    // connection string page of that provider.
                    var combo = Descendants(dialog).First(c => c.GetType().Name == "DataSourceProviderTypeEditor");
                    var list = Descendants(combo).OfType<ComboBox>().First();
                    providers = string.Join(",", list.Items.Cast<object>().Select(i => i.ToString()));
                    list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == "CSV");
                    Application.DoEvents();
                    connectionPage = Descendants(dialog).FirstOrDefault(c => c.GetType().Name == "DataSourceConnectionStringPage")?.GetType().Name;
                    chosen = report.DataSources.Single().ConnectionProperties.DataProvider;
                    // Cancel: the dialog's transaction is rolled back.
                    Descendants(dialog).OfType<Button>().Single(b => b.DialogResult == DialogResult.Cancel).PerformClick();
                }))
                {
                    // The designer's Add Data Source (the report explorer's data wizard).
                    designer.RunDataWizard();
                }

                Assert.Equal("DesignerActionPanelHost", dialogType);
                foreach (var provider in new[] { "SQL", "OLEDB", "XML", "Json", "CSV" })
                    Assert.Contains(provider, providers.Split(','));
                Assert.Equal("CSV", chosen);
                Assert.Equal("DataSourceConnectionStringPage", connectionPage);
                // Cancelled, the new data source and no data set stay in the report.
                Assert.Empty(report.DataSources);
                Assert.Empty(report.DataSets);
            }
        }


        [Fact]
        public void CsvDataSourceAndItsDataSetAddedThroughTheirDialogsListTheirFieldsInTheExplorer() => OnUiThread(CsvDataSourceAndItsDataSetAddedThroughTheirDialogsListTheirFieldsInTheExplorerOnItsThread);

        private static void CsvDataSourceAndItsDataSetAddedThroughTheirDialogsListTheirFieldsInTheExplorerOnItsThread()
        {
            var form = DesignerForm(out var designer);
            using (form)
            {
                var report = ((PageReport)designer.Report).Report;
                // The data source dialog: CSV chosen, its connection string typed into the page (validated as the box
                // is left), OK.
                using (OnDialog(dialog =>
                {
                    var list = Descendants(Descendants(dialog).First(c => c.GetType().Name == "DataSourceProviderTypeEditor")).OfType<ComboBox>().First();
                    list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == "CSV");
                    Application.DoEvents();
                    Descendants(dialog).OfType<TextBox>().Single(t => t.AccessibleName == "ConnectionStringTextBox").Text =
                        "path=" + Path.Combine(DataFolder, "cars.csv") + ";hasheaders=True;columnsseparator=,";
                    dialog.ValidateChildren();
                    Accept(dialog);
                }))
                    designer.RunDataWizard();

                var source = Assert.Single(report.DataSources);
                Assert.Equal("CSV", source.ConnectionProperties.DataProvider);
                Assert.Contains("cars.csv", source.ConnectionProperties.ConnectString.ToString());
                // Accepted, the CSV source gets its data set from the file's header.
                Assert.Equal(new[] { "model", "type", "seats" }, Assert.Single(report.DataSets).Fields.Select(f => f.Name));

                // The explorer's Add Data Set on the source opens the data set dialog (no query page for CSV: the fields
                // come from the header); OK adds a second data set.
                var explorer = form.Controls.OfType<GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer>().Single();
                var tree = Descendants(explorer).OfType<TreeView>().First();
                tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == source.Name);
                Application.DoEvents();
                string dialogType = null;
                using (OnDialog(dialog =>
                {
                    dialogType = dialog.GetType().Name;
                    Accept(dialog);
                }))
                    Descendants(explorer).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>())
                        .SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Name == "addDataSetToolStripMenuItem").PerformClick();

                Assert.Equal("DesignerActionPanelHost", dialogType);
                Assert.Equal(2, report.DataSets.Count);
                var added = report.DataSets[1];
                Assert.Equal(source.Name, added.Query.DataSourceName);
                Assert.Equal(new[] { "model", "type", "seats" }, added.Fields.Select(f => f.Name));
                // The report explorer lists both data sets under the source with their fields (read from the schema in
                // the background).
                Func<string[]> listed = () => Nodes(tree.Nodes).Where(n => n.Text == added.Name).SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Text).ToArray();
                Pump(() => { tree.ExpandAll(); return listed().Length == 3; });
                Assert.Equal(new[] { "model", "type", "seats" }, listed());
                var sourceNode = Nodes(tree.Nodes).First(n => n.Text == source.Name);
                Assert.Equal(report.DataSets.Select(d => d.Name), sourceNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        /// <summary>
        /// The data source dialog's connection editors, opened as its connection toolbar's Edit opens them (CSV, then
        /// JSON chosen as the provider): the CSV editor lays its source rows, the columns' heading and buttons and the
        /// columns grid over the preview apart, the JSON editor its path, headers, method and body rows, each with its
        /// buttons below.
        /// </summary>
        [Fact]
        public void ConnectionEditorsOpenedFromTheDataSourceDialogLayTheirControlsApart() => OnUiThread(ConnectionEditorsOpenedFromTheDataSourceDialogLayTheirControlsApartOnItsThread);

        private static void ConnectionEditorsOpenedFromTheDataSourceDialogLayTheirControlsApartOnItsThread()
        {
            var form = DesignerForm(out var designer);
            using (form)
            {
                var opened = new List<string>();
                var used = new List<Control>();
                Exception failure = null;
                using (OnDialog(dialog =>
                {
                    var list = Descendants(Descendants(dialog).First(c => c.GetType().Name == "DataSourceProviderTypeEditor")).OfType<ComboBox>().First();
                    foreach (var provider in new[] { "CSV", "Json" })
                    {
                        list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == provider);
                        Application.DoEvents();
                        // The connection string page's toolbar (JSON's page is the group's last step, not shown yet).
                        var toolbar = Descendants(dialog).LastOrDefault(c => c.GetType().Name == "ConnectionStringToolbar" && !c.IsDisposed && !used.Contains(c));
                        Assert.True(toolbar != null, provider + ": " + string.Join(",", Descendants(dialog).Select(c => c.GetType().Name).Distinct()));
                        used.Add(toolbar);
                        using (var editorTimer = new Timer { Interval = 200 })
                        {
                            editorTimer.Tick += (s, e) =>
                            {
                                var editor = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.EndsWith("ConnectionStringEditorForm") && f.Visible);
                                if (editor == null)
                                    return;
                                editorTimer.Stop();
                                try
                                {
                                    opened.Add(editor.GetType().Name);
                                    Control Field(string name) => (Control)editor.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                                    SecdesTests.AssertLaidApart(Field("tableLayoutPanelMain"), provider == "CSV" ? 3 : 4);
                                    if (provider == "CSV")
                                    {
                                        SecdesTests.AssertLaidApart(Field("tableLayoutPanelTop"), 23, true);
                                        var split = (SplitContainer)Field("splitContainer1");
                                        SecdesTests.AssertLaidApart(split.Panel2, 2);
                                        Assert.True(split.Panel1.Height > 50 && split.Panel2.Height > 50 && split.Width > editor.ClientSize.Width * 3 / 4, split.Bounds + " in " + editor.ClientSize);
                                    }
                                    else
                                    {
                                        // (Mono's error marks are windows in the same table: cleared, they are hidden.)
                                        ((ErrorProvider)editor.GetType().GetField("errorProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor)).Clear();
                                        Application.DoEvents();
                                        SecdesTests.AssertLaidApart(Field("tableLayoutPanel1"), 11, true);
                                        Assert.True(Field("textBoxRequestBody").Height > 50, Field("textBoxRequestBody").Bounds.ToString());
                                    }
                                }
                                catch (Exception error)
                                {
                                    failure = failure ?? error;
                                }
                                editor.CancelButton.PerformClick();
                            };
                            editorTimer.Start();
                            toolbar.GetType().GetMethod("OnItemCommand", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(toolbar, new[] { toolbar.GetType().GetField("_editButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(toolbar) });
                        }
                    }
                    Descendants(dialog).OfType<Button>().Single(b => b.DialogResult == DialogResult.Cancel).PerformClick();
                }))
                    designer.RunDataWizard();

                if (failure != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
                Assert.Equal(new[] { "CsvConnectionStringEditorForm", "JsonConnectionStringEditorForm" }, opened);
            }
        }

        /// <summary>
        /// The XML data set's query designer (what the data set dialog's query page opens for an XML source) lays its
        /// document tree's box over the selected path's box and its OK and Cancel row, each apart.
        /// </summary>
        [Fact]
        public void XmlQueryDesignerLaysItsTreeOverThePathAndButtons() => OnUiThread(() =>
        {
            var library = typeof(PageReport).Assembly;
            var schemaModel = "GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.";
            var schema = Activator.CreateInstance(library.GetType(schemaModel + "DataSchema", true),
                Array.CreateInstance(library.GetType(schemaModel + "Table", true), 0), Array.CreateInstance(library.GetType(schemaModel + "ForeignKey", true), 0));
            using (var designer = (Form)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlQueryDesignerForm", true), schema))
            {
                designer.Show();
                Pump(() => designer.Visible);
                Application.DoEvents();
                var table = Descendants(designer).OfType<TableLayoutPanel>().Single();
                SecdesTests.AssertLaidApart(table, 3);
                Assert.True(table.Width > designer.ClientSize.Width * 3 / 4 && table.Controls.Cast<Control>().Single(c => c.Name == "groupBox2").Height > designer.ClientSize.Height / 2, table.Bounds + " in " + designer.ClientSize);
                SecdesTests.AssertLaidApart(Descendants(designer).Single(c => c.Name == "panel1"), 2);
            }
        });

        /// <summary>
        /// The XML query designer given a query selects the node it names, also where an earlier sibling's name only
        /// contains the query's last segment.
        /// </summary>
        [Fact]
        public void XmlQueryDesignerSelectsTheNodeItsQueryNames() => OnUiThread(() =>
        {
            var library = typeof(PageReport).Assembly;
            var schemaModel = "GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.";
            var columnType = library.GetType(schemaModel + "Column", true);
            var columns = Array.CreateInstance(columnType, 2);
            columns.SetValue(Activator.CreateInstance(columnType, "bb", typeof(string), false), 0);
            columns.SetValue(Activator.CreateInstance(columnType, "b", typeof(string), false), 1);
            var table = Activator.CreateInstance(library.GetType(schemaModel + "Table", true),
                Activator.CreateInstance(library.GetType(schemaModel + "DbName", true), "root", null), Enum.Parse(library.GetType(schemaModel + "TableType", true), "Table"), columns);
            var tables = Array.CreateInstance(table.GetType(), 1);
            tables.SetValue(table, 0);
            var schema = Activator.CreateInstance(library.GetType(schemaModel + "DataSchema", true), tables, Array.CreateInstance(library.GetType(schemaModel + "ForeignKey", true), 0));
            using (var designer = (Form)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlQueryDesignerForm", true), schema))
            {
                designer.Show();
                Pump(() => designer.Visible);
                var query = designer.GetType().GetProperty("Query");
                query.SetValue(designer, "root/b");
                Assert.Equal("root/b", query.GetValue(designer));
            }
        });

        /// <summary>
        /// A filter as the filters page adds it (the designer filter's parameterless constructor), set to the In operator and
        /// given a value, converts to the report's filter and shows its text.
        /// </summary>
        [Fact]
        public void NewFilterSetToInTakesValuesAndConverts()
        {
            var filter = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignFilter
            {
                FilterExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=Fields!Name.Value"),
                FilterOperator = GrapeCity.ActiveReports.PageReportModel.FilterOperator.In,
            };
            filter.InValues.Add(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("A"));
            var converted = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignFilter.ToFilter(filter);
            Assert.Equal(GrapeCity.ActiveReports.PageReportModel.FilterOperator.In, converted.Operator);
            Assert.Equal(new[] { "A" }, converted.FilterValues.Select(v => (string)v));
            Assert.Contains("(A)", filter.ToString());
        }

        /// <summary>
        /// The JSON and XML data set step's query tree, bound to another model that has loaded the same schema, holds that
        /// schema's nodes once.
        /// </summary>
        [Fact]
        public void QueryTreeBoundToAnotherLoadedModelHoldsItsNodesOnce() => OnUiThread(() =>
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var library = typeof(PageReport).Assembly;
            var schemaModel = "GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.";
            var column = Activator.CreateInstance(library.GetType(schemaModel + "Column", true), "name", typeof(string), false);
            var columns = Array.CreateInstance(column.GetType(), 1);
            columns.SetValue(column, 0);
            var table = Activator.CreateInstance(library.GetType(schemaModel + "Table", true),
                Activator.CreateInstance(library.GetType(schemaModel + "DbName", true), "root", null), Enum.Parse(library.GetType(schemaModel + "TableType", true), "Table"), columns);
            var tables = Array.CreateInstance(table.GetType(), 1);
            tables.SetValue(table, 0);
            var schema = Activator.CreateInstance(library.GetType(schemaModel + "DataSchema", true), tables, Array.CreateInstance(library.GetType(schemaModel + "ForeignKey", true), 0));
            using (var editor = (Control)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Controls.TreeQueryEditorControl", true), true))
            {
                var viewModel = editor.GetType().GetProperty("ViewModel", any);
                foreach (var load in new[] { 1, 2 })
                {
                    var model = Activator.CreateInstance(viewModel.PropertyType, true);
                    model.GetType().GetMethod("LoadSchema", any, null, new[] { schema.GetType() }, null).Invoke(model, new[] { schema });
                    viewModel.SetValue(editor, model);
                }
                var tree = Descendants(editor).OfType<TreeView>().Single();
                Assert.Equal(new[] { "root" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        });

        /// <summary>
        /// The preview tab makes the viewer, whose own licence check refuses it (in the program the process ends
        /// there); the report's run is refused by the page report's check too. Behind both, what the preview does with
        /// the designed report (CorePreview.LoadReport: a PageReport read from the designer's RDL in the report's folder,
        /// a PageDocument over it) runs as the viewer runs it: the processed report through the viewer's rendering
        /// extension into its page document model.
        /// </summary>
        [Fact]
        public void PreviewRunsTheDesignedReportWithItsCsvData() => OnUiThread(PreviewRunsTheDesignedReportWithItsCsvDataOnItsThread);

        private static void PreviewRunsTheDesignedReportWithItsCsvDataOnItsThread()
        {
            var form = DesignerForm(out var designer);
            using (form)
            {
                var file = new FileInfo(Path.Combine(DataFolder, "webclassic-csv.rdlx"));
                designer.LoadReport(file);
                Application.DoEvents();
                var closer = new Timer { Interval = 100 };
                closer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
                        dialog.Close();
                };
                closer.Start();
                var saved = LicenseManager.CurrentContext;
                LicenseManager.CurrentContext = new DesigntimeLicenseContext();
                try
                {
                    var refusal = Assert.Throws<LicenseException>(() => designer.ExecuteAction(DesignerAction.EditPreview));
                    Assert.Contains("Viewer", refusal.Message);
                }
                finally
                {
                    LicenseManager.CurrentContext = saved;
                    closer.Stop();
                }

                var pageReport = new PageReport();
                pageReport.SetReportFolder(file.DirectoryName);
                pageReport.ResourceLocator.BaseUri = new Uri(file.DirectoryName + Path.DirectorySeparatorChar);
                pageReport.Load(new StringReader(((PageReport)designer.Report).ToRdlString()));
                var document = new GrapeCity.ActiveReports.Document.PageDocument(pageReport);
                var library = typeof(PageReport).Assembly;
                var renderer = (GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsRenderingExtension", true), null, 0);
                Assert.Throws<LicenseException>(() => document.Render(renderer, null));
                var processed = typeof(GrapeCity.ActiveReports.Document.PageDocument).GetMethod("GetRenderableReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null).Invoke(document, new object[] { false, false });
                renderer.Render((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)processed, null, new System.Collections.Specialized.NameValueCollection { { "Pagination", "true" } });
                var pages = (GrapeCity.Viewer.Common.Model.DocumentModel)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.InteractiveDocumentModel", true), document, renderer, null);
                pages.PageCount = (int)renderer.GetType().GetProperty("RenderedPagesCount").GetValue(renderer);

                // One page with the table's rows from cars.csv (model, type).
                Assert.Equal(1, pages.PageCount);
                var texts = ((GrapeCity.Viewer.Common.Model.IPageDocument)pages).GetPage(0).GetItems().OfType<GrapeCity.Viewer.Common.Model.DocumentModel.TextItem>().Select(i => i.Text).ToList();
                Assert.Equal(new[] { "A001", "Sedan", "A002", "Pickup truck" }, texts);
            }
        }

        /// <summary>
        /// As far as it runs: the designer's chart wizard (OpenChartWizard, what a chart dropped from the toolbox
        /// starts) on seats.rdlx's CSV data set walks its pages as a user does: the data set and a column plot, the
        /// value (seats, summed), the category grouping (model), the colours; Cancel there adds nothing. (Finish
        /// builds the wizard's chart model, Core.ReportItems.Chart.Definition.Chart, which the DV chart designer, on
        /// PageReportModel.DV.Chart, does not take.)
        /// </summary>
        [Fact]
        public void ChartWizardWalksItsPagesOverTheDataSetAndCancelAddsNothing() => OnUiThread(ChartWizardWalksItsPagesOverTheDataSetAndCancelAddsNothingOnItsThread);

        private static void ChartWizardWalksItsPagesOverTheDataSetAndCancelAddsNothingOnItsThread()
        {
            var form = DesignerForm(out var designer);
            using (form)
            {
                designer.LoadReport(new FileInfo(Path.Combine(DataFolder, "seats.rdlx")));
                Application.DoEvents();
                var seen = new List<string>();
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var wizard = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                    var page = wizard == null ? null : Descendants(wizard).FirstOrDefault(c => c.Visible && c.AccessibleName == c.GetType().Name + "_Panel" && c.GetType().Name.Contains("Page"));
                    if (page == null || seen.Contains(page.GetType().Name))
                        return;
                    seen.Add(page.GetType().Name);
                    Func<string, Button> button = text => Descendants(wizard).OfType<Button>().First(b => b.Visible && b.Text.StartsWith(text));
                    var combos = Descendants(page).OfType<ComboBox>().Where(c => c.Visible).ToList();
                    switch (seen.Count)
                    {
                        case 1:
                            seen.Add(combos[0].Text);
                            Descendants(page).OfType<ListView>().Single().Items.Cast<ListViewItem>().First(i => i.Tag.ToString() == "Column").Selected = true;
                            button("Next").PerformClick();
                            break;
                        case 3:
                            button("Add").PerformClick();
                            combos[0].SelectedItem = combos[0].Items.Cast<object>().First(i => combos[0].GetItemText(i) == "seats");
                            seen.Add(combos[1].Text);
                            button("Next").PerformClick();
                            break;
                        case 5:
                            seen.Add(combos.Single(c => c.AccessibleName == "Categories_GroupBy").Text);
                            button("Next").PerformClick();
                            break;
                        default:
                            timer.Stop();
                            wizard.CancelButton.PerformClick();
                            break;
                    }
                };
                timer.Start();
                designer.ExecuteAction(DesignerAction.OpenChartWizard);
                timer.Stop();

                Assert.Equal(new[] { "ChartQueryPage", "Cars", "ChartValuesPage`1", "Sum", "ChartDataGroupingsPage", "model", "ReportColorsPage" }, seen);
                Assert.Empty(((PageReport)designer.Report).Report.ReportSections[0].Body.ReportItems);
            }
        }

        /// <summary>
        /// The field selector's menu of a text box on the body of a report with one data source and a shared data set (two
        /// sources, so the menu groups the data sets by source): the shared data set is listed beside the data source.
        /// </summary>
        [Fact]
        public void FieldSelectorListsASharedDataSetBesideTheDataSource() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = PagedesTests.Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = PagedesTests.Host(designer);
                var report = ((PageReport)designer.Report).Report;
                report.DataSets.Add(new GrapeCity.ActiveReports.PageReportModel.DataSet { Name = "Shared", SharedDataSet = new GrapeCity.ActiveReports.PageReportModel.SharedDataSet { SharedDataSetReference = "Shared.rsdx" } });
                var box = report.ReportSections[0].Body.ReportItems.OfType<GrapeCity.ActiveReports.PageReportModel.TextBox>().Single(t => t.Name == "MakeBox");

                var populate = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FieldSelectorHelper", true)
                    .GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Single(m => m.Name == "PopulateMenu" && m.GetParameters().Length == 2);
                using (var menu = (ContextMenuStrip)populate.Invoke(null, new object[] { host.GetDesigner(box), (EventHandler)((s, e) => { }) }))
                    Assert.Equal(new[] { "Cars", "Shared" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            }
        });

        /// <summary>
        /// The data binding wizard's connection string takes each parameter's testing value in place of its reference
        /// (ParameterSubstitutionService): a testing value that holds its own reference is put in once (the search began
        /// again at the start and found it forever).
        /// </summary>
        [Fact]
        public void WizardTestingValueHoldingItsOwnReferenceIsPutInOnce()
        {
            var library = typeof(PageReport).Assembly;
            var itemType = library.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ParameterViewModel", true);
            var item = Activator.CreateInstance(itemType, true);
            itemType.GetProperty("Name").SetValue(item, "P");
            itemType.GetProperty("TestingValue").SetValue(item, "Parameters!P.Value");
            var items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            items.Add(item);
            var substitute = library.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common.ParameterSubstitutionService", true).GetMethod("SubstituteParameters",
                BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(Enterprise.Data.Expressions.ExpressionInfo), typeof(IEnumerable<>).MakeGenericType(itemType) }, null);
            var run = System.Threading.Tasks.Task.Run(() => substitute.Invoke(null, new object[] { Enterprise.Data.Expressions.ExpressionInfo.FromString("=\"Server=db;Database=\" & Parameters!P.Value"), items }));
            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the substitution does not end");
            Assert.Equal("=\"Server=db;Database=\" & \"Parameters!P.Value\"", run.Result.ToString());
        }

        /// <summary>
        /// A connection value holding a ';' (the builder stores it quoted), set through the data source steps' builders: the
        /// connection expression they build keeps the value whole.
        /// </summary>
        [Fact]
        public void ConnectionValueHoldingASemicolonBuildsItsExpression()
        {
            foreach (var name in new[] { "GrapeCity.ActiveReports.Design.Win.Internal.ConnectionStringBuilderWrapper", "GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionStringBuilder" })
            {
                var type = typeof(PageReport).Assembly.GetType(name, true);
                var ctor = type.GetConstructors().Single();
                var parameters = Array.CreateInstance(ctor.GetParameters()[1].ParameterType.GetGenericArguments()[0], 0);
                var builder = ctor.Invoke(new object[] { new System.Data.Common.DbConnectionStringBuilder(), parameters, (Func<string, string>)(s => s) });
                type.GetProperty("Item").SetValue(builder, "a;b", new object[] { "Password" });
                Assert.Contains("\"a;b\"", type.GetProperty("ConnectionExpression").GetValue(builder).ToString());
            }
        }

        /// <summary>
        /// A query's parameters set on a command with no provider adapter and no expression evaluator (both data source
        /// services of the designer): each parameter takes its value's text.
        /// </summary>
        [Fact]
        public void CommandParametersWithoutAnEvaluatorTakeTheirValuesText()
        {
            foreach (var service in new[] { "DataSourceHelper", "DataSourceService" })
            {
                var query = new GrapeCity.ActiveReports.PageReportModel.Query();
                query.QueryParameters.Add(new GrapeCity.ActiveReports.PageReportModel.QueryParameter { Name = "@Make", Value = "Ford" });
                using (var command = new System.Data.SqlClient.SqlCommand())
                {
                    typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal." + service, true)
                        .GetMethod("SetCommandParameters").Invoke(null, new object[] { null, query.QueryParameters, command, null });
                    Assert.Equal("Ford", command.Parameters["@Make"].Value);
                }
            }
        }

        /// <summary>
        /// The Excel data set's query model (what the Excel query designer shows) given a saved query that names a source
        /// type but no source: it is made, with no source and so an empty query.
        /// </summary>
        [Fact]
        public void ExcelQueryWithoutASourceNameGivesAnEmptyQuery()
        {
            var library = typeof(PageReport).Assembly;
            var schemaModel = "GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.";
            var columnType = library.GetType(schemaModel + "Column", true);
            var columns = Array.CreateInstance(columnType, 1);
            columns.SetValue(Activator.CreateInstance(columnType, "Cars", typeof(string), false), 0);
            var tables = Array.CreateInstance(library.GetType(schemaModel + "Table", true), 1);
            tables.SetValue(Activator.CreateInstance(tables.GetType().GetElementType(),
                Activator.CreateInstance(library.GetType(schemaModel + "DbName", true), "Sheet", null), Enum.Parse(library.GetType(schemaModel + "TableType", true), "Table"), columns), 0);
            var schema = Activator.CreateInstance(library.GetType(schemaModel + "DataSchema", true), tables, Array.CreateInstance(library.GetType(schemaModel + "ForeignKey", true), 0));
            var model = Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ExcelDataSetViewModel", true), schema, null, "From Sheet");
            Assert.Equal("", model.GetType().GetProperty("Query").GetValue(model));
        }

        /// <summary>
        /// The CSV connection editor opened, with no resource locator, on a connection whose path names an existing
        /// local file: the path stays in its file box.
        /// </summary>
        [Fact]
        public void CsvConnectionEditorKeepsAnExistingLocalFilesPath() => OnUiThread(() =>
        {
            var path = Path.Combine(DataFolder, "cars.csv");
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.CsvConnectionStringEditorForm", true);
            using (var editor = (Form)Activator.CreateInstance(type, "path=" + path + ";hasheaders=True;columnsseparator=,", null))
            {
                var box = (Control)type.GetField("textBoxFilePath", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                Assert.Equal(path, box.Text);
            }
        });

        /// <summary>
        /// The CSV connection editor's settings (CsvSettingsViewModel) on a comma file with CRLF lines: opened delimited,
        /// the comma stays; the columns got from the preview have no width (a width makes the reader cut fixed widths);
        /// switched to fixed, the separators and qualifier are cleared and each column gets width 1; switched back to
        /// delimited, the fixed columns go and the comma and double quote come back.
        /// </summary>
        [Fact]
        public void CsvSettingsKeepDelimitedSeparatorsAndGiveOnlyFixedColumnsWidths()
        {
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvSettingsViewModel", true);
            var path = Path.Combine(Path.GetTempPath(), "cars-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, File.ReadAllText(Path.Combine(DataFolder, "cars.csv")).Replace("\n", "\r\n"));
            var connection = new GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString("path=" + path + ";hasheaders=True;columnsseparator=,");
            var settings = Activator.CreateInstance(type, connection, null);
            Assert.Equal(",", connection.ColumnsSeparator);
            type.GetMethod("GetFromPreview").Invoke(settings, null);
            Assert.Equal(new[] { 0, 0, 0 }, connection.Columns.Select(c => c.Width));
            var dataType = type.GetProperty("DataType");
            dataType.SetValue(settings, Enum.Parse(dataType.PropertyType, "Fixed"));
            Assert.Null(connection.ColumnsSeparator);
            Assert.Null(connection.TextQualifier);
            Assert.Equal(new[] { 1, 1, 1 }, connection.Columns.Select(c => c.Width));
            dataType.SetValue(settings, Enum.Parse(dataType.PropertyType, "Delimited"));
            Assert.Empty(connection.Columns);
            Assert.Equal(",", connection.ColumnsSeparator);
            Assert.Equal("\"", connection.TextQualifier);
        }

        /// <summary>
        /// A connection value holding a ';' (the builder stores it quoted), set through the SQL connection pages' builder
        /// (ConnectionStringWrapper): the connection expression it builds keeps the value whole.
        /// </summary>
        [Fact]
        public void SqlPagesConnectionValueHoldingASemicolonBuildsItsExpression()
        {
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ConnectionStringWrapper", true);
            var ctor = type.GetConstructors().Single();
            var parameters = Array.CreateInstance(ctor.GetParameters()[1].ParameterType.GetGenericArguments()[0], 0);
            var builder = ctor.Invoke(new object[] { new System.Data.Common.DbConnectionStringBuilder(), parameters, (Func<string, string>)(s => s) });
            type.GetProperty("Item").SetValue(builder, "a;b", new object[] { "Password" });
            Assert.Contains("\"a;b\"", type.GetProperty("ConnectionExpression").GetValue(builder).ToString());
        }

        /// <summary>
        /// An OLE DB connection string whose Persist Security Info is "yes", read by the designer's connection string
        /// parsers: its login information is found.
        /// </summary>
        [Fact]
        public void OleDbPersistSecurityInfoYesGivesTheLoginInformation()
        {
            foreach (var name in new[] { "ConnectionStringBuilder2", "ConnectionStringBuilder", "ConnectionStringParser" })
            {
                var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal." + name, true);
                var parser = Activator.CreateInstance(type, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=cars.mdb;Persist Security Info=yes;Password=p");
                Assert.Equal("True", type.GetMethod("HasLoginInformation").Invoke(parser, new object[] { "OLEDB" }).ToString());
            }
        }

        /// <summary>
        /// A data source smart panel builder (the Excel connection's) given a key and its value through its
        /// IConnectionBuilderWithKeys interface, key first as the interface declares: that key takes the value.
        /// </summary>
        [Fact]
        public void SmartPanelBuilderUpdatedThroughItsInterfaceSetsTheNamedKey()
        {
            var library = typeof(PageReport).Assembly;
            var builders = "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.";
            var builder = Activator.CreateInstance(library.GetType(builders + "ExcelConnectionBuilder", true), true);
            var keys = library.GetType(builders + "Base.IConnectionBuilderWithKeys", true);
            keys.GetMethod("UpdateKey").Invoke(builder, new object[] { "Data Source", "cars.xlsx" });
            Assert.Equal("cars.xlsx", keys.GetProperty("Item").GetValue(builder, new object[] { "Data Source" }));
        }

        private sealed class TextEvaluator : GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService
        {
            public object Evaluate(Enterprise.Data.Expressions.ExpressionInfo expression) => expression.ToString();

            public bool IsValid(Enterprise.Data.Expressions.ExpressionInfo expression) => true;
        }

        /// <summary>
        /// The smart panel's JSON connection builder holding a file, given an expression connection string: it keeps
        /// and gives back the expression.
        /// </summary>
        [Fact]
        public void JsonBuilderHoldingAFileKeepsAnExpressionConnectionString()
        {
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.JsonConnectionBuilder", true);
            var builder = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { Enterprise.Data.Expressions.ExpressionInfo.FromString("jsondoc=cars.json"), new TextEvaluator() }, null);
            Assert.Equal("cars.json", type.GetProperty("File").GetValue(builder));
            var expression = Enterprise.Data.Expressions.ExpressionInfo.FromString("=\"jsondoc=\" & Parameters!File.Value");
            type.GetProperty("ConnectionString").SetValue(builder, expression);
            Assert.Equal(expression.ToString(), type.GetProperty("ConnectionString").GetValue(builder).ToString());
        }

        /// <summary>
        /// The SQL Server logon panel of a connection holding a user name and password, each typed again in other
        /// letter case (the password as typed, the user name as its box is left): the connection takes the new text.
        /// </summary>
        [Fact]
        public void SqlLogonTakesAPasswordAndUserNameChangedOnlyInCase() => OnUiThread(() =>
        {
            var library = typeof(PageReport).Assembly;
            var panels = "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.";
            var any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var builder = Activator.CreateInstance(library.GetType(panels + "ConnectionBuilders.SqlConnectionBuilder", true), any, null,
                new object[] { Enterprise.Data.Expressions.ExpressionInfo.FromString("Data Source=db;User Id=sa;Password=secret"), new TextEvaluator() }, null);
            var item = builder.GetType().GetProperty("Item");
            using (var logon = (Control)Activator.CreateInstance(library.GetType(panels + "SqlServerLogonEditor", true), any, null,
                new object[] { new ServiceContainer(), builder, new GrapeCity.ActiveReports.PageReportModel.DataSource() }, null))
            {
                var userName = (TextBox)logon.GetType().GetField("_textBoxUserName", any).GetValue(logon);
                ((TextBox)logon.GetType().GetField("_textBoxPassword", any).GetValue(logon)).Text = "SECRET";
                userName.Text = "SA";
                logon.GetType().GetMethod("OnControlValidated", any).Invoke(logon, new object[] { userName, EventArgs.Empty });
                Assert.Equal("SECRET", item.GetValue(builder, new object[] { "Password" }));
                Assert.Equal("SA", item.GetValue(builder, new object[] { "User Id" }));
            }
        });

        private sealed class SortingOwner
        {
            public object Sorting { get; set; }
        }

        /// <summary>
        /// A sorting wrapper (DesignSortByCollection) cleared with no update batch open: the model's sorting is cleared too.
        /// </summary>
        [Fact]
        public void ClearingTheSortingWrapperClearsTheModelsSorting()
        {
            var sorting = new GrapeCity.ActiveReports.PageReportModel.SortByCollection { new GrapeCity.ActiveReports.PageReportModel.SortBy(), new GrapeCity.ActiveReports.PageReportModel.SortBy() };
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.DesignSortByCollection", true);
            var wrapper = (System.Collections.IList)Activator.CreateInstance(type, sorting, "Sorting", new SortingOwner());
            wrapper.Clear();
            Assert.Empty(sorting);
        }

        /// <summary>
        /// The data source wizard's expressions (ExpressionParameterBinder) take a parameter's testing value in place of
        /// each of its references: a query naming the parameter twice gets the value twice.
        /// </summary>
        [Fact]
        public void WizardTestingValueReplacesEachReferenceOfItsParameter()
        {
            var library = typeof(PageReport).Assembly;
            var itemType = library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ParameterViewModel2", true);
            var item = Activator.CreateInstance(itemType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null);
            itemType.GetProperty("Name").SetValue(item, "P");
            itemType.GetProperty("TestingValue").SetValue(item, "x");
            var items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            items.Add(item);
            var evaluate = library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ExpressionParameterBinder", true).GetMethod("EvaluateExpression",
                BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(Enterprise.Data.Expressions.ExpressionInfo), typeof(IEnumerable<>).MakeGenericType(itemType) }, null);
            var result = evaluate.Invoke(null, new object[] { Enterprise.Data.Expressions.ExpressionInfo.FromString("=Parameters!P.Value & \"-\" & Parameters!P.Value"), items });
            Assert.Equal("=\"x\" & \"-\" & \"x\"", result.ToString());
        }

        /// <summary>
        /// The explorer's field load (AsyncFieldsTask) whose source throws: its owner is told once that the load has
        /// ended, with the error kept; a load aborted before it ends tells nobody.
        /// </summary>
        [Fact]
        public void FailedFieldLoadIsReportedOnceAndNotAfterAnAbort()
        {
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.ReportExplorer.AsyncFieldsTask", true);
            var getFields = Delegate.CreateDelegate(type.GetConstructors().Single().GetParameters()[1].ParameterType,
                typeof(PagedesDataTests).GetMethod(nameof(FieldsSourceThatFails), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(
                    type.GetProperty("Fields").PropertyType.GetGenericArguments()[0]));
            foreach (var abort in new[] { false, true })
            {
                var task = Activator.CreateInstance(type, null, getFields);
                var told = 0;
                type.GetEvent("ResultReady").AddEventHandler(task, new EventHandler((s, e) => told++));
                if (abort)
                    type.GetMethod("Abort").Invoke(task, null);
                type.GetMethod("ThreadProc").Invoke(task, null);
                Assert.Equal(abort ? 0 : 1, told);
                Assert.True((bool)type.GetMethod("HasException").Invoke(task, null));
            }
        }

        private static List<T> FieldsSourceThatFails<T>() => throw new InvalidOperationException("no source");

        /// <summary>
        /// The query designer's service called from a worker thread, as its web host calls it: the call runs on the
        /// control's own thread, the wait cursor with it, and the result comes back with the cursor reset.
        /// </summary>
        [Fact]
        public void QueryServiceCalledFromAWorkerThreadSetsItsCursorOnTheControlsThread() => OnUiThread(() =>
        {
            var library = typeof(PageReport).Assembly;
            var service = library.GetType("GrapeCity.ActiveReports.QueryDesigner.Joins.IQueryService", true);
            var controller = Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.QueryDesigner.Joins.QueryDesignerController", true),
                new NoSchemaHost(), Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.QueryDesigner.Expressions.QueryDefinition", true)));
            var saved = Control.CheckForIllegalCrossThreadCalls;
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (var control = new Control())
                {
                    control.CreateControl();
                    var marshaled = Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.QueryDesigner.Expressions.MarshaledQueryService", true), controller, control);
                    object schema = null;
                    Exception error = null;
                    var worker = new System.Threading.Thread(() =>
                    {
                        try { schema = service.GetMethod("GetSchema").Invoke(marshaled, null); }
                        catch (TargetInvocationException e) { error = e.InnerException; }
                    });
                    worker.Start();
                    Pump(() => !worker.IsAlive);
                    Assert.Null(error);
                    Assert.NotNull(schema);
                    Assert.Equal(Cursors.Default, control.Cursor);
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = saved;
            }
        });

        private sealed class NoSchemaHost : GrapeCity.ActiveReports.QueryDesigner.Implementation.IQueryDesignerHost
        {
            public GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.DataSchema Schema => null;
            public GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataTable ExecuteQuery(string query, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.IDataParameter[] parameters, int previewLimit) => null;
            public string ValidateQuery(string query, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.IDataParameter[] parameters) => null;
        }

        /// <summary>The query designer's JSON writer on an object whose members are a nullable number and a list.</summary>
        [Fact]
        public void QueryDesignerJsonWritesValueAndListMembers()
        {
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.QueryDesigner.Expressions.JsonSerializer2", true);
            var writer = new StringWriter();

            type.GetMethod("Serialize", new[] { typeof(TextWriter), typeof(object) }).Invoke(Activator.CreateInstance(type, true), new object[] { writer, new JsonSample() });

            Assert.Equal("{\"Count\":5,\"Items\":[1,2]}", writer.ToString());
        }

        public sealed class JsonSample
        {
            public int? Count = 5;
            public List<int> Items = new List<int> { 1, 2 };
        }
    }
}

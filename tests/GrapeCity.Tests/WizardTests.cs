using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The new report wizard: the item template wizard's step that runs here,
    /// <c>WizardHelper.CreateReportUsingWizard</c> -> <c>ReportWizard.CreateReport</c> -> the <c>DataBindingWizard</c> form,
    /// driven on a shown form under Xvfb as a user clicks through its pages; and the designer's New Report action, which
    /// opens the same wizard.
    /// </summary>
    public class WizardTests
    {
        private static readonly string Csv = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.csv");

        /// <summary>What Visual Studio hands the wizard as the loaded package (a project with no connection strings).</summary>
        private sealed class Package : IPackageService
        {
            public void AddReference(IDesignerHost host, Type type) { }
            public bool IsWebProject(IDesignerHost host) => false;
            public void BuildProject() { }
            public string GetBinPath(IDesignerHost host) => null;
            public void RunInSystemAwareDpiScope(Action action) => action();
            public void AddHost(IDesignerHost host) { }
            public void RemoveHost(IDesignerHost host) { }
            public void UpdateCommandUI(bool immediateUpdate) { }
            public string Version => "1";
            public void OutputWindow(ArrayList errors) { }
            public GrapeCity.ActiveReports.Viewer.Win.Theming.IThemeManager ThemeManager => null;
            public IComponent[] FilterSelectableComponents(IEnumerable<IComponent> allComponents, bool isFPL) => allComponents.ToArray();
            public void ReloadActiveDocument() { }
            public List<ReferenceInfo> FindReferencedAssemblies() => new List<ReferenceInfo>();
            public IList<string> GetClasses(string assemblyPath) => new List<string>();
            public IList<string> GetClassProperties(string assemblyPath, string fullClassName) => new List<string>();
            public IList<ConnectionStringSettings> GetConnectionStringSettings() => new List<ConnectionStringSettings>();
            public void RegisterDataProvider(object project, string name, string displayName, string type) { }
        }

        /// <summary>The step the driver last began (named when a test's thread hangs).</summary>
        private static volatile string _progress = "the start";

        /// <summary>Runs a test's windows on a thread of their own (STA), as ViewerControlTests does.</summary>
        private static void OnUiThread(Action body)
        {
            Exception error = null;
            var thread = new System.Threading.Thread(() =>
            {
                // Mono's WinForms posts the awaits' continuations of every thread to one control, made on the process's
                // first UI thread (another test's, ended): this thread's control takes its place while the test runs.
                var marshal = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
                var previous = marshal?.GetValue(null);
                try
                {
                    var control = new Control();
                    if (control.Handle != IntPtr.Zero)
                        marshal?.SetValue(null, control);
                    body();
                }
                catch (Exception e) { error = e; }
                finally { marshal?.SetValue(null, previous); }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)), "the wizard's thread hung at " + _progress);
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>The shown form of the given type on this test's thread.</summary>
        private static Form Open(string type) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == type && f.Visible && !f.InvokeRequired);

        private static Button Button(Form form, string caption) => Descendants(form).OfType<Button>().First(b => b.Text.StartsWith(caption));

        /// <summary>A click on a card's label (the card's children hand their clicks to it).</summary>
        private static void Click(Control control)
            => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>A button pressed after the step returns, as a user's click comes from the message loop.</summary>
        private static void Press(Form form, string caption) => form.BeginInvoke((Action)(() => Button(form, caption).PerformClick()));

        /// <summary>The new report wizard's card of a report type (its caption label).</summary>
        private static Control Card(Form wizard, string reportType)
            => Descendants(wizard).First(c => c.AccessibleName == reportType).Controls[0].Controls.OfType<Label>().First();

        /// <summary>
        /// Runs <paramref name="run"/> (which shows the wizard modally) while a timer plays the user's steps in order; a step
        /// returns false while what it waits for is not there yet. Fails if a step is left when the wizard returns.
        /// </summary>
        private static T Drive<T>(Func<T> run, params Func<bool>[] steps)
        {
            int next = 0;
            Exception error = null;
            var timer = new Timer { Interval = 200 };
            var due = DateTime.UtcNow.AddMinutes(1);
            timer.Tick += (s, e) =>
            {
                if (next >= steps.Length || error != null)
                    return;
                try
                {
                    _progress = "step " + next;
                    if (steps[next]())
                    {
                        next++;
                        due = DateTime.UtcNow.AddMinutes(1);
                    }
                    else if (DateTime.UtcNow > due)
                        throw new TimeoutException("step " + next + " waited a minute; open: " + string.Join(", ", Application.OpenForms.Cast<Form>()
                            .Where(f => !f.InvokeRequired).Select(f => f.GetType().Name + " '" + f.Text + "' " + string.Join("/", Descendants(f).Select(c => c.GetType().Name).Where(n => n.EndsWith("Page"))))));
                }
                catch (Exception x)
                {
                    error = x;
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                        f.Close();
                }
            };
            timer.Start();
            try
            {
                var result = run();
                if (error != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                Assert.Equal(steps.Length, next);
                return result;
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>The template wizard's call, with the settings Visual Studio passes a C# project's item template.</summary>
        private static object CreateReportUsingWizard()
        {
            var helper = typeof(IPackageService).Assembly.GetType("GrapeCity.ActiveReports.VisualStudio.Wizard.WizardHelper");
            var create = helper.GetMethods().Single(m => m.Name == "CreateReportUsingWizard" && m.GetParameters().Length == 2);
            var settings = new NameValueCollection { { "$projecttype$", "CSharp" }, { "$solutiondirectory$", AppDomain.CurrentDomain.BaseDirectory } };
            try
            {
                return create.Invoke(null, new object[] { new Package(), settings });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        [Fact]
        public void SectionReportFromTheItemWizardTakesTheDataSourceChosenInItsDialog() => OnUiThread(() =>
        {
            var connection = "path=" + Csv + ";hasheaders=True;columnsseparator=,";
            (System.Drawing.Rectangle Client, System.Drawing.Rectangle Tabs, System.Drawing.Rectangle Buttons) dialogLayout = default;
            (System.Drawing.Rectangle Client, System.Drawing.Rectangle Label, System.Drawing.Rectangle Box) csvLayout = default;
            var report = Drive(CreateReportUsingWizard,
                () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Section")); return true; },
                () => { Press(Open("DataBindingWizard"), "Finish"); return true; },
                () =>
                {
                    var d = Open("DatasourceDialog");
                    if (d == null) return false;
                    var tabs = Descendants(d).OfType<TabControl>().Single();
                    var buttons = Descendants(d).Single(c => c.Name == "buttonsPanel");
                    dialogLayout = (d.ClientRectangle, tabs.Bounds, buttons.Bounds);
                    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Name == "csvPage");
                    var box = Descendants(d).OfType<TextBox>().Single(t => t.Name == "_tbConnectionString");
                    csvLayout = (box.Parent.ClientRectangle, Descendants(d).Single(c => c.Name == "_lblConnectionString").Bounds, box.Bounds);
                    box.Text = connection;
                    Press(d, "OK");
                    return true;
                });
            var section = Assert.IsType<SectionReport>(report);
            Assert.Equal(new[] { "PageHeader", "Detail", "PageFooter" }, section.Sections.Cast<GrapeCity.ActiveReports.SectionReportModel.Section>().Select(s => s.Type.ToString()));
            Assert.Equal(connection, Assert.IsType<CsvDataSource>(section.DataSource).ConnectionString);
            // The data source dialog's tabs fill it above its OK and Cancel row.
            Assert.Equal(dialogLayout.Client.Width, dialogLayout.Tabs.Width + dialogLayout.Tabs.Left * 2);
            Assert.True(dialogLayout.Tabs.Bottom <= dialogLayout.Buttons.Top && dialogLayout.Buttons.Bottom <= dialogLayout.Client.Bottom && dialogLayout.Tabs.Height > dialogLayout.Client.Height / 2, dialogLayout.ToString());
            // Its CSV tab's connection string box fills the tab below its label.
            Assert.True(csvLayout.Box.Top >= csvLayout.Label.Bottom && csvLayout.Box.Height > csvLayout.Client.Height / 2 && csvLayout.Box.Width > csvLayout.Client.Width * 3 / 4, csvLayout.ToString());
        });

        /// <summary>The wizard's page of the given view type, once it is shown.</summary>
        private static Control Page(Form wizard, string type) => wizard == null ? null : Descendants(wizard).FirstOrDefault(c => c.GetType().Name == type);

        /// <summary>A page report's steps from the wizard's first page to the CSV data set page over <paramref name="csv"/>.</summary>
        private static IEnumerable<Func<bool>> ToCsvDataSetPage(string csv) => new Func<bool>[]
        {
            () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Page")); Press(w, "Next"); return true; },
            () => { var w = Open("DataBindingWizard"); if (Page(w, "CommonPageSettingsPage") == null) return false; Press(w, "Next"); return true; },
            () =>
            {
                var w = Open("DataBindingWizard");
                var page = Page(w, "DataSourcePage");
                if (page == null) return false;
                Click(Descendants(page).Single(c => c.Name == "_titleLabel" && c.Text.StartsWith("CSV")));
                Press(w, "Next");
                return true;
            },
            () =>
            {
                var w = Open("DataBindingWizard");
                var page = Page(w, "CsvCreateConnectionPage");
                if (page == null) return false;
                Descendants(page).OfType<TextBox>().Single(t => t.Name == "DefaultFocus").Text = csv;
                Press(w, "Next");
                return true;
            }
        };

        [Fact]
        public void PageReportFromTheItemWizardTakesItsPageSettings() => OnUiThread(() =>
        {
            string[] captions = null;
            int[] captionPixels = null;
            var report = Drive(CreateReportUsingWizard,
                () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Page")); Press(w, "Next"); return true; },
                () =>
                {
                    var w = Open("DataBindingWizard");
                    var page = Page(w, "CommonPageSettingsPage");
                    if (page == null) return false;
                    captions = Descendants(w).OfType<Button>().Where(b => b.Visible).Select(b => b.Text).ToArray();
                    w.Refresh();
                    captionPixels = Descendants(w).OfType<Button>().Where(b => b.Visible).Select(b => ViewerControlTests.ButtonPixels(b).Text).ToArray();
                    Descendants(page).OfType<RadioButton>().Single(r => r.Text.StartsWith("Landscape")).Checked = true;
                    Press(w, "Finish");
                    return true;
                });
            var rdl = System.Xml.Linq.XDocument.Parse(Assert.IsType<PageReport>(report).ToRdlString()).Descendants().ToList();
            // A fixed page report with no data, its page turned to landscape.
            Assert.Equal("Landscape", rdl.Single(e => e.Name.LocalName == "PaperOrientation").Value);
            Assert.Equal("27.9cm", rdl.Single(e => e.Name.LocalName == "Page").Elements().Single(e => e.Name.LocalName == "Width").Value);
            Assert.DoesNotContain(rdl, e => e.Name.LocalName == "DataSource");
            // The wizard's buttons read their captions and show them (in their text colour, on the screen).
            Assert.Equal(new[] { "Back", "Next", "Finish", "Cancel" }, captions);
            Assert.All(captionPixels, n => Assert.True(n > 10, string.Join(", ", captionPixels) + " caption pixels"));
        });

        // The page settings step's Landscape then Portrait: the page turns back to the letter paper's portrait sizes.
        [Fact]
        public void PageSettingsPortraitAfterLandscapeTurnsThePageBack() => OnUiThread(() =>
        {
            var report = Drive(CreateReportUsingWizard,
                () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Page")); Press(w, "Next"); return true; },
                () =>
                {
                    var w = Open("DataBindingWizard");
                    var page = Page(w, "CommonPageSettingsPage");
                    if (page == null) return false;
                    Descendants(page).OfType<RadioButton>().Single(r => r.Text.StartsWith("Landscape")).Checked = true;
                    Descendants(page).OfType<RadioButton>().Single(r => r.Text.StartsWith("Portrait")).Checked = true;
                    Press(w, "Finish");
                    return true;
                });
            var rdl = System.Xml.Linq.XDocument.Parse(Assert.IsType<PageReport>(report).ToRdlString()).Descendants().ToList();
            Assert.Equal("Portrait", rdl.Single(e => e.Name.LocalName == "PaperOrientation").Value);
            Assert.Equal("21.6cm", rdl.Single(e => e.Name.LocalName == "Page").Elements().Single(e => e.Name.LocalName == "Width").Value);
        });

        [Fact]
        public void CsvStepRefusesAMissingFileAndCancelGivesNoReport() => OnUiThread(() =>
        {
            bool nextWithoutPath = true;
            string error = null;
            (string Text, System.Drawing.Size Needs, System.Drawing.Size Room) detailsButton = default;
            var report = Drive(CreateReportUsingWizard,
                () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Page")); Press(w, "Next"); return true; },
                () => { var w = Open("DataBindingWizard"); if (Page(w, "CommonPageSettingsPage") == null) return false; Press(w, "Next"); return true; },
                () =>
                {
                    var w = Open("DataBindingWizard");
                    var page = Page(w, "DataSourcePage");
                    if (page == null) return false;
                    Click(Descendants(page).Single(c => c.Name == "_titleLabel" && c.Text.StartsWith("CSV")));
                    Press(w, "Next");
                    return true;
                },
                () =>
                {
                    var w = Open("DataBindingWizard");
                    var page = Page(w, "CsvCreateConnectionPage");
                    if (page == null) return false;
                    nextWithoutPath = Button(w, "Next").Enabled;
                    Descendants(page).OfType<TextBox>().Single(t => t.Name == "DefaultFocus").Text = Path.Combine(Path.GetDirectoryName(Csv), "missing.csv");
                    Press(w, "Next");
                    return true;
                },
                () =>
                {
                    var e = Open("ErrorForm");
                    if (e == null) return false;
                    error = string.Join("|", Descendants(e).Where(c => c is Label || c is TextBox).Select(c => c.Text));
                    var details = Descendants(e).OfType<Button>().Single(b => b.Text.EndsWith(">>"));
                    detailsButton = (details.Text, TextRenderer.MeasureText(details.Text, details.Font), details.ClientSize - details.Padding.Size);
                    e.Close();
                    return true;
                },
                () =>
                {
                    var w = Open("DataBindingWizard");
                    if (Open("ErrorForm") != null || Page(w, "CsvCreateConnectionPage") == null) return false;
                    Press(w, "Cancel");
                    return true;
                });
            Assert.False(nextWithoutPath);
            Assert.Equal("Connection error|CSV file not found.", error);
            // The popup's details button shows its caption on one line inside it.
            Assert.True(detailsButton.Needs.Width <= detailsButton.Room.Width && detailsButton.Needs.Height <= detailsButton.Room.Height, detailsButton.ToString());
            Assert.Null(report);
        });

        // A delimited CSV through the page report's CSV steps: the data set page shows the file's columns whole, and Finish
        // gives a page report whose data set reads them.
        [Fact]
        public void PageReportOverADelimitedCsvTakesItsColumnsWhole() => OnUiThread(() =>
        {
            // The file as Windows writes it (the connection page's default row separator).
            var csv = Path.Combine(Path.GetTempPath(), "cars-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(csv, File.ReadAllText(Csv).Replace("\n", "\r\n"));
            string preview = null, error = null;
            // A refused Finish shows an error box over the wizard: it is noted, closed, and the wizard cancelled.
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                var box = Open("ErrorForm");
                if (box == null) return;
                error = string.Join("|", Descendants(box).Where(c => c is Label || c is TextBox).Select(c => c.Text));
                box.Close();
                Press(Open("DataBindingWizard"), "Cancel");
            };
            closer.Start();
            var report = Drive(CreateReportUsingWizard, ToCsvDataSetPage(csv).Concat(new Func<bool>[]
            {
                () =>
                {
                    var w = Open("DataBindingWizard");
                    var page = Page(w, "CsvCreateDataSetPage");
                    if (page == null || !Button(w, "Finish").Enabled) return false;
                    var grid = Descendants(page).OfType<DataGridView>().Single(g => g.Name == "dataGridViewPreview");
                    preview = string.Join("|", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText + "=" + grid.Rows[0].Cells[c.Index].FormattedValue));
                    Press(w, "Finish");
                    return true;
                }
            }).ToArray());
            closer.Dispose();
            try
            {
                Assert.Null(error);
                Assert.Equal("model=A001|type=Sedan|seats=5", preview);
                var rdl = System.Xml.Linq.XDocument.Parse(Assert.IsType<PageReport>(report).ToRdlString()).Descendants().ToList();
                Assert.Equal(new[] { "model", "type", "seats" }, rdl.Where(e => e.Name.LocalName == "DataField").Select(e => e.Value));
                var connection = rdl.Single(e => e.Name.LocalName == "ConnectString").Value;
                Assert.DoesNotContain("[", connection);
                using (var reader = new GrapeCity.BI.Data.DataProviders.Csv.CsvDataReader(connection, File.OpenRead))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(new object[] { "A001", "Sedan", 5 }, new[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
                }
            }
            finally
            {
                File.Delete(csv);
            }
        });

        // A delimited CSV whose text field is quoted in double quotes and holds the separator: the data set page shows
        // the field whole (the connection page's default qualifier).
        [Fact]
        public void CsvDataSetPageKeepsADoubleQuotedFieldWhole() => OnUiThread(() =>
        {
            var csv = Path.Combine(Path.GetTempPath(), "cars-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(csv, "model,type,seats\r\nA001,\"Sedan, 4 doors\",5\r\n");
            string preview = null;
            try
            {
                Drive(CreateReportUsingWizard, ToCsvDataSetPage(csv).Concat(new Func<bool>[]
                {
                    () =>
                    {
                        var w = Open("DataBindingWizard");
                        var page = Page(w, "CsvCreateDataSetPage");
                        if (page == null || !Button(w, "Finish").Enabled) return false;
                        var grid = Descendants(page).OfType<DataGridView>().Single(g => g.Name == "dataGridViewPreview");
                        preview = string.Join("|", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText + "=" + grid.Rows[0].Cells[c.Index].FormattedValue));
                        Press(w, "Cancel");
                        return true;
                    }
                }).ToArray());
                Assert.Equal("model=A001|type=Sedan, 4 doors|seats=5", preview);
            }
            finally
            {
                File.Delete(csv);
            }
        });

        // The Table route past its columns step: the colours step renders its preview in the machine's fonts (no "Arial"
        // here), and Finish gives a table whose header and detail cells are the chosen fields over the CSV's data set.
        [Fact]
        public void PageReportThroughTheTableRouteHoldsATableOfTheChosenFields() => OnUiThread(() =>
        {
            // The copy keeps the file's name, which names the data set.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"))).FullName;
            var csv = Path.Combine(folder, "cars.csv");
            File.WriteAllText(csv, File.ReadAllText(Csv).Replace("\n", "\r\n"));
            Func<string, Func<bool>> next = type => () =>
            {
                var w = Open("DataBindingWizard");
                if (Page(w, type) == null || !Button(w, "Next").Enabled) return false;
                Press(w, "Next");
                return true;
            };
            try
            {
                var report = Drive(CreateReportUsingWizard, ToCsvDataSetPage(csv).Concat(new[]
                {
                    next("CsvCreateDataSetPage"),
                    next("AddDataRegionPage"),
                    () =>
                    {
                        var page = Page(Open("DataBindingWizard"), "FieldsPage");
                        if (page == null) return false;
                        Descendants(page).OfType<CheckedListBox>().Single().SetItemChecked(0, true);
                        return true;
                    },
                    next("FieldsPage"),
                    next("TableGroupingControl"),
                    next("TableColumnsControl"),
                    () =>
                    {
                        var w = Open("DataBindingWizard");
                        if (Page(w, "ReportColorsPage") == null || !Button(w, "Finish").Enabled) return false;
                        Press(w, "Finish");
                        return true;
                    }
                }).ToArray());
                var rdl = System.Xml.Linq.XDocument.Parse(Assert.IsType<PageReport>(report).ToRdlString()).Descendants().ToList();
                var table = rdl.Single(e => e.Name.LocalName == "Table");
                // The data set's name over the column captions, a detail row of the fields, and an empty footer row.
                Assert.Equal(new[] { "Cars", "Model", "Type", "Seats", "=Fields!model.Value", "=Fields!type.Value", "=Fields!seats.Value", "", "", "" },
                    table.Descendants().Where(e => e.Name.LocalName == "Value").Select(e => e.Value));
                Assert.Equal(rdl.Single(e => e.Name.LocalName == "DataSet").Attribute("Name").Value, table.Elements().Single(e => e.Name.LocalName == "DataSetName").Value);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        });

        // The Tablix route's values step: a value added on a text field offers Count alone; its field turned to the number
        // field offers that field's aggregates with Sum chosen, back to the text field Count again, and Finish gives a
        // value cell summing the number field.
        [Fact]
        public void TablixValueTurnedToANumberFieldOffersItsAggregatesAndSumsIt() => OnUiThread(() =>
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"))).FullName;
            var csv = Path.Combine(folder, "cars.csv");
            File.WriteAllText(csv, File.ReadAllText(Csv).Replace("\n", "\r\n"));
            Func<string, Func<bool>> next = type => () =>
            {
                var w = Open("DataBindingWizard");
                if (Page(w, type) == null || !Button(w, "Next").Enabled) return false;
                Press(w, "Next");
                return true;
            };
            var aggregates = new List<string>();
            try
            {
                var report = Drive(CreateReportUsingWizard, ToCsvDataSetPage(csv).Concat(new[]
                {
                    next("CsvCreateDataSetPage"),
                    () =>
                    {
                        var w = Open("DataBindingWizard");
                        if (Page(w, "AddDataRegionPage") == null) return false;
                        Click(Card(w, "Tablix"));
                        Press(w, "Next");
                        return true;
                    },
                    () =>
                    {
                        var page = Page(Open("DataBindingWizard"), "FieldsPage");
                        if (page == null) return false;
                        var fields = Descendants(page).OfType<CheckedListBox>().Single();
                        for (int i = 0; i < fields.Items.Count; i++)
                            fields.SetItemChecked(i, true);
                        return true;
                    },
                    next("FieldsPage"),
                    () =>
                    {
                        var w = Open("DataBindingWizard");
                        if (Page(w, "TablixRowGroupingControl") == null) return false;
                        Button(w, "Add").PerformClick();
                        return true;
                    },
                    next("TablixRowGroupingControl"),
                    next("TablixColumnGroupingControl"),
                    () =>
                    {
                        var w = Open("DataBindingWizard");
                        if (Page(w, "TablixValuesControl") == null) return false;
                        Button(w, "Add").PerformClick();
                        return true;
                    },
                    () =>
                    {
                        // The value's boxes: its field, aggregate, format and display.
                        var combos = Descendants(Page(Open("DataBindingWizard"), "TablixValuesControl")).OfType<ComboBox>().ToArray();
                        if (combos[0].SelectedItem == null) return false;
                        Func<string> offered = () => combos[0].SelectedItem + ": " + string.Join(",", combos[1].Items.Cast<object>()) + " / " + combos[1].SelectedItem;
                        aggregates.Add(offered());
                        combos[0].SelectedItem = "seats";
                        aggregates.Add(offered());
                        combos[0].SelectedItem = "model";
                        aggregates.Add(offered());
                        combos[0].SelectedItem = "seats";
                        return true;
                    },
                    next("TablixValuesControl"),
                    () =>
                    {
                        var w = Open("DataBindingWizard");
                        if (Page(w, "ReportColorsPage") == null || !Button(w, "Finish").Enabled) return false;
                        Press(w, "Finish");
                        return true;
                    }
                }).ToArray());
                // The aggregates by the names the wizard shows.
                Assert.Equal(new[]
                {
                    "model: Aggregate type count / Aggregate type count",
                    "seats: Aggregate type count,Aggregate type sum,Aggregate type average,Aggregate type min,Aggregate type max / Aggregate type sum",
                    "model: Aggregate type count / Aggregate type count"
                }, aggregates);
                var rdl = System.Xml.Linq.XDocument.Parse(Assert.IsType<PageReport>(report).ToRdlString()).Descendants().ToList();
                var tablix = rdl.Single(e => e.Name.LocalName == "Tablix");
                // The value cells, of the group's row and of its total row, sum the number field.
                Assert.Equal(new[] { "=Sum(Fields!seats.Value)", "=Sum(Fields!seats.Value)" },
                    tablix.Descendants().Where(e => e.Name.LocalName == "TablixCell").Select(c => c.Descendants().Single(e => e.Name.LocalName == "Value").Value));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        });

        [Fact]
        public void DesignersNewReportRunsTheWizardAndOpensItsReport() => OnUiThread(() =>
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
            Designer designer;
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
            using (var form = new Form { Size = new System.Drawing.Size(1000, 700) })
            {
                designer.Dock = DockStyle.Fill;
                form.Controls.Add(designer);
                form.Show();
                Application.DoEvents();
                Assert.Equal(DesignerReportType.RdlMultiSection, designer.ReportType);
                Drive(() => { designer.ExecuteAction(DesignerAction.NewReport, null); return true; },
                    () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Page")); Press(w, "Finish"); return true; });
                Assert.Equal(DesignerReportType.Page, designer.ReportType);
                Assert.IsType<PageReport>(designer.Report);
            }
        });

        // The designer's table wizard from its menu (OpenTableWizard) on the fixed page report its New Report makes over a CSV:
        // Finish puts the table on the page, not in the body beside the fixed page.
        [Fact]
        public void TableWizardOnAFixedPageReportPutsItsTableOnThePage() => OnUiThread(() =>
        {
            var csv = Path.Combine(Path.GetTempPath(), "cars-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(csv, File.ReadAllText(Csv).Replace("\n", "\r\n"));
            Func<string, string, Func<bool>> press = (type, caption) => () =>
            {
                var w = Open("DataBindingWizard");
                if (Page(w, type) == null || !Button(w, caption).Enabled) return false;
                Press(w, caption);
                return true;
            };
            using (var form = new Form { Size = new System.Drawing.Size(1000, 700) })
            {
                var designer = PagedesTests.Open(form, null);
                Drive(() => { designer.ExecuteAction(DesignerAction.NewReport, null); return true; },
                    ToCsvDataSetPage(csv).Concat(new[] { press("CsvCreateDataSetPage", "Finish") }).ToArray());
                Drive(() => { designer.ExecuteAction(DesignerAction.OpenTableWizard, null); return true; },
                    () =>
                    {
                        var page = Page(Open("DataBindingWizard"), "FieldsPage");
                        if (page == null) return false;
                        Descendants(page).OfType<CheckedListBox>().Single().SetItemChecked(0, true);
                        return true;
                    },
                    press("FieldsPage", "Next"), press("TableGroupingControl", "Next"), press("TableColumnsControl", "Next"), press("ReportColorsPage", "Finish"));
                var body = ((PageReport)designer.Report).Report.ReportSections.Single().Body;
                Assert.Equal(new[] { "FixedPage1" }, body.ReportItems.Select(i => i.Name));
                Assert.Equal(new[] { "Table1" }, body.ReportItems.OfType<GrapeCity.ActiveReports.PageReportModel.FixedPage>().Single().Pages[0].ReportItems.Select(i => i.Name));
            }
            File.Delete(csv);
        });

        /// <summary>
        /// A text box from the toolbox on the fixed page of the page report the designer's New Report makes: picked, it
        /// lands on the page at the corner inside its margins; dropped (the page designer's add at a place, what a drop ends in), at the place.
        /// </summary>
        [Fact]
        public void TextBoxFromTheToolboxLandsOnTheNewPageReportsFixedPage() => OnUiThread(() =>
        {
            using (var form = new Form { Size = new System.Drawing.Size(1000, 700) })
            {
                var designer = PagedesTests.Open(form, null);
                Drive(() => { designer.ExecuteAction(DesignerAction.NewReport, null); return true; },
                    () => { var w = Open("DataBindingWizard"); if (w == null) return false; Click(Card(w, "Page")); Press(w, "Finish"); return true; });
                var host = PagedesTests.Host(designer);
                var fixedPage = ((PageReport)designer.Report).Report.ReportSections[0].Body.ReportItems.OfType<ActiveReports.PageReportModel.FixedPage>().Single();
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(typeof(ActiveReports.PageReportModel.TextBox)));
                ((CompositeReportItemDesignerBase)host.GetDesigner(fixedPage)).Add(typeof(ActiveReports.PageReportModel.TextBox), new DesignPoint("2in", "3in"), DesignSize.Empty);
                Assert.Equal(new[] { (0f, 0f), (2880f, 4320f) }, fixedPage.Pages[0].ReportItems.OfType<ActiveReports.PageReportModel.TextBox>().Select(t => (t.Left.ToTwips(), t.Top.ToTwips())));
            }
        });

        /// <summary>
        /// The checked list box that the wizards' control factories make (the fields page's list of fields) fills its
        /// cell: docked to fill, as the anchor set with it leaves it.
        /// </summary>
        [Theory]
        [InlineData("GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataWizardUiFactory")]
        [InlineData("GrapeCity.ActiveReports.Design.Win.Internal.DesignControlFactory")]
        [InlineData("GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory")]
        public void CheckedListBoxOfTheWizardFactoriesFillsItsCell(string factory) => OnUiThread(() =>
        {
            var create = typeof(ActiveReports.PageReportModel.Tablix).Assembly.GetType(factory, true).GetMethod("CheckedListBox", new[] { typeof(bool), typeof(bool) });
            using (var list = (CheckedListBox)create.Invoke(null, new object[] { true, true }))
                Assert.Equal(DockStyle.Fill, list.Dock);
        });

        /// <summary>
        /// The colours step's preview saves a tablix's styles and puts them back before each colour scheme: a body cell
        /// under a column group's total comes back with its own formatting.
        /// </summary>
        [Fact]
        public void SavedTablixStylesBringBackTheColumnTotalsCells()
        {
            ActiveReports.PageReportModel.TablixCell Cell(string color) => new ActiveReports.PageReportModel.TablixCell { CellContents = new ActiveReports.PageReportModel.CellContents
                { ReportItem = new ActiveReports.PageReportModel.TextBox { Style = new ActiveReports.PageReportModel.Style { Color = color } } } };
            ActiveReports.PageReportModel.TablixMember Member(ActiveReports.PageReportModel.Grouping grouping, bool header) => new ActiveReports.PageReportModel.TablixMember { Grouping = grouping,
                TablixHeader = header ? new ActiveReports.PageReportModel.TablixHeader { CellContents = Cell("Black").CellContents } : null };
            var tablix = new ActiveReports.PageReportModel.Tablix();
            var row = new ActiveReports.PageReportModel.TablixRow();
            row.TablixCells.Add(Cell("Blue"));
            row.TablixCells.Add(Cell("Red"));
            tablix.TablixBody.TablixRows.Add(row);
            var region = Member(new ActiveReports.PageReportModel.Grouping { Name = "Region" }, true);
            region.TablixMembers.Add(Member(null, false));
            tablix.TablixColumnHierarchy.TablixMembers.Add(region);
            tablix.TablixColumnHierarchy.TablixMembers.Add(Member(null, true));
            tablix.TablixRowHierarchy.TablixMembers.Add(Member(null, false));

            var styleTree = typeof(ActiveReports.PageReportModel.Tablix).Assembly.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.StyleTree", true);
            var saved = styleTree.GetMethod("SaveStyles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { tablix });
            styleTree.GetMethod("RestoreStyles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { saved });
            Assert.Equal(new[] { "Blue", "Red" }, row.TablixCells.Select(c => c.CellContents.ReportItem.Style.Color.ToString()));
        }

        /// <summary>
        /// The wizard builds a data source's connection string with a parameter as an expression: an ampersand inside the
        /// typed text (a query string) stays as typed.
        /// </summary>
        [Fact]
        public void ConnectionStringWithAParameterKeepsItsAmpersands()
        {
            var library = typeof(ActiveReports.PageReportModel.Tablix).Assembly;
            var parameterType = library.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ParameterViewModel", true);
            var parameters = Array.CreateInstance(parameterType, 1);
            parameters.SetValue(Activator.CreateInstance(parameterType, true), 0);
            parameterType.GetProperty("Name").SetValue(parameters.GetValue(0), "Id");
            var builder = library.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common.ParametersExpressionBuilder", true);
            var instance = Activator.CreateInstance(builder, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { parameters }, null);
            var build = builder.GetMethod("BuildExpressionValue", new[] { typeof(string), builder.Assembly.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common.EncodingParameters", true) });
            var quotes = Enum.Parse(build.GetParameters()[1].ParameterType, "Quotes");
            var value = build.Invoke(instance, new[] { "jsondoc=http://host/api?a=1&b={Id}", quotes });
            Assert.Equal("=\"jsondoc=http://host/api?a=1&b=\" & Parameters!Id.Value", value.ToString());
        }

        /// <summary>
        /// A data source's connection string takes each parameter's testing value in place of its reference: a testing
        /// value that holds its own reference is put in once (the search began again at the start and found it forever).
        /// </summary>
        [Fact]
        public void TestingValueHoldingItsOwnReferenceIsPutInOnce()
        {
            var library = typeof(ActiveReports.PageReportModel.Tablix).Assembly;
            var itemType = library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ParameterItem", true);
            var item = Activator.CreateInstance(itemType);
            itemType.GetProperty("Name").SetValue(item, "P");
            itemType.GetProperty("TestingValue").SetValue(item, "Parameters!P.Value");
            var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            items.Add(item);
            var substitute = library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ParameterSubstitutor", true).GetMethod("SubstituteParameters",
                BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(Enterprise.Data.Expressions.ExpressionInfo), typeof(IEnumerable<>).MakeGenericType(itemType) }, null);
            var run = System.Threading.Tasks.Task.Run(() => substitute.Invoke(null, new object[] { Enterprise.Data.Expressions.ExpressionInfo.FromString("=Parameters!P.Value & \"x\""), items }));
            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the substitution does not end");
            Assert.Equal("=\"Parameters!P.Value\" & \"x\"", run.Result.ToString());
        }

        /// <summary>
        /// The colours step's preview saves a table's styles before each colour scheme: a table without a header saves
        /// its details cells' styles (the header cells were read from the missing header, which threw).
        /// </summary>
        [Fact]
        public void SavedStylesOfATableWithoutAHeaderHoldItsDetailsCells()
        {
            var text = new ActiveReports.PageReportModel.TextBox { Style = new ActiveReports.PageReportModel.Style { Color = "Blue" } };
            var cell = new ActiveReports.PageReportModel.TableCell();
            cell.ReportItems.Add(text);
            var row = new ActiveReports.PageReportModel.TableRow();
            row.TableCells.Add(cell);
            var table = new ActiveReports.PageReportModel.Table { Header = null };
            table.Details.TableRows.Add(row);

            var styleTree = typeof(ActiveReports.PageReportModel.Table).Assembly.GetType("GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.StyleTree", true);
            var saved = (IDictionary)styleTree.GetMethod("SaveStyles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { table });
            Assert.Equal("Blue", ((ActiveReports.PageReportModel.Style)saved[text]).Color.ToString());
        }
    }
}

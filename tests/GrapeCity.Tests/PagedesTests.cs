using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.PageReportModel;
using Xunit;
using Action = System.Action;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report designer (issue 17) as the Designer control joins it, on a shown form under Xvfb. The control is
    /// made through the chain the editor pane takes (its licence check runs, shows its dialog, closed here by a timer,
    /// under a design-time licence context), then driven as a user does: open, the toolbox,
    /// save, and the data set query check.
    /// </summary>
    public class PagedesTests
    {
        private static readonly Assembly Library = typeof(PageReport).Assembly;
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Runs a test's windows on a thread of their own (STA), as ViewerControlTests does.</summary>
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

        /// <summary>Closes, while the designer is made, the licence dialog its check shows, and runs the test's timed steps.</summary>
        private static Timer Watch(Func<Form, bool> onForm)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    if (form.GetType().Name == "LicenseDialog")
                        form.Close();
                    else if (onForm != null && onForm(form))
                        timer.Stop();
            };
            timer.Start();
            return timer;
        }

        /// <summary>The designer on a shown form, made as the editor pane makes it (the licence check runs, unlicensed).</summary>
        private static Designer Open(Form form, string file)
        {
            var closer = Watch(null);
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
            designer.Dock = DockStyle.Fill;
            form.Controls.Add(designer);
            form.Show();
            Pump();
            if (file != null)
                designer.LoadReport(new FileInfo(file));
            Pump();
            return designer;
        }

        private static string Copy(string name)
        {
            var folder = Path.Combine(Path.GetTempPath(), "PagedesTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(DataFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return Path.Combine(folder, name);
        }

        private static IDesignerHost Host(Designer designer) => (IDesignerHost)Get(designer, "DesignerHost");

        private static Report Definition(Designer designer) => ((PageReport)designer.Report).Report;

        /// <summary>The body and page header the designer edits (an opened report keeps them in its first section).</summary>
        private static Body Body(Designer designer) => Definition(designer).ReportSections.Count > 0 ? Definition(designer).ReportSections[0].Body : Definition(designer).Body;

        private static PageHeaderFooter Header(Designer designer) => Definition(designer).ReportSections.Count > 0 ? Definition(designer).ReportSections[0].Page.PageHeader : Definition(designer).PageHeader;

        private static ReportItem Item(Designer designer, string name) => Body(designer).ReportItems.Cast<ReportItem>().Single(i => i.Name == name);

        private static object Call(object target, string method, params object[] args)
        {
            for (var type = target as Type ?? target.GetType(); ; type = type.BaseType)
            {
                var found = type.GetMethods(Any | BindingFlags.DeclaredOnly).SingleOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (found != null)
                    return found.Invoke(target is Type ? null : target, args);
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

        [Fact]
        public void OpensRdlxAndShowsBodyHeaderAndItems() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var report = Definition(designer);
                Assert.Equal(new[] { "MakeBox", "PriceBox", "CarTable" }, Body(designer).ReportItems.Cast<ReportItem>().Select(i => i.Name));
                Assert.Equal("Title", Header(designer).ReportItems.Cast<ReportItem>().Single().Name);
                // The surface: the root designer is a shown control inside the designer, and each item has its designer.
                var host = Host(designer);
                var root = (Control)host.GetDesigner(host.RootComponent);
                Assert.True(root.Visible && root.IsHandleCreated);
                Assert.Same(designer, Enumerable.Repeat(root, 1).Select(c => { while (c != null && c != designer) c = c.Parent; return c; }).Single());
                foreach (var item in Body(designer).ReportItems.Cast<ReportItem>().Concat(Header(designer).ReportItems.Cast<ReportItem>()))
                    Assert.EndsWith("Designer", host.GetDesigner(item).GetType().Name);
            }
        });

        [Fact]
        public void AddsTableFromToolbox() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                var before = Body(designer).ReportItems.Count;

                // The toolbox's table tool, picked: the root designer adds a table to the body.
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(typeof(Table)));
                Pump();
                Assert.Single(Body(designer).ReportItems.OfType<Table>(), t => t.Name != "CarTable");
                Assert.Equal(before + 1, Body(designer).ReportItems.Count);
            }
        });

        [Fact]
        public void SavesRdlxAndLoadsTheSameItems() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var file = Copy("cars.rdlx");
                var designer = Open(form, file);
                var host = Host(designer);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox)));
                Pump();
                var names = Body(designer).ReportItems.Cast<ReportItem>().Select(i => i.Name).ToArray();
                Assert.Equal(4, names.Length);

                var saved = Path.Combine(Path.GetDirectoryName(file), "saved.rdlx");
                designer.SaveReport(new FileInfo(saved));
                designer.LoadReport(new FileInfo(saved));
                Pump();
                Assert.Equal(names, Body(designer).ReportItems.Cast<ReportItem>().Select(i => i.Name));
                Assert.Equal("Title", Header(designer).ReportItems.Cast<ReportItem>().Single().Name);
                Assert.Equal(2, ((Table)Item(designer, "CarTable")).TableColumns.Count);
            }
        });

        [Fact]
        public void RejectedQueryShowsTheDesignersMessage() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Copy("datasets.rdlx"));
                var resources = Library.GetType("GrapeCity.ActiveReports.Design.Resources.CommonResources", true);

                // A JSON data set whose path the provider rejects: the designer's query check says so in its own words.
                var report = Definition(designer);
                var dataSet = report.DataSets.Cast<DataSet>().Single(d => d.Query.DataSourceName == "JsonCars");
                dataSet.Query.CommandText = "$.cars[";
                var schema = Host(designer).GetService(Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.SchemaProvider", true));
                var validate = schema.GetType().GetMethods().Single(m => m.Name == "ValidateQuery" && m.GetParameters()[1].ParameterType == typeof(IDataSet));
                var outcome = validate.Invoke(schema, new object[] { report.DataSources.Cast<DataSource>().Single(s => s.Name == "JsonCars"), dataSet, null });
                Assert.Equal("Invalid", Get(outcome, "Result").ToString());
                Assert.StartsWith(((string)resources.GetProperty("ErrorExecutingQueryMessage", Any).GetValue(null)).Split('{')[0], (string)Get(outcome, "Message"));
            }
        });
    }
}

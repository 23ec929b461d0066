using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report designer's data jobs (issue 17 job 2) on a shown form under Xvfb. The designer control checks its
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

        private static IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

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
    }
}

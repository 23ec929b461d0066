using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.PageReportModel;
using Xunit;
using Action = System.Action;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page designer's context menus from its command table (CommonResources.PkgCmd), on the designer made
    /// behind its licence check as PagedesTests makes it. A menu is the one a right click gives: the table designer's UI
    /// context for the selection, the menu id ReportDesignerCommandHandler.GetMenuForContext gives for it (as
    /// CoreUIService.ShowContextMenu asks), built by the menu command service from the table into the strip it shows.
    /// </summary>
    public class PkgcmdTests
    {
        private static readonly Assembly Library = typeof(PageReport).Assembly;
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

        /// <summary>The designer on a shown form with cars.rdlx, made as the editor pane makes it (its licence dialog closed).</summary>
        private static IDesignerHost Open(Form form, out Table table)
        {
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList().ForEach(f => f.Close());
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
            designer.Dock = DockStyle.Fill;
            form.Controls.Add(designer);
            form.Show();
            Pump();
            designer.LoadReport(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.rdlx")));
            Pump();
            var report = ((PageReport)designer.Report).Report;
            table = (report.ReportSections.Count > 0 ? report.ReportSections[0].Body : report.Body).ReportItems.OfType<Table>().Single();
            return (IDesignerHost)typeof(Designer).GetProperty("DesignerHost", Any).GetValue(designer);
        }

        /// <summary>Selects a part of the table (a row handle or a cell) and builds the context menu a right click on it shows.</summary>
        private static ToolStripItem[] ContextMenu(IDesignerHost host, Table table, Func<object, object> part)
        {
            var grid = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner", true);
            var tableDesigner = host.GetDesigner(table);
            ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new[] { part(tableDesigner) }, SelectionTypes.Replace);
            Pump();
            var context = grid.GetMethod("GetUIContext").Invoke(tableDesigner, null);
            var menuId = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommandHandler", true)
                .GetMethod("GetMenuForContext", Any).Invoke(null, new[] { table, context });
            var menuService = host.GetService(typeof(IMenuCommandService));
            var strip = new ContextMenuStrip();
            menuService.GetType().GetMethod("BuildDdrContextMenu", Any).Invoke(menuService, new[] { menuId, strip.Items });
            return strip.Items.Cast<ToolStripItem>().ToArray();
        }

        private static string[] Texts(ToolStripItem[] items) => items.Where(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToArray();

        [Fact]
        public void TableRowMenuListsTheTablesCommandsAndInsertsARow() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var host = Open(form, out var table);
                var grid = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner", true);
                // The detail row's handle (the table's second row, under its header).
                var items = ContextMenu(host, table, designer => grid.GetMethod("GetComponentForRow").Invoke(designer, new object[] { 1 }));
                var texts = Texts(items);
                foreach (var command in new[] { "Insert Row Above", "Insert Row Below", "Delete Rows", "Insert Group...", "Table Header", "Table Footer" })
                    Assert.Contains(command, texts);
                Assert.True(items.OfType<ToolStripSeparator>().Count() >= 3);

                items.Single(i => i.Text == "Insert Row Below").PerformClick();
                Pump();
                Assert.Equal(2, table.Details.TableRows.Count);
                Assert.Equal(2, table.Details.TableRows[1].TableCells.Count);
            }
        });

        [Fact]
        public void TableCellMenuWithNothingOnTheClipboardDisablesPaste() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var host = Open(form, out var table);
                // A detail cell's text box: the cell menu, whose Paste asks the clipboard (Mono gives no data object).
                var items = ContextMenu(host, table, designer => table.Details.TableRows[0].TableCells[0].ReportItems[0]);
                Assert.Equal(new[] { "Cut", "Copy", "Paste", "Delete", "Merge Cells", "Split Cells" }, Texts(items).Where(t => new[] { "Cut", "Copy", "Paste", "Delete", "Merge Cells", "Split Cells" }.Contains(t)));
                Assert.False(items.Single(i => i.Text == "Paste").Enabled);
                Assert.DoesNotContain("Insert Row Below", Texts(items));
            }
        });
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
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
    /// The page report designer as the Designer control joins it, on a shown form under Xvfb. The control is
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

        /// <summary>
        /// The designer on a shown form, made as the editor pane makes it (the licence check runs, unlicensed), with a
        /// property grid or report explorer joined beside it where one is given.
        /// </summary>
        internal static Designer Open(Form form, string file, Control tool = null)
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
            if (tool != null)
            {
                tool.Dock = DockStyle.Right;
                tool.Width = 300;
                form.Controls.Add(tool);
                if (tool is PropertyGrid grid)
                    designer.PropertyGrid = grid;
                else
                    ((GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer)tool).ReportDesigner = designer;
            }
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

        internal static IDesignerHost Host(Designer designer) => (IDesignerHost)Get(designer, "DesignerHost");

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

        /// <summary>The property grid's entry of a property under its category, with the component selected in the designer.</summary>
        private static GridItem Entry(Designer designer, PropertyGrid grid, object component, string label, string category = null)
        {
            ((ISelectionService)Host(designer).GetService(typeof(ISelectionService))).SetSelectedComponents(new[] { component });
            Pump();
            var root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            return Entries(root).Single(g => g.Label == label && (category == null || g.Parent.Label == category));
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        private static IEnumerable<GridItem> Entries(GridItem item) => item.GridItems.Cast<GridItem>().SelectMany(g => new[] { g }.Concat(Entries(g)));

        private static IEnumerable<T> All<T>(Control control) => control.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(All<T>(c)));

        /// <summary>
        /// Runs an expression property's "Value Expression" entry, as the grid's drop-down runs it when picked: the
        /// designer's expression dialog opens (handled by <paramref name="onDialog"/>) and the edited value comes back.
        /// </summary>
        private static object EditExpression(GridItem entry, Action<Form> onDialog)
        {
            var editor = entry.PropertyDescriptor.GetEditor(typeof(UITypeEditor));
            var action = ((IEnumerable)Call(editor, "GetActions", entry, entry)).Cast<object>().First();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ExpressionForm" && f.Visible);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    onDialog(dialog);
                };
                timer.Start();
                return Call(action, "EditValue", entry, entry, entry.Value);
            }
        }

        private static void Press(Form dialog, DialogResult result) => All<Button>(dialog).Single(b => b.DialogResult == result).PerformClick();

        private static string Expression(Form dialog) => (string)dialog.GetType().GetProperty("Expression").GetValue(dialog);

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

        /// <summary>
        /// The design surface as its adorner window paints it: the page header's text box and the table's cells show
        /// their text inside their places (the sections took their window for none, so nothing but a selection was drawn).
        /// </summary>
        [Fact]
        public void DesignSurfacePaintsTheReportItems() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                var table = (Table)Item(designer, "CarTable");
                var behavior = Get(host.GetDesigner(table), "BehaviorService");
                var adorner = (Control)Get(behavior, "_adornerWindow");
                using (var shot = new System.Drawing.Bitmap(adorner.Width, adorner.Height))
                {
                    using (var g = System.Drawing.Graphics.FromImage(shot))
                        Call(adorner, "OnPaint", new PaintEventArgs(g, new System.Drawing.Rectangle(System.Drawing.Point.Empty, shot.Size)));
                    // The columns of dark (text) pixels inside an item's place.
                    int InkWidth(ReportItem item)
                    {
                        var place = (System.Drawing.Rectangle)Call(behavior, "ControlRectInAdornerWindow", host.GetDesigner(item));
                        return Enumerable.Range(place.Left + 2, place.Width - 4).Count(x => Enumerable.Range(place.Top + 2, place.Height - 4)
                            .Any(y => { var p = shot.GetPixel(x, y); return p.R < 80 && p.G < 80 && p.B < 80; }));
                    }
                    Assert.True(InkWidth(Header(designer).ReportItems[0]) > 20);
                    Assert.True(InkWidth(table.Header.TableRows[0].TableCells[0].ReportItems[0]) > 20);
                    Assert.True(InkWidth(table.Details.TableRows[0].TableCells[1].ReportItems[0]) > 20);
                }
            }
        });

        /// <summary>
        /// A red rectangle and a red shape on a body with a green background image: the surface shows them red (the
        /// body's image was painted over their own fill, as if they were transparent).
        /// </summary>
        [Fact]
        public void OpaqueItemsOnABodyImageShowTheirOwnColour() => OnUiThread(() =>
        {
            string green;
            using (var image = new System.Drawing.Bitmap(16, 16))
            using (var stream = new MemoryStream())
            {
                using (var g = System.Drawing.Graphics.FromImage(image))
                    g.Clear(System.Drawing.Color.Lime);
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                green = Convert.ToBase64String(stream.ToArray());
            }
            var file = Copy("cars.rdlx");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">"
                + "<EmbeddedImages><EmbeddedImage Name=\"Green\"><MIMEType>image/png</MIMEType><ImageData>" + green + "</ImageData></EmbeddedImage></EmbeddedImages>"
                + "<Body><Height>2in</Height><Style><BackgroundImage><Source>Embedded</Source><Value>Green</Value><BackgroundRepeat>Repeat</BackgroundRepeat></BackgroundImage></Style><ReportItems>"
                + "<Rectangle Name=\"RedBox\"><Top>0.25in</Top><Left>0.5in</Left><Width>1in</Width><Height>0.5in</Height><Style><BackgroundColor>Red</BackgroundColor></Style></Rectangle>"
                + "<Shape Name=\"RedShape\"><Top>0.25in</Top><Left>2in</Left><Width>1in</Width><Height>0.5in</Height><Style><BackgroundColor>Red</BackgroundColor></Style></Shape>"
                + "</ReportItems></Body><Width>6.5in</Width></Report>");
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, file);
                var host = Host(designer);
                var behavior = Get(host.GetDesigner(Item(designer, "RedBox")), "BehaviorService");
                var adorner = (Control)Get(behavior, "_adornerWindow");
                Assert.NotNull(Get(host.GetDesigner(Body(designer)), "DesignBackgroundImage"));
                using (var shot = new System.Drawing.Bitmap(adorner.Width, adorner.Height))
                {
                    using (var g = System.Drawing.Graphics.FromImage(shot))
                        Call(adorner, "OnPaint", new PaintEventArgs(g, new System.Drawing.Rectangle(System.Drawing.Point.Empty, shot.Size)));
                    foreach (var name in new[] { "RedBox", "RedShape" })
                    {
                        var place = (System.Drawing.Rectangle)Call(behavior, "ControlRectInAdornerWindow", host.GetDesigner(Item(designer, name)));
                        Assert.Equal(System.Drawing.Color.Red.ToArgb(), shot.GetPixel(place.Left + place.Width / 2, place.Top + place.Height / 2).ToArgb());
                    }
                }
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

        /// <summary>
        /// A rectangle of the name of a table cell's text box, too wide for the cell, given to that cell: the designer
        /// says it cannot be done, and the cell keeps its text box, sited in the designer with its designer and value.
        /// </summary>
        [Fact]
        public void TableCellRefusingATooLargeItemOfItsItemsNameKeepsItsItem() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                var table = (Table)Item(designer, "CarTable");
                var tableDesigner = host.GetDesigner(table);
                var grid = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner", true);
                var cellItems = table.Details.TableRows[0].TableCells[1].ReportItems;
                var old = (TextBox)cellItems[0];
                var cell = ((IEnumerable)grid.GetProperty("Cells").GetValue(tableDesigner)).Cast<object>()
                    .Single(c => c != null && ((IDesigner)Get(c, "Designer")).Component == old);
                var wide = new GrapeCity.ActiveReports.PageReportModel.Container { Name = old.Name, Width = "1in", Height = "0.25in" };
                wide.ReportItems.Add(new TextBox { Name = "WideBox", Left = "5in", Width = "1in", Height = "0.25in" });
                string shown = null;
                var closer = Watch(f =>
                {
                    if (f.GetType().Name != "MessageBoxForm" || !f.Visible)
                        return false;
                    shown = f.Text;
                    f.Close();
                    return true;
                });
                bool assigned;
                try
                {
                    assigned = (bool)grid.GetMethod("AssignReportItemToCell").Invoke(tableDesigner, new object[] { wide, cell });
                }
                finally
                {
                    closer.Stop();
                }
                Assert.False(assigned);
                Assert.NotNull(shown);
                Assert.Same(old, cellItems.Cast<ReportItem>().Single());
                Assert.Equal("PriceCell", old.Site?.Name);
                Assert.Same(host.GetDesigner(old), Get(cell, "Designer"));
                Assert.Equal("=Fields!Price.Value", old.Value.ToString());
            }
        });

        /// <summary>
        /// A matrix from the toolbox: a static column added before the others (as a field dropped at a cell's left edge
        /// adds it) takes its width entry at its own place, so the columns after it keep theirs; and its Delete Row Group
        /// command run with no group index fails without leaving the designer in an open transaction.
        /// </summary>
        [Fact]
        public void MatrixColumnInsertKeepsWidthsAndGroupDeleteWithoutIndexEndsItsTransaction() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(typeof(Matrix)));
                Pump();
                var matrix = Body(designer).ReportItems.OfType<Matrix>().Single();
                var matrixDesigner = host.GetDesigner(matrix);
                var actions = ((IEnumerable)Get(matrixDesigner, "ActionLists")).Cast<object>().Single(l => l.GetType().Name == "MatrixActionList");
                Call(actions, "OnAddColumn", null, null);
                matrix.MatrixColumns[0].Width = "0.5in";
                matrix.MatrixColumns[1].Width = "0.75in";
                var empty = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
                Call(matrixDesigner, "InsertStaticColumn", 0, empty, -1, empty, string.Empty);
                Pump();
                // The last column takes what is left of the matrix width; the one after the new column keeps its 0.5in.
                Assert.Equal(3, matrix.MatrixColumns.Count);
                Assert.InRange(matrix.MatrixColumns[1].Width.ToTwips(), 710, 730);

                Call(actions, "OnDeleteDynamicRowGroup", null, null);
                Assert.False(host.InTransaction);
            }
        });

        /// <summary>
        /// A text box's smart panel page for interactive sort: its check box cleared, then checked again, brings the sort
        /// expression and scope the box had back.
        /// </summary>
        [Fact]
        public void InteractiveSortCheckedAgainKeepsItsExpression() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var box = (TextBox)Item(designer, "MakeBox");
                box.UserSort.SortExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=Fields!Make.Value");
                box.UserSort.SortExpressionScope = "CarList";
                var page = (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextBoxWizard+InteractiveSortPage", true),
                    Any, null, new[] { Host(designer).GetDesigner(box) }, null);
                var check = (System.Windows.Forms.CheckBox)Get(page, "_chkAddInteractiveSort");
                Assert.True(check.Checked);
                check.Checked = false;
                Assert.Equal("", box.UserSort.SortExpressionScope);
                check.Checked = true;
                Assert.Equal("=Fields!Make.Value", box.UserSort.SortExpression.ToString());
                Assert.Equal("CarList", box.UserSort.SortExpressionScope);
            }
        });

        /// <summary>
        /// The field Make dragged from the report explorer onto a new table's detail cell (the drag's enter, move and drop
        /// at the cell's place on the adorner window): the cell's text box takes the field's value, the table the data
        /// set, and the header cell above it the field's name.
        /// </summary>
        [Fact]
        public void FieldDraggedFromTheExplorerBindsATableCell() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var explorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), explorer);
                var host = Host(designer);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(typeof(Table)));
                Pump();
                var table = Body(designer).ReportItems.OfType<Table>().Single(t => t.Name != "CarTable");
                var cell = (TextBox)table.Details.TableRows[0].TableCells[0].ReportItems[0];

                var tree = All<Control>(explorer).First(c => c.GetType().Name == "ExplorerTreeControl");
                var nodes = ((TreeView)Get(tree, "treeView")).Nodes;
                for (var i = 0; i < 25 && !Nodes(nodes).Any(n => n.Text == "Make"); i++)
                    Pump(200);
                var data = (IDataObject)Call(Get(tree, "_model"), "GetItemDragnDropValue", Nodes(nodes).First(n => n.Text == "Make").Tag);
                var behavior = Get(host.GetDesigner(table), "BehaviorService");
                var adorner = (Control)Get(behavior, "_adornerWindow");
                var place = (System.Drawing.Rectangle)Call(behavior, "ControlRectInAdornerWindow", host.GetDesigner(cell));
                var at = adorner.PointToScreen(new System.Drawing.Point(place.X + place.Width / 2, place.Y + place.Height / 2));
                foreach (var (step, offset) in new[] { ("OnDragEnter", 3), ("OnDragOver", 0), ("OnDragDrop", 0) })
                    Call(adorner, step, new DragEventArgs(data, 1, at.X - offset, at.Y - offset, DragDropEffects.Copy, DragDropEffects.Copy));
                Pump();
                Assert.Equal("=Fields!Make.Value", cell.Value.ToString());
                Assert.Equal("CarList", table.DataSetName);
                Assert.Equal("Make", ((TextBox)table.Header.TableRows[0].TableCells[0].ReportItems[0]).Value.ToString());
            }
        });

        /// <summary>
        /// A banded list picked from the toolbox, then a text box picked with the list selected (it lands in a band): the report
        /// explorer lists the text box under the list (the explorer reads a banded list's items from its designer's band glyphs).
        /// </summary>
        [Fact]
        public void ExplorerListsTheItemsOfABandedList() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var explorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), explorer);
                var host = Host(designer);
                var toolbox = (IToolboxUser)host.GetDesigner(host.RootComponent);
                var selection = (ISelectionService)host.GetService(typeof(ISelectionService));
                selection.SetSelectedComponents(new object[0]);
                toolbox.ToolPicked(new ToolboxItem(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", true)));
                Pump();
                var list = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                selection.SetSelectedComponents(new[] { list });
                toolbox.ToolPicked(new ToolboxItem(typeof(TextBox)));
                Pump();
                var box = (TextBox)list.ReportItems.Cast<ReportItem>().Single();

                var nodes = ((TreeView)Get(All<Control>(explorer).First(c => c.GetType().Name == "ExplorerTreeControl"), "treeView")).Nodes;
                for (var i = 0; i < 25 && !Nodes(nodes).Any(n => n.Text == box.Name); i++)
                    Pump(200);
                Assert.Equal(new[] { box.Name }, Nodes(nodes).Single(n => n.Text == list.Name).Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        });

        /// <summary>
        /// A banded list's detail band with an apply-parameters action whose first parameter has no value and the default
        /// type (written as an empty element), written and read back: both parameters come back as they were.
        /// </summary>
        [Fact]
        public void BandedListBandReadsBackAnEmptyApplyParameter() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[0]);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", true)));
                Pump();
                var list = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                var band = Get(Get(host.GetDesigner(list), "BandedListComponent"), "Detail");
                var apply = new ApplyParametersAction();
                apply.Parameters.Add(new ApplyParameter { Name = "A", Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString });
                apply.Parameters.Add(new ApplyParameter { Name = "B", Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=1") });
                band.GetType().GetProperty("Action").SetValue(band, new GrapeCity.ActiveReports.PageReportModel.Action { ApplyParameters = apply });
                var text = new StringWriter();
                using (var writer = System.Xml.XmlWriter.Create(text, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                    Call(band, "WriteXml", writer);
                var reader = new System.Xml.XmlTextReader(new StringReader(text.ToString()));
                reader.MoveToContent();
                Call(band, "ReadXml", reader);
                var read = ((GrapeCity.ActiveReports.PageReportModel.Action)Get(band, "Action")).ApplyParameters.Parameters;
                Assert.Equal(new[] { "A:", "B:=1" }, read.Select(p => p.Name + ":" + p.Value));
            }
        });

        /// <summary>
        /// The property grid's Value editor on a text box opens the designer's expression dialog with the box's
        /// expression; the field Make picked in its tree (its helper grid shows what it holds for the field), Replace, OK:
        /// the box's value is the field.
        /// </summary>
        /// <summary>The page grid lists a text box's properties under readable categories and names.</summary>
        [Fact]
        public void PropertyGridShowsATextBoxsCategoriesAndPropertiesByName() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), grid);
                var box = (TextBox)Item(designer, "PriceBox");
                var root = Entry(designer, grid, box, "Location", "Layout");
                while (root.Parent != null)
                    root = root.Parent;
                var entries = Entries(root).ToList();
                var categories = entries.Where(g => g.GridItemType == GridItemType.Category).Select(g => g.Label).ToList();
                Assert.Contains("Data", categories);
                Assert.DoesNotContain(categories, c => c.StartsWith("Category"));
                var labels = entries.Where(g => g.GridItemType == GridItemType.Property).Select(g => g.Label).ToList();
                Assert.Contains("UserSort", labels);
                Assert.DoesNotContain(labels, l => l.StartsWith("Property"));
            }
        });

        /// <summary>A text box's descriptions in the page grid speak of the text box, not of a chart axis, an image or another item.</summary>
        [Fact]
        public void PropertyGridDescribesATextBoxsOwnProperties() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), grid);
                var box = Item(designer, "MakeBox");
                foreach (var label in new[] { "Unicode Bidi", "Calendar", "Direction", "Size", "CanGrow", "CanShrink", "Writing Mode" })
                    Assert.DoesNotMatch("x-axis|Image element|Data Visualization|histrop|Char ", Entry(designer, grid, box, label).PropertyDescriptor.Description);
            }
        });

        /// <summary>
        /// A text box's initial toggle state set to a member name in lower case, which the setter stores as it is, reads
        /// back as the state the report runs with, Expanded or Collapsed, instead of throwing.
        /// </summary>
        [Fact]
        public void InitialToggleStateInLowerCaseReadsBackAsItsState() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var box = (TextBox)Item(designer, "PriceBox");
                var boxDesigner = Host(designer).GetDesigner(box);
                var state = boxDesigner.GetType().GetProperty("InitialToggleState");
                state.SetValue(boxDesigner, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("expanded"));
                Assert.Equal("expanded", box.ToggleImage.InitialState.ToString());
                Assert.Equal("Expanded", state.GetValue(boxDesigner).ToString());
                state.SetValue(boxDesigner, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("collapsed"));
                Assert.Equal("Collapsed", state.GetValue(boxDesigner).ToString());
                state.SetValue(boxDesigner, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Expanded"));
                Assert.Equal("Expanded", state.GetValue(boxDesigner).ToString());
            }
        });

        /// <summary>The page designer's credentials dialog lays its prompt, user and password rows and buttons apart, the password hidden.</summary>
        [Fact]
        public void CredentialsDialogLaysItsRowsApart() => OnUiThread(() =>
        {
            var type = typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CredentialsDialog", true);
            using (var dialog = (Form)Activator.CreateInstance(type, "server1", "Enter the data source's credentials"))
            {
                dialog.Show();
                Pump();
                var parts = dialog.Controls.Cast<Control>().ToList();
                Assert.Equal(7, parts.Count);
                Assert.All(parts, c => Assert.True(dialog.ClientRectangle.Contains(c.Bounds) && c.Width > 0 && c.Height > 0, c.Name + " " + c.Bounds + " in " + dialog.ClientSize));
                foreach (var a in parts)
                    foreach (var b in parts.Where(b => b != a))
                        Assert.False(a.Bounds.IntersectsWith(b.Bounds), a.Name + " " + a.Bounds + " over " + b.Name + " " + b.Bounds);
                Assert.True(parts.OfType<System.Windows.Forms.TextBox>().Single(t => t.Name == "txtPassword").UseSystemPasswordChar);
            }
        });

        /// <summary>Each named child of the container has a place of its own inside it.</summary>
        private static void AssertLaidApart(Control parent, params string[] names)
        {
            var parts = names.Select(n => parent.Controls.Cast<Control>().Single(c => c.Name == n)).ToList();
            Assert.All(parts, c => Assert.True(parent.ClientRectangle.Contains(c.Bounds) && c.Width > 0 && c.Height > 0, c.Name + " " + c.Bounds + " in " + parent.ClientSize));
            foreach (var a in parts)
                foreach (var b in parts.Where(b => b != a))
                    Assert.False(a.Bounds.IntersectsWith(b.Bounds), a.Name + " " + a.Bounds + " over " + b.Name + " " + b.Bounds);
        }

        /// <summary>
        /// The style sheet editor, as the designer's style sheet command opens it (StyleSheetEditor2) and as the report
        /// explorer's embedded style sheets open it (StyleSheetEditorForm), on the opened report: the tool strip over the
        /// styles list with its add and remove buttons, the property grid beside it and OK and Cancel below, each apart.
        /// </summary>
        [Fact]
        public void StyleSheetEditorsLayTheirListGridAndButtonsApart() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1000, Height = 700 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var report = Definition(designer);
                foreach (var name in new[] { "StyleSheetEditor2", "StyleSheetEditorForm" })
                {
                    var type = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal." + name, true);
                    using (var editor = (Form)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { report, report.StyleSheetSource, report.StyleSheetValue }, null))
                    {
                        editor.Show();
                        Pump();
                        var main = editor.Controls.Cast<Control>().Single(c => c.Name == "panelMain");
                        AssertLaidApart(editor, "toolStrip", "panelMain");
                        AssertLaidApart(main, "panelStyles", "panelMiddle", "propertyGrid", "panelBottom");
                        AssertLaidApart(main.Controls["panelStyles"], "lbStyles", "panelStylesButtons");
                        AssertLaidApart(main.Controls["panelStyles"].Controls["panelStylesButtons"], "bAdd", "bDelete");
                        AssertLaidApart(main.Controls["panelBottom"], "bOk", "bCancel");
                        Assert.True(main.Controls["propertyGrid"].Width > 300, name + " grid " + main.Controls["propertyGrid"].Bounds);
                        editor.Close();
                    }
                }
            }
        });

        /// <summary>
        /// The flat designer's side panels: the group editor's tool panel beside its row and column groups, each a title
        /// bar over its view; the report explorer's add pop-up's buttons one under another; and the reports library tool
        /// window (the public ReportsLibrary a host places beside the designer), its tree filling it under its root node.
        /// </summary>
        [Fact]
        public void FlatDesignerGroupEditorAddPopupAndLibraryLayTheirPartsApart() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 900, Height = 500 })
            {
                var groups = new GrapeCity.ActiveReports.Design.GroupEditor.FlatGroupEditor();
                var add = (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerAddPanel", true),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null);
                var library = new GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibrary();
                groups.Dock = DockStyle.Left;
                library.Dock = DockStyle.Right;
                add.Location = new System.Drawing.Point(groups.Width + 10, 10);
                form.Controls.AddRange(new[] { groups, add, library });
                // Laid out unshown: under Mono the group editor's tool panel paints through User32's GetDCEx, which is not there.
                foreach (var control in new[] { form, groups, add, library })
                    control.PerformLayout();
                AssertLaidApart(groups, "toolPanel", "MainSplitContainer");
                var main = (SplitContainer)groups.Controls["MainSplitContainer"];
                foreach (var split in new[] { (SplitContainer)main.Panel1.Controls[0], (SplitContainer)main.Panel2.Controls[0] })
                {
                    // (bounds: an unshown splitter panel's Height reads 0 under Mono)
                    Assert.True(split.Panel1.Bounds.Height >= 20 && split.Panel2.Bounds.Height > split.Panel1.Bounds.Height, split.Name + " " + split.Panel1.Bounds + " / " + split.Panel2.Bounds);
                    AssertLaidApart(split.Panel1, split.Panel1.Controls.Cast<Control>().Select(c => c.Name).ToArray());
                }
                Assert.True(main.Panel1.Bounds.Width == main.Panel2.Bounds.Width && main.Panel1.Bounds.Height > 100 && main.Panel2.Bounds.Height > 100, main.Panel1.Bounds + " / " + main.Panel2.Bounds);
                AssertLaidApart(add, add.Controls.Cast<Control>().Select(c => c.Name).ToArray());
                Assert.Equal(7, add.Controls.Count);
                var tree = (TreeView)library.Controls[0].Controls["treeViewMain"];
                Assert.Equal(library.ClientRectangle, tree.Bounds);
                Assert.Equal("LibraryNode", tree.Nodes.Cast<TreeNode>().Single().Name);
            }
        });

        /// <summary>
        /// The theme editor (what the report's Themes page opens for a new or an edited theme) lays out its pages: each
        /// colour's label beside its picker and the four previews, the major and minor fonts' name, style and size
        /// columns over their lists with the preview (titled as the editor names them), the images' list beside its
        /// buttons, each apart; its constants page, shown, lists the theme's constants in a grid inside the page with no
        /// error, and a value changed and a constant added in the grid (its new row entered from the first row) are the
        /// theme's.
        /// </summary>
        [Fact]
        public void ThemeEditorPagesLayTheirControlsApart() => OnUiThread(() =>
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ThemeEditorDialog", true);
            var errors = new List<Exception>();
            System.Threading.ThreadExceptionEventHandler onError = (s, e) => errors.Add(e.Exception);
            Application.ThreadException += onError;
            using (var dialog = (Form)Activator.CreateInstance(type, Any, null, new object[] { null }, null))
            {
                var theme = (GrapeCity.ActiveReports.Rdl.Themes.Theme)Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.Utils", true).GetMethod("GetDefaultTheme").Invoke(null, new object[] { true });
                theme.ConstantsDictionary["Gap"] = new GrapeCity.ActiveReports.Rdl.Themes.ThemeConstant("Gap", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("1in"), "Between items");
                theme.ConstantsDictionary["Pen"] = new GrapeCity.ActiveReports.Rdl.Themes.ThemeConstant("Pen", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("1pt"), "Line width");
                type.GetProperty("Theme").SetValue(dialog, theme);
                dialog.Show();
                Pump();
                var tabs = All<TabControl>(dialog).Single();
                var pages = tabs.TabPages.Cast<TabPage>().SelectMany(p => p.Controls.Cast<Control>()).ToList();
                Control Page(string name) => pages.Single(c => c.Name == name);
                SecdesTests.AssertLaidApart(Page("_colorsEditor"), 28);
                SecdesTests.AssertLaidApart(Page("_majorFontEditor"), 11);
                SecdesTests.AssertLaidApart(Page("_minorFontEditor"), 11);
                SecdesTests.AssertLaidApart(Page("_imagesEditor"), 5);
                Assert.Equal(new[] { "Major Font:", "Minor Font:" }, new[] { "_majorFontEditor", "_minorFontEditor" }.Select(n => Page(n).Controls["lblFontTitle"].Text));
                tabs.SelectedTab = tabs.TabPages["tabPageConstants"];
                Pump();
                Assert.Empty(errors.Select(e => e.ToString()));
                var grid = All<DataGridView>(dialog).Single();
                Assert.True(grid.Parent.ClientRectangle.Contains(grid.Bounds), grid.Bounds + " in " + grid.Parent.ClientSize);
                Assert.Equal("Gap 1in", grid.Rows[0].Cells["Name"].Value + " " + grid.Rows[0].Cells["Value"].Value);
                void Type(int row, string column, string text)
                {
                    grid.CurrentCell = grid.Rows[row].Cells[column];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = text;
                    grid.EndEdit();
                }
                Type(0, "Value", "2in");
                // Entering the grid's new row, here from the first row, makes the row for a constant above it (Mono's grid
                // adds it then; typing into the new row itself throws in Mono's grid, see README).
                grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells["Name"];
                Assert.Equal(3, grid.NewRowIndex);
                Type(2, "Name", "Pad");
                Type(2, "Value", "3pt");
                Pump();
                var constants = ((GrapeCity.ActiveReports.Rdl.Themes.Theme)type.GetProperty("Theme").GetValue(dialog)).ConstantsDictionary;
                Assert.Equal("Gap=2in Pen=1pt Pad=3pt", string.Join(" ", constants.Values.Select(c => c.Key + "=" + (string)c.Value)));
            }
            Application.ThreadException -= onError;
            Assert.Empty(errors.Select(e => e.ToString()));
        });

        /// <summary>
        /// The theme editor on a theme whose fonts name no style (a theme file without Style): its font pages show the
        /// fonts as regular, and the theme it gives back keeps them regular.
        /// </summary>
        [Fact]
        public void ThemeEditorShowsAFontWithoutAStyleAsRegular() => OnUiThread(() =>
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ThemeEditorDialog", true);
            using (var dialog = (Form)Activator.CreateInstance(type, Any, null, new object[] { null }, null))
            {
                type.GetProperty("Theme").SetValue(dialog, new GrapeCity.ActiveReports.Rdl.Themes.Theme());
                dialog.Show();
                Pump();
                var page = All<Control>(dialog).Single(c => c.Name == "_majorFontEditor");
                Assert.Equal("Regular", All<Control>(page).Single(c => c.Name == "txtFontStyle").Text);
                var theme = (GrapeCity.ActiveReports.Rdl.Themes.Theme)type.GetProperty("Theme").GetValue(dialog);
                Assert.NotEqual("Italic", theme.Fonts.MajorFont.Style);
            }
        });

        /// <summary>
        /// The designer's colour palette: an empty custom slot, reached with the arrow keys, stays the selected slot and
        /// is picked as white, the colour it is painted with.
        /// </summary>
        [Fact]
        public void ColorPaletteTakesAnEmptyCustomSlotAsWhite() => OnUiThread(() =>
        {
            using (var palette = (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.CustomColorsPalette", true), true))
            {
                // Six rows down from the first slot: the first custom slot, 49.
                for (var i = 0; i < 6; i++)
                    Call(palette, "ProcessKey", Keys.Down);
                Assert.Equal(49, (int)Get(palette, "mSelectedColor"));
                Assert.Equal(System.Drawing.Color.White.ToArgb(), ((System.Drawing.Color)Get(palette, "SelectedColor")).ToArgb());
            }
        });

        /// <summary>
        /// The table's Filters entry in the property grid, its ellipsis run (the editor hands the editing to the table's
        /// panel, any dialog it opens closed): the grid gets the table's filters back as the edited value, not nothing.
        /// </summary>
        [Fact]
        public void PanelEditorGivesTheGridTheFiltersBack() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), grid);
                var filters = Entry(designer, grid, Item(designer, "CarTable"), "Filters");
                var editor = (UITypeEditor)filters.PropertyDescriptor.GetEditor(typeof(UITypeEditor));
                var before = filters.Value;
                Assert.NotNull(before);
                using (Watch(f => { if (!f.Modal || !f.Visible) return false; f.Close(); return true; }))
                    Assert.Same(before, editor.EditValue((ITypeDescriptorContext)filters, (IServiceProvider)filters, before));
            }
        });

        [Fact]
        public void ExpressionEditorSetsATextBoxValue() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), grid);
                var box = (TextBox)Item(designer, "PriceBox");
                var value = Entry(designer, grid, box, "Value", "Data");
                string opened = null;
                var result = EditExpression(value, dialog =>
                {
                    opened = Expression(dialog);
                    var tree = All<TreeView>(dialog).Single();
                    tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == "Make" && n.Parent.Text.StartsWith("Report Fields"));
                    All<Button>(dialog).Single(b => b.Name == "btnReplace").PerformClick();
                    Press(dialog, DialogResult.OK);
                });
                value.PropertyDescriptor.SetValue(box, result);
                Assert.Equal("=Fields!Price.Value * 2", opened);
                Assert.Equal("=Fields!Make.Value", box.Value.ToString());
                Assert.True(designer.IsDirty);
            }
        });

        /// <summary>
        /// An expression with a syntax error OK'd in the expression dialog: the designer's own message box says so, the
        /// dialog stays open with the text, and Cancel leaves the value as it was.
        /// </summary>
        [Fact]
        public void ExpressionWithASyntaxErrorShowsTheDesignersMessage() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), grid);
                var box = (TextBox)Item(designer, "MakeBox");
                var value = Entry(designer, grid, box, "Value", "Data");
                var before = value.Value;
                string title = null, message = null, left = null;
                var result = EditExpression(value, dialog =>
                {
                    dialog.GetType().GetProperty("Expression").SetValue(dialog, "=Fields!Make.Value +");
                    var watch = new Timer { Interval = 100 };
                    watch.Tick += (s, e) =>
                    {
                        var shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                        if (shown == null)
                            return;
                        watch.Stop();
                        title = shown.Text;
                        message = (string)Get(shown, "msgbox_text");
                        shown.Close();
                        // Back in the dialog once the message box has closed: its text is kept; Cancel.
                        var back = new Timer { Interval = 200 };
                        back.Tick += (s2, e2) =>
                        {
                            back.Stop();
                            left = dialog.Visible ? Expression(dialog) : null;
                            Press(dialog, DialogResult.Cancel);
                        };
                        back.Start();
                    };
                    watch.Start();
                    Press(dialog, DialogResult.OK);
                });
                var resources = Library.GetType("GrapeCity.ActiveReports.Design.Resources.CommonResources", true);
                Assert.Equal(resources.GetProperty("ErrorString", Any).GetValue(null), title);
                Assert.Equal(resources.GetProperty("InvalidExpressionFormat", Any).GetValue(null), message);
                Assert.Equal("=Fields!Make.Value +", left);
                Assert.Same(before, result);
                Assert.Equal("=Fields!Make.Value", box.Value.ToString());
            }
        });

        /// <summary>
        /// A designer action list collection on the action service keeps the service in step: a list removed from it
        /// leaves the service, a list inserted into it joins the service.
        /// </summary>
        [Fact]
        public void DesignerActionListsRemovedAndInsertedLeaveAndJoinTheService()
        {
            var service = (GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService)Activator.CreateInstance(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService), true);
            var component = new Component();
            var lists = new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionListCollection(component, service);
            var first = new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList(component);
            var second = new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList(component);
            lists.Add(first);
            lists.Remove(first);
            lists.Insert(0, second);
            Assert.Equal(new[] { second }, service.GetComponentActions(component).Cast<object>());
        }

        /// <summary>
        /// The expression dialog made without a report (the lighter field tree, as for a data set) shows the help of
        /// the node the user selects in its tree.
        /// </summary>
        [Fact]
        public void ExpressionDialogWithoutAReportTakesANodeSelection() => OnUiThread(() =>
        {
            using (var dialog = (Form)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionForm", true), true))
            {
                dialog.Show();
                Pump();
                var tree = All<TreeView>(dialog).Single();
                var last = tree.Nodes[tree.Nodes.Count - 1];
                tree.SelectedNode = last;
                Assert.Same(last, tree.SelectedNode);
            }
        });

        /// <summary>A text box's Color typed in the property grid's entry: the saved report holds the style.</summary>
        [Fact]
        public void PropertyGridSetsAStyleThatIsSaved() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var file = Copy("cars.rdlx");
                var grid = new PropertyGrid();
                var designer = Open(form, file, grid);
                var box = Item(designer, "MakeBox");
                var color = Entry(designer, grid, box, "Color");
                color.PropertyDescriptor.SetValue(box, color.PropertyDescriptor.Converter.ConvertFromString((ITypeDescriptorContext)color, "Red"));
                Assert.True(designer.IsDirty);

                var saved = Path.Combine(Path.GetDirectoryName(file), "styled.rdlx");
                designer.SaveReport(new FileInfo(saved));
                designer.LoadReport(new FileInfo(saved));
                Pump();
                Assert.Equal("Red", Item(designer, "MakeBox").Style.Color.ToString());
            }
        });

        /// <summary>The page header's Size entry on a two-column page, set with a new height only: the column width stays.</summary>
        [Fact]
        public void HeaderHeightSetOnATwoColumnPageKeepsTheColumnWidth() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Copy("cars.rdlx"), grid);
                var section = Definition(designer).ReportSections[0];
                section.Page.Columns = 2;
                var size = Entry(designer, grid, Header(designer), "Size").PropertyDescriptor;
                var old = (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize)size.GetValue(Header(designer));
                size.SetValue(Header(designer), new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(old.Width, new Length("1in")));
                Assert.Equal("1in", Header(designer).Height.ToString());
                Assert.Equal("6.5in", section.Width.ToString());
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
                // The table keeps the file's column widths and row heights (they had shrunk to the grid's least cell).
                var table = (Table)Item(designer, "CarTable");
                Assert.Equal(new[] { "2in", "1in" }, table.TableColumns.Cast<TableColumn>().Select(c => c.Width.ToString()));
                Assert.Equal(new[] { "0.25in", "0.25in" }, table.Header.TableRows.Cast<TableRow>().Concat(table.Details.TableRows.Cast<TableRow>()).Select(r => r.Height.ToString()));
            }
        });

        /// <summary>
        /// A report file cut short is refused on open with its parse error (it had opened as an empty report, which the
        /// designer wrote back as the document's text).
        /// </summary>
        [Fact]
        public void CutShortRdlxIsRefusedOnOpen() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var file = Copy("cars.rdlx");
                var text = File.ReadAllText(file);
                File.WriteAllText(file, text.Substring(0, text.Length / 2));
                var designer = Open(form, null);
                var error = Assert.ThrowsAny<Exception>(() => designer.LoadReport(new FileInfo(file)));
                Assert.IsType<System.Xml.XmlException>(error.InnerException);
            }
        });

        /// <summary>
        /// A report file that cannot be read when it is opened (held open by another program) is refused on open with the
        /// file's error (it had opened as an empty report, which a save then wrote over the file).
        /// </summary>
        [Fact]
        public void RdlxHeldOpenElsewhereIsRefusedOnOpen() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var file = Copy("cars.rdlx");
                var designer = Open(form, null);
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    Assert.ThrowsAny<IOException>(() => designer.LoadReport(new FileInfo(file)));
            }
        });

        /// <summary>
        /// A second property grid joined to the designer in place of the first: the designer's services hand out the new
        /// grid (the first one's entry was never taken out, so the join threw).
        /// </summary>
        [Fact]
        public void SecondPropertyGridTakesTheFirstsPlace() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), new PropertyGrid());
                var second = new PropertyGrid { Dock = DockStyle.Left, Width = 300 };
                form.Controls.Add(second);
                designer.PropertyGrid = second;
                Assert.Same(second, ((IServiceProvider)Get(designer, "_hostingServiceContainer")).GetService(typeof(PropertyGrid)));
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

        /// <summary>A report part made from an item whose name and its first suffixed name are taken gets the next suffix.</summary>
        [Fact]
        public void ReportPartNameSkipsASuffixAlreadyInUse()
        {
            var parts = new ReportPartsCollection { new ReportPart { Name = "TextBox1_ReportItem" }, new ReportPart { Name = "TextBox1_ReportItem_1" } };
            var create = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ReportPartUtils", true).GetMethod("CreateReportPartName", Any);
            Assert.Equal("TextBox1_ReportItem_2", create.Invoke(null, new object[] { new TextBox { Name = "TextBox1" }, parts }));
        }

        /// <summary>
        /// A number typed with a decimal comma in a German culture is read as the number, while the commas between a
        /// function's arguments stay as typed.
        /// </summary>
        [Fact]
        public void DoubleTypedInACommaCultureKeepsTheArgumentCommasOfAnExpression()
        {
            var converter = (TypeConverter)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DoubleExpressionInfoConverter", true));
            var german = new System.Globalization.CultureInfo("de-DE");
            Assert.Equal("1.5", converter.ConvertFrom(null, german, "1,5").ToString());
            Assert.Equal("=Max(1, 2)", converter.ConvertFrom(null, german, "=Max(1, 2)").ToString());
        }

        /// <summary>
        /// The designer's colour list asked to paint with no item (as an empty list with the focus is, at index -1) paints
        /// its background and nothing more.
        /// </summary>
        [Fact]
        public void ColorListPaintsNoItemAtIndexMinusOne() => OnUiThread(() =>
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox", true);
            using (var list = (ListBox)Activator.CreateInstance(type, new ServiceContainer(), null))
            using (var bitmap = new System.Drawing.Bitmap(100, 20))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                Call(list, "OnDrawItem", new DrawItemEventArgs(graphics, list.Font, new System.Drawing.Rectangle(0, 0, 100, 20), -1, DrawItemState.Focus));
        });

        /// <summary>
        /// The designer's colour list selects the colour it is given: filled through the short overload on an empty list
        /// (red, and the last colour, which is no index past the end), and in a colour drop-down whose one entry ahead of
        /// the colours is the data visualizer's.
        /// </summary>
        [Fact]
        public void ColorListSelectsTheGivenColorWhateverEntriesPrecedeIt() => OnUiThread(() =>
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox", true);
            var palette = Enum.Parse(type.GetNestedType("ColorPalette", Any), "WebColors");
            var colors = (System.Drawing.Color[])type.GetMethod("GetColors").Invoke(null, new object[] { false });
            foreach (var color in new[] { System.Drawing.Color.Red, colors.Last() })
                using (var list = (ListBox)Activator.CreateInstance(type, new ServiceContainer(), null))
                {
                    type.GetMethod("AddPaletteItems", new[] { palette.GetType(), typeof(System.Drawing.Color), typeof(bool), typeof(bool) }).Invoke(list, new[] { palette, color, false, false });
                    Assert.Equal(color, list.SelectedItem);
                }
            using (var dropDown = (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorDropDown", true), null, System.Drawing.Color.Red, new ServiceContainer(), false, false, true))
                Assert.Equal(System.Drawing.Color.Red, ((ListBox)Get(dropDown, "_colorListBox")).SelectedItem);
        });

        /// <summary>
        /// The designer's colour drop-down on its own (no editor service): an arrow key held in its list, repeating before
        /// its one release, and then Enter report the chosen colour.
        /// </summary>
        [Fact]
        public void ColorDropDownReportsAPickAfterAHeldArrowKey() => OnUiThread(() =>
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorDropDown", true);
            using (var dropDown = (Control)Activator.CreateInstance(type, null, System.Drawing.Color.Red, new ServiceContainer(), false, false, false))
            {
                var list = (ListBox)Get(dropDown, "_colorListBox");
                list.SelectedIndex = 5;
                var reported = 0;
                type.GetEvent("SelectedColorChanged").AddEventHandler(dropDown, new EventHandler((s, e) => reported++));
                Call(list, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Call(list, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Call(list, "OnKeyUp", new KeyEventArgs(Keys.Down));
                Call(list, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal(1, reported);
            }
        });

        private static ToolboxItem Tool(string name) =>
            new ToolboxItem { DisplayName = name, TypeName = name, Bitmap = new System.Drawing.Bitmap(16, 16) };

        /// <summary>An item removed with no category leaves every category, not only the first.</summary>
        [Fact]
        public void ToolboxItemRemovedWithoutCategoryLeavesEveryCategory() => OnUiThread(() =>
        {
            using (var toolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox())
            {
                var service = (IToolboxService)toolbox;
                service.AddToolboxItem(Tool("Box"), "First");
                service.AddToolboxItem(Tool("Line"), "Second");
                service.RemoveToolboxItem(Tool("Line"));
                Assert.Equal(new[] { "Box" }, service.GetToolboxItems().Cast<ToolboxItem>().Select(i => i.DisplayName));
            }
        });

        /// <summary>An item of another category, set as the selected one, selects its own category and tool.</summary>
        [Fact]
        public void ToolboxItemSelectedFromAnotherCategorySelectsThatCategory() => OnUiThread(() =>
        {
            using (var toolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox())
            {
                var service = (IToolboxService)toolbox;
                service.AddToolboxItem(Tool("Box"), "First");
                service.AddToolboxItem(Tool("Line"), "Second");
                service.SetSelectedToolboxItem(Tool("Line"));
                Assert.Equal("Second", service.SelectedCategory);
                Assert.Equal("Line", service.GetSelectedToolboxItem().DisplayName);
            }
        });

        /// <summary>
        /// The toolbox's scroll button held down and let go of by Escape: its repeat timer stops and it is no longer
        /// pressed (the timer ran on, so the view went on scrolling with nothing left to stop it).
        /// </summary>
        [Fact]
        public void EscapeWhileAScrollButtonIsHeldStopsTheScrolling() => OnUiThread(() =>
        {
            using (var form = new Form())
            {
                var type = Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ScrollButton", true);
                var direction = Enum.Parse(Library.GetType("GrapeCity.ActiveReports.Design.Toolbox.ScrollDirection", true), "Bottom");
                var button = (Control)Activator.CreateInstance(type, Any, null, new[] { direction }, null);
                form.Controls.Add(button);
                form.Show();
                Call(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Assert.True(((Timer)Get(button, "ScrollTimer")).Enabled);
                Call(Get(button, "buttonCapture"), "OnKeyDown", new KeyEventArgs(Keys.Escape));
                Assert.False(((Timer)Get(button, "ScrollTimer")).Enabled);
                Assert.False((bool)Get(button, "Pressed"));
            }
        });

        /// <summary>
        /// A check button of the toolbox pressed, then the mouse let go off it: the press is cancelled and the button
        /// keeps its state (it flipped on every release, though no click was raised).
        /// </summary>
        [Fact]
        public void ToolboxCheckButtonReleasedOffItselfKeepsItsState() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 400, Height = 400 })
            {
                var listBar = new GrapeCity.ActiveReports.Design.Toolbox.GroupListbar();
                form.Controls.Add(listBar);
                form.Show();
                var group = Activator.CreateInstance(typeof(GrapeCity.ActiveReports.Design.Toolbox.Group), true);
                var button = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.Toolbox.Button", true));
                button.GetType().GetProperty("Group", Any).SetValue(button, group);
                var capture = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ToolCaptureHandle", true), listBar);
                Call(capture, "Show", button);
                Call(capture, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, -500, -500, 0));
                Assert.False((bool)Get(button, "Checked"));
            }
        });

        /// <summary>
        /// A toolbox button whose caption colour was never set, saved and loaded back as the toolbox keeps its state: its
        /// colour comes back unset (so the caption takes the toolbox's colour), not transparent black.
        /// </summary>
        [Fact]
        public void ToolboxButtonSavedWithoutAColourLoadsBackWithoutOne()
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var type = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Toolbox.Button", true);
            PropertyInfo ToolProperty(string name) => type.GetProperties(any).Single(p => p.Name == name && p.DeclaringType.Name == "Tool");
            using (var saved = (Control)Activator.CreateInstance(type, true))
            using (var loaded = (Control)Activator.CreateInstance(type, true))
            using (var stream = new MemoryStream())
            {
                ToolProperty("Text").SetValue(saved, "TextBox");
                type.GetMethod("Save", any).Invoke(saved, new object[] { new BinaryWriter(stream) });
                stream.Position = 0;
                type.GetMethod("Load", any).Invoke(loaded, new object[] { new BinaryReader(stream) });

                Assert.Equal("TextBox", ToolProperty("Text").GetValue(loaded));
                Assert.Equal(System.Drawing.Color.Empty, ToolProperty("ForeColor").GetValue(loaded));
            }
        }

        /// <summary>
        /// A bullet chart's last range removed and a range added again at its index: the new range starts empty, not
        /// with the removed range's boundary left behind in the item's custom properties.
        /// </summary>
        [Fact]
        public void BulletRangeAddedAfterTheLastWasRemovedStartsEmpty()
        {
            var ranges = (IList)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.Win.Internal.DesignRangeCollection", true), new CustomReportItem(), "bullet:Ranges", "None, White");
            foreach (var bound in new[] { "=10", "=20" })
            {
                var range = Call(ranges, "CreateItem", ranges.Count);
                range.GetType().GetProperty("BoundValue").SetValue(range, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(bound));
                ranges.Add(range);
            }
            ranges.RemoveAt(1);
            Assert.Equal(Get(Call(ranges, "CreateItem", 2), "BoundValue").ToString(), Get(Call(ranges, "CreateItem", 1), "BoundValue").ToString());
        }

        /// <summary>
        /// A smart panel container whose last child is an empty nested container: its height runs to that child's top
        /// instead of the measure throwing on the child's missing bottom control.
        /// </summary>
        [Fact]
        public void SmartPanelContainerEndingInAnEmptyContainerMeasuresToItsTop()
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls.DesignerActionContainer", true);
            using (var outer = (Control)Activator.CreateInstance(type, new object[] { null }))
            {
                var inner = (Control)Activator.CreateInstance(type, new object[] { null });
                inner.Top = 40;
                outer.Controls.Add(inner);
                Assert.Equal(40, ((System.Drawing.Size)Call(outer, "GetDesiredSize", new System.Drawing.Size(300, 500))).Height);
            }
        }

        /// <summary>
        /// The layer list's column header clicked while no designer's report is joined to it: the click is ignored
        /// instead of throwing on the missing report.
        /// </summary>
        [Fact]
        public void LayerListHeaderClickedWithoutAReportIsIgnored() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var list = new LayerList { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                form.Show();
                Pump();
                // The grid's CellClick handlers, as a click on its column header runs them.
                var grid = All<DataGridView>(list).Single();
                var click = typeof(DataGridView).GetFields(Any).Single(f => f.Name == "CellClickEvent" || f.Name == "EVENT_DATAGRIDVIEWCELLCLICK").GetValue(null);
                ((System.ComponentModel.EventHandlerList)Get(grid, "Events"))[click].DynamicInvoke(grid, new DataGridViewCellEventArgs(0, -1));
            }
        });

        /// <summary>
        /// A banded list's detail band read from an old file that gives its page break as two flags, the end flag true
        /// before a false start flag: the page break at the end is kept.
        /// </summary>
        [Fact]
        public void BandedListDetailReadFromOldFlagsKeepsItsPageBreakAtEnd() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[0]);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", true)));
                Pump();
                var list = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                var band = Get(Get(host.GetDesigner(list), "BandedListComponent"), "Detail");
                var reader = new System.Xml.XmlTextReader(new StringReader("<Details><PageBreakAtEnd>true</PageBreakAtEnd><PageBreakAtStart>false</PageBreakAtStart></Details>"));
                reader.MoveToContent();
                Call(band, "ReadXml", reader);
                Assert.Equal(GrapeCity.ActiveReports.PageReportModel.BreakLocation.End, Get(band, "BreakLocation"));
            }
        });

        /// <summary>
        /// A banded list set to consume white space, saved and opened again: its designer reads the setting back.
        /// </summary>
        [Fact]
        public void BandedListConsumeWhiteSpaceIsReadBackFromTheSavedReport() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var file = Copy("cars.rdlx");
                var designer = Open(form, file);
                var host = Host(designer);
                ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[0]);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", true)));
                Pump();
                var list = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                var listDesigner = host.GetDesigner(list);
                listDesigner.GetType().GetProperty("ConsumeWhiteSpace", Any).SetValue(listDesigner, true);

                var saved = Path.Combine(Path.GetDirectoryName(file), "whitespace.rdlx");
                designer.SaveReport(new FileInfo(saved));
                designer.LoadReport(new FileInfo(saved));
                Pump();
                var loaded = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                Assert.True((bool)Get(Host(designer).GetDesigner(loaded), "ConsumeWhiteSpace"));
            }
        });

        /// <summary>
        /// A banded list group stored in the older form, a page break at its start and none at its end, read into a
        /// group of a banded list picked from the toolbox: the group keeps its break at the start.
        /// </summary>
        [Fact]
        public void BandedListGroupReadsAnOlderBreakAtItsStartOnly() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[0]);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", true)));
                Pump();
                var list = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                var group = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.Group", true), Any, null,
                    new[] { Get(host.GetDesigner(list), "BandedListComponent") }, null);
                var reader = new System.Xml.XmlTextReader(new StringReader("<Group Name=\"Group1\"><PageBreakAtStart>true</PageBreakAtStart><PageBreakAtEnd>false</PageBreakAtEnd></Group>"));
                reader.MoveToContent();
                Call(group, "ReadXml", reader);
                Assert.Equal(BreakLocation.Start, (BreakLocation)Get(group, "PageBreak"));
            }
        });

        /// <summary>
        /// A banded list's two groups as the groups page lists them, the second moved up: the list tells its view of one
        /// move only (no deleted row without an added one), and the list's groups are swapped.
        /// </summary>
        [Fact]
        public void BandedListGroupMovedUpIsReportedAsOneMove() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var host = Host(designer);
                ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[0]);
                ((IToolboxUser)host.GetDesigner(host.RootComponent)).ToolPicked(new ToolboxItem(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", true)));
                Pump();
                var list = Body(designer).ReportItems.OfType<CustomReportItem>().Single();
                var groups = (IList)Get(Get(host.GetDesigner(list), "BandedListComponent"), "Groups");
                var rows = (IBindingList)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel.DesignBandedListGroupCollection", true), groups);
                var first = rows.AddNew();
                var second = rows.AddNew();
                var changes = new List<string>();
                rows.ListChanged += (s, e) => changes.Add(e.ListChangedType.ToString());
                Call(rows, "MoveUp", 1);
                Assert.Equal(new[] { "ItemMoved" }, changes);
                Assert.Equal(new[] { second, first }, rows.Cast<object>());
                Assert.Equal(2, groups.Count);
            }
        });

        /// <summary>
        /// A text box whose shrink-to-fit is an expression, not a literal True or False: its smart panel's format page is
        /// built, with the shrink-to-fit box unchecked.
        /// </summary>
        [Fact]
        public void FormatPageOfATextBoxShrunkByAnExpressionIsBuilt() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"));
                var box = (TextBox)Item(designer, "MakeBox");
                box.Style.ShrinkToFit = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=Fields!Make.Value = \"Audi\"");
                var page = (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextBoxWizard+FormatPage", true),
                    Any, null, new[] { Host(designer).GetDesigner(box) }, null);
                Assert.False(((System.Windows.Forms.CheckBox)Get(page, "_shrinkToFit")).Checked);
            }
        });

        /// <summary>
        /// The designer's colour drop-down that offers the data visualizer but no expression: its first entry, the data
        /// visualizer, picked from the list is reported as the data visualizer.
        /// </summary>
        [Fact]
        public void ColorDropDownWithoutExpressionsReportsItsFirstEntryAsTheDataVisualizer() => OnUiThread(() =>
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorDropDown", true);
            using (var dropDown = (Control)Activator.CreateInstance(type, null, System.Drawing.Color.Red, new ServiceContainer(), false, false, true))
            {
                ((ListBox)Get(dropDown, "_colorListBox")).SelectedIndex = 0;
                Assert.Equal("DataVisualizer", Get(dropDown, "UserChoice").ToString());
            }
        });

        /// <summary>
        /// A map's design-time picture drawn into a collapsed box (no width): the picture is made, nothing throws.
        /// </summary>
        [Fact]
        public void MapPictureInACollapsedBoxIsDrawnWithoutError()
        {
            var map = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components.DesignTimeMap", true), Any, null,
                new object[] { new GrapeCity.ActiveReports.PageReportModel.Map(), null, null, null, new ServiceContainer() }, null);
            using (var bitmap = new System.Drawing.Bitmap(20, 20))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                Call(map, "Render", graphics, null, null, new System.Drawing.Rectangle(0, 0, 0, 20), 1f, System.Drawing.Brushes.White, null);
            Assert.NotNull(Get(map, "_renderedImage"));
        }
    }
}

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
using GrapeCity.ActiveReports.PageReportModel;
using Xunit;
using Action = System.Action;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using SectionTextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;

namespace GrapeCity.Tests
{
    /// <summary>
    /// Edits in the designers as a user makes them, on a shown form under Xvfb: a data set renamed in
    /// its dialog, a nested font entry of the property grid, a style change undone. The designer checks its licence when
    /// it is made; the tests begin behind the check as the editor pane does (its private constructor, under a
    /// design-time licence context, the licence dialog closed by a timer).
    /// </summary>
    public class PagedesEditTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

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

        private static void Pump(Func<bool> done = null)
        {
            var end = DateTime.UtcNow.AddSeconds(done == null ? 0.5 : 60);
            while ((done == null || !done()) && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
            => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        private static IEnumerable<GridItem> Entries(GridItem item)
            => item.GridItems.Cast<GridItem>().SelectMany(g => new[] { g }.Concat(Entries(g)));

        /// <summary>The designer on a shown form with the report loaded and a tool window beside it, made behind its licence check.</summary>
        private static Designer Open(Form form, string file, Control tool)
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
            designer.Dock = DockStyle.Fill;
            designer.LoadReport(new FileInfo(file));
            tool.Dock = DockStyle.Right;
            tool.Width = 300;
            form.Controls.Add(designer);
            form.Controls.Add(tool);
            if (tool is PropertyGrid grid)
                designer.PropertyGrid = grid;
            else
                ((GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer)tool).ReportDesigner = designer;
            form.Show();
            Pump();
            return designer;
        }

        /// <summary>Types the text into the box as the keyboard does (its WM_CHAR messages), over its selected text.</summary>
        private static void Type(System.Windows.Forms.TextBox box, string text)
        {
            box.Focus();
            box.SelectAll();
            var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var ch in text)
                wndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x0102, (IntPtr)ch, IntPtr.Zero) });
        }

        /// <summary>
        /// The report explorer's Add Data Set on seats.rdlx's CSV source opens the data set dialog; a name in use typed into
        /// its General page's Name box is refused with the designer's message (the name kept), and once the message is closed a
        /// free one renames the new data set, which the report holds and the explorer lists with its fields after OK.
        /// </summary>
        [Fact]
        public void DataSetNameTypedIntoItsDialogRenamesTheDataSet() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1100, Height = 750 })
            {
                var explorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer();
                var designer = Open(form, Path.Combine(DataFolder, "seats.rdlx"), explorer);
                var report = ((PageReport)designer.Report).Report;
                var tree = Descendants(explorer).OfType<TreeView>().First();
                tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == "CsvCars");
                Pump();
                string refused = null, kept = null;
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // The dialog and its Name box once shown (a busy machine shows the dialog before its page).
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                    var box = dialog == null ? null : Descendants(dialog).OfType<System.Windows.Forms.TextBox>().SingleOrDefault(t => t.Visible && t.AccessibleName == "Name");
                    if (box == null)
                        return;
                    timer.Stop();
                    Type(box, "Cars");
                    dialog.ValidateChildren();
                    Pump(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "ErrorTooltipForm" && f.Visible));
                    var tip = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "ErrorTooltipForm" && f.Visible);
                    refused = Descendants(tip).Select(c => c.Text).First(t => !string.IsNullOrEmpty(t));
                    kept = report.DataSets.Last().Name;
                    // The message holds the dialog's OK until the user closes it (its Close button's click).
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(Descendants(tip).Single(c => c.GetType().Name == "TooltipCloseButton"), new object[] { EventArgs.Empty });
                    Type(box, "Models");
                    dialog.ValidateChildren();
                    Descendants(dialog).Single(c => c.AccessibleName == "buttonsPanel").Controls.OfType<Button>().Single(b => b.DialogResult != DialogResult.Cancel).PerformClick();
                };
                timer.Start();
                Descendants(explorer).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>())
                    .SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Name == "addDataSetToolStripMenuItem").PerformClick();
                timer.Stop();

                var message = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Resources.CommonResources", true)
                    .GetProperty("ErrorDuplicateDataSetName", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                Assert.Equal(message, refused);
                Assert.NotEqual("Cars", kept);
                Assert.Equal(new[] { "Cars", "Models" }, report.DataSets.Select(d => d.Name));
                Func<string[]> listed = () => Nodes(tree.Nodes).Where(n => n.Text == "Models").SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Text).ToArray();
                Pump(() => { tree.ExpandAll(); return listed().Length == 3; });
                Assert.Equal(new[] { "model", "type", "seats" }, listed());
            }
        });

        /// <summary>
        /// MakeBox's Font > FontWeight entry of the property grid set to Bold as the grid sets a typed value (the entry's
        /// own SetValue: the text converted by the child's converter, the Font value made again by its converter's
        /// CreateInstance and set on the text box): the style takes it, and the saved RDLX holds it.
        /// </summary>
        [Fact]
        public void FontWeightSetOnTheGridsNestedFontEntryReachesTheStyleAndTheSavedRdlx() => OnUiThread(() =>
        {
            var folder = Path.Combine(Path.GetTempPath(), "PagedesEditTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(DataFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var grid = new PropertyGrid();
                var designer = Open(form, Path.Combine(folder, "cars.rdlx"), grid);
                var report = ((PageReport)designer.Report).Report;
                var box = (TextBox)report.ReportSections[0].Body.ReportItems.Cast<ReportItem>().Single(i => i.Name == "MakeBox");
                var host = (IDesignerHost)typeof(Designer).GetProperty("DesignerHost", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(designer);
                ((ISelectionService)host.GetService(typeof(ISelectionService))).SetSelectedComponents(new[] { box });
                Pump();
                var root = grid.SelectedGridItem;
                while (root.Parent != null)
                    root = root.Parent;
                var font = Entries(root).Single(g => g.Label == "Font");
                font.Expanded = true;
                var weight = font.GridItems.Cast<GridItem>().Single(g => g.Label == "FontWeight");
                var args = new object[] { "Bold", null };
                weight.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(object), typeof(string).MakeByRefType() }, null).Invoke(weight, args);
                Assert.True(string.IsNullOrEmpty((string)args[1]));
                Assert.Equal("Bold", box.Style.FontWeight.ToString());
                Assert.True(designer.IsDirty);

                var saved = Path.Combine(folder, "bold.rdlx");
                designer.SaveReport(new FileInfo(saved));
                designer.LoadReport(new FileInfo(saved));
                Pump();
                report = ((PageReport)designer.Report).Report;
                Assert.Equal("Bold", report.ReportSections[0].Body.ReportItems.Cast<ReportItem>().OfType<TextBox>().Single(i => i.Name == "MakeBox").Style.FontWeight.ToString());
            }
        });

        /// <summary>
        /// An embedded image of the report edited as the Resources page's grid edits it (a row of its
        /// DesignEmbeddedImageCollection): its name cleared and the edit cancelled leaves the image in the report, named as
        /// before.
        /// </summary>
        [Fact]
        public void CancelledEditOfAnEmbeddedImageKeepsItInTheReport() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1100, Height = 750 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), new PropertyGrid());
                var report = ((PageReport)designer.Report).Report;
                report.EmbeddedImages.Add(new EmbeddedImage { Name = "Dot", MIMEType = "image/png", ImageData = "iVBORw0KGgo=" });
                var host = (IDesignerHost)typeof(Designer).GetProperty("DesignerHost", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(designer);
                var images = (System.Collections.IList)Activator.CreateInstance(
                    typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignEmbeddedImageCollection", true),
                    report, TypeDescriptor.GetProperties(report)["EmbeddedImages"], report.EmbeddedImages, host.GetService(typeof(IMasterContentService)));
                var image = (IEditableObject)images[0];
                image.BeginEdit();
                image.GetType().GetProperty("Name").SetValue(image, "");
                image.CancelEdit();
                Assert.Equal(new[] { "Dot" }, report.EmbeddedImages.Select(i => i.Name));
            }
        });

        /// <summary>
        /// The section designer: txtModel's Alignment set through its descriptor, as the grid sets it (the
        /// design surface adds its own Style notice): one EditUndo takes the alignment back, one EditRedo sets it again.
        /// </summary>
        [Fact]
        public void OneUndoTakesASectionControlsAlignmentBack() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1200, Height = 800 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rpx"), new PropertyGrid());
                var box = ((SectionReport)designer.Report).Sections["Detail"].Controls["txtModel"];
                Assert.Equal(TextAlignment.Left, ((SectionTextBox)box).Alignment);
                TypeDescriptor.GetProperties(box)["Alignment"].SetValue(box, TextAlignment.Right);
                Assert.True(designer.IsDirty);

                designer.ExecuteAction(DesignerAction.EditUndo);
                Assert.Equal(TextAlignment.Left, ((SectionTextBox)box).Alignment);
                designer.ExecuteAction(DesignerAction.EditRedo);
                Assert.Equal(TextAlignment.Right, ((SectionTextBox)box).Alignment);
            }
        });

        /// <summary>
        /// A collection editor's list shows each item's display members as text through their converters
        /// (PropertyDescriptorExtensions.GetConvertedValue): a parameter's data type reads as the value, not as the parameter.
        /// </summary>
        [Fact]
        public void CollectionEditorTextIsThePropertysValue()
        {
            var parameter = new ReportParameter { Name = "Year", DataType = ReportParameterDataType.Integer };
            var convert = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.PropertyDescriptorExtensions", true)
                .GetMethod("GetConvertedValue").MakeGenericMethod(typeof(string));
            Assert.Equal("Integer", convert.Invoke(null, new object[] { TypeDescriptor.GetProperties(parameter)["DataType"], parameter }));
        }

        /// <summary>
        /// The in-place rich text editor's OLE callback answers the rich edit's query for IRichEditOleCallback, and its
        /// QueryAcceptData, called through that interface, turns pasted or dropped data into plain text.
        /// </summary>
        [Fact]
        public void RichTextEditorsOleCallbackTakesPastedDataAsPlainText()
        {
            var callback = Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.RichTextItemEditor+RichEditOleCallback", true), true);
            var unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(callback);
            var iid = new Guid("00020d03-0000-0000-c000-000000000046");
            Assert.Equal(0, System.Runtime.InteropServices.Marshal.QueryInterface(unknown, ref iid, out var oleCallback));
            var queryAcceptData = System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer<QueryAcceptData>(
                System.Runtime.InteropServices.Marshal.ReadIntPtr(System.Runtime.InteropServices.Marshal.ReadIntPtr(oleCallback), 8 * IntPtr.Size));
            ushort format = (ushort)DataFormats.GetFormat(DataFormats.Rtf).Id;
            Assert.Equal(0u, queryAcceptData(oleCallback, IntPtr.Zero, ref format, 0, 1, IntPtr.Zero));
            Assert.Equal((ushort)DataFormats.GetFormat(DataFormats.Text).Id, format);
        }

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate uint QueryAcceptData(IntPtr self, IntPtr dataObject, ref ushort format, uint reco, int really, IntPtr metaPict);

        /// <summary>
        /// A parameter grid's row of an existing parameter whose first edit is cancelled gets its old name back and
        /// stays; the grid's new row, cancelled, goes again.
        /// </summary>
        [Fact]
        public void CancelledEditOfAnExistingParameterRowRestoresIt()
        {
            var parameters = new ParameterCollection { new Parameter { Name = "Year" } };
            var list = (IBindingList)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ParameterCollectionBindingList", true), parameters, null);
            var row = (IEditableObject)list[0];
            row.BeginEdit();
            row.GetType().GetProperty("Name").SetValue(row, "Month");
            row.CancelEdit();
            ((IEditableObject)list.AddNew()).CancelEdit();
            Assert.Equal(new[] { "Year" }, parameters.Select(p => p.Name));
        }

        /// <summary>
        /// The smart panel's initial visibility editor opened on a hidden item shows it hidden and leaves its Hidden
        /// as it was: opening the panel changes nothing in the report.
        /// </summary>
        [Fact]
        public void InitialVisibilityEditorOpenedOnAHiddenItemLeavesItsHidden() => OnUiThread(() =>
        {
            var wrapper = new HiddenCount { Hidden = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("True") };
            wrapper.Sets = 0;
            var type = typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.VisibilityEditor+InitialVisibilityEditor", true);
            using ((Control)Activator.CreateInstance(type, new ServiceContainer(), wrapper))
                Assert.Equal(0, wrapper.Sets);
        });

        public sealed class HiddenCount : GrapeCity.ActiveReports.Design.DdrDesigner.Tools.IVisibilityWrapper
        {
            private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _hidden;
            public int Sets;
            public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hidden { get => _hidden; set { _hidden = value; Sets++; } }
        }

        /// <summary>
        /// A corner handle dragged down by 0.1in near two fixed right edges, the farther one found first: the snap puts the
        /// right edge on the nearer one and moves the bottom edge by the drag once, not once per nearer edge found.
        /// </summary>
        [Fact]
        public void CornerResizeSnapMovesTheOtherEdgeByTheDragOnce()
        {
            var assembly = typeof(PageReport).Assembly;
            var pointType = assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.SnapPoint2", true);
            var ctor = pointType.GetConstructors().Single(c => c.GetParameters().Length == 4);
            var kinds = ctor.GetParameters().Select(p => p.ParameterType).ToArray();
            object Point(string right, string hit)
            {
                var point = ctor.Invoke(new[] { Enum.Parse(kinds[0], "BoundRight"), Enum.Parse(kinds[1], "Horizontal"), new System.Drawing.PointF(new Length(right).ToTwips(), 720), Enum.Parse(kinds[3], hit) });
                pointType.GetProperty("ComponentRight").SetValue(point, new Length(right));
                pointType.GetProperty("ComponentBottom").SetValue(point, new Length("0.5in"));
                return point;
            }
            var moving = Point("1in", "HitLowerRight");
            var movingPoints = Array.CreateInstance(pointType, 1);
            movingPoints.SetValue(moving, 0);
            var fixedPoints = Array.CreateInstance(pointType, 2);
            fixedPoints.SetValue(Point("1.1in", "HitNull"), 0);
            fixedPoints.SetValue(Point("1.05in", "HitNull"), 1);

            var snap = assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.SnapController", true).GetMethod("Snap", BindingFlags.Static | BindingFlags.NonPublic);
            var result = snap.Invoke(null, new object[] { movingPoints, fixedPoints, true, true, 1f, 200f, new System.Drawing.SizeF(0, 144), true });

            Assert.Equal(72, Math.Round((float)result.GetType().GetField("HorizontalDelta").GetValue(result)));
            Assert.Equal(1512, Math.Round(((Length)pointType.GetProperty("ComponentRight").GetValue(moving)).ToTwips()));
            Assert.Equal(864, Math.Round(((Length)pointType.GetProperty("ComponentBottom").GetValue(moving)).ToTwips()));
        }

        /// <summary>
        /// The designer's transaction service: a transaction on a component disposed without a commit (a using block left
        /// early) is cancelled, so the component takes a new transaction.
        /// </summary>
        [Fact]
        public void ComponentTakesANewTransactionAfterOneDisposedUncommitted()
        {
            using (var surface = new DesignSurface())
            {
                var service = Activator.CreateInstance(typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.DesignerTransactionService", true), surface);
                var create = service.GetType().GetMethod("CreateTransaction", new[] { typeof(string), typeof(IComponent) });
                var component = new Component();
                ((IDisposable)create.Invoke(service, new object[] { "Edit", component })).Dispose();
                using (var next = (DesignerTransaction)create.Invoke(service, new object[] { "Edit", component }))
                    Assert.NotNull(next);
            }
        }

        /// <summary>
        /// A group expression moved down in its grid and then edited changes that row: the expression it was moved past
        /// keeps its place and its text.
        /// </summary>
        [Fact]
        public void ExpressionMovedDownAndEditedChangesItsOwnRow()
        {
            var expressions = new GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection();
            foreach (var text in new[] { "=Fields!A.Value", "=Fields!B.Value", "=Fields!C.Value" })
                expressions.Add(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(text));
            var list = (IBindingList)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoCollectionBindingList", true), expressions, null);
            list.GetType().GetMethod("MoveDown").Invoke(list, new object[] { 0 });
            var row = list[1];
            row.GetType().GetProperty("Expression").SetValue(row, "=Fields!D.Value");
            Assert.Equal(new[] { "=Fields!B.Value", "=Fields!D.Value", "=Fields!C.Value" }, expressions.Select(e => e.ToString()));
        }

        /// <summary>
        /// A page size whose expanded width and height are edited in the property grid to no listed paper keeps the entered
        /// width and height.
        /// </summary>
        [Fact]
        public void PageSizeEditedToNoListedPaperKeepsItsWidthAndHeight()
        {
            var converter = (TypeConverter)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters.PaperSizeTypeConverter", true));
            var size = converter.CreateInstance(null, new System.Collections.Hashtable { { "Width", new Length("6.3in") }, { "Height", new Length("9.1in") } });
            Assert.Equal("6.3in", size.GetType().GetProperty("Width").GetValue(size).ToString());
            Assert.Equal("9.1in", size.GetType().GetProperty("Height").GetValue(size).ToString());
        }

        /// <summary>
        /// A FormattedText item's mail-merge field list (DesignMailMergeFields, its Html entry hidden) with its second row
        /// removed as the smart panel's list removes it: that row's field goes, the Html and the first field stay.
        /// </summary>
        [Fact]
        public void RemovingAMailMergeFieldRowRemovesThatField()
        {
            var item = new CustomReportItem { Name = "Ft", Type = "FormattedText" };
            item.CustomProperties.Add(new CustomPropertyDefinition("Html", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("<html><body><%A/%> <%B/%></body></html>")));
            item.CustomProperties.Add(new CustomPropertyDefinition("A", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("1")));
            item.CustomProperties.Add(new CustomPropertyDefinition("B", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("2")));
            new System.ComponentModel.Container().Add(item);
            var fields = (System.Collections.IList)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.DesignMailMergeFields", true), item.CustomProperties, item);

            fields.RemoveAt(1);

            Assert.Equal(new[] { "Html", "A" }, item.CustomProperties.Select(p => p.Name));
        }

        /// <summary>
        /// An assembly reference typed into a new row of the References page's grid (its DesignAssembliesCollection) goes into
        /// the report's CodeModules.
        /// </summary>
        [Fact]
        public void AssemblyNameTypedIntoTheReferencesGridGoesIntoTheReport() => OnUiThread(() =>
        {
            using (var form = new Form { Width = 1100, Height = 750 })
            {
                var designer = Open(form, Path.Combine(DataFolder, "cars.rdlx"), new PropertyGrid());
                var report = ((PageReport)designer.Report).Report;
                var assembly = typeof(PageReport).Assembly;
                var properties = assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider", true).GetMethod("Create").Invoke(null, new object[] { report });
                var descriptor = properties.GetType().GetMethod("GetPropertyDescriptor").Invoke(properties, new object[] { "CodeModules" });
                var list = (IBindingList)Activator.CreateInstance(
                    assembly.GetType("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignAssembliesCollection", true),
                    report, descriptor, report.CodeModules);
                var row = (IEditableObject)list.AddNew();
                row.BeginEdit();
                row.GetType().GetProperty("AssemblyName").SetValue(row, "System.Xml");
                row.EndEdit();
                Assert.Equal(new[] { "System.Xml" }, report.CodeModules.Cast<string>());
            }
        });

        /// <summary>
        /// "More colors" in the border color list opens the chooser, where a custom color (one with no name, as
        /// FromArgb makes it) is clicked: that color becomes the border color.
        /// </summary>
        [Fact]
        public void CustomColorPickedThroughMoreColorsBecomesTheBorderColor() => OnUiThread(() =>
        {
            var defaults = typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.BorderDefaults", true);
            var specType = defaults.GetNestedType("BorderSpec", BindingFlags.NonPublic);
            var moreColors = ((string[])defaults.GetProperty("BorderColors").GetValue(null))[0];
            var services = new ServiceContainer();
            var ui = new ClickingUIService(System.Drawing.Color.FromArgb(255, 192, 192));
            services.AddService(typeof(System.Windows.Forms.Design.IUIService), ui);
            var args = new object[] { services, moreColors, Activator.CreateInstance(specType, "Solid", "1 pt", "Black") };

            var set = (bool)specType.GetMethod("SetColor").Invoke(null, args);

            Assert.Equal(1, ui.Shown);
            Assert.True(set);
            Assert.Equal("#FFC0C0", specType.GetProperty("Color").GetValue(args[2]));
        });

        /// <summary>Stands for the designer's UI service: clicks the box of the given color in a dialog it is to show.</summary>
        private sealed class ClickingUIService : System.Windows.Forms.Design.IUIService
        {
            private readonly System.Drawing.Color color;
            public int Shown;
            public ClickingUIService(System.Drawing.Color color) { this.color = color; }
            public DialogResult ShowDialog(Form form)
            {
                Shown++;
                var box = Descendants(form).First(c => c.GetType().Name == "ColorBox" && c.BackColor.ToArgb() == color.ToArgb());
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                return form.DialogResult;
            }
            public System.Collections.IDictionary Styles { get; } = new System.Collections.Hashtable();
            public bool CanShowComponentEditor(object component) => false;
            public IWin32Window GetDialogOwnerWindow() => null;
            public void SetUIDirty() { }
            public bool ShowComponentEditor(object component, IWin32Window parent) => false;
            public void ShowError(string message) { }
            public void ShowError(Exception ex) { }
            public void ShowError(Exception ex, string message) { }
            public void ShowMessage(string message) { }
            public void ShowMessage(string message, string caption) { }
            public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) => DialogResult.None;
            public bool ShowToolWindow(Guid toolWindow) => false;
        }
    }
}

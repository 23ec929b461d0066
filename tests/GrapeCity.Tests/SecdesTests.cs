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
using GrapeCity.ActiveReports.SectionReportModel;
using Xunit;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section report designer: the Designer control with its toolbox, report explorer and
    /// property grid on a shown form under Xvfb. The designer checks its licence when it is made; the tests begin behind
    /// the check the way the editor pane does (its private constructor, under a designer's licence context, the licence
    /// dialog closed by a timer: the unlicensed designer carries the evaluation banner).
    /// </summary>
    public class SecdesTests
    {
        private static readonly string Rpx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cars.rpx");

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

        /// <summary>Runs the form's messages until the condition holds (a minute at most).</summary>
        private static void Pump(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddMinutes(1);
            while (!done() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Application.DoEvents();
        }

        private static IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private static object Member(object o, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var p = o.GetType().GetProperty(name, all);
            return p != null ? p.GetValue(o) : o.GetType().GetMethod(name, all, null, Type.EmptyTypes, null).Invoke(o, null);
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        /// <summary>The section's surface in the designer's view (the section designer's SectionSurface).</summary>
        private static object Surface(Designer designer, Section section)
            => ((System.Collections.IEnumerable)Member(Member(Member(designer, "GetReportDesignerView"), "DesignSurfaceView"), "Items")).Cast<object>()
                .Single(i => i.GetType().Name == "SectionSurface" && Member(i, "Section") == section);

        /// <summary>
        /// The designer on a shown form with its toolbox, report explorer and property grid, as the example's designer
        /// command lays them out; made behind the licence check.
        /// </summary>
        private sealed class DesignerForm : IDisposable
        {
            public readonly Form Form = new Form { Size = new Size(1200, 800) };
            public readonly Designer Designer;
            public readonly GrapeCity.ActiveReports.Design.Toolbox.Toolbox Toolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox { Dock = DockStyle.Left, Width = 180 };
            public readonly GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer Explorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer { Dock = DockStyle.Top, Height = 350 };
            public readonly PropertyGrid Grid = new PropertyGrid { Dock = DockStyle.Fill };

            /// <summary>The designer behind its licence check with the report file loaded (none: the designer's own start), then its tool windows joined.</summary>
            public DesignerForm(string file)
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
                    Designer = (Designer)typeof(Designer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Single(c => c.GetParameters().Length == 3).Invoke(new object[] { null, false, null });
                }
                finally
                {
                    LicenseManager.CurrentContext = saved;
                    closer.Stop();
                }
                Designer.Dock = DockStyle.Fill;
                if (file != null)
                    Designer.LoadReport(new FileInfo(file));
                var right = new Panel { Dock = DockStyle.Right, Width = 300 };
                right.Controls.Add(Grid);
                right.Controls.Add(Explorer);
                Designer.Toolbox = Toolbox;
                Designer.PropertyGrid = Grid;
                Explorer.ReportDesigner = Designer;
                Form.Controls.Add(Designer);
                Form.Controls.Add(right);
                Form.Controls.Add(Toolbox);
                Form.Show();
                Application.DoEvents();
            }

            public SectionReport Report => (SectionReport)Designer.Report;

            public void Dispose() => Form.Dispose();
        }

        [Fact]
        public void RpxOpensWithItsSectionsAndControlsOnTheirSurfaces() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                Pump(() => true);
                var sections = f.Report.Sections.Cast<Section>().ToList();
                Assert.Equal(new[] { "PageHeader", "Detail", "PageFooter" }, sections.Select(s => s.Name));
                Assert.Equal(new[] { "txtModel", "txtType" }, sections[1].Controls.Cast<ARControl>().Select(c => c.Name));
                // Each section has its surface in the designer, one under the other.
                var bounds = sections.Select(s => (Rectangle)typeof(Designer).GetMethod("GetSectionBounds", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f.Designer, new object[] { s })).ToList();
                Assert.All(bounds, b => Assert.True(b.Height > 0 && b.Width > 0));
                Assert.True(bounds[0].Bottom <= bounds[1].Top && bounds[1].Bottom <= bounds[2].Top);
                Assert.False(f.Designer.IsDirty);
            }
        });

        /// <summary>The report explorer's tree fills the explorer below its toolbar.</summary>
        [Fact]
        public void ReportExplorerTreeFillsTheExplorerBelowItsToolbar() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                Pump(() => true);
                var tree = Descendants(f.Explorer).Single(c => c.GetType().Name == "ExplorerTreeControl");
                var toolbar = f.Explorer.Controls.OfType<ToolStrip>().Single();
                var top = toolbar.Visible ? toolbar.Bottom : 0;
                Assert.Equal(new Rectangle(0, top, f.Explorer.ClientSize.Width, f.Explorer.ClientSize.Height - top), tree.Bounds);
            }
        });

        /// <summary>The zoom slider in the designer's bottom bar lays its zoom out button, track bar, zoom in button and value apart.</summary>
        [Fact]
        public void ZoomSliderLaysItsButtonsTrackAndValueApart() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                Pump(() => true);
                var slider = Descendants(f.Designer).Single(c => c.GetType().Name == "ZoomSlider");
                Assert.True(slider.Visible, "zoom slider hidden");
                AssertLaidApart(slider, 4);
            }
        });

        /// <summary>Each child of the container has a place of its own inside it.</summary>
        internal static void AssertLaidApart(Control parent, int count, bool shownOnly = false)
        {
            var parts = parent.Controls.Cast<Control>().Where(c => !shownOnly || c.Visible).ToList();
            Assert.Equal(count, parts.Count);
            Assert.All(parts, c => Assert.True(parent.ClientRectangle.Contains(c.Bounds) && c.Width > 0 && c.Height > 0, c.Name + " " + c.Bounds + " in " + parent.ClientSize));
            foreach (var a in parts)
                foreach (var b in parts.Where(b => b != a))
                    Assert.False(a.Bounds.IntersectsWith(b.Bounds), a.Name + " " + a.Bounds + " over " + b.Name + " " + b.Bounds);
        }

        /// <summary>Each label of the table stands beside the shown boxes of its row: its middle within each box's height.</summary>
        private static void AssertLabelsBesideTheirBoxes(TableLayoutPanel table)
        {
            foreach (var label in table.Controls.OfType<System.Windows.Forms.Label>())
                foreach (var box in table.Controls.Cast<Control>().Where(c => c != label && c.Visible && table.GetRow(c) == table.GetRow(label)))
                    Assert.True(label.Top + label.Height / 2 >= box.Top && label.Top + label.Height / 2 <= box.Bottom, label.Name + " " + label.Bounds + " beside " + box.Name + " " + box.Bounds);
        }

        /// <summary>
        /// The report settings' page sheet lays its margins' labels and values beside the preview, and its grid sheet its
        /// layout mode box over the prompt, units and preview pages rows, each control apart.
        /// </summary>
        [Fact]
        public void ReportSettingsSheetsLayTheirControlsApart() => OnUiThread(() =>
        {
            using (var form = new Form { Size = new Size(600, 400) })
            {
                Control Sheet(string name, params object[] args) => (Control)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Dialogs." + name, true),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
                Control Field(Control sheet, string name) => (Control)sheet.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sheet);
                var page = Sheet("PageSettingsSheet", new SectionReport());
                var grid = Sheet("GridSettingsSheet");
                // Laid out where the report settings dialog holds them (a form shown with a sheet alone disposes it).
                form.Controls.Add(page);
                form.Controls.Add(grid);
                foreach (var table in new[] { Field(page, "tableLayoutPanel1"), Field(grid, "tableLayoutPanel1"), Field(grid, "tableLayoutPanel2") })
                    table.PerformLayout();
                AssertLaidApart(Field(page, "tableLayoutPanel1"), 12);
                AssertLaidApart(grid, 2);
                AssertLaidApart(Field(grid, "tableLayoutPanel1"), 9);
                AssertLaidApart(Field(grid, "tableLayoutPanel2"), 5);
                Assert.Equal(new[] { "Inches", "Centimeters" }, ((ComboBox)Field(grid, "cbUnits")).Items.Cast<string>());
            }
        });

        /// <summary>
        /// The report settings dialog on the opened report, its printer and styles buttons pressed: the printer sheet lays
        /// its paper, orientation, collate, duplex and source rows beside the preview, the styles sheet its styles list and
        /// buttons beside the style's rows, each apart and each label beside its box, its bold and alignment lists holding
        /// the values they set.
        /// </summary>
        [Fact]
        public void ReportSettingsPrinterAndStylesSheetsLayTheirControlsApart() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            using (var dialog = (Form)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.ReportSettingsDlg", true), f.Report))
            {
                const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
                object Field(object o, string name) => o.GetType().GetField(name, any).GetValue(o);
                dialog.Show();
                Pump(() => dialog.Visible);
                foreach (var sheet in new[] { 1, 2 })
                {
                    dialog.GetType().GetMethod("ActivateSheet", any).Invoke(dialog, new object[] { sheet });
                    Application.DoEvents();
                }
                var printer = (Control)Field(dialog, "m_printerSettingsSheet");
                var styles = (Control)Field(dialog, "m_styleSettingsSheet");
                Assert.NotNull(printer);
                Assert.True(styles.Visible && !printer.Visible);
                printer.Visible = true;
                styles.Visible = false;
                Application.DoEvents();
                AssertLaidApart((Control)Field(printer, "mainLayout"), 14);
                AssertLabelsBesideTheirBoxes((TableLayoutPanel)Field(printer, "mainLayout"));
                AssertLaidApart((Control)Field(printer, "tableLayoutPanel2"), 4);
                printer.Visible = false;
                styles.Visible = true;
                Application.DoEvents();
                AssertLaidApart((Control)Field(styles, "mainLayout"), 6);
                AssertLaidApart((Control)Field(styles, "tableLayoutPanel1"), 22, true);
                AssertLabelsBesideTheirBoxes((TableLayoutPanel)Field(styles, "tableLayoutPanel1"));
                Assert.Equal(new[] { "True", "False" }, ((ComboBox)Field(styles, "cbBold")).Items.Cast<string>());
                Assert.Equal(new[] { "Left", "Center", "Right", "Justify" }, ((ComboBox)Field(styles, "cbHAlign")).Items.Cast<string>());
            }
        });

        /// <summary>The printer sheet opened on a report whose paper the printer does not list leaves the report's paper as it was until Apply.</summary>
        [Fact]
        public void PrinterSheetLeavesAnUnlistedPaperUntilApply() => OnUiThread(() =>
        {
            using (var form = new Form { Size = new Size(600, 400) })
            {
                var report = new SectionReport();
                report.PageSettings.DefaultPaperSize = false;
                report.PageSettings.PaperKind = GrapeCity.ActiveReports.Printing.PaperKind.Custom;
                report.PageSettings.PaperName = "Shelf label";
                form.Controls.Add((Control)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.PrinterSettingsSheet", true),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { report }, null));
                form.Show();
                Pump(() => true);
                Assert.False(report.PageSettings.DefaultPaperSize);
            }
        });

        /// <summary>Unticking a style's underline override when its parent sets no underline shows the style as not underlined.</summary>
        [Fact]
        public void StyleOverrideUntickedUnderAParentWithoutTheValue() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                f.Report.StyleSheet.Add("Sub", "Heading1");
                using (var dialog = (Form)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.ReportSettingsDlg", true), f.Report))
                {
                    const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
                    object Field(object o, string name) => o.GetType().GetField(name, any).GetValue(o);
                    dialog.Show();
                    Pump(() => dialog.Visible);
                    dialog.GetType().GetMethod("ActivateSheet", any).Invoke(dialog, new object[] { 2 });
                    Application.DoEvents();
                    var styles = Field(dialog, "m_styleSettingsSheet");
                    var list = (ListBox)Field(styles, "styleListBox");
                    list.SelectedIndex = list.Items.IndexOf("Sub");
                    var underline = (ComboBox)Field(styles, "cbUnderline");
                    underline.SelectedIndex = 0;
                    var box = (System.Windows.Forms.CheckBox)Field(styles, "ovFontUnderline");
                    Assert.True(box.Checked);
                    box.Checked = false;
                    Assert.Equal(1, underline.SelectedIndex);
                }
            }
        });

        /// <summary>
        /// The output format dialog (the text box's OutputFormat editor) shows the category it lists beside the sample and
        /// that category's panel, and the group order dialog its label, groups panel, buttons and hint, each apart.
        /// </summary>
        [Fact]
        public void OutputFormatAndGroupOrderDialogsLayTheirControlsApart() => OnUiThread(() =>
        {
            Form Dialog(string name, params object[] args) => (Form)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Dialogs." + name, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            T Field<T>(Form form, string name) => (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            using (var format = Dialog("OutputFormatDialog"))
            using (var order = Dialog("ReOrderDialog", (object)new[] { "GroupHeader1", "GroupHeader2" }))
            {
                format.Show();
                order.Show();
                Pump(() => format.Visible && order.Visible);
                var categories = Field<ListBox>(format, "lstCategory");
                Assert.Equal(new[] { "General", "Number", "Currency", "Date", "Time", "Percentage", "Custom" }, categories.Items.Cast<string>());
                categories.SelectedIndex = 1;
                Application.DoEvents();
                AssertLaidApart(format, 7, true);
                AssertLaidApart(Field<Panel>(format, "pnlFormatNumber"), 3, true);
                var places = Field<DomainUpDown>(format, "udDecimalPlaces");
                Assert.Equal((30 - places.SelectedIndex).ToString(), places.Text);
                categories.SelectedIndex = 6;
                Application.DoEvents();
                AssertLaidApart(format, 7, true);
                AssertLaidApart(Field<Panel>(format, "pnlFormatSpecial"), 2, true);
                AssertLaidApart(order, 5, true);
            }
        });

        /// <summary>
        /// The flat designer's script tool strip (what its script tab shows above the editor) lays its Back, Preview, undo,
        /// clipboard buttons and the object and event choices side by side along the strip.
        /// </summary>
        [Fact]
        public void FlatScriptToolStripLaysItsButtonsAndChoicesSideBySide() => OnUiThread(() =>
        {
            using (var form = new Form { Size = new Size(900, 200) })
            {
                var strip = (Control)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.Controls.FlatScriptToolStrip", true), true);
                strip.Dock = DockStyle.Top;
                form.Controls.Add(strip);
                form.Show();
                Pump(() => true);
                var panel = Descendants(strip).Single(c => c.Name == "mainPanel");
                AssertLaidApart(panel, 15);
                Assert.All(panel.Controls.Cast<Control>(), c => Assert.Equal(0, c.Top));
            }
        });

        /// <summary>The script tab's editor fills it below the object and event choices.</summary>
        [Fact]
        public void ScriptEditorFillsItsTabBelowTheObjectAndEventChoices() => OnUiThread(() =>
        {
            using (var form = new Form { Size = new Size(700, 500) })
            {
                var editor = (Control)Activator.CreateInstance(typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Editor.ScriptEditor", true), true);
                editor.Dock = DockStyle.Fill;
                form.Controls.Add(editor);
                form.Show();
                Pump(() => true);
                var script = Descendants(editor).Single(c => c.Name == "seScript");
                var choices = Descendants(editor).Where(c => c.Name == "cmbObject" || c.Name == "cmbEvent").ToList();
                Assert.Equal(2, choices.Count);
                Assert.All(choices, c => Assert.True(c.Bottom <= script.Top && c.Width > 100, c.Name + " " + c.Bounds + " over " + script.Bounds));
                Assert.True(script.Width > editor.ClientSize.Width * 3 / 4 && script.Height > editor.ClientSize.Height / 2, script.Bounds + " in " + editor.ClientSize);
            }
        });

        /// <summary>
        /// A text box drawn from the toolbox on the detail section, its Text, Alignment and Font changed through the
        /// property descriptors the grid sets, listed in the report explorer beside the data source's fields, then undone and redone.
        /// </summary>
        [Fact]
        public void TextBoxFromTheToolboxIsEditedListedUndoneAndRedone() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                Pump(() => true);
                var detail = f.Report.Sections["Detail"];
                var item = ((System.Drawing.Design.IToolboxService)f.Toolbox).GetToolboxItems().Cast<System.Drawing.Design.ToolboxItem>().Single(i => i.TypeName == typeof(TextBox).FullName);
                var surface = Surface(f.Designer, detail);
                surface.GetType().GetMethod("InvokeToolboxItem", new[] { typeof(System.Drawing.Design.ToolboxItem), typeof(Point), typeof(Point) })
                    .Invoke(surface, new object[] { item, new Point(380, 2), new Point(480, 22) });
                Pump(() => true);
                var box = (TextBox)detail.Controls.Cast<ARControl>().Single(c => c.Name != "txtModel" && c.Name != "txtType");
                Assert.Same(box, f.Grid.SelectedObject);
                var properties = TypeDescriptor.GetProperties(box);
                properties["Text"].SetValue(box, "Hello");
                properties["Alignment"].SetValue(box, GrapeCity.ActiveReports.Document.Section.TextAlignment.Right);
                var font = box.Font;
                // The grid shows the section designer's Font (its FontWrapper) and converts the text typed into it.
                var fontProperty = TypeDescriptor.GetProperties(box)["Font"];
                fontProperty.SetValue(box, fontProperty.Converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, "Courier New, 14pt, style=Bold"));
                Assert.Equal("Hello", box.Text);
                Assert.Equal(("Courier New", 14f, true), (box.Font.Name, box.Font.Size, box.Font.Bold));
                Assert.True(f.Designer.IsDirty);
                var tree = Descendants(f.Explorer).OfType<TreeView>().First();
                Pump(() => Nodes(tree.Nodes).Any(n => n.Text == "model"));
                var texts = Nodes(tree.Nodes).Select(n => n.Text).ToList();
                Assert.Contains(box.Name, texts);
                Assert.Contains("model", texts);
                Assert.Contains("type", texts);

                // Undo takes the changes back, the font before the alignment before the text; redo sets them again.
                var undos = 0;
                while (box.Text == "Hello" && undos < 6)
                {
                    f.Designer.ExecuteAction(DesignerAction.EditUndo);
                    undos++;
                    Assert.True(box.Text == "Hello" || box.Alignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Left);
                    Assert.True(box.Alignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Right || box.Font.Equals(font));
                }
                Assert.NotEqual("Hello", box.Text);
                for (var i = 0; i < undos; i++)
                    f.Designer.ExecuteAction(DesignerAction.EditRedo);
                Assert.Equal("Hello", box.Text);
                Assert.Equal(GrapeCity.ActiveReports.Document.Section.TextAlignment.Right, box.Alignment);
                Assert.Equal(("Courier New", 14f, true), (box.Font.Name, box.Font.Size, box.Font.Bold));
            }
        });

        /// <summary>
        /// A new section report, on the designer's own start (a page report) and on an open section report: its
        /// default sections, empty, each on its surface, the report not dirty.
        /// </summary>
        [Fact]
        public void NewSectionReportHasItsBlankSectionsOnTheirSurfaces() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(null))
            {
                Assert.IsNotType<SectionReport>(f.Designer.Report);
                foreach (var open in new[] { false, true })
                {
                    if (open)
                        f.Designer.LoadReport(new FileInfo(Rpx));
                    f.Designer.NewReport(DesignerReportType.Section);
                    Pump(() => true);
                    var sections = f.Report.Sections.Cast<Section>().ToList();
                    Assert.Equal(new[] { "PageHeader", "Detail", "PageFooter" }, sections.Select(s => s.Name));
                    Assert.All(sections, s => Assert.Empty(s.Controls));
                    Assert.All(sections, s => Assert.NotNull(Surface(f.Designer, s)));
                    Assert.False(f.Designer.IsDirty);
                }
            }
        });

        /// <summary>A control's name taken by another control, or left empty, is refused with the designer's message.</summary>
        [Fact]
        public void NameInUseOrEmptyIsRefused() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                Pump(() => true);
                var box = f.Report.Sections["Detail"].Controls["txtType"];
                var name = TypeDescriptor.GetProperties(box)["Name"];
                Exception Refusal(string value)
                {
                    var e = Record.Exception(() => name.SetValue(box, value));
                    return e is TargetInvocationException ? e.InnerException : e;
                }
                Assert.Equal("Name in use: txtModel", Refusal("txtModel").Message);
                Assert.Equal("Name cannot be null.", Refusal("").Message);
                Assert.Equal("txtType", box.Name);
                name.SetValue(box, "txtKind");
                Assert.Equal("txtKind", box.Name);
            }
        });

        /// <summary>A control's bounds changed in size only reach the designer's LayoutChanged as a resize, and moved as a move.</summary>
        [Fact]
        public void BoundsResizedOrMovedAreToldAsSizeOrMove() => OnUiThread(() =>
        {
            using (var f = new DesignerForm(Rpx))
            {
                Pump(() => true);
                var box = f.Report.Sections["Detail"].Controls["txtType"];
                var changes = new List<LayoutChangeType>();
                f.Designer.LayoutChanged += (s, e) => changes.Add(e.Type);
                var bounds = TypeDescriptor.GetProperties(box)["Bounds"];
                var old = box.Bounds;
                bounds.SetValue(box, new RectangleF(old.Location, new SizeF(old.Width + 0.5f, old.Height)));
                bounds.SetValue(box, new RectangleF(old.X + 0.25f, old.Y, old.Width + 0.5f, old.Height));
                Assert.Equal("ControlSize, ControlMove", string.Join(", ", changes));
            }
        });

        /// <summary>The property grid's side of an editor: the report edited, a drop-down that opens nothing.</summary>
        private sealed class EditorContext : ITypeDescriptorContext, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            public object Instance { get; set; }
            public IContainer Container => null;
            public PropertyDescriptor PropertyDescriptor => null;
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
            public object GetService(Type type) => type == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null;
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
            public DialogResult ShowDialog(Form dialog) => DialogResult.Cancel;
        }

        /// <summary>The report's data member editor gives the value back as it was on a report that no designer holds.</summary>
        [Fact]
        public void DataMemberEditorKeepsTheValueOfAReportOutsideTheDesigner()
        {
            var context = new EditorContext { Instance = new SectionReport { DataSource = new System.Data.DataSet() } };
            var editor = new GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataMemberUIEditor();
            Assert.Equal("Cars", editor.EditValue(context, context, "Cars"));
        }

        /// <summary>The output format dialog's Apply button, pressed after a new category is picked, gives the caller the new format.</summary>
        [Fact]
        public void OutputFormatApplyGivesTheNewFormat() => OnUiThread(() =>
        {
            var type = typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.OutputFormatDialog", true);
            using (var format = (Form)Activator.CreateInstance(type, true))
            {
                Control Field(string name) => (Control)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(format);
                var formatString = type.GetProperty("FormatString");
                formatString.SetValue(format, "");
                format.Show();
                Pump(() => format.Visible);
                ((ListBox)Field("lstCategory")).SelectedIndex = 1;
                ((Button)Field("btnApply")).PerformClick();
                Application.DoEvents();
                Assert.Equal(DialogResult.OK, format.DialogResult);
                Assert.False(string.IsNullOrEmpty((string)formatString.GetValue(format)));
            }
        });

        /// <summary>The section report explorer's tree with no report yet: its contents shown again give an empty tree.</summary>
        [Fact]
        public void ExplorerContentsShownWithoutAReportGiveAnEmptyTree() => OnUiThread(() =>
        {
            var type = typeof(Designer).Assembly.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerPresenter", true);
            using (var owner = new Control())
            {
                var presenter = Activator.CreateInstance(type, owner, null, null);
                var contentsVisible = type.GetProperty("ContentsVisible");
                contentsVisible.SetValue(presenter, false);
                contentsVisible.SetValue(presenter, true);
                Assert.Empty((System.Collections.IEnumerable)type.GetProperty("Roots").GetValue(presenter));
            }
        });
    }
}

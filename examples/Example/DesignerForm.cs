using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace Example
{
    /// <summary>
    /// `Example.exe designer [report file] [--page]`: the report designer in a form, as a program that uses the library
    /// lays it out: the toolbox on the left, the designer in the middle, the report explorer over the property grid on the
    /// right. A file given is loaded (an .rdlx in the page designer, any other in the section designer); without one a new
    /// section report is opened, or with --page a new page report.
    /// </summary>
    public sealed class DesignerForm : Form
    {
        public static int Run(string[] args)
        {
            var page = args.Contains("--page");
            var file = args.Skip(1).FirstOrDefault(a => a != "--page");
            Application.EnableVisualStyles();
            Designer designer;
            try
            {
                // The designer checks its licence when it is made: unlicensed, it shows the licence dialog and is refused.
                designer = new Designer { Dock = DockStyle.Fill };
            }
            catch (LicenseException e)
            {
                Console.Error.WriteLine("Designer: " + e.Message);
                return 3;
            }
            try
            {
                if (file != null)
                    designer.LoadReport(new FileInfo(file));
                else
                    designer.NewReport(page ? DesignerReportType.Page : DesignerReportType.Section);
            }
            catch (Exception e) when (!(e is LicenseException))
            {
                Console.Error.WriteLine(file + ": " + e.Message);
                return 2;
            }
            using (var form = new DesignerForm(designer))
                Application.Run(form);
            return 0;
        }

        public DesignerForm(Designer designer)
        {
            Text = "Example: designer";
            Size = new Size(1200, 800);
            var toolbox = new Toolbox { Dock = DockStyle.Left, Width = 180 };
            var explorer = new ReportExplorer { Dock = DockStyle.Fill };
            var grid = new PropertyGrid { Dock = DockStyle.Fill };
            var right = new SplitContainer { Dock = DockStyle.Right, Width = 280, Orientation = Orientation.Horizontal };
            right.Panel1.Controls.Add(explorer);
            right.Panel2.Controls.Add(grid);
            designer.Toolbox = toolbox;
            designer.PropertyGrid = grid;
            explorer.ReportDesigner = designer;
            Controls.Add(designer);
            Controls.Add(right);
            Controls.Add(toolbox);
            right.SplitterDistance = right.Height / 2;
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Win;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length >= 1 && args.Length <= 3 && args[0] == "designer")
                return DesignerForm.Run(args);
            if (args.Length < 1 || args.Length > 2 || args[0] != "viewer")
            {
                Console.Error.WriteLine("usage: Example.exe viewer [report file] | designer [report file] [--page]");
                return 1;
            }
            var file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pages.rdlx");
            var cars = Reports.Cars();

            var section = Reports.SectionReport(cars);
            try
            {
                section.Run(false);
                Console.WriteLine("Section report: {0} pages", section.Document.Pages.Count);
            }
            catch (LicenseException e)
            {
                Console.Error.WriteLine("Section report: " + e.Message);
            }

            PageDocument page;
            try
            {
                page = Reports.PageReport(file, cars);
            }
            catch (Exception e) when (e is ReportException || e is System.Xml.XmlException || e is IOException)
            {
                // A missing file ends in an IOException, a file that is no XML at all in the reader's XmlException, any other in the library's.
                Console.Error.WriteLine(file + ": " + e.Message);
                return 2;
            }
            Console.WriteLine("Page report: " + page.PageReport.ReportName);

            Application.EnableVisualStyles();
            using (var form = new Form { Text = "Example: " + page.PageReport.ReportName, Size = new Size(1000, 750) })
            {
                Viewer viewer;
                try
                {
                    // The viewer checks its licence when it is made: unlicensed, it shows the licence dialog and ends the program.
                    viewer = new Viewer { Dock = DockStyle.Fill };
                }
                catch (LicenseException e)
                {
                    Console.Error.WriteLine("Viewer: " + e.Message);
                    return 3;
                }
                form.Controls.Add(viewer);
                form.Load += (sender, e) => viewer.LoadDocument(page);
                Application.Run(form);
            }
            return 0;
        }
    }
}

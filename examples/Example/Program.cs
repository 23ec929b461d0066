using System;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || args[0] != "viewer")
            {
                Console.Error.WriteLine("usage: Example.exe viewer [report file]");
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
            catch (ReportException e)
            {
                Console.Error.WriteLine(file + ": " + e.Message);
                return 2;
            }
            Console.WriteLine("Page report: " + page.PageReport.ReportName);
            // The WinForms viewer (GrapeCity.ActiveReports.Viewer.Win) is not in the library's build yet (issue 15).
            Console.Error.WriteLine("The viewer is not in the report library's build yet.");
            return 3;
        }
    }
}

using System.Data;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace Example
{
    /// <summary>The two reports the example shows, over one small table of cars.</summary>
    public static class Reports
    {
        public static DataTable Cars()
        {
            var table = new DataTable("Cars");
            table.Columns.Add("Make", typeof(string));
            table.Columns.Add("Price", typeof(int));
            string[] makes = { "Alfa", "Bentley", "Citroen", "Dacia", "Fiat", "Honda", "Kia", "Lada", "Mazda", "Opel", "Renault", "Seat", "Skoda", "Toyota", "Volvo" };
            for (int i = 0; i < makes.Length; i++)
                table.Rows.Add(makes[i], 9000 + i * 1500);
            return table;
        }

        /// <summary>A section report built in code: a title, one line per car, the page number at the foot.</summary>
        public static SectionReport SectionReport(DataTable cars)
        {
            var report = new SectionReport { CompatibilityMode = CompatibilityModes.CrossPlatform };
            var header = report.Sections.Add(SectionType.ReportHeader, "ReportHeader");
            report.Sections.Add(SectionType.PageHeader, "PageHeader");
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            var footer = report.Sections.Add(SectionType.PageFooter, "PageFooter");
            report.Sections.Add(SectionType.ReportFooter, "ReportFooter");
            header.Controls.Add(new Label { Name = "lblTitle", Text = "Car list", Location = new PointF(0, 0), Size = new SizeF(3, 0.3f) });
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtMake", DataField = "Make", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtPrice", DataField = "Price", OutputFormat = "#,##0", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            footer.Controls.Add(new ReportInfo { Name = "riPage", FormatString = "Page {PageNumber} of {PageCount}", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            report.DataSource = cars;
            return report;
        }

        /// <summary>A page report file whose data set is handed the table.</summary>
        public static PageDocument PageReport(string file, DataTable cars)
        {
            var document = new PageDocument(new PageReport(new FileInfo(file)));
            document.LocateDataSource += (sender, args) => args.Data = cars;
            return document;
        }
    }
}

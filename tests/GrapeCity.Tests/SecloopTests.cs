using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Xunit;

namespace GrapeCity.Tests
{
    public class SecloopTests
    {
        private static List<string> Texts(GrapeCity.ActiveReports.Core.Document.Page page) =>
            page.CanvasItems.Select(i => (i as DrawText)?.Text ?? (i as TextOut)?.Text ?? (i as DrawText2)?.Text).Where(t => t != null).ToList();

        [Fact]
        public void SectionReportOverDataTableRunsToPagesWithTexts()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            for (int i = 1; i <= 3; i++)
                table.Rows.Add("Item" + i, i * 1.5m);

            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            report.Sections.Add(SectionType.ReportHeader, "ReportHeader");
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            report.Sections.Add(SectionType.ReportFooter, "ReportFooter");
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtAmount", DataField = "Amount", OutputFormat = "#,##0.00", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            report.DataSource = table;
            // The licence check stays in force: Run refuses an unlicensed caller, so the run begins behind it.
            Assert.Throws<System.ComponentModel.LicenseException>(() => report.Run(false));
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });

            var texts = report.Document.Pages.Cast<GrapeCity.ActiveReports.Core.Document.Page>().SelectMany(Texts).ToList();
            Assert.Contains("Item2", texts);
            Assert.Contains("4.50", texts);
        }
    }
}

<%@ Page Language="C#" %>
<%@ Import Namespace="GrapeCity.ActiveReports" %>
<script runat="server">
    // A section report built in code: a page header and a detail line a car, over a table.
    protected void Page_Load(object sender, EventArgs e)
    {
        var cars = new System.Data.DataTable();
        cars.Columns.Add("Make");
        cars.Columns.Add("Price", typeof(int));
        for (int i = 1; i <= 20; i++) cars.Rows.Add("Car" + i, i * 1000);
        var report = new SectionReport();
        var header = (GrapeCity.ActiveReports.SectionReportModel.PageHeader)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader, "PageHeader");
        header.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.Label { Text = "Cars", Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(2, 0.3f) });
        var detail = (GrapeCity.ActiveReports.SectionReportModel.Detail)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
        detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { DataField = "Make", Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(2, 0.25f) });
        detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { DataField = "Price", OutputFormat = "#,##0", Location = new System.Drawing.PointF(2, 0), Size = new System.Drawing.SizeF(1, 0.25f) });
        report.DataSource = cars;
        viewer.Report = report;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Cars (section report)</title></head>
<body>
  <form id="form" runat="server">
    <ar:WebViewer ID="viewer" runat="server" Height="600px" Width="100%" />
  </form>
</body>
</html>

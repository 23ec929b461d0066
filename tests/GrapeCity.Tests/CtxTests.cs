using System;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using ReportExtensions = GrapeCity.ActiveReports.Rdl.Tools.ReportExtensions;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The rendering context's report store, as ReportProcessor hands it the subreports that the
    /// engine met: GetSubreports turns the registered subreport definitions back into RDL, level by
    /// level, and maps each parent's report names to them.
    /// </summary>
    public class CtxTests
    {
        private const string Ns = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";

        private static Report Rdl(string items) => ReportExtensions.FromString(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Report xmlns=\"" + Ns + "\"><Body><Height>1in</Height><ReportItems>"
            + items + "</ReportItems></Body><Width>6in</Width></Report>");

        private static string Sub(string name, string report) =>
            "<Subreport Name=\"" + name + "\"><ReportName>" + report + "</ReportName><Width>2in</Width><Height>0.5in</Height></Subreport>";

        private static Subreport Item(Report report, string name) =>
            report.Body.ReportItems.Cast<ReportItem>().OfType<Subreport>().Single(s => s.Name == name);

        [Fact]
        public void SubreportsTurnBackIntoRdlByLevel()
        {
            var main = Rdl(Sub("SubA", "detail") + Sub("SubB", "detail"));
            var detail = Rdl("<Textbox Name=\"Note\"><Value>=\"inner \" &amp; 1</Value><Width>2in</Width><Height>0.25in</Height></Textbox>" + Sub("Deep", "leaf"));
            var leaf = Rdl("<Textbox Name=\"Leaf\"><Value>leaf text</Value><Width>2in</Width><Height>0.25in</Height></Textbox>");
            var locator = new DefaultResourceLocator();
            var store = new ReportStore(main, locator);
            store.Register(Item(detail, "Deep"), leaf);
            store.Register(Item(main, "SubA"), detail);
            store.Register(Item(main, "SubB"), detail);

            var subreports = store.GetSubreports(locator);

            // SubA and SubB name the same report of the same parent: one entry.
            Assert.Equal(2, subreports.Subreports.Count);
            var byParent = subreports.Map;
            Assert.Equal(1, byParent.Single(m => m.ContainsKey("detail"))["detail"]);
            Assert.Equal(2, byParent.Single(m => m.ContainsKey("leaf"))["leaf"]);
            var again = ReportExtensions.FromString(subreports.Subreports[0]);
            var note = again.Body.ReportItems.Cast<ReportItem>().OfType<TextBox>().Single();
            Assert.Equal("=\"inner \" & 1", note.Value.ToString());
            Assert.Equal("leaf", Item(again, "Deep").ReportName);
            var leafAgain = ReportExtensions.FromString(subreports.Subreports[1]);
            Assert.Equal("leaf text", leafAgain.Body.ReportItems.Cast<ReportItem>().OfType<TextBox>().Single().Value.ToString());
        }

        [Fact]
        public void SubreportsThatHoldEachOtherHaveNoTree()
        {
            var a = Rdl(Sub("ToB", "b"));
            var b = Rdl(Sub("ToA", "a"));
            var store = new ReportStore(a, new DefaultResourceLocator());
            store.Register(Item(a, "ToB"), b);
            store.Register(Item(b, "ToA"), a);

            var error = Assert.Throws<Exception>(() => store.GetSubreports(new DefaultResourceLocator()));
            Assert.Equal("Unable to build subreports tree.", error.Message);
        }
    }
}

/*
 * Serves a report over HTTP. The single-segment route loads the report file named in configuration
 * and wires an in-memory table as its data. It returns the report for the JSON serializer set up
 * at startup. Any failure is logged and gives a null result.
 */
using GrapeCity.ActiveReports;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using RunTime_RDL_Report_in_Web.Reports;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace RunTime_RDL_Report_in_Web
{
    [Route("/")]
    public class HomeController : Controller
    {
        private readonly IConfiguration configuration;

        public HomeController(IConfiguration configuration) => this.configuration = configuration;

        [HttpGet("reports")]
        public ActionResult Reports()
        {
            return Redirect("Reports");
        }

        [HttpGet("{file}")]
        public object Resource(string file)
        {
            // This path only appears in the exception log; the requested file name does not choose
            // which report loads.
            var path = $"{Startup.EmbeddedReportsPrefix}.{file}";
            try
            {
                // A missing ReportPath makes the Replace below throw, which the catch turns into a
                // null result.
                string fileLocationInResource = configuration["ReportPath"];
                Debug.WriteLine("file path: " + fileLocationInResource);

                var reportDef = new ReportDefinition();

                // In case of use RDLX-JSON
                reportDef.rdlReport = new PageReport(new FileInfo(fileLocationInResource.Replace(".rdl", ".rdlx-json")));

                // In case of DataSource
                DataTable dt = new DataTable();
                dt.Columns.Add("model");
                dt.Columns.Add("type");
                dt.Rows.Add("model:A001", "type:Sedan");
                dt.Rows.Add("model:A002", "type:Pickup truck");
                // Every data source the report asks for receives this same two-row table, whose
                // cells are all strings.
                reportDef.rdlReport.Document.LocateDataSource += (sender, args) => args.Data = dt;

                return reportDef;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Exception information: {e.Message} Trace path: {path}");
            }

            return null;
        }

        public object Index()
        {
            return null;
        }
    }
}

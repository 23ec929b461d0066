using System;
using System.IO;
using System.Web;
using GrapeCity.ActiveReports.Aspnet.Viewer;
using GrapeCity.ActiveReports.Web;
using Microsoft.Owin.Builder;

namespace ClassicSite
{
    /// <summary>
    /// The site's application (Global.asax): the viewer's handlers over the site's Reports folder (api/reporting, which
    /// the WebForms viewer's pages call), and the OWIN viewer middleware (019) over the same folder under
    /// owin/reporting, its routes in System.Web's route table.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            var reports = new DirectoryInfo(Server.MapPath("~/Reports"));
            this.UseReporting(settings => settings.UseFileStore(reports));
            new AppBuilder().UseReportViewer(config =>
            {
                config.UseFileStore(reports);
                config.Prefix = "owin/reporting";
            });
        }
    }
}

using System;
using System.IO;
using System.Web;
using GrapeCity.ActiveReports.Web;

namespace ClassicSite
{
    /// <summary>The site's application (Global.asax): the viewer's handlers over the site's Reports folder.</summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            this.UseReporting(settings => settings.UseFileStore(new DirectoryInfo(Server.MapPath("~/Reports"))));
        }
    }
}

using System.IO;
using System.Web.Hosting;
using GrapeCity.ActiveReports.Aspnet.Designer;
using Owin;

namespace ClassicSite
{
    /// <summary>
    /// The site's OWIN startup (web.config's owin:appStartup; OwinHttpModule runs its pipeline before each request's
    /// handler): the OWIN designer host (071) under designer/, over the site's Reports folder. Its licence gate stands in
    /// that branch only, so the site's pages and the viewer's handlers answer beside it; the viewer it would register is
    /// left out, since Global.asax serves the viewer over the same folder.
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var reports = new DirectoryInfo(HostingEnvironment.MapPath("~/Reports"));
            app.Map("/designer", designer => designer.UseReportDesigner(config =>
            {
                config.UseFileStore(reports);
                config.Settings.Prefix = "/designer";
                config.Settings.OmitViewerConfiguration = true;
            }));
        }
    }
}

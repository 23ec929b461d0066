using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RunTime_RDL_Report_in_Web.Reports;

namespace RunTime_RDL_Report_in_Web
{
    public class Startup
    {
        /// <summary>
        /// Never assigned here, so the logged path starts with whatever this holds, possibly
        /// nothing.
        /// </summary>
        public static string EmbeddedReportsPrefix;

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Endpoint routing is turned off so that the legacy MVC middleware below can be used.
            services.AddMvc(options => options.EnableEndpointRouting = false).SetCompatibilityVersion(Microsoft.AspNetCore.Mvc.CompatibilityVersion.Version_2_1)
                // The returned ReportDefinition holds its report in a field: answered as its RDLX-JSON definition.
                .AddJsonOptions(options =>
                {
                    options.JsonSerializerOptions.IncludeFields = true;
                    options.JsonSerializerOptions.Converters.Add(new PageReportJsonConverter());
                });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // Must run before MVC so cross-origin responses carry the header; only origins are
            // opened, not methods or headers.
            app.UseCors(builder => builder.AllowAnyOrigin());
            app.UseMvcWithDefaultRoute();
        }
    }
}

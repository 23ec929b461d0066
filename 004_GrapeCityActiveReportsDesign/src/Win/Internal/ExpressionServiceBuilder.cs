/*
 * Builds the service container used for expression evaluation from a report. The container always
 * gets an IReportInformationService: the report's own one, or a new ReportInformationService when
 * the report is null or does not supply one. It gets Parameters only when the report provides
 * them.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Layout;
using IServiceContainer = GrapeCity.ActiveReports.Core.Rendering.IServiceContainer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ExpressionServiceBuilder
    {
        public IServiceContainer GetExpressionServices(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report)
        {
            var serviceContainer = new GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer();

            IReportInformationService reportInfo = null;
            if (null != report)
            {
                reportInfo = report.GetService(typeof(IReportInformationService)) as IReportInformationService;
            }

            // This fallback keeps the report information entry present for a null report, so
            // callers can read it without a null check.
            if (reportInfo == null)
            {
                reportInfo = new ReportInformationService("", "");
            }
            serviceContainer.AddService(typeof(IReportInformationService), reportInfo);

            // Parameters is optional; when the report is null or has none, no Parameters entry is
            // added to the container.
            var parameters = null != report ? report.GetService(typeof(Parameters)) as Parameters : null;
            if (parameters != null)
            {
                serviceContainer.AddService(typeof(Parameters), parameters);
            }

            return serviceContainer;
        }
    }
}

/*
 * Builds a new service container for expression evaluation from a report, carrying over the
 * report's information service (or an empty placeholder) and its Parameters when the report
 * supplies them.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ExpressionServiceFactory
	{
		public IServiceContainer GetExpressionServices(IReport report)
		{
			var result = new ServiceContainer();

			// A null report, or one without this service, still gets a placeholder, so this entry
			// is always present.
			var reportInfoService = report?.GetService(typeof(IReportInformationService)) as IReportInformationService
				?? new ReportInformationService("", "");
			result.AddService(typeof(IReportInformationService), reportInfoService);

			if (report?.GetService(typeof(Parameters)) is Parameters parameters)
			{
				result.AddService(typeof(Parameters), parameters);
			}

			return result;
		}
	}
}

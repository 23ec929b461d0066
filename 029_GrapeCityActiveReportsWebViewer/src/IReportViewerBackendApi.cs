using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using System;

namespace GrapeCity.ActiveReports.Web.Viewer
{
	/// <summary>
	/// Defines the interface 
	/// </summary>
	public interface IReportViewerBackendApi : IReportResourceProvider, IReportProvider
	{
		/// <summary>
		/// Gets the configuration provider of report viewer.
		/// </summary>
		IConfigurationProvider ConfigurationProvider { get; }

		/// <summary>
		/// Gets the font resolver that used by report viewer working.
		/// </summary>
		IFontResolver FontResolver { get; }

		/// <summary>
		/// Delegate is raised to locate third-party data sources.
		/// </summary>
		Func<LocateDataSourceArgs, object> LocateDataSource { get; set; }

		/// <summary>
		/// Delegate is raised to request the values of report parameters.
		/// </summary>
		Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded { get; set; }

		/// <summary>
		/// Delegate is raised to process the hyperlink.
		/// </summary>
		Func<string, string> ProcessHyperlink { get; set; }

		/// <summary>
		/// Returns the credentials of the requested data source.
		/// </summary>
		ResolveCredentials ResolveCredentials { get; set; }

		/// <summary>
		/// Returns the login and password of a certain page section.
		/// </summary>
		Func<object, string, LoginPasswordCredentials> ResolveSectionCredentials { get; set; }

		/// <summary>
		/// Gets the settings object of the viewer backend.
		/// </summary>
		ReportViewerSettings Settings { get; }
	}
}

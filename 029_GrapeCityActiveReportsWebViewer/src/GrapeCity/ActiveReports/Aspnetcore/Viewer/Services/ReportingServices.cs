using System;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Services
{
    
	/// <summary>
	/// Exposes public ActiveReports DAL API
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class ReportingServices
	{
		internal readonly IReportSource ReportsService;
		internal readonly Func<string, IStreamBuffer> StreamBufferFactory;
		internal readonly ViewerDocumentService Renderings;
		internal readonly bool IsWebForms;
		/// <summary>
		/// Each ReportingServices instance has its own registry, so documents are not shared
		/// between instances.
		/// </summary>
		internal readonly TaskRegistry DocumentsStore = new TaskRegistry();

		/// <summary>
		/// Instances are built only through the factory methods or
		/// ReportingSettings.CreateConfiguration.
		/// </summary>
		internal ReportingServices(IReportSource reportsService, Func<string, IStreamBuffer> streamBuffer, ViewerDocumentService renderings, bool isWebForms)
		{
			ReportsService = reportsService;
			StreamBufferFactory = streamBuffer;
			Renderings = renderings;
			IsWebForms = isWebForms;
		}

		/// <summary>
		/// Given report viewer settings object, creates a public ActiveReports DAL API
		/// </summary>
		/// <param name="settings">Report viewer settings.</param>
		/// <param name="isWebForms">Is it Web Forms</param>
		/// <param name="connectionStringReader">ASP.NET Web Forms connection string reader callback</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static ReportingServices CreateConfiguration(ReportingSettings settings, bool isWebForms = false, Func<string, string>? connectionStringReader = null)
		{
			// Throws when the settings have no report source.
			return settings.CreateConfiguration(isWebForms, connectionStringReader);
		}

		/// <summary>
		/// Given report viewer settings object, creates a public ActiveReports DAL API
		/// </summary>
		/// <param name="backendApi">The instance of a class that implements backend API of ActiveReports report viewer.</param>
		/// <param name="isWebForms">Is it Web Forms</param>
		/// <param name="connectionStringReader">ASP.NET Web Forms connection string reader callback</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static ReportingServices CreateReportingServices(IReportViewerBackendApi backendApi, bool isWebForms = false, Func<string, string>? connectionStringReader = null)
		{
			return ReportViewerConfiguration.CreateReportingServices(backendApi, isWebForms, connectionStringReader);
		}

		/// <summary>
		/// Given report viewer configuration object, creates a public ActiveReports DAL API
		/// </summary>
		/// <param name="configuration">Report viewer configuration.</param>
		/// <param name="isWebForms">Is it Web Forms</param>
		/// <param name="connectionStringReader">ASP.NET Web Forms connection string reader callback</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static ReportingServices CreateReportingServices(ReportViewerConfiguration configuration, bool isWebForms = false, Func<string, string>? connectionStringReader = null)
		{
			return configuration.CreateReportingServices(isWebForms, connectionStringReader);
		}

		/// <summary>
		/// Returns the instance for the specified report id.
		/// The type of instance is specified by report store.
		/// </summary>
		/// <param name="reportId">Report id.</param>
		/// <returns>Report instance.</returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public object GetReport(string reportId)
		{
			// Result type depends on the store and may be null, for example from a custom store
			// function.
			return ReportsService.GetReport(reportId);
		}
	}
}

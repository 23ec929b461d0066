using System.IO;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// What UseReportDesigner's configuration callback fills (declared nowhere: written from ConfigureExtensions, which
	/// builds the backend with CreateBackendApi and hands ViewerConfig to the viewer it registers; UseFileStore as the
	/// viewer's ReportViewerConfiguration.UseFileStore and the obsolete DesignerSettings.UseFileStore: reports and
	/// resources from one folder).
	/// </summary>
	public class ReportDesignerConfiguration
	{
		private IReportStore _reportStore;
		private IResourceRepositoryProvider _resourceProvider;

		/// <summary>The viewer's configuration; null registers the viewer with its defaults.</summary>
		public ReportViewerConfiguration ViewerConfig { get; set; }

		/// <summary>The designer's settings handed to the backend.</summary>
		public ReportDesignerSettings Settings { get; set; } = new ReportDesignerSettings();

		/// <summary>Reports and their resources from the folder (and its subfolders unless useTopDirectoryOnly).</summary>
		public ReportDesignerConfiguration UseFileStore(DirectoryInfo rootPath, bool useTopDirectoryOnly = true)
		{
			_reportStore = new FileReportStore(rootPath, useTopDirectoryOnly);
			_resourceProvider = new TypedResourceRepository(rootPath, useTopDirectoryOnly);
			return this;
		}

		/// <summary>The backend on the configured store; with none, ReportDesignerBackend refuses.</summary>
		public IReportDesignerBackendApi CreateBackendApi()
			=> new ReportDesignerBackend(_reportStore, _resourceProvider) { Settings = Settings };
	}
}

using System;
using System.IO;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Reports and their resources from one folder (written from its caller, ReportingSettings.UseFileStore; declared
	/// nowhere in the tree): the report provider over the folder's files, as UseEmbeddedTemplates builds one over
	/// embedded resources.
	/// </summary>
	internal sealed class FileStoreReportsService : ReportProvider, IReportSource
	{
		private readonly Uri _baseUri;

		public FileStoreReportsService(DirectoryInfo rootFolder, Func<IConfigurationProvider> config)
			: this(new DirectoryResourceProvider(rootFolder), config)
		{
			_baseUri = new Uri(rootFolder.FullName);
		}

		/// <summary>
		/// The viewer's locator based on the folder: the data providers' adapters (CSV, JSON) resolve a data file's
		/// relative path against the locator's base, so the file is read beside the report, not from the working folder.
		/// </summary>
		ResourceLocator IReportSource.GetResourceLocator(string reportId)
		{
			var locator = GetResourceLocator(reportId);
			locator.BaseUri = _baseUri;
			return locator;
		}

		private FileStoreReportsService(DirectoryResourceProvider files, Func<IConfigurationProvider> config)
			: this(files, new FileReportProvider(files), config)
		{
		}

		private FileStoreReportsService(DirectoryResourceProvider files, FileReportProvider reports, Func<IConfigurationProvider> config)
			: base(reports.GetReport, reports.GetReportDescriptor, files.GetFileData, config)
		{
		}
	}
}

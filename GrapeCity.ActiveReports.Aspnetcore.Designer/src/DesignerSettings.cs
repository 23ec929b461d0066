using SOLDENIX.ActiveReports.Aspnetcore.Designer.Internal;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Services;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Configuration;
using System;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer
{
	/// <summary>
	/// Manages designer settings.
	/// </summary>
	[Obsolete]
	public class DesignerSettings
	{
		ISharedDataSourceService _sharedDataSourceService;
		IDataSetsService _dataSetsService;
		IResourcesService _resourcesService;
		GrapeCity.ActiveReports.Web.Designer.IReportStore _reportStore;
		GrapeCity.ActiveReports.Web.Designer.IResourceRepositoryProvider _resourceProvider;
		DataProviderInfo[] _dataProviders;
		/// <summary>
		/// With a null path, the default configuration provider is used until UseConfig replaces
		/// it.
		/// </summary>
		IConfigurationProvider _config = new FileConfigurationProvider(null);
		Func<object> _locateDataSource;

		/// <summary>
		/// Gets or sets a value indicating whether the Designer API endpoints are available on the server.
		/// The default value is true.
		/// </summary>
		public bool EnabledDataApi = true;

		/// <summary>
		/// Gets or sets a path to API of report designer.
		/// The default value is "/api".
		/// </summary>
		public string Prefix { get; set; } = "/api";

		/// <summary>
		/// Sets the path to the root folder, where report files are saved.
		/// </summary>
		/// <param name="rootPath">Path to the root folder.</param>
		/// <param name="useTopDirectoryOnly">
		/// Indicates whether to use only the top directory for searching, or to search subdirectories also.
		/// </param>
		public void UseFileStore(DirectoryInfo rootPath, bool useTopDirectoryOnly = true)
		{
			// Both the report store and the resource provider are built from the same root and
			// search depth. CreateConfiguration needs both of them to be set.
			_reportStore = new FileReportStore(rootPath, useTopDirectoryOnly);
			// The boolean is mapped onto FileStoreOptions. A value of true means only the top
			// directory is searched.
			_resourceProvider = new ResourceProvider(rootPath, null, useTopDirectoryOnly
				? FileStoreOptions.TopDirectoryOnly : FileStoreOptions.AllDirectories);
		}

		/// <summary>
		/// Sets information about data providers.
		/// </summary>
		/// <param name="providers">Provides metadata for data provider.</param>
		public void UseDataProviders(DataProviderInfo[] providers)
		{
			// The array is kept as given. It is converted only when CreateConfiguration runs, and
			// a null array stays null.
			_dataProviders = providers;
		}

		/// <summary>
		/// Sets custom resources service.
		/// </summary>
		/// <param name="resourcesService">Represents the resources service.</param>
		public void UseCustomStore(IResourcesService resourcesService)
		{
			// Once set, this service takes precedence over any file store in CreateConfiguration.
			_resourcesService = resourcesService;
		}

		/// <summary>
		/// Sets data set templates service.
		/// </summary>
		/// <param name="dataSetsService">Represents the data set templates service.</param>
		public void UseDataSetTemplates(IDataSetsService dataSetsService)
		{
			_dataSetsService = dataSetsService;
		}

		/// <summary>
		/// Sets shared data source service.
		/// </summary>
		/// <param name="sharedDataSourceService">Represents the shared data source service.</param>
		public void UseSharedDataSources(ISharedDataSourceService sharedDataSourceService)
		{
			_sharedDataSourceService = sharedDataSourceService;
		}

		/// <summary>
		/// Sets path to the configuration file.
		/// </summary>
		/// <param name="path">Path to the configuration file.</param>
		public void UseConfig(string path)
		{
			_config = new FileConfigurationProvider(path);
		}

		/// <summary>
		/// Sets delegate that provides a data source for the dataset when previewing a report.
		/// </summary>
		/// <param name="locateDataSource">The delegate that returns the data source.</param>
		public void SetLocateDataSource(Func<object> locateDataSource)
		{
			_locateDataSource = locateDataSource;
		}

		/// <summary>
		/// The settings are resolved into a configuration. A custom resources service wins over the
		/// file store, and having neither throws.
		/// </summary>
		internal ApiConfiguration CreateConfiguration()
		{
			SOLDENIX.ActiveReports.Aspnetcore.Designer.Internal.IResourceRepositoryProvider resourceProvider;
			SOLDENIX.ActiveReports.Aspnetcore.Designer.Internal.IReportStore reportStore;
			// In this branch the shared data source and dataset services are passed through as
			// they are, even when they are null.
			if (_resourcesService != null)
			{
				reportStore = new ReportStore(_resourcesService);
				resourceProvider = new ResourceRepositoryProvider(_resourcesService, _sharedDataSourceService, _dataSetsService);
			}
			else if (_reportStore != null && _resourceProvider != null)
			{
				// This branch needs both file-store objects, which UseFileStore always sets
				// together.
				resourceProvider = new FileResourceRepositoryProvider(_resourceProvider);
				reportStore = new ReportResourceStore(_reportStore, _resourceProvider);
				// Shared data source and dataset services are attached only when the provider is
				// the concrete ResourceProvider. Any other provider ignores them.
				if (_resourceProvider is ResourceProvider resourceProv)
				{
					// Each service is added only when set, so missing services register no content
					// provider.
					if (_sharedDataSourceService != null)
						resourceProv.AddProvider(ResourceType.DataSource,
							new DataSourceFileContentProvider(_sharedDataSourceService));
					if (_dataSetsService != null)
						resourceProv.AddProvider(ResourceType.DataSet,
							new DataSetFileContentProvider(_dataSetsService));
				}
			}
			else throw new Exception("Resources service is not properly configured");

			// Obsolete provider entries are copied into the Web.Designer type. The copy runs that
			// type's constructor checks again, and null providers give a null array.
			var dataProviders = _dataProviders?
				.Select(p => new Web.Designer.DataProviderInfo(p.InvariantName, p.AssemblyQualifiedName, p.AdapterAssemblyQualifiedName))
				.ToArray();
			// The false argument is passed as a fixed value. EnabledDataApi controls whether the
			// data endpoints are exposed.
			return new ApiConfiguration(reportStore, resourceProvider,
				dataProviders, _config, _locateDataSource, false, EnabledDataApi);
		}
	}

}

/*
 * Collects report sources, resource sources, configuration, fonts, caching and callbacks through
 * Use methods, most of which can be chained. It then turns them into a backend API and the
 * reporting services behind it. Providers are kept in registration order but queried newest first,
 * and returning null passes the request to the next one. CreateBackendApi wraps the lists in
 * lookup functions that read them on each call and shares this instance's settings object, while
 * the callback properties are copied at that moment. CreateReportingServices builds on that
 * backend to add stream buffering, report lookup and rendering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Web.Viewer.Internal;
using GARRITO;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    using FontResolverAdapter = GrapeCity.ActiveReports.Internal.FontResolverAdapter;
    public class ReportViewerConfiguration
    {
        /// <summary>
        /// Creates and discards one PageReport when the type is first used, before any instance or
        /// static member runs.
        /// </summary>
        static ReportViewerConfiguration()
        {
            new PageReport();
        }

        public ReportViewerConfiguration()
        {
        }

        /// <summary>
        /// Configures using report templates (*.rdlx) from the specified directory.
        /// </summary>
        /// <param name="baseDir">The directory with reports.</param>
        public void UseFileStore(DirectoryInfo baseDir)
        {
            // One provider instance serves both report templates and resources from the same
            // directory.
            var fileProvider = new DirectoryResourceProvider(baseDir);
            UseReportProvider(new FileReportProvider(fileProvider));

            UseResourceProvider(info =>
            {
                try
                {
                    return ResourceProviderExtensions.GetFileData(fileProvider, info);
                }
                catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// Configures using report templates (*.rdlx) embedded into the specified assembly.
        /// </summary>
        /// <param name="resourcePrefix">Embedded resource file prefix.</param>
        /// <param name="assembly">The executing assembly.</param>
        public void UseEmbeddedTemplates(string resourcePrefix, Assembly assembly)
        {
            var fileProvider = new EmbeddedResourceProvider(assembly, resourcePrefix);
            UseReportProvider(new FileReportProvider(fileProvider));

            UseResourceProvider(info =>
            {
                try
                {
                    // Only info.Name is used for the lookup, whereas the directory store passes
                    // the whole ResourceInfo.
                    return fileProvider.GetFileData(info.Name);
                }
                catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// Configures the code-based section reports.
        /// </summary>
        /// <param name="assembly">An assembly with code-based reports.</param>
        /// <param name="defaultNamespace">A namespace with code-based reports.</param>
        public void UseCodeBasedSectionReports(Assembly assembly, string defaultNamespace)
        {
            // Replaces any earlier code-based source, so only the last call counts. It is used
            // only by the instance CreateReportingServices, since the static overload passes null.
            this._codeBasedService = new GrapeCity.ActiveReports.Web.Internal.ReportLocator(assembly, defaultNamespace);
        }

        /// <summary>
        /// Configures the runtime report initializer.
        /// </summary>
        /// <param name="runtimeReportInitializer">Runtime report initializer.</param>
        public void UseRuntimeReportInitializer(IRuntimeReportInitializer runtimeReportInitializer)
        {
            // Likewise, only the last runtime initializer is kept.
            this._runtimeService = new ReportResourceProvider(runtimeReportInitializer);
        }

        /// <summary>
        /// Later registrations take precedence because lookups walk this list in reverse. Example:
        /// after UseFileStore and then this call, the new provider is asked first. The directory is
        /// used only when the new provider gives null or throws ReportNotFoundException.
        /// </summary>
        public ReportViewerConfiguration UseReportProvider(IReportProvider reportProvider)
        {
            _reportProviders.Add(reportProvider ?? throw new ArgumentNullException(nameof(reportProvider)));
            return this;
        }

        /// <summary>
        /// Both delegates are checked before anything is registered, so a failed call leaves the
        /// provider list unchanged.
        /// </summary>
        public ReportViewerConfiguration UseReportProvider(GetReportFn getReport, GetReportDescriptorFn getReportDescriptor)
        {
            if (getReport == null)
            {
                throw new ArgumentNullException(nameof(getReport));
            }

            if (getReportDescriptor == null)
            {
                throw new ArgumentNullException(nameof(getReportDescriptor));
            }

            return UseReportProvider(new DelegateReportProvider(getReport, getReportDescriptor));
        }

        public ReportViewerConfiguration UseResourceProvider(IReportResourceProvider reportResourcesPro)
        {
            _resourceProviders.Add(reportResourcesPro ?? throw new ArgumentNullException(nameof(reportResourcesPro)));
            return this;
        }

        public ReportViewerConfiguration UseResourceProvider(GetResourceFn getResource)
        {
            _resourceProviders.Add(new DelegateResourceProvider(getResource ?? throw new ArgumentNullException(nameof(getResource))));
            return this;
        }

        /// <summary>
        /// Replaces the configuration provider. The default is a file provider created with a null
        /// path.
        /// </summary>
        public ReportViewerConfiguration UseConfig(string path)
        {
            _config = new FileConfigurationProvider(path);
            return this;
        }

        public ReportViewerConfiguration UseConfig(IConfigurationProvider provider)
        {
            _config = provider;
            return this;
        }

        /// <summary>
        /// Null is accepted; CreateFontFactory then falls back to the configured or default fonts
        /// factory.
        /// </summary>
        public ReportViewerConfiguration UseFontResolver(IFontResolver fontResolver)
        {
            _fontResolver = fontResolver;
            return this;
        }

        /// <summary>
        /// The callback edits the existing CacheDataSettings in place, and a null callback changes
        /// nothing.
        /// </summary>
        public ReportViewerConfiguration UseCacheDataStorage(Action<CacheDataSettings> settings)
        {
            settings?.Invoke(_settings.CacheDataSettings);
            return this;
        }

        /// <summary>
        /// Replaces any earlier array. GetDataProviders later places these ahead of the providers
        /// from configuration.
        /// </summary>
        public ReportViewerConfiguration UseDataProviders(DataProviderInfo[] dataProviderInfos)
        {
            _settings.DataProviders = dataProviderInfos;
            return this;
        }

        public Func<LocateDataSourceArgs, object> LocateDataSource { get; set; }

        public Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded { get; set; }

        public Func<string, string> ProcessHyperlink { get; set; }

        public ResolveCredentials ResolveCredentials { get; set; }

        public string Prefix
        {
            get => _settings.Prefix;
            set => _settings.Prefix = value;
        }

        public IReportViewerBackendApi CreateBackendApi()
        {
            // This lookup has no exception handling, so a provider that throws ends the search. A
            // provider that returns null passes the search to the one registered before it.
            ReportDescriptor GetReportDescriptor(string reportId) =>
                this._reportProviders.Reverse()
                    .Select(p => p.GetReportDescriptor(reportId))
                    .FirstOrDefault(s => s != null);

            // ReportNotFoundException is treated as "not here". The result is null only when every
            // provider declines.
            Stream GetReport(string reportId) =>
                this._reportProviders.Reverse()
                    .Select(p =>
                    {
                        try { return p.GetReport(reportId); }
                        catch (ReportNotFoundException) { return null; }
                    })
                    .FirstOrDefault(s => s != null);

            Stream GetResource(ResourceInfo resource) =>
                this._resourceProviders.Reverse()
                    .Select(p => p.GetResource(resource))
                    .FirstOrDefault(s => s != null);


            // Settings is the same object this configuration holds, so later changes through
            // UseCacheDataStorage, UseDataProviders or Prefix reach the backend. The callback
            // properties are captured by value at this point.
            return new ReportViewerBackend(GetReportDescriptor, GetReport, GetResource)
            {
                Settings = _settings,
                ConfigurationProvider = _config,
                FontResolver = _fontResolver,
                ProcessHyperlink = ProcessHyperlink,
                ResolveCredentials = ResolveCredentials,
                LocateDataSource = LocateDataSource,
                ReportParameterValuesNeeded = ReportParameterValuesNeeded
            };
        }

        internal ReportingServices CreateReportingServices(bool isWebForms = false, Func<string, string> connectionStringReader = null)
        {
            // Builds a new backend on each call, then adds buffering, report lookup and rendering
            // on top of it.
            var backendApi = CreateBackendApi();

            // A backend whose Settings or CacheDataSettings is null gets a new CacheDataSettings:
            // memory storage with compression on.
            var streamBufferFactory = CreateStreamBuffer(backendApi.Settings?.CacheDataSettings ?? new CacheDataSettings());

            // Configuration is passed as a function, so the provider reads _config only when it
            // needs it and sees a later UseConfig.
            var reportsService = new ReportProvider(
                backendApi.GetReport,
                backendApi.GetReportDescriptor,
                backendApi.GetResource,
                () => this._config,
                this._codeBasedService,
                this._runtimeService);

            var renderingService = CreateRenderingService(backendApi, connectionStringReader);

            return new ReportingServices(reportsService, streamBufferFactory, renderingService, isWebForms);
        }

        /// <summary>
        /// Serves a backend built elsewhere, so no configuration accessor, code-based source or
        /// runtime source is given.
        /// </summary>
        internal static ReportingServices CreateReportingServices(
            IReportViewerBackendApi backendApi,
            bool isWebForms = false,
            Func<string, string> connectionStringReader = null)
        {
            var streamBufferFactory = CreateStreamBuffer(backendApi.Settings?.CacheDataSettings ?? new CacheDataSettings());

            var reportsService = new ReportProvider(
                backendApi.GetReport,
                backendApi.GetReportDescriptor,
                backendApi.GetResource,
                null,
                null,
                null);

            var renderingService = CreateRenderingService(backendApi, connectionStringReader);

            return new ReportingServices(reportsService, streamBufferFactory, renderingService, isWebForms);
        }

        /// <summary>
        /// Both parameter objects share one fonts factory, one data provider list and the same
        /// hyperlink and parameter callbacks.
        /// </summary>
        private static ViewerDocumentService CreateRenderingService(IReportViewerBackendApi backendApi, Func<string, string> connectionStringReader)
        {
            var config = new ReportingConfiguration(backendApi.ConfigurationProvider);
            ConfigurationExtensions.GetLineBreakingAlgorithm(config);
            var fontsFactory = CreateFontFactory(config, backendApi.FontResolver);
            var dataProviders = GetDataProviders(config, backendApi.Settings?.DataProviders);

            var defaultParameters = new ReportHooks(
                InitDefaultLocateDataSource(backendApi),
                backendApi.LocateDataSource,
                backendApi.ReportParameterValuesNeeded,
                backendApi.ResolveCredentials,
                dataProviders,
                backendApi.ProcessHyperlink,
                fontsFactory,
                backendApi.ConfigurationProvider,
                connectionStringReader);

            var paginatedParameters = new RenderContext(
                backendApi.ReportParameterValuesNeeded,
                backendApi.ProcessHyperlink,
                fontsFactory,
                config,
                dataProviders,
                backendApi.ResolveSectionCredentials);
            return MetricsFactory.GetRenderingService(defaultParameters, paginatedParameters);
        }

        /// <summary>
        /// The storage kind is chosen once from CacheDataPath, but UseCompression is read on every
        /// call. Example: with a null path and compression on, each id gets a DeflateStreamBuffer
        /// over a new MemoryStreamBuffer. With a path set, each id gets its own subdirectory
        /// created under it.
        /// </summary>
        private static Func<string, IStreamBuffer> CreateStreamBuffer(CacheDataSettings settings)
        {
            Func<string, IStreamBuffer> buffer = settings.CacheDataPath != null
                ? (id => new DirectoryStreamBuffer(settings.CacheDataPath.CreateSubdirectory(id)))
                : (Func<string, IStreamBuffer>)(_ => new MemoryStreamBuffer());

            return (id =>
            {
                if (!settings.UseCompression) { return buffer(id); }
                IStreamBuffer streamBuffer = new DeflateStreamBuffer(buffer(id));
                return streamBuffer;
            });
        }

        /// <summary>
        /// An explicit resolver wins. Otherwise a fonts factory from configuration is used, and
        /// failing that a new default FontsFactory.
        /// </summary>
        private static Drawing.Core.IFontsFactory CreateFontFactory(
            IConfigurationManager config, IFontResolver fontResolver) =>
            fontResolver != null
                ? new FontResolverAdapter(fontResolver)
                : ConfigurationExtensions.GetFontsFactory(config) ?? new Drawing.Core.FontsFactory(
                    true, null, null, true);

        /// <summary>
        /// Providers from code come first, followed by configured ones that name an
        /// assembly-qualified type, and duplicates are kept. Example: two from code plus three
        /// configured, one without a type name, give a list of four.
        /// </summary>
        private static IList<DataProviderInfo> GetDataProviders(IConfigurationManager config, DataProviderInfo[] providers)
        {
            var list = new List<DataProviderInfo>();
            if (providers != null)
            {
                foreach (var info in providers)
                {
                    list.Add(info);
                }
            }
            foreach (var info in config.DataProviders)
            {
                if (info.AssemblyQualifiedName != null)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        private static Func<GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs, object> InitDefaultLocateDataSource(IReportViewerBackendApi backendApi)
        {
            return lds =>
            {
                if (!string.IsNullOrEmpty(lds.Name) && !lds.Name.StartsWith(_http) && !lds.Name.StartsWith(_https))
                {
                    return backendApi.GetResource(new ResourceInfo(lds.Name, ResourceType.DataSource));
                }
                return null;
            };
        }

        private static string _http = "http://";

        private static string _https = "https://";

        /// <summary>
        /// Both lists keep registration order; lookups read them newest first.
        /// </summary>
        private readonly IList<IReportProvider> _reportProviders = new List<IReportProvider>();
        private readonly IList<IReportResourceProvider> _resourceProviders = new List<IReportResourceProvider>();
        private IConfigurationProvider _config = new FileConfigurationProvider(null);
        private readonly ReportViewerSettings _settings = new ReportViewerSettings();
        /// <summary>
        /// Stays null unless the matching Use method is called, and is passed as-is to
        /// ReportProvider.
        /// </summary>
        private IReportSource _codeBasedService = null;
        private IReportSource _runtimeService = null;
        private IFontResolver _fontResolver;
    }
}

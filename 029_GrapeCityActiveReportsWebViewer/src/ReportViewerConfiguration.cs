/*
 * Collects report and resource providers, services, configuration, font and cache settings through
 * its Use methods, then turns them into a backend API and reporting services. Providers are kept
 * in registration order but queried newest first, and the first non-null answer wins, so a later
 * registration overrides an earlier one for the same id. CreateBackendApi reads the provider lists
 * lazily and shares the settings object, so later registrations and setting changes still apply;
 * the configuration provider, font resolver and callbacks are copied when it runs.
 * CreateReportingServices builds that API, a per-id stream buffer factory and a rendering service,
 * and bundles them together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing.Text;
using System.Reflection;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary>
    /// Configures the Active Reports core viewer.
    /// </summary>
    public class ReportViewerConfiguration
    {
        /// <summary>
        /// InitDefaultLocateDataSource uses these prefixes to leave data source names that are web
        /// URLs to other locators.
        /// </summary>
        private const string _http = "http://";
        private const string _https = "https://";
        private readonly IList<IReportProvider> _reportProviders = new List<IReportProvider>();
        private readonly IList<IReportResourceProvider> _resourceProviders = new List<IReportResourceProvider>();

        private IReportsService _codeBasedService;
        private IReportsService _runtimeService;
        /// <summary>
        /// Starts as a file configuration provider with a null path until UseConfig replaces it.
        /// </summary>
        private IConfigurationProvider _config = new FileConfigurationProvider(null);
        private IFontResolver _fontResolver;
        private readonly ReportViewerSettings _settings = new ReportViewerSettings();

        /// <summary>
        /// The created PageReport is discarded, so this runs only for the side effects of its
        /// construction, once before any member of this class is used.
        /// </summary>
        static ReportViewerConfiguration()
        {
            new PageReport();
        }

        /// <summary>
        /// Specifies that report files and external resources (images, data sources)
        /// can be located in the directory <paramref name="baseDir"/> or its child directories.
        /// </summary>
        public void UseFileStore(DirectoryInfo baseDir)
        {
            // Reports and resources are both read through this one provider rooted at baseDir.
            var file = new DirectoryFileProvider(baseDir);
            UseReportProvider(new EmbeddedReportLoader(file));

            // A missing file or directory becomes null, so the lookup in CreateBackendApi moves on
            // to earlier-registered resource providers; any other exception propagates.
            GetResourceFn getResource = (info) =>
            {
                try
                {
                    return FileProviderHelpers.GetFileData(file, info);
                }
                catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    return null;
                }
            };
            UseResourceProvider(getResource);
        }
        /// <summary>
        /// Specifies that report files and external resources (images, data sources, etc.)
        /// are embedded in the assembly.<br/>
        /// Assembly resource names resulted from the parameter <paramref name="resourcePrefix"/>
        /// are valid URIs.
        /// </summary>
        public void UseEmbeddedTemplates(string resourcePrefix, Assembly assembly)
        {
            var file = new AssemblyFileProvider(assembly, resourcePrefix);
            UseReportProvider(new EmbeddedReportLoader(file));

            // Looks up the resource by its name alone, whatever its resource type.
            GetResourceFn getResource = info =>
            {
                try
                {
                    return file.GetFileData(info.Name);
                }
                catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    return null;
                }
            };
            UseResourceProvider(getResource);
        }

        /// <summary>
        /// Replaces any earlier code-based service, so only the last call counts; unlike the other
        /// Use methods, this one does not return the instance for chaining.
        /// </summary>
        public void UseCodeBasedSectionReports(Assembly assembly, string defaultNamespace)
        {
            _codeBasedService =
                new CodeBasedReportService(assembly, defaultNamespace);
        }

        public void UseRuntimeReportInitializer(IRuntimeReportInitializer runtimeReportInitializer)
        {
            _runtimeService = new RuntimeReportService(runtimeReportInitializer);
        }

        public ReportViewerConfiguration UseReportProvider(IReportProvider reportProvider)
        {
            // Null is rejected here, so the lookups never call into a null provider.
            _reportProviders.Add(reportProvider ?? throw new ArgumentNullException(nameof(reportProvider)));
            return this;
        }

        public ReportViewerConfiguration UseReportProvider(GetReportFn getReport, GetReportDescriptorFn getReportDescriptor)
        {
            if (getReport == null) throw new ArgumentNullException(nameof(getReport));
            if (getReportDescriptor == null) throw new ArgumentNullException(nameof(getReportDescriptor));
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

        public ReportViewerConfiguration UseConfig(string path)
        {
            _config = new FileConfigurationProvider(path);
            return this;
        }

        public ReportViewerConfiguration UseConfig(IConfigurationProvider provider)
        {
            // Unlike the provider methods, this accepts null without checking.
            _config = provider;
            return this;
        }

        public ReportViewerConfiguration UseFontResolver(IFontResolver fontResolver)
        {
            _fontResolver = fontResolver;
            return this;
        }

        /// <summary>
        /// The callback edits the shared CacheDataSettings in place, so its changes reach any
        /// backend API already created; a null callback does nothing.
        /// </summary>
        public ReportViewerConfiguration UseCacheDataStorage(Action<CacheDataSettings> settings)
        {
            if (settings != null)
            {
                settings(_settings.CacheDataSettings);
            }

            return this;
        }

        public ReportViewerConfiguration UseDataProviders(DataProviderInfo[] dataProviderInfos)
        {
            // Replaces any earlier array; GetDataProviders lists these ahead of the providers from
            // configuration.
            _settings.DataProviders = dataProviderInfos;
            return this;
        }

        /// <summary>
        /// Custom function for obtaining external data sources such as embedded
        /// resources or data source files that are not attached to a report.
        /// </summary>
        /// <returns>The object that describes external data source or null if not located.</returns>
        public Func<LocateDataSourceArgs, object> LocateDataSource { get; set; }

        public Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded { get; set; }
        public Func<string, string> ProcessHyperlink { get; set; }

        public ResolveCredentials ResolveCredentials { get; set; }

        /// <summary>
        /// Reads and writes the shared settings object, so a change here also reaches backend APIs
        /// created earlier.
        /// </summary>
        public string Prefix
        {
            get { return _settings.Prefix; }
            set { _settings.Prefix = value; }
        }

        public IReportViewerBackendApi CreateBackendApi()
        {
            // Enumerable.Reverse copies the list each time the lambda runs, so every lookup sees
            // the providers registered by then. With A then B registered, B is asked first, and A
            // only when B returns null.
            GetReportDescriptorFn getReportDescriptor = reportId =>
                _reportProviders.Reverse().Select(p => p.GetReportDescriptor(reportId)).FirstOrDefault(s => s != null);
            // A provider that throws ReportNotFoundException counts as not found and the search
            // moves on; any other exception ends the lookup.
            GetReportFn getReport = reportId =>
                _reportProviders.Reverse().Select(p =>
                    {
                        try
                        {
                            return p.GetReport(reportId);
                        }
                        catch (ReportNotFoundException)
                        {
                            return null;
                        }
                    })
                    .FirstOrDefault(s => s != null);
            GetResourceFn getResource = resource =>
                _resourceProviders.Reverse().Select(p => p.GetResource(resource)).FirstOrDefault(s => s != null);
            // Settings is the same object as _settings, while the other properties take their
            // current values and miss later changes.
            return new ReportViewerBackendApi(getReportDescriptor, getReport, getResource, _codeBasedService, _runtimeService)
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

        internal ReportingServices CreateReportingServices(
            DirectoryInfo rootDir = null,
            bool isWebForms = false,
            Func<string, string> connectionStringReader = null)
        {
            var backendApi = CreateBackendApi();
            // Falls back to default cache settings (memory, compressed) when the API has no
            // settings.
            var createBuffer = CreateStreamBuffer(backendApi.Settings?.CacheDataSettings ?? new CacheDataSettings());

            // The configuration is read from _config on each call, and the data provider list is
            // rebuilt every time the last delegate runs.
            var viewerService = new ConfiguredReportsService(
                reportId => backendApi.GetReport(reportId),
                reportId => backendApi.GetReportDescriptor(reportId),
                info => backendApi.GetResource(info),
                () => _config,
                rootDir,
                _codeBasedService,
                _runtimeService,
                () => GetDataProviders(new ReportingConfiguration(_config), backendApi.Settings?.DataProviders));

            var rendering = CreateRenderingService(backendApi, connectionStringReader);

            return new ReportingServices(viewerService, createBuffer, rendering, isWebForms);
        }

        /// <summary>
        /// Builds the same services for any backend API, taking configuration, code-based and
        /// runtime services from the API rather than from this instance.
        /// </summary>
        internal static ReportingServices CreateReportingServices(
            IReportViewerBackendApi backendApi,
            DirectoryInfo rootDir = null,
            bool isWebForms = false,
            Func<string, string> connectionStringReader = null)
        {
            var createBuffer = CreateStreamBuffer(backendApi.Settings?.CacheDataSettings ?? new CacheDataSettings());

            var viewerService = new ConfiguredReportsService(
                reportId => backendApi.GetReport(reportId),
                reportId => backendApi.GetReportDescriptor(reportId),
                info => backendApi.GetResource(info),
                () => backendApi.ConfigurationProvider,
                rootDir,
                backendApi.CodeBasedService,
                backendApi.RuntimeService,
                () => GetDataProviders(new ReportingConfiguration(backendApi.ConfigurationProvider), backendApi.Settings?.DataProviders));

            var rendering = CreateRenderingService(backendApi, connectionStringReader);

            return new ReportingServices(viewerService, createBuffer, rendering, isWebForms);
        }

        private static RenderingService CreateRenderingService(IReportViewerBackendApi backendApi, Func<string, string> connectionStringReader)
        {
            var config = new ReportingConfiguration(backendApi.ConfigurationProvider);

            ConfigurationExtensions.GetLineBreakingAlgorithm(config); // init default linebreaking algorithm
            var facroty = CreateFontFactory(config, backendApi.FontResolver);

            // Rendering resolves the data provider list once here, whereas the viewer service's
            // delegate rebuilds it on each call.
            var providers = GetDataProviders(config, backendApi.Settings?.DataProviders);

            // Both the default locator and the user's LocateDataSource are passed in, so names the
            // default skips, such as web URLs, can still be handled.
            var loader = new ReportRenderOptions(
                InitDefaultLocateDataSource(backendApi),
                backendApi.LocateDataSource,
                backendApi.ReportParameterValuesNeeded,
                backendApi.ResolveCredentials,
                providers,
                backendApi.ProcessHyperlink,
                facroty,
                backendApi.ConfigurationProvider, 
                connectionStringReader);

            var sectionRenderingService = new RenderingOptions(
                backendApi.ReportParameterValuesNeeded,
                backendApi.ProcessHyperlink,
                facroty,
                config,
                providers,
                backendApi.ResolveSectionCredentials);

            return RenderingServiceFactory.GetRenderingService(loader, sectionRenderingService);
        }

        /// <summary>
        /// Whether CacheDataPath is set is checked once, here; UseCompression is read on every call
        /// of the returned function. With a path set and compression on, id "abc" yields a
        /// compressed buffer over a new subdirectory "abc" of that path; with no path, each id gets
        /// a fresh memory buffer.
        /// </summary>
        private static Func<string, IStreamBuffer> CreateStreamBuffer(CacheDataSettings settings)
        {
            Func<string, IStreamBuffer> buffer = settings.CacheDataPath != null
                ? (id) => new DirectoryStreamBuffer(settings.CacheDataPath.CreateSubdirectory(id))
                : new Func<string, IStreamBuffer>((_) => new MemoryStreamBuffer());
            return (id) =>
            {
                if (!settings.UseCompression)
                {
                    return buffer(id);
                }
                var zip = new CompressedStreamBuffer(buffer(id));
                return zip;
            };
        }

        /// <summary>
        /// Order of preference: the explicit resolver, then the factory from configuration, then a
        /// default FontsFactory.
        /// </summary>
        private static IFontsFactory CreateFontFactory(IConfigurationManager config, IFontResolver fontResolver)
        {
            return fontResolver != null
                ? new FontResolverAdapter(fontResolver)
                : ConfigurationExtensions.GetFontsFactory(config) ?? new Drawing.Core.FontsFactory(true, null, null, true);
        }

        /// <summary>
        /// Explicit providers come first, then configured ones with a non-null
        /// AssemblyQualifiedName. Duplicates are kept, so one explicit and two configured entries,
        /// one of them nameless, give a list of two.
        /// </summary>
        private static IList<DataProviderInfo> GetDataProviders(IConfigurationManager config, DataProviderInfo[] providers)
        {
            var dps = new List<DataProviderInfo>();
            if (providers != null)
            {
                foreach (var dp in providers)
                    dps.Add(dp);
            }
            foreach (var dp in config.DataProviders)
            {
                if (dp.AssemblyQualifiedName != null)
                    dps.Add(dp);
            }

            return dps;
        }

        internal static Func<LocateDataSourceArgs, object> InitDefaultLocateDataSource(IReportViewerBackendApi backendApi)
        {
            return lds =>
            {
                if (!string.IsNullOrEmpty(lds.Name) && !lds.Name.StartsWith(_http) && !lds.Name.StartsWith(_https))
                {
                    var res = backendApi.GetResource(new ResourceInfo(lds.Name, ResourceType.DataSource));
                    if (res == null)
                        throw ViewerException.ResourceNotFound(lds.Name);
                    return res;
                }
                return null;
            };
        }
    }
}

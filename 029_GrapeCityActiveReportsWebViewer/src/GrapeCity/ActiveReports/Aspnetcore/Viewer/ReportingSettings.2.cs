using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
    /// <summary>
    /// Provides configuration for the report viewer.
    /// </summary>
    public class ReportingSettings
    {
        /// <summary>
        /// Defaults to the standard config file lookup, so a store built before any UseConfig call
        /// still has a provider.
        /// </summary>
        private IConfigurationProvider _config = new FileConfigurationProvider(null);
        private IReportSource _reportsService;
        private Func<bool, string, IStreamBuffer> _createStreamBuffer;
        private Func<Rendering.LocateDataSourceArgs, object>? _locateDataSource;
        private Func<Web.Viewer.LocateDataSourceArgs, object>? _locateDataSourceEx;
        /// <summary>
        /// Collects providers from UseDataProviders and from the config file; every entry here has
        /// a non-null assembly-qualified name.
        /// </summary>
        private IList<Configuration.DataProviderInfo> _dataProviders = new List<Configuration.DataProviderInfo>();

        /// <summary>
        /// Creating a PageReport once forces the reporting assemblies to load before any instance
        /// of this class is used.
        /// </summary>
        static ReportingSettings()
        {
            // make sure the assemblies are loaded, so ar could be resolved.
            _ = new PageReport();
        }

        /// <summary>
        /// Prefix used to make requests to ActiveReports backend.
        /// </summary>
        public string Prefix { get; set; } = "/api/reporting";

        /// <summary>
        /// Creates the default reporting settings.
        /// </summary>
        /// <returns>Default reporting configuration.</returns>
        public static ReportingSettings CreateDefault()
        {
            // Defaults are reports from the current working directory, temporary files in memory
            // and compression on; each can be replaced by a later Use/Store call.
            var reportingSettings = new ReportingSettings();

            reportingSettings.UseFileStore(new DirectoryInfo(Directory.GetCurrentDirectory()));
            reportingSettings.StoreTemporaryFilesInMemory();
            reportingSettings.UseCompression = true;
            return reportingSettings;
        }
        
        /// <summary>
        /// Registers <see cref="ReportDataSourceProvider"/> to report viewer.
        /// </summary>
        /// <param name="providers">Custom data source providers.</param>
        public void UseDataProviders(Configuration.DataProviderInfo[] providers)
        {
            // A null array is ignored rather than clearing the providers already registered.
            if (providers == null)
                return;
            
            foreach(var provider in providers)
            {
                // Entries without an assembly-qualified name cannot be resolved, so they are
                // skipped silently.
                if (provider.AssemblyQualifiedName == null)
                {
                    continue;
                }
                // Duplicates are not filtered; registering the same provider twice adds it twice.
                _dataProviders.Add(provider); 
            }
        }

        /// <summary>
        /// Loads section reports from the assembly dynamically.
        /// </summary>
        /// <param name="assembly">The assembly containing a section reports.</param>
        /// <param name="defaultNamespace">The default namespace for the assembly.</param>
        public void UseCodeBasedSectionReports(Assembly assembly, string defaultNamespace)
        {
            // Each Use...Store/Templates/Reports call replaces the report source; only the last
            // one called takes effect.
            _reportsService = new GrapeCity.ActiveReports.Web.Internal.ReportLocator(assembly, defaultNamespace);
        }

        /// <summary>
        /// Loads reports from the file store.
        /// </summary>
        /// <param name="rootPath"></param>
        public void UseFileStore(DirectoryInfo rootPath)
        {
            // The config is read through a lambda, so a UseConfig call made after this one is
            // still seen by the store.
            _reportsService = new FileStoreReportsService(rootPath, () => _config);
        }

        /// <summary>
        /// Loads reports and resources embedded as resources.
        /// </summary>
        /// <param name="prefix">The prefix to be added to an embedded resource name to construct fully qualified name.</param>
        /// <param name="asm">The assembly where embedded resources are stored.</param>
        public void UseEmbeddedTemplates(string prefix, Assembly asm)
        {
            var fileProvider = new EmbeddedResourceProvider(asm, prefix);
            var appStore = new FileReportProvider(fileProvider);
            // The config is passed lazily here as well, so the order of UseConfig and this call
            // does not matter.
            _reportsService = new ReportProvider(appStore.GetReport, appStore.GetReportDescriptor,
                (resource) => fileProvider.GetFileData(resource.Name), () => _config, null, null);
        }

        /// <summary>
        /// Loads reports using custom implementation.
        /// </summary>
        /// <param name="getReportFn"></param>
        public void UseCustomStore(Func<string, object?> getReportFn)
        {
            // Only the runtime provider returns reports; the file-based lookups all return null,
            // so resources come only from the returned report's own locator.
            _reportsService = new ReportProvider((resource) => null, _ => null, _ => null, ()=>_config, null,
                new RuntimeReportProvider(getReportFn));
        }

        /// <summary>
        /// Sets the path to active reports configuration file.
        /// </summary>
        /// <param name="path"></param>
        public void UseConfig(string path)
        {
            _config = new FileConfigurationProvider(path);
        }

        /// <summary>
        /// Sets the customized report configuration provider.
        /// </summary>
        /// <param name="provider">The instance of <see cref="IConfigurationProvider"/> </param>
        public void UseConfig(IConfigurationProvider provider)
        {
            _config = provider;
        }

        /// <summary>
        /// Stores temporary files on disk.
        /// </summary>
        /// <param name="path"></param>
        public void StoreTemporaryFilesOnDisk(DirectoryInfo path)
        {
            // Each buffer id gets its own subdirectory under the given path.
            SetStreamBuffer(id => new DirectoryStreamBuffer(path.CreateSubdirectory(id)));
        }

        /// <summary>
        /// Stores temporary files in memory.
        /// </summary>
        public void StoreTemporaryFilesInMemory()
        {
            SetStreamBuffer(_ => new MemoryStreamBuffer());
        }

        /// <summary>
        /// Gets or sets the font resolver.
        /// </summary>
        public IFontResolver FontResolver { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether compression is used.
        /// </summary>
        public bool UseCompression { get; set; }

        /// <summary>
        /// A delegate to be called when a datasource instance is needed.
        /// </summary>
        [Obsolete("Use SetLocateDataSource(Func<Web.Viewer.LocateDataSourceArgs, object>) instead.")]
        public Func<Rendering.LocateDataSourceArgs, object>? LocateDataSource
        {
            get => _locateDataSource;
            set => _locateDataSource = value;
        }

        /// <summary>
        /// A delegate to be called when report parameters need to acquire values.
        /// </summary>
        public Func<ReportParametersArgs, ParameterValue[]>? ReportParameterValuesNeeded { get; set; }

        /// <summary>
        /// A delegate to process hyper links.
        /// </summary>
        public Func<string, string>? OnHyperlink { get; set; }

        /// <summary>
        /// A delegate to be called when a datasource instance is needed.
        /// </summary>
        public void SetLocateDataSource(Func<Web.Viewer.LocateDataSourceArgs, object>? loadDataSource)
        {
            _locateDataSourceEx = loadDataSource;
        }

        /// <summary>
        /// A delegate to be called when a datasource provides credentials such as username/password.
        /// </summary>
        public ResolveCredentials? ResolveCredentials { get; set; }

        private void SetStreamBuffer(Func<string, IStreamBuffer> buffer)
        {
            // Fails at configuration time rather than on the first request that needs a buffer.
            _ = buffer ?? throw new ArgumentNullException(nameof(buffer));
            // Compression is decided per call, so changing UseCompression after this call still
            // affects new buffers.
            _createStreamBuffer = (compression, id) =>
            {
                if (!compression)
                {
                    return buffer(id);
                }

                var compressedStreamsBuffer = new DeflateStreamBuffer(buffer(id));
                return compressedStreamsBuffer;
            };
        }

        /// <summary>
        /// Throws if no report source was chosen; CreateDefault always sets one.
        /// </summary>
        internal ReportingServices CreateConfiguration(bool isWebForms = false, Func<string, string>? connectionStringReader = null)
        {
            return new ReportingServices(
                _reportsService ?? throw new Exception("Reports service is not properly configured"),
                id => _createStreamBuffer(UseCompression, id), CreateRenderingService(connectionStringReader), isWebForms);
        }

        private ViewerDocumentService CreateRenderingService(Func<string, string>? connectionStringReader)
        {
            // add custom data providers and font resolver
            var reportingConfiguration = new ReportingConfiguration(_config);
            // Each call appends the config file's providers again, so calling this twice on the
            // same settings duplicates them.
            foreach (var provider in reportingConfiguration.DataProviders)
            {
                if (provider.AssemblyQualifiedName == null)
                {
                    continue;
                }
                _dataProviders.Add(provider);
            }

            IFontsFactory fonts;
            if(FontResolver != null)
            {
                fonts = new FontResolverAdapter(FontResolver);
            }
            else
            {
                fonts = ConfigurationExtensions.GetFontsFactory(reportingConfiguration) ?? new FontsFactory(true, null, null, true);
                // Always true in this branch; after the first call FontResolver is set, so later
                // calls take the adapter branch with the same font source.
                if (FontResolver == null)
                {
                    FontResolver = new FontResolverAdapter2(fonts);
                }
            }

            // Server-side and client-side renderers share the same fonts and provider list.
            var serverSideRenderer = new ReportHooks(_locateDataSource, _locateDataSourceEx,
                ReportParameterValuesNeeded, ResolveCredentials, _dataProviders, OnHyperlink, fonts, _config, connectionStringReader);
            var clientSideRenderer = new RenderContext(ReportParameterValuesNeeded, OnHyperlink, fonts,
                reportingConfiguration, _dataProviders, null);
            return MetricsFactory.GetRenderingService(serverSideRenderer, clientSideRenderer);
        }

        private sealed class RuntimeReportProvider : IReportSource
        {
            private Func<string, object?> _getReportFn;

            public RuntimeReportProvider(Func<string, object?> getReportFn)
            {
                _getReportFn = getReportFn;
            }

            public object? GetReport(string reportId) => _getReportFn(reportId);

            /// <summary>
            /// Calls the user function again, so the report is built a second time to get its
            /// locator; other report types yield no locator.
            /// </summary>
            public ResourceLocator? GetResourceLocator(string reportId) =>
                GetReport(reportId) switch { SectionReport sectionReport => sectionReport.ResourceLocator, PageReport pageReport => pageReport.ResourceLocator, _ => null };
        }
    }
}

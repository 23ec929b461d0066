/*
 * Resolves each configuration value by asking the ActiveReportsConfig sections first, then the
 * Extensions and appSettings sections, then a built-in default, and caches the first non-null
 * answer in a field. Both source managers share one IConfigurationProvider, so they read the same
 * content. Every property goes through GetOrFallback, which swallows a source's exceptions and
 * moves on. FontFactory has no built-in default, so it can stay null and is then looked up again
 * on each access.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Settings file provider: reads the ActiveReportsConfig sections first,
    /// then the legacy Extensions sections, then the defaults
    /// </summary>
    public sealed class ReportingConfiguration : IConfigurationManager
    {
        private ReportItemsConfigurationDictionary _reportItems;
        private NameValueCollection _settings;
        private IList<DataProviderInfo> _dataProviders;
        private IList<TileProviderInfo> _tileProviders;
        private FontsConfiguration _fonts;
        private readonly IConfigurationProvider _configurationProvider;
        private readonly LegacyConfigurationManager _legacyReportingConfiguration;
        private readonly ActiveReportsConfigurationManager _reportingConfiguration;
        /// <summary>
        /// A null provider is replaced here, so the two managers and the Content check in
        /// DataProviders always get an instance.
        /// </summary>
        public ReportingConfiguration(IConfigurationProvider provider = null)
        {
            _configurationProvider = provider ?? new DefaultConfigurationProvider();
            _legacyReportingConfiguration = new LegacyConfigurationManager(_configurationProvider);
            _reportingConfiguration = new ActiveReportsConfigurationManager(_configurationProvider);
        }

        public ReportItemsConfigurationDictionary ReportItems
        {
            get
            {
                if (_reportItems == null)
                {
                    _reportItems = GetOrFallback(
                        () => _reportingConfiguration.ReportItems,
                        () => _legacyReportingConfiguration.ReportItems,
                        () =>
                        {
                            // The last resort is an empty dictionary built from two empty arrays,
                            // so a value is cached even when no section is configured.
                            return new ReportItemsConfigurationDictionary(Array.Empty<string>(), Array.Empty<Type>());
                        });
                }

                return _reportItems;
            }
        }

        public NameValueCollection Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = GetOrFallback(
                        () => _reportingConfiguration.Settings,
                        () => _legacyReportingConfiguration.Settings,
                        () => new NameValueCollection());
                }

                return _settings;
            }
        }

        public IList<DataProviderInfo> DataProviders
        {
            get
            {
                if (_dataProviders == null)
                {
                    // The defaults are picked before any source is read: with null or empty
                    // configuration content the default and additional providers are used,
                    // otherwise only the default ones. They are returned only when both sections
                    // give nothing.
                    var defaultProviders = string.IsNullOrEmpty(_configurationProvider.Content) ?
                        DataProviderDefaults.GetDefaultAndAdditionalDataProviders() :
                        DataProviderDefaults.GetDefaultDataProviders();

                    _dataProviders = GetOrFallback(
                        () => _reportingConfiguration.DataProviders,
                        () => _legacyReportingConfiguration.DataProviders,
                        () => defaultProviders.Values.ToList());
                }

                return _dataProviders;
            }
        }

        public IEnumerable<TileProviderInfo> TileProviders
        {
            get
            {
                if (_tileProviders == null)
                {
                    // ToList turns each source's IEnumerable into the IList the field needs, and
                    // the null-conditional keeps a missing section as null so the next source is
                    // tried.
                    _tileProviders = GetOrFallback(
                        () => _reportingConfiguration.TileProviders?.ToList(),
                        () => _legacyReportingConfiguration.TileProviders?.ToList(),
                        () => new List<TileProviderInfo>());
                }

                return _tileProviders;
            }
        }

        public FontsConfiguration FontFactory
        {
            get
            {
                if (_fonts == null)
                {
                    // There are only two sources here; when neither has font settings the result
                    // is null, nothing is cached, and both sections are read again on the next
                    // access.
                    _fonts = GetOrFallback(
                        () => _reportingConfiguration.FontFactory,
                        () => _legacyReportingConfiguration.FontFactory);
                }

                return _fonts;
            }
        }

        /// <summary>
        /// Calls the providers in order and returns the first non-null result; a provider that
        /// throws counts the same as one that returns null. For example, with (throws, null, X) the
        /// result is X, and when no provider yields a non-null value it returns null.
        /// </summary>
        private static T GetOrFallback<T>(params Func<T>[] providers) where T : class
        {
            foreach (var provider in providers)
            {
                try
                {
                    // if something goes wrong, we can continue trying to load the next source later
                    var result = provider();
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch { }
            }

            return default(T);
        }
    }
}

/*
 * Creates AI services for the data binding wizard from provider entries in an XML configuration.
 * Each requested service interface is paired with a factory interface. The first configured
 * provider whose type loads and implements that factory is instantiated by reflection, and its
 * factory builds the service from the provider's settings. Created services are cached per service
 * type, and a process-wide instance built from the global design configuration is kept in a static
 * field.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Tools.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Ai
{
    internal class AiFactory
    {
        private readonly AiProviderInfo[] _providerInfo;
        public static AiFactory FromConfiguration(string configurationXml)
        {
            var providers = AiProvidersConfigurator.GetProviders(configurationXml);
            return new AiFactory(providers);
        }

        /// <summary>
        /// Set only once an instance has been built. When the configuration is empty the field
        /// stays null, so later calls read the configuration again.
        /// </summary>
        private static AiFactory _globalInstance;

        public static AiFactory FromGlobalConfiguration()
        {
            if (_globalInstance is not null)
                return _globalInstance;

            // Makes sure the design configuration is loaded before the configuration provider is
            // queried for its content.
            GlobalServices.Instance.EnsureDesignConfiguration();
            string configuration = (GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Configuration.IConfigurationProvider)) as GrapeCity.ActiveReports.Configuration.IConfigurationProvider)?.Content;
            return _globalInstance = string.IsNullOrEmpty(configuration) ? null : FromConfiguration(configuration);
        }
        
        /// <summary>
        /// Created services keyed by requested service type, so each one is built at most once per
        /// factory.
        /// </summary>
        private readonly Dictionary<Type, object> _cache = new();
        private AiFactory(AiProviderInfo[] providerInfo)
        {
            _providerInfo = providerInfo;
        }

        public T GetService<T>() where T: class
        {
            var serviceType = typeof(T);
            // Only two service types are supported. Any other T throws before the cache is
            // consulted.
            var factoryType = serviceType == typeof(IOcrReportImageAnalyzer) ? typeof(IOcrReportImageAnalyzerFactory) :
                serviceType == typeof(IDataRegionsBuilder) ?typeof(IDataRegionsBuilderFactory) :
                 throw new NotSupportedException($"Service type {serviceType.Name} is not supported. Only {nameof(IOcrReportImageAnalyzer)} and {nameof(IDataRegionsBuilder)} are supported.");
            
            if (_cache.TryGetValue(serviceType, out var cachedService))
                return (T)cachedService;
            // Provider entries whose type name Type.GetType cannot resolve are skipped. The first
            // entry in configuration order that implements the factory interface wins.
            var providerInfo = _providerInfo.FirstOrDefault(p =>
            {
                Type type = Type.GetType(p.Type);
                return type != null && factoryType.IsAssignableFrom(type);
            });

            // Returns null rather than throwing when no provider matched, when its settings are
            // null, or when any setting is unusable.
            if (!IsValidConfiguration(providerInfo))
                return null;

            if (providerInfo == null)
                throw new InvalidOperationException("No AI provider found that implements " + factoryType.Name);

            Type factoryRealType = Type.GetType(providerInfo.Type);
            if (factoryRealType == null)
                throw new InvalidOperationException("Unable to load type " + providerInfo.Type);

            // The provider type needs a public parameterless constructor.
            var factory = Activator.CreateInstance(factoryRealType);
            T service;

            // The result is cast with as, so a service that does not implement T becomes null and
            // is rejected below.
            if (serviceType == typeof(IOcrReportImageAnalyzer) && factory is IOcrReportImageAnalyzerFactory ocrFactory)
                service = ocrFactory.Create(providerInfo.Settings) as T;
            else if (serviceType == typeof(IDataRegionsBuilder) && factory is IDataRegionsBuilderFactory builderFactory)
                service = builderFactory.Create(providerInfo.Settings) as T;
            else
                throw new InvalidOperationException("The factory " + factoryRealType.Name + " does not implement the required interface " + factoryType.Name);

            if (service is null)
                throw new InvalidOperationException("The factory " + factoryRealType.Name + " failed to create an instance of " + serviceType.Name);

            _cache[serviceType] = service;
            return service;
        }

        /// <summary>
        /// Each setting key must have exactly one value that is not blank. For example, a key
        /// listed twice or a value made of spaces rejects the whole provider.
        /// </summary>
        private bool IsValidConfiguration(AiProviderInfo aiProviderInfo)
        {
            if (aiProviderInfo == null || aiProviderInfo.Settings == null)
                return false;

            foreach (string key in aiProviderInfo.Settings.AllKeys)
            {
                string[] value = aiProviderInfo.Settings.GetValues(key);
                if (value == null || value.Length == 0 || value.Length > 1 || string.IsNullOrWhiteSpace(value[0]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}

using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides access to report designer services.
	/// </summary>
	internal class AiProviderLocator
	{
		private readonly ProviderInfo[] _providerInfo;
		/// <summary>
		/// Shared across callers once created; a null result is not kept, so the lookup runs again
		/// while no configuration is found.
		/// </summary>
		private static AiProviderLocator _globalInstance;

		/// <summary>
		/// Creates a container from the given configuration XML.
		/// </summary>
		/// <param name="configurationXml">The XML to parse for service information.</param>
		/// <returns>The container instance.</returns>
		public static AiProviderLocator FromConfiguration(string configurationXml)
		{
			return new AiProviderLocator(AiProviderConfigReader.GetProviders(configurationXml));
		}

		/// <summary>
		/// Creates a container from the default configuration XML.
		/// </summary>
		/// <returns>The container instance.</returns>
		public static AiProviderLocator FromGlobalConfiguration()
		{
			if (_globalInstance != null) return _globalInstance;

			// The design configuration must be loaded before the configuration provider content is
			// read.
			GlobalServices.Instance.EnsureDesignConfiguration();

			var configProvider = GlobalServices.Instance.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
			var config = configProvider?.Content;
			var result = string.IsNullOrEmpty(config) ? null : FromConfiguration(config);
			_globalInstance = result;
			return result;
		}

		private readonly Dictionary<Type, object> _cache = new Dictionary<Type, object>();

		private AiProviderLocator(ProviderInfo[] providerInfo)
		{
			_providerInfo = providerInfo;
		}

		/// <summary>
		/// Returns a service implementing the specified interface.
		/// </summary>
		/// <typeparam name="T">The interface of the service to find.</typeparam>
		/// <returns>
		/// An instance of the service or <see langword="null"/> if no valid provider configuration is found for the service.
		/// </returns>
		/// <exception cref="NotSupportedException">The service type is not supported.</exception>
		/// <exception cref="InvalidOperationException">The provider could not be loaded or did not create the service.</exception>
		public T GetService<T>()
		where T : class
		{
			Type factoryType;
			var serviceType = typeof(T);
			// Each supported service maps to the factory interface a provider must implement;
			// adding a service needs a branch here and one in the creation step below.
			if (serviceType == typeof(IOcrReportImageAnalyzer))
			{
				factoryType = typeof(IOcrReportImageAnalyzerFactory);
			}
			else if (serviceType == typeof(IDataRegionsBuilder))
			{
				factoryType = typeof(IDataRegionsBuilderFactory);
			}
			else
			{
				throw new NotSupportedException($"Service type {serviceType.Name} is not supported. Only {typeof(IOcrReportImageAnalyzer).Name} and {typeof(IDataRegionsBuilder).Name} are supported.");
			}

			// One instance per service type is created and reused for the life of this locator.
			if (_cache.TryGetValue(typeof(T), out var instance))
				return (T)instance;

			// The first provider whose type loads and implements the factory is used; providers
			// whose type cannot be loaded are skipped.
			var providerInfo = _providerInfo
				.FirstOrDefault(p => Type.GetType(p.Type) is var providerType && providerType != null && factoryType.IsAssignableFrom(providerType));

			// A missing provider or unusable settings yields null rather than an exception.
			// Because of this check, the null-provider exception after it is never reached.
			if (!IsValidConfiguration(providerInfo))
			{
				// AI Copilot interacts with exceptions in a non-special manner. We don't want to throw exception here
				return default;
			}
			if (providerInfo == null)
			{
				throw new InvalidOperationException("No AI provider found that implements " + factoryType.Name);
			}
			var providerType = Type.GetType(providerInfo.Type);
			if (providerType == null)
			{
				throw new InvalidOperationException("Unable to load type " + providerInfo.Type);
			}

			var provider = Activator.CreateInstance(providerType);

			T result;
			if (serviceType == typeof(IOcrReportImageAnalyzer) && provider is IOcrReportImageAnalyzerFactory reportFactory)
			{
				result = reportFactory.Create(providerInfo.Settings) as T;
			}
			else if (serviceType == typeof(IDataRegionsBuilder) && provider is IDataRegionsBuilderFactory dataRegionFactory)
			{
				result = dataRegionFactory.Create(providerInfo.Settings) as T;
			}
			else
			{
				throw new InvalidOperationException("The factory " + providerType.Name + " does not implement the required interface " + factoryType.Name);
			}

			if (result == null)
			{
				throw new InvalidOperationException("The factory " + providerType.Name + " failed to create an instance of " + serviceType.Name);
			}

			_cache[serviceType] = result;
			return result;
		}

		/// <summary>
		/// Settings are valid only when every key has exactly one value that is not blank. Having
		/// no keys at all also counts as valid.
		/// </summary>
		private bool IsValidConfiguration(ProviderInfo aiProviderInfo)
		{
			if (aiProviderInfo == null || aiProviderInfo.Settings == null)
				return false;

			// under the assumption that settings don't include multi-line values inside a string, check each key for existence of
			// valid string value in the first index
			foreach (string key in aiProviderInfo.Settings.AllKeys)
			{
				var values = aiProviderInfo.Settings.GetValues(key);
				if (values == null || values.Length == 0 || values.Length > 1)
				{
					return false;
				}

				if (string.IsNullOrWhiteSpace(values[0]))
				{
					return false;
				}
			}

			return true;
		}
	}
}

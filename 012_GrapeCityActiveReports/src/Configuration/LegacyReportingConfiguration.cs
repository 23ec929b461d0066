/*
 * Maps the legacy "Extensions/..." and appSettings section paths to their handler types and serves
 * each configuration area by loading its section through a ConfigurationSectionLoader. The handler
 * table is static and shared by every instance, while each instance gets its own loader bound to
 * the given provider. Each property calls LoadSection when it is read and converts the result with
 * "as", so a missing section or a result of another type gives null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Configuration
{
	internal class LegacyReportingConfiguration : IConfigurationManager
	{
		private const string ReportItemsSectionName = "Extensions/ReportItems";
		private const string AppSettingsSectionName = "appSettings";
		private const string DataExtensionsSectionName = "Extensions/Data";
		private const string MapTileProvidersSectionName = "Extensions/MapTileProviders";
		private const string FontFactorySectionName = "Extensions/FontFactory";

		private readonly ConfigurationSectionLoader _loader;
		/// <summary>
		/// The table is filled once by the static constructor and is then only read by the loaders.
		/// </summary>
		private static readonly Dictionary<string, Type> ConfigurationHandlers = new Dictionary<string, Type>();

		/// <summary>
		/// Any exception from the registrations is swallowed, so the type still initializes. If one
		/// Add throws, the entries after it are never registered.
		/// </summary>
		static LegacyReportingConfiguration()
		{
			try
			{
				ConfigurationHandlers.Add(AppSettingsSectionName, typeof(AppSettingsConfigurationHandler));

				ConfigurationHandlers.Add(ReportItemsSectionName, typeof(ReportItemsConfigurationSectionHandler));
				ConfigurationHandlers.Add(DataExtensionsSectionName, typeof(DataExtensionsConfigurationHandler));
				ConfigurationHandlers.Add(MapTileProvidersSectionName, typeof(ReportsCore.Configuration.LegacyMapTileProvidersConfigurationHandler));
				ConfigurationHandlers.Add(FontFactorySectionName, typeof(FontFactoryConfigurationHandler));
			}
			catch
			{
				// ignored
			}
		}

		public LegacyReportingConfiguration(IConfigurationProvider provider = null)
		{
			_loader = new ConfigurationSectionLoader(provider, ConfigurationHandlers);
		}

		public ReportItemsConfigurationDictionary ReportItems => _loader.LoadSection(ReportItemsSectionName) as ReportItemsConfigurationDictionary;

		/// <summary>
		/// The cast is to the concrete List type, so any other IList implementation from the
		/// handler would come back as null.
		/// </summary>
		public IList<DataProviderInfo> DataProviders => _loader.LoadSection(DataExtensionsSectionName) as List<DataProviderInfo>;

		public NameValueCollection Settings => _loader.LoadSection(AppSettingsSectionName) as NameValueCollection;

		public IEnumerable<TileProviderInfo> TileProviders => _loader.LoadSection(MapTileProvidersSectionName) as IList<TileProviderInfo>;

		public FontsConfiguration FontFactory => _loader.LoadSection(FontFactorySectionName) as FontsConfiguration;
	}
}

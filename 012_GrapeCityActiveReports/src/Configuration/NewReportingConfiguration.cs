/*
 * Serves the same configuration areas as the legacy form, but from the "ActiveReportsConfig"
 * section paths, through a static shared handler table and a per-instance
 * ConfigurationSectionLoader. Each property loads its section on every read and casts the result
 * with "as", so wrong types or missing sections give null. Settings differs from the others: it
 * merges the general and desktop settings sections, which both use
 * ApplicationSettingsConfigurationHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Configuration
{
	internal class NewReportingConfiguration : IConfigurationManager 
	{
		private const string DataProvidersSectionName = "ActiveReportsConfig/DataProviders";
		private const string FontSettingsSectionName = "ActiveReportsConfig/FontSettings";
		private const string SettingsSectionName = "ActiveReportsConfig/Settings";
		private const string DesktopSettingsSectionName = "ActiveReportsConfig.Desktop/Settings";
		private const string CustomReportItemsSectionName = "ActiveReportsConfig/CustomReportItems/RuntimeComponents";
		private const string MapTileProvidersSettingsSectionName = "ActiveReportsConfig/MapTileProviders";

		private readonly ConfigurationSectionLoader _loader;
		private static readonly Dictionary<string, Type> ConfigurationHandlers = new Dictionary<string, Type>();

		static NewReportingConfiguration()
		{
			try
			{
				ConfigurationHandlers.Add(DataProvidersSectionName, typeof(DataProvidersConfigurationHandler));
				ConfigurationHandlers.Add(FontSettingsSectionName, typeof(FontSettingsConfigurationHandler));
				ConfigurationHandlers.Add(SettingsSectionName, typeof(ApplicationSettingsConfigurationHandler));
				// This is a second path to the same handler type, so the desktop settings parse
				// exactly like the general ones and can be merged.
				ConfigurationHandlers.Add(DesktopSettingsSectionName, typeof(ApplicationSettingsConfigurationHandler));
				ConfigurationHandlers.Add(CustomReportItemsSectionName, typeof(CustomReportItemsConfigurationHandler));
				ConfigurationHandlers.Add(MapTileProvidersSettingsSectionName, typeof(ReportsCore.Configuration.NewMapTileProvidersConfigurationHandler));
			}
			catch
			{
				// ignored
			}
		}

		public NewReportingConfiguration(IConfigurationProvider provider = null)
		{
			_loader = new ConfigurationSectionLoader(provider, ConfigurationHandlers);
		}

		public ReportItemsConfigurationDictionary ReportItems => _loader.LoadSection(CustomReportItemsSectionName) as ReportItemsConfigurationDictionary;

		public IList<DataProviderInfo> DataProviders => _loader.LoadSection(DataProvidersSectionName) as List<DataProviderInfo>;

		/// <summary>
		/// The order of the delegates sets precedence: general settings come first and win over
		/// desktop settings for the same key.
		/// </summary>
		public NameValueCollection Settings => CombineNameValueCollection(
			() => _loader.LoadSection(SettingsSectionName) as NameValueCollection,
			() => _loader.LoadSection(DesktopSettingsSectionName) as NameValueCollection);

		public IEnumerable<TileProviderInfo> TileProviders => _loader.LoadSection(MapTileProvidersSettingsSectionName) as IList<TileProviderInfo>;

		public FontsConfiguration FontFactory => _loader.LoadSection(FontSettingsSectionName) as FontsConfiguration;

		/// <summary>
		/// Delegates are called inside the try block, so one section whose load throws is skipped
		/// without losing the other. For example, general {A=1} and desktop {A=2, B=3} combine to
		/// {A=1, B=3}.
		/// </summary>
		private static NameValueCollection CombineNameValueCollection(params Func<NameValueCollection>[] providers)
		{
			var allSettings = new NameValueCollection();
			foreach (var provider in providers)
			{
				try
				{
					var settings = provider();
					if (settings == null)
						continue;

					for (var i = 0; i < settings.Count; i++)
					{
						// A key is filled only while its merged value is null or empty, so an
						// empty general value is replaced by a non-empty desktop one. The default
						// NameValueCollection compares keys case-insensitively, so "Key" and "key"
						// from different sections collide.
						if (string.IsNullOrEmpty(allSettings[settings.GetKey(i)]))
						{
							allSettings[settings.GetKey(i)] = settings[i];
						}
					}
				}
				catch
				{
					// ignored
				}
			}

			// Callers get null instead of an empty collection when neither section supplied any
			// keys.
			return allSettings.Count <= 0 ? null : allSettings;
		}
	}
}

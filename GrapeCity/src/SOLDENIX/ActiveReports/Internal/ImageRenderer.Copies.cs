// Split out of ImageRenderer.cs: a copy of ConfigurableTileProvidersManager (012's file is built).
namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders
{
    using GrapeCity.ActiveReports.Configuration;
    using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
    using GrapeCity.ActiveReports.ReportsCore.Configuration;
    using GrapeCity.ActiveReports.Internal;
    using System.Linq;

    /// <summary>
    /// Builds on the default tile providers, applying the global server settings and then the
    /// per-provider configuration.
    /// </summary>
    public class ConfigurableTileProvidersManager : TileProvidersManager
    {
        public ConfigurableTileProvidersManager(IConfigurationManager configurationManager)
        {
            if (configurationManager != null)
            {
                if (configurationManager.MapTileServerConfiguration is MapTileServerConfiguration serverConfiguration)
                {
                    foreach (var providerInfo in this.ProvidersMap.Values)
                    {
                        // this is a small hack allowing import appID and timeout settings from old-customized providers
                        providerInfo.Settings["ApiKey"] = serverConfiguration.AppID;
                        // The configured timeout is multiplied by 1000, so 30 is stored as
                        // "30000".
                        providerInfo.Settings["Timeout"] = (serverConfiguration.Timeout * 1000).ToString();
                    }
                }

                if (configurationManager.TileProviders != null)
                {
                    foreach (var tileProviderInfo in configurationManager.TileProviders)
                    {
                        Ensure(tileProviderInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Merges into an existing provider, where null display or type names keep the current
        /// values; a new provider is added only when it names a type.
        /// </summary>
        private void Ensure(TileProviderInfo providerInfo)
        {
            if (this.ProvidersMap.ContainsKey(providerInfo.Name))
            {
                TileProviderInfo existsProviderInfo = this.ProvidersMap[providerInfo.Name];
                existsProviderInfo.DisplayName = providerInfo.DisplayName ?? existsProviderInfo.DisplayName;
                existsProviderInfo.AssemblyQualifiedName = providerInfo.AssemblyQualifiedName ?? existsProviderInfo.AssemblyQualifiedName;
                existsProviderInfo.Settings.SetFrom(providerInfo.Settings);
            }
            else
            {
                if (!string.IsNullOrEmpty(providerInfo.AssemblyQualifiedName))
                {
                    this.ProvidersMap[providerInfo.Name] = providerInfo;
                }
            }
        }
    }
}

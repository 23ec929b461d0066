/*
 * Extends the tile providers manager with settings from the configuration manager. Map tile server
 * values are written into every provider already registered, and then each configured tile
 * provider is merged into or added to the providers map.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders
{
    public class ConfigurableTileProvidersManager : TileProvidersManager
    {
        public ConfigurableTileProvidersManager(IConfigurationManager configurationManager)
        {
            if (configurationManager != null)
            {
                var mapConfig = configurationManager.MapTileServerConfiguration;
                if (mapConfig != null)
                {
                    foreach (var p in ProvidersMap.Values)
                    {
                        p.Settings["ApiKey"] = mapConfig.AppID;
                        // The timeout is multiplied by 1000 and stored as text, so 30 becomes
                        // "30000".
                        p.Settings["Timeout"] = (mapConfig.Timeout * 1000).ToString();
                    }
                }

                if (configurationManager.TileProviders != null)
                {
                    foreach (var p in configurationManager.TileProviders)
                    {
                        // These run after the global values were written, so providers added here
                        // do not receive ApiKey or Timeout from that step.
                        Ensure(p);
                    }
                }
            }
        }

        private void Ensure(TileProviderInfo p)
        {
            if (ProvidersMap.ContainsKey(p.Name))
            {
                var provider = ProvidersMap[p.Name];
                // Null fields in the configured entry keep the existing values.
                provider.DisplayName = p.DisplayName ?? provider.DisplayName;
                provider.AssemblyQualifiedName = p.AssemblyQualifiedName ?? provider.AssemblyQualifiedName;
                provider.Settings.SetFrom(p.Settings);
            }
            else
            {
                // A new provider is registered only when it names an assembly-qualified type;
                // otherwise it is ignored.
                if (!string.IsNullOrEmpty(p.AssemblyQualifiedName))
                {
                    ProvidersMap[p.Name] = p;
                }
            }
        }
    }
}

/*
 * Reshapes the inherited tile provider map from configuration. Each configured entry either
 * updates the provider of the same name or, when it is new and names a type, is added to the map.
 * Afterwards, every provider whose name is not in the configuration is removed. A null
 * configuration manager, a null list or an empty list leaves the inherited map untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
            if (configurationManager?.TileProviders != null)
            {
                if (configurationManager.TileProviders.Any())
                {
                    foreach (var tileProviderConfiguration in configurationManager.TileProviders)
                    {
                        Ensure(tileProviderConfiguration);
                    }
                    var configuredNames = new HashSet<string>(configurationManager.TileProviders.Select(tile => tile.Name));
                    // Keys are copied with ToList before removal, because removing entries while
                    // enumerating the dictionary's keys would throw.
                    ProvidersMap.Keys.Where(key => !configuredNames.Contains(key)).ToList().ForEach(key => ProvidersMap.Remove(key));
                }
            }
        }

        private void Ensure(TileProviderInfo tileProviderConfiguration)
        {
            // Unnamed entries are ignored, though they still take part in the name set used for
            // pruning.
            if (string.IsNullOrEmpty(tileProviderConfiguration.Name))
            {
                return;
            }

            if (ProvidersMap.TryGetValue(tileProviderConfiguration.Name, out TileProviderInfo tileProvider))
            {
                // Null configured values keep the existing display name and type, while settings
                // are merged in through SetFrom.
                tileProvider.DisplayName = tileProviderConfiguration.DisplayName ?? tileProvider.DisplayName;
                tileProvider.AssemblyQualifiedName = tileProviderConfiguration.AssemblyQualifiedName ?? tileProvider.AssemblyQualifiedName;
                tileProvider.Settings.SetFrom(tileProviderConfiguration.Settings);
            }
            else
            {
                // A new entry without a type name is not added.
                if (!String.IsNullOrEmpty(tileProviderConfiguration.AssemblyQualifiedName)) {
                    ProvidersMap[tileProviderConfiguration.Name] = tileProviderConfiguration;
                }
            }
        }
    }
}

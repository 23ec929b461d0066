/*
 * Maps provider names to TileProviderInfo entries and builds map tile providers from them by
 * reflection. The parameterless constructor registers four built-in entries, and the other
 * constructor accepts any sequence keyed by Name. CreateTileProvider loads the entry's type by its
 * assembly-qualified name and fills three standard settings from its arguments. It then copies the
 * entry's own settings on top, so those win over the standard ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders
{
    /// <summary>
    /// Map tiles provider manager class.
    /// </summary>
    public class TileProvidersManager : ITileProvidersManager
    {
        #region Fields

        /// <summary>
        /// Keys are matched with the default case-sensitive string comparer.
        /// </summary>
        protected readonly Dictionary<string/*TileProviderInfo.Name*/, TileProviderInfo> ProvidersMap;
        private static readonly TileProviderInfo[] _defaultProviders = new[]
        {
            new TileProviderInfo("Bing", typeof(BingTileProvider).AssemblyQualifiedName),
            new TileProviderInfo("Google", typeof(GoogleTileProvider).AssemblyQualifiedName),
            new TileProviderInfo("MapQuest", typeof(MapQuestTileProvider).AssemblyQualifiedName),
            new TileProviderInfo("OpenStreetMap", typeof(OpenStreetMapTileProvider).AssemblyQualifiedName)
        };

        #endregion

        #region Properties

        /// <summary>
        /// Gets registered tile providers collection.
        /// </summary>
        public IEnumerable<TileProviderInfo> Providers => ProvidersMap.Values;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TileProvidersManager"/> class.
        /// </summary>
        public TileProvidersManager()
            : this(_defaultProviders)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileProvidersManager"/> class.
        /// </summary>
        public TileProvidersManager(IEnumerable<TileProviderInfo> providers)
        {
            // ToDictionary throws if two entries share a Name or if a Name is null, so the list
            // must have unique, non-null names.
            ProvidersMap = providers.ToDictionary(a => a.Name, a => a);
        }

        #endregion

        #region ITileProvidersManager methods

        /// <summary>
        /// Creates an instance of map tile provider class by provider name.
        /// </summary>
        public IMapTileProvider CreateTileProvider(string name, bool useSecureConnection, MapTileStyle tileStyle, string tileLanguage)
        {
            // A null or empty name is rejected with ArgumentOutOfRangeException rather than
            // ArgumentNullException.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentOutOfRangeException(nameof(name));

            // An unknown name, including one that differs only in letter case, raises a plain
            // Exception that carries the name.
            if (!ProvidersMap.ContainsKey(name))
                throw new Exception("Specified map tiles provider not registered: " + name);

            var info = ProvidersMap[name];

            // The type lookup ignores case and throws if the type cannot be loaded. Activator
            // needs a public parameterless constructor, and the cast throws if the type is not an
            // IMapTileProvider.
            var tileProvider = (IMapTileProvider)Activator.CreateInstance(Type.GetType(info.AssemblyQualifiedName, true, true));
            // Settings are stored as strings, so true becomes "True".
            tileProvider.Settings["UseSecureConnection"] = useSecureConnection.ToString();
            tileProvider.Settings["Style"] = tileStyle.ToString();
            tileProvider.Settings["Language"] = tileLanguage;

            // These run last, so an entry setting such as "Style" replaces the value taken from
            // tileStyle.
            foreach (string setting in info.Settings)
                tileProvider.Settings[setting] = info.Settings[setting];

            return tileProvider;
        }

        #endregion
    }
}

/*
 * Keeps a registry of map tile providers keyed by name and creates provider objects by reflection
 * from each entry's assembly-qualified type name. The parameterless constructor registers four
 * built-in providers, and the other constructor takes the caller's list instead.
 * CreateTileProvider looks the name up, loads and instantiates the type, and sets three settings
 * from its arguments. It then copies the registered settings on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GCH = GrapeCity.ActiveReports.Core.Rendering.Internal;


namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders
{
	/// <summary>
	///		Map tiles provider manager 
	/// </summary>
	public class TileProvidersManager : ITileProvidersManager
	{
		#region Fields

		/// <summary>
		///		Internal providers storage
		/// </summary>
		protected readonly Dictionary<string, Components.Map.TileProviders.TileProviderInfo> ProvidersMap;

		#endregion

		#region Properties

		/// <summary>
		///		Registered providers enumeration
		/// </summary>
		public IEnumerable<Components.Map.TileProviders.TileProviderInfo> Providers
		{
			get
			{
				// This is the dictionary's live value view, so it reflects the map's current
				// contents rather than a copy.
				return ProvidersMap.Values;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		///		Constructor
		/// </summary>
		public TileProvidersManager()
		{
			// Each key equals the Name of its info, which the other constructor relies on when
			// building the map.
			ProvidersMap = new Dictionary<string, Components.Map.TileProviders.TileProviderInfo>
			{
				{ "Bing", new Components.Map.TileProviders.TileProviderInfo("Bing", typeof(GCH.MapBingTileProvider).AssemblyQualifiedName) },
				{ "Google", new Components.Map.TileProviders.TileProviderInfo("Google", typeof(GCH.MapGoogleTileProvider).AssemblyQualifiedName) },
				{ "MapQuest", new Components.Map.TileProviders.TileProviderInfo("MapQuest", typeof(GCH.MapMapQuestTileProvider).AssemblyQualifiedName) },
				{ "OpenStreetMap", new Components.Map.TileProviders.TileProviderInfo("OpenStreetMap", typeof(GCH.MapOpenStreetMapTileProvider).AssemblyQualifiedName) }
			};
		}

		/// <summary>
		///		Constructor
		/// </summary>
		/// <param name="providers">Providers list</param>
		public TileProvidersManager(IEnumerable<Components.Map.TileProviders.TileProviderInfo> providers)
		{
			// ToDictionary throws on duplicate or null names. Lookups use the default string
			// comparer, so names are case-sensitive.
			ProvidersMap = providers.ToDictionary(x => x.Name, x => x);
		}

		#endregion
		
		/// <summary>
		///		Constructs tile provider instance by registered tile provider ID 
		/// </summary>
		/// <param name="name">Tile provider name</param>
		/// <param name="useSecureConnection">Use secure connection or not</param>
		/// <param name="tileStyle">Tile style</param>
		/// <param name="tileLanguage">Tile language</param>
		public IMapTileProvider CreateTileProvider(string name, bool useSecureConnection, Extensibility.Rendering.Components.Map.MapTileStyle tileStyle, string tileLanguage)
		{
			if (string.IsNullOrEmpty(name))
			{
				// A null or empty name is rejected before the lookup.
				throw new ArgumentOutOfRangeException("name");
			}

			if(!ProvidersMap.ContainsKey(name))
			{
				throw new Exception("Specified map tiles provider not registered: " + name);
			}

			var providerInfo = ProvidersMap[name];


			// With throwOnError true, a type that cannot be loaded throws instead of returning
			// null; ignoreCase makes the type-name match case-insensitive.
			Type providerType = Type.GetType(providerInfo.AssemblyQualifiedName, true, true);

			// The type needs a public parameterless constructor and must implement
			// IMapTileProvider, otherwise creation or the cast throws.
			IMapTileProvider instance = (IMapTileProvider)Activator.CreateInstance(providerType);
			instance.Settings["UseSecureConnection"] = useSecureConnection.ToString();
			instance.Settings["Style"] = tileStyle.ToString();
			instance.Settings["Language"] = tileLanguage;

			// Registered settings are copied after the argument-based ones, so a registered key
			// such as "Style" overrides the tileStyle argument.
			foreach (string key in providerInfo.Settings)
			{
				instance.Settings[key] = providerInfo.Settings[key];
			}

			return instance;
		}
	}
}

/*
 * Describes a tile provider by name, display name and type name, and holds a settings collection
 * for its options.
 */
using System.Collections.Specialized;


namespace GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders
{
	public class TileProviderInfo
	{
		public TileProviderInfo(string name, string typeName) : this(name, null, typeName)
		{
			
		}

		public readonly NameValueCollection Settings = new NameValueCollection();

		public TileProviderInfo(string name, string displayName, string typeName)
		{
			Name = name;
			AssemblyQualifiedName = typeName;
			// When no display name is given, the name is shown instead.
			DisplayName = displayName ?? name;
		}

		public string Name { get; private set; }

		public string DisplayName { get; set; }

		public string AssemblyQualifiedName { get; set; }

	}
}

/*
 * Describes a tile provider by its name, a display name, an assembly-qualified type name and a
 * collection of named settings. When no display name is given, the name is used instead.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders
{
    public class TileProviderInfo
    {
        public readonly NameValueCollection Settings = new NameValueCollection();

        public TileProviderInfo(string name, string typeName) : this(name, null, typeName)
        { }

        public TileProviderInfo(string name, string displayName, string typeName)
        {
            Name = name;
            AssemblyQualifiedName = typeName;
            DisplayName = displayName ?? name;
        }

        public string Name { get; private set; }
        public string DisplayName { get; set; }
        public string AssemblyQualifiedName { get; set; }
    }
}

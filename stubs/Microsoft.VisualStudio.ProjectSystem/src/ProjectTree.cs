// Stand-in for Visual Studio's project system API (see the project file): the project tree (Solution Explorer's nodes of
// a CPS project) and the service that publishes it. Visual Studio builds and hands in the tree; nothing here does.
using System.Threading.Tasks;

namespace Microsoft.VisualStudio.ProjectSystem
{
    public interface IProjectTree
    {
        IProjectTree Parent { get; }

        ProjectTreeFlags Flags { get; }

        // The node's item properties (SubType ...), null for nodes without an item.
        IProjectProperties BrowseObjectProperties { get; }

        bool IsRoot();

        // A property of the node's item (ItemType ...), null when the node has none.
        object GetProperty(string propertyName);
    }

    // A node that stands for an item of the project file.
    public interface IProjectItemTree : IProjectTree
    {
        IProjectPropertiesContext Item { get; }
    }

    public interface IProjectPropertiesContext
    {
        // The MSBuild item type (Compile, EmbeddedResource ...).
        string ItemType { get; }
    }

    public interface IProjectProperties
    {
        Task<string> GetPropertyValueAsync(string propertyName);
    }

    public interface IProjectTreeService
    {
        // The tree as last published once the project has loaded.
        Task<IProjectTreeServiceState> PublishAnyNonLoadingTreeAsync();
    }

    public interface IProjectTreeServiceState
    {
        IProjectTree Tree { get; }

        IProjectTreeProvider TreeProvider { get; }
    }

    public interface IProjectTreeProvider
    {
        // The node under root for the file path, or null.
        IProjectTree FindByPath(IProjectTree root, string path);
    }
}

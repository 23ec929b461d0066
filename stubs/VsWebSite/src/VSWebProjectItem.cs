// Stand-in (see the project file): a web site's item as Visual Studio hands it (EnvDTE.ProjectItem.Object). The
// converter loads the item while it rewrites the page and unloads it afterwards.
namespace VsWebSite
{
    public interface VSWebProjectItem
    {
        void Load();

        void Unload();
    }
}

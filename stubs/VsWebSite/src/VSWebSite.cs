// Stand-in (see the project file): a web site project as Visual Studio hands it (EnvDTE.Project.Object). Its callers
// read the site's assembly references and wait for the site to finish loading before they write its files.
namespace VsWebSite
{
    public interface VSWebSite
    {
        AssemblyReferences References { get; }

        void WaitUntilReady();
    }
}

// Stand-in (see the project file): one assembly reference of a web site; its callers match it by the assembly's
// simple name.
namespace VsWebSite
{
    public interface AssemblyReference
    {
        string Name { get; }
    }
}

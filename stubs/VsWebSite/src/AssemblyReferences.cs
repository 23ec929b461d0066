// Stand-in (see the project file): a web site's assembly references (VSWebSite.References), enumerated as
// AssemblyReference objects.
using System.Collections;

namespace VsWebSite
{
    public interface AssemblyReferences : IEnumerable
    {
    }
}

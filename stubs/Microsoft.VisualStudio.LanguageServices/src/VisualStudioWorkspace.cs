// Stand-in (see the project file): Visual Studio's workspace of the open solution. Its callers read only what
// Roslyn's Workspace holds (CurrentSolution); Visual Studio derives and fills it.
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host;

namespace Microsoft.VisualStudio.LanguageServices
{
    public abstract class VisualStudioWorkspace : Workspace
    {
        protected VisualStudioWorkspace(HostServices hostServices)
            : base(hostServices, WorkspaceKind.Host)
        {
        }
    }
}

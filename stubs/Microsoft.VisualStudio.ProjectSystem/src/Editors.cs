// Stand-in for Visual Studio's project system API (see the project file): the contract through which a part names the
// editor a CPS project opens one of its files in. Visual Studio asks the providers and opens the editor.
using System;
using System.Threading.Tasks;

namespace Microsoft.VisualStudio.ProjectSystem
{
    public interface IProjectSpecificEditorProvider
    {
        // The editor for the document, or null to leave it to other providers.
        Task<IProjectSpecificEditorInfo> GetSpecificEditorAsync(string documentMoniker);

        Task<bool> SetUseGlobalEditorAsync(string documentMoniker, bool useGlobalEditor);
    }

    public interface IProjectSpecificEditorInfo
    {
        Guid EditorFactory { get; }

        bool IsDefaultEditor { get; }

        string DisplayName { get; }

        Guid DefaultView { get; }
    }
}

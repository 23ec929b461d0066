/*
 * Reads and edits references in a project file by path; Save is a separate call from AddReference
 * and RemoveReference.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References
{
    public interface IProjectFileService
    {
        IEnumerable<ReferenceInfo> GetReferences(string projectPath);

        void AddReference(string projectPath, string reference);

        void RemoveReference(string projectPath, string reference);

        void Save(string projectPath);
    }
}

/*
 * Represents one project item: its name, kind, path, saved and open state, children, owning
 * project and any sub-project, plus saving.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters
{
    public interface IProjectItemAdapter
    {
        string Name { get; }

        string Kind { get; }

        string GetFilePath();

        bool IsSaved { get; }

        bool IsOpen { get; }

        IProjectAdapter SubProject { get; }

        IEnumerable<IProjectItemAdapter> GetChildren();

        IProjectAdapter ContainingProject { get; }

        IEnumerable<string> GetProjectItemFiles();

        void Save();

        /// <summary>
        /// Takes the item's siblings so an implementation can search among them for a nested code
        /// file path.
        /// </summary>
        string GetNestedCodeFilePath(IEnumerable<IProjectItemAdapter> siblings);
    }
}

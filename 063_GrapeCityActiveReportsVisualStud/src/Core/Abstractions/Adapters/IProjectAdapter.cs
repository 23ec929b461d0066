/*
 * Exposes a project's identity, language and namespace settings, and its items for walking the
 * project tree.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters
{
    public interface IProjectAdapter
    {
        string Name { get; }

        string FullName { get; }

        string FileName { get; }

        string Kind { get; }

        /// <summary>
        /// Each returned item exposes ContainingProject and SubProject, so callers can move between
        /// items and projects in both directions.
        /// </summary>
        IEnumerable<IProjectItemAdapter> GetItems();

        string GetLanguage();

        bool IsWebApplication { get; }

        bool HasCodeModel { get; }

        string DefaultNamespace { get; }
    }
}

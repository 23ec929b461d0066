using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    /// <summary>
    /// Provides high level conversion data.
    /// </summary>
    public interface IProjectContext
    {
        /// <summary>
        /// Retrieves project AR references.
        /// </summary>
        IEnumerable<ReferenceInfo> GetReferences();

        /// <summary>
        /// Recreates project adapters
        /// </summary>
        void Refresh();

        /// <summary>
        /// Drops the references the filter selects from the open project's model, after the
        /// project file has lost them.
        /// </summary>
        void RemoveReferencesFromModel(Func<string, bool> filter);

        /// <summary>
        /// Project traits that decide how references and packages are updated.
        /// </summary>
        bool IsAr13OrLower { get; }
        bool IsNetcoreApp { get; }
        bool IsNewSdkStyle { get; }
        bool UsesPackageReferences { get; }
        bool IsWebSite { get; }
        bool IsMultiFrameworks { get; }
        Guid ProjectGuid { get; }
        /// <summary>
        /// Can list more than one framework; IsMultiFrameworks reports that case.
        /// </summary>
        IEnumerable<string> Frameworks { get; }
        string Name { get; }
        string FullPath { get; }
    }
}

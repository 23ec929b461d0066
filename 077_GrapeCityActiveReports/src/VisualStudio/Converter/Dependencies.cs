using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Dependencies.
    /// </summary>
    class Dependencies
    {
        /// <summary>
        /// List with information about platforms.
        /// </summary>
        public Dictionary<string, Dictionary<string, Specification>> Data { get; set; } = new Dictionary<string, Dictionary<string, Specification>>();

        /// <summary>
        /// Information about packages by specifications.
        /// </summary>
        public Dictionary<string, PackageData> Info { get; set; }

        /// <summary>
        /// Information about framework dependencies.
        /// </summary>
        public Dictionary<string, List<string>> FrameworkReferences { get; set; }
    }

    /// <summary>
    /// Packages data.
    /// </summary>
    class PackageData
    {
        /// <summary>
        /// List with package dependencies.
        /// </summary>
        public Dictionary<string, Dictionary<string, Specification>> PackageDependencies { get; set; }
    }

    /// <summary>
    /// Specifications data.
    /// </summary>
    class Specification
    {
        /// <summary>
        /// Version.
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Exist depedencies.
        /// </summary>
        public bool HaveDependencies { get; set; }
    }
}

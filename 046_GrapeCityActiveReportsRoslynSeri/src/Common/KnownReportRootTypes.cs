using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Provides info about supported types for serialization.
    /// </summary>
    public static class KnownReportRootTypes
    {
        /// <summary>
        /// Supported types of SectionReport.
        /// </summary>
        public static readonly IReadOnlyCollection<string> FullNames =
            new HashSet<string>(StringComparer.Ordinal)
            { typeof(SectionReport).FullName, typeof(object).FullName };
    }
}

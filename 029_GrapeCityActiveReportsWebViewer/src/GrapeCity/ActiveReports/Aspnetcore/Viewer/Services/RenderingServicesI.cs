/*
 * Plain request payloads. RenderSettings carries parameters, settings, interactive actions and
 * filters. UniqueValuesQuery asks for values of an expression within a scope, with search, limit,
 * offset and filters.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Services
{
    public class RenderSettings
    {
        /// <summary>
        /// Each parameter name maps to an array, so one parameter can carry several values.
        /// </summary>
        public Dictionary<string, object[]> Parameters { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public string[] InteractiveActions { get; set; }
        public InteractiveFilterPayload[] InteractiveFilters { get; set; }
    }

    /// <summary>
    /// Shared shape: it is used both by RenderSettings.InteractiveFilters and by
    /// UniqueValuesQuery.Filters.
    /// </summary>
    public sealed class InteractiveFilterPayload
    {
        public string ScopeId { get; set; }
        public string Condition { get; set; }
        public string Expression { get; set; }
        public object[] Values { get; set; }
    }

    public sealed class UniqueValuesQuery
    {
        public string ScopeId { get; set; }
        public string Expression { get; set; }
        public string Search { get; set; }
        public int Limit { get; set; }
        public int Offset { get; set; }
        public InteractiveFilterPayload[] Filters { get; set; }
    }
}

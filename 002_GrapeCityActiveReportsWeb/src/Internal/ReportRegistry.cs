/*
 * Holds one process-wide registry, created once in the static constructor. It exposes two
 * string-keyed concurrent dictionaries, one of reports and one of resolvers, which callers add to
 * and read directly.
 */
using System.Collections.Concurrent;
namespace GrapeCity.ActiveReports.Web.Internal
{
    sealed class ReportRegistry
    {
        private static readonly ReportRegistry instance;

        static ReportRegistry()
        {
            instance = new ReportRegistry();
        }

        /// <summary>
        /// Report values are stored as object, so any report kind fits under a key.
        /// </summary>
        private ConcurrentDictionary<string, object> reports = new ConcurrentDictionary<string, object>();
        private ConcurrentDictionary<string, ReportResolver> resolvers = new ConcurrentDictionary<string, ReportResolver>();
        private ReportRegistry() { }

        public static ReportRegistry Instance => instance;
        public ConcurrentDictionary<string, object> Reports => reports;
        public ConcurrentDictionary<string, ReportResolver> Resolvers => resolvers;
    }
}

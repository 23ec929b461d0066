/*
 * Lists the names of a project's references that relate to ActiveReports. A web site project
 * always gets one fixed name. Any other project has each reference name tested against a fixed
 * list of prefixes. Both cases return a task that is already completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    public class GacArReferenceProvider : IArReferenceProvider
    {
        public Task<IEnumerable<string>> GetAsync(IProjectContext context)
        {
            if (context.IsWebSite)
            {
                return Task.FromResult<IEnumerable<string>>(new[] { "SOLDENIX.ActiveReports.Web" });
            }
            // Select and Where run lazily, so the filter is applied when the caller enumerates the
            // result, not when the task completes.
            return Task.FromResult(context.GetReferences().Select(x => x.Name).Where(IsRelatedToActiveReports));
        }

        private static bool IsRelatedToActiveReports(string reference)
        {
            var originalArReferenceName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

            // Prefixes are compared ignoring case, so "grapecity.activereports.export" matches
            // through the "GrapeCity.ActiveReports" entry.
            return reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith(originalArReferenceName + ".Data", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith(originalArReferenceName + ".ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}

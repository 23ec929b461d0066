/*
 * Exposes report object names and a method that refreshes them from a given SectionReport.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
    interface IReportScriptParser
    {
        IEnumerable<string> ObjectNames { get; }

        void RefreshReportObjects(SectionReport report);
    }
}

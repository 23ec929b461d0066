/*
 * Extension entry point that builds a report straight from a report store. It creates a builder
 * from the given config and passes the other arguments on.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering
{
    public static class ReportExtensions
    {
        public static IReport BuildReport(
            this ReportStore reportStore,
            ReportDataSnapshot data = default,
            DataParameter[] parameters = default,
            RenderingTreeBuilderConfig config = default,
            SubreportsInfo subreports = default,
            ActionKey[] actions = default,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = default)
        =>
            new RenderingTreeBuilder(config)
                .BuildReport(
                    reportStore,
                    data,
                    parameters ?? new DataParameter[0],
                    subreports: subreports,
                    actions: actions,
                    customContext: customContext
                );
    }
}

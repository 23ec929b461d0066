/*
 * Validates a report store's root report and then, depth first, every referenced subreport that
 * the store has not already resolved, gathering all validator entries into one array. A shared
 * context carries the store, the subreport resolver, the mode and the growing error list through
 * the recursion.
 */
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Tools;
    using GrapeCity.ActiveReports.Rdl.Validation;
    using GrapeCity.ActiveReports.Rendering.Subreports;

    public static class ReportStoreValidationExtensions
    {
        public static ValidationEntry[] ValidateReport(this ReportStore store, ValidationMode mode)
        {
            var ctx = new Context(store, mode);
            ValidateReport(ctx, store.RootReport, 0);

            return ctx.Errors.ToArray();
        }

        private class Context
        {
            public readonly ReportStore ReportStore;
            public readonly SubreportService SubreportService;
            public readonly ValidationMode ValidationMode;
            public readonly List<ValidationEntry> Errors = new List<ValidationEntry>();

            public Context(ReportStore reportStore, ValidationMode validationMode)
            {
                ReportStore = reportStore;
                SubreportService = new SubreportService(reportStore, null);
                ValidationMode = validationMode;
            }
        }

        /// <summary>
        /// The root is depth 0, so a chain of nested subreports may reach depth 255 and reaching
        /// 256 throws. This bounds the recursion even when subreports refer to each other in a
        /// cycle.
        /// </summary>
        private const int SubReportRecursionGuard = 255;

        private static void ValidateReport(Context ctx, Report report, int recursionGuard)
        {
            var validator = Validator.Create(ctx.ValidationMode);
            if (recursionGuard > SubReportRecursionGuard)
                throw new InvalidOperationException("Exceeded the allowable number of subreports. Suspicion of cyclic dependence.");
            validator.Validate(report);
            // A report's own entries are added before those of its subreports, so the returned
            // array lists errors in traversal order.
            ctx.Errors.AddRange(validator.ValidationEntries);

            // Find all subreports in definition
            var subreports = report.GetAllReportItems().OfType<Subreport>();
            foreach (var subreport in subreports)
            {
                if (ctx.ReportStore.GetSubReport(subreport) != null)
                {
                    // already resolved in previous validation steps
                    continue;
                }

                var subrepDef = ctx.SubreportService.ResolveSubreport(subreport, ctx.ReportStore.ResourceLocator);

                if (subrepDef == null)
                {
                    // A subreport that cannot be resolved aborts the whole validation with an
                    // exception, and the entries gathered so far are not returned.
                    throw ValidationReportException.SubreportNotFound(subreport.Name);
                }

                ValidateReport(ctx, subrepDef, recursionGuard + 1);
            }
        }
    }
}

/*
 * Public extension methods that build a rendered report from a ReportStore. Each overload creates
 * a new ReportTreeBuilder from the given config and forwards to it, defaulting null parameters to
 * an empty array. The overloads differ in whether snapshot-limited interactivity and rendering
 * options can be supplied. The config and options types hold the defaults the builder falls back
 * on.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine;
using DataParameter = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter;

namespace GrapeCity.ActiveReports.Rendering
{
    public static class ReportExtensions
    {
        /// <summary>
        /// Every argument is optional. Limited interactivity is always false, and default rendering
        /// options are used.
        /// </summary>
        public static IReport BuildReport(this ReportStore reportStore, ReportDataSnapshot data = null,
                                          DataParameter[] parameters = null, RenderingTreeBuilderConfig config = null,
                                          SubreportsInfo subreports = null,
                                          ActionKey[] actions = null,
                                          IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // A null config makes the builder use a default RenderingTreeBuilderConfig.
            var reportBuilder = new ReportTreeBuilder(config);
            return reportBuilder.BuildReport(reportStore, data, parameters ?? new DataParameter[] { }, subreports, actions, customContext, false);
        }
        /// <summary>
        /// All arguments are required so the caller can choose limited interactivity; rendering
        /// options stay at their defaults.
        /// </summary>
        public static IReport BuildReport(this ReportStore reportStore, ReportDataSnapshot data, bool isSnapshotLimitedInteractivity,
                                         DataParameter[] parameters ,
                                         RenderingTreeBuilderConfig config ,
                                         SubreportsInfo subreports ,
                                         ActionKey[] actions,
                                         IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            var reportBuilder = new ReportTreeBuilder(config);
            return reportBuilder.BuildReport(reportStore, data, parameters ?? new DataParameter[] { }, subreports, actions, customContext, isSnapshotLimitedInteractivity);
        }
        /// <summary>
        /// Adds rendering options to the previous overload; a null value makes the builder create a
        /// default RenderingOptions.
        /// </summary>
        public static IReport BuildReport(this ReportStore reportStore, ReportDataSnapshot data, bool isSnapshotLimitedInteractivity,
                                         DataParameter[] parameters,
                                         RenderingTreeBuilderConfig config,
                                         SubreportsInfo subreports,
                                         ActionKey[] actions,
                                         IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
                                         RenderingOptions options)
        {
            var reportBuilder = new ReportTreeBuilder(config, options);
            return reportBuilder.BuildReport(reportStore, data, parameters ?? new DataParameter[] { }, subreports, actions, customContext, isSnapshotLimitedInteractivity);
        }
    }

    /// <summary>
    /// Settings read by ReportTreeBuilder; a null instance is replaced by a new one with these
    /// defaults.
    /// </summary>
    public class RenderingTreeBuilderConfig
    {
        /// <summary>
        /// Defaults to the shared factory instance.
        /// </summary>
        public IRenderReportItemFactory ReportItemFactory = Components.RenderReportItemFactory.Instance;

        /// <summary>
        /// Null by default, in which case no IReportInformationService is found to wrap and
        /// renderers get no extra services from it.
        /// </summary>
        public IServiceProvider Services;
    }

    public class RenderingOptions
    {
        /// <summary>
        /// Left at the enum's default value unless set.
        /// </summary>
        public ErrorsRenderingMode ErrorsRenderingMode;

        /// <summary>
        /// Defaults to "#Error".
        /// </summary>
        public string ErrorGenericMessage = "#Error";
    }
}

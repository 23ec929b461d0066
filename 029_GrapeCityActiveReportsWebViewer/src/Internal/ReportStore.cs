/*
 * Holds the inputs for one report rendering run: the report store, data parameters, an optional
 * snapshot, fonts, line breaking, configuration and language, plus optional custom context
 * functions. Disposing the context runs the teardown action carried by its CustomContextHolder,
 * which pairs the custom context dictionary with that action.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class RenderContext2 : IDisposable
    {
        private readonly CustomContextHolder context;
        private readonly ReportSnapshot snapshot;
        private readonly bool isLoadedFromSnapshot;

        /// <summary>
        /// Null when no holder was given.
        /// </summary>
        public Dictionary<string, Func<CustomContextArgs, object>> CustomContext => context?.Context;
        public ReportSnapshot Snapshot => snapshot;

        public bool IsLoadedFromSnapshot => isLoadedFromSnapshot;

        public RenderContext2(Rendering.ReportStore reportStore, DataParameter[] dataParameters, ReportSnapshot snapshot, bool isLoadedFromSnapshot, CustomContextHolder customContext, IFontsFactory fonts, LineBreakingAlgorithm? lineBreaking, IConfigurationProvider configurationProvider, string language)
        {
            ReportStore = reportStore;
            Parameters = dataParameters;
            this.snapshot = snapshot;
            this.isLoadedFromSnapshot = isLoadedFromSnapshot;
            context = customContext;
            Fonts = fonts;
            // A missing line-breaking choice becomes the enum's default value.
            LineBreaking = lineBreaking.GetValueOrDefault();
            // Falls back to a DefaultConfigurationProvider, so ConfigurationProvider is never
            // null.
            ConfigurationProvider = configurationProvider ?? new DefaultConfigurationProvider();
            Language = language;
        }

        public Rendering.ReportStore ReportStore { get; }
        public DataParameter[] Parameters { get; }
        public IFontsFactory Fonts { get; }
        public IConfigurationProvider ConfigurationProvider { get; }
        public LineBreakingAlgorithm LineBreaking { get; }
        public string Language { get; }

        public void Dispose()
        {
            // Does nothing when there is no holder or the holder has no teardown action; the
            // snapshot and the other members are not disposed here.
            context?.DisposeDomain();
        }
    }

    internal class CustomContextHolder
    {
        /// <summary>
        /// Teardown action supplied by the creator; DisposeDomain invokes it on every call.
        /// </summary>
        private readonly Action disposeDomain;

        public Dictionary<string, Func<CustomContextArgs, object>> Context { get; private set; }

        public CustomContextHolder(Dictionary<string, Func<CustomContextArgs, object>> customContext, Action disposeDomain)
        {
            Context = customContext;
            this.disposeDomain = disposeDomain;
        }

        public void DisposeDomain()
        {
            disposeDomain?.Invoke();
        }
    }
}

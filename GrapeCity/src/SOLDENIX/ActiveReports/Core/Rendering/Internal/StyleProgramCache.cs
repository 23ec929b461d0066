using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Prepared version of Style.
    /// Allows to create prepared dynamic style using data scope
    /// </summary>
    internal class StyleProgramCache
    {
        /// <summary>
        /// Guards the check-and-add on the dictionary below and the assignment of StaticInstance in
        /// CreateStyle.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly IDictionary<StyleCacheKey, StyleProgram> programs =
            new Dictionary<StyleCacheKey, StyleProgram>();
        /// <summary>
        /// The report is read through this delegate on every GetProgram call, so a fork sees
        /// whichever report the delegate returns at that moment.
        /// </summary>
        private readonly Func<IReport> getReport;
        private readonly IProgramServices services;
        /// <summary>
        /// create instance of prepared style with style service provider
        /// </summary>
        public StyleProgramCache(IProgramServices programServices,
            Func<IReport> report)
        {
            services = programServices;
            getReport = report;
        }
        private IReport CurrentReport
        {
            get
            {
                return getReport();
            }
        }
        private StyleProgramCache(StyleProgramCache oldInstance)
        {
            services = oldInstance.services;
            getReport = oldInstance.getReport;
            // A fork keeps programs that are either not static or const. Static, non-const
            // programs are dropped, so the fork prepares them again from its own data scope.
            foreach (var styleKvp in oldInstance.programs)
            {
                var sp = styleKvp.Value;
                if (!sp.IsStatic || sp.IsConst)
                    programs.Add(styleKvp);
            }
        }
        /// <summary>
        /// Fork of style prepare organizer
        /// </summary>
        public StyleProgramCache Fork()
        {
            return new StyleProgramCache(this);
        }
        /// <summary>
        /// get styleProgram. Creates it if not exists
        /// </summary>
        /// <param name="style">original style</param>
        /// <param name="dataScope">DataScope object to evaluate values</param>
        /// <param name="expressionEvaluatorService">optional</param>
        /// <returns>StyleProgram object (prepared dynamic style)</returns>
        public StyleProgram GetProgram(Style style, IDataScopeInternal dataScope, IExpressionEvaluatorService expressionEvaluatorService = null)
        {
            if (style == null) throw new ArgumentNullException("style");
            if (dataScope == null) throw new ArgumentNullException("dataScope");

            // With no evaluator given, the data scope itself evaluates the expressions that give
            // dynamic style names.
            if (expressionEvaluatorService == null)
                expressionEvaluatorService = dataScope;
            Style externalProperties = null;
            var originalStyle = style;
            // if style contains library.style then resolve external properties
            var ssp = CurrentReport.GetService<IStyleSheetService>();
            // A style with a dynamic style name is resolved before the lookup, because the
            // resolved external name is part of the cache key. The same style can therefore hold
            // one program per external style name.
            if (ssp != null && ssp.StyleHasDynamicStyleName(style))
            {
                externalProperties = ResolveExternalStyle(ssp, ref originalStyle, expressionEvaluatorService);
            }

            // An empty string stands for "no external style", so the key never holds a null name.
            var key = new StyleCacheKey(style, (externalProperties != null) ? externalProperties.Name : string.Empty);
            StyleProgram result;
            // The lookup and the add both run under the lock, so that a read never meets a
            // concurrent Add and two threads never add a program for the same key.
            {
                lock (syncRoot)
                {
                    if (!programs.TryGetValue(key, out result))
                    {
                        // A style without a dynamic name still takes external properties from the
                        // style sheet. This is done only on a cache miss, so the work runs once
                        // per key.
                        if (ssp != null && externalProperties == null)
                            externalProperties = ResolveExternalStyle(ssp, ref originalStyle, expressionEvaluatorService);

                        // The program is built from the possibly rewritten originalStyle merged
                        // with the external properties. Only the unmodified style goes into the
                        // key.
                        result = new StyleProgram(services,
                            Style.Merge(originalStyle, externalProperties), dataScope.DataContent);

                        programs.Add(key, result);
                    }
                }
            }
            return result;
        }
        private static Style ResolveExternalStyle(IStyleSheetService ssp, ref Style originalStyle, IExpressionEvaluatorService expressionEvaluatorService)
        {
            // Each dynamic style-name expression is evaluated and converted with ToString; a null
            // result gives an empty name.
            return ssp.GetExternalStyle(ref originalStyle, expression => expressionEvaluatorService.Evaluate(expression)?.ToString() ?? string.Empty, true);
        }
        private sealed class StyleCacheKey
        {
            private readonly Style style;
            private readonly string externalStyleName;
            public StyleCacheKey(Style style, string externalStyleName)
            {
                this.style = style;
                this.externalStyleName = externalStyleName;
            }
            /// <summary>
            /// Two keys are equal when both the style and the external name are equal. This depends
            /// on Style's own Equals and GetHashCode.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is StyleCacheKey x)
                    return style.Equals(x.style) && externalStyleName.Equals(x.externalStyleName);

                return false;
            }
            public override int GetHashCode()
            {
                return style.GetHashCode() ^ externalStyleName.GetHashCode();
            }
        }
        /// <summary>
        /// creating style instance
        /// </summary>
        /// <param name="program">program to execute</param>
        /// <param name="dataScope">dataScope object</param>
        /// <returns>evaluated style based on prepared style</returns>
        public IStyle CreateStyle(StyleProgram program, IDataScopeInternal dataScope)
        {
            // A static program that uses the theme is cached once per theme index. The first
            // StyleAdapter built for an index is the one kept, because TryAdd ignores later adds.
            if (program.IsStatic && program.HasThemeRefs)
            {
                var ctx = dataScope.EvaluationContext as IThemeIndexed;
                // If the context gives no theme index, the code falls through and builds a fresh
                // adapter each time, since the StaticInstance branches below need no theme refs.
                if (ctx != null)
                {
                    var index = ctx.ThemeIndex;
                    IStyle result;
                    if (program.StaticInstances.TryGetValue(index, out result))
                        return result;
                    result = new StyleAdapter(program, dataScope);
                    program.StaticInstances.TryAdd(index, result);
                    return result;
                }
            }
            // A static program without theme refs is shared as one instance. The first call
            // creates it and stores it under the lock.
            if (program.IsStatic && !program.HasThemeRefs && program.StaticInstance != null)
                return program.StaticInstance;
            var instance = new StyleAdapter(program, dataScope);
            if (program.IsStatic && !program.HasThemeRefs)
                lock (syncRoot)
                    program.StaticInstance = instance;
            return instance;
        }
    }
}

/*
 * Holds the per-report state and services used while rendering a page report: the report
 * definition, resource locator, expression evaluator, interactivity store, document-map collector
 * and a cache of compiled item programs. A root context is built from a ReportStore. Each
 * subreport or part item gets a child context that reuses the parent's subreport service, item
 * factory, evaluator and interactivity store, and points to the top-level context as its root.
 * Items ask the context for programs and styles. Programs are built once per report item and
 * reused, and styles are built from those programs against a data scope. Subreport rendering
 * resolves the referenced definition, builds a data snapshot and parameters from the calling
 * scope, and passes them with a cached child context to the injected makeSubReport delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Interactivity;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using IExpressionEvaluatorService = GrapeCity.ActiveReports.Rendering.IExpressionEvaluatorService;
using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using DataParameter = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ReportRenderingContext : IServiceProvider, IStyleEvaluatorFactory, IProgramLocalizationServices, IProgramServices, IStyleFactory, 
        IReportRenderingContext, IPartItemContextFactory
    {
        internal ReportRenderingContext(
            ReportStore reportStore,
	        IExpressionEvaluatorService constevaluator,
            IRenderReportItemFactory renderReportItemFactory,
            Func<ReportRenderingContext, PageReportModel.Report, IEnumerable<DataParameter>, ReportDataSnapshot,
                ScopeKey?,IReport> makeSubReport,
            SubreportsInfo subreportsContents,
            InteractiveStateStore interactivity
            = null)
        {
            {
                // Root constructor: the report definition and resource locator both come from the
                // store, and a null evaluator is replaced by a fresh one from ReportEval. Report
                // is still unset here, so the collaborators below get lambdas that read it later.
                ReportStore = reportStore ?? throw new ArgumentNullException(nameof(reportStore));
                reportDefinition = reportStore.RootReport;
                resourceLocator = reportStore.ResourceLocator;
                this.makeSubReport = makeSubReport;
                this.renderReportItemFactory = renderReportItemFactory;
                IsSubreport = false;
                constEvaluator = constevaluator ?? ReportEval.MakeEvaluator();
                subreportService = new SubreportService(ReportStore, subreportsContents);

                // The lambda reads InteractivityDefinitions.Count each time it is invoked, so
                // definitions added after construction are still seen.
                var identifierData = new BookmarkManager(() => reportStore.InteractivityDefinitions.Count > 0);
                documentMapContext = new AnchorCollector(() => Report, identifierData);

                Interactivity = interactivity ?? new InteractiveStateStore();
                styleProgramFactory = new StyleProgramFactory(this, () => Report);
            }
        }

        /// <summary>
        /// Calls the shared child constructor, then registers the new context in the parent's map
        /// under (scopeId, reportDef). GetOrCreateSubreportContext then returns this instance for
        /// that pair instead of building another.
        /// </summary>
        private ReportRenderingContext(PageReportModel.Report reportDef, ResourceLocator resourceLocator, ReportRenderingContext parent, int scopeId) : this(reportDef, resourceLocator, parent)
        {
            parent.SubreportsReportRenderingContext[new SubreportKey2(scopeId, reportDef)]= this;
        }

        private ReportRenderingContext(PageReportModel.Report reportDef, ResourceLocator resourceLocator, ReportRenderingContext parent)
        {
            {
                // Child constructor. The root context never sets its own
                // RootReportRenderingContext, so it is null there; a direct child therefore stores
                // the parent and deeper children inherit that value, so every descendant points at
                // the top-level context.
                reportDefinition = reportDef ?? throw new ArgumentNullException(nameof(reportDef));
                IsSubreport = true;
                makeSubReport = parent.makeSubReport;
                subreportService = parent.subreportService;
                renderReportItemFactory = parent.renderReportItemFactory;
                this.resourceLocator = resourceLocator;
                ReportStore = parent.ReportStore;
                constEvaluator = parent.ConstEvaluator;
                parentDocumentMapContext = parent.documentMapContext;
                Interactivity = parent.Interactivity;
                RootReportRenderingContext = parent.RootReportRenderingContext ?? parent;

                // Falls back to the parent's Report while this context's Report has not been
                // assigned.
                Func<IReport> middle = () => Report ?? parent?.Report;
                // Child collectors share the root collector's Anchors, so document-map entries
                // from all nesting levels accumulate in one place; if the root's provider is not
                // an AnchorCollector, null is passed instead.
                var root = RootReportRenderingContext.DocumentMapContext as AnchorCollector;
                documentMapContext = new AnchorCollector(middle, root?.Anchors);

                styleProgramFactory = new StyleProgramFactory(this, () => Report);
            }
        }

        /// <summary>
        /// reportName is only used to fork the resource locator. The cache key is the scope id plus
        /// the definition, so the same subreport used in two different data scopes gets two
        /// contexts.
        /// </summary>
        internal ReportRenderingContext GetOrCreateSubreportContext(string reportName, PageReportModel.Report report, int scopeId)
        {
            SubreportsReportRenderingContext.TryGetValue(new SubreportKey2(scopeId, report), out ReportRenderingContext ret);
            return ret ?? new ReportRenderingContext(report, ResourceLocator.Fork(reportName), this, scopeId);
        }

        public InteractiveStateStore Interactivity
        {
            get => interactivity;
            private set => interactivity = value;
        }

        public IReportRenderingContext RootReportRenderingContext
        {
            get => rootReportRenderingContext;
            private set => rootReportRenderingContext = value;
        }

        public IDocumentMapProvider DocumentMapContext => documentMapContext;

        public IDocumentMapProvider ParentDocumentMapContext => parentDocumentMapContext;

        public bool IsSubreport { get; }

        /// <summary>
        /// Created on first access.
        /// </summary>
        public IDictionary<SubreportKey2, ReportRenderingContext> SubreportsReportRenderingContext
            => subreportContexts ?? (subreportContexts = new Dictionary<SubreportKey2, ReportRenderingContext>());

        /// <summary>
        /// The Language expression is evaluated in the current dataScope2, so the result can change
        /// when that scope is reassigned.
        /// </summary>
        public string ReportLanguage => ((IExpressionEvaluatorService)dataScope2).Evaluate<string>(reportDefinition.Language);

        public PageReportModel.LocalizationResource LocalizationResources
        {
            get
            {
                // Returns null when no language is set; otherwise the resource is looked up by the
                // language name.
                var language = ReportLanguage;
                if (string.IsNullOrEmpty(language))
                    return null;

                return reportDefinition.LocalizationResources[language];
            }
        }

        private readonly object programsLock = new object();

        /// <summary>
        /// Per-context cache of item programs. It is keyed with ObjectRefComparer rather than the
        /// report items' own equality, and each child context has its own cache.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<PageReportModel.ReportItem, IReportItemProgram<PageReportModel.ReportItem>> programs
            = new System.Collections.Generic.Dictionary<PageReportModel.ReportItem, IReportItemProgram<PageReportModel.ReportItem>>
                (new ObjectRefComparer<PageReportModel.ReportItem>());

        IReportRenderingContext IProgramServices.RenderingContext => this;

        int IProgramServices.ThemeCount => reportDefinition.Themes.Count;

        public IExpressionEvaluatorService ConstEvaluator => constEvaluator;

        public IStyle CreateStyle(PageReportModel.Style style, System.IServiceProvider item)
        {
            // When item renders itself, its own data scope and its program's style are used, and
            // the style argument is then ignored. Otherwise the scope falls back to dataScope2 and
            // then to a service on item, and a program is built from style.
            var eval = item as IReportItemRender;
            var scope = eval?.DataScope
                        ?? dataScope2
                        ?? item.GetService<IDataScopeInternal>();
            var styleProgram = eval?.Program.Style ?? GetProgram(style, scope);
            return CreateStyle(styleProgram, scope);
        }


        public IStyle CreateStyle(StyleProgram program, IDataScopeInternal dataScope)
        {
            return styleProgramFactory.CreateStyle(program, dataScope);
        }

        /// <summary>
        /// Unlike the overload above, this builds a StyleAdapter directly instead of going through
        /// styleProgramFactory. An evaluator that is not a data scope falls back to dataScope2.
        /// </summary>
        public IStyle CreateStyle(PageReportModel.Style style, IExpressionEvaluatorService expressionEvaluator)
        {
            if (style == null)
                throw new System.ArgumentNullException(nameof(style));

            var scope = expressionEvaluator as IDataScopeInternal;
            var program = GetProgram(style, scope ?? dataScope2);
            return new StyleAdapter(program, scope ?? dataScope2);
        }

        public IStyle CreateStyleEvaluator(PageReportModel.Style style, IExpressionEvaluatorService expressionEvaluator)
        {
            return CreateStyle(style, expressionEvaluator);
        }

        IStyle IStyleFactory.Create(PageReportModel.Style style, IExpressionEvaluatorService eval)
        {
            return CreateStyle(style, eval);
        }

        public StyleProgram GetProgram(PageReportModel.Style style, IDataScopeInternal dataScope, IExpressionEvaluatorService expressionEvaluator = null)
        {
            return styleProgramFactory.GetProgram(style, dataScope, expressionEvaluator);
        }


        public IReportItemProgram<PageReportModel.ReportItem> GetProgram(PageReportModel.ReportItem item, IDataScopeInternal dataScope)
        {
            // The lookup and the add both run under the lock, so two threads missing together
            // build and add only one program.
            IReportItemProgram<PageReportModel.ReportItem> program;
            lock (programsLock)
            {
                if (! programs.TryGetValue(item, out program))
                {
                    program = CreateItemProgram(item, dataScope?.DataContent);
                    // For a fixed-page report, a program is cached only when its data content
                    // exists and is non-empty; otherwise it is rebuilt on every call. A cached
                    // program keeps the content of the first caller's scope, even when later
                    // callers pass a different scope.
                    if (reportDefinition.IsFixedPageReport == false || dataScope?.DataContent?.IsEmpty == false)
                        programs.Add(item, program);
                }
            }

            return program;
        }
        
        private IReportItemProgram<PageReportModel.ReportItem> CreateItemProgram(PageReportModel.ReportItem item, Content content)
        {
            // Arms are tested top to bottom and the first matching type wins, so an arm placed
            // below one for a base type it derives from would never be reached. Unlisted types go
            // to ReportItemsFactories, and the generic ReportItemProgram is used when that returns
            // null.
            IReportItemProgram<PageReportModel.ReportItem> program = item switch
            {
                PageReportModel.TextBox tb => new TextBoxProgram(this, tb, content, null, RenderingOptions),
                PageReportModel.CheckBox cb =>  new CheckBoxProgram(this, cb, content),
                PageReportModel.List l => new ListProgram(this, l, content),
                PageReportModel.TextItem newTextbox => new TextItemProgram<PageReportModel.TextItem>(this, newTextbox, content, null, null),
                PageReportModel.Image i => new ImageProgram(this, i, content, RenderingOptions),
                PageReportModel.Table t => new TableProgram(this, t, content),
                PageReportModel.FixedPage fp => new GrapeCity.ActiveReports.Rendering.Components.FixedPage.ProgramImpl(this, fp, content),
                PageReportModel.DataRegion dr => new DataRegionProgram<PageReportModel.DataRegion>(this, dr, content),
                PageReportModel.Subreport sri => new SubreportProgram(this, sri, content),
                PageReportModel.Container c => new ContainerProgram(this, c, content),
                PageReportModel.PartItem lri => new PartItemProgram(this, lri, content),
                PageReportModel.CustomReportItem cri => new CustomReportItemProgram(this, cri, content, null),
                _ => ReportItemsFactories.CreateProgram(this, item, content) ?? new ReportItemProgram<PageReportModel.ReportItem>(this, item, content, null, false)
            };
            

            return program;
        }

        public IReportItem CreateReportItem(PageReportModel.ReportItem item, IDataScopeInternal dataScope)
        {
            return renderReportItemFactory.Create(this, item, dataScope);
        }

        public IEnumerable<IReportItem> CreateReportItems(IEnumerable<PageReportModel.ReportItem> items, IDataScopeInternal dataScope)
        {
            // A null scope yields an empty sequence, and items whose factory returns null are
            // dropped. The query is deferred, so each enumeration creates the items again.
            return dataScope?.Let(scope =>
                items.Select(i => new { ri = i, run = CreateReportItem(i, scope) })
                    .Where(a => a.run != null)
                    .Select(a => a.run))
                   ?? Enumerable.Empty<IReportItem>();
        }

        public IAction CreateAction(IReportItem owner, PageReportModel.Action action, IDataScopeInternal dataScope, IExpressionEvaluatorService evaluator = null)
        {
            // An empty action yields null. Otherwise dataScope must be non-null, because its
            // content is read, and a new ActionProgram is built on each call.
            if (action.IsEmpty())
                return null;

            var program = new ActionProgram(this, action, dataScope.DataContent);
            IAction ret = program.Create(dataScope, evaluator);
            return ret;
        }

        public System.Drawing.Color[] CreateColorPalette(string name, PageReportModel.CustomPaletteColorsCollection customPalette, IExpressionEvaluatorService expressionEvaluator)
        {
            // The theme is looked up through GetService, which forwards to the current report; a
            // missing theme passes null.
            return ChartPaletteHelper.CreateColorPalette(name, customPalette, GetService(typeof(GrapeCity.ActiveReports.Rdl.Themes.ITheme)) as GrapeCity.ActiveReports.Rdl.Themes.ITheme, expressionEvaluator);
        }

        public object GetService(Type serviceType)
        {
            // ResourceLocator and IReport are answered by this context. An image locator is
            // answered only when one was set, which happens in part-item contexts. Every other
            // request, including an unanswered image locator, is forwarded to the current report,
            // giving null when no report is assigned.
            if(serviceType == typeof(ResourceLocator))
            {
                return ResourceLocator;
            }
            else if(serviceType == typeof(IReport))
            {
                return Report;
            }
            else if(serviceType == typeof(IImageLocatorService))
            {
                if (imageLocator != null)
                    return imageLocator;
            }
            return currentReport?.GetService(serviceType);
        }

        public IReport Report
        {
            get => currentReport;
            set
            {
                // The setter rejects null, but the backing field stays null until the first
                // assignment, and CreatePartItemContext sets it directly.
                if (value == null) 
                    throw new ArgumentNullException(nameof(value));
                currentReport = value;
            }
        }

        private PageReportModel.Report ResolveSubreport(PageReportModel.Subreport subreportItem)
        {
            if (subreportItem == null)
            {
                throw new System.ArgumentNullException(nameof(subreportItem));
            }

            // Resolves against this context's locator, so nested subreports resolve relative to
            // the locator forked for their parent.
            return subreportService.ResolveSubreport(subreportItem, ResourceLocator);
        }

        public ReportStore ReportStore { get; private set; }
        public SubreportService SubreportService => subreportService;

        public string ReportInternalName { get; set; }

        public IReport CreateSubreportReport(PageReportModel.Subreport subreportItem, IDataScopeInternal dataScope, System.Globalization.CultureInfo language = null)
        {
            var report = ResolveSubreport(subreportItem);
            if (report == null)
            {
                throw new System.InvalidOperationException($"Unable to resolve subreport {subreportItem.ReportName}");
            }

            // Initialize subreport language to host report language, if not subreport report language was set
            if (string.IsNullOrEmpty(Convert.ToString(report.Language.EvalConst(false), System.Globalization.CultureInfo.InvariantCulture)) && language != null)
                report.Language = (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)language.Name;

            // dataScope must be a SubreportScope, or this cast throws, and it must carry report
            // data.
            var data = (SubreportScope)dataScope;
            if (data.ReportData == null)
                throw new System.InvalidOperationException("No data tree for current subreport.");

            PageReportModel.ParameterCollection subreportParameters = subreportItem.Parameters;

            var parentDataSnapshot = new DataTree<object>.Snapshot(data.Definition.Report, data.ReportData);

            // Deferred: each parameter value is evaluated in the calling scope only when
            // makeSubReport enumerates the sequence.
            IEnumerable<DataParameter> subreportInputParameters = subreportParameters.Select(p => new DataParameter(p.Name, data.Evaluate(p.Value)));

            // The snapshot wraps the parent's data tree as its parent snapshot, with no aggregate
            // snapshot and no action list.
            var subreportDataSnapshot = new ReportDataSnapshot(
               data.Definition.Report,
               (DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.Snapshot)null,
               parentDataSnapshot,
               (IList<System.Action>)null,
               1);

            return makeSubReport(
                    GetOrCreateSubreportContext(subreportItem.ReportName, report, data.Scope.Id),
                    report, subreportInputParameters, subreportDataSnapshot,
                    (ScopeKey)data.ScopeKey);
        }

        public ResourceLocator ResourceLocator => resourceLocator;

        public ToggleMap ToggleMap => ReportStore.ToggleMap;

        /// <summary>
        /// Requires Report to be assigned.
        /// </summary>
        public IStyleSheetService StyleSheetService => Report.GetService<IStyleSheetService>();
        IReportItem IReportRenderingContext.CreateCustomReportItem(PageReportModel.CustomReportItem a, IDataScopeInternal b, IReportItemProgram<PageReportModel.ReportItem> c)
            => renderReportItemFactory.CreateCustomReportItem(this, a, b, c);


        /// <summary>
        /// Cache key for child subreport contexts. Two keys are equal when the scope ids match and
        /// the definitions are Equal; the hash combines both with XOR.
        /// </summary>
        internal struct SubreportKey2 : System.IEquatable<SubreportKey2>
        {
            public SubreportKey2(int scopeId, PageReportModel.Report reportDef)
            {
                this.reportDef = reportDef;
                this.scopeId = scopeId;
            }

            public bool Equals(SubreportKey2 other)
            {
                return scopeId == other.scopeId && reportDef.Equals(other.reportDef);
            }

            public override bool Equals(object obj)
            {
                return obj is SubreportKey2 m && Equals(m);
            }

            public override int GetHashCode()
            {
                return scopeId ^ reportDef.GetHashCode();
            }

            private readonly PageReportModel.Report reportDef;
            private readonly int scopeId;
        }

        public void ApplyInteractivity(ActionKey[] interactiveActions)
        {
            // The store is shared with every child context, so applied actions affect the whole
            // report tree.
            Interactivity.ApplyMany(ReportStore, interactiveActions);
        }

        public IReportRenderingContext CreatePartItemContext(PageReportModel.Report libraryReport, ResourceLocator reportItemResourceLocator)
        {
            // Uses the unregistered child constructor, so each call returns a new context. The
            // private fields are set after construction: the image locator combines the part's
            // resource locator with the current report's image converter, so currentReport must
            // already be set here.
            var ret = new ReportRenderingContext(libraryReport, reportItemResourceLocator, this)
            {
                imageLocator = new ImageLocatorService(reportItemResourceLocator, (IImageConverterService)currentReport.GetService(typeof(IImageConverterService)), libraryReport),
                currentReport = currentReport,
	            dataScope2 = dataScope2,
            };
            return ret;
        }

        /// <summary>
        /// Built on first access from the resources for the language at that moment; later language
        /// changes are not picked up.
        /// </summary>
        public ILocalizationService LocalizationService => localizationService ?? (localizationService = new LocalizationAdapter(LocalizationResources));

        private PageReportModel.Report reportDefinition;
        private readonly ResourceLocator resourceLocator;

        SubreportService subreportService;

        private IDictionary<SubreportKey2, ReportRenderingContext> subreportContexts;

        private readonly AnchorCollector documentMapContext;
        private readonly AnchorCollector parentDocumentMapContext;

        private readonly IRenderReportItemFactory renderReportItemFactory;

        private readonly Func<ReportRenderingContext, PageReportModel.Report, IEnumerable<DataParameter>, ReportDataSnapshot, ScopeKey?, IReport>
            makeSubReport;

        private readonly StyleProgramFactory styleProgramFactory;
        private InteractiveStateStore interactivity;
        private IReportRenderingContext rootReportRenderingContext;
        private readonly IExpressionEvaluatorService constEvaluator;
        /// <summary>
        /// Assigned from outside this class; read for language evaluation and as the fallback style
        /// scope.
        /// </summary>
        internal IDataScopeInternal dataScope2;
        private IImageLocatorService imageLocator;
        private IReport currentReport;
        private ILocalizationService localizationService;
        /// <summary>
        /// Looks up values in one localization resource; a null resource makes every lookup return
        /// false.
        /// </summary>
        private sealed class LocalizationAdapter : ILocalizationService
        {
            public LocalizationAdapter(PageReportModel.LocalizationResource localizationResource)
            {
                this.localizationResource = localizationResource;
            }
            public bool TryGetLocalizedValue(string propertyName, out string value)
            {
                value = localizationResource?.GetResourceValue(propertyName);
                return value != null;
            }

            private PageReportModel.LocalizationResource localizationResource;
        }

        internal GrapeCity.ActiveReports.Rendering.RenderingOptions RenderingOptions
        {
            get => renderingOptions;
            set => renderingOptions = value;
        }
        /// <summary>
        /// Child constructors do not copy this, so each child context starts with default options;
        /// TextBox and Image programs receive it.
        /// </summary>
        private GrapeCity.ActiveReports.Rendering.RenderingOptions renderingOptions = new GrapeCity.ActiveReports.Rendering.RenderingOptions();
    }

}

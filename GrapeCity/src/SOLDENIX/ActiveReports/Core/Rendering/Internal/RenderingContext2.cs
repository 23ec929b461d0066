/*
 * Keeps the state needed to render a page report and builds per-item programs, styles, actions,
 * report items and subreport reports against it. A root context is built from a report store, and
 * Fork copies it. CreateSubreportContext and CreatePartItemContext build child contexts that share
 * the parent's store, evaluator, factories, subreport service and interactivity state, and that
 * point back at the root context. Item programs are cached per item under a lock, and style
 * programs go through a style program cache. The IReport behind Report is assigned after
 * construction, so the document map providers, the style cache and GetService all read it lazily.
 */
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Interactivity;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using System.Drawing;
using ResourceLocator = GrapeCity.ActiveReports.ResourceLocator;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Report = GrapeCity.ActiveReports.PageReportModel.Report;
    /// <summary>
    /// Holds report rendering context
    /// </summary>
    internal sealed class RenderingContext2 : IServiceProvider, IStyleEvaluatorFactory, IProgramServices, IStyleFactory, IReportRenderingContext, IPartItemContextFactory
    {
        /// <summary>
        /// Builds a report item from this context, its definition and a data scope; it also builds
        /// custom report items.
        /// </summary>
        private readonly IRenderReportItemFactory m_reportItemFactory;
        /// <summary>
        /// Turns a child context, a subreport definition, its evaluated parameters and a data
        /// snapshot into the rendered subreport; it is copied into every forked and child context.
        /// </summary>
        private readonly Func<RenderingContext2, Report, IEnumerable<DataParameter>, ReportDataSnapshot, IReport> m_renderReportFactoryDelegate;
        /// <summary>
        /// Null until the Report setter runs; GetService and StyleSheetService forward to it.
        /// </summary>
        private IReport m_reportContext;
        private SubreportService m_subreportService;
        /// <summary>
        /// Created on the first read of SubreportsReportRenderingContext; Fork does not copy it, so
        /// a forked context starts with no registered subreport contexts.
        /// </summary>
        private IDictionary<SubreportKey2, RenderingContext2> m_subreportsReportRenderingContext;
        private readonly DocumentMapProvider m_documentMapContext;
        /// <summary>
        /// Null on the root context; on a child it is the creating parent's own provider.
        /// </summary>
        private readonly DocumentMapProvider m_parentDocumentMapContext;

        private readonly StyleProgramCache m_styleEvaluatorFactory;

        /// <summary>
        /// Fallback scope for styles and for the language expression when the caller gives no data
        /// scope; Fork and part item contexts share it.
        /// </summary>
        internal IDataScopeInternal m_fixedPageDataScopeInternal;
        /// <summary>
        /// Set only by CreatePartItemContext; when it is null, GetService passes
        /// IImageLocatorService requests on to the report context.
        /// </summary>
        private IImageLocatorService m_imageLocatorService;

        public string ReportInternalName { get; set; }
        
        private Report m_reportDef;
        private Report ReportDefinition
        {
            get => m_reportDef;
            set => m_reportDef = value;
        }

        /// <summary>
        /// Fork shares this lock object with its copy, although each context still gets its own
        /// program cache below.
        /// </summary>
        private readonly object m_syncRoot = new object();
        /// <summary>
        /// Keys compare by object reference, so two distinct item definitions that look equal still
        /// get separate programs.
        /// </summary>
        private readonly IDictionary<ReportItem, IReportItemProgram<ReportItem>> m_cacheReportItemProgram = new Dictionary<ReportItem, IReportItemProgram<ReportItem>>(new ObjectRefComparer<ReportItem>());
        internal RenderingContext2(ReportStore reportStore,
            IExpressionEvaluatorService constEvaluator, 
            IRenderReportItemFactory reportItemFactory,
            Func<RenderingContext2, Report, IEnumerable<DataParameter>, ReportDataSnapshot, IReport> renderReportFactoryDelegate,
            SubreportsInfo subreportsInfo,
            InteractiveStateStore interactivity = null)
        {
            ReportStore = reportStore ?? throw new ArgumentNullException(nameof(reportStore));

            // A root context always renders the store's root report.
            ReportDefinition = reportStore.RootReport;
            ResourceLocator = reportStore.ResourceLocator;
            m_renderReportFactoryDelegate = renderReportFactoryDelegate;
            m_reportItemFactory = reportItemFactory;
            IsSubreport = false;
            // Without a supplied evaluator, one is made by ReportEval with a null argument.
            ConstEvaluator = constEvaluator ?? ReportEval.MakeEvaluator(null);
            m_subreportService = new SubreportService(ReportStore, subreportsInfo);

            //document map context
            m_documentMapContext = new DocumentMapProvider(() => Report, null);
            Interactivity = interactivity ?? new InteractiveStateStore();

            // The lambda reads Report at call time because the IReport is assigned only after the
            // constructor returns; the document map provider above works the same way.
            m_styleEvaluatorFactory = new StyleProgramCache(this, () => Report);
        }

        /// <summary>
        /// Copies the shared services, report context, interactivity, root link and fixed page
        /// scope into a new context. The style cache is forked, while the program cache and the
        /// subreport registry start empty.
        /// </summary>
        internal RenderingContext2 Fork()
        {
            return new RenderingContext2(this);
        }

        private RenderingContext2(RenderingContext2 context)
        {
            ReportStore = context.ReportStore;
            // As in the root constructor, the copy renders the store's root report whichever
            // definition the source context held.
            ReportDefinition = context.ReportStore.RootReport;
            ResourceLocator = context.ReportStore.ResourceLocator;
            m_renderReportFactoryDelegate = context.m_renderReportFactoryDelegate;
            m_reportItemFactory = context.m_reportItemFactory;
            ConstEvaluator = context.ConstEvaluator;
            m_subreportService = context.m_subreportService;
            m_reportContext = context.m_reportContext;
            Interactivity = context.Interactivity;
            ReportInternalName = context.ReportInternalName;
            IsSubreport = context.IsSubreport;
            m_parentDocumentMapContext = context.m_parentDocumentMapContext;
            RootReportRenderingContext = context.RootReportRenderingContext;

            m_styleEvaluatorFactory = context.m_styleEvaluatorFactory.Fork();

            m_fixedPageDataScopeInternal = context.m_fixedPageDataScopeInternal;
            // Assigning the readonly lock here replaces the object made by the field initializer,
            // so the copy and the source serialize program cache access on the same lock.
            m_syncRoot = context.m_syncRoot;

            //document map context
            m_documentMapContext = new DocumentMapProvider(() => Report, null);
        }

        /// <summary>
        /// Registers the new child in the parent's registry under the pair (subreportIndex,
        /// reportDef) once the chained constructor finishes. A later CreateSubreportContext call
        /// with the same pair then returns this child instead of building another.
        /// </summary>
        private RenderingContext2(Report reportDef, ResourceLocator resourceLocator, RenderingContext2 subreportsReportRenderingContext, int subreportIndex)
            : this(reportDef, resourceLocator, subreportsReportRenderingContext)
        {
            subreportsReportRenderingContext.SubreportsReportRenderingContext[new SubreportKey2(subreportIndex, reportDef)] = this;
        }

        /// <summary>
        /// Builds a child context for a subreport or part item definition; reportDef must not be
        /// null, and the parent's store, evaluator, factories, subreport service and interactivity
        /// are shared.
        /// </summary>
        private RenderingContext2(Report reportDef, ResourceLocator resourceLocator, RenderingContext2 parent)
        {
            ReportDefinition = reportDef ?? throw new ArgumentNullException(nameof(reportDef));

            IsSubreport = true;
            m_renderReportFactoryDelegate = parent.m_renderReportFactoryDelegate;
            m_subreportService = parent.m_subreportService;
            m_reportItemFactory = parent.m_reportItemFactory;

            ResourceLocator = resourceLocator;
            ReportStore = parent.ReportStore;
            ConstEvaluator = parent.ConstEvaluator;
            m_parentDocumentMapContext = parent.m_documentMapContext;
            Interactivity = parent.Interactivity;
            // A child of the root gets the root itself, and deeper children inherit that same
            // root. This must be set before the anchors lookup below, which reads it.
            RootReportRenderingContext = parent.RootReportRenderingContext ?? parent;

            //document map context
            var parentReport = new Func<IReport>(
                () =>
                {
                    // Falls back to the parent's report while this child's own Report is still
                    // unset.
                    var report = Report;

                    if (report == null)
                    {
                        report = parent.Report;
                    }

                    return report;
                });

            // Anchors come from the root context's provider, so the document map anchors of nested
            // subreports all land in one collection; the root's own provider was built with null
            // anchors.
            var parentAnchors = (RootReportRenderingContext.DocumentMapContext as DocumentMapProvider)?.Anchors;
            m_documentMapContext = new DocumentMapProvider(parentReport, parentAnchors);
            m_styleEvaluatorFactory = new StyleProgramCache(this, () => Report);

        }

        /// <summary>
        /// Creates report rendering context for subreport.
        /// </summary>
        internal RenderingContext2 CreateSubreportContext(string current, Report report, int subreportIndex)
        {
            // Looks up by subreport index and definition. On a miss, the new context gets a
            // resource locator forked with the subreport name and registers itself through the
            // private constructor.
            SubreportsReportRenderingContext.TryGetValue(new SubreportKey2(subreportIndex, report), out var existingContext);
            return existingContext ?? new RenderingContext2(report, ResourceLocator.Fork(current), this, subreportIndex);
        }

        public InteractiveStateStore Interactivity { get; private set; }
        /// <summary>
        /// Null on a root context and on forks of one.
        /// </summary>
        public IReportRenderingContext RootReportRenderingContext { get; private set; }
        public IDocumentMapProvider DocumentMapContext => m_documentMapContext;
        public IDocumentMapProvider ParentDocumentMapContext => m_parentDocumentMapContext;

        public bool IsSubreport { get; }

        public IDictionary<SubreportKey2, RenderingContext2> SubreportsReportRenderingContext => m_subreportsReportRenderingContext ?? (m_subreportsReportRenderingContext = new Dictionary<SubreportKey2, RenderingContext2>());

        public string ReportLanguage
        {
            get
            {
                // Evaluates the definition's Language expression against the fixed page scope, so
                // a language that depends on data follows that scope.
                return EvalServiceExtension.Evaluate<string>(m_fixedPageDataScopeInternal, ReportDefinition.Language);
            }
        }

        public LocalizationResource LocalizationResources
        {
            get
            {
                var language = ReportLanguage;
                // An empty or null language returns null without touching the localization
                // resource collection.
                if (string.IsNullOrEmpty(language))
                {
                    // culture not specified
                    return null;
                }

                // find the right culture (or null if not found)
                var localizationResource = ReportDefinition.LocalizationResources[language];
                return localizationResource;
            }
        }

        IReportRenderingContext IProgramServices.RenderingContext => this;

        int IProgramServices.ThemeCount => ReportDefinition.Themes.Count;

        public IExpressionEvaluatorService ConstEvaluator { get; }

        public IStyle CreateStyle(Style style, IServiceProvider serviceProvider)
        {
            // A caller that is an IReportItedalteVik can supply both the data scope and a ready
            // style program.
            var itedalteVik = serviceProvider as IReportItedalteVik;
            var dataScope = itedalteVik?.DataScope;
            if (dataScope == null)
            {
                // Scopes are tried in order: the caller's own scope, then the fixed page scope,
                // then whatever scope the service provider returns.
                dataScope = m_fixedPageDataScopeInternal ?? serviceProvider.GetService<IDataScopeInternal>();
            }

            // A program already attached to the caller wins; GetProgram runs only when there is
            // none.
            var styleProgram = itedalteVik == null
                ? GetProgram(style, dataScope)
                : itedalteVik.Program.Style ?? GetProgram(style, dataScope);
            
            return CreateStyle(styleProgram, dataScope);
        }

        /// <summary>
        /// The style overloads that start from a Style end here, so the style cache builds the
        /// evaluated style.
        /// </summary>
        public IStyle CreateStyle(StyleProgram styleProgram, IDataScopeInternal dataScopeInternal)
        {
            return m_styleEvaluatorFactory.CreateStyle(styleProgram, dataScopeInternal);
        }

        public IStyle CreateStyle(Style style, IExpressionEvaluatorService dataContext)
        {
            if (style == null)
            {
                throw new ArgumentNullException(nameof(style));
            }

            // Unlike the other overloads, this one builds a StyleAdapter directly. A context that
            // is not an IDataScopeInternal is replaced by the fixed page scope, both for building
            // the program and for evaluating it.
            var scopeInternal = dataContext as IDataScopeInternal;
            return new StyleAdapter(GetProgram(style, scopeInternal ?? m_fixedPageDataScopeInternal), scopeInternal ?? m_fixedPageDataScopeInternal);
        }

        public IStyle CreateStyleEvaluator(Style style, IExpressionEvaluatorService dataContext)
        {
            return CreateStyle(style, dataContext);
        }

        /// <summary>
        /// Explicit IStyleFactory implementation; it gives the same result as CreateStyle.
        /// </summary>
        IStyle IStyleFactory.Create(Style style, IExpressionEvaluatorService dataContext)
        {
            return CreateStyle(style, dataContext);
        }

        /// <summary>
        /// Gets style program for current report.
        /// </summary>
        public StyleProgram GetProgram(Style style, IDataScopeInternal dataContext, IExpressionEvaluatorService constEnv = null)
        {
            return m_styleEvaluatorFactory.GetProgram(style, dataContext, constEnv);
        }

        /// <summary>
        /// Returns one program per item definition across calls, built from the scope's data
        /// content on the first miss.
        /// </summary>
        public IReportItemProgram<ReportItem> GetProgram(ReportItem reportItem, IDataScopeInternal scope)
        {
            IReportItemProgram<ReportItem> program;
            // The lookup and the add both run under the lock, so no thread reads the cache while
            // another is adding, and two threads missing together create and add only one
            // program for the same item, because Add would throw on the duplicate key.
            lock (m_syncRoot)
            {
                if (!m_cacheReportItemProgram.TryGetValue(reportItem, out program))
                {
                    program = CreateProgram(reportItem, scope?.DataContent);
                    // In a fixed page report, when there is no scope or the data content is empty,
                    // the program is built but not stored. Each such call builds a fresh one, and
                    // a later call with real content can still cache its own.
                    if(ReportDefinition.IsFixedPageReport && (scope == null || scope.DataContent == null || scope.DataContent.IsEmpty))
                    {
                        //Do not cache for an empty report item
                    }
                    else
                    {
                        m_cacheReportItemProgram.Add(reportItem, program);
                    }
                }
            }

            return program;
        }

        private IReportItemProgram<ReportItem> CreateProgram(ReportItem reportItem, Content content)
        {
            // Cases are tested from top to bottom, so a type that also fits a later, broader case
            // must stay above it; items that match no case get the generic ReportItemProgram.
            switch(reportItem)
            {
                case GrapeCity.ActiveReports.PageReportModel.TextBox tb:
                    return new TextBoxProgram(this, tb, content, null);
                case GrapeCity.ActiveReports.PageReportModel.CheckBox cb:
                    return new CheckBoxProgram(this, cb, content);
                case GrapeCity.ActiveReports.PageReportModel.List list:
                    return new ListProgram(this, list, content);
                case GrapeCity.ActiveReports.PageReportModel.TextItem ti:
                    return new TextItemProgram<GrapeCity.ActiveReports.PageReportModel.TextItem>(this, ti, content, null);
                case GrapeCity.ActiveReports.PageReportModel.Image image:
                    return new ImageProgram(this, image, content);
                case GrapeCity.ActiveReports.PageReportModel.Table table:
                    return new TableProgram(this, table, content);
                case GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage:
                    return new GrapeCity.ActiveReports.Rendering.Components.FixedPage.ProgramImpl(this, fixedPage, content);
                case GrapeCity.ActiveReports.PageReportModel.DataRegion dataRegion:
                    return new DataRegionProgram<GrapeCity.ActiveReports.PageReportModel.DataRegion>(this, dataRegion, content);
                case GrapeCity.ActiveReports.PageReportModel.Subreport subreport:
                    return new SubreportProgram(this, subreport, content);
                case GrapeCity.ActiveReports.PageReportModel.Container container:
                    return new ContainerProgram(this, container, content);
                case GrapeCity.ActiveReports.PageReportModel.PartItem pi:
                    return new PartItemProgram(this, pi, content);
                case GrapeCity.ActiveReports.PageReportModel.CustomReportItem cri:
                    return new CustomItemProgram(this, cri, content, null);
                default:
                    return new ReportItemProgram<ReportItem>(this, reportItem, content, null, false);
            }
        }

        /// <summary>
        /// The result may be null; CreateReportItems drops such items.
        /// </summary>
        public IReportItem CreateReportItem(ReportItem reportItem, IDataScopeInternal scope)
        {
            return m_reportItemFactory.Create(this, reportItem, scope);
        }

        public IEnumerable<IReportItem> CreateReportItems(IEnumerable<ReportItem> reportItems, IDataScopeInternal scope)
        {
            // A null scope builds nothing. The query is lazy, so the factory runs again, making
            // new items, each time the result is enumerated.
            if (scope != null)
            {
                return reportItems.Select(t => new { reportItem = t, childItem = CreateReportItem(t, scope) })
                .Where(t => t.childItem != null)
                .Select(t => t.childItem);
            }

            return Enumerable.Empty<IReportItem>();
        }

        public IAction CreateAction(IReportItem reportItem, GrapeCity.ActiveReports.PageReportModel.Action action, IDataScopeInternal scope, IExpressionEvaluatorService evaluatorService = null)
        {
            // An empty action yields null; otherwise scope must be non-null, because its data
            // content feeds the action program.
            if (!action.IsEmpty())
            {
                return new ActionProgram(this, action, scope.DataContent).Create(scope, evaluatorService);
            }

            return null;
        }

        public System.Drawing.Color[] CreateColorPalette(string palette, CustomPaletteColorsCollection customPaletteColors, IExpressionEvaluatorService evaluator)
        {
            // The theme is fetched through GetService, which ends at the report context, and is
            // null when the report context offers none.
            return ChartPaletteHelper.CreateColorPalette(
                palette,
                customPaletteColors,
                GetService(typeof(ITheme)) as ITheme,
                evaluator);
        }

        public object GetService(Type type)
        {
            // The locator and the report are answered from this context, and an image locator only
            // when a part item context has set one. Other requests go to the report context and
            // yield null while Report is unset.
            if (type == typeof(ResourceLocator))
            {
                return ResourceLocator;
            }
            if (type == typeof(IReport))
            {
                return Report;
            }
            if (type == typeof(IImageLocatorService))
            {
                if (m_imageLocatorService != null)
                {
                    return m_imageLocatorService;
                }
            }

            return m_reportContext?.GetService(type);
        }

        public IReport Report
        {
            get => m_reportContext;
            // Null is refused, so once set the report context stays non-null.
            set => m_reportContext = value ?? throw new ArgumentNullException(nameof(value));
        }

        private Report ResolveSubreport(GrapeCity.ActiveReports.PageReportModel.Subreport subreportItem)
        {
            if (subreportItem == null)
                throw new ArgumentNullException(nameof(subreportItem));

            // Resolution uses this context's locator, so a nested subreport name is resolved
            // relative to the report that contains it.
            var reportDef = m_subreportService.ResolveSubreport(subreportItem, ResourceLocator);
            return reportDef;
        }

        public ReportStore ReportStore { get; private set;}

        public SubreportService SubreportService => m_subreportService;

        public IReport CreateSubreportReport(GrapeCity.ActiveReports.PageReportModel.Subreport subreportItem, IDataScopeInternal scope, CultureInfo culture = null)
        {
            var subReport = this.ResolveSubreport(subreportItem);
            if (subReport == null)
            {
                throw new InvalidOperationException(string.Format("Unable to resolve subreport {0}", subreportItem.ReportName));
            }

            // Only a subreport whose Language evaluates as a constant to empty takes the caller's
            // culture. For example, an empty Language with culture fr-FR becomes "fr-FR", while a
            // subreport that declares de-DE keeps it. This writes into the resolved definition
            // itself.
            if (string.IsNullOrEmpty(Convert.ToString(subReport.Language.EvalConst(false), CultureInfo.InvariantCulture)) && culture != null)
            {
                subReport.Language = culture.Name;
            }

            // The scope must be a SubreportScope or the cast throws; its report data becomes the
            // subreport's data source.
            var dataContext = (SubreportScope)scope;
            if (dataContext.ReportData == null)
            {
                throw new InvalidOperationException("No data tree for current subreport.");
            }

            var parameters = subreportItem.Parameters;
            var dataSnapshot = new DataTree<object>.Snapshot(dataContext.Definition.Report, dataContext.ReportData);
            // Parameter values are evaluated lazily, in the subreport scope, when the factory
            // delegate enumerates them.
            var dataParameters = parameters.Select(a => new DataParameter(a.Name, dataContext.Evaluate(a.Value)));

            var reportData = new ReportDataSnapshot(dataContext.Definition.Report, null, dataSnapshot, null, 1);
            // The child context key uses the scope's id as its index. Scopes with different ids
            // get separate contexts for the same definition, and repeated calls with one scope id
            // reuse the same context.
            var subreport = m_renderReportFactoryDelegate(this.CreateSubreportContext(subreportItem.ReportName, subReport, dataContext.Scope.Id), subReport, dataParameters, reportData);

            return subreport;
        }

        public ResourceLocator ResourceLocator { get; }

        public ToggleMap ToggleMap => ReportStore.ToggleMap;

        public IStyleSheetService StyleSheetService => Report.GetService<IStyleSheetService>();

        IReportItem IReportRenderingContext.CreateCustomReportItem(GrapeCity.ActiveReports.PageReportModel.CustomReportItem cri, IDataScopeInternal scope, IReportItemProgram<ReportItem> program)
        {
            return m_reportItemFactory.CreateCustomReportItem(this, cri, scope, program);
        }

        /// <summary>
        /// Applies the given action keys to the interactive state against this store; child
        /// contexts share that state object, so they all see the change.
        /// </summary>
        public void ApplyInteractivity(ActionKey[] keys)
        {
            Interactivity.ApplyMany(ReportStore, keys);
        }

        /// <summary>
        /// Builds a child the way a subreport is built, with IsSubreport true, but does not
        /// register it, so each call makes a new context. The child shares the report context and
        /// the fixed page scope. It gets its own image locator over the given resource locator,
        /// which uses the image converter offered by the report context.
        /// </summary>
        public IReportRenderingContext CreatePartItemContext(Report report, ResourceLocator resourceLocator)
        {
            var context = new RenderingContext2(report, resourceLocator, this)
            {
                m_imageLocatorService = new ImageLocatorService(resourceLocator, m_reportContext.GetService(typeof(IImageConverterService)) as IImageConverterService, report),
                m_reportContext = m_reportContext,
                m_fixedPageDataScopeInternal = m_fixedPageDataScopeInternal
            };

            return context;
        }

        /// <summary>
        /// Identifies a subreport child context by index and definition. For example, index 3 with
        /// definition R equals another key (3, R), while (4, R) is a different key.
        /// </summary>
        internal struct SubreportKey2 : IEquatable<SubreportKey2>
        {
            private readonly Report m_report;
            private readonly int m_index;

            public SubreportKey2(int index, Report report)
            {
                m_report = report;
                m_index = index;
            }

            public bool Equals(SubreportKey2 other)
            {
                // The index compares by value and the definitions compare with Equals.
                return m_index == other.m_index && m_report.Equals(other.m_report);
            }

            public override bool Equals(object obj)
            {
                return obj is SubreportKey2 && Equals((SubreportKey2)obj);
            }

            public override int GetHashCode()
            {
                // For example, index 5 with a definition hash of 12 gives 5 ^ 12 = 9.
                return m_index ^ m_report.GetHashCode();
            }
        }
    }
}

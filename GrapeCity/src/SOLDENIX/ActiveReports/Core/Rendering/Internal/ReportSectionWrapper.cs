/*
 * Adapts report model sections for rendering. ReportSectionWrapper covers a ReportSection, and
 * MainReportSection covers the report's own top-level body and page settings. Each builds its page
 * with header and footer sections in the constructor and creates its body on first read, caching
 * it. Rebind forks the data scope into another rendering context and builds a new object from the
 * same model, so the cached body and evaluated values are recomputed rather than shared.
 * SectionPage supplies page geometry, replacing unusable sizes with defaults.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System.Collections.Generic;

    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.Rendering.Expressions;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering;
    using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
    using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
    using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;
    using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

    internal sealed class ReportSectionWrapper : ReportSectionBase, IDocumentMapItem
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.ReportSection section;
        private readonly IReportRenderingContext ctx;
        private readonly IDataScopeInternal scope;
        /// <summary>
        /// Built on first read of Body and reused afterwards; not readonly for that reason.
        /// </summary>
        private RenderedBody body;
        private readonly PageBase page;
        private readonly string label;
        private readonly bool hidden;

        internal ReportSectionWrapper(ReportSection section, IReportRenderingContext ctx, IDataScopeInternal scope)
        {
            this.section = section;
            this.ctx = ctx;
            this.scope = scope;

            page = new SectionPage(this, section.Page, ctx, scope);

            // Label and visibility are evaluated once here, in the construction scope, and are not
            // re-evaluated for later reads.
            var constCompiler = new ExpressionCompiler(ctx.ConstEvaluator, ctx.ThemeCount > 1, scope.DataContent, false);
            this.label = constCompiler.CompileExpression<string>(this.section.Label, null, null).Invoke(scope);
            this.hidden = EvalServiceExtension.EvaluateBool(scope, this.section.Visibility.Hidden);
        }

        /// <summary>
        /// Returns a new wrapper instead of changing this one, so objects already handed out keep
        /// their old scope and body.
        /// </summary>
        internal ReportSectionWrapper Rebind(RenderingContext context)
        {
            var scope = DataScopeExtensions.ForkScope(this.scope, context);
            return new ReportSectionWrapper(section, ctx, scope);
        }

        /// <summary>
        /// Columns and spacing come from the section's page settings, whereas MainReportSection
        /// takes them from the body.
        /// </summary>
        public override IBody Body => body ?? (body = new RenderedBody(section.Body, ctx, scope, section.Page.Columns, section.Page.ColumnSpacing));

        public override PageBase Page => page;

        /// <summary>
        /// A single page only, returned in a new array on each read.
        /// </summary>
        public override IList<PageBase> Pages => new[] { this.Page };

        public override string Name => section.Name;

        public override Length Width => section.Width;

        /// <summary>
        /// Falls back to Name when the section has no data element name.
        /// </summary>
        public override string DataElementName => string.IsNullOrEmpty(section.DataElementName) ? Name : section.DataElementName;

        /// <summary>
        /// Auto and any unknown value become ContentsOnly.
        /// </summary>
        public override DataElementOutput DataElementOutput => section.DataElementOutput switch
        {
            PageReportModel.DataElementOutput.Output => DataElementOutput.Output,
            PageReportModel.DataElementOutput.ContentsOnly => DataElementOutput.ContentsOnly,
            PageReportModel.DataElementOutput.NoOutput => DataElementOutput.NoOutput,
            _ => DataElementOutput.ContentsOnly,
        };

        /// <summary>
        /// Prefers the evaluated label and uses the section name when the label is null or empty.
        /// </summary>
        public override string DisplayName => !string.IsNullOrEmpty(Label) ? Label : Name;

        public override string Label => label;

        public override bool Hidden => hidden;
    }

    internal sealed class SectionPage : PageBase
    {
        /// <summary>
        /// Defaults of 8.5 by 11 inches replace the section's size when MakeValid does not accept
        /// it; margins fall back to zero instead.
        /// </summary>
        private static readonly Length DefaultPageHeight = new Length("11in");
        private static readonly Length DefaultPageWidth = new Length("8.5in");
        private readonly ReportSectionBase section;
        private readonly ReportSectionPage page;
        private readonly IPageSection pageHeader;
        private readonly IPageSection pageFooter;

        public SectionPage(ReportSectionBase section, ReportSectionPage page, IReportRenderingContext ctx, IDataScopeInternal scope)
        {
            this.section = section;
            this.page = page;
            pageHeader = page.PageHeader != null ? new PageSection2(ctx, page.PageHeader, scope) : null;
            pageFooter = page.PageFooter != null ? new PageSection2(ctx, page.PageFooter, scope) : null;
        }

        public override PaperOrientation PaperOrientation => page.PaperOrientation == PageReportModel.PaperOrientation.Landscape ?
            PaperOrientation.Landscape :
            PaperOrientation.Portrait;

        public override Length PageWidth => page.PageWidth.MakeValid(DefaultPageWidth);

        /// <summary>
        /// Height depends on Pagination: a raw page height of zero means AutoHeight and yields
        /// Length.Zero, while any other height passes through MakeValid with the 11-inch default.
        /// </summary>
        public override Length PageHeight => Pagination != Pagination.AutoHeight ? page.PageHeight.MakeValid(DefaultPageHeight) : Length.Zero;

        public override Length LeftMargin => page.LeftMargin.MakeValid(Length.Zero);

        public override Length TopMargin => page.TopMargin.MakeValid(Length.Zero);

        public override Length RightMargin => page.RightMargin.MakeValid(Length.Zero);

        public override Length BottomMargin => page.BottomMargin.MakeValid(Length.Zero);

        public override IPageSection PageHeader => pageHeader;

        /// <summary>
        /// Comes from the owning section, so page and section share one lazily built body.
        /// </summary>
        public override IBody Body => section.Body;

        public override IPageSection PageFooter => pageFooter;

        /// <summary>
        /// Compares the raw, unvalidated page height, so only an exact zero selects AutoHeight.
        /// </summary>
        public override Pagination Pagination => page.PageHeight == Length.Zero ? Pagination.AutoHeight : Pagination.Standard;

        public override bool Hidden => section.Hidden;
    }

    /// <summary>
    /// Top-level section built from the report itself, with a fixed name and no label.
    /// </summary>
    internal sealed class MainReportSection : ReportSectionBase
    {
        private readonly Report section;
        private RenderedBody body;
        private readonly IReportRenderingContext ctx;
        private readonly IDataScopeInternal scope;
        private readonly PageBase page;

        public MainReportSection(Report section, IReportRenderingContext ctx, IDataScopeInternal scope)
        {
            this.section = section;
            this.ctx = ctx;
            this.scope = scope;
            // Header and footer come from the report's own page settings and exist only when the
            // report defines them.
            page = new ReportPage(this, section, section.PageHeader != null ? new PageSection2(ctx, section.PageHeader, scope) : null, section.PageFooter != null ? new PageSection2(ctx, section.PageFooter, scope) : null);
        }

        internal MainReportSection Rebind(RenderingContext context)
        {
            var scope = DataScopeExtensions.ForkScope(this.scope, context);
            return new MainReportSection(section, ctx, scope);
        }

        /// <summary>
        /// Columns and spacing are read from the report body, not from page settings.
        /// </summary>
        public override IBody Body => body ?? (body = new RenderedBody(section.Body, ctx, scope, section.Body.Columns, section.Body.ColumnSpacing));

        public override PageBase Page => page;

        public override IList<PageBase> Pages => new[] { this.Page };

        public override string Name => ("MainSection");

        public override Length Width => section.Width;

        public override string DataElementName => section.DataElementName;

        /// <summary>
        /// Always ContentsOnly, ignoring any setting on the report.
        /// </summary>
        public override DataElementOutput DataElementOutput => DataElementOutput.ContentsOnly;

        public override string DisplayName => this.Name;

        public override string Label => default;

        /// <summary>
        /// The main section is never hidden, and its display name is always the fixed name.
        /// </summary>
        public override bool Hidden => false;
    }
}

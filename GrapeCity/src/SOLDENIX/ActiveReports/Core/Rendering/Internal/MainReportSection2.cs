/*
 * Adapts a fixed-page report definition to the rendering model's section and page types, and binds
 * a compiled style program to a data scope. MainReportSection2 builds one report-level ReportPage
 * whose body and visibility come back from the section. It also builds one SinglePage2 per page of
 * the fixed page, so each layout page renders on its own. Bodies are built on first access and
 * cached per instance. Page sizes fall back from page values to report values to fixed defaults.
 * StyleAdapter evaluates each style property against its stored scope, and a condense rate other
 * than 100 forces horizontal, unrotated, non-shrinking text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using IStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{

    /// <summary>
    /// Main section of a fixed-page report: its name is always "MainSection", it is never hidden,
    /// it has no label, and it outputs its data element as contents only.
    /// </summary>
    internal sealed class MainReportSection2 : ReportSectionBase
    {
        private readonly PageReportModel.FixedPage fixedPage;
        private readonly GrapeCity.ActiveReports.PageReportModel.Report report;
        /// <summary>
        /// Null until Body is first read, then holds the body built there for the life of this
        /// instance.
        /// </summary>
        private IBody body;
        private readonly IReportRenderingContext context;
        private readonly IDataScopeInternal dataScope;
        /// <summary>
        /// Report-level page built in the constructor; it refers back to this section for its Body
        /// and Hidden values.
        /// </summary>
        private readonly PageBase page;
        /// <summary>
        /// One SinglePage2 per page node, built once in the constructor and never changed
        /// afterwards.
        /// </summary>
        private readonly IList<PageBase> pages;
        private readonly string dataElementName;

        public MainReportSection2(PageReportModel.FixedPage pageNode, PageReportModel.Report rptNode, IReportRenderingContext context, IDataScopeInternal dsco, string name = null)
        {
            dataElementName = name;
            fixedPage = pageNode;
            report = rptNode;
            this.context = context;
            dataScope = dsco;
            // Passes null for both header and footer, so the report-level page of this section
            // never has either.
            page = (PageBase) new ReportPage(this, rptNode, null, null);
            IList<PageBase> objs;
            // Any count other than one takes this branch, including zero, where Select yields
            // nothing and Pages becomes an empty read-only list.
            if (pageNode.Pages.Count != 1)
            {
                IEnumerable<GrapeCity.ActiveReports.PageReportModel.Page> pageNodes = pageNode.Pages;
                Func<GrapeCity.ActiveReports.PageReportModel.Page, int, PageBase> selector = (Func<GrapeCity.ActiveReports.PageReportModel.Page, int, PageBase>) ((p, i) =>
                {
                    // Each page gets its own clone of the fixed page so that the clone's Pages
                    // list can be cut down to just page i, while the shared node stays untouched.
                    // Name, parent and size are assigned on the clone explicitly.
                    PageReportModel.FixedPage clone = ReportItemExtensions.Clone(pageNode);
                    clone.Name = pageNode.Name;
                    clone.Parent = pageNode.Parent;
                    clone.Width = pageNode.Width;
                    clone.Height = pageNode.Height;
                    // The page is read before Clear, because Clear empties the very list that
                    // index i points into.
                    GrapeCity.ActiveReports.PageReportModel.Page singlePage = clone.Pages[i];
                    clone.Pages.Clear();
                    clone.Pages.Add(singlePage);
                    // Re-parents the kept page to the clone it now belongs to, rather than to the
                    // shared fixed page.
                    singlePage.Parent = clone;
                    // Only the final index is flagged; with three pages, i runs 0, 1, 2 and only i
                    // = 2 gives true. The flag is passed on to that page's body.
                    bool lastPage = i == pageNode.Pages.Count - 1;
                    return (PageBase) new SinglePage2(clone, singlePage, rptNode, context, dsco, lastPage);
                });
                // ToList makes the selector run exactly once per page here, instead of again on
                // every enumeration of Pages, and AsReadOnly keeps callers from changing the list.
                objs = (IList<PageBase>) Enumerable.ToList<PageBase>(Enumerable.Select<GrapeCity.ActiveReports.PageReportModel.Page, PageBase>(pageNodes, selector)).AsReadOnly();
            }
            else
            {
                // With exactly one page, the original nodes are used without cloning, and false is
                // passed as the last-page flag.
                PageBase[] pageBaseArray = new PageBase[1] { (PageBase) new SinglePage2(pageNode, pageNode.Pages[0], rptNode, context, dsco, false) };
                objs = (IList<PageBase>) pageBaseArray;
            }
            pages = objs;
        }

        /// <summary>
        /// Builds a fresh section over the same report nodes and rendering context, but with the
        /// data scope forked for the given context. Its pages and cached body are therefore new
        /// objects that evaluate against the forked scope.
        /// </summary>
        internal MainReportSection2 CreateForContext(RenderingContext rdcon)
        {
            return new MainReportSection2(fixedPage, report, (IReportRenderingContext) context, DataScopeExtensions.ForkScope(dataScope, rdcon), DataElementName);
        }

        /// <summary>
        /// Wraps the fixed page as the single item of a body that uses the report body's style and
        /// height. The result is cached in the body field, and false is passed as the final flag.
        /// </summary>
        public override IBody Body => (IBody) (body ?? (body = (IBody) new RenderedBody((ReportItemCollection) new ReportItemCollection((IEnumerable<ReportItem>) new GrapeCity.ActiveReports.PageReportModel.FixedPage[1] { fixedPage }), report.Body.Style, report.Body.Height, context, dataScope, 1, Length.Zero, false)));

        public override PageBase Page => page;

        public override IList<PageBase> Pages => pages;

        public override string Name => "MainSection";

        /// <summary>
        /// A first page whose width converts to zero twips takes the report width instead; for
        /// example, a page width of 0 with a report width of 7in gives 7in.
        /// </summary>
        public override Length Width => fixedPage.Pages[0].Width.ToTwips() == 0.0 ? report.Width : fixedPage.Pages[0].Width;

        public override string DataElementName => dataElementName;

        public override DataElementOutput DataElementOutput => DataElementOutput.ContentsOnly;

        public override string DisplayName => Name;

        public override string Label => (string) null;

        public override bool Hidden => false;
    }

    /// <summary>
    /// One layout page of a fixed-page report. It has no page header or footer, always uses
    /// standard pagination, and evaluates its Hidden state from the page's visibility expression.
    /// </summary>
    internal class SinglePage2 : PageBase
    {
        private readonly PageReportModel.FixedPage fixedPage;
        private readonly PageReportModel.Page pageNode;
        private readonly PageReportModel.Report report;
        private readonly IReportRenderingContext context;
        private readonly IDataScopeInternal dataScope;
        private readonly bool lastPage;
        private IBody body;
        /// <summary>
        /// Fallbacks passed to MakeValid for page height and width; margins use Length.Zero as
        /// their fallback instead.
        /// </summary>
        private static readonly Length DefaultPageHeight = new Length("11in");
        private static readonly Length DefaultPageWidth = new Length("8.5in");

        public SinglePage2(PageReportModel.FixedPage page, PageReportModel.Page page2, PageReportModel.Report rptNode, IReportRenderingContext context, IDataScopeInternal dsco, bool lastPage)
        {
            fixedPage = page;
            pageNode = page2;
            report = rptNode;
            this.context = context;
            dataScope = dsco;
            this.lastPage = lastPage;
        }

        /// <summary>
        /// Every orientation other than Landscape, including any unset value, maps to Portrait.
        /// </summary>
        public override PaperOrientation PaperOrientation => pageNode.PaperOrientation != GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Landscape ? PaperOrientation.Portrait : PaperOrientation.Landscape;

        public override Pagination Pagination => Pagination.Standard;

        /// <summary>
        /// Evaluated against the data scope on each read; the result is not cached.
        /// </summary>
        public override bool Hidden => GrapeCity.ActiveReports.Core.Rendering.Expressions.EvalServiceExtension.EvaluateBool(dataScope, pageNode.Visibility.Hidden);

        public override IPageSection PageHeader => (IPageSection) null;

        /// <summary>
        /// Built from the fixed page this page was created with, which is the per-page clone when
        /// there are several pages. It is cached on first read and passes on the last-page flag.
        /// </summary>
        public override IBody Body => (IBody) (body ?? (body = (IBody) new RenderedBody((ReportItemCollection) new ReportItemCollection((IEnumerable<ReportItem>) new GrapeCity.ActiveReports.PageReportModel.FixedPage[1] { fixedPage }), report.Body.Style, report.Body.Height, context, dataScope, 1, Length.Zero, lastPage)));

        public override IPageSection PageFooter => (IPageSection) null;

        /// <summary>
        /// A page width of zero twips falls back to the report page width, and the result then goes
        /// through MakeValid with 8.5in as fallback. For example, width 0 with a report page width
        /// of 8in gives 8in.
        /// </summary>
        public override Length PageWidth => LengthExtensions.MakeValid(pageNode.Width.ToTwips() == 0.0 ? report.PageWidth : pageNode.Width, DefaultPageWidth);

        public override Length PageHeight => LengthExtensions.MakeValid(pageNode.Height.ToTwips() == 0.0 ? report.PageHeight : pageNode.Height, DefaultPageHeight);

        /// <summary>
        /// The margins follow the same rule as the page size: a zero page margin takes the report
        /// margin, with Length.Zero as the fallback for MakeValid.
        /// </summary>
        public override Length LeftMargin => LengthExtensions.MakeValid(pageNode.LeftMargin.ToTwips() == 0.0 ? report.LeftMargin : pageNode.LeftMargin, Length.Zero);

        public override Length TopMargin => LengthExtensions.MakeValid(pageNode.TopMargin.ToTwips() == 0.0 ? report.TopMargin : pageNode.TopMargin, Length.Zero);

        public override Length RightMargin => LengthExtensions.MakeValid(pageNode.RightMargin.ToTwips() == 0.0 ? report.RightMargin : pageNode.RightMargin, Length.Zero);

        public override Length BottomMargin => LengthExtensions.MakeValid(pageNode.BottomMargin.ToTwips() == 0.0 ? report.BottomMargin : pageNode.BottomMargin, Length.Zero);
    }

    /// <summary>
    /// Report-level page that reads its size, margins and orientation only from the report node,
    /// and takes its body and visibility from the owning section.
    /// </summary>
    internal class ReportPage : PageBase
    {
        private readonly ReportSectionBase section;
        private readonly GrapeCity.ActiveReports.PageReportModel.Report report;
        private readonly IPageSection pageHeader;
        private readonly IPageSection pageFooter;
        private static readonly Length DefaultPageHeight = new Length("11in");
        private static readonly Length DefaultPageWidth = new Length("8.5in");

        public ReportPage(ReportSectionBase section, PageReportModel.Report rptNode, IPageSection pageHeader, IPageSection pageFooter)
        {
            this.section = section;
            report = rptNode;
            this.pageHeader = pageHeader;
            this.pageFooter = pageFooter;
        }

        public override PaperOrientation PaperOrientation => report.PaperOrientation != GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Landscape ? PaperOrientation.Portrait : PaperOrientation.Landscape;

        /// <summary>
        /// A report page height exactly equal to Length.Zero switches to AutoHeight; any other
        /// height means standard pagination.
        /// </summary>
        public override Pagination Pagination => report.PageHeight == Length.Zero ? Pagination.AutoHeight : Pagination.Standard;

        /// <summary>
        /// Body and Hidden delegate to the section, so the body is the one cached by the section.
        /// </summary>
        public override bool Hidden => section.Hidden;

        public override IPageSection PageHeader => pageHeader;

        public override IBody Body => section.Body;

        public override IPageSection PageFooter => pageFooter;

        public override Length PageWidth
        {
            get
            {
                return LengthExtensions.MakeValid(report.PageWidth, DefaultPageWidth);
            }
        }

        public override Length PageHeight
        {
            get
            {
                // Under AutoHeight the height is reported as zero rather than the 11in fallback;
                // for example, a report PageHeight of 0 gives AutoHeight and a PageHeight of 0,
                // not 11in.
                return Pagination == Pagination.AutoHeight ? Length.Zero : LengthExtensions.MakeValid(report.PageHeight, DefaultPageHeight);
            }
        }

        public override Length LeftMargin
        {
            get
            {
                return LengthExtensions.MakeValid(report.LeftMargin, Length.Zero);
            }
        }

        public override Length TopMargin
        {
            get
            {
                return LengthExtensions.MakeValid(report.TopMargin, Length.Zero);
            }
        }

        public override Length RightMargin
        {
            get
            {
                return LengthExtensions.MakeValid(report.RightMargin, Length.Zero);
            }
        }

        public override Length BottomMargin
        {
            get
            {
                return LengthExtensions.MakeValid(report.BottomMargin, Length.Zero);
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Shape render component that also exposes an accessible description taken from the shape
    /// definition.
    /// </summary>
    internal sealed class Shape :
      ShapeRenderComponent,
      IAccessibleItem
    {
        public Shape(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
        }

        /// <summary>
        /// Evaluates the description expression on each read; when the evaluation returns null, the
        /// property yields null through the null-conditional call.
        /// </summary>
        public string AccessibleDescription => this.ExpressionEvaluator.Evaluate(((GrapeCity.ActiveReports.PageReportModel.Shape) this.ReportItemDefinition).AccessibleDescription)?.ToString();
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{

    /// <summary>
    /// Presents a StyleProgram as an IStyle bound to one data scope. Most properties invoke the
    /// program's accessor for that property with the scope on every read, and nothing is cached.
    /// </summary>
    internal sealed class StyleAdapter : IStyleExtended, IStyle, IUprightTextStyle
    {
        private readonly StyleProgram program;
        private readonly IDataScopeInternal scope;

        public StyleAdapter(StyleProgram program, IDataScopeInternal scope)
        {
            // Both arguments are required; the scope check is folded into the assignment below as
            // a throw expression.
            if (program == null)
                throw new ArgumentNullException(nameof(program));
            this.program = scope != null ? program : throw new ArgumentNullException(nameof(scope));
            this.scope = scope;
        }

        public bool IsStatic => this.program.IsStatic;

        public IReport Report => this.program.Report;

        public Length DefaultBorderWidth => this.program.DefaultBorderWidth.Invoke(this.scope);

        public Length LeftBorderWidth => this.program.LeftBorderWidth.Invoke(this.scope);

        public Length TopBorderWidth => this.program.TopBorderWidth.Invoke(this.scope);

        public Length RightBorderWidth => this.program.RightBorderWidth.Invoke(this.scope);

        public Length BottomBorderWidth => this.program.BottomBorderWidth.Invoke(this.scope);

        public string DefaultBorderStyle => this.program.DefaultBorderStyle.Invoke(this.scope);

        /// <summary>
        /// An unset border style, null or empty, falls back to DefaultBorderStyle, and the other
        /// three sides do the same. Widths and colors get no such fallback here.
        /// </summary>
        public string LeftBorderStyle
        {
            get
            {
                string style = this.program.LeftBorderStyle.Invoke(this.scope);
                return !string.IsNullOrEmpty(style) ? style : this.DefaultBorderStyle;
            }
        }

        public string TopBorderStyle
        {
            get
            {
                string style = this.program.TopBorderStyle.Invoke(this.scope);
                return !string.IsNullOrEmpty(style) ? style : this.DefaultBorderStyle;
            }
        }

        public string RightBorderStyle
        {
            get
            {
                string style = this.program.RightBorderStyle.Invoke(this.scope);
                return !string.IsNullOrEmpty(style) ? style : this.DefaultBorderStyle;
            }
        }

        public string BottomBorderStyle
        {
            get
            {
                string style = this.program.BottomBorderStyle.Invoke(this.scope);
                return !string.IsNullOrEmpty(style) ? style : this.DefaultBorderStyle;
            }
        }

        public string DefaultBorderColor => this.program.DefaultBorderColor.Invoke(this.scope);

        public string LeftBorderColor => this.program.LeftBorderColor.Invoke(this.scope);

        public string TopBorderColor => this.program.TopBorderColor.Invoke(this.scope);

        public string RightBorderColor => this.program.RightBorderColor.Invoke(this.scope);

        public string BottomBorderColor => this.program.BottomBorderColor.Invoke(this.scope);

        public string BackgroundColor => this.program.BackgroundColor.Invoke(this.scope);

        public object BackgroundImageValue => this.program.BackgroundImageValue.Invoke(this.scope);

        /// <summary>
        /// Read straight from the style definition, not evaluated against the scope, unlike the
        /// other background properties.
        /// </summary>
        public ImageSource BackgroundImageSource => this.program.Style.BackgroundImage.Source;

        public string BackgroundImageMimeType => this.program.BackgroundImageMimeType.Invoke(this.scope);

        public string BackgroundRepeat => this.program.BackgroundRepeat.Invoke(this.scope);

        /// <summary>
        /// Looks up the image locator service on the rendering context and passes this adapter as
        /// the style. It yields null when the service is missing or when it returns no image data.
        /// </summary>
        public Stream BackgroundImage => this.program.RenderingContext.GetService(typeof(IImageLocatorService)) is IImageLocatorService locatorService ? locatorService.GetImageData((IStyle) this, false)?.Stream : (Stream) null;

        public string BackgroundGradientType => this.program.BackgroundGradientType.Invoke(this.scope);

        public string BackgroundGradientEndColor => this.program.BackgroundGradientEndColor.Invoke(this.scope);

        public Length PaddingLeft => this.program.PaddingLeft.Invoke(this.scope);

        public Length PaddingTop => this.program.PaddingTop.Invoke(this.scope);

        public Length PaddingRight => this.program.PaddingRight.Invoke(this.scope);

        public Length PaddingBottom => this.program.PaddingBottom.Invoke(this.scope);

        /// <summary>
        /// A condensed style always reports "lr-tb". For example, a MinCondenseRate of 80 gives
        /// "lr-tb" whatever the program's writing mode says.
        /// </summary>
        public string WritingMode => !this.IsNotCondensed() ? "lr-tb" : this.program.WritingMode.Invoke(this.scope);

        public string UprightInVerticalText => this.program.UprightInVerticalText.Invoke(this.scope);

        public string FontFamily => this.program.FontFamily.Invoke(this.scope);

        public Length FontSize => this.program.FontSize.Invoke(this.scope);

        public string FontStyle => this.program.FontStyle.Invoke(this.scope);

        public string FontWeight => this.program.FontWeight.Invoke(this.scope);

        public string TextDecoration => this.program.TextDecoration.Invoke(this.scope);

        public string Direction => this.program.Direction.Invoke(this.scope);

        public string WrapMode => this.program.WrapMode.Invoke(this.scope);

        public string Color => this.program.Color.Invoke(this.scope);

        public string TextAlign => this.program.TextAlign.Invoke(this.scope);

        public string TextJustify => this.program.TextJustify.Invoke(this.scope);

        public string VerticalAlign => this.program.VerticalAlign.Invoke(this.scope);

        public string Format => this.program.Format.Invoke(this.scope);

        public Length LineHeight => this.program.LineHeight.Invoke(this.scope);

        public string Language => this.program.Language.Invoke(this.scope);

        public string Calendar => this.program.Calendar.Invoke(this.scope);

        public string NumeralLanguage => this.program.NumeralLanguage.Invoke(this.scope);

        public int NumeralVariant => this.program.NumeralVariant.Invoke(this.scope);

        public Length LineSpacing => this.program.LineSpacing.Invoke(this.scope);

        public Length CharacterSpacing => this.program.CharacterSpacing.Invoke(this.scope);

        public Length ShadowOffset => this.program.ShadowOffset.Invoke(this.scope);

        /// <summary>
        /// All three conditions must hold: the program flag is set, the writing mode is not "tb-rl"
        /// in any letter case, and the condense rate is exactly 100.
        /// </summary>
        public bool ShrinkToFit => this.program.ShrinkToFit.Invoke(this.scope) && !string.Equals(this.WritingMode, "tb-rl", StringComparison.OrdinalIgnoreCase) && this.IsNotCondensed();

        public int MinCondenseRate => this.program.MinCondenseRate.Invoke(this.scope);

        /// <summary>
        /// Condensed text is never rotated, so any rate other than 100 gives an angle of 0.
        /// </summary>
        public float Angle => !this.IsNotCondensed() ? 0.0f : this.program.Angle.Invoke(this.scope);

        public int HeadingLevel => this.program.HeadingLevel.Invoke(this.scope);

        public int MaxLevel => this.program.MaxLevel.Invoke(this.scope);

        public string LeadingChar => this.program.LeadingChar.Invoke(this.scope);

        /// <summary>
        /// Raw label expression text from the style definition; DisplayPageNumber parses it to
        /// check for a document-map page number.
        /// </summary>
        public string LabelExpression => (string) this.program.Style.LabelExpression;

        public bool DisplayPageNumber => ((ExpressionInfo) this.LabelExpression).HasDocumentMapPageNumber();

        public Length TextIndent => this.program.TextIndent.Invoke(this.scope);

        public BorderDrawingStyle DefaultBorderStyleValue => this.program.DefaultBorderStyleValue(this.scope);

        public BorderDrawingStyle? LeftBorderStyleValue => this.program.LeftBorderStyleValue(this.scope);

        public BorderDrawingStyle? TopBorderStyleValue => this.program.TopBorderStyleValue(this.scope);

        public BorderDrawingStyle? RightBorderStyleValue => this.program.RightBorderStyleValue(this.scope);

        public BorderDrawingStyle? BottomBorderStyleValue => this.program.BottomBorderStyleValue(this.scope);

        public bool NeedsFormatting => this.program.NeedsFormatting;

        public GrapeCity.ActiveReports.Drawing.FontInfo FontInfo => this.program.GetFontDescriptor(this.scope);

        public CultureInfo Culture => this.program.GetCulture(this.scope);

        public GrapeCity.ActiveReports.Drawing.StringFormatEx GetStringFormat(float dpiScale)
        {
            // Only a strictly positive scale selects the positive format; zero and negative scales
            // both get the negative one.
            return (double) dpiScale > 0.0 ? this.program.GetPositiveStringFormat(this.scope) : this.program.GetNegativeStringFormat(this.scope);
        }

        /// <summary>
        /// Only a rate of exactly 100 counts as not condensed; any other value, including one above
        /// 100, counts as condensed.
        /// </summary>
        private bool IsNotCondensed() => this.MinCondenseRate == 100;
    }
}

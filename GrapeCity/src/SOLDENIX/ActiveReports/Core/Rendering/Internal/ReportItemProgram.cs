/*
 * Compiles a report item definition into evaluators and resolved layout values that rendering
 * reads later. The constructor compiles the bookmark, tooltip, label and hidden expressions. It
 * also builds a style program, merging any external stylesheet style, and an action program, and
 * marks the item dynamic when either is non-static; IsStatic combines that flag with the base
 * check. Width and height left undefined in the definition are derived by walking up to the body,
 * page header or footer, or an enclosing item. Derived programs add compiled no-rows and page-name
 * expressions.
 */
using System;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.Core;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the report item program.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="PageReportModel.ReportItem"/> definition.</typeparam>
    internal class ReportItemProgram<T> : ProgramBase, IReportItemProgram<T> where T : PageReportModel.ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportItemProgram{T}"/> class.
        /// </summary>
        /// <param name="services">Program services.</param>
        /// <param name="rdlDefinition">Report item definition.</param>
        public ReportItemProgram(IProgramServices services, T rdlDefinition, Content dataContent, StyleProgram style = null, bool isRenderTimeItem = false)
            : base(services, dataContent, isRenderTimeItem)
        {
            Definition = rdlDefinition;
            Bookmark = CompileExpression(rdlDefinition.Bookmark, string.Empty);
            ToolTip = CompileExpression(rdlDefinition.ToolTip, string.Empty);
            Label = CompileExpression(rdlDefinition.Label, string.Empty);
            // hidden is null when the definition has no Visibility element.
            var hidden = rdlDefinition.Visibility?.Hidden;
            Hidden = CompileExpression(hidden, false);
            IsDelayedHidden = hidden.IsDelayedContentExpression();
            // This is also true when the nearest enclosing report item has a non-constant Hidden,
            // not only when this item does.
            IsDynamicallyHidden = IsReportItemDynamicallyHidden(rdlDefinition);
            TargetDevice = PageReportModel.RomUtils.GetTargetDevice(rdlDefinition);

            // A style passed in by the caller wins; otherwise one is built, with the main style
            // cache disabled for Line items. MakeStyle can return null, so Style may be null.
            Style = style ?? MakeStyle(rdlDefinition.Style, dataContent, rdlDefinition is PageReportModel.Line,  isRenderTimeItem);
            var action = GetReportItemAction(rdlDefinition);
            // GetReportItemAction may substitute a table row's action; whichever action results,
            // an empty one leaves Action null.
            Action = action.IsEmpty() ? null : new ActionProgram(this, action);

            // The null-conditional compare is false for a null Style or Action, so only a present,
            // non-static program sets the flag.
            if (Style?.IsStatic == false)
            {
                hasDynamicProperty = true;
            }
            if (Action?.IsStatic == false)
            {
                hasDynamicProperty = true;
            }
            // This is true only when the direct parent is a Page, not a deeper ancestor.
            IsHostedInFixedPage = rdlDefinition.Parent is PageReportModel.Page;
            // Both sizes are resolved once here and stored, so later edits to the definition do
            // not change them.
            Width = ResolveWidth(rdlDefinition);
            Height = GetItemHeight(rdlDefinition);
        }

        /// <summary>
        /// Gets definition of the report item.
        /// </summary>
        public T Definition { get; private set; }

        public EvalFunc<string> Bookmark { get; private set; }

        public EvalFunc<string> ToolTip { get; private set; }

        public EvalFunc<string> Label { get; private set; }

        public EvalFunc<bool> Hidden { get; private set; }

        public StyleProgram Style { get; private set; }

        public ActionProgram Action { get; private set; }

        public PageReportModel.Length Width { get; private set; }

        public PageReportModel.Length Height { get; private set; }

        public bool IsHostedInFixedPage { get; private set; }

        public bool IsDelayedHidden { get; private set; }

        public bool IsDynamicallyHidden { get; private set; }
  
        public PageReportModel.TargetDeviceKind TargetDevice { get; }
        /// <summary>
        /// This is set only in the constructor and is read by IsStatic.
        /// </summary>
        private bool hasDynamicProperty = false;

        /// <summary>
        /// Gets a value indicating whether the instance require rendering. 
        /// </summary>
        public override bool RequiresRenderingServices => (Style?.RequiresRenderingServices ?? false) || base.RequiresRenderingServices;

        /// <summary>
        /// Gets a value indicating whether the instance is static.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is static; otherwise, <c>false</c>.
        /// </value>
        public new virtual bool IsStatic => !hasDynamicProperty && base.IsStatic;

        /// <summary>
        /// Returns null when the stylesheet service reports a dynamic style name for this style.
        /// Otherwise it merges the stylesheet's external style into the item style and wraps the
        /// result. Without a stylesheet service, externalStyle is null and the merge receives only
        /// the item style.
        /// </summary>
        public StyleProgram MakeStyle(PageReportModel.Style style, Content dataContent, bool disableMainStyleCache = false, bool isDataRegion = false)
        {
            var styleSheet = Services.StyleSheetService;
            if (styleSheet != null && styleSheet.StyleHasDynamicStyleName(style))
            {
                return null;
            }
            // Stylesheet lookups resolve their expressions through the constant evaluator and use
            // the text form of the result.
            Func<ExpressionInfo, string> evaluate = (o) =>
            {
                return this.Services.ConstEvaluator.Evaluate(o).ToString();
            };
            // style is passed by ref, so GetExternalStyle can replace the local style before it is
            // merged.
            var externalStyle = styleSheet?.GetExternalStyle(ref style, evaluate, true, disableMainStyleCache);
            var merged = PageReportModel.Style.Merge(style, externalStyle);
            return new StyleProgram(Services, merged, dataContent, isDataRegion);
        }

        /// <summary>
        /// Checks the item's own Hidden first, then moves to the nearest ancestor that is a report
        /// item and recurses from there. Containers that are not report items are skipped. Example:
        /// a textbox with a constant Hidden inside a rectangle whose Hidden is non-constant still
        /// yields true.
        /// </summary>
        private static bool IsReportItemDynamicallyHidden(PageReportModel.ReportItem item)
        {
            var hidden = item.Visibility?.Hidden;
            if (hidden != null && !hidden.IsConstant)
            {
                return true;
            }
            // The loop returns at the first report-item ancestor, so the recursion handles
            // everything above it.
            for (var container = item.Parent; container != null; container = container.Parent)
            {
                var parentItem = container as PageReportModel.ReportItem;
                if (parentItem != null)
                {
                    return IsReportItemDynamicallyHidden(parentItem);
                }
            }
            return false;
        }

        /// <summary>
        /// An explicit width wins and a Line gets zero. An item directly in a body or page
        /// header/footer spans from its Left to the container width. Any other item takes its
        /// parent's resolved width minus its own Left. Example: section width 8in and Left 1in give
        /// 7in.
        /// </summary>
        internal static PageReportModel.Length ResolveWidth(PageReportModel.ReportItem item)
        {
            var width = item.Width;
            if (!width.IsUndefined)
            {
                return width;
            }
            width = PageReportModel.Length.Zero;
            if (item is PageReportModel.Line)
            {
                return width;
            }
            if (item.Parent is PageReportModel.Body || item.Parent is PageReportModel.PageHeaderFooter)
            {
                width = GetContainerWidth(item) - item.Left;
                // A FixedPage also loses the left and right margins of the owning section's page
                // or of the report. Example: width 8in, Left 0 and margins of 0.5in each give 7in.
                if (item is PageReportModel.FixedPage)
                {
                    var owner = item.Parent?.Parent;
                    var section = owner as PageReportModel.ReportSection;
                    var report = owner as PageReportModel.Report;
                    var margins = section != null
                        ? section.Page.LeftMargin + section.Page.RightMargin
                        : report != null ? report.LeftMargin + report.RightMargin : PageReportModel.Length.Zero;
                    width = width - margins;
                }
            }
            else
            {
                var parentItem = item.Parent as PageReportModel.ReportItem;
                // Without a parent item, the still-undefined item.Width is returned.
                if (parentItem == null)
                {
                    return item.Width;
                }
                // The recursion resolves the parent's own undefined width first, so each nesting
                // level subtracts its Left. Example: a 6in parent and Left 1in give 5in.
                width = ResolveWidth(parentItem) - item.Left;
            }
            return width;
        }

        /// <summary>
        /// Looks two levels up, from the body or header/footer to its section or report; any other
        /// owner yields zero.
        /// </summary>
        internal static PageReportModel.Length GetContainerWidth(PageReportModel.ReportItem item)
        {
            var owner = item.Parent?.Parent;
            var section = owner as PageReportModel.ReportSection;
            if (section != null)
            {
                return section.Width;
            }
            var report = owner as PageReportModel.Report;
            return report != null ? report.Width : PageReportModel.Length.Zero;
        }

        /// <summary>
        /// Mirrors ResolveWidth on the vertical axis, using the body or header/footer height, Top,
        /// and the top and bottom margins.
        /// </summary>
        private static PageReportModel.Length GetItemHeight(PageReportModel.ReportItem item)
        {
            var height = item.Height;
            if (!height.IsUndefined)
            {
                return height;
            }
            height = PageReportModel.Length.Zero;
            if (item is PageReportModel.Line)
            {
                return height;
            }
            if (item.Parent is PageReportModel.Body || item.Parent is PageReportModel.PageHeaderFooter)
            {
                var body = item.Parent as PageReportModel.Body;
                var pageSection = item.Parent as PageReportModel.PageHeaderFooter;
                var containerHeight = default(PageReportModel.Length);
                if (body != null)
                {
                    containerHeight = body.Height;
                }
                else if (pageSection != null)
                {
                    containerHeight = pageSection.Height;
                }
                else
                {
                    ThrowHelper.ThrowInvalidOperation();
                }
                // Example: a body 10in high and Top 2in give 8in.
                height = containerHeight - item.Top;
                if (item is PageReportModel.FixedPage)
                {
                    var owner = item.Parent?.Parent;
                    var section = owner as PageReportModel.ReportSection;
                    var report = owner as PageReportModel.Report;
                    var margins = section != null
                        ? section.Page.TopMargin + section.Page.BottomMargin
                        : report != null ? report.TopMargin + report.BottomMargin : PageReportModel.Length.Zero;
                    height = height - margins;
                }
            }
            else
            {
                var parentItem = item.Parent as PageReportModel.ReportItem;
                if (parentItem == null)
                {
                    // Without a parent item, the still-undefined item.Height is returned.
                    return item.Height;
                }
                height = GetItemHeight(parentItem) - item.Top;
            }
            return height;
        }

        /// <summary>
        /// A TextBox or Image with an empty action takes the action of the nearest enclosing
        /// TableRow, if one exists. Other item types, and items with their own action, keep
        /// item.Action even when it is empty.
        /// </summary>
        private static PageReportModel.Action GetReportItemAction(PageReportModel.ReportItem item)
        {
            if ((item is PageReportModel.TextBox || item is PageReportModel.Image) && item.Action.IsEmpty())
            {
                for (var container = item.Parent; container != null; container = container.Parent)
                {
                    var row = container as PageReportModel.TableRow;
                    if (row != null)
                    {
                        return row.Action;
                    }
                }
            }
            return item.Action;
        }
    }

    /// <summary>
    /// Represents the report item program with the data scope region.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="PageReportModel.ReportItem"/> definition.</typeparam>
    internal class DataRegionProgram<T> : ReportItemProgram<T>, IProgramEvaluator<T>
              where T : PageReportModel.DataRegion
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataRegionProgram{T}"/> class.
        /// </summary>
        /// <param name="services">Program services.</param>
        /// <param name="rdlDefinition">Report item definition.</param>
        public DataRegionProgram(IProgramServices services, T rdlDefinition, Content dataContent)
            : base(services, rdlDefinition, dataContent)
        {
            // Both fall back to an empty string.
            NoRows = CompileExpression(rdlDefinition.NoRows, string.Empty);
            PageName = CompileExpression(rdlDefinition.PageName, string.Empty);
        }

        /// <summary>
        /// Gets the no rows.
        /// </summary>
        /// <value>
        /// The no rows.
        /// </value>
        public EvalFunc<string> NoRows { get; private set; }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public EvalFunc<string> PageName { get; private set; }
    }

    /// <summary>
    /// Adds nothing to the base program, so a part item gets the same compiled properties and
    /// resolved size.
    /// </summary>
    internal class PartItemProgram : ReportItemProgram<PageReportModel.PartItem>
    {
        public PartItemProgram(IProgramServices services, PageReportModel.PartItem rdlDefinition, Content dataContent)
            : base(services, rdlDefinition, dataContent)
        {
        }
    }

    /// <summary>
    /// Compiles the same no-rows and page-name expressions as DataRegionProgram but exposes them as
    /// readonly fields.
    /// </summary>
    internal sealed class SubreportProgram : ReportItemProgram<PageReportModel.Subreport>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubreportProgram"/> class.
        /// </summary>
        /// <param name="services">Program services.</param>
        /// <param name="rdlDefinition">Report item definition.</param>
        public SubreportProgram(IProgramServices services, PageReportModel.Subreport rdlDefinition, Content dataContent)
            : base(services, rdlDefinition, dataContent)
        {
            NoRowsMessage = CompileExpression(rdlDefinition.NoRows, string.Empty);
            PageName = CompileExpression(rdlDefinition.PageName, string.Empty);
        }

        /// <summary>
        /// Gets a no rows message that will be shown if a query returns no rows.
        /// </summary>
        public readonly EvalFunc<string> NoRowsMessage;

        /// <summary>
        /// Gets a name of a page to start data region on.
        /// </summary>
        public readonly EvalFunc<string> PageName;
    }

    /// <summary>
    /// Containers compile only a page name, with no no-rows message.
    /// </summary>
    internal class ContainerProgram : ReportItemProgram<PageReportModel.Container>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerProgram"/> class.
        /// </summary>
        /// <param name="services">Program services.</param>
        /// <param name="rdlDefinition">Report item definition.</param>
        public ContainerProgram(IProgramServices services, PageReportModel.Container rdlDefinition, Content dataContent)
            : base(services, rdlDefinition, dataContent)
        {
          
            PageName = CompileExpression(rdlDefinition.PageName, string.Empty);
        }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public EvalFunc<string> PageName { get; private set; }
    }
}

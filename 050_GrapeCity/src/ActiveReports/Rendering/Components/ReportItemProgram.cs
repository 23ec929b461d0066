/*
 * Compiles the expressions common to every report item once, at construction: bookmark, tooltip,
 * label and hidden evaluators, a style program, an action program, and resolved width and height.
 * The style and action must be built before the static flags are read, because IsStatic combines
 * the base compiler's result with whether they are static, and RequiresRenderingServices also
 * consults the style. Helper methods walk the Parent chain to detect non-constant hidden
 * expressions on ancestor items, to inherit a table row's action, and to derive an undefined size
 * from the containing body, header, footer or item.
 */
using System;
using GrapeCity.ActiveReports.Expressions;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  public class ReportItemProgram<T> : ProgramBase, IReportItemProgram<T> where T : PageReportModel.ReportItem
  {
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
    /// <summary>
    /// Set once in the constructor from the item.
    /// </summary>
    public PageReportModel.TargetDeviceKind TargetDevice { get; }

    public ReportItemProgram(IProgramServices services, T item, Content dataContent, StyleProgram style = null, bool isRenderTime = false)
      : base(services, dataContent, isRenderTime)
    {
      this.Definition = item;

      this.Bookmark = this.CompileExpression(item.Bookmark, String.Empty);
      this.ToolTip = this.CompileExpression(item.ToolTip, String.Empty);
      this.Label = this.CompileExpression(item.Label, String.Empty);

      // The hidden expression is null when the item has no Visibility, and false is its fallback.
      var hidden = item.Visibility?.Hidden;
      this.Hidden = this.CompileExpression(hidden, false);
      this.IsDelayedHidden = hidden.IsDelayedContentExpression();
      // True also when any ancestor report item has a non-constant hidden expression, even if this
      // item's own expression is constant.
      this.IsDynamicallyHidden = EvalDynamicallyHidden(item);

      this.TargetDevice = PageReportModel.RomUtils.GetTargetDevice(item);

      // A style passed in is used as is; otherwise MakeStyle may return null for a dynamic style
      // name, leaving Style null.
      this.Style = style ?? this.MakeStyle(item.Style, dataContent, item is PageReportModel.Line, isRenderTime);
      var action = GetAction(item);
      // An empty action, including one inherited from a row, leaves Action null.
      this.Action = action.IsEmpty() ? null : new ActionProgram(this, action);

      // _notStatic is only ever raised here, never cleared, and a null Style or Action does not
      // raise it.
      if (this.Style != null && !this.Style.IsStatic)
      {
        this._notStatic = true;
      }

      if (this.Action != null && !this.Action.IsStatic)
      {
        this._notStatic = true;
      }

      // Only the direct parent is checked; a Page further up the chain does not count.
      this.IsHostedInFixedPage = item.Parent is PageReportModel.Page;

      // Width and height are resolved last, from the definition only.
      this.Width = GetWidth(item);
      this.Height = GetHeight(item);
    }

    public override bool RequiresRenderingServices
    {
      // Because && binds tighter than ||, this is true when a non-null Style needs rendering
      // services or when the base compiler does.
      get { return this.Style != null && this.Style.RequiresRenderingServices || base.RequiresRenderingServices; }
    }

    public override bool IsStatic
    {
      get { return !this._notStatic && base.IsStatic; }
    }

    public StyleProgram MakeStyle(PageReportModel.Style itemStyle, Content dataContent, bool isLine = false, bool isRenderTime = false)
    {
      var service = this.Services.StyleSheetService;
      // A style with a dynamic style name is not compiled here and MakeStyle returns null; without
      // a style sheet service, definedStyle is null and the item style is merged as it is.
      if (service == null || !service.StyleHasDynamicStyleName(itemStyle))
      {
        Func<ExpressionInfo, string> localizedStyleName = x => this.Services.ConstEvaluator.Evaluate(x).ToString();

        // itemStyle is passed by ref, so the service may replace it before Merge uses it.
        var definedStyle = service?.GetExternalStyle(ref itemStyle, localizedStyleName, true, isLine);
        var merged = PageReportModel.Style.Merge(itemStyle, definedStyle);

        return new StyleProgram(this.Services, merged, dataContent, isRenderTime);
      }

      return null;
    }

    /// <summary>
    /// Checks if the item is hidden by expression
    /// </summary>
    /// <param name="item">Report item to be checked</param>
    /// <returns>True if the item was dynamically hidden</returns>
    private static bool EvalDynamicallyHidden(PageReportModel.ReportItem item)
    {
      if (item.Visibility != null && item.Visibility.Hidden != null && !item.Visibility.Hidden.IsConstant)
      {
        return true;
      }

      // Non-item parents such as the body or a row are skipped; the nearest ancestor report item
      // decides through recursion, so the whole chain of items is checked, ending in false at the
      // root.
      var parent = item.Parent;
      while (parent != null)
      {
        var parentItem = parent as PageReportModel.ReportItem;
        if (parentItem != null)
        {
          return EvalDynamicallyHidden(parentItem);
        }

        parent = parent.Parent;
      }

      return false;
    }

    internal static PageReportModel.Length GetWidth(PageReportModel.ReportItem item)
    {
      // A defined width always wins, and lines with an undefined width get zero.
      var width = item.Width;
      if (!width.IsUndefined)
      {
        return width;
      }

      // Line's width by default is zero
      width = PageReportModel.Length.Zero;
      if (item is PageReportModel.Line)
      {
        return width;
      }

      // In a body, header or footer, the width is the section's or report's width minus Left, for
      // example 8in minus 1in gives 7in, and a fixed page also loses both side margins, for
      // example 7in minus 0.5in minus 0.5in gives 6in. Inside another item, the parent's resolved
      // width minus Left is used, recursing upward.
      if (item.Parent is PageReportModel.Body || item.Parent is PageReportModel.PageHeaderFooter)
      {
        width = GetParentWidth(item) - item.Left;
        // exclude margins for fixed pages (will be handled separately)
        if (item is PageReportModel.FixedPage)
        {
          width -= (item.Parent?.Parent is PageReportModel.ReportSection section) ? 
            section.Page.LeftMargin + section.Page.RightMargin:
            (item.Parent?.Parent is PageReportModel.Report report) ? 
              report.LeftMargin + report.RightMargin: 
              PageReportModel.Length.Zero;
        }
      }
      else if (item.Parent is PageReportModel.ReportItem parent)
      {
        // containing item is a kind of DataRegion, List etc.
        width = GetWidth(parent) - item.Left;
      }
      else
      {
        // With a parent of no recognised kind, the undefined width is returned unchanged.
        return item.Width;
      }

      return width;
    }

    internal static PageReportModel.Length GetParentWidth(PageReportModel.ReportItem item)
    {
      // Looks two levels up, past the body or header/footer; if neither a section nor a report is
      // found, the result is zero, so the caller gets zero minus Left.
      return item.Parent?.Parent is PageReportModel.ReportSection section ? section.Width : 
        item.Parent?.Parent is PageReportModel.Report report ? report.Width : 
        PageReportModel.Length.Zero;
    }

    private static PageReportModel.Length GetHeight(PageReportModel.ReportItem item)
    {
      var height = item.Height;
      if (!height.IsUndefined)
      {
        return height;
      }

      // Line's height by default is zero
      height = PageReportModel.Length.Zero;
      if (item is PageReportModel.Line)
      {
        return height;
      }

      if (item.Parent is PageReportModel.Body || item.Parent is PageReportModel.PageHeaderFooter)
      {
        // For example, a body height of 10in with Top 1in gives 9in; for a fixed page, top and
        // bottom margins of 1in each then give 7in.
        height = item.Parent is PageReportModel.Body body ? body.Height : 
          item.Parent is PageReportModel.PageHeaderFooter phf ? phf.Height : 
          PageReportModel.Length.Zero;
        height -= item.Top;
        // exclude margins for fixed pages (will be handled separately)
        if (item is PageReportModel.FixedPage)
        {
          height -= (item.Parent?.Parent is PageReportModel.ReportSection section) ? 
            section.Page.TopMargin + section.Page.BottomMargin :
            (item.Parent?.Parent is PageReportModel.Report report) ?
              report.TopMargin + report.BottomMargin :
              PageReportModel.Length.Zero;
        }
      }
      else if (item.Parent is PageReportModel.ReportItem parent)
      {
        // containing item is a kind of DataRegion, List etc.
        height = GetHeight(parent) - item.Top;
      }
      else
      {
        // With a parent of no recognised kind, the undefined height is returned unchanged.
        return item.Height;
      }

      return height;
    }

    private static PageReportModel.Action GetAction(PageReportModel.ReportItem item)
    {
      // Inherit from row if not defined
      if (item is PageReportModel.TextBox || item is PageReportModel.Image)
      {
        // The nearest TableRow ancestor's action is returned even if it is empty too; with no row,
        // the item's own empty action is used.
        if (item.Action.IsEmpty())
        {
          var parent = item.Parent;
          while (parent != null)
          {
            var row = parent as PageReportModel.TableRow;
            if (row != null)
            {
              return row.Action;
            }

            parent = parent.Parent;
          }
        }
      }

      return item.Action;
    }

    /// <summary>
    /// Raised in the constructor when a non-null Style or Action is not static.
    /// </summary>
    private bool _notStatic;
  }
}

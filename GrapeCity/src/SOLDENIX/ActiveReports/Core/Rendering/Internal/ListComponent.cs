/*
 * Presents a table-of-contents list as a render-ready list whose rows come from the report's
 * document map. ListComponent forwards nearly every report item property and call to the wrapped
 * source list, and builds its own rows only when Contents is first read. At that point the
 * document map tree is flattened depth-first, limited by the style's MaxLevel. For licenses other
 * than Professional or ProfessionalTrial, a banner node is put in front. Each remaining node
 * becomes a DocumentMapLabelItem, which picks its level definition, label expression and style,
 * and wraps a single TocTextBox that does the rendering and service lookups.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
  using GrapeCity.ActiveReports.Core.Rendering;
  using GrapeCity.ActiveReports.Extensibility.Rendering;
  using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
  using GrapeCity.ActiveReports.Layout;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rendering;
  using GrapeCity.ActiveReports.Rendering.Components;
  using GrapeCity.Enterprise.Data.Expressions;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal sealed class ListComponent:ITocList, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
  {
    private readonly ITocList source;
    private readonly IProgramServices services;
    private readonly Lazy<IItemCollection<ITocLevel>> levels;
    private readonly Lazy<IItemCollection<IListContent>> contents;
    private readonly string bannerLabel;

    /// <summary>
    /// The documentMap delegate is not called here; it runs inside the lazy contents factory, so
    /// the map is only produced when Contents or RenderComponents is first enumerated.
    /// buildErrorMessage becomes the banner text.
    /// </summary>
    public ListComponent(IReport report, ITocList eventSource, IProgramServices services, Func<DocumentMapNode> documentMap, Lazy<IItemCollection<ITocLevel>> levels, string buildErrorMessage)
    {
      this.source = eventSource;
      this.services = services;
      this.levels = levels;
      this.bannerLabel = buildErrorMessage;

      // Fixed sizes are copied only when the source supports them; otherwise FixedWidth,
      // FixedHeight and CanGrowHorizontally keep their default values.
      if(eventSource is IFixedSizeItem fixedSizeItem)
      {
        FixedWidth = fixedSizeItem.FixedWidth;
        FixedHeight = fixedSizeItem.FixedHeight;
      }

      if(eventSource is IList list)
        CanGrowHorizontally = list.CanGrowHorizontally;

      this.contents = new Lazy<IItemCollection<IListContent>>(() => BuildContents(report, documentMap()));
    }

    public object GetService(Type serviceType) => source.GetService(serviceType);

    /// <summary>
    /// Enumerating this forces the lazy contents build; each row is cast, so every content row must
    /// also be a render component.
    /// </summary>
    public IEnumerable<IRenderComponent> RenderComponents => Contents.Cast<IRenderComponent>();

    #region Interface implementations

    #region IReportItem and ReportItem

    #region Properties
    public string Name => source.Name;
    public string DataElementName => source.DataElementName;
    public DataElementOutput DataElementOutput => source.DataElementOutput;
    public Length Top => source.Top;
    public Length Left => source.Left;
    public Length Width => source.Width;
    public Length Height => source.Height;
    public string Bookmark => source.Bookmark;
    public string ToolTip => source.ToolTip;
    public string Label => source.Label;
    public int ZIndex => source.ZIndex;
    public IStyle Style => source.Style;
    public bool Hidden => source.Hidden;
    public IAction Action => source.Action;
    public string ToggleItem => source.ToggleItem;
    public void Initialize(IDataScope dataScope, IPropertyBag properties) => source.Initialize(dataScope, properties);

    public ChangeResult OnClick(IReportItem reportItem, int page, int index, string bookmark, MouseButton button) => source.OnClick(reportItem, page, index, bookmark, button);

    public bool IsDynamicallyHidden => source.IsDynamicallyHidden;

    public string StyleName => source.StyleName;

    public TargetDeviceKind TargetDevice => source.TargetDevice;

    public string OverflowName => source.OverflowName;

    public bool NewSection => source.NewSection;

    public string DataSetName => source.DataSetName;
    public string NoRowsMessage => source.NoRowsMessage;
    public bool NoRows => source.NoRows;
    public bool KeepTogether => source.KeepTogether;
    public bool PageBreakAtStart => source.PageBreakAtStart;
    public bool PageBreakAtEnd => source.PageBreakAtEnd;
    public EndSection EndSection => source.EndSection;
    public ITextBox NoRowsTextBox => source.NoRowsTextBox;
    public Length FixedWidth { get; private set; }
    public Length FixedHeight { get; private set; }
    #endregion

    #endregion

    #region IList

    public IEnumerable<IListContent> Contents => contents.Value;

    public bool CanGrowHorizontally { get; private set; }

    /// <summary>
    /// Builds the rows once, for the lazy contents field: flatten the map, optionally prepend the
    /// banner, drop nodes without levels, then wrap each node in a label item.
    /// </summary>
    IItemCollection<IListContent> BuildContents(IReport report, DocumentMapNode map)
    {
      // Top-level nodes count as depth 1, so with MaxLevel 2 a node and its children are kept but
      // not its grandchildren.
      var validLevelsForDocMap = Flatten(map.Children, x => x.Children, 1, MaxLevel);

      if(report.LicenseLevel != LicenseLevel.Professional
        && report.LicenseLevel != LicenseLevel.ProfessionalTrial)
      {
        // Free license and standard docmap
        var license = new EmptyDocumentMapNode(bannerLabel, string.Empty, new int[1], null);
        validLevelsForDocMap = new[] { license }.Concat(validLevelsForDocMap);
      }

      // Nodes with null or empty Levels are dropped before indexing, so index i counts only kept
      // rows and the banner, when present, gets index 0.
      return validLevelsForDocMap
        .Where(x => x.Levels != null && x.Levels.Length > 0)
        .Select((level, i) => (IListContent)new DocumentMapLabelItem(report, this, services, level, level is EmptyDocumentMapNode, i))
        .ToLazyItemCollection();
    }

    /// <summary>
    /// Depth-first pre-order walk: each item is yielded before its descendants. count is the depth
    /// of the current items, and a maxCount of zero or less means no depth limit. The recursion is
    /// lazy, so nodes below the limit are never visited.
    /// </summary>
    static IEnumerable<T> Flatten<T>(IEnumerable<T> items, Func<T, IEnumerable<T>> children, int count, int maxCount)
    {
      if(maxCount > 0 && count > maxCount)
        yield break;

      foreach(var item in items)
      {
        yield return item;

        foreach(var child in Flatten(children(item), children, count + 1, maxCount))
          yield return child;
      }
    }
    #endregion IList

    #region IDocumentMapItem

    public bool ConsumeWhiteSpace => false;

    /// <summary>
    /// Read from the source style on every access; BuildContents reads it once, when the contents
    /// are built.
    /// </summary>
    public int MaxLevel => source.Style.MaxLevel;

    public IItemCollection<ITocLevel> Levels => levels.Value;
    #endregion

    #endregion

    /// <summary>
    /// One document map row: a memory report item whose only child is a TocTextBox configured from
    /// the node and its level definition.
    /// </summary>
    sealed class DocumentMapLabelItem:MemoryReportItem, IListContent, IDocumentMapItem, IReportItemContainer, IGroup, ISectionRegion
    {
      private readonly ITextBox textBox;

      public DocumentMapLabelItem(IReport report, ITocList il, IProgramServices services, DocumentMapNode tocNode, bool isLicenseBanner, int index)
      {
        // this is all just setting fields to default values that would be inherited from the TOC
        // but we are dynamically adding this report item.
        CustomProperties = new CustomPropertyCollection();
        TargetDevice = il.TargetDevice;
        Name = $"";
        Style = il.Style;
        Width = il.Width;
        Height = il.Height;
        DataElementName = "Item";

        // The node's Levels entries are summed to choose the level definition; for example {2}
        // gives 2, which GetLevel maps to Levels[1].
        var levelNumber = tocNode.Levels.Sum();

        var levelDef = GetLevel(il, levelNumber);

        var labelStyle = levelDef.Style;
        // The banner ignores the level's left padding so it is not indented.
        var labelIndent = !isLicenseBanner ? labelStyle.PaddingLeft : Length.Zero;

        // Without an expression evaluator service the row cannot be built, so construction fails.
        if(il.GetService(typeof(IExpressionEvaluatorService)) is not IExpressionEvaluatorService evaluator)
          throw new InvalidOperationException();

        // LabelExpression must not be null, since its text is searched for Chr(9), the tab that
        // separates label and page number.
        var data = new TocTextBox.Data
        {
          LevelDef = levelDef,
          LabelExpression = (ExpressionInfo)levelDef.Style.LabelExpression,
          Evaluator = evaluator,
          Label = tocNode.Label,
          Levels = tocNode.Levels,
          Bookmark = tocNode.Bookmark,
          Indent = labelIndent,
          IsLicenseBanner = isLicenseBanner,
          displayFillCharacters = levelDef.Style.LabelExpression!.Contains("Chr(9)")
        };

        // When page numbers are wanted but the level's expression has no tab, a default label, tab
        // and page number expression replaces it.
        if(!data.displayFillCharacters && data.DisplayPageNumber)
          data.LabelExpression = ExpressionInfo.FromString("=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber");

        var memStyle = new StyleWrapper(labelStyle);
        // The banner gets a fixed look, red, centered, 10pt Arial with no padding, and shows only
        // the label text, without a page number.
        if(isLicenseBanner)
        {
          memStyle.SetColorOverride("Red");
          memStyle.SetTextAlignOverride("Center");
          memStyle.SetFontSizePoints(10);
          memStyle.SetFontFamilyOverride("Arial");
          memStyle.SetFontStyleOverride("Normal");
          memStyle.SetFontWeightOverride("Normal");
          memStyle.SetTextDecorationOverride("None");
          memStyle.SetBackgroundColorOverride("Transparent");
          memStyle.SetPaddingsToZero();
          data.LabelExpression = ExpressionInfo.FromString("=DocumentMap.Label");
        }

        // The text box spans the list's full width and receives the row index from BuildContents.
        this.textBox = new TocTextBox(report, this, services, data, memStyle, index) { Width = il.Width };
      }

      /// <summary>
      /// Service requests are answered by the text box.
      /// </summary>
      public override object GetService(Type serviceType) => textBox.GetService(serviceType);
      public string DataCollectionName => null;
      public object LabelValue { get { return null; } }
      public string Custom { get { return null; } }
      CustomPropertyCollection customProperties;
      public CustomPropertyCollection CustomProperties { get { return customProperties; } private set { customProperties = value; } }

      /// <summary>
      /// The row holds one child, the same text box that is its only render component.
      /// </summary>
      public IEnumerable<IReportItem> ReportItems { get { yield return textBox; } }
      public override IEnumerable<IRenderComponent> RenderComponents { get { yield return textBox; } }

      public bool NewSection { get { return false; } }

      /// <summary>
      /// Level 1 maps to index 0, and larger values clamp to the last definition: with three
      /// levels, level 5 gives min(4, 2) = 2. Level 0, which the banner uses, maps to index 1
      /// through Math.Abs.
      /// </summary>
      static ITocLevel GetLevel(ITocList list, int level)
      {
        var adjusted = Math.Min(Math.Abs(level - 1), list.Levels.Count - 1); // to accomodate violating level spec
        return list.Levels[adjusted];
      }

      public bool ConsumeWhiteSpace => false;

      public PageBreakLocation PageBreak => PageBreakLocation.None;

      public EndSection EndSection => EndSection.PageBreak;
    }

    /// <summary>
    /// Marker type: BuildContents passes true for isLicenseBanner for any node of this type.
    /// </summary>
    private class EmptyDocumentMapNode:DocumentMapNode
    {
      public EmptyDocumentMapNode(string label, string bookmark, int[] levels, IEnumerable<DocumentMapNode> children) : base(label, bookmark, levels, null, children) { }
    }
  }
}

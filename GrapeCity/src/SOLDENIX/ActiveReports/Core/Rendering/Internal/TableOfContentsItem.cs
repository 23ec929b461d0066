/*
 * Renders a table of contents as a list-like data region whose entries come from the report's
 * document map. Construction hands the definition to Initialize, which records the fixed height
 * and overflow name and sets up lazily built per-level style programs and level descriptors.
 * Initialize also builds a ListComponent over the current document map. A handler on the document
 * map context's DocumentMapChanged event replaces that list component, so Contents and Levels
 * follow the latest map. Most other interface members return fixed values: no data set, no "no
 * rows" message and no horizontal growth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using DocumentMapNode = GrapeCity.ActiveReports.Rendering.DocumentMapNode;
using EndSection = GrapeCity.ActiveReports.Layout.EndSection;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using ProgramBase = GrapeCity.ActiveReports.Rendering.Components.ProgramBase;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using StyleProgram = GrapeCity.ActiveReports.Rendering.Components.StyleProgram;
using TableOfContents = GrapeCity.ActiveReports.PageReportModel.TableOfContents;
using TableOfContentsLevel = GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class TableOfContentsItem : ReportItemProgramBase, ITocList, IList, IDataRegion, IOverflowItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
  {
    internal readonly string itemName;
    /// <summary>
    /// Replaced each time the document map changes; Contents and Levels always read through
    /// whichever instance is current.
    /// </summary>
    private ITocList tocList;
    /// <summary>
    /// Kept so the page break and new page properties can be read from the definition later.
    /// </summary>
    private readonly TableOfContents tableOfContents;
    private Lazy<IItemCollection<StyleProgram>> stylePrograms;
    private string overflowName;
    private Length fixedHeight;

    public TableOfContentsItem(
      GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<ReportItem> program,
      GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope,
      string itemName)
      : base(program, dataScope)
    {
      this.itemName = itemName;
      // The cast requires the program to have been built from a TableOfContents definition; any
      // other definition type throws InvalidCastException here.
      TableOfContents definition = (TableOfContents) program.Definition;
      GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext renderingContext = program.RenderingContext;
      this.tableOfContents = definition;
      this.Initialize(definition, renderingContext);
    }

    /// <summary>
    /// Wraps the definition in a new ReportItemProgram with null content, then chains to the
    /// program-based constructor.
    /// </summary>
    public TableOfContentsItem(
      TableOfContents definition,
      GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext context,
      GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope,
      string itemName)
      : this((GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<ReportItem>) new ReportItemProgram<ReportItem>(context, (ReportItem) definition, (GrapeCity.Enterprise.Data.DataEngine.Definitions.Content) null, null, false), dataScope, itemName)
    {
    }

    /// <summary>
    /// The first read creates the style programs, so Initialize must have assigned the lazy value
    /// before anything reads this.
    /// </summary>
    private IItemCollection<StyleProgram> StylePrograms => this.stylePrograms.Value;

    private void Initialize(TableOfContents definition, GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext context)
    {
      this.FixedHeight = definition.FixedHeight;
      this.OverflowName = definition.OverflowName;
      // When the definition has no levels, one default-constructed level is used, so the style and
      // level collections always hold at least one entry.
      IList<TableOfContentsLevel> tocLevelDefs = definition.Levels.Count != 0 ? definition.Levels : (IList<TableOfContentsLevel>) new TableOfContentsLevel[1]
      {
        new TableOfContentsLevel()
      };
      // Style programs are created on first use, one per level and in level order, with this item
      // passed as the data scope for the style.
      this.stylePrograms = new Lazy<IItemCollection<StyleProgram>>(() => tocLevelDefs.Select<TableOfContentsLevel, StyleProgram>((Func<TableOfContentsLevel, StyleProgram>) (level => this.RenderingContext.GetProgram(level.Style, (GrapeCity.ActiveReports.Rendering.IDataScopeInternal) this, (GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService) null))).ToItemCollection<StyleProgram>());
      // Each descriptor pairs the style program and level definition at the same position, and its
      // style is built from that program in this item's scope. Nothing is created until the lazy
      // value is first read.
      Lazy<IItemCollection<ITocLevel>> levels = new Lazy<IItemCollection<ITocLevel>>((Func<IItemCollection<ITocLevel>>) (() => this.StylePrograms.ZipEx<StyleProgram, TableOfContentsLevel, ITocLevel>((IEnumerable<TableOfContentsLevel>) tocLevelDefs, (Func<StyleProgram, TableOfContentsLevel, ITocLevel>) ((program, level) => (ITocLevel) new TocLevelItem()
      {
        Name = level.Name,
        Style = this.RenderingContext.CreateStyle(program, (GrapeCity.ActiveReports.Rendering.IDataScopeInternal) this),
        DataElementName = level.DataElementName
      })).ToItemCollection<ITocLevel>()));
      IReport report = context.Report;
      ProgramBase programBase = this.Program as ProgramBase;
      // The rebuilt list reuses the same report, services and lazy levels, so the level collection
      // is built at most once. The map is fetched through a delegate, so each list reads the map
      // current at the time of the call.
      context.DocumentMapContext.DocumentMapChanged += (EventHandler) ((sender, e) => this.tocList = (ITocList) new ListComponent(report, this, programBase?.Services, (Func<DocumentMapNode>) (() => context.DocumentMapContext.DocumentMap), levels, this.itemName));
      // The first list is built immediately, so Contents and Levels work before any change event
      // fires.
      this.tocList = (ITocList) new ListComponent(report, this, programBase?.Services, (Func<DocumentMapNode>) (() => context.DocumentMapContext.DocumentMap), levels, this.itemName);
    }

    /// <summary>
    /// Forces the lazy style programs; true if the base program or any level style needs rendering
    /// services.
    /// </summary>
    public override bool RequiresRenderingServices => base.RequiresRenderingServices || this.StylePrograms.Any<StyleProgram>((Func<StyleProgram, bool>) (a => a.RequiresRenderingServices));

    public bool NewSection => false;

    /// <summary>
    /// No data set is bound, so the members through NoRowsTextBox describe a region that never
    /// reports missing rows.
    /// </summary>
    public string DataSetName => (string) null;

    public string NoRowsMessage => "";

    public bool NoRows => false;

    public ITextBox NoRowsTextBox => (ITextBox) null;

    public bool PageBreakAtStart => this.tableOfContents.PageBreakAtStart;

    public bool PageBreakAtEnd => this.tableOfContents.PageBreakAtEnd;

    /// <summary>
    /// The definition's NewPage setting is converted to the layout's end section value.
    /// </summary>
    public EndSection EndSection => this.tableOfContents.NewPage.ToEndSection();

    public bool CanGrowHorizontally => false;

    public string OverflowName
    {
      get => this.overflowName;
      private set => this.overflowName = value;
    }

    /// <summary>
    /// Width is never fixed; only the height comes from the definition.
    /// </summary>
    public Length FixedWidth => Length.Empty;

    public Length FixedHeight
    {
      get => this.fixedHeight;
      private set => this.fixedHeight = value;
    }

    /// <summary>
    /// Reads from the current list component, so results can differ between calls once the document
    /// map has changed.
    /// </summary>
    public IEnumerable<IListContent> Contents => this.tocList.Contents;

    /// <summary>
    /// Each content is cast to IRenderComponent during enumeration; a content that does not
    /// implement it throws InvalidCastException.
    /// </summary>
    public override IEnumerable<IRenderComponent> RenderComponents => Contents.Cast<IRenderComponent>();

    public bool ConsumeWhiteSpace => false;

    /// <summary>
    /// Levels come from the list component, which was given the lazy level collection built in
    /// Initialize.
    /// </summary>
    public IItemCollection<ITocLevel> Levels => this.tocList.Levels;

    /// <summary>
    /// Represents one level in a TableOfContents. 
    /// </summary>
    private class TocLevelItem : ITocLevel
    {
      /// <summary>
      /// Filled through the public setters by the object initializer in Initialize.
      /// </summary>
      private string name;
      private IStyle style;
      private string dataElementName;

      /// <summary>Gets the name of the toc level.</summary>
      /// <value>The name.</value>
      public string Name
      {
        get => this.name;
        set => this.name = value;
      }

      /// <summary>
      /// Gets the <see cref="T:GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle" />.
      /// </summary>
      /// <value>The <see cref="T:GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle" />.</value>
      public IStyle Style
      {
        get => this.style;
        set => this.style = value;
      }

      /// <summary>
      /// Gets the name that represents the TableOfContentsLevel in the custom data model.
      /// </summary>
      public string DataElementName
      {
        get => this.dataElementName;
        set => this.dataElementName = value;
      }
    }
  }
}

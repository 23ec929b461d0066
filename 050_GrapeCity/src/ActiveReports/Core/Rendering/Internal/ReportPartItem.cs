/*
 * Renders a report-part placeholder by loading the referenced part from its library and handing
 * rendering to the report item the part contains. That inner item is built on first read of
 * ReportItem and cached. Unset data-element settings are inherited from the placeholder. The
 * part's declared properties are resolved from placeholder values or their defaults, and
 * expressions see them under the name PartProperties through a wrapping evaluation context.
 * DelegatingTextItem shows a fixed string as a text item and forwards everything else to a parent
 * item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
  internal sealed class ReportPartItem : ReportItem<PageReportModel.PartItem, IReportItemProgram<PageReportModel.PartItem>>, IReportItemContainer, IFixedSizeItem, IPartItem
  {
    /// <summary>
    /// Cache for the inner item, filled by CreateReportItem on first access.
    /// </summary>
    private IReportItem reportItem;
    public ReportPartItem(IReportItemProgram<PageReportModel.PartItem> program, IDataScopeInternal dataScope) : base(program, dataScope)
    { }

    public bool FitContent
    {
      get
      {
        try
        {
          IReportItem reportItem = ReportItem;
          // Tables, tablixes, lists, matrices, banded lists and lines never fit content. Reading
          // ReportItem here also forces the inner item to be created.
          if (reportItem is Extensibility.Rendering.Components.Table.ITable || reportItem is Extensibility.Rendering.Components.Tablix.ITablix || reportItem is IList || reportItem is Extensibility.Rendering.Components.Matrix.IMatrix || reportItem is IBandedList || reportItem is ILine)
          {
            return false;
          }
          // For any other item, fitting depends only on the part's SizeMode being NoAutoSize.
          return RenderingContext.ReportStore.GetReportPartsLibrary(RenderingContext.ResourceLocator, ReportItemDefinition).GetReportPart(ReportItemDefinition.ReportPart).SizeMode == ReportPartSizeMode.NoAutoSize;
        }
        catch (Exception)
        {
          // Any exception while creating the item or loading the library or part counts as not
          // fitting, rather than being rethrown.
          return false;
        }
      }
    }

    public bool CanGrow => true;
    public bool CanShrink => true;

    public IReportItem ReportItem => reportItem ?? (reportItem = CreateReportItem());
    /// <summary>
    /// A one-element sequence holding the lazily created inner item.
    /// </summary>
    public IEnumerable<IReportItem> ReportItems => new[] { ReportItem };

    public string OverflowName => ReportItemDefinition.OverflowName;

    public Length FixedWidth => ReportItemDefinition.Width;

    public Length FixedHeight => ReportItemDefinition.Height;

    public override DataElementOutput DataElementOutput
    {
      get
      {
        // Output and NoOutput map directly; ContentsOnly, Auto and any other value become
        // ContentsOnly.
        switch (ReportItemDefinition.DataElementOutput)
        {
          case PageReportModel.DataElementOutput.Output: return DataElementOutput.Output;
          case PageReportModel.DataElementOutput.NoOutput: return DataElementOutput.NoOutput;
          default: return DataElementOutput.ContentsOnly;
        }
      }
    }

    private IReportItem CreateReportItem()
    {
      var library = RenderingContext.ReportStore.GetReportPartsLibrary(RenderingContext.ResourceLocator, ReportItemDefinition);
      var innerReportItem = library.GetReportPartItem(ReportItemDefinition);
      // An inner item left on Auto adopts the placeholder's output setting, and an empty name
      // adopts the placeholder's DataElementName, so the part exports under the placeholder's
      // settings unless it sets its own.
      if (innerReportItem.DataElementOutput == PageReportModel.DataElementOutput.Auto)
        innerReportItem.DataElementOutput = ReportItemDefinition.DataElementOutput;
      if (string.IsNullOrEmpty(innerReportItem.DataElementName))
        innerReportItem.DataElementName = DataElementName;

      var reportPart = library.GetReportPart(ReportItemDefinition.ReportPart);
      var rdlReportItemProps = reportPart.Properties;
      PartProperty[] properties;
      // Only properties the part declares are kept. A placeholder value overrides the declared
      // default, and values for undeclared names are dropped. For example, if the part declares
      // Color (default Red) and Size, and the placeholder sets Size=10 and Extra=1, the result is
      // Color from its default, Size 10, and no Extra.
      if (rdlReportItemProps != null)
      {
        // Every placeholder value is evaluated in the placeholder's own scope, even for names the
        // part does not declare; duplicate names make ToDictionary throw.
        var reportItemProps = ReportItemDefinition.Properties.ToDictionary(item => item.Name, item => new PartProperty(item.Name, DataScope.Evaluate(item.Value)));

        properties = rdlReportItemProps.Select(d =>
        {
          if (!reportItemProps.TryGetValue(d.Name, out var reportItemProp))
            return new PartProperty(d.Name, DataScope.Evaluate(d.DefaultValue));

          return reportItemProp;
        }).ToArray();
      }
      else
      {
        // With no declared properties the proxy is empty, so every PartProperties lookup yields
        // null.
        properties = Array.Empty<PartProperty>();
      }
      var partPropertiesProxy = new PartPropertiesProxy(properties);

      // The part scope keeps the original data content, scope and parents, and swaps in only the
      // evaluation context that adds PartProperties.
      DataScopeBase dataScope = new PartDataScope(DataScope, new PartEvaluationContext(DataScope.EvaluationContext, partPropertiesProxy));

      // When the rendering context can make a part-specific context, the inner item is created
      // against the library's report and resource locator; otherwise the current context is used.
      RenderingContext partItemContext = RenderingContext is IPartItemContextFactory pc ? pc.CreatePartItemContext(library.Report, library.ResourceLocator) : RenderingContext;
      return partItemContext.CreateReportItem(innerReportItem, dataScope);
    }

    private class PartDataScope : DataScopeBase
    {
      public PartDataScope(IDataScopeInternal original, PartEvaluationContext ctx) :
        base(original.DataContent, original.Scope, ctx, original.Parents)
      { }
    }

    private class PartEvaluationContext : IEvaluationContext
    {
      private readonly IEvaluationContext original;
      private readonly PartPropertiesProxy partPropertiesProxy;

      public PartEvaluationContext(IEvaluationContext original, PartPropertiesProxy partPropertiesProxy)
      {
        this.original = original;
        this.partPropertiesProxy = partPropertiesProxy;
      }

      public object GetValue(string name)
      {
        // Only the exact name PartProperties is intercepted; every other name and each Invoke go
        // to the original context.
        if (name == "PartProperties")
          return partPropertiesProxy;
        return original.GetValue(name);
      }

      public object Invoke(string name, object[] args)
      {
        return original.Invoke(name, args);
      }

      public CultureInfo Culture => original.Culture;

      public IEvaluationContext Fork(RenderingContext renderingContext)
      {
        // The fork keeps the same proxy, so a forked context still sees the property values
        // evaluated at creation.
        return new PartEvaluationContext(original.Fork(renderingContext), partPropertiesProxy);
      }
    }

    private class PartPropertiesProxy : IDynamicObject
    {
      private readonly Dictionary<string, PartProperty> properties;

      public PartPropertiesProxy(PartProperty[] partProperties)
      {
        // Keyed by name; a duplicate declared name makes ToDictionary throw.
        properties = partProperties.ToDictionary(d => d.Name, d => d);
      }

      public object GetValue(string name)
      {
        // Unknown names give null, and known names return the PartProperty wrapper itself rather
        // than its Value.
        if (!properties.TryGetValue(name, out var prop))
          return null;

        return prop;
      }

      public object Invoke(string name, object[] args)
      {
        // Only a call with an empty name and exactly one argument is answered, and it acts like
        // GetValue. That argument is cast to string, so a non-string value throws.
        if (!string.IsNullOrEmpty(name) || args == null || args.Length != 1)
          return null;

        return GetValue((string)args[0]);
      }
    }

    private class PartProperty
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="PartProperty"/> class.
      /// </summary>
      public PartProperty(string name, object value)
      {
        Name = name;
        Value = value;
      }

      public string Name { get; }

      public object Value { get; }
    }

    /// <summary>
    /// A text item whose Value and ContentValue are the given string and whose DataElementStyle is
    /// always ElementNormal. Every other member, including Initialize and OnClick, forwards to the
    /// parent item.
    /// </summary>
    internal class DelegatingTextItem : ITextItem
    {
      private readonly string textContent;
      private readonly IReportItem parent;

      public DelegatingTextItem(string text, IReportItem parent)
      {
        this.textContent = text;
        this.parent = parent;
      }

      public object GetService(Type serviceType) => parent.GetService(serviceType);

      public IEnumerable<IRenderComponent> RenderComponents => parent.RenderComponents;

      public string Label => parent.Label;

      public string Name => parent.Name;

      public string DataElementName => parent.DataElementName;

      public DataElementOutput DataElementOutput => parent.DataElementOutput;

      public Length Top => parent.Top;

      public Length Left => parent.Left;

      public Length Width => parent.Width;

      public Length Height => parent.Height;

      public bool Hidden => parent.Hidden;

      public string Bookmark => parent.Bookmark;

      public string ToolTip => parent.ToolTip;

      public int ZIndex => parent.ZIndex;

      public IStyle Style => parent.Style;

      public IAction Action => parent.Action;

      public string ToggleItem => parent.ToggleItem;

      public bool IsDynamicallyHidden => parent.IsDynamicallyHidden;

      public string StyleName => parent.StyleName;

      public TargetDeviceKind TargetDevice => parent.TargetDevice;

      public bool KeepTogether => parent.KeepTogether;

      public DataElementStyle DataElementStyle => DataElementStyle.ElementNormal;

      public object Value => this.textContent;

      public string ContentValue => this.textContent;


      public void Initialize(IDataScope dataContext, IPropertyBag properties)
      {
        parent.Initialize(dataContext, properties);
      }

      public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
      {
        return parent.OnClick(reportItem, xPosition, yPosition, imageMapId, button);
      }
    }
  }
}

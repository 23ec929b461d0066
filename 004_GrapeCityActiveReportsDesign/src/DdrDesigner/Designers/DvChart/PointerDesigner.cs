/*
 * Presents one chart pointer in the property grid. The constructor registers the pointer's End,
 * NeedleWidth and NeedlePinWidth as Config properties, looking up their display names and
 * descriptions by key. When the pointer has a style, it also adds a background color style
 * designer whose properties are pulled into this designer. The display name of the pointer's End
 * value serves both as Name and as the item's text.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;

  using GrapeCity.ActiveReports.Core.ReportItems.Chart.Rendering;
  using GrapeCity.ActiveReports.Design.Resources.Ddr;
  using GrapeCity.ActiveReports.Design.Win.Internal;
  using GrapeCity.ActiveReports.PageReportModel;

  using ardc = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

  internal class PointerDesigner : ItemDesignerBase<ardc.Pointer>, IPlotItem, IReportItemChild
  {
    private readonly ardc.Plot _plot;
    private readonly ReportItem _parent;

    #region .ctor
    public PointerDesigner(ardc.Pointer component, ReportItem parent, ardc.Plot plot)
      : base(component)
    {
      this._parent = parent;
      this._plot = plot;

      // Without a style, the BackgroundColor property stays null.
      if (component.Style != null)
      {
        this.BackgroundColor = new StyleDesigner(
          component.Style,
          new[] { Styles.BackgroundColor },
          false);
      }

      // Each name must match a property on the pointer and have two matching cases in
      // GetLocalizedString.
      this.InitProperties(component, new[]
      {
        nameof(component.End),
        nameof(component.NeedleWidth),
        nameof(component.NeedlePinWidth)
      });

      this.GrabProperties(this.BackgroundColor);
    }

    private void InitProperties(ardc.Pointer component, string[] names)
    {
      // For x = NeedleWidth the keys are PointerDesigner_NeedleWidth_DisplayName and
      // PointerDesigner_NeedleWidth_Description.
      CollectionHelper.ForEach(names, x => this.AddProperty(
        component,
        propertyName: x,
        attributes: new Attribute[]
      {
        Categories.Config,
        new DisplayNameAttribute(this.GetLocalizedString($"PointerDesigner_{x}_DisplayName")),
        new DescriptionAttribute(this.GetLocalizedString($"PointerDesigner_{x}_Description"))
      }));
    }
    #endregion

    /// <summary>
    /// Gets the parent designer-Report item.
    /// </summary>
    public ReportItem Parent
    {
      get
      {
        return this._parent;
      }
    }

    /// <summary>
    /// Gets the parent Plot.
    /// </summary>
    public ardc.Plot ParentPlot
    {
      get { return this._plot; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StyleDesigner BackgroundColor { get; set; }

    public string Name
    {
      get
      {
        // Same text as ToString, taken from the pointer's End value.
        return this.Component.End.GetDisplayName();
      }
    }

    public override string ToString()
    {
      return this.Component.End.GetDisplayName();
    }

    /// <summary>
    /// Maps a composed key to its resource string; a key with no case falls back to itself, so a
    /// property added without resources shows its raw key in the grid.
    /// </summary>
    private string GetLocalizedString(string name)
    {
      switch (name)
      {
        case "PointerDesigner_End_Description":
          return Resources.PointerDesigner_End_Description;
        case "PointerDesigner_End_DisplayName":
          return Resources.PointerDesigner_End_DisplayName;
        case "PointerDesigner_NeedleWidth_Description":
          return Resources.PointerDesigner_NeedleWidth_Description;
        case "PointerDesigner_NeedleWidth_DisplayName":
          return Resources.PointerDesigner_NeedleWidth_DisplayName;
        case "PointerDesigner_NeedlePinWidth_Description":
          return Resources.PointerDesigner_NeedlePinWidth_Description;
        case "PointerDesigner_NeedlePinWidth_DisplayName":
          return Resources.PointerDesigner_NeedlePinWidth_DisplayName;
        default:
          return name;
      }
    }
  }
}

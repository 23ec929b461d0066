/*
 * Exposes chart pointers to the designer's property grid. PointerDesigner wraps one Pointer and
 * publishes its End, NeedleWidth and NeedlePinWidth with localized names, plus a background color
 * style editor. PointerCollection builds one PointerDesigner per pointer and gives each new
 * pointer an End not yet in use. PointerCollectionEditor labels entries by their position in the
 * plot's pointer list.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  class PointerDesigner : ItemDesignerBase<Pointer>, IPlotItem
  {
    private readonly Plot _plot;
    private readonly ReportItem _parent;

    public PointerDesigner(Pointer inpPointer, ReportItem parent, Plot plot) : base(inpPointer)
    {
      _parent = parent;
      _plot = plot;
      // The style designer is built on this pointer's own Style with only Styles.BackgroundColor
      // passed, and its properties are grabbed after the pointer's own properties are registered.
      BackgroundColor = new StyleDesigner(inpPointer.Style, new[] { Styles.BackgroundColor }, false);
      InitProperties(inpPointer, new[] { "End", "NeedleWidth", "NeedlePinWidth" });
      this.GrabProperties(BackgroundColor);
    }

    private void InitProperties(Pointer pointer, string[] propNames)
    {
      var comp = pointer;
      propNames.ForEach(prop =>
      {
        // Resource keys are built as "PointerDesigner_" + property name + "_DisplayName" or
        // "_Description", for example "PointerDesigner_End_DisplayName"; adding a property to the
        // list needs matching resource entries.
        AddProperty(comp, prop, null, null, Categories.Config,
          new DisplayNameAttribute(Resources.Ddr.Resources.ResourceManager.GetString("PointerDesigner_" + prop + "_DisplayName")),
          new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("PointerDesigner_" + prop + "_Description"))
        );
      });
    }

    public ReportItem Parent => _parent;
    public Plot ParentPlot => _plot;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StyleDesigner BackgroundColor { get; set; }
    /// <summary>
    /// Name and ToString both come from End, so the pointer's End also serves as its label.
    /// </summary>
    public string Name => Component.End.GetDisplayName();
    public override string ToString()
    {
      return Component.End.GetDisplayName();
    }
  }

  sealed class PointerCollection : DesignCollection<Pointer, PointerDesigner>
  {
    private ReportItem _parent;
    private Plot _plot;
    public PointerCollection(System.Collections.ObjectModel.Collection<Pointer> inpCol, ReportItem parent, Plot plot)
    {
      _parent = parent;
      _plot = plot;
      Initialize(inpCol);
    }
    public ReportItem Parent => _parent;

    protected override Pointer CreateItem(Type type)
    {
      return DvUtils.CreateDefaultPointer(GetPointerEnd());
    }

    public override PointerDesigner CreateDesigner(Pointer item)
    {
      return new PointerDesigner(item, _parent, _plot);
    }

    /// <summary>
    /// Tries Pointer0, Pointer1 and so on, and returns the first End not held by any existing
    /// designer; with Pointer0 and Pointer2 taken, the result is Pointer1.
    /// </summary>
    private string GetPointerEnd()
    {
      string newEnd;

      int i = 0;
      do
      {
        newEnd = $"Pointer{i++}";
      } while (this.Any(d => d.Component.End == newEnd));

      return newEnd;
    }

  }

  sealed class PointerCollectionEditor : DesignCollectionEditor
  {
    public PointerCollectionEditor(Type type)
      : base(type)
    {

    }

    protected override string GetDisplayText(object value)
    {
      // The label is the value's index in the PlotDesigner's Config.Pointers list, so labels shift
      // when earlier pointers are removed.
      return $"Pointer{((PlotDesigner)Context.Instance).Config.Pointers.IndexOf(value)}";
    }
  }
}

/*
 * Wraps a plot's chart pointers in designer objects and lets a collection editor add and label
 * them. Each new pointer starts from a default definition whose End name is the first free
 * "PointerN". Every designer receives the same report item and plot that the collection was built
 * with.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using System;
  using System.Collections.ObjectModel;
  using System.Drawing.Design;
  using System.Linq;

  using GrapeCity.ActiveReports.Design.Win.Internal;
  using GrapeCity.ActiveReports.PageReportModel;

  using ardc = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

  internal sealed class PointerCollection : DesignCollection<ardc.Pointer, PointerDesigner>
  {
    #region Fields (2)

    private ReportItem _parent;
    private ardc.Plot _plot;
    #endregion Fields

    #region Constructors (1)

    public PointerCollection(Collection<ardc.Pointer> overlays, ReportItem parent, ardc.Plot plot)
    {
      // CreateDesigner reads both fields, so they are set before Initialize.
      this._parent = parent;
      this._plot = plot;
      this.Initialize(overlays);
    }

    #endregion Constructors

    #region Properties (1)

    public ReportItem Parent
    {
      get { return this._parent; }
    }

    #endregion Properties

    #region Methods (3)

    // Protected Methods (1) 

    protected override ardc.Pointer CreateItem(Type type)
    {
      // The requested type is ignored; every added item is a default pointer.
      return DvUtils.CreateDefaultPointer(this.GetPointerEnd());
    }

    // Public Methods (1) 

    public override PointerDesigner CreateDesigner(ardc.Pointer item)
    {
      return new PointerDesigner(item, this._parent, this._plot);
    }

    // Private Methods (1) 

    private string GetPointerEnd()
    {
      string end;
      int i = 0;
      // Counting starts at 0 and takes the first unused number: with Pointer0 and Pointer2
      // present, the result is Pointer1.
      do
      {
        end = $"Pointer{i++}";
      }
      while (this.Any(d => d.Component.End == end));
      return end;
    }

    #endregion Methods
  }

  internal sealed class PointerCollectionEditor : CollectionEditorBase
  {
    public PointerCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      // The label comes from the item's position in the plot's pointer list, not from its End
      // name.
      return $"Pointer{CollectionHelper.IndexOf<object>(((PlotDesigner)this.Context.Instance).Config.Pointers, value)}";
    }
  }
}

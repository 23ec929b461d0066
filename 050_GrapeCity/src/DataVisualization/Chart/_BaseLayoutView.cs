/*
 * Base class for a chart layout view that sits inside an owning layout list view and wraps one
 * layout definition. Subclasses supply the data layout, selection, plot traversal, data slice
 * loading and disposal, while this class keeps the last laid-out rectangle and a lazily built
 * identifier. Layout goes through the public _layout entry point, which hands off to the
 * overridable _layoutContent, so an override must still record the rectangle. Plot area lookup and
 * identifier prefixes come from the owner view.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _BaseLayoutView<TOwnerView, TDefinition> : _BaseView<TOwnerView>, ILayoutView
    where TOwnerView : ILayoutListView
    where TDefinition : ILayoutDefinition
  {
    private string _identityContent;
    /// <summary>
    /// Starts as the shared read-only rectangle, so _rectangle returns a usable value before the
    /// first layout pass.
    /// </summary>
    private IRectangle _rect = Chart.Rect.ReadOnlyRect;
    protected readonly TDefinition _definition;
    public _BaseLayoutView(TOwnerView ownerView, TDefinition definition): base(ownerView)
    {
      this._definition = definition;
    }
    public abstract void dispose();
    /// <summary>
    /// Hashes the view's current position in the owner's layout view list, so two sibling views get
    /// different suffixes; the result depends on list order at the time of the call.
    /// </summary>
    protected string _createIdentityContent()
    {
      return _Util.HashCode("layout" + this._ownerView._getLayoutViews().indexOf(this).toString());
    }
    public abstract void _layoutData();
    public IRectangle _rectangle()
    {
      return this._rect;
    }
    protected void _updateRectangle(IRectangle value)
    {
      this._rect = value;
    }
    public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
    {
      this._layoutContent(render, rectangle, context);
    }
    /// <summary>
    /// Overrides should call this base version (or _updateRectangle) so that _rectangle reflects
    /// the area actually given during layout.
    /// </summary>
    protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
    {
      this._updateRectangle(rectangle);
    }
    public abstract bool _hasSelection();
    public ILayoutDefinition _getDefinition()
    {
      return this._definition;
    }
    public IPlotAreaView _getPlotAreaView()
    {
      return this._ownerView._getPlotAreaView();
    }
    public abstract void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context);
    public abstract List<IPlotsPaneModel> _plotsPaneViews();
    public string _id()
    {
      // The id is built once and cached, so moving the view within the owner's list later does not
      // change it.
      if (this._identityContent == null)
      {
        this._identityContent = this._ownerView._id() + this._createIdentityContent();
      }
      return this._identityContent;
    }
    /// <summary>
    /// Answers only for the layout, view model and model interface names; any other name gives
    /// null.
    /// </summary>
    public override IQueryInterface queryInterface(string name)
    {
      switch (name)
      {
        case "ILayoutView":
        case "ILayoutModel":
        case "IViewModel":
        case "IModel":
          return this;
      }
      return null;
    }
    public abstract List<IPlotView> _findAllPlotViews();
    public abstract ElementType type { get; }
    public abstract IViewModel parent { get; }
    public abstract void _loadDataSlices(IDataSlices dataSlices);
  }
}

/*
 * Gathers the legend views whose position is Floating into groups that share an equal legends
 * option, and wraps each group in a _FloatLegendListView owned by this layer. Layout, rendering
 * and disposal then pass over those list views in list order, while hit testing walks them
 * backwards. Rendering draws all of them inside one group whose region is the first list view's
 * container rectangle, and only on the layer's own z-level.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
  public class _FloatLegendLayerView : _BaseView<IPlotAreaView>, ILegendLayerView, IView, IQueryInterface, IDisposable
  {
    /// <summary>
    /// Holds one entry per distinct legends option, in order of that option's first appearance
    /// among the floating views.
    /// </summary>
    private readonly List<_FloatLegendListView> _listViews;
    public _FloatLegendLayerView(IPlotAreaView plotAreaView, List<ILegendView> legendViews)
      : base(plotAreaView)
    {
      var groups = new List<_LegendGroup>();
      foreach (var legendView in legendViews)
      {
        if (legendView._position() == Options.LegendPosition.Floating)
        {
          // A linear search over the existing groups uses the option comparer. A match appends the
          // view, keeping the input order within the group; otherwise a new group starts.
          var group = _Util.find(groups, c => _LegendsOptionEqualityComparer._legendsOptionEqualityComparer._equalsWith(c._legendsOption(), legendView._legendsOption()));
          if (group != null)
          {
            ArrayExtension.push<ILegendView>(group._legendViews(), new ILegendView[1] { legendView });
          }
          else
          {
            ArrayExtension.push<_LegendGroup>(groups, new _LegendGroup[1]
            {
              new _LegendGroup(legendView._legendsOption(), new List<ILegendView>()
              {
                legendView
              })
            });
          }
        }
      }
      var listViews = new List<_FloatLegendListView>();
      foreach (var group in groups)
      {
        ArrayExtension.push<_FloatLegendListView>(listViews, new _FloatLegendListView[1]
          {
            new _FloatLegendListView(this, group._legendViews(), group._legendsOption())
          });
      }
      this._listViews = listViews;
    }
    /// <summary>
    /// Flattens every group's views into one new list, group by group.
    /// </summary>
    public List<ILegendView> _getLegendViews()
    {
      var list = new List<ILegendView>();
      foreach (var listView in this._listViews)
        ArrayExtension.push<ILegendView>(list, ArrayExtension.toArray<ILegendView>(listView._legendViews()));
      return list;
    }
    public IRectangle _layout(IRender render, IRectangle rectangle, IRenderContext context)
    {
      // Every list view receives the same cloned rectangle, and that clone is what is returned, so
      // the caller's own rectangle object is not the one handed down.
      var result = rectangle.clone();
      var enumerator = this._listViews.GetEnumerator();
      while (enumerator.MoveNext())
      {
        var current = enumerator.Current;
        if (current != null)
          current._layout(render, result, context);
      }
      enumerator.Dispose();
      return result;
    }
    public override void _render(IRender render, IRenderContext context)
    {
      // Nothing is drawn outside this layer's z-level, or when there are no floating legends at
      // all.
      if (_zLevel != context._currentZLevel || this._listViews.Count <= 0)
        return;
      // The first list view's container rectangle serves as the drawing region for all list views,
      // and a zero or negative width or height skips drawing.
      var containerRect = ArrayExtension.@get<_FloatLegendListView>(this._listViews, 0)._containerRect();
      if (!(containerRect.width > 0d) || !(containerRect.height > 0d))
        return;
      render.drawGroup(null, RegionBuilder.defaultRegionBuilder.buildRectangleRegion(new double?(containerRect.left), new double?(containerRect.top), new double?(containerRect.width), new double?(containerRect.height)), null, new CallbackGroupContentDraw((render2) =>
      {
        var enumerator = this._listViews.GetEnumerator();
        while (enumerator.MoveNext())
        {
          var current = enumerator.Current;
          current._render(render2, context);
        }
        enumerator.Dispose();
      }));
    }
    public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
    {
      if (_zLevel != currentZLevel)
        return null;
      HitTestResult hitTestResult = null;
      // Iterates a reversed copy, so the last list view, drawn last and therefore on top, is
      // tested first; the first non-null hit is returned.
      foreach (var listView in ArrayExtension.reverse<_FloatLegendListView>(ArrayExtension.slice<_FloatLegendListView>(this._listViews)))
      {
        hitTestResult = listView != null ? listView._hitTest(point, currentZLevel, prediction) : null;
        if (hitTestResult != null)
          return hitTestResult;
      }
      return null;
      
    }
    public override IQueryInterface queryInterface(string name)
    {
      // Only the exact name "ILegendLayerView" resolves to this object; any other name gives null.
      return name == "ILegendLayerView" ? this : null;
    }

    public IPlotAreaView _getPlotAreaView()
    {
      return this._ownerView;
    }

    public void dispose()
    {
      var enumerator = this._listViews.GetEnumerator();
      while (enumerator.MoveNext())
      {
        var current = enumerator.Current;
        if (current != null)
          current.dispose();
      }
      enumerator.Dispose();
    }
  }
}

/*
 * Lays out a radial Sankey plot by placing every node around the polar centre and then asking each
 * flow view to lay itself out. Each node's angular width is its weight times one per-weight angle.
 * Nodes are placed end to end from the start angle, separated by a fixed gap. Edges are laid out
 * after the nodes.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _SankeyRadialPlotViewLayouter
  {
    public static readonly _SankeyRadialPlotViewLayouter _defaultLayouter = new _SankeyRadialPlotViewLayouter();

    public void _layout(IRender render, IRectangle rectangle, IRenderContext context, ISankeyRadialPlotView plotView)
    {
      // Without a centre, neither nodes nor edges are laid out.
      if (plotView._sankeyCoordinateSystemView()._getCenter() == null) return;

      this._layoutNodes(plotView);
      this._layoutEdges(render, rectangle, context, plotView);
    }

    /// <summary>
    /// Returns the angle per unit of weight. With no sweep or a full circle, there is also a gap
    /// after the last node, so Count gaps are taken off; for example, 4 nodes, gap 0.1 and total
    /// weight 10 give (2π − 0.4) / 10 ≈ 0.588. A partial sweep takes off only Count − 1 gaps. A
    /// total weight of zero yields 0.
    /// </summary>
    private double _layoutNodes(List<ISankeyRadialNodeView> nodeViews, double nodeGap, double? sweep)
    {
      var totalWeight = ArrayExtension.reduce<double, ISankeyRadialNodeView>(nodeViews, (a, b) => a + b._weight(), 0d);
      if (totalWeight == 0) return 0;
      if (sweep == null || sweep >= _Utility._PI2) return (_Utility._PI2 - (nodeViews.Count * nodeGap)) / totalWeight;

      return ((sweep.Value - ((nodeViews.Count - 1) * nodeGap))) / totalWeight;
    }

    private double _nodeHeightInRadius(ISankeyRadialPlotDefinition dataModel)
    {
      return dataModel._nodeHeightInPercentageOfRadius;
    }

    private double _nodeGap(ISankeyRadialPlotDefinition dataModel)
    {
      return dataModel._nodeGapInRadian;
    }

    private void _layoutNodes(ISankeyRadialPlotView plotView)
    {
      var radius = plotView._sankeyCoordinateSystemView()._getRadius();
      var dataModel = plotView._sankeyPlotDefinition();
      var nodeGap = this._nodeGap(dataModel);
      var h = radius * this._nodeHeightInRadius(dataModel);
      var startRadian = _Util.degree2Rad(dataModel._plotOption.config.startAngle);
      var sweepRadian = this._getSweep(dataModel._plotOption.config.sweep);
      var w = this._layoutNodes(plotView._nodeViews, nodeGap, sweepRadian);
      var nodeViews = plotView._nodeViews;
      // A negative width means the gaps alone exceed the sweep. Nodes then get zero width and the
      // sweep is shared out as equal gaps.
      if (w < 0)
      {
        w = 0;
        nodeGap = sweepRadian / nodeViews.Count;
      }
      var r = new _PolarCoordinateValue(radius, startRadian);
      foreach (var node in nodeViews)
      {
        node._setLocation(r.clone());
        node._setHeightInRadius(h);
        node._setWidthInRadian(w * node._weight());
        // The stored location is moved from the node's start edge to its angular midpoint.
        node._getLocation()._radian += node._getWidthInRadian() / 2;
        r._radian += node._getWidthInRadian() + nodeGap;
      }
    }

    /// <summary>
    /// Sweeps of 360 degrees or more are clamped to exactly 2π.
    /// </summary>
    private double _getSweep(double sweep)
    {
      if (sweep >= 360)
      {
        return _Utility._PI2;
      }
      return _Util.degree2Rad(sweep);
    }

    private void _layoutEdges(IRender render, IRectangle rectangle, IRenderContext context, ISankeyRadialPlotView plotView)
    {
      foreach (var g in plotView._flowViews)
      {
        g._layout(render, rectangle, context);
      }
    }
  }
}

/*
 * Works out where a flow ribbon in a radial Sankey plot attaches to its source and target nodes,
 * and how wide it is in radians. Each end point starts at the node's location, sits on the inner
 * edge of the node band, and is moved back to the node's starting side. It is then advanced past
 * the widths of the flows that come before this one in that node's flow order. The flow orders and
 * the radians-per-weight unit are computed on first use and cached for the life of the instance,
 * so they reflect the plot as it was at that moment.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System;
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.TypeScript;
  public class _SankeyRadialFlowViewLayouter
    : ISankeyRadialFlowViewLayouter
  {
    private ISankeyRadialNodeView sourceNode;
    private ISankeyRadialNodeView targetNode;
    /// <summary>
    /// Stays null until GetRadianPerWeight first computes it.
    /// </summary>
    private System.Nullable<double> radianPerWeight;
    /// <summary>
    /// Filled on first use by GetSourceFlows; the list order sets how flows stack along the source
    /// node.
    /// </summary>
    private System.Collections.Generic.List<ISankeyRadialFlowView> sourceFlows;
    private System.Collections.Generic.List<ISankeyRadialFlowView> targetFlows;
    public _SankeyRadialFlowViewLayouter(ISankeyRadialNodeView sourceNode, ISankeyRadialNodeView targetNode)
    {
      this.sourceNode = sourceNode;
      this.targetNode = targetNode;
      this.radianPerWeight = default(System.Nullable<double>);
      this.sourceFlows = null;
      this.targetFlows = null;
    }

    public IPolarCoordinateValue _getStartCoordinateValue(ISankeyRadialFlowView flowView)
    {
      return this.GetCoordinateValue(flowView, flowView._source, this.GetSourceFlows());
    }

    public IPolarCoordinateValue _getEndCoordinateValue(ISankeyRadialFlowView flowView)
    {
      return this.GetCoordinateValue(flowView, flowView._target, this.GetTargetFlows());
    }

    /// <summary>
    /// A flow whose source and target are the same node gets double width. With weight 3 and unit
    /// 0.1 that is 0.6 radians instead of 0.3.
    /// </summary>
    public double _getCurveWidthInRadian(ISankeyRadialFlowView flowView)
    {
      double unit = this.GetRadianPerWeight();
      if (flowView._source == flowView._target)
      {
        return flowView._getShowWeight() * 2d * unit;
      }
      else
      {
        return flowView._getShowWeight() * unit;
      }
    }

    private GrapeCity.DataVisualization.Chart.IPolarCoordinateValue GetCoordinateValue(GrapeCity.DataVisualization.Chart.ISankeyRadialFlowView flowView, GrapeCity.DataVisualization.Chart.ISankeyRadialNodeView nodeView, System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISankeyRadialFlowView> flows)
    {
      GrapeCity.DataVisualization.Chart.IPolarCoordinateValue coordinate;
      coordinate = nodeView._getLocation().clone();
      // Plot radius minus node height puts the point on the node's inner edge.
      coordinate._radius = nodeView._sankeyPlotView()._sankeyCoordinateSystemView()._getRadius() - nodeView._getHeightInRadius();
      // Moves from the node's location by half its width toward smaller radians.
      coordinate._radian -= nodeView._getWidthInRadian() / 2d;
      // If the flow is not in this node's list, the result is null.
      int flowIndex = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(flows, flowView);
      if (flowIndex < 0)
      {
        return null;
      }

      // Each earlier flow adds its full width and this flow adds half, which lands on the centre
      // of its slot. Earlier widths 0.2 and 0.3 with this flow at 0.4 give 0.2 + 0.3 + 0.2 = 0.7.
      for (int index = 0; index <= flowIndex; index++)
      {
        if (index == flowIndex)
        {
          coordinate._radian += _getCurveWidthInRadian(flows[index]) / 2d;
        }
        else
        {
          coordinate._radian += _getCurveWidthInRadian(flows[index]);
        }
      }

      return coordinate;
    }

    private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISankeyRadialFlowView> GetSourceFlows()
    {
      if (this.sourceFlows == null)
      {
        this.sourceFlows = this.CollectFlows(sourceNode);
      }

      return this.sourceFlows;
    }

    private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISankeyRadialFlowView> GetTargetFlows()
    {
      if (this.targetFlows == null)
      {
        this.targetFlows = this.CollectFlows(targetNode);
      }

      return this.targetFlows;
    }

    private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISankeyRadialFlowView> CollectFlows(GrapeCity.DataVisualization.Chart.ISankeyRadialNodeView nodeView)
    {
      // Nodes are matched by _value rather than by reference.
      GrapeCity.DataVisualization.Options.DataValueType nodeValue = nodeView._value;
      System.Collections.Generic.List<ISankeyRadialFlowView> collectedFlows = new System.Collections.Generic.List<ISankeyRadialFlowView>();
      System.Collections.Generic.List<ISankeyRadialNodeView> nodeViews = nodeView._sankeyPlotView()._nodeViews;
      int nodeIndex = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(nodeViews, nodeView);
      // Visits this node and the nodes before it, nearest first, then the later nodes starting
      // from the last. For [A, B, C, D] and node B the order is B, A, D, C.
      foreach (GrapeCity.DataVisualization.Chart.ISankeyRadialNodeView currentNode in ArrayExtension.concat(ArrayExtension.reverse(ArrayExtension.slice(nodeViews, 0, nodeIndex + 1)), ArrayExtension.reverse(ArrayExtension.slice(nodeViews, nodeIndex + 1))))
      {
        System.Collections.Generic.List<ISankeyRadialFlowView> outcomes = currentNode._outcomes;
        ArrayExtension.forEach(outcomes, (ISankeyRadialFlowView flow) =>
        {
          if (flow._target._value == nodeValue)
          {
            // Skips duplicates, so a flow found from both of its ends is listed once.
            if (ArrayExtension.indexOf(collectedFlows, flow) < 0)
            {
              ArrayExtension.push(collectedFlows, flow);
            }
          }
        });
        System.Collections.Generic.List<ISankeyRadialFlowView> incomes = currentNode._incomes;
        ArrayExtension.forEach(incomes, (ISankeyRadialFlowView flow) =>
        {
          if (flow._source._value == nodeValue)
          {
            if (ArrayExtension.indexOf(collectedFlows, flow) < 0)
            {
              ArrayExtension.push(collectedFlows, flow);
            }
          }
        });
      }

      return collectedFlows;
    }

    private double GetRadianPerWeight()
    {
      if (!this.radianPerWeight.HasValue)
      {
        GrapeCity.DataVisualization.Chart.ISankeyRadialPlotView plotView;
        plotView = sourceNode._sankeyPlotView();
        // The sweep option is in degrees; 360 or more means a full circle.
        double sweep = this.ToSweepRadian(plotView._sankeyPlotDefinition()._plotOption.config.sweep);
        this.radianPerWeight = new System.Nullable<double>(this.CalculateRadianPerWeight(plotView, new System.Nullable<double>(sweep)));
      }

      return (double) this.radianPerWeight.Value;
    }

    private double CalculateRadianPerWeight(GrapeCity.DataVisualization.Chart.ISankeyRadialPlotView plotView, System.Nullable<double> sweep)
    {
      System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISankeyRadialNodeView> nodeViews;
      nodeViews = plotView._nodeViews;
      double nodeGap = this.GetNodeGap(plotView);
      double totalWeight = GrapeCity.DataVisualization.TypeScript.ArrayExtension.reduce<double, ISankeyRadialNodeView>(nodeViews, (double sum, ISankeyRadialNodeView node) => sum + node._weight(), 0d);
      // If every node has zero weight, the unit is 0 and all flows get zero width.
      if (totalWeight == 0d)
      {
        return 0d;
      }

      double result;
      // A partial sweep leaves count − 1 gaps, while a full circle wraps around and needs one gap
      // per node. For a full circle with 4 nodes, gap 0.1 and total weight 20, the unit is (2π −
      // 0.4) / 20 ≈ 0.294.
      if (sweep.HasValue && !(sweep.Value >= _Utility._PI2))
      {
        result = ((double) sweep.Value - (nodeViews.Count - 1) * nodeGap) / totalWeight;
      }
      else
      {
        result = (_Utility._PI2 - nodeViews.Count * nodeGap) / totalWeight;
      }

      // If the gaps use up the whole sweep, the unit is clamped to 0 rather than going negative.
      if (result <= 0d)
      {
        return 0d;
      }

      return result;
    }

    private double GetNodeGap(GrapeCity.DataVisualization.Chart.ISankeyRadialPlotView plotView)
    {
      return plotView._sankeyPlotDefinition()._nodeGapInRadian;
    }

    private double ToSweepRadian(double degree)
    {
      if (degree >= 360)
      {
        return _Utility._PI2;
      }

      return _Util.degree2Rad(degree);
    }
  }
}

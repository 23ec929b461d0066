/*
 * Supplies several helpers for chart plots. A Cartesian bar layout marks negative-valued points as
 * filtered before running the shared bar layout. Two comparers order Sankey views: selected views
 * sort after unselected ones, then nodes and flows sort by index. An optional hover comparer can
 * be placed ahead of them. Two builders make label views only for radial or XY Sankey nodes, a
 * depth-first search reports whether a directed graph has no cycles, and an indexed group of XY
 * node views can sum their weights.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

class CartesianBarPlotLayout : _BarPlotLayout
{
    /// <summary>
    /// Filter flags are set before the base layout runs, so that layout already sees them.
    /// </summary>
    public override void _layout(ICartesianPlotView plotView)
    {
        this._filterNegativePoints(plotView);
        base._layout(plotView);
    }

    private void _filterNegativePoints(ICartesianPlotView plotView)
    {
        foreach (ICartesianGroupView cartesianGroupView in plotView._getCartesianGroupViews())
        {
            foreach (ICartesianSeriesView cartesianSeriesView in cartesianGroupView._getCartesianSeriesViews())
            {
                foreach (ICartesianPointView rowPointView in cartesianSeriesView._getCartesianPointViews())
                {
                    double? value = rowPointView._value();
                    // Points with no value stay unfiltered, and so do points equal to zero. A
                    // value of -0.5 is filtered.
                    if (value.HasValue && value.Value < 0.0)
                        rowPointView._setFilter(true);
                }
            }
        }
    }
}

/// <summary>
/// Chains comparers in order. A later comparer only breaks ties left by the earlier ones.
/// </summary>
class CompositeViewComparer2 : GrapeCity.DataVisualization.Chart.IComparer<IView>
{
    private readonly List<GrapeCity.DataVisualization.Chart.IComparer<IView>> _pointComparers;

    public CompositeViewComparer2(ISankeyPlotDefinition plotDefinition)
    {
        this._pointComparers = new List<GrapeCity.DataVisualization.Chart.IComparer<IView>>();
        // The hover comparer is optional. When present it goes first, so it outranks the Sankey
        // comparer added after it.
        GrapeCity.DataVisualization.Chart.IComparer<IView> hoverBehaviorComparer = plotDefinition._hoverBehaviorPolicy._visualViewOrderComparer;
        if (hoverBehaviorComparer != null)
            ArrayExtension.push<GrapeCity.DataVisualization.Chart.IComparer<IView>>(this._pointComparers, new GrapeCity.DataVisualization.Chart.IComparer<IView>[1]
          {
            hoverBehaviorComparer
          });
        ArrayExtension.push<GrapeCity.DataVisualization.Chart.IComparer<IView>>(this._pointComparers, new GrapeCity.DataVisualization.Chart.IComparer<IView>[1]
      {
        (GrapeCity.DataVisualization.Chart.IComparer<IView>) new SankeyViewComparer()
      });
    }

    /// <summary>
    /// Returns the first nonzero result from the chain, or 0 when every comparer reports a tie.
    /// </summary>
    public double _compare(IView a, IView b)
    {
        foreach (GrapeCity.DataVisualization.Chart.IComparer<IView> comparer in this._pointComparers)
        {
            double result = comparer._compare(a, b);
            if (result != 0.0)
                return result;
        }
        return 0.0;
    }
}

class SankeyViewComparer : GrapeCity.DataVisualization.Chart.IComparer<IView>
{
    public double _compare(IView a, IView b)
    {
        int result = 0;
        result = this._compareSelection(a, b);
        if (result != 0)
            return result;
        result = this._compareIndex(a, b);
        return result;
    }

    /// <summary>
    /// A selected view sorts after an unselected one: selected a with unselected b gives 1, and the
    /// reverse gives -1. Two selected views, or two unselected ones, give 0.
    /// </summary>
    private int _compareSelection(IView a, IView b)
    {
        if (this._isSelected(a))
            return !this._isSelected(b) ? 1 : 0;
        if (this._isSelected(b))
            return -1;
        return 0;
    }

    /// <summary>
    /// Views of the same kind compare by index difference, so node 5 against node 2 gives 3. When
    /// the kinds differ, a node sorts after anything else. Every other mix gives -1.
    /// </summary>
    private int _compareIndex(IView a, IView b)
    {
        if (a is ISankeyNodeView && b is ISankeyNodeView)
            return ((ISankeyNodeView)a)._getIndex() - ((ISankeyNodeView)b)._getIndex();
        if (a is ISankeyFlowView && b is ISankeyFlowView)
            return ((ISankeyFlowView)a)._getIndex() - ((ISankeyFlowView)b)._getIndex();
        if (a is ISankeyNodeView)
            return 1;
        return -1;
    }

    private bool _isSelected(IView view)
    {
        // Views that cannot be selected count as unselected.
        if (view is ISelectingView)
            return ((ISelectingView)view)._isSelected();
        return false;
    }
}

class SankeyRadialNodeLabelViewBuilder : ISankeyNodeLabelViewBuilder
{
    /// <summary>
    /// Any node view that is not radial gets null instead of a label view.
    /// </summary>
    public ISankeyNodeLabelView _buildNodeLabelView(ISankeyNodeView nodeView, string label, IPlotConfigTextOption textOption)
    {
        if (nodeView is ISankeyRadialNodeView)
            return (ISankeyNodeLabelView)new _SankeyRadialNodeLabelView((ISankeyRadialNodeView)nodeView, label, textOption);
        return (ISankeyNodeLabelView)null;
    }
}

class SankeyXyNodeLabelViewBuilder : ISankeyNodeLabelViewBuilder
{
    public ISankeyNodeLabelView _buildNodeLabelView(ISankeyNodeView nodeView, string label, IPlotConfigTextOption textOption)
    {
        if (nodeView is ISankeyXyNodeView)
            return (ISankeyNodeLabelView)new _SankeyXyNodeLabelView((ISankeyXyNodeView)nodeView, label, textOption);
        return (ISankeyNodeLabelView)null;
    }
}

/// <summary>
/// Uses three marks: 0 is unvisited, 1 is on the current search path, and 2 is finished.
/// </summary>
class ReachabilityGraph
{
    private readonly int _nodeCount;
    private List<List<int>> _edges;
    private bool _isAcyclic;

    public ReachabilityGraph(int nodeCount)
    {
        this._nodeCount = nodeCount;
        this._edges = new List<List<int>>();
        int index = 0;
        while (index < nodeCount)
        {
            ArrayExtension.push<List<int>>(this._edges, new List<int>[1] { new List<int>() });
            ++index;
        }
        // Starts true, and only _visit can clear it. Nothing resets it, so once a cycle is found,
        // later Run calls keep returning false.
        this._isAcyclic = true;
    }

    public void AddEdge(int v, int w)
    {
        // Adds a directed edge from v to w. Both must be below the node count for Run to index
        // them.
        ArrayExtension.push<int>(ArrayExtension.get<List<int>>(this._edges, v), new int[1] { w });
    }

    public bool Run()
    {
        // The mark list is sized to the node count, and then every mark is reset to 0.
        List<int> markedNodes = ArrayExtension.initialize<int>(new List<int>(), this._nodeCount);
        this._fill(markedNodes, 0);
        int index = 0;
        // Stops scanning start nodes as soon as a cycle is found.
        while (this._isAcyclic && index < this._nodeCount)
        {
            if (ArrayExtension.get<int>(markedNodes, index) == 0)
                this._visit(index, markedNodes);
            ++index;
        }
        return this._isAcyclic;
    }

    private void _visit(int node, List<int> markedNodes)
    {
        ArrayExtension.set<int>(markedNodes, node, 1);
        foreach (int index in ArrayExtension.get<List<int>>(this._edges, node))
        {
            if (ArrayExtension.get<int>(markedNodes, index) == 0)
            {
                this._visit(index, markedNodes);
                if (!this._isAcyclic)
                    return;
            }
            else if (ArrayExtension.get<int>(markedNodes, index) == 1)
            {
                this._isAcyclic = false;
                return;
            }
        }
        // A node is marked 2 only after all its edges are explored. Later paths that reach it are
        // not treated as cycles.
        ArrayExtension.set<int>(markedNodes, node, 2);
    }

    private void _fill(List<int> markedNodes, int value)
    {
        int index = 0;
        while (index < markedNodes.Count)
        {
            ArrayExtension.set<int>(markedNodes, index, value);
            ++index;
        }
    }
}

/// <summary>
/// Holds XY node views together with an index that can be changed after construction.
/// </summary>
class SankeyXyNodeCollection
{
    private List<GrapeCity.DataVisualization.Chart.ISankeyXyNodeView> _nodes;
    private int _index;

    public SankeyXyNodeCollection(int index)
    {
        this.Nodes = new List<GrapeCity.DataVisualization.Chart.ISankeyXyNodeView>();
        this.Index = index;
    }

    public List<GrapeCity.DataVisualization.Chart.ISankeyXyNodeView> Nodes
    {
        get { return this._nodes; }
        private set { this._nodes = value; }
    }

    public int Index
    {
        get { return this._index; }
        set { this._index = value; }
    }

    /// <summary>
    /// Adds up each node's _weight, so an empty collection gives 0.
    /// </summary>
    public double TotalWeight()
    {
        double num = 0.0;
        foreach (GrapeCity.DataVisualization.Chart.ISankeyXyNodeView current in this.Nodes)
        {
            num += current._weight();
        }
        return num;
    }
}

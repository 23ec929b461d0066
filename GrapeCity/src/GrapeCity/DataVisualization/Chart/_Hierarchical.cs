/*
 * Models the nodes of a hierarchical chart's data tree. Each _HierarchicalPointDataModel points to
 * a parent, and the chain of parents ends at a _RootHierarchicalPointDataModel that holds the plot
 * model. A child node finds its path, depth, root and three percentages by recursing up through
 * its parents. The root answers these with fixed values: an empty path, depth 0 and percentages of
 * 1. Both the value definition identifier and the point style are read through the root's plot.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalPointDataModel : _BaseHierarchicalPointDataModel, IHierarchicalPointDataModel
    {
        /// <summary>
        /// Filled on the first _path call and then returned as the same list on later calls, so a
        /// parent path or key that changes afterwards is not picked up.
        /// </summary>
        private List<string> _pathCache;
        public override List<string> _path()
        {
            if (this._pathCache == null)
            {
                List<string> path = new List<string>();
                // The parent's path is copied in first, recursing up to the root, whose empty list
                // ends the recursion.
                ArrayExtension.push(path, ArrayExtension.toArray(this.parent._path()));
                // The key is appended last; e.g. parent path ["A"] with key "B" gives ["A", "B"],
                // and a null key gives ["A", "null"].
                ArrayExtension.push(path, new string[] { this.key == null ? "null" : this.key.toString() });
                this._pathCache = path;
            }

            return this._pathCache;
        }

        public override string _valueDefinition()
        {
            return this._root()._plot()._hierarchicalPlotDefinition()._valueDefinition()._getIdentifier();
        }

        /// <summary>
        /// Adds one level per parent step until the root's fixed 0, so a root's child is at depth 1
        /// and its child at depth 2.
        /// </summary>
        public override int _depth()
        {
            return this._getParent()._depth() + 1;
        }

        public IBaseHierarchicalPointDataModel _getParent()
        {
            return this.parent;
        }

        /// <summary>
        /// Climbs through parents recursively until a root is met; if a parent is neither a child
        /// node nor a root, the result is null.
        /// </summary>
        public override IRootHierarchicalPointDataModel _root()
        {
            IBaseHierarchicalPointDataModel queue = this._getParent();
            if (!(queue is _HierarchicalPointDataModel))
            {
                if (queue is _RootHierarchicalPointDataModel)
                {
                    return queue as _RootHierarchicalPointDataModel;
                }

                return null;
            }

            return (queue as _HierarchicalPointDataModel)._root();
        }

        /// <summary>
        /// Share of the parent's value, where a null value on either side counts as 0. Because the
        /// division is in doubles, a zero parent value gives infinity or NaN rather than an
        /// exception, and Math.abs turns negative ratios positive.
        /// </summary>
        public override double _percentageDetail()
        {
            return Math.abs((this._value() ?? 0d) / (this._getParent()._value() ?? 0d));
        }

        /// <summary>
        /// Divides by the root's _levelValue for this node's depth, so all nodes on one level share
        /// the same denominator.
        /// </summary>
        public override double _percentageLevel()
        {
            return Math.abs((this._value() ?? 0d) / this._root()._levelValue(this._depth()));
        }

        /// <summary>
        /// Share of the whole plot, measured against the root's own value with the same null-as-0
        /// rule.
        /// </summary>
        public override double _percentagePlot()
        {
            return Math.abs((this._value() ?? 0d) / (this._root()._value() ?? 0d));
        }

        public _HierarchicalPointDataModel(
            string name,
            IBaseHierarchicalPointDataModel parent,
            IAggregateValueEncodingDefinition valueDefinition,
            IDataSlices dataSlices,
            IDimensionValue dimensionValue,
            IDimensionValue yValue)
            : base(name, parent, valueDefinition, dataSlices, dimensionValue, yValue)
        {
        }
    }

    public class _RootHierarchicalPointDataModel : _BaseHierarchicalPointDataModel, IRootHierarchicalPointDataModel
    {
        private readonly IHierarchicalPlotDataModel _plotModel;
        public _RootHierarchicalPointDataModel(
            IHierarchicalPlotDataModel plot,
            string name,
            IBaseHierarchicalPointDataModel parent,
            IAggregateValueEncodingDefinition valueDefinition,
            IDataSlices dataSlices,
            IDimensionValue dimensionValue,
            IDimensionValue yValue)
            : base(
                  name,
                  parent,
                  valueDefinition,
                  dataSlices,
                  dimensionValue,
                  yValue)
        {
            this._plotModel = plot;
        }

        /// <summary>
        /// The root adds no key, so every child path starts from this empty list; a new list is
        /// built on each call.
        /// </summary>
        public  override List<string> _path()
        {
            return new List<string>();
        }

        public override string _valueDefinition()
        {
            return this._plot()._hierarchicalPlotDefinition()._valueDefinition()._getIdentifier();
        }

        public override int _depth()
        {
            return 0;
        }

        /// <summary>
        /// The root stands for the whole tree, so each share it reports is fixed at 1.
        /// </summary>
        public override double _percentageDetail()
        {
            return 1;
        }

        public override double _percentageLevel()
        {
            return 1;
        }

        public override double _percentagePlot()
        {
            return 1;
        }

        public override IRootHierarchicalPointDataModel _root()
        {
            return this;
        }

        public IHierarchicalPlotDataModel _plot()
        {
            return this._plotModel;
        }

        private IDataPointStyleOption _styleCache;

        /// <summary>
        /// Built on first use by passing the plot definition's configured style to _cloneOf, then
        /// reused on later calls.
        /// </summary>
        public IDataPointStyleOption _style()
        {
            if (this._styleCache == null)
            {
                this._styleCache = _DataPointStyleOptionCloneMaker._dataPointStyleOptionCloneMaker._cloneOf(this._plot()._definition()._plotConfigOption.style);
            }

            return this._styleCache;
        }
    }
}

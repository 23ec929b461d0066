/*
 * Models a non-root node in a hierarchical chart's point tree. Each node finds its depth and root
 * by walking parent links up to a _RootHierarchicalPointDataModel, which ends the recursion with
 * depth 0 and itself as root. The node's share of its parent, of its level and of the whole plot
 * is computed from these links. Its path is built on first use and then cached.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalPointDataModel : _BaseHierarchicalPointDataModel, IHierarchicalPointDataModel
    {
        private List<string> _pathCache;

        /// <summary>
        /// The path is the parent's path plus this node's key, so a node with key "B" under parent
        /// path ["A"] gets ["A", "B"]. A null key is written as the string "null". The path is
        /// built once and reused on every later call.
        /// </summary>
        public override List<string> _path()
        {
            if (this._pathCache == null)
            {
                var path = new List<string>();
                TypeScript.ArrayExtension.push(path, TypeScript.ArrayExtension.toArray(parent._path()));
                TypeScript.ArrayExtension.push(path, new[] { key == null ? "null" : key.toString() });
                this._pathCache = path;
            }
            return this._pathCache;
        }

        public override string _valueDefinition()
        {
            return _root()._plot()._hierarchicalPlotDefinition()._valueDefinition()._getIdentifier();
        }

        /// <summary>
        /// Because the root returns 0, a child of the root has depth 1 and its child has depth 2.
        /// </summary>
        public override int _depth()
        {
            return _getParent()._depth() + 1;
        }

        public IBaseHierarchicalPointDataModel _getParent()
        {
            return parent;
        }

        /// <summary>
        /// Returns null if the chain reaches a parent that is neither a hierarchical node nor a
        /// root.
        /// </summary>
        public override IRootHierarchicalPointDataModel _root()
        {
            var parent = _getParent();
            if (parent is _HierarchicalPointDataModel)
                return ((_HierarchicalPointDataModel)parent)._root();
            else if (parent is _RootHierarchicalPointDataModel)
                return (_RootHierarchicalPointDataModel)parent;
            return null;
        }

        /// <summary>
        /// A null value counts as 0, and so does a parent value that is not a double. For example,
        /// a value of 30 under a parent value of 120 gives 0.25.
        /// </summary>
        public override double _percentageDetail()
        {
            return TypeScript.Math.abs((_value() ?? default(double)) / (_getParent()._value() as double? ?? default(double)));
        }

        public override double _percentageLevel()
        {
            // The divisor is the root's level value for this node's depth.
            return TypeScript.Math.abs((_value() ?? default(double)) / _root()._levelValue(_depth()));
        }

        public override double _percentagePlot()
        {
            return TypeScript.Math.abs((_value() ?? default(double)) / (_root()._value() as double? ?? default(double)));
        }

        public _HierarchicalPointDataModel(string name, IBaseHierarchicalPointDataModel parent, IAggregateValueEncodingDefinition valueDefinition, IDataSlices dataSlices, IDimensionValue dimensionValue, IDimensionValue yValue) : base(name, parent, valueDefinition, dataSlices, dimensionValue, yValue)
        {
        }
    }
}

/*
 * Models the top of a hierarchical chart's point tree and links the tree to its plot model. It
 * fixes the base cases that child nodes recurse into: an empty path, depth 0, itself as root, and
 * 1 for each percentage. It also gives the tree a data point style, which is cloned once from the
 * plot's configured style and then reused.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RootHierarchicalPointDataModel : _BaseHierarchicalPointDataModel, IRootHierarchicalPointDataModel
    {
        private readonly IHierarchicalPlotDataModel _plotModel;
        private IDataPointStyleOption _styleCache;

        public _RootHierarchicalPointDataModel(IHierarchicalPlotDataModel plot, string name, IBaseHierarchicalPointDataModel parent, IAggregateValueEncodingDefinition valueDefinition, IDataSlices dataSlices, IDimensionValue dimensionValue, IDimensionValue yValue) : base(name, parent, valueDefinition, dataSlices, dimensionValue, yValue)
        {
            this._plotModel = plot;
        }

        /// <summary>
        /// Returns a new empty list on each call, which becomes the starting prefix of every child
        /// node's path.
        /// </summary>
        public override List<string> _path()
        {
            return new List<string>();
        }

        public override string _valueDefinition()
        {
            return _plot()._hierarchicalPlotDefinition()._valueDefinition()._getIdentifier();
        }

        public override int _depth()
        {
            return 0;
        }

        /// <summary>
        /// The root makes up the whole of its parent, level and plot, so each share is 1.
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
            return _plotModel;
        }

        /// <summary>
        /// The style is cloned from the plot configuration on first use and the cached clone is
        /// returned after that.
        /// </summary>
        public IDataPointStyleOption _style()
        {
            if (this._styleCache == null)
                this._styleCache = _DataPointStyleOptionCloneMaker._dataPointStyleOptionCloneMaker._cloneOf(_plot()._definition()._plotConfigOption.style);
            return this._styleCache;
        }
    }
}

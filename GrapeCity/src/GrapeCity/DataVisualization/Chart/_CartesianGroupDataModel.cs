/*
 * Data models for one group of a cartesian plot. `_DataModel` holds the data slices given at
 * construction. `_CartesianGroupDataModel` adds the plot, the x and y dimensions, their value
 * encoding definitions, and empty series and point lists that callers fill through the returned
 * references. `_CartesianMirrorGroupDataModel` adds a detail value, a direction flag and a
 * settable link to a partner mirror group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianGroupDataModel : _DataModel, ICartesianGroupDataModel, IDataModel, IQueryInterface {
        private readonly ICartesianPlotDataModel _plot;
        private List<ICartesianSeriesDataModel> _series;
        private readonly List<ICartesianPointDataModel> _pointList;
        private readonly IDimension __x;
        private readonly IDimension __y;
        private readonly IValueEncodingDefinition _yDefinition;
        private readonly IValueEncodingDefinition _xDefinition;
        /// <summary>
        /// The parameter `valueDefinition` becomes the y definition. Both lists start empty, and
        /// nothing shown here adds to them.
        /// </summary>
        public _CartesianGroupDataModel(ICartesianPlotDataModel plot, IDimension xDimension, IDimension yDimension, IValueEncodingDefinition xDefinition, IValueEncodingDefinition valueDefinition, IDataSlices dataSlices) : base(dataSlices) {
            this._plot = plot;
            this._series = new List<ICartesianSeriesDataModel>();
            this._pointList = new List<ICartesianPointDataModel>();
            this.__x = xDimension;
            this.__y = yDimension;
            this._xDefinition = xDefinition;
            this._yDefinition = valueDefinition;
        }
        public ICartesianPlotDataModel Plot() {
            return this._plot;
        }
        /// <summary>
        /// Returns the live list rather than a copy, so callers that add series change this model.
        /// </summary>
        public List<ICartesianSeriesDataModel> _seriesList() {
            return this._series;
        }
        /// <summary>
        /// Keeps only series whose `_filtered` is false. For example, with three series where only
        /// the middle one is filtered, the result holds the first and the third.
        /// </summary>
        public List<ICartesianSeriesDataModel> _filteredSeriesList() {
            return this._series.filter(s => !s._filtered);
        }
        public List<ICartesianPointDataModel> _points() {
            return this._pointList;
        }
        public IDimension X() {
            return this.__x;
        }
        public IDimension Y() {
            return this.__y;
        }
        public IValueEncodingDefinition _xValueDefinition() {
            return this._xDefinition;
        }
        public IValueEncodingDefinition _yValueDefinition() {
            return this._yDefinition;
        }


        /// <summary>
        /// Returns null for every name, so this model offers no extra interfaces through the query.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            return null;
        }

    }
    public class _CartesianMirrorGroupDataModel : _CartesianGroupDataModel, ICartesianMirrorGroupDataModel, ICartesianGroupDataModel, IDataModel, IQueryInterface {
        private readonly IDetailValue _mirrorSizeDefiner;
        private readonly bool _forwardDirection;
        private ICartesianMirrorGroupDataModel _mirrorGroupValue;
        public _CartesianMirrorGroupDataModel(ICartesianPlotDataModel plot, IDimension xDimension, IDimension yDimension, IValueEncodingDefinition xDefinition, IValueEncodingDefinition valueDefinition, IDataSlices dataSlices, IDetailValue mirrorDetailValue, bool isForwardDirection) : base(plot, xDimension, yDimension, xDefinition, valueDefinition, dataSlices) {
            // The partner link starts as null and is set later through the `_mirrorGroup` setter,
            // so readers must allow for null until the two groups are paired.
            this._mirrorGroup = null;
            this._mirrorSizeDefiner = mirrorDetailValue;
            this._forwardDirection = isForwardDirection;
        }
        public ICartesianMirrorGroupDataModel _mirrorGroup {
            get {
                return this._mirrorGroupValue;
            }
            set {
                this._mirrorGroupValue = value;
            }
        }
        public IDetailValue _mirrorDimension() {
            return this._mirrorSizeDefiner;
        }
        public bool _isForwardDirection() {
            return this._forwardDirection;
        }
    }
    public class _DataModel : IDataModel
    {
        private IDataSlices _dataSlicesValue;

        public _DataModel(IDataSlices dataSlices){
            // The setter of `_dataSlices` is private, and the shown code assigns it only here, so
            // the slices stay fixed after construction.
            this._dataSlices = dataSlices;
        }

        /// <summary>
        /// Passes through to the slices' `_items`. Code that uses it gets an obsolete warning at
        /// compile time.
        /// </summary>
        [Obsolete("The \"_items\" has been deprecated.")]
        public List<object> _items
        {
            get
            {
                return this._dataSlices._items;
            }
        }

        public IDataSlices _dataSlices
        {
            get
            {
                return this._dataSlicesValue;
            }
            private set
            {
                this._dataSlicesValue = value;
            }
        }
    }
}

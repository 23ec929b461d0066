/*
 * Places a polar coordinate system inside a layout rectangle and maps polar values to screen
 * points. During _layoutContent, a layout policy yields the plot rectangle. That policy comes from
 * the plot-area plugins, or is a default polar one. Half the rectangle's shorter side becomes the
 * radius and its centre the origin, both stored before base layout runs. _toPoint and
 * _adjustPolarCoordinateRadian shift angles by a quarter turn so radian zero points up, and
 * _normalizeRadian wraps angles into [0, _Utility._PI2).
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @hidden 
     */
    public class _PolarCoordinateSystemView<TDefinition> : _BaseCoordinateSystemView<ILayoutView, TDefinition, IPlotListView>, IPolarCoordinateSystemView
        where TDefinition : IPolarCoordinateSystemDefinition
    {
        /// <summary>
        /// Radius starts at zero and the centre at null, so _toPoint needs a completed layout
        /// before it can be called.
        /// </summary>
        public _PolarCoordinateSystemView(ILayoutView ownerView, TDefinition definition) : base(ownerView, definition)
        {
            this._radius = 0d;
            this._center = null;
        }

        protected override IPlotListView _createPlotListView()
        {
            return new _PlotListView<ICoordinateSystemView>(this);
        }

        ICoordinateSystemViewLayoutPolicy _getLayoutPolicy()
        {
            // The plugins are passed through an as-cast, so a plugins collection of another type
            // arrives as null. A null policy from the builder falls back to the default polar
            // policy below.
            var viewLayoutPolicy = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection()._coordinateSystemLayoutPolicy(
                 this,
                 this._definition._plotAreaOption.plugins as List<IConfigPluginOption>,
                 this._definition._pluginCollection);

            if (viewLayoutPolicy != null)
            {
                return viewLayoutPolicy;
            }

            return new _DefaultPolarCoordinateSystemViewLayoutPolicy();
        }
       
        public double _getRadius()
        {
            return this._radius;
        }

        public IPoint _getCenter()
        {
            return this._center;
        }

        public IPoint _toPoint(IPolarCoordinateValue polarCoordinateValue)
        {
            var r = polarCoordinateValue._radius;

            // Subtracting π/2 puts angle zero at the top, and with screen y growing downward,
            // positive angles turn clockwise: r=10, radian 0, centre (50,50) gives (50,40), while
            // radian π/2 gives (60,50).
            var radian = polarCoordinateValue._radian - Math.PI / 2;

            return new Point(r * Math.cos(radian) + this._center.x,
                r * Math.sin(radian) + this._center.y);
        }

        public IPolarCoordinateValue _adjustPolarCoordinateRadian(IPolarCoordinateValue polarCoordinateValue)
        {
            return new _PolarCoordinateValue(polarCoordinateValue._radius,
                polarCoordinateValue._radian - Math.PI / 2);
        }

        public double _normalizeRadian(double value)
        {
            // Adds or subtracts _Utility._PI2 once per pass until the value lies in [0,
            // _Utility._PI2), so -1 becomes _Utility._PI2 - 1. NaN fails both tests and is
            // returned unchanged.
            while (value < 0 || value >= _Utility._PI2)
            {
                switch (value < 0)
                {
                    case true:
                        value += _Utility._PI2;
                        break;
                }

                switch (value >= _Utility._PI2)
                {
                    case true:
                        value -= _Utility._PI2;
                        break;
                }
            }

            return value;
        }

        public void _setRadius(double value)
        {
            switch (this._radius != value)
            {
                case true:
                    {
                        this._radius = value;
                    }
                    break;
            }
        }

        public void _setCenter(IPoint value)
        {
            // Compared by reference, so an equal point held in a new object still replaces the
            // stored one.
            switch (this._center != value)
            {
                case true:
                    {
                        this._center = value;
                    }
                    break;
            }
        }

        double _radius;
        IPoint _center;

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._updateRectangle(rectangle);

            var rc = this._getLayoutPolicy()._layoutCoordinateSystem(render, rectangle, context, this)._plotLogicRect;

            // A 300×200 plot rectangle gives radius 100, so the circle fits the shorter side.
            this._radius = Math.Min(rc.width, rc.height) / 2;

            this._center = rc.center;

            // Radius and centre are set before base layout runs, so anything it triggers that
            // calls _toPoint or _getRadius sees this layout's values.
            base._layoutContent(render, rectangle, context);
        }
    }
}

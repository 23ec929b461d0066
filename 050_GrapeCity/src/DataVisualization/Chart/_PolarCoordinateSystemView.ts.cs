/*
 * Maps polar values (radius, radian) to points around the centre of the plot area for a polar
 * coordinate system view. During layout, _layoutContent asks a layout policy for the plot
 * rectangle and stores the radius and centre that _toPoint later reads. Because of this, point
 * conversion must happen only after a layout pass. Before that, _center is still null.
 */
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart {
    public class _PolarCoordinateSystemView<TDefinition> : _BaseCoordinateSystemView<ILayoutView, TDefinition, IPlotListView>, IPolarCoordinateSystemView, IPolarCoordinateSystemLayoutModel
        where TDefinition : IPolarCoordinateSystemDefinition {


        public _PolarCoordinateSystemView(ILayoutView ownerView, TDefinition definition) :
            base(ownerView, definition) {

            this._radius = 0;
            this._center = null;
        }

        /// <summary>
        /// Plots inside this system are held in a plot list view that has this view as its owner.
        /// </summary>
        protected override IPlotListView _createPlotListView() {
            return new _PlotListView<ICoordinateSystemView>(this);
        }

        /// <summary>
        /// Asks the default built-in builder collection for a policy matching the plot-area
        /// plugins. If it returns null, a default polar policy is used. A new policy is resolved on
        /// every layout.
        /// </summary>
        private ICoordinateSystemViewLayoutPolicy _layoutPolicy() {
            var plugins = this._definition._plotAreaOption.plugins;
            var pluginCollection = this._definition._pluginCollection;

            var layoutPolicy = _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection()
                ._coordinateSystemLayoutPolicy(this, plugins, pluginCollection);

            if (layoutPolicy != null) {
                return layoutPolicy;
            }

            return new _DefaultPolarCoordinateSystemViewLayoutPolicy();
        }


        private double _radius = 0;
        //actual plot area's radius.
        public double _getRadius() {
            return this._radius;
        }

        private IPoint _center = null;
        //actual plot area's center, in coordinate system's layer coordinate.
        public IPoint _getCenter() {
            return this._center;
        }

        // first transform is the point to the radian point that counter-clockwise radian is 0 and the default start offset is PI/2; secondly point radian still counter-clockwise radian of 0 but the default start offset is 0 of PI/2
        public IPoint _toPoint(IPolarCoordinateValue polarCoordinateValue) {
            var radius = polarCoordinateValue._radius;
            var radian = polarCoordinateValue._radian - Math.PI / 2;

            return new Point(radius * Math.cos(radian) + this._center.x, radius * Math.sin(radian) + this._center.y);
        }

        /// <summary>
        /// Applies the same -π/2 shift as _toPoint but returns a polar value instead of a point.
        /// The radius is unchanged.
        /// </summary>
        public IPolarCoordinateValue _adjustPolarCoordinateRadian(IPolarCoordinateValue polarCoordinateValue) {
            return new _PolarCoordinateValue(polarCoordinateValue._radius, polarCoordinateValue._radian - Math.PI / 2);
        }

        /// <summary>
        /// Adds or subtracts _Utility._PI2 repeatedly until the value lies in [0, _Utility._PI2). A
        /// value already in that range is returned unchanged.
        /// </summary>
        public double _normalizeRadian(double value) {
            while (value < 0 || value >= _Utility._PI2) {
                if (value < 0) {
                    value += _Utility._PI2;
                }
                else if (value >= _Utility._PI2) {
                    value -= _Utility._PI2;
                }
            }
            return value;
        }

        public void _setRadius(double value) {
            if (this._radius == value) {
                return;
            }
            this._radius = value;
        }

        /// <summary>
        /// The comparison is by reference, so an equal but different point object still replaces
        /// the stored one.
        /// </summary>
        public void _setCenter(IPoint value) {
            if (this._center == value) {
                return;
            }
            this._center = value;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
            this._updateRectangle(rectangle);

            // The policy receives this view and returns the logical plot rectangle, from which the
            // radius and centre are derived.
            var layout = this._layoutPolicy()._layoutCoordinateSystem(render, rectangle, context, this);

            var rect = layout._plotLogicRect;
            // The radius is half of Math.a applied to the rectangle's width and height.
            this._radius = Math.a(rect.width, rect.height) / 2;
            this._center = rect.center;

            // Radius and centre are stored before the base layout runs, so anything the base lays
            // out already sees the new values.
            base._layoutContent(render, rectangle, context);
        }
    }
}

/*
 * Lays out a radial Sankey coordinate system inside a given rectangle, and registers itself as a
 * plugin that serves as its own layout policy. It first measures the bare radial shape at a
 * nominal radius of 1000 to get an upper bound. It then binary-searches for a radius at which the
 * plots and their layout shapes fit the rectangle. Finally it centres a square of side twice that
 * radius, enlarging it for a configured inner minimum size or clamping it to a margin rectangle
 * held on the render context. The host reaches this plugin through queryInterface and
 * _buildCoordinateSystemViewLayoutPolicy, which both hand back the same instance.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Layout Plugin for SankeyRadialCoordinateSystem.
    /// </summary>
    public partial class _SankeyRadialCoordinateSystemLayoutPlugin : _BaseCoordinateSystemViewLayoutPolicy<ISankeyRadialCoordinateSystemView>, ICoordinateSystemViewLayoutPolicy, ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Plugin identity, read by the host through name, type and priority; the setters are
        /// private, so these values are fixed at construction.
        /// </summary>
        public _SankeyRadialCoordinateSystemLayoutPlugin()
        {
            name = "SankeyRadial";
            type = "CoordinateSystemLayout";
            priority = 0;
        }

        /// <summary>
        /// convert the view into the local view.
        /// </summary>
        protected override ISankeyRadialCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            if(view is ISankeyRadialCoordinateSystemView)
            {
                return view as ISankeyRadialCoordinateSystemView;
            }
            return null;
        }

        /// <summary>
        /// internal layout. 
        /// </summary>
        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(ISankeyRadialCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {

            IPoint centroid = new Point((rectangle.left + (rectangle.width / 2)), rectangle.top + (rectangle.height / 2));
            // Nominal radius used only to measure proportions; the real radius comes from the
            // search below.
            double newRadius = 1000;
            IRectangle newRectangle = rectangle.clone();
            IRectangle radialRectangle = _getRadialRectangle(coordinateSystemView, centroid, newRadius);
            // Largest radius at which the bare arcs fit, used as the search's upper bound.
            // Example: a 600 by 400 area and a full circle measuring 2000 by 2000 give min(0.3,
            // 0.2) * 1000 = 200.
            double scaleValue = Math.min(newRectangle.width / radialRectangle.width, newRectangle.height / radialRectangle.height) * newRadius;
            double scrollValue = 0;
            // Searches radii from 0 up to scaleValue. Element 0 is the chosen radius and element 1
            // the bounding rectangle of the radial shape plus all plot layout shapes at that
            // radius; element 1 is null when the search never ran.
            List<object> LayoutValues = this._getPlotsMarginRectangle(render, newRectangle, context, centroid, scrollValue, scaleValue, coordinateSystemView);
            newRadius = (double)LayoutValues[0];
            IRectangle plotsRectangle = (IRectangle)LayoutValues[1];

            // A null rectangle keeps the unshifted centre and the radius returned by the search.
            if (plotsRectangle != null)
            {
                centroid = new Point(centroid.x - plotsRectangle.left, centroid.y - plotsRectangle.top);
                var newWidth = 2 * newRadius;
                var newHeight = 2 * newRadius;
                // Square of side twice the radius, centred on the shifted centre; the steps below
                // may resize it and move the centre.
                IRectangle newNewRectangle = new Rect(centroid.x - newRadius, centroid.y - newRadius, newWidth, newHeight);

                var plotsMarginRectangle = context._plotsMarginRectangle;
                var innerMinSize = coordinateSystemView._getDefinition()._plotAreaOption.innerMinSize;

                // InnerMinSize
                if (innerMinSize != null && plotsMarginRectangle == null)
                {
                    // Applied only when the context carries no margin rectangle; it grows the
                    // square symmetrically up to the configured minimum width and height.
                    newNewRectangle = this._calculateFixedOuterPlotAreaRectangle(newNewRectangle, rectangle, innerMinSize);
                    if (newNewRectangle != null)
                    {
                        newWidth = newNewRectangle.right - newNewRectangle.left;
                        newHeight = newNewRectangle.bottom - newNewRectangle.top;
                        // The radius is half the shorter side, so both branches below put the
                        // centre in the middle of the rectangle. For a 400 by 300 rectangle the
                        // radius is 150 and the centre is at left + 200, top + 150.
                        newRadius = Math.min(newWidth, newHeight) * 0.5;
                        if (newWidth > newHeight)
                        {
                            centroid.x = newNewRectangle.left + newNewRectangle.width * 0.5;
                            centroid.y = newNewRectangle.top + newRadius;
                        }
                        else
                        {
                            centroid.x = newNewRectangle.left + newRadius;
                            centroid.y = newNewRectangle.top + newNewRectangle.height * 0.5;
                        }
                    }
                }

                if (plotsMarginRectangle != null)
                {
                    // Clamps the square's left and top to the margin and puts its right and bottom
                    // edges on the margin's, then derives radius and centre the same way as above.
                    _applyPlotsMarginRectangle(newNewRectangle, plotsMarginRectangle);
                    double computedWidth = newNewRectangle.right - newNewRectangle.left;
                    double computedHeight = newNewRectangle.bottom - newNewRectangle.top;
                    newRadius = Math.min(computedWidth, computedHeight) * 0.5;
                    if (computedWidth > computedHeight)
                    {
                        centroid.x = newNewRectangle.left + newNewRectangle.width * 0.5;
                        centroid.y = newNewRectangle.top + newRadius;
                    }
                    else
                    {
                        centroid.x = newNewRectangle.left + newRadius;
                        centroid.y = newNewRectangle.top + newNewRectangle.height * 0.5;
                    }
                    // Lays the plots out again at the final centre and radius so that their shapes
                    // match the returned geometry; the measured rectangle is not used here.
                    this._getPlotsMarginRectangle(render, newRectangle, context, centroid, newRadius, coordinateSystemView);
                }
                else
                {
                    // Lays out at the final radius and measures how far the combined bounds sit
                    // inside or outside the available rectangle on each side; the centre is then
                    // shifted to balance that space.
                    IRectangle marginRectangle = this._getPlotsMarginRectangle(render, newRectangle, context, centroid, newRadius, coordinateSystemView);
                    if (marginRectangle != null)
                    {
                        double offsetLeft = marginRectangle.left - newRectangle.left;
                        double offsetRight = marginRectangle.right - newRectangle.right;
                        double offsetTop = marginRectangle.top - newRectangle.top;
                        double offsetBottom = marginRectangle.bottom - newRectangle.bottom;
                        centroid = this._offsetScreenBoundaryCentroid(centroid, offsetLeft, offsetRight, offsetTop, offsetBottom);
                    }
                }
            }
            // The result is the square bounding the circle of the final radius around the final
            // centre; the second argument is always null.
            return new _CoordinateSystemLayoutResult(new Rect(centroid.x - newRadius, centroid.y - newRadius, newRadius * 2, newRadius * 2), null);
        }


        /// <summary>
        /// application of plot margin rectangle
        /// </summary>
        protected override void _applyPlotsMarginRectangle(IRectangle innerPlotAreaRectangle, IRectangle plotsMarginRectangle)
        {
            // Left and top only move inward. Both right-edge branches set the width so that the
            // right edge ends on the margin's right edge, which can grow the rectangle as well as
            // shrink it. The bottom edge follows the same rule against the margin's bottom.
            if (innerPlotAreaRectangle.left < plotsMarginRectangle.left)
            {
                innerPlotAreaRectangle.left = plotsMarginRectangle.left;
            }
            if (innerPlotAreaRectangle.right > plotsMarginRectangle.right)
            {
                innerPlotAreaRectangle.width = plotsMarginRectangle.right - innerPlotAreaRectangle.left;
            }
            else
            {
                innerPlotAreaRectangle.width += plotsMarginRectangle.right - innerPlotAreaRectangle.right;
            }
            if (innerPlotAreaRectangle.top < plotsMarginRectangle.top)
            {
                innerPlotAreaRectangle.top = plotsMarginRectangle.top;
            }
            if (innerPlotAreaRectangle.bottom > plotsMarginRectangle.bottom)
            {
                innerPlotAreaRectangle.height = plotsMarginRectangle.bottom - innerPlotAreaRectangle.top;
            }
            else
            {
                innerPlotAreaRectangle.height += plotsMarginRectangle.bottom - innerPlotAreaRectangle.bottom;
            }
        }

        /// <summary>
        /// Builds a layout policy.
        /// </summary>
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, IConfigPluginOption option)
        {
            // Any other definition type, or a "SankeyRadial" definition whose view lacks the
            // radial Sankey interface, yields null, so no policy is built from this plugin.
            switch (view._getDefinition()._type)
            {
                case "SankeyRadial":
                    {
                        if ((view is ISankeyRadialCoordinateSystemView))
                        {
                            return this;
                        }
                    }
                    break;
            }
            return null;
        }

        public string name
        {
            get;
            private set;
        }
        public string type
        {
            get;
            private set;
        }
        public double priority
        {
            get;
            private set;
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only the builder and plugin interface names return this instance; any other name,
            // including ICoordinateSystemViewLayoutPolicy, returns null.
            switch (name)
            {
                case "ICoordinateSystemViewLayoutPolicyBuilder":
                case "IPlugin":
                    {
                        return this;
                    }
            }
            return null;
        }
    }
}

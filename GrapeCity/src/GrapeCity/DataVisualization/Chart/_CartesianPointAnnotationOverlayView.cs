/*
 * Creates and finds point-anchored annotation items on a Cartesian plot. Building first runs the
 * base build, then resolves the definition's point path into point views. It pairs each Cartesian
 * point with the overlay group that shares its series' group, and creates one item per point,
 * choosing the shape from the overlay type string. Created items are not kept here: they are
 * gathered later by walking each point's own overlay item list and keeping only those owned by
 * this overlay.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointAnnotationOverlayView : _CartesianAnnotationOverlayView<ICartesianPlotView>, IBoxBounded, IQueryInterface
    {
        public _CartesianPointAnnotationOverlayView(ICartesianPlotView ownerView, IAnnotationOverlayDefinition definition)
            : base(ownerView, definition)
        {
        }

        /// <summary>
        /// Virtual so a subclass can route creation to its own factory; binding is skipped when the
        /// factory returns null for an unsupported type.
        /// </summary>
        protected virtual IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianPointView pointView, ICartesianOverlayGroupView overlayGroupView)
        {
            var overlayItemView = _createOverlayItemView(this, overlayGroupView, pointView);

            if (overlayItemView != null)
            {
                overlayItemView._bindPointView(pointView);
            }

            return overlayItemView;
        }

        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView groupView, ICartesianPointView pointView)
        {
            // Matching is exact and case-sensitive; any other type string, null included, falls to
            // the default branch, so no item is created for that point.
            switch (overlayView._type())
            {
                case "Path":
                    return new _CartesianPointPathAnnotationOverlayItemView(overlayView, groupView, pointView);
                case "Ellipse":
                    return new _CartesianPointEllipseAnnotationOverlayItemView(overlayView, groupView, pointView);
                case "Rectangle":
                    return new _CartesianPointRectangleAnnotationOverlayItemView(overlayView, groupView, pointView);
                case "Image":
                    return new _CartesianPointImageAnnotationOverlayItemView(overlayView, groupView, pointView);
                default:
                    return null;
            }
        }

        public override void _buildOverlayItemViews()
        {
            // The base build completes before any per-point items are created.
            base._buildOverlayItemViews();

            foreach (var el in _pointViews())
            {
                // Entries that are not Cartesian point views are skipped.
                if (el is ICartesianPointView)
                {
                    var pointView = el as ICartesianPointView;

                    var groupView = _getOverlayGroupView(pointView);

                    // The returned item is discarded here; it is reached later only through the
                    // point view's overlay item list.
                    _createOverlayItemView(pointView, groupView);
                }
            }
        }

        /// <summary>
        /// Returns the first group view whose Cartesian group is the same object as the point's
        /// series group, or null when none matches; that null is passed on to the item constructor.
        /// </summary>
        private ICartesianOverlayGroupView _getOverlayGroupView(ICartesianPointView pointView)
        {
            foreach (var el in _getGroupViews())
            {
                if (el._getCartesianGroupView() == pointView._getCartesianSeriesView()._getCartesianGroupView())
                {
                    return el;
                }
            }

            return null;
        }

        /// <summary>
        /// Yields null both for items owned by another overlay and for owned items that are not of
        /// the concrete Xy coordinate item class.
        /// </summary>
        protected IXyCoordinateValueCartesianAnnotationOverlayItemView _isChild(IOverlayItemView overlayItemView)
        {
            if (overlayItemView._getOverlayView() == this)
            {
                return overlayItemView as _XyCoordinateValueCartesianAnnotationOverlayItemView;
            }

            return null;
        }

        public override List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews()
        {
            var elements = new List<IAnnotationOverlayItemView>();

            foreach (var el in _pointViews())
            {
                if(el is ICartesianPointView)
                {
                    foreach (var _el in (el as ICartesianPointView)._overlayItemViews())
                    {
                        var element = _isChild(_el);

                        if (element != null)
                        {
                            elements.push(element);
                        }
                    }
                }
            }

            return elements;
        }

        protected List<IPointView> _pointViews()
        {
            // The point path is parsed anew on each call, so building and collecting each see the
            // current result; a null result becomes an empty list so callers can loop without null
            // checks.
            var pointViews = AnnotationLib._parsePointPath(_ownerView, _definition._getAnnotationOverlayOption().pointPath);

            return pointViews ?? new List<IPointView>();
        }
    }
}

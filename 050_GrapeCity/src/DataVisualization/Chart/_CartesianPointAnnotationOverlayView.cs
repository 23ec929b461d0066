/*
 * Attaches annotation overlay items to individual chart points. Building the items resolves the
 * definition's pointPath into point views. Each Cartesian point is paired with the overlay group
 * view that shares its Cartesian group, and gets an item view chosen by the overlay's type string
 * and bound to that point. Querying the items parses the point path again and keeps, from each
 * point's own overlay item list, only the items this overlay owns, so building and querying both
 * rely on the same pointPath and owner view.
 */
using System.Collections.Generic;
using System.Numerics;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointAnnotationOverlayView :
        _CartesianAnnotationOverlayView<ICartesianPlotView>,
        IBoxBounded,
        IQueryInterface
    {
        public _CartesianPointAnnotationOverlayView(ICartesianPlotView ownerView, IAnnotationOverlayDefinition definition) : base(ownerView, definition)
        {
        }

        /// <summary>
        /// Creates and binds the item for one point; when the type is unknown, the null result is
        /// returned without binding.
        /// </summary>
        protected virtual IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianPointView pointView, ICartesianOverlayGroupView overlayGroupView)
        {
            var px = this._createOverlayItemView(this, overlayGroupView, pointView);
            if (px != null)
            {
                px._bindPointView(pointView);
            }
            return px;
        }

        /// <summary>
        /// Maps the overlay type to an item class; any type other than the four listed gives null,
        /// so the point gets no item.
        /// </summary>
        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianAnnotationOverlayView that, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView)
        {
            switch (that._type())
            {
                case "Rectangle":
                    return new _CartesianPointRectangleAnnotationOverlayItemView(that, overlayGroupView, pointView);
                case "Image":
                    return new _CartesianPointImageAnnotationOverlayItemView(that, overlayGroupView, pointView);
                case "Ellipse":
                    return new _CartesianPointEllipseAnnotationOverlayItemView(that, overlayGroupView, pointView);
                case "Path":
                    return new _CartesianPointPathAnnotationOverlayItemView(that, overlayGroupView, pointView);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Base items are built first, then one item per Cartesian point; points of any other kind
        /// are skipped.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
            base._buildOverlayItemViews();
            foreach (var point in _pointViews())
            {
                if (point is ICartesianPointView)
                {
                    var pv = point as ICartesianPointView;
                    var ogv = _getGroupView(pv);
                    _createOverlayItemView(pv, ogv);
                }
            }
        }

        /// <summary>
        /// Compares Cartesian group views by reference and returns the first match, or null when no
        /// overlay group shares the point's series group; that null is passed on to the item
        /// constructor.
        /// </summary>
        private ICartesianOverlayGroupView _getGroupView(ICartesianPointView pointView)
        {
            foreach (var groupView in _getGroupViews())
            {
                if ((object)groupView._getCartesianGroupView() == (object)pointView._getCartesianSeriesView()._getCartesianGroupView())
                {
                    return groupView;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the item only if this overlay owns it by reference and it is a
        /// _XyCoordinateValueCartesianAnnotationOverlayItemView; otherwise returns null.
        /// </summary>
        protected IXyCoordinateValueCartesianAnnotationOverlayItemView _isChild(IOverlayItemView overlayItemView)
        {
            if ((object)overlayItemView._getOverlayView() == (object)this)
            {
                return overlayItemView as _XyCoordinateValueCartesianAnnotationOverlayItemView;
            }
            return null;
        }

        /// <summary>
        /// The list is rebuilt from the point path on every call, so it reflects the points as they
        /// resolve at that moment.
        /// </summary>
        public override List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews()
        {
            var val = new List<IAnnotationOverlayItemView>();

            foreach (var point in this._pointViews())
            {
                if (point is ICartesianPointView)
                {
                    var pointView = point as ICartesianPointView;
                    foreach (var overlayView in pointView._overlayItemViews())
                    {
                        var overlayItemView = this._isChild(overlayView);
                        if (overlayItemView != null)
                        {
                            val.push(overlayItemView);
                        }
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// A null parse result becomes an empty list so callers can loop without a null check.
        /// </summary>
        protected List<IPointView> _pointViews()
        {
            var pointViews = AnnotationLib._parsePointPath(_ownerView, _definition._getAnnotationOverlayOption().pointPath);
            if (pointViews == null)
            {
                pointViews = new List<IPointView>();
            }
            return pointViews;
        }
    }
}

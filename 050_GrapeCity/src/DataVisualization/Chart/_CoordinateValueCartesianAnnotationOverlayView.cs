/*
 * Builds the item views of a coordinate-value annotation overlay on a Cartesian plot. After the
 * base build runs, the annotation option's point path is parsed into a coordinate value. An item
 * view matching the overlay's shape type is created for a group view. The value is bound to that
 * view before it is added to the overlay's item list.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _CoordinateValueCartesianAnnotationOverlayView : _CartesianAnnotationOverlayView<ICartesianPlotView> {

        public _CoordinateValueCartesianAnnotationOverlayView(ICartesianPlotView ownerView, IAnnotationOverlayDefinition definition)
            : base(ownerView, definition) {
        }

        protected virtual IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICoordinateValue coordinateValue, ICartesianOverlayGroupView overlayGroupView) {
            var overlayItemView = this._createOverlayItemViewByType(this, overlayGroupView);
            if (overlayItemView != null) {
                overlayItemView._bindCoordinateValue(coordinateValue);
            }
            return overlayItemView;
        }

        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemViewByType(_CoordinateValueCartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) {
            // Matching is case-sensitive; any other type yields null, and the caller then skips
            // binding.
            switch (overlayView._type()) {
                case "Rectangle":
                    return new _CartesianCoordinateValueRectangleAnnotationOverlayItemView(overlayView, overlayGroupView);
                case "Ellipse":
                    return new _CartesianCoordinateValueEllipseAnnotationOverlayItemView(overlayView, overlayGroupView);
                case "Image":
                    return new _CartesianCoordinateValueImageAnnotationOverlayItemView(overlayView, overlayGroupView);
                case "Path":
                    return new _CartesianCoordinateValuePathAnnotationOverlayItemView(overlayView, overlayGroupView);
                default:
                    return null;
            }
        }

        public override void _buildOverlayItemViews() {
            base._buildOverlayItemViews();

            // Both paths return on the first pass, so only the first group view gets an item view.
            // No item view is added when there are no group views or the point path cannot be
            // parsed.
            foreach (var groupView in _getGroupViews()) {
                var coordinateValue = AnnotationLib._parseCoordinateValue(_definition._getAnnotationOverlayOption().pointPath);
                if (coordinateValue == null) {
                    return;
                }
                var overlayItemView = _createOverlayItemView(coordinateValue, groupView);
                _getAnnotationOverlayItemViews().push(overlayItemView);
                return;
            }
        }
    }

}

/*
 * Builds coordinate-value annotation item views for a cartesian plot. After the base build,
 * _buildOverlayItemViews parses the definition option's pointPath into a coordinate value. It then
 * creates an item view for the first group view by dispatching on this view's _type string, binds
 * the value to it, and appends it to the annotation item view list.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateValueCartesianAnnotationOverlayView : _CartesianAnnotationOverlayView<ICartesianPlotView>
    {
        public _CoordinateValueCartesianAnnotationOverlayView(ICartesianPlotView ownerView, IAnnotationOverlayDefinition definition) : base(ownerView, definition)
        {
        }
        /// <summary>
        /// Creation is delegated to the private overload, and binding is skipped when that returns
        /// null.
        /// </summary>
        protected virtual IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICoordinateValue coordinateValue, ICartesianOverlayGroupView overlayGroupView)
        {
            IXyCoordinateValueCartesianAnnotationOverlayItemView overlayItemView = (IXyCoordinateValueCartesianAnnotationOverlayItemView)_createOverlayItemView(this, overlayGroupView);
            if (((object)overlayItemView != null))
            {
                overlayItemView._bindCoordinateValue((ICoordinateValue)coordinateValue);
            }
            return overlayItemView;
        }
        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(_CoordinateValueCartesianAnnotationOverlayView view, ICartesianOverlayGroupView groupView)
        {
            // Matching is exact and case-sensitive on "Rectangle", "Ellipse", "Image" and "Path";
            // any other type yields null.
            var r = (string)view._type();
            switch (r)
            {
                case (string)"Rectangle":
                    return (_CartesianCoordinateValueRectangleAnnotationOverlayItemView)(new _CartesianCoordinateValueRectangleAnnotationOverlayItemView(view, groupView));
                case (string)"Ellipse":
                    return (_CartesianCoordinateValueEllipseAnnotationOverlayItemView)(new _CartesianCoordinateValueEllipseAnnotationOverlayItemView(view, groupView));
                case (string)"Image":
                    return (_CartesianCoordinateValueImageAnnotationOverlayItemView)(new _CartesianCoordinateValueImageAnnotationOverlayItemView(view, groupView));
                case (string)"Path":
                    return (_CartesianCoordinateValuePathAnnotationOverlayItemView)(new _CartesianCoordinateValuePathAnnotationOverlayItemView(view, groupView));
            }
            return null;
        }
        public override void _buildOverlayItemViews()
        {
            base._buildOverlayItemViews();
            // Both paths end in break, so at most one item view is built, tied to the first group
            // view; with no group views or an unparsable pointPath, nothing is added.
            foreach (var gv in _getGroupViews())
            {
                var cv = AnnotationLib._parseCoordinateValue((string)_definition._getAnnotationOverlayOption().pointPath);
                if (cv == null)
                {
                    break;
                }
                var view = (IXyCoordinateValueCartesianAnnotationOverlayItemView)_createOverlayItemView(cv, gv);
                // push takes an array, so the single view is wrapped in a one-element array.
                _getAnnotationOverlayItemViews().push<IAnnotationOverlayItemView>((IAnnotationOverlayItemView[])new IAnnotationOverlayItemView[] { (IAnnotationOverlayItemView)view });
                break;
            }
        }
    }
}

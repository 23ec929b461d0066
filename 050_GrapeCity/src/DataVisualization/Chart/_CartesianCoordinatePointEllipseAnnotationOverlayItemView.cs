/*
 * Supplies the width, height and rotation of an ellipse annotation from the owning overlay's
 * option and copies them onto a position-based ellipse annotation. _createAnnotation builds the
 * annotation from the option's position and placement, and _customizeAnnotation then sets its size
 * and rotation from the three properties. Nothing is cached, so each property reads the option
 * again every time it is used.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianCoordinatePointEllipseAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView, IEllipseOverlayItemModel
    {
        public _CartesianCoordinatePointEllipseAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        public double height
        {
            get
            {
                // The option must implement IEllipseOverlayOption; otherwise the as-cast gives
                // null and reading option.height throws.
                var option = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.IEllipseOverlayOption;
                // The option's height is passed to _innerProperty with the "height" key, and the
                // result is converted to a plain double.
                return _AnyTypeExtension._toNumber(this._innerProperty("height", option.height, false));
            }
        }
        public double width
        {
            get
            {
                var option = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.IEllipseOverlayOption;
                return _AnyTypeExtension._toNumber(this._innerProperty("width", option.width, false));
            }
        }
        public System.Nullable<double> angle
        {
            get
            {
                var option = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.IEllipseOverlayOption;
                // Unlike width and height, angle may come back null, and that null is passed on as
                // the annotation's rotate.
                return _AnyTypeUtility._toNumberOrNull(this._innerProperty("angle", option.angle, false));
            }
        }
        protected override IAnnotation _createAnnotation()
        {
            // The definition chain is walked twice, once for position and once for placement.
            return new _PositionEllipseAnnotation() { position = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().position, placement = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().placement };
        }
        protected override void _customizeAnnotation(IAnnotation annotation)
        {
            (annotation as _PositionEllipseAnnotation).width = this.width;
            (annotation as _PositionEllipseAnnotation).height = this.height;
            (annotation as _PositionEllipseAnnotation).rotate = this.angle;
        }
    }
}

/*
 * Reads an ellipse's width, height and rotation angle from the owning annotation overlay's option,
 * passing each through the item's inner properties, and applies them to a position-based ellipse
 * annotation. `_createAnnotation` builds the annotation with the option's position and placement.
 * `_customizeAnnotation` then copies width, height and angle onto it. Subclasses supply the
 * identity.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _CartesianCoordinatePointEllipseAnnotationOverlayItemView : 
    _XyCoordinateValueCartesianAnnotationOverlayItemView,
    IEllipseOverlayItemModel,
    IOverlayItemModel,
    IViewModel,
    IModel,
    IQueryInterface
  {
    public _CartesianCoordinatePointEllipseAnnotationOverlayItemView(
      ICartesianAnnotationOverlayView overlayView,
      ICartesianOverlayGroupView overlayGroupView)
      : base(overlayView, overlayGroupView)
    {
    }

    public double height
    {
      get
      {
        var _ellipseOverlayOption = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.IEllipseOverlayOption;
        // The `_innerProperty` result for "height", given the option's height, is converted with
        // `_toNumber`, so the property always yields a plain double.
        return _AnyTypeExtension._toNumber(this._innerProperty("height", (object) _ellipseOverlayOption.height, false));
      }
    }

    public double width
    {
      get
      {
        var _ellipseOverlayOption = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.IEllipseOverlayOption;
        return _AnyTypeExtension._toNumber(this._innerProperty("width", (object) _ellipseOverlayOption.width, false));
      }
    }

    public double? angle
    {
      get
      {
        var _ellipseOverlayOption = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.IEllipseOverlayOption;
        // Unlike width and height, angle goes through `_toNumberOrNull`, so an unset angle stays
        // null and reaches the annotation's rotate as null.
        return _AnyTypeUtility._toNumberOrNull(this._innerProperty("angle", (object) _ellipseOverlayOption.angle, false));
      }
    }

    protected override IAnnotation _createAnnotation()
    {
      // Position and placement come straight from the overlay option, with no inner-property
      // lookup, unlike the size values set later in `_customizeAnnotation`.
      return (IAnnotation) new _PositionEllipseAnnotation()
      {
        position = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().position,
        placement = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().placement
      };
    }

    /// <summary>
    /// Expects the annotation built by `_createAnnotation`; each assignment re-reads the overlay
    /// option through the properties above.
    /// </summary>
    protected override void _customizeAnnotation(IAnnotation annotation)
    {
      (annotation as _PositionEllipseAnnotation).width = this.width;
      (annotation as _PositionEllipseAnnotation).height = this.height;
      (annotation as _PositionEllipseAnnotation).rotate = this.angle;
    }
  }
}

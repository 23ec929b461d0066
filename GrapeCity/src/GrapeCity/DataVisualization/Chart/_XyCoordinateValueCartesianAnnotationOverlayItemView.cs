/*
 * Base for annotation overlay items placed at one x/y coordinate value. An item is bound either to
 * a point view, with bind type "View", which also makes that view its parent and ties visibility
 * to it, or to a coordinate value, with bind type "Point.Coordinate". `_coordinateValue` resolves
 * a bound coordinate value with inner-property overrides. `_xs`, `_ys` and `queryInterface` all
 * read through it.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _XyCoordinateValueCartesianAnnotationOverlayItemView : 
    _CartesianAnnotationOverlayItemView,
    IXyCoordinateValueCartesianAnnotationOverlayItemView,
    ICartesianAnnotationOverlayItemView,
    IAnnotationOverlayItemView,
    IOverlayItemView,
    IView,
    IQueryInterface,
    IHoverView,
    IIdentityView,
    ISupportConditionalFormattingRuleView,
    IViewModel,
    IModel,
    ICartesianOverlayItemView
  {
    /// <summary>
    /// Set only by `_bindCoordinateValue` with a non-null value; stays null for items bound to a
    /// point view.
    /// </summary>
    private ICoordinateValue _boundCoordinateValue;

    public _XyCoordinateValueCartesianAnnotationOverlayItemView(
      ICartesianAnnotationOverlayView overlayView,
      ICartesianOverlayGroupView overlayGroupView)
      : base(overlayView, overlayGroupView)
    {
    }

    /// <summary>
    /// Overrides are applied only when both x and y convert to numbers. If either converts to null,
    /// the returned object keeps both of the bound coordinates.
    /// </summary>
    public ICoordinateValue _coordinateValue()
    {
      if (this._boundCoordinateValue == null)
        return null;
      // Overrides are written to the object returned by `_clone`, not to the stored reference.
      ICoordinateValue coordinateValue = this._boundCoordinateValue._clone();
      double? nullable1 = _AnyTypeUtility._toNumberOrNull(this._innerProperty("coordinateValue.x", (object) coordinateValue.x, true));
      double? nullable2 = _AnyTypeUtility._toNumberOrNull(this._innerProperty("coordinateValue.y", (object) coordinateValue.y, true));
      if (nullable1.HasValue && nullable2.HasValue)
      {
        coordinateValue.x = nullable1.Value;
        coordinateValue.y = nullable2.Value;
      }
      return coordinateValue;
    }

    public override List<double> _xs()
    {
      ICoordinateValue coordinateValue = this._coordinateValue();
      // Returns null when nothing is bound, otherwise a one-element list, so callers get a single
      // x.
      return coordinateValue != null ? new List<double>() { coordinateValue.x } : (List<double>)null;
    }

    public override List<double> _ys()
    {
      ICoordinateValue coordinateValue = this._coordinateValue();
      return coordinateValue != null ? new List<double>() { coordinateValue.y } : (List<double>)null;
    }

    public AttachmentAgentManager _getAttachmentAgentManager()
    {
      // A new manager is built on each call, holding one plot-coordinate agent for the overlay
      // group's Cartesian group view.
      return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianPlotCoordinatePointAttachmentAgent(this._overlayGroupView._getCartesianGroupView()) });
    }

    public virtual void _bindPointView(ICartesianPointView pointView)
    {
      // A null point view is ignored. The parent view is set only when `_bindAttachmentManager`
      // reports success.
      if (pointView != null)
      {
        AttachmentAgentManager attachmentManager = pointView._getAttachmentAgentManager();
        if (this._bindAttachmentManager(attachmentManager, "View"))
          this.___parentView = (IView) pointView;
      }
    }

    public virtual void _bindCoordinateValue(ICoordinateValue coordinateValue)
    {
      if (coordinateValue != null)
      {
        // Stored before binding, so `_coordinateValue` can resolve it as soon as the bind
        // completes; a null value leaves any earlier binding in place.
        this._boundCoordinateValue = coordinateValue;
        AttachmentAgentManager attachmentManager = this._getAttachmentAgentManager();
        this._bindAttachmentManager(attachmentManager, "Point.Coordinate");
      }
    }

    public override ICartesianAnnotationOverlayView _cartesianAnnotationOverlayView()
    {
      return this._getAnnotationOverlayView() as ICartesianAnnotationOverlayView;
    }

    public override bool _isVisible()
    {
      IView view = (IView) this.___parentView;
      // A hidden parent view hides this item; with no parent, the base visibility decides.
      if (view != null && !view._isVisible())
        return false;
      return base._isVisible();
    }

    public override IQueryInterface queryInterface(string name)
    {
      // The coordinate value is exposed under this name only when `bindStateType` is
      // "Point.Coordinate"; every other case falls back to the base lookup.
      if (name == "ICoordinateValues" && this.bindStateType == "Point.Coordinate")
        return (IQueryInterface) this._coordinateValue();
      return base.queryInterface(name);
    }
  }
}

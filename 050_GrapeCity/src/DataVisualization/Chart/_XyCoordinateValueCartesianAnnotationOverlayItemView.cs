/*
 * Base for annotation overlay items placed at an x/y coordinate value, bound either to a point
 * view or to a coordinate. _bindCoordinateValue stores the coordinate and attaches through a plot
 * coordinate agent, while _bindPointView attaches through the point's own manager and records the
 * point as parent. _coordinateValue returns a clone, overridden by inner properties, and _xs, _ys
 * and queryInterface read from that clone. A parent point that is hidden also hides this item.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _XyCoordinateValueCartesianAnnotationOverlayItemView : _CartesianAnnotationOverlayItemView, IXyCoordinateValueCartesianAnnotationOverlayItemView
    {
        ICoordinateValue _boundCoordinateValue;
        public _XyCoordinateValueCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        public ICoordinateValue _coordinateValue()
        {
            if (this._boundCoordinateValue == null)
            {
                return null;
            }
            // Cloning keeps the overrides below from changing the bound value itself.
            var coordinateValue = this._boundCoordinateValue._clone();
            var x = _AnyTypeUtility._toNumberOrNull(this._innerProperty("coordinateValue.x", coordinateValue.x, true));
            var y = _AnyTypeUtility._toNumberOrNull(this._innerProperty("coordinateValue.y", coordinateValue.y, true));
            // The overrides apply only as a pair; if either x or y fails to convert, both keep
            // their bound values.
            if (x.HasValue && y.HasValue)
            {
                coordinateValue.x = x.Value;
                coordinateValue.y = y.Value;
            }
            return coordinateValue;
        }
        public override System.Collections.Generic.List<double> _xs()
        {
            var coordinateValue = this._coordinateValue();
            if (coordinateValue != null)
            {
                // A single bound coordinate gives one-element lists; with nothing bound, both _xs
                // and _ys return null.
                return new System.Collections.Generic.List<double>() { coordinateValue.x };
            }
            return null;
        }
        public override System.Collections.Generic.List<double> _ys()
        {
            var coordinateValue = this._coordinateValue();
            if (coordinateValue != null)
            {
                return new System.Collections.Generic.List<double>() { coordinateValue.y };
            }
            return null;
        }
        public AttachmentAgentManager _getAttachmentAgentManager()
        {
            // A new manager is built on each call, using the overlay group's cartesian group view.
            return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianPlotCoordinatePointAttachmentAgent(this._overlayGroupView._getCartesianGroupView()) });
        }
        public virtual void _bindPointView(ICartesianPointView pointView)
        {
            if (pointView != null)
            {
                var manager = pointView._getAttachmentAgentManager();
                // The parent is recorded only when binding to the point's manager succeeds.
                if (this._bindAttachmentManager(manager, "View"))
                {
                    this.___parentView = pointView;
                }
            }
        }
        public virtual void _bindCoordinateValue(ICoordinateValue coordinateValue)
        {
            if (coordinateValue != null)
            {
                // The value is stored before binding, so _coordinateValue can already read it
                // during the bind.
                this._boundCoordinateValue = coordinateValue;
                var manager = this._getAttachmentAgentManager();
                this._bindAttachmentManager(manager, "Point.Coordinate");
            }
        }
        public override ICartesianAnnotationOverlayView _cartesianAnnotationOverlayView()
        {
            return this._getAnnotationOverlayView() as ICartesianAnnotationOverlayView;
        }
        public override bool _isVisible()
        {
            var parentView = this.___parentView;
            if (parentView != null && !parentView._isVisible())
            {
                return false;
            }
            return base._isVisible();
        }
        public override IQueryInterface queryInterface(string name)
        {
            // The coordinate is exposed only in the "Point.Coordinate" bind state, the same string
            // _bindCoordinateValue passes.
            if (name == "ICoordinateValues" && this.bindStateType == "Point.Coordinate")
            {
                return this._coordinateValue();
            }
            return base.queryInterface(name);
        }
    }
}

/*
 * Holds one reference band overlay on a cartesian plot. It fixes the band's ordered start and end
 * values at construction, resolves its fill colour, and builds one item view per group view,
 * picking a polygonal, radial or plain area item view from the plot's axis mode. Item views read
 * the bounds back through _start and _end, and the overlay exposes its items as overlay item
 * models and a range policy built from itself.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceBandCartesianOverlayView : _CartesianOverlayView<ICartesianPlotView, IReferenceBandDefinition>, IReferenceBandCartesianOverlayView, ICartesianOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, IEnumerableOverlayModel, IOverlayModel, IOverlayRangeBuilder
    {
        public _ReferenceBandCartesianOverlayView(ICartesianPlotView ownerView, IReferenceBandDefinition definition) : base(ownerView, definition)
        {
            var referenceBandOverlayOption = this._referenceBandOverlayDefinition()._option;
            // Min and max put the option's two values in order, so _start never exceeds _end; for
            // example start 10 and end 3 are stored as 3 and 10.
            var start = Math.min(new double?[] { referenceBandOverlayOption.start, referenceBandOverlayOption.end });
            var end = Math.max(new double?[] { referenceBandOverlayOption.start, referenceBandOverlayOption.end });
            this._startValue = start;
            this._endValue = end;
        }

        public IReferenceBandDefinition _referenceBandOverlayDefinition()
        {
            return _definition;
        }

        readonly double _startValue;
        public double _start()
        {
            return this._startValue;
        }

        readonly double _endValue;
        public double _end()
        {
            return this._endValue;
        }

        IColor _fillColorValue;
        public IColor _fillColor()
        {
            return this._fillColorValue;
        }

        public override void _initializeStyle()
        {
            var referenceBandOverlayOption = this._referenceBandOverlayDefinition()._option;
            {
                // An explicit style fill wins; without a style or without a fill, the colour comes
                // from _getColor().
                if (referenceBandOverlayOption.style != null && referenceBandOverlayOption.style.fill != null)
                {
                    this._fillColorValue = _OptionUtility._colorFromOption(referenceBandOverlayOption.style.fill);
                }
                else
                {
                    this._fillColorValue = this._getColor();
                }
            }
        }

        public override void _buildOverlayItemViews()
        {
            // Base items are built first; text plots stop here, so no band item views are added
            // for them below.
            base._buildOverlayItemViews();
            if (_ownerView is GrapeCity.DataVisualization.Chart.ITextCartesianPlotView)
            {
                return;
            }
            // One item view is created and pushed for each group view, all of the type chosen by
            // the same axis mode.
            foreach (var groupView in this._getGroupViews())
            {
                var overlayMode = _getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
                var item = this._createOverlayItemView(overlayMode, this, groupView);
                _itemViews().push(item);
            }
        }
        IReferenceBandCartesianOverlayItemView _createOverlayItemView(GrapeCity.DataVisualization.Options.AxisMode axisMode, IReferenceBandCartesianOverlayView overlayView, ICartesianOverlayGroupView groupView)
        {
            switch (axisMode)
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                    return new _CartesianPolygonalReferenceBandOverlayItemView(overlayView, groupView);
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                    return new _CartesianRadialAreaReferenceBandOverlayItemView(overlayView, groupView);
                // Any axis mode other than Polygonal and Radial falls back to the area item view.
                default:
                    return new _CartesianAreaReferenceBandOverlayItemView(overlayView, groupView);
            }
        }

        public override void useData()
        {
        }

        public List<IOverlayItemModel> overlayItems
        {
            get
            {
                // Built on every read from the current item views, so the list follows any rebuild
                // of _itemViews.
                return TypeScript.ArrayExtension.slice(this._itemViews())
                    .map(itemView => itemView._toOverlayItemModel());
            }
        }

        public IOverlayRangePolicy buildRangePolicy()
        {
            // Each call returns a new policy bound to this overlay.
            return new _CartesianReferenceBandOverlayRangePolicy(this);
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Only the IEnumerableOverlayModel name is answered here, with this object; every
            // other name goes to the base class.
            switch (name)
            {
                case "IEnumerableOverlayModel":
                    {
                        return this;
                    }
            }
            return base.queryInterface(name);
        }
    }
}

/*
 * Holds one reference band from a cartesian plot's options. It sorts the band's start and end so
 * that the start is the smaller value, and it resolves the band's fill colour. For each group view
 * it creates an item view whose kind depends on the plot's axis mode. It then exposes those item
 * views as overlay item models and supplies a range policy built from this view.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

#nullable disable warnings
#pragma warning disable 0109
namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceBandCartesianOverlayView : _CartesianOverlayView<ICartesianPlotView, IReferenceBandDefinition>
    , IReferenceBandCartesianOverlayView, IEnumerableOverlayModel, IOverlayRangeBuilder
    {
        private IColor _fillColorValue;
        /// <summary>
        /// Readonly, so each is fixed when the view is constructed.
        /// </summary>
        readonly private double _startValue;
        readonly private double _endValue;
        public _ReferenceBandCartesianOverlayView(ICartesianPlotView ownerView, IReferenceBandDefinition definition) : base(ownerView, definition)
        {
            var option = _referenceBandOverlayDefinition()._option;
            // For option start 8 and end 3, _startValue is 3 and _endValue is 8. This lets item
            // views treat _start() as the lower bound.
            _startValue = TypeScript.Math.min(option.start, option.end);
            _endValue = TypeScript.Math.max(option.start, option.end);
        }
        public IReferenceBandDefinition _referenceBandOverlayDefinition()
        {
            return _definition;
        }
        public double _start()
        {
            return _startValue;
        }
        public double _end()
        {
            return _endValue;
        }
        public IColor _fillColor()
        {
            return _fillColorValue;
        }
        public override void _initializeStyle()
        {
            var option = _referenceBandOverlayDefinition()._option;
            {
                IColor tempInitConst = null;
                var tempPattern1Variable = option.style;
                // A null style gives 0 and a style with a fill gives 1. A style without a fill
                // gives 2. Cases 0 and 2 both fall back to _getColor(), so only an explicit fill
                // overrides it.
                switch (tempPattern1Variable == null ? 0 : tempPattern1Variable.fill != null ? 1 : 2)
                {
                    case 0:
                        tempInitConst = _getColor();
                        break;
                    case 1:
                        var option_style = tempPattern1Variable;
                        tempInitConst = (_OptionUtility._colorFromOption(option_style.fill));
                        break;
                    case 2:
                        tempInitConst = (_getColor());
                        break;
                }
                _fillColorValue = tempInitConst;
            }
        }
        public override void _buildOverlayItemViews()
        {
            base._buildOverlayItemViews();
            // Text plot views get only what the base call builds and no band item views.
            if (!(_ownerView is ITextCartesianPlotView))
            {
                {
                    var tempForOfVar75 = _getGroupViews().GetEnumerator();
                    try
                    {
                        while (tempForOfVar75.MoveNext())
                        {
                            var groupView = tempForOfVar75.Current;
                            var axisMode = _getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
                            // Each group view gets its own item view, which shares this overlay
                            // view as its source of start, end and style.
                            var itemView = _crateItemViewFactory(axisMode, this, groupView);
                            _itemViews().push(itemView);
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed in finally, so it is released even if
                        // building an item view throws.
                        tempForOfVar75.Dispose();
                    }
                }
            }
        }
        private IReferenceBandCartesianOverlayItemView _crateItemViewFactory(AxisMode axisMode, IReferenceBandCartesianOverlayView
        overlayView, ICartesianOverlayGroupView overlayGroupView)
        {
            // Polygonal and Radial get their own item view types. Every other axis mode gets the
            // area item view.
            switch (axisMode)
            {
                case AxisMode.Polygonal:
                    return new _CartesianPolygonalReferenceBandOverlayItemView(overlayView, overlayGroupView);
                case AxisMode.Radial:
                {
                    return new _CartesianRadialAreaReferenceBandOverlayItemView(overlayView, overlayGroupView);
                }
                default:
                {
                    return new _CartesianAreaReferenceBandOverlayItemView(overlayView, overlayGroupView);
                }
            }
        }
        public override void useData()
        {
        }
        public List<IOverlayItemModel> overlayItems
        {
            get
            {
                // slice copies the item list before mapping, so each read returns a new list of
                // models.
                return _itemViews().slice().map(item => item._toOverlayItemModel());
            }
        }
        public IOverlayRangePolicy buildRangePolicy()
        {
            return new _CartesianReferenceBandOverlayRangePolicy(this);
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Only this interface name is answered here. Every other name goes to the base
            // implementation.
            if (name == "IEnumerableOverlayModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}

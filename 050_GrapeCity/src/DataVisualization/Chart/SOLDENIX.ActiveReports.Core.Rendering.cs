/*
 * Builds the annotation overlays drawn over a cartesian plot and the items inside them. The
 * abstract overlay view creates one overlay group view for each cartesian group view of its owner
 * plot. When data is used, it initializes its items and runs their rules, and it reports their
 * combined bounding box. The text overlay makes text items at coordinate values; when a text group
 * name is set, it reuses a matching item from any text overlay of the same plot. The item base
 * keeps its group view and applies the overlay's offset to its annotation.
 */
using GrapeCity.Data;
using System.Collections.Generic;
using System.Numerics;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Layout;
using GrapeCity.Data.Internal.Compat;
using ArrayExtension = GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using ObjectExtension = GrapeCity.DataVisualization.TypeScript.ObjectExtension;
using GrapeCity.DataVisualization.Expressions;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianAnnotationOverlayView<TPlotView> : _BaseAnnotationOverlayView<TPlotView, IAnnotationOverlayDefinition, IAnnotationOverlayItemView>, ICartesianAnnotationOverlayView, IAnnotationOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, ICartesianOverlayView, IBoxBounded, IOverlayRangeBuilder
        where TPlotView : ICartesianPlotView
    {
        /// <summary>
        /// The list is never replaced, and _getAnnotationOverlayItemViews returns this list itself,
        /// so items added through that getter become this view's items.
        /// </summary>
        private readonly List<IAnnotationOverlayItemView> _annotationOverlayItemViews;
        /// <summary>
        /// Starts empty so _getGroupViews works before _buildOverlayItemViews runs; that method
        /// then replaces the whole list.
        /// </summary>
        private List<ICartesianOverlayGroupView> _groupViews;
        public _CartesianAnnotationOverlayView(TPlotView ownerView, IAnnotationOverlayDefinition definition): base(ownerView, definition)
        {
            this._annotationOverlayItemViews = new List<IAnnotationOverlayItemView>();
            this._groupViews = new List<ICartesianOverlayGroupView>();
        }
        ///<inheritdoc/>
        public override void useData()
        {
            // Each item is initialized before its conditional format rules run, so the rules act
            // on an initialized item.
            foreach (IAnnotationOverlayItemView lg in _getAnnotationOverlayItemViews())
            {
                lg.initialize();
                lg._runConditionalFormatRules();
            }
        }
        public List<ICartesianOverlayGroupView> _getGroupViews()
        {
            return ArrayExtension.asArray(this._groupViews);
        }
        public override List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews()
        {
            return this._annotationOverlayItemViews;
        }
        public override void _buildOverlayItemViews()
        {
            // Only the group views are rebuilt here; the item list is left as it is.
            this._groupViews = _createCartesianOverlayGroupViews();
        }
        protected List<ICartesianOverlayGroupView> _createCartesianOverlayGroupViews()
        {
            var groupViews = new List<ICartesianOverlayGroupView>();
            // The callback runs once for each cartesian group view of the owner plot, in the order
            // the owner traverses them, with a null context; the resulting list follows that
            // order.
            _ownerView._traverseCartesianGroupView<ITraverseContext>((groupView, context) =>
            {
                var ov = this._createOverlayGroupView(groupView);
                if (ov != null)
                {
                    ArrayExtension.push(groupViews, new []{ov});
                }
            }, null);
            return groupViews;
        }
        protected ICartesianOverlayGroupView _createOverlayGroupView(ICartesianGroupView cartesianGroupView)
        {
            return new _CartesianOverlayGroupView(this, cartesianGroupView);
        }
        /// <summary>
        /// Collects the boxes of items that answer to IBoxBounded and returns their union. Items
        /// without that interface add nothing, and with no bounded item at all the result is null
        /// rather than an empty rectangle.
        /// </summary>
        public IRectangle box()
        {
            var rectangles = new List<IRectangle>();
            foreach (IAnnotationOverlayItemView g in _getAnnotationOverlayItemViews())
            {
                var bounded = g.queryInterface("IBoxBounded") as IBoxBounded;
                if (bounded != null)
                {
                    ArrayExtension.push(rectangles, new []{bounded.box()});
                }
            }
            if (rectangles.Count > 0)
            {
                return _RectangleUtility._unionOfRectangles(ArrayExtension.toArray(rectangles));
            }
            return null;
        }
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IBoxBounded":
                    // Asking for IBoxBounded wraps this view through BoxBounded._pack, so box()
                    // above is reached; every other name goes to the base class.
                    return BoxBounded._pack(this);
                default:
                    {
                        return base.queryInterface(name);
                    }
            }
        }
        public ICartesianPlotView _getCartesianPlotView()
        {
            return _ownerView;
        }
        public IOverlayRangePolicy buildRangePolicy()
        {
            // Each call returns a new policy object bound to this view.
            return new _CartesianAnnotationOverlayRangePolicy(this);
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Annotation overlay that places text at coordinate values, one item per coordinate value, and
    /// can merge items that share a text group name.
    /// </summary>
    public class _TextCoordinateCartesianAnnotationOverlayView : _CoordinateValueCartesianAnnotationOverlayView, ITextCoordinateCartesianAnnotationOverlayView, ICartesianAnnotationOverlayView, IAnnotationOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, ICartesianOverlayView
    {
        public _TextCoordinateCartesianAnnotationOverlayView(ICartesianPlotView ownerView, ITextAnnotationOverlayDefinition definition): base(ownerView, definition)
        {
        }
        public ITextAnnotationOverlayDefinition _textAnnotationOverlayDefinition()
        {
            return _definition as ITextAnnotationOverlayDefinition;
        }
        protected override IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICoordinateValue coordinateValue, ICartesianOverlayGroupView overlayGroupView)
        {
            // The coordinate value is bound only after the item exists, and only when creation
            // returned an item.
            var itemView = _createTextItemView(this, overlayGroupView, coordinateValue);
            if (itemView != null)
            {
                itemView._bindCoordinateValue(coordinateValue);
            }
            return itemView;
        }
        /// <summary>
        /// Scans every overlay view of the plot, keeps only text coordinate cartesian annotation
        /// overlays whose text group name equals groupName, and returns the first point text item
        /// whose coordinate equals coordinateValue under the shared equality comparer. This can
        /// match an item in this same overlay. Returns null when nothing matches.
        /// </summary>
        private ITextXyCoordinateValueCartesianAnnotationOverlayItemView _findTextItemView(IPlotView plotView, ICoordinateValue coordinateValue, string groupName)
        {
            foreach (IOverlayView p in plotView._getOverlayViews())
            {
                if (!(p is IAnnotationOverlayView))
                {
                    continue;
                }
                if (!(p is ICartesianAnnotationOverlayView))
                {
                    continue;
                }
                if (!(p is ITextCoordinateCartesianAnnotationOverlayView))
                {
                    continue;
                }
                var textOverlayView = p as ITextCoordinateCartesianAnnotationOverlayView;
                if (textOverlayView._textAnnotationOverlayDefinition()._textGroupOverlayOption().groupName == groupName)
                {
                    foreach (var itemView in textOverlayView._getAnnotationOverlayItemViews())
                    {
                        var textItemView = itemView as _TextXyCoordinatePointAnnotationOverlayItemView;
                        if (textItemView == null)
                        {
                            continue;
                        }
                        if (_CoordinateValueEqualityComparer._coordinateValueEqualityComparer._equalsWith(coordinateValue, textItemView._coordinateValue()))
                        {
                            return textItemView;
                        }
                    }
                }
            }
            return null;
        }
        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createTextItemView(ITextCoordinateCartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICoordinateValue coordinateValue)
        {
            var groupName = overlayView._textAnnotationOverlayDefinition()._textGroupOverlayOption().groupName;
            // A null group name means no grouping, so no search is made and a standalone item is
            // returned.
            if (groupName == null)
            {
                return new _TextXyCoordinateValueAnnotationOverlayItemView(overlayView, overlayGroupView, groupName);
            }
            var itemView = _findTextItemView(overlayView._getCartesianPlotView(), coordinateValue, groupName);
            if (itemView != null)
            {
                // A match yields a grouped item built around the found item instead of a second
                // standalone item at the same coordinate.
                return new _GroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView(overlayView, overlayGroupView, itemView);
            }
            else
            {
                // With no match, a standalone item is created carrying the group name, and a later
                // search with the same group and coordinate can find it.
                return new _TextXyCoordinateValueAnnotationOverlayItemView(overlayView, overlayGroupView, groupName);
            }
        }
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // Item layout runs between beginTransform and restoreTransform, so transform changes
            // made while laying out the items are undone afterward.
            render.beginTransform();
            foreach (IAnnotationOverlayItemView g in _getAnnotationOverlayItemViews())
            {
                // Only point text items are laid out here; other item types are skipped.
                if (!(g is _TextXyCoordinatePointAnnotationOverlayItemView))
                {
                    continue;
                }
                (g as _TextXyCoordinatePointAnnotationOverlayItemView)._layout(render, context);
            }
            render.restoreTransform();
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base for annotation items inside a cartesian overlay. It ties each item to its overlay group
    /// view and builds its annotation when constructed.
    /// </summary>
    public abstract class _CartesianAnnotationOverlayItemView : _AnnotationOverlayItemView, ICartesianAnnotationOverlayItemView, IAnnotationOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, ICartesianOverlayItemView
    {
        protected readonly ICartesianOverlayGroupView _overlayGroupView;
        protected abstract IAnnotation _createAnnotation();
        public _CartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView): base(overlayView)
        {
            this._overlayGroupView = overlayGroupView;
            // _createAnnotation is abstract and called from this constructor, so a derived
            // override runs before the derived constructor body and must not rely on fields that
            // body sets.
            _updateAnnotation(_createAnnotation());
            // The offset is parsed from the overlay's annotation option. It is copied into the
            // annotation only when both the annotation and the parsed offset are non-null;
            // otherwise the annotation's offsets are left as created.
            var offset = AnnotationLib._parseCoordinateValue(_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().offset);
            if (_annotation != null)
            {
                if (offset != null)
                {
                    _annotation.xOffset = offset.x;
                    _annotation.yOffset = offset.y;
                }
            }
        }
        public virtual ICartesianAnnotationOverlayView _cartesianAnnotationOverlayView()
        {
            return _getAnnotationOverlayView() as ICartesianAnnotationOverlayView;
        }
        /// <summary>
        /// Returns null here; items that have x coordinates override _xs, and _ys works the same
        /// way for y.
        /// </summary>
        public virtual List<double> _xs()
        {
            return null;
        }
        public virtual List<double> _ys()
        {
            return null;
        }
        /// <summary>
        /// Delegates to the overlay group view passed at construction, which must not be null for
        /// this call.
        /// </summary>
        public ICartesianGroupView _getCartesianGroupView()
        {
            return _overlayGroupView._getCartesianGroupView();
        }
    }
}

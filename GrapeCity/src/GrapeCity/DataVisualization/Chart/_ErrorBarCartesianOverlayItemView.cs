/*
 * Represents one error bar on a cartesian point. It holds the point's variability (plus, minus and
 * join values) and two template annotations, one for each side of the bar. _bindPointView creates
 * the annotations and binds them through proxy attachment managers that the subclass supplies.
 * Only when both bind to the same agent does the item attach and take the point view as its
 * parent. Layout, drawing and hit testing act on the plus side, the minus side or both, according
 * to the overlay definition's direction option.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _ErrorBarCartesianOverlayItemView : _CartesianOverlayItemView<IErrorBarCartesianOverlayView>, IErrorBarCartesianOverlayItemView
    {

        /// <summary>
        /// Null until _bindPointView runs, and replaced with a fresh instance on each call. Layout
        /// and drawing touch it only after _attached is true, and this class sets the parent only
        /// in _bindPointView.
        /// </summary>
        protected _TemplateAnnotation<IShapePrototype> _plusAnnotation;

        protected _TemplateAnnotation<IShapePrototype> _minusAnnotation;

        #region members

        /// <summary>
        /// Fixed at construction. When it is null, _bindPointView returns at once and the item
        /// never attaches, so nothing is laid out, drawn or hit.
        /// </summary>
        private readonly ICartesianPointView __pointView;

        /// <summary>
        /// Supplies the manager that both annotations bind through. Each annotation gets its own
        /// proxy wrapping this same manager.
        /// </summary>
        protected abstract AttachmentAgentManager _getAttachmentAgentManagerByView(ICartesianPointView pointView);

        /// <summary>
        /// Called from _layoutContent only when the variability has a join value, after both
        /// annotations are reinitialised.
        /// </summary>
        protected abstract void _createContent();

        private IVariability __varibility;

        /// <summary>
        /// Skips drawing and hit testing but not layout.
        /// </summary>
        private bool __filtered = false;

        #endregion

        #region ctor

        public _ErrorBarCartesianOverlayItemView(IErrorBarCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, IVariability varibility, ICartesianPointView pointView)
            : base(overlayView, overlayGroupView)
        {
            __filtered = false;
            __varibility = varibility;
            __pointView = pointView;
        }

        #endregion

        public override ElementType ElementKind
        {
            get
            {
                var __this = this;
                return ElementType.ErrorBarOverlayItem;
            }
        }

        #region member functions

        public IVariability _varibility()
        {
            var __this = this;
            return __this.__varibility;
        }

        public ICartesianPointView _pointView()
        {
            var __this = this;
            return __this.__pointView;
        }

        public bool _filtered
        {
            get
            {
                var __this = this;
                return __this.__filtered;
            }
            set
            {
                var __this = this;
                __this.__filtered = value;
            }
        }

        public bool _attached()
        {
            var __this = this;
            return __this.___parentView is ICartesianPointView;
        }

        public IErrorBarCartesianOverlayView _errorBarOverlayView()
        {
            var __this = this;
            return __this._ownerView;
        }

        /// <summary>
        /// Returns null when the direction is Minus, even if the variability holds a plus value.
        /// The setter writes to the variability whatever the direction is.
        /// </summary>
        public double? positive
        {
            get
            {
                var __this = this;
                if (__this._errorBarOverlayView()._erroBarDefinition()._option.direction == ErrorBarDirection.Minus)
                {
                    return null;
                }
                return __this._varibility().plus;
            }
            set
            {
                var __this = this;
                __this._varibility().setPlus(value);
            }
        }

        /// <summary>
        /// Mirrors positive: it returns null for a Plus-only bar, and the setter always writes the
        /// minus value.
        /// </summary>
        public double? negative
        {
            get
            {
                var __this = this;
                if (__this._errorBarOverlayView()._erroBarDefinition()._option.direction == ErrorBarDirection.Plus)
                {
                    return null;
                }

                return __this._varibility().minus;
            }
            set
            {
                var __this = this;
                __this._varibility().setMinus(value);
            }
        }

        /// <summary>
        /// Taken from the owning overlay, so all items of one overlay share an orientation.
        /// </summary>
        public ErrorBarOrientation orientation
        {
            get
            {
                var __this = this;
                if (__this._errorBarOverlayView()._isVertical())
                {
                    return ErrorBarOrientation.Vertical;
                }
                return ErrorBarOrientation.Horizontal;
            }
        }

        /// <summary>
        /// Only swaps the variability reference. positive, negative and the join check read from
        /// the new object at the next layout.
        /// </summary>
        public void _updateData(IVariability varibility)
        {
            var __this = this;
            __this.__varibility = varibility;
        }

        public void _bindPointView()
        {
            var __this = this;
            if (__this.__pointView == null)
            {
                return;
            }

            __this._plusAnnotation = new _TemplateAnnotation<IShapePrototype>(null, null, null);
            __this._minusAnnotation = new _TemplateAnnotation<IShapePrototype>(null, null, null);

            var attachmentAgentManager = __this._getAttachmentAgentManagerByView(__this.__pointView);
            var plusAnnotationAttachmentAgent = __this._plusAnnotation.BindToManager(new ProxyAttachmentAgentManager(attachmentAgentManager, __this));
            var minusAnnotationAttachmentAgent = __this._minusAnnotation.BindToManager(new ProxyAttachmentAgentManager(attachmentAgentManager, __this));
            // The item attaches only if both bindings return the same non-null agent. _onAttached
            // then runs once for that agent, and the parent assignment makes _attached true. Any
            // other outcome leaves the item detached.
            if (plusAnnotationAttachmentAgent != null && plusAnnotationAttachmentAgent == minusAnnotationAttachmentAgent)
            {
                plusAnnotationAttachmentAgent._onAttached(__this);
                __this.___parentView = __this.__pointView;
            }
        }

        public override void _runConditionalFormatRules()
        {
            var __this = this;
            base._runConditionalFormatRules();

            // The property defaults to NaN. A NaN result leaves the variability untouched, so only
            // a real number, or a value whose type reports "undefined", overrides positive.
            var positiveValue = _AnyTypeUtility._toNumberOrNull(__this._innerProperty("positive", double.NaN, false));
            if (!TypeScript.Functions.isNaN(positiveValue) || TypeScript.Functions.TypeOf(positiveValue) == "undefined")
            {
                __this.positive = positiveValue;
            }

            // Same rule as for positive, applied to the minus side.
            var negativeValue = _AnyTypeUtility._toNumberOrNull(__this._innerProperty("negative", double.NaN, false));
            if (!TypeScript.Functions.isNaN(negativeValue) || TypeScript.Functions.TypeOf(negativeValue) == "undefined")
            {
                __this.negative = negativeValue;
            }
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            var __this = this;
            if (!__this._attached())
            {
                return;
            }

            // Both annotations are reset on every layout, even when only one of them will be laid
            // out below.
            __this._plusAnnotation._init();
            __this._minusAnnotation._init();
            var join = __this._varibility().join;
            // With no join value, _createContent is skipped and the annotations are laid out as
            // _init left them.
            if (join.HasValue)
            {
                __this._createContent();
            }

            var direction = __this._errorBarOverlayView()._erroBarDefinition()._option.direction;
            // A direction outside these three cases lays out neither annotation.
            switch (direction)
            {
                case ErrorBarDirection.Both:
                    __this._layout(__this._plusAnnotation, render, context);
                    __this._layout(__this._minusAnnotation, render, context);
                    return;
                case ErrorBarDirection.Plus:
                    __this._layout(__this._plusAnnotation, render, context);
                    return;
                case ErrorBarDirection.Minus:
                    __this._layout(__this._minusAnnotation, render, context);
                    return;
            }
        }

        private void _layout(_TemplateAnnotation<IShapePrototype> a, IRender b, IRenderContext c)
        {
            var __this = this;
            // The style must be applied before the annotation's own layout so that the layout sees
            // the final style.
            __this._layoutAtachment(a);
            a._layout(b, c);
        }

        private void _layoutAtachment(IAnnotation a)
        {
            var __this = this;

            // The overlay's shared annotation style is cloned so that the item's own style,
            // applied on top and winning over it, never changes the style of other items.
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(__this._errorBarOverlayView()._annotationStyle());
            _StyleUtility._applyAllStyle(style, __this.style);
            a._applyCustomStyle(style);
        }

        public override bool _isVisible()
        {
            var __this = this;
            // A bar with no parent, or with a visible parent, falls through to the base check. A
            // bar whose parent point is hidden is always invisible.
            switch (true)
            {
                case true when __this.___parentView == null:
                case true when __this.___parentView._isVisible():
                    return base._isVisible();
                default:
                    return false;
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            var __this = this;
            if (!__this._attached())
            {
                return;
            }
            if (__this._filtered)
            {
                return;
            }

            // For Both, the plus side is drawn first, so the minus side is painted over it where
            // they overlap.
            var direction = __this._errorBarOverlayView()._erroBarDefinition()._option.direction;
            switch (direction)
            {
                case ErrorBarDirection.Plus:
                    __this._render(__this._plusAnnotation, render, context);
                    return;
                case ErrorBarDirection.Both:
                    __this._render(__this._plusAnnotation, render, context);
                    __this._render(__this._minusAnnotation, render, context);
                    return;
                case ErrorBarDirection.Minus:
                    __this._render(__this._minusAnnotation, render, context);
                    return;
            }
        }

        private void _render(_TemplateAnnotation<IShapePrototype> a, IRender b, IRenderContext c)
        {
            a._render(b, c);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var __this = this;
            var result = null as HitTestResult;
            var annotation = null as _TemplateAnnotation<IShapePrototype>;
            var annotationHit = null as HitTestResult;
            // The early exit covers a different z level, a detached or filtered item, and an
            // invisible item.
            if (__this._zLevel != currentZLevel || !__this._attached() || __this._filtered || !__this._isVisible())
            {
                return null;
            }

            var direction = __this._errorBarOverlayView()._erroBarDefinition()._option.direction;

            // The plus side is tested first. If its stroke contains the point, the answer is
            // final: when the predicate then rejects the result, null is returned without testing
            // the minus side. For example, with Both and a point on both strokes, a rejecting
            // predicate gives null.
            if (direction == ErrorBarDirection.Both || direction == ErrorBarDirection.Plus)
            {
                annotation = __this._plusAnnotation;
                if (annotation != null && annotation._containStroke(point))
                {
                    // The result reports ElementType.OverlayItem rather than ErrorBarOverlayItem,
                    // with this item as both of its element arguments.
                    result = new HitTestResult(point, __this, __this, ElementType.OverlayItem, null);

                    if (prediction == null)
                    {
                        return result;
                    }

                    if (prediction.predicate(result))
                    {
                        return result;
                    }
                    return null;
                }
            }

            // A Plus-only bar whose plus stroke missed ends here with no hit.
            if (direction != ErrorBarDirection.Both && direction != ErrorBarDirection.Minus)
            {
                return null;
            }

            annotation = __this._minusAnnotation;
            if (annotation == null || !annotation._containStroke(point))
            {
                return null;
            }

            annotationHit = new HitTestResult(point, __this, __this, ElementType.OverlayItem, null);

            // With no prediction, any hit on the minus stroke is accepted as is.
            if (prediction == null)
            {
                return annotationHit;
            }

            if (prediction.predicate(annotationHit))
            {
                return annotationHit;
            }
            return null;
        }
        #endregion

        public override IQueryInterface queryInterface(string name)
        {
            var __this = this;
            switch (true)
            {
                // Answers for the error-bar item model name by returning this item. Every other
                // name is passed to the base.
                case true when name == "IErrorBarOverlayItemModel":
                    return __this;
            }
            return base.queryInterface(name);
        }
    }
}

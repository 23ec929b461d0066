/*
 * Wraps an IAnnotation so the overlay plane can lay it out, draw it, hit-test it and style it,
 * passing each phase to the annotation only once its guard checks pass. The parent view is taken
 * from the overlay's plot view at construction. The annotation is supplied through
 * _updateAnnotation and attached through _bindAttachmentManager, which records the bind state type
 * only when binding succeeds. _refresh runs the customization hook and then the style hook, and
 * _runConditionalFormatRules calls _refresh after its rules are applied.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Annotation item view that want to be rendered on the overlay plane.
    /// </summary>
    public abstract class _AnnotationOverlayItemView : _BaseOverlayItemView<IAnnotationOverlayView>, IAnnotationOverlayItemView
    {
        /// <summary>
        /// Written only by a successful _bindAttachmentManager call and read through the
        /// bindStateType property.
        /// </summary>
        private string bindStateTypeValue;

        protected IView ___parentView;
        protected IAnnotation _annotation;

        public _AnnotationOverlayItemView(IAnnotationOverlayView overlayView)
            : base(overlayView)
        {
            // The parent is the plot view, not the overlay, so _getParentView and the
            // filtered-point check in _isLayoutContextReady both use the plot view.
            ___parentView=overlayView._getPlotView();
        }

        public override IView _getParentView()
        {
            return ___parentView;
        }

        public IAnnotation _getAnnotation()
        {
            return _annotation;
        }
        public void _updateAnnotation(IAnnotation value)
        {
            // A null value is ignored, so this method cannot clear an annotation once one is set.
            if (value != null)
            {
                _annotation = value;
            }
        }

        /// <summary>
        /// Returns str unchanged when parsing yields no syntax, an empty string when evaluation
        /// yields null, and otherwise the evaluated value as text.
        /// </summary>
        public string _parseExcelExpression(string str)
        {
            var engine = _ExcelSyntaxEngine._defaultSyntaxEngine();
            var syntax = engine.parse(str);
            GrapeCity.DataVisualization.Options.DataValueType dataType = null;
            if (syntax != null)
            {
                dataType = engine.evaluate(syntax, _identifierProxy(), _ownerView._getDefinition()._plotConfigOption.plugins, _ownerView._getDefinition()._pluginCollection);
                if (dataType != null)
                {
                    return dataType.toString();
                }
                return "";
            }
            return str;
        }
        protected string bindStateType
        {
            get
            {
                return bindStateTypeValue;
            }
        }

        public void _destruct()
        {
            if(_annotation!=null)
            {
                _annotation._destruct();
            }
        }

        public bool _bindAttachmentManager(AttachmentAgentManager attachManager, string bindStateType)
        {
            var result = false;

            IAttachmentAgent agent;
            // Each empty branch is a failed guard: no annotation, no manager, or a bind that
            // returns no agent. Any of these leaves the result false and bindStateType unchanged.
            if(_annotation==null)
            {
            }
            else if(attachManager==null)
            {
            }
            else if((agent=_annotation._bind(new ProxyAttachmentAgentManager(attachManager, this))) == null)
            {
            }
            else
            {
                // The agent is notified before the bind state type is recorded.
                agent._onAttached(this);
                result = true;
                this.bindStateTypeValue = bindStateType;
            }

            return result;
        }

        public override void _runConditionalFormatRules()
        {
            var runner = new _OverlayItemConditionalFormattingRuleRunner();
            runner._apply(this);

            // Rules run first, so the refresh sees any style changes they make.
            _refresh();
        }

        protected virtual bool _isLayoutContextReady()
        {
            if (_annotation == null)
            {
                return false;
            }
            else
            {
                var parent = ___parentView;

                // A point view that is filtered out blocks layout even when an annotation is
                // present.
                if (parent is IPointView)
                {
                    if (((IPointView)parent)._isFiltered())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected virtual void _customizeAnnotation(IAnnotation annotation)
        {
        }
        protected virtual void _customizeAnnotationStyle(IAnnotation annotation)
        {
            // The owner's annotation style is cloned, so this item's style and the hover colour do
            // not change the owner's style.
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(
                _ownerView._annotationStyle());

            _StyleUtility._applyAllStyle(style, this.style);
            // The hover colour is applied after the item style, so while hovered it overrides both
            // fill and stroke.
            if(_isHover())
            {
                var hoverColor=new _CssColor("red");

                _StyleUtility._applyFill(style, hoverColor);
                _StyleUtility._applyStroke(style, hoverColor);
            }

            // When no annotation is set, no style is applied. _customizeAnnotation is still called
            // with null.
            annotation?._applyCustomStyle(style);
        }

        /// <summary>
        /// update annotation
        /// </summary>
        public void _refresh()
        {
            var annotation = _annotation;

            _customizeAnnotation(annotation);
            _customizeAnnotationStyle(annotation);
        }

        protected virtual void _beforeAnnotationLayout()
        {
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            if(!_isLayoutContextReady())
            {
                // When layout is skipped, a rotatable annotation's matrix is updated with null.
                if(_annotation is IRotatableAnnotation)
                {
                    ((IRotatableAnnotation)_annotation)._updateMatrix(null);
                }
                return;
            }

            _beforeAnnotationLayout();
            _annotation._layout(render, context);
        }

        protected virtual bool _isRenderContextReady()
        {
            if (_annotation == null)
            {
                return false;
            }

            return true;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if(!_isRenderContextReady())
            {
                return;
            }

            _annotation._render(render, context);
        }

        public override IQueryInterface queryInterface(string name)
        {
            IQueryInterface result=null;

            // Only the name "IBoxBounded" is passed to the annotation. Other names, or a null
            // answer from the annotation, fall back to the base lookup.
            if(_annotation == null)
            {
            }
            else if (name != "IBoxBounded")
            {
            }
            else if((result = _annotation.queryInterface(name)) != null)
            {
                return result;
            }

            return base.queryInterface(name);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var result = default(HitTestResult);

            // Only items on the current z level are tested. A stroke hit returns its result only
            // when there is no prediction or the prediction accepts it; otherwise the method
            // returns null.
            if(_zLevel==currentZLevel)
            {
                var annotation = _annotation;

                if(annotation==null)
                {
                }
                else if(annotation._containStroke(point))
                {
                    result = new HitTestResult(point,
                        this, this, GrapeCity.DataVisualization.Options.ElementType.OverlayItem,
                        null);

                    if(prediction == null || prediction.predicate(result))
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        public IAnnotationOverlayView _getAnnotationOverlayView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Returns the same owner view as _getAnnotationOverlayView, typed as the general overlay
        /// view.
        /// </summary>
        public override IOverlayView _getOverlayView()
        {
            return _ownerView;
        }
    }
}

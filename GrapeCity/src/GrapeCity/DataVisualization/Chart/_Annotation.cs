/*
 * Provides a base for chart annotations whose layout and render passes do nothing until an
 * attachment agent is bound, plus a legend builder for line annotation overlays. Each pass calls
 * an overridable hook, opens a render transform, applies the merged annotation style, runs the
 * subclass step and restores the transform, so subclasses only fill in the hooks. The merged style
 * is cached until a new custom style is applied. Positions are shifted by the x and y offsets
 * along given or default directions. The legend builder asks an annotation overlay view for its
 * items and returns an empty list for any other view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    abstract public class _Annotation : IAnnotation, IQueryInterface
    {
        private double _xOffset;
        private double _yOffset;
        /// <summary>
        /// Merged style built by _annotationStyle; _applyCustomStyle sets it back to null so the
        /// next call rebuilds it.
        /// </summary>
        private IStyle _cacheStyle;
        private IStyle _customStyleValue;
        /// <summary>
        /// Set through _bindAttachmentAgent and cleared by _destruct; while it is null, _layout and
        /// _render return at once.
        /// </summary>
        private IAttachmentAgent _agent;
        protected ITransformInfo _transformInfo;

        public abstract IAnnotation _clone();

        public _Annotation()
        {
            _xOffset = _yOffset = 0;
            _transformInfo = null;
        }

        public virtual bool _containStroke(IPoint p)
        {
            return false;
        }
        public virtual bool _contain(IPoint p)
        {
            return false;
        }

        /// <summary>
        /// The base version binds nothing and returns null.
        /// </summary>
        public virtual IAttachmentAgent BindToManager(IAttachmentAgentManager attachmentAgentManager)
        {
            return null;
        }

        public IAttachmentAgent _attachmentAgent()
        {
            return this._agent;
        }

        public void _bindAttachmentAgent(IAttachmentAgent agent)
        {
            this._agent = agent;
        }

        /// <summary>
        /// Only drops the agent reference, which turns later _layout and _render calls into no-ops.
        /// </summary>
        public void _destruct()
        {
            this._agent = null;
        }

        protected virtual void _beforeLayout(IRender render, IRenderContext context)
        {
        }

        protected virtual void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
        }

        protected virtual void _renderAnnotation(IRender render, IRenderContext context)
        {
        }

        protected void _applyStyle(IRender render)
        {

        }

        /// <summary>
        /// The style is applied after beginTransform and before the subclass step, so
        /// _layoutAnnotation runs with the annotation style already on the render.
        /// </summary>
        public void _layout(IRender render, IRenderContext context)
        {
            if (this._agent == null) return;

            this._beforeLayout(render, context);

            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this._annotationStyle());
            this._applyStyle(render);

            this._layoutAnnotation(render, this._agent, context);

            render.restoreTransform();
        }

        protected virtual void _beforeRender(IRender render, IRenderContext context)
        {
        }

        public virtual void _render(IRender render, IRenderContext context)
        {
            if (this._agent == null) return;

            // During a label pass the whole block is skipped, so _beforeRender and _afterRender do
            // not run either.
            if (!context._renderLabel)
            {
                this._beforeRender(render, context);

                render.beginTransform();

                _StyleUtility._applyAllStyle(render, this._annotationStyle());
                this._applyStyle(render);

                this._renderAnnotation(render, context);

                render.restoreTransform();

                // Runs after restoreTransform, outside the styled transform block.
                this._afterRender(render, context);
            }
        }

        protected virtual void _afterRender(IRender render, IRenderContext context)
        {
        }

        public double xOffset
        {
            get
            {
                return this._xOffset;
            }
            set
            {
                this._xOffset = value;
            }
        }

        public double yOffset
        {
            get
            {
                return this._yOffset;
            }
            set
            {
                this._yOffset = value;
            }
        }

        /// <summary>
        /// Returns null when the point is null or either coordinate is NaN. Otherwise it passes the
        /// point to Vector.endPoint twice, first with xDir and xOffset, then with yDir and yOffset.
        /// A null direction falls back to Vector.horizon or Vector.vertical.
        /// </summary>
        protected IPoint _calcPos(IPoint point, Vector xDir, Vector yDir)
        {
            if (point == null) return null;
            if (Functions.isNaN(point.x))
            {
                return null;
            }
            if (Functions.isNaN(point.y))
            {
                return null;
            }
            if (xDir == null)
            {
                xDir = Vector.horizon();
            }
            if (yDir == null)
            {
                yDir = Vector.vertical();
            }

            point = Vector.endPoint(point, xDir, this.xOffset);
            return Vector.endPoint(point, yDir, this.yOffset);
        }

        /// <summary>
        /// Returns null, so _annotationStyle always starts from a style built by _buildStyle.
        /// </summary>
        protected IStyle _defaultStyle()
        {
            return null;
        }

        protected IStyle _customStyle() { return this._customStyleValue; }
        /// <summary>
        /// Clearing the cache makes the next _annotationStyle call merge in the new custom style.
        /// </summary>
        public void _applyCustomStyle(IStyle style)
        {
            this._customStyleValue = style;
            this._cacheStyle = null;
        }

        /// <summary>
        /// Builds the style only once: it picks the default style, or a fresh one from _buildStyle
        /// with every part null, then applies the custom style on top and caches the result.
        /// </summary>
        public virtual IStyle _annotationStyle()
        {
            if (this._cacheStyle != null) return this._cacheStyle;
            IStyle rst;
            if (this._defaultStyle() != null)
            {
                rst = this._defaultStyle();
            }
            else
            {
                rst = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            }
            _StyleUtility._applyAllStyle(rst, this._customStyle());
            this._cacheStyle = rst;
            return this._cacheStyle;
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }

        public ITransformInfo _getTransformInfo()
        {
            return _transformInfo;
        }
    }

    /// <summary>
    /// Supplies legend entries for line annotation overlays by delegating to the overlay view.
    /// </summary>
    public class _LineAnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _LineAnnotationOverlayLegendItemsBuilder(ILineAnnotationDefinition definition)
            : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            // Any other view gets an empty list rather than null.
            if (overlayView is IAnnotationOverlayView)
            {
                return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
            }
            return new List<_ItemizedLegendItemDataModel>();
        }
    }
}

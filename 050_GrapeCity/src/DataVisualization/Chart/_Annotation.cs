using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base class of all chart annotations.
    /// </summary>
    public abstract class _Annotation : IAnnotation, IQueryInterface
    {
        /// <summary>
        /// x offset for this annotation.
        /// </summary>
        private double _xOffset = 0;
        /// <summary>
        /// y offset for this annotation.
        /// </summary>
        private double _yOffset = 0;
        /// <summary>
        /// Annotation style. style = _defaultStyle() + _customStyle()
        /// </summary>
        private IStyle _style;
        /// <summary>
        /// Custom style of annotation.
        /// </summary>
        private IStyle _customerStyle;
        /// <summary>
        /// Container of this annotation.
        /// </summary>
        private IAttachmentAgent _container;

        protected ITransformInfo _transformInfo = null;

        /// <summary>
        /// Creates a new annotation instance.
        /// </summary>
        public _Annotation()
        {
        }

        public abstract IAnnotation _clone();

        public virtual bool _containStroke(IPoint p)
        {
            return false;
        }

        public virtual bool _contain(IPoint p)
        {
            return false;
        }

        public virtual IAttachmentAgent _bind(IAttachmentAgentManager attachmentAgentManager)
        {
            return null;
        }

        public IAttachmentAgent _attachmentAgent()
        {
            return this._container;
        }

        public void _bindAttachmentAgent(IAttachmentAgent agent)
        {
            this._container = agent;
        }

        public void _destruct()
        {
            // Only the container link is dropped; the cached style and offsets remain.
            this._container = null;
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

        public void _layout(IRender render, IRenderContext context)
        {
            // Unbound annotations are skipped, since layout needs the container as its agent.
            if (this._container != null)
            {
                this._beforeLayout(render, context);
                // Style and layout run inside a transform scope; restoreTransform must pair with
                // beginTransform so state does not leak to later drawing.
                render.beginTransform();

                // Annotation style is applied before _applyStyle, so anything _applyStyle sets is
                // applied after it.
                _StyleUtility._applyAllStyle(render, this._annotationStyle());
                this._applyStyle(render);

                this._layoutAnnotation(render, this._container, context);

                render.restoreTransform();
            }
        }

        protected virtual void _beforeRender(IRender render, IRenderContext context)
        {
        }

        public virtual void _render(IRender render, IRenderContext context)
        {
            if (this._container == null)
                return;
            // Annotations draw nothing during the label pass.
            if (context._renderLabel)
                return;

            // _beforeRender runs before the transform scope opens and _afterRender after it
            // closes, so their drawing is not affected by the annotation style.
            this._beforeRender(render, context);
            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this._annotationStyle());
            this._applyStyle(render);

            this._renderAnnotation(render, context);

            render.restoreTransform();

            this._afterRender(render, context);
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

        protected IPoint _calcPos(IPoint point, Vector xDir, Vector yDir)
        {
            // Null or NaN coordinates yield null rather than a position, so callers must handle a
            // missing result.
            if (point == null)
                return null;
            if (Functions.isNaN(point.x))
                return null;
            if (Functions.isNaN(point.y))
                return null;

            // Missing directions fall back to the screen axes, so offsets act as plain x and y
            // shifts.
            if (xDir == null)
                xDir = Vector.horizon();
            if (yDir == null)
                yDir = Vector.vertical();

            // The x offset is applied along xDir first, then the y offset along yDir from that
            // point. With horizontal and vertical defaults, point (10, 20) and offsets (5, -3)
            // give (15, 17).
            return Vector.endPoint(Vector.endPoint(point, xDir, this.xOffset), yDir, this.yOffset);
        }

        /// <summary>
        /// Get default styles for different annotations.
        /// </summary>
        protected IStyle _defaultStyle()
        {
            return null;
        }

        /// <summary>
        /// Get custom style of annotations.
        /// </summary>
        protected IStyle _customStyle()
        {
            return this._customerStyle;
        }

        /// <summary>
        /// Set a custom style for annotation, it will affect both definition and
        /// serialization output.
        /// </summary>
        /// <param name="style"></param>
        public void _applyCustomStyle(IStyle style)
        {
            this._customerStyle = style;
            // Clearing the cached style forces _annotationStyle to merge the new custom style on
            // its next call.
            this._style = null;
        }

        /// <summary>
        /// Get Chart annotation styles.
        /// </summary>
        /// <returns>styles of chart annotation</returns>
        public virtual IStyle _annotationStyle()
        {
            // The merged style is cached; _applyCustomStyle clears the cache so the next call
            // rebuilds it.
            if (this._style != null)
            {
                return this._style;
            }
            var style = this._defaultStyle();
            // Without a default style an empty style is built, so the custom style always has a
            // target to merge into.
            if (style == null)
            {
                style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            }
            // Custom values are merged over the default, so custom settings take precedence.
            _StyleUtility._applyAllStyle(style, this._customStyle());
            this._style = style;
            return this._style;
        }

        /// <summary>
        /// Apply saved style to 'render'.
        /// </summary>
        /// <param name="render">Render to apply style</param>
        protected void _applyStyle(IRender render)
        {
        }

        /// <summary>
        /// Query a known InterfaceType.
        /// </summary>
        /// <param name="name"> name of query interface </param>
        /// <returns>Return 'null' if failed</returns>  
        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }

        /// <summary>
        /// Get the transform info of this annotation.
        /// </summary>
        /// <returns>Transform info</returns>
        public ITransformInfo _getTransformInfo()
        {
            return _transformInfo;
        }


    }
}

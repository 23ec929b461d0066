namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// A base class for annotations that show shape content
    /// </summary>
    /// <typeparam name="T">IShapePrototype</typeparam>
    public class _TemplateAnnotation<T> : _AnchoredPointAnnotation where T : IShapePrototype
    {
        T content;
        /// <summary>
        ///  constructor
        /// </summary>
        public _TemplateAnnotation(double? width = null, double? height = null, double? rotateAngle = null) : base(width, height, rotateAngle)
        {
        }

        /// <summary>
        /// internal method, get content
        /// </summary>
        public T _getContent()
        {
            return content;
        }
        /// <summary>
        /// internal method, set content
        /// </summary>
        /// <param name="value">content</param>
        public void _setContent(T value)
        {
            content = value;
        }

        /// <summary>
        /// internal method, reset the matrix
        /// </summary>
        public void _init()
        {
            // Clearing the matrix makes it be rebuilt on the next layout.
            _matrix = null;
        }
        /// <summary>
        /// internal method, refresh content size 
        /// </summary>
        public void _refreshSize(IRender render)
        {
            if (_getContent() != null)
            {
                content._refresh(render);
                var box = content.Box();
                width = box.width;
                height = box.height;
            }
        }

        /// <summary>
        /// internal method, override method of base class
        /// </summary>
        protected override IPoint _junction(PointAttachInfo info, IMatrix matrix)
        {
            // Assumes content is not null; callers reach this only through layout paths that check
            // it.
            return content._junction(matrix, info);
        }
        /// <summary>
        /// internal method, override method of base class
        /// </summary>
        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            if (_getContent() != null)
            {
                if (agent is _PointAttachmentAgent)
                {
                    var pa = agent as _PointAttachmentAgent;
                    var pointAttachInfo = pa.pointAttachmentInfo(this);
                    if (pointAttachInfo != null)
                    {
                        // The size and offset must be set before laying out against the point,
                        // since layout uses them.
                        _adjustLayoutOffset(render);
                        _layoutWithPointAttachInfo(pointAttachInfo);
                    }
                }
            }

        }

        /// <summary>
        /// Resizes from the content first, then copies the content box into the anchored transform
        /// info so the layout offset matches the content's own left/top, not just its size.
        /// </summary>
        void _adjustLayoutOffset(IRender render)
        {
            _refreshSize(render);
            if (content != null)
            {
                var size = content.Box();
                // The cast assumes the transform info is an _AnchoredTransformInfo; any other type
                // makes t null and the assignments below throw.
                var t = _getMatrixTransformInfo() as _AnchoredTransformInfo;
                t.left = size.left;
                t.top = size.top;
                t.width = size.width;
                t.height = size.height;
            }
        }
        /// <summary>
        /// internal method, override method of base class
        /// </summary>
        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            // Drawing happens only after layout found a connection point; without one the
            // annotation is skipped rather than drawn at an undefined place.
            if ((_getMatrixTransformInfo() as _AnchoredTransformInfo).connectionPoint != null)
            {
                // Content is refreshed for this render pass before the group callback draws it.
                content._renderRefresh(render);
                // The content draws inside a group transformed by _matrix, so it is placed and
                // rotated with the annotation.
                render.drawGroup(null, null, _matrix, new CallbackGroupContentDraw(_draw));
            }
        }

        /// <summary>
        /// internal method, update transform info
        /// </summary>
        /// <param name="info">transform info</param>
        public void _updateTransformInfo(ITransformInfo info)
        {
            _transformInfo = info;
        }

        void _draw(IRender render)
        {
            content.Draw(render);
        }
    }
}

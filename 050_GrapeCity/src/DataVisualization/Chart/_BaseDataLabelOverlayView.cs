/*
 * Builds one data label view per filtered point of the owning plot, lays the labels out, draws
 * those the overlap check leaves visible, hit-tests them topmost first and reports their combined
 * bounds. The label list is created lazily by _labelViews and rebuilt by useData. Drawing reads
 * the cached list directly, so layout or useData must have built it before drawing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseDataLabelOverlayView<TOwnerView, TDefinition> : _BaseOverlayView<TOwnerView, TDefinition>, IDataLabelOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, IBoxBounded
        where TOwnerView : IPlotView
        where TDefinition : IDataLabelDefinition
    {
        /// <summary>
        /// Cached label views; null until first built by _labelViews or useData.
        /// </summary>
        private List<IDataLabelView> _labelViewList;

        public _BaseDataLabelOverlayView(TOwnerView plotView, TDefinition definition) : base(plotView, definition)
        {
            _labelViewList = null;
        }

        /// <summary>
        /// Creates the list on the first call, then returns that same list until useData replaces
        /// it.
        /// </summary>
        public List<IDataLabelView> _labelViews()
        {
            if (_labelViewList == null)
            {
                _labelViewList = _createLabelViews();
            }
            return _labelViewList;
        }

        /// <summary>
        /// Left empty: label views are made per point in _createLabelViews instead.
        /// </summary>
        public override void _buildOverlayItemViews()
        { }

        /// <summary>
        /// Rebuilds unconditionally, replacing any cached list with labels for the owner's current
        /// point views.
        /// </summary>
        public override void useData()
        {
            _labelViewList = _createLabelViews();
        }

        private List<IDataLabelView> _createLabelViews()
        {
            List<IDataLabelView> labelViews = new List<IDataLabelView>();
            TOwnerView ownerView = _ownerView;
            // Points for which the definition returns null get no label and are left out of the
            // list; each created label is also attached to its point view.
            foreach (IPointView pointView in ownerView._filterPointViews())
            {
                IDataLabelView labelView = _createDataLabelView(pointView);
                if (labelView == null)
                    continue;
                ArrayExtension.push(labelViews, new IDataLabelView[] { labelView });
                pointView._dataLabelView(labelView);
            }
            return labelViews;
        }

        /// <summary>
        /// Subclasses can override this to supply labels another way; the default delegates to the
        /// definition.
        /// </summary>
        protected virtual IDataLabelView _createDataLabelView(IPointView point)
        {
            TDefinition definition = _definition;
            return definition._getDataLabelView(point);
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            foreach (IDataLabelView labelView in _labelViews())
            {
                labelView._layoutLabel(render, context);
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Nothing is drawn when the render context turns labels off.
            if (!context._renderLabel)
                return;

            TOwnerView ownerView = _ownerView;
            // Marks overlapping labels according to the owner's overlappingLabels option before
            // drawing, so the loop below can skip them.
            _LabelOverlapChecker._checkOverlap(context, _labelViewList, ownerView._dataPointDataLabelOption().overlappingLabels);
            foreach (IDataLabelView labelView in _labelViewList)
            {
                if (labelView._getOverlap())
                    continue;
                labelView._render(render, context);
            }
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
                return null;

            // Labels are tested in reverse of drawing order, so the one drawn last, and so on top,
            // is hit first; overlapped labels are ignored as in drawing.
            foreach (IDataLabelView labelView in ArrayExtension.reverse(ArrayExtension.concat(_labelViews())))
            {
                if (labelView == null)
                    continue;
                if (labelView._getOverlap())
                    continue;
                HitTestResult result = labelView._hitTest(point, currentZLevel, prediction);
                if (result == null)
                    continue;
                return result;
            }
            return null;
        }

        public IRectangle box()
        {
            List<IRectangle> boxes = new List<IRectangle>();
            foreach (IDataLabelView labelView in _labelViews())
            {
                IBoxBounded boxBounded = labelView.queryInterface("IBoxBounded") as IBoxBounded;
                if (boxBounded != null)
                {
                    ArrayExtension.push(boxes, new IRectangle[] { boxBounded.box() });
                }
            }
            // With no boxed labels there are no bounds, so this returns null rather than an empty
            // rectangle.
            if (boxes.Count <= 0)
                return null;

            return _RectangleUtility._unionOfRectangles(ArrayExtension.toArray(boxes));
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Answers IBoxBounded itself so callers get the union computed by box.
            if (name == "IBoxBounded")
                return BoxBounded._pack(this);
            return base.queryInterface(name);
        }
    }
}

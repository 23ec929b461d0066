/*
 * Builds, places and draws the data labels of one plot. For each point in a Cartesian or sunburst
 * plot, a label shape and a frame are built from the point's label option, and the frame is bound
 * to three attachment agents. Each layout pass first runs the base layout. Then Auto-positioned
 * labels that spill past the inner plot area are re-laid out as Inside, and every label is shifted
 * back into the plot outline. After that the cached smart layouter is built if needed and handed
 * the frames. Drawing follows the overlappingLabels option, and labels marked as overlapped are
 * never rendered.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a class that is used to draw data label.
    /// </summary>
    public class _BELROVANDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, IBelrovanDataLabelDefinition>
    {
        /// <summary>
        /// Built on the first _layoutContent call and reused after that. The Smart branch of
        /// _drawView calls it, so a layout pass must run before any Smart drawing.
        /// </summary>
        private IGCESLineSmartLayouter _smartLayouter;
        /// <summary>
        /// Creates new instance of <see cref="_BELROVANDataLabelOverlayView" />
        /// </summary>
        /// <param name="plotView">Plot related with label</param>
        /// <param name="definition">Definition of given data label</param>
        public _BELROVANDataLabelOverlayView(IPlotView plotView, IBelrovanDataLabelDefinition definition) : base(plotView, definition)
        {
        }

        /// <summary>
        /// Create data label view object from given point view object
        /// </summary>
        /// <param name="pointView">Point view to create label.</param>
        /// <returns>Data label view.</returns>
        protected override IDataLabelView _createDataLabelView(IPointView pointView)
        {
            // A null content means the point shows no label, so no view is created.
            var option = pointView._dataLabel();

            if (option == null)
            {
                return null;
            }
            // Only Cartesian and sunburst points get a label view; every other kind of point
            // returns null.
            if (pointView is ICartesianPointView || pointView is ISunburstPointView)
            {
                // The per-point label option drives the shape's style and position, the frame's
                // offset and shape, and each attachment agent.
                var lableOption = pointView.text as GrapeCity.DataVisualization.Options.IGCESDataLabelOption;
                var baseLableShape = this._createLabelShape(option, pointView, lableOption);
                var labelFrame = this._createDataLabelFrame(pointView, baseLableShape, lableOption);
                // All three agents share the same point, option and shape, and are passed to the
                // manager in this order.
                var attachmentManager = new AttachmentAgentManager(new AttachmentAgent[] { new _BELROVANRadialViewAttachmentAgent(pointView, lableOption, baseLableShape),
                                    new _BELROVANRadialSymbolPointAttachmentAgent(pointView, lableOption, baseLableShape),
                                    new _BELROVANRectViewPointAttachmentAgent(pointView, lableOption, baseLableShape) });
                if (labelFrame != null && baseLableShape != null && attachmentManager != null)
                {
                    // The frame is bound to the manager and returned only when both the frame and
                    // its shape exist.
                    labelFrame.BindToManager(attachmentManager);
                    return labelFrame;
                }
            }
            return null;
        }

        private _BELROVANDataLabelFrame _createDataLabelFrame(IPointView pointView, IGCESLabelShapePrototype baseLableShape, GrapeCity.DataVisualization.Options.IGCESDataLabelOption lableOption)
        {
            // The shape becomes the frame's content, so the frame carries the text, styles and
            // position set in _createLabelShape.
            var labelFrame = new _BELROVANDataLabelFrame(pointView, lableOption);
            labelFrame._setContent(baseLableShape);
            // If the offset cannot be parsed to a coordinate, the frame keeps the offsets it was
            // constructed with.
            var offsetXY = AnnotationLib._parseCoordinateValue(lableOption.offset);
            if (offsetXY != null)
            {
                labelFrame.xOffset = offsetXY.x;
                labelFrame.yOffset = offsetXY.y;
            }
            // A shape content set on the option replaces the frame's shape; otherwise the frame's
            // own shape is kept.
            if (lableOption.shape.content != null)
            {
                labelFrame.shape = lableOption.shape.content;
            }

            return labelFrame;
        }
        private IGCESLabelShapePrototype _createLabelShape(IDataLabelContent option, IPointView pointView, GrapeCity.DataVisualization.Options.IGCESDataLabelOption lableOption)
        {
            var baseLableShape = new _BELROVANLabelShape(option.text);
            baseLableShape.textStyle = lableOption.textStyle;

            baseLableShape.backgroundStyle = lableOption.style;
            if (lableOption.shape.labelCenter != null)
            {
                // labelCenter and shapeScale are read as pairs from elements 0 and 1. Each is
                // applied only when it is set on the option.
                baseLableShape._setShapeLocation(lableOption.shape.labelCenter.get(0), lableOption.shape.labelCenter.get(1));
            }
            if (lableOption.shape.shapeScale != null)
            {
                baseLableShape._setShapeScale(lableOption.shape.shapeScale.get(0), lableOption.shape.shapeScale.get(1));
            }
            // Position is applied last, after style, location and scale.
            baseLableShape._position(lableOption.position);
            return baseLableShape;
        }

        private List<_BELROVANDataLabelFrame> _labelFrames()
        {
            // Rebuilds the list from the current label views on every call. _layoutContent calls
            // this three times, so each step sees the frames as they are at that moment.
            return ArrayExtension.asArray<_BELROVANDataLabelFrame>(this._labelViews());
        }

        /// <summary>
        /// Layout of content of data label.
        /// </summary>
        /// <param name="render">Render to manipulate.</param>
        /// <param name="context">Render context to use.</param>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // The base layout runs first, so the checks below read rectangles that are already
            // laid out. The boundary flip runs before the shift into the outline, so a flipped
            // label is still pulled back inside afterwards.
            base._layoutContent(render, context);
            this.__checkBoundaryOverflow(render, this._ownerView, this._labelFrames(), context);
            this.__checkOverlapApproach(render, this._ownerView, this._labelFrames(), context);
            if (this._smartLayouter == null)
            {
                this._smartLayouter = _BELROVANSmartLayoutBuilder.build(this._ownerView, this._definition._option);
            }
            // Re-initialized on every layout pass with the current frames, even though the
            // layouter itself is cached.
            this._smartLayouter.Initialize(this._labelFrames(), context);
        }

        /// <summary>
        /// Draw label of data in view area.
        /// </summary>
        /// <param name="render">Render to manipulate.</param>
        /// <param name="context">Render context to use.</param>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // When the context turns label rendering off, nothing is drawn, including the overlap
            // checks.
            if (!context._renderLabel)
            {
                return;
            }
            // Hide and HideAll run the overlap check in their own mode. Labels the check marks
            // as overlapped are then skipped by __renderLabels.
            switch (this._ownerView._dataPointDataLabelOption().overlappingLabels)
            {
                case OverlappingLabels.Hide:
                    _LabelOverlapChecker._checkOverlap<IDataLabelView>(context, this._labelViews(), OverlappingLabels.Hide);
                    this.__renderLabels(render, context);
                    break;
                case OverlappingLabels.HideAll:
                    _LabelOverlapChecker._checkOverlap<IDataLabelView>(context, this._labelViews(), OverlappingLabels.HideAll);
                    this.__renderLabels(render, context);
                    break;
                case OverlappingLabels.Smart:
                    // In Smart mode the layouter gets the render step as a callback and decides
                    // when to call it. Nothing renders here directly.
                    this._smartLayouter._layout(new ICallback(() => this.__renderLabels(render, context)), context);
                    break;
                default:
                    // Any other option renders every label. Frames already flagged as overlapped
                    // are still skipped inside __renderLabels.
                    this.__renderLabels(render, context);
                    break;
            }
        }

        private void __renderLabels(IRender render, IRenderContext context)
        {
            foreach (var labelView in this._labelFrames())
            {
                // Overlap flags come from _LabelOverlapChecker or the smart layouter; a flagged
                // label is left out.
                if (labelView._getOverlap())
                {
                    continue;
                }
                labelView._render(render, context);
            }
        }
        private bool __upDownLayout(IPlotView plotView)
        {
            // True only for Cartesian plots whose axis mode is neither Polygonal nor Radial. For
            // example, a sunburst plot or a radial Cartesian plot returns false, and both checks
            // then do nothing.
            if (!(plotView is ICartesianPlotView))
            {
                return false;
            }
            switch (plotView._getDefinition()._plotConfigOption.axisMode)
            {
                case AxisMode.Polygonal:
                    return false;
                case AxisMode.Radial:
                    return false;
            }
            return true;
        }
        private void __checkBoundaryOverflow(IRender render, IPlotView ownerView, List<_BELROVANDataLabelFrame> fVs, IRenderContext context)
        {
            if (!this.__upDownLayout(ownerView))
            {
                return;
            }
            var PlotAreaRect = context._innerPlotAreaRect;

            if (PlotAreaRect == null)
            {
                return;
            }
            // Tolerances in pixels of overflow, by index: 0 top, 1 right, 2 bottom, 3 left. For
            // example, with a plot top of 10 and a label top of 9.2, the overflow is 0.8, which is
            // above 0.5, so the label flips. A label top of 9.7 overflows by only 0.3 and stays.
            var ratios = new List<double> { 0.5, 0.5, 0.5, 0.5 };
            var isSwaped = (ownerView as ICartesianPlotView)._swapAxes();
            foreach (var fV in fVs)
            {
                switch (fV.option.position)
                {
                    // Only labels positioned Auto are candidates for the flip; labels with any
                    // other position keep their placement.
                    case BELROVANPosition.Auto:
                        break;
                    default:
                        continue;
                }
                var outerRect = fV.CloneRectangle();
                if (outerRect == null)
                {
                    continue;
                }
                var isIllegel = false;
                // With swapped axes only horizontal overflow is tested, left before right.
                // Otherwise only vertical overflow is tested, top before bottom.
                if (isSwaped)
                {
                    //left
                    if (PlotAreaRect.left - outerRect.left > ratios.get(3))
                    {
                        isIllegel = true;
                    }
                    //rignt
                    else if (outerRect.right - PlotAreaRect.right > ratios.get(1))
                    {
                        isIllegel = true;
                    }
                }
                else
                {
                    //top
                    if (PlotAreaRect.top - outerRect.top > ratios.get(0))
                    {
                        isIllegel = true;
                    }
                    //bottom
                    else if (outerRect.bottom - PlotAreaRect.bottom > ratios.get(2))
                    {
                        isIllegel = true;
                    }
                }
                if (isIllegel)
                {
                    //flip to inner
                    (fV._getContent() as IRotatableLabelShapePrototype)._position(BELROVANPosition.Inside);
                    // The shape is laid out once as Inside and then set back to Auto, so its
                    // setting still reads Auto for the next layout pass.
                    fV._layoutLabel(render, context);
                    (fV._getContent() as IRotatableLabelShapePrototype)._position(BELROVANPosition.Auto);
                }
            }
        }

        private void __checkOverlapApproach(IRender render, IPlotView ownerView, List<_BELROVANDataLabelFrame> fVs, IRenderContext context)
        {
            if (!this.__upDownLayout(ownerView))
            {
                return;
            }
            // The clamp uses the plot's outline rectangle, not the inner plot area used by the
            // flip. It applies to labels in every position.
            var PlotAreaRect = (ownerView as ICartesianPlotView)._getOutlineRectangle();

            if (PlotAreaRect == null)
            {
                return;
            }
            foreach (var fV in fVs)
            {
                var outerRect = fV.CloneRectangle();
                if (outerRect == null)
                {
                    continue;
                }

                var offsetX = (double)0;
                var offsetY = (double)0;
                //top
                if (outerRect.top < PlotAreaRect.top)
                {
                    offsetY = PlotAreaRect.top - outerRect.top;
                }
                //bottom
                else if (outerRect.bottom > PlotAreaRect.bottom)
                {
                    offsetY = PlotAreaRect.bottom - outerRect.bottom;
                }
                //left
                if (outerRect.left < PlotAreaRect.left)
                {
                    offsetX = PlotAreaRect.left - outerRect.left;
                }
                //rignt
                else if (outerRect.right > PlotAreaRect.right)
                {
                    offsetX = PlotAreaRect.right - outerRect.right;
                }
                //move to inner
                fV._translate(offsetX, offsetY);
            }
        }
    }
}

/*
 * Measures, positions and draws the tick labels of a vertical line axis that sits in a band
 * between two mirrored plot halves. _measure reports the band width as label width plus horizontal
 * padding and records it in the label height list. _layoutContent reads the plot content rectangle
 * that the layout policy puts in the render context. _layoutLabelViews then centres each label
 * horizontally in the padded band at its tick's scale position. Incoming rectangles have width and
 * height swapped and are swapped back before use, and rendering draws only the label views.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingVerticalLineAxisView : _VerticalLineAxisView<ICartesianCoordinateSystemView>
    {
        public _SwingVerticalLineAxisView(ICartesianCoordinateSystemView coordinateSystemView,
            IAxisDefinition axisDefinition
            ) : base(coordinateSystemView,
                axisDefinition
                )
        {
        }

        /// <summary>
        /// Uses suggestedSize.height as the axis length; the band width needed for labels is
        /// subtracted from the caller's suggestedSize, so the passed object is changed.
        /// </summary>
        public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            ISize axisLabelSize = null;
            var axisHeight = new Size(suggestedSize.height, 0);

            _SwingVerticalLineAxisView axisView = this;

            axisView._scaleModel._scale._refresh();

            //clear height of axis labels from last iteration...
            axisView._axisLabelHeightList.splice<double>(0, null);

            render.beginTransform();
            _OptionUtility._applyStyleOption(render, axisView._style());
            _OptionUtility._applyTextStyleOption(render, axisView._textStyle());

            var axisHeightWithLabel = 0.0;

            var axisLabels = axisView._labels();

            // With labels off, axisLabelSize stays null and the band width stays 0.
            if (axisLabels != AxisPosition.None)
            {
                var labelPadding = 0d;
                IPaddingOption paddingOption = axisView._labelStyle().padding;
                // Without a padding option, the default label padding counts once per side; for
                // example, a default of 5 and labels 30 wide give a band of 30 + 10 = 40.
                if (paddingOption == null)
                {
                    labelPadding = axisView._definition._getDefaultLabelPadding() * 2;
                }
                else
                {
                    labelPadding = paddingOption.left.value + paddingOption.right.value;
                }

                axisLabelSize = axisView._measureLabels(render, suggestedSize);
                axisHeightWithLabel += axisLabelSize.width;
                // Padding is added only when the labels take some width, so a zero label width
                // yields a zero band.
                if (axisHeightWithLabel > 0)
                {
                    axisHeightWithLabel += labelPadding;
                }
            }

            suggestedSize.width -= axisHeightWithLabel;
            axisView._axisLabelHeightList.push<double>(new double[] { axisHeightWithLabel });
            render.restoreTransform();

            // An empty axis reports _emptyAxisHeight instead of the measured label band.
            if (!axisView._isEmpty())
            {
                axisHeight.height = axisHeightWithLabel;
            }
            else
            {
                axisHeight.height = axisView._emptyAxisHeight;
            }

            ISize axisTitleSize;
            // The title size is zero only when _position() returns the enum's default value;
            // otherwise it reuses the axis size.
            if (axisView._position() == default(AxisPosition))
            {
                axisTitleSize = new Size(0, 0);
            }
            else
            {
                axisTitleSize = axisHeight;
            }

            return new _AxisViewMetricsResult(axisTitleSize, new Size(axisHeight.width, 0), new Size(axisHeight.width, axisHeightWithLabel), axisLabelSize, null);
        }

        /// <summary>
        /// The incoming rectangle has width and height swapped by the layout policy; they are
        /// swapped back both for the stored rectangle and for label layout.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var axisView = this;
            var plotRect = context._lineCartesianCoordinateSystemContent;
            axisView._updateRectangle(new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width));

            // Without the content rectangle from the context, nothing further is laid out; only
            // the axis rectangle has been updated.
            if (plotRect == null)
            {
                return;
            }

            // Negative sizes are clamped to zero on the context's rectangle object itself, not on
            // a copy made here.
            if (plotRect.width < 0)
            {
                plotRect.width = 0;
            }

            if (plotRect.height < 0)
            {
                plotRect.height = 0;
            }

            axisView._scaleModel._scale._refresh();
            axisView._plotRectangle = plotRect;

            axisView._layoutLabelViews(render, new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width), context);

            if (axisView._overlappingLabels() != OverlappingLabels.Show)
            {
                axisView._overlapAxis(context);
            }

            axisView._setMargin();
        }

        /// <summary>
        /// Works in two passes inside one render transform: first every label is measured against
        /// its overflow size, then each label is placed using that stored measurement.
        /// </summary>
        protected override void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var axisView = this;

            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, axisView._textStyle());
            // The label style is applied after the general text style.
            _OptionUtility._applyTextStyleOption(render, axisView._labelStyle());

            var axisLabelViews = axisView._majorTickLabelViews();

            var angle = axisView._getCorrectAngle().Value;

            var maxLabelWidth = 0d;
            foreach (var tickLabel in axisLabelViews)
            {
                var tickLabelsVisibility = axisView._labels();
                if (tickLabelsVisibility == AxisPosition.None)
                {
                    continue;
                }
                ISize suggestedSize = axisView._labelsOverflowSize(render, rectangle.size, tickLabel, axisLabelViews.Count, axisView._getCorrectAngle().Value);
                tickLabel._measure(render, suggestedSize);
                maxLabelWidth = max(tickLabel._textView()._getMeasureInfo()._size.width, maxLabelWidth);
            }

            var labelPaddingLeft = 0.0;
            var labelPaddingRight = 0.0;
            IPaddingOption paddingOption = null;
            ISize tickSize = null;

            foreach (var tickLabel in axisLabelViews)
            {
                var tickLabelsVisibility = axisView._labels();
                if (tickLabelsVisibility == AxisPosition.None)
                {
                    // When labels are off, each label is still placed, but with a zero size.
                    tickSize = new Size(0, 0);
                }
                else
                {
                    tickSize = tickLabel._textView()._getMeasureInfo()._size;
                }

                var y = axisView._scaleModel._scale.value(tickLabel.tick);
                // A tick whose scale position is null or NaN hides its label and is skipped, so it
                // gets no rectangle or location.
                if (y == null || Functions.isNaN(y))
                {
                    tickLabel._visible = false;
                    continue;
                }

                // The default padding applies to each side and is replaced by both padding option
                // values when an option is set.
                labelPaddingLeft = axisView._definition._getDefaultLabelPadding();
                labelPaddingRight = axisView._definition._getDefaultLabelPadding();
                paddingOption = axisView._labelStyle().padding;

                if (paddingOption != null)
                {
                    labelPaddingLeft = paddingOption.left.value;
                    labelPaddingRight = paddingOption.right.value;
                }

                // Example: a band at left 100, width 40, with padding 5 on each side gives an
                // inner rect starting at 105, width 30, so labels centre at x = 120.
                var innerSize = new Rect(rectangle.left + labelPaddingLeft, rectangle.top, rectangle.width - labelPaddingLeft - labelPaddingRight, rectangle.height);

                {
                    var textAngle = _Util.degree2Rad(angle);
                    var pos = new Point(innerSize.center.x, (double)y);

                    // The rotated shape takes the angle in radians, while _setTextAngle below
                    // takes it in degrees.
                    tickLabel._setRotatedRectangle(new _RectangleShape(
                        pos.x,
                        pos.y,
                        tickSize.width,
                        tickSize.height,
                        textAngle));

                    tickLabel._setTextLocation(pos);
                    tickLabel._setTextAngle(angle);

                    // The layout rectangle is the unrotated label size centred on pos.
                    tickLabel._layout(
                        render,
                        new Rect(pos.x - tickSize.width / 2, pos.y - tickSize.height / 2, tickSize.width, tickSize.height),
                        context
                        );
                }
            }

            render.restoreTransform();
        }

        /// <summary>
        /// This override renders the label views and nothing else.
        /// </summary>
        protected override void _renderContentGroup(IRender groupRender
            , IRenderContext context)
        {
            this._renderLabelViews(groupRender, context);
        }
    }
}

/*
 * Sizes a positioned rectangle annotation to fit its measured multi-line text, then draws the text
 * inside it. Layout measures the text through the render, at either the fixed width or up to the
 * maximum width, and stores width and height in a _TextTransformInfo before the base layout runs.
 * Just before rendering, if the transform info reports that it was not lerped, layout is redone
 * with the annotation's styles applied. Rendering draws the base rectangle only when there is a
 * visible fill or stroke. A TextRenderState then draws the text in a nested group that clips only
 * when the text overflows the inner box.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PositionTextAnnotation : _PositionRectangleAnnotation
    {
        TextOverflow? __textOverflow;
        HAlign? __textAlignment;

        public _PositionTextAnnotation(TextOverflow? overflow, HAlign? textAlignment)
            : base()
        {
            __textOverflow = overflow;
            __textAlignment = textAlignment;
        }

        double? __fixedWidth = null;

        public double? fixedWidth
        {
            get
            {
                return __fixedWidth;
            }
            set
            {
                // Null, zero and negative values all become null, so layout falls back to
                // maxWidth; for example, setting 0 clears a previous fixed width.
                __fixedWidth = value.HasValue ? value.Value > 0 ? value : null : null;
            }
        }


        double __maxWidth = Double.MaxValue;

        public double maxWidth
        {
            get
            {
                return __maxWidth;
            }
            set
            {
                // Non-positive values are ignored, and the Double.MaxValue default leaves the
                // width effectively unbounded.
                if (value > 0) __maxWidth = value;
            }
        }

        string __text = null;

        public string text
        {
            get
            {
                return __text;
            }
            set
            {
                // Null is ignored, but an empty string is stored, and layout then skips this
                // annotation.
                if (value != null) __text = value;
            }
        }

        protected TextOverflow _textOverflow()
        {
            return _NativeExtension._toNonNullEnum(__textOverflow, TextOverflow.Wrap);
        }

        protected HAlign _textAlignment()
        {
            // Wrap overflow with no explicit alignment gives Left. Any other overflow mode with no
            // alignment gives Center, and an explicit alignment always wins.
            return _textOverflow() == TextOverflow.Wrap && __textAlignment == null ? HAlign.Left : _NativeExtension._toNonNullEnum(__textAlignment, HAlign.Center);
        }

        protected override IMatrixTransformInfo _createTransformInfo()
        {
            return new _TextTransformInfo();
        }

        private bool _notAfter(bool? lerped)
        {
            // True only when lerped is explicitly false; null counts as not lerped.
            return lerped != null && !lerped.Value;
        }

        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            // With no text, neither sizing nor base layout runs, so the transform info keeps
            // whatever size it already had.
            if (__text != null && __text != "")
            {
                var tmp = _getMatrixTransformInfo() as _TextTransformInfo;
                tmp.text = __text;
                _layoutText(render, tmp);
                base._layoutAnnotation(render, agent, context);
            }
        }

        protected override void _beforeRender(IRender render, IRenderContext context)
        {
            var tmp = _getMatrixTransformInfo() as _TextTransformInfo;
            if (_notAfter(tmp._lerped))
            {
                // Styles are applied so that measuring uses the same settings as drawing, and
                // restoreTransform undoes them afterwards.
                render.beginTransform();
                _StyleUtility._applyAllStyle(render, _annotationStyle());
                _applyStyle(render);
                _layoutText(render, _attachmentAgent(), context);
                render.restoreTransform();
            }
            base._beforeRender(render, context);
        }

        void _layoutText(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            var tmp = _getMatrixTransformInfo() as _TextTransformInfo;
            // The connection point from before this relayout is restored afterwards, so this pass
            // changes only width and height.
            var cp = tmp.connectionPoint.clone();
            _layoutText(render, tmp);
            base._layoutAnnotation(render, agent, context);
            tmp.connectionPoint.x = cp.x;
            tmp.connectionPoint.y = cp.y;
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            var tmp = new TextRenderState();
            tmp.owner = this;
            tmp.transformInfo = _getMatrixTransformInfo() as _TextTransformInfo;
            if (tmp.transformInfo.text == null || tmp.transformInfo.connectionPoint == null) return;
            // Background and border come from the base rectangle and are skipped when they would
            // be invisible.
            if (!_ColorUtility._isTransparent(render.fill) || render.strokeWidth > 0)
            {
                base._renderAnnotation(render, context);
            }
            tmp.strokeWidthValue = _strokeWidth();
            tmp.overflowMode = _textOverflow();
            // Stroke is removed from both sides. The 0.001 of slack lets text whose measured size
            // equals the box pass the overflow checks in DrawTextGroup.
            tmp.innerHeight = tmp.transformInfo.height - tmp.strokeWidthValue * 2 + 0.001;
            tmp.innerWidth = tmp.transformInfo.width - tmp.strokeWidthValue * 2 + 0.001;
            tmp.metrics = render.measureMultiLineString(tmp.transformInfo.text, tmp.innerWidth, _textOverflow(), null);
            // Centers the text vertically. For example, height 40, stroke 2 and text 20 give top +
            // 2 + (40 - 4 - 20) / 2 = top + 10; text taller than the box is clamped to top +
            // stroke.
            tmp.topPosition = tmp.transformInfo.top + tmp.strokeWidthValue + Math.Max((tmp.transformInfo.height - tmp.strokeWidthValue * 2 - tmp.metrics.size.height) / 2, 0);
            // A box with no room inside the stroke draws no text.
            if (tmp.innerWidth <= 0 || tmp.innerHeight <= 0) return;
            render.drawGroup(null, null, _matrix, new CallbackGroupContentDraw(tmp.DrawTextGroup));
        }

        void _layoutText(IRender render, ITransformInfo ti)
        {
            var tmp = ti as _TextTransformInfo;
            string text = tmp.text;
            double wd = _strokeWidth();
            TextOverflow to1 = _textOverflow();
            IMultiLineStringMetricsResult mr;
            if (fixedWidth != null)
            {
                mr = render.measureMultiLineString(text, fixedWidth.Value - wd, to1, null);
                tmp.width = fixedWidth.Value + wd;
            }
            else
            {
                mr = render.measureMultiLineString(text, maxWidth - wd, to1, null);
                // Example: text measured at 80, stroke 2 and maxWidth 100 give min(82, 100) + 2 =
                // 84. With a fixed width of 50, measuring uses 48 and the width becomes 52.
                tmp.width = Math.Min(mr.size.width + wd, maxWidth) + wd;
            }
            // Height always adds the stroke on both sides, whichever width branch ran.
            tmp.height = mr.size.height + wd * 2;
        }

        private sealed class TextRenderState
        {
            public _TextTransformInfo transformInfo;
            public _PositionTextAnnotation owner;
            public IMultiLineStringMetricsResult metrics;
            public double innerWidth;
            public double innerHeight;
            public double strokeWidthValue;
            public double topPosition;
            public TextOverflow overflowMode;
            public CallbackGroupContentDraw drawCallback;

            internal void DrawTextGroup(IRender render)
            {
                IRegion rect = null;
                // A clip region is built only when the text exceeds the inner box; otherwise rect
                // stays null and nothing is clipped.
                if (metrics.size.width > innerWidth || metrics.size.height > innerHeight)
                {
                    rect = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(transformInfo.left + strokeWidthValue, topPosition, innerWidth, innerHeight);
                }
                if (drawCallback == null)
                {
                    // Created on first use and reused on later draws of this state.
                    drawCallback = new CallbackGroupContentDraw(DrawTextContent);
                }
                render.drawGroup(null, rect, null, drawCallback);
            }

            internal void DrawTextContent(IRender render)
            {
                // Height is the measured text height, not innerHeight, so alignment works within
                // the text block that starts at topPosition.
                IRectangle rect1 = new Rect(transformInfo.left + strokeWidthValue, topPosition, innerWidth, metrics.size.height);
                render.drawMultiLineString(transformInfo.text, rect1, overflowMode, owner._textAlignment(), null, null, null);
            }
        }
    }
}

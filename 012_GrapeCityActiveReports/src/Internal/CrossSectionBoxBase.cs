/*
 * Draws a rectangular, optionally rounded box whose height spans report sections, one piece per
 * page. Render lets the base class turn the page's section draw records into DrawInstance spans.
 * It draws each span as a border plus an optional background fill, then keeps unfinished spans for
 * the next page. When a span starts before the page or carries on past it, the box is drawn taller
 * than the span and clipped, so the open edge and its corners fall outside the visible area. The
 * border goes straight onto a DrawCanvas, while the fill is appended as canvas commands to the
 * caller's backitems collection. ControlIdentityLine is an invisible, near-zero-sized control that
 * only carries an integer identity and renders nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Math = System.Math;

namespace GrapeCity.ActiveReports.Internal
{
    // The section document's page (the core document holds a Page too).
    using Page = GrapeCity.ActiveReports.Document.Section.Page;
    internal class ControlIdentityLine : ARControl, IRenderableItem
    {
        private readonly int _controlIdentity;

        internal ControlIdentityLine(int identity)
        {
            Visible = false;
            m_size = new SizeF(0, 0.00001f);
            _controlIdentity = identity;
        }

        public int ControlIdentity => _controlIdentity;

        void IRenderableItem.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
        {
        }
    }

    internal class CrossSectionBoxBase : SectionLineBase
    {
        /// <summary>
        /// Box width, used as-is for every span; the height comes from each DrawInstance.
        /// </summary>
        private readonly float _width;
        private readonly CornersRadius _cornersRadius;
        private readonly Color _backColor;
        /// <summary>
        /// When true, the top and bottom edges are drawn on every page piece, whatever the span's
        /// state.
        /// </summary>
        private readonly bool _closeBorder;
        /// <summary>
        /// Margin added to the clip box on closed edges and on both sides so those strokes are not
        /// cut; a closed bottom gets three times this margin.
        /// </summary>
        private const float ClipDelta = 1f;
        /// <summary>
        /// Radii below this count as square corners. It is also the tolerance for treating the four
        /// radii as equal, and it is passed on to DrawRoundRect.
        /// </summary>
        private const float Precision = 0.01f;

        /// <summary>
        /// Only the default radius is set here; corners without their own value fall back to it
        /// through the ?? lookups in DrawRunningInstance.
        /// </summary>
        public CrossSectionBoxBase(SectionBoundary start, SectionBoundary end, float width, float radius, float lineWeight,
            LineStyle lineStyle, Color color, Color backColor, bool closeBorder)
            : base(start, end, lineWeight, lineStyle, color)
        {
            _cornersRadius.Default = radius;
            _backColor = backColor;
            _width = width;
            _closeBorder = closeBorder;
        }

        /// <summary>
        /// Any per-corner radius left null falls back to radius when drawing.
        /// </summary>
        public CrossSectionBoxBase(SectionBoundary start, SectionBoundary end, float width, float radius, float? radiusTL, float? radiusTR, float? radiusBR, float? radiusBL, float lineWeight,
            LineStyle lineStyle, Color color, Color backColor, bool closeBorder)
            : base(start, end, lineWeight, lineStyle, color)
        {
            _cornersRadius = new CornersRadius
            {
                Default = radius,
                TopLeft = radiusTL,
                TopRight = radiusTR,
                BottomRight = radiusBR,
                BottomLeft = radiusBL,
            };
            
            _backColor = backColor;
            _width = width;
            _closeBorder = closeBorder;
        }

        /// <summary>
        /// CreateDrawInstances fills _instances for this page. ClearDrawInstances must run after
        /// drawing so that unfinished spans survive as Continued for the next page.
        /// </summary>
        public override void Render(Page page, DeviceInfo info, ITextLayoutService textLayout,
            IImageConverterService imageConverterService, DrawContextRegistry drawingLog, ICollection<CanvasItem> backitems)
        {
            CreateDrawInstances(page, drawingLog);
            foreach (var instance in _instances)
            {
                DrawRunningInstance(page, info, textLayout, imageConverterService, instance, backitems);
            }

            ClearDrawInstances();
        }

        /// <summary>
        /// Draws one span: the border goes onto the page canvas and the background is added as
        /// commands to backitems, both inside ControlInfoBegin/End.
        /// </summary>
        private void DrawRunningInstance(Page page, DeviceInfo info, ITextLayoutService textLayout,
                    IImageConverterService imageConverterService, DrawInstance instance, ICollection<CanvasItem> backitems)
        {
            // closeRight is false for spans that began on an earlier page (Continued or
            // JustFinished); it governs the top edge, which is then moved above the clip. && binds
            // tighter than ||, so _closeBorder overrides the state test.
            bool closeRight = instance.State != DrawInstanceState.Continued &&
                       instance.State != DrawInstanceState.JustFinished ||
                       _closeBorder;
            // closeBottom is false for spans that go on to a later page (Continued or UnFinished);
            // the bottom edge is then moved below the clip.
            bool closeBottom = instance.State != DrawInstanceState.Continued &&
                      instance.State != DrawInstanceState.UnFinished ||
                      _closeBorder;
            bool isWriteClip = !closeRight || !closeBottom;
            // Half of _lineWeight / 144, used to inset the rectangles; for example, _lineWeight 1
            // gives 1/288, about 0.0035.
            float lineWeight = _lineWeight / 144f / 2; //  least line ceil
            float y = instance.Start;
            float x = instance.X;
            float width = _width;
            float height = instance.End - instance.Start;

            // close border condition with radius
            float incHeight = Math.Min(height, width);
            
            // Each corner uses its own radius if set, else Default, else 0.
            float radiusTL = _cornersRadius.TopLeft ?? _cornersRadius.Default.GetValueOrDefault();
            float radiusTR = _cornersRadius.TopRight ?? _cornersRadius.Default.GetValueOrDefault();
            float radiusBR = _cornersRadius.BottomRight ?? _cornersRadius.Default.GetValueOrDefault();
            float radiusBL = _cornersRadius.BottomLeft ?? _cornersRadius.Default.GetValueOrDefault();
           
            // draw border

            page.ControlInfoBegin(ControlType.CrossSectionBox, "CrossSectionBox", RectangleF.FromLTRB(x, y, x + width, y + height));
            // Only the border is drawn through this canvas; the background goes to backitems.
            DrawCanvas drawTo = new DrawCanvas(info, textLayout, imageConverterService, page);
            // loperY and loperHeight hold the clip box so the background can reuse it; they stay 0
            // when no clip is set.
            float loperY = 0;
            float loperHeight = 0;
            // check close border condition
            if (isWriteClip)
            {
                // set out of range clip border
                drawTo.SaveClip();
                // Computed from the unchanged span, before y and height are extended below. A
                // closed top gets ClipDelta above it and a closed bottom gets 3 × ClipDelta below
                // it, while an open side is clipped exactly at the span edge. For example, with y
                // 2, height 4, top open and bottom closed, loperY is 2 and loperHeight is 7.
                loperY = closeRight ? y - ClipDelta : y;
                loperHeight = closeRight ? height + ClipDelta  : height;
                loperHeight = closeBottom ? loperHeight + ClipDelta * 3 : loperHeight;
                // The clip also reaches ClipDelta beyond the left and right edges.
                drawTo.IntersectClip(x - ClipDelta, loperY, width + ClipDelta * 2, loperHeight);
            }

            drawTo.BackColor = Color.Transparent;
            drawTo.ForeColor = _color;
            // Each open edge is pushed out by incHeight, the smaller of span height and width, so
            // the edge and its rounded corners land outside the clip. For example, with y 2,
            // height 4, width 1 and the top open, y becomes 1 and height 5, while the clip still
            // starts at 2.
            height = closeBottom ? height : height + incHeight;
            height = closeRight ? height : height + incHeight;
            y = closeRight ? y : y - incHeight;
            RectangleF rect = new RectangleF(x, y, width, height);
            if (_lineStyle == LineStyle.Double)
            {
                // A double line is drawn as two nested outlines with a dash pen one third of
                // _lineWeight wide, cast to short.
                drawTo.PenStyle = PenStyles.Dash;
                drawTo.PenWidth = (short) (_lineWeight / 3);
                // Any corner at or above Precision switches to rounded drawing, and every radius
                // is capped at incHeight; DrawRoundRect takes them in the order TL, TR, BL, BR.
                if (radiusTL >= Precision || radiusTR >= Precision ||
                    radiusBR >= Precision || radiusBL >= Precision)
                {
                    // external
                    drawTo.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height,
                        Math.Min(radiusTL, incHeight),
                        Math.Min(radiusTR, incHeight),
                        Math.Min(radiusBL, incHeight),
                        Math.Min(radiusBR, incHeight), Precision
                        );
                    // inner
                    rect.Inflate(- lineWeight / 3 * 4, - lineWeight / 3 * 4);
                    // The cap is recomputed from the shrunk rectangle, and ToInternalEdge reduces
                    // each inner radius by 4 × lineWeight, with a floor of lineWeight.
                    incHeight = Math.Min(rect.Width, rect.Height);
                    drawTo.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height,
                        Math.Min(ToInternalEdge(radiusTL, lineWeight * 2), incHeight),
                        Math.Min(ToInternalEdge(radiusTR, lineWeight * 2), incHeight),
                        Math.Min(ToInternalEdge(radiusBL, lineWeight * 2), incHeight),
                        Math.Min(ToInternalEdge(radiusBR, lineWeight * 2), incHeight), Precision
                    );
                }
                else
                {
                    // external
                    rect.Inflate(- lineWeight / 3 , - lineWeight / 3);
                    // The square outer outline is drawn inset by lineWeight / 3, and the inner one
                    // after a further inset of 4/3 of lineWeight.
                    drawTo.DrawRect(rect);
                    // inner
                    rect.Inflate(-lineWeight / 3 * 4, - lineWeight / 3 * 4);
                    drawTo.DrawRect(rect);
                }
            }
            else
            {
                // The LineStyle value is cast numerically through byte to a pen style.
                drawTo.PenStyle = (PenStyles) (byte) _lineStyle;
                drawTo.PenWidth = (short)_lineWeight;
                if (radiusTL >= Precision || radiusTR >= Precision ||
                    radiusBR >= Precision || radiusBL >= Precision)
                {
                    // external
                    drawTo.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height,
                        Math.Min(radiusTL, incHeight),
                        Math.Min(radiusTR, incHeight),
                        Math.Min(radiusBL, incHeight),
                        Math.Min(radiusBR, incHeight), Precision
                    );
                }
                else
                {
                    // external
                    rect.Inflate(- lineWeight , - lineWeight);
                    // For square corners the rectangle is inset by lineWeight on every side before
                    // drawing.
                    drawTo.DrawRect(rect);
                }
            }

            // remove border
            if (isWriteClip)
            {
                // Pairs with the SaveClip above, so the background commands are not affected by
                // the border clip.
                drawTo.RestoreClip();
            }

            // draw background color
            if (_backColor.ToArgb() != new Color().ToArgb())
            {
                // No fill is emitted for the empty Color (ARGB 0) or for Color.Transparent; two
                // checks are needed because Transparent's ARGB value is not 0.
                if (_backColor.ToArgb() != Color.Transparent.ToArgb())
                {
                    if (isWriteClip)
                    {
                        // The fill gets the same clip box as the border, converted to inches with
                        // the page units and DPI, between the PopClipRect added here and the
                        // PushClipRect added after the fill.
                        backitems.Add(new ClipRect(CanvasType.PopClipRect));

                        backitems.Add(new IntersectClip(new RectangleF(
                            ConvertUnitsToInches(page.Units, x - ClipDelta, info.DpiX),
                            ConvertUnitsToInches(page.Units, loperY, info.DpiY),
                            ConvertUnitsToInches(page.Units, width + (ClipDelta * 2), info.DpiX),
                            ConvertUnitsToInches(page.Units, loperHeight, info.DpiY))));
                    }
                    // rectEx is the extended rectangle, so the fill's open edges are clipped the
                    // same way as the border's.
                    var rectEx = new RectangleF(x, y, width, height); // outer rect witch is equal to background color border
                    backitems.Add(new BackColor(_backColor));
                    backitems.Add(new PenWidth((short)_lineWeight));
                    backitems.Add(new PenStyle(PenStyles.Solid));
                    // When all four radii are within Precision of each other, one RoundRect using
                    // radiusTL capped at incHeight is added; otherwise RoundRectEx carries each
                    // corner separately.
                    if (radiusTL >= Precision || radiusTR >= Precision ||
                        radiusBR >= Precision || radiusBL >= Precision)
                    {
                        // draw rounded background color
                        if (IsAlmostEqual (Precision, radiusTL,radiusTR, radiusBR, radiusBL))
                        {
                            float radius = Math.Min(radiusTL, incHeight);
                            backitems.Add(
                                new RoundRect(rectEx.Left, rectEx.Top, rectEx.Width, rectEx.Height, radius, radius)
                            );
                        }
                        else
                        {
                            backitems.Add(
                                new RoundRectEx(rectEx.Left, rectEx.Top, rectEx.Width, rectEx.Height,
                                    Math.Min(radiusTL, incHeight),
                                    Math.Min(radiusTR, incHeight),
                                    Math.Min(radiusBL, incHeight),
                                    Math.Min(radiusBR, incHeight)
                                )
                            );
                        }
                    }
                    else
                    {
                        // draw plain background color
                        backitems.Add(new Rect(rectEx.Left, rectEx.Top, rectEx.Width, rectEx.Height));
                    }
                    // After the fill, pen style, back color and pen width are set back to Dash,
                    // White and 1 in backitems.
                    backitems.Add(new PenStyle(PenStyles.Dash));
                    backitems.Add(new BackColor(Color.White));
                    // remove background color border
                    if (isWriteClip)
                    {
                        // set out of range clip border
                        backitems.Add(new ClipRect(CanvasType.PushClipRect));
                    }

                    backitems.Add(new PenWidth((short)1));
                }
            }
            // Closes the ControlInfoBegin opened before drawing.
            page.ControlInfoEnd();
        }

        /// <summary>
        /// Inner radius is outEdge less 2 × lineThink, never below lineThink / 2. It is called with
        /// lineThink = 2 × lineWeight, so radius 0.25 with lineWeight 0.0035 gives 0.25 − 0.014 =
        /// 0.236.
        /// </summary>
        private float ToInternalEdge(float outEdge, float lineThink)
        {
            return Math.Max(outEdge - (lineThink * 2), lineThink / 2);
        }

        /// <summary>
        /// True when value1 lies strictly within precision of value2; values exactly precision
        /// apart count as different.
        /// </summary>
        private static bool IsAlmostEqual(float precision, float value1, float value2)
        {
            return value1 < value2 + precision &&
                   value1 > value2 - precision;
        }
        
        /// <summary>
        /// Every extra value is compared with value1, not with its neighbour; for example, 0.1,
        /// 0.105, 0.1 at precision 0.01 gives true.
        /// </summary>
        private bool IsAlmostEqual(float precision, float value1, float value2, params float[] values)
        {
            if (!IsAlmostEqual(precision, value1, value2))
            {
                return false;
            }
            foreach (var value in values)
            {
                if (!IsAlmostEqual(precision, value1, value))
                {
                    return false;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// Converts a length in page units to inches: centimetres are divided by 2.54, Document
        /// units by 300 and pixels by dpi, while inches pass through unchanged; any other unit
        /// throws ArgumentOutOfRangeException. For example, 5.08 cm gives 2.
        /// </summary>
        internal static float ConvertUnitsToInches(Units units, float value, float dpi)
        {
            switch (units)
            {
                case Units.Centimeters:
                    return value / 2.54f;
                case Units.Document:
                    return value / 300f;
                case Units.Pixels:
                    return value / dpi;
                case Units.Inches:
                    return value;
                default:
                    throw new System.ArgumentOutOfRangeException("value");
            }
        }
    }
}

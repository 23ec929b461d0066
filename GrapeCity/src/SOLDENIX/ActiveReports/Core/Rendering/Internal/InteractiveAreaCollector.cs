/*
 * Holds two rendering helpers. InteractiveAreaCollector takes actions and prebuilt interactive
 * areas and appends them to the layout area's InteractivityAreas list. It turns area-relative
 * rectangles into absolute ones by adding the area's Left and Top, and names each entry from the
 * area name plus a running counter; toggle, sorting and FinishLinks calls do nothing.
 * DelayedContentQueue stores text draws with their canvas, transform and clip. It later draws them
 * all in one pass, re-deriving alignment and rotation and filling in page numbers for
 * table-of-contents entries, then empties itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    ///     Store and work with the actions and tooltips for the current area.
    /// </summary>
    internal sealed class InteractiveAreaCollector : ILinkCollector, IInteractiveAreaRenderer
    {
        private readonly ILayoutArea _area;
        /// <summary>
        /// This counter keeps entry names unique within one collector, for example "Area0" and then
        /// "Area1".
        /// </summary>
        private int _i;

        /// <summary>
        ///     Creates instance of <see cref="InteractiveAreaCollector" />
        /// </summary>
        /// <param name="area">Layout area.</param>
        public InteractiveAreaCollector(ILayoutArea area)
        {
            _area = area;
        }

        public void AddAction(ActionBase action, RectangleF rectangle, int depth, Matrix3x2 transform)
        {
            // When the area has no list, actions are dropped without error.
            if(_area.InteractivityAreas == null)
                return;

            if (action is HyperLinkAction)
            {
                // These defaults, a zero offset and page 1, apply when the content range is not an
                // IOffsetContentRange.
                var pt = new PointF(0,0);
                var currentPage = 1;
                var sharedContentRange = _area.ContentRange as IOffsetContentRange;
                if (sharedContentRange != null)
                {
                    pt = sharedContentRange.Offset;
                    currentPage = sharedContentRange.CurrentPageNumber;
                }

                var isStaticRange = _area.ContentRange as IStaticContentRange;
                if (isStaticRange != null)
                {
                    // The offset is applied only for static ranges. For example, a rectangle at
                    // (10,10) with an offset of (0,500) moves to (10,510) before the area's Left
                    // and Top are added.
                    rectangle = new RectangleF(
                        new PointF(rectangle.X + pt.X, rectangle.Y + pt.Y),
                        rectangle.Size);
                }
                var rangeF = RegionEx.CreateRegion(
                new RectangleF(rectangle.Location + new SizeF(_area.Left, _area.Top), rectangle.Size));

                // A hyperlink on a static range is added only when the range's current page
                // matches the area's page; otherwise it is skipped.
                if (isStaticRange == null || _area.Page == null || currentPage == _area.Page.PageNumber)
                {
                    AddInteractiveArea(rangeF, action);
                    return;
                }
            }
            else
            {
                // Other actions get no offset and no page check.
                var rangeF = RegionEx.CreateRegion(
                    new RectangleF(rectangle.Location + new SizeF(_area.Left, _area.Top), rectangle.Size));
                AddInteractiveArea(rangeF, action);
            }
        }

        private void AddInteractiveArea(RegionEx region, ActionBase action, Tooltip tooltip = null)
        {
            // The cast requires the action to implement IAction, and otherwise throws
            // InvalidCastException.
            _area.InteractivityAreas.Add(new InteractiveArea($"{_area.Name}{_i++}", region, (IAction)action, tooltip));
        }

        public void FinishLinks()
        {
        }

        public void AddToggle(string id, int depth, RectangleF rectangle)
        {
        }

        public void AddSorting(string id, int depth, RectangleF rectangle)
        {
        }

        /// <summary>
        /// A prebuilt area is added as given, with no offset, no counter name, and nothing done
        /// when the list is null.
        /// </summary>
        public void RenderInteractiveArea(InteractiveArea area)
        {
            _area.InteractivityAreas?.Add(area);
        }
    }
    internal sealed class DelayedContentQueue
    {
        /// <summary>
        /// Entries are drawn in the order they were added.
        /// </summary>
        private readonly IList<DelayedTextEntry> _list = new List<DelayedTextEntry>();

        public void AddDelayedContent(IDrawingCanvas canvas, Matrix3x2 transform, RectangleF clipRect, DelayedTextInfo info)
        {
            // The entry clones the brush, so each queued draw owns a brush that is disposed after
            // it is drawn.
            _list.Add(new DelayedTextEntry(canvas, transform, clipRect, info));
        }

        public void RenderDelayedContent(IBookmarkService bookmarkService, ITextMetricsProvider textMetricsProvider)
        {
            foreach (var delayedText in _list)
            {
                var matrix = delayedText.Transform;
                var layoutRectangle = delayedText.LayoutRectangle;
                // Alignment and rotation are recomputed only for text boxes flagged with delayed
                // content or a document map path. The alignment is written back into the shared
                // Format.
                if (delayedText.TextBox is ITextBox t && (t.Characteristics & (Characteristics.HasDelayedContent | Characteristics.HasDocumentMapPath)) != 0)
                {
                    delayedText.Format.Alignment = t.Style.GetHorizontalAlignment(delayedText.TextBox.Value);
                    var horzAlign = delayedText.Format.Alignment;
                    var vertAlign = delayedText.Format.LineAlignment;

                    // The style angle is negated before it is used for the rotation matrix.
                    float angle = -t.Style.Angle;

                    if (angle != 0.0)
                    {
                        // For vertical angles, width and height are swapped for measuring. For
                        // example, a 1000 by 300 rectangle at 90 degrees is measured as 300 by
                        // 1000.
                        var textMeasure = ReportItemExtensions.IsVerticalAngled(angle) ? new SizeF(delayedText.LayoutRectangle.Height, delayedText.LayoutRectangle.Width) : new SizeF(delayedText.LayoutRectangle.Width, delayedText.LayoutRectangle.Height);
                        var textSize = RenderHelpers2.MeasureText(textMetricsProvider, t, delayedText.Text ?? delayedText.TextBox.ContentValue, textMeasure, false);
                        // The rotation is composed before the entry transform, and the layout size
                        // becomes the measured text size. The clip below still uses the original
                        // rectangle.
                        matrix = RenderHelpers2.GetTextRotationMatrix(angle, horzAlign, vertAlign, delayedText.LayoutRectangle, textSize, false) * delayedText.Transform;
                        layoutRectangle.Width = textSize.Width;
                        layoutRectangle.Height = textSize.Height;
                    }
                }

                // By default the text is read when the canvas asks for it, from the entry text or
                // else the item's content value.
                Func<string> getText = () => delayedText.Text ?? delayedText.TextBox.ContentValue;
                var text = delayedText.Text ?? delayedText.TextBox.ContentValue;

                object toc = delayedText.TextBox as ITocItem;
                // This applies only to table-of-contents items that show page numbers when a
                // bookmark service is available. A trailing "???" is replaced with the resolved
                // page, so "Intro ???" with page 7 becomes "Intro 7", and the getter then returns
                // this fixed text.
                if (toc is ITocItem textBox && textBox.TocLevel.Style.DisplayPageNumber && bookmarkService != null)
                {
                    var k = bookmarkService.ResolvePageNumber(textBox.Action.BookmarkLink);
                    if ( k != null && text.EndsWith("???"))
                        text = text.Substring(0, text.Length - 3) + k;

                    getText = () => text;
                }

                var delayedRendererCanvas = delayedText.Canvas as IDelayedContentRenderer;
                // Push and pop bracket the transform and clip changes, so they do not carry over
                // to the next entry drawn on the same canvas.
                delayedText.Canvas.PushState();
                delayedText.Canvas.Transform = matrix;
                delayedText.Canvas.IntersectClip(delayedText.LayoutRectangle);
                // A clip rectangle with zero width or height means no extra clip.
                if (delayedText.ClipBounds.Width > 0 && delayedText.ClipBounds.Height > 0)
                    delayedText.Canvas.IntersectClip(delayedText.ClipBounds);

                // A canvas that renders delayed content itself gets the getter and the adjusted
                // rectangle; any other canvas draws the resolved text directly.
                if (delayedRendererCanvas != null)
                {
                    var delayedTextInfo = new DelayedTextInfo(delayedText.Font, delayedText.Brush, layoutRectangle, delayedText.Format, delayedText.TextBox, getText);
                    delayedRendererCanvas.RenderDelayedContent(delayedTextInfo);
                }
                else
                {
                    delayedText.Canvas.DrawString(text, delayedText.Font, delayedText.Brush, layoutRectangle, delayedText.Format);
                }

                delayedText.Canvas.PopState();
                // The cloned brush is released once its draw is done.
                delayedText.Dispose();
            }

            // Clearing means a second call draws nothing until new entries are queued.
            _list.Clear();
        }

        /// <summary>
        /// Snapshots the canvas, transform, font, layout rectangle and clip at queue time. Text,
        /// format and item are read through from the stored info.
        /// </summary>
        private struct DelayedTextEntry : IDisposable
        {
            public readonly IDrawingCanvas Canvas;
            public readonly Matrix3x2 Transform;
            public readonly FontInfo Font;
            public readonly BrushEx Brush;
            public readonly RectangleF LayoutRectangle;
            public readonly RectangleF ClipBounds;
            private readonly DelayedTextInfo _info;

            public DelayedTextEntry(IDrawingCanvas canvas, Matrix3x2 transform, RectangleF clipRect, DelayedTextInfo info)
            {
                Canvas = canvas;
                Transform = transform;
                Font = info.Font;
                Brush = (BrushEx)info.Brush.Clone();
                LayoutRectangle = info.LayoutRectangle;
                ClipBounds = clipRect;
                _info = info;
            }

            public string Text => _info.Text;
            public StringFormatEx Format => _info.Format;
            public ITextItem TextBox => _info.TextBox;

            public void Dispose()
            {
                Brush.Dispose();
            }
        }
    }
}

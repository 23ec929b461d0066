/*
 * Records report drawing as canvas items, adding group markers, delayed-text placeholders and
 * target-device switches, and replays such a stream onto an IDrawingCanvas. Draw decodes a stream
 * with FilteredBinaryCanvasSerializer.ReadMeta and hands the items to DrawItems. DrawItems drives
 * the base Draw with a predicate whose closure state tracks the current device and any hidden
 * group. Delayed text gets its content and alignment from an IDelayedStateProvider at replay time
 * and is rotated when a metrics provider and a text item with an angle are available.
 */
using System;
using System.Drawing;
using System.IO;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public class FilteredMetaCanvas : MetaCanvas
    {
        protected FilteredMetaCanvas(IMetaCanvasItemWriter canvasSerializer, IImageWriter images, Func<Stream, SizeF> svgMeasurer) : base(canvasSerializer, images, svgMeasurer)
        {

        }

        public void RenderAction(IAction action, RectangleF area, int pageNumber)
        {

        }

        internal class GroupStartCanvasItem : CanvasItem
        {
            public readonly string GroupId;

            public GroupStartCanvasItem(string groupId)
            {
                GroupId = groupId;
            }
        }

        internal class GroupEndCanvasItem : CanvasItem
        {
            public GroupEndCanvasItem()
            {
            }
        }

        /// <summary>
        /// A placeholder whose font, brush, rectangle and format are fixed when recorded, while its
        /// text and alignment are looked up by TextBoxId when drawn.
        /// </summary>
        internal class DelayedTextCanvasItem : CanvasItem
        {
            public readonly FontInfo Font;
            public readonly BrushEx Brush;
            public readonly RectangleF LayoutRectangle;
            public readonly StringFormatEx Format;
            public readonly string TextBoxId;

            public DelayedTextCanvasItem(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, string textBoxId)
            {
                Font = font;
                Brush = brush;
                LayoutRectangle = layoutRectangle;
                // The format is cloned because RenderDelayedText sets Alignment on this copy.
                // Without the clone it would change the caller's StringFormatEx object.
                Format = format.Clone();
                TextBoxId = textBoxId;
            }
        }

        internal class SetTargetDeviceCanvasItem : CanvasItem
        {
            public readonly TargetDeviceKind DeviceKind;

            public SetTargetDeviceCanvasItem(TargetDeviceKind deviceKind)
            {
                DeviceKind = deviceKind;
            }
        }

        /// <summary>
        /// Each GroupStart needs a matching GroupEnd. If a group is hidden and its end marker never
        /// comes, DrawItems drops every item after it.
        /// </summary>
        public void GroupStart(string itemId)
        {
            AddItem(new GroupStartCanvasItem(itemId));
        }

        public void GroupEnd()
        {
            AddItem(new GroupEndCanvasItem());
        }

        /// <summary>
        /// The new device kind applies to every following item until the next switch.
        /// </summary>
        public void SetTargetDevice(TargetDeviceKind td)
        {
            AddItem(new SetTargetDeviceCanvasItem(td));
        }

        public void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, string id)
        {
            AddItem(new DelayedTextCanvasItem(font, brush, layoutRectangle, format, id));
        }
        [Obsolete("Use version with metrics provider")]
        public static void Draw(IDrawingCanvas canvas, Stream stream, IDelayedStateProvider delayed, IImageStore images,
            TargetDeviceKind deviceKind)
        {
            Draw(canvas, stream, delayed, images, deviceKind, null);
        }

        public static void Draw(IDrawingCanvas canvas, Stream stream, IDelayedStateProvider delayed, IImageStore images,
            TargetDeviceKind deviceKind, ITextMetricsProvider metricsProvider)
        {
            // No filter is passed, so items are dropped only by the device test or by a hidden
            // group.
            DrawItems(canvas, FilteredBinaryCanvasSerializer.ReadMeta(new BinaryReader(stream)), delayed, images, deviceKind, null, metricsProvider);
        }

        /// <summary>Draws the items as Draw does; an item that passes is drawn only when filter (if any) returns true for it.</summary>
        public static void DrawItems(IDrawingCanvas canvas, System.Collections.Generic.IEnumerable<CanvasItem> items, IDelayedStateProvider delayed, IImageStore images,
            TargetDeviceKind deviceKind, Func<CanvasItem, bool> filter, ITextMetricsProvider metricsProvider = null)
        {
            // The closure state carries over from one predicate call to the next, so the items
            // must be fed through once, in stream order.
            var skipUntilEndOfGroup = false;
            // Groups opened inside the hidden group, whose ends do not end the hidden group.
            var nestedGroups = 0;

            // Items that come before any device switch are tested against TargetDeviceKind.All.
            TargetDeviceKind currentDevice = TargetDeviceKind.All;

            Draw(canvas, items, images, a =>
            {
                // Inside a hidden group everything up to its own group end is dropped, except
                // device switches, which still update the current device; the ends of groups
                // nested in it are counted off first.
                if (skipUntilEndOfGroup && !(a is SetTargetDeviceCanvasItem))
                {
                    // Example: hidden group A contains group B. B's start raises the count to 1,
                    // and B's end lowers it to 0 and is dropped. A's end then falls through to the
                    // cases below, which clear the skip flag.
                    if (a is GroupStartCanvasItem)
                        nestedGroups++;
                    if (!(a is GroupEndCanvasItem))
                        return false;
                    if (nestedGroups > 0)
                    {
                        nestedGroups--;
                        return false;
                    }
                }

                // Device switch items are never passed on for drawing. They only update the
                // current device, even inside a hidden group.
                if (a is SetTargetDeviceCanvasItem setTargetCanvas)
                {
                    currentDevice = setTargetCanvas.DeviceKind;
                    return false;
                }

                // An item is kept only when the current device and the requested kind share a
                // flag. A group marker rejected here changes no group state.
                if ((currentDevice & deviceKind) == 0)
                {
                    return false;
                }

                switch (a)
                {
                    // When there is no provider, no case matches, so the item is not rendered
                    // here.
                    case DelayedTextCanvasItem delayedTextCanvasItem when delayed != null:
                        RenderDelayedText(canvas, delayed, delayedTextCanvasItem, metricsProvider);
                        break;
                    case GroupStartCanvasItem groupStartCanvasItem:
                        // Without a provider the group is treated as visible, like the delayed text
                        // case above.
                        if (delayed != null && !delayed.GroupVisible(groupStartCanvasItem.GroupId))
                        {
                            skipUntilEndOfGroup = true;
                        }

                        break;
                    // Any group end that gets this far clears skipping, including the end of a
                    // visible group.
                    case GroupEndCanvasItem _:
                        skipUntilEndOfGroup = false;
                        break;
                }

                return filter?.Invoke(a) ?? true;
            });
        }

        private static void RenderDelayedText(IDrawingCanvas canvas, IDelayedStateProvider delayedState, DelayedTextCanvasItem canvasItem, ITextMetricsProvider metricsProvider)
        {
            // The provider's alignment overwrites the item's cloned format each time the item is
            // drawn.
            var stringState = delayedState.GetDelayedString(canvasItem.TextBoxId);
            canvasItem.Format.Alignment = stringState.Alignment;

            var matrix = canvas.Transform;
            var layoutArea = canvasItem.LayoutRectangle;
            
            var text = stringState.Value;
            // Rotation is applied only when the provider is an IDelayedTextStateProvider, a
            // metrics provider is given, and a text item with a non-zero angle is found. Otherwise
            // the text is drawn in its recorded rectangle under the current transform.
            if (delayedState is IDelayedTextStateProvider contentModule && metricsProvider != null)
            {
                var textItem = contentModule.GetDelayedTextItem(canvasItem.TextBoxId);
                if (textItem != null && textItem.Style.Angle != 0f)
                {
                    var textBoxThis = textItem;
                    var alignment = stringState.Alignment;
                    var lineAlignmentEx = StyleExtensions.GetVerticalAlignment(textBoxThis.Style);
                    // When IsVerticalAngled accepts the negated angle, the size limits are
                    // swapped. For example, a 100 by 20 rectangle is measured within 20 by 100.
                    var num = -textBoxThis.Style.Angle;
                    var maxSize = (!ReportItemExtensions.IsVerticalAngled(num)
                        ? new SizeF(canvasItem.LayoutRectangle.Width, canvasItem.LayoutRectangle.Height)
                        : new SizeF(canvasItem.LayoutRectangle.Height, canvasItem.LayoutRectangle.Width));
                    var sizeToConsider = RenderHelpers2.MeasureText(metricsProvider, textBoxThis, text, maxSize, false);
                    // The rotation matrix is placed on the left of the product with the canvas's
                    // current transform.
                    matrix = RenderHelpers2.GetTextRotationMatrix(num, alignment, lineAlignmentEx, canvasItem.LayoutRectangle, sizeToConsider, false) * matrix;

                    // The rectangle keeps its recorded X and Y but takes the measured size.
                    layoutArea.Width = sizeToConsider.Width;
                    layoutArea.Height = sizeToConsider.Height;
                }
            }
            
            // PushState and PopState bracket the transform change, so later items are drawn with
            // the canvas's earlier transform.
            canvas.PushState();

            canvas.Transform = matrix;
            var brush = ConvertBrush(canvas, canvasItem.Brush);

            canvas.DrawString(text, canvasItem.Font, brush, layoutArea, canvasItem.Format);

            canvas.PopState();
        }
    }
}

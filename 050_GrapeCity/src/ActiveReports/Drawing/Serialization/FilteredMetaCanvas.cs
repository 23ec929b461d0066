/*
 * Records group markers, target-device switches and patchable text as extra canvas items, and
 * replays such a recording onto a real canvas. During replay, DrawItems filters the item sequence:
 * groups that the delayed content reports as invisible are skipped together with their nested
 * groups, and items recorded under a device kind that shares no bit with the requested kind are
 * dropped. Delayed text is handed to the delayed content for rendering. Device state and
 * hidden-group state carry from item to item in the order the items were recorded.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public class FilteredMetaCanvas : MetaCanvas, IPatchableCanvas
    {
        protected FilteredMetaCanvas(IMetaCanvasItemWriter canvasSerializer, IImageWriter images, Func<Stream, SizeF> svgMeasurer)
        : base(canvasSerializer, images, svgMeasurer)
        {
        }


        public void GroupStart(string itemId)
            => AddItem(new GroupStartCanvasItem(itemId));

        public void GroupEnd()
            => AddItem(new GroupEndCanvasItem());

        public void SetTargetDevice(TargetDeviceKind td)
            => AddItem(new SetTargetDeviceCanvasItem(td));

        public void DrawPatchableString(PatchTargetId id, string text, FontInfo font, BrushEx brush, RectangleF bounds, StringFormatEx format)
        {
            AddItem(new DelayedTextCanvasItem(font, brush, bounds, format, id, text));
        }

        /// <summary>
        /// Patches are not applied during recording, so this method always throws.
        /// </summary>
        public void ApplyPatchToString(PatchTargetId id, StringPatch patch)
        {
            throw new InvalidOperationException("This method should not be called on ReportMetaCanvas.");
        }

        /// <summary>
        /// Reads the filtered binary format through FilteredBinaryCanvasSerializer, starting at the
        /// stream's current position, and replays it.
        /// </summary>
        public static void Draw(IDrawingCanvas canvas, Stream stream, ReportMetaCanvas.DelayedContent delayed, IImageStore images, TargetDeviceKind deviceKind)
        {
            var items = FilteredBinaryCanvasSerializer.ReadMeta(new BinaryReader(stream));
            DrawItems(canvas, items, delayed, images, deviceKind);
        }

        /// <summary>
        /// beforeItemDraw lets a caller veto an item before any of the filtering below, and
        /// returning false from it skips the item.
        /// </summary>
        protected static void DrawItems(IDrawingCanvas canvas, IEnumerable<CanvasItem> items, ReportMetaCanvas.DelayedContent delayed, IImageStore images, TargetDeviceKind deviceKind, Func<CanvasItem, bool> beforeItemDraw = null)
        {
            // One flag for the hidden group, cleared by its own group end; the groups nested in it
            // are counted so that their ends are passed over.
            var itemGroupHidden = false;
            var nestedGroups = 0;
            // Starting at All means that items recorded before any device switch are kept for any
            // requested kind that shares a bit with All.
            var currentDevice = TargetDeviceKind.All;
            // The callback returns false for items it withholds and true for items it lets through
            // to Draw.
            Draw(canvas, items, images, item =>
            {
                if (beforeItemDraw != null && !beforeItemDraw(item))
                    return false;

                if (itemGroupHidden)
                {
                    // Inside a hidden group only its own group end and device switches get
                    // through, so that the group end can clear the flag.
                    if (item is GroupStartCanvasItem)
                        nestedGroups++;
                    if (!(item is GroupEndCanvasItem) && !(item is SetTargetDeviceCanvasItem))
                        return false;
                    if (item is GroupEndCanvasItem && nestedGroups > 0)
                    {
                        nestedGroups--;
                        return false;
                    }
                }

                // Device switches update the state even inside a hidden group, and they are never
                // passed on themselves.
                if (item is SetTargetDeviceCanvasItem sdk)
                {
                    currentDevice = sdk.DeviceKind;
                    return false;
                }

                // This is a bitwise test: the item is kept only when the current device kind and
                // the requested kind have at least one flag in common.
                if ((currentDevice & deviceKind) == 0)
                    return false;

                switch (item)
                {
                    case DelayedTextCanvasItem delayedText:
                        // The delayed content renders the text under its patch id; when there is
                        // no delayed content, nothing is drawn here for it.
                        delayed?.RenderDelayedContent(canvas, delayedText.PatchId, delayedText);
                        break;
                    case GroupStartCanvasItem group:
                        // A missing DelayedContent counts as visible, while GroupVisible returning
                        // false hides the items that follow until this group's end.
                        itemGroupHidden = !(delayed?.GroupVisible(group.GroupId) ?? true);
                        break;
                    case GroupEndCanvasItem _:
                        itemGroupHidden = false;
                        break;
                }

                return true;
            });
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
        }

        internal class DelayedTextCanvasItem : CanvasItem
        {
            public readonly FontInfo Font;
            public readonly BrushEx Brush;
            public readonly RectangleF LayoutRectangle;
            public readonly StringFormatEx Format;
            public readonly PatchTargetId PatchId;
            public readonly string Text;

            public DelayedTextCanvasItem(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, PatchTargetId patchId, string text)
            {
                Font = font;
                Brush = brush;
                LayoutRectangle = layoutRectangle;
                Format = format.Clone();
                PatchId = patchId;
                Text = text;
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
    }
}

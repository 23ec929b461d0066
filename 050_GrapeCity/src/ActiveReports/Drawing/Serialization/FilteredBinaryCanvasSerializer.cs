/*
 * Writes the four filtered canvas item kinds (group start, group end, delayed text and
 * target-device switch) as a one-byte code followed by their fields, and reads them back, leaving
 * every other item to the base serializer. ReadItems must read the fields in exactly the order
 * WriteItem writes them.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using static GrapeCity.ActiveReports.Drawing.Serialization.FilteredMetaCanvas;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public class FilteredBinaryCanvasSerializer : BinaryCanvasSerializer
    {
        public FilteredBinaryCanvasSerializer(Stream stream)
        : base(stream)
        {
        }

        /// <summary>
        /// Items of the four filtered kinds get their own code byte, and anything else is written
        /// by the base serializer unchanged.
        /// </summary>
        public override void WriteItem(MetaCanvas.CanvasItem item)
        {
            switch (item)
            {
                case GroupStartCanvasItem groupStart:
                    Writer.Write((byte)FilteredCanvasItems.GroupStart);
                    Writer.Write(groupStart.GroupId);
                    break;
                case GroupEndCanvasItem _:
                    Writer.Write((byte)FilteredCanvasItems.GroupEnd);
                    break;
                case DelayedTextCanvasItem text:
                    {
                        // The Ensure calls receive the writer and return table indices, so they
                        // run before the item's code byte is written; the reader looks these
                        // indices up in ctx.Brushes, ctx.Fonts and ctx.Formats.
                        var brushIndex = EnsureBrush(Writer, text.Brush);
                        var fontIndex = EnsureFont(Writer, text.Font);
                        var formatIndex = EnsureStringFormat(Writer, text.Format);
                        Writer.Write((byte)FilteredCanvasItems.DelayedText);
                        // Indices are stored as 16-bit values to match ReadUInt16 on the reading
                        // side.
                        Writer.Write((ushort)brushIndex);
                        Writer.Write((ushort)fontIndex);
                        Writer.Write((ushort)formatIndex);
                        WriteRectangleF(Writer, text.LayoutRectangle);
                        // The patch id goes out as text and is read back with int.Parse, so its
                        // ToString form has to be an integer.
                        Writer.Write(text.PatchId.ToString());
                        Writer.Write(text.Text);
                    }
                    break;
                case SetTargetDeviceCanvasItem td:
                    Writer.Write((byte)FilteredCanvasItems.SetDeviceKind);
                    // The device kind is stored in a single byte and cast back to TargetDeviceKind
                    // when it is read.
                    Writer.Write((byte)td.DeviceKind);
                    break;
                default:
                    base.WriteItem(item);
                    break;
            }
        }

        public static IEnumerable<MetaCanvas.CanvasItem> ReadMeta(BinaryReader reader)
        {
            return ReadItems(reader);
        }

        protected static IEnumerable<MetaCanvas.CanvasItem> ReadItems(BinaryReader reader, Func<ReadContext, int, MetaCanvas.CanvasItem> beforeReadItem = null)
        {
            return ReadMeta(reader, (ctx, code) =>
            {
                // A non-null result from the hook wins, which lets a subclass handle a code before
                // the built-in cases do.
                var item = beforeReadItem?.Invoke(ctx, code);
                if (item != null)
                    return item;

                switch ((FilteredCanvasItems)code)
                {
                    case FilteredCanvasItems.GroupStart:
                        return new GroupStartCanvasItem(reader.ReadString());
                    case FilteredCanvasItems.GroupEnd:
                        return new GroupEndCanvasItem();
                    case FilteredCanvasItems.DelayedText:
                        {
                            var brushIndex = reader.ReadUInt16();
                            var fontIndex = reader.ReadUInt16();
                            var formatIndex = reader.ReadUInt16();
                            var layoutRectangle = ReadRectangleF(reader);
                            var targetId = reader.ReadString();
                            var text = reader.ReadString();
                            // Fields come back in write order (brush, font, format, rectangle,
                            // patch id, text), even though the constructor takes the font before
                            // the brush.
                            return new DelayedTextCanvasItem(ctx.Fonts[fontIndex], ctx.Brushes[brushIndex], layoutRectangle, ctx.Formats[formatIndex], new PatchTargetId(int.Parse(targetId)), text);
                        }
                    case FilteredCanvasItems.SetDeviceKind:
                        return new SetTargetDeviceCanvasItem((TargetDeviceKind)reader.ReadByte());
                    default:
                        return null;
                }
            });
        }

        protected enum FilteredCanvasItems
        {
            GroupStart = 23,
            GroupEnd = 24,
            DelayedText = 25,
            SetDeviceKind = 26
        }
    }
}

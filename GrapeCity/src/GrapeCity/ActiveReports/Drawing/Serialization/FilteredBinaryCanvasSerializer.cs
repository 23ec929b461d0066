/*
 * Extends the binary canvas format with four more item kinds: group start, group end, delayed text
 * and device switch. WriteItem writes these four kinds and hands every other item to the base
 * serializer. ReadItems plugs the matching decoder into the base ReadMeta loop. The stream stays
 * readable only while the write and read sides agree on the type codes and the field order of each
 * record.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public class FilteredBinaryCanvasSerializer : BinaryCanvasSerializer
    {
        /// <summary>
        /// The codes run from 23 through 26 and are written as single bytes. Both WriteItem and
        /// ReadItems cast to and from these values, so renumbering one changes how streams already
        /// written are read.
        /// </summary>
        private enum FilteredCanvasItems
        {
            GroupStart = 23,
            GroupEnd,
            DelayedText,
            SetDeviceKind
        }

        public FilteredBinaryCanvasSerializer(Stream stream) : base(stream)
        {
        }

        public override void WriteItem(MetaCanvas.CanvasItem item)
        {
            switch (item)
            {
                case FilteredMetaCanvas.GroupStartCanvasItem groupStart:
                    Writer.Write((byte)FilteredCanvasItems.GroupStart);
                    // GroupId is written with BinaryWriter.Write(string), which is length-prefixed
                    // and throws on null.
                    Writer.Write(groupStart.GroupId);
                    break;

                case FilteredMetaCanvas.GroupEndCanvasItem _:
                    Writer.Write((byte)FilteredCanvasItems.GroupEnd);
                    break;

                case FilteredMetaCanvas.DelayedTextCanvasItem delayed:
                    // The Ensure calls run before the type byte is written, so anything they put
                    // in the stream comes ahead of this record. The record itself keeps only the
                    // returned positions.
                    var brushPos = EnsureBrush(Writer, delayed.Brush);
                    var fontPos = EnsureFont(Writer, delayed.Font);
                    var formatPos = EnsureStringFormat(Writer, delayed.Format);

                    Writer.Write((byte)FilteredCanvasItems.DelayedText);
                    // Each position is narrowed to ushort. The reader reads three UInt16 values in
                    // the same order: brush, font, format.
                    Writer.Write((ushort)brushPos);
                    Writer.Write((ushort)fontPos);
                    Writer.Write((ushort)formatPos);
                    WriteRectangleF(Writer, delayed.LayoutRectangle);

                    // The text box id is written as a length-prefixed string. At replay it is used
                    // to look up the real text, which is not stored here.
                    Writer.Write(delayed.TextBoxId);
                    break;

                case FilteredMetaCanvas.SetTargetDeviceCanvasItem setTarget:
                    Writer.Write((byte)FilteredCanvasItems.SetDeviceKind);

                    // The device kind takes one byte, and the reader casts that byte straight back
                    // to TargetDeviceKind.
                    Writer.Write((byte)setTarget.DeviceKind);
                    break;

                default:
                    base.WriteItem(item);
                    break;
            }
        }

        /// <summary>
        /// No extra decoder is supplied, so only the base codes and this class's four codes are
        /// understood.
        /// </summary>
        public static IEnumerable<MetaCanvas.CanvasItem> ReadMeta(BinaryReader reader) => ReadItems(reader, null);

        /// <summary>Reads the items as ReadMeta does, asking readItem first for each type code (null: not its code).</summary>
        protected static IEnumerable<MetaCanvas.CanvasItem> ReadItems(BinaryReader reader, System.Func<ReadContext, int, MetaCanvas.CanvasItem> readItem)
        {
            return ReadMeta(reader, (context, itemInt) =>
            {
                var own = readItem?.Invoke(context, itemInt);
                if (own != null)
                    return own;
                // Casting an int to the enum never fails. Codes outside 23–26 reach the default
                // branch and yield null.
                var item = (FilteredCanvasItems) itemInt;
                switch (item)
                {
                    case FilteredCanvasItems.GroupStart:
                        return new FilteredMetaCanvas.GroupStartCanvasItem(reader.ReadString());
                    case FilteredCanvasItems.GroupEnd:
                        return new FilteredMetaCanvas.GroupEndCanvasItem();
                    case FilteredCanvasItems.DelayedText:
                        // The fields are read in write order: brush, font and format positions,
                        // then the rectangle, then the id. The constructor below takes font before
                        // brush.
                        var brushPos = reader.ReadUInt16();
                        var fontPos = reader.ReadUInt16();
                        var formatPos = reader.ReadUInt16();
                        var layoutRect = ReadRectangleF(reader);

                        var text = reader.ReadString();

                        // The stored positions index the font, brush and format tables gathered by
                        // the read context. The constructor clones the format it receives.
                        return new FilteredMetaCanvas.DelayedTextCanvasItem(context.Fonts[fontPos], context.Brushes[brushPos],
                            layoutRect, context.Formats[formatPos], text);
                    case FilteredCanvasItems.SetDeviceKind:
                        return new FilteredMetaCanvas.SetTargetDeviceCanvasItem((TargetDeviceKind) reader.ReadByte());
                    default:
                        return null;
                }
            });
        }
    }
}

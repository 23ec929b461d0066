/*
 * Turns a sequence of canvas drawing commands into a compact binary stream, and reads such a
 * stream back into commands. WriteItem emits one record per command: a one-byte CanvasItems code
 * followed by its fields. Pens, brushes, fonts and string formats are written once as separate
 * definition records and are then referred to by a 16-bit index. The per-instance dictionaries
 * assign those indexes in first-use order, and ReadMeta rebuilds the same indexes by appending
 * each definition to a ReadContext list in stream order, so a stream must be read from its start.
 * Each Write helper is paired with a Read helper that must consume the same fields in the same
 * order.
 */
namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Drawing.Drawing2D;
    using static MetaCanvas;
    
    /// <summary>
    /// Writing and reading are separate. The write side keeps its state in instance fields, while
    /// ReadMeta is static and keeps its state in a ReadContext it creates for each call.
    /// </summary>
    public class BinaryCanvasSerializer : IMetaCanvasItemWriter, System.IDisposable
    {
        /// <summary>
        /// Protected so that subclasses overriding WriteItem can append their own records to the
        /// same stream. Strings go through its length-prefixed encoding.
        /// </summary>
        protected readonly BinaryWriter Writer;
        /// <summary>
        /// Each resource dictionary maps a resource already written to the index it was given. The
        /// index is the dictionary's size at insertion, so ids run 0, 1, 2 in first-use order and
        /// must match that resource's position in the matching ReadContext list. Lookup uses the
        /// key type's equality, so equal resources share one record.
        /// </summary>
        private IDictionary<StringFormatEx, int> _formats = new Dictionary<StringFormatEx, int>();
        private IDictionary<FontInfo, int> _fonts = new Dictionary<FontInfo, int>();
        private IDictionary<BrushEx, int> _brushes = new Dictionary<BrushEx, int>();
        /// <summary>
        /// Pens follow the same scheme. Ids are written to the stream as 16-bit values.
        /// </summary>
        private IDictionary<MetaPen, int> _pens = new Dictionary<MetaPen, int>();

        /// <summary>
        /// The BinaryWriter created here encodes strings as UTF-8 by default, and disposing it
        /// closes the stream passed in.
        /// </summary>
        public BinaryCanvasSerializer(Stream stream)
        {
            this.Writer = new BinaryWriter(stream);
        }

        /// <summary>
        /// Dispatches on the runtime type of the item. For items that use a pen, brush, font or
        /// format, the Ensure calls run before the type byte is written, because a resource not
        /// seen before emits its own definition record at that point. The reader must already hold
        /// that definition in its context when it meets the item that refers to it. An item whose
        /// type matches no case writes nothing.
        /// </summary>
        public virtual void WriteItem(MetaCanvas.CanvasItem item)
        {
            switch (item)
            {
                case MetaCanvas.DrawLineCanvasItem drawLine:
                {
                    // Example: the first DrawLine with a new pen writes 0x0F and the pen fields,
                    // then 0x01, id 0 as two bytes, and four floats for the two points. A later
                    // line with an equal pen writes only the second part.
                    var penId = (ushort)this.EnsurePen(this.Writer, drawLine.Pen);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawLine);
                    this.Writer.Write(penId);
                    WritePointF(this.Writer, drawLine.From);
                    WritePointF(this.Writer, drawLine.To);
                }
                    break;
                // Push and pop carry no payload; the type byte alone is the whole record.
                case MetaCanvas.PopStateCanvasItem _:
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.PopState);
                    break;
                case MetaCanvas.PushStateCanvasItem _:
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.PushState);
                    break;
                // The rectangle is written as x, y, width and height floats, 16 bytes after the
                // type byte.
                case MetaCanvas.IntersectClipRectCanvasItem clipRect:
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.IntersectClipRect);
                    WriteRectangleF(this.Writer, clipRect.Rect);
                    break;
                case MetaCanvas.IntersectClipPathCanvasItem clipPath:
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.IntersectClipPath);
                    WritePath(this.Writer, clipPath.Path);
                    break;
                case MetaCanvas.DrawRectangleCanvasItem drawRect:
                {
                    var penId = (ushort)this.EnsurePen(this.Writer, drawRect.Pen);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawRectangle);
                    this.Writer.Write(penId);
                    WriteRectangleF(this.Writer, drawRect.Rect);
                }
                    break;
                case MetaCanvas.DrawEllipseCanvasItem drawEllipse:
                {
                    var penId = (ushort)this.EnsurePen(this.Writer, drawEllipse.Pen);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawEllipse);
                    this.Writer.Write(penId);
                    WriteRectangleF(this.Writer, drawEllipse.Rect);
                }
                    break;
                case MetaCanvas.DrawStringCanvasItem drawString:
                {
                    // New definitions are written in the order format, font, brush. The item
                    // itself then stores the ids as font, format, brush, and ReadMeta's DrawString
                    // case reads them in that same order.
                    var formatId = this.EnsureStringFormat(this.Writer, drawString.Format);
                    var fontId = this.EnsureFont(this.Writer, drawString.Font);
                    var brushId = this.EnsureBrush(this.Writer, drawString.Brush);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawString);
                    this.Writer.Write(drawString.Value);
                    WriteRectangleF(this.Writer, drawString.Rectangle);
                    this.Writer.Write((ushort)fontId);
                    this.Writer.Write((ushort)formatId);
                    this.Writer.Write((ushort)brushId);
                }
                    break;
                case MetaCanvas.FillRectangleCanvasItem fillRect:
                {
                    var brushId = this.EnsureBrush(this.Writer, fillRect.Brush);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.FillRectangle);
                    this.Writer.Write((ushort)brushId);
                    WriteRectangleF(this.Writer, fillRect.Rect);
                }
                    break;
                case MetaCanvas.FillEllipseCanvasItem fillEllipse:
                {
                    var brushId = this.EnsureBrush(this.Writer, fillEllipse.Brush);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.FillEllipse);
                    this.Writer.Write((ushort)brushId);
                    WriteRectangleF(this.Writer, fillEllipse.Rect);
                }
                    break;
                case MetaCanvas.DrawAndFillPathCanvasItem drawAndFillPath:
                {
                    // This is the one case whose ids are written as signed 16-bit values. A null
                    // brush or pen, which EnsureResource maps to -1, therefore survives the round
                    // trip, and ReadMeta turns any negative id back into null.
                    var brushId = this.EnsureBrush(this.Writer, drawAndFillPath.Brush);
                    var penId = this.EnsurePen(this.Writer, drawAndFillPath.Pen);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawAndFillPath);
                    this.Writer.Write((short)brushId);
                    this.Writer.Write((short)penId);
                    WritePath(this.Writer, drawAndFillPath.Path);
                }
                    break;
                case MetaCanvas.DrawLinesCanvasItem drawLines:
                {
                    var penId = (ushort) this.EnsurePen(this.Writer, drawLines.Pen);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawLines);
                    this.Writer.Write(penId);
                    // Point arrays are a 32-bit count followed by X,Y float pairs.
                    WritePoints(this.Writer, drawLines.PolyLine);
                }
                    break;
                case MetaCanvas.DrawPolygonCanvasItem drawPolygon:
                {
                    var penId = (ushort) this.EnsurePen(this.Writer, drawPolygon.Pen);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawPolygon);
                    this.Writer.Write(penId);
                    WritePoints(this.Writer, drawPolygon.Points);
                }
                    break;
                case MetaCanvas.FillPolygonCanvasItem fillPolygon:
                {
                    var brushId = (ushort) this.EnsureBrush(this.Writer, fillPolygon.Brush);
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.FillPolygon);
                    this.Writer.Write(brushId);
                    WritePoints(this.Writer, fillPolygon.Points);
                }
                    break;
                case MetaCanvas.SetTransformCanvasItem setTransform:
                {
                    // Six floats in M11, M12, M21, M22, M31, M32 order. This is the same layout
                    // WriteMatrix3x2 produces, and ReadMeta rebuilds it with the Matrix3x2
                    // constructor.
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.SetTransform);
                    this.Writer.Write(setTransform.Matrix.M11);
                    this.Writer.Write(setTransform.Matrix.M12);
                    this.Writer.Write(setTransform.Matrix.M21);
                    this.Writer.Write(setTransform.Matrix.M22);
                    this.Writer.Write(setTransform.Matrix.M31);
                    this.Writer.Write(setTransform.Matrix.M32);
                }
                    break;
                case MetaCanvas.SetTextRenderingHintCanvasItem setTextRenderingHintCanvasItem:
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.SetTextRenderingHint);
                    // Hint and mode values are narrowed to one byte, so only values from 0 to 255
                    // round-trip unchanged.
                    this.Writer.Write((byte)setTextRenderingHintCanvasItem.Hint);
                    break;
                case MetaCanvas.SetSmoothingModeCanvasItem setSmoothingModeCanvasItem:
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.SetSmoothingMode);
                    this.Writer.Write((byte)setSmoothingModeCanvasItem.Mode);
                    break;
                case MetaCanvas.DrawImageCanvasItem drawImage:
                {
                    // Only the image's numeric id and an optional cache key are written, not pixel
                    // data. The boolean before the cache key tells the reader whether a string
                    // follows.
                    this.Writer.Write((byte) GrapeCity.ActiveReports.Drawing.Serialization.BinaryCanvasSerializer.CanvasItems.DrawImage);
                    WriteRectangleF(this.Writer, drawImage.RectangleF);
                    this.Writer.Write(drawImage.Opacity);
                    this.Writer.Write((ushort)drawImage.ImageInfoId);
                    this.Writer.Write(drawImage.CacheId != null);
                    if (drawImage.CacheId != null)
                    {
                        this.Writer.Write(drawImage.CacheId);
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// The field order on the wire is decoration, family, size, style, weight. ReadFont reads
        /// them in this order, even though the FontInfo constructor takes them in another.
        /// </summary>
        private static void WriteFont(BinaryWriter writer, FontInfo value)
        {
            writer.Write((byte)value.Decoration);
            writer.Write(value.Family);
            writer.Write(value.Size);
            writer.Write((byte)value.Style);
            writer.Write((short)value.Weight);
        }
        
        /// <summary>
        /// Each Ensure method returns the resource's index and writes a definition record first
        /// when the resource is new. They differ only in the dictionary, record type and body
        /// writer they pass on.
        /// </summary>
        protected int EnsurePen(BinaryWriter writer, MetaPen pen) =>
            EnsureResource<MetaCanvas.MetaPen>(writer, pen, _pens, (byte)CanvasItems.Pen, WritePen);
        
        protected int EnsureStringFormat(BinaryWriter writer, StringFormatEx format) => 
            EnsureResource<StringFormatEx>(writer, format, _formats, (byte)CanvasItems.StringFormat, WriteStringFormat);

        protected int EnsureFont(BinaryWriter writer, FontInfo font) =>
            EnsureResource<FontInfo>(writer, font, _fonts, (byte)CanvasItems.Font, WriteFont);
        
        protected int EnsureBrush(BinaryWriter writer, BrushEx font) =>
            EnsureResource<BrushEx>(writer, font, _brushes, (byte)CanvasItems.Brush, WriteBrush);

        /// <summary>
        /// Returns -1 for a null resource without writing anything. Otherwise, a resource not yet
        /// in the dictionary is written as the record type byte followed by its body, and then gets
        /// the next index. Example: pens A, B, A receive ids 0, 1, 0, and only two pen records are
        /// written.
        /// </summary>
        private static int EnsureResource<T>(BinaryWriter writer, T key, IDictionary<T, int> dic, byte itemType, System.Action<BinaryWriter, T> writeAction)
        {
            if (key == null)
            {
                return -1;
            }

            if (!dic.TryGetValue(key, out var result))
            {
                writer.Write(itemType);
                writeAction(writer, key);
                // Count before Add equals the position this resource will take in the reader's
                // list, because the reader appends definitions in the order it meets them.
                result = dic.Count;
                dic.Add(key, result);
            }

            return result;
        }

        /// <summary>
        /// Layout: two floats, six one-byte enums, a flags byte, then a 32-bit tab stop count and
        /// the stops. ReadStringFormat reads the same sequence.
        /// </summary>
        private static void WriteStringFormat(BinaryWriter writer, StringFormatEx f)
        {
            var value = f;
            writer.Write(value.LineSpacing);
            writer.Write(value.CharacterSpacing);
            writer.Write((byte)value.TextJustify);
            writer.Write((byte)value.WrapMode);
            writer.Write((byte)value.Alignment);
            writer.Write((byte)value.LineAlignment);
            writer.Write((byte)value.Trimming);
            writer.Write((byte)value.UprightInVerticalText);
            // Six booleans are packed into bits 0 to 5. For example, a vertical format with NoClip
            // set gives 0x1 | 0x8 = 0x09.
            var flags = (byte)((value.IsVertical ? 0x1 : 0) | (value.IsRightToLeft ? 0x2 : 0) |
                               (value.LineLimit ? 0x4 : 0) | (value.NoClip ? 0x8 : 0) |
                               (value.MeasureTrailingSpaces ? 0x10 : 0) | (value.ShrinkToFit ? 0x20 : 0));
            writer.Write(flags);
            // A null list is written as count 0, so it reads back as an empty read-only list
            // rather than null.
            writer.Write(value.TabStops?.Count ?? 0);
            if (value.TabStops != null)
            {
                foreach (var tabStop in value.TabStops)
                {
                    // Each stop is written as position, leading character and one type byte,
                    // matching the three reads per stop in ReadStringFormat.
                    writer.Write(tabStop.Position);
                    writer.Write(tabStop.LeadingChar);
                    writer.Write((byte)tabStop.Type);
                }
            }
        }
        
        private static void WritePoints(BinaryWriter writer, PointF[] points)
        {
            // points must be non-null, since its Length is written first.
            writer.Write(points.Length);
            foreach (var point in points)
            {
                WritePointF(writer, point);
            }
        }
        
        /// <summary>
        /// After the fill mode byte and a 32-bit segment count, each segment takes 26 bytes: a
        /// closed flag, a type byte, and three points as six floats. All three points are written
        /// for every segment, whatever its type.
        /// </summary>
        private static void WritePath(BinaryWriter writer, PathEx value)
        {
            writer.Write((byte) value.FillMode);
            writer.Write(value.Segments.Count);
            foreach (var segment in value.Segments)
            {
                writer.Write(segment.Closed);
                writer.Write((byte)segment.Type);
                var p1 = segment.Point1;
                var p2 = segment.Point2;
                var p3 = segment.Point3;
                writer.Write(p1.X);
                writer.Write(p1.Y);
                writer.Write(p2.X);
                writer.Write(p2.Y);
                writer.Write(p3.X);
                writer.Write(p3.Y);
            }
        }
        
        /// <summary>
        /// Only the six stored elements of the 3x2 matrix are written. ReadMatrix3x2 passes them
        /// back to the constructor in the same order.
        /// </summary>
        private static void WriteMatrix3x2(BinaryWriter writer, System.Numerics.Matrix3x2 value)
        {
            writer.Write(value.M11);
            writer.Write(value.M12);
            writer.Write(value.M21);
            writer.Write(value.M22);
            writer.Write(value.M31);
            writer.Write(value.M32);
        }
        
        /// <summary>
        /// Writes a BrushType byte, then the fields for that kind of brush. ReadBrush must read
        /// them in the same order; its default case yields solid black for any type byte it does
        /// not recognize.
        /// </summary>
        private void WriteBrush(BinaryWriter writer, BrushEx value)
        {
            switch (value)
            {
                case MetaCanvas.MetaSolidBrush msb:
                    writer.Write((byte) BrushType.SolidBrush);
                    writer.Write(msb.Color.ToArgb());
                    break;
                case MetaCanvas.MetaLinearGradientBrush mlgb:
                    writer.Write((byte) BrushType.LinearGradientBrush);
                    WritePointF(writer, mlgb.Point1);
                    WritePointF(writer, mlgb.Point2);
                    writer.Write(mlgb.Color1.ToArgb());
                    writer.Write(mlgb.Color2.ToArgb());
                    WriteBlend(writer, mlgb.Blend);
                    // Stops are copied to a list only so they can be counted and walked. Null
                    // stays null and is written as count 0.
                    WriteColorStops(writer, mlgb.Stops?.ToList());
                    break;
                case MetaCanvas.MetaRadialGradientBrush mrgb:
                    writer.Write((byte) BrushType.RadialGradientBrush);
                    // The version flag is written first, and all fields follow it in either case.
                    // ReadBrush reads everything and then uses the flag to pick a constructor, so
                    // focus, stops, bounds and transform matter only when the flag is set.
                    writer.Write(mrgb.IsVersion2);
                    writer.Write(mrgb.RadiusX);
                    writer.Write(mrgb.RadiusY);
                    writer.Write(mrgb.CenterColor.ToArgb());
                    writer.Write(mrgb.SurroundingColor.ToArgb());
                    WritePointF(writer, mrgb.CenterPoint);
                    WritePointF(writer, mrgb.FocusPoint);
                    WriteColorStops(writer, mrgb.Stops?.ToList());
                    // Missing bounds and transform are written as an empty rectangle and the
                    // identity matrix, so they read back as those values rather than as absent.
                    WriteRectangleF(writer, mrgb.BrushBounds ?? RectangleF.Empty);
                    WriteMatrix3x2(writer, mrgb.BrushTransform ?? System.Numerics.Matrix3x2.Identity);
                    break;
                case MetaCanvas.MetaHatchBrush mhb:
                    writer.Write((byte) BrushType.HatchBrush);
                    writer.Write(mhb.ForeColor.ToArgb());
                    writer.Write(mhb.BackColor.ToArgb());
                    writer.Write((byte)mhb.HatchStyle);
                    break;
            }
        }

        /// <summary>
        /// Writes a count, then position/factor pairs interleaved. Factors is indexed by the same
        /// loop, so it needs at least as many entries as Positions. ReadBlend treats a count of 0
        /// as no blend, so both a null blend and an empty one read back as null.
        /// </summary>
        private void WriteBlend(BinaryWriter writer, BlendEx blend)
        {
            writer.Write(blend?.Positions.Length ?? 0);
            if (blend != null)
            {
                for (var i = 0; i < blend.Positions.Length; i++)
                {
                    writer.Write(blend.Positions[i]);
                    writer.Write(blend.Factors[i]);
                }
            }
        }

        /// <summary>
        /// Each stop is an ARGB integer followed by its float offset. A null or empty list writes
        /// count 0, which ReadColorStops returns as null.
        /// </summary>
        private void WriteColorStops(BinaryWriter writer, List<GradientStopColor> stopColors)
        {
            writer.Write(stopColors?.Count ?? 0);
            if (stopColors != null)
            {
                foreach (var pair in stopColors)
                {
                    writer.Write(pair.Color.ToArgb());
                    writer.Write(pair.Offset);
                }
            }
        }

        /// <summary>
        /// 16 bytes: location X and Y, then width and height. ReadRectangleF reads them in the same
        /// order.
        /// </summary>
        protected static void WriteRectangleF(BinaryWriter writer, RectangleF rect)
        {
            WritePointF(writer, rect.Location);
            WriteSizeF(writer, rect.Size);
        }

        /// <summary>
        /// Layout: ARGB color, float width, then five one-byte enums in the order alignment, dash
        /// cap, dash style, end cap, start cap. A 32-bit dash count and the dash floats follow, and
        /// ReadPen must read them in this order.
        /// </summary>
        private static void WritePen(BinaryWriter writer, MetaCanvas.MetaPen value)
        {
            writer.Write(value.Color.ToArgb());
            writer.Write(value.Width);
            writer.Write((byte)value.Alignment);
            writer.Write((byte)value.DashCap);
            writer.Write((byte)value.DashStyle);
            writer.Write((byte)value.EndCap);
            writer.Write((byte)value.StartCap);
            // A null pattern is written as count 0. ReadPen assigns a pattern only for a positive
            // count, so both null and empty leave the pen's pattern as its constructor set it.
            writer.Write(value.DashPattern?.Length ?? 0);
            if (value.DashPattern != null)
            {
                foreach (var d in value.DashPattern)
                {
                    writer.Write(d);
                }
            }
        }

        private static void WritePointF(BinaryWriter writer, PointF point)
        {
            writer.Write(point.X);
            writer.Write(point.Y);
        }
        
        private static void WriteSizeF(BinaryWriter writer, SizeF size)
        {
            writer.Write(size.Width);
            writer.Write(size.Height);
        }
        
        /// <summary>
        /// Each value is the one-byte tag at the start of a record. StringFormat, Font, Brush and
        /// Pen are definition records that only fill the ReadContext; the other listed codes yield
        /// canvas items when read. Undefined and any unlisted value, including 0, make ReadMeta
        /// throw unless a beforeReadItem callback handles it. These numbers are the stored format,
        /// so changing one breaks reading of existing streams.
        /// </summary>
        protected enum CanvasItems
        {
            DrawLine = 0x1,
            DrawLines = 0x2,
            DrawRectangle = 0x3,
            FillRectangle = 0x4,
            DrawEllipse = 0x5,
            FillEllipse = 0x6,
            DrawString = 0x7,
            DrawAndFillPath = 0x8,
            DrawPolygon = 0x9,
            FillPolygon = 0xA,
            DrawImage = 0xB,
            StringFormat = 0xC,
            Font = 0xD,
            Brush = 0xE,
            Pen = 0xF,
            IntersectClipRect = 0x10,
            IntersectClipPath = 0x11,
            PushState = 0x12,
            PopState = 0x13,
            SetTransform = 0x14,
            SetTextRenderingHint = 0x15,
            SetSmoothingMode = 0x16,
            Undefined = 0x17
        }

        /// <summary>
        /// Reads the presence flag that WriteNullable writes. When the flag is false, nothing more
        /// is consumed and the type's default is returned.
        /// </summary>
        private static T ReadNullable<T>(BinaryReader reader, System.Func<BinaryReader, T> readFunc) =>
            reader.ReadBoolean() ? readFunc(reader) : default;
        
        /// <summary>
        /// A null value costs one false byte; otherwise a true byte is followed by whatever
        /// writeAction writes.
        /// </summary>
        private static void WriteNullable<T>(BinaryWriter writer, T value, System.Action<BinaryWriter, T> writeAction)
        {
            if (value == null)
            {
                writer.Write(false);
                return;
            }

            writer.Write(true);
            writeAction(writer, value);
        }
        
        /// <summary>
        /// C# evaluates object-initializer members and constructor arguments left to right. The
        /// reads below therefore consume each segment's bytes in the order WritePath wrote them,
        /// and reordering them would misread the stream.
        /// </summary>
        private static PathEx ReadPath(BinaryReader reader)
        {
            var fillMode = (FillModeEx)reader.ReadByte();
            // The array is sized from the stored 32-bit segment count.
            var segments = new PathEx.Segment[reader.ReadInt32()];
            for (var i = 0; i < segments.Length; i++)
            {
                segments[i] = new PathEx.Segment
                {
                    Closed = reader.ReadBoolean(),
                    Type = (PathEx.SegmentType) reader.ReadByte(),
                    Point1 = new System.Numerics.Vector2(reader.ReadSingle(), reader.ReadSingle()),
                    Point2 = new System.Numerics.Vector2(reader.ReadSingle(), reader.ReadSingle()),
                    Point3 = new System.Numerics.Vector2(reader.ReadSingle(), reader.ReadSingle())
                };
            }

            return new PathEx(segments, fillMode);
        }

        /// <summary>
        /// The initializer reads the two floats and the six enum bytes in written order; the flags
        /// byte and the tab stops follow.
        /// </summary>
        private static StringFormatEx ReadStringFormat(BinaryReader reader)
        {
            var format = new StringFormatEx
            {
                LineSpacing = reader.ReadSingle(),
                CharacterSpacing = reader.ReadSingle(),
                TextJustify = (TextJustify)reader.ReadByte(),
                WrapMode = (WrapMode)reader.ReadByte(),
                Alignment = (StringAlignmentEx)reader.ReadByte(),
                LineAlignment = (StringLineAlignmentEx)reader.ReadByte(),
                Trimming = (StringTrimmingEx)reader.ReadByte(),
                UprightInVerticalText = (UprightTextMode)reader.ReadByte()
            };
            var flags = reader.ReadByte();
            format.IsVertical = (flags & 0x1) != 0;
            format.IsRightToLeft = (flags & 0x2) != 0;
            format.LineLimit = (flags & 0x4) != 0;
            format.NoClip = (flags & 0x8) != 0;
            format.MeasureTrailingSpaces = (flags & 0x10) != 0;
            format.ShrinkToFit = (flags & 0x20) != 0;
            var tabStopCount = reader.ReadInt32();
            // TabStops is always set to a list here, which is empty when the count is 0.
            var tabStops = new List<GrapeCity.ActiveReports.Extensibility.Rendering.Components.TabStop>();
            for (var i = 0; i < tabStopCount; ++i)
            {
                var pos = reader.ReadInt32();
                var lc = reader.ReadString();
                var type = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.TabType)reader.ReadByte();
                var tabStop = new GrapeCity.ActiveReports.Extensibility.Rendering.Components.TabStop(pos, lc, type);
                tabStops.Add(tabStop);
            }

            format.TabStops = tabStops.AsReadOnly();
            return format;
        }
        
        /// <summary>
        /// Reads the BrushType byte written by WriteBrush, then exactly the fields for that kind of
        /// brush.
        /// </summary>
        private static BrushEx ReadBrush(BinaryReader reader)
        {
            switch ((BrushType) reader.ReadByte())
            {
                case BrushType.SolidBrush: 
                    return new MetaCanvas.MetaSolidBrush(Color.FromArgb(reader.ReadInt32()));
                case BrushType.LinearGradientBrush:
                    var p1 = ReadPointF(reader);
                    var p2 = ReadPointF(reader);
                    var color1 = Color.FromArgb(reader.ReadInt32());
                    var color2 = Color.FromArgb(reader.ReadInt32());
                    var blend = ReadBlend(reader);
                    var stops = ReadColorStops(reader);
                    return new MetaCanvas.MetaLinearGradientBrush(p1, p2, color1, color2, blend, stops);
                case BrushType.RadialGradientBrush:
                    var isVersion2 = reader.ReadBoolean();
                    var radiusX = reader.ReadSingle();
                    var radiusY = reader.ReadSingle();
                    var centerColor = Color.FromArgb(reader.ReadInt32());
                    var surroundingColor = Color.FromArgb(reader.ReadInt32());
                    var centerPoint = ReadPointF(reader);
                    var focusPoint = ReadPointF(reader);
                    var colors = ReadColorStops(reader);
                    var rect = ReadRectangleF(reader);
                    var matrix = ReadMatrix3x2(reader);
                    // Version 2 uses the full constructor, with the two radii packed into a
                    // PointF. Otherwise the shorter constructor takes only the center, the radii
                    // and the two colors, and the other values read above are dropped.
                    if (isVersion2)
                    {
                        return new MetaCanvas.MetaRadialGradientBrush(centerPoint, focusPoint, new PointF(radiusX, radiusY), centerColor, surroundingColor, colors, rect, matrix);
                    }

                    return new MetaCanvas.MetaRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);
                case BrushType.HatchBrush:
                    var foreColor = Color.FromArgb(reader.ReadInt32());
                    var backColor = Color.FromArgb(reader.ReadInt32());
                    var hatchStyle = (HatchStyleEx)reader.ReadByte();
                    return new MetaCanvas.MetaHatchBrush(hatchStyle, foreColor, backColor);
                default:
                    // An unrecognized brush type falls back to solid black and reads no further
                    // bytes.
                    return new MetaCanvas.MetaSolidBrush(Color.Black);
            }
        }
        
        /// <summary>
        /// Returns null for a count of 0. Otherwise it reads interleaved position/factor pairs into
        /// a BlendEx created with the stored count.
        /// </summary>
        private static BlendEx ReadBlend(BinaryReader reader)
        {
            var factCount = reader.ReadInt32();
            if (factCount == 0)
            {
                return null;
            }

            var blend = new BlendEx(factCount);
            for (var i = 0; i < blend.Factors.Length; i++)
            { 
                blend.Positions[i] = reader.ReadSingle();
                blend.Factors[i] = reader.ReadSingle();
            }

            return blend;
        }

        /// <summary>
        /// Returns null for a zero count; otherwise one GradientStopColor per stored ARGB color and
        /// offset, in stream order.
        /// </summary>
        private static IEnumerable<GradientStopColor> ReadColorStops(BinaryReader reader)
        {
            var colorCount = reader.ReadInt32();
            if (colorCount == 0)
            {
                return null;
            }

            var stops = new List<GradientStopColor>();
            for (var i = 0; i < colorCount; i++)
            {
                var c = Color.FromArgb(reader.ReadInt32());
                var offset = reader.ReadSingle();
                stops.Add(new GradientStopColor(c, offset));
            }

            return stops;
        }

        /// <summary>
        /// Reads all fields into locals in WritePen's order before building the pen, so the object
        /// initializer has no effect on the read order.
        /// </summary>
        private static MetaCanvas.MetaPen ReadPen(BinaryReader reader)
        {
            var color = Color.FromArgb(reader.ReadInt32());
            var width = reader.ReadSingle();
            var align = (PenAlignment) reader.ReadByte();
            var dashCap = (DashCap) reader.ReadByte();
            var dashStyle = (PenStyleEx) reader.ReadByte();
            var endCap = (LineCap) reader.ReadByte();
            var startCap = (LineCap) reader.ReadByte();
            var pen = new MetaCanvas.MetaPen(color, width)
            {
                Alignment = align,
                DashCap = dashCap,
                DashStyle = dashStyle,
                EndCap = endCap, 
                StartCap = startCap
            };

            var dashCount = reader.ReadInt32();
            if (dashCount > 0)
            {
                var dashPattern = new float[dashCount];
                for (var i = 0; i < dashPattern.Length; ++i)
                {
                    dashPattern[i] = reader.ReadSingle();
                }

                pen.DashPattern = dashPattern;
            }

            return pen;
        }
        
        private static SizeF ReadSizeF(BinaryReader reader)
        {
            var width = reader.ReadSingle();
            var height = reader.ReadSingle();
            return new SizeF(width, height);
        }

        private static PointF ReadPointF(BinaryReader reader)
        {
            var x = reader.ReadSingle();
            var y = reader.ReadSingle();
            return new PointF(x, y);
        }
        
        /// <summary>
        /// Holds the resources defined so far in one stream. Each list's index is the id that item
        /// records use, because definitions are appended in the order the writer assigned ids. It
        /// is passed to the beforeReadItem callback, so a custom handler can look up or add
        /// resources.
        /// </summary>
        public class ReadContext
        {
            public List<StringFormatEx> Formats = new List<StringFormatEx>();
            public List<FontInfo> Fonts = new List<FontInfo>();
            public List<BrushEx> Brushes = new List<BrushEx>();
            public List<MetaPen> Pens = new List<MetaPen>();
        }

        /// <summary>
        /// Lazily yields canvas items: nothing is read until enumeration starts. Each step reads
        /// records until it can yield one, so definition records are consumed without producing
        /// output. The reader must be positioned at the start of the serialized data, because ids
        /// refer to definitions earlier in the stream.
        /// </summary>
        public static IEnumerable<CanvasItem> ReadMeta(BinaryReader reader, System.Func<ReadContext, int, CanvasItem> beforeReadItem = null)
        {
            var context = new ReadContext();
            while (true)
            {
                // Read returns -1 at the end of the stream, which ends the sequence; any other
                // value is taken as the next type code.
                var type = reader.Read();
                if (type == -1)
                {
                    yield break;
                }

                // The callback sees each type code before the built-in cases do. If it returns an
                // item, that item is yielded and the loop moves straight to the next type code, so
                // the callback must itself consume any payload after the code. Returning null lets
                // the built-in parsing run.
                var userItem = beforeReadItem?.Invoke(context, type);
                if (userItem != null)
                {
                    yield return userItem;
                    continue;
                }
                
                switch ((CanvasItems)type)
                {
                    case CanvasItems.DrawLines:
                        {
                            var penId = reader.ReadUInt16();
                            var points = ReadPoints(reader);
                            // context.Pens[penId] resolves the id against pens defined earlier in
                            // the stream. An id with no earlier definition makes the list indexer
                            // throw ArgumentOutOfRangeException.
                            yield return new MetaCanvas.DrawLinesCanvasItem(context.Pens[penId], points);
                        }
                        continue;
                    case CanvasItems.DrawAndFillPath:
                        {
                            var brushId = reader.ReadInt16();
                            var penId = reader.ReadInt16();
                            var path = ReadPath(reader);
                            // Negative ids are the -1 written for a missing pen or brush, and they
                            // become null here. The wire order is brush then pen, while the
                            // constructor takes pen first.
                            yield return new MetaCanvas.DrawAndFillPathCanvasItem(penId < 0 ? null : context.Pens[penId], brushId < 0 ? null : context.Brushes[brushId], path);
                        }
                        continue;
                    case CanvasItems.DrawPolygon:
                        {
                            var penId = reader.ReadUInt16();
                            var points = ReadPoints(reader);
                            yield return new MetaCanvas.DrawPolygonCanvasItem(context.Pens[penId], points);
                        }
                        continue;
                    case CanvasItems.FillPolygon:
                        {
                            var brushId = reader.ReadUInt16();
                            var points = ReadPoints(reader);
                            yield return new MetaCanvas.FillPolygonCanvasItem(context.Brushes[brushId], points);
                        }
                        continue;
                    case CanvasItems.SetTransform:
                        {
                            var m11 = reader.ReadSingle();
                            var m12 = reader.ReadSingle();
                            var m21 = reader.ReadSingle();
                            var m22 = reader.ReadSingle();
                            var m31 = reader.ReadSingle();
                            var m32 = reader.ReadSingle();
                            yield return new MetaCanvas.SetTransformCanvasItem(new System.Numerics.Matrix3x2(m11, m12, m21, m22, m31, m32));
                        }
                        continue;
                    case CanvasItems.SetSmoothingMode:
                        yield return new MetaCanvas.SetSmoothingModeCanvasItem((SmoothingModeEx)reader.ReadByte());
                        continue;
                    case CanvasItems.SetTextRenderingHint:
                        yield return new MetaCanvas.SetTextRenderingHintCanvasItem((TextRenderingHintEx)reader.ReadByte());
                        continue;
                    case CanvasItems.DrawImage:
                        {
                            var rect = ReadRectangleF(reader);
                            var opacity = reader.ReadSingle();
                            var imageId = reader.ReadUInt16();
                            // The cache key string is present only when the preceding flag is
                            // true.
                            var cache = reader.ReadBoolean() ? reader.ReadString() : null;
                            yield return new MetaCanvas.DrawImageCanvasItem(imageId, rect, opacity, cache);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.DrawLine:
                        {
                            var penId = reader.ReadUInt16();
                            var from = ReadPointF(reader);
                            var to = ReadPointF(reader);
                            yield return new MetaCanvas.DrawLineCanvasItem(context.Pens[penId], from, to);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.PopState:
                        yield return new MetaCanvas.PopStateCanvasItem();
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.PushState:
                        yield return new MetaCanvas.PushStateCanvasItem();
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.IntersectClipPath:
                        {
                            var path = ReadPath(reader);
                            yield return new MetaCanvas.IntersectClipPathCanvasItem(path);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.IntersectClipRect:
                        {
                            var rect = ReadRectangleF(reader);
                            yield return new MetaCanvas.IntersectClipRectCanvasItem(rect);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.DrawRectangle:
                        {
                            var penId = reader.ReadUInt16();
                            var rect = ReadRectangleF(reader);
                            yield return new MetaCanvas.DrawRectangleCanvasItem(context.Pens[penId], rect);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.FillRectangle:
                        {
                            var brushId = reader.ReadUInt16();
                            var rect = ReadRectangleF(reader);
                            yield return new MetaCanvas.FillRectangleCanvasItem(context.Brushes[brushId], rect);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.DrawEllipse:
                        {
                            var penId = reader.ReadUInt16();
                            var rect = ReadRectangleF(reader);
                            yield return new MetaCanvas.DrawEllipseCanvasItem(context.Pens[penId], rect);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.FillEllipse:
                        {
                            var brushId = reader.ReadUInt16();
                            var rect = ReadRectangleF(reader);
                            yield return new MetaCanvas.FillEllipseCanvasItem(context.Brushes[brushId], rect);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.DrawString:
                        {
                            var value = reader.ReadString();
                            var rect = ReadRectangleF(reader);
                            var fontId = reader.ReadUInt16();
                            var formatId = reader.ReadUInt16();
                            var brushId = reader.ReadUInt16();
                            // Ids are read in the order font, format, brush, as WriteItem wrote
                            // them; the constructor then takes them in a different order.
                            yield return new MetaCanvas.DrawStringCanvasItem(value, context.Fonts[fontId], context.Brushes[brushId], rect, context.Formats[formatId]);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.StringFormat:
                        {
                            var format = ReadStringFormat(reader);
                            // Definition records yield nothing. Appending keeps each list index
                            // equal to the id the writer assigned.
                            context.Formats.Add(format);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.Font:
                        {
                            var f = ReadFont(reader);
                            context.Fonts.Add(f);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.Brush:
                        {
                            var brush = ReadBrush(reader);
                            context.Brushes.Add(brush);
                        }
                        continue;
                    case BinaryCanvasSerializer.CanvasItems.Pen:
                        {
                            var pen = ReadPen(reader);
                            context.Pens.Add(pen);
                        }
                        continue;
                }

                // Reached only when no case matched the type code, which includes Undefined and 0.
                throw new System.Exception("wrong meta data format");
            }
        }

        /// <summary>
        /// Reads a count-prefixed array of PointF, the inverse of WritePoints.
        /// </summary>
        private static PointF[] ReadPoints(BinaryReader reader)
        {
            var result = new PointF[reader.ReadInt32()];
            for (var i = 0; i != result.Length; ++i)
            {
                result[i] = ReadPointF(reader);
            }

            return result;
        }

        /// <summary>
        /// Reads in WriteFont's order: decoration, family, size, style, weight.
        /// </summary>
        private static FontInfo ReadFont(BinaryReader reader)
        {
            var decoration = (FontDecoration)reader.ReadByte();
            var name = reader.ReadString();
            var size = reader.ReadSingle();
            var style = (FontStyle)reader.ReadByte();
            var weight = (FontWeight)reader.ReadInt16();
            return new FontInfo(name, size, style, weight, decoration);
        }

        protected static RectangleF ReadRectangleF(BinaryReader reader)
        {
            var pointf = ReadPointF(reader);
            var sizef = ReadSizeF(reader);

            return new RectangleF(pointf, sizef);
        }
        
        /// <summary>
        /// The element order matches WriteMatrix3x2 and the inline SetTransform record.
        /// </summary>
        private static System.Numerics.Matrix3x2 ReadMatrix3x2(BinaryReader reader)
        {
            var m11 = reader.ReadSingle();
            var m12 = reader.ReadSingle();
            var m21 = reader.ReadSingle();
            var m22 = reader.ReadSingle();
            var m31 = reader.ReadSingle();
            var m32 = reader.ReadSingle();
            
            return new System.Numerics.Matrix3x2(m11, m12, m21, m22, m31, m32);
        }

        /// <summary>
        /// Disposing the BinaryWriter also closes the stream given to the constructor, since the
        /// writer was not created with leaveOpen.
        /// </summary>
        public void Dispose()
        {
            this.Writer.Dispose();
        }
    }
}

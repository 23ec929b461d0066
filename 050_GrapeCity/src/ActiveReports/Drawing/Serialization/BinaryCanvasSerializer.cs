/*
 * Turns a sequence of canvas drawing items into a compact binary stream and reads such a stream
 * back into items. Items go through WriteItem one at a time. Pens, brushes, fonts and string
 * formats are written once each, as separate resource records that precede the first item using
 * them; later items refer to them by small integer ids. The per-instance caches assign each id, so
 * one serializer instance must write a whole stream. ReadMeta rebuilds the same ids by appending
 * resource records to the lists of a fresh ReadContext in the order it meets them, so it must read
 * the stream from its start.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
	/// <summary>
	/// Write side of the format. Subclasses can add item kinds by overriding WriteItem and reusing
	/// the protected Writer, Ensure helpers, WriteRectangleF and CanvasItems codes.
	/// </summary>
	public class BinaryCanvasSerializer: IMetaCanvasItemWriter, System.IDisposable
	{
		public BinaryCanvasSerializer(Stream stream)
		{
			// The writer wraps the caller's stream, so disposing this serializer also closes that
			// stream.
			Writer = new BinaryWriter(stream);
		}

		/// <summary>
		/// Each item is written as one CanvasItems code byte followed by its payload. Items of a
		/// type not matched below write nothing at all. Resource ids are taken before the code byte
		/// is written, because EnsurePen and the other Ensure helpers may first emit a resource
		/// record that the reader has to see before the item that uses it.
		/// </summary>
		public virtual void WriteItem(MetaCanvas.CanvasItem item)
		{
			switch (item)
			{
				case MetaCanvas.DrawLineCanvasItem drawLine:
					var penIdLine = (ushort)EnsurePen(Writer, drawLine.Pen);
					Writer.Write((byte)CanvasItems.DrawLine);
					Writer.Write(penIdLine);
					WritePointF(Writer, drawLine.From);
					WritePointF(Writer, drawLine.To);
					break;
				// Push and pop state carry no payload, just the code byte.
				case MetaCanvas.PopStateCanvasItem popState:
					Writer.Write((byte)CanvasItems.PopState);
					break;
				case MetaCanvas.PushStateCanvasItem pushState:
					Writer.Write((byte)CanvasItems.PushState);
					break;
				case MetaCanvas.IntersectClipRectCanvasItem intersectClipRect:
					Writer.Write((byte)CanvasItems.IntersectClipRect);
					WriteRectangleF(Writer, intersectClipRect.Rect);
					break;
				case MetaCanvas.IntersectClipPathCanvasItem intersectClipPath:
					Writer.Write((byte)CanvasItems.IntersectClipPath);
					WritePath(Writer, intersectClipPath.Path);
					break;
				case MetaCanvas.DrawRectangleCanvasItem drawRect:
					var penIdRect = (ushort)EnsurePen(Writer, drawRect.Pen);
					Writer.Write((byte)CanvasItems.DrawRectangle);
					Writer.Write(penIdRect);
					WriteRectangleF(Writer, drawRect.Rect);
					break;
				case MetaCanvas.DrawEllipseCanvasItem drawEllipse:
					var penIdEllipse = (ushort)EnsurePen(Writer, drawEllipse.Pen);
					Writer.Write((byte)CanvasItems.DrawEllipse);
					Writer.Write(penIdEllipse);
					WriteRectangleF(Writer, drawEllipse.Rect);
					break;
				// Up to three resource records (format, font, brush) may come before this item.
				// The payload order is text, rectangle, then font, format and brush ids, which is
				// the order ReadMeta reads them, not the order they were ensured.
				case MetaCanvas.DrawStringCanvasItem drawString:
					var idFormat = EnsureStringFormat(Writer, drawString.Format);
					var idFont = EnsureFont(Writer, drawString.Font);
					var idBrush = EnsureBrush(Writer, drawString.Brush);
					Writer.Write((byte)CanvasItems.DrawString);
					Writer.Write(drawString.Value);
					WriteRectangleF(Writer, drawString.Rectangle);
					Writer.Write((ushort)idFont);
					Writer.Write((ushort)idFormat);
					Writer.Write((ushort)idBrush);
					break;
				case MetaCanvas.FillRectangleCanvasItem fillRect:
					var brushIdRect = (ushort)EnsureBrush(Writer, fillRect.Brush);
					Writer.Write((byte)CanvasItems.FillRectangle);
					Writer.Write(brushIdRect);
					WriteRectangleF(Writer, fillRect.Rect);
					break;
				case MetaCanvas.FillEllipseCanvasItem fillEllipse:
					var brushIdEllipse = (ushort)EnsureBrush(Writer, fillEllipse.Brush);
					Writer.Write((byte)CanvasItems.FillEllipse);
					Writer.Write(brushIdEllipse);
					WriteRectangleF(Writer, fillEllipse.Rect);
					break;
				// The two ids are written as signed 16-bit values, so a missing brush or pen stays
				// -1 on the wire. The reader maps a negative id back to null.
				case MetaCanvas.DrawAndFillPathCanvasItem fillPath:
					var brushIdPath = (ushort)EnsureBrush(Writer, fillPath.Brush);
					var penIdPath = (ushort)EnsurePen(Writer, fillPath.Pen);
					Writer.Write((byte)CanvasItems.DrawAndFillPath);
					Writer.Write((short)brushIdPath);
					Writer.Write((short)penIdPath);
					WritePath(Writer, fillPath.Path);
					break;
				case MetaCanvas.DrawLinesCanvasItem drawLines:
					var penIdLines = (ushort)EnsurePen(Writer, drawLines.Pen);
					Writer.Write((byte)CanvasItems.DrawLines);
					Writer.Write(penIdLines);
					WritePoints(Writer, drawLines.PolyLine);
					break;
				case MetaCanvas.DrawPolygonCanvasItem drawPolygon:
					var penIdPolygon = (ushort)EnsurePen(Writer, drawPolygon.Pen);
					Writer.Write((byte)CanvasItems.DrawPolygon);
					Writer.Write(penIdPolygon);
					WritePoints(Writer, drawPolygon.Points);
					break;
				case MetaCanvas.FillPolygonCanvasItem fillPolygon:
					var brushIdPolygon = (ushort)EnsureBrush(Writer, fillPolygon.Brush);
					Writer.Write((byte)CanvasItems.FillPolygon);
					Writer.Write(brushIdPolygon);
					WritePoints(Writer, fillPolygon.Points);
					break;
				// The six values are written M11, M12, M21, M22, M31, M32, the row order the
				// reader passes to the Matrix3x2 constructor. M31 and M32 hold the translation.
				case MetaCanvas.SetTransformCanvasItem setTransform:
					Writer.Write((byte)CanvasItems.SetTransform);
					Writer.Write(setTransform.Matrix.M11);
					Writer.Write(setTransform.Matrix.M12);
					Writer.Write(setTransform.Matrix.M21);
					Writer.Write(setTransform.Matrix.M22);
					Writer.Write(setTransform.Matrix.M31);
					Writer.Write(setTransform.Matrix.M32);
					break;
				case MetaCanvas.SetTextRenderingHintCanvasItem setHint:
					Writer.Write((byte)CanvasItems.SetTextRenderingHint);
					Writer.Write((byte)setHint.Hint);
					break;
				case MetaCanvas.SetSmoothingModeCanvasItem setMode:
					Writer.Write((byte)CanvasItems.SetSmoothingMode);
					Writer.Write((byte)setMode.Mode);
					break;
				// Only an image id and an optional cache key are stored, not image data.
				case MetaCanvas.DrawImageCanvasItem image:
					Writer.Write((byte)CanvasItems.DrawImage);
					WriteRectangleF(Writer, image.RectangleF);
					Writer.Write(image.Opacity);
					Writer.Write((ushort)image.ImageInfoId);
					// Presence flag first, so a null cache key costs one byte and the reader knows
					// whether a string follows.
					Writer.Write(image.CacheId != null);
					if (image.CacheId != null)
						Writer.Write(image.CacheId);
					break;
			}
		}

		/// <summary>
		/// Record layout: decoration byte, family string, size float, style byte, weight as 16-bit.
		/// ReadFont reads the same order and reorders the values for the FontInfo constructor.
		/// </summary>
		private static void WriteFont(BinaryWriter writer, FontInfo font)
		{
			writer.Write((byte)font.Decoration);
			writer.Write(font.Family);
			writer.Write(font.Size);
			writer.Write((byte)font.Style);
			writer.Write((short)font.Weight);
		}

		/// <summary>
		/// Returns the pen's id, writing a Pen record first if this pen has not been seen by this
		/// instance.
		/// </summary>
		protected int EnsurePen(BinaryWriter writer, MetaCanvas.MetaPen pen) =>
			EnsureResource(writer, pen, _pens, (int)CanvasItems.Pen, WritePen);

		protected int EnsureStringFormat(BinaryWriter writer, StringFormatEx format) =>
			EnsureResource(writer, format, _formats, (int)CanvasItems.StringFormat, WriteStringFormat);

		protected int EnsureFont(BinaryWriter writer, FontInfo font) =>
			EnsureResource(writer, font, _fonts, (int)CanvasItems.Font, WriteFont);

		protected int EnsureBrush(BinaryWriter writer, BrushEx font) =>
			EnsureResource(writer, font, _brushes, (int)CanvasItems.Brush, WriteBrush);

		/// <summary>
		/// Shared by all four resource kinds, each kind with its own cache, so ids are counted
		/// separately per kind. Example: the first distinct pen gets id 0 and is written as a Pen
		/// record. A second, different pen gets id 1. Writing the first pen again finds it in the
		/// cache and writes nothing, returning 0.
		/// </summary>
		private static int EnsureResource<T>(BinaryWriter writer, T resource, IDictionary<T, int> cache, int code, System.Action<BinaryWriter, T> write)
		{
			// A null resource writes nothing and yields -1, used by items whose pen or brush may
			// be absent.
			if (resource == null)
				return -1;

			// Lookup uses the dictionary's key equality, so two equal but distinct resource
			// objects share one record and one id.
			if (!cache.TryGetValue(resource, out int id))
			{
				writer.Write((byte)code);
				write(writer, resource);
				// The id is the cache size before insertion, which matches the index the reader
				// gets when it appends the record to its list.
				id = cache.Count;
				cache.Add(resource, id);
			}
			return id;
		}

		/// <summary>
		/// Writes two floats, six enum bytes, a flags byte, then a counted tab list.
		/// ReadStringFormat reads fields in exactly this sequence, so any change here must be
		/// mirrored there.
		/// </summary>
		private static void WriteStringFormat(BinaryWriter writer, StringFormatEx format)
		{
			writer.Write(format.LineSpacing);
			writer.Write(format.CharacterSpacing);
			writer.Write((byte)format.TextJustify);
			writer.Write((byte)format.WrapMode);
			writer.Write((byte)format.Alignment);
			writer.Write((byte)format.LineAlignment);
			writer.Write((byte)format.Trimming);
			writer.Write((byte)format.UprightInVerticalText);
			// Six booleans packed into one byte. For example, a vertical format with clipping
			// disabled gives 0x1 | 0x8 = 9.
			var flags = (byte)((format.IsVertical ? 0x1 : 0x0) | (format.IsRightToLeft ? 0x2 : 0x0) | (format.LineLimit ? 0x4 : 0x0) | (format.NoClip ? 0x8 : 0x0) | (format.MeasureTrailingSpaces ? 16 : 0) | (format.ShrinkToFit ? 32 : 0));
			writer.Write(flags);
			// A null tab list is written as a count of zero. The reader then builds an empty list,
			// not null.
			writer.Write(format.TabStops?.Count ?? 0);
			if (format.TabStops != null)
			{
				foreach (var tab in format.TabStops)
				{
					writer.Write(tab.Position);
					writer.Write(tab.LeadingChar);
					writer.Write((byte)tab.Type);
				}
			}
		}

		/// <summary>
		/// An int count then eight bytes per point. Three points take 4 + 24 = 28 bytes.
		/// </summary>
		private static void WritePoints(BinaryWriter writer, PointF[] points)
		{
			writer.Write(points.Length);
			foreach (var point in points)
			{
				WritePointF(writer, point);
			}
		}

		/// <summary>
		/// Every segment stores all three points whatever its type, so each costs 26 bytes: closed
		/// flag, type byte and six floats.
		/// </summary>
		private static void WritePath(BinaryWriter writer, PathEx path)
		{
			writer.Write((byte)path.FillMode);
			writer.Write(path.Segments.Count);
			foreach (var segment in path.Segments)
			{
				writer.Write(segment.Closed);
				writer.Write((byte)segment.Type);
				writer.Write(segment.Point1.X);
				writer.Write(segment.Point1.Y);
				writer.Write(segment.Point2.X);
				writer.Write(segment.Point2.Y);
				writer.Write(segment.Point3.X);
				writer.Write(segment.Point3.Y);
			}
		}

		private static void WriteMatrix3x2(BinaryWriter writer, Matrix3x2 matrix)
		{
			writer.Write(matrix.M11);
			writer.Write(matrix.M12);
			writer.Write(matrix.M21);
			writer.Write(matrix.M22);
			writer.Write(matrix.M31);
			writer.Write(matrix.M32);
		}

		/// <summary>
		/// The leading type byte, 1 to 4, selects the case in ReadBrush. A brush of any other type
		/// writes no bytes at all after the Brush code.
		/// </summary>
		private void WriteBrush(BinaryWriter writer, BrushEx brush)
		{
			switch (brush)
			{
				case MetaCanvas.MetaSolidBrush solidBrush:
					writer.Write((byte)1); // write type
					writer.Write(solidBrush.Color.ToArgb());
					break;
				case MetaCanvas.MetaLinearGradientBrush linearGradientBrush:
					writer.Write((byte)2); // write type
					WritePointF(writer, linearGradientBrush.Point1);
					WritePointF(writer, linearGradientBrush.Point2);
					writer.Write(linearGradientBrush.Color1.ToArgb());
					writer.Write(linearGradientBrush.Color2.ToArgb());
					WriteBlend(writer, linearGradientBrush.Blend);
					WriteColorStops(writer, linearGradientBrush.Stops?.ToList());
					break;
				// The center point is written last, after radii and colors, matching the read
				// order in ReadBrush.
				case MetaCanvas.MetaRadialGradientBrush radialGradientBrush:
					writer.Write((byte)3); // write type
					writer.Write(radialGradientBrush.RadiusX);
					writer.Write(radialGradientBrush.RadiusY);
					writer.Write(radialGradientBrush.CenterColor.ToArgb());
					writer.Write(radialGradientBrush.SurroundingColor.ToArgb());
					WritePointF(writer, radialGradientBrush.CenterPoint);
					break;
				case MetaCanvas.MetaHatchBrush hatchBrush:
					writer.Write((byte)4);
					writer.Write(hatchBrush.ForeColor.ToArgb());
					writer.Write(hatchBrush.BackColor.ToArgb());
					writer.Write((byte)hatchBrush.HatchStyle);
					break;
			}
		}

		/// <summary>
		/// The count comes from Positions, and one position and factor pair is written for each
		/// entry. A null blend writes a zero count.
		/// </summary>
		private void WriteBlend(BinaryWriter writer, BlendEx blend)
		{
			writer.Write(blend?.Positions.Length ?? 0);
			if (blend != null)
			{
				for (int i = 0; i < blend.Positions.Length; i++)
				{
					writer.Write(blend.Positions[i]);
					writer.Write(blend.Factors[i]);
				}
			}
		}

		/// <summary>
		/// Each stop is a packed ARGB int followed by its offset. A null list writes a zero count.
		/// </summary>
		private void WriteColorStops(BinaryWriter writer, List<GradientStopColor> stops)
		{
			writer.Write(stops?.Count ?? 0);
			if (stops != null)
			{
				foreach (var stop in stops)
				{
					writer.Write(stop.Color.ToArgb());
					writer.Write(stop.Offset);
				}
			}
		}

		/// <summary>
		/// Location then size, four floats or 16 bytes. ReadRectangleF reads it back the same way.
		/// </summary>
		protected static void WriteRectangleF(BinaryWriter writer, RectangleF rect)
		{
			WritePointF(writer, rect.Location);
			WriteSizeF(writer, rect.Size);
		}

		/// <summary>
		/// Color, width and five enum bytes come first, then a counted dash pattern.
		/// </summary>
		private static void WritePen(BinaryWriter writer, MetaCanvas.MetaPen pen)
		{
			writer.Write(pen.Color.ToArgb());
			writer.Write(pen.Width);
			writer.Write((byte)pen.Alignment);
			writer.Write((byte)pen.DashCap);
			writer.Write((byte)pen.DashStyle);
			writer.Write((byte)pen.EndCap);
			writer.Write((byte)pen.StartCap);
			// A null dash pattern is written as a zero count. ReadPen leaves DashPattern unset for
			// a zero count, so an empty pattern and null read back the same.
			writer.Write(pen.DashPattern?.Length ?? 0);
			if (pen.DashPattern != null)
			{
				foreach (var v in pen.DashPattern)
				{
					writer.Write(v);
				}
			}
		}

		/// <summary>
		/// X then Y as 32-bit floats. Sizes, rectangles, points and brushes all build on this.
		/// </summary>
		private static void WritePointF(BinaryWriter writer, PointF pointF)
		{
			writer.Write(pointF.X);
			writer.Write(pointF.Y);
		}

		private static void WriteSizeF(BinaryWriter writer, SizeF size)
		{
			writer.Write(size.Width);
			writer.Write(size.Height);
		}

		private static T ReadNullable<T>(BinaryReader reader, System.Func<BinaryReader, T> dataReader)
			=> reader.ReadBoolean() ? dataReader(reader) : default(T);

		private static void WriteNullable<T>(BinaryWriter writer, T item, System.Action<BinaryWriter, T> dataWriter)
		{
			if (item == null)
				writer.Write(false);
			else
			{
				writer.Write(true);
				dataWriter(writer, item);
			}
		}

		/// <summary>
		/// Inverse of WritePath: fill mode byte, segment count, then the 26-byte segments, turned
		/// into Vector2 points.
		/// </summary>
		private static PathEx ReadPath(BinaryReader reader)
		{
			var fillMode = (FillModeEx)reader.ReadByte();
			var segments = new PathEx.Segment[reader.ReadInt32()];
			for (int i = 0; i < segments.Length; i++)
			{
				var closed = reader.ReadBoolean();
				var segmentType = (PathEx.SegmentType)reader.ReadByte();
				var p1 = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				var p2 = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				var p3 = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				segments[i] = new PathEx.Segment { Closed = closed, Type = segmentType, Point1 = p1, Point2 = p2, Point3 = p3 };
			}
			return new PathEx(segments, fillMode);
		}

		/// <summary>
		/// Inverse of WriteStringFormat. The flag bits are unpacked with the same masks that packed
		/// them.
		/// </summary>
		private static StringFormatEx ReadStringFormat(BinaryReader reader)
		{
			var format = new StringFormatEx();
			format.LineSpacing = reader.ReadSingle();
			format.CharacterSpacing = reader.ReadSingle();
			format.TextJustify = (TextJustify)reader.ReadByte();
			format.WrapMode = (WrapMode)reader.ReadByte();
			format.Alignment = (StringAlignmentEx)reader.ReadByte();
			format.LineAlignment = (StringLineAlignmentEx)reader.ReadByte();
			format.Trimming = (StringTrimmingEx)reader.ReadByte();
			format.UprightInVerticalText = (UprightTextMode)reader.ReadByte();
			var flags = reader.ReadByte();
			format.IsVertical = (flags & 0x1) != 0;
			format.IsRightToLeft = (flags & 0x2) != 0;
			format.LineLimit = (flags & 0x4) != 0;
			format.NoClip = (flags & 0x8) != 0;
			format.MeasureTrailingSpaces = (flags & 16) != 0;
			format.ShrinkToFit = (flags & 32) != 0;
			// The tab list is always created, even for a zero count, and stored read-only.
			var tabCount = reader.ReadInt32();
			var tabs = new List<TabStop>();
			for (int i = 0; i < tabCount; i++)
			{
				var position = reader.ReadInt32();
				var leadingChar = reader.ReadString();
				var type = (TabType)reader.ReadByte();
				var tab = new TabStop(position, leadingChar, type);
				tabs.Add(tab);
			}
			format.TabStops = tabs.AsReadOnly();
			return format;
		}

		/// <summary>
		/// Reads the type byte written by WriteBrush and then that brush's fields.
		/// </summary>
		private static BrushEx ReadBrush(BinaryReader reader)
		{
			var type = reader.ReadByte();
			switch (type)
			{
				case 1:
					return new MetaCanvas.MetaSolidBrush(Color.FromArgb(reader.ReadInt32()));
				case 2:
					var point1 = ReadPointF(reader);
					var point2 = ReadPointF(reader);
					var color1 = Color.FromArgb(reader.ReadInt32());
					var color2 = Color.FromArgb(reader.ReadInt32());
					return new MetaCanvas.MetaLinearGradientBrush(point1, point2, color1, color2, ReadBlend(reader), ReadColorStops(reader));
				case 3:
					var radiusX = reader.ReadSingle();
					var radiusY = reader.ReadSingle();
					var color = Color.FromArgb(reader.ReadInt32());
					var surroundingColor = Color.FromArgb(reader.ReadInt32());
					return new MetaCanvas.MetaRadialGradientBrush(ReadPointF(reader), radiusX, radiusY, color, surroundingColor);
				case 4:
					var foreColor = Color.FromArgb(reader.ReadInt32());
					var backColor = Color.FromArgb(reader.ReadInt32());
					return new MetaCanvas.MetaHatchBrush((HatchStyleEx)reader.ReadByte(), foreColor, backColor);
				// An unknown type byte gives a black solid brush and consumes no further bytes.
				default:
					return new MetaCanvas.MetaSolidBrush(Color.Black);
			}
		}

		/// <summary>
		/// A zero count gives null, so an empty blend and a null blend both read back as null.
		/// </summary>
		private static BlendEx ReadBlend(BinaryReader reader)
		{
			var count = reader.ReadInt32();
			if (count == 0)
				return null;
			var blend = new BlendEx(count);
			for (int i = 0; i < blend.Factors.Length; i++)
			{
				blend.Positions[i] = reader.ReadSingle();
				blend.Factors[i] = reader.ReadSingle();
			}
			return blend;
		}

		/// <summary>
		/// A zero count gives null rather than an empty list.
		/// </summary>
		private static IEnumerable<GradientStopColor> ReadColorStops(BinaryReader reader)
		{
			var count = reader.ReadInt32();
			if (count == 0)
				return null;
			var blend = new List<GradientStopColor>();
			for (int i = 0; i < count; i++)
			{
				var color = Color.FromArgb(reader.ReadInt32());
				var offset = reader.ReadSingle();
				blend.Add(new GradientStopColor(color, offset));
			}
			return blend;
		}

		/// <summary>
		/// Inverse of WritePen. The pen is built from color and width, then the enum values are
		/// assigned.
		/// </summary>
		private static MetaCanvas.MetaPen ReadPen(BinaryReader reader)
		{
			var color = Color.FromArgb(reader.ReadInt32());
			var width = reader.ReadSingle();
			var alignment = (PenAlignment)reader.ReadByte();
			var dashCap = (DashCap)reader.ReadByte();
			var style = (PenStyleEx)reader.ReadByte();
			var endCap = (LineCap)reader.ReadByte();
			var startCap = (LineCap)reader.ReadByte();
			var res = new MetaCanvas.MetaPen(color, width) { Alignment = alignment, DashCap = dashCap, DashStyle = style, EndCap = endCap, StartCap = startCap };
			var count = reader.ReadInt32();
			if (count > 0)
			{
				var dashPattern = new float[count];
				for (int i = 0; i < dashPattern.Length; i++)
				{
					dashPattern[i] = reader.ReadSingle();
				}
				res.DashPattern = dashPattern;
			}
			return res;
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
		/// Lazy iterator: nothing is read from the reader until the result is enumerated, and
		/// reading stops at end of stream. Resource records add to the context and yield nothing.
		/// Drawing items look up their resources by the ids stored with them.
		/// </summary>
		public static IEnumerable<MetaCanvas.CanvasItem> ReadMeta(BinaryReader reader, System.Func<ReadContext, int, MetaCanvas.CanvasItem> beforeReadItem = null)
		{
			// A new context per call means resource ids are only valid within one pass over one
			// stream from its start.
			var context = new ReadContext();
			while (true)
			{
				// BinaryReader.Read returns -1 once no more input remains, which ends the
				// enumeration normally.
				var itemVal = reader.Read();
				if (itemVal == -1)
					break;
				// The callback sees each code before the built-in handling. If it returns an item,
				// that item is yielded and the switch is skipped, so the callback must itself read
				// that item's payload from the stream, or the reader loses its place.
				var item = beforeReadItem?.Invoke(context, itemVal);
				if (item != null)
				{
					yield return item;
					continue;
				}
				switch ((CanvasItems)itemVal)
				{
					case CanvasItems.DrawLine:
						var penId1 = reader.ReadUInt16();
						var from = ReadPointF(reader);
						var to = ReadPointF(reader);
						yield return new MetaCanvas.DrawLineCanvasItem(context.Pens[penId1], from, to);
						break;
					case CanvasItems.PopState:
						yield return new MetaCanvas.PopStateCanvasItem();
						break;
					case CanvasItems.PushState:
						yield return new MetaCanvas.PushStateCanvasItem();
						break;
					case CanvasItems.IntersectClipPath:
						yield return new MetaCanvas.IntersectClipPathCanvasItem(ReadPath(reader));
						break;
					case CanvasItems.IntersectClipRect:
						yield return new MetaCanvas.IntersectClipRectCanvasItem(ReadRectangleF(reader));
						break;
					case CanvasItems.DrawRectangle:
						var penIdRect = reader.ReadUInt16();
						var rect1 = ReadRectangleF(reader);
						yield return new MetaCanvas.DrawRectangleCanvasItem(context.Pens[penIdRect], rect1);
						break;
					case CanvasItems.FillRectangle:
						var brushId = reader.ReadUInt16();
						var rect2 = ReadRectangleF(reader);
						yield return new MetaCanvas.FillRectangleCanvasItem(context.Brushes[brushId], rect2);
						break;
					case CanvasItems.DrawEllipse:
						var penIdEll = reader.ReadUInt16();
						var rect3 = ReadRectangleF(reader);
						yield return new MetaCanvas.DrawEllipseCanvasItem(context.Pens[penIdEll], rect3);
						break;
					case CanvasItems.FillEllipse:
						var brushIdEll = reader.ReadUInt16();
						var rect4 = ReadRectangleF(reader);
						yield return new MetaCanvas.FillEllipseCanvasItem(context.Brushes[brushIdEll], rect4);
						break;
					case CanvasItems.DrawString:
						var text = reader.ReadString();
						var rect = ReadRectangleF(reader);
						var fontId = reader.ReadUInt16();
						var stringFormatId = reader.ReadUInt16();
						var brushIdText = reader.ReadUInt16();
						yield return new MetaCanvas.DrawStringCanvasItem(text, context.Fonts[fontId], context.Brushes[brushIdText], rect, context.Formats[stringFormatId]);
						break;
					// The next four cases are resource records. Appending keeps list index equal
					// to the id the writer assigned.
					case CanvasItems.StringFormat:
						context.Formats.Add(ReadStringFormat(reader));
						break;
					case CanvasItems.Font:
						context.Fonts.Add(ReadFont(reader));
						break;
					case CanvasItems.Brush:
						context.Brushes.Add(ReadBrush(reader));
						break;
					case CanvasItems.Pen:
						context.Pens.Add(ReadPen(reader));
						break;
					// Ids are read as signed values. A negative id, written for a missing pen or
					// brush, becomes null here.
					case CanvasItems.DrawAndFillPath:
						var brushIdPath = reader.ReadInt16();
						var penIdPath = reader.ReadInt16();
						var path = ReadPath(reader);
						yield return new MetaCanvas.DrawAndFillPathCanvasItem(penIdPath < 0 ? null : context.Pens[penIdPath], brushIdPath < 0 ? null : context.Brushes[brushIdPath], path);
						break;
					case CanvasItems.DrawLines:
						var penIdLines = reader.ReadUInt16();
						var linePoints = ReadPoints(reader);
						yield return new MetaCanvas.DrawLinesCanvasItem(context.Pens[penIdLines], linePoints);
						break;
					case CanvasItems.DrawPolygon:
						var penIdPoly = reader.ReadUInt16();
						var polyPoints = ReadPoints(reader);
						yield return new MetaCanvas.DrawPolygonCanvasItem(context.Pens[penIdPoly], polyPoints);
						break;
					case CanvasItems.FillPolygon:
						var brushIdPoly = reader.ReadUInt16();
						var polyPoints1 = ReadPoints(reader);
						yield return new MetaCanvas.FillPolygonCanvasItem(context.Brushes[brushIdPoly], polyPoints1);
						break;
					case CanvasItems.SetTransform:

						var M11 = reader.ReadSingle();
						var M12 = reader.ReadSingle();
						var M21 = reader.ReadSingle();
						var M22 = reader.ReadSingle();
						var M31 = reader.ReadSingle();
						var M32 = reader.ReadSingle();
						yield return new MetaCanvas.SetTransformCanvasItem(new Matrix3x2(M11, M12, M21, M22, M31, M32));
						break;
					case CanvasItems.SetSmoothingMode:
						yield return new MetaCanvas.SetSmoothingModeCanvasItem((SmoothingModeEx)reader.ReadByte());
						break;
					case CanvasItems.SetTextRenderingHint:
						yield return new MetaCanvas.SetTextRenderingHintCanvasItem((TextRenderingHintEx)reader.ReadByte());
						break;
					// The stored image id and optional cache key are handed back as they are. No
					// image data is read.
					case CanvasItems.DrawImage:
						var imgRect = ReadRectangleF(reader);
						var imgOpacity = reader.ReadSingle();
						var infoId = reader.ReadUInt16();
						var imgCache = reader.ReadBoolean() ? reader.ReadString() : null;
						yield return new MetaCanvas.DrawImageCanvasItem(infoId, imgRect, imgOpacity, imgCache);
						break;
					// Any code not handled above and not taken by beforeReadItem ends the read
					// with an exception.
					default:
						throw new System.Exception("wrong meta data format");
				}
			}
		}

		/// <summary>
		/// Inverse of WritePoints: an int count, then that many points.
		/// </summary>
		private static PointF[] ReadPoints(BinaryReader reader)
		{
			var points = new PointF[reader.ReadInt32()];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = ReadPointF(reader);
			}

			return points;
		}

		/// <summary>
		/// Reads fields in WriteFont order and passes them to FontInfo with family first and
		/// decoration last.
		/// </summary>
		private static FontInfo ReadFont(BinaryReader reader)
		{
			var decoration = (FontDecoration)reader.ReadByte();
			var family = reader.ReadString();
			var size = reader.ReadSingle();
			var style = (FontStyle)reader.ReadByte();
			var weight = (FontWeight)reader.ReadInt16();
			return new FontInfo(family, size, style, weight, decoration);
		}

		/// <summary>
		/// Inverse of WriteRectangleF, and available to subclasses that read their own item
		/// payloads.
		/// </summary>
		protected static RectangleF ReadRectangleF(BinaryReader reader)
		{
			var location = ReadPointF(reader);
			var size = ReadSizeF(reader);
			return new RectangleF(location, size);
		}

		private static Matrix3x2 ReadMatrix3x2(BinaryReader reader) => new Matrix3x2(
			reader.ReadSingle(), reader.ReadSingle(),
			reader.ReadSingle(), reader.ReadSingle(),
			reader.ReadSingle(), reader.ReadSingle());

		/// <summary>
		/// Disposing the writer flushes and closes the stream passed to the constructor.
		/// </summary>
		public void Dispose() => Writer.Dispose();

		/// <summary>
		/// Resource tables filled while reading. Each list index is the id referenced by later
		/// items, and beforeReadItem callbacks get this object to look up or add resources.
		/// </summary>
		public class ReadContext
		{
			public List<StringFormatEx> Formats = new List<StringFormatEx>();
			public List<FontInfo> Fonts = new List<FontInfo>();
			public List<BrushEx> Brushes = new List<BrushEx>();
			public List<MetaCanvas.MetaPen> Pens = new List<MetaCanvas.MetaPen>();
		}

		/// <summary>
		/// Exposed to subclasses so custom items land in the same stream, interleaved with the
		/// built-in records.
		/// </summary>
		protected readonly BinaryWriter Writer;
		/// <summary>
		/// Per-instance caches from resource to id. They are never cleared, so every resource
		/// written through this instance keeps its id for the life of the stream.
		/// </summary>
		IDictionary<StringFormatEx, int> _formats = new Dictionary<StringFormatEx, int>();
		IDictionary<FontInfo, int> _fonts = new Dictionary<FontInfo, int>();
		IDictionary<BrushEx, int> _brushes = new Dictionary<BrushEx, int>();
		IDictionary<MetaCanvas.MetaPen, int> _pens = new Dictionary<MetaCanvas.MetaPen, int>();

		/// <summary>
		/// One-byte codes that start each record on the wire. Values must stay stable, since the
		/// reader casts the stored byte straight back to this enum.
		/// </summary>
		protected enum CanvasItems
		{
			DrawLine = 1,
			DrawLines = 2,
			DrawRectangle = 3,
			FillRectangle = 4,
			DrawEllipse = 5,
			FillEllipse = 6,
			DrawString = 7,
			DrawAndFillPath = 8,
			DrawPolygon = 9,
			FillPolygon = 10,
			DrawImage = 11,
			StringFormat = 12,
			Font = 13,
			Brush = 14,
			Pen = 15,
			IntersectClipRect = 16,
			IntersectClipPath = 17,
			PushState = 18,
			PopState = 19,
			SetTransform = 20,
			SetTextRenderingHint = 21,
			SetSmoothingMode = 22,
			Undefined = 23,
		}
	}
}

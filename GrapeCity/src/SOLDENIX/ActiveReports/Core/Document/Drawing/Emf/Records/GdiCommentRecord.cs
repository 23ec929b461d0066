/*
 * Reads single EMF records from a binary stream and turns each one into an object that can replay
 * it on an IGraphicsContext. Each class reads its payload in its constructor, starting where the
 * caller left the reader. Most constructors first check the record type and throw
 * ArgumentException if it does not match. Render then turns the stored values into calls or
 * property sets on the context. Drawing state is kept by the context, not the records: the current
 * position, saved contexts, the clip, the handle table and the selected pen, brush and font. So
 * the records have to be rendered in stream order. A GDI comment that carries EMF+ data is parsed
 * into nested EMF+ records, and those are rendered in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;
using GrapeCity.Documents.Metafile.Tools;
using Brush = GrapeCity.Documents.Drawing.Brush;
using Pen = GrapeCity.Documents.Drawing.Pen;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    //Emr_Comment
    internal sealed class GdiCommentRecord : EmfRecord
    {
        /// <summary>
        /// The comment payload exactly as read: dataSize bytes, beginning with the 4-byte comment
        /// identifier.
        /// </summary>
        private readonly byte[] data;
        /// <summary>
        /// Starts empty and is filled only for comments that fall through to the private branch.
        /// </summary>
        private readonly string comment;
        /// <summary>
        /// Which kind of comment this is, chosen from the first four payload bytes; any identifier
        /// that is not recognised is stored as private.
        /// </summary>
        private readonly EmrCommentIdentifier identifier;
        /// <summary>
        /// Created only for EMF+ comments and left null otherwise; Render tests identifier before
        /// it touches this list.
        /// </summary>
        private readonly IList<EmfPlusRecordBase> plusRecords;

        /// <summary>
        /// The reader is expected to sit on the dataSize field. The base call captures that
        /// position before any payload is read.
        /// </summary>
        public GdiCommentRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.GDIComment)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            comment = string.Empty;
            var dataSize = reader.ReadInt32();
            // The 12 subtracted is the record type, record size and dataSize fields, each 4 bytes.
            // For example, a record of size 40 allows at most 28 data bytes. The long cast stops a
            // small or negative recordSize from wrapping around.
            if (dataSize < 0 || dataSize > (long)recordSize - 12)
                throw new InvalidDataException("Comment data size exceeds record size.");
            // A second reader over a copy of the payload keeps the nested parsing from moving the
            // outer reader past the record.
            data = reader.ReadBytes(dataSize);
            var dataReader = new BinaryReader(new MemoryStream(data));
            // The payload must hold at least four bytes here, because the identifier is read
            // before anything else is checked.
            var commentIdentifier = dataReader.ReadInt32();
            // The identifier is read as a signed int. The constant is converted with unchecked so
            // that both sides compare as the same 32-bit pattern.
            if (commentIdentifier == unchecked((int)EmrCommentIdentifier.EMR_COMMENT_EMFPLUS))
            {
                identifier = EmrCommentIdentifier.EMR_COMMENT_EMFPLUS;
                plusRecords = new List<EmfPlusRecordBase>();
                // Each EMF+ record begins with a 2-byte type, a 2-byte flags field and a 4-byte
                // length. These are read here and handed to the matching record constructor.
                var plusRecordType = (EmfPlusRecordType)dataReader.ReadInt16();
                var flags = dataReader.ReadUInt16();
                var length = dataReader.ReadUInt32();
                // Each constructor must consume its own record from dataReader, so that the next
                // header read lines up with the following record.
                while (true)
                {
                    EmfPlusRecordBase record;
                    switch (plusRecordType)
                    {
                        case EmfPlusRecordType.EmfPlusClear:
                            record = new ClearRecord(dataReader, plusRecordType, flags, length);
                            break;
                        case EmfPlusRecordType.EmfPlusScaleWorldTransform:
                            record = new ScaleWorldTransformRecord(dataReader, plusRecordType, flags, length);
                            break;
                        case EmfPlusRecordType.EmfPlusObject:
                            record = new ObjectRecord(dataReader, plusRecordType, flags, length);
                            break;
                        // Any EMF+ type without a dedicated class becomes an UnknownRecord. The
                        // loop can still step past it and keep parsing.
                        default:
                            record = new UnknownRecord(dataReader, plusRecordType, flags, length);
                            break;
                    }

                    plusRecords.Add(record);
                    // Parsing stops once fewer than two bytes of the payload remain. For a 20-byte
                    // payload, the loop ends as soon as the position reaches 19 or more.
                    if (dataReader.BaseStream.Position >= dataReader.BaseStream.Length - 1)
                        break;
                    plusRecordType = (EmfPlusRecordType)dataReader.ReadInt16();
                    flags = dataReader.ReadUInt16();
                    length = dataReader.ReadUInt32();
                }
            }
            else if (commentIdentifier == (int)EmrCommentIdentifier.EMR_COMMENT_EMFSPOOL)
            {
                identifier = EmrCommentIdentifier.EMR_COMMENT_EMFSPOOL;
            }
            else if (commentIdentifier == (int)EmrCommentIdentifier.EMR_COMMENT_PUBLIC)
            {
                identifier = EmrCommentIdentifier.EMR_COMMENT_PUBLIC;
            }
            else
            {
                identifier = EmrCommentIdentifier.EMR_COMMENT_PRIVATE;
                // The whole payload, identifier bytes included, is decoded as ASCII text.
                comment = Encoding.ASCII.GetString(data);
            }

            // Skips any bytes the record size declares beyond the comment data, so the outer
            // reader ends at the start of the next record. For example, size 40 with dataSize 25
            // skips 3 bytes.
            var remainingDataSize = RecordSize - 12 - dataSize;
            if (remainingDataSize > 0) reader.ReadBytes(remainingDataSize);
        }

        /// <summary>
        /// Only EMF+ comments draw anything. Their nested records are replayed in the order they
        /// were parsed, and other comment kinds are ignored.
        /// </summary>
        public override void Render(IGraphicsContext renderDevice)
        {
            if (identifier == EmrCommentIdentifier.EMR_COMMENT_EMFPLUS)
                foreach (var record in plusRecords)
                    record.Render(renderDevice);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} GDIComment:{1}", RecordType, identifier);
        }
    }

    /// <summary>
    /// Stores a record's payload without interpreting it, so that a record type with no dedicated
    /// class can still be stepped over.
    /// </summary>
    internal sealed class OpaqueRecord : EmfRecord
    {
        private readonly byte[] data;

        public OpaqueRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            // RecordSize counts the 8-byte type-and-size header that has already been read. A
            // record of 8 bytes or less reads nothing and leaves data null.
            if (RecordSize - 8 > 0) data = reader.ReadBytes(RecordSize - 8);
        }

        public byte[] Data => data;

        /// <summary>
        /// An opaque record draws nothing.
        /// </summary>
        public override void Render(IGraphicsContext renderDevice)
        {
        }
    }

    /// <summary>
    /// Holds the single point of a MoveToEx or LineTo record: two 32-bit signed coordinates.
    /// </summary>
    internal sealed class PointRecord : EmfRecord
    {
        private readonly Point point;

        public PointRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.MoveToEx && recordType != EmfRecordType.LineTo)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            point = new Point(reader.ReadInt32(), reader.ReadInt32());
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // The constructor admits only these two types, so every record other than MoveToEx is
            // a LineTo. LineTo draws from the current position that an earlier MoveTo or line set
            // on the context.
            if (RecordType == EmfRecordType.MoveToEx)
                renderDevice.MoveTo(point);
            else
                renderDevice.DrawLineTo(point);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Point:{1}", RecordType, point);
        }
    }

    /// <summary>
    /// Base for every record. It keeps the type, the declared size including the 8-byte header, and
    /// the stream position at which the derived constructor began reading its payload.
    /// </summary>
    internal abstract class EmfRecord
    {
        private readonly EmfRecordType recordType;
        private readonly int recordSize;
        private readonly int startOffset;

        /// <summary>
        /// Derived classes pass reader.BaseStream.Position in their base call. That argument is
        /// evaluated before their constructor body reads anything, so it marks the payload start.
        /// </summary>
        protected EmfRecord(EmfRecordType type, int size, long offset)
        {
            recordType = type;
            recordSize = size;
            startOffset = (int)offset;
        }

        protected long StartOffset => startOffset;

        public EmfRecordType RecordType => recordType;

        public int RecordSize => recordSize;

        /// <summary>
        /// Applies the record's effect to the context. The effect may depend on state left there by
        /// earlier records.
        /// </summary>
        public abstract void Render(IGraphicsContext renderDevice);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", RecordType);
        }
    }

    /// <summary>
    /// Changes the context's world transform by a matrix read from the record, according to a mode.
    /// </summary>
    internal sealed class WorldTransformRecord : EmfRecord
    {
        private readonly ModifyWorldTransformMode mode;
        private readonly Matrix3x2 matrix;

        public WorldTransformRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.ModifyWorldTransform)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            // The six floats go into Matrix3x2 in the order read. The first pair fills M11 and
            // M12, the second M21 and M22, and the last pair the translation M31 and M32.
            var eM = reader.ReadSingle();
            var eM1 = reader.ReadSingle();
            var eDx = reader.ReadSingle();
            var eDy = reader.ReadSingle();
            var eM2 = reader.ReadSingle();
            var eM11 = reader.ReadSingle();
            matrix = new Matrix3x2(eM, eM1, eDx, eDy, eM2, eM11);
            // The mode is read after the matrix and cast to the nested enum without a range check.
            mode = (ModifyWorldTransformMode)reader.ReadInt32();
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // Any mode value other than 1, 2 or 3 matches no case and leaves the transform
            // unchanged. Identity ignores the stored matrix.
            switch (mode)
            {
                case ModifyWorldTransformMode.Identity:
                    renderDevice.SetTransform(Matrix3x2.Identity);
                    break;
                case ModifyWorldTransformMode.LeftMultiply:
                    // LeftMultiply passes false and RightMultiply passes true as the second
                    // argument of MultiplyTransform.
                    renderDevice.MultiplyTransform(matrix, false);
                    break;
                case ModifyWorldTransformMode.RightMultiply:
                    renderDevice.MultiplyTransform(matrix, true);
                    break;
            }
        }

        public override string ToString()
        {
            // Labels the matrix parts: M11 and M22 as scale, M12 and M21 as rotation, M31 and M32
            // as offset.
            return string.Format(CultureInfo.InvariantCulture, "{0} Sx:{1}, Sy:{2}, Rx:{3}, Ry:{4}, Dx:{5}, Dy:{6}", RecordType, matrix.M11, matrix.M22,
                matrix.M12, matrix.M21, matrix.M31, matrix.M32);
        }

        /// <summary>
        /// Numbered from 1 so that the casts match the 32-bit mode values in the record: 1 is
        /// Identity, 2 LeftMultiply, 3 RightMultiply.
        /// </summary>
        private enum ModifyWorldTransformMode
        {
            Identity = 1,
            LeftMultiply,
            RightMultiply
        }
    }

    /// <summary>
    /// A pie wedge given by its bounding box and two integer points, which are stored as PointF
    /// through the implicit Point conversion.
    /// </summary>
    internal sealed class PieRecord : EmfRecord
    {
        private readonly DrawBox box;
        private readonly PointF start;
        private readonly PointF end;

        public PieRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.Pie)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            box = DrawBox.Read(reader);
            // The start point is read before the end point, each as two 32-bit values after the
            // box.
            start = new Point(reader.ReadInt32(), reader.ReadInt32());
            end = new Point(reader.ReadInt32(), reader.ReadInt32());
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            renderDevice.DrawPie(box, start, end);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Box:[{1}] Start {2} End {3}", RecordType, box, start, end);
        }
    }

    /// <summary>
    /// Several polygons that share one flat array of 16-bit points; polygonPointCounts says how
    /// many points each polygon takes.
    /// </summary>
    internal sealed class PolyPolygon16Record : EmfRecord
    {
        private readonly int pointCount;
        private readonly DrawBox bounds;
        private readonly int polygonCount;
        private readonly int[] polygonPointCounts;
        private readonly PointF[] points;

        public PolyPolygon16Record(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.PolyPolyGon16)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            // The bounds are stored only for ToString; Render does not use them.
            bounds = DrawBox.Read(reader);
            polygonCount = reader.ReadInt32();
            pointCount = reader.ReadInt32();
            // 32 bytes is the header (8), the bounds (16) and the two counts (4 each). Each
            // polygon count and each 16-bit point adds 4 bytes. For example, 2 polygons and 6
            // points need 32 + 8 + 24 = 64 bytes. Long arithmetic keeps large counts from
            // overflowing.
            if (polygonCount < 0 || pointCount < 0 ||
                32L + 4L * polygonCount + 4L * pointCount > recordSize)
                throw new InvalidDataException("Polygon counts exceed record size.");
            polygonPointCounts = new int[polygonCount];
            long totalPolygonPoints = 0;
            for (var i = 0; i < polygonCount; ++i)
            {
                polygonPointCounts[i] = reader.ReadInt32();
                // A negative count is rejected so that Render never allocates a negative-length
                // array.
                if (polygonPointCounts[i] < 0)
                    throw new InvalidDataException("Invalid polygon point count.");
                totalPolygonPoints += polygonPointCounts[i];
            }

            // Render walks the shared array with one running index. This check keeps the total it
            // asks for within the points read, e.g. counts 3 and 3 need at least 6 points.
            if (totalPolygonPoints > pointCount)
                throw new InvalidDataException("Polygon point counts exceed total point count.");
            points = new PointF[pointCount];
            for (var j = 0; j < pointCount; ++j)
            {
                // Each coordinate is a signed 16-bit value widened to float.
                points[j].X = reader.ReadInt16();
                points[j].Y = reader.ReadInt16();
            }
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // pointIndex is the running position in the shared point array. Polygon i uses the next
            // polygonPointCounts[i] points.
            var pointIndex = 0;
            // One PolyPath per polygon, in record order. For counts [3, 4], polygon 0 takes points
            // 0–2 and polygon 1 takes points 3–6.
            var shapes = new PolyPath[polygonCount];
            for (var index1 = 0; index1 < polygonCount; ++index1)
            {
                var polygonPointCount = polygonPointCounts[index1];
                var polygonPoints = new PointF[polygonPointCount];
                for (var index2 = 0; index2 < polygonPointCount; ++index2)
                {
                    polygonPoints[index2] = points[pointIndex];
                    ++pointIndex;
                }

                shapes[index1] = new PolyPath(polygonPoints);
            }

            // All polygons go to the context in a single call.
            renderDevice.Polygons(shapes);
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            // Lists every stored point, including any left over after the polygons have taken
            // theirs.
            stringBuilder.AppendFormat(null, "{0} Bounds:[{1}] Count:{2} Points:[", RecordType, bounds, pointCount);
            var length = pointCount;
            for (var index = 0; index < length; ++index)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", points[index]);
                if (index < length - 1)
                    stringBuilder.AppendFormat(" ");
            }

            stringBuilder.AppendFormat("]");
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Handles the single-point-list records: beziers, polygons and polylines, each in a 32-bit and
    /// a 16-bit coordinate form.
    /// </summary>
    internal sealed class PolyPointRecord : EmfRecord
    {
        private readonly DrawBox bounds;
        private readonly int count;
        private readonly PointF[] points;

        public PolyPointRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.PolyBezier && recordType != EmfRecordType.Polygon &&
                recordType != EmfRecordType.PolyLine && recordType != EmfRecordType.PolyBezierTo &&
                recordType != EmfRecordType.PolyLineTo && recordType != EmfRecordType.PolyBezier16 &&
                recordType != EmfRecordType.Polygon16 && recordType != EmfRecordType.PolyLine16 &&
                recordType != EmfRecordType.PolyBezierTo16 && recordType != EmfRecordType.PolyLineTo16)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            bounds = DrawBox.Read(reader);
            count = reader.ReadInt32();
            // The five 32-bit types store 8 bytes per point; the 16-bit types store 4.
            var pointSize = recordType == EmfRecordType.PolyBezier || recordType == EmfRecordType.Polygon ||
                            recordType == EmfRecordType.PolyLine || recordType == EmfRecordType.PolyBezierTo ||
                            recordType == EmfRecordType.PolyLineTo
                ? 8L
                : 4L;
            // 28 bytes is the header (8), the bounds (16) and the count (4). For example, a
            // PolyLine16 with 3 points needs 28 + 12 = 40 bytes, and a PolyLine with 3 points
            // needs 52.
            if (count < 0 || 28L + pointSize * count > recordSize)
                throw new InvalidDataException("Point count exceeds record size.");
            points = new PointF[count];
            // 32-bit coordinates are read here and the constructor returns early, so the 16-bit
            // loop below runs only for the other five types.
            if (recordType == EmfRecordType.PolyBezier || recordType == EmfRecordType.Polygon ||
                recordType == EmfRecordType.PolyLine || recordType == EmfRecordType.PolyBezierTo ||
                recordType == EmfRecordType.PolyLineTo)
            {
                for (var index = 0; index < count; ++index)
                    points[index] = new PointF(reader.ReadInt32(), reader.ReadInt32());
                return;
            }

            // Only the 16-bit types get past this test, given the type check at the top of the
            // constructor.
            if (recordType != EmfRecordType.PolyBezier16 && recordType != EmfRecordType.Polygon16 && recordType != EmfRecordType.PolyLine16 &&
                recordType != EmfRecordType.PolyBezierTo16 && recordType != EmfRecordType.PolyLineTo16)
                return;
            for (var index = 0; index < count; ++index)
                points[index] = new PointF(reader.ReadInt16(), reader.ReadInt16());
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // Each 32-bit type shares its drawing call with its 16-bit twin. The To variants
            // continue from the context's current position.
            switch (RecordType)
            {
                case EmfRecordType.PolyBezier:
                case EmfRecordType.PolyBezier16:
                    renderDevice.DrawBeziers(points);
                    break;
                case EmfRecordType.Polygon:
                case EmfRecordType.Polygon16:
                    renderDevice.Polygon(points);
                    break;
                case EmfRecordType.PolyLine:
                case EmfRecordType.PolyLine16:
                    renderDevice.DrawLines(points);
                    break;
                case EmfRecordType.PolyBezierTo:
                case EmfRecordType.PolyBezierTo16:
                    renderDevice.DrawBeziersTo(points);
                    break;
                case EmfRecordType.PolyLineTo:
                case EmfRecordType.PolyLineTo16:
                    renderDevice.DrawLinesTo(points);
                    break;
            }
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("{0} Bounds:[{1}] Count:{2} Points:[", RecordType, bounds, count);
            var length = count;
            for (var index = 0; index < length; ++index)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", points[index]);
                if (index < length - 1)
                    stringBuilder.AppendFormat(" ");
            }

            stringBuilder.AppendFormat("]");
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds one bounding box, drawn either as a rectangle or as an ellipse depending on the record
    /// type.
    /// </summary>
    internal sealed class RectangleRecord : EmfRecord
    {
        private readonly DrawBox box;

        public RectangleRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.Ellipse && recordType != EmfRecordType.Rectangle)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            box = DrawBox.Read(reader);
        }

        /// <summary>
        /// Both shapes convert the stored box with ToRectangle before drawing.
        /// </summary>
        public override void Render(IGraphicsContext renderDevice)
        {
            switch (RecordType)
            {
                case EmfRecordType.Rectangle:
                    renderDevice.Rectangle(box.ToRectangle());
                    break;
                case EmfRecordType.Ellipse:
                    renderDevice.Ellipse(box.ToRectangle());
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Rect:[{1}]", RecordType, box);
        }
    }

    /// <summary>
    /// Holds the value of a RestoreDC record and hands it on unchanged to the context's
    /// RestoreContext.
    /// </summary>
    internal sealed class RestoreDcRecord : EmfRecord
    {
        private readonly int relative;

        public RestoreDcRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.RestoreDC)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            relative = reader.ReadInt32();
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // Whether this restores anything depends on earlier SaveDcRecord calls to SaveContext
            // on the same context.
            renderDevice.RestoreContext(relative);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Relative:{1}", RecordType, relative);
        }
    }

    /// <summary>
    /// A rounded rectangle: a bounding box followed by a corner size read as width then height.
    /// </summary>
    internal sealed class RoundRectRecord : EmfRecord
    {
        private readonly DrawBox box;
        private readonly Size corner;

        public RoundRectRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.RoundRect)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            box = DrawBox.Read(reader);
            var width = reader.ReadInt32();
            var height = reader.ReadInt32();
            corner = new Size(width, height);
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // The corner width and height are passed as separate values after the converted box.
            renderDevice.RoundRectangle(box.ToRectangle(), corner.Width, corner.Height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Rect:[{1}]", RecordType, box);
        }
    }

    /// <summary>
    /// SaveDC carries no payload, so the constructor only checks the type.
    /// </summary>
    internal sealed class SaveDcRecord : EmfRecord
    {
        public SaveDcRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SaveDC)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            renderDevice.SaveContext();
        }
    }

    //Emr_selectClipPath
    internal sealed class SelectClipPathRecord : EmfRecord
    {
        /// <summary>
        /// The combine mode read from the record and cast to ClippingMode without a range check.
        /// </summary>
        private readonly ClippingMode mode;

        public SelectClipPathRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SelectClipPath)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            mode = (ClippingMode)reader.ReadInt32();
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // The clip path comes from whatever path the context currently holds, which earlier
            // records must have built.
            switch (mode)
            {
                // And narrows the existing clip to the current path.
                case ClippingMode.And:
                    renderDevice.IntersectClipWithCurrentPath();
                    break;
                // Copy clears the clip first, so the current path alone becomes the new clip.
                case ClippingMode.Copy:
                    renderDevice.ResetClip();
                    renderDevice.IntersectClipWithCurrentPath();
                    break;
                // Any other mode value only clears the clip; the current path is not applied.
                default:
                    renderDevice.ResetClip();
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} CombineType:{1}", RecordType, mode);
        }
    }

    /// <summary>
    /// Makes a pen, brush or font current on the context, taken either from the stock objects or
    /// from the handle table.
    /// </summary>
    internal sealed class SelectObjectRecord : EmfRecord
    {
        private readonly int handleIndex;
        /// <summary>
        /// Stays false until Render selects a font. After that it is true, because nothing resets
        /// it.
        /// </summary>
        private bool isFontObject;

        public SelectObjectRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SelectObject)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            handleIndex = reader.ReadInt32();
        }

        public bool IsFontObject
        {
            get => isFontObject;
            private set => isFontObject = value;
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            // A handle with the high bit set names a stock object. Masking with int.MaxValue gives
            // its number, so 0x80000005 yields stock object 5. Such a handle is negative as an
            // int, so the table branch sees only non-negative indexes.
            if ((handleIndex & int.MinValue) != 0)
            {
                // The out parameter tells which cast applies. A kind not listed below is created
                // but not selected.
                var stockObject = GdiObjects.CreateStockObject((GdiStockObject)(handleIndex & int.MaxValue), out var kind);
                switch (kind)
                {
                    case GdiObjectKind.Font:
                        renderDevice.Font = (FontDescriptor)stockObject;

                        IsFontObject = true;
                        break;
                    case GdiObjectKind.Pen:
                        renderDevice.Pen = (Pen)stockObject;
                        break;
                    case GdiObjectKind.Brush:
                        renderDevice.Brush = (Brush)stockObject;
                        break;
                }
            }
            else
            {
                object obj;
                try
                {
                    // An index past the end of the table surfaces as InvalidOperationException
                    // rather than as the range exception.
                    obj = renderDevice.HandleTable[handleIndex];
                }
                catch (ArgumentOutOfRangeException)
                {
                    throw new InvalidOperationException("Selected object handle index out of range.");
                }

                // A table entry that is not a pen, brush or font is left unselected and the
                // context is not changed.
                if (obj is Pen pen)
                    renderDevice.Pen = pen;
                else if (obj is Brush brush)
                    renderDevice.Brush = brush;
                else if (obj is FontDescriptor font)
                {
                    renderDevice.Font = font;
                    IsFontObject = true;
                }
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} HandleIndex 0x{1:x}", RecordType, handleIndex);
        }
    }

    /// <summary>
    /// Sets the context's background fill mode to the value read, cast without a range check.
    /// </summary>
    internal sealed class SetBkModeRecord : EmfRecord
    {
        private readonly GdiBackgroundFillMode mode;

        public SetBkModeRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetBKMode)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            mode = (GdiBackgroundFillMode)reader.ReadInt32();
        }

        public override void Render(IGraphicsContext device)
        {
            device.BackgroundFillMode = mode;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Mode:{1}", RecordType, mode);
        }
    }

    /// <summary>
    /// Holds a size for either the window extent or the viewport extent, chosen by record type.
    /// </summary>
    internal sealed class SetExtentRecord : EmfRecord
    {
        private readonly Size extent;

        public SetExtentRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetWindowExtEx && recordType != EmfRecordType.SetViewPortExtEx)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            // EmfReader.ReadSize reads the width and height from the payload.
            extent = EmfReader.ReadSize(reader);
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            switch (RecordType)
            {
                case EmfRecordType.SetWindowExtEx:
                    renderDevice.WindowExtent = extent;
                    break;
                case EmfRecordType.SetViewPortExtEx:
                    renderDevice.ViewportExtent = extent;
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Extent:{1}", RecordType, extent);
        }
    }

    /// <summary>
    /// Sets the context's map mode, which together with the extents and origins governs the
    /// logical-to-device mapping.
    /// </summary>
    internal sealed class SetMapModeRecord : EmfRecord
    {
        private readonly MapMode mode;

        public SetMapModeRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetMapMode)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            mode = (MapMode)reader.ReadInt32();
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            renderDevice.MapMode = mode;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Mode:{1}", RecordType, mode);
        }
    }

    /// <summary>
    /// SetMetaRgn has no payload; rendering it only clears the context's clip.
    /// </summary>
    internal sealed class SetMetaRgnRecord : EmfRecord
    {
        public SetMetaRgnRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetMetaRgn)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            renderDevice.ResetClip();
        }
    }

    /// <summary>
    /// Holds a point set as either the window origin or the viewport origin, chosen by record type.
    /// </summary>
    internal sealed class SetOriginRecord : EmfRecord
    {
        private readonly Point origin;

        public SetOriginRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetViewPortOrgEx && recordType != EmfRecordType.SetWindowOrgEx)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            var x = reader.ReadInt32();
            var y = reader.ReadInt32();
            origin = new Point(x, y);
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            switch (RecordType)
            {
                case EmfRecordType.SetWindowOrgEx:
                    renderDevice.WindowOrigin = origin;
                    break;
                case EmfRecordType.SetViewPortOrgEx:
                    renderDevice.ViewportOrigin = origin;
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Org:{1}", RecordType, origin);
        }
    }

    /// <summary>
    /// Sets the context's polygon fill mode, which later Polygon and PolyPolygon16 fills run under.
    /// </summary>
    internal sealed class SetPolyFillModeRecord : EmfRecord
    {
        private readonly GdiPolyFillMode mode;

        public SetPolyFillModeRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetPolyFillMode)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            mode = (GdiPolyFillMode)reader.ReadInt32();
        }

        public override void Render(IGraphicsContext device)
        {
            device.PolyFillMode = mode;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Mode:[{1}]", RecordType, mode);
        }
    }

    /// <summary>
    /// Sets the context's binary raster operation. ToString builds on the base text, which is the
    /// record type.
    /// </summary>
    internal sealed class SetRop2Record : EmfRecord
    {
        private readonly ROP2 rop2;

        public SetRop2Record(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.SetROP2)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            rop2 = (ROP2)reader.ReadInt32();
        }

        public override void Render(IGraphicsContext device)
        {
            device.Rop2 = rop2;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ROP2:{1}", base.ToString(), rop2.ToString());
        }
    }

    /// <summary>
    /// Scales the current viewport or window extent by two fractions, one per axis.
    /// </summary>
    internal sealed class ScaleExtentRecord : EmfRecord
    {
        private readonly int xNum;
        private readonly int xDenom;
        private readonly int yNum;
        private readonly int yDenom;

        public ScaleExtentRecord(BinaryReader reader, EmfRecordType recordType, int recordSize) : base(recordType, recordSize,
            reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.ScaleViewPortExtEx && recordType != EmfRecordType.ScaleWindowExtEx)
                throw new ArgumentException("Invalid record type.", nameof(recordType));
            // The four values are read in the order x numerator, x denominator, y numerator, y
            // denominator.
            xNum = reader.ReadInt32();
            xDenom = reader.ReadInt32();
            yNum = reader.ReadInt32();
            yDenom = reader.ReadInt32();
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            switch (RecordType)
            {
                case EmfRecordType.ScaleViewPortExtEx:
                    // Integer arithmetic: the multiplication happens before the division, so
                    // truncation comes last. For width 1000 with 3/4 the new width is 750, and for
                    // width 10 with 1/3 it is 3.
                    renderDevice.ViewportExtent = new Size(renderDevice.ViewportExtent.Width * xNum / xDenom,
                        renderDevice.ViewportExtent.Height * yNum / yDenom);
                    break;
                case EmfRecordType.ScaleWindowExtEx:
                    renderDevice.WindowExtent = new Size(renderDevice.WindowExtent.Width * xNum / xDenom,
                        renderDevice.WindowExtent.Height * yNum / yDenom);
                    break;
            }
        }

        public override string ToString()
        {
            // The values are listed as xNum, yNum, xDenom, yDenom, which is not the order they
            // were read.
            return string.Format(CultureInfo.InvariantCulture, "{0} xNum:{1} yNum:{2} xDenom:{3} yDenom:{4}", RecordType, xNum, yNum, xDenom, yDenom);
        }
    }
}

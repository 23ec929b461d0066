/*
 * Decodes ESRI shapefile bytes into GeoShape values and pairs them with attribute rows from the
 * matching dbf file. The 100-byte header is checked first, and then records are read back to back.
 * Each record's shape-type code picks a record class. That class reads its content from the shared
 * byte array through a position passed by reference, and later turns itself into a GeoShape.
 * Polygon rings are sorted into outer rings and holes by the winding that DetermineOrientation
 * finds. The byte readers reverse bytes in place, so each region of the array is read only once.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI
{
    using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
    public static class EsriDataDecoder
    {
        /// <summary>
        /// Byte order of a stored value; the header mixes big-endian and little-endian fields, so
        /// every read names the order it expects.
        /// </summary>
        private enum ByteOrder
        {
            LittleEndian,
            BigEndian
        }

        /// <summary>
        /// Shape type codes as stored in the header and at the start of each record's content.
        /// CreateRecord maps them to record classes; Null, or any code not listed here, gets a
        /// record that yields no shape.
        /// </summary>
        private enum EsriShapeType
        {
            /// <summary>
            /// Null shape
            /// </summary>
            Null = 0,
            /// <summary>
            /// Value = 1
            /// </summary>
            Point = 1,
            /// <summary>
            /// Value = 3
            /// </summary>
            PolyLine = 3,
            /// <summary>
            /// Value = 5
            /// </summary>
            Polygon = 5,
            /// <summary>
            /// Value = 8
            /// </summary>
            MultiPoint = 8,
            /// <summary>
            /// Value = 11
            /// </summary>
            PointZ = 11,
            /// <summary>
            /// Value = 13
            /// </summary>
            PolyLineZ = 13,
            /// <summary>
            /// Value = 15
            /// </summary>
            PolygonZ = 15,
            /// <summary>
            /// Value = 18
            /// </summary>
            MultiPointZ = 18,
            /// <summary>
            /// Value = 21
            /// </summary>
            PointM = 21,
            /// <summary>
            /// Value = 23
            /// </summary>
            PolyLineM = 23,
            /// <summary>
            /// Value = 25
            /// </summary>
            PolygonM = 25,
            /// <summary>
            /// Value = 28
            /// </summary>
            MultiPointM = 28,
            /// <summary>
            /// Value = 31
            /// </summary>
            MultiPatch = 31
        }

        /// <summary>
        /// Winding of a ring as returned by DetermineOrientation; EsriPolygonRecord treats
        /// Clockwise rings as outer boundaries and Counterclockwise rings as holes, and it drops
        /// Collinear rings.
        /// </summary>
        public enum Orientation
        {
            /// <summary>
            /// Clockwise orientation.
            /// </summary>
            Clockwise = 0,
            /// <summary>
            /// Counterclockwise orientation.
            /// </summary>
            Counterclockwise = 1,
            /// <summary>
            /// Points in the polygon are collinear.
            /// </summary>
            Collinear = 2
        }

        /// <summary>
        /// Holds the fixed 100-byte file header; Decode returns null instead of throwing when the
        /// data is too short or the leading file code does not match, and DecodeAllShapes turns
        /// that null into an exception.
        /// </summary>
        private class ShapefileHeader
        {
            private const int EsriShapefileCode = 9994;
            private const int EsriHeaderLength = 100;

            /// <summary>
            /// position is set to zero and, on success, ends at 100, the first byte of the first
            /// record. An object initializer assigns in written order, so the reads below must stay
            /// in the file's layout order (MinX, MinY, MaxX, MaxY), not the order the properties
            /// are declared in.
            /// </summary>
            public static ShapefileHeader Decode(byte[] data, out int position)
            {
                position = 0;
                if (data == null || data.Length < EsriHeaderLength) return null;

                if (ReadInt(data, ref position, ByteOrder.BigEndian) != EsriShapefileCode) return null;

                // Skips the five unused ints between the file code and the file length, moving
                // position from 4 to 24.
                position += 20;
                return new ShapefileHeader
                    {
                    FileLength = ReadInt(data, ref position, ByteOrder.BigEndian),
                    Version = ReadInt(data, ref position, ByteOrder.LittleEndian),
                    ShapeType = (EsriShapeType)ReadInt(data, ref position, ByteOrder.LittleEndian),
                    MinX = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MinY = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MaxX = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MaxY = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MinZ = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MaxZ = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MinM = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    MaxM = ReadDouble(data, ref position, ByteOrder.LittleEndian),
                    };
            }

            /// <summary>
            /// Stored file length; the record loop goes by the array length instead.
            /// </summary>
            public int FileLength { get; private set; }
            public int Version { get; private set; }
            public EsriShapeType ShapeType { get; private set; }
            public double MinX { get; private set; }
            public double MaxX { get; private set; }
            public double MinY { get; private set; }
            public double MaxY { get; private set; }
            public double MinZ { get; private set; }
            public double MaxZ { get; private set; }
            public double MinM { get; private set; }
            public double MaxM { get; private set; }
        }

        /// <summary>
        /// Base of all record kinds. Decode reads the 8-byte big-endian record header and the
        /// little-endian shape type, lets CreateRecord pick the subclass, and then that subclass's
        /// DecodeContent reads the rest and leaves position at the next record.
        /// </summary>
        private abstract class EsriShapeRecord
        {
            protected EsriShapeRecord(EsriShapeType type)
            {
                Type = type;
            }

            protected int RecordNumber { get; private set; }
            /// <summary>
            /// Content length in 16-bit words, counting the 4-byte shape type that Decode has
            /// already consumed; for example, 64 words means 128 bytes of content.
            /// </summary>
            protected int ContentLength { get; private set; }

            protected EsriShapeType Type { get; private set; }

            public abstract GeoShape ToGeoShape();

            public static EsriShapeRecord Decode(byte[] data, ref int position)
            {
                int recordNumber = ReadInt(data, ref position, ByteOrder.BigEndian);
                int contentLength = ReadInt(data, ref position, ByteOrder.BigEndian);
                // The subclass has to exist before RecordNumber and ContentLength can be stored,
                // and both are set before DecodeContent, which needs ContentLength to find the
                // record's end.
                var record = CreateRecord((EsriShapeType)ReadInt(data, ref position, ByteOrder.LittleEndian));
                record.RecordNumber = recordNumber;
                record.ContentLength = contentLength;
                record.DecodeContent(data, ref position);

                return record;
            }

            /// <summary>
            /// Z and M variants share a class with the plain type and keep their own type, so
            /// DecodeContent knows which extra values follow.
            /// </summary>
            private static EsriShapeRecord CreateRecord(EsriShapeType type)
            {
                switch (type)
                {
                    case EsriShapeType.Point:
                    case EsriShapeType.PointZ:
                    case EsriShapeType.PointM:
                        return new EsriPointRecord(type);
                    case EsriShapeType.PolyLine:
                    case EsriShapeType.PolyLineZ:
                    case EsriShapeType.PolyLineM:
                        return new EsriPolyLineRecord(type);
                    case EsriShapeType.Polygon:
                    case EsriShapeType.PolygonZ:
                    case EsriShapeType.PolygonM:
                        return new EsriPolygonRecord(type);
                    case EsriShapeType.MultiPoint:
                    case EsriShapeType.MultiPointZ:
                    case EsriShapeType.MultiPointM:
                        return new EsriMultiPointRecord(type);
                    case EsriShapeType.MultiPatch:
                        return new EsriMultiPatchRecord();
                    default:
                        return new EsriNullRecord();
                }
            }

            public abstract void DecodeContent(byte[] data, ref int position);
        }

        /// <summary>
        /// Also built for any unrecognized type code, so an unknown record is skipped by its length
        /// instead of stopping the decode.
        /// </summary>
        private class EsriNullRecord: EsriShapeRecord
        {
            public EsriNullRecord()
                : base(EsriShapeType.Null)
            {
            }

            public override GeoShape ToGeoShape()
            {
                return null;
            }

            /// <summary>
            /// A null record's content is only its shape type, which Decode has already read; any
            /// remaining content, counted in 16-bit words, is skipped.
            /// </summary>
            public override void DecodeContent(byte[] data, ref int position)
            {
                position += ContentLength * 2 - IntSize;
            }
        }

        private class EsriPointRecord : EsriShapeRecord
        {
            public EsriPointRecord(EsriShapeType type)
                : base(type)
            {
            }

            private double X { get; set; }
            private double Y { get; set; }
            /// <summary>
            /// Z and M stay null unless the type is PointZ or PointM, so a GeoPoint built from a
            /// plain Point has neither value.
            /// </summary>
            private double? Z { get; set; }
            private double? M { get; set; }

            public override GeoShape ToGeoShape()
            {
                return new GeoPoint(X, Y, Z, M);
            }

            /// <summary>
            /// A plain Point reads only X and Y (16 bytes). PointZ reads Z and then M after them,
            /// and PointM reads M. Composite records build their points with type Point, so only
            /// X/Y pairs are read there.
            /// </summary>
            public override void DecodeContent(byte[] data, ref int position)
            {
                X = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                Y = ReadDouble(data, ref position, ByteOrder.LittleEndian);

                switch (Type)
                {
                    case EsriShapeType.PointZ:
                        Z = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                        M = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                        break;
                    case EsriShapeType.PointM:
                        M = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the bounding box that starts the content of multipoint, polyline and polygon
        /// records.
        /// </summary>
        private abstract class EsriBoundedRecord: EsriShapeRecord
        {
            protected EsriBoundedRecord(EsriShapeType type)
                : base(type)
            {
            }

            protected double MinX { get; set; }
            protected double MaxX { get; set; }
            protected double MinY { get; set; }
            protected double MaxY { get; set; }

            public override void DecodeContent(byte[] data, ref int position)
            {
                MinX = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                MinY = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                MaxX = ReadDouble(data, ref position, ByteOrder.LittleEndian);
                MaxY = ReadDouble(data, ref position, ByteOrder.LittleEndian);
            }
        }

        /// <summary>
        /// Shared decoder for polylines and polygons: after the box come the part count, the point
        /// count, the part start indexes and the X/Y pairs.
        /// </summary>
        private abstract class EsriCompositeRecord: EsriBoundedRecord
        {
            protected EsriCompositeRecord(EsriShapeType type)
                : base(type)
            {
            }

            protected int NumParts { get; private set; }
            /// <summary>
            /// Index into Points at which each part starts, as stored; EsriPolygonRecord uses these
            /// starts to split the points into rings.
            /// </summary>
            protected IItemCollection<int> Parts { get; private set; }
            protected int NumPoints { get; private set; }
            protected IItemCollection<EsriPointRecord> Points { get; private set; }

            public override void DecodeContent(byte[] data, ref int position)
            {
                // Computed before any content is read. position sits just past the shape type, so
                // subtracting IntSize gives the content start. Example: content starting at byte
                // 108 with ContentLength 64 leaves position at 112, and contentEnd = 112 - 4 + 128
                // = 236.
                int contentEnd = position - IntSize + ContentLength * 2;
                base.DecodeContent(data, ref position);
                NumParts = ReadInt(data, ref position, ByteOrder.LittleEndian);
                NumPoints = ReadInt(data, ref position, ByteOrder.LittleEndian);
                // Both counts come from the file, so each is checked against the bytes left before
                // it is used as a list capacity; a negative or oversized count throws
                // RenderingException instead of causing a huge allocation.
                CheckCount(NumParts, data, position, IntSize);
                var parts = new List<int>(NumParts);
                for (int index = 0; index < NumParts; index++)
                {
                    parts.Add(ReadInt(data, ref position, ByteOrder.LittleEndian));
                }
                Parts = parts.ToItemCollection();

                // Each point is two doubles (X, Y); Z and M, if present, are stored in separate
                // arrays after all points and are skipped to the end of the content.
                CheckCount(NumPoints, data, position, 2 * DoubleSize);
                var points = new List<EsriPointRecord>(NumPoints);

                for (int i = 0; i < NumPoints; i++)
                {
                    var point = new EsriPointRecord(EsriShapeType.Point);
                    point.DecodeContent(data, ref position);
                    points.Add(point);
                }
                Points = points.ToItemCollection();
                // ToPointType gives Point only for plain PolyLine and Polygon, whose content ends
                // right after the last point, so position is already at the next record and no
                // jump is made.
                if (ToPointType(Type) != EsriShapeType.Point)
                {
                    position = contentEnd;
                }
            }

            /// <summary>
            /// Maps a composite type to the point type with the same extra values; only whether the
            /// result is Point matters to the caller.
            /// </summary>
            private static EsriShapeType ToPointType(EsriShapeType compositeType)
            {
                switch (compositeType)
                {
                    case EsriShapeType.PolyLine:
                    case EsriShapeType.Polygon:
                    case EsriShapeType.MultiPoint:
                        return EsriShapeType.Point;
                    case EsriShapeType.PolyLineZ:
                    case EsriShapeType.PolygonZ:
                    case EsriShapeType.MultiPointZ:
                        return EsriShapeType.PointZ;
                    case EsriShapeType.PointM:
                    case EsriShapeType.PolyLineM:
                    case EsriShapeType.PolygonM:
                    case EsriShapeType.MultiPointM:
                        return EsriShapeType.PointM;
                    default:
                        throw new RenderingException("Shapefile has invalid content.");
                }
            }
        }

        /// <summary>
        /// Multipoint content is the bounding box, a point count and the X/Y pairs, with no parts
        /// array.
        /// </summary>
        private class EsriMultiPointRecord: EsriBoundedRecord
        {
            public EsriMultiPointRecord(EsriShapeType type)
                : base(type)
            {
            }

            private IList<EsriPointRecord> Points { get; set; }

            public override GeoShape ToGeoShape()
            {
                return new GeoMultiPoint(Points.Select(a => a.ToGeoShape() as GeoPoint).Where(a => a != null));
            }

            public override void DecodeContent(byte[] data, ref int position)
            {
                // Same record-end arithmetic as in EsriCompositeRecord: the content starts IntSize
                // bytes before the current position.
                int contentEnd = position - IntSize + ContentLength * 2;
                base.DecodeContent(data, ref position);
                int pointCount = ReadInt(data, ref position, ByteOrder.LittleEndian);
                // Each point is a plain X/Y pair of two doubles; Z and M, if present, are stored
                // in separate arrays after all points and are skipped to the end of the content.
                CheckCount(pointCount, data, position, 2 * DoubleSize);
                Points = new List<EsriPointRecord>(pointCount);
                for(int i = 0; i < pointCount; i++)
                {
                    var record = new EsriPointRecord(EsriShapeType.Point);
                    record.DecodeContent(data, ref position);
                    Points.Add(record);
                }
                if (Type != EsriShapeType.MultiPoint)
                {
                    position = contentEnd;
                }
            }
        }

        private class EsriPolyLineRecord: EsriCompositeRecord
        {
            public EsriPolyLineRecord(EsriShapeType type)
                : base(type)
            {
            }

            public override GeoShape ToGeoShape()
            {
                // The parts are not used here: all points of all parts become one line string in
                // stored order.
                return new GeoLineString(Points.Select(a => a.ToGeoShape()).Cast<GeoPoint>());
            }
        }

        private class EsriPolygonRecord: EsriCompositeRecord
        {
            public EsriPolygonRecord(EsriShapeType type)
                : base(type)
            {
            }

            public override GeoShape ToGeoShape()
            {
                // Each part's start index plus a final sentinel of Points.Count gives the break
                // list. Example: Parts [0, 5] with 9 points gives breaks 0, 5, 9, so GetGroupId
                // returns 5 for points 0 to 4 and 9 for points 5 to 8, one key per ring.
                var breaks = new Queue<int>(Parts.Concat(new[]{Points.Count}));

                // Dequeues every break at or below the index and returns the next one, which is
                // the end of the ring holding that point. This works because GroupBy visits the
                // indexes in ascending order and consumes the queue as it goes; the sentinel keeps
                // the queue from emptying for any valid index.
                int GetGroupId(int index)
                {
                    while(index >= breaks.Peek())
                    {
                        breaks.Dequeue();
                    }
                    return breaks.Peek();
                }

                var groupedPoints = Points
                    .Select((a, i) => new { p = a, i = i })
                    .GroupBy(a => GetGroupId(a.i), a => a.p)
                    .Select(a => a.AsEnumerable());

                // Each queue entry is one polygon: its outer ring followed by its holes.
                var input = new Queue<List<GeoLinearRing>>();

                foreach (var group in groupedPoints)
                {
                    var points = group.Select(a => a.ToGeoShape()).Cast<GeoPoint>().ToItemCollection();
                    var linearRing = new GeoLinearRing(points);

                    // Clockwise rings start a new polygon and counterclockwise rings are holes
                    // added to the most recent polygon in the queue. A hole that comes before any
                    // outer ring is dropped, and so is a collinear ring.
                    switch (DetermineOrientation(points))
                    {
                        case Orientation.Clockwise:
                            input.Enqueue(new List<GeoLinearRing> { linearRing });
                            break;
                        case Orientation.Counterclockwise:
                            if (input.Count > 0)
                            {
                                input.Last().Add(linearRing);
                            }
                            break;
                    }
                }

                // A single outer ring, with its holes, gives a GeoPolygon; zero or several outer
                // rings give a GeoMultiPolygon with one polygon per queue entry.
                return input.Count == 1 
                    ? (GeoShape)new GeoPolygon(input.Peek()) 
                    : new GeoMultiPolygon(input.Select(a => new GeoPolygon(a)));
            }
        }

        /// <summary>
        /// ToGeoShape returns null, so a MultiPatch record found in a file of another type adds no
        /// shape.
        /// </summary>
        private class EsriMultiPatchRecord: EsriShapeRecord
        {
            public EsriMultiPatchRecord()
                : base(EsriShapeType.MultiPatch)
            {
            }

            public override GeoShape ToGeoShape()
            {
                return null;
            }

            public override void DecodeContent(byte[] data, ref int position)
            {
                position += ContentLength * 4;
            }
        }

        private const int IntSize = 4;
        private const int DoubleSize = 8;

        /// <summary>
        /// Throws when count is negative, when position is already past the end, or when count
        /// items of itemSize bytes do not fit in the rest. Dividing the remaining bytes, instead of
        /// multiplying count, avoids int overflow: with 1000 bytes left and 16-byte points, at most
        /// 62 points pass.
        /// </summary>
        private static void CheckCount(int count, byte[] data, int position, int itemSize)
        {
            if (count < 0 || position > data.Length || count > (data.Length - position) / itemSize)
                throw new RenderingException("Shapefile has invalid content.");
        }

        /// <summary>
        /// Reads the whole stream into memory, starting from its current position; the stream is
        /// not closed here.
        /// </summary>
        public static IEnumerable<GeoShape> DecodeSpatial(Stream stream)
        {
            return DecodeSpatial(ToBytes(stream));
        }

        /// <summary>
        /// Returns null when the header's shape type is Null. Otherwise it filters out the null
        /// shapes produced by null, MultiPatch or unknown records.
        /// </summary>
        public static IEnumerable<GeoShape> DecodeSpatial(byte[] data)
        {
            var shapes = DecodeAllShapes(data);
            return shapes == null ? null : shapes.Where(a => a != null);
        }

        private static IEnumerable<GeoShape> DecodeAllShapes(byte[] data)
        {
            var header = ShapefileHeader.Decode(data, out int position);
            if (header == null)
                throw new RenderingException("Shapefile has invalid content.");

            if (header.ShapeType == EsriShapeType.Null)
                return null;
            if (header.ShapeType == EsriShapeType.MultiPatch)
                throw new RenderingException("MultiPatch decoding is not supported.");

            // The result is lazy, so records are decoded only when it is enumerated, and decoding
            // errors come out at that point. Null shapes are kept, so shapes' indexes match the
            // attribute rows.
            return ReadRecords(data, position)
               .Select(a => a.ToGeoShape());
        }

        private static IEnumerable<EsriShapeRecord> ReadRecords(byte[] data, int position)
        {
            // Stops when position reaches the end of the array; each record advances position by
            // its own length.
            while (position < data.Length)
            {
                EsriShapeRecord record;
                try
                {
                    record = EsriShapeRecord.Decode(data, ref position);
                }
                catch (Exception e)
                {
                    // Any failure while decoding one record becomes one RenderingException,
                    // whether it is a read past the end of a truncated array or an error from
                    // CheckCount; records already yielded stay valid.
                    throw new RenderingException("Shapefile has invalid content", e);
                }

                yield return record;
            }
        }

        public static IEnumerable<EsriRecord> Decode(string filePath)
        {
            IList<IDbfRecord> dbfRecords;
            IEnumerable<GeoShape> spatialRecords;
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    // ToList forces every record to be decoded inside the try, so record errors
                    // get the spatial-data message here. The file stream is closed before the
                    // attribute file is opened.
                    spatialRecords = DecodeAllShapes(ToBytes(stream)).ToList();
                }
            }
            catch (RenderingException e)
            {
                throw new RenderingException(Resources.UnableToDecodeSpatialData, e);
            }

            // The attribute file is the shapefile path with its extension replaced, so states.shp
            // is paired with states.dbf in the same folder.
            var dbfFile = Path.ChangeExtension(filePath, "dbf");
            try
            {
                using (var reader = new DbfReader(dbfFile))
                {
                    dbfRecords = reader.ReadRecords().ToList();
                }
            }
            catch (DataReaderException e)
            {
                throw new RenderingException(Resources.UnableToReadGeoDatasetData, e);
            }
            catch (Exception e)
            {
                throw new RenderingException(Resources.UnableToReadGeoDatasetData, e);
            }

            // Shapes are paired with attribute rows by position; shapes past the last row get null
            // data. Null shapes are dropped only after pairing, so rows do not drift.
            return spatialRecords.Select((a, i) =>
            {
                // Example: with 3 shapes and 2 rows, the third shape gets null data; rows past the
                // last shape are ignored.
                var dbfData = i <= dbfRecords.Count - 1 ? dbfRecords[i] : null;
                return a == null ? null : new EsriRecord(a, dbfData);
            }).Where(a => a != null);
        }

        public static IEnumerable<EsriRecord> Decode(string filePath, float ratio)
        {
            // Both files are read during this call, because Decode(filePath) reads them before it
            // returns. Simplification runs later, per record, as the result is enumerated. Records
            // whose simplified shape is empty are dropped, and the rest keep their original
            // attribute data.
            var simplifier = new ShapeSimplifier(ratio);
            return Decode(filePath).Select(a => new { record = a, shape = simplifier.Process(a.Shape) }).Where(a => !a.shape.IsEmpty).Select(a => new EsriRecord(a.shape, a.record.Data));
        }

        public static IEnumerable<EsriRecord> Decode(string filePath, float ratio, Action<Exception> errorAction)
        {
            try
            {
                // Only a RenderingException thrown while the files are read, inside this call,
                // reaches errorAction, and the caller then gets null; anything thrown later during
                // enumeration is not passed to errorAction.
                return Decode(filePath, ratio);
            }
            catch(RenderingException e)
            {
                errorAction(e);
                return null;
            }
        }

        /// <summary>
        /// decode double type data from data array at Nth byte
        /// </summary>
        /// <param name="data">byte array to decode</param>
        /// <param name="position">zero-based count of bytes, advanced past the value</param>
        /// <param name="byteOrder">byte order of the stored value</param>
        private static double ReadDouble(byte[] data, ref int position, ByteOrder byteOrder)
        {
            // == binds tighter than ^, so the test is true when the machine's order differs from
            // the stored order. For example, reading a big-endian value on a little-endian machine
            // gives true ^ false, and the bytes are reversed in place in data.
            if (BitConverter.IsLittleEndian ^ byteOrder == ByteOrder.LittleEndian)
            {
                Array.Reverse(data, position, DoubleSize);
            }
            double result = BitConverter.ToDouble(data, position);
            position += DoubleSize;
            return result;
        }

        /// <summary>
        /// Same scheme as ReadDouble, for a 4-byte int.
        /// </summary>
        private static int ReadInt(byte[] data, ref int position, ByteOrder byteOrder)
        {
            if (BitConverter.IsLittleEndian ^ byteOrder == ByteOrder.LittleEndian)
            {
                Array.Reverse(data, position, IntSize);
            }
            int result = BitConverter.ToInt32(data, position);
            position += IntSize;
            return result;
        }

        private static byte[] ToBytes(Stream stream)
        {
            // Copies 65535-byte chunks until Read returns 0, so a stream that returns fewer bytes
            // per call is still read in full.
            var buffer = new byte[65535];

            var ms = new MemoryStream();
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, count);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Uses only X and Y. The leftmost point, with the lowest Y breaking ties, is a convex
        /// corner, so the sign of the turn there gives the whole ring's winding; with Y pointing
        /// up, a positive cross product means counterclockwise. Fewer than three distinct points
        /// counts as Collinear.
        /// </summary>
        public static Orientation DetermineOrientation(IItemCollection<GeoPoint> points)
        {
            points = RemoveRunningDuplicates(points).ToItemCollection();
            int count = points.Count;

            if (count < 3)
            {
                return Orientation.Collinear;
            }

            // The seed's Index of -1 makes the first point the first candidate. After that, a
            // point replaces the candidate only when its X is smaller, or its X is equal and its Y
            // is smaller, so the earliest of identical points wins.
            var cornerPoint = points.Select((p, i) => new { Point = p, Index = i })
                .Where(a => a.Index < count)
                .Aggregate(new { Index = -1, X = double.NaN, Y = double.NaN }, (a, b) =>
                {
                    if (a.Index == -1 || b.Point.X < a.X || (b.Point.X == a.X && b.Point.Y < a.Y))
                    {
                        return new { Index = b.Index, X = b.Point.X, Y = b.Point.Y };
                    }

                    return a;
                });

            // k1, k2 and k3 are the corner's predecessor, the corner and its successor, wrapping
            // around; adding count keeps the index non-negative when the corner is at 0. Example:
            // (0,1),(1,1),(1,0),(0,0) has its corner at index 3, so k1=2, k2=3 and k3=0. The cross
            // product is (0-1)*(1-0) - (0-0)*(0-0) = -1, which gives Clockwise.
            int k1 = (count + cornerPoint.Index - 1) % count;
            int k2 = (k1 + 1) % count;
            int k3 = (k1 + 2) % count;
            var crossProduct = (points[k2].X - points[k1].X) * (points[k3].Y - points[k2].Y) -
                                (points[k3].X - points[k2].X) * (points[k2].Y - points[k1].Y);

            if (crossProduct > 0)
            {
                return Orientation.Counterclockwise;
            }

            return crossProduct < 0
                ? Orientation.Clockwise
                : Orientation.Collinear;
        }

        /// <summary>
        /// prev starts at the last point, so a first point equal to it is dropped, and a closed
        /// ring loses its repeated closing point. Consecutive equal points are also collapsed.
        /// Example: (0,0),(0,1),(1,1),(1,0),(0,0) becomes (0,1),(1,1),(1,0),(0,0).
        /// </summary>
        private static IEnumerable<GeoPoint> RemoveRunningDuplicates(IItemCollection<GeoPoint> points)
        {
            GeoPoint prev = points[points.Count - 1];
            foreach (var point in points)
            {
                if (prev != null && point.X == prev.X && point.Y == prev.Y)
                    continue;

                yield return point;
                prev = point;
            }
        }

    }
}

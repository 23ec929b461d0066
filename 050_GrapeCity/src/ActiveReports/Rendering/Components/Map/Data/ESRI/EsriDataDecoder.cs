/*
 * Turns the bytes of an ESRI shapefile into GeoShape objects. For a .shp path, it also pairs each
 * shape with the row at the same index in the .dbf file beside it. A stream is copied to a byte
 * array, the fixed 100-byte header is checked and its shape type read, and records are then
 * decoded one after another from offset 100, each by a record class picked from the type code
 * inside that record. All reads move one shared position forward through the array and fix byte
 * order by reversing bytes inside the array itself, so reads must follow the file layout in order.
 * Polygon records sort their rings into outer rings and holes by orientation, and the path-based
 * overloads can then simplify shapes or send errors to a callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI
{
	/// <summary>
	/// Represents decoder of ESRI files.
	/// </summary>
	public static class EsriDataDecoder
	{
		/// <summary>
		/// Represents orientation.
		/// </summary>
		public enum Orientation
		{
			/// <summary>
			/// Clockwise.
			/// </summary>
			Clockwise,
			/// <summary>
			/// Counter-clockwise.
			/// </summary>
			Counterclockwise,
			/// <summary>
			/// Collinear.
			/// </summary>
			Collinear
		}

		/// <summary>
		/// Decodes <paramref name="stream"/> with Spatial (.shp) data to collection ofGeoShapes.
		/// </summary>
		/// <param name="stream">Stream with Spatial data.</param>
		/// <returns>Collection of decoded GeoShapes.</returns>
		public static IEnumerable<GeoShape> DecodeSpatial(Stream stream)
		{
			// The stream is copied from its current position to its end before any decoding
			// starts.
			return DecodeSpatial(ToBytes(stream));
		}

		/// <summary>
		/// Decodes <paramref name="data"/> with Spatial (.shp) data to collection of GeoShapes.
		/// </summary>
		/// <param name="data">Spatial data.</param>
		/// <returns>Collection of decoded GeoShapes.</returns>
		public static IEnumerable<GeoShape> DecodeSpatial(byte[] data)
		{
			var shapes = DecodeAllShapes(data);
			// Null when the header declares the Null shape type; otherwise a lazy sequence with
			// null shapes removed, so record errors are thrown while it is being enumerated.
			return shapes == null ? null : shapes.Where(x => x != null);
		}

		private static IEnumerable<GeoShape> DecodeAllShapes(byte[] data)
		{
			int position;
			var header = ShapefileHeader.Decode(data, out position);
			if (header == null)
			{
				throw new EsriDecoderException("Shapefile has invalid content.");
			}
			// A file whose header type is Null yields no shapes at all, and this is reported as
			// null rather than as an empty sequence.
			if (header.ShapeType == EsriShapeType.Null)
			{
				return null;
			}
			if(header.ShapeType == EsriShapeType.MultiPatch)
			{
				throw new EsriDecoderException("MultiPatch decoding is not supported.");
			}
			// This is lazy, so decoding errors surface during enumeration. Null shapes, from null
			// or multipatch records, are kept, so shapes' indexes match the .dbf rows.
			return ReadRecords(data, position).Select(x => x.ToGeoShape());
		}

		private static IEnumerable<EsriShapeRecord> ReadRecords(byte[] data, int position)
		{
			while (position < data.Length)
			{
				EsriShapeRecord record;
				try
				{
					record = EsriShapeRecord.Decode(data, ref position);
				}
				catch (Exception e)
				{
					throw new EsriDecoderException("Shapefile has invalid content", e);
				}
				yield return record;
			}
		}

		/// <summary>
		/// Decodes .shp file with associated .dbf.
		/// </summary>
		/// <param name="filePath">Path to .shp file.</param>
		/// <returns>Collection of GeoData.</returns>
		public static IEnumerable<EsriRecord> Decode(string filePath)
		{
			IList<IDbfRecord> dbfRecords;
			IEnumerable<GeoShape> spatialRecords;
			try
			{
				using (var stream = File.OpenRead(filePath))
				{
					// ToList forces the lazy record decoding to run here inside the try, so record
					// errors are wrapped with the resource message too; exceptions from opening
					// the file are not caught.
					spatialRecords = DecodeAllShapes(ToBytes(stream)).ToList();
				}
			}
			catch (EsriDecoderException e)
			{
				throw new EsriDecoderException(Resources.ESRI_DATA_INVALID, e);
			}
			// The .dbf is looked for next to the .shp under the same name, e.g. map/roads.shp
			// gives map/roads.dbf.
			var dbfFilePath = Path.ChangeExtension(filePath, ".dbf");
			try
			{
				using (var dbfReader = new DbfReader(dbfFilePath))
				{
					dbfRecords = dbfReader.ReadRecords().ToList<IDbfRecord>();
				}
			}
			catch (DbfException e)
			{
				throw new EsriDecoderException(Resources.ESRI_DBF_INVALID, e);
			}
			catch (Exception e)
			{
				// Any other failure while opening or reading the .dbf, such as a missing file,
				// gets the same message as a DbfException.
				throw new EsriDecoderException(Resources.ESRI_DBF_INVALID, e);
			}
			return
				spatialRecords.Select((s, i) =>
				{
					// Shape i takes dbf row i; when the .dbf has fewer rows, the later shapes get
					// null data, and extra rows are ignored.
					var dbfRecord = i <= dbfRecords.Count - 1 ? dbfRecords[i] : null;
					// Null shapes are dropped only after the index is taken, so rows stay matched
					// to the shapes around them.
					return s == null ? null : new EsriRecord(s, dbfRecord);
				}).Where(r => r != null);
		}

		/// <summary>
		/// Decodes .shp file with associated .dbf.
		/// </summary>
		/// <param name="filePath">Path to .shp file.</param>
		/// <param name="ratio">Line ratio.</param>
		/// <returns>Collection of GeoData.</returns>
		public static IEnumerable<EsriRecord> Decode(string filePath, float ratio)
		{
			// Shapes that the simplifier reduces to empty are dropped, and each kept shape keeps
			// its record's .dbf data; simplification runs lazily as the result is enumerated.
			var simplifier = new ShapeSimplifier(ratio);
			return
				Decode(filePath)
				.Select(record => new { record, shape = simplifier.Process(record.Shape) })
				.Where(a => !a.shape.IsEmpty)
				.Select(a => new EsriRecord(a.shape, a.record.Data));
		}

		/// <summary>
		/// Decodes .shp file with associated .dbf.
		/// </summary>
		/// <param name="filePath">Path to .shp file.</param>
		/// <param name="errorAction">Action to perform on Error.</param>
		/// <param name="ratio">Line ratio.</param>
		/// <returns>Collection of GeoData.</returns>
		public static IEnumerable<EsriRecord> Decode(string filePath, float ratio, Action<Exception> errorAction)
		{
			try
			{
				// Decode(filePath) is not an iterator, so its file and .dbf errors surface inside
				// this try; errors raised later by the simplifier during enumeration are not
				// caught here.
				return Decode(filePath, ratio);
			}
			catch (EsriDecoderException e)
			{
				errorAction(e);
			}
			// After errorAction runs, the caller gets null, not an empty sequence; exceptions
			// other than EsriDecoderException propagate.
			return null;
		}

		#region Actual decoding

		private enum ByteOrder {
			LittleEndian,
			BigEndian
		}

		/// <summary>
		/// Values are the numeric type codes stored in the file; codes that are not listed still
		/// convert to this enum and become null records in CreateRecord.
		/// </summary>
		private enum EsriShapeType {
			Null = 0,
			Point = 1,
			PolyLine = 3,
			Polygon = 5,
			MultiPoint = 8,
			PointZ = 11,
			PolyLineZ = 13,
			PolygonZ = 15,
			MultiPointZ = 18,
			PointM = 21,
			PolyLineM = 23,
			PolygonM = 25,
			MultiPointM = 28,
			MultiPatch = 31
		}

		private const int IntSize = 4;
		private const int DoubleSize = 8;

		private static double ReadDouble(byte[] bytes, ref int position, ByteOrder byteOrder)
		{
			// == binds tighter than ^, so bytes are reversed only when the machine's order differs
			// from the requested one, e.g. a big-endian field on a little-endian machine; the
			// reversal is in place, so reading changes the caller's array.
			if (BitConverter.IsLittleEndian ^ byteOrder == ByteOrder.LittleEndian)
			{
				Array.Reverse(bytes, position, DoubleSize);
			}
			var result = BitConverter.ToDouble(bytes, position);
			position += DoubleSize;
			return result;
		}

		private static int ReadInt(byte[] bytes, ref int position, ByteOrder byteOrder)
		{
			// Same order check as ReadDouble, applied to four bytes; the array is changed in place
			// in the same way.
			if (BitConverter.IsLittleEndian ^ byteOrder == ByteOrder.LittleEndian)
			{
				Array.Reverse(bytes, position, IntSize);
			}
			var result = BitConverter.ToInt32(bytes, position);
			position += IntSize;
			return result;
		}

		private static void EnsureCount(int count, int itemSize, byte[] data, int position)
		{
			var remaining = Math.Max(0, data.Length - position);
			// Dividing instead of multiplying keeps a huge count from overflowing; e.g. with 100
			// bytes left and 16-byte items, at most 6 items pass, and negative counts always fail.
			if (count < 0 || count > remaining / itemSize)
			{
				throw new EsriDecoderException("Shapefile has invalid content.");
			}
		}

		private static byte[] ToBytes(Stream stream)
		{
			// Copies the stream in chunks of up to 65535 bytes until Read returns 0.
			var buffer = new byte[0xffff];
			var ms = new MemoryStream();
			int count;
			while ((count = stream.Read(buffer, 0, 0xffff)) > 0)
			{
				ms.Write(buffer, 0, count);
			}
			return ms.ToArray();
		}

		private class ShapefileHeader
		{
			private const int EsriShapefileCode = 9994;
			private const int EsriHeaderLength = 100;

			public static ShapefileHeader Decode(byte[] data, out int position)
			{
				// position is 0 whenever null is returned and 100 once a whole header has been
				// read.
				position = 0;
				if (data == null || data.Length < EsriHeaderLength)
				{
					return null;
				}
				// The file code is the only big-endian value checked, and it must equal 9994.
				if(ReadInt(data, ref position, ByteOrder.BigEndian) != EsriShapefileCode)
				{
					return null;
				}
				// Skips the five unused ints after the file code, bytes 4 to 23.
				position += 5 * IntSize;
				// Initializers run in written order and each read advances position, so this order
				// must match the file: length (big-endian), version, type, then the X/Y box and
				// the Z and M ranges, each min before max.
				return new ShapefileHeader
				{
					FileLength = ReadInt(data, ref position, ByteOrder.BigEndian),
					Version = ReadInt(data, ref position, ByteOrder.LittleEndian),
					ShapeType = EsriShapeType.Null + ReadInt(data, ref position, ByteOrder.LittleEndian),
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

		private abstract class EsriShapeRecord
		{
			public static EsriShapeRecord Decode(byte[] data, ref int position)
			{
				// The record header is big-endian: record number, then content length in 16-bit
				// words, and that length includes the little-endian type code read next.
				var recordNumber = ReadInt(data, ref position, ByteOrder.BigEndian);
				var contentLength = ReadInt(data, ref position, ByteOrder.BigEndian);
				var record = CreateRecord(EsriShapeType.Null + ReadInt(data, ref position, ByteOrder.LittleEndian));
				// ContentLength is set before DecodeContent because the subclasses use it to find
				// or skip to the end of the content.
				record.RecordNumber = recordNumber;
				record.ContentLength = contentLength;
				record.DecodeContent(data, ref position);
				return record;
			}

			private static EsriShapeRecord CreateRecord(EsriShapeType type)
			{
				// Unknown type codes fall to EsriNullRecord, which skips the content by its
				// declared length, so the next record is still found.
				switch (type)
				{
					case EsriShapeType.Point: 
					case EsriShapeType.PointZ: 
					case EsriShapeType.PointM: return new EsriPointRecord(type);
					
					case EsriShapeType.PolyLine: return new EsriPolyLineRecord(type);
					case EsriShapeType.PolyLineZ: return new EsriPolyLineRecord(type);
					case EsriShapeType.PolyLineM: return new EsriPolyLineRecord(type);
					
					case EsriShapeType.Polygon: return new EsriPolygonRecord(type);
					case EsriShapeType.PolygonZ: return new EsriPolygonRecord(type);
					case EsriShapeType.PolygonM: return new EsriPolygonRecord(type);

					case EsriShapeType.MultiPoint: return new EsriMultiPointRecord(type);
					case EsriShapeType.MultiPointZ: return new EsriMultiPointRecord(type);
					case EsriShapeType.MultiPointM: return new EsriMultiPointRecord(type);

					case EsriShapeType.MultiPatch: return new EsriMultiPatchRecord();
					
					default: return new EsriNullRecord();
				}
			}

			protected EsriShapeRecord(EsriShapeType type)
			{
				Type = type;
			}

			protected int RecordNumber { get; private set; }
			protected int ContentLength { get; private set; }
			protected EsriShapeType Type { get; private set; }

			public abstract GeoShape ToGeoShape();
			public abstract void DecodeContent(byte[] data, ref int position);
		}

		private class EsriNullRecord : EsriShapeRecord
		{
			public EsriNullRecord() : base(EsriShapeType.Null) { }

			public override GeoShape ToGeoShape()
			{
				return null;
			}

			public override void DecodeContent(byte[] data, ref int position)
			{
				// A null record carries only its 4-byte type, and that was already consumed in
				// Decode. Any remaining content, counted in 16-bit words, is skipped.
				position += ContentLength * 2 - IntSize;
			}
		}

		private class EsriPointRecord : EsriShapeRecord
		{
			public EsriPointRecord(EsriShapeType type) : base(type) { }

			private double X { get; set; }
			private double Y { get; set; }
			private double? Z { get; set; }
			private double? M { get; set; }

			public override GeoShape ToGeoShape()
			{
				return new GeoPoint(X, Y, Z, M);
			}

			public override void DecodeContent(byte[] data, ref int position)
			{
				X = ReadDouble(data, ref position, ByteOrder.LittleEndian);
				Y = ReadDouble(data, ref position, ByteOrder.LittleEndian);
				// Plain Point leaves Z and M null; PointZ reads both Z and M, and PointM reads
				// only M.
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

		private abstract class EsriBoundedRecord : EsriShapeRecord
		{
			protected EsriBoundedRecord(EsriShapeType type) : base(type) { }

			protected double MinX { get; set; }
			protected double MaxX { get; set; }
			protected double MinY { get; set; }
			protected double MaxY { get; set; }

			/// <summary>
			/// The box is read in file order (min X, min Y, max X, max Y), which is not the order
			/// the properties are declared in.
			/// </summary>
			public override void DecodeContent(byte[] data, ref int position)
			{
				MinX = ReadDouble(data, ref position, ByteOrder.LittleEndian);
				MinY = ReadDouble(data, ref position, ByteOrder.LittleEndian);
				MaxX = ReadDouble(data, ref position, ByteOrder.LittleEndian);
				MaxY = ReadDouble(data, ref position, ByteOrder.LittleEndian);
			}
		}

		private abstract class EsriCompositeRecord : EsriBoundedRecord
		{
			protected EsriCompositeRecord(EsriShapeType type) : base(type) { }

			protected int NumParts { get; private set; }     // Number of parts
			protected IItemCollection<int> Parts { get; private set; }   // Points to the start of each part
			protected int NumPoints { get; private set; }    // Total number of points
			protected IItemCollection<EsriPointRecord> Points { get; private set; } // Points for all parts

			/// <summary>
			/// Maps a composite type to the point type with the same Z/M layout; DecodeContent uses
			/// it only to tell plain types from Z and M types.
			/// </summary>
			private static EsriShapeType ToPointType(EsriShapeType type)
			{
				switch (type)
				{
					case EsriShapeType.PolyLine:
					case EsriShapeType.MultiPoint:
					case EsriShapeType.Polygon:
						return EsriShapeType.Point;
					case EsriShapeType.PolyLineZ:
					case EsriShapeType.MultiPointZ:
					case EsriShapeType.PolygonZ:
						return EsriShapeType.PointZ;
					case EsriShapeType.PointM:
					case EsriShapeType.PolyLineM:
					case EsriShapeType.MultiPointM:
					case EsriShapeType.PolygonM:
						return EsriShapeType.PointM;
					default: throw new EsriDecoderException("Shapefile has invalid content.");
				}
			}

			public override void DecodeContent(byte[] data, ref int position)
			{
				// Position is just past the 4-byte type code, so the content starts 4 bytes
				// earlier and ends ContentLength*2 bytes after that; e.g. position 112 and a
				// length of 30 give 108 + 60 = 168.
				var contentEnd = position - IntSize + ContentLength * 2;
				base.DecodeContent(data, ref position);
				NumParts = ReadInt(data, ref position, ByteOrder.LittleEndian);
				NumPoints = ReadInt(data, ref position, ByteOrder.LittleEndian);
				// Counts come from the file, so they are checked against the bytes left before any
				// list is sized by them.
				EnsureCount(NumParts, IntSize, data, position);
				var parts = new List<int>(NumParts);
				for (var i = 0; i < NumParts; ++i) {
					parts.Add(ReadInt(data, ref position, ByteOrder.LittleEndian));
				}
				Parts = parts.ToItemCollection();
				// Each point is two doubles, X and Y. Z and M, if present, are stored in separate
				// arrays after all points and are skipped to the end of the content.
				EnsureCount(NumPoints, 2 * DoubleSize, data, position);
				var points = new List<EsriPointRecord>(NumPoints);
				for (var i = 0; i < NumPoints; ++i) {
					var point = new EsriPointRecord(EsriShapeType.Point);
					point.DecodeContent(data, ref position);
					points.Add(point);
				}
				Points = points.ToItemCollection();
				if (ToPointType(Type) != EsriShapeType.Point)
				{
					position = contentEnd;
				}
			}
		}

		private class EsriMultiPointRecord : EsriBoundedRecord
		{
			public EsriMultiPointRecord(EsriShapeType type) : base(type) { }

			private IList<EsriPointRecord> Points { get; set; }

			public override GeoShape ToGeoShape()
			{
				return new GeoMultiPoint(Points.Select(x => x.ToGeoShape() as GeoPoint).Where(x => x != null));
			}

			public override void DecodeContent(byte[] data, ref int position)
			{
				// Same content-end computation as in EsriCompositeRecord: content starts 4 bytes
				// before the current position.
				var contentEnd = position - IntSize + ContentLength * 2;
				base.DecodeContent(data, ref position);
				var numPoints = ReadInt(data, ref position, ByteOrder.LittleEndian);
				// Each point is a plain X/Y pair of two doubles. Z and M, if present, are stored
				// in separate arrays after all points and are skipped to the end of the content.
				EnsureCount(numPoints, 2 * DoubleSize, data, position);
				Points = new List<EsriPointRecord>(numPoints);
				for(var i = 0; i < numPoints; ++i) {
					var point = new EsriPointRecord(EsriShapeType.Point);
					point.DecodeContent(data, ref position);
					if(point != null) {
						Points.Add(point);
					}
				}
				if (Type != EsriShapeType.MultiPoint)
				{
					position = contentEnd;
				}
			}
		}

		private class EsriPolyLineRecord : EsriCompositeRecord
		{
			public EsriPolyLineRecord(EsriShapeType type) : base(type) { }

			public override GeoShape ToGeoShape()
			{
				// Points from every part are joined into one line string in file order; Parts is
				// not used here.
				return new GeoLineString(Points.Select(x => x.ToGeoShape()).Cast<GeoPoint>());
			}
		}

		private class EsriPolygonRecord : EsriCompositeRecord
		{
			public EsriPolygonRecord(EsriShapeType type) : base(type) { }

			public override GeoShape ToGeoShape()
			{
				// Points.Count is appended as the end of the last part, so every point index has a
				// later break.
				var breaks = new Queue<int>(Parts.Concat(new[] {Points.Count}));
				// Keys each point by the start index of the next part, dequeuing as it goes, so it
				// needs rising indexes; e.g. Parts [0, 5] and 9 points give breaks [0, 5, 9],
				// indexes 0–4 get key 5 and 5–8 get key 9.
				Func<int, int> getGroupId = i =>
				{
					while (i >= breaks.Peek())
					{
						breaks.Dequeue();
					}
					return breaks.Peek();
				};
				// Because getGroupId consumes breaks, rings can be enumerated only once, which the
				// foreach below does.
				var rings = Points.Select((p, i) => new { p, i }).GroupBy(x => getGroupId(x.i), x => x.p).Select(ring => ring.AsEnumerable());
				var polygons = new Queue<List<GeoLinearRing>>();
				foreach (var ring in rings)
				{
					var points = ring.Select(x => x.ToGeoShape()).Cast<GeoPoint>().ToItemCollection();
					var linearRing = new GeoLinearRing(points);
					// Clockwise rings start a new polygon and counterclockwise rings are holes. A
					// hole is added to the polygon at the tail of the queue, which is the most
					// recent one found. A hole that comes before any outer ring is
					// dropped, and so are collinear rings.
					switch (DetermineOrientation(points))
					{
						case Orientation.Clockwise:
							polygons.Enqueue(new List<GeoLinearRing> { linearRing });
							break;
						case Orientation.Counterclockwise:
							if (polygons.Count > 0)
							{
								polygons.Last().Add(linearRing);
							}
							break;
					}
				}
				// One polygon gives a GeoPolygon, while none or several give a GeoMultiPolygon.
				if (polygons.Count == 1)
				{
					return new GeoPolygon(polygons.Peek());
				}
				return new GeoMultiPolygon(polygons.Select(x => new GeoPolygon(x)));
			}
		}

		private class EsriMultiPatchRecord : EsriShapeRecord
		{
			public EsriMultiPatchRecord() : base(EsriShapeType.MultiPatch) { }

			/// <summary>
			/// The record becomes a null shape, which keeps its index in the sequence until nulls
			/// are filtered out.
			/// </summary>
			public override GeoShape ToGeoShape()
			{
				return null;
			}

			public override void DecodeContent(byte[] data, ref int position)
			{
				position += ContentLength * IntSize;
			}
		}

		/// <summary>
		/// last starts at the final point, so a first point equal to it, as in a closed ring, is
		/// dropped too; e.g. A, B, B, C, A gives B, C, A.
		/// </summary>
		private static IEnumerable<GeoPoint> RemoveRunningDuplicates(IItemCollection<GeoPoint> points)
		{
			var last = points[points.Count-1];
			foreach (var point in points)
			{
				if (last != null && point.X == last.X && point.Y == last.Y)
				{
					continue;
				}
				yield return point;
				last = point;
			}
		}

		/// <summary>
		/// Determines orientation of the ring, based on its coordinates.
		/// </summary>
		/// <param name="points">Sequence of vertices of the ring to determine orientation.</param>
		/// <returns>Orientation.</returns>
		public static Orientation DetermineOrientation(IItemCollection<GeoPoint> points)
		{
			// Removing the closing point and repeated vertices means fewer than three distinct
			// points count as Collinear, and the neighbours picked below differ from the vertex.
			points = RemoveRunningDuplicates(points).ToItemCollection();
			var n = points.Count;
			if (n < 3)
			{
				return Orientation.Collinear;
			}
			//determine index of left most point, with lowest Y value in case of ties
			var lower = points.Select((point, i) => new {Point = point, Index = i}).Where(pi => pi.Index < n).Aggregate(
				new {Index = -1, X = double.NaN, Y = double.NaN},
				(lowest, pi) =>
					(lowest.Index == -1 || pi.Point.X < lowest.X || (pi.Point.X == lowest.X && pi.Point.Y < lowest.Y))
						? new {Index = pi.Index, X = pi.Point.X, Y = pi.Point.Y}
						: lowest
				);
			//calculate vectorial product of the point with its neighbours
			var e = (n + lower.Index - 1) % n;
			// e, a and b are the vertex before the leftmost point, the point itself and the one
			// after, wrapping around; adding n keeps e non-negative when the point is at index 0.
			var a = (e + 1) % n;
			var b = (e + 2) % n;
			// Cross product of edges e→a and a→b; the leftmost, lowest vertex lies on the convex
			// hull, so its turn gives the ring's orientation, e.g. (0,0),(1,0),(0,1) gives e=2,
			// a=0, b=1, p = 0·0 − 1·(−1) = 1, so Counterclockwise.
			var p = (points[a].X - points[e].X) * (points[b].Y - points[a].Y) - (points[b].X - points[a].X) * (points[a].Y - points[e].Y);
			if (p > 0)
			{
				return Orientation.Counterclockwise;
			}
			if(p < 0)
			{
				return Orientation.Clockwise;
			}
			return Orientation.Collinear;
		}
		#endregion
	}
}

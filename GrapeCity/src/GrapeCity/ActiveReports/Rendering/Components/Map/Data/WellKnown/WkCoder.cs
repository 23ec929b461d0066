/*
 * Converts map geometries between GeoShape objects and the Well-Known Text and Well-Known Binary
 * forms, with Base64 as a thin wrapper over the binary bytes. The public WkCoder methods only
 * forward to two nested static classes. WkbDecoder walks a byte array using one offset passed by
 * reference. WktDecoder splits text at parentheses and commas. Both describe a geometry kind and
 * its Z and M flags with one numeric WkType code, where Z adds 1000 and M adds 2000. Both recurse
 * for collections, and nothing is kept between calls.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

	/// <summary>
	/// Serializes and deserializes geometries in Well-Known Text(WKT) or Well-Known Binary(WKB)
	/// </summary>
	public static class WkCoder
	{
		/// <summary>
		/// Byte data order of Well-Known Binary (WKB) representation
		/// </summary>
		public enum WkbByteOrder
		{
			/// <summary>
			/// Indicates big endian byte order.
			/// That is, the most significant bit is stored first
			/// </summary>
			BigEndian = 0,
			/// <summary>
			/// Indicates little endian byte order.
			/// That is, the least significant bit is stored first
			/// </summary>
			LittleEndian = 1
		}

		/// <summary>
		/// Describes type of geometry in Well-Known Binary representation
		/// </summary>
		private enum WkType : uint
		{
			// Simple 2D type
			Point = 1,
			LineString = 2,
			Polygon = 3,
			MultiPoint = 4,
			MultiLineString = 5,
			MultiPolygon = 6,
			GeometryCollection = 7,
			CircularString = 8,
			CompoundCurve = 9,
			CurvePolygon = 10,
			MultiCurve = 11,
			MultiSurface = 12,
			Curve = 13,
			Surface = 14,
			PolyhedralSurface = 15,
			Tin = 16,
			Triangle = 17,
			// Simple 3D type
			PointZ = 1001,
			/// <summary>
			/// Each Z code is its 2D code plus 1000; for example LineStringZ is 2 + 1000 = 1002.
			/// GetWkType and the decoders' range checks depend on this spacing.
			/// </summary>
			LineStringZ = 1002,
			PolygonZ = 1003,
			MultiPointZ = 1004,
			MultiLineStringZ = 1005,
			MultiPolygonZ = 1006,
			GeometryCollectionZ = 1007,
			CircularStringZ = 1008,
			CompoundCurveZ = 1009,
			CurvePolygonZ = 1010,
			MultiCurveZ = 1011,
			MultiSurfaceZ = 1012,
			CurveZ = 1013,
			SurfaceZ = 1014,
			PolyhedralSurfaceZ = 1015,
			TinZ = 1016,
			TriangleZ = 1017,
			// Simple 2D type with measure
			PointM = 2001,
			/// <summary>
			/// Each M code is its 2D code plus 2000. Every M code is above TriangleZ (1017), which
			/// is how the range checks tell M apart from Z.
			/// </summary>
			LineStringM = 2002,
			PolygonM = 2003,
			MultiPointM = 2004,
			MultiLineStringM = 2005,
			MultiPolygonM = 2006,
			GeometryCollectionM = 2007,
			CircularStringM = 2008,
			CompoundCurveM = 2009,
			CurvePolygonM = 2010,
			MultiCurveM = 2011,
			MultiSurfaceM = 2012,
			CurveM = 2013,
			SurfaceM = 2014,
			PolyhedralSurfaceM = 2015,
			TinM = 2016,
			TriangleM = 2017,
			// Simple 3D type with measure
			PointZM = 3001,
			/// <summary>
			/// Each ZM code is its 2D code plus 3000, the sum of the Z and M offsets. GetWkType
			/// reaches these codes by adding both offsets.
			/// </summary>
			LineStringZM = 3002,
			PolygonZM = 3003,
			MultiPointZM = 3004,
			MultiLineStringZM = 3005,
			MultiPolygonZM = 3006,
			GeometryCollectionZM = 3007,
			CircularStringZM = 3008,
			CompoundCurveZM = 3009,
			CurvePolygonZM = 3010,
			MultiCurveZM = 3011,
			MultiSurfaceZM = 3012,
			CurveZM = 3013,
			SurfaceZM = 3014,
			PolyhedralSurfaceZM = 3015,
			TinZM = 3016,
			TriangleZM = 3017
		}

		/// <summary>
		/// Describes point coordinates
		/// </summary>
		// Default: XY
		[Flags]
		private enum WkCoordinate : byte
		{
			// Plot point coordinates(X, Y)
			PlotXy = 0,
			// Plot point coordinates and Z(Height/Elevation) value(X, Y, Z)
			PlotXyz = 1,
			// Plot point coordinates and M(Calibrated Measurement) value(X, Y, M)
			PlotXym = 2,
			// Plot point coordinates, Z(Height/Elevation) value and M(Calibrated Measurement) value(X, Y, Z, M)
			PlotXyzm = 3
		}

		/// <summary>
		/// Deserializes shape from WKT
		/// </summary>
		/// <param name="shapeString">WKT to decode</param>
		/// <returns>Decoded geo shape</returns>
		public static GeoShape FromString(string shapeString)
		{
			// The type name is matched case-insensitively and must be followed by a parenthesized
			// body, as traced in WktDecoder.FromString.
			return WktDecoder.FromString(shapeString);
		}

		/// <summary>
		/// Serializes shape to WKT
		/// </summary>
		/// <param name="shape">Shape to encode</param>
		/// <returns>Encoded string</returns>
		public static string ToString(GeoShape shape)
		{
			// A null format writes each ordinate with the default double formatting under the
			// invariant culture, so the decimal separator is always a period.
			return WktDecoder.ToString(shape, null);
		}

		/// <summary>
		/// Serializes shape to WKT with given format
		/// </summary>
		/// <param name="shape">Shape to encode</param>
		/// <param name="format">Coordinates format</param>
		/// <returns>Encoded string</returns>
		public static string ToString(GeoShape shape, string format)
		{
			// The format string is applied to every X, Y, Z and M value alike; for example "F2"
			// writes 1.5 as 1.50.
			return WktDecoder.ToString(shape, format);
		}

		/// <summary>
		/// Deserializes shape from WKB byte array
		/// </summary>
		/// <param name="wkb">WKB byte array</param>
		/// <returns>Decoded geo shape</returns>
		public static GeoShape FromByteArray(byte[] wkb)
		{
			// The decoder reads from a clone, so the caller's array is left as passed even though
			// reading reverses byte runs in place.
			return WkbDecoder.FromByteArray(wkb);
		}

		/// <summary>
		/// Deserializes shape from WKB base64-encoded string
		/// </summary>
		/// <param name="wkb">WKB base64-encoded string</param>
		/// <returns>Decoded geo shape</returns>
		public static GeoShape FromBase64String(string wkb)
		{
			// Text that is not valid Base64 makes Convert.FromBase64String throw a FormatException
			// before any geometry is read.
			return WkbDecoder.FromBase64String(wkb);
		}

		/// <summary>
		/// Serializes shape to WKB byte array
		/// </summary>
		/// <param name="shape">Shape to encode</param>
		/// <param name="byteOrder">Byte data order</param>
		/// <returns>Encoded byte array</returns>
		public static byte[] ToByteArray(GeoShape shape, WkbByteOrder byteOrder)
		{
			// The chosen order is written as the first byte of the top-level shape and of each
			// nested member, and every count and coordinate is encoded in that order.
			return WkbDecoder.ToByteArray(shape, byteOrder);
		}

		/// <summary>
		/// Serializes shape to WKB base64-encoded string
		/// </summary>
		/// <param name="shape">Shape to encode</param>
		/// <param name="byteOrder">Byte data order</param>
		/// <returns>Encoded string</returns>
		public static string ToBase64String(GeoShape shape, WkbByteOrder byteOrder)
		{
			return WkbDecoder.ToBase64String(shape, byteOrder);
		}

		/// <summary>
		/// Casts the shape's GeometryType straight to its 2D code and adds the dimension offsets.
		/// For example, a polygon that is both 3D and measured gives 3 + 1000 + 2000 = 3003, which
		/// is PolygonZM.
		/// </summary>
		private static WkType GetWkType(this GeoShape s)
		{
			var ret = (WkType)s.Type;

			if (s.Is3D)
			{
				ret = (WkType)((uint)ret + 1000);
			}
			if (s.IsMeasured)
			{
				ret = (WkType)((uint)ret + 2000);
			}

			return ret;
		}

		/// <summary>
		/// Each WKB geometry is a byte-order byte, a 4-byte type code, then its body. The readers
		/// share one index passed by ref, and each step advances it past what it consumed, so reads
		/// must happen in stream order.
		/// </summary>
		private static class WkbDecoder
		{
			public static GeoShape FromByteArray(byte[] bytes)
			{
				int offset = 0;

				// The clone keeps the caller's array unchanged, because ReadDouble and ReadUInt32
				// reverse bytes in the array they are given. The offset starts at the first byte
				// of the top-level header.
				return ReadShape((byte[])bytes.Clone(), ref offset);
			}

			public static GeoShape FromBase64String(string str)
			{
				return FromByteArray(System.Convert.FromBase64String(str));
			}

			public static byte[] ToByteArray(GeoShape shape, WkbByteOrder byteOrder)
			{
				return WriteShape(shape, byteOrder);
			}

			public static string ToBase64String(GeoShape shape, WkbByteOrder byteOrder)
			{
				return System.Convert.ToBase64String(ToByteArray(shape, byteOrder));
			}

			private static GeoShape ReadShape(byte[] bytes, ref int offset)
			{
				// Nested collections recurse through this method. Deep nesting makes this call
				// throw InsufficientExecutionStackException before the process stack runs out.
				RuntimeHelpers.EnsureSufficientExecutionStack();

				// This byte governs only this geometry's type code and body. Each nested member
				// reads its own byte-order byte.
				var order = (WkbByteOrder)bytes[offset++];
				var gtWk = (WkType)ReadUInt32(bytes, ref offset, order);
				var coord = WkCoordinate.PlotXy;

				// The code ranges pick the dimension. For example, 3003 is above 3000 and gives
				// PlotXyzm. 2003 is above 1017 and gives PlotXym. 1003 is only above 1000 and
				// gives PlotXyz. A 2D code such as 3 stays PlotXy.
				if ((uint)gtWk > 3000)
				{
					coord |= WkCoordinate.PlotXyzm;
				}
				else if (gtWk > WkType.TriangleZ)
				{
					coord |= WkCoordinate.PlotXym;
				}
				else if ((uint)gtWk > 1000)
				{
					coord |= WkCoordinate.PlotXyz;
				}

				// Each family of four codes shares one reader, because the coordinate flag already
				// records the dimension. Codes defined in WkType but not listed here, such as
				// CircularString or Curve, reach the default branch and throw.
				switch (gtWk)
				{
					case WkType.Point:
					case WkType.PointZ:
					case WkType.PointM:
					case WkType.PointZM:
						return ReadGeoPoint(bytes, ref offset, order, coord);
					case WkType.LineString:
					case WkType.LineStringZ:
					case WkType.LineStringM:
					case WkType.LineStringZM:
						return ReadGeoLineString(bytes, ref offset, order, coord);
					case WkType.Polygon:
					case WkType.PolygonZ:
					case WkType.PolygonM:
					case WkType.PolygonZM:
						return ReadGeoPolygon(bytes, ref offset, order, coord);
					case WkType.Triangle:
					case WkType.TriangleZ:
					case WkType.TriangleM:
					case WkType.TriangleZM:
						return ReadGeoTriangle(bytes, ref offset, order, coord);
					case WkType.PolyhedralSurface:
					case WkType.PolyhedralSurfaceZ:
					case WkType.PolyhedralSurfaceM:
					case WkType.PolyhedralSurfaceZM:
						return ReadGeoPolyhedralSurface(bytes, ref offset, order, coord);
					case WkType.Tin:
					case WkType.TinZ:
					case WkType.TinM:
					case WkType.TinZM:
						return ReadGeoTin(bytes, ref offset, order, coord);
					case WkType.MultiPoint:
					case WkType.MultiPointZ:
					case WkType.MultiPointM:
					case WkType.MultiPointZM:
						return ReadGeoMultiPoint(bytes, ref offset, order, coord);
					case WkType.MultiLineString:
					case WkType.MultiLineStringZ:
					case WkType.MultiLineStringM:
					case WkType.MultiLineStringZM:
						return ReadGeoMultiLineString(bytes, ref offset, order, coord);
					case WkType.MultiPolygon:
					case WkType.MultiPolygonZ:
					case WkType.MultiPolygonM:
					case WkType.MultiPolygonZM:
						return ReadMultiPolygon(bytes, ref offset, order, coord);
					case WkType.GeometryCollection:
					case WkType.GeometryCollectionZ:
					case WkType.GeometryCollectionM:
					case WkType.GeometryCollectionZM:
						return ReadGeometryCollection(bytes, ref offset, order, coord);
					default:
						throw new NotSupportedException("Unknown geometry type.");
				}
			}

			private static GeoPoint ReadGeoPoint(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return ReadShapePoint(bytes, ref offset, order, coordinate);
			}

			private static GeoLine ReadGeoLineString(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoLine(
					ReadShapePoints(bytes, ref offset, order, coordinate)
				);
			}

			private static GeoPolygon ReadGeoPolygon(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoPolygon(
					ReadLinearRings(bytes, ref offset, order, coordinate)
				);
			}

			private static GeoTriangle ReadGeoTriangle(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoTriangle(
					ReadLinearRings(bytes, ref offset, order, coordinate)
				);
			}

			private static GeoPolyhedralSurface ReadGeoPolyhedralSurface(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				// Members are read through ReadShape, so each polygon brings its own byte-order
				// byte and type code. The coordinate passed to this method does not reach them.
				return new GeoPolyhedralSurface(
					ReadShapeCollection<GeoPolygon>(bytes, ref offset, order)
				);
			}

			private static GeoTin ReadGeoTin(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoTin(
					ReadShapeCollection<GeoTriangle>(bytes, ref offset, order)
				);
			}

			private static GeoMultiPoint ReadGeoMultiPoint(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoMultiPoint(
					ReadShapeCollection<GeoPoint>(bytes, ref offset, order)
				);
			}

			private static GeoMultiLineString ReadGeoMultiLineString(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoMultiLineString(
					ReadShapeCollection<GeoLineString>(bytes, ref offset, order)
				);
			}

			private static GeoMultiPolygon ReadMultiPolygon(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoMultiPolygon(
					ReadShapeCollection<GeoPolygon>(bytes, ref offset, order)
				);
			}

			private static GeoGeometryCollection ReadGeometryCollection(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				return new GeoGeometryCollection(
					ReadShapeCollection<GeoShape>(bytes, ref offset, order)
				);
			}

			/// <summary>
			/// Reads X and Y, then Z, then M, so one point takes 16, 24 or 32 bytes. Ordinates the
			/// header does not announce stay null in the GeoPoint.
			/// </summary>
			private static GeoPoint ReadShapePoint(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				var x = ReadDouble(bytes, ref offset, order);
				var y = ReadDouble(bytes, ref offset, order);
				double? z = null;
				double? m = null;

				if (coordinate == WkCoordinate.PlotXyz || coordinate == WkCoordinate.PlotXyzm)
				{
					z = ReadDouble(bytes, ref offset, order);
				}

				if (coordinate == WkCoordinate.PlotXym || coordinate == WkCoordinate.PlotXyzm)
				{
					m = ReadDouble(bytes, ref offset, order);
				}

				return new GeoPoint(x, y, z, m);
			}

			private static IEnumerable<GeoPoint> ReadShapePoints(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				var count = ReadUInt32(bytes, ref offset, order);
				// 16 bytes is the smallest point (X and Y only). A count that could not fit even
				// that many 2D points in the remaining bytes is rejected before the array is
				// allocated; for example, 40 remaining bytes allow at most 2 points.
				CheckCount(count, bytes, offset, 16);
				var points = new GeoPoint[count];

				for (int i = 0; i < count; i++)
				{
					points[i] = ReadShapePoint(bytes, ref offset, order, coordinate);
				}

				return points;
			}

			private static IEnumerable<GeoLinearRing> ReadLinearRings(byte[] bytes, ref int offset, WkbByteOrder order, WkCoordinate coordinate)
			{
				var count = ReadUInt32(bytes, ref offset, order);
				// Each ring needs at least its own 4-byte point count, so the ring count is
				// checked against a 4-byte minimum.
				CheckCount(count, bytes, offset, 4);
				var rings = new GeoLinearRing[count];
				for (int i = 0; i < count; i++)
				{
					rings[i] = new GeoLinearRing(ReadShapePoints(bytes, ref offset, order, coordinate));
				}

				return rings;
			}

			private static IEnumerable<TShape> ReadShapeCollection<TShape>(byte[] bytes, ref int offset, WkbByteOrder order) where TShape : GeoShape
			{
				var count = ReadUInt32(bytes, ref offset, order);
				// Each member needs at least a byte-order byte plus a 4-byte type code, which
				// gives the 5-byte minimum.
				CheckCount(count, bytes, offset, 5);
				var lines = new TShape[count];

				for (int i = 0; i < count; i++)
				{
					// A member whose header names a kind that is not a TShape, such as a polygon
					// inside a multipoint, makes this cast throw InvalidCastException.
					lines[i] = (TShape)ReadShape(bytes, ref offset);
				}

				return lines;
			}

			private static void CheckCount(uint count, byte[] bytes, int offset, int minElementSize)
			{
				// Math.Max keeps the remaining length at zero when the offset already lies past
				// the end, so any positive count is rejected.
				var remaining = Math.Max(0, bytes.Length - offset);
				// Dividing avoids the product count * minElementSize, which would overflow for a
				// count near uint.MaxValue. Integer division rounds down, so 39 bytes with a
				// 16-byte minimum still allow only 2 elements.
				if (count > (uint)(remaining / minElementSize))
				{
					throw new ArgumentException("Element count exceeds the remaining WKB data.");
				}
			}

			private static double ReadDouble(byte[] bytes, ref int offset, WkbByteOrder order)
			{
				// The bytes are reversed only when the host's endianness differs from the stored
				// order. The reversal happens in place in the decoder's copy of the caller's
				// array, so after a read those bytes are in host order.
				if (BitConverter.IsLittleEndian ^ order == WkbByteOrder.LittleEndian)
				{
					Array.Reverse(bytes, offset, 8);
				}

				var value = BitConverter.ToDouble(bytes, offset);
				offset += 8;

				return value;
			}

			private static uint ReadUInt32(byte[] bytes, ref int offset, WkbByteOrder order)
			{
				// The == binds tighter than ^, so the test is IsLittleEndian XOR (order is
				// LittleEndian). On a little-endian host reading big-endian data this is true ^
				// false, so the 4 bytes are reversed before conversion.
				if (BitConverter.IsLittleEndian ^ order == WkbByteOrder.LittleEndian)
				{
					Array.Reverse(bytes, offset, 4);
				}

				var value = BitConverter.ToUInt32(bytes, offset);
				offset += 4;

				return value;
			}

			private static byte[] WriteShape(GeoShape shape, WkbByteOrder order)
			{
				// The header is built first: a byte-order byte, then the type code, then the body.
				// This matches the order ReadShape consumes them.
				List<byte> bytes = new List<byte>
				{
					(byte)order
				};
				// The type code carries the Z and M flags from GetWkType. Readers use those flags
				// alone to decide how many ordinates each point has.
				bytes.AddRange(Convert((uint)shape.GetWkType(), order));
				bytes.AddRange(WriteShapeContent(shape, order));

				return bytes.ToArray();
			}

			private static IEnumerable<byte> WriteShapeContent(GeoShape shape, WkbByteOrder order)
			{
				// Dispatch uses only the 2D GeometryType. Z and M appear in the header code and in
				// each point's own ordinates.
				switch (shape.Type)
				{
					case GeometryType.Point:
						return WriteGeoPoint((GeoPoint)shape, order);
					case GeometryType.LineString:
						return WriteGeoLineString((GeoLineString)shape, order);
					case GeometryType.Polygon:
						return WriteGeoPolygon((GeoPolygon)shape, order);
					case GeometryType.Triangle:
						return WriteGeoTriangle((GeoTriangle)shape, order);
					case GeometryType.PolyhedralSurface:
						return WriteGeoPolyhedralSurface((GeoPolyhedralSurface)shape, order);
					case GeometryType.Tin:
						return WriteGeoTin((GeoTin)shape, order);
					case GeometryType.MultiPoint:
						return WriteGeoMultiPoint((GeoMultiPoint)shape, order);
					case GeometryType.MultiLineString:
						return WriteGeoMultiLineString((GeoMultiLineString)shape, order);
					case GeometryType.MultiPolygon:
						return WriteGeoMultiPolygon((GeoMultiPolygon)shape, order);
					case GeometryType.GeometryCollection:
						return WriteGeoGeometryCollection((GeoGeometryCollection)shape, order);
					default:
						throw new NotSupportedException($"'{shape.Type}' type is not supported");
				}
			}

			private static IEnumerable<byte> WriteGeoPoint(GeoPoint shape, WkbByteOrder order)
			{
				return WritePoint(shape, order);
			}

			private static IEnumerable<byte> WriteGeoLineString(GeoLineString shape, WkbByteOrder order)
			{
				return WritePoints(shape.Points, order);
			}

			private static IEnumerable<byte> WriteGeoPolygon(GeoPolygon shape, WkbByteOrder order)
			{
				return WriteLinearRings(shape.Rings, order);
			}

			private static IEnumerable<byte> WriteGeoTriangle(GeoTriangle shape, WkbByteOrder order)
			{
				return WriteLinearRings(shape.Rings, order);
			}

			private static IEnumerable<byte> WriteGeoPolyhedralSurface(GeoPolyhedralSurface shape, WkbByteOrder order)
			{
				return WriteShapeCollection(shape.Polygons, order);
			}

			private static IEnumerable<byte> WriteGeoTin(GeoTin shape, WkbByteOrder order)
			{
				return WriteShapeCollection(shape.Polygons, order);
			}

			private static IEnumerable<byte> WriteGeoMultiPoint(GeoMultiPoint shape, WkbByteOrder order)
			{
				return WriteShapeCollection(shape.Points, order);
			}

			private static IEnumerable<byte> WriteGeoMultiLineString(GeoMultiLineString shape, WkbByteOrder order)
			{
				return WriteShapeCollection(shape.Lines, order);
			}

			private static IEnumerable<byte> WriteGeoMultiPolygon(GeoMultiPolygon shape, WkbByteOrder order)
			{
				return WriteShapeCollection(shape.Polygons, order);
			}

			private static IEnumerable<byte> WriteGeoGeometryCollection(GeoGeometryCollection shape, WkbByteOrder order)
			{
				return WriteShapeCollection(shape.Shapes, order);
			}

			/// <summary>
			/// Z and M are written only when the point has them. Readers decide by the header's
			/// type code, so the layout reads back only if each point's Z and M presence matches
			/// the shape's Is3D and IsMeasured.
			/// </summary>
			private static IEnumerable<byte> WritePoint(GeoPoint shape, WkbByteOrder order)
			{
				var buffer = new List<byte>();

				buffer.AddRange(Convert(shape.X, order));
				buffer.AddRange(Convert(shape.Y, order));

				if (shape.Z != null)
				{
					buffer.AddRange(Convert(shape.Z.Value, order));
				}

				if (shape.M != null)
				{
					buffer.AddRange(Convert(shape.M.Value, order));
				}

				return buffer;
			}

			private static IEnumerable<byte> WritePoints(IEnumerable<GeoPoint> shape, WkbByteOrder order)
			{
				var buffer = new List<byte>();
				// Materializing the sequence once means the count and the loop see the same points
				// even if the sequence is lazy. Arrays are used as they are.
				var points = (shape as GeoPoint[]) ?? shape.ToArray();
				buffer.AddRange(Convert((uint)points.Count(), order));

				foreach (var point in points)
				{
					buffer.AddRange(WritePoint(point, order));
				}

				return buffer;
			}

			private static IEnumerable<byte> WriteLinearRings(IEnumerable<GeoLinearRing> shape, WkbByteOrder order)
			{
				var buffer = new List<byte>();
				var rings = (shape as GeoLinearRing[]) ?? shape.ToArray();

				buffer.AddRange(Convert((uint)rings.Count(), order));

				foreach (var ring in rings)
				{
					buffer.AddRange(WritePoints(ring.Points, order));
				}

				return buffer;
			}

			private static IEnumerable<byte> WriteShapeCollection<TShape>(IEnumerable<TShape> shape, WkbByteOrder order) where TShape : GeoShape
			{
				var buffer = new List<byte>();
				var shapes = (shape as TShape[]) ?? shape.ToArray();

				// The member count comes before the members, so ReadShapeCollection can check it
				// against the remaining bytes before reading them.
				buffer.AddRange(Convert((uint)shapes.Count(), order));

				foreach (var it in shapes)
				{
					// WriteShape gives each member its own byte-order byte and type code, all in
					// the same order as the parent.
					buffer.AddRange(WriteShape(it, order));
				}

				return buffer;
			}

			private static IEnumerable<byte> Convert(double x, WkbByteOrder byteOrder)
			{
				var bytes = BitConverter.GetBytes(x);

				// BitConverter returns host order. The bytes are kept when host and requested
				// order agree and reversed otherwise; for example, 1u on a little-endian host with
				// BigEndian becomes 00 00 00 01.
				if (!(BitConverter.IsLittleEndian ^ byteOrder == WkbByteOrder.LittleEndian))
				{
					return bytes;
				}

				return Enumerable.Reverse(bytes).ToArray();
			}

			private static IEnumerable<byte> Convert(uint x, WkbByteOrder byteOrder)
			{
				var bytes = BitConverter.GetBytes(x);

				if (!(BitConverter.IsLittleEndian ^ byteOrder == WkbByteOrder.LittleEndian))
				{
					return bytes;
				}

				return Enumerable.Reverse(bytes).ToArray();
			}
		}

		/// <summary>
		/// WKT is handled as nested parenthesized groups: a type name, then a body whose elements
		/// are split only at commas outside any parentheses. Written type names are the WkType
		/// names in upper case, with the Z, M or ZM suffix attached directly, as in POINTZ(1 2 3).
		/// </summary>
		private static class WktDecoder
		{
			private const char LeftGroupSeparator = '(';
			private const char RightGroupSeparator = ')';

			public static GeoShape FromString(string wkt)
			{
				var str = wkt.Trim();
				WkCoordinate coordinate;
				// Example: "  POINT (1 2)" is trimmed to "POINT (1 2)". GetGeometryType reads
				// "POINT " and parses it as Point, then Skip removes 5 characters and TrimStart
				// leaves "(1 2)".
				var type = GetGeometryType(str, out coordinate);

				// Skip removes as many characters as the parsed type name has, so the name must
				// begin the trimmed string. Spaces between the name and its '(' are removed by
				// TrimStart.
				var valueString = Skip(str, type.ToString().Length).TrimStart();

				switch (type)
				{
					case WkType.Point:
					case WkType.PointZ:
					case WkType.PointM:
					case WkType.PointZM:
						return ReadWktPoint(valueString, coordinate);
					case WkType.LineString:
					case WkType.LineStringZ:
					case WkType.LineStringM:
					case WkType.LineStringZM:
						return ReadWktLineString(valueString, coordinate);
					case WkType.Polygon:
					case WkType.PolygonZ:
					case WkType.PolygonM:
					case WkType.PolygonZM:
						return ReadWktPolygon(valueString, coordinate);
					case WkType.Triangle:
					case WkType.TriangleZ:
					case WkType.TriangleM:
					case WkType.TriangleZM:
						return ReadWktTriangle(valueString, coordinate);
					case WkType.PolyhedralSurface:
					case WkType.PolyhedralSurfaceZ:
					case WkType.PolyhedralSurfaceM:
					case WkType.PolyhedralSurfaceZM:
						return ReadWktPolyhedralSurface(valueString, coordinate);
					case WkType.Tin:
					case WkType.TinZ:
					case WkType.TinM:
					case WkType.TinZM:
						return ReadWktTin(valueString, coordinate);
					case WkType.MultiPoint:
					case WkType.MultiPointZ:
					case WkType.MultiPointM:
					case WkType.MultiPointZM:
						return ReadWktMultiPoint(valueString, coordinate);
					case WkType.MultiLineString:
					case WkType.MultiLineStringZ:
					case WkType.MultiLineStringM:
					case WkType.MultiLineStringZM:
						return ReadWktMultiLineString(valueString, coordinate);
					case WkType.MultiPolygon:
					case WkType.MultiPolygonZ:
					case WkType.MultiPolygonM:
					case WkType.MultiPolygonZM:
						return ReadWktMultiPolygon(valueString, coordinate);
					case WkType.GeometryCollection:
					case WkType.GeometryCollectionZ:
					case WkType.GeometryCollectionM:
					case WkType.GeometryCollectionZM:
						// Each member of a geometry collection carries its own type name, so no
						// coordinate flag is passed here. Members are parsed again through
						// FromString.
						return ReadWktGeometryCollection(valueString);
					default:
						throw new NotSupportedException("type");
				}
			}

			public static string ToString(GeoShape shape, string format)
			{
				// Each writer adds the type name itself through GetWktTypeString. A collection
				// member written here therefore includes its own name.
				switch (shape.Type)
				{
					case GeometryType.Point:
						return WriteGeoPoint((GeoPoint)shape, format);
					case GeometryType.LineString:
						return WriteGeoLineString((GeoLineString)shape, format);
					case GeometryType.Polygon:
						return WriteGeoPolygon((GeoPolygon)shape, format);
					case GeometryType.Triangle:
						return WriteGeoTriangle((GeoTriangle)shape, format);
					case GeometryType.PolyhedralSurface:
						return WriteGeoPolyhedralSurface((GeoPolyhedralSurface)shape, format);
					case GeometryType.Tin:
						return WriteGeoTin((GeoTin)shape, format);
					case GeometryType.MultiPoint:
						return WriteGeoMultiPoint((GeoMultiPoint)shape, format);
					case GeometryType.MultiLineString:
						return WriteGeoMultiLineString((GeoMultiLineString)shape, format);
					case GeometryType.MultiPolygon:
						return WriteGeoMultiPolygon((GeoMultiPolygon)shape, format);
					case GeometryType.GeometryCollection:
						return WriteGeoGeometryCollection((GeoGeometryCollection)shape, format);
					default:
						throw new NotSupportedException("type");
				}
			}

			private static GeoPoint ReadPoint(string valueString, WkCoordinate coordinate)
			{
				double x;
				double y;
				double? z = null;
				double? m = null;
				// The invariant culture makes a period the decimal separator whatever the thread
				// culture is.
				Func<string, double> parse = v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
				// Split drops repeated spaces: "1  2" becomes "1", then the remainder " 2" is
				// trimmed to "2". An empty body yields one empty string, which makes double.Parse
				// throw a FormatException.
				var values = Split(valueString.Trim(), ' ');

				x = parse(values[0]);
				y = parse(values[1]);

				if (coordinate == WkCoordinate.PlotXyz || coordinate == WkCoordinate.PlotXyzm)
				{
					// A Z value missing from the text becomes 0 instead of null, so the point
					// still counts as 3D.
					z = values.Length > 2 ? parse(values[2]) : 0;
				}

				// For an M-only type the measure sits at index 2. For ZM, the next branch reads it
				// at index 3, after Z.
				if (coordinate == WkCoordinate.PlotXym)
				{
					m = values.Length > 2 ? parse(values[2]) : 0;
				}

				if (coordinate == WkCoordinate.PlotXyzm)
				{
					// For example, "1 2 3" under PlotXyzm gives Z = 3 and M = 0.
					m = values.Length > 3 ? parse(values[3]) : 0;
				}

				return new GeoPoint(x, y, z, m);
			}

			private static IEnumerable<GeoPoint> ReadPoints(string valueString, WkCoordinate coordinate)
			{
				// Each element is one top-level comma-separated part of the body, such as "1 2"
				// from "1 2,3 4". It is parsed when the sequence is enumerated.
				return Split(valueString, ',').Select(exp => ReadPoint(exp, coordinate));
			}

			private static IEnumerable<GeoLinearRing> ReadRings(string valueString, WkCoordinate coordinate)
			{
				// Example: "(0 0,1 0,1 1,0 0),(2 2,3 2,2 2)" splits into two ring strings, and
				// each has its own parentheses removed before its points are read.
				return Split(valueString, ',').Select(exp => new GeoLinearRing(ReadPoints(UnEscape(exp.Trim()), coordinate)));
			}

			private static GeoPoint ReadWktPoint(string valueString, WkCoordinate coordinate)
			{
				return ReadPoint(UnEscape(valueString), coordinate);
			}

			private static GeoLineString ReadWktLineString(string valueString, WkCoordinate coordinate)
			{
				return new GeoLineString(ReadPoints(UnEscape(valueString), coordinate));
			}

			private static GeoPolygon ReadWktPolygon(string valueString, WkCoordinate coordinate)
			{
				return new GeoPolygon(ReadRings(UnEscape(valueString), coordinate));
			}

			private static GeoTriangle ReadWktTriangle(string valueString, WkCoordinate coordinate)
			{
				return new GeoTriangle(ReadRings(UnEscape(valueString), coordinate));
			}

			private static GeoPolyhedralSurface ReadWktPolyhedralSurface(string valueString, WkCoordinate coordinate)
			{
				// Each polygon element still has its outer parentheses. ReadWktPolygon removes
				// them with its own UnEscape before reading rings.
				return new GeoPolyhedralSurface(Split(UnEscape(valueString), ',')
					.Select(exp => ReadWktPolygon(exp, coordinate)));
			}

			private static GeoTin ReadWktTin(string valueString, WkCoordinate coordinate)
			{
				return new GeoTin(Split(UnEscape(valueString), ',')
					.Select(exp => ReadWktTriangle(exp, coordinate)));
			}

			private static GeoMultiPoint ReadWktMultiPoint(string valueString, WkCoordinate coordinate)
			{
				// Both "(1 2),(3 4)" and "1 2,3 4" are accepted. UnEscape strips parentheses from
				// "(1 2)" and returns "1 2" unchanged.
				return new GeoMultiPoint(Split(UnEscape(valueString), ',')
					.Select(exp => ReadWktPoint(exp, coordinate)));
			}

			private static GeoMultiLineString ReadWktMultiLineString(string valueString, WkCoordinate coordinate)
			{
				// The UnEscape here removes the line's parentheses. The one inside
				// ReadWktLineString then sees text starting with a digit and leaves it unchanged.
				return new GeoMultiLineString(Split(UnEscape(valueString), ',')
					.Select(exp => ReadWktLineString(UnEscape(exp), coordinate)));
			}

			private static GeoMultiPolygon ReadWktMultiPolygon(string valueString, WkCoordinate coordinate)
			{
				return new GeoMultiPolygon(Split(UnEscape(valueString), ',')
					.Select(exp => ReadWktPolygon(exp, coordinate)));
			}

			private static GeoGeometryCollection ReadWktGeometryCollection(string valueString)
			{
				// FromString is called per element, so each member's type name is read and its
				// dimension is decided separately.
				return new GeoGeometryCollection(Split(UnEscape(valueString), ',')
					.Select(FromString));
			}

			private static string WritePoint(GeoPoint shape, string format)
			{
				// The same format and invariant culture apply to every ordinate. A null format
				// uses the default double formatting.
				Func<double, string> format2 = x => x.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
				var values = new List<string>
				{
					format2(shape.X),
					format2(shape.Y)
				};

				if (shape.Z != null)
				{
					values.Add(format2(shape.Z.Value));
				}

				if (shape.M != null)
				{
					values.Add(format2(shape.M.Value));
				}

				// Ordinates are joined by single spaces, in the order X, Y, Z, M, matching the
				// indexes ReadPoint expects.
				return values.Aggregate((a, b) => a + " " + b);
			}

			private static string WritePoints(IEnumerable<GeoPoint> shape, string format)
			{
				// Points are joined by a comma without a space. An empty point sequence makes
				// Aggregate throw an InvalidOperationException.
				return shape.Select(s => WritePoint(s, format)).Aggregate((a, b) => a + "," + b);
			}

			private static string WriteRings(IEnumerable<GeoLinearRing> shape, string format)
			{
				// Each ring is wrapped in its own parentheses, so a polygon body reads as "(0 0,1
				// 0,0 0),(…)" and ReadRings can split it again at top-level commas.
				return shape.Select(s => Escape(WritePoints(s.Points, format))).Aggregate((a, b) => a + "," + b);
			}

			private static string WriteGeoPoint(GeoPoint shape, string format)
			{
				// For example, a 2D point gives "POINT(1 2)", and a 3D point gives "POINTZ(1 2
				// 3)".
				return GetWktTypeString(shape) + Escape(WritePoint(shape, format));
			}

			private static string WriteGeoLineString(GeoLineString shape, string format)
			{
				return GetWktTypeString(shape) + Escape(WritePoints(shape.Points, format));
			}

			private static string WriteGeoPolygon(GeoPolygon shape, string format)
			{
				return GetWktTypeString(shape) + Escape(WriteRings(shape.Rings, format));
			}

			private static string WriteGeoTriangle(GeoTriangle shape, string format)
			{
				return GetWktTypeString(shape) + Escape(WriteRings(shape.Rings, format));
			}

			private static string WriteGeoPolyhedralSurface(GeoPolyhedralSurface shape, string format)
			{
				// Each polygon's rings are wrapped again, giving three levels of parentheses, as
				// in POLYHEDRALSURFACE(((0 0,1 0,0 0))).
				Func<GeoPolygon, string> convert = x => Escape(WriteRings(x.Rings, format));
				var sb = shape.Polygons.Select(convert).Aggregate((a, b) => a + "," + b);

				return GetWktTypeString(shape) + Escape(sb);
			}

			private static string WriteGeoTin(GeoTin shape, string format)
			{
				Func<GeoPolygon, string> convert = x => Escape(WriteRings(x.Rings, format));
				var sb = shape.Polygons.Select(convert).Aggregate((a, b) => a + "," + b);

				return GetWktTypeString(shape) + Escape(sb);
			}

			private static string WriteGeoMultiPoint(GeoMultiPoint shape, string format)
			{
				// Each point gets its own parentheses, as in MULTIPOINT((1 2),(3 4)), a form
				// ReadWktMultiPoint reads back.
				Func<GeoPoint, string> convert = x => Escape(WritePoint(x, format));
				var sb = shape.Points.Select(convert).Aggregate((a, b) => a + "," + b);

				return GetWktTypeString(shape) + Escape(sb);
			}

			private static string WriteGeoMultiLineString(GeoMultiLineString shape, string format)
			{
				Func<GeoLineString, string> convert = x => Escape(WritePoints(x.Points, format));
				var sb = shape.Lines.Select(convert).Aggregate((a, b) => a + "," + b);

				return GetWktTypeString(shape) + Escape(sb);
			}

			private static string WriteGeoMultiPolygon(GeoMultiPolygon shape, string format)
			{
				Func<GeoPolygon, string> convert = x => Escape(WriteRings(x.Rings, format));
				var sb = shape.Polygons.Select(convert).Aggregate((a, b) => a + "," + b);

				return GetWktTypeString(shape) + Escape(sb);
			}
			private static string WriteGeoGeometryCollection(GeoGeometryCollection shape, string format)
			{
				// Members are written through ToString, so each one carries its own type name.
				// This is what ReadWktGeometryCollection expects when it calls FromString on each
				// element.
				Func<GeoShape, string> convert = x => ToString(x, format);

				return GetWktTypeString(shape) + Escape(shape.Shapes.Select(convert).Aggregate((a, b) => a + "," + b));
			}

			private static string Escape(string value)
			{
				// Wraps the value in one pair of parentheses; UnEscape removes one pair.
				return $"({value})";
			}

			private static string UnEscape(string value)
			{
				// Values of two characters or fewer are returned unchanged, so "()" is not reduced
				// to an empty string.
				if (value.Length <= 2)
				{
					return value;
				}

				var ret = value;

				// Only one leading parenthesis is removed, so "((1 2))" loses one level per call.
				if (value[0] == LeftGroupSeparator)
				{
					ret = ret.Substring(1, value.Length - 1);
				}

				// The length is taken from the original value, which is one longer than ret after
				// the first cut. For "(1 2)", ret is "1 2)" and Substring(0, 3) gives "1 2".
				if (value[value.Length - 1] == RightGroupSeparator)
				{
					ret = ret.Substring(0, value.Length - 2);
				}

				return ret;
			}

			private static string Skip(string value, int n)
			{
				// Returns the text after the first n characters. If n exceeds the length,
				// Substring throws.
				return value.Substring(n, value.Length - n);
			}

			private static string[] Split(string value, char separator)
			{

				// Leading spaces are removed at each level of recursion, so the pieces after a
				// separator start with content.
				value = value.TrimStart();
				var split = new List<string>();
				var pos = 0;

				for (var i = 0; i < value.Length; i++)
				{
					var s = value[i];
					// pos tracks the parenthesis depth. A separator counts only at depth 0, so
					// commas inside groups stay within their element.
					if (s == LeftGroupSeparator)
					{
						pos++;
					}
					else if (s == RightGroupSeparator)
					{
						pos--;
					}
					else if (s == separator && pos == 0)
					{
						// The part before the separator is kept, and the remainder is split
						// recursively; for example "(1 2,3 4),(5 6)" yields "(1 2,3 4)" and "(5
						// 6)".
						split.Add(value.Substring(0, i).TrimEnd());
						split.AddRange(Split(value.Substring(i + 1, value.Length - (i + 1)), separator));
						break;
					}
				}

				// With no separator at depth 0, the whole value becomes the single element.
				if (split.Count == 0)
				{
					split.Add(value.TrimEnd());
				}

				return split.ToArray();
			}

			private static WkType GetGeometryType(string str, out WkCoordinate coordinate)
			{
				// The type name is everything before the first '('. Input without a '(' gets -1
				// from IndexOf, and Substring then throws ArgumentOutOfRangeException.
				var wkt = str.Substring(0, str.IndexOf('('));
				// The name is matched case-insensitively against the WkType names, so "polygonz"
				// parses as PolygonZ. A name not in WkType makes Enum.Parse throw
				// ArgumentException.
				var ret = (WkType)Enum.Parse(typeof(WkType), wkt.Trim(), true);

				coordinate = WkCoordinate.PlotXy;
				// The same code ranges as in ReadShape decide the dimension; for example PolygonM
				// (2003) yields PlotXym.
				if ((uint)ret > 3000)
				{
					coordinate |= WkCoordinate.PlotXyzm;
				}
				else if (ret > WkType.TriangleZ)
				{
					coordinate |= WkCoordinate.PlotXym;
				}
				else if ((uint)ret > 1000)
				{
					coordinate |= WkCoordinate.PlotXyz;
				}

				return ret;
			}

			private static string GetWktTypeString(GeoShape shape)
			{
				// Upper-casing the WkType name gives names such as MULTIPOLYGONZM. FromString
				// reads these back because its parsing ignores case.
				return shape.GetWkType().ToString().ToUpperInvariant();
			}
		}
	}
}

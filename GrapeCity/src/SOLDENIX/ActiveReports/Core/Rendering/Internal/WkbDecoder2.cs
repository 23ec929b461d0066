/*
 * Decodes a serialized spatial value into a GeoShape tree in two phases. Decode walks the byte
 * array with one offset passed by reference, so the reads must run in this order: SRID, version
 * byte, header flags, points, figures, shapes. The flat tables are then linked. Each shape record
 * selects a run of figures, each figure selects a run of points, and parent offsets tie the shapes
 * into one tree with a single root. ParseShape turns that tree into point, line, polygon,
 * multi-part or collection objects, recursing through child shapes. Structural errors it detects
 * raise WkbFormatException.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Globalization;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

	/// <summary>
	/// Helper class to decode spatial column data.
	/// </summary>
	internal static class WkbDecoder2
	{
		/// <summary>
		/// Decodes byte array containing geometry or geography value into <see cref="GeoShape"/>.
		/// </summary>
		public static GeoShape Decode(SpatialDataType spatialDataType, byte[] data)
		{
			// Null or empty input yields null rather than an exception.
			if (data == null || data.Length == 0)
			{
				return null;
			}

			// Single read cursor shared by every Read helper; each one advances it past what it
			// consumed, which is why the calls below cannot be reordered.
			int offset = 0;
			try
			{
				var srid = ReadSrid(data, ref offset);
				// An SRID of -1 marks a null spatial value, so nothing after it is read.
				if (srid == -1) // Null value.
				{
					return null;
				}
				var version = ReadVersion(data, ref offset);
				var header = ReadHeader(data, ref offset, version);
				// Points, figures and shapes are stored as three consecutive tables; figures index
				// into the point table and shapes index into the figure table.
				var points = ReadPoints(spatialDataType, data, ref offset, header);
				var figures = ReadFigures(data, ref offset, header, version);
				var shapes = ReadShapes(data, ref offset, header);

				return ParseShape(shapes, figures, points);
			}
			catch (IndexOutOfRangeException)
			{
				// An IndexOutOfRangeException from reading past the end of the array, as in
				// ReadByte, is reported as a format error instead.
				throw new WkbFormatException();
			}
		}

		private static GeoShape ParseShape(IEnumerable<ShapeRecord> shapes, IEnumerable<FigureRecord> figures, IEnumerable<GeoPoint> points)
		{
			var parsingState = new WkbDecoder2.DecodeContext
			{
				shapes = shapes,
				figures = figures,
				points = points
			};
			
			// Figure boundaries are every non-negative shape figure offset plus 0 and the figure
			// count, deduplicated and then sorted on the next line. Shape offsets 0, 0 and 1 over
			// 2 figures give [0, 1, 2], so a shape starting at figure 1 owns figures up to, but
			// not including, index 2.
			var figureIntervals = parsingState.shapes.Where(f => f.FigureOffset >= 0).Select(f => f.FigureOffset).Concat(new List<int> { 0, parsingState.figures.Count() }).Distinct().ToArray();
			parsingState.figureIntervals = figureIntervals.OrderBy(f => f).ToArray();

			// Point boundaries are built the same way from figure point offsets; figures at
			// offsets 0 and 4 over 9 points give [0, 4, 9].
			var pointIntervals = parsingState.figures.Where(f => f.PointOffset >= 0).Select(f => f.PointOffset).Concat(new List<int> { 0, parsingState.points.Count() }).Distinct().ToArray();
			parsingState.pointIntervals = pointIntervals.OrderBy(f => f).ToArray();

			var parsed = parsingState.shapes.Select(s => new ShapeNode(s, parsingState.shapes, parsingState.figures, parsingState.points, parsingState.figureIntervals, parsingState.pointIntervals)).ToList();
			// Roots are shapes with no parent record; a well-formed value has exactly one, and
			// every other shape hangs below it.
			var roots = parsed.Where(h => h.Parent == null).ToList();

			if (roots.Count == 0 || roots.Count > 1)
			{
				throw new WkbFormatException();
			}

			parsingState.root = roots.First();

			// The root is parsed with all remaining nodes available as candidate descendants.
			return ParseShape(parsingState.root, parsed.Where(h => h != parsingState.root));
		}

		private static GeoShape ParseShape(ShapeNode shape, IEnumerable<ShapeNode> otherShapes)
		{
			switch (shape.Type)
			{
				case OpenGisType.Point:
					// Figures is null when the shape has a negative figure offset; a point without
					// figures becomes the origin.
					var figure = shape.Figures?.FirstOrDefault();
					if (figure == null)
					{
						return new GeoPoint(0, 0);
					}
					// Only the first point of the first figure is used.
					return figure.Points.First();

				case OpenGisType.LineString:
					var lineFigure = shape.Figures?.FirstOrDefault();
					if (lineFigure == null)
					{
						return new GeoLineString(Enumerable.Empty<GeoPoint>());
					}
					return new GeoLineString(lineFigure.Points);

				case OpenGisType.Polygon:
					if (shape.Figures == null)
					{
						return new GeoPolygon(Enumerable.Empty<GeoLinearRing>());
					}
					var figureAttribute = new WkbDecoder2.PolygonBuilder();
					// The exterior ring is the first figure whose attributes mark it as exterior,
					// which only a version 1 attribute value of 2 does. Every other figure of the
					// shape becomes an interior ring, and the exterior ring is placed first in the
					// ring list.
					figureAttribute.exteriorRing = shape.Figures.FirstOrDefault(f => f.Figure.Attributes.IsPolygonExteriorRing);
					if (figureAttribute.exteriorRing == null)
					{
						throw new WkbFormatException("Missing exterior ring for polygon.");
					}

					var interiorRings = shape.Figures.Where(f => f != figureAttribute.exteriorRing).Select(r => new GeoLinearRing(r.Points));
					var ringsInOrder = new List<GeoLinearRing>
					{
						new GeoLinearRing(figureAttribute.exteriorRing.Points)
					}.Concat(interiorRings);

					return new GeoPolygon(ringsInOrder);

				case OpenGisType.MultiPoint:
					if (otherShapes == null)
					{
						return new GeoMultiPoint(Enumerable.Empty<GeoPoint>());
					}
					// Children are the nodes whose Parent is this shape's own record, compared by
					// reference, since both come from the same shapes list. Each child is parsed
					// recursively without itself, and children that are not points are dropped by
					// the as cast and null filter.
					return new GeoMultiPoint(
						otherShapes.Where(o => o.Parent == shape.Shape).Select(o => ParseShape(o, otherShapes.Where(om => om != o)) as GeoPoint).Where(p => p != null).ToList()
					);

				case OpenGisType.MultiLineString:
					if (otherShapes == null)
					{
						return new GeoMultiLineString(Enumerable.Empty<GeoLineString>());
					}
					// Uses the same child selection as MultiPoint, keeping only line strings.
					return new GeoMultiLineString(
						otherShapes.Where(o => o.Parent == shape.Shape).Select(o => ParseShape(o, otherShapes.Where(ol => ol != o)) as GeoLineString).Where(p => p != null).ToList()
					);

				case OpenGisType.MultiPolygon:
					if (otherShapes == null)
					{
						return new GeoMultiPolygon(Enumerable.Empty<GeoPolygon>());
					}
					// Keeps only polygon children.
					return new GeoMultiPolygon(
						otherShapes.Where(o => o.Parent == shape.Shape).Select(o => ParseShape(o, otherShapes.Where(op => op != o)) as GeoPolygon).Where(p => p != null).ToList()
					);

				case OpenGisType.GeometryCollection:
					if (otherShapes == null)
					{
						return new GeoGeometryCollection(Enumerable.Empty<GeoShape>());
					}
					// Keeps children of any decoded type.
					return new GeoGeometryCollection(
						otherShapes.Where(o => o.Parent == shape.Shape).Select(o => ParseShape(o, otherShapes.Where(oo => oo != o))).Where(p => p != null).ToList()
					);

				default:
					// Curve types and FullGlobe have no case here, so values carrying them are
					// rejected.
					throw new WkbFormatException(string.Format(CultureInfo.InvariantCulture, "Type '{0}' is not supported.", shape.Type));
			}
		}

		#region Data Reading

		#region Standard Types

		private static byte ReadByte(byte[] binary, ref int offset)
		{
			// Post-increment returns the byte at the current offset and then moves the cursor by
			// one.
			return binary[offset++];
		}

		private static int ReadInt32(byte[] binary, ref int offset)
		{
			// BitConverter reads in the machine's byte order; the cursor then moves by the 4 bytes
			// consumed.
			var result = BitConverter.ToInt32(binary, offset);
			offset += 4;
			return result;
		}

		private static double ReadDouble(byte[] binary, ref int offset)
		{
			var result = BitConverter.ToDouble(binary, offset);
			offset += 8;
			return result;
		}
		#endregion Standard Types

		private static int ReadSrid(byte[] binary, ref int offset)
		{
			return ReadInt32(binary, ref offset);
		}

		private static Version ReadVersion(byte[] binary, ref int offset)
		{
			var version = ReadByte(binary, ref offset);
			// Only values below V1 are rejected; the byte is then cast straight to Version.
			if (version < (byte)Version.V1)
			{
				throw new WkbFormatException("Incorrect version value");
			}
			return (Version)version;
		}

		private static HeaderFlags ReadHeader(byte[] binary, ref int offset, Version version)
		{
			// Reads one flags byte; its bit meanings are defined in HeaderFlags.
			var header = new HeaderFlags(ReadByte(binary, ref offset), version);
			var _ = header.IsValid; // Ignore value.
			return header;
		}

		private static IEnumerable<GeoPoint> ReadPoints(SpatialDataType spatialDataType, byte[] binary, ref int offset, HeaderFlags hd)
		{
			// With the single-point or single-line flag no count is stored, and the count is
			// implied as 1 or 2. Otherwise a 4-byte count precedes the coordinates.
			var pointsCount = hd.HasSinglePoint ? 1 : hd.HasSingleLine ? 2 : ReadInt32(binary, ref offset);
			if (pointsCount < 0)
			{
				throw new WkbFormatException("Incorrect number of points.");
			}
			var xCoordinates = new double[pointsCount];
			var yCoordinates = new double[pointsCount];
			for (int i = 0; i < pointsCount; ++i)
			{
				// Geometry stores each pair as x then y; for geography the first double of each
				// pair goes to y and the second to x.
				if (spatialDataType == SpatialDataType.Geometry)
				{
					xCoordinates[i] = ReadDouble(binary, ref offset);
					yCoordinates[i] = ReadDouble(binary, ref offset);
				}
				else
				{
					yCoordinates[i] = ReadDouble(binary, ref offset);
					xCoordinates[i] = ReadDouble(binary, ref offset);
				}
			}
			// Z and M values follow all coordinate pairs as separate blocks, Z first. For 2 points
			// with only the Z flag, this reads 4 doubles of pairs and then 2 Z doubles, 48 bytes
			// in all. The arrays stay zero-filled when a flag is absent.
			var zValues = new double[pointsCount];
			var mValues = new double[pointsCount];
			if (hd.HasZValues)
			{
				for (int i = 0; i < pointsCount; ++i)
				{
					zValues[i] = ReadDouble(binary, ref offset);
				}
			}
			if (hd.HasMValues)
			{
				for (int i = 0; i < pointsCount; ++i)
				{
					mValues[i] = ReadDouble(binary, ref offset);
				}
			}

			// Z and M become null when their flag is absent or the stored value is NaN.
			return xCoordinates.Select((x, i) => new GeoPoint(x, yCoordinates[i], hd.HasZValues ? !double.IsNaN(zValues[i]) ? zValues[i] : default(double?) : null, hd.HasMValues ? !double.IsNaN(mValues[i]) ? mValues[i] : default(double?) : null)).ToList();
		}

		private static IEnumerable<FigureRecord> ReadFigures(byte[] binary, ref int offset, HeaderFlags hd, Version version)
		{
			if (hd.HasSinglePoint || hd.HasSingleLine)
			{
				// The single-point and single-line forms store no figure table, so one figure with
				// attribute value 1, covering the points from offset 0, is synthesized.
				return new List<FigureRecord> { new FigureRecord { Attributes = new FigureRecord.FigureAttributes(1, version), PointOffset = 0 } };
			}
			var count = ReadInt32(binary, ref offset);
			if (count < 0)
			{
				throw new WkbFormatException("Incorrect figures count.");
			}

			var result = new List<FigureRecord>();
			for (int i = 0; i < count; ++i)
			{
				result.Add(ReadFigure(binary, ref offset, version));
			}

			return result;
		}

		private static FigureRecord ReadFigure(byte[] binary, ref int offset, Version version)
		{
			// Each stored figure is 5 bytes: an attribute byte followed by a 4-byte point offset,
			// read in that order because initializers evaluate left to right.
			return new FigureRecord { Attributes = new FigureRecord.FigureAttributes(ReadByte(binary, ref offset), version), PointOffset = ReadInt32(binary, ref offset) };
		}

		private static IEnumerable<ShapeRecord> ReadShapes(byte[] binary, ref int offset, HeaderFlags hd)
		{
			if (hd.HasSinglePoint || hd.HasSingleLine)
			{
				// Likewise a single root shape is synthesized, with no parent and figure 0, and
				// typed by whichever flag is set.
				return new List<ShapeRecord> { new ShapeRecord { FigureOffset = 0, ParentOffset = Limits.Null, Type = hd.HasSinglePoint ? OpenGisType.Point : OpenGisType.LineString } };
			}
			var count = ReadInt32(binary, ref offset);
			if (count < 0)
			{
				throw new WkbFormatException("Incorrect shapes count.");
			}

			var result = new List<ShapeRecord>();
			for (int i = 0; i < count; ++i)
			{
				result.Add(ReadShape(binary, ref offset));
			}

			return result;
		}

		private static ShapeRecord ReadShape(byte[] binary, ref int offset)
		{
			// Each stored shape is 9 bytes, read in initializer order: parent offset, figure
			// offset, then a type byte.
			return new ShapeRecord { ParentOffset = ReadInt32(binary, ref offset), FigureOffset = ReadInt32(binary, ref offset), Type = (OpenGisType)ReadByte(binary, ref offset) };
		}
		#endregion Data Reading

		/// <summary>
		/// Links one shape record to its parent record and to the slice of figures it owns, each
		/// figure with its points.
		/// </summary>
		private class ShapeNode
		{
			public ShapeNode(ShapeRecord shape, IEnumerable<ShapeRecord> shapes, IEnumerable<FigureRecord> figures, IEnumerable<GeoPoint> points, int[] figureIntervals, int[] pointIntervals)
			{
				if (shape == null)
				{
					throw new ArgumentNullException("shape");
				}

				if (shapes == null)
				{
					throw new ArgumentNullException("shapes");
				}

				if (figures == null)
				{
					throw new ArgumentNullException("figures");
				}

				if (points == null)
				{
					throw new ArgumentNullException("points");
				}

				Shape = shape;

				if (Shape.FigureOffset >= 0)
				{
					// Locates this shape's start among the sorted boundaries, and the next
					// boundary ends its slice. With boundaries [0, 1, 2], offset 1 takes figure 1
					// only; an offset equal to the last boundary finds no next entry and takes
					// none.
					var index = figureIntervals.ToList().FindIndex(i => i == Shape.FigureOffset);
					if (index < 0)
					{
						throw new WkbFormatException("Shape is mapped to not existing figure.");
					}
					var from = Shape.FigureOffset;
					var toIndex = index + 1;
					var to = figureIntervals.Length > toIndex ? figureIntervals[toIndex] : from;
					Figures = figures.Skip(Shape.FigureOffset).Take(to - from).Select(f => new FigurePoints(f, points, pointIntervals)).ToList();
				}

				// A negative parent offset marks a root; any other value must index an existing
				// shape.
				if (Shape.ParentOffset >= 0)
				{
					if (Shape.ParentOffset > shapes.Count() - 1)
					{
						throw new WkbFormatException("Shape is mapped to not existing parent.");
					}
					Parent = shapes.ElementAt(Shape.ParentOffset);
				}
			}

			public ShapeRecord Shape { get; private set; }
			public OpenGisType Type => Shape.Type;
			public ShapeRecord Parent { get; private set; }
			public IEnumerable<FigurePoints> Figures { get; private set; }
		}

		/// <summary>
		/// Holds one figure together with the points it owns, sliced from the point table by the
		/// same boundary lookup ShapeNode uses for figures.
		/// </summary>
		private class FigurePoints
		{
			public FigurePoints(FigureRecord figure, IEnumerable<GeoPoint> points, int[] pointsIntervals)
			{
				if (figure == null)
				{
					throw new ArgumentNullException("figure");
				}

				if (points == null)
				{
					throw new ArgumentNullException("points");
				}

				if (pointsIntervals == null)
				{
					throw new ArgumentNullException("pointsIntervals");
				}

				Figure = figure;
				var from = figure.PointOffset;
				var index = pointsIntervals.ToList().FindIndex(i => i == from);
				if (index < 0)
				{
					throw new WkbFormatException("Figure is mapped to not existing point.");
				}

				var toIndex = index + 1;
				// With boundaries [0, 4, 9], a figure at offset 4 takes points 4 through 8; an
				// offset equal to the last boundary yields an empty slice.
				var to = pointsIntervals.Length > toIndex ? pointsIntervals[toIndex] : from;
				Points = points.Skip(Figure.PointOffset).Take(to - from).ToList();
			}

			public FigureRecord Figure { get; private set; }
			public IEnumerable<GeoPoint> Points { get; private set; }
		}

		/// <summary>
		/// Exposes the header byte as bit flags counted from bit 0 upward; the hemisphere bit
		/// counts only in version 2.
		/// </summary>
		private class HeaderFlags
		{
			private readonly byte value;
			private readonly Version version;

			public HeaderFlags(byte value, Version version)
			{
				this.value = value;
				this.version = version;
			}

			public bool HasZValues => HasBit(0);
			public bool HasMValues => HasBit(1);
			public bool IsValid => HasBit(2);
			public bool HasSinglePoint => HasBit(3);
			public bool HasSingleLine => HasBit(4);
			public bool IsLargerThanHemisphere => version == Version.V2 && HasBit(5);

			private bool HasBit(int shift)
			{
				// Tests one bit; for example, value 0x0C sets bits 2 and 3, so IsValid and
				// HasSinglePoint are true.
				return (this.value & (1 << shift)) != 0;
			}
		}

		private class FigureRecord
		{
			public int PointOffset { get; set; }

			public FigureAttributes Attributes { get; set; }

			/// <summary>
			/// Interprets the figure attribute byte by version. In version 1 the values 0, 1 and 2
			/// mean interior ring, stroke and exterior ring. In version 2 the values 0 to 3 mean
			/// point, line, arc and composite curve. Every property is false for any other
			/// combination.
			/// </summary>
			public class FigureAttributes
			{
				private readonly byte _rawValue;
				private readonly Version _version;

				public FigureAttributes(byte rawValue, Version version)
				{
					_rawValue = rawValue;
					_version = version;
				}

				public bool IsPolygonInteriorRing => _version == Version.V1 && _rawValue == 0;
				public bool IsStroke => _version == Version.V1 && _rawValue == 1;
				public bool IsPolygonExteriorRing => _version == Version.V1 && _rawValue == 2;
				public bool IsPoint => _version == Version.V2 && _rawValue == 0;
				public bool IsLine => _version == Version.V2 && _rawValue == 1;
				public bool IsArc => _version == Version.V2 && _rawValue == 2;
				public bool IsCompositeCurve => _version == Version.V2 && _rawValue == 3;
			}
		}

		/// <summary>
		/// Parent and figure offsets are indexes into the shape and figure tables, and a negative
		/// value means none.
		/// </summary>
		private class ShapeRecord
		{
			public int ParentOffset { get; set; }

			public int FigureOffset { get; set; }

			public OpenGisType Type { get; set; }
		}

		private static class Limits
		{
			/// <summary>
			/// The no-parent value given to the synthesized single shape.
			/// </summary>
			public const int Null = -1;
			public const int Min = 4120;
			public const int Max = 4999;
		}

		/// <summary>
		/// Numeric codes read from each shape's type byte; ParseShape handles 1 through 7.
		/// </summary>
		private enum OpenGisType
		{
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
			FullGlobe = 11
		}

		internal enum SpatialDataType
		{
			Geometry = 0,
			Geography = 1
		}

		private enum Version : byte
		{
			V1 = 1,
			V2 = 2
		}

		internal class WkbFormatException : Exception
		{
			public WkbFormatException() : this("Data structure is not correct")
			{
			}

			public WkbFormatException(string message) : base(message)
			{
			}
		}

		/// <summary>
		/// Holds the tables and derived boundary arrays for one ParseShape call.
		/// </summary>
		private sealed class DecodeContext
		{
			public IEnumerable<ShapeRecord> shapes;
			public IEnumerable<FigureRecord> figures;
			public IEnumerable<GeoPoint> points;
			public int[] figureIntervals;
			public int[] pointIntervals;
			public ShapeNode root;
		}

		private sealed class PolygonBuilder
		{
			public FigurePoints exteriorRing;
		}
	}
}

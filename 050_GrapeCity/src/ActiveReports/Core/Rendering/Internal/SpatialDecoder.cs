/*
 * Turns a serialized SQL Server spatial value (SqlGeometry or SqlGeography) held in a byte array
 * into a tree of GeoShape objects. Decode reads the buffer front to back with one shared offset,
 * in a fixed order: a leading Int32 checked for the null marker, a version byte, a header flag
 * byte, then the point, figure and shape tables. The readers must therefore run in that order.
 * DecodeInternal cuts the flat tables into ranges and wraps each shape record in a SpatialShape
 * that owns its figures and their points. It then finds the single root, and BuildShape recurses
 * from that root through child shapes by parent reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The decoder for SqlGeography and SqlGeometry structures.
    /// </summary>
    internal static class SpatialDecoder
    {
        //---------------------------------------------------------------------
        
        public static GeoShape Decode(SpatialDataType dataType, byte[] data)
        {
            // Null or empty input yields null rather than an exception, the same result as the
            // null-instance marker below.
            if (data == null || data.Length == 0)
                return null;

            // Single cursor passed by ref to every reader; each reader advances it by the bytes it
            // consumed, so the next reader starts exactly where the previous one stopped.
            var offset = 0;

            // Only IndexOutOfRangeException is translated here; it arises when GetNextByte indexes
            // past the end of a short buffer. SpatialDecoderExceptions raised by the readers pass
            // through unchanged.
            try
            {
                //--- Check if null instance
                if (GetNextInt32(data, ref offset) == SpatialLimits.Null)
                    return null;

                //--- Data structure version
                var version = GetNextSerializationVersion(data, ref offset);

                // The header byte fixes the layout of everything after it: the single-point and
                // single-line flags remove the count fields and the stored figure and shape
                // tables, and the Z and M flags add extra coordinate blocks.
                var attr = GetNextSpatialAttributes(data, ref offset, version);

                //--- Points
                var points = GetNextPoints(dataType, data, ref offset, attr).ToList();

                //--- Figures
                var figures = GetNextFigures(data, ref offset, attr, version).ToList();

                //--- Shapes
                var shapes = GetNextShapes(data, ref offset, attr).ToList();

                // The three tables are materialized with ToList before this call because
                // DecodeInternal enumerates them several times and SpatialShape indexes into them.
                var spatialData = DecodeInternal(shapes, figures, points);
                return spatialData;
            }
            catch (IndexOutOfRangeException)
            {
                // The default message of SpatialDecoderException is used; the exception does not
                // carry the offset at which reading failed.
                throw new SpatialDecoderException();
            }
        }

        //---------------------------------------------------------------------

        private static GeoShape DecodeInternal(IEnumerable<ShapeRecord> shapeContainers, IEnumerable<FigureRecord> figureContainers, IEnumerable<GeoPoint> pointContainers)
        {
            // Each shape's FigureOffset marks where its run of figures starts; a negative offset
            // means the shape owns no figures, so it contributes no boundary.
            var intervalsFromShapes = shapeContainers.Where(e => e.FigureOffset >= 0).Select(e => e.FigureOffset);
            var intervalsFromFigures = figureContainers.Where(e => e.PointOffset >= 0).Select(e => e.PointOffset);

            // Boundaries are the distinct sorted start offsets plus 0 and the table length, so
            // each range runs from one boundary to the next. Example: five figures and shape
            // offsets -1, 0, 2 give {0, 2, 5}; the shape at 0 gets figures 0–1 and the shape at 2
            // gets figures 2–4.
            var figureIntervals = intervalsFromShapes.Concat(new List<int> { 0, figureContainers.Count() }).Distinct().OrderBy(e => e).ToArray();
            // Same scheme one level down, for figures over points: figure offsets 0 and 4 with six
            // points give {0, 4, 6}, so the two figures own points 0–3 and 4–5.
            var pointIntervals = intervalsFromFigures.Concat(new List<int> { 0, pointContainers.Count() }).Distinct().OrderBy(e => e).ToArray();

            // Every SpatialShape receives the same record list, so its Parent is the very
            // ShapeRecord instance held by another SpatialShape; BuildShape relies on that
            // reference equality to find children.
            var builders = shapeContainers.Select(e => new SpatialShape(e, shapeContainers, figureContainers, pointContainers, figureIntervals, pointIntervals)).ToList();
            // A root is a shape whose ParentOffset is negative; exactly one is required, and zero
            // or several roots reject the data.
            var roots = builders.Where(e => e.Parent == null).ToList();
            if (roots.Count == 0 || roots.Count > 1)
                throw new SpatialDecoderException();

            var root = roots.First();

            // The root is excluded from the candidates so it can never be matched as its own
            // child.
            return BuildShape(root, builders.Where(e => e != root));
        }

        //---------------------------------------------------------------------

        private static GeoShape BuildShape(SpatialShape shape, IEnumerable<SpatialShape> otherShapes)
        {
            // Dispatches on the type byte of the shape record; simple types read their own
            // figures, and collection types recurse into child shapes.
            switch (shape.Type)
            {
                case OpenGisType.Point:
                    {
                        // Figures is null when the shape had a negative FigureOffset; such a point
                        // becomes the origin (0, 0) instead of failing.
                        var figure = shape.Figures?.FirstOrDefault();
                        if (figure == null)
                            return new GeoPoint(0d, 0d);
                        return figure.Points.First();
                    }
                case OpenGisType.LineString:
                    {
                        var figure = shape.Figures?.FirstOrDefault();
                        if (figure == null)
                            return new GeoLineString(Enumerable.Empty<GeoPoint>());
                        // The line string takes the points of its first figure only; any further
                        // figures in the shape's range are not used.
                        return new GeoLineString(figure.Points);
                    }
                case OpenGisType.Polygon:
                    {
                        if (shape.Figures == null)
                            return new GeoPolygon(Enumerable.Empty<GeoLinearRing>());
                        // The exterior ring is found by its figure attribute rather than by
                        // position; every other figure becomes an interior ring, in table order,
                        // after it.
                        var exteriorRing = shape.Figures.FirstOrDefault(e => e.Figure.Attributes.IsPolygonExteriorRing);
                        if (exteriorRing == null)
                            throw new SpatialDecoderException("Missing exterior ring for polygon.");
                        var interiorRings = shape.Figures.Where(e => e != exteriorRing).Select(e => new GeoLinearRing(e.Points));
                        var rings = new List<GeoLinearRing>(1) { new GeoLinearRing(exteriorRing.Points) }.Concat(interiorRings);
                        return new GeoPolygon(rings);
                    }
                case OpenGisType.MultiPoint:
                    {
                        if (otherShapes == null)
                            return new GeoMultiPoint(Enumerable.Empty<GeoPoint>());

                        // Children are the shapes whose Parent is this record; each is built
                        // recursively with itself removed from the candidates, and any child that
                        // does not build into a GeoPoint is dropped by the as-cast and the null
                        // filter.
                        return new GeoMultiPoint(otherShapes.Where(e => e.Parent == shape.Shape).Select(element => BuildShape(element, otherShapes.Where(e => e != element)) as GeoPoint).Where(e => e != null).ToList());
                    }
                case OpenGisType.MultiLineString:
                    {
                        if (otherShapes == null)
                            return new GeoMultiLineString(Enumerable.Empty<GeoLineString>());

                        // Same child search as MultiPoint, keeping only children that build into a
                        // GeoLineString.
                        return new GeoMultiLineString(otherShapes.Where(e => e.Parent == shape.Shape).Select(element => BuildShape(element, otherShapes.Where(e => e != element)) as GeoLineString).Where(e => e != null).ToList());
                    }
                case OpenGisType.MultiPolygon:
                    {
                        if (otherShapes == null)
                            return new GeoMultiPolygon(Enumerable.Empty<GeoPolygon>());

                        // Same child search, keeping only GeoPolygon children; a child polygon
                        // still needs an exterior ring, or the whole decode fails.
                        return new GeoMultiPolygon(otherShapes.Where(e => e.Parent == shape.Shape).Select(element => BuildShape(element, otherShapes.Where(e => e != element)) as GeoPolygon).Where(e => e != null).ToList());
                    }
                case OpenGisType.GeometryCollection:
                    {
                        if (otherShapes == null)
                            return new GeoGeometryCollection(Enumerable.Empty<GeoShape>());

                        // Unlike the typed collections, any non-null child is kept, including
                        // nested collections, which recurse further.
                        return new GeoGeometryCollection(otherShapes.Where(e => e.Parent == shape.Shape).Select(element => BuildShape(element, otherShapes.Where(e => e != element))).Where(e => e != null).ToList());
                    }
                default:
                    // CircularString, CompoundCurve, CurvePolygon, FullGlobe and any type byte
                    // outside the enum end here.
                    throw new SpatialDecoderException($"Type '{shape.Type}' is not supported.");
            }
        }

        //---------------------------------------------------------------------

        private static int GetNextInt32(byte[] data, ref int offset)
        {
            // All Int32 reads in the decoder go through this one method.
            var value = GetNextInt32Inner(data, ref offset);
            return value;
        }

        //---------------------------------------------------------------------

        private static Version GetNextSerializationVersion(byte[] data, ref int offset)
        {
            // Any nonzero byte is accepted and cast to Version; only zero is rejected here.
            var value = GetNextByte(data, ref offset);
            if (value > 0) return (Version)value;
            throw new SpatialDecoderException("Incorrect version value");
        }

        //---------------------------------------------------------------------

        private static SpatialHeader GetNextSpatialAttributes(byte[] data, ref int offset, Version version)
        {
            // Consumes exactly one byte; the individual flags are evaluated only when the
            // SpatialHeader properties are read.
            var attributes = new SpatialHeader(GetNextByte(data, ref offset), version);

            var ___ = attributes.IsValid;

            return attributes;
        }

        //---------------------------------------------------------------------

        private static IEnumerable<GeoPoint> GetNextPoints(SpatialDataType storageType, byte[] data, ref int offset, SpatialHeader attr)
        {
            // Single-point and single-line values carry no count field and hold one and two
            // points; otherwise the count is an Int32 read here. The negative check runs before
            // the arrays are allocated.
            var pointSize = attr.HasSinglePoint ? 1 : attr.HasSingleLine ? 2 : GetNextInt32(data, ref offset);
            if (pointSize < 0)
                throw new SpatialDecoderException("Incorrect number of points.");

            var xValues = new double[pointSize];
            var yValues = new double[pointSize];
            // Each point is a pair of 8-byte doubles, so n points occupy 16·n bytes in this block.
            for (var i = 0; i < pointSize; i++)
            {
                if (storageType == SpatialDataType.Geometry)
                {
                    xValues[i] = GetNextDouble(data, ref offset);
                    yValues[i] = GetNextDouble(data, ref offset);
                }
                else
                {
                    // Geography stores the pair in the opposite order, so the first double goes to
                    // y and the second to x.
                    yValues[i] = GetNextDouble(data, ref offset);
                    xValues[i] = GetNextDouble(data, ref offset);
                }
            }

            var zValues = new double[pointSize];
            var mValues = new double[pointSize];

            // Z values follow as a separate block after all coordinate pairs, one double per
            // point, and M values follow after that; the blocks must be read in this order to keep
            // the offset aligned.
            if (attr.HasZValues)
                for (var i = 0; i < pointSize; i++)
                    zValues[i] = GetNextDouble(data, ref offset);

            if (attr.HasMValues)
                for (var i = 0; i < pointSize; i++)
                    mValues[i] = GetNextDouble(data, ref offset);

            return xValues.Select((e, i) =>
            {
                var x = e;
                var y = yValues[i];
                // A stored NaN is treated as absent, so the point gets null for that ordinate;
                // without the flag the zero-filled arrays are not used.
                var z = attr.HasZValues && !double.IsNaN(zValues[i]) ? (double?)zValues[i] : null;
                var m = attr.HasMValues && !double.IsNaN(mValues[i]) ? (double?)mValues[i] : null;
                return new GeoPoint(x, y, z, m);
            }).ToList();
        }

        //---------------------------------------------------------------------

        private static IEnumerable<FigureRecord> GetNextFigures(byte[] data, ref int offset, SpatialHeader attr, Version version)
        {
            // In the single-point and single-line layouts no figure table is stored, so one figure
            // starting at point 0 is synthesized; raw attribute 1 reads as a stroke under V1 and a
            // line under V2.
            if (attr.HasSinglePoint || attr.HasSingleLine)
                return new List<FigureRecord> { new FigureRecord { Attributes = new FigureRecord.FigureAttributes(1, version), PointOffset = 0 } };

            // Figure count as an Int32; each figure after it takes 5 bytes.
            var figureSize = GetNextInt32(data, ref offset);
            if (figureSize < 0)
                throw new SpatialDecoderException("Incorrect figures count.");

            var figureContainers = new List<FigureRecord>();

            for (var i = 0; i < figureSize; i++)
                figureContainers.Add(GetNextFigure(data, ref offset, version));

            return figureContainers;
        }

        //---------------------------------------------------------------------

        private static FigureRecord GetNextFigure(byte[] data, ref int offset, Version version)
        {
            // Object initializers run in source order, so the attribute byte is read before the
            // Int32 point offset, matching the byte layout; swapping the two lines would misread
            // every figure.
            return new FigureRecord
            {
                Attributes = new FigureRecord.FigureAttributes(GetNextByte(data, ref offset), version),
                PointOffset = GetNextInt32(data, ref offset)
            };
        }

        //---------------------------------------------------------------------

        private static IEnumerable<ShapeRecord> GetNextShapes(byte[] data, ref int offset, SpatialHeader attr)
        {
            // Matches the synthesized figure: one root shape with no parent, owning figure 0,
            // typed by whichever single flag is set.
            if (attr.HasSinglePoint || attr.HasSingleLine)
            {
                return new List<ShapeRecord>
                {
                    new ShapeRecord
                    {
                        FigureOffset = 0,
                        ParentOffset = -1,
                        Type = attr.HasSinglePoint ? OpenGisType.Point : OpenGisType.LineString
                    }
                };
            }

            // Shape count as an Int32; each shape after it takes 9 bytes.
            var shapeSize = GetNextInt32(data, ref offset);
            if (shapeSize < 0)
                throw new SpatialDecoderException("Incorrect shapes count.");

            var shapeContainers = new List<ShapeRecord>();

            for (var i = 0; i < shapeSize; i++)
                shapeContainers.Add(GetNextShape(data, ref offset));

            return shapeContainers;
        }

        //---------------------------------------------------------------------

        private static ShapeRecord GetNextShape(byte[] data, ref int offset)
        {
            // Read order in the initializer is parent offset, then figure offset, then type byte,
            // 9 bytes per shape; the order must match the layout.
            return new ShapeRecord
            {
                ParentOffset = GetNextInt32(data, ref offset),
                FigureOffset = GetNextInt32(data, ref offset),
                Type = (OpenGisType)GetNextByte(data, ref offset),
            };
        }

        //---------------------------------------------------------------------

        private static byte GetNextByte(IList<byte> data, ref int offset)
        {
            // Indexing past the end throws IndexOutOfRangeException, which Decode turns into
            // SpatialDecoderException.
            return data[offset++];
        }

        //---------------------------------------------------------------------

        private static int GetNextInt32Inner(byte[] data, ref int offset)
        {
            // BitConverter reads four bytes starting at offset, in the machine's byte order.
            var value = BitConverter.ToInt32(data, offset);
            offset = offset + 4;
            return value;
        }

        //---------------------------------------------------------------------

        private static double GetNextDouble(byte[] data, ref int offset)
        {
            // Eight bytes per double, again in the machine's byte order.
            var value = BitConverter.ToDouble(data, offset);
            offset = offset + 8;
            return value;
        }

        //---------------------------------------------------------------------

        private class SpatialShape
        {
            private ShapeRecord shape;
            private ShapeRecord parent;
            private IEnumerable<SpatialFigure> figures;

            /// <summary>
            /// Resolves the shape's figure range from the shared boundaries, and its parent record
            /// by index; figureIntervals and pointIntervals must be the arrays DecodeInternal built
            /// from these same tables.
            /// </summary>
            public SpatialShape(ShapeRecord shape, IEnumerable<ShapeRecord> shapes, IEnumerable<FigureRecord> figures, IEnumerable<GeoPoint> points, int[] figureIntervals, int[] pointIntervals)
            {
                if (shape == null)
                    throw new ArgumentNullException(nameof(shape));
                if (shapes == null)
                    throw new ArgumentNullException(nameof(shapes));
                if (figures == null)
                    throw new ArgumentNullException(nameof(figures));
                if (points == null)
                    throw new ArgumentNullException(nameof(points));

                Shape = shape;

                if (Shape.FigureOffset >= 0)
                {
                    var from = Shape.FigureOffset;
                    // The offset must itself be a boundary; every non-negative shape offset is
                    // added to the boundaries, so this fails only when the arrays come from
                    // different tables.
                    var fromIndex = figureIntervals.ToList().FindIndex(a => a == @from);
                    if (fromIndex < 0)
                        throw new SpatialDecoderException("Shape is mapped to not existing figure.");

                    var toIndex = fromIndex + 1;
                    // With no next boundary the range is empty, and an offset beyond the figure
                    // count is the last boundary, so such a shape gets no figures rather than an
                    // error.
                    var to = figureIntervals.Length > toIndex ? figureIntervals[toIndex] : @from;

                    Figures = figures.Skip(Shape.FigureOffset).Take(to - @from).Select(figure => new SpatialFigure(figure, points, pointIntervals)).ToList();
                }

                if (Shape.ParentOffset >= 0)
                {
                    // Parent offsets are indexes into the shape table, so they must be below the
                    // shape count.
                    if (Shape.ParentOffset > shapes.Count() - 1)
                        throw new SpatialDecoderException("Shape is mapped to not existing parent.");

                    // ElementAt returns the record instance held in the list, which is what makes
                    // the Parent comparisons in BuildShape work.
                    Parent = shapes.ElementAt(Shape.ParentOffset);
                }
            }

            public ShapeRecord Shape
            {
                get => shape;
                private set => shape = value;
            }

            public OpenGisType Type => Shape.Type;

            public ShapeRecord Parent
            {
                get => parent;
                private set => parent = value;
            }

            /// <summary>
            /// Null when the shape has a negative figure offset, a case BuildShape checks for.
            /// </summary>
            public IEnumerable<SpatialFigure> Figures
            {
                get => figures;
                private set => figures = value;
            }
        }

        //---------------------------------------------------------------------

        private class SpatialFigure
        {
            private FigureRecord figure;
            private IEnumerable<GeoPoint> points;

            /// <summary>
            /// Figure counterpart of SpatialShape: slices the shared point list to the run between
            /// this figure's point offset and the next boundary.
            /// </summary>
            public SpatialFigure(FigureRecord figure, IEnumerable<GeoPoint> points, int[] pointsIntervals)
            {
                if (figure == null)
                    throw new ArgumentNullException(nameof(figure));
                if (points == null)
                    throw new ArgumentNullException(nameof(points));
                if (pointsIntervals == null)
                    throw new ArgumentNullException(nameof(pointsIntervals));

                Figure = figure;

                var from = figure.PointOffset;
                // Negative point offsets are never among the boundaries, so such a figure fails
                // this lookup and the data is rejected.
                var fromIndex = pointsIntervals.ToList().FindIndex(a => a == from);
                if (fromIndex < 0)
                    throw new SpatialDecoderException("Figure is mapped to not existing point.");

                var toIndex = fromIndex + 1;
                var to = pointsIntervals.Length > toIndex ? pointsIntervals[toIndex] : from;

                // Example: boundaries {0, 4, 6} and a point offset of 4 give to = 6, so points 4
                // and 5 are taken.
                Points = points.Skip(Figure.PointOffset).Take(to - from).ToList();
            }

            public FigureRecord Figure
            {
                get => figure;
                private set => figure = value;
            }

            public IEnumerable<GeoPoint> Points
            {
                get => points;
                private set => points = value;
            }
        }

        //---------------------------------------------------------------------

        private class ShapeRecord
        {
            /// <summary>
            /// Index of the parent shape in the shape table; negative marks the root.
            /// </summary>
            private int parentOffset;
            /// <summary>
            /// Start index into the figure table; negative when the shape owns no figures.
            /// </summary>
            private int figureOffset;
            private OpenGisType type;

            public int ParentOffset
            {
                get => parentOffset;
                set => parentOffset = value;
            }

            public int FigureOffset
            {
                get => figureOffset;
                set => figureOffset = value;
            }

            public OpenGisType Type
            {
                get => type;
                set => type = value;
            }
        }

        //---------------------------------------------------------------------

        private class FigureRecord
        {
            /// <summary>
            /// Start index of this figure's points in the point table.
            /// </summary>
            private int pointOffset;
            private FigureAttributes attributes;

            public int PointOffset
            {
                get => pointOffset;
                set => pointOffset = value;
            }

            public FigureAttributes Attributes
            {
                get => attributes;
                set => attributes = value;
            }

            //---------------------------------------------------------------------

            public class FigureAttributes
            {
                /// <summary>
                /// The same raw byte means different things per version: V1 uses 0, 1, 2 for
                /// interior ring, stroke and exterior ring, V2 uses 0 to 3 for point, line, arc and
                /// composite curve, so every V1 property is false under V2 and the reverse.
                /// </summary>
                private readonly byte _rawValue;
                private readonly Version _version;

                /// <summary>Initializes a new instance of the <see cref="FigureAttributes" /> class.</summary>
                /// <param name="rawValue">The raw value.</param>
                public FigureAttributes(byte rawValue, Version version)
                {
                    _rawValue = rawValue;
                    _version = version;
                }

                /// <summary>Gets a value indicating whether this instance is polygon interior ring.</summary>
                /// <value><c>true</c> if this instance is polygon interior ring; otherwise, <c>false</c>.</value>
                public bool IsPolygonInteriorRing =>
                    _version == Version.V1
                    && _rawValue == 0;

                /// <summary>Gets a value indicating whether this instance is stroke.</summary>
                /// <value><c>true</c> if this instance is stroke; otherwise, <c>false</c>.</value>
                public bool IsStroke =>
                    _version == Version.V1
                    && _rawValue == 1;

                /// <summary>Gets a value indicating whether this instance is polygon exterior ring.</summary>
                /// <value><c>true</c> if this instance is polygon exterior ring; otherwise, <c>false</c>.</value>
                public bool IsPolygonExteriorRing =>
                    _version == Version.V1
                    && _rawValue == 2;

                /// <summary>Gets a value indicating whether this instance is point type.</summary>
                /// <value><c>true</c> if this instance is point; otherwise, <c>false</c>.</value>
                public bool IsPoint =>
                    _version == Version.V2
                    && _rawValue == 0;

                /// <summary>Gets a value indicating whether this instance is line stroke.</summary>
                /// <value><c>true</c> if this instance is line; otherwise, <c>false</c>.</value>
                public bool IsLine =>
                    _version == Version.V2
                    && _rawValue == 1;


                /// <summary>Gets a value indicating whether this instance is arc stroke.</summary>
                /// <value><c>true</c> if this instance is arc; otherwise, <c>false</c>.</value>
                public bool IsArc =>
                    _version == Version.V2
                    && _rawValue == 2;

                /// <summary>Gets a value indicating whether this instance is composite curve stroke.</summary>
                /// <value><c>true</c> if this instance is composite curve; otherwise, <c>false</c>.</value>
                public bool IsCompositeCurve =>
                    _version == Version.V2
                    && _rawValue == 3;
            }
        }

        //---------------------------------------------------------------------

        private class SpatialHeader
        {
            /// <summary>
            /// Header flag byte; each property tests one bit of it.
            /// </summary>
            private readonly byte rawValue;
            private readonly Version version;

            public SpatialHeader(byte rawValue, Version version)
            {
                this.rawValue = rawValue;
                this.version = version;
            }

            /// <summary>
            /// Bit 0 Z, bit 1 M, bit 2 valid, bit 3 single point, bit 4 single line, bit 5 larger
            /// than hemisphere (V2 only). Example: raw 0x09 sets bits 0 and 3, meaning one point
            /// that carries a Z value.
            /// </summary>
            public bool HasZValues => GetInternalHasFlag(0);

            public bool HasMValues => GetInternalHasFlag(1);

            public bool IsValid => GetInternalHasFlag(2);

            public bool HasSinglePoint => GetInternalHasFlag(3);

            public bool HasSingleLine => GetInternalHasFlag(4);

            public bool IsLargerThanHemisphere => version == Version.V2 && GetInternalHasFlag(5);

            private bool GetInternalHasFlag(int position)
            {
                // Example: position 3 tests the mask 1 << 3 = 8.
                return (this.rawValue & (1 << position)) != 0;
            }
        }

        //---------------------------------------------------------------------

        private enum OpenGisType : int
        {
            /// <summary>
            /// Values match the type byte stored per shape and are cast directly from it;
            /// BuildShape builds only 1 to 7.
            /// </summary>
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

        //---------------------------------------------------------------------

        internal enum SpatialDataType : int
        {
            /// <summary>
            /// Selects the coordinate order in GetNextPoints: Geometry reads x then y, Geography
            /// reads y then x.
            /// </summary>
            Geometry = 0,
            Geography = 1
        }

        //---------------------------------------------------------------------

        private enum Version : byte
        {
            /// <summary>
            /// Byte-backed so the version byte can be cast directly.
            /// </summary>
            V1=1,
            V2 = 2
        }

        //---------------------------------------------------------------------

        [Serializable]
        internal class SpatialDecoderException : Exception
        {
            /// <summary>
            /// Default message, used for structural errors and for reads past the end of the
            /// buffer.
            /// </summary>
            public SpatialDecoderException() : this("Data structure is not correct")
            {
            }

            public SpatialDecoderException(string message) : base(message)
            {
            }

            /// <summary>
            /// Serialization constructor that goes with the Serializable attribute.
            /// </summary>
            protected SpatialDecoderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }

        //---------------------------------------------------------------------

        private static class SpatialLimits
        {
            /// <summary>
            /// Decode compares the leading Int32 against this value to detect a null instance.
            /// </summary>
            public const int Null = -1;
            public const int Min = 4120;
            public const int Max = 4999;
        }
    }
}

/*
 * Data model for the text-recognition result of a report image. ReportImageOcrResult holds pages,
 * styles, figures, tables and warnings. Pages hold lines and barcodes, and lines, styles and table
 * cells carry DocumentSpan offset-and-length pairs. Every region is reduced to an axis-aligned
 * Polygon box. The collections are get-only lists created empty, so outside code cannot replace
 * them, only add to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage
{
    public sealed class ReportImageOcrResult
    {
        public IList<DocumentPage> Pages { get; } = new List<DocumentPage>();
        public IList<DocumentStyle> Styles { get; } = new List<DocumentStyle>();
        public IList<DocumentFigure> Figures { get; } = new List<DocumentFigure>();
        public IList<DocumentTable> Tables { get; } = new List<DocumentTable>();
        public IList<DocumentWarning> Warnings { get; } = new List<DocumentWarning>();
    }

    public sealed class DocumentPage
    {
        public DocumentPage(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public IList<DocumentLine> Lines { get; } = new List<DocumentLine>();
        public IList<DocumentBarcode> Barcodes { get; } = new List<DocumentBarcode>();

        public float Width { get; }
        public float Height { get; }
    }

    public sealed class DocumentLine
    {
        public DocumentLine(string content, Polygon polygon)
        {
            Content = content;
            Polygon = polygon;
        }

        public IList<DocumentSpan> Spans { get; } = new List<DocumentSpan>();

        public string Content { get; }

        public Polygon Polygon { get; }
    }

    public sealed class DocumentBarcode
    {
        public DocumentBarcode(BarcodeKind kind, string value, Polygon polygon, float confidence, DocumentSpan span)
        {
            Kind = kind;
            Value = value;
            Polygon = polygon;
            Confidence = confidence;
            Span = span;
        }

        public string Value { get; }
        public float Confidence { get; }
        public BarcodeKind Kind { get; }
        public Polygon Polygon { get; }
        public DocumentSpan Span { get; }
    }

    /// <summary>
    /// Unknown is 0, so it is the value of an unset BarcodeKind.
    /// </summary>
    public enum BarcodeKind
    {
        Unknown = 0,
        QRCode,
        PDF417,
        UPCA,
        UPCE,
        Code39,
        Code128,
        EAN8,
        EAN13,
        DataBar,
        Code93,
        Codabar,
        DataBarExpanded,
        ITF,
        MicroQRCode,
        Aztec,
        DataMatrix,
        MaxiCode
    }

    /// <summary>
    /// A start offset and a length. Neither is checked here for range or sign.
    /// </summary>
    public sealed class DocumentSpan
    {
        public DocumentSpan(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }
        public int Length { get; }
    }

    /// <summary>
    /// Color and BackgroundColor are kept as the raw strings given, not parsed.
    /// </summary>
    public sealed class DocumentStyle
    {
        public DocumentStyle(string color, string backgroundColor, bool bold, bool italic, float confidence)
        {
            Bold = bold;
            Italic = italic;
            Color = color;
            BackgroundColor = backgroundColor;
            Confidence = confidence;
        }

        public bool Bold { get; }
        public bool Italic { get; }
        public string Color { get; }
        public string BackgroundColor { get; }
        public float Confidence { get; }
        public IList<DocumentSpan> Spans { get; } = new List<DocumentSpan>();
    }

    public sealed class DocumentFigure
    {
        public IList<Polygon> BoundingRegions { get; } = new List<Polygon>();
    }

    public sealed class DocumentTable
    {
        public IList<Polygon> BoundingRegions { get; } = new List<Polygon>();
        public IList<DocumentTableCell> Cells { get; } = new List<DocumentTableCell>();
    }

    public sealed class DocumentTableCell
    {
        /// <summary>
        /// A span of 0 or less is stored as 1, so every cell covers at least one row and one
        /// column. For example, rowSpan 0 and colSpan 3 give RowSpan 1 and ColumnSpan 3. The
        /// indexes are stored unchecked.
        /// </summary>
        public DocumentTableCell(int rowIndex, int colIndex, int rowSpan, int colSpan, string content, CellKind kind, IEnumerable<Polygon> boundingRegions)
        {
            RowIndex = rowIndex;
            ColumnIndex = colIndex;

            RowSpan = rowSpan <= 0 ? 1 : rowSpan;
            ColumnSpan = colSpan <= 0 ? 1 : colSpan;

            Content = content;
            Kind = kind;
            // Replaces the empty list from the property initializer with a copy of the given
            // regions, so later changes to the caller's sequence do not reach the cell. A null
            // sequence makes the List constructor throw ArgumentNullException.
            BoundingRegions = new List<Polygon>(boundingRegions);
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public int ColumnSpan { get; }
        public int RowSpan { get; }

        public string Content { get; }
        public CellKind Kind { get; }

        public IList<DocumentSpan> Spans { get; } = new List<DocumentSpan>();
        public IList<Polygon> BoundingRegions { get; } = new List<Polygon>();
    }

    /// <summary>
    /// Content is 0, so it is the default for an unset kind.
    /// </summary>
    public enum CellKind
    {
        Content,
        RowHeader,
        ColumnHeader,
        StubHead,
        Description,
    }

    public sealed class DocumentWarning
    {
        public DocumentWarning(string code, string message, string target)
        {
            Code = code;
            Message = message;
            Target = target;
        }

        public string Message { get; }
        public string Target { get; }
        public string Code { get; }
    }

    /// <summary>
    /// Axis-aligned box in X, Y, Width, Height form. Left, Right, Top and Bottom are computed from
    /// these four values on each read.
    /// </summary>
    public sealed class Polygon
    {
        public Polygon(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Collapses a flat list of coordinates, read in x,y pairs, into its bounding box. A null
        /// list, or one with fewer than 8 values, returns early and leaves all four properties at
        /// 0.
        /// </summary>
        public Polygon(IEnumerable<float> polygon)
        {
            if (polygon is null)
                return;
            var points = polygon.ToList() ?? new List<float> {0, 0, 0, 0, 0, 0, 0, 0};
            if (points.Count < 8)
                return;
            // The minimums start at float.MaxValue and the maximums at float.MinValue, so the
            // first point replaces all four.
            var polygonMinX = float.MaxValue;
            var polygonMinY = float.MaxValue;
            var polygonMaxX = float.MinValue;
            var polygonMaxY = float.MinValue;
            // For the values 1,2, 5,2, 5,7, 1,7 the loop finds x from 1 to 5 and y from 2 to 7.
            // That gives X 1, Y 2, Width 4 and Height 5, so Right is 5 and Bottom is 7.
            for (var i = 0; i < points.Count; i += 2)
            {
                var x = points[i];
                var y = points[i + 1];

                polygonMinX = Math.Min(polygonMinX, x);
                polygonMaxX = Math.Max(polygonMaxX, x);
                polygonMinY = Math.Min(polygonMinY, y);
                polygonMaxY = Math.Max(polygonMaxY, y);
            }

            X = polygonMinX;
            Y = polygonMinY;
            Width = polygonMaxX - polygonMinX;
            Height = polygonMaxY - polygonMinY;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }

        public float Left => X;
        public float Right => X + Width;
        public float Top => Y;
        public float Bottom => Y + Height;
    }
}

// Stand-in for the Azure AI Document Intelligence client library (not served): the analysis result's model, read from
// the service's JSON (only the members 039 reads).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Azure.AI.DocumentIntelligence
{
    internal static class Json
    {
        public static IReadOnlyList<T> List<T>(JsonElement e, string name, System.Func<JsonElement, T> read) =>
            e.TryGetProperty(name, out var items) && items.ValueKind == JsonValueKind.Array ? items.EnumerateArray().Select(read).ToList() : null;

        public static string String(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        public static float? Float(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : (float?)null;

        public static int? Int(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : (int?)null;

        public static IReadOnlyList<float> Polygon(JsonElement e) => List(e, "polygon", p => p.GetSingle());

        public static IReadOnlyList<DocumentSpan> Spans(JsonElement e) => List(e, "spans", s => new DocumentSpan(s));

        public static IReadOnlyList<BoundingRegion> Regions(JsonElement e) => List(e, "boundingRegions", r => new BoundingRegion(r));
    }

    public class AnalyzeResult
    {
        internal AnalyzeResult(JsonElement e)
        {
            Pages = Json.List(e, "pages", p => new DocumentPage(p));
            Styles = Json.List(e, "styles", s => new DocumentStyle(s));
            Figures = Json.List(e, "figures", f => new DocumentFigure(f));
            Tables = Json.List(e, "tables", t => new DocumentTable(t));
            Warnings = Json.List(e, "warnings", w => new DocumentIntelligenceWarning(w));
        }

        public IReadOnlyList<DocumentPage> Pages { get; }
        public IReadOnlyList<DocumentStyle> Styles { get; }
        public IReadOnlyList<DocumentFigure> Figures { get; }
        public IReadOnlyList<DocumentTable> Tables { get; }
        public IReadOnlyList<DocumentIntelligenceWarning> Warnings { get; }
    }

    public class DocumentPage
    {
        internal DocumentPage(JsonElement e)
        {
            PageNumber = Json.Int(e, "pageNumber") ?? 1;
            Width = Json.Float(e, "width");
            Height = Json.Float(e, "height");
            Lines = Json.List(e, "lines", l => new DocumentLine(l));
            Barcodes = Json.List(e, "barcodes", b => new DocumentBarcode(b));
            SelectionMarks = Json.List(e, "selectionMarks", m => new DocumentSelectionMark(m));
        }

        public int PageNumber { get; }
        public float? Width { get; }
        public float? Height { get; }
        public IReadOnlyList<DocumentLine> Lines { get; }
        public IReadOnlyList<DocumentBarcode> Barcodes { get; }
        public IReadOnlyList<DocumentSelectionMark> SelectionMarks { get; }
    }

    public class DocumentLine
    {
        internal DocumentLine(JsonElement e)
        {
            Content = Json.String(e, "content");
            Polygon = Json.Polygon(e);
            Spans = Json.Spans(e);
        }

        public string Content { get; }
        public IReadOnlyList<float> Polygon { get; }
        public IReadOnlyList<DocumentSpan> Spans { get; }
    }

    public class DocumentBarcode
    {
        internal DocumentBarcode(JsonElement e)
        {
            Kind = new DocumentBarcodeKind(Json.String(e, "kind"));
            Value = Json.String(e, "value");
            Polygon = Json.Polygon(e);
            Confidence = Json.Float(e, "confidence") ?? 0;
            Span = e.TryGetProperty("span", out var span) ? new DocumentSpan(span) : null;
        }

        public DocumentBarcodeKind Kind { get; }
        public string Value { get; }
        public IReadOnlyList<float> Polygon { get; }
        public float Confidence { get; }
        public DocumentSpan Span { get; }
    }

    public readonly struct DocumentBarcodeKind
    {
        private readonly string _value;
        public DocumentBarcodeKind(string value) => _value = value;
        public override string ToString() => _value;
    }

    public class DocumentSelectionMark
    {
        internal DocumentSelectionMark(JsonElement e)
        {
            Confidence = Json.Float(e, "confidence") ?? 0;
            Span = new DocumentSpan(e.GetProperty("span"));
        }

        public float Confidence { get; }
        public DocumentSpan Span { get; }
    }

    public class DocumentSpan
    {
        internal DocumentSpan(JsonElement e)
        {
            Offset = Json.Int(e, "offset") ?? 0;
            Length = Json.Int(e, "length") ?? 0;
        }

        public int Offset { get; }
        public int Length { get; }
    }

    public class DocumentStyle
    {
        internal DocumentStyle(JsonElement e)
        {
            Color = Json.String(e, "color");
            BackgroundColor = Json.String(e, "backgroundColor");
            FontWeight = Json.String(e, "fontWeight") is string weight ? new DocumentFontWeight(weight) : (DocumentFontWeight?)null;
            FontStyle = Json.String(e, "fontStyle") is string style ? new DocumentFontStyle(style) : (DocumentFontStyle?)null;
            Confidence = Json.Float(e, "confidence") ?? 0;
            Spans = Json.Spans(e);
        }

        public string Color { get; }
        public string BackgroundColor { get; }
        public DocumentFontWeight? FontWeight { get; }
        public DocumentFontStyle? FontStyle { get; }
        public float Confidence { get; }
        public IReadOnlyList<DocumentSpan> Spans { get; }
    }

    public readonly struct DocumentFontWeight : System.IEquatable<DocumentFontWeight>
    {
        private readonly string _value;
        public DocumentFontWeight(string value) => _value = value;
        public static DocumentFontWeight Bold { get; } = new DocumentFontWeight("bold");
        public bool Equals(DocumentFontWeight other) => string.Equals(_value, other._value, System.StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is DocumentFontWeight other && Equals(other);
        public override int GetHashCode() => _value?.ToLowerInvariant().GetHashCode() ?? 0;
        public static bool operator ==(DocumentFontWeight left, DocumentFontWeight right) => left.Equals(right);
        public static bool operator !=(DocumentFontWeight left, DocumentFontWeight right) => !left.Equals(right);
        public override string ToString() => _value;
    }

    public readonly struct DocumentFontStyle : System.IEquatable<DocumentFontStyle>
    {
        private readonly string _value;
        public DocumentFontStyle(string value) => _value = value;
        public static DocumentFontStyle Italic { get; } = new DocumentFontStyle("italic");
        public bool Equals(DocumentFontStyle other) => string.Equals(_value, other._value, System.StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is DocumentFontStyle other && Equals(other);
        public override int GetHashCode() => _value?.ToLowerInvariant().GetHashCode() ?? 0;
        public static bool operator ==(DocumentFontStyle left, DocumentFontStyle right) => left.Equals(right);
        public static bool operator !=(DocumentFontStyle left, DocumentFontStyle right) => !left.Equals(right);
        public override string ToString() => _value;
    }

    public class DocumentFigure
    {
        internal DocumentFigure(JsonElement e) => BoundingRegions = Json.Regions(e);

        public IReadOnlyList<BoundingRegion> BoundingRegions { get; }
    }

    public class BoundingRegion
    {
        internal BoundingRegion(JsonElement e)
        {
            PageNumber = Json.Int(e, "pageNumber") ?? 1;
            Polygon = Json.Polygon(e);
        }

        public int PageNumber { get; }
        public IReadOnlyList<float> Polygon { get; }
    }

    public class DocumentTable
    {
        internal DocumentTable(JsonElement e)
        {
            BoundingRegions = Json.Regions(e);
            Cells = Json.List(e, "cells", c => new DocumentTableCell(c));
        }

        public IReadOnlyList<BoundingRegion> BoundingRegions { get; }
        public IReadOnlyList<DocumentTableCell> Cells { get; }
    }

    public class DocumentTableCell
    {
        internal DocumentTableCell(JsonElement e)
        {
            RowIndex = Json.Int(e, "rowIndex") ?? 0;
            ColumnIndex = Json.Int(e, "columnIndex") ?? 0;
            RowSpan = Json.Int(e, "rowSpan");
            ColumnSpan = Json.Int(e, "columnSpan");
            Content = Json.String(e, "content");
            Kind = Json.String(e, "kind") is string kind ? new DocumentTableCellKind(kind) : (DocumentTableCellKind?)null;
            BoundingRegions = Json.Regions(e);
            Spans = Json.Spans(e) ?? new DocumentSpan[0];
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public int? RowSpan { get; }
        public int? ColumnSpan { get; }
        public string Content { get; }
        public DocumentTableCellKind? Kind { get; }
        public IReadOnlyList<BoundingRegion> BoundingRegions { get; }
        public IReadOnlyList<DocumentSpan> Spans { get; }
    }

    public readonly struct DocumentTableCellKind
    {
        private readonly string _value;
        public DocumentTableCellKind(string value) => _value = value;
        public override string ToString() => _value;
    }

    public class DocumentIntelligenceWarning
    {
        internal DocumentIntelligenceWarning(JsonElement e)
        {
            Code = Json.String(e, "code");
            Message = Json.String(e, "message");
            Target = Json.String(e, "target");
        }

        public string Code { get; }
        public string Message { get; }
        public string Target { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The report items' rendering: a page report's barcode item drawn as the item's renderer draws it
    /// (BarcodeUtils.RenderImpl with the item's settings and a drawing device per symbol).
    /// </summary>
    public class ItemsTests
    {
        [Fact]
        public void Barcode_Code39_DrawsTheBarsOfEachCharacterAndTheCaption()
        {
            var device = Render(new Item { Style = BarCodeStyle.Code39, Text = "123" });

            // "*123*": five characters of five bars each, all of the item's height.
            Assert.Equal(25, device.Bars.Count);
            Assert.All(device.Bars, bar => Assert.True(bar.Left >= 0 && bar.Right <= 2880.5f));
            Assert.Equal("123", device.Caption);
            Assert.True(device.Bars.All(bar => bar.Bottom <= 1440 - Device.LineHeight + 0.5f));
        }

        [Fact]
        public void Barcode_Ean13_AddsTheCheckDigitAndRefusesLetters()
        {
            var device = Render(new Item { Style = BarCodeStyle.EAN_13, Text = "400638133393", CheckDigit = true });
            Assert.Equal("4006381333931", device.Caption);
            // Two bars in each of the three guards, two in each of the 12 digits the bars encode.
            Assert.Equal(30, device.Bars.Count);

            var error = Assert.Throws<TargetInvocationException>(() => Render(new Item { Style = BarCodeStyle.EAN_13, Text = "40063813339A" }));
            Assert.Equal(BarCodeException.ErrorCodes.BadValue, Assert.IsType<BarCodeException>(error.InnerException).ErrorCode);
        }

        [Fact]
        public void Gs1CompositeOptions_ValueWithACommaReadsBackWhole()
        {
            var options = new GS1CompositeOptions(GS1CompositeType.CCA, "(10)AB,12");
            var read = new GS1CompositeOptions(options.ToString());
            Assert.Equal(GS1CompositeType.CCA, read.Type);
            Assert.Equal("(10)AB,12", read.Value);
        }

        [Fact]
        public void MapShapefile_NullRecordThenMultiPoint_ReadsThePoints()
        {
            // A shapefile of a null shape and a multipoint of (1,2) and (3,4): the points are plain X/Y pairs.
            var records = new MemoryStream();
            var w = new BinaryWriter(records);
            WriteBigEndian(w, 1); WriteBigEndian(w, 2); w.Write(0);
            WriteBigEndian(w, 2); WriteBigEndian(w, 36); w.Write(8);
            foreach (var d in new double[] { 1, 2, 3, 4 }) w.Write(d);
            w.Write(2);
            foreach (var d in new double[] { 1, 2, 3, 4 }) w.Write(d);
            var file = new MemoryStream();
            w = new BinaryWriter(file);
            WriteBigEndian(w, 9994);
            for (int i = 0; i < 5; i++) w.Write(0);
            WriteBigEndian(w, (100 + (int)records.Length) / 2); w.Write(1000); w.Write(8);
            foreach (var d in new double[] { 1, 2, 3, 4, 0, 0, 0, 0 }) w.Write(d);
            w.Write(records.ToArray());

            var shape = Assert.IsType<GeoMultiPoint>(Assert.Single(EsriDataDecoder.DecodeSpatial(file.ToArray())));
            Assert.Equal(new[] { "1,2", "3,4" }, shape.Points.Select(p => p.X + "," + p.Y));
        }

        [Fact]
        public void MapDbf_BlankNumericField_ReadsAsNull()
        {
            // A .dbf with one numeric field of width 8: a row with 100 and a row left blank (all spaces).
            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            w.Write((byte)3); w.Write(new byte[3]); w.Write(2); w.Write((short)65); w.Write((short)9); w.Write(new byte[20]);
            w.Write(Encoding.ASCII.GetBytes("POP")); w.Write(new byte[8]); w.Write((byte)'N'); w.Write(0); w.Write((byte)8); w.Write((byte)0); w.Write(new byte[14]);
            w.Write((byte)0x0D);
            w.Write(Encoding.ASCII.GetBytes(" " + "     100" + " " + "        "));
            w.Write((byte)0x1A);
            file.Position = 0;

            using (var reader = new DbfReader(file))
            {
                var rows = reader.ReadRecords().ToList();
                Assert.Equal(100m, rows[0][0]);
                Assert.Equal(DBNull.Value, rows[1][0]);
            }
        }

        [Fact]
        public void MapWkb_InTheOtherByteOrder_DecodesTwiceTheSameAndLeavesTheBytes()
        {
            // A point (1.5, -2) written in the byte order the host does not use.
            var wkb = WkCoder.ToByteArray(new GeoPoint(1.5, -2), BitConverter.IsLittleEndian ? WkCoder.WkbByteOrder.BigEndian : WkCoder.WkbByteOrder.LittleEndian);
            var copy = (byte[])wkb.Clone();

            var first = Assert.IsType<GeoPoint>(WkCoder.FromByteArray(wkb));
            Assert.Equal(copy, wkb);
            var second = Assert.IsType<GeoPoint>(WkCoder.FromByteArray(wkb));
            Assert.Equal(new[] { 1.5, -2 }, new[] { first.X, first.Y });
            Assert.Equal(new[] { 1.5, -2 }, new[] { second.X, second.Y });
        }

        private static void WriteBigEndian(BinaryWriter w, int value) => w.Write(Enumerable.Reverse(BitConverter.GetBytes(value)).ToArray());

        private static Device Render(Item item)
        {
            var device = new Device();
            var render = typeof(BarcodeUtils).GetMethod("RenderImpl", BindingFlags.NonPublic | BindingFlags.Static);
            render.Invoke(null, new object[] {
                new Func<RectangleF, IDrawingDevice>(bounds => device), new System.Action(() => device.TooSmall = true),
                item, new RectangleF(0, 0, 2880, 1440), item.Text, null });
            return device;
        }

        private sealed class Device : IDrawingDevice
        {
            public const float LineHeight = 200;
            public readonly List<RectangleF> Bars = new List<RectangleF>();
            public string Caption;
            public bool TooSmall;
            public SizeF MeasureString(string text) => new SizeF(text.Length * 100, LineHeight);
            public void FillRectangle(RectangleF bounds) => Bars.Add(bounds);
            public void FillPolygon(PointF[] bounds) => throw new NotSupportedException();
            public void DrawEllipse(PointF center, float rx, float ry, float width) => throw new NotSupportedException();
            public void DrawString(string text, RectangleF bounds) => Caption = text;
            public void Dispose() { }
        }

        private sealed class Item : IBarcodeReportItem, IAztecBarcode
        {
            public BarCodeStyle Style;
            public string Text;
            public bool CheckDigit;
            public Length Left => default;
            public Length Top => default;
            public Length Width => default;
            public Length Height => default;
            public Length QuietZoneLeft => default;
            public Length QuietZoneRight => default;
            public Length QuietZoneTop => default;
            public Length QuietZoneBottom => default;
            public Length NarrowBarWidth => default;
            public Length BarHeight => default;
            public Length SupplementBarHeight => default;
            public Length SupplementSpacing => default;
            public float NWRatio => 2;
            public object Value => Text;
            public string FormattedValue => Text;
            public object SupplementValue => default;
            public string FormattedSupplementValue => default;
            public string InvalidBarcodeText => default;
            public bool CheckSum => CheckDigit;
            public bool Code49Grouping => default;
            public bool QRCodeConnection => default;
            public int RssExpandedStackedRowCount => default;
            public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize => default;
            public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode => default;
            public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize => default;
            public DataMatrixEccMode DataMatrixEccMode => default;
            public byte DataMatrixFileIdentifier => default;
            public int DataMatrixStructureNumber => default;
            public bool DataMatrixStructuredAppend => default;
            public Encoding DataMatrixEncoding => default;
            public int Ean128Fnc1Dpi => default;
            public int Pdf417OptionsColumns => default;
            public int Pdf417OptionsRows => default;
            public int QRCodeConnectionNumber => default;
            public int QRCodeVersion => default;
            public Encoding QRCodeEncoding => default;
            public int Ean128Fnc1ModuleSize => default;
            public int Ean128Fnc1BarAdjust => default;
            public int Code49GroupNumber => default;
            public bool CaptionGrouping => default;
            public BarCodeCaptionPosition CaptionLocation => BarCodeCaptionPosition.Below;
            public BarCodeStyle Symbology => Style;
            public Rotation Rotation => default;
            public BarCodeCaptionPosition SupplementCaptionLocation => default;
            public Pdf417Type Pdf417OptionsType => default;
            public ErrorCorrectionLevel Pdf417ErrorCorrectionLevel => default;
            public IStyle StyleEvaluator => default;
            public StringAlignmentEx CaptionAlignment => default;
            public FontInfo FontInfo => default;
            public QRCodeErrorLevel QRCodeErrorLevel => default;
            public Model QRCodeModel => default;
            public Mask QRCodeMask => default;
            public MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode => default;
            public MicroPDF417SymbolVersion MicroPDF417Version => default;
            public int MicroPDF417SegmentIndex => default;
            public int MicroPDF417SegmentCount => default;
            public int MicroPDF417FileID => default;
            public GS1CompositeType GS1CompositeType => default;
            public object GS1CompositeValue => default;
            public string FormattedGS1CompositeValue => default;
            public MicroQRCodeErrorLevel MicroQrErrorLevel => default;
            public MicroQRCodeMask MicroQrMask => default;
            public MicroQRVersion MicroQrVersion => default;
            public int MicroQrEncoding => default;
            public MaxiCodeMode MaxiCodeMode => default;
            public int AztecErrorCorrection => 0;
            public int AztecLayers => 0;
            public Encoding AztecEncoding => null;
        }

        [Fact]
        public void Pdf417Options_AColumnCountOutOfRangeIsRefusedAndTheOldOneKept()
        {
            var options = new PDF417Options { Column = 5 };

            var error = Assert.Throws<BarCodeException>(() => options.Column = 50);

            Assert.Equal(BarCodeException.ErrorCodes.PDF417Col, error.ErrorCode);
            Assert.Equal(5, options.Column);
        }
    }
}

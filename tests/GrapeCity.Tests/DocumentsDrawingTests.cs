using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Imaging;
using Xunit;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;

namespace GrapeCity.Tests
{
    /// <summary>
    /// Fonts resolved from the machine's installed fonts and text measured as the report engine does it
    /// (FontsFactory, TextMetricsProvider), through the document library stand-in.
    /// </summary>
    public class DocumentsDrawingTests
    {
        // Installed by the fonts-dejavu-core package.
        private const string Family = "DejaVu Sans";

        [Fact]
        public void FontsFactory_ResolvesTheInstalledFaceOfTheAskedWeight()
        {
            var regular = FontsFactory.Instance.GetFonts(new FontInfo(Family, 10)).First();
            var bold = FontsFactory.Instance.GetFonts(new FontInfo(Family, 10, FontStyle.Normal, FontWeight.Bold, FontDecoration.None)).First();

            Assert.Equal(Family, regular.FontFamilyName);
            Assert.False(regular.FontBold);
            Assert.Equal(Family, bold.FontFamilyName);
            Assert.True(bold.FontBold);
        }

        [Fact]
        public void FontsFactory_FallsBackToAnInstalledFamilyForAMissingOne()
        {
            var fonts = FontsFactory.Instance.GetFonts(new FontInfo("No Such Family", 10));

            Assert.NotEqual(0, fonts.Count);
            Assert.NotNull(fonts.First().FontFamilyName);
        }

        [Fact]
        public void TextMetricsProvider_MeasuresWrapsAndFitsAString()
        {
            var font = new FontInfo(Family, 10);
            var format = new StringFormatEx { WrapMode = WrapMode.WordWrap };
            var measurer = TextMetricsProvider.Default;

            var oneLine = measurer.MeasureString(font, "Hello world", format, float.MaxValue, float.MaxValue);
            var wrapped = measurer.MeasureString(font, "Hello world", format, oneLine.Width * 0.7f, float.MaxValue);
            var cut = measurer.MeasureString(font, "Hello world", format, oneLine.Width * 0.7f, oneLine.Height * 1.5f);

            // 10 pt text in twips: a line is a little taller than the 200-twip em, "Hello world" about five ems wide.
            Assert.Equal(1, oneLine.LinesFilled);
            Assert.InRange(oneLine.Height, 200f, 300f);
            Assert.InRange(oneLine.Width, 800f, 1500f);
            Assert.True(oneLine.Fitted);
            Assert.Equal(2, wrapped.LinesFilled);
            Assert.Equal(2 * oneLine.Height, wrapped.Height, 1);
            Assert.True(wrapped.Width < oneLine.Width);
            Assert.Equal(1, cut.LinesFilled);
            Assert.Equal("Hello ".Length, cut.CharsFitted);
            Assert.False(cut.Fitted);
        }

        [Fact]
        public void TextMetricsProvider_CountsLineBreaksAndStopsAtAnEmptyLine()
        {
            var font = new FontInfo(Family, 10);
            var format = new StringFormatEx { WrapMode = WrapMode.WordWrap };
            var all = TextMetricsProvider.Default.MeasureString(font, "Hello\n\nworld", format, float.MaxValue, float.MaxValue);
            var first = TextMetricsProvider.Default.MeasureString(font, "Hello\n\nworld", format, float.MaxValue, all.Height / 3 * 1.5f);

            Assert.Equal(3, all.LinesFilled);
            Assert.Equal(1, first.LinesFilled);
            Assert.Equal("Hello\n".Length, first.CharsFitted);
        }

        [Fact]
        public void TextMetricsProvider_MeasuresBoldWiderThanRegular()
        {
            var regular = TextMetricsProvider.Default.MeasureString(new FontInfo(Family, 10), "Hello world", null, float.MaxValue, float.MaxValue);
            var bold = TextMetricsProvider.Default.MeasureString(new FontInfo(Family, 10, FontStyle.Normal, FontWeight.Bold, FontDecoration.None), "Hello world", null, float.MaxValue, float.MaxValue);

            Assert.True(bold.Width > regular.Width);
        }

        [Theory]
        [InlineData(StringAlignmentEx.Near)]
        [InlineData(StringAlignmentEx.Far)]
        public void GraphicsCanvas_DrawsAStringOnABitmapWhereItsAlignmentPutsIt(StringAlignmentEx alignment)
        {
            // 400 x 60 pixels at 96 dpi; the canvas works in twips (15 to a pixel).
            using (var bitmap = new GcBitmap(400, 60, true, 96, 96))
            {
                using (var graphics = bitmap.CreateGraphics(Color.White))
                {
                    IDrawingCanvas canvas = new GraphicsCanvas(graphics, FontsFactory.Instance);
                    canvas.DrawString("Hello", new FontInfo(Family, 20), canvas.CreateSolidBrush(Color.Black),
                        new RectangleF(0, 0, 400 * 15, 60 * 15), new StringFormatEx { Alignment = alignment });
                }

                var inked = Enumerable.Range(0, 400).Where(x => Enumerable.Range(0, 60).Any(y => bitmap.GetPixel(x, y).R < 128)).ToList();
                Assert.NotEmpty(inked);
                if (alignment == StringAlignmentEx.Near)
                    Assert.True(inked.Max() < 200);
                else
                    Assert.True(inked.Min() > 200);
            }
        }

        [Fact]
        public void MetafileAnsiTextRecordReadsItsTextAndEndsAtTheRecordEnd()
        {
            var type = typeof(GrapeCity.ActiveReports.SectionReport).Assembly.GetType("GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records.ExtTextOutRecord", true);
            var constructor = type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Single();
            var stream = new System.IO.MemoryStream();
            var writer = new System.IO.BinaryWriter(stream);
            // The record after its type and size: no bounds, graphics mode, scales, then the text object with the
            // string at offset 76 (one byte a character) and the spacing at offset 80.
            foreach (var value in new[] { 0, 0, 0, 0, 1, 0, 0, 10, 20, 4, 76, 0, 0, 0, 0, 0, 80 })
                writer.Write(value);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("Abcd"));
            foreach (var value in new[] { 8, 8, 8, 8 })
                writer.Write(value);
            stream.Position = 0;
            var reader = new System.IO.BinaryReader(stream);

            var record = constructor.Invoke(new object[] { reader, System.Enum.Parse(constructor.GetParameters()[1].ParameterType, "ExtTextOutA"), 96 });

            Assert.Equal("Abcd", type.GetProperty("TextToRender").GetValue(record));
            Assert.Equal(88, stream.Position);
        }

        /// <summary>
        /// A picture whose EXIF orientation says it was stored transverse (mirrored and turned) is turned upright as
        /// the report's image converter does it: its sides are swapped and its top left corner ends at the right,
        /// half way down. A 20 x 30 picture marked at its top left corner.
        /// </summary>
        [Fact]
        public void FixRotation_TurnsATransversePictureUpright()
        {
            var bitmap = new GcBitmap(20, 30, true, 96, 96);
            using (var graphics = bitmap.CreateGraphics(Color.White))
                graphics.FillRectangle(new RectangleF(0, 0, 10, 10), Color.Red);
            bitmap.ExifProfile = new GrapeCity.Documents.Imaging.Exif.ExifProfile { Orientation = GrapeCity.Documents.Imaging.Exif.ExifOrientation.RightBottom };
            var type = typeof(GrapeCity.ActiveReports.SectionReport).Assembly.GetType("GrapeCity.ActiveReports.Internal.BitmapRotationHelper", true);

            using (var upright = (GcBitmap)type.GetMethod("FixRotation", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { bitmap }))
            {
                Assert.Equal(30, upright.PixelWidth);
                Assert.Equal(20, upright.PixelHeight);
                Assert.Equal(Color.Red.ToArgb(), upright.GetPixel(25, 15).ToArgb());
            }
        }
    }
}

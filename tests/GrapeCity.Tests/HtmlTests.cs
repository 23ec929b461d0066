using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.Enterprise.Data.Expressions;
using Xunit;
using FontWeight = GrapeCity.ActiveReports.Drawing.FontWeight;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The HTML box layout of the rich text: a fragment goes through the library's own factory
    /// (ContainingBlockFactory: HtmlParser, the CSS cascade, the boxes) and is measured with the
    /// library's text metrics; the text boxes carry the texts and the cascaded styles.
    /// </summary>
    public class HtmlTests
    {
        private static readonly Assembly Library = typeof(TextMetricsProvider).Assembly;

        [Fact]
        public void AParagraphLaysOutIntoTextBoxesWithTheBoldStyle()
        {
            var block = Create("<html><body><p>a <b>b</b></p></body></html>");

            var size = block.Measure(new SizeF(5000, 5000));

            var texts = Leaves(block).Where(b => b.GetType().Name == "InlineText").ToList();
            Assert.Equal(new[] { "a ", "b" }, texts.Select(t => (string)Get(t, "Text")).ToArray());
            Assert.Equal("normal", Style(texts[0], "font-weight"));
            Assert.Equal("bold", Style(texts[1], "font-weight"));
            Assert.True(size.Height > 0 && size.Width > 0);
        }

        [Fact]
        public void AuthorStylesBeatTheUserAgentSheetAndInheritDown()
        {
            var block = Create("<html><head><style>p { color: red } .big { font-size: 20px }</style></head>" +
                "<body><p class='big'>x <span style='color: #00ff00'>y</span></p></body></html>");

            block.Measure(new SizeF(5000, 5000));

            var texts = Leaves(block).Where(b => b.GetType().Name == "InlineText").ToList();
            Assert.Equal("red", Style(texts[0], "color"));
            Assert.Equal("#00ff00", Style(texts[1], "color"));
            Assert.Equal("20px", Style(texts[1], "font-size"));
        }

        [Fact]
        public void ATableCellWithTheNowrapAttributeKeepsItsTextFromWrapping()
        {
            var block = Create("<html><body><table><tr><td nowrap='nowrap'>a b</td></tr></table></body></html>");

            block.Measure(new SizeF(5000, 5000));

            var text = Leaves(block).First(b => b.GetType().Name == "InlineText");
            Assert.Equal("nowrap", Style(text, "white-space"));
        }

        [Fact]
        public void ATableCellWithPreformattedTextIsAsWideAsItsLine()
        {
            var block = Create("<html><body><table><tr><td style='white-space: pre'>a line that must not wrap</td></tr></table></body></html>");

            block.Measure(new SizeF(5000, 5000));

            var cell = Boxes(block).First(b => b.GetType().Name == "TableCell2");
            var text = Leaves(block).First(b => b.GetType().Name == "InlineText");
            Assert.True(((SizeF)Get(cell, "Size")).Width >= ((SizeF)Get(text, "Size")).Width);
        }

        [Fact]
        public void ATableWithAnEmptyBorderAttributeLaysOutItsCells()
        {
            var block = Create("<html><body><table border=''><tr><td>a</td></tr></table></body></html>");

            block.Measure(new SizeF(5000, 5000));

            var text = Leaves(block).First(b => b.GetType().Name == "InlineText");
            Assert.Equal("a", (string)Get(text, "Text"));
        }

        [Fact]
        public void ATableWithABorderSpacingVerticalStyleLaysOutItsCells()
        {
            var block = Create("<html><body><table style='border-spacing-vertical: 4px'><tr><td>a</td></tr></table></body></html>");

            block.Measure(new SizeF(5000, 5000));

            var text = Leaves(block).First(b => b.GetType().Name == "InlineText");
            Assert.Equal("a", (string)Get(text, "Text"));
            Assert.Equal("4px", Style(text, "border-spacing-vertical"));
        }

        [Fact]
        public void ATopMarginInEmsLargerThanTheBottomMarginInPixelsAboveItIsKept()
        {
            var block = Create("<html><body style='margin: 0'><p style='margin: 0 0 10px 0'>a</p><p style='margin: 2em 0 0 0'>b</p></body></html>");

            block.Measure(new SizeF(5000, 5000));

            var second = Boxes(block).Where(b => (string)Get(b, "LocalName") == "p").ElementAt(1);
            var margin = Style(second, "margin-top");
            Assert.EndsWith("px", margin);
            Assert.True(double.Parse(margin.Substring(0, margin.Length - 2), System.Globalization.CultureInfo.InvariantCulture) > 10, margin);
        }

        [Fact]
        public void MarkupWithoutABodyGivesNoBlock()
        {
            var factory = Library.GetType("GrapeCity.ActiveReports.FormattedText.Layout.Boxes.ContainingBlockFactory", true);
            var block = factory.GetMethod("Create").Invoke(null, new object[] { "<p>no body</p>", null, TextMetricsProvider.Default, null, (Func<SizeF>)(() => new SizeF(5000, 5000)) });
            Assert.Null(block);
        }

        [Fact]
        public void AFormattedTextItemOfAPageReportDrawsItsHtmlWithTheFieldsFilledIn()
        {
            var item = new CustomReportItem { Name = "Ft", Type = "FormattedText", Width = "4in", Height = "1in" };
            item.CustomProperties.Add(new CustomPropertyDefinition("Html", ExpressionInfo.Parse("<html><body><p>Hello <b><%Who/%></b></p><p>second</p></body></html>")));
            item.CustomProperties.Add(new CustomPropertyDefinition("Who", ExpressionInfo.Parse("=\"A\" & \"&B\"")));
            var report = new Report { PageWidth = "8.5in", PageHeight = "11in", Width = "6in" };
            report.Body.ReportItems.Add(item);

            var texts = Render(report).Take(3).ToList();

            Assert.Equal(new[] { "Hello ", "A&B", "second" }, texts.Select(t => t.Value).ToArray());
            Assert.Equal(FontWeight.Bold, texts[1].Font.Weight);
            Assert.Equal(FontWeight.Normal, texts[0].Font.Weight);
            Assert.True(texts[2].Rectangle.Top > texts[0].Rectangle.Top);
        }

        [Fact]
        public void AFormattedTextItemTallerThanAPageGoesOnOnTheNextPages()
        {
            var html = string.Concat(Enumerable.Range(0, 30).Select(i => "<p>line" + i + "</p>"));
            var item = new CustomReportItem { Name = "Ft", Type = "FormattedText", Width = "4in", Height = "1in" };
            item.CustomProperties.Add(new CustomPropertyDefinition("Html", ExpressionInfo.Parse("<html><body>" + html + "</body></html>")));
            var report = new Report { PageWidth = "8.5in", PageHeight = "3in", Width = "6in" };
            report.Body.ReportItems.Add(item);
            var generator = new Recorder();

            var texts = Render(report, generator).Where(t => t.Value.StartsWith("line")).Select(t => t.Value).ToArray();

            Assert.Equal(Enumerable.Range(0, 30).Select(i => "line" + i).ToArray(), texts);
            Assert.True(generator.Pages > 1);
        }

        [Fact]
        public void AFormattedTextTableCellSpanningPastTheLastRowIsDrawnWithTheOtherCells()
        {
            var item = new CustomReportItem { Name = "Ft", Type = "FormattedText", Width = "4in", Height = "1in" };
            item.CustomProperties.Add(new CustomPropertyDefinition("Html", ExpressionInfo.Parse("<html><body><table style='border-collapse: collapse'><tr><td rowspan='3'>a</td><td>b</td></tr><tr><td>c</td></tr></table></body></html>")));
            var report = new Report { PageWidth = "8.5in", PageHeight = "11in", Width = "6in" };
            report.Body.ReportItems.Add(item);

            var texts = Render(report).Take(3).Select(t => t.Value).ToArray();

            Assert.Equal(new[] { "a", "b", "c" }, texts);
        }

        /// <summary>The page report run by the engine (ReportProcessor) and drawn page by page by its DocumentRenderer; the texts drawn, in order.</summary>
        private static List<MetaCanvas.DrawStringCanvasItem> Render(Report report, Recorder generator = null)
        {
            generator = generator ?? new Recorder();
            new DocumentRenderer(new ReportProcessor(report).Process(false), generator).Render(new PageGeneratorSettings());
            return generator.Items.OfType<MetaCanvas.DrawStringCanvasItem>().ToList();
        }

        private sealed class Recorder : IGenerator, IMetaCanvasItemWriter
        {
            public readonly List<MetaCanvas.CanvasItem> Items = new List<MetaCanvas.CanvasItem>();
            public ITextMetricsProvider MetricsProvider => TextMetricsProvider.Default;
            public IRenderersFactory RenderersFactory => GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
            public IInteractivityRenderer InteractivityRenderer => null;
            public void Init(IReport report) { }
            public int Pages;
            public IDrawingCanvas NewPage(int pageNumber, SizeF pageSize) { Pages++; return new Canvas(this); }
            public void WriteItem(MetaCanvas.CanvasItem item) => Items.Add(item);
        }

        private sealed class Canvas : MetaCanvas
        {
            public Canvas(IMetaCanvasItemWriter writer) : base(writer, null, null) { }
        }

        private static IContainingBlock Create(string html)
        {
            var factory = Library.GetType("GrapeCity.ActiveReports.FormattedText.Layout.Boxes.ContainingBlockFactory", true);
            return (IContainingBlock)factory.GetMethod("Create").Invoke(null, new object[] { html, null, TextMetricsProvider.Default, null, (Func<SizeF>)(() => new SizeF(5000, 5000)) });
        }

        /// <summary>The boxes without children, in document order.</summary>
        private static IEnumerable<object> Leaves(object box)
        {
            var children = (IEnumerable)Get(box, "Children");
            var list = children?.Cast<object>().ToList() ?? new List<object>();
            if (list.Count == 0)
            {
                yield return box;
            }
            foreach (var leaf in list.SelectMany(Leaves))
            {
                yield return leaf;
            }
        }

        /// <summary>The box and all the boxes under it, in document order.</summary>
        private static IEnumerable<object> Boxes(object box)
        {
            var children = (IEnumerable)Get(box, "Children");
            return new[] { box }.Concat((children?.Cast<object>() ?? Enumerable.Empty<object>()).SelectMany(Boxes));
        }

        private static string Style(object box, string property)
        {
            var style = box.GetType().GetMethod("ComputedStyle", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, null);
            return (string)style.GetType().GetMethod("GetPropertyValue").Invoke(style, new object[] { property });
        }

        private static object Get(object target, string name)
        {
            return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).First(p => p.Name == name).GetValue(target);
        }
    }
}

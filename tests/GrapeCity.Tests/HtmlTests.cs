using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using Xunit;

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
        public void MarkupWithoutABodyGivesNoBlock()
        {
            var factory = Library.GetType("GrapeCity.ActiveReports.FormattedText.Layout.Boxes.ContainingBlockFactory", true);
            var block = factory.GetMethod("Create").Invoke(null, new object[] { "<p>no body</p>", null, TextMetricsProvider.Default, null, (Func<SizeF>)(() => new SizeF(5000, 5000)) });
            Assert.Null(block);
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

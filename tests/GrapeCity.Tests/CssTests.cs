using System.Drawing;
using MivoVia;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section report's CSS style model: a control's Style string goes through the rule's
    /// CSSText (as TextBox.Style does) into the declaration and reads back.
    /// </summary>
    public class CssTests
    {
        [Fact]
        public void AStyleStringParsesIntoTheRuleAndReadsBack()
        {
            var rule = new StyleSheetRule();

            rule.CSSText = "font-size: 12pt; color: red; text-align: right";

            Assert.Equal(12f, rule.FontSize);
            Assert.Equal(Color.Red.ToArgb(), rule.ForeColor.ToArgb());
            Assert.Equal(ddTextAlignTypes.Right, rule.TextAlign);
            var again = new StyleSheetRule(rule.CSSText, "Again");
            Assert.Equal(12f, again.FontSize);
            Assert.Equal(Color.Red.ToArgb(), again.ForeColor.ToArgb());
            Assert.Equal(ddTextAlignTypes.Right, again.TextAlign);
        }

        [Fact]
        public void PropertiesSetInCodeAreWrittenAsCss()
        {
            var rule = new StyleSheetRule();

            rule.FontWeight = ddFontWeightTypes.Bold;
            rule.TextDecoration = ddTextDecorationTypes.Underline | ddTextDecorationTypes.Linethrough;
            rule.VerticalAlign = ddVerticalAlignTypes.Middle;
            rule.WrapMode = ddWrapModeTypes.NoWrap;
            rule.ForeColor = Color.FromArgb(0x12, 0x34, 0x56);

            var again = new StyleSheetRule(rule.CSSText, "Again");
            Assert.Equal(ddFontWeightTypes.Bold, again.FontWeight);
            Assert.Equal(ddTextDecorationTypes.Underline | ddTextDecorationTypes.Linethrough, again.TextDecoration);
            Assert.Equal(ddVerticalAlignTypes.Middle, again.VerticalAlign);
            Assert.Equal(ddWrapModeTypes.NoWrap, again.WrapMode);
            Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), again.ForeColor.ToArgb());
        }

        [Fact]
        public void ABadDeclarationIsDroppedAndTheRestKept()
        {
            var rule = new StyleSheetRule("color: notacolor; font-size: 10deg; font-weight: 450; font-family: \"Times New Roman\", Arial; text-align: center", "Bad");

            Assert.Equal(ddTextAlignTypes.Center, rule.TextAlign);
            Assert.Equal("\"Times New Roman\"", rule.FontFamily);
            Assert.True(rule.InheritsFontSize);
            Assert.True(rule.InheritsForeColor);
            Assert.True(rule.InheritsFontWeight);
        }

        [Fact]
        public void ASystemColourKeywordReadsItsColour()
        {
            var rule = new StyleSheetRule("color: threeddarkshadow; background-color: infobackground", "System");

            Assert.Equal(SystemColors.ControlDarkDark.ToArgb(), rule.ForeColor.ToArgb());
            Assert.Equal(SystemColors.Info.ToArgb(), rule.BackColor.ToArgb());
        }

        [Fact]
        public void ARuleReadsWhatItLacksFromItsParentInTheDefaultSheet()
        {
            // as a section report starts its style sheet and reads a style with a parent
            var sheet = new StyleSheet(true);
            var normal = sheet.GetRuleByClassName("Normal");
            var heading = sheet.Add("Title", "font-size: 16pt; font-weight: bold", "Normal");
            heading.ParentStyleSheetRule = normal;

            Assert.Equal(16f, heading.FontSize);
            Assert.Equal(ddFontWeightTypes.Bold, heading.FontWeight);
            Assert.False(string.IsNullOrEmpty(normal.FontFamily));
            Assert.Equal(normal.FontFamily, heading.FontFamily);
            Assert.Equal(normal.ForeColor.ToArgb(), heading.ForeColor.ToArgb());
            var normalAgain = new StyleSheetRule(normal.CSSText, "Normal");
            Assert.Equal(normal.FontSize, normalAgain.FontSize);
            Assert.Equal(normal.FontFamily, normalAgain.FontFamily);
            Assert.Equal(normal.VerticalAlign, normalAgain.VerticalAlign);
        }

        [Fact]
        public void TheFontUnitCanBeSetOnANewRule()
        {
            var rule = new StyleSheetRule();

            rule.FontUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Pixel;

            Assert.Equal(GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Pixel, rule.FontUnit);
        }

        [Fact]
        public void ARuleRemovedByIndexLeavesTheNameFree()
        {
            var sheet = new StyleSheet();
            sheet.Add("Title", "font-size: 16pt");

            sheet.RemoveAt(0);

            Assert.Null(sheet.GetRuleByClassName("Title"));
            Assert.Equal(8f, sheet.Add("Title", "font-size: 8pt").FontSize);
        }

        [Fact]
        public void EqualColoursWrittenDifferentlyHashAlike()
        {
            var red = new CSSValue(eCSSUnit.RGB, Color.Red, "red");
            var hex = new CSSValue(eCSSUnit.RGB, Color.Red, "#f00");

            Assert.Equal(red, hex);
            Assert.Equal(red.GetHashCode(), hex.GetHashCode());
        }

        [Fact]
        public void AFontSizeInPercentOfItsParentsIsInTheParentsUnit()
        {
            var parent = new StyleSheetRule("font-size: 20px", "Parent");
            var child = new StyleSheetRule("font-size: 150%", "Child") { ParentStyleSheetRule = parent };

            Assert.Equal(30f, child.FontSize);
            Assert.Equal(GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Pixel, child.FontUnit);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Parser;
using Xunit;
using Record = GrapeCity.Enterprise.Data.DataEngine.Record;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The report expression engine: text is parsed into an ExpressionInfo, compiled with
    /// Eval.Compile and run against a record, as the data engine does for each row.
    /// </summary>
    public class ExpressionTests
    {
        private static object Evaluate(string text, Record record = null)
        {
            var context = record == null ? Eval.CreateContext(null) : Eval.CreateContext(record, null);
            return Eval.Compile(ExpressionInfo.FromString(text))(context).ToObject();
        }

        private static string Invariant(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        [Fact]
        public void EvaluatesAnExpressionOverTheFieldsOfARecord()
        {
            var names = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "Name", 0 }, { "Qty", 1 }, { "Price", 2 } };
            var record = new Record(0, names, new[] { new Variant("widget"), new Variant(3), new Variant(2.5) });

            var result = Evaluate("=IIf(Fields!Qty.Value * Fields!Price.Value > 5, UCase(Left(Fields!Name.Value, 3)), \"cheap\") & \"!\"", record);

            Assert.Equal("WID!", result);
        }

        [Theory]
        [InlineData("=1 + 2 * 3", "7")]
        [InlineData("=2 * 3 ^ 2", "18")]            // an Integer times the Float that ^ gives
        [InlineData("=2 ^ 3 ^ 2", "64")]            // ^ groups from the left
        [InlineData("=-2 ^ 2", "-4")]               // ^ binds tighter than negation
        [InlineData("=10 \\ 3 Mod 2", "1")]         // \ binds tighter than Mod
        [InlineData("=1 + 2 & \"x\"", "3x")]        // + before &
        [InlineData("=True Or False And False", "True")]
        [InlineData("=Not 1 = 2", "True")]          // comparison before Not
        public void OperatorsBindAsInVisualBasic(string text, string expected)
        {
            Assert.Equal(expected, Invariant(Evaluate(text)));
        }

        [Theory]
        [InlineData("=1 +")]
        [InlineData("=Left(\"abc\"")]
        [InlineData("=a b")]                        // text left over after the expression
        [InlineData("=#2024-01-01# - 1")]           // operator not defined for a date
        public void InvalidExpressionsAreReportedAndEvaluateToNull(string text)
        {
            var expression = ExpressionInfo.FromString(text);

            Assert.False(expression.IsValid());
            Assert.Null(Eval.Compile(expression)(Eval.CreateContext(null)).ToObject());
        }

        [Fact]
        public void OnlyOrElseSkipsItsRightOperand()
        {
            Assert.Equal(true, Evaluate("=True OrElse CInt(\"x\") = 1"));
            // Or evaluates both sides; the failed conversion makes the result null, not an error.
            Assert.Null(Evaluate("=True Or CInt(\"x\") = 1"));
        }

        [Theory]
        [InlineData("TRUE", true)]
        [InlineData("abc", "abc")]
        [InlineData("  =\"a\" & \"b\"", "ab")]
        public void TextWithoutALeadingEqualsSignIsALiteral(string text, object expected)
        {
            Assert.Equal(expected, Evaluate(text));
        }

        [Theory]
        [InlineData("#1/2/2024 12:30 PM#", 12, 30)]
        [InlineData("#1/2/2024 12:30 AM#", 0, 30)]
        [InlineData("#1/2/2024 12PM#", 12, 0)]
        public void TwelveOClockDateLiteralsReadPmAsNoonAndAmAsMidnight(string text, int hour, int minute)
        {
            var constant = (ConstantExpressionInfo)ExpressionInfo.FromString(text, ExpressionResultType.Variant);

            Assert.Equal(new DateTime(2024, 1, 2, hour, minute, 0), constant.Value);
        }

        [Theory]
        [InlineData("a +", "Expression expected.")]
        [InlineData("(1 + 2", "')' expected.")]
        [InlineData("\"abc", "Missing closing quotation mark.")]
        [InlineData("#2024-13-45#", "Invalid date #2024-13-45#.")]
        public void ParserReportsWhatIncompleteInputLacks(string text, string issue)
        {
            var issues = new ArrayList();

            new ExpressionParser().ParseExpression(new StringReader(text), issues);

            Assert.Equal(issue, issues[0]);
        }

        [Fact]
        public void ParserStopsBeforeATokenThatCannotContinueTheExpression()
        {
            var issues = new ArrayList();

            var node = new ExpressionParser().ParseExpression(new StringReader("a b"), issues);

            Assert.False(node.IsBad);
            Assert.Equal(1, node.Span.Finish.Index);
            Assert.Empty(issues);
        }

        /// <summary>
        /// The section report's expression parser: an array indexed by a named item reads the element (the index
        /// joined the array's pending name and was read as a member "arr.i").
        /// </summary>
        [Fact]
        public void SectionReportExpression_IndexesAnArrayByANamedItem()
        {
            var type = typeof(Eval).Assembly.GetType("GrapeCity.ActiveReports.Internal.ExpressionParser", true);
            var parser = Activator.CreateInstance(type, "arr[i]");
            type.GetMethod("AddNamedItem").Invoke(parser, new object[] { "arr", new[] { 10, 20, 30 } });
            type.GetMethod("AddNamedItem").Invoke(parser, new object[] { "i", 1 });

            Assert.True((bool)type.GetMethod("Parse").Invoke(parser, null));
            Assert.Equal(20, type.GetMethod("Execute").Invoke(parser, null));
        }

        /// <summary>
        /// A date with a time part joined to text is written in the report's culture (here the
        /// invariant one), whatever the culture of the thread that runs the report.
        /// </summary>
        [Fact]
        public void ADateWithATimeJoinsTextInTheReportCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("01/02/2024 10:30:00", Evaluate("=CDate(\"2024-01-02 10:30:00\") & \"\""));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Dispatch on a Type instance (its runtime class derives from System.Type) reaches no reflection
        /// member and gives null, as it does for System.Type itself.
        /// </summary>
        [Fact]
        public void DispatchOnATypeInstanceGivesNull()
        {
            Assert.Null(DynamicDispatch.Invoke("Name", typeof(string), null));
            Assert.Equal(3, DynamicDispatch.Invoke("Length", "abc", null));
        }

        /// <summary>
        /// Values that compare equal across kinds, such as 1 and 1.0, share a hash, so a hashed set
        /// with Variant.Comparer keeps one of them.
        /// </summary>
        [Fact]
        public void EqualNumbersOfDifferentKindsShareAHash()
        {
            var set = new HashSet<Variant>(Variant.Comparer) { new Variant(1), new Variant(1.0) };

            Assert.Single(set);
        }

        /// <summary>
        /// The section report's expression parser: a method called on a keyword type runs (the keyword was left
        /// unread, so the call after it was never parsed).
        /// </summary>
        [Fact]
        public void SectionReportExpression_CallsAMethodOfAKeywordType()
        {
            var type = typeof(Eval).Assembly.GetType("GrapeCity.ActiveReports.Internal.ExpressionParser", true);
            var parser = Activator.CreateInstance(type, "int.Parse(\"5\") + 1");

            Assert.True((bool)type.GetMethod("Parse").Invoke(parser, null));
            Assert.Equal(6, type.GetMethod("Execute").Invoke(parser, null));
        }

        /// <summary>
        /// The section report's expression parser reads a real literal with a point for its decimal
        /// separator whatever the culture of the thread (under a comma culture "1.5" read as 15).
        /// </summary>
        [Fact]
        public void SectionReportExpression_ReadsARealLiteralInACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var type = typeof(Eval).Assembly.GetType("GrapeCity.ActiveReports.Internal.ExpressionParser", true);
                var parser = Activator.CreateInstance(type, "1.5 * 2");

                Assert.True((bool)type.GetMethod("Parse").Invoke(parser, null));
                Assert.Equal(3.0, Convert.ToDouble(type.GetMethod("Execute").Invoke(parser, null), CultureInfo.InvariantCulture));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}

/*
 * Turns raw text from report XML into typed values during deserialization, and throws with a
 * formatted message when the text is malformed or out of range. Length checks compare against
 * bounds given in inches, while the expression check compares constant lengths in points. Integer
 * checks parse with the invariant culture and rethrow parse failures with the element name and XML
 * position. Expressions that are not constant are returned without any check. All members are
 * static and keep no state.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class DeserializationValidator
    {
        private const string InvalidDataTypeMessage = "Deserialization Failed: The {0} element has an invalid value according to" +
          " its data type. Error occurred at line {1}, position {2}.";

        private const string InvalidUnitDesignatorMessage = "Deserialization Failed: {0} is not a valid unit for {1}. Valid " +
                  "unit designators are in, mm, cm, pt, pc.";

        private const string OutOfRangeLengthMessage = "Deserialization Failed: The value for {0} must be between {1} and {2}.";

        /// <summary>
        /// Always throws a FormatException naming the element and its line and position in the XML.
        /// </summary>
        public static void ProcessInvalidDataTypeError(string elementName, int lineNumber, int linePosition)
        {
            throw new FormatException(string.Format(
                     CultureInfo.InvariantCulture,
                     InvalidDataTypeMessage,
                     elementName,
                     lineNumber,
                     linePosition
                 ));
        }

        /// <summary>
        /// The message takes the offending value first and the element name second, matching the
        /// order of its placeholders.
        /// </summary>
        private static void ThrowInvalidUnit(string elementName, string value)
        {
            throw new FormatException(string.Format(
                     CultureInfo.InvariantCulture,
                     InvalidUnitDesignatorMessage, value, elementName
                 ));
        }

        private static void ThrowOutOfRange(string elementName, string minValue, string maxValue)
        {
            // Throws ArgumentOutOfRangeException rather than FormatException, so a caller catching
            // only format errors will not catch range errors.
            throw new ArgumentOutOfRangeException(string.Format(
                     CultureInfo.InvariantCulture,
                     OutOfRangeLengthMessage, elementName, minValue, maxValue
                 ));
        }

        /// <summary>
        /// The float bounds become inch Lengths, so the parsed value is compared through Length's
        /// own operators whatever unit it was written in. For example, minValue 0 and maxValue 10
        /// give the range 0in to 10in.
        /// </summary>
        public static Length ValidateLength(string xmlString, string localName, float minValue, float maxValue)
        {
            var pMinValue = new Length(minValue.ToString(CultureInfo.InvariantCulture) + "in");
            var pMaxValue = new Length(maxValue.ToString(CultureInfo.InvariantCulture) + "in");
            // Trimming lets " 2cm " parse. The error message still shows the untrimmed original
            // text.
            var pLength = (Length)xmlString.Trim();

            if (!pLength.IsValid)
            {
                ThrowInvalidUnit(localName, xmlString);
            }
            if (pLength < pMinValue || pLength > pMaxValue)
            {
                ThrowOutOfRange(localName, minValue.ToString(CultureInfo.InvariantCulture) + "in", maxValue.ToString(CultureInfo.InvariantCulture) + "in");
            }
            return pLength;
        }

        /// <summary>
        /// Checks only the lower bound. The error message reports float.MaxValue in inches as the
        /// upper limit.
        /// </summary>
        public static Length ValidateLength(string xmlString, string localName, float minValue)
        {
            var pMinValue = new Length(minValue.ToString(CultureInfo.InvariantCulture) + "in");
            var pLength = (Length)xmlString.Trim();

            if (!pLength.IsValid)
            {
                ThrowInvalidUnit(localName, xmlString);
            }
            if (pLength < pMinValue)
            {
                ThrowOutOfRange(localName, minValue.ToString(CultureInfo.InvariantCulture) + "in", (float.MaxValue).ToString(CultureInfo.InvariantCulture) + "in");
            }
            return pLength;
        }

        /// <summary>
        /// A constant expression is evaluated to text and checked as a length in points rather than
        /// inches. For example, with minValue 0 and maxValue 72, the constant "0.5in" is 36 points
        /// and passes. A non-constant expression skips every check.
        /// </summary>
        public static ExpressionInfo ValidateLengthExpression(string xmlValue, string localName, float minValue, float maxValue)
        {
            ExpressionInfo pExpression = ExpressionInfo.FromString(xmlValue);

            if (pExpression.IsConstant)
            {
                var pLength = (Length)pExpression.EvalConstString()?.Trim();
                if (!pLength.IsValid)
                {
                    ThrowInvalidUnit(localName, pExpression.ToString());
                }
                if (pLength.ToPoints() < minValue || pLength.ToPoints() > maxValue)
                {
                    ThrowOutOfRange(localName, minValue.ToString(CultureInfo.InvariantCulture) + "pt", maxValue.ToString(CultureInfo.InvariantCulture) + "pt");
                }
            }
            return pExpression;
        }

        public static int ValidateInteger(string xmlValue, string localName, int minValue, int maxValue, int lineNumber, int linePosition)
        {
            int pIntValue = 0;
            // Both overflow (for example "2147483648") and bad format keep their exception type
            // but get a message carrying the element name and XML position.
            try
            {
                pIntValue = Int32.Parse(xmlValue, CultureInfo.InvariantCulture);

            }
            catch (OverflowException)
            {
                throw new OverflowException(string.Format(
                           CultureInfo.InvariantCulture,
                           InvalidDataTypeMessage,
                           localName,
                           lineNumber,
                           linePosition
                       ));
            }
            catch (FormatException)
            {
                throw new FormatException(string.Format(
                           CultureInfo.InvariantCulture,
                           InvalidDataTypeMessage,
                           localName,
                           lineNumber,
                           linePosition
                       ));
            }
            // The range is inclusive at both ends, so "5" with minValue 1 and maxValue 5 passes.
            if (pIntValue < minValue || pIntValue > maxValue)
            {
                ThrowOutOfRange(localName, minValue.ToString(CultureInfo.InvariantCulture), maxValue.ToString(CultureInfo.InvariantCulture));
            }
            return pIntValue;
        }

        public static int? ValidateNullableInteger(string xmlValue, string localName, int minValue, int maxValue, int lineNumber, int linePosition)
        {
            int? pResult = null;
            // Empty or whitespace-only text such as "   " means no value and returns null. Any
            // other text must pass ValidateInteger.
            if (xmlValue.Trim().Length > 0)
            {
                pResult = ValidateInteger(xmlValue, localName, minValue, maxValue, lineNumber, linePosition);
            }
            return pResult;
        }

        public static ExpressionInfo ValidateBooleanExpression(string xmlValue, string localName, int lineNumber, int linePosition)
        {
            // The text is parsed with a Boolean result type. For a constant, EvalConst(false) must
            // yield a bool. Both a non-bool result and an InvalidCastException raised during
            // evaluation become the data-type error.
            ExpressionInfo pResult = ExpressionInfo.FromString(xmlValue, ExpressionResultType.Boolean);
            if (pResult.IsConstant)
            {
                try
                {
                    if (!(pResult.EvalConst(false) is bool))
                        throw new InvalidCastException();
                }
                catch (InvalidCastException)
                {
                    ProcessInvalidDataTypeError(localName, lineNumber, linePosition);
                }
            }
            return pResult;
        }
    }
}

/*
 * Validates text from report XML and converts it into lengths, integers and expressions, throwing
 * exceptions with formatted messages on bad input. Plain length checks parse trimmed text, raise
 * FormatException for an invalid unit and ArgumentOutOfRangeException for a value out of range,
 * with the bounds taken as inches. Expression checks apply only to constant expressions; any other
 * expression passes unchecked. Integer parsing errors are rethrown with the element name and
 * position.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class ValueValidator
    {
        /// <summary>
        /// The placeholders are the element name, line number and line position, in that order.
        /// </summary>
        private const string InvalidDataTypeMessage = "Deserialization Failed: The {0} element has an invalid value according to its data type. Error occured at line {1}, position {2}.";
        /// <summary>
        /// {0} is the offending raw value and {1} is the element name, which is why
        /// ThrowInvalidUnit passes value before elementName.
        /// </summary>
        private const string InvalidUnitDesignatorMessage = "Deserialization Failed: {0} is not a valid unit for {1}. Valid unit designators are in, mm, cm, pt, pc.";
        private const string OutOfRangeLengthMessage = "Deserialization Failed: The value for {0} must be between {1} and {2}.";

        /// <summary>
        /// The return type is void, but this always throws FormatException.
        /// </summary>
        public static void ProcessInvalidDataTypeError( string elementName, int lineNumber, int linePosition )
        {
            throw new FormatException( String.Format( CultureInfo.InvariantCulture,
              InvalidDataTypeMessage, elementName, lineNumber, linePosition ) );
        }

        private static void ThrowInvalidUnit(
          string elementName,
          string value )
        {
            throw new FormatException( String.Format( CultureInfo.InvariantCulture,
              InvalidUnitDesignatorMessage, value, elementName ) );
        }

        private static void ThrowOutOfRange(
          string elementName,
          string minText,
          string maxText )
        {
            throw new ArgumentOutOfRangeException( String.Format( CultureInfo.InvariantCulture,
              OutOfRangeLengthMessage, elementName, minText, maxText ) );
        }

        /// <summary>
        /// The float bounds are turned into inch lengths, so 0 and 160 become "0in" and "160in".
        /// The parsed value is compared against them with Length's comparison operators, and the
        /// bounds are inclusive.
        /// </summary>
        public static Length ValidateLength(
          string xmlString,
          string localName,
          float minValue,
          float maxValue )
        {
            Length exception1 = ( new Length( minValue.ToString( CultureInfo.InvariantCulture ) + "in" ) );
            Length exception2 = ( new Length( maxValue.ToString( CultureInfo.InvariantCulture ) + "in" ) );
            // The text is trimmed before conversion, so whitespace around a value such as " 2in "
            // is accepted, while error messages show the untrimmed text.
            Length exception3 = ( Length ) xmlString.Trim();
            if ( !exception3.IsValid )
            {
                ThrowInvalidUnit( localName, xmlString );
            }

            if ( exception3 < exception1 || exception3 > exception2 )
            {
                ThrowOutOfRange( localName, minValue.ToString( CultureInfo.InvariantCulture ) + "in", maxValue.ToString( CultureInfo.InvariantCulture ) + "in" );
            }

            return exception3;
        }

        /// <summary>
        /// Has a lower bound only; if that bound fails, the message reports float.MaxValue inches
        /// as the maximum.
        /// </summary>
        public static Length ValidateLength(
          string xmlString,
          string localName,
          float minValue )
        {
            Length exception = ( new Length( minValue.ToString( CultureInfo.InvariantCulture ) + "in" ) );
            Length exception2 = ( Length ) xmlString.Trim();
            if ( !exception2.IsValid )
            {
                ThrowInvalidUnit( localName, xmlString );
            }

            if ( exception2 < exception )
            {
                ThrowOutOfRange( localName, minValue.ToString( CultureInfo.InvariantCulture ) + "in", float.MaxValue.ToString( CultureInfo.InvariantCulture ) + "in" );
            }

            return exception2;
        }

        /// <summary>
        /// Unlike ValidateLength, these bounds are in points and are compared with ToPoints().
        /// </summary>
        public static ExpressionInfo ValidateLengthExpression(
          string xmlValue,
          string localName,
          float minValue,
          float maxValue )
        {
            ExpressionInfo exception = ExpressionInfo.Parse( xmlValue );
            // A non-constant expression is returned without any unit or range check.
            if ( exception.IsConstant )
            {
                // The constant is evaluated as a string and trimmed before it is converted to a
                // Length.
                Length exception2 = ( Length ) ( ( string ) exception.EvalConstString()?.Trim() );
                if ( !exception2.IsValid )
                {
                    ThrowInvalidUnit( localName, exception.ToString() );
                }

                if ( exception2.ToPoints() < minValue ||
                  exception2.ToPoints() > maxValue )
                {
                    ThrowOutOfRange( localName, minValue.ToString( CultureInfo.InvariantCulture ) + "pt", maxValue.ToString( CultureInfo.InvariantCulture ) + "pt" );
                }
            }

            return exception;
        }

        /// <summary>
        /// Parses with the invariant culture, so surrounding whitespace and a leading sign are
        /// allowed. For example, "2147483648" raises OverflowException and "abc" raises
        /// FormatException, each carrying the element name and position.
        /// </summary>
        public static Int32 ValidateInteger(
          string xmlValue,
          string localName,
          Int32 minValue,
          Int32 maxValue,
          Int32 lineNumber,
          Int32 linePosition )
        {
            Int32 text;
            text = 0;

            try
            {
                text = Int32.Parse( xmlValue, CultureInfo.InvariantCulture );
            }
            catch ( OverflowException )
            {
                throw new OverflowException( string.Format( CultureInfo.InvariantCulture, InvalidDataTypeMessage, localName, lineNumber, linePosition ) );
            }
            catch ( FormatException )
            {
                throw new FormatException( string.Format( CultureInfo.InvariantCulture, InvalidDataTypeMessage, localName, lineNumber, linePosition ) );
            }

            // The range is inclusive at both ends.
            if ( text < minValue || text > maxValue )
            {
                ThrowOutOfRange( localName, minValue.ToString( CultureInfo.InvariantCulture ), maxValue.ToString( CultureInfo.InvariantCulture ) );
            }

            return text;
        }

        /// <summary>
        /// Empty or whitespace-only text yields null; other text goes through ValidateInteger with
        /// the same bounds.
        /// </summary>
        public static Int32? ValidateNullableInteger(
          string xmlValue,
          string localName,
          Int32 minValue,
          Int32 maxValue,
          Int32 lineNumber,
          Int32 linePosition )
        {
            Int32? exception;
            exception = null;

            if ( xmlValue.Trim().Length > 0 )
            {
                exception = ValidateInteger( xmlValue, localName, minValue, maxValue, lineNumber, linePosition );
            }

            return exception;
        }

        /// <summary>
        /// The text is parsed as a Boolean expression. A constant must evaluate to a non-null bool,
        /// and a null or a value of another type is reported through ProcessInvalidDataTypeError.
        /// </summary>
        public static ExpressionInfo ValidateBooleanExpression(
          string xmlValue,
          string localName,
          Int32 lineNumber,
          Int32 linePosition )
        {
            ExpressionInfo exception = ExpressionInfo.Parse( xmlValue, ExpressionResultType.Boolean );
            if ( exception.IsConstant )
            {
                try
                {
                    object obj = exception.EvalConst( false );
                    if ( obj != null )
                    {
                        // The cast is discarded; it only tests the type and throws
                        // InvalidCastException for any other type.
                        _ = ( bool ) obj;
                    }
                    else
                    {
                        // A null constant is treated the same as a value of the wrong type.
                        throw new InvalidCastException();
                    }
                }
                catch ( InvalidCastException )
                {
                    ProcessInvalidDataTypeError( localName, lineNumber, linePosition );
                }
            }

            // The parsed expression is returned, not the evaluated Boolean.
            return exception;
        }
    }
}

/*
 * Classifies a CLR type as numeric or as a date by its TypeCode.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class FieldTypeChecks
    {
        /// <summary>
        /// Covers the eleven integral and floating-point type codes. Boolean, Char, String and
        /// Object return false, so Nullable&lt;int&gt;, whose code is Object, is not numeric. An
        /// enum reports its underlying integer code and counts as numeric. A null type gives
        /// TypeCode.Empty and false.
        /// </summary>
        public static bool IsNumericFieldType(Type dataType)
        {
            TypeCode typeCode = Type.GetTypeCode(dataType);
            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Only TypeCode.DateTime qualifies; DateTimeOffset and TimeSpan report Object and return
        /// false.
        /// </summary>
        public static bool IsDateFieldType(Type dataType)
        {
            TypeCode typeCode = Type.GetTypeCode(dataType);
            switch (typeCode)
            {
                case TypeCode.DateTime:
                    return true;
                default: return false;
            }
        }
    }
}

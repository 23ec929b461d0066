/*
 * Classifies a field's .NET type as numeric or date by its TypeCode. Type.GetTypeCode reports an
 * enum by its underlying type, so enums count as numeric. Nullable types and null both fall
 * outside these checks and return false.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools
{
    internal static class SchemaFieldTypeResolver
    {
        /// <summary>
        /// Returns true for the eight integer type codes, plus Decimal, Double and Single.
        /// </summary>
        public static bool IsNumericFieldType(Type type)
        {
            var typeCode = Type.GetTypeCode(type);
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
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
            }
            return false;
        }

        public static bool IsDateFieldType(Type type)
        {
            var typeCode = Type.GetTypeCode(type);

            if(typeCode == TypeCode.DateTime)
                return true;

            return false;
        }
    }
}

/*
 * Extension checks on a type's TypeCode: numeric spans SByte through Decimal, covering every
 * integer size plus Single, Double and Decimal; date means DateTime only.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class FieldTypeHelper
  {
    public static bool IsNumericFieldType(this Type type)
    {
      var typeCode = Type.GetTypeCode(type);
      return TypeCode.SByte <= typeCode && typeCode <= TypeCode.Decimal;
    }

    public static bool IsDateFieldType(this Type type)
    {
      return Type.GetTypeCode(type) == TypeCode.DateTime;
    }
  }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal

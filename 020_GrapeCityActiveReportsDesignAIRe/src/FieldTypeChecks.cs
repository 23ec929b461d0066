/*
 * Classifies a .NET type as numeric or date by its TypeCode, so an enum counts by its underlying
 * integer type, while a nullable wrapper or a null type yields false.
 */
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class FieldTypeChecks
	{
		public static bool IsNumericFieldType(Type type)
		{
			var typeCode = Type.GetTypeCode(type);

			switch(typeCode)
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
			}

			return false;
		}

		public static bool IsDateFieldType(Type type)
		{
			var typeCode = Type.GetTypeCode(type);

			// DateTimeOffset reports TypeCode.Object, so it is not treated as a date.
			if(typeCode == TypeCode.DateTime)
			{
				return true;
			}

			return false;
		}
	}
}

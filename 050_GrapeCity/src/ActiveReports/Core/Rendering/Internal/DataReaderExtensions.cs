/*
 * Helpers for reading data reader columns: an ordinal lookup that does not throw, and a conversion
 * of a cell value to a Variant.
 */
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class DataReaderExtensions
	{
		public static bool TryGetOrdinal(this IDataReader reader, string fieldName, out int ordinal)
		{
			try
			{
				ordinal = reader.GetOrdinal(fieldName);
				return ordinal >= 0;
			}
			catch
			{
				ordinal = -1;
				return false;
			}
		}

		public static Variant GetVariantValue(this IDataReader reader, int index)
		{
			var value = reader.GetValue(index);
			// Guids become string Variants, and DBNull becomes Variant.Null.
			if (value is Guid guid)
				return new Variant(value.ToString());
			if (!(value is DBNull))
				return Variant.FromObject(value);

			return Variant.Null;
		}
	}
}

/*
 * Provides IDataReader helpers used while reading rows: a column lookup that reports a missing
 * column as false instead of throwing, and a value read that converts raw column values to
 * Variant.
 */
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReaderExtensions
	{
		/// <summary>
		/// Any exception from GetOrdinal gives false with ordinal -1. A negative ordinal returned
		/// without an exception also counts as not found.
		/// </summary>
		public static bool TryGetOrdinal(this IDataReader reader, string columnName, out int ordinal)
		{
			try
			{
				ordinal = reader.GetOrdinal(columnName);
				return ordinal >= 0;
			}
			catch
			{
				ordinal = -1;
				return false;
			}
		}
		public static Variant GetVariantValue(this IDataReader dataReader, int i, IExpressionContext expressionContext)
		{
			// A Guid becomes a string Variant, DBNull becomes Variant.Null, and any other value
			// goes through Variant.FromObject.
			object value = dataReader.GetValue(i);
			if (value is Guid)
			{
				return new Variant(value.ToString());
			}
			if (!(value is DBNull))
			{
				return Variant.FromObject(value);
			}
			return Variant.Null;
		}
	}
}

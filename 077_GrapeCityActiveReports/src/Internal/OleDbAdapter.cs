/*
 * OLE DB parameter adapter: it prefixes parameter names with @ and renders multivalue parameters
 * as comma-separated literals, leaving booleans bare and quoting everything else.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class OleDbAdapter : ParameterAdapterBase
	{
		public static readonly OleDbAdapter Instance = new OleDbAdapter();

		private OleDbAdapter() : base(-1)
		{
		}

		/// <inheritdoc />
		protected override string CreateParameterNamePattern(string parameterName)
		{
			return base.CreateParameterNamePattern(parameterName.StartsWith("@") ? parameterName : $"@{parameterName}");
		}

		/// <inheritdoc />
		protected override string MultivalueParameterValueToString(object[] values)
		{
			return string.Join(",", System.Linq.Enumerable.Select(values, ParameterValueToString));
		}

		private static string ParameterValueToString(object value)
		{
			// Booleans are written bare in invariant form, so true becomes True.
			if (value.GetType().IsAssignableFrom(typeof(bool)))
				return Convert.ToString(value, CultureInfo.InvariantCulture);

			// Only single quotes are escaped, by doubling them: it's becomes 'it''s'.
			return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
		}
	}
}

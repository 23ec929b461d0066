/*
 * Identifies a data set's record set by a single string made from the data set name, the command
 * text and the evaluated query parameters, so that repeated requests with equal inputs hit the
 * same cache entry. Equality and hashing both use only that string.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using System.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class RecordSetCacheKey
	{
		/// <summary>
		/// Built once in the constructor and never changed afterwards, so the key's hash code stays
		/// stable while it sits in a dictionary.
		/// </summary>
		private readonly string _hash;

		private string hash => _hash;
		
		public RecordSetCacheKey(IDbCommand command, IDataSet dataSet, IEvaluationContext exprContext)
		{
			_hash = dataSet.Name;
			// A data set with no parameter references and no query parameters is keyed by name
			// alone, because its query cannot vary between calls.
			if (dataSet.Query.CommandText.HasParamsRefs() || dataSet.Query.QueryParameters != null && dataSet.Query.QueryParameters.Count > 0)
			{
				try
				{
					_hash = $"{hash}{command.CommandText}";
					foreach (var p in dataSet.Query.QueryParameters)
					{
						var value = EngineDataProcessor.Evaluate(p.Value, exprContext) ?? "null";
						var line = value.ToString();

						// An array's own ToString gives no element values, so each element is
						// appended too, with null written as "null".
						if (value is object[] values)
						{
							foreach (var item in values)
							{
								line += item != null ? item.ToString() : "null";
							}
						}

						// For example, data set "Orders" with command text "SELECT * WHERE Id=@id"
						// and parameter id evaluating to 5 gives "OrdersSELECT * WHERE
						// Id=@idid=5".
						_hash = $"{hash}{string.Format("{0}={1}", p.Name, line)}";
					}
				}
				catch
				{
					// may crash occures during evaluation of expression
				}
			}
		}

		public override int GetHashCode()
		{
			return hash.GetHashCode();
		}

		public override bool Equals(object other)
		{
			if (!(other is RecordSetCacheKey that)) return false;
			return hash == that.hash;
		}
	}
}

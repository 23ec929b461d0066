using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
	/// <summary>
	/// Makes the context in which the expressions of a data set's regions are compiled. Written
	/// from its callers.
	/// </summary>
	internal static class CompileContexts
	{
		/// <summary>
		/// The records of a data set hold their values in the order of its fields, with names
		/// compared ignoring case, so a field is read by position. Without a data set, or without
		/// its field names, fields are read by name.
		/// </summary>
		public static Eval.CompileContext MakeCompileContext(Definitions.DataSet dataSet)
		{
			IDictionary<string, int> index = null;
			if (dataSet?.FieldNames != null)
			{
				index = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
				for (int i = 0; i < dataSet.FieldNames.Length; i++)
				{
					if (dataSet.FieldNames[i] != null && !index.ContainsKey(dataSet.FieldNames[i]))
						index.Add(dataSet.FieldNames[i], i);
				}
			}
			return new Eval.CompileContext(index, null);
		}
	}
}

using System;
using System.Text.RegularExpressions;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
	/// <summary>
	/// Extension methods for <see cref="ExpressionInfo"/> object
	/// </summary>
	public static class ExpressionInfoExtensions
	{
		/// <summary>
		/// Returns name of an expression. If it's simpla expression like [Field1]/[Field2], it will 
		/// spearate the words.
		/// </summary>
		/// <param name="exp">ExpressionInfo object</param>
		public static string GetDisplayName(this ExpressionInfo exp)
		{
			// An empty expression gets a fixed placeholder name so the series or field still has a
			// label.
			if (exp.IsEmptyString)
				return "stubField";

			string name = exp.GetFieldName();

			if (!String.IsNullOrEmpty(name))
			{
				// Puts a space before each capital that follows a character that is neither a
				// capital nor a space, so "UnitPrice" becomes "Unit Price" and "ID" stays as it
				// is.
				return Regex.Replace(name, "([^A-Z ])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();
			}

			// Aggregates over a plain field are shown as, for example, "Unit Price (Sum)";
			// anything else falls back to the raw expression text.
			var func = exp.GetAggregateFunction();
			if (func != Enterprise.Data.DataEngine.Aggregates.AggregateFunction.NoAggregate)
			{
				var arg = exp.Children().FirstOrDefault();
				string argName = arg?.GetFieldName();
				if (!string.IsNullOrEmpty(argName))
				{
					argName = Regex.Replace(argName, "([^A-Z ])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();

					return string.Format("{0} ({1})", argName, func);
				}
			}

			return exp.Expression;
		}
	}
}

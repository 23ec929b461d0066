/*
 * Keeps the interactive sort chosen for each scope, keyed by an integer scope id, where each entry
 * is an array of sort expressions with their scope name and direction. Set with a null or empty
 * array removes the scope, so Get returns null for any scope without an active sort.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using GrapeCity.Enterprise.Data.Expressions;
using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;


namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
	public class InteractiveSortState : Dictionary<int, InteractiveSort[]>
	{
		public InteractiveSort[] Get(int scopeId)
		{
			if (!TryGetValue(scopeId, out var value))
				return null;
			return value;
		}

		public void Set(int scopeId, InteractiveSort[] sort)
		{
			// Removing instead of storing an empty array keeps only scopes that have at least one
			// sort in the dictionary.
			if (sort == null || sort.Length == 0)
				Remove(scopeId);
			else
				this[scopeId] = sort;
		}

		public void Set(int scopeId, InteractiveSort sort)
		{
			Set(scopeId, new[] { sort });
		}
	}

	public struct InteractiveSort
	{
		public readonly ExpressionInfo SortExpression;
		public readonly string SortExpressionScope;
		public readonly Def.SortDirection Direction;

		public InteractiveSort(ExpressionInfo sortExpression, string sortExpressionScope, Def.SortDirection direction)
		{
			SortExpression = sortExpression;
			SortExpressionScope = sortExpressionScope;
			Direction = direction;
		}
	}
}

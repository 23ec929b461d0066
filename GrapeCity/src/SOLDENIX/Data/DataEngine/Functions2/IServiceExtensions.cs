using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
	internal static class IServiceExtensions
	{
		/// <summary>
		/// Find a scope according to the name of the scope.
		/// </summary>
		/// <param name="current">The current scope.</param>
		/// <param name="name">The name of the scope to be found.</param>
		/// <param name="makeResult">A method to create a <typeparamref name="TR"/> object.</param>
		/// <typeparam name="TR">The type of the object returned.</typeparam>
		/// <returns>The result of calling the <paramref name="makeResult"/> method;
		/// or <see langword="null"/> if no such scope is found.</returns>
		/// <remarks>
		/// <para>The search goes across axes. That is, if the scope cannot be found
		/// among <paramref name="current"/> and its ancestors, the search continues
		/// with its column and the ancestors of the column.</para>
		/// </remarks>
		public static TR ResolveScope<TR>(this AggregateRegion current, string name,
			Func<AggregateRegion, int, int, TR> makeResult) where TR : class
		{
			// Row side is searched before column side, so a row-side match wins even if the column
			// chain has one. axisIndex is 0 for current and 1 for its column.
			return new AggregateRegion[] { current, current.Column }
				.Select((axis, axisIndex) =>
					axis.ResolveScope(service => StringComparer.InvariantCultureIgnoreCase.Equals(service.Name, name),
						(service, scopeIndex) => makeResult(service, scopeIndex, axisIndex)))
				.FirstOrDefault(result => result != null);
		}

		/// <summary>
		/// Resolve a scope.
		/// </summary>
		public static TR ResolveScope<TR>(this AggregateRegion scope, Predicate<AggregateRegion> predicate,
			Func<AggregateRegion, int, TR> makeResult)
		{
			// level counts parent steps from the start scope: 0 for the scope itself, 1 for its
			// parent, and so on.
			int level = 0;
			while (scope != null)
			{
				if (predicate(scope))
					return makeResult(scope, level);

				scope = scope.Parent;
				level++;
			}

			// Returns default(TR) when the chain ends without a match, or at once when the start
			// scope is null.
			return default(TR);
		}

		/// <summary>
		/// Find a region with the specified name, starting from the <paramref name="scope"/>.
		/// </summary>
		/// <param name="scope">The scope to start with.</param>
		public static TR ResolveRegionScope<TR>(this AggregateRegion scope, string name,
			Func<AggregateRegion, int, int, TR> makeResult)
		{
			int scopeLevel = 0;
			while (scope != null)
			{
				// Names compare with invariant culture and ignore case. Only the first matching
				// region in a scope counts, and nearer scopes win over farther ones.
				int index = scope.Regions.FindIndex(r => StringComparer.InvariantCultureIgnoreCase.Equals(r.Name, name));
				if (index >= 0)
					return makeResult(scope.Regions[index], scopeLevel, index);

				scope = scope.Parent;
				scopeLevel++;
			}

			return default(TR);
		}

		/// <summary>
		/// Enumerate the ancestors of a <see cref="AggregateRegion"/> object,
		/// also including self.
		/// </summary>
		/// <param name="scope">A <see cref="AggregateRegion"/> object.</param>
		/// <returns>An enumeration representing the scope and its ancestor chain.</returns>
		public static IEnumerable<AggregateRegion> SelfAndAncestors(this AggregateRegion scope)
		{
			// Lazy: the chain is walked as the caller enumerates, so parent changes made before
			// enumeration finishes are seen.
			for (var current = scope; current != null; current = current.Parent)
				yield return current;
		}
	}

	/// <summary>
	/// Represent information about a <see cref="TablixMember"/> and the expressions applied on it.
	/// </summary>
	class MemberInfo
	{
		public TablixMember Member;
		public int Index = -1;

		/// <summary>
		/// The aggregates requested for this member.
		/// </summary>
		public readonly List<ExpressionInfo> Fields = new List<ExpressionInfo>();

		/// <summary>
		/// Request an aggregate.
		/// </summary>
		/// <param name="expr">The aggregate expression.</param>
		/// <returns>The index of the aggregate in the collection.</returns>
		public int RequestAggregate(ExpressionInfo expr)
		{
			// Duplicate requests share one slot, keeping returned indexes stable. Equality is
			// whatever ExpressionInfo.Equals defines.
			int index = Fields.IndexOf(expr);
			if (index >= 0)
				return index;

			Fields.Add(expr);
			// For example, with three fields already held, a new expression lands at index 3.
			return Fields.Count - 1; // newly added fields
		}
	}
}

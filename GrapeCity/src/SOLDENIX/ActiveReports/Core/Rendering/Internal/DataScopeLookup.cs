/*
 * Indexes the members of a data scope by the values their binding expressions give, so a caller
 * holding a ScopeKey of such values can find the matching member. The constructor lists the
 * members once through GetScopeMembers and evaluates every binding against each member to build
 * its key. Lookup then answers from that dictionary, or returns the scope given at construction
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class DataScopeLookup
	{
		public DataScopeLookup(IDataScopeInternal scope, IEnumerable<ExpressionInfo> bindings)
		{
			if (bindings == null)
			{
				throw new ArgumentNullException("bindings");
			}
			// Copied to an array once so that every member's key is built from the same
			// expressions in the same order. A null scope yields no members and an empty
			// dictionary.
			ExpressionInfo[] template = bindings.ToArray<ExpressionInfo>();
			// Members whose binding values all match share one key; the first such member is
			// kept.
			membersByKey = GetScopeMembers(scope).GroupBy((IDataScopeInternal member) => DataScopeLookup.CreateKey(member, template)).ToDictionary(group => group.Key, group => group.First());
			fallbackScope = scope;
		}

		public IDataScopeInternal Lookup(ScopeKey key)
		{
			IDataScopeInternal dataScopeInternal;
			membersByKey.TryGetValue(key, out dataScopeInternal);
			// Returns null only when no member matches and the fallback scope is also null.
			return dataScopeInternal ?? fallbackScope;
		}

		private static ScopeKey CreateKey(IDataScopeInternal member, ExpressionInfo[] template)
		{
			return new ScopeKey((from e in template
				select member.Evaluate(e)).ToArray<object>());
		}

		internal static IEnumerable<IDataScopeInternal> GetScopeMembers(IDataScopeInternal scope)
		{
			if (scope == null)
			{
				return Enumerable.Empty<IDataScopeInternal>();
			}
			GroupScope groupScope = scope as GroupScope;
			if (groupScope != null)
			{
				return groupScope.GetMembers();
			}
			GroupMemberScope groupMemberScope = scope as GroupMemberScope;
			if (groupMemberScope != null)
			{
				// A group member scope yields members only when its region for an empty name is a
				// group scope. Otherwise it falls through to the CustomData check below.
				groupScope = (groupMemberScope.GetRegion(string.Empty) as GroupScope);
				if (groupScope != null)
				{
					return groupScope.GetMembers();
				}
			}
			CustomData customData = scope as CustomData;
			if (customData != null)
			{
				return GetCustomDataMembers(customData);
			}
			return Enumerable.Empty<IDataScopeInternal>();
		}

		private static IEnumerable<IDataScopeInternal> GetCustomDataMembers(CustomData customData)
		{
			for (int i = 0; i < customData.DataRowGroupings.Count; i++)
			{
				foreach (IDataScopeInternal dataMember in customData.DataRowGroupings[i])
				{
					yield return dataMember;
				}
			}
		}

		private readonly IDataScopeInternal fallbackScope;

		private readonly IDictionary<ScopeKey, IDataScopeInternal> membersByKey = new Dictionary<ScopeKey, IDataScopeInternal>();
	}
}

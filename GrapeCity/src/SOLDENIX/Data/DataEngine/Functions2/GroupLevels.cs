/*
 * Works out how deep each item sits in a recursive parent-child group, and runs only when the
 * group's key and parent expressions read stored aggregate values. MakeFn finds the aggregate
 * index of the first group expression and of the Parent expression. It returns a function that
 * reads both values from each item's scope. BuildLevels turns the items into nodes and clears
 * parent links that close a cycle. It then walks the tree from its roots depth first and pairs
 * every item with its depth, starting at 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
	/// <summary>
	/// Provides optimized calculation strategy for recursive groups
	/// </summary>
	internal static class GroupLevels
	{
		public delegate IEnumerable<KeyValuePair<int, T>> LevelFn<T>(IEnumerable<T> items, Func<T, DataTree<Aggregate>.Scope> getScope);

		/// <summary>
		/// Creates optimized LevelFn
		/// </summary>
		public static LevelFn<T> MakeFn<T>(Def.Group grp)
		{
			// A null result means no level function is built for this group.
			if (grp == null || grp.Parent.IsNullOrEmpty())
				return null;

			var keyIdx = GetIndex(grp.GroupExpressions[0]);
			var parentIdx = GetIndex(grp.Parent);

			// With equal indexes every item would name its own key as parent, so no function is
			// built.
			if (keyIdx == parentIdx)
				return null;

			return (items, getScope) =>
			{
				return BuildLevels(items, MakeEval(getScope, keyIdx), MakeEval(getScope, parentIdx));
			};
		}

		/// <summary>
		/// Returns field or aggregate eval function
		/// </summary>
		private static Func<T, Variant> MakeEval<T>(Func<T, DataTree<Aggregate>.Scope> getScope, int fieldIndex)
		{
			return g => getScope(g).Values[fieldIndex].GetValue();
		}

		/// <summary>
		/// Returns index in EE.Aggregate.Values array
		/// </summary>
		private static int GetIndex(ExpressionInfo exi)
		{
			var fn = exi as FunctionExpressionInfo;
			if (fn == null || fn.Qualifier != null)
				throw new InvalidOperationException();

			// Only an unqualified GetAggregate call is accepted; its first argument must evaluate
			// as a constant, converted with the invariant culture to an Values index.
			if (!string.Equals(fn.MethodName, "GetAggregate", StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException();

			var val = fn.Arguments[0].EvalConst(false);
			return Convert.ToInt32(val, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Breaks cycles by clearing the parent key of cycled nodes.
		/// </summary>
		private static IEnumerable<TreeNode2<TKey, T>> RemoveEmptyKeysCycles<TKey, T>(IEnumerable<TreeNode2<TKey, T>> items) where TKey : struct
		{
			var infos = items.ToArray();
			var invalidKeys = GetCycledKeys<TKey, T>(infos);
			for (var i = 0; i < infos.Length; i++)
			{
				if (invalidKeys.Contains(infos[i].Key))
				{
					var item = infos[i];
					// Clearing the parent key turns the node that closed a cycle into a root, so
					// the walk reaches it and its chain.
					infos[i] = new TreeNode2<TKey, T>(item.Key, default(TKey?), item.Data);
				}
			}

			return infos;
		}

		/// <summary>
		/// Gets cycled parent/child references
		/// </summary>
		private static HashSet<TKey> GetCycledKeys<TKey, T>(IEnumerable<TreeNode2<TKey, T>> items) where TKey : struct
		{
			var list = items.ToArray();
			// Duplicate keys make ToDictionary throw, so keys must be unique across items.
			var lookup = list.ToDictionary(x => x.Key, x => x);
			var valid = new HashSet<TKey?>();
			var invalid = new HashSet<TKey>();
			foreach (var node in list)
			{
				var current = node;
				// Seeding with the node's own key also catches self-parenting: a node a with
				// parent a is marked at once.
				var keys = new HashSet<TKey?> { current.Key };
				while (current.ParentKey.HasValue && lookup.ContainsKey(current.ParentKey.Value) && !valid.Contains(current.ParentKey))
				{
					// Only the node closing the cycle is marked; for a -> b -> a, b is marked when a
					// is walked first, and b then stops at a, already valid.
					if (keys.Contains(current.ParentKey))
					{
						invalid.Add(current.Key); // cycled reference (a -> b -> a)
						break;
					}
					current = lookup[current.ParentKey.Value];
					keys.Add(current.Key);
				}
				// Every key on a finished walk is marked valid, so later walks stop there instead
				// of re-walking shared chains.
				foreach (var key in keys)
					valid.Add(key);
			}
			return invalid;
		}

		internal static IEnumerable<KeyValuePair<int, T>> BuildLevels<T, TKey>(IEnumerable<T> items, Func<T, TKey> keyFn, Func<T, TKey> parentKeyFn) where TKey : struct
		{
			var infos = items.Select(p => new TreeNode2<TKey, T>(keyFn(p), parentKeyFn(p), p)).ToList();

			// Zero or one item skips cycle handling; a lone item is level 0 even if it names
			// itself as parent.
			if (infos.Count <= 1)
				return infos.Select(p => new KeyValuePair<int, T>(0, p.Data));

			infos = RemoveEmptyKeysCycles(infos).ToList();

			// GroupBy keeps input order, so siblings are walked in the order the items arrived.
			var childs = infos.Where(p => p.ParentKey.HasValue).GroupBy(p => p.ParentKey).Where(p => p.Key.HasValue).ToDictionary(p => p.Key.Value, p => p.ToList());
			var lookup = infos.ToDictionary(p => p.Key, p => p);

			// Roots are nodes with no parent key or with a parent key that matches no item. For
			// a->b->c->a, c is marked, so c becomes the root, b sits at level 1 and a at level 2.
			return infos.Where(p => !(p.ParentKey.HasValue && lookup.ContainsKey(p.ParentKey.Value))).WalkTree(childs);
		}

		/// <summary>
		/// Walks level tree
		/// </summary>
		private static IEnumerable<KeyValuePair<int, T>> WalkTree<T, TKey>(this IEnumerable<TreeNode2<TKey, T>> root, IDictionary<TKey, List<TreeNode2<TKey, T>>> levels, int level = 0) where TKey : struct
		{
			// The output is lazy and in pre-order. For root r with children x and y, where z is a
			// child of x, it yields (0,r), (1,x), (2,z), (1,y).
			foreach (var item in root ?? Enumerable.Empty<TreeNode2<TKey, T>>())
			{
				yield return new KeyValuePair<int, T>(level, item.Data);
				// A node with no children gets default(K), which is null, so it falls back to an
				// empty list.
				var children = levels.TryGetValue(item.Key) ?? new List<TreeNode2<TKey, T>>();
				foreach (var chld in children.WalkTree(levels, level + 1))
				{
					yield return chld;
				}
			}
		}

		#region private member functions and objects

		private static K TryGetValue<T, K>(this IDictionary<T, K> dict, T key)
		{
			K val;
			if (!dict.TryGetValue(key, out val))
				return default(K);
			return val;
		}


		#endregion


		private struct TreeNode2<TKey, T> where TKey : struct
		{
			public readonly TKey Key;
			/// <summary>
			/// A null ParentKey marks a root node.
			/// </summary>
			public readonly TKey? ParentKey;
			public readonly T Data;

			public TreeNode2(TKey key, TKey? parentKey, T data)
			{
				Key = key;
				ParentKey = parentKey;
				Data = data;
			}
		}
	}
}

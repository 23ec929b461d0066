/*
 * Merge policy that accepts any dimension list and merges it by dropping duplicates, keeping each
 * item's first position.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultDimensionMergePolicy : IDimensionMergePolicy, IQueryInterface
	{
		public static readonly _DefaultDimensionMergePolicy _defaultDimensionMergePolicy = new _DefaultDimensionMergePolicy();

		public bool _canMerge(List<IDimension> dimensions)
		{
			return true;
		}

		public List<IDimension> _merge(List<IDimension> dimensions)
		{
			// An empty list gives null, not an empty list.
			if (dimensions.Count == 0)
			{
				return null;
			}
			List<IDimension> results = new List<IDimension>();
			foreach (var dimension in dimensions)
			{
				// IndexOf compares with Equals, so [a, b, a] becomes [a, b].
				if (results.IndexOf(dimension) == -1)
				{
					results.Add(dimension);
				}
			}
			return results;
		}

		public IQueryInterface queryInterface(string name)
		{
			// The only name it answers is IDimensionMergePolicy.
			if (name == "IDimensionMergePolicy")
			{
				return this;
			}
			return null;
		}
	}
}

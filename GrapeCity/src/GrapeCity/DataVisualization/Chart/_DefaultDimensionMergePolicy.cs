/*
 * Default merge policy: it accepts any list of dimensions and merges them by dropping repeats
 * while keeping their first-seen order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Represents the built-in IDimensionMergePolicy.
/// </summary>
public class _DefaultDimensionMergePolicy : IDimensionMergePolicy
	{
		/// <summary>
		/// The shared default instance.
		/// </summary>
		public static readonly _DefaultDimensionMergePolicy _defaultDimensionMergePolicy = new _DefaultDimensionMergePolicy();

		public bool _canMerge(List<IDimension> dimensions)
		{
			return true;
		}

		public List<IDimension> _merge(List<IDimension> dimensions)
		{
			// An empty input gives null, not an empty list.
			if (dimensions.Count == 0)
			{
				return null;
			}
			else
			{
				List<IDimension> result = new List<IDimension>();
				foreach (IDimension dim in dimensions)
				{
					// Each candidate is checked against the entries kept so far, so [a, b, a]
					// becomes [a, b]. The work grows with the square of the list length.
					if (result.indexOf(dim) == -1)
					{
						result.Add(dim);
					}
				}
				return result;
			}
		}

		public IQueryInterface queryInterface(string name)
		{
			if (name == "IDimensionMergePolicy")
			{
				return this;
			}
			else
			{
				return null;
			}
		}
	}
}

/*
 * A dimension value for ordinal data that carries the given group keys and a hierarchical key
 * list, which starts empty. The key is passed to the base _DimensionValue.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _OrdinalDimensionValue : _DimensionValue, IOrdinalDimensionValue
	{
		/// <summary>
		/// The reference is fixed, but the list itself can be changed through _hierarchicalKeys,
		/// and nothing in this class adds to it.
		/// </summary>
		readonly List<Options.DataValueType> hierarchicalKeys;
		public _OrdinalDimensionValue(Options.DataValueType key, List<IDimensionValueGroupKey> dimensionValueGroupKeys) : base(key)
		{
			hierarchicalKeys = new List<Options.DataValueType>();
			// The caller's list is stored by reference, so later changes to it show here.
			_dimensionValueGroupKeys = dimensionValueGroupKeys;
		}

		public List<Options.DataValueType> _hierarchicalKeys
		{
			get
			{
				return hierarchicalKeys;
			}
		}

		List<IDimensionValueGroupKey> dimensionValueGroupKeysValue;
		public List<IDimensionValueGroupKey> _dimensionValueGroupKeys
		{
			get
			{
				return dimensionValueGroupKeysValue;
			}
			private set
			{
				dimensionValueGroupKeysValue = value;
			}
		}

		/// <summary>
		/// IOrdinalDimensionValue is answered here, and every other name goes to the base class.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IOrdinalDimensionValue")
			{
				return this;
			}
			return base.queryInterface(name);
		}
	}
}

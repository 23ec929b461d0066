using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Represents a category dimension value.
/// </summary>
public class _OrdinalDimensionValue: _DimensionValue, IOrdinalDimensionValue
	{
		/// <summary>
		/// Starts empty and has only a getter, so callers fill this list in place.
		/// </summary>
		private readonly List<DataValueType> _hierarchicalKeyList;
    private List<IDimensionValueGroupKey> _groupKeys;

    /// <summary>
    /// Constructs a _OrdinalDimensionValue object.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dimensionValueGroupKeys"></param>
		public _OrdinalDimensionValue(DataValueType key, List<IDimensionValueGroupKey> dimensionValueGroupKeys) : base(key)
		{
			this._hierarchicalKeyList = new List<DataValueType>();
			// The passed list is stored as is, not copied, so later changes by the caller show up
			// here.
			this._dimensionValueGroupKeys = dimensionValueGroupKeys;
		}

		/// <summary>
		/// Gets hierarchical keys.
		/// </summary>
		public List<DataValueType> _hierarchicalKeys
		{
			get
			{
				return this._hierarchicalKeyList;
			}
		}
		/// <summary>
		/// Gets or sets the collection of _DimensionValueGroupKey.
		/// </summary>
		public List<IDimensionValueGroupKey> _dimensionValueGroupKeys
		{
			get
			{
				return this._groupKeys;
			}
			private set
			{
				this._groupKeys = value;
			}
		}
		public override IQueryInterface queryInterface(string name)
		{
			// Only the exact name "IOrdinalDimensionValue" matches here; every other name goes to
			// the base class.
			if (name == "IOrdinalDimensionValue")
			{
				return this;
			}
			else
			{
				return base.queryInterface(name);
			}
		}
	}
}

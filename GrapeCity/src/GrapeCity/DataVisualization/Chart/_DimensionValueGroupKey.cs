using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Represents a key to identify a dimension value group.
/// </summary>
public class _DimensionValueGroupKey : IDimensionValueGroupKey
	{
    private IDataSlices _dataSlicesValue;
    private DataValueType _keyValue;

		/// <summary>
		/// Constructs a _DimensionValueGroupKey object.
		/// </summary>
		/// <param name="key">The value of this key.</param>
		/// <param name="dataSlices">The data slices this _DimensionValueGroupKey object carries.</param>
		public _DimensionValueGroupKey(DataValueType key, IDataSlices dataSlices)
		{
			// Both values are fixed at construction because the setters are private, so a key
			// never changes after it is made.
			this._key = key;
			// The slices are kept as passed, with no null check, so a key may carry null slices.
			this._dataSlices = dataSlices;
		}

		/// <summary>
		/// Gets or sets the value of this key.
		/// </summary>
		public DataValueType _key
		{
			get
			{
				return this._keyValue;
			}
			private set
			{
				this._keyValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the data slices this _DimensionValueGroupKey carries.
		/// </summary>
		public IDataSlices _dataSlices
		{
			get
			{
				return this._dataSlicesValue;
			}
			private set
			{
				this._dataSlicesValue = value;
			}
		}
	}
}

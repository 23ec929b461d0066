/*
 * Pairs a group key value with a set of data slices. Both are set once in the constructor and have
 * private setters.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DimensionValueGroupKey : IDimensionValueGroupKey
	{
		public _DimensionValueGroupKey(Options.DataValueType key, IDataSlices dataSlices)
		{
			_key = key;
			_dataSlices = dataSlices;
		}

		Options.DataValueType keyValue;
		public Options.DataValueType _key
		{
			get
			{
				return keyValue;
			}
			private set
			{
				keyValue = value;
			}
		}

		IDataSlices dataSlicesValue;
		public IDataSlices _dataSlices
		{
			get
			{
				return dataSlicesValue;
			}
			private set
			{
				dataSlicesValue = value;
			}
		}
	}
}

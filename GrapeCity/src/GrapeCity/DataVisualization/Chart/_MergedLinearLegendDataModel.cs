/*
 * Holds the data for a merged legend drawn as a linear gradient scale. The format, the color
 * provider and point coloring all come from the first merged definition. A point's color is found
 * by aggregating its field value and mapping that number through the gradient scale.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;
using TS = GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MergedLinearLegendDataModel : _MergedLegendDataModel, ILinearLegendDataModel, ILegendDataModel, IQueryInterface
	{
		public ILinearGradientColorScale __linearScale
		{
			get;
			private set;
		}

		public double? __minimum
		{
			get;
			set;
		}

		public double? __maximum
		{
			get;
			set;
		}

		public List<double> __ticks
		{
			get;
			set;
		}

		public _MergedLinearLegendDataModel(ILegendDataModel a, ILegendDataModel b) : base(a, b)
		{
			// The scale starts with null arguments, and _linearColor later maps degrees against
			// its range.
			__linearScale = new _LinearGradientColorScale(null, null);
		}

		public ILinearGradientColor _linearColor(double degree)
		{
			return _LinearGradientColor._fromDegree(degree, _linearScale()._getRange());
		}

		public ILinearGradientColorScale _linearScale()
		{
			return __linearScale;
		}

		public List<double> _ticks()
		{
			return __ticks.slice();
		}

		public string _format()
		{
			return _definitions.get(0)._format;
		}

		public IValueColorProvider _getColorProvider()
		{
			return _definitions.get(0)._plotDefinition._valueColorProvider;
		}

		public IColor _getColorByPoint(IPointView pointView)
		{
			// Only a numeric encoding definition gives a color; any other first definition, or a
			// null aggregate value, returns null.
			if ((_definitions.get(0) as _NumbericLegendEncodingDefinition) != null)
			{
				var definition = (_definitions.get(0) as _NumbericLegendEncodingDefinition);
				var value = pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate());
				if (value != null)
				{
					return new _CssColor(_linearScale()._scaleValue((double)value).color);
				}
			}
			return null;
		}
	}
}

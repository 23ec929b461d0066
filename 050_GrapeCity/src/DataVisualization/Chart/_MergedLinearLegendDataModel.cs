/*
 * Merged legend data model for linear gradient legends. It holds a gradient color scale, an
 * optional minimum and maximum, and a tick list. Format, color-provider and per-point color
 * queries are answered from the first entry of the inherited _definitions list. A point's color
 * comes from its aggregated value mapped through the scale.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedLinearLegendDataModel : _MergedLegendDataModel, ILinearLegendDataModel
    {
        public ILinearGradientColorScale __linearScale { get; private set; }
        public System.Nullable<double> __minimum { get; set; }
        public System.Nullable<double> __maximum { get; set; }
        public List<double> __ticks { get; set; }
        public _MergedLinearLegendDataModel(ILegendDataModel a, ILegendDataModel b) : base(a, b)
        {
            // The scale is created with both of its bounds unset (null).
            __linearScale = new _LinearGradientColorScale(default(System.Nullable<double>), default(System.Nullable<double>));
        }
        public ILinearGradientColor _linearColor(double degree)
        {
            // The degree is turned into a gradient color against the scale's range as read at call
            // time, so changing the scale's range changes the result.
            return _LinearGradientColor._fromDegree(degree, _linearScale()._getRange());
        }
        public ILinearGradientColorScale _linearScale()
        {
            return __linearScale;
        }
        public List<double> _ticks()
        {
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(__ticks);
        }
        public string _format()
        {
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(_definitions, 0)._format;
        }
        public IValueColorProvider _getColorProvider()
        {
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(_definitions, 0)._plotDefinition._valueColorProvider;
        }
        public IColor _getColorByPoint(IPointView pointView)
        {
            // Only a numeric encoding definition supplies the data field and aggregate needed
            // below, so any other kind of first definition yields a null color.
            if (!(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(_definitions, 0) is _NumbericLegendEncodingDefinition))
            {
                return default(IColor);
            }
            var definition = (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(_definitions, 0) as _NumbericLegendEncodingDefinition);
            // The point's value is aggregated over the definition's data field using its
            // aggregate, and the third argument is passed as null.
            System.Nullable<double> value = (System.Nullable<double>)pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate(), default(System.Nullable<int>));
            // A point with no aggregate value gets a null color instead of a color from the scale.
            if (value.HasValue == false)
            {
                return default(IColor);
            }
            // The value is scaled through the gradient scale, and the color string it returns is
            // wrapped in a _CssColor.
            return new _CssColor(_linearScale()._scaleValue(value.Value).color);
        }
    }
}

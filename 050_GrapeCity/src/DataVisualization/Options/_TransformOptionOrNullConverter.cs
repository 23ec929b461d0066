/*
 * Turns a JSON transform setting into a list of transform options, accepting null, a single object
 * or an array of objects. fromJson puts the input into a list of elements and passes each one to
 * _processsOption, dropping any element that yields null. _processsOption chooses the concrete
 * option class from an explicit "type" value when one is present. Otherwise it chooses by which
 * properties the object carries, then fills the option through OptionSerializer.deserialize.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Layout;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _TransformOptionOrNullConverter : JsonConverter<List<ITransformOption>>
    {
        public _TransformOptionOrNullConverter(bool strictMode) : base(strictMode)
        {
        }

		public override List<ITransformOption> fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			// Null input yields an empty list, not null.
			if (_JsonElementUtility._isNull(json))
				return new List<ITransformOption>();

			List<JsonElement> __jsons;
			// A lone object is wrapped in a one-item list so that both input shapes share the loop
			// below; for example, a bare {"aggregate":...} object becomes a list of one element.
			if (_JsonElementUtility._isArray(json))
				__jsons = _JsonElementUtility._getAsArray(json);
			else
				__jsons = new List<JsonElement>() { json };

			var __result = new List<ITransformOption>();
			foreach (var item in __jsons)
			{
				var subResult = _processsOption(item, settings);
				// Elements that are null, unrecognized or rejected come back as null and are
				// skipped, so the result can be shorter than the input array.
				if (subResult == null)
					continue;
				__result.push(subResult);
			}
			return __result;
		}

        private ITransformOption _processsOption(JsonElement __json, JsonSerializerSettings settings)
		{
			if (_JsonElementUtility._isNull(__json))
				return null;

			// Non-object elements, such as numbers or strings, are reported as UnexpectedValue and
			// then dropped.
			if (!_JsonElementUtility._isObject(__json))
			{
				_processError(__json, ErrorCode.UnexpectedValue);
				return null;
			}

			int? tempType = null;
			if (_JsonElementUtility._hasProperty(__json, "type"))
			{
				var typeJson = _JsonElementUtility._getProperty(__json, "type");
				// The enum converter returns the type as a nullable int, which is mapped to a
				// TransformType just below.
				tempType = new _EnumConverter(_strictMode, typeof(TransformType)).fromJson(typeJson, settings);
			}

			TransformType? type = tempType.HasValue
				? _NativeExtension._enumValueToEnum<TransformType>(tempType.Value, typeof(TransformType))
				: (TransformType?)null;

			if (type.HasValue)
			{
				switch (type.GetValueOrDefault())
				{
					case TransformType.Aggregate:
						return OptionSerializer.deserialize<_AggregateTransformOption>(new _AggregateTransformOption(), __json, settings);
					case TransformType.Bin:
						return OptionSerializer.deserialize<_BinTransformOption>(new _BinTransformOption(), __json, settings);
					case TransformType.Calculate:
						return OptionSerializer.deserialize<_CalculateTransformOption>(new _CalculateTransformOption(), __json, settings);
					case TransformType.Unpivot:
						return OptionSerializer.deserialize<_UnpivotTransformOption>(new _UnpivotTransformOption(), __json, settings);
				}
				// A type value outside the four handled cases is reported and dropped, and the
				// property-based inference below is not tried for it.
				_processError(__json, ErrorCode.UnexpectedValue);
				return null;
			}

			// Without a type, the kind is inferred from which properties are present, checked in a
			// fixed order. An object carrying both "aggregate" and "calculate"/"outputAs"
			// therefore becomes an aggregate option. The inferred type is written back so that the
			// option carries it.
			if (_JsonElementUtility._hasProperty(__json, "aggregate"))
			{
				_AggregateTransformOption __result;
				__result = OptionSerializer.deserialize<_AggregateTransformOption>(new _AggregateTransformOption(), __json, settings);
				__result.type = TransformType.Aggregate;
				return __result;
			}

			// Bin inference needs all three properties; an object with only "bin" and "field" does
			// not match here.
			if (_JsonElementUtility._hasProperty(__json, "bin")
				&& _JsonElementUtility._hasProperty(__json, "field")
				&& _JsonElementUtility._hasProperty(__json, "outputAs"))
			{
				_BinTransformOption __result;
				__result = OptionSerializer.deserialize<_BinTransformOption>(new _BinTransformOption(), __json, settings);
				__result.type = TransformType.Bin;
				return __result;
			}

			if (_JsonElementUtility._hasProperty(__json, "calculate")
				&& _JsonElementUtility._hasProperty(__json, "outputAs"))
			{
				_CalculateTransformOption __result;
				__result = OptionSerializer.deserialize<_CalculateTransformOption>(new _CalculateTransformOption(), __json, settings);
				__result.type = TransformType.Calculate;
				return __result;
			}

			if (_JsonElementUtility._hasProperty(__json, "category")
				&& _JsonElementUtility._hasProperty(__json, "valueFieldAs")
				&& _JsonElementUtility._hasProperty(__json, "outputAs"))
			{
				_UnpivotTransformOption __result;
				__result = OptionSerializer.deserialize<_UnpivotTransformOption>(new _UnpivotTransformOption(), __json, settings);
				__result.type = TransformType.Unpivot;
				return __result;
			}

			// An object matching none of the property sets is dropped without any error being
			// reported.
			return null;
		}
	}
}

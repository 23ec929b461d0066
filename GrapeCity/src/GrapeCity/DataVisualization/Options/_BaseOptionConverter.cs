/*
 * Base for option converters. Its canConvert accepts null and any JSON that OptionSerializer does
 * not recognise as an option object, and declines values that it does recognise.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public abstract class _BaseOptionConverter<T> : JsonConverter<T>
    {
        public _BaseOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override bool canConvert(
            Type typeToConvert,
            JsonElement json,
            JsonSerializerSettings settings
        )
        {
            JsonElement value = json;
            // For an array, the first non-null element is tested in place of the whole array; if
            // there is no such element, the array itself is tested.
            if (_JsonElementUtility._isArray(json))
            {
                foreach (JsonElement element in _JsonElementUtility._getAsArray(json))
                {
                    if (!_JsonElementUtility._isNull(element))
                    {
                        value = element;
                        break;
                    }
                }
            }

            if (_JsonElementUtility._isNull(value))
            {
                return true;
            }

            // Only a value recognised as an option object makes this return false.
            if (!OptionSerializer._isOptionObject(value))
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Wraps a single string offset for a radar reference line label, which is null until an optional
 * JSON element is deserialized into it. The setter returns early when the value is unchanged.
 * Otherwise it stores the string without parsing or validation, so any string, including null, is
 * kept as given.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _KrewRadarReferenceLineLabelOffsetOption : _Option, IKrewRadarReferenceLineLabelOffsetOption
    {
        string _offset;

        [JsonConverter(typeof(_StringConverter), false)]
        /**
         * 径向参考线的标签偏移量。
         * @type {string}
         */
        public string offset
        {
            get => _offset;
            set
            {
                if (value == _offset)
                {
                    return;
                }

                _offset = value;
            }
        }

        public _KrewRadarReferenceLineLabelOffsetOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            _offset = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }

    }
}

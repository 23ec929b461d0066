/*
 * Describes a bin transform: a bin option plus an input field name and an output name, with the
 * transform type set to Bin by the constructor. Both string setters throw OptionError on null,
 * while bin accepts any value. An optional JSON element is passed to OptionSerializer.deserialize
 * after the defaults are assigned.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _BinTransformOption : _TransformOption, IBinTransformOption
    {
        private IBinOption _bin;
        private string _field;
        private string _outputAs;

        [JsonConverter(typeof(_BinOptionConverter), false)]
        public IBinOption bin
        {
            get
            {
                return _bin;
            }
            set
            {
                // There is no null check here, so bin may hold null, which is also its constructor
                // default.
                if (this._bin != value)
                {
                    this._bin = value;
                }
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string field
        {
            get
            {
                return _field;
            }

            set
            {
                if (this._field != value)
                {
                    // The null check sits inside the change test, so assigning null while _field
                    // is still null, as it is right after construction, does not throw.
                    switch (value)
                    {
                        case null:
                            throw new OptionError(ErrorCode.UnexpectedNullValue);
                    }

                    this._field = value;
                }
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string outputAs
        {
            get
            {
                return _outputAs;
            }

            set
            {
                if (this._outputAs != value)
                {
                    // Same rule as field: null throws only when the stored value is not already
                    // null.
                    switch (value)
                    {
                        case null:
                            throw new OptionError(ErrorCode.UnexpectedNullValue);
                    }

                    this._outputAs = value;
                }
            }
        }

        public _BinTransformOption(JsonElement? option = null, bool strictMode = false)
          : base(null, strictMode)
        {
            // The defaults are assigned before deserializing, so the JSON is applied on top of
            // them. The base constructor receives null rather than option, and the JSON is passed
            // to deserialize here instead.
            this._bin = null;
            this._field = null;
            this._outputAs = null;
            this.type = TransformType.Bin;
            if (option != null)
            {
                OptionSerializer.deserialize<_BinTransformOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}

/*
 * Holds the top-level visualization option: lists of plots, data and transforms, a config object
 * and an optional render method. The constructor seeds empty lists and a new _ConfigOption, then,
 * if JSON is supplied, deserializes it into this instance. The base constructor receives null, so
 * that step happens only here. The plots, config and data setters replace null with a fresh empty
 * value, so those members stay non-null after construction or assignment. The transform setter
 * instead passes the value through validate and keeps whatever it returns.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <seealso cref="GrapeCity.DataVisualization.Options._Option" />
    /// <seealso cref="GrapeCity.DataVisualization.Options.IDvOption" />
    public class _DvOption : _Option, IDvOption
    {
        private RenderMethod? _renderMethod;
        private System.Collections.Generic.List<IPlotOption> _plots;
        private IConfigOption _config;
        private System.Collections.Generic.List<IDataOption> _data;
        private System.Collections.Generic.List<ITransformOption> _transform;

        [JsonConverter(typeof(_ArrayOptionConverter), false, "_PlotOption")]
        public System.Collections.Generic.List<IPlotOption> plots
        {
            get => _plots;
            set
            {
                // A null assignment yields a new empty list rather than a null field, so readers
                // can enumerate plots without a null check.
                if (value is null)
                {
                    _plots = new System.Collections.Generic.List<IPlotOption>();
                    return;
                }
                if (_plots != value)
                {
                    _plots = value;
                    return;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_ConfigOption")]
        public IConfigOption config
        {
            get => _config;
            set
            {
                // Null is swapped for a new _ConfigOption before the comparison, and the interface
                // comparison is by reference, so the field gets the new instance even when the old
                // one was also a default.
                if (value is null)
                {
                    value = new _ConfigOption();
                }
                if (_config != value)
                {
                    _config = value;
                }
            }
        }

        [JsonConverter(typeof(_DataOptionsConverter), true)]
        public System.Collections.Generic.List<IDataOption> data
        {
            get => _data;
            set
            {
                if (value is null)
                {
                    value = new System.Collections.Generic.List<IDataOption>();
                }
                if (_data != value)
                {
                    _data = value;
                    return;
                }
            }
        }

        [JsonConverter(typeof(_TransformOptionOrNullConverter), true)]
        [Validator(typeof(_TransformOptionsValidator), true)]
        public System.Collections.Generic.List<ITransformOption> transform
        {
            get => _transform;
            set
            {
                // The value returned by validate, not the raw argument, is what gets compared and
                // stored.
                value = validate(value);
                if (_transform != value)
                {
                    _transform = value;
                    return;
                }
            }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(RenderMethod))]
        public RenderMethod? renderMethod
        {
            get => _renderMethod;
            set
            {
                if (_renderMethod != value)
                {
                    _renderMethod = value;
                    return;
                }
            }
        }

        public _DvOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _plots = new System.Collections.Generic.List<IPlotOption>();
            _config = new _ConfigOption();
            _data = new System.Collections.Generic.List<IDataOption>();
            _transform = new System.Collections.Generic.List<ITransformOption>();
            // renderMethod starts as null, unlike the other members, which start as empty lists or
            // a default config.
            _renderMethod = null;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_DvOption>(this, option, null);
            }
        }
    }
}

/*
 * Holds the common drawing style options: background colour, stroke colour, stroke width, stroke
 * dash pattern and fill, each null until set. Public properties serve deserialization and callers,
 * while the _get/_set methods of IInternalStyleOption read and write the same backing fields
 * directly. _setOption rejects a held option that is not a JSON object before passing on to the
 * base, and the constructor resets every field before deserializing any element it is given.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;


namespace GrapeCity.DataVisualization.Options
{
    public class _StyleOption : _Option, IStyleOption, IInternalStyleOption
    {
        #region interface IInternalStyleOption

        /// <summary>
        /// These accessors touch the backing fields without the property setters' equality checks,
        /// so they share state with the public properties: a value set through one is read back
        /// through the other.
        /// </summary>
        public IColorOption _getBackgroundColor()
        {
            return this.__backgroundColor;
        }

        public void _setBackgroundColor(IColorOption value)
        {
            this.__backgroundColor = value;
        }

        public IColorOption _getStroke()
        {
            return this.__stroke;
        }

        public void _setStroke(IColorOption value)
        {
            this.__stroke = value;
        }

        public double? _getStrokeWidth()
        {
            return this.__strokeWidth;
        }

        /// <summary>
        /// Unlike the strokeWidth property setter, this stores value without calling validate, so
        /// it keeps whatever the caller passes.
        /// </summary>
        public void _setStrokeWidth(double? value)
        {
            this.__strokeWidth = value;
        }

        public string _getStrokeDasharray()
        {
            return this.__strokeDasharray;
        }

        public void _setStrokeDasharray(string value)
        {
            this.__strokeDasharray = value;
        }

        public IColorOption _getFill()
        {
            return this.__fill;
        }

        public void _setFill(IColorOption value)
        {
            this.__fill = value;
        }

        #endregion interface IInternalStyleOption

        IColorOption __backgroundColor;
        [JsonConverter(typeof(_ColorOptionConverter), new object[] { true })]
        public IColorOption backgroundColor
        {
            get
            {
                return this.__backgroundColor;
            }
            set
            {
                if (this.__backgroundColor == value)
                {
                    return;
                }
                if ((this.__backgroundColor == null) || (value == null))
                {
                    this.__backgroundColor = value;
                    return;
                }
                this.__backgroundColor = value;
            }
        }
        IColorOption __stroke;
        [JsonConverter(typeof(_ColorOptionConverter), new object[] { true })]
        public IColorOption stroke
        {
            get
            {
                return this.__stroke;
            }
            set
            {
                if (this.__stroke == value)
                {
                    return;
                }
                if ((this.__stroke == null) || (value == null))
                {
                    this.__stroke = value;
                    return;
                }
                this.__stroke = value;
            }
        }
        double? __strokeWidth;
        /// <summary>
        /// Besides the converter, a Validator attribute names _NumberValidator with its arguments;
        /// the setter below runs this.validate on each incoming value.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), new object[] { true })]
        [Validator(typeof(_NumberValidator), new object[] { true, 0, null, true })]
        public double? strokeWidth
        {
            get
            {
                return this.__strokeWidth;
            }
            set
            {
                // Validation comes before the equality check, so the comparison and the stored
                // field both use the validated result rather than the raw input.
                value = this.validate(value);
                if (this.__strokeWidth == value)
                {
                    return;
                }
                if ((this.__strokeWidth == null) || (value == null))
                {
                    this.__strokeWidth = value;
                    return;
                }
                this.__strokeWidth = value;
            }
        }
        string __strokeDasharray;
        [JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string strokeDasharray
        {
            get
            {
                return this.__strokeDasharray;
            }
            set
            {
                // Plain string equality; differing strings, or a change to or from null, are
                // stored.
                if (this.__strokeDasharray == value)
                {
                    return;
                }
                this.__strokeDasharray = value;
            }
        }
        IColorOption __fill;
        [JsonConverter(typeof(_ColorOptionConverter), new object[] { true })]
        public IColorOption fill
        {
            get
            {
                return this.__fill;
            }
            set
            {
                if (this.__fill == value)
                {
                    return;
                }
                if ((this.__fill == null) || (value == null))
                {
                    this.__fill = value;
                    return;
                }
                this.__fill = value;
            }
        }
        /// <summary>
        /// The check reads the option already held through this.option(), not the incoming
        /// argument: a held non-null element that is not a JSON object throws OptionError with
        /// StyleRequired, and only otherwise is option passed to base._setOption.
        /// </summary>
        public override void _setOption(JsonElement? option)
        {
            if (this.option() != null && !this.option().Value._isObject())
                throw new OptionError(ErrorCode.StyleRequired, this.option());
            base._setOption(option);
        }
        /// <summary>
        /// Passes null to the base and resets all five fields before deserializing, so anything
        /// read from option is applied last and kept; without an element every style value stays
        /// null.
        /// </summary>
        public _StyleOption(
            JsonElement? option = null,
            bool strictMode = false
            ) : base
            (
                option: null,
           strictMode: strictMode
            )
        {
            this.__backgroundColor = null;
            this.__stroke = null;
            this.__strokeWidth = null;
            this.__strokeDasharray = null;
            this.__fill = null;

            if (option == null)
                return;
            OptionSerializer.deserialize(this, option);
        }
    }
}

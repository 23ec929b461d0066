/*
 * Stores the four corner radii of a border, each an IValueOption whose converter and validator
 * attributes name pixel and percentage handling. Every corner starts at 0 pixels, each in its own
 * _ValueOption object. Each setter passes the incoming value through validate and works on what it
 * returns. A null result resets the corner to a new 0-pixel value instead of clearing it. An
 * optional JSON element is deserialized after the defaults are assigned.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _BorderRadiusValueOption : _Option, IBorderRadiusValueOption
    {
        private IValueOption _topLeft;
        private IValueOption _topRight;
        private IValueOption _bottomRight;
        private IValueOption _bottomLeft;

        /// <summary>
        /// The converter and validator attributes are identical on all four corners, so a change to
        /// accepted units or null handling must be repeated on each.
        /// </summary>
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, ValueOptionType.Null, null, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, ValueOptionType.Null, null)]
        public IValueOption topLeft
        {
            get
            {
                return _topLeft;
            }
            set
            {
                // validate runs before the null check, so the reset below acts on validate's
                // result rather than on the raw input.
                value = validate(value);

                switch (value)
                {
                    // A null returns early after storing a fresh 0-pixel value. For example,
                    // topLeft = null leaves topLeft with type Pixel and value 0.0, not null.
                    case null:
                        this._topLeft = new _ValueOption(null, false)
                        {
                            type = ValueOptionType.Pixel,
                            value = 0.0
                        };
                        return;
                }

                if (this._topLeft != value)
                {
                    this._topLeft = value;
                }
            }
        }

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, ValueOptionType.Null, null, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, ValueOptionType.Null, null)]
        public IValueOption topRight
        {
            get
            {
                return _topRight;
            }
            set
            {
                // Same order as topLeft: validate first, then a null result becomes a new 0-pixel
                // corner.
                value = validate(value);

                switch (value)
                {
                    case null:
                        this._topRight = new _ValueOption(null, false)
                        {
                            type = ValueOptionType.Pixel,
                            value = 0.0
                        };
                        return;
                }

                if (this._topRight != value)
                {
                    this._topRight = value;
                }
            }
        }

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, ValueOptionType.Null, null, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, ValueOptionType.Null, null)]
        public IValueOption bottomRight
        {
            get
            {
                return _bottomRight;
            }
            set
            {
                value = validate(value);

                switch (value)
                {
                    // As with the other corners, this creates a new object on each null, so
                    // corners reset this way never share an instance.
                    case null:
                        this._bottomRight = new _ValueOption(null, false)
                        {
                            type = ValueOptionType.Pixel,
                            value = 0.0
                        };
                        return;
                }

                if (this._bottomRight != value)
                {
                    this._bottomRight = value;
                }
            }
        }

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, ValueOptionType.Null, null, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, ValueOptionType.Null, null)]
        public IValueOption bottomLeft
        {
            get
            {
                return _bottomLeft;
            }
            set
            {
                value = validate(value);

                // Same validate-then-reset sequence as the other three corners, applied to
                // bottomLeft.
                switch (value)
                {
                    case null:
                        this._bottomLeft = new _ValueOption(null, false)
                        {
                            type = ValueOptionType.Pixel,
                            value = 0.0
                        };
                        return;
                }

                if (this._bottomLeft != value)
                {
                    this._bottomLeft = value;
                }
            }
        }

        public _BorderRadiusValueOption(JsonElement? option = null, bool strictMode = false)
          : base(null, strictMode)
        {
            // Each corner gets its own 0-pixel object, matching what the setters produce for null,
            // so a newly built radius reads 0 pixels at all four corners.
            this._topLeft = (IValueOption)new _ValueOption(null, false)
            {
                type = ValueOptionType.Pixel,
                value = 0.0
            };
            this._topRight = (IValueOption)new _ValueOption(null, false)
            {
                type = ValueOptionType.Pixel,
                value = 0.0
            };
            this._bottomRight = (IValueOption)new _ValueOption(null, false)
            {
                type = ValueOptionType.Pixel,
                value = 0.0
            };
            this._bottomLeft = (IValueOption)new _ValueOption(null, false)
            {
                type = ValueOptionType.Pixel,
                value = 0.0
            };
            // Deserialization runs last, so values from the JSON are applied on top of the 0-pixel
            // defaults.
            if (option != null)
            {
                OptionSerializer.deserialize<_BorderRadiusValueOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}

/*
 * Describes a color option whose type is always Pattern. It combines a color, which defaults to
 * white "#ffffff", with a list of path-with-style entries, which defaults to one
 * _buildEmptyPathWithStyleOption entry. The setters repair null or empty input back to these
 * defaults. A pattern may not use another pattern as its color.
 */
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PatternOption : _Option, IPatternOption, IColorOption, IOption
    {
        private IColorOption _color;
        private List<IPathWithStyleOption> _pattern;
        /// <summary>
        /// The getter always reports Pattern, and the setter discards whatever it is given.
        /// </summary>
        public ColorOptionType type
        {
            get
            {
                return ColorOptionType.Pattern;
            }
            set
            {
            }
        }

        public _PatternOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _color = _CssColorOption._buildColorOption("#ffffff");
            _pattern = new List<IPathWithStyleOption>{_PathWithStyleOption._buildEmptyPathWithStyleOption()};
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption color
        {
            get
            {
                return _color;
            }
            set
            {
                // The value is assigned when it differs from the current color. For example,
                // setting null while the color is white replaces it with a new "#ffffff" option.
                if (_color == null || _color != value)
                {
                    if (value == null)
                    {
                        _color = _CssColorOption._buildColorOption("#ffffff");
                    }
                    else
                    {
                        _color = value;
                    }
                }

                // The check runs after the assignment. A _PatternOption given as the color makes
                // the setter throw UnexpectedValue.
                if (_color is _PatternOption)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, value);
                }
            }
        }

        [JsonConverter(typeof(_ArrayOptionConverter), false, "_PathWithStyleOption")]
        public List<IPathWithStyleOption> pattern
        {
            get
            {
                return _pattern;
            }
            set
            {
                // A null or empty list becomes a fresh single default entry, so this setter never
                // leaves the pattern list empty.
                if (value == null || value.Count == 0)
                {
                    _pattern = new List<IPathWithStyleOption>{_PathWithStyleOption._buildEmptyPathWithStyleOption()};
                    return;
                }

                _pattern = value;
            }
        }
    }
}

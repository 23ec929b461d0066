/*
 * Holds one palette entry made of a data value, a color and a type. The constructor first sets the
 * defaults (Index type, no data, a grey CSS color) and only then deserializes the optional JSON
 * element over the instance, so any property the JSON leaves out keeps its default. The data and
 * type setters store a value only when it differs from the current one.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PaletteItemOption : _Option, IPaletteItemOption, IOption
    {
        private DataValueType _data;
        private IColorOption _color;
        private PaletteItemType _type;
        public _PaletteItemOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _type = PaletteItemType.Index;
            _data = null;
            // Grey is the same fallback the color setter uses, so a fresh instance and one given a
            // null color look the same.
            _color = _CssColorOption._buildColorOption("grey");
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }

        [JsonConverter(typeof(_DataValueTypeConverter), false)]
        public DataValueType data
        {
            get
            {
                return _data;
            }
            set
            {
                if (_data != value)
                {
                    _data = value;
                }
            }
        }

        /// <summary>
        /// The converter turns the JSON color into an IColorOption before this setter sees it.
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color == value)
                {
                    return;
                }
                else if (value == null)
                {
                    _color = _CssColorOption._buildColorOption("grey");
                    return;
                }

                _color = value;
            }
        }

        /// <summary>
        /// The converter is given PaletteItemType.Index, the same value the constructor sets as the
        /// default.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(PaletteItemType), PaletteItemType.Index)]
        public PaletteItemType type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
                }
            }
        }
    }
}

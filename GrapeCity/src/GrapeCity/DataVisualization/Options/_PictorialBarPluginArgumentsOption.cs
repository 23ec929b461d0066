/*
 * Holds the arguments of a pictorial bar plugin: a symbol shape name, a list of size values, a
 * repeat flag, and an optional margin and rotation. Each property wraps a field, with a setter
 * that stores only a changed value and a JsonConverter attribute for serialization. The
 * constructor assigns defaults and then passes any supplied JSON element to
 * OptionSerializer.deserialize.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _PictorialBarPluginArgumentsOption : _Option, IPictorialBarPluginArgumentsOption
    {
        private string _symbolShape;
        /// <summary>
        /// Starts null rather than empty, and the setter accepts null, so code reading symbolSize
        /// must handle a missing list; a list assigned here is kept by reference.
        /// </summary>
        private List<IValueOption> _symbolSize;
        private bool _symbolRepeat;
        /// <summary>
        /// Margin and rotation are nullable and start null, so an unset value stays distinct from
        /// 0.
        /// </summary>
        private double? _symbolMargin;
        private double? _symbolRotate;

        [JsonConverter(typeof(_StringConverter), true)]
        public string symbolShape
        {
            get => _symbolShape;
            set
            {
                if (_symbolShape != value)
                {
                    _symbolShape = value;
                }
            }
        }

        /// <summary>
        /// 符号的大小
        /// </summary>
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageArrayConverter), false)]
        public List<IValueOption> symbolSize
        {
            get => _symbolSize;
            set
            {
                if (_symbolSize != value)
                {
                    _symbolSize = value;
                }
            }
        }

        /// <summary>
        /// true表示重复填充
        /// </summary>
        [JsonConverter(typeof(_BooleanConverter), true)]
        public bool symbolRepeat
        {
            get => _symbolRepeat;
            set
            {
                if (_symbolRepeat != value)
                {
                    _symbolRepeat = value;
                }
            }
        }

        /// <summary>
        /// 符号边框距离
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolMargin
        {
            get => _symbolMargin;
            set
            {
                if (_symbolMargin != value)
                {
                    _symbolMargin = value;
                }
            }
        }

        /// <summary>
        /// 图形旋转的角度
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolRotate
        {
            get => _symbolRotate;
            set
            {
                if (_symbolRotate != value)
                {
                    _symbolRotate = value;
                }
            }
        }

        /// <summary>
        /// As in the path annotation option, the base gets null, and the JSON, if any, is applied
        /// here after the defaults below.
        /// </summary>
        public _PictorialBarPluginArgumentsOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            //initialize members with default values
            _symbolShape = null;
            _symbolSize = null;
            _symbolRepeat = false;
            _symbolMargin = null;
            _symbolRotate = null;

            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }
    }
}
